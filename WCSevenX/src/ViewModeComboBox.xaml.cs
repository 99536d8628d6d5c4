/*
 * A picker that shows the chosen item as an image button and opens a drop-down list when that
 * button or the arrow is clicked. Each list item's content is expected to be a StackPanel whose
 * first child is an XImageButton. Picking an item, in code through SetSel or by the user, copies
 * that button's four images and enabled state onto CurrBtn, records the index in nSelIdx and
 * raises OnSelectChange.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WSBSystem;

using WSBGlobal;

using WSABaseUI;
using WSAUtilityUI;
using WSAEdit;

namespace WCSevenX
{
    /// <summary>
    /// Interaction logic for ViewModeComboBox.xaml
    /// </summary>
    public partial class ViewModeComboBox : UserControl
    {
        public delegate void Event(Object sender, RoutedEventArgs e);
        public event Event OnSelectChange;
        /// <summary>
        /// Stays -1 until a selection whose item yields an image button has been applied.
        /// </summary>
        public int nSelIdx = -1;
        private MLG_MAINFRAME m_Mlg = new MLG_MAINFRAME();

        public ViewModeComboBox()
        {
            InitializeComponent();

            // Forces the list to lay out left to right, whatever flow direction it would inherit.
            cbList.FlowDirection = FlowDirection.LeftToRight;
        }

        public MLG_MAINFRAME Text
        {
            get
            {
                return m_Mlg;
            }
        }

        public String GetString(MLG_MAINFRAME.strID sID)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                return WSSystem.GetSystem().GetUIString("MAINFRAME.MLG", (Int32)sID);
            }
            else
            {
                return "";
            }
        }

        private void xBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clicking either image button shows the list and opens its drop-down.
            cbList.Visibility = Visibility.Visible;
            cbList.IsDropDownOpen = true;
        }

        public void SetSel(int nIdx)
        {
            // An index at or past the item count is ignored; a negative value goes straight to
            // SelectedIndex.
            if (nIdx < cbList.Items.Count)
            {
                // Changing SelectedIndex raises SelectionChanged, which already runs the same copy
                // through xItemSelect_Click. When the index actually changes, the copy below is
                // therefore left to that handler.
                int nPrevIdx = cbList.SelectedIndex;
                cbList.SelectedIndex = nIdx;
                if (cbList.SelectedIndex != nPrevIdx)
                {
                    return;
                }

                XImageButton imgBtn = null;
                ComboBoxItem cbitem = cbList.SelectedItem as ComboBoxItem;
                if (cbitem != null && cbitem.HasContent)
                {
                    StackPanel spTmp = cbitem.Content as StackPanel;
                    if (spTmp.Children.Count > 0)
                    {
                        imgBtn = spTmp.Children[0] as XImageButton;
                    }
                }

                if (imgBtn != null)
                {
                    nSelIdx = cbList.SelectedIndex;
                    CurrBtn.NormalImage = imgBtn.NormalImage;
                    CurrBtn.PressedImage = imgBtn.PressedImage;
                    CurrBtn.HoverImage = imgBtn.HoverImage;
                    CurrBtn.DisabledImage = imgBtn.DisabledImage;
                    CurrBtn.IsEnabled = imgBtn.IsEnabled;
                    CurrBtn.UpdateLayout();

                    if (OnSelectChange != null)
                    {
                        // Handlers always receive null event args.
                        OnSelectChange(this, null);
                    }
                }
            }
        }

        private void xItemSelect_Click(object sender, RoutedEventArgs e)
        {
            XImageButton imgBtn = null;
            ComboBoxItem cbitem = cbList.SelectedItem as ComboBoxItem;
            if (cbitem != null && cbitem.HasContent)
            {
                StackPanel spTmp = cbitem.Content as StackPanel;
                if (spTmp.Children.Count > 0)
                {
                    imgBtn = spTmp.Children[0] as XImageButton;
                }
            }

            if (imgBtn != null)
            {
                nSelIdx = cbList.SelectedIndex;
                CurrBtn.NormalImage = imgBtn.NormalImage;
                CurrBtn.PressedImage = imgBtn.PressedImage;
                CurrBtn.HoverImage = imgBtn.HoverImage;
                CurrBtn.DisabledImage = imgBtn.DisabledImage;
                CurrBtn.IsEnabled = imgBtn.IsEnabled;
                CurrBtn.UpdateLayout();

                if (OnSelectChange != null)
                {
                    OnSelectChange(this, null);
                }
            }
        }

        private void spMain_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Sends the user's selection through the same copy path as a click, passing null args.
        /// </summary>
        private void cbList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            xItemSelect_Click(sender, null);
        }
    }
}
