/*
 * Lists the addresses of the selected card; the one the user picks opens in the map web site.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MiriVio;
using WSBSystem;

namespace WSAUtilityUI
{
    public partial class OpenGoogleAddressWnd : Window
    {
        public OpenGoogleAddressWnd()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            List<WSCard> vCard = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
            if (vCard.Count == 0)
                return;
            for (int i = 0; i < vCard[0].Address.Count; i++)
            {
                WSField address = vCard[0].Address[i];
                AddressList.Items.Add(new ListBoxItem { Content = address.ToString(), Tag = address });
            }
            AddressList.SelectedIndex = 0;
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = AddressList.SelectedItem as ListBoxItem;
            if (item == null)
                return;
            string sUrl = ((WSField)item.Tag).ToGoogleAddressURL();
            if (!string.IsNullOrEmpty(sUrl))
            {
                WSSystem.GetSystem().GoURL(sUrl);
                WSSystem.GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.ShowMap);
            }
            DialogResult = true;
        }
    }
}
