using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MiriVio;
using WSBSystem;
using WSBUtility;

namespace WSBSync
{
    /// <summary>
    /// A sync window: the service's sign-in fields, a line of status, a progress bar and the Sync and
    /// Close buttons. The sync itself runs in a SyncEngine on a pausable background worker; the main
    /// window reads m_ps and sets m_bWandExit to stop it when the user switches or the program closes.
    /// </summary>
    public abstract class SyncWindow : Window
    {
        public PROGRESS_STATUS m_ps;
        public bool m_bWandExit = false;
        protected readonly XBackgroundWorkerEX m_Worker = new XBackgroundWorkerEX() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        protected readonly StackPanel m_Fields = new StackPanel();
        private readonly TextBlock m_Status = new TextBlock() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 4) };
        private readonly ProgressBar m_Progress = new ProgressBar() { Height = 16 };
        private readonly Button m_BtnSync = new Button() { Content = "Sync", MinWidth = 80, Margin = new Thickness(0, 0, 8, 0) };
        private readonly PROGRESS_STATUS m_psRunning, m_psDone;

        protected AppSetting Setting { get; set; }

        /// <summary>What the Sync button runs: the sync, or, opened from PimSelWnd, a one-way import or an export of ExportCards.</summary>
        public SNSupportFunc Func { get; set; } = SNSupportFunc.SF_SYNC;
        public List<WSCard> ExportCards { get; set; }

        protected SyncWindow(AppSetting setting, PROGRESS_STATUS psRunning = PROGRESS_STATUS.PROGRESS_STATUS_CANCEL, PROGRESS_STATUS psDone = PROGRESS_STATUS.PROGRESS_STATUS_DONE)
        {
            Setting = setting;
            m_ps = m_psDone = psDone;
            m_psRunning = psRunning;
            Title = setting != null ? setting.FullName : "";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Button btnClose = new Button() { Content = "Close", MinWidth = 80 };
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            buttons.Children.Add(m_BtnSync);
            buttons.Children.Add(btnClose);
            StackPanel panel = new StackPanel() { Margin = new Thickness(12) };
            panel.Children.Add(m_Fields);
            panel.Children.Add(m_Status);
            panel.Children.Add(m_Progress);
            panel.Children.Add(buttons);
            Content = panel;

            m_BtnSync.Click += async (s, e) => await StartSyncAsync();
            btnClose.Click += (s, e) => Close();
            Closing += (s, e) =>
            {
                if (!m_Worker.IsBusy)
                    return;
                m_bWandExit = true;
                m_Worker.CancelAsync();
                e.Cancel = true;
            };
            m_Worker.DoWork += (s, e) =>
            {
                SyncEngine engine = (SyncEngine)e.Argument;
                bool bDone = Func == SNSupportFunc.SF_IMPORT ? engine.Import() : Func == SNSupportFunc.SF_EXPORT ? engine.Export(ExportCards) : engine.Run();
                e.Result = bDone ? engine : null;
            };
            m_Worker.ProgressChanged += (s, e) => m_Progress.Value = e.ProgressPercentage;
            m_Worker.RunWorkerCompleted += OnCompleted;
        }

        /// <summary>Signs in to the service; null, with the reason in the status line, when it can't.</summary>
        protected abstract Task<SyncTarget> ConnectAsync();

        protected virtual void Disconnect()
        {
        }

        protected void ShowStatus(string strText)
        {
            m_Status.Text = strText;
        }

        private TextBox m_ID, m_Token;
        private PasswordBox m_Password;
        private CheckBox m_KeepLogin;

        /// <summary>The sign-in fields of the options that the setting enables: ID, password, security token and keep login.</summary>
        protected void AddAccountFields()
        {
            if (Setting.IsEnableOpt(SNOpt.OP_ID))
                m_ID = AddField("Account", Setting.ID);
            if (Setting.IsEnableOpt(SNOpt.OP_PW))
            {
                m_Fields.Children.Add(new TextBlock() { Text = "Password" });
                m_Fields.Children.Add(m_Password = new PasswordBox() { Password = Setting.Password ?? "" });
            }
            if (Setting.IsEnableOpt(SNOpt.OP_SECTORKEN))
                m_Token = AddField("Security token", Setting.Sectorken);
            if (Setting.IsEnableOpt(SNOpt.OP_ISKEEPLOGIN))
                m_Fields.Children.Add(m_KeepLogin = new CheckBox() { Content = "Keep me signed in", IsChecked = Setting.IsKeepLogin, Margin = new Thickness(0, 4, 0, 0) });
        }

        protected TextBox AddField(string strLabel, string strValue)
        {
            TextBox box = new TextBox() { Text = strValue ?? "" };
            m_Fields.Children.Add(new TextBlock() { Text = strLabel });
            m_Fields.Children.Add(box);
            return box;
        }

        protected async Task<bool> StartSyncAsync()
        {
            if (m_Worker.IsBusy)
                return false;
            m_BtnSync.IsEnabled = false;
            if (m_ID != null)
                Setting.ID = m_ID.Text;
            if (m_Password != null)
                Setting.Password = m_Password.Password;
            if (m_Token != null)
                Setting.Sectorken = m_Token.Text;
            if (m_KeepLogin != null)
                Setting.IsKeepLogin = m_KeepLogin.IsChecked == true;
            SyncTarget target = null;
            try
            {
                target = await ConnectAsync();
            }
            catch (Exception e)
            {
                WSSystem.GetSystem().WriteLog("WSBSync", LOG_LEVEL.ERROR, GetType().Name + " sign-in: " + e.Message);
                ShowStatus(e.Message);
            }
            if (target == null)
            {
                m_BtnSync.IsEnabled = true;
                return false;
            }
            m_ps = m_psRunning;
            m_bWandExit = false;
            m_Progress.Value = 0;
            ShowStatus("Syncing…");
            m_Worker.RunWorkerAsync(new SyncEngine(Setting, target, m_Worker));
            return true;
        }

        protected virtual void OnCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_ps = m_psDone;
            Disconnect();
            m_BtnSync.IsEnabled = true;
            SyncEngine engine = e.Error == null ? e.Result as SyncEngine : null;
            if (e.Error != null)
                WSSystem.GetSystem().WriteLog("WSBSync", LOG_LEVEL.ERROR, GetType().Name + ": " + e.Error);
            ShowStatus(engine == null ? "The sync did not finish." : string.Format("Done: {0} cards and {1} contacts written, {2} deleted, {3} failed.",
                engine.CardsWritten, engine.ContactsWritten, engine.Deleted, engine.Failed));
            if (m_bWandExit)
                Close();
        }
    }
}
