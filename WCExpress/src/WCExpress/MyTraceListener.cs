/*
 * Appends timestamped trace entries to a log file, reopening it in append mode for every call and
 * closing it afterwards, so no writer stays open between calls.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace WCExpress
{
    class MyTraceListener :TextWriterTraceListener
    {
        private TextWriter sw;
        private string logPath;

        public MyTraceListener(string s)
        {
            // WriteLineが一行完結なので、毎回Flush()してくれる。
            logPath = s;
            // Opening without append truncates the file, so each run starts with an empty log.
            sw = new StreamWriter(logPath);
            sw.Close();
            sw = null;
        }

        public override void Write(string s)
        {
            if (sw == null)
            {
                sw = new StreamWriter(logPath, true);
            }
            // Uses the current culture's date format and ends the entry with a comma instead of a
            // newline.
            sw.Write("["+DateTime.Now.ToString()+"] "+s+",");
            sw.Close();
            sw = null;
        }

        public override void WriteLine(string s)
        {
            if (sw == null)
            {
                sw = new StreamWriter(logPath, true);
            }
            sw.WriteLine("[" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff", System.Globalization.CultureInfo.InvariantCulture) + "] " + s);
            sw.Close();
            // Resetting to null makes the next call reopen the file in append mode.
            sw = null;
        }

        public override void Close()
        {
        }

        ~MyTraceListener()
        {
            Close();
        }
    }
}
