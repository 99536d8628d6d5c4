/*
 * Drives automatic online updating: it reads the auto-update settings from WSSystem, starts a
 * Class_PPLiveUpdate run once the scheduled time has come, and reacts to the result codes that run
 * reports. RunUpdate is the entry point. It hooks the option-changed and app-close events once,
 * then calls Update, whose updater raises m_Update_ProcessReturnEvent. That handler reschedules
 * the next check one or two days ahead, deletes the download folder, arms a retry timer whose tick
 * calls RunUpdate again, or, on a finished download, hands a localized message, the setup path and
 * a version string to the caller's delegate. Most entry points reread the settings first, and
 * changes to the schedule or pending install are written back through SetUpdateInfo.
 */
using System;
using System.IO;
using System.Windows.Forms;
using WSBSystem;
using WSBUtility;
using WSBGlobal;
using Penpower.Update;

namespace WCSevenX
{
    public class PenPowerUpdate
    {
        /// <summary>
        /// Number of retries allowed after connection failures before Retry gives up and pushes the
        /// check out by one or two days.
        /// </summary>
        private const int m_MaxRetryCount = 5;
        private const int m_RetryInterval = 3000; // 3000=3秒
        /// <summary>
        /// Static, so the count is shared by every PenPowerUpdate instance. It is reset to -1 only
        /// when the option is switched on, and the Retry called right there uses up that slot,
        /// which leaves counts 0 through 4 for later failures.
        /// </summary>
        private static int m_RetryCount;


        /// <summary>
        /// The three values passed to RunUpdate are stored so OnRetryTimedEvent can repeat the call
        /// unchanged.
        /// </summary>
        private string m_ExecutablePath = null;
        private string m_UpdateFilePath = null;
        /// <summary>
        /// Keeps the WSSystem events from being subscribed more than once when the retry timer
        /// calls RunUpdate again.
        /// </summary>
        private bool m_IsSetOnOptionModify = false;
        /// <summary>
        /// Created lazily by Retry and then reused; each tick disables it, so it acts as a one-shot
        /// timer that is re-armed for each retry.
        /// </summary>
        private System.Timers.Timer m_RetryTimer = null;
        /// <summary>
        /// Updater from the latest Update call; OnCloseApp and the option-off path stop it.
        /// </summary>
        private Class_PPLiveUpdate m_Update = null;
        private UpdateReturnDelegate m_UpdateReturn = null;
        /// <summary>
        /// The settings object and its last-read snapshot, both refreshed by GetUpdateInfo; most
        /// methods return early when either is null.
        /// </summary>
        private WSBSystem.OnlineUpdate mOnlineUpdate = null;
        private WSBSystem.OnlineUpdateData mOnlineUpdateData = null;
        /// <summary>
        /// Built in Update from the product code and version, then passed to
        /// Class_PPLiveUpdate.Start.
        /// </summary>
        private string m_mutexKey;
        /// <summary>
        /// Handed from RunUpdateSetup to ThreadProc, which reads it on the install thread.
        /// </summary>
        private string m_SetupFilePath;

        /// <summary>
        /// Receives the localized update message, the path of the downloaded setup file and a
        /// dotted version such as v1.2.3.
        /// </summary>
        public delegate void UpdateReturnDelegate(string tmpMessage, string setupFilePath, string version);

        /// <summary>
        /// Entry point, also re-entered by the retry timer. If WSSystem or its update settings are
        /// unavailable, nothing is stored and no check starts.
        /// </summary>
        public void RunUpdate(string executablePath, string updateFilePath, UpdateReturnDelegate updateReturn)
        {

            if (!m_IsSetOnOptionModify && GetSystem() != null && GetSystem().GetEvent() != null)
            {
                m_IsSetOnOptionModify = true;
                GetSystem().GetEvent().OnOnlineUpdateOptionModify += new EventHandler(OnOnlineUpdateOptionModify);
                GetSystem().GetEvent().OnCloseApp += new EventHandler(OnCloseApp);
            }

            GetUpdateInfo();

            if (mOnlineUpdate != null && mOnlineUpdateData != null)
            {
                m_ExecutablePath = executablePath;
                m_UpdateFilePath = updateFilePath;
                m_UpdateReturn = updateReturn;
                // Update itself still returns early when auto-update is off or the next scheduled
                // time hasn't come.
                Update();
            }
        }


        /// <summary>
        /// Removes the whole update download folder, contents included; failures such as locked
        /// files are only logged.
        /// </summary>
        private void DelFile()
        {

            try
            {
                if (System.IO.Directory.Exists(m_UpdateFilePath))
                {
                    System.IO.Directory.Delete(m_UpdateFilePath, true);
                }
            }
            catch (Exception Ex)
            {
                WriteLog(Ex.Message, LOG_LEVEL.ERROR);
            }
        }

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// Refreshes mOnlineUpdate and then mOnlineUpdateData; without WSSystem the previous values
        /// stay in place.
        /// </summary>
        private void GetUpdateInfo()
        {

            if (GetSystem() != null)
                mOnlineUpdate = GetSystem().GetOnlineUpdate();

            if (mOnlineUpdate != null)
            {
                mOnlineUpdate.GetUpdateInfo(out mOnlineUpdateData);
            }
        }

        private string GetVersion(string rawVersion)
        {
            string ret = "v";

            for (int i = 0; i < rawVersion.Length; i++)
            {
                ret += rawVersion[i];

                if (i < rawVersion.Length - 1)
                    ret += ".";
            }

            return ret;
        }

        /// <summary>
        /// Result handler for Class_PPLiveUpdate. The settings are reread first, so if the user
        /// turned auto-update off in the meantime there is no retry, rescheduling or callback. Each
        /// error code matches both its named constant and a literal value.
        /// </summary>
        private void m_Update_ProcessReturnEvent(object sender, int iRetCode)
        {
            GetUpdateInfo();

            if (!mOnlineUpdateData.isAutoUpdate)
                return;

            if (iRetCode == Class_PPLiveUpdate.DEFINE_RETCODE_ERR_UNKNOW
                || iRetCode == -1)
            {
                WriteLog("DEFINE_RETCODE_ERR_UNKNOW", LOG_LEVEL.ERROR);
            }
            else if (iRetCode == Class_PPLiveUpdate.DEFINE_RETCODE_ERR_MUTEX
                || iRetCode == -2)
            {
                WriteLog("DEFINE_RETCODE_ERR_MUTEX", LOG_LEVEL.ERROR);
            }
            else if (iRetCode == Class_PPLiveUpdate.DEFINE_RETCODE_ERR_APP_ABOUT
                || iRetCode == -5)
            {
                WriteLog("DEFINE_RETCODE_ERR_APP_ABOUT", LOG_LEVEL.ERROR);
            }
            else if (iRetCode == Class_PPLiveUpdate.DEFINE_RETCODE_OK_NOUPDATE)
            {
                WriteLog("DEFINE_RETCODE_OK_NOUPDATE", LOG_LEVEL.WARNING);
                // No update available: the next check moves one or two days out and the download
                // folder is removed.
                SetNextUpdateDay();

                DelFile();
            }
            else if (iRetCode == Class_PPLiveUpdate.DEFINE_RETCODE_OK_SVRBUSY)
            {
                WriteLog("DEFINE_RETCODE_OK_SVRBUSY", LOG_LEVEL.WARNING);
                // Server busy: only reschedule, leaving any downloaded files in place.
                SetNextUpdateDay();
            }
            else if (iRetCode == Class_PPLiveUpdate.DEFINE_RETCODE_OK_DOWNLOADING)
            {
                WriteLog("DEFINE_RETCODE_OK_DOWNLOADING", LOG_LEVEL.WARNING);
            }
            else if (iRetCode == Class_PPLiveUpdate.DEFINE_RETCODE_OK_DOWNLOAD_OK)
            {
                //_Call App Return
                if (m_UpdateReturn != null)
                {
                    // The sender is the updater that raised the event, so its ini and file names
                    // describe this download.
                    Class_PPLiveUpdate node = (Class_PPLiveUpdate)sender;
                    string strIniFile = node.GetIniFileName();
                    Class_Update_Ini iniClass = node.GetIniInfo(strIniFile);
                    if (iniClass != null)
                    {
                        string strUpdateFile = node.GetUpdateFileName();
                        // The callback runs only if the downloaded setup file exists and the ini
                        // lists at least one message; if any piece is missing, control falls
                        // through to the error log below.
                        if (System.IO.File.Exists(strUpdateFile))
                        {
                            if (iniClass.m_MessageLst != null)
                            {
                                if (iniClass.m_MessageLst.datas != null)
                                {
                                    int count = iniClass.m_MessageLst.datas.Count;

                                    if (count > 0)
                                    {
                                        // Default is the first message, kept if no
                                        // language-specific entry matches.
                                        string message = iniClass.m_MessageLst.datas[0].memo;

                                        MiriVio.WCUI_CharSet languageID = GetSystem().GetProduct().UILanguage;
                                        int iLanguageID = (int)languageID;
                                        bool isLanguageFound = false;

                                        for (int i = 0; i < count; i++)
                                        {
                                            // language_code is parsed as a number and compared
                                            // with the numeric WCUI_CharSet value of the UI
                                            // language. If several entries match, the last one
                                            // wins because the loop doesn't break.
                                            int id = (int)new System.ComponentModel.Int32Converter().ConvertFromString(iniClass.m_MessageLst.datas[i].language_code);
                                            if (iLanguageID == id)
                                            {
                                                message = iniClass.m_MessageLst.datas[i].memo;
                                                isLanguageFound = true;
                                            }
                                        }

                                        // Without a match for the UI language, the English entry
                                        // is used; if that leaves empty text, the first entry's
                                        // text is taken again.
                                        if (!isLanguageFound)
                                        {
                                            // fall back to English (United States)
                                            for (int i = 0; i < count; i++)
                                            {
                                                int id = (int)new System.ComponentModel.Int32Converter().ConvertFromString(iniClass.m_MessageLst.datas[i].language_code);
                                                if ((int)MiriVio.WCUI_CharSet.ENGLISH == id)
                                                {
                                                    message = iniClass.m_MessageLst.datas[i].memo;
                                                }
                                            }
                                            if (message.Length == 0)
                                                message = iniClass.m_MessageLst.datas[0].memo;
                                        }

                                        string newVersion = GetVersion(iniClass.m_Version);
                                        // Hands over the message, setup path and dotted version,
                                        // then returns so the failure log is skipped.
                                        m_UpdateReturn(message, strUpdateFile, newVersion);
                                        return;
                                    }
                                }
                            }
                        }
                    }

                    WriteLog("DEFINE_RETCODE_OK_DOWNLOAD_OK, read file fail!", LOG_LEVEL.ERROR);
                }
            }
            else if (iRetCode == Class_PPLiveUpdate.DEFINE_RETCODE_ERR_CANT_CONNECT_TO_SVR
                || iRetCode == -4)
            {
                WriteLog("DEFINE_RETCODE_ERR_CANT_CONNECT_TO_SVR", LOG_LEVEL.ERROR);
                // Only connection failures lead to a timed retry.
                Retry();
            }
            else if (iRetCode == Class_PPLiveUpdate.DEFINE_RETCODE_OK_EXEKILLED)
            {
                WriteLog("DEFINE_RETCODE_OK_EXEKILLED", LOG_LEVEL.WARNING);
            }
            else
            {
                WriteLog("ProcessReturnEvent unhandled code:" + iRetCode.ToString(), LOG_LEVEL.WARNING);
            }
        }

        /// <summary>
        /// Stops a running updater when the application closes; exceptions are logged so shutdown
        /// continues.
        /// </summary>
        private void OnCloseApp(object sender, EventArgs e)
        {
            try
            {
                if (null != m_Update)
                    m_Update.Stop();
            }
            catch (Exception Ex)
            {
                WriteLog(Ex.Message, LOG_LEVEL.ERROR);
            }
        }

        /// <summary>
        /// Handles the user changing the auto-update option. Turning it on restarts the retry
        /// budget and schedules a run through the timer instead of starting one right away. Turning
        /// it off resets the schedule and stops any pending retry and any running updater.
        /// </summary>
        private void OnOnlineUpdateOptionModify(object sender, EventArgs e)
        {
            GetUpdateInfo();

            if (mOnlineUpdate != null && mOnlineUpdateData != null)
            {
                if (mOnlineUpdateData.isAutoUpdate)
                {
                    m_RetryCount = -1;
                    Retry();
                }
                else
                {
                    try
                    {
                        // Setting the next time to yesterday means Update's time check passes at
                        // once when auto-update is turned back on; the pending install is dropped
                        // as well.
                        mOnlineUpdateData.NextUpdateTime = DateTime.Now.AddDays(-1);
                        mOnlineUpdateData.isNextInstall = false;
                        mOnlineUpdate.SetUpdateInfo(mOnlineUpdateData);

                        if (m_RetryTimer != null && m_RetryTimer.Enabled)
                        {
                            m_RetryTimer.Enabled = false;
                            m_RetryTimer.Stop();
                        }

                        if (null != m_Update)
                            m_Update.Stop();
                    }
                    catch (Exception Ex)
                    {
                        WriteLog(Ex.Message, LOG_LEVEL.ERROR);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, because the timer has no synchronizing object. Stopping
        /// the timer first makes each arming fire only once.
        /// </summary>
        private void OnRetryTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            // Disable the timer.
            m_RetryTimer.Enabled = false;
            m_RetryTimer.Stop();

            GetUpdateInfo();

            // Skips the rerun if auto-update was switched off while the timer was waiting.
            if (!mOnlineUpdateData.isAutoUpdate)
                return;

            RunUpdate(m_ExecutablePath, m_UpdateFilePath, m_UpdateReturn);
        }

        /// <summary>
        /// Arms the one-shot timer while retries remain; otherwise it gives up until the next
        /// scheduled day.
        /// </summary>
        private void Retry()
        {
            if (m_RetryCount < m_MaxRetryCount)
            {
                //arrangRandom time
                if (null == m_RetryTimer)
                {
                    m_RetryTimer = new System.Timers.Timer();
                    m_RetryTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnRetryTimedEvent);
                }

                // A configured random delay in milliseconds takes precedence. Otherwise a whole
                // number of minutes from 1 to 10 is picked, e.g. Next(1, 11) returning 4 gives
                // 240000 ms.
                if (null != mOnlineUpdateData && mOnlineUpdateData.RandMillisecond > 0)
                {
                    m_RetryTimer.Interval = mOnlineUpdateData.RandMillisecond;
                }
                else
                {
                    Random random = new Random();
                    int retryInterval = random.Next(1, 11);
                    m_RetryTimer.Interval = 60000 * retryInterval;
                }//1 min ~ 10 mins

                m_RetryTimer.Enabled = true;
                m_RetryTimer.Start();
                m_RetryCount++;
            }
            else
            {
                SetNextUpdateDay();
            }
        }

        /// <summary>
        /// Launches a setup file saved for the next start, if it is flagged and still on disk. The
        /// flag and path are cleared and saved before launching, so the installer isn't started
        /// twice. When nothing is launched they are cleared anyway, which drops a stale entry.
        /// </summary>
        private bool RunNextUpdate()
        {
            if (mOnlineUpdateData != null
                && mOnlineUpdate != null
                && mOnlineUpdateData.isNextInstall)
            {
                try
                {
                    string strInstallFile = mOnlineUpdateData.strFilePath;

                    if (File.Exists(strInstallFile))
                    {
                        mOnlineUpdateData.isNextInstall = false;
                        mOnlineUpdateData.strFilePath = "";
                        mOnlineUpdate.SetUpdateInfo(mOnlineUpdateData);
                        RunUpdateSetup(strInstallFile);
                        return true;
                    }
                }
                catch (Exception Ex)
                {
                    WriteLog(Ex.Message, LOG_LEVEL.ERROR);
                }
            }

            mOnlineUpdateData.isNextInstall = false;
            mOnlineUpdateData.strFilePath = "";
            mOnlineUpdate.SetUpdateInfo(mOnlineUpdateData);

            return false;
        }

        /// <summary>
        /// The path must be stored before the thread starts, since ThreadProc reads it from the
        /// field.
        /// </summary>
        private void RunUpdateSetup(string setupFilePath)
        {
            m_SetupFilePath = setupFilePath;

            System.Threading.Thread InstallThread = new System.Threading.Thread(ThreadProc);
            InstallThread.Start();
        }

        /// <summary>
        /// Next(1, 3) yields 1 or 2, so the next check lands one or two days from now; without
        /// settings nothing is saved.
        /// </summary>
        private void SetNextUpdateDay()
        {
            Random random = new Random();

            int day = random.Next(1, 3);

            DateTime nextUpdateTime = DateTime.Now.AddDays(day);

            if (mOnlineUpdateData != null && mOnlineUpdate != null)
            {
                mOnlineUpdateData.NextUpdateTime = nextUpdateTime;
                mOnlineUpdate.SetUpdateInfo(mOnlineUpdateData);                
            }

        }

        /// <summary>
        /// UseShellExecute lets the shell open the setup file; a failure to start is only logged.
        /// </summary>
        private void ThreadProc()
        {
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = m_SetupFilePath;
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.RedirectStandardOutput = false;
                p.Start();
            }
            catch (Exception Ex)
            {
                WriteLog(Ex.Message, LOG_LEVEL.ERROR);
            }
        }

        /// <summary>
        /// Starts one update check. It needs mOnlineUpdateData to be set, which RunUpdate ensures
        /// before calling, and does nothing while auto-update is off or before NextUpdateTime.
        /// </summary>
        private void Update()
        {
            if (!mOnlineUpdateData.isAutoUpdate)
                return;

            //check next time
            int ret = DateTime.Compare(DateTime.Now, mOnlineUpdateData.NextUpdateTime);
            if (ret < 0)
                return; //waiting for next update


            WriteLog("Update...", LOG_LEVEL.DEBUG);
            m_Update = new Class_PPLiveUpdate();

            if (m_Update != null)
            {
                // m_ExecutablePath is concatenated directly, so it must end with a path separator.
                string strConsolePPUpdateExe = m_ExecutablePath + "AutoUpdate\\ConsolePPUpdate.exe";
                WriteLog("m_ConsolePPUpdateExe = " + strConsolePPUpdateExe, LOG_LEVEL.DEBUG);
                m_Update.m_ID = mOnlineUpdateData.ProductCode;
                WriteLog("m_ID = " + mOnlineUpdateData.ProductCode, LOG_LEVEL.DEBUG);
                m_Update.m_Version = GetSystem().GetProduct().VersionLongValue;
                WriteLog("m_Version = " + GetSystem().GetProduct().VersionLongValue, LOG_LEVEL.DEBUG);
                m_Update.m_ConsolePPUpdateExe = strConsolePPUpdateExe;
                m_Update.m_FilePath = m_UpdateFilePath;
                WriteLog("m_FilePath = " + m_UpdateFilePath, LOG_LEVEL.DEBUG);
                // Results come back through m_Update_ProcessReturnEvent.
                m_Update.ProcessReturnEvent += new Class_PPLiveUpdate.PPliveUpdateDelegate(m_Update_ProcessReturnEvent);
                // The mutex key joins the product code and the current version with an underscore.
                m_mutexKey = m_Update.m_ID + "_" + m_Update.m_Version;
                WriteLog("mutexKey = " + m_mutexKey, LOG_LEVEL.DEBUG);

                try
                {
                    int r = m_Update.Start(this.m_mutexKey);
                    // Any return other than 1 is treated as a failed start and only logged; no
                    // retry is scheduled here.
                    if (r != 1)
                    {
                        WriteLog("m_Update.Start(m_mutexKey) code=" + r.ToString(), LOG_LEVEL.ERROR);
                    }
                }
                catch (Exception ex)
                {
                    WriteLog("Class_PPLiveUpdate start error: " + ex.ToString(), LOG_LEVEL.ERROR);
                }
            }

            WriteLog("Update...done.", LOG_LEVEL.DEBUG);
        }

        /// <summary>
        /// Tags entries with the class name; messages are dropped when WSSystem isn't available.
        /// </summary>
        private void WriteLog(string msg, LOG_LEVEL logLevel)
        {
            WSSystem system = GetSystem();

            if ( system != null )
            {
                system.WriteLog("PenPowerUpdate", logLevel, msg);
            }
        }
    }
}
