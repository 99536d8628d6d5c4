using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using GlobalObj;
using MiriVio;
using OutlookExport;
using WCExpress.Dialog;
using WCExpress.WCEdit;
using WMSystem;
using WSBScan;
using WSBSyncAPP;
using WSBUtility;

namespace WCExpress
{
    /// <summary>
    /// The main window: scans one card on the scanner, recognises it, then opens the edit dialog or
    /// adds the card to the mail client's contacts.
    /// </summary>
    public partial class MainWindow : Window
    {
        private const string SCAN_WIZARD_SECTION = "ScannerWizard";
        private readonly string m_strScanWizardFile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Sollano\iScan2\log\ScanWizard.pni";

        private BindingObject g_BindingObj = (BindingObject)Application.Current.FindResource("BindingObject");
        private Global g_GlobalObj = (Global)Application.Current.FindResource("Global");
        private MLG_WCEXPRESS langConvertion;
        private PPMLang ppMLang = new PPMLang();
        private PPIni ppIni = new PPIni();
        private MatomoAnalytics analytics = new MatomoAnalytics();

        private IntPtr m_hWnd = IntPtr.Zero;
        private int m_nRegMsg = 0;
        private bool m_bLoaded = false;
        private bool m_bScanning = false;
        private bool m_bRescan = false;
        private CARDSIDE m_ScanSide = CARDSIDE.CS_FRONT;
        private string m_strFrontFile = "";
        private string m_strBackFile = "";

        private WSScan WScan { get { return WSystem.GetSystem().GetScan(); } }

        public MainWindow()
        {
            DebugWriter.WriteLog("[MainWindow]MainWindow()...");
            WSystem system = new WSystem();
            WSystem.SetSystem(ref system);
            ushort uiLang = (ushort)CultureInfo.CurrentUICulture.LCID;
            system.UILang = (Enum.IsDefined(typeof(WCUI_CharSet), uiLang) ? (WCUI_CharSet)uiLang : WCUI_CharSet.ENGLISH).ToString();
            system.SetMainWnd(this);
            InitializeComponent();
            DebugWriter.WriteLog("[MainWindow]MainWindow()...done");
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            DebugWriter.WriteLog("[MainWindow]OnSourceInitialized()...");
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(new HwndSourceHook(WndProc));
            m_hWnd = new WindowInteropHelper(this).Handle;
            m_nRegMsg = Win32.RegisterWindowMessage("SCANMANGERX");

            WSystem.GetSystem().Initial(m_hWnd);
            analytics.Init();
            analytics.TrackOP(Express_OP.Launch);

            if (WScan.Initial(m_hWnd, true))
            {
                WScan.SetCaller(m_hWnd);
            }
            else
            {
                g_GlobalObj.Message = WScan.GetLastError().ToString();
            }
            DebugWriter.WriteLog("[MainWindow]OnSourceInitialized()...done");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DebugWriter.WriteLog("[MainWindow]Window_Loaded()...");
            langConvertion = new MLG_WCEXPRESS(WSystem.GetSystem().UILang);
            g_BindingObj.Main_Title = langConvertion.GetStringByID("IDS_UI_MAIN_TITLE");
            g_BindingObj.Main_Front = langConvertion.GetStringByID("IDS_UI_MAIN_FRONT");
            g_BindingObj.Main_Back = langConvertion.GetStringByID("IDS_UI_MAIN_BACK");
            g_BindingObj.Main_Lang = langConvertion.GetStringByID("IDS_UI_MAIN_LANG");
            g_BindingObj.MAIN_SINGLE_SIDE = langConvertion.GetStringByID("IDS_UI_MAIN_SINGLE_SIDE");
            g_BindingObj.MAIN_DOUBLE_SIDE = langConvertion.GetStringByID("IDS_UI_MAIN_DOUBLE_SIDE");
            g_BindingObj.MAIN_CHINESE_OPTION = langConvertion.GetStringByID("IDS_UI_MAIN_CHINESE_OPTION");
            g_BindingObj.MAIN_CAPITAL = langConvertion.GetStringByID("IDS_UI_MAIN_CAPITAL");
            g_BindingObj.MAIN_SCAN_CTRL = langConvertion.GetStringByID("IDS_UI_MAIN_SCAN_CTRL");
            g_BindingObj.MAIN_CALIBRATE = langConvertion.GetStringByID("IDS_UI_MAIN_CALIBRATE");
            g_BindingObj.MAIN_IGNORE_BACK = langConvertion.GetStringByID("IDS_UI_MAIN_IGNORE_BACK");
            g_BindingObj.MAIN_RESCAN = langConvertion.GetStringByID("IDS_UI_MAIN_RESCAN");
            g_BindingObj.MAIN_RESCAN_FRONT = langConvertion.GetStringByID("IDS_UI_MAIN_RESCAN_FRONT");
            g_BindingObj.MAIN_RESCAN_BACK = langConvertion.GetStringByID("IDS_UI_MAIN_RESCAN_BACK");
            g_BindingObj.MAIN_SCAN = langConvertion.GetStringByID("IDS_UI_MAIN_SCAN");
            g_BindingObj.MAIN_AUTO_RECOG = langConvertion.GetStringByID("IDS_UI_MAIN_AUTO_RECOG");
            g_BindingObj.MAIN_SHOW_EDIT_DLG = langConvertion.GetStringByID("IDS_UI_MAIN_SHOW_EDIT_DLG");
            g_BindingObj.MAIN_AUTO_SCAN = langConvertion.GetStringByID("IDS_UI_MAIN_AUTO_SCAN");
            g_BindingObj.MAIN_RECOG_TO_OL = langConvertion.GetStringByID("IDS_UI_MAIN_RECOG_TO_OL");
            g_BindingObj.MAIN_CLOSE = langConvertion.GetStringByID("IDS_UI_MAIN_CLOSE");

            // 辨識語系
            ppMLang.SetLang();
            foreach (PPMLang.RecogLangString langID in Enum.GetValues(typeof(PPMLang.RecogLangString)))
            {
                FrontLangCombo.Items.Add(ppMLang.GetRecogLangString(langID));
                BackLangCombo.Items.Add(ppMLang.GetRecogLangString(langID));
            }

            // 掃描精靈的設定
            bool bDouble = ReadSetting("Side") == "Double";
            SingleSideItem.IsChecked = !bDouble;
            DoubleSideItem.IsChecked = bDouble;
            AutoScanItem.IsChecked = IsSettingOn("AutoDetect");
            AutoRecogItem.IsChecked = IsSettingOn("ScanToReg");
            ShowEditDlgItem.IsChecked = IsSettingOn("ScanToEdit");
            CapitalItem.IsChecked = IsSettingOn("bCapitalizeName");
            FrontLangCombo.SelectedIndex = GetLangIndex(ReadSetting("FrontLang"));
            BackLangCombo.SelectedIndex = GetLangIndex(ReadSetting("BackLang"));
            m_bLoaded = true;
            DebugWriter.WriteLog("[MainWindow]Window_Loaded()...done");
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            DebugWriter.WriteLog("[MainWindow]Window_Closed()...");
            WScan.DisConntect();
            DebugWriter.WriteLog("[MainWindow]Window_Closed()...done");
        }

        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == m_nRegMsg)
            {
                int param = lParam.ToInt32();
                switch ((WSScan.SCAN_MSG)wParam.ToInt32())
                {
                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_STATUS:
                        switch ((WSScan.SCAN_STATUS)param)
                        {
                            case WSScan.SCAN_STATUS.SCAN_STATUS_PAPER_ON:
                                if (AutoScanItem.IsChecked)
                                {
                                    Scan();
                                }
                                break;
                            case WSScan.SCAN_STATUS.SCAN_STATUS_BUTTON_ON:
                            case WSScan.SCAN_STATUS.SCAN_STATUS_COLOR_BUTTON_ON:
                                Scan();
                                break;
                            case WSScan.SCAN_STATUS.SCAN_STATUS_MACHINE_OFF:
                                g_GlobalObj.Message = WSScan.SCAN_STATUS.SCAN_STATUS_MACHINE_OFF.ToString();
                                break;
                        }
                        break;

                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_SCAN_RTN_VALUE:
                        WSScan.XSCAN_RTN_VALUE scanRtnValue = (WSScan.XSCAN_RTN_VALUE)param;
                        DebugWriter.WriteLog("[MainWindow]SCAN_MSG_TYPE_SCAN_RTN_VALUE, " + scanRtnValue.ToString());
                        m_bScanning = false;
                        if (scanRtnValue == WSScan.XSCAN_RTN_VALUE.SCAN_RTN_SUCESS || scanRtnValue == WSScan.XSCAN_RTN_VALUE.SCAN_RTN_FINISH_CARD)
                        {
                            ScanFinished(WScan.GetScanedCard());
                        }
                        else
                        {
                            g_GlobalObj.Message = scanRtnValue.ToString();
                        }
                        break;

                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_PRECHECK_RTN_VALUE:
                        WSScan.XPRE_SCAN_RTN_VALUE preRtnValue = (WSScan.XPRE_SCAN_RTN_VALUE)param;
                        DebugWriter.WriteLog("[MainWindow]SCAN_MSG_TYPE_PRECHECK_RTN_VALUE, " + preRtnValue.ToString());
                        // 正值是失敗，這次掃描結束
                        if (m_bScanning && param > 0)
                        {
                            m_bScanning = false;
                            g_GlobalObj.Message = preRtnValue.ToString();
                        }
                        break;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// 掃描目前的面，影像畫在該面的頁籤上
        /// </summary>
        private void Scan()
        {
            if (m_bScanning)
            {
                return;
            }
            DebugWriter.WriteLog("[MainWindow]Scan()..., side = " + m_ScanSide.ToString());
            if (WScan.IsNeedCalibrate())
            {
                CalibrateItem_Click(this, null);
                return;
            }
            m_bScanning = true;
            analytics.TrackOP(Express_OP.Scan);
            SideTab.SelectedIndex = m_ScanSide == CARDSIDE.CS_FRONT ? 0 : 1;
            SideTab.UpdateLayout();
            FrameworkElement area = m_ScanSide == CARDSIDE.CS_FRONT ? FrontArea : BackArea;
            Matrix toDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
            Point ptLeftTop = toDevice.Transform(area.TransformToAncestor(this).Transform(new Point(0, 0)));
            Point ptRightBottom = toDevice.Transform(area.TransformToAncestor(this).Transform(new Point(area.ActualWidth, area.ActualHeight)));
            WScan.ScanCardOnWnd(m_hWnd.ToInt32(), (int)ptLeftTop.X, (int)ptLeftTop.Y, (int)ptRightBottom.X, (int)ptRightBottom.Y);
        }

        private void ScanFinished(string strFile)
        {
            DebugWriter.WriteLog("[MainWindow]ScanFinished(), file = " + strFile);
            if (m_ScanSide == CARDSIDE.CS_FRONT)
            {
                if (!m_bRescan)
                {
                    m_strBackFile = "";
                    g_BindingObj.Clear();
                }
                m_strFrontFile = strFile;
                g_BindingObj.FRONT_TABITEM_IMAGE_PATH = strFile;
                if (DoubleSideItem.IsChecked && !m_bRescan)
                {
                    // 等背面
                    m_ScanSide = CARDSIDE.CS_BACK;
                    IgnoreBackBtn.Visibility = Visibility.Visible;
                    return;
                }
            }
            else
            {
                m_strBackFile = strFile;
                g_BindingObj.BACK_TABITEM_IMAGE_PATH = strFile;
            }
            ScanDone();
        }

        private void ScanDone()
        {
            m_ScanSide = CARDSIDE.CS_FRONT;
            m_bRescan = false;
            IgnoreBackBtn.Visibility = Visibility.Collapsed;
            if (AutoRecogItem.IsChecked)
            {
                Recognize();
            }
        }

        /// <summary>
        /// 辨識掃描好的名片，再開編輯視窗或直接加入連絡人
        /// </summary>
        private void Recognize()
        {
            DebugWriter.WriteLog("[MainWindow]Recognize()...");
            WSKernel kernel = WSystem.GetSystem().GetKernel();
            kernel.EnablebCapitalizeName(CapitalItem.IsChecked);
            kernel.SetChineseOutputCharset(GetChineseOutputCharset());

            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            WSKernel.ER_REG erReg = kernel.AutoRecogCard(m_strFrontFile, m_strBackFile,
                (WRECOG_CharSet)ppMLang.GetRecogLangID(FrontLangCombo.SelectedIndex + 1),
                (WRECOG_CharSet)ppMLang.GetRecogLangID(BackLangCombo.SelectedIndex + 1),
                ref card, new List<WCUserDefine>());
            DebugWriter.WriteLog("[MainWindow]Recognize(), result = " + erReg.ToString());
            if (erReg != WSKernel.ER_REG.ER_SUCESS)
            {
                g_GlobalObj.Message = erReg.ToString();
                return;
            }

            WSystem.GetSystem().RecogedCard = card;
            g_GlobalObj.SetCard(card);
            if (ShowEditDlgItem.IsChecked)
            {
                analytics.TrackOP(Express_OP.OpenInterface);
                WCEditDlg editDlg = new WCEditDlg();
                editDlg.Owner = this;
                editDlg.ShowDialog();
            }
            else
            {
                g_GlobalObj.Message = langConvertion.GetStringByID("IDS_MSG_ADDING_CARD");
                DECOMOutlookExport outlookExport = new DECOMOutlookExport();
                outlookExport.OnFinish += (s, e) => g_GlobalObj.Message = GetAddResult(outlookExport.FailCount);
                outlookExport.StartExport();
            }
            DebugWriter.WriteLog("[MainWindow]Recognize()...done");
        }

        /// <summary>
        /// 加入連絡人的結果；失敗時，找不到郵件程式就說郵件程式不存在
        /// </summary>
        private string GetAddResult(int nFailCount)
        {
            string strStatus;
            if (nFailCount == 0)
            {
                return langConvertion.GetStringByID("IDS_MSG_ADD_TO_CONTACT");
            }
            if (!WSAOutlookImp.IsOutlookExist(out strStatus))
            {
                return langConvertion.GetStringByID("IDS_MSG_OUTLOOK_NOT_EXIST") + " (" + strStatus + ")";
            }
            return langConvertion.GetStringByID("IDS_MSG_ADD_TO_CONTACT_FAIL");
        }

        /// <summary>
        /// ChineseOutputCode 是字集代碼的十六進位低位元組（404 繁體、804 簡體），bUseHK 改用香港繁體
        /// </summary>
        private WRECOG_CharSet GetChineseOutputCharset()
        {
            WRECOG_CharSet charSet = (WRECOG_CharSet)Convert.ToUInt16(ReadSetting("ChineseOutputCode"), 16);
            if (charSet != WRECOG_CharSet.PP_CHARSET_CHINESE_PRC && IsSettingOn("bUseHK"))
            {
                return WRECOG_CharSet.PP_CHARSET_CHINESE_HK;
            }
            return charSet == WRECOG_CharSet.PP_CHARSET_CHINESE_PRC ? charSet : WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN;
        }

        /// <summary>
        /// 語系設定存的是選單的位置，-1 是還沒選過，用英文
        /// </summary>
        private int GetLangIndex(string strSetting)
        {
            int nIndex;
            if (!int.TryParse(strSetting, out nIndex) || nIndex < 0 || nIndex >= FrontLangCombo.Items.Count)
            {
                nIndex = (int)PPMLang.RecogLangString.IDS_RECOG_ENGLISH - 1;
            }
            return nIndex;
        }

        private string ReadSetting(string strKey)
        {
            string strValue = "";
            ppIni.GetProfileValue(SCAN_WIZARD_SECTION, strKey, ref strValue, m_strScanWizardFile);
            return (strValue ?? "").Replace("\n", "");
        }

        private bool IsSettingOn(string strKey)
        {
            return string.Equals(ReadSetting(strKey), "True", StringComparison.OrdinalIgnoreCase);
        }

        private void WriteSetting(string strKey, string strValue)
        {
            ppIni.SetProfileValue(SCAN_WIZARD_SECTION, strKey, strValue, m_strScanWizardFile);
        }

        private void SideItem_Click(object sender, RoutedEventArgs e)
        {
            bool bDouble = sender == DoubleSideItem;
            SingleSideItem.IsChecked = !bDouble;
            DoubleSideItem.IsChecked = bDouble;
            WriteSetting("Side", bDouble ? "Double" : "Single");
        }

        private void SettingItem_Click(object sender, RoutedEventArgs e)
        {
            WriteSetting("AutoDetect", AutoScanItem.IsChecked ? "True" : "False");
            WriteSetting("ScanToReg", AutoRecogItem.IsChecked ? "True" : "False");
            WriteSetting("ScanToEdit", ShowEditDlgItem.IsChecked ? "True" : "False");
            WriteSetting("bCapitalizeName", CapitalItem.IsChecked ? "True" : "False");
        }

        private void LangCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_bLoaded)
            {
                WriteSetting("FrontLang", FrontLangCombo.SelectedIndex.ToString());
                WriteSetting("BackLang", BackLangCombo.SelectedIndex.ToString());
            }
        }

        private void ChineseOptionItem_Click(object sender, RoutedEventArgs e)
        {
            ChineseOption dlg = new ChineseOption();
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void CalibrateItem_Click(object sender, RoutedEventArgs e)
        {
            Calibrate dlg = new Calibrate();
            dlg.Owner = this;
            dlg.ShowDialog();
            // 校正視窗關閉後，掃描訊息送回主視窗
            WScan.SetCaller(m_hWnd);
        }

        private void CloseItem_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ScanBtn_Click(object sender, RoutedEventArgs e)
        {
            Scan();
        }

        private void IgnoreBackBtn_Click(object sender, RoutedEventArgs e)
        {
            m_strBackFile = "";
            ScanDone();
        }

        private void RescanFrontItem_Click(object sender, RoutedEventArgs e)
        {
            m_bRescan = true;
            m_ScanSide = CARDSIDE.CS_FRONT;
            Scan();
        }

        private void RescanBackItem_Click(object sender, RoutedEventArgs e)
        {
            m_bRescan = true;
            m_ScanSide = CARDSIDE.CS_BACK;
            Scan();
        }
    }
}
