/*
 * Drives the main window's side of the scanner hardware and of several Windows messages: starting
 * the scan wizard, reacting to scanner notifications, closing the application, and handling power,
 * session and activation changes. WndProc is the entry point: the registered scanner message is
 * posted through the Dispatcher to ScanMsg, which reads wParam as the message type and lParam as a
 * status or return code, records ScanState and adds scanned card images to recognition. The
 * IsLockAutoScan flag is set around wizard runs and automatic scans so that ScanMsg does not start
 * or process scans during them. During close, m_TimerCanExit polls ScanState and the sync status
 * until both are idle. Power suspend disconnects the scanner, resume reconnects it, and a console
 * disconnect is routed through SyncProcess to stop the active sync dialog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Windows.Interop;
using DataFormats = System.Windows.Forms.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
using IDataObject = System.Windows.Forms.IDataObject;


using MiriVio;
using WCSQLDB;
using WSBSystem;
using WSBScan;
using WSAEdit;
using WSAScanWzd;
using WSBSync;
using WSBSyncAPP;

using System.Windows.Threading;
using System.Threading;
using System.ComponentModel;


using WSBGlobal;
using WSAImageView;
using Penpower.Update;
using WSAListView;
using WSAUtilityUI;

using Path = System.IO.Path;


using Microsoft.Practices.Prism.Commands;
using WSBUtility;



namespace WCSevenX
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Private Method OK
        /// <summary>
        /// Only acts in the image or list view while a database is open. If the current category's
        /// ID passes WCSpecCategory.IsRecycle, the category panel is rebuilt with InitialCategory;
        /// any other category is left as it is.
        /// </summary>
        private void BackCategory()
        {
            if ((m_ViewMode == ViewMode.VM_IMAGE) || (m_ViewMode == ViewMode.VM_LIST))
                if (GetSystem().GetDB() != null)
                {
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "init Category begin");
                    CateItem TheCategorys = GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                    string m_CategoryID = TheCategorys.ID;
                    if (WCSpecCategory.IsRecycle(m_CategoryID))
                    {
                        plCategory.InitialCategory();
                        // Logs the name of the current category as read again after
                        // InitialCategory, rather than the name from TheCategorys read before it.
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().Name);
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "plCategory.InitialCategory");
                    }
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "init Category OK");
                }
        }

        /// <summary>
        /// Runs only in the image or list view and only outside print preview; in any other state
        /// it just writes the two log lines. Sync is paused and the scanner logo is hidden before
        /// any scan dialog opens, and both are undone at the end in reverse order.
        /// </summary>
        private void RunScanWizard()
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "RunScanWizard()...");
            if (((m_ViewMode == ViewMode.VM_IMAGE) || (m_ViewMode == ViewMode.VM_LIST)) && (m_PrintViewMode != ViewMode.VM_PRINT_PREVIEW))
            {
                StopSyncGoogle();
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "HideLogo()...");
                HideLogo();
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "HideLogo()...done");
                // While this flag is true, ScanMsg starts no automatic scan on READY or
                // ADF_PAPER_ON and skips the SCAN_RTN_SUCESS and SCAN_RTN_FINISH_DUPLEX_CARD
                // handling, so cards scanned inside the wizard are not also added here.
                GetSystem().GetGlobalObj().IsLockAutoScan = true;
                // ScanFunc picks the path: online or offline scanning directly, a "please plug in
                // the scanner" message for SFT_NONE, or a choice made by the user in
                // ScannerSelectDlg when both kinds are available.
                switch (this.ScanFunc)
                {
                    case ScanFuncType.SFT_ONLINE:
                        ScanOnline();
                        break;
                    case ScanFuncType.SFT_OFFLINE:
                        ScanOffLine();
                        break;
                    case ScanFuncType.SFT_NONE:
                        GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.IDS_PLEASE_PLUG_SCANNER), MessageBoxButton.OK, null, MessageBoxImage.Information);
                        break;
                    case ScanFuncType.SFT_BOTH:
                        ScannerSelectDlg scannerSelectDlg = new ScannerSelectDlg();
                        scannerSelectDlg.Owner = this;
                        scannerSelectDlg.ShowDialog();
                        // If the dialog closes with neither selection, no scan runs, but the lock
                        // is still released and sync resumed below.
                        switch (scannerSelectDlg.ScannerSelection)
                        {
                            case ScannerSelectDlg.ScannerSel.SS_OFFLINE:
                                ScanOffLine();
                                break;
                            case ScannerSelectDlg.ScannerSel.SS_ONLINE:
                                ScanOnline();
                                break;
                        }
                        break;
                }
                GetSystem().GetGlobalObj().IsLockAutoScan = false;
                ResumeSyncGoogle();
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "RunScanWizard()...done");
        }

        private void ScanWzd_Click(object sender, RoutedEventArgs e)
        {
            RunScanWizard();
        }

        /// <summary>
        /// Hides the scanner logo before disconnecting; does nothing if there is no scanner object.
        /// </summary>
        private void CloseScanner()
        {
            if (GetSystem().GetScan() != null)
            {
                GetSystem().GetScan().HideLogo();
                GetSystem().GetScan().DisConntect();
            }
        }       

        /// <summary>
        /// Closing runs in a fixed order: ask listeners whether the close may go ahead, disconnect
        /// the scanner, wait for any sync or scan in progress, notify close, uninitialise the
        /// system, and end the process.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)    //OK
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "OnClosing()...");

            bool Unwrite = false;

            if (GetSystem() != null)
            {
                if (GetSystem().GetEvent() != null)
                {
                    // Unwrite is passed by reference; a listener that sets it to true vetoes the
                    // close, and the method returns with e.Cancel set before the scanner is
                    // touched.
                    GetSystem().GetEvent().NotifyCheckCloseApp(ref Unwrite);
                    if (Unwrite == true)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }


            CloseScanner();

            if (GetSystem() != null)
            {
                // When a sync is running or the last scanner message was a progress message, sync
                // is stopped and a modal wait dialog is shown. ShowDialog blocks here until the
                // dialog closes, while m_TimerCanExit_Tick polls and calls NotifyCloseWait once
                // both are idle.
                if (GetSystem().GetGlobalObj().IsGoogleSyncing || (ScanState == WSScan.SCAN_MSG.SCAN_MSG_TYPE_SCAN_PROGRESS))
                {
                    StopSyncGoogle();
                    if (m_TimerCanExit == null)
                    {
                        // The timer is created only once and reused on later close attempts. Its
                        // interval is iAvailableFreeSpaceNeed milliseconds.
                        m_TimerCanExit = new System.Windows.Threading.DispatcherTimer();
                        m_TimerCanExit.Tick += new EventHandler(m_TimerCanExit_Tick);
                        m_TimerCanExit.Interval = new TimeSpan(0, 0, 0, 0, iAvailableFreeSpaceNeed);
                    }
                    m_TimerCanExit.Start();

                    // The wait dialog is only created and shown while m_WaitDlg is null; if one
                    // already exists, closing continues without waiting.
                    if (m_WaitDlg == null)
                    {
                        m_WaitDlg = new WaitExitDlg();
                        m_WaitDlg.Owner = this;
                        m_WaitDlg.ShowDialog();
                    }
                }
            }

            if (GetSystem() != null)
            {
                if (GetSystem().GetEvent() != null)
                {
                    // NotifyCloseApp runs before Uninitial, while the system object is still
                    // initialised.
                    GetSystem().GetEvent().NotifyCloseApp();
                }
                GetSystem().Uninitial();
            }

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "OnClosing()...done");
            // Ends the WPF application, then terminates the current process with Process.Kill,
            // followed by an Environment.Exit call with the current exit code.
            Application.Current.Shutdown();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "OnClosing call Shutdown...done");
            System.Diagnostics.Process.GetCurrentProcess().Kill();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "OnClosing call Kill...done");
            Environment.Exit(Environment.ExitCode);
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "OnClosing call Exit...done");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "OnClosing()...done");
        }

        /// <summary>
        /// Stops only when both conditions hold: sync status is not XSS_SYNCING and ScanState is
        /// not SCAN_PROGRESS. ScanState holds the type of the latest scanner message, so any later
        /// message of another type, such as a status or return value, clears the progress
        /// condition.
        /// </summary>
        private void m_TimerCanExit_Tick(object sender, EventArgs e)
        {
            if ((stSyncStatus.Status != XBSyncStatus.XSS_SYNCING)
               && (ScanState != WSScan.SCAN_MSG.SCAN_MSG_TYPE_SCAN_PROGRESS)
            )
            {
                m_TimerCanExit.Stop();
                GetSystem().GetEvent().NotifyCloseWait();
            }
        }

        /// <summary>
        /// Restores the window if it was activated while minimized, then asks the scanner to send
        /// its messages to this window again with SetCapture. A failure there is only logged.
        /// </summary>
        private void MainWindow_Activated(object sender, EventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "MainWindow_Activated()...");
            if (WindowState == System.Windows.WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.ERROR, "MainWindow is activated from minimized");
            }

            if (IsScanExist() == true)
            {
                try
                {
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "SetCapture()...");
                    GetSystem().GetScan().SetCapture();
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "SetCapture()...done");
                }
                catch (Exception ex)
                {
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "Exception : " + ex.Message);
                }
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "MainWindow_Activated()...done");
        }

        /// <summary>
        /// Returns the absolute gap between the two times in total seconds; Duration makes the
        /// argument order irrelevant. Example: 10:00:00 and 09:58:30 give 90.
        /// </summary>
        private double DateDiff(DateTime DateTime1, DateTime DateTime2)
        {
            string dateDiff = null;
            TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
            TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
            TimeSpan ts = ts1.Subtract(ts2).Duration();
            dateDiff = ts.Days.ToString() + "天" + ts.Hours.ToString() + "小時" + ts.Minutes.ToString() + "分鐘" + ts.Seconds.ToString() + "秒";
            return ts.TotalSeconds;
        }
        #endregion

        #region Private Method - In Porting

        #region SCAN Message (HW)
        /// <summary>
        /// Asked of the scanner object on every read; nothing is cached.
        /// </summary>
        private bool IsADFScanner
        {
            get { return GetSystem().GetScan().IsADF(); }
        }

        /// <summary>
        /// Runs on the UI thread, queued by WndProc through Dispatcher.BeginInvoke. In the detail
        /// view the raw message is first forwarded with NotifyScanMsg and then still handled below.
        /// </summary>
        private void ScanMsg(IntPtr wParam, IntPtr lParam)
        {
            if (m_ViewMode == ViewMode.VM_DETAIL)
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "m_ViewMode is ViewMode.VM_DETAIL. To notify.");
                GetSystem().GetEvent().NotifyScanMsg(this, wParam, lParam);
            }
            // wParam carries the message type. lParam carries the payload, a SCAN_STATUS or an
            // XSCAN_RTN_VALUE depending on that type; both are cast through int.
            WSScan.SCAN_MSG scanMessage = (WSScan.SCAN_MSG)(int)wParam;
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "WSBScan.WSScan.SCAN_MSG : " + scanMessage.ToString());
            // Recorded before the switch, so even ignored message types update ScanState, which
            // OnClosing and m_TimerCanExit_Tick compare with SCAN_PROGRESS.
            ScanState = scanMessage;
            switch (scanMessage)
            {
                case WSScan.SCAN_MSG.SCAN_MSG_TYPE_STATUS: 
                    {
                        WSScan.SCAN_STATUS scanStatus = (WSScan.SCAN_STATUS)(int)lParam;
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "WSBScan.WSScan.SCAN_STATUS : " + scanStatus.ToString());
                        switch (scanStatus)
                        {
                            // On READY, a scanner that needs calibration gets the calibration
                            // wizard unless a scan is locked. Otherwise, with an open project and
                            // no lock, a scan of the current side starts automatically.
                            case WSScan.SCAN_STATUS.SCAN_STATUS_READY:
                                //parameter initial first time
                                if (GetSystem().GetScan().IsNeedCalibrate() == true)
                                {
                                    if (!GetSystem().GetGlobalObj().IsLockAutoScan) RunCalibrateWizard();
                                }
                                else
                                {
                                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "IsNeedCalibrate() is false.");
                                    // With no current project this returns from ScanMsg at once,
                                    // so the closing "ScanMsg()...done" log line is not written.
                                    if (GetSystem().GetCurrProject() == null)
                                        return;
                                    if (!GetSystem().GetGlobalObj().IsLockAutoScan)
                                    {
                                        // The lock is held only around the PlusCount and ScanCard
                                        // calls and is cleared right after ScanCard returns.
                                        GetSystem().GetGlobalObj().IsLockAutoScan = true;
                                        GetSystem().GetGlobalObj().GetActiveCtrol().PlusCount();
                                        GetSystem().GetScan().ScanCard(GetCurrScanSide());
                                        GetSystem().GetGlobalObj().IsLockAutoScan = false;
                                    }
                                }
                                break;
                            // Paper placed in the feeder only starts an automatic scan on a
                            // Fireball scanner and only when no scan is locked. Double-sided
                            // projects scan duplex; all others do a single-side scan.
                            case WSScan.SCAN_STATUS.SCAN_STATUS_ADF_PAPER_ON:
                                if (GetSystem().GetCurrProject() == null)
                                    return;
                                if (!GetSystem().GetGlobalObj().IsLockAutoScan && IsFireball)
                                {
                                    GetSystem().GetGlobalObj().IsLockAutoScan = true;
                                    GetSystem().GetGlobalObj().GetActiveCtrol().PlusCount();
                                    if (GetSystem().GetCurrProject().ScanSide == ScanSide.SS_DOUBLE)
                                        GetSystem().GetScan().ScanCardDuplex();
                                    else
                                        GetSystem().GetScan().ScanCardSingleFireball();
                                    GetSystem().GetGlobalObj().IsLockAutoScan = false;
                                }
                                break;
                            // The scanner has gone away: the connected flag and name are cleared
                            // before CheckScannerState refreshes the scanner UI.
                            case WSScan.SCAN_STATUS.SCAN_STATUS_MACHINE_OFF:
                                m_bOnLineScannerCnt = false;
                                m_strOnLineScannerName = "";
                                CheckScannerState();
                                break;
                            case WSScan.SCAN_STATUS.SCAN_STATUS_MACHINE_ON:
                                // enable the Appbar Button
                                this.doScanWizardCommand.RaiseCanExecuteChanged();
                                this.doCalibrateWizardCommand.RaiseCanExecuteChanged();
                                m_bOnLineScannerCnt = true;
                                Thread.Sleep(750);// Xscan needs time
                                // The machine name read here is passed with every card added to
                                // recognition below.
                                m_strOnLineScannerName = GetSystem().GetScan().GetMachineName();
                                CheckScannerState();
                                break;
                            // In double-sided projects, a detected back side marks the last scan
                            // as front-and-back and shows the front logo. Single-sided projects
                            // ignore it, and with no project ScanMsg returns early.
                            case WSScan.SCAN_STATUS.SCAN_STATUS_DUPLEX_BACKSIDE_DETECT: // Color scanner can scan the back side any time
                                if (GetSystem().GetCurrProject() == null)
                                    return;
                                if (GetSystem().GetCurrProject().ScanSide == ScanSide.SS_DOUBLE)
                                {
                                    m_LastScanSide = ScanSideLogo.Side_Logo_FrontAndBack;
                                    GetSystem().GetScan().ShowLogo(ScanSideLogo.Side_Logo_Front);
                                }
                                break;
                            // These statuses are received, but apart from the ScanState update
                            // they have no effect.
                            case WSScan.SCAN_STATUS.SCAN_STATUS_BUSY:
                                break;
                            case WSScan.SCAN_STATUS.SCAN_STATUS_ABORT:
                                break;
                            case WSScan.SCAN_STATUS.SCAN_STATUS_SETUP:
                                break;
                            case WSScan.SCAN_STATUS.SCAN_STATUS_CONNECTED_OFF:
                                break;
                        }
                        break;
                    }
                case WSScan.SCAN_MSG.SCAN_MSG_TYPE_PRECHECK_RTN_VALUE:
                    break;
                case WSScan.SCAN_MSG.SCAN_MSG_TYPE_SCAN_RTN_VALUE:
                    {
                        WSScan.XSCAN_RTN_VALUE scanRetunrn = (WSScan.XSCAN_RTN_VALUE)(int)lParam;
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "WSBScan.WSScan.XSCAN_RTN_VALUE : " + scanRetunrn.ToString());
                        switch (scanRetunrn)
                        {
                            // A finished single scan is skipped while locked, because the wizard
                            // handles it. Otherwise the previous temporary card image is deleted,
                            // the new one is recorded and added to recognition, the recycle
                            // category is refreshed if it is shown, and the check timer is
                            // restarted.
                            case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_SUCESS:
                                if (GetSystem().GetGlobalObj().IsLockAutoScan)
                                {
                                    //no card auto scanned pop up window for customer
                                    break;
                                }

                                // delete the old temporary image file before scanning
                                if (!string.IsNullOrEmpty(g_strLastCardFile) && System.IO.File.Exists(g_strLastCardFile))
                                {
                                    // A failed delete is only logged. g_strLastCardFile is still
                                    // overwritten below, so that older file is no longer tracked.
                                    try
                                    {
                                        System.IO.File.Delete(g_strLastCardFile);
                                    }
                                    catch (Exception ex)
                                    {
                                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "File.Delete(" + g_strLastCardFile + "), exception : " + ex.Message);
                                    }
                                }

                                string strCard = m_System.GetScan().GetScanedCard();

                                g_strLastCardFile = strCard;
                                m_LastScanSide = GetCurrScanSide();
                                // For double-sided projects the front flag passed to
                                // AddCurrCardToReg is true only when the current side is the
                                // front. Single-sided projects always pass true. Each returned ID
                                // is appended to m_LastRecogIDs.
                                if (GetSystem().GetCurrProject().ScanSide == ScanSide.SS_DOUBLE)
                                {
                                    if (m_LastScanSide == ScanSideLogo.Side_Logo_Front)
                                    {
                                        m_LastRecogIDs.Add(AddCurrCardToReg(strCard, m_LastScanSide, true, m_strOnLineScannerName));
                                    }
                                    else
                                        m_LastRecogIDs.Add(AddCurrCardToReg(strCard, m_LastScanSide, false, m_strOnLineScannerName));
                                }
                                else
                                {
                                    m_LastRecogIDs.Add(AddCurrCardToReg(strCard, m_LastScanSide, true, m_strOnLineScannerName));
                                }
                                if ((m_ViewMode == ViewMode.VM_IMAGE) || (m_ViewMode == ViewMode.VM_LIST))
                                    if (GetSystem().GetDB() != null)
                                    {
                                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "init Category begin");
                                        CateItem TheCategorys = GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                                        string m_CategoryID = TheCategorys.ID;
                                        // Refreshes only while the recycle category is current.
                                        // Unlike BackCategory, it also tells client views to
                                        // update their UI.
                                        if (WCSpecCategory.IsRecycle(m_CategoryID))
                                        {
                                            plCategory.InitialCategory();
                                            WSSystem.GetSystem().GetEvent().NotifyClientViewUpdateUI();
                                        }
                                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "init Category OK");
                                    }
                                // The timer is created lazily once, with a 30-second interval.
                                // Stop then Start restarts the countdown, so it fires 30 seconds
                                // after the latest card. Example: cards at t=0 s and t=20 s give
                                // one tick at t=50 s.
                                if (this.m_TimerCheckScan == null)
                                {
                                    this.m_TimerCheckScan = new System.Windows.Threading.DispatcherTimer();
                                    this.m_TimerCheckScan.Tick += new EventHandler(m_TimerCheckScan_Tick);
                                    this.m_TimerCheckScan.Interval = new TimeSpan(0, 0, 30);
                                }
                                m_TimerCheckScan.Stop();
                                m_TimerCheckScan.Start();
                                break;
                            // A finished feeder batch is handled only when no scan is locked and
                            // the scanner is a Fireball; any other scanner ignores this return
                            // value.
                            case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_FINISH_DUPLEX_CARD:

                                if (GetSystem().GetGlobalObj().IsLockAutoScan)
                                {
                                    //no card auto scanned pop up window for customer
                                    break;
                                }
                                else if (!IsFireball)
                                {
                                    break;
                                }
                                //fireball callback
                                string[] strCards = m_System.GetScan().GetLastADFCards();

                                // An empty or null batch is logged as an error, and neither the
                                // category nor the timer is touched.
                                if (strCards == null || strCards.Length == 0)
                                {
                                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.ERROR, "GetLastADFCards get no cards!");
                                }
                                else
                                {

                                    // In double-sided projects the array is read as pairs, and the
                                    // loop expects an even count. For four entries it calls
                                    // AddCurrCardToReg(strCards[1], strCards[0]) and then
                                    // (strCards[3], strCards[2]), which adds two cards.
                                    if (GetSystem().GetCurrProject().ScanSide == ScanSide.SS_DOUBLE)
                                    {
                                        for (int i = 0; i < strCards.Length; i += 2)
                                        {
                                            m_LastRecogIDs.Add(AddCurrCardToReg(strCards[i + 1], strCards[i], m_strOnLineScannerName));
                                        }
                                    }
                                    else
                                    {
                                        // In single-sided projects only the last path in the batch
                                        // is added, using m_LastScanSide and the front flag.
                                        m_LastRecogIDs.Add(AddCurrCardToReg(strCards.Last(), m_LastScanSide, true, m_strOnLineScannerName));
                                    }                                
                                
                                    if (m_ViewMode == ViewMode.VM_IMAGE || m_ViewMode == ViewMode.VM_LIST)
                                    {
                                        if (GetSystem().GetDB() != null)
                                        {
                                            CateItem TheCategorys = GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                                            string m_CategoryID = TheCategorys.ID;
                                            if (WCSpecCategory.IsRecycle(m_CategoryID))
                                            {
                                                plCategory.InitialCategory();
                                                GetSystem().GetEvent().NotifyClientViewUpdateUI();
                                            }
                                        }
                                    }
                                // The same lazy 30-second timer restart as for a single scan, but
                                // it runs only when the batch held cards.
                                if (this.m_TimerCheckScan == null)
                                {
                                    this.m_TimerCheckScan = new System.Windows.Threading.DispatcherTimer();
                                    this.m_TimerCheckScan.Tick += new EventHandler(m_TimerCheckScan_Tick);
                                    this.m_TimerCheckScan.Interval = new TimeSpan(0, 0, 30);
                                }
                                m_TimerCheckScan.Stop();
                                m_TimerCheckScan.Start();
                                }
                                break;
                            // These return codes are ignored without a message. Any code not
                            // listed here or above is shown to the user as a warning, with text
                            // from XScanUtility.GetScanRtnErrorString.
                            case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_FINISH_IMAGE:
                            case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_CANCEL_BYUSER:
                            case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_PAPER_NOT_EXIST:
                            case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_USER_ABORT:
                            case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_PARAMETER_OUT_OF_RANGE:
                            case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_DESKEW_UNSUPPORT:
                            case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_MEMORY_ALLOC_FAIL:
                                break;
                                
                            default:
                                string strErrorMessage = XScanUtility.GetScanRtnErrorString(scanRetunrn);
                                GetSystem().ShowMessageBox(strErrorMessage, MessageBoxButton.OK, this, MessageBoxImage.Warning);
                                break;
                        }
                    }
                    break;
                case WSScan.SCAN_MSG.SCAN_MSG_TYPE_MACHINE_ERROR:
                    break;
                case WSScan.SCAN_MSG.SCAN_MSG_TYPE_SCAN_PROGRESS:
                    break;
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "ScanMsg()...done");
        }

        /// <summary>
        /// Asked of the scanner object on every read. The ADF_PAPER_ON and FINISH_DUPLEX_CARD
        /// handling depends on it.
        /// </summary>
        private bool IsFireball
        {
            get { return GetSystem().GetScan().IsFireball(); }
        }
        #endregion

        #region Process for USB Had been Switch Off
        /// <summary>
        /// Called when the console session disconnects. It stops whichever sync m_SyncType names,
        /// and falls back to UserChangingCloseWnd for any other value.
        /// </summary>
        private void SyncProcess()
        {
            switch (m_SyncType)
            {
                case APPID.Google:
                    breakGoogle();
                    break;
                case APPID.ACT:
                    breakAct();
                    break;
                case APPID.LotusNote:
                    breakLotus();
                    break;
                case APPID.Outlook:
                    breakOutlook();
                    break;
                case APPID.SaleForce:
                    breakSaleForce();
                    break;
                default:
                    UserChangingCloseWnd();
                    break;
            }
        }
        #endregion

        #region Restart To User Change
        /// <summary>
        /// Sleeps two seconds on the calling thread, then starts a new thread that launches the
        /// executable path passed to it as an object.
        /// </summary>
        private void Restart()
        {
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(run));
            object o = System.Windows.Forms.Application.ExecutablePath;
            System.Threading.Thread.Sleep(2000);
            thread.Start(o);
        }
        /// <summary>
        /// Starts a new process from the object's string form, which Restart sets to the
        /// application's executable path.
        /// </summary>
        private void run(object obj)
        {
            System.Diagnostics.Process proc;
            proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = obj.ToString();
            proc.Start();
        }
        #endregion

        #region Handle Windows Event
        /// <summary>
        /// Window hook: handles power, scanner, end-session, session-change and activation
        /// messages. It always returns IntPtr.Zero and sets handled only for the scanner message.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_POWERBROADCAST)
            {
                if(GetSystem().GetScan()!=null)
                {
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "WndProc(WM_POWERBROADCAST)...");
                    // On suspend, bIsScanInitial is cleared so that resume knows to reconnect. The
                    // check timer is stopped, and the scanner is disconnected on a separate thread
                    // that this thread joins before logging.
                    if ((int)wParam == PBT_APMSUSPEND) //進入睡眠模式
                    {
                        bIsScanInitial = false;
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "GetSystem().GetScan().DisConntect()...");
                        m_TimerCheckScan?.Stop();
                        System.Threading.Thread threadDiscon = new System.Threading.Thread(() =>
                        {
                            GetSystem().GetScan().DisConntect();
                        });
                        threadDiscon.Start();
                        threadDiscon.Join();
                        bool bthreadConnDisposed = true;
                        while (bthreadConnDisposed)
                        {
                            bthreadConnDisposed = threadDiscon.IsAlive;
                        }
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "GetSystem().GetScan().DisConntect()...done");
                    }
                    else if ((int)wParam == PBT_APMRESUMEAUTOMATIC)  //離開睡眠模式，回復為自動模式
                    {
                        System.Windows.Forms.Application.ExitThread();
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "Restart()...");
                        //Keeps the program from freezing upon waking-up from suspended state.
                        if (!bIsScanInitial)
                        {
                            // Disconnects again before reinitialising, on a joined thread, so
                            // Initial starts from a disconnected scanner.
                            System.Threading.Thread threadDiscon = new System.Threading.Thread(() =>
                            {
                                GetSystem().GetScan().DisConntect();
                            });
                            threadDiscon.Start();
                            threadDiscon.Join();
                            bool bthreadConnDisposed = true;
                            while (bthreadConnDisposed)
                            {
                                bthreadConnDisposed = threadDiscon.IsAlive;
                            }
                            bIsScanInitial = true;
                            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "GetSystem().GetScan().Initial()...");
                            System.Threading.Thread threadConnect = new System.Threading.Thread(() =>
                            {
                                System.Threading.Thread.Sleep(500);
                                // After a 500 ms pause, initialises the scanner against this
                                // window's handle with the arguments false and 9000. A failure is
                                // only logged, and SetCapture is still called.
                                bool bInitialScanret = GetSystem().GetScan().Initial(hwnd, false, 9000);
                                if (!bInitialScanret)
                                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.ERROR, "GetSystem().GetScan().Initial() failed.");
                                GetSystem().GetScan().SetCapture();
                            });
                            threadConnect.Start();
                            threadConnect.Join();
                            // An open scan dialog also takes the scanner capture back after
                            // resume.
                            if (m_ScanDlg != null)
                                m_ScanDlg.SetCaptureAfterResume();
                            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "GetSystem().GetScan().Initial()...done");
                            if (IsScanExist() == true)
                            {
                                try
                                {
                                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "SetCapture()...");
                                    // Scanner messages are pointed with SetSecondardCaller at the
                                    // calibration wizard inside the scan dialog if it is open, or
                                    // else at the scan dialog's window.
                                    if (this.m_ScanDlg != null)
                                    {
                                        if (this.m_ScanDlg.CalibrateWizard != null)
                                        {
                                            Window window = Window.GetWindow(this.m_ScanDlg.CalibrateWizard);
                                            var wnd = new WindowInteropHelper(window);
                                            var hwndScanWzd = wnd.Handle;
                                            GetSystem().GetScan().SetSecondardCaller(hwndScanWzd);
                                        }
                                        else
                                        {
                                            Window window = Window.GetWindow(this.m_ScanDlg);
                                            var wnd = new WindowInteropHelper(window);
                                            var hwndScanWzd = wnd.Handle;
                                            GetSystem().GetScan().SetSecondardCaller(hwndScanWzd);
                                        }
                                    }
                                    // Checked after the scan dialog, so when both exist the
                                    // calibrate dialog's handle is the last one passed to
                                    // SetSecondardCaller.
                                    if (this.calibrateWZDlg != null)
                                    {
                                        Window window = Window.GetWindow(this.calibrateWZDlg);
                                        var wnd = new WindowInteropHelper(window);
                                        var hwndcalibrateWZD = wnd.Handle;
                                        GetSystem().GetScan().SetSecondardCaller(hwndcalibrateWZD);
                                    }
                                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "SetCapture()...done");
                                }
                                catch (Exception ex)
                                {
                                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "Exception : " + ex.Message);
                                }
                            }
                        }
                    }
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "WndProc(WM_POWERBROADCAST)...done");
                }
            }
            else if (msg == m_nRegMsg && IsScanExist() == true)
            {
                // The message is marked handled and ScanMsg is queued on the Dispatcher rather
                // than called here, so the hook returns at once. It is taken only while a scanner
                // exists; otherwise it falls through to the later checks.
                handled = true;
                this.Dispatcher.BeginInvoke(new ScanMsgDelegate(ScanMsg), wParam, lParam);
            }
            else if (msg == 0x0011) // WM_QUERYENDSESSION
            {

                // When Windows asks to end the session, the scanner is disconnected on a joined
                // thread. handled stays false, so normal processing of the message continues.
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "GetSystem().GetScan().DisConntect()...");

                System.Threading.Thread threadDiscon = new System.Threading.Thread(() =>
                         {
                             GetSystem().GetScan().DisConntect();
                         });
                threadDiscon.Start();
                threadDiscon.Join();
                bool bthreadConnDisposed = true;

                while (bthreadConnDisposed)
                {
                    bthreadConnDisposed = threadDiscon.IsAlive;
                }

                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "GetSystem().GetScan().DisConntect()...done");
            }
            else if (msg == WM_WTSSESSION_CHANGE)
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "WndProc(WM_WTSSESSION_CHANGE)...");
                try
                {
                    // Only WTS_CONSOLE_DISCONNECT is acted on; other session changes are just
                    // logged. Exceptions from the sync teardown are logged and swallowed.
                    switch (((int)wParam))
                    {
                        case WTS_CONSOLE_DISCONNECT:
                            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "WTS_CONSOLE_DISCONNECT");
                            SyncProcess();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "Exception : " + ex.Message.ToString());
                }
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "WndProc(WM_WTSSESSION_CHANGE)...done");
            }
            else if (msg == WM_ACTIVATE)
            {
                // The low word of wParam is the activation state and the high word is the
                // minimized flag. Example: a low word of WA_ACTIVE with a nonzero high word is a
                // click on the minimized taskbar button, so no capture is taken.
                int wparam_LO = (short)(int)wParam;
                int wparam_HI = (short)((uint)wParam >> 16);
                bool blnMainWindowActivated = false;
                switch (wparam_LO)
                {
                    case WA_INACTIVE:
                        Console.WriteLine("de-activated");
                        break;
                    case WA_ACTIVE:
                    case WA_CLICKACTIVE:
                        if (wparam_HI > 0)
                            Console.WriteLine("click on taskbar minimized");
                        else
                        {
                            Console.WriteLine("activated");
                            blnMainWindowActivated = true;
                        }               
                        break;
                    default:
                        Console.WriteLine("unhandled!");
                        break;
                }
                // Capture is retaken only on a real activation of a non-minimized window, and only
                // while a scanner exists.
                if (blnMainWindowActivated && IsScanExist() == true) 
                    GetSystem().GetScan().SetCapture();
            }
            return IntPtr.Zero;
        }
        #endregion


        #region Stop Sync when breaking
        /// <summary>
        /// Only writes its start and end log lines; it does not stop anything or set Userchanging.
        /// </summary>
        private void breakSaleForce()
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "breakSaleForce()...");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "breakSaleForce()...done");

        }

        /// <summary>
        /// With no dialog, or one whose progress is DONE, the window is closed through
        /// UserChangingCloseWnd. Otherwise the worker is told to stop and Userchanging is set
        /// instead of closing.
        /// </summary>
        private void breakLotus()
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "breakLotus()...");
            if (LotusNoteadlg != null)
            {
                if (LotusNoteadlg.m_ps != PROGRESS_STATUS.PROGRESS_STATUS_DONE)
                {
                    if (LotusNoteadlg.m_ps == PROGRESS_STATUS.PROGRESS_STATUS_CANCEL)
                    {
                        // In the CANCEL state, the worker is paused while the exit flag and
                        // CancelAsync are applied, then unpaused.
                        LotusNoteadlg.backgroundWorker.Pause(true);
                        LotusNoteadlg.m_bWandExit = true;
                        LotusNoteadlg.backgroundWorker.CancelAsync();
                        LotusNoteadlg.backgroundWorker.Pause(false);
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "Step2");

                    }
                    else
                    {
                        LotusNoteadlg.m_bWandExit = true;
                        LotusNoteadlg.backgroundWorker.CancelAsync();
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "Step3");
                    }

                    // Set only when the worker was told to stop, instead of calling
                    // UserChangingCloseWnd.
                    Userchanging = true;
                }
                else
                    UserChangingCloseWnd();
            }
            else
            {
                UserChangingCloseWnd();
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "breakLotus()...done");
        }

        /// <summary>
        /// Uses the same decision as breakLotus, applied to the Actadlg dialog and its worker.
        /// </summary>
        private void breakAct()
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "breakAct()...");
            if (Actadlg != null)
            {
                if (Actadlg.m_ps != PROGRESS_STATUS.PROGRESS_STATUS_DONE)
                {
                    if (Actadlg.m_ps == PROGRESS_STATUS.PROGRESS_STATUS_CANCEL)
                    {
                        Actadlg.backgroundWorker.Pause(true);
                        Actadlg.m_bWandExit = true;
                        Actadlg.backgroundWorker.CancelAsync();
                        Actadlg.backgroundWorker.Pause(false);
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "Step2");

                    }
                    else
                    {
                        Actadlg.m_bWandExit = true;
                        Actadlg.backgroundWorker.CancelAsync();
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "Step3");
                    }

                    Userchanging = true;
                }
                else
                    UserChangingCloseWnd();

            }
            else
            {
                UserChangingCloseWnd();
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "breakAct()...done");
        }

        /// <summary>
        /// Uses the same decision as breakLotus, with backgroundWorker1. Outside the CANCEL state
        /// it also closes the dialog right after cancelling the worker.
        /// </summary>
        private void breakOutlook()
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "breakOutlook()...");
            if (Outlookadlg != null)
            {
                if (Outlookadlg.m_ps != PROGRESS_STATUS.PROGRESS_STATUS_DONE)
                {
                    if (Outlookadlg.m_ps == PROGRESS_STATUS.PROGRESS_STATUS_CANCEL)
                    {
                        Outlookadlg.backgroundWorker1.Pause(true);
                        Outlookadlg.m_bWandExit = true;
                        Outlookadlg.backgroundWorker1.CancelAsync();
                        Outlookadlg.backgroundWorker1.Pause(false);
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "Step2");

                    }
                    else
                    {
                        Outlookadlg.m_bWandExit = true;
                        Outlookadlg.backgroundWorker1.CancelAsync();
                        Outlookadlg.Close();
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "Step3");
                    }

                    Userchanging = true;
                }
                else
                    UserChangingCloseWnd();
            }
            else
            {
                UserChangingCloseWnd();
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "breakOutlook()...done");
        }
        #endregion
        #endregion
    }

}
