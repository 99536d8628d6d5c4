/*
 * Runs on a background thread and walks the top two levels of a tree view, asking the system
 * database for a count for each node and reporting every node through a callback as an update. Any
 * ID in the given list that was never visited is then reported as a deletion, and a closing update
 * call follows with the last argument set to true. SetThreadVarible must be called before start,
 * and run changes the caller's list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WSBSystem;
using MiriVio;
using WCSQLDB;

namespace WSACategory
{
    class CategoryThread: MyThread
    {        
        Guid m_dbid = Guid.Empty;
        WCategoryPanel.ReturnGetCategory m_ReturnCategory = null; 
        WCTreeView m_Tree = null;
        WCLabelID m_LabelID;
        List<String> m_vCategoryID;
        public override void run()
        {
            if (m_Tree != null)
            {
                if (m_Tree.Nodes.Count > 0)
                {
                    // Without a database nothing is reported at all, not even the closing call.
                    if (WSSystem.GetSystem().GetDB() == null) return;
                    foreach (TreeNode Node in m_Tree.Nodes)
                    {                        
                        // At the top level, only nodes that IsRoot accepts are counted and
                        // reported, but the children of every top-level node are handled below.
                        if (WCSpecCategory.IsRoot(Node.Name))
                        {
                            int UncheckNum = 0;
                            WSSystem.GetSystem().GetDB().GetCardNumber(m_dbid, (int)m_LabelID, Node.Name, ref UncheckNum);                                
                            
                            // Taking out each visited ID leaves only the IDs that no longer appear
                            // in the tree.
                            if (m_vCategoryID.Contains(Node.Name))
                                    m_vCategoryID.Remove(Node.Name); 
                            if (m_ReturnCategory != null)
                                m_ReturnCategory(m_LabelID, Node.Name, UncheckNum, Node.Text, WCategoryPanel.CategroyAction.UpdateCategory_Action, false);
                        }
                        foreach (TreeNode chNode in Node.Nodes)
                        {                                                            
                            int UncheckNum = 0;
                            
                            if (m_vCategoryID.Contains(chNode.Name))
                                    m_vCategoryID.Remove(chNode.Name);                            
                            WSSystem.GetSystem().GetDB().GetCardNumber(m_dbid, (int)m_LabelID, chNode.Name, ref UncheckNum);
                            if (m_ReturnCategory != null)
                                m_ReturnCategory(m_LabelID, chNode.Name, UncheckNum, chNode.Text, WCategoryPanel.CategroyAction.UpdateCategory_Action, false);
                        }
                    }
                    // For example, with the list {A, B, C} and a tree holding only A and B, only C
                    // is reported as deleted, with a count of 0.
                    foreach(string id in m_vCategoryID)
                    {                        
                        m_ReturnCategory(m_LabelID, id, 0, null, WCategoryPanel.CategroyAction.DeleteCategory_Action, false);
                    }
                    // A null ID with true as the last argument marks the end of this pass.
                    m_ReturnCategory(m_LabelID, null, 0, null, WCategoryPanel.CategroyAction.UpdateCategory_Action, true);  
                }
            }
        }

        /// <summary>
        /// This stores references rather than copies, so run removes items from the same list the
        /// caller passed.
        /// </summary>
        public void SetThreadVarible(Guid dbid, ref WCTreeView Tree, WCLabelID LabelID, List<string> vCategory,WCategoryPanel.ReturnGetCategory mydelegate)
        {
            m_dbid = dbid;
            m_Tree = Tree;
            m_LabelID = LabelID;
            m_ReturnCategory = mydelegate;
            m_vCategoryID = vCategory;
        }
    }
}
