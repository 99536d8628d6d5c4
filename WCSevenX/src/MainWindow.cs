/*
 * Decides which of the main window's commands, menus and status texts are available, and follows
 * scanner, project and selection state. ScanFunc is the hub: CheckScannerState picks its value
 * from database readiness, the scan object and m_bOnLineScannerCnt, and the ScanFunc setter pushes
 * that value to the status bar, the scan button and the shared system object, then calls
 * SetMachineStatus to relabel the machine name and enable or disable the scan menus.
 * OnSourceInitialized hooks Win32 messages, hands the window handle to the scan object and
 * subscribes DoCmdGetVidPid so that OnVidPidGet re-runs CheckScannerState. DetermentEnableSatus
 * recomputes the bool dependency properties that gate commands, from view mode, recycle category,
 * focus and card selection. The menu handlers wrap modal work between StopSyncGoogle with
 * IsLockAutoScan set to true and the reverse calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Threading;


using WSAUtilityUI;
using WSBGlobal;
using MiriVio;
using WSBSystem;
using WSAScanWzd;

using WSBUtility;
using Microsoft.Win32;
using WCSQLDB;

namespace WCSevenX
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Sets ScanFunc to SFT_ONLINE only when IsDataBaseReady is true, a scan object exists and
        /// m_bOnLineScannerCnt is true; every other combination gives SFT_NONE, and this method
        /// never picks SFT_OFFLINE or SFT_BOTH. Each branch assigns through the ScanFunc setter, so
        /// the status bar, scan button and menus are refreshed whichever way it goes.
        /// </summary>
        private void CheckScannerState()
        {
            // GetSystem() is dereferenced here without a null test, so this method expects the
            // system object to exist already.
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "CheckScannerState()...");
            // Logging the old value next to the new one at the end makes each transition visible
            // in the log.
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "old ScanFunc : " + ScanFunc.ToString());
            if (IsDataBaseReady)
            {
                if (GetSystem().GetScan() != null)
                {
                    if (m_bOnLineScannerCnt)
                        ScanFunc = ScanFuncType.SFT_ONLINE;
                    else ScanFunc = ScanFuncType.SFT_NONE;
                }
                else
                {
                    ScanFunc = ScanFuncType.SFT_NONE;
                    GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "GetSystem().GetScan() is null !!!");
                }
            }
            else
            {
                ScanFunc = ScanFuncType.SFT_NONE;
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "IsDataBaseReady is false!!!");
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "ScanFunc :" + ScanFunc.ToString());
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "CheckScannerState()...done");
        }

        /// <summary>
        /// Subscribed to OnVidPidGet in OnSourceInitialized; it ignores its arguments and simply
        /// re-evaluates the scanner state.
        /// </summary>
        private void DoCmdGetVidPid(object sender, EventArgs e)
        {
            CheckScannerState();
        }
        /// <summary>
        /// Runs once the window's Win32 handle has been created, so the HwndSource and the handle
        /// fetched below are available here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // AddHook sends every Win32 message that reaches this window through WndProc before
            // WPF handles it.
            HwndSource s = PresentationSource.FromVisual(this) as HwndSource;
            s.AddHook(WndProc);

            // The handle is non-zero here after source initialization; the check below still
            // guards SetCaller.
            m_hWnd = new WindowInteropHelper(this).Handle;
            // RegisterWindowMessage gives the same message id to every process that registers the
            // same name, so m_nRegMsg identifies that shared message among incoming messages.
            m_nRegMsg = Win32.RegisterWindowMessage("SCANMANGERX"); // "SCANMANGERX"
            if (m_hWnd != IntPtr.Zero)
            {
                // The handle goes to the scan object only when both the handle and the scan object
                // exist; otherwise no caller is set.
                if (GetSystem().GetScan() != null)
                {
                    GetSystem().GetScan().SetCaller(m_hWnd);
                }
            }
            // The handler is added only when OnVidPidGet has no subscribers at all, so repeated
            // initialization does not subscribe it twice; if some other handler is already
            // attached, DoCmdGetVidPid is not added.
            if (OnVidPidGet == null)
            {
                OnVidPidGet += DoCmdGetVidPid;
            }
        }

        /// <summary>
        /// Exposes m_Mlg so bindings can reach the window's text resources.
        /// </summary>
        public MLG_MAINFRAME Text
        {
            get
            {
                return m_Mlg;
            }
        }

        /// <summary>
        /// Looks up the "MAINFRAME.MLG" string table by the integer value of sID. If the lookup
        /// yields an empty string it falls back to the enum name, and if there is no system object
        /// it returns an empty string.
        /// </summary>
        public string GetString(MLG_MAINFRAME.strID sID)
        {
            if (WSSystem.GetSystem() != null)
            {
                string selectedItem = WSSystem.GetSystem().GetUIString("MAINFRAME.MLG", (int)sID);
                // Turns the four literal characters backslash, r, backslash, n into a real CR LF
                // pair, so a stored "A\r\nB" in text form shows as two lines.
                WSUtility.ReplaceString("\\r\\n", "\r\n", ref selectedItem);
                if (!String.IsNullOrEmpty(selectedItem))
                    return selectedItem;
                else return sID.ToString();
            }
            else
                return "";
        }

        /// <summary>
        /// Collapsed when there is no product object or the product type is PT_WCCLOUD; Visible for
        /// every other type.
        /// </summary>
        public Visibility DataBaseObjVisible
        {
            get
            {
                if (GetSystem().GetProduct() != null)
                {
                    if (WSProduct.GetProductType() == ProductType.PT_WCCLOUD) return Visibility.Collapsed;
                    else return Visibility.Visible;
                }
                else return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Maps the product's IsSupportIE flag to Visible or Collapsed; with no product it is
        /// Collapsed.
        /// </summary>
        public Visibility IEObjVisible
        {
            get
            {
                if (GetSystem().GetProduct() != null)
                {
                    if (GetSystem().GetProduct().IsSupportIE) return Visibility.Visible;
                    else return Visibility.Collapsed;
                }
                else return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Same mapping for IsSupportSync.
        /// </summary>
        public Visibility SyncObjVisible
        {
            get
            {
                if (GetSystem().GetProduct() != null)
                {
                    if (GetSystem().GetProduct().IsSupportSync) return Visibility.Visible;
                    else return Visibility.Collapsed;
                }
                else return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Same mapping for IsSupportIES.
        /// </summary>
        public Visibility IESObjVisible
        {
            get
            {
                if (GetSystem().GetProduct() != null)
                {
                    if (GetSystem().GetProduct().IsSupportIES) return Visibility.Visible;
                    else return Visibility.Collapsed;
                }
                else return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Always the opposite of ScanObjVisible, so it is Visible when scanning is unsupported or
        /// there is no product.
        /// </summary>
        public Visibility ScanObjHiden
        {
            get {
                if (ScanObjVisible == Visibility.Visible) return Visibility.Collapsed;
                else return Visibility.Visible;
            }
        }
        /// <summary>
        /// Maps IsSupportScan to Visible or Collapsed; with no product it is Collapsed, and
        /// ScanObjHiden is then Visible.
        /// </summary>
        public Visibility ScanObjVisible
        {
            get
            {
                if (GetSystem().GetProduct() != null)
                {
                    if (GetSystem().GetProduct().IsSupportScan) return Visibility.Visible;
                    else return Visibility.Collapsed;
                }
                else return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// True only when the system object and a current project both exist and that project
        /// reports IsOpened; any missing link gives false.
        /// </summary>
        public bool IsProjectOpen
        {
            get
            {
                if (GetSystem() != null)
                {
                    if (GetSystem().GetCurrProject() != null)
                    {
                        if (GetSystem().GetCurrProject().IsOpened()) return true;
                    }
                }
                return false;
            }
        }
        
        private bool IsStatusBarNotExist
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reports whether sbStatus is currently Visible; Hidden and Collapsed both count as not
        /// existing.
        /// </summary>
        private bool IsStatusBarExist
        {
            get
            {
                if (sbStatus.Visibility == Visibility.Visible) return true;
                else return false;
            }
            set
            {
            }
        }
        /// <summary>
        /// Like the wrappers that follow, this only forwards to GetValue and SetValue. WPF bindings
        /// and styles call SetValue directly, so any extra logic placed in such a setter would not
        /// run for them.
        /// </summary>
        public bool IsRestoreRecyclebin
        {
            get { return (bool)GetValue(IsRestoreRecyclebinProperty); }
            set { SetValue(IsRestoreRecyclebinProperty, value); }
        }

        public bool IsDeleteRecyclebin
        {
            get { return (bool)GetValue(IsDeleteRecyclebinProperty); }
            set { SetValue(IsDeleteRecyclebinProperty, value); }
        }
        /// <summary>
        /// Backed by RightPanelWidthPanelProperty, whose name differs from the wrapper's.
        /// </summary>
        public double RightPanelWidth
        {
            get { return (double)GetValue(RightPanelWidthPanelProperty); }
            set { SetValue(RightPanelWidthPanelProperty, value);}
        }
        public bool IsShowActionPanel
        {
            get { return (bool)GetValue(IsShowActionPanelProperty); }
            set { SetValue(IsShowActionPanelProperty, value); }
        }

        public bool IsSkypeable
        {
            get { return (bool)GetValue(IsSkypeableProperty); }
            set { SetValue(IsSkypeableProperty, value); }
        }

        public bool IsShowClearSearch
        {
            get { return (bool)GetValue(IsShowClearSearchProperty); }
            set { SetValue(IsShowClearSearchProperty, value); }
        }
        /// <summary>
        /// Unlike the other wrappers, this setter has side effects, and they run only when code
        /// assigns ScanFunc through this property. A binding or a direct SetValue on
        /// ScanFuncTypeProperty changes the value without updating the button, the system object or
        /// the labels.
        /// </summary>
        public ScanFuncType ScanFunc
        {
            get { return (ScanFuncType)GetValue(ScanFuncTypeProperty); }
            set
            {
                stScannerStatus.SetScanFuncType(value);
                BtnScan.ScanFuncX = value;
                // SetValue must come before SetMachineStatus, because SetMachineStatus reads
                // ScanFunc back through GetValue; in the other order the label and menus would
                // show the previous mode.
                SetValue(ScanFuncTypeProperty, value);
                // Keeps the system object's copy of the mode in step with the window's.
                GetSystem().ScannerFuncType = value;
                SetMachineStatus();
            }
        }

        public double IndexBarHeight
        {
            get { return (double)GetValue(IndexBarHeightProperty); }
            set { SetValue(IndexBarHeightProperty, value); }
        }

        public bool IsLabelLocalEnable
        {
            get { return (bool)GetValue(IsLabelLocalEnableProperty); }
            set { SetValue(IsLabelLocalEnableProperty, value); }
        }

        public bool IsDeletable
        {
            get { return (bool)GetValue(IsDeletableProperty); }
            set { SetValue(IsDeletableProperty, value); }
        }

        public bool IsFileNew
        {
            get { return (bool)GetValue(IsFileNewProperty); }
            set { SetValue(IsFileNewProperty, value); }
        }
        public bool IsFileNewSameCompany
        {
            get { return (bool)GetValue(IsFileNewSameCompanyProperty); }
            set { SetValue(IsFileNewSameCompanyProperty, value); }
        }

        public bool IsFileNewCate
        {
            get { return (bool)GetValue(IsFileNewCateProperty); }
            set { SetValue(IsFileNewCateProperty, value); }
        }
        public bool IsFileRenameCate
        {
            get { return (bool)GetValue(IsFileRenameCateProperty); }
            set { SetValue(IsFileRenameCateProperty, value); }
        }
        public bool IsFileDeleteCate
        {
            get
            {
                return (bool)GetValue(IsFileDeleteCateProperty);
            }
            set { SetValue(IsFileDeleteCateProperty, value); }
        }

        public int SpaceWidth
        {
            get { return (int)GetValue(SpaceWidthProperty); }
            set { SetValue(SpaceWidthProperty, value); }
        }

        /// <summary>
        /// A stored visibility written by DetermentEnableSatus (Collapsed when a project is open);
        /// unlike DataBaseObjVisible, it is not computed from the product.
        /// </summary>
        public Visibility DataBaseObj
        {
            get { return (Visibility)GetValue(DataBaseObjProperty); }
            set { SetValue(DataBaseObjProperty, value); }
        }

        public bool IsExportable
        {
            get { return (bool)GetValue(IsExportableProperty); }
            set { SetValue(IsExportableProperty, value); }
        }

        /// <summary>
        /// Read by CheckScannerState and IsScannerConnected as a gate for scanner use, and
        /// rewritten by each DetermentEnableSatus pass.
        /// </summary>
        public bool IsDataBaseReady
        {
            get { return (bool)GetValue(IsDataBaseReadyProperty); }
            set { SetValue(IsDataBaseReadyProperty, value); }
        }

        public bool IsPrintViewable
        {
            get { return (bool)GetValue(IsPrintViewableProperty); }
            set { SetValue(IsPrintViewableProperty, value); }
        }

        public bool IsMakeEdit
        {
            get { return (bool)GetValue(IsMakeEditProperty); }
            set { SetValue(IsMakeEditProperty, value); }
        }

        public bool IsMakeUnEdit
        {
            get { return (bool)GetValue(IsMakeUnEditProperty); }
            set { SetValue(IsMakeUnEditProperty, value); }
        }
        public bool IsGoogleAddress
        {
            get { return (bool)GetValue(IsGoogleAddressProperty); }
            set { SetValue(IsGoogleAddressProperty, value); }
        }

        public bool IsPathPlan
        {
            get { return (bool)GetValue(IsPathPlanProperty); }
            set { SetValue(IsPathPlanProperty, value); }
        }
        public bool IsSendMail
        {
            get { return (bool)GetValue(IsSendMailProperty); }
            set { SetValue(IsSendMailProperty, value); }
        }

        public bool IsSendMailToCCCBCC
        {
            get { return (bool)GetValue(IsSendMailToCCCBCCProperty); }
            set { SetValue(IsSendMailToCCCBCCProperty, value); }
        }

        public bool IsSendMailAttachment
        {
            get { return (bool)GetValue(IsSendMailAttachmentProperty); }
            set { SetValue(IsSendMailAttachmentProperty, value); }
        }

        public bool IsOpenURL
        {
            get { return (bool)GetValue(IsOpenURLProperty); }
            set { SetValue(IsOpenURLProperty, value); }
        }

        public bool IsOpenWeb
        {
            get { return (bool)GetValue(IsOpenWebProperty); }
            set { SetValue(IsOpenWebProperty, value); }
        }

        public bool IsMergeCard
        {
            get { return (bool)GetValue(IsMergeCardProperty); }
            set { SetValue(IsMergeCardProperty, value); }
        }
        public bool IsSeparateCard
        {
            get { return (bool)GetValue(IsSeparateCardProperty); }
            set { SetValue(IsSeparateCardProperty, value); }
        }

        public bool IsSocialNetWork
        {
            get { return (bool)GetValue(IsSocialNetWorkProperty); }
            set { SetValue(IsSocialNetWorkProperty, value); }
        }

        public bool IsSetCategory
        {
            get { return (bool)GetValue(IsSetCategoryProperty); }
            set { SetValue(IsSetCategoryProperty, value); }
        }
        /// <summary>
        /// False unless a scan object exists and IsDataBaseReady is true; only then is the scan
        /// object asked whether the scanner is connected.
        /// </summary>
        private bool IsScannerConnected()
        {
            if (IsScanExist())
            {
                if (IsDataBaseReady)
                    return GetSystem().GetScan().IsScannerConnect();
                else return false;
            }
            else return false;
        }

        /// <summary>
        /// Shows strhint and, when uMSec is non-zero, fades it out over uMSec milliseconds. With 0
        /// the hint stays fully visible until the next call.
        /// </summary>
        public void SetHintString(string strhint, ulong uMSec)
        {
            // Passing null removes any running opacity animation, so a fade from an earlier hint
            // stops and Opacity returns to its base value before the new text appears.
            stHint.BeginAnimation(OpacityProperty, null);
            stHint.Content = strhint;
            if (uMSec != 0)
            {
                // The fade starts from the current base opacity. For example, uMSec 3000 fades
                // from 1.0 to 0.0 over three seconds, and with the default HoldEnd fill it stays
                // at 0 until the next call clears the animation at the top.
                DoubleAnimation a = new DoubleAnimation(stHint.Opacity, 0.0, TimeSpan.FromMilliseconds(uMSec));
                stHint.BeginAnimation(OpacityProperty, a);
            }
        }

        /// <summary>
        /// Updates stMachineName and the scan menus to match ScanFunc. When there is no scan object
        /// nothing changes, and only the log lines are written.
        /// </summary>
        private void SetMachineStatus()
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "SetMachineStatus()...");
            if (GetSystem() != null && GetSystem().GetScan() != null)
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "ScanFunc : " + ScanFunc.ToString());
                // SFT_ONLINE and SFT_BOTH share the same label: the "connected to" text followed
                // by m_strOnLineScannerName.
                switch(ScanFunc)
                {
                    case ScanFuncType.SFT_ONLINE:
                    case ScanFuncType.SFT_BOTH:
                        // An exception while building or setting the label is logged and
                        // swallowed, leaving the previous label in place.
                        try
                        {
                            // Blocks the calling thread for 155 ms; because the ScanFunc setter
                            // calls this method, the pause falls on whichever thread assigns
                            // ScanFunc.
                            Thread.Sleep(155);
                            stMachineName.Content = GetString(MLG_MAINFRAME.strID.ID_SCANNER_CNT_TO) + m_strOnLineScannerName;
                        }
                        catch (Exception ex)
                        {
                            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "Exception : " + ex.Message);
                        }
                        
                        break;
                    case ScanFuncType.SFT_OFFLINE:
                        stMachineName.Content = GetString(MLG_MAINFRAME.strID.ID_SCANNER_CNT_OFFLINE);
                        break;
                    case ScanFuncType.SFT_NONE:
                        stMachineName.Content = GetString(MLG_MAINFRAME.strID.ID_SCANNER_NOT_CNT);
                        break;
                }
                // With no scanner function, both scan menus are off. Otherwise the wizard is on
                // and calibration is on when IsADFScanner is false or IsFireball is true; for
                // example, IsADFScanner true with IsFireball false leaves calibration disabled.
                if (ScanFunc == ScanFuncType.SFT_NONE)
                {
                    menu_Scanwizard.IsEnabled = false;
                    menu_Caliscanner.IsEnabled = false;
                }
                else
                {
                    menu_Scanwizard.IsEnabled = true;
                    menu_Caliscanner.IsEnabled = (!IsADFScanner || IsFireball);
                }
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "SetMachineStatus()...done");
        }

        /// <summary>
        /// Asks the current project's settings whether LABEL_LOCAL is displayed; with no system or
        /// no project it returns false.
        /// </summary>
        private bool IsLocalEnable()
        {
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    return WSSystem.GetSystem().GetCurrProject().GetProjectSetting().IsLabelDisplayed(WCLabelID.LABEL_LOCAL);
                }
            }
            return false;
        }

        /// <summary>
        /// True only when a current category exists and WCSpecCategory.IsRecycle accepts its ID;
        /// any missing object yields false.
        /// </summary>
        private bool IsBelongRecycle()
        {
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetGlobalObj() != null)
                {
                    CateItem item = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                    if (item != null)
                    {
                        return WCSpecCategory.IsRecycle(item.ID);
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Recomputes the command-enabling properties in three cases: list or image view, detail
        /// view, and no system object. For any other m_ViewMode only the shared preamble runs and
        /// the mode-specific flags keep their previous values.
        /// </summary>
        private void DetermentEnableSatus()
        {
            if (GetSystem() != null)
            {
                // The database panel is collapsed once a project is open and shown otherwise.
                if (IsProjectOpen) DataBaseObj = Visibility.Collapsed;
                else DataBaseObj = Visibility.Visible;
                // Re-enabled on every pass, so that the focus check further down is the only place
                // that can turn it off again.
                tbOpenUrl.IsEnabled = true;
                // The category rights are copied first; the recycle and detail branches below
                // override several of them.
                IsFileNewCate = GetSystem().GetGlobalObj().IsNewCategory;
                IsFileDeleteCate = GetSystem().GetGlobalObj().IsDeleteCategory;
                IsFileRenameCate = GetSystem().GetGlobalObj().IsModifyCategory;
                IsRestoreRecyclebin = GetSystem().GetGlobalObj().IsRestoreRecycleBin;
                IsDeleteRecyclebin = GetSystem().GetGlobalObj().IsCleanRecycleBin;
                switch (m_ViewMode)
                {
                    case ViewMode.VM_LIST:
                    case ViewMode.VM_IMAGE:
                        // GetGlobalObj() is used without a null test in this branch, so a system
                        // object is assumed to always carry a global object.
                        WSDataPackage objData = GetSystem().GetGlobalObj().CardCollection;
                        // Inside the recycle category almost every card action is off, but
                        // IsDataBaseReady is forced true and IsFileNewSameCompany stays true.
                        if (IsBelongRecycle())
                        {
                            IsMakeEdit = false;
                            IsMakeUnEdit = false;
                            IsGoogleAddress = false;
                            IsPathPlan = false;
                            IsSendMailToCCCBCC = false;
                            IsSendMailAttachment = false;
                            tbSendMail.IsSendAtt = false;
                            tbSendMail.IsSendCCBCCTO = false;
                            IsSendMailAll = false;
                            IsOpenURL = false;
                            IsOpenWeb = false;
                            IsMergeCard = false;
                            IsSeparateCard = false;
                            IsDataBaseReady = true;
                            IsSetCategory = false;
                            IsSocialNetWork = false;
                            IsFileNew = false;
                            IsFileNewCate = false;
                            IsFileDeleteCate = false;
                            IsFileRenameCate = false;
                            IsFileNewSameCompany = true;
                            IsExportable = false;
                            IsLabelLocalEnable = false;
                            IsDeletable = false;
                            IsSkypeable = false;
                        }
                        else
                        {
                            IsMakeEdit = objData.IsMakeEdit;
                            IsMakeUnEdit = objData.IsMakeUnEdit;
                            // The address action is allowed only for a single card; for example,
                            // two selected cards give false whatever objData.IsGoogleAddress says.
                            if (objData.GetSelectCards(false).Count > 1)
                            {
                                IsGoogleAddress = false;
                            }
                            else
                            {
                                IsGoogleAddress = objData.IsGoogleAddress;
                            }
                            IsPathPlan = objData.IsPathPlan;
                            // Uses the value just computed above, so a multi-selection also turns
                            // off the toolbar's address option.
                            tbOpenUrl.IsOpenAddress = IsGoogleAddress;
                            tbOpenUrl.IsOpenWeb = objData.IsOpenWeb;
                            // With the image or list view focused, the mail flags follow the
                            // selected cards; otherwise the category-wide "inCate" variants apply.
                            if (m_bFocusImage || m_bFocusList)
                            {
                                IsSendMailToCCCBCC = objData.IsSendMailToCCCBCC;
                                IsSendMailAttachment = objData.IsSendMailAttachment;
                            }
                            else
                            {
                                IsSendMailToCCCBCC = objData.IsSendMailToCCBCCinCate;
                                IsSendMailAttachment = objData.IsSendMailAttachmentinCate;
                            }

                            // The mail toolbar always uses the selection-based flags whatever the
                            // focus, and IsSendMailAll is true when either of them is; for
                            // example, attachment true and CC false gives true.
                            tbSendMail.IsSendAtt = objData.IsSendMailAttachment;
                            tbSendMail.IsSendCCBCCTO = objData.IsSendMailToCCCBCC;
                            IsSendMailAll = objData.IsSendMailAttachment || objData.IsSendMailToCCCBCC;
                            IsOpenWeb = objData.IsOpenWeb;
                            // For example, a card with a web address but a multi-selection
                            // (IsGoogleAddress false) still leaves IsOpenURL true through
                            // IsOpenWeb.
                            IsOpenURL = objData.IsOpenWeb || IsGoogleAddress;
                            IsMergeCard = objData.IsMergeCard;
                            IsSeparateCard = objData.IsSeparateCard;
                            // This tracks whether a project is open, and the next
                            // CheckScannerState pass reads it to decide whether scanning is
                            // possible.
                            IsDataBaseReady = IsProjectOpen;
                            IsSetCategory = objData.IsSetCategory;
                            IsSocialNetWork = objData.IsSocialNetWork;
                            pActionPanel.IsSocialNetWork = objData.IsSocialNetWork;
                            IsFileNew = IsProjectOpen;
                            // One or more selected cards enable the same-company new-card action.
                            if (objData.GetSelectCards(false).Count > 0)
                                IsFileNewSameCompany = true;
                            else IsFileNewSameCompany = false;
                            IsExportable = IsProjectOpen;
                            IsLabelLocalEnable = IsLocalEnable();
                            // Deletion depends on the total card count from GetCount(), not on the
                            // selection.
                            if (objData.GetCount() > 0)
                                IsDeletable = true;
                            else IsDeletable = false;
                            IsSkypeable = objData.IsSkypeable;
                            // Runs after the assignments above so that it overrides them: when
                            // neither the image nor the list view has focus, the link, contact and
                            // social actions are forced off. Moving it earlier would let the
                            // earlier values win.
                            if (!m_bFocusImage && !m_bFocusList)
                            {
                                IsSkypeable = false;
                                IsOpenURL = false;
                                IsOpenWeb = false;
                                IsGoogleAddress = false;
                                IsPathPlan = false;
                                IsSocialNetWork = false;
                                tbOpenUrl.IsEnabled = false;
                            }
                            
                        }
                        // Print preview needs at least one selected card and a ready database; in
                        // the recycle branch IsDataBaseReady was forced true, so there only the
                        // selection matters.
                        if (objData.GetSelectCards(false).Count > 0)
                        {
                            if (IsDataBaseReady)
                            {
                                IsPrintViewable = true;
                            }
                            else IsPrintViewable = false;
                        }
                        else
                        {
                            IsPrintViewable = false;
                        }
                        break;
                    // Detail view turns off every card action but still allows setting categories
                    // and creating new cards; IsFileNewCate keeps the value copied in the
                    // preamble.
                    case ViewMode.VM_DETAIL:
                        IsMakeEdit = false;
                        IsMakeUnEdit = false;
                        IsGoogleAddress = false;
                        IsPathPlan = false;
                        IsSendMailToCCCBCC = false;
                        IsSendMailAttachment = false;
                        tbSendMail.IsSendAtt = false;
                        tbSendMail.IsSendCCBCCTO = false;
                        IsSendMailAll = false;
                        IsOpenWeb = false;
                        IsOpenURL = false;
                        IsMergeCard = false;
                        IsSeparateCard = false;
                        IsDataBaseReady = IsProjectOpen;
                        IsExportable = false;
                        IsSetCategory = true;
                        IsSocialNetWork = false;
                        IsFileNew = true;
                        IsFileNewSameCompany = true;
                        IsExportable = false;
                        IsLabelLocalEnable = false;
                        IsDeletable = false;
                        IsFileDeleteCate = false;
                        IsFileRenameCate = false;
                        IsSkypeable = false;
                        break;
                }
            }
            else
            {
                // Hidden keeps the panel's layout space, unlike the Collapsed used above.
                // IsProjectOpen is false here because the system object is missing, so
                // IsDataBaseReady becomes false.
                DataBaseObj = Visibility.Hidden;
                IsMakeEdit = false;
                IsMakeUnEdit = false;
                IsGoogleAddress = false;
                IsPathPlan = false;
                IsSendMailToCCCBCC = false;
                IsSendMailAttachment = false;
                tbSendMail.IsSendAtt = false;
                tbSendMail.IsSendCCBCCTO = false;
                IsSendMailAll = false;
                IsOpenWeb = false;
                IsOpenURL = false;
                IsMergeCard = false;
                IsSeparateCard = false;
                IsDataBaseReady = IsProjectOpen;
                IsExportable = false;
                IsSetCategory = false;
                IsSocialNetWork = false;
                IsFileNew = false;
                IsFileNewCate = false;
                IsFileNewSameCompany = true;
                IsExportable = false;
                IsLabelLocalEnable = false;
                IsDeletable = false;
                IsFileDeleteCate = false;
                IsFileRenameCate = false;
                IsSkypeable = false;
            }
        }

        /// <summary>
        /// Thin wrapper over the static accessor; the result can be null, which some callers test
        /// for and others do not.
        /// </summary>
        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// True only when both the system object and its scan object exist.
        /// </summary>
        private bool IsScanExist()
        {
            if (GetSystem() != null && GetSystem().GetScan() != null) return true;
            else return false;
        }
        /// <summary>
        /// Exposes the inner ObservableCollection, so list controls bound to it update as cards are
        /// added or removed.
        /// </summary>
        public ObservableCollection<WSCard> CardCollection
        {
            get
            {
                return WSSystem.GetSystem().GetGlobalObj().CardCollection.CardCollection;
            }
        }
        #region Menu Handler
        
        /// <summary>
        /// Pauses syncing, runs the sync that matches the current label (LABEL_GOOGLE or
        /// LABEL_OUTLOOK), then resumes. Any other label runs nothing between the pause and the
        /// resume.
        /// </summary>
        private void GoogleSync_Click(object sender, RoutedEventArgs e)
        {
            StopSyncGoogle();
            switch (GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel())
            {
                case WCLabelID.LABEL_GOOGLE:OnFileSyncGoogle(sender, null);break;
                case WCLabelID.LABEL_OUTLOOK:OnFileSyncOutlook(sender, null);break;
            }
            ResumeSyncGoogle();
        }
        private void Find_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Sends mail with the currently selected cards as TO recipients.
        /// </summary>
        private void Sendmail_Click(object sender, RoutedEventArgs e)
        {
            ShowMainWnd(GetSystem().GetGlobalObj().CardCollection.GetSelectCards(false), MailRecipient.MailRecipientType.RECIPIENT_TO);
        }

        /// <summary>
        /// Hides the logo, pauses syncing and locks auto-scan, then passes rList to SendMail in the
        /// argument slot that matches nType (TO, CC, BCC or forward). A type outside these four
        /// sends nothing, but the lock and sync are still restored.
        /// </summary>
        private void ShowMainWnd(List<WSCard> rList, MailRecipient.MailRecipientType nType)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "ShowMainWnd()...");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...done");
            StopSyncGoogle();
            // Set before the call and cleared after it, so auto-scan stays off while the mail
            // window is up.
            GetSystem().GetGlobalObj().IsLockAutoScan = true;
            switch (nType)
            {
                case MailRecipient.MailRecipientType.RECIPIENT_TO:
                    GetSystem().SendMail(rList, null, null, null, true);
                    break;
                case MailRecipient.MailRecipientType.RECIPIENT_CC:
                    GetSystem().SendMail(null, rList, null, null, true);
                    break;
                case MailRecipient.MailRecipientType.RECIPIENT_BCC:
                    GetSystem().SendMail(null, null, rList, null, true);
                    break;
                case MailRecipient.MailRecipientType.RECIPIENT_FORWARD:
                    GetSystem().SendMail(null, null, null, rList, true);
                    break;
            }
            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            ResumeSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "ShowMainWnd()...done");
        }
        private void ImportImage_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Same bracket as ShowMainWnd: the logo is hidden, sync is paused and auto-scan locked
        /// while the about dialog is shown.
        /// </summary>
        private void About_Click(object sender, RoutedEventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "About_Click()...");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...done");

            StopSyncGoogle();
            GetSystem().GetGlobalObj().IsLockAutoScan = true;
            OnAboutProduct(sender, e);
            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            ResumeSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "About_Click()...done");
        }

        /// <summary>
        /// ShowDialog blocks until the wizard closes. calibrateWZDlg refers to the wizard only
        /// while it is open and is cleared afterwards, before the lock and sync are restored.
        /// </summary>
        private void RunCalibrateWizard()
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "RunCalibrateWizard()...");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...done");

            StopSyncGoogle();
            GetSystem().GetGlobalObj().IsLockAutoScan = true;
            calibrateWZDlg = new WSCalibrateWZD();
            calibrateWZDlg.Owner = this;
            calibrateWZDlg.ShowDialog();
            calibrateWZDlg = null;
            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            ResumeSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "RunCalibrateWizard()...done");
        }
        /// <summary>
        /// Reuses m_ScanDlg when it is already set; because it is cleared after the dialog closes,
        /// each call normally builds a new wizard. Here auto-scan is locked before syncing stops,
        /// the reverse of the other handlers.
        /// </summary>
        private void ScanOnline()
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "ScanOnline()...");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...done");
            GetSystem().GetGlobalObj().IsLockAutoScan = true;
            StopSyncGoogle();
            if (m_ScanDlg == null)
            {
                m_ScanDlg = new WSSingleScanWZD();
            }
            m_ScanDlg.Owner = this;
            // BackCategory runs before RestoreDialog and ShowDialog, so it takes effect before the
            // wizard appears.
            BackCategory();
            m_ScanDlg.RestoreDialog();
            m_ScanDlg.ShowDialog();
            m_ScanDlg = null;
            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            ResumeSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "ScanOnline()...done");
        }
        /// <summary>
        /// The offline wizard is a local dialog, owned by this window and set to Collapsed before
        /// the modal ShowDialog; nothing keeps a reference after it returns.
        /// </summary>
        private void ScanOffLine()
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "ScanOffLine()...");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "HideLogo()...done");
            GetSystem().GetGlobalObj().IsLockAutoScan = true;
            StopSyncGoogle();
            WSOfflineScanWzd dlg = new WSOfflineScanWzd();
            dlg.Owner = this;
            dlg.Visibility = System.Windows.Visibility.Collapsed;
            dlg.ShowDialog();
            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            ResumeSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "ScanOffLine()...done");
        }

        /// <summary>
        /// Starts syncing through SyncingGoogle(true), bracketed by log lines.
        /// </summary>
        private void RunGoogleSync()
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "RunGoogleSync()...");
            SyncingGoogle(true);
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "RunGoogleSync()...done");
        }

        /// <summary>
        /// Turns off the compare-result display before the modal search dialog opens;
        /// Window.GetWindow resolves to the window that contains this object.
        /// </summary>
        private void RunFind()
        {
            EnableCompareResult(false);
            SearchDlg dlg = new SearchDlg(null);
            dlg.Owner = System.Windows.Window.GetWindow(this);
            dlg.ShowDialog();

        }

        /// <summary>
        /// Options open only in list or image view and when m_PrintViewMode is not print preview;
        /// in any other state the request is ignored.
        /// </summary>
        private void RunOption()
        {
            if ((m_ViewMode == ViewMode.VM_LIST || m_ViewMode == ViewMode.VM_IMAGE) && m_PrintViewMode != ViewMode.VM_PRINT_PREVIEW)
                DislpayOption(OptionID.OPID_GENERAL);
        }

        /// <summary>
        /// Export uses the same view guard before calling OnDataExchange with SF_EXPORT.
        /// </summary>
        private void RunExport()
        {
            if ((m_ViewMode == ViewMode.VM_LIST || m_ViewMode == ViewMode.VM_IMAGE) && m_PrintViewMode != ViewMode.VM_PRINT_PREVIEW)
                OnDataExchange(SNSupportFunc.SF_EXPORT);
        }

        /// <summary>
        /// Sync uses the same view guard before calling OnDataExchange with SF_SYNC.
        /// </summary>
        private void RunSync()
        {
            if ((m_ViewMode == ViewMode.VM_LIST || m_ViewMode == ViewMode.VM_IMAGE) && m_PrintViewMode != ViewMode.VM_PRINT_PREVIEW)
                OnDataExchange(SNSupportFunc.SF_SYNC);
        }

        /// <summary>
        /// Import uses the same view guard before calling OnDataExchange with SF_IMPORT.
        /// </summary>
        private void RunImport()
        {
            if ((m_ViewMode == ViewMode.VM_LIST || m_ViewMode == ViewMode.VM_IMAGE) && m_PrintViewMode != ViewMode.VM_PRINT_PREVIEW)
                OnDataExchange(SNSupportFunc.SF_IMPORT);
        }

        #endregion
        


    }
}
