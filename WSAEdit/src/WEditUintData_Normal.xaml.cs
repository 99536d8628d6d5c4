using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiriVio;
using WSBSystem;

namespace WSAEdit
{
    /// <summary>
    /// One field of a shared group (phone, e-mail, web, messenger, user-defined): its category
    /// combo, its text and a delete button. Choosing another category moves the field to it.
    /// </summary>
    public partial class WEditUintData_Normal : Grid
    {
        public static readonly RoutedEvent DataDeleteEvent = EventManager.RegisterRoutedEvent("DataDelete", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WEditUintData_Normal));

        private WSField m_wsf = null;
        private SHARE_GROUP m_CurrentSharGroup = SHARE_GROUP.SG_NONE;

        public event RoutedEventHandler DataDelete
        {
            add { AddHandler(DataDeleteEvent, value); }
            remove { RemoveHandler(DataDeleteEvent, value); }
        }

        public WEditUintData_Normal()
        {
            InitializeComponent();
            DataElement.theCombo.SelectionChanged += theCombo_SelectionChanged;
        }

        public void SetCurrentShareGroup(SHARE_GROUP SharGroup)
        {
            m_CurrentSharGroup = SharGroup;
            DataElement.SetCurrentShareGroup(SharGroup);
            DataElement.theCombo.Items.Clear();
            if (WSSystem.GetSystem() != null)
            {
                foreach (WCFieldCateID cate in WSCard.GetCateIDbyShareGroup(SharGroup))
                    DataElement.theCombo.Items.Add(WSSystem.GetSystem().GetDisplayCard().CateName(cate).ToString());
            }
        }

        public void SetField(ref WSField wsf, FlowDirection aFlowDirection = FlowDirection.LeftToRight, bool isPhone = false)
        {
            m_wsf = null;
            DataElement.SetCurrentField(ref wsf, aFlowDirection, isPhone);
            m_wsf = wsf;
            bool bReadOnly = xGrobal.GetGlobal() != null && xGrobal.GetGlobal().IsReadOnly;
            DataElement.theText.IsReadOnly = bReadOnly;
            DataElement.theCombo.IsEnabled = !bReadOnly;
        }

        private void theCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int nIdx = DataElement.theCombo.SelectedIndex;
            if (m_wsf == null || nIdx < 0 || xGrobal.GetGlobal().TempCard == null)
                return;
            WCFieldCateID cate = WSCard.GetCateIDbyShareGroup(m_CurrentSharGroup)[nIdx];
            if (cate != m_wsf.GetCateID())
            {
                m_wsf.ChangeFieldID(xGrobal.GetGlobal().TempCard.GetNewIDbyCate(cate));
                xGrobal.GetGlobal().EnableTextModify(true);
            }
        }

        private void BN_DataDelete(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null) xGrobal.GetGlobal().EnableTextModify(true);
            RaiseEvent(new RoutedEventArgs(DataDeleteEvent));
        }

        private void On_DataMouseEnter(object sender, MouseEventArgs e)
        {
            if (!xGrobal.GetGlobal().IsReadOnly)
                BN_DeleteElement.Visibility = Visibility.Visible;
        }

        private void On_DataMouseLeave(object sender, MouseEventArgs e)
        {
            BN_DeleteElement.Visibility = Visibility.Collapsed;
        }
    }
}
