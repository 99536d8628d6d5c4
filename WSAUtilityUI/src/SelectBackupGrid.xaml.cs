/*
 * Code-behind for the panel that lists the backups a database can be restored from.
 */
using System.Windows.Controls;

namespace WSAUtilityUI
{
    public partial class SelectBackupGrid : UserControl
    {
        public SelectBackupGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Whether the user may pick another backup (off while a restore runs).
        /// </summary>
        public bool IsEnable
        {
            get { return BackuplistBox.IsEnabled; }
            set { BackuplistBox.IsEnabled = value; }
        }
    }
}
