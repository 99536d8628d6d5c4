/*
 * A drop-down button for sync, import and export. CurrBtn copies the images and enabled state of
 * the chosen list item, and the arrow opens cbList. A choice in the list goes through
 * cbList_SelectionChanged and xItemSelect_Click into UpdateMainBtn. UpdateMainBtn copies the first
 * XImageButton inside that item onto CurrBtn, raises OnSelectChange with null arguments and resets
 * the selection to -1, so the same item can be chosen again. nSelIdx keeps the last choice, so a
 * click on CurrBtn alone repeats it. SwitchMode shows or hides the sync item and moves the
 * remembered choice without raising the event.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WSBSystem;
using MiriVio;
using WSBUtility;
using WSABaseUI;
using WSBGlobal;
using WSBSync;
using WSBScan;
using WSAScanWzd;
using Microsoft.Practices.Prism.Commands;
using Penpower.Update;
using WSAEdit;
using WCSQLDB;
using WSACategory;
using System.Windows.Threading;
using WSAImageView;
using WSAListView;

namespace WCSevenX
{
    /// <summary>
    /// XIESCombobox.xaml 的互動邏輯
    /// </summary>
    public partial class XIESCombobox : UserControl
    {
        /// <summary>
        /// Both properties default to false and have no change callbacks.
        /// </summary>
        public static readonly DependencyProperty IsImportableProperty = DependencyProperty.Register("IsImportable", typeof(bool), typeof(XIESCombobox));
        public static readonly DependencyProperty IsExportableProperty = DependencyProperty.Register("IsExportable", typeof(bool), typeof(XIESCombobox));
        /// <summary>
        /// Index last applied to CurrBtn. UpdateMainBtn falls back to it whenever cbList has no
        /// selection, which is the usual state because the selection is reset to -1 after every
        /// choice.
        /// </summary>
        public int nSelIdx = 0;
        private MLG_MAINFRAME m_Mlg = new MLG_MAINFRAME();
        /// <summary>
        /// Only the list is forced left-to-right, so it keeps that layout even when the control
        /// inherits a right-to-left flow direction.
        /// </summary>
        public XIESCombobox()
        {
            InitializeComponent();
            cbList.FlowDirection = FlowDirection.LeftToRight;
        }
        public MLG_MAINFRAME Text
        {
            get { return m_Mlg; }
        }

        /// <summary>
        /// Converts the id to int and looks it up in the MAINFRAME.MLG table; returns an empty
        /// string when no WSSystem instance exists.
        /// </summary>
        public string GetString(MLG_MAINDLG.strID sID)
        {
            WSBSystem.WSSystem xSys = WSBSystem.WSSystem.GetSystem();
            if (xSys != null)
                return WSBSystem.WSSystem.GetSystem().GetUIString("MAINFRAME.MLG", (int)sID);
            return "";
        }
        private WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }
        /// <summary>
        /// Raised with null arguments, so handlers must read nSelIdx to learn which item was
        /// chosen.
        /// </summary>
        public event Event OnSelectChange;
        public delegate void Event(object sender, System.Windows.RoutedEventArgs e);

        public bool IsImportable
        {
            get
            {
                return (bool)GetValue(IsImportableProperty);
            }
            set
            {
                SetValue(IsImportableProperty, value);
            }
        }

        public bool IsExportable
        {
            get
            {
                return (bool)GetValue(IsExportableProperty);
            }
            set
            {
                SetValue(IsExportableProperty, value);
            }
        }

        private void xBtn_Click(object sender, RoutedEventArgs e)
        {
            cbList.Visibility = Visibility.Visible;
            cbList.IsDropDownOpen = true;
        }
        /// <summary>
        /// List order is sync 0, import 1, export 2. The multi-layer mode hides sync and makes import
        /// current; the single-layer mode, where the sync settings offer sync, shows it again and
        /// makes it current. Any other mode changes nothing.
        /// </summary>
        public void SwitchMode(MiriVio.UI_TREEMODE uiMode)
        {
            switch (uiMode)
            {
                case MiriVio.UI_TREEMODE.UTM_MLayerSCate:
                    {
                        this.itSync.Visibility = Visibility.Collapsed;
                        this.UpdateMainBtnNoCommand(1);
                        break;
                    }
                case MiriVio.UI_TREEMODE.UTM_SLayerMCate:
                    {
                        this.itSync.Visibility = Visibility.Visible;
                        this.UpdateMainBtnNoCommand(0);
                        break;
                    }
            }
        }
        /// <summary>
        /// Copies images the same way as UpdateMainBtn but never raises OnSelectChange. It always
        /// sets nSelIdx to nCurIdx, even when the item has no content or no XImageButton as its
        /// first child to copy.
        /// </summary>
        private void UpdateMainBtnNoCommand(int nCurIdx)
        {
            XImageButton xImg = null;
            if (nCurIdx >= 0)
            {
                ComboBoxItem cbApply = cbList.Items[nCurIdx] as ComboBoxItem;
                if (cbApply != null)
                {
                    if (cbApply.HasContent)
                    {
                        StackPanel apItem = cbApply.Content as StackPanel;
                        if (apItem.Children.Count > 0)
                        {
                            xImg = apItem.Children[0] as XImageButton;
                        }
                    }
                }
            }
            if (xImg != null)
            {
                // Any live selection is recorded here, but nSelIdx is set to nCurIdx at the end of
                // the method in every case.
                if (cbList.SelectedIndex >= 0)
                    nSelIdx = cbList.SelectedIndex;
                CurrBtn.NormalImage = xImg.NormalImage;
                CurrBtn.PressedImage = xImg.PressedImage;
                CurrBtn.HoverImage = xImg.HoverImage;
                CurrBtn.DisabledImage = xImg.DisabledImage;
                CurrBtn.IsEnabled = xImg.IsEnabled;
                CurrBtn.UpdateLayout();
            }
            // Clearing the selection raises SelectionChanged with index -1, which
            // cbList_SelectionChanged ignores, so no event follows.
            cbList.SelectedIndex = -1;
            nSelIdx = nCurIdx;
        }
        /// <summary>
        /// Uses the live selection when it is in range, otherwise nSelIdx. For example, after
        /// export (2) is chosen the list resets to -1, so a later CurrBtn click resolves to nSelIdx
        /// 2 and raises the event for export again.
        /// </summary>
        private void UpdateMainBtn()
        {
            XImageButton xImg = null;
            int nCurIdx = -1;
            if (cbList.SelectedIndex >= 0 && cbList.SelectedIndex < cbList.Items.Count)
            {
                nCurIdx = cbList.SelectedIndex;
            }
            else
                nCurIdx = nSelIdx;
            if (nCurIdx >= 0)
            {
                ComboBoxItem cbApply = cbList.Items[nCurIdx] as ComboBoxItem;
                if (cbApply != null)
                {
                    if (cbApply.HasContent)
                    {
                        StackPanel apItem = cbApply.Content as StackPanel;
                        if (apItem.Children.Count > 0)
                        {
                            xImg = apItem.Children[0] as XImageButton;
                        }
                    }
                }
            }
            // When the chosen item supplies no image button, nothing changes, no event is raised
            // and nSelIdx keeps its old value.
            if (xImg != null)
            {
                if (cbList.SelectedIndex >= 0)
                    nSelIdx = cbList.SelectedIndex;
                CurrBtn.NormalImage = xImg.NormalImage;
                CurrBtn.PressedImage = xImg.PressedImage;
                CurrBtn.HoverImage = xImg.HoverImage;
                CurrBtn.DisabledImage = xImg.DisabledImage;
                CurrBtn.IsEnabled = xImg.IsEnabled;
                CurrBtn.UpdateLayout();
                if (OnSelectChange != null)
                {
                    OnSelectChange(this, null);
                }
                // Without this reset, choosing the same item again would not raise
                // SelectionChanged. The reset re-enters cbList_SelectionChanged, which returns
                // early at -1.
                cbList.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// A click on CurrBtn and a choice in the list both take this path; the list passes null
        /// arguments, which are never read.
        /// </summary>
        private void xItemSelect_Click(object sender, RoutedEventArgs e)
        {
            UpdateMainBtn();
        }

        private void spMain_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Returning at -1 stops the selection reset done by the update methods from starting
        /// another update.
        /// </summary>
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
