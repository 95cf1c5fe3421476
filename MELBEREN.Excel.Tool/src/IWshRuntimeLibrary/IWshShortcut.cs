/*
 * Declares the Windows Script Host shortcut object as a COM interface, so managed code can set a
 * .lnk file's target, arguments, icon, window style, description and working directory and then
 * write it. Each member is reached by its DispId, and strings are marshalled as BSTRs.
 */
namespace IWshRuntimeLibrary
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport together with TypeIdentifier and this Guid makes the runtime treat the interface
    /// as equivalent to the same-GUID interface elsewhere, so the object returned by CreateShortcut
    /// can be cast to it.
    /// </summary>
    [ComImport, DefaultMember("FullName"), TypeIdentifier, Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    public interface IWshShortcut
    {
        string Arguments { [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(0x3e8)] set; [return: MarshalAs(UnmanagedType.BStr)] [DispId(0x3e8)] get; }
        string Description { [DispId(0x3e9)][param: MarshalAs(UnmanagedType.BStr), In] set; [return: MarshalAs(UnmanagedType.BStr)] [DispId(0x3e9)] get; }
        string IconLocation { [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(0x3eb)] set; [return: MarshalAs(UnmanagedType.BStr)] [DispId(0x3eb)] get; }
        string TargetPath { [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(0x3ed)] set; [return: MarshalAs(UnmanagedType.BStr)] [DispId(0x3ed)] get; }
        int WindowStyle { [param: In] [DispId(0x3ee)] set; [DispId(0x3ee)] get; }
        string WorkingDirectory { [DispId(0x3ef)][param: In, MarshalAs(UnmanagedType.BStr)] set; [return: MarshalAs(UnmanagedType.BStr)] [DispId(0x3ef)] get; }
        /// <summary>
        /// Property setters only change the object in memory; the .lnk file is written when Save is
        /// called.
        /// </summary>
        [DispId(0x7d1)]
        void Save();
    }
}
