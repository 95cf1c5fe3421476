/*
 * Downloads and installs add-in updates. Upgrade builds a fresh instance, Init loads the add-in
 * folder and upgrade URL into static fields, and Downing asks the server for a package, sending
 * the version recorded in binz\Config.dat. The completion callback does one of two things. It
 * either deserializes a ZipPackage and saves its zip and config into binz, or, for a reply under
 * 20 bytes, reinstalls the saved zip when the last install was not marked successful. UnZip
 * extracts into binz\Outputs, CopyFile overwrites the add-in folder with those files and
 * CompleteUpgrade records the outcome, while static working, ProgressText and ProgressPercentage
 * are read by callers polling progress.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using System.Runtime.Serialization.Formatters.Binary;
using MELBEREN.AddIn.Package;
using System.Runtime.Serialization;

//////////////////////////////////////////
//升级或安装KI XCEL 加载项。
//
/////////////////////////////////////////
namespace MELBEREN.AddIn.Upgrade
{
    public class UpgradeHelp
    {
        private MyEventLog log = new MyEventLog();
        private static double dseconds = 1000 * 60 * 10;
        private static string WebUrl = "";
        /// <summary>
        /// Static and shared by every instance; Init reloads AddInPath and WebUrl on each Upgrade,
        /// while UpgradeTempPath is resolved once by Downing and then kept.
        /// </summary>
        private static string AddInPath = "";
        private static string UpgradeTempPath = "";
        /// <summary>
        /// One client per instance; DownloadData attaches its progress and completion handlers to
        /// it.
        /// </summary>
        private WebClient webclient = new WebClient();
        private static UpgradeHelp help;
        /// <summary>
        /// Blocks overlapping upgrades: set by Downing and cleared only by
        /// DownLoadAndUpdateCompleted or DownLoadAndUpdateError.
        /// </summary>
        private static bool working = false;

        /// <summary>
        /// Runs 0 to 99 during the download and becomes 100 only after the completion callback
        /// finishes; the error path leaves the last value in place.
        /// </summary>
        public static int ProgressPercentage{get;set;}
        public static string ProgressText { get; private set; }

        /// <summary>
        /// Replaces the static instance on every call, so later WriteLog calls use the newest one;
        /// the download is asynchronous, so this returns as soon as the request is started or
        /// skipped.
        /// </summary>
        public static void  Upgrade()
        {
            help = new UpgradeHelp();
            help.Init();
            help.Downing();
        }


        private void Init()
        {
            // Progress is cleared on each Init, including the one WriteLog triggers when no
            // instance exists yet.
            ProgressText = string.Empty;
            ProgressPercentage = 0;

            log.Source = "KI_AddIn";
            AddInPath = MELBEREN.AddIn.Helper.Const.KI_AddIn_Path;
            WebUrl = MELBEREN.AddIn.Helper.Const.KI_AddIn_Upgrade_WebUrl;
            // Normalises the URL to end in exactly one slash before Downing appends the query,
            // e.g. "x//" becomes "x" and then "x/".
            if (!string.IsNullOrWhiteSpace(WebUrl))
            {
                WebUrl = WebUrl.Trim().TrimEnd('/');
                WebUrl = WebUrl + "/";
            }

        }
        public static void WriteLog(string msg)
        {
            // Lets logging work before any Upgrade call by creating and initialising an instance
            // on demand.
            if (help == null)
            {
                help = new UpgradeHelp();
                help.Init();
            }
            help.log.WriteEntry(msg);
        }

        /// <summary>
        /// The callback runs first and DownLoadAndUpdateCompleted second; an exception from either
        /// is logged and turned into DownLoadAndUpdateError. This includes the one e.Result throws
        /// when the download failed or was cancelled.
        /// </summary>
        private void DownloadData(Uri uri, Action<byte[]> Completed)
        {
            webclient.DownloadProgressChanged += webclient_DownloadProgressChanged;

            webclient.DownloadDataCompleted+=(object obj,DownloadDataCompletedEventArgs e)=>{
                try
                {
                    if (Completed != null)
                    {
                        // 下载完成
                        Completed(e.Result);
                    }
                    DownLoadAndUpdateCompleted();

                }
                catch (Exception ex)
                {
                    log.WriteEntry(ex.Message, EventLogEntryType.Error);
                    DownLoadAndUpdateError();
                }
            };
            webclient.DownloadDataAsync(uri);
        }

        void webclient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Holds the reported value at 99, so 100 appears only after installation has finished
            // in DownLoadAndUpdateCompleted.
            var pa = e.ProgressPercentage == 100 ? 99 : e.ProgressPercentage;
            ProgressText = string.Format("已经下载{0}% ,请稍等... ", pa);
            ProgressPercentage = pa;
        }

        private void Downing()
        {
            // A call made while an upgrade is in progress is ignored, because working stays true
            // until the completion or error handler runs.
            if (working) return;
            working = true;
            try
            {
                if (string.IsNullOrWhiteSpace(AddInPath))
                {
                    AddInPath = MELBEREN.AddIn.Helper.Const.KI_AddIn_Path; 
                }
                // GetUpgradeLocalTempPath returns empty when the add-in folder does not exist, so
                // in that case this is retried on the next call.
                if (string.IsNullOrWhiteSpace(UpgradeTempPath))
                {
                    UpgradeTempPath = this.GetUpgradeLocalTempPath();
                }
                log.WriteEntry("WebUrl:" + WebUrl + ";AddInPath=" + AddInPath);

                // Both values are required; otherwise the exception below is caught by the outer
                // handler and reported through DownLoadAndUpdateError.
                if (!string.IsNullOrWhiteSpace(WebUrl) && !string.IsNullOrWhiteSpace(AddInPath))
                {
                    log.WriteEntry("begin down:" + WebUrl);
                    try
                    {
                        // The server receives the recorded version, or "-" when Config.dat is
                        // absent, e.g. "x/?version=-" on a first install.
                        Uri ur = new Uri(WebUrl + "?version=" + GetCurrentVersion());

                        DownloadData(ur,

                            new Action<byte[]>((byte[] buffer) =>
                            {
                                //更新版本
                                MELBEREN.AddIn.Helper.Const.CurrentVersion = GetCurrentVersion();
                                ProgressText = "下载完成,正在初始化... ";
                                // A reply under 20 bytes counts as no new package. The zip already
                                // in binz is then extracted and copied again, unless Config.dat
                                // says the last install succeeded.
                                if (buffer == null || buffer.Length < 20)
                                {
                                    log.WriteEntry("  down buffer :" + buffer.Length + " size");
                                    if (!CheckUpgrade())
                                    {
                                        UnZip();
                                        CopyFile();
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // The binder limits deserialization to the three types
                                        // ZipPackageBinder lists; any other type raises
                                        // SerializationException, which is logged and rethrown to
                                        // the handler in DownloadData.
                                        IFormatter formatter
                                          = new BinaryFormatter() { Binder = new ZipPackageBinder() };
                                        MemoryStream ms = new MemoryStream(buffer);
                                        var package = formatter
                                            .Deserialize(ms)
                                            as ZipPackage;
                                        // Const.CurrentVersion was already set from Config.dat
                                        // above; a received package overrides it with its own
                                        // version before installing.
                                        if (package != null)
                                        {
                                            //更新版本
                                            MELBEREN.AddIn.Helper.Const.CurrentVersion
                                                = package.Config.Version;
                                            UpradeLocal(package);
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        log.WriteEntry("Exception " + ex.Message + ex.StackTrace);
                                        // Rethrowing lets DownloadData's handler report the error,
                                        // so UpradeLocal's work does not run and progress does not
                                        // reach 100.
                                        throw;
                                    }
                                    log.WriteEntry("MELBEREN Addin upgrade version "
                                         + MELBEREN.AddIn.Helper.Const.CurrentVersion);
                                }
                            }));
                    }
                    catch (Exception ex)
                    {
                        // Only errors from building the URI or starting the request reach this
                        // catch; failures inside the callback occur later and are handled in
                        // DownloadData.
                        log.WriteEntry("Exception " + ex.Message + ex.StackTrace);
                        throw ex;
                    }
                }
                else
                {
                    throw new Exception("获取KI环境变量出错，请联系KI支持");
                }
                


            }
            catch(Exception ex)
            {
                // Clears working, so a later Upgrade call can try again.
                DownLoadAndUpdateError();
                log.WriteEntry(ex.Message, EventLogEntryType.Error);

            }
            

         }

        /// <summary>
        /// Returns false when Config.dat is missing; otherwise returns the UpgradeSucess flag
        /// written by CompleteUpgrade.
        /// </summary>
        private bool CheckUpgrade()
        {
            bool r = false;
            string DAT_Path = UpgradeTempPath + @"\Config.dat";
            if (!File.Exists(DAT_Path))
            {
                return r;
            }
            log.WriteEntry("Config path " + DAT_Path);
            byte[] buffer = File.ReadAllBytes(DAT_Path);

            using (MemoryStream ms = new MemoryStream(buffer))
            {
                IFormatter formatter = new BinaryFormatter();

                UpgradeConfig config = formatter.Deserialize(ms) as UpgradeConfig;
                r = config.UpgradeSucess;
                
            }
            return r;
        }
        /// <summary>
        /// On success, rewrites Config.dat with UpgradeSucess set and its other values kept. On
        /// failure, deletes Config.dat, so the next request sends version "-" and CheckUpgrade
        /// returns false.
        /// </summary>
        private void CompleteUpgrade(bool ok)
        {
            string DAT_Path = UpgradeTempPath + @"\Config.dat";
            if (ok)
            {
                UpgradeConfig config = null;
                //反序列化 得到 对象
                byte[] buffer = File.ReadAllBytes(DAT_Path);

                using(MemoryStream ms=new MemoryStream(buffer))
                { 
                IFormatter formatter = new BinaryFormatter();

                config = formatter.Deserialize(ms) as UpgradeConfig;
                }
                //序列化 
                config.UpgradeSucess = ok;
                using (MemoryStream ms = new MemoryStream())
                {
                    IFormatter formatter = new BinaryFormatter();

                    config.UpgradeSucess = true;
                    formatter.Serialize(ms, config);
                    File.WriteAllBytes(DAT_Path, ms.ToArray());
                }


            }
            else
            {
                //删除配置文件,以便下次重新下载
                if (File.Exists(DAT_Path))
                {
                    File.Delete(DAT_Path);
                }
            }
        }

        /// <summary>
        /// Both "C:\A" and "C:\A\" give "C:\A\binz", which is created when missing; the result is
        /// empty when AddInPath is blank or does not exist.
        /// </summary>
        public string GetUpgradeLocalTempPath()
        {
            string upgradepath = "";
            if (!string.IsNullOrWhiteSpace(AddInPath))
            {
                DirectoryInfo di = new DirectoryInfo(AddInPath);
                if (di.Exists)
                {
                    string binz = "";
                    if (AddInPath.EndsWith(@"\"))
                    {
                        binz = AddInPath + "binz";
                    }
                    else
                    {
                        binz = AddInPath + @"\binz";
                    }
                    DirectoryInfo dinz = new DirectoryInfo(binz);
                    if (!dinz.Exists)
                    {
                        dinz.Create();
                    }
                    upgradepath = dinz.FullName;

                }
            }
            return upgradepath;
        }
        /// <summary>
        ///  获取当前客户端软件版本
        /// </summary>
        /// <returns></returns>
        public string GetCurrentVersion()
        {
            string v = "";
            string DAT_Path = UpgradeTempPath + @"\Config.dat";
            if (!File.Exists(DAT_Path))
            {
                return "-";
            }
            byte[] buffer = File.ReadAllBytes(DAT_Path);
            using (MemoryStream ms = new MemoryStream(buffer))
            {
                IFormatter formatter = new BinaryFormatter();

                UpgradeConfig config = formatter.Deserialize(ms) as UpgradeConfig;
                // Config.dat is rewritten by UpradeLocal for each new package, so right after a
                // download this names the zip just saved.
                v = config.Version;
            }
            return v;
        }
        
      /// <summary>
      /// Names the zip by version, e.g. version 2.1 gives MELBEREN2.1.zip, so that UnZip can
      /// rebuild the same name from Config.dat.
      /// </summary>
      private void UpradeLocal(ZipPackage package)
        {
            byte[] configBuffer=null;
             using (MemoryStream ms = new MemoryStream())
                    {
                        IFormatter formatter = new BinaryFormatter();
                        formatter.Serialize(ms, package.Config);
                        configBuffer = ms.ToArray();
                    }
            //文件写入
            File.WriteAllBytes(UpgradeTempPath + @"\MELBEREN" + package.Config.Version + ".zip", package.ZipBuffer);
            // UnZip finds the zip through the version in this file, so it has to be written before
            // UnZip runs.
            File.WriteAllBytes(UpgradeTempPath + @"\Config.dat", configBuffer);

            UnZip();
            CopyFile();

        }
        #region 解压
        public void UnZip()
        {
            try
            {
                // The name is derived from Config.dat rather than passed in, which lets the
                // short-reply path reinstall a zip saved by an earlier run.
                string KIV = @"MELBEREN" + GetCurrentVersion() + ".zip";

                DirectoryInfo di_OutPut = new DirectoryInfo(UpgradeTempPath + @"\Outputs");
                if (!di_OutPut.Exists)
                {
                    di_OutPut.Create();
                }

                using (ZipInputStream s
                    = new ZipInputStream(
                        File.Open(UpgradeTempPath + @"\" + KIV,
                        FileMode.Open)))
                {
                    ZipEntry entry = null;
                    while ((entry = s.GetNextEntry()) != null)
                    {
                        if (entry.IsFile)
                        {
                            FileInfo file
                                = new FileInfo(string.Format(
                                UpgradeTempPath + @"\Outputs\{0}", entry.Name));
                            // Rejects any entry whose resolved path falls outside Outputs, such as
                            // a name containing "..\"; the throw aborts the whole extraction
                            // through the catch below.
                            if (!file.FullName.StartsWith(di_OutPut.FullName + Path.DirectorySeparatorChar))
                            {
                                throw new Exception("升级包文件不在Outputs目录内:" + entry.Name);
                            }
                            if (!file.Directory.Exists)
                            {
                                file.Directory.Create();
                            }
                            using (FileStream w = file.Create())
                            {
                                byte[] buffer = new byte[s.Length];
                                //从s读到entry的缓冲区buffer里，直到读完
                                int count;
                                // Read returns 0 at the end of the current entry, which ends the
                                // copy for that file before GetNextEntry moves on.
                                while ((count = s.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    w.Write(buffer, 0, count);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                log.WriteEntry(ex.Message, EventLogEntryType.Error);
                // The rethrow stops the caller before CopyFile, so nothing in the add-in folder is
                // replaced from a partly extracted package.
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Copies only the top-level files of Outputs into the add-in folder, overwriting existing
        /// ones. When Outputs holds no files, CompleteUpgrade is not called and Config.dat stays as
        /// it was.
        /// </summary>
        private void CopyFile()
        {
            try
            {
                DirectoryInfo SourceFilePath = new DirectoryInfo(UpgradeTempPath + @"\Outputs");
                DirectoryInfo AddInDeFilePath = new DirectoryInfo(AddInPath);

                FileInfo[] fileInfos = SourceFilePath.GetFiles();
                if (fileInfos != null && fileInfos.Length > 0)
                {
                    bool ok = true;
                    foreach (FileInfo file in fileInfos)
                    {
                        try
                        {
                            string tfile = AddInDeFilePath.FullName;
                            if (tfile.EndsWith(@"\"))
                            {
                                tfile = AddInDeFilePath.FullName + file.Name;
                            }
                            else
                            {
                                tfile = AddInDeFilePath.FullName + @"\" + file.Name;
                            }
                            //替换文件
                            file.CopyTo(tfile, true);
                        }
                        catch (Exception ex)
                        {   //更新失败
                            // One failed file does not stop the others from being copied, but it
                            // makes CompleteUpgrade delete Config.dat.
                            ok = false;
                            log.WriteEntry(ex.Message);
                        }



                    }
                    this.CompleteUpgrade(ok);
                }
            }
            catch (Exception ex)
            {
                // Logged but not rethrown, so the completion handler still runs and reports 100.
                log.WriteEntry("CopyFile " + ex.Message, EventLogEntryType.Error);
                
            }
        }
        #region 
        /// <summary>
        /// Called from DownloadData after the callback returns without throwing.
        /// </summary>
        private void DownLoadAndUpdateCompleted()
        {
            working = false;
            ProgressText = string.Empty;
            ProgressPercentage = 100;
        }
        private void DownLoadAndUpdateError()
        {
            // ProgressPercentage is left at its last value, so pollers must check ProgressText to
            // detect failure.
            working = false;
            ProgressText = "下载或更新程序集出错,请修复KI程序并重新运行Excel程序";
        }


        #endregion

        // 只允许升级包的类型
        private class ZipPackageBinder : SerializationBinder
        {
            /// <summary>
            /// Matches on the full type name alone and ignores the assembly name; any other name
            /// throws, which aborts Deserialize.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type type in new Type[] { typeof(ZipPackage), typeof(UpgradeConfig), typeof(List<string>) })
                {
                    if (type.FullName == typeName)
                    {
                        return type;
                    }
                }
                throw new SerializationException("升级包含有不允许的类型:" + typeName);
            }
        }
    }
}
