/*
 * Turns the name of an enum member into its integer ID and uses that ID to fetch display text from
 * the "WOPTIONDLG.MLG" string table of the object returned by WSBSystem.WSSystem.GetSystem().
 * Callers index an instance with a key such as "ID_OK". GetIDByString resolves it to 76, and the
 * indexer asks GetUIString for entry 76. The indexer returns the key itself when the table gives
 * back null or empty, and an empty string when there is no system object.
 */
using System;
using System.Windows;

namespace WSAUtilityUI
{
    //------------------------------------------------------------------------------
    // Begin MLG Class
    //------------------------------------------------------------------------------

    public class MLG_WOPTIONDLG
    {
        //------------------------------------------------------------------------------
        // Begin ID enum
        //------------------------------------------------------------------------------
        public enum strID
        {
            /// <summary>
            /// Values are explicit and are the IDs sent to GetUIString, so renumbering a member
            /// changes which text it shows. 16 and 18 are skipped, and no member has 0, the value a
            /// failed lookup falls back to.
            /// </summary>
            ID_NAME_DISPLAY = 1,
        ID_ASIA = 2,
        ID_NON_ASIA = 3,
        ID_FPLUSL = 4,
        ID_LPLUSF = 5,
        ID_CONTACT_DISPLAY = 6,
        ID_OPT_GENERAL = 7,
        ID_CHARSET = 8,
        ID_FRONT = 9,
        ID_BACK = 10,
        ID_CHINESEOPT = 11,
        ID_OUTPUT_CHARSET = 12,
        ID_NAME_OPT = 13,
        ID_CAPTION = 14,
        ID_RECOG_OPT = 15,
        ID_FIELD_NAME = 17,
        ID_KEYWORD = 19,
        ID_ASIAWORD = 20,
        ID_ALPHAWORD = 21,
        ID_NORECOG = 22,
        ID_UPDATE = 23,
        ID_ADD_NEW = 24,
        ID_KEYWORD_NESSARY = 25,
        ID_NAME_NESSARY = 26,
        ID_USERDEFINE = 27,
        ID_DELETE = 28,
        ID_KEYWORD_LANG = 29,
        ID_AUTORECOG = 30,
        ID_DBPASSWORDNEED = 31,
        ID_PASSWORD_ERROR = 32,

        ID_ADDRESS_DISPLAY = 33,
        ID_DISPLAY_INDEV_ZIPCODE = 34,
        ID_COUNTRY_INFO = 35,
        ID_DISPLAY_COUNTRY = 36,
        ID_NON_DISPLAY_COUNTRY = 37,
        ID_ONE_COUNTRY_NON_DISPLAY = 38,

        ID_LAYOUT_SIZE = 39,
        ID_LAYOUT_SMALL = 40,
        ID_LAYOUT_LARGE = 41,

        ID_DIGITAL_SINGTURE = 42,
        ID_DS_HELP = 43,

		ID_TEXT_HERE = 44,
        ID_RECOG = 45,
        ID_CANCEL = 46,

		ID_SINGLE_SIDE = 47,
        ID_DOUBLE_SIDE = 48,
        ID_CARD_TYPE = 49,

		ID_SCAN = 50,

        ID_SKYPE_ERR_CNT_FAIL = 51,
        ID_SKYPE_ERR_NOTEXIST = 52,
        ID_SKYPE_ERR_CNT_REFUSED = 53,
        ID_SKYPE_ERR_SMS_FAIL = 54,
        ID_SKYPE_ERR_CALL_FAIL = 55,
        ID_SKYPE_ERR_MSG_FAIL = 56,
        ID_INPUTSMS = 57,
        ID_SEND = 58,
        ID_SKYPE_SEL_DLG = 59,
        ID_CURRENT_CONTACT = 60,
        ID_SKYPE_ACCOUNT = 61,
        ID_PHONE = 62,
        ID_SKYPE_CALL = 63,
        ID_SKYPE_MSG = 64,
        ID_SKYPE_SMS = 65,
        ID_RECOG_SUCCESS = 66,
        ID_RECOG_FAIL = 67,

		ID_NEW_DB_TITLE = 68,
        ID_NEW_DB_TIP = 69,
        ID_PATH = 70,
        ID_NAME = 71,
        ID_BROWSE = 72,
        ID_PASSWORD_ENABLE = 73,
        ID_PASSWORD = 74,
        ID_PASSWORD_RECHECK = 75,
        ID_OK = 76,
        ID_CHANGE_DB_NAME = 77,
        ID_CURR_NAME = 78,
        ID_NEW_NAME = 79,

		ID_SMS_PHONE = 80,
        ID_SMS_ORGIN = 81,
        ID_SMS_TRANS = 82,

		ID_MSG_CONTENT = 83,
        ID_SKYPE_NOTES = 84,
        ID_SURE_TO_ADDSKYPE = 85,

		ID_CHINESEOPT_NOCHANGE = 86,
        ID_SKYPE_WITH_EXTION_CAPTION = 87,
        ID_SKYPE_WITH_EXTION_TIP = 88,
         ID_SKYPE_WITH_INSTALL_TIP = 89,
        ID_CREATEPRJ_FAIL = 90,
        ID_ADDR_SEARCH = 91,
        ID_SEARCH_KERNEL = 92,
        ID_EMAIL_SEND = 93,
        ID_SEND_BY_NOTES = 94,
        ID_HIDE_PROMOTIONDLG = 95,
        ID_CHECK_INTERNET = 96,
        ID_SERVER_NOT_READY = 97,
        ID_ONLINEUPDATE = 98,
        ID_AUTO_ONLINE_UPDATE = 99,
        ID_TRANSLATE_ENGINE = 100,
        ID_BAIDU_ENGINE = 101,
        ID_GOOGLE_ENGINE = 102,
        ID_SKYPE_TRY_LAUNCH_UWP = 103,
        ID_I18N_OPTIONS = 104,
        ID_SORT_W_AS_V = 105
		}
        //------------------------------------------------------------------------------
        // End ID enum
        //------------------------------------------------------------------------------

        //------------------------------------------------------------------------------
        // Begin GetIDByString Method
        //------------------------------------------------------------------------------
        public static strID GetIDByString(string oneStr)
        {
            // Enum.Parse matches names case-sensitively and also accepts numeric strings, so "76"
            // yields ID_OK and an unlisted number such as "500" passes through as 500 rather than
            // failing.
            try
            {
                strID eID = (strID)Enum.Parse(typeof(strID), oneStr);
                return eID;
            }
            catch (Exception)
            {
                // A null, empty or unknown name makes Parse throw and lands here; 0 matches no
                // member, yet it is still passed on to GetUIString as ID 0.
                return 0;
            }
        }
        //------------------------------------------------------------------------------
        // End GetIDByString Method
        //------------------------------------------------------------------------------

        //------------------------------------------------------------------------------
        // Begin Default Index Item
        //------------------------------------------------------------------------------
        public string this[string strKey]
        {
            get
            {
                // The key is resolved before the system check, so an unknown key still goes
                // through a caught exception even when an empty string is returned below.
                strID eID = GetIDByString(strKey);
                // Without a system object there is no string table to read, so the indexer returns
                // an empty string rather than the key.
                if (WSBSystem.WSSystem.GetSystem() != null)
                {
                    // For an unknown key the request goes out with ID 0, so whatever non-empty
                    // text the table holds for entry 0 is returned in place of the key.
                    string strRet = WSBSystem.WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", (int)eID);
                    if (string.IsNullOrEmpty(strRet))
                    {
                        // A missing entry shows up as its identifier, e.g. "ID_SCAN" is returned
                        // as-is when entry 50 comes back empty.
                        return strKey;
                    }
                    else
                        return strRet;
                }
                else
                    return "";
            }
        }
        //------------------------------------------------------------------------------
        // End Default Index Item
        //------------------------------------------------------------------------------
    } // End MLG Class
    //------------------------------------------------------------------------------
    // End MLG Class
    //------------------------------------------------------------------------------
} // End namespace WSAUtilityUI
