/*
 * Appends each message as a three-line block, with a header holding Source, the entry type and the
 * current time, to a daily text file in the application's base directory rather than the Windows
 * event log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace MELBEREN.AddIn.Upgrade
{
    class MyEventLog
    {
        public string Source { get; set; }

        internal void WriteEntry(string msg,
            EventLogEntryType eventLogEntryType
                = EventLogEntryType.Information,
            int evntid = 0)
        {
            // The file name carries today's date, so messages from one day share a file and a new
            // file begins after midnight.
            string fname = AppDomain.CurrentDomain.BaseDirectory
                + @"\add." + System.DateTime.Now.ToString("yyyy-MM-dd")
                + ".log";
            // The second argument opens the file for appending, so earlier entries are kept.
            StreamWriter sw = new StreamWriter(
                fname, true, Encoding.UTF8);
            try
            {
                sw.WriteLine(
                    string.Format("----{0} {1}  {2}----",
                        this.Source, eventLogEntryType.ToString(), System.DateTime.Now));
                sw.WriteLine(string.Format("msg: {0}", msg));

                sw.WriteLine("----------------------------");
            }
            finally
            {
                sw.Close();
            }
        }
    }
}
