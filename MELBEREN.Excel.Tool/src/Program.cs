/*
 * Chooses the startup action from the command-line arguments and the running directory. With no
 * arguments, it calls InitKIPackageWizard.RunKIExcel when the directory contains
 * "ProgramFiles\KI.Excel.AddIn", and otherwise opens the AdvanceSetting form. A first argument of
 * "-RunExcel" also calls RunKIExcel, and "-Repair" opens FrmSetting; both are matched
 * case-insensitively. Any other first argument ends the program without doing anything.
 * Gloabal.AddIn is set before any branch runs.
 */
using System;
using System.Windows.Forms;

namespace MELBEREN.Excel.Tool
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            Gloabal.AddIn = "MELBEREN.Excel.AddIn";
            if (args.Length == 0 && Common.RunningDirectory.IndexOf("ProgramFiles\\KI.Excel.AddIn") > -1)
            {
                
                InitKIPackageWizard.RunKIExcel();
            }
            else if (args.Length == 0)
            {
                Gloabal.AddIn = "MELBEREN.Excel.AddIn";
                System.Windows.Forms.Application.Run(new AdvanceSetting());
            }
            else if (args[0].Equals("-RunExcel", StringComparison.OrdinalIgnoreCase))
            {
                
                InitKIPackageWizard.RunKIExcel();
            }
            else if (args[0].Equals("-Repair", StringComparison.OrdinalIgnoreCase))
            {
                
                System.Windows.Forms.Application.Run(new FrmSetting());
            }
            
        }

    }

    // 程序全局变量
    public class Gloabal
    {
        public static string AddIn { get; set; }
    }
}
