/*
 * Gathers the shared paths, settings and helpers that the install, repair and launch flows rely
 * on. Properties backed by config fall back to built-in defaults when the app setting is blank.
 * Install paths are built from the running directory or from its drive root. On first use of the
 * class, the static constructor reads the registry for the installed Excel and keeps the highest
 * version in CurrentHighVersionExcel, which InvokeExcel later starts. GetKIExcelAddinInfo reads
 * the current user's add-in registration, so callers can tell whether the add-in is still
 * registered.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;

using Microsoft.Win32;

namespace MELBEREN.Excel.Tool
{
	public class Common
	{
		 
		public static string RunningDirectory
		{
			 
				get{
					// Guarantees a trailing backslash so callers can append names directly, e.g.
					// C:\App becomes C:\App\.
					if(!AppDomain.CurrentDomain.BaseDirectory.EndsWith("\\"))
					{
						return AppDomain.CurrentDomain.BaseDirectory+"\\";
					}
						return AppDomain.CurrentDomain.BaseDirectory;
				}
		}
		public static string KIWebUri
		{
			get
			{
				string uri=ConfigurationSettings.AppSettings["KIWebUri"];
				// A missing or whitespace-only setting falls back to the default; the result is
				// trimmed either way.
				if(string.IsNullOrWhiteSpace(uri))
					uri="http://portal.example/KI/";
				return uri.Trim();
			}
		}
		#region 检查VSTO安装
		public static string VSTOInstallerPath
		{
			get
			{
				string path=ConfigurationSettings.AppSettings["VSTOInstallerPath"];
				if(string.IsNullOrWhiteSpace(path))
					path=@"C:\Program Files\Common Files\Microsoft Shared\VSTO\10.0\VSTOInstaller.exe";
				return path.Trim();
			}
		}

		/// <summary>
		/// Throws when no file exists at the configured or default installer path; callers catch
		/// this and show the message.
		/// </summary>
		public static void CheckVSTOFrameworkVersion()
		{
			if (!File.Exists(VSTOInstallerPath))
			{
				throw new Exception("VSTO 未安装 ：" +VSTOInstallerPath);
			}
		}

		#endregion


		#region 安装

		public static string InstallLocalPackageDirectory{
			get{
				// Package folder shipped beside the running executable.
				return RunningDirectory+"KI.Excel.AddIn\\";
			}
		}
		public static string InstallTargetToolDirectory
		{
			get
			{
				// Full path of the tool executable inside the install directory, used as the
				// shortcut target.
				return InstallTargetDirectory + "KI.Excel.Tool.exe";
			}
		}
		public static string InstallTargetDirectory
		{
			get
			{
				//当前操作系统的主目录  
				System.IO.DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
				// Builds the path on the drive root of the running directory, e.g. running from
				// D:\x\ gives D:\ProgramFiles\KI.Excel.AddIn\.
				string targetDir = System.IO.Path.Combine(dir.Root.FullName, @"ProgramFiles\KI.Excel.AddIn\");
				return targetDir;
			}
		}




		#endregion

		#region Excel

		/// <summary>
		/// Runs once before the first member of Common is used, so CurrentHighVersionExcel is ready
		/// for InvokeExcel. Each found version is logged, and an entry replaces the kept one only
		/// if its Version parses to a larger decimal.
		/// </summary>
		static Common()
		{
			CurrentHighVersionExcel=null;
			List<ExcelVersion> versions= GetExcelVersions();
			if(versions!=null)
			{
				foreach(ExcelVersion item in versions)
				{
					if(CurrentHighVersionExcel==null || decimal.Parse( CurrentHighVersionExcel.Version) <  decimal.Parse( item.Version ) ){
						CurrentHighVersionExcel=item;
					}
					MyEventLog.WriteEntry(item.ToString(), EventLogEntryType.Information);
				}
			}
		}
		internal static ExcelVersion CurrentHighVersionExcel=null;


		/// <summary>
		/// Starts the highest Excel found without waiting for it to exit, then runs the callback;
		/// throws when no Excel was detected.
		/// </summary>
		public static void InvokeExcel(Action InvokeCompleted)
		{
			if(CurrentHighVersionExcel!=null)
				Invoke(CurrentHighVersionExcel.ExcelPath,"",InvokeCompleted,false);
			else
				throw new Exception("Excel没有安装");
				
		}
		/// <summary>
		/// When WaitForExit is true it blocks until the process ends, so the callback runs after
		/// exit; otherwise the callback runs right after start. Only the Process handle is
		/// disposed, and the started program keeps running.
		/// </summary>
		public static void Invoke(string ExecPath,string arguments,Action InvokeCompleted,bool WaitForExit=true)
		{
				ProcessStartInfo psi = new ProcessStartInfo(ExecPath, arguments );  
				using(Process p=Process.Start(psi))
					if(WaitForExit)
						p.WaitForExit();
				if (InvokeCompleted != null)
				{
					InvokeCompleted();
				}
		}
		public static bool CheckProcessRunning(string name = "Excel")
		{
			// True when at least one process with this name (without .exe) exists.
			return Process.GetProcessesByName(name).Length > 0;
		}
		/// <summary>
		/// Returns at most one entry. It reads the App Paths registration of Excel.exe and maps the
		/// last folder name of its Path value to a version.
		/// </summary>
		internal static List<ExcelVersion> GetExcelVersions()
		{

			List<ExcelVersion> list = new List<ExcelVersion>();
			ExcelVersion ex = new ExcelVersion();
			RegistryKey hklm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Excel.exe");
			if (hklm == null)
				return list;
			string path = hklm.GetValue("Path").ToString();
			hklm.Close();
			// Drops the trailing separator so the last folder can be taken, e.g. ...\Office16\
			// gives officeFolder "Office16", lowered below to office16.
			string folder = path.Substring(0, path.Length - 1);
			string officeFolder = folder.Substring(folder.LastIndexOf("\\") + 1);
			if (!string.IsNullOrEmpty(officeFolder))
			{
				officeFolder = officeFolder.Trim();
			}
			if (!string.IsNullOrEmpty(officeFolder))
			{
				officeFolder = officeFolder.ToLower();
			}
			// An unknown folder name returns an empty list, so CurrentHighVersionExcel stays null.
			switch (officeFolder)
			{
				case "office16":
					ex.VersionName = "Office 2016";
					ex.Version = "16.0";
					ex.SurportKI = SurportKIType.Well;
					break;
				case "office14":
					ex.VersionName = "Office 2010";
					ex.Version = "14.0";
					ex.SurportKI = SurportKIType.Well;
					break;
				case "office15":
					ex.VersionName = "Office 2013";
					ex.Version = "15.0";
					ex.SurportKI = SurportKIType.Well;
					break;
				case "office12":
					ex.VersionName = "Office 2007";
					ex.Version = "12.0";
					ex.SurportKI = SurportKIType.Weak; //差劲
					break;
				case "office11":
					ex.VersionName = "Office 2003";
					ex.Version = "11.0";
					ex.SurportKI = SurportKIType.Bad;//非常差劲
					break;
				default:
					return list;
			}
			// Path ends with a separator, so the file name is appended directly.
			ex.ExcelPath = path + "Excel.exe";
			// Recomputes the name and support level from the parsed version, overriding the
			// switch; 16.0 falls into the last branch and gets the 2013+ name with the version
			// appended.
			if (decimal.Parse(ex.Version) < 12.0m)
			{
				ex.VersionName = "Excel 2007 以下不支持KI";
				ex.SurportKI = SurportKIType.Bad;//非常差劲
			}
			else if (decimal.Parse(ex.Version) == 12.0m)
			{
				ex.VersionName = "Excel 2007";
				ex.SurportKI = SurportKIType.Weak;
			}
			else if (decimal.Parse(ex.Version) == 14.0m)
			{
				ex.VersionName = "Excel 2010";
				ex.SurportKI = SurportKIType.Well;
			}
			else if (decimal.Parse(ex.Version) == 15.0m)
			{
				ex.VersionName = "Excel 2013";
				ex.SurportKI = SurportKIType.Well;
			}
			else if (decimal.Parse(ex.Version) > 15.0m)
			{
				ex.VersionName = "Excel 2013 + （" +ex.Version+")" ;
				ex.SurportKI = SurportKIType.Well;
			}
			list.Add(ex);
			return list;
		}



		/// <summary>
		/// 获取已经安装的KI.Excel.AddIn配置信息
		/// </summary>
		/// <returns></returns>
		internal static AddInInfo GetKIExcelAddinInfo()
		{
			// Returns null when the add-in key is absent under the current user; callers treat
			// null as not installed.
			AddInInfo info=null;
			RegistryKey lk = Microsoft.Win32.Registry.CurrentUser;
			RegistryKey addin = lk.OpenSubKey(@"Software\Microsoft\Office\Excel\Addins\" + Gloabal.AddIn);
			if(addin!=null){
				info=new AddInInfo();
				info.Manifest= addin.GetValue("Manifest").ToString();
				info.Manifest=	info.Manifest.Replace("file:///","");
				if(info.Manifest.IndexOf("|")>-1){
					info.Manifest=info.Manifest.Substring(0,info.Manifest.IndexOf("|"));
				}
				addin.Close();
			}
			return info;
		}
	}

	#endregion

}
