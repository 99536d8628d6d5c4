/*
 * Print-range picker: a titled combo box offers the current-card and current-category ranges and
 * reports each new choice to the system's event object as a PrintRange value. The title and both
 * item names are read from the WSAPrint.mlg string table by their MLG_WSAPRINT ids. When
 * WSSystem.GetSystem() returns null, nothing is filled or wired, so the combo stays empty and
 * sends nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using WSBSystem;
using WSBGlobal;

namespace WSAPrint
{
    /// <summary>
    /// PreSelCombo.xaml 的交互逻辑
    /// </summary>
    public partial class PreSelCombo : UserControl
    {
        public PreSelCombo()
        {
            this.InitializeComponent();

            if (WSSystem.GetSystem() != null)
            {
                ComboTitle.Foreground = System.Windows.Media.Brushes.White;
                ComboTitle.FontSize = 18;
                ComboTitle.Text = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_PRINT_RANGE);

                this.Initial();
                // Subscribed only after Initial, so the default selection made there sends no
                // notification; only later changes reach NotifyPrintRangeChange.
                PrintRangeCombo.SelectionChanged += new SelectionChangedEventHandler(this.PrintRangeCombo_SelectionChanged);
            }
        }
        /// <summary>
        /// Initials this instance.
        /// </summary>
        private void Initial()
        {
            PrintRangeCombo.Items.Clear();
            PrintRangeItem itemCurrent = new PrintRangeItem(WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_SELECT_CARD), Sel_Range.SEL_CURRENT);
            PrintRangeItem itemCategory = new PrintRangeItem(WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_SELECT_CATEGORY), Sel_Range.SEL_CATEGORY);

            PrintRangeCombo.Items.Add(itemCurrent);
            PrintRangeCombo.Items.Add(itemCategory);
            // Index 0 is the current-card item, which makes the current item the default range.
            PrintRangeCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// 选择项改变时的处理
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void PrintRangeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PrintRangeCombo.Items.Count > 0)
            {
                // Each Sel_Range maps to one PrintRange; SEL_ALL is handled here although Initial
                // adds no item carrying it.
                switch (((PrintRangeItem)PrintRangeCombo.SelectedItem).Range)
                {
                    case Sel_Range.SEL_ALL:
                        WSSystem.GetSystem().GetEvent().NotifyPrintRangeChange(PrintRange.PRINT_ALL);
                        break;
                    case Sel_Range.SEL_CATEGORY:
                        WSSystem.GetSystem().GetEvent().NotifyPrintRangeChange(PrintRange.PRINT_SEL_CATEGORY);
                        break;
                    case Sel_Range.SEL_CURRENT:
                        WSSystem.GetSystem().GetEvent().NotifyPrintRangeChange(PrintRange.PRINT_SEL_CURRENT);
                        break;
                }
            }
        }
    }
}
