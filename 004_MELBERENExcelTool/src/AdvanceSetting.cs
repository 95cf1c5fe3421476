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
                InitKIPackageWizard.OneClickInstall(this);
                return;
            }
            base.SetVisibleCore(value);
        }
    }
}
