/*
 * Backs the account window: once it has loaded, UpdateUI writes the subscribe button caption and
 * every status field, replacing whatever each held.
 */
using System.Windows;

namespace WCSevenX.WC_Account
{
    /// <summary>
    /// Interaction logic for AccountInfoWindow.xaml
    /// </summary>
    public partial class AccountInfoWindow : Window
    {
        public AccountInfoWindow()
        {
            // Creates the named elements that UpdateUI writes to, so it must run before any of
            // them are touched.
            InitializeComponent();
        }

        private void AccountInfoWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateUI();
        }

        private void BtnSubscribe_OnClick(object sender, RoutedEventArgs e)
        {
        }

        private void UpdateUI()
        {
            btnSubscribe.Content = "";
            tbSubscriptionStatus.Text = "";
            labelAccount.Content = "";
            tbDeviceStatus.Text = "";
            tb365Status.Text = "";
            tbSalesforceStatus.Text = "";
        }
    }
}
