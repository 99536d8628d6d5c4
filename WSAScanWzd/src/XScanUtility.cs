using WSBScan;
using WSBSystem;

namespace WSAScanWzd
{
    /// <summary>
    /// Maps the scanner's return codes to the WSASCAN string table.
    /// </summary>
    public static class XScanUtility
    {
        /// <summary>
        /// Localized text for a failed scan; codes without their own text get the internal-failure text.
        /// </summary>
        public static string GetScanRtnErrorString(WSScan.XSCAN_RTN_VALUE xrv)
        {
            MLG_WSASCAN.strID id;
            switch (xrv)
            {
                case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_SUCESS: id = MLG_WSASCAN.strID.IDS_SUCCESS; break;
                case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_PAPER_NOT_EXIST: id = MLG_WSASCAN.strID.IDS_SCAN_PRE_PAPER_NOT_EXIST; break;
                case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_PARAMETER_OUT_OF_RANGE: id = MLG_WSASCAN.strID.IDS_SCAN_PRE_PARAM_NOT_VALIDATE; break;
                case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_DRIVER_NOT_INSTALL: id = MLG_WSASCAN.strID.ID_SCAN_ERR_LONG_DRIVER_NOT_INSTALLED; break;
                case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_MEMORY_ALLOC_FAIL: id = MLG_WSASCAN.strID.IDS_SCAN_PRE_MEMORY_ALLOC_FAIL; break;
                case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_PAPER_JAM: id = MLG_WSASCAN.strID.IDS_SCAN_PRE_PAPER_JAM; break;
                case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_SCANNER_NOT_CONNECTED: id = MLG_WSASCAN.strID.IDS_SCAN_PRE_DEVICE_NOT_FOUND; break;
                case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_SCANNER_NEED_CALIBRATE: id = MLG_WSASCAN.strID.IDS_SCAN_PRE_CALIBRATE_NEEDED; break;
                case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_FAIL_TO_SAVE_IMAGE: id = MLG_WSASCAN.strID.IDS_SCAN_SAVE_IMAGE_FAIL; break;
                case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_BUSY: id = MLG_WSASCAN.strID.IDS_SCAN_PRE_SCANNER_BUSY; break;
                case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_OPEN_FAIL: id = MLG_WSASCAN.strID.ID_SCAN_ERR_LONG_OPEN_FAIL; break;
                case WSScan.XSCAN_RTN_VALUE.SCAN_RTN_INVLIDATE_ENG_ENABLED_LENS_ERROR: id = MLG_WSASCAN.strID.ID_SCAN_ERR_LONG_SYSTEM_CORRUPTED; break;
                default: id = MLG_WSASCAN.strID.IDS_SCAN_PRE_INTERNAL_FAIL; break;
            }
            return WSSystem.GetSystem() != null ? WSSystem.GetSystem().GetUIString("WSASCAN.MLG", (int)id) : "";
        }

        /// <summary>
        /// String ID for a pre-scan check code.
        /// </summary>
        public static MLG_WSASCAN.strID GetPreCheckError(WSScan.XPRE_SCAN_RTN_VALUE psrv)
        {
            switch (psrv)
            {
                case WSScan.XPRE_SCAN_RTN_VALUE.SCAN_PRE_DEVICE_NOT_FOUND: return MLG_WSASCAN.strID.IDS_SCAN_PRE_DEVICE_NOT_FOUND;
                case WSScan.XPRE_SCAN_RTN_VALUE.SCAN_PRE_CALIBRATE_NEEDED: return MLG_WSASCAN.strID.IDS_SCAN_PRE_CALIBRATE_NEEDED;
                case WSScan.XPRE_SCAN_RTN_VALUE.SCAN_PRE_PAPER_JAM: return MLG_WSASCAN.strID.IDS_SCAN_PRE_PAPER_JAM;
                case WSScan.XPRE_SCAN_RTN_VALUE.SCAN_PRE_PAPER_NOT_EXIST: return MLG_WSASCAN.strID.IDS_SCAN_PRE_PAPER_NOT_EXIST;
                case WSScan.XPRE_SCAN_RTN_VALUE.SCAN_PRE_PARAM_NOT_VALIDATE: return MLG_WSASCAN.strID.IDS_SCAN_PRE_PARAM_NOT_VALIDATE;
                case WSScan.XPRE_SCAN_RTN_VALUE.SCAN_PRE_MEMORY_ALLOC_FAIL: return MLG_WSASCAN.strID.IDS_SCAN_PRE_MEMORY_ALLOC_FAIL;
                case WSScan.XPRE_SCAN_RTN_VALUE.SCAN_PRE_SCANNER_BUSY: return MLG_WSASCAN.strID.IDS_SCAN_PRE_SCANNER_BUSY;
                default: return MLG_WSASCAN.strID.IDS_SCAN_PRE_INTERNAL_FAIL;
            }
        }

        /// <summary>
        /// String ID for a calibration result, success included.
        /// </summary>
        public static MLG_WSASCAN.strID GetCalibrateErr(WSScan.XCALIBRATE_RTN_VALUE xcrv)
        {
            switch (xcrv)
            {
                case WSScan.XCALIBRATE_RTN_VALUE.CALIBRATE_RTN_SUCESS: return MLG_WSASCAN.strID.IDS_CALIBRATE_SUCCESS;
                case WSScan.XCALIBRATE_RTN_VALUE.CALIBRATE_RTN_WHITE_PAPER: return MLG_WSASCAN.strID.IDS_CALIBRATE_RTN_WHITE_PAPER;
                case WSScan.XCALIBRATE_RTN_VALUE.CALIBRATE_RTN_NO_RIGHT_TO_SAVE: return MLG_WSASCAN.strID.IDS_CALIBRATE_RTN_NO_RIGHT_TO_SAVE;
                case WSScan.XCALIBRATE_RTN_VALUE.CALIBRATE_RTN_BUSY: return MLG_WSASCAN.strID.IDS_SCAN_PRE_SCANNER_BUSY;
                case WSScan.XCALIBRATE_RTN_VALUE.CALIBRATE_RTN_DEVICE_NOT_FOUND: return MLG_WSASCAN.strID.IDS_SCAN_PRE_DEVICE_NOT_FOUND;
                case WSScan.XCALIBRATE_RTN_VALUE.CALIBRATE_RTN_NO_PAPER: return MLG_WSASCAN.strID.IDS_SCAN_PRE_PAPER_NOT_EXIST;
                case WSScan.XCALIBRATE_RTN_VALUE.CALIBRATE_RTN_PAPERJAM: return MLG_WSASCAN.strID.IDS_SCAN_PRE_PAPER_JAM;
                default: return MLG_WSASCAN.strID.IDS_CALIBRATE_RTN_FAIL;
            }
        }
    }
}
