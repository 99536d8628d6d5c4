using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WSBUtility
{
    /// <summary>
    /// The program's .setting files: text files of [section] headers and key=value lines
    /// </summary>
    public static class WCSetting
    {
        private static object m_sLockFlag = new object();

        /// <summary>
        /// Reads the value of key in section; an empty string when the file, section or key is missing
        /// </summary>
        public static void GetValue(string strFile, string strSection, string strKey, out string strValue)
        {
            strValue = String.Empty;
            lock (m_sLockFlag)
            {
                if (!File.Exists(strFile))
                    return;
                List<string> lines = new List<string>(File.ReadAllLines(strFile, Encoding.UTF8));
                int index = FindKey(lines, strSection, strKey, out int iSectionEnd);
                if (index >= 0)
                    strValue = lines[index].Substring(lines[index].IndexOf('=') + 1);
            }
        }

        /// <summary>
        /// Writes the value of key in section, adding the file, section or key when missing
        /// </summary>
        public static void SetValue(string strFile, string strSection, string strKey, string strValue)
        {
            lock (m_sLockFlag)
            {
                List<string> lines = File.Exists(strFile) ? new List<string>(File.ReadAllLines(strFile, Encoding.UTF8)) : new List<string>();
                string strLine = strKey + "=" + strValue;
                int index = FindKey(lines, strSection, strKey, out int iSectionEnd);
                if (index >= 0)
                    lines[index] = strLine;
                else if (iSectionEnd >= 0)
                    lines.Insert(iSectionEnd, strLine);
                else
                {
                    lines.Add("[" + strSection + "]");
                    lines.Add(strLine);
                }
                string strDir = Path.GetDirectoryName(strFile);
                if (!String.IsNullOrEmpty(strDir))
                    Directory.CreateDirectory(strDir);
                File.WriteAllLines(strFile, lines, Encoding.UTF8);
            }
        }

        /// <summary>
        /// Line index of key in section, or -1; iSectionEnd is the index after the section's last key line, or -1 without the section
        /// </summary>
        private static int FindKey(List<string> lines, string strSection, string strKey, out int iSectionEnd)
        {
            iSectionEnd = -1;
            bool bInSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string strLine = lines[i].Trim();
                if (strLine.StartsWith("[") && strLine.EndsWith("]"))
                {
                    bInSection = String.Equals(strLine.Substring(1, strLine.Length - 2).Trim(), strSection, StringComparison.OrdinalIgnoreCase);
                    if (bInSection)
                        iSectionEnd = i + 1;
                    continue;
                }
                if (!bInSection)
                    continue;
                int pos = strLine.IndexOf('=');
                if (pos < 0)
                    continue;
                if (String.Equals(strLine.Substring(0, pos).Trim(), strKey, StringComparison.OrdinalIgnoreCase))
                    return i;
                iSectionEnd = i + 1;
            }
            return -1;
        }
    }
}
