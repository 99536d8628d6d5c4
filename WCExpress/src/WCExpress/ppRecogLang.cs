/*
 * Links recognition-language selection indices to charset codes and display names. The
 * RecogLangStr values 1 to 27 act as the indices. Their names are also the keys used in
 * PartitialRecogLang, so a name is found through ToString(). SetLang must run first: it builds
 * both the charset table and the string source. Until it runs, every lookup returns 0 or "".
 * GetRecogLangID maps an index to a charset, and GetSelectionIndexByCharSet maps a charset back to
 * its index.
 */
using System;
using System.Collections.Generic;

namespace WCExpress
{
    public class PPRecogLang
    {
        /// <summary>
        /// Created anew by each SetLang call, so the display names follow the UI language in effect
        /// at that time.
        /// </summary>
        private PartitialRecogLang partitalRecogLang = null;

        /// <summary>
        /// Key is a RecogLangStr value (1 to 27), value is the matching WRECOG_CharSet cast to
        /// UInt16.
        /// </summary>
        private Dictionary<int, UInt16> m_partitalRecogLangID = null;

        /// <summary>
        /// The numbers double as selection indices and have no gaps, which
        /// GetSelectionIndexByCharSet needs for its scan. Each name must equal a key in
        /// PartitialRecogLang.
        /// </summary>
        public enum RecogLangStr
        {
            IDS_PARTRECOG_CHINESE_TAIWAN = 1,
            IDS_PARTRECOG_CHINESE_CHINA = 2,
            IDS_PARTRECOG_CHINESE_HK = 3,
            IDS_PARTRECOG_ENGLISH = 4,
            IDS_PARTRECOG_GERMAN = 5,
            IDS_PARTRECOG_FRENCH = 6,
            IDS_PARTRECOG_ITALIAN = 7,
            IDS_PARTRECOG_SPANISH = 8,
            IDS_PARTRECOG_NORWEGIAN = 9,
            IDS_PARTRECOG_HUNGARIAN = 10,
            IDS_PARTRECOG_POLISH = 11,
            IDS_PARTRECOG_SWEDISH = 12,
            IDS_PARTRECOG_DANISH = 13,
            IDS_PARTRECOG_FINNISH = 14,
            IDS_PARTRECOG_DUTCH = 15,
            IDS_PARTRECOG_TURKISH = 16,
            IDS_PARTRECOG_RUSSIAN = 17,
            IDS_PARTRECOG_PORTUGUESE = 18,
            IDS_PARTRECOG_GREEK = 19,
            IDS_PARTRECOG_SPANISH_MEXICO = 20,
            IDS_PARTRECOG_PORTUGUESE_BRAZIL = 21,
            IDS_PARTRECOG_CZECH = 22,
            IDS_PARTRECOG_SLOVAK = 23,
            IDS_PARTRECOG_JAPANESE = 24,
            IDS_PARTRECOG_KOREAN = 25,
            IDS_PARTRECOG_ARABIC = 26,
            IDS_PARTRECOG_THAI = 27,
        };

        /// <summary>
        /// Returns 0 when SetLang has not run or the index has no entry, for example index 0 or 28.
        /// Index 5 returns the GERMAN_AUTO charset.
        /// </summary>
        public UInt16 GetRecogLangID(int langID)
        {
            UInt16 uLangID = 0;
            if (m_partitalRecogLangID != null)
            {
                m_partitalRecogLangID.TryGetValue(langID, out uLangID);
                return uLangID;
            }

            return uLangID;

        }


        /// <summary>
        /// The enum name is used as the string key. For example, IDS_PARTRECOG_GERMAN looks up the
        /// "IDS_PARTRECOG_GERMAN" entry. An undefined value such as 99 turns into "99", which
        /// matches no key, so "" is returned.
        /// </summary>
        public string GetRecogLangString(RecogLangStr langID)
        {
            if (partitalRecogLang != null)
            {
                return partitalRecogLang.GetStringByID(langID.ToString());
            }
            return "";
        }


        /// <summary>
        /// Scans indices from 0 to Count inclusive and returns the first index whose charset
        /// matches. With 27 entries, i runs 0..27, and index 0 never matches.
        /// PP_CHARSET_GERMAN_AUTO gives 5. If nothing matches, the result is 0, which no entry
        /// uses, so 0 means "not found". The scan works only while the keys stay contiguous from 1.
        /// </summary>
        public int GetSelectionIndexByCharSet(MiriVio.WRECOG_CharSet charset)
        {
            UInt16 uLangID = 0;
            if (m_partitalRecogLangID != null)
            {
                for (int i = 0; i <= m_partitalRecogLangID.Count; i++)
                {

                    if (m_partitalRecogLangID.TryGetValue(i, out uLangID))
                    {
                        if ((UInt16)charset == uLangID)
                        {
                            return i;
                        }
                    }
                }
            }

            return 0;
        }

        public void SetLang()
        {
            // Rebuilt here so the names reflect the UI language at the time of this call.
            partitalRecogLang = new PartitialRecogLang();
            if (m_partitalRecogLangID == null)
            {
                m_partitalRecogLangID = new Dictionary<int, UInt16>();
            }
            // Clearing makes repeat calls safe, because Add would throw on keys already present.
            m_partitalRecogLangID.Clear();
            // Entries are added in a different order from the enum, but dictionary lookups by key
            // do not depend on insertion order.
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_CHINESE_CHINA)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_CHINESE_PRC);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_CHINESE_TAIWAN)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_CHINESE_HK)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_CHINESE_HK);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_ENGLISH)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_GERMAN)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_GERMAN_AUTO);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_FRENCH)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_FRENCH_AUTO);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_ITALIAN)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_ITALIAN_AUTO);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_SPANISH)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_SPANISH_AUTO);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_NORWEGIAN)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_NORWEGIAN_AUTO);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_HUNGARIAN)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_HUNGARIAN_AUTO);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_POLISH)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_POLISH_AUTO);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_SWEDISH)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_SWEDISH_AUTO);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_DANISH)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_DANISH_AUTO);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_FINNISH)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_FINNISH_AUTO);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_DUTCH)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_DUTCH_AUTO);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_TURKISH)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_TURKISH_AUTO);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_RUSSIAN)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_RUSSIAN);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_PORTUGUESE)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_PORTUGUESE_AUTO);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_GREEK)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_GREEK);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_SPANISH_MEXICO)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_SPANISH_MEXICO);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_PORTUGUESE_BRAZIL)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_PORTUGUESE_BRAZIL);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_CZECH)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_CZECH);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_SLOVAK)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_SLOVAK);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_JAPANESE)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_JAPANESE);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_KOREAN)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_KOREAN);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_ARABIC)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_ARABIC);
            m_partitalRecogLangID.Add(((int)(RecogLangStr.IDS_PARTRECOG_THAI)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_THAILAND);
        }
    }
}
