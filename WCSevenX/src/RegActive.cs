/*
 * Declares the registration data record and the RegActive bridge to the native PPWC8WRHelp.dll.
 * That bridge has P/Invoke entry points for checking local registration files, reading hardware
 * info, offline and online registration and device lookup, plus the integer codes they return.
 * Strings are marshaled as UTF-16, and text outputs go into StringBuilder buffers supplied by the
 * caller. GetErrorMsgByCode turns failure codes into localized text from the MAINDLG.MLG string
 * table through WSSystem.
 */
using System.Text;
using System.Windows.Forms;
using WSBSystem;
using System.Runtime.InteropServices;

namespace WCSevenX
{
    /// <summary>
    /// Form values shared between the input dialog and its caller; strEmail2 holds the confirmation
    /// entry, which must equal strEmail.
    /// </summary>
    public class RegData
    {
        public string strActiveCode;
        public string strComputerName;
        public string strEmail;
        public string strEmail2;
    }

    class RegActive
    {
        /// <summary>
        /// Selectors for the iType argument of GetHardwareInfo.
        /// </summary>
        public const int PPREG_HARDWARE_INFO_PRIMARY_MAC        = 1;
        public const int PPREG_HARDWARE_INFO_SYSID              = 2;
        public const int PPREG_HARDWARE_INFO_DEVNAME            = 3;
        public const int PPREG_HARDWARE_INFO_ALL_MAC            = 4;

        /// <summary>
        /// Exposes only the device-name selector, under a computer-name alias.
        /// </summary>
        public enum HARDWARE_TYPE
        {
            TYPE_COMPUTER_NAME = PPREG_HARDWARE_INFO_DEVNAME,
        }

        /// <summary>
        /// All success codes share the value 1; failure codes are negative.
        /// </summary>
        public const int PPREG_CODE_REGISTER_OK = 1;
        public const int PPREG_CODE_QUERY_OK = 1;
        public const int PPREG_CODE_CREATELINCENSE_OK = 1;

        public const int PPREG_CODE_UNKNOW_ERR = -1;
        public const int PPREG_CODE_PARAM_ERR  = -2;
        public const int PPREG_CODE_SNID_ERR   = -3;
        public const int PPREG_CODE_QUOTA_ERR  = -4;
        public const int PPREG_REGISTER_SN_ERR = -21;
        public const int PPREG_CODE_REGISTER_SVR_ERR = -24;//server error
        public const int PPREG_QUERY_DEVID_NOFOUND = -25;

        public const int PPREG_CODE_SAVEFILE_ERR    = -11;
        public const int PPREG_CODE_INVALIDFILE_ERR = -12;
        public const int PPREG_CODE_HWID1_ERR       = -8;
        public const int PPREG_CODE_HWID2_ERR       = -9;

        /// <summary>
        /// check local register file existed
        /// </summary>
        [DllImport("PPWC8WRHelp.dll", EntryPoint = "PPDCLRFO", CharSet = CharSet.Unicode)]
        public extern static int DoCheckLocalRegisterFileOK(string inFile);

        /// <summary>
        /// DoCheckIsUnRegister
        /// </summary>
        [DllImport("PPWC8WRHelp.dll", EntryPoint = "PPDCIUR", CharSet = CharSet.Unicode)]
        public extern static int DoCheckIsUnRegister(string inFile);

        /// <summary>
        /// iBuffLen tells the native side the capacity of outString, so the builder should be
        /// created with at least that capacity.
        /// </summary>
        [DllImport("PPWC8WRHelp.dll", EntryPoint = "PPGLRFS", CharSet = CharSet.Unicode)]
        public extern static int GetLocalRegisterFileString(string inFileName, System.Text.StringBuilder outString, int iBuffLen);

        /// <summary>
        /// Unlike GetLocalRegisterFileString, no buffer length is passed; the caller sizes the
        /// StringBuilder before the call.
        /// </summary>
        [DllImport("PPWC8WRHelp.dll", EntryPoint = "PPGHI", CharSet = CharSet.Unicode)]
        public extern static int GetHardwareInfo(int iType, System.Text.StringBuilder outFile);

        [DllImport("PPWC8WRHelp.dll", EntryPoint = "PPDORDR", CharSet = CharSet.Unicode)]
        public extern static int DoOfflineRegister_DoRegister(string inFile, string outFile);

        /// <summary>
        /// RegInputWnd treats PPREG_CODE_CREATELINCENSE_OK as success and maps any other result
        /// through GetErrorMsgByCode.
        /// </summary>
        [DllImport("PPWC8WRHelp.dll", EntryPoint = "PPDORGL", CharSet = CharSet.Unicode)]
        public extern static int DoOfflineRegister_Generate_LicenseFile(string activeCode, string email, string devName, string outFileName);

        [DllImport("PPWC8WRHelp.dll", EntryPoint = "PPDOR", CharSet = CharSet.Unicode)]
        public extern static int DoOnlineRegister(string activeCode, string email,string devName, string outFileName);

        /// <summary>
        /// Both strings are passed as wide-character pointers; the device name is written into
        /// retDeviceName.
        /// </summary>
        [DllImport("PPWC8WRHelp.dll", EntryPoint = "PPDOQD", CharSet = CharSet.Unicode)]
        public extern static int DoOnlineQueryDevice ([MarshalAs(UnmanagedType.LPWStr)]string activeCode, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder retDeviceName);

        private const string strCurrentProductDLL = "PPWC8WRHelp.dll";

        /// <summary>
        /// Maps a negative result to localized text. Success codes and any value not listed, such
        /// as PPREG_QUERY_DEVID_NOFOUND, give an empty string.
        /// </summary>
        public static string GetErrorMsgByCode(int nRtn)
        {
            string strMsg = "";

            switch (nRtn)
            {
                case PPREG_CODE_UNKNOW_ERR    : strMsg = GetString(MLG_MAINDLG.strID.ID_PPREG_CODE_REGISTER_SVR_ERR);break;
                case PPREG_CODE_PARAM_ERR     : strMsg = GetString(MLG_MAINDLG.strID.ID_PPREG_CODE_PARAM_ERR); break;
                case PPREG_CODE_SNID_ERR      : strMsg = GetString(MLG_MAINDLG.strID.ID_PPREG_CODE_SNID_ERR);break;
                case PPREG_CODE_QUOTA_ERR     : strMsg = GetString(MLG_MAINDLG.strID.ID_PPREG_CODE_QUOTA_ERR);break;

                case PPREG_REGISTER_SN_ERR: strMsg = GetString(MLG_MAINDLG.strID.ID_PPREG_REGISTER_SN_ERR);break;
                case PPREG_CODE_REGISTER_SVR_ERR: strMsg = GetString(MLG_MAINDLG.strID.ID_PPREG_CODE_REGISTER_SVR_ERR); break;

                case PPREG_CODE_SAVEFILE_ERR  : strMsg = GetString(MLG_MAINDLG.strID.ID_PPREG_CODE_SAVEFILE_ERR); break;
                case PPREG_CODE_INVALIDFILE_ERR: strMsg = GetString(MLG_MAINDLG.strID.ID_PPREG_CODE_INVALIDFILE_ERR); break;
                case PPREG_CODE_HWID1_ERR: strMsg = GetString(MLG_MAINDLG.strID.ID_PPREG_CODE_HWID1_ERR); break;
                case PPREG_CODE_HWID2_ERR: strMsg = GetString(MLG_MAINDLG.strID.ID_PPREG_CODE_HWID2_ERR); break;
            }

            return strMsg;
        }

        /// <summary>
        /// Looks the id up in the MAINDLG.MLG table; returns an empty string when WSSystem isn't
        /// available.
        /// </summary>
        public static string GetString(MLG_MAINDLG.strID sID)
        {
            if (WSSystem.GetSystem() != null)
            {
                return WSSystem.GetSystem().GetUIString("MAINDLG.MLG", (int)sID);
            }
            return "";
        }
    }
}
