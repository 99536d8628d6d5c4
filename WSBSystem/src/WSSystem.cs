using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using MiriVio;
using WCSQLDB;
using WSBGlobal;
using WSBScan;
using WSBUtility;

namespace WSBSystem
{
    /// <summary>
    /// The program's hub: it starts the product, log, strings, kernel and scanner, opens the
    /// project and its card database, and hands every part the shared objects and services.
    /// </summary>
    public class WSSystem
    {
        public enum OPENDB_RTN
        {
            OPENDB_OK,
            OPENDB_CANCEL,
            OPENDB_MISSING
        }

        private const string LOGNAME = "System";
        private const string PROJECT_FILE = "Default.wrp";
        private const long MIN_FREE_DISK_SPACE = 50L * 1024 * 1024;
        // SQLite's "file is not a database": what an encrypted file opened with a wrong or no key gives
        private const int SQLITE_NOTADB = 26;

        private static WSSystem m_System;

        private EnviObj m_EnviObj;
        private WSProduct m_Product;
        private WSMLangUIstr m_Mlang;
        private XGlobalStorage m_XGlobal;
        private WSKernel m_Kernel;
        private WSScan m_Scan;
        private DBLayer m_DB;
        private WCProject m_CurrProject;
        private WSEvent m_Event;
        private WSCommand m_Command;
        private WCGlobalObject m_GlobalObj;
        private SyncFuncSetting m_SyncSetting;
        private MatomoAnalytics m_Matomo;
        private OnlineUpdate m_OnlineUpdate;
        private WSSystemInfo m_SystemInfo;
        private readonly WSKernelSet[] m_KernelSet = new WSKernelSet[2];
        // the main window, kept untyped so that the hub loads where WPF is absent
        private object m_MainWnd;
        private ER_InitSys m_InitRtn = ER_InitSys.ER_IS_SUCESS;
        private ER_InitSys m_ScanInitRtn = ER_InitSys.ER_IS_SUCESS;
        private ulong m_nRecogID = 0;
        private bool m_bSearchStatus = false;

        public string m_strKeepProjectName;

        public string InputedPassword { get; set; }

        public bool IsWaitforCheckPW { get; set; }

        public ScanFuncType ScannerFuncType { get; set; }

        public EnviObj EnviObj
        {
            get { return m_EnviObj; }
        }

        #region singleton

        public static WSSystem GetSystem()
        {
            return m_System;
        }

        public static void SetSystem(ref WSSystem rSystem)
        {
            m_System = rSystem;
        }

        #endregion

        #region start-up and shut-down

        public void SetMainWnd(Window wMainWnd)
        {
            m_MainWnd = wMainWnd;
        }

        public Window GetMainWnd()
        {
            return m_MainWnd as Window;
        }

        /// <summary>
        /// Product, folders, log, UI strings and the kernel's global settings: what the splash
        /// window, the message boxes and the project need.
        /// </summary>
        public bool PreInitial()
        {
            m_EnviObj = new EnviObj();
            m_Product = new WSProduct(m_EnviObj);
            m_EnviObj.ProgramPath = m_Product.GetPath(ProductFolderID.WCPF_MAIN);
            m_EnviObj.LogPath = m_Product.GetPath(ProductFolderID.WCPF_LOG);
            m_EnviObj.LogLevel = SystemRegKey.GetLogLevel();
            bool bRtn = m_Product.Initial();
            WCSpecCategory.Label = GetDefaultLabel();

            try
            {
                m_Mlang = new WSMLangUIstr(m_Product.GetPath(ProductFolderID.WCPF_MSG), m_EnviObj);
                if (!m_Mlang.Initial())
                    m_Mlang = null;
            }
            catch (Exception ex)
            {
                m_Mlang = null;
                WriteLog(LOGNAME, LOG_LEVEL.ERROR, "PreInitial UI strings: " + ex.Message);
            }

            if (m_XGlobal == null)
            {
                m_XGlobal = new XGlobalStorage(m_EnviObj);
                XGlobalStorage.SetGlobalX(m_XGlobal);
            }
            if (m_DB == null)
                m_DB = new DBLayer();
            if (m_Event == null)
                m_Event = new WSEvent();
            if (m_Command == null)
                m_Command = new WSCommand();
            WriteLog(LOGNAME, LOG_LEVEL.INFO, "PreInitial " + (bRtn ? "done" : "failed"));
            return bRtn;
        }

        /// <summary>
        /// Starts everything else, reporting progress through the splash window's worker. A
        /// report with user state 1 asks the window for the database password; the worker then
        /// waits until IsWaitforCheckPW is cleared and reads InputedPassword.
        /// </summary>
        public ER_InitSys Initial(ref BackgroundWorker worker, IntPtr hParentWnd, Window owner)
        {
            if (m_Product == null && !PreInitial())
            {
                m_InitRtn = ER_InitSys.ER_IS_OBJECT_INFO_INITFAIL;
                return m_InitRtn;
            }
            if (m_GlobalObj == null)
                m_GlobalObj = new WCGlobalObject();
            string strActivePath = m_Product.GetPath(ProductFolderID.WCPF_ACTIVE_FILE_PATH);
            Directory.CreateDirectory(strActivePath);
            m_GlobalObj.GetActiveCtrol().Initial(strActivePath);
            worker.ReportProgress(10);

            m_XGlobal.ProductUICharSet = m_Product.UILanguage;
            m_XGlobal.IsAsia = m_Product.IsAsia;
            m_XGlobal.LogoMaxLength = m_Product.LogoMaxLength;
            InitialDisplayName();
            worker.ReportProgress(20);

            ER_InitSys erKernel = InitialKernel();
            if (erKernel != ER_InitSys.ER_IS_SUCESS)
            {
                m_InitRtn = erKernel;
                return m_InitRtn;
            }
            worker.ReportProgress(40);

            m_ScanInitRtn = InitialScanner(hParentWnd);
            worker.ReportProgress(60);

            m_InitRtn = OpenLastProject(worker, owner as InitWindow);
            worker.ReportProgress(80);

            if (m_CurrProject != null)
                CreateSyncSetting(true);
            GetMatomoAnalytics();
            GetOnlineUpdate();
            worker.ReportProgress(100);
            return m_InitRtn;
        }

        /// <summary>
        /// Names of the card fields, in the UI language, for the display card.
        /// </summary>
        private void InitialDisplayName()
        {
            WDisplayCard card = m_XGlobal.DisplayCard;
            card.Init();
            foreach (MLG_WSBCARDFIELD.strID id in Enum.GetValues(typeof(MLG_WSBCARDFIELD.strID)))
                card.AddField(id, GetUIString("WSBCARDFIELD.MLG", (int)id));
        }

        /// <summary>
        /// Opens the recognition engine. The engine's serial is a licence key that this program
        /// does not hold, so none is set: the engine stays unserialised and each recognition
        /// reports the engine's serial error.
        /// </summary>
        private ER_InitSys InitialKernel()
        {
            if (m_Kernel == null)
                m_Kernel = new WSKernel(m_EnviObj);
            WSKernel.ER_OPEN erOpen = m_Kernel.Open();
            switch (erOpen)
            {
                case WSKernel.ER_OPEN.ER_SUCESS:
                case WSKernel.ER_OPEN.ER_ARALDY_LOAD:
                    break;
                default:
                    WriteLog(LOGNAME, LOG_LEVEL.ERROR, "Kernel open error: " + erOpen);
                    return ER_InitSys.ER_IS_KERNEL_INIT_FAIL;
            }

            // The field names of each language need its regions set once.
            ushort[] aryCharSet = new ushort[0xFF];
            WSKernel.GetAllCharSet(aryCharSet);
            foreach (ushort uCharSet in aryCharSet)
            {
                if (WSKernel.CheckRowCharsetIDValidate(uCharSet) != WRECOG_CharSet.PP_NULL)
                {
                    m_Kernel.GetRegionByCharSetID(uCharSet, new ushort[0xFF], true);
                    m_Kernel.GetRegionByCharSetID(uCharSet, new ushort[0xFF], false);
                }
            }
            return ER_InitSys.ER_IS_SUCESS;
        }

        private ER_InitSys InitialScanner(IntPtr hParentWnd)
        {
            if (!m_Product.IsSupportScan)
                return ER_InitSys.ER_IS_SUCESS;
            try
            {
                if (GetScan().Initial(hParentWnd, true))
                    return ER_InitSys.ER_IS_SUCESS;
                switch (GetScan().GetLastError())
                {
                    case WSScan.WScanError.WSE_INIT_PRODUCT_NOT_SUPPORT:
                        return ER_InitSys.ER_IS_SCANPRODUCT_NOT_SUPPORT;
                    default:
                        return ER_InitSys.ER_IS_SCAN_INITFAIL;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LOGNAME, LOG_LEVEL.ERROR, "Scanner init error: " + ex.Message);
                return ER_InitSys.ER_IS_SCAN_INITFAIL;
            }
        }

        /// <summary>
        /// Opens the last project of the registry list, asking the splash window for the password
        /// when its database has one; the window's ExitProc says the user gave none. With no project
        /// recorded, it is a first start.
        /// </summary>
        private ER_InitSys OpenLastProject(BackgroundWorker worker, InitWindow initWnd)
        {
            string strFolder = GetLastPrjPath();
            if (string.IsNullOrEmpty(strFolder))
                return CreateDefaultProject();
            if (!IsProjectValidate(strFolder))
                return ER_InitSys.ER_IS_PROJECT_INIT_FAIL;

            string strPassword = null;
            while (true)
            {
                WSResult result = OpenProject(strFolder, strPassword);
                if (result.Success)
                    return ER_InitSys.ER_IS_SUCESS;
                if (result.RetCode != SQLITE_NOTADB)
                    return ER_InitSys.ER_IS_PROJECT_CANNT_OPEND;

                InputedPassword = null;
                IsWaitforCheckPW = true;
                worker.ReportProgress(70, 1);
                while (IsWaitforCheckPW && !(initWnd != null && initWnd.ExitProc))
                    Thread.Sleep(100);
                if (string.IsNullOrEmpty(InputedPassword))
                    return ER_InitSys.ER_IS_EXIT;
                strPassword = InputedPassword;
            }
        }

        /// <summary>
        /// A first start, with no project recorded: creates a project in the product's folder for a
        /// new project and records it as the last one first, so that a failure names its path.
        /// </summary>
        public ER_InitSys CreateDefaultProject()
        {
            string strFolder = m_Product.GetPath(ProductFolderID.WCPF_DEFAULT_NEW_WORK_PROJECT);
            // a user who never ran the program has no product key, and the project list is written only into it
            Registry.CurrentUser.CreateSubKey(WSProduct.GetProductRegisterRoot(false)).Close();
            SystemRegKey.WriteLastProjectR(strFolder);
            return CreateProject(strFolder, SystemRegKey.GetProjectNameByPath(strFolder), null, UI_TREEMODE.UTM_MLayerSCate);
        }

        public void LogSystemStatus()
        {
            WriteLog(LOGNAME, LOG_LEVEL.INFO, "Init result: " + m_InitRtn + ", scanner: " + m_ScanInitRtn);
            if (m_Product != null)
                WriteLog(LOGNAME, LOG_LEVEL.INFO, m_Product.ProductName + " " + m_Product.VersionText + " UI " + m_Product.UILanguage);
            if (m_CurrProject != null)
                WriteLog(LOGNAME, LOG_LEVEL.INFO, "Project: " + m_CurrProject.GetPath(WCProject.ProjectFolderID.WCP_MAIN_PATH));
        }

        public ER_InitSys GetInitRtn()
        {
            return m_InitRtn;
        }

        public ER_InitSys GetScanInitRtn()
        {
            return m_ScanInitRtn;
        }

        public void Uninitial()
        {
            CloseCurrProject();
            if (m_Scan != null)
                m_Scan.DisConntect();
            WriteLog(LOGNAME, LOG_LEVEL.INFO, "Uninitial");
        }

        #endregion

        #region projects

        /// <summary>
        /// A project folder holds the project file and the project's settings.
        /// </summary>
        public bool IsProjectValidate(string strFolder)
        {
            if (string.IsNullOrEmpty(strFolder))
                return false;
            strFolder = FolderPath(strFolder);
            return File.Exists(strFolder + PROJECT_FILE) && File.Exists(strFolder + "DBFile\\Setting\\project.setting");
        }

        private static string FolderPath(string strFolder)
        {
            if (strFolder[strFolder.Length - 1] != '\\')
                strFolder += "\\";
            return strFolder;
        }

        public string GetLastPrjPath()
        {
            ProjectReg reg = SystemRegKey.GetLastProjectR();
            return reg != null ? reg.Path : "";
        }

        /// <summary>
        /// Opens the project in the folder and its card database, closing the one open before; a
        /// missing database file (as after emptying it) is created empty. The project's sync
        /// settings are built again. A failure leaves no project open; RetCode SQLITE_NOTADB means
        /// a wrong or missing password.
        /// </summary>
        public WSResult OpenProject(string strFolder, string strPassword)
        {
            CloseCurrProject();
            strFolder = FolderPath(strFolder);
            SetProjectPath(strFolder);

            WCProject project = new WCProject(m_EnviObj);
            if (project.OpenProject(strFolder, SystemRegKey.GetProjectNameByPath(strFolder)) != WCProject.OpenProjErrorID.WCP_OPENED_SUCCESS)
                return new WSResult { Success = false, RetMsg = "Can't open project " + strFolder };

            Guid dbID;
            WSResult result = m_DB.OpenDB(DBFilePath(project), m_Product.GetSupportDBLabelList(), true, out dbID, strPassword);
            if (!result.Success)
            {
                WriteLog(LOGNAME, LOG_LEVEL.ERROR, "OpenDB error: " + result.RetMsg);
                project.CloseProject();
                return result;
            }
            project.DBID = dbID;
            project.IsReadOnly = m_DB.GetDB(dbID).bReadOnly;
            m_CurrProject = project;
            XGlobalStorage.GetGlobalX().ProjectUITreeMode = project.UITreeMode;
            CreateSyncSetting(true);
            return result;
        }

        /// <summary>
        /// Creates the project folders, settings and project file, then its database with the
        /// password, and opens it.
        /// </summary>
        public ER_InitSys CreateProject(string strPath, string strName, string strPassword, UI_TREEMODE uiMode)
        {
            CloseCurrProject();
            strPath = FolderPath(strPath);
            SetProjectPath(strPath);

            WCProject project = new WCProject(m_EnviObj);
            WRECOG_CharSet front = WSKernel.UICharsetToRegCharset(m_Product.UILanguage);
            if (project.NewProject(strPath, strName, front, WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO, uiMode) != WCProject.CreateProjErrorID.WCP_CREATED_SUCCESS)
                return ER_InitSys.ER_IS_PROJECT_CANOT_CREATED;
            try
            {
                File.WriteAllText(strPath + PROJECT_FILE, strName);
            }
            catch (Exception ex)
            {
                WriteLog(LOGNAME, LOG_LEVEL.ERROR, "Can't write project file: " + ex.Message);
                return ER_InitSys.ER_IS_PROJECT_CANOT_CREATED;
            }

            Guid dbID;
            WSResult result = m_DB.OpenDB(DBFilePath(project), m_Product.GetSupportDBLabelList(), true, out dbID, null);
            if (!result.Success)
            {
                WriteLog(LOGNAME, LOG_LEVEL.ERROR, "Create DB error: " + result.RetMsg);
                return ER_InitSys.ER_IS_PROJECT_CANOT_CREATED;
            }
            if (!string.IsNullOrEmpty(strPassword))
                m_DB.ChangePassword(dbID, strPassword);
            project.DBID = dbID;
            m_CurrProject = project;
            XGlobalStorage.GetGlobalX().ProjectUITreeMode = uiMode;
            return ER_InitSys.ER_IS_SUCESS;
        }

        /// <summary>
        /// The project's database file; SQLite opens the path as it is given, so it gets this
        /// system's own folder separator.
        /// </summary>
        private static string DBFilePath(WCProject project)
        {
            return project.GetPath(WCProject.ProjectFolderID.WCP_DATABASE_FILE).Replace('\\', Path.DirectorySeparatorChar);
        }

        private void SetProjectPath(string strFolder)
        {
            m_EnviObj.ProjectPath = strFolder;
            m_EnviObj.PicPath = "DBFile\\Data\\Pic\\";
            m_EnviObj.TempPath = strFolder + "DBFile\\temp\\";
        }

        /// <summary>
        /// The new-project dialog's call; the dialog itself tells the user of a failure.
        /// </summary>
        public ER_InitSys CreateNewProject(string strPath, string strName, string strPassword, UI_TREEMODE uiMode, Window owner)
        {
            return CreateProject(strPath, strName, strPassword, uiMode);
        }

        /// <summary>
        /// Opens the project in the folder, asking for the password when its database has one.
        /// </summary>
        public OPENDB_RTN OpenExistProject(string strFolder, Window owner, bool bShowPasswordDlg)
        {
            if (!IsProjectValidate(strFolder))
                return OPENDB_RTN.OPENDB_MISSING;

            string strPassword = null;
            bool bFirstTry = true;
            while (true)
            {
                WSResult result = OpenProject(strFolder, strPassword);
                if (result.Success)
                    return OPENDB_RTN.OPENDB_OK;
                if (result.RetCode != SQLITE_NOTADB || !bShowPasswordDlg)
                    return OPENDB_RTN.OPENDB_CANCEL;

                OpenDBPassword dlg = new OpenDBPassword(bFirstTry);
                dlg.Owner = owner;
                dlg.ShowDialog();
                if (string.IsNullOrEmpty(dlg.Password))
                    return OPENDB_RTN.OPENDB_CANCEL;
                strPassword = dlg.Password;
                bFirstTry = false;
            }
        }

        /// <summary>
        /// Opens the last project again, as at start-up.
        /// </summary>
        public ER_InitSys InitialProject(Window owner, bool bShowPasswordDlg)
        {
            string strFolder = GetLastPrjPath();
            if (string.IsNullOrEmpty(strFolder) || !IsProjectValidate(strFolder))
                m_InitRtn = ER_InitSys.ER_IS_PROJECT_INIT_FAIL;
            else if (OpenExistProject(strFolder, owner, bShowPasswordDlg) == OPENDB_RTN.OPENDB_OK)
                m_InitRtn = ER_InitSys.ER_IS_SUCESS;
            else
                m_InitRtn = ER_InitSys.ER_IS_PROJECT_CANNT_OPEND;
            return m_InitRtn;
        }

        public void CloseCurrProject()
        {
            if (m_CurrProject == null)
                return;
            if (m_SyncSetting != null)
            {
                m_SyncSetting.Uninitial();
                m_SyncSetting = null;
            }
            m_DB.CloseDB(m_CurrProject.DBID);
            m_CurrProject.CloseProject();
            m_CurrProject = null;
        }

        /// <summary>
        /// The import, export and sync settings of the open project, read from its files when bLoad.
        /// </summary>
        public void CreateSyncSetting(bool bLoad)
        {
            if (m_SyncSetting != null)
                m_SyncSetting.Uninitial();
            m_SyncSetting = new SyncFuncSetting(GetDefaultLabel(), m_CurrProject.UITreeMode);
            if (bLoad)
                m_SyncSetting.Initial();
        }

        #endregion

        #region accessors

        public DBLayer GetDB()
        {
            return m_DB;
        }

        public DBLayer GetDBWithoutLock()
        {
            return m_DB;
        }

        public WCProject GetCurrProject()
        {
            return m_CurrProject;
        }

        public WCGlobalObject GetGlobalObj()
        {
            return m_GlobalObj;
        }

        public WSEvent GetEvent()
        {
            return m_Event;
        }

        public WSCommand GetCommand()
        {
            return m_Command;
        }

        public WSProduct GetProduct()
        {
            return m_Product;
        }

        public WDisplayCard GetDisplayCard()
        {
            return XGlobalStorage.GetGlobalX().DisplayCard;
        }

        public WSScan GetScan()
        {
            if (m_Scan == null)
                m_Scan = new WSScan();
            return m_Scan;
        }

        public WSKernel GetKernel()
        {
            return m_Kernel;
        }

        /// <summary>
        /// The recognition languages of the engine, named in the UI language; the automatic
        /// choices of a language are among them only with bAuto.
        /// </summary>
        public WSKernelSet GetKernelSet(bool bAuto)
        {
            int nSet = bAuto ? 1 : 0;
            if (m_KernelSet[nSet] != null)
                return m_KernelSet[nSet];
            WSKernelSet set = new WSKernelSet();
            ushort[] aryCharSet = new ushort[0xFF];
            int nCount = WSKernel.GetAllCharSet(aryCharSet);
            for (int i = 0; i < nCount; i++)
            {
                WRECOG_CharSet charSet = WSKernel.CheckRowCharsetIDValidate(aryCharSet[i]);
                if (charSet == WRECOG_CharSet.PP_NULL || (!bAuto && charSet.ToString().EndsWith("_AUTO")))
                    continue;
                set.SetRegIDbyCharSetID(aryCharSet[i], GetUIString("WSBLANGUAGE.MLG", MLG_WSBLANGUAGE.GetIDByString(charSet.ToString())));
            }
            m_KernelSet[nSet] = set;
            return set;
        }

        public SyncFuncSetting GetSyncSetting()
        {
            return m_SyncSetting;
        }

        public MatomoAnalytics GetMatomoAnalytics()
        {
            if (m_Matomo == null)
            {
                m_Matomo = new MatomoAnalytics();
                m_Matomo.Init();
            }
            return m_Matomo;
        }

        public OnlineUpdate GetOnlineUpdate()
        {
            if (m_OnlineUpdate == null)
                m_OnlineUpdate = new OnlineUpdate();
            return m_OnlineUpdate;
        }

        public WSSystemInfo GetSystemInfo()
        {
            if (m_SystemInfo == null)
                m_SystemInfo = new WSSystemInfo();
            return m_SystemInfo;
        }

        public WCLabelID GetDefaultLabel()
        {
            return m_Product.GetDefaultLabel();
        }

        public bool IsSearchStatus
        {
            get { return m_bSearchStatus; }
        }

        /// <summary>A Google sync is running in the sync host; GetGlobalObj().IsGoogleSyncing is the main window's claim to start one.</summary>
        public bool IsGoogleSyncing { get; set; }

        public WCFieldID SortField
        {
            get { return XGlobalStorage.GetGlobalX().SortField; }
            set { XGlobalStorage.GetGlobalX().SortField = value; }
        }

        public ListSortDirection ListSortDirection { get; set; }

        #endregion

        #region services

        public void WriteLog(string strModule, LOG_LEVEL level, string strMsg)
        {
            WSLog.WriteLog(m_EnviObj, strModule, level, strMsg);
        }

        public string GetUIString(string strMsgFile, int nID)
        {
            if (m_Mlang == null || m_Product == null)
                return "";
            string strTemp = m_Mlang.GetUIString(strMsgFile, nID, (uint)m_Product.UILanguage);
            return string.IsNullOrEmpty(strTemp) ? strTemp : strTemp.Replace("\\r\\n", "\r\n");
        }

        public string GetUIString(string strMsgFile, uint nID)
        {
            return GetUIString(strMsgFile, (int)nID);
        }

        public string GetUIString(string strMsgFile, SPEC_UI_STRING_ID nID)
        {
            return GetUIString(strMsgFile, (int)nID);
        }

        public string GetUIString(string strMsgFile, MLG_WSBLANGUAGE.strID nID)
        {
            return GetUIString(strMsgFile, (int)nID);
        }

        /// <summary>
        /// String files are read by number; a string asked for by name is its name.
        /// </summary>
        public string GetUIString(string strMsgFile, string strKey)
        {
            return strKey;
        }

        public MessageBoxResult ShowMessageBox(string strText, MessageBoxButton button, Window owner, MessageBoxImage icon)
        {
            string strTitle = m_Product != null ? m_Product.ProductName : "";
            if (owner != null)
                return MessageBox.Show(owner, strText, strTitle, button, icon);
            return MessageBox.Show(strText, strTitle, button, icon);
        }

        /// <summary>
        /// A message whose OK button has the given text, with a Cancel button beside it.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string strText, string strTitle, string strButton, MessageBoxImage icon, bool bTopmost)
        {
            CustomMessageBox box = new CustomMessageBox(strTitle, strText, strButton, GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_MSG_CANCEL));
            box.Topmost = bTopmost;
            box.ShowDialog();
            return box.messageBoxResult;
        }

        public bool GoURL(string strUrl)
        {
            try
            {
                Process.Start(strUrl);
                return true;
            }
            catch (Exception ex)
            {
                WriteLog(LOGNAME, LOG_LEVEL.WARNING, "GoURL " + strUrl + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Opens a message to the cards' e-mail addresses in the mail program. Cards to attach
        /// are first written as vCards into a zip file (ANSI or Unicode as bAnsi says) in the
        /// project's temp folder, and the message opens with that file attached once it is ready.
        /// </summary>
        public bool SendMail(List<WSCard> rTo, List<WSCard> rCC, List<WSCard> rBCC, List<WSCard> rAttach, bool bAnsi)
        {
            if (rAttach == null || rAttach.Count == 0)
                return OpenMail(rTo, rCC, rBCC, null);
            CardToZIPFileDlg dlg = new CardToZIPFileDlg(rAttach, bAnsi);
            dlg.Finish = strZipFile => OpenMail(rTo, rCC, rBCC, new List<string> { strZipFile });
            dlg.ShowDialog();
            return true;
        }

        private bool OpenMail(List<WSCard> rTo, List<WSCard> rCC, List<WSCard> rBCC, List<string> vAttachFiles)
        {
            List<MailRecipient> vRecipients = GetMails(rTo, MailRecipient.MailRecipientType.RECIPIENT_TO);
            vRecipients.AddRange(GetMails(rCC, MailRecipient.MailRecipientType.RECIPIENT_CC));
            vRecipients.AddRange(GetMails(rBCC, MailRecipient.MailRecipientType.RECIPIENT_BCC));
            return new MapiInter(false, string.Empty, string.Empty, vAttachFiles, vRecipients, null).ShowDialog();
        }

        /// <summary>
        /// Each card's address is the one the mail boxes accepted it for and show: its chosen
        /// e-mail (MailSent), whichever e-mail field holds it.
        /// </summary>
        internal static List<MailRecipient> GetMails(List<WSCard> rCards, MailRecipient.MailRecipientType nType)
        {
            List<MailRecipient> rMails = new List<MailRecipient>();
            if (rCards == null)
                return rMails;
            foreach (WSCard card in rCards)
            {
                string strMail = card.MailSent;
                if (!string.IsNullOrEmpty(strMail))
                    rMails.Add(new MailRecipient(strMail, card.Tag, nType));
            }
            return rMails;
        }

        /// <summary>
        /// Searches every card field of the current label for the key and shows only the cards
        /// found; with bEnable false the search ends.
        /// </summary>
        public void QuickDBSearch(Guid dbID, string strKey, bool bEnable)
        {
            WSDataPackage collection = m_GlobalObj.CardCollection;
            m_DB.SuspendQuery(dbID, collection.GetQueryID());
            m_bSearchStatus = bEnable;
            collection.SetSearch(bEnable);
            if (bEnable)
            {
                collection.Clear();
                List<QueryCondiction> vQuery = new List<QueryCondiction>();
                for (int i = 0; i < GetDisplayCard().CountCate; i++)
                    vQuery.Add(m_DB.SetQueryCondiction(GetDisplayCard().Cate(i), strKey ?? "", Compare_Condiction.like));
                Guid queryID;
                m_DB.AdvanceSearch(dbID, vQuery, out queryID, Binding_Method.Binding_OR, new DBLayer.ReturnGetCard(ReturnQueryCard));
                collection.SetQueryID(queryID);
            }
            m_Event.NotifySearchDB(bEnable, Searchtype.ST_SIMP);
        }

        public void ReturnQueryCard(Guid commandID, ref WSCard aCard, SQLCommandState state, bool bUpdate)
        {
            m_Event.NotifyGetCard(this, commandID, aCard, state, bUpdate);
            if (m_MainWnd != null)
                FileQueryCard(commandID, aCard, state);
        }

        /// <summary>
        /// Files a card of the card collection's current query into the collection, which decides
        /// whether it belongs to the view, and tells the views (ADD_ACT with the query's state). It
        /// runs on the main window's thread, the one the views' lists belong to; the cards of a
        /// query that a newer one has replaced are dropped there.
        /// </summary>
        private void FileQueryCard(Guid commandID, WSCard aCard, SQLCommandState state)
        {
            GetMainWnd().Dispatcher.BeginInvoke(new Action(() =>
            {
                WSDataPackage collection = m_GlobalObj.CardCollection;
                if (commandID != collection.GetQueryID())
                    return;
                if (state == SQLCommandState.SQLSTATE_NONE)
                    collection.Add(aCard);
                m_Event.NotifyCardCollectionChange(this, aCard, CardCollectionArgActions.ADD_ACT, state);
            }));
        }

        /// <summary>
        /// Adds the card to the open project's database and tells the views; a card whose ID the
        /// database holds is replaced only with bReplaceExist.
        /// </summary>
        public bool AddCard(ref WSCard rCard, bool bDirectScan, bool bNeedSelect = false, bool bSwitchCategoryToDefault = true, bool bAddToTop = false, bool bReplaceExist = true)
        {
            if (m_CurrProject == null || rCard == null)
                return false;
            if (rCard.LabelID == WCLabelID.LABEL_ZERO)
                rCard.LabelID = GetDefaultLabel();
            if (bSwitchCategoryToDefault && rCard.Category.Count == 0)
                rCard.Category.AddCate(WCSpecCategory.ConvertID2String(m_Product.GetSpecUnFiledbyLabel(rCard.LabelID)), "");
            WSResult result = GetDB().AddCard(m_CurrProject.DBID, rCard, true, bReplaceExist, bReplaceExist);
            if (!result.Success)
            {
                WriteLog(LOGNAME, LOG_LEVEL.ERROR, "AddCard: " + result.RetMsg);
                return false;
            }
            m_Event.NotifyCardInserted(this, rCard, bDirectScan, bNeedSelect || bAddToTop);
            return true;
        }

        public bool ModifyCard(WSCard rCard, bool bUpdateTime = true, bool bNotify = true)
        {
            if (m_CurrProject == null || rCard == null)
                return false;
            WSResult result = GetDB().SetCard(m_CurrProject.DBID, rCard, bUpdateTime);
            if (!result.Success)
            {
                WriteLog(LOGNAME, LOG_LEVEL.ERROR, "ModifyCard: " + result.RetMsg);
                return false;
            }
            if (bNotify)
                m_Event.NotifyCardModify(this, rCard);
            return true;
        }

        /// <summary>
        /// Deletes the card: into the recycle bin with bToRecycleBin, else for good.
        /// </summary>
        public bool DeleteCard(WSCard rCard, bool bToRecycleBin, bool bNotify = true)
        {
            if (m_CurrProject == null || rCard == null)
                return false;
            WSResult result = GetDB().DeleteCard(m_CurrProject.DBID, rCard, bToRecycleBin);
            if (!result.Success)
            {
                WriteLog(LOGNAME, LOG_LEVEL.ERROR, "DeleteCard: " + result.RetMsg);
                return false;
            }
            if (bNotify)
                m_Event.NotifyCardDelete(this, rCard);
            return true;
        }

        public void ModifyFieldInCard(ref WSCard rCard, WCFieldID fid, string strValue)
        {
            rCard.SetFieldString(fid, strValue);
            ModifyCard(rCard);
        }

        public void ModifyFieldInCard(ref WSCard rCard, List<WSField> rFields)
        {
            foreach (WSField field in rFields)
            {
                WSField aField = field;
                rCard.SetField(ref aField);
            }
            ModifyCard(rCard);
        }

        /// <summary>
        /// Queues the images for recognition and returns the recognition's id. The queue's cards
        /// are recognised one after another on a worker; with bWait this card is recognised at
        /// once, after the recognition that is running. A card is added to the database when the
        /// parameter says so and announced with NotifyCardInserted, every result with
        /// NotifyCardRecoged.
        /// </summary>
        public ulong AutoRecogCardtoDB(XRecogParam param, bool bWait)
        {
            param.RecogID = ++m_nRecogID;
            m_GlobalObj.AddToRecoging(param);
            if (bWait)
            {
                lock (m_Kernel)
                    RecogCard(param);
                FinishRecog(param);
            }
            else if (m_GlobalObj.RecogingCount == 1)
                RecogNext();
            return param.RecogID;
        }

        /// <summary>
        /// Recognises the first card of the queue on a worker, and when it is done the next one.
        /// </summary>
        private void RecogNext()
        {
            XRecogParam param = m_GlobalObj.GetUnRecogParam();
            if (param == null)
                return;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => { lock (m_Kernel) RecogCard(param); };
            worker.RunWorkerCompleted += (sender, e) => { FinishRecog(param); RecogNext(); };
            worker.RunWorkerAsync();
        }

        private void RecogCard(XRecogParam param)
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            List<WCUserDefine> rUserDefine = m_CurrProject.GetProjectSetting().GetValidateUserDefine();
            WSKernel.ER_REG erReg = m_Kernel.AutoRecogCard(param.FrontFile, param.BackFile, param.FrontCharset, param.BackCharset, ref card, rUserDefine);
            if (erReg != WSKernel.ER_REG.ER_SUCESS)
            {
                WriteLog(LOGNAME, LOG_LEVEL.ERROR, "Recognition error: " + erReg);
                card.UpdateImage("", WSCard.CardImageType.CIT_FRONT);
                card.UpdateImage("", WSCard.CardImageType.CIT_BACK);
                param.RecogRtn = XRecogParam.RecogAddRtn.RAR_FAIL;
                return;
            }
            card.LabelID = param.LabelID;
            if (!string.IsNullOrEmpty(param.CateID))
                card.Category.AddCate(param.CateID, "");
            if (!string.IsNullOrEmpty(param.FrontFile))
                card.UpdateImage(param.FrontFile, WSCard.CardImageType.CIT_FRONT);
            if (!string.IsNullOrEmpty(param.BackFile))
                card.UpdateImage(param.BackFile, WSCard.CardImageType.CIT_BACK);
            param.Card = card;
            param.CardID = card.CardID;
            if (param.IsInsertToDB)
            {
                WSResult result = GetDB().AddCard(m_CurrProject.DBID, card, true);
                param.RecogRtn = result.Success ? XRecogParam.RecogAddRtn.RAR_SUCCESS : XRecogParam.RecogAddRtn.RAR_FAIL;
                if (!result.Success)
                    WriteLog(LOGNAME, LOG_LEVEL.ERROR, "Recognised card not added: " + result.RetMsg);
            }
            param.Success = param.RecogRtn != XRecogParam.RecogAddRtn.RAR_FAIL;
        }

        private void FinishRecog(XRecogParam param)
        {
            m_GlobalObj.FinishRecogParam(param);
            if (param.Success && param.AddCardSource.HasValue)
                GetMatomoAnalytics().TrackAddCardCount(param.AddCardSource.Value, 1, param.SourceName);
            if (param.Success && param.IsInsertToDB)
                m_Event.NotifyCardInserted(this, param.Card, param.RecogID, param.ScanSideLogo, param.IsDirectScan);
            m_Event.NotifyCardRecoged(this, param.Success ? param.Card : null, param.RecogID, param.ScanSideLogo, param.IsDirectScan);
            m_Event.NotifyAutoRecogCompleted(this);
        }

        /// <summary>
        /// Names the special categories of each label in the UI language.
        /// </summary>
        public void UpdateSpecCateName(ref List<DBLabel> rLabels)
        {
            foreach (DBLabel label in rLabels)
                foreach (WCSpecCategory spec in label)
                    spec.Name = GetDisplayCard().SpecCateName(spec.SpecCate);
        }

        public void SetLastCleanRecycleBinTime(DateTime time)
        {
            if (m_CurrProject != null)
                m_CurrProject.SetSettingValue("project.setting", "MainSetting", "LastCleanRecycleBinTime", time.ToString("s"));
        }

        /// <summary>
        /// Ends the duplicate view and drops its groups, so that the next duplicate search starts
        /// from none.
        /// </summary>
        public void CloseDuplicatedResult()
        {
            m_GlobalObj.IsCompareSearching = false;
            WSDataPackage collection = m_GlobalObj.CardCollection;
            collection.SetDuplicatedCompare(false);
            collection.GroupedCards.Clear();
            collection.DuplicatedCollection.Clear();
            collection.BrushCollection.Clear();
            m_Event.NotifyShowDuplicatedResult(false);
            m_Command.RunEnableCompareResult(false);
        }

        public bool IsShowPromotion()
        {
            return SystemRegKey.IsShowPromotion();
        }

        public void SetShowPromotion(bool bShow)
        {
            SystemRegKey.SetShowPromotion(bShow);
        }

        public static bool IsConnectedToInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// Whether the disk of the folder has room to go on working.
        /// </summary>
        public static bool CheckDiskFreeSpace(string strFolder)
        {
            try
            {
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(strFolder)));
                return drive.AvailableFreeSpace >= MIN_FREE_DISK_SPACE;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Checks the disk of the open project and tells the user when it is full.
        /// </summary>
        public bool CheckDiskFreeSpace(Window owner)
        {
            if (m_CurrProject == null)
                return true;
            if (CheckDiskFreeSpace(m_CurrProject.GetPath(WCProject.ProjectFolderID.WCP_MAIN_PATH)))
                return true;
            ShowMessageBox(GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.PP_NO_FREE_DISK), MessageBoxButton.OK, owner, MessageBoxImage.Asterisk);
            return false;
        }

        #endregion
    }
}
