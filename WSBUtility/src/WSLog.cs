using System;
using System.Globalization;
using System.IO;

namespace WSBUtility
{
    /// <summary>
    /// Log levels, most important first; a message is written when its level is at most EnviObj.LogLevel
    /// </summary>
    public enum LOG_LEVEL
    {
        ERROR = 1,
        WARNING,
        INFO,
        DEBUG,
        TRACE
    }

    public static class WSLog
    {
        private static object m_sLockFlag = new object();

        /// <summary>
        /// Appends one line to &lt;LogPath&gt;&lt;module&gt;&lt;yyyyMMdd&gt;.log
        /// </summary>
        /// <param name="env">gives the log folder and the highest level written</param>
        /// <param name="strModule">module, or log file name</param>
        /// <param name="level">level of this message</param>
        /// <param name="strFormat">message, a format string when args are given</param>
        public static void WriteLog(EnviObj env, string strModule, LOG_LEVEL level, string strFormat, params object[] args)
        {
            if (env == null || String.IsNullOrEmpty(env.LogPath) || (ulong)level > env.LogLevel)
                return;

            string strName = Path.GetFileNameWithoutExtension(strModule);
            string strExtension = Path.GetExtension(strModule);
            if (String.IsNullOrEmpty(strExtension))
                strExtension = ".log";
            string strFile = env.LogPath + strName + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + strExtension;

            lock (m_sLockFlag)
            {
                try
                {
                    string strMessage = strFormat;
                    if (args != null && args.Length > 0)
                    {
                        try { strMessage = String.Format(strFormat, args); }
                        catch (FormatException) { }
                    }
                    Directory.CreateDirectory(env.LogPath);
                    using (StreamWriter sw = File.AppendText(strFile))
                    {
                        sw.WriteLine("[{0}] ({1}) {2}", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss:fff", CultureInfo.InvariantCulture), level, strMessage);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
