/*
 * Keeps the user-custom section of the card editor in step with the user-custom groups on the
 * global temporary card. InitialUIElements must run first: it builds a fixed pool of
 * SGMC_USERCUSTOM rows, and every later step maps row i to group i by position. UpdateUIData fills
 * and shows one row per existing group and hides the rest. FieldAdd appends an empty head/content
 * group and reveals the next row through AddUintData. The delete handler removes the matching
 * group and row, then appends a hidden row so the pool size stays fixed, and CheckUIVisibility
 * sets the title, border and add button from the read-only flag and the group count.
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
    /// WEdit_UserCustom.xaml 的互動邏輯
    /// </summary>
    public partial class WEdit_UserCustom : StackPanel
    {
        /// <summary>
        /// Returns the shared system instance, or null when none exists; ConvertStringToFieldCatID
        /// and UpdateUIData call through it without checking for null.
        /// </summary>
        public WSSystem GetSystem()
        {
            if (WSSystem.GetSystem() != null) return WSSystem.GetSystem();
            else return null;
        }

        /// <summary>
        /// Exposes the text resource object created together with the panel.
        /// </summary>
        public MLG_WEDIT Text { get { return m_Mlg; } }
        /// <summary>
        /// Handles the global font-change message; the new size arrives in e.wParam and is cast to
        /// int.
        /// </summary>
        private void OnTextFontChange(object sender, EditViewInnerPassingEventArgs e)
        {
            SetGrobalSize((int)e.wParam);
        }
        /// <summary>
        /// Keeps the add button two points smaller than the panel text, so a font size of 14 gives
        /// the button 12.
        /// </summary>
        private void SetGrobalSize(int iFontSize)
        {
            BN_GroupAdder.FontSize = iFontSize - 2;
        }
        #region 資料
        private MLG_WEDIT m_Mlg = new MLG_WEDIT();

        /// <summary>
        /// Scratch reference to the row currently being worked on; each method sets it back to null
        /// when done, so it holds no row between calls.
        /// </summary>
        private WEditUintData_UserCustom m_WEditUintData_UserCustom = null;
        #endregion
        #region 函式
        public WEdit_UserCustom()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribes to font changes and fills the title from the display card's group name; each
        /// step is skipped when its global object is absent.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange += new xEvent.EvenPassEditPanel(OnTextFontChange);
            }

            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetDisplayCard() != null)
                {
                    GroupTitle.Content = WSSystem.GetSystem().GetDisplayCard().GroupName(SHARE_GROUP.SG_USERCUSTOM).ToString();
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                // Removing a newly built delegate still detaches the handler added on load,
                // because delegate removal matches on target and method.
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -= new xEvent.EvenPassEditPanel(OnTextFontChange);
            }
            m_WEditUintData_UserCustom = null;
        }

        /// <summary>
        /// Builds the whole pool of rows up front, each wired to the delete handler; a row becomes
        /// visible only through AddUintData or UpdateUIData. Calling this twice would double the
        /// pool.
        /// </summary>
        public void InitialUIElements()
        {
            for (int i = 0; i < (int)SHARE_GROUP_MAX_COUNT.SGMC_USERCUSTOM; i++)
            {
                m_WEditUintData_UserCustom = new WEditUintData_UserCustom();
                m_WEditUintData_UserCustom.UserCustomDelete += new RoutedEventHandler(UserControl_UserCustom_Delete);
                m_WEditUintData_UserCustom.SetCurrentShareGroup(SHARE_GROUP.SG_USERCUSTOM);
                StackPanelData.Children.Add(m_WEditUintData_UserCustom);
                m_WEditUintData_UserCustom = null;
            }
        }

        /// <summary>
        /// Binds the row whose index equals the last group's index, so WSUCG is expected to be the
        /// group just appended to TempCard.UserCustom: with three groups after the add, row 2 is
        /// shown and bound.
        /// </summary>
        public void AddUintData(ref WSUserCustomGroup WSUCG, bool bToFocus = false)
        {
            for (int i = 0; i < StackPanelData.Children.Count; i++)
            {
                // Only one index can match, so at most one row is bound; if the card holds more
                // groups than there are rows, none matches.
                if (i == xGrobal.GetGlobal().TempCard.UserCustom.Count - 1)
                {
                    m_WEditUintData_UserCustom = StackPanelData.Children[i] as WEditUintData_UserCustom;
                    m_WEditUintData_UserCustom.Visibility = Visibility.Visible;
                    WSField theHeadField = WSUCG[WCFieldCateID.User_Custom_Head];
                    WSField theContentField = WSUCG[WCFieldCateID.User_Custom_Head + 1];

                    // A group with content but no head gets an empty head field carrying the
                    // content's sequence number, stored back on the card so the row has a head to
                    // bind.
                    if (theHeadField == null && theContentField != null)
                    {
                        int seq = theContentField.GetSeq();
                        WSField theUsrCusHeadField = new WSField(WCFieldCateID.User_Custom_Head, seq, "");
                        theHeadField = theUsrCusHeadField;
                        xGrobal.GetGlobal().TempCard.UserCustom.SetField(ref theHeadField);
                    }

                    m_WEditUintData_UserCustom.SetFieldHead(ref theHeadField);
                    m_WEditUintData_UserCustom.SetFieldContent(ref theContentField);
                    break;
                }
            }
            // Unlocking happens only when editing is allowed, with normal weight replacing the
            // read-only style; focus is requested either way.
            if (bToFocus)
            {
                if (!xGrobal.GetGlobal().IsReadOnly)
                {
                    if (m_WEditUintData_UserCustom != null)
                    {
                        if (m_WEditUintData_UserCustom.DataElement.theText.IsReadOnly)
                        {
                            m_WEditUintData_UserCustom.DataElement.theText.FontWeight = System.Windows.FontWeights.Normal;
                            m_WEditUintData_UserCustom.DataElement.theText.IsReadOnly = false;
                        }
                    }
                }

                // Layout is updated before focusing so the row just made visible has been measured
                // and can take focus.
                StackPanelData.UpdateLayout();
                m_WEditUintData_UserCustom.DataElement.theText.Focus();
            }
            m_WEditUintData_UserCustom = null;
            CheckUIVisibility();
            ClearAdder();
        }
        private void BN_GroupAdder_Click(object sender, RoutedEventArgs e)
        {
            FieldAdd(true);
        }

        /// <summary>
        /// New head and content fields get fresh IDs from the card for their categories and empty
        /// text. The group must be added to the card before AddUintData, because that method picks
        /// the row from the card's new group count.
        /// </summary>
        private void FieldAdd(bool bToFocus = false)
        {
            string strFieldName = "";
            string strFieldValue = "";
            WSUserCustomGroup usrDefineGrp = new WSUserCustomGroup();
            WCFieldID fieldIDName = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.User_Custom_Head);
            WSField fieldName = new WSField(fieldIDName, strFieldName);
            WCFieldID fieldIDValue = xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.User_Custom_Head + 1);
            WSField fieldValue = new WSField(fieldIDValue, strFieldValue);
            usrDefineGrp.SetField(WCFieldCateID.User_Custom_Head, ref fieldName);
            usrDefineGrp.SetField(WCFieldCateID.User_Custom_Head + 1, ref fieldValue);
            xGrobal.GetGlobal().TempCard.UserCustom.Add(usrDefineGrp);
            AddUintData(ref usrDefineGrp, bToFocus);
        }
        /// <summary>
        /// Maps a displayed category name back to its ID among the user-custom categories; a name
        /// that matches none yields User_Custom_Head + 1, the content category.
        /// </summary>
        private WCFieldCateID ConvertStringToFieldCatID(string strCurrentFieldCatID)
        {
            List<WCFieldCateID> aList = WSCard.GetCateIDbyShareGroup(SHARE_GROUP.SG_USERCUSTOM);
            WCFieldCateID retID = WCFieldCateID.User_Custom_Head + 1;
            for (int i = 0; i < aList.Count; i++)
            {
                if (strCurrentFieldCatID == GetSystem().GetDisplayCard().CateName(aList[i]).ToString())
                {
                    retID = aList[i];
                    break;
                }
            }
            return retID;
        }
        /// <summary>
        /// Rows keep the same order as the card's groups, so the sender's position is also the
        /// index of the group to remove.
        /// </summary>
        private void UserControl_UserCustom_Delete(object sender, RoutedEventArgs e)
        {
            int indx = 0;
            // The cast in the foreach assumes every child is a user-custom row.
            foreach (WEditUintData_UserCustom aControl in StackPanelData.Children)
            {
                if (aControl == (WEditUintData_UserCustom)sender)
                {
                    xGrobal.GetGlobal().TempCard.UserCustom.Remove(indx);
                    StackPanelData.Children.RemoveAt(indx);
                    // A hidden replacement row is appended so the pool keeps its size and a later
                    // add still finds a row at the new last index. One group has just been
                    // removed, so the count is below the maximum and the add button is shown.
                    m_WEditUintData_UserCustom = new WEditUintData_UserCustom();
                    m_WEditUintData_UserCustom.UserCustomDelete += new RoutedEventHandler(UserControl_UserCustom_Delete);
                    m_WEditUintData_UserCustom.SetCurrentShareGroup(SHARE_GROUP.SG_USERCUSTOM);
                    m_WEditUintData_UserCustom.Visibility = Visibility.Hidden;
                    StackPanelData.Children.Add(m_WEditUintData_UserCustom);
                    m_WEditUintData_UserCustom = null;
                    BN_GroupAdder.Visibility = Visibility.Visible;
                    // The loop stops right after the children change, so it never continues over
                    // the modified collection.
                    break;
                }
                indx++;
            }
        }

        /// <summary>
        /// Rebinds every row from the card: row i gets the head and content fields whose IDs are
        /// built from the category and index i, and rows past the group count are hidden. Nothing
        /// happens when the global object is absent.
        /// </summary>
        public void UpdateUIData()
        {
            ClearAdder();
            List<double> lstEditInterface = new List<double>();
            if (xGrobal.GetGlobal() != null)
            {
                GetSystem().GetCurrProject().GetSettingValue<List<double>>("EditInterface", ref lstEditInterface);

                for (int i = 0; i < StackPanelData.Children.Count; i++)
                {
                    if (i < xGrobal.GetGlobal().TempCard.UserCustom.Count)
                    {
                        WSField theHeadField = xGrobal.GetGlobal().TempCard.UserCustom.GetField(WSField.GetFieldID(WCFieldCateID.User_Custom_Head, i));
                        WSField theContentField = xGrobal.GetGlobal().TempCard.UserCustom.GetField(WSField.GetFieldID(WCFieldCateID.User_Custom_Head + 1, i));

                        // Same repair as in AddUintData: an empty head with the content's sequence
                        // number is created and stored on the card.
                        if (theHeadField == null && theContentField != null)
                        {
                            int seq = theContentField.GetSeq();
                            WSField theUsrCusHeadField = new WSField(WCFieldCateID.User_Custom_Head, seq, "");
                            theHeadField = theUsrCusHeadField;
                            xGrobal.GetGlobal().TempCard.UserCustom.SetField(ref theHeadField);
                        }
                        ((WEditUintData_UserCustom)StackPanelData.Children[i]).SetFieldHead(ref theHeadField);
                        ((WEditUintData_UserCustom)StackPanelData.Children[i]).SetFieldContent(ref theContentField);
                        ((WEditUintData_UserCustom)StackPanelData.Children[i]).Visibility = Visibility.Visible;
                        // In edit mode each shown row is unlocked and loses the bold read-only
                        // style.
                        if (!xGrobal.GetGlobal().IsReadOnly)
                        {
                            WEditUintData_UserCustom theUserControl = (WEditUintData_UserCustom)StackPanelData.Children[i];
                            if (theUserControl != null)
                            {
                                if (!xGrobal.GetGlobal().IsReadOnly && theUserControl.DataElement.theText.IsReadOnly)
                                {
                                    theUserControl.DataElement.theText.IsReadOnly = false;
                                    theUserControl.DataElement.theText.FontWeight = System.Windows.FontWeights.Normal;
                                }
                            }
                        }
                    }
                    else
                    {
                        ((WEditUintData_UserCustom)StackPanelData.Children[i]).Visibility = Visibility.Hidden;
                    }
                }
                CheckUIVisibility();
            }
        }

        /// <summary>
        /// Has an empty body, so the calls from AddUintData and UpdateUIData change nothing.
        /// </summary>
        private void ClearAdder()
        {
        }
        /// <summary>
        /// In edit mode the title and border show, and the add button shows only while the group
        /// count is below SGMC_USERCUSTOM, hiding once it reaches it. In read-only mode the title
        /// and border show only when at least one group exists, and the add button always hides.
        /// </summary>
        private void CheckUIVisibility()
        {
            if (!xGrobal.GetGlobal().IsReadOnly)
            {
                if (xGrobal.GetGlobal().TempCard != null)
                {
                    if (xGrobal.GetGlobal().TempCard.UserCustom.Count < (int)SHARE_GROUP_MAX_COUNT.SGMC_USERCUSTOM)
                    {
                        BN_GroupAdder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        BN_GroupAdder.Visibility = Visibility.Hidden;
                    }
                }
                GroupTitle.Visibility = Visibility.Visible;
                BorderUserCustom.Visibility = Visibility.Visible;
            }
            else
            {
                if(xGrobal.GetGlobal().TempCard.UserCustom.Count > 0)
                {
                    GroupTitle.Visibility = Visibility.Visible;
                    BorderUserCustom.Visibility = Visibility.Visible;
                }
                else
                {
                    GroupTitle.Visibility = Visibility.Hidden;
                    BorderUserCustom.Visibility = Visibility.Hidden;
                }
                BN_GroupAdder.Visibility = Visibility.Hidden;
            }
        }
        #endregion
    }
}
