/*
 * Lets the user edit one field's bin info through a label and a combo box: either its country,
 * when the current bin name equals the display card's country address name, or its address format
 * otherwise. Callers must call SetCurrentBin before SetCurrentField, because SetCurrentField
 * compares m_strCurrent_FieldBin with that country name to decide whether to preselect a country.
 * Selection changes write back into the field's bin info through the same comparison. While
 * loaded, the control listens to the global font-change and clear-data events, and it detaches
 * from them on unload.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

using WSBUtility;
using MiriVio;
using WSBSystem;

namespace WSAEdit
{
    /// <summary>
    /// Interaction logic for WEditUintControl_BinCombo.xaml
    /// </summary>
    public partial class WEditUintControl_BinCombo : Grid
    {
        /// <summary>
        /// The event's wParam is cast to int and applied as the font size of both the label and the
        /// combo.
        /// </summary>
        private void OnTextFontChange(Object sender, EditViewInnerPassingEventArgs e)
        {
            int iTextFontFamily = (int)e.wParam;
            SetFontSize(iTextFontFamily);
        }
        private void SetFontSize(int iFontSize)
        {
            // Each font-size change first collapses the shared canvas tip, then resizes the label
            // and the combo.
            xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Visibility = Visibility.Collapsed;

            theLabel.FontSize = iFontSize;
            theCombo.FontSize = iFontSize;
        }

        private SHARE_GROUP m_CurrentShareGroup;

        /// <summary>
        /// The field being edited; null when there is none, which makes SetCurrentField clear the
        /// display and makes selection changes do nothing.
        /// </summary>
        private WSField m_wsf = null;
        /// <summary>
        /// The bin name that selects between the country path and the address-format path.
        /// </summary>
        private string m_strCurrent_FieldBin = null;
        #region Common Functions
        public WEditUintControl_BinCombo()
        {
            InitializeComponent();
        }
        private void WEditUintControl_Bin_Loaded(object sender, RoutedEventArgs e)
        {
            // Without the global object, the font and clear-data subscriptions are skipped.
            if (null != xGrobal.GetGlobal())
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange += new xEvent.EvenPassEditPanel(OnTextFontChange);
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData += new xEvent.EvenPassEditPanel(WEditUintControl_Bin_OnMsgPassClearData);
            }

            if (null != WSSystem.GetSystem())
            {
                if (null != WSSystem.GetSystem().GetCurrProject())
                {
                    // The project's layout font size is applied only when it differs from the
                    // label's current size.
                    int iFontSize = (int)WSSystem.GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
                    if (theLabel.FontSize != iFontSize)
                    {
                        SetFontSize(iFontSize);
                    }
                }
            }
        }
        private void WEditUintControl_Bin_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (null != xGrobal.GetGlobal())
            {
                // Unsubscribing with a new delegate instance works because delegates with the same
                // target and method compare equal.
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -= new xEvent.EvenPassEditPanel(OnTextFontChange);
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData -= new xEvent.EvenPassEditPanel(WEditUintControl_Bin_OnMsgPassClearData);
            }

            // The bin name is dropped as well, so after a reload SetCurrentBin must be called
            // again before the country path can be taken.
            m_wsf = null;
            m_strCurrent_FieldBin = null;
        }
        public void SetCurrentGroup(MiriVio.SHARE_GROUP shareGroup)
        {
            m_CurrentShareGroup = shareGroup;
        }
        public void SetCurrentBin(string strCurrentBin)
        {
            m_strCurrent_FieldBin = strCurrentBin;
        }
        #endregion

        #region MSG Pass
        private void WEditUintControl_Bin_OnMsgPassClearData(object sender, EditViewInnerPassingEventArgs e)
        {
            // Clear-data drops only the field; the bin name set earlier is kept.
            m_wsf = null;
        }
        #endregion

        public void SetCurrentField(ref WSField wsf, FlowDirection aFlowDirection = FlowDirection.LeftToRight)
        {
            // LeftToRight is used whatever direction the caller passes.
            aFlowDirection = FlowDirection.LeftToRight;
            m_wsf = wsf;
            if (m_wsf != null)
            {
                // The label starts as the field's category name; the country branch replaces it
                // with the country address name.
                theLabel.Content = WSSystem.GetSystem().GetDisplayCard().CateName(m_wsf.GetCateID()).ToString();
                theLabel.FlowDirection = aFlowDirection;
                theCombo.FlowDirection = aFlowDirection;

                if (m_strCurrent_FieldBin == WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_COUNTRY).ToString())
                {
                    if (null != m_wsf.GetBinInfo().country)
                    {
                        string strContory = m_wsf.GetBinInfo().country;
                        if (strContory != "")
                        {
                            // iLoop counts the items before the first one whose text equals the
                            // country. For items A, B, C and country "B", iLoop ends at 1; for "D"
                            // it ends at 3, which equals Items.Count and becomes -1.
                            int iLoop = 0;
                            for (int iIndex = 0; iIndex < theCombo.Items.Count; ++iIndex)
                            {
                                if (theCombo.Items[iIndex].ToString() == strContory)
                                {
                                    break;
                                }
                                iLoop++;
                            }
                            // Since m_wsf is already set, a change of index here raises
                            // SelectionChanged, which writes the matched country's key back into
                            // the bin info.
                            theCombo.SelectedIndex = (iLoop < theCombo.Items.Count) ? iLoop : -1;
                            // The template text block is set directly, so the stored country text
                            // shows even when no item matched.
                            var tb = theCombo.Template.FindName("PART_EditableTextBlock", theCombo) as TextBlock;
                            if (null != tb)
                            {
                                tb.Text = strContory;
                                tb.FlowDirection = aFlowDirection;
                            }
                        }
                    }
                    theLabel.Content = WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_COUNTRY).ToString();
                }
            }
            else
            {
                // With no field, the displayed text is cleared.
                var tb = theCombo.Template.FindName("PART_EditableTextBlock", theCombo) as TextBlock;
                if (null != tb)
                {
                    tb.Text = "";
                    tb.FlowDirection = aFlowDirection;
                }
            }
        }

        private void theCombo_SelectionChange(object sender, SelectionChangedEventArgs e)
        {
            if (m_wsf != null)
            {
                // The same bin-name test as in SetCurrentField picks which part of the bin info
                // receives the selection.
                if (m_strCurrent_FieldBin == WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_COUNTRY).ToString())
                {
                    if (!(theCombo.SelectedIndex == -1))
                    {
                        m_wsf.GetBinInfo().SetCountryKey((theCombo.SelectedItem as XCountryCodeCell).Key);
                    }
                }
                else
                {
                    if (!(theCombo.SelectedIndex == -1))
                    {
                        // The selected index is used as a position in GetAllAddrFmt, so the combo
                        // items must follow that list's order.
                        List<ADDR_FMT> colADDR = m_wsf.GetBinInfo().GetAllAddrFmt();
                        m_wsf.GetBinInfo().Fmt = colADDR[theCombo.SelectedIndex];
                    }
                }
            }
        }


        private void theCombo_DropDownClosed(object sender, EventArgs e)
        {
            // Closing the drop-down re-enables text modification globally.
            xGrobal.GetGlobal().EnableTextModify(true);
        }
    }
}
