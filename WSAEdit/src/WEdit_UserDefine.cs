/*
 * Shows the user-defined fields of the global temporary card, one row per field definition taken
 * from the current project's settings. InitialUIElements builds a pool of SGMC_USERDEFINE rows and
 * must run before UpdateUIData. UpdateUIData pairs row i with definition i and the card's field
 * for it, creating and appending missing fields, and hides rows past the definition count.
 * AddUintData appends a field to the card and binds it to the row at its new index, adding a row
 * when the pool runs out. Font changes reapply a global width to each row's label column.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using MiriVio;
using WSBSystem;

namespace WSAEdit
{
    /// <summary>
    /// WEdit_UserDefine.xaml 的互動邏輯
    /// </summary>
    public partial class WEdit_UserDefine : StackPanel
    {
        #region 副函式
        /// <summary>
        /// Ignores the event's payload and reapplies the global left-column width; the exact type
        /// comparison skips any child that is not precisely a WEditUintControl.
        /// </summary>
        private void OnTextFontChange(object sender, EditViewInnerPassingEventArgs e)
        {
            for (int i = 0; i < StackPanelData.Children.Count; i++)
            {
                if (StackPanelData.Children[i].GetType() == typeof(WEditUintControl))
                {
                    WEditUintControl theUintControl = StackPanelData.Children[i] as WEditUintControl;
                    theUintControl.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
                }
            }
        }
        #endregion
        #region 資料
        /// <summary>
        /// Scratch reference to the row being configured, reset to null after each use.
        /// </summary>
        private WEditUintControl m_WEditUintControl = null;
        #endregion
        #region 函式
        public WEdit_UserDefine()
        {
            InitializeComponent();
        }
        
        private void WEdit_UserDefine_Loaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange += new xEvent.EvenPassEditPanel(OnTextFontChange);
            }
        }
        /// <summary>
        /// Detaches the font-change handler; removal matches a delegate with the same target and
        /// method, so a new instance works.
        /// </summary>
        private void WEdit_UserDefine_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -= new xEvent.EvenPassEditPanel(OnTextFontChange);
            }
            m_WEditUintControl = null;
        }

        /// <summary>
        /// Read-only mode makes each row's text bold and non-editable. A row is added only while a
        /// project is open, so without one the pool stays empty. Row i's combo gets definition i's
        /// name only when the project defines at least i + 1 of them.
        /// </summary>
        public void InitialUIElements()
        {
            GroupTitle.Content = WSSystem.GetSystem().GetDisplayCard().GroupName(SHARE_GROUP.SG_USERDEFINE).ToString();
            if (!xGrobal.GetGlobal().IsReadOnly)
            {
                GroupTitle.Visibility = Visibility.Visible;
                BorderUserDefine.Visibility = Visibility.Visible;
            }
            for (int i = 0; i < (int)SHARE_GROUP_MAX_COUNT.SGMC_USERDEFINE; i++)
            {
                m_WEditUintControl = new WEditUintControl();
                if (!xGrobal.GetGlobal().IsReadOnly)
                {
                    m_WEditUintControl.theText.IsReadOnly = false;
                }
                else
                {
                    m_WEditUintControl.theText.FontWeight = System.Windows.FontWeights.Bold;
                    m_WEditUintControl.theText.IsReadOnly = true;
                }
                m_WEditUintControl.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
                List<WCUserDefine> lstWCU = WSSystem.GetSystem().GetCurrProject() != null ? WSSystem.GetSystem().GetCurrProject().GetProjectSetting().GetValidateUserDefine() : null;
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {                
                    if (i < lstWCU.Count) m_WEditUintControl.theCombo.Items.Add(lstWCU[i].ToString());
                    m_WEditUintControl.theCombo.SelectedIndex = 0;
                    m_WEditUintControl.SetCurrentShareGroup(SHARE_GROUP.SG_USERDEFINE);
                    StackPanelData.Children.Add(m_WEditUintControl);
                }
                m_WEditUintControl = null;
            }
        }
        /// <summary>
        /// Does nothing when no project is open; otherwise each row index doubles as a definition
        /// index.
        /// </summary>
        public void UpdateUIData()
        {
            if (WSSystem.GetSystem().GetCurrProject() != null)
            {
                List<WCUserDefine> lstWCU = WSSystem.GetSystem().GetCurrProject().GetProjectSetting().GetValidateUserDefine();
                for (int i = 0; i < StackPanelData.Children.Count; i++)
                {

                    if (i < lstWCU.Count)
                    {
                        WSField wsFieldUserDefine = null;
                        if (i < xGrobal.GetGlobal().TempCard.UserDefine.Count)
                        {
                            if (xGrobal.GetGlobal().TempCard.UserDefine[i] != null)
                            {
                                wsFieldUserDefine = xGrobal.GetGlobal().TempCard.UserDefine[i];
                                // A matching field ID means the card's field at this position
                                // belongs to this definition and can be bound as it is.
                                if (wsFieldUserDefine.FieldID == lstWCU[i].FieldID) //防止更換專案欄位沒有更換內容ID同樣問題
                                {
                                    m_WEditUintControl = StackPanelData.Children[i] as WEditUintControl;
                                    m_WEditUintControl.theCombo.SelectedIndex = 0;
                                    m_WEditUintControl.SetCurrentField(ref wsFieldUserDefine);
                                    m_WEditUintControl = null;
                                }
                                else
                                {
                                    // Otherwise the card is searched by the definition's field ID
                                    // and a new empty field is appended when none exists. The
                                    // combo is refilled with the definition's name, since the row
                                    // may still show another label.
                                    wsFieldUserDefine = xGrobal.GetGlobal().TempCard.UserDefine.GetField(lstWCU[i].FieldID);
                                    if (wsFieldUserDefine == null)
                                    {
                                        wsFieldUserDefine = new WSField(lstWCU[i].FieldID);
                                        xGrobal.GetGlobal().TempCard.UserDefine.Add(wsFieldUserDefine);
                                    }
                                    m_WEditUintControl = StackPanelData.Children[i] as WEditUintControl;
                                    m_WEditUintControl.theCombo.Items.Clear();
                                    m_WEditUintControl.theCombo.Items.Add(lstWCU[i].Name);
                                    m_WEditUintControl.theCombo.SelectedIndex = 0;
                                    m_WEditUintControl.SetCurrentField(ref wsFieldUserDefine);
                                    m_WEditUintControl = null;
                                }
                            }
                        }
                        else
                        {
                            // The card has no field at position i, so one is created for this
                            // definition and appended; a card with no fields and three definitions
                            // thus gains fields at indexes 0, 1 and 2.
                            wsFieldUserDefine = new WSField(lstWCU[i].FieldID);
                            xGrobal.GetGlobal().TempCard.UserDefine.Add(wsFieldUserDefine);
                            m_WEditUintControl = StackPanelData.Children[i] as WEditUintControl;
                            m_WEditUintControl.theCombo.Items.Clear();
                            m_WEditUintControl.theCombo.Items.Add(lstWCU[i].Name);
                            m_WEditUintControl.theCombo.SelectedIndex = 0;
                            m_WEditUintControl.SetCurrentField(ref wsFieldUserDefine);
                            m_WEditUintControl = null;
                        }
                        ((WEditUintControl)StackPanelData.Children[i]).Visibility = Visibility.Visible;
                    }
                    else ((WEditUintControl)StackPanelData.Children[i]).Visibility = Visibility.Hidden;

                }
                // The title hides when the project defines no user fields; the border is left as
                // it was.
                if (lstWCU.Count == 0)
                {
                    GroupTitle.Visibility = Visibility.Hidden;
                }
                else
                {
                    GroupTitle.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Adds the field to the card first, then binds it to the row at the card's new last index;
        /// with five rows and the card now holding three fields, row 2 is shown. When the card
        /// holds more fields than there are rows, a new row is built as in InitialUIElements,
        /// labelled strWCdefName, and appended.
        /// </summary>
        public void AddUintData(ref WSField wsField, string strWCdefName)
        {
            xGrobal.GetGlobal().TempCard.UserDefine.Add(wsField);
            for (int i = 0; i < StackPanelData.Children.Count; i++)
            {
                if (i == xGrobal.GetGlobal().TempCard.UserDefine.Count - 1)
                {
                    m_WEditUintControl = StackPanelData.Children[i] as WEditUintControl;
                    m_WEditUintControl.Visibility = Visibility.Visible;
                    m_WEditUintControl.SetCurrentField(ref wsField);
                    m_WEditUintControl = null;
                    return;
                }
            }
            m_WEditUintControl = new WEditUintControl();
            if (!xGrobal.GetGlobal().IsReadOnly)
            {
                m_WEditUintControl.theText.IsReadOnly = false;
            }
            else
            {
                m_WEditUintControl.theText.FontWeight = System.Windows.FontWeights.Bold;
                m_WEditUintControl.theText.IsReadOnly = true;
            }
            m_WEditUintControl.Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
            if (m_WEditUintControl.theCombo.Items.Count == 0) m_WEditUintControl.theCombo.Items.Add(strWCdefName);
            m_WEditUintControl.SetCurrentShareGroup(SHARE_GROUP.SG_USERDEFINE);
            m_WEditUintControl.SetCurrentField(ref wsField);
            StackPanelData.Children.Add(m_WEditUintControl);
            m_WEditUintControl = null;
        }
        /// <summary>
        /// Removes the card's user-defined entry and the row at the same position, which relies on
        /// rows and card fields sharing order; the foreach casts every child to
        /// WEditUintData_Normal.
        /// </summary>
        private void UserControl_UserDefine_Delete(object sender, RoutedEventArgs e)
        {
            int indx = 0;
            foreach (WEditUintData_Normal aControl in StackPanelData.Children)
            {
                if (aControl == (WEditUintData_Normal)sender)
                {
                    xGrobal.GetGlobal().TempCard.UserDefine.RemoveAt(indx);
                    StackPanelData.Children.RemoveAt(indx);
                    // Stops right after the children change so the loop never continues over the
                    // modified collection.
                    break;
                }
                indx++;
            }
        }
        /// <summary>
        /// Removes every row; InitialUIElements has to rebuild the pool before UpdateUIData can
        /// show anything.
        /// </summary>
        public void ClearAllUI()
        {
            StackPanelData.Children.Clear();
        }
        #endregion
    }
}
