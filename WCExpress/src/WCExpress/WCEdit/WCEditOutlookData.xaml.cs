/*
 * Shows an editable list of contact fields, one row per field, with each row's label taken from
 * localized strings and its text taken from the shared global data object's Outlook values. When
 * the control loads, it first writes the localized labels into the shared binding object, then
 * builds the rows, then sets up the global tip objects and subscribes to the text-focus event that
 * places the tip under the focused text box. Every row is recorded in a static dictionary from row
 * control to field ID, which the static lookup and the swap method use to find rows by ID.
 * Rebuilding clears both the panel and that dictionary, so only the most recently built rows can
 * be found. The reduce button and mouse-down handlers call out through delegates that other code
 * must register first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using MiriVio;

namespace WCExpress.WCEdit
{
    /// <summary>
    /// Interaction logic for WCEditOutlookData.xaml
    /// </summary>
    public partial class WCEditOutlookData : UserControl
    {
        /// <summary>
        /// 關聯輔助元件
        /// </summary>
        public void AddSetFieldPositionDelegate(SetFieldPositionDelegate delegation) { setFieldPosition += delegation; }
        /// <summary>
        /// Like the method above, this adds with +=, so both delegate fields are multicast:
        /// registering the same handler twice makes it run twice per event, and until something is
        /// registered the field stays null.
        /// </summary>
        public void AddSetCleanRectDelegate(SetCleanRectDelegate delegation) { cleanRect += delegation; }

        #region MemberFields & Variables
        /// <summary>
        /// Both objects come from application-wide resources when the control is constructed, so
        /// label and content values written or read here are shared with every other user of those
        /// resources; FindResource throws if the key is absent.
        /// </summary>
        private BindingObject g_BindingObj = (BindingObject)Application.Current.FindResource("BindingObject");
        private GlobalObj.Global g_GlobalObj = (GlobalObj.Global)Application.Current.FindResource("Global");
        /// <summary>
        /// 語言轉換物件
        /// </summary>
        private MLG_WCEXPRESS langConvertion;
        /// <summary>
        /// Invoked by ReduceBtn_Click with this control's FieldControl value, after cleanRect; a
        /// handler must be registered before the button is used.
        /// </summary>
        private SetFieldPositionDelegate setFieldPosition = null;
        /// <summary>
        /// Invoked on the reduce button and on any mouse-down over the control; a handler must be
        /// registered before either happens.
        /// </summary>
        private SetCleanRectDelegate cleanRect = null;
        /// <summary>
        /// Holds whichever instance was passed to SetWCEditOutlookData; nothing in this class sets
        /// it, so it stays null until a caller registers one.
        /// </summary>
        private static WCEditOutlookData m_OutlookData = null;
        /// <summary>
        /// Static, so shared by all instances: maps each row control to its field ID. Initial
        /// clears and refills it, and lookups by ID return the first entry whose value matches.
        /// </summary>
        private static Dictionary<object, WCFieldID> userControl = new Dictionary<object, WCFieldID>();
        #endregion

        #region Constructor
        /// <summary>
        /// Rows are not built here; they are created when the Loaded event runs, after the
        /// localized labels have been written.
        /// </summary>
        public WCEditOutlookData()
        {
            InitializeComponent();
        }
        #endregion

        public static WCEditOutlookData GetWCEditOutlookData()
        {
            return m_OutlookData;
        }

        public static void SetWCEditOutlookData(WCEditOutlookData control)
        {
            m_OutlookData = control;
        }

        #region Methods
        /// <summary>
        /// Order matters: InitialUI writes the label strings that Initial reads, and
        /// InitialGrobalMember must create the global object before the subscription step checks
        /// for it. WPF can raise Loaded again when the control is re-attached to the visual tree,
        /// which repeats every step, including creating a fresh global object.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitialUI();
            // Clearing the panel before Initial keeps rows from an earlier load from staying on
            // screen next to the new ones.
            this.stackPanel.Children.Clear();
            Initial();

            // 初始化與回傳相關全域成員
            if (WMSystem.WSystem.GetSystem() != null)
            {
                InitialGrobalMember();
            }

            // The subscription happens only when a global object exists; without it the tip is
            // never repositioned for focused text boxes.
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassUintTextFocusEvent += new xEvent.EvenPassEditPanel(this.WEditPanel_OnMsgPassUintTextFocusEvent);
            }
        }

        /// <summary>
        /// Builds twenty-five rows in a fixed top-to-bottom order, followed by a spacer. Each row
        /// is built the same way: created with its field ID, given its label from the binding
        /// object and its text from the global object, wired to SetFirstItem, then added to the
        /// panel and to the lookup dictionary. SetOLData calls this again to show the current
        /// global values.
        /// </summary>
        private void Initial()
        {
            // Clearing first matters because lookups return the first matching entry in insertion
            // order, so stale rows from an earlier build would otherwise be found instead of the
            // new ones.
            userControl.Clear();
            WEditUintControl_TextBlock TextBlock_Name1 = new WEditUintControl_TextBlock(true, WCFieldID.Name1);
            TextBlock_Name1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_FULL_NAME);
            TextBlock_Name1.SetTextBoxContent(g_GlobalObj.OutlookFullName);
            // Registers SetFirstItem as the row's callback, so the row can trigger a swap between
            // two rows identified by field ID.
            TextBlock_Name1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Name1);
            userControl.Add(TextBlock_Name1, WCFieldID.Name1);

            WEditUintControl_TextBlock TextBlock_First_Name1 = new WEditUintControl_TextBlock(true, WCFieldID.First_Name1);
            TextBlock_First_Name1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_FIRST_NAME);
            TextBlock_First_Name1.SetTextBoxContent(g_GlobalObj.OutlookFirstName);
            TextBlock_First_Name1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_First_Name1);
            userControl.Add(TextBlock_First_Name1, WCFieldID.First_Name1);

            WEditUintControl_TextBlock TextBlock_Last_Name1 = new WEditUintControl_TextBlock(true, WCFieldID.Last_Name1);
            TextBlock_Last_Name1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_LAST_NAME);
            TextBlock_Last_Name1.SetTextBoxContent(g_GlobalObj.OutlookLastName);
            TextBlock_Last_Name1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Last_Name1);
            userControl.Add(TextBlock_Last_Name1, WCFieldID.Last_Name1);

            WEditUintControl_TextBlock TextBlock_Position1 = new WEditUintControl_TextBlock(true, WCFieldID.Position1);
            TextBlock_Position1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_POSITION);
            TextBlock_Position1.SetTextBoxContent(g_GlobalObj.OutlookPosition);
            TextBlock_Position1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Position1);
            userControl.Add(TextBlock_Position1, WCFieldID.Position1);

            WEditUintControl_TextBlock TextBlock_Company1 = new WEditUintControl_TextBlock(true, WCFieldID.Company1);
            TextBlock_Company1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_COMPANY);
            TextBlock_Company1.SetTextBoxContent(g_GlobalObj.OutlookCompany);
            TextBlock_Company1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Company1);
            userControl.Add(TextBlock_Company1, WCFieldID.Company1);

            WEditUintControl_TextBlock TextBlock_Department1 = new WEditUintControl_TextBlock(true, WCFieldID.Department1);
            TextBlock_Department1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_DEPARTMENT);
            TextBlock_Department1.SetTextBoxContent(g_GlobalObj.OutlookDepartment);
            TextBlock_Department1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Department1);
            userControl.Add(TextBlock_Department1, WCFieldID.Department1);

            WEditUintControl_TextBlock TextBlock_Office_TEL1 = new WEditUintControl_TextBlock(true, WCFieldID.Office_TEL1);
            TextBlock_Office_TEL1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_TELEPHONE_OFFICE1);
            TextBlock_Office_TEL1.SetTextBoxContent(g_GlobalObj.OutlookOffice_TEL1);
            TextBlock_Office_TEL1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Office_TEL1);
            userControl.Add(TextBlock_Office_TEL1, WCFieldID.Office_TEL1);

            WEditUintControl_TextBlock TextBlock_Office_TEL2 = new WEditUintControl_TextBlock(true, WCFieldID.Office_TEL2);
            TextBlock_Office_TEL2.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_TELEPHONE_OFFICE2);
            TextBlock_Office_TEL2.SetTextBoxContent(g_GlobalObj.OutlookOffice_TEL2);
            TextBlock_Office_TEL2.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Office_TEL2);
            userControl.Add(TextBlock_Office_TEL2, WCFieldID.Office_TEL2);

            WEditUintControl_TextBlock TextBlock_Home_TEL1 = new WEditUintControl_TextBlock(true, WCFieldID.Home_TEL1);
            TextBlock_Home_TEL1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_TELEPHONE_HOME1);
            TextBlock_Home_TEL1.SetTextBoxContent(g_GlobalObj.OutlookHome_TEL1);
            TextBlock_Home_TEL1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Home_TEL1);
            userControl.Add(TextBlock_Home_TEL1, WCFieldID.Home_TEL1);

            WEditUintControl_TextBlock TextBlock_Home_TEL2 = new WEditUintControl_TextBlock(true, WCFieldID.Home_TEL2);
            TextBlock_Home_TEL2.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_TELEPHONE_HOME2);
            TextBlock_Home_TEL2.SetTextBoxContent(g_GlobalObj.OutlookHome_TEL2);
            TextBlock_Home_TEL2.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Home_TEL2);
            userControl.Add(TextBlock_Home_TEL2, WCFieldID.Home_TEL2);

            WEditUintControl_TextBlock TextBlock_Other_TEL1 = new WEditUintControl_TextBlock(true, WCFieldID.Other_TEL1);
            TextBlock_Other_TEL1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_TELEPHONE_OTHER);
            TextBlock_Other_TEL1.SetTextBoxContent(g_GlobalObj.OutlookOther_TEL);
            TextBlock_Other_TEL1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Other_TEL1);
            userControl.Add(TextBlock_Other_TEL1, WCFieldID.Other_TEL1);

            WEditUintControl_TextBlock TextBlock_Company_Main_TEL1 = new WEditUintControl_TextBlock(true, WCFieldID.Company_Main_TEL1);
            TextBlock_Company_Main_TEL1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_TELEPHONE_COMPANY_MAIN);
            TextBlock_Company_Main_TEL1.SetTextBoxContent(g_GlobalObj.OutlookCompany_Main_TEL);
            TextBlock_Company_Main_TEL1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Company_Main_TEL1);
            userControl.Add(TextBlock_Company_Main_TEL1, WCFieldID.Company_Main_TEL1);

            WEditUintControl_TextBlock TextBlock_Primary_TEL1 = new WEditUintControl_TextBlock(true, WCFieldID.Primary_TEL1);
            TextBlock_Primary_TEL1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_TELEPHONE_PRIMARY);
            TextBlock_Primary_TEL1.SetTextBoxContent(g_GlobalObj.OutlookPrimary_TEL);
            TextBlock_Primary_TEL1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Primary_TEL1);
            userControl.Add(TextBlock_Primary_TEL1, WCFieldID.Primary_TEL1);

            WEditUintControl_TextBlock TextBlock_Office_FAX1 = new WEditUintControl_TextBlock(true, WCFieldID.Office_FAX1);
            TextBlock_Office_FAX1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_FAX_OFFICE);
            TextBlock_Office_FAX1.SetTextBoxContent(g_GlobalObj.OutlookOffice_FAX);
            TextBlock_Office_FAX1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Office_FAX1);
            userControl.Add(TextBlock_Office_FAX1, WCFieldID.Office_FAX1);

            WEditUintControl_TextBlock TextBlock_Home_FAX1 = new WEditUintControl_TextBlock(true, WCFieldID.Home_FAX1);
            TextBlock_Home_FAX1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_FAX_HOME);
            TextBlock_Home_FAX1.SetTextBoxContent(g_GlobalObj.OutlookHome_FAX);
            TextBlock_Home_FAX1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Home_FAX1);
            userControl.Add(TextBlock_Home_FAX1, WCFieldID.Home_FAX1);

            WEditUintControl_TextBlock TextBlock_Other_FAX1 = new WEditUintControl_TextBlock(true, WCFieldID.Other_FAX1);
            TextBlock_Other_FAX1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_FAX_OTHER);
            TextBlock_Other_FAX1.SetTextBoxContent(g_GlobalObj.OutlookOther_FAX);
            TextBlock_Other_FAX1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Other_FAX1);
            userControl.Add(TextBlock_Other_FAX1, WCFieldID.Other_FAX1);

            WEditUintControl_TextBlock TextBlock_Mobile1 = new WEditUintControl_TextBlock(true, WCFieldID.Mobile1);
            TextBlock_Mobile1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_MOBILE);
            TextBlock_Mobile1.SetTextBoxContent(g_GlobalObj.OutlookMobile);
            TextBlock_Mobile1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Mobile1);
            userControl.Add(TextBlock_Mobile1, WCFieldID.Mobile1);

            WEditUintControl_TextBlock TextBlock_Pager1 = new WEditUintControl_TextBlock(true, WCFieldID.Pager1);
            TextBlock_Pager1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_PAGER);
            TextBlock_Pager1.SetTextBoxContent(g_GlobalObj.OutlookPager);
            TextBlock_Pager1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Pager1);
            userControl.Add(TextBlock_Pager1, WCFieldID.Pager1);

            WEditUintControl_TextBlock TextBlock_Office_Address1 = new WEditUintControl_TextBlock(true, WCFieldID.Office_Address1);
            // Only the three address rows get this call, and it comes before their label and text
            // are set.
            TextBlock_Office_Address1.SetAddressTextReadOnly();
            TextBlock_Office_Address1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_ADDRESS_OFFICE);
            TextBlock_Office_Address1.SetTextBoxContent(g_GlobalObj.OutlookOffice_Address);
            TextBlock_Office_Address1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Office_Address1);
            userControl.Add(TextBlock_Office_Address1, WCFieldID.Office_Address1);

            WEditUintControl_TextBlock TextBlock_Home_Address1 = new WEditUintControl_TextBlock(true, WCFieldID.Home_Address1);
            TextBlock_Home_Address1.SetAddressTextReadOnly();
            TextBlock_Home_Address1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_ADDRESS_HOME);
            TextBlock_Home_Address1.SetTextBoxContent(g_GlobalObj.OutlookHome_Address);
            TextBlock_Home_Address1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Home_Address1);
            userControl.Add(TextBlock_Home_Address1, WCFieldID.Home_Address1);

            WEditUintControl_TextBlock TextBlock_Other_Address1 = new WEditUintControl_TextBlock(true, WCFieldID.Other_Address1);
            TextBlock_Other_Address1.SetAddressTextReadOnly();
            TextBlock_Other_Address1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_ADDRESS_OTHER);
            TextBlock_Other_Address1.SetTextBoxContent(g_GlobalObj.OutlookOther_Address);
            TextBlock_Other_Address1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Other_Address1);
            userControl.Add(TextBlock_Other_Address1, WCFieldID.Other_Address1);

            WEditUintControl_TextBlock TextBlock_Office_Email1 = new WEditUintControl_TextBlock(true, WCFieldID.Office_Email1);
            TextBlock_Office_Email1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_EMAIL1);
            TextBlock_Office_Email1.SetTextBoxContent(g_GlobalObj.OutlookOffice_Email1);
            TextBlock_Office_Email1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Office_Email1);
            userControl.Add(TextBlock_Office_Email1, WCFieldID.Office_Email1);

            WEditUintControl_TextBlock TextBlock_Office_Email2 = new WEditUintControl_TextBlock(true, WCFieldID.Office_Email2);
            TextBlock_Office_Email2.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_EMAIL2);
            TextBlock_Office_Email2.SetTextBoxContent(g_GlobalObj.OutlookOffice_Email2);
            TextBlock_Office_Email2.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Office_Email2);
            userControl.Add(TextBlock_Office_Email2, WCFieldID.Office_Email2);

            WEditUintControl_TextBlock TextBlock_Office_Email3 = new WEditUintControl_TextBlock(true, WCFieldID.Office_Email3);
            TextBlock_Office_Email3.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_EMAIL3);
            TextBlock_Office_Email3.SetTextBoxContent(g_GlobalObj.OutlookOffice_Email3);
            TextBlock_Office_Email3.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Office_Email3);
            userControl.Add(TextBlock_Office_Email3, WCFieldID.Office_Email3);

            WEditUintControl_TextBlock TextBlock_Office_Web1 = new WEditUintControl_TextBlock(true, WCFieldID.Office_Web1);
            TextBlock_Office_Web1.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_WEB);
            TextBlock_Office_Web1.SetTextBoxContent(g_GlobalObj.OutlookOffice_Web);
            TextBlock_Office_Web1.AddSetFirstItemDelegate(SetFirstItem);
            this.stackPanel.Children.Add(TextBlock_Office_Web1);
            userControl.Add(TextBlock_Office_Web1, WCFieldID.Office_Web1);

            // For Scroll Remained Space, Just Intended
            Border border = new Border();
            border.Background = Brushes.Azure;
            border.Height = 50;
            // The spacer goes into the panel but not into the dictionary, so lookups by field ID
            // never return it.
            this.stackPanel.Children.Add(border);
        }

        /// <summary>
        /// Must run before Initial, which reads these labels. It needs WSystem.GetSystem() to
        /// return an object, because UILang is read from it without a check.
        /// </summary>
        private void InitialUI()
        {
            // Language Code
            langConvertion = new MLG_WCEXPRESS(WMSystem.WSystem.GetSystem().UILang);

            // Binding Language
            // User Define
            g_BindingObj.EDITDLG_TITLE_OUTLOOK = langConvertion.GetStringByID("IDS_UI_EDITDLG_TITLE_OUTLOOK");
            g_BindingObj.EDITDLG_ITEM_FULL_NAME = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_FULL_NAME");
            g_BindingObj.EDITDLG_ITEM_FIRST_NAME = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_FIRST_NAME");
            g_BindingObj.EDITDLG_ITEM_LAST_NAME = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_LAST_NAME");
            g_BindingObj.EDITDLG_ITEM_POSITION = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_POSITION");
            g_BindingObj.EDITDLG_ITEM_COMPANY = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_COMPANY");
            g_BindingObj.EDITDLG_ITEM_DEPARTMENT = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_DEPARTMENT");
            // Compound labels join two looked-up strings and sometimes a literal digit: if the
            // office-type string were A and the telephone string B, this label would be AB1 and
            // the next one AB2.
            g_BindingObj.EDITDLG_ITEM_TELEPHONE_OFFICE1 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OFFICE") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE") + "1";
            g_BindingObj.EDITDLG_ITEM_TELEPHONE_OFFICE2 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OFFICE") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE") + "2";
            g_BindingObj.EDITDLG_ITEM_TELEPHONE_HOME1 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_HOME") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE") + "1";
            g_BindingObj.EDITDLG_ITEM_TELEPHONE_HOME2 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_HOME") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE") + "2";
            g_BindingObj.EDITDLG_ITEM_TELEPHONE_OTHER = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OTHER") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE");
            g_BindingObj.EDITDLG_ITEM_TELEPHONE_COMPANY_MAIN = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_COMPANY_MAIN") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE");
            g_BindingObj.EDITDLG_ITEM_TELEPHONE_PRIMARY = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_PRIMARY") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE");
            g_BindingObj.EDITDLG_ITEM_FAX_OFFICE = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OFFICE") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_FAX");
            g_BindingObj.EDITDLG_ITEM_FAX_HOME = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_HOME") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_FAX");
            g_BindingObj.EDITDLG_ITEM_FAX_OTHER = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OTHER") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_FAX");
            g_BindingObj.EDITDLG_ITEM_MOBILE = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_MOBILE");
            g_BindingObj.EDITDLG_ITEM_PAGER = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_PAGER");
            g_BindingObj.EDITDLG_ITEM_ADDRESS_OFFICE = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OFFICE") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_ADDRESS");
            g_BindingObj.EDITDLG_ITEM_ADDRESS_HOME = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_HOME") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_ADDRESS");
            g_BindingObj.EDITDLG_ITEM_ADDRESS_OTHER = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OTHER") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_ADDRESS");
            // The three e-mail labels share one looked-up string and differ only in the appended
            // digit 1, 2 or 3.
            g_BindingObj.EDITDLG_ITEM_EMAIL1 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_EMAIL") + "1";
            g_BindingObj.EDITDLG_ITEM_EMAIL2 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_EMAIL") + "2";
            g_BindingObj.EDITDLG_ITEM_EMAIL3 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_EMAIL") + "3";
            g_BindingObj.EDITDLG_ITEM_WEB = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_WEB");
        }

        /// <summary>
        /// Scans the dictionary and returns the first row whose field ID matches. If none matches,
        /// FirstOrDefault yields the default key/value pair, whose Key is null, so the method
        /// returns null rather than throwing.
        /// </summary>
        public static object GetOLUserControlbyID(WCFieldID fieldID)
        {
            if (userControl != null)
            {
                // Because the scan is linear, insertion order decides which entry wins when two
                // rows share an ID; Initial gives every row its own ID.
                return userControl.FirstOrDefault(x => x.Value == fieldID).Key;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Swaps four things between the two rows through temporaries: the text box content,
        /// cardSide, rect and charSet. Both IDs must belong to rows from the latest Initial; an
        /// unknown ID yields null and the first member access throws. Passing the same ID twice
        /// leaves everything unchanged, since each swap writes a value back onto the same row.
        /// </summary>
        public void SetFirstItem(WCFieldID destID, WCFieldID srcID)
        {
            WEditUintControl_TextBlock srcFocus = (WEditUintControl_TextBlock)GetOLUserControlbyID(srcID);
            WEditUintControl_TextBlock destFocus = (WEditUintControl_TextBlock)GetOLUserControlbyID(destID);

            string tempcontent = destFocus.GetTextBoxContent();
            destFocus.SetTextBoxContent(srcFocus.GetTextBoxContent());
            srcFocus.SetTextBoxContent(tempcontent);

            // Side, rect and charset are swapped along with the text, so each value stays paired
            // with its own side, rect and charset after the exchange.
            CARDSIDE tempside;
            tempside = destFocus.cardSide;
            destFocus.cardSide = srcFocus.cardSide;
            srcFocus.cardSide = tempside;

            WSRect temprect;
            temprect = destFocus.rect;
            destFocus.rect = srcFocus.rect;
            srcFocus.rect = temprect;

            WRECOG_CharSet tempCharset;
            tempCharset = destFocus.charSet;
            destFocus.charSet = srcFocus.charSet;
            srcFocus.charSet = tempCharset;
        }

        /// <summary>
        /// Rebuilds all rows from the current global values without reloading labels, so it relies
        /// on InitialUI having run during Loaded. The rebuild also replaces every dictionary entry,
        /// so rows obtained earlier from GetOLUserControlbyID are no longer on the panel.
        /// </summary>
        public void SetOLData()
        {
            DebugWriter.WriteLog("[WCEditOutlookData]SetOLData()...");
            this.stackPanel.Children.Clear();

            Initial();
            DebugWriter.WriteLog("[WCEditOutlookData]SetOLData()...done");
        }

        /*---------------------------------------TIP設定子區-------------------------------------------------------------*/
        /// <summary>
        /// 回傳GrobalCanvasTip物件
        /// </summary>
        public xGrobalCanvasTip GetCanvasTip()
        {
            return this.xg_canvastip;
        }
        /// <summary>
        /// 初始化與回傳相關全域成員
        /// </summary>
        private void InitialGrobalMember()
        {
            // 初始化xGrobal靜態物件
            xGrobal temp = new xGrobal();
            // The new object is passed by reference to the static setter before its own Initial
            // runs. The focus-event subscription in UserControl_Loaded then attaches to this new
            // object.
            xGrobal.SetGlobal(ref temp);
            temp.Initial();

            // 初始化xGrobalCanvasTip
            xGrobalCanvasTip.SetxGrobalCanvasTip(ref this.xg_canvastip);
        }

        /// <summary>
        /// Places the shared tip directly under the focused text box, and shows it when e.wParam is
        /// true. The sender must be a TextBox and wParam a boxed bool, or the casts fail.
        /// </summary>
        private void WEditPanel_OnMsgPassUintTextFocusEvent(object sender, EditViewInnerPassingEventArgs e)
        {
            #region 單筆設定
            TextBox txt_box = sender as TextBox;
            Point destPoint = new Point();
            // TranslatePoint gives the box's origin relative to the scroll viewer's visible area.
            // Adding VerticalOffset below turns that into a position within the scrolled content.
            destPoint = txt_box.TranslatePoint(new Point(), this.ScrollView_Group);

            if (xGrobalCanvasTip.GetxGrobalCanvasTip() != null)
            {
                // Narrows the tip image to fit inside the box. For a box 200 wide with a border of
                // 1 on each side, an image wider than 200 becomes 198; a narrower image is left as
                // it is.
                if (xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageTip.Width > txt_box.ActualWidth)
                {
                    xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageTip.Width = txt_box.ActualWidth - (xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageBorder.BorderThickness.Left + xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageBorder.BorderThickness.Right);
                }

                // When the box runs right-to-left but the scroll viewer does not, the box's
                // translated origin is its right edge, so the image width is subtracted. Example:
                // an X of 300, an image width of 120 and a grid left margin of 10 give a left
                // margin of 170, where the other branch would give 290.
                if (txt_box.FlowDirection == FlowDirection.RightToLeft && txt_box.FlowDirection != this.ScrollView_Group.FlowDirection)
                {
                    xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Margin = new Thickness((destPoint.X - xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageTip.Width) - GridInnerSpace_Group.Margin.Left, destPoint.Y + txt_box.ActualHeight + this.ScrollView_Group.VerticalOffset, 0, 0);
                }
                else
                {
                    // The left margin is shifted back by the inner grid's left margin, and the top
                    // is the box's bottom edge in content coordinates.
                    xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Margin = new Thickness(destPoint.X - GridInnerSpace_Group.Margin.Left, destPoint.Y + txt_box.ActualHeight + this.ScrollView_Group.VerticalOffset, 0, 0);
                }

                // A false wParam still repositions the tip but leaves its current visibility
                // unchanged.
                if ((bool)e.wParam == true)
                {
                    xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Visibility = Visibility.Visible;
                }
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Calls cleanRect first, then reports this control to the field-position handler. Both
        /// delegates need a handler registered, or the invocation throws.
        /// </summary>
        private void ReduceBtn_Click(object sender, RoutedEventArgs e)
        {
            cleanRect();
            setFieldPosition(FieldControl.WCEditOutlookData);
        }

        private void UserControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Any mouse-down on the control calls cleanRect, so a handler must already be
            // registered through AddSetCleanRectDelegate.
            cleanRect();
        }
    }
}
