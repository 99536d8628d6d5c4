/*
 * Holds an ordered list of character-set entries for recognition and maps positions in it to
 * kernel charset IDs. SetRegIDbyCharSetID appends entries after WSKernel.CheckRowCharsetIDValidate
 * converts the raw ID. The indexer and GetLangID read entries back by position, returning null or
 * PP_NULL past the end. CheckRowCharsetIDValidateAry applies the same validation to a whole array
 * and keeps only IDs that do not map to zero.
 */
using System;
using System.Collections.Generic;
using MiriVio;

namespace WSBGlobal
{
    public class WSKernelSet
    {
        private List<WSCharSet> m_aryCharSet = new List<WSCharSet>();

        public int LangCount
        {
            get
            {
                if (m_aryCharSet == null)
                {
                    return 0;
                }
                return m_aryCharSet.Count;
            }
        }

        /// <summary>
        /// Indices at or past LangCount give null, but a negative index still reaches the list and
        /// throws.
        /// </summary>
        public WSCharSet this[int nIdx]
        {
            get
            {
                if (nIdx < LangCount)
                {
                    return m_aryCharSet[nIdx];
                }
                return null;
            }
        }

        //Prebuilt 全支援 CharacterSet
        //Auto Language by ID 轉 Kernel CharSetID
        //用在自動辨識語言後决定要再找那一種CharacterSet下去辨識
        public WRECOG_CharSet GetLangID(int nIdx)
        {
            if (m_aryCharSet != null && nIdx < m_aryCharSet.Count)
            {
                return m_aryCharSet[nIdx].uID;
            }
            return WRECOG_CharSet.PP_NULL;
        }

        //設定辨識時要使用的RegID，用在還沒Load CharSetTable時Add CharSet到List的時候
        public void SetRegIDbyCharSetID(ushort uCharSetID, string strName)
        {
            if (m_aryCharSet == null) m_aryCharSet = new List<WSCharSet>();
            WSCharSet sCharSet = new WSCharSet();
            sCharSet.uID = WSKernel.CheckRowCharsetIDValidate(uCharSetID);
            // An ID that validates to zero is still added, just without a name, so positions stay
            // aligned with the order of calls.
            if ((ushort)sCharSet.uID > 0)
            {
                sCharSet.Name = strName;
            }
            m_aryCharSet.Add(sCharSet);
        }

        //檢查多個RecogCharset 是否都正確
        public static WRECOG_CharSet[] CheckRowCharsetIDValidateAry(ushort[] aryAutoRegID)
        {
            // Valid IDs are packed to the front in their input order and the array is then
            // trimmed; for example, three inputs where only the middle one maps to zero give a
            // two-element result. A null input throws.
            WRECOG_CharSet[] rAry = new WRECOG_CharSet[aryAutoRegID.Length];
            int nIsValidCount = 0;
            for (int i = 0; i < aryAutoRegID.Length; i++)
            {
                WRECOG_CharSet rRecog = WSKernel.CheckRowCharsetIDValidate(aryAutoRegID[i]);
                if ((ushort)rRecog != 0)
                {
                    rAry[nIsValidCount] = rRecog;
                    nIsValidCount++;
                }
            }
            Array.Resize(ref rAry, nIsValidCount);

            return rAry;
        }



    }
}
