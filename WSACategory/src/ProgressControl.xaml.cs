/*
 * Loads the markup of a control that stacks an action label, a progress bar and a status label.
 */
using System.Windows;
using System.Windows.Controls;

namespace WSACategory
{
    /// <summary>
    /// ProgressControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressControl : UserControl
    {
        public ProgressControl ()
        {
            InitializeComponent();
        }
    }
}
