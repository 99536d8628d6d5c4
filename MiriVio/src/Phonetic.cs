/*
 * Phonetic readings and the index letters of the card index bar: Latin, Swedish, hiragana rows,
 * Hangul initial consonants, zhuyin and stroke counts. Readings are computed from what Unicode
 * itself gives: kana, Hangul syllables, zhuyin letters and Latin letters. The reading of a Han
 * character (pinyin, zhuyin, stroke count, kana or Hangul) needs a dictionary that no served
 * package holds, so text that starts with one falls back to the "other" index ('#').
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MiriVio
{
    public static class Phonetic
    {
        public enum Phonetic_Lang
        {
            Japan,
            Korean
        }

        public static readonly char[] English_INDEX = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
        public static readonly char[] Swedish_Index = "ABCDEFGHIJKLMNOPQRSTUVWXYZÅÄÖ".ToCharArray();
        public static readonly char[] Swedish_Index_Without_W = "ABCDEFGHIJKLMNOPQRSTUVXYZÅÄÖ".ToCharArray();
        public static readonly char[] vJAPAN_HIRAGANA = "あかさたなはまやらわ".ToCharArray();
        public static readonly char[] vJamo = "ㄱㄴㄷㄹㅁㅂㅅㅇㅈㅊㅋㅌㅍㅎ".ToCharArray();
        public static readonly char[] vZuhyin = "ㄅㄆㄇㄈㄉㄊㄋㄌㄍㄎㄏㄐㄑㄒㄓㄔㄕㄖㄗㄘㄙㄚㄛㄜㄝㄞㄟㄠㄡㄢㄣㄤㄥㄦㄧㄨㄩ".ToCharArray();
        public static readonly string[] vStoke = MakeStrokeIndex(30);

        //First code point of each hiragana row after あ: か さ た な は ま や ら わ.
        private static readonly int[] m_HiraganaRowStart = { 0x304B, 0x3055, 0x305F, 0x306A, 0x306F, 0x307E, 0x3083, 0x3089, 0x308E };
        //Hangul leading consonants in syllable order; tense consonants share the plain one's index letter.
        private const string m_HangulLead = "ㄱㄱㄴㄷㄷㄹㅁㅂㅂㅅㅅㅇㅈㅈㅊㅋㅌㅍㅎ";

        private static string[] MakeStrokeIndex(int nMax)
        {
            string[] rList = new string[nMax];
            for (int i = 0; i < nMax; i++)
            {
                rList[i] = (i + 1).ToString();
            }
            return rList;
        }

        private static bool IsHiragana(char c)
        {
            return c >= 0x3041 && c <= 0x3096;
        }

        private static bool IsKatakana(char c)
        {
            return c >= 0x30A1 && c <= 0x30F6;
        }

        private static bool IsHangul(char c)
        {
            return (c >= 0xAC00 && c <= 0xD7A3) || (c >= 0x3131 && c <= 0x318E) || (c >= 0x1100 && c <= 0x11FF);
        }

        /// <summary>
        /// Hiragana spelling of kana text (half-width and full-width katakana included), or null
        /// when the text holds anything else than kana, the long-vowel mark, dots and spaces.
        /// </summary>
        private static string ToHiragana(string strInput)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in strInput.Normalize(NormalizationForm.FormKC))
            {
                if (IsKatakana(c))
                {
                    sb.Append((char)(c - 0x60));
                }
                else if (IsHiragana(c) || c == 'ー' || c == '・' || c == ' ' || c == '　')
                {
                    sb.Append(c);
                }
                else
                {
                    return null;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reading candidates of the text: hiragana for Japan, Hangul for Korean. The list is empty
        /// when the text is not written in that script's own letters (see the file header).
        /// </summary>
        public static List<string> ConvertToPhonetic(string strInput, Phonetic_Lang lType, bool bCompany)
        {
            List<string> rList = new List<string>();
            if (string.IsNullOrEmpty(strInput) || strInput.Trim().Length == 0)
            {
                return rList;
            }
            string strReading = null;
            switch (lType)
            {
                case Phonetic_Lang.Japan:
                    strReading = ToHiragana(strInput);
                    break;
                case Phonetic_Lang.Korean:
                    strReading = strInput.Normalize(NormalizationForm.FormC);
                    foreach (char c in strReading)
                    {
                        if (!IsHangul(c) && !char.IsWhiteSpace(c))
                        {
                            strReading = null;
                            break;
                        }
                    }
                    break;
            }
            if (!string.IsNullOrEmpty(strReading))
            {
                rList.Add(strReading.Trim());
            }
            return rList;
        }

        /// <summary>
        /// True when the text holds kana; strKana is then its hiragana reading, or empty when the
        /// text mixes in other letters.
        /// </summary>
        public static bool IsJapanWord(string strInput, out string strKana)
        {
            strKana = "";
            if (string.IsNullOrEmpty(strInput))
            {
                return false;
            }
            bool bKana = false;
            foreach (char c in strInput.Normalize(NormalizationForm.FormKC))
            {
                if (IsHiragana(c) || IsKatakana(c))
                {
                    bKana = true;
                    break;
                }
            }
            if (bKana)
            {
                strKana = ToHiragana(strInput) ?? "";
            }
            return bKana;
        }

        /// <summary>
        /// The pinyin initial of a Han character needs a dictionary, so there is none: returns null
        /// and nIndexType -1.
        /// </summary>
        public static string GetHanpin(string strInput, out int nIndexType)
        {
            nIndexType = -1;
            return null;
        }

        /// <summary>
        /// Zhuyin of the first character: a zhuyin letter gives itself; anything else gives null.
        /// </summary>
        public static string GetZhuyin(string strInput, out int nIndexType)
        {
            nIndexType = -1;
            if (!string.IsNullOrEmpty(strInput) && IsBelongZuhyin(strInput[0]))
            {
                nIndexType = (int)INDEX_TYPE.IT_ZYYIN;
                return strInput.Substring(0, 1);
            }
            return null;
        }

        /// <summary>
        /// Each Hangul syllable replaced by its leading consonant (ㄲ under ㄱ and so on); other
        /// characters stay. nIndexType is IT_HANGUL when the first character is Hangul, else -1.
        /// </summary>
        public static string GetHangulJamo(string strInput, out int nIndexType)
        {
            nIndexType = -1;
            if (string.IsNullOrEmpty(strInput))
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            foreach (char c in strInput.Normalize(NormalizationForm.FormC))
            {
                if (c >= 0xAC00 && c <= 0xD7A3)
                {
                    sb.Append(m_HangulLead[(c - 0xAC00) / 588]);
                }
                else
                {
                    sb.Append(c);
                }
            }
            if (IsHangul(sb[0]))
            {
                nIndexType = (int)INDEX_TYPE.IT_HANGUL;
            }
            return sb.ToString();
        }

        /// <summary>
        /// True for a hiragana or katakana letter; rRow is the head of its row (あ か さ … わ).
        /// </summary>
        public static bool IsBelongJAPAN_HIRAGANA(char c, out char rRow)
        {
            rRow = '\0';
            if (IsKatakana(c))
            {
                c = (char)(c - 0x60);
            }
            if (!IsHiragana(c))
            {
                return false;
            }
            if (c == 'ゔ')
            {
                c = 'う';
            }
            else if (c == 'ゕ' || c == 'ゖ')
            {
                c = 'か';
            }
            int nRow = 0;
            while (nRow < m_HiraganaRowStart.Length && c >= m_HiraganaRowStart[nRow])
            {
                nRow++;
            }
            rRow = vJAPAN_HIRAGANA[nRow];
            return true;
        }

        public static bool IsBelongJamo(char c)
        {
            return Array.IndexOf(vJamo, c) >= 0;
        }

        public static bool IsBelongZuhyin(char c)
        {
            return Array.IndexOf(vZuhyin, c) >= 0;
        }

        public static bool IsBelongStoke(string strStroke)
        {
            return Array.IndexOf(vStoke, strStroke) >= 0;
        }

        /// <summary>
        /// The stroke count of a Han character needs a dictionary, so there is none: returns -1.
        /// </summary>
        public static int GetStrokes(string strInput)
        {
            return -1;
        }

        /// <summary>
        /// Swedish index letter of the first character: Å, Ä and Ö keep their own letters, Æ and Ø
        /// go with Ä and Ö, Ü with Y, W with V when IsWsortAsV is set (the index bar then has no
        /// W), and other accented letters with their base letter. nIndex
        /// is the letter's place in Swedish_Index, or -1 with a null result.
        /// </summary>
        public static string GetSwedishIndex(string strInput, out int nIndex)
        {
            nIndex = -1;
            if (string.IsNullOrEmpty(strInput))
            {
                return null;
            }
            char c = char.ToUpperInvariant(strInput.Normalize(NormalizationForm.FormC)[0]);
            switch (c)
            {
                case 'Æ':
                    c = 'Ä';
                    break;
                case 'Ø':
                    c = 'Ö';
                    break;
                case 'Ü':
                    c = 'Y';
                    break;
                case 'Å':
                case 'Ä':
                case 'Ö':
                    break;
                case 'W':
                    if (XGlobalStorage.GetGlobalX() != null && XGlobalStorage.GetGlobalX().IsWsortAsV)
                    {
                        c = 'V';
                    }
                    break;
                default:
                    c = c.ToString().Normalize(NormalizationForm.FormD)[0];
                    break;
            }
            nIndex = Array.IndexOf(Swedish_Index, c);
            return nIndex >= 0 ? c.ToString() : null;
        }
    }
}
