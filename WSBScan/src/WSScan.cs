using IScanClient;
using NamedPipeWrapper;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace WSBScan
{
    public class WSScan
    {
        #region 
        public enum WScanError
        {
            WSE_SUCCESS = 0,
            WSE_INIT_INTERNAL_FAIL,
            WSE_INIT_PRODUCT_NOT_SUPPORT,
            WSE_INITFAIL,
        };

        /// <summary>
        /// 掃描時device的狀態資訊
        /// </summary>
        public enum SCAN_STATUS
        {
            SCAN_STATUS_PAPER_ON = 1,

            SCAN_STATUS_PAPER_OFF,

            SCAN_STATUS_MACHINE_ON,

            SCAN_STATUS_MACHINE_OFF,

            SCAN_STATUS_BUTTON_ON,

            SCAN_STATUS_COLOR_BUTTON_ON,

            SCAN_STATUS_CONNECTED_ON,

            SCAN_STATUS_CONNECTED_OFF,

            SCAN_STATUS_WIZARD_BUTTON_ON,

            SCAN_STATUS_SCANNER_DETECT_FINISH,

            SCAN_STATUS_SKIP_BACK_BY_USER,      // Treat as scan a right side card
            SCAN_STATUS_ADF_PAPER_ON,
            SCAN_STATUS_REFLASH,
            SCAN_STATUS_DOOR_OPEN,
            SCAN_STATUS_DISK_FULL,
            SCAN_STATUS_ISCAN_PARENT,
            SCAN_STATUS_ISCANN_CHILD,
            SCAN_STATUS_READY,
            SCAN_STATUS_ACTIVE,
            SCAN_STATUS_CARD_ON,
            SCAN_STATUS_BUSY,
            SCAN_STATUS_ALARM,
            SCAN_STATUS_DUPLEX_BACKSIDE_DETECT,
            SCAN_STATUS_ABORT,
            SCAN_STATUS_SETUP,
        };

        /// <summary>
        /// 訊息類別
        /// </summary>
        public enum SCAN_MSG
        {
            // message type
            SCAN_MSG_TYPE_STATUS = 1,

            /// <summary>
            /// 開始掃描前的確認
            /// </summary>
            SCAN_MSG_TYPE_PRECHECK_RTN_VALUE,

            /// <summary>
            /// 掃描的回傳值
            /// </summary>
            SCAN_MSG_TYPE_SCAN_RTN_VALUE,

            /// <summary>
            /// 校正完成後的回傳值
            /// </summary>
            SCAN_MSG_TYPE_CALIBRATE_RTN,

            /// <summary>
            /// 掃描的process
            /// </summary>
            SCAN_MSG_TYPE_SCAN_PROGRESS,

            /// <summary>
            /// 機器錯誤訊息
            /// </summary>
            SCAN_MSG_TYPE_MACHINE_ERROR,

            SCAN_MSG_TYPE_AUTO_DETECT,
        };

        /// <summary>
        /// 連線时的返回值
        /// </summary>
        public enum CONNECT_RTN_VALUE
        {
            SCAN_CNT_SUCESS = 0,
            SCAN_CNT_INTERNAL_FAIL = 1,
            SCAN_CNT_PRODUCT_NOT_SUPPORT = 2,
        };

        /// <summary>
        /// 开始扫描值的返回值
        /// </summary>
        public enum XPRE_SCAN_RTN_VALUE
        {
            SCAN_PRE_INTERNAL_FAIL = 1,
            SCAN_PRE_DEVICE_NOT_FOUND,
            SCAN_PRE_CALIBRATE_NEEDED,
            SCAN_PRE_PAPER_JAM,
            SCAN_PRE_PAPER_NOT_EXIST,
            SCAN_PRE_PARAM_NOT_VALIDATE,
            SCAN_PRE_MEMORY_ALLOC_FAIL,
            SCAN_PRE_SCANNER_BUSY,
            SCAN_PRE_SCAN_INFO_ERROR
        };

        /// <summary>
        /// 教正值的返回
        /// </summary>
        public enum XCALIBRATE_RTN_VALUE
        {
            CALIBRATE_RTN_SUCESS = 0,
            CALIBRATE_RTN_INTERNAL_FAIL = 1,
            CALIBRATE_RTN_FAIL,
            CALIBRATE_RTN_WHITE_PAPER,
            CALIBRATE_RTN_NO_RIGHT_TO_SAVE,
            CALIBRATE_RTN_BUSY,
            CALIBRATE_RTN_DEVICE_NOT_FOUND,
            CALIBRATE_RTN_NO_PAPER,
            CALIBRATE_RTN_PAPERJAM,
            CALIBRATE_RTN_PAPER_GONE,
            CALIBRATE_RTN_OPEN_FAIL
        };

        /// <summary>
        /// 掃描後返回值
        /// </summary>
        public enum XSCAN_RTN_VALUE
        {
            SCAN_RTN_SUCESS = 0,
            SCAN_RTN_INTERNAL_FAIL = 1,
            SCAN_RTN_FINISH_IMAGE,
            SCAN_RTN_FINISH_CARD,
            SCAN_RTN_PAPER_NOT_EXIST,
            SCAN_RTN_CANCEL_BYUSER,
            SCAN_RTN_PARAMETER_OUT_OF_RANGE,
            SCAN_RTN_DRIVER_NOT_INSTALL,
            SCAN_RTN_MEMORY_ALLOC_FAIL,
            SCAN_RTN_PAPER_JAM,
            SCAN_RTN_SCANNER_NOT_CONNECTED,
            SCAN_RTN_SCANNER_NEED_CALIBRATE,
            SCAN_RTN_FAIL_TO_SAVE_IMAGE,
            SCAN_RTN_BUSY,
            SCAN_RTN_OPEN_FAIL,
            SCAN_RTN_FINISH_DUPLEX_CARD,
            SCAN_RTN_INVLIDATE_ENG_ENABLED_LENS_ERROR,
            SCAN_RTN_DESKEW_UNSUPPORT,
            SCAN_RTN_USER_ABORT
        };
        #endregion

        #region Public
        /// <summary>
        /// 取得最后的錯誤訊息
        /// </summary>
        /// <returns></returns>
        public WScanError GetLastError()
        {
            return m_seLastError;
        }

        public void DisConntect()
        {
            iScanClient?.DisConnect();
            iScanClient?.UnInit();
            iScanClient = null;
        }

        public bool Initial(IntPtr hWnd, bool bConnectFlag, int timeOutMs = -1)
        {
            Trace.WriteLine("[WMScan]Initial()...");
            if (iScanClient == null)
            {
                iScanClient = new IScanClientLibrary(_ProductName);
            }

            Trace.WriteLine("[WMScan]iScanClient init()...");
            bool isInitResult = iScanClient?.Init(_PipeName, _ProductName, timeOutMs) ?? false;

            if (isInitResult)
            {
                Trace.WriteLine("[WMScan]iScanClient init()...done, do connect");
                var connResult = iScanClient.Connect(hWnd, bConnectFlag, timeOutMs);
                Trace.WriteLine("[WMScan]iScanClient connect result = " + connResult.ToString());
                switch (connResult)
                {
                    case NamedPipeWrapper.CONNECT_RESULT.CONNECT_SUCCESS:
                        m_seLastError = WScanError.WSE_SUCCESS;
                        Trace.WriteLine("[WMScan]Initial()...done");
                        return true;
                       
                    case NamedPipeWrapper.CONNECT_RESULT.CONNECT_PRODUCT_NOT_SUPPORT:
                        m_seLastError = WScanError.WSE_INIT_PRODUCT_NOT_SUPPORT;
                        return false;

                    case NamedPipeWrapper.CONNECT_RESULT.CONNECT_INTERNAL_FAIL:
                        m_seLastError = WScanError.WSE_INIT_INTERNAL_FAIL;
                        return false;

                    default:
                        m_seLastError = WScanError.WSE_INITFAIL;
                        return false;
                }
            }

            Trace.WriteLine("[WMScan]Initial()...fail");
            return false;
        }

        /// <summary>
        /// 確認掃描器的狀態
        /// </summary>
        /// <returns></returns>
        public bool IsScannerConnect()
        {
            Trace.WriteLine("[WMScan]IsScannerConnect()...");
            bool isMachineConnected = iScanClient?.IsMachineConnectedbyProduct() ?? false;
            return isMachineConnected;
        }

        /// <summary>
        /// 取得掃描機的名稱
        /// </summary>
        public string GetMachineName()
        {
            return iScanClient?.GetScannerProp(1) ?? String.Empty;
        }

        /// <summary>
        /// 取得掃描機的機器類型
        /// </summary>
        /// <returns></returns>
        public string GetMachineType()
        {
            return iScanClient?.GetScannerProp(3) ?? String.Empty;
        }

        /// <summary>
        /// 機器是否有放紙張
        /// </summary>
        /// <returns></returns>
        public bool IsPaperOn()
        {
            return iScanClient?.IsPaperOn() ?? false;
        }

        /// <summary>
        /// 設定Caller的窗口
        /// </summary>
        /// <param name="hWnd"></param>
        public void SetCaller(IntPtr hWnd)
        {
            Trace.WriteLine("[WMScan]SetCaller()...");
            iScanClient?.SetCaller(hWnd);
            Trace.WriteLine("[WMScan]SetCaller()...done");
        }

        /// <summary>
        /// 開啓擷取影響機制
        /// </summary>
        public void SetCapture()
        {
            Trace.WriteLine("[WMScan]SetCapture()...");
            iScanClient?.SetCapture();
            Trace.WriteLine("[WMScan]SetCapture()...done");
        }

        /// <summary>
        /// 校正掃描器
        /// </summary>
        public void CalibrateScanner()
        {
            Trace.WriteLine("[WMScan]CalibrateScanner()...");
            iScanClient?.Calibration();
            Trace.WriteLine("[WMScan]CalibrateScanner()...done");
        }


        /// <summary>
        /// 於指定UI上擷取名片影像
        /// </summary>
        public void ScanCardOnWnd(int hWnd, int x1, int y1, int x2, int y2)
        {
            Trace.WriteLine("[WMScan]ScanCardOnWnd()...");
            System.Windows.Rect rect = new System.Windows.Rect()
            {
                X = (double)x1,
                Y = (double)y1,
                Height = (double)(y2 - y1),
                Width = (double)(x2 - x1),
            };
            iScanClient?.SetScanDrawObject(new IntPtr(hWnd), rect);
            iScanClient?.ScanCard(false, false);
            Trace.WriteLine("[WMScan]ScanCardOnWnd()...done");
        }

        /// <summary>
        /// 取得已掃描的名片
        /// </summary>
        /// <returns></returns>
        public string GetScanedCard()
        {
            return iScanClient?.GetScanedCardFile() ?? String.Empty;
        }

        /// <summary>
        /// 是否有必要校正
        /// </summary>
        /// <returns></returns>
        public bool IsNeedCalibrate()
        {
            return iScanClient?.IsCalibrationNeed() ?? false;
        }

        public void SetSecondardCaller(IntPtr hWnd)
        {
            iScanClient?.SetSecondaryCaller(hWnd);
        }

        /// <summary>
        /// 掃描機的名稱與類型
        /// </summary>
        public string GetScannerInfo()
        {
            return GetMachineName() + "\n" + GetMachineType();
        }

        public bool IsADF()
        {
            return GetMachineType() == "ADF";
        }

        public bool IsFireball()
        {
            return GetMachineType() == "Fireball";
        }

        /// <summary>
        /// 於指定UI上擷取雙面名片影像
        /// </summary>
        public void ScanCardDuplexOnWnd(int hWnd, int x1, int y1, int x2, int y2)
        {
            iScanClient?.SetScanDrawObject(new IntPtr(hWnd), new System.Windows.Rect(x1, y1, x2 - x1, y2 - y1));
            iScanClient?.ScanCard(true, false);
        }

        /// <summary>
        /// 擷取指定面的名片影像
        /// </summary>
        public void ScanCard(ScanSideLogo side)
        {
            ShowLogo(side);
            iScanClient?.ScanCard(false, false);
        }

        public void ScanCardDuplex()
        {
            iScanClient?.ScanCard(true, true);
        }

        public void ScanCardSingleFireball()
        {
            iScanClient?.ScanCard(false, true);
        }

        /// <summary>
        /// 最後一次進紙掃描的名片檔案 (名稱_0, 名稱_1 …)
        /// </summary>
        public string[] GetLastADFCards()
        {
            string strFile = GetScanedCard();
            if (string.IsNullOrEmpty(strFile) || !File.Exists(strFile))
                return new string[0];
            string strStem = Path.GetFileNameWithoutExtension(strFile);
            if (strStem.EndsWith("_0"))
                strStem = strStem.Substring(0, strStem.Length - 2);
            return Directory.GetFiles(Path.GetDirectoryName(strFile), strStem + "*").OrderBy(f => f).ToArray();
        }

        public void ShowLogo(ScanSideLogo side)
        {
            iScanClient?.ShowLogo((int)side);
        }

        public void HideLogo()
        {
            iScanClient?.HideLogo();
        }
        #endregion
        #region Private

        private IScanClientLibrary iScanClient;
        // 共用的變數
        private WScanError m_seLastError = WScanError.WSE_INITFAIL;

        private const string _ProductName = "WorldCardExpressX";
        private const string _PipeName = "Tenny";
        #endregion
    }
}
