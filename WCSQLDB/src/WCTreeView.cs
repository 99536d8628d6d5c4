using System.Collections.Generic;
using System.Windows.Forms;

namespace WCSQLDB
{
    /// <summary>
    /// One label's category tree from GetDBTree. Every node is a TreeNode whose Name is the
    /// category ID, Text its name and Tag its Category; the top nodes are the label's roots.
    /// Changes made through the tree are written to the database it came from.
    /// </summary>
    public class WCTreeView
    {
        private readonly TreeNode m_Top = new TreeNode();
        private readonly DBObject m_DB;
        private readonly int m_nLabelID;

        internal WCTreeView(DBObject db, int nLabelID, List<Category> vCategory)
        {
            m_DB = db;
            m_nLabelID = nLabelID;
            List<Category> vLeft = new List<Category>(vCategory);
            // Parents are placed before their children; what finds no parent goes to the top.
            while (vLeft.Count > 0)
            {
                int nPlaced = vLeft.RemoveAll(c => string.IsNullOrEmpty(c.ParentID) ? AddNode(m_Top, c)
                    : GetTreeNode(c.ParentID) != null && AddNode(GetTreeNode(c.ParentID), c));
                if (nPlaced == 0)
                {
                    vLeft.ForEach(c => AddNode(m_Top, c));
                    break;
                }
            }
        }

        public TreeNodeCollection Nodes
        {
            get { return m_Top.Nodes; }
        }

        public bool IsDBConnected()
        {
            return m_DB.IsOpen;
        }

        public TreeNode GetTreeNode(string strID)
        {
            TreeNode[] vFound = m_Top.Nodes.Find(strID ?? "", true);
            return vFound.Length > 0 ? vFound[0] : null;
        }

        public bool IsCategoryExist(string strID)
        {
            return GetTreeNode(strID) != null;
        }

        public bool IsCategoryExist(string strParentID, string strName, int nLabelID)
        {
            TreeNode parent = GetTreeNode(strParentID);
            return parent != null && FindByName(parent.Nodes, strName, false) != null;
        }

        public string GetCategoyName(string strID)
        {
            TreeNode node = GetTreeNode(strID);
            return node != null ? node.Text : "";
        }

        /// <summary>Name of the first-level category that holds the given one.</summary>
        public string GetRootCategoryName(string strID)
        {
            TreeNode node = GetTreeNode(strID);
            while (node != null && node.Parent != m_Top && node.Parent.Parent != m_Top)
                node = node.Parent;
            return node != null ? node.Text : "";
        }

        public string GetCategoryID(int nLabelID, string strName, string strParentID = null)
        {
            TreeNode parent = strParentID == null ? m_Top : GetTreeNode(strParentID);
            TreeNode node = parent == null ? null : FindByName(parent.Nodes, strName, strParentID == null);
            return node != null ? node.Name : "";
        }

        public int GetCategoryNumber(int nLabelID, string strName)
        {
            int nCount = 0;
            foreach (TreeNode node in AllNodes(m_Top.Nodes))
                if (node.Text == strName)
                    nCount++;
            return nCount;
        }

        public bool IsCategoryNameExist(string strName, int nLabelID)
        {
            return GetCategoryNumber(nLabelID, strName) > 0;
        }

        /// <summary>Every category below the given one, or null when the tree does not hold it.</summary>
        public List<Category> GetSubCategory(string strID)
        {
            TreeNode node = GetTreeNode(strID);
            if (node == null)
                return null;
            List<Category> vSub = new List<Category>();
            foreach (TreeNode sub in AllNodes(node.Nodes))
                vSub.Add((Category)sub.Tag);
            return vSub;
        }

        /// <summary>Writes the category to the database and adds its node; with bCheckName a name
        /// that the label already holds is refused.</summary>
        public WSResult AddCategoryNode(Category aCategory, bool bCheckName = false)
        {
            if (bCheckName && IsCategoryNameExist(aCategory.CategoryName, aCategory.LabelID))
                return new WSResult { RetMsg = "Category name is existed" };
            WSResult result = m_DB.category.AddCategory(aCategory);
            if (result.Success)
                AddNode(string.IsNullOrEmpty(aCategory.ParentID) ? m_Top : GetTreeNode(aCategory.ParentID) ?? m_Top, aCategory);
            return result;
        }

        public WSResult SetCategoryName(int nLabelID, string strID, string strName)
        {
            WSResult result = m_DB.category.SetCategoryName(strID, strName);
            TreeNode node = GetTreeNode(strID);
            if (result.Success && node != null)
            {
                node.Text = strName;
                ((Category)node.Tag).CategoryName = strName;
            }
            return result;
        }

        public WSResult DeleteCategory(string strID, int nLabelID)
        {
            WSResult result = m_DB.category.DeleteCategory(strID, true);
            TreeNode node = GetTreeNode(strID);
            if (result.Success && node != null)
                node.Remove();
            return result;
        }

        private static bool AddNode(TreeNode parent, Category aCategory)
        {
            TreeNode node = parent.Nodes.Add(aCategory.CategoryID, aCategory.CategoryName);
            node.Tag = aCategory;
            return true;
        }

        private static TreeNode FindByName(TreeNodeCollection nodes, string strName, bool bDeep)
        {
            foreach (TreeNode node in bDeep ? AllNodes(nodes) : ToList(nodes))
                if (node.Text == strName)
                    return node;
            return null;
        }

        private static List<TreeNode> ToList(TreeNodeCollection nodes)
        {
            List<TreeNode> vNode = new List<TreeNode>();
            foreach (TreeNode node in nodes)
                vNode.Add(node);
            return vNode;
        }

        private static IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode sub in AllNodes(node.Nodes))
                    yield return sub;
            }
        }
    }
}
