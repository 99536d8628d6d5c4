/*
 * Shows one image button for the current import or export choice, beside an arrow button that
 * opens a drop-down of both options. Picking a list item, or clicking the current button, copies
 * that item's pictures and enabled state onto the current button, records the index in nSelIdx and
 * raises OnSelectChange. After the event the list selection goes back to -1, so the same item can
 * be picked again and later clicks fall back to nSelIdx.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WSABaseUI;

namespace WCSevenX
{
    /// <summary>
    /// Interaction logic for XIEportCombobox.xaml
    /// </summary>
    public partial class XIEportCombobox : UserControl
    {
        public delegate void Event(object sender, RoutedEventArgs e);

        /// <summary>
        /// Event
        /// </summary>
        public event Event OnSelectChange;

        /// <summary>
        /// Index of the last chosen item: 0 is import and 1 is export, by their order in the XAML
        /// list. The event carries null arguments, so this field is the only record of the choice
        /// it announces.
        /// </summary>
        public int nSelIdx = 0;

        /// <summary>
        /// Public Property
        /// </summary>
        public static readonly DependencyProperty IsImportableProperty = DependencyProperty.Register("IsImportable", typeof(bool), typeof(XIEportCombobox));

        public static readonly DependencyProperty IsExportableProperty = DependencyProperty.Register("IsExportable", typeof(bool), typeof(XIEportCombobox));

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
            // Looks up the UI string table by the id's integer value, and returns an empty string
            // while no system object exists.
            if (WSBSystem.WSSystem.GetSystem() != null)
                return WSBSystem.WSSystem.GetSystem().GetUIString("MAINFRAME.MLG", (int)sID);
            else
                return "";
        }

        public XIEportCombobox()
        {
            InitializeComponent();

            // Fixes the list to left-to-right layout instead of inheriting the parent's flow
            // direction.
            this.cbList.FlowDirection = System.Windows.FlowDirection.LeftToRight;
        }

        /// <summary>
        /// Both flags are registered without metadata, so they read false until set.
        /// </summary>
        public bool IsImportable
        {
            get
            {
                return (bool)GetValue(XIEportCombobox.IsImportableProperty);
            }

            set
            {
                SetValue(XIEportCombobox.IsImportableProperty, value);
            }
        }
        public bool IsExportable
        {
            get
            {
                return (bool)GetValue(XIEportCombobox.IsExportableProperty);
            }

            set
            {
                SetValue(XIEportCombobox.IsExportableProperty, value);
            }
        }

        private void xBtn_Click(object sender, RoutedEventArgs e)
        {
            cbList.Visibility = Visibility.Visible;
            cbList.IsDropDownOpen = true;
        }

        private void xItemSelect_Click(object sender, RoutedEventArgs e)
        {
            XImageButton xResult = null;

            int nSelect = -1;

            // A live list selection wins. Once the selection has been reset to -1, a click on the
            // current button reuses nSelIdx and repeats the last choice.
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
                        // Each item's content is a StackPanel whose first child is the image
                        // button holding that option's pictures.
                        StackPanel sp = cbItem.Content as StackPanel;

                        if (sp.Children.Count > 0)
                        {
                            xResult = sp.Children[0] as XImageButton;
                        }
                    }
                }

                if (xResult != null)
                {
                    if(cbList.SelectedIndex >= 0)
                        nSelIdx = cbList.SelectedIndex;

                    CurrBtn.NormalImage = xResult.NormalImage;
                    CurrBtn.PressedImage = xResult.PressedImage;
                    CurrBtn.HoverImage = xResult.HoverImage;
                    CurrBtn.DisabledImage = xResult.DisabledImage;

                    CurrBtn.IsEnabled = xResult.IsEnabled;
                    CurrBtn.UpdateLayout();

                    // Resetting to -1 raises SelectionChanged again, but that handler returns
                    // early on a negative index, so this method does not run twice. With no
                    // subscriber, the selection stays set.
                    if (OnSelectChange != null)
                    {
                        OnSelectChange(this, null);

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

        private void StackPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
