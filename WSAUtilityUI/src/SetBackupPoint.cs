/*
 * Code-behind for the backup-point naming panel; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace WSAUtilityUI
{
    public partial class SetBackupPoint : UserControl
    {
        public SetBackupPoint()
        {
            InitializeComponent();
        }
    }
}
