/*
 * Code-behind for a list option row. It shows a column name in theText and carries a ColumnDefine
 * holding that column's field id, width and alignment.
 */
using System.Windows;
using System.Windows.Controls;

using MiriVio;

using WSBSystem;

namespace WSAUtilityUI
{
    /// <summary>
    /// WSListOptionItem.xaml 的互動邏輯
    /// </summary>
    public partial class WSListOptionItem : UserControl
    {
        public WSListOptionItem()
        {
            InitializeComponent();
            m_ColumnFieldDef = new ColumnDefine();
        }

        ~WSListOptionItem()
        {
            m_ColumnFieldDef = null;
        }

        private ColumnDefine m_ColumnFieldDef
        {
            get;
            set;
        }

        public string Text
        {
            get { return theText.Text; }
            set { theText.Text = value; }
        }

        /// <summary>
        /// Takes effect only when ColumnName is non-empty and FieldID is above zero; otherwise the
        /// text and ColumnDef are left unchanged. For example, SetItem("", id, 80,
        /// TextAlignment.Left) does nothing. ColumnName must not be null, because its Length is
        /// read first.
        /// </summary>
        public void SetItem(string ColumnName, WCFieldID FieldID, uint Width, TextAlignment colAlign)
        {
            if (ColumnName.Length > 0 && FieldID > 0)
            {
                Text = ColumnName;
                if (m_ColumnFieldDef != null)
                {
                    m_ColumnFieldDef.wcField = FieldID;
                    m_ColumnFieldDef.uWidth = Width;
                    m_ColumnFieldDef.colAlign = colAlign;
                }
            }
        }

        /// <summary>
        /// Returns the same ColumnDefine instance that SetItem changes, so a reference held by a
        /// caller also sees later SetItem calls.
        /// </summary>
        public ColumnDefine ColumnDef { get { return m_ColumnFieldDef; } }
    }
}
