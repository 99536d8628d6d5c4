using System.Windows;
using System.Windows.Controls;
using MiriVio;

namespace WSAEdit
{
    /// <summary>
    /// The dates of the card (birthday, anniversary, other), one date control each.
    /// </summary>
    public partial class WEdit_Date : StackPanel
    {
        private MLG_WEDIT m_Mlg = new MLG_WEDIT();

        public WEdit_Date()
        {
            InitializeComponent();
        }

        public MLG_WEDIT Text
        {
            get { return m_Mlg; }
        }

        private void WEdit_Date_Loaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly += WEdit_Date_OnMsgPassCheckReadOnly;
            if (WSBSystem.WSSystem.GetSystem() != null && WSBSystem.WSSystem.GetSystem().GetDisplayCard() != null)
                GroupTitle.Content = WSBSystem.WSSystem.GetSystem().GetDisplayCard().GroupName(SHARE_GROUP.SG_DATE).ToString();
        }

        private void WEdit_Date_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly -= WEdit_Date_OnMsgPassCheckReadOnly;
        }

        public void InitialUIElements()
        {
            for (int i = 0; i < (int)SHARE_GROUP_MAX_COUNT.SGMC_DATE; i++)
            {
                WEditUintControl_Date aDate = new WEditUintControl_Date();
                foreach (WCFieldCateID cate in WSCard.GetCateIDbyShareGroup(SHARE_GROUP.SG_DATE))
                    aDate.theCombo.Items.Add(WSBSystem.WSSystem.GetSystem().GetDisplayCard().CateName(cate).ToString());
                aDate.Visibility = Visibility.Collapsed;
                StackPanelData.Children.Add(aDate);
            }
        }

        public void UpdateUIData()
        {
            if (xGrobal.GetGlobal() == null)
                return;
            WSGroupShare dates = xGrobal.GetGlobal().TempCard.Date;
            for (int i = 0; i < StackPanelData.Children.Count; i++)
            {
                WEditUintControl_Date aDate = (WEditUintControl_Date)StackPanelData.Children[i];
                if (i < dates.Count)
                {
                    WSField aField = dates[i];
                    aDate.Visibility = Visibility.Visible;
                    aDate.SetCurrentField(ref aField);
                }
                else
                {
                    aDate.Visibility = Visibility.Collapsed;
                }
            }
            CheckUIVisibility();
        }

        private void BN_GroupAdder_Click(object sender, RoutedEventArgs e)
        {
            WSGroupShare dates = xGrobal.GetGlobal().TempCard.Date;
            foreach (WCFieldCateID cate in WSCard.GetCateIDbyShareGroup(SHARE_GROUP.SG_DATE))
            {
                if (dates.GetCountInSameCate(cate) == 0)
                {
                    WSField aField = new WSField(xGrobal.GetGlobal().TempCard.GetNewIDbyCate(cate), "");
                    dates.Add(aField);
                    break;
                }
            }
            UpdateUIData();
        }

        private void WEdit_Date_OnMsgPassCheckReadOnly(object sender, EditViewInnerPassingEventArgs e)
        {
            CheckUIVisibility();
        }

        private void CheckUIVisibility()
        {
            int nCount = xGrobal.GetGlobal().TempCard != null ? xGrobal.GetGlobal().TempCard.Date.Count : 0;
            bool bReadOnly = xGrobal.GetGlobal().IsReadOnly;
            BN_GroupAdder.Visibility = !bReadOnly && nCount < StackPanelData.Children.Count ? Visibility.Visible : Visibility.Collapsed;
            GroupTitle.Visibility = BorderDate.Visibility = !bReadOnly || nCount > 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
