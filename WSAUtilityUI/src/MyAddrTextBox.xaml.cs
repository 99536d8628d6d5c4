/*
 * Pairs a title label with a text box whose text the wizard reads as a personal address.
 */
using System.Windows;
using System.Windows.Controls;

namespace WSAUtilityUI
{
    /// <summary>
    /// MyAddrTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class MyAddrTextBox : UserControl
    {
        public MyAddrTextBox()
        {
            InitializeComponent();
        }
    }
}
