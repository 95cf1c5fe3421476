/*
 * Writes timestamped text entries to hourly log files in a "log" folder under the application's
 * base directory. The static constructor creates that folder and sets LogPath before any write.
 * WriteEntry serializes callers with a shared lock and appends each entry in UTF-8 as a header
 * line, a message line and a separator line.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;

namespace MELBEREN.Excel.Tool
{
    internal class MyEventLog
    {
        public static string Source { set; get; }
        static object lockObj ;

        public static string LogPath { private set; get; }

        static MyEventLog()
        {
            lockObj = new object(); 
            string path = AppDomain.CurrentDomain.BaseDirectory;
            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }
            var di = new DirectoryInfo( path + "log");

            if (!di.Exists)
            {
                di.Create();
            }

            LogPath = path + "log";
        }
       
        internal static void WriteEntry(string msg, EventLogEntryType eventLogEntryType = EventLogEntryType.Information)
        {
            lock (lockObj)
            {
                // Entries written within the same clock hour share one file, because the file name
                // includes the hour; the first write in a new hour starts a new file.
                string logPath = LogPath + "\\InfoLog." + DateTime.Now.ToString("yyyy-MM-dd-HH") + ".log";
                using (StreamWriter sw = new StreamWriter(logPath, true, System.Text.Encoding.UTF8))
                {
                    sw.WriteLine(string.Format("----{0} {1}  {2}----", Source, eventLogEntryType.ToString(), DateTime.Now));
                    sw.WriteLine(string.Format("msg: {0}", msg ));
                    sw.WriteLine("----------------------------");
                }
            }
        }
    }
}
