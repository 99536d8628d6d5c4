using System.Collections.Generic;
using System.Globalization;
using MiriVio;

namespace WCSQLDB
{
    /// <summary>
    /// A label's special category (root, unfiled, recycle bin, the preset ones). Its category ID is
    /// "SPEC_" and the hex value of its WCSpecCate, so the ID alone tells which special category
    /// it is.
    /// </summary>
    public class WCSpecCategory
    {
        private const string SPEC_PREFIX = "SPEC_";

        // The category panel's special categories; the last six have no WCSpecCate name.
        public static readonly WCSpecCate spec_root = WCSpecCate.SPCATE_GOOGLE_ROOT;
        public static readonly WCSpecCate spec_unfiled = WCSpecCate.SPCATE_GOOGLE_OTHER;
        public static readonly WCSpecCate spec_recycle = WCSpecCate.SPCATE_GOOGLE_RECYCLE;
        public static readonly WCSpecCate spec_uncheck = WCSpecCate.SPCATE_LOCAL_UNCHECK;
        public static readonly WCSpecCate spec_favorite = WCSpecCate.SPCATE_GOOGLE_FAVORITE;
        public static readonly WCSpecCate spec_blacklist = (WCSpecCate)0x2A;
        public static readonly WCSpecCate spec_blockedlist = (WCSpecCate)0x2B;
        public static readonly WCSpecCate spec_sent = (WCSpecCate)0x2C;
        public static readonly WCSpecCate spec_invalid = (WCSpecCate)0x2D;
        public static readonly WCSpecCate spec_swap = (WCSpecCate)0x2E;
        public static readonly WCSpecCate spec_inbox = (WCSpecCate)0x2F;

        public readonly WCSpecCate SpecCate;

        /// <summary>Display name written to the Category table when the database is opened.</summary>
        public string Name { get; set; }

        public WCSpecCategory(WCSpecCate nCate)
        {
            SpecCate = nCate;
        }

        public static string ConvertID2String(WCSpecCate nCate)
        {
            return SPEC_PREFIX + ((int)nCate).ToString("X2");
        }

        public static string ToSpecString(WCSpecCate nCate)
        {
            return ConvertID2String(nCate);
        }

        public static WCSpecCate GetRoot(WCLabelID nLabel)
        {
            return nLabel == WCLabelID.LABEL_LOCAL ? WCSpecCate.SPCATE_LOCAL_ROOT
                : nLabel == WCLabelID.LABEL_GOOGLE ? WCSpecCate.SPCATE_GOOGLE_ROOT : WCSpecCate.SPCATE_EMPTY;
        }

        public static WCSpecCate GetRecycle(WCLabelID nLabel)
        {
            return nLabel == WCLabelID.LABEL_LOCAL ? WCSpecCate.SPCATE_LOCAL_RECYCLEBIN
                : nLabel == WCLabelID.LABEL_GOOGLE ? WCSpecCate.SPCATE_GOOGLE_RECYCLE : WCSpecCate.SPCATE_EMPTY;
        }

        public static WCSpecCate GetUnFiled(WCLabelID nLabel)
        {
            return nLabel == WCLabelID.LABEL_LOCAL ? WCSpecCate.SPCATE_LOCAL_UNFILED
                : nLabel == WCLabelID.LABEL_GOOGLE ? WCSpecCate.SPCATE_GOOGLE_OTHER : WCSpecCate.SPCATE_EMPTY;
        }

        public static bool IsRoot(string strID)
        {
            return Is(strID, WCSpecCate.SPCATE_LOCAL_ROOT, WCSpecCate.SPCATE_GOOGLE_ROOT);
        }

        public static bool IsUnFiled(string strID)
        {
            return Is(strID, WCSpecCate.SPCATE_LOCAL_UNFILED, WCSpecCate.SPCATE_GOOGLE_OTHER);
        }

        public static bool IsRecycle(string strID)
        {
            return Is(strID, WCSpecCate.SPCATE_LOCAL_RECYCLEBIN, WCSpecCate.SPCATE_GOOGLE_RECYCLE);
        }

        public static bool IsUnCheck(string strID)
        {
            return Is(strID, WCSpecCate.SPCATE_LOCAL_UNCHECK);
        }

        public static bool IsFavorite(string strID)
        {
            return Is(strID, WCSpecCate.SPCATE_LOCAL_FAVORITE, WCSpecCate.SPCATE_GOOGLE_FAVORITE);
        }

        /// <summary>True for the ID of any special category; the name does not decide it.</summary>
        public static bool IsDefaultCategory(string strID, string strName = "")
        {
            return Parse(strID) != WCSpecCate.SPCATE_EMPTY;
        }

        private static bool Is(string strID, params WCSpecCate[] vCate)
        {
            WCSpecCate nCate = Parse(strID);
            return nCate != WCSpecCate.SPCATE_EMPTY && ((IList<WCSpecCate>)vCate).Contains(nCate);
        }

        private static WCSpecCate Parse(string strID)
        {
            int nValue;
            if (strID != null && strID.StartsWith(SPEC_PREFIX)
                && int.TryParse(strID.Substring(SPEC_PREFIX.Length), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out nValue))
                return (WCSpecCate)nValue;
            return WCSpecCate.SPCATE_EMPTY;
        }
    }
}
