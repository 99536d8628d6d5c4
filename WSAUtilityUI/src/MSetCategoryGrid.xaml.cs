/*
 * Shows the current project's category hierarchy as a WPF tree and records which category the user
 * picks. On Loaded the control asks the database for the tree of the project's DBID and default
 * label. It converts each WinForms TreeNode into a TreeViewItem whose header is a WCCheckNode, and
 * wires selection handlers. The constructor's flag picks the mode: in search mode any node may be
 * chosen, otherwise choosing a root category leaves SelectedItem null. A default category is
 * matched by CategoryID while the tree is built.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace WSAUtilityUI
{
	/// <summary>
	/// Interaction logic for MSetCategoryGrid.xaml
	/// </summary>
	public partial class MSetCategoryGrid : UserControl
	{
        private List<CheckBox> m_vCheckBox = new List<CheckBox>();
        /// <summary>
        /// Set by the selection handlers and read through SelectedItem. It stays null until
        /// something is picked and is reset to null when a root category is chosen outside search
        /// mode.
        /// </summary>
        private WCCheckNode m_selectedNode = null;
        public WCCheckNode SelectedItem
        {
            get { return m_selectedNode; }
        }
        private bool m_bSearch = false;
        private WCSQLDB.Category m_DefCategory = null;
        public MSetCategoryGrid(bool bSearch = false)
		{
			this.InitializeComponent();
            m_bSearch = bSearch;
            // The tree is built on Loaded rather than here, which leaves room between construction
            // and loading for SetDefaultSelectedItem to take effect.
            this.Loaded += new RoutedEventHandler(MSetCategoryGrid_Loaded);
        }

        /// <summary>
        /// Only read while GetCategoryTree and AddTreeChild build the items on Loaded, so it must
        /// be set before the control loads; later calls change nothing until Loaded fires again.
        /// </summary>
        public void SetDefaultSelectedItem(WCSQLDB.Category aCategory)
        {
            m_DefCategory = aCategory;
        }
        /// <summary>
        /// Searches the top-level items of each TreeView in the panel. It returns at once when a
        /// top-level header matches, and otherwise descends depth-first through the overload below.
        /// </summary>
        private TreeViewItem FindTreeViewItem(string szCategoryID)
        {
            TreeViewItem retItem = null;
            foreach (object item in TreePanel.Children)
            {
                if (item is TreeView)
                {
                    TreeView aTree = item as TreeView;
                    foreach (TreeViewItem treeitem in aTree.Items)
                    {
                        WCCheckNode vnode = treeitem.Header as WCCheckNode;
                        if (vnode != null)
                        {
                            if (vnode.CategoryID == szCategoryID)
                                return treeitem;
                            retItem = FindTreeViewItem(treeitem, szCategoryID);

                            if (retItem != null)
                                break;
                        }
                    }
                }
                
            }

            return retItem;
        }

        /// <summary>
        /// Pre-order depth-first search: each child is tested before its own subtree, and the first
        /// match ends the loop. Children whose header isn't a WCCheckNode are skipped along with
        /// their descendants, and null is returned when nothing matches.
        /// </summary>
        private TreeViewItem FindTreeViewItem(TreeViewItem aItem, string szCategoryID)
        {
            TreeViewItem retItem = null;
            foreach (TreeViewItem treeitem in aItem.Items)
            {
                WCCheckNode parentNode1 = treeitem.Header as WCCheckNode;
                if (parentNode1 != null)
                {
                    if (parentNode1.CategoryID == szCategoryID)
                        retItem = treeitem;
                    else
                        retItem = FindTreeViewItem(treeitem, szCategoryID);

                    if (retItem != null)
                        break;
                }
            }

            return retItem;
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollviewer = (ScrollViewer)sender;
            // Delta is positive when the wheel rolls away from the user, so a standard notch of
            // 120 lowers the offset by 120 and scrolls up. Marking the event handled stops the
            // nested tree from scrolling a second time.
            scrollviewer.ScrollToVerticalOffset(scrollviewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        void MSetCategoryGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing first means a repeated Loaded event replaces the tree instead of adding a
            // second one.
            this.TreePanel.Children.Clear();
            Guid DBID = WSBSystem.WSSystem.GetSystem().GetCurrProject().DBID;
            WCSQLDB.WCTreeView tree = null;
            WCSQLDB.WSResult rr = WSBSystem.WSSystem.GetSystem().GetDB().GetDBTree(DBID, (int)WSBSystem.WSSystem.GetSystem().GetDefaultLabel(), out tree);
            // If the database call fails the panel stays empty, but the buttons below are still
            // labelled from entries 34 and 35 of "WSAUTILITYUI.mlg".
            if (rr.Success)
            {
                TreeView tree1 = this.GetCategoryTree(tree);
                tree1.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(aTree_SelectedItemChanged);
                tree1.BorderThickness = new Thickness(0);
                this.TreePanel.Children.Add(tree1);
            }
            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                this.OKBtn.Content= WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 34);
                this.CancelBtn.Content =WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 35);
            }
           
        }

        private void aTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (sender is TreeView)
            {
                TreeView aTree = sender as TreeView;
                // Items are added as TreeViewItem objects, not data items, so SelectedItem is the
                // container itself and its Header holds the WCCheckNode.
                if (aTree.SelectedItem != null)
                {
                    TreeViewItem selectleItem = aTree.SelectedItem as TreeViewItem;
                    if (m_bSearch)
                    {
                        // Search mode accepts any node, including roots.
                        m_selectedNode = selectleItem.Header as WCCheckNode;
                    }
                    else
                    {
                        // Outside search mode, a header that isn't a WCCheckNode leaves the
                        // previous selection untouched.
                        if (selectleItem.Header is WCCheckNode)
                        {
                            WCCheckNode aNode = selectleItem.Header as WCCheckNode;
                            if (!WCSQLDB.WCSpecCategory.IsRoot(aNode.CategoryID))
                                m_selectedNode = selectleItem.Header as WCCheckNode;
                            else
                            {
                                m_selectedNode = null;
                            }
                        }
                    }
                }

            }
  
        }


        private TreeView GetCategoryTree(WCSQLDB.WCTreeView categoryTree)
        {
            // Font size is read once per call from the project's layout setting and applied to
            // every node built here.
            double  fSize = WSBSystem.WSSystem.GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
            TreeView treeView = new TreeView();
            List<WCCheckNode> lstNodes = new List<WCCheckNode>();
            Dictionary<WCCheckNode, System.Windows.Forms.TreeNode> dicNodes = new Dictionary<WCCheckNode, System.Windows.Forms.TreeNode>();
            foreach (var item in categoryTree.Nodes)
            {
                if (item is System.Windows.Forms.TreeNode)
                {
                    System.Windows.Forms.TreeNode aNode = item as System.Windows.Forms.TreeNode;

                    WCCheckNode test = new WCCheckNode();
                    
                    // The WinForms node's Name carries the category ID and its Text the display
                    // name.
                    test.CategoryID = aNode.Name;
                    test.CategoryName = aNode.Text;
                    if (WCSQLDB.WCSpecCategory.IsDefaultCategory(test.CategoryID, ""))
                    {
                        test.Foreground = Brushes.Gray;
                    }
                    Guid pid = WSBSystem.WSSystem.GetSystem().GetCurrProject().DBID;
                    test.FontSize = fSize;
                    lstNodes.Add(test);
                    // The map links each new WCCheckNode back to its source TreeNode so that
                    // children can be built after the list is sorted.
                    dicNodes.Add(test, aNode);
                }
            }
            // Sort relies on WCCheckNode's own ordering, so the source node order is not kept.
            lstNodes.Sort();
            foreach (WCCheckNode item in lstNodes)
            {
                TreeViewItem newItem = new TreeViewItem();
                newItem.Margin = new Thickness(0, 2, 0, 2);
                // At the top level the default category is preselected only in search mode;
                // outside it, top-level items get RootNewItem_Selected instead.
                if (m_bSearch)
                {
                    newItem.Header = item;
                    if (m_DefCategory != null)
                    {
                        if (m_DefCategory.CategoryID == item.CategoryID)
                        {
                            newItem.IsSelected = true;
                        }
                    }
                }
                else
                {
                    newItem.Header = item;
                    newItem.Selected += new RoutedEventHandler(RootNewItem_Selected);
                }
                // Only top-level items are expanded; deeper levels stay collapsed.
                newItem.IsExpanded = true;
                this.AddTreeChild(ref newItem, dicNodes[item]);

                treeView.Items.Add(newItem);
            }

            return treeView;
        }

        private void RootNewItem_Selected(object sender, RoutedEventArgs e)
        {
            if (sender is TreeViewItem)
            {
                TreeViewItem aItem = sender as TreeViewItem;
                if (aItem.Header is WCCheckNode)
                {
                    WCCheckNode aNode = aItem.Header as WCCheckNode;
                    if (WCSQLDB.WCSpecCategory.IsRoot(aNode.CategoryID))
                    {
                        // Unselecting the root item and clearing the stored node keeps
                        // SelectedItem null for root categories outside search mode.
                        aItem.IsSelected = false;
                        m_selectedNode = null;
                    }
                }
            }
        }

        private void NewItem_Selected(object sender, RoutedEventArgs e)
        {
            if (sender is TreeViewItem)
            {
                TreeViewItem aItem = sender as TreeViewItem;
                aItem.IsSelected = false;
            }
        }


        /// <summary>
        /// Builds the children of one item. Nodes for which IsRecycle holds are dropped along with
        /// their subtrees, and the rest are sorted. An unfiled node is grayed, not expanded into,
        /// and appended after its sorted siblings, e.g. children A, Unfiled, B end as A, B, Unfiled
        /// when A sorts before B.
        /// </summary>
        private void AddTreeChild(ref TreeViewItem aTreeItem, System.Windows.Forms.TreeNode aNode)
        {
            double fSize = WSBSystem.WSSystem.GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
            TreeViewItem defaultItem = null;
            List<WCCheckNode> lstNodes = new List<WCCheckNode>();
            Dictionary<WCCheckNode, System.Windows.Forms.TreeNode> dicNodes = new Dictionary<WCCheckNode, System.Windows.Forms.TreeNode>();
            foreach (var item in aNode.Nodes)
            {
                if (item is System.Windows.Forms.TreeNode)
                {
                    System.Windows.Forms.TreeNode bNode = item as System.Windows.Forms.TreeNode;
                    if (WCSQLDB.WCSpecCategory.IsRecycle(bNode.Name))
                        continue;
                    WCCheckNode test = new WCCheckNode();
                    test.CategoryID = bNode.Name;
                    test.CategoryName = bNode.Text;
                    test.FontSize = fSize;
                    lstNodes.Add(test);
                    dicNodes.Add(test, bNode);
                }
            }
            lstNodes.Sort();
            foreach (WCCheckNode item in lstNodes)
            {
                TreeViewItem newItem = new TreeViewItem();
                newItem.Margin = new Thickness(0, 2, 0, 2);
                newItem.Header = item;
                if (WCSQLDB.WCSpecCategory.IsUnFiled(item.CategoryID))
                {
                    item.Foreground = Brushes.Gray;
                    defaultItem = newItem;
                }
                
                else
                {
                    // Recursion happens before the item is attached, so each subtree is complete
                    // when it is added.
                    this.AddTreeChild(ref newItem, dicNodes[item]);
                    aTreeItem.Items.Add(newItem);
                }
                // Unlike the top level, child items are preselected from the default category in
                // both modes.
                if (m_DefCategory != null)
                {
                    if (m_DefCategory.CategoryID == item.CategoryID)
                    {
                        newItem.IsSelected = true;
                    }
                }
            }
            if (defaultItem != null)
            {
                // Appending after the loop puts the unfiled item last regardless of where it
                // sorted.
                aTreeItem.Items.Add(defaultItem);
            }
        }

    }
}
