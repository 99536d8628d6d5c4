namespace WSAScanWzd {
    using System;
    using System.Windows.Markup;
    using WSBSystem;

    public class MLG_WSASCAN {

        public static strID GetIDByString(string oneStr)
        {
            try
            {
                strID e = (strID)Enum.Parse(typeof(strID), oneStr);
                return e;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public string this[string strKey]
        {
            get
            {
                strID e = GetIDByString(strKey);
                if (WSSystem.GetSystem() != null)
                {
                    string str = WSSystem.GetSystem().GetUIString("WSASCAN.MLG", (int)e);
                    if (string.IsNullOrEmpty(str))
                        return strKey;
                    else
                        return str;
                }
                else
                    return "";
            }
        }

        public MLG_WSASCAN()
        {
        }

        public enum strID {
            ID_SCAN_WIZARD = 5,
            ID_FRONT = 6,
            ID_BACK = 7,
            ID_DELETE_IMAGE = 8,
            ID_EXCHANGE = 9,
            ID_CARD = 10,
            ID_RECOGINED = 11,
            ID_SCANNER_CONTROL = 12,
            ID_CONNECT = 13,
            ID_AUTO_DETECT = 14,
            ID_OFFLINE_SCAN_WIZARD = 15,
            ID_LOAD_AND_WAIT = 16,
            ID_CARD_IN_SCANNER = 17,
            ID_RECOG = 18,
            ID_NO_CARD_IN_SCANNER = 19,
            ID_CLOSE = 20,
            ID_RECOGING = 21,
            ID_CALIBRATE_SCANNER = 22,
            ID_SCAN = 23,
            ID_CALIBRATE = 24,
            ID_CALIBRATE_TIP_A6COLOR = 25,
            ID_CALIBRATE_TIP_A8OFFICE = 26,
            ID_CALIBRATE_TIP_A8ULTRA2 = 27,
            ID_CALIBRATE_TIP_A4PP = 28,
            ID_SUER_SCANNER_CNT = 29,
            ID_PLS_VERTIFY = 30,
            ID_SURETO_RECOG_ONE = 31,
            ID_SUER_TO_DELETE = 32,
            ID_NO_CNT = 33,
            ID_FINISH = 34,
            ID_SCAN_AND_RECOG = 35,
            ID_SURE_TO_SCAN = 36,
            ID_CONTACT = 37,
            ID_CARD_IMAGE = 38,
            ID_SURE_TO_DEL_SCANIMAGE = 39,
            IDS_SCAN_PRE_DEVICE_NOT_FOUND = 40,
            IDS_SCAN_PRE_CALIBRATE_NEEDED = 41,
            IDS_SCAN_PRE_PAPER_NOT_EXIST = 42,
            IDS_SCAN_PRE_PARAM_NOT_VALIDATE = 43,
            IDS_SCAN_PRE_INTERNAL_FAIL = 44,
            IDS_SCAN_PRE_MEMORY_ALLOC_FAIL = 45,
            IDS_SCAN_PRE_SCANNER_BUSY = 46,
            IDS_SCAN_PRE_PAPER_JAM = 47,
            IDS_CALIBRATE_RTN_WHITE_PAPER = 48,
            IDS_CALIBRATE_RTN_NO_RIGHT_TO_SAVE = 49,
            IDS_CALIBRATE_RTN_FAIL = 50,
            IDS_SUCCESS = 53,
            IDS_CALIBRATE_SUCCESS = 54,
            IDS_SCAN_SAVE_IMAGE_FAIL = 55,
            ID_SCAN_MODE = 56,
            ID_SINGLE_SIDE = 57,
            ID_DOUBLE_SIDE = 58,
            ID_FRONT_UP = 59,
            ID_BACK_UP = 60,
            ID_FRONT_DOWN = 61,
            ID_BACK_DOWN = 62,
            ID_SCAN_ERR_LONG_DRIVER_NOT_INSTALLED = 63,
            ID_SCAN_ERR_LONG_OPEN_FAIL = 64,
            ID_SCAN_ERR_LONG_SYSTEM_CORRUPTED = 65,
        }
    }
}
