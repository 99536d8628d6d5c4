/*
 * Code-behind for a user control whose markup is an empty Grid; the constructor only loads that
 * markup and adds no behaviour of its own.
 */
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using WSABaseUI;
using WSBSystem;

namespace WSAPrint
{
    /// <summary>
    /// WSAPrintLeftPanel.xaml 的交互逻辑
    /// </summary>
    public partial class WSAPrintLeftPanel : UserControl
    {
        public WSAPrintLeftPanel()
        {
            InitializeComponent();
        }
    }
}
