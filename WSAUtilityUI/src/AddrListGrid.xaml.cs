/*
 * Shows a map choice, the user's two stored addresses and a list of contact address items, each
 * with a tick box, and limits which of them can be ticked. Ticking an own address runs
 * MyAddr_Checked. It counts all ticks, applies the per-map cap and CheckUrlLength, and then either
 * reverts the tick or reports it through OnAddMyAddr and raises selectedCardAddr, whose setter
 * keeps AllCheck in step. The AllCheck handlers are detached during that work so AllCheck's
 * automatic toggling does not tick or untick everything. Choosing Baidu clears every tick and
 * disables AllCheck, and the saved map choice is read from project settings on load.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MiriVio;
using WSBSystem;

using WSBUtility;
using System.Web;

namespace WSAUtilityUI
{
    /// <summary>
    /// AddrListGrid.xaml 的交互逻辑
    /// </summary>
    public partial class AddrListGrid : UserControl
    {
        /// <summary>
        /// Current map, set from project settings through the Loaded handler and by the map radio
        /// buttons; CheckUrlLength builds Google or Baidu parameters from it.
        /// </summary>
        public PathMap Map;
        /// <summary>
        /// Cap on ticked addresses for Google, also the count at which AllCheck_Checked stops
        /// ticking and the selectedCardAddr setter shows AllCheck as ticked.
        /// </summary>
        private int MAX_ADDR = 25;
        /// <summary>
        /// Number of own addresses that hold text; the constructor and SetFullAddress1/2 raise and
        /// lower it, and the selectedCardAddr setter compares against it.
        /// </summary>
        public int cardAddrCount;
        private int m_selectedCardAddr;
        /// <summary>
        /// Count of ticks, raised and lowered by the own-address handlers. Setting it ticks
        /// AllCheck when the count is positive and equals cardAddrCount or reaches MAX_ADDR, and
        /// unticks it otherwise. For example, with both own addresses filled (cardAddrCount 2), a
        /// count of 2 ticks AllCheck and 1 unticks it. Those handlers detach the AllCheck handlers
        /// before changing it, so this only changes the box's display and does not tick or untick
        /// the addresses.
        /// </summary>
        public int selectedCardAddr
        {
            get
            {
                return m_selectedCardAddr;
            }
            set
            {
                m_selectedCardAddr = value;
                if((m_selectedCardAddr > 0) && ((m_selectedCardAddr == cardAddrCount)||(m_selectedCardAddr >= MAX_ADDR)))
                {
                    // Each change is guarded so the box is only touched when its state actually
                    // differs.
                    if (AllCheck.IsChecked == false)
                        AllCheck.IsChecked = true;
                }
                else
                {
                    if (AllCheck.IsChecked == true)
                        AllCheck.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Receives the text of an own address when its tick is accepted; while it is null nobody
        /// is told.
        /// </summary>
        public delegate void AddMyAddrDelegate(string szAddr);
        public AddMyAddrDelegate OnAddMyAddr = null;
        /// <summary>
        /// Receives the text of an own address when its box is unticked.
        /// </summary>
        public delegate void DeleteMyAddrDelegate(string szAddr);
        public DeleteMyAddrDelegate OnDeleteMyAddr = null;

        #region 构造函数
        public AddrListGrid()
        {
            // Must run first, since every later step uses the named controls from the XAML.
            InitializeComponent();
            // Map selection and enabling of the own-address boxes wait for Loaded, after their
            // text has been filled below.
            Loaded += AddrListGrid_Loaded;
            
            AddAllCheckEvent();

            //初始化第一个地址框
            MyAddrTextBox MyAddrCtrl = new MyAddrTextBox();
            // Counts only own addresses whose formatted text is non-empty; each of the two blocks
            // below may add one.
            cardAddrCount = 0;

            // The MyAddrTextBox goes inside the MyAddr1 tick box, so the handlers reach the
            // address text through the box's Content.
            MyAddrCtrl.Name = "MyAddr1";
            MyAddrCtrl.MyAddrTitle.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 177);
            MyAddr1.Content = MyAddrCtrl;
            WSField addrField = GetAddressInfo("MyAddr1");
            addrField.GetBinInfo().RegCharSet = WSKernel.UICharsetToRegCharset(WSSystem.GetSystem().GetProduct().UILanguage);
            // Formats the stored address with its own Fmt, after the character set has been taken
            // from the UI language on the line above.
            MyAddrCtrl.MyAddrText.Text = addrField.GetBinInfo().GetAddrStrByFmt(addrField.GetBinInfo().Fmt, true);
            if (!String.IsNullOrEmpty(MyAddrCtrl.MyAddrText.Text))
                cardAddrCount++;

            MyAddrTextBox MyAddrCtrl2 = new MyAddrTextBox();
            MyAddrCtrl2.Name = "MyAddr2";
            MyAddrCtrl2.MyAddrTitle.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 178);
            MyAddr2.Content = MyAddrCtrl2;
            WSField addrField2 = GetAddressInfo("MyAddr2");
            addrField2.GetBinInfo().RegCharSet = WSKernel.UICharsetToRegCharset(WSSystem.GetSystem().GetProduct().UILanguage);
            MyAddrCtrl2.MyAddrText.Text = addrField2.GetBinInfo().GetAddrStrByFmt(addrField2.GetBinInfo().Fmt, true);
            if (!String.IsNullOrEmpty(MyAddrCtrl2.MyAddrText.Text))
                cardAddrCount++;

            // Both own boxes share one pair of handlers, which tell the boxes apart through the
            // sender.
            MyAddr1.Checked += MyAddr_Checked;
            MyAddr1.Unchecked += MyAddr_Unchecked;
            MyAddr2.Checked += MyAddr_Checked;
            MyAddr2.Unchecked += MyAddr_Unchecked;

            // Radio labels come from the display card's names for the two search kernels; the
            // other labels are UI strings looked up by id.
            GMap.Content = WSSystem.GetSystem().GetDisplayCard().AddressSearchKernelName(XGlobalStorage.AddressSearchKernel.ASK_Google);
            BMap.Content = WSSystem.GetSystem().GetDisplayCard().AddressSearchKernelName(XGlobalStorage.AddressSearchKernel.ASK_Baidu);
            AllCheck.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 85); 
            Addr1Btn.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 15);
            Addr2Btn.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 15);
        }
        ~AddrListGrid()
        {
            MyAddr1.Checked -= MyAddr_Checked;
            MyAddr1.Unchecked -= MyAddr_Unchecked;
            MyAddr2.Checked -= MyAddr_Checked;
            MyAddr2.Unchecked -= MyAddr_Unchecked;

        }
        #endregion

        #region 创建EventField
        /// <summary>
        /// Builds a new address field from the MyAddress settings stored under the given key
        /// ("MyAddr1" or "MyAddr2" in this class). Street, city, state and zip are copied as read.
        /// The format is applied only when a name is stored, and the country key is set only when
        /// non-empty.
        /// </summary>
        public WSField GetAddressInfo(string szSetting)
        {
            WSField newAddrFld = new WSField(WCFieldID.Office_Address1);
            string szStreet = "";
            string szCity = "";
            string szState = "";
            string szZip = "";
            string szCountry = "";
            string szFmt = "";

            WSSystem.GetSystem().GetCurrProject().GetSettingValue("MyAddress", szSetting, "Street", out szStreet);
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("MyAddress", szSetting, "City", out szCity);
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("MyAddress", szSetting, "State", out szState);
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("MyAddress", szSetting, "Zip", out szZip);
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("MyAddress", szSetting, "Country", out szCountry);
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("MyAddress", szSetting, "FMT", out szFmt);

            newAddrFld.GetBinInfo().Street = szStreet;
            newAddrFld.GetBinInfo().city = szCity;
            newAddrFld.GetBinInfo().state = szState;
            newAddrFld.GetBinInfo().zip = szZip;
            if (!string.IsNullOrEmpty(szFmt))
            {
                // Enum.Parse needs a member name of ADDR_FMT; any other stored text throws
                // ArgumentException out of this method.
                ADDR_FMT fmt = (ADDR_FMT)Enum.Parse(typeof(ADDR_FMT), szFmt);
                newAddrFld.GetBinInfo().Fmt = fmt;
            }
            if (!String.IsNullOrEmpty(szCountry))
                newAddrFld.GetBinInfo().SetCountryKey(szCountry);
            return newAddrFld;
        }
        #endregion

        #region All地址框左右选择处理
        /// <summary>
        /// Attaches the AllCheck handlers; paired with RemoveAllCheckEvent around code that changes
        /// AllCheck as a side effect.
        /// </summary>
        public void AddAllCheckEvent()
        {
            AllCheck.Checked += new RoutedEventHandler(AllCheck_Checked);
            AllCheck.Unchecked += new RoutedEventHandler(AllCheck_Unchecked);
        }
        public void RemoveAllCheckEvent()
        {
            // Removing a newly built delegate works because delegates compare equal by target and
            // method, so this detaches the pair added by AddAllCheckEvent.
            AllCheck.Checked -= new RoutedEventHandler(AllCheck_Checked);
            AllCheck.Unchecked -= new RoutedEventHandler(AllCheck_Unchecked);
        }
        #endregion

        /// <summary>
        /// Runs whenever an own box is unticked, including when MyAddr_Checked reverts a tick or
        /// the map and AllCheck handlers clear all ticks. It reports the address text through
        /// OnDeleteMyAddr and lowers selectedCardAddr while the AllCheck handlers are detached.
        /// </summary>
        private void MyAddr_Unchecked(object sender, RoutedEventArgs e)
        {
            RemoveAllCheckEvent();
            
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                if ((OnDeleteMyAddr != null)&&(checkBox.Content is MyAddrTextBox))
                {
                    MyAddrTextBox myAddrText = checkBox.Content as MyAddrTextBox;
                    if (myAddrText != null)
                    {
                        OnDeleteMyAddr(myAddrText.MyAddrText.Text);
                    }
                }
            }
            selectedCardAddr--;
            AddAllCheckEvent();
        }

        /// <summary>
        /// Returns null for null or empty text; string.Format then writes nothing for it, leaving a
        /// bare parameter such as "&amp;saddr=".
        /// </summary>
        private string UrlEncode(string strAddr)
        {
            if (!String.IsNullOrEmpty(strAddr))
                return HttpUtility.UrlEncode(strAddr);
            else
                return null;
        }
        /// <summary>
        /// Rebuilds the route link the current ticks would produce and returns false when it is
        /// longer than 2056 characters. The first ticked address becomes the start (saddr or
        /// origin) and the second the end (daddr or destination). Any further ones are appended as
        /// "%20to:" waypoints. Own addresses take their places before list items, which follow in
        /// list order. Tick states are read as they are now, so a box the caller has just ticked is
        /// counted.
        /// </summary>
        public bool CheckUrlLength()
        {
            string szMap = "";
            if (Map == PathMap.GoogleMap)
                szMap = @"https://maps.google.com/maps?f=d";
            else
                szMap = @"http://api.map.baidu.com/direction?";

            // Position of the next ticked address: 0 for the start, 1 for the end, 2 and up for
            // waypoints. A ticked, enabled own address advances it even when its text is empty, so
            // it still takes a slot.
            int addrIndex = 0;
            if (MyAddr1.IsEnabled && MyAddr1.IsChecked == true)
            {
                if (addrIndex == 0)
                {
                    string szSrc = "";
                    if (MyAddr1.Content != null)
                    {
                        if (MyAddr1.Content is MyAddrTextBox)
                        {
                            MyAddrTextBox myAddrCtrl = MyAddr1.Content as MyAddrTextBox;
                            if (myAddrCtrl != null)
                            {
                                if (!String.IsNullOrEmpty(myAddrCtrl.MyAddrText.Text))
                                {
                                    if (Map == PathMap.GoogleMap)
                                    {
                                        szSrc = string.Format("&saddr={0}", UrlEncode(myAddrCtrl.MyAddrText.Text));
                                    }
                                    else
                                    {
                                        szSrc = string.Format("&origin={0}", UrlEncode(myAddrCtrl.MyAddrText.Text));
                                    }
                                }
                            }
                        }
                    }
                    szMap += szSrc;
                }
                addrIndex++;
            }
            // MyAddr2 is the start only when MyAddr1 was not counted, and otherwise the end; it
            // never becomes a waypoint because at most one address precedes it.
            if (MyAddr2.IsEnabled && MyAddr2.IsChecked == true)
            {
                if (addrIndex == 0)
                {
                    string szSrc = "";
                    if (MyAddr2.Content != null)
                    {
                        if (MyAddr2.Content is MyAddrTextBox)
                        {
                            MyAddrTextBox myAddrCtrl2 = MyAddr2.Content as MyAddrTextBox;
                            if (myAddrCtrl2 != null)
                            {
                                if (!String.IsNullOrEmpty(myAddrCtrl2.MyAddrText.Text))
                                {
                                    if (Map == PathMap.GoogleMap)
                                    {
                                        szSrc = string.Format("&saddr={0}", UrlEncode(myAddrCtrl2.MyAddrText.Text));
                                    }
                                    else
                                    {
                                        szSrc = string.Format("&origin={0}", UrlEncode(myAddrCtrl2.MyAddrText.Text));
                                    }
                                }
                            }
                        }
                    }
                    szMap += szSrc;
                }
                else if (addrIndex == 1)
                {
                    string szDes = "";
                    if (MyAddr2.Content != null)
                    {
                        if (MyAddr2.Content is MyAddrTextBox)
                        {
                            MyAddrTextBox myAddrCtrl2 = MyAddr2.Content as MyAddrTextBox;
                            if (myAddrCtrl2 != null)
                            {
                                if (!String.IsNullOrEmpty(myAddrCtrl2.MyAddrText.Text))
                                {
                                    if (Map == PathMap.GoogleMap)
                                    {
                                        szDes = string.Format("&daddr={0}", UrlEncode(myAddrCtrl2.MyAddrText.Text));
                                    }
                                    else
                                    {
                                        // Baidu's end parameter carries fixed driving mode, region
                                        // and html output values alongside the encoded address.
                                        szDes = string.Format("&destination={0}&mode=driving&region=北京市&output=html", UrlEncode(myAddrCtrl2.MyAddrText.Text));
                                    }
                                }
                            }
                        }
                    }
                    szMap += szDes;
                }
                addrIndex++;
            }
            // Only ticked AddrItem entries whose tick box holds an AddrItemNC are counted; Google
            // start and end use its GoogleAddr text, Baidu uses its FullAddr text.
            foreach (object item in AddrList.Items)
            {
                if (item is AddrItem)
                {
                    AddrItem addrItem = item as AddrItem;
                    if (addrItem != null && addrItem.Check.IsChecked == true)
                    {
                        AddrItemNC address = addrItem.Check.Content as AddrItemNC;
                        if (address != null)
                        {
                            if (addrIndex == 0)
                            {
                                string szSrc = "";
                                if (Map == PathMap.GoogleMap)
                                    szSrc = string.Format("&saddr={0}", UrlEncode(address.GoogleAddr));
                                else
                                    szSrc = string.Format("&origin={0}", UrlEncode(address.FullAddr.Text));

                                szMap += szSrc;
                            }
                            else if (addrIndex == 1)
                            {
                                string szDes = "";
                                if (Map == PathMap.GoogleMap)
                                    szDes = string.Format("&daddr={0}", UrlEncode(address.GoogleAddr));
                                else
                                    szDes = string.Format("&destination={0}&mode=driving&region=北京市&output=html", UrlEncode(address.FullAddr.Text));

                                szMap += szDes;
                            }
                            else
                            {
                                string szWaypoint = "";
                                // Example: a third ticked address appends "%20to:" and its encoded
                                // text after the existing end parameter.
                                szWaypoint = string.Format("%20to:{0}", UrlEncode(address.GoogleAddr));
                                szMap += szWaypoint;
                            }

                            addrIndex++;
                        }
                    }
                }
            }

            if (szMap.Length > 2056)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears a rejected tick without running MyAddr_Unchecked, then reattaches the AllCheck
        /// handlers.
        /// </summary>
        private void RevertTick(CheckBox checkBox)
        {
            checkBox.Unchecked -= MyAddr_Unchecked;
            checkBox.IsChecked = false;
            checkBox.Unchecked += MyAddr_Unchecked;
            AddAllCheckEvent();
        }

        /// <summary>
        /// Runs after an own box has been ticked. It counts every tick, including this one, and
        /// reverts the tick in three cases: Baidu would have more than two addresses, Google more
        /// than MAX_ADDR, or the link would pass the CheckUrlLength limit. An accepted tick is
        /// reported through OnAddMyAddr and raises selectedCardAddr.
        /// </summary>
        private void MyAddr_Checked(object sender, RoutedEventArgs e)
        {
           
            // Detached so that selectedCardAddr updating AllCheck does not tick or untick every
            // address.
            RemoveAllCheckEvent();

            CheckBox checkBox = sender as CheckBox;
            // Example: MyAddr1 already ticked, one list item ticked and MyAddr2 just ticked gives
            // 3, which Baidu rejects and Google allows.
            int addrSel = 0;
            if (MyAddr1.IsChecked == true)
                addrSel++;
            if (MyAddr2.IsChecked == true)
                addrSel++;

            foreach (object item in AddrList.Items)
            {
                if (item is AddrItem)
                {
                    AddrItem addrItem = item as AddrItem;
                    if (addrItem.Check.IsChecked == true)
                        addrSel++;
                }
            }
            //WebView不支持WAYPOINT 所以只能收两个地址框
            if (checkBox != null)
            {
                if (BMap.IsChecked == true )
                {
                    if (addrSel > 2)
                    {
                        // The box is set back to unticked without running MyAddr_Unchecked,
                        // since this tick was never counted.
                        RevertTick(checkBox);
                        return;
                    }
                    else if (CheckUrlLength() == false)
                    {
                        RevertTick(checkBox);
                        return;
                    }
                }
                else
                {
                    if (addrSel > MAX_ADDR)
                    {
                        RevertTick(checkBox);
                        return;
                    }
                    else if (CheckUrlLength() == false)
                    {
                        RevertTick(checkBox);
                        return;
                    }
                }

                if ((OnAddMyAddr != null) && (checkBox.Content is MyAddrTextBox))
                {
                    MyAddrTextBox myAddrText = checkBox.Content as MyAddrTextBox;
                    if (myAddrText != null)
                    {
                        OnAddMyAddr(myAddrText.MyAddrText.Text);
                    }
                }
            }
            // Reached after a tick is accepted; the count update may tick AllCheck while its
            // handlers are still detached.
            selectedCardAddr++;
            AddAllCheckEvent();
        }

        /// <summary>
        /// Attaches the map radio handlers before setting the saved choice, so setting GMap or BMap
        /// below runs GMap_Checked or BMap_Checked. Those handlers set Map, the instruction text
        /// and AllCheck's enabled state. Each own box is then enabled only when it holds address
        /// text.
        /// </summary>
        void AddrListGrid_Loaded(object sender, RoutedEventArgs e)
        {
            GMap.Checked += new RoutedEventHandler(GMap_Checked);
            BMap.Checked += new RoutedEventHandler(BMap_Checked);
            
            // Saved choice; GetMap defaults to Google unless Baidu is stored.
            Map = GetMap();

            if (Map == PathMap.GoogleMap)
            {
                WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 174);
                GMap.IsChecked = true;
            }
            else
            {
                ActionScript.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 174);
                BMap.IsChecked = true;
            }

            // Empty own addresses stay disabled, which keeps them out of AllCheck_Checked and
            // CheckUrlLength.
            if (MyAddr1.Content != null)
            {
                if (MyAddr1.Content is MyAddrTextBox)
                {
                    MyAddrTextBox myAddrCtrl = MyAddr1.Content as MyAddrTextBox;
                    if (myAddrCtrl.MyAddrText.Text.Length > 0)
                        MyAddr1.IsEnabled = true;
                    else
                        MyAddr1.IsEnabled = false;
                }
            }
            if (MyAddr2.Content != null)
            {
                if (MyAddr2.Content is MyAddrTextBox)
                {
                    MyAddrTextBox myAddrCtrl2 = MyAddr2.Content as MyAddrTextBox;
                    if (myAddrCtrl2.MyAddrText.Text.Length > 0)
                        MyAddr2.IsEnabled = true;
                    else
                        MyAddr2.IsEnabled = false;
                }
            }

        }

        /// <summary>
        /// Baidu routes take at most two addresses, so switching to Baidu unticks both own boxes
        /// and every list item and disables AllCheck. Unticking an own box that was ticked runs
        /// MyAddr_Unchecked for it.
        /// </summary>
        private void BMap_Checked(object sender, RoutedEventArgs e)
        {
            Map = PathMap.BaiduMap;
            ActionScript.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 175);

            MyAddr1.IsChecked = false;
            MyAddr2.IsChecked = false;
            foreach (object item in AddrList.Items)
            {
                if (item is AddrItem)
                {
                    AddrItem addrItem = item as AddrItem;
                    if (addrItem != null)
                    {
                        // These list ticks do not pass through MyAddr_Checked; in this class only
                        // the own boxes have its handlers attached.
                        addrItem.Check.IsChecked = false;
                    }
                }
            }
            // The guard avoids raising Unchecked on a box that is already clear.
            if (AllCheck.IsChecked == true)
                AllCheck.IsChecked = false;

            AllCheck.IsEnabled = false;
        }

        /// <summary>
        /// Switching back to Google keeps the current ticks and only re-enables AllCheck.
        /// </summary>
        private void GMap_Checked(object sender, RoutedEventArgs e)
        {
            Map = PathMap.GoogleMap;
            ActionScript.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 174);

            AllCheck.IsEnabled = true;
        }

        #region 地图选择存储
        /// <summary>
        /// Stores the map name under ClientUI/PathPlan/Map, the same key GetMap reads; the
        /// parameter hides the Map field, so the field itself is not changed.
        /// </summary>
        public void SetMap(PathMap Map)
        {
            WSSystem.GetSystem().GetCurrProject().SetSettingValue("ClientUI", "PathPlan", "Map", Map.ToString());
        }
        /// <summary>
        /// Returns BaiduMap only when the stored text equals that member's name; a missing, empty
        /// or other value gives GoogleMap.
        /// </summary>
        private PathMap GetMap()
        {
            string szType = "";
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("ClientUI", "PathPlan", "Map", out szType);
            if (szType == PathMap.BaiduMap.ToString())
            {
                return PathMap.BaiduMap;
            }
            return PathMap.GoogleMap;
        }
        #endregion

        /// <summary>
        /// Runs when AllCheck is cleared while attached: unticks both own boxes, each raising
        /// MyAddr_Unchecked if it was ticked, and then every list item.
        /// </summary>
        private void AllCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            MyAddr1.IsChecked = false;
            MyAddr2.IsChecked = false;
            foreach (object item in AddrList.Items)
            {
                if (item is AddrItem)
                {
                    AddrItem addrItem = item as AddrItem;
                    if (addrItem != null)
                    {
                        addrItem.Check.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Ticks every enabled own box, then list items until MAX_ADDR ticks have been counted.
        /// Example: with both own boxes enabled the count starts at 2, so 23 list items are ticked
        /// before the loop stops. Each own tick still goes through MyAddr_Checked, which may revert
        /// it.
        /// </summary>
        private void AllCheck_Checked(object sender, RoutedEventArgs e)
        {
            int addrSel = 0;
            if (MyAddr1.IsEnabled)
            {
                MyAddr1.IsChecked = true;
                addrSel++;
            }
            if (MyAddr2.IsEnabled)
            {
                MyAddr2.IsChecked = true;
                addrSel++;
            }
            foreach (object item in AddrList.Items)
            {
                if (item is AddrItem)
                {
                    AddrItem addrItem = item as AddrItem;
                    if (addrItem != null)
                    {
                        addrItem.Check.IsChecked = true;
                        addrSel++;
                    }
                }
                if (addrSel >= MAX_ADDR)
                    break;
            }
        }

        /// <summary>
        /// Callback from the edit dialog for the first own address. It replaces the shown text,
        /// enables the box only for non-empty text and keeps cardAddrCount in step: empty to filled
        /// adds one, filled to empty removes one, and any other change leaves it as is. szAddress
        /// must not be null, since its Length is read.
        /// </summary>
        public void SetFullAddress1(string szAddress)
        {
            bool bHasAddr = false;
            if (MyAddr1.Content is MyAddrTextBox)
            {
                MyAddrTextBox myAddrCtrl = MyAddr1.Content as MyAddrTextBox;
                if (!String.IsNullOrEmpty(myAddrCtrl.MyAddrText.Text))
                    bHasAddr = true;
                myAddrCtrl.MyAddrText.Text = szAddress;
            }
            if (szAddress.Length > 0)
            {
                MyAddr1.IsEnabled = true;
                if (!bHasAddr)
                    cardAddrCount++;
            }
            else
            {
                MyAddr1.IsEnabled = false;
                if (bHasAddr)
                    cardAddrCount--;
            }
        }
        /// <summary>
        /// Same as SetFullAddress1, for the second own address and its box.
        /// </summary>
        public void SetFullAddress2(string szAddress)
        {
            bool bHasAddr = false;
            if (MyAddr2.Content is MyAddrTextBox)
            {
                MyAddrTextBox myAddrCtrl2 = MyAddr2.Content as MyAddrTextBox;
                if (!String.IsNullOrEmpty(myAddrCtrl2.MyAddrText.Text))
                    bHasAddr = true;
                myAddrCtrl2.MyAddrText.Text = szAddress;
            }
            if (szAddress.Length > 0)
            {
                MyAddr2.IsEnabled = true;
                if (!bHasAddr)
                    cardAddrCount++;
            }
            else
            {
                MyAddr2.IsEnabled = false;
                if (bHasAddr)
                    cardAddrCount--;
            }
        }
        /// <summary>
        /// Opens the address editor for the MyAddr1 settings as a modal dialog owned by this
        /// control's window; an address set there comes back through SetFullAddress1.
        /// </summary>
        private void Addr1Btn_Click(object sender, RoutedEventArgs e)
        {
            EditAddrDlg DlgEdit = new EditAddrDlg("MyAddr1");
            DlgEdit.Owner = Window.GetWindow(this);
            DlgEdit.OnSetAddress += new EditAddrDlg.OnSetAddressDelegate(SetFullAddress1);
            DlgEdit.ShowDialog();
        }
        /// <summary>
        /// Same as Addr1Btn_Click for the MyAddr2 settings, reporting through SetFullAddress2.
        /// </summary>
        private void Addr2Btn_Click(object sender, RoutedEventArgs e)
        {
            EditAddrDlg DlgEdit = new EditAddrDlg("MyAddr2");
            DlgEdit.Owner = Window.GetWindow(this);
            DlgEdit.OnSetAddress += new EditAddrDlg.OnSetAddressDelegate(SetFullAddress2);
            DlgEdit.ShowDialog();
        }
    }
}
