/*
 * Hosts the edit window. The constructor publishes its image editor, toolbar and edit panel
 * through their classes' static setters. On load it sets the localized window title. It also gives
 * the image editor two callbacks that return the panel's outlook-data and not-use-data sections.
 */
using System.Windows;
using System.Windows.Controls;
using WMSystem;
using System.Drawing.Imaging;

namespace WCExpress.WCEdit
{
    /// <summary>
    /// WCEditDlg.xaml 的互動邏輯
    /// </summary>
    public partial class WCEditDlg : Window
    {
        private MLG_WCEXPRESS langConvertion;
        private BindingObject g_BindingObj = (BindingObject)Application.Current.FindResource("BindingObject");

        public WCEditDlg()
        {
            InitializeComponent();

            // These static registrations follow InitializeComponent because the named child
            // controls exist only after it runs.
            WCEditImageEdit.SetWCEditImageEdit(this.WCImageEdit);
            WCEditToolBar.SetEditToolBar(this.ToolBar);
            WCEditPanel.SetEditPanel(this.WCEditPanel);
        }

        private void WCEditDialog_Loaded(object sender, RoutedEventArgs e)
        {
            DebugWriter.WriteLog("[WCEditDlg]WCEditDialog_Loaded()...");
            langConvertion = new MLG_WCEXPRESS(WSystem.GetSystem().UILang);
            g_BindingObj.EDITDLG_TITLE = langConvertion.GetStringByID("IDS_UI_EDITDLG_TITLE");

            // The image editor gets callbacks rather than the controls, so each call reads the
            // section from the panel at that moment.
            this.WCImageEdit.AddGetOutlookDataControlDelegate(GetOutlookDataControl);
            this.WCImageEdit.AddGetNotUseDataControlDelegate(GetNotUseDataControl);
            DebugWriter.WriteLog("[WCEditDlg]WCEditDialog_Loaded()...done");
        }


        public WCEditOutlookData GetOutlookDataControl()
        {
            return this.WCEditPanel.WCEditOLData;
        }

        public WCEditNotUseData GetNotUseDataControl()
        {
            return this.WCEditPanel.WCEditNotUseData;
        }
    }
}
