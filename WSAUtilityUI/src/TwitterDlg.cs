/*
 * Lists each name and each e-mail address on the current card as a link that opens a Twitter
 * search for that text. The constructor takes the current card with its name and e-mail counts.
 * IsShowDlg and GoToUrl let a caller either show the list or jump directly to the search when the
 * card holds exactly one usable entry. Window_Loaded builds the two link lists, or closes at once
 * when there is no card, and the Closed handler then shows a data-error message. Clicking a link
 * opens it in the system shell and records a Twitter analytics event.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

using MiriVio;
using WSBUtility;
using WSBSystem;




namespace WSAUtilityUI
{
    /// <summary>
    /// TwitterDlg.xaml 的互動邏輯
    /// </summary>
    public partial class TwitterDlg : Window
    {
        #region Twitter

        private WSCard m_wsCard = null;
        private int m_iNameCount = 0;
        private int m_iMailCount = 0;
        /// <summary>
        /// Search URL pattern; {0} receives the GetUTF8-converted name or address.
        /// </summary>
        private string m_TwitterUrl = "http://twitter.com/search/realtime?q={0}";


        private Thickness m_tMargin;

        MLG_WSSOCIALNETWORK m_Mlg = new MLG_WSSOCIALNETWORK();



        public TwitterDlg()
        {
            InitializeComponent();
            Title = GetString(MLG_WSSOCIALNETWORK.strID.ID_TWITTER);

            m_wsCard = GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();

            if (m_wsCard != null)
            {
                m_iNameCount = m_wsCard.Name.Count;
                m_iMailCount = m_wsCard.EMail.Count;
            }

            m_tMargin = new Thickness(0, 3, 0, 0);
        }
        public MLG_WSSOCIALNETWORK Text { get { return m_Mlg; } }

        /// <summary>
        /// Returns the localized string for sID with literal \r\n pairs turned into line breaks. It
        /// returns the enum name when the lookup is empty, or an empty string when no system
        /// exists.
        /// </summary>
        public string GetString(MLG_WSSOCIALNETWORK.strID sID)
        {
            if (WSSystem.GetSystem() != null)
            {
                String sName = WSSystem.GetSystem().GetUIString("WSSOCIALNETWORK.MLG", (System.Int32)sID);
                WSUtility.ReplaceString("\\r\\n", "\r\n", ref sName);
                
                
                if (!string.IsNullOrEmpty(sName))
                {
                    return sName;
                }
                else
                {
                    return sID.ToString();
                }
            }
            else
                return "";
        }
        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        public bool IsShowDlg()
        {
            // The list is skipped when there is nothing to choose from: no entries, or exactly one
            // name or one e-mail on its own. One name plus one e-mail, or two of either, returns
            // true.
            if (m_iNameCount == 0 && m_iMailCount == 0)
            {
                return false;
            }
            if (m_iNameCount == 1 && m_iMailCount == 0)
            {
                return false;
            }
            if (m_iNameCount == 0 && m_iMailCount == 1)
            {
                return false;
            }

            return true;
        }


        public void GoToUrl()
        {
            string sStr = null;
            if (m_iNameCount == 0 && m_iMailCount == 0)
            {

            }
            else
            {
                // A single name or a single e-mail becomes the search text; with no entries the
                // method does nothing.
                if (m_iNameCount == 1 && m_iMailCount == 0)
                {
                    sStr = m_wsCard.Name[0].Name;

                }
                else if(m_iNameCount == 0 && m_iMailCount == 1)
                {
                    // E-mail fields are turned into text with WSField.ToString, while names use
                    // the Name property.
                    WSField wsField = m_wsCard.EMail[0];
                    sStr = wsField.ToString();
                }
                sStr = WSUtility.GetUTF8(sStr);
                sStr = String.Format(m_TwitterUrl, sStr);
                GetSystem().GoURL(sStr);
                GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.Twitter);


            }

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_wsCard != null)
                SetDataToUrl();
            else
            {
                Close();
            }
        }

        private void AddInlines(string sStr, ref StackPanel sPanel)
        {
            Run mylink = new Run(sStr);
            Hyperlink Hlink = new Hyperlink(mylink);

            String sBuf = WSUtility.GetUTF8(sStr);

            sBuf = String.Format(m_TwitterUrl, sBuf);

            Uri itemuri = new Uri(sBuf);
            Hlink.NavigateUri = itemuri;
            Hlink.RequestNavigate += new RequestNavigateEventHandler(hp_RequestNavigate);


            TextBlock yourTextBlock = new TextBlock();
            yourTextBlock.Inlines.Add(Hlink);

            yourTextBlock.Margin = m_tMargin;

            sPanel.Children.Add(yourTextBlock);

        }

        private void SetDataToUrl()
        {
            if (m_wsCard != null)
            {
                // Name

                StackPanel tempName = new StackPanel();

                for (int i = 0; i < m_iNameCount; i++)
                    AddInlines(m_wsCard.Name[i].Name, ref tempName);

                // Names and e-mails go into separate panels, each hosted as the content of its own
                // label.
                lNamePanel.Content = tempName;

                // EMAIL

                WSField wsField = null;
                String sStr = null;
                StackPanel tempmail = new StackPanel();

                for (int i = 0; i < m_iMailCount; i++)
                {
                    wsField = m_wsCard.EMail[i];
                    sStr = wsField.ToString();
                    AddInlines(sStr, ref tempmail);
                }

                lMailPanel.Content = tempmail;
            }
        }

        private void hp_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {

            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.Twitter);
            // Handled stops WPF from also navigating the hyperlink itself.
            e.Handled = true;
        }
        #endregion

        private void Window_Closed(object sender, EventArgs e)
        {
            // m_wsCard is null only when no current card existed, which is also when Window_Loaded
            // closed the dialog at once.
            if (m_wsCard == null)
            {
                String Str = GetString(MLG_WSSOCIALNETWORK.strID.ID_DATAERR);

                GetSystem().ShowMessageBox(Str, MessageBoxButton.OK, this, MessageBoxImage.Information);
            }
            
            
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            
        }

    }
}
