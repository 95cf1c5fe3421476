/*
 * Installs the Excel add-in by running the VSTO installer with "/i" and removes it with
 * "/Uninstall … /s". After each run it queries Common.GetKIExcelAddinInfo again to confirm the
 * result. On a successful install it tells the user, creates the desktop shortcut, edits registry
 * values so the add-in takes effect, and finally asks Common.InvokeExcel to run a callback that
 * exits this application. If an add-in is already present, it is uninstalled first, and the
 * install stops with an exception if it is still there.
 */
namespace MELBEREN.Excel.Tool
{
    using System;
    using System.Text;
    using Microsoft.Win32;
    using System.Diagnostics;
    using IWshRuntimeLibrary;
    using System.Windows.Forms;

    public class SetupPackage
    {
        /// <summary>
        /// 安装Addin
        /// </summary>
        private void InstallKIAddin()
        {
            Common.CheckVSTOFrameworkVersion();
        }

        /// <summary>
        /// 卸载Addin
        /// </summary>
        internal static void UnInstallAddin()
        {
            AddInInfo addin = Common.GetKIExcelAddinInfo();
            if (addin != null)
            {
                // The manifest path is wrapped in quotes so a path with spaces stays one argument;
                // "/s" runs the uninstall silently.
                string UninstallArgument = " /Uninstall " + "\"" + addin.Manifest + "\"" + " /s";
                Common.Invoke(Common.VSTOInstallerPath, UninstallArgument, () => { }, true);
            }
        }

        /// <summary>
        /// 直接安装一个Addin到AddIn中
        /// </summary>
        internal static void InstallAddin(string targetDir)
        {
            AddInInfo addin = Common.GetKIExcelAddinInfo();
            if (addin!=null)
            {
                // An existing add-in is removed before reinstalling, and the query is repeated to
                // prove it is gone.
                string UninstallArgument = " /Uninstall " + "\"" + addin.Manifest + "\"" + " /s";
                Common.Invoke(Common.VSTOInstallerPath, UninstallArgument, () => { }, true);
                addin = Common.GetKIExcelAddinInfo();
                if (addin != null)
                {
                    throw new Exception("无法自动卸载");
                }
                // The returned string is prefixed directly to the manifest file name, so any
                // needed path separator must already be part of it.
                string lastName = FileOpt.ReName();
                addin = new AddInInfo();
                addin.Manifest = lastName + "MELBEREN.Excel.AddIn.vsto";

                string installCmd = " /i " + "\"" + addin.Manifest + "\"" + " ";
                Common.Invoke(Common.VSTOInstallerPath, installCmd, () => { }, true);
                // The install is judged only by whether the add-in can be found afterwards, not by
                // the installer's own result.
                addin = Common.GetKIExcelAddinInfo();

                if (addin == null)
                {
                    throw new Exception("无法自动安装");
                }
                MessageBox.Show("成功安装KI");

                FileOpt.CreateShortcut();
                SetAddInState();
                // These steps are last, so the shortcut and registry changes are done before the
                // Exit callback ends this application's message loop.
                Common.InvokeExcel(() =>
                {
                    System.Windows.Forms.Application.Exit();
                });
                return;
            }

            // Path taken when no add-in was found: the same install steps, with no uninstall
            // first.
            var name = FileOpt.ReName();
            addin = new AddInInfo();
            addin.Manifest = name + "MELBEREN.Excel.AddIn.vsto";
            string installArgument = " /i " + "\"" + addin.Manifest + "\"" + " ";
            Common.Invoke(Common.VSTOInstallerPath, installArgument, () => { }, true);
            addin = Common.GetKIExcelAddinInfo();

            if (addin == null)
            {
                throw new Exception("无法自动安装");
            }
            MessageBox.Show("成功安装KI");

            FileOpt.CreateShortcut();
            SetAddInState();
            Common.InvokeExcel(() =>
            {
                System.Windows.Forms.Application.Exit();
            });
        }


        /// <summary>
        /// 修改注册表使加载项直接生效
        /// </summary>
        static void SetAddInState()
        {
            try
            {
                StringBuilder msg = new StringBuilder();
                RegistryKey root = Registry.CurrentUser;
                // Per-user key named after Gloabal.AddIn; if the key is missing, nothing is set
                // and only the path is logged.
                string path = @"Software\Microsoft\Office\Excel\Addins\" + Gloabal.AddIn;

                RegistryKey currentAddinReg = root.OpenSubKey(path, true);
                msg.AppendLine("注册表：" + path);
                if (currentAddinReg != null)
                {
                    // LoadBehavior is set to 3, which the method summary ties to making the add-in
                    // take effect directly.
                    currentAddinReg.SetValue("LoadBehavior", 3);
                    msg.AppendLine("LoadBehavior：" + 3);
                    currentAddinReg.Close();
                }

                // The Security key is version-specific and is built from the highest installed
                // Excel version.
                string path1 = @"Software\Microsoft\Office\" + Common.CurrentHighVersionExcel.Version + @"\Excel\Security";
                RegistryKey disableAllAddinsSub = root.OpenSubKey(path1, true);
                msg.AppendLine("注册表：" + path1);
                if (disableAllAddinsSub != null)
                {
                    disableAllAddinsSub.SetValue("DisableAllAddins", 0);
                    msg.AppendLine("DisableAllAddins：" + 0);
                    disableAllAddinsSub.Close();

                }
                MyEventLog.WriteEntry(msg.ToString(), EventLogEntryType.Information);
            }
            catch (Exception ex)
            {
                // Errors are logged and shown but not rethrown, so InstallAddin goes on to the
                // Excel/exit step anyway.
                MyEventLog.WriteEntry("修改注册表错误：" + ex.Message + " " + ex.StackTrace, EventLogEntryType.Information);
                MessageBox.Show(ex.Message);
            }
        }
    }
}
