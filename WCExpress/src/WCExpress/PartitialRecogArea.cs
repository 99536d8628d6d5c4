/*
 * Builds, at construction, one string table per language, each mapping area resource IDs such as
 * "IDS_AREA_AUTO" to Chinese display text, and offers a lookup that returns an empty string
 * instead of failing. The constructor runs InitialString, which calls one Init method per table.
 * Each Init method creates its dictionary if it is missing, clears it and adds a fixed set of
 * entries, so rerunning it rebuilds the same contents. GetStringByID does not touch these fields
 * itself: it searches whichever dictionary the caller passes in.
 */
using System.Collections.Generic;

namespace WCExpress
{
    /// <summary>
    /// Holds one private table per language field. Tables differ in size, from a single entry (for
    /// example the Korean, Japanese or Greek tables) to twenty-two entries in the English table.
    /// </summary>
    public class PartitialRecogArea
    {
        /// <summary>
        /// Each table uses the default string comparer, so keys are case-sensitive and must match
        /// exactly, including spelling.
        /// </summary>
        Dictionary<string, string> m_ChineseAreaStrings;
        Dictionary<string, string> m_DanishAreaStrings;
        Dictionary<string, string> m_RussianAreaStrings;
        Dictionary<string, string> m_HungarianAreaStrings;
        Dictionary<string, string> m_TurkishAreaStrings;
        Dictionary<string, string> m_GreekAreaStrings;
        Dictionary<string, string> m_GermanAreaStrings;
        Dictionary<string, string> m_NorwegianAreaStrings;
        Dictionary<string, string> m_CzechAreaStrings;
        Dictionary<string, string> m_SlovakAreaStrings;
        /// <summary>
        /// Explicitly null, which is the same starting value the other fields get by default;
        /// InitJapanAreaStrings replaces it during construction.
        /// </summary>
        Dictionary<string, string> m_JapanAreaStrings = null;
        Dictionary<string, string> m_FrenchAreaStrings;
        Dictionary<string, string> m_PolishAreaStrings;
        Dictionary<string, string> m_SwedishAreaStrings;
        Dictionary<string, string> m_ItalianAreaStrings;
        Dictionary<string, string> m_FinnishAreaStrings;
        Dictionary<string, string> m_EnglishAreaStrings;
        Dictionary<string, string> m_DutchAreaStrings;
        Dictionary<string, string> m_PortugueseAreaStrings;
        Dictionary<string, string> m_BrazilAreaStrings;
        Dictionary<string, string> m_SpanishAreaStrings;
        Dictionary<string, string> m_MexicoAreaStrings;
        Dictionary<string, string> m_KoreanAreaStrings;
        Dictionary<string, string> m_ArabicAreaStrings;

        /// <summary>
        /// Once the constructor returns, every language field holds a filled dictionary.
        /// </summary>
        public PartitialRecogArea()
        {
            InitialString();
        }
        /// <summary>
        /// Looks up strID in the given dictionary and always returns a string. A null dictionary or
        /// a missing key gives "". For example, passing the English table with "IDS_AREA_USA"
        /// returns its stored text, while "IDS_AREA_usa" returns "" because matching is
        /// case-sensitive. A null strID with a non-null dictionary makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public string GetStringByID(Dictionary<string, string> dictionary, string strID)
        {
            // Starts as "" so the null-dictionary path returns an empty string rather than null.
            string strRst = "";
            if (dictionary != null)
            {
                // On a miss, TryGetValue writes null into strRst, so it is reset to "" to keep
                // callers free of null checks.
                if (!dictionary.TryGetValue(strID, out strRst))
                    strRst = "";
                return strRst;
            }
            return strRst;
        }
        /// <summary>
        /// Each Init method writes only its own field, so the call order has no effect on the
        /// resulting contents.
        /// </summary>
        private void InitialString()
        {
            InitChineseAreaString();
            InitDanishAreaString();
            InitRussianAreaStrings();
            InitHungarianAreaStrings();
            InitTurkishAreaStrings();
            InitGreekAreaStrings();
            InitGermanAreaStrings();
            InitNorwegianAreaStrings();
            InitCzechAreaStrings();
            InitSlovakAreaStrings();
            InitJapanAreaStrings();
            InitFrenchAreaStrings();
            InitPolishAreaStrings();
            InitSwedishAreaStrings();
            InitItalianAreaStrings();
            InitFinnishAreaStrings();
            InitEnglishAreaStrings();
            InitDutchAreaStrings();
            InitPortugueseAreaStrings();
            InitBrazilAreaStrings();
            InitSpanishAreaStrings();
            InitMexicoAreaStrings();
            InitKoreanAreaStrings();
            InitArabicAreaStrings();
        }
        /// <summary>
        /// Every Init method follows the same pattern: create the dictionary if null, then clear
        /// and refill it. The second null check always passes after the first block, so the fill
        /// always runs.
        /// </summary>
        private void InitArabicAreaStrings()
        {
            if (null == m_ArabicAreaStrings)
            {
                m_ArabicAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_ArabicAreaStrings)
            {
                // Clearing first matters because Dictionary.Add throws ArgumentException on a
                // duplicate key. Without it, calling the method a second time would fail on the
                // first Add.
                m_ArabicAreaStrings.Clear();
                // Fourteen tables, this one included, begin with "IDS_AREA_AUTO". The Korean,
                // Mexico, Brazil, Portuguese, Japan, Slovak, Czech, Greek, Russian and Chinese
                // tables do not, so looking up that key there yields "".
                m_ArabicAreaStrings.Add("IDS_AREA_AUTO", "自動判斷");
                m_ArabicAreaStrings.Add("IDS_AREA_ARABIC", "阿拉伯");
            }
        }
        /// <summary>
        /// Its only key is "IDS_AREA_Korea", in mixed case, while the English table uses
        /// "IDS_AREA_KOREAN". A lookup must use the exact form stored in the table it searches.
        /// </summary>
        private void InitKoreanAreaStrings()
        {
            if (null == m_KoreanAreaStrings)
            {
                m_KoreanAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_KoreanAreaStrings)
            {
                m_KoreanAreaStrings.Clear();
                m_KoreanAreaStrings.Add("IDS_AREA_Korea", "韓國");
            }
        }
        /// <summary>
        /// Single-entry table. Any key other than "IDS_AREA_Mexico" returns "" from GetStringByID.
        /// </summary>
        private void InitMexicoAreaStrings()
        {
            if (null == m_MexicoAreaStrings)
            {
                m_MexicoAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_MexicoAreaStrings)
            {
                m_MexicoAreaStrings.Clear();
                m_MexicoAreaStrings.Add("IDS_AREA_Mexico", "墨西哥");
            }

        }
        /// <summary>
        /// Two entries: the automatic choice and the Spanish area.
        /// </summary>
        private void InitSpanishAreaStrings()
        {
            if (null == m_SpanishAreaStrings)
            {
                m_SpanishAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_SpanishAreaStrings)
            {
                m_SpanishAreaStrings.Clear();
                m_SpanishAreaStrings.Add("IDS_AREA_AUTO", "自動判斷");
                m_SpanishAreaStrings.Add("IDS_AREA_SPANISH", "西班牙");
            }
        }
        /// <summary>
        /// Single-entry table keyed "IDS_AREA_BRAZIL".
        /// </summary>
        private void InitBrazilAreaStrings()
        {
            if (null == m_BrazilAreaStrings)
            {
                m_BrazilAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_BrazilAreaStrings)
            {
                m_BrazilAreaStrings.Clear();
                m_BrazilAreaStrings.Add("IDS_AREA_BRAZIL", "巴西");
            }

        }
        /// <summary>
        /// Single-entry table keyed "IDS_AREA_PORTUGUESE".
        /// </summary>
        private void InitPortugueseAreaStrings()
        {
            if (null == m_PortugueseAreaStrings)
            {
                m_PortugueseAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_PortugueseAreaStrings)
            {
                m_PortugueseAreaStrings.Clear();
                m_PortugueseAreaStrings.Add("IDS_AREA_PORTUGUESE", "葡萄牙");
            }

        }
        /// <summary>
        /// Two entries: the automatic choice and the Dutch area.
        /// </summary>
        private void InitDutchAreaStrings()
        {
            if (null == m_DutchAreaStrings)
            {
                m_DutchAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_DutchAreaStrings)
            {
                m_DutchAreaStrings.Clear();
                m_DutchAreaStrings.Add("IDS_AREA_AUTO", "自動判斷");
                m_DutchAreaStrings.Add("IDS_AREA_DUTCH", "荷蘭");
            }
        }

        /// <summary>
        /// The largest table, with twenty-two distinct keys. Several of its keys and values also
        /// appear in other tables, but each table is a separate dictionary, so a change here does
        /// not affect them.
        /// </summary>
        private void InitEnglishAreaStrings()
        {
            if (null == m_EnglishAreaStrings)
            {
                m_EnglishAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_EnglishAreaStrings)
            {
                // Within this method every key must be unique, or Add throws during construction
                // and the object is never created.
                m_EnglishAreaStrings.Clear();
                m_EnglishAreaStrings.Add("IDS_AREA_AUTO", "自動判斷");
                m_EnglishAreaStrings.Add("IDS_AREA_CHINA", "中國(簡體)");
                // Keys such as "IDS_AREA_IREA" and "IDS_AREA_SIINGAPORE" are matched literally, so
                // callers must use these exact spellings.
                m_EnglishAreaStrings.Add("IDS_AREA_IREA", "伊拉克");
                m_EnglishAreaStrings.Add("IDS_AREA_IRAN", "伊朗");
                m_EnglishAreaStrings.Add("IDS_AREA_CANADA", "加拿大");
                m_EnglishAreaStrings.Add("IDS_AREA_INDONESIA", "印尼");
                m_EnglishAreaStrings.Add("IDS_AREA_INDIA", "印度");
                m_EnglishAreaStrings.Add("IDS_AREA_TAIWAN", "台灣(繁體)");
                m_EnglishAreaStrings.Add("IDS_AREA_EGYPT", "埃及");
                m_EnglishAreaStrings.Add("IDS_AREA_IRELAND", "愛爾蘭");
                m_EnglishAreaStrings.Add("IDS_AREA_SIINGAPORE", "新加坡");
                m_EnglishAreaStrings.Add("IDS_AREA_JAPAN", "日本");
                m_EnglishAreaStrings.Add("IDS_AREA_THAILAND", "泰國");
                m_EnglishAreaStrings.Add("IDS_AREA_AUSTRALIA", "澳洲");
                m_EnglishAreaStrings.Add("IDS_AREA_USA", "美國");
                m_EnglishAreaStrings.Add("IDS_AREA_UK", "英國");
                m_EnglishAreaStrings.Add("IDS_AREA_SUDAN", "蘇丹");
                m_EnglishAreaStrings.Add("IDS_AREA_ARABIC", "阿拉伯");
                m_EnglishAreaStrings.Add("IDS_AREA_OMAN", "阿曼");
                m_EnglishAreaStrings.Add("IDS_AREA_KOREAN", "韓國");
                m_EnglishAreaStrings.Add("IDS_AREA_HK", "香港(繁體)");
                m_EnglishAreaStrings.Add("IDS_AREA_MALAYSIA", "馬來西亞");
            }
        }
        /// <summary>
        /// Two entries: the automatic choice and the Finnish area.
        /// </summary>
        private void InitFinnishAreaStrings()
        {
            if (null == m_FinnishAreaStrings)
            {
                m_FinnishAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_FinnishAreaStrings)
            {
                m_FinnishAreaStrings.Clear();
                m_FinnishAreaStrings.Add("IDS_AREA_AUTO", "自動判斷");
                m_FinnishAreaStrings.Add("IDS_AREA_FINNISH", "芬蘭");
            }
        }
        /// <summary>
        /// The Italian key is spelled "IDS_AREA_ITALI", and lookups must use that form.
        /// </summary>
        private void InitItalianAreaStrings()
        {
            if (null == m_ItalianAreaStrings)
            {
                m_ItalianAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_ItalianAreaStrings)
            {
                m_ItalianAreaStrings.Clear();
                m_ItalianAreaStrings.Add("IDS_AREA_AUTO", "自動判斷");
                m_ItalianAreaStrings.Add("IDS_AREA_ITALI", "義大利");
            }
        }
        /// <summary>
        /// Two entries: the automatic choice and the Swedish area.
        /// </summary>
        private void InitSwedishAreaStrings()
        {
            if (null == m_SwedishAreaStrings)
            {
                m_SwedishAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_SwedishAreaStrings)
            {
                m_SwedishAreaStrings.Clear();
                m_SwedishAreaStrings.Add("IDS_AREA_AUTO", "自動判斷");
                m_SwedishAreaStrings.Add("IDS_AREA_SWEDISH", "瑞典");
            }
        }
        /// <summary>
        /// Two entries: the automatic choice and the Polish area.
        /// </summary>
        private void InitPolishAreaStrings()
        {
            if (null == m_PolishAreaStrings)
            {
                m_PolishAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_PolishAreaStrings)
            {
                m_PolishAreaStrings.Clear();
                m_PolishAreaStrings.Add("IDS_AREA_AUTO", "自動判斷");
                m_PolishAreaStrings.Add("IDS_AREA_POLISH", "波蘭");
            }
        }
        /// <summary>
        /// Three entries. Besides the French area it includes "IDS_AREA_CANADA", which also appears
        /// in the English table with the same text.
        /// </summary>
        private void InitFrenchAreaStrings()
        {
            if (null == m_FrenchAreaStrings)
            {
                m_FrenchAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_FrenchAreaStrings)
            {
                m_FrenchAreaStrings.Clear();
                m_FrenchAreaStrings.Add("IDS_AREA_AUTO", "自動判斷");
                m_FrenchAreaStrings.Add("IDS_AREA_CANADA", "加拿大");
                m_FrenchAreaStrings.Add("IDS_AREA_FRENCH", "法國");
            }
        }
        /// <summary>
        /// Single-entry table keyed "IDS_AREA_JAPAN", the same key and text as in the English
        /// table.
        /// </summary>
        private void InitJapanAreaStrings()
        {
            if (null == m_JapanAreaStrings)
            {
                m_JapanAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_JapanAreaStrings)
            {
                m_JapanAreaStrings.Clear();
                m_JapanAreaStrings.Add("IDS_AREA_JAPAN", "日本");
            }
        }
        /// <summary>
        /// Single-entry table keyed "IDS_AREA_SLOVAK".
        /// </summary>
        private void InitSlovakAreaStrings()
        {
            if (null == m_SlovakAreaStrings)
            {
                m_SlovakAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_SlovakAreaStrings)
            {
                m_SlovakAreaStrings.Clear();
                m_SlovakAreaStrings.Add("IDS_AREA_SLOVAK", "斯洛伐克");
            }
        }
        /// <summary>
        /// Single-entry table keyed "IDS_AREA_CZECH".
        /// </summary>
        private void InitCzechAreaStrings()
        {
            if (null == m_CzechAreaStrings)
            {
                m_CzechAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_CzechAreaStrings)
            {
                m_CzechAreaStrings.Clear();
                m_CzechAreaStrings.Add("IDS_AREA_CZECH", "捷克");
            }
        }
        /// <summary>
        /// Two entries: the automatic choice and the Norwegian area.
        /// </summary>
        private void InitNorwegianAreaStrings()
        {
            if (null == m_NorwegianAreaStrings)
            {
                m_NorwegianAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_NorwegianAreaStrings)
            {
                m_NorwegianAreaStrings.Clear();
                m_NorwegianAreaStrings.Add("IDS_AREA_AUTO", "自動判斷");
                m_NorwegianAreaStrings.Add("IDS_AREA_NORWEGIAN", "挪威");
            }
        }
        /// <summary>
        /// Three entries: the automatic choice, the German area and "IDS_AREA_SWITZERLAND".
        /// </summary>
        private void InitGermanAreaStrings()
        {
            if (null == m_GermanAreaStrings)
            {
                m_GermanAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_GermanAreaStrings)
            {
                m_GermanAreaStrings.Clear();
                m_GermanAreaStrings.Add("IDS_AREA_AUTO", "自動判斷");
                m_GermanAreaStrings.Add("IDS_AREA_GERMAN", "德國");
                m_GermanAreaStrings.Add("IDS_AREA_SWITZERLAND", "瑞士");
            }
        }
        /// <summary>
        /// Single-entry table keyed "IDS_AREA_GREEK".
        /// </summary>
        private void InitGreekAreaStrings()
        {
            if (null == m_GreekAreaStrings)
            {
                m_GreekAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_GreekAreaStrings)
            {
                m_GreekAreaStrings.Clear();
                m_GreekAreaStrings.Add("IDS_AREA_GREEK", "希臘");
            }
        }
        /// <summary>
        /// Two entries: the automatic choice and the Turkish area.
        /// </summary>
        private void InitTurkishAreaStrings()
        {
            if (null == m_TurkishAreaStrings)
            {
                m_TurkishAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_TurkishAreaStrings)
            {
                m_TurkishAreaStrings.Clear();
                m_TurkishAreaStrings.Add("IDS_AREA_AUTO", "自動判斷");
                m_TurkishAreaStrings.Add("IDS_AREA_TURKISH", "土耳其");
            }
        }
        /// <summary>
        /// Two entries: the automatic choice and the Hungarian area.
        /// </summary>
        private void InitHungarianAreaStrings()
        {
            if (null == m_HungarianAreaStrings)
            {
                m_HungarianAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_HungarianAreaStrings)
            {
                m_HungarianAreaStrings.Clear();
                m_HungarianAreaStrings.Add("IDS_AREA_AUTO", "自動判斷");
                m_HungarianAreaStrings.Add("IDS_AREA_HUNGARIAN", "匈牙利");
            }

        }
        /// <summary>
        /// Single-entry table keyed "IDS_AREA_RUSSIAN".
        /// </summary>
        private void InitRussianAreaStrings()
        {
            if (null == m_RussianAreaStrings)
            {
                m_RussianAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_RussianAreaStrings)
            {
                m_RussianAreaStrings.Clear();
                m_RussianAreaStrings.Add("IDS_AREA_RUSSIAN", "俄羅斯");
            }
        }

        /// <summary>
        /// Named with a singular "String", like the Danish method. It holds three entries and no
        /// "IDS_AREA_AUTO" key.
        /// </summary>
        private void InitChineseAreaString()
        {
            if (null == m_ChineseAreaStrings)
            {
                m_ChineseAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_ChineseAreaStrings)
            {
                m_ChineseAreaStrings.Clear();
                // These three keys and their texts also appear in the English table, where
                // "IDS_AREA_AUTO" is listed alongside them.
                m_ChineseAreaStrings.Add("IDS_AREA_CHINA", "中國(簡體)");
                m_ChineseAreaStrings.Add("IDS_AREA_TAIWAN", "台灣(繁體)");
                m_ChineseAreaStrings.Add("IDS_AREA_HK", "香港(繁體)");
            }
        }
        /// <summary>
        /// Two entries: the automatic choice and the Danish area. This is the last table filled
        /// only by position in the file; InitialString calls it second.
        /// </summary>
        private void InitDanishAreaString()
        {
            if (null == m_DanishAreaStrings)
            {
                m_DanishAreaStrings = new Dictionary<string, string>();
            }
            if (null != m_DanishAreaStrings)
            {
                m_DanishAreaStrings.Clear();
                m_DanishAreaStrings.Add("IDS_AREA_AUTO", "自動判斷");
                m_DanishAreaStrings.Add("IDS_AREA_DANISH", "丹麥");
            }
        }
    }
}
