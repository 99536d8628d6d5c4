/*
 * Describes one column: the WCFieldID it shows, its width and its text alignment. Its name is set
 * only by SetName and returned by ToString. Because the name is private, XmlSerializer skips it
 * when writing or reading this class.
 */
using System.Windows;
using MiriVio;

namespace WSBSystem
{
    public class ColumnDefine
    {
        public WCFieldID wcField;
        public uint uWidth;
        public TextAlignment colAlign;
        private string m_Name;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it leaves uWidth at 0.
        /// </summary>
        public ColumnDefine()
        {
            wcField = default(WCFieldID);
        }

        public ColumnDefine(WCFieldID fieldID, uint width)
        {
            wcField = fieldID;
            uWidth = width;
            colAlign = TextAlignment.Left;
        }

        public void SetName(string strName)
        {
            m_Name = strName;
        }

        public override string ToString()
        {
            return m_Name;
        }
    }
}
