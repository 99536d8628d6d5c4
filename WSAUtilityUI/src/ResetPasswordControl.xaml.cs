/*
 * Loads the three-row password form (current, new and confirm boxes) from its XAML and adds no
 * checks of its own.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace WSAUtilityUI
{
    /// <summary>
    /// ResetPasswordControl.xaml 的交互逻辑
    /// </summary>
    public partial class ResetPasswordControl : UserControl
    {
        public ResetPasswordControl()
        {
            InitializeComponent();
        }
    }
}
