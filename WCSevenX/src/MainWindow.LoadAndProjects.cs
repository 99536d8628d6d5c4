/*
 * Runs the main window's startup and its project lifecycle, and keeps the window's layout in step
 * with the loaded project. After the window loads, it checks free disk space, switches to software
 * rendering, initialises the project, scanner and updater, and fills the recent-projects menu.
 * OpenProject and CreateProject show a dialog and then follow the same success path: ShowClient
 * fades the client area in, listeners are told about the new current project, and on the first
 * success only (guarded by m_bEventRecive) the default events are hooked and the Google sync check
 * runs. CheckGoogleSync owns a single lazily created 30-second DispatcherTimer whose ticks start a
 * Google sync unless one is already running. Helpers resize grid rows and columns to show or hide
 * the search rows and the action panel.
 */
using System;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.IO;

using WSAImageView;
using WSAListView;
using WSACategory;
using WSBScan;
using WSBUtility;
using WSBSystem;
using MiriVio;
using WCSQLDB;
using WSBSync;
using WSAUtilityUI;
using WSAScanWzd;
using WSBGlobal;
using WSAEdit;
using Penpower.Update;
using WSABaseUI;

using System.Windows.Interop;
using Microsoft.Win32;

using Microsoft.Practices.Prism.Commands;

namespace WCSevenX
{
    public partial class MainWindow : Window
    {
        #region Google Sync
        /// <summary>
        /// Sets the sync status text and then starts or stops the background timer from the current
        /// Google settings. Any exception is logged at INFO level and swallowed, so a failure
        /// leaves the timer as it was.
        /// </summary>
        private void CheckGoogleSync()
        {
            try
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "CheckGoogleSync begin");

                // When there are no sync settings at all, the method returns before touching the
                // timer, so a timer that is already running keeps ticking.
                if (GetSystem().GetSyncSetting() == null)
                {
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "CheckGoogleSync GetSystem().GetSyncSetting() null");
                    return;
                }

                // The else branch at the bottom is reached only when settings exist but
                // GoogleSetting is null.
                if (GetSystem().GetSyncSetting() != null && GetSystem().GetSyncSetting().GoogleSetting != null)
                {
                    // status
                    if (GetSystem().GetSyncSetting().GoogleSetting.IsBackGroundSync)
                        SetsSyncStatus(XBSyncStatus.XSS_STANDBY, GetString(MLG_MAINFRAME.strID.ID_GOOGLE_SYNC_WORKING));
                    else
                        SetsSyncStatus(XBSyncStatus.XSS_DISABLE, GetString(MLG_MAINFRAME.strID.ID_GOOGLE_SYNC_NOT_ACTIVE));

                    // The status above depends only on IsBackGroundSync, so it reads standby even
                    // while no project is open and the timer stays off.
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "CheckGoogleSync IsBackGroundSync");
                    // The timer runs only when background sync is on and a project is open. In
                    // every other case it is stopped but kept, so it can be reused later.
                    if (GetSystem().GetSyncSetting().GoogleSetting.IsBackGroundSync
                        && GetSystem().GetCurrProject() != null)
                    {
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "CheckGoogleSync IsBackGroundSync true");
                        // The timer and its Tick handler are created once per window. Later calls
                        // only Start or Stop the same instance, which keeps the handler from being
                        // attached twice.
                        if (m_TimerGoogleSync == null)
                        {
                            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "CheckGoogleSync m_TimerGoogleSync");
                            m_TimerGoogleSync = new DispatcherTimer();
                            m_TimerGoogleSync.Tick += new EventHandler(m_TimerGoogleSync_Tick);
                            // TimeSpan(0, 0, 30) means hours, minutes, seconds, so the timer fires
                            // every 30 seconds.
                            m_TimerGoogleSync.Interval = new TimeSpan(0, 0, 30);
                            // m_bStopGoogleSync is reset only when the timer is first created, not
                            // on each later Start.
                            m_bStopGoogleSync = false;
                        }

                        m_TimerGoogleSync.Start();
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "CheckGoogleSync m_Time start");
                    }
                    else
                    {
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "CheckGoogleSync IsBackGroundSync false");
                        if (m_TimerGoogleSync != null)
                        {
                            m_TimerGoogleSync.Stop();
                        }
                    }

                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "CheckGoogleSync end");
                }
                else
                {
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "CheckGoogleSync GetSystem().GetSyncSetting().GoogleSetting null");
                }
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "CheckGoogleSync exception : " + ex.Message);
            }
        }

        /// <summary>
        /// Fires every 30 seconds while the timer runs. If a sync is still marked as in progress,
        /// the tick is skipped rather than starting a second sync on top of it.
        /// </summary>
        void m_TimerGoogleSync_Tick(object sender, EventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "m_TimerGoogleSync_Tick()...");

            if (!GetSystem().GetGlobalObj().IsGoogleSyncing)
            {
                SyncingGoogle(false);
            }

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "m_TimerGoogleSync_Tick()...done");
        }

        #endregion


        /// <summary>
        /// Shows or hides the right-hand action panel by changing grid column 2 between
        /// m_fActionWidth pixels and 0. The clEdit check returns early before the named controls
        /// exist.
        /// </summary>
        private void UpdateActionPanel()
        {
            if (clEdit == null)
                return;

            if (IsShowActionPanel)
            {
                // The 200 px minimum on the edit column applies only while the panel takes space.
                // It drops to 0 when the panel is hidden so the edit column can shrink.
                clEdit.MinWidth = 200;
                gRight.Visibility = System.Windows.Visibility.Visible;

                System.Windows.GridLength ActionPanelWidth = new System.Windows.GridLength(m_fActionWidth, GridUnitType.Pixel);
                grMainClient.ColumnDefinitions[2].Width = ActionPanelWidth;
                EnableRightSplitter(true);
                // The image-edit panel is collapsed in both branches, so calling this method
                // always replaces image editing with the action panel or with nothing.
                plImageEdit.Visibility = Visibility.Collapsed;
                pActionPanel.Visibility = Visibility.Visible;
            }
            else
            {
                clEdit.MinWidth = 0;
                // gRight is Hidden rather than Collapsed. That matters little here because its
                // column width is also set to 0.
                gRight.Visibility = System.Windows.Visibility.Hidden;

                System.Windows.GridLength ActionPanelWidth = new System.Windows.GridLength(0, GridUnitType.Pixel);
                grMainClient.ColumnDefinitions[2].Width = ActionPanelWidth;
                EnableRightSplitter(false);
                plImageEdit.Visibility = Visibility.Collapsed;
                pActionPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Row 1 of gMiddleAll holds the compare-result bar: 40 px when shown, 0 px when hidden.
        /// The clear-search status is then rechecked because it depends on which rows are visible.
        /// </summary>
        private void EnableCompareResult(bool bEnable)
        {
            if (bEnable)
            {
                System.Windows.GridLength GlParentHeight = new System.Windows.GridLength(40, GridUnitType.Pixel);
                gMiddleAll.RowDefinitions[1].Height = GlParentHeight;
            }
            else
            {
                System.Windows.GridLength GlParentHeight = new System.Windows.GridLength(0, GridUnitType.Pixel);
                gMiddleAll.RowDefinitions[1].Height = GlParentHeight;
            }
            CheckShowClearSearchStatus();
        }

        /// <summary>
        /// Same scheme as EnableCompareResult, but for row 0, which holds the advanced-search
        /// result bar.
        /// </summary>
        private void EnableSearchResult(bool bEnable)
        {
            if (bEnable)
            {
                System.Windows.GridLength GlParentHeight = new System.Windows.GridLength(40, GridUnitType.Pixel);
                gMiddleAll.RowDefinitions[0].Height = GlParentHeight;
            }
            else
            {
                System.Windows.GridLength GlParentHeight = new System.Windows.GridLength(0, GridUnitType.Pixel);
                gMiddleAll.RowDefinitions[0].Height = GlParentHeight;
            }
            CheckShowClearSearchStatus();
        }

        /// <summary>
        /// Enabling any kind of search first turns compare mode off, so the compare and search bars
        /// are never both shown by this handler.
        /// </summary>
        private void OnSearchEnable(object sender, SearchEventArgs e)
        {
            /// Handle and enable  Quick and Advance Search Area on the cabinet UP
            if (e.bEnableSearch)
            {
                WSSystem.GetSystem().GetGlobalObj().IsCompareSearching = false;
                EnableCompareResult(false);
            }

            // m_bNormalSearch tracks only simple-search events. Events of other types leave it
            // unchanged.
            if (e.stType == Searchtype.ST_SIMP)
                m_bNormalSearch = e.bEnableSearch;

            // The advanced bar is shown only when advanced search is being enabled. Every other
            // event, including enabling a simple search, clears m_bShowAdvSearch and collapses row
            // 0.
            if (e.bEnableSearch && e.stType == Searchtype.ST_ADVANCE)
            {
                m_bShowAdvSearch = true;
                EnableSearchResult(true);
                CheckShowClearSearchStatus();
            }
            else
            {
                m_bShowAdvSearch = false;
                EnableSearchResult(false);
                CheckShowClearSearchStatus();
            }
        }

        /// <summary>
        /// Chooses the top-banner image from the product type using pack URIs into the
        /// application's Images folder. Cloud and any other product types leave tbLogo's existing
        /// source unchanged, and image load errors are logged rather than thrown.
        /// </summary>
        private void LoadLogo()
        {
            try
            {
                switch (GetSystem().GetProduct().ProductType)
                {
                    case ProductType.PT_WCLINK:
                        {
                            Uri more_sources = new Uri("pack://application:,,,/Images/bg_top-2.png", UriKind.Absolute);
                            if (more_sources != null)
                                tbLogo.Source = BitmapFrame.Create(more_sources);
                        }
                        break;
                    case ProductType.PT_WCRETAIL:
                        {
                            Uri more_sources = new Uri("pack://application:,,,/Images/bg_top-3.png", UriKind.Absolute);
                            if (more_sources != null)
                                tbLogo.Source = BitmapFrame.Create(more_sources);
                        }
                        break;
                    case ProductType.PT_WCCLOUD:
                    {
                    }
                    break;
                    default:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.ERROR, "AboutProductWnd CONST Exception : " + ex.Message);
            }

        }

        /// <summary>
        /// Runs once the window is loaded. If free space on the local application data drive is
        /// below iAvailableFreeSpaceNeed MB, it warns and closes the window and does nothing else.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded INIT");
            // check right before critical problem
            string strDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // strip out drive letter
            DriveInfo dataDrive = new DriveInfo(strDataFolder);

            // The free space is measured in megabytes, so the comparison with
            // iAvailableFreeSpaceNeed is in MB as well.
            double dAvailableFreeSpace = AvailableFreeSpaceFormatted(dataDrive, MainWindow.DiskSizeUnit.MegaBytes);
            // reserve 100MB
            if (dAvailableFreeSpace < iAvailableFreeSpaceNeed)
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "AvailableFreeSpace not enough : " + dAvailableFreeSpace.ToString() + "MB");
                // Write it into the translation
                string strWarnMessage = string.Format(GetString(MLG_MAINFRAME.strID.ID_AVAILABLESPACENOTENOUGH), strDataFolder.Substring(0, 1), (iAvailableFreeSpaceNeed.ToString() + "MB"));
                // The message's first placeholder is the first character of the data path, which
                // is the drive letter for a path such as C:\Users\...\AppData\Local, giving "C".
                m_System.ShowMessageBox(strWarnMessage, MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
                // Close() ends the handler's work here; none of the startup below runs.
                Close();
            }
            else
            {
                // get hwndsource
                System.Windows.Interop.HwndSource source = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
                // change to software render
                source.CompositionTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;

                // An empty window handle only triggers an error message; startup still continues.
                if (m_hWnd == IntPtr.Zero)
                {
                    m_System.ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_WND_FAIL), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                }
                // init combox list
                cbViewMode.SelectedIndex = 0;

                // Track Time
                GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.Launch);

                // When project initialisation fails, only the recent-projects menu is filled (else
                // branch). The promotion, device registration and region logging after the if/else
                // run in both cases.
                if (CheckProjectInit(GetSystem().GetInitRtn()))
                {
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 1");
                    UpdateProjectName();
                    UpdateUITreeMode();

                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 2");
                    UpdateRecentPorject();

                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 3");
                    CheckScannerState();

                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 4");
                    LoadLogo();

                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 5");
                    SetMachineStatus();

                    // Makes the Prism commands re-query CanExecute now that a project may be
                    // loaded, so their menu items and buttons refresh their enabled state.
                    doOptionCommand.RaiseCanExecuteChanged();
                    doExportCommand.RaiseCanExecuteChanged();
                    doImportCommand.RaiseCanExecuteChanged();
                    doSyncCommand.RaiseCanExecuteChanged();
                    doGoogleSyncCommand.RaiseCanExecuteChanged();

                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 6");
                    // Creates the Google sync progress dialog once and clears the global syncing
                    // flag, so the first timer tick is not skipped.
                    m_GoogleSync = new SyncProcDlg(true);
                    GetSystem().GetGlobalObj().IsGoogleSyncing = false;
                    m_GoogleSync.Owner = this;
                    // Subscribes only when no handler is attached yet, so the status handler is
                    // not added twice.
                    if (OnSyncStatusChange == null)
                    {
                        OnSyncStatusChange += new EventSyncStatusChange(MainWindow_OnSyncStatusChange);
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 7");
                    }

                    //check scaner connection
                    m_bOnLineScannerCnt = GetSystem().GetScan().IsScannerConnect();
                    // Reads the connection state first; the name is fetched only for a connected
                    // scanner.
                    if (m_bOnLineScannerCnt)
                    {
                        m_strOnLineScannerName = GetSystem().GetScan().GetMachineName();
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 8");
                    }

                    // check scanner status
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 8-1");
                    // CheckScannerState already ran above, before m_bOnLineScannerCnt was
                    // refreshed. This second call sees the connection state just read.
                    CheckScannerState();

                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 8-2");
                    //check calibrate
                    if (GetSystem().GetScan() != null)
                    {
                        // The calibration wizard runs only when a scanner is connected and reports
                        // that it needs calibration.
                        if (m_bOnLineScannerCnt && GetSystem().GetScan().IsNeedCalibrate())
                        {
                            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 9");
                            RunCalibrateWizard();
                            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 10");
                        }
                    }

                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 11");

                    // For a Simplified Chinese UI, MenuSweibo is removed and reinserted at index
                    // 0, which moves it to the top of the social-network menu.
                    if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_SC)
                    {
                        nuSocialnewwork.Items.Remove(MenuSweibo);
                        nuSocialnewwork.Items.Insert(0, MenuSweibo);
                    }
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 12");
                    // The updater runs only when an updater object exists and an update path is
                    // configured. Its result comes back asynchronously through UpdateReturn.
                    if (m_PenPowerUpdate != null)
                    {
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 13");
                        String sUpdateXMLPath = GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_UPDATE);
                        if (sUpdateXMLPath != null)
                        {
                            String strConfig = GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_MAIN);
                            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 14");
                            m_PenPowerUpdate.RunUpdate(strConfig, sUpdateXMLPath, new PenPowerUpdate.UpdateReturnDelegate(UpdateReturn));
                            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 15");
                        }
                    }
                }
                else
                {
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 16");
                    UpdateRecentPorject();
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded 17");
                }
                #region Product Promotion
                if (GetSystem().IsShowPromotion())
                {
                    ShowPromotionAD(true);
                }
                #endregion
                GetSystem().GetCommand().RunCheckDeviceRegist();


                string sLocationCode = RegionHelper.GetLocationCode();
                string sRegionCode = RegionHelper.GetRegionCode();

                GetSystem().WriteLog("Region", LOG_LEVEL.INFO, "geoId location=" + sLocationCode + ", region=" + sRegionCode + ".");
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "Window_Loaded finish");
            }
        }

        /// <summary>
        /// Dereferences GetCurrProject() without a null check. In Window_Loaded it runs only after
        /// CheckProjectInit succeeds, and OpenProject calls it only on its success path.
        /// </summary>
        private void UpdateUITreeMode()
        {
            tbIES.SwitchMode(GetSystem().GetCurrProject().UITreeMode);
            // The Sync menu is shown for UTM_SLayerMCate and hidden for UTM_MLayerSCate. Any other
            // mode leaves its visibility unchanged.
            switch (GetSystem().GetCurrProject().UITreeMode)
            {
                case UI_TREEMODE.UTM_SLayerMCate:
                    muSync.Visibility = System.Windows.Visibility.Visible;
                    break;
                case UI_TREEMODE.UTM_MLayerSCate:
                    muSync.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Builds the title as "ProductName - ProjectName (type)", or just the product name when no
        /// project is open. Projects in UTM_SLayerMCate mode get the ID_DBTYPE_MLSC label; all
        /// other modes get ID_DBTYPE_SLMC.
        /// </summary>
        private void UpdateProjectName()
        {
            if (GetSystem() != null)
            {
                if (GetSystem().GetProduct() != null)
                {
                    if (GetSystem().GetCurrProject() != null)
                    {
                        if (GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                            Title = GetSystem().GetProduct().ProductName + " - " + GetSystem().GetCurrProject().ProjectName + " (" + GetString(MLG_MAINFRAME.strID.ID_DBTYPE_MLSC) + ")";
                        else
                            Title = GetSystem().GetProduct().ProductName + " - " + GetSystem().GetCurrProject().ProjectName + " (" + GetString(MLG_MAINFRAME.strID.ID_DBTYPE_SLMC) + ")";
                    }
                    else
                        Title = GetSystem().GetProduct().ProductName;
                }
            }

        }

        // refresh the recent projects menu
        private void UpdateRecentPorject()
        {
            // Fills three fixed menu slots from the registry list in order. For example, with two
            // projects, slots 1 and 2 show "1. name" and "2. name" with gray paths underneath, and
            // slot 3 is collapsed. Projects beyond the third are not shown.
            List<ProjectReg> Projects = SystemRegKey.GetProjectList();
            if (Projects != null)
            {
                if (Projects.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        MenuItem mHeadItem = null;
                        switch (i)
                        {
                            case 0:
                                mHeadItem = muDBRecent1;
                                break;
                            case 1:
                                mHeadItem = muDBRecent2;
                                break;
                            case 2:
                                mHeadItem = muDBRecent3;
                                break;
                        }
                        if (i < Projects.Count)
                        {
                            mHeadItem.Visibility = Visibility.Visible;
                            Grid g = new Grid();
                            StackPanel sp = new StackPanel();
                            sp.Orientation = System.Windows.Controls.Orientation.Vertical;
                            // add project name
                            Label lbProject = new Label();
                            // The name is passed through PlusUnderLine because a WPF Label's
                            // content treats an underscore as an access-key marker; doubling it
                            // shows a literal underscore.
                            lbProject.Content = (i + 1).ToString() + ". " + PlusUnderLine(Projects[i].Name);
                            // its path
                            TextBlock lbPath = new TextBlock();
                            lbPath.Text = Projects[i].Path;
                            lbPath.Margin = new System.Windows.Thickness(10, 0, 0, 0);
                            lbPath.Foreground = Brushes.Gray;

                            lbPath.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                            mHeadItem.IsCheckable = false;
                            sp.Children.Add(lbProject);
                            sp.Children.Add(lbPath);
                            g.Children.Add(sp);
                            mHeadItem.Header = g;
                        }
                        else
                        {
                            mHeadItem.Visibility = Visibility.Collapsed;
                        }
                    }
                    // The spRecent element is shown whenever at least one project exists, and
                    // collapsed when the list is null or empty.
                    spRecent.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    muDBRecent1.Visibility = System.Windows.Visibility.Collapsed;
                    muDBRecent2.Visibility = System.Windows.Visibility.Collapsed;
                    muDBRecent3.Visibility = System.Windows.Visibility.Collapsed;
                    spRecent.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {
                muDBRecent1.Visibility = System.Windows.Visibility.Collapsed;
                muDBRecent2.Visibility = System.Windows.Visibility.Collapsed;
                muDBRecent3.Visibility = System.Windows.Visibility.Collapsed;
                spRecent.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Doubles every underscore, so "my_db_1" becomes "my__db__1". Null and empty strings are
        /// returned unchanged.
        /// </summary>
        private string PlusUnderLine(string strStr)
        {
            if (string.IsNullOrEmpty(strStr)) return strStr;
            int iLenth = strStr.Length;
            // Walks from the end so each insertion only shifts characters that have already been
            // visited. Scanning forward would meet the inserted "_" again and repeat the
            // insertion.
            for (int i = iLenth - 1; i >= 0; i--)
            {
                if (strStr[i] == '_')
                {
                    strStr = strStr.Insert(i, "_");
                }
            }
            return strStr;
        }

        /// <summary>
        /// Forwards sync status events raised through OnSyncStatusChange to the status bar.
        /// </summary>
        void MainWindow_OnSyncStatusChange(object sender, EventSyncStatusArgs e)
        {

            SetsSyncStatus(e.status, e.strMsg);

        }

        /// <summary>
        /// Only the PT_WCLINK product checks the format. A database whose version is SQLSV or SQCE
        /// and whose type is SLMC triggers the modal ConvertDBFmt dialog.
        /// </summary>
        private void CheckDBFmt()
        {

            switch (WSProduct.GetProductType())
            {
                case ProductType.PT_WCLINK:
                    {
                        DBVersion dbVer = DBVersion.DBVERSION_NONE;

                        if (GetSystem().GetCurrProject() != null && GetSystem().GetDB() != null)
                        {

                            WSResult rtn = GetSystem().GetDB().GetDataBaseVersion(GetSystem().GetCurrProject().DBID, out dbVer);
                            DBType dbType;
                            GetSystem().GetDB().GetDataBaseType(GetSystem().GetCurrProject().DBID, out  dbType);
                            // Only the version call's result is checked. If that query fails, no
                            // dialog is shown, and the type query's own result is not examined.
                            if (rtn.Success)
                            {
                                if ((dbVer == DBVersion.DBVERSION_SQLSV || dbVer == DBVersion.DBVERSION_SQCE) && dbType == DBType.SLMC)
                                {
                                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.ERROR, "dbversion is " + dbVer.ToString());
                                    ConvertDBFmt cdlg = new ConvertDBFmt();
                                    cdlg.Owner = this;
                                    cdlg.ShowDialog();
                                }
                            }
                        }
                    }
                    break;
                case ProductType.PT_WCRETAIL:
                    break;
                case ProductType.PT_WCCLOUD:
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Listeners are told the current project is now null before the project is actually
        /// closed, so they can release it while it is still open. The client area is hidden last.
        /// </summary>
        public void CloseProject()
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "CloseProjecta");
            GetSystem().GetEvent().NotifyCurrentProjectChange(this, null);
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "CloseProjectb");
            GetSystem().CloseCurrProject();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "CloseProjectc");
            HideClient();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "CloseProjectd");
        }

        /// <summary>
        /// Opens an existing project and returns whether one ended up open. With bAskFolder, the
        /// file dialog is shown again until the open succeeds, is cancelled, or the project is
        /// reported missing; any other open result loops back to the dialog. Without bAskFolder,
        /// one attempt is made using the kept project path.
        /// </summary>
        public bool OpenProject(bool bShowPasswordDlg = true, bool bAskFolder = true, string strFolder = null)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OpenProject");

            bool bAsk = true;
            bool bOK = false;

            while (bAsk)
            {
                if (bAskFolder)
                {
                    OpenFileDialog fileDlg = new OpenFileDialog();
                    fileDlg.DefaultExt = ".wrp";
                    fileDlg.Multiselect = false;
                    fileDlg.Filter = GetString(MLG_MAINFRAME.strID.ID_WORLDCARD_PRJFILE) + "|*.wrp";
                    fileDlg.InitialDirectory = GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_DEFAULT_WORK_PROJECT);
                    // Only the .wrp file's directory is used. The file name merely gives the
                    // dialog a default selection.
                    fileDlg.FileName = "Default.wrp";
                    Nullable<bool> result = fileDlg.ShowDialog(this);
                    if (result == true)
                    {
                        string strFile = fileDlg.FileName;
                        strFile = Path.GetDirectoryName(strFile);
                        if (!string.IsNullOrEmpty(strFile))
                        {
                            strFolder = strFile;
                            if (!string.IsNullOrEmpty(strFolder))
                            {
                                // Ensures a trailing backslash, so "D:\Data" becomes "D:\Data\"
                                // before the validity check.
                                if (strFolder[strFolder.Length - 1] != '\\')
                                { //  not base on folder.
                                    strFolder += "\\";
                                }
                            }
                            // If the chosen folder is not a valid project, the code checks whether
                            // the directory name ends with ProductKeyName, ignoring case. If it
                            // does, the folder is used as is; if not, a ProductKeyName subfolder
                            // is appended, giving "D:\Data\" + key + "\".
                            if (!GetSystem().IsProjectValidate(strFolder))
                            {// If PW6 Folder Invalidate then append PW6 Project Folder to store  DB
                                string PW6_PRODUCT_KEY_NAME = WSProduct.ProductKeyName.ToLower(); // PW6 Key name

                                int nAppendLen = strFile.Length - PW6_PRODUCT_KEY_NAME.Length;

                                // nAppendLen must be positive, so a directory path no longer than
                                // the key name keeps the folder computed above.
                                if (nAppendLen > 0)
                                {
                                    string strPW6FormatName = strFile.Substring(nAppendLen, PW6_PRODUCT_KEY_NAME.Length).ToLower();
                                    if (strPW6FormatName == PW6_PRODUCT_KEY_NAME)
                                    { // if format is right and then do nothing
                                        strFolder = strFile + "\\";
                                    }
                                    else // not represent it is not PW7 format
                                        strFolder = strFile + "\\" + WSProduct.ProductKeyName + "\\";
                                }
                            }

                        }

                    }
                    else
                    {
                        bAsk = false;
                        // Cancelling the file dialog returns false at once, skipping the close,
                        // hide and retry prompt of the failure path below.
                        return false;

                    }

                }
                else
                {
                    // The kept path is seeded from strFolder only when it is not already set, so
                    // an earlier kept path wins over the argument.
                    if (!string.IsNullOrEmpty(strFolder) && string.IsNullOrEmpty(GetSystem().m_strKeepProjectName)) GetSystem().m_strKeepProjectName = strFolder;
                    strFolder = GetSystem().m_strKeepProjectName;
                    bAsk = false;
                }
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OpenProjecta");
                if (!string.IsNullOrEmpty(strFolder))
                {
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OpenProjectb");
                    WSSystem.OPENDB_RTN rtn = GetSystem().OpenExistProject(strFolder, this, bShowPasswordDlg);
                    switch (rtn)
                    {
                        // A missing project is removed from the registry's recent list and the
                        // menu is rebuilt. bOK stays false, so the failure path below still runs.
                        case WSSystem.OPENDB_RTN.OPENDB_MISSING:
                            SystemRegKey.RemoveProjectR(strFolder);
                            UpdateRecentPorject();
                            bAsk = false;
                            break;
                        case WSSystem.OPENDB_RTN.OPENDB_OK:
                            bOK = true;
                            bAsk = false;
                            break;
                        case WSSystem.OPENDB_RTN.OPENDB_CANCEL:
                            bOK = false;
                            bAsk = false;
                            break;
                        // Any other result leaves bAsk true. With bAskFolder that shows the dialog
                        // again; without it, the check just below ends the loop.
                        default:
                            break;
                    }
                    if (!bAskFolder) bAsk = false;
                }

            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OpenProject2");
            if (bOK)
            {
                // On success the steps run in this order: sync settings, the format check that may
                // show a conversion dialog, registry record of the last project, and the cached
                // database password. After these, the client is shown and listeners are notified.
                GetSystem().CreateSyncSetting(true);
                CheckDBFmt();
                string strDBName = GetSystem().GetCurrProject().ProjectName;
                // The result of writing the last project is ignored; an unsuccessful write does
                // not stop the open.
                if (!SystemRegKey.WriteLastProjectR(strFolder, strDBName))
                {

                }
                #region SetDBPassword
                string strPw = GetSystem().GetDB().GetDBPassword(GetSystem().GetCurrProject().DBID);
                GetSystem().GetGlobalObj().DBPassWord = strPw;
                #endregion
                // show client
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OpenProject3");
                ShowClient();

                GetSystem().GetEvent().NotifyCurrentProjectChange(this, GetSystem().GetCurrProject());
                // m_bEventRecive makes the default event hookup and the Google sync check run only
                // on the first successful open or create for this window.
                if (GetSystem() != null && !m_bEventRecive)
                {
                    SetDefaultNotifyEvent();
                    CheckGoogleSync();
                    m_bEventRecive = true;
                }
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OpenProject4");
                grMainClient.Visibility = System.Windows.Visibility.Visible;
                DetermentEnableSatus();
                UpdateProjectName();
                UpdateUITreeMode();
                UpdateRecentPorject();
                // The kept project path is cleared on both the success and failure paths, so a
                // later non-dialog call needs a path again.
                GetSystem().m_strKeepProjectName = null;
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OpenProject5");
                // Scanner state is re-read after opening, and the name is fetched regardless of
                // whether a scanner is connected.
                if (GetSystem() != null && GetSystem().GetScan() != null)
                {
                    m_bOnLineScannerCnt = GetSystem().GetScan().IsScannerConnect();
                    CheckScannerState();
                    m_strOnLineScannerName = GetSystem().GetScan().GetMachineName();
                    SetMachineStatus();
                }
            }
            else
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OpenProject6");
                GetSystem().CloseCurrProject();
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OpenProject7");
                DetermentEnableSatus();
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OpenProject8");
                HideClient();
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OpenProject9");
                GetSystem().m_strKeepProjectName = null;
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OpenProject10");
                // Answering Yes recurses into OpenProject with its defaults, which shows the file
                // dialog, and its result becomes this call's result. Answering No closes the
                // window.
                if (GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_OPENFAIL_MSG) + GetSystem().GetLastPrjPath() + GetString(MLG_MAINFRAME.strID.ID_SELPRJ_CHECK), MessageBoxButton.YesNo, this, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    bOK = OpenProject();
                }
                else
                {
                    OnFlieClose(this, null);
                }
                
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OpenProjecte");
            return bOK;
        }

        /// <summary>
        /// A category change only re-evaluates which commands are enabled.
        /// </summary>
        public void MainWindow_OnCategoryChange(object sender, CategoryChangeEventArgs e)
        {
            DetermentEnableSatus();
        }

        /// <summary>
        /// Shows the modal NewDbDlg. Google sync is stopped and auto-scan is locked while the
        /// dialog is open, then both are restored on either outcome.
        /// </summary>
        public bool CreateProject(UI_TREEMODE treeMode, bool bByUI = false)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "CreateProject()...");

            StopSyncGoogle();

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...done");

            GetSystem().GetGlobalObj().IsLockAutoScan = true;
            NewDbDlg ndlg = new NewDbDlg();
            ndlg.InitMode = treeMode;
            ndlg.Owner = this;
            ndlg.ShowDialog();
            // Success follows the same steps as OpenProject's success path, including the
            // once-only event hookup guarded by m_bEventRecive.
            if (ndlg.DialogResult == true)
            {
                GetSystem().CreateSyncSetting(true);
                ShowClient();
                GetSystem().GetEvent().NotifyCurrentProjectChange(this, GetSystem().GetCurrProject());
                if (GetSystem() != null && !m_bEventRecive)
                {
                    SetDefaultNotifyEvent();
                    CheckGoogleSync();
                    m_bEventRecive = true;
                }
                grMainClient.Visibility = System.Windows.Visibility.Visible;
                DetermentEnableSatus();
            }
            else
            {
                // On cancel, the client is hidden only when bByUI is false, so a cancel started
                // from the UI keeps the current view.
                if (!bByUI)
                    HideClient();
            }
            // These refreshes run whether the dialog was accepted or cancelled. UpdateUITreeMode
            // here reads the current project without a null check.
            UpdateProjectName();
            UpdateUITreeMode();
            UpdateRecentPorject();
            DetermentEnableSatus();
            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            ResumeSyncGoogle();
            // The return value reflects only whether the dialog was accepted.
            return ndlg.DialogResult == true;
        }

        /// <summary>
        /// Collapses the client area and disables the search box; this is the inverse of
        /// ShowClient's first steps.
        /// </summary>
        public void HideClient()
        {
            grMainClient.Visibility = System.Windows.Visibility.Collapsed;
            cbSearch.Visibility = System.Windows.Visibility.Collapsed;
            cbSearch.IsEnabled = false;
        }

        /// <summary>
        /// Re-enables search and fades the client grid from opacity 0 to 1 over 800 ms.
        /// </summary>
        public void ShowClient()
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "ShowClient 1");
            cbSearch.IsEnabled = true;
            cbSearch.Visibility = System.Windows.Visibility.Visible;
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "ShowClient 2");
            // Set to visible 
            grMainClient.Opacity = 0;
            grMainClient.Visibility = System.Windows.Visibility.Visible;
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "ShowClient 3");
            DoubleAnimation anim = new DoubleAnimation(grMainClient.Opacity, 1, TimeSpan.FromMilliseconds(800));
            grMainClient.BeginAnimation(UIElement.OpacityProperty, anim);
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "ShowClient 4");

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "ShowClient 5");
            // Card sorting and category setup run only while a database is available. The card
            // collection's sorted view is bound to the list view's Items so that both share one
            // ordering.
            if (GetSystem().GetDB() != null)
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "ShowClient 6");
                GetSystem().GetGlobalObj().CardCollection.SortedCardCollection = lvCardList.Items;
                plCategory.InitialCategory();
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "ShowClient 7");
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "ShowClient 8");
        }
    }


}
