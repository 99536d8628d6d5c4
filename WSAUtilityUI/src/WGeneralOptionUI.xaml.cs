/*
 * Code-behind of the General options page, which reads the current project's settings into its
 * controls and writes them back. UserControl_Loaded fills the country and address-search-kernel
 * lists, then mirrors each stored setting into radio buttons, check boxes and the font slider
 * while IsLoading is true. Each control's Checked, Unchecked, ValueChanged or SelectionChanged
 * handler reports an edit through NotifyOptionModify with OPID_GENERAL, but only outside loading.
 * OnBtnApply and OnBtnOK both run SaveSetting, which writes every control back to the project
 * setting object and then raises change notifications.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WSBSystem;
using MiriVio;
using WSBUtility;

namespace WSAUtilityUI
{
    public partial class WGeneralOptionUI : UserControl
    {
        /// <summary>
        /// Set true while UserControl_Loaded pushes stored values into controls, so the Checked,
        /// Unchecked and change events those assignments raise are not reported as user edits. It
        /// becomes true only after the country list has been filled and its first item selected.
        /// </summary>
        private bool IsLoading = false;
        MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();
        public WGeneralOptionUI(object lparam)
        {
            InitializeComponent();
        }

        public MLG_WOPTIONDLG Text { get { return m_Mlg; } }
        /// <summary>
        /// Same lookup as in WGeneralOption: the text comes from the WOPTIONDLG.MLG table, or is an
        /// empty string when no system exists yet.
        /// </summary>
        public string GetString(MLG_WOPTIONDLG.strID sID)
        {
            if (WSSystem.GetSystem() != null)
                return WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", (int)sID);
            else
                return "";
        }

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

    

        private WCProjectSetting GetProjectSetting()
        {
            return GetSystem().GetCurrProject().GetProjectSetting();
        }
        /// <summary>
        /// Runs when the control loads; if no system is present, nothing is filled and the controls
        /// keep their designer state. Each setting is read again through the system on every access
        /// rather than held in a local.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (GetSystem() != null)
            {
                // Rebuilds the country list from the global country table, adding one cell per
                // index in the product's UI language, then sorts the view by the cells' Country
                // property.
                cbCountrySel.Items.Clear();
                int iCNT = XGlobalStorage.GetGlobalX().CountryCode.CountryCount;

                for (int i = 0; i < iCNT; i++)
                {
                    MLG_COUNTRYCODE.strID cID = XGlobalStorage.GetGlobalX().CountryCode.GetID(i);
                    cbCountrySel.Items.Add(XGlobalStorage.GetGlobalX().CountryCode.GetCellByIdx(i, GetSystem().GetProduct().UILanguage));
                }
                cbCountrySel.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Country", System.ComponentModel.ListSortDirection.Ascending));
                // Selects the first entry of the sorted view as a fallback; the saved country is
                // looked up further down and replaces this choice when found. With an empty table
                // nothing is selected.
                if (iCNT > 0) cbCountrySel.SelectedIndex = 0;

                // From here on, assigning values to controls would otherwise fire the change
                // handlers and mark the page as modified.
                IsLoading = true;
                // Only NA_FL and NA_LF are mapped; any other value leaves both Asia radio buttons
                // as they were.
                switch (GetSystem().GetCurrProject().GetProjectSetting().AsiaFullNameArray)
                { 
                    case XGlobalStorage.NAME_ARRAY.NA_FL:
                        radFLAsia.IsChecked = true;
                        radLFAsia.IsChecked = false;
                        break;
                    case XGlobalStorage.NAME_ARRAY.NA_LF:
                        radFLAsia.IsChecked = false;
                        radLFAsia.IsChecked = true;
                        break;
                }

                // Adds one ASK wrapper per AddressSearchKernel enum value, in the order
                // Enum.GetValues returns them, so the list shows each kernel's display name.
                cbAdressSearchKernel.Items.Clear();
                int iASRCount = Enum.GetValues(typeof(XGlobalStorage.AddressSearchKernel)).Length;
                for (int i = 0; i < iASRCount; i++)
                {
                    XGlobalStorage.AddressSearchKernel ASK = (XGlobalStorage.AddressSearchKernel)Enum.GetValues(typeof(XGlobalStorage.AddressSearchKernel)).GetValue(i);
                    ASK cASK = new ASK(ASK);
                    cbAdressSearchKernel.Items.Add(cASK);
                }

                // Selects the wrapper whose kernel equals the project's current one. If none
                // matches, the list stays without a selection, and SaveSetting then leaves the
                // stored kernel unchanged.
                foreach (ASK cASK in cbAdressSearchKernel.Items)
                {
                    if (cASK.ask == GetSystem().GetCurrProject().GetProjectSetting().CurrentAddressSearchKernel)
                    {
                        cbAdressSearchKernel.SelectedItem = cASK;
                        break;
                    }
                }

                switch (GetSystem().GetCurrProject().GetProjectSetting().unAsiaFullNameArray)
                {
                    case XGlobalStorage.NAME_ARRAY.NA_FL:
                        radFLNoasia.IsChecked = true;
                        radLFNoasia.IsChecked = false;
                        break;
                    case XGlobalStorage.NAME_ARRAY.NA_LF:
                        radFLNoasia.IsChecked = false;
                        radLFNoasia.IsChecked = true;
                        break;
                }

                // Sets the three country-display radios and the enabled state of the one-country
                // controls. Only CIAD_ONE_COUNTRY_NOT_DISPLAY enables tbOneCountryNonDisplay and
                // cbCountrySel.
                switch (GetSystem().GetCurrProject().GetProjectSetting().AddressDisplay.Rule)
                {
                    case COUNTRY_IN_ADDRESS_DISPLAY.CIAD_NOCOUNTRY:
                        radDisplayCountry.IsChecked = false;
                        radNonDisplayCountry.IsChecked = true;
                        radOneCountryNonDisplay.IsChecked = false;
                        tbOneCountryNonDisplay.IsEnabled = false;
                        cbCountrySel.IsEnabled = false;
                        break;
                    case COUNTRY_IN_ADDRESS_DISPLAY.CIAD_ONE_COUNTRY_NOT_DISPLAY:
                        radDisplayCountry.IsChecked = false;
                        radNonDisplayCountry.IsChecked = false;
                        radOneCountryNonDisplay.IsChecked = true;
                        tbOneCountryNonDisplay.IsEnabled = true;
                        cbCountrySel.IsEnabled = true;
                        break;
                    case COUNTRY_IN_ADDRESS_DISPLAY.CIAD_WITH_COUNTRY:
                        radDisplayCountry.IsChecked = true;
                        radNonDisplayCountry.IsChecked = false;
                        radOneCountryNonDisplay.IsChecked = false;
                        tbOneCountryNonDisplay.IsEnabled = false;
                        cbCountrySel.IsEnabled = false;
                        break;
                }
                // Finds the saved country by converting each cell's Key to its id and comparing it
                // with AddressDisplay.CountryKey. Items that are not an XCountryCodeCell are
                // skipped, and if nothing matches, the fallback selection stays.
                for (int i = 0; i < cbCountrySel.Items.Count; i++)
                {
                    XCountryCodeCell cCell = cbCountrySel.Items[i] as XCountryCodeCell;
                    if (cCell != null)
                    {
                        MLG_COUNTRYCODE.strID cID = XCountryCode.GetIDbyKey(cCell.Key);
                        if(cID == GetSystem().GetCurrProject().GetProjectSetting().AddressDisplay.CountryKey)
                        {
                            cbCountrySel.SelectedIndex = i;
                            break;
                        }
                    }
                }

                if (GetSystem().GetCurrProject().GetProjectSetting().IsDisplayIndependZipCode)
                    chkDisplayIndevZipCode.IsChecked = true;
                else
                    chkDisplayIndevZipCode.IsChecked = false;
                // Clamps the stored font size into the slider range 12 to 20 and writes the
                // clamped value back when it differs. For example, a stored 25 becomes 20 and a
                // stored 8 becomes 12, so the project holds what the slider shows.
                Double sValue = GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
                slLayout.Value = Math.Min(20, Math.Max(12, sValue));
                if(slLayout.Value != sValue)
                {
                    GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize = slLayout.Value;
                }

                // Only sets the check box when the value is true; when it is false, the box keeps
                // its designer state.
                if (GetSystem().GetCurrProject().GetProjectSetting().IsSendByNotes)
                    cbLotusNotes.IsChecked = true;

                // Exactly one translate radio is checked: rb_Google when IsUsingGoogleTranslate is
                // true, otherwise rb_Baidu.
                if (GetSystem().GetCurrProject().GetProjectSetting().IsUsingGoogleTranslate)
                    rb_Google.IsChecked = true;
                else
                    rb_Baidu.IsChecked = true;

                chkSortMergeVW.IsChecked = GetSystem().GetCurrProject().GetProjectSetting().IsWsortAsV;
                
                IsLoading = false;
            }
        }

        /// <summary>
        /// Copies every control back into the current project's settings and is called by both
        /// OnBtnApply and OnBtnOK. For each radio pair, if the first button is not checked, the
        /// other choice is stored; for example, an unchecked radFLNoasia gives NA_LF.
        /// </summary>
        void SaveSetting()
        {
            if (radFLNoasia.IsChecked == true)
                GetSystem().GetCurrProject().GetProjectSetting().unAsiaFullNameArray = XGlobalStorage.NAME_ARRAY.NA_FL;
            else
                GetSystem().GetCurrProject().GetProjectSetting().unAsiaFullNameArray = XGlobalStorage.NAME_ARRAY.NA_LF;

            if (radFLAsia.IsChecked == true)
                GetSystem().GetCurrProject().GetProjectSetting().AsiaFullNameArray = XGlobalStorage.NAME_ARRAY.NA_FL;
            else
                GetSystem().GetCurrProject().GetProjectSetting().AsiaFullNameArray = XGlobalStorage.NAME_ARRAY.NA_LF;

            // Casts the selected item; with no selection, the current kernel is kept.
            ASK cASK = (ASK)cbAdressSearchKernel.SelectedItem;
            if (cASK != null)
                GetSystem().GetCurrProject().GetProjectSetting().CurrentAddressSearchKernel = cASK.ask;

            // The rule follows the checked radio and falls to CIAD_ONE_COUNTRY_NOT_DISPLAY when
            // neither of the other two is checked. The country id defaults to the UI language's
            // default country, is replaced by the selected cell's id when a cell is selected, and
            // is stored whatever the rule.
            COUNTRY_IN_ADDRESS_DISPLAY eRule = COUNTRY_IN_ADDRESS_DISPLAY.CIAD_NOCOUNTRY;
            MLG_COUNTRYCODE.strID cID = XCountryCode.GetDefaultCountryCodeByUI(GetSystem().GetProduct().UILanguage);
            if (radDisplayCountry.IsChecked == true)
                eRule = COUNTRY_IN_ADDRESS_DISPLAY.CIAD_WITH_COUNTRY;
            else if (radNonDisplayCountry.IsChecked == true)
                eRule = COUNTRY_IN_ADDRESS_DISPLAY.CIAD_NOCOUNTRY;
            else
                eRule = COUNTRY_IN_ADDRESS_DISPLAY.CIAD_ONE_COUNTRY_NOT_DISPLAY;

            if (cbCountrySel.SelectedItem != null)
            {
                XCountryCodeCell cCell = cbCountrySel.SelectedItem as XCountryCodeCell;
                if (cCell != null)
                    cID = XCountryCode.GetIDbyKey(cCell.Key);
            }
            // Builds a new XAddress_Display and assigns it as a whole rather than editing the
            // existing object's fields.
            XAddress_Display cDisplay = new XAddress_Display();
            cDisplay.Rule = eRule;
            cDisplay.CountryKey = cID;
            GetSystem().GetCurrProject().GetProjectSetting().AddressDisplay = cDisplay;

            if (chkDisplayIndevZipCode.IsChecked == true)
                GetSystem().GetCurrProject().GetProjectSetting().IsDisplayIndependZipCode = true;
            else
                GetSystem().GetCurrProject().GetProjectSetting().IsDisplayIndependZipCode = false;

            GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize = slLayout.Value;

            if (cbLotusNotes.IsChecked == true)
                GetSystem().GetCurrProject().GetProjectSetting().IsSendByNotes = true;
            else
                GetSystem().GetCurrProject().GetProjectSetting().IsSendByNotes = false;

            // Each flag is written from its own radio, so a checked rb_Google gives
            // IsUsingGoogleTranslate true and IsUsingBaiduTranslate false, and a checked rb_Baidu
            // gives the reverse.
            if (rb_Google.IsChecked == true)
                GetSystem().GetCurrProject().GetProjectSetting().IsUsingGoogleTranslate = true;
            else
                GetSystem().GetCurrProject().GetProjectSetting().IsUsingGoogleTranslate = false;

            if (rb_Baidu.IsChecked == true)
                GetSystem().GetCurrProject().GetProjectSetting().IsUsingBaiduTranslate = true;
            else
                GetSystem().GetCurrProject().GetProjectSetting().IsUsingBaiduTranslate = false;

            // Keeps the old value so NotifyIndexSortChanged is raised only when IsWsortAsV
            // actually flips; false to true notifies, while true to true does not.
            bool bOldSort = GetSystem().GetCurrProject().GetProjectSetting().IsWsortAsV;
            if (chkSortMergeVW.IsChecked == true)
            {
                GetSystem().GetCurrProject().GetProjectSetting().IsWsortAsV = true;
                if (!bOldSort)
                    GetSystem().GetEvent().NotifyIndexSortChanged(this);
            }
            else
            {
                GetSystem().GetCurrProject().GetProjectSetting().IsWsortAsV = false;
                if (bOldSort)
                    GetSystem().GetEvent().NotifyIndexSortChanged(this);
            }

            // Raised on every save, whether or not any value changed.
            GetSystem().GetEvent().NotifyGeneralOptionModify(this);
        }

       

        /// <summary>
        /// Apply and OK both run SaveSetting; neither does anything else here.
        /// </summary>
        public void OnBtnApply()
        {
            SaveSetting();
        }
        public void OnBtnOK()
        {
            SaveSetting();
        }

        /// <summary>
        /// All the handlers below follow this pattern: outside loading, they report an edit of the
        /// General page through NotifyOptionModify, passing the sender; during loading, they do
        /// nothing.
        /// </summary>
        private void cb_Unchecked(object sender, RoutedEventArgs e)
        {
            if(!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
        }

        private void radFLAsia_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
        }

        private void cb_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
        }

        private void radFLAsia_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
        }

        private void radFLNoasia_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
        }

        private void radFLAsia_Unchecked_1(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
        }

        private void radLFAsia_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
        }

        private void radFLNoasia_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
        }

        private void radLFNoasia_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
        }

        private void chkDisplayIndevZipCode_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            { 
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
            }
        }

        private void chkDisplayIndevZipCode_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
        }

        /// <summary>
        /// Besides reporting the edit, enables the country list. Unchecking this radio does not
        /// disable the list; radDisplayCountry_Checked and radNonDisplayCountry_Checked do that,
        /// and none of these handlers changes tbOneCountryNonDisplay.
        /// </summary>
        private void radOneCountryNonDisplay_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
                cbCountrySel.IsEnabled = true;
            }
        }

        private void radOneCountryNonDisplay_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
            }
        }

        /// <summary>
        /// Disables the country list when this rule is chosen; SaveSetting still stores the
        /// selected country key.
        /// </summary>
        private void radDisplayCountry_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);

                cbCountrySel.IsEnabled = false;
            }
        }

        private void radDisplayCountry_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);

            }
        }

        private void radNonDisplayCountry_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
                cbCountrySel.IsEnabled = false;
            }
        }

        private void radNonDisplayCountry_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
            }
        }

        /// <summary>
        /// Slider changes made while IsLoading is true, including the clamp applied during loading,
        /// are not reported.
        /// </summary>
        private void slLayout_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
            }
        }

        private void radLFAsia_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
            }
        }

        private void radLFNoasia_Unchecked_1(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
            }
        }

        private void radLFNoasia_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
            }
        }

        /// <summary>
        /// Reports selection changes made by the user; the selection made while the kernel list
        /// loads happens under IsLoading and is not reported.
        /// </summary>
        private void cbAdressSearchKernel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
            }
        }

        private void cbLotusNotes_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
            }
        }

        private void cbLotusNotes_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
            }
        }

        /// <summary>
        /// Choosing a radio in a pair raises Checked on one button and Unchecked on the other, so
        /// one click can report the edit twice.
        /// </summary>
        private void rb_Google_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);

            }
        }

        private void rb_Google_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
            }
        }

        private void rb_Baidu_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
            }
        }

        private void rb_Baidu_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
            {
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
            }
        }

        /// <summary>
        /// Shows the selected cell's Country text as the tooltip. Unlike the other handlers, it
        /// does not check IsLoading and never calls NotifyOptionModify.
        /// </summary>
        private void cbCountrySel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            XCountryCodeCell cell = cbCountrySel.SelectedItem as XCountryCodeCell;
            if (cell != null)
            {
                cbCountrySel.ToolTip = cell.Country;
            }
        }

        /// <summary>
        /// Only reports the edit; SaveSetting decides whether to raise the index-sort notification
        /// by comparing the old and new values.
        /// </summary>
        private void chkSortMergeVW_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
        }

        void chkSortMergeVW_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_GENERAL);
        }


       
    }
}
