using System.Collections.Generic;
using System.Globalization;
using MiriVio;

namespace WCSQLDB
{
    /// <summary>
    /// A label's special category (root, unfiled, recycle bin, the preset ones). Its category ID is
    /// the value of its WCSpecCate as ten hex digits (the unfiled category of the local label is
    /// "0000000012"), so the ID alone tells which special category it is.
    /// </summary>
    public class WCSpecCategory
    {
        private const int ID_LENGTH = 10;

        /// <summary>The label whose categories the program shows; the hub sets it to the product's label.</summary>
        public static WCLabelID Label { get; set; } = WCLabelID.LABEL_LOCAL;

        // The category panel's special categories, those of Label; the last six have no WCSpecCate name.
        public static WCSpecCate spec_root { get { return GetRoot(Label); } }
        public static WCSpecCate spec_unfiled { get { return GetUnFiled(Label); } }
        public static WCSpecCate spec_recycle { get { return GetRecycle(Label); } }
        public static readonly WCSpecCate spec_uncheck = WCSpecCate.SPCATE_LOCAL_UNCHECK;
        public static WCSpecCate spec_favorite { get { return Label == WCLabelID.LABEL_GOOGLE ? WCSpecCate.SPCATE_GOOGLE_FAVORITE : WCSpecCate.SPCATE_LOCAL_FAVORITE; } }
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
            return ((ulong)nCate).ToString("X" + ID_LENGTH);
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
            if (strID != null && strID.Length == ID_LENGTH
                && int.TryParse(strID, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out nValue))
                return (WCSpecCate)nValue;
            return WCSpecCate.SPCATE_EMPTY;
        }
    }
}
