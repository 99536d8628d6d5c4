/*
 * Implements part of the main window of a card-scanning application: startup, product activation,
 * project start-up checks and the wiring of system events into the window. The constructor creates
 * the shared WSSystem, runs its pre-init and init dialog, and enforces activation before
 * InitializeComponent builds the UI. CheckProjectInit then turns the system's start-up result into
 * dialogs, project open/create calls and, on success, a visible client area with event handlers
 * attached once. Activation state lives in a settings file written by WriteActiveKey and read by
 * GetActiveKey, which the constructor, StartGetDeviceRegisterstatus and its background worker
 * share. The IsLockAutoScan flag on the global object is raised while initialization or a stopped
 * sync is in progress and lowered afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Practices.Prism.Commands;
using System.Resources;
using System.Reflection;
using WSBSync;
using WSBSyncAPP;
using System.Data;
using System.Xml.Serialization;
using WSBGlobal;
using MiriVio;
using WSBUtility;
using WSAEdit;
using WSABaseUI;
using WSAUtilityUI;
using WSACategory;
using WSBSystem;
using WSAImageView;
using WSAListView;
using WSAScanWzd;
using WSBScan;
using System.ComponentModel;
using Microsoft.Win32.SafeHandles;
using System.Security;
using System.Data.Common;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using MessageBox = System.Windows.MessageBox;

namespace WCSevenX
{
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Returns the drive's free bytes divided by 1024 raised to the integer value of sizeUnit,
        /// or -1.0 when driveInfo is null. For example, with a unit whose value is 2 and
        /// 5,368,709,120 free bytes, the divisor is 1,048,576 and the result is 5120.0. The long is
        /// divided by a double, so fractions are kept rather than truncated.
        /// </summary>
        public double AvailableFreeSpaceFormatted(DriveInfo driveInfo, MainWindow.DiskSizeUnit sizeUnit)
        {
            double result = -1.0;
            double num = 1.0;
            if (driveInfo != null)
            {
                long availableFreeSpace = driveInfo.AvailableFreeSpace;
                num = Math.Pow(1024.0, (int)sizeUnit);
                result = availableFreeSpace / num;
            }
            return result;
        }

        private void OnTreeViewMenuInitialized(object sender, EventArgs e)
        {
            // The cast throws InvalidCastException if this handler is attached to anything other
            // than a ContextMenu.
            System.Windows.Controls.ContextMenu contextMenu = (System.Windows.Controls.ContextMenu)sender;
        }

        /// <summary>
        /// Created in the constructor and registered through SetSystem; it must exist before any
        /// GetSystem() call in this class.
        /// </summary>
        public WSBSystem.WSSystem m_System;

        private PenPowerUpdate m_PenPowerUpdate = null;

        // 上层窗口的句柄
        private System.IntPtr m_hWnd = (System.IntPtr)0;

        private ScanSideLogo m_LastScanSide = ScanSideLogo.Side_Logo_Nothing;

        private string m_lastScanCard = null;

        private ScanSideLogo m_lastRecogSide = ScanSideLogo.Side_Logo_Back;

        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        private List<ulong> m_LastRecogIDs = new List<ulong>();

        private MLG_MAINFRAME m_Mlg = new MLG_MAINFRAME();

        private BackgroundWorker m_bkCheckRegist = null;

        private int m_nRegMsg = 0;

        private WSBSystem.ViewMode m_ViewMode = WSBSystem.ViewMode.VM_LIST;

        private WSBSystem.ViewMode m_preVM;

        private WSBSystem.ViewMode m_PrintViewMode = WSBSystem.ViewMode.VM_IMAGE;

        private bool m_bShowLastRight = true;

        private double m_fLastRightWidth = -1.0;

        private double m_fActionWidth = -1.0;

        private double m_fMainLeftWidth = -1.0;

        private double m_fEditLeftWidth = -1.0;

        /// <summary>
        /// Set after SetDefaultNotifyEvent has run in CheckProjectInit, so later successful project
        /// inits do not subscribe the same handlers a second time.
        /// </summary>
        private bool m_bEventRecive = false;

        /// <summary>
        /// This flag, IsCompareSearching and m_bNormalSearch together decide IsShowClearSearch in
        /// CheckShowClearSearchStatus.
        /// </summary>
        private bool m_bShowAdvSearch = false;

        private bool m_bNormalSearch = false;

        private string g_strLastCardFile = "";

        public event EventHandler OnVidPidGet = null;

        private DispatcherTimer m_TimerCheckScan = null;

        private DispatcherTimer m_TimerGoogleSync = null;

        private Microsoft.Practices.Prism.Commands.DelegateCommand doListMode;

        private Microsoft.Practices.Prism.Commands.DelegateCommand doImageMode;

        private Microsoft.Practices.Prism.Commands.DelegateCommand doScanWizardCommand;

        private Microsoft.Practices.Prism.Commands.DelegateCommand doCalibrateWizardCommand;

        private Microsoft.Practices.Prism.Commands.DelegateCommand doOptionCommand;

        private Microsoft.Practices.Prism.Commands.DelegateCommand doExportCommand;

        private Microsoft.Practices.Prism.Commands.DelegateCommand doImportCommand;

        private Microsoft.Practices.Prism.Commands.DelegateCommand doSyncCommand;

        private Microsoft.Practices.Prism.Commands.DelegateCommand doGoogleSyncCommand;

        private Microsoft.Practices.Prism.Commands.DelegateCommand doFindCommand;

        private System.Windows.Threading.DispatcherTimer m_TimerCanExit = null;

        private WSAScanWzd.WSSingleScanWZD m_ScanDlg;

        private WSAScanWzd.WSCalibrateWZD calibrateWZDlg;

        private WSBSync.SyncProcDlg m_GoogleSync;

        private MiriVio.APPID m_SyncType;

        private bool m_bStopGoogleSync = false;

        private const int iAvailableFreeSpaceNeed = 100;

        private const string LOGNAME = "MainWindow";

        private bool m_bOnLineScannerCnt = false;

        private string m_strOnLineScannerName = "";

        private bool Userchanging = false;

        private WaitExitDlg m_WaitDlg;

        private bool bIsScanInitial = false;

        private WSBSystem.CmdReciveEventArgs m_recCmd = null;

        public event MainWindow.EventHandlerCmdReciv OnDoCommandReciv = null;

        public event MainWindow.EventSyncStatusChange OnSyncStatusChange = null;

        private WSBScan.WSScan.SCAN_MSG ScanState;

        private bool IsStop = false;

        private SyncProcDlg GoogleaDlg;

        private bool m_bSendMailAll = false;

        private bool m_bFocusCate = false;

        private bool m_bFocusList = false;

        private bool m_bFocusImage = false;

        private WSBSyncAPP.SalesforceSyncer forceSyncer;

        private WSBSyncAPP.WALotusNoteSync LotusNoteadlg;

        private WSBSyncAPP.WAActSync Actadlg;

        private WSBSyncAPP.WAOutlookSync Outlookadlg;
        private bool IsUseClick = false;

        /// <summary>
        /// Construction has three stages, each with its own error handling. The first creates and
        /// registers the system, runs the pre-init and init dialog, and enforces activation. The
        /// second builds the XAML tree and option menu captions. The third sets the title and edit
        /// flags. An exception in the first stage is only logged, so the window still gets built.
        /// </summary>
        public MainWindow()
        {
            try
            {
                m_PenPowerUpdate = new PenPowerUpdate();
                m_System = new WSBSystem.WSSystem();
                // Registering the system and main window comes first, because every later
                // GetSystem() call and the dialogs below depend on it.
                WSBSystem.WSSystem.SetSystem(ref m_System);
                m_System.SetMainWnd(this);
                // A failed pre-init only shows a message; construction continues.
                if (!m_System.PreInitial())
                    m_System.ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_STATRUP_FAIL), MessageBoxButton.OK, this, MessageBoxImage.Asterisk);

                WSBSystem.InitWindow initWindow = new WSBSystem.InitWindow(IntPtr.Zero);
                if (initWindow.ShowDialog() == false)
                {
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.ERROR, "Init window error.");
                }
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWindow AFTER initdlg finish");

                // Activation is enforced only when the product reports IsNeedActive; otherwise
                // this block is skipped entirely.
                if (GetSystem() != null && GetSystem().GetProduct() != null && GetSystem().GetProduct().IsNeedActive)
                {
                    string strActiveFolder = GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_ACTIVE_FILE_PATH);
                    if (!Directory.Exists(strActiveFolder))
                        Directory.CreateDirectory(strActiveFolder);

                    // IsDelete is set to "True" by the background unregister check; showing the
                    // message here tells the user on the next start, before the register file
                    // check below fails.
                    string strIsDelete = GetActiveKey("ActiveReCheck", "IsDelete");
                    if (strIsDelete == "True")
                    {
                        GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_ALREADY_UNREGISTER), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                    }

                    string strRegisterFile = GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_ACTIVE_FILE);
                    bool bActived = false;
                    if (File.Exists(strRegisterFile))
                    {
                        // A return value of 1 is the only result treated as activated; any other
                        // value leaves bActived false and opens the registration dialog.
                        if (RegActive.DoCheckLocalRegisterFileOK(strRegisterFile) == 1)
                        {
                            GetSystem().GetGlobalObj().GetActiveCtrol().IsActived = true;
                            bActived = true;
                            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Actived");
                        }
                        else
                        {
                            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Unactived");
                        }
                    }

                    if (!bActived)
                    {
                        RegData regData = new RegData();
                        RegStartWnd regStartWnd = new RegStartWnd(regData);
                        regStartWnd.ShowDialog();
                        // On RAR_FAIL, or an offline dialog that does not pass, Close() is called
                        // and the constructor returns at once, so InitializeComponent and the rest
                        // of the constructor do not run. A result that matches no case falls
                        // through with no action.
                        switch (regStartWnd.GetResult())
                        {
                            case RegActiveResult.RAR_FAIL:
                                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Active Failed");
                                Close();
                                return;
                            case RegActiveResult.RAR_PASS:
                                // Clearing IsDelete stops the already-unregistered message from
                                // showing again. CheckTime is stored as "yyyy-MM-dd HH:mm:ss", the
                                // format StartGetDeviceRegisterstatus parses to decide whether a
                                // recheck is due.
                                WriteActiveKey("ActiveReCheck", "IsDelete", "");
                                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Active Pass");
                                WriteActiveKey("ActiveReCheck", "CheckTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                break;
                            case RegActiveResult.RAR_OFFLINE:
                                RegOffLineWnd regOffLineWnd = new RegOffLineWnd(regStartWnd.GetRegData());
                                regOffLineWnd.ShowDialog();
                                if (!regOffLineWnd.IsPass())
                                {
                                    Close();
                                    return;
                                }
                                WriteActiveKey("ActiveReCheck", "IsDelete", "");
                                WriteActiveKey("ActiveReCheck", "CheckTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.ERROR, "MainWindow() ctor error: " + ex);
            }

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWindow AFTER active check");
            try
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWindow before InitializeComponent");
                // Set before InitializeComponent, so the value is already in place when the XAML
                // elements are created and connected.
                IsShowActionPanel = true;
                InitializeComponent();
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWindow after InitializeComponent");
                // Each option object is created only to read its OptionCaption for the menu
                // header; the log line after each one shows which step was reached if a
                // constructor throws.
                miGeneral.Header = ((WSBSystem.WSOption)new WSAUtilityUI.WGeneralOption()).OptionCaption;
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWindow after WGeneralOption");
                miRecog.Header = ((WSBSystem.WSOption)new WSAUtilityUI.WSRecogOption()).OptionCaption;
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWindow after WSRecogOption");
                miSync.Header = ((WSBSystem.WSOption)new WSBSync.XOptionSync()).OptionCaption;
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWindow after XOptionSync");
                miDisplay.Header = ((WSBSystem.WSOption)new WSAUtilityUI.WSFieldOption()).OptionCaption;
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWindow after WSFieldOption");
                miUserDef.Header = ((WSBSystem.WSOption)new WSAUtilityUI.WUserDefineOption()).OptionCaption;
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWindow after WUserDefineOption");

                // The seven listed UI languages get a category column minimum width of 200; every
                // other language gets 300.
                switch (GetSystem().GetProduct().UILanguage)
                {
                    case WCUI_CharSet.CHINESE_TC:
                    case WCUI_CharSet.GERMAN:
                    case WCUI_CharSet.ENGLISH:
                    case WCUI_CharSet.SPANISH:
                    case WCUI_CharSet.ITALIAN:
                    case WCUI_CharSet.KOREAN:
                    case WCUI_CharSet.CHINESE_SC:
                        gColCate.MinWidth = 200.0;
                        break;
                    default:
                        gColCate.MinWidth = 300.0;
                        break;
                }
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWindow all finish");
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Exception : " + ex.Message);
                m_System.ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_WND_START_FAIL) + ex.Message, MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
            }

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "grMainClient.Visibility");
            // The client area stays hidden until CheckProjectInit succeeds and makes it visible.
            grMainClient.Visibility = Visibility.Hidden;
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "m_System.GetProduct().ProductName");
            Title = m_System.GetProduct().ProductName;
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "IsMakeEdit = true");
            IsMakeEdit = true;
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "IsMakeUnEdit = true");
            IsMakeUnEdit = false;
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWindow()...done");
        }

        /// <summary>
        /// Sets bCloseCancel on every call, whatever the sender or state.
        /// </summary>
        private void MainWindow_OnCheckCloseApp(object sender, WSBSystem.CheckCloseAppEventArgs e)
        {
            e.bCloseCancel = true;
        }

        /// <summary>
        /// Skips the online recheck when the stored CheckTime is less than 20 whole days old. For
        /// example, a time 10 days ago returns early, while one 25 days ago starts the worker. An
        /// empty value or a parse failure, which is logged, also leads to the worker being started.
        /// </summary>
        private void StartGetDeviceRegisterstatus()
        {
            string strCheckTime = GetActiveKey("ActiveReCheck", "CheckTime");
            try
            {
                if (!string.IsNullOrEmpty(strCheckTime))
                {
                    DateTime lastCheckTime;
                    System.Globalization.CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
                    // For cultures whose name contains "ar", the thread culture is switched to
                    // en-us just for the parse and then restored. The elapsed time is taken before
                    // the restore. If Parse throws, the catch below runs before the restore line,
                    // so the en-us culture stays on the thread.
                    if (currentCulture.ToString().Contains("ar"))
                    {
                        Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-us");
                        lastCheckTime = DateTime.Parse(strCheckTime);
                        TimeSpan elapsed = DateTime.Now - lastCheckTime;
                        Thread.CurrentThread.CurrentCulture = currentCulture;
                        // TimeSpan.Days counts whole days only, so 19 days and 23 hours still
                        // counts as 19 and returns.
                        if (elapsed.Days < 20)
                            return;
                    }
                    else
                    {
                        lastCheckTime = DateTime.Parse(strCheckTime);
                        if ((DateTime.Now - lastCheckTime).Days < 20)
                            return;
                    }
                }
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "Parser ActiveKey error : " + ex.Message);
            }

            // A new worker is created on each call; the field keeps only the latest one. DoWork
            // runs on a thread-pool thread.
            m_bkCheckRegist = new BackgroundWorker();
            m_bkCheckRegist.WorkerReportsProgress = true;
            m_bkCheckRegist.WorkerSupportsCancellation = true;
            m_bkCheckRegist.DoWork += bkWorkCheckRegistDoWork;
            m_bkCheckRegist.RunWorkerAsync(this);
        }

        /// <summary>
        /// Runs off the UI thread. A result of 1 refreshes CheckTime, which restarts the 20-day
        /// window. A result of -25 sets IsDelete and deletes the register file, so the next start
        /// shows the unregistered message and asks for activation again. Any other result writes
        /// nothing, so the next start checks again. An exception thrown here is caught by
        /// BackgroundWorker and is not rethrown on the UI thread.
        /// </summary>
        private void bkWorkCheckRegistDoWork(object sender, DoWorkEventArgs e)
        {
            string strRegisterFile = GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_ACTIVE_FILE);
            int nResult = RegActive.DoCheckIsUnRegister(strRegisterFile);
            if (nResult == 1)
            {
                WriteActiveKey("ActiveReCheck", "CheckTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else if (nResult == -25)
            {
                WriteActiveKey("ActiveReCheck", "IsDelete", "True");
                File.Delete(strRegisterFile);
            }
        }

        /// <summary>
        /// Writes one section/key pair into Active.setting inside the active-file folder. The file
        /// name is joined by plain concatenation, so the folder path must already end with a
        /// separator. Write failures are logged and swallowed, so callers cannot tell that a key
        /// was not stored.
        /// </summary>
        private void WriteActiveKey(string strSection, string strKey, string strValue)
        {
            string strActiveFolder = GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_ACTIVE_FILE_PATH);
            try
            {
                WCSetting.SetValue(strActiveFolder + "Active.setting", strSection, strKey, strValue);
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "Main.WriteActiveKey Exception : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the stored string, or the empty starting value when nothing is read. Read
        /// exceptions are logged and not rethrown, and callers handle an empty result as no stored
        /// value.
        /// </summary>
        private string GetActiveKey(string strSection, string strKey)
        {
            string strValue = "";
            string strActiveFolder = GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_ACTIVE_FILE_PATH);
            try
            {
                WCSetting.GetValue(strActiveFolder + "Active.setting", strSection, strKey, out strValue);
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "Main.GetActiveKey Exception : " + ex.Message);
            }
            return strValue;
        }

        /// <summary>
        /// Turns the system's init result into UI actions and returns whether a usable project is
        /// open. Auto scan is locked for the whole run and unlocked at the end on both the success
        /// and failure paths. Result codes not listed below leave bSuccess false and hide the
        /// client.
        /// </summary>
        private bool CheckProjectInit(WSBSystem.ER_InitSys nRtn)
        {
            GetSystem().GetGlobalObj().IsLockAutoScan = true;
            bool bSuccess = false;
            switch (nRtn)
            {
                case ER_InitSys.ER_IS_SUCESS:
                    // Scanner problems are reported but do not fail the init; the project can
                    // still open without a working scanner.
                    switch (GetSystem().GetScanInitRtn())
                    {
                        case ER_InitSys.ER_IS_SCAN_INITFAIL:
                            GetSystem().ShowMessageBox(GetSystem().GetUIString("WSASCAN.MLG", 44), MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
                            break;
                        case ER_InitSys.ER_IS_SCANPRODUCT_NOT_SUPPORT:
                            GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_SCAN_NOT_SUPPORT) + " (ER_IS_SCANPRODUCT_NOT_SUPPORT)", MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
                            break;
                        case ER_InitSys.ER_IS_SCANNER_DRIVER_FAIL:
                            GetSystem().ShowMessageBox(GetSystem().GetUIString("WSASCAN.MLG", 65), MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
                            break;
                    }
                    // A read-only project is reported once and is still treated as a success.
                    if (GetSystem().GetCurrProject() != null)
                    {
                        if (GetSystem().GetCurrProject().IsReadOnly)
                            GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_READONLY), MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
                    }
                    bSuccess = true;
                    break;
                case ER_InitSys.ER_IS_KERNEL_INIT_FAIL:
                    GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_KERNEL_FAIL) + string.Format(" ({0})", nRtn), MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
                    break;
                case ER_InitSys.ER_IS_KERNEL_SERIAL_FAIL:
                    GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_KERNEL_SERIAL_FAIL) + string.Format(" ({0})", nRtn), MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
                    break;
                case ER_InitSys.ER_IS_OBJECT_INFO_INITFAIL:
                    GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_OBJECT_FAIL) + string.Format(" ({0})", nRtn), MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
                    break;
                case ER_InitSys.ER_IS_PROJECT_CANNT_OPEND:
                    // Yes lets the user pick another project through OpenProject(true, true,
                    // null). No routes to the file-close handler, and bSuccess stays false.
                    if (GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_OPENFAIL_MSG) + GetSystem().GetLastPrjPath() + GetString(MLG_MAINFRAME.strID.ID_SELPRJ_CHECK), MessageBoxButton.YesNo, this, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                    {
                        bSuccess = OpenProject(true, true, null);
                    }
                    else
                    {
                        OnFlieClose(this, null);
                    }
                    break;
                case ER_InitSys.ER_IS_PROJECT_CANOT_CREATED:
                    if (GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_CREATE_FAIL) + GetSystem().GetLastPrjPath() + GetString(MLG_MAINFRAME.strID.ID_SELPRJRIGHT_CHECK), MessageBoxButton.YesNo, this, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                    {
                        bSuccess = CreateProject(UI_TREEMODE.UTM_MLayerSCate, false);
                    }
                    break;
                case ER_InitSys.ER_IS_PROJECT_INIT_FAIL:
                    if (GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_OPENEXIST_CHK) + GetSystem().GetLastPrjPath() + GetString(MLG_MAINFRAME.strID.ID_SELPRJ_CRT_CHK), MessageBoxButton.YesNo, this, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                    {
                        bSuccess = CreateProject(UI_TREEMODE.UTM_MLayerSCate, false);
                    }
                    break;
                case ER_InitSys.ER_IS_EXIT:
                    // The exit result closes any open project and refreshes command states;
                    // bSuccess stays false, so the client is then hidden below.
                    CloseProject();
                    DetermentEnableSatus();
                    break;
                case ER_InitSys.ER_IS_SELECT_PROJECT:
                    bSuccess = OpenProject(true, false, null);
                    break;
            }

            // The order matters: the database format is checked before the client is shown, and
            // the project-change notification goes out before the event handlers are attached.
            // Visibility and enable states are updated last.
            if (bSuccess)
            {
                CheckDBFmt();
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "check success 2");
                ShowClient();
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "check success 3");
                GetSystem().GetEvent().NotifyCurrentProjectChange(this, GetSystem().GetCurrProject());
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "check success 4");
                // The m_bEventRecive guard makes the handler subscription and CheckGoogleSync run
                // only once per window, even across several successful inits.
                if (GetSystem() != null && !m_bEventRecive)
                {
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "check success 5");
                    SetDefaultNotifyEvent();
                    CheckGoogleSync();
                    m_bEventRecive = true;
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "check success 6");
                }
                grMainClient.Visibility = Visibility.Visible;
                DetermentEnableSatus();
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "check success 7");
            }
            else
            {
                HideClient();
            }
            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            return bSuccess;
        }

        /// <summary>
        /// Attaches the window's handlers to the shared event source with +=. Calling this twice
        /// would run every handler twice per event, which is why CheckProjectInit guards it.
        /// OnCardInserted gets two handlers, which run in the order they are subscribed.
        /// </summary>
        private void SetDefaultNotifyEvent()
        {
            GetSystem().GetEvent().OnSearchDB += OnSearchEnable;
            GetSystem().GetEvent().OnCmdRecive += MainWnd_OnCmdRecive;
            GetSystem().GetEvent().OnCardSelectedChange += MainWindow_OnCardSelectedChange;
            GetSystem().GetEvent().OnCategoryChange += MainWindow_OnCategoryChange;
            GetSystem().GetEvent().OnCardDataChange += MainWindow_OnCardDataChange;
            GetSystem().GetEvent().OnShowDuplicatedResult += MainWindow_OnShowDuplicatedResult;
            GetSystem().GetEvent().OnCardRecoged += MainWindow_OnCardRecoged;
            GetSystem().GetEvent().OnCardInserted += MainWindow_OnCardInserted;
            GetSystem().GetEvent().OnCardInserted += MainWindow_OnCardAddedToView;
            GetSystem().GetEvent().OnCardModify += MainWindow_OnCardModify;
            GetSystem().GetEvent().OnCardDeleted += MainWindow_OnCardDeleted;
            GetSystem().GetEvent().OnListViewReloadData += MainWindow_OnListViewReloadData;
        }

        private void MainWindow_OnShowDuplicatedResult(object sender, bool bShow, WSBSystem.DuplicateResultBarType tType)
        {
            CheckShowClearSearchStatus();
        }

        /// <summary>
        /// The clear-search control is shown while any of the three searches is active: advanced
        /// search, compare search or normal search.
        /// </summary>
        private void CheckShowClearSearchStatus()
        {
            if (m_bShowAdvSearch || GetSystem().GetGlobalObj().IsCompareSearching || m_bNormalSearch)
                IsShowClearSearch = true;
            else
                IsShowClearSearch = false;
        }

        /// <summary>
        /// Stopping halts the sync, hides the logo and locks auto scan. Starting unlocks auto scan
        /// before resuming the sync. Any other value only writes the two log lines.
        /// </summary>
        private void GoogleSyncCmd(WSBSystem.GoogleSyncWork gsw)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "GoogleSyncCmd()...");
            switch (gsw)
            {
                case GoogleSyncWork.GSW_STOP:
                    StopSyncGoogle();
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
                    HideLogo();
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
                    GetSystem().GetGlobalObj().IsLockAutoScan = true;
                    break;
                case GoogleSyncWork.GSW_START:
                    GetSystem().GetGlobalObj().IsLockAutoScan = false;
                    ResumeSyncGoogle();
                    break;
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "GoogleSyncCmd()...done");
        }
    }
}
