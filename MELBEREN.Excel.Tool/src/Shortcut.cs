/*
 * Writes desktop .lnk files through the WSH shell COM object and deletes any shortcut with the
 * same title first. The public overload either makes a shortcut to the given executable, or, when
 * para contains "RunExcel", makes one to the newest installed Excel instead. That shortcut uses a
 * fixed title and takes its icon from the tool's install directory.
 */
using IWshRuntimeLibrary;

namespace MELBEREN.Excel.Tool
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;


    public class Shortcut
    {

        public static void CreateDesktopLnk(string title, string DirPath, string execPath, string para)
        {
            // A match counts only past index 0: " /RunExcel" gives 2 and is redirected, but
            // "RunExcel" alone gives 0 and is not.
            if (para.IndexOf("RunExcel", StringComparison.OrdinalIgnoreCase) > 0)
            {
                List<ExcelVersion> excelversions = Common.GetExcelVersions();
                var lastVersion = excelversions.Max(x => x.Version);
                // Takes the first entry whose version equals the highest one.
                ExcelVersion temp = excelversions.FirstOrDefault(x => x.Version == lastVersion);
                if (temp != null)
                {
                    // Keeps the text before the last backslash, e.g. "C:\Office\EXCEL.EXE" gives
                    // "C:\Office".
                    string excelDirectory = temp.ExcelPath.Substring(0, temp.ExcelPath.LastIndexOf(@"\"));
                    // This replaces the requested shortcut; the title, execPath and para passed by
                    // the caller are not used.
                    CreateDesktopLnk("KI系统", excelDirectory, temp.ExcelPath, Common.InstallTargetToolDirectory, string.Empty);
                }
                return;
            }

            //只允许一个快捷方式
            string lnkPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\" + title +
                             ".lnk";
            if (File.Exists(lnkPath))
            {
                File.Delete(lnkPath);
            }
            WshShell shell = new WshShell();

            IWshShortcut shortcut = shell.CreateShortcut(lnkPath) as IWshShortcut;
            shortcut.TargetPath = execPath;
            shortcut.Arguments = para;
            shortcut.WindowStyle = 1;
            shortcut.Description = title;
            // ",0" selects the first icon resource in the file.
            shortcut.IconLocation = execPath + ",0";
            shortcut.WorkingDirectory = DirPath;
            shortcut.Save();

        }

        /// <summary>
        /// Differs from the public overload only in taking the icon from iconPath instead of from
        /// execPath.
        /// </summary>
        private static void CreateDesktopLnk(string title, string DirPath, string execPath, string iconPath, string para)
        {
            string lnkPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\" + title + ".lnk";
            if (File.Exists(lnkPath))
            {
                File.Delete(lnkPath);
            }
            WshShell shell = new WshShell();

            IWshShortcut shortcut = shell.CreateShortcut(lnkPath) as IWshShortcut;
            shortcut.TargetPath = execPath;
            shortcut.Arguments = para;
            shortcut.WindowStyle = 1;
            shortcut.Description = title;
            shortcut.IconLocation = iconPath + ",0";
            shortcut.WorkingDirectory = DirPath;
            shortcut.Save();
        }
    }
}
