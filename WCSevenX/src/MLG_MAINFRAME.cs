namespace WCSevenX {
    using System;
    using WSBSystem;

    public class MLG_MAINFRAME {

        public static strID GetIDByString(string oneStr)
        {
            try
            {
                return (strID)Enum.Parse(typeof(strID), oneStr);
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
                    string str = WSSystem.GetSystem().GetUIString("MAINFRAME.MLG", (int)e);
                    if (string.IsNullOrEmpty(str))
                        return strKey;
                    else
                        return str;
                }
                else
                    return "";
            }
        }

        public MLG_MAINFRAME()
        {
        }

        public enum strID {
            IDS_PLEASE_PLUG_SCANNER = 1,
            ID_ALREADY_UNREGISTER = 2,
            ID_AVAILABLESPACENOTENOUGH = 3,
            ID_CARD_ADD_FAIL = 4,
            ID_CARD_MDY_FAIL = 5,
            ID_CARD_NOT_SPERABLE = 6,
            ID_CARD_SEP_FAIL = 7,
            ID_CREATE_FAIL = 8,
            ID_DBTYPE_MLSC = 9,
            ID_DBTYPE_SLMC = 10,
            ID_DELETE_SOFT = 11,
            ID_DELETE_SOFT_MSG = 12,
            ID_GOOGLE_SYNC_NOT_ACTIVE = 13,
            ID_GOOGLE_SYNC_WORKING = 14,
            ID_KERNEL_FAIL = 15,
            ID_KERNEL_SERIAL_FAIL = 16,
            ID_MORE_THAN_ONE = 17,
            ID_NO_CARDTOEXPORT = 18,
            ID_OBJECT_FAIL = 19,
            ID_OPENEXIST_CHK = 20,
            ID_OPENFAIL_MSG = 21,
            ID_READONLY = 22,
            ID_ROUTE_END = 23,
            ID_ROUTE_STARTED = 24,
            ID_SCANNER_CNT_OFFLINE = 25,
            ID_SCANNER_CNT_TO = 26,
            ID_SCANNER_NOT_CNT = 27,
            ID_SCAN_NOT_SUPPORT = 28,
            ID_SELPRJRIGHT_CHECK = 29,
            ID_SELPRJ_CHECK = 30,
            ID_SELPRJ_CRT_CHK = 31,
            ID_STATRUP_FAIL = 32,
            ID_WND_FAIL = 33,
            ID_WND_START_FAIL = 34,
            ID_WORLDCARD_PRJFILE = 35,
        }
    }
}
