/*
 * Drives the tool's three flows: first install, repair, and launching Excel with the add-in. Each
 * flow stops while any Excel process runs. Install and launch send the user to the configured web
 * page when the VSTO installer is missing. Install unregisters the old add-in first. It then
 * copies files, trusts the certificate and registers the new folder, but only if the registration
 * is gone afterwards. Repair moves the existing add-in folder to a new name and registers that
 * path.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;

namespace MELBEREN.Excel.Tool
{
	public class InitKIPackageWizard
	{
		public static void OneClickInstall(Form form)
		{
			// Stops before any change while Excel is running.
			if (Common.CheckProcessRunning("Excel"))
			{
				form.Show();
				MessageBox.Show(" Excel 正在运行,请关闭所有Excel程序,再进行安装");
				return;
			}
			try
			{
				Common.CheckVSTOFrameworkVersion();
			}catch(Exception ex){
				form.Show();
				MessageBox.Show(ex.Message+" ,请安装vstor_redist");
				// Opens the web page without waiting; the callback then exits the application
				// right after the browser starts.
				Common.Invoke("iexplore.exe",Common.KIWebUri,()=>{Application.Exit();},false);
				return;
			}
			SetupPackage.UnInstallAddin();

			// Registration is read again after unregistering; a remaining entry means removal
			// failed, so nothing is installed.
			AddInInfo addin = Common.GetKIExcelAddinInfo();
			if (addin == null)
			{
				//安装
				FileOpt.RemoveOldFiles();
				string fromdir = Common.InstallLocalPackageDirectory; 
				// The file-time suffix gives each install its own folder,
				// KI.Excel.AddIn_<filetime>\, and ReName later matches this prefix.
				string todir = Common.InstallTargetDirectory + "KI.Excel.AddIn_" + DateTime.Now.ToFileTime() + "\\";
				// Copies the running tool's own top-level files into the install directory, so the
				// shortcut target exists there.
				FileOpt.CopyToolFiles(Common.RunningDirectory, Common.InstallTargetDirectory );
				FileOpt.CopyFiles(fromdir, todir);

				//添加证书
				try
				{
					// Remove then Add replaces any earlier copy of the certificate in the machine
					// root store; a failure here is only logged.
					var cert = new X509Certificate2(todir + @"KI.Excel.AddIn.cer");
					X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
					store.Open(OpenFlags.ReadWrite);
					store.Remove(cert);
					store.Add(cert);
					store.Close();
				}
				catch (Exception ex)
				{
					MyEventLog.WriteEntry("证书安装失败：" + ex.Message, System.Diagnostics.EventLogEntryType.Information);
				}

				//安装文件到化的目录
				SetupPackage.InstallAddin(todir);
				
			}
			else
			{
				form.Show();
				MyEventLog.WriteEntry("卸载原有的KI插件不成功,请重新尝试", System.Diagnostics.EventLogEntryType.Information);
				MessageBox.Show("卸载原有的KI插件不成功,请重新尝试");
			}
			
		}

		/// <summary>
		/// 修复
		/// </summary>
		public static void RepairInstall()
		{
			try
			{
				// Checks that the tool is running from a path containing
				// ProgramFiles\KI.Excel.AddIn.
				if(Common.RunningDirectory.IndexOf(@"ProgramFiles\KI.Excel.AddIn")==-1){
					MessageBox.Show("安装目录已经损坏，请重新下载KI.Excel.AddIn 进行再次安装");
						MyEventLog.WriteEntry("安装目录已经损坏，请重新下载KI.Excel.AddIn 进行再次安装", System.Diagnostics.EventLogEntryType.Information);
					Common.Invoke("iexplore.exe","",()=>{Application.Exit();},false);
				}
				if (!Common.CheckProcessRunning("Excel"))
				{
					// ReName's result, including an empty string when no add-in folder was found,
					// is passed on to registration as is.
					string newdir = FileOpt.ReName();
					SetupPackage.InstallAddin(newdir);
				}
				else
				{
					MessageBox.Show(" Excel 正在运行,请关闭所有Excel程序,再进行修复");
				}
			}catch(Exception ex){
				 

					MyEventLog.WriteEntry("修复发生错误："+ex.Message+ex.StackTrace, System.Diagnostics.EventLogEntryType.Information);
				
				MessageBox.Show("修复发生错误："+ex.Message);
			}

		}

		


		public static void RunKIExcel()
		{
			if(!Common.CheckProcessRunning("Excel")){
                try
                {
                    Common.CheckVSTOFrameworkVersion();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + " ,请安装vstor_redist");
                    MyEventLog.WriteEntry(ex.Message + " ,请安装vstor_redist", System.Diagnostics.EventLogEntryType.Information);
                    Common.Invoke("iexplore.exe", Common.KIWebUri, () => { Application.Exit(); }, false);
                    return;
                }
				// A null registration means the add-in is not installed, so the user is sent to
				// the web page instead of Excel.
				AddInInfo addin = Common.GetKIExcelAddinInfo();
				if (addin == null)
				{
					MessageBox.Show("未正确安装KI,请重新下载进行安装");
						MyEventLog.WriteEntry("未正确安装KI,请重新下载进行安装", System.Diagnostics.EventLogEntryType.Information);
					Common.Invoke("iexplore.exe",Common.KIWebUri,()=>{Application.Exit();},false);
				}
				else
				{
					//启动Excel
					 
						Common.InvokeExcel(()=>{Application.Exit();});
					
				}
			}else{
			MessageBox.Show(" 若要运行KI程序,请先关闭所有Excel程序");
			}
		}
	}
}
