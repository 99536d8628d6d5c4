/*
 * Decides whether a Google tip should be displayed. The flag is a static field, so every instance
 * and SetNotShow share it. Once it is false, nothing shown here sets it back to true for the rest
 * of the process.
 */
using WSBSystem;
using MiriVio;
using WSBGlobal;
using WSBUtility;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows;

namespace WSAUtilityUI
{
    public class GoogleTip
    {
        static bool m_bShow = true;
        public GoogleTip()
        {
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    try
                    {
                        string setDev = null;
                        // A stored value of "1" turns the tip off. SetNotShow writes that same
                        // value, so its choice holds the next time this setting is read.
                        WSSystem.GetSystem().GetCurrProject().GetSettingValue("ClientUI", "GoogleDoc", "CategoryNotShow", out setDev);
                        if (setDev == "1")
                            m_bShow = false;

                        if (m_bShow)
                        {
                            string userID;
                            DataExchangeUserSetting setting = WSSystem.GetSystem().GetSyncSetting().GoogleSetting;
                            userID = setting.ID;
                            // A non-empty Google sync account ID also hides the tip.
                            if (userID.Length > 0)
                            {
                                m_bShow = false;
                                return;
                            }
                        }
                    }
                    finally
                    {
                    }

                }
            }
        }

        public bool IsDisplay
        {
            get { return m_bShow; }
        }

        /// <summary>
        /// Hides the tip immediately and, when a project is open, stores the choice in the project
        /// settings.
        /// </summary>
        public static void SetNotShow()
        {
            m_bShow = false;
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    WSSystem.GetSystem().GetCurrProject().SetSettingValue("ClientUI", "GoogleDoc", "CategoryNotShow", "1");
                }
            }
        }
    }
}
