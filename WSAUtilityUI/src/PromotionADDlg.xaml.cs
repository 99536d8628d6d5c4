/*
 * Shows a promotional web page in a modal window, but only after a server check allows it. The
 * constructor picks the page address, and RunDlg starts navigation and then fetches a status page.
 * The promotion counts as active only when the status body ends in '1'. If it is active, the
 * dialog opens modally when the user asked for it or when the current project holds at least 50
 * matching cards. Otherwise the window closes and FinishFun reports false. Closing the window
 * saves whether the promotion should appear again.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using WCSQLDB;
using MiriVio;
using WSBSystem;
using WSBUtility;

namespace WSAUtilityUI
{
    public partial class PromotionADDlg : Window
    {
        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        public MLG_WOPTIONDLG Text
        {
            get { return m_Mlg; }
        }

        public delegate void FinishDelegate(bool bSuccess);
        /// <summary>
        /// Callback that receives the server check result; the null-conditional calls skip it while
        /// it is unassigned.
        /// </summary>
        public FinishDelegate FinishFun = null;

        private readonly string m_strUrl;
        /// <summary>
        /// Written only by RunDlg and read by the navigation handler, so FinishFun there receives
        /// whatever RunDlg last stored.
        /// </summary>
        private bool m_WebSuccess = false;

        /// <summary>
        /// When true, a failed check on a user click also shows a message asking the user to check
        /// the internet connection.
        /// </summary>
        public bool bAlwaysOpen { get; set; } = false;

        private MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();

        public PromotionADDlg()
        {
            InitializeComponent();

            switch (GetSystem().GetProduct().UILanguage)
            {
                case WCUI_CharSet.CHINESE_TC:
                    m_strUrl = "http://mobile.vendor.example/cht/promo-ap/WCT/tw.asp";
                    break;

                case WCUI_CharSet.CHINESE_SC:
                    m_strUrl = "http://mobile.vendor.example/chs/promo-ap/WCT/cn.asp";
                    break;

                case WCUI_CharSet.JAPANESE:
                    m_strUrl = "http://mobile.vendor.example/jp/promo-ap/WCT/jp.asp";
                    break;

                default:
                    m_strUrl = "http://mobile.vendor.example/en/promo-ap/WCT/en.asp";
                    break;
            }
            m_strUrl = "http://free.promo.example/";

            WSSystem.GetSystem().WriteLog("PromotionAD", WSBUtility.LOG_LEVEL.DEBUG, "m_strUrl : " + m_strUrl);
        }

        private void webBrowser1_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        { }

        public void RunDlg(bool IsUseClick)
        {
            try
            {
                string strSite;
                // Navigation is requested before the status check, so it is issued even when the
                // check later fails.
                webBrowser1.Source = new Uri(m_strUrl);
                switch (GetSystem().GetProduct().UILanguage)
                {
                    case WCUI_CharSet.CHINESE_TC:
                        strSite = "http://edm.vendor.example/edm/2014wce_tch/index.asp?IsEnabled=";
                        break;

                    case WCUI_CharSet.CHINESE_SC:
                        strSite = "http://edm.vendor.example/edm/2014wce_sch/index.asp?IsEnabled=";
                        break;

                    default:
                        strSite = "http://edm.vendor.example/edm/2014wce_en/index.asp?IsEnabled=";
                        break;
                }

                // GetResponse blocks the calling thread until the server answers; error statuses
                // and network failures throw WebException, which the catch below turns into a
                // failed check.
                HttpWebRequest request = WebRequest.Create(strSite) as HttpWebRequest;
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Stream s = response.GetResponseStream();
                    StreamReader sread = new StreamReader(s);

                    string t = sread.ReadToEnd();
                    sread.Close();
                    s.Close();

                    // Only the final character counts: a body ending in '1' marks the promotion
                    // active and anything else inactive, while an empty body makes Last throw,
                    // which also lands in the catch.
                    if (t.Last().CompareTo('1') == 0)
                    {
                        m_WebSuccess = true;
                    }
                    else
                    {
                        m_WebSuccess = false;
                    }
                }
                else
                {
                    m_WebSuccess = false;
                }
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("PromotionAD", LOG_LEVEL.ERROR, "Failed to check AD server status: " + ex.Message);
                m_WebSuccess = false;
            }

            if (m_WebSuccess)
            {
                int iTotalCount = 0;
                if (!IsUseClick)
                {
                    // The card count is queried only for automatic runs; a user click leaves
                    // iTotalCount at 0 and relies on IsUseClick alone.
                    string additionSpecSql = WCSpecCategory.ToSpecString(WCSpecCate.SPCATE_LOCAL_ROOT);
                    GetSystem().GetDB().GetCardNumber(GetSystem().GetCurrProject().DBID, (int)WCLabelID.LABEL_LOCAL, additionSpecSql, ref iTotalCount);
                }

                // Example: an automatic run with 49 matching cards leaves the window hidden, 50
                // opens it, and a user click opens it at any count.
                if (iTotalCount >= 50 | IsUseClick)
                {
                    Visibility = Visibility.Visible;
                    WindowState = System.Windows.WindowState.Normal;
                    // ShowDialog blocks until the user closes the window, so the view is tracked
                    // only after it is dismissed.
                    ShowDialog();
                    if (IsUseClick)
                        GetSystem().GetMatomoAnalytics().TrackViewAd("Promotion Ad user clicked");
                    else
                        GetSystem().GetMatomoAnalytics().TrackViewAd("Promotion Ad > 50");
                }
            }
            else
            {
                // Both branches close the window; the message appears only when bAlwaysOpen is set
                // and the user asked for the promotion.
                if (bAlwaysOpen)
                {
                    Close();
                    if (IsUseClick)
                        GetSystem().ShowMessageBox(Text["ID_CHECK_INTERNET"], MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                }
                else
                {
                    Close();
                }

                FinishFun?.Invoke(m_WebSuccess);
            }
        }

        private void MainWnd_Closed(object sender, EventArgs e)
        {
            // Checked turns the promotion off for next time; unchecked and indeterminate (null)
            // both keep it on, because comparing null with true gives false.
            bool? isCheck = cbSeeNextTime.IsChecked;
            bool isReallyCheck = true;
            if (isCheck == isReallyCheck && isCheck != null)
            {
                GetSystem().SetShowPromotion(false);
            }
            else
            {
                GetSystem().SetShowPromotion(true);
            }
        }

        private void MainWnd_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// COM service-provider interface used to reach the browser object behind a hosted
        /// document.
        /// </summary>
        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOleServiceProvider
        {
            [PreserveSig]
            int QueryService([In] ref Guid guidService, [In] ref Guid riid,
                [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }

        /// <summary>
        /// Sets the Silent property of a WPF WebBrowser to suppress its dialogs; if the document
        /// does not expose the service, nothing changes.
        /// </summary>
        public static void SetSilent(System.Windows.Controls.WebBrowser browser, bool silent)
        {
            if (browser == null)
                throw new ArgumentNullException("browser");

            // get an IWebBrowser2 from the document
            IOleServiceProvider sp = browser.Document as IOleServiceProvider;
            if (sp != null)
            {
                Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

                object webBrowser;
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    // The browser object arrives only as IDispatch, so Silent is set through
                    // late-bound reflection rather than a typed call.
                    webBrowser.GetType().InvokeMember("Silent",
                        System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.PutDispProperty,
                        null,
                        webBrowser,
                        new object[] { silent });
                }
            }
        }

        private void WebBrowser1_OnNavigationCompleted(object sender, Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT.WebViewControlNavigationCompletedEventArgs e)
        {
            // Runs after every completed navigation, so FinishFun can be called more than once per
            // dialog with the current m_WebSuccess.
            FinishFun?.Invoke(m_WebSuccess);
        }
    }
}
