using System;
using System.Windows;
using System.Windows.Controls;
using MiriVio;
using WSBGlobal;
using WSBSystem;

namespace WSAScanWzd
{
    /// <summary>
    /// Scan page of the options window: scan mode and the automatic scan and recognition switches
    /// that the scan wizard reads from the project's Scan.setting store. It stands in the
    /// recognition page's place, so it also holds the project's Chinese output and first caption.
    /// </summary>
    public class XOptionScan : WSOption
    {
        MLG_WSASCAN m_Mlg = new MLG_WSASCAN();
        RadioButton radioSingle = new RadioButton();
        RadioButton radioDouble = new RadioButton();
        CheckBox chkAutoScan = new CheckBox();
        CheckBox chkAutoRecog = new CheckBox();
        ComboBox cbChineseOpt = new ComboBox() { Margin = new Thickness(0, 4, 0, 4) };
        CheckBox chkFirstCaption = new CheckBox();

        public XOptionScan(object lparam) : base(lparam)
        {
            this.UFuncID = OptionID.OPID_RECOG;
            this.OptionCaption = m_Mlg[MLG_WSASCAN.strID.ID_SCAN.ToString()];
            radioSingle.Content = m_Mlg[MLG_WSASCAN.strID.ID_SINGLE_SIDE.ToString()];
            radioDouble.Content = m_Mlg[MLG_WSASCAN.strID.ID_DOUBLE_SIDE.ToString()];
            chkAutoScan.Content = m_Mlg[MLG_WSASCAN.strID.ID_AUTO_DETECT.ToString()];
            chkAutoRecog.Content = m_Mlg[MLG_WSASCAN.strID.ID_SCAN_AND_RECOG.ToString()];
            // WOPTIONDLG.MLG: 11 Chinese output, 14 first caption
            chkFirstCaption.Content = WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", 14);
            foreach (WRECOG_CharSet charSet in new[] { WRECOG_CharSet.PP_CHARSET_CHINESE_TRADITIONAL, WRECOG_CharSet.PP_CHARSET_CHINESE_SIMPLIFIED })
                cbChineseOpt.Items.Add(new WSCharSet() { uID = charSet, Name = WSSystem.GetSystem().GetUIString("WSBLANGUAGE.MLG", MLG_WSBLANGUAGE.GetIDByString(charSet.ToString())) });
            StackPanel panel = new StackPanel() { Margin = new Thickness(8) };
            panel.Children.Add(new TextBlock() { Text = m_Mlg[MLG_WSASCAN.strID.ID_SCAN_MODE.ToString()] });
            foreach (Control c in new Control[] { radioSingle, radioDouble, chkAutoScan, chkAutoRecog })
            {
                c.Margin = new Thickness(0, 4, 0, 4);
                panel.Children.Add(c);
            }
            panel.Children.Add(new TextBlock() { Text = WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", 11) });
            panel.Children.Add(cbChineseOpt);
            panel.Children.Add(chkFirstCaption);
            this.OptionUI = new UserControl() { Content = panel };

            radioSingle.IsChecked = !ReadSetting("DoubleSide", false);
            radioDouble.IsChecked = !radioSingle.IsChecked;
            chkAutoScan.IsChecked = ReadSetting("IsAutoScan", true);
            chkAutoRecog.IsChecked = ReadSetting("IsAutoRecog", true);
            WCProject project = WSSystem.GetSystem().GetCurrProject();
            cbChineseOpt.SelectedIndex = project.ChineseOutput == WRECOG_CharSet.PP_CHARSET_CHINESE_SIMPLIFIED ? 1 : 0;
            chkFirstCaption.IsChecked = project.IsFirstCaption;
            RoutedEventHandler modified = (s, e) => WSSystem.GetSystem().GetEvent().NotifyOptionModify(this, UFuncID);
            radioSingle.Checked += modified;
            radioDouble.Checked += modified;
            chkAutoScan.Click += modified;
            chkAutoRecog.Click += modified;
            chkFirstCaption.Click += modified;
            cbChineseOpt.SelectionChanged += (s, e) => modified(s, e);
        }

        private static bool ReadSetting(string strKey, bool bDefault)
        {
            string str;
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("Scan.setting", "Scan", strKey, out str);
            bool value;
            return Boolean.TryParse(str, out value) ? value : bDefault;
        }

        public override void OnApply()
        {
            WCProject project = WSSystem.GetSystem().GetCurrProject();
            project.SetSettingValue("Scan.setting", "Scan", "IsAutoScan", (chkAutoScan.IsChecked == true).ToString());
            project.SetSettingValue("Scan.setting", "Scan", "DoubleSide", (radioDouble.IsChecked == true).ToString());
            project.SetSettingValue("Scan.setting", "Scan", "IsAutoRecog", (chkAutoRecog.IsChecked == true).ToString());
            project.ScanSide = radioDouble.IsChecked == true ? WSBScan.ScanSide.SS_DOUBLE : WSBScan.ScanSide.SS_SINGLE;
            project.ChineseOutput = ((WSCharSet)cbChineseOpt.SelectedItem).uID;
            project.IsFirstCaption = chkFirstCaption.IsChecked == true;
        }

        public override void OnOK()
        {
            OnApply();
        }

        /// <summary>
        /// The wizard's defaults: single side, automatic scan and recognition on.
        /// </summary>
        public override void OnDefault()
        {
            radioSingle.IsChecked = true;
            chkAutoScan.IsChecked = true;
            chkAutoRecog.IsChecked = true;
            IsModify = true;
        }
    }
}
