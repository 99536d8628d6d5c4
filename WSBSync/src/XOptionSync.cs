using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GoogleContactPlugin.GoogleContactImpl;
using WSBSystem;

namespace WSBSync
{
    /// <summary>
    /// Sync page of the options window: for each service that syncs, the rule that settles a card
    /// and a contact changed on both sides and a button that clears its sync map (the next sync
    /// then pairs nothing and adds each side to the other); for Google, background sync. Then, for
    /// each application, the other options that its setting enables: account, password, security
    /// token, database file, keep login, clear account, Outlook folder, duplicates, category
    /// information and import method, card images and, for Google, a check of the account.
    /// </summary>
    public class XOptionSync : WSOption
    {
        private readonly Dictionary<AppSetting, ComboBox> m_vRule = new Dictionary<AppSetting, ComboBox>();
        private readonly CheckBox m_chkBackground = new CheckBox() { Content = "Sync Google contacts in the background", Margin = new Thickness(0, 8, 0, 0) };
        private readonly SyncFuncSetting m_Sync = WSSystem.GetSystem().GetSyncSetting();
        private readonly List<Action> m_vApply = new List<Action>();
        private readonly HashSet<AppSetting> m_vApp = new HashSet<AppSetting>();

        public XOptionSync() : this(null)
        {
        }

        public XOptionSync(object lParam) : base(lParam)
        {
            UFuncID = OptionID.OPID_DATAEXCHANGE;
            OptionCaption = "Sync";
            StackPanel panel = new StackPanel() { Margin = new Thickness(8) };
            OptionUI = new UserControl() { Content = panel };
            if (m_Sync == null)
                return;
            RoutedEventHandler modified = (s, e) => WSSystem.GetSystem().GetEvent().NotifyOptionModify(this, OptionID.OPID_DATAEXCHANGE);
            for (int i = 0; i < m_Sync.Count; i++)
            {
                AppSetting app = m_Sync.GetByIdx(i);
                if (!app.IsSupportFunc(SNSupportFunc.SF_SYNC) || !app.IsEnableOpt(SNOpt.OP_CONFILTE))
                    continue;
                ComboBox rule = new ComboBox() { MinWidth = 180 };
                foreach (SNConfilteRule r in Enum.GetValues(typeof(SNConfilteRule)))
                    if (app.IsConfliteSupport(r))
                        rule.Items.Add(new ComboBoxItem() { Content = RuleText(r), Tag = r, IsSelected = r == app.CurrConfilteRule });
                rule.SelectionChanged += (s, e) => modified(s, e);
                Button clear = new Button() { Content = "Clear sync map", Margin = new Thickness(8, 0, 0, 0), IsEnabled = app.IsEnableOpt(SNOpt.OP_CLEARSYNCMAP) };
                clear.Click += (s, e) => app.DeleteSyncMapFile();
                StackPanel row = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 6) };
                row.Children.Add(rule);
                row.Children.Add(clear);
                panel.Children.Add(new TextBlock() { Text = app.FullName });
                panel.Children.Add(row);
                m_vRule[app] = rule;
            }
            if (m_Sync.GoogleSetting.IsEnableOpt(SNOpt.OP_SUPPORTBGSYNC))
            {
                m_chkBackground.IsChecked = m_Sync.GoogleSetting.IsBackGroundSync;
                m_chkBackground.Click += modified;
                panel.Children.Add(m_chkBackground);
            }
            for (int i = 0; i < m_Sync.Count; i++)
                AddOptions(panel, m_Sync.GetByIdx(i), modified);
        }

        private void AddOptions(StackPanel panel, AppSetting app, RoutedEventHandler modified)
        {
            StackPanel box = new StackPanel() { Margin = new Thickness(0, 2, 0, 6) };
            TextBox id = app.IsEnableOpt(SNOpt.OP_ID) ? Text(box, "Account", app.ID, v => app.ID = v, modified) : null;
            PasswordBox pw = null;
            if (app.IsEnableOpt(SNOpt.OP_PW))
            {
                box.Children.Add(new TextBlock() { Text = "Password" });
                box.Children.Add(pw = new PasswordBox() { Password = app.Password ?? "" });
                pw.PasswordChanged += (s, e) => modified(s, e);
                m_vApply.Add(() => app.Password = pw.Password);
            }
            if (app.IsEnableOpt(SNOpt.OP_SECTORKEN))
                Text(box, "Security token", app.Sectorken, v => app.Sectorken = v, modified);
            if (app.IsEnableOpt(SNOpt.OP_DBPATH))
                Text(box, "Database file", app.DBFilePath, v => app.DBFilePath = v, modified);
            if (app.IsEnableOpt(SNOpt.OP_ISKEEPLOGIN))
                Check(box, "Keep me signed in", app.IsKeepLogin, v => app.IsKeepLogin = v, modified);
            if (app.IsEnableOpt(SNOpt.OP_CLEARIDPW) && id != null && pw != null)
                Button(box, "Clear account and password", () => { id.Text = ""; pw.Password = ""; });
            if (app.IsEnableOpt(SNOpt.OP_VERTIFY_ACCOUNT) && id != null && pw != null)
                Button(box, "Verify account", () => MessageBox.Show(ParentWnd, new GoogleContactImpl().LogOn(id.Text, pw.Password)
                    ? "The account signs in." : "The account and password do not sign in.", app.FullName));
            if (app.IsEnableOpt(SNOpt.OP_SEL_OL_FOLDER))
            {
                TextBlock folder = new TextBlock() { Text = "Contacts folder: " + (app.OLFolderName ?? "default") };
                box.Children.Add(folder);
                Button(box, "Choose folder", () =>
                {
                    string strStore = app.OLStoreID ?? "", strEntry = app.OLEntryID ?? "", strName = app.OLFolderName ?? "";
                    WSBSyncAPP.WSAOutlookImp imp = new WSBSyncAPP.WSAOutlookImp();
                    if (!imp.Init(ref strStore, ref strEntry, ref strName) || !imp.SelectContactFolder(out strEntry, out strStore, out strName))
                        return;
                    folder.Text = "Contacts folder: " + strName;
                    m_vApply.Add(() => { app.OLStoreID = strStore; app.OLEntryID = strEntry; app.OLFolderName = strName; });
                    modified(folder, null);
                });
            }
            if (app.IsEnableOpt(SNOpt.OP_ISCHKDUPLICATE))
                Check(box, "Skip cards that are already in the project", app.IsCheckDuplicate, v => app.IsCheckDuplicate = v, modified);
            if (app.IsEnableOpt(SNOpt.OP_ISIMPORTCATEINFO))
                Check(box, "Import the categories", app.IsKeepCategoryInfo, v => app.IsKeepCategoryInfo = v, modified);
            if (app.IsEnableOpt(SNOpt.OP_SHOW_CATEGORY_IMP_METHOD))
            {
                ComboBox method = new ComboBox() { MinWidth = 180 };
                method.Items.Add(new ComboBoxItem() { Content = "Categories under their top category", Tag = DataExchangeUserSetting.CATEGORY_MERGE_METHOD.CMM_KEEP_ROOT });
                method.Items.Add(new ComboBoxItem() { Content = "Categories with their full path", Tag = DataExchangeUserSetting.CATEGORY_MERGE_METHOD.CMM_COMBINE });
                method.SelectedIndex = app.CategoryMergeMetohd == DataExchangeUserSetting.CATEGORY_MERGE_METHOD.CMM_KEEP_ROOT ? 0 : 1;
                method.SelectionChanged += (s, e) => modified(s, e);
                box.Children.Add(method);
                m_vApply.Add(() => app.CategoryMergeMetohd = (DataExchangeUserSetting.CATEGORY_MERGE_METHOD)((ComboBoxItem)method.SelectedItem).Tag);
            }
            if (app.IsEnableOpt(SNOpt.OP_EXPORT_IMAGE))
                Check(box, "Export the card images", app.IsExportImage, v => app.IsExportImage = v, modified);
            if (box.Children.Count == 0)
                return;
            panel.Children.Add(new TextBlock() { Text = app.FullName, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 8, 0, 0) });
            panel.Children.Add(box);
            m_vApp.Add(app);
        }

        private TextBox Text(StackPanel box, string strLabel, string strValue, Action<string> apply, RoutedEventHandler modified)
        {
            TextBox text = new TextBox() { Text = strValue ?? "" };
            text.TextChanged += (s, e) => modified(s, e);
            box.Children.Add(new TextBlock() { Text = strLabel });
            box.Children.Add(text);
            m_vApply.Add(() => apply(text.Text));
            return text;
        }

        private void Check(StackPanel box, string strLabel, bool bValue, Action<bool> apply, RoutedEventHandler modified)
        {
            CheckBox check = new CheckBox() { Content = strLabel, IsChecked = bValue, Margin = new Thickness(0, 4, 0, 0) };
            check.Click += modified;
            box.Children.Add(check);
            m_vApply.Add(() => apply(check.IsChecked == true));
        }

        private static void Button(StackPanel box, string strLabel, Action click)
        {
            Button button = new Button() { Content = strLabel, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 4, 0, 0) };
            button.Click += (s, e) => click();
            box.Children.Add(button);
        }

        private static string RuleText(SNConfilteRule rule)
        {
            switch (rule)
            {
                case SNConfilteRule.CR_APPWIN: return "When both changed, the contact wins";
                case SNConfilteRule.CR_WCWIN: return "When both changed, the card wins";
                default: return "When both changed, the newer wins";
            }
        }

        public override void OnApply()
        {
            if (m_Sync == null)
                return;
            foreach (KeyValuePair<AppSetting, ComboBox> rule in m_vRule)
            {
                if (rule.Value.SelectedItem is ComboBoxItem item)
                    rule.Key.CurrConfilteRule = (SNConfilteRule)item.Tag;
                if (rule.Key == m_Sync.GoogleSetting && m_chkBackground.Parent != null)
                    m_Sync.GoogleSetting.IsBackGroundSync = m_chkBackground.IsChecked == true;
                m_vApp.Add(rule.Key);
            }
            foreach (Action apply in m_vApply)
                apply();
            foreach (AppSetting app in m_vApp)
                app.SaveToFile();
            // The main window starts or stops the background sync's timer by the new setting.
            WSSystem.GetSystem().GetCommand().RunCheckGoogleSyncEnable();
        }

        public override void OnOK()
        {
            OnApply();
        }

        /// <summary>The settings' defaults: the newer side wins, no background sync.</summary>
        public override void OnDefault()
        {
            foreach (ComboBox rule in m_vRule.Values)
                foreach (ComboBoxItem item in rule.Items)
                    item.IsSelected = (SNConfilteRule)item.Tag == SNConfilteRule.CR_BYDATE;
            m_chkBackground.IsChecked = false;
            IsModify = true;
        }
    }
}
