using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Windows;

namespace WCExpress
{
    internal class MatomoTracker
    {
        private string _userAgent;
        private string _userID;
        private string _title;
        private string _appName;
        private string _appLocale;
        private string _version;
        private int _width;
        private int _height;
        private int _dimentionIndex;
        private string _dimentionValue;
        /// <summary>
        /// Static, so a non-empty serverURL given to any constructor replaces the base URL for
        /// every instance.
        /// </summary>
        private static String PiwikBaseUrl = "http://matomo.example";
        private static int SiteId = 1;
        private static readonly int TIMEOUT_SECOUND = 30;
        private bool _ignoreSSLWarning;
        /// <summary>
        /// Holds the URL of the previous page view, which becomes the referrer of the next one. It
        /// is null before the first view.
        /// </summary>
        private static string referrerURL = null;
        /// <summary>
        /// Set to ArgumentExcption when any constructor check fails, and every public send method
        /// checks it before building a request.
        /// </summary>
        private TrackerExcptionType _excptionType;
        private string _excptionMessage;

        public MatomoTracker(string serverURL,
                             string version,
                             string userID,
                             string appLocale = null,
                             int siteID = 5,
                             string appName = "WCR",
                             int? customWidth = null,
                             int? customHeight = null,
                             bool ignoreSSLWarning = false)
        {
            _excptionType = TrackerExcptionType.Success;
            _excptionMessage = string.Empty;
            // The checks add up rather than stopping at the first failure. An empty app name and
            // an empty version both produce a combined message.
            if (string.IsNullOrEmpty(appName))
            {
                _excptionMessage = "App name must not be null or empty. ";
                _excptionType = TrackerExcptionType.ArgumentExcption;
            }
            if (string.IsNullOrEmpty(serverURL))
            {
                _excptionMessage += "Server URL must not be null or empty. ";
                _excptionType = TrackerExcptionType.ArgumentExcption;
            }
            if (string.IsNullOrEmpty(version))
            {
                _excptionMessage += "Version must not be null or empty. ";
                _excptionType = TrackerExcptionType.ArgumentExcption;
            }
            if (siteID <= 0)
            {
                _excptionMessage += "siteID must > 0.";
                _excptionType = TrackerExcptionType.ArgumentExcption;
            }

            // The base URL is replaced only when one was given, even if other arguments failed.
            if (!string.IsNullOrEmpty(serverURL))
                PiwikBaseUrl = serverURL;

            int majorVersion = Environment.OSVersion.Version.Major;
            int minorVersion = Environment.OSVersion.Version.Minor;
            // On Windows 6.1 running as 32-bit this gives "Mozilla/5.0 (Windows NT 6.1; x86)".
            string versionString = Environment.Is64BitOperatingSystem ? "; x64" : "; x86";
            //For Ex:Mozilla / 5.0(Windows NT 10.0; x64)
            _userAgent = "Mozilla/5.0 (Windows NT " + majorVersion.ToString() + "." + minorVersion.ToString() + versionString + ")";

            if (!string.IsNullOrEmpty(appLocale))
                _appLocale = appLocale;
            else
            {
                CultureInfo currentCultureInfo = CultureInfo.CurrentCulture;
                _appLocale = currentCultureInfo.Name;
            }

            // Without a custom size, the WPF primary screen size in device-independent units is
            // truncated to an int.
            _width = customWidth ?? (int)SystemParameters.PrimaryScreenWidth;
            _height = customHeight ?? (int)SystemParameters.PrimaryScreenHeight;
            _appName = appName;
            _version = version;
            _userID = userID;
            // Static like the base URL, so the latest constructed tracker decides the site id for
            // all.
            SiteId = siteID;
            _ignoreSSLWarning = ignoreSSLWarning;
        }

        private static readonly TrackerResult ArgumentExcptionResult = new TrackerResult
        {
            ExcptionType = TrackerExcptionType.ArgumentExcption,
            StatusCode = 0,
            Message = "Argument sourceLanguage is null or empty. "
        };

        public TrackerResult SendOperation(Express_OP recordType)
        {
            var trackingResponse = new TrackerResult();
            if (_excptionType != TrackerExcptionType.ArgumentExcption)
            {
                string url = "http://" + _appName + "/" + "Windows" + "/" + _version + "/" + "WCExpress" + "/" + recordType.ToString();
                trackingResponse = DoTrackPage(url, _title);
            }
            else
            {
                // Reports the constructor's collected argument errors with status 0, and no
                // request is sent.
                trackingResponse.StatusCode = 0;
                    trackingResponse.Message = _excptionMessage;
            }
            return trackingResponse;
        }

        public TrackerResult SendAdView(string moduleName)
        {
            var trackingResponse = new TrackerResult();
            if (_excptionType != TrackerExcptionType.ArgumentExcption)
            {
                if (string.IsNullOrEmpty(moduleName))
                {
                    trackingResponse.ExcptionType = TrackerExcptionType.ArgumentExcption;
                    trackingResponse.Message = "moduleName or excpetionMessage is empty.";
                    trackingResponse.StatusCode = 0;
                    return trackingResponse;
                }
                //http://APPNAME/os/version/Ad/module?pk_campaign=module
                string url = "http://" + _appName + @"/" + "Windows" + @"/" + _version + @"/" + "Ad" + "/" + moduleName + "?" + "pk_campaign" + "=" + moduleName;
                trackingResponse = DoTrackPage(url);
            }
            else
            {
                trackingResponse.StatusCode = 0;
                trackingResponse.Message = _excptionMessage;
            }
            return trackingResponse;
        }

        public TrackerResult SendErrorLog(string moduleName, string excpetionMessage, string title = null)
        {
            var trackingResponse = new TrackerResult();
            if (_excptionType != TrackerExcptionType.ArgumentExcption)
            {
                if (string.IsNullOrEmpty(moduleName) || string.IsNullOrEmpty(excpetionMessage))
                {
                    trackingResponse.ExcptionType = TrackerExcptionType.ArgumentExcption;
                    trackingResponse.Message = "moduleName or excpetionMessage is empty.";
                    trackingResponse.StatusCode = 0;
                    return trackingResponse;
                }
                // The module and the message are appended unencoded as two path segments of the
                // tracked URL.
                string url = "http://" + _appName + @"/" + "Windows" + @"/" + _version + @"/" + "Error" + "/" + moduleName + "/" + excpetionMessage;
                trackingResponse = DoTrackPage(url, title);
            }
            else
            {
                trackingResponse.StatusCode = 0;
                trackingResponse.Message = _excptionMessage;
            }
            return trackingResponse;
        }

        public TrackerResult CheckServerStatus()
        {
            var trackingResponse = new TrackerResult();
            if (_excptionType != TrackerExcptionType.ArgumentExcption)
            {
                try
                {
                    // Sends a ping with the shared site id and base URL. On success, the status
                    // code is the server's HTTP status, such as 200.
                    var piwikTracker = new Piwik.Tracker.PiwikTracker(SiteId, PiwikBaseUrl, _ignoreSSLWarning);
                    piwikTracker.DisableCookieSupport();
                    var response = piwikTracker.DoPing();
                    trackingResponse.ExcptionType = TrackerExcptionType.Success;
                    trackingResponse.StatusCode = (Int16)response.HttpStatusCode;
                    trackingResponse.Message = response.HttpStatusCode.ToString();
                }
                catch (WebException e)
                {
                    trackingResponse = HandleWebException(e);
                }
                catch (Exception e)
                {
                    trackingResponse.ExcptionType = TrackerExcptionType.OtherException;
                    trackingResponse.StatusCode = 0;
                    trackingResponse.Message = e.ToString();
                }
            }
            else
            {
                trackingResponse.StatusCode = 0;
                trackingResponse.Message = _excptionMessage;
            }
            return trackingResponse;
        }

        private TrackerResult DoTrackPage(string url, string title = null)
        {
            var trackingResponse = new TrackerResult();
            try
            {
                // A new tracker with cookies disabled is built for each call, so no visitor state
                // is carried between requests except the static referrer.
                var piwikTracker = new Piwik.Tracker.PiwikTracker(SiteId, PiwikBaseUrl, _ignoreSSLWarning);
                piwikTracker.DisableCookieSupport();
                piwikTracker.SetUrl(url);
                // The referrer must be set from the previous value before that value is
                // overwritten with this URL. Otherwise each view would refer to itself.
                piwikTracker.SetUrlReferrer(referrerURL);
                referrerURL = url;
                GenerateAdditionalProperties(piwikTracker);
                // A null title is passed through unchanged. SendOperation passes _title and
                // SendAdView passes none.
                var response = piwikTracker.DoTrackPageView(title);

                trackingResponse.ExcptionType = TrackerExcptionType.Success;
                trackingResponse.StatusCode = (Int16)response.HttpStatusCode;
                trackingResponse.Message = response.HttpStatusCode.ToString();
            }
            catch (WebException e)
            {
                trackingResponse = HandleWebException(e);
            }
            catch (Exception e)
            {
                trackingResponse.ExcptionType = TrackerExcptionType.OtherException;
                trackingResponse.StatusCode = 0;
                trackingResponse.Message = e.ToString();
            }
            return trackingResponse;
        }

        private TrackerResult SendEvent(string eventCategory, string eventAction, string eventName = "", string eventValue = "")
        {
            var trackingResponse = new TrackerResult();
            // Blank or whitespace-only category or action is rejected before any tracker is
            // created. Name and value default to empty strings.
            if (string.IsNullOrWhiteSpace(eventCategory) || string.IsNullOrWhiteSpace(eventAction))
            {
                trackingResponse.ExcptionType = TrackerExcptionType.ArgumentExcption;
                trackingResponse.StatusCode = 0;
                trackingResponse.Message = "eventCategory or eventAction is empty";
                return trackingResponse;
            }

            try
            {
                // Every event is attached to the same .../Event/CardCount URL, whatever its
                // category or action.
                var url = "http://" + _appName + @"/" + "Windows" + @"/" + _version + @"/" + "Event" + "/" + "CardCount";
                var piwikTracker = new Piwik.Tracker.PiwikTracker(SiteId, PiwikBaseUrl, _ignoreSSLWarning);
                piwikTracker.SetUrl(url);
                piwikTracker.DisableCookieSupport();
                GenerateAdditionalProperties(piwikTracker);
                var response = piwikTracker.DoTrackEvent(eventCategory, eventAction, eventName, eventValue);

                trackingResponse.ExcptionType = TrackerExcptionType.Success;
                trackingResponse.StatusCode = (Int16)response.HttpStatusCode;
                trackingResponse.Message = response.HttpStatusCode.ToString();
            }
            catch (WebException e)
            {
                trackingResponse = HandleWebException(e);
            }
            catch (Exception e)
            {
                trackingResponse.ExcptionType = TrackerExcptionType.OtherException;
                trackingResponse.StatusCode = 0;
                trackingResponse.Message = e.ToString();
            }
            return trackingResponse;
        }

        /// <summary>
        /// Applies only the values that are present, so an empty user id or a zero width or height
        /// leaves that property unset.
        /// </summary>
        private void GenerateAdditionalProperties(Piwik.Tracker.PiwikTracker piwikTracker)
        {
            if (!string.IsNullOrEmpty(_userAgent))
                piwikTracker.SetUserAgent(_userAgent);
            if (!string.IsNullOrEmpty(_appLocale))
                piwikTracker.SetBrowserLanguage(_appLocale);
            if (!string.IsNullOrEmpty(_userID))
                piwikTracker.SetUserId(_userID);
            if (_width > 0 && _height > 0)
                piwikTracker.SetResolution(_width, _height);

            // Each request gets the same 30-second timeout.
            piwikTracker.RequestTimeout = new TimeSpan(0, 0, TIMEOUT_SECOUND);
        }

        private TrackerResult HandleWebException(WebException ex)
        {
            var trackingResponse = new TrackerResult();
            var httpResponse = ex.Response as HttpWebResponse;
            // When the server answered, its HTTP status is reported, except that a certificate
            // trust failure is reported as SSLException while SSL warnings are not ignored.
            if (httpResponse != null)
            {
                if (ex.Status == WebExceptionStatus.TrustFailure && !_ignoreSSLWarning)
                {
                    trackingResponse.ExcptionType = TrackerExcptionType.SSLException;
                    trackingResponse.StatusCode = (Int16)httpResponse.StatusCode;
                    trackingResponse.Message = "Something wrong with the certificate, try set ignoreSSLWarning to true. ";
                }
                else
                {
                    trackingResponse.ExcptionType = TrackerExcptionType.WebException;
                    trackingResponse.StatusCode = (Int16)httpResponse.StatusCode;
                    trackingResponse.Message = httpResponse.StatusDescription;
                }
                // The response is closed here because it came with the exception, and nothing else
                // uses it.
                httpResponse.Close();
            }
            else
            {
                // With no HTTP response, a socket failure is checked first. Its SocketError value
                // becomes the status code, such as 10061 for a refused connection.
                var socketException = ex.InnerException as SocketException;
                if (socketException != null)
                {
                    trackingResponse.ExcptionType = TrackerExcptionType.SocketException;
                    trackingResponse.Message = socketException.Message;
                    trackingResponse.StatusCode = (Int16)socketException.SocketErrorCode;
                }
                else if (ex.Status == WebExceptionStatus.TrustFailure && !_ignoreSSLWarning)
                {
                    trackingResponse.ExcptionType = TrackerExcptionType.SSLException;
                    trackingResponse.StatusCode = 0;
                    trackingResponse.Message = "Something wrong with the certificate, try set ignoreSSLWarning to true. ";
                }
                else
                {
                    trackingResponse.ExcptionType = TrackerExcptionType.WebException;
                    trackingResponse.Message = ex.ToString();
                    trackingResponse.StatusCode = 0;
                }
            }
            return trackingResponse;
        }
    }
}
