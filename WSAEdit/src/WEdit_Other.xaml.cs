using System.Windows;
using System.Windows.Controls;
using MiriVio;

namespace WSAEdit
{
    /// <summary>
    /// Other data of the card: its corporation number.
    /// </summary>
    public partial class WEdit_Other : StackPanel
    {
        private MLG_WEDIT m_Mlg = new MLG_WEDIT();

        public WEdit_Other()
        {
            InitializeComponent();
        }

        public MLG_WEDIT Text
        {
            get { return m_Mlg; }
        }

        private void WEdit_Other_Loaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly += WEdit_Other_OnMsgPassCheckReadOnly;
            if (WSBSystem.WSSystem.GetSystem() != null && WSBSystem.WSSystem.GetSystem().GetDisplayCard() != null)
                GroupTitle.Content = WSBSystem.WSSystem.GetSystem().GetDisplayCard().GroupName(SHARE_GROUP.SG_NORMAL).ToString();
        }

        private void WEdit_Other_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly -= WEdit_Other_OnMsgPassCheckReadOnly;
        }

        public void InitialUIElements()
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
                CorporationNum.theTextBlock.Text = WSBSystem.WSSystem.GetSystem().GetDisplayCard().CateName(WCFieldCateID.Corpate_Number).ToString();
        }

        public void UpdateUIData()
        {
            if (xGrobal.GetGlobal() == null || xGrobal.GetGlobal().TempCard == null)
                return;
            WSField aField = xGrobal.GetGlobal().TempCard.CorprationNum;
            if (aField == null)
            {
                xGrobal.GetGlobal().TempCard.CorprationNum = new WSField(WCFieldID.Corpate_Number, "");
                aField = xGrobal.GetGlobal().TempCard.CorprationNum;
            }
            SetUintData_CN(ref aField, false);
        }

        public void SetUintData_CN(ref WSField wsField, bool bToFocus = false)
        {
            CorporationNum.SetCurrentField(ref wsField);
            CheckUIVisibility();
            if (bToFocus)
            {
                UpdateLayout();
                CorporationNum.theText.Focus();
            }
        }

        private void WEdit_Other_OnMsgPassCheckReadOnly(object sender, EditViewInnerPassingEventArgs e)
        {
            CheckUIVisibility();
        }

        private void CheckUIVisibility()
        {
            bool bReadOnly = xGrobal.GetGlobal().IsReadOnly;
            CorporationNum.theText.IsReadOnly = bReadOnly;
            bool bEmpty = string.IsNullOrEmpty(CorporationNum.theText.Text);
            GroupTitle.Visibility = BorderOther.Visibility = !bReadOnly || !bEmpty ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
