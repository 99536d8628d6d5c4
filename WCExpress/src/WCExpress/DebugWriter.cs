/*
 * Keeps a process-wide debug log. DebugOn builds a nested folder under the local application data
 * directory and opens a MyTraceListener on a log file inside it. WriteLog and
 * WriteLogWithByteArray append lines while the static on flag is set, and DebugOff clears the flag
 * and closes the listener. All state is static, so every caller shares one log, and WriteLog also
 * passes each message to Trace.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace WCExpress
{
    class DebugWriter : TextWriterTraceListener
    {

        private static MyTraceListener myListener = null;
        private static bool bOn = true;
        private static string DebugInfoFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public static bool IsDebugMode()
        {
            return bOn;
        }
        public static void DebugOn()
        {
            try
            {
                // Reset to the base folder first, so a second call does not append the three
                // segments onto the previous path.
                DebugInfoFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string[] pathArray = { @"\Penpower", @"\Worldcard8", @"\Express_log" };
                // Each segment is created as soon as it is added, so the full log folder exists
                // before the listener opens its file.
                for (int i = 0; i < 3; i++)
                {
                    DebugInfoFolder += pathArray[i];
                    if (!Directory.Exists(DebugInfoFolder))
                        Directory.CreateDirectory(DebugInfoFolder);
                }
                myListener = new MyTraceListener(DebugInfoFolder + @"\WCExpress_debug.log");

                bOn = true;
                return;
            }
            catch (IOException e)
            {
                MessageBox.Show(e.Message);
            }
            
        }

        public static void WriteLog(string message)
        {
            if (!bOn)//if not open will just return
                return;

            try 
            {
                Trace.WriteLine(message);
                myListener?.WriteLine(message);
            }
            catch (Exception)
            {
                
            }
        }

        public static void WriteLogWithByteArray(byte[] byte_array, string logtitle)
        {
            if (!bOn)//if not open will just return
                return;

            string str = "";
            for (int i = 0; i < byte_array.Length; i++)
            {
                // Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} gives "0AFF". An
                // empty array logs just the title and a colon.
                str += string.Format("{0:X2}", byte_array[i] & 0xFF);
            }

            try
            {
                myListener?.WriteLine(logtitle + ":" + str);
            }
            catch (Exception)
            {

            }
        }


        public static void DebugOff()
        {
            // The flag is cleared before closing, so the write methods return early instead of
            // using the closed listener.
            bOn = false;
            if (myListener != null)
                myListener.Close();
        }
    }
}
