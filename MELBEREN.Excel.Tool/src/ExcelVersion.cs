/*
 * Describes one detected Excel install: its version number, display name, executable path and
 * level of support, plus a readable form for logging.
 */
using System;
namespace MELBEREN.Excel.Tool
{
	/// <summary>
	/// 记录本机已经安装的Excel版本及对KI的支持
	/// </summary>
	internal class ExcelVersion
	{
		public string Version{get;set;}
		public string VersionName{get;set;}
		public string ExcelPath{get;set;}
		public SurportKIType SurportKI{get;set;}
		 

		 
		public override string ToString()
		{
			return string.Format("Version:{0},VersionName:{1},ExcelPath:{2},SurportKI:{3}",Version,VersionName,ExcelPath,SurportKI);
		}
	}
}
