/*
 * A tree node control that shows a category name with a bracketed card count, and that can switch
 * into inline editing to name a new category or rename an existing one. SetEdit swaps the text for
 * a TextBox. Pressing Enter commits through SetNormal, and losing keyboard focus commits through
 * tbEdit_LostKeyboardFocus. Both reload the database tree, reject empty or duplicate sibling
 * names, and then add a category under ParentID when CategoryID is empty, or rename CategoryID
 * otherwise. m_bEdit is cleared by whichever commit path runs first, so the other returns early.
 * OnLostEdit restores the display and raises OnEdit.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MiriVio;
using WSBSystem;
using WSBUtility;
using WCSQLDB;

namespace WSACategory
{
    /// <summary>
    /// WCTreeNode.xaml 的交互逻辑
    /// </summary>
    public partial class WCTreeNode : UserControl, IComparable
    {
        /// <summary>
        /// Null or empty means the node is still being added and has no database category. The
        /// commit paths fill it with a newly generated ID.
        /// </summary>
        public string CategoryID;
        /// <summary>
        /// Backing store for ParentID: the category under which a new node is added and among whose
        /// children duplicates are checked.
        /// </summary>
        private string m_ParentID;
        /// <summary>
        /// True from SetEdit until one of the commit paths clears it.
        /// </summary>
        public bool IsEdit
        {
            get
            {
                return m_bEdit;
            }
        }
        /// <summary>
        /// Stored unsigned; Count casts in both directions.
        /// </summary>
        uint m_count = 0;
        bool m_bAdd = false;
        /// <summary>
        /// Shared guard between SetEdit, SetNormal and the focus-loss handler; whichever commit
        /// path sees it true first clears it and does the work.
        /// </summary>
        bool m_bEdit = false;
        /// <summary>
        /// Raised by either commit path when a new node (no CategoryID, with a ParentID) is
        /// confirmed with an empty name; no category is added in that case.
        /// </summary>
        public delegate void AddNodeFailedDelegate(Object sender);
        public AddNodeFailedDelegate OnAddFailed = null;
        /// <summary>
        /// Raised by OnLostEdit every time the name and count are put back, including after Escape
        /// and after failed or skipped saves.
        /// </summary>
        public delegate void EditDelegate(Object sender);
        public EditDelegate OnEdit = null;
        public WCTreeNode ()
        {
            InitializeComponent();
            m_bEdit = false;
            this.MouseDoubleClick += new MouseButtonEventHandler(WCTreeNode_MouseDoubleClick);
        }

        /// <summary>
        /// Categories that IsDefaultCategory reports as default cannot be renamed. A second
        /// double-click while already editing is ignored. Editing starts from the displayed name in
        /// rename mode (bAdd false).
        /// </summary>
        private void WCTreeNode_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!WCSpecCategory.IsDefaultCategory(CategoryID, ""))
            {
                if (!m_bEdit)
                {
                    SetEdit(theCategory.Text, false);
               
                }
            }
        }
        /// <summary>
        /// Hides UserControl.FontSize with new rather than overriding it, so only code that uses
        /// the WCTreeNode type reaches the two text blocks. The getter reads the name's size, which
        /// SetEdit copies to the TextBox.
        /// </summary>
        public new double FontSize
        {
            get
            {
                return theCategory.FontSize;
            }
            set
            {
                theCategory.FontSize = value;
                theCount.FontSize = value;
            }
        }
        /// <summary>
        /// Also hides the base property; it sets the name and count brushes together and reads back
        /// the name's brush.
        /// </summary>
        public new System.Windows.Media.Brush Foreground
        {
            get
            {
                return theCategory.Foreground;
            }
            set
            {
                theCategory.Foreground = value ;
                theCount.Foreground = value;
            }
        }

        /// <summary>
        /// Detaches theCategory and theCount from TextPanel and puts a TextBox in their place;
        /// OnLostEdit adds the same two blocks back. Selection and focus are applied 300 ms later
        /// from a pool thread, giving the new TextBox time to be laid out first. Dispatcher.Invoke
        /// is needed because the TextBox may only be touched on its UI thread.
        /// </summary>
        public void SetEdit(String strName, bool bAdd)
        {
            m_bEdit = true;
            m_bAdd = bAdd;
            TextBox tbEdit = new TextBox();
            tbEdit.Text = strName;
            tbEdit.FontSize = FontSize;
            tbEdit.LostKeyboardFocus += new System.Windows.Input.KeyboardFocusChangedEventHandler(tbEdit_LostKeyboardFocus);
            tbEdit.KeyUp += new KeyEventHandler(tbEdit_KeyUp);
            tbEdit.KeyDown += new KeyEventHandler(tbEdit_KeyDown);
            TextPanel.Children.Clear();
            TextPanel.Children.Add(tbEdit);
            
            ThreadPool.QueueUserWorkItem(a =>
            {
                Thread.Sleep(300);
                tbEdit.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    tbEdit.SelectAll();
                    tbEdit.Focus();
                }));
            });
        }

        /// <summary>
        /// Marks the Oem2 key as handled on key-down, so its character never reaches the TextBox
        /// text.
        /// </summary>
        private void tbEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Oem2)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The Enter-key commit path. It clears m_bEdit first, so the focus-loss handler, which
        /// fires when the TextBox is removed, returns early instead of saving again. Nothing is
        /// saved unless the panel holds only the TextBox and the text differs from the displayed
        /// name. The display is restored at the end either way.
        /// </summary>
        public void SetNormal()
        {
            if (!m_bEdit) return;
            m_bEdit = false;
            Guid projectID = WSSystem.GetSystem().GetCurrProject().DBID;
            WCLabelID labelid = WSSystem.GetSystem().GetDefaultLabel();
            WCTreeView treeView = null;
            if (TextPanel.Children.Count == 1)
            {
                foreach (Object child in TextPanel.Children)
                {
                    if (child is TextBox)
                    {
                        TextBox tbEdit = child as TextBox;
                        if (tbEdit.Text != theCategory.Text)
                        {
                            if (WSSystem.GetSystem().GetDB() != null)
                            {
                                // Both the add and rename branches check names against this
                                // freshly loaded tree for the default label.
                                WSResult result = WSSystem.GetSystem().GetDB().GetDBTree(projectID, (int)labelid, out treeView);
                                if (result.Success)
                                {
                                    if (String.IsNullOrEmpty(CategoryID))
                                    {
                                        if (!String.IsNullOrEmpty(ParentID))
                                        {
                                            // An empty name for a new node shows a message and
                                            // raises OnAddFailed; no category is created.
                                            if (String.IsNullOrEmpty(tbEdit.Text))
                                            {
                                                String strInfo = WSSystem.GetSystem().GetUIString("WSACATEGORY.MLG", 26);
                                                WSSystem.GetSystem().ShowMessageBox(
                                                    strInfo,
                                                    MessageBoxButton.OK, null, MessageBoxImage.Exclamation);
                                                if (OnAddFailed != null)
                                                {
                                                    OnAddFailed(this);
                                                }
                                            }
                                            else
                                            {
                                                // Compares the new name with the text of each direct
                                                // child of the parent, using exact, case-sensitive
                                                // string equality.
                                                System.Windows.Forms.TreeNode node = treeView.GetTreeNode(ParentID);
                                                bool bDup = false;
                                                foreach (System.Windows.Forms.TreeNode child1 in node.Nodes)
                                                {
                                                    if (child1.Text == tbEdit.Text)
                                                    {
                                                        string strInfo = WSSystem.GetSystem().GetUIString("WSACATEGORY.MLG", (uint)TransCode.WSCATEGORY_RESSTRING_0018);
                                                        WSSystem.GetSystem().ShowMessageBox(
                                                          strInfo,
                                                          MessageBoxButton.OK, null, MessageBoxImage.Exclamation);
                                                        bDup = true;
                                                        break;
                                                    }
                                                }
                                                // On a duplicate, the previous display name is used
                                                // if there is one. Otherwise a numbered variant is
                                                // generated; for example, typing "Work" when "Work"
                                                // and "Work (1)" exist yields "Work (2)". The add
                                                // then goes ahead with the adjusted name.
                                                if (bDup)
                                                {
                                                    if (!String.IsNullOrEmpty(theCategory.Text))
                                                        tbEdit.Text = theCategory.Text;
                                                    else
                                                        tbEdit.Text = GenerateNewNodeName(tbEdit.Text, node);

                                                }
                                                // CategoryID and the displayed name are set from the
                                                // new category only after AddCategoryNode succeeds.
                                                // Creation and modification
                                                // times are the same instant.
                                                Category category = new Category(null, null);
                                                category.ParentID = ParentID;
                                                category.CategoryID = WSUtility.GetWCID();
                                                category.LabelID = (int)WSSystem.GetSystem().GetDefaultLabel();
                                                category.CategoryName = tbEdit.Text;
                                                category.CreateTime = DateTime.Now;
                                                category.ModifyTime = category.CreateTime;
                                                result = treeView.AddCategoryNode(category, false);
                                                if (result.Success)
                                                {
                                                    CategoryID = category.CategoryID;
                                                    CategoryName = tbEdit.Text;

                                                    // After a successful add, the new category becomes
                                                    // the collection's current category, its count shows
                                                    // "(0)", and the font size is taken from the
                                                    // project's layout setting.
                                                    CateItem curCategory = new CateItem();
                                                    curCategory.ID = CategoryID;
                                                    curCategory.Name = tbEdit.Text;
                                                    WSSystem.GetSystem().GetGlobalObj().CardCollection.SetCurrentCategory(curCategory);
                                                    theCategory.Text = tbEdit.Text;
                                                    Count = 0;
                                                    FontSize = WSSystem.GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;

                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Renaming to an empty name saves nothing here, and the
                                        // old name is shown again when OnLostEdit runs.
                                        if (String.IsNullOrEmpty(tbEdit.Text))
                                        {

                                        }
                                        else
                                        {
                                             // Looks for the new name among the node's siblings,
                                             // the children of its parent. The check is skipped if
                                             // the category is not in the tree.
                                             System.Windows.Forms.TreeNode node = treeView.GetTreeNode(CategoryID);
                                            bool bDup = false;
                                            if (node != null)
                                            {
                                                foreach (System.Windows.Forms.TreeNode child1 in node.Parent.Nodes)
                                                {
                                                    if (child1.Text == tbEdit.Text)
                                                    {
                                                        string strInfo = WSSystem.GetSystem().GetUIString("WSACATEGORY.MLG", (uint)TransCode.WSCATEGORY_RESSTRING_0018);
                                                        WSSystem.GetSystem().ShowMessageBox(
                                                          strInfo,
                                                          MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                                                        bDup = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (!bDup)
                                            {
                                                // A failure with RetCode 12 shows the same message
                                                // as the duplicate check; any other failure is
                                                // silent and the old name stays.
                                                result = treeView.SetCategoryName((int)labelid, CategoryID, tbEdit.Text);

                                                if (!result.Success)
                                                {
                                                    if (result.RetCode == 12)
                                                    {
                                                        string strInfo = WSSystem.GetSystem().GetUIString("WSACATEGORY.MLG", (uint)TransCode.WSCATEGORY_RESSTRING_0018);
                                                        WSSystem.GetSystem().ShowMessageBox(
                                                          strInfo,
                                                          MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                                                    }
                                                }
                                                else
                                                {
                                                    // Only a successful rename updates the current
                                                    // category and the displayed name.
                                                    CateItem curCategory = new CateItem();
                                                    curCategory.ID = CategoryID;
                                                    curCategory.Name = tbEdit.Text;
                                                    WSSystem.GetSystem().GetGlobalObj().CardCollection.SetCurrentCategory(curCategory);
                                                    theCategory.Text = tbEdit.Text;
                                                }
                                            }
                                            
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                // Runs whenever the panel held one child, whether or not anything was saved.
                OnLostEdit();
            }
        }

        /// <summary>
        /// Linear scan of the direct children only, using exact text equality.
        /// </summary>
        private static bool IsNodeNameExist(string name, System.Windows.Forms.TreeNode parentNode)
        {
            foreach (System.Windows.Forms.TreeNode node in parentNode.Nodes)
            {
                if (node.Text == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Always appends a suffix, even when oldName itself is free. "Work" becomes "Work (1)"
        /// unless that name is taken, and the number rises until an unused name is found.
        /// </summary>
        private static string GenerateNewNodeName(string oldName, System.Windows.Forms.TreeNode parentNode)
        {
            // 生成名称，若已存在名称，则在旧名称的末尾加上一个括号，括号中为数值，先从1开始，若名字存在，则+1，以此类推
            int addNum = 1;
            string newName;
            do
            {
                newName = oldName + " (" + addNum.ToString() + ")";
                addNum++;
            } while (IsNodeNameExist(newName, parentNode));
            return newName;
        }
        
        /// <summary>
        /// Handled on key release. Enter commits through SetNormal. Escape calls OnLostEdit
        /// directly, which puts the display back without SetNormal's save steps.
        /// </summary>
        private void tbEdit_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox tbEdit = sender as TextBox;
            if (e.Key == System.Windows.Input.Key.Return)
            {

               SetNormal();
       
              } else if (e.Key == System.Windows.Input.Key.Escape)
            {
                m_bEdit = false;
                OnLostEdit();
            }
        }
        /// <summary>
        /// Re-adds the name and then the count, in markup order, and makes both visible. This also
        /// undoes an earlier HideCount.
        /// </summary>
        private void OnLostEdit()
        {
            TextPanel.Children.Clear();
            TextPanel.Children.Add(theCategory);
            TextPanel.Children.Add(theCount);
            theCategory.Visibility = System.Windows.Visibility.Visible;
            theCount.Visibility = System.Windows.Visibility.Visible;
            if (OnEdit != null)
            {
                OnEdit(this);
            }
        }

        /// <summary>
        /// The commit path taken when the TextBox loses keyboard focus. If focus moved to a menu
        /// item or context menu while this node's category is current, it returns at once with
        /// m_bEdit still set, leaving the TextBox in place. Otherwise it unhooks itself,
        /// saves like SetNormal does, and restores the display.
        /// </summary>
        private void tbEdit_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (!m_bEdit) return;
            TextBox tbEdit = (TextBox)sender;
  
            if (e.NewFocus is System.Windows.Controls.MenuItem || e.NewFocus is System.Windows.Controls.ContextMenu)
            {
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID == CategoryID)
                    return;
            }
            m_bEdit = false;

            // Unhooking before any message box or panel change keeps later focus moves of this
            // TextBox from re-entering the handler.
            tbEdit.LostKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(tbEdit_LostKeyboardFocus);
            Guid projectID = WSSystem.GetSystem().GetCurrProject().DBID;
            WCLabelID labelID = WSSystem.GetSystem().GetDefaultLabel();
            WCTreeView treeView = null;
            // The add path does not require the text to differ from the display name. On a
            // duplicate it reverts to a non-empty previous name; otherwise a numbered variant is
            // generated.
            if (String.IsNullOrEmpty(CategoryID))
            {
                WSResult result = WSSystem.GetSystem().GetDB().GetDBTree(projectID, (int)labelID, out treeView);
                if (result.Success)
                {
                    if (!String.IsNullOrEmpty(ParentID))
                    {
                        if (String.IsNullOrEmpty(tbEdit.Text))
                        {
                            string strInfo = WSSystem.GetSystem().GetUIString("WSACATEGORY.MLG", 26);
                            WSSystem.GetSystem().ShowMessageBox(
                                strInfo,
                                MessageBoxButton.OK, null, MessageBoxImage.Exclamation);
                            if (OnAddFailed != null)
                            {
                                OnAddFailed(this);
                            }
                        }
                        else
                        {
                            // Same exact-text sibling check as in SetNormal, made among the
                            // parent's direct children.
                            System.Windows.Forms.TreeNode node = treeView.GetTreeNode(ParentID);
                            bool bDup = false;
                            foreach (System.Windows.Forms.TreeNode child in node.Nodes)
                            {
                                if (child.Text == tbEdit.Text)
                                {
                                    string strInfo = WSSystem.GetSystem().GetUIString("WSACATEGORY.MLG", (uint)TransCode.WSCATEGORY_RESSTRING_0018);
                                    WSSystem.GetSystem().ShowMessageBox(
                                      strInfo,
                                      MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                                    bDup = true;
                                    break;
                                }
                            }
                            if (bDup)
                            {
                                if (!String.IsNullOrEmpty(theCategory.Text))
                                {
                                    tbEdit.Text = theCategory.Text;
                                }
                                else
                                    tbEdit.Text = GenerateNewNodeName(tbEdit.Text, node);
                            }
                            if (!String.IsNullOrEmpty(ParentID))
                            {
                                // The new category is built with the default label; CategoryID and
                                // the displayed name are set only after AddCategoryNode succeeds.
                                Category category = new Category(null, null);
                                category.ParentID = ParentID;
                                category.CategoryID = WSUtility.GetWCID();
                                category.LabelID = (int)labelID;
                                category.CategoryName = tbEdit.Text;
                                category.CreateTime = DateTime.Now;
                                category.ModifyTime = category.CreateTime;
                                result = treeView.AddCategoryNode(category, false);
                                
                                if (result.Success)
                                {
                                    CategoryID = category.CategoryID;
                                    CategoryName = tbEdit.Text;

                                    // A successful add makes the new category current, resets the
                                    // count to "(0)" and applies the project's layout font size.
                                    CateItem curCategory = new CateItem();
                                    curCategory.ID = CategoryID;
                                    curCategory.Name = tbEdit.Text;
                                    WSSystem.GetSystem().GetGlobalObj().CardCollection.SetCurrentCategory(curCategory);
                                    theCategory.Text = tbEdit.Text;
                                    Count = 0;
                                    FontSize = WSSystem.GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
                                    
                                }
                            }
                        }
                    }
                }
            }
            else
            {
  
                // In the rename path, an empty name shows a message but does not raise
                // OnAddFailed, and the old name comes back when OnLostEdit runs.
                if (String.IsNullOrEmpty(tbEdit.Text))
                {
                    string strInfo = WSSystem.GetSystem().GetUIString("WSACATEGORY.MLG", 26);
                    WSSystem.GetSystem().ShowMessageBox(
                        strInfo,
                        MessageBoxButton.OK, null, MessageBoxImage.Exclamation);       
                }
                else
                {
                    // Unchanged text skips the database entirely.
                    if (tbEdit.Text != theCategory.Text)
                    {
                        if (WSSystem.GetSystem().GetDB() != null)
                        {
                            WSResult result = WSSystem.GetSystem().GetDB().GetDBTree(projectID, (int)labelID, out treeView);
                            if (result.Success)
                            {
                                // Duplicates are checked among the siblings of the renamed node,
                                // the children of its parent.
                                System.Windows.Forms.TreeNode node = treeView.GetTreeNode(CategoryID);
                                bool bDup = false;
                                if (node != null)
                                foreach (System.Windows.Forms.TreeNode child in node.Parent.Nodes)
                                {
                                    if (child.Text == tbEdit.Text)
                                    {
                                        string strInfo = WSSystem.GetSystem().GetUIString("WSACATEGORY.MLG", (uint)TransCode.WSCATEGORY_RESSTRING_0018);
                                        WSSystem.GetSystem().ShowMessageBox(
                                          strInfo,
                                          MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                                        bDup = true;
                                        break;
                                    }
                                }

                                if (!bDup)
                                {
                                    // As in SetNormal, RetCode 12 shows the duplicate message and
                                    // other failures leave the old name silently.
                                    result = treeView.SetCategoryName((int)labelID, CategoryID, tbEdit.Text);
                           
                                    if (!result.Success)
                                    {
                                        if (result.RetCode == 12)
                                        {
                                            string strInfo = WSSystem.GetSystem().GetUIString("WSACATEGORY.MLG", (uint)TransCode.WSCATEGORY_RESSTRING_0018);
                                            WSSystem.GetSystem().ShowMessageBox(
                                              strInfo,
                                              MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                                        }
                                    }
                                    else
                                    {
                                   
                                            CateItem curCategory = new CateItem();
                                            curCategory.ID = CategoryID;
                                            curCategory.Name = tbEdit.Text;
                                            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetCurrentCategory(curCategory);
                                            theCategory.Text = tbEdit.Text;

                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached on every path except the early menu return, so the name and count are shown
            // again and OnEdit fires.
            OnLostEdit();
        }
        
        /// <summary>
        /// The setter stores the value as uint and writes it as "(n)"; for example, 5 displays as
        /// "(5)". It does not change the count's visibility.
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
                theCount.Text = "(" + value.ToString() + ")";
            }
        }
        public void ShowCount()
        {
            theCount.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// Hidden rather than Collapsed, so the count keeps its space in the layout.
        /// </summary>
        public void HideCount()
        {
            theCount.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Reads and writes the displayed text only; nothing is saved to the database.
        /// </summary>
        public string CategoryName
        {
            get
            {
                return theCategory.Text;
            }
            set
            {
                theCategory.Text = value;
            }
        }

        public string ParentID
        {
            get
            {
                return m_ParentID;
            }
            set
            {
                m_ParentID = value;
            }
        }

        public override string ToString()
        {
            return CategoryName;
        }

        /// <summary>
        /// Orders nodes by display name, using String.CompareTo, a culture-sensitive comparison.
        /// Any argument that is not a WCTreeNode, including null, throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is WCTreeNode)
            {
                WCTreeNode node = obj as WCTreeNode;
                string thisNodeName = this.CategoryName;
                string nodeName = node.CategoryName;
                return thisNodeName.CompareTo(nodeName);
            }
            else
                throw new ArgumentException("Object is invalid");
        }
    }
}
