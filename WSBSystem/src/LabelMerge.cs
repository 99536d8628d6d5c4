/*
 * Moves the current project's cards from local categories into categories under the Google label
 * and reports progress through a BackgroundWorker. begin checks the database type and version,
 * loads the local and Google category lists and the card IDs of MERGE_FAIL_CATE into fields, then
 * starts the worker. DoWork reads those fields, so they must be loaded before the worker starts.
 * For each local category, DoWork finds a Google category with the same name or creates one,
 * rewrites each card's category entry and label, and saves the card. Progress reaches
 * mergeDelegate as a percentage, ending with 100 from RunWorkerCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WCSQLDB;
using MiriVio;
using System.ComponentModel;
using WSBUtility;

namespace WSBSystem
{
    public class LabelMerge
    {
        /// <summary>
        /// Created once in the constructor; begin wires its handlers and starts it.
        /// </summary>
        private BackgroundWorker m_mergeBackWorker;
        private List<Category> m_vLocalCategory;
        private List<Category> m_vGoogleCategory;
        /// <summary>
        /// Card IDs found in MERGE_FAIL_CATE when begin ran. After a card is saved, membership in
        /// this list triggers DeleteCardFromCategory for that card.
        /// </summary>
        private List<string> m_vRecycleCardID;

        public delegate void MergeLabelDelegate(uint uPercentage);
        /// <summary>
        /// Called from the worker's ProgressChanged and RunWorkerCompleted events with values from
        /// 0 to 100. When it is null, progress is dropped.
        /// </summary>
        public MergeLabelDelegate mergeDelegate = null;
        public LabelMerge()
        {            
            m_mergeBackWorker = new BackgroundWorker();
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name, where the first Google category with that
        /// name wins. On a miss it returns false and sets szCategoryID to an empty string.
        /// </summary>
        private bool IsInGoogleCategory(string CategoryName, List<Category> vGoogleCategory,out string szCategoryID)
        {
            szCategoryID = "";
            foreach (Category item in vGoogleCategory)
            {
                if(item.CategoryName == CategoryName)
                {
                    szCategoryID = item.CategoryID;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the worker was started; the merge then runs asynchronously, so
        /// true does not mean it has finished. A failed check or a failed category load logs the
        /// reason and returns false without starting the worker. A null system returns false
        /// without logging.
        /// </summary>
        public bool begin()
        {
            bool bSucess = false;
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetDB() != null && WSSystem.GetSystem().GetCurrProject() != null)
                {
                    Guid DBID = WSSystem.GetSystem().GetCurrProject().DBID;
                    DBType type;
                    WSSystem.GetSystem().GetDB().GetDataBaseType(DBID, out type);
                    DBVersion version;
                    WSSystem.GetSystem().GetDB().GetDataBaseVersion(DBID, out version);

                    // Only WCL and DEMO databases at version 7.1 or 7.2 are merged.
                    if (type == DBType.WCL_DBType || type == DBType.DEMO_DBType)
                    {
                        if (version == DBVersion.Ver_7_1 || version == DBVersion.Ver_7_2)
                        {
                            if (m_mergeBackWorker.IsBusy)
                            {
                                WSSystem.GetSystem().WriteLog("LabelMerge", LOG_LEVEL.ERROR, "Merge Busy");
                                return false;
                            }
                            WSResult res;
                            res = WSSystem.GetSystem().GetDB().GetAllCategoryByLabel(DBID, WCLabelID.LABEL_LOCAL, out m_vLocalCategory);
                            if (!res.Success)
                            {
                                WSSystem.GetSystem().WriteLog("LabelMerge", LOG_LEVEL.ERROR, "Return Code:" + res.RetCode + " Message" + res.RetMsg);
                                return false;
                            }
                            
                            res = WSSystem.GetSystem().GetDB().GetAllCategoryByLabel(DBID, WCLabelID.LABEL_GOOGLE, out m_vGoogleCategory);
                            if (!res.Success)
                            {
                                WSSystem.GetSystem().WriteLog("LabelMerge", LOG_LEVEL.ERROR, "Return Code:" + res.RetCode + " Message" + res.RetMsg);
                                return false;
                            }

                            WSSystem.GetSystem().GetDB().GetCardList(DBID, 1, WCSpecCategory.ConvertID2String(MiriVio.WCSpecCate.SPCATE_LOCAL_RECYCLEBIN), out m_vRecycleCardID);
                            m_mergeBackWorker.DoWork -= new DoWorkEventHandler(m_mergeBackWorker_DoWork);
                            m_mergeBackWorker.ProgressChanged -= new ProgressChangedEventHandler(m_mergeBackWorker_ProgressChanged);
                            m_mergeBackWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(m_mergeBackWorker_RunWorkerCompleted);
                            m_mergeBackWorker.DoWork += new DoWorkEventHandler(m_mergeBackWorker_DoWork);
                            m_mergeBackWorker.ProgressChanged += new ProgressChangedEventHandler(m_mergeBackWorker_ProgressChanged);
                            m_mergeBackWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_mergeBackWorker_RunWorkerCompleted);
                            // Must be set before RunWorkerAsync, because DoWork calls
                            // ReportProgress, which throws when reporting is off.
                            m_mergeBackWorker.WorkerReportsProgress = true;
                            m_mergeBackWorker.RunWorkerAsync();
                            bSucess = true;
                        }
                        else
                        {
                            WSSystem.GetSystem().WriteLog("LabelMerge", LOG_LEVEL.ERROR, "DB Version Error");
                        }
                    }
                    else
                    {
                        WSSystem.GetSystem().WriteLog("LabelMerge", LOG_LEVEL.ERROR, "DB Type Error");
                    }                        
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("LabelMerge", LOG_LEVEL.ERROR, "DB Connection Error");
                }
            }
            return bSucess;
        }

        /// <summary>
        /// Sends a final 100 even when DoWork made no reports, such as when there are no local
        /// categories.
        /// </summary>
        void m_mergeBackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if(mergeDelegate != null)
            {
                mergeDelegate(100);
            }
        }

        void m_mergeBackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (mergeDelegate != null)
            {
                mergeDelegate((uint)e.ProgressPercentage);
            }
        }
        void m_mergeBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Reads the current project's DBID again on the worker thread instead of reusing the
            // one begin checked.
            Guid DBID = WSSystem.GetSystem().GetCurrProject().DBID;
            int iTotal = m_vLocalCategory.Count;
            int iProgress = 0;
            if(iTotal > 0)
            {
                // Each local category owns an equal slice of 100; with 4 categories, each slice is
                // 25.
                float fProgressStep = 100 / (float)iTotal;
                foreach (Category item in m_vLocalCategory)
                {
                    // Non-default categories are matched or created under the Google label. Of the
                    // default categories only UNDEFINE_CATE is moved; the others are skipped but
                    // still count toward progress.
                    if (!WCSpecCategory.IsDefaultCategory(item.CategoryID, ""))
                    {
                        string szID;
                        // A Google category with the same name exists, so cards are pointed at its
                        // ID szID and no category is created.
                        if (IsInGoogleCategory(item.CategoryName, m_vGoogleCategory, out szID))
                        {
                            // Substring match on the stored category field, with single quotes
                            // doubled so the ID stays inside the SQL string literal. Because the
                            // match is by substring, the loop below replaces only an entry whose
                            // ID is exactly equal.
                            QueryCondiction condition = new QueryCondiction("CategoryID Like '%" + item.CategoryID.Replace("'", "''") + "%'");
                            List<WSCard> lstCard;
                            WSSystem.GetSystem().GetDB().GetCard(DBID, condition, out lstCard);
                            int itemIndex = 0;
                            foreach (var card in lstCard)
                            {
                                itemIndex++;
                                // Every returned card gets the Google label, whether or not an
                                // exactly matching entry is found below.
                                card.LabelID = WCLabelID.LABEL_GOOGLE;
                                for(int i=0;i < card.Category.Count;i++)
                                {
                                    // Only the first exactly matching entry is removed and
                                    // replaced by the Google category; break stops the loop
                                    // because the list has just changed.
                                    if(card.Category[i].ID == item.CategoryID)
                                    {
                                        card.Category.RemoveItem(i);
                                        card.Category.AddCate(szID, item.CategoryName);
                                        break;
                                    }
                                }
                                // Saves the card without updating its time. Only a successful save
                                // leads to the check against the recycle list.
                                WSResult res = WSSystem.GetSystem().GetDB().ModifyCardCategoryWithoutTime(DBID, card);
                                if (res.Success)
                                {
                                    if (m_vRecycleCardID.Contains(card.CardID))
                                        WSSystem.GetSystem().GetDB().DeleteCardFromCategory(DBID, card.CardID, (int)card.LabelID);
                                }
                                // Start of this category's slice plus the share of its cards done
                                // so far. With 25 per slice, at the 3rd of 10 cards in the second
                                // category this is (int)25 + (int)7.5 = 32. lstCard.Count is at
                                // least itemIndex here, so the divisor is never zero.
                                int percentage = (int)(iProgress * fProgressStep) + (int)(itemIndex * fProgressStep / lstCard.Count);
                                m_mergeBackWorker.ReportProgress(percentage);
                            }
                        }
                        else
                        {
                            // No Google category has this name, so a new one with a fresh ID from
                            // GetWCID is added under GOOGLE_UNDEFINECATE in the Google label's
                            // tree.
                            WCTreeView treeview;
                            WSSystem.GetSystem().GetDB().GetDBTree(DBID, (int)WCLabelID.LABEL_GOOGLE, out treeview);
                            Category cate = new Category(null, null);
                            cate.CategoryID = WSUtility.GetWCID();
                            cate.LabelID = (int)WCLabelID.LABEL_GOOGLE;
                            cate.ParentID = WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_GOOGLE_ROOT);
                            cate.CategoryName = item.CategoryName;
                            WSResult res = treeview.AddCategoryNode(cate, false);
                            // If adding the node fails, this category's cards are left untouched,
                            // and only the end-of-slice progress below is reported.
                            if (res.Success)
                            {
                                m_vGoogleCategory.Add(cate);
                                QueryCondiction condition = new QueryCondiction("CategoryID Like '%" + item.CategoryID.Replace("'", "''") + "%'");
                                List<WSCard> lstCard;
                                WSSystem.GetSystem().GetDB().GetCard(DBID, condition, out lstCard);
                                int itemIndex = 0;
                                foreach (var card in lstCard)
                                {
                                    itemIndex++;
                                    card.LabelID = WCLabelID.LABEL_GOOGLE;
                                    for (int i = 0; i < card.Category.Count; i++)
                                    {
                                        if (card.Category[i].ID == item.CategoryID)
                                        {
                                            card.Category.RemoveItem(i);
                                            // Cards now point at the new category's ID and name.
                                            card.Category.AddCate(cate.CategoryID, cate.CategoryName);
                                            break;
                                        }
                                    }
                                    res = WSSystem.GetSystem().GetDB().ModifyCardCategoryWithoutTime(DBID, card);
                                    if (res.Success)
                                    {
                                        if (m_vRecycleCardID.Contains(card.CardID))
                                            WSSystem.GetSystem().GetDB().DeleteCardFromCategory(DBID, card.CardID, (int)card.LabelID);
                                    }
                                    int percentage = (int)(iProgress * fProgressStep) + (int)(itemIndex * fProgressStep / lstCard.Count);
                                    m_mergeBackWorker.ReportProgress(percentage);
                                }                                
                            }
                        }
                    }
                    else
                    {
                        // The local uncategorized category maps to GOOGLE_NOTCATE, which is added
                        // with an empty name.
                        if(item.CategoryID == WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_UNFILED))
                        {
                            QueryCondiction condition = new QueryCondiction("CategoryID Like '%" + item.CategoryID.Replace("'", "''") + "%'");
                            List<WSCard> lstCard;
                            WSSystem.GetSystem().GetDB().GetCard(DBID, condition, out lstCard);
                            int itemIndex = 0;
                            foreach (var card in lstCard)
                            {
                                itemIndex++;
                                card.LabelID = WCLabelID.LABEL_GOOGLE;
                                for (int i = 0; i < card.Category.Count; i++)
                                {
                                    if (card.Category[i].ID == item.CategoryID)
                                    {
                                        card.Category.RemoveItem(i);
                                        card.Category.AddCate(WCSpecCategory.ConvertID2String(MiriVio.WCSpecCate.SPCATE_GOOGLE_OTHER), "");
                                        break;
                                    }
                                }
                                WSResult res = WSSystem.GetSystem().GetDB().ModifyCardCategoryWithoutTime(DBID, card);
                                if (res.Success)
                                {
                                    if (m_vRecycleCardID.Contains(card.CardID))
                                        WSSystem.GetSystem().GetDB().DeleteCardFromCategory(DBID, card.CardID, (int)card.LabelID);
                                }
                                int percentage = (int)(iProgress * fProgressStep) + (int)(itemIndex * fProgressStep / lstCard.Count);
                                m_mergeBackWorker.ReportProgress(percentage);
                            }
                        }
                    }
                    // Runs after every category, whether it was moved or skipped. After the last
                    // of 4 categories, iProgress is 4 and the report is 4 × 25 = 100.
                    iProgress++;
                    int iBarPercentage = (int)(iProgress * fProgressStep);
                    m_mergeBackWorker.ReportProgress(iBarPercentage);
                }
            }            
        }
    }
}
