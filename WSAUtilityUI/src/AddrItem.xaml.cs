/*
 * Wraps a checkbox whose content is an AddrItemNC and reports that item to the owner's OnAddSelect
 * when checked and to OnDelSelect when unchecked.
 */
using System.Windows.Controls;
using System.Windows;
using MiriVio;

namespace WSAUtilityUI
{
    /// <summary>
    /// AddrItem.xaml 的互動邏輯
    /// </summary>
    public partial class AddrItem : UserControl
    {
        public delegate void AddSelectItem(AddrItemNC item);
        public delegate void DelSelectItem(AddrItemNC item);
        public delegate bool CheckUrlDelegate();

        /// <summary>
        /// The owner assigns these callbacks; while they are null, checking and unchecking only
        /// change the box.
        /// </summary>
        public AddSelectItem OnAddSelect = null;
        public DelSelectItem OnDelSelect = null;
        public CheckUrlDelegate CheckUrl = null;

        public AddrItem()
        {
            InitializeComponent();
            Check.Checked += new RoutedEventHandler(Check_Checked);
            Check.Unchecked += new RoutedEventHandler(Check_Unchecked);
        }

        /// <summary>
        /// Content that is not an AddrItemNC becomes null through the as cast, and the callback
        /// receives that null; null Content sends nothing.
        /// </summary>
        private void Check_Unchecked(object sender, RoutedEventArgs e)
        {
            if(OnDelSelect != null)
            {
                if (Check.Content != null)
                {
                    AddrItemNC addr = Check.Content as AddrItemNC;
                    OnDelSelect(addr);
                }
            }
        }

        private void Check_Checked(object sender, RoutedEventArgs e)
        {
            if (OnAddSelect != null)
            {
                if (Check.Content != null)
                {
                    AddrItemNC addr = Check.Content as AddrItemNC;
                    OnAddSelect(addr);
                }
            }
        }
    }
}
