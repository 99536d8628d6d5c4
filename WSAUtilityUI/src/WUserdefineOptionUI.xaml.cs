/*
 * Lets the user edit a project's user-defined fields, each with a name, a keyword and a
 * recognition mode, and save them back to the project settings. On load, the control copies the
 * project's entries into a combo box, which then serves as the working list. The add, update and
 * delete buttons change only those copies, and SaveSetting rebuilds the project's entries from the
 * combo box. A pending new entry is tracked in m_curNew until it is committed by Update or
 * discarded when another entry is selected. WUserDefineOption wraps the control as an option page
 * and forwards the Apply, OK and Default actions to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using MiriVio;
using WSBSystem;
using WSBUtility;

namespace WSAUtilityUI
{
    /// <summary>
    /// WUserdefineOptionUI.xaml 的互動邏輯
    /// </summary>
    public partial class WUserdefineOptionUI : UserControl
	{
        /// <summary>
        /// Holds a clone of every user define in the project settings, valid or not, filled on each
        /// Loaded.
        /// </summary>
        List<WCUserDefine> m_rList = new List<WCUserDefine>();
        /// <summary>
        /// The entry just created by Add New and not yet committed; null when no new entry is
        /// pending.
        /// </summary>
        WCUserDefine m_curNew = null;

        MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();
        public WUserdefineOptionUI(object lParam)
            
		{
			InitializeComponent();
		}

        public MLG_WOPTIONDLG Text { get { return m_Mlg; } }
        /// <summary>
        /// Looks up a localized string by numeric ID in the "WOPTIONDLG.MLG" table, or returns an
        /// empty string when no system instance exists.
        /// </summary>
        public string GetString(MLG_WOPTIONDLG.strID sID)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
                return WSBSystem.WSSystem.GetSystem().GetUIString( "WOPTIONDLG.MLG", (int)sID);
            return "";
	    }

        WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        WCProjectSetting GetProjectSetting()
        {
            return GetSystem().GetCurrProject().GetProjectSetting();
        }
               
        /// <summary>
        /// Fills the lists from the project settings each time the control is loaded, so earlier
        /// edits that were never saved are dropped.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            m_rList.Clear();
            cbUsdefine.Items.Clear();
            for (int i = 0; i < GetProjectSetting().UserDefineCount; i++)
            {
                // Cloning means combo edits do not touch the project settings until SaveSetting
                // writes them back.
                WCUserDefine define = GetProjectSetting().GetUserDefineByIdx(i).Clone();
                m_rList.Add(define);
                // Invalid entries are kept in m_rList but are not shown, so they cannot be edited
                // or saved from this page.
                if (define.IsValidate())
                {
                    cbUsdefine.Items.Add(define);
                }
            }
            if (GetSystem() != null)
            {
                // Removing the handler before adding it keeps a single subscription when Loaded
                // fires more than once.
                GetSystem().GetEvent().OnCurrProjectChange -= new WSEvent.EventProjectChange(WUserdefineOptionUI_OnCurrProjectChange);
                GetSystem().GetEvent().OnCurrProjectChange += new WSEvent.EventProjectChange(WUserdefineOptionUI_OnCurrProjectChange);
            }
            CheckAddable();
        }

        /// <summary>
        /// When the current project changes, broadcasts the new project's valid user defines so
        /// listeners can refresh; nothing is sent if no project is open.
        /// </summary>
        void WUserdefineOptionUI_OnCurrProjectChange(object sender, ProjectChangeEventArgs e)
        {
            WSSystem.GetSystem().WriteLog("Main", LOG_LEVEL.DEBUG, "project change WUserdefineOptionUI_OnCurrProjectChange s");
            
            if(GetSystem().GetCurrProject() != null) {
                GetSystem().GetEvent().NotifyUserDefineModify(null, GetSystem().GetCurrProject().GetProjectSetting().GetValidateUserDefine());
            }
            
            WSSystem.GetSystem().WriteLog("Main", LOG_LEVEL.DEBUG, "project change WUserdefineOptionUI_OnCurrProjectChange e");
            
        }

        public void OnBtnApply()
        {
            SaveSetting();
        }

        public void OnBtnOK()
        {
            SaveSetting();
        }

        public void OnBtnDefault()
        {
           
        }

        /// <summary>
        /// Replaces the project's user defines with exactly the combo box items, in their order,
        /// and then persists them.
        /// </summary>
        void SaveSetting()
        {
            GetProjectSetting().ResetUserDefine();
            foreach (WCUserDefine i in cbUsdefine.Items)
            {
                GetProjectSetting().UpdateUserDefine(i.FieldID, i.Key, i.Name, i.UserFor);
            }
            GetProjectSetting().SaveUserdefine();
        }

        WCUserDefine GetCurrUserDefine()
        {
            if (cbUsdefine.SelectedItem != null)
            {
                WCUserDefine define = cbUsdefine.SelectedItem as WCUserDefine;
                return define;
            }
            return null;
        }
        
        /// <summary>
        /// Maps the check box and charset index to a mode: checked with index 0 gives UD_ASIA,
        /// checked with index 1 gives UD_ALPHA, and unchecked or any other index (such as -1) gives
        /// UD_UNRECOG.
        /// </summary>
        WCUDUserfor GetCurUsefor()
        {
            if (cbRecog.IsChecked == true)
            {
                switch (cbCharset.SelectedIndex)
                {
                    case 0:
                        return WCUDUserfor.UD_ASIA;
                    case 1:
                        return WCUDUserfor.UD_ALPHA;
                }
            }
            return WCUDUserfor.UD_UNRECOG;
        }

        /// <summary>
        /// Reverse of GetCurUsefor; for UD_UNRECOG the charset selection is left unchanged, and any
        /// other value changes nothing.
        /// </summary>
        void SetUserFor(WCUDUserfor userfor)
        {
            switch(userfor)
            {
                case WCUDUserfor.UD_ASIA:
                    cbRecog.IsChecked = true;
                    cbCharset.SelectedIndex = 0;
                    tbKey.IsEnabled = true;
                    break;
                case WCUDUserfor.UD_ALPHA:
                    cbRecog.IsChecked = true;
                    cbCharset.SelectedIndex = 1;
                    tbKey.IsEnabled = true;
                    break;
                case WCUDUserfor.UD_UNRECOG:
                    cbRecog.IsChecked = false;
                    tbKey.IsEnabled = false;
                    break;
            }

        }

        /// <summary>
        /// Loads the selected entry into the editors. When Add New selects its item, m_curNew is
        /// still null, so the normal branch runs; the else branch runs only when the user moves
        /// away from a pending new entry.
        /// </summary>
        private void cbUsdefine_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (GetCurrUserDefine() != null)
            {
                tbKey.IsEnabled = true;
                tbName.IsEnabled = true;
                cbRecog.IsEnabled = true;
                if(m_curNew == null) {
                    // normal change
                    tbName.Text = GetCurrUserDefine().Name;
                    tbKey.Text = GetCurrUserDefine().Key;
                    SetUserFor(GetCurrUserDefine().UserFor);
                }
                else {
                    // new user defined change other field
                    tbName.Text = GetCurrUserDefine().Name;
                    tbKey.Text = GetCurrUserDefine().Key;
                    SetUserFor(GetCurrUserDefine().UserFor);
                    // Discards the uncommitted new entry, which frees its slot for the next Add
                    // New.
                    cbUsdefine.Items.Remove(m_curNew);
                    m_curNew = null;
                }
                btnUpdate.IsEnabled = true;
                btnDel.IsEnabled = true;
            }
        }

        /// <summary>
        /// Validates the editor text, shows a message for an empty keyword or name, and on success
        /// writes the values into the selected combo item.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            switch (WCUserDefine.CheckValidate(tbName.Text, tbKey.Text, GetCurUsefor()))
            {
                case ValidateUsefor.VUFKEYEMPTY :
                    GetSystem().ShowMessageBox(GetString(MLG_WOPTIONDLG.strID.ID_KEYWORD_NESSARY), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                    break;
                case ValidateUsefor.VUFNAMEEMPTY:
                    GetSystem().ShowMessageBox(GetString(MLG_WOPTIONDLG.strID.ID_NAME_NESSARY), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                    break;
                case ValidateUsefor.VUFSUCCESS:
                    if (GetCurrUserDefine() != null)
                    {
                        
                        if(m_curNew == null) {
                            // normal change
                            GetCurrUserDefine().Update(tbName.Text, tbKey.Text,  GetCurUsefor());
                            // Refresh redraws the combo box so it shows the updated name.
                            cbUsdefine.Items.Refresh();
                        }
                            
                        else {
                            // new user defined change other field
                            GetCurrUserDefine().Update(tbName.Text, tbKey.Text, GetCurUsefor());
                            cbUsdefine.Items.Refresh();
                            // Clearing m_curNew commits the new entry, so later selection changes
                            // keep it.
                            m_curNew = null;
                        }
                    }
                    // Notifies listeners on success even if nothing was selected.
                    GetSystem().GetEvent().NotifyOptionModify(this, OptionID.OPID_USERDEFINE);
                    break;
            }
        }

        void CheckAddable()
        {
            // Add New is disabled once the combo box holds 16 items, which matches the 16 slots
            // searched in btnAddNew_Click.
            if (cbUsdefine.Items.Count >= 16)
                btnAddNew.IsEnabled = false;
            else
                btnAddNew.IsEnabled = true;
        }



        /// <summary>
        /// Creates a temporary entry in the lowest free slot from 0 to 15 and selects it for
        /// editing.
        /// </summary>
        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            tbName.IsEnabled = true;
            tbKey.IsEnabled = true;
            cbRecog.IsEnabled = true;

            // find not exist field_id
            WCUserDefine define = new WCUserDefine();
            int n = -1;
            for (int i = 0; i < 16; i++)
            {
                bool f = false;
                foreach (WCUserDefine k in cbUsdefine.Items)
                {
                    if (k.IsValidate())
                    {
                        // A slot index is the field's category ID minus 48. For example, if valid
                        // items use categories 48 and 49, slots 0 and 1 are taken, n becomes 2,
                        // and the new field ID uses category 50 with sub-ID 0.
                        WCFieldCateID field_cate = WSField.GetCateID(k.FieldID);
                        int field_cate_id = (int)field_cate - 48;
                        if (i == field_cate_id)
                        {
                            f = true;
                            break;
                        }
                    }
                }
                // Stops at the first slot that no valid item uses, so gaps left by deletions are
                // reused first.
                if(!f) {
                    n = i;
                    break;
                }
            }
            if (n >= 0)
            {
                define.FieldID = WSField.GetFieldID((WCFieldCateID)(48 + n), 0);
                define.IsTemp = true;
                define.UserFor = WCUDUserfor.UD_UNRECOG;
                cbUsdefine.Items.Add(define);
                cbUsdefine.SelectedItem = define;
                m_curNew = define;
            }
            else
            {
                // Reached when all 16 slots are taken by valid items.
                GetSystem().ShowMessageBox("欄位已滿,無法再新增", MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
            }
            
            CheckAddable();
            
        }

        /// <summary>
        /// Removes the selected entry and keeps a nearby selection: the same index if it still
        /// exists, otherwise the last item. For example, deleting index 2 of 3 items leaves 2
        /// items, so index 1 is selected.
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            WCUserDefine currDefine = GetCurrUserDefine();
            // The index is read before removal because removing the item clears the selection.
            int k = cbUsdefine.SelectedIndex;
            if (currDefine != null)
            {
                
                cbUsdefine.Items.Remove(currDefine);
                tbName.Text = "";
            }

            if (k >= 0)
            {
                if (k < cbUsdefine.Items.Count)
                {
                    cbUsdefine.SelectedIndex = k;
                }
                else
                {
                    if (cbUsdefine.Items.Count > 0)
                    {
                        cbUsdefine.SelectedIndex = cbUsdefine.Items.Count - 1;
                    }
                }
            }
            CheckAddable();
            GetSystem().GetEvent().NotifyOptionModify( this, OptionID.OPID_USERDEFINE);

        }

        /// <summary>
        /// Enabling recognition unlocks the keyword box and charset choice, which GetCurUsefor
        /// reads.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            tbKey.IsEnabled = true;
            cbCharset.IsEnabled = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            tbKey.IsEnabled = false;
            cbCharset.IsEnabled = false;
        }

        /// <summary>
        /// Shows the selected charset item's content as the tooltip, for example when the text is
        /// too wide for the box.
        /// </summary>
        private void cbCharset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(cbCharset.SelectedItem != null) {
                ComboBoxItem item = (ComboBoxItem)cbCharset.SelectedItem;
                cbCharset.ToolTip = item.Content;
            }
        }
    }

    /// <summary>
    /// Exposes the user-define editor as an option page, with the caption and ID that identify it
    /// as OPID_USERDEFINE.
    /// </summary>
    public class WUserDefineOption : WSOption
    {
        WUserdefineOptionUI m_SettingUI = null;

        public WUserDefineOption(object lparam)
            : base(lparam)
        {
            m_SettingUI = new WUserdefineOptionUI(lParam);
            OptionUI = m_SettingUI;
            OptionCaption = GetString( MLG_WOPTIONDLG.strID.ID_USERDEFINE);
            
            UFuncID = WSBSystem.OptionID.OPID_USERDEFINE;
        }

        /// <summary>
        /// This constructor sets only the caption; it creates no editor control.
        /// </summary>
        public WUserDefineOption()
            : base()
        {
            OptionCaption = GetString(MLG_WOPTIONDLG.strID.ID_USERDEFINE);
        }

        MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();
        public MLG_WOPTIONDLG Text { get { return m_Mlg; } }
        public string GetString(MLG_WOPTIONDLG.strID sID)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
                return WSBSystem.WSSystem.GetSystem().GetUIString( "WOPTIONDLG.MLG", (int)sID);
            return "";
        }

        /// <summary>
        /// Apply and OK both save the combo box items to the project through SaveSetting.
        /// </summary>
        public override void OnApply()
        {
            m_SettingUI.OnBtnApply();
        }

        public override void OnOK()
        {
            m_SettingUI.OnBtnOK();
        }

        public override void OnDefault()
        {
            m_SettingUI.OnBtnDefault();
        }
    }
}
