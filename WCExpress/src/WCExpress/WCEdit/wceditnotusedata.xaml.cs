/*
 * Shows the NotUse contact values held in the shared Global resource as a stacked list of labeled
 * rows, and places a shared tip canvas under whichever text box reports focus. On load, InitialUI
 * writes localized label strings into the shared BindingObject. Initial then builds one row for
 * each non-empty NotUse value and records it in a static map from row control to field ID, which
 * GetNotUseUserControlbyID searches. SetNotUseData rebuilds the rows without reloading labels, so
 * it relies on an earlier load having set them. The focus handler is subscribed through the global
 * event object on load and removed on unload, while the reduce button and mouse-down call
 * delegates a host must register beforehand through the two Add methods.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GlobalObj;
using MiriVio;
using WMSystem;
using static WCExpress.WCEdit.xEvent;

namespace WCExpress.WCEdit
{
    /// <summary>
    /// WCEditNotUseData.xaml 的互動邏輯
    /// </summary>
    public partial class WCEditNotUseData : UserControl
    {
        #region attribute

        /// <summary>
        /// Static slot for one shared instance, written only by SetWCEditOutlookData and read by
        /// GetWCEditNotUseData, so it holds whichever control was registered last.
        /// </summary>
        private static WCEditNotUseData m_NotUseData = null;
        /// <summary>
        /// Rebuilt from the current UI language in InitialUI on every load and used only there to
        /// look up label strings.
        /// </summary>
        private MLG_WCEXPRESS langConvertion;
        /// <summary>
        /// Multicast delegate that ReduceBtn_Click calls with this control's FieldControl value; it
        /// stays null until AddSetFieldPositionDelegate is called, and calling a null delegate
        /// throws.
        /// </summary>
        private SetFieldPositionDelegate setFieldPosition;
        /// <summary>
        /// Called by both the reduce button and the mouse-down handler, so AddSetCleanRect must run
        /// before either can fire without throwing.
        /// </summary>
        private SetCleanRectDelegate cleanRect;

        /// <summary>
        /// Static, so all instances share one map from row control to field ID; Initial clears and
        /// refills it, leaving it describing only the rows of the most recent Initial call on any
        /// instance.
        /// </summary>
        private static Dictionary<object, WCFieldID> userControl = new Dictionary<object, WCFieldID>();

        /// <summary>
        /// Handlers are combined with +=, so adding the same handler twice makes it run twice per
        /// click.
        /// </summary>
        public void AddSetFieldPositionDelegate(SetFieldPositionDelegate delegation)
        {
            setFieldPosition += delegation;
        }

        /// <summary>
        /// Same combining rule as the field-position delegate: every added handler runs, in the
        /// order added.
        /// </summary>
        public void AddSetCleanRect(SetCleanRectDelegate delegation)
        {
            cleanRect += delegation;
        }

        /// <summary>
        /// Both resources are resolved during field initialization, before the constructor body
        /// runs, so Application.Current must already hold resources under these keys; FindResource
        /// throws when a key is missing, and the casts throw when the resource has another type.
        /// </summary>
        private BindingObject g_BindingObj = (BindingObject)Application.Current.FindResource("BindingObject");
        private Global g_GlobalObj = (Global)Application.Current.FindResource("Global");

        #endregion attribute

        #region constructor,destructor,interfance(public) method,...

        public WCEditNotUseData()
        {
            InitializeComponent();
            // The unload handler attached here removes the focus subscription that the load
            // handler adds.
            Unloaded += UserControl_Unloaded;
        }

        /// <summary>
        /// Returns null until SetWCEditOutlookData has been called.
        /// </summary>
        public static WCEditNotUseData GetWCEditNotUseData()
        {
            return m_NotUseData;
        }

        public static void SetWCEditOutlookData(WCEditNotUseData control)
        {
            m_NotUseData = control;
        }

        /// <summary>
        /// Exposes the tip canvas element that the focus handler sizes, moves and shows.
        /// </summary>
        public xGrobalCanvasTip GetCanvasTip()
        {
            return xg_canvastip;
        }
        #endregion constructor,destructor,interfance(public) method,...

        #region event handler
        /// <summary>
        /// InitialUI must run before Initial, because each row copies its label from g_BindingObj
        /// at the moment it is built; the panel is cleared first because Initial only appends, and
        /// without the clear a second load would stack duplicate rows.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitialUI();
            stackPanel.Children.Clear();
            Initial();
            if (xGrobal.GetGlobal() != null) {
                // Removing before adding keeps a single subscription even if Loaded fires more
                // than once; a new delegate over the same instance method compares equal to the
                // earlier one, so the removal matches it.
                xGrobal.GetGlobal().GetEvent().OnMsgPassUnMatchUintTextFocusEvent -= new EvenPassEditPanel(WEditPanel_OnMsgPassUintTextFocusEvent);
                xGrobal.GetGlobal().GetEvent().OnMsgPassUnMatchUintTextFocusEvent += new EvenPassEditPanel(WEditPanel_OnMsgPassUintTextFocusEvent);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null) {
                // Unsubscribing stops the global event from reaching a control that is off screen
                // and drops the event source's reference to this instance.
                xGrobal.GetGlobal().GetEvent().OnMsgPassUnMatchUintTextFocusEvent -= new EvenPassEditPanel(WEditPanel_OnMsgPassUintTextFocusEvent);
            }
        }
        #endregion event handler

        #region process-specific function
        /// <summary>
        /// initial part item
        /// </summary>
        private void Initial()
        {
            // Only the map is cleared here; the panel is cleared by the callers, so calling
            // Initial alone would leave old rows in the panel that the map no longer lists.
            userControl.Clear();
            // Every block follows one pattern: skip a null or empty value, otherwise build a row
            // labeled from the binding object and filled with the value, append it to the panel
            // and record it in the map. Each field ID is one step past the source number:
            // NotUseFullName1 maps to Name2 and NotUseFullName3 to Name4. Rows appear in the order
            // of these checks.
            if ((g_GlobalObj.NotUseFullName1 != null) && (g_GlobalObj.NotUseFullName1.Length > 0))
            {
                // Every row in this method is constructed with false as its first argument.
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Name2);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_FULL_NAME);
                item.SetTextBoxContent(g_GlobalObj.NotUseFullName1);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Name2);
            }
            if ((g_GlobalObj.NotUseFullName2 != null) && (g_GlobalObj.NotUseFullName2.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Name3);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_FULL_NAME);
                item.SetTextBoxContent(g_GlobalObj.NotUseFullName2);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Name3);
            }
            if ((g_GlobalObj.NotUseFullName3 != null) && (g_GlobalObj.NotUseFullName3.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Name4);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_FULL_NAME);
                item.SetTextBoxContent(g_GlobalObj.NotUseFullName3);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Name4);
            }



            // The three first-name slots map to First_Name2 through First_Name4 and share one
            // label, so they are told apart only by their content and position in the panel.
            if ((g_GlobalObj.NotUseFirstName1 != null) && (g_GlobalObj.NotUseFirstName1.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.First_Name2);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_FIRST_NAME);
                item.SetTextBoxContent(g_GlobalObj.NotUseFirstName1);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.First_Name2);
            }
            if ((g_GlobalObj.NotUseFirstName2 != null) && (g_GlobalObj.NotUseFirstName2.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.First_Name3);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_FIRST_NAME);
                item.SetTextBoxContent(g_GlobalObj.NotUseFirstName2);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.First_Name3);
            }
            if ((g_GlobalObj.NotUseFirstName3 != null) && (g_GlobalObj.NotUseFirstName3.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.First_Name4);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_FIRST_NAME);
                item.SetTextBoxContent(g_GlobalObj.NotUseFirstName3);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.First_Name4);
            }

            // Last names follow the same three-slot layout, mapping to Last_Name2 through
            // Last_Name4.
            if ((g_GlobalObj.NotUseLastName1 != null) && (g_GlobalObj.NotUseLastName1.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Last_Name2);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_LAST_NAME);
                item.SetTextBoxContent(g_GlobalObj.NotUseLastName1);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Last_Name2);
            }
            if ((g_GlobalObj.NotUseLastName2 != null) && (g_GlobalObj.NotUseLastName2.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Last_Name3);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_LAST_NAME);
                item.SetTextBoxContent(g_GlobalObj.NotUseLastName2);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Last_Name3);
            }
            if ((g_GlobalObj.NotUseLastName3 != null) && (g_GlobalObj.NotUseLastName3.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Last_Name4);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_LAST_NAME);
                item.SetTextBoxContent(g_GlobalObj.NotUseLastName3);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Last_Name4);
            }

            // Position, company and department each take five slots, mapping to IDs 2 through 6;
            // for example, NotUsePosition5 becomes Position6.
            if ((g_GlobalObj.NotUsePosition1 != null) && (g_GlobalObj.NotUsePosition1.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Position2);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_POSITION);
                item.SetTextBoxContent(g_GlobalObj.NotUsePosition1);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Position2);
            }
            if ((g_GlobalObj.NotUsePosition2 != null) && (g_GlobalObj.NotUsePosition2.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Position3);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_POSITION);
                item.SetTextBoxContent(g_GlobalObj.NotUsePosition2);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Position3);
            }
            if ((g_GlobalObj.NotUsePosition3 != null) && (g_GlobalObj.NotUsePosition3.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Position4);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_POSITION);
                item.SetTextBoxContent(g_GlobalObj.NotUsePosition3);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Position4);
            }
            if ((g_GlobalObj.NotUsePosition4 != null) && (g_GlobalObj.NotUsePosition4.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Position5);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_POSITION);
                item.SetTextBoxContent(g_GlobalObj.NotUsePosition4);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Position5);
            }
            if ((g_GlobalObj.NotUsePosition5 != null) && (g_GlobalObj.NotUsePosition5.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Position6);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_POSITION);
                item.SetTextBoxContent(g_GlobalObj.NotUsePosition5);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Position6);
            }
            // If only NotUseCompany2 and NotUseMobile were set, the panel would show just two
            // rows, Company3 then Mobile2, because empty slots produce no placeholder row.
            if ((g_GlobalObj.NotUseCompany1 != null) && (g_GlobalObj.NotUseCompany1.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Company2);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_COMPANY);
                item.SetTextBoxContent(g_GlobalObj.NotUseCompany1);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Company2);
            }
            if ((g_GlobalObj.NotUseCompany2 != null) && (g_GlobalObj.NotUseCompany2.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Company3);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_COMPANY);
                item.SetTextBoxContent(g_GlobalObj.NotUseCompany2);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Company3);
            }
            if ((g_GlobalObj.NotUseCompany3 != null) && (g_GlobalObj.NotUseCompany3.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Company4);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_COMPANY);
                item.SetTextBoxContent(g_GlobalObj.NotUseCompany3);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Company4);
            }
            if ((g_GlobalObj.NotUseCompany4 != null) && (g_GlobalObj.NotUseCompany4.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Company5);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_COMPANY);
                item.SetTextBoxContent(g_GlobalObj.NotUseCompany4);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Company5);
            }
            if ((g_GlobalObj.NotUseCompany5 != null) && (g_GlobalObj.NotUseCompany5.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Company6);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_COMPANY);
                item.SetTextBoxContent(g_GlobalObj.NotUseCompany5);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Company6);
            }
            if ((g_GlobalObj.NotUseDepartment1 != null) && (g_GlobalObj.NotUseDepartment1.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Department2);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_DEPARTMENT);
                item.SetTextBoxContent(g_GlobalObj.NotUseDepartment1);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Department2);
            }
            if ((g_GlobalObj.NotUseDepartment2 != null) && (g_GlobalObj.NotUseDepartment2.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Department3);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_DEPARTMENT);
                item.SetTextBoxContent(g_GlobalObj.NotUseDepartment2);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Department3);
            }
            if ((g_GlobalObj.NotUseDepartment3 != null) && (g_GlobalObj.NotUseDepartment3.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Department4);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_DEPARTMENT);
                item.SetTextBoxContent(g_GlobalObj.NotUseDepartment3);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Department4);
            }
            if ((g_GlobalObj.NotUseDepartment4 != null) && (g_GlobalObj.NotUseDepartment4.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Department5);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_DEPARTMENT);
                item.SetTextBoxContent(g_GlobalObj.NotUseDepartment4);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Department5);
            }
            if ((g_GlobalObj.NotUseDepartment5 != null) && (g_GlobalObj.NotUseDepartment5.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Department6);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_DEPARTMENT);
                item.SetTextBoxContent(g_GlobalObj.NotUseDepartment5);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Department6);
            }
            // Fax, mobile, pager, office address and web each have a single value, always mapped
            // to the field ID ending in 2.
            if ((g_GlobalObj.NotUseOffice_FAX != null) && (g_GlobalObj.NotUseOffice_FAX.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Office_FAX2);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_FAX_OFFICE);
                item.SetTextBoxContent(g_GlobalObj.NotUseOffice_FAX);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Office_FAX2);
            }
            if ((g_GlobalObj.NotUseMobile != null) && (g_GlobalObj.NotUseMobile.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Mobile2);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_MOBILE);
                item.SetTextBoxContent(g_GlobalObj.NotUseMobile);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Mobile2);
            }
            if ((g_GlobalObj.NotUsePager != null) && (g_GlobalObj.NotUsePager.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Pager2);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_PAGER);
                item.SetTextBoxContent(g_GlobalObj.NotUsePager);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Pager2);
            }
            if ((g_GlobalObj.NotUseOffice_Address != null) && (g_GlobalObj.NotUseOffice_Address.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Office_Address2);
                // Only the office address row is made read-only, and that happens before its label
                // and text are set.
                item.SetAddressTextReadOnly();
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_ADDRESS_OFFICE);
                item.SetTextBoxContent(g_GlobalObj.NotUseOffice_Address);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Office_Address2);
            }
            if ((g_GlobalObj.NotUseOffice_Web != null) && (g_GlobalObj.NotUseOffice_Web.Length > 0))
            {
                WEditUintControl_TextBlock item = new WEditUintControl_TextBlock(false, MiriVio.WCFieldID.Office_Web2);
                item.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_WEB);
                item.SetTextBoxContent(g_GlobalObj.NotUseOffice_Web);
                stackPanel.Children.Add(item);
                userControl.Add(item, MiriVio.WCFieldID.Office_Web2);
            }
        }

        private void InitialUI()
        {
            // The UI language is read again on each load, so a language change shows up the next
            // time the control loads; labels go into the shared BindingObject, so every binding to
            // these properties sees the new text.
            langConvertion = new MLG_WCEXPRESS(WSystem.GetSystem().UILang);
            g_BindingObj.EDITDLG_TITLE_NOTUSE = langConvertion.GetStringByID("IDS_UI_EDITDLG_TITLE_NOTUSE");
            g_BindingObj.EDITDLG_ITEM_FULL_NAME = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_FULL_NAME");
            g_BindingObj.EDITDLG_ITEM_FIRST_NAME = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_FIRST_NAME");
            g_BindingObj.EDITDLG_ITEM_LAST_NAME = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_LAST_NAME");
            g_BindingObj.EDITDLG_ITEM_POSITION = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_POSITION");
            g_BindingObj.EDITDLG_ITEM_COMPANY = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_COMPANY");
            g_BindingObj.EDITDLG_ITEM_DEPARTMENT = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_DEPARTMENT");
            // Compound labels are joined with no separator, and a digit is appended to tell
            // numbered slots apart, so office telephone 1 is the office-type text, then the
            // telephone text, then "1".
            g_BindingObj.EDITDLG_ITEM_TELEPHONE_OFFICE1 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OFFICE") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE") + "1";
            g_BindingObj.EDITDLG_ITEM_TELEPHONE_OFFICE2 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_OFFICE") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE") + "2";
            g_BindingObj.EDITDLG_ITEM_TELEPHONE_HOME1 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_HOME") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE") + "1";
            g_BindingObj.EDITDLG_ITEM_TELEPHONE_HOME2 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TYPE_HOME") + langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_TELEPHONE") + "2";
            // Initial reads none of the telephone, e-mail, home or other labels set from here on;
            // its rows use only the name, position, company, department, office fax, mobile,
            // pager, office address and web labels.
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
            // E-mail labels differ only in the trailing digit, 1 through 3, after the same
            // looked-up text.
            g_BindingObj.EDITDLG_ITEM_EMAIL1 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_EMAIL") + "1";
            g_BindingObj.EDITDLG_ITEM_EMAIL2 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_EMAIL") + "2";
            g_BindingObj.EDITDLG_ITEM_EMAIL3 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_EMAIL") + "3";
            g_BindingObj.EDITDLG_ITEM_WEB = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_WEB");
        }

        /// <summary>
        /// Scans the map linearly for the first entry whose value equals the ID; when no row has
        /// it, FirstOrDefault yields a default pair whose Key is null, so the method returns null.
        /// Being static, it reflects the rows of the last Initial call on any instance.
        /// </summary>
        public static object GetNotUseUserControlbyID(WCFieldID fieldID)
        {
            // The map is assigned at declaration and never reassigned in this class, so this
            // branch is the one taken.
            if (userControl != null)
            {
                var result = userControl.Where(x => x.Value == fieldID).FirstOrDefault().Key;
                return result;
            }

            return null;
        }

        /// <summary>
        /// Writes into a row found through WCEditOutlookData's own lookup, not this control's map;
        /// if that lookup returns null or an object of another type, the call throws.
        /// </summary>
        public void SetExchangeItem(WCFieldID destID, string item)
        {
            ((WEditUintControl_TextBlock)WCEditOutlookData.GetOLUserControlbyID(destID)).SetTextBoxContent(item);
        }

        /// <summary>
        /// Rebuilds the rows from the current Global values without calling InitialUI, so labels
        /// come from the most recent load; call it after the NotUse values change.
        /// </summary>
        public void SetNotUseData()
        {
            // Log lines bracket the rebuild, so a start entry without a matching done entry shows
            // that Initial threw.
            DebugWriter.WriteLog("[WCEditNotUseData]SetNotUseData()...");
            stackPanel.Children.Clear();
            Initial();
            DebugWriter.WriteLog("[WCEditNotUseData]SetNotUseData()...done");
        }
        #endregion process-specific function

        #region Xml-parsing function

        /// <summary>
        /// initial object
        /// </summary>
        private void InitialGrobalMember()
        {
            xGrobal pGlobal = new xGrobal();
            xGrobal.SetGlobal(ref pGlobal);
            pGlobal.Initial();
            xGrobalCanvasTip.SetxGrobalCanvasTip(ref xg_canvastip);
        }

        #endregion Xml-parsing function

        #region work process function
        /// <summary>
        /// Any text box raised through the global event lands here; the sender must be a TextBox,
        /// or TB is null and the next call throws, and e.wParam must hold a boxed bool for the
        /// later cast.
        /// </summary>
        private void WEditPanel_OnMsgPassUintTextFocusEvent(object sender, EditViewInnerPassingEventArgs e)
        {
            TextBox TB = sender as TextBox;
            Point _offset = new Point();
            // TranslatePoint gives the box's top-left corner relative to the scroll viewer's
            // visible area, which the vertical offset below converts into content coordinates.
            _offset = TB.TranslatePoint(new Point(), ScrollView_Group);
            if (xGrobalCanvasTip.GetxGrobalCanvasTip() != null)
            {
                // Narrows the tip to fit inside the box minus the border's left and right
                // thickness; for example, a 300-wide tip, a 200-wide box and borders of 1 and 1
                // give 198. Nothing here widens it again, so the tip stays narrowed for later,
                // wider boxes.
                if (xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageTip.Width > TB.ActualWidth)
                {
                    xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageTip.Width = TB.ActualWidth - (xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageBorder.BorderThickness.Left + xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageBorder.BorderThickness.Right);
                }

                // A right-to-left box inside a viewer that isn't right-to-left has its tip shifted
                // left by the tip's width; every other case aligns the tip's left edge with the
                // box's offset.
                if ((TB.FlowDirection == FlowDirection.RightToLeft) && (TB.FlowDirection != ScrollView_Group.FlowDirection))
                {
                    // Top is the box's offset plus its height plus the scroll offset, placing the
                    // tip just under the box in scrolled content; for example, offset 120, height
                    // 24 and 300 scrolled give 444. Left subtracts the inner grid's left margin.
                    xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Margin = new Thickness(_offset.X - xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageTip.Width - GridInnerSpace_Group.Margin.Left, _offset.Y + TB.ActualHeight + ScrollView_Group.VerticalOffset, 0, 0);
                }
                else
                {
                    // Same vertical placement as the right-to-left case, with the left edge taken
                    // from the box's offset minus the inner grid margin.
                    xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Margin = new Thickness(_offset.X - GridInnerSpace_Group.Margin.Left, _offset.Y + TB.ActualHeight + ScrollView_Group.VerticalOffset, 0, 0);
                }

                // This handler only ever shows the tip; when wParam is false the tip is moved but
                // its visibility is left as it was.
                if ((bool)e.wParam)
                {
                    xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Clears first, then reports this control's FieldControl value to every registered
        /// handler; both delegates must have been added beforehand or this throws.
        /// </summary>
        private void ReduceBtn_Click(object sender, RoutedEventArgs e)
        {
            cleanRect();
            setFieldPosition(FieldControl.WCEditNotUseData);
        }

        /// <summary>
        /// Any mouse-down on the control calls cleanRect, so AddSetCleanRect must have been called
        /// before the user can click.
        /// </summary>
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            cleanRect();
        }

        #endregion work process function
    }
}
