/*
 * Runs the toolbar of the card edit dialog. OK copies the edited values held in the shared
 * "Global" resource onto the recognized card of the system singleton, starts an Outlook export,
 * saves which edit panels are visible to Setup.ini and closes the window named "WCEditDialog".
 * Cancel skips the copy and the export but still saves panel visibility and closes the same
 * window. Status and caption text come from langConvertion, which is created only in
 * UserControl_Loaded, so both click handlers depend on Loaded having run first. A mouse-down on
 * the toolbar invokes every delegate registered through AddSetCleanRect.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GlobalObj;
using Ini;

namespace WCExpress.WCEdit
{
    /// <summary>
    /// WCEditToolBar.xaml 的互動邏輯
    /// </summary>
    public partial class WCEditToolBar : UserControl
    {
        /// <summary>
        /// Combines the delegate into cleanRect with +=, so every registered delegate runs on a
        /// mouse-down, and a delegate added twice runs twice.
        /// </summary>
        public void AddSetCleanRect(SetCleanRectDelegate delegation)
        {
            cleanRect += delegation;
        }

		/// <summary>
		/// Holds one toolbar instance for static access; it stays null until SetEditToolBar is
		/// called, and each later call replaces the stored instance.
		/// </summary>
		private static WCEditToolBar m_EditToolBar;

		public static void SetEditToolBar(WCEditToolBar control)
		{
			m_EditToolBar = control;
		}

		public static WCEditToolBar GetEditToolBar()
		{
			return m_EditToolBar;
		}

		/// <summary>
		/// Both resources are looked up when the control is constructed; FindResource throws if the
		/// application has no resource under the key, so the keys "Global" and "BindingObject" must
		/// be defined before any toolbar is created.
		/// </summary>
		private GlobalObj.Global g_GlobalObj = (GlobalObj.Global)System.Windows.Application.Current.FindResource("Global");
        private BindingObject g_BindingObj = (BindingObject)System.Windows.Application.Current.FindResource("BindingObject");
        /// <summary>
        /// Null until UserControl_Loaded runs; the click handlers call GetStringByID on it without
        /// a check.
        /// </summary>
        private MLG_WCEXPRESS langConvertion;
        /// <summary>
        /// Null until AddSetCleanRect is first called; UserControl_MouseDown invokes it directly.
        /// </summary>
        private SetCleanRectDelegate cleanRect;

        public WCEditToolBar()
        {
            InitializeComponent();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DebugWriter.WriteLog("[WCEditToolBar]CancelBtn_Click()...");
            // The cancel message is set before the panel layout is saved and before the dialog
            // closes.
            g_GlobalObj.Message = langConvertion.GetStringByID("IDS_MSG_USER_CANCEL");
            SaveInitSetup();
            // Needs exactly one open window named "WCEditDialog": SingleOrDefault throws when two
            // windows match and returns null when none does, and the result is closed without a
            // check.
            Window window = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.Name == "WCEditDialog");
            DebugWriter.WriteLog("[WCEditToolBar]CancelBtn_Click()...done");
            window.Close();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            DebugWriter.WriteLog("[WCEditToolBar]OKBtn_Click()...");
            // The status text moves through two messages, one here before the card is filled and
            // exported and one after the export returns.
            g_GlobalObj.Message = langConvertion.GetStringByID("IDS_MSG_ADDING_CARD");
            // Edited values are copied onto the card before the export object is created and
            // started.
            SaveEditContent();
            OutlookExport.DECOMOutlookExport decomOutlookExport = new OutlookExport.DECOMOutlookExport();
            decomOutlookExport.StartExport();
            // Panel visibility is saved only after the export call returns.
            SaveInitSetup();
            g_GlobalObj.Message = langConvertion.GetStringByID("IDS_MSG_ADD_TO_CONTACT");
            Window window = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.Name == "WCEditDialog");
            DebugWriter.WriteLog("[WCEditToolBar]OKBtn_Click()...done");
            window.Close();            
        }

        /// <summary>
        /// Copies each non-null value from the shared Global object into the matching field of the
        /// recognized card. A null value leaves the field the card already has. An empty string is
        /// not null, so it is written and replaces the field. The system singleton is fetched again
        /// for each field.
        /// </summary>
        private void SaveEditContent()
        {
            DebugWriter.WriteLog("[WCEditToolBar]SaveEditContent()...");

            if (g_GlobalObj.OutlookFullName != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Name1, g_GlobalObj.OutlookFullName);
            }
            if (g_GlobalObj.OutlookFirstName != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.First_Name1, g_GlobalObj.OutlookFirstName);
            }
            if (g_GlobalObj.OutlookLastName != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Last_Name1, g_GlobalObj.OutlookLastName);
            }
            if (g_GlobalObj.OutlookPosition != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Position1, g_GlobalObj.OutlookPosition);
            }
            if (g_GlobalObj.OutlookCompany != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Company1, g_GlobalObj.OutlookCompany);
            }
            if (g_GlobalObj.OutlookDepartment != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Department1, g_GlobalObj.OutlookDepartment);
            }
            if (g_GlobalObj.OutlookOffice_TEL1 != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Office_TEL1, g_GlobalObj.OutlookOffice_TEL1);
            }
            if (g_GlobalObj.OutlookOffice_TEL2 != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Office_TEL2, g_GlobalObj.OutlookOffice_TEL2);
            }
            if (g_GlobalObj.OutlookHome_TEL1 != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Home_TEL1, g_GlobalObj.OutlookHome_TEL1);
            }
            if (g_GlobalObj.OutlookHome_TEL2 != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Home_TEL2, g_GlobalObj.OutlookHome_TEL2);
            }
            if (g_GlobalObj.OutlookOther_TEL != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Other_TEL1, g_GlobalObj.OutlookOther_TEL);
            }
            if (g_GlobalObj.OutlookCompany_Main_TEL != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Company_Main_TEL1, g_GlobalObj.OutlookCompany_Main_TEL);
            }
            if (g_GlobalObj.OutlookPrimary_TEL != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Primary_TEL1, g_GlobalObj.OutlookPrimary_TEL);
            }
            if (g_GlobalObj.OutlookOffice_FAX != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Office_FAX1, g_GlobalObj.OutlookOffice_FAX);
            }
            if (g_GlobalObj.OutlookHome_FAX != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Home_FAX1, g_GlobalObj.OutlookHome_FAX);
            }
            if (g_GlobalObj.OutlookOther_FAX != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Other_FAX1, g_GlobalObj.OutlookOther_FAX);
            }
            if (g_GlobalObj.OutlookMobile != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Mobile1, g_GlobalObj.OutlookMobile);
            }
            if (g_GlobalObj.OutlookPager != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Pager1, g_GlobalObj.OutlookPager);
            }
            // Only the combined address value is tested for null, but the call writes the separate
            // street, city, state, zip and country parts, plus the stored charset cast to
            // WRECOG_CharSet.
            if (g_GlobalObj.OutlookOffice_Address != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetAddressFieldString(MiriVio.WCFieldID.Office_Address1, g_GlobalObj.OutlookOffice_Address_Street, g_GlobalObj.OutlookOffice_Address_City, g_GlobalObj.OutlookOffice_Address_State, g_GlobalObj.OutlookOffice_Address_Zip, g_GlobalObj.OutlookOffice_Address_Country, (MiriVio.WRECOG_CharSet)g_GlobalObj.OutlookOffice_Address_CharSet);
            }
            if (g_GlobalObj.OutlookHome_Address != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetAddressFieldString(MiriVio.WCFieldID.Home_Address1, g_GlobalObj.OutlookHome_Address_Street, g_GlobalObj.OutlookHome_Address_City, g_GlobalObj.OutlookHome_Address_State, g_GlobalObj.OutlookHome_Address_Zip, g_GlobalObj.OutlookHome_Address_Country, (MiriVio.WRECOG_CharSet)g_GlobalObj.OutlookHome_Address_CharSet);
            }
            if (g_GlobalObj.OutlookOther_Address != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetAddressFieldString(MiriVio.WCFieldID.Other_Address1, g_GlobalObj.OutlookOther_Address_Street, g_GlobalObj.OutlookOther_Address_City, g_GlobalObj.OutlookOther_Address_State, g_GlobalObj.OutlookOther_Address_Zip, g_GlobalObj.OutlookOther_Address_Country, (MiriVio.WRECOG_CharSet)g_GlobalObj.OutlookOther_Address_CharSet);
            }
            if (g_GlobalObj.OutlookOffice_Email1 != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Office_Email1, g_GlobalObj.OutlookOffice_Email1);
            }
            if (g_GlobalObj.OutlookOffice_Email2 != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Office_Email2, g_GlobalObj.OutlookOffice_Email2);
            }
            if (g_GlobalObj.OutlookOffice_Email3 != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Office_Email3, g_GlobalObj.OutlookOffice_Email3);
            }
            if (g_GlobalObj.OutlookOffice_Web != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Office_Web1, g_GlobalObj.OutlookOffice_Web);
            }
            // Nickname, spouse, dates and note use Global properties without the Outlook prefix,
            // but they are written to the same card.
            if (g_GlobalObj.NickName != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Nick_Name, g_GlobalObj.NickName);
            }
            if (g_GlobalObj.Spouse != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.SetFieldString(MiriVio.WCFieldID.Spouse, g_GlobalObj.Spouse);
            }
            // A date is written only when year, month and day are all non-null and non-empty. The
            // parts are joined and parsed with "yyyyMMdd". For example "1985", "07" and "04"
            // become "19850704", which parses to 4 July 1985. A month of "7" gives "198574", which
            // ParseExact rejects with a FormatException, so the parts must be a four-digit year
            // and zero-padded two-digit month and day.
            if (g_GlobalObj.Birthday_Year != null && g_GlobalObj.Birthday_Year.Length > 0 && g_GlobalObj.Birthday_Month != null &&
                g_GlobalObj.Birthday_Month.Length > 0 && g_GlobalObj.Birthday_Day != null && g_GlobalObj.Birthday_Day.Length > 0)
            {
                var year = g_GlobalObj.Birthday_Year + g_GlobalObj.Birthday_Month + g_GlobalObj.Birthday_Day;
                // The parsed date is stored back on Global as well as on the card.
                g_GlobalObj.Birthday = DateTime.ParseExact(year, "yyyyMMdd", CultureInfo.InvariantCulture);
                WMSystem.WSystem.GetSystem().RecogedCard.Birthday = g_GlobalObj.Birthday;
            }
            // Same rule as the birthday: all three parts must be present and together form a valid
            // yyyyMMdd date, or ParseExact throws.
            if (g_GlobalObj.Anniversary_Year != null && g_GlobalObj.Anniversary_Year.Length > 0 && g_GlobalObj.Anniversary_Month != null &&
                g_GlobalObj.Anniversary_Month.Length > 0 && g_GlobalObj.Anniversary_Day != null && g_GlobalObj.Anniversary_Day.Length > 0)
            {
                var year = g_GlobalObj.Anniversary_Year + g_GlobalObj.Anniversary_Month + g_GlobalObj.Anniversary_Day;
                g_GlobalObj.Anniversary = DateTime.ParseExact(year, "yyyyMMdd", CultureInfo.InvariantCulture);
                WMSystem.WSystem.GetSystem().RecogedCard.Anniversary = g_GlobalObj.Anniversary;
            }
            // Note is assigned through a property rather than SetFieldString, and as with the
            // other fields it is skipped when null.
            if (g_GlobalObj.Note != null)
            {
                WMSystem.WSystem.GetSystem().RecogedCard.Note = g_GlobalObj.Note;
            }
            DebugWriter.WriteLog("[WCEditToolBar]SaveEditContent()...done");
        }

        /// <summary>
        /// Builds the string converter for the current UI language and pushes the toolbar captions
        /// into the shared BindingObject, from where the XAML can bind to them.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //Convert Language
            langConvertion = new MLG_WCEXPRESS(WMSystem.WSystem.GetSystem().UILang);
            // The finish and cancel captions are read from the string table under fixed IDs, so
            // any change of UI language is reflected only when the control loads again.
            g_BindingObj.EDITDLG_TOOLBAR_FINISH = langConvertion.GetStringByID("IDS_UI_EDITDLG_TOOLBAR_FINISH");
            g_BindingObj.EDITDLG_TOOLBAR_CANCEL = langConvertion.GetStringByID("IDS_UI_EDITDLG_TOOLBAR_CANCEL");
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Raises every delegate registered through AddSetCleanRect.
            cleanRect();
        }

        /// <summary>
        /// 儲存初始化設定的相關內容
        /// </summary>
        private void SaveInitSetup()
        {
            DebugWriter.WriteLog("[WCEditToolBar]SaveInitSetup()...");
            //Init Setup
            var path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var init = new IniFile(path + "\\Sollano\\iScan2\\log\\Setup.ini");
            // Each panel is reached through its own static getter, so all four panels must be
            // registered before this runs; IsVisible reflects the panel's state at the moment OK
            // or Cancel is clicked.
            if (WCEditOutlookData.GetWCEditOutlookData().IsVisible)
            {
                init.IniWriteValue("EditPanel", "OutlookDlg", "true");
            }
            else
            {
                init.IniWriteValue("EditPanel", "OutlookDlg", "false");
            }
            if (WCEditNotUseData.GetWCEditNotUseData().IsVisible)
            {
                init.IniWriteValue("EditPanel", "NotUseDlg", "true");
            }
            else
            {
                init.IniWriteValue("EditPanel", "NotUseDlg", "false");
            }
            // The personal panel is recorded under "PersonalDlg" with the same true/false rule.
            if (WCEditPersonalData.GetWCEditPersonalData().IsVisible)
            {
                init.IniWriteValue("EditPanel", "PersonalDlg", "true");
            }
            else
            {
                init.IniWriteValue("EditPanel", "PersonalDlg", "false");
            }
            // The remark panel is recorded under "RemarkDlg"; all four writes happen on both the
            // OK and the Cancel path.
            if (WCEditRemark.GetRemark().IsVisible)
            {
                init.IniWriteValue("EditPanel", "RemarkDlg", "true");
            }
            else
            {
                init.IniWriteValue("EditPanel", "RemarkDlg", "false");
            }            
            DebugWriter.WriteLog("[WCEditToolBar]SaveInitSetup()...done");
        }

    }
}
