/*
 * Code-behind for a row with a label and a backup checkbox defined in XAML.
 */
namespace WSAUtilityUI
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class BackupCheckGrid : System.Windows.Controls.UserControl
    {
        public BackupCheckGrid()
        {
            this.InitializeComponent();
        }
    }
}
