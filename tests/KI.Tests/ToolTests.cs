using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MELBEREN.Excel.Tool;
using Microsoft.Win32;
using Xunit;

namespace KI.Tests
{
    /// <summary>
    /// Runs a job of the tool on its own STA thread, as the program's main thread, and answers each
    /// MessageBox with its first button (OK, Yes), keeping its text. An error-log window is read and
    /// closed; with closeWindows, a window the job shows on an error is closed too.
    /// </summary>
    internal static class ToolRun
    {
        /// <summary>
        /// Blocks for up to two minutes and returns message-box texts, error-log texts and, with
        /// closeWindows, the type names of closed windows, in the order seen. An exception from the
        /// job comes back wrapped as the inner exception.
        /// </summary>
        public static List<string> Run(Action job, bool closeWindows = false)
        {
            // Mono keeps one marshaling control for every WindowsFormsSynchronizationContext, on the
            // thread that makes the first: make it on the tests' thread, where the upgrade tests pump.
            new WindowsFormsSynchronizationContext();
            List<string> shown = new List<string>();
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                // A Windows Forms timer ticks only while its own thread pumps messages, such as
                // inside a modal MessageBox, Application.Run or a shown form's loop, so it reaches
                // every box the job raises.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    Form[] forms = Application.OpenForms.Cast<Form>().ToArray();
                    // Depends on Mono's MessageBox being a form of type MessageBoxForm with its
                    // text in the private field msgbox_text.
                    Form box = forms.FirstOrDefault(form => form.GetType().Name == "MessageBoxForm");
                    if (box != null)
                    {
                        shown.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        // Returning after one box handles a single box per 200 ms tick; other
                        // forms wait for a later tick.
                        box.Controls.OfType<Button>().First().PerformClick();
                        return;
                    }
                    foreach (Form form in forms)
                    {
                        // FrmInfo's only control is its text box, so Controls[0].Text is the error
                        // log. Other visible forms are closed only when closeWindows is set, which
                        // lets Application.Run end after a refusal.
                        if (form is FrmInfo || (closeWindows && form.Visible))
                        {
                            shown.Add(form is FrmInfo ? form.Controls[0].Text : form.GetType().Name);
                            form.Close();
                        }
                    }
                };
                timer.Start();
                try
                {
                    // The exception is caught here because one left unhandled on this thread would
                    // end the test process instead of failing the test.
                    job();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                timer.Dispose();
            });
            // As a background thread, a hung job cannot keep the process alive after Join gives
            // up.
            thread.IsBackground = true;
            // The apartment state must be set before Start, and Windows Forms needs STA.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(120000), "the job did not end");
            if (error != null)
            {
                throw new Exception("the job failed", error);
            }
            return shown;
        }
    }

    /// <summary>
    /// The tool's jobs, on a download folder made beside the tests (Common.InstallLocalPackageDirectory),
    /// installing into Common.InstallTargetDirectory, with the Excel stand-in registered, the browser
    /// stand-in on PATH and the VSTO installer stand-in found in the current folder (App.config).
    /// </summary>
    public class ToolTests
    {
        private const string AddInKey = @"Software\Microsoft\Office\Excel\Addins\MELBEREN.Excel.AddIn";
        private const string SecurityKey = @"Software\Microsoft\Office\15.0\Excel\Security";
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// The stubs folder lies five folders above the test binaries.
        /// </summary>
        private static readonly string Stubs = Path.GetFullPath(Path.Combine(Bin, "../../../../../stubs"));
        private static readonly string BrowserLog = Path.Combine(Stubs, "iexplore", "iexplore.log");
        private static readonly string ExcelLog = Path.Combine(Stubs, "Excel", "bin", "Office15", "Excel.log");
        private static readonly string Package = Path.Combine(Bin, "KI.Excel.AddIn");
        private static readonly string Desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

        static ToolTests()
        {
            // Runs once before the first test of this class, so every test shares the add-in name,
            // the current folder, PATH and the Excel registration.
            Gloabal.AddIn = "MELBEREN.Excel.AddIn";
            Environment.CurrentDirectory = Bin;
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Stubs, "iexplore") + ":" + Environment.GetEnvironmentVariable("PATH"));
            Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Stubs, "Excel", "bin", "Office15", "Excel.exe") + "\" /regserver")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            }).WaitForExit();
        }

        public ToolTests()
        {
            if (Directory.Exists(Common.InstallTargetDirectory))
            {
                Directory.Delete(Common.InstallTargetDirectory, true);
            }
            // With false, a missing key does not throw.
            Registry.CurrentUser.DeleteSubKeyTree(AddInKey, false);
            Registry.CurrentUser.CreateSubKey(SecurityKey).SetValue("DisableAllAddins", 1);
            foreach (string lnk in new[] { "KI 修复工具.lnk", "KI系统.lnk" })
            {
                // File.Delete does not throw when the shortcut is absent.
                File.Delete(Path.Combine(Desktop, lnk));
            }
            if (Directory.Exists(Package))
            {
                Directory.Delete(Package, true);
            }
            Directory.CreateDirectory(Package);
            // Three small files whose contents are their own names stand in for the package the
            // tool installs from.
            foreach (string file in new[] { "MELBEREN.Excel.AddIn.vsto", "MELBEREN.Excel.AddIn.dll", "KI.Excel.AddIn.cer" })
            {
                File.WriteAllText(Path.Combine(Package, file), file);
            }
        }

        private static string InstalledManifest()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(AddInKey))
            {
                Assert.NotNull(key);
                // Convert.ToString lets a DWORD 3 and a string "3" compare alike.
                Assert.Equal("3", Convert.ToString(key.GetValue("LoadBehavior")));
                string manifest = Convert.ToString(key.GetValue("Manifest")).Replace("file:///", "");
                return manifest.Substring(0, manifest.IndexOf('|'));
            }
        }

        // The browser and Excel are started without waiting: wait for the line they append.
        private static void AssertLogGets(string log, string text, int linesBefore)
        {
            // Tries up to 100 times at 100 ms, about ten seconds. Only lines after linesBefore
            // count, so an earlier test's line cannot pass the check.
            for (int i = 0; i < 100; i++)
            {
                if (File.Exists(log) && File.ReadAllLines(log).Skip(linesBefore).Any(line => line.Contains(text)))
                {
                    return;
                }
                Thread.Sleep(100);
            }
            Assert.True(false, log + " did not get " + text);
        }

        // The add-in registered from the download folder, loaded and trusted, as the settings window sees it.
        private static FrmSetting ShowSettingsOfTheRegisteredPackage()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AddInKey))
            {
                key.SetValue("Manifest", "file:///" + Path.Combine(Package, "MELBEREN.Excel.AddIn.vsto") + "|vstolocal");
                key.SetValue("LoadBehavior", 3);
            }
            // ShowSettingsOfTheRegisteredPackage must run inside a ToolRun job, since it shows a
            // form on the calling thread.
            Registry.CurrentUser.CreateSubKey(SecurityKey).SetValue("DisableAllAddins", 0);
            FrmSetting form = new FrmSetting();
            form.Show();
            return form;
        }

        private static int Lines(string log)
        {
            // A log that does not exist yet counts as zero lines.
            return File.Exists(log) ? File.ReadAllLines(log).Length : 0;
        }

        private static void AssertShortcuts()
        {
            Assert.Contains("Arguments=-Repair", File.ReadAllLines(Path.Combine(Desktop, "KI 修复工具.lnk")));
            Assert.Contains(File.ReadAllLines(Path.Combine(Desktop, "KI系统.lnk")), line => line.StartsWith("TargetPath=") && line.EndsWith(@"\Office15\Excel.exe"));
        }

        [Fact]
        public void OneClickInstall_CopiesRegistersWritesShortcutsAndStartsExcel()
        {
            // Counted before the job so only Excel's new start line satisfies the final check.
            int excelLines = Lines(ExcelLog);

            // AdvanceSetting stays hidden and installs on the first idle, and Application.Run
            // returns when the install exits the loop.
            List<string> shown = ToolRun.Run(() => Application.Run(new AdvanceSetting()));

            // The exact list proves that the success box was the only box shown.
            Assert.Equal(new[] { "成功安装KI" }, shown);
            string manifest = InstalledManifest();
            // DirectoryInfo turns the install folder into the full path the manifest holds, and
            // the install goes into a KI.Excel.AddIn_ folder with a suffix.
            Assert.StartsWith(Path.Combine(new DirectoryInfo(Common.InstallTargetDirectory).FullName, "KI.Excel.AddIn_"), manifest);
            Assert.True(File.Exists(manifest));
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(manifest), "MELBEREN.Excel.AddIn.dll")));
            // The test expects a file at this path, whatever its name says.
            Assert.True(File.Exists(Common.InstallTargetToolDirectory));
            // The constructor set DisableAllAddins to 1, so 0 here shows that the install cleared
            // it.
            Assert.Equal(0, Registry.CurrentUser.OpenSubKey(SecurityKey).GetValue("DisableAllAddins"));
            AssertShortcuts();
            AssertLogGets(ExcelLog, " started", excelLines);
        }

        [Fact]
        public void RunExcel_WithoutTheAddIn_OpensTheDownloadPage()
        {
            int browserLines = Lines(BrowserLog);

            List<string> shown = ToolRun.Run(InitKIPackageWizard.RunKIExcel);

            Assert.Equal(new[] { "未正确安装KI,请重新下载进行安装" }, shown);
            AssertLogGets(BrowserLog, "open " + Common.KIWebUri, browserLines);
        }

        [Fact]
        public void SettingsWindow_SavesTheFlags_AndAsksToSaveChangedFlagsOnClose()
        {
            List<string> shown = ToolRun.Run(() =>
            {
                FrmSetting form = ShowSettingsOfTheRegisteredPackage();
                ((CheckBox)form.Controls.Find("ckBoxAllowLoaded", true)[0]).Checked = false;
                ((Button)form.Controls.Find("btnSetting", true)[0]).PerformClick();
                // Unchecking load and saving is expected to write LoadBehavior 2.
                Assert.Equal(2, Registry.CurrentUser.OpenSubKey(AddInKey).GetValue("LoadBehavior"));

                ((CheckBox)form.Controls.Find("ckBoxAllowTrust", true)[0]).Checked = false;
                // Trust was changed without saving, so closing raises the save question. ToolRun
                // answers Yes, which turns DisableAllAddins from 0 back to 1, as checked below.
                form.Close();
            });

            Assert.StartsWith("插件设置成功.", shown[0]);
            Assert.Equal("当前设置已改变,是否需保存?", shown[1]);
            Assert.Equal(1, Registry.CurrentUser.OpenSubKey(SecurityKey).GetValue("DisableAllAddins"));
        }

        [Fact]
        public void Repair_ReregistersTheAddInFromANewFolder()
        {
            // An existing install in KI.Excel.AddIn_1 holding the package files, which the repair
            // is expected to delete and replace with a new folder.
            string old = Path.Combine(new DirectoryInfo(Common.InstallTargetDirectory).FullName, "KI.Excel.AddIn_1");
            Directory.CreateDirectory(old);
            foreach (FileInfo file in new DirectoryInfo(Package).GetFiles())
            {
                file.CopyTo(Path.Combine(old, file.Name));
            }

            List<string> shown = ToolRun.Run(() =>
            {
                FrmSetting form = new FrmSetting();
                form.Show();
                ((Button)form.Controls.Find("btnAdSetting", true)[0]).PerformClick();
            });

            // Only the absence of the repair error box is checked, and any other box is answered
            // and ignored.
            Assert.DoesNotContain(shown, text => text.StartsWith("修复发生错误"));
            string manifest = InstalledManifest();
            Assert.False(Directory.Exists(old));
            // The literal "/" is the Unix separator that Path.Combine gives on this machine.
            Assert.StartsWith(Path.GetDirectoryName(old) + "/KI.Excel.AddIn_", manifest);
            Assert.True(File.Exists(manifest));
            AssertShortcuts();
        }

        [Fact]
        public void WhileExcelRuns_InstallAndStartAreRefused()
        {
            // A copy of /bin/sleep named Excel gives a running process named Excel for 60 seconds.
            string fakeExcel = Path.Combine(Path.GetTempPath(), "ki-tests-excel", "Excel");
            Directory.CreateDirectory(Path.GetDirectoryName(fakeExcel));
            File.Copy("/bin/sleep", fakeExcel, true);
            Process excel = Process.Start(new ProcessStartInfo(fakeExcel, "60") { UseShellExecute = false });
            try
            {
                // closeWindows is on because the refused install shows the AdvanceSetting window,
                // which must close before Application.Run can return.
                List<string> shown = ToolRun.Run(() => Application.Run(new AdvanceSetting()), true);
                shown.AddRange(ToolRun.Run(InitKIPackageWizard.RunKIExcel));

                // The order is the install refusal, the closed AdvanceSetting window, then the
                // start refusal.
                Assert.Equal(new[] { " Excel 正在运行,请关闭所有Excel程序,再进行安装", "AdvanceSetting", " 若要运行KI程序,请先关闭所有Excel程序" }, shown);
                Assert.Null(Registry.CurrentUser.OpenSubKey(AddInKey));
                Assert.False(Directory.Exists(Common.InstallTargetDirectory));
            }
            finally
            {
                // Kill is in finally so the sleeping process does not outlive a failed test.
                excel.Kill();
            }
        }

        [Fact]
        public void WithoutTheVSTOInstaller_InstallStopsAndBothJobsSendToTheDownloadPage()
        {
            const string missing = "VSTO 未安装 ：VSTOInstaller.exe ,请安装vstor_redist";
            int browserLines = Lines(BrowserLog);
            Environment.CurrentDirectory = Path.GetTempPath();
            try
            {
                List<string> shown = ToolRun.Run(() => Application.Run(new AdvanceSetting()));

                Assert.Equal(new[] { missing }, shown);
                AssertLogGets(BrowserLog, "open " + Common.KIWebUri, browserLines);
                Assert.False(Directory.Exists(Common.InstallTargetDirectory));
                Assert.Null(Registry.CurrentUser.OpenSubKey(AddInKey));

                browserLines = Lines(BrowserLog);
                shown = ToolRun.Run(InitKIPackageWizard.RunKIExcel);

                // Only the first message of RunKIExcel is pinned.
                Assert.Equal(missing, shown[0]);
                AssertLogGets(BrowserLog, "open " + Common.KIWebUri, browserLines);
            }
            finally
            {
                Environment.CurrentDirectory = Bin;
            }
        }

        [Fact]
        public void ExcelInAnUnlistedOfficeFolder_LeavesTheToolUsable()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Excel.exe", true))
            {
                object excel = key.GetValue("Path");
                key.SetValue("Path", @"C:\Program Files\Microsoft Office\Office99\");
                key.Flush();
                // The jobs' first use of Common, in a fresh domain, where ToolTests' static constructor does not run.
                AppDomain domain = AppDomain.CreateDomain("unlisted Excel", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    // The lambda captures nothing, so it can run in the other domain. There the
                    // first use of Common sees the Office99 path and must neither throw nor report
                    // Excel as running.
                    domain.DoCallBack(() => Assert.False(Common.CheckProcessRunning("Excel")));
                }
                finally
                {
                    AppDomain.Unload(domain);
                    key.SetValue("Path", excel);
                }
            }
        }

        [Fact]
        public void ErrorLog_ListsTheFilesOfValidationXmlThatThePackageLacks()
        {
            Directory.CreateDirectory(Path.Combine(Package, "binz"));
            string server = Path.Combine(Path.GetTempPath(), "ki-tests-server");
            Directory.CreateDirectory(server);
            // Each entry ends in an escaped '>' after the file name. Of the two files, only
            // Missing.dll is absent from the package.
            File.WriteAllText(Path.Combine(server, "validation.xml"),
                "<files><file>MELBEREN.Excel.AddIn.dll&gt;</file><file>Missing.dll&gt;</file></files>");
            List<string> shown = ToolRun.Run(() =>
            {
                FrmSetting form = ShowSettingsOfTheRegisteredPackage();
                // A local folder serves as the server address, so validation.xml is read from it.
                form.Controls.Find("txtSvrUrl", true)[0].Text = server;
                CheckBox load = (CheckBox)form.Controls.Find("ckBoxAllowLoaded", true)[0];
                load.Checked = false;
                load.Checked = true;
                ((Button)form.Controls.Find("btnLog", true)[0]).PerformClick();
                // The form is disposed rather than closed, so no close-time save question appears
                // and the error log is the only text.
                form.Dispose();
            });

            // Single fails unless exactly one text was shown, which here is the FrmInfo log
            // ToolRun read.
            string log = shown.Single();
            Assert.StartsWith("插件检测需要插件第一次成功执行", log);
            // The log is split on '\n', and Trim drops any trailing '\r' from lines that end in
            // CRLF.
            Assert.EndsWith("Missing.dll", log.Split('\n').Single(line => line.Contains("安装插件依赖项缺失:")).Trim());
        }
    }
}
