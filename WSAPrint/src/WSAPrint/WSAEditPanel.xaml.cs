/*
 * Code-behind for a user control whose markup is an empty Grid; construction only loads that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using WSABaseUI;
using WSBSystem;

namespace WSAPrint
{
    /// <summary>
    /// WSAEditPanel.xaml 的交互逻辑
    /// </summary>
    public partial class WSAEditPanel : UserControl
    {
        public WSAEditPanel()
        {
            InitializeComponent();
        }
    }
}
