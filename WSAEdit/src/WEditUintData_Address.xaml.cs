using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiriVio;
using WSBSystem;

namespace WSAEdit
{
    /// <summary>
    /// One address of the card: the whole address with its category, and, expanded, its parts
    /// (street, city, state, zip, country) from the field's address object.
    /// </summary>
    public partial class WEditUintData_Address : Grid
    {
        public static readonly RoutedEvent Address_DeleteEvent = EventManager.RegisterRoutedEvent("Address_Delete", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WEditUintData_Address));

        public event RoutedEventHandler Address_Delete
        {
            add { AddHandler(Address_DeleteEvent, value); }
            remove { RemoveHandler(Address_DeleteEvent, value); }
        }

        public WEditUintData_Address()
        {
            InitializeComponent();
            if (WSSystem.GetSystem() != null)
            {
                WDisplayCard display = WSSystem.GetSystem().GetDisplayCard();
                street.SetCurrentBin(display.AddrName(AddrID.ADDR_STREET).ToString());
                city.SetCurrentBin(display.AddrName(AddrID.ADDR_CITY).ToString());
                state.SetCurrentBin(display.AddrName(AddrID.ADDR_STATE).ToString());
                zip.SetCurrentBin(display.AddrName(AddrID.ADDR_ZIP).ToString());
                country.SetCurrentBin(display.AddrName(AddrID.ADDR_COUNTRY).ToString());
                XCountryCode cc = XGlobalStorage.GetGlobalX().CountryCode;
                for (int i = 0; i < cc.CountryCount; i++)
                    country.theCombo.Items.Add(cc.GetCellByIdx(i, WSSystem.GetSystem().GetProduct().UILanguage));
            }
        }

        public void SetCurrentShareGroup(SHARE_GROUP SharGroup)
        {
            DataElement.SetCurrentShareGroup(SharGroup);
            DataElement.theCombo.Items.Clear();
            foreach (WCFieldCateID cate in WSCard.GetCateIDbyShareGroup(SharGroup))
                DataElement.theCombo.Items.Add(WSSystem.GetSystem().GetDisplayCard().CateName(cate).ToString());
            foreach (WEditUintControl_Bin bin in new WEditUintControl_Bin[] { street, city, state, zip })
                bin.SetCurrentGroup(SharGroup);
            country.SetCurrentGroup(SharGroup);
        }

        public void SetField(ref WSField wsf, FlowDirection aFlowDirection = FlowDirection.LeftToRight)
        {
            DataElement.SetCurrentField(ref wsf, aFlowDirection);
            bool bBin = wsf != null && wsf.GetBinInfo() is WXAddressObject;
            BN_Expand.Visibility = bBin ? Visibility.Visible : Visibility.Collapsed;
            if (!bBin)
                BinData.Visibility = Visibility.Collapsed;
            WSField binField = bBin ? wsf : null;
            foreach (WEditUintControl_Bin bin in new WEditUintControl_Bin[] { street, city, state, zip })
                bin.SetCurrentField(ref binField, aFlowDirection);
            country.SetCurrentField(ref binField, aFlowDirection);
        }

        public void SetBinDataExpanded()
        {
            if (BN_Expand.Visibility == Visibility.Visible)
                BN_Expand.IsChecked = true;
        }

        private void BN_Expand_Changed(object sender, RoutedEventArgs e)
        {
            BinData.Visibility = BN_Expand.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        }

        private void BN_DataDelete(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null) xGrobal.GetGlobal().EnableTextModify(true);
            RaiseEvent(new RoutedEventArgs(Address_DeleteEvent));
        }

        private void On_DataMouseEnter(object sender, MouseEventArgs e)
        {
            if (!xGrobal.GetGlobal().IsReadOnly)
                BN_DeleteElement.Visibility = Visibility.Visible;
        }

        private void On_DataMouseLeave(object sender, MouseEventArgs e)
        {
            BN_DeleteElement.Visibility = Visibility.Collapsed;
        }
    }
}
