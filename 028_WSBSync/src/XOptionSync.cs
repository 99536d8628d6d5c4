using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WSBSystem;

namespace WSBSync
{
    /// <summary>
    /// Sync page of the options window: for each service that syncs, the rule that settles a card
    /// and a contact changed on both sides and a button that clears its sync map (the next sync
    /// then pairs nothing and adds each side to the other); for Google, background sync.
    /// </summary>
    public class XOptionSync : WSOption
    {
        private readonly Dictionary<AppSetting, ComboBox> m_vRule = new Dictionary<AppSetting, ComboBox>();
        private readonly CheckBox m_chkBackground = new CheckBox() { Content = "Sync Google contacts in the background", Margin = new Thickness(0, 8, 0, 0) };
        private readonly SyncFuncSetting m_Sync = WSSystem.GetSystem().GetSyncSetting();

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
                rule.Key.SaveToFile();
            }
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
