/*
 * Shows the release note and version of a downloaded update and lets the user run the setup file
 * now or defer it. On load it fetches the OnlineUpdate object and its OnlineUpdateData from
 * WSSystem, then builds the title and message from localized strings. Update launches the setup
 * through the shell; Not Now marks the data for installation next time with the setup path. Both
 * buttons close the window. Every close, by either button or the window frame, passes through
 * MainWnd_Closing, which writes the auto-update choice from CB_NEXT_CHECK into the same data
 * object and saves it.
 */
#region

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using WSBGlobal;
using WSBSystem;
using WSBUtility;

using System.Windows.Controls;

#endregion

namespace WSAUtilityUI {
    /// <summary>
    /// Class for updating SollaNo.
    /// </summary>
    public partial class SollaNoUpdateDlg : Window {
        /// <summary>
        /// Text getter.
        /// </summary>
        public MLG_WSAUTILITYUI Text {
            get {
                return m_Mlg;
            }
        }

        /// <summary>
        /// Get a string in MLG.
        /// </summary>
        /// <param name="sID"></param>
        /// <returns></returns>
        public string GetString(MLG_WSAUTILITYUI.strID sID) {
            if (WSSystem.GetSystem() != null) {

                // Stored strings carry the two-character sequences backslash-r and backslash-n,
                // which are turned here into a real line break.
                string str = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", (int)sID);

                WSUtility.ReplaceString("\\r\\n", "\r\n", ref str);

                // An empty lookup falls back to the enum member's name, so missing text shows the
                // ID rather than a blank. With no WSSystem the result is empty.
                if (!string.IsNullOrEmpty(str)) {
                    return str;
                } else {
                    return sID.ToString();
                }


            } else
                return "";
        }

        /// <summary>
        /// Get WSSystem instance.
        /// </summary>
        /// <returns></returns>
        private WSSystem GetSystem() {
            return WSSystem.GetSystem();
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="releaseNote"></param>
        /// <param name="setupFilePath"></param>
        /// <param name="version"></param>
        public SollaNoUpdateDlg(string releaseNote, string setupFilePath, string version) {
            InitializeComponent();

            // The setup path is kept for both buttons; the version is used only in TB_UPDATE_MSG
            // on load.
            m_TmpMessage = releaseNote;
            m_SetupFilePath = setupFilePath;
            TB_RELEASE_NOTE_CONTENT.Text = releaseNote;
            m_LatestVersion = version;
        }
        /// <summary>
        /// Event for clicking Update button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BTN_UPDATE_Click(object sender, RoutedEventArgs e) {
            try {
                using Process process = new Process();
                process.StartInfo.FileName = m_SetupFilePath;
                // UseShellExecute lets the setup file open through its registered handler. A
                // failed launch is ignored and the window closes anyway.
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.RedirectStandardOutput = false;
                process.Start();
            } catch (Exception) {

            }
            Close();
        }

        /// <summary>
        /// Show up when there is a new version on server, user can decide whether install it now or not.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BTN_NOT_NOW_Click(object sender, RoutedEventArgs e) {
            // Skipped when no update data was loaded. Otherwise the data is saved here and saved
            // again in MainWnd_Closing, which runs after Close and adds isAutoUpdate.
            if (mOnlineUpdate != null && mOnlineUpdateData != null) {
                mOnlineUpdateData.isNextInstall = true;
                mOnlineUpdateData.strFilePath = m_SetupFilePath;
                mOnlineUpdate.SetUpdateInfo(mOnlineUpdateData);
            }
            Close();
        }

        /// <summary>
        /// Event for loading this window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWnd_Loaded(object sender, RoutedEventArgs e) {
            GetUpdateInfo();
            string productName = "";

            if (GetSystem() != null && GetSystem().GetProduct() != null) {
                productName = GetSystem().GetProduct().ProductName;
                this.Title = $"{productName} {GetString(MLG_WSAUTILITYUI.strID.PP_UPDATE)}";
            }

            // Removes the default edit menu from the read-only release note box.
            TB_RELEASE_NOTE_CONTENT.ContextMenu = null;

            // The message is the latest-version text, the version, and then the ready-to-install
            // text with the product name cut out.
            TB_UPDATE_MSG.Text = $"{GetString(MLG_WSAUTILITYUI.strID.PP_THE_LATEST_VERSION)} {m_LatestVersion} {(string.IsNullOrEmpty(productName) ? GetString(MLG_WSAUTILITYUI.strID.PP_IS_READY_TO_INSTALL_NOW) : GetString(MLG_WSAUTILITYUI.strID.PP_IS_READY_TO_INSTALL_NOW).Replace(productName, ""))}";

        }

        /// <summary>
        /// Get online update information.
        /// </summary>
        private void GetUpdateInfo() {
            // Both calls are guarded, so without WSSystem or an OnlineUpdate the data stays null,
            // and the button handlers and Closing skip saving.
            if (GetSystem() != null)
                mOnlineUpdate = GetSystem().GetOnlineUpdate();
            if (mOnlineUpdate != null) {
                mOnlineUpdate.GetUpdateInfo(out mOnlineUpdateData);
            }
        }

        /// <summary>
        /// Save setting per user's setting.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWnd_Closing(object sender, CancelEventArgs e) {
            if (mOnlineUpdate != null && mOnlineUpdateData != null) {
                // A checked CB_NEXT_CHECK turns automatic update off and unchecked turns it on, so
                // every close overwrites isAutoUpdate.
                if (CB_NEXT_CHECK.IsChecked == true)
                    mOnlineUpdateData.isAutoUpdate = false;
                else
                    mOnlineUpdateData.isAutoUpdate = true;
                mOnlineUpdate.SetUpdateInfo(mOnlineUpdateData);
            }
        }

        /// <summary>
        /// Release note as passed to the constructor.
        /// </summary>
        private string m_TmpMessage = null;//temp release note;
        private string m_SetupFilePath = null;
        private string m_LatestVersion = "";
        /// <summary>
        /// Online update class
        /// </summary>
        private OnlineUpdate mOnlineUpdate = null;
        /// <summary>
        /// Online update data(This data will be saved)
        /// </summary>
        private OnlineUpdateData mOnlineUpdateData = null;

        private MLG_WSAUTILITYUI m_Mlg = new();


    }
}
