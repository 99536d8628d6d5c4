using System;
using System.Collections.Generic;

namespace WCExpress
{
    /// <summary>
    /// The string-table half of MLG_WCEXPRESS. The tables are not in the repository, so InitString
    /// starts an empty table and GetStringByID shows each key.
    /// </summary>
    public partial class MLG_WCEXPRESS
    {
        private void InitString(String langIDStr)
        {
            m_LangStrings = new Dictionary<string, string>();
        }
    }
}
