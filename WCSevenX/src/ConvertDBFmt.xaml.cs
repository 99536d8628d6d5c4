/*
 * Converts the current project's card database to the WC7_0 format as a chain of tasks on the UI
 * thread. On load, the stored database version decides which tasks run: label merging, index
 * regeneration, or neither. ConvertDBFmt_OnContinueTask is the dispatcher that is re-invoked after
 * each task finishes. Index regeneration first queries cards one label at a time through
 * asynchronous callbacks, then rewrites index fields on a BackgroundWorker. The final step stamps
 * the new version and closes the window. The window refuses to close until m_bFinish is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WSBGlobal;
using WSBUtility;
using WSBSystem;
using MiriVio;
using System.ComponentModel;
using WCSQLDB;


namespace WCSevenX
{
    /// <summary>
    /// Convert the db to new version~
    /// </summary>
    public partial class ConvertDBFmt : Window
    {
        #region define
        /// <summary>
        /// Created only after every supported label has been queried and at least one card was
        /// collected.
        /// </summary>
        BackgroundWorker bkConvert;
        private bool m_bFinish = false;
        /// <summary>
        /// Cards gathered across all label queries. They are reindexed by the background worker
        /// once querying ends.
        /// </summary>
        private List<WSCard> m_lsCard = new List<WSCard>();
        /// <summary>
        /// ID of the query in flight. Callbacks carrying a different ID are ignored.
        /// </summary>
        private Guid m_guQueryID = new Guid();
        /// <summary>
        /// Labels already queried, so each StartQuery call moves on to the next unqueried label.
        /// </summary>
        private List<WCLabelID> m_lsQueredID = new List<WCLabelID>();
        /// <summary>
        /// Number of conversion steps: 2 for the original format, 1 for the combined format, 0
        /// otherwise.
        /// </summary>
        private int m_nTotalTask = 0;
        private int m_nCurTask = 0;
        private bool m_bGenerIndexing = false;
        private bool m_bCombLabel = false;

        /// <summary>
        /// Raised on the UI thread when a label query commits, which starts the next label's query.
        /// </summary>
        public event EventHandler OnQuery = null;

        MLG_MAINDLG m_Mlg = new MLG_MAINDLG();

        /// <summary>
        /// Raised after each step to let ConvertDBFmt_OnContinueTask pick the next pending step.
        /// </summary>
        public event EventHandler OnContinueTask = null;

        #endregion

        #region public
        public ConvertDBFmt()
        {
            InitializeComponent();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Cancels every close request until a conversion path sets m_bFinish, so the user cannot
        /// abort mid-conversion.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_bFinish == false)
                e.Cancel = true;
        }

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        private void DoStartQuery(object sender, EventArgs e)
        {
            StartQuery();
        }

        private void StartQuery()
        {
            // The handler is attached once. Later calls arrive through OnQuery itself and must not
            // add a second subscription.
            if (this.OnQuery == null)
            {
                OnQuery += new EventHandler(DoStartQuery);
            }

            bool bFinish = true;
            List<WCLabelID> vLabelIDList = GetSystem().GetProduct().GetSupportLabelList();
            // Finds the first supported label not yet queried, starts its query and stops. The
            // next label waits until this query's commit callback fires.
            foreach (WCLabelID eLabelID in vLabelIDList)
            {
                bool bQuered = false;
                foreach (WCLabelID eQueredID in m_lsQueredID)
                {
                    if (eQueredID == eLabelID)
                    {
                        bQuered = true;
                        break;
                    }
                }
                if (bQuered == true)
                    continue;
                // Resets the shared query condition before limiting it to this label, so no filter
                // from an earlier query carries over.
                WSSystem.GetSystem().GetDB().InitialQueryCondiction();
                WSBSystem.WSSystem.GetSystem().GetDB().SetQueryLabelID(eLabelID);
                QueryCondiction vQC = WSSystem.GetSystem().GetDB().CompleteQueryCondiction(null, false);

                // A fresh ID per query lets GetQueryBack discard late callbacks from previous
                // queries.
                m_guQueryID = Guid.NewGuid();
                WSSystem.GetSystem().GetDB().GetCard(WSBSystem.WSSystem.GetSystem().GetCurrProject().DBID, vQC, m_guQueryID, GetQueryBack);
                m_lsQueredID.Add(eLabelID);
                bFinish = false;
                break;
            }
            // Reached only when no unqueried label remains, meaning every label's cards are now in
            // m_lsCard.
            if (bFinish == true)
            {
                if (m_lsCard.Count > 0)
                {
                    // The bar's maximum is the card count and the worker reports a running card
                    // count, so with 250 cards the bar reads 100/250 after the 100th card.
                    progCur.Maximum = m_lsCard.Count;
                    progCur.Minimum = 0;
                    progCur.Value = 0;

                    bkConvert = new BackgroundWorker();
                    bkConvert.WorkerReportsProgress = true;
                    bkConvert.WorkerSupportsCancellation = true;
                    bkConvert.DoWork += new DoWorkEventHandler(this.bkWorkCopyDoWork);
                    bkConvert.ProgressChanged += new ProgressChangedEventHandler(this.bkWorkCopyProgressChange);

                    //runs the background operation.
                    object param = this;
                    bkConvert.RunWorkerAsync(param);
                }
                else
                {
                    // With no cards to reindex, the indexing step is marked done here.
                    m_bGenerIndexing = false;

                }
            }
            if (vLabelIDList.Count == 0)
            {
                this.Close();
            }

        }

        /// <summary>
        /// Receives cards from the asynchronous query. A null card is skipped, while the commit
        /// state with bUpdate true marks the end of that label's results.
        /// </summary>
        private void GetQueryBack(Guid CommandID, ref WSCard aCard, SQLCommandState state, bool bUpdate)
        {
            if (m_guQueryID == CommandID)
            {
                if (aCard != null)
                    m_lsCard.Add(aCard);
                if (state == SQLCommandState.SQLSTATE_COMMIT && bUpdate == true)
                {
                    if (OnQuery != null)
                    {
                        // Marshals onto the UI thread so StartQuery can touch the progress bar and
                        // start the next query.
                        this.Dispatcher.Invoke(OnQuery, this, null);
                    }
                }
            }
        }

        private void LoadAllRecord()
        {
            // Sums the card count of each supported label under its root spec category to size the
            // progress bar before querying.
            List<WCLabelID> labelIDs = GetSystem().GetProduct().GetSupportLabelList();
            WSSystem.GetSystem().GetDB().InitialQueryCondiction();
            int nTotalCardNo = 0;
            foreach (WCLabelID eLabelID in labelIDs)
            {
                string spec = WCSpecCategory.ToSpecString(WCSpecCategory.GetRoot(eLabelID));
                int nCardNo = 0;
                GetSystem().GetDB().GetCardNumber(GetSystem().GetCurrProject().DBID, (int)eLabelID, spec, ref nCardNo);
                nTotalCardNo += nCardNo;

            }
            progCur.Maximum = nTotalCardNo;
            progCur.Minimum = 0;
            progCur.Value = 0;
            StartQuery();
        }

        public MLG_MAINDLG Text
        {
            get
            {
                return m_Mlg;
            }
        }

        /// <summary>
        /// 取MLG字串
        /// </summary>
        /// <param name="sID"></param>
        /// <returns></returns>
        public String GetString(MLG_MAINDLG.strID sID)
        {
            if (WSSystem.GetSystem() != null)
                return (WSSystem.GetSystem().GetUIString("MAINDLG.MLG", (int)sID));
            else
                return "";
        }
        #endregion

        #region private
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DBVersion nFromDBVer = 0;
            // The stored version chooses the steps. WC7_Origin needs merging and indexing,
            // WC7_Combine only merging, and any other version just gets stamped.
            GetSystem().GetDB().GetDataBaseVersion(GetSystem().GetCurrProject().DBID, out nFromDBVer);
            lbFrom.Content = nFromDBVer.ToString();
            lbTo.Content = DBVersion.WC7_0.ToString();


            if (nFromDBVer == DBVersion.WC7_Origin)
            {
                m_bGenerIndexing = true;
                m_bCombLabel = true;

                // Used only for the step label, for example "2:     1/2" before the first of two
                // steps.
                m_nTotalTask = 2;
            }
            else if (nFromDBVer == DBVersion.WC7_Combine)
            {
                m_bGenerIndexing = false;
                m_bCombLabel = true;

                m_nTotalTask = 1;
            }


            m_nCurTask = 0;
            UpdateProgressState();

            if (OnContinueTask == null)
                OnContinueTask += new EventHandler(ConvertDBFmt_OnContinueTask);
            // The first step starts through the same dispatcher path that later steps use.
            this.Dispatcher.Invoke(OnContinueTask, this, null);
        }

        void ConvertDBFmt_OnContinueTask(object sender, EventArgs e)
        {
            // Steps run in a fixed order: merge labels, then regenerate indexes, then stamp the
            // version. Each finished step clears its flag and re-enters here.
            if (m_bCombLabel == true)
            {
                progCur.Value = 0;
                LabelMerge vMerge = new LabelMerge();
                vMerge.mergeDelegate += new LabelMerge.MergeLabelDelegate(this.MergeLabelCallback);
                // Merging proceeds through MergeLabelCallback. A false return shows a conversion
                // error and lets the window close without stamping the version.
                if (vMerge.begin() == true)
                {
                }
                else
                {
                    //讀檔失敗
                    GetSystem().ShowMessageBox(GetString(MLG_MAINDLG.strID.ID_DB_CNV_ERROR), MessageBoxButton.OK, null, MessageBoxImage.Information);
                    m_bFinish = true;
                    this.Close();
                }
            }
            else if (m_bGenerIndexing == true)
            {

                progCur.Value = 0;
                LoadAllRecord();
            }
            else
            {
                // Writing WC7_0 happens only once no earlier step is pending, so a failed merge
                // never marks the database converted.
                GetSystem().GetDB().SetDataBaseVersion(GetSystem().GetCurrProject().DBID, DBVersion.WC7_0);

                m_bFinish = true;
                this.Close();

            }
        }

        private void UpdateProgressState()
        {
            // Shows the current step as one-based over the total, for example step index 1 of 2 as
            // "2/2".
            lbStep.Content = "2:     " + (m_nCurTask + 1).ToString() + "/" + m_nTotalTask.ToString();
        }

        public void MergeLabelCallback(uint nPercentage)
        {
            progCur.Value = nPercentage;
            // Guarding on m_bCombLabel makes the step advance once, even if 100 is reported more
            // than once.
            if (nPercentage == 100 && m_bCombLabel == true)
            {
                m_nCurTask++;
                UpdateProgressState();
                m_bCombLabel = false;
                // Clearing the merge flag first makes the dispatcher move on to indexing or to
                // version stamping.
                this.Dispatcher.Invoke(OnContinueTask, this, null);
            }
        }


        private void bkWorkCopyCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
            }
            else
            {

            }

            m_bGenerIndexing = false;
            m_nCurTask++;
            UpdateProgressState();

        }

        /// <summary>
        /// The reported value is a running card count rather than a percentage, which matches the
        /// bar's maximum set to the card count.
        /// </summary>
        private void bkWorkCopyProgressChange(Object sender, ProgressChangedEventArgs e)
        {
            progCur.Value = e.ProgressPercentage;
        }

        private void bkWorkCopyDoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            ConvertDBFmt param = (e.Argument as ConvertDBFmt);
            if (param != null)
            {

                int i = 0;
                foreach (WSCard rCard in m_lsCard)
                {
                    // A card is reindexed only while the database, project and global object are
                    // all present. Otherwise it is skipped and no progress is reported for it.
                    if (this.GetSystem().GetDB() != null
                        && this.GetSystem().GetCurrProject() != null
                        && this.GetSystem().GetGlobalObj() != null)
                    {

                        rCard.UpdateIndexing();

                        WSField vQ = rCard.GetField(WCFieldID.Index_LastName);
                        WSField vQ2 = rCard.GetField(WCFieldID.Index_FirstName);
                        WSField vQ3 = rCard.GetField(WCFieldID.Index_Company);


                        // Index fields are written in the order last name, company, first name,
                        // and missing ones are left out.
                        List<WSField> vSeq = new List<WSField>();
                        if (vQ != null)
                            vSeq.Add(vQ);
                        if (vQ3 != null)
                            vSeq.Add(vQ3);
                        if (vQ2 != null)
                            vSeq.Add(vQ2);


                        // 這裡不要再更新，否則之後會有2份的 indexing
                        GetSystem().GetDB().AddCardFields(GetSystem().GetCurrProject().DBID,
                                                            rCard.LabelID,
                                                            rCard.CardID,
                                                            vSeq,
                                                            false);

                        i++;
                        worker.ReportProgress(i);
                    }
                }
            }

            // Runs on the worker thread once the loop ends. It clears the indexing flag and
            // advances the step before handing control back.
            m_bGenerIndexing = false;
            m_nCurTask++;
            
            // Invoke runs the dispatcher on the UI thread. With indexing cleared it stamps the
            // version and closes the window.
            this.Dispatcher.Invoke(OnContinueTask, this, null);

        }
        #endregion
    }
}
