/*
 * Records usage analytics for the application: launches, menu operations, imports, exports, syncs,
 * card counts, ad views and error reports are handed to a tracker on one of two background
 * workers. Init must run first; it reads an opt-out flag from the current user's registry and,
 * unless tracking is off, builds the tracker with a per-machine ID and wires both workers. Each
 * public Track or Report method returns at once when tracking is off. Otherwise it packs its data
 * into an object array whose length and first element tell the worker's handler which tracker call
 * to make. A request that arrives while its worker is busy is dropped, not queued. Launch tracking
 * and the ad flag keep state in a settings file.
 */
using System;

using System.ComponentModel;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.IO;
using System.Globalization;

using WC8.Tracker;

namespace WSBSystem
{
    /// <summary>
    /// Each instance keeps its own opt-out flag, tracker and workers, so the instance that ran Init
    /// must be the one used for tracking.
    /// </summary>
    public class MatomoAnalytics
    {
        const string SERVER_URL = "http://matomo.sollano.net";
        const string APP_NAME = "WCRetail";
        const int SITE_ID = 6;

        const string SETTING_NAME = "MatomoAnalytics.setting";

        /// <summary>
        /// Created only by Init, and only when tracking is on, so it stays null whenever doNotTrack
        /// is true.
        /// </summary>
        private WCRetailTracker tracker;
        /// <summary>
        /// Carries single operations, ad views and error logs; one run at a time, so overlapping
        /// requests are lost.
        /// </summary>
        private BackgroundWorker sendWorker;
        /// <summary>
        /// Carries card-count events separately, so a count can go out while an operation send is
        /// in progress.
        /// </summary>
        private BackgroundWorker eventWorker;

        /// <summary>
        /// Set from the registry by ReadTrackKey; every public tracking method checks it before
        /// touching the workers.
        /// </summary>
        private bool doNotTrack = false;
        /// <summary>
        /// When true, failed tracker results are written to the system log on completion.
        /// </summary>
        private bool completeLog = false;

        public bool AdOver50CardsShown { get; private set; }
        
        /// <summary>
        /// Public operation list; TrackOP casts it to the tracker's operation type by underlying
        /// integer value, so each member's position decides which tracker operation is sent.
        /// </summary>
        public enum PWCR_OP
        {
            Launch,
            LaunchDaily,
            Manual,
            ImageView,
            Facebook,
            LinkedIn,
            SinaWeibo,
            Twitter,
            ShowMap,
            RoutePlan,
            SkypeCall,
            SkypeSMS,
            Recovery,
            ChangeCategory,
            AddCard,
            Print,
            SendMail,
            OpenWebSite,
            EditCard,
            FindDuplicate,
            FindTheSameName,
            AD,
            Search,
            AdvanceSearch,
            ScanInEditView
        }

        public enum PWCR_SYNC_OP
        {
            GoogleSync,
            SalesforceSync,
            LotusNotesSync,
            OutlookSync,
            ActSync
        }

        public enum PWCR_Import_OP
        {
            DBankImport,
            DropboxImport,
            SalesforceImport,
            OutlookImport,
            Office365Import,
            ActImport,
            LotusNotesImport,
            WcxfImport,
            WcfImport,
            CsvImport,
            VcardImport,
            JpegImport
        }

        public enum PWCR_Export_OP
        {
            DBankExport,
            DropboxExport,
            SalesforceExport,
            SaleforceLeadExport,
            OutlookExport,
            Office365Export,
            ActExport,
            LotusNotesExport,
            WcxfExport,
            ExcelExport,
            CsvExport,
            VcardExport,
            JpegExport,
            TxtExport
        }

        /// <summary>
        /// First element of an event-worker argument array; tells EventWorker_DoWork which count
        /// call to make.
        /// </summary>
        private enum CARD_COUNT_EVENT
        {
            Add,
            Import,
            Export
        }

        /// <summary>
        /// Cast by integer value to the tracker's card-source type in TrackAddCardCount, so member
        /// order matters.
        /// </summary>
        public enum PADD_CARD_SOURCE
        {
            Scan,
            ScanADF,
            ManualAdd,
            SameCompany,
            EmailSignature
        }

        /// <summary>
        /// Must run before any Track method. When tracking is off it returns before the workers
        /// exist, which is safe only because each Track method checks doNotTrack first.
        /// </summary>
        public void Init()
        {
            ReadTrackKey();

            if (doNotTrack)
                return;

            ReadCardNumberAdHistery();

            string fingerprint = this.GetFingerprint();
            // The version string is prefixed with "v" and the fingerprint identifies the machine
            // across runs.
            tracker = new WCRetailTracker(SERVER_URL, "v" + this.GetSystem().GetProduct().VersionLongValue, fingerprint, null, SITE_ID, APP_NAME);

            sendWorker = new BackgroundWorker();
            sendWorker.WorkerSupportsCancellation = false;
            sendWorker.DoWork += SendWorker_DoWork;
            sendWorker.RunWorkerCompleted += Worker_RunWorkerCompleted;

            eventWorker = new BackgroundWorker();
            eventWorker.WorkerSupportsCancellation = false;
            eventWorker.DoWork += EventWorker_DoWork;
            eventWorker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }        

        /// <summary>
        /// Generic so any operation enum fits; the worker handler tells the enums apart with type
        /// checks on the single boxed argument. The false return is ignored by callers.
        /// </summary>
        private bool TryDoWork<T>(T op) where T : Enum
        {
            if (!sendWorker.IsBusy)
            {
                object[] arguments = new object[] { op };
                sendWorker.RunWorkerAsync(arguments);
                return true;
            }

            return false;
        }        

        /// <summary>
        /// A four-element array marks an add event with a source name; EventWorker_DoWork reads the
        /// fourth element only when present.
        /// </summary>
        private bool TrySendAddCardCount(ADD_CARD_SOURCE source, int count, string sourceName)
        {
            if (!eventWorker.IsBusy)
            {
                object[] arguments = new object[] { CARD_COUNT_EVENT.Add, source, count, sourceName };
                eventWorker.RunWorkerAsync(arguments);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Three elements: event kind, source name as text, count.
        /// </summary>
        private bool TrySendIOCount(CARD_COUNT_EVENT op, string source, int count)
        {
            if (!eventWorker.IsBusy)
            {
                object[] arguments = new object[] { op, source, count };
                eventWorker.RunWorkerAsync(arguments);
                return true;
            }

            return false;
        }

        private bool TrySendAdView(string adLocation)
        {
            if (!sendWorker.IsBusy)
            {
                // Two elements select the ad-view branch in SendWorker_DoWork.
                object[] arguments = new object[] { WCR_OP.AD, adLocation };
                sendWorker.RunWorkerAsync(arguments);
                return true;
            }

            return false;
        }

        private bool TrySendError(string moduleName, string errorMessage, string title)
        {
            if (!sendWorker.IsBusy)
            {
                // Three strings select the error-log branch, since no other send path uses three
                // arguments.
                object[] arguments = new object[] { moduleName, errorMessage, title };
                sendWorker.RunWorkerAsync(arguments);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Dispatches on argument count: one means an operation enum, two an ad view, three an
        /// error log. The result is stored in e.Result for Worker_RunWorkerCompleted.
        /// </summary>
        private void SendWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            TrackerResult ret = new TrackerResult();

            if (!WSSystem.IsConnectedToInternet())
            {
                ret.ExcptionType = TrackerExcptionType.NO_INTERNET;
                ret.Message = "No internet";
                e.Result = ret;
            }
            else
            {
                object[] args = e.Argument as object[];
                // The enum type of the single argument picks which SendOperation overload runs.
                if (args != null && args.Length == 1)    //WCR_OP, WCR_ExportOP, WCR_ImportOP, WCR_SYNC_OP
                {
                    if (args[0] is WCR_OP)
                    {
                        WCR_OP op = (WCR_OP)args[0];

                        ret = tracker.SendOperation(op);

                        // A successful daily launch is followed by an instant launch, so a first
                        // launch of the day is counted both ways.
                        if (ret.ExcptionType == TrackerExcptionType.OK && op == WCR_OP.LAUNCH_DAILY)
                        {
                            ret = tracker.SendOperation(WCR_OP.LAUNCH_INSTANT);
                        }
                    }
                    else if (args[0] is WCR_Import_OP) { WCR_Import_OP op = (WCR_Import_OP)args[0]; ret = tracker.SendOperation(op); }
                    else if (args[0] is WCR_Export_OP) { WCR_Export_OP op = (WCR_Export_OP)args[0]; ret = tracker.SendOperation(op); }
                    else if (args[0] is WCR_SYNC_OP) { WCR_SYNC_OP op = (WCR_SYNC_OP)args[0]; ret = tracker.SendOperation(op); }
                }
                else if (args != null && args.Length == 2)    //WCR_OP, Message
                {
                    if (args[0] == null || args[1] == null)
                    {
                        ret.ExcptionType = TrackerExcptionType.OTHER_ERROR;
                        return;
                    }

                    // Any two-element array whose first item is not the AD operation leaves ret as
                    // the empty default result.
                    if (args[0] is WCR_OP && ((WCR_OP)args[0] == WCR_OP.AD))
                        ret = tracker.SendAdView((string)args[1]);
                }
                else if (args != null && args.Length == 3)   //moduleName, message, title
                {
                    string moduleName = args[0] as string;
                    string errorMessage = args[1] as string;
                    string title = args[2] as string;
                    if (moduleName != null && errorMessage != null && title != null)
                    {
                        ret = tracker.SendErrorLog(moduleName, errorMessage, title);
                    }
                    else
                    {
                        ret.ExcptionType = TrackerExcptionType.OTHER_ERROR;
                        return;
                    }
                }

                e.Result = ret;
            }
        }

        /// <summary>
        /// Accepts arrays of three or more elements starting with a CARD_COUNT_EVENT; anything else
        /// returns the default empty result.
        /// </summary>
        private void EventWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            TrackerResult ret = new TrackerResult();

            if (!WSSystem.IsConnectedToInternet())
            {
                ret.ExcptionType = TrackerExcptionType.NO_INTERNET;
                ret.Message = "No internet";
                e.Result = ret;
            }
            else
            {
                object[] args = e.Argument as object[];
                if (args?[0] is CARD_COUNT_EVENT && args.Length >= 3)    //CARD_COUNT_EVENT, source, count
                {
                    if (args[0] == null || args[1] == null || args[2] == null)
                    {
                        ret.ExcptionType = TrackerExcptionType.OTHER_ERROR;
                        return;
                    }

                    CARD_COUNT_EVENT op = (CARD_COUNT_EVENT)args[0];
                    switch (op)
                    {
                        case CARD_COUNT_EVENT.Add:
                            {
                                string CardSourceName = null;
                                // The source name is optional, so add events built with three
                                // elements still work.
                                if (args.Length >= 4)
                                    CardSourceName = args[3] as string;
                                ret = tracker.SendAddCardCountEvent((ADD_CARD_SOURCE)args[1], (int)args[2], CardSourceName);
                                break;
                            }
                        case CARD_COUNT_EVENT.Export:
                            // Import and export sources arrive as the enum member's name text,
                            // from ToString in the public methods.
                            ret = tracker.SendExportCardCountEvent((string)args[1], (int)args[2]);
                            break;
                        case CARD_COUNT_EVENT.Import:
                            ret = tracker.SendImportCardCountEvent((string)args[1], (int)args[2]);
                            break;
                    }
                }

                e.Result = ret;
            }
        }

        /// <summary>
        /// Shared by both workers; a null or non-TrackerResult result is ignored.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var result = e.Result as TrackerResult;
            if (result != null)
            {
                if (completeLog && result.ExcptionType != TrackerExcptionType.OK)
                    this.GetSystem().WriteLog("System", WSBUtility.LOG_LEVEL.INFO, "Matomo result is: " + result.ExcptionType.ToString());
            }
        }

        /// <summary>
        /// Launch operations go through DaliyUse to decide between a daily and an instant launch.
        /// AD is ignored here because ad views go through TrackViewAd with a location.
        /// </summary>
        public void TrackOP(PWCR_OP op)
        {
            if (doNotTrack)
                return;

            WCR_OP newOP = (WCR_OP)op;
            
            if (newOP == WCR_OP.LAUNCH_INSTANT || newOP == WCR_OP.LAUNCH_DAILY)
                DaliyUse();
            else if (newOP == WCR_OP.AD)
            { }
            else
                this.TryDoWork(newOP);
        }

        public void TrackSync(PWCR_SYNC_OP op)
        {
            if (doNotTrack)
                return;

            WCR_SYNC_OP newOP = (WCR_SYNC_OP)op;
            this.TryDoWork(newOP);
        }

        public void TrackImport(PWCR_Import_OP op)
        {
            if (doNotTrack)
                return;

            WCR_Import_OP newOP = (WCR_Import_OP)op;
            this.TryDoWork(newOP);
        }

        public void TrackExport(PWCR_Export_OP op)
        {
            if (doNotTrack)
                return;

            WCR_Export_OP newOP = (WCR_Export_OP)op;
            this.TryDoWork(newOP);
        }

        /// <summary>
        /// Zero or negative counts are not sent. The cast maps the public source to the tracker's
        /// source by integer value.
        /// </summary>
        public void TrackAddCardCount(PADD_CARD_SOURCE source, int count, string sourceName = null)
        {
            if (doNotTrack)
                return;

            ADD_CARD_SOURCE newOP = (ADD_CARD_SOURCE)source;
            if (count > 0)
                TrySendAddCardCount(newOP, count, sourceName);
        }

        /// <summary>
        /// The event carries the member name, e.g. CsvImport with count 12 sends "CsvImport" and
        /// 12.
        /// </summary>
        public void TrackImportCount(PWCR_Import_OP source, int count)
        {
            if (doNotTrack)
                return;

            if (count > 0)
                TrySendIOCount(CARD_COUNT_EVENT.Import, source.ToString(), count);
        }

        public void TrackExportCount(PWCR_Export_OP source, int count)
        {
            if (doNotTrack)
                return;

            if (count > 0)
                TrySendIOCount(CARD_COUNT_EVENT.Export, source.ToString(), count);

        }

        /// <summary>
        /// Empty module or message is skipped. The level is prefixed, e.g. WARNING and "disk full"
        /// give "WARNING/disk full". A null title becomes empty so the worker's null check passes.
        /// </summary>
        public void ReportError(string moduleName, WSBUtility.LOG_LEVEL logLevel, string errorMessage, string title = null)
        {
            if (doNotTrack)
                return;

            if (string.IsNullOrEmpty(moduleName) || string.IsNullOrEmpty(errorMessage))
                return;

            this.TrySendError(moduleName, logLevel.ToString() + "/" + errorMessage, string.IsNullOrEmpty(title) ? string.Empty : title);
        }        

        public void TrackViewAd(string adLocation)
        {
            if (doNotTrack)
                return;

            if (string.IsNullOrEmpty(adLocation))
                return;

            this.TrySendAdView(adLocation);
        }

        /// <summary>
        /// Persists the flag that ReadCardNumberAdHistery reads back in Init, so the flag survives
        /// restarts.
        /// </summary>
        public void SetCardNumberAdFlag()
        {
            string section = "CardNumberAd";
            string key = "Over50";

            this.SetSettingValue(SETTING_NAME, section, key, bool.TrueString);
            this.AdOver50CardsShown = true;
        }

        /// <summary>
        /// Compares the calendar day of the last recorded launch with now. With last use yesterday
        /// 23:00 and now today 08:00, valueDay is yesterday 00:00, the gap is 1 day 8 hours, and a
        /// daily launch is sent. With last use today 09:00 and now 15:00, the gap is 15 hours, Days
        /// is 0, and an instant launch is sent.
        /// </summary>
        private void DaliyUse()
        {
            try
            {
                // The section includes the product version, so each new version starts with no
                // stored time and sends a daily launch.
                string section = "WC_" + this.GetSystem().GetProduct().VersionLongValue + "_" + WCR_OP.LAUNCH_DAILY.ToString();
                string key = "LastUseTime";
                string value;

                this.GetSettingValue(SETTING_NAME, section, key, out value);
                if (string.IsNullOrEmpty(value))
                    this.TryDoWork(WCR_OP.LAUNCH_DAILY);
                else
                {
                    try
                    {
                        TimeSpan gap = new TimeSpan();
                        DateTime parseValue;
                        // If parsing fails, gap stays zero and an instant launch is sent. A stored
                        // time later than now gives negative Days, so nothing is sent.
                        if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out parseValue))
                        {
                            DateTime valueDay = new DateTime(parseValue.Year, parseValue.Month, parseValue.Day);
                            DateTime now = DateTime.Now;
                            gap = now - valueDay;
                        }
                        
                        if (gap.Days >= 1)
                            this.TryDoWork(WCR_OP.LAUNCH_DAILY);
                        else if (gap.Days == 0)
                            this.TryDoWork(WCR_OP.LAUNCH_INSTANT);
                    }
                    catch (Exception ex)
                    {
                        this.GetSystem().WriteLog("System", WSBUtility.LOG_LEVEL.WARNING, "GoogleAnalytics DaliyUse fail:" + ex.Message);
                    }
                }

                // The time is always rewritten in invariant culture, even if the send was dropped,
                // so the next parse reads the same format.
                value = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                this.SetSettingValue(SETTING_NAME, section, key, value);
            }
            catch (Exception ex)
            {
                this.GetSystem().WriteLog("System", WSBUtility.LOG_LEVEL.WARNING, "GoogleAnalytics DaliyUse fail: " + ex?.ToString());
            }
        }

        //According to WC-21/139, using registry settings and no dialog to ask user
        private void ReadTrackKey()
        {
            doNotTrack = false;

            string strRegPath = @"SOFTWARE\Sollano\WorldCard 8\ProjectList";
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(strRegPath))
                {
                    var doNotTrackValue = key?.GetValue("DoNotTrack", null);
                    if (doNotTrackValue != null)
                    {
                        bool.TryParse(doNotTrackValue.ToString(), out doNotTrack);
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Reads the value SetCardNumberAdFlag writes; a missing or unparsable value leaves the
        /// flag false.
        /// </summary>
        private void ReadCardNumberAdHistery()
        {
            this.AdOver50CardsShown = false;

            string section = "CardNumberAd";
            string key = "Over50";
            string value;

            this.GetSettingValue(SETTING_NAME, section, key, out value);
            if (!string.IsNullOrEmpty(value))
            {
                bool flag;
                if (bool.TryParse(value, out flag))
                    this.AdOver50CardsShown = flag;
            }
        }

        /// <summary>
        /// Tries the stored registry ID first, then a newly generated and stored GUID, and finally
        /// the hardware UUID. The same ID is reused on later runs once it is stored.
        /// </summary>
        private string GetFingerprint()
        {
            string uuid = this.ReadID();

            if (string.IsNullOrEmpty(uuid))
                uuid = this.SetNewID();

            if (string.IsNullOrEmpty(uuid))
                uuid = this.GetWindowsUUID();

            return uuid;
        }

        /// <summary>
        /// Opens the key for writing and creates it if missing. On any failure it returns empty so
        /// GetFingerprint falls back to the hardware UUID.
        /// </summary>
        string SetNewID()
        {
            Guid uuid = Guid.NewGuid();

            string strRegPath = @"SOFTWARE\Sollano\WorldCard 8\ProjectList";
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(strRegPath, true);
                if (key == null)
                    key = Registry.CurrentUser.CreateSubKey(strRegPath, RegistryKeyPermissionCheck.ReadWriteSubTree);

                using (key)
                    key.SetValue("Uuid", uuid.ToString());
                return uuid.ToString();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// When the key is missing, uuid is null and its ToString call throws; the catch turns that
        /// into an empty string.
        /// </summary>
        string ReadID()
        {
            string strRegPath = @"SOFTWARE\Sollano\WorldCard 8\ProjectList";
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(strRegPath))
                {
                    var uuid = key?.GetValue("Uuid", string.Empty);
                    return uuid.ToString();
                }
            }
            catch (Exception)
            { }

            return string.Empty;
        }

        /// <summary>
        /// Runs wmic through cmd and reads its output. The "UUID" header is removed, whitespace and
        /// line breaks are trimmed, and the rest is uppercased.
        /// </summary>
        private string GetWindowsUUID()
        {
            ProcessStartInfo start = new ProcessStartInfo("cmd", $"/c wmic csproduct get UUID");
            start.RedirectStandardOutput = true;
            start.UseShellExecute = false;
            start.CreateNoWindow = true;

            using (Process p = new Process())
            {
                p.StartInfo = start;
                p.Start();

                string uuid = p.StandardOutput.ReadToEnd().Replace("UUID", string.Empty).Trim().ToUpper();
                // The output is read to the end before waiting, so the child cannot block on a
                // full output pipe.
                p.WaitForExit();

                return uuid;
            }
        }

        /// <summary>
        /// Goes through GetFingerprint, so calling it on a machine with no stored ID creates and
        /// stores one.
        /// </summary>
        public string GetFrieldlyIDInfo()
        {
            return "[User ID]" + Environment.NewLine +
                GetFingerprint();
        }

        
        #region // UI String And Setting-File Access Methods

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        //* WSBsystem 在使用 WSSystem.cs 中的 GetSettingValue() 時容易因無法 访问已释放的对象而導致當機,故額外新增下列方法來直接使用 WCSetting.cs 中的方法以解決此問題
        private void GetSettingValue(string stFileName, string strSection, string strKey, out string strValue)
        {
            try
            {
                WSBUtility.WCSetting.GetValue(GetSystem().GetProduct().GetPath(WSBGlobal.ProductFolderID.WCPF_GLOBAL_SETTING) + stFileName, strSection, strKey, out strValue);
            }
            catch (Exception e)
            {
                this.GetSystem().WriteLog("WSBGlobal", WSBUtility.LOG_LEVEL.INFO, "GetSettingValue fail file=" + stFileName + "sec=" + strSection + "Key=" + strKey);
                strValue = "";
            }
        }

        /// <summary>
        /// Failures are logged and swallowed, so a lost write only means the next launch may be
        /// counted again as daily.
        /// </summary>
        private void SetSettingValue(string stFileName, string strSection, string strKey, string strValue)
        {
            try
            {
                WSBUtility.WCSetting.SetValue(GetSystem().GetProduct().GetPath(WSBGlobal.ProductFolderID.WCPF_GLOBAL_SETTING) + stFileName, strSection, strKey, strValue);
            }
            catch (Exception e)
            {
                this.GetSystem().WriteLog("WSBGlobal", WSBUtility.LOG_LEVEL.INFO, "SetSettingValue fail file=" + stFileName + "sec=" + strSection + "Key=" + strKey + "value=" + strValue);
            }
        }

        #endregion
    }
}
