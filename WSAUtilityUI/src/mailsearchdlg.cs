/*
 * Runs an advanced contact search against the local card database from a WPF dialog with up to
 * three keyword boxes, each paired with a field-group combo and joined by an AND or OR radio
 * choice. On Loaded the dialog fills its captions from localized strings, builds the field-group
 * list from the display card, and restores the search condition saved under the current project's
 * settings. The Search button validates the text, runs the caller's start callback, and turns each
 * filled row into an OR-chain of field conditions through GetQueryBySel. It then passes the rows
 * to AdvanceSearch with QueryLocalReturn as the result callback, hands the returned query id to
 * the caller and closes. Results reach the caller's card delegate on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using WCSQLDB;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using WSBUtility;
using WSBSystem;
using MiriVio;
using WSBGlobal;
using System.Web;


namespace WSAUtilityUI
{
    /// <summary>
    /// MailSearchDlg.xaml 的互動邏輯
    /// </summary>
    public partial class MailSearchDlg : Window
    {
        /// <summary>
        /// Holds the three combo indices, the three texts and the AND flag. The constructor leaves
        /// it null, and only the Loaded handler sets it; it stays null if no saved condition is
        /// found.
        /// </summary>
        private SearchCondiction m_Search_Condiction = null;
        /// <summary>
        /// Filled in Loaded by the database call with the categories under the local label of the
        /// current project's database.
        /// </summary>
        private List<Category> m_vWorldCardCategory;
        /// <summary>
        /// Item list for all three field combos. Its order sets the combo positions, so the indices
        /// saved in the search condition only stay meaningful while this order stays the same.
        /// </summary>
        private List<LShareGroup> m_vGroup;
        private string m_szRetMsg = "";
        private string m_szConnectting = "";
        /// <summary>
        /// Static, so it is shared by every instance of the dialog rather than kept per window.
        /// </summary>
        private static bool? m_bGetCatgory = null;
        /// <summary>
        /// Updated only by the include-sub-category check box handlers; the search path does not
        /// read it.
        /// </summary>
        private bool m_bIncludeSubCategory = false;
        private bool m_bIsWebSearch = false;

        /// <summary>
        /// Invoked once per Search click, before the database search starts.
        /// </summary>
        public delegate void StartSearchDelegate();
        private StartSearchDelegate m_StartSearch = null;
        /// <summary>
        /// Receives the id that AdvanceSearch gives the query, so the caller can match the cards
        /// that QueryLocalReturn later delivers under that id.
        /// </summary>
        public delegate void SetQueryIDDelegate(Guid QueryID);
        private SetQueryIDDelegate m_SetQueryID = null;
        /// <summary>
        /// Has the same signature as QueryLocalReturn; the caller's handler is run on the dialog's
        /// dispatcher once for each returned card.
        /// </summary>
        public delegate void SearchLocalContact(Guid QueryID, ref MiriVio.WSCard aCard, SQLCommandState state, bool bUpdate);
        public SearchLocalContact m_SearchGetLocalCard = null;

        /// <summary>
        /// Stores the three callbacks and the web-search flag and checks AND as the default. The
        /// Loaded, KeyUp and Closed handlers are attached only when the system and its global
        /// object exist; without them the combos stay empty and no saved condition is loaded.
        /// </summary>
        public MailSearchDlg(bool IsWebSearch, StartSearchDelegate StartSearch, SetQueryIDDelegate SetQueryID, SearchLocalContact SearchLocalCard):base()
        {
            InitializeComponent();

            m_SearchGetLocalCard = SearchLocalCard;
            m_StartSearch = StartSearch;
            m_SetQueryID = SetQueryID;
            m_bIsWebSearch = IsWebSearch;
            // Only a default; SetCondictionToUI later replaces it with the saved AND/OR choice.
            AndBtn.IsChecked = true;

            if ((WSSystem.GetSystem() != null) && (WSSystem.GetSystem().GetGlobalObj() != null))
            {
                Loaded += new RoutedEventHandler(SearchDlg_Loaded);
                KeyUp += new System.Windows.Input.KeyEventHandler(SearchDlg_KeyUp);
                Closed += new EventHandler(SearchDlg_Closed);
            }
        }

        /// <summary>
        /// Result callback handed to AdvanceSearch, which may call it off the UI thread. The
        /// arguments are boxed into an array, and BeginInvoke queues m_SearchGetLocalCard on the
        /// dialog's dispatcher and returns at once. Because of this, anything the handler assigns
        /// to its ref card goes into the array and never back to this method's caller.
        /// </summary>
        public void QueryLocalReturn(Guid CommandID, ref MiriVio.WSCard aCard, WCSQLDB.SQLCommandState state, bool bUpdate)
        {
            object[] Params = new object[] { CommandID, aCard, state, bUpdate };
            this.Dispatcher.BeginInvoke(m_SearchGetLocalCard, Params);
            
        }

        private void SearchDlg_Closed(object sender, EventArgs e)
        {
        }

        private void SearchDlg_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape closes the dialog the same way as Cancel; the current condition is not saved.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Sets every caption from the WSAUTILITYUI.mlg string table and fills the three field
        /// combos. Then it loads the saved condition and shows it. The combos must be filled before
        /// SetCondictionToUI runs, because the saved SelectedIndex values are positions in the list
        /// built here.
        /// </summary>
        private void SearchDlg_Loaded(object sender, RoutedEventArgs e)
        {

            //Group Name
            string szGroup = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 100);
            FieldsGroupBox.Header = szGroup;
            FieldsGroupBox.FontSize = 13;

            //Text
            string szMsg1 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 101);
            string szMsg2 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 102);

            //Buttons
            string szSearch = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 106);
            SearchBtn.Content = szSearch;
            string szCancle = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 35);
            CancelBtn.Content = szCancle;

            //dlg title
            string szTitle = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 105);
            Title = szTitle;

            //And ,Or
            string szAnd = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 107);
            AndBtn.Content = szAnd;
            string szOr = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 108);
            OrBtn.Content = szOr;

 
            //init condiction
            m_Search_Condiction = new SearchCondiction();

            //get the all category
            if (WSSystem.GetSystem() != null)
            {           
                if (WSSystem.GetSystem().GetDB() != null)
                {
                    Guid DBID = WSSystem.GetSystem().GetCurrProject().DBID;
                    // The category list comes back through the out parameter.
                    bool bRet = WSSystem.GetSystem().GetDB().GetAllCategoryByLabel_ForSearch(DBID, WCLabelID.LABEL_LOCAL, out m_vWorldCardCategory);


                    //Get the FieldCate
                    WDisplayCard aDisplayCard = WSSystem.GetSystem().GetDisplayCard();
                    // The loop below walks group ids from SG_NAME up to this count, so the display
                    // card decides how many group values are offered.
                    int nGroupCount = aDisplayCard.GroupCount;
                    m_vGroup = new List<LShareGroup>();
                    LShareGroup aLocalGroup = null;
                    for (int i = (int)SHARE_GROUP.SG_NAME; i < nGroupCount; i++)
                    {
                        // Groups with no keyword mapping in the list (SG_NORMAL, SG_NONE and
                        // SG_IMAGEFILE) are skipped here. SG_NORMAL is added back after the loop
                        // as the memo entry.
                        if ((SHARE_GROUP)i == SHARE_GROUP.SG_NORMAL ||
                            (SHARE_GROUP)i == SHARE_GROUP.SG_NONE ||
                            (SHARE_GROUP)i == SHARE_GROUP.SG_IMAGEFILE ||
                            (SHARE_GROUP)i == SHARE_GROUP.SG_NONE ||
                            (SHARE_GROUP)i == SHARE_GROUP.SG_NONE)
                            continue;

                        string szGroupName = aDisplayCard.GroupName((SHARE_GROUP)i);
                        if ((SHARE_GROUP)i == SHARE_GROUP.SG_NONE)
                        {
                            if (aLocalGroup == null)
                            {
                                aLocalGroup = new LShareGroup();
                                aLocalGroup.ID = (SHARE_GROUP)i;
                                aLocalGroup.Name = szGroupName;
                            }
                        }
                        else
                        {
                            // Each remaining group becomes one combo entry, named by the display
                            // card's group name and keyed by its SHARE_GROUP id, which
                            // GetQueryBySel switches on.
                            LShareGroup aGroup = new LShareGroup();
                            aGroup.ID = (SHARE_GROUP)i;
                            aGroup.Name = szGroupName;
                            m_vGroup.Add(aGroup);
                        }
                    }

                    // The memo entry reuses the SG_NORMAL id but takes its caption from the Note
                    // field name. It is appended after the loop, so it comes after all share
                    // groups in the combos.
                    LShareGroup aMemoGroup = new LShareGroup();
                    aMemoGroup.ID = SHARE_GROUP.SG_NORMAL;
                    aMemoGroup.Name = aDisplayCard.FieldName(WCFieldID.Note, true);
                    m_vGroup.Add(aMemoGroup);

                    if (aLocalGroup != null)
                    {
                        m_vGroup.Add(aLocalGroup);
                    }
                    
                    // The same LShareGroup objects go into all three combos, so every row offers
                    // identical choices in identical order.
                    foreach (LShareGroup shareGroup in m_vGroup)
                    {
                        Field1combo.Items.Add(shareGroup);
                        Field2combo.Items.Add(shareGroup);
                        Field3combo.Items.Add(shareGroup);
                    }

                    Category aAllCategory = new Category(null, null);
                    aAllCategory.CategoryID = "0";
                    aAllCategory.CategoryName = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 152);
                    LFieldCate CompanyName = new LFieldCate();
                    CompanyName.ID = WCFieldCateID.Company;
                    CompanyName.Name = aDisplayCard.FieldName(WCFieldID.Company1, true);
                    LFieldCate BussinessName = new LFieldCate();
                    BussinessName.ID = WCFieldCateID.Company;
                    BussinessName.Name = aDisplayCard.FieldName(WCFieldID.Company1, true);
                    string szAll = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 152);

                    
                    //get search condiction
                    GetSearchCondiction(out m_Search_Condiction);
                    SetCondictionToUI();
                }
            }
        }

        //load search condiction to UI
        private void SetCondictionToUI()
        {
            // Null when no saved condition could be produced; the controls then keep their
            // defaults, with AND checked and no combo selection.
            if (m_Search_Condiction != null)
            {
                //Combo Selection
                Field1combo.SelectedIndex = m_Search_Condiction.Field1Index;
                Field2combo.SelectedIndex = m_Search_Condiction.Field2Index;
                Field3combo.SelectedIndex = m_Search_Condiction.Field3Index;

                //Text
                Field1text.Text = m_Search_Condiction.szField1;
                Field2text.Text = m_Search_Condiction.szField2;
                Field3text.Text = m_Search_Condiction.szField3;
                
                // A saved false selects OR. Because the two are radio buttons, this also clears
                // the default AND check.
                if (m_Search_Condiction.bFieldAnd == true)
                    AndBtn.IsChecked = true;
                else
                    OrBtn.IsChecked = true;
            }
        }

        //save UI to search condiction
        private void UI2Condiction()
        {
            //Combo Selection
            m_Search_Condiction.Field1Index = Field1combo.SelectedIndex;
            m_Search_Condiction.Field2Index = Field2combo.SelectedIndex;
            m_Search_Condiction.Field3Index = Field3combo.SelectedIndex;

            //Text
            m_Search_Condiction.szField1 = Field1text.Text;
            m_Search_Condiction.szField2 = Field2text.Text;
            m_Search_Condiction.szField3 = Field3text.Text;
            

            // IsChecked is a nullable bool; only an explicit true counts as AND, and false or null
            // stores OR.
            if (AndBtn.IsChecked == true)
            {
                m_Search_Condiction.bFieldAnd = true;
                
            }
            else
            {
                m_Search_Condiction.bFieldAnd = false;
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Turns one keyword row into a single condition by matching the same key against every
        /// field category of the chosen group. Each match is built with SetQueryCondiction and
        /// OR-chained with QueryCondictionBinding, so a card matches the row if any one of those
        /// fields matches. For example, SG_EMAIL with key "abc" gives Office_Email OR Home_Email OR
        /// Other_Email, each tested with "abc". A group id with no case below returns null, and the
        /// caller skips a null row.
        /// </summary>
        private QueryCondiction GetQueryBySel(SHARE_GROUP SGid, string strKey)
        {
            QueryCondiction aFinalCondiction = null;
            switch (SGid)
            {
                //Name
                case SHARE_GROUP.SG_NAME:
                    QueryCondiction aFamilyNameCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Last_Name, strKey);
                    QueryCondiction aGivenNameCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.First_Name, strKey);
                    QueryCondiction aFullNameCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Name, strKey);
                    QueryCondiction aMLNameCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Name_Asia, strKey);
                    QueryCondiction aMLLastNameCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Last_Name, strKey);
                    QueryCondiction aNickNameCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Nick_Name, strKey);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFamilyNameCondiction, aGivenNameCondiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aFullNameCondiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aMLNameCondiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aMLLastNameCondiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aNickNameCondiction, Binding_Method.Binding_OR);

                    // The middle-name field is searched only when the product shows middle names.
                    if (WSSystem.GetSystem().GetProduct().IsDisplayMiddleName)
                    {
                        QueryCondiction aMiddleNameCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Middle_Name, strKey);
                        aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aMiddleNameCondiction, Binding_Method.Binding_OR);
                    }

                    // Phonetic name fields are searched only when the product shows Japanese or
                    // Korean phonetic readings; the same test gates the phonetic company field
                    // below.
                    if (WSSystem.GetSystem().GetProduct().IsDisplayJapanPhonetic ||
                        WSSystem.GetSystem().GetProduct().IsDisplayKoreanPhonetic)
                    {
                        QueryCondiction aFullPhoneticCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Pronu_Name, strKey);
                        QueryCondiction aFamilyPhoneticCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Pronu_Last_Name, strKey);
                        QueryCondiction aGivenPhoneticCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Pronu_First_Name, strKey);
                        aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aFullPhoneticCondiction, Binding_Method.Binding_OR);
                        aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aFamilyPhoneticCondiction, Binding_Method.Binding_OR);
                        aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aGivenPhoneticCondiction, Binding_Method.Binding_OR);
                    }
                    break;
                case SHARE_GROUP.SG_COMPANY:
                    QueryCondiction aCompanyNameCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Company, strKey);
                    QueryCondiction aCompanyCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Department, strKey);
                    QueryCondiction aCompanySubCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Position, strKey);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aCompanyNameCondiction, aCompanyCondiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aCompanySubCondiction, Binding_Method.Binding_OR);

                    if (WSSystem.GetSystem().GetProduct().IsDisplayJapanPhonetic ||
                        WSSystem.GetSystem().GetProduct().IsDisplayKoreanPhonetic)
                    {
                        QueryCondiction aCompanyPhoneticNameCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Pronu_Company, strKey);
                        aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aCompanyPhoneticNameCondiction, Binding_Method.Binding_OR);
                    }
                    break;
                case SHARE_GROUP.SG_EMAIL:
                    QueryCondiction aEmail1Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_Email, strKey);
                    QueryCondiction aEmail2Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Home_Email, strKey);
                    QueryCondiction aEmail3Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Other_Email, strKey);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aEmail1Condiction, aEmail2Condiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aEmail3Condiction, Binding_Method.Binding_OR);
                    break;
                case SHARE_GROUP.SG_PHONE:
                    QueryCondiction aPhone1Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_TEL, strKey);
                    QueryCondiction aPhone2Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Home_TEL, strKey);
                    QueryCondiction aPhone3Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Mobile, strKey);
                    QueryCondiction aPhone4Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_FAX, strKey);
                    QueryCondiction aPhone5Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Home_FAX, strKey);
                    QueryCondiction aPhone6Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Pager, strKey);
                    QueryCondiction aPhone7Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Other_TEL, strKey);
                    QueryCondiction aPhone8Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Company_Main_TEL, strKey);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aPhone1Condiction, aPhone2Condiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aPhone3Condiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aPhone4Condiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aPhone5Condiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aPhone6Condiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aPhone7Condiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aPhone8Condiction, Binding_Method.Binding_OR);
                    break;

                case SHARE_GROUP.SG_ADDRESS:
                    // Address-related field categories, the office zip code and the other address
                    // are all OR-chained to the same key.
                    QueryCondiction aAddr1Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_Address, strKey);
                    QueryCondiction aAddr2Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Home_Address, strKey);
                    QueryCondiction aState1Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_Address, strKey);
                    QueryCondiction aState2Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Home_Address, strKey);
                    QueryCondiction aCountryCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_Address, strKey);
                    QueryCondiction aZipCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_ZipCode, strKey);
                    QueryCondiction aNameCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_Address, strKey);
                    QueryCondiction aCityCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_Address, strKey);
                    QueryCondiction aRegionCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Office_Address, strKey);
                    QueryCondiction aMLAddrCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Other_Address, strKey);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aAddr1Condiction, aAddr2Condiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aState1Condiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aState2Condiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aCountryCondiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aZipCondiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aNameCondiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aCityCondiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aRegionCondiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aMLAddrCondiction, Binding_Method.Binding_OR);
                    break;

                //user define
                case SHARE_GROUP.SG_USERDEFINE:
                    QueryCondiction aUerFeild1Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.User_Define1, strKey);
                    QueryCondiction aUerFeild2Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.User_Define2, strKey);
                    QueryCondiction aUerFeild3Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.User_Define3, strKey);
                    QueryCondiction aUerFeild4Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.User_Define4, strKey);
                    QueryCondiction aUerFeild5Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.User_Define5, strKey);
                    QueryCondiction aUerFeild6Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.User_Define6, strKey);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aUerFeild1Condiction, aUerFeild2Condiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aUerFeild3Condiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aUerFeild4Condiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aUerFeild5Condiction, Binding_Method.Binding_OR);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aFinalCondiction, aUerFeild6Condiction, Binding_Method.Binding_OR);
                    break;
                    
                //Local
                case SHARE_GROUP.SG_NONE:
                    // The SG_NONE entry searches the other and main company phone fields.
                    QueryCondiction aLocal1Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Other_TEL, strKey);
                    QueryCondiction aLocal2Condiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Company_Main_TEL, strKey);
                    aFinalCondiction = WSSystem.GetSystem().GetDB().QueryCondictionBinding(aLocal1Condiction, aLocal2Condiction, Binding_Method.Binding_OR);
                    break;

                //Memo
                case SHARE_GROUP.SG_NORMAL:
                    // The memo entry maps to the single Note field, so no binding is needed.
                    aFinalCondiction = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Note, strKey);
                    break;

            }

            return aFinalCondiction;
        }

        /// <summary>
        /// Returns the ids of the direct children of szSelectID, each followed by what
        /// GetLocalSubCategoryID returns for that child. The two methods call each other down the
        /// ParentID links of the global local-category list. The recursion only ends if those links
        /// form a tree with no cycle.
        /// </summary>
        private List<string> GetSubCategoryID(string szSelectID)
        {
            List<string> vCategory = new List<string>();
            foreach (Category category in WSSystem.GetSystem().GetGlobalObj().CardCollection.vLocalCategory)
            {
                if (category.ParentID == szSelectID)
                {
                    vCategory.Add(category.CategoryID);
                    List<string> vSubCategory = GetLocalSubCategoryID(category.CategoryID);
                    foreach (string id in vSubCategory)
                    {
                        vCategory.Add(id);
                    }
                }
            }

            return vCategory;
        }

        /// <summary>
        /// Like GetSubCategoryID, but it puts szSelectID itself first. It then adds each direct
        /// child's id followed by GetSubCategoryID's list for that child.
        /// </summary>
        private List<string> GetLocalSubCategoryID(string szSelectID)
        {
            List<string> vCategory = new List<string>();
            vCategory.Add(szSelectID);
            foreach (Category category in WSSystem.GetSystem().GetGlobalObj().CardCollection.vLocalCategory)
            {
                if (category.ParentID == szSelectID)
                {
                    vCategory.Add(category.CategoryID);
                    List<string> vSubCategory = GetSubCategoryID(category.CategoryID);
                    foreach (string id in vSubCategory)
                    {
                        vCategory.Add(id);
                    }
                }
            }

            return vCategory;
        }

        /// <summary>
        /// Builds and sends the search. It returns false without searching when there is no
        /// database or when any filled box holds only whitespace; in that case the invalid-search
        /// message 184 is shown and the dialog stays open. Every row whose box has text must have a
        /// combo selection, because SelectedItem is cast to LShareGroup and its ID is read without
        /// a null check.
        /// </summary>
        private bool SearchLocalDB()
        {
            if (WSSystem.GetSystem().GetDB() == null)
                return false;

            // Summary text handed to the card collection. Each accepted row adds "group name:text"
            // plus two spaces, in row order. For example, rows 1 and 3 filled give "<group 1>:abc
            // <group 3>:123  ".
            string szSearch = "";
            List<QueryCondiction> vCondiction = new List<QueryCondiction>();
            QueryCondiction aCondiction = null;
            
            //Field1
            if (Field1text.Text.Length > 0)
            {
                // Rows are checked in order, and the first blank-only row aborts the whole search,
                // even when earlier rows were valid.
                if (IsVaildString(Field1text.Text) == true)
                {
                    // The raw text, with its surrounding spaces, is the search key; trimming
                    // happens only inside the validity check.
                    aCondiction = GetQueryBySel(((LShareGroup)Field1combo.SelectedItem).ID, Field1text.Text);
                    if (aCondiction != null)
                        vCondiction.Add(aCondiction);
                    szSearch = ((LShareGroup)Field1combo.SelectedItem).Name + ":" + Field1text.Text + "  ";
                }
                else
                {
                    string szInvalidSearch = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 184);
                    WSSystem.GetSystem().ShowMessageBox(szInvalidSearch, MessageBoxButton.OK, null, MessageBoxImage.Exclamation);
                    return false;
                }
            }

            //Field2
            if (Field2text.Text.Length > 0)
            {
                if (IsVaildString(Field2text.Text) == true)
                {
                    aCondiction = GetQueryBySel(((LShareGroup)Field2combo.SelectedItem).ID, Field2text.Text);
                    if (aCondiction != null)
                        vCondiction.Add(aCondiction);
                    szSearch = szSearch + ((LShareGroup)Field2combo.SelectedItem).Name + ":" + Field2text.Text + "  ";
                }
                else
                {
                    string szInvalidSearch = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 184);
                    WSSystem.GetSystem().ShowMessageBox(szInvalidSearch, MessageBoxButton.OK, null, MessageBoxImage.Exclamation);
                    return false;
                }
            }

            //Field3
            if (Field3text.Text.Length > 0)
            {
                if (IsVaildString(Field3text.Text) == true)
                {
                    aCondiction = GetQueryBySel(((LShareGroup)Field3combo.SelectedItem).ID, Field3text.Text);
                    if (aCondiction != null)
                        vCondiction.Add(aCondiction);
                    szSearch = szSearch + ((LShareGroup)Field3combo.SelectedItem).Name + ":" + Field3text.Text + "  ";
                }
                else
                {
                    string szInvalidSearch = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 184);
                    WSSystem.GetSystem().ShowMessageBox(szInvalidSearch, MessageBoxButton.OK, null, MessageBoxImage.Exclamation);
                    return false;
                }
            }

            //Search Local DB
            if (vCondiction != null && vCondiction.Count > 0)
            {
                WSSystem.GetSystem().GetGlobalObj().CardCollection.SetQueryCondiction(szSearch);
                // Within one row the fields are OR-ed by GetQueryBySel; this choice only joins the
                // rows to each other.
                Binding_Method aFieldBindingMethod = (AndBtn.IsChecked == true) ? Binding_Method.Binding_AND : Binding_Method.Binding_OR;
                Guid DBID = WSSystem.GetSystem().GetCurrProject().DBID;
                Guid QueryID;

                // Asynchronous. Matching cards come back through QueryLocalReturn, and the id is
                // produced here, before results start to arrive.
                WSSystem.GetSystem().GetDB().AdvanceSearch(DBID, vCondiction, out QueryID, aFieldBindingMethod, QueryLocalReturn);
                 // The query id is forwarded only when the caller supplied a SetQueryID callback.
                 if (m_SetQueryID != null)
                    m_SetQueryID(QueryID);
            }
            

            return true;
        }

        private delegate void SendErrorToResultBarDelegate();

        /// <summary>
        /// Raises the search notification event for an advanced search with fixed flag values.
        /// </summary>
        private void SendErrorToResultBar()
        {
            WSSystem.GetSystem().GetEvent().NotifySearchDB(true, Searchtype.ST_ADVANCE, false);
        }

        /// <summary>
        /// True when the text has at least one non-whitespace character. For example, "  " trims to
        /// "" and gives false, while " a " gives true. The caller must not pass null, since Trim is
        /// called before the empty check.
        /// </summary>
        private bool IsVaildString(string szKey)
        {
            string strKey = szKey;
            strKey = strKey.Trim();
            if (string.IsNullOrEmpty(strKey))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Rejects the click with message 114 when all three boxes are empty. Whitespace-only text
        /// passes this check and is caught later in SearchLocalDB, after m_StartSearch has already
        /// run. The dialog closes only when SearchLocalDB returns true.
        /// </summary>
        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {

            if (string.IsNullOrEmpty(Field1text.Text) &&
                string.IsNullOrEmpty(Field2text.Text) &&
                string.IsNullOrEmpty(Field3text.Text))
            {
                string szMsg = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 114);
                WSSystem.GetSystem().ShowMessageBox(szMsg, MessageBoxButton.OK, null, MessageBoxImage.Exclamation);

                return;
            }
            
            if (m_StartSearch != null)
                m_StartSearch();

            //Search
            if (SearchLocalDB())
                this.Close();
        }

        private void datePicker2_DateValidationError(object sender, System.Windows.Controls.DatePickerDateValidationErrorEventArgs e)
        {
            // Both date pickers show the same message, 115, when their typed date fails
            // validation.
            string szMsg = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 115);
            WSSystem.GetSystem().ShowMessageBox(szMsg, MessageBoxButton.OK, null,MessageBoxImage.Asterisk);
        }

        private void datePicker1_DateValidationError(object sender, System.Windows.Controls.DatePickerDateValidationErrorEventArgs e)
        {
            string szMsg = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 115);
            WSSystem.GetSystem().ShowMessageBox(szMsg, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Stores the condition in the current project's settings under "SearchCondiction", the
        /// same key that GetSearchCondiction reads. Nothing is stored when there is no system or no
        /// current project.
        /// </summary>
        private void SaveCondiction(SearchCondiction aCondiction)
        {
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    WSSystem.GetSystem().GetCurrProject().SetSettingValue<SearchCondiction>("SearchCondiction", aCondiction);
                }
            }
        }

        /// <summary>
        /// The out value always starts as a new default and is replaced only when the project
        /// settings return a value that casts to SearchCondiction. When the read or the cast
        /// throws, a warning is logged and the default is kept. With no system or no project, the
        /// default is returned without any lookup.
        /// </summary>
        private void GetSearchCondiction(out SearchCondiction aSearchCondiction)
        {
            aSearchCondiction = new SearchCondiction();
            object outObj = aSearchCondiction;
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    try
                    {
                        // The default object is passed by ref, so when the setting is not
                        // overwritten the default comes back unchanged.
                        WSSystem.GetSystem().GetCurrProject().GetSettingValue("SearchCondiction", ref outObj);
                        aSearchCondiction = (SearchCondiction)outObj;
                    }
                    catch (Exception e)
                    {
                        WSSystem.GetSystem().WriteLog("SearchCondiction", LOG_LEVEL.WARNING, "Can't getting search condiction:" + e.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Check box handler that sets the include-sub-category flag; the Unchecked handler clears
        /// it.
        /// </summary>
        private void IncludeSubCheck_Checked(object sender, RoutedEventArgs e)
        {
            m_bIncludeSubCategory = true;
        }

        private void IncludeSubCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            m_bIncludeSubCategory = false;
        }
    }
}
