/*
 * Shows the current print range choice as an image button, and clicking either top button opens a
 * drop-down with two fixed items: one for a selection and one for all cards. A choice can come
 * from the user through SelectionChanged or from a caller through UpdateSelected. Either way it
 * sends the matching PrintRange to the system event hub, records the index in nSelIdx, copies the
 * item's button images onto CurrBtn and raises OnSelectChange.
 */
using System.Windows;
using System.Windows.Controls;

using WSBSystem;
using MiriVio;
using WSBUtility;

namespace WSAPrint
{
    public partial class PrintRangeComboBox : UserControl
    {
        /// <summary>
        /// Raised after CurrBtn is updated, with null RoutedEventArgs.
        /// </summary>
        public event Event OnSelectChange;
        public delegate void Event(object sender, RoutedEventArgs e);

        /// <summary>
        /// Stays -1 until a choice is made; 0 means the selection item and 1 means all cards,
        /// matching the item order in the list.
        /// </summary>
        public int nSelIdx = -1;

        public PrintRangeComboBox()
        {
            this.InitializeComponent();

            // Labels are loaded only when the system object exists; otherwise the texts stay
            // empty.
            if (WSSystem.GetSystem() != null)
            {
                this.SelectItemText.Text = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", 8);
                this.SelectAllText.Text = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", 7);
            }
            // The drop-down stays left-to-right whatever the culture's text direction is.
            cbList.FlowDirection = FlowDirection.LeftToRight;
        }

        private void xBtn_Click(object sender, RoutedEventArgs e)
        {
            cbList.Visibility = Visibility.Visible;
            cbList.IsDropDownOpen = true;
        }

        /// <summary>
        /// Applies a choice made in code and clears cbList's selection, so a later pick of either
        /// item raises SelectionChanged; the clearing runs xItemSelect_Click with no item, which
        /// changes nothing. A null item changes nothing.
        /// For an item without a first XImageButton, the range notice for the two known items is
        /// still sent, but CurrBtn is not updated and no event is raised.
        /// </summary>
        public void UpdateSelected(ComboBoxItem aItem)
        {
            if (WSSystem.GetSystem() != null)
            {
                WSABaseUI.XImageButton selectedButton = null;
                if (aItem != null)
                {
                    cbList.SelectedIndex = -1;
                    if (aItem == itSelectItem)
                    {
                        nSelIdx = 0;
                        WSSystem.GetSystem().GetEvent().NotifyPrintRangeChange(WSBSystem.PrintRange.PRINT_SEL_CURRENT);
                    }
                    else if (aItem == itSelectAll)
                    {
                        nSelIdx = 1;
                        WSSystem.GetSystem().GetEvent().NotifyPrintRangeChange(WSBSystem.PrintRange.PRINT_ALL);
                    }
                    if (aItem.HasContent)
                    {
                        // Expects each item's content to be a StackPanel whose first child is the
                        // image button that CurrBtn copies.
                        StackPanel sp = aItem.Content as StackPanel;

                        if (sp.Children.Count > 0)
                        {
                            selectedButton = sp.Children[0] as WSABaseUI.XImageButton;
                        }
                    }

                    if (selectedButton != null)
                    {
                        CurrBtn.NormalImage = selectedButton.NormalImage;
                        CurrBtn.PressedImage = selectedButton.PressedImage;
                        CurrBtn.HoverImage = selectedButton.HoverImage;
                        CurrBtn.DisabledImage = selectedButton.DisabledImage;

                        CurrBtn.IsEnabled = selectedButton.IsEnabled;
                        CurrBtn.UpdateLayout();
                        if (OnSelectChange != null)
                        {
                            OnSelectChange(this, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Here nSelIdx comes from cbList.SelectedIndex and is set only when a button image was
        /// found, whereas UpdateSelected sets it before the image lookup.
        /// </summary>
        private void xItemSelect_Click(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
            {
                WSABaseUI.XImageButton selectedButton = null;
                ComboBoxItem aItem = cbList.SelectedItem as ComboBoxItem;
                if (aItem != null)
                {
                    if (aItem == itSelectItem)
                    {
                        WSSystem.GetSystem().GetEvent().NotifyPrintRangeChange(WSBSystem.PrintRange.PRINT_SEL_CURRENT);
                    }
                    else if (aItem == itSelectAll)
                    {
                        WSSystem.GetSystem().GetEvent().NotifyPrintRangeChange(WSBSystem.PrintRange.PRINT_ALL);
                    }
                    if (aItem.HasContent)
                    {
                        StackPanel sp = aItem.Content as StackPanel;

                        if (sp.Children.Count > 0)
                        {
                            selectedButton = sp.Children[0] as WSABaseUI.XImageButton;
                        }
                    }

                    if (selectedButton != null)
                    {
                        nSelIdx = cbList.SelectedIndex;
                        CurrBtn.NormalImage = selectedButton.NormalImage;
                        CurrBtn.PressedImage = selectedButton.PressedImage;
                        CurrBtn.HoverImage = selectedButton.HoverImage;
                        CurrBtn.DisabledImage = selectedButton.DisabledImage;

                        CurrBtn.IsEnabled = selectedButton.IsEnabled;
                        CurrBtn.UpdateLayout();
                        if (OnSelectChange != null)
                        {
                            OnSelectChange(this, null);
                        }
                    }
                }
            }
        }

        private void cbList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The event args are not used, so null is passed.
            xItemSelect_Click(sender, null);
        }

        private void spMain_LostFocus(object sender, RoutedEventArgs e)
        {
        }
    }
}
