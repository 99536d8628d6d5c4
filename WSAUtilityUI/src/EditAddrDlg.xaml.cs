/*
 * Shows a WPF dialog for editing one saved address (street, city, state, zip and country) that is
 * stored under a setting name. The address is kept in a WSField's bin info, which is updated on
 * every edit. The constructor loads the saved values from the current project's "MyAddress"
 * settings into the bin info, then fills the text boxes and the country list. The change handlers
 * are attached before those fields are filled, so loading the values runs the same path as typing.
 * Each edit updates a member string and the bin info, and then UpdateFullAddr redraws the full
 * address, in every available format, into FullAddrCombo. OK writes the members and the chosen
 * format back to the settings and passes the selected rendered string to OnSetAddress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using MiriVio;
using WSBSystem;

namespace WSAUtilityUI
{
    /// <summary>
    /// Interaction logic for EditAddrDlg.xaml
    /// </summary>
    public partial class EditAddrDlg : Window
    {
        /// <summary>
        /// Callback type for returning the finished address text to the caller.
        /// </summary>
        public delegate void OnSetAddressDelegate(string szAddress);
        /// <summary>
        /// When set, OK calls this with the rendered full-address string that is selected in
        /// FullAddrCombo. When it is null, OK only saves.
        /// </summary>
        public OnSetAddressDelegate OnSetAddress = null;
        public EditAddrDlg(string szName)
        {
            InitializeComponent();
            // The setting name used as the key for both loading and saving the address. An empty
            // name turns off saving in OKBtn_Click.
            this.m_Name = szName;
            this.Title = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 15);

            StreetName.Text = WSSystem.GetSystem().GetDisplayCard().AddrName(MiriVio.AddrID.ADDR_STREET);
            CityName.Text = WSSystem.GetSystem().GetDisplayCard().AddrName(MiriVio.AddrID.ADDR_CITY);
            StateName.Text = WSSystem.GetSystem().GetDisplayCard().AddrName(MiriVio.AddrID.ADDR_STATE);
            ZipName.Text = WSSystem.GetSystem().GetDisplayCard().AddrName(MiriVio.AddrID.ADDR_ZIP);
            CountryName.Text = WSSystem.GetSystem().GetDisplayCard().AddrName(MiriVio.AddrID.ADDR_COUNTRY);

            OKBtn.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 34);
            CancelBtn.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 35);

            // These handlers are attached before the boxes are filled below. Assigning
            // StreetText.Text and the others therefore pushes each loaded value back into the bin
            // info and builds the preview.
            this.StreetText.TextChanged += StreetText_TextChanged;
            this.CityText.TextChanged += CityText_TextChanged;
            this.StateText.TextChanged += StateText_TextChanged;
            this.ZipText.TextChanged += ZipText_TextChanged;

            // The heading text depends only on whether the setting name is exactly "MyAddr1". Any
            // other name, including an empty one, gets string 178.
            if (m_Name == "MyAddr1")
                this.AddressName.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 177);
            else
                this.AddressName.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 178);
            this.CountryCombo.SelectionChanged += CountryCombo_SelectionChanged;
            this.FullAddrCombo.SelectionChanged += FullAddrCombo_SelectionChanged;
            // The field must exist before GetAddressInfo runs, because that method writes the
            // loaded values straight into its bin info.
            m_AddrField = new WSField(WCFieldID.Office_Address1);
            GetAddressInfo(m_Name);

            if (m_AddrField.GetBinInfo() != null)
            {
                List<ADDR_FMT> AddrList = m_AddrField.GetBinInfo().GetAllAddrFmt();
                // Finds the position of the saved format in the list of all formats. For example,
                // with formats [A, B, C] and a saved C, m_iSelectFmt becomes 2. If there is no
                // match, it keeps its default of 0.
                for (int i = 0; i < AddrList.Count; i++)
                {
                    if (AddrList[i] == m_FMT)
                    {
                        m_iSelectFmt = i;
                        break;
                    }
                }

                // Each of these assignments raises its TextChanged handler. The first one to run
                // fills FullAddrCombo and selects m_iSelectFmt.
                StreetText.Text = m_AddrField.GetBinInfo().Street;
                CityText.Text = m_AddrField.GetBinInfo().city;
                StateText.Text = m_AddrField.GetBinInfo().state;
                ZipText.Text = m_AddrField.GetBinInfo().zip;

            }

            /////////////////Country////////////////////
            int nSelectCountry = -1;
            if (m_AddrField.GetBinInfo() != null)
            {
                // The charset is set from the product's UI language before the country count and
                // cells are read.
                m_AddrField.GetBinInfo().RegCharSet = WSKernel.UICharsetToRegCharset(WSSystem.GetSystem().GetProduct().UILanguage);
                int nCount = m_AddrField.GetBinInfo().CountryCodeCount;
                this.CountryCombo.Items.Clear();
                for (int i = 0; i < nCount; i++)
                {

                    // Items were cleared just before the loop and one cell is added on each pass,
                    // so this check holds on every iteration.
                    if (this.CountryCombo.Items.Count <= i )
                    {
                        this.CountryCombo.Items.Add(m_AddrField.GetBinInfo().GetCountryKeyCell(i));
                    }

                    if (m_AddrField.GetBinInfo() != null)
                    {
                        // If more than one cell's key equals the stored country code, the last
                        // match wins.
                        if (m_AddrField.GetBinInfo().strCountryCode == m_AddrField.GetBinInfo().GetCountryKeyCell(i).Key)
                            nSelectCountry = i;
                    }
                }
                // Selecting the index raises CountryCombo_SelectionChanged, which applies the
                // country key and redraws the full-address list. If nothing matches, no country is
                // selected.
                if (nSelectCountry >= 0)
                    this.CountryCombo.SelectedIndex = nSelectCountry;
            }

        }

        /// <summary>
        /// FullAddrCombo items sit at the same indices as GetAllAddrFmt, so the selected index maps
        /// directly to a format. A negative index, meaning no selection, leaves the current format
        /// unchanged.
        /// </summary>
        private void FullAddrCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<ADDR_FMT> AddrList = m_AddrField.GetBinInfo().GetAllAddrFmt();
            if (FullAddrCombo.SelectedIndex >= 0)
            {
                m_iSelectFmt = FullAddrCombo.SelectedIndex;
                m_FMT = AddrList[m_iSelectFmt];
                m_AddrField.GetBinInfo().Fmt = m_FMT;
            }
        }

        /// <summary>
        /// Renders the current bin info once per format. The first call adds the items. Later calls
        /// replace the strings in place, which keeps item indices lined up with the format list, so
        /// the item count must be at least as large as the format list. The selection is then
        /// reapplied from m_iSelectFmt.
        /// </summary>
        private void UpdateFullAddr()
        {
            List<ADDR_FMT> AddrList = m_AddrField.GetBinInfo().GetAllAddrFmt();
            if (this.FullAddrCombo.Items.Count == 0)
            {
                for (int i = 0; i < AddrList.Count; i++)
                {
                    this.FullAddrCombo.Items.Add(m_AddrField.GetBinInfo().GetAddrStrByFmt(AddrList[i], true));
                }
                this.FullAddrCombo.SelectedIndex = m_iSelectFmt;
            }
            else
            {
                for (int i = 0; i < AddrList.Count; i++)
                {
                    this.FullAddrCombo.Items[i] = m_AddrField.GetBinInfo().GetAddrStrByFmt(AddrList[i], true);
                }
                this.FullAddrCombo.SelectedIndex = m_iSelectFmt;
            }
        }

        /// <summary>
        /// Only an XCountryCodeCell selection with a bin info present updates the country. The key
        /// is stored both in the bin info and in m_CountryCode, because m_CountryCode is the value
        /// that gets saved.
        /// </summary>
        private void CountryCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox com = sender as ComboBox;
                if (com.SelectedItem != null)
                {
                    XCountryCodeCell cell = com.SelectedItem as XCountryCodeCell;
                    if (cell != null)
                    {
                        if (m_AddrField.GetBinInfo() != null)
                        {
                            m_AddrField.GetBinInfo().SetCountryKey(cell.Key);
                            m_CountryCode = cell.Key;
                            this.UpdateFullAddr();
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Keeps m_ZipCode as the saved value and mirrors it into the bin info for the preview. Any
        /// exception is written to the console and goes no further than the event.
        /// </summary>
        private void ZipText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender is TextBox)
                {
                    TextBox tb = sender as TextBox;
                    m_ZipCode = tb.Text;
                }
                if (m_AddrField.GetBinInfo() != null)
                {
                    m_AddrField.GetBinInfo().zip = m_ZipCode;
                    this.UpdateFullAddr();
                }
            }catch(Exception ex)
            {
                Console.Write(ex.Message);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Works the same way as the zip handler, but for the state. m_State is what SetAddressInfo
        /// saves.
        /// </summary>
        private void StateText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender is TextBox)
                {
                    TextBox tb = sender as TextBox;
                    m_State = tb.Text;
                }
                if (m_AddrField.GetBinInfo() != null)
                {
                    m_AddrField.GetBinInfo().state = m_State;
                    this.UpdateFullAddr();
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Works the same way as the zip handler, but for the city, which is kept in m_City.
        /// </summary>
        private void CityText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender is TextBox)
                {
                    TextBox tb = sender as TextBox;
                    m_City = tb.Text;
                }
                if (m_AddrField.GetBinInfo() != null)
                {
                    m_AddrField.GetBinInfo().city = m_City;
                    this.UpdateFullAddr();
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Works the same way as the zip handler, but for the street, which is kept in m_Street.
        /// </summary>
        private void StreetText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender is TextBox)
                {
                    TextBox tb = sender as TextBox;
                    m_Street = tb.Text;
                }
                if (m_AddrField.GetBinInfo() != null)
                {
                    m_AddrField.GetBinInfo().Street = m_Street;
                    this.UpdateFullAddr();
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Closes without writing any settings or calling OnSetAddress.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Saving comes before the callback, so settings are written even when OnSetAddress is
        /// null. The callback is skipped when no rendered address is selected.
        /// </summary>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.m_Name.Length > 0)
                SetAddressInfo(m_Name, this.m_AddrField);


            if (OnSetAddress != null)
            {
                if (this.FullAddrCombo.SelectedItem != null)
                    OnSetAddress(this.FullAddrCombo.SelectedItem.ToString());
            }
            this.Close();
        }

        private string m_Name = "";
        private string m_Street = "";
        private string m_City = "";
        private string m_State = "";
        private string m_ZipCode = "";
        private string m_CountryCode = "";
        /// <summary>
        /// The format used when no FMT setting is stored. Otherwise it is replaced by the loaded or
        /// selected format.
        /// </summary>
        private MiriVio.ADDR_FMT m_FMT = MiriVio.ADDR_FMT.AF_USA;
        /// <summary>
        /// An index into both GetAllAddrFmt and FullAddrCombo items, and it starts at the first
        /// entry.
        /// </summary>
        private int m_iSelectFmt = 0;
        private WSField m_AddrField = null;

        /// <summary>
        /// Writes six values under the "MyAddress" section, keyed by the setting name. Five come
        /// from the member strings, and the format comes from the bin info.
        /// </summary>
        private void SetAddressInfo(string szSetting, WSField wsField)
        {
            WSSystem.GetSystem().GetCurrProject()
                 .SetSettingValue("MyAddress", szSetting, "Street", m_Street);
            WSSystem.GetSystem().GetCurrProject()
                .SetSettingValue("MyAddress", szSetting, "City", m_City);
            WSSystem.GetSystem().GetCurrProject()
                .SetSettingValue("MyAddress", szSetting, "State", m_State);
            WSSystem.GetSystem().GetCurrProject()
                .SetSettingValue("MyAddress", szSetting, "Zip", m_ZipCode);
            WSSystem.GetSystem().GetCurrProject()
                .SetSettingValue("MyAddress", szSetting, "Country", m_CountryCode);
            // The format is stored as its enum name, for example AF_USA becomes "AF_USA".
            // GetAddressInfo parses that name back.
            WSSystem.GetSystem().GetCurrProject()
                .SetSettingValue("MyAddress", szSetting, "FMT",
                m_AddrField.GetBinInfo().Fmt.ToString());
        }
        /// <summary>
        /// Reads the same six keys that SetAddressInfo writes. The loaded strings are copied into
        /// both the members and the bin info.
        /// </summary>
        private WSField GetAddressInfo(string szSetting)
        {
            WSSystem.GetSystem().GetCurrProject()
                .GetSettingValue("MyAddress", szSetting, "Street", out m_Street);
            WSSystem.GetSystem().GetCurrProject()
                .GetSettingValue("MyAddress", szSetting, "City", out m_City);
            WSSystem.GetSystem().GetCurrProject()
                .GetSettingValue("MyAddress", szSetting, "State", out m_State);
            WSSystem.GetSystem().GetCurrProject()
                .GetSettingValue("MyAddress", szSetting, "Zip", out m_ZipCode);
            WSSystem.GetSystem().GetCurrProject()
                .GetSettingValue("MyAddress", szSetting, "Country", out m_CountryCode);
            string szFMT = "";
            WSSystem.GetSystem().GetCurrProject()
                .GetSettingValue("MyAddress", szSetting, "FMT", out szFMT);

            m_AddrField.GetBinInfo().Street = m_Street;
            m_AddrField.GetBinInfo().city = m_City;
            m_AddrField.GetBinInfo().state = m_State;
            m_AddrField.GetBinInfo().zip = m_ZipCode;
            // An empty FMT keeps the AF_USA default. Enum.Parse throws ArgumentException when the
            // stored text is not an ADDR_FMT name.
            if (!string.IsNullOrEmpty(szFMT))
            {
                m_FMT = (ADDR_FMT)Enum.Parse(typeof(ADDR_FMT), szFMT);
                m_AddrField.GetBinInfo().Fmt = m_FMT;
            }
            // The country key is applied only when a code was stored. Otherwise the bin info keeps
            // its current country.
            if (!string.IsNullOrEmpty(m_CountryCode))
                m_AddrField.GetBinInfo().SetCountryKey(m_CountryCode);

            return m_AddrField;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {


        }

        /// <summary>
        /// Puts the selected rendered address in the tooltip so that a long entry can be read in
        /// full. An empty or missing selection leaves the previous tooltip in place.
        /// </summary>
        private void FullAddrCombo_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (this.FullAddrCombo.SelectedItem != null && !string.IsNullOrEmpty(this.FullAddrCombo.SelectedItem.ToString()))
            {
                this.FullAddrCombo.ToolTip = this.FullAddrCombo.SelectedItem.ToString();
            }
        }

        /// <summary>
        /// Same as the address tooltip, but shows the selected country cell's text.
        /// </summary>
        private void CountryCombo_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (this.CountryCombo.SelectedItem != null && !string.IsNullOrEmpty(this.CountryCombo.SelectedItem.ToString()))
            {
                this.CountryCombo.ToolTip = this.CountryCombo.SelectedItem.ToString();
            }
        }
    }
}
