/*
 * Switches the main window between list, image, detail (card edit), print preview and
 * print-template edit layouts by showing one set of toolbar, menu and client grids and hiding the
 * rest, and routes combobox, menu and command actions to data exchange, mail, the options dialog
 * and card merging. The handlers share m_ViewMode, m_preVM and m_PrintViewMode, plus four saved
 * column widths (m_fActionWidth, m_fLastRightWidth, m_fMainLeftWidth, m_fEditLeftWidth) that each
 * switch captures before leaving a layout and reapplies on entry. Many actions lock auto-scan and
 * stop Google sync while they run, then release both. Each mode switch that goes ahead ends with
 * NotifySwitchView on the system event object and UpdateRightMaxWidth. The public ICommand
 * properties build their DelegateCommand objects lazily on first read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;

using WSBGlobal;
using MiriVio;
using WCSQLDB;
using System.Windows.Interop;
using System.Windows.Input;
using System.Diagnostics;
using WSBSystem;
using WSABaseUI;
using WSAUtilityUI;
using WSBUtility;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Shell;

namespace WCSevenX
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Handle Combo Change
        /// <summary>
        /// Maps the data-exchange combobox index to an action. Index 1 exports the label range.
        /// Index 2 imports and index 0 syncs, both using the in-category range when the category
        /// tree has focus (m_bFocusCate) and the label range otherwise. Any other index, or a
        /// sender that is not an XIESCombobox, does nothing.
        /// </summary>
        private void onCBIESSelectChange(object sender, RoutedEventArgs e)
        {
            XIESCombobox combobox = sender as XIESCombobox;
            if (combobox != null)
            {
                switch (combobox.nSelIdx)
                {
                    case 1:
                        OnDataExchange(SNSupportFunc.SF_EXPORT, UI_DataRange.UIDR_Label);
                        break;
                    case 2:
                        if (m_bFocusCate)
                            OnDataExchange(SNSupportFunc.SF_IMPORT, UI_DataRange.UIDR_InCategory);
                        else
                            OnDataExchange(SNSupportFunc.SF_IMPORT, UI_DataRange.UIDR_Label);
                        break;
                    case 0:
                        if (m_bFocusCate)
                            OnDataExchange(SNSupportFunc.SF_SYNC, UI_DataRange.UIDR_InCategory);
                        else
                            OnDataExchange(SNSupportFunc.SF_SYNC, UI_DataRange.UIDR_Label);
                        break;
                }
            }
        }
        private void onCBMailSendSelectChange(object sender, EventSelChangeArgs e)
        {
            XSendMailCombobox combobox = sender as XSendMailCombobox;
            var sendfrom = combobox.GetSendFrom();
            var uiDataRange = UI_DataRange.UIDR_Selected;
            // The range is chosen from the combobox's send-from source before the selection is
            // examined: a category source mails everything in the category, anything else mails
            // only the selected cards.
            if (sendfrom == XSendMailCombobox.SEND_MAIL_FROM.SMF_CATE)
            {
                uiDataRange = UI_DataRange.UIDR_InCategory;
            }

            if (combobox != null)
            {
                // Returns early only when the list has no selection and no event args were passed.
                if (combobox.cbList.SelectedIndex < 0 && e == null)
                {
                    return;
                }

                // The mail type comes from the event's current selection, not from cbList: 0 To, 1
                // Cc, 2 Bcc, 3 attachment. Other values send nothing.
                switch (e.nCurrSel)
                {
                    case 0:
                        GetSystem().GetCommand().RunSendmail(SendMailType.mailto, uiDataRange);
                        break;
                    case 1:
                        GetSystem().GetCommand().RunSendmail(SendMailType.mailcc, uiDataRange);
                        break;
                    case 2:
                        GetSystem().GetCommand().RunSendmail(SendMailType.mailbcc, uiDataRange);
                        break;
                    case 3:
                        GetSystem().GetCommand().RunSendmail(SendMailType.mailattachment, uiDataRange);
                        break;
                }
            }
        }
        /// <summary>
        /// tbViewMode index 0 selects the list layout. Any other index selects the image layout.
        /// </summary>
        private void OnCBSelectChange(object sender, RoutedEventArgs e)
        {
            if (tbViewMode.nSelIdx == 0)
            {
                OnViewModeList(this, null);
            }
            else
            {
                OnViewModePic(this, null);
            }
        }

        /// <summary>
        /// Action of the DoListMode command. It only moves tbViewMode and cbViewMode to index 0,
        /// the entry that OnCBSelectChange maps to OnViewModeList.
        /// </summary>
        private void OnViewModeList()
        {
            tbViewMode.SetSel(0);
            cbViewMode.SelectedIndex = 0;
        }

        #endregion
        #region Handle Button Event
        /// <summary>
        /// Returns from a print layout to the main one. It restores the main toolbar, menu and
        /// client grid, hides the print and edit ones, and unlocks auto-scan that the print
        /// handlers locked.
        /// </summary>
        private void OnBackMainView()
        {
            ResumeSyncGoogle();

            // 非PreView把上一次PreView打開的東西關掉
            grtbMain.Visibility = Visibility.Visible;
            grtbPreviewPrint.Visibility = Visibility.Hidden;
            grtbEdit.Visibility = Visibility.Hidden;
            grtbPrintEdit.Visibility = Visibility.Hidden;

            menuMain.Visibility = Visibility.Visible;
            menuPrintPreView.Visibility = Visibility.Hidden;
            menuEdit.Visibility = Visibility.Hidden;

            grMainClient.Visibility = Visibility.Visible;
            grMainPrintPreView.Visibility = Visibility.Hidden;
            grMainPrintEdit.Visibility = Visibility.Hidden;

            GetSystem().GetGlobalObj().IsLockAutoScan = false;

            if (WSBSystem.WSSystem.GetSystem() != null && WSBSystem.WSSystem.GetSystem().GetEvent() != null)
            {
                // m_ViewMode is reported as the new mode and m_PrintViewMode as the one being
                // left. This call must come before the reset below, or listeners would receive
                // VM_LIST as the previous mode.
                WSBSystem.WSSystem.GetSystem().GetEvent().NotifySwitchView(this, m_ViewMode, m_PrintViewMode, UI_DataRange.UIDR_Selected, default(EditCmd));
            }

            // VM_LIST here marks that no print layout is active.
            m_PrintViewMode = ViewMode.VM_LIST;
            UpdateRightMaxWidth();
        }
        /// <summary>
        /// Opens print preview without touching m_ViewMode. The print layout is tracked separately
        /// in m_PrintViewMode, so OnBackMainView can report it and the underlying list, image or
        /// detail mode is still known.
        /// </summary>
        private void OnPrintPreview(object sender, RoutedEventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnPrintPreview()...");
            // GA
            GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.Print);

            ResumeSyncGoogle();

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...done");
            // Auto-scan stays locked while the preview is shown. OnBackMainView releases it.
            GetSystem().GetGlobalObj().IsLockAutoScan = true;

            // 非PreView把上一次PreView打開的東西關掉
            grtbMain.Visibility = Visibility.Hidden;
            grtbPreviewPrint.Visibility = Visibility.Visible;
            grtbPrintEdit.Visibility = Visibility.Hidden;

            menuMain.Visibility = Visibility.Hidden;
            menuPrintPreView.Visibility = Visibility.Visible;

            grMainClient.Visibility = Visibility.Hidden;
            grMainPrintPreView.Visibility = Visibility.Visible;
            grMainPrintEdit.Visibility = Visibility.Hidden;

            m_PrintViewMode = ViewMode.VM_PRINT_PREVIEW;
            // Drops the edit column's minimum width while the main client grid is hidden. List and
            // image layouts set it back to 100, detail to 200.
            clEdit.MinWidth = 0;

            if (WSBSystem.WSSystem.GetSystem() != null && WSBSystem.WSSystem.GetSystem().GetEvent() != null)
            {
                // The preview covers the focused category when the category tree has focus,
                // otherwise only the selected cards. m_ViewMode is passed as the previous mode.
                if (m_bFocusCate)
                    WSBSystem.WSSystem.GetSystem().GetEvent().NotifySwitchView(this, ViewMode.VM_PRINT_PREVIEW, m_ViewMode, UI_DataRange.UIDR_InCategory, default(EditCmd));
                else
                    WSBSystem.WSSystem.GetSystem().GetEvent().NotifySwitchView(this, ViewMode.VM_PRINT_PREVIEW, m_ViewMode, UI_DataRange.UIDR_Selected, default(EditCmd));
            }
            UpdateRightMaxWidth();

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnPrintPreview()...done");
        }
        /// <summary>
        /// Opens the print-template editor. Unlike OnPrintPreview it neither resumes Google sync
        /// nor sends analytics, and it always reports the selected-card range.
        /// </summary>
        private void OnPrintEdit(object sender, RoutedEventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnPrintEdit()...");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...done");
            GetSystem().GetGlobalObj().IsLockAutoScan = true;

            // 非Edit把上一次Edit打開的東西關掉
            grtbMain.Visibility = Visibility.Hidden;
            grtbPreviewPrint.Visibility = Visibility.Hidden;
            grtbPrintEdit.Visibility = Visibility.Visible;

            menuMain.Visibility = Visibility.Hidden;
            menuPrintPreView.Visibility = Visibility.Hidden;

            grMainClient.Visibility = Visibility.Hidden;
            grMainPrintEdit.Visibility = Visibility.Visible;
            grMainPrintPreView.Visibility = Visibility.Hidden;
            m_PrintViewMode = ViewMode.VM_PRINT_TEMPLATE_EDIT;
            clEdit.MinWidth = 0;

            if (WSBSystem.WSSystem.GetSystem() != null && WSBSystem.WSSystem.GetSystem().GetEvent() != null)
                WSBSystem.WSSystem.GetSystem().GetEvent().NotifySwitchView(this, ViewMode.VM_PRINT_TEMPLATE_EDIT, m_ViewMode, UI_DataRange.UIDR_Selected, default(EditCmd));
            UpdateRightMaxWidth();

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnPrintEdit()...done");
        }

        /// <summary>
        /// 點選列表模式的按鈕後進行的動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnViewModeList(object sender, RoutedEventArgs e)
        {
            // Already in list mode: the method does nothing, so no notification is sent and no
            // widths are captured.
            if (m_ViewMode == ViewMode.VM_LIST) return;

            // Leaving detail saves the right column's live width so that OnDetailMode can reopen
            // the image edit panel at the size the user left it.
            if (m_ViewMode == ViewMode.VM_DETAIL)
            {
                m_fLastRightWidth = grMainClient.ColumnDefinitions[2].ActualWidth;
            }
            // Detail mode stops Google sync and locks auto-scan, so leaving it, or a print mode,
            // resumes sync and unlocks scanning.
            if (m_ViewMode == ViewMode.VM_DETAIL || m_ViewMode == ViewMode.VM_PRINT_PREVIEW || m_ViewMode == ViewMode.VM_PRINT_TEMPLATE_EDIT)
            {
                ResumeSyncGoogle();
                GetSystem().GetGlobalObj().IsLockAutoScan = false;
            }

            // The advanced search results come back only if advanced search is on. The compare
            // results panel is shown or hidden to match the global compare-search flag.
            if (m_bShowAdvSearch) EnableSearchResult(true);
            if (GetSystem().GetGlobalObj().IsCompareSearching)
            {
                EnableCompareResult(true);
            }
            else EnableCompareResult(false);

            //切換顯示點
            grtbEdit.Visibility = Visibility.Hidden;
            grtbMain.Visibility = Visibility.Visible;
            grtbPreviewPrint.Visibility = Visibility.Hidden;
            grtbPrintEdit.Visibility = Visibility.Hidden;

            menuEdit.Visibility = Visibility.Hidden;
            menuMain.Visibility = Visibility.Visible;
            menuPrintPreView.Visibility = Visibility.Hidden;

            grMainClient.Visibility = Visibility.Visible;
            grMainPrintPreView.Visibility = Visibility.Hidden;
            grMainPrintEdit.Visibility = Visibility.Hidden;

            // 可編輯區的最小寬度
            clEdit.MinWidth = 100;

            // The old mode is kept in m_preVM before being overwritten. It drives the left-width
            // restore below and is sent as the previous mode in the notification.
            m_preVM = m_ViewMode;//保留前一顯示
            m_ViewMode = ViewMode.VM_LIST;

            // List layout: the left splitter is fixed, the middle splitter is draggable and the
            // middle buttons are shown, the reverse of detail mode.
            EnableSplitter(ref gLeft, false);
            EnableSplitter(ref gMiddle, true);
            EnableRightSplitter(true);
            SetMiddleButtomVisible(true);//設定中段按鈕是否可見(加編輯、影像多合一修改)
            SetLeftButtomVisible(false, false);

            // Column 2 is the right panel. In list mode it shows the action panel at
            // m_fActionWidth, the width OnDetailMode captured when it last left list or image
            // mode.
            if (grMainClient.ColumnDefinitions.Count >= 3)
            {
                gRight.Visibility = Visibility.Visible;

                GridLength gridLength = new GridLength(m_fActionWidth, GridUnitType.Pixel);
                this.grMainClient.ColumnDefinitions[2].Width = gridLength;

                plImageEdit.Visibility = Visibility.Hidden;
                pActionPanel.Visibility = Visibility.Visible;

                UpdateActionPanel();
            }

            // 加回左邊寬度
            if (grMainClient.ColumnDefinitions.Count >= 1 && m_fMainLeftWidth >= 0 && m_preVM == ViewMode.VM_DETAIL)
            {
                GridLength gridLength = new GridLength(m_fMainLeftWidth, GridUnitType.Pixel);
                m_fEditLeftWidth = grMainClient.ColumnDefinitions[0].ActualWidth;
                grMainClient.ColumnDefinitions[0].Width = gridLength;
            }

            // 動畫 打開  List View 介面
            gList.Opacity = 0;
            gList.Visibility = Visibility.Visible;
            DoubleAnimation fadeIn = new DoubleAnimation();
            fadeIn.From = 0;
            fadeIn.To = 1;
            fadeIn.Duration = TimeSpan.FromMilliseconds(200);
            fadeIn.FillBehavior = FillBehavior.HoldEnd;
            gList.BeginAnimation(UIElement.OpacityProperty, fadeIn);

            // 隱藏 Edit 和 Data 的介面
            gEdit.Visibility = Visibility.Collapsed;
            gPicAll.Visibility = Visibility.Collapsed;

            ((DelegateCommandBase)doImageMode).RaiseCanExecuteChanged();
            ((DelegateCommandBase)doListMode).RaiseCanExecuteChanged();

            DetermentEnableSatus();

            // Sends the new mode, the previous mode, the selected-card range and a default
            // EditCmd.
            if (WSBSystem.WSSystem.GetSystem() != null && WSBSystem.WSSystem.GetSystem().GetEvent() != null)
                WSBSystem.WSSystem.GetSystem().GetEvent().NotifySwitchView(this, m_ViewMode, m_preVM, UI_DataRange.UIDR_Selected, default(EditCmd));

            // The list takes keyboard focus, and the index bar that detail mode hides is shown
            // again with its height recomputed.
            this.gList.Focus();
            idxBar.Visibility = Visibility.Visible;
            DetermineIndexBarHeight();

            // Auto-scan is unlocked again here on every completed switch, including one from image
            // mode, which had not locked it.
            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            UpdateRightMaxWidth();
        }

        /// <summary>
        /// Switch To Detail Mode
        /// </summary>
        /// <param name="nmd">進入哪個子模式</param>
        private void OnDetailMode(EditCmd nmd)
        {
            // Enters the card detail (edit) layout. nmd is passed through to NotifySwitchView as
            // the sub-mode to open. Unlike the list and image handlers there is no early return,
            // so calling it while already in detail runs every step again and sets m_preVM to
            // VM_DETAIL.
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnDetailMode()...");
            // GA
            GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.EditCard);

            // Google sync is paused and auto-scan is locked for as long as a card is being edited.
            // The list and image handlers undo both.
            StopSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...done");
            GetSystem().GetGlobalObj().IsLockAutoScan = true;

            // The action panel width is captured only when leaving list or image, the two layouts
            // that show pActionPanel in column 2.
            if (m_ViewMode == ViewMode.VM_IMAGE || m_ViewMode == ViewMode.VM_LIST)
            {
                m_fActionWidth = grMainClient.ColumnDefinitions[2].ActualWidth;
            }

            if (m_bShowAdvSearch) EnableSearchResult(false);
            if (GetSystem().GetGlobalObj().IsCompareSearching)
            {
                EnableCompareResult(false);
            }
            // The view-mode combobox is disabled while in detail.
            cbViewMode.IsEnabled = false;
            m_preVM = m_ViewMode;
            m_ViewMode = ViewMode.VM_DETAIL;

            // The left buttons are shown and the middle ones hidden. The left splitter becomes
            // draggable and the middle one fixed, the mirror of list mode.
            SetLeftButtomVisible(true, true);//設定左邊按鈕是否可見(紅X)
            SetMiddleButtomVisible(false);//設定中段按鈕是否可見(加編輯、影像多合一修改)
            EnableSplitter(ref gLeft, true);
            EnableSplitter(ref gMiddle, false);
            gList.Visibility = System.Windows.Visibility.Collapsed;

            //切換顯示點
            grtbEdit.Visibility = Visibility.Visible;
            grtbMain.Visibility = Visibility.Hidden;
            grtbPreviewPrint.Visibility = Visibility.Hidden;

            menuEdit.Visibility = Visibility.Visible;
            menuMain.Visibility = Visibility.Hidden;
            menuPrintPreView.Visibility = Visibility.Hidden;

            grMainClient.Visibility = Visibility.Visible;
            grMainPrintPreView.Visibility = Visibility.Hidden;

            // 可編輯區的最小寬度
            clEdit.MinWidth = 200;

            EnableRightSplitter(true);

            // The list/image left width is saved to m_fMainLeftWidth for the way back. The detail
            // width saved when detail was last left is then applied, skipped while
            // m_fEditLeftWidth is negative.
            if (grMainClient.ColumnDefinitions.Count >= 1)
            {
                m_fMainLeftWidth = grMainClient.ColumnDefinitions[0].ActualWidth;
                if (m_fEditLeftWidth >= 0)
                {
                    GridLength gridLength = new GridLength(m_fEditLeftWidth, GridUnitType.Pixel);
                    grMainClient.ColumnDefinitions[0].Width = gridLength;
                }
            }

            // The right column gets m_fLastRightWidth, saved when the list or image handler last
            // left detail, and shows the image editor instead of the action panel.
            if (grMainClient.ColumnDefinitions.Count >= 3)
            {
                //　　填回影像區原來寬度
                gRight.Visibility = Visibility.Visible;

                GridLength gridLength = new GridLength(m_fLastRightWidth, GridUnitType.Pixel);
                this.grMainClient.ColumnDefinitions[2].Width = gridLength;

                plImageEdit.Visibility = Visibility.Visible;
                pActionPanel.Visibility = Visibility.Hidden;
            }

            gPicAll.Visibility = Visibility.Collapsed;
            gEdit.Opacity = 0;
            gEdit.Visibility = Visibility.Visible;

            // Detail fades in over 1200 ms, against 200 ms for the list and image layouts.
            DoubleAnimation fadeIn = new DoubleAnimation();
            fadeIn.From = 0;
            fadeIn.To = 1;
            fadeIn.Duration = TimeSpan.FromMilliseconds(1200);
            fadeIn.FillBehavior = FillBehavior.HoldEnd;
            gEdit.BeginAnimation(UIElement.OpacityProperty, fadeIn);

            ((DelegateCommandBase)doImageMode).RaiseCanExecuteChanged();
            ((DelegateCommandBase)doListMode).RaiseCanExecuteChanged();

            DetermentEnableSatus();

            if (WSBSystem.WSSystem.GetSystem() != null && WSBSystem.WSSystem.GetSystem().GetEvent() != null)
                WSBSystem.WSSystem.GetSystem().GetEvent().NotifySwitchView(this, m_ViewMode, m_preVM, UI_DataRange.UIDR_Selected, nmd);

            // The index bar is hidden in detail. The list and image handlers show it again.
            this.idxBar.Visibility = Visibility.Hidden;

            UpdateRightMaxWidth();

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnDetailMode()...done");
        }
        /// <summary>
        /// Action of the DoImageMode command. It moves both selectors to index 1, which
        /// OnCBSelectChange maps to OnViewModePic.
        /// </summary>
        private void OnImageMode()
        {
            tbViewMode.SetSel(1);
            cbViewMode.SelectedIndex = 1;
        }


        /// <summary>
        /// Switches to the image (thumbnail) layout. It follows OnViewModeList step for step, with
        /// these differences: gPicAll is shown instead of gList, both splitters are fixed, and the
        /// middle buttons are hidden.
        /// </summary>
        private void OnViewModePic(object sender, RoutedEventArgs e)
        {
            // Already in image mode: nothing is done, and the analytics event at the end is not
            // sent either.
            if (m_ViewMode == ViewMode.VM_IMAGE) return;
            if (m_ViewMode == ViewMode.VM_DETAIL)
            {
                m_fLastRightWidth = grMainClient.ColumnDefinitions[2].ActualWidth;
            }
            if (m_ViewMode == ViewMode.VM_DETAIL || m_ViewMode == ViewMode.VM_PRINT_PREVIEW || m_ViewMode == ViewMode.VM_PRINT_TEMPLATE_EDIT)
            {
                ResumeSyncGoogle();
                GetSystem().GetGlobalObj().IsLockAutoScan = false;
            }

            if (m_bShowAdvSearch) EnableSearchResult(true);
            if (GetSystem().GetGlobalObj().IsCompareSearching)
            {
                EnableCompareResult(true);
            }
            else EnableCompareResult(false);

            //切換顯示點
            grtbEdit.Visibility = Visibility.Hidden;
            grtbMain.Visibility = Visibility.Visible;
            grtbPreviewPrint.Visibility = Visibility.Hidden;
            grtbPrintEdit.Visibility = Visibility.Hidden;

            menuEdit.Visibility = Visibility.Hidden;
            menuMain.Visibility = Visibility.Visible;
            menuPrintPreView.Visibility = Visibility.Hidden;

            grMainClient.Visibility = Visibility.Visible;
            grMainPrintPreView.Visibility = Visibility.Hidden;
            grMainPrintEdit.Visibility = Visibility.Hidden;

            // 可編輯區的最小寬度
            clEdit.MinWidth = 100;


            m_preVM = m_ViewMode;//保留前一顯示
            m_ViewMode = ViewMode.VM_IMAGE;

            //直接顯示圖片
            gEdit.Visibility = Visibility.Collapsed;
            gList.Visibility = Visibility.Collapsed;
            gPicAll.Opacity = 0;
            gPicAll.Visibility = Visibility.Visible;

            DoubleAnimation fadeIn = new DoubleAnimation();
            fadeIn.From = 0;
            fadeIn.To = 1;
            fadeIn.Duration = TimeSpan.FromMilliseconds(200);
            fadeIn.FillBehavior = FillBehavior.HoldEnd;
            gPicAll.BeginAnimation(UIElement.OpacityProperty, fadeIn);

            // As in list mode, the right column shows the action panel at the width captured when
            // list or image was last left for detail.
            if (grMainClient.ColumnDefinitions.Count >= 3)
            {
                gRight.Visibility = Visibility.Visible;

                GridLength gridLength = new GridLength(m_fActionWidth, GridUnitType.Pixel);
                this.grMainClient.ColumnDefinitions[2].Width = gridLength;

                plImageEdit.Visibility = Visibility.Hidden;
                pActionPanel.Visibility = Visibility.Visible;
                UpdateActionPanel();
            }

            // 加回左邊寬度
            if (grMainClient.ColumnDefinitions.Count >= 1 && m_fMainLeftWidth >= 0 && m_preVM == ViewMode.VM_DETAIL)
            {
                GridLength gridLength = new GridLength(m_fMainLeftWidth, GridUnitType.Pixel);
                m_fEditLeftWidth = grMainClient.ColumnDefinitions[0].ActualWidth;
                grMainClient.ColumnDefinitions[0].Width = gridLength;
            }

            SetLeftButtomVisible(false, false);
            EnableSplitter(ref gLeft, false);
            EnableRightSplitter(true);
            SetMiddleButtomVisible(false);
            EnableSplitter(ref gMiddle, false);

            ((DelegateCommandBase)doImageMode).RaiseCanExecuteChanged();
            ((DelegateCommandBase)doListMode).RaiseCanExecuteChanged();

            DetermentEnableSatus();

            // This notification is not wrapped in the null check that the other mode switches use.
            WSBSystem.WSSystem.GetSystem().GetEvent().NotifySwitchView(this, m_ViewMode, m_preVM, UI_DataRange.UIDR_Selected, default(EditCmd));
            DetermineIndexBarHeight();
            idxBar.Visibility = Visibility.Visible;

            UpdateRightMaxWidth();

            // GA
            GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.ImageView);
        }

        /// <summary>
        /// Created on first read. CanExecute is IsCurrentListMode, which the mode-switch handlers
        /// re-query through RaiseCanExecuteChanged after changing m_ViewMode.
        /// </summary>
        public ICommand DoListMode
        {
            get
            {
                if (doListMode == null)
                {
                    doListMode = new DelegateCommand(OnViewModeList, IsCurrentListMode);
                }
                return doListMode;
            }
        }
        public ICommand DoImageMode
        {
            get
            {
                if (doImageMode == null)
                {
                    doImageMode = new DelegateCommand(OnImageMode, IsCurrentImageMode);
                }
                return doImageMode;
            }
        }
        #endregion
        #region "快捷工具列的下拉(更新,幫助,選項,顯示快捷工具列,關閉程式)及點擊快捷工具列的按鈕"
        /// <summary>
        /// 顯示狀態列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Unchecked(object sender, RoutedEventArgs e)
        {
            // Hides the status bar and collapses grid row 3 to zero height. If either element is
            // null, nothing changes.
            if (sbStatus != null && grAll != null)
            {
                sbStatus.Visibility = Visibility.Hidden;
                GridLength gridLength = new GridLength(0, GridUnitType.Pixel);
                grAll.RowDefinitions[3].Height = gridLength;
            }
        }

        /// <summary>
        /// Shows the status bar again and gives row 3 a fixed 21 px height, the inverse of
        /// MenuItem_Unchecked.
        /// </summary>
        private void MenuItem_Checked(object sender, RoutedEventArgs e)
        {
            if (sbStatus != null && grAll != null)
            {
                sbStatus.Visibility = Visibility.Visible;
                GridLength gridLength = new GridLength(21, GridUnitType.Pixel);
                grAll.RowDefinitions[3].Height = gridLength;
            }
        }
        #endregion

        #region WorldCard Option Event
        /// <summary>
        /// Each of these menu handlers opens the options dialog on a fixed page and ignores the
        /// page the user ends on.
        /// </summary>
        private void Option_General_Click(object sender, RoutedEventArgs e)
        {
            DislpayOption(OptionID.OPID_GENERAL);
        }
        private void Option_Userdefine_Click(object sender, RoutedEventArgs e)
        {
            DislpayOption(OptionID.OPID_USERDEFINE);
        }
        private void Option_Display_Click(object sender, RoutedEventArgs e)
        {
            DislpayOption(OptionID.OPID_DISPLAY_FIELD);
        }
        private void Option_Sync_Click(object sender, RoutedEventArgs e)
        {
            DislpayOption(OptionID.OPID_DATAEXCHANGE);
        }
        private void Option_Recog_Click(object sender, RoutedEventArgs e)
        {
            DislpayOption(OptionID.OPID_RECOG);
        }

        private void Option_Scan_Click(object sender, RoutedEventArgs e)
        {
            DislpayOption(OptionID.OPID_SCAN);
        }
        //選項
        private void Option_Click(object sender, RoutedEventArgs e)
        {
            // Opens the options dialog on the page used last time. The page name is read from key
            // LastOpt, section OperationRec, of project.setting in the project's temp folder. A
            // missing or empty value means the general page.
            string strSetting = "";
            OptionID optionID = OptionID.OPID_GENERAL;
            try
            {
                //讀取上次操作的選項
                //Project.setting
                WSBUtility.WCSetting.GetValue(GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_TEMP) + "project.setting", "OperationRec", "LastOpt", out strSetting);
                if (strSetting == null || strSetting.Length == 0)
                {
                    optionID = OptionID.OPID_GENERAL;
                }
                else
                {
                    // The stored text is parsed as an OptionID member name, so "OPID_SCAN" opens
                    // the scan page. A value that does not parse throws, and the catch below logs
                    // a warning and falls back to the general page.
                    optionID = (OptionID)System.Enum.Parse(typeof(OptionID), strSetting);
                }
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog("WMain", LOG_LEVEL.WARNING, "Main.Option_Click Exception : " + ex.Message);
                optionID = OptionID.OPID_GENERAL;
            }

            OptionID ID = DislpayOption(optionID);

            // Stores the page the dialog closed on, so the next open returns there. This write is
            // outside the try, so a failure here is not caught.
            WSBUtility.WCSetting.SetValue(GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_TEMP) + "project.setting", "OperationRec", "LastOpt", ID.ToString());

        }
        /// <summary>
        /// Sets the global TempWindow to this window and returns true without opening a window.
        /// Auto-scan is locked and unlocked again within the same call.
        /// </summary>
        private bool DisplayGoogleSetting(bool showUi)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "DisplayGoogleSetting()...");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...done");
            GetSystem().GetGlobalObj().IsLockAutoScan = true;

            GetSystem().GetGlobalObj().TempWindow = this;
            bool b = true;

            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "DisplayGoogleSetting()...done");
            return b;
        }
        /// <summary>
        /// Shows the modal WSAOption dialog owned by this window, opened at page nID with lParam.
        /// Google sync is stopped and auto-scan locked until ShowDialog returns. The return value
        /// is the page selected when the dialog closed.
        /// </summary>
        private OptionID DislpayOption(OptionID nID, object lParam = null)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "DislpayOption()...");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...done");
            StopSyncGoogle();

            DBVersion currentDBVersion;
            GetSystem().GetDB().GetDataBaseVersion(GetSystem().GetCurrProject().DBID, out currentDBVersion);

            GetSystem().GetGlobalObj().IsLockAutoScan = true;

            WSAOption opt = new WSAOption(nID, lParam);
            opt.Owner = this;
            opt.ShowDialog();
            OptionID ID = opt.SelectID;

            GetSystem().GetGlobalObj().IsLockAutoScan = false;

            ResumeSyncGoogle();

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "DislpayOption()...done");
            return ID;


        }
        #endregion

        /// <summary>
        /// The scan and calibrate wizard commands can execute only while IsScannerConnected is
        /// true. The commands below have no CanExecute delegate, so Prism treats them as always
        /// executable.
        /// </summary>
        public ICommand DoScanWizardCommand
        {
            get
            {
                if (doScanWizardCommand == null)
                {
                    doScanWizardCommand = new DelegateCommand(RunScanWizard, IsScannerConnected);
                }
                return doScanWizardCommand;
            }
        }

        public ICommand DoCalibrateWizardCommand
        {
            get
            {
                if (doCalibrateWizardCommand == null)
                {
                    doCalibrateWizardCommand = new DelegateCommand(RunCalibrateWizard, IsScannerConnected);
                }
                return doCalibrateWizardCommand;
            }
        }

        public ICommand DoOptionCommand
        {
            get
            {
                if (doOptionCommand == null)
                {
                    doOptionCommand = new DelegateCommand(RunOption);
                }
                return doOptionCommand;
            }
        }
        public ICommand DoExportCommand
        {
            get
            {
                if (doExportCommand == null)
                {
                    doExportCommand = new DelegateCommand(RunExport);
                }
                return doExportCommand;
            }
        }

        public ICommand DoImportCommand
        {
            get
            {
                if (doImportCommand == null)
                {
                    doImportCommand = new DelegateCommand(RunImport);
                }
                return doImportCommand;
            }
        }

        public ICommand DoSyncCommand
        {
            get
            {
                if (doSyncCommand == null)
                {
                    doSyncCommand = new DelegateCommand(RunSync);
                }
                return doSyncCommand;
            }
        }

        public ICommand DoGoogleSyncCommand
        {
            get
            {
                if (doGoogleSyncCommand == null)
                {
                    doGoogleSyncCommand = new DelegateCommand(RunGoogleSync);
                }
                return doGoogleSyncCommand;
            }
        }

        public ICommand DoFindCommand
        {
            get
            {
                if (doFindCommand == null)
                {
                    doFindCommand = new DelegateCommand(RunFind);
                }
                return doFindCommand;
            }
        }

        /// <summary>
        /// Merges two selected cards. Auto-scan is locked and Google sync stopped while the merge
        /// runs.
        /// </summary>
        private void OnMergeCard(object sender, EventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnMergeCard()...");
            if (GetSystem() != null)
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
                HideLogo();
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...done");
                GetSystem().GetGlobalObj().IsLockAutoScan = true;
                StopSyncGoogle();

                List<WSCard> cards = GetSystem().GetGlobalObj().CardCollection.GetSelectCards(false);

                // Acts only when exactly two cards are selected and the first reports itself
                // mergeable with the second. Otherwise nothing is merged and no window opens.
                if (cards.Count == 2)
                {
                    bool bPopWindow = false;
                    if (cards[0].IsMergeable(cards[1]))
                    {
                        // A front/back pair is merged directly, with the back card always passed
                        // first: [front A, back B] and [back B, front A] both call MergeCard(B, A,
                        // ...). Any other combination, such as a double-sided first card or two
                        // cards of the same side, falls through to the dialog.
                        switch (cards[0].CardSideType)
                        {
                            case CARD_SIDE_TYPE.CST_FRONT:
                                if (cards[1].CardSideType == CARD_SIDE_TYPE.CST_BACK)
                                {
                                    MergeCard(cards[1], cards[0], true, true, true);
                                    bPopWindow = true;
                                }
                                break;
                            case CARD_SIDE_TYPE.CST_DOUBLE:
                                break;
                            case CARD_SIDE_TYPE.CST_BACK:
                                if (cards[1].CardSideType == CARD_SIDE_TYPE.CST_FRONT)
                                {
                                    MergeCard(cards[0], cards[1], true, true, true);
                                    bPopWindow = true;
                                }
                                break;
                        }

                        // No direct merge was done, so MergeCardWnd is shown modally.
                        if (!bPopWindow)
                        {
                            MergeCardWnd window = new MergeCardWnd();
                            window.Owner = this;
                            window.ShowDialog();
                        }
                    }
                }

                // Reached on every path inside the null check, so the lock and sync pause taken
                // above are always released.
                GetSystem().GetGlobalObj().IsLockAutoScan = false;
                ResumeSyncGoogle();
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnMergeCard()...done");
        }
    }
}
