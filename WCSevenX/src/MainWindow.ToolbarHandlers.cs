/*
 * Toolbar, menu and window event handlers for the main window. Most of them forward a click to a
 * system command or event, or open a modal dialog owned by this window and then refresh project or
 * status bar state. Keyboard focus handling decides whether the category panel, card list or image
 * view holds focus and stores that in the global object. It then works out whether sending mail is
 * enabled and which source it uses. The promotion dialog opens one second after it is requested,
 * through a dispatcher timer that fires once, and update results are marshalled onto the UI thread
 * before the update dialog is shown.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO.Packaging;
using Microsoft.Win32;
using WCSQLDB;
using MiriVio;
using WSBSystem;
using WSBGlobal;
using WSBUtility;
using WSABaseUI;
using WSAEdit;
using WSACategory;
using WSAListView;
using WSAImageView;
using WSAUtilityUI;
using WSAScanWzd;
using System.Timers;
using System.Windows.Forms;
using WSBScan;
using WSBSync;

namespace WCSevenX
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
	{
        //Reascan
        private void RoutePlanEnd_Click(object sender, RoutedEventArgs e)
        {
            // The current card, if there is one, is set as the path end before the route dialog
            // opens; with no current card the end card is left unchanged.
            WSCard card = GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();
            if (card != null)
            {
                GetSystem().GetGlobalObj().CardCollection.SetPathEndCard(card);
            }
            PathPlanDlg dlg = new PathPlanDlg();
            dlg.Owner = this;
            dlg.ShowDialog();
            
            // ShowDialog blocks, so this status bar hint appears only after the route dialog has
            // closed.
            GetSystem().GetCommand().RunShowHintinStatusBar(GetString(MLG_MAINFRAME.strID.ID_ROUTE_END));
        }

        private void ClearFind_Click(object sender, RoutedEventArgs e)
        {
            // A running compare search is torn down in order: the result view is disabled, the
            // duplicated result is closed, then the flag is cleared.
            if (GetSystem().GetGlobalObj().IsCompareSearching)
            {
                EnableCompareResult(false);
                GetSystem().CloseDuplicatedResult();
                GetSystem().GetGlobalObj().IsCompareSearching = false;
            }
            
            // Advanced and normal search are checked separately, so both are cancelled when both
            // are active, each with its own search type.
            if (m_bShowAdvSearch)
                GetSystem().GetEvent().NotifySearchDB(false, Searchtype.ST_ADVANCE, false);
            if (m_bNormalSearch)
                GetSystem().GetEvent().NotifySearchDB(false, Searchtype.ST_SIMP, false);
        }

        private void AdvanceSearch_Click(object sender, RoutedEventArgs e)
        {
            RunFind();
        }

        //Edit
        private void ExitEdit_Click(object sender, RoutedEventArgs e)
        {
            tbEditPanel.BackVM();
        }

        private void FindDuplicateMarge_Click(object sender, RoutedEventArgs e)
        {
            // The operation is tracked before any settings change; the false argument to the
            // compare dialog sets it apart from the same-name handlers, which pass true.
            GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.FindDuplicate);
            // Both mode flags are cleared first, so only the merge flag is set when the dialog
            // opens.
            initFindDuplicateSetting();
            GetSystem().GetGlobalObj().IsFindDuplicateMerging = true;
            TheSameCompareDlg dlg = new TheSameCompareDlg(false);

            GetSystem().GetGlobalObj().IsFindDuplicateMerging = true;
            dlg.Owner = this;
            dlg.ShowDialog();

        }
        /// <summary>
        /// Clears both duplicate mode flags. Every duplicate and same-name handler calls this
        /// before setting its own flag, so a mode left from an earlier dialog cannot carry over.
        /// </summary>
        private void initFindDuplicateSetting()
        {
            GetSystem().GetGlobalObj().IsFindDuplicateMerging = false;
            GetSystem().GetGlobalObj().IsFindDuplicateDeleting = false;
        }
        private void FindDuplicateDelete_Click(object sender, RoutedEventArgs e)
        {
            GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.FindDuplicate);
            initFindDuplicateSetting();
            GetSystem().GetGlobalObj().IsFindDuplicateDeleting = true;
            TheSameCompareDlg dlg = new TheSameCompareDlg(false);
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void tbOpenUrl_OnSelectChange(object sender, RoutedEventArgs e)
        {
            // A sender of any other type, or a selected index other than 0 or 1, does nothing.
            XOpenURLCombobox combo = sender as XOpenURLCombobox;
            if(combo != null)
            {
                switch (combo.nSelIdx)
                {
                    case 0:
                        {
                            OnOpenWebSite(sender, e);
                        }
                        break;
                    case 1:
                        {
                            OnGoogleMap(sender, e);
                        }
                        break;
                }
            }
        }

        private void OnDBSetName(object sender, RoutedEventArgs e)
        {
            // The registry entry, recent project list and displayed name are refreshed after the
            // dialog closes, whatever the dialog's result.
            ChangeDBNameDlg dlg = new ChangeDBNameDlg();
            dlg.Owner = this;
            dlg.ShowDialog();

            SystemRegKey.UpdateCurrentProjectName(GetSystem().GetCurrProject().ProjectName);
            UpdateRecentPorject();
            UpdateProjectName();
        }

        private void muExitPrint_Click(object sender, RoutedEventArgs e)
        {
            // The print preview handlers below each forward straight to one system command.
            GetSystem().GetCommand().RunBackMainView();
        }

        private void muZoomIn_Click(object sender, RoutedEventArgs e)
        {
            GetSystem().GetCommand().RunPreviewZoomIn();
        }

        private void muZoomOut_Click(object sender, RoutedEventArgs e)
        {
            GetSystem().GetCommand().RunPreviewZoomOut();
        }

        private void muPrint_Click(object sender, RoutedEventArgs e)
        {
            GetSystem().GetCommand().RunPrintOut();
        }

        // Show Action bar
        private void ShowAction_Checked(object sender, RoutedEventArgs e)
        {
            // Checking and unchecking run the same refresh, so the panel is updated for either
            // state.
            UpdateActionPanel();
        }

        private void ShowAction_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateActionPanel();
        }
    
        private void RBSelAll_Click(object sender, RoutedEventArgs e)
        {
            // Recycle bin actions only raise system events; the work is done by whatever handles
            // them.
            GetSystem().GetEvent().NotitySelectRecycleBin();
        }

        private void RBRestore_Click(object sender, RoutedEventArgs e)
        {
            GetSystem().GetEvent().NotifyRestoreRecycleBin();
        }

        private void RBClear_Click(object sender, RoutedEventArgs e)
        {
            GetSystem().GetEvent().NotifyCleanRecycleBin();
        }

        private void gCate_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A resize of the category grid changes the room left for the right side, so its
            // maximum width is recomputed.
            UpdateRightMaxWidth();
        }

        //Edit
        private void edReRecogin_Click(object sender, RoutedEventArgs e)
        {
            tbEditPanel.Recognize();
        }

        private void edRestore_Click(object sender, RoutedEventArgs e)
        {
            tbEditPanel.Recovery();
        }

        private void edTranslate_Click(object sender, RoutedEventArgs e)
        {

        }

        private void RoutePlan_Click(object sender, RoutedEventArgs e)
        {
            MultiPathWizard wiz = new MultiPathWizard();
            wiz.Owner = this;
            wiz.ShowDialog();
        }

        private void MainWnd_Closed(object sender, EventArgs e)
        {
        }

        private void MainWnd_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Every assignment re-evaluates mail enablement, even when the value does not change.
        /// </summary>
        public bool IsSendMailAll
        {
            get
            {
                return m_bSendMailAll;
            }
            set
            {
                m_bSendMailAll = value;
                CheckSendMailEnable();
            }
        }

        /// <summary>
        /// Sets IsSendMail and the send source from the send-all flag and the focus flags written
        /// by MainWnd_GotKeyboardFocus. Category focus is checked first, so it wins over list or
        /// image focus. For example, with send-all on, no category focus and image focus, mail is
        /// enabled with source SMF_LIST. With send-all off, only category focus can enable it.
        /// </summary>
        private void CheckSendMailEnable()
        {
            if (!IsSendMailAll)
            {
                if (m_bFocusCate)
                {
                    // Mail is enabled here only when the card collection reports attachment or
                    // CC/BCC mail in the category; when it does not, the send source keeps its
                    // previous value.
                    IsSendMail = GetSystem().GetGlobalObj().CardCollection.IsSendMailAttachmentinCate || GetSystem().GetGlobalObj().CardCollection.IsSendMailToCCBCCinCate;
                    if (IsSendMail)
                        tbSendMail.SetSendFrom(XSendMailCombobox.SEND_MAIL_FROM.SMF_CATE);
                }
                else
                    IsSendMail = false;
            }
            else
            {
                if (m_bFocusCate)
                {
                    IsSendMail = true;
                    tbSendMail.SetSendFrom(XSendMailCombobox.SEND_MAIL_FROM.SMF_CATE);
                }
                else
                {
                    if (m_bFocusList)
                    {
                        IsSendMail = true;
                        tbSendMail.SetSendFrom(XSendMailCombobox.SEND_MAIL_FROM.SMF_LIST);
                    }
                    else
                    {
                        if (m_bFocusImage)
                        {
                            IsSendMail = true;
                            tbSendMail.SetSendFrom(XSendMailCombobox.SEND_MAIL_FROM.SMF_LIST);
                        }
                        else
                            IsSendMail = false;
                    }
                }
            }
        }

        private void MainWnd_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The preview and plain focus handlers only log; focus state is computed in
            // MainWnd_GotKeyboardFocus.
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWnd_PreviewGotKeyboardFocus in");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWnd_PreviewGotKeyboardFocus out m_bFocusList = " + m_bFocusList.ToString());
      
        }

        private void MainWnd_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWnd_PreviewLostKeyboardFocus in");
        }

        private void MainWnd_GotFocus(object sender, RoutedEventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWnd_GotFocus in");
        }

        private void MainWnd_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWnd_GotKeyboardFocus in");
            Boolean focusOn = false;
            // Walks up the logical Parent chain from the newly focused element. Focus counts as
            // inside the category panel when some ancestor's parent is plCategory. The walk stops
            // at the root or at the first object that is not a FrameworkElement.
            if (e.NewFocus != null)
            {
                Object obj = e.NewFocus;
                while(obj != null)
                {
                    FrameworkElement ele = obj as FrameworkElement;
                    if(ele != null)
                    {
                        if(ele.Parent == plCategory)
                        {
                            focusOn = true;
                            break;
                        }
                        else
                            obj = ele.Parent;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Category focus is dropped when no category is current, or when the current one is
            // the favorite, recycle or unchecked special category.
            if(focusOn)
            {
                CateItem item = GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                if (item != null)
                {
                    string strID = item.ID;
                    if (WCSpecCategory.IsFavorite(strID) || WCSpecCategory.IsRecycle(strID) || WCSpecCategory.IsUnCheck(strID))
                    {
                        focusOn = false;
                    }
                }
                else
                    focusOn = false;
            }

            // The panel's own focus flag can still set category focus, including after a special
            // category was rejected above.
            if(!focusOn)
                focusOn = plCategory.IsGetFocus;

            // These flags are read by CheckSendMailEnable; list and image focus come straight from
            // their controls.
            m_bFocusCate      = focusOn;
            m_bFocusList      = lvCardList.IsGetFocus;
            m_bFocusImage     = pImgAllView.IsGetFocus;
            
            // Category focus takes priority over list or image focus for the global focus panel.
            if (m_bFocusCate)
            {
                GetSystem().GetGlobalObj().UIFocusPanel = WSBSystem.UI_Focus_Panel.UIFP_CATEGORY;
            }
            else
            {
                if (m_bFocusImage || m_bFocusList)
                {
                    GetSystem().GetGlobalObj().UIFocusPanel = WSBSystem.UI_Focus_Panel.UIFP_LIST_OR_IMAGE;
                }
                else
                    GetSystem().GetGlobalObj().UIFocusPanel = WSBSystem.UI_Focus_Panel.UIFP_OTHER;
            }

           
            // This must come after the flags above are set, because CheckSendMailEnable reads
            // them.
            CheckSendMailEnable();         
            DetermentEnableSatus();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "MainWnd_GotKeyboardFocus out" + m_bFocusList.ToString());
 
        }

        private void FindTheSameNameDelete_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as the duplicate handlers, but the dialog is built with true.
            GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.FindTheSameName);
            initFindDuplicateSetting();
            GetSystem().GetGlobalObj().IsFindDuplicateDeleting = true;
            TheSameCompareDlg dlg = new TheSameCompareDlg(true);

            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void FindTheSameNameMarge_Click(object sender, RoutedEventArgs e)
        {
            GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.FindTheSameName);
            initFindDuplicateSetting();
            GetSystem().GetGlobalObj().IsFindDuplicateMerging = true;
            TheSameCompareDlg dlg = new TheSameCompareDlg(true);

            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void PromotionAD_Click(object sender, RoutedEventArgs e)
        {
            // Marks the showing as user-triggered; the tick handler passes this to the dialog and
            // then resets it.
            IsUseClick = true;
            ShowPromotionAD(true);
        }

        private void ShowPromotionAD(bool bAlwaysOpen)
        {
            // Each call creates its own timer; the one-second delay defers the dialog, and Tag
            // carries bAlwaysOpen to the tick handler.
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Tag = bAlwaysOpen;
            dispatcherTimer.Start();
            
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                DispatcherTimer timer = (DispatcherTimer)sender;
                // The timer is disabled on its first tick, so each ShowPromotionAD call opens the
                // dialog at most once.
                timer.IsEnabled = false; 
                PromotionADDlg dlg = new PromotionADDlg();
                dlg.bAlwaysOpen = (bool)timer.Tag;
                dlg.Owner = this;
                dlg.RunDlg(IsUseClick);
                // The flag is reset only after RunDlg returns normally; if an exception is thrown
                // it stays true.
                IsUseClick = false;
            }
            catch (System.Exception ex)
            {
                // The exception is logged and not rethrown, so a failure in the tick never
                // propagates out of the handler.
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.ERROR, "ShowPromotionAD Exception : " + ex);
            }

        }


        private void PromotionState(bool bSuccess)
        {
            
        }

        private void SendMailItem_Click(object sender, RoutedEventArgs e)
        {
            // Category as the send source maps to the category range; any other source uses the
            // items in view. The mail type is always mailto.
            XSendMailCombobox.SEND_MAIL_FROM sendFrom = tbSendMail.GetSendFrom();
            UI_DataRange range = UI_DataRange.UIDR_InView;
            if (sendFrom == XSendMailCombobox.SEND_MAIL_FROM.SMF_CATE)
            {
                range = UI_DataRange.UIDR_InCategory;
            }
            GetSystem().GetCommand().RunSendmail(SendMailType.mailto, range);
        }

        //SollaNo Update Function
        public void UpdateReturn(string releaseNote, string setupFilePath, string version)
        {
            // Dispatcher.Invoke runs RunUpdate synchronously on the UI thread, so a caller on
            // another thread blocks until the update dialog closes.
            this.Dispatcher.Invoke(
                new RunUpdateDelegate(RunUpdate), new Object[] { releaseNote, setupFilePath, version });
        }

        public delegate void RunUpdateDelegate(string releaseNote, string setupFilePath, string version);              

        private void RunUpdate(string releaseNote, string setupFilePath, string version)
        {

            // If the release note or setup path is null, no dialog is shown; a null version is
            // passed through as it is.
            if (releaseNote != null && setupFilePath != null)
            {
                SollaNoUpdateDlg uwizard = new SollaNoUpdateDlg(releaseNote, setupFilePath, version);
                uwizard.Owner = this;
                uwizard.ShowDialog();
            }
           } 

        private void Option_Update_Click(object sender, RoutedEventArgs e)
        {
            // Opens the options dialog at its online update page with no extra argument.
            DislpayOption(OptionID.OPID_ONLINEUPDATE, null);
        }
    }
}
