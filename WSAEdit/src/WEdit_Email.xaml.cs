/*
 * Edits the e-mail entries of the global temporary card in a WPF panel. It keeps a fixed pool of
 * row controls, shows one row per entry in TempCard.EMail and collapses the rest.
 * InitialUIElements must run before UpdateUIData, AddUintData or a delete, because those index
 * into the rows it creates. Loaded subscribes to the global font-size and read-only events and
 * Unloaded detaches them. CheckUIVisibility decides whether the title, border and add button show,
 * from the read-only flag and the entry count, while adds and deletes keep entry index i and row
 * index i pointing at the same e-mail.
 */
using System;
using System.Linq;
using MiriVio;
using System.Windows;
using System.Windows.Controls;

namespace WSAEdit
{
    /// <summary>
    /// WEdit_Email.xaml 的互動邏輯
    /// </summary>
    public partial class WEdit_Email : StackPanel
    {
        /// <summary>
        /// Scratch reference used only while a row is being set up; every method that fills it sets
        /// it back to null, so it holds no row between calls.
        /// </summary>
        private WEditUintData_Normal m_WEditUintData_Normal = null;

        private MLG_WEDIT m_Mlg = new MLG_WEDIT();
        public WEdit_Email()
        {
            InitializeComponent();
        }

        private void OnTextFontChange(object sender, EditViewInnerPassingEventArgs e)
        {
            // wParam carries the new font size as a boxed int; a null wParam leaves the sizes
            // unchanged.
            if (e.wParam != null)
                SetGrobalSize((int)e.wParam);
        }

        private void SetGrobalSize(int iFontSize)
        {
            // The add button stays two points smaller than the size passed in, e.g. 14 gives 12.
            BN_GroupAdder.FontSize = iFontSize - 2;
        }

        private void WEdit_Email_Loaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                // Detaching in Unloaded with new delegate instances still works, because delegates
                // compare equal when their target and method match.
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange += new xEvent.EvenPassEditPanel(OnTextFontChange);
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly += new xEvent.EvenPassEditPanel(WEdit_Email_OnMsgPassCheckReadOnly);
            }
            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                if (WSBSystem.WSSystem.GetSystem().GetDisplayCard() != null)
                {
                    GroupTitle.Content = WSBSystem.WSSystem.GetSystem().GetDisplayCard().GroupName(SHARE_GROUP.SG_EMAIL).ToString();
                }
            }
        }

        private void WEdit_Email_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -= new xEvent.EvenPassEditPanel(OnTextFontChange);
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly -= new xEvent.EvenPassEditPanel(WEdit_Email_OnMsgPassCheckReadOnly);
            }

            m_WEditUintData_Normal = null;

            // After unload the Text property returns null.
            m_Mlg = null;
        }

        public MLG_WEDIT Text
        {
            get { return m_Mlg; }
        }

        private void ClearAdder()
        {
        }

        /// <summary>
        /// Row i shows entry i for each i below the entry count and every later row is collapsed,
        /// so with two entries only rows 0 and 1 are visible; entries beyond the row count get no
        /// row.
        /// </summary>
        public void UpdateUIData()
        {
            ClearAdder();
            if (xGrobal.GetGlobal() != null)
            {
                for (int i = 0; i < StackPanelData.Children.Count; i++)
                {
                    if (i < xGrobal.GetGlobal().TempCard.EMail.Count)
                    {
                        WSField aField = xGrobal.GetGlobal().TempCard.EMail[i];
                        ((WEditUintData_Normal)StackPanelData.Children[i]).SetField(ref aField, GetFlowDirection(aField), false);
                        ((WEditUintData_Normal)StackPanelData.Children[i]).Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ((WEditUintData_Normal)StackPanelData.Children[i]).Visibility = Visibility.Collapsed;
                    }
                }

                CheckUIVisibility();
            }
        }

        /// <summary>
        /// Right-to-left is chosen only when the field's side was recognized with the Arabic
        /// character set; CS_NOLINK fields, such as those made by FieldAdd, a null field or a null
        /// TempCard all give left-to-right.
        /// </summary>
        private FlowDirection GetFlowDirection(WSField aField)
        {
            if ((aField != null) && (xGrobal.GetGlobal().TempCard != null))
            {
                if ((aField.Side == CARDSIDE.CS_FRONT) && xGrobal.GetGlobal().TempCard.FrontRecogCharSet == WRECOG_CharSet.PP_CHARSET_ARABIC)
                    return FlowDirection.RightToLeft;
                if ((aField.Side == CARDSIDE.CS_BACK) && xGrobal.GetGlobal().TempCard.BackRecogCharSet == WRECOG_CharSet.PP_CHARSET_ARABIC)
                    return FlowDirection.RightToLeft;
            }
            return FlowDirection.LeftToRight;
        }

        public void InitialUIElements()
        {
            // Creates one row per allowed e-mail slot, so the pool size equals the SGMC_EMAIL
            // maximum and the add button is hidden once every row is in use.
            for (int i = 0; i < (int)SHARE_GROUP_MAX_COUNT.SGMC_EMAIL; i++)
            {
                m_WEditUintData_Normal = new WEditUintData_Normal();
                m_WEditUintData_Normal.DataDelete += UserControl_DataDelete;
                m_WEditUintData_Normal.SetCurrentShareGroup(SHARE_GROUP.SG_EMAIL);
                StackPanelData.Children.Add(m_WEditUintData_Normal);
                m_WEditUintData_Normal = null;
            }
        }


        private void BN_GroupAdder_Click(object sender, RoutedEventArgs e)
        {
            FieldAdd(true);
        }

        public void AddUintData(ref WSField wsField, bool bToFocus = false)
        {
            // The field is appended first so that the row to fill is at index Count - 1; e.g. with
            // one existing entry the new field goes into row 1.
            xGrobal.GetGlobal().TempCard.EMail.Add(wsField);

            for (int i = 0; i < StackPanelData.Children.Count; i++)
            {
                if (i == (xGrobal.GetGlobal().TempCard.EMail.Count - 1))
                {
                    m_WEditUintData_Normal = StackPanelData.Children[i] as WEditUintData_Normal;
                    m_WEditUintData_Normal.Visibility = Visibility.Visible;
                    m_WEditUintData_Normal.SetField(ref wsField, GetFlowDirection(wsField), false);
                    break;
                }
            }

            if (bToFocus)
            {
                // Layout is updated before Focus so that the row just made visible has been
                // measured and can take keyboard focus.
                StackPanelData.UpdateLayout();
                m_WEditUintData_Normal.DataElement.theText.Focus();
            }
            m_WEditUintData_Normal = null;
            CheckUIVisibility();
            ClearAdder();
        }

        private void FieldAdd(bool bFocus = false)
        {
            string szAddress = "";
            // The new field takes the first category of the e-mail share group, gets a fresh ID
            // within it and starts with empty text.
            WCFieldCateID aFieldCateID = WSCard.GetCateIDbyShareGroup(SHARE_GROUP.SG_EMAIL)[0];
            WCFieldID aFieldID = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(aFieldCateID);
            WSField aField = new WSField(aFieldID, szAddress);
            aField.Side = CARDSIDE.CS_NOLINK;
            AddUintData(ref aField, bFocus);
        }

        /// <summary>
        /// Removes the entry and the row at the same index, then appends a fresh collapsed row at
        /// the end. This keeps the pool size unchanged and keeps later rows aligned with their
        /// shifted entries. The loop breaks right after changing the collection, so enumeration
        /// does not continue over it.
        /// </summary>
        private void UserControl_DataDelete(object sender, System.Windows.RoutedEventArgs e)
        {
            int i = 0;
            foreach (object obj in StackPanelData.Children)
            {
                if (((WEditUintData_Normal)obj) == sender)
                {
                    xGrobal.GetGlobal().TempCard.EMail.RemoveAt(i);
                    StackPanelData.Children.RemoveAt(i);

                    m_WEditUintData_Normal = new WEditUintData_Normal();
                    m_WEditUintData_Normal.DataDelete += UserControl_DataDelete;
                    m_WEditUintData_Normal.SetCurrentShareGroup(SHARE_GROUP.SG_EMAIL);
                    m_WEditUintData_Normal.Visibility = Visibility.Collapsed;
                    StackPanelData.Children.Add(m_WEditUintData_Normal);
                    m_WEditUintData_Normal = null;
                    // Removing an entry frees one slot, so the add button is shown directly here
                    // rather than through CheckUIVisibility.
                    BN_GroupAdder.Visibility = Visibility.Visible;
                    break;
                }
                i++;
            }
        }

        private void WEdit_Email_OnMsgPassCheckReadOnly(object sender, EditViewInnerPassingEventArgs e)
        {
            CheckUIVisibility();
        }

        /// <summary>
        /// When editable, the title and border always show and the add button shows only while the
        /// count is below the maximum; when read-only, the add button is hidden and the whole
        /// section hides when there are no entries.
        /// </summary>
        private void CheckUIVisibility()
        {
            // check read only
            if (!xGrobal.GetGlobal().IsReadOnly)
            {
                if (xGrobal.GetGlobal().TempCard != null)
                {
                    if (xGrobal.GetGlobal().TempCard.EMail.Count < (int)SHARE_GROUP_MAX_COUNT.SGMC_EMAIL)
                    {
                        BN_GroupAdder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        BN_GroupAdder.Visibility = Visibility.Collapsed;
                    }
                }
                GroupTitle.Visibility = Visibility.Visible;
                BorderEmail.Visibility = Visibility.Visible;
            }
            else
            {
                if (xGrobal.GetGlobal().TempCard.EMail.Count > 0)
                {
                    GroupTitle.Visibility = Visibility.Visible;
                    BorderEmail.Visibility = Visibility.Visible;
                }
                else
                {
                    GroupTitle.Visibility = Visibility.Collapsed;
                    BorderEmail.Visibility = Visibility.Collapsed;
                }
                BN_GroupAdder.Visibility = Visibility.Collapsed;
            }

        }
    }
}
