/*
 * Searches a people directory for the names on the current card, either directly or through a
 * dialog of links. The constructor takes the current card and counts its names; a caller can use
 * IsShowDlg to choose between GoToUrl and showing the window. On load, the window builds one
 * hyperlink per name, or closes at once when there is no card, and closing then shows the no-data
 * message. Both paths encode first and last names the same way into the same query template and
 * record the same usage operation.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Windows.Documents;
using System.Windows.Controls;
using System.ComponentModel;
using WSBSystem;
using MiriVio;
using WSBUtility;


namespace WSAUtilityUI
{
    /// <summary>
    /// LinkedInDlg.xaml 的互動邏輯
    /// </summary>
    public partial class LinkedInDlg : Window
    {
        WSCard m_wsCard = null;
        /// <summary>
        /// Fixed at construction; stays 0 when there is no current card, which makes GoToUrl a
        /// no-op and IsShowDlg false.
        /// </summary>
        int m_iNameCount = 0;
        int m_iMailCount = 0;
        string m_strKey = null;
        string m_sLinkedinUrl = "http://www.linkedin.com/pub/dir/?{0}";
        MLG_WSSOCIALNETWORK m_Mlg = new MLG_WSSOCIALNETWORK();
        public LinkedInDlg()
        {
            InitializeComponent();
            Title = GetString(MLG_WSSOCIALNETWORK.strID.ID_LINKEDIN);
            m_wsCard = GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();
            if (m_wsCard != null)
            {
                m_iNameCount = m_wsCard.Name.Count;
                m_iMailCount = m_wsCard.EMail.Count;
            }
            m_tMargin = new Thickness(0, 3, 0, 0);
        }
        public MLG_WSSOCIALNETWORK Text
        {
            get
            {
                return m_Mlg;
            }
        }
        public string GetString(MLG_WSSOCIALNETWORK.strID sID)
        {
            // Returns an empty string when the system object is absent, and the enum name when the
            // lookup comes back empty.
            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                string strTemp = WSBSystem.WSSystem.GetSystem().GetUIString("WSSOCIALNETWORK.MLG", (int)sID);
                // The stored strings hold the two characters backslash-r-backslash-n, which are
                // turned into a real line break here.
                WSUtility.ReplaceString("\\r\\n", "\r\n", ref strTemp);
                if (!string.IsNullOrEmpty(strTemp))
                    return strTemp;
                else
                    return sID.ToString();
            }
            else
                return "";
        }
        WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }
        public bool IsShowDlg()
        {
            // True only for two or more names; zero or one name gives a dialog with nothing to
            // choose from.
            if (m_iNameCount == 0)
                return false;
            else if (m_iNameCount == 1)
                return false;
            else
                return true;
        }
        public void GoToUrl()
        {
            string sArgument = null;
            string strUrl = null;
            // With no names, nothing is opened or recorded.
            if (m_iNameCount == 0)
                return;
            if (m_iNameCount == 1)
            {
                string strFirstName = m_wsCard.Name[0].FirstName;
                string strLastName = m_wsCard.Name[0].LastName;
                if (!string.IsNullOrEmpty(strFirstName))
                    strFirstName = WSUtility.GetUTF8(strFirstName);
                if (!string.IsNullOrEmpty(strLastName))
                    strLastName = WSUtility.GetUTF8(strLastName);
                // For example, first "Ann" and last "Lee" give "first=Ann&last=Lee" after the
                // encoding; a null part is formatted as empty text.
                sArgument = string.Format("first={0}&last={1}", strFirstName, strLastName);
            }

            // With two or more names sArgument is still null, so the template gets an empty query
            // and the directory opens without a search.
            strUrl = string.Format(m_sLinkedinUrl, sArgument);
            GetSystem().GoURL(strUrl);
            GetSystem().GetMatomoAnalytics().TrackOP(WSBSystem.MatomoAnalytics.PWCR_OP.LinkedIn);
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The null-card branch relies on Window_Closed to tell the user why the window
            // vanished.
            if (m_wsCard != null)
                SetDataToUrl();
            else
            {
                this.Close();
            }
            return;
        }
        private void AddInlines(string sName, string strFirstName, string strLastName, ref StackPanel sPanel)
        {
            Run oRun = new Run(sName);
            Hyperlink oHyper = new Hyperlink(oRun);

            string sArgument = null;
            if (!string.IsNullOrEmpty(strFirstName))
                strFirstName = WSUtility.GetUTF8(strFirstName);
            if (!string.IsNullOrEmpty(strLastName))
                strLastName = WSUtility.GetUTF8(strLastName);
            // Same encoding and query as the single-name path in GoToUrl, so a link gives the same
            // search as a direct open.
            sArgument = string.Format("first={0}&last={1}", strFirstName, strLastName);
            string strUrl = string.Format(m_sLinkedinUrl, sArgument);

            oHyper.NavigateUri = new Uri(strUrl);
            // Nothing here opens the link when it is clicked; the handler does that and records
            // the use.
            oHyper.RequestNavigate += new RequestNavigateEventHandler(hp_RequestNavigate);
            TextBlock tb = new TextBlock();
            tb.Inlines.Add(oHyper);

            // Shared 3-unit top margin spaces the stacked links apart.
            tb.Margin = m_tMargin;
            sPanel.Children.Add(tb);
        }

        Thickness m_tMargin;
        // 初始化
        private void SetDataToUrl()
        {
            if (m_wsCard != null)
            {
                StackPanel sPanel = new StackPanel();
                string strFirstName = null;
                string strLastName = null;
                // 內部為 first name+last name
                for (int i = 0; i < m_iNameCount; i++)
                {
                    strFirstName = m_wsCard.Name[i].FirstName;
                    strLastName = m_wsCard.Name[i].LastName;

                    AddInlines(m_wsCard.Name[i].Name, strFirstName, strLastName, ref sPanel);

                }
                lNamePanel.Content = sPanel;
            }
        }
        private void hp_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Hands the URL to the shell, which opens it in the default handler, usually the
            // browser.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            GetSystem().GetMatomoAnalytics().TrackOP(WSBSystem.MatomoAnalytics.PWCR_OP.LinkedIn);
            // Marks the click as handled so no further processing follows the external open.
            e.Handled = true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Only the closing caused by a missing card in Window_Loaded ends in this message.
            if (m_wsCard == null)
            {
                string strNodata = GetString(MLG_WSSOCIALNETWORK.strID.ID_DATAERR);

                GetSystem().ShowMessageBox(strNodata, System.Windows.MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }
    }
}
