using System;

namespace MELBEREN.AddIn.Helper
{
    /// <summary>
    /// KI 环境变量: the add-in folder and the upgrade service address, each read from the
    /// environment variable of its own name; CurrentVersion keeps the last version set.
    /// </summary>
    public class Const
    {
        public static string KI_AddIn_Path
        {
            get { return Environment.GetEnvironmentVariable("KI_AddIn_Path"); }
        }

        public static string KI_AddIn_Upgrade_WebUrl
        {
            get { return Environment.GetEnvironmentVariable("KI_AddIn_Upgrade_WebUrl"); }
        }

        public static string CurrentVersion { get; set; }
    }
}
