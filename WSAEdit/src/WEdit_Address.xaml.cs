/*
 * Edits the address entries of the shared temporary card through a fixed pool of row controls, so
 * that row i always shows address i. InitialUIElements creates the pool once. UpdateUIData binds
 * rows to the card's address list and collapses the rows left over. Adding an address fills the
 * next hidden row, and deleting one removes the list entry and the row at the same index, then
 * appends a fresh collapsed row so the pool size stays constant. Font and read-only events from
 * the global event hub are attached on Loaded and detached on Unloaded, and CheckUIVisibility sets
 * the add button, title and border from the read-only flag and the address count.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MiriVio;
using WSBSystem;
using WSBUtility;

namespace WSAEdit
{
    /// <summary>
    /// Interaction logic for WEdit_Address.xaml
    /// </summary>
    public partial class WEdit_Address : StackPanel
    {
        /// <summary>
        /// Scratch reference to the row being configured; each method that uses it sets it back to
        /// null when done.
        /// </summary>
        private WEditUintData_Address m_WEditUintData_Address = null;
        private MLG_WEDIT m_Mlg = new MLG_WEDIT();

        public WEdit_Address()
        {
            InitializeComponent();
        }

        private void WEdit_Address_Loaded(object sender,RoutedEventArgs e)
        {
            // The global object may not exist, so event wiring is skipped rather than throwing.
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange +=
                    new xEvent.EvenPassEditPanel(OnTextFontChange);
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly +=
                    new xEvent.EvenPassEditPanel(WEdit_Address_OnMsgPassCheckReadOnly);
            }
        }

        private void WEdit_Address_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                // Removing through new delegate instances still detaches the handlers, because
                // delegate equality compares target and method.
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -=
                    new xEvent.EvenPassEditPanel(OnTextFontChange);
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly -=
                    new xEvent.EvenPassEditPanel(WEdit_Address_OnMsgPassCheckReadOnly);
            }
            // After unload the Text property returns null, since m_Mlg is cleared here.
            m_WEditUintData_Address = null;
            m_Mlg = null;
        }

        private void OnTextFontChange(object sender, EditViewInnerPassingEventArgs e)
        {
            int iFontSize = (int)e.wParam;
            SetGrobalSize(iFontSize);
        }

        private void SetGrobalSize(int iFontSize)
        {
            // The add button runs two points smaller than the passed size, e.g. a size of 14 gives
            // 12.
            BN_GroupAdder.FontSize = iFontSize - 2;
        }

        public MLG_WEDIT Text
        {
            get { return m_Mlg; }
        }

        /// <summary>
        /// fills the rows from the card's addresses and sets their visibility
        /// </summary>
        public void UpdateUIData()
        {
            if (xGrobal.GetGlobal() != null)
            {
                // Iterates over the rows, not the addresses, so any address beyond the pool size
                // gets no row.
                for (int i = 0; i < StackPanelData.Children.Count; i++)
                {
                    if (i < xGrobal.GetGlobal().TempCard.Address.Count)
                    {
                        WSField wsField = xGrobal.GetGlobal().TempCard.Address[i];
                        // Null parts are replaced and a default country is filled in before the
                        // row binds the field.
                        AllocNullBinField(ref wsField);
                        ((WEditUintData_Address)StackPanelData.Children[i]).SetField(
                            ref wsField, GetFlowDirection(wsField));
                        ((WEditUintData_Address)StackPanelData.Children[i]).Visibility = Visibility.Visible;
                    }
                    else
                        ((WEditUintData_Address)StackPanelData.Children[i]).Visibility = Visibility.Collapsed;
                }
                // Visibility is refreshed after binding because the address count may have
                // changed.
                CheckUIVisibility();
            }
        }

        private FlowDirection GetFlowDirection(WSField aField)
        {
            if (aField != null && xGrobal.GetGlobal().TempCard != null)
            {
                // Right-to-left is chosen only when the side the field belongs to was recognised
                // as Arabic; fields with no side link, such as newly added ones, fall through to
                // left-to-right.
                if (xGrobal.GetGlobal().TempCard.FrontRecogCharSet == WRECOG_CharSet.PP_CHARSET_ARABIC
                    && aField.Side == CARDSIDE.CS_FRONT)
                {
                    return FlowDirection.RightToLeft;
                }
                else if (xGrobal.GetGlobal().TempCard.BackRecogCharSet == WRECOG_CharSet.PP_CHARSET_ARABIC
                    && aField.Side == CARDSIDE.CS_BACK)
                {
                    return FlowDirection.RightToLeft;
                }
            }
            return FlowDirection.LeftToRight;
        }

        /// <summary>
        /// This function is call when this control is first created,
        /// all ui is alloced.
        /// Values will be assigned when control is  activated.
        /// </summary>
        public void InitialUIElements()
        {
            // The pool holds as many rows as the group maximum, which is also the limit
            // CheckUIVisibility uses for the add button.
            int iMaxCount = (int)SHARE_GROUP_MAX_COUNT.SGMC_ADDRESS;
            for (int i = 0; i < iMaxCount; i++)
            {
                m_WEditUintData_Address = new WEditUintData_Address();
                m_WEditUintData_Address.Address_Delete += new
                    RoutedEventHandler(UserControl_Address_Delete);
                m_WEditUintData_Address.SetCurrentShareGroup(SHARE_GROUP.SG_ADDRESS);
                StackPanelData.Children.Add(m_WEditUintData_Address);
                // The pool is owned by StackPanelData, so the field does not keep the last row.
                m_WEditUintData_Address = null;
            }

            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetDisplayCard() != null)
                {
                    // The group title comes from the display card, while the data comes from the
                    // temporary card.
                    GroupTitle.Content = WSSystem.GetSystem().GetDisplayCard().GroupName(SHARE_GROUP.SG_ADDRESS).ToString();
                }
            }
        }

        private void BN_GroupAdder_Click(object sender, RoutedEventArgs e)
        {
            AddressAdd(true);
        }

        private void AddressAdd(bool bFocus = false)
        {
            // The first category mapped to the address group supplies the ID range for the new
            // field.
            WCFieldCateID groupID = WSCard.GetCateIDbyShareGroup(SHARE_GROUP.SG_ADDRESS)[0];
            WCFieldID uint_id = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(groupID);
            WSField wsField = new WSField(uint_id, "");
            // With no side link, GetFlowDirection returns left-to-right for the new row.
            wsField.Side = CARDSIDE.CS_NOLINK;

            WXAddressObject tempRecData = wsField.GetBinInfo();

            // A field with no recognition charset takes the product's default kernel charset.
            if (tempRecData.RegCharSet == WRECOG_CharSet.PP_NULL)
                tempRecData.RegCharSet = WSSystem.GetSystem().GetProduct().GetDefaultKernelCharset(false);

            // An empty country is given the current region's code.
            if (string.IsNullOrEmpty(tempRecData.country))
                SetDefaultCountry(ref wsField);
            AddUintData(ref wsField, bFocus);
        }

        public void AddUintData(ref WSField wsField, bool bToFocus = false)
        {
            AllocNullBinField(ref wsField);
            // The field is appended first, so its index is Count - 1; with two existing addresses
            // the count becomes three and row 2 is the one shown.
            xGrobal.GetGlobal().TempCard.Address.Add(wsField);
            for (int i = 0; i < StackPanelData.Children.Count; i++)
            {
                if (i == xGrobal.GetGlobal().TempCard.Address.Count - 1)
                {
                    m_WEditUintData_Address = StackPanelData.Children[i] as WEditUintData_Address;
                    m_WEditUintData_Address.Visibility = Visibility.Visible;
                    m_WEditUintData_Address.SetField(ref wsField, GetFlowDirection(wsField));
                    break;
                }
            }
            if (bToFocus)
            {
                m_WEditUintData_Address.SetBinDataExpanded();
                // A layout pass lets the newly expanded row measure itself before its street box
                // receives focus.
                StackPanelData.UpdateLayout();
                m_WEditUintData_Address.street.theText.Focus();
            }
            m_WEditUintData_Address = null;
            CheckUIVisibility();
        }

        private void AllocNullBinField(ref WSField wsField)
        {
            WXAddressObject tempRecData = wsField.GetBinInfo();
            // Nulls become empty strings so the row controls receive strings.
            if (tempRecData.Street == null) tempRecData.Street = "";
            if (tempRecData.city == null) tempRecData.city = "";
            if (tempRecData.state == null) tempRecData.state = "";
            if (tempRecData.zip == null) tempRecData.zip = "";
            if (string.IsNullOrEmpty(tempRecData.country))
                SetDefaultCountry(ref wsField);
        }

        private static void SetDefaultCountry(ref WSField wsField)
        {
            // The country key is taken from the region reported by RegionHelper.
            string CountryCode = RegionHelper.GetLocationCode();
            wsField.GetBinInfo().SetCountryKey(CountryCode);
        }

        private void UserControl_Address_Delete(object sender, RoutedEventArgs e)
        {
            // The row's position in Children is also its index in the address list, so one counter
            // serves both removals.
            int iCount = 0;
            foreach (var ele in StackPanelData.Children)
            {
                if (((WEditUintData_Address)ele) == sender)
                {
                    xGrobal.GetGlobal().TempCard.Address.RemoveAt(iCount);
                    // The row is removed along with its address, so the rows after it shift up and
                    // stay aligned with the list.
                    StackPanelData.Children.RemoveAt(iCount);
                    m_WEditUintData_Address = new WEditUintData_Address();
                    m_WEditUintData_Address.Address_Delete += new
                        RoutedEventHandler(UserControl_Address_Delete);  
                    m_WEditUintData_Address.SetCurrentShareGroup(SHARE_GROUP.SG_ADDRESS);
                    m_WEditUintData_Address.Visibility = Visibility.Collapsed;
                    // A new collapsed row is appended at the end to keep the pool at full size.
                    StackPanelData.Children.Add(m_WEditUintData_Address);
                    m_WEditUintData_Address = null;
                    // The button is made visible directly here, and CheckUIVisibility is not
                    // called.
                    BN_GroupAdder.Visibility = Visibility.Visible;
                    break;
                }
                iCount++;
            }
        }

        private void WEdit_Address_OnMsgPassCheckReadOnly(object sender, EditViewInnerPassingEventArgs e)
        {
            CheckUIVisibility();
        }

        private void CheckUIVisibility()
        {
            // In edit mode the title and border are always shown, even with no addresses, so the
            // user can add one.
            if (!xGrobal.GetGlobal().IsReadOnly)
            {
                BN_GroupAdder.Visibility = Visibility.Visible;
                GroupTitle.Visibility = Visibility.Visible;
                BorderAddress.Visibility = Visibility.Visible;

                if (xGrobal.GetGlobal().TempCard != null)
                {
                    int iMaxCount = (int)SHARE_GROUP_MAX_COUNT.SGMC_ADDRESS;
                    // When the address count reaches the pool size the add button is hidden,
                    // because there is no free row left to fill.
                    if (xGrobal.GetGlobal().TempCard.Address.Count < iMaxCount)
                    {
                        if (!xGrobal.GetGlobal().IsReadOnly)
                            BN_GroupAdder.Visibility = Visibility.Visible;
                    }
                    else
                        BN_GroupAdder.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                BN_GroupAdder.Visibility = Visibility.Collapsed;
                // In read-only mode an empty address group hides its title and border entirely.
                if (xGrobal.GetGlobal().TempCard.Address.Count == 0)
                {
                    GroupTitle.Visibility = Visibility.Collapsed;
                    BorderAddress.Visibility = Visibility.Collapsed;
                }
                else
                {
                    GroupTitle.Visibility = Visibility.Visible;
                    BorderAddress.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
