using System;
using System.Windows.Forms;

namespace MELBEREN.Excel.Tool
{
    /// <summary>
    /// 高级设置窗口: runs the one-click install when the program starts it, and stays out of
    /// sight unless OneClickInstall shows it.
    /// </summary>
    public class AdvanceSetting : FrmSetting
    {
        private bool started;

        protected override void SetVisibleCore(bool value)
        {
            if (value && !started)
            {
                started = true;
                base.SetVisibleCore(false);
                // The install waits for the message loop, and the form gets its handle, so that
                // the install's Application.Exit ends the loop.
                CreateHandle();
                Application.Idle += RunOneClickInstall;
                return;
            }
            base.SetVisibleCore(value);
        }

        private void RunOneClickInstall(object sender, EventArgs e)
        {
            Application.Idle -= RunOneClickInstall;
            InitKIPackageWizard.OneClickInstall(this);
        }
    }
}
