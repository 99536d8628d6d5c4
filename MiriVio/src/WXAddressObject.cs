/*
 * Holds one postal address as street, city, state, zip and country parts, together with a
 * recognition charset, an address format and a country key, and keeps the country text in step
 * with the key. Country names and keys are looked up in the shared country table from
 * XGlobalStorage.GetGlobalX(). SetCountryKey and SetCountryCode store the key and then its name in
 * the current charset, and the RegCharSet setter renames the country whenever the charset changes.
 * FromKernelString fills the parts from newline-separated text, after which CheckAddrFmt settles
 * Fmt with help from KernelAddressPhone. The output methods pass the parts to KernelAddressPhone,
 * choosing which ones by the global AddressDisplay rule, and the URL methods percent-encode the
 * result.
 */
using System.Collections.Generic;
using System;
using WSBUtility;

namespace MiriVio
{
    /// <summary>
    /// The public fields can be written directly, bypassing the lookups done by the country and
    /// RegCharSet setters, so strCountry and strCountryCode can disagree when set that way.
    /// </summary>
    public class WXAddressObject
    {
        /// <summary>
        /// Zero means no charset chosen yet. SetCountryString replaces zero with a default before
        /// looking up the country.
        /// </summary>
        public WRECOG_CharSet m_RegCharset;
        public string strCountry ;
        /// <summary>
        /// The country key. strCountry is derived from it by SetCountryCode and by the RegCharSet
        /// setter.
        /// </summary>
        public string strCountryCode;
        public virtual string Street { get; set; }
        public virtual string city { get; set; }
        public virtual string state { get; set; }
        public virtual string zip { get; set; }

        /// <summary>
        /// Getting returns strCountry. Setting first tries SetCountryString, which stores the
        /// matching key and the localized name. Only when that fails, including for null or empty
        /// text, is the value stored as given, and strCountryCode is then left unchanged.
        /// </summary>
        public virtual string country
        {
            get
            {
                return strCountry;
            }
            set
            {
                if (!SetCountryString(value))
                {
                    strCountry = value;
                }
            }
        }

        public virtual ADDR_FMT Fmt { get; set; }

        public WRECOG_CharSet RegCharSet
        {
            get
            {
                return m_RegCharset;
            }

            // Changing the charset also replaces strCountry with the name of the current
            // strCountryCode in the new charset, so free text stored by the country setter is lost
            // here.
            set
            {
                m_RegCharset = value;
                strCountry = XGlobalStorage.GetGlobalX().CountryCode.GetStringByKeyInRecogCharset(strCountryCode, m_RegCharset);
            }
        }

        /// <summary>
        /// Resolves a country name to a key in three steps: the region of the current charset's UI
        /// language, then English, then the OS language table. An English match switches the
        /// charset to English auto and the format to AF_USA before the key is set, so the stored
        /// name comes out in English. On success CheckAddressFmtByKernel rechecks the format and
        /// true is returned. Null or empty input, or no match anywhere, returns false.
        /// </summary>
        public bool SetCountryString(string strCountry)
        {
            if (string.IsNullOrEmpty(strCountry))
            {
                return false;
            }
            // An unset charset becomes the recognition charset for the CHINESE_TC UI language.
            // This runs the RegCharSet setter, which also rewrites strCountry, and it stays set
            // even if the lookup below fails.
            if (RegCharSet == 0)
            {
                RegCharSet = WSKernel.UICharsetToRegCharset(WCUI_CharSet.CHINESE_TC);
            }
            if (RegCharSet != 0)
            {
                WCUI_CharSet eUI = WSKernel.RegCharsetToUICharset(RegCharSet);
                string strCountryKeyInRegion = XGlobalStorage.GetGlobalX().CountryCode.GetKeyByCountryStringinRegion(strCountry, eUI);
                if (string.IsNullOrEmpty(strCountryKeyInRegion))
                {
                    strCountryKeyInRegion = XGlobalStorage.GetGlobalX().CountryCode.GetKeyByCountryStringinRegion(strCountry, WCUI_CharSet.ENGLISH);
                    if (strCountryKeyInRegion != null)
                    {
                        RegCharSet = WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO;
                        Fmt = ADDR_FMT.AF_USA;
                    }
                }
                if (!string.IsNullOrEmpty(strCountryKeyInRegion))
                {
                    // SetCountryKey runs after any charset change above, so the name it stores is
                    // in the final charset.
                    SetCountryKey(strCountryKeyInRegion);
                }
                else
                {
                    string strCountryKeyInOS = XGlobalStorage.GetGlobalX().GetCountryIDByLanguageTable(strCountry);
                    if (!string.IsNullOrEmpty(strCountryKeyInOS))
                    {
                        SetCountryKey(strCountryKeyInOS);
                    }
                    else
                        return false;
                }
                CheckAddressFmtByKernel();
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// Returns entry nIdx of the shared country table as listed for the UI language of
        /// RegCharSet.
        /// </summary>
        public XCountryCodeCell GetCountryKeyCell(int nIdx)
        {
            WCUI_CharSet eUI = WSKernel.RegCharsetToUICharset(RegCharSet);
            XCountryCode XCC = GetCC();
            return XCC.GetCellByIdx(nIdx, eUI);
        }

        XCountryCode GetCC()
        {
            return XGlobalStorage.GetGlobalX().CountryCode;
        }

        /// <summary>
        /// Null or empty keys are ignored. Otherwise the key is turned into an ID and back through
        /// SetCountryCode, so the stored key is whatever the table gives for that ID.
        /// </summary>
        public void SetCountryKey(string strKey)
        {
            if (!string.IsNullOrEmpty(strKey))
            {
                MLG_COUNTRYCODE.strID ID = XCountryCode.GetIDbyKey(strKey);
                SetCountryCode(ID);
            }
        }

        /// <summary>
        /// Works like SetCountryString, but searches only the region of regFindCharset and never
        /// touches Fmt. The charset is set before the key so that the stored name is in that
        /// charset. With a zero charset, empty text or no match, nothing changes and false is
        /// returned.
        /// </summary>
        public bool SetCountryStringbyCharset(string strCountry, WRECOG_CharSet regFindCharset)
        {
            if (regFindCharset != 0)
            {
                if (!string.IsNullOrEmpty(strCountry))
                {
                    WCUI_CharSet eUI = WSKernel.RegCharsetToUICharset(regFindCharset);
                    string strKey = XGlobalStorage.GetGlobalX().CountryCode.GetKeyByCountryStringinRegion(strCountry, eUI);
                    if (!string.IsNullOrEmpty(strKey))
                    {
                        RegCharSet = regFindCharset;
                        SetCountryKey(strKey);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stores the key for the ID, then the name of that key in the current RegCharSet.
        /// </summary>
        public void SetCountryCode(MLG_COUNTRYCODE.strID strID)
        {
            strCountryCode = XCountryCode.GetKeyByID(strID);
            strCountry = XGlobalStorage.GetGlobalX().CountryCode.GetStringByKeyInRecogCharset(strCountryCode, RegCharSet);
        }

        /// <summary>
        /// The size of the shared table, the same for every instance.
        /// </summary>
        public int CountryCodeCount
        {
            get
            {
                return XGlobalStorage.GetGlobalX().CountryCode.CountryCount;
            }
        }

        /// <summary>
        /// Lets KernelAddressPhone choose Fmt from the parts, the current Fmt, the country ID and
        /// two language IDs. One language ID comes from RegCharSet and one from the current thread
        /// culture's LCID, so the same address can get a different format under another culture.
        /// </summary>
        void CheckAddressFmtByKernel()
        {
            WSCard.KernelLangID nKernelLangID = WSCard.GetKernelLangIDbyRecogID(RegCharSet);
            WCSystem_CharSet nSystemLangID = KernelAddressPhone.GetSystemLangIDByOSLangID(System.Threading.Thread.CurrentThread.CurrentCulture.LCID);
            MLG_COUNTRYCODE.strID nCountryID = XCountryCode.GetIDbyKey(strCountryCode);
            Fmt = KernelAddressPhone.GetAddressFormatID(
                Street,
                city,
                state,
                zip,
                country,
                Fmt,
                nCountryID,
                nKernelLangID,
                nSystemLangID);
        }

        /// <summary>
        /// Only Fmt is set. RegCharSet starts at zero and every text part at null, so IsValidate is
        /// false until a part is set.
        /// </summary>
        public WXAddressObject()
        {
            Fmt = ADDR_FMT.AF_NONE;
        }

        /// <summary>
        /// Returns every ADDR_FMT value except zero, in the order Enum.GetValues returns them.
        /// </summary>
        public List<ADDR_FMT> GetAllAddrFmt() {
            List<ADDR_FMT> arrFmt = new List<ADDR_FMT>();
            int nAddrFmtCount = Enum.GetValues(typeof(ADDR_FMT)).Length;
            for (int i = 0; i < nAddrFmtCount; i++) {
                ADDR_FMT nFmt = (ADDR_FMT)Enum.GetValues(typeof(ADDR_FMT)).GetValue(i);
                if (nFmt == 0) {
                    continue;
                } else {
                    arrFmt.Add(nFmt);
                }
            }
            return arrFmt;
        }

        /// <summary>
        /// Chinese charsets map to AF_TAIWAN, Korean to AF_KOREA, Japanese to AF_JAPAN and English
        /// auto to AF_USA. The long European and user list gives AF_EUROPE, the same result as the
        /// default, so any other charset also yields AF_EUROPE.
        /// </summary>
        public static ADDR_FMT GetAddrFmtByCharSet(WRECOG_CharSet wCharSet) {
            ADDR_FMT nRes = ADDR_FMT.AF_USA;
            switch (wCharSet) {
                case WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_PRC:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_HK:
                    nRes = ADDR_FMT.AF_TAIWAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_KOREAN:
                    nRes = ADDR_FMT.AF_KOREA;
                    break;
                case WRECOG_CharSet.PP_CHARSET_JAPANESE:
                    nRes = ADDR_FMT.AF_JAPAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_USER1:
                case WRECOG_CharSet.PP_CHARSET_USER2:
                case WRECOG_CharSet.PP_CHARSET_USER3:
                case WRECOG_CharSet.PP_CHARSET_USER4:
                case WRECOG_CharSet.PP_CHARSET_USER5:
                case WRECOG_CharSet.PP_CHARSET_USER6:
                case WRECOG_CharSet.PP_CHARSET_UNICODE:
                case WRECOG_CharSet.PP_CHARSET_OLDGERWAN:
                case WRECOG_CharSet.PP_CHARSET_ARABIC:
                case WRECOG_CharSet.PP_CHARSET_BULGARIAN:
                case WRECOG_CharSet.PP_CHARSET_CATALAN_AUTO:
                case WRECOG_CharSet.PP_CHARSET_CATALAN_SPAIN:
                case WRECOG_CharSet.PP_CHARSET_CZECH:
                case WRECOG_CharSet.PP_CHARSET_DANISH_AUTO:
                case WRECOG_CharSet.PP_CHARSET_DANISH_DENMARK:
                case WRECOG_CharSet.PP_CHARSET_GERMAN_AUTO:
                case WRECOG_CharSet.PP_CHARSET_GERMAN_GERMANY:
                case WRECOG_CharSet.PP_CHARSET_GREEK:
                case WRECOG_CharSet.PP_CHARSET_HEBREW:
                case WRECOG_CharSet.PP_CHARSET_CROATIAN:
                case WRECOG_CharSet.PP_CHARSET_HUNGARIAN_AUTO:
                case WRECOG_CharSet.PP_CHARSET_ICELAND:
                case WRECOG_CharSet.PP_CHARSET_ITALIAN_AUTO:
                case WRECOG_CharSet.PP_CHARSET_ITALIAN_ITALY:
                case WRECOG_CharSet.PP_CHARSET_LATVIAN:
                case WRECOG_CharSet.PP_CHARSET_LITHUANIAN:
                case WRECOG_CharSet.PP_CHARSET_DUTCH_AUTO:
                case WRECOG_CharSet.PP_CHARSET_NORWEGIAN_AUTO:
                case WRECOG_CharSet.PP_CHARSET_POLISH_AUTO:
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_AUTO:
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_BRAZIL:
                case WRECOG_CharSet.PP_CHARSET_RHAETO_ROMANCE:
                case WRECOG_CharSet.PP_CHARSET_RUSSIAN:
                case WRECOG_CharSet.PP_CHARSET_SERBIAN_LATIN:
                case WRECOG_CharSet.PP_CHARSET_SLOV:
                case WRECOG_CharSet.PP_CHARSET_SPANISH_AUTO:
                case WRECOG_CharSet.PP_CHARSET_SWEDISH_AUTO:
                case WRECOG_CharSet.PP_CHARSET_TURKISH:
                case WRECOG_CharSet.PP_CHARSET_UKRAINIAN:
                case WRECOG_CharSet.PP_CHARSET_ESTONIAN:
                case WRECOG_CharSet.PP_CHARSET_FARSI:
                case WRECOG_CharSet.PP_CHARSET_RUMANIAN:
                case WRECOG_CharSet.PP_CHARSET_SLOVENIAN:
                case WRECOG_CharSet.PP_CHARSET_FINNISH_AUTO:
                case WRECOG_CharSet.PP_CHARSET_FRENCH_AUTO:
                case WRECOG_CharSet.PP_CHARSET_FRENCH_FRANCE:
                    nRes = ADDR_FMT.AF_EUROPE;
                    break;
                case WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO:
                    nRes = ADDR_FMT.AF_USA;
                    break;
                default:
                    nRes = ADDR_FMT.AF_EUROPE;
                    break;
            }
            return nRes;
        }

        /// <summary>
        /// Fills the parts from kernel output and sets the charset and format; null or empty text
        /// changes nothing. With bEnglish the charset and format are forced to English auto and
        /// AF_USA. Otherwise the format comes from rChar, and a Chinese rChar is narrowed to Taiwan
        /// or PRC when rChineseOutput names one of those. CheckAddrFmt runs last because it reads
        /// the parts.
        /// </summary>
        public void FromKernelString(string strKernelString, WRECOG_CharSet rChar , bool bEnglish, WRECOG_CharSet rChineseOutput)
        {
            if (strKernelString == null)
            {
                return;
            }
            if (strKernelString.Length == 0)
            {
                return;
            }
            if (!bEnglish)
            {
                Fmt = GetAddrFmtByCharSet(rChar);
                // Setting the charset renames strCountry from the key already stored. A key found
                // in the text, if any, replaces it below.
                RegCharSet = rChar;
                if (RegCharSet == WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO ||
                   RegCharSet == WRECOG_CharSet.PP_CHARSET_CHINESE_HK ||
                   RegCharSet == WRECOG_CharSet.PP_CHARSET_CHINESE_PRC ||
                   RegCharSet == WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN)
                {
                    switch (rChineseOutput)
                    {
                        case WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN:
                            RegCharSet = WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN;
                            break;
                        case WRECOG_CharSet.PP_CHARSET_CHINESE_PRC:
                            RegCharSet = WRECOG_CharSet.PP_CHARSET_CHINESE_PRC;
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                Fmt = ADDR_FMT.AF_USA;
                RegCharSet = WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO;
            }
            string[] strSplit = new string[1];
            strSplit[0] = "\n";
            // StringSplitOptions.None keeps empty lines, so a blank line still holds its position.
            // "A\nB\n\nD" gives street A, city B, an empty state and zip D, and leaves the country
            // key as it was. A part with no line keeps its old value, lines after the fifth are
            // ignored, and a "\r" before a newline stays in its part.
            string[] strAddrArr = strKernelString.Split(strSplit, StringSplitOptions.None);
            int nNowInsertIdx = 0;
            foreach (string strField in strAddrArr)
            {
                switch (nNowInsertIdx)
                {
                    case 0:
                        Street = strField;
                        break;
                    case 1:
                        city = strField;
                        break;
                    case 2:
                        state = strField;
                        break;
                    case 3:
                        zip = strField;
                        break;
                    case 4:
                        // The fifth line is a country key, not a name, so it goes through
                        // SetCountryKey rather than the country setter.
                        SetCountryKey(strField);
                        break;
                    default:
                        break;
                }
                ++nNowInsertIdx;
            }

            CheckAddrFmt();
        }

        /// <summary>
        /// For the Taiwan, Japan and Korea formats, falls back to AF_USA when
        /// WSUtility.IsBelongAsia is false for all five parts; other formats are left as they are.
        /// The kernel check always runs afterwards and may change Fmt again.
        /// </summary>
        public void CheckAddrFmt()
        {
            bool bCheckAsia = false;
            switch (Fmt)
            {
                case ADDR_FMT.AF_TAIWAN:
                case ADDR_FMT.AF_JAPAN:
                case ADDR_FMT.AF_KOREA:
                    if (WSBUtility.WSUtility.IsBelongAsia(Street))
                    {
                        bCheckAsia = true;
                    }
                    else if (WSBUtility.WSUtility.IsBelongAsia(city))
                    {
                        bCheckAsia = true;
                    }
                    else if (WSBUtility.WSUtility.IsBelongAsia(state))
                    {
                        bCheckAsia = true;
                    }
                    else if (WSBUtility.WSUtility.IsBelongAsia(zip))
                    {
                        bCheckAsia = true;
                    }
                    else if (WSBUtility.WSUtility.IsBelongAsia(country))
                    {
                        bCheckAsia = true;
                    }
                    break;
                default:
                    bCheckAsia = true;
                    break;
            }
            if (!bCheckAsia)
            {
                Fmt = ADDR_FMT.AF_USA;
            }
            CheckAddressFmtByKernel();
        }

        /// <summary>
        /// True when any of the five parts is not null. An empty string counts as present.
        /// </summary>
        public bool IsValidate()
        {
            if (Street != null ||
                city != null ||
                state != null ||
                zip != null ||
                country != null
               )
            {
                return true;
            }
         
            return false;
        }

        /// <summary>
        /// Diagnostic text listing every part, the format, the country key and the raw charset.
        /// </summary>
        public string ToDetailString()
        {
            return "s=" + Street +
                " c=" + city +
                " s=" + state +
                " z=" + zip +
                " c=" + country +
                " FMT=" + Fmt +
                " CCCode=" + strCountryCode +
                "regcharset=" + m_RegCharset;
        }

        /// <summary>
        /// Returns street, city and state only, in the current format, whatever the display rule.
        /// </summary>
        public string GetAddrStrNoZipNoCountry() {
            MLG_COUNTRYCODE.strID nCountryCode = XCountryCode.GetIDbyKey(strCountryCode);
            return GetAddrStrNoCountryByFmt(Fmt, false);
        }

        /// <summary>
        /// Zip is always left out. The country follows the global AddressDisplay rule: never shown,
        /// hidden for one configured country, or always shown.
        /// </summary>
        public string GetAddrStrNoZip()
        {
            MLG_COUNTRYCODE.strID nCountryCode = XCountryCode.GetIDbyKey(strCountryCode);
            string strResult = "";
            switch(XGlobalStorage.GetGlobalX().AddressDisplay.Rule)
            {
                case COUNTRY_IN_ADDRESS_DISPLAY.CIAD_NOCOUNTRY:
                    return GetAddrStrNoCountryByFmt(Fmt, false);
                case COUNTRY_IN_ADDRESS_DISPLAY.CIAD_ONE_COUNTRY_NOT_DISPLAY:
                    return GetAddrStrWithoutOneCountryByFmt(Fmt, XGlobalStorage.GetGlobalX().AddressDisplay.CountryKey ,false);
                case COUNTRY_IN_ADDRESS_DISPLAY.CIAD_WITH_COUNTRY:
                default:
                    return GetAddrStrByFmt(Fmt, false);
            }
        }
        
        /// <summary>
        /// Omitted parts are passed to KernelAddressPhone as empty strings, not null.
        /// </summary>
        public string GetAddrStrNoCountryByFmt(ADDR_FMT af, bool bWithZip = true)
        {
            MLG_COUNTRYCODE.strID nCountryCode = XCountryCode.GetIDbyKey(strCountryCode);
            string strResult = "";
            if (bWithZip)
            {
                strResult = KernelAddressPhone.GetFullAddress(Street,
                city,
                state,
                zip,
                "",
                af);
            }
            else
            {
                strResult = KernelAddressPhone.GetFullAddress(Street,
                city,
                state,
                "",
                "",
                af);
            }
            return strResult;
        }
        
        /// <summary>
        /// The country is hidden only when this address's key maps to the same ID as the one given.
        /// Otherwise the country text is passed on.
        /// </summary>
        public string GetAddrStrWithoutOneCountryByFmt(ADDR_FMT af,MLG_COUNTRYCODE.strID ID , bool bWithZip = true)
        {
            MLG_COUNTRYCODE.strID nCountryCode = XCountryCode.GetIDbyKey(strCountryCode);
            string strCountryDisplay = "";
            if(nCountryCode == ID)
            {
                strCountryDisplay = "";
            }
            else
            {
                strCountryDisplay = country;
            }
            string strResult = "";
            if (bWithZip)
            {
                strResult = KernelAddressPhone.GetFullAddress(Street,
                city,
                state,
                zip,
                strCountryDisplay,
                af);
            }
            else
            {
                strResult = KernelAddressPhone.GetFullAddress(Street,
                city,
                state,
                "",
                strCountryDisplay,
                af);
            }
            return strResult;
        }
        
        /// <summary>
        /// Passes all five parts in the given format, leaving out the zip when bWithZip is false.
        /// </summary>
        public string GetAddrStrByFmt(ADDR_FMT af, bool bWithZip = true)
        {
            MLG_COUNTRYCODE.strID nCountryCode = XCountryCode.GetIDbyKey(strCountryCode);
            string strResult = "";
            if (bWithZip)
            {
                strResult = KernelAddressPhone.GetFullAddress(Street,
                city,
                state,
                zip,
                country,
                af);
            }
            else
            {
                strResult = KernelAddressPhone.GetFullAddress(Street,
                city,
                state,
                "",
                country,
                af);
            }
            return strResult;
        }

        /// <summary>
        /// Percent-encodes every UTF-8 byte, letters and spaces included, so "A é" gives
        /// "%41%20%C3%A9". Returns null for null and an empty string for empty input.
        /// </summary>
        string GetUTF8(string strSource)
        {
            string strResult = "";
            if (strSource != null)
            {
                byte[] bytearr = System.Text.Encoding.UTF8.GetBytes(strSource);
                foreach (byte b in bytearr)
                {
                    string s = "%" + b.ToString("X2");
                    strResult += s;
                }
            }
            else
            {
                return null;
            }
            return strResult;
        }

        /// <summary>
        /// The address as one line for a map search.
        /// </summary>
        public string toGoogleAddress()
        {
            return KernelAddressPhone.GetGoogleMapAddress(Street, city, state, zip, country, Fmt);
        }

        /// <summary>
        /// The query is the one-line map address encoded byte by byte. A null address appends
        /// nothing after the base.
        /// </summary>
        public string ToGoogleURL()
        {
            return "https://www.google.com/maps/search/?api=1&query=" + GetUTF8(toGoogleAddress());
        }

        /// <summary>
        /// Uses the same encoded address as ToGoogleURL, passed as the address parameter of a Baidu
        /// geocoder page.
        /// </summary>
        public string ToBaiduURL()
        {
            return "https://api.map.baidu.com/geocoder?output=html&address=" + GetUTF8(toGoogleAddress());
        }

        /// <summary>
        /// The text stored in the database's value column: the whole address with zip and country.
        /// </summary>
        public string ToDBString()
        {
            // Uses the current Fmt and ignores the display rule.
            return GetAddrStrByFmt(Fmt);
        }

        /// <summary>
        /// Follows the same display rule as GetAddrStrNoZip, but with the zip included.
        /// </summary>
        public override string ToString()
        {
            switch (XGlobalStorage.GetGlobalX().AddressDisplay.Rule)
            {
                case COUNTRY_IN_ADDRESS_DISPLAY.CIAD_NOCOUNTRY:
                    return GetAddrStrNoCountryByFmt(Fmt);
                case COUNTRY_IN_ADDRESS_DISPLAY.CIAD_ONE_COUNTRY_NOT_DISPLAY:
                    return GetAddrStrWithoutOneCountryByFmt(Fmt, XGlobalStorage.GetGlobalX().AddressDisplay.CountryKey );
                case COUNTRY_IN_ADDRESS_DISPLAY.CIAD_WITH_COUNTRY:
                default:
                    return GetAddrStrByFmt(Fmt);
            }
        }
    }

}
