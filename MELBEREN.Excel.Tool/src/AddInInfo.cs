/*
 * Holds the add-in manifest path read from the registry entry.
 */
namespace MELBEREN.Excel.Tool
{
	internal class AddInInfo
	{
		public string Manifest{get;set;}
	}
}
