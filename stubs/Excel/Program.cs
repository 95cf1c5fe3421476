// Stand-in for Microsoft Excel, which these machines lack. Started without arguments it lists the
// add-ins Excel would load: each HKCU Software\Microsoft\Office\Excel\Addins key with LoadBehavior 3
// whose manifest file exists, and none when Software\Microsoft\Office\<version>\Excel\Security has
// DisableAllAddins 1. It prints them and appends them to Excel.log beside itself.
// "/regserver" registers it as an Office install does: HKLM App Paths\Excel.exe, Path = its folder
// (named like Office15) ending in a backslash.
// Usage: mono Excel.exe [/regserver]
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace Excel
{
    static class Program
    {
        static void Main(string[] args)
        {
            // Started by the Windows path the tool reads from App Paths, mono puts the current
            // folder in front of it ("/cwd/\x\Office15\Excel.exe"): keep the Windows path only.
            string location = typeof(Program).Assembly.Location;
            if (location.IndexOf('\\') > -1)
                location = location.Substring(location.IndexOf('\\')).Replace('\\', '/');
            string folder = Path.GetDirectoryName(location);
            if (args.Length > 0 && args[0].Equals("/regserver", StringComparison.OrdinalIgnoreCase))
            {
                string path = folder.Replace('/', '\\') + "\\";
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Excel.exe"))
                {
                    key.SetValue("", path + "Excel.exe");
                    key.SetValue("Path", path);
                }
                Console.WriteLine("Registered Excel at " + path);
                return;
            }

            string version = Path.GetFileName(folder).ToLower().Replace("office", "") + ".0";
            List<string> loaded = new List<string>();
            using (RegistryKey security = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\" + version + @"\Excel\Security"))
            using (RegistryKey addins = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\Excel\Addins"))
            {
                bool disabled = security != null && Convert.ToString(security.GetValue("DisableAllAddins")) == "1";
                foreach (string name in disabled || addins == null ? new string[0] : addins.GetSubKeyNames())
                {
                    using (RegistryKey key = addins.OpenSubKey(name))
                    {
                        string manifest = Convert.ToString(key.GetValue("Manifest")).Replace("file:///", "");
                        if (manifest.IndexOf('|') > -1)
                        {
                            manifest = manifest.Substring(0, manifest.IndexOf('|'));
                        }
                        if (Convert.ToString(key.GetValue("LoadBehavior")) == "3" && File.Exists(manifest))
                        {
                            loaded.Add(name + " " + manifest);
                        }
                    }
                }
            }
            List<string> lines = new List<string>();
            lines.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " Excel " + version + " started, add-ins loaded: " + loaded.Count);
            foreach (string item in loaded)
            {
                lines.Add("  " + item);
            }
            foreach (string line in lines)
            {
                Console.WriteLine(line);
            }
            File.AppendAllLines(Path.Combine(folder, "Excel.log"), lines);
        }
    }
}
