/*
 * Maps string IDs to text for the language passed to the constructor, returning the ID itself when
 * no table is loaded or the ID has no entry.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace WCExpress
{
    public partial class MLG_COUNTRYCODELANG
    {
        private Dictionary<string, string> m_LangStrings = null;
        public MLG_COUNTRYCODELANG(string langIDStr)
        {
            InitString(langIDStr);
        }

        public string GetStringByID(string strID)
        {
            string strRet = "";
            if (m_LangStrings != null && m_LangStrings.TryGetValue(strID, out strRet))
                return strRet;

            // Reached for a null table or a missing key, so an unknown ID "X" comes back as "X".
            return strID;
        }
    }
}
