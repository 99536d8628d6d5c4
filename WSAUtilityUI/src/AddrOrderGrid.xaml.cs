/*
 * Lets the user reorder the route addresses in a list with Up and Down buttons, one selected entry
 * at a time. The selection handler enables each button only when a move in that direction is
 * possible. Each move removes the entry, reinserts it one place over, reselects it and renumbers
 * every entry's index label.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using MiriVio;
using WSBSystem;

using WSBUtility;

namespace WSAUtilityUI
{
    /// <summary>
    /// AddrOrderGrid.xaml 的交互逻辑
    /// </summary>
    public partial class AddrOrderGrid : UserControl
    {
        #region 构造函数
        public AddrOrderGrid()
        {
            InitializeComponent();
            AddrList.SelectionChanged += new SelectionChangedEventHandler(AddrList_SelectionChanged);
            ActionScript.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 176);
        }
        #endregion

        /// <summary>
        /// Up is disabled on the first entry and Down on the last; with no selection both are
        /// disabled.
        /// </summary>
        private void AddrList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int nIndex = AddrList.SelectedIndex;
            if (AddrList.SelectedItem != null)
            {
                if (nIndex > 0)
                    UpBtn.IsEnabled = true;
                else
                    UpBtn.IsEnabled = false;

                if (nIndex == AddrList.Items.Count - 1)
                    DownBtn.IsEnabled = false;
                else
                    DownBtn.IsEnabled = true;
            }
            else
            {
                UpBtn.IsEnabled = false;
                DownBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Writes "1.", "2." and so on into each AddrItemNC's index text, padding numbers below 10
        /// with three spaces and larger ones with one. Every entry must be a ListBoxItem or the
        /// loop's cast throws; entries without an AddrItemNC still use up a number.
        /// </summary>
        private void ReOrderListIndex()
        {
            int addrIndex = 1;
            foreach (ListBoxItem item in AddrList.Items)
            {
                if (item.Content is AddrItemNC)
                {
                    AddrItemNC addrItem = item.Content as AddrItemNC;
                    if (addrIndex >= 10)
                        addrItem.AddrIndex.Text = addrIndex.ToString() + ". ";
                    else
                        addrItem.AddrIndex.Text = addrIndex.ToString() + ".   ";
                }
                addrIndex++;
            }
        }

        /// <summary>
        /// Removing the entry clears the selection, so it is reselected after the insert. Example:
        /// the entry at index 3 is reinserted at 2.
        /// </summary>
        private void UpBtn_Click(object sender, RoutedEventArgs e)
        {
            int nIndex = AddrList.SelectedIndex;
           
            // Single Selection
            if (AddrList.SelectedItem != null && nIndex > 0)
            {
                object selectedItem = AddrList.SelectedItem;
                AddrList.Items.Remove(selectedItem);
                AddrList.Items.Insert(nIndex - 1, selectedItem);
                AddrList.SelectedItem = selectedItem;

                ReOrderListIndex();
                AddrList.ScrollIntoView(selectedItem);
            }
        }

        /// <summary>
        /// Mirrors UpBtn_Click; the bound check keeps the last entry in place.
        /// </summary>
        private void DownBtn_Click(object sender, RoutedEventArgs e)
        {
            int nIndex = AddrList.SelectedIndex;

            // Single Selection
            if (AddrList.SelectedItem != null && nIndex >= 0 && nIndex < AddrList.Items.Count - 1)
            {
                object selectedItem = AddrList.SelectedItem;
                AddrList.Items.Remove(selectedItem);
                AddrList.Items.Insert(nIndex + 1, selectedItem);
                AddrList.SelectedItem = selectedItem;

                ReOrderListIndex();
                AddrList.ScrollIntoView(selectedItem);
            }
        }
    }
}
