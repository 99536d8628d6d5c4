/*
 * Provides a user control that shows a label and a combo box offering several orderings of a
 * person's first and last name. The constructor records the field identifier and an Outlook flag
 * before the XAML loads. On Loaded, InitUI fills the shared BindingObject resource with localized
 * menu and field captions, so every element bound to that resource picks up the current UI
 * language. Callers add name variants through SetTextBoxContent and may register delegates through
 * AddSetFirstItemDelegate.
 */
using MiriVio;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;

namespace WCExpress.WCEdit
{
    /// <summary>
    /// Interaction logic for WEditUintControl_Combo.xaml
    /// </summary>
    public partial class WEditUintControl_Combo : UserControl
    {
        private WCFieldID fieldID;
        private bool isOutlookData;
        MLG_WCEXPRESS langConvertion;
        private SetFirstItemDelegate setFirstItem = null;

        /// <summary>
        /// Field initializers run before the constructor body, so Application.Current must exist
        /// and both resource keys must be defined when the control is created. FindResource throws
        /// when a key is not found.
        /// </summary>
        private BindingObject g_BindingObj = (BindingObject)Application.Current.FindResource("BindingObject");
        private GlobalObj.Global g_GlobalObj = (GlobalObj.Global)Application.Current.FindResource("Global");
        
        /// <summary>
        /// Combines with +=, so each call appends another target. Adding the same delegate twice
        /// puts it in the invocation list twice.
        /// </summary>
        public void AddSetFirstItemDelegate(SetFirstItemDelegate delegation)
        {
            setFirstItem += delegation;
        }

        /// <summary>
        /// Both values are stored before InitializeComponent, so any handler that runs during or
        /// after loading already sees them.
        /// </summary>
        public WEditUintControl_Combo(bool isOutlookData, WCFieldID fieldID)
        {
            this.fieldID = fieldID;
            this.isOutlookData = isOutlookData;
            InitializeComponent();
        }

        public void SetTextBlockContent(string text)
        {
            theTextBlock.Text = text;
        }

        /// <summary>
        /// Appends three variants of the name. With first name F and last name L, the items are LF,
        /// F L and L, F, the first joined with no separator. Calling it again adds three more
        /// rather than replacing them, and SelectedIndex 0 always picks the very first item in the
        /// list.
        /// </summary>
        public void SetTextBoxContent(string firstName, string lastName)
        {
            theComboBox.Items.Add(lastName + firstName);
            theComboBox.Items.Add(firstName + " " + lastName);
            theComboBox.Items.Add(lastName + ", " + firstName);
            theComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Opens the title's context menu on any mouse button release. borderTitle must have a
        /// ContextMenu assigned, or the property access throws NullReferenceException.
        /// </summary>
        private void borderTitle_MouseUp(object sender, MouseButtonEventArgs e)
        {
            borderTitle.ContextMenu.Visibility = Visibility.Visible;
            borderTitle.ContextMenu.IsOpen = true;
        }




        /// <summary>
        /// Creates a fresh string converter for the current UI language on every call and writes
        /// each caption into the application-wide BindingObject. Changes made here are therefore
        /// visible to all controls bound to it, not only to this one.
        /// </summary>
        private void InitUI()
        {
            langConvertion = new MLG_WCEXPRESS(WMSystem.WSystem.GetSystem().UILang);

            g_BindingObj.EDITDLG_MENU_CLEAN = langConvertion.GetStringByID("IDS_UI_EDITDLG_MENU_CLEAN");
            g_BindingObj.EDITDLG_MENU_CAPITAL = langConvertion.GetStringByID("IDS_UI_EDITDLG_MENU_CAPITAL");
            g_BindingObj.EDITDLG_MENU_SET_FIRST = langConvertion.GetStringByID("IDS_UI_EDITDLG_MENU_SET_FIRST");
            g_BindingObj.EDITDLG_MENU_EXCHANGE = langConvertion.GetStringByID("IDS_UI_EDITDLG_MENU_EXCHANGE");

            g_BindingObj.EDITDLG_ADDRESS_TITLE = langConvertion.GetStringByID("IDS_UI_EDITDLG_ADDRESS_TITLE");
            g_BindingObj.EDITDLG_TITLE_OUTLOOK = langConvertion.GetStringByID("IDS_UI_EDITDLG_TITLE_OUTLOOK");

            g_BindingObj.EDITDLG_ITEM_FULL_NAME = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_FULL_NAME");
            g_BindingObj.EDITDLG_ITEM_FIRST_NAME = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_FIRST_NAME");
            g_BindingObj.EDITDLG_ITEM_LAST_NAME = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_LAST_NAME");
            g_BindingObj.EDITDLG_ITEM_POSITION = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_POSITION");
            g_BindingObj.EDITDLG_ITEM_COMPANY = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_COMPANY");
            g_BindingObj.EDITDLG_ITEM_DEPARTMENT = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_DEPARTMENT");
            // Compound captions are joined with no separator: the type string, then the telephone
            // string, then a literal digit. Office telephones 1 and 2 therefore differ only in
            // that final character.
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
            g_BindingObj.EDITDLG_ITEM_EMAIL1 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_EMAIL") + "1";
            g_BindingObj.EDITDLG_ITEM_EMAIL2 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_EMAIL") + "2";
            g_BindingObj.EDITDLG_ITEM_EMAIL3 = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_EMAIL") + "3";
            g_BindingObj.EDITDLG_ITEM_WEB = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_WEB");
        }

        private void theComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (fieldID)
            {
                case WCFieldID.Prefix1:
                    break;
            }
        }

        /// <summary>
        /// Loaded can fire again each time the control re-enters the visual tree; InitUI then
        /// reruns and overwrites the same captions.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitUI();
        }
    }
}
