/*
 * Maps the names of translation-language enum members to text from the "WSBTRANSLATELANGUAGE.MLG"
 * table of the system object. The indexer turns a key into its integer position in the enum
 * through GetIDByString and passes that number to GetUIString. The key comes back unchanged when
 * the table returns null or empty, and an empty string comes back when GetSystem() yields null.
 */
using System;
using System.Windows;

namespace WSAUtilityUI
{
    //------------------------------------------------------------------------------
    // Begin MLG Class
    //------------------------------------------------------------------------------

    public class MLG_WSBTRANSLATELANGUAGE
    {
        //------------------------------------------------------------------------------
        // Begin ID enum
        //------------------------------------------------------------------------------
        public enum strID
        {
            /// <summary>
            /// Only the first member is numbered, so each following member's ID is one more than
            /// the one above: PPTRANSLATION_LANG_ENGLISH is 13 and PPTRANSLATION_LANG_URDU is 72.
            /// Inserting or reordering a member shifts every later ID and so the text fetched for
            /// it.
            /// </summary>
            PPTRANSLATION_LANG_AFRIKAANS = 1,
            PPTRANSLATION_LANG_ALBANIAN,
            PPTRANSLATION_LANG_ARABIC,
            PPTRANSLATION_LANG_BELARUSIAN,
            PPTRANSLATION_LANG_BULGARIAN,
            PPTRANSLATION_LANG_CATALAN,
            PPTRANSLATION_LANG_CHINESE_SIMPLIFIED,
            PPTRANSLATION_LANG_CHINESE_TRADITIONAL,
            PPTRANSLATION_LANG_CROATIAN,
            PPTRANSLATION_LANG_CZECH,
            PPTRANSLATION_LANG_DANISH,
            PPTRANSLATION_LANG_DUTCH,
            PPTRANSLATION_LANG_ENGLISH,
            PPTRANSLATION_LANG_ESTONIAN,
            PPTRANSLATION_LANG_FILIPINO,
            PPTRANSLATION_LANG_FINNISH,
            PPTRANSLATION_LANG_FRENCH,
            PPTRANSLATION_LANG_GALICIAN,
            PPTRANSLATION_LANG_GERMAN,
            PPTRANSLATION_LANG_GREEK,
            PPTRANSLATION_LANG_HEBREW,
            PPTRANSLATION_LANG_HINDI,
            PPTRANSLATION_LANG_HUNGARIAN,
            PPTRANSLATION_LANG_ICELANDIC,
            PPTRANSLATION_LANG_INDONESIAN,
            PPTRANSLATION_LANG_IRISH,
            PPTRANSLATION_LANG_ITALIAN,
            PPTRANSLATION_LANG_JAPANESE,
            PPTRANSLATION_LANG_KOREAN,
            PPTRANSLATION_LANG_LATVIAN,
            PPTRANSLATION_LANG_LITHUANIAN,
            PPTRANSLATION_LANG_MACEDONIAN,
            PPTRANSLATION_LANG_MALAY,
            PPTRANSLATION_LANG_MALTESE,
            PPTRANSLATION_LANG_NORWEGIAN,
            PPTRANSLATION_LANG_PERSIAN,
            PPTRANSLATION_LANG_POLISH,
            PPTRANSLATION_LANG_PORTUGUESE,
            PPTRANSLATION_LANG_ROMANIAN,
            PPTRANSLATION_LANG_RUSSIAN,
            PPTRANSLATION_LANG_SERBIAN,
            PPTRANSLATION_LANG_SLOVAK,
            PPTRANSLATION_LANG_SLOVENIAN,
            PPTRANSLATION_LANG_SPANISH,
            PPTRANSLATION_LANG_SWAHILI,
            PPTRANSLATION_LANG_SWEDISH,
            PPTRANSLATION_LANG_THAI,
            PPTRANSLATION_LANG_TURKISH,
            PPTRANSLATION_LANG_UKRAINIAN,
            PPTRANSLATION_LANG_VIETNAMESE,
            PPTRANSLATION_LANG_WELSH,
            PPTRANSLATION_LANG_YIDDISH,
            /// <summary>
            /// The alphabetical run stops at YIDDISH (52) and a second run starts here at 53;
            /// appending new languages after the last member leaves all existing IDs unchanged.
            /// </summary>
            PPTRANSLATION_LANG_ARMENIAN,
            PPTRANSLATION_LANG_AZERBAIJANI,
            PPTRANSLATION_LANG_BASQUE,
            PPTRANSLATION_LANG_BENGALI,
            PPTRANSLATION_LANG_BOSNIAN,
            PPTRANSLATION_LANG_CEBUANO,
            PPTRANSLATION_LANG_ESPERANTO,
            PPTRANSLATION_LANG_GEORGIAN,
            PPTRANSLATION_LANG_GUJARATI,
            PPTRANSLATION_LANG_HAITIANCREOLE,
            PPTRANSLATION_LANG_HMONG,
            PPTRANSLATION_LANG_JAVANESE,
            PPTRANSLATION_LANG_KANNADA,
            PPTRANSLATION_LANG_KHMER,
            PPTRANSLATION_LANG_LAO,
            PPTRANSLATION_LANG_LATIN,
            PPTRANSLATION_LANG_MARATHI,
            PPTRANSLATION_LANG_TAMIL,
            PPTRANSLATION_LANG_TELUGU,
            PPTRANSLATION_LANG_URDU,
        }
        //------------------------------------------------------------------------------
        // End ID enum
        //------------------------------------------------------------------------------

        //------------------------------------------------------------------------------
        // Begin GetIDByString Method
        //------------------------------------------------------------------------------
        public static strID GetIDByString(string oneStr)
        {
            try
            {
                // Parse matches member names case-sensitively and also takes digits, so "13" and
                // "PPTRANSLATION_LANG_ENGLISH" both yield 13, while "200" yields 200 even though
                // no member has that value.
                strID eID = (strID)Enum.Parse(typeof(strID), oneStr);
                return eID;
            }
            catch (Exception)
            {
                // Null, blank or unrecognised names end here; the 0 returned lies below the first
                // member, which starts at 1.
                return 0;
            }
        }
        //------------------------------------------------------------------------------
        // End GetIDByString Method
        //------------------------------------------------------------------------------

        //------------------------------------------------------------------------------
        // Begin Default Index Item
        //------------------------------------------------------------------------------
        public string this[string strKey]
        {
            get
            {
                // The parse runs before the null check on the system object, so its cost is paid
                // even when no text can be fetched.
                strID eID = GetIDByString(strKey);
                if (WSBSystem.WSSystem.GetSystem() != null)
                {
                    // An unknown key reaches the table as ID 0, so whatever non-empty text entry 0
                    // holds is returned instead of the key.
                    string strRet = WSBSystem.WSSystem.GetSystem().GetUIString("WSBTRANSLATELANGUAGE.MLG", (int)eID);
                    if (string.IsNullOrEmpty(strRet))
                    {
                        // A missing entry shows the raw member name, e.g.
                        // "PPTRANSLATION_LANG_THAI" when entry 47 is empty.
                        return strKey;
                    }
                    else
                        return strRet;
                }
                else
                    return "";
            }
        }
        //------------------------------------------------------------------------------
        // End Default Index Item
        //------------------------------------------------------------------------------
    } // End MLG Class
    //------------------------------------------------------------------------------
    // End MLG Class
    //------------------------------------------------------------------------------
} // End namespace WSAUtilityUI
