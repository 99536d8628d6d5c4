/*
 * Blank information panel: a wrapping text block above a check box, with only the generated layout
 * initialised here.
 */
using System.Windows;
using System.Windows.Controls;
using WSBSystem;

namespace WSAUtilityUI
{
    /// <summary>
    /// InformationGrid.xaml 的互動邏輯
    /// </summary>
    public partial class InformationGrid : UserControl
    {
        public InformationGrid()
        {
            InitializeComponent();
        }
    }
}
