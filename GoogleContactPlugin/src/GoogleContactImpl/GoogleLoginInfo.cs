/*
 * Keeps the process-wide Google sign-in state for the contact plugin: an OAuth access and refresh
 * token pair, the signed-in account's email address, a GData RequestSettings, and a DriveRestApi
 * client. GetToken is the entry point. It first tries UpdateToken, which silently refreshes the
 * saved tokens through RefreshToken. If that fails and UI is allowed, it runs a browser sign-in
 * through OAuthWrapper. Both paths resolve the account email with GetEmailAddress, and GetToken
 * then saves the ID and tokens to the sync settings. All state lives in static fields, so every
 * caller shares one login.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;
using Google.Picasa;
using Newtonsoft.Json.Linq;
using WSBSystem;
using WSBUtility;

namespace GoogleContactPlugin.GoogleContactImpl
{
    public static class GoogleLoginInfo
    {
        private const string CLIENT_ID = "YOUR_CLIENT_ID.apps.googleusercontent.com";

        private const string CLIENT_SECRET = "YOUR_CLIENT_SECRET";

        /// <summary>
        /// Scopes are joined into one space-separated string, the form OAuth 2.0 expects for the
        /// scope parameter.
        /// </summary>
        private const string SCOPE =
            "https://www.google.com/m8/feeds " +
            "https://picasaweb.google.com/data/ " +
            "https://www.googleapis.com/auth/userinfo.email " +
            "https://www.googleapis.com/auth/drive ";

        private const string TOKEN_TYPE = "refresh";

        private const string authorizationEndpoint = "https://accounts.google.com/o/oauth2/v2/auth";
        private const string tokenRefreshEndpoint = "https://oauth2.googleapis.com/token";

        /// <summary>
        /// Holds the browser sign-in that is in progress; it is null when none is running, and
        /// StopListen or a finished GetToken clears it.
        /// </summary>
        private static OAuthWrapper oAuthDialog;
        private static RequestSettings mLoginInfo = null;
        /// <summary>
        /// Caches the account email; null or empty tells UpdateToken it must fetch it again.
        /// </summary>
        private static string mStrMailAddress = "";

        private static DriveRestApi mDriveRestApi = null;

        /// <summary>
        /// Falls back to the literal text whenever the system object is not available yet.
        /// </summary>
        public static string LoginString => WSSystem.GetSystem() != null ? WSSystem.GetSystem().GetUIString("WSYSTEM.MLG", 55) : "Login";

        public static DriveRestApi DriveRestApi => mDriveRestApi;

        public static RequestSettings LoginInfo
        {
            get
            {
                // Paging is switched on at every read, so settings assigned through the setter get
                // it too; the getter assumes a login has already set mLoginInfo.
                mLoginInfo.AutoPaging = true;
                return mLoginInfo;
            }
            set => mLoginInfo = value;
        }

        public static string StrMailAddress
        {
            get => mStrMailAddress;
            set => mStrMailAddress = value;
        }

        /// <summary>
        /// Stops the pending sign-in listener and drops it, which also makes a running GetToken
        /// return false once its await resumes.
        /// </summary>
        public static void StopListen()
        {
            if (oAuthDialog != null)
            {
                oAuthDialog.StopListen();
                oAuthDialog = null;
            }
        }

        /// <summary>
        /// Try to get token.
        /// If requested, the saved token is refreshed first; otherwise the browser sign-in is used.
        /// </summary>
        /// <param name="defaultUpdateToken"></param>
        /// <param name="showUi">if refresh token fails and show ui is false, the method returns false.</param>
        /// <returns></returns>
        public static async Task<bool> GetToken(bool defaultUpdateToken, bool showUi = true)
        {
            // The silent refresh is tried first when asked; the browser flow runs only after it
            // fails or when defaultUpdateToken is false.
            if (defaultUpdateToken && UpdateToken()) return true;
            if (!showUi)
            {
                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.ERROR, "showUi is false, not getting token.");
                return false;
            }

            // Any earlier sign-in is stopped so only one listener is active at a time.
            StopListen();
            oAuthDialog = new OAuthWrapper(CLIENT_ID, CLIENT_SECRET);
            await oAuthDialog.GetTokenAsync();
            // The field is re-checked because StopListen may have run during the await and set it
            // to null, which counts as a cancelled sign-in.
            if (oAuthDialog == null) return false;
            if (!oAuthDialog.Success)
            {
                return false;
            }

            string access_token = oAuthDialog.AccessToken;
            string refresh_token = oAuthDialog.RefreshToken;
            oAuthDialog = null;
            try
            {
                string productName = "WorldCard";
                mLoginInfo = new RequestSettings(productName, access_token);
                mLoginInfo.AutoPaging = true;
                if (mDriveRestApi == null) mDriveRestApi = new DriveRestApi(access_token, refresh_token, productName, productName);
                else mDriveRestApi.UpdateToken(access_token, refresh_token);
                // The cached address is cleared first, so a failed lookup leaves it null rather
                // than holding the previous account.
                mStrMailAddress = null;
                mStrMailAddress = GetEmailAddress(access_token);
                if (string.IsNullOrEmpty(mStrMailAddress))
                {
                    WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "mStrMailAddress = null");
                    return false;
                }
                // The ID is the part of the address before '@', so "ab@c" gives pos 2 and ID "ab";
                // an address without '@' is rejected.
                int pos = mStrMailAddress.IndexOf('@');
                if (pos == (-1))
                {
                    WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "mStrMailAddress index = -1");
                    return false;
                }
                string id = mStrMailAddress.Substring(0, pos);
                // The ID and both tokens are saved together so UpdateToken can reuse them next
                // time without showing UI.
                WSSystem.GetSystem().GetSyncSetting().GoogleSetting.ID = id;
                WSSystem.GetSystem().GetSyncSetting().GoogleSetting.AccessToken = access_token;
                WSSystem.GetSystem().GetSyncSetting().GoogleSetting.RefreshToken = refresh_token;
                WSSystem.GetSystem().GetSyncSetting().GoogleSetting.IsSupportGoogleDrive = true;
                WSSystem.GetSystem().GetSyncSetting().GoogleSetting.SaveToFile();

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // Any exception makes the method return false, but mLoginInfo and the Drive client
                // may already hold the new token.
                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.ERROR, "GetToken() exception: " + e);
            }

            return false;
        }

        /// <summary>
        /// Runs the OAuth 2.0 refresh_token grant against the token endpoint and saves only the new
        /// access token; the stored refresh token is kept. It returns true only when the response
        /// contains a non-empty access_token.
        /// </summary>
        private static bool RefreshToken()
        {
            string refreshToken = WSSystem.GetSystem().GetSyncSetting().GoogleSetting.RefreshToken;
            string url = tokenRefreshEndpoint;
            WebRequest req = WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            string postData = $"client_id={CLIENT_ID}" +
                              $"&client_secret={CLIENT_SECRET}" +
                              $"&refresh_token={refreshToken}" +
                              $"&grant_type=refresh_token";

            // The form body has to be written and the stream closed before GetResponse sends the
            // request.
            using (var writer = new StreamWriter(req.GetRequestStream()))
            {
                writer.Write(postData, 0, postData.Length);
                writer.Close();
            }

            // Make the request and get the response
            try
            {
                using (WebResponse resp = req.GetResponse())
                using (var reader = new StreamReader(resp.GetResponseStream()))
                {
                    string body = reader.ReadToEnd();
                    JObject json = JObject.Parse(body);
                    // A missing access_token field gives null here, so the method falls through
                    // and returns false.
                    var access_token = json["access_token"]?.ToString();
                    if (!string.IsNullOrEmpty(access_token))
                    {
                        WSSystem.GetSystem().GetSyncSetting().GoogleSetting.AccessToken = access_token;
                        WSSystem.GetSystem().GetSyncSetting().GoogleSetting.SaveToFile();
                        WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.TRACE, "RefreshToken() success.");
                        return true;
                    }
                }
            }
            catch(Exception e)
            {
                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.ERROR, $"RefreshToken() error: {e?.ToString()}");
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the login from saved settings without any UI. It needs the system, sync
        /// settings and GoogleSetting to exist, and both tokens to be non-blank. Otherwise, or on
        /// any exception, it returns false.
        /// </summary>
        public static bool UpdateToken()
        {
            try
            {
                if(WSSystem.GetSystem() != null && WSSystem.GetSystem().GetSyncSetting() != null 
                    && WSSystem.GetSystem().GetSyncSetting().GoogleSetting != null)
                {
                    GoogleSetting googleSetting = WSSystem.GetSystem().GetSyncSetting().GoogleSetting;
                    if (googleSetting.AccessToken != null && !string.IsNullOrWhiteSpace(googleSetting.AccessToken)
                        && googleSetting.RefreshToken != null && !string.IsNullOrWhiteSpace(googleSetting.RefreshToken))
                    {
                        // The saved access token may have expired, refresh it.
                        if (!RefreshToken()) return false;
                        string productName = "WorldCard";
                        // The Drive client is created once and only given new tokens after that,
                        // so existing references to DriveRestApi stay valid.
                        if (mDriveRestApi == null) mDriveRestApi = new DriveRestApi(googleSetting.AccessToken, googleSetting.RefreshToken, productName, productName);
                        else mDriveRestApi.UpdateToken(googleSetting.AccessToken, googleSetting.RefreshToken);
                        string id = WSSystem.GetSystem().GetSyncSetting().GoogleSetting.ID;
                        if (!string.IsNullOrEmpty(mStrMailAddress) && !string.IsNullOrEmpty(id) && mStrMailAddress.CompareTo(id + "@gmail.com") != 0)
                        {
                            mStrMailAddress = null;
                        }
                        if (string.IsNullOrEmpty(mStrMailAddress))
                        {
                            // The lookup uses the access token saved by RefreshToken just before.
                            mStrMailAddress = GetEmailAddress(googleSetting.AccessToken);
                            if (string.IsNullOrEmpty(mStrMailAddress))
                            {
                                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "mStrMailAddress = null");
                                return false;
                            }
                            int pos = mStrMailAddress.IndexOf('@');
                            if (pos == -1)
                            {
                                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "mStrMailAddress index = -1");
                                return false;
                            }
                            // The same split as in GetToken, but these values are not written to
                            // file here; only RefreshToken has saved.
                            string strId = mStrMailAddress.Substring(0, pos);
                            WSSystem.GetSystem().GetSyncSetting().GoogleSetting.ID = strId;
                            WSSystem.GetSystem().GetSyncSetting().GoogleSetting.AccessToken = googleSetting.AccessToken;
                            WSSystem.GetSystem().GetSyncSetting().GoogleSetting.RefreshToken = googleSetting.RefreshToken;
                            mLoginInfo = new RequestSettings(productName, googleSetting.AccessToken);
                        }
                        else
                        {
                            // When the cached address is still valid, only the request settings
                            // are rebuilt with the current access token.
                            mLoginInfo = new RequestSettings(productName, googleSetting.AccessToken);
                        }

                        WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.TRACE, "UpdateToken() success.");
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "UpdateToken Exception " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Asks the OAuth2 userinfo endpoint for the profile of the token's owner and returns its
        /// email field. It returns null when the response is empty, the field is absent, or the
        /// request or parsing throws.
        /// </summary>
        private static string GetEmailAddress(string aToken)
        {
            try
            {
                // The token is passed as a query parameter, not an Authorization header.
                WebRequest request = WebRequest.Create("https://www.googleapis.com/oauth2/v3/userinfo?alt=json&access_token=" + aToken);
                request.Credentials = CredentialCache.DefaultCredentials;
                string response;
                using (WebResponse resp = request.GetResponse())
                using (Stream s = resp.GetResponseStream())
                using (StreamReader reader = new StreamReader(s))
                {
                    Console.WriteLine(((HttpWebResponse)resp).StatusDescription);
                    response = reader.ReadToEnd();
                    Console.WriteLine(response);
                }
                // An empty body skips JSON parsing and reaches the null return.
                if (!string.IsNullOrEmpty(response))
                {
                    JObject json = JObject.Parse(response);
                    return json["email"]?.ToString();
                }
            }
            catch(Exception e)
            {
                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.ERROR, "GetEmailAddress() exception: " + e.Message);
            }

            return null;
        }
    }
}
