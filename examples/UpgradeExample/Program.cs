// Example of the three libraries: upgrades an add-in folder from the upgrade service
// (MELBEREN.AddIn.Upgrade with MELBEREN.AddIn.Package), then round-trips a data contract and prints
// a LookupSet's groups (MELBEREN.AddIn.Model).
// Usage: mono UpgradeExample.exe <add-in folder> <upgrade service url>
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using MELBEREN.AddIn.Model;
using MELBEREN.AddIn.Upgrade;

namespace UpgradeExample
{
    static class Program
    {
        static void Main(string[] args)
        {
            // Const reads these two variables afresh on every access, so they are set here, before
            // the upgrade starts.
            Environment.SetEnvironmentVariable("KI_AddIn_Path", args[0]);
            Environment.SetEnvironmentVariable("KI_AddIn_Upgrade_WebUrl", args[1]);
            UpgradeHelp.Upgrade();
            // Polls every 100 ms for at most 300 rounds, about 30 seconds, and stops early once
            // progress reaches 100 or the progress text starts with the download-or-update error
            // prefix.
            for (int i = 0; i < 300 && UpgradeHelp.ProgressPercentage < 100 && !UpgradeHelp.ProgressText.StartsWith("下载或更新程序集出错"); i++)
            {
                Thread.Sleep(100);
            }
            Console.WriteLine("ProgressPercentage: " + UpgradeHelp.ProgressPercentage + " " + UpgradeHelp.ProgressText);
            // If no version was ever set, CurrentVersion is null and the concatenation prints only
            // the label.
            Console.WriteLine("Version: " + MELBEREN.AddIn.Helper.Const.CurrentVersion);
            foreach (string file in Directory.GetFiles(args[0]))
            {
                Console.WriteLine("  " + Path.GetFileName(file));
            }

            // Two items share the name 华东. The model tests show GetGroupNames keeping names in
            // first-appearance order, so the loop below visits 华东 and then 华南.
            LookupSet set = new LookupSet { Text = "地区" };
            set.Items.Add(new LookupSet { Name = "华东", Text = "上海" });
            set.Items.Add(new LookupSet { Name = "华南", Text = "广州" });
            set.Items.Add(new LookupSet { Name = "华东", Text = "杭州" });
            DataContractSerializer serializer = new DataContractSerializer(typeof(LookupSet));
            using (MemoryStream ms = new MemoryStream())
            {
                serializer.WriteObject(ms, set);
                // Rewinds the stream so ReadObject starts at the written XML rather than at its
                // end.
                ms.Position = 0;
                set = (LookupSet)serializer.ReadObject(ms);
            }
            foreach (string group in set.GetGroupNames())
            {
                // FindGroup gives the items of one name, so 华东 lists two items and 华南 one.
                Console.WriteLine(group + ": " + string.Join(", ", set.FindGroup(group)));
            }
        }
    }
}
