using System;

namespace WSAUtilityUI
{
    //------------------------------------------------------------------------------
    // Begin MLG Class
    //------------------------------------------------------------------------------

    public class MLG_WSAUTILITYUI
    {
        //------------------------------------------------------------------------------
        // Begin ID enum
        //------------------------------------------------------------------------------
        public enum strID
        {
            PP_UPDATE = 213,
            PP_THE_LATEST_VERSION = 214,
            PP_IS_READY_TO_INSTALL_NOW = 215,
            PP_TRANSLATE_NOT_SUPPORT = 216,
            PP_NETWORK_FAIL = 217,
            PP_MOVETO_CATEGORY = 218,
            PP_DATAMOVE_CANCEL = 219,
            PP_DATAMOVE_FAIL = 220,
            IDE_PPCARD = 221
        }
        //------------------------------------------------------------------------------
        // End ID enum
        //------------------------------------------------------------------------------

        public static strID GetIDByString(string oneStr)
        {
            try
            {
                strID eID = (strID)Enum.Parse(typeof(strID), oneStr);
                return eID;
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
                strID eID = GetIDByString(strKey);
                if (WSBSystem.WSSystem.GetSystem() != null)
                {
                    string strRet = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", (int)eID);
                    if (string.IsNullOrEmpty(strRet))
                        return strKey;
                    else
                        return strRet;
                }
                else
                    return "";
            }
        }
    } // End MLG Class
} // End namespace WSAUtilityUI
