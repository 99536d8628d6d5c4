/*
 * A dialog that refuses to close until the system's close-wait event fires. The constructor
 * subscribes to that event. The handler clears IsClose before calling Close. The Closing handler
 * cancels whenever IsClose is true, so only that close goes through and any other close attempt,
 * such as the user's, is cancelled.
 */
using System;
using System.ComponentModel;
using System.Windows;


using WSBGlobal;
using WSBSystem;
using MiriVio;
using WSABaseUI;
using WSBScan;
using WSBSync;
using WSAUtilityUI;



namespace WCSevenX
{
    public partial class WaitExitDlg : Window
    {
        public MLG_MAINDLG Text
        {
            get
            {
                return m_Mlg;
            }
        }

        public String GetString(MLG_MAINDLG.strID sID)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                return WSSystem.GetSystem().GetUIString("MAINDLG.MLG", (Int32)sID);
            }
            else
            {
                // With no system object this returns an empty string, so callers never get null.
                return "";
            }
        }

        public WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        MLG_MAINDLG m_Mlg = new MLG_MAINDLG();

        bool IsClose = true;
        public WaitExitDlg()
        {
            InitializeComponent();
            WSBSystem.WSSystem.GetSystem().GetEvent().OnCloseWait += new EventHandler(WaitExitDlg_OnCloseWait);
        }

        void WaitExitDlg_OnCloseWait(object sender, EventArgs e)
        {
            IsClose = false;
            this.Close();
        }

        private void MainWnd_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void MainWnd_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = IsClose;
            if (!e.Cancel)
                WSBSystem.WSSystem.GetSystem().GetEvent().OnCloseWait -= new EventHandler(WaitExitDlg_OnCloseWait);
        }
    }
}
