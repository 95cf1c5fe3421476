// Stand-in for the VSTO installer (VSTOInstaller.exe), which these machines lack. It registers and
// removes an Excel add-in under HKCU Software\Microsoft\Office\Excel\Addins the way the tool reads it.
// Usage: mono VSTOInstaller.exe /i "<manifest>"   |   mono VSTOInstaller.exe /Uninstall "<manifest>" /s
using System;
using System.IO;
using Microsoft.Win32;

namespace VSTOInstaller
{
    static class Program
    {
        const string AddinsKey = @"Software\Microsoft\Office\Excel\Addins";

        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: VSTOInstaller /i <manifest> | /Uninstall <manifest> /s");
                return 1;
            }
            string manifest = FullPath(args[1]);
            if (args[0].Equals("/i", StringComparison.OrdinalIgnoreCase))
            {
                // This stub only checks that the file exists, unlike the real VSTO installer,
                // which reads the deployment manifest and checks its signature before registering
                // anything.
                if (!File.Exists(manifest))
                {
                    Console.WriteLine("The manifest does not exist: " + manifest);
                    return 2;
                }
                string name = Path.GetFileNameWithoutExtension(manifest);
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AddinsKey + @"\" + name))
                {
                    key.SetValue("Manifest", "file:///" + manifest + "|vstolocal");
                    key.SetValue("LoadBehavior", 3);
                    key.SetValue("FriendlyName", name);
                    key.SetValue("Description", name);
                }
                Console.WriteLine("Installed " + name + " from " + manifest);
                return 0;
            }
            if (args[0].Equals("/Uninstall", StringComparison.OrdinalIgnoreCase))
            {
                using (RegistryKey addins = Registry.CurrentUser.OpenSubKey(AddinsKey, true))
                {
                    foreach (string name in addins == null ? new string[0] : addins.GetSubKeyNames())
                    {
                        string value;
                        using (RegistryKey key = addins.OpenSubKey(name))
                        {
                            value = Convert.ToString(key.GetValue("Manifest"));
                        }
                        value = value.Replace("file:///", "");
                        if (value.IndexOf('|') > -1)
                        {
                            value = value.Substring(0, value.IndexOf('|'));
                        }
                        if (value.Length > 0 && FullPath(value) == manifest)
                        {
                            addins.DeleteSubKeyTree(name);
                            Console.WriteLine("Uninstalled " + name);
                            return 0;
                        }
                    }
                }
                Console.WriteLine("No add-in is registered with the manifest " + manifest);
                return 3;
            }
            Console.WriteLine("Unknown option " + args[0]);
            return 1;
        }

        // The tool joins Windows paths with backslashes; on this machine they name '/' folders.
        static string FullPath(string path)
        {
            return Path.GetFullPath(path.Trim().Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}
