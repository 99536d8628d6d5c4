/*
 * Dialog that lets the user correct a phone number before a Skype call or SMS: the caller sets
 * ShowPhone, FixPhone and IsCall, then shows it. On load it fills a country combo box, picks the
 * country saved in the project's Skype settings or else the default for the UI language, and shows
 * FixPhone converted to international form for that country. Changing the country rebuilds the
 * number from the original FixPhone, and Send stores the chosen country back into the project
 * settings so the next dialog starts with it. The edited number goes back to the caller through
 * FixPhone.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using WSBSystem;
using MiriVio;
using MiriVio;
using WSBScan;
using WSBUtility;

namespace WSAUtilityUI
{
    public partial class WSASkypePhoneFixDlg : System.Windows.Window
    {
		#region [vars]

		private MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();

        /// <summary>
        /// Number shown unchanged in tbPhoneSrc for reference; no conversion is applied to it.
        /// </summary>
        public string ShowPhone { get; set; }

        /// <summary>
        /// Going in, the number to convert; coming out, whatever tbPhone holds when the window
        /// closes.
        /// </summary>
        public string FixPhone { get; set; }

        /// <summary>
        /// Only chooses the window title: the call text when true, the SMS text otherwise.
        /// </summary>
        public bool IsCall { get; set; }
		#endregion

        public WSASkypePhoneFixDlg()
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
        /// Runs on every close, including Cancel, so FixPhone always ends up with the edited text;
        /// callers tell Send from Cancel by DialogResult.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            FixPhone = tbPhone.Text;
        }

        private void btSend_Click(object sender, RoutedEventArgs e)
        {
            FixPhone = tbPhone.Text;
            this.DialogResult = true;

            // Nothing is saved when no country is selected, so the previous setting is kept; the
            // saved ID.ToString() value is what MainWnd_Loaded later parses with
            // MLG_COUNTRYCODE.GetIDByString.
            XCountryCodeCell data = (XCountryCodeCell)cbLanguage.SelectedItem;
            if (data != null)
            {
                string newValue = data.ID.ToString();
                WSSystem.GetSystem().GetCurrProject().SetSettingValue("Skype.Setting", "UserSetting", "strLanguage", newValue);
            }

            Close();
        }

        private void MainWnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            // A false result marks the close as a cancel, although Window_Closed still copies
            // tbPhone into FixPhone.
            this.DialogResult = false;
            Close();
        }


        private void MainWnd_Loaded(object sender, RoutedEventArgs e)
        {
            WSSystem.GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "MainWnd_Loaded 1");
            // The default country follows the product UI language; a non-empty saved "strLanguage"
            // setting overrides it.
            MLG_COUNTRYCODE.strID currCode = XCountryCode.GetDefaultCountryCodeByUI(GetSystem().GetProduct().UILanguage);

            string projectLanguage;
            GetSystem().GetCurrProject().GetSettingValue("Skype.Setting", "UserSetting", "strLanguage", out projectLanguage);
            if (!string.IsNullOrEmpty(projectLanguage))
            {
                currCode = MLG_COUNTRYCODE.GetIDByString(projectLanguage);
            }
            string currLanguage = XCountryCode.GetKeyByID(currCode);

            // Only countries listed by GetCallPhoneCountryID appear, and entries without a
            // localized cell for the UI language are skipped, so a combo index can be lower than
            // the loop index.
            string[] rep = KernelAddressPhone.GetCallPhoneCountryID();
            int howMany = rep.Length;
            int newIndex = -1;
            WSSystem.GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "MainWnd_Loaded 2" + " " + howMany.ToString());
            for (int index = 0; index < howMany; index++)
            {
                string item = rep[index];
     
             
                WSSystem.GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "MainWnd_Loaded 2a" + " " + item);
                MLG_COUNTRYCODE.strID countryCodeID = XCountryCode.GetIDbyKey(item.ToLower());
                WSSystem.GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "MainWnd_Loaded 2b" + " " + countryCodeID.ToString());

                XCountryCodeCell cell = XGlobalStorage.GetGlobalX().CountryCode.GetCellByID(countryCodeID, GetSystem().GetProduct().UILanguage);
                if (cell != null)
                {
                    WSSystem.GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "MainWnd_Loaded 2d" + " " + cell.Key);
                    cbLanguage.Items.Add(cell);
                    WSSystem.GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "MainWnd_Loaded 2e" + " " + currLanguage);

                    // Setting SelectedIndex here fires cbLanguage_SelectionChanged, which fills
                    // tbPhone early; that text is overwritten at the end of this method.
                    if (cell.Key == currLanguage)
                    {
                        int pos = cbLanguage.Items.IndexOf(cell);

                        WSSystem.GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "MainWnd_Loaded 2g" + " " + cbLanguage.Items.Count.ToString() + "   " + index.ToString());
                        cbLanguage.SelectedIndex = pos;
                        newIndex = pos;
                        WSSystem.GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "MainWnd_Loaded 2h ");
                    }
                    WSSystem.GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "MainWnd_Loaded 2i ");
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "MainWnd_Loaded 2i ");
                }
            }
            // If no entry matched, newIndex is still -1 and the box stays without a selection.
            if (cbLanguage.SelectedIndex <= 0)
            {
                cbLanguage.SelectedIndex = newIndex;
            }

            WSSystem.GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "MainWnd_Loaded 3");
            if (IsCall)
            {
                MainWnd.Title = Text["ID_SKYPE_CALL"];
            }
            else
            {
                MainWnd.Title = Text["ID_SKYPE_SMS"];
            }

            tbPhoneSrc.Text = ShowPhone;

            // The number is converted with currCode rather than the combo selection, so the saved
            // country still applies even when it is missing from the list.
            string fixPhone = KernelAddressPhone.GetPhoneNumOverSea(FixPhone, currCode);
            WSSystem.GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "MainWnd_Loaded 4");
            // FixPhoneBeforeSkypout edits the string in place through ref.
            WSBUtility.WSUtility.FixPhoneBeforeSkypout(ref fixPhone);
            WSSystem.GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "MainWnd_Loaded 5");
            tbPhone.Text = fixPhone;

        }

        private void cbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Always starts from the original FixPhone rather than tbPhone, so manual edits in
            // tbPhone are replaced when the country changes.
            XCountryCodeCell xSelectCell = (XCountryCodeCell)cbLanguage.SelectedItem;
            if (!string.IsNullOrEmpty(FixPhone))
            {
                string fixPhone = KernelAddressPhone.GetPhoneNumOverSea(FixPhone, xSelectCell.ID);
                WSBUtility.WSUtility.FixPhoneBeforeSkypout(ref fixPhone);

                tbPhone.Text = fixPhone;
            }
        }
    }
}
