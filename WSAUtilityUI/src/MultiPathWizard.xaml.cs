/*
 * Runs a two-page wizard in one group box: the first page lists each non-empty address of the
 * selected cards plus two personal address boxes, and the second lets the stops be put in order.
 * The first page's rows and personal boxes report through delegates wired to AddSelectItem,
 * DelSelectItem, SelectMyAddr and UnSelectMyAddr, which keep m_vSelectItem and m_vSelectMyAddr in
 * step with the check boxes. NextBtn_Click needs at least two addresses, then copies personal
 * addresses first and card addresses after into the order page. OKBtn_Click turns the order page,
 * top to bottom, into a Google or Baidu directions URL, opens it and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using WSBSystem;
using MiriVio;
using System.Web;

namespace WSAUtilityUI
{
    /// <summary>
    /// MultiPathWizard.xaml 的交互逻辑
    /// </summary>
    public partial class MultiPathWizard : Window
    {
        private AddrListGrid m_AddrListGrid;       //选择地址列表的界面
        private AddrOrderGrid m_AddrOrderGrid;      //指定地址顺序的界面
        private List<AddrItemNC> m_vSelectItem;//已经选中的地址
        /// <summary>
        /// Texts of the personal address boxes that are both enabled and checked, MyAddr1 before
        /// MyAddr2; rebuilt wholesale on every change and counted with m_vSelectItem toward the
        /// two-address minimum.
        /// </summary>
        private List<string> m_vSelectMyAddr;
        /// <summary>
        /// Both pages are created once here and are only swapped in and out of the group box
        /// afterwards, so check states and selections survive going back and forth; button captions
        /// and the title come from the UI string table.
        /// </summary>
        public MultiPathWizard()
        {
            InitializeComponent();

            // The address rows are built in MultiPathWizard_Loaded, once the window is shown, from
            // whatever cards are selected at that moment.
            Loaded += MultiPathWizard_Loaded;

            m_AddrListGrid = new AddrListGrid();
            m_AddrOrderGrid = new AddrOrderGrid();
            m_vSelectItem = new List<AddrItemNC>();
            m_vSelectMyAddr = new List<string>();

            String strNext = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 53); // "下一步;
            String strPre = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 54);  //"上一步";
            String strOK = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 34);   // 确定
            String strCancel = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 35); // 取消
            PreBtn.Content = strPre;
            NextBtn.Content = strNext;
            OKBtn.Content = strOK;
            CancelBtn.Content = strCancel;
            Title = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 146); // 规划多点路线
        }

        /// <summary>
        /// Handler for a card row's OnAddSelect. For Baidu the total of card and personal addresses
        /// is capped at two: a further pick is refused by unchecking its row instead of being
        /// added. Example: MyAddr1 checked plus one card already selected gives nRealCount 2, so
        /// checking another card unchecks it and returns.
        /// </summary>
        public void AddSelectItem(AddrItemNC item)
        {
            // RemoveAllCheckEvent is paired with AddAllCheckEvent at the end, bracketing the
            // programmatic uncheck below.
            m_AddrListGrid.RemoveAllCheckEvent();
            if (m_AddrListGrid.Map == PathMap.BaiduMap)
            {
                int nRealCount = m_vSelectItem.Count + m_vSelectMyAddr.Count;
                if (nRealCount >= 2)
                {
                    // The row to uncheck is found by ItemID, because each AddrItemNC gets its own
                    // Guid in MultiPathWizard_Loaded.
                    foreach (var p in m_AddrListGrid.AddrList.Items)
                    {
                        if (p is AddrItem)
                        {
                            AddrItem addrItem = p as AddrItem;
                            if (addrItem.Check.Content is AddrItemNC)
                            {
                                AddrItemNC addrItemNC = addrItem.Check.Content as AddrItemNC;
                                if (addrItemNC.ItemID == item.ItemID)
                                {
                                    addrItem.Check.IsChecked = false;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            // Contains keeps an item from being added twice, so selectedCardAddr rises only when
            // the list really grows and moves in step with m_vSelectItem.Count.
            if (!m_vSelectItem.Contains(item))
            {
                m_vSelectItem.Add(item);
                m_AddrListGrid.selectedCardAddr++;
            }
            m_AddrListGrid.AddAllCheckEvent();
        }

        /// <summary>
        /// Handler for a card row's OnDelSelect; the count is lowered only if the item was actually
        /// selected, so a repeated removal cannot push selectedCardAddr below the list size.
        /// </summary>
        public void DelSelectItem(AddrItemNC item)
        {
            m_AddrListGrid.RemoveAllCheckEvent();
            if (m_vSelectItem.Contains(item))
            {
                m_vSelectItem.Remove(item);
                m_AddrListGrid.selectedCardAddr--;
            }
            m_AddrListGrid.AddAllCheckEvent();
        }

        /// <summary>
        /// The szAddr argument is not read: the list is rebuilt from both personal boxes as they
        /// stand, keeping only those that are enabled and checked, in MyAddr1, MyAddr2 order. The
        /// raw text is stored, so a box with empty text still counts as a selected address.
        /// </summary>
        public void SelectMyAddr(string szAddr)
        {
            m_vSelectMyAddr.Clear();
            if (m_AddrListGrid.MyAddr1.IsEnabled && (m_AddrListGrid.MyAddr1.IsChecked == true))
            {
                if (m_AddrListGrid.MyAddr1.Content is MyAddrTextBox)
                {
                    MyAddrTextBox myAddrTextBox = m_AddrListGrid.MyAddr1.Content as MyAddrTextBox;
                    if (myAddrTextBox != null)
                    {
                        m_vSelectMyAddr.Add(myAddrTextBox.MyAddrText.Text);
                    }
                }
            }
            if (m_AddrListGrid.MyAddr2.IsEnabled && (m_AddrListGrid.MyAddr2.IsChecked == true))
            {
                if (m_AddrListGrid.MyAddr2.Content is MyAddrTextBox)
                {
                    MyAddrTextBox myAddrTextBox = m_AddrListGrid.MyAddr2.Content as MyAddrTextBox;
                    if (myAddrTextBox != null)
                    {
                        m_vSelectMyAddr.Add(myAddrTextBox.MyAddrText.Text);
                    }
                }
            }
        }

        /// <summary>
        /// Same rebuild as SelectMyAddr; because it reads the boxes rather than removing szAddr,
        /// the result is right only if IsChecked has already been cleared when this handler runs.
        /// </summary>
        public void UnSelectMyAddr(string szAddr)
        {
            m_vSelectMyAddr.Clear();
            if (m_AddrListGrid.MyAddr1.IsEnabled && (m_AddrListGrid.MyAddr1.IsChecked == true))
            {
                if (m_AddrListGrid.MyAddr1.Content is MyAddrTextBox)
                {
                    MyAddrTextBox myAddrTextBox = m_AddrListGrid.MyAddr1.Content as MyAddrTextBox;
                    if (myAddrTextBox != null)
                    {
                        m_vSelectMyAddr.Add(myAddrTextBox.MyAddrText.Text);
                    }
                }
            }
            if (m_AddrListGrid.MyAddr2.IsEnabled && (m_AddrListGrid.MyAddr2.IsChecked == true))
            {
                if (m_AddrListGrid.MyAddr2.Content is MyAddrTextBox)
                {
                    MyAddrTextBox myAddrTextBox = m_AddrListGrid.MyAddr2.Content as MyAddrTextBox;
                    if (myAddrTextBox != null)
                    {
                        m_vSelectMyAddr.Add(myAddrTextBox.MyAddrText.Text);
                    }
                }
            }
        }

        /// <summary>
        /// Only line feeds become spaces; a carriage return stays, so A, CR, LF, B turns into A,
        /// CR, space, B.
        /// </summary>
        private string ToSingleLine(string str)
        {
            string strRet = str;
            strRet = strRet.Replace("\n", " ");
            return strRet;
        }

        /// <summary>
        /// Adds one row per address of every selected card, titled with the card's first name entry
        /// when it has one. Rows whose single-line full address is empty are dropped and not
        /// counted in cardAddrCount.
        /// </summary>
        private void MultiPathWizard_Loaded(object sender, RoutedEventArgs e)
        {
            List<WSCard> vSelectCards = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards(false);
            foreach (var c in vSelectCards)
            {
                for (int i = 0; i < c.Address.Count; ++i)
                {
                    AddrItem addrItem = new AddrItem();

                    AddrItemNC addrItemNC = new AddrItemNC();
                    if (c.Name.Count > 0)
                        addrItemNC.AddrTitle.Text = c.Name[0].Name;
                    addrItemNC.AddrType.Text = WSSystem.GetSystem().GetDisplayCard().FieldName(c.Address[i].GetID(), true);
                    addrItemNC.FullAddr.Text = ToSingleLine(c.Address[i].ToNoZipAddress);
                    // NoCountryAddr and GoogleAddr are kept beside the display text because
                    // OKBtn_Click puts them into the Baidu and Google URLs.
                    addrItemNC.NoCountryAddr = c.Address[i].ToNoZipNoCountryAddress;
                    addrItemNC.GoogleAddr = c.Address[i].ToGoogleAddressText();
                    // A fresh Guid per row is what AddSelectItem matches on and what the order
                    // page copies over.
                    addrItemNC.ItemID = Guid.NewGuid();
                    addrItem.Check.Content = addrItemNC;
                    addrItem.OnAddSelect = AddSelectItem;
                    addrItem.OnDelSelect = DelSelectItem;

                    if (addrItemNC.FullAddr.Text.Length > 0)
                    {
                        m_AddrListGrid.AddrList.Items.Add(addrItem);
                        m_AddrListGrid.cardAddrCount++;
                    }
                }
                m_AddrListGrid.OnAddMyAddr += SelectMyAddr;
                m_AddrListGrid.OnDeleteMyAddr += UnSelectMyAddr;
            }

            CentergroupBox.Content = m_AddrListGrid;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Needs at least two addresses in total; otherwise a message is shown, with a different
        /// text when the Baidu option is checked, and the page does not change.
        /// </summary>
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            int nReadCount = m_vSelectItem.Count + m_vSelectMyAddr.Count;
            if (nReadCount < 2)
            {
                string message = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 174); //请选择超过两个地址
                if (m_AddrListGrid.BMap.IsChecked == true) message = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 175); //百度支持超过两个地址
                WSSystem.GetSystem().ShowMessageBox(message, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
            }
            else
            {
                NextBtn.Visibility = Visibility.Hidden;
                PreBtn.Visibility = Visibility.Visible;
                OKBtn.Visibility = Visibility.Visible;
                // The order page is cleared and rebuilt on every pass, so any ordering made before
                // going back is discarded and the sequence restarts as personal addresses first,
                // then cards in the order AddSelectItem appended them.
                m_AddrOrderGrid.AddrList.Items.Clear();

                // Both personal address objects get a charset derived from the UI language before
                // any text is taken from them, even if their boxes are unchecked.
                WSField addrField = m_AddrListGrid.GetAddressInfo("MyAddr1");
                addrField.GetBinInfo().RegCharSet = WSKernel.UICharsetToRegCharset(WSSystem.GetSystem().GetProduct().UILanguage);
                WSField addrField2 = m_AddrListGrid.GetAddressInfo("MyAddr2");
                addrField2.GetBinInfo().RegCharSet = WSKernel.UICharsetToRegCharset(WSSystem.GetSystem().GetProduct().UILanguage);
                // The personal entry text here comes from the address field formatted with its own
                // Fmt, not from the text box, and the entry is skipped if that text is empty.
                if (m_AddrListGrid.MyAddr1.IsChecked == true)
                {
                    String szAddr = addrField.GetBinInfo().GetAddrStrByFmt(addrField.GetBinInfo().Fmt, true);
                    if (!string.IsNullOrEmpty(szAddr))
                    {
                        ListBoxItem listBoxItem = new ListBoxItem();
                        AddrItemNC addrItemNC = new AddrItemNC();
                        addrItemNC.AddrIndex.Text = (m_AddrOrderGrid.AddrList.Items.Count + 1).ToString() + ".  ";
                        addrItemNC.AddrTitle.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 177); //我的地址1
                        addrItemNC.FullAddr.Text = szAddr;
                        addrItemNC.GoogleAddr = addrField.GetBinInfo().toGoogleAddress();
                        addrItemNC.ItemID = Guid.NewGuid();
                        addrItemNC.NoCountryAddr = addrField.GetBinInfo().GetAddrStrNoZipNoCountry();
                        listBoxItem.Content = addrItemNC;
                        m_AddrOrderGrid.AddrList.Items.Add(listBoxItem);
                    }
                }
                if (m_AddrListGrid.MyAddr2.IsChecked == true)
                {
                    String szAddr = addrField2.GetBinInfo().GetAddrStrByFmt(addrField2.GetBinInfo().Fmt, true);
                    if (!string.IsNullOrEmpty(szAddr))
                    {
                        ListBoxItem listBoxItem = new ListBoxItem();
                        AddrItemNC addrItemNC = new AddrItemNC();
                        // Numbering is the current item count plus one, so MyAddr2 is labelled 1
                        // when MyAddr1 was not added.
                        addrItemNC.AddrIndex.Text = (m_AddrOrderGrid.AddrList.Items.Count + 1).ToString() + ".  ";
                        addrItemNC.AddrTitle.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 178); // 我的地址2
                        addrItemNC.FullAddr.Text = szAddr;
                        addrItemNC.GoogleAddr = addrField2.GetBinInfo().toGoogleAddress();
                        addrItemNC.ItemID = Guid.NewGuid();
                        addrItemNC.NoCountryAddr = addrField2.GetBinInfo().GetAddrStrNoZipNoCountry();
                        listBoxItem.Content = addrItemNC;
                        m_AddrOrderGrid.AddrList.Items.Add(listBoxItem);
                    }
                }
                // Card entries are copied into new AddrItemNC controls because the originals are
                // already the content of the first page's check boxes and a WPF element can have
                // only one parent; ItemID is carried over unchanged.
                foreach (var p in m_vSelectItem)
                {
                    ListBoxItem listBoxItem = new ListBoxItem();
                    AddrItemNC addrItemNC = new AddrItemNC();
                    // Items.Count is the zero-based position, so counts 0 to 8 give labels 1 to 9
                    // with three trailing spaces, while label 10 onward gets one.
                    if (m_AddrOrderGrid.AddrList.Items.Count < 9)
                        addrItemNC.AddrIndex.Text = (m_AddrOrderGrid.AddrList.Items.Count + 1).ToString() + ".   ";
                    else
                        addrItemNC.AddrIndex.Text = (m_AddrOrderGrid.AddrList.Items.Count + 1).ToString() + ". ";
                    addrItemNC.AddrTitle.Text = p.AddrTitle.Text;
                    addrItemNC.AddrType.Text = p.AddrType.Text;
                    addrItemNC.FullAddr.Text = p.FullAddr.Text;
                    addrItemNC.GoogleAddr = p.GoogleAddr;
                    addrItemNC.ItemID = p.ItemID;
                    addrItemNC.NoCountryAddr = p.NoCountryAddr;
                    listBoxItem.Content = addrItemNC;
                    m_AddrOrderGrid.AddrList.Items.Add(listBoxItem);
                }
                m_AddrOrderGrid.AddrList.SelectedIndex = 0;
                CentergroupBox.Content = m_AddrOrderGrid;

                // UpdateLayout lays out the freshly swapped-in order page before SetMap is called
                // with the unchanged map choice.
                CentergroupBox.UpdateLayout();
                //切换地图类型(重设排序项中选中项目的地址文本于地图控件)
                m_AddrListGrid.SetMap(m_AddrListGrid.Map);
            }
        }

        /// <summary>
        /// Only swaps the list page back in; m_vSelectItem, m_vSelectMyAddr and the check boxes are
        /// left as they were, so pressing Next again rebuilds from the same selection.
        /// </summary>
        private void PreBtn_Click(object sender, RoutedEventArgs e)
        {
            CentergroupBox.Content = m_AddrListGrid;
            CentergroupBox.UpdateLayout();
            NextBtn.Visibility = Visibility.Visible;
            PreBtn.Visibility = Visibility.Hidden;
            OKBtn.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Returns null for null or empty input, which String.Format prints as nothing, so such an
        /// address leaves an empty parameter like "&amp;saddr=". Otherwise spaces become plus signs
        /// and non-ASCII characters UTF-8 percent escapes, e.g. "1 Main St" becomes "1+Main+St".
        /// </summary>
        private string UrlEncode(string strAddr)
        {
            if (!string.IsNullOrEmpty(strAddr))
                return HttpUtility.UrlEncode(strAddr);
            else
                return null;
        }

        /// <summary>
        /// Builds the same kind of URL from the first page's check boxes, not from the order page,
        /// and returns false once it exceeds 2000 characters. The first address included becomes
        /// the start (saddr or origin), the second the destination (daddr, or destination plus
        /// driving mode, region and html output), and every later one a %20to: segment.
        /// </summary>
        public bool CheckUrlLength()
        {
            String strUrl = "";
            if (m_AddrListGrid.Map == PathMap.GoogleMap)
                strUrl = "https://maps.google.com/maps?f=d";
            else
                strUrl = "http://api.map.baidu.com/direction?";

            // index counts personal addresses that are enabled and checked even when their text is
            // empty and nothing was appended, so an empty MyAddr1 still moves MyAddr2 to the
            // destination slot.
            int index = 0;
            if (m_AddrListGrid.MyAddr1.IsEnabled && (m_AddrListGrid.MyAddr1.IsChecked == true))
            {
                if (index == 0)
                {
                    String oneUrl = "";
                    if (m_AddrListGrid.MyAddr1.Content != null)
                    {
                        if (m_AddrListGrid.MyAddr1.Content is MyAddrTextBox)
                        {
                            MyAddrTextBox myAddrTextBox = m_AddrListGrid.MyAddr1.Content as MyAddrTextBox;
                            if (myAddrTextBox != null)
                            {
                                if (!string.IsNullOrEmpty(myAddrTextBox.MyAddrText.Text))
                                {
                                    if (m_AddrListGrid.Map == PathMap.GoogleMap)
                                    {
                                        oneUrl = String.Format("&saddr={0}", UrlEncode(myAddrTextBox.MyAddrText.Text));
                                    }
                                    else
                                    {
                                        oneUrl = String.Format("&origin={0}", UrlEncode(myAddrTextBox.MyAddrText.Text));
                                    }
                                }
                            }
                        }
                    }
                    strUrl += oneUrl;
                }
                ++index;
            }
            // MyAddr2 is the start when MyAddr1 was not counted and the destination when it was.
            if (m_AddrListGrid.MyAddr2.IsEnabled && (m_AddrListGrid.MyAddr2.IsChecked == true))
            {
                if (index == 0)
                {
                    String oneUrl = "";
                    if (m_AddrListGrid.MyAddr2.Content != null)
                    {
                        if (m_AddrListGrid.MyAddr2.Content is MyAddrTextBox)
                        {
                            MyAddrTextBox myAddrTextBox = m_AddrListGrid.MyAddr2.Content as MyAddrTextBox;
                            if (myAddrTextBox != null)
                            {
                                if (!string.IsNullOrEmpty(myAddrTextBox.MyAddrText.Text))
                                {
                                    if (m_AddrListGrid.Map == PathMap.GoogleMap)
                                    {
                                        oneUrl = String.Format("&saddr={0}", UrlEncode(myAddrTextBox.MyAddrText.Text));
                                    }
                                    else
                                    {
                                        oneUrl = String.Format("&origin={0}", UrlEncode(myAddrTextBox.MyAddrText.Text));
                                    }
                                }
                            }
                        }
                    }
                    strUrl += oneUrl;
                }
                else if (index == 1)
                {
                    String oneUrl = "";
                    if (m_AddrListGrid.MyAddr2.Content != null)
                    {
                        if (m_AddrListGrid.MyAddr2.Content is MyAddrTextBox)
                        {
                            MyAddrTextBox myAddrTextBox = m_AddrListGrid.MyAddr2.Content as MyAddrTextBox;
                            if (myAddrTextBox != null)
                            {
                                if (!string.IsNullOrEmpty(myAddrTextBox.MyAddrText.Text))
                                {
                                    if (m_AddrListGrid.Map == PathMap.GoogleMap)
                                    {
                                        oneUrl = String.Format("&daddr={0}", UrlEncode(myAddrTextBox.MyAddrText.Text));
                                    }
                                    else
                                    {
                                        oneUrl = String.Format("&destination={0}&mode=driving&region=北京市&output=html", UrlEncode(myAddrTextBox.MyAddrText.Text));
                                    }
                                }
                            }
                        }
                    }
                    strUrl += oneUrl;
                }
                ++index;
            }

            // Card rows are read in list order and only when checked; Baidu takes the display text
            // FullAddr here, Google takes GoogleAddr.
            foreach (var p in m_AddrListGrid.AddrList.Items)
            {
                if (p is AddrItem)
                {
                    AddrItem addrItem = p as AddrItem;
                    if ((addrItem != null) && (addrItem.Check.IsChecked == true))
                    {
                        AddrItemNC addrItemNC = addrItem.Check.Content as AddrItemNC;
                        if (addrItemNC != null)
                        {
                            if (index == 0)
                            {
                                String oneUrl = "";
                                if (m_AddrListGrid.Map == PathMap.GoogleMap)
                                    oneUrl = String.Format("&saddr={0}", UrlEncode(addrItemNC.GoogleAddr));
                                else
                                    oneUrl = String.Format("&origin={0}", UrlEncode(addrItemNC.FullAddr.Text));
                                strUrl += oneUrl;
                            }
                            else if (index == 1)
                            {
                                String oneUrl = "";
                                if (m_AddrListGrid.Map == PathMap.GoogleMap)
                                    oneUrl = String.Format("&daddr={0}", UrlEncode(addrItemNC.GoogleAddr));
                                else
                                    oneUrl = String.Format("&destination={0}&mode=driving&region=北京市&output=html", UrlEncode(addrItemNC.FullAddr.Text));
                                strUrl += oneUrl;
                            }
                            else
                            {
                                string oneUrl = "";
                                oneUrl = String.Format("%20to:{0}", UrlEncode(addrItemNC.GoogleAddr));
                                strUrl += oneUrl;
                            }
                            ++index;
                        }
                    }
                }
            }
            // Length is measured on the encoded string, so each non-ASCII character counts as its
            // percent escapes, e.g. one three-byte UTF-8 character adds nine characters.
            const int maxURLLength = 2000;
            if (strUrl.Length > maxURLLength)
            {
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Walks the order page top to bottom, so the user's arrangement is the route order.
        /// Example for Google with stops A, B, C: the base is followed by
        /// &amp;saddr=A&amp;daddr=B%20to:C.
        /// </summary>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            String strUrl = "";
            if (m_AddrListGrid.Map == PathMap.GoogleMap)
                strUrl = "https://maps.google.com/maps?f=d";
            else
                strUrl = "http://api.map.baidu.com/direction?";
            int index = 0;
            foreach (ListBoxItem item in m_AddrOrderGrid.AddrList.Items)
            {
                if (item.Content is AddrItemNC)
                {
                    AddrItemNC addrItemNC = item.Content as AddrItemNC;
                    // First stop gives the start, second the destination; Baidu takes
                    // NoCountryAddr and appends its fixed driving, region and html output
                    // parameters to the destination.
                    if (index == 0)
                    {
                        String oneUrl = "";
                        if (m_AddrListGrid.Map == PathMap.GoogleMap)
                            oneUrl = String.Format("&saddr={0}", UrlEncode(addrItemNC.GoogleAddr));
                        else
                            oneUrl = String.Format("&origin={0}", UrlEncode(addrItemNC.NoCountryAddr));
                        strUrl += oneUrl;
                    }
                    else if (index == 1)
                    {
                        String oneUrl = "";
                        if (m_AddrListGrid.Map == PathMap.GoogleMap)
                            oneUrl = String.Format("&daddr={0}", UrlEncode(addrItemNC.GoogleAddr));
                        else
                            oneUrl = String.Format("&destination={0}&mode=driving&region=北京市&output=html", UrlEncode(addrItemNC.NoCountryAddr));
                        strUrl += oneUrl;
                    }
                    else
                    {
                        // Every stop past the second, for either map, is appended as %20to:
                        // followed by its encoded GoogleAddr.
                        string oneUrl = "";
                        oneUrl = String.Format("%20to:{0}", UrlEncode(addrItemNC.GoogleAddr));
                        strUrl += oneUrl;
                    }

                }
                ++index;
            }
            try
            {
                // On .NET Framework Process.Start with a URL goes through the shell, so it opens
                // the default browser; the analytics call and SetMap run only if it did not throw.
                Process.Start(strUrl);
                WSSystem.GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.RoutePlan);
                m_AddrListGrid.SetMap(m_AddrListGrid.Map);
            }
            catch
            {
            }

            // The dialog closes whether or not the launch succeeded, since the catch discards any
            // exception.
            Close();
        }
    }
}
