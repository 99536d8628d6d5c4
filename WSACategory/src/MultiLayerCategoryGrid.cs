/*
 * The category panel's tree mode: the default label's categories as a tree of WCTreeNode items,
 * each with its card count, between "My Contacts" at the top and "All Contacts" at the bottom.
 * Selecting a node loads its cards into the card collection; nodes are added under the selected
 * one, renamed and deleted in place. The recycle bin stays the panel's own button. Cards dragged
 * over a node mark it as the drop target, which the panel's drop handler moves them to; after a
 * move, delete or paste every node is counted again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using MiriVio;
using WSBGlobal;
using WSBSystem;
using WSBUtility;
using WCSQLDB;
using TreeNode = System.Windows.Forms.TreeNode;

namespace WSACategory
{
    public class MultiLayerCategoryGrid : Grid
    {
        private readonly TreeView m_Tree = new TreeView();
        private bool m_bFocus = false;
        private bool m_bLoading = false;

        public MultiLayerCategoryGrid()
        {
            Children.Add(m_Tree);
            m_Tree.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(Tree_SelectedItemChanged);
            m_Tree.GotFocus += (s, e) => m_bFocus = true;
            m_Tree.LostFocus += (s, e) => m_bFocus = false;
            AllowDrop = true;
            m_Tree.DragOver += new DragEventHandler(Tree_DragOver);
            m_Tree.DragLeave += (s, e) => WSSystem.GetSystem().GetGlobalObj().CardCollection.SetMouseOverCategory(null);
            Loaded += (s, e) =>
            {
                WSSystem.GetSystem().GetEvent().OnUpdateCategoryCount -= new WSEvent.EventUpdateTreeCount(Grid_OnUpdateCategoryCount);
                WSSystem.GetSystem().GetEvent().OnUpdateCategoryCount += new WSEvent.EventUpdateTreeCount(Grid_OnUpdateCategoryCount);
                WSSystem.GetSystem().GetEvent().OnSearchDB -= new WSEvent.EventSearchDB(Grid_OnSearchDB);
                WSSystem.GetSystem().GetEvent().OnSearchDB += new WSEvent.EventSearchDB(Grid_OnSearchDB);
            };
            Unloaded += (s, e) =>
            {
                WSSystem.GetSystem().GetEvent().OnUpdateCategoryCount -= new WSEvent.EventUpdateTreeCount(Grid_OnUpdateCategoryCount);
                WSSystem.GetSystem().GetEvent().OnSearchDB -= new WSEvent.EventSearchDB(Grid_OnSearchDB);
            };
        }

        /// <summary>A search that ends other than by selecting a node brings the last node's cards
        /// back; the panel itself takes the recycle bin back.</summary>
        private void Grid_OnSearchDB(object sender, SearchEventArgs e)
        {
            if (e.bEnableSearch || e.bFromCategory)
                return;
            object szOut = "";
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("SelectCategoryID", ref szOut);
            if (!WCSpecCategory.IsRecycle(szOut as string))
                SetLastSelectedItem();
        }

        private void Grid_OnUpdateCategoryCount(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(ReloadCategoryTree));
        }

        /// <summary>The stored node under the mouse becomes the category the cards would be dropped
        /// on; elsewhere there is none.</summary>
        private void Tree_DragOver(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("WSCardFormat"))
                return;
            DependencyObject o = e.OriginalSource as DependencyObject;
            while (o != null && !(o is TreeViewItem))
                o = o is Visual ? VisualTreeHelper.GetParent(o) : LogicalTreeHelper.GetParent(o);
            WCTreeNode node = o != null ? (WCTreeNode)((TreeViewItem)o).Header : null;
            CateItem overCate = null;
            if (node != null && !string.IsNullOrEmpty(node.CategoryID))
            {
                overCate = new CateItem();
                overCate.ID = node.CategoryID;
                overCate.Name = node.CategoryName;
            }
            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetMouseOverCategory(overCate);
        }

        public bool IsGetFocus
        {
            get { return m_bFocus; }
        }

        public void initialCategory()
        {
            ReloadCategoryTree();
            SetLastSelectedItem();
        }

        /// <summary>
        /// Builds the tree anew from the database and selects the current category again without
        /// loading its cards a second time.
        /// </summary>
        public void ReloadCategoryTree()
        {
            WSSystem sys = WSSystem.GetSystem();
            WCTreeView tree = null;
            if (sys == null || sys.GetCurrProject() == null || sys.GetDB() == null
                || !sys.GetDB().GetDBTree(sys.GetCurrProject().DBID, (int)sys.GetDefaultLabel(), out tree).Success || tree == null)
            {
                return;
            }
            m_bLoading = true;
            m_Tree.Items.Clear();
            List<Category> vLocal = new List<Category>();
            m_Tree.Items.Add(NewItem(WCSpecCategory.ToSpecString(WCSpecCategory.spec_favorite), sys.GetUIString("WSACATEGORY.mlg", 25),
                null, "pack://application:,,,/WSACategory;component/Images/MyFavorites16X16.png"));
            foreach (TreeNode node in tree.Nodes)
            {
                AddNode(m_Tree.Items, node, vLocal);
            }
            m_Tree.Items.Add(NewItem(WCSpecCategory.ToSpecString(WCSpecCategory.spec_uncheck), sys.GetUIString("WSACATEGORY.mlg", 23),
                null, "pack://application:,,,/WSACategory;component/Images/Info-Not-Verify未確認16X16.png"));
            sys.GetGlobalObj().CardCollection.SetLocalCategory(vLocal);
            UpdateMyFavoriteNumber();
            UpdateUnCheckNumber();
            CateItem current = sys.GetGlobalObj().CardCollection.GetCurrentCategory();
            TreeViewItem item = current != null ? FindItem(m_Tree.Items, current.ID) : null;
            if (item != null)
                item.IsSelected = true;
            m_bLoading = false;
        }

        private void AddNode(ItemCollection items, TreeNode node, List<Category> vLocal)
        {
            if (!IsShown(node.Name))
                return;
            int nCount = 0;
            WSSystem.GetSystem().GetDB().GetCardNumber(WSSystem.GetSystem().GetCurrProject().DBID, (int)WSSystem.GetSystem().GetDefaultLabel(), node.Name, ref nCount);
            TreeViewItem item = NewItem(node.Name, node.Text, node.Parent != null ? node.Parent.Name : null, null);
            ((WCTreeNode)item.Header).Count = nCount;
            item.IsExpanded = true;
            items.Add(item);
            if (!WCSpecCategory.IsRoot(node.Name))
                vLocal.Add(new Category(node.Name, node.Text));
            foreach (TreeNode child in node.Nodes)
            {
                AddNode(item.Items, child, vLocal);
            }
        }

        /// <summary>
        /// Like the flat list: the root, unfiled and user categories; of the other special ones
        /// only the four lists of the retail edition, and never the recycle bin.
        /// </summary>
        private static bool IsShown(string strID)
        {
            if (!WCSpecCategory.IsDefaultCategory(strID) || WCSpecCategory.IsRoot(strID) || WCSpecCategory.IsUnFiled(strID))
                return true;
            return WSProduct.GetProductType() == ProductType.PT_WCRETAIL
                && Array.Exists(new[] { WCSpecCategory.spec_blacklist, WCSpecCategory.spec_blockedlist, WCSpecCategory.spec_sent, WCSpecCategory.spec_invalid },
                                c => WCSpecCategory.ToSpecString(c) == strID);
        }

        private TreeViewItem NewItem(string strID, string strName, string strParentID, string strImage)
        {
            WCTreeNode node = new WCTreeNode();
            node.CategoryID = strID;
            node.CategoryName = strName;
            node.ParentID = strParentID;
            node.FontSize = WSSystem.GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
            if (strImage != null)
                node.theImage.Source = new BitmapImage(new Uri(strImage, UriKind.Absolute));
            node.OnEdit += new WCTreeNode.EditDelegate(Node_OnEdit);
            node.OnAddFailed += new WCTreeNode.AddNodeFailedDelegate(Node_OnEdit);
            TreeViewItem item = new TreeViewItem();
            item.Header = node;
            return item;
        }

        private static TreeViewItem FindItem(ItemCollection items, string strID)
        {
            foreach (TreeViewItem item in items)
            {
                if (((WCTreeNode)item.Header).CategoryID == strID)
                    return item;
                TreeViewItem found = FindItem(item.Items, strID);
                if (found != null)
                    return found;
            }
            return null;
        }

        private WCTreeNode SelectedNode
        {
            get
            {
                TreeViewItem item = m_Tree.SelectedItem as TreeViewItem;
                return item != null ? (WCTreeNode)item.Header : null;
            }
        }

        /// <summary>
        /// A new node stays only once its category is stored; either way the tree is read again,
        /// and a stored node is selected with its cards.
        /// </summary>
        private void Node_OnEdit(object sender)
        {
            string strID = ((WCTreeNode)sender).CategoryID;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ReloadCategoryTree();
                if (!string.IsNullOrEmpty(strID))
                    Select(FindItem(m_Tree.Items, strID));
            }));
        }

        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            WCTreeNode node = SelectedNode;
            if (m_bLoading || node == null || string.IsNullOrEmpty(node.CategoryID))
                return;
            WSSystem sys = WSSystem.GetSystem();
            WSDataPackage cards = sys.GetGlobalObj().CardCollection;
            CateItem nowCate = new CateItem();
            nowCate.ID = node.CategoryID;
            nowCate.Name = node.CategoryName;
            cards.SetCurrentCategory(nowCate);
            cards.SetCurrentCategoryCardsNum(node.Count);
            sys.GetCurrProject().SetSettingValue<string>("SelectCategoryID", nowCate.ID);
            if (cards.GetDuplicatedCompare())
            {
                // Ends the duplicate result as a flat category does; the panel's reselecting of
                // this node on that end loads nothing, this handler loads its cards below.
                m_bLoading = true;
                sys.CloseDuplicatedResult();
                m_bLoading = false;
            }
            sys.GetEvent().NotifyCategoryChange(this, nowCate.ID);
            IndexInfo theInfo = cards.GetIndexInfo();
            sys.GetEvent().NotifyIndexChange(this, theInfo.SettingType, theInfo.MarkSign, "");
            cards.Clear();

            Guid ProjectID = sys.GetCurrProject().DBID;
            Guid QueryID = Guid.NewGuid();
            sys.GetDB().SuspendQuery(ProjectID, cards.GetQueryID());
            sys.GetDB().InitialQueryCondiction();
            if (WCSpecCategory.IsUnCheck(nowCate.ID) || WCSpecCategory.IsFavorite(nowCate.ID))
            {
                WCFieldCateID nCateID = WCSpecCategory.IsUnCheck(nowCate.ID) ? WCFieldCateID.Status : WCFieldCateID.Favorite;
                List<QueryCondiction> lfQuery = new List<QueryCondiction>();
                lfQuery.Add(sys.GetDB().SetQueryCondiction(nCateID, "0", Compare_Condiction.EQUAL));
                sys.GetDB().AdvanceSearch(ProjectID, lfQuery, out QueryID, Binding_Method.Binding_AND, new DBLayer.ReturnGetCard(sys.ReturnQueryCard));
            }
            else
            {
                QueryCondiction qc = sys.GetDB().SetQueryCondiction(new WSField(WCFieldID.CategoryID, nowCate.ID), Compare_Condiction.EQUAL);
                sys.GetDB().SetQueryLabelID(sys.GetDefaultLabel());
                sys.GetDB().GetCard(ProjectID, sys.GetDB().CompleteQueryCondiction(qc, false), QueryID, new DBLayer.ReturnGetCard(sys.ReturnQueryCard));
            }
            cards.SetQueryID(QueryID);
            cards.SetSearch(false);
            sys.GetEvent().NotifySearchDB(false, Searchtype.ST_SIMP, true);
        }

        /// <summary>Adds a node in edit mode under the selected category, or under the root.</summary>
        public void AddItem()
        {
            WCTreeNode selected = SelectedNode;
            TreeViewItem parent = selected != null && !WCSpecCategory.IsDefaultCategory(selected.CategoryID) ? (TreeViewItem)m_Tree.SelectedItem
                : FindItem(m_Tree.Items, WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot(WSSystem.GetSystem().GetDefaultLabel())));
            if (parent == null)
                return;
            TreeViewItem item = NewItem(null, "", ((WCTreeNode)parent.Header).CategoryID, null);
            parent.Items.Add(item);
            parent.IsExpanded = true;
            ((WCTreeNode)item.Header).SetEdit(WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 6), true);
        }

        public void EditItem()
        {
            WCTreeNode node = SelectedNode;
            if (node != null && !WCSpecCategory.IsDefaultCategory(node.CategoryID) && !node.IsEdit)
                node.SetEdit(node.CategoryName, false);
        }

        public bool DeleteCategory()
        {
            WCTreeNode node = SelectedNode;
            WSSystem sys = WSSystem.GetSystem();
            if (node == null || WCSpecCategory.IsDefaultCategory(node.CategoryID)
                || sys.ShowMessageBox(sys.GetUIString("WSACATEGORY.mlg", 1), MessageBoxButton.YesNo, null, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return false;
            WCTreeView tree = null;
            if (!sys.GetDB().GetDBTree(sys.GetCurrProject().DBID, (int)sys.GetDefaultLabel(), out tree).Success || tree == null)
                return false;
            WSResult result = tree.DeleteCategory(node.CategoryID, (int)sys.GetDefaultLabel());
            if (!result.Success)
            {
                sys.ShowMessageBox(result.RetMsg, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                return false;
            }
            sys.GetGlobalObj().CardCollection.SetCurrentCategory(null);
            ReloadCategoryTree();
            SetLastSelectedItem();
            sys.GetEvent().NotifyUpdateAllCategoryNumber(this, EventArgs.Empty);
            return true;
        }

        /// <summary>The panel shows the recycle bin: no node stays selected.</summary>
        public void SelectRecycleBin()
        {
            SetSelectNull();
        }

        public void SetSelectNull()
        {
            TreeViewItem item = m_Tree.SelectedItem as TreeViewItem;
            if (item != null)
                item.IsSelected = false;
        }

        /// <summary>Selects the category saved as the last one, or the root when it is gone.</summary>
        public void SetLastSelectedItem()
        {
            object szOut = "";
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("SelectCategoryID", ref szOut);
            Select(FindItem(m_Tree.Items, szOut as string)
                ?? FindItem(m_Tree.Items, WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot(WSSystem.GetSystem().GetDefaultLabel()))));
        }

        /// <summary>Selects the item anew, so that its cards are loaded even when it was selected.</summary>
        private void Select(TreeViewItem item)
        {
            if (item != null)
            {
                SetSelectNull();
                item.IsSelected = true;
            }
        }

        public void UpdateCategoryNumber(string strID, int nNumber)
        {
            TreeViewItem item = FindItem(m_Tree.Items, strID);
            if (item != null)
                ((WCTreeNode)item.Header).Count = nNumber;
        }

        public void UpdateMyFavoriteNumber()
        {
            UpdateFieldNumber(WCSpecCategory.spec_favorite, WCFieldCateID.Favorite);
        }

        public void UpdateUnCheckNumber()
        {
            UpdateFieldNumber(WCSpecCategory.spec_uncheck, WCFieldCateID.Status);
        }

        /// <summary>Counts the label's cards outside the recycle bin whose field reads 0.</summary>
        private void UpdateFieldNumber(WCSpecCate nSpec, WCFieldCateID nCateID)
        {
            WSSystem sys = WSSystem.GetSystem();
            if (sys == null || sys.GetCurrProject() == null || sys.GetDB() == null)
                return;
            int nCount = 0;
            sys.GetDB().InitialQueryCondiction();
            sys.GetDB().SetQueryLabelID(sys.GetDefaultLabel());
            QueryCondiction qc = sys.GetDB().CompleteQueryCondiction(sys.GetDB().SetQueryCondiction(nCateID, "0", Compare_Condiction.EQUAL), true);
            if (sys.GetDB().GetCardNumber(sys.GetCurrProject().DBID, qc, out nCount).Success)
                UpdateCategoryNumber(WCSpecCategory.ToSpecString(nSpec), nCount);
        }
    }
}
