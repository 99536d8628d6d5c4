using System;
using System.IO;
using System.Text;
using System.Xml;

namespace WSBUtility
{
    /// <summary>
    /// The program's .setting files: XML with a Configuration root, one element per section and,
    /// inside it, one element per key holding the value as text
    /// </summary>
    public static class WCSetting
    {
        private const string ROOT = "Configuration";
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
                XmlDocument doc = new XmlDocument();
                doc.Load(strFile);
                XmlNode key = doc.DocumentElement?.SelectSingleNode(XmlConvert.EncodeLocalName(strSection) + "/" + XmlConvert.EncodeLocalName(strKey));
                if (key != null)
                    strValue = key.InnerText;
            }
        }

        /// <summary>
        /// Writes the value of key in section, adding the file, section or key when missing
        /// </summary>
        public static void SetValue(string strFile, string strSection, string strKey, string strValue)
        {
            lock (m_sLockFlag)
            {
                XmlDocument doc = new XmlDocument();
                if (File.Exists(strFile))
                    doc.Load(strFile);
                else
                {
                    string strDir = Path.GetDirectoryName(strFile);
                    if (!String.IsNullOrEmpty(strDir))
                        Directory.CreateDirectory(strDir);
                    doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
                    doc.AppendChild(doc.CreateElement(ROOT));
                }
                XmlElement section = Child(doc, doc.DocumentElement, XmlConvert.EncodeLocalName(strSection));
                Child(doc, section, XmlConvert.EncodeLocalName(strKey)).InnerText = strValue ?? String.Empty;
                using (XmlTextWriter writer = new XmlTextWriter(strFile, new UTF8Encoding(false)))
                {
                    writer.Formatting = Formatting.Indented;
                    doc.Save(writer);
                }
            }
        }

        private static XmlElement Child(XmlDocument doc, XmlElement parent, string strName)
        {
            XmlElement child = parent[strName];
            if (child == null)
                child = (XmlElement)parent.AppendChild(doc.CreateElement(strName));
            return child;
        }
    }
}
