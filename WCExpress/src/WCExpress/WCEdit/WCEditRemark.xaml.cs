/*
 * Provides a WPF panel for editing a remark, whose heading is set to localized text on load and
 * whose reduce button and mouse-down call delegates supplied by the host. A static slot keeps one
 * instance that other code can look up. Handlers must be added before the user interacts, since
 * invoking an empty delegate throws.
 */
using System.Windows;
using System.Windows.Controls;

namespace WCExpress.WCEdit
{
    public partial class WCEditRemark : UserControl
    {
        WCExpress.MLG_WCEXPRESS langConvertion;
        /// <summary>
        /// Static, so every caller shares one instance, and SetRemark replaces it.
        /// </summary>
        private static WCExpress.WCEdit.WCEditRemark m_Remark = null;

        private SetFieldPositionDelegate setFieldPosition;
        private SetCleanRectDelegate cleanRect;
        public void AddSetFieldPositionDelegate(SetFieldPositionDelegate delegation)
        {
            // Using += chains handlers, so each registration adds one more and all of them run.
            setFieldPosition += delegation;
        }

        public void AddSetCleanRect(SetCleanRectDelegate delegation)
        {
            cleanRect += delegation;
        }

        /// <summary>
        /// These resources are looked up when the control is constructed.
        /// </summary>
        BindingObject g_BindingObj = (BindingObject)Application.Current.FindResource("BindingObject");
        GlobalObj.Global g_GlobalObj = (GlobalObj.Global)Application.Current.FindResource("Global");

        public WCEditRemark()
        {
            InitializeComponent();
        }

        public static void SetRemark(WCExpress.WCEdit.WCEditRemark control)
        {
            m_Remark = control;
        }

        public static WCExpress.WCEdit.WCEditRemark GetRemark()
        {
            return m_Remark;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The language is read on each Loaded event, so reloading the control picks up the
            // current UI language.
            langConvertion = new WCExpress.MLG_WCEXPRESS(WMSystem.WSystem.GetSystem().UILang);
            g_BindingObj.EDITDLG_TITLE_NOTE = langConvertion.GetStringByID("IDS_UI_EDITDLG_NOTE");
        }

        private void ReduceBtn_Click(object sender, RoutedEventArgs e)
        {
            // The rectangle is cleared before the host is told which field this panel is.
            cleanRect();
            setFieldPosition(WCExpress.WCEdit.FieldControl.WCEditRemark);
        }

        private void UserControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            cleanRect();
        }
    }
}
