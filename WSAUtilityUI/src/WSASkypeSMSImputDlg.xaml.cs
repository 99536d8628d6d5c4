/*
 * Dialog for composing a Skype SMS: the caller sets Phone, shows the dialog, and after Send reads
 * back the edited Phone and the message text from Content. On load it lists the callable
 * countries, preselects the one for the product UI language, and converts Phone to international
 * form; a number already starting with '+' is only normalized and the country box is disabled.
 * Changing the country rebuilds the number from Phone.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;
using WSBSystem;
using MiriVio;
using MiriVio;

namespace WSAUtilityUI
{
    public partial class WSASkypeSMSImputDlg : System.Windows.Window
    {
        #region [vars]

        string m_Cont;
        string m_phone;
        private MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();

        public string Phone
        {
            get { return m_phone; }
            set { m_phone = value; }

        }

        public string Content
        {
            get { return m_Cont; }
            set { m_Cont = value; }
        }
        #endregion


        public WSASkypeSMSImputDlg()
        {
            InitializeComponent();

        }

        public MLG_WOPTIONDLG Text
        {
            get
            {
                return m_Mlg;
            }
        }

        public string GetString(MLG_WOPTIONDLG.strID sID)
        {
            if (WSSystem.GetSystem() != null)
                return WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", (int)sID);
            return "";
        }

        WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }


        /// <summary>
        /// Runs on every close, so Phone receives the tbPhone text even after Cancel; Content is
        /// set only by Send.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Phone = tbPhone.Text;
        }

        private void btSend_Click(object sender, RoutedEventArgs e)
        {
            Phone = tbPhone.Text;
            Content = tbSMSContent.Text;
            DialogResult = true;

            Close();
        }

        private void MainWnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// DialogResult is left unset here, which a modal WPF window reports to ShowDialog as
        /// false.
        /// </summary>
        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void tbSMSContent_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }


        /// <summary>
        /// Unlike the phone-fix dialog, no saved country setting is read; the default always
        /// follows the UI language.
        /// </summary>
        private void MainWnd_Loaded(object sender, RoutedEventArgs e)
        {
            MLG_COUNTRYCODE.strID code = XCountryCode.GetDefaultCountryCodeByUI(GetSystem().GetProduct().UILanguage);
            string currLanguage = XCountryCode.GetKeyByID(code);

            string[] rep = KernelAddressPhone.GetCallPhoneCountryID();
            int howMany = rep.Length;
            for (int index = 0; index < howMany; index++)
            {
                string item = rep[index];
                MLG_COUNTRYCODE.strID countryCodeID = XCountryCode.GetIDbyKey(item.ToLower());

               
                XCountryCodeCell cell = XGlobalStorage.GetGlobalX().CountryCode.GetCellByID(countryCodeID,GetSystem().GetProduct().UILanguage);
                if (cell != null)
                {
                    cbLanguage.Items.Add(cell);
                    if (cell.Key == currLanguage)
                    {
                        // Count - 1 is the index of the cell just added; the change also fires
                        // cbLanguage_SelectionChanged.
                        cbLanguage.SelectedIndex = cbLanguage.Items.Count - 1;
                    }
                }
            }

            tbPhoneSrc.Text = Phone;

            if (!string.IsNullOrEmpty(Phone))
            {
                // A leading '+' means the number already carries its country code, so no country
                // conversion is applied.
                if (Phone[0] == '+')
                {
                    string fixPhone = Phone;
                    WSBUtility.WSUtility.FixPhoneBeforeSkypout(ref fixPhone);

                    tbPhone.Text = fixPhone;
                    cbLanguage.IsEnabled = false;
                }
                else
                {
                    cbLanguage.IsEnabled = true;
                    string fixPhone = KernelAddressPhone.GetPhoneNumOverSea(Phone, code);
                    WSBUtility.WSUtility.FixPhoneBeforeSkypout(ref fixPhone);

                    tbPhone.Text = fixPhone;
                }
            }
            // Font size follows the project's layout setting, and focus goes to the message box so
            // the user can type straight away.
            tbSMSContent.FontSize = WSSystem.GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
            tbSMSContent.Focus();
        }

        private void cbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            XCountryCodeCell xSelectCell = (XCountryCodeCell)cbLanguage.SelectedItem;

            // Phone still holds the caller's original number while the dialog is open, because it
            // is only overwritten on Send or close.
            if (!string.IsNullOrEmpty(Phone))
            {

              string fixPhone = KernelAddressPhone.GetPhoneNumOverSea(Phone, xSelectCell.ID);
              WSBUtility.WSUtility.FixPhoneBeforeSkypout(ref fixPhone);

                tbPhone.Text = fixPhone;
            }
        }
    }
}
