namespace WCSevenX {
    using System;
    using WSBSystem;

    public class MLG_MAINDLG {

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
                    string str = WSSystem.GetSystem().GetUIString("MAINDLG.MLG", (int)e);
                    if (string.IsNullOrEmpty(str))
                        return strKey;
                    else
                        return str;
                }
                else
                    return "";
            }
        }

        public MLG_MAINDLG()
        {
        }

        public enum strID {
            ID_ACEMPTY = 1,
            ID_ACLENGTH_NOT = 2,
            ID_ACTIVATE_LIMIT_EXCEED = 3,
            ID_DB_CNV_ERROR = 4,
            ID_DEREGISTER_BTN = 5,
            ID_EMAILEMPTY = 6,
            ID_EMAILNOT_MATCH = 7,
            ID_EMAILTWICE = 8,
            ID_GETFILESUCCESS = 9,
            ID_INVALDMAIL = 10,
            ID_MAILINFO = 11,
            ID_MSG_CANCEL = 12,
            ID_NOTE = 13,
            ID_OFFLINE = 14,
            ID_OFFLINEFILE = 15,
            ID_PPREG_CODE_HWID1_ERR = 16,
            ID_PPREG_CODE_HWID2_ERR = 17,
            ID_PPREG_CODE_INVALIDFILE_ERR = 18,
            ID_PPREG_CODE_PARAM_ERR = 19,
            ID_PPREG_CODE_QUOTA_ERR = 20,
            ID_PPREG_CODE_REGISTER_SVR_ERR = 21,
            ID_PPREG_CODE_SAVEFILE_ERR = 22,
            ID_PPREG_CODE_SNID_ERR = 23,
            ID_PPREG_REGISTER_SN_ERR = 24,
            ID_SELECT_OFFFILE = 25,
            ID_STEP2 = 26,
            ID_STEP2A = 27,
            ID_SUCCESS = 28,
        }
    }
}
