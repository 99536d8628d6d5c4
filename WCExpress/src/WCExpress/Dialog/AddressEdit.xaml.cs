/*
 * A modal address editor for one contact address field, picked by a WCFieldID. The constructor
 * copies that field's stored street, city, state, zip, country and charset into the shared
 * AddressEditDlg_* slots on the Global resource. Window_Loaded fills the localized labels, the
 * country list and five full-address layouts built from those slots. Each text or country change
 * writes back to the slots and rebuilds the layouts. OK copies the slots and the chosen layout
 * into the field's own storage and refreshes the edit control that shows it; Cancel blanks the
 * slots and closes.
 */
using System.Windows;
using System.Windows.Controls;
using WCExpress.WCEdit;
using MiriVio;
using WMSystem;
using GlobalObj;

namespace WCExpress.Dialog
{
    public partial class AddressEdit : Window
    {
        /// <summary>
        /// Shared binding object, fetched from application resources when the dialog is
        /// constructed; Window_Loaded writes the localized label and button strings into it.
        /// </summary>
        BindingObject g_BindingObj = (BindingObject)Application.Current.FindResource("BindingObject");
        MLG_WCEXPRESS langConvertion = null;

        /// <summary>
        /// Shared state object, also from application resources. The AddressEditDlg_* slots on it
        /// are the dialog's working copy of the address, which other dialogs can also see.
        /// </summary>
        Global g_GlobalObj = (Global)Application.Current.FindResource("Global");

        /// <summary>
        /// Selects which stored address the constructor loads from and OK_Click writes back to.
        /// </summary>
        private MiriVio.WCFieldID fieldID;
        /// <summary>
        /// Text of the currently selected full-address layout. It stays empty until the first
        /// selection event, and OK_Click stores it as the field's combined address.
        /// </summary>
        private string fullAddress = "";
        /// <summary>
        /// References to the five layout items, kept so Full_Address_SelectionChanged can read the
        /// text at the selected index.
        /// </summary>
        private ComboBoxItem item1, item2, item3, item4, item5;

        /// <param name="fieldID"></param>
        public AddressEdit(MiriVio.WCFieldID fieldID)
        {
            DebugWriter.WriteLog("[AddressEdit]AddressEdit()...");

            this.InitializeComponent();

            this.fieldID = fieldID;

            #region 值的套用
            // These checks are independent ifs, but fieldID holds one value, so at most one block
            // runs. If no block matches, the working slots keep whatever an earlier dialog left in
            // them.
            if (fieldID == WCFieldID.Office_Address1)
            {
                g_GlobalObj.AddressEditDlg_Street  = g_GlobalObj.OutlookOffice_Address_Street;
                g_GlobalObj.AddressEditDlg_City    = g_GlobalObj.OutlookOffice_Address_City;
                g_GlobalObj.AddressEditDlg_State   = g_GlobalObj.OutlookOffice_Address_State;
                g_GlobalObj.AddressEditDlg_Zip      = g_GlobalObj.OutlookOffice_Address_Zip;
                g_GlobalObj.AddressEditDlg_Country = g_GlobalObj.OutlookOffice_Address_Country;
                g_GlobalObj.AddressEditDlg_CharSet = g_GlobalObj.OutlookOffice_Address_CharSet;
            }
            if (fieldID == WCFieldID.Office_Address2)
            {
                g_GlobalObj.AddressEditDlg_Street  = g_GlobalObj.NotUseOffice_Address_Street;
                g_GlobalObj.AddressEditDlg_City    = g_GlobalObj.NotUseOffice_Address_City;
                g_GlobalObj.AddressEditDlg_State   = g_GlobalObj.NotUseOffice_Address_State;
                g_GlobalObj.AddressEditDlg_Zip      = g_GlobalObj.NotUseOffice_Address_Zip;
                g_GlobalObj.AddressEditDlg_Country = g_GlobalObj.NotUseOffice_Address_Country;
                g_GlobalObj.AddressEditDlg_CharSet = g_GlobalObj.NotUseOffice_Address_CharSet;
            }
            if (fieldID == WCFieldID.Home_Address1)
            {
                g_GlobalObj.AddressEditDlg_Street  = g_GlobalObj.OutlookHome_Address_Street;
                g_GlobalObj.AddressEditDlg_City    = g_GlobalObj.OutlookHome_Address_City;
                g_GlobalObj.AddressEditDlg_State   = g_GlobalObj.OutlookHome_Address_State;
                g_GlobalObj.AddressEditDlg_Zip      = g_GlobalObj.OutlookHome_Address_Zip;
                g_GlobalObj.AddressEditDlg_Country = g_GlobalObj.OutlookHome_Address_Country;
                g_GlobalObj.AddressEditDlg_CharSet = g_GlobalObj.OutlookHome_Address_CharSet;
            }
            if (fieldID == WCFieldID.Other_Address1)
            {
                g_GlobalObj.AddressEditDlg_Street = g_GlobalObj.OutlookOther_Address_Street;
                g_GlobalObj.AddressEditDlg_City = g_GlobalObj.OutlookOther_Address_City;
                g_GlobalObj.AddressEditDlg_State = g_GlobalObj.OutlookOther_Address_State;
                g_GlobalObj.AddressEditDlg_Zip = g_GlobalObj.OutlookOther_Address_Zip;
                g_GlobalObj.AddressEditDlg_Country = g_GlobalObj.OutlookOther_Address_Country;
                g_GlobalObj.AddressEditDlg_CharSet = g_GlobalObj.OutlookOther_Address_CharSet;
            }
            // These three IDs all load from the same NotUse_* source. OK_Click has no branch for
            // them, so for these IDs OK only closes the dialog.
            if (fieldID == WCFieldID.Office_Address3 || fieldID == WCFieldID.Home_Address2 || fieldID == WCFieldID.Other_Address2)
            {
                g_GlobalObj.AddressEditDlg_Street = g_GlobalObj.NotUse_Street;
                g_GlobalObj.AddressEditDlg_City = g_GlobalObj.NotUse_City;
                g_GlobalObj.AddressEditDlg_State = g_GlobalObj.NotUse_State;
                g_GlobalObj.AddressEditDlg_Zip = g_GlobalObj.NotUse_Zip;
                g_GlobalObj.AddressEditDlg_Country = g_GlobalObj.NotUse_Country;
                g_GlobalObj.AddressEditDlg_CharSet = g_GlobalObj.NotUse_CharSet;
            }
            // Converts the stored recognition charset into the UI charset that CreateCountryCombo
            // uses to choose the country-name language. All three Chinese variants map to
            // CHINESE_TC. A value with no case here is left as it is.
            switch ((WRECOG_CharSet)g_GlobalObj.AddressEditDlg_CharSet)
            {
                case WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.ENGLISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_HK:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.CHINESE_TC;
                    break;
                case WRECOG_CharSet.PP_CHARSET_DANISH_AUTO:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.DANISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_GERMAN_AUTO:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.GERMAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SPANISH_AUTO:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.SPANISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_FINNISH_AUTO:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.FINNISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_FRENCH_AUTO:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.FRENCH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_HUNGARIAN_AUTO:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.HUNGARIAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_ITALIAN_AUTO:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.ITALIAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_DUTCH_AUTO:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.DUTCH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_NORWEGIAN_AUTO:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.NORWEGIAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_POLISH_AUTO:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.POLISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_ENGLISH_UK:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.GB;
                    break;
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_AUTO:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.PORTUGUESE;
                    break;
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_BRAZIL:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.PORTUGUESE_BZ;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SWEDISH_AUTO:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.SWEDISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_TURKISH_AUTO:
                    g_GlobalObj.AddressEditDlg_CharSet = WCUI_CharSet.TURKISH;
                    break;
            }
            #endregion

            DebugWriter.WriteLog("[AddressEdit]AddressEdit()...done");
        }

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DebugWriter.WriteLog("[AddressEdit]CancelBtn_Click()...");
            // Only the working slots are blanked; the field-specific stores are untouched, so the
            // saved address stays as it was. CharSet is not reset.
            g_GlobalObj.AddressEditDlg_Street    = "";
            g_GlobalObj.AddressEditDlg_City      = "";
            g_GlobalObj.AddressEditDlg_State     = "";
            g_GlobalObj.AddressEditDlg_Zip       = "";
            g_GlobalObj.AddressEditDlg_Country   = "";
            DebugWriter.WriteLog("[AddressEdit]CancelBtn_Click()...done");

            this.Close();
        }
        #region 窗体事件
        #region private void Window_Loaded(object sender, RoutedEventArgs e)
        /// <param name="sender">the sender</param>
        /// <param name="e">arguments</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DebugWriter.WriteLog("[AddressEdit]Window_Loaded()...");

            // The label strings come from the current system UI language, not from the address
            // charset. The charset only affects the country names.
            langConvertion = new MLG_WCEXPRESS(WMSystem.WSystem.GetSystem().UILang);

            g_BindingObj.EDITDLG_ADDRESS_TITLE      = langConvertion.GetStringByID("IDS_UI_EDITDLG_ADDRESS_TITLE");
            g_BindingObj.EDITDLG_ADDRESS_FULL       = langConvertion.GetStringByID("IDS_UI_EDITDLG_ADDRESS_FULL");
            g_BindingObj.EDITDLG_ADDRESS_STREET     = langConvertion.GetStringByID("IDS_UI_EDITDLG_ADDRESS_STREET");
            g_BindingObj.EDITDLG_ADDRESS_CITY       = langConvertion.GetStringByID("IDS_UI_EDITDLG_ADDRESS_CITY");
            g_BindingObj.EDITDLG_ADDRESS_STATE      = langConvertion.GetStringByID("IDS_UI_EDITDLG_ADDRESS_STATE");
            g_BindingObj.EDITDLG_ADDRESS_ZIP        = langConvertion.GetStringByID("IDS_UI_EDITDLG_ADDRESS_ZIP");
            g_BindingObj.EDITDLG_ADDRESS_COUNTRY    = langConvertion.GetStringByID("IDS_UI_EDITDLG_ADDRESS_COUNTRY");

            g_BindingObj.CONFIRM = langConvertion.GetStringByID("IDS_UI_CHINESEOPTION_CONFIRM");
            g_BindingObj.CANCEL = langConvertion.GetStringByID("IDS_UI_CHINESEOPTION_CANCEL");

            // The country list is built first so that selecting the stored country is in place
            // before the layouts are built from the slots.
            CreateCountryCombo();
            CreateFullAddressComboBox();
            DebugWriter.WriteLog("[AddressEdit]Window_Loaded()...done");
        }
        #endregion
        #region private void Full_Address_SelectionChanged(object sender, SelectionChangedEventArgs e)
        private void Full_Address_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Indexes 0 to 4 match item1 to item5 in build order. Any other index, such as -1
            // while the list is cleared, leaves fullAddress unchanged.
            switch (Full_Address_ComboBox.SelectedIndex)
            {
                case 0:
                    this.fullAddress = item1.Content.ToString();
                    break;
                case 1:
                    this.fullAddress = item2.Content.ToString();
                    break;
                case 2:
                    this.fullAddress = item3.Content.ToString();
                    break;
                case 3:
                    this.fullAddress = item4.Content.ToString();
                    break;
                case 4:
                    this.fullAddress = item5.Content.ToString();
                    break;
            }
        }
        #endregion

        void CreateFullAddressComboBox()
        {
            // Saves the user's chosen layout before clearing, so that rebuilding on each keystroke
            // keeps the same layout selected.
            int selectedIndex = Full_Address_ComboBox.SelectedIndex;
            Full_Address_ComboBox.Items.Clear();

            item1 = new ComboBoxItem();
            // Country, state, city and street are joined with no separator, then zip follows a
            // comma. For example, street "1 Main St", city "Springfield", state "IL", zip "62701"
            // and country "USA" give "USAILSpringfield1 Main St, 62701".
            item1.Content = g_GlobalObj.AddressEditDlg_Country + g_GlobalObj.AddressEditDlg_State + g_GlobalObj.AddressEditDlg_City + g_GlobalObj.AddressEditDlg_Street + ", " + g_GlobalObj.AddressEditDlg_Zip;
            Full_Address_ComboBox.Items.Add(item1);

            item2 = new ComboBoxItem();
            // Commas follow only street and city, so the same example gives "1 Main St,
            // Springfield, IL62701USA".
            item2.Content = g_GlobalObj.AddressEditDlg_Street + ", " + g_GlobalObj.AddressEditDlg_City + ", " + g_GlobalObj.AddressEditDlg_State + g_GlobalObj.AddressEditDlg_Zip + g_GlobalObj.AddressEditDlg_Country;
            Full_Address_ComboBox.Items.Add(item2);

            item3 = new ComboBoxItem();
            // Street, then a comma, then zip, city, state and country run together. The example
            // gives "1 Main St, 62701SpringfieldILUSA".
            item3.Content = g_GlobalObj.AddressEditDlg_Street + ", " + g_GlobalObj.AddressEditDlg_Zip +  g_GlobalObj.AddressEditDlg_City + g_GlobalObj.AddressEditDlg_State + g_GlobalObj.AddressEditDlg_Country;
            Full_Address_ComboBox.Items.Add(item3);

            item4 = new ComboBoxItem();
            // Prefixes the "〒" mark, then zip, country, state, city and street with no separators.
            // Item5 is the same order without the mark.
            item4.Content = "〒" + g_GlobalObj.AddressEditDlg_Zip + g_GlobalObj.AddressEditDlg_Country + g_GlobalObj.AddressEditDlg_State + g_GlobalObj.AddressEditDlg_City + g_GlobalObj.AddressEditDlg_Street;
            Full_Address_ComboBox.Items.Add(item4);

            item5 = new ComboBoxItem();
            item5.Content = g_GlobalObj.AddressEditDlg_Zip + g_GlobalObj.AddressEditDlg_Country + g_GlobalObj.AddressEditDlg_State + g_GlobalObj.AddressEditDlg_City + g_GlobalObj.AddressEditDlg_Street;
            Full_Address_ComboBox.Items.Add(item5);

            // On the first build the saved index is -1, so the first layout is chosen. Setting the
            // index after the clear raises the selection handler again, so fullAddress takes the
            // rebuilt text.
            Full_Address_ComboBox.SelectedIndex = selectedIndex < 0 ? 0 : selectedIndex;
        }

        void CreateCountryCombo()
        {
            //get the charset
            string charsetStr = "ENGLISH";
            // A charset of 0 falls back to the system UI language name. Otherwise the string form
            // of the charset value is used as the language key for country names.
            if (g_GlobalObj.AddressEditDlg_CharSet == 0)
                charsetStr = WSystem.GetSystem().UILang;
            else
                charsetStr = g_GlobalObj.AddressEditDlg_CharSet.ToString();

            MLG_COUNTRYCODELANG countrycodeLangConversion;
            // Two keys are renamed before lookup: "Russian" becomes "RUSSIA" and "PT" becomes
            // "PORTUGUESE(PT)". Every other key is passed through unchanged.
            if (charsetStr == "Russian")
            {
                countrycodeLangConversion = new MLG_COUNTRYCODELANG("RUSSIA");
            }
            else if (charsetStr == "PT")
                countrycodeLangConversion = new MLG_COUNTRYCODELANG("PORTUGUESE(PT)");
            else
                countrycodeLangConversion = new MLG_COUNTRYCODELANG(charsetStr);

            // Reads the country table in two passes. The first collects each entry's key and
            // string ID. The second translates the IDs into the chosen language.
            XCountryCode countryCode = XGlobalStorage.GetGlobalX().CountryCode;
            int count = countryCode.CountryCount;
            string[] keys = new string[count];
            MLG_COUNTRYCODE.strID[] ids = new MLG_COUNTRYCODE.strID[count];

            for (int i = 0; i < count; i++)
            {
                keys[i] = countryCode.GetKey(i);
                ids[i] = countryCode.GetID(i);
            }

            Country_Combo.Items.Clear();
            for (int i = 0; i < count; i++)
            {
                string key = keys[i];
                MLG_COUNTRYCODE.strID id = ids[i];

                string str = countrycodeLangConversion.GetStringByID(id.ToString());

                // Countries with no translation in that language are skipped. Because of this,
                // combo positions can differ from positions in the country table, so selection is
                // by name, not by index.
                if (str != null && str.Length > 0)
                {
                    Country_Combo.Items.Add(str);
                }
            }

            // Selects the stored country by its display text. If that name is not in the list,
            // nothing is selected.
            Country_Combo.SelectedValue = g_GlobalObj.AddressEditDlg_Country;

        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DebugWriter.WriteLog("[AddressEdit]OK_Click()...");
            #region 值的利用
            // Each branch commits the working slots and the chosen layout to one field's storage.
            // It then pushes the combined text into that field's edit control, looked up by ID
            // from the Outlook or not-used control set.
            if (fieldID == WCFieldID.Office_Address1)
            {
                g_GlobalObj.OutlookOffice_Address       = fullAddress;
                g_GlobalObj.OutlookOffice_Address_Street   = g_GlobalObj.AddressEditDlg_Street;
                g_GlobalObj.OutlookOffice_Address_City     = g_GlobalObj.AddressEditDlg_City;
                g_GlobalObj.OutlookOffice_Address_State    = g_GlobalObj.AddressEditDlg_State;
                g_GlobalObj.OutlookOffice_Address_Zip       = g_GlobalObj.AddressEditDlg_Zip;
                g_GlobalObj.OutlookOffice_Address_Country  = g_GlobalObj.AddressEditDlg_Country;
                g_GlobalObj.OutlookOffice_Address_CharSet  = g_GlobalObj.AddressEditDlg_CharSet;
                // The lookup result is cast directly to WEditUintControl_TextBlock, so the control
                // registered for this ID must be that type.
                WEditUintControl_TextBlock editUint_BusinessAddrees = (WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Office_Address1);
                editUint_BusinessAddrees.SetTextBoxContent(g_GlobalObj.OutlookOffice_Address);
            }
            if (fieldID == WCFieldID.Office_Address2)
            {
                g_GlobalObj.NotUseOffice_Address       = fullAddress;
                g_GlobalObj.NotUseOffice_Address_Street   = g_GlobalObj.AddressEditDlg_Street;
                g_GlobalObj.NotUseOffice_Address_City     = g_GlobalObj.AddressEditDlg_City;
                g_GlobalObj.NotUseOffice_Address_State    = g_GlobalObj.AddressEditDlg_State;
                g_GlobalObj.NotUseOffice_Address_Zip       = g_GlobalObj.AddressEditDlg_Zip;
                g_GlobalObj.NotUseOffice_Address_Country  = g_GlobalObj.AddressEditDlg_Country;
                g_GlobalObj.NotUseOffice_Address_CharSet  = g_GlobalObj.AddressEditDlg_CharSet;
                WEditUintControl_TextBlock editUint_BusinessAddrees2 = (WEditUintControl_TextBlock)WCEditNotUseData.GetNotUseUserControlbyID(WCFieldID.Office_Address2);
                editUint_BusinessAddrees2.SetTextBoxContent(g_GlobalObj.NotUseOffice_Address);
            }
            if (fieldID == WCFieldID.Home_Address1)
            {
                g_GlobalObj.OutlookHome_Address = fullAddress;
                g_GlobalObj.OutlookHome_Address_Street = g_GlobalObj.AddressEditDlg_Street;
                g_GlobalObj.OutlookHome_Address_City = g_GlobalObj.AddressEditDlg_City;
                g_GlobalObj.OutlookHome_Address_State = g_GlobalObj.AddressEditDlg_State;
                g_GlobalObj.OutlookHome_Address_Zip = g_GlobalObj.AddressEditDlg_Zip;
                g_GlobalObj.OutlookHome_Address_Country = g_GlobalObj.AddressEditDlg_Country;
                g_GlobalObj.OutlookHome_Address_CharSet = g_GlobalObj.AddressEditDlg_CharSet;
                WEditUintControl_TextBlock editUint_HomeAddrees = (WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Home_Address1);
                editUint_HomeAddrees.SetTextBoxContent(g_GlobalObj.OutlookHome_Address);
            }
            if (fieldID == WCFieldID.Other_Address1)
            {
                g_GlobalObj.OutlookOther_Address = fullAddress;
                g_GlobalObj.OutlookOther_Address_Street = g_GlobalObj.AddressEditDlg_Street;
                g_GlobalObj.OutlookOther_Address_City = g_GlobalObj.AddressEditDlg_City;
                g_GlobalObj.OutlookOther_Address_State = g_GlobalObj.AddressEditDlg_State;
                g_GlobalObj.OutlookOther_Address_Zip = g_GlobalObj.AddressEditDlg_Zip;
                g_GlobalObj.OutlookOther_Address_Country = g_GlobalObj.AddressEditDlg_Country;
                g_GlobalObj.OutlookOther_Address_CharSet = g_GlobalObj.AddressEditDlg_CharSet;
                WEditUintControl_TextBlock editUint_OtherAddrees = (WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(WCFieldID.Other_Address1);
                editUint_OtherAddrees.SetTextBoxContent(g_GlobalObj.OutlookOther_Address);
            }
            #endregion
            DebugWriter.WriteLog("[AddressEdit]OK_Click()...done");
            this.Close();
        }

        /// <summary>
        /// Each text handler stores the new value in its working slot and rebuilds all five layouts
        /// at once, so the preview always reflects the latest typing.
        /// </summary>
        private void Street_TextChanged(object sender, TextChangedEventArgs e)
        {
            g_GlobalObj.AddressEditDlg_Street = Street.Text;
            CreateFullAddressComboBox();
        }

        private void City_TextChanged(object sender, TextChangedEventArgs e)
        {
            g_GlobalObj.AddressEditDlg_City = City.Text;
            CreateFullAddressComboBox();
        }

        private void State_TextChanged(object sender, TextChangedEventArgs e)
        {
            g_GlobalObj.AddressEditDlg_State = State.Text;
            CreateFullAddressComboBox();
        }

        private void Zip_TextChanged(object sender, TextChangedEventArgs e)
        {
            g_GlobalObj.AddressEditDlg_Zip = Zip.Text;
            CreateFullAddressComboBox();
        }

        private void Country_Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The country comes from the selected item's text, which is the localized name, and is
            // then mirrored into the combo's text.
            g_GlobalObj.AddressEditDlg_Country = Country_Combo.SelectedItem.ToString();
            Country_Combo.Text = g_GlobalObj.AddressEditDlg_Country;
            CreateFullAddressComboBox();
        }
    }
    #endregion
}
