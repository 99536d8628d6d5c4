/*
 * Stand-in for the usage-analytics tracker client (WC8.Tracker): an analytics service, which is not
 * rebuilt. It sends nothing and reports each call as done. The operation enums hold only the members
 * that the program names; the program casts its own operation enums onto them by position.
 */
namespace WC8.Tracker
{
    public enum TrackerExcptionType
    {
        OK,
        NO_INTERNET,
        OTHER_ERROR
    }

    public class TrackerResult
    {
        public TrackerExcptionType ExcptionType { get; set; }

        public string Message { get; set; }
    }

    public enum WCR_OP
    {
        LAUNCH_INSTANT = 0,
        LAUNCH_DAILY = 1,
        AD = 21
    }

    public enum WCR_SYNC_OP { }

    public enum WCR_Import_OP { }

    public enum WCR_Export_OP { }

    public enum ADD_CARD_SOURCE { }

    public class WCRetailTracker
    {
        public WCRetailTracker(string serverUrl, string version, string fingerprint, string userId, int siteId, string appName)
        {
        }

        private TrackerResult NotSent()
        {
            return new TrackerResult { ExcptionType = TrackerExcptionType.OK, Message = string.Empty };
        }

        public TrackerResult SendOperation(WCR_OP op) { return NotSent(); }

        public TrackerResult SendOperation(WCR_SYNC_OP op) { return NotSent(); }

        public TrackerResult SendOperation(WCR_Import_OP op) { return NotSent(); }

        public TrackerResult SendOperation(WCR_Export_OP op) { return NotSent(); }

        public TrackerResult SendAdView(string adLocation) { return NotSent(); }

        public TrackerResult SendErrorLog(string moduleName, string errorMessage, string title) { return NotSent(); }

        public TrackerResult SendAddCardCountEvent(ADD_CARD_SOURCE source, int count, string sourceName) { return NotSent(); }

        public TrackerResult SendImportCardCountEvent(string source, int count) { return NotSent(); }

        public TrackerResult SendExportCardCountEvent(string source, int count) { return NotSent(); }
    }
}
