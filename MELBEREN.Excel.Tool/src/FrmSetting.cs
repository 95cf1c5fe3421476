/*
 * Lets the user view and change, per user, whether Excel loads and trusts the add-in named by
 * Gloabal.AddIn, and where the add-in's service address points. On load, CheckExcelApp detects the
 * installed Excel version and whether the add-in's registry key exists. GetSetting then reads the
 * current flags into MySetting, which holds the last saved state, and mirrors them into
 * CurrentSetting, which the check boxes edit. ChangeMySetting compares the two objects and the
 * trimmed URL text against Svrurl to enable the save button and to refresh the status bar. The
 * status refresh runs CheckAddinInstallStatus, which checks the add-in files against a
 * validation.xml list fetched from the service address. Saving writes the registry values and the
 * user environment variable KI_AddIn_PathUri.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;


namespace MELBEREN.Excel.Tool
{
    public partial class FrmSetting : Form
    {
        /// <summary>
        /// Holds the two registry-backed switches; a new instance has both false, which is also
        /// what the form treats as "disabled".
        /// </summary>
        public class Setting
        {
            public bool AllowLoad { get; set; }
            public bool AllowTrust { get; set; }
            public Setting()
            {

            }
        }

        /// <summary>
        /// All state objects are created here so handlers that fire before Load finishes, or after
        /// Load returns early, never see null settings or a null URL.
        /// </summary>
        public FrmSetting()
        {
            InitializeComponent();
            MySetting = new Setting();
            CurrentSetting = new Setting();
            InstallStatusError = new StringBuilder();
            Svrurl = "";
        }

        /// <summary>
        /// Log text shown by the error-log button; CheckAddinInstallStatus replaces it with a fresh
        /// builder on every run, so it only ever holds the latest check.
        /// </summary>
        private StringBuilder InstallStatusError { get; set; }

        /// <summary>
        /// Settings as last read from or written to the registry; compared against CurrentSetting
        /// to detect unsaved changes.
        /// </summary>
        private Setting MySetting { get; set; }

        /// <summary>
        /// Settings as currently chosen in the check boxes; only written to the registry by
        /// SetSetting.
        /// </summary>
        private Setting CurrentSetting { get; set; }

        /// <summary>
        /// Display name of the detected Excel version, or null when none was recognised; set
        /// together with PathKey in CheckExcelApp.
        /// </summary>
        private string Excel { get; set; }

        /// <summary>
        /// Version segment of the per-version Office registry path, used to reach the Excel
        /// Security key.
        /// </summary>
        private string PathKey { get; set; }
        private bool HasMyAddIn { get; set; }

        /// <summary>
        /// Service address as last loaded or saved, trimmed; an empty string means no address was
        /// stored for the user.
        /// </summary>
        private string Svrurl { get; set; }

        private void FrmSetting_Load(object sender, EventArgs e)
        {
            // Must run first: it fills Excel, PathKey and HasMyAddIn, which every later step of
            // Load depends on.
            CheckExcelApp();

            // The Excel name and PathKey are set together, so passing this check also guarantees
            // GetSetting gets a usable PathKey.
            if (string.IsNullOrEmpty(Excel))
            {
                lblStatus.Text = "您现在没有安装可识别的Office版本";
                lblStatus.BackColor = Color.Yellow;
                lblStatus.ForeColor = Color.Red;
                ckBoxAllowLoaded.Enabled = false;
                ckBoxAllowTrust.Enabled = false;
                return;
            }

            // Without the add-in key there is nothing to read or write, so the check boxes stay
            // disabled and only the URL is shown.
            if (!HasMyAddIn)
            {
                lblStatus.Text = "您现在没有安装插件: " + Gloabal.AddIn;
                lblStatus.BackColor = Color.Yellow;
                lblStatus.ForeColor = Color.Red;
                ckBoxAllowLoaded.Enabled = false;
                ckBoxAllowTrust.Enabled = false;
                txtSvrUrl.Text = Environment.GetEnvironmentVariable("KI_AddIn_PathUri", EnvironmentVariableTarget.User);
                return;
            }
            lblAllowLoaded.Text = Gloabal.AddIn + " 是否加载";
            lblAllowTrust.Text = Gloabal.AddIn + " 是否信任";
            Text = Gloabal.AddIn + " --> 检测和设置工具";
            txtSvrUrl.Text = Environment.GetEnvironmentVariable("KI_AddIn_PathUri", EnvironmentVariableTarget.User);
            Svrurl = Environment.GetEnvironmentVariable("KI_AddIn_PathUri", EnvironmentVariableTarget.User);
            // When no address is stored, Svrurl stays empty while the box shows Common.KIWebUri,
            // so the two differ and ChangeMySetting enables the save button, which invites the
            // user to persist the default address.
            if (!string.IsNullOrEmpty(Svrurl))
            {
                Svrurl = Svrurl.Trim();
            }
            else
            {
                Svrurl = string.Empty;
                txtSvrUrl.Text = Common.KIWebUri;
            }
            // Both settings objects start out equal, so the save button reads as unchanged until
            // the user toggles a box.
            MySetting = GetSetting();
            if (MySetting.AllowLoad)
            {
                CurrentSetting.AllowLoad = true;
            }
            else
            {
                CurrentSetting.AllowLoad = false;
            }
            if (MySetting.AllowTrust)
            {
                CurrentSetting.AllowTrust = true;
            }
            else
            {
                CurrentSetting.AllowTrust = false;
            }
            // Setting Checked raises CheckedChanged only when the value actually changes, so the
            // explicit ChangeMySetting call below is still needed when both flags stay false.
            ckBoxAllowLoaded.Checked = MySetting.AllowLoad;
            ckBoxAllowTrust.Checked = MySetting.AllowTrust;
            ChangeMySetting();
        }

        /// <summary>
        /// Reads the two flags from HKCU: loading counts as allowed only when LoadBehavior is the
        /// string "3", and trust only when the version-specific Security key exists and
        /// DisableAllAddins is "0"; any other or missing value reads as false.
        /// </summary>
        private Setting GetSetting()
        {
            Setting st = new Setting();
            RegistryKey rkHkcu = Registry.CurrentUser;
            RegistryKey rk = rkHkcu.OpenSubKey(@"Software\Microsoft\Office\Excel\Addins\" + Gloabal.AddIn,
                                                       true);
            st.AllowLoad = (rk.GetValue("LoadBehavior") != null && rk.GetValue("LoadBehavior").ToString() == "3");

            RegistryKey rs = rkHkcu.OpenSubKey(@"Software\Microsoft\Office\" + PathKey + @"\Excel\Security",
                                                       true);
            st.AllowTrust = (rs != null && rs.GetValue("DisableAllAddins") != null && rs.GetValue("DisableAllAddins").ToString() == "0");
            return st;
        }

        /// <summary>
        /// Writes LoadBehavior as 3 or 2 and DisableAllAddins as 0 or 1; a key that cannot be
        /// opened is skipped silently, so the method still returns true. Any exception is shown in
        /// a message box and the method returns false.
        /// </summary>
        private bool SetSetting(Setting st)
        {
            bool result = false;
            try
            {
                RegistryKey rkHkcu = Registry.CurrentUser;
                RegistryKey rk = rkHkcu.OpenSubKey(@"Software\Microsoft\Office\Excel\Addins\" + Gloabal.AddIn,
                                                           true);
                if (rk != null) rk.SetValue("LoadBehavior", (st.AllowLoad ? 3 : 2));

                RegistryKey rs = rkHkcu.OpenSubKey(@"Software\Microsoft\Office\" + PathKey + @"\Excel\Security",
                                                           true);
                if (rs != null) rs.SetValue("DisableAllAddins", (st.AllowTrust ? 0 : 1));
                result = true;
            }
            catch (UnauthorizedAccessException ex)
            {
                MessageBox.Show(ex.Message);
                result = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return result;

        }


        private void btnLog_Click(object sender, EventArgs e)
        {
            // Shows the log produced by the most recent CheckAddinInstallStatus run.
            FrmInfo frmInfo = new FrmInfo(InstallStatusError.ToString());
            frmInfo.StartPosition = FormStartPosition.CenterScreen;
            frmInfo.ShowDialog();

        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Saves the registry flags first, then the address; each part reports its own success
        /// line, and both lines are shown together in one message.
        /// </summary>
        private void btnSetting_Click(object sender, EventArgs e)
        {
            try
            {
                bool rs = SetSetting(CurrentSetting);
                StringBuilder sbuilder = new StringBuilder();
                // MySetting is updated only after a successful write, so a failed save leaves the
                // form showing unsaved changes.
                if (rs)
                {
                    if (CurrentSetting.AllowLoad)
                    {
                        MySetting.AllowLoad = true;
                    }
                    else
                    {
                        MySetting.AllowLoad = false;
                    }
                    if (CurrentSetting.AllowTrust)
                    {
                        MySetting.AllowTrust = true;
                    }
                    else
                    {
                        MySetting.AllowTrust = false;
                    }
                    ChangeMySetting();
                    sbuilder.AppendLine("插件设置成功.");
                }
                else
                {
                    sbuilder.AppendLine("插件设置失败,请联系IT支持人员.");
                }
                string str = txtSvrUrl.Text;
                if (!string.IsNullOrEmpty(str))
                {
                    str = str.Trim();
                }
                Uri uri;
                if (Uri.TryCreate(str, UriKind.Absolute, out uri))
                {
                    Environment.SetEnvironmentVariable("KI_AddIn_PathUri", str, EnvironmentVariableTarget.User);
                    Svrurl = str;
                    sbuilder.AppendLine("服务地址设置成功.");
                    sbuilder.AppendLine(Environment.NewLine);
                    sbuilder.AppendLine("请打开Excel验证");

                }
                else
                {
                    sbuilder.AppendLine("服务地址设置失败.");
                }
                MessageBox.Show(sbuilder.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show("设置失败,请联系IT支持人员\r\n" + ex.Message);
            }

        }

        /// <summary>
        /// Each toggle re-runs ChangeMySetting, which can trigger a full install check, including
        /// the network fetch of validation.xml.
        /// </summary>
        private void ckBoxAllowLoaded_CheckedChanged(object sender, EventArgs e)
        {
            CurrentSetting.AllowLoad = ckBoxAllowLoaded.Checked;
            ChangeMySetting();
        }

        private void ckBoxAllowTrust_CheckedChanged(object sender, EventArgs e)
        {
            CurrentSetting.AllowTrust = ckBoxAllowTrust.Checked;
            ChangeMySetting();
        }

        /// <summary>
        /// Chooses the save button's label and enabled state from the flag comparison, and then
        /// re-enables the button if the trimmed URL differs from Svrurl; the URL check must come
        /// second so it can override a disabled button.
        /// </summary>
        private void ChangeMySetting()
        {
            if (MySetting.AllowLoad == CurrentSetting.AllowLoad &&
                MySetting.AllowTrust == CurrentSetting.AllowTrust)
            {
                btnSetting.Text = "设  置";
                btnSetting.Enabled = false;
            }
            else
            {
                btnSetting.Text = "保  存";
                btnSetting.Enabled = true;
            }

            string str = txtSvrUrl.Text;
            if (!string.IsNullOrEmpty(str))
            {
                str = str.Trim();
            }

            if (Svrurl != str)
            {
                btnSetting.Enabled = true;
            }

            // The install check runs only when both flags are on; the log button is enabled on
            // failure but is not disabled again later in this method.
            if (CurrentSetting.AllowLoad && CurrentSetting.AllowTrust)
            {
                if (CheckAddinInstallStatus())
                {
                    lblStatus.Text = "[ " + Excel + "] 当前插件处于可用状态";
                    lblStatus.ForeColor = Color.Black;
                    lblStatus.BackColor = Color.Green;
                }
                else
                {
                    lblStatus.Text = "[ " + Excel + "] 当前不可用,请点击 [错误日志] 按钮";
                    lblStatus.ForeColor = Color.Red;
                    lblStatus.BackColor = Color.Yellow;
                    btnLog.Enabled = true;
                }
            }
            else
            {
                lblStatus.Text = "[ " + Excel + "] 当前插件处于禁用状态";
                lblStatus.ForeColor = Color.Red;
                lblStatus.BackColor = Color.Yellow;
            }
        }

        /// <summary>
        /// Only the two flags are compared here, so an unsaved address change closes without a
        /// prompt; answering No cancels the close and keeps the form open, while Yes saves and lets
        /// it close.
        /// </summary>
        private void FrmSetting_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (MySetting.AllowLoad != CurrentSetting.AllowLoad || MySetting.AllowTrust != CurrentSetting.AllowTrust)
            {
                DialogResult dr = MessageBox.Show("当前设置已改变,是否需保存?", "操作提示", MessageBoxButtons.YesNo);
                if (dr == DialogResult.No)
                {
                    e.Cancel = true;
                }
                else
                {
                    SetSetting(CurrentSetting);
                }

            }
        }

        /// <summary>
        /// Derives the Excel version from the folder name in the App Paths "Path" value, which is
        /// expected to end with a backslash; for example "C:\Program Files\Microsoft
        /// Office\Office14\" has its last character dropped, the last segment "Office14" is
        /// lower-cased to "office14", and that maps to "Office 2010" with PathKey "14.0".
        /// </summary>
        private void CheckExcelApp()
        {
            RegistryKey rkHklm = Registry.LocalMachine;
            RegistryKey rk = rkHklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Excel.exe");
            if (rk != null)
            {
                string path = rk.GetValue("Path").ToString();
                string tempStr = path.Substring(0, path.Length - 1);
                string result = tempStr.Substring(tempStr.LastIndexOf(@"\") + 1);
                if (!string.IsNullOrEmpty(result)) result = result.Trim();
                if (!string.IsNullOrEmpty(result)) result = result.ToLower();
                switch (result)
                {
                    case "office11":
                        Excel = "Office 2003";
                        PathKey = "11.0";
                        break;
                    case "office12":
                        Excel = "Office 2007";
                        PathKey = "12.0";
                        break;
                    case "office14":
                        Excel = "Office 2010";
                        PathKey = "14.0";
                        break;
                    case "office15":
                        Excel = "Office 2013";
                        PathKey = "15.0";
                        break;
                    // An unlisted folder name leaves Excel and PathKey unset, which Load reports
                    // as no recognised Office version.
                    default:
                        break;
                }
            }
            else
            {
                Excel = null;
            }

            RegistryKey rkHkcu = Registry.CurrentUser;
            RegistryKey rkAddIn = rkHkcu.OpenSubKey(@"Software\Microsoft\Office\Excel\Addins\" + Gloabal.AddIn,
                                                       true);
            // Only the key's presence matters here; its values are read later by GetSetting and
            // CheckAddinInstallStatus.
            HasMyAddIn = (rkAddIn != null);
        }

        /// <summary>
        /// Rebuilds the error log and returns true only when the manifest file, the add-in assembly
        /// and every file named in the server's validation.xml exist.
        /// </summary>
        private bool CheckAddinInstallStatus()
        {
            InstallStatusError = new StringBuilder();
            bool result = false;
            string str = txtSvrUrl.Text;
            if (!string.IsNullOrEmpty(str))
            {
                str = str.Trim();
            }
            RegistryKey rkHkcu = Registry.CurrentUser;
            RegistryKey rk = rkHkcu.OpenSubKey(@"Software\Microsoft\Office\Excel\Addins\" + Gloabal.AddIn, true);
            string manifest = rk.GetValue("Manifest").ToString();
            if (manifest.IndexOf("|") > -1)
            {
                manifest = manifest.Substring(0, manifest.IndexOf("|"));
            }
            string addinPath = manifest.Replace("file:///", "");
            result = File.Exists(manifest.Replace("file:///", ""));
            FileInfo finfo = new FileInfo(addinPath);
            string localDir = finfo.FullName;
            string instDir = Common.InstallLocalPackageDirectory;
            // The manifest's extension is swapped for ".dll" to locate the assembly beside it, so
            // "C:/x/Addin.vsto" gives "C:/x/Addin.dll".
            addinPath = addinPath.Replace(finfo.Extension, ".dll");
            // When an install package directory is configured, the assembly and the dependency
            // files are looked up there instead, using the manifest's file name as the anchor.
            if (!string.IsNullOrWhiteSpace(instDir))
            {
                if (!instDir.EndsWith(@"\"))
                    instDir = instDir + @"\";
                addinPath = instDir + "MELBEREN.Excel.AddIn.dll";
                DirectoryInfo binz = new DirectoryInfo(instDir + "binz");
                instDir = instDir + finfo.Name;
                localDir = instDir;
                // Without a "binz" folder under the package directory, the method returns success
                // at once and skips all later checks.
                if (!binz.Exists)
                {
                    return true;
                }
            }
            if (result)
            {
                XmlDocument xdoc = new XmlDocument();
                try
                {
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                    // The list is read from "validation.xml" under the service address, adding a
                    // "/" only when needed; DTDs are prohibited, and a load failure is logged and
                    // leaves the document empty.
                    using (XmlReader reader = XmlReader.Create(str + (str.EndsWith("/") ? "validation.xml" : ("/validation.xml")), readerSettings))
                    {
                        xdoc.Load(reader);
                    }
                }
                catch (Exception ex)
                {
                    InstallStatusError.AppendLine(Environment.NewLine);
                    InstallStatusError.AppendLine(ex.Message);
                }

                if (File.Exists(addinPath))
                {
                    // An empty document has no root element, so a failed download ends up in this
                    // branch and reports that the list could not be fetched.
                    if (xdoc.DocumentElement != null)
                    {
                        if (xdoc.DocumentElement.ChildNodes.Count > 0)
                        {
                            int i = 0;
                            foreach (XmlNode xnode in xdoc.DocumentElement.ChildNodes)
                            {
                                // Each entry is resolved by swapping the manifest file name in
                                // localDir for the entry text without its ">" characters; for
                                // example "C:\x\Addin.vsto" with entry "dep.dll>" is checked as
                                // "C:\x\dep.dll".
                                if (
                                    !File.Exists(
                                        new FileInfo(localDir.Replace(finfo.Name, xnode.InnerText.Replace(">", ""))).
                                            FullName)) // remove file's postfix ">"
                                {
                                    InstallStatusError.AppendLine(Environment.NewLine);
                                    InstallStatusError.AppendLine("安装插件依赖项缺失:" +
                                     new FileInfo(localDir.Replace(finfo.Name, xnode.InnerText.Replace(">", ""))).FullName); // remove file's postfix ">"
                                    result = false;
                                    i++;
                                }
                            }
                            // After any missing entry, the log also gives the package download
                            // link under the service address and the folder to extract it into.
                            if (i > 0)
                            {
                                InstallStatusError.AppendLine(Environment.NewLine);
                                InstallStatusError.AppendLine("由于插件依赖项缺失，请打开网址下载 " + Gloabal.AddIn + ".rar :"
                                                              +
                                                              str +
                                                              (str.EndsWith("/")
                                                                   ? "ReleasePackage/MELBEREN.AddInUI.zip"
                                                                   : ("/ReleasePackage/MELBEREN.AddInUI.zip")));
                                InstallStatusError.AppendLine(Environment.NewLine);
                                InstallStatusError.AppendLine("下载完成后，请解压至: " +
                                                              finfo.DirectoryName);
                                result = false;
                            }
                        }
                        else
                        {
                            InstallStatusError.AppendLine(Environment.NewLine);
                            InstallStatusError.AppendLine("安装插件依赖项验证文件没有包含任何项:" + xdoc.BaseURI);
                            result = false;
                        }

                    }
                    else
                    {
                        InstallStatusError.AppendLine(Environment.NewLine);
                        InstallStatusError.AppendLine("安装插件依赖项验证文件无法获取:" + xdoc.BaseURI);
                        result = false;
                    }

                }
                else
                {
                    InstallStatusError.AppendLine(Environment.NewLine);
                    InstallStatusError.AppendLine("安装插件已损坏，请检查安装插件:" + new FileInfo(addinPath).Name);
                    result = false;
                }
            }
            else
            {
                InstallStatusError.AppendLine(Environment.NewLine);
                InstallStatusError.AppendLine("安装目录已被损坏，请检查安装目录:" + finfo.Directory.Name);
            }
            // The header is inserted at the start so it appears above the specific messages that
            // were appended earlier.
            if (!result)
            {
                InstallStatusError.Insert(0, "插件检测需要插件第一次成功执行");
            }
            return result;
        }

        private bool CheckReference(Assembly asb, string svrpath)
        {
            bool result = true;
            foreach (var item in asb.GetReferencedAssemblies())
            {
                Assembly refasb = null;
                bool tmp;
                try
                {
                    refasb = Assembly.Load(item.FullName);
                    tmp = CheckReference(refasb, svrpath);
                }
                catch (Exception)
                {
                    InstallStatusError.AppendLine(Environment.NewLine);
                    InstallStatusError.AppendLine("安装插件的依赖项已损坏，请在安装目录下检查安装文件:" + item.Name);
                    result = false;
                    continue;
                }
                return tmp;
            }
            return result;
        }

        /// <summary>
        /// Applies the same save-button rule as ChangeMySetting on every key release, but without
        /// re-running the install check.
        /// </summary>
        private void txtSvrUrl_KeyUp(object sender, KeyEventArgs e)
        {
            string str = txtSvrUrl.Text;
            if (!string.IsNullOrEmpty(str))
            {
                str = str.Trim();
            }
            if (MySetting.AllowLoad == CurrentSetting.AllowLoad && MySetting.AllowTrust == CurrentSetting.AllowTrust)
            {
                if (Svrurl != str)
                {
                    btnSetting.Enabled = true;
                }
                else
                {
                    btnSetting.Enabled = false;
                }
            }
            else
            {
                btnSetting.Enabled = true;
            }
        }

        private void btnAdSetting_Click(object sender, EventArgs e)
        {
            InitKIPackageWizard.RepairInstall();
        }
    }
}
