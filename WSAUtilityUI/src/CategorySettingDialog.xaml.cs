/*
 * Lets the user assign categories to the currently selected cards, in one of two layouts chosen by
 * the project's tree mode. In the single-layer mode, the Loaded handler builds three-state list
 * items from the label's category tree, checked by how many selected cards carry each, and the
 * add, rename, delete, primary and click handlers change only that list, not the database. OK
 * passes a snapshot to a BackgroundWorker that diffs it against m_vCategory and writes category
 * and card changes to the database; the completion handler then broadcasts reloads and closes. In
 * the multi-layer mode, an MSetCategoryGrid node is applied through a ProgressDialog or, for
 * search, returned via SelectCategoryCallBack.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WCSQLDB;
using MiriVio;
using WSBScan;
using WSBSystem;
using WSBUtility;

namespace WSAUtilityUI
{
    /// <summary>
    /// CategorySettingDialog.xaml 的互動邏輯
    /// </summary>
    public partial class CategorySettingDialog : Window
    {
        /// <summary>
        /// Category tree for m_LabelID, fetched from the database in CategorySettingDialog_Loaded;
        /// the worker adds and renames categories through it and resolves IDs to display names with
        /// it, and does nothing at all when it is null.
        /// </summary>
        WCSQLDB.WCTreeView m_ContactTree;
        /// <summary>
        /// Label the dialog works on: in search status the first selected card's label, otherwise
        /// the card collection's current label. It decides which tree is loaded, the parent of new
        /// categories, the Calendar ordering in SortCategory and the fallback category for cards
        /// left with none.
        /// </summary>
        WCLabelID m_LabelID;
        /// <summary>
        /// Created only in the single-layer mode and null otherwise; CancelBtn_Click, shared by
        /// both modes, touches it only while m_bSync is true, and only OKBtn_Click sets that flag.
        /// </summary>
        System.ComponentModel.BackgroundWorker m_backgroundWorker;
        /// <summary>
        /// Maps a category ID to the number of selected cards that carry it, filled once in
        /// CategorySettingDialog_Loaded. Example: three cards of which two list "A" give A → 2,
        /// which later shows "A" as indeterminate.
        /// </summary>
        Dictionary <string, int> m_DTCategory = new Dictionary<string, int>();

        /// <summary>
        /// Localized captions loaded in CategorySettingDialog_Loaded and passed as the UserState of
        /// each ReportProgress call, which the progress handler shows as status text.
        /// </summary>
        string m_szCheckCategory, m_szAddCategory, m_szModifyCategory, m_szCheckDelete, m_szDeleteCategory, m_szSetContactData, m_szCompelete;
        /// <summary>
        /// Non-null only in the multi-layer mode; SetDefaultCategory and the M_ OK handler test it
        /// to tell the two modes apart.
        /// </summary>
        private MSetCategoryGrid m_multiLayerGrid = null;
        /// <summary>
        /// Regular categories present when the dialog loaded, as name and ID, excluding default,
        /// unfiled and recycle entries. The worker diffs the edited list against it: an ID gone
        /// from the list means delete, a changed name means rename, and a renamed entry takes the
        /// new name here in place.
        /// </summary>
        private List<WSCategory> m_vCategory = new List<WSCategory>();
        /// <summary>
        /// True from OKBtn_Click until the worker completes; CancelBtn_Click reads it to decide
        /// whether the worker must be cancelled before closing.
        /// </summary>
        private bool m_bSync = false;
        /// <summary>
        /// In the multi-layer mode, switches OK from applying the category to the selected cards to
        /// handing it back through SelectCategoryCallBack.
        /// </summary>
        private bool m_bSearch = false;
        public delegate void SelectCategoryCallBackDelegate(Category aCategory);
        /// <summary>
        /// Receives the category picked in multi-layer search mode; it is called only when set,
        /// while the dialog is hidden and just before it closes.
        /// </summary>
        public SelectCategoryCallBackDelegate SelectCategoryCallBack = null;
        /// <summary>
        /// Wires one of two layouts chosen by the project's UITreeMode. For UTM_SLayerMCate the tab
        /// control's buttons and list are hooked and a worker with progress and cancellation
        /// support is built; any other mode resizes the window to 320 by 360 and puts an
        /// MSetCategoryGrid in the content area. Closing is hooked in both modes.
        /// </summary>
        public CategorySettingDialog(bool bSearch= false)
        {
            InitializeComponent();
            m_bSearch = bSearch;
            if ( WSSystem.GetSystem().GetCurrProject().UITreeMode == MiriVio.UI_TREEMODE.UTM_SLayerMCate )
            {
                this.Loaded += CategorySettingDialog_Loaded;

                CategoryTabControl.CancelBtn.Click += CancelBtn_Click;
                CategoryTabControl.OKBtn.Click += OKBtn_Click;
                CategoryTabControl.AddCategoryBtn.Click += AddCategoryBtn_Click;
                CategoryTabControl.SetPrimaryBtn.Click += SetPrimaryBtn_Click;
                CategoryTabControl.RenameBtn.Click += RenameBtn_Click;
                CategoryTabControl.DeleteBtn.Click += DeleteBtn_Click;
                CategoryTabControl.ContactListBox.SelectionChanged += ContactListBox_SelectionChanged;
                CategoryTabControl.ContactListBox.MouseUp += ContactListBox_MouseUp;

                // DoWork runs off the UI thread, while ProgressChanged and RunWorkerCompleted are
                // raised on the thread that called RunWorkerAsync, here the UI thread through
                // OKBtn_Click, so control updates belong in those two handlers.
                m_backgroundWorker = new System.ComponentModel.BackgroundWorker();
                m_backgroundWorker.WorkerReportsProgress = true;
                m_backgroundWorker.WorkerSupportsCancellation = true;
                m_backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(m_backgroundWorker_DoWork);
                m_backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(m_backgroundWorker_ProgressChanged);
                m_backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(m_backgroundWorker_RunWorkerCompleted);
            }
            else
            {
                this.Width = 320;
                this.Height = 360;
                this.Loaded += M_CategorySettingDialog_Loaded;
                // The grid gets the same search flag; its OK goes to M_OKBtn_Click while Cancel
                // shares CancelBtn_Click with the other mode.
                m_multiLayerGrid = new MSetCategoryGrid(m_bSearch);
                m_multiLayerGrid.CancelBtn.Click += CancelBtn_Click;
                m_multiLayerGrid.OKBtn.Click += M_OKBtn_Click;
                // Clearing first leaves the grid as the only child of ContentCrid.
                ContentCrid.Children.Clear();
                ContentCrid.Children.Add(m_multiLayerGrid);
            }

            Closing += CategorySettingDialog_Closing;
        }
        /// <summary>
        /// Preselects a category in the multi-layer grid; in the single-layer mode there is no grid
        /// and the call does nothing.
        /// </summary>
        public void SetDefaultCategory(Category aCategory)
        {
            if (m_multiLayerGrid != null)
            {
                m_multiLayerGrid.SetDefaultSelectedItem(aCategory);
            }
        }

        /// <summary>
        /// Loaded handler of the multi-layer mode; it only sets the title, picking the search or
        /// the setting caption by m_bSearch.
        /// </summary>
        private void M_CategorySettingDialog_Loaded(object sender, RoutedEventArgs e)
        {            
            if (WSSystem.GetSystem() != null)
            {
                if(!m_bSearch)
                    Title = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", MiriVio.SPEC_UI_STRING_ID.CATEGORY_SETTING);
                else
                    Title = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", MiriVio.SPEC_UI_STRING_ID.CATEGORY_SEARCH_SETTING);
            }
        }

        /// <summary>
        /// Applies the grid's selected node. Outside search, the selected cards are captured, the
        /// dialog hides, and a modal ProgressDialog does the assignment with WCLabelID.LABEL_ZERO;
        /// the dialog closes once that returns. In search mode the node becomes a Category handed
        /// to SelectCategoryCallBack. With no selection a message box is shown and the dialog stays
        /// open.
        /// </summary>
        private void M_OKBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!m_bSearch)
            {
                // The card list is read before the dialog hides, so the ProgressDialog works on
                // the selection as it was when OK was pressed.
                List<WSCard> aCardVector = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                if (m_multiLayerGrid != null)
                {
                    if (m_multiLayerGrid.SelectedItem != null)
                    {
                        if (m_multiLayerGrid.SelectedItem != null)
                        {
                            if (m_multiLayerGrid.SelectedItem != null)
                            {
                                WCCheckNode aNode = m_multiLayerGrid.SelectedItem;
                                // Only the node's ID and name are copied into the item given to
                                // the ProgressDialog.
                                CateItem theItem = new CateItem();
                                theItem.ID = aNode.CategoryID;
                                theItem.Name = aNode.CategoryName;

                                // The window is hidden while the modal progress runs and is still
                                // set as its owner; Close runs only after ShowDialog returns.
                                this.Hide();
                                ProgressDialog theDialog = new ProgressDialog(aCardVector, theItem, WCLabelID.LABEL_ZERO, false);
                                theDialog.Owner = Window.GetWindow(this);
                                theDialog.ShowDialog();
                                this.Close();
                            }
                        }
                    }
                    else
                    {
                        string szPickFromSource = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", SPEC_UI_STRING_ID.CATEGORY_SEARCH_SETTING);
                        WSSystem.GetSystem().ShowMessageBox(szPickFromSource, MessageBoxButton.OK, null,MessageBoxImage.Asterisk );
                    }
                }
            }
            else {

                if (m_multiLayerGrid != null)
                {
                    if (m_multiLayerGrid.SelectedItem != null)
                    {
                        if (m_multiLayerGrid.SelectedItem != null)
                        {
                            WCCheckNode aNode = m_multiLayerGrid.SelectedItem;
                            // A bare Category built with both constructor arguments null and
                            // filled with just the node's ID and name.
                            Category aCategory = new Category(null, null);
                            aCategory.CategoryID = aNode.CategoryID;
                            aCategory.CategoryName = aNode.CategoryName;

                            // The window is hidden while the callback runs and closed only after
                            // it returns.
                            this.Hide();

                            if (SelectCategoryCallBack != null)
                            {
                                SelectCategoryCallBack((aCategory));
                            }
                            this.Close();
                        }
                    }
                    else
                    {
                        // Same prompt as the non-search branch when no node is selected; the
                        // dialog stays open.
                        string szPickFromSource = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", SPEC_UI_STRING_ID.CATEGORY_SEARCH_SETTING);
                        WSSystem.GetSystem().ShowMessageBox(szPickFromSource, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                    }
                }
            }
        }

        /// <summary>
        /// Hooked for both modes; it leaves closing uncancelled.
        /// </summary>
        private void CategorySettingDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Giving the list box focus on mouse up moves focus out of an open edit box, which fires
        /// editBox_LostKeyboardFocus and so commits or rolls back the edit.
        /// </summary>
        private void ContactListBox_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CategoryTabControl.ContactListBox.Focus();
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns, with the same steps whatever the outcome,
        /// since e.Cancelled and e.Error are not read. It broadcasts reloads, drops from the card
        /// collection selected cards that no longer belong to the category being viewed, then
        /// closes.
        /// </summary>
        void m_backgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // m_bSync goes false first, marking the save as over for CancelBtn_Click.
            m_bSync = false;
            
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetGlobalObj() != null)
                {
                    // The count, local category and list view reloads are broadcast before the
                    // pruning below, with this dialog as sender for the last two.
                    WSSystem.GetSystem().GetEvent().NotifyUpdateAllCategoryNumber(sender, e);
                    WSSystem.GetSystem().GetEvent().NotifyReloadLocalCategory(this);
                    WSSystem.GetSystem().GetEvent().NotifyListViewReload(this);
                    List<WSCard> aSelectCardVector = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                    string szCurCate = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID;
                    // Only a regular category view is pruned; root, favorite and the unchecked
                    // view are left alone. Example: while viewing "A", a selected card whose
                    // categories became only "B" is deleted from CardCollection, so it leaves the
                    // current list.
                    if (!WCSpecCategory.IsRoot(szCurCate) && !WCSpecCategory.IsFavorite(szCurCate) && !WCSpecCategory.IsUnCheck(szCurCate))
                    {
                        foreach (WSCard curCard in aSelectCardVector)
                        {
                            bool bExistInTree = false;
                            for (int i = 0; i < curCard.Category.Count; i++)
                            {
                                if (curCard.Category[i].ID == szCurCate)
                                {
                                    bExistInTree = true;
                                    break;
                                }
                            }
                            if (!bExistInTree)
                            {
                                WSSystem.GetSystem().GetGlobalObj().CardCollection.Delete(curCard);
                            }
                        }
                    }
                }
            }


            this.Close();
        }

        /// <summary>
        /// Runs on the UI thread; the percent drives the progress bar and the caption passed as
        /// UserState becomes the status text.
        /// </summary>
        void m_backgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            CategoryTabControl.theProgress.Value = e.ProgressPercentage;
            CategoryTabControl.theStatus.Content = e.UserState.ToString();
        }

        /// <summary>
        /// Runs on a worker thread with the list snapshot from OKBtn_Click. In order it deletes
        /// categories missing from the list, splits the rest into inserts and renames, inserts new
        /// categories and writes their IDs back into the items, applies renames after a name check,
        /// rebuilds every selected card's categories from the check states, then reloads all
        /// categories. Cancellation is polled only in the last two loops, so started deletes,
        /// inserts and renames are not interrupted by Cancel.
        /// </summary>
        void m_backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (m_ContactTree != null)
            {
                if (WSSystem.GetSystem() != null)
                {
                    if (WSSystem.GetSystem().GetCurrProject() != null)
                    {
                        List<WSThreeStateCheckBox> aDBInsertCategory = new List<WSThreeStateCheckBox>();
                        List<WSCategory> aRenameCategory = new List<WSCategory>();
                        List<WSCategory> curCategoryList = new List<WSCategory>();
                        // The argument is the List built in OKBtn_Click; new IDs written into its
                        // items below are what the card pass later adds to cards.
                        List<WSThreeStateCheckBox> aItems = (List<WSThreeStateCheckBox>)e.Argument;

                        bool bExistInTree = false;
                        // Progress marks stages at 0, 10, 20, 30 and 40; the card loop fills 40 to
                        // 100.
                        m_backgroundWorker.ReportProgress(0, m_szCheckDelete);
                        // Delete set: each loaded non-default category whose ID no item carries
                        // any more. Example: loaded A and B, list now holds A only, so B is queued
                        // for deletion. Default categories are skipped, and m_vCategory holds no
                        // unfiled entry.
                        foreach (WSCategory curOldCategory in m_vCategory)
                        {
                            bExistInTree = false;
                            if (!WCSpecCategory.IsDefaultCategory(curOldCategory.CategoryID,""))
                            {
                                foreach (WSThreeStateCheckBox curCheck in aItems)
                                {
                                    if (curOldCategory.CategoryID == curCheck.CategoryID)
                                    {
                                        bExistInTree = true;
                                    }
                                }
                                if (!bExistInTree)
                                    curCategoryList.Add(curOldCategory);
                            }
                        }

                        // Every database call below uses the current project's DBID, read once
                        // here.
                        Guid aDBID = WSSystem.GetSystem().GetCurrProject().DBID;
                        m_backgroundWorker.ReportProgress(10, m_szDeleteCategory);
                        //DELETE
                        foreach (WSCategory curOldCategory in curCategoryList)
                        {
                            // Deletions go straight to the project database, not through
                            // m_ContactTree.
                            WSResult aResult = WSSystem.GetSystem().GetDB().GetDB(aDBID).category.DeleteCategory(curOldCategory.CategoryID, true);
                        }

                        m_backgroundWorker.ReportProgress(20, m_szCheckCategory);
                        foreach (WSThreeStateCheckBox curCategoryCheck in aItems)
                        {
                            // Items without an ID, as created by AddCategoryBtn_Click, are queued
                            // for insertion; the others are matched to m_vCategory by ID.
                            if(curCategoryCheck.CategoryID == null || curCategoryCheck.CategoryID.Length == 0)
                                aDBInsertCategory.Add(curCategoryCheck);
                            else
                            {
                                // For a known ID, a rename is queued only when CategoryName is
                                // non-null and differs from the loaded name; the m_vCategory entry
                                // takes the new name at once and the search stops at the first ID
                                // match.
                                foreach (WSCategory aOld in m_vCategory)
                                {
                                    if (aOld.CategoryID == curCategoryCheck.CategoryID)
                                    {
                                        if (curCategoryCheck.CategoryName != null)
                                        {
                                            if (curCategoryCheck.CategoryName != aOld.CategoryName)
                                            {
                                                aOld.CategoryName = curCategoryCheck.CategoryName;
                                                aRenameCategory.Add(aOld);
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }

                        m_backgroundWorker.ReportProgress(30, m_szAddCategory);
                        foreach (WSThreeStateCheckBox curInsert in aDBInsertCategory)
                        {
                            // A new category gets a fresh ID from GetWCID, a parent chosen by
                            // label (the calendar category for Calendar, the local root for
                            // LABEL_LOCAL, none set otherwise), the item's name and the label
                            // number.
                            Category aCategory = new Category(null, null);
                            aCategory.CategoryID = WSBUtility.WSUtility.GetWCID();

                            if (m_LabelID == WCLabelID.Calendar)
                                aCategory.ParentID = WCSpecCategory.ConvertID2String(WCSpecCate.CALENDAR_CATEGORY);
                            else if (m_LabelID == WCLabelID.LABEL_LOCAL)
                                aCategory.ParentID = WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_ROOT);
                            aCategory.CategoryName = curInsert.CategoryName;
                            aCategory.LabelID = (int)m_LabelID;

                            WSResult aResult = m_ContactTree.AddCategoryNode(aCategory);
                            // The new ID is written back into the first item with the same
                            // CategoryName, which lets the card pass below add the category to
                            // cards by ID.
                            foreach (WSThreeStateCheckBox curThreeState in aItems)
                            {
                                if (curThreeState.CategoryName == aCategory.CategoryName)
                                {
                                    curThreeState.CategoryID = aCategory.CategoryID;
                                    break;
                                }
                            }
                        }


                        //Modify the changed category name
                        foreach (WSCategory curCateItem in aRenameCategory)
                        {
                            bool bNameExist = false;
                            // Each rename is checked against names already stored for this label.
                            // On a clash the stored name stays and the duplicate message is shown
                            // through Dispatcher.Invoke, because this code is on the worker
                            // thread; Invoke blocks the worker until the box is dismissed.
                            WSResult aResult = WSSystem.GetSystem().GetDB().IsCategoryNameExist(aDBID, curCateItem.CategoryName, (int)m_LabelID, ref bNameExist);
                            if (aResult.Success)
                            {
                                if (bNameExist)
                                {
                                    aResult.Success = false;
                                    aResult.RetCode = (int)RETURN_TYPE.NAME_EXIST;
                                    aResult.RetMsg = "Category name is existed";
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        string szDuplicate = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", SPEC_UI_STRING_ID.DUPLIDATEDE_GROUP);
                                        WSSystem.GetSystem().ShowMessageBox(szDuplicate, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                                    }));
                                }
                                else
                                {
                                    // With no clash, the tree applies the new name by label and
                                    // ID.
                                    aResult = m_ContactTree.SetCategoryName((int)m_LabelID, curCateItem.CategoryID, curCateItem.CategoryName);
                                }
                            }
                        }



                        //Modify the category of the contacts
                        List<string> aBulkAddCategory = new List<string>();
                        // The check states become lists: checked IDs go to aBulkAddCategory,
                        // indeterminate IDs to aBulkRemoveCategory, and unchecked IDs to neither,
                        // which takes them off every selected card below. szPrimary is the checked
                        // item flagged bPrimary; if several are flagged, the last one in list
                        // order wins.
                        List<string> aBulkRemoveCategory = new List<string>();
                        string szPrimary = "";
                        m_backgroundWorker.ReportProgress(40, m_szSetContactData);
                        foreach (WSThreeStateCheckBox curCateItem in aItems)
                        {
                            // A cancel noticed here stops before any card is changed.
                            if (m_backgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }
                            if (curCateItem.IsChecked == true)
                            {
                                if (curCateItem.bPrimary)
                                    szPrimary = curCateItem.CategoryID;
                                aBulkAddCategory.Add(curCateItem.CategoryID);
                            }
                            else if (curCateItem.IsChecked ==null)
                            {
                                aBulkRemoveCategory.Add(curCateItem.CategoryID);
                            }
                        }

                        //remove the contact not in the category no matter what's the check setting.

                        List<WSCard> aSelectCardVector = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                        // For each card: remember which indeterminate categories it already has,
                        // clear all of its categories, then add the primary, the checked ones, and
                        // the remembered ones. Example: checked {A primary, B}, indeterminate {C};
                        // a card with {C, D} ends as {A, B, C}, a card with {D} ends as {A, B}.
                        int iProcess = 0;
                        foreach (WSCard curCard in aSelectCardVector )
                        {
                            // A cancel noticed here leaves earlier cards written with their new
                            // categories, later cards unchanged, and skips the category reload at
                            // the end.
                            if (m_backgroundWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }
                            int nCateCOunt = curCard.Category.Count;

                            List<string> aCateAdd = new List<string>();
                            for (int i = 0; i < nCateCOunt; i++)
                            {
                                // Only indeterminate categories survive from the card's old set;
                                // everything else comes from the checked list.
                                if (aBulkRemoveCategory.Contains(curCard.Category[i].ID))
                                {
                                    aCateAdd.Add(curCard.Category[i].ID);
                                }
                            }


                            // The primary is the first category added after the clear.
                            curCard.Category.RemoveAll();
                            if (szPrimary.Length > 0)
                            {
                                curCard.Category.AddCate(szPrimary, m_ContactTree.GetCategoyName(szPrimary));
                                // Removing the primary from both lists keeps it from being added
                                // twice. The removal from aBulkAddCategory persists for later
                                // cards, which still get the primary from the AddCate call above.
                                if (aCateAdd.Contains(szPrimary))
                                {
                                    for (int c = 0; c < aCateAdd.Count; c++)
                                    {
                                        if (aCateAdd[c] == szPrimary)
                                        {
                                            aCateAdd.RemoveAt(c);
                                            break;
                                        }
                                    }
                                }
                                if (aBulkAddCategory.Contains(szPrimary))
                                {
                                    for (int c = 0; c < aBulkAddCategory.Count; c++)
                                    {
                                        if (aBulkAddCategory[c] == szPrimary)
                                        {
                                            aBulkAddCategory.RemoveAt(c);
                                            break;
                                        }
                                    }
                                }
                            }
                            foreach (string szCate in aBulkAddCategory)
                            {
                                curCard.Category.AddCate(szCate, m_ContactTree.GetCategoyName( szCate));
                            }
                            foreach (string szCate in aCateAdd)
                            {
                                curCard.Category.AddCate(szCate, m_ContactTree.GetCategoyName(szCate));
                            }
                            // A card left with no category gets the label's unfiled category,
                            // added with a null name.
                            if (curCard.Category.Count <= 0)
                                curCard.Category.AddCate(WCSpecCategory.ConvertID2String(WCSpecCategory.GetUnFiled(m_LabelID)), null);

                            // Each card's new category set is written to the database on its own,
                            // before its progress report.
                            WSResult aResult = WSSystem.GetSystem().GetDB().ModifyCardCategory(aDBID, curCard);
                            iProcess++;
                            // Maps card progress onto 40–100. iProcess * 100 / Count is integer
                            // division before the double multiply: with 3 cards, card 1 gives 100
                            // / 3 = 33, then 33 * 0.6 + 40 = 59.8, reported as 59; the last card
                            // gives 100 * 0.6 + 40 = 100. With no selected cards the loop body
                            // never runs, so the division is not reached.
                            double iProcentage = iProcess * 100 / aSelectCardVector.Count * 0.6 + 40;
                            m_backgroundWorker.ReportProgress((int)iProcentage, m_szSetContactData);
                        }


                        List<Category> aCategoryVector = null;
                        // After the card writes, all of the project's categories are read back
                        // and, when a list comes back, pushed into the card collection as its
                        // local categories.
                        WSSystem.GetSystem().GetDB().GetAllCategory(aDBID, out aCategoryVector);

                        if (aCategoryVector != null)
                            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetLocalCategory(aCategoryVector);
                        
                        m_backgroundWorker.ReportProgress(100, m_szCompelete);
                    }
                }
            }
        }

        /// <summary>
        /// Finalizer that empties and drops the two collections; it runs on the finalizer thread at
        /// an unspecified time after the dialog becomes unreachable.
        /// </summary>
        ~CategorySettingDialog()
        {
            m_DTCategory.Clear();
            m_DTCategory = null;
            m_vCategory.Clear();
            m_vCategory = null;
        }

        /// <summary>
        /// Sets the edit buttons for the newly selected item. Default and unfiled categories cannot
        /// be renamed or deleted, while Add and Set Primary keep their previous state; an item with
        /// empty text disables all four buttons, any other item enables all four.
        /// </summary>
        void ContactListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            WSThreeStateCheckBox curCheckBox = (WSThreeStateCheckBox)CategoryTabControl.ContactListBox.SelectedItem;
            if (curCheckBox != null)
            {
                if (WCSpecCategory.IsDefaultCategory(curCheckBox.CategoryID,"") || WCSpecCategory.IsUnFiled(curCheckBox.CategoryID))
                {
                    {
                        CategoryTabControl.RenameBtn.IsEnabled = false;
                        CategoryTabControl.DeleteBtn.IsEnabled = false;
                    }
                }
                else
                {
                    if (curCheckBox.theText.Text.Length == 0)
                    {
                        CategoryTabControl.RenameBtn.IsEnabled = false;
                        CategoryTabControl.DeleteBtn.IsEnabled = false;
                        CategoryTabControl.AddCategoryBtn.IsEnabled = false;
                        CategoryTabControl.SetPrimaryBtn.IsEnabled = false;
                    }
                    else
                    {
                        CategoryTabControl.RenameBtn.IsEnabled = true;
                        CategoryTabControl.DeleteBtn.IsEnabled = true;
                        CategoryTabControl.AddCategoryBtn.IsEnabled = true;
                        CategoryTabControl.SetPrimaryBtn.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the selected item from the list only; the database deletion happens in DoWork,
        /// when its ID is missing from the OK snapshot. Default and unfiled items return before the
        /// confirmation.
        /// </summary>
        void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            string szMessageBox = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", MiriVio.SPEC_UI_STRING_ID.CONFIRM_DELETE_CATEGORY);
            WSThreeStateCheckBox curCheckBox = (WSThreeStateCheckBox)CategoryTabControl.ContactListBox.SelectedItem;
            if (curCheckBox != null)
            {
                if (WCSpecCategory.IsUnFiled(curCheckBox.CategoryID) || WCSpecCategory.IsDefaultCategory(curCheckBox.CategoryID,""))
                {
                    return;
                }
            }
            if (WSSystem.GetSystem().ShowMessageBox(szMessageBox, MessageBoxButton.OKCancel, null, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                if (curCheckBox != null)
                {
                    CategoryTabControl.ContactListBox.Items.Remove(curCheckBox);
                    // Looks for the first remaining item whose visible check box is checked and
                    // stops there, so iNumberNotDefault ends as 0 or 1. If the deleted item was
                    // primary and that item's model state is also checked, it inherits the primary
                    // mark in blue bold.
                    int iNumberNotDefault = 0;
                    if (CategoryTabControl.ContactListBox.Items != null)
                    {
                        foreach (WSThreeStateCheckBox curItem in CategoryTabControl.ContactListBox.Items)
                        {
                            if (curItem.theCheck.IsChecked == true)
                            {
                                if (curItem.IsChecked == true)
                                {
                                    if (curCheckBox.bPrimary)
                                    {
                                        SolidColorBrush aSolidColorBrush = new SolidColorBrush();
                                        aSolidColorBrush.Color = Color.FromRgb(0, 0, 255);
                                        curItem.theText.Foreground = aSolidColorBrush;
                                        curItem.theText.FontWeight = FontWeights.Bold;
                                        curItem.bPrimary = true;
                                    }

                                }
                                iNumberNotDefault++;
                                break;
                            }
                        }
                        
                    }

                    // With no checked item left, the unfiled item is checked and made primary, so
                    // the list is not left with nothing checked.
                    if (iNumberNotDefault <= 0)
                    {
                        // Unfilled
                        foreach (WSThreeStateCheckBox curItem in CategoryTabControl.ContactListBox.Items)
                        {
                            if (WCSpecCategory.IsUnFiled(curItem.CategoryID))
                            {
                                curItem.IsChecked = true;
                                curItem.theCheck.IsChecked = true;
                                SolidColorBrush aSolidColorBrush = new SolidColorBrush();
                                aSolidColorBrush.Color = Color.FromRgb(0, 0, 255);
                                curItem.theText.Foreground = aSolidColorBrush;
                                curItem.theText.FontWeight = FontWeights.Bold;
                                curItem.bPrimary = true;
                                break;
                            }
                        }
                    }
                }
                // Selects the last item, which is the unfiled one wherever SortCategory or
                // CategorySettingDialog_Loaded placed it last.
                CategoryTabControl.ContactListBox.SelectedItem = CategoryTabControl.ContactListBox.Items[CategoryTabControl.ContactListBox.Items.Count - 1];

            }
        }

        /// <summary>
        /// Puts the selected item into edit mode and disables the four edit buttons until
        /// editBox_LostKeyboardFocus ends the edit. Handlers are removed before being added, so
        /// renaming the same item again does not attach them twice; removing a handler that is not
        /// attached does nothing.
        /// </summary>
        void RenameBtn_Click(object sender, RoutedEventArgs e)
        {
            WSThreeStateCheckBox curCheckBox = (WSThreeStateCheckBox)CategoryTabControl.ContactListBox.SelectedItem;
            if (curCheckBox != null)
            {
                {
                    curCheckBox.SetEditStatus();
                    curCheckBox.editBox.KeyUp -= editBox_KeyUp;
                    curCheckBox.editBox.KeyDown -= editBox_KeyDown;
                    curCheckBox.editBox.LostKeyboardFocus -= editBox_LostKeyboardFocus;
                    curCheckBox.editBox.KeyUp += editBox_KeyUp;
                    curCheckBox.editBox.KeyDown += editBox_KeyDown;
                    curCheckBox.editBox.LostKeyboardFocus += editBox_LostKeyboardFocus;
                    CategoryTabControl.RenameBtn.IsEnabled = false;
                    CategoryTabControl.DeleteBtn.IsEnabled = false;
                    CategoryTabControl.AddCategoryBtn.IsEnabled = false;
                    CategoryTabControl.SetPrimaryBtn.IsEnabled = false;
                    CategoryTabControl.ContactListBox.ScrollIntoView(CategoryTabControl.ContactListBox.SelectedItem);
                }
            }
        }

        /// <summary>
        /// Marks Key.Oem2 as handled in the edit box's KeyDown. This handler is attached by
        /// RenameBtn_Click only, not by AddCategoryBtn_Click.
        /// </summary>
        private void editBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Oem2)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Commit point of an edit, reached whenever the edit box loses focus, including after
        /// Return or Escape in editBox_KeyUp. Empty text drops a new item or restores an existing
        /// name; an invalid name shows the duplicate message and returns focus to the box; a valid
        /// name leaves edit mode and re-sorts the list.
        /// </summary>
        void editBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                WSThreeStateCheckBox aCheckBox = (WSThreeStateCheckBox)CategoryTabControl.ContactListBox.SelectedItem;
                int iCurIndex = CategoryTabControl.ContactListBox.SelectedIndex;
                if (aCheckBox != null)
                {
                    if (aCheckBox.editBox.Text.Length == 0)
                    {
                        if (aCheckBox.bNew)
                        {
                            // A new item left empty is removed and the last remaining item, if
                            // any, is selected.
                            CategoryTabControl.ContactListBox.Items.Remove(aCheckBox);
                            if (CategoryTabControl.ContactListBox.Items.Count > 0)
                                CategoryTabControl.ContactListBox.SelectedIndex = CategoryTabControl.ContactListBox.Items.Count - 1;
                            CategoryTabControl.RenameBtn.IsEnabled = true;
                            CategoryTabControl.DeleteBtn.IsEnabled = true;
                            CategoryTabControl.AddCategoryBtn.IsEnabled = true;
                            CategoryTabControl.SetPrimaryBtn.IsEnabled = true;
                        }
                        else
                        {
                            // An existing item left empty gets its original name back; read mode
                            // is entered only if that name is non-empty.
                            aCheckBox.editBox.Text = aCheckBox.GetOriginalName();
                            if (aCheckBox.editBox.Text.Length > 0)
                            {
                                aCheckBox.SetReadStatus();
                            }
                            CategoryTabControl.ContactListBox.SelectedItem = aCheckBox;
                            CategoryTabControl.AddCategoryBtn.IsEnabled = true;
                            CategoryTabControl.RenameBtn.IsEnabled = true;
                            CategoryTabControl.DeleteBtn.IsEnabled = true;
                            CategoryTabControl.SetPrimaryBtn.IsEnabled = true;
                            CategoryTabControl.ContactListBox.Focus();
                        }
                    }
                    else if (!IsCategoryValid(1, iCurIndex, aCheckBox.editBox.Text))
                    {
                        // The duplicate message covers both a clash with another row and a default
                        // category name, the two cases IsCategoryValid rejects.
                        string szConfirmDelete = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", SPEC_UI_STRING_ID.DUPLIDATEDE_GROUP);
                        WSSystem.GetSystem().ShowMessageBox(szConfirmDelete, MessageBoxButton.OK,null,MessageBoxImage.Asterisk);
                        aCheckBox.editBox.Text = aCheckBox.GetOriginalName();
                        aCheckBox.bEdit = true;
                        
                        // Focus returns after a 100 ms pause on a pool thread followed by a
                        // Dispatcher.Invoke, which lets the current focus change finish before
                        // SelectAll and Focus run. bEdit is true in between and false once the box
                        // is refocused.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(a =>
                        {
                            Thread.Sleep(100);
                            aCheckBox.editBox.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                aCheckBox.editBox.SelectAll();
                                aCheckBox.editBox.Focus();
                                CategoryTabControl.ContactListBox.SelectedItem = aCheckBox;
                                aCheckBox.bEdit = false;
                            }));
                        }));
                    }
                    else
                    {
                        // Valid name: read mode, buttons back on, then SortCategory rebuilds the
                        // list. Because the sort clears and refills Items, the item is selected
                        // again after the same 100 ms delay.
                        aCheckBox.SetReadStatus();
                        CategoryTabControl.RenameBtn.IsEnabled = true;
                        CategoryTabControl.DeleteBtn.IsEnabled = true;
                        CategoryTabControl.AddCategoryBtn.IsEnabled = true;
                        CategoryTabControl.SetPrimaryBtn.IsEnabled = true;
                        ThreadPool.QueueUserWorkItem(new WaitCallback(a =>
                        {
                            Thread.Sleep(100);
                            aCheckBox.editBox.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                CategoryTabControl.ContactListBox.SelectedItem = aCheckBox;
                            }));
                        }));
                        SortCategory();
                    }
                }
            }
        }

        /// <summary>
        /// True when Name equals one of the special category names of LabelID, after
        /// UpdateSpecCateName refreshes them in the freshly fetched label list. The comparison is
        /// exact and case-sensitive.
        /// </summary>
        private bool IsDefaultCategoryName(WCLabelID LabelID, string Name)
        {
            List<WCSQLDB.DBLabel> aDBLabelVector = WSSystem.GetSystem().GetProduct().GetSupportDBLabelList();
            WSSystem.GetSystem().UpdateSpecCateName(ref aDBLabelVector);
            foreach (WCSQLDB.DBLabel curLabel in aDBLabelVector)
            {
                if (curLabel.LabelID == LabelID)
                {
                    for (int j = 0; j < curLabel.Count; j++)
                    {
                        WCSQLDB.WCSpecCategory aSpecCategory = curLabel[j];
                        if (aSpecCategory.Name == Name)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A name passes when it is no default category name of the card collection's current label
        /// and no other row shows the same text; index is the edited row, skipped so keeping its
        /// own name passes. Example: rows "Work" and "Home", editing row 1 to "Work" matches row 0
        /// and fails.
        /// </summary>
        private bool IsCategoryValid(int Tabindex, int index, string CategoryName)
        {
            bool bRet = true;
            WCLabelID LabelID = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();
            if (IsDefaultCategoryName(LabelID, CategoryName))
                bRet = false;
            else
            {
                int i = 0;
                foreach (WSThreeStateCheckBox curItem in CategoryTabControl.ContactListBox.Items)
                {
                    if (index != i)
                    {
                        if (curItem != null)
                        {
                            if (curItem.theText.Text == CategoryName)
                            {
                                bRet = false;
                                break;
                            }
                        }
                    }
                    i++;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Return only moves focus to the list box; all checks happen in editBox_LostKeyboardFocus,
        /// which that focus change fires. Escape on a new item clears its text and keeps bNew set,
        /// which that handler's empty-text path treats as an item to remove; on an existing item it
        /// restores the original name and moves focus away.
        /// </summary>
        void editBox_KeyUp(object sender, KeyEventArgs e)
        {
            WSThreeStateCheckBox aCheckBox = (WSThreeStateCheckBox)CategoryTabControl.ContactListBox.SelectedItem;
            int iCurIndex = CategoryTabControl.ContactListBox.SelectedIndex;
            if (e.Key == Key.Return)
            {
                if (aCheckBox != null)
                {
                    if (aCheckBox.editBox.Text.Length == 0)
                    {
                        CategoryTabControl.ContactListBox.Focus();
                    }

                    else if (!IsCategoryValid(1, iCurIndex, aCheckBox.editBox.Text))
                    {
                        CategoryTabControl.ContactListBox.Focus();
                    }
                    else
                    {
                        CategoryTabControl.ContactListBox.Focus();
                    }
                }
            }
            else if (e.Key == Key.Escape)
            {
                if (aCheckBox != null)
                {
                    if (aCheckBox.bNew)
                    {
                        aCheckBox.editBox.Text = "";
                        aCheckBox.SetReadStatus();
                        aCheckBox.bNew = true;
                    }
                    else
                    {
                        aCheckBox.editBox.Text = aCheckBox.GetOriginalName();
                        aCheckBox.SetReadStatus();
                        CategoryTabControl.ContactListBox.Focus();
                    }
                }
            }
        }




        /// <summary>
        /// Makes the selected item the one primary: every item loses the mark first, then the
        /// selected one is marked and checked. Unfiled and regular categories exclude each other:
        /// choosing a regular category unchecks unfiled, choosing unfiled unchecks every other
        /// item.
        /// </summary>
        void SetPrimaryBtn_Click(object sender, RoutedEventArgs e)
        {
            WSThreeStateCheckBox aUnFiled = null;
            foreach (WSThreeStateCheckBox curItem in CategoryTabControl.ContactListBox.Items)
            {
                if (WCSpecCategory.IsUnFiled(curItem.CategoryID))
                {
                    aUnFiled = curItem;
                }
                curItem.bPrimary = false;
                SolidColorBrush aSolidColorBrush = new SolidColorBrush();
                aSolidColorBrush.Color = Color.FromRgb(0, 0, 0);
                curItem.theText.Foreground = aSolidColorBrush;
                curItem.theText.FontWeight = FontWeights.Normal;
            }

            WSThreeStateCheckBox curCheckBox = (WSThreeStateCheckBox)CategoryTabControl.ContactListBox.SelectedItem;
            if (curCheckBox != null)
            {
                SolidColorBrush aSolidColorBrush = new SolidColorBrush();
                aSolidColorBrush.Color = Color.FromRgb(0, 0, 255);
                curCheckBox.theText.Foreground = aSolidColorBrush;
                curCheckBox.theText.FontWeight = FontWeights.Bold;
                curCheckBox.bPrimary = true;
                curCheckBox.theCheck.IsChecked = true;
                curCheckBox.IsChecked = true;

                if (!WCSpecCategory.IsUnFiled(curCheckBox.CategoryID))
                {
                    if (aUnFiled != null)
                    {
                        aUnFiled.theText.Foreground = Brushes.Black;
                        aUnFiled.theText.FontWeight = FontWeights.Normal;
                        aUnFiled.bPrimary = false;
                        aUnFiled.IsChecked = false;
                        aUnFiled.theCheck.IsChecked = false;
                    }
                }
                else
                {
                    foreach (WSThreeStateCheckBox curItem in CategoryTabControl.ContactListBox.Items)
                    {
                        if (!WCSpecCategory.IsUnFiled(curItem.CategoryID))
                        {
                            curItem.theText.Foreground = Brushes.Black;
                            curItem.theText.FontWeight = FontWeights.Normal;
                            curItem.bPrimary = false;
                            curItem.IsChecked = false;
                            curItem.theCheck.IsChecked = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends a new item in edit mode with a unique localized default name. The search tries
        /// the base, then base(1), base(2) and so on until no row's text matches; with the base and
        /// base(1) present it settles on base(2). The item has no CategoryID, which marks it for
        /// insertion in DoWork.
        /// </summary>
        void AddCategoryBtn_Click(object sender, RoutedEventArgs e)
        {
            string szNewFolder = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", SPEC_UI_STRING_ID.NEW_CATEGORY);
            bool bExist = true;
            string NewCategoryName = szNewFolder;
            int newindex = 0;

            while (bExist)
            {
                bExist = false;
                if (newindex > 0)
                    NewCategoryName = szNewFolder + "(" + newindex.ToString() + ")";
                foreach (WSThreeStateCheckBox curItem in CategoryTabControl.ContactListBox.Items)
                {
                    if (curItem != null)
                    {
                        if (curItem.theText.Text == NewCategoryName)
                        {
                            bExist = true;
                            break;
                        }
                    }
                }
                newindex++;
            }
            WSThreeStateCheckBox aNewCheck = new WSThreeStateCheckBox();
            aNewCheck.theText.Text = NewCategoryName;
            aNewCheck.OnCmdClick += aCheckBox_OnCmdClick;
            // The new item is two-state: it can be checked or unchecked, never indeterminate.
            aNewCheck.theCheck.IsThreeState = false;
            // ItemCollection.Add returns the new index, so the item is selected once it was added.
            if (CategoryTabControl.ContactListBox.Items.Add(aNewCheck) >= 0)
            {
                CategoryTabControl.ContactListBox.SelectedItem = aNewCheck;
            }
            aNewCheck.SetEditStatus();
            // Only KeyUp and LostKeyboardFocus are attached here; bNew makes an empty name remove
            // the item instead of restoring one.
            aNewCheck.editBox.KeyUp += editBox_KeyUp;
            aNewCheck.editBox.LostKeyboardFocus += editBox_LostKeyboardFocus;
            aNewCheck.bNew = true;

            CategoryTabControl.RenameBtn.IsEnabled = false;
            CategoryTabControl.DeleteBtn.IsEnabled = false;
            CategoryTabControl.AddCategoryBtn.IsEnabled = false;
            CategoryTabControl.SetPrimaryBtn.IsEnabled = false;

            // Same 100 ms delayed focus as in editBox_LostKeyboardFocus, putting the caret in the
            // box with the default name selected.
            ThreadPool.QueueUserWorkItem(new WaitCallback(a =>
              {
                  Thread.Sleep(100);
                  aNewCheck.editBox.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                  {
                      aNewCheck.editBox.SelectAll();
                      aNewCheck.editBox.Focus();
                  }));
              }));
            CategoryTabControl.ContactListBox.ScrollIntoView(CategoryTabControl.ContactListBox.SelectedItem);
        }

        /// <summary>
        /// Starts the save: the items are copied into a List so the worker walks a snapshot rather
        /// than the live ItemCollection, then the editing controls are locked and the window grows
        /// by 80 units over 500 ms. RunWorkerAsync throws if the worker is already busy; the OK
        /// button is disabled right after the start.
        /// </summary>
        void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            m_bSync = true;
            m_backgroundWorker.RunWorkerAsync(CategoryTabControl.ContactListBox.Items.Cast<WSThreeStateCheckBox>().ToList());
            CategoryTabControl.ModifyPanel.IsEnabled = false;
            CategoryTabControl.OKBtn.IsEnabled = false;
            CategoryTabControl.ContactListBox.IsEnabled = false;

            DoubleAnimation da = new DoubleAnimation(this.Height,this.Height + 80, TimeSpan.FromMilliseconds(500));
            this.BeginAnimation(FrameworkElement.HeightProperty, da);
        }

        /// <summary>
        /// With no save running it just closes. During a save, CancelAsync only sets
        /// CancellationPending, which DoWork checks in its card loops; the count update is
        /// broadcast and the dialog closes without waiting for the worker.
        /// </summary>
        void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!m_bSync)
            {
                this.Close();
            }
            else
            {
                m_backgroundWorker.CancelAsync();
                WSSystem.GetSystem().GetEvent().NotifyUpdateAllCategoryNumber(sender,e);
                this.Close();
            }
            
        }
        /// <summary>
        /// Single-layer setup: loads the progress captions and title, picks m_LabelID, fetches that
        /// label's category tree, counts how often each category occurs on the selected cards, then
        /// fills the list with one item per category under the root node, with check, indeterminate
        /// and primary states taken from those counts.
        /// </summary>
        void CategorySettingDialog_Loaded(object sender, RoutedEventArgs e)
        {
            
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    m_szCheckCategory = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", MiriVio.SPEC_UI_STRING_ID.QUERY_CATEGORY_STRING);
                    m_szAddCategory = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", MiriVio.SPEC_UI_STRING_ID.ADD_CATEGORY_STRING);
                    m_szModifyCategory = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", MiriVio.SPEC_UI_STRING_ID.MODIFY_CATEGORY_STRING);
                    m_szCheckDelete = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", MiriVio.SPEC_UI_STRING_ID.QUERY_DELETE_STRING);
                    m_szDeleteCategory = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", MiriVio.SPEC_UI_STRING_ID.DELETE_CATEGORY_STRING);
                    m_szSetContactData = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", MiriVio.SPEC_UI_STRING_ID.CATEGORY_CHANGE);
                    m_szCompelete = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", MiriVio.SPEC_UI_STRING_ID.COMPLETE_STRING);
                    Title = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", MiriVio.SPEC_UI_STRING_ID.CATEGORY_SETTING);

                    // In search status the label comes from the first selected card; a later card
                    // with another label is only logged, and m_LabelID keeps the first one.
                    if (WSSystem.GetSystem().IsSearchStatus)
                    {
                        int iFuncAniDivID = 0;
                        foreach (WSCard curCard in WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards())
                        {
                            if (iFuncAniDivID == 0)
                            {
                                m_LabelID = curCard.LabelID;
                            }
                            else
                            {
                                if (m_LabelID != curCard.LabelID)
                                {
                                    WSSystem.GetSystem().WriteLog("CategorySettingDialog",
                                    LOG_LEVEL.DEBUG, "LabelID not equal.");
                                }
                            }
                            iFuncAniDivID++;
                        }

                    }
                    else
                    {
                        m_LabelID = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();
                    }


                    Guid aDBID = WSSystem.GetSystem().GetCurrProject().DBID;
                    // The list is filled only when this call succeeds and returns a tree.
                    WSResult aResult = WSSystem.GetSystem().GetDB().GetDBTree(aDBID, (int)m_LabelID,out m_ContactTree);

                    List<WSCard> aCardVector = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                    
                    // szSameCategory ends as the first category shared by all selected cards, or
                    // empty when any card starts with another; it picks the primary below.
                    // Example: cards [A, B] and [A] keep A; cards [A] and [B, A] give empty. A
                    // card with no categories does not clear it.
                    string szSameCategory = "";
                    int iCurindex = 0;
                    foreach(WSCard curCard in aCardVector)
                    {
                        if (iCurindex == 0)
                        {
                            if (curCard.Category.Count > 0)
                                szSameCategory = curCard.Category[0].ID;
                        }
                        for (int i = 0; i < curCard.Category.Count; i++)
                        {
                            if (i == 0)
                            {
                                if (szSameCategory != curCard.Category[i].ID)
                                {
                                    szSameCategory = "";
                                }
                            }
                            // Both branches add a fresh key; ContainsKey guards the increment so a
                            // repeated ID never hits a duplicate-key add.
                            if (m_DTCategory.Count > 0)
                            {
                                if (m_DTCategory.ContainsKey(curCard.Category[i].ID))
                                {
                                    m_DTCategory[curCard.Category[i].ID] += 1;
                                }
                                else
                                    m_DTCategory.Add(curCard.Category[i].ID, 1);
                            }
                            else
                            {
                                m_DTCategory.Add(curCard.Category[i].ID, 1);
                            }
                        }
                        iCurindex++;
                    }
                    if (aResult.Success)
                    {
                        if (m_ContactTree != null)
                        {
                            if (m_ContactTree.Nodes.Count > 0)
                            {
                                foreach (System.Windows.Forms.TreeNode curNode in m_ContactTree.Nodes)
                                {
                                    // Only children of a root node become items, recycle nodes
                                    // excepted; a node's Name is the category ID and its Text the
                                    // display name.
                                    if (WCSpecCategory.IsRoot(curNode.Name))
                                    {
                                        List<WSThreeStateCheckBox> aSortCheck = new List<WSThreeStateCheckBox>();
                                        WSThreeStateCheckBox aUnFiledCheck = null;
                                        foreach (System.Windows.Forms.TreeNode curSubNode in curNode.Nodes)
                                        {
                                            if (!WCSpecCategory.IsRecycle(curSubNode.Name))
                                            {
                                                WSThreeStateCheckBox newCb = new WSThreeStateCheckBox();
                                                newCb.theCheck.Margin = new Thickness(0, 2, 4, 0);
                                                newCb.theText.Text = curSubNode.Text;
                                                newCb.CategoryID = curSubNode.Name;
                                                newCb.CategoryName = curSubNode.Text;

                                                

                                                // A count equal to the number of selected cards
                                                // means every card has the category: checked and
                                                // two-state, and primary if it is also every card's
                                                // first category. A smaller count means some cards:
                                                // indeterminate and three-state. No entry means
                                                // none: unchecked. Example: with 3 cards, count 3
                                                // checks and count 1 makes it indeterminate.
                                                if (m_DTCategory.ContainsKey(curSubNode.Name))
                                                {
                                                    if(m_DTCategory[curSubNode.Name] > 0)
                                                    {
                                                        if (m_DTCategory[curSubNode.Name] == aCardVector.Count)
                                                        {
                                                            if (szSameCategory.Length > 0)
                                                            {
                                                                if (szSameCategory == newCb.CategoryID)
                                                                {
                                                                    SolidColorBrush aSolidColorBrush = new SolidColorBrush();
                                                                    aSolidColorBrush.Color = Color.FromRgb(0, 0, 255);
                                                                    newCb.theText.Foreground = aSolidColorBrush;
                                                                    newCb.theText.FontWeight = FontWeights.Bold;
                                                                    newCb.bPrimary = true;
                                                                }
                                                            }
                                                            newCb.theCheck.IsThreeState = false;
                                                            newCb.theCheck.IsChecked = true;
                                                            newCb.IsChecked = true;
                                                        }
                                                        else
                                                        {
                                                            newCb.theCheck.IsThreeState = true;
                                                            newCb.theCheck.IsChecked = null;
                                                            newCb.IsChecked = null;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        newCb.theCheck.IsThreeState = false;
                                                        newCb.theCheck.IsChecked = false;
                                                        newCb.IsChecked = false;
                                                    }
                                                    // CheckNum keeps the raw card count for the item.
                                                    newCb.CheckNum = m_DTCategory[curSubNode.Name];
                                                }
                                                else
                                                {
                                                    newCb.theCheck.IsThreeState = false;
                                                    newCb.theCheck.IsChecked = false;
                                                    newCb.IsChecked = false;
                                                    newCb.CheckNum = 0;
                                                }

                                                newCb.OnCmdClick += aCheckBox_OnCmdClick;
                                                // The unfiled item is held apart, and every other
                                                // category goes into m_vCategory, giving DoWork its
                                                // baseline for deletes and renames.
                                                if (WCSpecCategory.IsUnFiled(curSubNode.Name))
                                                {
                                                    aUnFiledCheck = newCb;
                                                }
                                                else
                                                {
                                                    if (!aSortCheck.Contains(newCb))
                                                        aSortCheck.Add(newCb);

                                                    m_vCategory.Add(new WSCategory(curSubNode.Text, curSubNode.Name) );
                                                }
                                            }
                                        }

                                        // The list is rebuilt from the regular items, sorted, and
                                        // the unfiled item is appended after the sort so it sits
                                        // last.
                                        CategoryTabControl.ContactListBox.Items.Clear();
                                        foreach(WSThreeStateCheckBox cb in aSortCheck)
                                        {
                                            CategoryTabControl.ContactListBox.Items.Add(cb);
                                        }
                                        SortCategory();
                                        if (aUnFiledCheck != null)
                                            CategoryTabControl.ContactListBox.Items.Add(aUnFiledCheck);
                                    }
                                }
                            }
                        }
                    }

                    CategoryTabControl.ContactListBox.Focus();

                    if (CategoryTabControl.ContactListBox.Items.Count > 0)
                        CategoryTabControl.ContactListBox.SelectedIndex = 0;

                    // While the global object reports a sync in progress, the tab control stays
                    // disabled until the sync-done event re-enables it through the handler below.
                    if (WSSystem.GetSystem().GetGlobalObj().IsGoogleSyncing)
                    {
                        WSSystem.GetSystem().GetEvent().OnGoogleSyncDone += CategorySettingDialog_OnGoogleSyncDone;

                        CategoryTabControl.IsEnable = false;
                    }
                    else
                    {
                        CategoryTabControl.IsEnable = true;
                    }

                    // Applies the same rename and delete lock as ContactListBox_SelectionChanged
                    // to the initial selection.
                    WSThreeStateCheckBox curCheckBox = (WSThreeStateCheckBox)CategoryTabControl.ContactListBox.SelectedItem;
                    if (curCheckBox != null)
                    {
                        if (WCSpecCategory.IsDefaultCategory(curCheckBox.CategoryID,"") || WCSpecCategory.IsUnFiled(curCheckBox.CategoryID))
                        {
                            {
                                CategoryTabControl.RenameBtn.IsEnabled = false;
                                CategoryTabControl.DeleteBtn.IsEnabled = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-enables the tab control once the sync that was running at load time finishes.
        /// </summary>
        private void CategorySettingDialog_OnGoogleSyncDone(object sender, EventArgs e)
        {
            CategoryTabControl.IsEnable = true;
        }

        /// <summary>
        /// Rebuilds Items in display order. The unfiled item goes last; for the Calendar label the
        /// special categories SPCATE_LOCAL_FAVORITE, FUTURE, PAST and CURRENT are placed first in
        /// that order; all other items are sorted with List.Sort, which uses WSThreeStateCheckBox's
        /// own comparison. A null entry ends the scan.
        /// </summary>
        private void SortCategory()
        {
            List<WSThreeStateCheckBox> aCateBoxVct = new List<WSThreeStateCheckBox>();

            WSThreeStateCheckBox aStar = null;
            WSThreeStateCheckBox aCheck = null;
            WSThreeStateCheckBox aClock = null;
            WSThreeStateCheckBox aCalendar = null;
            WSThreeStateCheckBox aUnFiled = null;
            foreach (WSThreeStateCheckBox curCategory in CategoryTabControl.ContactListBox.Items)
            {
                if (curCategory == null)
                    break;
                if (WCSpecCategory.IsUnFiled(curCategory.CategoryID))
                {
                    aUnFiled = curCategory;
                }
                else
                {
                    if (m_LabelID == WCLabelID.Calendar)
                    {
                        if (WCSpecCategory.IsDefaultCategory(curCategory.CategoryID, ""))
                        {
                            if (curCategory.CategoryID == WCSpecCategory.ToSpecString(WCSpecCate.CURRENT))
                            {
                                aCalendar = curCategory;
                            }
                            else if (curCategory.CategoryID == WCSpecCategory.ToSpecString(WCSpecCate.FUTURE))
                            {
                                aClock = curCategory;
                            }
                            else if (curCategory.CategoryID == WCSpecCategory.ToSpecString(WCSpecCate.PAST))
                            {
                                aCheck = curCategory;
                            }
                            else if (curCategory.CategoryID == WCSpecCategory.ToSpecString(WCSpecCate.SPCATE_LOCAL_FAVORITE))
                            {
                                aStar = curCategory;
                            }
                        }
                        else
                            aCateBoxVct.Add(curCategory);
                    }
                    else
                        aCateBoxVct.Add(curCategory);
                }
            }
            aCateBoxVct.Sort();
            // Clearing Items drops the selection; callers that need it select again afterwards, as
            // editBox_LostKeyboardFocus does.
            CategoryTabControl.ContactListBox.Items.Clear();
            if (aStar != null)
                CategoryTabControl.ContactListBox.Items.Add(aStar);
            if (aClock != null)
                CategoryTabControl.ContactListBox.Items.Add(aClock);
            if (aCheck != null)
                CategoryTabControl.ContactListBox.Items.Add(aCheck);
            if (aCalendar != null)
                CategoryTabControl.ContactListBox.Items.Add(aCalendar);
            foreach (WSThreeStateCheckBox curItem in aCateBoxVct)
            {
                CategoryTabControl.ContactListBox.Items.Add(curItem);
            }
            if (aUnFiled != null)
                CategoryTabControl.ContactListBox.Items.Add(aUnFiled);
        }

        /// <summary>
        /// Counts items whose model state IsChecked is true; the visible check box is not read, so
        /// inside aCheckBox_OnCmdClick the clicked item still counts until its model is updated at
        /// the end.
        /// </summary>
        private int GetCheckedNumber()
        {
            int iChecked = 0;
            foreach(WSThreeStateCheckBox curItem in CategoryTabControl.ContactListBox.Items)
            {
                if (curItem.IsChecked == true)
                {
                    iChecked++;
                }
            }
            return iChecked;
        }

        /// <summary>
        /// Brings model state, primary mark and unfiled exclusivity in line with a click whose
        /// visible state has already changed, after selecting the clicked item by ID. Uncheck:
        /// unfiled is re-checked as primary; unchecking the primary passes the mark to unfiled if
        /// nothing else was checked, else to the first other checked item. Check: unfiled unchecks
        /// all others; another item becomes primary when the last item was checked or
        /// indeterminate, unchecking that last item. An indeterminate visual state is stored as
        /// null.
        /// </summary>
        void aCheckBox_OnCmdClick(object sender, EventArgs e)
        {
            if (sender is WSThreeStateCheckBox)
            {
                WSThreeStateCheckBox aClickItem = sender as WSThreeStateCheckBox;
                foreach (WSThreeStateCheckBox aStateChk in CategoryTabControl.ContactListBox.Items)
                {
                    if (aStateChk.CategoryID == aClickItem.CategoryID)
                    {
                        CategoryTabControl.ContactListBox.SelectedItem = aStateChk;
                        break;
                    }
                }
                if (aClickItem.theCheck.IsChecked == false)
                {
                    // Uncheck
                    if (CategoryTabControl.ContactListBox.SelectedItem is WSThreeStateCheckBox)
                    {
                        WSThreeStateCheckBox aSelItem = CategoryTabControl.ContactListBox.SelectedItem as WSThreeStateCheckBox;
                        if (aSelItem != null)
                        {
                            //Uncheck the last item to be default, no primary is allowed
                            if (WCSpecCategory.IsUnFiled(aSelItem.CategoryID))
                            {
                                // Puts both the visible box and the model back to checked and
                                // marks the selected item, the same unfiled one, as primary.
                                aClickItem.theCheck.IsChecked = true;
                                aClickItem.IsChecked = true;
                                SolidColorBrush aSolidColorBrush = new SolidColorBrush();
                                aSolidColorBrush.Color = Color.FromRgb(0, 0, 255);
                                aSelItem.theText.Foreground = aSolidColorBrush;
                                aSelItem.theText.FontWeight = FontWeights.Bold;
                                aSelItem.bPrimary = true;
                                return;
                            }
                        }
                    }


                    if (aClickItem.bPrimary)
                    {
                        if (GetCheckedNumber() == 1)
                        {
                            // The last item's model is set to checked; the loop then fully marks
                            // the unfiled item as checked and primary.
                            WSThreeStateCheckBox aLastItem = (WSThreeStateCheckBox)CategoryTabControl.ContactListBox.Items[CategoryTabControl.ContactListBox.Items.Count - 1];
                            aLastItem.IsChecked = true;
                            foreach(WSThreeStateCheckBox curItem in CategoryTabControl.ContactListBox.Items)
                            {
                                if (WCSpecCategory.IsUnFiled(curItem.CategoryID))
                                {
                                    curItem.IsChecked = true;
                                    curItem.theCheck.IsChecked = true;
                                    SolidColorBrush aSolidColorBrush = new SolidColorBrush();
                                    aSolidColorBrush.Color = Color.FromRgb(0, 0, 255);
                                    curItem.theText.Foreground = aSolidColorBrush;
                                    curItem.theText.FontWeight = FontWeights.Bold;
                                    curItem.bPrimary = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            foreach(WSThreeStateCheckBox curItem in CategoryTabControl.ContactListBox.Items)
                            {
                                if (curItem.IsChecked == true && curItem.bPrimary == false)
                                {
                                    SolidColorBrush aSolidColorBrush = new SolidColorBrush();
                                    aSolidColorBrush.Color = Color.FromRgb(0, 0, 255);
                                    curItem.theText.Foreground = aSolidColorBrush;
                                    curItem.theText.FontWeight = FontWeights.Bold;
                                    curItem.bPrimary = true;
                                    break;
                                }
                            }
                            
                        }

                    }
                    // Whatever happened above, the clicked item ends unchecked and not primary.
                    SolidColorBrush aSolidColorBrush2 = new SolidColorBrush();
                    aSolidColorBrush2.Color = Color.FromRgb(0, 0, 0);
                    aClickItem.theText.Foreground = aSolidColorBrush2;
                    aClickItem.theText.FontWeight = FontWeights.Normal;
                    aClickItem.bPrimary = false;
                    aClickItem.IsChecked = false;
                }
                else
                {
                    // Check
                    if (aClickItem.theCheck.IsChecked == true)
                    {
                        if (WCSpecCategory.IsUnFiled(aClickItem.CategoryID))
                        {
                            SolidColorBrush aSolidColorBrush = new SolidColorBrush();
                            aSolidColorBrush.Color = Color.FromRgb(0, 0, 255);
                            aClickItem.theText.Foreground = aSolidColorBrush;
                            aClickItem.theText.FontWeight = FontWeights.Bold;
                            aClickItem.bPrimary = true;
                            foreach(WSThreeStateCheckBox curItem in CategoryTabControl.ContactListBox.Items)
                            {
                                if (!WCSpecCategory.IsUnFiled(curItem.CategoryID))
                                {
                                    curItem.IsChecked = false;
                                    curItem.theCheck.IsChecked = false;
                                    curItem.theText.Foreground = Brushes.Black;
                                    curItem.theText.FontWeight = FontWeights.Normal;
                                    curItem.bPrimary = false;
                                }
                            }
                        }
                        else
                        {
                            // The last item is where SortCategory and CategorySettingDialog_Loaded
                            // put the unfiled one; when it is checked or indeterminate, the
                            // clicked item takes the primary and the last item is unchecked,
                            // otherwise only the clicked item's model changes below.
                            WSThreeStateCheckBox aLastItem = (WSThreeStateCheckBox)CategoryTabControl.ContactListBox.Items[CategoryTabControl.ContactListBox.Items.Count - 1];
                            if (aLastItem != null)
                            {
                                if (aLastItem.IsChecked != false)
                                {
                                    aClickItem.bPrimary = true;
                                    aClickItem.theCheck.IsChecked = true;
                                    SolidColorBrush aSolidColorBrush = new SolidColorBrush();
                                    aSolidColorBrush.Color = Color.FromRgb(0, 0, 255);
                                    aClickItem.theText.Foreground = aSolidColorBrush;
                                    aClickItem.theText.FontWeight = FontWeights.Bold;

                                    aLastItem.IsChecked = false;
                                    aLastItem.theText.Foreground = Brushes.Black;
                                    aLastItem.theText.FontWeight = FontWeights.Normal;
                                    aLastItem.bPrimary = false;
                                    aLastItem.theCheck.IsChecked = false;
                                }
                            }
                        }

                        aClickItem.IsChecked = true;

                    }
                    else
                    {
                        // A three-state item can reach indeterminate by clicking; the model then
                        // stores null, which DoWork treats as keeping the category only on cards
                        // that already have it.
                        aClickItem.IsChecked = null;
                    }
                }
            }
        }
         
    }
}
