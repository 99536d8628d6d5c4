/*
 * Implements a WPF dialog for an advanced card search built from up to three field keywords,
 * category choices and a creation or modification date range. The Loaded handler fills the combo
 * boxes from the display card and the database, restores the last saved settings through
 * GetSearchCondiction and SetCondictionToUI, and rearranges the layout for the project's tree
 * mode. SearchBtn_Click turns each filled keyword into an OR chain of field conditions via
 * GetQueryBySel, then adds category and time conditions to one list while building a readable
 * summary in szMsg. It starts the search and saves the control state through UI2Condiction and
 * SaveCondiction. m_Search_Condiction carries those settings between the load and save paths.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Globalization;
using System.Collections.Generic;
using WCSQLDB;
using MiriVio;
using WSBSystem;
using System.Linq;

namespace WSAUtilityUI
{
    /// <summary>
    /// SearchDlg.xaml 的互動邏輯
    /// </summary>
    public partial class SearchDlg : Window
    {
        /// <summary>
        /// Categories under the local label, filled by the database call in the Loaded handler
        /// through an out parameter and null before that. They feed all three category combo boxes
        /// and the default-category lookups, and the first combo box holds them in exactly this
        /// order.
        /// </summary>
        List<WCSQLDB.Category> m_vWorldCardCategory = null;
        /// <summary>
        /// Field groups offered by the three field combo boxes, in display order. A saved
        /// FieldNIndex is a position in this list, so changing what is added or the order of adding
        /// shifts what restored indices point at.
        /// </summary>
        List<LShareGroup> m_vGroup = null; 
        /// <summary>
        /// Settings shared by the load and save paths. The Loaded handler first replaces this with
        /// a fresh instance, then with the stored one, and UI2Condiction overwrites its members
        /// only after a search has started.
        /// </summary>
        private SearchCondiction m_Search_Condiction = null;
        /// <summary>
        /// Created only in the UTM_MLayerSCate tree mode. When it is not null, the search button
        /// takes the category from this grid instead of the three category combo boxes.
        /// </summary>
        CategoryButtonGrid m_CategoryGrid = null;
        /// <summary>
        /// ID of the category to preselect. It comes from the constructor argument or the card
        /// collection's current category, and otherwise keeps its initial value.
        /// </summary>
        private string m_szDefCategoryID = "";
        /// <summary>
        /// Takes an optional category ID to preselect. Building the lists waits for the Loaded
        /// event so that the XAML controls created by InitializeComponent already exist.
        /// </summary>
        public SearchDlg(string szCategoryID = null)
        {
            InitializeComponent();

            // Both AND buttons start checked. SetCondictionToUI can switch either one to OR when
            // the Loaded handler restores the saved settings.
            AndBtn.IsChecked = true;
            CateAndBtn.IsChecked = true;

            if (!string.IsNullOrEmpty(szCategoryID))
            {
                m_szDefCategoryID = szCategoryID;
            }
            else
            {
                // Falls back to the current category of the global card collection. When that is
                // null too, no default category is set.
                if (WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory() != null)
                    m_szDefCategoryID = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID;
            }

            this.Loaded+=new RoutedEventHandler(SearchDlg_Loaded);
            this.KeyUp += new KeyEventHandler(SearchDlg_KeyUp);
        }

        /// <summary>
        /// Escape closes the dialog without searching, so the settings are not saved.
        /// </summary>
        private void SearchDlg_KeyUp(object sender, KeyEventArgs e)
        {
            if ( e.Key == Key.Escape )
            {
                Close();
                return;
            }
        }

        /// <summary>
        /// The order of steps matters here. The controls are localized, the field and category
        /// lists are built and given default indices, and only then are the saved settings loaded
        /// and applied, because SetCondictionToUI sets indices into those lists. The tree-mode
        /// default-category step runs afterwards, so in UTM_SLayerMCate it overrides the restored
        /// first-category index.
        /// </summary>
        private void SearchDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Each caption comes from the UI string table, looked up by table name and numeric ID.
            string szTemp = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 100);
            FieldsGroupBox.Header = szTemp;
            FieldsGroupBox.FontSize = 13;

            string szGroupBold = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 101);
            LabelGroupBox.Header = szGroupBold;

            szTemp = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 102);
            TimeGroupBox.Header = szTemp;

            szTemp = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 106);
            SearchBtn.Content = szTemp;

            szTemp = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 35);
            CancelBtn.Content = szTemp;

            szTemp = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 105);
            this.Title = szTemp;

            szTemp = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 107);
            AndBtn.Content = szTemp;
            CateAndBtn.Content = szTemp;

            szTemp = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 108);
            OrBtn.Content = szTemp;
            CateOrBtn.Content = szTemp;

            Fromlabel.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 103);
            Tolabel.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 104);

            // The date pickers start disabled. TimeTypeCombo_SelectionChanged enables them once a
            // time type other than the first entry is selected.
            datePicker1.IsEnabled = false;
            datePicker2.IsEnabled = false;

            // Default settings used when there is no system or database. Otherwise the call to
            // GetSearchCondiction below replaces this instance.
            m_Search_Condiction = new SearchCondiction();

            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetDB() != null)
                {
                    WSBSystem.WCProject currProject = WSSystem.GetSystem().GetCurrProject();
                    // Fetches the current project's categories under the local label into
                    // m_vWorldCardCategory. The loops below iterate that list.
                    bool bSuccess = WSSystem.GetSystem().GetDB().GetAllCategoryByLabel_ForSearch(currProject.DBID,
                                                   WCLabelID.LABEL_LOCAL, out m_vWorldCardCategory);

                    WDisplayCard DislplayCard = WSSystem.GetSystem().GetDisplayCard();
                    int iCnt = DislplayCard.GroupCount;
                    m_vGroup = new List<LShareGroup>();

                    LShareGroup WSField_Bname = null;

                    // Starts at 1, so the group with value 0 is never offered. Social and category
                    // groups are skipped. Normal and email are skipped here and added again below
                    // under field-specific names, and the SG_NONE group is held back so it can be
                    // appended last.
                    for (int i = 1; i < iCnt; ++i)
                    {
                        switch (i)
                        {
                            case (int)SHARE_GROUP.SG_SOCIAL:
                            case (int)SHARE_GROUP.SG_NORMAL:
                            case (int)SHARE_GROUP.SG_CATEGORY:
                            case (int)SHARE_GROUP.SG_EMAIL:
                                continue;
                        }
                        string sGroupName = DislplayCard.GroupName((SHARE_GROUP)i);

                        // Only the first SG_NONE occurrence is kept. Assigning it later at the end
                        // of the list puts it after the corporate-number and email entries.
                        if (i == (int)SHARE_GROUP.SG_NONE)
                        {
                            if (WSField_Bname == null)
                            {
                                WSField_Bname = new LShareGroup();
                                WSField_Bname.ID = (SHARE_GROUP)i;
                                WSField_Bname.Name = sGroupName;
                            }
                        }
                        else
                        {
                            LShareGroup group = new LShareGroup();
                            group.ID = (SHARE_GROUP)i;
                            group.Name = sGroupName;
                            m_vGroup.Add(group);
                        }
                    }

                    // The corporate-number entry reuses the SG_NORMAL ID, which GetQueryBySel maps
                    // to the Corpate_Number field alone. It appears only when the product displays
                    // that field.
                    if ( WSSystem.GetSystem().GetProduct().IsDislpayCorpateNum)
                    {
                        LShareGroup group = new LShareGroup();
                        group.ID = MiriVio.SHARE_GROUP.SG_NORMAL;
                        group.Name = DislplayCard.FieldName(WCFieldID.Corpate_Number, true);
                        m_vGroup.Add(group);
                    }

                    {   //加上Email
                        // The email entry is labelled with the Office_Email1 field name, but
                        // GetQueryBySel matches SG_EMAIL against several email fields.
                        LShareGroup group = new LShareGroup();
                        group.ID = SHARE_GROUP.SG_EMAIL;
                        group.Name = DislplayCard.FieldName(WCFieldID.Office_Email1, true);
                        m_vGroup.Add(group);
                    }

                    if (WSField_Bname != null)
                    {       //把've Sheet name移到最後面
                        m_vGroup.Add(WSField_Bname);
                    }

                    // The three combo boxes share the same LShareGroup instances. SearchBtn_Click
                    // casts SelectedItem back to LShareGroup to read the ID and Name.
                    foreach( LShareGroup group in m_vGroup )
                    {
                        Field1combo.Items.Add(group);
                        Field2combo.Items.Add(group);
                        Field3combo.Items.Add(group);
                    }

                    // The default positions 1, 3 and 4 refer to places in m_vGroup. The groups
                    // they land on depend on GroupCount and the product flags, and
                    // SetCondictionToUI replaces them shortly after with the loaded settings.
                    Field1combo.SelectedIndex = 1;
                    Field2combo.SelectedIndex = 3;
                    Field3combo.SelectedIndex = 4;

                    // The first category box lists every category with no extra entry, so its
                    // index 0 is the first category returned by the database. SearchBtn_Click
                    // still treats index 0 in this box as no restriction.
                    CategorycomboBox.Items.Clear();
              
                    foreach( WCSQLDB.Category cate in m_vWorldCardCategory )
                    {
                        CategorycomboBox.Items.Add(cate);
                    }

                    // Synthetic entry with CategoryID "0". The same instance is placed at index 0
                    // of the second and third boxes, and SearchBtn_Click reads that index as no
                    // restriction. Both boxes also leave out the local root category.
                    WCSQLDB.Category AllCategory = new WCSQLDB.Category(null, null);
                    AllCategory.CategoryID = "0";
                    AllCategory.CategoryName = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 152);

                    CategorycomboBox2.Items.Clear();
                    CategorycomboBox2.Items.Add(AllCategory);
                    foreach( WCSQLDB.Category cate in m_vWorldCardCategory )
                    {
                        if (cate.CategoryID != WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_ROOT))
                        {
                            CategorycomboBox2.Items.Add(cate);
                        }
                    }

                    CategorycomboBox3.Items.Clear();
                    CategorycomboBox3.Items.Add(AllCategory);
                    foreach (WCSQLDB.Category cate in m_vWorldCardCategory)
                    {
                        if (cate.CategoryID != WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_ROOT))
                        {
                            CategorycomboBox3.Items.Add(cate);
                        }
                    }
                    
                    // Each time-type ID combines the field category with WCFieldCateID.NULL.
                    // SearchBtn_Click compares SelectedItem against the same combination to tell
                    // creation time from modification time.
                    LFieldCate TimeAttr1 = new LFieldCate();
                    TimeAttr1.ID = WCFieldCateID.Crt_Time | WCFieldCateID.NULL;
                    TimeAttr1.Name = DislplayCard.FieldName(WCFieldID.Crt_Time, true); 

                    LFieldCate TimeAttr2 = new LFieldCate();
                    TimeAttr2.ID = WCFieldCateID.Mdy_Time | WCFieldCateID.NULL;
                    TimeAttr2.Name = DislplayCard.FieldName(WCFieldID.Mdy_Time, true); 

                    // Index 0 is a plain string, not an LFieldCate. This is why every cast of
                    // TimeTypeCombo.SelectedItem to LFieldCate in SearchBtn_Click sits behind a
                    // check that the index is not 0.
                    string szTip = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 152);
                    TimeTypeCombo.Items.Add(szTip);
                    TimeTypeCombo.Items.Add(TimeAttr1);
                    TimeTypeCombo.Items.Add(TimeAttr2);
                    TimeTypeCombo.SelectedIndex = 0;
                    // The handler is attached after index 0 is set, so that first selection does
                    // not run it; the pickers were already disabled above. A restored nonzero
                    // TimeIndex in SetCondictionToUI does fire it and enables the pickers.
                    TimeTypeCombo.SelectionChanged += new SelectionChangedEventHandler(TimeTypeCombo_SelectionChanged);

                    // Loads the stored settings, or a fresh default if none are stored or reading
                    // them fails.
                    GetSearchCondiction(out m_Search_Condiction);
                    SetCondictionToUI();

                    // In multi-layer mode the CategoryButtonGrid replaces the whole content of the
                    // label group box, including the three category combo boxes. The window is
                    // then resized and the time group and buttons are moved down to fit the
                    // shorter box.
                    if( WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_MLayerSCate ) 
                    {
                        m_CategoryGrid = new CategoryButtonGrid();
                        LabelGroupBox.Content = m_CategoryGrid;
                        LabelGroupBox.Height = 80;
                        this.Height = 455;
                        TimeGroupBox.Margin = new Thickness(0, 245, 0, 0);
                        SearchBtn.Margin = new Thickness(202, 380, 0, 0);
                        CancelBtn.Margin = new Thickness(0, 380, 14, 0);
                    }

                    // Selects the default category in the first combo box by its position in
                    // m_vWorldCardCategory; the box holds the same list in the same order. For
                    // example, with categories A, B and C and a default ID matching B, the loop
                    // breaks with iDefCategory equal to 1.
                    if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate )
                    {
                        int iDefCategory = 0;
                        foreach (WCSQLDB.Category cate in m_vWorldCardCategory)
                        {
                            if (cate.CategoryID == m_szDefCategoryID)
                            {
                                break;
                            }
                            ++iDefCategory;
                        }
                        CategorycomboBox.SelectedIndex = iDefCategory;
                    }
                    else
                    {
                        // In the other modes, the grid is preset to the default category if it is
                        // in the list, and otherwise to the local root category. If neither is
                        // found, the grid is left as it was created.
                        if (m_CategoryGrid != null && m_vWorldCardCategory.Count > 0)
                        {
                            WCSQLDB.Category cate = null;
                            foreach (WCSQLDB.Category cateTmp in m_vWorldCardCategory)
                            {
                                if (cateTmp.CategoryID == m_szDefCategoryID)
                                {
                                    cate = cateTmp;
                                    break;
                                }
                            }
                            if (cate != null)
                            {
                                m_CategoryGrid.SetCategory(cate);
                            }
                            else
                            {
                                foreach (WCSQLDB.Category cateTmp in m_vWorldCardCategory)
                                {
                                    if (cateTmp.CategoryID == WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_ROOT))
                                    {
                                        cate = cateTmp;
                                        m_CategoryGrid.SetCategory(cate);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Records an advanced-search operation with the analytics object on every load,
            // whether or not the database was available.
            WSSystem.GetSystem().GetMatomoAnalytics().TrackOP(WSBSystem.MatomoAnalytics.PWCR_OP.AdvanceSearch);
        }

        /// <summary>
        /// Pushes the saved settings into the controls. The saved field and category indices are
        /// applied to the lists just built in the Loaded handler.
        /// </summary>
        private void SetCondictionToUI()
        {
            if(m_Search_Condiction != null )
            {
                Field1combo.SelectedIndex = m_Search_Condiction.Field1Index;
                Field2combo.SelectedIndex = m_Search_Condiction.Field2Index;
                Field3combo.SelectedIndex = m_Search_Condiction.Field3Index;
                Field1text.Text = m_Search_Condiction.szField1;
                Field2text.Text = m_Search_Condiction.szField2;
                Field3text.Text = m_Search_Condiction.szField3;

                if (m_Search_Condiction.bFieldAnd) AndBtn.IsChecked = true;
                else OrBtn.IsChecked = true;

                CategorycomboBox.SelectedIndex = m_Search_Condiction.Cate1Index;
                CategorycomboBox2.SelectedIndex = m_Search_Condiction.Cate2Index;
                CategorycomboBox3.SelectedIndex = m_Search_Condiction.Cate3Index;

                if (m_Search_Condiction.bCateAnd) CateAndBtn.IsChecked = true;
                else CateOrBtn.IsChecked = true;

                TimeTypeCombo.SelectedIndex = m_Search_Condiction.TimeIndex;
                // Dates are restored only when a time type is selected. A year of 1900 or earlier
                // counts as unset, so a default DateTime with year 1 leaves the picker empty.
                // Stored dates are UTC, because UI2Condiction converts them, and are turned back
                // into local time here.
                if (m_Search_Condiction.TimeIndex > 0) 
                { 
                    if(m_Search_Condiction.Date1.Year > 1900)
                    {
                        datePicker1.SelectedDate = m_Search_Condiction.Date1.ToLocalTime();
                    }
                    if (m_Search_Condiction.Date2.Year > 1900)
                    {
                        datePicker2.SelectedDate = m_Search_Condiction.Date2.ToLocalTime();
                    }
                }
            }
        }

        /// <summary>
        /// Reverse of SetCondictionToUI, called only after SearchBtn_Click has started a search. A
        /// date is written only when its picker has a value, so an empty picker leaves the
        /// previously stored date in place, and with time index 0 neither date is changed.
        /// </summary>
        private void UI2Condiction()
        {
            m_Search_Condiction.Field1Index = Field1combo.SelectedIndex;
            m_Search_Condiction.Field2Index = Field2combo.SelectedIndex;
            m_Search_Condiction.Field3Index = Field3combo.SelectedIndex;
            m_Search_Condiction.szField1 = Field1text.Text;
            m_Search_Condiction.szField2 = Field2text.Text;
            m_Search_Condiction.szField3 = Field3text.Text;

            if (AndBtn.IsChecked == true)
            {
                m_Search_Condiction.bFieldAnd = true;
            }
            else
            {
                m_Search_Condiction.bFieldAnd = false;
            }

            m_Search_Condiction.Cate1Index = CategorycomboBox.SelectedIndex;
            m_Search_Condiction.Cate2Index = CategorycomboBox2.SelectedIndex;
            m_Search_Condiction.Cate3Index = CategorycomboBox3.SelectedIndex;

            if (CateAndBtn.IsChecked == true)
            {
                m_Search_Condiction.bCateAnd = true;
            }
            else
            {
                m_Search_Condiction.bCateAnd = false;
            }

            m_Search_Condiction.TimeIndex = TimeTypeCombo.SelectedIndex;
            if (TimeTypeCombo.SelectedIndex > 0)
            {
                if (datePicker1.SelectedDate.HasValue)
                    m_Search_Condiction.Date1 = datePicker1.SelectedDate.Value.ToUniversalTime(); 
               
                if (datePicker2.SelectedDate.HasValue)
                    m_Search_Condiction.Date2 = datePicker2.SelectedDate.Value.ToUniversalTime(); 
            }
        }

        /// <summary>
        /// Index 0 is the unrestricted entry, so the pickers are usable only for a real time type.
        /// The tooltip then repeats the selected value.
        /// </summary>
        private void TimeTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if( TimeTypeCombo.SelectedIndex != 0 )
            {
                datePicker1.IsEnabled = true;
                datePicker2.IsEnabled = true;
            }
            else
            {
                datePicker1.IsEnabled = false;
                datePicker2.IsEnabled = false;
            }
            TimeTypeCombo.ToolTip = TimeTypeCombo.SelectedValue;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Maps a field group to a condition that matches the key in any field of that group. Each
        /// SetQueryCondiction result is joined with Binding_OR to the running result, so SG_PHONE
        /// gives ((Office_TEL OR Mobile) OR Office_FAX). A group with no case here returns null,
        /// and SearchBtn_Click skips null results.
        /// </summary>
        private WCSQLDB.QueryCondiction GetQueryBySel(SHARE_GROUP SGid, string strKey)
        {
            WCSQLDB.QueryCondiction query_Key = null;

            switch ( SGid )
            {
                case SHARE_GROUP.SG_PHONE:
                {
                    WCSQLDB.QueryCondiction Phone = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_TEL, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Mobile = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Mobile, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Fax = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_FAX, strKey, Compare_Condiction.EQUAL);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(Phone, Mobile, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Fax, Binding_Method.Binding_OR);
                    break;
                }
                case SHARE_GROUP.SG_WEB:
                {
                    WCSQLDB.QueryCondiction URL = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_Web, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Other_URL = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Other_Web, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction IURL = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Home_Web, strKey, Compare_Condiction.EQUAL);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(URL, Other_URL, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, IURL, Binding_Method.Binding_OR);
                    break;
                }
                // Eight field conditions are joined one by one with OR. Some field categories
                // appear more than once in the chain.
                case SHARE_GROUP.SG_ADDRESS:
                {
                    WCSQLDB.QueryCondiction Address = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_Address, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Address2_1 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Home_Address, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Address2_2 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Home_ZipCode, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Address3 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Other_Address, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Address2 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Home_Address, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Address3_1 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Other_Address, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Address3_2 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Other_ZipCode, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Other_Address = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Other_Address, strKey, Compare_Condiction.EQUAL);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(Address, Address2_1, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Address2_2, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Address3, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Address2, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Address3_1, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Address3_2, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Other_Address, Binding_Method.Binding_OR);
                    break;
                }
                // Office, home and other email fields are joined with OR. The SG_EMAIL entry added
                // in the Loaded handler leads here.
                case SHARE_GROUP.SG_EMAIL:
                {
                    WCSQLDB.QueryCondiction Email1 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_Email, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Other_Email = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Other_Email, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Email2 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Home_Email, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Email3 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Other_Email, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction IEmail = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Home_Email, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Email4 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Other_Email, strKey, Compare_Condiction.EQUAL);

                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(Email1, Other_Email, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Email2, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Email3, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, IEmail, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Email4, Binding_Method.Binding_OR);
                    break;
                }
                // The base name chain covers first, last, prefix, suffix and nick name. The
                // middle-name and phonetic conditions below are appended to it with OR, depending
                // on product flags.
                case SHARE_GROUP.SG_NAME:
                {
                    WCSQLDB.QueryCondiction First_Name = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.First_Name, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Last_Name = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Last_Name, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Name_Title1 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Prefix, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Name_Title2 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Prefix, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Name_Suffix = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Suffix, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Nick_Name = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Nick_Name, strKey, Compare_Condiction.EQUAL);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(First_Name, Last_Name, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Name_Title1, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Name_Title2, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Name_Suffix, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Nick_Name, Binding_Method.Binding_OR);

                    // Middle name is searched only when the product displays it.
                    if (WSSystem.GetSystem().GetProduct().IsDisplayMiddleName)
                    {
                        WCSQLDB.QueryCondiction queryTmp = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Middle_Name, strKey, Compare_Condiction.EQUAL);
                        query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, queryTmp, Binding_Method.Binding_OR);
                    }

                    // The three phonetic name fields are added when either Japanese or Korean
                    // phonetics are displayed.
                    if (WSSystem.GetSystem().GetProduct().IsDisplayJapanPhonetic ||
                        WSSystem.GetSystem().GetProduct().IsDisplayKoreanPhonetic)
                    {
                        WCSQLDB.QueryCondiction Phonetic_Last_Name = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Pronu_Last_Name, strKey, Compare_Condiction.EQUAL);
                        WCSQLDB.QueryCondiction Phonetic_First_Name = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Pronu_First_Name, strKey, Compare_Condiction.EQUAL);
                        WCSQLDB.QueryCondiction Phonetic_Middle_Name = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Pronu_Name, strKey, Compare_Condiction.EQUAL);
                        query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Phonetic_Last_Name, Binding_Method.Binding_OR);
                        query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Phonetic_First_Name, Binding_Method.Binding_OR);
                        query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Phonetic_Middle_Name, Binding_Method.Binding_OR);
                    }

                    break;
                }
                // SG_NORMAL reaches here only through the corporate-number entry added in the
                // Loaded handler, so it matches that single field.
                case SHARE_GROUP.SG_NORMAL:
                {
                    query_Key = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Corpate_Number, strKey, Compare_Condiction.EQUAL);
                    break;
                }
                // Company, department, position and phonetic company conditions are joined with
                // OR, some of them more than once.
                case SHARE_GROUP.SG_COMPANY:
                {
                    WCSQLDB.QueryCondiction Company_Name = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Company, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Company2_Name = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Company, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Company3_Name = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Company, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Department = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Department, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Department2 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Department, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Department3 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Department, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Title = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Position, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Title2 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Position, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Title3 = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Position, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction Phonetic_Company_Name = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Pronu_Company, strKey, Compare_Condiction.EQUAL);

                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(Company_Name, Company2_Name, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Company3_Name, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Department, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Department2, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Department3, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Title, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Title2, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Title3, Binding_Method.Binding_OR);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Phonetic_Company_Name, Binding_Method.Binding_OR);
                    break;
                }
                // The SG_NONE group, placed last in the field combo boxes, matches the Name and
                // Note fields.
                case SHARE_GROUP.SG_NONE:
                {
                    WCSQLDB.QueryCondiction ET_Name = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Name, strKey, Compare_Condiction.EQUAL);
                    WCSQLDB.QueryCondiction ET_Sheet_Name = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Note, strKey, Compare_Condiction.EQUAL);
                    query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(ET_Name, ET_Sheet_Name, Binding_Method.Binding_OR);
                    break;
                }
            }
            return query_Key;
        }

        /// <summary>
        /// Builds the condition list and the summary text, then starts the search. It returns
        /// without closing if there is no database, and on each date error it shows a message and
        /// returns with the dialog still open. The field AND/OR buttons choose the binding method
        /// passed to AdvanceSearch together with the whole list.
        /// </summary>
        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem().GetDB() == null) return;

            string szMsg = "";

            List<QueryCondiction> vQuery_Keys = new List<QueryCondiction>();
            QueryCondiction query_Key = null;

            WCSQLDB.Category categoryForSearch = null;

            // Each filled keyword adds one condition. When Phonetic.IsJapanWord reports a Japanese
            // word and supplies kana, a second condition for the kana is joined with OR, so either
            // spelling matches. The summary gains "GroupName:text" followed by two spaces.
            if (Field1text.Text.Length > 0)
            {
                // This assumes the combo box has a selection. A null SelectedItem would fail on
                // the cast.
                query_Key = GetQueryBySel(((LShareGroup)Field1combo.SelectedItem).ID, Field1text.Text); 
                string szKana = "";
                bool bJapan = MiriVio.Phonetic.IsJapanWord(Field1text.Text, out szKana);
                if (bJapan)
                {
                    QueryCondiction Kana = null;
                    if( !string.IsNullOrEmpty(szKana))
                    {
                        Kana = GetQueryBySel(((LShareGroup)Field1combo.SelectedItem).ID, szKana);
                        if (Kana != null)
                            query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Kana, Binding_Method.Binding_OR);
                    }
                }
                if (query_Key != null) 
                    vQuery_Keys.Add(query_Key);
                szMsg = ((LShareGroup)Field1combo.SelectedItem).Name + ":" + Field1text.Text + "  ";

            }

            // Same steps as the first keyword, for the second field and text box.
            if (Field2text.Text.Length > 0)
            {
                query_Key = GetQueryBySel(((LShareGroup)Field2combo.SelectedItem).ID, Field2text.Text);
                string szKana = "";
                bool bJapan = MiriVio.Phonetic.IsJapanWord(Field2text.Text, out szKana);
                if (bJapan)
                {
                    QueryCondiction Kana = null;
                    if (!string.IsNullOrEmpty(szKana))
                    {
                        Kana = GetQueryBySel(((LShareGroup)Field2combo.SelectedItem).ID, szKana);
                        if (Kana != null)
                            query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Kana, Binding_Method.Binding_OR);
                    }
                }

                if (query_Key != null)
                    vQuery_Keys.Add(query_Key);
                szMsg += ((LShareGroup)Field2combo.SelectedItem).Name + ":" + Field2text.Text + "  ";
            }

            // Same steps as the first keyword, for the third field and text box.
            if (Field3text.Text.Length > 0)
            {
                query_Key = GetQueryBySel(((LShareGroup)Field3combo.SelectedItem).ID, Field3text.Text);
                string szKana = "";
                bool bJapan = MiriVio.Phonetic.IsJapanWord(Field3text.Text, out szKana);
                if (bJapan)
                {
                    QueryCondiction Kana = null;
                    if (!string.IsNullOrEmpty(szKana))
                    {
                        Kana = GetQueryBySel(((LShareGroup)Field3combo.SelectedItem).ID, szKana);
                        if (Kana != null)
                            query_Key = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Key, Kana, Binding_Method.Binding_OR);

                    }
                }
                if (query_Key != null)
                    vQuery_Keys.Add(query_Key);
                szMsg += ((LShareGroup)Field3combo.SelectedItem).Name + ":" + Field3text.Text + "  ";
            }

            // Category conditions from the three combo boxes are used only in single-layer
            // multi-category mode. Other modes use the button grid in the else branch below.
            if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate )
            {
                // With all three boxes at index 0 there is no category restriction. Only a label
                // condition on the default label is added, and the summary is prefixed with the
                // first box's category name.
                if (CategorycomboBox.SelectedIndex == 0 &&
                    CategorycomboBox2.SelectedIndex == 0 &&
                    CategorycomboBox3.SelectedIndex == 0)
                {
                    string sz1 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 121);
                    if (string.IsNullOrEmpty(szMsg))
                        szMsg = sz1 + ":" + ((WCSQLDB.Category)CategorycomboBox.SelectedItem).CategoryName;
                    else
                        szMsg = sz1 + ":" + ((WCSQLDB.Category)CategorycomboBox.SelectedItem).CategoryName + " " + szMsg;
                    query_Key = null;
                    query_Key = new QueryCondiction("LabelID = '" + ((int)WSBSystem.WSSystem.GetSystem().GetDefaultLabel()).ToString() + "' ");

                    if (query_Key != null)
                        vQuery_Keys.Add(query_Key);
                }
                else
                {
                    // With the first box unrestricted and OR chosen, the same label-only condition
                    // is added. The second and third boxes are not turned into conditions in this
                    // case.
                    if (CategorycomboBox.SelectedIndex == 0 && CateOrBtn.IsChecked == true)
                    {
                        string sz1 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 121);
                        if (string.IsNullOrEmpty(szMsg))
                            szMsg = sz1 + ":" + ((WCSQLDB.Category)CategorycomboBox.SelectedItem).CategoryName;
                        else
                            szMsg = sz1 + ":" + ((WCSQLDB.Category)CategorycomboBox.SelectedItem).CategoryName + " " + szMsg;
                        query_Key = null;
                        query_Key = new QueryCondiction("LabelID = '" + ((int)WSBSystem.WSSystem.GetSystem().GetDefaultLabel()).ToString() + "' ");

                        if (query_Key != null)
                            vQuery_Keys.Add(query_Key);
                    }
                    else
                    {
                        // Each box not at index 0 adds a CategoryID condition within the default
                        // label. These are joined with AND or OR according to the category
                        // buttons, and szKey records the names with the button caption between
                        // them. For example, boxes set to A, index 0 and C with AND give
                        // query_Cate = A-condition AND C-condition and szKey = sz2 + ":A " +
                        // AND-caption + " C".
                        string sz1 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 121);
                        string sz2 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 122);
                        string szKey = "";
                        WCSQLDB.QueryCondiction query_Cate = null;
                        WCSQLDB.QueryCondiction query_Cate1 = null;
                        WCSQLDB.QueryCondiction query_Cate2 = null;
                        WCSQLDB.QueryCondiction query_Cate3 = null;

                        if (CategorycomboBox.SelectedIndex != 0)
                        {
                            string CateID1 = ((WCSQLDB.Category)CategorycomboBox.SelectedItem).CategoryID;
                            // The category ID is doubled on single quotes and placed inside LIKE
                            // '%...%', so any CategoryID that contains it as a substring matches.
                            // A null ID becomes an empty string first.
                            query_Cate1 = new QueryCondiction("LabelID = '" + ((int)WSBSystem.WSSystem.GetSystem().GetDefaultLabel()).ToString() + "' And CategoryID like '%" + (CateID1 ?? "").Replace("'", "''") + "%'");
                            szKey = sz2 + ":" + ((WCSQLDB.Category)CategorycomboBox.SelectedItem).CategoryName;
                            query_Cate = query_Cate1;
                        }
                        if (CategorycomboBox2.SelectedIndex != 0)
                        {
                            string CateID2 = ((WCSQLDB.Category)CategorycomboBox2.SelectedItem).CategoryID;
                            query_Cate2 = new QueryCondiction("LabelID = '" + ((int)WSBSystem.WSSystem.GetSystem().GetDefaultLabel()).ToString() + "' And CategoryID like '%" + (CateID2 ?? "").Replace("'", "''") + "%'");
                            // The first selected box starts the chain, and later boxes are bound
                            // to it with the category AND/OR choice.
                            if (query_Cate != null)
                            {
                                if (CateAndBtn.IsChecked == true)
                                    query_Cate = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Cate, query_Cate2, Binding_Method.Binding_AND);
                                else
                                    query_Cate = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Cate, query_Cate2, Binding_Method.Binding_OR);
                            }
                            else
                            {
                                query_Cate = query_Cate2;
                            }

                            if (!string.IsNullOrEmpty(szKey))
                            {
                                if (CateAndBtn.IsChecked == true)
                                {
                                    szKey = szKey + " " + CateAndBtn.Content.ToString() + " " + ((WCSQLDB.Category)CategorycomboBox2.SelectedItem).CategoryName;
                                }
                                else
                                {
                                    szKey = szKey + " " + CateOrBtn.Content.ToString() + " " + ((WCSQLDB.Category)CategorycomboBox2.SelectedItem).CategoryName;
                                }
                            }
                            else
                            {
                                szKey = sz2 + ":" + ((WCSQLDB.Category)CategorycomboBox2.SelectedItem).CategoryName;
                            }
                        }
                        if (CategorycomboBox3.SelectedIndex != 0)
                        {
                            string CateID3 = ((WCSQLDB.Category)CategorycomboBox3.SelectedItem).CategoryID;
                            query_Cate3 = new QueryCondiction("LabelID = '" + ((int)WSBSystem.WSSystem.GetSystem().GetDefaultLabel()).ToString() + "' And CategoryID like '%" + (CateID3 ?? "").Replace("'", "''") + "%'");
                            if (query_Cate != null)
                            {
                                if (CateAndBtn.IsChecked == true)
                                    query_Cate = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Cate, query_Cate3, Binding_Method.Binding_AND);
                                else
                                    query_Cate = WSSystem.GetSystem().GetDB().QueryCondictionBinding(query_Cate, query_Cate3, Binding_Method.Binding_OR);
                            }
                            else
                            {
                                query_Cate = query_Cate3;
                            }

                            if (!string.IsNullOrEmpty(szKey))
                            {
                                if (CateAndBtn.IsChecked == true)
                                {
                                    szKey = szKey + " " + CateAndBtn.Content.ToString() + " " + ((WCSQLDB.Category)CategorycomboBox3.SelectedItem).CategoryName;
                                }
                                else
                                {
                                    szKey = szKey + " " + CateOrBtn.Content.ToString() + " " + ((WCSQLDB.Category)CategorycomboBox3.SelectedItem).CategoryName;
                                }
                            }
                            else
                            {
                                szKey = sz2 + ":" + ((WCSQLDB.Category)CategorycomboBox3.SelectedItem).CategoryName;
                            }
                        }

                        if (query_Cate != null)
                            vQuery_Keys.Add(query_Cate);

                        // The category text is placed before the field text in the summary.
                        if (!string.IsNullOrEmpty(szMsg) )
                        {
                            szMsg = szKey + " " + szMsg;
                        }
                        else
                        {
                            szMsg = szKey;
                        }
                    }
                }
            }
            else
            {
                // In grid mode, a selected grid category adds a label-only condition and is passed
                // separately as categoryForSearch, which chooses the AdvanceSearch overload taking
                // a category. Non-root categories get the sz2 text in parentheses in the summary.
                if (m_CategoryGrid != null)
                {
                    if (m_CategoryGrid.currentCategory != null)
                    {
                        string sz1 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 121);
                        string sz2 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 182);
                        if (WCSpecCategory.IsRoot(m_CategoryGrid.currentCategory.CategoryID))
                        {
                            szMsg = szMsg + " " + sz1 + ":" + m_CategoryGrid.currentCategory.CategoryName;
                        }
                        else
                        {
                            szMsg = szMsg + " " + sz1 + ":" + m_CategoryGrid.currentCategory.CategoryName + "(" + sz2 + ")"; ;
                        }

                        QueryCondiction category = null;
                        category = new QueryCondiction("LabelID = '" + ((int)WSBSystem.WSSystem.GetSystem().GetDefaultLabel()).ToString() + "' ");

                        if (category != null)
                            vQuery_Keys.Add(category);

                        categoryForSearch = m_CategoryGrid.currentCategory;
                    }
                }
            }

            // Index 0 means no time restriction. Otherwise there must be a start date, an end date
            // or both; with neither, the else branch shows a message and returns.
            if (TimeTypeCombo.SelectedIndex != 0 )
            {
                if (datePicker1.SelectedDate.HasValue)
                {
                    // A start date later than now is rejected with a message, and the dialog stays
                    // open.
                    if (datePicker1.SelectedDate > DateTime.Now )
                    {
                        string szOK = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 115);
                        WSSystem.GetSystem().ShowMessageBox(szOK, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                        return;
                    }

                    // When the current culture's name contains "ar", the thread culture is
                    // switched to en-us while the dates are formatted. The original culture in ci
                    // is restored before every later exit from this branch.
                    CultureInfo ci = Thread.CurrentThread.CurrentCulture;
                    if (ci.ToString().Contains("ar"))
                    {
                        CultureInfo culture_en = new CultureInfo("en-us");
                        Thread.CurrentThread.CurrentCulture = culture_en;
                    }

                    string szSearchMsg = "";
                    WSField timeAttr = null;
                    // The ID comparison decides between creation time and modification time.
                    if (((LFieldCate)TimeTypeCombo.SelectedItem).ID == (WCFieldCateID.NULL | WCFieldCateID.Crt_Time))
                    {
                        timeAttr = new WSField(WCFieldID.Crt_Time);
                        szSearchMsg = WSSystem.GetSystem().GetDisplayCard().FieldName(WCFieldID.Crt_Time, true);

                    }
                    else
                    {
                        timeAttr = new WSField(WCFieldID.Mdy_Time);
                        szSearchMsg = WSSystem.GetSystem().GetDisplayCard().FieldName(WCFieldID.Mdy_Time, true);
                    }
                    
                    DateTime sSelectDay = datePicker1.SelectedDate.Value;
                    string szDate1 = string.Format("{0:yyyy-MM-dd}", sSelectDay);
                    szSearchMsg = szSearchMsg + ":" + szDate1 + "~";
                    timeAttr.SetValue(sSelectDay);

                    // The lower bound comes from the field value with GREATER_EQUAL. The upper
                    // bound is appended as raw text to that condition's string, comparing Value
                    // with a UTC time in the sortable "s" format.
                    QueryCondiction queryTime = WSSystem.GetSystem().GetDB().SetQueryCondiction(timeAttr, Compare_Condiction.GREATER_EQUAL);

                    if (datePicker2.SelectedDate != null)
                    {
                        DateTime sSelectDay2 = datePicker2.SelectedDate.Value;
                        // An end date before the start date shows the same message. The culture is
                        // restored before returning.
                        if (sSelectDay2 < sSelectDay)
                        {
                            string szOK = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 115);
                            WSSystem.GetSystem().ShowMessageBox(szOK, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);

                            if ( Thread.CurrentThread.CurrentCulture != ci )
                                Thread.CurrentThread.CurrentCulture = ci;
                            return;
                        }
                        string szDate2 = string.Format("{0:yyyy-MM-dd}", sSelectDay2);
                        // The end day is made inclusive by using 23:59:59 local time on that day.
                        // In a UTC+8 zone this converts to 15:59:59 UTC on the same day before
                        // formatting.
                        DateTime LocalTime = new DateTime(sSelectDay2.Year, sSelectDay2.Month, sSelectDay2.Day, 23, 59, 59);
                        DateTime UTC_Time = LocalTime.ToUniversalTime();
                        string datetime = UTC_Time.ToString("s");

                        queryTime = new QueryCondiction(queryTime.ToString() + " And Value <= '" + datetime + "'");
                        szSearchMsg = szSearchMsg + szDate2;
                    }
                    else
                    {
                        // Without an end date, today becomes the upper bound, ending at 23:59:59
                        // local time converted to UTC in the same way.
                        int iYear = DateTime.Now.Year;
                        int iMonth = DateTime.Now.Month;
                        int iDay = DateTime.Now.Day;

                        DateTime dt = new DateTime(iYear, iMonth, iDay);
                        string szDate2 = string.Format("{0:yyyy-MM-dd}", dt);
                        DateTime LocalTime = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
                        DateTime UTC_Time = LocalTime.ToUniversalTime();
                        string datetime = UTC_Time.ToString("s");
                        queryTime = new QueryCondiction(queryTime.ToString() + " And Value <= '" + datetime + "'");
                        szSearchMsg = szSearchMsg + szDate2;
                    }

                    vQuery_Keys.Add(queryTime);

                    if (szMsg.Length > 0)
                    {
                        szMsg = szMsg + "  " + szSearchMsg;
                    }
                    else
                    {
                        szMsg = szSearchMsg;
                    }

                    // Restores the culture saved in ci after both bounds have been formatted.
                    if ( Thread.CurrentThread.CurrentCulture != ci )
                        Thread.CurrentThread.CurrentCulture = ci;
                }
                else
                {
                    // Only an end date was chosen. It must not be in the future, and it becomes an
                    // upper bound alone.
                    if( datePicker2.SelectedDate != null)
                    {
                        if ( datePicker2.SelectedDate > DateTime.Now )
                        {
                            string szOK = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 115);
                            WSSystem.GetSystem().ShowMessageBox(szOK, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                            return;
                        }

                        string szSearchMsg = "";
                        WSField timeAttr = null;

                        DateTime sSelectDay2 = datePicker2.SelectedDate.Value;
                        // Strips the time of day, so only the date part is used when the
                        // end-of-day time is built below.
                        sSelectDay2 = new DateTime(sSelectDay2.Year, sSelectDay2.Month, sSelectDay2.Day);
                        string szDate2 = string.Format("{0:yyyy-MM-dd}", sSelectDay2);

                        DateTime LocalTime = new DateTime(sSelectDay2.Year, sSelectDay2.Month, sSelectDay2.Day, 23, 59, 59);
                        DateTime UTC_Time = LocalTime.ToUniversalTime();
                        string datetime = UTC_Time.ToString("s");

                        if (((LFieldCate)TimeTypeCombo.SelectedItem).ID == (WCFieldCateID.NULL | WCFieldCateID.Crt_Time))
                        {
                            timeAttr = new WSField(WCFieldID.Crt_Time);
                            szSearchMsg = WSSystem.GetSystem().GetDisplayCard().FieldName(WCFieldID.Crt_Time, true);
                        }
                        else
                        {
                            timeAttr = new WSField(WCFieldID.Mdy_Time);
                            szSearchMsg = WSSystem.GetSystem().GetDisplayCard().FieldName(WCFieldID.Mdy_Time, true);
                        }

                        // In this branch the bound is the local end-of-day time set on the field
                        // and compared with SMALLER_EQUAL. No raw UTC text is appended here.
                        timeAttr.SetValue(LocalTime);
                        WCSQLDB.QueryCondiction queryTime = WSSystem.GetSystem().GetDB().SetQueryCondiction(timeAttr, Compare_Condiction.SMALLER_EQUAL);

                        vQuery_Keys.Add(queryTime);

                        // The open start is shown as a masked date before the end date in the
                        // summary.
                        szSearchMsg = szSearchMsg + ": ****-**-** ~ " + szDate2;

                        if (szMsg.Length > 0)
                        {
                            szMsg = szMsg + "  " + szSearchMsg;
                        }
                        else
                        {
                            szMsg = szSearchMsg;
                        }
                    }
                    else
                    {
                        // A time type is selected but neither picker has a date. The user is told,
                        // and the dialog stays open.
                        string szOK = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 115);
                        WSSystem.GetSystem().ShowMessageBox(szOK, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                        return;
                    }
                }
            }

            // With no conditions, nothing is searched and nothing is saved; the dialog just closes
            // below.
            if (vQuery_Keys != null && vQuery_Keys.Count > 0)
            {
                // The summary text is handed to the card collection before the search starts.
                WSSystem.GetSystem().GetGlobalObj().CardCollection.SetQueryCondiction(szMsg);

                Binding_Method bm = (AndBtn.IsChecked == true)
                                        ? Binding_Method.Binding_AND
                                        : Binding_Method.Binding_OR;

                Guid ProjectID = WSBSystem.WSSystem.GetSystem().GetCurrProject().DBID;

                // The order matters. The collection is cleared and the previous query is suspended
                // using the old query ID, which must happen before SetQueryID replaces that ID
                // with the new one. Only then is search mode set and the new search started.
                WSSystem.GetSystem().GetGlobalObj().CardCollection.Clear();
                WSSystem.GetSystem().GetDB().SuspendQuery(ProjectID, WSSystem.GetSystem().GetGlobalObj().CardCollection.GetQueryID());
                WSSystem.GetSystem().GetGlobalObj().CardCollection.SetSearch(true);

                Guid QueryID;
                // Both overloads deliver results through ReturnQueryCard and return the new
                // QueryID. The grid category, when there is one, chooses the overload that takes a
                // category.
                if (categoryForSearch != null)
                    WSSystem.GetSystem().GetDB().AdvanceSearch(ProjectID, vQuery_Keys, categoryForSearch, out QueryID, bm, WSSystem.GetSystem().ReturnQueryCard);
                else
                    WSSystem.GetSystem().GetDB().AdvanceSearch(ProjectID, vQuery_Keys, out QueryID, bm, WSSystem.GetSystem().ReturnQueryCard);
                    
                WSSystem.GetSystem().GetGlobalObj().CardCollection.SetQueryID(QueryID);
                // Notifies listeners that an advanced search on the database has started.
                WSSystem.GetSystem().GetEvent().NotifySearchDB(true, Searchtype.ST_ADVANCE, false);

                // Settings are captured and saved only after a search has started, so cancelled or
                // rejected searches keep the earlier settings.
                UI2Condiction();
                SaveCondiction(m_Search_Condiction);
            }


            // Reached after a search starts and also when there were no conditions. Validation
            // failures return earlier and keep the dialog open.
            Close();
        }

        /// <summary>
        /// An invalid typed end date shows the same message used by the search-button checks.
        /// </summary>
        private void datePicker2_DateValidationError(object sender, DatePickerDateValidationErrorEventArgs e  )
        {
            string szOK = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 115);
            WSSystem.GetSystem().ShowMessageBox(szOK, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// An invalid typed start date shows the same message as the end-date picker.
        /// </summary>
        private void datePicker1_DateValidationError(object sender, DatePickerDateValidationErrorEventArgs e )
        {
            string szOK = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 115);
            WSSystem.GetSystem().ShowMessageBox(szOK, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Stores the settings in the current project under the key "SearchCondiction", which
        /// GetSearchCondiction reads back. It does nothing when there is no system or current
        /// project.
        /// </summary>
        private void SaveCondiction(SearchCondiction aCondiction)
        {
            if( WSSystem.GetSystem() != null )
            {
                if (WSSystem.GetSystem().GetCurrProject() != null )
                {
                    WSSystem.GetSystem().GetCurrProject().SetSettingValue<SearchCondiction>("SearchCondiction", aCondiction);
                }
            }
        }

        /// <summary>
        /// Starts from a fresh instance and passes it by ref as an object, so GetSettingValue can
        /// replace it. Any exception, including a failed cast of what was returned, is logged. In
        /// that case the caller keeps the fresh instance, because the assignment comes after the
        /// cast.
        /// </summary>
        private void GetSearchCondiction(out SearchCondiction aSearchCondiction)
        {
            aSearchCondiction = new SearchCondiction();
            object refaSearchCondiction = aSearchCondiction;
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    try
                    {
                        WSSystem.GetSystem().GetCurrProject().GetSettingValue("SearchCondiction", ref refaSearchCondiction);
                        aSearchCondiction = (SearchCondiction)refaSearchCondiction;

                    }
                    catch (System.Exception exp)
                    {
                        WSSystem.GetSystem().WriteLog("SearchCondiction", WSBUtility.LOG_LEVEL.ERROR, "Can't getting search condiction:" + exp.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Each combo box repeats its SelectedValue in its tooltip, here for the first field box.
        /// </summary>
        private void Field1combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Field1combo.ToolTip = Field1combo.SelectedValue;
        }

        private void Field2combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Field2combo.ToolTip = Field2combo.SelectedValue;            
        }

        private void Field3combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Field3combo.ToolTip = Field3combo.SelectedValue;
        }

        /// <summary>
        /// The category boxes do the same, so the selected value can also be read from the tooltip.
        /// </summary>
        private void CategorycomboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CategorycomboBox.ToolTip = CategorycomboBox.SelectedValue;
        }

        private void CategorycomboBox2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CategorycomboBox2.ToolTip = CategorycomboBox2.SelectedValue;
        }

        private void CategorycomboBox3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CategorycomboBox3.ToolTip = CategorycomboBox3.SelectedValue;
        }
    }
}
