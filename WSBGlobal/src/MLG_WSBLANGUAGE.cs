/*
 * Maps names of the strID enum, whose members are numbered 1 to 27 after character sets, back to
 * their enum values.
 */
using System;

namespace WSBGlobal
{
    public class MLG_WSBLANGUAGE
    {
        /// <summary>
        /// Enum.Parse is case-sensitive here and also accepts numeric strings, so "5" yields
        /// PP_CHARSET_JAPANESE and "99" yields an undefined value 99 without reaching the catch. A
        /// null or unknown name lands in the catch.
        /// </summary>
        public static MLG_WSBLANGUAGE.strID GetIDByString(string oneStr)
        {
            try
            {
                return (MLG_WSBLANGUAGE.strID)Enum.Parse(typeof(MLG_WSBLANGUAGE.strID), oneStr);
            }
            catch (Exception)
            {
                return default(MLG_WSBLANGUAGE.strID);//返回無效值
            }
        }

        public enum strID
        {
            PP_CHARSET_CHINESE_AUTO = 1,
            PP_CHARSET_CHINESE_TAIWAN = 2,
            PP_CHARSET_CHINESE_PRC = 3,
            PP_CHARSET_CHINESE_HK = 4,
            PP_CHARSET_JAPANESE = 5,
            PP_CHARSET_KOREAN = 6,
            PP_CHARSET_ENGLISH_AUTO = 7,
            PP_CHARSET_GERMAN_AUTO = 8,
            PP_CHARSET_FRENCH_AUTO = 9,
            PP_CHARSET_ITALIAN_AUTO = 10,
            PP_CHARSET_SPANISH_AUTO = 11,
            PP_CHARSET_SPANISH_MEXICO = 12,
            PP_CHARSET_NORWEGIAN_AUTO = 13,
            PP_CHARSET_HUNGARIAN_AUTO = 14,
            PP_CHARSET_POLISH_AUTO = 15,
            PP_CHARSET_SWEDISH_AUTO = 16,
            PP_CHARSET_DANISH_AUTO = 17,
            PP_CHARSET_FINNISH_AUTO = 18,
            PP_CHARSET_DUTCH_AUTO = 19,
            PP_CHARSET_TURKISH_AUTO = 20,
            PP_CHARSET_PORTUGUESE_AUTO = 21,
            PP_CHARSET_RUSSIAN = 22,
            PP_CHARSET_GREEK = 23,
            PP_CHARSET_CZECH = 24,
            PP_CHARSET_SLOVAK = 25,
            PP_CHARSET_PORTUGUESE_BRAZIL = 26,
            PP_CHARSET_ARABIC = 27
        }
    }
}
