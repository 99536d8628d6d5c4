/*
 * A user control that shows one category's name and card count and lets the user rename that
 * category inline. The name area, theCategory, normally holds a TextBlock; SetEdit swaps it for a
 * TextBox and sets IsEdit. The edit then ends in one of three ways: Enter calls SetNormal, losing
 * keyboard focus runs tbEdit_LostKeyboardFocus, and Escape restores the stored name. Both commit
 * paths load the label's category tree and accept new text only if no category in that label
 * already has it. They then rebuild the TextBlock from the accepted or restored name kept in
 * m_CategoryName. Only the focus-loss path raises OnLostEdit, and the font and brush properties
 * style whatever the name area currently holds.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WCSQLDB;
using MiriVio;
using WSBSystem;
using WSBUtility;
using WSBGlobal;

namespace WSACategory
{
    /// <summary>
    /// Payload of OnLostEdit: Param holds the category ID, and lParam holds a boxed bool that is
    /// true only when the rename was stored.
    /// </summary>
    public class LostEditEventArgs : EventArgs
    {
        public object Param;
        public object lParam;
    }

    /// <summary>
    /// WCategoryButton.xaml 的交互逻辑
    /// </summary>
    public partial class WCategoryButton : UserControl, IComparable
    {
        /// <summary>
        /// Card count behind Count; stored unsigned but exposed as int.
        /// </summary>
        private uint m_count = 0;
        /// <summary>
        /// Records the bAdd flag passed to SetEdit; it is reset when an edit ends through SetNormal
        /// or focus loss.
        /// </summary>
        private bool m_bAdd = false;

        /// <summary>
        /// Label whose category tree SetNormal and the focus-loss handler load to read, check and
        /// store the name.
        /// </summary>
        public WCLabelID LabelID;

        /// <summary>
        /// Set true by OnMouseEnter after the pointer has rested 500 ms while not editing, and
        /// false on mouse leave or when SetEdit starts an edit.
        /// </summary>
        public bool canBeEdit = false;
        private int m_hoverSeq = 0;
        /// <summary>
        /// True while theCategory holds a TextBox instead of a TextBlock.
        /// </summary>
        public bool IsEdit = false;
        public Brush Button_Brush;

        /// <summary>
        /// Name currently displayed; after an edit it is either the accepted text or the name
        /// reread from the category tree.
        /// </summary>
        private string m_CategoryName = null;

        private bool m_Selected = false;

        /// <summary>
        /// The empty name and ID keep CategoryName, CategoryID and CompareTo from starting out
        /// null, and the label shows a zero count.
        /// </summary>
        public WCategoryButton()
        {
            InitializeComponent();
            CategoryName = "";
            CategoryID = "";
            theCount.Content = "(0)";
        }

        /// <summary>
        /// Commits an edit without raising OnLostEdit; it does nothing unless IsEdit is true.
        /// </summary>
        public void SetNormal()
        {
            if (IsEdit)
            {
                WCTreeView Tree = null;
                Guid ProjectID = WSSystem.GetSystem().GetCurrProject().DBID;
                if (WSSystem.GetSystem().GetDB() != null)
                {
                    // If the database or the tree can't be obtained, nothing changes: the TextBox
                    // stays and IsEdit remains true.
                    WSResult result = WSSystem.GetSystem().GetDB().GetDBTree(ProjectID, (int)LabelID, out Tree);
                    if (result.Success && Tree != null)
                    {
                        if (theCategory.Children != null)
                        {
                            bool bSet = false;

                            foreach (var item in theCategory.Children)
                            {
                                if (item is TextBox)
                                {
                                    TextBox tbEdit = item as TextBox;
                                    // Empty text leaves bSet false, so the tree's current name is
                                    // restored below.
                                    if (tbEdit.Text.Length > 0)
                                    {
                                        // Unchanged text counts as success without a database
                                        // call. New text is stored only when no category in this
                                        // label already has it; a duplicate shows no message here,
                                        // unlike the focus-loss handler, and the old name simply
                                        // comes back.
                                        if (Tree.GetCategoyName(CategoryID) != tbEdit.Text)
                                        {
                                            bool bNameIsExist = false;
                                            result = WSSystem.GetSystem().GetDB().IsCategoryNameExist(ProjectID, tbEdit.Text, (int)LabelID, ref bNameIsExist);
                                            if (result.Success)
                                            {
                                                if (bNameIsExist == false)
                                                {
                                                    result = Tree.SetCategoryName((int)LabelID, CategoryID, tbEdit.Text);
                                                    bSet = result.Success;
                                                    if (bSet)
                                                        m_CategoryName = tbEdit.Text;
                                                }
                                            }
                                        }
                                        else
                                            bSet = true;
                                    }
                                    // Only the first TextBox in the name area is examined.
                                    break;
                                }
                            }

                            // On any rejection or failure the name is reread from the tree, so the
                            // button shows only a stored name.
                            if (bSet == false)
                                m_CategoryName = Tree.GetCategoyName(CategoryID);
                            theCategory.Children.Clear();

                            // The TextBlock is rebuilt rather than reused and takes the current
                            // FontSize, which is read from the count label.
                            TextBlock newItem = new TextBlock();
                            newItem.Text = m_CategoryName;
                            newItem.FontSize = FontSize;
                            theCategory.Children.Add(newItem);
                        }

                        m_bAdd = false;
                        IsEdit = false;
                    }
                }
            }
        }

        /// <summary>
        /// Switches the name area to a TextBox preloaded with strName and hooks the key and focus
        /// handlers that end the edit.
        /// </summary>
        public void SetEdit(string strName, bool bAdd)
        {
            TextBox tbEdit = new TextBox();
            tbEdit.Text = strName;
            tbEdit.FontSize = FontSize;
            tbEdit.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(tbEdit_LostKeyboardFocus);
            tbEdit.KeyUp += new KeyEventHandler(tbEdit_KeyUp);
            tbEdit.KeyDown += new KeyEventHandler(tbEdit_KeyDown);
            theCategory.Children.Clear();
            theCategory.Children.Add(tbEdit);

            IsSelected = true;
            canBeEdit = false;
            IsEdit = true;
            m_bAdd = bAdd;
            // The pool thread waits 300 ms and then marshals to the TextBox's dispatcher, because
            // a WPF control may only be touched on its owning thread. Selecting all lets the first
            // keystroke replace the old name.
            System.Threading.ThreadPool.QueueUserWorkItem((a) =>
            {
                System.Threading.Thread.Sleep(300);
                tbEdit.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    tbEdit.SelectAll();
                    tbEdit.Focus();
                }));
            });

        }

        void tbEdit_KeyDown(object sender, KeyEventArgs e)
        {
            // Key.Oem2 is marked handled so it never reaches the TextBox; on US layouts this is
            // the slash/question-mark key.
            if (e.Key == Key.Oem2)
            {
                e.Handled = true;
            }
        }

        void tbEdit_KeyUp(object sender, KeyEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tbEdit = (sender as TextBox);

                if (e.Key == Key.Return)
                {
                    SetNormal();
                }
                else if (e.Key == Key.Escape)
                {
                    // Escape loads the tree for the label currently selected in the card
                    // collection, not the LabelID field, and shows that stored name again. It
                    // changes neither IsEdit nor m_CategoryName.
                    WCTreeView Tree = null;
                    Guid ProjectID = WSSystem.GetSystem().GetCurrProject().DBID;
                    WCLabelID nLabelID = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();
                    if (WSSystem.GetSystem().GetDB() != null)
                    {
                        WSResult result = WSSystem.GetSystem().GetDB().GetDBTree(ProjectID, (int)nLabelID, out Tree);

                        if (result.Success && Tree != null)
                        {
                            String strTreeCategoryName = Tree.GetCategoyName(CategoryID);
                            if (theCategory.Children != null)
                            {
                                theCategory.Children.Clear();
                                TextBlock newItem = new TextBlock();
                                newItem.FontSize = FontSize;
                                newItem.Text = strTreeCategoryName;
                                theCategory.Children.Add(newItem);
                            }
                        }
                    }
                    else
                    {
                        WSSystem.GetSystem().WriteLog("WCategoryButton", LOG_LEVEL.ERROR, "GetDB() null");
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when Name exactly matches (case-sensitive) one of the special category
        /// names of the given label in the product's supported label list, after UpdateSpecCateName
        /// has refreshed those names. Returns false if the label is not in the list.
        /// </summary>
        private bool IsDefaultCategoryName(WCLabelID LabelID, string Name)
        {
            List<DBLabel> SupportList = WSSystem.GetSystem().GetProduct().GetSupportDBLabelList();
            WSSystem.GetSystem().UpdateSpecCateName(ref SupportList);
            foreach (var item in SupportList)
            {
                if (item.LabelID == LabelID)
                {
                    for (int i = 0; i < item.Count; i++)
                    {
                        WCSpecCategory Category = item[i];
                        if (Category.Name == Name)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Main commit path for an inline rename: it validates and stores the text, rebuilds the
        /// TextBlock, and reports the outcome through OnLostEdit.
        /// </summary>
        void tbEdit_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                // When focus moves to a menu or context menu, the handler returns before anything
                // else, leaving the edit open and the handler still attached.
                if (e.NewFocus is MenuItem || e.NewFocus is ContextMenu)
                    return;
                TextBox tbEdit = (TextBox)sender;
                // Detached first, so this TextBox commits at most once.
                tbEdit.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(tbEdit_LostKeyboardFocus);

                bool bRet = false;
                LostEditEventArgs Argss = new LostEditEventArgs();

                WCTreeView Tree = null;
                Guid ProjectID = WSSystem.GetSystem().GetCurrProject().DBID;
                if (WSSystem.GetSystem().GetDB() != null)
                {
                    WSResult result = WSSystem.GetSystem().GetDB().GetDBTree(ProjectID, (int)LabelID, out Tree);

                    if (result.Success && Tree != null)
                    {
                        // Empty or unchanged text skips the database and leaves bRet false. For
                        // example, retyping the same name reports lParam false and shows the
                        // stored name again.
                        if (tbEdit.Text.Length > 0)
                        {
                            if (Tree.GetCategoyName(CategoryID) != tbEdit.Text)
                            {
                                bool bNameIsExist = false;
                                result = WSSystem.GetSystem().GetDB().IsCategoryNameExist(ProjectID, tbEdit.Text, (int)LabelID, ref bNameIsExist);
                                if (result.Success)
                                {
                                    // A name already used in this label is refused with a message
                                    // box, and the old name is restored.
                                    if (bNameIsExist)
                                    {
                                        string strRes = WSSystem.GetSystem().GetUIString("WSACATEGORY.MLG", (uint)TransCode.WSCATEGORY_RESSTRING_0018);
                                        WSSystem.GetSystem().ShowMessageBox(strRes, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                                        bRet = false;
                                    }
                                    else
                                    {
                                        result = Tree.SetCategoryName((int)LabelID, CategoryID, tbEdit.Text);
                                        // 修改分類名稱失敗
                                        if (!result.Success)
                                        {
                                            // Return code 12 from SetCategoryName shows the same
                                            // message as a duplicate; other failures restore the
                                            // name silently.
                                            if (result.RetCode == 12)
                                            {
                                                string strRes = WSSystem.GetSystem().GetUIString("WSACATEGORY.MLG", (uint)TransCode.WSCATEGORY_RESSTRING_0018);
                                                WSSystem.GetSystem().ShowMessageBox(strRes, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                                            }
                                            bRet = false;
                                        }
                                        // 修改分類名稱成功
                                        else
                                        {
                                            // On success the collection's current category is
                                            // replaced by a new CateItem carrying the new name.
                                            CateItem item = new CateItem();
                                            item.ID = CategoryID;
                                            item.Name = tbEdit.Text;
                                            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetCurrentCategory(item);
                                            bRet = true;
                                        }
                                    }
                                }
                            }
                        }

                        // 還原成以前的Category Name
                        Argss.Param = CategoryID;
                        Argss.lParam = bRet;
                        if (bRet == true)
                        {
                            m_CategoryName = tbEdit.Text;
                        }
                        else
                        {
                            // On any refusal the tree's stored name wins over the typed text.
                            m_CategoryName = Tree.GetCategoyName(CategoryID);
                        }

                        if (theCategory.Children != null)
                        {
                            theCategory.Children.Clear();
                            TextBlock newItem = new TextBlock();
                            newItem.FontSize = FontSize;
                            newItem.Text = m_CategoryName;
                            theCategory.Children.Add(newItem);
                        }
                    }
                    else
                    {
                        // When the tree can't be loaded, Param stays null and lParam is false;
                        // with no tree, the previous m_CategoryName is shown again.
                        WSSystem.GetSystem().WriteLog("WCategoryButton", LOG_LEVEL.ERROR, "Can't get tree");
                        Argss.lParam = bRet;
                        if (Tree != null)
                            m_CategoryName = Tree.GetCategoyName(CategoryID);
                        if (theCategory.Children != null)
                        {
                            theCategory.Children.Clear();
                            TextBlock newItem = new TextBlock();
                            newItem.FontSize = FontSize;
                            newItem.Text = m_CategoryName;
                            theCategory.Children.Add(newItem);
                        }
                    }

                    // Listeners are told after the display has been rebuilt, in both branches.
                    // When GetDB() returns null, no event is raised and IsEdit stays true.
                    if (OnLostEdit != null)
                    {
                        OnLostEdit(this, Argss);
                    }
                    m_bAdd = false;
                    IsEdit = false;
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WCategoryButton", LOG_LEVEL.ERROR, "GetDB() null");
                }
            }
        }

        #region IComparable 成員

        /// <summary>
        /// Orders buttons by CategoryName using string.CompareTo, which compares
        /// culture-sensitively; any other object type throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            WCategoryButton btn = obj as WCategoryButton;
            if (btn != null)
            {
                string strThis = this.CategoryName;
                string strTheOther = btn.CategoryName;
                return strThis.CompareTo(strTheOther);
            }
            else
                throw new ArgumentException("Object is invalid");
        }

        #endregion

        public delegate void EventLostEdit(object sender, LostEditEventArgs e);
        public event EventLostEdit OnLostEdit;

        /// <summary>
        /// The getter reads the count label's brush. The setter applies the brush to the count and
        /// to whichever TextBox or TextBlock the name area holds now; controls the edit methods
        /// create later don't receive it.
        /// </summary>
        public Brush FontBrush
        {
            get
            {
                return theCount.Foreground;
            }
            set
            {
                theCount.Foreground = value;
                if (theCategory.Children != null)
                {
                    foreach (var item in theCategory.Children)
                    {
                        if (item is TextBox)
                        {
                            TextBox tbItem = item as TextBox;
                            tbItem.Foreground = value;
                        }
                        if (item is TextBlock)
                        {
                            TextBlock blockItem = item as TextBlock;
                            blockItem.Foreground = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as FontBrush: the count label is the source of the getter, and only
        /// controls already in the name area are updated.
        /// </summary>
        public FontWeight FontWeight
        {
            get
            {
                return theCount.FontWeight;
            }
            set
            {
                theCount.FontWeight = value;
                if (theCategory.Children != null)
                {
                    foreach (var item in theCategory.Children)
                    {
                        if (item is TextBox)
                        {
                            TextBox tbItem = item as TextBox;
                           tbItem.FontWeight = value;
                        }
                        if (item is TextBlock)
                        {
                            TextBlock blockItem = item as TextBlock;
                            blockItem.FontWeight = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides UserControl.FontSize, so it takes effect only when accessed through a
        /// WCategoryButton reference. Its getter is what every new TextBox and TextBlock copies.
        /// </summary>
        new public double FontSize
        {
            get
            {
                return theCount.FontSize;
            }
            set
            {
                theCount.FontSize = value;
                if (theCategory.Children != null)
                {
                    foreach (var item in theCategory.Children)
                    {
                        if (item is TextBox)
                        {
                            TextBox tbItem = item as TextBox;
                            tbItem.FontSize = value;
                        }
                        if (item is TextBlock)
                        {
                            TextBlock blockItem = item as TextBlock;
                            blockItem.FontSize = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The setter updates the first TextBlock in the name area; while editing there is none, so
        /// only the field changes.
        /// </summary>
        public string CategoryName
        {
            get
            {
                return m_CategoryName;
            }
            set
            {
                if (theCategory.Children != null)
                {
                    foreach (var item in theCategory.Children)
                    {
                        if (item is TextBlock)
                        {
                            TextBlock blockItem = item as TextBlock;
                            blockItem.Text = value;
                            break;
                        }
                    }
                }
                m_CategoryName = value;
            }
        }

        /// <summary>
        /// Setting 7 stores 7 and shows "(7)" in the count label.
        /// </summary>
        public int Count
        {
            get
            {
                return (int)m_count;
            }
            set
            {
                m_count = (uint)value;
                theCount.Content = "(" + value.ToString() + ")";
            }
        }

        /// <summary>
        /// Returns the displayed text, such as "(7)", not the number.
        /// </summary>
        public string CategoryCount
        {
            get
            {
                return theCount.Content.ToString();
            }
        }

        /// <summary>
        /// The edit methods pass this ID to the category tree to read and rename the name.
        /// </summary>
        public string CategoryID
        {
            set;
            get;
        }

        public override string ToString()
        {
            return CategoryName;
        }

        /// <summary>
        /// After 500 ms on a pool thread, marks the button as editable unless an edit is already
        /// running.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            int seq = ++m_hoverSeq;
            System.Threading.ThreadPool.QueueUserWorkItem((a) =>
                {
                    System.Threading.Thread.Sleep(500);
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        if (seq == m_hoverSeq && IsEdit == false) canBeEdit = true;
                    }));
                });
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            m_hoverSeq++;
            canBeEdit = false;
        }

        /// <summary>
        /// Only stores the flag; SetEdit sets it true when an edit begins.
        /// </summary>
        public bool IsSelected
        {
            set
            {
                m_Selected = value;
            }
            get
            {
                return m_Selected;
            }
        }
    }
}
