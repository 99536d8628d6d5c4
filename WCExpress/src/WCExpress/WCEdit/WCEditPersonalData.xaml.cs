/*
 * Builds the personal-data section of the edit panel. On load it first writes localized labels
 * into the shared binding object. It then appends four rows to stackPanel: two text rows seeded
 * from the global object and two date rows, all labelled from those bindings. The reduce button
 * and mouse-down run the registered clean-rect handlers. The button also asks the panel, through
 * the SetFieldPosition callback, to close this section.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiriVio;
using WMSystem;
using GlobalObj;


namespace WCExpress.WCEdit
{
    /// <summary>
    /// WCEditPersonalData.xaml 的互動邏輯
    /// </summary>
    public partial class WCEditPersonalData : UserControl
    {
        /// <summary>
        /// Static slot set by the panel's constructor through SetWCEditPersonalData. Only the last
        /// registered control is returned.
        /// </summary>
        static WCEditPersonalData m_PersonalData;
        private MLG_WCEXPRESS langConvertion;


        public void AddSetFieldPositionDelegate(SetFieldPositionDelegate delegation)
        {
            this.setFieldPosition += delegation;
        }

        public void AddSetCleanRect(SetCleanRectDelegate delegation)
        {
            this.cleanRect += delegation;
        }

        SetFieldPositionDelegate setFieldPosition;
        SetCleanRectDelegate cleanRect;
        /// <summary>
        /// Both shared objects are looked up in application resources when the control is
        /// constructed, and FindResource throws if a key is missing.
        /// </summary>
        private Global g_GlobalObj = (Global)Application.Current.FindResource("Global");
        private BindingObject g_BindingObj = (BindingObject)Application.Current.FindResource("BindingObject");

        public WCEditPersonalData()
        {
            InitializeComponent();
        }

        public static void SetWCEditPersonalData(WCEditPersonalData control)
        {
            m_PersonalData = control;
        }

        public static WCEditPersonalData GetWCEditPersonalData()
        {
            return m_PersonalData;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // InitialUI must run before Initial, because the rows take their labels from
            // binding-object properties that InitialUI sets.
            InitialUI();
            Initial();
        }

        private void Initial()
        {
            // Nick name and spouse rows start with the global object's current values.
            WEditUintControl_TextBlock NickName = new WEditUintControl_TextBlock(true, MiriVio.WCFieldID.Nick_Name);
            NickName.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_NICK_NAME);
            NickName.SetTextBoxContent(g_GlobalObj.NickName);
            this.stackPanel.Children.Add(NickName);

            WEditUintControl_TextBlock Spouse = new WEditUintControl_TextBlock(true, MiriVio.WCFieldID.Spouse);
            Spouse.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_SPOUSE);
            Spouse.SetTextBoxContent(g_GlobalObj.Spouse);
            this.stackPanel.Children.Add(Spouse);

            // Date rows receive only a label here, no starting value.
            WEditUintControl_Date Birthday = new WEditUintControl_Date(WCFieldID.Birthday);
            Birthday.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_BIRTHDAY);
            this.stackPanel.Children.Add(Birthday);

            WEditUintControl_Date Anniversary = new WEditUintControl_Date(WCFieldID.Anniversary1);
            Anniversary.SetTextBlockContent(g_BindingObj.EDITDLG_ITEM_ANNIVERSARY);
            this.stackPanel.Children.Add(Anniversary);
        }

        private void InitialUI()
        {
            // Labels follow the system UI language in effect at load time.
            langConvertion = new MLG_WCEXPRESS(WSystem.GetSystem().UILang);
            g_BindingObj.EDITDLG_TITLE_PERSONAL = langConvertion.GetStringByID("IDS_UI_EDITDLG_TITLE_PERSONAL");
            g_BindingObj.EDITDLG_ITEM_NICK_NAME = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_NICK_NAME");
            g_BindingObj.EDITDLG_ITEM_SPOUSE = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_SPOUSE");
            g_BindingObj.EDITDLG_ITEM_BIRTHDAY = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_BIRTHDAY");
            g_BindingObj.EDITDLG_ITEM_ANNIVERSARY = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_ANNIVERSARY");
            g_BindingObj.EDITDLG_ITEM_DATE_YEAR = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_DATE_YEAR");
            g_BindingObj.EDITDLG_ITEM_DATE_MONTH = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_DATE_MONTH");
            g_BindingObj.EDITDLG_ITEM_DATE_DAY = langConvertion.GetStringByID("IDS_UI_EDITDLG_ITEM_DATE_DAY");
        }

        private void ReduceBtn_Click(object sender, RoutedEventArgs e)
        {
            // Passing the open value makes the panel hide this control, show its closed
            // counterpart and resize the sections still open.
            cleanRect();
            setFieldPosition(FieldControl.WCEditPersonalData);
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            cleanRect();
        }
    }
}
