/*
 * Runs one batch operation on contact cards while a progress window is shown. The operation can be
 * delete, restore, merge, recycle-bin removal, move to a category, paste as copy or cut, or
 * merging checked duplicates, and it runs on a BackgroundWorker. The worker thread writes to the
 * database inside one SQLite begin/commit pair and reports each processed card as a
 * Progress_Status. ProgressChanged runs on the UI thread and applies the matching change to the
 * shared CardCollection under BeginEdit. RunWorkerCompleted then commits those edits, refreshes
 * counts, selection and index, and closes the window. Work starts on the first activation, Cancel
 * only requests a stop, and the window refuses to close while the worker is busy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using WSBSystem;
using MiriVio;
using WCSQLDB;
using WSBScan;
using WSBUtility;
using WSAUtilityUI;

namespace WSAUtilityUI
{
	/// <summary>
	/// Interaction logic for ProgressDialog.xaml
	/// </summary>
	public partial class ProgressDialog : Window
	{
		public delegate void BackgroundDelegate();
		/// <summary>
		/// m_Count is the total shown after the slash in the "( n / total )" status text. m_iSelect
		/// holds the current card index, captured in DoWork before a non-paste operation, so
		/// RunWorkerCompleted can reselect a card at or near that position.
		/// </summary>
		int m_Count = 0, m_iSelect = 0;
		/// <summary>
		/// Card count taken at the start of DoWork. RunWorkerCompleted compares it with the count
		/// after CommitDelete to decide whether the list shrank.
		/// </summary>
		int m_initialCount = 0;
		/// <summary>
		/// Prevents OnActivated from starting the worker again each time the window regains
		/// activation.
		/// </summary>
		bool bActivated = false;
		bool m_bCopy = false;
		/// <summary>
		/// True when the collection count after the work differs from m_initialCount. It moves the
		/// reselection index forward by one when cards were also recorded in the move list.
		/// </summary>
		bool m_bCountChange = false;
		/// <summary>
		/// Set by the delete branch. When true, RunWorkerCompleted stores the current time as the
		/// last recycle bin cleaning.
		/// </summary>
		bool m_bDeleteFromRecycleBin = false;
		/// <summary>
		/// LABEL_ZERO means the operation is not a paste. Any other value sends DoWork into the
		/// paste branch, which stamps this label on every card.
		/// </summary>
		private WCLabelID m_LabelID;
		/// <summary>
		/// Target category. In the non-paste path its ID picks the operation: null deletes, "0"
		/// restores, "1" merges, a recycle-bin ID removes cards from their category, and anything
		/// else moves cards into this category.
		/// </summary>
		private CateItem m_Category;
		/// <summary>
		/// Cards handed in by the caller. Every branch of DoWork iterates this list, and the move
		/// and paste branches edit these card objects in place.
		/// </summary>
		private List<WSCard> m_vCard;
        /// <summary>
        /// Filled by the paste branch with the cards actually written (the clones when copying), so
        /// RunWorkerCompleted can select them afterward.
        /// </summary>
        private List<WSCard> m_vPasteCard;
		private string strDeleteCard;
		private string strMoveToCategory;
		private string strCopyToCategory;
		private string strRestoreContact;

		BackgroundWorker backgroundWorker;

		/// <summary>
		/// Sets up a card operation. The progress bar runs 0–100 because DoWork reports
		/// percentages, and the action text mirrors the branch DoWork will take from aLabelID and
		/// the target category ID.
		/// </summary>
		public ProgressDialog(List<WSCard> vCard, CateItem TargetCategory, WCLabelID aLabelID = WCLabelID.LABEL_ZERO, bool bCopy = false)
		{
			InitializeComponent();
            m_Category = TargetCategory;
            m_vCard = vCard;
			m_LabelID = aLabelID;
            m_bCopy = bCopy;
            // UI strings come from the .mlg string table by numeric index. The move and copy
            // captions get the target category name appended after a space.
            String Cancel = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 35);
			CancelBtn.Content = Cancel;
			strMoveToCategory = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 113);
			strMoveToCategory += " ";
			strMoveToCategory += TargetCategory.Name;
			strCopyToCategory = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 116);
			strCopyToCategory += " ";
			strCopyToCategory += TargetCategory.Name;
			strDeleteCard = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 117);
			strRestoreContact = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 120);


			// Starts as the number of cards passed in. The merge branch of DoWork later replaces
			// it with the number of checked cards.
			m_Count = vCard.Count;
			theProgressControl.theProgress.Maximum = 100;
			theProgressControl.theProgress.Minimum = 0;

			// Prevents the user from closing the window while the worker still runs (see
			// ProgressDialog_Closing).
			this.Closing += new CancelEventHandler(ProgressDialog_Closing);

			// Progress and cancellation are enabled because each DoWork branch calls
			// ReportProgress per card and polls CancellationPending before each card.
			backgroundWorker = new BackgroundWorker();
			backgroundWorker.WorkerReportsProgress = true;
			backgroundWorker.WorkerSupportsCancellation = true;

			backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
			backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
			backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);

			// A recycle-bin target is not told apart here, so it falls into the last else and
			// shows the move caption.
			if (m_LabelID != WCLabelID.LABEL_ZERO)
			{
				if (m_bCopy)
					theProgressControl.theAction.Text = strCopyToCategory;
				else
					theProgressControl.theAction.Text = strMoveToCategory;
			}
			else
			{
				if (m_Category.ID == null)
					theProgressControl.theAction.Text = strDeleteCard;
				else if (m_Category.ID == "0")
					theProgressControl.theAction.Text = strRestoreContact;
                else if (m_Category.ID == "1")
                    theProgressControl.theAction.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 212);
                else
                    theProgressControl.theAction.Text = strMoveToCategory;
			}
		}

        /// <summary>
        /// Sets up the "merge checked duplicates" mode, which runs
        /// backgroundWorker_DoWorkMergeDuplicate instead of DoWork and needs no card list or target
        /// category.
        /// </summary>
        public ProgressDialog()
        {
            InitializeComponent();

            this.Closing += new CancelEventHandler(ProgressDialog_Closing);

            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;

            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWorkMergeDuplicate);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);

            // The maximum is the checked-card count, not 100, because DoWorkMergeDuplicate passes
            // its running index to ReportProgress rather than a percentage.
            theProgressControl.theProgress.Maximum = WSSystem.GetSystem().GetGlobalObj().CardCollection.CheckedCards.Count;
            theProgressControl.theProgress.Minimum = 0;

            theProgressControl.theAction.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 20);
            CancelBtn.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 35);
            m_Count = WSSystem.GetSystem().GetGlobalObj().CardCollection.CheckedCards.Count;
        }
        
        private void MainWnd_Loaded(object sender, RoutedEventArgs e)
        {

        }
		/// <summary>
		/// Cancels any close request while the worker is busy. BackgroundWorker clears IsBusy
		/// before raising RunWorkerCompleted, so the Close call at the end of that handler goes
		/// through.
		/// </summary>
		private void ProgressDialog_Closing(object sender, CancelEventArgs e)
		{
            if (backgroundWorker != null)
            {
                if (backgroundWorker.IsBusy)
                {
                    e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Runs on the UI thread after the worker finishes, including after cancellation or an
		/// early break. It finalizes the collection edits made in ProgressChanged, refreshes tree
		/// counts, restores a selection, and closes the window.
		/// </summary>
		void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
			// CommitDelete must run before the count comparison, so the count reflects the cards
			// removed with Delete_directly during progress.
			WSSystem.GetSystem().GetGlobalObj().CardCollection.CommitDelete();
			if (m_initialCount != WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCount())
				m_bCountChange = true;

            // Ends the edit session opened by the BeginEdit calls in ProgressChanged.
            WSSystem.GetSystem().GetGlobalObj().CardCollection.CardCollection.CommitEdit();

            // Which count refresh to raise depends on the project's tree mode: all category
            // numbers for UTM_SLayerMCate, the tree count otherwise.
            if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
            {
                WSSystem.GetSystem().GetEvent().NotifyUpdateAllCategoryNumber(sender, e);
            }
            else
            {
                WSSystem.GetSystem().GetEvent().NotifyUpdateTreeCount(sender);
            }

			if (m_bDeleteFromRecycleBin)
			{
				WSSystem.GetSystem().SetLastCleanRecycleBinTime(DateTime.Now);
			}

            // Initialize progress control
            theProgressControl.theProgress.Value = 0;

			IndexInfo indexInfo;
            // After a paste, the pasted cards become the selection. A clipboard entry in CUT
            // status is then cleared, so the same cut cannot be pasted again, while a copied entry
            // stays on the clipboard.
            if (m_LabelID != WCLabelID.LABEL_ZERO)
            {
				WSSystem.GetSystem().GetEvent().NotifySelectCards(m_vPasteCard);

				object clipData = Clipboard.GetData(WSClipboardData.ToDataString());
				if (clipData != null)
				{
					if (clipData is WSClipboardData)
					{
						WSClipboardData aClipData = clipData as WSClipboardData;
						if (aClipData.status == WSCLIPDATA_STATUS.CUT)
							Clipboard.Clear();
					}
				}
			}
			else
			{
				//16205 you may add two contacts in one group,then you may merge/remove the two contact,and they will be removed simultaneously

				if(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCount() > 0 && m_iSelect >= 0)
				{
					// For non-paste operations, one card near the previously selected position is
					// reselected, but only when the list is not empty and a selection index was
					// captured.
					List<WSCard> vCards = new List<WSCard>();

					if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetMoveCard().Count != 0)
					{
						// there are some cards removed from current list,so that the index should increase one
						if(m_bCountChange)
							m_iSelect++;
					}
					// If the saved index is still inside the shrunken list, that position is used;
					// otherwise the last card is. For example, with 4 cards left and m_iSelect =
					// 6, the card at index 3 is selected.
					if (m_iSelect < WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCount())
					{
						WSCard aCard = (WSCard)WSSystem.GetSystem().GetGlobalObj().CardCollection.SortedCardCollection.GetItemAt(m_iSelect);
						if (aCard != null)
							vCards.Add(aCard);
					}
					else
					{
						WSCard aCard = (WSCard)WSSystem.GetSystem().GetGlobalObj().CardCollection.SortedCardCollection.GetItemAt(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCount() - 1);
						if (aCard != null)
							vCards.Add(aCard);
					}
					WSSystem.GetSystem().GetEvent().NotifySelectCards(vCards);
				}
			}
			// Refresh
			WSSystem.GetSystem().GetEvent().NotifyClientViewUpdateUI();
			// The alphabetical index bar is refreshed from the collection's current index settings
			// after the view update.
			indexInfo = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetIndexInfo();
			WSSystem.GetSystem().GetEvent().NotifyIndexChange(this, indexInfo.SettingType, indexInfo.MarkSign, indexInfo.szIndexKey);

            // Close
			this.Close();
		}

        /// <summary>
        /// Merges checked cards within each duplicate group. The first checked card of a group
        /// survives and absorbs every later one, and each merged result is saved with SetCard. If
        /// WSSystem is not available, it returns at once and the completion handler still runs.
        /// </summary>
        void backgroundWorker_DoWorkMergeDuplicate(object sender, DoWorkEventArgs e)
        {
            if (WSSystem.GetSystem() == null)
            {
                return;
            }

            BackgroundWorker worker = sender as BackgroundWorker;
            Guid DB = WSSystem.GetSystem().GetCurrProject().DBID;
			int index = 0;
			// The running index grows by one per merge plus one per group. For two groups with 3
			// and 2 checked cards, the reports are 0, 1, then 3, and the final value is 5.
			for (int i = 0; i < WSSystem.GetSystem().GetGlobalObj().CardCollection.GroupedCards.Count; i++)
			{
				// Intersect keeps only the group's cards that are also checked, in group order.
				// Groups with fewer than two checked cards skip the inner loop.
				List<WSCard> dupCards = WSSystem.GetSystem().GetGlobalObj().CardCollection.GroupedCards[i].vCard.Intersect(WSSystem.GetSystem().GetGlobalObj().CardCollection.CheckedCards).ToList();
				for (int j = 1; j < dupCards.Count; ++j)
				{
					if (worker.CancellationPending == true)
					{
						e.Cancel = true;
						return;
					}
					else
					{
						// MergeTwoCards changes dupCards[0] in place and removes the other card
						// from its category in the database, so the same front card keeps
						// absorbing each later duplicate.
						WSCard wcards = MergeTwoCards(dupCards[0], dupCards[j]);
                        wcards.UserFor = CARD_USE_FOR.CUF_MODIFY_ALL_TO_DB;
                        WSResult result = WSSystem.GetSystem().GetDB().SetCard(DB, wcards, false);
                        if (!result.Success)
                            WSSystem.GetSystem().WriteLog("ProgressDialog", LOG_LEVEL.INFO, "DoWorkMergeDuplicate fail: " + result.RetCode.ToString());

                        // No card is attached and Merge_Action matches no branch in
                        // ProgressChanged, so only the bar and the status counter change.
                        Progress_Status Item = new Progress_Status();
						Item.action = PROGRESS_ACTION.Merge_Action;
						Item.index = index;
						worker.ReportProgress(index, Item);
																
						index++;
					}
				}
				index++;
			}
        }

		/// <summary>
		/// Runs on the UI thread for each ReportProgress call. It moves the bar and, when a
		/// Progress_Status arrives, applies the matching change to the displayed CardCollection.
		/// Each branch opens an edit with BeginEdit, and RunWorkerCompleted commits it.
		/// </summary>
		void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
            // Set progress value
			theProgressControl.theProgress.Value = e.ProgressPercentage;
		
			if (e.UserState != null)
			{
				if (e.UserState is Progress_Status)
				{
					// Update displayed text
					Progress_Status pItem = e.UserState as Progress_Status;
					// A deleted card, or one removed from a recycle-bin category, is dropped from
					// the displayed list at once.
					if (pItem.action == PROGRESS_ACTION.Delete_Action)
					{
						CateItem aCateItem = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
						WSSystem.GetSystem().GetGlobalObj().CardCollection.CardCollection.BeginEdit();
						WSSystem.GetSystem().GetGlobalObj().CardCollection.Delete_directly(pItem.aCard);

                        // When merging contacts in a group with the Compare filter and no contacts, "Compare Only" view shows unmerged contacts
						if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetDuplicatedCompare() == true)
						{
							
						}
					}
					else if (pItem.action == PROGRESS_ACTION.Move_Action)
					{
                        // A moved card leaves the view only when the view shows a real category
                        // (not the root or the unchecked one) and the card's new category list no
                        // longer contains it.
                        WSSystem.GetSystem().GetGlobalObj().CardCollection.CardCollection.BeginEdit();
						CateItem aCateItem = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
						// if show the contact in its categories
						if (WCSpecCategory.IsRoot(aCateItem.ID) == false && WCSpecCategory.IsUnCheck(aCateItem.ID) == false)
						{
							List<string> vCheckedCategoryIDs = new List<string>();
							for (int i = 0; i < pItem.aCard.Category.Count; i++)
							{
								vCheckedCategoryIDs.Add(pItem.aCard.Category[i].ID);
							}

							// if this card no longer belongs to this category
							if (vCheckedCategoryIDs.Contains(aCateItem.ID) == false)
								WSSystem.GetSystem().GetGlobalObj().CardCollection.Delete_directly(pItem.aCard);
						}
					}
					else if (pItem.action == PROGRESS_ACTION.Restore_Action)
					{
						// Restore_Action is also sent by the merge branch with the merged-away
						// duplicate, so that card is removed from the view the same way a restored
						// card is.
						WSSystem.GetSystem().GetGlobalObj().CardCollection.CardCollection.BeginEdit();
						WSSystem.GetSystem().GetGlobalObj().CardCollection.Delete_directly(pItem.aCard);
					}
					else if (pItem.action == PROGRESS_ACTION.Copy_Action)
					{
						// Copy_Action is sent for both copy and cut pastes, and the written card
						// (the clone when copying) is added to the displayed collection.
						WSSystem.GetSystem().GetGlobalObj().CardCollection.CardCollection.BeginEdit();
						WSSystem.GetSystem().GetGlobalObj().CardCollection.Add(pItem.aCard);
					}

					// The index is 1-based in DoWork, so the last card shows as "( 5 / 5 )" for
					// five cards.
					theProgressControl.theStatus.Content = "( " + pItem.index.ToString() + " / " + m_Count.ToString() + " )";
				}
			}
		}

        /// <summary>
        /// Merges a clone of aBCard into aFCard in place and returns the same aFCard instance. The
        /// caller saves it and deletes aBCard separately.
        /// </summary>
        private WSCard MergeCard(WSCard aFCard, WSCard aBCard)
        {
            Guid aDBID = WSSystem.GetSystem().GetCurrProject().DBID;
            aFCard.MergeCard(aBCard.Clone(true), true);

            return aFCard;
        }

        /// <summary>
        /// Merges aBackCard into aFrontCard for duplicate handling and then fixes categories. A
        /// front card in the unfiled category gives that up for the back card's non-default
        /// categories. A filed front card gains any of the back card's non-default categories it
        /// lacks. An unfiled back card adds no categories.
        /// </summary>
        private WSCard MergeTwoCards(WSCard aFrontCard, WSCard aBackCard)
        {
            Guid aDBID = WSSystem.GetSystem().GetCurrProject().DBID;
            aFrontCard.MergeCardForDuplicate(aBackCard.Clone(true));            

            // In this case the back card's categories are added without a Contains check, because
            // the front card only held the unfiled category, which has just been removed.
            if (IsOtherCategory(aFrontCard) == true)
            {
                if (IsOtherCategory(aBackCard) == false)
                {
                    // remove other, add classified category from removed card
                    aFrontCard.Category.RemoveUnfiledCate();

                    for (int i = 0; i < aBackCard.Category.Count; ++i)
                    {
                        if (WCSpecCategory.IsDefaultCategory(aBackCard.Category[i].ID, "") == false)
                        {
                            aFrontCard.Category.AddCate(aBackCard.Category[i].ID, aBackCard.Category[i].Name);
                        }
                    }
                }
            }
            else
            {
                if (IsOtherCategory(aBackCard) == false)
                {
                    // add classified category from removed card
                    for (int i = 0; i < aBackCard.Category.Count; ++i)
                    {
                        if (WCSpecCategory.IsDefaultCategory(aBackCard.Category[i].ID, "") == false
                            && aFrontCard.Category.Contains(aBackCard.Category[i].ID) == false)
                        {
                            aFrontCard.Category.AddCate(aBackCard.Category[i].ID, aBackCard.Category[i].Name);
                        }
                    }
                }
            }

            // The back card is removed from its categories through GetDBWithoutLock. A failure is
            // only logged, and the merged front card is still returned for saving.
            WSResult result = WSSystem.GetSystem().GetDBWithoutLock().DeleteCardFromCategory(aDBID, aBackCard);
            if (!result.Success)
                WSSystem.GetSystem().WriteLog("ProgressDialog", LOG_LEVEL.INFO, "MergeTwoCards() DeleteCard fail:" + result.RetCode.ToString());

            return aFrontCard;
        }

        /// <summary>
        /// True when any of the card's categories is the unfiled one. A card with no categories
        /// returns false.
        /// </summary>
        private bool IsOtherCategory(WSCard aCard)
        {
            for (int j = 0; j < aCard.Category.Count; ++j)
            {
                if (WCSpecCategory.IsUnFiled(aCard.Category[j].ID))
                    return true;
            }

            return false;
        }

		/// <summary>
		/// Worker-thread body for the first constructor. All database writes go between SQLiteBegin
		/// and SQLiteCommit, and every cancellation return also commits, so cards handled before
		/// the cancel stay written. A failed write breaks out of the loop and reaches the final
		/// commit. Nothing runs when there is no current project.
		/// </summary>
		void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
            BackgroundWorker worker = sender as BackgroundWorker;
			if (WSSystem.GetSystem().GetCurrProject() != null) 
			{
				Guid DB = WSSystem.GetSystem().GetCurrProject().DBID;
                WSSystem.GetSystem().GetDB().SQLiteBegin(DB);
                WCLabelID aCurrentLabel = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();
				// m_initialCount is read here on the worker thread and read again by
				// RunWorkerCompleted after the work.
				m_initialCount = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCount();
				WSResult result;
					int index = 0;
					// The shared move-card list is cleared first. Restore and move add to it, and
					// RunWorkerCompleted checks it when adjusting the reselection index.
					WSSystem.GetSystem().GetGlobalObj().CardCollection.GetMoveCard().Clear();
					if (m_LabelID == WCLabelID.LABEL_ZERO)
					{
						// get the index of selected card
						m_iSelect = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCardIndex();

						if (m_Category.ID == null)		// Delete contact
						{
							foreach (WSCard aCard in m_vCard)
							{
								index++;
								if (worker.CancellationPending == true)
								{
									e.Cancel = true;
                                    // The commit comes before return because the final
                                    // SQLiteCommit at the end of the method is skipped on this
                                    // path.
                                    WSSystem.GetSystem().GetDB().SQLiteCommit(DB);
                                    return;
								}
                                else
                                {
                                    if (WSSystem.GetSystem().GetDB() != null)
                                    {
                                        // Set before the delete call, so any attempted deletion
                                        // marks the recycle bin as cleaned at completion.
                                        m_bDeleteFromRecycleBin = true;
                                        result = WSSystem.GetSystem().GetDB().DeleteCard(DB, aCard, false);
                                        if (result.Success == false)
                                        {
                                            WSSystem.GetSystem().WriteLog("ProgressDialog", LOG_LEVEL.INFO, result.RetMsg);
                                            break;
                                        }                                    
										// Integer division happens before the conversion to
										// double. For 3 cards the reports are 33, 66 and 100. An
										// empty list never enters the loop, so the division by
										// zero never happens.
										double progress = (index * 100) / m_vCard.Count;
                                        Progress_Status Item = new Progress_Status();
										Item.aCard = aCard;
                                        Item.action = PROGRESS_ACTION.Delete_Action;
                                        Item.index = index;
                                        worker.ReportProgress((int)progress, Item);
                                    }
                                    else
                                    {
                                        WSSystem.GetSystem().WriteLog("ProgressDialog", LOG_LEVEL.ERROR, "GetDB() null");
                                    }
                                }
							}
						}
						else if (m_Category.ID == "0")	// Restore
						{
                            // Sync work is stopped (GSW_STOP) for the whole restore and restarted
                            // (GSW_START) on both the cancel path and normal exit.
                            WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_STOP);

							foreach (WSCard aCard in m_vCard)
							{
								index++;
								if (worker.CancellationPending == true)
								{
									e.Cancel = true;
                                    WSSystem.GetSystem().GetDB().SQLiteCommit(DB);
                                    WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
                                    return;
                                }
                                else
                                {
                                    if (WSSystem.GetSystem().GetDB() != null)
                                    {
                                        result = WSSystem.GetSystem().GetDB().RestoreCard(DB, aCard);
                                        if (result.Success == false)
                                        {
                                            WSSystem.GetSystem().WriteLog("ProgressDialog", LOG_LEVEL.INFO, result.RetMsg);
                                            break;
                                        }
										// Restored cards are recorded in the move list, which
										// RunWorkerCompleted uses with m_bCountChange to shift the
										// reselection index.
										WSSystem.GetSystem().GetGlobalObj().CardCollection.GetMoveCard().Add(aCard);
										double progress = (index * 100) / m_vCard.Count;
                                        Progress_Status Item = new Progress_Status();
										Item.aCard = aCard;
                                        Item.action = PROGRESS_ACTION.Restore_Action;
                                        Item.index = index;
                                        worker.ReportProgress((int)progress, Item);
                                    }
                                    else
                                    {
                                        WSSystem.GetSystem().WriteLog("ProgressDialog", LOG_LEVEL.ERROR, "GetDB() null");
                                    }
                                }
							}

							WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
						}
						else if(m_Category.ID == "1")	// Merge
						{
							// Each card in m_vCard is compared with every checked card. Progress
							// and the status total are measured against the checked count, and
							// index rises only for matched duplicates.
							List<WSCard> DuplicateCards = new List<WSCard>();
							DuplicateCards = WSSystem.GetSystem().GetGlobalObj().CardCollection.CheckedCards;
							m_Count = DuplicateCards.Count;
							WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_STOP);
							foreach (WSCard item in m_vCard)
							{
								if (WSSystem.GetSystem().GetDB() != null)
								{
									foreach (WSCard dupItem in DuplicateCards)
									{
										if (dupItem.CardID == item.CardID)	// pass if the card in front 
											continue;
										else
										{
                                            bool bOnlyNameSimilar = false;
                                            // The name-order setting decides bOnlyNameSimilar:
                                            // NA_LF gives false, NA_FL gives true, and any other
                                            // value leaves it false.
                                            switch (WSSystem.GetSystem().GetCurrProject().GetProjectSetting().AsiaFullNameArray)
                                            {
                                                case XGlobalStorage.NAME_ARRAY.NA_LF:     // asia list
                                                    {
                                                        bOnlyNameSimilar = false;
                                                        break;
                                                    }
                                                case XGlobalStorage.NAME_ARRAY.NA_FL:     // other list
                                                    {
                                                        bOnlyNameSimilar = true;
                                                        break;
                                                    }
                                            }
											if (TheSameCompare.isDuplicated(item, dupItem, DuplicateResultBar.isCompareNameOnly, bOnlyNameSimilar))
											{
												index++;
												if (worker.CancellationPending == true)
												{
													e.Cancel = true;
													WSSystem.GetSystem().GetDB().SQLiteCommit(DB);
													WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
													return;
												}
												else
												{
													// On a match, the duplicate's data is merged into
													// item, item is saved, and only then is the
													// duplicate deleted. If saving fails, the duplicate
													// is left in place and the loop moves to the next
													// one.
													WSCard wcards = MergeCard(item, dupItem);
													wcards.UserFor = CARD_USE_FOR.CUF_MODIFY_ALL_TO_DB;
													result = WSSystem.GetSystem().GetDB().SetCard(DB, wcards, false);
													if (result.Success == false)
													{
														WSSystem.GetSystem().WriteLog("ProgressDialog", LOG_LEVEL.INFO, result.RetMsg);
														continue;
													}
													// The result of this DeleteCard call is not checked,
													// so progress is reported even if the delete did not
													// succeed.
													WSSystem.GetSystem().GetDB().DeleteCard(DB, dupItem, false);

													double progress = (index * 100) / DuplicateCards.Count;
													Progress_Status Item = new Progress_Status();
													Item.aCard = dupItem;
													// Reported as Restore_Action so ProgressChanged
													// drops the merged-away duplicate from the displayed
													// list.
													Item.action = PROGRESS_ACTION.Restore_Action;
													Item.index = index;
													worker.ReportProgress((int)progress, Item);
												}
											}
										}
									}
								}
								else
								{
									WSSystem.GetSystem().WriteLog("ProgressDialog", LOG_LEVEL.ERROR, "GetDB() null");
								}
							}
							WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
						}
						else if (WCSpecCategory.IsRecycle(m_Category.ID))	// Recycle bin
						{
							WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_STOP);

							foreach (WSCard aCard in m_vCard)
							{
								index++;
								if (worker.CancellationPending == true)
								{
									e.Cancel = true;
                                    WSSystem.GetSystem().GetDB().SQLiteCommit(DB);
                                    WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
                                    return;
                                }
                                else
                                {
                                    if (WSSystem.GetSystem().GetDB() != null)
                                    {
                                        // For a recycle-bin target, each card is removed from its
                                        // category, and progress reports Delete_Action so the card
                                        // leaves the view.
                                        result = WSSystem.GetSystem().GetDB().DeleteCardFromCategory(DB, aCard);
                                        if (result.Success == false)
                                        {
                                            WSSystem.GetSystem().WriteLog("ProgressDialog", LOG_LEVEL.INFO, result.RetMsg);
                                            break;
                                        }
                                        double progress = (index * 100) / m_vCard.Count;
                                        Progress_Status Item = new Progress_Status();
                                        Item.aCard = aCard;
                                        Item.action = PROGRESS_ACTION.Delete_Action;
                                        Item.index = index;
                                        worker.ReportProgress((int)progress, Item);
                                    }
                                    else
                                    {
                                        WSSystem.GetSystem().WriteLog("ProgressDialog", LOG_LEVEL.ERROR, "GetDB() null");
                                    }
                                }
                            }
                            WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
                        }
                        else	// Move
                        {
                            WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_STOP);

                            foreach (WSCard aCard in m_vCard)
                            {
                                index++;
                                if (worker.CancellationPending == true)
                                {
                                    e.Cancel = true;
                                    WSSystem.GetSystem().GetDB().SQLiteCommit(DB);
                                    WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
                                    return;
                                }

								// Moving to the root category gives the card only the unfiled
								// category of the current label, named after the target. Any other
								// target replaces all of the card's categories with that one.
								if (WCSpecCategory.IsRoot(m_Category.ID))	// Move contact from "All" to "Other": only keep "Other"
								{
									aCard.Category.RemoveAll();
									aCard.Category.AddCate(WCSpecCategory.ConvertID2String(WCSpecCategory.GetUnFiled(aCurrentLabel)), m_Category.Name);
								}
								else						// Replace contact's categories with the category which is moved to
								{
									aCard.Category.RemoveAll();
									aCard.Category.AddCate(m_Category.ID, m_Category.Name);
								}

                                if (WSSystem.GetSystem().GetDB() != null)
                                {
                                    // Only the category assignment is written. A failure stops the
                                    // remaining cards but still commits what was done.
                                    result = WSSystem.GetSystem().GetDB().ModifyCardCategory(DB, aCard);
                                    if (result.Success == false)
                                    {
                                        WSSystem.GetSystem().WriteLog("ProgressDialog", LOG_LEVEL.INFO, result.RetMsg);
                                        break;
                                    }
                                    // The card goes into the move list only when the view shows a
                                    // real category, matching the case where ProgressChanged may
                                    // drop it from the view.
                                    double progress = (index * 100) / m_vCard.Count;
									Progress_Status Item = new Progress_Status();
									// if not all or unfiled group
									CateItem aCateItem = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
									// if show the contact in its categories
									if (WCSpecCategory.IsRoot(aCateItem.ID) == false && WCSpecCategory.IsUnCheck(aCateItem.ID) == false)
										WSSystem.GetSystem().GetGlobalObj().CardCollection.GetMoveCard().Add(aCard);

                                    Item.aCard = aCard;
                                    Item.action = PROGRESS_ACTION.Move_Action;
                                    Item.index = index;
                                    worker.ReportProgress((int)progress, Item);
                                }
                                else
                                {
                                    WSSystem.GetSystem().WriteLog("ProgressDialog", LOG_LEVEL.ERROR, "GetDB() null");
                                }
                            }
							WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
						}
					}
					else if (m_LabelID != WCLabelID.LABEL_ZERO)
					{
						// Paste
                        WSCard aCard = null;
                        // The paste branch relabels each card, assigns it the target category as
                        // in a move, and either inserts a clone (copy) or rewrites the original
                        // (cut).
                        m_vPasteCard = new List<WSCard>();
						foreach (WSCard itor in m_vCard)
						{
                            index++;
							if (worker.CancellationPending == true)
							{
								e.Cancel = true;
                                WSSystem.GetSystem().GetDB().SQLiteCommit(DB);
                                return;
                            }
							// The label and category are set on the source card itself before any
							// clone is made, so in copy mode the original object is also changed
							// in memory.
							itor.LabelID = m_LabelID;

							if (WCSpecCategory.IsRoot(m_Category.ID))	// Move contact from "All" to "Other": only keep "Other"
							{
								itor.Category.RemoveAll();
								itor.Category.AddCate(WCSpecCategory.ConvertID2String(WCSpecCategory.GetUnFiled(aCurrentLabel)), m_Category.Name);
							}
							else						// Replace contact's categories with the category which is moved to
							{
								itor.Category.RemoveAll();
								itor.Category.AddCate(m_Category.ID, m_Category.Name);
							}
                            if (WSSystem.GetSystem().GetDB() != null)
                            {
                                // The copy gets CUF_INSTER_TO_DB and AddCard, while a cut reuses
                                // the card with CUF_MODIFY_ALL_TO_DB and SetCard.
                                if (m_bCopy == true)
                                {
                                     aCard = itor.Clone(true);
                                     aCard.UserFor = CARD_USE_FOR.CUF_INSTER_TO_DB;
                                     result = WSSystem.GetSystem().GetDB().AddCard(DB, aCard, false);
                                }
                                else
                                {
                                     aCard = itor;
                                     aCard.UserFor = CARD_USE_FOR.CUF_MODIFY_ALL_TO_DB;
                                     result = WSSystem.GetSystem().GetDB().SetCard(DB, aCard, false);
                                }
                                if (result.Success == false)
                                {
                                    WSSystem.GetSystem().WriteLog("ProgressDialog", LOG_LEVEL.INFO, result.RetMsg);
                                    break;
                                }
                                double progress = (index * 100) / m_vCard.Count;
                                Progress_Status Item = new Progress_Status();
                                Item.aCard = aCard;
                                Item.action = PROGRESS_ACTION.Copy_Action;
                                Item.index = index;
                                worker.ReportProgress((int)progress, Item);

                                m_vPasteCard.Add(aCard);

                            }
                            else
                            {
                                WSSystem.GetSystem().WriteLog("ProgressDialog", LOG_LEVEL.ERROR, "GetDB() null");
                            }
                        }
                    }
                // Single commit for the normal path and for paths left by break. It closes the
                // transaction opened by SQLiteBegin above.
                WSSystem.GetSystem().GetDB().SQLiteCommit(DB);
            }
        }


        /// <summary>
        /// Starts the worker on the first activation only, so the window is on screen before
        /// progress reports arrive. The flag stops later activations from calling RunWorkerAsync
        /// again while the worker is busy.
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
		/// CancelAsync only sets CancellationPending. The loops notice it before the next card,
		/// commit, and return, and RunWorkerCompleted then closes the window.
		/// </summary>
		private void CancelBtn_Click(object sender, RoutedEventArgs e)
		{
            // Stop work in background worker
			backgroundWorker.CancelAsync();
				
		}
	}

		/// <summary>
		/// Carries one step's result from the worker thread to ProgressChanged through
		/// ReportProgress's user state: which action ran, on which card, and the index shown in the
		/// status text.
		/// </summary>
		class Progress_Status
		{
			public PROGRESS_ACTION action;
			public WSCard aCard;
			public int index;
		}
}
