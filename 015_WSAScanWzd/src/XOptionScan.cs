using System;
using System.Windows;
using System.Windows.Controls;
using WSBSystem;

namespace WSAScanWzd
{
    /// <summary>
    /// Scan page of the options window: scan mode and the automatic scan and recognition switches
    /// that the scan wizard reads from the project's Scan.setting store.
    /// </summary>
    public class XOptionScan : WSOption
    {
        MLG_WSASCAN m_Mlg = new MLG_WSASCAN();
        RadioButton radioSingle = new RadioButton();
        RadioButton radioDouble = new RadioButton();
        CheckBox chkAutoScan = new CheckBox();
        CheckBox chkAutoRecog = new CheckBox();

        public XOptionScan(object lparam) : base(lparam)
        {
            this.UFuncID = OptionID.OPID_SCAN;
            this.OptionCaption = m_Mlg[MLG_WSASCAN.strID.ID_SCAN.ToString()];
            radioSingle.Content = m_Mlg[MLG_WSASCAN.strID.ID_SINGLE_SIDE.ToString()];
            radioDouble.Content = m_Mlg[MLG_WSASCAN.strID.ID_DOUBLE_SIDE.ToString()];
            chkAutoScan.Content = m_Mlg[MLG_WSASCAN.strID.ID_AUTO_DETECT.ToString()];
            chkAutoRecog.Content = m_Mlg[MLG_WSASCAN.strID.ID_SCAN_AND_RECOG.ToString()];
            StackPanel panel = new StackPanel() { Margin = new Thickness(8) };
            panel.Children.Add(new TextBlock() { Text = m_Mlg[MLG_WSASCAN.strID.ID_SCAN_MODE.ToString()] });
            foreach (Control c in new Control[] { radioSingle, radioDouble, chkAutoScan, chkAutoRecog })
            {
                c.Margin = new Thickness(0, 4, 0, 4);
                panel.Children.Add(c);
            }
            this.OptionUI = new UserControl() { Content = panel };

            radioSingle.IsChecked = !ReadSetting("DoubleSide", false);
            radioDouble.IsChecked = !radioSingle.IsChecked;
            chkAutoScan.IsChecked = ReadSetting("IsAutoScan", true);
            chkAutoRecog.IsChecked = ReadSetting("IsAutoRecog", true);
            RoutedEventHandler modified = (s, e) => WSSystem.GetSystem().GetEvent().NotifyOptionModify(this, OptionID.OPID_SCAN);
            radioSingle.Checked += modified;
            radioDouble.Checked += modified;
            chkAutoScan.Click += modified;
            chkAutoRecog.Click += modified;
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
