/*
 * Stores and restores online-update preferences through the current project's settings, under
 * section "OnlineUpdate.Setting" and group "UserSetting". OnlineUpdate keeps one OnlineUpdateData
 * in m_update. SetUpdateInfo replaces it and writes its fields out as strings, while GetUpdateInfo
 * hands it back, first filling it from the settings through GetSettingData when no product code is
 * held. Each value read back has its own default when it is absent or unparseable. Dates are
 * written and parsed with en-us in place of any culture whose name contains "ar".
 */
using System;

namespace WSBSystem
{
    public class OnlineUpdate//所有檢查更新功能的進入點
    {
        /// <summary>
        /// Starts as an empty instance whose ProductCode is null, so the first GetUpdateInfo reads
        /// the stored settings.
        /// </summary>
        private OnlineUpdateData m_update = new OnlineUpdateData();
        /// <summary>
        /// Keeps the caller's object by reference, so later changes the caller makes to it show up
        /// in GetUpdateInfo. Returns false and writes nothing for null.
        /// </summary>
        public bool SetUpdateInfo(OnlineUpdateData UpdateInfo)
        {
            if (UpdateInfo != null)
            {
                m_update = UpdateInfo;
                // Product code and file path are written only when non-empty, so an empty value
                // leaves the previously stored one in place.
                if ((UpdateInfo.ProductCode != null) && !string.IsNullOrEmpty(UpdateInfo.ProductCode))
                {
                    WSSystem.GetSystem().GetCurrProject().SetSettingValue("OnlineUpdate.Setting", "UserSetting", "ProductCode", UpdateInfo.ProductCode);
                }
                if ((UpdateInfo.strFilePath != null) && !string.IsNullOrEmpty(UpdateInfo.strFilePath) )
                {
                    WSSystem.GetSystem().GetCurrProject().SetSettingValue("OnlineUpdate.Setting", "UserSetting", "FilePath", UpdateInfo.strFilePath);
                }
                // A default DateTime has year 1, so an unset time is not written.
                if (UpdateInfo.NextUpdateTime.Year > 1900)
                {
                    // written with the culture that GetSettingData reads it with
                    System.Globalization.CultureInfo info = System.Threading.Thread.CurrentThread.CurrentCulture;
                    if (info.ToString().Contains("ar"))
                        info = new System.Globalization.CultureInfo("en-us");
                    try
                    {
                        string strNextUpdateTime = UpdateInfo.NextUpdateTime.ToString("yyyy-MM-dd HH:mm:ss", info);
                        WSSystem.GetSystem().GetCurrProject().SetSettingValue("OnlineUpdate.Setting", "UserSetting", "NextUpdateTime", strNextUpdateTime);
                    }
                    catch (Exception e)
                    {
                        // If formatting fails, the current time is stored instead.
                        string strNextUpdateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", info);
                        WSSystem.GetSystem().GetCurrProject().SetSettingValue("OnlineUpdate.Setting", "UserSetting", "NextUpdateTime", strNextUpdateTime);
                    }
                }
                // bool.ToString writes "True" or "False", which bool.Parse in GetSettingData reads
                // back; these three values are written on every non-null call.
                WSSystem.GetSystem().GetCurrProject().SetSettingValue("OnlineUpdate.Setting", "UserSetting", "isNextInstall", UpdateInfo.isNextInstall.ToString());
                WSSystem.GetSystem().GetCurrProject().SetSettingValue("OnlineUpdate.Setting", "UserSetting", "isAutoUpdate", UpdateInfo.isAutoUpdate.ToString());
                WSSystem.GetSystem().GetCurrProject().SetSettingValue("OnlineUpdate.Setting", "UserSetting", "RandMillisecond", UpdateInfo.RandMillisecond.ToString());

                return true;
            }
            else
            {
                return false;
            }
        }
        public void GetUpdateInfo(out OnlineUpdateData UpdateInfo)
        {
            // After SetUpdateInfo with a product code, the stored object is returned as is; with a
            // null code, GetSettingData overwrites that same object's fields from the settings.
            if ((m_update == null) || (m_update.ProductCode == null))
            {
                GetSettingData();
            }
            UpdateInfo = m_update;
        }
        private void GetSettingData()
        {
            string aa;
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("OnlineUpdate.Setting", "UserSetting", "ProductCode", out aa);
            // A missing or empty stored code falls back to "WC8RTL"; the file path below is taken
            // as read, which may be null or empty.
            if ((aa != null) && (aa.Length > 0))
                m_update.ProductCode = aa;
            else
                m_update.ProductCode = "WC8RTL";

            WSSystem.GetSystem().GetCurrProject().GetSettingValue("OnlineUpdate.Setting", "UserSetting", "FilePath", out aa);
            m_update.strFilePath = aa;
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("OnlineUpdate.Setting", "UserSetting", "NextUpdateTime", out aa);
            System.Globalization.CultureInfo info = System.Threading.Thread.CurrentThread.CurrentCulture;
            if (info.ToString().Contains("ar"))
            {
                // force clock in word calendar / Arabic
                System.Globalization.CultureInfo idUs = new System.Globalization.CultureInfo("en-us");
                System.Threading.Thread.CurrentThread.CurrentCulture = idUs;
            }
            // DateTime.Parse uses the thread culture set just above; a missing or unreadable value
            // becomes one day before now, so the loaded time is already past.
            if (!string.IsNullOrEmpty(aa))
            {
                try
                {
                    m_update.NextUpdateTime = DateTime.Parse(aa);
                }
                catch (Exception e)
                {
                    m_update.NextUpdateTime = DateTime.Now.AddDays(-1);
                }
            }
            else
            {
                m_update.NextUpdateTime = DateTime.Now.AddDays(-1);
            }
            // The original culture object is put back only when it was replaced above; a parse
            // failure is caught, so this line is still reached.
            if (System.Threading.Thread.CurrentThread.CurrentCulture != info)
                System.Threading.Thread.CurrentThread.CurrentCulture = info;//back calend
            // Defaults differ per value: isNextInstall false, isAutoUpdate true and
            // RandMillisecond 0, each used for both empty and unparseable input.
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("OnlineUpdate.Setting", "UserSetting", "isNextInstall", out aa);
            if (!string.IsNullOrEmpty(aa))
            {
                try
                {
                    m_update.isNextInstall = bool.Parse(aa);
                }
                catch (Exception e)
                {
                    m_update.isNextInstall = false;
                }
            }
            else
            {
                m_update.isNextInstall = false;
            }
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("OnlineUpdate.Setting", "UserSetting", "isAutoUpdate", out aa);
            if (!string.IsNullOrEmpty(aa))
            {
                try
                {
                    m_update.isAutoUpdate = bool.Parse(aa);
                }
                catch (Exception e)
                {
                    m_update.isAutoUpdate = true;
                }
            }
            else
            {
                m_update.isAutoUpdate = true;
            }
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("OnlineUpdate.Setting", "UserSetting", "RandMillisecond", out aa);
            if (!string.IsNullOrEmpty(aa))
            {
                try
                {
                    m_update.RandMillisecond = Int32.Parse(aa);
                }
                catch (Exception e)
                {
                    m_update.RandMillisecond = 0;
                }
            }
            else
            {
                m_update.RandMillisecond = 0;
            }
        }
    }
    /// <summary>
    /// Plain holder of update preferences. A new instance has null strings, false flags,
    /// DateTime.MinValue and 0, unlike GetSettingData, which defaults isAutoUpdate to true.
    /// </summary>
    public class OnlineUpdateData
    {
        public string ProductCode
        {
            get { return m_ProductCode; }
            set { m_ProductCode = value; }
        }
        private string m_ProductCode;
        public bool isAutoUpdate
        {
            get { return m_isAutoUpdate; }
            set { m_isAutoUpdate = value; }
        }
        private bool m_isAutoUpdate;
        public DateTime NextUpdateTime
        {
            get { return m_NextUpdateTime; }
            set { m_NextUpdateTime = value; }
        }
        private DateTime m_NextUpdateTime;
        public bool isNextInstall
        {
            get { return m_isNextInstall; }
            set { m_isNextInstall = value; }
        }
        private bool m_isNextInstall;
        public string strFilePath
        {
            get { return m_strFilePath; }
            set { m_strFilePath = value; }
        }
        private string m_strFilePath;
        public int RandMillisecond
        {
            get { return m_RandMillisecond; }
            set { m_RandMillisecond = value; }
        }
        private int m_RandMillisecond;
    }
}
