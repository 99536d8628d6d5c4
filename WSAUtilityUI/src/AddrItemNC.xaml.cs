/*
 * Holds one address's display fields, its alternate address strings and an ID.
 */
using System.Windows.Controls;
using System;

namespace WSAUtilityUI
{
    /// <summary>
    /// AddrItemNC.xaml 的互動邏輯
    /// </summary>
    public partial class AddrItemNC : UserControl
    {
        // 搜尋google用
        public string GoogleAddr = null;
        // 儲存時不包含地址台灣，避免地址格式相同
        public string NoCountryAddr = null;
        public Guid ItemID;

        public AddrItemNC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Joins the title and the full address with one space, e.g. "Office" and "12 Main St" give
        /// "Office 12 Main St".
        /// </summary>
        public override string ToString()
        {
            string szText = AddrTitle.Text + " ";

            szText += FullAddr.Text;

            return szText;
        }
    }
}
