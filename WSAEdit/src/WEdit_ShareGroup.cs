using System;
using System.Windows;
using System.Windows.Controls;
using MiriVio;

namespace WSAEdit
{
    /// <summary>
    /// A group of like fields of the card (phones, messengers) in the layout of WEdit_Email: a title,
    /// one WEditUintData_Normal a field up to the group's maximum, and a button that adds a field.
    /// </summary>
    public class WEdit_ShareGroup : StackPanel
    {
        private readonly SHARE_GROUP m_ShareGroup;
        private readonly int m_nMaxCount;
        private readonly bool m_bIsPhone;
        private readonly Func<WSCard, WSGroupShare> m_GetGroup;
        private readonly WEditGroupTitle GroupTitle = new WEditGroupTitle();
        private readonly Border BorderGroup = new Border();
        private readonly StackPanel StackPanelData = new StackPanel();
        private readonly Button BN_GroupAdder = new Button();

        public WEdit_ShareGroup(SHARE_GROUP sg, SHARE_GROUP_MAX_COUNT nMaxCount, bool bIsPhone, Func<WSCard, WSGroupShare> getGroup)
        {
            m_ShareGroup = sg;
            m_nMaxCount = (int)nMaxCount;
            m_bIsPhone = bIsPhone;
            m_GetGroup = getGroup;
            StackPanel inner = new StackPanel();
            inner.Children.Add(StackPanelData);
            inner.Children.Add(BN_GroupAdder);
            BorderGroup.Child = inner;
            Children.Add(GroupTitle);
            Children.Add(BorderGroup);
            BN_GroupAdder.Click += (s, e) => FieldAdd(true);
            Loaded += WEdit_ShareGroup_Loaded;
            Unloaded += WEdit_ShareGroup_UnLoaded;
        }

        private WSGroupShare Fields
        {
            get { return m_GetGroup(xGrobal.GetGlobal().TempCard); }
        }

        private void OnTextFontChange(object sender, EditViewInnerPassingEventArgs e)
        {
            if (e.wParam != null)
                BN_GroupAdder.FontSize = (int)e.wParam - 2;
        }

        private void WEdit_ShareGroup_Loaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange += OnTextFontChange;
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly += OnMsgPassCheckReadOnly;
            }
            if (WSBSystem.WSSystem.GetSystem() != null && WSBSystem.WSSystem.GetSystem().GetDisplayCard() != null)
                GroupTitle.Content = WSBSystem.WSSystem.GetSystem().GetDisplayCard().GroupName(m_ShareGroup).ToString();
        }

        private void WEdit_ShareGroup_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -= OnTextFontChange;
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly -= OnMsgPassCheckReadOnly;
            }
        }

        private WEditUintData_Normal NewUintData()
        {
            WEditUintData_Normal data = new WEditUintData_Normal();
            data.DataDelete += UserControl_DataDelete;
            data.SetCurrentShareGroup(m_ShareGroup);
            return data;
        }

        public void InitialUIElements()
        {
            for (int i = 0; i < m_nMaxCount; i++)
                StackPanelData.Children.Add(NewUintData());
        }

        public void UpdateUIData()
        {
            if (xGrobal.GetGlobal() == null)
                return;
            for (int i = 0; i < StackPanelData.Children.Count; i++)
            {
                WEditUintData_Normal data = (WEditUintData_Normal)StackPanelData.Children[i];
                if (i < Fields.Count)
                {
                    WSField aField = Fields[i];
                    data.SetField(ref aField, GetFlowDirection(aField), m_bIsPhone);
                    data.Visibility = Visibility.Visible;
                }
                else
                {
                    data.Visibility = Visibility.Collapsed;
                }
            }
            CheckUIVisibility();
        }

        private FlowDirection GetFlowDirection(WSField aField)
        {
            WSCard card = xGrobal.GetGlobal().TempCard;
            if (aField != null && card != null)
            {
                if (aField.Side == CARDSIDE.CS_FRONT && card.FrontRecogCharSet == WRECOG_CharSet.PP_CHARSET_ARABIC)
                    return FlowDirection.RightToLeft;
                if (aField.Side == CARDSIDE.CS_BACK && card.BackRecogCharSet == WRECOG_CharSet.PP_CHARSET_ARABIC)
                    return FlowDirection.RightToLeft;
            }
            return FlowDirection.LeftToRight;
        }

        /// <summary>
        /// Adds the field to the card and shows it in the next free row.
        /// </summary>
        public void AddUintData(ref WSField wsField, bool bToFocus = false)
        {
            Fields.Add(wsField);
            int i = Fields.Count - 1;
            if (i < StackPanelData.Children.Count)
            {
                WEditUintData_Normal data = (WEditUintData_Normal)StackPanelData.Children[i];
                data.Visibility = Visibility.Visible;
                data.SetField(ref wsField, GetFlowDirection(wsField), m_bIsPhone);
                if (bToFocus)
                {
                    StackPanelData.UpdateLayout();
                    data.DataElement.theText.Focus();
                }
            }
            CheckUIVisibility();
        }

        private void FieldAdd(bool bFocus = false)
        {
            WCFieldCateID aFieldCateID = WSCard.GetCateIDbyShareGroup(m_ShareGroup)[0];
            WSField aField = new WSField(xGrobal.GetGlobal().TempCard.GetNewIDbyCate(aFieldCateID), "");
            aField.Side = CARDSIDE.CS_NOLINK;
            AddUintData(ref aField, bFocus);
        }

        private void UserControl_DataDelete(object sender, RoutedEventArgs e)
        {
            int i = StackPanelData.Children.IndexOf((UIElement)sender);
            if (i < 0)
                return;
            Fields.RemoveAt(i);
            StackPanelData.Children.RemoveAt(i);
            WEditUintData_Normal data = NewUintData();
            data.Visibility = Visibility.Collapsed;
            StackPanelData.Children.Add(data);
            CheckUIVisibility();
        }

        private void OnMsgPassCheckReadOnly(object sender, EditViewInnerPassingEventArgs e)
        {
            CheckUIVisibility();
        }

        private void CheckUIVisibility()
        {
            bool bReadOnly = xGrobal.GetGlobal().IsReadOnly;
            int nCount = xGrobal.GetGlobal().TempCard != null ? Fields.Count : 0;
            BN_GroupAdder.Visibility = !bReadOnly && nCount < m_nMaxCount ? Visibility.Visible : Visibility.Collapsed;
            GroupTitle.Visibility = BorderGroup.Visibility = !bReadOnly || nCount > 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// The phone numbers of the card.
    /// </summary>
    public class WEdit_Phone : WEdit_ShareGroup
    {
        public WEdit_Phone() : base(SHARE_GROUP.SG_PHONE, SHARE_GROUP_MAX_COUNT.SGMC_PHONE, true, card => card.Phone) { }
    }

    /// <summary>
    /// The messenger addresses of the card.
    /// </summary>
    public class WEdit_IMS : WEdit_ShareGroup
    {
        public WEdit_IMS() : base(SHARE_GROUP.SG_IMS, SHARE_GROUP_MAX_COUNT.SGMC_IMS, false, card => card.Ims) { }
    }
}
