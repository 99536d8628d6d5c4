/*
 * Code-behind for a panel with a status text line above a progress bar. Construction fixes the bar
 * to a 0 to 100 range, turns its count label off, and zeroes the public size and count fields.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;   

using WSAUtilityUI;



namespace WSAUtilityUI
{
    /// <summary>
    /// ProgressGrid.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressGrid : UserControl
    {
        public long filesize;
        public long count; // store count or size
        public ProgressGrid()
        {
            InitializeComponent();
            progressBar.Maximum = 100;
            progressBar.Minimum = 0;
            progressBar.EnableCountLabel(false);
            // Both totals start at zero until a caller sets them.
            filesize = 0;
            count = 0;
        }
        ~ProgressGrid()
        {
        }
    }
}
