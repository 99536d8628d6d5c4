/*
 * A WPF dialog that reads and writes the Chinese output settings in ScanWizard.pni, stored under
 * the user's local application data folder. On load it fills the shared BindingObject with
 * localized labels. Initial then reads ChineseOutputCode and bUseHK and checks the matching radio
 * buttons. OK writes the checked choices back and closes; Cancel closes without writing. If the
 * file does not exist, nothing is read or written, and the radio buttons keep their XAML state.
 */
using System;
using System.IO;
using System.Windows;
using BindingObject = WCExpress.BindingObject;
using PPIni = WCExpress.PPIni;

namespace WCExpress.Dialog
{
    /// <summary>
    /// ChineseOption.xaml 的互動邏輯
    /// </summary>
    public partial class ChineseOption : Window
    {
        private MLG_WCEXPRESS langConvertion;
        /// <summary>
        /// IsChecked is a nullable bool, so reading Value throws if a button's state is null.
        /// </summary>
        private bool IsUseCHT { get { return this.ChtRadioBtn.IsChecked.Value; } }
        private bool IsUseCHS { get { return this.ChsRadioBtn.IsChecked.Value; } }
        private bool IsUseCHT_HK { get { return this.ChtHKRadioBtn.IsChecked.Value; } }
        private BindingObject g_BindingObj = (BindingObject)Application.Current.FindResource("BindingObject");

        public ChineseOption()
        {
            InitializeComponent();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            DebugWriter.WriteLog("[ChineseOption]OKBtn_Click()...");
            // The same path is built in Initial, so both methods must point at the same profile
            // file.
            string logPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Sollano\iScan2\log\ScanWizard.pni";
            if (File.Exists(logPath))
            {
                PPIni ppIni = new PPIni();
                // CHT writes "404" and CHS writes "804". If neither is checked, ChineseOutputCode
                // is left unchanged.
                if (IsUseCHT)
                {
                    ppIni.SetProfileValue("ScannerWizard", "ChineseOutputCode", "404", logPath);
                }
                if (IsUseCHS)
                {
                    ppIni.SetProfileValue("ScannerWizard", "ChineseOutputCode", "804", logPath);
                }
                // bUseHK is written on every save, as "True" or "False".
                if (IsUseCHT_HK)
                {
                    ppIni.SetProfileValue("ScannerWizard", "bUseHK", "True", logPath);
                }
                else
                {
                    ppIni.SetProfileValue("ScannerWizard", "bUseHK", "False", logPath);
                }
            }
            DebugWriter.WriteLog("[ChineseOption]OKBtn_Click()...done");
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DebugWriter.WriteLog("[ChineseOption]Window_Loaded()...");
            langConvertion = new MLG_WCEXPRESS(WMSystem.WSystem.GetSystem().UILang);
            g_BindingObj.CHINESEOPTION_TITLE = langConvertion.GetStringByID("IDS_UI_MAIN_CHINESE_OPTION");
            g_BindingObj.CHINESEOPTION_OUTPUT = langConvertion.GetStringByID("IDS_UI_CHINESEOPTION_OUTPUT");
            g_BindingObj.CHINESEOPTION_CHT_TW = langConvertion.GetStringByID("IDS_UI_CHINESEOPTION_CHT_TW");
            g_BindingObj.CHINESEOPTION_CHS = langConvertion.GetStringByID("IDS_UI_CHINESEOPTION_CHS");
            g_BindingObj.CHINESEOPTION_WITH_HK = langConvertion.GetStringByID("IDS_UI_CHINESEOPTION_WITH_HK");
            g_BindingObj.CHINESEOPTION_CHT_HK = langConvertion.GetStringByID("IDS_UI_CHINESEOPTION_CHT_HK");
            g_BindingObj.CONFIRM = langConvertion.GetStringByID("IDS_UI_CHINESEOPTION_CONFIRM");
            g_BindingObj.CANCEL = langConvertion.GetStringByID("IDS_UI_CHINESEOPTION_CANCEL");
            Initial();
            DebugWriter.WriteLog("[ChineseOption]Window_Loaded()...done");
        }

        private void Initial()
        {
            DebugWriter.WriteLog("[ChineseOption]Initial()...");
            string logPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Sollano\iScan2\log\ScanWizard.pni";
            if (File.Exists(logPath))
            {
                PPIni ppIni = new PPIni();
                // Both values start empty, so a key that is missing from the file is caught by the
                // defaults below.
                string chineseType = "", bUseHK = "";
                ppIni.GetProfileValue("ScannerWizard", "ChineseOutputCode", ref chineseType, logPath);
                ppIni.GetProfileValue("ScannerWizard", "bUseHK", ref bUseHK, logPath);
                // Missing or empty values fall back to "404" and "false".
                if (string.IsNullOrEmpty(chineseType))
                {
                    chineseType = "404"; // CHT
                }
                if (string.IsNullOrEmpty(bUseHK))
                {
                    bUseHK = "false";
                }
                // Newlines are removed before comparing. bUseHK is lowercased so that the "True"
                // written by OKBtn_Click matches "true".
                chineseType = chineseType.Replace("\n", "");
                bUseHK = bUseHK.Replace("\n", "");
                bUseHK = bUseHK.ToLower();
                // Any code other than "404", for example "804" or an unknown "123", selects the
                // simplified button.
                if (chineseType == "404")
                {
                    this.ChtRadioBtn.IsChecked = true;
                }
                else
                {
                    this.ChsRadioBtn.IsChecked = true;
                }

                // A value other than "true" unchecks nothing, so the HK button keeps whatever
                // state it already had.
                if(bUseHK == "true")
                {
                    this.ChtHKRadioBtn.IsChecked = true;
                }
            }
            DebugWriter.WriteLog("[ChineseOption]Initial()...done");
        }
    }
}
