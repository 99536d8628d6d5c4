/*
 * Looks up text by ID in a table filled for the language given at construction, returning the ID
 * itself when the table or entry is missing.
 */
using System;
using System.Collections.Generic;

namespace WCExpress
{
    public partial class MLG_WCEXPRESS
    {
        Dictionary<string, string> m_LangStrings;

        public MLG_WCEXPRESS(String langIDStr)
        {
            InitString(langIDStr);
        }

        public string GetStringByID(String strID)
        {
            string retStr = "";
            if (m_LangStrings != null)
            {
                if (m_LangStrings.TryGetValue(strID, out retStr))
                {
                    return retStr;
                }
            }

            // Reached when the table is null or lacks the key, so the caller sees the raw ID.
            return strID;
        }


    }
}
