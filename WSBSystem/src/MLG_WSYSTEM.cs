/*
 * Maps enum member names to localized UI strings. GetIDByString turns a key such as "ID_MSG_OK"
 * into a strID value. The string indexer passes that value as an int to the system's GetUIString
 * under the "WSYSTEM.MLG" section, and returns the key itself when no text comes back. The indexer
 * needs WSSystem.GetSystem() to return an instance; until then it yields an empty string.
 */
using System;

namespace WSBSystem
{
    public class MLG_WSYSTEM
    {
        /// <summary>
        /// The numeric values are the ids passed to GetUIString, so changing a number changes which
        /// text a key gets; 5 is skipped and no member has 0.
        /// </summary>
        public enum strID
        {
            ID_DBPASSWORDNEED = 1,

            ID_PASSWORD_ERROR = 2,
            ID_SENDMAIL_FAIL = 3,
            ID_MSG_OK = 4,//確定
            ID_CARD_WITHOUT_MAIL = 6,
            PP_NO_FREE_DISK = 7,
            PP_NO_PERMISSION_TO_WRITE = 8,
            ID_DB_STEP = 9,
            ID_DB_FMTCONV = 10,
            PP_SELECT_NUMBER = 11,
            ID_TRIEDFINISH = 12,
            ID_MSG_CANCEL = 13,//取消
            ID_COMPRESS_ATTATCHMENT = 14,
            ID_COMPRESSING = 15,
            ID_NONAME = 16,
            ID_FIELD_OTHER = 17,
            ID_FIELD_SPOUSE = 18,
            ID_FIELD_GENDER = 19,//性別
            ID_FIELD_BLOOD = 20,
            ID_FIELD_ANTRONOMY = 21,
            ID_FIELD_EDU = 22,
            ID_FIELD_CHILD = 23,//孩子
            ID_FIELD_GENDER_MALE = 24,
            ID_FIELD_GENDER_FEMALE = 25,
            ID_FIELD_ANTRONOMY_AQUARIUS = 26,
            ID_FIELD_ANTRONOMY_PIECES = 27,
            ID_FIELD_ANTRONOMY_ARIES = 28,
            ID_FIELD_ANTRONOMY_TAURUS = 29,
            ID_FIELD_ANTRONOMY_GEMINI = 30,
            ID_FIELD_ANTRONOMY_CANCER = 31,
            ID_FIELD_ANTRONOMY_LEO = 32,
            ID_FIELD_ANTRONOMY_VIRGO = 33,
            ID_FIELD_ANTRONOMY_LIBRA = 34,
            ID_FIELD_ANTRONOMY_SCORPIO = 35,
            ID_FIELD_ANTRONOMY_SAGITTARIUS = 36,
            ID_FIELD_ANTRONOMY_CAPRICORN = 37,
            ID_FIELD_EDU_PRIMARY = 38, //小學
            ID_FIELD_EDU_JUNIOR = 39, //中學
            ID_FIELD_EDU_SENIOR = 40, //高中
            ID_FIELD_EDU_COLLEGE = 41, //大學
            ID_FIELD_EDU_UNIVERSITY = 42,//五專
            ID_FIELD_EDU_MASTER = 43, //碩士
            ID_FIELD_EDU_DOCTOR = 44, //博士
            ID_FIELD_EDU_OTHER = 45, //其他
            ID_CANNOT_READ_DISK_SPACE = 46,
            ID_SCAN_AD_BUTTON = 47,
            ID_SCAN_AD_TEXT = 48,
            ID_SCAN_AD_DESCRIPTION = 49,
            ID_EXPORT_AD_BUTTON = 50,
            ID_EXPORT_AD_TEXT = 51,
            ID_EXPORT_AD_DESCRIPTION = 52,
            ID_CLOSE_AD = 53,
            ID_CHECK_INTERNET = 54,
            ID_LOGIN = 55,
            ID_GOOGLE_SIGNIN = 56,
            ID_GOOGLE_OAUTH_BROWSER = 57,
            ID_GOOGLE_OAUTH_CLOSE_BROWSER = 58,
        }

        /// <summary>
        /// Enum.Parse matches member names case-sensitively and also accepts numeric strings, so
        /// "4" gives ID_MSG_OK. Any failure, including a null, empty or unknown key, is swallowed
        /// and returns default(strID), which is 0 and matches no member.
        /// </summary>
        public static strID GetIDByString(string oneStr)
        {
            try
            {
                strID ret = (strID)Enum.Parse(typeof(strID), oneStr);
                return ret;
            }
            catch (Exception)
            {
                return default(strID);
            }
        }
        public string this[string strKey]
        {
            get
            {
                strID stID = MLG_WSYSTEM.GetIDByString(strKey);
                if (WSSystem.GetSystem() != null)
                {
                    string strXX = WSSystem.GetSystem().GetUIString("WSYSTEM.MLG", (int)stID);
                    // For example, this["ID_MSG_OK"] looks up id 4; if no text exists the caller
                    // gets "ID_MSG_OK" back, so a missing translation shows its key rather than a
                    // blank.
                    if (string.IsNullOrEmpty(strXX))
                    {
                        return strKey;
                    }
                    else
                        return strXX;
                }
                else
                    return "";
            }
        }
    }
}
