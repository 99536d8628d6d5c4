/*
 * Stand-in for the web-analytics tracker client (Piwik.Tracker), an analytics service that is not
 * rebuilt: it sends nothing and answers every request as accepted (204 No Content).
 */
using System;
using System.Net;

namespace Piwik.Tracker
{
    public class TrackingResponse
    {
        public HttpStatusCode HttpStatusCode { get; set; }
    }

    public class PiwikTracker
    {
        public PiwikTracker(int idSite, string apiUrl, bool ignoreSslWarning)
        {
        }

        public TimeSpan RequestTimeout { get; set; }

        public void DisableCookieSupport() { }
        public void SetUrl(string url) { }
        public void SetUrlReferrer(string url) { }
        public void SetUserAgent(string userAgent) { }
        public void SetBrowserLanguage(string acceptLanguage) { }
        public void SetUserId(string userId) { }
        public void SetResolution(int width, int height) { }

        public TrackingResponse DoTrackPageView(string documentTitle = null)
        {
            return new TrackingResponse { HttpStatusCode = HttpStatusCode.NoContent };
        }

        public TrackingResponse DoTrackEvent(string category, string action, string name = null, string value = null)
        {
            return new TrackingResponse { HttpStatusCode = HttpStatusCode.NoContent };
        }

        public TrackingResponse DoPing()
        {
            return new TrackingResponse { HttpStatusCode = HttpStatusCode.NoContent };
        }
    }
}
