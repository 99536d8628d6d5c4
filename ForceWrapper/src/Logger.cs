/*
 * Appends timestamped lines to a log file named per name and per day under the local application
 * data folder, with a process-wide lock around each write. Whether a message is written depends on
 * a cached integer threshold. The threshold is read lazily from the current-user registry while it
 * is still Off, falls back to Info, and can be replaced by WriteLevel, which also stores the new
 * value in the registry.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace ForceWrapper
{
    class Logger
    {
        private static object m_sLockFlag = new object();
        private const string LOGPATH = @"\Penpower\SalesforceManager\";

        /// <summary>
        /// The file name is FileName without its extension, plus the date as yyyyMMdd, plus the
        /// original extension or .log if there is none. For example, "ForceManager" becomes
        /// ForceManager followed by eight digits and .log.
        /// </summary>
        public static void WriteLog(string FileName, LOG_LEVEL llLogLevel, string LogStr)
        {
            string _strFileName = System.IO.Path.GetFileNameWithoutExtension(FileName);
            string _strExtension = System.IO.Path.GetExtension(FileName);
            if (string.IsNullOrEmpty(_strExtension))
                _strExtension = ".log";
            string strLogPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + LOGPATH;
            string strDateTime = System.DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            string strFilePath = strLogPath + _strFileName + strDateTime + _strExtension;
            if (IsNeedWritelog(llLogLevel))
            {
                if (!Directory.Exists(strLogPath))
                {
                    Directory.CreateDirectory(@strLogPath);
                }
                //	Lock
                lock (m_sLockFlag)
                {
                    // Failures while opening or writing the file are swallowed here, so a log
                    // write does not raise them to the caller.
                    try
                    {
                        StreamWriter sw = null;

                        sw = File.AppendText(@strFilePath);

                        // Produces the level name in parentheses, e.g. (Error), so a line reads
                        // [yyyy/MM/dd HH:mm:ss:fff] (Error) message.
                        string strPreFix = strPreFix = "(str)";
                        strPreFix = strPreFix.Replace("str", llLogLevel.ToString());

                        strDateTime = String.Format("[{0} {1}]", System.DateTime.Now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), System.DateTime.Now.ToString("HH:mm:ss:fff", CultureInfo.InvariantCulture));
                        sw.WriteLine("{0} {1} {2}", strDateTime, strPreFix, LogStr);
                        sw.Flush();

                        if (sw != null)
                        {
                            sw.Close();
                            sw.Dispose();
                            sw = null;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private static int _log_level = (int)LOG_LEVEL.Off;
        /// <summary>
        /// A message passes when its level's integer value is at most the threshold. The registry
        /// is consulted only while the threshold equals Off. GetLogLevel maps Off to Info, so one
        /// read normally settles it.
        /// </summary>
        private static bool IsNeedWritelog(LOG_LEVEL iLevel)
        {
            if (_log_level == (int)LOG_LEVEL.Off)
            {
                _log_level = GetLogLevel();
            }

            if ((int)iLevel > _log_level)
                return false;
            return true;
        }
        /// <summary>
        /// Reads LogLevel from a current-user registry key. A missing key or value, a value that
        /// cannot be converted, or a stored Off all give Info.
        /// </summary>
        public static int GetLogLevel()
        {
            int iLevel = (int)LOG_LEVEL.Off;
            string strProjectList_KEY = "SOFTWARE\\Sollano\\WorldCard 8\\ProjectList";
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(strProjectList_KEY);
                if (rk != null)
                {

                    object val = rk.GetValue("LogLevel");
                    if (val != null)
                        iLevel = Convert.ToInt32(val);
                    else
                        iLevel = (int)LOG_LEVEL.Off;
                    rk.Close();
                    rk.Dispose();
                    rk = null;
                }
            }
            catch
            {
            }
            if (iLevel != ((int)LOG_LEVEL.Off))
                return iLevel;
            return (int)LOG_LEVEL.Info;

        }
        /// <summary>
        /// Writes llValue to its own current-user key, creating the key if it cannot be opened,
        /// then updates the cached threshold at once. Returns false only when the key can be
        /// neither opened nor created.
        /// </summary>
        public static bool WriteLevel(int llValue = (int)LOG_LEVEL.Info)
        {
            const string SalesforceMgrKEY = "SOFTWARE\\Sollano\\SalesforceManager";
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(SalesforceMgrKEY, true);
            if (rk != null)
            {
                rk.SetValue("LogLevel", llValue);
                rk.Close();
                rk.Dispose();
                rk = null;
            }
            else
            {
                rk = Registry.CurrentUser.CreateSubKey(SalesforceMgrKEY, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (rk != null)
                {
                    rk.SetValue("LogLevel", llValue);
                    rk.Close();
                    rk.Dispose();
                    rk = null;
                }
                else
                {
                    return false;
                }
            }
            // Storing Off here makes the next IsNeedWritelog call read the registry again.
            _log_level = llValue;
            return true;
        }
    }
}
