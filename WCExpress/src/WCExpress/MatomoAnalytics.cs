/*
 * Sends usage operations and error reports to an analytics tracker on a background worker, unless
 * a per-user registry flag opts out. Init reads the opt-out flag, builds a visitor ID and version
 * string, creates the tracker and wires up the worker, so it must run before TrackOP or
 * ReportError. Both public senders pack their arguments into an object array, and the array's
 * length (one or three) tells the worker which tracker call to make. The visitor ID comes from a
 * stored registry GUID, then a newly written GUID, then the machine UUID, in that order.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Win32;
using WSBUtility;

namespace WCExpress
{
    internal class MatomoAnalytics
    {
        private const string SERVER_URL = "http://matomo.example";
        private const string APP_NAME = "WCRetail";
        private const int SITE_ID = 6;
        private const string SETTING_NAME = "MatomoAnalytics.setting";
        private MatomoTracker tracker;
        private BackgroundWorker sendWorker;
        /// <summary>
        /// Set only by ReadTrackKey in Init; when true, Init skips building the tracker and both
        /// public senders return at once.
        /// </summary>
        private bool doNotTrack;
        private bool completeLog;
        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        private static extern bool InternetGetConnectedState(int Description, int ReservedValue);

        public void Init()
        {
            //Determines whether user is opt out or not.
            ReadTrackKey();
            if (doNotTrack)
                return;

            string visitorId = GetFingerprint();
            // Joins major, minor and build with no separator, so version 1.2.3 becomes "v123".
            string version = "v" + Assembly.GetExecutingAssembly().GetName().Version.Major.ToString()
                                 + Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString()
                                 + Assembly.GetExecutingAssembly().GetName().Version.Build.ToString();
            tracker = new MatomoTracker(SERVER_URL,
                                                version,
                                                visitorId,
                                                null,
                                                SITE_ID,
                                                APP_NAME
                                                );
            // A single worker is shared by operations and error reports, so only one send can be
            // in flight at a time.
            sendWorker = new BackgroundWorker();
            sendWorker.WorkerSupportsCancellation = false;
            sendWorker.DoWork += new DoWorkEventHandler(SendWorker_DoWork);
            sendWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
        }

        private bool TryDoWork(Express_OP op)
        {
            bool result = false;
            // A request made while the worker is busy is dropped and false is returned; nothing is
            // queued.
            if (sendWorker.IsBusy == false)
            {
                // A one-element array tells SendWorker_DoWork this is an operation.
                object[] argument = { op };
                sendWorker.RunWorkerAsync(argument);
                result = true;
            }
            return result;
        }

        private bool TrySendError(string moduleName, string errorMessage, string title)
        {
            bool result = false;
            if (sendWorker.IsBusy == false)
            {
                // A three-element array tells SendWorker_DoWork this is an error log.
                object[] argument = { moduleName, errorMessage, title };
                sendWorker.RunWorkerAsync(argument);
                result = true;
            }
            return result;
        }

        private void SendWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            TrackerResult ret = new TrackerResult();
            // The connectivity check runs on the worker thread; when offline it returns an
            // OtherException result without calling the tracker.
            if (!IsConnectedToInternet())
            {
                ret.ExcptionType = TrackerExcptionType.OtherException;
                ret.Message = "No internet";
                e.Result = ret;
                return;
            }

            // The argument's array length picks the tracker call, matching the arrays built in
            // TryDoWork and TrySendError.
            if (e.Argument is object[] arrayArgments && arrayArgments.Length == 1)
            {
                if (arrayArgments[0] is Express_OP op)
                    ret = tracker.SendOperation(op);
            }
            else if (e.Argument is object[] array && array.Length == 3)
            {
                if (array[0] is string moduleName && array[1] is string errorMessage && array[2] is string title)
                    ret = tracker.SendErrorLog(moduleName, errorMessage, title);
                else
                {
                    ret.ExcptionType = TrackerExcptionType.ArgumentExcption;
                    return;
                }
            }

            e.Result = ret;
        }

        void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Only TrackerResult values are logged, and only failures, and only when completeLog
            // is set.
            if (e.Result is TrackerResult result)
            {
                if (completeLog && result.ExcptionType != TrackerExcptionType.Success)
                    DebugWriter.WriteLog("[Matomo] Matomo result is: " + result.ExcptionType.ToString());
            }
        }

        public void TrackOP(Express_OP op)
        {
            if (doNotTrack)
                return;

            TryDoWork(op);
        }

        public void ReportError(string moduleName, LOG_LEVEL logLevel, string errorMessage, string title = null)
        {
            if (doNotTrack)
                return;

            // A report with an empty module name or message is dropped silently.
            if (string.IsNullOrEmpty(moduleName) || string.IsNullOrEmpty(errorMessage))
                return;

            // The level is prefixed to the message, so an Error level with message "x" sends
            // "Error/x"; a null title is sent as an empty string.
            TrySendError(moduleName, logLevel.ToString() + "/" + errorMessage,
                         string.IsNullOrEmpty(title) ? string.Empty : title);
        }

        private void ReadTrackKey()
        {
            // Defaults to tracking. A missing key or value, or any registry exception, leaves the
            // flag false.
            doNotTrack = false;
            string keyPath = @"SOFTWARE\Sollano\WorldCard 8\ProjectList";
            string subKeyName = @"DoNotTrack";
            try
            {
                using (var regkey = Registry.CurrentUser.OpenSubKey(keyPath))
                {
                    var value = regkey?.GetValue(subKeyName);
                    if (value != null)
                        bool.TryParse(value.ToString(), out doNotTrack);
                }
            }
            catch (Exception)
            {

            }
        }

        private string GetFingerprint()
        {
            string uuid = ReadID();
            // ReadID returns null when the key is missing and an empty string when the value is
            // missing, so both cases fall through to creating a new ID.
            if (string.IsNullOrEmpty(uuid))
                uuid = SetNewID();
            if (string.IsNullOrEmpty(uuid))
                uuid = GetWindowsUUID();
            return uuid;
        }

        private string SetNewID()
        {
            Guid uuid = Guid.NewGuid();
            string keyPath = @"SOFTWARE\Sollano\WorldCard 8\ProjectList";
            try
            {
                // The key is opened writable and created if it is missing, so the stored "Uuid" is
                // found by ReadID on later runs and the ID stays the same.
                var regKey = Registry.CurrentUser.OpenSubKey(keyPath, true);
                if (regKey == null)
                    regKey = Registry.CurrentUser.CreateSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
                using (regKey)
                {
                    regKey.SetValue("Uuid", uuid.ToString());
                    return uuid.ToString();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            // An empty result makes GetFingerprint fall back to the machine UUID.
            return string.Empty;
        }

        private string ReadID()
        {
            string keyPath = @"SOFTWARE\Sollano\WorldCard 8\ProjectList";
            try
            {
                using (var regkey = Registry.CurrentUser.OpenSubKey(keyPath))
                {
                    return regkey?.GetValue("Uuid", string.Empty).ToString();
                }
            }
            catch (Exception)
            {

            }
            return string.Empty;
        }

        private string GetWindowsUUID()
        {
            ProcessStartInfo statInfo = new ProcessStartInfo("cmd", @"/c wmic csproduct get UUID");
            statInfo.RedirectStandardOutput = true;
            statInfo.UseShellExecute = false;
            statInfo.CreateNoWindow = true;
            using (Process cmd = new Process())
            {
                cmd.StartInfo = statInfo;
                cmd.Start();
                // Output is read to the end before WaitForExit so the redirected pipe is drained
                // first. The "UUID" header is stripped, and the value is trimmed and upper-cased.
                string uuid = cmd.StandardOutput.ReadToEnd().Replace(@"UUID", string.Empty).Trim().ToUpper();
                cmd.WaitForExit();
                return uuid;
            }
        }

        public string GetFrieldlyIDInfo()
        {
            // Calls GetFingerprint again, which writes a new registry ID if none exists yet.
            return "[User ID]" + Environment.NewLine + GetFingerprint();
        }

        private WMSystem.WSystem GetSystem()
        {
            return WMSystem.WSystem.GetSystem();
        }

        static bool IsConnectedToInternet()
        {
            return InternetGetConnectedState(0, 0);
        }
    }
}
