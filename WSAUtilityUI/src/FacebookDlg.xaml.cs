/*
 * Shows a dialog listing the current card's names and e-mail addresses as links that open a
 * Facebook search for each one. The constructor captures the current card and its name and e-mail
 * counts. IsShowDlg and GoToUrl both branch on those counts: with one entry or none, a caller can
 * search directly instead of showing the dialog. When the window loads it builds one link per
 * entry. With no card it closes at once, and Window_Closed then reports a data error. RunUrl is
 * separate and builds its search term from whichever card field is filled first.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;
using System.Windows.Navigation;
using WSBSystem;
using WSBUtility;
using MiriVio;

namespace WSAUtilityUI {
    /// <summary>
    /// FaceBookDlg.xaml 的互動邏輯
    /// </summary>
    public partial class FaceBookDlg : Window
    {
        /// <summary>
        /// Top margin of 3 units applied to each link row, so stacked entries do not touch.
        /// </summary>
        private Thickness m_tMargin;
        private ArrayList m_NameList = null;
        private ArrayList m_MailList = null;
        /// <summary>
        /// Search URL template; the encoded search term is placed into the {0} slot by
        /// String.Format.
        /// </summary>
        private string m_sFacebookUrl = "https://www.facebook.com/search/results.php?init=quick&q={0}";

        private WSCard m_wsCard = null;
        /// <summary>
        /// Counts stay 0 when there is no current card, which makes IsShowDlg return false and
        /// GoToUrl return early.
        /// </summary>
        private int m_iNameCount = 0;
        private int m_iMailCount = 0;
        private MLG_WSSOCIALNETWORK m_Mlg = new MLG_WSSOCIALNETWORK();

        public FaceBookDlg()
        {
            InitializeComponent();
            this.Title = GetString(MLG_WSSOCIALNETWORK.strID.ID_FACEBOOK);

            m_wsCard = GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();
            if (m_wsCard != null)
            {
                m_iNameCount = m_wsCard.Name.Count;
                m_iMailCount = m_wsCard.EMail.Count;
            }
            m_tMargin = new Thickness(0, 3, 0, 0);
        }

        /// <summary>
        /// Empties each list by removing the first element Count times, then drops the reference.
        /// </summary>
        ~FaceBookDlg()
        {
            int iCount = 0;
            if (m_NameList != null)
            {
                iCount = m_NameList.Count;
                for (int itor = 0; itor < iCount; itor++)
                {
                    m_NameList.RemoveAt(0);
                }
                m_NameList = null;
            }

            if (m_MailList != null)
            {
                iCount = m_MailList.Count;
                for (int itor = 0; itor < iCount; itor++)
                {
                    m_MailList.RemoveAt(0);
                }
                m_MailList = null;
            }
        }
        public MLG_WSSOCIALNETWORK Text
        {
            get { return m_Mlg; }
        }
        /// <summary>
        /// Looks the ID up in the WSSOCIALNETWORK.MLG string table and runs the result through
        /// ReplaceString with the escaped and real line-break pair. An empty result falls back to
        /// the enum name, e.g. "ID_FACEBOOK". With no system object it returns "".
        /// </summary>
        public string GetString(MLG_WSSOCIALNETWORK.strID sID)
        {
            if (WSSystem.GetSystem() != null)
            {
                string sMLGstr = WSSystem.GetSystem().GetUIString("WSSOCIALNETWORK.MLG", (int)sID);
                string sStr = sMLGstr;
                WSUtility.ReplaceString("\\r\\n", "\r\n", ref sStr);
                if (!String.IsNullOrEmpty(sStr))
                {
                    return sStr;
                }
                else
                {
                    return sID.ToString();
                }
            }
            else return "";
        }

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// Returns false for three card shapes: no entries, exactly one name and no mail, or no
        /// name and exactly one mail. Any other mix returns true; for example, 2 names and 0 mails
        /// shows the dialog.
        /// </summary>
        public bool IsShowDlg()
        {
            if ((m_iNameCount == 0 && m_iMailCount == 0) || (m_iNameCount == 1 && m_iMailCount == 0) || (m_iNameCount == 0 && m_iMailCount == 1))
            {
            }
            else return true;
            return false;
        }

        public void GoToUrl()
        {
            string sValue = null;
            // These branches match the false cases of IsShowDlg, so the single entry can be
            // searched without the dialog.
            if (m_iNameCount == 0 && m_iMailCount == 0)
            {
                return;
            }
            else if (m_iNameCount == 1 && m_iMailCount == 0)
            {
                sValue = m_wsCard.Name[0].Name;
            }
            else if (m_iNameCount == 0 && m_iMailCount == 1)
            {
                WSField wsField = m_wsCard.EMail[0];
                sValue = wsField.ToString();
            }

            // The value goes through GetUTF8 before it is put into the query string.
            sValue = WSUtility.GetUTF8(sValue);
            string sUrl = String.Format(m_sFacebookUrl, sValue);
            GetSystem().GoURL(sUrl);
            GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.Facebook);
        }

        /// <summary>
        /// Without a card there is nothing to list, so the window closes, and Window_Closed then
        /// shows the error message.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_wsCard != null)
                SetDataToUrl();
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Builds a hyperlink to the search URL for the text, wraps it in a TextBlock and appends
        /// it to the given list.
        /// </summary>
        private void AddInlines(string sStr, ref ArrayList aList)
        {

            Run linkText1 = new Run(sStr);
            Hyperlink hp = new Hyperlink(linkText1);

            string sStrValue = WSUtility.GetUTF8(sStr);
            string sUrl = String.Format(m_sFacebookUrl, sStrValue);
            hp.NavigateUri = new Uri(sUrl);
            hp.RequestNavigate += new RequestNavigateEventHandler(hp_RequestNavigate);

            TextBlock tb = new TextBlock(); // for Name
            tb.Inlines.Add(hp);
            aList.Add(tb);
        }

        /// <summary>
        /// Same link as the list overload, but the TextBlock gets the shared top margin and is
        /// added straight to the panel.
        /// </summary>
        private void AddInlines(string sStr, ref StackPanel sPanel)
        {
            Run linkText1 = new Run(sStr);
            Hyperlink hp = new Hyperlink(linkText1);

            string sStrValue = WSUtility.GetUTF8(sStr);
            string sUrl = String.Format(m_sFacebookUrl, sStrValue);
            hp.NavigateUri = new Uri(sUrl);
            hp.RequestNavigate += new RequestNavigateEventHandler(hp_RequestNavigate);

            TextBlock tb = new TextBlock(); // for Name
            tb.Inlines.Add(hp);
            tb.Margin = m_tMargin;
            sPanel.Children.Add(tb);
        }

        private void SetDataToUrl()
        {
            if (m_wsCard != null)
            {
                // m_NameList and m_MailList are created here, while the links themselves go into
                // the stack panels.
                m_NameList = new ArrayList();
                StackPanel spParent = new StackPanel();
                for (int itor = 0; itor < m_iNameCount; itor++)
                {
                    AddInlines(m_wsCard.Name[itor].Name, ref spParent);
                }
                lNamePanel.Content = spParent;

                m_MailList = new ArrayList();
                WSField wsField = null;
                string sStr = null;
                StackPanel spParent2 = new StackPanel();
                for (int itor = 0; itor < m_iMailCount; itor++)
                {
                    wsField = m_wsCard.EMail[itor];
                    sStr = wsField.ToString();
                    AddInlines(sStr, ref spParent2);
                }
                lMailPanel.Content = spParent2;
            }
        }

        /// <summary>
        /// Opens the link's absolute URI as a new process and records a Facebook operation with the
        /// analytics tracker. Marking the event handled stops it from routing further.
        /// </summary>
        private void hp_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.Facebook);
            e.Handled = true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (m_wsCard == null)
            {
                string sMessage = GetString(MLG_WSSOCIALNETWORK.strID.ID_DATAERR);
                GetSystem().ShowMessageBox(sMessage, MessageBoxButton.OK, this, MessageBoxImage.Information);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        /// <summary>
        /// Reads the current card again rather than using m_wsCard. The search term comes from the
        /// first non-empty value in this order: Company1, Position1, the first name, the first
        /// organization's company. If all four are empty, nothing opens.
        /// </summary>
        public void RunUrl()
        {
            WSCard wsCard = GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();
            if (wsCard != null)
            {
                string sValue = wsCard.GetFieldString(WCFieldID.Company1);
                if (String.IsNullOrEmpty(sValue))
                {
                    sValue = wsCard.GetFieldString(WCFieldID.Position1);
                }
                if (String.IsNullOrEmpty(sValue))
                {
                    if (wsCard.Name.Count > 0)
                    {
                        sValue = wsCard.Name[0].Name;
                    }
                }
                if (String.IsNullOrEmpty(sValue))
                {

                    if (wsCard.Organization.Count > 0)
                    {
                        sValue = wsCard.Organization[0].Company;
                    }
                }
                if (String.IsNullOrEmpty(sValue))
                {
                    return;
                }
                sValue = WSUtility.GetUTF8(sValue);
                string sUrl = String.Format("https://www.facebook.com/search/results.php?init=quick&q={0}", sValue);
                GetSystem().GoURL(sUrl);
            }
        }
    }
}
