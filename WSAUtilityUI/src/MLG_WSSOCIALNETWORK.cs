/*
 * Resolves a social-network enum member name to its number and fetches the matching text from the
 * "WSSOCIALNETWORK.MLG" table of the system object. It falls back to the key when the table
 * returns null or empty, and to an empty string when there is no system object.
 */
using System;
using System.Windows;

namespace WSAUtilityUI
{
    //------------------------------------------------------------------------------
    // Begin MLG Class
    //------------------------------------------------------------------------------

    public class MLG_WSSOCIALNETWORK
    {
        //------------------------------------------------------------------------------
        // Begin ID enum
        //------------------------------------------------------------------------------
        public enum strID
        {
            /// <summary>
            /// Numbering starts at 1 and runs on implicitly, so ID_DATAERR is 5 and ID_SWEIBO is 9.
            /// Keys must match these names exactly, including case, e.g. "ID_SocialNtework" for 4.
            /// </summary>
            ID_SEARCH = 1,
        ID_SEARCH_NAME,
        ID_SEARCH_MAIL,
        ID_SocialNtework,
        ID_DATAERR,

        ID_FACEBOOK,
        ID_LINKEDIN,
        ID_TWITTER,
        ID_SWEIBO
		}
        //------------------------------------------------------------------------------
        // End ID enum
        //------------------------------------------------------------------------------

        //------------------------------------------------------------------------------
        // Begin GetIDByString Method
        //------------------------------------------------------------------------------
        public static strID GetIDByString(string oneStr)
        {
            try
            {
                // Digit strings parse too, so "6" resolves to ID_FACEBOOK.
                strID eID = (strID)Enum.Parse(typeof(strID), oneStr);
                return eID;
            }
            catch (Exception)
            {
                // Unknown or null names give 0, a value outside the enum's 1 to 9 range, which is
                // then still requested from the table.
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
                strID eID = GetIDByString(strKey);
                if (WSBSystem.WSSystem.GetSystem() != null)
                {
                    string strRet = WSBSystem.WSSystem.GetSystem().GetUIString("WSSOCIALNETWORK.MLG", (int)eID);
                    if (string.IsNullOrEmpty(strRet))
                    {
                        // The key is echoed back when the lookup yields nothing, e.g. "ID_TWITTER"
                        // for an empty entry 8.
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
