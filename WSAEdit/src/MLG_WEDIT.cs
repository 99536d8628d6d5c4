/*
 * Looks up localized UI text by key name. The indexer turns a name such as "IDE_EMPTYTAG" into its
 * strID number and asks the WSSystem instance for that string from the "WEDIT.MLG" table. It
 * returns an empty string when no system instance is available.
 */
using System;
using WSBSystem;

namespace WSAEdit
{
    public class MLG_WEDIT
    {
        /// <summary>
        /// The numeric values are the ids sent to GetUIString, so they must match the string table.
        /// Members without a value count up from the previous one: IDE_REFRAME_ASK = 24 makes
        /// IDE_SAVEIMAGE 26, and IDE_PPCARD = 34 makes IDE_EMPTYTAG 40. Inserting or removing a
        /// member shifts every implicit id after it.
        /// </summary>
        public enum strID
        {
            IDE_RECOVERY = 1,
            IDE_PRECARD,
            IDE_NEXTCARD,
            IDE_BACKVIEW,
            
            IDE_LOADLOGO = 7,
            IDE_PARTITIALSELECT = 8,
            IDE_REFRAME,
            IDE_ROTATION,
            IDE_RESCAN,
            IDE_RECOGNIZEAGAIN,
            IDE_EXCHANGE_FRONT_BACK,
            
            IDE_FRONTSIDE = 20,
            IDE_BACKSIDE,
            IDE_REFRAME_ASK = 24,
            IDE_EXCHANGE_FRONT_BACK_ASK,

            IDE_SAVEIMAGE,
            IDE_DELETEIMAGE,
            IDE_STRENTCHIMAGE,
            IDE_MAPLINK,
            IDE_WEBLINK,
            IDE_SENDMAIL,
            IDE_EXPANDED,
            IDE_COLLAPSED,
            
            IDE_PPCARD = 34,
            IDE_DELETERANGEDATE,
            IDE_ZOOMIN,
            IDE_ZOOMOUT,
            IDE_DELETELOGO,
            IDE_CHANGELOGO,
            IDE_EMPTYTAG,
            IDE_DELETEIMAGE_ASK,
            IDE_EXPANDDATA,
            ID_CON_EMPTYCARD,
            ID_CON_SACOMP_CARD,
            ID_IMAGEFILE,
            ID_IMAGEFILEFILTER,
            ID_IMAGEIMPORT,
            ID_SKYPECALL,
            ID_SKYPESMS,
            ID_RECOGREGIONSELECT,
            ID_FRONTONLY,
            ID_BACKONLY,
            ID_BOTHSIDE,
            ID_RECOGALARM,
            ID_BTN_OK,
            ID_BTN_CANCEL,
            ID_SKYPEMSG,
            ID_FRONTLANG,
            ID_BACKLANG,
            ID_RECOGNIZING,
            ID_RECOGNIZED,
            ID_EDITREADYING,
            ID_NONAME = 64,

            IDE_LOGOGETFROMFILE,
            IDE_LOGOGETFROMCARD,
            ID_GROUPMOVEPRE,
            ID_GROUPMOVENEXT,
            ID_SAVEFAIL,
            ID_USERCUSTOMTITLE,

            IDE_WAITFORRECOG = 74,
            IDE_IMPORTIMGFROMFILE,
            IDE_IMPORTIMGFROMSCAN,
            IDE_ADD,
            IDE_TRANSLATE,
            IDE_SURE_DELETE_CONTACT
        }
        public string this[string strKey]
        {
            get
            {
                // A name that does not parse gives 0, which no member uses, and that 0 is still
                // passed to GetUIString.
                strID strID = GetIDByString(strKey);
                // GetSystem is called a second time below, so the lookup relies on it returning
                // the same non-null instance.
                if (WSSystem.GetSystem() != null)
                {
                    return WSSystem.GetSystem().GetUIString("WEDIT.MLG", (int)strID);
                }
                else
                    return "";
            }
        }
        public static strID GetIDByString(string oneStr)
        {
            try
            {
                // Enum.Parse matches names case-sensitively here. It also accepts a numeric
                // string, so "40" gives the same id as "IDE_EMPTYTAG".
                strID id = (strID)System.Enum.Parse(typeof(strID), oneStr);
                return id;
            }
            catch (System.Exception)
            {
                // Null, empty or unknown names throw inside Parse and end up here as id 0.
                return 0;
            }
        }
    }
}
