/*
 * Restores every recycled card under the current label on a background worker, while the dialog
 * shows progress and offers a Cancel button. The constructor fills in the UI text and wires the
 * worker's three events. The first activation starts the work. DoWork queries the cards, opens one
 * transaction and restores the cards one at a time, reporting a running count. The completed
 * handler ends the transaction, raises the refresh notifications and closes the dialog. The Cancel
 * button only sets a request, which DoWork checks before each card.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MiriVio;
using WSBSystem;
using WCSQLDB;

namespace WSACategory
{
    /// <summary>
    /// RestoreDlg.xaml 的交互逻辑
    /// </summary>
    public partial class RestoreDlg : Window
    {
        /// <summary>
        /// Created once in the constructor and started at most once, from OnActivated.
        /// </summary>
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// Number of cards the query returned, used as the denominator of the status text; it stays
        /// 0 until DoWork has read the results.
        /// </summary>
        private int m_Count = 0;
        /// <summary>
        /// Guards against starting the worker again, because Activated is raised every time the
        /// window regains focus.
        /// </summary>
        private bool bActivated = false;
        public RestoreDlg ()
        {
            InitializeComponent();
            String strButtonContent = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 10);
            CancelBtn.Content = strButtonContent;
            theProgressControl.theAction.Content = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 24) ;
            theProgressControl.theProgress.EnableCountLabel(false) ;
            theProgressControl.theProgress.Maximum = 100.0;
            theProgressControl.theProgress.Minimum = 0.0;
            backgroundWorker = new BackgroundWorker();
            // Both flags are required: without them BackgroundWorker throws
            // InvalidOperationException from ReportProgress and from CancelAsync.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns for any reason: normal completion, a break
        /// after a failed restore, or a cancellation. So the transaction end, the count and list
        /// refresh notifications and the Close always happen.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (WSSystem.GetSystem().GetCurrProject() != null)
            {
                WSSystem.GetSystem().GetDB().EndTransaction(WSSystem.GetSystem().GetCurrProject().DBID);
            }
            WSSystem.GetSystem().GetEvent().NotifyUpdateAllCategoryNumber(sender, e);
            WSSystem.GetSystem().GetEvent().NotifyListViewReloadData(null);
            Close();
        }

        /// <summary>
        /// The reported "percentage" is really the 1-based number of the card just restored. With
        /// 12 cards found, the third success sets the bar to 25 and the status to "( 3 / 12 )".
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage > 0)
            {
                theProgressControl.theProgress.Value = e.ProgressPercentage * 100.0 / m_Count;
                theProgressControl.theStatus.Content = "( " + e.ProgressPercentage.ToString() + " / " + m_Count.ToString() + " )";
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It quietly does nothing when there is no current project,
        /// when the database is missing, when the query fails or when it returns a null list.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            if (WSSystem.GetSystem().GetCurrProject() != null)
            {
                Guid projectID = WSSystem.GetSystem().GetCurrProject().DBID;
                WCLabelID labelid = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();
                List<WSCard> _cards = null;
                if (WSSystem.GetSystem().GetDB() != null)
                {
                    // The query is reset, limited to the current label, and matched with LIKE on
                    // the reserve field against the recycled special category's string ID. The
                    // condition must then be completed before GetCard can use it.
                    WSSystem.GetSystem().GetDB().InitialQueryCondiction();
                    WSSystem.GetSystem().GetDB().SetQueryLabelID(labelid);
                    WSField field = new WSField(WCFieldID.CategoryID, WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_RECYCLEBIN));
                    QueryCondiction qc = WSSystem.GetSystem().GetDB().SetQueryCondiction(field, Compare_Condiction.like);
                    QueryCondiction qc1 = WSSystem.GetSystem().GetDB().CompleteQueryCondiction(qc, false);
                    WSResult result = WSSystem.GetSystem().GetDB().GetCard(projectID, qc1, out _cards);
                    if (result.Success)
                    {
                        if(_cards != null)
                        {
                            m_Count = _cards.Count();
                            // x is incremented before the cancel check, so the value reported
                            // after a restore equals the number of cards handled so far, counting
                            // this one.
                            int x = 0;

                            // Every restore in the loop runs inside this one transaction; the
                            // completion handler ends it.
                            WSSystem.GetSystem().GetDB().BeginTransaction(projectID);
                            foreach (WSCard card in _cards)
                            {
                                x++;
                                // Checked once per card, so a Cancel click takes effect before the
                                // next card. e.Cancel marks the run as cancelled, and the
                                // completed handler still runs.
                                if (worker.CancellationPending == true)
                                {
                                    e.Cancel = true;
                                    return; 
                                }
                                if (WSSystem.GetSystem().GetDB() != null)
                                {
                                    
                                    result = WSSystem.GetSystem().GetDB().RestoreCard(projectID, card);
                                    if (result.Success)
                                    {
                                        worker.ReportProgress(x);
                                    }
                                    else
                                    {
                                        // The first failed restore shows its message and stops the
                                        // loop, so later cards are not attempted.
                                        WSSystem.GetSystem().ShowMessageBox(result.RetMsg, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                                        
                                        break;
                                    }
                                   
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the restore the first time the window is activated, after it has been shown,
        /// rather than in the constructor.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (!bActivated)
            {
                bActivated = true;
                backgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Only asks for cancellation; the card being restored at that moment finishes before
        /// DoWork sees the request.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            backgroundWorker.CancelAsync();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
