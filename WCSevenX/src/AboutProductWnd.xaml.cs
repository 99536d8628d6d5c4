/*
 * Shows the product's About dialog. The constructor picks a banner image by product type and UI
 * language. The Loaded handler fills in the product line, company, website link, computer
 * information and window title from the shared WSSystem object, which every lookup goes through.
 * Exceptions inside the guarded blocks are logged rather than shown. A send-mail button builds a
 * support message from product, system, analytics-ID and scanner details. A key handler collects
 * typed key names so that a fixed sequence followed by Enter opens a card-detail window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using WSBGlobal;
using WSBUtility;
using System.Diagnostics;
using WSBSystem;
using MiriVio;
using System.Windows.Interop;

namespace WCSevenX
{
    /// <summary>
    /// About dialog
    /// </summary>
    public partial class AboutProductWnd : Window
    {

        #region define
        /// <summary>
        /// Exposed through the Text property, so XAML bindings can reach the localized string IDs.
        /// </summary>
        MLG_MAINDLG m_Mlg = new MLG_MAINDLG();
        /// <summary>
        /// Holds the key names typed so far. It starts null, which string concatenation treats as
        /// empty, so the first keystroke still appends correctly.
        /// </summary>
        private String m_strKeyin = null;
        #endregion

        #region public method
        public AboutProductWnd()
        {
            InitializeComponent();

            // A failure to load the banner image is logged, so the dialog still opens and keeps
            // whatever image the XAML declares.
            try
            {
                // Only the link and retail product types replace the banner. The cloud type and
                // any other type keep the default image.
                switch (GetSystem().GetProduct().ProductType)
                {
                    case ProductType.PT_WCLINK:
                        System.Uri uriSource = null;
                        // Traditional and simplified Chinese UI share one Chinese banner. Every
                        // other UI language falls back to the English banner.
                        if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_TC
                            || GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_SC)
                        {
                            uriSource = new System.Uri("pack://application:,,,/Images/Product/WCL/422x181.bmp", System.UriKind.Absolute);
                        }
                        else
                        {
                            uriSource = new System.Uri("pack://application:,,,/Images/Product/WCL/422x181_EN.bmp", System.UriKind.Absolute);
                        }

                        if (uriSource != null) PicAbout.Source = BitmapFrame.Create(uriSource);
                        break;

                    case ProductType.PT_WCRETAIL:
                        System.Uri uriSource2 = null;
                        if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_TC
                            || GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_SC)
                        {
                            uriSource2 = new System.Uri("pack://application:,,,/Images/Product/WCR/422x181_TCh.bmp", System.UriKind.Absolute);
                        }
                        else
                        {
                            uriSource2 = new System.Uri("pack://application:,,,/Images/Product/WCR/422x181_en.bmp", System.UriKind.Absolute);
                        }

                        if (uriSource2 != null) PicAbout.Source = BitmapFrame.Create(uriSource2);
                        break;
                    case ProductType.PT_WCCLOUD:
                        break;
                    default:
                        break;
                }

            }
            catch (Exception e)
            {
                // Logged under the main-window log source with the exception message appended to a
                // constructor tag.
                GetSystem().WriteLog("WMmain", LOG_LEVEL.ERROR, "AboutProductWnd CONST" + e.Message);
            }
        }

        public MLG_MAINDLG Text
        {
            get
            {
                return m_Mlg;
            }
        }

        /// <summary>
        /// 取MLG字串
        /// </summary>
        /// <param name="sID"></param>
        /// <returns></returns>
        public String GetString(MLG_MAINDLG.strID sID)
        {
            // Looks the ID up in the MAINDLG.MLG string table. It returns an empty string when the
            // global system object is not available, so bindings never receive null.
            if (WSSystem.GetSystem() != null)
                return (WSSystem.GetSystem().GetUIString("MAINDLG.MLG", (int)sID));
            else
                return "";
        }

        #endregion

        #region private method
        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }
        #endregion

        #region private events
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Without the global system object nothing is filled in and the title is left as the
            // XAML default.
            if (GetSystem() != null)
            {
                try
                {
                    // Joins company, product name, version and kernel text with single spaces, for
                    // example "Co Product 7.0 K1".
                    laProduct.Text = GetSystem().GetProduct().CompanyName + " " + GetSystem().GetProduct().ProductName + " " + GetSystem().GetProduct().VersionText + " " + GetSystem().GetProduct().KernelText;
                    laCompany.Text = GetSystem().GetProduct().FullCompanyName;

                    // The website text doubles as the link target, so it must be a valid absolute
                    // URI or the Uri constructor throws and the rest of this block is skipped into
                    // the log.
                    Run rn = new Run(GetSystem().GetProduct().CompanyWeb);
                    Hyperlink hp = new Hyperlink(rn);
                    hp.NavigateUri = new Uri(GetSystem().GetProduct().CompanyWeb);
                    hp.RequestNavigate += new RequestNavigateEventHandler(hp_RequestNavigate);
                    laWebSite.Inlines.Add(hp);

                    //// 電腦資訊：
                    lbSystemInfo.Content = GetSystem().GetUIString("MAINFRAME.MLG", (int)WSBSystem.MAINFRAME.ID_COM_INFO);
                    // Concatenates the first part of the system information, the analytics
                    // friendly-ID text and the scanner information, separated by blank lines.
                    tbComputinfo.Text = GetSystem().GetSystemInfo().GetSystemInfoPart1() + "\n\n" + GetSystem().GetMatomoAnalytics().GetFrieldlyIDInfo();

                    tbComputinfo.Text += "\n\n" + GetSystem().GetScan().GetScannerInfo();

                }
                catch (Exception ex)
                {
                    GetSystem().WriteLog("WMain", LOG_LEVEL.ERROR, "Aboutproductwnd.Window_Loaded" + ex.Message);
                }
                // This sits outside the try block, so an exception while building the title is not
                // caught here.
                this.Title = WSSystem.GetSystem().GetUIString("MAINFRAME.MLG", (int)WSBSystem.MAINFRAME.ID_ABOUT_PRODUCT_NAME) +
                    " " +
                    GetSystem().GetProduct().FullProductName;// product name
            }
        }

        private void hp_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link with the shell's default handler instead of navigating inside the
            // window.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops WPF from attempting its own navigation.
            e.Handled = true;
        }

        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private string GetMailContent()
        {
            // The localized mail body text that precedes the collected system details.
            return GetString(MLG_MAINDLG.strID.ID_MAILINFO);
        }

        private void btnSendMail_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string toMailAddr = "support@vendor.example";


            List<string> mailToList;
            string sysInfo = String.Empty;
            // The subject is the product name, version and current local date-time, so each report
            // gets a distinct subject.
            string MailTitle = GetSystem().GetProduct().ProductName + " " +
                               GetSystem().GetProduct().VersionText + " " +
                               DateTime.Now.ToLocalTime().ToString();

            bool isSendByNotes = false;
            try
            {
                // If collecting system information fails, the warning is logged and the mail is
                // still built with an empty system-info section.
                sysInfo = GetSystem().GetSystemInfo().GetSystemInfo();
                isSendByNotes = GetSystem().GetCurrProject().GetProjectSetting().IsSendByNotes;
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog("WMain", LOG_LEVEL.WARNING, "btnSendMail_Click Exception: " + ex.Message);
            }

            // Built outside the try block, so failures in the analytics or scanner lookups are not
            // caught here.
            string addInfo = "\n\n" + GetSystem().GetMatomoAnalytics().GetFrieldlyIDInfo() + "\n\n" + GetSystem().GetScan().GetScannerInfo();

            mailToList = new List<string>();
            mailToList.Add(toMailAddr);

            // The body order is localized mail text, then full system information, then the
            // friendly-ID and scanner block.
            string rtn = WSBSystem.MailToUtility.SendMailToURI(mailToList,
                                                               null,
                                                               null,
                                                               MailTitle,
                                                               GetMailContent() + sysInfo + addInfo);

            // A non-empty return value is shown to the user. An empty or null result shows
            // nothing.
            if (String.IsNullOrEmpty(rtn) == false)
            {
                // Prefixes the returned text with entry 3 of the WSYSTEM.MLG table on its own
                // line.
                string strMsg = GetSystem().GetUIString("WSYSTEM.MLG", 3) + Environment.NewLine + rtn;
                GetSystem().ShowMessageBox(strMsg,
                                           MessageBoxButton.OK, null, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Each non-special key appends its Key name (for example "C" for the C key, "D1" for the 1
        /// key), so the buffer spells out typed letters.
        /// </summary>
        private void MainWnd_KeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key;
            switch (key)
            {
                case Key.F5:
                    // F5 clears the buffer. Enter does not clear it, so after a mismatch the user
                    // must press F5 before the sequence can match again.
                    m_strKeyin = "";
                    break;
                case Key.Enter:
                    // Opens the detail window modally and owned by this dialog, so it stays on top
                    // and blocks the About window until it closes.
                    if (m_strKeyin == "CARPE")
                    {
                        WCardDetailWnd vdlg = new WCardDetailWnd();
                        vdlg.Owner = this;
                        vdlg.ShowDialog();
                    }
                    break;
                default:
                    m_strKeyin += e.Key.ToString();
                    break;
            }
        }
        #endregion
    }
}
