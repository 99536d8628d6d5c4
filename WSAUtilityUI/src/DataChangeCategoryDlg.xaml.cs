/*
 * Moves the cards currently selected in the global card collection to another label and a chosen
 * category, using a background worker. On load, the dialog checks the selected cards' labels to
 * pick the target label. It then fills the combo box with that label's categories in a fixed order
 * and keeps each category ID in a parallel list. Start runs a BackgroundWorker that rewrites each
 * card's label and category, saves it to the database, and asks the UI thread to remove it from
 * the collection before handling the next card. The progress, cancel and completion handlers
 * update the bar, show the outcome and commit the collection edit that the worker began.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using WCSQLDB;
using MiriVio;
using WSBSystem;
using WSBUtility;


namespace WSAUtilityUI
{
    /// <summary>
    /// DataChangeCategoryDlg.xaml 的互動邏輯
    /// </summary>
    public partial class DataChangeCategoryDlg : Window
    {
        /// <summary>
        /// Outcome set by the cancel and progress handlers, so the completion handler can choose
        /// between the cancel message and the failure message.
        /// </summary>
        private enum DataChangeStatus
        {
            SUCCESS = 0,
            ERROR = 1,
            CANEL = 2
        }

        /// <summary>
        /// Set to SUCCESS when a run starts, CANEL by the cancel button and ERROR by a negative
        /// progress value; only CopyWorker_RunWorkerCompleted reads it.
        /// </summary>
        private DataChangeStatus m_DataChangeStatus;

        public DataChangeCategoryDlg()
        {
            InitializeComponent();
            // Hooking Closing lets the dialog refuse to close while the worker is still running.
            this.Closing += new CancelEventHandler(DataChangeCategoryDlg_Closing);
            m_list_strCateID = new List<string>();
        }
        // 解構子
        ~DataChangeCategoryDlg()
        {m_list_strCateID = null;}
        
        /// <summary>
        /// Returns the system singleton, or null when there is none; both branches yield the same
        /// value.
        /// </summary>
        public WSSystem GetSystem() {
            if (WSSystem.GetSystem() != null)   return WSSystem.GetSystem();
            return null; 
        } 
        public MLG_WSAUTILITYUI Text { get { return m_Mlg; } }
        /// <summary>
        /// Setting e.Cancel while the worker is busy keeps the window open. Before any run, or once
        /// the worker has finished, closing goes ahead.
        /// </summary>
        private void DataChangeCategoryDlg_Closing(object sender, CancelEventArgs e)
        {
            if (CopyWorker != null)
            {
                if (CopyWorker.IsBusy)
                {
                    e.Cancel = true;
                }
                else 
                { ;}
            }
        }

        /// <summary>
        /// Handshake between worker and UI thread: the worker clears it before handling a card, and
        /// CardCollectionDeleteDelegateMethod sets it after that card is dealt with, so only one
        /// card is in flight at a time. volatile makes the UI thread's write visible to the worker
        /// loop.
        /// </summary>
        private volatile bool m_bContinuMoveCard = true;

        /// <summary>
        /// Created on each start click and null before that; the cancel and closing handlers use
        /// null to tell that no run has begun.
        /// </summary>
        private BackgroundWorker CopyWorker = null;
        private List<WSCard> m_WCselectedCard = null;
        private string m_strDestCategory = "";

        private WCLabelID m_TargetLabelID = WCLabelID.LABEL_ZERO;

        /// <summary>
        /// Category IDs in the same order as the combo box items, so the combo's selected index
        /// also indexes this list.
        /// </summary>
        private List<string> m_list_strCateID = null;
        /// <summary>
        /// Stays -1 until a category is picked; BN_Start_Click does nothing while it is negative.
        /// </summary>
        private int m_iSelectIndex = -1;
        /// <summary>
        /// Picks the target label, fills the category combo box and keeps the list of selected
        /// cards that the worker will move.
        /// </summary>
        public void DataChangeCategoryDlg_Load(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
            {
                Boolean bSameLabelID = true;
                WCLabelID iLabelID = WCLabelID.LABEL_ZERO;

                List<WSCard> SelectCards = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards(false);
                // The first card sets the reference label (unless it is LABEL_ZERO); any later
                // card with another label marks the selection as mixed and stops the scan.
                foreach (WSCard cCard in SelectCards)
                {
                    if (iLabelID == WCLabelID.LABEL_ZERO)
                        iLabelID = cCard.LabelID;
                    else
                    {
                        if (iLabelID != cCard.LabelID)
                        {
                            bSameLabelID = false;
                            break;
                        }
                    }
                }

                // With one shared label, LOCAL cards target GOOGLE and any other label, or an
                // empty selection, targets LOCAL; a mixed selection leaves the target at
                // LABEL_ZERO. Example: three cards all LABEL_LOCAL give LABEL_GOOGLE.
                if (bSameLabelID) 
                {
                    if (iLabelID == WCLabelID.LABEL_LOCAL)  m_TargetLabelID = WCLabelID.LABEL_GOOGLE;
                    else m_TargetLabelID = WCLabelID.LABEL_LOCAL;
                }
                 
                String strLabelName = GetSystem().GetDisplayCard().LabelName(m_TargetLabelID);
                this.Title = Text["PP_MOVETO_CATEGORY"] + " " + strLabelName;

                // The selection is read again and kept here; the worker moves exactly these cards.
                m_WCselectedCard = GetSystem().GetGlobalObj().CardCollection.GetSelectCards(false);

                if (GetSystem().GetCurrProject() != null && GetSystem().GetDB() != null)
                {
                    Guid CurrProjectDBID = GetSystem().GetCurrProject().DBID;
                    List<Category> cCategory = null;
                    GetSystem().GetDB().GetAllCategoryByLabel(CurrProjectDBID, m_TargetLabelID, out cCategory);

                    // 排序順序規則:  1.Unprocess  2.conflict 3.Reference 4.read later 5.normal  6.unfiled
                    ReOrderCategory(ref cCategory);

                    // The unfiled category becomes the preselected item; after ReOrderCategory it
                    // is normally the last one.
                    int iIndex = 0;
                    foreach (Category cate in cCategory)
                    {
                        Combo_Category.Items.Add(cate.CategoryName);
                        if (WCSpecCategory.IsUnFiled(cate.CategoryID))
                            Combo_Category.SelectedIndex = iIndex;
                        m_list_strCateID.Add(cate.CategoryID);
                        iIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Reorders in place. It pulls out the first match of each special category, sorts the rest
        /// by name, puts unprocessed, conflict, reference and read-later at the front and unfiled
        /// at the end. Example: [B, Unfiled, A, Conflict] becomes [Conflict, A, B, Unfiled]. A null
        /// list is left as it is.
        /// </summary>
        private void ReOrderCategory(ref List<Category> vCategory)
        {
            if (vCategory != null)
            {
                Category CateUnProcess = null;
                Category CateUnFiled = null;
                Category CateConflict = null;
                Category CateReference = null;
                Category CateReadLater = null;

                for (int i = 0; i < vCategory.Count; i++)
                {
                    if (vCategory[i].CategoryID == WCSpecCategory.ToSpecString(WCSpecCate.SPCATE_LOCAL_UNCHECK))
                    {
                        CateUnProcess = vCategory[i];
                        vCategory.RemoveAt(i);
                        break;
                    }
                }

                for (int i = 0; i < vCategory.Count; i++)
                {
                    if (vCategory[i].CategoryID == WCSpecCategory.ToSpecString(WCSpecCate.Virtual_Conflicted))
                    {
                        CateConflict = vCategory[i];
                        vCategory.RemoveAt(i);
                        break;
                    }
                }

                for (int i = 0; i < vCategory.Count; i++)
                {
                    if (vCategory[i].CategoryID == WCSpecCategory.ToSpecString(WCSpecCate.Virtual_Reference))
                    {
                        CateReference = vCategory[i];
                        vCategory.RemoveAt(i);
                        break;
                    }
                }

                for (int i = 0; i < vCategory.Count; i++)
                {
                    if (vCategory[i].CategoryID == WCSpecCategory.ToSpecString(WCSpecCate.Virtual_ReadLater))
                    {
                        CateReadLater = vCategory[i];
                        vCategory.RemoveAt(i);
                        break;
                    }
                }

                for (int i = 0; i < vCategory.Count; i++)
                {
                    if (WCSpecCategory.IsUnFiled(vCategory[i].CategoryID))
                    {
                        CateUnFiled = vCategory[i];
                        vCategory.RemoveAt(i);
                        break;
                    }
                }


                // Exchange sort: each time a neighbouring pair is swapped, the scan restarts at
                // index 0, so the loop ends only after a full pass with no swap. Example: C, A, B
                // becomes A, C, B, then A, B, C, and a final clean pass ends it.
                int iSort = 0;
                while (iSort < vCategory.Count - 1)
                {
                    int result = string.Compare(vCategory[iSort].CategoryName, vCategory[iSort + 1].CategoryName);
                    if (result == 1)
                    {
                        Category temp = vCategory[iSort];
                        vCategory[iSort] = vCategory[iSort + 1];
                        vCategory[iSort + 1] = temp;
                        temp = null;
                        iSort = 0;
                    }
                    else
                        iSort++;
                }

                // Inserting at index 0 in reverse order leaves unprocessed, conflict, reference,
                // read-later as the final leading order.
                if (CateReadLater != null)  vCategory.Insert(0, CateReadLater);
                if (CateReference != null)  vCategory.Insert(0, CateReference);
                if (CateConflict != null)   vCategory.Insert(0, CateConflict);
                if (CateUnProcess != null)   vCategory.Insert(0, CateUnProcess);
                if (CateUnFiled != null) vCategory.Add(CateUnFiled);

            }
        }
        
        /// <summary>
        /// Runs only once a category has been chosen; disabling the combo and start button keeps
        /// the destination fixed for the whole run.
        /// </summary>
        private void BN_Start_Click(object sender, RoutedEventArgs e)
        {
            if (GetSystem() != null && m_iSelectIndex >= 0)
            {
                CopyWorker = new BackgroundWorker();
                CopyWorker.WorkerReportsProgress = true;
                CopyWorker.WorkerSupportsCancellation = true;
                CopyWorker.DoWork += CopyWorker_DoWork;
                CopyWorker.ProgressChanged += CopyWorker_ProgressChanged;
                CopyWorker.RunWorkerCompleted += CopyWorker_RunWorkerCompleted;

                CentergroupBox.Visibility = Visibility.Visible;
                // Reset before each run so a previous cancel or error does not carry over into the
                // completion message.
                m_DataChangeStatus = DataChangeStatus.SUCCESS;
                CopyWorker.RunWorkerAsync();

                Combo_Category.IsEnabled = false;
                BN_Start.IsEnabled = false;
            }
        }

        /// <summary>
        /// Before any run, this closes the dialog. During a run, it requests cancellation, which
        /// the worker sees before its next card. After a run has finished, the worker exists but is
        /// idle, so the click only sets the status.
        /// </summary>
        public void BN_Cancel_Click(object sender, RoutedEventArgs e)
        {
            m_DataChangeStatus = DataChangeStatus.CANEL;
            if (CopyWorker != null)
            {
                if (CopyWorker.IsBusy)
                {
                    CopyWorker.CancelAsync();
                }
            }
            else
                Close();
        }

        private void BN_Complete_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Keeps the shown name and the index of the choice; the index also selects the category ID
        /// from m_list_strCateID.
        /// </summary>
        private void Combo_Category_SelectionChanged(object sender, RoutedEventArgs e)
        {
            m_strDestCategory = Combo_Category.SelectedItem.ToString();
            m_iSelectIndex = Combo_Category.SelectedIndex;
        }

        public delegate void CardCollectionDeleteDelegate(WSCard aCard);
        /// <summary>
        /// Runs on the UI thread through Dispatcher.BeginInvoke. The card leaves the collection
        /// only outside search mode, but the flag is set in both cases so the worker can go on.
        /// </summary>
        public void CardCollectionDeleteDelegateMethod(WSCard aCard)
        {
            if (!GetSystem().IsSearchStatus)
                GetSystem().GetGlobalObj().CardCollection.Delete(aCard);
            m_bContinuMoveCard = true;
        }

        //
        //-----------Thread ContentManager Functions -------------begin-------------
        //
        private void CopyWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            String strFileName = "fff";
            string strMessage = "eeeee";

            if (GetSystem().GetDB() != null)
            {
                // Paired with CommitEdit in the completion handler, which runs after success,
                // cancel or error alike.
                GetSystem().GetGlobalObj().CardCollection.CardCollection.BeginEdit();
                // When the flag is still false, i-- undoes the loop's i++, so the worker keeps
                // retrying the same index until the UI thread has handled the previous card.
                for (int i = 0; i < m_WCselectedCard.Count; i++)
                {
                    if (m_bContinuMoveCard)
                    {
                        m_bContinuMoveCard = false;
                        // now we check for cancellation, and bail early if there was one:
                        if (worker.CancellationPending)
                        {
                            // Cancellation is checked once per card; returning leaves the
                            // remaining cards unchanged.
                            e.Cancel = true;
                            return;
                        }

                        BKInfo info = new BKInfo();

                        // The card's existing categories are replaced by the single chosen one;
                        // its ID and name both come from the same combo selection.
                        m_WCselectedCard[i].LabelID = m_TargetLabelID;
                        // 根據遷移的卡片類型來更新 類別
                        m_WCselectedCard[i].Category.RemoveAll();
                        m_WCselectedCard[i].Category.AddCate(m_list_strCateID[m_iSelectIndex], m_strDestCategory);

                        Guid CurrProjDBID = GetSystem().GetCurrProject().DBID;
                        // The card is saved for the current project before its removal from the
                        // collection is queued on the UI thread.
                        GetSystem().GetDB().SetCard(CurrProjDBID, m_WCselectedCard[i], false);

                        object[] paramArray = new Object[1];
                        paramArray[0] = m_WCselectedCard[i];
                        // Request UI-Thread to delete the card from the collection
                        this.Dispatcher.BeginInvoke(new CardCollectionDeleteDelegate(CardCollectionDeleteDelegateMethod), paramArray);

                        info.szMessage = strMessage + "(" + strFileName + ")";
                        // Reports the zero-based card index rather than a percentage; the progress
                        // handler converts it.
                        worker.ReportProgress(i, info);
                    }
                    else { i--; }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. Example: index 1 of 4 cards gives (1+1)*100/4 = 50%. Integer
        /// division truncates, so the first of 3 cards shows 33%. A negative value is treated as an
        /// error and cancels the worker.
        /// </summary>
        private void CopyWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The progress percentage is a property of e 
            if (e.ProgressPercentage >= 0)
            {
                int Step = e.ProgressPercentage + 1;
                Step = Step * 100 / m_WCselectedCard.Count;
                Progress_DataChange.Value = Step;
                TextBlock_MoveDataPercentage.Text = Step.ToString() + "%";
            }
            else
            {
                m_DataChangeStatus = DataChangeStatus.ERROR;
                if (CopyWorker != null)
                {
                    CopyWorker.CancelAsync();
                }
                else
                    Close();
            }
        }

        /// <summary>
        /// Commits the edit begun in the worker. On cancel or error, it shows a message chosen by
        /// m_DataChangeStatus and closes once it is acknowledged. Otherwise it hides start,
        /// disables cancel and re-enables the combo. Category counts are refreshed on both paths.
        /// </summary>
        void CopyWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GetSystem().GetGlobalObj().CardCollection.CardCollection.CommitEdit();
            if (GetSystem().IsSearchStatus)
            {
                // In search mode the cards were not removed from the collection, so the client
                // views are told to refresh instead.
                WSSystem.GetSystem().GetEvent().NotifyClientViewUpdateUI();
            }

            if (e.Cancelled || e.Error != null)
            {
                string strMessage = "";
                if (m_DataChangeStatus == DataChangeStatus.CANEL)
                    strMessage = this.Text["PP_DATAMOVE_CANCEL"];
                else
                    strMessage = this.Text["PP_DATAMOVE_FAIL"];

                MessageBoxResult MsgResult = MessageBox.Show(strMessage, this.Text["IDE_PPCARD"], MessageBoxButton.OK);
                if (MsgResult == MessageBoxResult.OK)
                {
                    WSSystem.GetSystem().GetEvent().NotifyUpdateAllCategoryNumber(this, null);
                    Close();
                    return;
                }
            }

            BN_Cancel.IsEnabled = false;
            Combo_Category.IsEnabled = true;
            BN_Start.Visibility = Visibility.Hidden;
            WSSystem.GetSystem().GetEvent().NotifyUpdateAllCategoryNumber(this, null);
        }
        //
        //-----------Thread ContentManager Functions -------------end-------------
        //

        private MLG_WSAUTILITYUI m_Mlg = new MLG_WSAUTILITYUI();
    }

    /// <summary>
    /// Payload sent with each progress report; the worker fills only szMessage, and the progress
    /// handler reads neither field.
    /// </summary>
    class BKInfo
    {
        public String szFile;
        public String szMessage;
        public BKInfo() { szFile = "";  szMessage = ""; }
    }


    
}
