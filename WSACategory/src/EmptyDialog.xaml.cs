/*
 * Deletes every card of one category in the current project on a BackgroundWorker, while the
 * window shows a progress bar and an "( i / total )" status. The Cancel button can stop the loop
 * between two deletions. The constructor wires the worker, and the first activation of the window
 * starts it. DoWork queries the matching cards and deletes them inside a database transaction, and
 * ProgressChanged updates the bar on the UI thread. RunWorkerCompleted ends the transaction,
 * triggers a refresh of all category counts, records the clean time and closes the window; m_Count
 * is written by the worker and read by the progress handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WCSQLDB;
using MiriVio;
using WSBSystem;
using WSBUtility;
using WSBGlobal;

namespace WSACategory
{
    /// <summary>
    /// EmptyDialog.xaml 的交互逻辑
    /// </summary>
    public partial class EmptyDialog : Window
    {
        BackgroundWorker backgroundWorker;
        /// <summary>
        /// Number of cards found for the category; DoWork sets it before the first progress report,
        /// so the status text has its total.
        /// </summary>
        int m_Count = 0;
        string m_CategoryID;
        /// <summary>
        /// Guards OnActivated so the worker starts on the first activation only.
        /// </summary>
        bool bActivated = false;

        public EmptyDialog(string CategoryID, string Action)
        {
            InitializeComponent();

            string strRes = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 10);
            CancelBtn.Content = strRes;

            m_CategoryID = CategoryID;
            theProgressControl.theAction.Content = Action;

            theProgressControl.theProgress.EnableCountLabel(false);
            // The bar is driven in percent, 0 to 100, matching the value DoWork computes.
            theProgressControl.theProgress.Maximum = 100;
            theProgressControl.theProgress.Minimum = 0;

            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns on any path: cancel, a failed deletion, or
        /// the early return when there is no project. So the count refresh and Close happen every
        /// time, and the transaction is ended whenever a project is current.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (WSSystem.GetSystem().GetCurrProject() != null)
                WSSystem.GetSystem().GetDB().EndTransaction(WSSystem.GetSystem().GetCurrProject().DBID);
            WSSystem.GetSystem().GetEvent().NotifyUpdateAllCategoryNumber(sender, e);
            WSSystem.GetSystem().SetLastCleanRecycleBinTime(DateTime.Now);
            // The list view is reloaded only when the category currently shown is the recycle
            // category.
            if (WCSpecCategory.IsRecycle(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID))
            {
                WSSystem.GetSystem().GetEvent().NotifyListViewReloadData(null);
            }
            Close();
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            theProgressControl.theProgress.Value = e.ProgressPercentage;
            // UserState carries the 1-based index of the card just deleted, so after the second of
            // 5 cards this shows "( 2 / 5 )".
            theProgressControl.theStatus.Content = "( " + e.UserState.ToString() + " / " + m_Count.ToString() + " )";
        }

        /// <summary>
        /// Builds a query for cards whose category field equals m_CategoryID, limited to the
        /// currently selected label, then deletes them one at a time.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            if (WSSystem.GetSystem().GetCurrProject() == null)
                return;

            Guid ProjectID = WSSystem.GetSystem().GetCurrProject().DBID;

            WCLabelID nLabelID = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();

            if (WSSystem.GetSystem().GetDB() != null)
            {
                // Query state lives in the shared database object, so it is reset and the label is
                // set before the condition is built.
                WSSystem.GetSystem().GetDB().InitialQueryCondiction();
                WSSystem.GetSystem().GetDB().SetQueryLabelID(nLabelID);

                List<WSCard> CardList;

                WSField field = new WSField(WCFieldID.CategoryID, m_CategoryID);
                QueryCondiction Q1 = WSSystem.GetSystem().GetDB().SetQueryCondiction(field, Compare_Condiction.EQUAL);
                QueryCondiction Q2 = WSSystem.GetSystem().GetDB().CompleteQueryCondiction(Q1, false);

                WSResult result = WSSystem.GetSystem().GetDB().GetCard(ProjectID, Q2, out CardList);
                m_Count = CardList.Count;
                if (result.Success)
                {
                    WSSystem.GetSystem().GetDB().BeginTransaction(ProjectID);
                    for (int i = 0; i < CardList.Count; i++)
                    {
                        // Cancellation is checked before each deletion, so cards already deleted
                        // stay deleted and the loop stops at a card boundary.
                        if (worker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                        // Example with 3 cards: after the first deletion (1 * 100) / 3 = 33.3,
                        // which is reported as 33; the last card always gives 100.
                        double number = ((double)(i + 1) * 100) / CardList.Count;

                        result = WSSystem.GetSystem().GetDB().DeleteCard(ProjectID, CardList[i], false);
                        if (!result.Success)
                        {
                            // A failed deletion shows its message and stops the loop, leaving the
                            // remaining cards in place.
                            WSSystem.GetSystem().ShowMessageBox(result.RetMsg, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                            break;
                        }
                        worker.ReportProgress((int)number, i + 1);
                    }
                }
            }
            else
            {
                WSSystem.GetSystem().WriteLog("EmptyDialog", LOG_LEVEL.ERROR, "GetDB() null");
            }
        }

        /// <summary>
        /// Activated fires every time the window regains focus. The flag keeps RunWorkerAsync from
        /// being called again on a busy worker, which BackgroundWorker rejects with an exception.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (bActivated == false)
            {
                bActivated = true;
                backgroundWorker.RunWorkerAsync();
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only requests cancellation; the dialog closes from RunWorkerCompleted once DoWork
            // sees the flag.
            backgroundWorker.CancelAsync();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

    }
}
