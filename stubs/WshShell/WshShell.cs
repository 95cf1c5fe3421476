// Stand-in for Windows Script Host's shortcut object (WScript.Shell), which this machine lacks.
// Compiled into KI.Excel.Tool; Save() writes the shortcut as plain text, one property a line.
using System.IO;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        /// <summary>
        /// Any path gives a WshShortcut in this stub; the real CreateShortcut gives a URL shortcut
        /// object for a path ending in .url.
        /// </summary>
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    public class WshShortcut : IWshShortcut
    {
        private readonly string fullName;

        public WshShortcut(string fullName)
        {
            this.fullName = fullName;
        }

        public string Arguments { get; set; }
        public string Description { get; set; }
        public string IconLocation { get; set; }
        public string TargetPath { get; set; }
        public int WindowStyle { get; set; }
        public string WorkingDirectory { get; set; }

        public void Save()
        {
            string dir = Path.GetDirectoryName(fullName);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllLines(fullName, new[]
            {
                "TargetPath=" + TargetPath,
                "Arguments=" + Arguments,
                "WorkingDirectory=" + WorkingDirectory,
                "IconLocation=" + IconLocation,
                "Description=" + Description,
                "WindowStyle=" + WindowStyle
            });
        }
    }
}
