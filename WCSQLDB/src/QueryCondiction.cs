using System;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace WCSQLDB
{
    /// <summary>
    /// A WHERE condition on CardView, or a whole SELECT that GetCardNumber runs as it is.
    /// Values that DBLayer puts in go in as parameters whose names carry the value in hex, so the
    /// text stays runnable after callers join it with more text through ToString.
    /// </summary>
    public class QueryCondiction
    {
        private static readonly Regex s_Param = new Regex("@q[0-9A-F]*");
        private readonly string m_strSQL;

        public QueryCondiction(string strSQL)
        {
            m_strSQL = strSQL;
        }

        internal QueryCondiction(string strSQL, bool bCardSet) : this(strSQL)
        {
            IsCardSet = bCardSet;
        }

        /// <summary>Whether the text is already a condition on ContactID, as a binding makes.</summary>
        internal bool IsCardSet { get; }

        public override string ToString()
        {
            return m_strSQL;
        }

        internal static string Param(object value)
        {
            byte[] buf = Encoding.UTF8.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            return "@q" + BitConverter.ToString(buf).Replace("-", "");
        }

        internal static void Bind(SqliteCommand cmd)
        {
            foreach (Match m in s_Param.Matches(cmd.CommandText))
            {
                if (cmd.Parameters.Contains(m.Value))
                    continue;
                byte[] buf = new byte[(m.Value.Length - 2) / 2];
                for (int i = 0; i < buf.Length; i++)
                    buf[i] = Convert.ToByte(m.Value.Substring(2 + i * 2, 2), 16);
                cmd.Parameters.AddWithValue(m.Value, Encoding.UTF8.GetString(buf));
            }
        }
    }
}
