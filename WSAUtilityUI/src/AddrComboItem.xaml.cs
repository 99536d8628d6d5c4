/*
 * Shows one address choice inside the address dropdown, with a button that reports the card ID, a
 * title and the address text through OnAddAddress. It can also switch its two column widths to
 * Auto and back.
 */
using System.Windows.Controls;
using System.Windows;
using MiriVio;

namespace WSAUtilityUI
{
    /// <summary>
    /// AddrComboItem.xaml 的互動邏輯
    /// </summary>
    public partial class AddrComboItem : UserControl
    {
        public delegate void AddAddrDelegate(string szCardID, string szTitle, string szAddr);

        public AddAddrDelegate OnAddAddress = null;

        private GridLength m_TextLength = GridLength.Auto;
        private GridLength m_ButtonLength = GridLength.Auto;

        public AddrComboItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The title is the card's first name, plus ":" and the button's Tag string when that is
        /// set. For example, name Office and Tag Work give "Office:Work"; an empty name list starts
        /// the title empty.
        /// </summary>
        private void AddTextBtn_Click(object sender, RoutedEventArgs e)
        {
            if(OnAddAddress != null)
            {
                if (Tag != null && sender != null)
                {
                    WSCard card = Tag as WSCard;
                    Button btn = sender as Button;
                    string szAddrName = "";

                    if (card != null && btn != null)
                    {
                        if ( card.Name.Count > 0)
                            szAddrName = card.Name[0].Name;

                        if(btn.Tag != null)
                        {
                            string szAddrType = btn.Tag as string;
                            if(!string.IsNullOrEmpty(szAddrType))
                                szAddrName += ":" + szAddrType;
                        }

                        OnAddAddress(card.CardID, szAddrName, AddrText.Text);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the current widths before forcing Auto, and FixWidth restores them. Calls must
        /// alternate, since a second UnFixWidth would save Auto over the stored widths.
        /// </summary>
        public void UnFixWidth()
        {
            m_TextLength = ColDef.ColumnDefinitions[0].Width;
            m_ButtonLength = ColDef.ColumnDefinitions[1].Width;

            ColDef.ColumnDefinitions[0].Width = GridLength.Auto;
            ColDef.ColumnDefinitions[1].Width = GridLength.Auto;
        }

        public void FixWidth()
        {
            ColDef.ColumnDefinitions[0].Width = m_TextLength;
            ColDef.ColumnDefinitions[1].Width = m_ButtonLength;
        }
    }
}
