/*
 * Performs the file steps used by install and repair. CopyFiles mirrors a folder tree recursively
 * and logs each level's copied files, while CopyToolFiles copies only the top-level files.
 * RemoveOldFiles clears the install directory except for a subfolder named log, and it reports
 * failures instead of throwing. ReName moves an existing add-in folder to a fresh GUID name so
 * repair can register the add-in from a new path.
 */
using System;

namespace MELBEREN.Excel.Tool
{

	/// <summary>
	/// 安装包的文件操作
	/// </summary>
	public class FileOpt
	{
		
		public FileOpt()
		{
		}
		/// <summary>
		/// 在桌面快捷方式上添加快捷方式
		/// </summary>
		public static void CreateShortcut()
		{
			// Both shortcuts target the installed tool executable, and each passes a different
			// command-line switch to it.
			Shortcut.CreateDesktopLnk("KI 修复工具", Common.InstallTargetDirectory, Common.InstallTargetToolDirectory, "-Repair");
			Shortcut.CreateDesktopLnk("KI系统", Common.InstallTargetDirectory, Common.InstallTargetToolDirectory, "-RunExcel");
		}

		/// <summary>
		/// 拷贝文件
		/// </summary>
		/// <param name="fromDir"></param>
		/// <param name="toDir"></param>
		internal static void CopyFiles(string fromDir,string toDir)
		{
			System.IO.DirectoryInfo fdir=new System.IO.DirectoryInfo(fromDir);
			System.IO.DirectoryInfo tdir=new System.IO.DirectoryInfo(toDir);
			System.Text.StringBuilder sb=new System.Text.StringBuilder();
			// Creates the target before copying; existing files with the same name are
			// overwritten.
			if(!tdir.Exists)
				tdir.Create();
			foreach(System.IO.FileInfo file in fdir.GetFiles()){
				string fileName=System.IO.Path.Combine(toDir,file.Name);
				sb.AppendLine("copyto :"+file.FullName+"   ->  "+fileName);
				file.CopyTo(fileName,true);
			}
			MyEventLog.WriteEntry(sb.ToString(), System.Diagnostics.EventLogEntryType.Information);
			// Recurses into each subfolder, mirroring its name under the target.
			System.IO.DirectoryInfo[] toDirs=fdir.GetDirectories();
			if(toDirs.Length>0){
				foreach(System.IO.DirectoryInfo directory in toDirs){
					CopyFiles(directory.FullName,System.IO.Path.Combine(toDir,directory.Name));
				}
			}
		}
		internal static void CopyToolFiles(string fromDir,string toDir)
		{
			System.IO.DirectoryInfo fdir=new System.IO.DirectoryInfo(fromDir);
			System.IO.DirectoryInfo tdir=new System.IO.DirectoryInfo(toDir);
			if(!tdir.Exists)
				tdir.Create();
			// Only top-level files are copied; subfolders are skipped.
			foreach(System.IO.FileInfo file in fdir.GetFiles()){
				string fileName=System.IO.Path.Combine(toDir,file.Name);
				file.CopyTo(fileName,true);
			}
		}
		internal static string ReName()
		{
			// Returns an empty string when no KI.Excel.AddIn_* folder exists; only the first match
			// is moved.
			string newName = "";
			System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(Common.InstallTargetDirectory);
			System.IO.DirectoryInfo[] dirs = dir.GetDirectories("KI.Excel.AddIn_*");
			if (dirs != null && dirs.Length > 0)
			{
				newName = dirs[0].Parent.FullName;
				if (!newName.EndsWith("\\"))
					newName += "\\";
				// A GUID makes the new name unique, e.g. ...\KI.Excel.AddIn_<guid>\.
				newName = newName + "KI.Excel.AddIn_" + Guid.NewGuid() + "\\";
				MyEventLog.WriteEntry("ReName :" + dirs[0].FullName + "    ->  " + newName, System.Diagnostics.EventLogEntryType.Information);

				dirs[0].MoveTo(newName);
			}
			return newName;
		}
		internal static void RemoveOldFiles()
		{
			try
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(Common.InstallTargetDirectory);
				if (dir.Exists)
				{
					System.IO.DirectoryInfo[] dirs = dir.GetDirectories();
					System.IO.FileInfo[] files = dir.GetFiles();
					sb.AppendLine("删除文件");
					foreach (System.IO.DirectoryInfo d in dirs)
					{
						// Keeps the log folder; every other subfolder is deleted with its
						// contents.
						if (d.Name!= "log")
						{
							sb.AppendLine(d.FullName);
							d.Delete(true);
						}
					}
					foreach (System.IO.FileInfo f in files)
					{
						sb.AppendLine(f.FullName);
						f.Delete();
					}
				}
				MyEventLog.WriteEntry(sb.ToString(), System.Diagnostics.EventLogEntryType.Information);
			}
			catch (Exception ex)
			{
				MyEventLog.WriteEntry("移除旧的安装文件失败安装:" + ex.Message, System.Diagnostics.EventLogEntryType.Information);

				System.Windows.Forms.MessageBox.Show("移除旧的安装文件失败安装:" + ex.Message);
			}
		}
	}
}
