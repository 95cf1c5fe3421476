/*
 * Runs an external upgrade service under mono on a free loopback port, serving a temp folder that
 * holds two text files as version 1.1, and checks what UpgradeHelp does against it. Each test
 * starts from a fresh add-in folder with an empty binz subfolder. Environment variables point
 * UpgradeHelp at that folder and at the service URL. RunUpgrade pumps Windows Forms messages until
 * the progress reaches 100 or shows the error text. Results are read back from the copied files
 * and from Config.dat through BinaryFormatter.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using MELBEREN.AddIn.Package;
using MELBEREN.AddIn.Upgrade;
using Xunit;

namespace KI.Tests
{
    /// <summary>Starts the upgrade service stand-in on a free port, serving a made folder as version 1.1.</summary>
    public class UpgradeServiceFixture : IDisposable
    {
        public readonly string Url;
        private readonly Process service;

        public UpgradeServiceFixture()
        {
            // The served folder is a fixed temp path, so its two files are rewritten on every run
            // and the service always sees version 1.1 content.
            string served = Path.Combine(Path.GetTempPath(), "ki-tests-served");
            Directory.CreateDirectory(served);
            File.WriteAllText(Path.Combine(served, "MELBEREN.Excel.AddIn.dll"), "1.1");
            File.WriteAllText(Path.Combine(served, "MELBEREN.Excel.AddIn.vsto"), "manifest 1.1");

            // Binding to port 0 lets the OS pick a free port; the listener is stopped again so the
            // service can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpgradeService.exe");
            // The service gets four arguments in order: the quoted exe path, the port, the quoted
            // served folder and the version 1.1.
            service = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " \"" + served + "\" 1.1")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // This blocks until the service prints its first line, so no test starts before that
            // output; the line itself is ignored.
            service.StandardOutput.ReadLine();
            Url = "http://127.0.0.1:" + port + "/";
        }

        public void Dispose()
        {
            // xUnit disposes a class fixture once all tests in the class are done, so one service
            // process is shared by every test.
            service.Kill();
        }
    }

    // UpgradeHelp keeps the binz folder of the first add-in folder it sees, so all tests share one.
    public class UpgradeTests : IClassFixture<UpgradeServiceFixture>
    {
        private static readonly string AddIn = Path.Combine(Path.GetTempPath(), "ki-tests-addin");
        private static readonly string Dll = Path.Combine(AddIn, "MELBEREN.Excel.AddIn.dll");
        private static readonly string ConfigDat = Path.Combine(AddIn, "binz", "Config.dat");
        /// <summary>
        /// The exact progress text UpgradeHelp shows on failure; RunUpgrade stops waiting when it
        /// appears.
        /// </summary>
        private const string Failed = "下载或更新程序集出错,请修复KI程序并重新运行Excel程序";
        private readonly UpgradeServiceFixture fixture;

        /// <summary>
        /// xUnit builds a new instance per test, so this reset runs before each test and also
        /// restores the URL that one test clears.
        /// </summary>
        public UpgradeTests(UpgradeServiceFixture fixture)
        {
            this.fixture = fixture;
            if (Directory.Exists(AddIn))
            {
                Directory.Delete(AddIn, true);
            }
            Directory.CreateDirectory(Path.Combine(AddIn, "binz"));
            Environment.SetEnvironmentVariable("KI_AddIn_Path", AddIn);
            Environment.SetEnvironmentVariable("KI_AddIn_Upgrade_WebUrl", fixture.Url);
        }

        // As in the add-in, the download's events come back in order on the calling UI thread.
        private static void RunUpgrade(bool fails = false)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            UpgradeHelp.Upgrade();
            // At most 500 rounds of 20 ms, about 10 seconds, before the assertions run anyway.
            for (int i = 0; i < 500 && UpgradeHelp.ProgressPercentage < 100 && UpgradeHelp.ProgressText != Failed; i++)
            {
                // Pumping the message loop lets callbacks posted to the
                // WindowsFormsSynchronizationContext run on this thread.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            if (fails)
            {
                Assert.Equal(Failed, UpgradeHelp.ProgressText);
            }
            else
            {
                Assert.Equal(100, UpgradeHelp.ProgressPercentage);
            }
        }

        private static UpgradeConfig ReadConfig()
        {
            using (FileStream fs = File.OpenRead(ConfigDat))
            {
                return (UpgradeConfig)new BinaryFormatter().Deserialize(fs);
            }
        }

        private static void MarkUpgradeFailed()
        {
            // Only UpgradeSucess changes; the version and other fields are written back unchanged.
            UpgradeConfig config = ReadConfig();
            config.UpgradeSucess = false;
            using (FileStream fs = File.Create(ConfigDat))
            {
                new BinaryFormatter().Serialize(fs, config);
            }
        }

        [Fact]
        public void UpgradeCopiesTheServedVersionIntoTheAddInFolder()
        {
            RunUpgrade();

            Assert.Equal("1.1", File.ReadAllText(Dll));
            Assert.Equal("manifest 1.1", File.ReadAllText(Path.Combine(AddIn, "MELBEREN.Excel.AddIn.vsto")));
            UpgradeConfig config = ReadConfig();
            Assert.Equal("1.1", config.Version);
            Assert.True(config.UpgradeSucess);
            Assert.Equal("1.1", MELBEREN.AddIn.Helper.Const.CurrentVersion);
        }

        [Fact]
        public void EmptyAnswerReappliesTheLastPackageOnlyAfterAFailedUpgrade()
        {
            RunUpgrade();
            // A marker content, so a later run shows whether it copied the package again.
            File.WriteAllText(Dll, "local");

            // Same version: the service answers nothing, Config.dat says the upgrade succeeded.
            RunUpgrade();
            Assert.Equal("local", File.ReadAllText(Dll));

            MarkUpgradeFailed();
            RunUpgrade();
            Assert.Equal("1.1", File.ReadAllText(Dll));
            Assert.True(ReadConfig().UpgradeSucess);
        }

        [Fact]
        public void ReapplyingWithoutTheSavedZipEndsInTheErrorText()
        {
            RunUpgrade();
            File.WriteAllText(Dll, "local");
            MarkUpgradeFailed();
            // The saved zip is named from the version, here 1.1.
            File.Delete(Path.Combine(AddIn, "binz", "MELBEREN1.1.zip"));

            // The empty answer reapplies the failed upgrade, but its zip is gone: the last outputs are not copied.
            RunUpgrade(true);
            Assert.Equal("local", File.ReadAllText(Dll));
            Assert.False(ReadConfig().UpgradeSucess);
        }

        [Fact]
        public void UnsetServiceAddressEndsInTheErrorTextAndALogEntry()
        {
            // Without RunUpgrade there is no message pump, so the error text must be set before
            // Upgrade returns.
            Environment.SetEnvironmentVariable("KI_AddIn_Upgrade_WebUrl", null);

            UpgradeHelp.Upgrade();

            Assert.Equal(Failed, UpgradeHelp.ProgressText);
            // The log name carries today's date in yyyy-MM-dd form.
            string log = AppDomain.CurrentDomain.BaseDirectory + @"\add." + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            Assert.Contains("获取KI环境变量出错", File.ReadAllText(log));
            // Nothing was downloaded, so the add-in folder holds no dll.
            Assert.False(File.Exists(Dll));
        }

        [Fact]
        public void CurrentVersionIsADashWithoutConfigDat()
        {
            // With no Config.dat yet, the current version reads as a dash.
            Assert.Equal("-", new UpgradeHelp().GetCurrentVersion());
            RunUpgrade();
            Assert.Equal("1.1", new UpgradeHelp().GetCurrentVersion());
        }
    }
}
