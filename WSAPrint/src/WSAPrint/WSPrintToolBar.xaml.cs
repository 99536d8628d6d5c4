/*
 * A print preview toolbar whose page and zoom state lives on the shared object returned by
 * WSAPrintPanel.GetPrintInfo(), not on the control itself. The constructor copies that object's
 * zoom flags and page label into the buttons and subscribes to its total-page and template change
 * events. The previous and next buttons move CurrentPage, refresh button enablement and then
 * broadcast NotifyPrintPageChange so other views follow. A total-page change keeps CurrentPage in
 * range and queues the same notification and refresh on the dispatcher. The back, zoom and print
 * buttons only forward to the WSSystem command object, and the view-mode subscription is attached
 * on Loaded and removed on Unloaded.
 */
#region USING
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Media.Animation;
using WSBSystem;
#endregion
namespace WSAPrint
{
    /// <summary>
    /// WSPrintToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class WSPrintToolBar : System.Windows.Controls.UserControl
    {
        public WSPrintToolBar()
        {
            InitializeComponent();
            this.WhichData_Label.DataContextChanged += new DependencyPropertyChangedEventHandler(WhichData_Label_DataContextChanged);
            // If no print info exists yet when the toolbar is built, these subscriptions are never
            // made, so later page-count and template changes will not reach this toolbar.
            if (WSAPrintPanel.GetPrintInfo() != null)
            {
                this.ZoomInButton.IsEnabled = WSAPrintPanel.GetPrintInfo().IsZoomInEnable;
                this.ZoomOutButton.IsEnabled = WSAPrintPanel.GetPrintInfo().IsZoomOutEnable;
                this.WhichData_Label.Content = WSAPrintPanel.GetPrintInfo().PageInfo;
                WSAPrintPanel.GetPrintInfo().OnPrintTotalPageChange += new EventPrintTotalPageChange(WSPrintToolBar_OnPrintTotalPageChange);
                WSAPrintPanel.GetPrintInfo().OnTemplateChange += new EventTemplateChange(WSPrintToolBar_OnTemplateChange);
            }
            // Tooltips are localized from "WSAPrint.mlg" and left unset when the system object is
            // unavailable.
            if (WSSystem.GetSystem() != null)
            {
                this.PrintButton.ToolTip = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_PRINT);
                this.ZoomInButton.ToolTip = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_ZOOMIN);
                this.ZoomOutButton.ToolTip = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_ZOOMOUT);
                this.RangeComboButton.ToolTip = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_PRINT_RANGE);
                this.BN_PreData.ToolTip = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_PREVIOUS);
                this.BN_NextData.ToolTip = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_NEXT);
                this.BackButton.ToolTip = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", 18);
            }
            this.Loaded+=new RoutedEventHandler(WSPrintToolBar_Loaded);
            this.Unloaded += new RoutedEventHandler(WSPrintToolBar_Unloaded);
        }
        void WSPrintToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetEvent() != null)
                {
                    // Removing the handler before adding it keeps exactly one handler attached
                    // even if Loaded fires again after the control is re-added to the tree;
                    // removing a handler that is not attached does nothing.
                    WSSystem.GetSystem().GetEvent().OnViewModeSwitch -= new WSBSystem.WSEvent.EventSwitchModeChange(WSPrintToolBar_OnViewModeSwitch);
                    WSSystem.GetSystem().GetEvent().OnViewModeSwitch += new WSBSystem.WSEvent.EventSwitchModeChange(WSPrintToolBar_OnViewModeSwitch);
                }
            }
        }

        private void WSPrintToolBar_Unloaded(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetEvent() != null)
            {
                WSSystem.GetSystem().GetEvent().OnViewModeSwitch -= new WSBSystem.WSEvent.EventSwitchModeChange(WSPrintToolBar_OnViewModeSwitch);
            }
        }

        /// <summary>
        /// On entering template edit mode, the range combo is synced to the data range: in-category
        /// selects "all", and any other range selects the single item.
        /// </summary>
        void WSPrintToolBar_OnViewModeSwitch(object sender, SwitchModeEventArgs e)
        {
            if (e.CurrentVM == ViewMode.VM_PRINT_TEMPLATE_EDIT)
            {
                if (e.dr == UI_DataRange.UIDR_InCategory)
                {
                    this.RangeComboButton.itSelectItem.IsSelected = false;
                    this.RangeComboButton.itSelectAll.IsSelected = true;
                }
                else
                {
                    this.RangeComboButton.itSelectItem.IsSelected = true;
                    this.RangeComboButton.itSelectAll.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Only resets to page 1; the label, the buttons and other listeners are updated when the
        /// total-page notification arrives.
        /// </summary>
        void WSPrintToolBar_OnTemplateChange()
        {
            WSAPrintPanel.GetPrintInfo().CurrentPage = 1;
        }

        void WSPrintToolBar_OnPrintTotalPageChange(object sender, uint iTotal)
        {
            // A zero total is ignored, so the previous total and page stay in effect.
            if (iTotal != 0)
            {
                WSAPrintPanel.GetPrintInfo().TotalPage = iTotal;
                // Keeps CurrentPage in range: current 0 becomes 1, current 5 with a new total of 3
                // becomes 1, and current 2 with a total of 3 stays 2.
                if (WSAPrintPanel.GetPrintInfo().CurrentPage == 0)
                {
                    WSAPrintPanel.GetPrintInfo().CurrentPage = 1;
                }
                else
                {
                    if (WSAPrintPanel.GetPrintInfo().CurrentPage > iTotal)
                    {
                        WSAPrintPanel.GetPrintInfo().CurrentPage = 1;
                    }
                }
                // Both calls are queued to run later on the control's dispatcher thread, in this
                // order: listeners are notified of the page first, then the label and buttons are
                // refreshed.
                this.Dispatcher.BeginInvoke(new PageChangeDelagate(SendPageChangeNotify), null);
                this.Dispatcher.BeginInvoke(new UpdatePageButton(ChangePageButtonStatus), null);
            }
        }
        private delegate void PageChangeDelagate();
        private delegate void UpdatePageButton();

        private void SendPageChangeNotify()
        {
            WSAPrintPanel.GetPrintInfo().NotifyPrintPageChange(WSAPrintPanel.GetPrintInfo().CurrentPage);
        }

        /// <summary>
        /// Recomputes the label and button states from the shared state. With current 1 of 3,
        /// previous is disabled and next is enabled; with current 3 of 3, previous is enabled and
        /// next is disabled.
        /// </summary>
        private void ChangePageButtonStatus()
        {
            this.WhichData_Label.Content = WSAPrintPanel.GetPrintInfo().PageInfo;
            if (WSAPrintPanel.GetPrintInfo().CurrentPage > 1 && WSAPrintPanel.GetPrintInfo().TotalPage != 0)
            {
                this.BN_PreData.IsEnabled = true;
            }
            else
            {
                this.BN_PreData.IsEnabled = false;
            }
            if (WSAPrintPanel.GetPrintInfo().CurrentPage < WSAPrintPanel.GetPrintInfo().TotalPage)
            {
                this.BN_NextData.IsEnabled = true;
            }
            else
            {
                this.BN_NextData.IsEnabled = false;
            }
        }

        /// <summary>
        /// A change to the label's DataContext triggers the same refresh as a page move.
        /// </summary>
        void WhichData_Label_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangePageButtonStatus();
        }

        /// <summary>
        /// The back, zoom and print handlers all do nothing when the system object is unavailable.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
            {
                WSSystem.GetSystem().GetCommand().RunBackMainView();
            }
        }



        private void ZoomInButton_Click(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
            {
                WSSystem.GetSystem().GetCommand().RunPreviewZoomIn();
            }
        }

        private void ZoomOutButton_Click(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
            {
                WSSystem.GetSystem().GetCommand().RunPreviewZoomOut();
            }
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
            {
                WSSystem.GetSystem().GetCommand().RunPrintOut();
            }
        }


        private void BN_PreData_Click(object sender, RoutedEventArgs e)
        {
            uint iCurPage = WSAPrintPanel.GetPrintInfo().CurrentPage;
            uint iTotalPage = WSAPrintPanel.GetPrintInfo().TotalPage;
            // Moves back only when a previous page exists; the buttons are refreshed before
            // listeners are told the new index.
            if (iCurPage > 1 && iTotalPage > 1)
            {
                WSAPrintPanel.GetPrintInfo().CurrentPage -= 1;
                uint iIndex = WSAPrintPanel.GetPrintInfo().CurrentPage;
                this.ChangePageButtonStatus();
                WSAPrintPanel.GetPrintInfo().NotifyPrintPageChange(iIndex);
            }
        }


        private void BN_NextData_Click(object sender, RoutedEventArgs e)
        {
            uint iCurPage = WSAPrintPanel.GetPrintInfo().CurrentPage;
            uint iTotalPage = WSAPrintPanel.GetPrintInfo().TotalPage;
            // Moves forward only while a next page exists, for example from 2 to 3 when the total
            // is 3; the buttons are refreshed before the notification, as on the previous button.
            if ((iCurPage + 1) <= iTotalPage)
            {
                WSAPrintPanel.GetPrintInfo().CurrentPage += 1;
                this.ChangePageButtonStatus();
                uint iIndex = WSAPrintPanel.GetPrintInfo().CurrentPage;
                WSAPrintPanel.GetPrintInfo().NotifyPrintPageChange(iIndex);
            }
        }
    }
}
