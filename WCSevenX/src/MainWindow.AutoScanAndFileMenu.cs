/*
 * Handles the main window's scanner auto-recognition callbacks, merges a front scan and a back
 * scan into one card, drives the logo prompt shown on the scanner, routes command IDs from other
 * parts to handlers, and runs the File and database menu actions. Recognition events are matched
 * against IDs queued in m_LastRecogIDs, and each match is consumed once. The window fields
 * m_lastRecogSide, m_lastScanCard and m_LastScanSide carry scan state from one event to the next.
 * HideLogo clears that state. Each modal database action stops Google sync, hides the logo and
 * sets IsLockAutoScan before its dialog opens, then undoes those steps in reverse order once the
 * dialog closes.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Threading;
using WCSQLDB;
using WSABaseUI;
using WSACategory;
using WSAImageView;
using WSAListView;
using WSAScanWzd;
using WSAUtilityUI;
using WSBGlobal;
using MiriVio;
using WSBScan;
using WSBSync;
using WSBSystem;
using WSBUtility;
namespace WCSevenX
{
	public partial class MainWindow : Window
	{
        #region private function
        /// <summary>
        /// Ends a Google sync run at the user's request. With no sync dialog, or with a finished
        /// one, the window closing path runs directly. Otherwise the worker is cancelled and
        /// Userchanging is set, so the CMRunSync handler closes the window after SyncingGoogle
        /// returns.
        /// </summary>
        private void breakGoogle()
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "breakGoogle()...");
            if (GoogleaDlg != null)
            {
                // SYNC_DONE means there is nothing left to cancel, so this branch goes straight to
                // the close path, the same as when no dialog exists.
                if (GoogleaDlg.m_ps == PROGRESS_STATUS.SYNC_DONE)
                {
                    UserChangingCloseWnd();
                }
                else
                {
                    // While in the SYNC_DEL state, the worker is paused around setting the exit
                    // flag and calling CancelAsync, and is unpaused before sync resumes. The other
                    // state sets the same flag and cancels without pausing.
                    if (GoogleaDlg.m_ps == PROGRESS_STATUS.SYNC_DEL)
                    {
                        StopSyncGoogle();
                        GoogleaDlg.backgroundWorker1.Pause(true);
                        GoogleaDlg.m_bWandExit = true;
                        GoogleaDlg.backgroundWorker1.CancelAsync();
                        GoogleaDlg.backgroundWorker1.Pause(false);
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "Step2");
                        ResumeSyncGoogle();
                    }
                    else
                    {
                        StopSyncGoogle();
                        GoogleaDlg.m_bWandExit = true;
                        GoogleaDlg.backgroundWorker1.CancelAsync();
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "Step3");
                        ResumeSyncGoogle();
                    }
                    // This flag is only set on the cancel paths. It defers the close until the
                    // sync command in MainWnd_OnCmdRecive checks it.
                    Userchanging = true;
                }
            }
            else
            {
                UserChangingCloseWnd();
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "breakGoogle()...done");
        }
        #endregion
        #region private function - auto scan
     /// <summary>
     /// Merges rBackCard into rFrontCard and saves the result. On success the back card is deleted.
     /// If the save fails, the front card is rolled back from a snapshot, and the three flags
     /// choose which images the rollback restores.
     /// </summary>
     private void MergeCard(WSCard rFrontCard, WSCard rBackCard, bool bUpdateImageLogo, bool bUpdateImageFront, bool bUpdateImageBack)
        {
            // A deep snapshot taken before the in-memory merge. It is the only way to undo the
            // merge if ModifyCard fails.
            WSCard LastCard = rFrontCard.Clone(true);

            // If the in-memory merge returns false, nothing is saved or shown, and the snapshot is
            // simply left unused.
            if (rFrontCard.MergeCard(rBackCard, false))
            {
                List<WCFieldID> rFieldIDs = new List<WCFieldID>();
                rFrontCard.GetAllFieldID(ref rFieldIDs);

                if (GetSystem().ModifyCard(rFrontCard, false, true))
                {
                    // A failed delete only shows a message. The merged front card is already
                    // saved, so the back card stays as a separate record.
                    if (!GetSystem().DeleteCard(rBackCard, false, true))
                    {
                        GetSystem().ShowMessageBox("fail", MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                    }
                    if (LastCard != null)
                    {
                        // Once the merge is saved, the snapshot is no longer needed and is
                        // released with WasteCard.
                        LastCard.WasteCard();
                    }
                    GetSystem().GetGlobalObj().CardCollection.Update(rFrontCard);

                }
                else
                {
                    // Rollback path: the front card's fields are put back from the snapshot, and
                    // the collection is refreshed so the UI does not show the unsaved merge.
                    rFrontCard.UpdateCard(LastCard, bUpdateImageLogo, bUpdateImageFront, bUpdateImageBack);
                    GetSystem().GetGlobalObj().CardCollection.Update(rFrontCard);
                    GetSystem().ShowMessageBox("fail", MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                }
            }
        }
        /// <summary>
        /// Handles a finished recognition. When the previous card was a front side, the project is
        /// double-sided and this result is the back side, the back card is merged into the stored
        /// front card. The handler then records this result's side and card ID for the next event.
        /// </summary>
        private void MainWindow_OnCardRecoged(object sender, CardEventArgs e)
        {
            // While a modal action holds the auto-scan lock, results are dropped entirely, and
            // their IDs stay in m_LastRecogIDs.
            if (GetSystem().GetGlobalObj().IsLockAutoScan)
                return;

            bool bFind = false;
            // Only IDs this window queued are handled. A matching ID is removed so that the same
            // result is never processed twice. The break right after Remove ends the loop before
            // the enumerator advances over the changed list.
            foreach (ulong RecogID in m_LastRecogIDs)
            {
                if (RecogID == e.ulRecogID)
                {
                    m_LastRecogIDs.Remove(RecogID);
                    bFind = true;
                    break;
                }
            }
            if (bFind)
            {
                if (e.rCardList != null)
                {
                    if (e.rCardList.Count > 0)
                    {
                        WSCard Card = e.rCardList[0];
                        WSCard rOldCard = null;
                        // Example: a front scan stores card A, so m_lastRecogSide is Front and
                        // m_lastScanCard is A. Next a back scan produces card B with CardSide
                        // Back. A is found by ID and B is merged into it. A result that is not a
                        // back side skips the merge but still reaches the logo step below.
                        if ((m_lastRecogSide == ScanSideLogo.Side_Logo_Front) && (GetSystem().GetCurrProject().ScanSide == ScanSide.SS_DOUBLE) && (!String.IsNullOrEmpty(m_lastScanCard)))
                        {
                            if (e.CardSide == ScanSideLogo.Side_Logo_Back)
                            {
                                // The front card is looked up again by CardID in the live
                                // collection, because only the ID was kept. If the card is no
                                // longer there, no merge happens.
                                foreach (WSCard sCard in GetSystem().GetGlobalObj().CardCollection.CardCollection)
                                {
                                    if (sCard.CardID == m_lastScanCard)
                                    {
                                        rOldCard = sCard;
                                        break;
                                    }
                                }
                                if (rOldCard != null)
                                    MergeCard(rOldCard, Card, true, true, true);
                            }

                            // Inside this block m_lastRecogSide is still Front and the project is
                            // double-sided, so the inner checks reduce to the lock, direct scan
                            // and scanner presence. When these hold, the front-side logo is shown
                            // again.
                            if (!GetSystem().GetGlobalObj().IsLockAutoScan && (e.IsDirectScan == true))
                            {
                                if (GetSystem().GetCurrProject().ScanSide == ScanSide.SS_DOUBLE) //双面
                                {
                                    if (IsScanExist())
                                    {
                                        if (m_lastRecogSide == ScanSideLogo.Side_Logo_Front)
                                            GetSystem().GetScan().ShowLogo(ScanSideLogo.Side_Logo_Front);
                                    }
                                }
                            }
                        }
                        // This runs after the merge. The side and ID recorded here are the current
                        // result's, including the back card's ID after a merge.
                        m_lastRecogSide = e.CardSide;
                        m_lastScanCard = Card.CardID;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a card inserted without the double-sided merge. It counts the card, notifies the
        /// category counters and records the side and card ID. It then sets the scanner logo, and
        /// that logo step runs even when the event ID was not one this window queued.
        /// </summary>
        private void MainWindow_OnCardInserted(object sender, CardEventArgs e)
        {
            bool bFind = false;
            // This uses the same one-shot ID consumption as the recognition handler. There is no
            // IsLockAutoScan check before it, so inserts are counted even while locked.
            foreach (ulong RecogID in m_LastRecogIDs)
            {
                if (RecogID == e.ulRecogID)
                {
                    m_LastRecogIDs.Remove(RecogID);
                    bFind = true;
                    break;
                }
            }
            if (bFind)
            {
                GetSystem().GetGlobalObj().GetActiveCtrol().PlusCount();
                if (e.rCardList.Count > 0)
                {
                    WSCard Card = e.rCardList[0];
                    m_lastRecogSide = e.CardSide;
                    m_lastScanCard = Card.CardID;

                }
                WSSystem.GetSystem().GetEvent().NotifyUpdateAllCategoryNumber(this, null);
            }
            // Logo choice for double-sided direct scans. If IsFireball is set, the logo is
            // cleared. Otherwise, after a front side, Side_Logo_Agin is shown; after any other
            // side, the Front logo is shown. Example: front inserted gives Agin, then back
            // inserted gives Front.
            if (!GetSystem().GetGlobalObj().IsLockAutoScan && (e.IsDirectScan == true))
            {
                if (GetSystem().GetCurrProject().ScanSide == ScanSide.SS_DOUBLE) //双面
                {
                    if (IsScanExist())
                    {
                        if (IsFireball)
                            GetSystem().GetScan().ShowLogo(ScanSideLogo.Side_Logo_Nothing);
                        else
                        {
                            if (m_lastRecogSide == ScanSideLogo.Side_Logo_Front)
                                GetSystem().GetScan().ShowLogo(ScanSideLogo.Side_Logo_Agin);
                            else
                                GetSystem().GetScan().ShowLogo(ScanSideLogo.Side_Logo_Front);
                        }
                    }
                }
            }
        }

        #endregion

        #region private function - timer for auto runing
        /// <summary>
        /// A one-shot timer. It is stopped first so that it cannot fire again while the logo is
        /// being hidden.
        /// </summary>
        private void m_TimerCheckScan_Tick(object sender, EventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "m_TimerCheckScan_Tick()...");
            m_TimerCheckScan.Stop();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...done");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "m_TimerCheckScan_Tick()...done");
        }
        #endregion

        #region private function - timer for auto runing
        /// <summary>
        /// Hides the scanner logo and clears the scan-side state. With no scanner present, it does
        /// nothing, and the state is left as it is.
        /// </summary>
        private void HideLogo()
        {
            if (IsScanExist())
            {
                m_System.GetScan().HideLogo();
                m_LastScanSide = ScanSideLogo.Side_Logo_Nothing;
                // Clearing the last card ID stops a later back-side result from being merged into
                // a stale front card, because the merge requires this value to be non-empty.
                m_lastScanCard = null;
            }
        }
        #endregion
        #region private function - transaction
        /// <summary>
        /// Picks which side the next scan should be. Double-sided projects alternate based on
        /// m_LastScanSide: after Front comes Back, and after Back, FrontAndBack, Nothing or any
        /// other value comes Front. Every other project mode returns FrontAndBack.
        /// </summary>
        private ScanSideLogo GetCurrScanSide()
        {
            switch (GetSystem().GetCurrProject().ScanSide)
            {
                case ScanSide.SS_DOUBLE:
                    switch (m_LastScanSide)
                    {
                        case ScanSideLogo.Side_Logo_Front:
                            return ScanSideLogo.Side_Logo_Back;
                        case ScanSideLogo.Side_Logo_Back:
                            return ScanSideLogo.Side_Logo_Front;
                        case ScanSideLogo.Side_Logo_FrontAndBack:
                            return ScanSideLogo.Side_Logo_Front;
                        case ScanSideLogo.Side_Logo_Nothing:
                            return ScanSideLogo.Side_Logo_Front;
                        default:
                            return ScanSideLogo.Side_Logo_Front;
                    }
                case ScanSide.SS_SINGLE:
                    return ScanSideLogo.Side_Logo_FrontAndBack;
                case ScanSide.SS_NONE:
                    return ScanSideLogo.Side_Logo_FrontAndBack;
                default:
                    return ScanSideLogo.Side_Logo_FrontAndBack;
            }
        }

        /// <summary>
        /// Queues one scanned image for automatic recognition. The file is always sent as the front
        /// file with an empty back file, and ScanSide chooses only the recognition language and the
        /// side logo. The ulong that comes back is whatever AutoRecogCardtoDB returns.
        /// </summary>
        private static ulong AddCurrCardToReg(string strFileName, ScanSideLogo ScanSide, bool bInsertToDB,string scannerName)
        {
            WSBSystem.XRecogParam RecogParam = new WSBSystem.XRecogParam();
            RecogParam.ScanSideLogo = ScanSide;
            RecogParam.FrontFile = strFileName;
            RecogParam.BackFile = "";
            RecogParam.IsDirectScan = true;
            RecogParam.IsAutoRecog = true;
            // A back-side image is recognised with the project's back language. Every other side
            // value uses the front language.
            if (ScanSide == ScanSideLogo.Side_Logo_Back)
                RecogParam.FrontCharset = WSSystem.GetSystem().GetCurrProject().LangBack;
            else
                RecogParam.FrontCharset = WSSystem.GetSystem().GetCurrProject().LangFront;
            RecogParam.IsInsertToDB = bInsertToDB;
            // The target category and label are taken from the collection's current state when the
            // call is made, not from the scan.
            RecogParam.CateID = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentAddCategoryID();
            RecogParam.LabelID = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();
            RecogParam.Success = false;
            RecogParam.AddCardSource= MatomoAnalytics.PADD_CARD_SOURCE.Scan;
            RecogParam.SourceName = scannerName;
            return WSSystem.GetSystem().AutoRecogCardtoDB(RecogParam, false);
        }
        /// <summary>
        /// Queues a two-sided scan from a document feeder. Both files go in one request, each with
        /// its own language, and the card is always inserted into the database. Unlike the
        /// single-file overload, no side logo is set here.
        /// </summary>
        private static ulong AddCurrCardToReg(string frontFile, string backFile,string scannerName)
        {
            WSBSystem.XRecogParam RecogParam = new WSBSystem.XRecogParam();

            RecogParam.FrontFile = frontFile;
            RecogParam.BackFile = backFile;
            RecogParam.FrontCharset = WSSystem.GetSystem().GetCurrProject().LangFront;
            RecogParam.BackCharset = WSSystem.GetSystem().GetCurrProject().LangBack;
            RecogParam.IsDirectScan = true;
            RecogParam.IsAutoRecog = true;
            RecogParam.IsInsertToDB = true;
            RecogParam.Success = false;
            RecogParam.CateID = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentAddCategoryID();
            RecogParam.LabelID = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();
            RecogParam.AddCardSource = MatomoAnalytics.PADD_CARD_SOURCE.ScanADF;
            RecogParam.SourceName = scannerName;

            return WSSystem.GetSystem().AutoRecogCardtoDB(RecogParam, false);
        }
        /// <summary>
        /// Both selection and data changes re-run the same check that enables or disables commands,
        /// so the menu state tracks the current card set.
        /// </summary>
        private void MainWindow_OnCardSelectedChange(object sender, WSBSystem.CardSelectChangeEventArgs e)
        {
            DetermentEnableSatus();
        }

        private void MainWindow_OnCardDataChange(object sender, EventArgs e)
        {
            DetermentEnableSatus();
        }
        #endregion

        #region private function - 跨執行緒處理

        /// <summary>
        /// Runs on a worker thread. It waits, then runs the stored command on the UI thread through
        /// the Dispatcher. The wait lets the calling handler return before the mail dialog opens.
        /// </summary>
        private void ThreadToCmd()
        {
           
            Thread.Sleep(155);   // 為了 light box 時作法所要的等候時間
            // The handler is added lazily, and only when there are no subscribers, so repeated
            // sends do not stack duplicate handlers.
            if (OnDoCommandReciv == null)
            {
                OnDoCommandReciv += DoCmdMainWnd_OnCmdRecive;
            }
            // Dispatcher.Invoke blocks this worker until the UI thread has run the handler.
            // m_recCmd is read at this point, so it holds whatever command was stored last.
            if(OnDoCommandReciv != null)
                this.Dispatcher.Invoke(OnDoCommandReciv, this, m_recCmd);
        }
        #endregion
        #region private function - EventHandler

        /// <summary>
        /// Receives commands that were deferred through ThreadToCmd. Only the send-mail command is
        /// handled; any other ID is ignored.
        /// </summary>
        private void DoCmdMainWnd_OnCmdRecive(object sender, CmdReciveEventArgs e)
        {
            switch (e.ID)
            {
                case CMDID.CMSendMail:
                    {
                   
                        GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.SendMail);

                        SendMailType mailType = (SendMailType)e.Param;
                        UI_DataRange range= (UI_DataRange)e.lParam;
                        List<MiriVio.WSCard> vcard= null;
                        // lParam carries the data range. Selected sends only the selected cards,
                        // and every other range value sends all cards in the current collection.
                        switch (range)
                        {
                            case UI_DataRange.UIDR_Selected:
                                vcard = GetSystem().GetGlobalObj().CardCollection.GetSelectCards(false);
                                break;
                            default:
                                vcard = new List<WSCard>();
                                GetSystem().GetGlobalObj().CardCollection.GetCollectionCards(ref vcard);
                                break;
                        }
                       
                        // The dialog is opened with an empty user address and with copying to the
                        // user's own address turned off.
                        string userMail = "";
                        bool ccMyEmail = false;
                        SendMailDlg dlg = new SendMailDlg(vcard,ccMyEmail, userMail);
                        dlg.Owner = this;
                        dlg.ShowDialog();
                    }
                    break;
              
            }
        }
        /// <summary>
        /// The central command router for this window. It switches on e.ID, unpacks Param and
        /// lParam according to each command, and calls the matching handler. Unknown IDs fall
        /// through, and only the two log lines run.
        /// </summary>
        private void MainWnd_OnCmdRecive(object sender, CmdReciveEventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "MainWnd_OnCmdRecive()...");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "e.ID : " + e.ID.ToString());
            switch (e.ID)
            {
                case CMDID.CMSWitchView: //編輯模式
                    {
                        ViewMode Mode = (ViewMode)e.Param;
                        SwitchViewMode(Mode, (EditCmd)e.lParam);
                    }
                    break;
                case CMDID.CMOpenGoogleAddress: //見面圖
                    OnGoogleMap(sender, e);
                    break;
                case CMDID.CMSendMail:
                    {
                        // Send-mail is not opened here. The event is stored and a worker thread is
                        // started, and that thread later marshals it back to the UI thread.
                        m_recCmd = e;
                        Thread etdbThread = new Thread(ThreadToCmd);
                        etdbThread.Start();
                    }
                    break;
                case CMDID.CMOpenWeb: //上網找
                    OnOpenWebSite(sender, e);
                    break;
                case CMDID.CMSkype://傳到skype
                    Skype_Click(this, null);
                    break;
                case CMDID.CMRoutePlan:
                    {
                        MultiPathWizard dlg = new MultiPathWizard();
                        dlg.Owner = this;
                        dlg.ShowDialog();
                    }
                    break;
                case CMDID.CMMergeCard: //合併名片
                    OnMergeCard(sender, e);
                    break;
                case CMDID.CMSeparateCard: //拆開名片
                    OnSeparateCard(sender, e);
                    break;
                case CMDID.CMExportCard: //資料轉 Excel
                    UI_DataRange Range = (UI_DataRange)e.Param;
                    OnDataExchange(SNSupportFunc.SF_EXPORT, Range);
                    break;
                case CMDID.CMDeleteCard: //刪除名片
                    OnDeleteCard(sender, e);
                    break;
                case CMDID.CMPasteCard: //黏貼名片 
                    OnPasteCard(sender, e);
                    break;
                case CMDID.CMRestoreCard:
                    OnRestoreCard(sender, e);
                    break;
                case CMDID.CMMakeUnEdit: //打包名片
                    OnMakeUnEdit(sender, e);
                    break;
                case CMDID.CMMakeEdit:  //取消打包
                    OnMakeEdit(sender, e);
                    break;
                case CMDID.CMDDisplayOpt: // 設定
                    DislpayOption((OptionID)e.Param, e.lParam);
                    break;
                case CMDID.CMGoogleSetting: // Google設定
                    // The setting result is written back into the event's Param, so the sender
                    // reads the outcome from the same args object.
                    e.Param = DisplayGoogleSetting(false);
                    break;
                case CMDID.CMSetCategory: //   列別設定
                    SetCategory();
                    break;
                case CMDID.CMChangeLabel:
                    ChangeLabel();
                    break;
                case CMDID.CMPrjoectOperate:
                    {
                        // Param is a Boolean: true closes the project, false opens one. The open
                        // path initialises the project and then checks its init result and
                        // database format, in that order.
                        if ((Boolean)e.Param) // close
                        {
                            CloseProject();
                        }
                        else // open
                        {
                            ER_InitSys rInitResult = GetSystem().InitialProject(this, true);
                            CheckProjectInit(rInitResult);
                            CheckDBFmt();
                        }
                    }
                    break;
                case CMDID.CMCheckProject:
                    StartGetDeviceRegisterstatus();
                    break;
                case CMDID.CMSearchSocialNetwork:
                    SN_TYPE sn_type = (SN_TYPE)e.Param;
                    // Only the four listed networks are handled. Any other SN_TYPE value does
                    // nothing.
                    switch (sn_type)
                    {
                        case SN_TYPE.SN_FACEBOOK:
                            OnSearchFacebook(this, null);
                            break;
                        case SN_TYPE.SN_LINKEDIN:
                            OnSearchLinkin(this, null);
                            break;
                        case SN_TYPE.SN_TWITER:
                            OnSearchTwitter(this, null);
                            break;
                        case SN_TYPE.SN_SWEIBO:
                            OnSearchSWeibo(this, null);
                            break;
                    }
                    break;
                case CMDID.CMBackMainView:
                    OnBackMainView();
                    break;
                case CMDID.CMScanWizard:
                    ScanFuncType scanType = (ScanFuncType)e.Param;
                    RunScanWizard();
                    break;
                case CMDID.CMHideScanLogo:
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...");
                    HideLogo();
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...done");
                    break;
                case CMDID.CMRunSync:
                    // lParam holds the auto-start flag and Param holds the target application,
                    // which is also kept in m_SyncType. Applications other than the five listed do
                    // nothing.
                    bool bAutoStart = (bool)e.lParam;
                    m_SyncType = (APPID)e.Param;
                    switch ((APPID)e.Param)
                    {
                        case APPID.Google:
                            SyncingGoogle(bAutoStart);
                            // If breakGoogle asked for a close while sync was running, the close
                            // happens here, after SyncingGoogle returns.
                            if (Userchanging)
                            {
                                UserChangingCloseWnd();
                            }
                            break;
                        case APPID.Outlook:
                            OnFileSyncOutlook(this, null);
                            break;
                        case APPID.ACT: // ACT 同步
                            OnFileSyncAct(this, null);
                            break;
                        case APPID.LotusNote: // Lotus Note 同步
                            OnFileSyncLotusNote(this, null);
                            break;
                        case APPID.SaleForce:
                            OnFileSyncSaleForce(this, null);
                            break;
                        
                       
                    }
                    break;
                case CMDID.CMShowHint:
                    // A Param that is not a string clears the hint instead of leaving the old text
                    // on screen.
                    string strtip = e.Param as string;
                    if (strtip != null)
                        stHint.Content = strtip;
                    else
                        stHint.Content = "";
                    break;
                case CMDID.CMUpdateSyncStatus:
                    XBSyncStatus xss = (XBSyncStatus)e.Param;
                    string strTip = e.lParam as string;
                    EventSyncStatusArgs eArgs = new EventSyncStatusArgs();
                    eArgs.status = xss;
                    eArgs.strMsg = strTip;
                    // The status change goes through the Dispatcher so that it runs on the UI
                    // thread, whichever thread raised the command.
                    this.Dispatcher.Invoke(OnSyncStatusChange, this, eArgs);
                    break;
                case CMDID.CMCheckGoogleSyncEnable:
                    {
                        CheckGoogleSync();
                    }
                    break;
                case CMDID.CM_GoogleSyncWork:
                    {
                        GoogleSyncWork work = (GoogleSyncWork)e.Param;
                        GoogleSyncCmd(work);
                    }
                    break;
                case CMDID.CMEnableCompareResult:
                    {
                        bool bEnable = (bool)e.Param;
                        EnableCompareResult(bEnable);
                    }
                    break;
                case CMDID.CM_ShowActionPanel:
                    {
                        bool bEnable = (bool)e.Param;
                        // The flag is stored first, because UpdateActionPanel reads it to decide
                        // how to lay out the panel.
                        IsShowActionPanel = bEnable;
                        UpdateActionPanel();
                    }
                    break;
                case CMDID.CMSkypeAction:
                    {
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "CMSkypeAction 1");
                        SkypeActionParam parm = (SkypeActionParam)e.Param;
                        string data = parm.strPhoneID;
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "CMSkypeAction " + parm.ToString());
                        bool bFix = false;
                        WSASkypeImp Skype = new WSASkypeImp();
                        Skype.ParentWnd = this;
                        // With no Skype available, this break leaves the outer switch early. No
                        // action is attempted, and only the final log line still runs.
                        if (Skype.HasSkype == false)
                            break;
                        switch (parm.act) // 執行動作
                        {
                            case SkypeAction.SA_CALL_ID:
                                Skype.CallID(parm.strPhoneID);
                                break;
                            case SkypeAction.SA_CALL_PHONE:
                                // For calls and SMS, the number may be adjusted by reference. The
                                // possibly changed number and the fix flag are stored back into
                                // parm.
                                Skype.CallPhone(ref data, ref bFix);
                                parm.bFix = bFix;
                                parm.strPhoneFix = data;
                                break;
                            case SkypeAction.SA_MSG:
                                Skype.SendMsg(parm.strPhoneID);
                                break;
                            case SkypeAction.SA_SMS:
                                Skype.SendSMS(ref data, ref bFix);
                                parm.bFix = bFix;
                                parm.strPhoneFix = data;
                                break;
                        }
                        Skype = null;
                    }
                    break;
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "MainWnd_OnCmdRecive()...done");
        }
        #endregion


        /// <summary>
        /// Updates the shared Google-syncing flag and the status bar from one sync status. Error,
        /// standby and disable clear the flag, and syncing sets it. Any other status leaves the
        /// flag as it is but is still shown in the status bar.
        /// </summary>
        public void SetsSyncStatus(XBSyncStatus xss, string strTipMsg)
        {
            
            switch(xss)
            {
                case XBSyncStatus.XSS_ERROR:
                case XBSyncStatus.XSS_STANDBY:
                case XBSyncStatus.XSS_DISABLE:
                    GetSystem().GetGlobalObj().IsGoogleSyncing = false;
                    break;
                case XBSyncStatus.XSS_SYNCING:
                    GetSystem().GetGlobalObj().IsGoogleSyncing = true;
                    break;
            }
            stSyncStatus.SetStatus(xss, strTipMsg);
        }

        /// <summary>
        /// Opens the detail view for a new card through the command path. If there is no system
        /// object, or if the disk-space check fails, nothing happens.
        /// </summary>
        private void OnFileNewCard(object sender, EventArgs e)
		{
            if (GetSystem() == null)
                return;
            if (!GetSystem().CheckDiskFreeSpace(Window.GetWindow(this)))
                return;
            
		    GetSystem().GetCommand().RunSwitchViewMode(ViewMode.VM_DETAIL, EditCmd.EC_NEWCARD);
		}
        /// <summary>
        /// Opens the digital signature dialog while scanning and sync are held. If the dialog is
        /// accepted, the current card opens for editing. IsEmailRecog stays true on that path and
        /// is cleared only when the dialog is cancelled.
        /// </summary>
        private void OnFileDigitalSignture(object sender, EventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnFileDigitalSignture()...");
            if (!GetSystem().CheckDiskFreeSpace(Window.GetWindow(this)))
                return;
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...done");
            // IsLockAutoScan makes the recognition handler drop results while the modal dialog is
            // open. It is cleared before sync resumes.
            GetSystem().GetGlobalObj().IsLockAutoScan = true;
            GetSystem().GetGlobalObj().IsEmailRecog = true;
            StopSyncGoogle();
           
            DigitalSigntureDlg dlg = new DigitalSigntureDlg();
            dlg.Owner = this;
            dlg.ShowDialog();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnFileDigitalSignture_Step1");
            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnFileDigitalSignture_Step2");
            ResumeSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnFileDigitalSignture_Step3");
            if (dlg.DialogResult == true)
            {
                SwitchViewMode(ViewMode.VM_DETAIL, EditCmd.EC_CURRENT_CARD_EDIT);
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnFileDigitalSignture_Step4");
            }
            else
                GetSystem().GetGlobalObj().IsEmailRecog = false;
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnFileDigitalSignture()...done");
        }

		/// <summary>
		/// Same guards as a new card, but opens the editor in the mode for a new card from the same
		/// company.
		/// </summary>
		private void OnFileNewSameCompanyCard(object sender, EventArgs e)
		{
            if (GetSystem() == null)
                return;
            if (!GetSystem().CheckDiskFreeSpace(Window.GetWindow(this)))
                return;
            
		    GetSystem().GetCommand().RunSwitchViewMode(ViewMode.VM_DETAIL, EditCmd.EC_NEW_SAME_COMPANY_CARD);
		}

        /// <summary>
        /// These three category actions are passed to the category panel, and do nothing when the
        /// panel does not exist.
        /// </summary>
        private void OnFileNewCategory(object sender, EventArgs e)
        {
            if (plCategory != null)
            {
                plCategory.AddItem();
            }
        }

        private void OnFileReNameCategory(object sender, EventArgs e)
        {
            if (plCategory != null)
            {
                plCategory.ModifyItem();
            }
        }

        private void OnFileDelCategory(object sender, EventArgs e)
        {
            if (plCategory != null)
            {
                plCategory.DeleteItem();
            }
        }

        /// <summary>
        /// Both create commands make a new project and differ only in the tree mode passed to
        /// CreateProject.
        /// </summary>
        private void OnDBCreateNewMLSC(object sender, EventArgs e)
        {
            CreateProject(UI_TREEMODE.UTM_MLayerSCate, true);
        }
        private void OnDBCreateNewSLMC(object sender, EventArgs e)
        {
            CreateProject(UI_TREEMODE.UTM_SLayerMCate, true);
        }
        /// <summary>
        /// Changes the project path in a modal dialog while scanning and sync are held. Afterwards
        /// the recent-project list and the displayed name are refreshed, because either may have
        /// changed.
        /// </summary>
        private void OnDBSaveAs(object sender, EventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBSaveAs()...");
            StopSyncGoogle();

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...done");
            GetSystem().GetGlobalObj().IsLockAutoScan = true;
            WSAUtilityUI.ChangePathDlg dlg = new WSAUtilityUI.ChangePathDlg();
            dlg.Owner = this;
            dlg.ShowDialog();
            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            UpdateRecentPorject();
            UpdateProjectName();
            ResumeSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBSaveAs()...done");

        }

        /// <summary>
        /// Opens an existing project chosen by the user. Sync is stopped and auto-scan is locked
        /// for the whole open.
        /// </summary>
        private void OnDBOpenExist(object sender, EventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenExist()...");
            StopSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...done");
            GetSystem().GetGlobalObj().IsLockAutoScan = true;
            OpenProject(true, true, null);
            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            ResumeSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenExist()...done");

        }

        /// <summary>
        /// Opens a project from the recent list. The current project is closed before the path is
        /// resolved. If the index cannot be resolved, nothing is reopened and the window is left
        /// with no open project.
        /// </summary>
        private void OnDBOpenRecent(object sender, EventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenRecent1");
            StopSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenRecent2");

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...done");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenRecent3");

            GetSystem().GetGlobalObj().IsLockAutoScan = true;
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenRecent4");

            string sPath = null;
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenRecent4a");
            MenuItem mi = sender as MenuItem;
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenRecent4b");
            CloseProject();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenRecent5");
            if (mi != null)
            {
                // The menu item's Uid holds its index in the registry project list. A Uid that is
                // not a number makes Int32.Parse throw. An index at or beyond the list's count
                // leaves sPath null, so OpenProject is skipped.
                string strIndex = mi.Uid;
                int nIndex = Int32.Parse(strIndex);
                string Header = mi.Header.ToString();
                List<ProjectReg> rPorjectList = SystemRegKey.GetProjectList();
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenRecent5a");
                if (rPorjectList != null)
                {
                    if (nIndex < rPorjectList.Count)
                    {
                        sPath = rPorjectList[nIndex].Path;
                    }
                }
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenRecent5b");
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenRecent6a");
            if (!String.IsNullOrEmpty(sPath))
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenRecent6b");
                OpenProject(true, false, sPath);
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenRecent6c");
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenRecent7");

            // The auto-scan lock and sync are restored whether or not a project was opened.
            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenRecent8");
            ResumeSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBOpenRecent9");

        }

        /// <summary>
        /// Backup and restore each follow the same pattern: stop sync, hide the logo, lock
        /// auto-scan, show the modal dialog, unlock, then resume sync.
        /// </summary>
        private void OnDBBackup(object sender, EventArgs e)
        {

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBBackup()...");
            StopSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...done");
            GetSystem().GetGlobalObj().IsLockAutoScan = true;
            WSAUtilityUI.DBBackupDlg dlg = new DBBackupDlg();
            dlg.Owner = this;
            dlg.ShowDialog();
            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            ResumeSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBBackup()...done");
        }

        private void OnDBRestore(object sender, EventArgs e)
        {

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBRestore()...");
            StopSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...done");
            GetSystem().GetGlobalObj().IsLockAutoScan = true;
            WSAUtilityUI.DBRestoreDlg dlg = new WSAUtilityUI.DBRestoreDlg();
            dlg.Owner = this;
            dlg.ShowDialog();
            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            ResumeSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "OnDBRestore()...done");
        }
    }
}
