/*
 * Works like the import/export drop-down, but offers opening a web page or an address, gated by
 * the IsOpenWeb and IsOpenAddress flags. The arrow button opens the list only when a flag is set,
 * and collapses the items whose flag is off. A pick copies the item's pictures onto the current
 * button, records nSelIdx, fires OnSelectChange with null arguments and resets the list selection.
 * Setting a flag through its property runs CheckEnable, which enables or disables the whole
 * control and may switch the current option.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WSABaseUI;

namespace WCSevenX
{
    /// <summary>
    /// Interaction logic for XOpenURL.xaml
    /// </summary>
    public partial class XOpenURLCombobox : UserControl
    {
        public delegate void Event(object sender, RoutedEventArgs e);

        /// <summary>
        /// Event
        /// </summary>
        public event Event OnSelectChange;

        /// <summary>
        /// Index of the current option: 0 is the web item and 1 the address item, by their order in
        /// the XAML list.
        /// </summary>
        public int nSelIdx = 0;

        /// <summary>
        /// Public Property
        /// </summary>
        public static readonly DependencyProperty IsOpenWebProperty = DependencyProperty.Register("IsOpenWeb", typeof(bool), typeof(XOpenURLCombobox));

        public static readonly DependencyProperty IsOpenAddressProperty = DependencyProperty.Register("IsOpenAddress", typeof(bool), typeof(XOpenURLCombobox));

        private MLG_MAINFRAME m_Mlg = new MLG_MAINFRAME();

        public MLG_MAINFRAME Text
        {
            get
            {
                return m_Mlg;
            }
        }

        public string GetString(MLG_MAINDLG.strID sID)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
                return WSBSystem.WSSystem.GetSystem().GetUIString("MAINFRAME.MLG", (int)sID);
            else
                return "";
        }

        public XOpenURLCombobox()
        {
            InitializeComponent();

            this.cbList.FlowDirection = System.Windows.FlowDirection.LeftToRight;
        }

        public bool IsOpenWeb
        {
            get
            {
                return (bool)GetValue(XOpenURLCombobox.IsOpenWebProperty);
            }

            set
            {
                SetValue(XOpenURLCombobox.IsOpenWebProperty, value);

                // Only this setter asks CheckEnable to switch options; the address setter does
                // not. When both flags change, set IsOpenAddress first so the switch sees its
                // final value. Values set from XAML or a binding go straight to the dependency
                // property and skip CheckEnable.
                CheckEnable(true);
            }
        }
        public bool IsOpenAddress
        {
            get
            {
                return (bool)GetValue(XOpenURLCombobox.IsOpenAddressProperty);
            }

            set
            {
                SetValue(XOpenURLCombobox.IsOpenAddressProperty, value);

                CheckEnable(false);
            }
        }

        /// <summary>
        /// Picks the index the same way xItemSelect_Click does: the live selection if there is one,
        /// otherwise nSelIdx.
        /// </summary>
        private void CheckEnable(bool _bCheckEnable = false)
        {
            int nIdx = -1;

            if (cbList.SelectedIndex >= 0 && cbList.SelectedIndex < cbList.Items.Count)
            {
                nIdx = cbList.SelectedIndex;
            }
            else
                nIdx = nSelIdx;

            // For index 0 or 1 both branches end enabled whenever either flag is true. For
            // example, index 0 with IsOpenWeb false and IsOpenAddress true stays enabled. Any
            // other index disables the control.
            switch (nIdx)
            {
                case (0):
                    if (IsOpenWeb)
                        this.IsEnabled = true;
                    else
                    {
                        if (IsOpenAddress)
                            this.IsEnabled = true;
                        else
                            this.IsEnabled = false;
                    }
                    break;

                case (1):
                    if (IsOpenAddress)
                        this.IsEnabled = true;
                    else
                    {
                        if (IsOpenWeb)
                            this.IsEnabled = true;
                        else
                            this.IsEnabled = false;
                    }
                    break;

                default:
                    this.IsEnabled = false;
                    break;
            }

            // If web is off and the web option is current, the button switches to the address
            // option. If web is on, address is off and the address option is current, it switches
            // back to web. The target's flag is not checked, so with both flags false and nSelIdx
            // 0 it still moves to 1.
            if (_bCheckEnable)
            {
                int nRealSetting = -1;
                    
                if (!IsOpenWeb)
                {
                    if (nSelIdx == 0)
                    {
                        nRealSetting = 1;
                    }
                }
                else
                {
                    if (!IsOpenAddress)
                    {
                        if (nSelIdx == 1)
                        {
                            nRealSetting = 0;
                        }
                    }
                }

                // Button Source Index.
                if (nRealSetting >= 0)
                {
                    XImageButton xResult = null;
                                    ComboBoxItem cbItem = cbList.Items[nRealSetting] as ComboBoxItem;

                                    if (cbItem != null)
                                    {
                                        if (cbItem.HasContent)
                                        {
                                            StackPanel sp = cbItem.Content as StackPanel;

                                            if (sp.Children.Count > 0)
                                            {
                                                xResult = sp.Children[0] as XImageButton;
                                            }
                                        }
                                    }

                                    if (xResult != null)
                                    {
                                        // This switch updates nSelIdx and the pictures without
                                        // raising OnSelectChange.
                                        nSelIdx = nRealSetting;

                                        CurrBtn.NormalImage = xResult.NormalImage;
                                        CurrBtn.PressedImage = xResult.PressedImage;
                                        CurrBtn.HoverImage = xResult.HoverImage;
                                        CurrBtn.DisabledImage = xResult.DisabledImage;

                                        CurrBtn.IsEnabled = xResult.IsEnabled;
                                        CurrBtn.UpdateLayout();
                                    }
                                }
                            }
                        }

        private void xBtn_Click(object sender, RoutedEventArgs e)
        {
            // Nothing opens while neither option is available.
            if (!IsOpenAddress && !IsOpenWeb)
                return;
            cbList.Visibility = Visibility.Visible;
            cbList.IsDropDownOpen = true;

            // Collapsing an item hides it from the open list but keeps its place in Items, so
            // indexes 0 and 1 still mean web and address.
            if (IsOpenWeb)
            {
                itOpenWeb.Visibility = Visibility.Visible;
            }
            else
                itOpenWeb.Visibility = Visibility.Collapsed;

            if (IsOpenAddress)
            {
                itOpenAddress.Visibility = Visibility.Visible;
            }
            else
                itOpenAddress.Visibility = Visibility.Collapsed;
        }

        private void xItemSelect_Click(object sender, RoutedEventArgs e)
        {
            XImageButton xResult = null;

            int nSelect = -1;

            // A live selection wins. After the reset to -1, a click on the current button reuses
            // nSelIdx and repeats the last option.
            if (cbList.SelectedIndex >= 0 && cbList.SelectedIndex < cbList.Items.Count)
            {
                nSelect = cbList.SelectedIndex;
            }
            else
                nSelect = nSelIdx;

            if (nSelect >= 0)
            {
                ComboBoxItem cbItem = cbList.Items[nSelect] as ComboBoxItem;

                if (cbItem != null)
                {
                    if (cbItem.HasContent)
                    {
                        StackPanel sp = cbItem.Content as StackPanel;

                        if (sp.Children.Count > 0)
                        {
                            xResult = sp.Children[0] as XImageButton;
                        }
                    }
                }

                if (xResult != null)
                {
                    if (cbList.SelectedIndex >= 0)
                        nSelIdx = nSelect;

                    CurrBtn.NormalImage = xResult.NormalImage;
                    CurrBtn.PressedImage = xResult.PressedImage;
                    CurrBtn.HoverImage = xResult.HoverImage;
                    CurrBtn.DisabledImage = xResult.DisabledImage;

                    CurrBtn.IsEnabled = xResult.IsEnabled;
                    CurrBtn.UpdateLayout();

                    if (OnSelectChange != null)
                    {
                        OnSelectChange(this, null);

                        // This reset raises SelectionChanged again, which returns at once on -1,
                        // so the event fires once per pick. With no subscriber, the selection is
                        // kept.
                        cbList.SelectedIndex = -1;
                    }
                }
            }
        }

        private void spMain_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void cbList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbList.SelectedIndex < 0)
                return;

            xItemSelect_Click(sender, null);
        }

        private void cbList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void cbList_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void StackPanel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void MainWnd_SourceUpdated(object sender, DataTransferEventArgs e)
        {

        }

        private void MainWnd_TargetUpdated(object sender, DataTransferEventArgs e)
        {
        }

        private void StackPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }
    }

    public class EventSelChangeArgs : System.EventArgs        // inherits from EventArgs
    {
        public int nCurrSel;
    }
}
