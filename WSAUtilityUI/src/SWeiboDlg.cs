/*
 * Lists each name on the current card as a link that opens a Weibo user search for it. The
 * constructor takes the current card and its name count. IsShowDlg and GoToUrl let a caller choose
 * between showing the list and jumping straight to a single search. Window_Loaded fills the list,
 * or closes at once when there is no card, and the Closed handler then shows a data-error message.
 * Clicking a link opens it in the system shell and records an analytics event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.ComponentModel;
using System.Diagnostics;

using MiriVio;
using WSBUtility;
using WSBSystem;

namespace WSAUtilityUI
{
    /// <summary>
    /// SWeiboDlg.xaml 的互動邏輯
    /// </summary>
    public partial class SWeiboDlg
    {
        private WSCard m_wsCard = null;
        private int m_iNameCount = 0;
        /// <summary>
        /// Search URL pattern; {0} receives the name text.
        /// </summary>
        private string m_Url = "http://s.weibo.com/user/{0}";

        MLG_WSSOCIALNETWORK m_Mlg = new MLG_WSSOCIALNETWORK();

        private Thickness m_tMargin;


        public MLG_WSSOCIALNETWORK Text { get { return m_Mlg; } }

        /// <summary>
        /// Looks up a localized string by enum value in the social-network string table and turns
        /// literal \r\n escape pairs into real line breaks. An empty lookup falls back to the enum
        /// member's name, and an absent system yields an empty string.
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

        public SWeiboDlg()
        {
            InitializeComponent();
            Title = GetString(MLG_WSSOCIALNETWORK.strID.ID_SWEIBO);

            m_wsCard = GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();

            if (m_wsCard != null)
            {
                m_iNameCount = m_wsCard.Name.Count;
            }

            // Top gap of 3 units placed above each link line.
            m_tMargin = new Thickness(0, 3, 0, 0);
        }

        public bool IsShowDlg()
        {
            // Only a card with two or more names needs the chooser; with 0 or 1 name the list adds
            // nothing.
            if (m_iNameCount  > 1)
            {
                return true;
            }

            return false;
        }

        public void GoToUrl()
        {
            string sStr = null;
            // With no names nothing opens and no event is tracked; with exactly one name, that
            // name fills the search URL.
            if (m_iNameCount == 0 )
            {

            }
            else 
            {
                if( m_iNameCount  == 1 )
                {
                   sStr = m_wsCard.Name[0].Name;
                }
                String sBuf = "";
                sBuf = string.Format(m_Url, sStr);
                GetSystem().GoURL(sBuf );


                GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.SinaWeibo);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_wsCard != null)
                SetDataToUrl();
            else
            {
                // Closing here raises Closed, which reports the missing card to the user.
                Close();
            }
        }

 
        private void hp_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {

            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.SinaWeibo);
            // Marking the event handled keeps WPF from also trying to navigate the hyperlink
            // itself.
            e.Handled = true;
        }

        private void AddInlines(string sStr,ref StackPanel sPanel)
        {
            Run mylink = new Run(sStr);
            Hyperlink Hlink = new Hyperlink(mylink);

            // The link shows the raw name, but the URL carries it after GetUTF8 conversion.
            String sBuf = WSUtility.GetUTF8(sStr);
            sBuf = string.Format(m_Url, sBuf);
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

                lNamePanel.Content = tempName;
            }
        }
        private void MainWnd_Closed(object sender, EventArgs e)
        {
            if (m_wsCard == null)
            {
                String Str = GetString(MLG_WSSOCIALNETWORK.strID.ID_DATAERR);

                GetSystem().ShowMessageBox(Str, MessageBoxButton.OK, this, MessageBoxImage.Information);
            }
        }
        private void MainWnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
