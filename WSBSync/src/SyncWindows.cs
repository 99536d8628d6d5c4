using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using ForceWrapper;
using MiriVio;
using WSBSync;
using WSBSystem;

namespace WSBSyncAPP
{
    /// <summary>Sync with the desktop contact manager, through the connector of its installed SDK version.</summary>
    public class WAActSync : SyncWindow
    {
        private readonly TextBox m_DBFile, m_User;
        private readonly PasswordBox m_Password = new PasswordBox();
        private dynamic m_Imp;

        public XBackgroundWorkerEX backgroundWorker { get { return m_Worker; } }

        public WAActSync() : base(WSSystem.GetSystem().GetSyncSetting().ACTSetting)
        {
            m_DBFile = AddField("Database file", Setting.DBFilePath);
            m_User = AddField("User name", Setting.ID);
            m_Fields.Children.Add(new TextBlock() { Text = "Password" });
            m_Fields.Children.Add(m_Password);
            m_Password.Password = Setting.Password ?? "";
        }

        protected override Task<SyncTarget> ConnectAsync()
        {
            int nVersion;
            m_Imp = ImpSyncTarget.CreateActImp(out nVersion);
            if (m_Imp == null)
            {
                ShowStatus("The contact manager is not installed.");
                return Task.FromResult<SyncTarget>(null);
            }
            string strDB = m_DBFile.Text, strUser = m_User.Text, strPassword = m_Password.Password;
            if (string.IsNullOrEmpty(strDB))
                m_Imp.GetSignInInfo(out strUser, out strDB);
            ActCommmon.eStatusMsg status = (ActCommmon.eStatusMsg)m_Imp.SignIn(ref strDB, ref strUser, ref strPassword);
            if (status != ActCommmon.eStatusMsg.Success)
            {
                ShowStatus("Sign-in failed: " + status);
                return Task.FromResult<SyncTarget>(null);
            }
            Setting.DBFilePath = m_DBFile.Text = strDB;
            Setting.ID = m_User.Text = strUser;
            Setting.Password = Setting.IsKeepLogin ? strPassword : "";
            Setting.SaveToFile();
            return Task.FromResult<SyncTarget>(new ImpSyncTarget(m_Imp, Setting));
        }

        protected override void Disconnect()
        {
            m_Imp.SignOff();
        }
    }

    /// <summary>Sync with the mail client's contacts folder, through its connector WSAOutlookImp.</summary>
    public class WAOutlookSync : SyncWindow
    {
        public XBackgroundWorkerEX backgroundWorker1 { get { return m_Worker; } }

        public WAOutlookSync() : base(WSSystem.GetSystem().GetSyncSetting().OutlookSetting)
        {
        }

        protected override Task<SyncTarget> ConnectAsync()
        {
            WSAOutlookImp imp = new WSAOutlookImp();
            string strStore = Setting.OLStoreID ?? "", strEntry = Setting.OLEntryID ?? "", strName = Setting.OLFolderName ?? "";
            if (!imp.Init(ref strStore, ref strEntry, ref strName))
            {
                ShowStatus("The contacts folder of the mail client could not be opened.");
                return Task.FromResult<SyncTarget>(null);
            }
            Setting.OLStoreID = strStore;
            Setting.OLEntryID = strEntry;
            Setting.OLFolderName = strName;
            Setting.SaveToFile();
            return Task.FromResult<SyncTarget>(new ImpSyncTarget(imp, Setting));
        }
    }

    /// <summary>Sync with Lotus Notes: no connector for it ships with the program, so it finds none installed and says so.</summary>
    public class WALotusNoteSync : SyncWindow
    {
        public XBackgroundWorkerEX backgroundWorker { get { return m_Worker; } }

        public WALotusNoteSync() : base(WSSystem.GetSystem().GetSyncSetting().LotusNoteSetting)
        {
            ShowStatus("Lotus Notes is not installed.");
        }

        protected override Task<SyncTarget> ConnectAsync()
        {
            ShowStatus("Lotus Notes is not installed.");
            return Task.FromResult<SyncTarget>(null);
        }
    }

    /// <summary>Sync with the contacts of a Salesforce org, signed in through SalesforceManager with the account, password and security token.</summary>
    public class SalesforceSyncer : SyncWindow
    {
        private SalesforceManager m_Manager;

        public XBackgroundWorkerEX backgroundWorker { get { return m_Worker; } }

        /// <summary>The contacts, or with the leads' setting the leads, of the org.</summary>
        public SalesforceSyncer(AppSetting setting = null) : base(setting ?? WSSystem.GetSystem().GetSyncSetting().SaleForceSetting)
        {
            AddAccountFields();
        }

        protected override async Task<SyncTarget> ConnectAsync()
        {
            m_Manager = new SalesforceManager(null, Setting.SalesforceUseSandbox);
            LoginResponce result = await m_Manager.LoginAsync(Setting.ID ?? "", Setting.Password ?? "", Setting.Sectorken ?? "");
            if (result != LoginResponce.Success)
            {
                ShowStatus("Sign-in to Salesforce failed: " + result);
                return null;
            }
            if (!Setting.IsKeepLogin)
                Setting.Password = "";
            Setting.SaveToFile();
            return Setting.AppID == APPID.SaleForceLead ? new SalesforceLeadTarget(m_Manager, Setting) : new SalesforceSyncTarget(m_Manager, Setting);
        }

        protected override void Disconnect()
        {
            Setting.SaveToFile();
            m_Manager.Dispose();
        }
    }
}
