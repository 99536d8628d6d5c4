using System;
using System.ComponentModel;
using System.Threading.Tasks;
using GoogleContactPlugin.GoogleContactImpl;
using MiriVio;
using WSBSystem;

namespace WSBSync
{
    /// <summary>
    /// The Google contacts sync: a window that syncs when it opens, or, made with background true,
    /// a sync that the main window starts on its timer and stops, with no window shown.
    /// </summary>
    public class SyncProcDlg : SyncWindow
    {
        private readonly bool m_bBackground;
        private bool m_bShowUI;

        public XBackgroundWorkerEX backgroundWorker1 { get { return m_Worker; } }

        public SyncProcDlg(bool background)
            : base(WSSystem.GetSystem().GetSyncSetting()?.GoogleSetting, PROGRESS_STATUS.SYNC_DEL, PROGRESS_STATUS.SYNC_DONE)
        {
            m_bBackground = background;
            m_bShowUI = !background;
            if (!background && Setting != null)
                AddAccountFields();
            if (!background)
                Loaded += async (s, e) => await StartSyncAsync();
        }

        /// <summary>
        /// Starts a background sync when the open project's setting asks for one; bShowUI lets
        /// sign-in show its page.
        /// </summary>
        public void StartSync(bool bShowUI)
        {
            if (m_Worker.IsBusy)
                return;
            Setting = WSSystem.GetSystem().GetSyncSetting()?.GoogleSetting;
            if (Setting == null || !Setting.IsBackGroundSync)
                return;
            m_bShowUI = bShowUI;
            var _ = StartSyncAsync();
        }

        public void StopSync()
        {
            if (!m_Worker.IsBusy)
                return;
            m_Worker.CancelAsync();
            m_Worker.Pause(false);
        }

        /// <summary>A new back end for each sync; signs in with the account's password when the setting keeps one.</summary>
        protected override async Task<SyncTarget> ConnectAsync()
        {
            WSSystem.GetSystem().IsGoogleSyncing = true;
            WSSystem.GetSystem().GetGlobalObj().IsGoogleSyncing = true;
            WSSystem.GetSystem().GetEvent().NotifyGoogleSyncStart(this);
            WSSystem.GetSystem().GetCommand().RunUpdateSyncinStatusbar(XBSyncStatus.XSS_SYNCING, "Syncing with Google…");
            GoogleContactImpl google = new GoogleContactImpl();
            bool bShowUI = m_bShowUI;
            bool bLogOn = !string.IsNullOrEmpty(Setting.ID) && !string.IsNullOrEmpty(Setting.Password)
                ? google.LogOn(Setting.ID, Setting.Password)
                : await Task.Run(() => google.LogOn(true, bShowUI));
            if (bLogOn)
            {
                Setting.SaveToFile();
                return new GoogleSyncTarget(google, m_Worker);
            }
            ShowStatus("Sign-in to Google failed.");
            EndSync("Sign-in to Google failed.");
            return null;
        }

        /// <summary>Ends the sync and shows its end in the main window's status bar: strError, or standby or off by the background setting.</summary>
        private void EndSync(string strError)
        {
            WSSystem.GetSystem().IsGoogleSyncing = false;
            WSSystem.GetSystem().GetGlobalObj().IsGoogleSyncing = false;
            WSSystem.GetSystem().GetEvent().NotifyGoogleSyncDone(this);
            if (strError != null)
                WSSystem.GetSystem().GetCommand().RunUpdateSyncinStatusbar(XBSyncStatus.XSS_ERROR, strError);
            else if (Setting.IsBackGroundSync)
                WSSystem.GetSystem().GetCommand().RunUpdateSyncinStatusbar(XBSyncStatus.XSS_STANDBY, "Google contacts sync in the background.");
            else
                WSSystem.GetSystem().GetCommand().RunUpdateSyncinStatusbar(XBSyncStatus.XSS_DISABLE, "Background sync is off.");
        }

        protected override void OnCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            EndSync(e.Error == null && (e.Result != null || m_Worker.CancellationPending) ? null : "The Google sync did not finish.");
            base.OnCompleted(sender, e);
        }
    }
}
