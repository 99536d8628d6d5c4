/*
 * Menu and toolbar handlers of the main window that open modal dialogs for database, sync,
 * import/export and card operations, plus the gate for Google background sync and view-mode
 * switching. Most handlers follow one bracket: StopSyncGoogle, HideLogo, set the global
 * IsLockAutoScan flag, show a dialog owned by this window, then clear the flag and call
 * ResumeSyncGoogle. Because ShowDialog blocks, the flags stay set for as long as the dialog is
 * open. The shared state is m_bStopGoogleSync, which blocks background Google runs while a
 * foreground operation is open, and the global IsGoogleSyncing flag, which marks a background run
 * as claimed. The sync handlers also check Userchanging after their dialog and, when it is set,
 * close the main window through UserChangingCloseWnd.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using WCSQLDB;
using WSABaseUI;
using WSAEdit;
using WSAImageView;
using WSAListView;
using WSAUtilityUI;
using WSBGlobal;
using MiriVio;
using WSBSync;
using WSBSyncAPP;
using OutlookExport;
using WSBSystem;
using WSBUtility;
using Timer = System.Timers.Timer;

namespace WCSevenX
{
  public partial class MainWindow : Window
  {
    #region OnDB...

    /// <summary>
    /// Pauses Google sync and auto-scan around the modal ChangePathDlg, then runs
    /// UpdateRecentPorject and UpdateProjectName while auto-scan is still locked, and releases
    /// auto-scan and sync only after both have run.
    /// </summary>
    private void OnDBChangePath(object sender, EventArgs e)
    {
        const string cmdMsg = nameof(OnDBChangePath) + "()...";
        const string succMsg = nameof(OnDBChangePath) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);
      StopSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
      HideLogo();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
      GetSystem().GetGlobalObj().IsLockAutoScan = true;
      ChangePathDlg wndChangePath = new ChangePathDlg();
      wndChangePath.Owner = this;
      wndChangePath.ShowDialog();
      UpdateRecentPorject();
      UpdateProjectName();
      GetSystem().GetGlobalObj().IsLockAutoScan = false;
      ResumeSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
    }

    /// <summary>
    /// Uses the same pause bracket as OnDBChangePath around the modal EmptyDBDlg, with no refresh
    /// step afterwards.
    /// </summary>
    private void OnDBEmptyAll(object sender, EventArgs e)
    {
        const string cmdMsg = nameof(OnDBEmptyAll) + "()...";
        const string succMsg = nameof(OnDBEmptyAll) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);
      StopSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
      HideLogo();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
      GetSystem().GetGlobalObj().IsLockAutoScan = true;
      EmptyDBDlg wndEmptyDB = new EmptyDBDlg();
      wndEmptyDB.Owner = this;
      wndEmptyDB.ShowDialog();
      GetSystem().GetGlobalObj().IsLockAutoScan = false;
      ResumeSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
    }

    /// <summary>
    /// Uses the same pause bracket around the modal WSPasseordDlg.
    /// </summary>
    private void OnDBSetPassword(object sender, EventArgs e)
    {
        const string cmdMsg = nameof(OnDBSetPassword) + "()...";
        const string succMsg = nameof(OnDBSetPassword) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);
      StopSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
      HideLogo();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
      GetSystem().GetGlobalObj().IsLockAutoScan = true;
      WSPasseordDlg wndPassword = new WSPasseordDlg();
      wndPassword.Owner = this;
      wndPassword.ShowDialog();
      GetSystem().GetGlobalObj().IsLockAutoScan = false;
      ResumeSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
    }

    #endregion

    #region Sync

    /// <summary>
    /// Sets the stop flag before asking the running syncer to stop, so a later background call to
    /// SyncingGoogle sees m_bStopGoogleSync and returns without starting. When m_GoogleSync is
    /// null, only the flag changes.
    /// </summary>
    private void StopSyncGoogle()
    {
      m_bStopGoogleSync = true;
      if(m_GoogleSync != null)
      {
        m_GoogleSync.StopSync();
      }
    }

    /// <summary>
    /// Clears the stop flag only and starts nothing, so background runs begin again only at the
    /// next SyncingGoogle(false) call.
    /// </summary>
    private void ResumeSyncGoogle()
    {
      m_bStopGoogleSync = false;
    }

    /// <summary>
    /// Runs Google sync either in the foreground with a progress dialog (bShowUI true) or in the
    /// background (false). Both modes need an open project and sync settings. The background mode
    /// also needs IsBackGroundavailbe and a clear m_bStopGoogleSync. The foreground mode calls
    /// StopSyncGoogle itself, and nothing in this method clears m_bStopGoogleSync, so after a
    /// foreground run later background calls return early until ResumeSyncGoogle runs.
    /// </summary>
    private void SyncingGoogle(bool bShowUI = true)
    {
        var strLog = nameof(SyncingGoogle) + "()... bShowUI=" + bShowUI;
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, strLog);

      // Check Project is open or not
      if(GetSystem().GetCurrProject() == null) return;

      if(GetSystem().GetSyncSetting() == null) return;

      if(!bShowUI)
      {
        if(!GetSystem().GetSyncSetting().GoogleSetting.IsBackGroundavailbe)
          return;
      }
      // If a run is already marked in the global flag, the call ends here in both modes, before
      // anything is locked or claimed.
      if(GetSystem().GetGlobalObj().IsGoogleSyncing) return;

      if(bShowUI)
        StopSyncGoogle();
      else
      {
        if(m_bStopGoogleSync) return;
      }

      // Only the background mode claims the global flag. Each early return below resets it, so a
      // run that fails before starting does not leave the flag set.
      if(!bShowUI)
        GetSystem().GetGlobalObj().IsGoogleSyncing = true;

      if(GetSystem().GetSyncSetting() == null)
      {
        GetSystem().GetGlobalObj().IsGoogleSyncing = false;
        return;
      }

      string suID = GetSystem().GetSyncSetting().GoogleSetting.ID;
      // When the account ID is empty, DisplayGoogleSetting is given bShowUI, and a false result
      // ends the call with the flag reset.
      if(string.IsNullOrEmpty(suID))
      {
        if(!DisplayGoogleSetting(bShowUI))
        {
          GetSystem().GetGlobalObj().IsGoogleSyncing = false;
          return;
        }
      }

      if(bShowUI)
      {
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
        HideLogo();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
      }

      // Auto-scan stays locked for the rest of the run. In the background mode that covers only
      // the StartSync call; in the foreground mode it covers the whole modal dialog.
      GetSystem().GetGlobalObj().IsLockAutoScan = true;

      if(!bShowUI)
      {
        if(m_GoogleSync != null)
        {
          // GetSystem().IsGoogleSyncing is a different property from the global-object flag
          // claimed above. StartSync(false) runs only when that property is false; otherwise the
          // claim on the global flag is released.
          if(!GetSystem().IsGoogleSyncing)
          {
            m_GoogleSync.StartSync(false);
          }
          else
            GetSystem().GetGlobalObj().IsGoogleSyncing = false;
        }
        else
          GetSystem().GetGlobalObj().IsGoogleSyncing = false;
      }
      else
      {
        // GoogleaDlg refers to the dialog only while ShowDialog blocks and is set back to null
        // once it closes.
        GoogleaDlg = new SyncProcDlg(false);
        GoogleaDlg.Owner = this;
        GoogleaDlg.ShowDialog();
        GoogleaDlg = null;
        // After the dialog closes, the status bar shows standby when IsBackGroundSync is set and
        // disabled otherwise.
        if(GetSystem().GetSyncSetting().GoogleSetting.IsBackGroundSync)
          SetsSyncStatus(XBSyncStatus.XSS_STANDBY,
                         GetString(MLG_MAINFRAME.strID.ID_GOOGLE_SYNC_WORKING));
        else
          SetsSyncStatus(XBSyncStatus.XSS_DISABLE,
                         GetString(MLG_MAINFRAME.strID.ID_GOOGLE_SYNC_NOT_ACTIVE));
      }

      GetSystem().GetGlobalObj().IsLockAutoScan = false;
      // If a user change is pending, the main window is closed once the sync has finished.
      if(Userchanging)
      {
        UserChangingCloseWnd();
      }

        strLog = nameof(SyncingGoogle) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, strLog);
    }

    /// <summary>
    /// Picks the flag for RunEnableCompareResult from the clock alone: at 12:00:13 the second is
    /// odd and the flag is true, at 12:00:14 it is false. No dialog or pause bracket is used here.
    /// </summary>
    private void OnFileSyncGoogle(object sender, EventArgs e)
    {
      bool bCopyToGoogleContact = false;
      DateTime dtNowTime = DateTime.Now;
      if(dtNowTime.Second % 2 == 1)
        bCopyToGoogleContact = true;

      GetSystem().GetCommand().RunEnableCompareResult(bCopyToGoogleContact);
    }

    /// <summary>
    /// Opens SalesforceSyncer modally inside the pause bracket and keeps the dialog in forceSyncer.
    /// After it closes, auto-scan and sync are released and the main window is closed if
    /// Userchanging is set.
    /// </summary>
    private void OnFileSyncSaleForce(object sender, EventArgs e)
    {
        const string cmdMsg = nameof(OnFileSyncSaleForce) + "()...";
        const string succMsg = nameof(OnFileSyncSaleForce) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);
        StopSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
        HideLogo();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
        GetSystem().GetGlobalObj().IsLockAutoScan = true;

      if(GetSystem().GetSyncSetting() == null)
      {
        return;
      }

      forceSyncer = new SalesforceSyncer();
      forceSyncer.Owner = this;
      forceSyncer.ShowDialog();

      GetSystem().GetGlobalObj().IsLockAutoScan = false;
      ResumeSyncGoogle();

      if(Userchanging)
      {
        UserChangingCloseWnd();
      }
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
    }

    /// <summary>
    /// Closes MainWnd and then calls the OnClosing handler directly with a null sender and null
    /// args, so that handler has to accept nulls on this path.
    /// </summary>
    private void UserChangingCloseWnd()
    {
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(UserChangingCloseWnd) + "()...");
      MainWnd.Close();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWnd.Close()");
      OnClosing(null, null);
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnClosing");
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(UserChangingCloseWnd) + "()...done");
    }

    /// <summary>
    /// Follows the same shape as OnFileSyncSaleForce, for WALotusNoteSync held in LotusNoteadlg.
    /// </summary>
    private void OnFileSyncLotusNote(object sender, EventArgs e)
    {
        const string cmdMsg = nameof(OnFileSyncLotusNote) + "()...";
        const string succMsg = nameof(OnFileSyncLotusNote) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);
        StopSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
        HideLogo();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
        GetSystem().GetGlobalObj().IsLockAutoScan = true;

      if(GetSystem().GetSyncSetting() == null)
      {
        return;
      }

      LotusNoteadlg = new WSBSyncAPP.WALotusNoteSync();
      LotusNoteadlg.Owner = this;
      LotusNoteadlg.ShowDialog();

      GetSystem().GetGlobalObj().IsLockAutoScan = false;
      ResumeSyncGoogle();

      if(Userchanging)
      {
        UserChangingCloseWnd();
      }
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
    }

    /// <summary>
    /// Follows the same shape as OnFileSyncSaleForce, for WAActSync held in Actadlg.
    /// </summary>
    private void OnFileSyncAct(object sender, EventArgs e)
    {
        const string cmdMsg = nameof(OnFileSyncAct) + "()...";
        const string succMsg = nameof(OnFileSyncAct) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);
        StopSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
        HideLogo();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
        GetSystem().GetGlobalObj().IsLockAutoScan = true;
      if(GetSystem().GetSyncSetting() == null)
      {
        return;
      }

      Actadlg = new WSBSyncAPP.WAActSync();
      Actadlg.Owner = this;
      Actadlg.ShowDialog();

      GetSystem().GetGlobalObj().IsLockAutoScan = false;
      ResumeSyncGoogle();

      if(Userchanging)
      {
        UserChangingCloseWnd();
      }
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
    }

    /// <summary>
    /// Checks for Outlook before anything is paused. When the check fails, only a message box is
    /// shown and sync and auto-scan are left untouched.
    /// </summary>
    private void OnFileSyncOutlook(object sender, EventArgs e)
    {
        const string cmdMsg = nameof(OnFileSyncOutlook) + "()...";
        const string succMsg = nameof(OnFileSyncOutlook) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);

        string status_str;
      if(!WSAOutlookImp.IsOutlookExist(out status_str))
        {
            string strMsg;
            // When installed versions are listed, string 249 is formatted with the Outlook name
            // and the versions joined by ", ". When none are listed, a UWP install is only logged
            // and string 280 is formatted with the contacts label.
            var availableVersion = WSAOutlookImp.GetInstalledOutlookVersions();
            if(availableVersion.Count > 0)
            {
                var str_Outlook = GetSystem().GetUIString("WSYNC.MLG", 281);
                strMsg = GetSystem().GetUIString("WSYNC.MLG", 249);
                var str_version = String.Join(", ", availableVersion);
                strMsg = String.Format(strMsg, str_Outlook, str_version);
            }
            else
            {
                if(WSAOutlookImp.IsOutlookUwpExist()) GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "Installed UWP outlook!");
                strMsg = GetSystem().GetUIString("WSYNC.MLG", 280);
                var str_Contacts = GetSystem().GetUIString("WSBCARDFIELD.MLG", 153);
                strMsg = string.Format(strMsg, str_Contacts);
            }

            // The status text returned by IsOutlookExist is appended in parentheses after a blank
            // line, whichever message was chosen.
            strMsg = strMsg + "\n\n(" + status_str + ")";

            GetSystem().ShowMessageBox(strMsg, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
        }
      else
      {
          StopSyncGoogle();
          GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
          HideLogo();
          GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
          GetSystem().GetGlobalObj().IsLockAutoScan = true;
      // Uses the same bracket as the other sync handlers around WAOutlookSync, including the
      // Userchanging check afterwards.
      Outlookadlg = new WSBSyncAPP.WAOutlookSync();
      Outlookadlg.Owner = this;
      Outlookadlg.ShowDialog();
      
      GetSystem().GetGlobalObj().IsLockAutoScan = false;
      ResumeSyncGoogle();
      
      if(Userchanging)
      {
        UserChangingCloseWnd();
      }
          GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
      }
    }

    #endregion

    #region OnData...

    /// <summary>
    /// Shared body for import, export and sync, each shown through PimSelWnd with CurrSupportFunc
    /// set to suf. DefaultRange reaches the window only for import and export; sync always uses
    /// UIDR_InView. A suf value that matches no case shows nothing but still goes through the lock
    /// and resume.
    /// </summary>
    private void OnDataExchange(SNSupportFunc suf,UI_DataRange DefaultRange = UI_DataRange.UIDR_Label)
    {
        const string cmdMsg = nameof(OnDataExchange) + "()...";
        const string succMsg = nameof(OnDataExchange) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
        HideLogo();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
        GetSystem().GetGlobalObj().IsLockAutoScan = true;

      StopSyncGoogle();
      switch(suf)
      {
        case SNSupportFunc.SF_EXPORT:
          {
            // Export counts cards first: categoryID is the root category of the current label, and
            // GetCardNumber fills nCardNumber by ref for the current project's database. A count
            // of 0 shows a message instead of the selection window.
            string categoryID=WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel()));
            int nCardNumber=0;
            WSSystem.GetSystem().GetDB().GetCardNumber(
                WSSystem.GetSystem().GetCurrProject().DBID, (int)WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel(), categoryID, ref nCardNumber);
            if(nCardNumber>0)
            {
              PimSelWnd wndSel=new PimSelWnd();
              wndSel.Owner=this;
              wndSel.CurrSupportFunc = suf;
              wndSel.DefaultDataRange= DefaultRange;
              wndSel.ShowDialog();
            }
            else {
              GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_NO_CARDTOEXPORT), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
            }
            break;
          }
        case SNSupportFunc.SF_IMPORT:
          {
            PimSelWnd wndSel=new PimSelWnd();
            wndSel.Owner=this;
            wndSel.CurrSupportFunc = suf;
              wndSel.DefaultDataRange = DefaultRange;
            bool? bRtn=wndSel.ShowDialog();
            // Import continues only when the selection window returns false and its selected
            // application has the AppID CSV. The import is then tracked in analytics and
            // DLGCSVImport opens. A null SelectAP or any other AppID ends the import here.
            if(bRtn==false)
            {
              if(wndSel.SelectAP!=null)
              {
                if(wndSel.SelectAP.AppID == APPID.CSV)
                {
                    GetSystem().GetMatomoAnalytics().TrackImport(MatomoAnalytics.PWCR_Import_OP.CsvImport);
                    DLGCSVImport wndCSVImport=new DLGCSVImport();
                  wndCSVImport.Owner=this;
                  wndCSVImport.ShowDialog();
                }
              }
            }
            break;
          }
        case SNSupportFunc.SF_SYNC:
          {
            PimSelWnd wndSel=new PimSelWnd();
            wndSel.Owner=this;
            wndSel.CurrSupportFunc=suf;
            wndSel.DefaultDataRange=UI_DataRange.UIDR_InView;
            wndSel.ShowDialog();
          }
          break;
      }
      
      GetSystem().GetGlobalObj().IsLockAutoScan = false;
      ResumeSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
    }

    /// <summary>
    /// Chooses the range from m_bFocusCate, passing UIDR_InCategory when a category has focus and
    /// UIDR_Label otherwise. For SF_SYNC, OnDataExchange does not use this range.
    /// </summary>
    private void OnFileSync(object sender, EventArgs e)
    {
      if(m_bFocusCate)
        OnDataExchange(SNSupportFunc.SF_SYNC, UI_DataRange.UIDR_InCategory);
      else
        OnDataExchange(SNSupportFunc.SF_SYNC, UI_DataRange.UIDR_Label);
    }

    /// <summary>
    /// Makes the same range choice as OnFileSync, for import.
    /// </summary>
    private void OnFileImport(object sender, EventArgs e)
    {
      if(m_bFocusCate)
        OnDataExchange(SNSupportFunc.SF_IMPORT, UI_DataRange.UIDR_InCategory);
      else
        OnDataExchange(SNSupportFunc.SF_IMPORT, UI_DataRange.UIDR_Label);
    }

    /// <summary>
    /// Makes the same range choice as OnFileSync, for export.
    /// </summary>
    private void OnFileExport(object sender, EventArgs e)
    {
      if(m_bFocusCate)
        OnDataExchange(SNSupportFunc.SF_EXPORT, UI_DataRange.UIDR_InCategory);
      else
        OnDataExchange(SNSupportFunc.SF_EXPORT, UI_DataRange.UIDR_Label);
    }
    #endregion

    #region Card Menu

    /// <summary>
    /// Closes the window; the log text names the method OnFileClose.
    /// </summary>
    private void OnFlieClose(object sender, EventArgs e)
    {
        const string cmdMsg = "OnFileClose()...";
        const string succMsg = "OnFileClose()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);
        Close();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
    }

    /// <summary>
    /// Uses the pause bracket around the modal DataChangeCategoryDlg.
    /// </summary>
    private void ChangeLabel()
    {
        const string cmdMsg = nameof(ChangeLabel) + "()...";
        const string succMsg = nameof(ChangeLabel) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);
        StopSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
        HideLogo();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
        GetSystem().GetGlobalObj().IsLockAutoScan = true;
      DataChangeCategoryDlg wndChangeCategory=new DataChangeCategoryDlg();
      wndChangeCategory.Owner=this;
      wndChangeCategory.ShowDialog();
      
      GetSystem().GetGlobalObj().IsLockAutoScan = false;
      ResumeSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
    }

    private void OnSetCategory(object sender, EventArgs e)
    {
      SetCategory();
    }

    /// <summary>
    /// Tracks the category change in analytics before the pause bracket, then shows
    /// CategorySettingDialog constructed with false.
    /// </summary>
    private void SetCategory()
    {
        const string cmdMsg = nameof(SetCategory) + "()...";
        const string succMsg = nameof(SetCategory) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);
        GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.ChangeCategory);
        StopSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
        HideLogo();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
        GetSystem().GetGlobalObj().IsLockAutoScan = true;
      
      CategorySettingDialog wndCates=new CategorySettingDialog(false);
      wndCates.Owner=this;
      wndCates.ShowDialog();
      
      GetSystem().GetGlobalObj().IsLockAutoScan = false;
      ResumeSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
    }

    /// <summary>
    /// Runs MakeReadDlg in MakeRead mode, then raises NotifyUpdateAllCategoryNumber while auto-scan
    /// is still locked, so listeners recount categories only after the dialog has closed.
    /// </summary>
    private void OnMakeEdit(object sender, EventArgs e)
    {
        const string cmdMsg = nameof(OnMakeEdit) + "()...";
        const string succMsg = nameof(OnMakeEdit) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);
        StopSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
        HideLogo();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
        GetSystem().GetGlobalObj().IsLockAutoScan = true;
      
      MakeReadDlg dlg=new MakeReadDlg();
      dlg.Owner=this;
      dlg.Func=MakeReadDlg.MKFUNC.MakeRead;
      dlg.ShowDialog();

      GetSystem().GetEvent().NotifyUpdateAllCategoryNumber(this, null);

      GetSystem().GetGlobalObj().IsLockAutoScan = false;
      ResumeSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
    }

    /// <summary>
    /// Works the same as OnMakeEdit, with MakeUnRead as the dialog function.
    /// </summary>
    private void OnMakeUnEdit(object sender, EventArgs e)
    {
        const string cmdMsg = nameof(OnMakeUnEdit) + "()...";
        const string succMsg = nameof(OnMakeUnEdit) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);
        StopSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
        HideLogo();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
        GetSystem().GetGlobalObj().IsLockAutoScan = true;

      MakeReadDlg dlg = new MakeReadDlg();
      dlg.Owner = this;
      dlg.Func = MakeReadDlg.MKFUNC.MakeUnRead;
      dlg.ShowDialog();

      GetSystem().GetEvent().NotifyUpdateAllCategoryNumber(this, null);
      
      GetSystem().GetGlobalObj().IsLockAutoScan = false;
      ResumeSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
    }

    /// <summary>
    /// Works on the cards returned by GetSelectCards(false). When none are selected, or the user
    /// answers No to the confirmation, nothing is changed and the pause is simply lifted.
    /// </summary>
    private void OnDeleteCard(object sender, EventArgs e)
    {
        const string cmdMsg = nameof(OnDeleteCard) + "()...";
        const string succMsg = nameof(OnDeleteCard) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);
        StopSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
        HideLogo();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
        GetSystem().GetGlobalObj().IsLockAutoScan = true;
      
      
      List<WSCard> cardlist=GetSystem().GetGlobalObj().CardCollection.GetSelectCards(false);
      if(cardlist.Count>0)
      {
        string sMessage=GetSystem().GetUIString("WSAUTILITYUI.MLG",118);
        if(GetSystem().ShowMessageBox(sMessage,MessageBoxButton.YesNo,this,MessageBoxImage.Question)==MessageBoxResult.Yes)
        {
          ProgressDialog pDlg=null;
          CateItem currcate=GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
          // Chooses the target category for ProgressDialog. Inside the recycle category the target
          // is a new CateItem with no ID set. Elsewhere it is the current label's recycle
          // category, with its ID from ConvertID2String and its name from string 16 of
          // WSACATEGORY.mlg.
          if(WCSpecCategory.IsRecycle(currcate.ID))
          {
            CateItem recyclecate=new CateItem();
            pDlg=new ProgressDialog(cardlist, recyclecate,0,false);
          }
          else
          {
            CateItem recyclecate=new CateItem();
            recyclecate.ID=WCSpecCategory.ConvertID2String(WCSpecCategory.GetRecycle(GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel()));
            recyclecate.Name=GetSystem().GetUIString("WSACATEGORY.mlg",16);
            pDlg=new ProgressDialog(cardlist, recyclecate,0,false);
          }
          pDlg.Owner=this;
          pDlg.ShowDialog();
        }
      }

      ResumeSyncGoogle();
      GetSystem().GetGlobalObj().IsLockAutoScan = false;
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
    }

    /// <summary>
    /// Checks disk free space first and returns before any pause when the check fails, so nothing
    /// needs restoring on that path.
    /// </summary>
    private void OnPasteCard(object sender, EventArgs e)
    {
        const string cmdMsg = nameof(OnPasteCard) + "()...";
        const string succMsg = nameof(OnPasteCard) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);
        if(!GetSystem().CheckDiskFreeSpace(Window.GetWindow(this)))
            return;
        StopSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
        HideLogo();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
        GetSystem().GetGlobalObj().IsLockAutoScan = true;
      
      // The clipboard object in the WSClipboardData format carries a status and a count, while the
      // cards themselves come from WSClipboardFile.GetCard. Nothing is pasted when the object is
      // missing or of another type, when the count is not an int or is 0, or when the card list is
      // empty.
      object data= Clipboard.GetData(WSClipboardData.ToDataString());
      if(data!=null)
      {
        if(data is WSClipboardData)
        {
          WSClipboardData cldata=data as WSClipboardData;
          if(cldata.status==WSCLIPDATA_STATUS.CUT)
          {
            if(cldata.data is int)
            {
              int number=(int)cldata.data;
              if(number>0)
              {
                List<WSCard> cardlist = WSClipboardFile.GetCard();
                if(cardlist!=null && cardlist.Count>0)
                {
                  CateItem currcate=GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                  WCLabelID currlabel = GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();
                  
                  // A cut passes false as the last ProgressDialog argument and a copy passes true;
                  // both target the current category and the current label.
                  ProgressDialog pDlg = new ProgressDialog(cardlist, currcate,currlabel, false);
                  pDlg.Owner = this;
                  pDlg.ShowDialog();
                }
              }
            }
          }
          else if(cldata.status==WSCLIPDATA_STATUS.COPY)
          {
            if(cldata.data is int)
            {
              int number=(int)cldata.data;
              if(number>0)
              {
                List<WSCard> cardlist =WSClipboardFile.GetCard();
                if(cardlist!=null && cardlist.Count>0)
                {
                  CateItem currcate=GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                  WCLabelID currlabel = GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();
                  
                  ProgressDialog pDlg = new ProgressDialog(cardlist, currcate,currlabel, true);
                  pDlg.Owner = this;
                  pDlg.ShowDialog();
                }
              }
            }
          }
        }
      }

      ResumeSyncGoogle();
      GetSystem().GetGlobalObj().IsLockAutoScan = false;
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
    }
    
    /// <summary>
    /// Resets IsStop. Then, only when the current category is the recycle category, it passes the
    /// selected cards to ProgressDialog with a target CateItem whose ID is "0" and a third argument
    /// of 0. Outside the recycle category only the pause and resume happen.
    /// </summary>
    private void OnRestoreCard(object sender, EventArgs e)
    {
        const string cmdMsg = nameof(OnRestoreCard) + "()...";
        const string succMsg = nameof(OnRestoreCard) + "()...done";
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, cmdMsg);
        IsStop = false;
        StopSyncGoogle();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...");
        HideLogo();
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(HideLogo) + "()...done");
        GetSystem().GetGlobalObj().IsLockAutoScan = true;
      
      if(WCSpecCategory.IsRecycle(GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID))
      {
        CateItem recyclecate=new CateItem();
        recyclecate.ID="0";
        ProgressDialog pDlg=new ProgressDialog(GetSystem().GetGlobalObj().CardCollection.GetSelectCards(false), recyclecate,0,false);
        pDlg.Owner=this;
        pDlg.ShowDialog();
      }

      ResumeSyncGoogle();
      GetSystem().GetGlobalObj().IsLockAutoScan = false;
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, succMsg);
    }

    #endregion

    private bool IsCurrentListMode()
    {
      if (m_ViewMode == ViewMode.VM_LIST)
        return false;

      return true;
    }
    private bool IsCurrentImageMode()
    {
      if (m_ViewMode == ViewMode.VM_IMAGE)
        return false;

      return true;
    }
    private bool IsCurrentDetailMode()
    {
      if (m_ViewMode == ViewMode.VM_DETAIL)
        return false;

      return true;
    }

    /// <summary>
    /// Switches the displayed view. For list and image, the toolbar selection is set and the combo
    /// is enabled. If the combo already shows the wanted index, the handler is called directly,
    /// because assigning the same SelectedIndex to a WPF selector raises no selection change;
    /// otherwise only the index is set. Detail and print preview go to their own handlers, and
    /// DetermineIndexBarHeight runs for every mode, including a value no case matches.
    /// </summary>
    public void SwitchViewMode(ViewMode nCur, EditCmd nid)
    {
        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, nameof(SwitchViewMode)+"() to " + nCur + ", EditCmd=" + nid);

        switch (nCur)
        {
            case ViewMode.VM_LIST:
                {
                        tbViewMode.SetSel(0);
                        cbViewMode.IsEnabled = true;
                    if (cbViewMode.SelectedIndex == 0)
                    {
                        OnViewModeList(this, null);
                    }
                    else cbViewMode.SelectedIndex = 0;
                    // Only list mode moves keyboard focus to the card list.
                    lvCardList.Focus();
                    break;
                }
            case ViewMode.VM_IMAGE:
                {
                        tbViewMode.SetSel(1);
                        cbViewMode.IsEnabled = true;
                    if (cbViewMode.SelectedIndex == 1)
                    {
                        OnViewModePic(this, null);
                    }
                    else cbViewMode.SelectedIndex = 1;
                    break;
                }
            case ViewMode.VM_DETAIL:
                {
                    OnDetailMode(nid);
                    break;
                }
            case ViewMode.VM_PRINT_PREVIEW:
                {
                    OnPrintPreview(this, null);
                    break;
                }
        }

        DetermineIndexBarHeight();
    }

    /// <summary>
    /// Index 0 of the combo starts import and index 1 starts export, both with the default
    /// UIDR_Label range. A sender of another type, or any other index, does nothing.
    /// </summary>
    private void onCBIEportSelectChange(object sender, RoutedEventArgs e)
    {
      XIEportCombobox cb=sender as XIEportCombobox;
      if(cb!=null)
      {
        switch(cb.nSelIdx)
        {
        case 0:
          OnDataExchange(SNSupportFunc.SF_IMPORT);
        break;
        case 1:
          OnDataExchange(SNSupportFunc.SF_EXPORT);
        break;
        }
      }
    }
  }

}
