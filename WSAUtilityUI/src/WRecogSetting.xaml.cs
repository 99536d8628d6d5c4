/*
 * Edits the recognition settings of the current project: front and back languages, Chinese output
 * script and the first-caption flag. On load it fills both language combo boxes from
 * GetKernelSet(true), selects the project's stored values and falls back to the first entry. The
 * change handlers report a modified recognition option unless loading is still in progress. Apply
 * and OK both call SaveSetting, which writes the selected items' uID values and the checkbox state
 * straight into the current project.
 */
using System.Windows;
using System.Windows.Controls;
using WSBGlobal;
using MiriVio;
using WSBSystem;

namespace WSAUtilityUI
{
    /// <summary>
    /// Interaction logic for RecogSettingUI.xaml
    /// </summary>
    public partial class WRecogSettingUI : UserControl
    {
        public WRecogSettingUI(object lParam)
        {
            InitializeComponent();
        }

        MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();

        public MLG_WOPTIONDLG Text
        {
            get { return m_Mlg; }
        }
        public string GetString(MLG_WOPTIONDLG.strID sID)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
                return WSBSystem.WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", sID.GetHashCode());
            return "";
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
        private WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }
        //Save and apply options
        private void SaveSetting()
        {
            // Each combo item is a WSCharSet, so the selected item is cast back to read its uID.
            GetSystem().GetCurrProject().LangFront = GetCharSet(true);
            GetSystem().GetCurrProject().LangBack = GetCharSet(false);
            GetSystem().GetCurrProject().IsFirstCaption = (bool)cbFirstCaption.IsChecked;
            GetSystem().GetCurrProject().ChineseOutput = ((MiriVio.WSCharSet)cbChineseOpt.SelectedItem).uID;
        }
        private WRECOG_CharSet GetCharSet(bool bFront)
        {
            if(bFront)
                return ((WSCharSet)cbFront.SelectedItem).uID;
            else
                return ((WSCharSet)cbBack.SelectedItem).uID;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Set before filling the lists, because adding items and setting SelectedIndex or
            // IsChecked fire the change handlers below. The flag keeps these programmatic changes
            // from marking the option as modified.
            IsLoading = true;
            // Both lists get the same kernel language set, so an index means the same language in
            // either box. If a stored language matches more than one entry, the last match wins.
            for (int i = 0; i < GetSystem().GetKernelSet(true).LangCount;i++)
            {
                cbFront.Items.Add(GetSystem().GetKernelSet(true)[i]);
                cbBack.Items.Add(GetSystem().GetKernelSet(true)[i]);

                if((GetSystem().GetCurrProject().LangFront) == GetSystem().GetKernelSet(true)[i].uID)
                {
                    cbFront.SelectedIndex = i;
                }

                if ((GetSystem().GetCurrProject().LangBack) == GetSystem().GetKernelSet(true)[i].uID)
                {
                    cbBack.SelectedIndex = i;
                }
            }
            // A stored language missing from the kernel set leaves the index at -1, so the first
            // language is shown instead.
            if(cbFront.SelectedIndex<0)
                cbFront.SelectedIndex = 0;

            if(cbBack.SelectedIndex<0)
                cbBack.SelectedIndex = 0;
          
            WSCharSet ChS = new WSCharSet();
            ChS.uID = WRECOG_CharSet.PP_CHARSET_CHINESE_SIMPLIFIED;
            ChS.Name = GetSystem().GetUIString("WSBLANGUAGE.MLG",MLG_WSBLANGUAGE.GetIDByString(ChS.uID.ToString()));
            
            WSCharSet ChT = new WSCharSet();
            ChT.uID = WRECOG_CharSet.PP_CHARSET_CHINESE_TRADITIONAL;
            ChT.Name = GetSystem().GetUIString("WSBLANGUAGE.MLG", MLG_WSBLANGUAGE.GetIDByString(ChT.uID.ToString()));
            // Traditional is added first, so index 0 is Traditional and index 1 is Simplified. Any
            // stored ChineseOutput other than Simplified therefore shows Traditional.
            cbChineseOpt.Items.Add(ChT);
            cbChineseOpt.Items.Add(ChS);
            if (GetSystem().GetCurrProject().ChineseOutput == WRECOG_CharSet.PP_CHARSET_CHINESE_SIMPLIFIED)
                cbChineseOpt.SelectedIndex = 1;
            else
                cbChineseOpt.SelectedIndex = 0;


            cbFirstCaption.IsChecked = GetSystem().GetCurrProject().IsFirstCaption;

            IsLoading = false;
        }
        /// <summary>
        /// True only while UserControl_Loaded runs; every change handler below checks it.
        /// </summary>
        bool IsLoading = false;
        private void cbFront_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_RECOG);
        }

        private void cbBack_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_RECOG);
        }

        private void cbChineseOpt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_RECOG);
        }

        /// <summary>
        /// Checked and Unchecked are both handled, so toggling the box either way marks the
        /// recognition option modified.
        /// </summary>
        private void cbFirstCaption_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_RECOG);
        }

        private void cbFirstCaption_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoading)
                GetSystem().GetEvent().NotifyOptionModify(sender, OptionID.OPID_RECOG);
        }
    }
}
