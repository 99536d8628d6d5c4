/*
 * Runs scanner calibration from a WPF window that listens for the scan service's registered window
 * message. OnSourceInitialized hooks WndProc, registers the message and passes the window handle
 * to the scanner as secondary caller; Loaded then sets the button from paper presence and picks
 * the model's image and tip. A click starts CalibrateScanner on a BackgroundWorker, while status
 * and result messages arrive through WndProc on the UI thread, toggling the button, showing
 * message boxes and closing on success. Closing is refused while the worker runs, and Closed
 * clears the secondary caller.
 */
using WSAScanWzd;

namespace WSAScanWzd
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using WSBSystem;
    using System.Windows.Media.Imaging;
    using System.ComponentModel;
    using WSBScan;
    using WSBUtility;

    /// <summary>
    /// Interaction logic for WSCalibrateWZD.xaml
    /// </summary>
    public partial class WSCalibrateWZD : Window
    {
        /// <summary>
        /// Created once in the constructor; its IsBusy flag is what status messages and Closing
        /// check.
        /// </summary>
        private readonly BackgroundWorker calibrateWorker;

        /// <summary>
        /// Id from RegisterWindowMessage; WndProc matches incoming messages against it.
        /// </summary>
        private int m_nRegMsg = 0;
        /// <summary>
        /// Stays zero until OnSourceInitialized, so Activated skips SetCapture before the window
        /// has a handle.
        /// </summary>
        private IntPtr m_hWnd = IntPtr.Zero;
        private MLG_WSASCAN m_Mlg = new MLG_WSASCAN();

        private string LOGNAME = "WSCalibrateWZD";
        public WSCalibrateWZD()
        {
            InitializeComponent();            
            Closed += MainWnd_Closed;
            Activated += WSCalibrateWZD_Activated;

            calibrateWorker = new BackgroundWorker();
            calibrateWorker.DoWork += CalibrateWorker_DoWork;
            calibrateWorker.RunWorkerCompleted += CalibrateWorker_RunWorkerCompleted;
        }


        /// <summary>
        /// Runs on every activation, so capture is taken again whenever the window regains focus.
        /// </summary>
        private void WSCalibrateWZD_Activated(object sender, EventArgs e)
        {
            if (m_hWnd != IntPtr.Zero)
                WScan.SetCapture();
        }

        /// <summary>
        /// HwndSource exists only from this point on, so the hook, the message registration and the
        /// handle are all set here, before Loaded runs.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
            WindowInteropHelper helper = new WindowInteropHelper(this);
            // 得到窗口句柄
            IntPtr p = helper.Handle;
            m_hWnd = p;
            m_nRegMsg = Win32.RegisterWindowMessage("SCANMANGERX");
            WScan.SetSecondardCaller(m_hWnd);
        }


  

        /// <summary>
        /// XAML bindings such as Text[ID_CALIBRATE] go through this indexer, which gives back the
        /// key itself when the lookup is empty.
        /// </summary>
        public MLG_WSASCAN Text
        {
            get { return m_Mlg; }
        }


        /// <summary>
        /// Unlike the indexer, this returns the looked-up string even when empty and turns the
        /// two-character sequences backslash-r and backslash-n into a real line break, so tips can
        /// span lines.
        /// </summary>
        public string GetString(MLG_WSASCAN.strID sID)
        {
            if (WSSystem.GetSystem() != null)
            {
                var str =  WSSystem.GetSystem().GetUIString("WSASCAN.MLG", (int)sID);

                WSUtility.ReplaceString("\\r\\n", "\r\n", ref str);
                return str;
            }
            else
                return "";
        }

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// Fetched fresh on each use, so a null system would throw here rather than return null.
        /// </summary>
        private WSScan WScan
        {
            get { return WSSystem.GetSystem().GetScan(); }
        }
        public void ChangeScannerImg()
        {
            WSSystem.GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "ChangeScannerImg()...");
            string s = WScan.GetMachineName();
            // Default image; only the "Ultra A8 Scanner PP" case replaces it.
            var uri = new Uri(@"pack://application:,,,/WSAScanWzd;component/Images/校正圖示-橫.png", UriKind.RelativeOrAbsolute);

            // The machine name is compared exactly; any unknown name falls to the Office A8 tip.
            // For example "Color A6 Scanner" gets the A6 tip and keeps the default image.
            switch (s)
            {
                case "Ultra A8 Scanner PP":
                    uri = new Uri(@"pack://application:,,,/WSAScanWzd;component/Images/校正圖示-直(無字).png", UriKind.Absolute);
                    lbTip.Text = GetString(MLG_WSASCAN.strID.ID_CALIBRATE_TIP_A8ULTRA2);
                    break;
                case "WorldocScan A4P Scanner":                 
                    lbTip.Text = GetString(MLG_WSASCAN.strID.ID_CALIBRATE_TIP_A4PP);
                    break;
                case "Color A6 Scanner":                  
                    lbTip.Text = GetString(MLG_WSASCAN.strID.ID_CALIBRATE_TIP_A6COLOR);
                    break;
                case "Office A8 Scanner":
                default:                   
                    lbTip.Text = GetString(MLG_WSASCAN.strID.ID_CALIBRATE_TIP_A8OFFICE);
                    break;
            }

            imgCalibrate.Source = BitmapFrame.Create(uri);
            WSSystem.GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "ChangeScannerImg()...done");
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Message 536 returns at once without touching handled, before any scanner handling.
            if (msg == /*WM_DEVICECHANGE*/536)
            {
                return IntPtr.Zero;
            }
   
            WSScan.SCAN_MSG eMsg;
            WSScan.SCAN_STATUS eScan;
            WSScan.XPRE_SCAN_RTN_VALUE eXPreScan;
            WSScan.XSCAN_RTN_VALUE eXScan;
            WSScan.XCALIBRATE_RTN_VALUE eXCalibrate;
            // Every other message also falls through to return zero with handled left false.
            if (msg == m_nRegMsg)
            {
                WSSystem.GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "WndProc[m_nRegMsg]...");
                // wParam selects the message kind and lParam carries the status or result code for
                // it.
                eMsg = (WSScan.SCAN_MSG)((Int32)wParam);
                WSSystem.GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "wParam : " + eMsg);
                switch (eMsg)
                {                    
                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_STATUS:

                        eScan = (WSScan.SCAN_STATUS)((Int32)lParam);
                        WSSystem.GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "lParam : " + eScan);
                        switch (eScan)
                        {
                            case WSScan.SCAN_STATUS.SCAN_STATUS_READY:
                            case WSScan.SCAN_STATUS.SCAN_STATUS_PAPER_ON:
                                {
                                    // Status messages keep arriving during calibration, so the
                                    // button is re-enabled only when the worker is idle; otherwise
                                    // a second click could reach RunWorkerAsync while it is busy.
                                    if(!this.calibrateWorker.IsBusy)
                                        btnCalibrate.IsEnabled = true;
                                }
                                break;
                            case WSScan.SCAN_STATUS.SCAN_STATUS_ACTIVE:
                                btnCalibrate.IsEnabled = false;
                                break;

                            case WSScan.SCAN_STATUS.SCAN_STATUS_CARD_ON:
                                break;

                            case WSScan.SCAN_STATUS.SCAN_STATUS_MACHINE_ON:
                                WSSystem.GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "SCAN_STATUS_MACHINE_ON : " + eScan);
                                // The model can change when a scanner is plugged in, so the image
                                // and tip are refreshed.
                                ChangeScannerImg();
                                break;
                            case WSScan.SCAN_STATUS.SCAN_STATUS_MACHINE_OFF:

                                WSSystem.GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "SCAN_STATUS_MACHINE_OFF : " + eScan);
                                btnCalibrate.IsEnabled = false;
                                break;

                            case WSScan.SCAN_STATUS.SCAN_STATUS_BUSY:
                                break;

                            case WSScan.SCAN_STATUS.SCAN_STATUS_ALARM:
                                break;

                            default:
                                break;
                        }
                        break;

                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_PRECHECK_RTN_VALUE:
                        // Zero means the pre-check passed and nothing is shown; any other code is
                        // mapped to a localized message.
                        if (((Int32)lParam) != 0)
                        {
                            eXPreScan = (WSScan.XPRE_SCAN_RTN_VALUE)((Int32)lParam);
                            WSSystem.GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "lParam : " + eXPreScan);
                            GetSystem().ShowMessageBox(GetString(XScanUtility.GetPreCheckError(eXPreScan)), MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
                        }
                        break;


                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_SCAN_RTN_VALUE:
                        eXScan = (WSScan.XSCAN_RTN_VALUE)((Int32)lParam);
                        WSSystem.GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "lParam : " + eXScan);
                        break;

                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_CALIBRATE_RTN:
                        eXCalibrate = (WSScan.XCALIBRATE_RTN_VALUE)((Int32)lParam);
                        WSSystem.GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "lParam : " + eXCalibrate);
                        // The result box is shown for every outcome, success included, before the
                        // window closes on success only.
                        GetSystem().ShowMessageBox(GetString(XScanUtility.GetCalibrateErr(eXCalibrate)), MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
                        if (eXCalibrate == WSScan.XCALIBRATE_RTN_VALUE.CALIBRATE_RTN_SUCESS)
                        {
                            Close();
                        }
                        break;

                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_AUTO_DETECT:
                        break;

                    default:
                        break;
                }


                WSSystem.GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "WndProc[m_nRegMsg]...done");
            }

            return System.IntPtr.Zero;
        }


        /// <summary>
        /// Reads the handle again and re-registers it with the scanner; the hook added in
        /// OnSourceInitialized is left as it is.
        /// </summary>
        public void SetCaptureAfterResume()
        {
            WSSystem.GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "SetCaptureAfterResume...");
            WindowInteropHelper helper = new WindowInteropHelper(this);
            // 得到窗口句柄
            IntPtr p = helper.Handle;
            m_hWnd = p;
            WScan.SetSecondardCaller(m_hWnd);
            WSSystem.GetSystem().WriteLog(LOGNAME, LOG_LEVEL.DEBUG, "SetCaptureAfterResume... done");
        }



        private Boolean IsScanExist()
        {
            // True only when both the system and its scanner object exist.
            if (GetSystem() != null && GetSystem().GetScan() != null)
                return true;
            else
                return false;
        }

        private void MainWnd_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers the handle again after OnSourceInitialized already did, here with the
            // window fully loaded.
            WScan.SetSecondardCaller(m_hWnd);
            // Calibration needs paper, so the button starts disabled until the scanner reports
            // paper.
            if (WScan.IsPaperOn())
                btnCalibrate.IsEnabled = true;
            else
                btnCalibrate.IsEnabled = false;
            ChangeScannerImg();
        }

        private void btnCalibrate_Click(object sender, RoutedEventArgs e)
        {
            // Disabled first so a double click cannot start the worker twice.
            btnCalibrate.IsEnabled = false;
            progressBar.Visibility = System.Windows.Visibility.Visible;
            this.calibrateWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Raised on the UI thread after CalibrateScanner returns; the button comes back on
        /// whatever the scanner's current status.
        /// </summary>
        private void CalibrateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            progressBar.Visibility = System.Windows.Visibility.Collapsed;
            btnCalibrate.IsEnabled = true;
        }

        /// <summary>
        /// Runs off the UI thread; the result is not taken from here but arrives later as a
        /// calibrate message in WndProc.
        /// </summary>
        private void CalibrateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            WScan.CalibrateScanner();
        }

        private void MainWnd_Closed(object sender, EventArgs e)
        {
            // With the handle cleared, the scanner stops sending its messages to this closed
            // window.
            WSSystem.GetSystem().GetScan().SetSecondardCaller(IntPtr.Zero);
        }

        private void WSCalibrateWZD_OnClosing(object sender, CancelEventArgs e)
        {
            // Keeps the window open while calibration is still running, whether the close comes
            // from the user or from Close().
            if (this.calibrateWorker?.IsBusy ?? false)
                e.Cancel = true;
        }

        private void DisconnectScanner()
        {
            GetSystem().GetScan().DisConntect();
        }
    }
}
