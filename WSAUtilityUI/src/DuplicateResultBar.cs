/*
 * Runs the bar shown over duplicate-search results, which offers quick delete or quick merge of
 * the checked cards. When it loads, it localizes and wires its buttons and subscribes to the
 * system's show-duplicated-result event. Each such event shows either the merge or the delete
 * button, depending on the global merging flag. When showing, it writes a count title or a
 * no-result message and remembers the bar type. Both quick actions confirm with the checked count,
 * stop background sync, run a modal ProgressDialog and restart sync. They then close the results
 * through CloseBtn_Click, which clears the DuplicateDelAction flag they set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using MiriVio;
using WSBSystem;
using WSBUtility;

namespace WSAUtilityUI
{
    /// <summary>
    /// DuplicateResultBar.xaml 的互動邏輯
    /// </summary>
    public partial class DuplicateResultBar : UserControl, IComponentConnector
    {
        public DuplicateResultBar()
        {
            this.InitializeComponent();
            // The button wiring and the event subscription wait for Loaded rather than running
            // here.
            this.Loaded += new RoutedEventHandler(this.DuplicateResultBar_Loaded);
        }

        /// <summary>
        /// All labelling, click wiring and the event subscription happen only when a system
        /// instance exists; otherwise the buttons stay unlabelled and inert.
        /// </summary>
        private void DuplicateResultBar_Loaded(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
            {
                QuickDelBtn.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 154);
                CloseBtn.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 156);

                QuickDelBtn.Click += QuickDelBtn_Click;
                CloseBtn.Click += CloseBtn_Click;
                QuickMergeBtn.Click += QuickMergeBtn_Click;

                QuickMergeBtn.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 208);
                
                WSSystem.GetSystem().GetEvent().OnShowDuplicatedResult += DuplicateResultBar_OnShowDuplicatedResult;
            }
        }

        /// <summary>
        /// Handles the show-duplicated-result event. The choice between the merge and delete
        /// buttons runs on every event, even when bShow is false. Hiding changes nothing else; the
        /// title and button states are updated only when bShow is true.
        /// </summary>
        private void DuplicateResultBar_OnShowDuplicatedResult(object sender, bool bShow, DuplicateResultBarType tType)
        {
            if (WSSystem.GetSystem().GetGlobalObj().IsFindDuplicateMerging)
            {
                QuickMergeBtn.Visibility = Visibility.Visible;
                QuickDelBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                QuickMergeBtn.Visibility = Visibility.Collapsed;
                QuickDelBtn.Visibility = Visibility.Visible;
            }
            WSSystem.GetSystem().WriteLog("DuplicateResultBar", LOG_LEVEL.DEBUG, "DuplicateResultBar_OnShowDuplicatedResult 55");
            if (bShow)
            {
                if (WSSystem.GetSystem() != null)
                {
                    // Duplicates count as found when either the duplicated collection or the
                    // grouped cards are non-empty, but the title shows the duplicated collection's
                    // count.
                    if (WSSystem.GetSystem().GetGlobalObj().CardCollection.DuplicatedCollection.Count > 0 ||
                        WSSystem.GetSystem().GetGlobalObj().CardCollection.GroupedCards.Count > 0)
                    {
                        UpdateResultBarTitle(WSSystem.GetSystem().GetGlobalObj().CardCollection.DuplicatedCollection.Count, tType);
                        QuickDelBtn.IsEnabled = true;
                        QuickMergeBtn.IsEnabled = true;
                        // The type stored here is what the quick actions later use to pick their
                        // prompts.
                        m_Type = tType;
                        // Sets the shared static flag: true only for SyncCard results, false for
                        // every other type.
                        if (tType == DuplicateResultBarType.SyncCard)
                            isCompareNameOnly = true;
                        else
                            isCompareNameOnly = false;
                    }
                    else
                    {
                        // With nothing found, the message depends on the type and both actions are
                        // disabled.
                        if (tType == DuplicateResultBarType.SyncCard)
                        {
                            CompareResult.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 209);
                        }
                        else
                        {
                            CompareResult.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 157);
                        }
                        QuickDelBtn.IsEnabled = false;
                        QuickMergeBtn.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the title format for the type and substitutes the card count as argument 0. For
        /// example, with a count of 4, each {0} in the chosen format becomes "4".
        /// </summary>
        private void UpdateResultBarTitle(int cardCount, DuplicateResultBarType type)
        {
            string formatString = "";

            if (type == DuplicateResultBarType.SyncCard)
                formatString = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 205);
            else
                formatString = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 153);

            formatString = string.Format(formatString, cardCount);
            CompareResult.Text = formatString;
        }

        /// <summary>
        /// Static and internal, so one value is shared by every instance and is readable across the
        /// assembly; only the show event writes it.
        /// </summary>
        internal static bool isCompareNameOnly = false;
        private DuplicateResultBarType m_Type = DuplicateResultBarType.None;

        /// <summary>
        /// Clears DuplicateDelAction before closing the results. The quick actions call this with a
        /// null event argument once their work finishes.
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
            {
                WSSystem.GetSystem().GetGlobalObj().CardCollection.DuplicateDelAction = false;
                WSSystem.GetSystem().CloseDuplicatedResult();
            }
        }

        /// <summary>
        /// Merge runs only when duplicates exist and at least one card is checked; otherwise the
        /// click does nothing.
        /// </summary>
        private void QuickMergeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem().GetGlobalObj().CardCollection.DuplicatedCollection.Count > 0)
            {
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.CheckedCards.Count > 0)
                {
                    string formatString = "";
                    string schargeString = "";
                    bool isAckDialog = false;
                    var selectList = WSSystem.GetSystem().GetGlobalObj().CardCollection.CheckedCards;

                    if (m_Type == DuplicateResultBarType.SyncCard)
                    {
                        formatString = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 210);
                        schargeString = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 211);
                        isAckDialog = true;
                    }
                    else
                    {
                        isAckDialog = false;
                        formatString = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 207);
                        schargeString = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 173);
                    }
                    // The confirmation text gets the number of checked cards as argument 0.
                    formatString = string.Format(formatString, selectList.Count.ToString());

                    // DuplicateDelAction is raised before the prompt and is cleared again by
                    // CloseBtn_Click.
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.DuplicateDelAction = true;

                    if (WSSystem.GetSystem().ShowMessageBox(formatString, MessageBoxButton.YesNo, null, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        CateItem pCate = new();
                        pCate.ID = "1";
                        pCate.Name = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 20);
                        // Background sync is stopped around the modal progress dialog. ShowDialog
                        // blocks until that dialog closes, so sync restarts only after the work
                        // window is gone.
                        WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_STOP);
                        var localSelectList = MergeProc();
                        var dialog = new ProgressDialog();
                        if (dialog != null)
                        {
                            dialog.Owner = Window.GetWindow(this);
                            dialog.ShowDialog();
                        }
                        WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
                        CateItem pCate1 = new();
                        pCate1.ID = WCSQLDB.WCSpecCategory.ConvertID2String(WCSQLDB.WCSpecCategory.GetRecycle(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel()));
                        pCate1.Name = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 16);
                        CloseBtn_Click(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Picks one representative per duplicate group. Within each group, the first card in group
        /// order whose CardID is among the checked cards is taken, and the loop breaks. Groups with
        /// no checked card add nothing. For example, a group [A, B, C] with B and C checked yields
        /// B alone.
        /// </summary>
        private List<WSCard> MergeProc()
        {
            List<WSCard> selectList = new List<WSCard>();
            foreach (WSCardGroup aGroup in WSSystem.GetSystem().GetGlobalObj().CardCollection.GroupedCards)
            {
                for (int i = 0; i < aGroup.Count; i++)
                {
                    if (WSSystem.GetSystem().GetGlobalObj().CardCollection.CheckedCards.Any(card => card.CardID == aGroup[i].CardID))
                    {
                        selectList.Add(aGroup[i]);
                        break;
                    }
                }
            }
            return selectList;
        }

        /// <summary>
        /// Delete needs the same preconditions as merge: duplicates exist and at least one card is
        /// checked.
        /// </summary>
        private void QuickDelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem().GetGlobalObj().CardCollection.DuplicatedCollection.Count > 0)
            {
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.CheckedCards.Count > 0)
                {
                    if (WSSystem.GetSystem() != null)
                    {
                        var selectList = WSSystem.GetSystem().GetGlobalObj().CardCollection.CheckedCards;
                        var pMessageBox = "";
                        var pCharge = "";
                        var bIsAckDialog = false;
                        if (m_Type == DuplicateResultBarType.SyncCard)
                        {
                            bIsAckDialog = true;
                            pMessageBox = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 206);
                            pCharge = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 211);
                        }
                        else
                        {
                            bIsAckDialog = false;
                            pMessageBox = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 155);
                            pCharge = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 173);
                        }
                        WSSystem.GetSystem().GetGlobalObj().CardCollection.DuplicateDelAction = true;
                        // The prompt's argument 0 is the number of checked cards that will be
                        // affected.
                        pMessageBox = string.Format(pMessageBox, selectList.Count.ToString());
                        if (WSSystem.GetSystem().ShowMessageBox(pMessageBox, MessageBoxButton.YesNo, null, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            // The destination is the recycle category of the current label, named
                            // from the category string table.
                            CateItem pCate = new();
                            pCate.ID = WCSQLDB.WCSpecCategory.ConvertID2String(WCSQLDB.WCSpecCategory.GetRecycle(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel()));
                            pCate.Name = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 16);
                            WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_STOP);
                            // The checked cards, the recycle category, LABEL_ZERO and false are
                            // handed to the progress dialog, which is shown modally and owned by
                            // the bar's window.
                            var dlg = new ProgressDialog(selectList, pCate, WCLabelID.LABEL_ZERO, false);
                            if (dlg != null)
                            {
                                dlg.Owner = Window.GetWindow(this);
                                dlg.ShowDialog();
                            }
                            // Sync resumes only after the dialog closes, and the results bar is
                            // then closed the same way as the close button.
                            WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
                            CloseBtn_Click(this, null);
                        }
                    }
                }
            }
        }
    }
}
