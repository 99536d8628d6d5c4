/*
 * Builds a vertical bar of index-key buttons ("All", then one per symbol of the current index mark
 * sign, then "#") and lets the user pick a key, a mark sign and an index field. Each choice is
 * broadcast through the shared WSSystem event hub with NotifyIndexChange and NotifySelectCards. On
 * a project change the control re-subscribes to card, index, view-mode and refresh events, reads
 * the saved mark sign and field type from the project settings, and rebuilds the buttons with
 * ChangeIMS. Keys stay disabled unless a card in the current collection belongs to them, except
 * "All" and "#". Only a window of 20-pixel rows is shown; m_nStartPos and m_nEndPos mark it, and
 * ChangeLayout recomputes it from the XGrid's measured height after resizing or scrolling.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WSBSystem;
using MiriVio;
using WSBUtility;
using WSABaseUI;
using System.Windows.Controls.Primitives;
using WSAListView;


using System.Windows.Threading;

namespace WCSevenX
{
    /// <summary>
    /// IndexBar.xaml 的互動邏輯
    /// </summary>
    public partial class IndexBar : System.Windows.Controls.UserControl
    {
        #region Func

        /// <summary>
        /// Bindable background height; MainWnd_SizeChanged sets it to the control's new height
        /// minus 9 pixels.
        /// </summary>
        public double BackHeight
        {
            get
            {
                return (double)GetValue(BackHeightProperty);
            }
            set
            {
                SetValue(BackHeightProperty, value);
            }
        }

        /// <summary>
        /// Returns the MLG_MAINDLG instance created with the control, so every call yields the same
        /// object.
        /// </summary>
        public MLG_MAINDLG Text
        {
            get
            {
                return m_Mlg;
            }
        }

        MLG_MAINDLG m_Mlg = new MLG_MAINDLG();

        /// <summary>
        /// Where ChangeLayout anchors the visible window: DS_BTN pins it to the last button and
        /// gives its first row only the leftover pixels, while DS_TOP and DS_NONE both give the
        /// first visible row a full 20 pixels.
        /// </summary>
        private enum DockSide
        {
            DS_TOP = 1,
            DS_NONE = 2,
            DS_BTN = 3
        }

        /// <summary>
        /// Registered without metadata, so the default is 0 and a change sets no layout or render
        /// flags.
        /// </summary>
        public static readonly DependencyProperty BackHeightProperty =
          DependencyProperty.Register
          (
            "BackHeight", 
            typeof(double), 
            typeof(IndexBar)
          );

        /// <summary>
        /// Subscribes only if the system singleton already exists; bAddEvent records this so
        /// UserControl_Loaded does not add the project handler a second time.
        /// </summary>
        public IndexBar()
        {
            InitializeComponent();
            if (GetSystem() != null)
            {
                bAddEvent = true;
                GetSystem().GetEvent().OnCurrProjectChange += new WSBSystem.WSEvent.EventProjectChange(IndexBar_OnCurrProjectChange);
                GetSystem().GetEvent().OnIndexSortChanged += new WSBSystem.WSEvent.EventIndexSortChange(IndexBar_OnIndexSortChanged);
            }
        }

        /// <summary>
        /// Rebuilds the key buttons for m_curIMS: clears and announces the selected key, picks the
        /// symbol list, wraps it as "All", symbols, "#", creates one 20-pixel row and
        /// IndexKeyButton per entry, then re-enables keys that match current cards.
        /// </summary>
        public void ChangeIMS()
        {

            // The key is reset before the rebuild because the old key may not exist in the new
            // symbol list.
            m_strkey = null;
            WSBSystem.WSSystem.GetSystem().GetEvent().NotifyIndexChange(this, m_curIFT, m_curIMS, m_strkey);

            char[] pArray = null;
            string[] pAry2 = null;
            switch (m_curIMS)
            {
                case WSCard.IndexMarkSign.IMS_ZY:
                    pArray = Phonetic.vZuhyin;
                    break;
                // Stroke order comes as a string array rather than a char array, so it goes into
                // pAry2 and is handled by the second branch.
                case WSCard.IndexMarkSign.IMS_STOKE:
                    pAry2 = Phonetic.vStoke;
                    break;
                case WSCard.IndexMarkSign.IMS_SWEDISH:
                    // The project setting IsWsortAsV decides whether the Swedish list without W is
                    // used.
                    if (GetSystem().GetCurrProject().GetProjectSetting().IsWsortAsV)
                        pArray = Phonetic.Swedish_Index_Without_W;
                    else
                        pArray = Phonetic.Swedish_Index;
                    break;
                // IMS_HANPAN reuses the English index list.
                case WSCard.IndexMarkSign.IMS_HANPAN:
                    pArray = Phonetic.English_INDEX;
                    break;
                case WSCard.IndexMarkSign.IMS_JAPAN:
                    pArray = Phonetic.vJAPAN_HIRAGANA;
                    break;
                case WSCard.IndexMarkSign.IMS_KOREAN:
                    pArray = Phonetic.vJamo;
                    break;
                // English and any mark sign not listed above fall back to the English list.
                case WSCard.IndexMarkSign.IMS_ENGLISH:
                default:
                    pArray = Phonetic.English_INDEX;
                    break;
            }
            if (pArray != null)
            {
                // Two extra slots: index 0 holds "All" and the last holds "#"; a list of 26
                // symbols would give 28 entries, with the first symbol at 1 and "#" at 27.
                m_pAry = new string[pArray.Length + 2];
                m_pAry[0] = "All";
                m_pAry[m_pAry.Length - 1] = "#";
                for (int i = 0; i < pArray.Length; i++)
                {
                    m_pAry[i + 1] = pArray[i].ToString();
                }
            }
            else
            {
                if(pAry2 != null)
                {
                    m_pAry = new string[pAry2.Length + 2];
                    m_pAry[0] = "All";
                    m_pAry[m_pAry.Length - 1] = "#";
                    for (int i = 0; i < pAry2.Length; i++)
                    {
                        m_pAry[i + 1] = pAry2[i].ToString();
                    }
                }
            }
            if (m_pAry != null)
            {
                int nIndex = 0;
                // Rows and children are cleared together so their counts stay equal, which
                // ChangeHeight checks before resizing a row.
                grList.RowDefinitions.Clear();
                grList.Children.Clear();
                foreach (string strIndex in m_pAry)
                {
                    RowDefinition rd = new RowDefinition();
                    // Every row starts at 20 pixels; ChangeLayout later shrinks rows outside the
                    // visible window to 0.
                    rd.Height = new System.Windows.GridLength(20, System.Windows.GridUnitType.Pixel);
                    grList.RowDefinitions.Add(rd);
                    IndexKeyButton btn = new IndexKeyButton();
                    // FindResource throws if no "IndexBtn" resource can be found from this
                    // control.
                    btn.Style = FindResource("IndexBtn") as System.Windows.Style;
                    btn.Content = strIndex;
                    btn.BorderThickness = new Thickness(0);
                    btn.Click += new System.Windows.RoutedEventHandler(ZY_Click);
                    btn.MouseEnter += new MouseEventHandler(Btn_MouseEnter);
                    Grid.SetRow(btn, nIndex);
                    grList.Children.Add(btn);
                    nIndex++;
                }
            }
            // Enablement is decided by button content, so it must run after the new buttons exist.
            CheckAvilabeBtn();
        }

        /// <summary>
        /// Looks up a UI string in the "MAINDLG.MLG" table by the numeric value of sID, or returns
        /// an empty string when the system singleton is null.
        /// </summary>
        public string GetString(MLG_MAINDLG.strID sID)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)

                return WSBSystem.WSSystem.GetSystem().GetUIString("MAINDLG.MLG", (int)sID);

            return "";
        }

        private void Btn_MouseEnter(object sender, MouseEventArgs e)
        {
 
        }

        /// <summary>
        /// Toggles the field drop-down and closes the mark-sign drop-down when opening, so at most
        /// one of the two is shown.
        /// </summary>
        private void btnIdxField_Click(object sender, RoutedEventArgs e)
        {               
            if (ftExpend.Visibility == Visibility.Visible)               
                ftExpend.Visibility = Visibility.Collapsed;
            else
            {
                spExpend.Visibility = Visibility.Collapsed;
                ftExpend.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Toggles the mark-sign drop-down and closes the field drop-down when opening it.
        /// </summary>
        private void btnMarkSign_Click(object sender, RoutedEventArgs e)
        {
            if (spExpend.Visibility == Visibility.Visible)
                spExpend.Visibility = Visibility.Collapsed;
            else
            {
                ftExpend.Visibility = Visibility.Collapsed;
                spExpend.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides the mark-sign list when the button loses focus, e.g. after a click elsewhere.
        /// </summary>
        private void btnMarkSign_LostFocus(object sender, RoutedEventArgs e)
        {
            spExpend.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Resizes row nIdx only when every child has a row and the index is in range; otherwise
        /// nothing changes.
        /// </summary>
        private void ChangeHeight(int nIdx, System.Windows.GridUnitType gut, double nValue)
        {
            if (grList.Children.Count == grList.RowDefinitions.Count)
            {
                if (nIdx < grList.RowDefinitions.Count)
                {
                    grList.RowDefinitions[nIdx].Height = new System.Windows.GridLength(nValue, gut);
                }
            }
        }

        /// <summary>
        /// Mirrors the company option into the current-field button for IFST_Company; any other
        /// type shows the name option.
        /// </summary>
        private void ChangeIFTButton(MiriVio.WSCard.IndexFiledSettingType ift)
        {
            if (ift == MiriVio.WSCard.IndexFiledSettingType.IFST_Company)
            {
                btnCurIFST.Content = BtnCompany.Content;
                btnCurIFST.ToolTip = BtnCompany.ToolTip;
                btnCurIFST.ForeImage = BtnCompany.ForeImage;
            }
            else
            {
                btnCurIFST.Content = btnName.Content;
                btnCurIFST.ToolTip = btnName.ToolTip;
                btnCurIFST.ForeImage = btnName.ForeImage;
            }
        }

        /// <summary>
        /// Finds the option in spExpend whose label maps to ims through GetIndexMarkSignByContent
        /// and copies its label and tooltip into the first child of grCurIMS; with no match the
        /// current button keeps its label.
        /// </summary>
        private void ChangeIMSButton(WSCard.IndexMarkSign ims)
        {
            foreach (var child in spExpend.Children)
            {
                var button = child as XImageButton;
                var btncur = grCurIMS.Children[0] as XImageButton;
                if (button != null && btncur != null)
                {
                    if (GetIndexMarkSignByContent(button.Content.ToString()) == ims)
                    {
                        btncur.Content = button.Content.ToString();
                        btncur.ToolTip = button.ToolTip;
                    }
                }
            }
        }

        /// <summary>
        /// Decides which buttons fit in nDesireHeight at 20 pixels each, updates m_nStartPos and
        /// m_nEndPos, then sizes rows: 0 outside the window, 20 inside. Example: 30 buttons, height
        /// 130 gives 6 per page; with start 27, 27+6 &gt;= 30 docks to the bottom, so end becomes
        /// 29, start 24, and row 24 gets 130 % 20 = 10 pixels.
        /// </summary>
        private void ChangeLayout(double nDesireHeight)
        {
            int nButtonCount = grList.Children.Count;
            DockSide ds = DockSide.DS_NONE;
            // The height is truncated to an integer before division, so a partial row is dropped:
            // 130 pixels give 6.
            int nButtonCountPerPage = (int)nDesireHeight / 20;
            // Under 20 pixels no full row fits; end is set to start, leaving just the start row at
            // 20 pixels.
            if (nButtonCountPerPage <= 0) 
            {
                ds = DockSide.DS_TOP;
                m_nEndPos = m_nStartPos;
            }
            else if (nButtonCountPerPage > nButtonCount)
            {
                m_nStartPos = 0;
                ds = DockSide.DS_TOP;
                m_nEndPos = m_nStartPos + nButtonCount - 1;
            }
            else if (m_nStartPos == 0)
            {
                m_nEndPos = m_nStartPos + nButtonCountPerPage - 1;
                ds = DockSide.DS_TOP;
            }
            else if ((m_nStartPos + nButtonCountPerPage) >= nButtonCount)
            {
                ds = DockSide.DS_BTN;
                m_nEndPos = nButtonCount - 1;
                m_nStartPos = m_nEndPos - nButtonCountPerPage + 1;
            }
            else
            {
                m_nEndPos = m_nStartPos + nButtonCountPerPage - 1;
                m_nStartPos = m_nEndPos - nButtonCountPerPage + 1;
            }
            // Pixels left below the last full row, used only for the first row of a bottom-docked
            // window.
            double nRemainHeight = nDesireHeight % 20;

            for (int i = 0; i < grList.Children.Count; i++ )
            {
                if (i < m_nStartPos)
                {
                    ChangeHeight(i, System.Windows.GridUnitType.Pixel, 0);
                }
                else
                {
                    if (i == m_nStartPos)
                    {
                        if (ds == DockSide.DS_BTN)
                        {
                            ChangeHeight(i, System.Windows.GridUnitType.Pixel, nRemainHeight);
                        }
                        else
                        {
                            ChangeHeight(i, System.Windows.GridUnitType.Pixel, 20.0);
                        }
                    }
                    else if (i <= m_nEndPos)
                    {
                        ChangeHeight(i, System.Windows.GridUnitType.Pixel, 20.0);
                    }
                    else
                    {
                        ChangeHeight(i, System.Windows.GridUnitType.Pixel, 0.0);
                    }
                }
            }       
        }

        /// <summary>
        /// Relabels the existing buttons so child i shows m_pAry[m_nStartPos + i], leaving later
        /// children unchanged once the array runs out.
        /// </summary>
        private void ChangeWord()
        {
            if(m_pAry != null)
            {
                for(int i = 0; i < grList.Children.Count; i++)
                {
                    var button = grList.Children[i] as IndexKeyButton;
                    if(m_nStartPos+i < m_pAry.Length)
                    {
                        button.Content = m_pAry[m_nStartPos + i];  
                    }
                }
            }
        }

        /// <summary>
        /// Disables every key but "All" and "#", then for each card in the current collection
        /// enables the button matching the card's index key for the current mark sign and field;
        /// work grows with cards times buttons.
        /// </summary>
        private void CheckAvilabeBtn()
        {
            EnableAllBtn(false);
            foreach (WSCard card in GetSystem().GetGlobalObj().CardCollection.CurrentCardCollection)
            {
                if (m_curIFT == WSCard.IndexFiledSettingType.IFST_Name)
                {
                    string strKey = card.GetIndexBelong(m_curIMS, WSCard.IndexFiledSettingType.IFST_Name);
                    EnableBtn(strKey);
                }
                else
                {
                    string strKey = card.GetIndexBelong(m_curIMS, WSCard.IndexFieldType.IFT_Company);
                    EnableBtn(strKey);
                }
            }
        }

        /// <summary>
        /// "All" and "#" stay enabled whatever bEnable is; labels are compared after ToUpper.
        /// </summary>
        private void EnableAllBtn(bool bEnable)
        {
            foreach (IndexKeyButton btn in grList.Children)
            {
                if (btn.Content.ToString().ToUpper() == "ALL")
                {
                    btn.IsEnabled = true;
                    continue;
                }
                else if (btn.Content.ToString().ToUpper() == "#")
                    btn.IsEnabled = true;
                else
                {
                    btn.IsEnabled = bEnable;
                }
            }
        }

        /// <summary>
        /// Enables only the first button whose label equals strKey ignoring case.
        /// </summary>
        private void EnableBtn(string strKey)
        {
            foreach (IndexKeyButton btn in grList.Children)
            {
                if (btn.Content.ToString().ToUpper() == strKey.ToUpper())
                {
                    btn.IsEnabled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Presses the button whose label matches strKey ignoring case and releases all others; a
        /// null key selects "All".
        /// </summary>
        private void EnableKey(string strKey, bool bNotifyout)
        {
            if (strKey == null)
            {
                strKey = "ALL";
            }
            foreach (IndexKeyButton btn in grList.Children)
            {
                if (strKey.ToUpper() == btn.Content.ToString().ToUpper())
                {
                    btn.IsBtnPress = true;   
                }
                else
                {
                    btn.IsBtnPress = false;
                }
            }
        }

        /// <summary>
        /// Maps an option label back to its mark sign; any label not matched exactly by these
        /// literals yields IMS_ENGLISH.
        /// </summary>
        private WSCard.IndexMarkSign GetIndexMarkSignByContent(string strContent)
        {
            switch (strContent)
            {
                case "12..":
                    return WSCard.IndexMarkSign.IMS_STOKE;
                case "注":
                    return WSCard.IndexMarkSign.IMS_ZY;
                case "拼":
                    return WSCard.IndexMarkSign.IMS_HANPAN;
                case "SW":
                    return WSCard.IndexMarkSign.IMS_SWEDISH;
                case "한":
                    return WSCard.IndexMarkSign.IMS_KOREAN;
                case "日":
                    return WSCard.IndexMarkSign.IMS_JAPAN;
            }
            return WSCard.IndexMarkSign.IMS_ENGLISH;
        }

        /// <summary>
        /// Shortcut to the WSSystem singleton, which the constructor and Loaded handler test for
        /// null.
        /// </summary>
        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        private void grList_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// A positive wheel delta scrolls toward the first key; zero or negative scrolls toward the
        /// last.
        /// </summary>
        private void grList_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if(e.Delta >0)
            {
                Scroll(true);
            }
            else
                Scroll(false);
        }

        /// <summary>
        /// Uses the height XGrid recorded in its last measure pass rather than the arranged size.
        /// </summary>
        private void grList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ChangeLayout((grList as XGrid).CurrHeight);
        }

        /// <summary>
        /// Sets the field to name when btnName was clicked and to company for any other button,
        /// clears and announces the key, mirrors the clicked button into btnCurIFST, rechecks
        /// enabled keys, notifies card selection with null and saves the field type in the project
        /// settings.
        /// </summary>
        private void IFTButton_Click(object sender, RoutedEventArgs e)
        {
            XImageButton btn = sender as XImageButton;
            if (btn != null)
            {
                if (btn == btnName)
                    m_curIFT = MiriVio.WSCard.IndexFiledSettingType.IFST_Name;
                else
                    m_curIFT = MiriVio.WSCard.IndexFiledSettingType.IFST_Company;
                m_strkey = null;
                WSBSystem.WSSystem.GetSystem().GetEvent().NotifyIndexChange(this, m_curIFT, m_curIMS, m_strkey);

                btnCurIFST.Content = btn.Content;
                btnCurIFST.ToolTip = btn.ToolTip;
                btnCurIFST.ForeImage = btn.ForeImage;
                ftExpend.Visibility = Visibility.Collapsed;
                CheckAvilabeBtn();
                GetSystem().GetEvent().NotifySelectCards(null);
                GetSystem().GetCurrProject().GetProjectSetting().SaveCurrentIndexFieldSettingType(m_curIFT);
            }
        }

        private void IFTButton_LostFocus(object sender, RoutedEventArgs e)
        {
            ftExpend.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Only a committed SQL change triggers a recount of available keys.
        /// </summary>
        private void IndexBar_OnCardCollectionChange(object sender, CardCollectionChangeEventArgs e)
        {
            if (e.state == WCSQLDB.SQLCommandState.SQLSTATE_COMMIT)
                CheckAvilabeBtn();
        }

        /// <summary>
        /// Handlers are removed before being added, so repeated project changes leave one
        /// subscription each. The saved mark sign and field type are then restored and ChangeIMS
        /// runs last, so the rebuild sees both values.
        /// </summary>
        private void IndexBar_OnCurrProjectChange(object sender, ProjectChangeEventArgs e)
        {
            WSBSystem.WSSystem.GetSystem().WriteLog("Main", LOG_LEVEL.TRACE, "project change IndexBar_OnCurrProjectChanges");
                if (e.CurProject != null)
                {
                    if (GetSystem() != null && GetSystem().GetCurrProject() != null)
                    {
                        GetSystem().GetEvent().OnCardCollectionChange -= new WSBSystem.WSEvent.EventCardCollectionChange(IndexBar_OnCardCollectionChange);
                        GetSystem().GetEvent().OnIndexChange -= new WSBSystem.WSEvent.EventIndexChange(IndexBar_OnIndexChange);
                        GetSystem().GetEvent().OnViewModeSwitch -= new WSBSystem.WSEvent.EventSwitchModeChange(IndexBar_OnViewModeSwitch);
                        GetSystem().GetEvent().OnRefreshIndex -= new System.EventHandler(IndexBar_OnRefreshIndex);
                        GetSystem().GetEvent().OnCardCollectionChange += new WSBSystem.WSEvent.EventCardCollectionChange(IndexBar_OnCardCollectionChange);
                        GetSystem().GetEvent().OnIndexChange += new WSBSystem.WSEvent.EventIndexChange(IndexBar_OnIndexChange);
                        GetSystem().GetEvent().OnViewModeSwitch += new WSBSystem.WSEvent.EventSwitchModeChange(IndexBar_OnViewModeSwitch);
                        GetSystem().GetEvent().OnRefreshIndex += new System.EventHandler(IndexBar_OnRefreshIndex);

                        m_curIMS = GetSystem().GetCurrProject().GetProjectSetting().CurrentIndexMarkSign;
                        ChangeIMSButton(m_curIMS);
                        m_curIFT = GetSystem().GetCurrProject().GetProjectSetting().CurrentIndexFieldSettingType;
                        ChangeIFTButton(m_curIFT);
                        ChangeIMS();
                    }
                }
            WSBSystem.WSSystem.GetSystem().WriteLog("Main", LOG_LEVEL.TRACE, "project change IndexBar_OnCurrProjectChangee");
        }

        /// <summary>
        /// Ignores its own notifications; a change from another sender refreshes availability and
        /// presses the matching key.
        /// </summary>
        private void IndexBar_OnIndexChange(object sender, IndexChangeEventArgs e)
        {
            if (sender != this)
            {
                CheckAvilabeBtn();
                EnableKey(e.strKey, false);
            }
        }

        private void IndexBar_OnIndexSortChanged(object sender)
        {
            ChangeIMS();
        }

        /// <summary>
        /// Re-broadcasts the current field, mark sign and key so listeners can resynchronize.
        /// </summary>
        private void IndexBar_OnRefreshIndex(object sender, EventArgs e)
        {
            WSBSystem.WSSystem.GetSystem().GetEvent().NotifyIndexChange(this, m_curIFT, m_curIMS, m_strkey);
        }

        /// <summary>
        /// Availability is rechecked only when leaving the detail view.
        /// </summary>
        private void IndexBar_OnViewModeSwitch(object sender, WSBSystem.SwitchModeEventArgs e)
        {
            if (e.PreVM == WSBSystem.ViewMode.VM_DETAIL)
            {
                CheckAvilabeBtn();
            }
        }

        /// <summary>
        /// Requires grCurIMS to have a child. ChangeIMS runs first, so keys are rebuilt even if
        /// that child is not an XImageButton; only then are the label, closing of the list, saving
        /// and notification skipped.
        /// </summary>
        private void IndexMakeSignButton_Click(object sender, RoutedEventArgs e)
        {
            XImageButton btn = sender as XImageButton;

            if (btn != null && grCurIMS.Children.Count > 0)
            {   
                m_curIMS = GetIndexMarkSignByContent(btn.Content.ToString());
                ChangeIMS();
                
                var btncur = grCurIMS.Children[0] as XImageButton;
                if (btncur != null)
                {
                    
                    btncur.Content = btn.Content.ToString();
                    btncur.ToolTip = btn.ToolTip;
                    spExpend.Visibility = Visibility.Collapsed;
                    GetSystem().GetCurrProject().GetProjectSetting().SaveCurrentIndexMarkSign(m_curIMS);
                    GetSystem().GetEvent().NotifySelectCards(null);
                }
            }      
        }

        /// <summary>
        /// Moves m_nStartPos by one row, clamped at 0 upward; the new start takes effect at the
        /// next ChangeLayout.
        /// </summary>
        private void letterbar_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta < 0)
            {          
                m_nStartPos ++;
            }
            else
            {
                m_nStartPos --;
                if (m_nStartPos < 0) m_nStartPos = 0;
            }
        }

        /// <summary>
        /// Rechecks availability, then scrolls one row toward the end.
        /// </summary>
        private void m_btnDn_Click(object sender, RoutedEventArgs e)
        {
            CheckAvilabeBtn();
            Scroll(false);
        }

        private void m_btnUp_Click(object sender, RoutedEventArgs e)
        {
            CheckAvilabeBtn();
            Scroll(true);
        }

        /// <summary>
        /// Sets BackHeight to the new height less 9 pixels, then re-lays out the keys from the
        /// grid's last measured height.
        /// </summary>
        private void MainWnd_SizeChanged(object sender, SizeChangedEventArgs e)
        {      
            this.BackHeight = e.NewSize.Height - 9;
            ChangeLayout((grList as XGrid).CurrHeight);
        }

        /// <summary>
        /// Moves the window one row: upward clamps the start at 0, downward advances only once a
        /// layout has set m_nEndPos (it starts at -1); ChangeLayout then pulls the start back if
        /// the window passed the last button.
        /// </summary>
        private void Scroll(bool bUp)
        {
            if (bUp)
            {
                m_nStartPos--;
                if (m_nStartPos < 0) m_nStartPos = 0;
            }
            else
            {
                if (m_nEndPos >= 0)
                {
                    m_nStartPos++;
                }
            }  
            ChangeLayout((grList as XGrid).CurrHeight);
        }

        /// <summary>
        /// Subscribes to project changes here only when the constructor could not, because the
        /// system was not available then.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (GetSystem() != null && !bAddEvent)
            {
                GetSystem().GetEvent().OnCurrProjectChange += new WSBSystem.WSEvent.EventProjectChange(IndexBar_OnCurrProjectChange);
            }
        }

        /// <summary>
        /// The clicked button toggles and every other button is released. Pressing a released key
        /// selects it, with "All" stored as null; pressing a pressed key clears the key and presses
        /// "All" through EnableKey. Either way the key is broadcast and card selection is notified
        /// with null.
        /// </summary>
        private void ZY_Click(object sender, RoutedEventArgs e)
        {
            foreach (IndexKeyButton btn in grList.Children)
            {
                if (sender == btn)
                {
                    m_strkey = btn.Content.ToString();
                    if (m_strkey.ToUpper() == "ALL") m_strkey = null;
                    if (!btn.IsBtnPress)
                    {
                        btn.IsBtnPress = true;
               
                    }
                    else
                    {
                        m_strkey = null;
                        btn.IsBtnPress = false;
                        EnableKey(null, true);
                    }
                    WSBSystem.WSSystem.GetSystem().GetEvent().NotifyIndexChange(this, m_curIFT, m_curIMS, m_strkey);
                    GetSystem().GetEvent().NotifySelectCards(null);
                }
                else
                {
                    btn.IsBtnPress = false;
                }
            }
        }

        #endregion Func
        /// <summary>
        /// True once the constructor has subscribed to system events.
        /// </summary>
        bool bAddEvent = false;

        /// <summary>
        /// Current field and mark sign; overwritten from project settings on each project change.
        /// </summary>
        MiriVio.WSCard.IndexFiledSettingType m_curIFT = MiriVio.WSCard.IndexFiledSettingType.IFST_Name;
        MiriVio.WSCard.IndexMarkSign m_curIMS = MiriVio.WSCard.IndexMarkSign.IMS_ENGLISH;

        /// <summary>
        /// Selected key label; null means "All".
        /// </summary>
        string m_strkey = null;
        /// <summary>
        /// Button labels in row order, "All" first and "#" last.
        /// </summary>
        string[] m_pAry = null;

        /// <summary>
        /// Index of the last visible button; -1 until the first layout.
        /// </summary>
        int m_nEndPos = -1;
        /// <summary>
        /// Index of the first visible button; scrolling moves it and ChangeLayout clamps it.
        /// </summary>
        int m_nStartPos = 0;
        int m_nCurExpend = -1;
    }


    /// <summary>
    /// Button with a bindable pressed flag used as the selected-key highlight; clicking does not
    /// toggle it, IndexBar's handlers set it.
    /// </summary>
    public class IndexKeyButton : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty IsBtnPressProperty =
            DependencyProperty.Register
            (
              "IsBtnPress",
              typeof(bool),
              typeof(IndexKeyButton)
            );

        public IndexKeyButton()
        {
            IsBtnPress = false;
        }

        public bool IsBtnPress
        {
            get
            {
                return (bool)GetValue(IsBtnPressProperty);
            }
            set
            {
                SetValue(IsBtnPressProperty, value);
            }
        }

        bool m_bPress = false;
    }

    /// <summary>
    /// XImageButton carrying an IndexMarkSign in a plain auto-property, which is not a dependency
    /// property and so cannot be a binding target.
    /// </summary>
    public class IndexMakeSignButton : XImageButton
    {
        public IndexMakeSignButton()
        {
            
        }
        public MiriVio.WSCard.IndexMarkSign IndexMakeSign
        {
            get;
            set;
        }
    }

    public class ReversableStackPanel : StackPanel
    {
        /// <summary>
        /// AffectsArrange makes a change re-run ArrangeOverride.
        /// </summary>
        public static System.Windows.DependencyProperty ReversedOrientationProperty =
        System.Windows.DependencyProperty.Register(
            "ReversedOrientation",
            typeof(System.Boolean),
            typeof(ReversableStackPanel),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));

        public bool ReversedOrientation
        {
            get { return (bool)GetValue(ReversedOrientationProperty); }
            set { SetValue(ReversedOrientationProperty, value); }
        }

        /// <summary>
        /// Collapses children before the value and shows the rest; the value must not exceed
        /// Children.Count, since the first loop indexes every child below it.
        /// </summary>
        public uint StartIdx
        {
            get
            {
                return nIdx;
            }
            set
            {
                nIdx = value;
                for (int i = 0; i < value; i++)
                {
                    Children[i].Visibility = Visibility.Collapsed;
                }
                for (int i = (int)nIdx; i < Children.Count; i++)
                {
                    Children[i].Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Stacks children bottom up: the last child sits on the bottom edge and earlier ones above
        /// it, each at its desired height and the full width.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var rc = new System.Windows.Rect(0, arrangeSize.Height, 0, 0);

            for (var i = Children.Count-1; i >= 0; i--)
            {

                    rc.Size = Children[i].DesiredSize;
                    rc.Width = arrangeSize.Width;
                    rc.Y -= rc.Height;

                    // A child whose top falls above the panel by more than 0.1 gets zero height;
                    // the tolerance lets rounding like -0.05 still arrange at full size.
                    if (rc.Y < -0.1)
                    {
                        rc.Height = 0;
                        Children[i].Arrange(rc);
                        continue;
                    }
                    else
                    {
                        Children[i].Arrange(rc);
                    }
            }
            return arrangeSize;
        }
        protected override Size MeasureOverride(Size constraint)
        {
            Size measureSize = base.MeasureOverride(constraint);
            return measureSize;
        }
        uint nIdx = 0;
    }

    /// <summary>
    /// Grid that stores its last measure constraint height in CurrHeight, the space IndexBar lays
    /// key rows into; it is infinity when the parent measures with unbounded height.
    /// </summary>
    public class XGrid : System.Windows.Controls.Grid
    {
        public double CurrHeight
        {
            get;
            set;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            
           
            return base.ArrangeOverride(arrangeSize);
        }
        protected override Size MeasureOverride(Size constraint)
        {
            CurrHeight = constraint.Height;
            return base.MeasureOverride(constraint);
        }
    }
}
