/*
 * Drives a card scanner from a reusable dialog that is hidden rather than closed, and feeds
 * scanned front and back images to background recognition. Scanner events arrive as a registered
 * window message handled by WndProc, which stores image paths in m_strFrontFile and m_strBackFile,
 * loads previews and advances the side indicator. Whether a card is complete is worked out from
 * those two paths: IsCurrFront, IsNeedToRecog and AddCurrCardToReg all read them. AddCurrCardToReg
 * clears them and records a recognition ID, and OnCardInserted counts only results whose ID it
 * recorded. Settings are read on load and written back each time the window is hidden.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WSBSystem;
using MiriVio;
using WSBScan;
using System.Windows.Media.Imaging;
using System.IO;
using WSABaseUI;
using WSBUtility;
using System.Windows.Interop;

namespace WSAScanWzd
{
    /// <summary>
    /// Interaction logic for WSSingleScanWZD.xaml
    /// </summary>
    public partial class WSSingleScanWZD : Window
    {
        /// <summary>
        /// Returned early in WndProc so power notifications never reach the registered-message
        /// handling below.
        /// </summary>
        private const int WM_POWERBROADCAST = 0x0218;

        /// <summary>
        /// Zero until OnSourceInitialized runs; every SetSecondardCaller call that passes it is
        /// guarded by this check, so scanner messages are only routed here once a real handle
        /// exists.
        /// </summary>
        private IntPtr m_hWnd = IntPtr.Zero;
        /// <summary>
        /// Id returned by RegisterWindowMessage; WndProc compares every incoming message against it
        /// to pick out scanner notifications.
        /// </summary>
        private int m_nRegMsg = 0;

        /// <summary>
        /// Full paths of the previewed images. Null or empty means that side is empty, and every
        /// completeness test (IsImageExist, IsCurrFront, IsNeedToRecog) is built on these two
        /// values.
        /// </summary>
        private string m_strFrontFile;
        private string m_strBackFile;

        private bool m_bInitSuccess = false;
        /// <summary>
        /// Last status code received from the scanner; btnCalibrate_Click reads it to decide
        /// whether calibration may start.
        /// </summary>
        private WSScan.SCAN_STATUS m_ss;
        /// <summary>
        /// Running total of card images in recognized results: each matching result adds 1 for a
        /// front picture and 1 for a back picture.
        /// </summary>
        public ulong NumofCardImageRecog { get; set; }
        /// <summary>
        /// Contacts recognized since RestoreDialog last cleared the list; each matching result
        /// event adds one entry.
        /// </summary>
        public int NumofRecog { get { return m_rInsertedList.Count; } }
        private List<ulong> m_rInsertedList = new List<ulong>();

        /// <summary>
        /// Recognition IDs returned by AutoRecogCardtoDB for cards sent from this dialog;
        /// OnCardInserted ignores results whose ID is not in this list.
        /// </summary>
        List<UInt64> vRecogID = new List<UInt64>();

        /// <summary>
        /// True between the start of a scan and its outcome message, or while ADF batches are
        /// queued; ChangeScanStatus is the only method that sets it.
        /// </summary>
        private bool m_bScanning = false;
        /// <summary>
        /// Set once an ADF batch has been queued and cleared by the auto-recognition completion
        /// event; while set, Window_Closing refuses to hide the window.
        /// </summary>
        private bool m_ADF_recognizing = false;

        /// <summary>
        /// Overlay images created on first use by btnExchange_Click; they slide across the columns
        /// while the real images stay hidden.
        /// </summary>
        private Image m_imgFtB;
        private Image m_imgBtF;

        /// <summary>
        /// Frame colour of the side the next scan will fill; lightBlueBrush marks the other side.
        /// </summary>
        private readonly SolidColorBrush blueBrush = new SolidColorBrush(Color.FromArgb(255, 117, 153, 192));
        private readonly SolidColorBrush lightBlueBrush = new SolidColorBrush(Color.FromArgb(255, 213, 227, 242));

        /// <summary>
        /// Set at the start of Window_Loaded; until then chkAutoScan_Checked ignores its event.
        /// </summary>
        private bool m_bLoaded = false;
		
        /// <summary>
        /// Number of close attempts made while busy; the tenth attempt forces the window to hide
        /// (see Window_Closing).
        /// </summary>
        private int m_ForceCloseCount = 0;
        private DispatcherTimer dispatcherScanTimer;
        private const string LOGNAME = "ScanWizard";
        private bool testA8Delay = false;

        HwndSource hSource;

        private MLG_WSASCAN m_Mlg = new MLG_WSASCAN();
        /// <summary>
        /// Non-null only while ShowCalibrate has the calibration dialog open, so that
        /// SetCaptureAfterResume can pass the scanner link to it.
        /// </summary>
        public WSCalibrateWZD CalibrateWizard = null;

        /// <summary>
        /// Subscribes to activation and to auto-recognition completion once for the window's
        /// lifetime, while the card-inserted event is subscribed in RestoreDialog and removed when
        /// the window is hidden.
        /// </summary>
        public WSSingleScanWZD()
        {
            InitializeComponent();

            this.Activated += new EventHandler(WSSingleScanWZD_Activated);
            WSSystem.GetSystem().GetEvent().OnAutoRecogCompleted += new EventHandler(WSSingleScanWZD_OnAutoRecogCompleted);

            this.vRecogID = new List<ulong>();

            m_rInsertedList = new List<ulong>();
        }

        /// <summary>
        /// Prepares the hidden dialog for another session: rebuilds the language lists and options
        /// from the project, resets both counters, and subscribes to card results again, since
        /// UninitStatus removed that subscription when the window was hidden.
        /// </summary>
        public void RestoreDialog()
        {
            InitLanguageSetting();
            InitSetting();

            m_rInsertedList.Clear();
            vRecogID.Clear();
            NumofCardImageRecog = 0;
            UpdateCount();

            WSSystem.GetSystem().GetEvent().OnCardInserted += OnCardInserted;
        }

        // when this window is activated, set capture again
        private void WSSingleScanWZD_Activated(object sender, EventArgs e)
        {
            if (m_hWnd != IntPtr.Zero)
                WScan.SetCapture();
        }

        /// <summary>
        /// Ends the busy state started by a batch scan: with an ADF scanner and auto recognition
        /// on, scanning is switched off, and the Scan button comes back except on a Fireball model.
        /// The recognizing label and flag are always cleared, which also lets Window_Closing hide
        /// the window again.
        /// </summary>
        void WSSingleScanWZD_OnAutoRecogCompleted(object sender, EventArgs e)
        {
            if (IsADFScanner && IsAutoRecog)
            {
                ChangeScanStatus(false);
                if(!IsFireBall)
                    btnScan.IsEnabled = true;
            }
            lbADFRecognizing.Visibility = Visibility.Collapsed;
            m_ADF_recognizing = false;
        }
        private bool IsADFScanner
        {
            get{ return GetSystem().GetScan().IsADF();}
        }
        private bool IsFireBall
        {
            get { return GetSystem().GetScan().IsFireball(); }
        }
        /// <summary>
        /// The HWND first exists here, so the message hook, the registered scanner message and the
        /// secondary-caller registration are all set up at this point, before Window_Loaded.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            hSource = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
            hSource.AddHook(WndProc);

            System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(this);
            m_hWnd = wih.Handle;
            m_nRegMsg = WSBUtility.Win32.RegisterWindowMessage("SCANMANGERX");
            WScan.SetSecondardCaller(m_hWnd);
        }

        private WSSystem WSystem
        {
            get { return WSSystem.GetSystem(); }
        }

        public MLG_WSASCAN Text
        {
            get { return m_Mlg; }
        }
        /// <summary>
        /// Looks up a localized string from the WSASCAN table by its numeric ID; returns an empty
        /// string when no system object is available.
        /// </summary>
        public string GetString(MLG_WSASCAN.strID sID)
        {
            if (WSSystem.GetSystem() != null)
            {
                return WSSystem.GetSystem().GetUIString("WSASCAN.MLG", (int)sID);
            }
            return "";
        }

        WSScan WScan
        {
            get{return WSSystem.GetSystem().GetScan();}
        }

        /// <summary>
        /// Scanner notifications carry the message kind in wParam and a status or result code in
        /// lParam. Every path returns zero and leaves handled false, so WPF still sees each
        /// message.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_POWERBROADCAST)
            {
                return IntPtr.Zero;
            }

            // Only the registered scanner message is processed; every other message falls through
            // unchanged.
            if (msg == m_nRegMsg)
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.TRACE, "msg = " + msg.ToString());
                WSScan.SCAN_MSG smOpera = (WSScan.SCAN_MSG)(int)wParam;

                switch (smOpera)
                {
                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_STATUS:
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.TRACE, "WSScan.SCAN_MSG.SCAN_MSG_TYPE_STATUS : ");
                        WSScan.SCAN_STATUS ss = (WSScan.SCAN_STATUS)(int)lParam;
                        // Remembered even for statuses that need no action, because
                        // btnCalibrate_Click reads the latest value.
                        m_ss = ss;
                        switch (ss)
                        {
                            case WSScan.SCAN_STATUS.SCAN_STATUS_PAPER_ON:
                                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.TRACE, "WSScan.SCAN_STATUS.SCAN_STATUS_PAPER_ON : ");
                                // Paper insertion starts a scan only when auto scan is on, the
                                // dialog is shown and no scan is already running, so repeated
                                // paper events cannot start overlapping scans.
                                if (IsAutoScan && this.Visibility == Visibility.Visible && !m_bScanning)
                                {
                                    Scan();
                                }
                                break;
                            case WSScan.SCAN_STATUS.SCAN_STATUS_REFLASH:
                                // reflash the ssnap1810 option.
                                if (IsAutoScan && this.Visibility == Visibility.Visible && IsFireBall)
                                    Scan();
                                break;
                            case WSScan.SCAN_STATUS.SCAN_STATUS_DOOR_OPEN:
                                // nothing to do
                                break;
                            case WSScan.SCAN_STATUS.SCAN_STATUS_MACHINE_ON:
                            case WSScan.SCAN_STATUS.SCAN_STATUS_MACHINE_OFF:
                                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.TRACE, "WSScan SCAN_STATUS_MACHINE_ON or SCAN_STATUS_MACHINE_OFF");
                                // Power changes and the end of scanner detection both refresh the
                                // header, tips and button states from the current connection.
                                CheckScanner();
                                break;
                            case WSScan.SCAN_STATUS.SCAN_STATUS_SCANNER_DETECT_FINISH:
                                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.TRACE, "WSScan.SCAN_STATUS.SCAN_STATUS_SCANNER_DETECT_FINISH : ");
                                CheckScanner();
                                break;
                            case WSScan.SCAN_STATUS.SCAN_STATUS_DISK_FULL:
                                break;
                            case WSScan.SCAN_STATUS.SCAN_STATUS_ISCAN_PARENT:
                                break;
                            case WSScan.SCAN_STATUS.SCAN_STATUS_ISCANN_CHILD:
                                break;
                        }
                        break;
                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_PRECHECK_RTN_VALUE:
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.TRACE, "WSScan.SCAN_MSG.SCAN_MSG_TYPE_PRECHECK_RTN_VALUE : ");
                        // A hidden dialog ignores scan results; the window stays alive between
                        // sessions, so messages can still arrive while it is hidden.
                        if (this.Visibility != Visibility.Visible)
                        {
                            return IntPtr.Zero;
                        }
                        WSScan.XPRE_SCAN_RTN_VALUE psrtn = (WSScan.XPRE_SCAN_RTN_VALUE)(int)lParam;
                        if (m_bScanning)
                        {
                            // Positive pre-check codes are failures: the scan is abandoned,
                            // controls are restored and the matching message is shown. Zero or
                            // negative codes leave the scan running.
                            if ((int)psrtn > 0)
                            {
                                btnScan.IsEnabled = true;
                                ChangeScanStatus(false);
                                ShowPreCheckError(psrtn);
                            }
                        }
                        else
                        {
                      		// A pre-check result with no scan in progress is only logged.
                      		WSystem.WriteLog(LOGNAME, LOG_LEVEL.ERROR, "iscan response error " + smOpera.ToString() + "  " + psrtn.ToString());
                        }
                        break;
                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_SCAN_RTN_VALUE:
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.TRACE, "WSScan.SCAN_MSG.SCAN_MSG_TYPE_SCAN_RTN_VALUE : ");
                        if (this.Visibility != Visibility.Visible)
                        {
                            return IntPtr.Zero;
                        }
                        // Re-enabled before the result is examined; the ADF branches turn it off
                        // again while their batch is being recognized.
                        btnScan.IsEnabled = true;
                        WSScan.XSCAN_RTN_VALUE rtn = (WSScan.XSCAN_RTN_VALUE)(int)lParam;
                        if (m_bScanning)
                        {
                            switch (rtn)
                            {
                                case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_SUCESS:
                                    // ADF scanner
                                    if (IsADFScanner)
                                    {
                                        // The dialog stays in the scanning state after the batch
                                        // is queued; OnAutoRecogCompleted ends it.
                                        ChangeScanStatus(true);
                                        btnScan.IsEnabled = false;

                                        m_strFrontFile = WScan.GetScanedCard();
                                        try
                                        {
                                            string folder = Path.GetDirectoryName(m_strFrontFile);
                                            string imgFileName = Path.GetFileNameWithoutExtension(m_strFrontFile).Replace("_0", "");

                                            string[] allFile = Directory.GetFiles(folder, imgFileName + "*");
                                            if (allFile == null)
                                            {
                                                WSystem.WriteLog(LOGNAME, LOG_LEVEL.ERROR, "ADF scanner cannot find file list: " + m_strFrontFile);
                                                // Leaves the case before the recognizing label and
                                                // flag are set below.
                                                break;
                                            }
                                            for (int i = 0; i < allFile.Length; ++i)
                                            {
                                                m_strFrontFile = allFile[i];
                                                if (IsFireBall)
                                                {  // fireball paper source are same.
                                                    // Only Fireball models show each page as a preview;
                                                    // other ADF scanners queue the files without
                                                    // displaying them.
                                                    LoadJpgFile(true);
                                                }
                                                // Forced, because the page is sent on its own
                                                // without waiting for a matching back image.
                                                AddCurrCardToReg(true);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WSystem.WriteLog(LOGNAME, LOG_LEVEL.ERROR, "ADF scanner finish card exception: " + ex);
                                            ChangeScanStatus(false);
                                            break;
                                        }

                                        lbADFRecognizing.Visibility = Visibility.Visible;
                                        m_ADF_recognizing = true;
                                    }
                                    else
                                    {
                                        // Flatbed path: IsCurrFront decides which side this image
                                        // fills, so in double-side mode the first scan fills the
                                        // front and the second fills the back.
                                        bool bFront = IsCurrFront;
                                        if (bFront)
                                            m_strFrontFile = WScan.GetScanedCard();
                                        else
                                            m_strBackFile = WScan.GetScanedCard();

                                        LoadJpgFile(bFront);
                                        // IsCurrFront is read again after the path was stored, so
                                        // the frame highlight moves to the side that is still
                                        // empty.
                                        IndicateScanTo(IsCurrFront);
                                        UpdateDelBtnStatus();

                                        // The card is sent only when auto recognition is on and
                                        // every required side is present; otherwise the image
                                        // stays on screen for the user to keep, swap or delete.
                                        if (IsAutoRecog && IsNeedToRecog)
                                        {
                                            AddCurrCardToReg(false);
                                        }

                                        ChangeScanStatus(false);
                                    }
                                    break;
                                // Duplex batch: files sharing the reported prefix are treated as
                                // front/back pairs, so an odd count is logged and the batch is
                                // skipped.
                                case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_FINISH_DUPLEX_CARD:
                                    ChangeScanStatus(true);
                                    btnScan.IsEnabled = false;

                                    string frontPath = WScan.GetScanedCard();
                                    try
                                    {
                                        string folder = Path.GetDirectoryName(frontPath);
                                        string imgFileName = Path.GetFileNameWithoutExtension(frontPath).Replace("_0", "");

                                        string[] allFile = Directory.GetFiles(folder, imgFileName + "*");
                                        if (allFile == null || allFile.Length % 2 != 0)
                                        {
                                            WSystem.WriteLog(LOGNAME, LOG_LEVEL.ERROR, "ADF scanner cannot find file list: " + frontPath);
                                            ChangeScanStatus(false);
                                            break;
                                        }

                                        // Sorting case-insensitively puts each card's two files
                                        // next to each other; for example card_0, card_1, card_2
                                        // and card_3 give the pairs (card_0, card_1) and (card_2,
                                        // card_3).
                                        Array.Sort(allFile, StringComparer.InvariantCultureIgnoreCase);

                                        // Fireball: the second sorted file becomes the front and
                                        // the first the back, and each is used only if that side
                                        // is still empty.
                                        if (IsFireBall && allFile.Length >= 2)
                                        {
                                            if(! IsImageExist(true))
                                            {
                                                m_strFrontFile = allFile[1];
                                                LoadJpgFile(true);
                                            }
                                            if (IsDoubleSide && !IsImageExist(false))
                                            {
                                                m_strBackFile = allFile[0];
                                                LoadJpgFile(false);
                                            }

                                            // With auto recognition off, the pair is left on
                                            // screen and the scan ends here; with it on, the card
                                            // is sent and the scanning state lasts until
                                            // recognition completes.
                                            if(IsAutoRecog)
                                                AddCurrCardToReg(true);
                                            else
                                            {
                                                IndicateScanTo(IsCurrFront);
                                                UpdateDelBtnStatus();

                                                ChangeScanStatus(false);
                                            }
                                            break;
                                        }
                                        else
                                        {
                                            // Every pair is sent as one forced front/back card; an
                                            // empty file list is even and sends nothing.
                                            for (int i = 0; i < allFile.Length; i += 2)
                                            {
                                                m_strFrontFile = allFile[i];
                                                m_strBackFile = allFile[i + 1];
                                                if (IsFireBall)
                                                {   // fireball paper source are same.
                                                    LoadJpgFile(true);
                                                    LoadJpgFile(false);
                                                }
                                                AddCurrCardToReg(true);
                                            }
                                            rctFront.InvalidateVisual();
                                            rctBack.InvalidateVisual();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WSystem.WriteLog(LOGNAME, LOG_LEVEL.ERROR, "ADF scanner finish duplex card exception: " + ex);
                                        ChangeScanStatus(false);
                                        break;
                                    }
                                    lbADFRecognizing.Visibility = Visibility.Visible;
                                    m_ADF_recognizing = true;
                                    break;
                                default:
                                    // Any other result is a failure: the indicator and controls
                                    // are restored before the error message, so the dialog is
                                    // usable again once the message is dismissed.
                                    IndicateScanTo(IsCurrFront);
                                    UpdateDelBtnStatus();

                                    ChangeScanStatus(false);
                                    ShowScanRtnError(rtn);
                                    break;
                            }
                        }
                        else
                        {
                            // A result with no scan in progress is unexpected; success codes are
                            // logged as warnings and failure codes as errors.
                            if (rtn == WSScan.XSCAN_RTN_VALUE.SCAN_RTN_SUCESS ||
                                rtn == WSScan.XSCAN_RTN_VALUE.SCAN_RTN_FINISH_DUPLEX_CARD)
                                WSystem.WriteLog(LOGNAME, LOG_LEVEL.WARNING, "iscan response error " + smOpera.ToString() + " " + rtn.ToString());
                            else
                                WSystem.WriteLog(LOGNAME, LOG_LEVEL.ERROR, "iscan response error " + smOpera.ToString() + " " + rtn.ToString());
                        }
                        break;
                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_CALIBRATE_RTN:
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.TRACE, "WSScan.SCAN_MSG.SCAN_MSG_TYPE_CALIBRATE_RTN : ");
                        break;
                    case WSScan.SCAN_MSG.SCAN_MSG_TYPE_SCAN_PROGRESS:
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.TRACE,"WSScan.SCAN_MSG.SCAN_MSG_TYPE_SCAN_PROGRESS : ");
                        break;

                }
            }

            return IntPtr.Zero;   
        }

        /// <summary>
        /// Called after the system resumes from sleep. While the calibration dialog is open, the
        /// scanner link belongs to that dialog and the call is passed to it; otherwise the handle
        /// is read again and registered with the scanner.
        /// </summary>
        public void SetCaptureAfterResume()
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.TRACE, "SetCaptureAfterResume()...");

            if (CalibrateWizard != null)
            {
                CalibrateWizard.SetCaptureAfterResume();
            }
            else
            {
                System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(this);
                m_hWnd = wih.Handle;
                WScan.SetSecondardCaller(m_hWnd);
            }

            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.TRACE, "SetCaptureAfterResume()... done.");
        }

        /// <summary>
        /// Shows the error text for a failed scan, then logs the code; one specific code is logged
        /// only at trace level.
        /// </summary>
        private void ShowScanRtnError(WSScan.XSCAN_RTN_VALUE xrv)
        {
            string strMsg = XScanUtility.GetScanRtnErrorString(xrv);
            GetSystem().ShowMessageBox(strMsg, MessageBoxButton.OK, this, MessageBoxImage.Warning);

            if (xrv != WSBScan.WSScan.XSCAN_RTN_VALUE.SCAN_RTN_INVLIDATE_ENG_ENABLED_LENS_ERROR)
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.WARNING, "ShowScanRtnError: " + xrv.ToString());
            else
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.TRACE, "ShowScanRtnError: " + xrv.ToString());
        }

        /// <summary>
        /// Turns a pre-check code into a string ID and shows the localized text.
        /// </summary>
        private void ShowPreCheckError(WSScan.XPRE_SCAN_RTN_VALUE psrv)
        {
            WSSystem.GetSystem().ShowMessageBox(GetString(XScanUtility.GetPreCheckError(psrv)),
                                            MessageBoxButton.OK, this, MessageBoxImage.Information);
        }

        /// <summary>
        /// Loads one side's preview from the stored path. Returns false without touching the image
        /// when the path is null or empty, clears the image and returns false when the file is
        /// missing, and returns true only after a load. The file is read fully into memory and
        /// decoded from a MemoryStream, so the file is not held open afterwards.
        /// </summary>
        private bool LoadJpgFile(bool bFront)
        {
            string imgFile = null;
            if (bFront)
                imgFile = m_strFrontFile;
            else
                imgFile = m_strBackFile;

            if (string.IsNullOrEmpty(imgFile))
                return false;

            if (bFront)
            {
                rctFront.InvalidateVisual();

                if (File.Exists(imgFile))
                {
                    using (BinaryReader br = new BinaryReader(File.Open(imgFile, FileMode.Open, FileAccess.Read, FileShare.Read)))
                    {
                        FileInfo fi = new FileInfo(imgFile);
                        //创建缓冲区  
                        byte[] buffer = br.ReadBytes((int)fi.Length);
                        br.Close();

                        imgFront.Stretch = System.Windows.Media.Stretch.Uniform;
                        //以缓冲方式加载图像  
                        BitmapImage _img = new BitmapImage();
                        _img.BeginInit();
                        _img.StreamSource = new MemoryStream(buffer);
                        _img.EndInit();
                        _img.CacheOption = BitmapCacheOption.OnLoad;
                        // Freezing makes the bitmap read-only, so it can be shared and cannot be
                        // changed after it is assigned.
                        _img.Freeze();
                        imgFront.Source = _img;

                        return true;
                    }
                }
                else
                {
                    imgFront.Source = null;
                }
            }
            else
            {
                rctBack.InvalidateVisual();

                if (File.Exists(imgFile))
                {
                    using (BinaryReader br = new BinaryReader(File.Open(imgFile, FileMode.Open, FileAccess.Read, FileShare.Read)))
                    {
                        FileInfo fi = new FileInfo(imgFile);
                        //创建缓冲区  
                        byte[] buffer = br.ReadBytes((int)fi.Length);
                        br.Close();

                        imgBack.Stretch = System.Windows.Media.Stretch.Uniform;
                        //以缓冲方式加载图像  
                        BitmapImage _img = new BitmapImage();
                        _img.BeginInit();
                        _img.StreamSource = new MemoryStream(buffer);
                        _img.EndInit();
                        _img.CacheOption = BitmapCacheOption.OnLoad;
                        _img.Freeze();
                        imgBack.Source = _img;

                        return true;
                    }
                }
                else
                {
                    imgBack.Source = null;
                }
            }
            return false;
        }

        /// <summary>
        /// The close is always cancelled: the dialog is only hidden, so RestoreDialog can show it
        /// again. While a scan or ADF recognition is running, each attempt only counts. On the
        /// tenth attempt the scanning flag is cleared, and the window is then hidden unless ADF
        /// recognition is still running. For example, nine clicks on the close box during a scan do
        /// nothing, and the tenth hides the window.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            if (m_bScanning || m_ADF_recognizing)
            {
                m_ForceCloseCount++;
                if (m_ForceCloseCount < 10)
                    return;
            }
            m_ForceCloseCount = 0;

            ChangeScanStatus(false);

            if (!m_bScanning && !m_ADF_recognizing)
            {
                HideDlg();
                // Removes this window as the scanner's message target while it is hidden;
                // Window_IsVisibleChanged and Window_Loaded register it again.
                WScan.SetSecondardCaller(IntPtr.Zero);
            }
        }

        /// <summary>
        /// Sets up localized text, the language lists and the stored options; m_bInitSuccess stays
        /// false until this finishes, so a hide before then does not save half-loaded settings. If
        /// the scanner reports that it needs calibration, the calibration dialog is opened straight
        /// away.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            m_bLoaded = true;

            btnShowAd.Content = GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_SCAN_AD_BUTTON);
            labelAd.Text = GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_SCAN_AD_DESCRIPTION);

            m_bInitSuccess = false;

            if (m_hWnd != IntPtr.Zero)
                WScan.SetSecondardCaller(m_hWnd);

            InitLanguageSetting();
            InitSetting();
            InitCtrlString();

            m_bInitSuccess = true;

            if (WScan.IsNeedCalibrate())
            {
                btnCalibrate_Click(this,null);
            }
        }

        /// <summary>
        /// Fills both combos with the same kernel character sets and selects the project's front
        /// and back languages. If a stored language is not in the list, the first entry is
        /// selected, so GetCharSet always has an item to read when the list is not empty.
        /// </summary>
        private void InitLanguageSetting()
        {
            this.combFront.Items.Clear();
            this.combBack.Items.Clear();

            for (int i = 0; i < WSystem.GetKernelSet(true).LangCount; ++i)
            {
                this.combFront.Items.Add(WSystem.GetKernelSet(true)[i]);
                this.combBack.Items.Add(WSystem.GetKernelSet(true)[i]);

                if (WSystem.GetCurrProject().LangFront == WSystem.GetKernelSet(true)[i].uID)
                {
                    this.combFront.SelectedIndex = i;
                }
                if (WSystem.GetCurrProject().LangBack == WSystem.GetKernelSet(true)[i].uID)
                {
                    this.combBack.SelectedIndex = i;
                }
            }

            if (this.combFront.SelectedIndex < 0 && this.combFront.Items.Count > 0)
                this.combFront.SelectedIndex = 0;

            if (this.combBack.SelectedIndex < 0 && this.combBack.Items.Count > 0)
                this.combBack.SelectedIndex = 0;
        }

        /// <summary>
        /// Re-selects the project languages in the combos as they are, without rebuilding the item
        /// lists; a language not found leaves the current selection unchanged.
        /// </summary>
        private void ReloadLanguageSetting()
        {
            foreach (WSCharSet cs in combFront.Items)
            {
                if (cs.uID == WSystem.GetCurrProject().LangFront)
                {
                    combFront.SelectedItem = cs;
                }
            }
            foreach (WSCharSet cs in combBack.Items)
            {
                if (cs.uID == WSystem.GetCurrProject().LangBack)
                {
                    combBack.SelectedItem = cs;
                }
            }
        }

        /// <summary>
        /// Points the indicator at the front and sets the delete buttons from the current paths.
        /// </summary>
        private void InitCtrlString()
        {
            IndicateScanTo(true);
            UpdateDelBtnStatus();          
        }

        /// <summary>
        /// Writes the three checkbox options to the project's Scan.setting store and copies the
        /// side languages and scan mode onto the project; called each time the window is hidden
        /// after a successful load.
        /// </summary>
        private void SaveSetting()
        {
            WSystem.GetCurrProject().SetSettingValue("Scan.setting", "Scan", "IsAutoScan", IsAutoScan.ToString());
            WSystem.GetCurrProject().SetSettingValue("Scan.setting", "Scan", "DoubleSide", IsDoubleSide.ToString());
            WSystem.GetCurrProject().SetSettingValue("Scan.setting", "Scan", "IsAutoRecog", IsAutoRecog.ToString());

            WSystem.GetCurrProject().LangFront = GetCharSet(true);
            WSystem.GetCurrProject().LangBack = GetCharSet(false);
            if( IsDoubleSide )
                WSystem.GetCurrProject().ScanSide = WSBScan.ScanSide.SS_DOUBLE;
            else
                WSystem.GetCurrProject().ScanSide = WSBScan.ScanSide.SS_SINGLE;
        }

        /// <summary>
        /// Reads each stored option, and when a value is missing or not a boolean uses a default
        /// and writes it back: auto scan on, single side, auto recognition on. With auto scan on,
        /// the Scan button is off. ADF scanners other than Fireball always keep the Scan button on
        /// and hide both automatic checkboxes. Setting the radio buttons here also runs their
        /// Checked handlers.
        /// </summary>
        private void InitSetting()
        {
            bool adfScanner = IsADFScanner;
            bool fireball = IsFireBall;
            //adf
            chkAutoScan.IsEnabled = !adfScanner || fireball;
            chkAutoRecog.IsEnabled = !adfScanner || fireball;
            
            // Auto scan check box
            string str;
            WSystem.GetCurrProject().GetSettingValue("Scan.setting", "Scan", "IsAutoScan", out str);
            bool value;
            if (Boolean.TryParse(str, out value))
            {
                chkAutoScan.IsChecked = value;
                btnScan.IsEnabled = !value;
            }
            else
            {
                chkAutoScan.IsChecked = true;               
                btnScan.IsEnabled = false;
                WSystem.GetCurrProject().SetSettingValue("Scan.setting", "Scan", "IsAutoScan", true.ToString());
            }
            // ADF auto scan check box
            if (adfScanner)
            {
                btnScan.IsEnabled = true;
                chkAutoScan.Visibility = fireball ? Visibility.Visible : Visibility.Hidden;
                chkAutoRecog.Visibility = fireball ? Visibility.Visible : Visibility.Hidden;
            }
            else
            {
                chkAutoScan.Visibility = Visibility.Visible;
                chkAutoRecog.Visibility = Visibility.Visible;
            }

            // Double side option
            WSystem.GetCurrProject().GetSettingValue("Scan.setting", "Scan", "DoubleSide", out str);
            if (Boolean.TryParse(str, out value))
            {
                if (value)
                {
                    radioDouble.IsChecked = true;
                    grBack.IsEnabled = true;
                    rctBackFramInside.Visibility = Visibility.Hidden;
                }
                else
                {
                    radioSingle.IsChecked = true;
                    grBack.IsEnabled = false;
                    rctBackFramInside.Visibility = Visibility.Visible;
                }
            }
            else
            {
                radioSingle.IsChecked = true;
                grBack.IsEnabled = false;
                rctBackFramInside.Visibility = Visibility.Visible;
                WSystem.GetCurrProject().SetSettingValue("Scan.setting", "Scan", "DoubleSide", false.ToString());
            }

            // Auto Recognize option
            WSystem.GetCurrProject().GetSettingValue("Scan.setting", "Scan", "IsAutoRecog", out str);
            if (Boolean.TryParse(str, out value))
            {
                chkAutoRecog.IsChecked = value;
            }
            else
            {
                chkAutoRecog.IsChecked = true;
                WSystem.GetCurrProject().SetSettingValue("Scan.setting", "Scan", "IsAutoRecog", true.ToString());
            }

            // Setting Language.
            CheckScanner();
        }

        /// <summary>
        /// Detaches card-result events and the message hook; called each time the dialog is hidden.
        /// </summary>
        private void UninitStatus()
        {
            WSSystem.GetSystem().GetEvent().OnCardInserted -= OnCardInserted;
            if (hSource != null)
                hSource.RemoveHook(WndProc);
        }

        /// <summary>
        /// Counts a recognition result only when its ID was recorded by AddCurrCardToReg, so
        /// results from cards added elsewhere are ignored. The test depends only on the event's ID,
        /// so a matching event adds one contact entry plus the images of the first card in the
        /// list, then stops. For example, a matching card with both pictures adds 1 contact and 2
        /// images.
        /// </summary>
        private void OnCardInserted(object sender, WSBSystem.CardEventArgs e)
        {
            foreach (WSCard c in e.rCardList)
            {
                //using recogid
                if (vRecogID.Exists(new Predicate<UInt64>(u => u == e.ulRecogID)))
                {
                    m_rInsertedList.Add(e.ulRecogID);
                    if (c.IsFrontPicExist == true)
                        NumofCardImageRecog++;
                    if (c.IsBackPicExist == true)
                        NumofCardImageRecog++;
                    break;
                }
            }
            UpdateCount();

            //need to save the card number when mannul made card.
            GetSystem().GetEvent().NotifyUpdateAllCategoryNumber(this, null);
        }

        /// <summary>
        /// Sets the scan controls for the current state: everything is locked while scanning. When
        /// idle, calibration is available unless the scanner is an ADF model other than Fireball.
        /// The side choice is locked once a double-side card already has its back image.
        /// </summary>
        private void UpdateScanOpt()
        {
            if (m_bScanning)
            {
                btnScan.IsEnabled = false;
                btnCalibrate.IsEnabled = false;
                sideOptionPanel.IsEnabled = false;
                chkAutoScan.IsEnabled = false;
                chkAutoRecog.IsEnabled = false;
            }
            else
            {
                bool adfScanner = IsADFScanner;
                bool fireball = IsFireBall;

                btnCalibrate.IsEnabled = !adfScanner || fireball;
                sideOptionPanel.IsEnabled = !IsDoubleSide || !IsImageExist(false);

                if (IsAutoScan && !adfScanner|fireball)
                {
                    btnScan.IsEnabled = false;
                }
                else
                {
                    btnScan.IsEnabled = true;
                }
                //adf
                chkAutoScan.IsEnabled = !adfScanner || fireball;
                chkAutoRecog.IsEnabled = !adfScanner || fireball;

                if (adfScanner)
                {
                    chkAutoScan.Visibility = fireball ? Visibility.Visible : Visibility.Hidden;
                    chkAutoRecog.Visibility = fireball ? Visibility.Visible : Visibility.Hidden;
                }
                else
                {
                    chkAutoScan.Visibility = Visibility.Visible;
                    chkAutoRecog.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Updates the scanner header, buttons and placement tips from the connection state. A
        /// connected scanner adds its machine name to the header, and the tip text depends on the
        /// machine type. A disconnected scanner disables Scan and Calibrate and clears the tips.
        /// </summary>
        private void CheckScanner()
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.TRACE, "CheckScanner()...");
            if (WScan.IsScannerConnect())
            {
                gopScanner.Header = GetString(MLG_WSASCAN.strID.ID_SCANNER_CONTROL) + " - " + WScan.GetMachineName();
                UpdateScanOpt();
                switch (WScan.GetMachineType())
                {
                    case "A8":
                    case "A6":
                        frontTip.Text = GetString(MLG_WSASCAN.strID.ID_FRONT_UP);
                        backTip.Text = GetString(MLG_WSASCAN.strID.ID_BACK_UP);
                        break;
                    case "A8Office":
                        frontTip.Text = GetString(MLG_WSASCAN.strID.ID_FRONT_DOWN);
                        backTip.Text = GetString(MLG_WSASCAN.strID.ID_BACK_DOWN);
                        break;
                    case "ADF":
                        frontTip.Text = backTip.Text = GetString(MLG_WSASCAN.strID.ID_FRONT_UP);
                        break;
                    default:
                        frontTip.Text = string.Empty;
                        backTip.Text = string.Empty;
                        break;
                }
            }
            else
            {
                gopScanner.Header = GetString(MLG_WSASCAN.strID.ID_SCANNER_CONTROL) + " - " + GetString(MLG_WSASCAN.strID.ID_NO_CNT);
                btnScan.IsEnabled = false;
                btnCalibrate.IsEnabled = false;
                chkAutoScan.Visibility = Visibility.Visible;
                chkAutoRecog.Visibility = Visibility.Visible;
                lbADFRecognizing.Visibility = Visibility.Collapsed;
                frontTip.Text = string.Empty;
                backTip.Text = string.Empty;
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.TRACE, "CheckScanner()...done");
        }

        /// <summary>
        /// Single side disables the back panel and shows the grey overlay over it; the front always
        /// becomes the next target.
        /// </summary>
        private void RadioSingle_Checked(object sender, RoutedEventArgs e)
        {
            grBack.IsEnabled = false;
            IndicateScanTo(true);
            rctBackFramInside.Visibility = Visibility.Visible;   // single
        }

        private void RadioDouble_Checked(object sender, RoutedEventArgs e)
        {
            grBack.IsEnabled = true;
            IndicateScanTo(IsCurrFront);
            rctBackFramInside.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Does nothing until Window_Loaded has started. For the A8 machine type, turning auto scan
        /// on while idle starts a delayed scan, so a card already in the scanner is picked up.
        /// </summary>
        private void chkAutoScan_Checked(object sender, RoutedEventArgs e)
        {
            if (!m_bLoaded)
                return;

            CheckBox chk = e.Source as CheckBox;
            if (chk.IsChecked == true)
                btnScan.IsEnabled = false;
            else
                btnScan.IsEnabled = true;
            if(WScan.GetMachineType()=="A8" && !m_bScanning)
                ScanWithDelay();
        }

        private void chkAutoScan_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox chk = e.Source as CheckBox;
            if (chk.IsChecked == true)
                btnScan.IsEnabled = false;
            else
                btnScan.IsEnabled = true;
        }

        /// <summary>
        /// The single place that switches the scanning state; the delete, scan, swap and close
        /// controls all follow it, so the user cannot change images while the scanner is writing
        /// them.
        /// </summary>
        private void ChangeScanStatus(bool bScanning)
        {
            m_bScanning = bScanning;
            UpdateDelBtnStatus();
            UpdateScanOpt();
            if (m_bScanning)
            {
                btnExchange.IsEnabled = false;
                btnClose.IsEnabled = false;
            }
            else
            {
                btnExchange.IsEnabled = true;
                btnClose.IsEnabled = true;
            }
        }

        /// <summary>
        /// Scans into one preview: the white placeholder's top-left corner is found in window
        /// coordinates and multiplied by the DPI factors to get device pixels, and its size is
        /// added to get the far corner. For example, at 144 DPI (factor 1.5) a 240-wide placeholder
        /// at x=16 gives x from 24 to 384. Fireball models, and ADF scanners in double-side mode,
        /// use the duplex call.
        /// </summary>
        private void ScanSide(bool bFront)
        {
            ChangeScanStatus(true);
            if (bFront)
            {
                PresentationSource presentationSource = PresentationSource.FromVisual(this);
                Point p = rctFront.TransformToVisual(this).Transform(new Point(0, 0));
                p.X = p.X * presentationSource.CompositionTarget.TransformToDevice.M11;
                p.Y = p.Y * presentationSource.CompositionTarget.TransformToDevice.M22;
                Point p2 = imgFront.TransformToVisual(this).Transform(new Point(rctFront.ActualWidth, rctFront.ActualHeight));
                p2.X = rctFront.ActualWidth * presentationSource.CompositionTarget.TransformToDevice.M11 + p.X;
                p2.Y = rctFront.ActualHeight * presentationSource.CompositionTarget.TransformToDevice.M22 + p.Y;

                if (IsFireBall)
                    WScan.ScanCardDuplexOnWnd((int)m_hWnd, (int)p.X, (int)p.Y, (int)p2.X, (int)p2.Y);
                else if (IsADFScanner && IsDoubleSide)
                    WScan.ScanCardDuplexOnWnd((int)m_hWnd, (int)p.X, (int)p.Y, (int)p2.X, (int)p2.Y);
                else
                    WScan.ScanCardOnWnd((int)m_hWnd, (int)p.X, (int)p.Y, (int)p2.X, (int)p2.Y);
            }
            else
            {
                PresentationSource presentationSource = PresentationSource.FromVisual(this);

                Point p = rctBack.TransformToVisual(this).Transform(new Point(0, 0));
                p.X = p.X * presentationSource.CompositionTarget.TransformToDevice.M11;
                p.Y = p.Y * presentationSource.CompositionTarget.TransformToDevice.M22;
                Point p2 = imgBack.TransformToVisual(this).Transform(new Point(rctBack.ActualWidth, rctBack.ActualHeight));
                p2.X = rctBack.ActualWidth * presentationSource.CompositionTarget.TransformToDevice.M11 + p.X;
                p2.Y = rctBack.ActualHeight * presentationSource.CompositionTarget.TransformToDevice.M22 + p.Y;
                WScan.ScanCardOnWnd((int)m_hWnd, (int)p.X, (int)p.Y, (int)p2.X, (int)p2.Y);
            }
        }

        /// <summary>
        /// Sends the current card to background recognition. Without bForce it does nothing unless
        /// every required side is present. The paths are copied into the request before DeleteImage
        /// clears them, so the order of these steps matters. The returned ID is recorded so
        /// OnCardInserted can match the result.
        /// </summary>
        private void AddCurrCardToReg(bool bForce = false)
        {
            if (IsNeedToRecog || bForce)
            {
                GetSystem().GetGlobalObj().GetActiveCtrol().PlusCount();
                XRecogParam param = new XRecogParam();
                param.FrontFile = m_strFrontFile;
                // In single-side mode no back file is sent, even if one is still stored.
                param.BackFile = IsDoubleSide ? m_strBackFile : string.Empty;
                param.FrontCharset = GetCharSet(true);
                param.BackCharset = GetCharSet(false);
                param.CateID = WSystem.GetGlobalObj().CardCollection.GetCurrentAddCategoryID();
                param.LabelID = WSystem.GetGlobalObj().CardCollection.GetCurrentLabel();
                param.Success = false;
                param.AddCardSource = WSBSystem.MatomoAnalytics.PADD_CARD_SOURCE.Scan;
                param.SourceName = WScan.GetMachineName();
                DeleteImage(true);
                if (IsDoubleSide)
                {
                    DeleteImage(false);
                }
                param.RecogID = WSystem.AutoRecogCardtoDB(param, false);  // all run in background thread
                vRecogID.Add(param.RecogID);

                IndicateScanTo(IsCurrFront);
                UpdateDelBtnStatus();
            }
        }

        private WSBSystem.WSSystem GetSystem(){ return WSBSystem.WSSystem.GetSystem();}

        private bool IsScanExist()
        {
            if (GetSystem() != null && GetSystem().GetScan() != null)
                return true;

            return false;
        }

        /// <summary>
        /// Starts a one-shot 1200 ms timer with the auto-scan checkbox locked; dispatcherTimer_Tick
        /// stops it, scans if still idle and unlocks the checkbox.
        /// </summary>
        private void ScanWithDelay()
        {
            chkAutoScan.IsEnabled = false;
            dispatcherScanTimer = new DispatcherTimer();
            dispatcherScanTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherScanTimer.Interval = TimeSpan.FromMilliseconds(1200);
            dispatcherScanTimer.Start();
        }

        /// <summary>
        /// First sends any complete card still on screen, which also clears both previews, then
        /// picks the side to scan. Single side scans the front. An ADF scanner in double-side mode
        /// scans both through the front call. Otherwise the front is scanned if it is empty, and
        /// the back if the front is already filled.
        /// </summary>
        private void Scan()
        {
            if (IsNeedToRecog)
                AddCurrCardToReg();

            if (!IsDoubleSide)
            {
                rctFront.Visibility = Visibility.Visible;
                ScanSide(true);
            }
            else
            {
                if (IsADFScanner)
                {
                    rctBack.Visibility = rctFront.Visibility = Visibility.Visible;
                    ScanSide(true);
                }
                else
                {
                    if (!IsImageExist(true))
                    {
                        rctFront.Visibility = Visibility.Visible;
                        ScanSide(true);
                    }
                    else
                    {
                        rctBack.Visibility = Visibility.Visible;
                        ScanSide(false);
                    }
                }
            }

        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            dispatcherScanTimer.Stop();
            if (!m_bScanning)
            {
                testA8Delay = true;
                Scan();
            }

            chkAutoScan.IsEnabled = true;
        }

        /// <summary>
        /// Disabled at once so a second click cannot start another scan before the scanner answers.
        /// </summary>
        private void btnScan_Click(object sender, RoutedEventArgs e)
        {
            btnScan.IsEnabled = false;
            Scan();
        }

        private bool IsDoubleSide
        {
            get{ return radioDouble.IsChecked == true;}
        }

        private bool IsAutoScan
        {
            get{ return (bool)chkAutoScan.IsChecked;}
        }

        private bool IsAutoRecog
        {
            get { return (bool)chkAutoRecog.IsChecked; }
        }

        /// <summary>
        /// A side counts as present when its path is set; the displayed image is not checked.
        /// </summary>
        private bool IsImageExist(bool bFront)
        {
            if (bFront)
            {
                return !string.IsNullOrEmpty(m_strFrontFile);
            }
            else
            {
                return !string.IsNullOrEmpty(m_strBackFile);
            }
        }

        /// <summary>
        /// The side the next flatbed scan fills: the back only in double-side mode with the front
        /// present and the back empty. In every other case, including a full pair, the front is
        /// returned.
        /// </summary>
        private bool IsCurrFront
        {
            get 
            {
                if (IsDoubleSide)
                {
                    if (IsImageExist(true))
                    {
                        if (IsImageExist(false))
                            return true;         // not able to add image
                        else
                            return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// True when the card is complete: the front alone in single-side mode, both sides in
        /// double-side mode.
        /// </summary>
        private bool IsNeedToRecog
        {
            get
            {
                if (IsDoubleSide)
                {
                    return IsImageExist(true) && IsImageExist(false);    
                }
                else
                {
                    return IsImageExist(true);
                }
            }
        }

        /// <summary>
        /// Reads the language ID of the selected item, so the combo must have a selection.
        /// </summary>
        private MiriVio.WRECOG_CharSet GetCharSet(bool bFront)
        {
            if (bFront)
                return ((WSCharSet)combFront.SelectedItem).uID;
            else
                return ((WSCharSet)combBack.SelectedItem).uID;
        }

        /// <summary>
        /// Highlights the target side's frame and shows the white placeholder behind a loaded
        /// image. In ADF double-side mode both frames stay highlighted and the back placeholder is
        /// shown only while the front is empty.
        /// </summary>
        private void IndicateScanTo(bool bFront)
        {
            if (IsDoubleSide)
            {
                if (IsADFScanner)
                {
                    rctFrontFrame.Stroke = blueBrush;
                    rctBackFrame.Stroke = blueBrush;
                    rctFront.Visibility = IsImageExist(true) ? Visibility.Visible : Visibility.Hidden;
                    rctBack.Visibility = IsImageExist(true) ? Visibility.Hidden : Visibility.Visible;
                }
                else
                {
                    if (bFront)
                    {
                        rctFrontFrame.Stroke = blueBrush;
                        rctBackFrame.Stroke = lightBlueBrush;
                        rctFront.Visibility = IsImageExist(true) ? Visibility.Visible : Visibility.Hidden;
                        rctBack.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        rctFrontFrame.Stroke = lightBlueBrush;
                        rctBackFrame.Stroke = blueBrush;
                        rctBack.Visibility = IsImageExist(false) ? Visibility.Visible : Visibility.Hidden;
                        rctFront.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                rctFrontFrame.Stroke = blueBrush;
                rctBackFrame.Stroke = lightBlueBrush;
                rctFront.Visibility = IsImageExist(true) ? Visibility.Visible : Visibility.Hidden;
                rctBack.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The delete buttons are available only when idle and only for a side with a stored path.
        /// </summary>
        private void UpdateDelBtnStatus()
        {
            if (m_bScanning)
            {
                btnBackBin.IsEnabled = false;
                btnFrontBin.IsEnabled = false;
            }
            else
            {
                btnBackBin.IsEnabled = IsImageExist(false);
                btnFrontBin.IsEnabled = IsImageExist(true);
            }
        }

        private void UpdateCount()
        {
            lbRecogContactCount.Content = this.NumofRecog.ToString();
            lbRecogImageCount.Content = NumofCardImageRecog.ToString();
        }

        /// <summary>
        /// Clears the path at once, so every completeness test sees the side as empty, while the
        /// picture fades out over 500 ms. HoldEnd keeps it invisible until the completion handler
        /// removes the animation and clears the source.
        /// </summary>
        private void DeleteImage(bool bFront)
        {
            if (bFront)
            {
                m_strFrontFile = null;

                DoubleAnimation da = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(500));
                da.Completed += new EventHandler(ImageFrontDisappear);
                da.FillBehavior = FillBehavior.HoldEnd;

                imgFront.BeginAnimation(UIElement.OpacityProperty, da);
            }
            else
            {
                m_strBackFile = null;

                DoubleAnimation da = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(500));
                da.Completed += new EventHandler(ImageBackDisappear);
                da.FillBehavior = FillBehavior.HoldEnd;

                imgBack.BeginAnimation(UIElement.OpacityProperty, da);
            }
        }

        /// <summary>
        /// Clears both paths and fades both pictures using one shared animation object.
        /// </summary>
        private void DeleteAllImages()
        {
            m_strFrontFile = null;
            m_strBackFile = null;
            DoubleAnimation da = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(500));
            da.Completed += new EventHandler(ImageFrontDisappear);
            da.FillBehavior = FillBehavior.HoldEnd;

            imgFront.BeginAnimation(UIElement.OpacityProperty, da);

            da.Completed += new EventHandler(ImageBackDisappear);
            da.FillBehavior = FillBehavior.HoldEnd;

            imgBack.BeginAnimation(UIElement.OpacityProperty, da);
        }

        /// <summary>
        /// Removing the animation brings the image back to full opacity, and clearing the source
        /// means it shows nothing until the next load.
        /// </summary>
        private void ImageFrontDisappear(object sender, EventArgs e)
        {
            DoubleAnimation da = sender as DoubleAnimation;
            imgFront.BeginAnimation(UIElement.OpacityProperty, null);
            imgFront.Source = null;
        }

        private void ImageBackDisappear(object sender, EventArgs e)
        {
            imgBack.BeginAnimation(UIElement.OpacityProperty, null);

            DoubleAnimation da = sender as DoubleAnimation;
            imgBack.Source = null;
        }

        //delete button
        private void btnFrontBin_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult msgRst = MessageBox.Show(GetString(MLG_WSASCAN.strID.ID_SURE_TO_DEL_SCANIMAGE)
                                    , GetString(MLG_WSASCAN.strID.ID_PLS_VERTIFY), MessageBoxButton.YesNo);

            if (msgRst == MessageBoxResult.Yes)
            {
                DeleteImage(true);
                IndicateScanTo(IsCurrFront);
                UpdateDelBtnStatus();
            }
        }

        //delete button
        private void btnBackBin_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult msgRst = MessageBox.Show(GetString(MLG_WSASCAN.strID.ID_SURE_TO_DEL_SCANIMAGE)
                                    , GetString(MLG_WSASCAN.strID.ID_PLS_VERTIFY), MessageBoxButton.YesNo);

            if (msgRst == MessageBoxResult.Yes)
            {
                DeleteImage(false);
                IndicateScanTo(IsCurrFront);
                UpdateDelBtnStatus();
                // Once the back image is gone, the single/double choice is unlocked again.
                sideOptionPanel.IsEnabled = true;
            }
        }

        /// <summary>
        /// Swaps the two previews with a slide: copies of both pictures move 200 units toward the
        /// other column over 300 ms while the real images are hidden. The sources and paths are
        /// swapped when the front animation completes.
        /// </summary>
        private void btnExchange_Click(object sender, RoutedEventArgs e)
        {
            if (m_imgFtB == null)
            {
                m_imgFtB = new Image();
                grFront.Children.Add(m_imgFtB);            
            }
            m_imgFtB.Margin = imgFront.Margin;
            m_imgFtB.Source = imgFront.Source;
            imgFront.Visibility = Visibility.Hidden;
            MoveFront(m_imgFtB, 200);



            if (m_imgBtF == null)
            {
                m_imgBtF = new Image();
                grBack.Children.Add(m_imgBtF);
            }
            m_imgBtF.Margin = imgBack.Margin;
            m_imgBtF.Source = imgBack.Source;
            imgBack.Visibility = Visibility.Hidden;
            MoveBack(m_imgBtF, -200);
        }


        private void MoveFront(Image target, double newX)
        {
            Vector v = VisualTreeHelper.GetOffset(target);
            double topL = v.Y;
            double leftL = v.X;

            TranslateTransform trans = new TranslateTransform();
            target.RenderTransform = trans;
            DoubleAnimation anim1 = new DoubleAnimation(0, newX, TimeSpan.FromMilliseconds(300));
            anim1.FillBehavior = FillBehavior.HoldEnd;
            anim1.Completed += new EventHandler(ImgMoveFrontEnd);
            trans.BeginAnimation(TranslateTransform.XProperty, anim1);
        }

        /// <summary>
        /// Completion of the front slide does the actual swap of image sources and stored paths, so
        /// the front and back files trade roles before recognition and the indicator is refreshed.
        /// </summary>
        private void ImgMoveFrontEnd(object sender, EventArgs e)
        {
            DoubleAnimation da = sender as DoubleAnimation;

            ImageSource isTmp = imgFront.Source;
            imgFront.Source = imgBack.Source;
            imgBack.Source = isTmp;

            imgFront.Visibility = Visibility.Visible;
            m_imgFtB.Source = null;
            m_imgFtB.Margin = imgFront.Margin;

            string strTemp = m_strBackFile;
            m_strBackFile = m_strFrontFile;
            m_strFrontFile = strTemp;

            IndicateScanTo(IsCurrFront);
            UpdateDelBtnStatus();

            UpdateScanOpt();
        }

        private void MoveBack(Image target, double newX)
        {
            Vector v = VisualTreeHelper.GetOffset(target);
            double topL = v.Y;
            double leftL = v.X;
            TranslateTransform trans = new TranslateTransform();
            target.RenderTransform = trans;
            DoubleAnimation anim1 = new DoubleAnimation(0, newX, TimeSpan.FromMilliseconds(300));
            anim1.FillBehavior = FillBehavior.HoldEnd;
            anim1.Completed += new EventHandler(ImgMoveBackEnd);
            trans.BeginAnimation(TranslateTransform.XProperty, anim1);
        }

        /// <summary>
        /// Completion of the back slide only shows the real back image again and empties its
        /// overlay; the swap itself happens in ImgMoveFrontEnd.
        /// </summary>
        private void ImgMoveBackEnd(object sender, EventArgs e)
        {
            DoubleAnimation da = sender as DoubleAnimation;

            imgBack.Visibility = Visibility.Visible;
            m_imgBtF.Source = null;
            m_imgBtF.Margin = imgBack.Margin;

            UpdateScanOpt();
        }

        /// <summary>
        /// Detaches events when the window is really closed, doing the same unhooking as
        /// UninitStatus.
        /// </summary>
        private void CloseDlg()
        {
            WSBSystem.WSSystem.GetSystem().GetEvent().OnCardInserted -= OnCardInserted;
            if (hSource != null)
                hSource.RemoveHook(WndProc);
        }

        /// <summary>
        /// Sends any card still on screen before hiding; when a card was sent, hiding waits 500 ms
        /// on a timer, otherwise the dialog is hidden and unhooked at once.
        /// </summary>
        private void HideDlg()
        {
            bool bNeedClose = false;
            if (IsNeedToRecog)
            {
                AddCurrCardToReg();
                bNeedClose = true;
            }
            else
            {
                if (IsDoubleSide && IsImageExist(true) || IsImageExist(false))
                {
                    AddCurrCardToReg(true);
                    bNeedClose = true;
                }
            }
            if (bNeedClose)
            {
                DispatcherTimer dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += new EventHandler(TimerToClseWnd);
                dispatcherTimer.Interval = TimeSpan.FromMilliseconds(500);
                dispatcherTimer.Start();
            }
            else
            {
                this.Visibility = Visibility.Hidden;
                UninitStatus();
            }
        }

        /// <summary>
        /// One-shot: the timer is stopped after its first tick, once the dialog has been hidden.
        /// </summary>
        private void TimerToClseWnd(object sender, EventArgs e)
        {
            DispatcherTimer dispatcherTimer = sender as DispatcherTimer;
            this.Visibility = Visibility.Hidden;
            UninitStatus();
            dispatcherTimer.Stop();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            HideDlg();
            WScan.SetSecondardCaller(IntPtr.Zero);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            CloseDlg();
        }

        /// <summary>
        /// Hiding saves the settings only after a completed load. Showing again re-selects the
        /// project languages, re-checks the scanner and makes this window the scanner's message
        /// target again.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if( (bool)e.OldValue == true && (bool)e.NewValue == false )
            {
                if( m_bInitSuccess == true )
                    SaveSetting();
            }

            if ((bool)e.OldValue == false && (bool)e.NewValue == true)
            {
                if (hSource != null)
                {
                    hSource.RemoveHook(WndProc);
                    hSource.AddHook(WndProc);
                }
                ReloadLanguageSetting();
                CheckScanner();

                if (m_hWnd != IntPtr.Zero)
                    WScan.SetSecondardCaller(m_hWnd);
            }
        }

        /// <summary>
        /// Calibration opens freely for statuses other than machine off, paper on and machine on.
        /// For those three it opens only when the Scan button is enabled and auto scan is off.
        /// </summary>
        private void btnCalibrate_Click(object sender, RoutedEventArgs e)
        {
            if (m_ss != WSBScan.WSScan.SCAN_STATUS.SCAN_STATUS_MACHINE_OFF &&
                m_ss != WSBScan.WSScan.SCAN_STATUS.SCAN_STATUS_PAPER_ON &&
                m_ss != WSBScan.WSScan.SCAN_STATUS.SCAN_STATUS_MACHINE_ON)
            {
                ShowCalibrate();
            }
            else
            {
                if (btnScan.IsEnabled && IsAutoScan == false)
                    ShowCalibrate();
            }
        }

        /// <summary>
        /// Runs the calibration dialog modally; CalibrateWizard is set only for that time.
        /// Afterwards this window is made the scanner's target again, since calibration takes over
        /// the scanner messages.
        /// </summary>
        private void ShowCalibrate()
        {
            CalibrateWizard = new WSCalibrateWZD();
            CalibrateWizard.Owner = this;
            CalibrateWizard.ShowDialog();
            CalibrateWizard = null;

            WScan.SetSecondardCaller(m_hWnd);
        }

        /// <summary>
        /// Turning auto recognition on while a complete card is on screen asks whether to send it
        /// now.
        /// </summary>
        private void chkAutoRecog_Checked(object sender, RoutedEventArgs e)
        {
            if (IsNeedToRecog)
            {
                if (WSSystem.GetSystem().ShowMessageBox(GetString(MLG_WSASCAN.strID.ID_SURETO_RECOG_ONE), MessageBoxButton.YesNo, this, MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    AddCurrCardToReg(true);
                    UpdateScanOpt();
                }
            }
        }

        private void chkAutoRecog_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        #region Add for setting combobox tooltip
        /// <summary>
        /// The tooltip shows the selected character set's text, so a long name cut off in the
        /// narrow combo can still be read.
        /// </summary>
        private void combBack_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            combBack.ToolTip = combBack.SelectedValue;
        }

        private void combFront_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            combFront.ToolTip = combFront.SelectedValue;
        }
        #endregion

        /// <summary>
        /// Opens the promotion page in a modal web window and records the view, or shows a
        /// localized message when there is no internet connection.
        /// </summary>
        private void BtnShowAd_OnClick(object sender, RoutedEventArgs e)
        {
            if (WSSystem.IsConnectedToInternet())
            {
                var adWindow = new WSBSystem.WebAdWindow("http://ads.example/#/registerHome?bid=2&source=WC");
                adWindow.Owner = this;
                adWindow.ShowDialog();
                GetSystem().GetMatomoAnalytics().TrackViewAd("Scan wizard");
            }
            else
            {
                GetSystem().ShowMessageBox(GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_CHECK_INTERNET), MessageBoxButton.OK, this, MessageBoxImage.Information);
            }
        }
    }
}
