/*
 * Runs a WPF dialog that signs a user in through an OAuth authorization-code flow and keeps the
 * returned code. The constructor stores the client id and the sandbox choice. The Loaded handler
 * then builds the authorize URL with a random state value and points the embedded browser at it.
 * The Navigated handler watches for the redirect back to localhost. When that redirect ends with
 * the expected state, the code is copied into AccessToken, DialogResult is set to true and the
 * window closes.
 */
using System;
using System.Windows;
using System.Web;
using System.Collections.Specialized;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Security.AccessControl;
using System.Security.Cryptography;

namespace ForceWrapper
{
    /// <summary>
    /// The OAuthBrowser class is responsible for Salesforce OAuth authentication
    /// by displaying the login page and collecting the authorization code
    /// returned after login.
    /// </summary>
    public partial class OAuthBrowser : Window
    {
        // Auth URL, requires auth token after login to obtain access token
        const string _oAuthUrl = @"https://login.salesforce.com/services/oauth2/authorize?response_type=code" +
                                        @"&display=popup&prompt=consent";
        // Sand box URL
        const string _sandBoxUrl = @"https://test.salesforce.com/services/oauth2/authorize?response_type=code" +
                                    @"&display=popup&prompt=consent";
        // Refresh URL template
        const string _refreshUrl = "https://login.salesforce.com/services/oauth2/token" +
                                   "?grant_type=refresh_token&client_id=CLIENT_ID&refresh_token=REFRESH_TOKEN";
        // Redirect URL
        const string _redirectUrl = @"http://localhost";
        // state
        private readonly string _state = CreateState();
        private bool _useSandbox;

        /// <summary>
        /// Fills 32 bytes from the cryptographic generator and renders them as 64 lowercase hex
        /// characters, so bytes 0A 1B become "0a1b". Hex needs no URL escaping, so the encoded
        /// state matched in Navigated equals this raw value.
        /// </summary>
        private static string CreateState()
        {
            byte[] bytes = new byte[32];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }

        public string RedirectUrl { get { return _redirectUrl; } }
        /// <summary>
        /// OAuth key, set in constructor.
        /// </summary>
        public string ClientID { get; }
        /// <summary>
        /// The authorization code after successful authentication
        /// </summary>
        public string AccessToken { get; private set; }
        /// <summary>
        /// Constructor takes client id as an argument and opens browser.
        /// </summary>
        /// <param name="browserTitle">Title of the browser window.</param>
        /// <param name="clientId">Client Id, can be retrieved from Salesforce account management.</param>
        /// <param name="useSandbox">Whether to log in to the sandbox.</param>
        public OAuthBrowser(string browserTitle, string clientId, bool useSandbox = false)
        {
            InitializeComponent();
            Loaded += OAuthBrowser_Loaded;

            // Set browser emulation for WebBrowser control
            if (!WBEmulator.IsBrowserEmulationSet())
            {
                WBEmulator.SetBrowserEmulationVersion(); // this has to be called before the WebBrowser control is initialized
            }

            Title = browserTitle;
            ClientID = clientId;

            // Title and ClientID are assigned before this check, but a null or empty id throws out
            // of the constructor, so no usable window is returned.
            if (string.IsNullOrEmpty(clientId))
            {
                throw new ArgumentNullException("clientId");
            }
            _useSandbox = useSandbox;
        }

        private void OAuthBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            // https://stackoverflow.com/questions/43288697/how-to-use-cancelnavigation-in-navigating-event-of-wpf
            webBrowser.MessageHook += WebBrowser_MessageHook; 

            string URL;
            if (_useSandbox)
            {
                // Only the host differs between the two branches. client_id is inserted unescaped,
                // while redirect_uri and state are URL-encoded.
                URL = $"{_sandBoxUrl}&client_id={ClientID}&redirect_uri={HttpUtility.UrlEncode(_redirectUrl)}&state={HttpUtility.UrlEncode(_state)}";
            }
            else
            {
                URL = $"{_oAuthUrl}&client_id={ClientID}&redirect_uri={HttpUtility.UrlEncode(_redirectUrl)}&state={HttpUtility.UrlEncode(_state)}";
            }
            webBrowser.Navigate(URL);
        }

        private IntPtr WebBrowser_MessageHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Any message 130 reaching the browser's window closes this dialog. This path does not
            // set DialogResult itself, so AccessToken is only filled if Navigated captured it
            // first.
            if (msg == 130) 
            {
                Close();
                Logger.WriteLog("OAuthBrowser", LOG_LEVEL.LL_SUB_FUNC, $"WebBrowser_MessageHook get msg=130");
            } 
            return IntPtr.Zero;
        }

        private void WebBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            string preURL = _redirectUrl + @"/?";
            string postURL = @"&state=" + HttpUtility.UrlEncode(_state);
            string url = e.Uri.AbsoluteUri;
            if (url.StartsWith(preURL) && url.EndsWith(postURL))
            {
                NameValueCollection HashtableSearchStrings = HttpUtility.ParseQueryString(e.Uri.Query);
                AccessToken = HashtableSearchStrings["code"];
                // The dialog closes with DialogResult false when code is missing or empty, and
                // with DialogResult true otherwise.
                if (!string.IsNullOrEmpty(AccessToken))
                {
                    Logger.WriteLog("OAuthBrowser", LOG_LEVEL.LL_TRACE_LOG, "Succesfully get web access token.");
                } else
                {
                    Logger.WriteLog("OAuthBrowser", LOG_LEVEL.LL_SERIOUS_ERROR, $"Cannot find access token in return url!");
                    Logger.WriteLog("OAuthBrowser", LOG_LEVEL.LL_TRACE_LOG, url);
                }
                DialogResult = !string.IsNullOrEmpty(AccessToken);
                Close();
            }
        }

        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Logs every navigation, including the final redirect. Uri can be null here, hence the
            // null-conditional access.
            Logger.WriteLog("OAuthBrowser", LOG_LEVEL.LL_TRACE_LOG, "Navigating... " + e.Uri?.AbsoluteUri);
        }
    }
}
