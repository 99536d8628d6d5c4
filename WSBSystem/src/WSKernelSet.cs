/*
 * Holds an ordered list of character-set entries, each made from a validated ID and an optional
 * name. Entries are appended one per SetRegIDbyCharSetID call and read back by position through
 * the indexer or GetLangID.
 */
using System;
using System.Collections.Generic;
using MiriVio;
using WSBUtility;

namespace WSBSystem
{
	/// <summary>
	/// A collection of WSCharSet objects.
	/// </summary>
	public class WSKernelSet
	{
		#region Constructors and destructors
		public WSKernelSet()
		{
		}

		#endregion
		
		#region Private members

        List<WSCharSet> m_aryCharSet = new List<WSCharSet>();
		#endregion

		#region Public member methods
        public int LangCount
        {
            get
            {
                if (m_aryCharSet == null)
                    return 0;
                return m_aryCharSet.Count;
            }
        }

        public WSCharSet this[int nIdx]
        {
            get
            {
                // Only the upper bound is checked, and an index at or past the end gives null
                // instead of throwing.
                if (nIdx < LangCount)
                {
                    return m_aryCharSet[nIdx];
                }
                else
                    return null;
            }
        }

        public WRECOG_CharSet GetLangID(int nIdx)
        {
            if (m_aryCharSet != null)
            {
                if (nIdx < m_aryCharSet.Count)
                    return m_aryCharSet[nIdx].uID;
            }

            // An out-of-range index returns the default value of WRECOG_CharSet, so callers cannot
            // tell it from a stored default ID.
            return default(WRECOG_CharSet);
        }
        public void SetRegIDbyCharSetID(ushort uCharSetID, string strName)
        {
            if (m_aryCharSet == null)
            {
                m_aryCharSet = new List<WSCharSet>();
            }
            WSCharSet cs = new WSCharSet();
            // The raw ID is passed through WSKernel's check first, and only the result is stored.
            cs.uID = WSKernel.CheckRowCharsetIDValidate(uCharSetID);
            if (cs.uID > 0)
            {
                cs.Name = strName;
            }

            // The entry is appended even when the checked ID is 0. It then has no name but still
            // counts in LangCount.
            m_aryCharSet.Add(cs);
        }
        #endregion
    }
}
