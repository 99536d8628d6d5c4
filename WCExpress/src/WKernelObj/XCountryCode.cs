/*
 * Keeps country names for each UI language, keyed by short country codes, and converts between
 * strID members, code keys, country names and character sets. XCountryCode holds one
 * XCountryCodeUI per WCUI_CharSet, created the first time Add sees that charset. Each
 * XCountryCodeUI keeps its XCountryCodeCell entries in insertion order. A key and a strID member
 * are linked by the "cc_" prefix: GetIDbyKey adds it and GetKeyByID strips it. All lookups scan
 * lists in order and return the first match, giving "" or null instead of throwing when a charset
 * or key is not found.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace WKernelObj
{
    public class XCountryCode : MLG_COUNTRYCODE
    {
        /// <summary>
        /// Each listed UI language maps to one country ID, e.g. CHT gives cc_tw. Any charset not
        /// listed, including NULL, falls back to cc_us.
        /// </summary>
        public static MLG_COUNTRYCODE.strID GetDefaultCountryCodeByUI(WCUI_CharSet charset)
        {
            switch (charset)
            {
                case WCUI_CharSet.ENGLISH: return strID.cc_us;

                case WCUI_CharSet.CHT: return strID.cc_tw;

                case WCUI_CharSet.CHS: return strID.cc_cn;

                case WCUI_CharSet.ITALIAN: return strID.cc_it;

                case WCUI_CharSet.DUTCH: return strID.cc_nl;

                case WCUI_CharSet.FINNISH: return strID.cc_fi;

                case WCUI_CharSet.PT: return strID.cc_br;

                case WCUI_CharSet.Japanese: return strID.cc_jp;

                case WCUI_CharSet.ROMANIAN: return strID.cc_ro;

                case WCUI_CharSet.SPANISH: return strID.cc_es;

                case WCUI_CharSet.GERMAN: return strID.cc_de;

                case WCUI_CharSet.PORTUGUESE: return strID.cc_pt;

                case WCUI_CharSet.FRENCH: return strID.cc_fr;

                case WCUI_CharSet.KOREAN: return strID.cc_kr;

                case WCUI_CharSet.Russian: return strID.cc_ru;

                case WCUI_CharSet.CZECH: return strID.cc_cz;

                case WCUI_CharSet.Greece: return strID.cc_gr;

                case WCUI_CharSet.HUNGARIAN: return strID.cc_hu;

                case WCUI_CharSet.NORWEGIAN: return strID.cc_no;

                case WCUI_CharSet.POLISH: return strID.cc_pl;

                case WCUI_CharSet.Arabic: return strID.cc_sa;

                case WCUI_CharSet.Danish: return strID.cc_dk;

                case WCUI_CharSet.Turkish: return strID.cc_tr;

                case WCUI_CharSet.Croatian: return strID.cc_hr;

                case WCUI_CharSet.Indonesia: return strID.cc_id;

                case WCUI_CharSet.Swedish: return strID.cc_se;

                case WCUI_CharSet.Slovakia: return strID.cc_sk;

                case WCUI_CharSet.Thailand: return strID.cc_th;

                case WCUI_CharSet.Ukraine: return strID.cc_ua;

                default: return strID.cc_us;
            }
        }
        /// <summary>
        /// One group per charset: Add reuses an existing group, so a charset never appears twice
        /// here.
        /// </summary>
        private List<XCountryCodeUI> m_rList = new List<XCountryCodeUI>();

        public int CountryCount
        {
            // Counts every strID member, not the entries added through Add.
            get { return Enum.GetValues(typeof(strID)).Length; }
        }
        public int UICount
        {
            get { return Enum.GetValues(typeof(WCUI_CharSet)).Length - 1; }//-1是因為NULL
        }
        public WCUI_CharSet GetUIByIdx(int nIdx)
        {
            // Enum.GetValues returns members sorted by underlying value, so nIdx is a position in
            // that order. An index outside 0..Length-1 makes Array.GetValue throw
            // IndexOutOfRangeException.
            return (WCUI_CharSet)Enum.GetValues(typeof(WCUI_CharSet)).GetValue(nIdx);
        }
        public void Add(WCUI_CharSet uiCharset, strID ID, string strKey, string strCountry)
        {
            // Duplicate IDs or keys are appended again, not replaced, and the lookups below return
            // the earliest one.
            bool IsExit = false;
            foreach (XCountryCodeUI xUI in m_rList)
            {
                if (xUI.uiCharSet == uiCharset)
                {
                    xUI.Add(ID, strKey, strCountry);
                    IsExit = true;
                    break;

                }
            }
            if (!IsExit)
            {
                XCountryCodeUI x = new XCountryCodeUI(uiCharset);
                x.Add(ID, strKey, strCountry);
                m_rList.Add(x);
            }
        }
        public strID GetID(int nIdx)
        {
            return (strID)Enum.GetValues(typeof(strID)).GetValue(nIdx);
        }
        public string GetKey(int nIdx)
        {
            return GetKeyByID(GetID(nIdx));
        }
        /// <summary>
        /// E.g. key "TW" becomes "cc_tw" and parses to strID.cc_tw. Enum.Parse is case-sensitive
        /// here, so the lowercased name must match the member's spelling. Null, empty or unknown
        /// keys give default(strID), the zero value.
        /// </summary>
        public static strID GetIDbyKey(string strKey)
        {
            if (string.IsNullOrEmpty(strKey))
                return default(strID);
            string s = "cc_" + strKey.ToLower();
            strID ret;
            try
            {
                ret = (strID)Enum.Parse(typeof(strID), s);
                
            }
            catch (Exception ex)
            {
                // The exception is swallowed; this line only reads its message.
                ex.Message.ToString();
                ret = default(strID);
            }
            return ret;
        }
        public static string GetKeyByID(strID ID)
        {
            // E.g. cc_us gives "us"; a member name without the "cc_" prefix gives null. GetKey
            // relies on this for index-based access.
            string sID = ID.ToString();
            if (sID.IndexOf("cc_") == 0)
                sID = sID.Substring(3, sID.Length - 3);
            else
                sID = null;

            return sID;
        }
        /// <summary>
        /// Only the first group with a matching charset is searched. A charset with no group yields
        /// "" instead of null.
        /// </summary>
        public string GetStringByKey(string strKey, WCUI_CharSet wUICharSet)
        {
            foreach (XCountryCodeUI xUI in m_rList)
            {
                if (wUICharSet == xUI.uiCharSet)
                {
                    return xUI.GetString(strKey);
                }
            }
            
            return "";
        }
        /// <summary>
        /// Returns null both when the charset has no group and when FindKey finds no name.
        /// </summary>
        public string GetKeyByCountryStringinRegion(string strCountry, WCUI_CharSet wUICharSet)
        {
            foreach(XCountryCodeUI xUI in m_rList)
            {
                if (wUICharSet == xUI.uiCharSet)
                {
                    return xUI.FindKey(strCountry);
                }
            }
            return null;
        }
        public XCountryCodeCell GetCellByID(strID ID, WCUI_CharSet wUICharSet)
        {
            foreach (XCountryCodeUI xUI in m_rList)
            {
                // UICharset reads the same uiCharSet field compared in the methods above.
                if (wUICharSet == xUI.UICharset)
                {
                    return xUI.GetCellByID(ID);
                }
            }

            return null;
        }
        public XCountryCodeCell GetCellByIdx(int nIdx, WCUI_CharSet wUICharSet)
        {
            foreach (XCountryCodeUI xUI in m_rList)
            {
                if (wUICharSet == xUI.UICharset)
                {
                    // Indexes the group's list in insertion order; an out-of-range index throws
                    // ArgumentOutOfRangeException.
                    return xUI.GetCellByIdx(nIdx); 
                }
            }

            return null;
        }
        
        public WRECOG_CharSet GetCharsetByCountryStrAKey(string strKey, string strCountry)
        {
            // Tries every UI charset in GetValues order and returns the recognition charset of the
            // first whose name for strKey equals strCountry, ignoring case. Because a missing
            // group or key gives "", an empty strCountry matches the first charset lacking that
            // entry.
            int nLen = Enum.GetValues(typeof(WCUI_CharSet)).Length;
            for (int i = 0; i < nLen; i++) 
            {
                WCUI_CharSet wUI = (WCUI_CharSet)Enum.GetValues(typeof(WCUI_CharSet)).GetValue(i);
                if (GetStringByKey(strKey, wUI).ToLower() == strCountry.ToLower())
                {
                    return WKernel.UICharsetToRegCharset(wUI);
                }
            }
            return WRECOG_CharSet.PP_NULL;
        }
        public string GetStringByKeyInRecogCharset(string strKey, WRECOG_CharSet rCharset)
        {
            int nLen = Enum.GetValues(typeof(WCUI_CharSet)).Length;
            // Two passes: first an exact numeric match of the recognition value to a UI charset
            // value, then a match on the low byte only. E.g. 0x0102 matches 0x0002 in the second
            // pass, because both give 2 modulo 256. If neither pass matches, ENGLISH is used.
            int c = (int)rCharset;
            WCUI_CharSet uicharset = WCUI_CharSet.ENGLISH;
            bool bFound = false;
            for (int i = 0; i < nLen; i++)
            {
                int ic = (int)(WCUI_CharSet)Enum.GetValues(typeof(WCUI_CharSet)).GetValue(i);
                if (c == ic) 
                {
                    uicharset = (WCUI_CharSet)(UInt16)ic;
                    // bFound only decides whether the low-byte pass runs.
                    bFound = true;
                    break;
                }
            }
            if (!bFound)
            {
                for (int i = 0; i < nLen; i++)
                {
                    int ic = (int)(WCUI_CharSet)Enum.GetValues(typeof(WCUI_CharSet)).GetValue(i);
                    if (c % 256  == ic % 256)
                    {
                        uicharset = (WCUI_CharSet)(UInt16)ic;
                        bFound = true;
                        break;
                    }
                }
            }
            return GetStringByKey(strKey, uicharset);
        }
        
    }

    public class XCountryCodeCell
    {
        public string Country { get; set; }
        public string Key { get; set; }
        public MLG_COUNTRYCODE.strID ID { get; set; }

        public override String ToString()
        {
            return Country;
        }
    }
    public class XCountryCodeUI
    {
        /// <summary>
        /// Public field; UICharset exposes the same value read-only.
        /// </summary>
        public WCUI_CharSet uiCharSet;
        public WCUI_CharSet UICharset
        {
            get { return uiCharSet; }
        }

        private List<XCountryCodeCell> m_rList = new List<XCountryCodeCell>();


        public XCountryCodeUI(WCUI_CharSet ui)
        {
            uiCharSet = ui;
        }

        /// <summary>
        /// Linear scan returning the first cell with this ID, or null.
        /// </summary>
        public XCountryCodeCell GetCellByID(MLG_COUNTRYCODE.strID ID)
        {
            foreach (XCountryCodeCell x in m_rList)
            {
                if (x.ID == ID)
                    return x;
            }
            return null;
        }
        public XCountryCodeCell GetCellByIdx(int nIdx)
        {
            return m_rList[nIdx];
        }
        public void Add(MLG_COUNTRYCODE.strID nID, string strKey, string strValue)
        {
            XCountryCodeCell x = new XCountryCodeCell();
            x.Key = strKey;
            x.Country = strValue;
            x.ID = nID;
            m_rList.Add(x);
        }
        public string FindKey(string strCountry)
        {
            foreach (XCountryCodeCell x in m_rList)
            {
                // Prefix match that is case-sensitive and uses the current culture: "Tai" matches
                // "Taiwan". An empty strCountry matches the first cell.
                if (x.Country.IndexOf(strCountry) == 0)
                    return x.Key;
            }
            return null;
        }

        public string GetString(string strKey)
        {
            // Both sides are lowercased, so "TW" finds a cell keyed "tw"; the first such cell
            // wins.
            if (strKey == null || strKey.Length == 0)
                return "";
            foreach (XCountryCodeCell x in m_rList)
            {
                if (x.Key.ToLower() == strKey.ToLower())
                {
                    return x.Country;
                }
            }
            return "";
        }
    }
}
