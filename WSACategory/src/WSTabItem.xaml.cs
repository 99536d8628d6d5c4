/*
 * Loads the markup of a control showing two labels side by side in a horizontal panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace WSACategory
{
    /// <summary>
    /// WSTabItem.xaml 的交互逻辑
    /// </summary>
    public partial class WSTabItem : UserControl
    {
        public WSTabItem()
        {
            InitializeComponent();
        }
    }
}
