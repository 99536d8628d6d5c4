/*
 * Groups country entries (ID, key, display name) by UI charset: each XCountryCodeUI holds the
 * cells for one charset, and the lookup methods first find the group for a charset and then scan
 * its cells. Static helpers convert between strID member names and short keys by adding or
 * stripping the "cc_" prefix. The index-based getters GetID and GetUIByIdx follow the order
 * Enum.GetValues returns, while GetCellByIdx follows the order in which cells were added to a
 * group. When no group exists for the requested charset, lookups return null or "" instead of
 * throwing.
 */
using WSBUtility;
using System;
using System.Collections.Generic;
using System.Text;
namespace MiriVio
{
    /// <summary>
    /// 专门处理国家代码的类
    /// 在大的框架上是属于设置类型的
    /// </summary>
    public class XCountryCode : MLG_COUNTRYCODE
    {
        /// <summary>
        /// One group per charset; Add only creates a group when none matches, so the first-match
        /// scans in the lookups see every cell added for that charset.
        /// </summary>
        private List<XCountryCodeUI> m_rList = new List<XCountryCodeUI>();
        public XCountryCode()
        {
        }

        public int CountryCount
        {
            get
            {
                // Matches the index range accepted by GetID and GetKey, which is 0 to CountryCount
                // - 1.
                return Enum.GetValues(typeof(strID)).Length;
            }
        }
        /// <summary>
        /// 总共有多少个UI
        /// </summary>
        public int UICount
        {
            get
            {
                return Enum.GetValues(typeof(WCUI_CharSet)).Length - 1;//-1是因為NULL
            }
        }

        /// <summary>
        /// Charsets not listed in the switch, ENGLISH among them, fall to the default and get
        /// cc_us.
        /// </summary>
        public static strID GetDefaultCountryCodeByUI(WCUI_CharSet charset)
        {
            switch (charset)
            {
                case WCUI_CharSet.ARABIC:
                    return strID.cc_sa;
                case WCUI_CharSet.CHINESE_SC:
                    return strID.cc_cn;
                case WCUI_CharSet.CHINESE_TC:
                    return strID.cc_tw;
                case WCUI_CharSet.CROATIAN:
                    return strID.cc_hr;
                case WCUI_CharSet.CZECH:
                    return strID.cc_cz;
                case WCUI_CharSet.DANISH:
                    return strID.cc_dk;
                case WCUI_CharSet.DUTCH:
                    return strID.cc_nl;
                case WCUI_CharSet.FINNISH:
                    return strID.cc_fi;
                case WCUI_CharSet.FRENCH:
                    return strID.cc_fr;
                case WCUI_CharSet.GERMAN:
                    return strID.cc_de;
                case WCUI_CharSet.GREECE:
                    return strID.cc_gr;
                case WCUI_CharSet.HUNGARIAN:
                    return strID.cc_hu;
                case WCUI_CharSet.INDONESIAN:
                    return strID.cc_id;
                case WCUI_CharSet.ITALIAN:
                    return strID.cc_it;
                case WCUI_CharSet.JAPANESE:
                    return strID.cc_jp;
                case WCUI_CharSet.KOREAN:
                    return strID.cc_kr;
                case WCUI_CharSet.NORWEGIAN:
                    return strID.cc_no;
                case WCUI_CharSet.POLISH:
                    return strID.cc_pl;
                case WCUI_CharSet.PORTUGUESE:
                    return strID.cc_pt;
                case WCUI_CharSet.PORTUGUESE_BZ:
                    return strID.cc_br;
                case WCUI_CharSet.ROMANIAN:
                    return strID.cc_ro;
                case WCUI_CharSet.RUSSIAN:
                    return strID.cc_ru;
                case WCUI_CharSet.SLOVAK:
                    return strID.cc_sk;
                case WCUI_CharSet.SPANISH:
                    return strID.cc_es;
                case WCUI_CharSet.SWEDISH:
                    return strID.cc_se;
                case WCUI_CharSet.THAI:
                    return strID.cc_th;
                case WCUI_CharSet.TURKISH:
                    return strID.cc_tr;
                case WCUI_CharSet.UKRAINIAN:
                    return strID.cc_ua;
                default:
                    return strID.cc_us;
            }
        }

        /// <summary>
        /// Builds the member name from the lowercased key, so "FR" becomes "cc_fr" and parses to
        /// strID.cc_fr. A null, empty or unknown key yields default(strID), the zero value, so a
        /// failed parse cannot be told apart from a member whose value is zero.
        /// </summary>
        public static strID GetIDbyKey(string strKey)
        {
            if (string.IsNullOrEmpty(strKey))
            {
                return default(strID);
            }

            string strIDstring = "cc_" + strKey.ToLower();
            strID ID;
            try
            {
                ID = (strID)Enum.Parse(typeof(strID), strIDstring);
                return ID;
            }
            catch (Exception e)
            {
               string strErr= e.Message.ToString();
               return default(strID);
            }
        }

        /// <summary>
        /// Reverses GetIDbyKey by dropping the first three characters, so cc_de gives "de". A
        /// member name that does not start with "cc_" gives null.
        /// </summary>
        public static string GetKeyByID(strID ID)
        {
            string K = ID.ToString();
            if (K.IndexOf("cc_") == 0)
            {
                K = K.Substring(3, K.Length - 3);
            }
            else
            {
                K = null;
            }
            return K;
        }


        /// <summary>
        /// Appends to the first group whose charset matches, or creates that group. Repeated IDs
        /// are not checked, so adding the same ID twice leaves two cells, and GetCellByID returns
        /// the earlier one.
        /// </summary>
        public void Add(WCUI_CharSet uiCharset, strID ID, string strKey, string strCountry)
        {
            bool bFind = false;

            foreach (XCountryCodeUI xx in m_rList)
            {
                if (xx.uiCharSet == uiCharset)
                {
                    xx.Add(ID, strKey, strCountry);
                    bFind = true;
                    break;
                }
            }

            if (!bFind)
            {
                XCountryCodeUI newX = new XCountryCodeUI(uiCharset);
                newX.Add(ID, strKey, strCountry);

                m_rList.Add(newX);
            }
        }
        /// <summary>
        /// Returns null when no group exists for the charset; otherwise it returns the group's own
        /// result, which is also null when the ID is absent.
        /// </summary>
        public XCountryCodeCell GetCellByID(strID ID, WCUI_CharSet wUICharSet)
        {
            foreach (XCountryCodeUI xx in m_rList)
            {
                if (wUICharSet == xx.UICharset)
                {
                    return xx.GetCellByID(ID);
                }
            }
            return null;
        }
        /// <summary>
        /// nIdx counts cells in the order they were added to the group, not in enum order. An
        /// out-of-range index throws from the List indexer.
        /// </summary>
        public XCountryCodeCell GetCellByIdx(int nIdx, WCUI_CharSet wUICharSet)
        {
            foreach (XCountryCodeUI xx in m_rList)
            {
                if (wUICharSet == xx.UICharset)
                {
                    return xx.GetCellByIdx(nIdx);
                }
            }
            return null;
        }

        /// <summary>
        /// Reverse lookup. It walks every UI charset, takes the display name for strKey in that
        /// charset and compares it with strCountry, ignoring case. The first hit is converted with
        /// WSKernel.UICharsetToRegCharset; if nothing matches, the result is PP_NULL. A charset
        /// with no group yields "", so it only matches an empty strCountry. A null strCountry
        /// throws at ToLower.
        /// </summary>
        public WRECOG_CharSet GetCharsetByCountryStrAKey(string strKey, string strCountry)
        {
            int nTotalSize = Enum.GetValues(typeof(WCUI_CharSet)).Length;
            for (int i = 0; i < nTotalSize; i++)
            {
                WCUI_CharSet ui = (WCUI_CharSet)Enum.GetValues(typeof(WCUI_CharSet)).GetValue(i);
                string strTest = GetStringByKey(strKey, ui).ToLower();
                if (strTest == strCountry.ToLower())
                {
                    return WSKernel.UICharsetToRegCharset(ui);
                }
            }
            return WRECOG_CharSet.PP_NULL;
        }
        /// <summary>
        /// Indexes the array Enum.GetValues returns, which is sorted by underlying value rather
        /// than by declaration.
        /// </summary>
        public strID GetID(int nIdx)
        {
            return (strID)Enum.GetValues(typeof(strID)).GetValue(nIdx);
        }

        public string GetKey(int nIdx)
        {
            return GetKeyByID(GetID(nIdx));
        }

        /// <summary>
        /// Uses the group's prefix match, so a partial country name can still return a key.
        /// </summary>
        public string GetKeyByCountryStringinRegion(string strCountry, WCUI_CharSet wUICharSet)
        {
            foreach (XCountryCodeUI xx in m_rList)
            {
                if (wUICharSet == xx.uiCharSet)
                {
                    return xx.FindKey(strCountry);
                }
            }
            return null;
        }

        /// <summary>
        /// 根据国家key
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="wUICharSet"></param>
        /// <returns></returns>
        public string GetStringByKey(string strKey, WCUI_CharSet wUICharSet)
        {
            foreach (XCountryCodeUI xx in m_rList)
            {
                if (wUICharSet == xx.uiCharSet)
                {
                    return xx.GetString(strKey);
                }
            }
            return "";
        }

        /// <summary>
        /// Converts a recognition charset to a UI charset by comparing their 16-bit values. If
        /// there is no exact match, it retries on the low byte only; for example, a recognition
        /// value of 261 matches a UI value of 5, because 261 % 256 = 5. If both passes fail,
        /// ENGLISH is used.
        /// </summary>
        public string GetStringByKeyInRecogCharset(string strKey, WRECOG_CharSet rCharset)
        {
            int nUI_Count = Enum.GetValues(typeof(WCUI_CharSet)).Length;
            int nInRecog = (ushort)rCharset;
            WCUI_CharSet wUISet = WCUI_CharSet.ENGLISH;
            bool bfind = false;

            for (int i = 0; i < nUI_Count; i++)
            {
                int nInUI = (ushort)(WCUI_CharSet)Enum.GetValues(typeof(WCUI_CharSet)).GetValue(i);
                if (nInRecog == nInUI)
                {
                    wUISet = (WCUI_CharSet) (ushort)nInUI;
                    bfind = true;
                    break;
                }
            }
            if (!bfind)
            {
                for (int i = 0; i < nUI_Count; i++)
                {
                    int nInUI = (ushort)(WCUI_CharSet)Enum.GetValues(typeof(WCUI_CharSet)).GetValue(i);
                    if (nInRecog % 256 == nInUI % 256)
                    {
                        wUISet = (WCUI_CharSet)(ushort)nInUI;
                        bfind = true;
                        break;
                    }
                }
            }

            return GetStringByKey(strKey, wUISet);
        }

        /// <summary>
        /// 一般的显示vector顺序与WSB设计的产品uilanguage的顺序是一致的
        /// 为适应用户的效率，采用枚举顺序的显示，这样用户还可以按照自己的喜好来显示UI
        /// 用户测试组讨论决定：按照产品的次序来呈现
        /// </summary>
        /// <param name="nIdx"></param>
        /// <returns></returns>
        public WCUI_CharSet GetUIByIdx(int nIdx)
        {
            // Uses the same Enum.GetValues ordering as GetCharsetByCountryStrAKey and
            // GetStringByKeyInRecogCharset, so a given index names the same charset in all of
            // them.
            return (WCUI_CharSet)Enum.GetValues(typeof(WCUI_CharSet)).GetValue(nIdx);
        }
    }

    /// <summary>
    /// 用国家的字符串查找不同language下的key
    /// </summary>
    public class XCountryCodeCell
    {
        public string Country
        {
            get;
            set;
        }
        public MLG_COUNTRYCODE.strID ID
        {
            get;
            set;
        }
        public string Key
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the display name, so anything that renders a cell as text shows Country.
        /// </summary>
        public override string ToString()
        {
            return Country;
        }
  
    }

    /// <summary>
    /// 在UI控件中，生成一个UI_ID(Englsih, French, etc) ----- TextValue(text value)与ID -----Value(value value)的字典
    /// 用IDValue去访问DB
    /// </summary>
    public class XCountryCodeUI
    {
        /// <summary>
        /// Read directly by some XCountryCode lookups and through UICharset by others; both give
        /// the same value.
        /// </summary>
        public WCUI_CharSet uiCharSet;

        /// <summary>
        /// Cells are kept in the order they were added; GetCellByIdx and the first-match searches
        /// rely on that order.
        /// </summary>
        private List<XCountryCodeCell> m_rList = new List<XCountryCodeCell>();
        public XCountryCodeUI(WCUI_CharSet ui)
        {
            uiCharSet = ui;
        }

        public WCUI_CharSet UICharset
        {
            get
            {
                return uiCharSet;
            }
        }

        public void Add(MLG_COUNTRYCODE.strID nID, string strKey, string strValue)
        {
            XCountryCodeCell newCell = new XCountryCodeCell();
            newCell.Key = strKey;
            newCell.Country = strValue;
            newCell.ID = nID;

            m_rList.Add(newCell);
        }
        /// <summary>
        /// Returns the key of the first cell whose Country starts with strCountry, so "Ger" finds
        /// "Germany". The comparison is case-sensitive and culture-aware. An empty strCountry
        /// matches the first cell, and a null one throws.
        /// </summary>
        public string FindKey(string strCountry)
        {
            foreach (XCountryCodeCell xx in m_rList)
            {
                if (xx.Country.IndexOf(strCountry) == 0)
                {
                    return xx.Key;
                }
            }
            return null;
        }

        public XCountryCodeCell GetCellByID(MLG_COUNTRYCODE.strID ID)
        {
            foreach (XCountryCodeCell xx in m_rList)
            {
                if (xx.ID == ID)
                {
                    return xx;
                }
            }
            return null;
        }

        public XCountryCodeCell GetCellByIdx(int nIdx)
        {
            return m_rList[nIdx];
        }
        /// <summary>
        /// Compares keys without regard to case, so "FR" finds a cell stored as "fr". Null or empty
        /// keys return the same "" as a missing key, so callers cannot tell these cases apart.
        /// </summary>
        public string GetString(string strKey)
        {
            if (strKey == null)
            {
                return "";
            }
            if (strKey.Length == 0)
            {
                return "";
            }
            foreach (XCountryCodeCell xx in m_rList)
            {
                if (xx.Key.ToLower() == strKey.ToLower())
                {
                    return xx.Country;
                }
            }
            return "";
        }
    }
}
