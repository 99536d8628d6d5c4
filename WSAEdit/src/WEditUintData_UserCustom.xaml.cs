/*
 * Drives one user-defined field row in the editor: a combo box offering the current project's
 * valid user definitions as the field header, plus a delete button that bubbles a routed event up
 * to its container. Callers set an ID, a share group and the head and content fields. The head and
 * content are passed on to DataElement, and the head's text is shown in the combo. On load the
 * control subscribes to global events: user-definition changes refresh the combo list, and
 * clear-data drops the field references. On unload it removes those handlers and nulls its
 * references. Hover and focus swap the combo's Uid between two style names and show or hide the
 * delete button and border, honouring the global read-only flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using MiriVio;
using WSBSystem;

namespace WSAEdit
{
    public partial class WEditUintData_UserCustom : Grid
    {
        #region Static Readonly Data

        /// <summary>
        /// Bubbling event raised by the delete button, so an ancestor can handle the removal by
        /// attaching to UserCustomDelete.
        /// </summary>
        public static readonly RoutedEvent UserCustomDeleteEvent = EventManager.RegisterRoutedEvent("UserCustomDelete", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WEditPanel));

        #endregion

        #region Member Data

        /// <summary>
        /// Set by the combo's focus handlers so that moving the mouse away keeps the editable style
        /// while the combo still has focus.
        /// </summary>
        private bool m_bIsFocused;
        private SHARE_GROUP m_CurrentSharGroup = SHARE_GROUP.SG_NONE;
        /// <summary>
        /// Stays null until SetCurrentShareGroup runs, and while it is null SetUserCustomHeader
        /// leaves the combo list empty.
        /// </summary>
        private List<WCFieldCateID> m_List_WCFieldCateID = null;
        private MLG_WEDIT m_Mlg = new MLG_WEDIT();
        private string m_strID = "";
        private WSField m_wsFieldContent = null;
        private WSField m_wsFieldHead = null;

        #endregion

        #region Constructor

        public WEditUintData_UserCustom()
        {
            InitializeComponent();
        }

        #endregion

        #region Inner Method

        private void SetUserCustomHeader()
        {
            // Clearing first keeps repeated refreshes, such as one per user-definition change,
            // from duplicating entries.
            this.DataElement.theCombo.Items.Clear();
            if (WSSystem.GetSystem().GetCurrProject() != null)
            {
                List<WCUserDefine> tmpValidateUserDefine = WSSystem.GetSystem().GetCurrProject().GetProjectSetting().GetValidateUserDefine();
                if (this.m_List_WCFieldCateID != null)
                {
                    for (int iLoop = 0; iLoop < tmpValidateUserDefine.Count; iLoop++)
                        this.DataElement.theCombo.Items.Add(tmpValidateUserDefine[iLoop]);
                }
            }

            // The text is set after the items are filled, so the head field's text shows even if
            // it matches no item.
            if (this.m_wsFieldHead != null)
                this.DataElement.theCombo.Text = this.m_wsFieldHead.ToString();
        }

        #region Function And Event For UI

        private void WEditUintData_UserCustom_Loaded(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
                WSSystem.GetSystem().GetEvent().OnUserDefineModify += WEditUintData_UserCustom_OnUserDefineModify;
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange += OnTextFontChange; //註冊Event字體改變 (但目前是空的)
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData += WEditUintData_OnMsgPassClearData; // 註冊編輯介面清空執行
            }
            this.DataElement.theCombo.GotFocus += theCombo_GotFocus;
            this.DataElement.theCombo.LostFocus += theCombo_LostFocus;
            // InitialElement also subscribes SelectionChanged, which Unloaded removes along with
            // the focus handlers, so each load and unload pair is balanced.
            InitialElement(); //資料編輯部分相關動作註冊
        }

        private void WEditUintData_UserCustom_OnUserDefineModify(object sender, UserDefineModifyEventArgs e)
        {
            SetUserCustomHeader();
        }

        private void WEditUintData_UserCustom_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
                WSSystem.GetSystem().GetEvent().OnUserDefineModify -= WEditUintData_UserCustom_OnUserDefineModify;
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -= OnTextFontChange;
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData -= WEditUintData_OnMsgPassClearData;
            }

            this.DataElement.theCombo.GotFocus -= theCombo_GotFocus;
            this.DataElement.theCombo.LostFocus -= theCombo_LostFocus;
            this.DataElement.theCombo.SelectionChanged -= theCombo_SelectionChanged;

            m_wsFieldHead = null;
            m_wsFieldContent = null;
            m_List_WCFieldCateID = null;
            // From here on, Text returns null.
            m_Mlg = null;
        }

        #endregion

        #region MLG_Data

        public MLG_WEDIT Text
        {
            get { return m_Mlg; }
        }

        #endregion

        #region Data Processing

        public string GetID()
        {
            return m_strID;
        }

        public void SetID(string strID)
        {
            m_strID = strID;
        }

        public void SetCurrentShareGroup(SHARE_GROUP SharGroup)
        {
            m_CurrentSharGroup = SharGroup;
            // The category list is looked up for SG_USERDEFINE whatever group is passed. The
            // argument itself is only stored in m_CurrentSharGroup.
            m_List_WCFieldCateID = WSCard.GetCateIDbyShareGroup(SHARE_GROUP.SG_USERDEFINE);
            SetUserCustomHeader();
        }

        /// <summary>
        /// Stores the same reference that is handed to DataElement, so this control and DataElement
        /// work on one WSField object.
        /// </summary>
        public void SetFieldContent(ref WSField Field)
        {
            m_wsFieldContent = Field;
            this.DataElement.SetCurrentFieldContent(ref m_wsFieldContent);
        }

        public void SetFieldHead(ref WSField Field)
        {
            m_wsFieldHead = Field;
            this.DataElement.SetCurrentFieldHead(ref m_wsFieldHead);
        }

        /// <summary>
        /// Only the references are dropped here. The combo's items and text stay as they are until
        /// the next SetUserCustomHeader call.
        /// </summary>
        private void WEditUintData_OnMsgPassClearData(object sender, EditViewInnerPassingEventArgs e)
        {
            m_wsFieldHead = null;
            m_wsFieldContent = null;
        }

        #endregion

        #region Data Element

        private void InitialElement()
        {
            GridLength tLen = new GridLength(0, GridUnitType.Pixel);
            this.DataElement.theCombo.SelectionChanged += theCombo_SelectionChanged;
            this.BN_DeleteElement.Visibility = Visibility.Collapsed;
            // In read-only mode the text is locked and shown bold. Otherwise both settings are
            // reverted, but only if the text is currently read-only.
            if (xGrobal.GetGlobal().IsReadOnly == true)
            {
                this.DataElement.theText.IsReadOnly = true;
                this.DataElement.theText.FontWeight = FontWeights.Bold;
            }
            else
            {
                if (this.DataElement.theText.IsReadOnly == true)
                {
                    this.DataElement.theText.FontWeight = FontWeights.Normal;
                    this.DataElement.theText.IsReadOnly = false;
                }
            }
        }

        #endregion

        #region Event

        private void OnTextFontChange(object sender, EditViewInnerPassingEventArgs e)
        {

        }

        public event RoutedEventHandler UserCustomDelete
        {
            add { AddHandler(UserCustomDeleteEvent, value); }
            remove { RemoveHandler(UserCustomDeleteEvent, value); }
        }

        #endregion

        #region UI Operation

        private void BN_DataDelete(object sender, RoutedEventArgs e)
        {
            // The data is flagged as modified before the event is raised, so a container handling
            // the deletion sees the modified state.
            if (xGrobal.GetGlobal() != null) xGrobal.GetGlobal().EnableTextModify(true); // 記錄資料已修改(如Author)
            RaiseEvent(new RoutedEventArgs(UserCustomDeleteEvent));
        }

        private void On_DataMouseEnter(object obj, MouseEventArgs e)
        {
            // In read-only mode hovering only shows the border, and the delete button stays
            // hidden.
            if (xGrobal.GetGlobal().IsReadOnly == false)
            {
                this.DataElement.theCombo.Uid = "HeadStyle_USCustom_NotReadOnly";
                BN_DeleteElement.Visibility = Visibility.Visible;
            }

            BorderElement.Visibility = Visibility.Visible;
        }

        private void On_DataMouseLeave(object obj, MouseEventArgs e)
        {
            // While the combo has focus it keeps the editable style. LostFocus restores the
            // read-only style later.
            if (!m_bIsFocused) this.DataElement.theCombo.Uid = "HeadStyle_ReadOnly";
            BN_DeleteElement.Visibility = Visibility.Collapsed;
            BorderElement.Visibility = Visibility.Collapsed;
        }

        private void theCombo_GotFocus(object sender, RoutedEventArgs e)
        {
            this.DataElement.theCombo.Uid = "HeadStyle_USCustom_NotReadOnly";
            m_bIsFocused = true;
        }

        private void theCombo_LostFocus(object sender, RoutedEventArgs e)
        {
            this.DataElement.theCombo.Uid = "HeadStyle_ReadOnly";
            m_bIsFocused = false;
            // The header is checked for emptiness each time editing of the combo ends.
            this.DataElement.CheckEmptyHeader();
        }

        private void theCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        #endregion //UI Operation

        #endregion //Inner Method
    }
}
