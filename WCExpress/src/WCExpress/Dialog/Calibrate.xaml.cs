/*
 * A WPF dialog that runs scanner calibration and learns its result through a registered window
 * message. Once the native window exists it hooks a message procedure, registers the "SCANMANGERX"
 * message and passes its handle to the scan object. Window_Loaded passes the handle again, loads
 * localized strings and enables the calibrate button only when paper is present. Status messages
 * then enable or disable that button as paper goes on or off. The button click starts calibration,
 * and the result message puts a success or failure text in the shared Global object's Message and
 * closes the window.
 */
using System;
using System.Windows;
using BindingObject = WCExpress.BindingObject;
using Global = GlobalObj.Global;
using WSBUtility;
using WSBScan;

namespace WCExpress.Dialog
{
    /// <summary>
    /// Calibrate.xaml 的互動邏輯
    /// </summary>
    public partial class Calibrate : Window
    {
        private WMSystem.WSystem GetSystem()
        {
            return WMSystem.WSystem.GetSystem();
        }

        /// <summary>
        /// Each access asks the system object for its current scan object; nothing is cached in
        /// this dialog.
        /// </summary>
        private WSScan WScan { get { return WMSystem.WSystem.GetSystem().GetScan(); } }

        /// <summary>
        /// Created by InitCalibrate during Window_Loaded. CalibrateButton_Click and the
        /// calibration-result branch of WndProc both read it, so they depend on the window having
        /// loaded first.
        /// </summary>
        private MLG_WCEXPRESS langConvertion;
        /// <summary>
        /// After the dialog closes, the calibration outcome is left in this shared resource's
        /// Message property.
        /// </summary>
        private Global g_GlobalObj = (Global)Application.Current.FindResource("Global");
        private BindingObject g_BindingObj = (BindingObject)Application.Current.FindResource("BindingObject");

        /// <summary>
        /// Both stay at zero until OnSourceInitialized runs. A message id of zero is never matched
        /// by WndProc in practice, because that id is assigned only in OnSourceInitialized.
        /// </summary>
        private IntPtr m_hWnd = IntPtr.Zero;
        private int m_nRegMsg = 0;

        public Calibrate()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            DebugWriter.WriteLog("[Calibrate]OnSourceInitialized()...");
            base.OnSourceInitialized(e);
            // An HwndSource exists only after the native window has been created, so the hook and
            // handle are taken here rather than in the constructor.
            System.Windows.Interop.HwndSource source = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
            source.AddHook(new System.Windows.Interop.HwndSourceHook(WndProc));
            m_hWnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // RegisterWindowMessage returns the same id for the same string anywhere in the
            // session, so messages sent under this name arrive with msg equal to m_nRegMsg.
            m_nRegMsg = Win32.RegisterWindowMessage("SCANMANGERX");
            DebugWriter.WriteLog("[Calibrate]OnSourceInitialized(), RegisterWindowMessage..., m_nRegMsg = " + m_nRegMsg.ToString());

            // 指定送訊息的對象
            WScan.SetCaller(m_hWnd);

            DebugWriter.WriteLog("[Calibrate]OnSourceInitialized()...done");
        }

        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Other messages pass straight through. handled is never set, so every message still
            // gets default processing, and the return value is always zero.
            if (msg == m_nRegMsg)
            {
                // wParam carries the message kind (SCAN_MSG), and lParam carries its argument: a
                // status code, a return value or the calibration result.
                int value = wParam.ToInt32();
                int param = lParam.ToInt32();

                switch ((WSScan.SCAN_MSG)value)
                {
                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_STATUS:
                        DebugWriter.WriteLog("[Calibrate]SCAN_MSG_TYPE_STATUS...");
                        // Status codes not listed here leave the button unchanged.
                        switch ((WSScan.SCAN_STATUS)param)
                        {
                            case WSScan.SCAN_STATUS.SCAN_STATUS_PAPER_ON:
                                DebugWriter.WriteLog("[Calibrate]SCAN_STATUS_PAPER_ON...");
                                CalibrateBtn.IsEnabled = true;
                                DebugWriter.WriteLog("[Calibrate]SCAN_STATUS_PAPER_ON...done");
                                break;

                            case WSScan.SCAN_STATUS.SCAN_STATUS_PAPER_OFF:
                                DebugWriter.WriteLog("[Calibrate]SCAN_STATUS_PAPER_OFF...");
                                CalibrateBtn.IsEnabled = false;
                                DebugWriter.WriteLog("[Calibrate]SCAN_STATUS_PAPER_OFF...done");
                                break;

                            case WSScan.SCAN_STATUS.SCAN_STATUS_MACHINE_OFF:
                                DebugWriter.WriteLog("[Calibrate]SCAN_STATUS_MACHINE_OFF...");
                                CalibrateBtn.IsEnabled = false;
                                DebugWriter.WriteLog("[Calibrate]SCAN_STATUS_MACHINE_OFF...done");
                                break;

                            case WSScan.SCAN_STATUS.SCAN_STATUS_BUTTON_ON:
                            case WSScan.SCAN_STATUS.SCAN_STATUS_COLOR_BUTTON_ON:
                            case WSScan.SCAN_STATUS.SCAN_STATUS_CONNECTED_ON:
                                break;
                        }
                        DebugWriter.WriteLog("[Calibrate]SCAN_MSG_TYPE_STATUS...done");
                        break;

                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_SCAN_PROGRESS:
                        break;

                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_PRECHECK_RTN_VALUE:
                        DebugWriter.WriteLog("[Calibrate]SCAN_MSG_TYPE_PRECHECK_RTN_VALUE...");
                        if (param != 0)
                        {
                            WSScan.XSCAN_RTN_VALUE scanRtnValue = (WSScan.XSCAN_RTN_VALUE)param;
                        }
                        DebugWriter.WriteLog("[Calibrate]SCAN_MSG_TYPE_PRECHECK_RTN_VALUE...done");
                        break;

                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_SCAN_RTN_VALUE:
                        DebugWriter.WriteLog("[Calibrate]SCAN_MSG_TYPE_SCAN_RTN_VALUE...");
                        WSScan.XSCAN_RTN_VALUE scanRtnValue2 = (WSScan.XSCAN_RTN_VALUE)param;
                        DebugWriter.WriteLog("[Calibrate]SCAN_MSG_TYPE_SCAN_RTN_VALUE...done");
                        break;

                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_CALIBRATE_RTN:
                        DebugWriter.WriteLog("[Calibrate]SCAN_MSG_TYPE_CALIBRATE_RTN...");

                        // Zero means success; any other value, for example 3, selects the
                        // IDS_MSG_CALIBRATE_FAIL text.
                        if (param == 0)
                        {
                            g_GlobalObj.Message = langConvertion.GetStringByID("IDS_MSG_CALIBRATE_SUCCESS");
                            DebugWriter.WriteLog("[Calibrate]RTN_SUCCESS");
                        }
                        else
                        {
                            g_GlobalObj.Message = langConvertion.GetStringByID("IDS_MSG_CALIBRATE_FAIL");
                            DebugWriter.WriteLog("[Calibrate]RTN_ERROR");
                        }
                        DebugWriter.WriteLog("[Calibrate]SCAN_MSG_TYPE_CALIBRATE_RTN...done");
                        // Message is set before Close, so the outcome is already stored when the
                        // window goes away.
                        Close();
                        break;
                }
            }
            return IntPtr.Zero;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CalibrateButton_Click(object sender, RoutedEventArgs e)
        {
            DebugWriter.WriteLog("[Calibrate]CalibrateButton_Click()...");
            // The content text switches to the after-calibrate wording. Cancel is disabled, which
            // leaves the calibration-result branch of WndProc to close the dialog. A later
            // paper-on status can still re-enable the calibrate button.
            g_BindingObj.CALIBRATE_CONTENT = langConvertion.GetStringByID("IDS_UI_CALIBRATE_CONTENT_AFTER_CALIBRATE");
            CalibrateBtn.IsEnabled = false;
            CancelBtn.IsEnabled = false;

            WScan.CalibrateScanner();
            DebugWriter.WriteLog("[Calibrate]CalibrateButton_Click()...done");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DebugWriter.WriteLog("[Calibrate]Window_Loaded()...");

            // 再指定送訊息的對象一次
            WScan.SetCaller(m_hWnd);

            // This must run before any click or calibration-result message, because both of those
            // read langConvertion.
            InitCalibrate();

            //检查扫描仪状态
            if (WScan.IsPaperOn())
            {
                // The starting state comes from this direct query, and later status messages in
                // WndProc adjust it.
                CalibrateBtn.IsEnabled = true;
            }
            else
            {
                CalibrateBtn.IsEnabled = false;
            }
            DebugWriter.WriteLog("[Calibrate]Window_Loaded()...done");
        }

        private void InitCalibrate()
        {
            DebugWriter.WriteLog("[Calibrate]InitCalibrate()...");
            // The texts go into the shared BindingObject rather than onto the controls. CONFIRM
            // and CANCEL are shared properties that ChineseOption also overwrites.
            langConvertion = new MLG_WCEXPRESS(WMSystem.WSystem.GetSystem().UILang);
            g_BindingObj.CALIBRATE_TITLE = langConvertion.GetStringByID("IDS_UI_CALIBRATE_TITLE");
            g_BindingObj.CALIBRATE_CONTENT = langConvertion.GetStringByID("IDS_UI_CALIBRATE_CONTENT_BEFORE_CALIBRATE");
            g_BindingObj.CONFIRM = langConvertion.GetStringByID("IDS_UI_CALIBRATE_CONFIRM");
            g_BindingObj.CANCEL = langConvertion.GetStringByID("IDS_UI_CALIBRATE_CANCEL");
            DebugWriter.WriteLog("[Calibrate]InitCalibrate()...done");
        }
    }
}
