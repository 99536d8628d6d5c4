/*
 * Lets the user choose which card fields appear as list-view columns, in what order, and with what
 * width and alignment. The constructor first loads the current column definitions into
 * CurrentFieldsList through LoadColumnSetting. It then builds one expander of checkboxes per card
 * group in AllFieldsList, pre-checking each box whose field already has a column. Checking or
 * unchecking a box adds or removes a column item, and the Up, Down and Delete buttons keep a
 * User_Define field and the Office_Email field with the same sequence number next to each other.
 * Selecting a column loads its width and alignment into editors that write back into that item's
 * ColumnDef. OnBtnApply and OnBtnOK collect the ColumnDefs in list order and save them through
 * m_listCol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using MiriVio;
using WSBSystem;
using WSBUtility;
using WSBScan;
using Forms = System.Windows.Forms;
using Microsoft.Win32;

namespace WSAUtilityUI
{
    /// <summary>
    /// FieldSettingUI.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FieldSettingUI : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Column definitions the dialog started from. Checkbox states are taken from this list,
        /// and it supplies the width restored after invalid input. It can be the global
        /// CardCollection list itself, so RemoveAt and SetName calls here change that list.
        /// </summary>
        private List<WSBSystem.ColumnDefine> m_ColumnDefList;
        /// <summary>
        /// Every checkbox created by this control, so DelBtn_Click and Default_Click can find a box
        /// by its FieldID without walking the expander tree.
        /// </summary>
        private List<WSCheckField> m_CheckFieldList;
        /// <summary>
        /// Source of the stored display columns and of the defaults, and the target of the save. It
        /// must be set before LoadColumnSetting runs, because that method falls back to it.
        /// </summary>
        private WSBSystem.ListColumn m_listCol;
        /// <summary>
        /// Panel rebuilt by FieldSettingUI_OnUserDefineModify. While it is null, that handler does
        /// nothing.
        /// </summary>
        private StackPanel m_UserDefPanel;

        /// <summary>
        /// Builds the whole dialog only when both the system object and a current project exist.
        /// Otherwise the control stays empty and no handlers are attached. lParam is not read.
        /// </summary>
        public FieldSettingUI(Object lParam)
        {
            InitializeComponent();

            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                if (WSBSystem.WSSystem.GetSystem().GetCurrProject() != null)
                {
                    // The Loaded handler selects the first column and sets the localized captions
                    // once the visual tree exists.
                    this.Loaded += new RoutedEventHandler(FieldSettingUI_Loaded);
                    this.CurrentFieldsList.SelectionChanged += new SelectionChangedEventHandler(this.CurrentFieldsList_SelectionChanged);
                    // Passes this control to the system event object under the column-save
                    // notification.
                    WSBSystem.WSSystem.GetSystem().GetEvent().NotifyListViewColumnSave(this);

                    m_CheckFieldList = new List<WSCheckField>();

                    // Must be assigned before LoadColumnSetting, which reads m_listCol when the
                    // global column list is empty.
                    m_listCol = WSBSystem.WSSystem.GetSystem().GetCurrProject().GetProjectSetting().GetListViewColumn();

                    MiriVio.WDisplayCard card = WSBSystem.WSSystem.GetSystem().GetDisplayCard();

                    // Has to run before the group loop, because each checkbox's initial IsChecked
                    // is decided by searching m_ColumnDefList.
                    LoadColumnSetting();

                    int nCount = card.GroupCount;
                    // Starts at 1, so group 0 never gets an expander. With GroupCount 5, for
                    // example, groups 1 to 4 are visited.
                    for (int groupIndex = 1; groupIndex < nCount; groupIndex++)
                    {
                        // Created before the skip tests, so the expander of a skipped group is
                        // simply discarded.
                        System.Windows.Controls.Expander hExpander = new Expander();

                        // The image-file and category groups get no expander.
                        if (groupIndex == (int)MiriVio.SHARE_GROUP.SG_IMAGEFILE || groupIndex == (int)MiriVio.SHARE_GROUP.SG_CATEGORY)
                        {
                            continue;
                        }
                        else
                        {
                            // This header text is also the key later used to find the user-custom
                            // expander, by comparing it with card.GroupName(SG_USERCUSTOM).
                            hExpander.Header = card.GroupName((MiriVio.SHARE_GROUP)groupIndex);
                            hExpander.Margin = new Thickness(10, 0, 0, 0);

                            List<MiriVio.WCFieldCateID> cateIDList = card.GetCatesByGroup((MiriVio.SHARE_GROUP)groupIndex);

                            System.Windows.Controls.StackPanel fieldPanel = new StackPanel();

                            // User-define and social groups are also left out of the panel. Their
                            // category list has already been fetched but is unused.
                            if (groupIndex == (int)MiriVio.SHARE_GROUP.SG_USERDEFINE || groupIndex == (int)MiriVio.SHARE_GROUP.SG_SOCIAL)
                            {
                                continue;
                            }

                            // A group whose first category is User_Define is built index by index.
                            // When the group has a second category, its field with the same index
                            // follows right after, giving the order first[0], second[0], first[1],
                            // second[1], and so on.
                            if (cateIDList.Count > 0 && cateIDList[0] == WCFieldCateID.User_Define)
                            {
                                // Number of fields in the category. Both categories are walked up
                                // to this count, which is read from the first category only.
                                int nMaxCount = MiriVio.WSCard.GetFieldCateMaxCount(cateIDList[0]);

                                for (int idCount = 0; idCount < nMaxCount; idCount++)
                                {
                                    // The field ID is the category value times 16 plus the index.
                                    // For example, category value 3 with index 2 gives ID 50.
                                    WCFieldID eFieldId = ((WCFieldID)((int)cateIDList[0] * 16 + idCount));
                                    string strFieldName = card.FieldName(eFieldId, true);

                                    WSCheckField hItem = new WSCheckField();
                                    hItem.OnCmdCheck += new WSCheckField.EventCheck(aCheckField_OnCmdCheck);

                                    // A box starts checked only when some column definition
                                    // already uses its field. The break stops at the first match.
                                    if (m_ColumnDefList != null)
                                    {
                                        foreach (WSBSystem.ColumnDefine data in m_ColumnDefList)
                                        {
                                            if (data.wcField == eFieldId)
                                            {
                                                hItem.IsChecked = true;
                                                break;
                                            }
                                        }
                                    }


                                    hItem.Header = strFieldName;
                                    hItem.FieldID = eFieldId;

                                    m_CheckFieldList.Add(hItem);
                                    fieldPanel.Children.Add(hItem);

                                    // 정적 컬럼의 경우 수신/ 발신자 2개
                                    if (cateIDList.Count > 1)
                                    {
                                        // Partner field of the second category at the same index.
                                        // Its ID is built with the same times-16 rule, so index 2
                                        // of category 4 gives 66.
                                        WCFieldID eFieldId2 = ((WCFieldID)((int)cateIDList[1] * 16 + idCount));
                                        string strFieldName2 = card.FieldName(eFieldId2, true);

                                        WSCheckField hItem2 = new WSCheckField();
                                        hItem2.OnCmdCheck += new WSCheckField.EventCheck(aCheckField_OnCmdCheck);

                                        if (m_ColumnDefList != null)
                                        {
                                            foreach (WSBSystem.ColumnDefine data in m_ColumnDefList)
                                            {
                                                if (data.wcField == eFieldId2)
                                                {
                                                    hItem2.IsChecked = true;
                                                    break;
                                                }
                                            }
                                        }

                                        hItem2.Header = strFieldName2;
                                        hItem2.FieldID = eFieldId2;

                                        m_CheckFieldList.Add(hItem2);
                                        fieldPanel.Children.Add(hItem2);
                                    }
                                }
                            }
                            else
                            {
                                // Ordinary groups: every category of the group contributes its own
                                // run of checkboxes, one category after another.
                                foreach (WCFieldCateID cateID in cateIDList)
                                {
                                    int nMaxCount = MiriVio.WSCard.GetFieldCateMaxCount(cateID);
                                    // A max count of -1 means the category has exactly one field
                                    // at index 0, so one box with ID cateID*16 is made. The for
                                    // loop below then does not run. A count of 0 makes no box at
                                    // all.
                                    if (nMaxCount == -1)
                                    {
                                        WCFieldID eFieldId = ((WCFieldID)((int)cateID * 16));
                                        string strFieldName = card.FieldName(eFieldId, true);

                                        WSCheckField hItem = new WSCheckField();
                                        hItem.OnCmdCheck += new WSCheckField.EventCheck(aCheckField_OnCmdCheck);

                                        if (m_ColumnDefList != null)
                                        {
                                            foreach (WSBSystem.ColumnDefine data in m_ColumnDefList)
                                            {
                                                if (data.wcField == eFieldId)
                                                {
                                                    hItem.IsChecked = true;
                                                    break;
                                                }
                                            }
                                        }

                                        hItem.Header = strFieldName;
                                        hItem.FieldID = eFieldId;

                                        m_CheckFieldList.Add(hItem);
                                        fieldPanel.Children.Add(hItem);
                                    }

                                    // Categories with a positive count get one box per index, 0 to
                                    // count-1. A count of 4 on category 2, for example, yields IDs
                                    // 32 to 35.
                                    for (int idCount = 0; idCount < nMaxCount; idCount++)
                                    {
                                        WCFieldID eFieldId = ((WCFieldID)((int)cateID * 16 + idCount));
                                        string strFieldName = card.FieldName(eFieldId, true);

                                        WSCheckField hItem = new WSCheckField();
                                        hItem.OnCmdCheck += new WSCheckField.EventCheck(aCheckField_OnCmdCheck);

                                        if (m_ColumnDefList != null)
                                        {
                                            foreach (WSBSystem.ColumnDefine data in m_ColumnDefList)
                                            {
                                                if (data.wcField == eFieldId)
                                                {
                                                    hItem.IsChecked = true;
                                                    break;
                                                }
                                            }
                                        }

                                        hItem.Header = strFieldName;
                                        hItem.FieldID = eFieldId;

                                        m_CheckFieldList.Add(hItem);
                                        fieldPanel.Children.Add(hItem);
                                    }
                                }
                            }
                            // Expanders are appended in group-index order, so the panel order
                            // follows the card's group numbering.
                            hExpander.Content = fieldPanel;

                            this.AllFieldsList.Children.Add(hExpander);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resyncs the user-define checkboxes, the column list and m_ColumnDefList with the
        /// project's current valid user-define entries. Matching entries are renamed, and columns
        /// whose field no longer exists are removed.
        /// </summary>
        private void FieldSettingUI_OnUserDefineModify(object sender, UserDefineModifyEventArgs e)
        {
            if (m_UserDefPanel != null)
            {
                if (WSBSystem.WSSystem.GetSystem().GetCurrProject() != null)
                {
                    // The panel is emptied and refilled. New boxes are appended to
                    // m_CheckFieldList, and the boxes already in that list stay there.
                    m_UserDefPanel.Children.Clear();

                    // The valid user-define entries are the reference set. Any user-define column
                    // whose field is not in this list is treated as stale below.
                    List<WCUserDefine> userDefineList = WSBSystem.WSSystem.GetSystem().GetCurrProject().GetProjectSetting().GetValidateUserDefine();

                    foreach (WCUserDefine data in userDefineList)
                    {
                        WSCheckField hItem = new WSCheckField();
                        hItem.OnCmdCheck += new WSCheckField.EventCheck(aCheckField_OnCmdCheck);

                        if (m_ColumnDefList != null)
                        {
                            foreach (WSBSystem.ColumnDefine data2 in m_ColumnDefList)
                            {
                                if (data.FieldID == data2.wcField)
                                {
                                    // A column definition that is still valid takes the possibly
                                    // renamed label, and its box starts checked.
                                    data2.SetName(data.Name);
                                    hItem.IsChecked = true;
                                    break;
                                }
                            }
                        }

                        hItem.Header = data.Name;
                        hItem.FieldID = (data.FieldID);

                        m_CheckFieldList.Add(hItem);
                        m_UserDefPanel.Children.Add(hItem);
                    }

                    // First pass over the visible columns. Valid user-define items are renamed in
                    // place, and stale ones are only counted here, so removal does not shift the
                    // indices of items still being scanned.
                    List<int> checkItem = new List<int>();

                    for (int i = 0; i < CurrentFieldsList.Items.Count; i++)
                    {

                        if (CurrentFieldsList.Items[i] is WSListOptionItem)
                        {
                            WSListOptionItem pItem = CurrentFieldsList.Items[i] as WSListOptionItem;

                            // Only fields whose category maps to the user-define share group are
                            // examined. Every other column is left alone.
                            if (MiriVio.WSCard.GetShareGroupByCateID(MiriVio.WSField.GetCateID(pItem.ColumnDef.wcField)) == MiriVio.SHARE_GROUP.SG_USERDEFINE)
                            {
                                bool isHave = false;
                                foreach (WCUserDefine data2 in userDefineList)
                                {
                                    if (pItem.ColumnDef.wcField == data2.FieldID)
                                    {
                                        pItem.ColumnDef.SetName(data2.Name);
                                        pItem.Text = data2.Name;
                                        isHave = true;
                                        break;
                                    }
                                }

                                if (isHave == false)
                                {
                                    checkItem.Add(i);
                                }
                            }
                        }
                    }
                    // Only the number of collected indices matters. Each pass rescans from the
                    // start and removes the first remaining stale item. For example, two stale
                    // items at positions 1 and 3 lead to two passes, each removing whichever stale
                    // item comes first at that moment.
                    foreach (int checkIndex in checkItem)
                    {
                        for (int i = 0; i < CurrentFieldsList.Items.Count; i++)
                        {

                            if (CurrentFieldsList.Items[i] is WSListOptionItem)
                            {
                                WSListOptionItem pItem = CurrentFieldsList.Items[i] as WSListOptionItem;

                                if (MiriVio.WSCard.GetShareGroupByCateID(MiriVio.WSField.GetCateID(pItem.ColumnDef.wcField)) == MiriVio.SHARE_GROUP.SG_USERDEFINE)
                                {
                                    bool isHave = false;
                                    foreach (WCUserDefine data2 in userDefineList)
                                    {
                                        if (pItem.ColumnDef.wcField == data2.FieldID)
                                        {
                                            isHave = true;
                                            break;
                                        }
                                    }

                                    if (isHave == false)
                                    {
                                        CurrentFieldsList.Items.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Same count-then-remove process applied to m_ColumnDefList. ii counts every
                    // definition, not only user-define ones, so it mirrors list positions.
                    checkItem.Clear();
                    int ii = 0;
                    foreach (WSBSystem.ColumnDefine data in m_ColumnDefList)
                    {
                        if (MiriVio.WSCard.GetShareGroupByCateID(MiriVio.WSField.GetCateID(data.wcField)) == MiriVio.SHARE_GROUP.SG_USERDEFINE)
                        {
                            bool isHave = false;
                            foreach (WCUserDefine data2 in userDefineList)
                            {
                                if (data.wcField == data2.FieldID)
                                {
                                    isHave = true;
                                    break;
                                }
                            }

                            if (isHave == false)
                            {
                                checkItem.Add(ii);
                            }
                        }
                        ii++;
                    }

                    // As above, each pass removes the first remaining stale definition. j tracks
                    // its position, so RemoveAt hits the right entry even though earlier passes
                    // have shortened the list.
                    foreach (int checkIndex in checkItem)
                    {
                        int j=0;
                        foreach (WSBSystem.ColumnDefine data in m_ColumnDefList)
                        {
                            if (MiriVio.WSCard.GetShareGroupByCateID(MiriVio.WSField.GetCateID(data.wcField)) == MiriVio.SHARE_GROUP.SG_USERDEFINE)
                            {
                                bool isHave = false;
                                foreach (WCUserDefine data2 in userDefineList)
                                {
                                    if (data.wcField == data2.FieldID)
                                    {
                                        isHave = true;
                                        break;
                                    }
                                }

                                if (isHave == false)
                                {
                                    m_ColumnDefList.RemoveAt(j);
                                    break;
                                }
                            }
                            j++;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the template is applied. Selecting item 0 raises SelectionChanged, which
        /// loads its width and alignment and sets the Up and Down buttons.
        /// </summary>
        private void FieldSettingUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (CurrentFieldsList.Items.Count > 0)
            {
                CurrentFieldsList.SelectedIndex = 0;
                // With a single column there is nothing to move down to, so DownBtn stays as the
                // XAML sets it.
                if (CurrentFieldsList.Items.Count > 1)
                    DownBtn.IsEnabled = true;
            }
            // Both handlers mark the event handled, which stops the context menu from opening over
            // either list.
            AllFieldScroll.ContextMenuOpening += new ContextMenuEventHandler(AllFieldScroll_ContextMenuOpening);
            CurrentFieldsList.ContextMenuOpening += new ContextMenuEventHandler(CurrentFieldsList_ContextMenuOpening);

            // 문구 다국어 처리
            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                // Captions come from the UI string table by numeric ID, so changing the text means
                // changing that table, not this code.
                this.AllowFieldsBox.Header = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 1);
                this.CurrentFieldsBox.Header = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 2);
                this.FieldDetail.Content = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 7) + ":";
                this.WidthLabel.Content = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 8);
                this.PixelLabel.Content = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 9);
                this.AlignmentLabel.Content = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 10);
                this.LeftRadio.Content = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 11);
                this.CenterRadio.Content = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 12);
                this.RightRadio.Content = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 13);
                this.UpBtn.Content = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 3);
                this.DownBtn.Content = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 4);
                this.RemoveBtn.Content = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 5);
                this.Default.Content = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 6);
            }
        }
        /// <summary>
        /// Setting Handled stops the list's context menu from opening.
        /// </summary>
        private void CurrentFieldsList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Same suppression for the scroll viewer that holds the field checkboxes.
        /// </summary>
        private void AllFieldScroll_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Reacts to a field checkbox changing state. e.lParam carries the new checked state and
        /// e.Param the field ID. A checked box appends a column, and an unchecked box removes one.
        /// The paired User_Define or Office_Email box with the same sequence number is then checked
        /// or unchecked as well.
        /// </summary>
        private void aCheckField_OnCmdCheck(object sender, CheckEventArgs e)
        {
            if (sender is System.Windows.Controls.CheckBox)
            {
                if (e != null)
                {
                    if ((bool)e.lParam)     // IsChecked
                    {
                        // Param is reinterpreted as a field ID. Only positive IDs produce a new
                        // column, so a zero ID still goes through the pairing logic below but adds
                        // nothing.
                        MiriVio.WCFieldID eFieldId = ((MiriVio.WCFieldID)e.Param);

                        if ((int)eFieldId > 0)
                        {
                            MiriVio.WDisplayCard card = WSBSystem.WSSystem.GetSystem().GetDisplayCard();
                            string strFieldName = card.FieldName(eFieldId, true);
                            WSListOptionItem pItem = new WSListOptionItem();

                            // New columns always start at width 120 and left alignment, whatever
                            // the stored definition of that field holds.
                            pItem.SetItem(strFieldName, eFieldId, 120, System.Windows.TextAlignment.Left);

                            // Only the first item gets a 4-pixel top margin. Later items get 2,
                            // matching LoadColumnSetting and Default_Click.
                            if (CurrentFieldsList.Items.Count == 0)
                                pItem.Margin = new Thickness(10, 4, 0, 2);
                            else
                                pItem.Margin = new Thickness(10, 2, 0, 2);
                            CurrentFieldsList.Items.Add(pItem);
                            CurrentFieldsList.SelectedIndex = CurrentFieldsList.Items.Count - 1;
                        }

                        // A user-define field drags its Office_Email partner along. In the
                        // user-custom expander, the email box with the same sequence number is
                        // checked if it was not already.
                        if (MiriVio.WSField.GetCateID(eFieldId) == MiriVio.WCFieldCateID.User_Define)
                        {
                            MiriVio.WDisplayCard card = WSBSystem.WSSystem.GetSystem().GetDisplayCard();
                            foreach (UIElement element in this.AllFieldsList.Children)
                            {
                                if (element is System.Windows.Controls.Expander)
                                {
                                    Expander hExpander = element as Expander;
                                    // The expander is found by comparing its header text with the
                                    // group name, so renaming the header would break this lookup.
                                    if ((string)hExpander.Header == card.GroupName(MiriVio.SHARE_GROUP.SG_USERCUSTOM))
                                    {
                                        if (hExpander.Content is Panel)
                                        {
                                            Panel contentView = hExpander.Content as Panel;
                                            bool bFlag = true;
                                            foreach (UIElement element2 in contentView.Children)
                                            {
                                                if (element2 is WSCheckField)
                                                {
                                                    WSCheckField checkBox = element2 as WSCheckField;

                                                    if (MiriVio.WSField.GetCateID(checkBox.FieldID) == MiriVio.WCFieldCateID.Office_Email)
                                                    {
                                                        if (MiriVio.WSField.GetFieldSeq(checkBox.FieldID) == MiriVio.WSField.GetFieldSeq(eFieldId))
                                                        {
                                                            if (checkBox.IsChecked == false)
                                                            {
                                                                checkBox.IsChecked = true;
                                                                bFlag = false;
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // bFlag stays true when no partner box had to be
                                            // checked, meaning the email column may already exist.
                                            // It is moved to the end so it follows the user column
                                            // just added. For example, [A, E2] plus checked U2
                                            // becomes [A, E2, U2] and then [A, U2, E2].
                                            if (bFlag)
                                            {
                                                WSListOptionItem item = null;
                                                foreach (WSListOptionItem item2 in CurrentFieldsList.Items)
                                                {
                                                    if (MiriVio.WSField.GetCateID(item2.ColumnDef.wcField) == MiriVio.WCFieldCateID.Office_Email)
                                                    {
                                                        if (MiriVio.WSField.GetFieldSeq(item2.ColumnDef.wcField) == MiriVio.WSField.GetFieldSeq(eFieldId))
                                                        {
                                                            item = item2;
                                                            CurrentFieldsList.Items.Remove(item2);
                                                            break;
                                                        }
                                                    }
                                                }

                                                if (item != null)
                                                    CurrentFieldsList.Items.Add(item);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (MiriVio.WSField.GetCateID(eFieldId) == MiriVio.WCFieldCateID.Office_Email)
                        {
                            // Mirror case: checking an email field also checks the User_Define box
                            // with the same sequence number in the user-custom expander.
                            MiriVio.WDisplayCard card = WSBSystem.WSSystem.GetSystem().GetDisplayCard();
                            foreach (UIElement element in this.AllFieldsList.Children)
                            {
                                if (element is System.Windows.Controls.Expander)
                                {
                                    Expander hExpander = element as Expander;
                                    if ((string)hExpander.Header == card.GroupName(MiriVio.SHARE_GROUP.SG_USERCUSTOM))
                                    {

                                        if (hExpander.Content is Panel)
                                        {
                                            Panel contentView = hExpander.Content as Panel;
                                            bool bFlag = true;
                                            foreach (UIElement element2 in contentView.Children)
                                            {
                                                if (element2 is WSCheckField)
                                                {
                                                    WSCheckField checkBox = element2 as WSCheckField;

                                                    if (MiriVio.WSField.GetCateID(checkBox.FieldID) == MiriVio.WCFieldCateID.User_Define)
                                                    {
                                                        if (MiriVio.WSField.GetFieldSeq(checkBox.FieldID) == MiriVio.WSField.GetFieldSeq(eFieldId))
                                                        {
                                                            if (checkBox.IsChecked == false)
                                                            {
                                                                checkBox.IsChecked = true;
                                                                bFlag = false;
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // Only when a partner box was newly checked is the
                                            // email column moved to the end, after anything
                                            // appended while that partner was being checked.
                                            if (bFlag == false)
                                            {
                                                WSListOptionItem item = null;
                                                foreach (WSListOptionItem item2 in CurrentFieldsList.Items)
                                                {
                                                    if (MiriVio.WSField.GetCateID(item2.ColumnDef.wcField) == MiriVio.WCFieldCateID.Office_Email)
                                                    {
                                                        if (MiriVio.WSField.GetFieldSeq(item2.ColumnDef.wcField) == MiriVio.WSField.GetFieldSeq(eFieldId))
                                                        {
                                                            item = item2;
                                                            CurrentFieldsList.Items.Remove(item2);
                                                            break;
                                                        }
                                                    }
                                                }

                                                CurrentFieldsList.Items.Add(item);
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Unchecked: the first column item with this field ID is removed.
                        MiriVio.WCFieldID eFieldId = ((MiriVio.WCFieldID)e.Param);

                        for (int j = 0; j < CurrentFieldsList.Items.Count; j++)
                        {
                            WSListOptionItem pItem = (WSListOptionItem)CurrentFieldsList.Items[j];

                            if (pItem != null)
                            {
                                if (pItem.ColumnDef.wcField == eFieldId)
                                {
                                    CurrentFieldsList.Items.RemoveAt(j);

                                    // Selection stays at the same position, now the next item. If
                                    // the removed item was last, selection moves to the new last
                                    // item. An empty list keeps no selection.
                                    if (j < CurrentFieldsList.Items.Count && j >= 0)
                                        CurrentFieldsList.SelectedIndex = j;
                                    else if (j >= CurrentFieldsList.Items.Count)
                                    {
                                        if (CurrentFieldsList.Items.Count - 1 >= 0)
                                            CurrentFieldsList.SelectedIndex = CurrentFieldsList.Items.Count - 1;
                                    }
                                    break;
                                }
                            }
                        }
                            // Unchecking either half of a User_Define and Office_Email pair also
                            // unchecks the other half's box with the same sequence number.
                            if (MiriVio.WSField.GetCateID(eFieldId) == MiriVio.WCFieldCateID.User_Define)
                            {
                                MiriVio.WDisplayCard card = WSBSystem.WSSystem.GetSystem().GetDisplayCard();
                                foreach (UIElement element in this.AllFieldsList.Children)
                                {
                                    if (element is System.Windows.Controls.Expander)
                                    {
                                        Expander hExpander = element as Expander;
                                        if ((string)hExpander.Header == card.GroupName(MiriVio.SHARE_GROUP.SG_USERCUSTOM))
                                        {
                                            if (hExpander.Content is Panel)
                                            {
                                                Panel contentView = hExpander.Content as Panel;
                                                foreach (UIElement element2 in contentView.Children)
                                                {
                                                    if (element2 is WSCheckField)
                                                    {
                                                        WSCheckField checkBox = element2 as WSCheckField;

                                                        if (MiriVio.WSField.GetCateID(checkBox.FieldID) == MiriVio.WCFieldCateID.Office_Email)
                                                        {
                                                            if (MiriVio.WSField.GetFieldSeq(checkBox.FieldID) == MiriVio.WSField.GetFieldSeq(eFieldId))
                                                            {
                                                                if (checkBox.IsChecked == true)
                                                                    checkBox.IsChecked = false;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (MiriVio.WSField.GetCateID(eFieldId) == MiriVio.WCFieldCateID.Office_Email)
                            {
                                MiriVio.WDisplayCard card = WSBSystem.WSSystem.GetSystem().GetDisplayCard();
                                foreach (UIElement element in this.AllFieldsList.Children)
                                {
                                    if (element is System.Windows.Controls.Expander)
                                    {
                                        Expander hExpander = element as Expander;
                                        if ((string)hExpander.Header == card.GroupName(MiriVio.SHARE_GROUP.SG_USERCUSTOM))
                                        {
                                            if (hExpander.Content is Panel)
                                            {
                                                Panel contentView = hExpander.Content as Panel;
                                                foreach (UIElement element2 in contentView.Children)
                                                {
                                                    if (element2 is WSCheckField)
                                                    {
                                                        WSCheckField checkBox = element2 as WSCheckField;

                                                        if (MiriVio.WSField.GetCateID(checkBox.FieldID) == MiriVio.WCFieldCateID.User_Define)
                                                        {
                                                            if (MiriVio.WSField.GetFieldSeq(checkBox.FieldID) == MiriVio.WSField.GetFieldSeq(eFieldId))
                                                            {
                                                                if (checkBox.IsChecked == true)
                                                                    checkBox.IsChecked = false;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                    }
                    // Reported for both checking and unchecking, so listeners learn that the
                    // displayed-field option changed.
                    WSystem.GetEvent().NotifyOptionModify(sender, WSBSystem.OptionID.OPID_DISPLAY_FIELD);
                }
            }
        }

        /// <summary>
        /// Loads the selected column's width and alignment into the editors and sets which move
        /// buttons are usable for its position.
        /// </summary>
        private void CurrentFieldsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.ListBox)
            {
                // The width handlers are detached so that writing ColumnWidth.Text below neither
                // changes the ColumnDef nor raises NotifyOptionModify. They are reattached only
                // when an item is selected.
                ColumnWidth.PreviewTextInput -= new TextCompositionEventHandler(ColumnWidth_PreviewTextInput);
                ColumnWidth.TextChanged -= new TextChangedEventHandler(ColumnWidth_TextChanged);


                WSListOptionItem pItem = (WSListOptionItem)((System.Windows.Controls.ListBox)sender).SelectedItem;

                if (pItem != null)
                {
                    int nIndex = ((System.Windows.Controls.ListBox)sender).SelectedIndex;

                    // A user-define column always has its email partner right after it. Down is
                    // disabled from the second-to-last index on. With 5 items, indices 3 and 4
                    // cannot move down.
                    if (MiriVio.WSField.GetCateID(pItem.ColumnDef.wcField) == MiriVio.WCFieldCateID.User_Define)
                    {
                        // With two or fewer items, a pair fills the list, so neither move is
                        // possible.
                        if (((System.Windows.Controls.ListBox)sender).Items.Count > 2)
                        {
                            if (nIndex == 0)
                            {
                                UpBtn.IsEnabled = false;
                                DownBtn.IsEnabled = true;
                            }
                            else if (nIndex >= ((System.Windows.Controls.ListBox)sender).Items.Count - 2)
                            {
                                DownBtn.IsEnabled = false;
                                UpBtn.IsEnabled = true;
                            }
                            else
                            {
                                DownBtn.IsEnabled = true;
                                UpBtn.IsEnabled = true;
                            }
                        }
                        else
                        {
                            UpBtn.IsEnabled = false;
                            DownBtn.IsEnabled = false;
                        }
                    }
                    else if (MiriVio.WSField.GetCateID(pItem.ColumnDef.wcField) == MiriVio.WCFieldCateID.Office_Email)
                    {
                        if (((System.Windows.Controls.ListBox)sender).Items.Count > 2)
                        {
                            // An email column sits behind its user partner, so it cannot move up
                            // from index 0 or 1.
                            if (nIndex <= 1)
                            {
                                UpBtn.IsEnabled = false;
                                DownBtn.IsEnabled = true;
                            }
                            else if (nIndex == ((System.Windows.Controls.ListBox)sender).Items.Count - 1)
                            {
                                DownBtn.IsEnabled = false;
                                UpBtn.IsEnabled = true;
                            }
                            else
                            {
                                DownBtn.IsEnabled = true;
                                UpBtn.IsEnabled = true;
                            }
                        }
                        else
                        {
                            UpBtn.IsEnabled = false;
                            DownBtn.IsEnabled = false;
                        }
                    }
                    else
                    {
                        // Ordinary columns: Up is off at index 0 and Down is off at the last
                        // index. An empty list also disables Remove.
                        if (((System.Windows.Controls.ListBox)sender).Items.Count > 1)
                        {
                            if (nIndex == 0)
                            {
                                UpBtn.IsEnabled = false;
                                DownBtn.IsEnabled = true;
                            }
                            else if (nIndex == ((System.Windows.Controls.ListBox)sender).Items.Count - 1)
                            {
                                DownBtn.IsEnabled = false;
                                UpBtn.IsEnabled = true;
                            }
                            else
                            {
                                DownBtn.IsEnabled = true;
                                UpBtn.IsEnabled = true;
                            }
                        }
                        else if (((System.Windows.Controls.ListBox)sender).Items.Count == 0)
                        {
                            UpBtn.IsEnabled = false;
                            DownBtn.IsEnabled = false;
                            RemoveBtn.IsEnabled = false;
                        }
                        else
                        {
                            UpBtn.IsEnabled = false;
                            DownBtn.IsEnabled = false;
                        }
                    }

                    // Shows the stored width before reattaching, so this write raises no change.
                    ColumnWidth.Text = pItem.ColumnDef.uWidth.ToString();
                    ColumnWidth.PreviewTextInput += new TextCompositionEventHandler(ColumnWidth_PreviewTextInput);
                    ColumnWidth.TextChanged += new TextChangedEventHandler(ColumnWidth_TextChanged);

                    // Alignment is shown through the radio group. Any value other than Center or
                    // Right is shown as Left.
                    if (pItem.ColumnDef.colAlign == TextAlignment.Center)
                        CenterRadio.IsChecked = true;
                    else if (pItem.ColumnDef.colAlign == TextAlignment.Right)
                        RightRadio.IsChecked = true;
                    else
                        LeftRadio.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Writes the edited width into the selected column when the text is a whole number. Empty
        /// text is ignored, and the previous width is kept.
        /// </summary>
        private void ColumnWidth_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender is System.Windows.Controls.TextBox)
                {
                    System.Windows.Controls.TextBox pEditBox = sender as System.Windows.Controls.TextBox;

                    WSListOptionItem pItem = CurrentFieldsList.SelectedItem as WSListOptionItem;

                    if (pItem != null)
                    {
                        int nWidth = -1;

                        // The text must parse as an int first. Text such as "-5" passes that test,
                        // but uint.Parse then throws, the catch below writes the message to the
                        // console, and the width is left unchanged.
                        if (int.TryParse(pEditBox.Text, out nWidth))
                        {
                            pItem.ColumnDef.uWidth = uint.Parse(pEditBox.Text);
                            WSystem.GetEvent().NotifyOptionModify(sender, WSBSystem.OptionID.OPID_DISPLAY_FIELD);
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }

        /// <summary>
        /// Filters each typed chunk before it reaches the width box. Digits pass, Enter passes, and
        /// anything else is blocked with a message.
        /// </summary>
        private void ColumnWidth_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (sender is System.Windows.Controls.TextBox)
            {
                System.Windows.Controls.TextBox pEditBox = sender as System.Windows.Controls.TextBox;

                int nWidth = -1;

                // Enter arrives as a carriage return and is let through without a message.
                if (e.Text == "\r")
                {
                    return;
                }
                // A non-digit, including "-", shows the notice and then restores the selected
                // column's width from its definition in m_ColumnDefList.
                if (!int.TryParse(e.Text, out nWidth))
                {
                    string strNoti = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 135);

                    WSBSystem.WSSystem.GetSystem().ShowMessageBox(strNoti, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);

                    // The selected column is matched to its stored definition by field ID. A
                    // column added later through a checkbox has no entry there, and then nothing
                    // is restored.
                    WSListOptionItem pItem = CurrentFieldsList.SelectedItem as WSListOptionItem;

                    foreach (WSBSystem.ColumnDefine data in m_ColumnDefList)
                    {
                        if (pItem.ColumnDef.wcField == data.wcField)
                        {
                            pItem.ColumnDef.uWidth = data.uWidth;
                            pEditBox.Text = data.uWidth.ToString();
                            break;
                        }
                    }
                    // Marking the event handled stops the rejected character from being inserted.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Drops the references to the column definitions and checkboxes when the object is
        /// collected.
        /// </summary>
        ~FieldSettingUI()
        {
            m_ColumnDefList = null;
            if (m_CheckFieldList != null) m_CheckFieldList.Clear(); m_CheckFieldList = null;
        }

        /// <summary>
        /// Picks the starting column set in priority order. The global CardCollection list is used
        /// if it is non-empty, then the stored display columns from m_listCol, and then the
        /// defaults. One list item is added per definition, in its order.
        /// </summary>
        internal void LoadColumnSetting()
        {
            if (WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.ColumnDefList != null)
            {
                // Assigns the global list itself, not a copy, so later edits to m_ColumnDefList in
                // this control act on the shared list.
                if (WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.ColumnDefList.Count > 0)
                    m_ColumnDefList = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.ColumnDefList;
            }

            if (m_ColumnDefList == null || m_ColumnDefList.Count <= 0)
            {
                m_ColumnDefList = m_listCol.GetDispaly();
            }
            // Each definition keeps its own width and alignment here, unlike columns added through
            // a checkbox, which start at 120 and Left.
            if (m_ColumnDefList != null && m_ColumnDefList.Count > 0)
            {
                foreach (WSBSystem.ColumnDefine data in m_ColumnDefList)
                {
                    WSListOptionItem hOption = new WSListOptionItem();
                    string strText = WSBSystem.WSSystem.GetSystem().GetDisplayCard().FieldName(data.wcField, true);
                    hOption.SetItem(strText, data.wcField, data.uWidth, data.colAlign);

                    if (CurrentFieldsList.Items.Count == 0)
                        hOption.Margin = new Thickness(10, 4, 0, 2);
                    else
                        hOption.Margin = new Thickness(10, 2, 0, 2);

                    CurrentFieldsList.Items.Add(hOption);
                }
            }
            else
            {
                // Reached only when both the global list and the stored display list are empty.
                m_ColumnDefList = m_listCol.GetDefault();
                foreach (WSBSystem.ColumnDefine data in m_ColumnDefList)
                {
                    WSListOptionItem hOption = new WSListOptionItem();
                    string strText = WSBSystem.WSSystem.GetSystem().GetDisplayCard().FieldName(data.wcField, true);
                    hOption.SetItem(strText, data.wcField, data.uWidth, data.colAlign);

                    if (CurrentFieldsList.Items.Count == 0)
                        hOption.Margin = new Thickness(10, 4, 0, 2);
                    else
                        hOption.Margin = new Thickness(10, 2, 0, 2);

                    CurrentFieldsList.Items.Add(hOption);
                }
            }

        }


        /// <summary>
        /// The current order of CurrentFieldsList becomes the saved column order. Each item's
        /// ColumnDef is passed as held, carrying any width and alignment edits.
        /// </summary>
        public void OnBtnApply()
        {
            List<WSBSystem.ColumnDefine> cardlist = new List<WSBSystem.ColumnDefine>();

            foreach (WSListOptionItem item in CurrentFieldsList.Items)
            {
                WSBSystem.ColumnDefine columnDefine = item.ColumnDef;

                cardlist.Add(columnDefine);
            }

            // Saves the list and then asks the list view to reload, so it picks up the new columns
            // right away.
            m_listCol.SaveDispaly(cardlist);

            WSBSystem.WSSystem.GetSystem().GetEvent().NotifyListViewReload(this);
        }

        /// <summary>
        /// Runs the same steps as OnBtnApply: the columns are collected in list order, saved and
        /// the list view is reloaded.
        /// </summary>
        public void OnBtnOK()
        {
            List<WSBSystem.ColumnDefine> cardlist = new List<WSBSystem.ColumnDefine>();

            foreach (WSListOptionItem item in CurrentFieldsList.Items)
            {
                WSBSystem.ColumnDefine columnDefine = item.ColumnDef;

                cardlist.Add(columnDefine);
            }

            m_listCol.SaveDispaly(cardlist);

            WSBSystem.WSSystem.GetSystem().GetEvent().NotifyListViewReload(this);
        }


        /// <summary>
        /// Short accessor for the system object, used for event notifications.
        /// </summary>
        private WSBSystem.WSSystem WSystem
        {
            get
            {
                return WSBSystem.WSSystem.GetSystem();
            }
        }

        /// <summary>
        /// Moves the selected column up one slot, treating a User_Define and Office_Email pair with
        /// the same sequence number as a unit. For example, with [A, U1, E1, B] and B selected, B
        /// jumps over the pair to give [A, B, U1, E1], and the selection follows B to index 1.
        /// </summary>
        private void UpBtn_Click(object sender, RoutedEventArgs e)
        {
            WSListOptionItem pItem = (WSListOptionItem)CurrentFieldsList.SelectedItem;

            if (pItem != null)
            {
                int nIndex = CurrentFieldsList.SelectedIndex;
                bool bFlag = false;
                if (nIndex > 0)
                {
                    // The item is removed first, so the indices below refer to the shortened list.
                    CurrentFieldsList.Items.Remove(pItem);

                    if (nIndex - 1 >= 0)
                    {
                        if (MiriVio.WSField.GetCateID(pItem.ColumnDef.wcField) == MiriVio.WCFieldCateID.Office_Email)
                        {
                            // For an email item, the slot two above its old index is checked. If
                            // that slot is another email entry, the item goes in three above,
                            // otherwise two above. The user partner is then placed right before
                            // it.
                            WSListOptionItem pItem2 = (WSListOptionItem)CurrentFieldsList.Items.GetItemAt(nIndex - 2);

                            if (MiriVio.WSField.GetCateID(pItem2.ColumnDef.wcField) == MiriVio.WCFieldCateID.Office_Email)
                                bFlag = true;

                            if (bFlag)
                            {
                                if (nIndex - 3 >= 0)
                                {
                                    CurrentFieldsList.Items.Insert(nIndex - 3, pItem);
                                }
                            }
                            else
                            {
                                if (nIndex - 2 >= 0)
                                {
                                    CurrentFieldsList.Items.Insert(nIndex - 2, pItem);
                                }
                                else
                                {
                                    CurrentFieldsList.Items.Insert(nIndex - 1, pItem);
                                }
                            }
                        }
                        else
                        {
                            // For any other item, when the item directly above is an email field,
                            // the whole pair sits there, so the item is inserted two slots up to
                            // land above that pair.
                            WSListOptionItem pItem2 = (WSListOptionItem)CurrentFieldsList.Items.GetItemAt(nIndex - 1);

                            if (MiriVio.WSField.GetCateID(pItem2.ColumnDef.wcField) == MiriVio.WCFieldCateID.Office_Email)
                                bFlag = true;

                            if (bFlag)
                            {
                                CurrentFieldsList.Items.Insert(nIndex - 2, pItem);
                            }
                            else
                            {
                                CurrentFieldsList.Items.Insert(nIndex - 1, pItem);
                            }
                        }
                        // 메일 정보 필드인경우 User -> Mail

                        WSystem.GetEvent().NotifyOptionModify(sender, WSBSystem.OptionID.OPID_DISPLAY_FIELD);
                    }

                    // Moving a user field drags its email partner so that it directly follows. For
                    // example, [A, B, U1, E1] with U1 selected becomes [A, U1, B, E1] and then [A,
                    // U1, E1, B].
                    if (MiriVio.WSField.GetCateID(pItem.ColumnDef.wcField) == MiriVio.WCFieldCateID.User_Define)
                    {
                        // User 정보인경우 매일 정보가 있는지 유무 검사
                        WSListOptionItem mailInfo = null;
                        int nFieldSeq = MiriVio.WSField.GetFieldSeq(pItem.ColumnDef.wcField);
                        foreach (WSListOptionItem item in CurrentFieldsList.Items)
                        {
                            if (MiriVio.WSField.GetCateID(item.ColumnDef.wcField) == MiriVio.WCFieldCateID.Office_Email)
                            {
                                if (MiriVio.WSField.GetFieldSeq(item.ColumnDef.wcField) == nFieldSeq)
                                {
                                    mailInfo = item;
                                    break;
                                }
                            }
                        }

                        // The partner is reinserted one slot after the user item's new position,
                        // one slot up when the item skipped a pair.
                        if (bFlag)
                        {
                            CurrentFieldsList.Items.Remove(mailInfo);
                            CurrentFieldsList.Items.Insert(nIndex - 1, mailInfo);
                        }
                        else
                        {
                            CurrentFieldsList.Items.Remove(mailInfo);
                            CurrentFieldsList.Items.Insert(nIndex, mailInfo);
                        }
                    }
                    else if (MiriVio.WSField.GetCateID(pItem.ColumnDef.wcField) == MiriVio.WCFieldCateID.Office_Email)
                    {
                        // Moving an email field puts its user partner right before it. For
                        // example, [A, U1, E1, B] with E1 selected becomes [E1, A, U1, B] and then
                        // [U1, E1, A, B], with E1 selected at index 1.
                        WSListOptionItem userInfo = null;
                        int nFieldSeq = MiriVio.WSField.GetFieldSeq(pItem.ColumnDef.wcField);
                        foreach (WSListOptionItem item in CurrentFieldsList.Items)
                        {
                            if (MiriVio.WSField.GetCateID(item.ColumnDef.wcField) == MiriVio.WCFieldCateID.User_Define)
                            {
                                if (MiriVio.WSField.GetFieldSeq(item.ColumnDef.wcField) == nFieldSeq)
                                {
                                    userInfo = item;
                                    break;
                                }
                            }
                        }

                        if (bFlag)
                        {   //  USER 정보 인경우 위로 2칸 / 아래로 1칸
                            CurrentFieldsList.Items.Remove(userInfo);
                            CurrentFieldsList.Items.Insert(nIndex - 3, userInfo);
                        }
                        else
                        {   // USER 정보 아닌경우 위로 1칸 / 아래로 1칸
                            CurrentFieldsList.Items.Remove(userInfo);
                            CurrentFieldsList.Items.Insert(nIndex - 2, userInfo);
                        }
                    }

                    // Selection follows the moved item: two up when it jumped over a pair,
                    // otherwise one up.
                    if (bFlag)
                        CurrentFieldsList.SelectedIndex = nIndex - 2;
                    else
                        CurrentFieldsList.SelectedIndex = nIndex - 1;
                }
            }
        }

        /// <summary>
        /// Moves the selected column down one slot, jumping over a User_Define and Office_Email
        /// pair as a unit. For example, with [A, U1, E1, B] and A selected, A lands after the pair
        /// as [U1, E1, A, B], and the selection becomes index 2.
        /// </summary>
        private void DownBtn_Click(object sender, RoutedEventArgs e)
        {
            WSListOptionItem pItem = (WSListOptionItem)CurrentFieldsList.SelectedItem;

            if (pItem != null)
            {
                int nIndex = CurrentFieldsList.SelectedIndex;
                bool bFlag = false;
                if (nIndex < CurrentFieldsList.Items.Count - 1)
                {
                    // The item is removed before inserting, so the index checks below use the
                    // shortened list.
                    CurrentFieldsList.Items.Remove(pItem);

                    if (nIndex + 1 <= CurrentFieldsList.Items.Count)
                    {
                        // A user item carries its partner, so it needs room for two slots below.
                        // When fewer remain, it is put back where it was, reselected, and the
                        // method returns without a change notification.
                        if (MiriVio.WSField.GetCateID(pItem.ColumnDef.wcField) == MiriVio.WCFieldCateID.User_Define)
                        {
                            if (nIndex + 2 <= CurrentFieldsList.Items.Count)
                            {

                                // The item one past the vacated slot is checked. If it is another
                                // user field, a pair starts there, and the item is placed after
                                // that pair's two entries.
                                WSListOptionItem pItem2 = (WSListOptionItem)CurrentFieldsList.Items.GetItemAt(nIndex + 1);

                                if (MiriVio.WSField.GetCateID(pItem2.ColumnDef.wcField) == MiriVio.WCFieldCateID.User_Define)
                                {
                                    CurrentFieldsList.Items.Insert(nIndex + 3, pItem);
                                    bFlag = true;
                                }
                                else
                                    CurrentFieldsList.Items.Insert(nIndex + 2, pItem);
                            }
                            else
                            {
                                CurrentFieldsList.Items.Insert(nIndex, pItem);
                                CurrentFieldsList.SelectedIndex = nIndex;
                                return;
                            }
                        }
                        else
                        {
                            // For other items, the item now at the vacated index is checked. If it
                            // begins a user-define pair, the item is inserted two slots on to land
                            // after that pair.
                            WSListOptionItem pItem2 = (WSListOptionItem)CurrentFieldsList.Items.GetItemAt(nIndex);

                            if (MiriVio.WSField.GetCateID(pItem2.ColumnDef.wcField) == MiriVio.WCFieldCateID.User_Define)
                            {
                                CurrentFieldsList.Items.Insert(nIndex + 2, pItem);
                                bFlag = true;
                            }
                            else
                                CurrentFieldsList.Items.Insert(nIndex + 1, pItem);

                        }
                        WSystem.GetEvent().NotifyOptionModify(sender, WSBSystem.OptionID.OPID_DISPLAY_FIELD);
                    }

                    // After a user field moves, its email partner is reinserted directly after it.
                    // For example, [U1, E1, B, C] with U1 selected becomes [E1, B, U1, C] and then
                    // [B, U1, E1, C].
                    if (MiriVio.WSField.GetCateID(pItem.ColumnDef.wcField) == MiriVio.WCFieldCateID.User_Define)
                    {
                        // User 정보인경우 매일 정보가 있는지 유무 검사
                        WSListOptionItem mailInfo = null;
                        int nFieldSeq = MiriVio.WSField.GetFieldSeq(pItem.ColumnDef.wcField);
                        foreach (WSListOptionItem item in CurrentFieldsList.Items)
                        {
                            if (MiriVio.WSField.GetCateID(item.ColumnDef.wcField) == MiriVio.WCFieldCateID.Office_Email)
                            {
                                if (MiriVio.WSField.GetFieldSeq(item.ColumnDef.wcField) == nFieldSeq)
                                {
                                    mailInfo = item;
                                    break;
                                }
                            }
                        }

                        CurrentFieldsList.Items.Remove(mailInfo);

                        if (bFlag)
                            CurrentFieldsList.Items.Insert(nIndex + 3, mailInfo);
                        else
                            CurrentFieldsList.Items.Insert(nIndex + 2, mailInfo);
                    }
                    else if (MiriVio.WSField.GetCateID(pItem.ColumnDef.wcField) == MiriVio.WCFieldCateID.Office_Email)
                    {
                        // After an email field moves, its user partner is reinserted directly
                        // before it. For example, [U1, E1, B, C] with E1 selected becomes [U1, B,
                        // E1, C] and then [B, U1, E1, C].
                        WSListOptionItem userInfo = null;
                        int nFieldSeq = MiriVio.WSField.GetFieldSeq(pItem.ColumnDef.wcField);
                        foreach (WSListOptionItem item in CurrentFieldsList.Items)
                        {
                            if (MiriVio.WSField.GetCateID(item.ColumnDef.wcField) == MiriVio.WCFieldCateID.User_Define)
                            {
                                if (MiriVio.WSField.GetFieldSeq(item.ColumnDef.wcField) == nFieldSeq)
                                {
                                    userInfo = item;
                                    break;
                                }
                            }
                        }

                        if (bFlag)
                        {   //  USER 정보 인경우 위로 2칸 / 아래로 1칸
                            CurrentFieldsList.Items.Remove(userInfo);
                            CurrentFieldsList.Items.Insert(nIndex + 1, userInfo);
                        }
                        else
                        {   // USER 정보 아닌경우 위로 1칸 / 아래로 1칸
                            CurrentFieldsList.Items.Remove(userInfo);
                            CurrentFieldsList.Items.Insert(nIndex, userInfo);
                        }
                    }
                }

                // Selection follows the moved item, two down after a jump over a pair and one down
                // otherwise.
                if (bFlag)
                    CurrentFieldsList.SelectedIndex = nIndex + 2;
                else
                    CurrentFieldsList.SelectedIndex = nIndex + 1;
            }
        }

        /// <summary>
        /// Removes the selected column and, for a User_Define or Office_Email field, its partner
        /// with the same sequence number. It then reselects a neighbour and unchecks the removed
        /// field's box.
        /// </summary>
        private void DelBtn_Click(object sender, RoutedEventArgs e)
        {
            WSListOptionItem pItem = (WSListOptionItem)CurrentFieldsList.SelectedItem;

            if (pItem != null)
            {
                // 정적 컬럼 처리
                int nIndex = CurrentFieldsList.SelectedIndex;
                // The index is saved before removal so the next item can take its place in the
                // selection.
                CurrentFieldsList.Items.Remove(pItem);


                // The partner is matched by category and sequence number, so deleting U3 also
                // removes E3, and the reverse.
                if (MiriVio.WSField.GetCateID(pItem.ColumnDef.wcField) == MiriVio.WCFieldCateID.User_Define)
                {
                    WSListOptionItem mailInfo = null;
                    int nFieldSeq = MiriVio.WSField.GetFieldSeq(pItem.ColumnDef.wcField);
                    foreach (WSListOptionItem item in CurrentFieldsList.Items)
                    {
                        if (MiriVio.WSField.GetCateID(item.ColumnDef.wcField) == MiriVio.WCFieldCateID.Office_Email)
                        {
                            if (MiriVio.WSField.GetFieldSeq(item.ColumnDef.wcField) == nFieldSeq)
                            {
                                mailInfo = item;
                                break;
                            }
                        }
                    }

                    CurrentFieldsList.Items.Remove(mailInfo);
                }
                else if (MiriVio.WSField.GetCateID(pItem.ColumnDef.wcField) == MiriVio.WCFieldCateID.Office_Email)
                {
                    WSListOptionItem userInfo = null;
                    int nFieldSeq = MiriVio.WSField.GetFieldSeq(pItem.ColumnDef.wcField);
                    foreach (WSListOptionItem item in CurrentFieldsList.Items)
                    {
                        if (MiriVio.WSField.GetCateID(item.ColumnDef.wcField) == MiriVio.WCFieldCateID.User_Define)
                        {
                            if (MiriVio.WSField.GetFieldSeq(item.ColumnDef.wcField) == nFieldSeq)
                            {
                                userInfo = item;
                                break;
                            }
                        }
                    }

                    CurrentFieldsList.Items.Remove(userInfo);
                }

                // If the old index is now past the end, the new last item is selected. Otherwise
                // the item that moved into the old slot is selected. Nothing is selected once the
                // list is empty.
                if (nIndex > CurrentFieldsList.Items.Count - 1)
                {
                    if (CurrentFieldsList.Items.Count > 0)
                    {
                        CurrentFieldsList.SelectedIndex = CurrentFieldsList.Items.Count - 1;
                    }
                }
                else if (nIndex >= 0)
                {
                    if (CurrentFieldsList.Items.Count > 0)
                    {
                        CurrentFieldsList.SelectedIndex = nIndex;
                    }
                }

                // Only the box for the selected item's own field is unchecked here, found through
                // m_CheckFieldList by field ID.
                foreach (WSCheckField data in m_CheckFieldList)
                {
                    if (data.FieldID == pItem.ColumnDef.wcField)
                    {
                        data.IsChecked = false;
                        break;
                    }
                }

                WSystem.GetEvent().NotifyOptionModify(sender, WSBSystem.OptionID.OPID_DISPLAY_FIELD);
            }
        }

        /// <summary>
        /// Replaces the current columns with the defaults from m_listCol and syncs every checkbox
        /// to them. The first column is then selected and a display-field change is reported.
        /// </summary>
        private void Default_Click(object sender, RoutedEventArgs e)
        {
            CurrentFieldsList.Items.Clear();

            // m_ColumnDefList now points to the default list, so later width restores and
            // user-define cleanup use the defaults.
            m_ColumnDefList = m_listCol.GetDefault();

            foreach (WSBSystem.ColumnDefine data in m_ColumnDefList)
            {
                WSListOptionItem hOption = new WSListOptionItem();
                string strText = WSBSystem.WSSystem.GetSystem().GetDisplayCard().FieldName(data.wcField, true);
                hOption.SetItem(strText, data.wcField, data.uWidth, data.colAlign);
                if (CurrentFieldsList.Items.Count == 0)
                    hOption.Margin = new Thickness(10, 4, 0, 2);
                else
                    hOption.Margin = new Thickness(10, 2, 0, 2);

                CurrentFieldsList.Items.Add(hOption);
            }

            // The check handler is detached while boxes are updated, so these state changes cannot
            // reach aCheckField_OnCmdCheck and add or remove columns a second time.
            foreach (WSCheckField data in m_CheckFieldList)
            {
                data.OnCmdCheck -= new WSCheckField.EventCheck(aCheckField_OnCmdCheck);
                // A box ends checked when any default column uses its field and unchecked
                // otherwise. An empty default list leaves it unchanged.
                foreach (WSBSystem.ColumnDefine data2 in m_ColumnDefList)
                {
                    if (data2.wcField == data.FieldID)
                    {
                        data.IsChecked = true;
                        break;
                    }
                    data.IsChecked = false;
                }
                data.OnCmdCheck += new WSCheckField.EventCheck(aCheckField_OnCmdCheck);
            }

            // Selecting index 0 raises SelectionChanged, which loads that column's width and
            // alignment and sets the move buttons.
            CurrentFieldsList.SelectedIndex = 0;

            WSystem.GetEvent().NotifyOptionModify(sender, WSBSystem.OptionID.OPID_DISPLAY_FIELD);
        }

        /// <summary>
        /// Writes the alignment of the checked radio button into the selected column's definition.
        /// If neither Left nor Center is checked, Right is stored.
        /// </summary>
        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            WSListOptionItem pItem = (WSListOptionItem)CurrentFieldsList.SelectedItem;

            if (pItem != null)
            {
                if (LeftRadio.IsChecked == true)
                    pItem.ColumnDef.colAlign = TextAlignment.Left;
                else if (CenterRadio.IsChecked == true)
                    pItem.ColumnDef.colAlign = TextAlignment.Center;
                else
                    pItem.ColumnDef.colAlign = TextAlignment.Right;

                WSystem.GetEvent().NotifyOptionModify(sender, WSBSystem.OptionID.OPID_DISPLAY_FIELD);
            }
        }
    }
}
