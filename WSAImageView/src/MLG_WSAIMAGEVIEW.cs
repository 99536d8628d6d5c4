/*
 * Looks up localized interface text of the image view in the string table "WSAIMAGEVIEW.MLG": a
 * key name becomes a numeric ID, or empty text when there is no system. WCSAIMAGEVIEW numbers the
 * table's other entries, which the view reads by ID.
 */
using System;

using WSBSystem;

namespace WSAImageView
{
    public class MLG_WSAIMAGEVIEW
    {
        public enum strID
        {
            ID_SENDMAIL = 7,
            ID_MAPLINK,
            ID_SKYPECALL,
            ID_SKYPEMSG,
            ID_SKYPESMS,
            ID_WEBLINK
        };

        public static strID GetIDByString(string oneStr)
        {
            try
            {
                return (strID)Enum.Parse(typeof(strID), oneStr);
            }
            catch
            {
                // Unknown names give ID 0, which matches no listed entry.
                return default(strID);
            }
        }

        public string this[string strKey]
        {
            get
            {
                if (WSSystem.GetSystem() != null)
                    return WSSystem.GetSystem().GetUIString("WSAIMAGEVIEW.MLG", (int)GetIDByString(strKey));
                else
                    return "";
            }
        }
    }
}

namespace WSAIMAGEVIEW
{
    public enum WCSAIMAGEVIEW
    {
        WS_ZOOM_OUT = 1,
        WS_ZOOM_IN,
        WS_CARD_EXCAHNGE,
        WS_FLIP_SIDE,
        WS_FAVORITE_YES,
        WS_FAVORITE_NO
    }
}
