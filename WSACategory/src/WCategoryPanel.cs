/*
 * Shows the project's categories and routes card operations by category, using one of two layouts
 * chosen by the project's UITreeMode. In UTM_SLayerMCate it builds a flat list of WCategoryButton
 * items bound to GoogleListBox from the database tree; otherwise it hosts a MultiLayerCategoryGrid
 * in CategoryUpGrid and forwards each operation to it. InitialCategory subscribes to the system
 * events and fills the list. A selection change then sets the current category in the shared
 * CardCollection, suspends the previous query and starts a new one whose cards come back through
 * ReturnQueryCard. Counts are refreshed on a CategoryThread that reports through
 * GetCategoryDelegate, which queues each result on the dispatcher for UpdateNumber.
 */
#region using macro...

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;

using MiriVio;
using WSBGlobal;
using WSBSystem;
using WSBUtility;
using WCSQLDB;

using WSAUtilityUI;
using System.Windows.Threading;
using TreeNode = System.Windows.Forms.TreeNode;
using WCSpecCategory = WCSQLDB.WCSpecCategory;

#endregion using macro...

namespace WSACategory
{
    public partial class WCategoryPanel : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Static, so only one SortGoogleCategory rebuild runs at a time across every panel
        /// instance. The lock guards only the sort, not the other code that edits
        /// m_GoogleCategoryCollection.
        /// </summary>
        private static readonly Object thislock = new Object();
        #region "private member variables"

        private MiriVio.CateItem preCateItem;
        #endregion "private member variables"

        #region "private other member variables"
        #region    v8.7.6.0 [修改] : Ctrl+ mouse scroll will change Category font size.20220728
        /// <summary>
        /// String form of the list's SelectedIndex as last seen by GoogleListBox_SelectionChanged.
        /// It is "-1" after the selection was cleared and "" before the first change.
        /// WCategoryPanel_OnShowDuplicatedResult parses it back to restore the selection when it is
        /// neither of those.
        /// </summary>
        private string GoogleListBoxSelectindex = "";
        #endregion v8.7.6.0 [修改] : Ctrl+ mouse scroll will change Category font size.20220728
        /// <summary>
        /// True while a duplicate-compare result is shown. It is set from
        /// WCategoryPanel_OnShowDuplicatedResult and cleared when a category or the recycle bin is
        /// picked. While it is true, a cleared list selection is accepted instead of being undone,
        /// and the buttons are only restyled.
        /// </summary>
        private bool m_bDuplicatedCompare = false;
        /// <summary>
        /// Set when a card query reports SQLSTATE_COMMIT, and cleared on SQLSTATE_BEGIN and on each
        /// new category selection. It gates the mail menu item for the root and the default
        /// categories until the category's cards are loaded.
        /// </summary>
        private bool m_bGetCardFinish = false;
        /// <summary>
        /// True while the recycle bin is the active view. SortGoogleCategory does not restore a
        /// list selection while it is set, so the Bin stays the active view after a resort.
        /// </summary>
        private bool m_bRecycle = false;
        /// <summary>
        /// True while a database search is active, as set by WCategoryPanel_OnSearchDB. While it is
        /// set, a cleared selection is accepted rather than undone. Picking a category in the list
        /// clears it again.
        /// </summary>
        private bool m_bSearch = false;
        /// <summary>
        /// True only inside SortGoogleCategory. The Clear and SelectedIndex calls there raise
        /// SelectionChanged, and this flag keeps that handler from clearing CardCollection and
        /// starting a new query for what is only a reorder.
        /// </summary>
        private bool m_bSort = false;
        /// <summary>
        /// Favorite field preset to value 1, the value the favorite count queries do not count. It
        /// is built by SetFieldFavoriteYesNo.
        /// </summary>
        private WSField m_FieldFavoriteNo = null;
        /// <summary>
        /// Favorite field preset to value 0, the value counted by the favorite-entry count queries
        /// (FieldID Favorite, Value '0').
        /// </summary>
        private WSField m_FieldFavoriteYes = null;
        /// <summary>
        /// Font size for every category button and the Bin. It starts at 14, is replaced by the
        /// project's LayoutFontSize on initialization and option changes, and is stepped by
        /// Ctrl+wheel within 1 to 20.
        /// </summary>
        private double m_FontSize = 14;
        /// <summary>
        /// Items bound to GoogleListBox in single-layer mode. Their order is the favorite entry,
        /// the root, the special default categories, user categories sorted, the unfiled entry and
        /// finally the all-contacts entry. InitialCategory, ReloadLocalCategory and
        /// SortGoogleCategory all build this order. Most handlers index this collection with the
        /// ListBox's SelectedIndex, so both must stay in the same order.
        /// </summary>
        private ObservableCollection<WCategoryButton> m_GoogleCategoryCollection = new ObservableCollection<WCategoryButton>();
        /// <summary>
        /// Tracks keyboard focus on GoogleListBox via its GotFocus and LostFocus handlers.
        /// IsGetFocus reports it in single-layer mode.
        /// </summary>
        private bool m_GoogleFocus = false;
        private GoogleTip m_GoogleTip = null;
        /// <summary>
        /// Category tree of the current project's default label, fetched with GetDBTree. It is
        /// re-fetched when IsDBConnected reports it disconnected. AddItem, DeleteItem and
        /// WCategoryPanel_OnLostEdit use it for category changes and name lookups.
        /// </summary>
        private WCTreeView m_GoogleTree = null;
        /// <summary>
        /// One-element list wrapping m_FieldFavoriteNo. UpDateMyFavorite starts from this list or
        /// m_lfFavoriteYes, but replaces it with a freshly built list whenever it is non-null.
        /// </summary>
        private List<WSField> m_lfFavoriteNo = null;
        private List<WSField> m_lfFavoriteYes = null;
        private Guid m_QueryID = Guid.Empty;
        /// <summary>
        /// Key names typed while CategoryGrid has keyboard focus, concatenated by
        /// CategoryGrid_KeyDown. It is cleared on a match or when the grid loses focus.
        /// </summary>
        private string m_szSurprise = "";
        private bool m_WorldCardFocus = false;
        /// <summary>
        /// Recycle-bin card count from the last count query in InitialCategory or UpdateRecycle.
        /// SelectRecycleBin passes it on as the current category's card count without querying
        /// again.
        /// </summary>
        int RecycleBin_Count = 0;

        #endregion "private other member variables"

        #region "contructor"

        /// <summary>
        /// Builds the XAML content and defers list wiring and the default selection to the Loaded
        /// event. It also prepares the favorite field lists that UpDateMyFavorite reads.
        /// </summary>
        public WCategoryPanel()
        {
            this.InitializeComponent();
            m_bSearch = false;

            // Handlers that touch named child elements and the shared system are attached in
            // WCategoryPanel_Loaded, once WPF has loaded the control.
            this.Loaded += new RoutedEventHandler(WCategoryPanel_Loaded);

            // Favorite field presets are created once per panel here, before any event can call
            // UpDateMyFavorite.
            SetFieldFavoriteYesNo();
        }

        #endregion "contructor"

        #region "property"

        #region "public property"

        /// <summary>
        /// Exposes the live collection, not a copy. Callers that add or remove items change what
        /// GoogleListBox shows.
        /// </summary>
        public ObservableCollection<WCategoryButton> GoogleCategoryCollection
        {
            get { return m_GoogleCategoryCollection; }
        }

        /// <summary>
        /// In single-layer mode this is the ListBox focus flag. In the other mode it asks the first
        /// MultiLayerCategoryGrid child in CategoryUpGrid. It is false when no system or project is
        /// loaded, or when no grid is found.
        /// </summary>
        public bool IsGetFocus
        {
            get
            {
                if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCurrProject() != null)
                {
                    if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                        return m_GoogleFocus;
                    else
                    {
                        if (CategoryUpGrid.Children != null)
                        {
                            // Only the first MultiLayerCategoryGrid child is consulted, and its
                            // answer is returned even when it is false.
                            foreach (object o in CategoryUpGrid.Children)
                            {
                                if (o is MultiLayerCategoryGrid)
                                {
                                    MultiLayerCategoryGrid obj = o as MultiLayerCategoryGrid;
                                    if (obj != null)
                                        return obj.IsGetFocus;
                                }
                            }
                        }
                        return false;
                    }
                }
                else
                    return false;
            }
        }

        #endregion "public property"

        #endregion "property"

        /// <summary>
        /// Maps a point inside a ListBox to the data item under it, or to null. It hit-tests the
        /// point, then climbs the visual tree from the hit element until ItemContainerGenerator
        /// recognises an item container. GoogleListBox_DragOver uses it to find the category under
        /// the dragged cards.
        /// </summary>
        public static object GetObjectDataFromPoint(ListBox source, Point point)
        {
            UIElement element = source.InputHitTest(point) as UIElement;
            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                // ItemFromContainer returns DependencyProperty.UnsetValue for any element that is
                // not an item container. The loop therefore keeps replacing the element with its
                // visual parent, for example going from a TextBlock to its ListBoxItem, which then
                // maps to the WCategoryButton.
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.
                    ItemFromContainer(element);
                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.
                        GetParent(element) as UIElement;
                    }
                    // Reaching the ListBox itself means the point was inside the list but not over
                    // an item, such as padding or the empty area below the last item.
                    if (element == source)
                        return null;
                }
                if (data != DependencyProperty.UnsetValue)
                    return data;
            }
            return null;
        }

        #region    v8.7.6.5 [修改] : Category windows size becomes smaller after advance search. 20220810
        /// <summary>
        /// Creates a new, uniquely named category under the label's root and opens it for renaming.
        /// In single-layer mode it numbers the default name and adds the node through m_GoogleTree.
        /// It then records the node in CardCollection's local categories and inserts a button in
        /// edit mode. In the other mode every MultiLayerCategoryGrid child performs its own add.
        /// Sync work is stopped for the duration.
        /// </summary>
        public void AddItem()
        {
            if (WSSystem.GetSystem() == null)
                return;

            // Sync work is paused while the category is created. It is resumed both on the
            // connection-failure return and at the end of the method.
            WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_STOP);

            // Any button still in edit mode is returned to normal first. The loop stops at the
            // first such button it finds.
            foreach (WCategoryButton wcateButton in m_GoogleCategoryCollection)
            {
                if (wcateButton != null)
                {
                    if (wcateButton.IsEdit)
                    {
                        wcateButton.SetNormal();
                        break;
                    }
                }
            }
            // Localized default name for a new category, read from the UI string table. The
            // numbering below appends "(n)" to it when the name is taken.
            string strNewCate = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 6);
            WCLabelID LabelID = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();
            if (WSSystem.GetSystem().GetDB() != null && WSSystem.GetSystem().GetCurrProject() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                {
                    #region new add for Google UI
                    // In single-layer mode nothing is added until m_GoogleTree has been set by
                    // InitialCategory or an earlier refresh. With a null tree the method only
                    // resumes sync.
                    if (m_GoogleTree != null)
                    {
                        // A disconnected tree is replaced by a fresh GetDBTree result. On failure
                        // the error is logged and shown, sync is resumed and nothing is added.
                        if (!m_GoogleTree.IsDBConnected())
                        {
                            Guid DBGUID = WSSystem.GetSystem().GetCurrProject().DBID;
                            WSResult treeResult = WSSystem.GetSystem().GetDB().GetDBTree(DBGUID, (int)WSSystem.GetSystem().GetDefaultLabel(), out m_GoogleTree);
                            if (!treeResult.Success)
                            {
                                WSSystem.GetSystem().WriteLog("WSACategoryPanel", LOG_LEVEL.ERROR, "DB Connection error");
                                WSSystem.GetSystem().ShowMessageBox(treeResult.RetMsg, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                                WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
                                return;
                            }
                        }

                        // GetCategoryNumber counts categories under the default label with exactly
                        // this name. Worked example with base name N: if two categories named N
                        // exist, Total is 2 and the candidate becomes "N(2)". If "N(2)" also
                        // exists, the loop tries "N(3)", "N(4)" and so on until a count of zero,
                        // and that name is used. With no category named N, N itself is used.
                        int Total = m_GoogleTree.GetCategoryNumber((int)WSSystem.GetSystem().GetDefaultLabel(), strNewCate);
                        if (Total > 0)
                        {
                            string strSource = strNewCate;
                            strNewCate = strNewCate + "(" + Total.ToString() + ")";
                            int iFind = m_GoogleTree.GetCategoryNumber((int)WSSystem.GetSystem().GetDefaultLabel(), strNewCate);
                            if (iFind > 0)
                            {
                                while (iFind > 0)
                                {
                                    Total++;
                                    strNewCate = strSource + "(" + Total.ToString() + ")";
                                    iFind = m_GoogleTree.GetCategoryNumber((int)WSSystem.GetSystem().GetDefaultLabel(), strNewCate);
                                }
                            }
                        }

                        // Record for the new category. It gets a fresh ID from GetWCID, the
                        // current label, and equal create and modify times.
                        Category test = new Category();
                        // The parent is the root of CardCollection's current label, while the
                        // button and the name count below use the system's default label.
                        test.ParentID = WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot(LabelID));
                        test.CategoryID = WSUtility.GetWCID();
                        test.LabelID = (int)LabelID;
                        test.CategoryName = strNewCate;
                        test.CreateTime = DateTime.Now;
                        test.ModifyTime = test.CreateTime;

                        // On failure nothing else happens: no button is inserted and no message is
                        // shown.
                        WSResult result = m_GoogleTree.AddCategoryNode(test);
                        #region //v8.7.6.5 [修改] : Category windows size becomes smaller after advance search. 20220810
                        if (result.Success == true)
                        {
                            WCategoryButton button = new WCategoryButton();
                            button.CategoryName = strNewCate;
                            button.CategoryID = test.CategoryID;
                            // The 20-pixel left column indents the button like the user-category
                            // buttons that InitialCategory builds.
                            button.gLeft.Width = 20;
                            #region v8.7.6.5 [修改] : Category windows size becomes smaller after advance search.修正刪除不存在category message. 20220810
                            // The new button takes the current zoom size so it matches the rest of
                            // the list.
                            button.FontSize = m_FontSize;
                            #endregion v8.7.6.5 [修改] : Category windows size becomes smaller after advance search.修正刪除不存在category message. 20220810

                            button.LabelID = WSSystem.GetSystem().GetDefaultLabel();

                            // Appends the category to the list returned by vLocalCategory and
                            // passes that list back through SetLocalCategory. UpdateNumber and the
                            // delete path keep this list in step with the buttons in the same way.
                            List<Category> vSource = WSSystem.GetSystem().GetGlobalObj().CardCollection.vLocalCategory;
                            vSource.Add(test);
                            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetLocalCategory(vSource);

                            // Inserted before the last entry, which is the all-contacts button
                            // appended last when the list was built. After the insert the new
                            // button sits at Count - 2, the index the next two lines use.
                            m_GoogleCategoryCollection.Insert(m_GoogleCategoryCollection.Count - 1, button);
                            // WCategoryPanel_OnLostEdit finishes the rename and resumes sync when
                            // editing ends. It detaches itself from the button, so each edit
                            // subscribes once.
                            m_GoogleCategoryCollection[m_GoogleCategoryCollection.Count - 2].OnLostEdit += new WCategoryButton.EventLostEdit(WCategoryPanel_OnLostEdit);
                            m_GoogleCategoryCollection[m_GoogleCategoryCollection.Count - 2].SetEdit(strNewCate, true);
                            // The selection then goes to the last entry, index Count - 1, and the
                            // list scrolls to it.
                            GoogleListBox.SelectedIndex = m_GoogleCategoryCollection.Count - 1;
                            GoogleListBox.ScrollIntoView(GoogleListBox.SelectedItem);
                        }

                        #endregion v8.7.6.5 [修改] : Category windows size becomes smaller after advance search. 20220810
                    }

                    #endregion end Google UI
                }
                else
                {
                    #region old method
                    // In multi-layer mode, each MultiLayerCategoryGrid child adds its own item.
                    if (CategoryUpGrid.Children != null)
                    {
                        foreach (object o in CategoryUpGrid.Children)
                        {
                            if (o is MultiLayerCategoryGrid)
                            {
                                MultiLayerCategoryGrid layerGrid = o as MultiLayerCategoryGrid;
                                layerGrid.AddItem();
                            }
                        }
                    }
                    #endregion
                }
            }
            else
            {
                WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "GetDB() null");
            }
            // Reached on every path except the early return for a missing system and the
            // tree-connection failure, which resumed sync itself.
            WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
        }
        #endregion //v8.7.6.5 [修改] : Category windows size becomes smaller after advance search. 20220810

        public void callback(uint uPercentage)
        {
        }

        /// <summary>
        /// Deletes the selected category after a Yes/No confirmation. In single-layer mode it
        /// returns true only when the deletion succeeded. In the other mode the result comes from
        /// the first MultiLayerCategoryGrid child, or is false when there is none.
        /// </summary>
        public bool DeleteItem()
        {
            if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
            {
                // Sync work is paused for the confirmation and the deletion, and resumed before
                // either return.
                WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_STOP);
                if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCurrProject() != null)
                {
                    int index = GoogleListBox.SelectedIndex;
                    if (index >= 0)
                    {
                        string strMessage = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 1);
                        // Declining the confirmation falls through to the resume and returns
                        // false.
                        if (WSSystem.GetSystem().ShowMessageBox(strMessage, MessageBoxButton.YesNo, null, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            Guid DBGUID = WSSystem.GetSystem().GetCurrProject().DBID;
                            // The tree is re-fetched before each delete rather than using the
                            // cached m_GoogleTree, and the fresh tree replaces the cached one.
                            WSResult result = WSSystem.GetSystem().GetDB().GetDBTree(DBGUID, (int)WSSystem.GetSystem().GetDefaultLabel(), out m_GoogleTree);
                            if (result.Success && m_GoogleTree != null)
                            {
                                // The button at the ListBox's SelectedIndex supplies the category
                                // ID. This relies on the collection and the list sharing the same
                                // order.
                                WSResult deleteResult = m_GoogleTree.DeleteCategory(m_GoogleCategoryCollection[index].CategoryID, (int)WSSystem.GetSystem().GetDefaultLabel());
                                if (!deleteResult.Success)
                                {
                                    WSSystem.GetSystem().ShowMessageBox(deleteResult.RetMsg, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                                }
                                else
                                {
                                    // Selection fix-up after removal. Example: with six entries,
                                    // where index 5 is the all-contacts entry, deleting index 4
                                    // leaves five entries. Index 4 is now the last entry, so 4 >=
                                    // 5 - 1 holds and the selection moves to index 3, the entry
                                    // above the deleted one.
                                    m_GoogleCategoryCollection.Remove(m_GoogleCategoryCollection[index]);
                                    if (index >= m_GoogleCategoryCollection.Count - 1)
                                        GoogleListBox.SelectedIndex = m_GoogleCategoryCollection.Count - 2;
                                    // All counts are then refreshed through
                                    // UpdateAllCategoryNumber.
                                    UpdateAllCategoryNumber();
                                    WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
                                    return true;
                                }
                            }
                        }
                    }
                }
                WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
                return false;
            }
            else
            {
                // Only the first MultiLayerCategoryGrid is asked, and its DeleteCategory result is
                // returned directly.
                foreach (object o in CategoryUpGrid.Children)
                {
                    if (o is MultiLayerCategoryGrid)
                    {
                        MultiLayerCategoryGrid layerGrid = o as MultiLayerCategoryGrid;
                        return layerGrid.DeleteCategory();
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Callback handed to CategoryThread as a ReturnGetCategory. It does not touch the UI
        /// itself; it packs its arguments and queues UpdateNumber on GoogleListBox's dispatcher, so
        /// the call can come from a worker thread.
        /// </summary>
        public void GetCategoryDelegate(WCLabelID LabelID, string CategoryID, int number, string CategoryName,
            WCategoryPanel.CategroyAction action, bool bSort)
        {
            object[] args = new object[] { LabelID, CategoryID, number, CategoryName, action, bSort };
            // BeginInvoke returns at once. Queued results are applied in the order they were
            // queued, on the thread that owns the list.
            GoogleListBox.Dispatcher.BeginInvoke(new UpdateDelegate(UpdateNumber), args);
        }

        /// <summary>
        /// Subscribes the panel to system events and builds the category view for the current
        /// project: the flat button list in single-layer mode, or a fresh MultiLayerCategoryGrid
        /// otherwise. It then reads the recycle-bin count and sets the initial selection. It
        /// returns the GetDBTree result in single-layer mode. In the other mode the result stays
        /// unsuccessful even when the grid loads.
        /// </summary>
        public WSResult InitialCategory()
        {
            WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "InitialCategory start");
            if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCurrProject() != null)
            {
                if (WSSystem.GetSystem().GetEvent() != null)
                {
                    // Except for OnGetCard below, each handler is removed before it is added.
                    // Repeated calls therefore keep a single subscription for those events.
                    WSSystem.GetSystem().GetEvent().OnSelectRecycleBin -= new WSEvent.EventSelectRecycleBin(WCategoryPanel_OnSelectRecycleBin);
                    WSSystem.GetSystem().GetEvent().OnSelectRecycleBin += new WSEvent.EventSelectRecycleBin(WCategoryPanel_OnSelectRecycleBin);
                    WSSystem.GetSystem().GetEvent().OnRestoreRecycleBin -= new WSEvent.EventRestoreRecycleBin(WCategoryPanel_OnRestoreRecycleBin);
                    WSSystem.GetSystem().GetEvent().OnRestoreRecycleBin += new WSEvent.EventRestoreRecycleBin(WCategoryPanel_OnRestoreRecycleBin);
                    WSSystem.GetSystem().GetEvent().OnCleanRecycleBin -= new WSEvent.EventCleanRecycleBin(WCategoryPanel_OnCleanRecycleBin);
                    WSSystem.GetSystem().GetEvent().OnCleanRecycleBin += new WSEvent.EventCleanRecycleBin(WCategoryPanel_OnCleanRecycleBin);
                    WSSystem.GetSystem().GetEvent().OnUpdateAllCategoryNumber -= new EventHandler(WCategoryPanel_OnUpdateAllCategoryNumber);
                    WSSystem.GetSystem().GetEvent().OnUpdateAllCategoryNumber += new EventHandler(WCategoryPanel_OnUpdateAllCategoryNumber);
                    WSSystem.GetSystem().GetEvent().OnUpdateCategoryNumber -= new WSEvent.EventUpdateCategoryCount(WCategoryPanel_OnUpdateCategoryNumber);
                    WSSystem.GetSystem().GetEvent().OnUpdateCategoryNumber += new WSEvent.EventUpdateCategoryCount(WCategoryPanel_OnUpdateCategoryNumber);
                    WSSystem.GetSystem().GetEvent().OnCardInserted -= new WSEvent.EventCard(WCategoryPanel_OnCardInserted);
                    WSSystem.GetSystem().GetEvent().OnCardInserted += new WSEvent.EventCard(WCategoryPanel_OnCardInserted);
                    WSSystem.GetSystem().GetEvent().OnViewModeSwitch -= new WSEvent.EventSwitchModeChange(WCategoryPanel_OnViewModeSwitch);
                    WSSystem.GetSystem().GetEvent().OnViewModeSwitch += new WSEvent.EventSwitchModeChange(WCategoryPanel_OnViewModeSwitch);
                    WSSystem.GetSystem().GetEvent().OnGoogleSettingModify -= new EventHandler(WCategoryPanel_OnGoogleSettingModify);
                    WSSystem.GetSystem().GetEvent().OnGoogleSettingModify += new EventHandler(WCategoryPanel_OnGoogleSettingModify);
                    WSSystem.GetSystem().GetEvent().OnSearchDB -= new WSEvent.EventSearchDB(WCategoryPanel_OnSearchDB);
                    WSSystem.GetSystem().GetEvent().OnSearchDB += new WSEvent.EventSearchDB(WCategoryPanel_OnSearchDB);
                    WSSystem.GetSystem().GetEvent().OnGeneralOptionModify -= new EventHandler(WCategoryPanel_OnGeneralOptionModify);
                    WSSystem.GetSystem().GetEvent().OnGeneralOptionModify += new EventHandler(WCategoryPanel_OnGeneralOptionModify);
                    WSSystem.GetSystem().GetEvent().OnCurrProjectChange -= new WSEvent.EventProjectChange(WCategoryPanel_OnCurrProjectChange);
                    WSSystem.GetSystem().GetEvent().OnCurrProjectChange += new WSEvent.EventProjectChange(WCategoryPanel_OnCurrProjectChange);
                    WSSystem.GetSystem().GetEvent().OnIndexChange -= new WSEvent.EventIndexChange(WCategoryPanel_OnIndexChange);
                    WSSystem.GetSystem().GetEvent().OnIndexChange += new WSEvent.EventIndexChange(WCategoryPanel_OnIndexChange);
                    WSSystem.GetSystem().GetEvent().OnShowDuplicatedResult -= new WSEvent.EventShowDuplicatedResult(WCategoryPanel_OnShowDuplicatedResult);
                    WSSystem.GetSystem().GetEvent().OnShowDuplicatedResult += new WSEvent.EventShowDuplicatedResult(WCategoryPanel_OnShowDuplicatedResult);
                    WSSystem.GetSystem().GetEvent().OnCategoryChange -= new WSEvent.EventCategoryChange(WCategoryPanel_OnCategoryChange);
                    WSSystem.GetSystem().GetEvent().OnCategoryChange += new WSEvent.EventCategoryChange(WCategoryPanel_OnCategoryChange);
                    WSSystem.GetSystem().GetEvent().OnUpdateCategoryCount -= new WSEvent.EventUpdateTreeCount(WCategoryPanel_OnUpdateCategoryCount);
                    WSSystem.GetSystem().GetEvent().OnUpdateCategoryCount += new WSEvent.EventUpdateTreeCount(WCategoryPanel_OnUpdateCategoryCount);
                    WSSystem.GetSystem().GetEvent().OnGetCard += new WSEvent.EventGetCard(WCategoryPanel_OnGetCard);
                }
                // The font size is read here and again after the checks below; both reads take the
                // same project setting.
                m_FontSize = WSSystem.GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
            }
            WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "init event");

            // Each missing dependency returns its own failed WSResult without touching the list.
            if (WSSystem.GetSystem() == null)
            {
                WSResult failResult = new WSResult();
                failResult.Success = false;
                failResult.RetCode = 23;
                failResult.RetMsg = "GetSystem() failed.";
                return failResult;
            }
            if (WSSystem.GetSystem().GetCurrProject() == null)
            {
                WSResult failResult = new WSResult();
                failResult.Success = false;
                failResult.RetCode = 24;
                failResult.RetMsg = "GetCurrProject() failed.";
                return failResult;
            }
            if (WSSystem.GetSystem().GetDB() == null)
            {
                WSResult failResult = new WSResult();
                failResult.Success = false;
                failResult.RetCode = 5;
                failResult.RetMsg = "GetDB() failed.";
                return failResult;
            }

            m_FontSize = WSSystem.GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;

            WDisplayCard displayCard = WSSystem.GetSystem().GetDisplayCard();
            Guid DBGUID = WSSystem.GetSystem().GetCurrProject().DBID;

            // The list is emptied before the mode is known, so in multi-layer mode it stays empty.
            m_GoogleCategoryCollection.Clear();
            WSResult result = new WSResult();
            result.Success = false;

            if (WSSystem.GetSystem().GetDB() != null)
            {
                try
                {
                    WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "Get DB");
                    if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                    {
                        // GoogleListBox is re-added as the only child of CategoryUpGrid, replacing
                        // any MultiLayerCategoryGrid left from the other mode.
                        CategoryUpGrid.Children.Clear();
                        CategoryUpGrid.Children.Add(GoogleListBox);
                        // Tree for the current project database and the default label. It is kept
                        // in m_GoogleTree for later adds, renames and reconnect checks.
                        result = WSSystem.GetSystem().GetDB().GetDBTree(DBGUID, (int)WSSystem.GetSystem().GetDefaultLabel(), out m_GoogleTree);
                        WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "Get DBTree OK");
                        List<WCategoryButton> vButton = new List<WCategoryButton>();
                        List<WCategoryButton> vButtonSpecial = new List<WCategoryButton>();

                        if (result.Success == true && m_GoogleTree != null)
                        {
                            if (m_GoogleTree.Nodes.Count > 0)
                            {
                                WCategoryButton unfiledBtn = null;
                                WCategoryButton recyleBtn = null;
                                // The favorite entry is built first, so it takes index 0. Its
                                // count is the number of cards that are not deleted, are on the
                                // default label, and have value 0 in the Favorite field.
                                WCategoryButton favoriteBtn = new WCategoryButton();
                                favoriteBtn.CategoryID = WCSpecCategory.ToSpecString(WCSpecCategory.spec_favorite);
                                favoriteBtn.CategoryName = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 25); // "My Contacts";
                                int iFavoriteCount = 0;
                                // The count query text is built from the default label number and
                                // the Favorite field ID. The same text is rebuilt in
                                // ReloadLocalCategory, UpdateMyFavorite and SortGoogleCategory, so
                                // a change to the favorite rule must be made in all four.
                                QueryCondiction qcFavorite = new QueryCondiction("Select count(*) From CardView Where bDelete = "
                                                                            + "0 and "
                                                                            + " LabelID = '"
                                                                            + ((int)WSSystem.GetSystem().GetDefaultLabel()).ToString()
                                                                            + "' and FieldID = '"
                                                                            + ((int)WCFieldID.Favorite).ToString()
                                                                            + "' and Value = '0';");
                                WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "Get Favorite number");
                                WSSystem.GetSystem().GetDB().GetCardNumber(DBGUID, qcFavorite, out iFavoriteCount);
                                WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "Get Favorite number OK");
                                favoriteBtn.Count = iFavoriteCount;
                                favoriteBtn.FontBrush = System.Windows.Media.Brushes.Gray;
                                favoriteBtn.IsSelected = false;
                                favoriteBtn.TheImg.Source = new BitmapImage(new Uri("pack://application:,,,/WSACategory;component/Images/MyFavorites16X16.png", UriKind.Absolute));
                                m_GoogleCategoryCollection.Add(favoriteBtn);
                                WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "loop Nodes");
                                // Only the top-level node named by the root ID becomes a root
                                // button, which is pre-selected. Children of every top-level node
                                // are turned into buttons.
                                foreach (TreeNode node in m_GoogleTree.Nodes)
                                {
                                    if (node.Name == WCSpecCategory.ConvertID2String(WCSpecCategory.spec_root))
                                    {
                                        int iRootCount = 0;
                                        WSSystem.GetSystem().GetDB().GetCardNumber(DBGUID,
                                                                    (int)WSSystem.GetSystem().GetDefaultLabel(), node.Name, ref iRootCount);
                                        WCategoryButton rootBtn = new WCategoryButton();
                                        rootBtn.CategoryName = node.Text;
                                        rootBtn.CategoryID = node.Name;
                                        rootBtn.Count = iRootCount;
                                        rootBtn.LabelID = WSSystem.GetSystem().GetDefaultLabel();
                                        rootBtn.IsSelected = true;
                                        m_GoogleCategoryCollection.Add(rootBtn);
                                    }
                                    WCategoryButton aButton = null;
                                    // Each child gets its card count from its own GetCardNumber
                                    // call, so building the list costs one count query per
                                    // category.
                                    foreach (TreeNode childNode in node.Nodes)
                                    {
                                        int iChildCount = 0;
                                        WSSystem.GetSystem().GetDB().GetCardNumber(DBGUID,
                                                                    (int)WSSystem.GetSystem().GetDefaultLabel(), childNode.Name, ref iChildCount);
                                        aButton = new WCategoryButton();
                                        aButton.Count = iChildCount;
                                        aButton.gLeft.Width = 20;
                                        aButton.CategoryName = childNode.Text;
                                        aButton.CategoryID = childNode.Name;
                                        aButton.LabelID = WSSystem.GetSystem().GetDefaultLabel();
                                        // Default categories are split three ways. Recycle is held
                                        // in recyleBtn, unfiled is held to be appended after the
                                        // user categories, and any other default goes to
                                        // vButtonSpecial with a gray brush. Non-default categories
                                        // go to vButton for sorting.
                                        if (WCSpecCategory.IsDefaultCategory(aButton.CategoryID))
                                        {
                                            if (!WCSpecCategory.IsRecycle(aButton.CategoryID) && !WCSpecCategory.IsUnFiled(aButton.CategoryID))
                                            {
                                                aButton.FontBrush = System.Windows.Media.Brushes.Gray;
                                                vButtonSpecial.Add(aButton);
                                            }
                                            if (WCSpecCategory.IsRecycle(aButton.CategoryID))
                                            {
                                                // The recycle button gets a zero-width left column,
                                                // unlike the other child buttons.
                                                recyleBtn = aButton;
                                                recyleBtn.gLeft.Width = 0;
                                            }
                                            else if (WCSpecCategory.IsUnFiled(aButton.CategoryID))
                                            {
                                                aButton.FontBrush = System.Windows.Media.Brushes.Gray;
                                                unfiledBtn = aButton;
                                            }
                                        }
                                        else
                                        {
                                            vButton.Add(aButton);
                                        }
                                    }
                                }
                                WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "loop Nodes OK");
                                List<Category> vCateLocal = new List<Category>();

                                // User categories are ordered by WCategoryButton's own comparison.
                                vButton.Sort();
                                // Special categories are listed only for the retail product, in
                                // the fixed order blacklist, blockedlist, sent, invalid. Each loop
                                // takes the first button with that ID and also records it in
                                // vCateLocal. SortGoogleCategory uses the same order.
                                if (WSProduct.GetProductType() == ProductType.PT_WCRETAIL)
                                {
                                    foreach (WCategoryButton button in vButtonSpecial)
                                    {
                                        if (button.CategoryID == WCSpecCategory.ToSpecString(WCSpecCategory.spec_blacklist))
                                        {
                                            m_GoogleCategoryCollection.Add(button);
                                            Category cate = new Category();
                                            cate.CategoryID = button.CategoryID;
                                            cate.CategoryName = button.CategoryName;
                                            vCateLocal.Add(cate);
                                            break;
                                        }
                                    }
                                    foreach (WCategoryButton button in vButtonSpecial)
                                    {
                                        if (button.CategoryID == WCSpecCategory.ToSpecString(WCSpecCategory.spec_blockedlist))
                                        {
                                            m_GoogleCategoryCollection.Add(button);
                                            Category cate = new Category();
                                            cate.CategoryID = button.CategoryID;
                                            cate.CategoryName = button.CategoryName;
                                            vCateLocal.Add(cate);
                                            break;
                                        }
                                    }
                                    foreach (WCategoryButton button in vButtonSpecial)
                                    {
                                        if (button.CategoryID == WCSpecCategory.ToSpecString(WCSpecCategory.spec_sent))
                                        {
                                            m_GoogleCategoryCollection.Add(button);
                                            Category cate = new Category();
                                            cate.CategoryID = button.CategoryID;
                                            cate.CategoryName = button.CategoryName;
                                            vCateLocal.Add(cate);
                                            break;
                                        }
                                    }
                                    foreach (WCategoryButton button in vButtonSpecial)
                                    {
                                        if (button.CategoryID == WCSpecCategory.ToSpecString(WCSpecCategory.spec_invalid))
                                        {
                                            m_GoogleCategoryCollection.Add(button);
                                            Category cate = new Category();
                                            cate.CategoryID = button.CategoryID;
                                            cate.CategoryName = button.CategoryName;
                                            vCateLocal.Add(cate);
                                            break;
                                        }
                                    }
                                }
                                WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "add spical nodes");
                                // User categories follow the specials. Each is also recorded in
                                // vCateLocal by ID and name only.
                                foreach (WCategoryButton button in vButton)
                                {
                                    m_GoogleCategoryCollection.Add(button);
                                    Category cate = new Category();
                                    cate.CategoryID = button.CategoryID;
                                    cate.CategoryName = button.CategoryName;
                                    vCateLocal.Add(cate);
                                }
                                // Unfiled is placed after all user categories when the tree has
                                // one.
                                if (unfiledBtn != null)
                                {
                                    m_GoogleCategoryCollection.Add(unfiledBtn);
                                    Category cate = new Category();
                                    cate.CategoryID = unfiledBtn.CategoryID;
                                    cate.CategoryName = unfiledBtn.CategoryName;
                                    vCateLocal.Add(cate);
                                }
                                // vCateLocal holds the categories in display order, without the
                                // favorite, root, recycle and all-contacts entries. It replaces
                                // CardCollection's local category list.
                                WSSystem.GetSystem().GetGlobalObj().CardCollection.SetLocalCategory(vCateLocal);
                            }

                            // All-contacts entry with the spec_uncheck ID. It is appended whenever
                            // GetDBTree succeeded, even for an empty tree, and stays the last
                            // entry, which AddItem and DeleteItem rely on. Its count is the
                            // non-deleted cards on the default label whose Status field is 0.
                            WCategoryButton allContactBtn = new WCategoryButton();
                            allContactBtn.CategoryID = WCSpecCategory.ToSpecString(WCSpecCategory.spec_uncheck);
                            allContactBtn.CategoryName = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 23); // "All Contacts";
                            int iAllCount = 0;
                            QueryCondiction qcAllContact = new QueryCondiction("Select count(*) From CardView Where bDelete = "
                                                                        + "0 and "
                                                                        + " LabelID = '"
                                                                        + ((int)WSSystem.GetSystem().GetDefaultLabel()).ToString()
                                                                        + "' and FieldID = '"
                                                                        + ((int)WCFieldID.Status).ToString()
                                                                        + "' and Value = '0';");
                            WSSystem.GetSystem().GetDB().GetCardNumber(DBGUID, qcAllContact, out iAllCount);
                            allContactBtn.Count = iAllCount;
                            allContactBtn.FontBrush = System.Windows.Media.Brushes.Gray;
                            allContactBtn.IsSelected = false;
                            allContactBtn.TheImg.Source = new BitmapImage(new Uri("pack://application:,,,/WSACategory;component/Images/Info-Not-Verify未確認16X16.png", UriKind.Absolute));
                            allContactBtn.FontSize = m_FontSize;
                            m_GoogleCategoryCollection.Add(allContactBtn);
                        }
                    }
                    else
                    {
                        // In multi-layer mode a new grid replaces whatever CategoryUpGrid held.
                        // Drops on the grid go to GoogleListBox_Drop, and the grid then loads
                        // itself.
                        CategoryUpGrid.Children.Clear();
                        MultiLayerCategoryGrid layerGrid = new MultiLayerCategoryGrid();
                        layerGrid.Drop += new DragEventHandler(GoogleListBox_Drop);
                        CategoryUpGrid.Children.Add(layerGrid);
                        layerGrid.initialCategory();
                    }

                    #region deal with recycle bin
                    // Recycle count, run in both modes: rows in Contact marked deleted on the
                    // default label. The result is stored in RecycleBin_Count and
                    // CardCollection.RecycleCount. It is shown on the Bin as the localized label
                    // followed by the count in parentheses, for example "(3)" for three deleted
                    // cards.
                    int iRecycleCount = 0;
                    QueryCondiction qcRecycleBin = new QueryCondiction("Select count(*) From Contact Where bDelete = "
                                                                + "1 and "
                                                                + " LabelID = '"
                                                                + ((int)WSSystem.GetSystem().GetDefaultLabel()).ToString()
                                                                + "' ");

                    WSSystem.GetSystem().GetDB().GetCardNumber(DBGUID, qcRecycleBin, out iRecycleCount);
                    RecycleBin_Count = iRecycleCount;
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.RecycleCount = iRecycleCount;
                    string szRecycleCount = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 16);
                    Bin.Content = szRecycleCount + " (" + iRecycleCount.ToString() + ")";
                    #endregion end deal with recycle bin
                }
                catch (Exception error)
                {
                    // Any exception from the database calls or the list building is only logged.
                    // The method still goes on to restore the selection and returns whatever
                    // result was reached.
                    WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.ERROR, error.Message);
                }
            }
            else
            {
                WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "GetDB() null");
            }

            List<WCLabelID> vLabels = new List<WCLabelID>();
            if (WSSystem.GetSystem().GetCurrProject().GetProjectSetting().IsLabelDisplayed(WCLabelID.LABEL_LOCAL))
                vLabels.Add(WCLabelID.LABEL_LOCAL);
            if (WSSystem.GetSystem().GetCurrProject().GetProjectSetting().IsLabelDisplayed(WCLabelID.LABEL_GOOGLE))
                vLabels.Add(WCLabelID.LABEL_GOOGLE);

            if (GoogleListBox != null)
            {
                // Restores the last category saved in the "SelectCategoryID" project setting. A
                // matching entry is selected; when the ID is not in the list, the first entry is
                // selected; when no ID was saved, the root is selected.
                string szCategoryID = "";
                GetLastCategoryID(ref szCategoryID);
                if (!string.IsNullOrEmpty(szCategoryID))
                {
                    int iIndex = 0;
                    bool bFound = false;
                    foreach (WCategoryButton btn in m_GoogleCategoryCollection)
                    {
                        if (btn.CategoryID == szCategoryID)
                        {
                            // Setting -1 first makes SelectionChanged fire even when the same
                            // index was already selected, so the category query starts again for
                            // the rebuilt list.
                            GoogleListBox.SelectedIndex = -1;
                            GoogleListBox.SelectedIndex = iIndex;
                            bFound = true;
                            break;
                        }
                        iIndex++;
                    }
                    if (!bFound)
                    {
                        GoogleListBox.SelectedIndex = -1;
                        GoogleListBox.SelectedIndex = 0;
                    }
                }
                else
                {
                    // With no saved ID, the root entry is selected by the same -1 then index
                    // pattern.
                    int iIndex = 0;
                    foreach (WCategoryButton btn in m_GoogleCategoryCollection)
                    {
                        if (WCSpecCategory.IsRoot(btn.CategoryID))
                        {
                            GoogleListBox.SelectedIndex = -1;
                            GoogleListBox.SelectedIndex = iIndex;
                            break;
                        }
                        iIndex++;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// In single-layer mode, starts renaming the selected category, but only when the current
        /// category is not a default one. The other mode hands the edit to each
        /// MultiLayerCategoryGrid child.
        /// </summary>
        public void ModifyItem()
        {
            if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
            {
                // Sync work paused here is resumed at the end of WCategoryPanel_OnLostEdit, which
                // the edited button raises when editing ends.
                WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_STOP);
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory() != null)
                {
                    // Default categories are not renamed, and with no current category nothing
                    // happens.
                    if (!WCSpecCategory.IsDefaultCategory(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID))
                    {
                        int index = GoogleListBox.SelectedIndex;
                        if (index >= 0)
                        {
                            m_GoogleCategoryCollection[index].OnLostEdit += new WCategoryButton.EventLostEdit(WCategoryPanel_OnLostEdit);
                            m_GoogleCategoryCollection[index].SetEdit(m_GoogleCategoryCollection[index].CategoryName, false);
                        }
                    }
                }
            }
            else
            {
                if (CategoryUpGrid.Children != null)
                {
                    foreach (object o in CategoryUpGrid.Children)
                    {
                        if (o is MultiLayerCategoryGrid)
                        {
                            MultiLayerCategoryGrid layerGrid = o as MultiLayerCategoryGrid;
                            layerGrid.EditItem();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends the given buttons after the existing entries, with no sorting or duplicate
        /// check. A null list is ignored.
        /// </summary>
        public void SetGoogleElement(List<WCategoryButton> vButton)
        {
            if (vButton != null)
            {
                foreach (WCategoryButton button in vButton)
                {
                    m_GoogleCategoryCollection.Add(button);
                }
            }
        }

        /// <summary>
        /// Refreshes every count. In single-layer mode a CategoryThread computes the counts for all
        /// listed IDs except recycle and all-contacts. Those two come from UpdateRecycle and
        /// UpdateUncheck, which are queued together with UpdateMyFavorite. Multi-layer mode reloads
        /// each grid's tree and refreshes the Bin count.
        /// </summary>
        public void UpdateAllCategoryNumber()
        {
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetDB() == null)
                    return;

                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    Guid DBGUID = WSSystem.GetSystem().GetCurrProject().DBID;
                    if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                    {
                        CategoryThread thread = new CategoryThread();
                        List<string> vCategoryID = new List<string>();
                        // Reads GoogleListBox.Items, so this must run on the UI thread. The event
                        // handlers in this class reach it through Dispatcher.BeginInvoke.
                        foreach (WCategoryButton button in GoogleListBox.Items)
                        {
                            if (!WCSpecCategory.IsRecycle(button.CategoryID) && !WCSpecCategory.IsUnCheck(button.CategoryID))
                                vCategoryID.Add(button.CategoryID);
                        }
                        WCTreeView tree = null;
                        WSResult result = WSSystem.GetSystem().GetDB().GetDBTree(DBGUID, (int)WSSystem.GetSystem().GetDefaultLabel(), out tree);
                        if (result.Success && tree != null)
                        {
                            // The thread gets its own tree from GetDBTree rather than
                            // m_GoogleTree, and reports through GetCategoryDelegate.
                            thread.SetThreadVarible(DBGUID, ref tree, WSSystem.GetSystem().GetDefaultLabel(), vCategoryID, new ReturnGetCategory(GetCategoryDelegate));
                            thread.start();
                        }
                        else
                        {
                            WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, result.RetMsg);
                        }
                        // These three are queued on the dispatcher independently of the thread.
                        // The Bin, all-contacts and favorite counts can therefore change before
                        // the thread's results arrive.
                        GoogleListBox.Dispatcher.BeginInvoke(new UpdateCategoryDelegate(UpdateRecycle));
                        GoogleListBox.Dispatcher.BeginInvoke(new UpdateCategoryDelegate(UpdateUncheck));
                        GoogleListBox.Dispatcher.BeginInvoke(new UpdateCategoryDelegate(UpdateMyFavorite));
                    }
                    else
                    {
                        // In multi-layer mode each grid reloads its tree; only the Bin count is
                        // refreshed here.
                        foreach (object o in CategoryUpGrid.Children)
                        {
                            if (o is MultiLayerCategoryGrid)
                            {
                                MultiLayerCategoryGrid layerGrid = o as MultiLayerCategoryGrid;
                                layerGrid.ReloadCategoryTree();
                            }
                        }
                        GoogleListBox.Dispatcher.BeginInvoke(new UpdateCategoryDelegate(UpdateRecycle));
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes counts only for the changed categories. A background CategoryThread runs when
        /// more than one ID is given or when the recycle ID is among them. Example: ["A"] starts no
        /// thread and refreshes nothing, while ["A", "B"] refreshes both. The favorite,
        /// all-contacts and recycle IDs each also trigger their own recount below.
        /// </summary>
        public void UpdateCategoryNumber(List<string> vCategoryID)
        {
            if (vCategoryID != null && vCategoryID.Count > 0)
            {
                if (vCategoryID.Count > 1 || vCategoryID.Contains(WCSpecCategory.ConvertID2String(WCSpecCategory.spec_recycle)))
                {
                    if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCurrProject() != null)
                    {
                        Guid DBGUID = WSSystem.GetSystem().GetCurrProject().DBID;
                        CategoryThread thread = new CategoryThread();
                        WCTreeView tree = null;
                        WSResult result = WSSystem.GetSystem().GetDB().GetDBTree(DBGUID, (int)WSSystem.GetSystem().GetDefaultLabel(), out tree);
                        if (result.Success && tree != null)
                        {
                            thread.SetThreadVarible(DBGUID, ref tree, WSSystem.GetSystem().GetDefaultLabel(), vCategoryID, new ReturnGetCategory(GetCategoryDelegate));
                            thread.start();
                        }
                    }
                }

                // All-contacts is recounted by UpdateUncheck in single-layer mode, or by each
                // grid's UpdateUnCheckNumber otherwise.
                if (vCategoryID.Contains(WCSpecCategory.ConvertID2String(WCSpecCategory.spec_uncheck)))
                {
                    if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                        GoogleListBox.Dispatcher.BeginInvoke(new UpdateCategoryDelegate(UpdateUncheck));
                    else
                    {
                        foreach (object o in CategoryUpGrid.Children)
                        {
                            if (o is MultiLayerCategoryGrid)
                            {
                                MultiLayerCategoryGrid layerGrid = o as MultiLayerCategoryGrid;
                                layerGrid.UpdateUnCheckNumber();
                            }
                        }
                    }
                }

                if (vCategoryID.Contains(WCSpecCategory.ConvertID2String(WCSpecCategory.spec_favorite)))
                {
                    if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                        GoogleListBox.Dispatcher.BeginInvoke(new UpdateCategoryDelegate(UpdateMyFavorite));
                    else
                    {
                        foreach (object o in CategoryUpGrid.Children)
                        {
                            if (o is MultiLayerCategoryGrid)
                            {
                                MultiLayerCategoryGrid layerGrid = o as MultiLayerCategoryGrid;
                                layerGrid.UpdateMyFavoriteNumber();
                            }
                        }
                    }
                }

                // Recycle is refreshed in both modes, since the Bin belongs to this panel.
                if (vCategoryID.Contains(WCSpecCategory.ConvertID2String(WCSpecCategory.spec_recycle)))
                {
                    GoogleListBox.Dispatcher.BeginInvoke(new UpdateCategoryDelegate(UpdateRecycle));
                }
            }
        }

        /// <summary>
        /// In single-layer mode, recounts the favorite entry with the same query InitialCategory
        /// uses. The result goes to the first button whose ID IsFavorite. Multi-layer mode asks
        /// each grid.
        /// </summary>
        public void UpdateMyFavorite()
        {
            if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
            {
                int iFavoriteCount = 0;
                if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCurrProject() != null)
                {
                    Guid DBGUID = WSSystem.GetSystem().GetCurrProject().DBID;
                    QueryCondiction qcFavorite = new QueryCondiction("Select count(*) From CardView Where bDelete = "
                                                                + "0 and "
                                                                + " LabelID = '"
                                                                + ((int)WSSystem.GetSystem().GetDefaultLabel()).ToString()
                                                                + "' and FieldID = '"
                                                                + ((int)WCFieldID.Favorite).ToString()
                                                                + "' and Value = '0';");
                    if (WSSystem.GetSystem().GetDB() != null)
                    {
                        WSSystem.GetSystem().GetDB().GetCardNumber(DBGUID, qcFavorite, out iFavoriteCount);
                        // Only the first favorite button is updated.
                        foreach (WCategoryButton btn in m_GoogleCategoryCollection)
                        {
                            if (WCSpecCategory.IsFavorite(btn.CategoryID))
                            {
                                btn.Count = iFavoriteCount;
                                break;
                            }
                        }
                    }
                    else
                    {
                        WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "GetDB() null");
                    }
                }
            }
            else
            {
                foreach (object o in CategoryUpGrid.Children)
                {
                    if (o is MultiLayerCategoryGrid)
                    {
                        MultiLayerCategoryGrid layerGrid = o as MultiLayerCategoryGrid;
                        layerGrid.UpdateMyFavoriteNumber();
                    }
                }
            }
        }

        /// <summary>
        /// Applies one count result on the UI thread. With bSort the list is only re-sorted. An
        /// update sets the count, and the name unless the category is a default one, on the
        /// matching button, or appends a new button when none matches. A delete removes a
        /// non-default button. Both actions keep CardCollection's local category list in step.
        /// Multi-layer mode forwards only updates.
        /// </summary>
        public void UpdateNumber(WCLabelID LabelID, string CategoryID, int number, string CategoryName,
            WCategoryPanel.CategroyAction action, bool bSort)
        {
            if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
            {
                // A sort request ignores the other arguments.
                if (bSort)
                {
                    SortGoogleCategory();
                }
                else
                {
                    ObservableCollection<WCategoryButton> vCate = m_GoogleCategoryCollection;
                    if (vCate != null)
                    {
                        if (action == CategroyAction.UpdateCategory_Action)
                        {
                            int iIndex = 0;
                            bool bFound = false;
                            foreach (WCategoryButton btn in vCate)
                            {
                                // Matching is by category ID. Default categories keep their
                                // localized names and only take the new count.
                                if (btn.CategoryID == CategoryID)
                                {
                                    vCate[iIndex].Count = number;
                                    if (!WCSpecCategory.IsDefaultCategory(CategoryID))
                                        btn.CategoryName = CategoryName;
                                    bFound = true;
                                    break;
                                }
                                iIndex++;
                            }
                            if (!bFound)
                            {
                                WCategoryButton button = new WCategoryButton();
                                button.CategoryID = CategoryID;
                                button.Count = number;
                                button.CategoryName = CategoryName;
                                button.LabelID = LabelID;
                                button.gLeft.Width = 20;
                                button.FontSize = m_FontSize;
                                // A reported recycle category is not added as a button. New
                                // buttons are appended after the all-contacts entry and stay there
                                // until SortGoogleCategory reorders the list.
                                if (!WCSpecCategory.IsRecycle(button.CategoryID))
                                {
                                    vCate.Add(button);
                                    List<Category> vLocal = WSSystem.GetSystem().GetGlobalObj().CardCollection.vLocalCategory;
                                    Category cate = new Category();
                                    cate.CategoryID = CategoryID;
                                    cate.CategoryName = CategoryName;
                                    vLocal.Add(cate);
                                    WSSystem.GetSystem().GetGlobalObj().CardCollection.SetLocalCategory(vLocal);
                                }
                            }
                        }
                        else if (action == CategroyAction.DeleteCategory_Action)
                        {
                            foreach (WCategoryButton btn in vCate)
                            {
                                if (btn.CategoryID == CategoryID)
                                {
                                    // Default categories are not removed from the list by a delete
                                    // report, though the loop still stops at them.
                                    if (!WCSpecCategory.IsDefaultCategory(CategoryID))
                                    {
                                        vCate.Remove(btn);
                                        List<Category> vLocal = WSSystem.GetSystem().GetGlobalObj().CardCollection.vLocalCategory;
                                        foreach (Category cate in vLocal)
                                        {
                                            if (cate.CategoryID == CategoryID)
                                            {
                                                // Breaking right after Remove stops the foreach
                                                // before it moves on over the modified list; the
                                                // same holds for the button removal above.
                                                vLocal.Remove(cate);
                                                break;
                                            }
                                        }
                                        WSSystem.GetSystem().GetGlobalObj().CardCollection.SetLocalCategory(vLocal);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (action == CategroyAction.UpdateCategory_Action)
                {
                    foreach (object o in CategoryUpGrid.Children)
                    {
                        if (o is MultiLayerCategoryGrid)
                        {
                            MultiLayerCategoryGrid layerGrid = o as MultiLayerCategoryGrid;
                            layerGrid.UpdateCategoryNumber(CategoryID, number);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recounts deleted cards on the default label and updates RecycleBin_Count,
        /// CardCollection.RecycleCount and the Bin caption, in both modes. It does nothing when no
        /// project is loaded.
        /// </summary>
        public void UpdateRecycle()
        {
            int iRecycleCount = 0;
            if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCurrProject() != null)
            {
                Guid DBGUID = WSSystem.GetSystem().GetCurrProject().DBID;
                QueryCondiction qcRecycleBin = new QueryCondiction("Select count(*) From Contact Where bDelete = "
                                                            + "1 and ( LabelID = '"
                                                            + ((int)WSSystem.GetSystem().GetDefaultLabel()).ToString()
                                                            + "') ");
                if (WSSystem.GetSystem().GetDB() != null)
                {
                    WSSystem.GetSystem().GetDB().GetCardNumber(DBGUID, qcRecycleBin, out iRecycleCount);
                    RecycleBin_Count = iRecycleCount;
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.RecycleCount = iRecycleCount;
                    string szRecycleCount = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 16);
                    Bin.Content = szRecycleCount + " (" + iRecycleCount.ToString() + ")";
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "GetDB() null");
                }
            }
        }

        /// <summary>
        /// Recounts the all-contacts entry: non-deleted cards with Status 0 on the default label.
        /// The count goes to the first button whose ID IsUnCheck. Multi-layer mode asks each grid.
        /// </summary>
        public void UpdateUncheck()
        {
            if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
            {
                int iUncheckCount = 0;
                if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCurrProject() != null)
                {
                    Guid DBGUID = WSSystem.GetSystem().GetCurrProject().DBID;
                    QueryCondiction qcUncheck = new QueryCondiction("Select count(*) From CardView Where bDelete = "
                                                                + "0 and "
                                                                + " LabelID = '"
                                                                + ((int)WSSystem.GetSystem().GetDefaultLabel()).ToString()
                                                                + "' and FieldID = '"
                                                                + ((int)WCFieldID.Status).ToString()
                                                                + "' and Value = '0';");
                    if (WSSystem.GetSystem().GetDB() != null)
                    {
                        WSSystem.GetSystem().GetDB().GetCardNumber(DBGUID, qcUncheck, out iUncheckCount);
                        foreach (WCategoryButton btn in m_GoogleCategoryCollection)
                        {
                            if (WCSpecCategory.IsUnCheck(btn.CategoryID))
                            {
                                btn.Count = iUncheckCount;
                                break;
                            }
                        }
                    }
                    else
                    {
                        WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "GetDB() null");
                    }
                }
            }
            else
            {
                foreach (object o in CategoryUpGrid.Children)
                {
                    if (o is MultiLayerCategoryGrid)
                    {
                        MultiLayerCategoryGrid layerGrid = o as MultiLayerCategoryGrid;
                        layerGrid.UpdateUnCheckNumber();
                    }
                }
            }
        }

        #region "Click function"

        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
            AddItem();
        }

        /// <summary>
        /// Opens the search dialog modally, seeded with the current category ID. Nothing happens
        /// when no category is current.
        /// </summary>
        private void AdvanceSearchItem_Click(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory() != null)
            {
                string currentID = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID;
                SearchDlg dlgSearch = new SearchDlg(currentID);
                dlgSearch.Owner = Window.GetWindow(this);
                dlgSearch.ShowDialog();
            }
        }

        /// <summary>
        /// Asks the command layer for the attachment mail action over the cards in the current
        /// category.
        /// </summary>
        private void AppendItem_Click(object sender, RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSendmail(SendMailType.mailattachment, UI_DataRange.UIDR_InCategory);
        }

        /// <summary>
        /// Restores the Bin caption colour that Bin_DragOver set to aqua.
        /// </summary>
        private void Bin_DragLeave(object sender, DragEventArgs e)
        {
            Bin.Foreground = System.Windows.Media.Brushes.Black;
        }

        /// <summary>
        /// While data in the card format is dragged over the Bin, the recycle category of the
        /// current label becomes CardCollection's mouse-over category.
        /// </summary>
        private void Bin_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("WSCardFormat") || sender == e.Source)
            {
                CateItem test = new CateItem();
                WCLabelID LabelID = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();
                // The recycle ID depends on the current label, so each label has its own recycle
                // category.
                test.ID = WCSpecCategory.ConvertID2String(WCSpecCategory.GetRecycle(LabelID));
                test.Name = Bin.Content.ToString();//"Bin";
                WSSystem.GetSystem().GetGlobalObj().CardCollection.SetMouseOverCategory(test);

                // The caption turns aqua only when the dragged data holds a non-empty card list.
                List<WSCard> vCards = e.Data.GetData("WSCardFormat") as List<WSCard>;
                if (vCards != null)
                {
                    if (vCards.Count > 0)
                    {
                        Bin.Foreground = System.Windows.Media.Brushes.Aqua;
                    }
                }
            }
        }

        /// <summary>
        /// Moves dropped cards into the recycle category of the current label through a modal
        /// ProgressDialog, with sync work paused around it. Afterwards it resets the mouse-over
        /// category and the caption colour.
        /// </summary>
        private void Bin_Drop(object sender, DragEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetGlobalObj() != null)
                {
                    if (e.Data.GetDataPresent("WSCardFormat"))
                    {
                        CateItem currentCategory = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                        List<WSCard> vCards = e.Data.GetData("WSCardFormat") as List<WSCard>;
                        WCLabelID LabelID = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();
                        CateItem test = new CateItem();
                        test.ID = WCSpecCategory.ConvertID2String(WCSpecCategory.GetRecycle(LabelID));
                        test.Name = Bin.Content.ToString(); //"Bin";

                        if (test != null)
                        {
                            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetMoveTargetCate(test);
                            // Dropping while the recycle bin is already the current category moves
                            // nothing.
                            if (!WCSpecCategory.IsRecycle(currentCategory.ID))
                            {
                                WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_STOP);

                                // The dialog receives the card list, the recycle target,
                                // LABEL_ZERO and false. It blocks until it is closed, after which
                                // sync is resumed.
                                ProgressDialog dlgProgress = new ProgressDialog(vCards, test, WCLabelID.LABEL_ZERO, false);
                                dlgProgress.Owner = Window.GetWindow(this);
                                dlgProgress.ShowDialog();

                                WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
                            }
                        }
                    }

                    // The mouse-over category is cleared even when the drop carried no cards.
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.SetMouseOverCategory(null);

                    Bin.Foreground = System.Windows.Media.Brushes.Black;
                }
            }
        }

        /// <summary>
        /// Appends the name of each key pressed while focus is inside CategoryGrid; for example,
        /// "A" then "B" gives "AB". Once the text equals a fixed word, ignoring case, it is shown
        /// in a message box and reset. Any other text keeps growing until the grid loses focus.
        /// </summary>
        private void CategoryGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (CategoryGrid.IsKeyboardFocusWithin)
            {
                m_szSurprise += e.Key.ToString();
                if (m_szSurprise.Equals("tomrevel", StringComparison.CurrentCultureIgnoreCase))
                {
                    WSSystem.GetSystem().ShowMessageBox(m_szSurprise, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                    m_szSurprise = "";
                }
            }
        }

        /// <summary>
        /// Leaving the grid resets the typed text.
        /// </summary>
        private void CategoryGrid_LostFocus(object sender, RoutedEventArgs e)
        {
            m_szSurprise = "";
        }

        /// <summary>
        /// Hands off to the command layer's RunGoogleSetting when a system exists.
        /// </summary>
        private void CategoryLinkButton_Click(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
                WSSystem.GetSystem().GetCommand().RunGoogleSetting();
        }

        private void CategoryUpGrid_GotFocus(object sender, RoutedEventArgs e)
        {
            int i = 0;
        }

        private void CCItem_Click(object sender, RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSendmail(SendMailType.mailcc, UI_DataRange.UIDR_InCategory);
        }

        private void ClearItem_Click(object sender, RoutedEventArgs e)
        {
            ClearRecycleBin();
        }

        #region    v8.7.6.0 [新增] : 清空刪除箱會先詢問回收箱裡現有名片是否也要從雲端刪除 20220803
        /// <summary>
        /// Empties the recycle bin after a Yes/No confirmation. It opens the modal EmptyDialog on
        /// the recycle category ID with a localized title.
        /// </summary>
        private void ClearRecycleBin()
        {
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null && WSSystem.GetSystem().GetGlobalObj() != null)
                {
                    Guid DBID = WSSystem.GetSystem().GetCurrProject().DBID;
                    string szCategory = WCSpecCategory.ConvertID2String(WCSpecCategory.spec_recycle);
                    string strMessage = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 8);
                    if (WSSystem.GetSystem().ShowMessageBox(strMessage, MessageBoxButton.YesNo, null, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        string strTitle = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 7);
                        EmptyDialog EDlg = new EmptyDialog(szCategory, strTitle);
                        EDlg.Owner = Window.GetWindow(this);
                        EDlg.ShowDialog();
                    }
                }
            }

        }
        #endregion    v8.7.6.0 [新增] : 清空刪除箱會先詢問回收箱裡現有名片是否也要從雲端刪除 20220803

        private void ConfidentialItem_Click(object sender, RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSendmail(SendMailType.mailbcc, UI_DataRange.UIDR_InCategory);
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            DeleteItem();
        }

        private void EditItem_Click(object sender, RoutedEventArgs e)
        {
            ModifyItem();
        }

        /// <summary>
        /// Empties the selected list category through EmptyDialog. It indexes the collection with
        /// SelectedIndex, so a selection must exist.
        /// </summary>
        private void EmptyItem_Click(object sender, RoutedEventArgs e)
        {
            string szID = m_GoogleCategoryCollection[GoogleListBox.SelectedIndex].CategoryID;
            EmptyDialog EDlg = new EmptyDialog(szID, "Empty Category");
            EDlg.Owner = Window.GetWindow(this);
            EDlg.ShowDialog();
        }

        #region    v8.6.9.9    20220729 [修改] : 修改 Category 的匯出
        /// <summary>
        /// Asks the command layer to export the cards in the current category.
        /// </summary>
        private void ExportItem_Click(object sender, RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunExportCard(UI_DataRange.UIDR_InCategory);
        }
        #endregion v8.6.9.9    20220729 [修改] : 修改 Category 的匯出

        #region "GetLastCategoryID"

        /// <summary>
        /// Reads the saved "SelectCategoryID" project setting into szCategoryID. The value goes
        /// through an object because GetSettingValue takes it by ref as object. If the read or the
        /// string cast throws, the error is logged and szCategoryID stays empty.
        /// </summary>
        private void GetLastCategoryID(ref string szCategoryID)
        {
            szCategoryID = "";
            object szOut = szCategoryID;

            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    try
                    {
                        WSSystem.GetSystem().GetCurrProject().GetSettingValue("SelectCategoryID", ref szOut);
                        szCategoryID = (string)szOut;
                    }
                    catch (Exception err)
                    {
                        WSSystem.GetSystem().WriteLog("SelectCategoryID", LOG_LEVEL.DEBUG, "Can't get selected CategoryID:" + err.Message);
                    }
                }
            }
        }

        #endregion

        private void GoogleListBox_DragEnter(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// When a drag leaves the list, every button returns to the gray brush and the mouse-over
        /// category is cleared.
        /// </summary>
        private void GoogleListBox_DragLeave(object sender, DragEventArgs e)
        {
            for (int i = 0; i < m_GoogleCategoryCollection.Count; i++)
            {
                if (WCSpecCategory.IsDefaultCategory(m_GoogleCategoryCollection[i].CategoryID))
                {
                    m_GoogleCategoryCollection[i].FontBrush = System.Windows.Media.Brushes.Gray;
                }
                else
                {
                    m_GoogleCategoryCollection[i].FontBrush = System.Windows.Media.Brushes.Gray;
                }
            }
            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetMouseOverCategory(null);
        }

        /// <summary>
        /// Follows the pointer during a card drag. The button under the pointer becomes
        /// CardCollection's mouse-over category, which GoogleListBox_Drop reads as the target. Only
        /// that button is drawn aqua.
        /// </summary>
        private void GoogleListBox_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("WSCardFormat") || sender == e.Source)
            {
                List<WSCard> vCards = e.Data.GetData("WSCardFormat") as List<WSCard>;
                ListBox lb = (ListBox)(sender);
                Point pt = e.GetPosition(lb);
                // Null over empty space or padding; in that case the previous mouse-over category
                // and highlight stay as they were.
                object item = GetObjectDataFromPoint(lb, pt);

                if (item != null)
                {
                    if (item is WCategoryButton)
                    {
                        WCategoryButton catItem = item as WCategoryButton;
                        CateItem nowCate = new CateItem();
                        nowCate.ID = catItem.CategoryID;
                        nowCate.Name = catItem.CategoryName;
                        WSSystem.GetSystem().GetGlobalObj().CardCollection.SetMouseOverCategory(nowCate);

                        // Every other button is returned to gray, so at most one entry is
                        // highlighted.
                        for (int i = 0; i < m_GoogleCategoryCollection.Count; i++)
                        {
                            if (catItem.CategoryID == m_GoogleCategoryCollection[i].CategoryID)
                            {
                                m_GoogleCategoryCollection[i].FontBrush = System.Windows.Media.Brushes.Aqua;
                            }
                            else if (WCSpecCategory.IsDefaultCategory(m_GoogleCategoryCollection[i].CategoryID))
                            {

                                m_GoogleCategoryCollection[i].FontBrush = System.Windows.Media.Brushes.Gray;
                            }
                            else
                            {
                                m_GoogleCategoryCollection[i].FontBrush = System.Windows.Media.Brushes.Gray;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves dropped cards to the category under the pointer. The source is the current
        /// category and the target is the mouse-over category recorded by GoogleListBox_DragOver.
        /// The move runs in a modal ProgressDialog with sync work paused.
        /// </summary>
        private void GoogleListBox_Drop(object sender, DragEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetGlobalObj() != null)
                {
                    if (e.Data.GetDataPresent("WSCardFormat"))
                    {
                        for (int i = 0; i < m_GoogleCategoryCollection.Count; i++)
                        {
                            m_GoogleCategoryCollection[i].FontBrush = System.Windows.Media.Brushes.Gray;
                        }

                        CateItem sourceCategory = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                        List<WSCard> vCards = e.Data.GetData("WSCardFormat") as List<WSCard>;
                        // With no mouse-over category the target is null, and the drop moves
                        // nothing.
                        CateItem targetCategory = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetMouseOverCategory();
                        bool bIsCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
                        bool bIsShiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

                        #region //v8.8.0.2 [新增] : target form Recycle bin to 收件匣,交換名片, uncheck, (不管從 Bin, google 移進來) 都允許右下角的 UI 設定 20230712
                        // Rejected targets. From any source except the recycle bin, drops on the
                        // root, the all-contacts entry, the favorite entry or the source category
                        // itself are ignored. From the recycle bin, only a drop back on the
                        // recycle bin is ignored. These returns leave the mouse-over category set.
                        if (targetCategory != null && sourceCategory != null)
                        {
                            if (!WCSpecCategory.IsRecycle(sourceCategory.ID))
                            {
                                if (WCSpecCategory.IsRoot(targetCategory.ID))
                                {
                                    return;
                                }

                                if (WCSpecCategory.IsUnCheck(targetCategory.ID))
                                {
                                    return;
                                }

                                if (WCSpecCategory.IsFavorite(targetCategory.ID))
                                {
                                    return;
                                }

                                if (targetCategory.ID == sourceCategory.ID)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                if (WCSpecCategory.IsRecycle(targetCategory.ID))
                                    return;
                            }
                        }
                        #endregion end 從 Bin 和從別的地方都允許

                        #region //v8.8.0.0 [新增] : Google Category 加入右下角功能 20230606
                        if (targetCategory != null)
                        {
                            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetMoveTargetCate(targetCategory);
                            // From the swap category, any target except swap itself receives the
                            // move. From any other source, the inbox is the excluded target.
                            if (sourceCategory.ID != WCSpecCategory.ConvertID2String(WCSpecCategory.spec_swap))
                            {
                                if (targetCategory.ID != WCSpecCategory.ConvertID2String(WCSpecCategory.spec_inbox))
                                {
                                    WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_STOP);

                                    ProgressDialog dlgProgress = new ProgressDialog(vCards, targetCategory, WCLabelID.LABEL_ZERO, false);
                                    dlgProgress.Owner = Window.GetWindow(this);
                                    dlgProgress.ShowDialog();

                                    WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
                                }
                            }
                            else
                            {
                                if (targetCategory.ID != WCSpecCategory.ConvertID2String(WCSpecCategory.spec_swap))
                                {
                                    WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_STOP);

                                    ProgressDialog dlgProgress = new ProgressDialog(vCards, targetCategory, WCLabelID.LABEL_ZERO, false);
                                    dlgProgress.Owner = Window.GetWindow(this);
                                    dlgProgress.ShowDialog();

                                    WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
                                }
                            }
                        }
                        #endregion end Google 右下角功能
                    }
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.SetMouseOverCategory(null);
                }
            }
        }

        private void GoogleListBox_GotFocus(object sender, RoutedEventArgs e)
        {
            m_GoogleFocus = true;
        }


        /// <summary>
        /// The Delete key deletes the selected category through DeleteItem, which still asks for
        /// confirmation. Default categories and the category whose name equals a fixed literal are
        /// skipped.
        /// </summary>
        private void GoogleListBox_KeyDown(object sender, KeyEventArgs e)
        {
            if(sender is ListBox)
            {
                if (e.Key == Key.Delete)
                {
                    int index = GoogleListBox.SelectedIndex;
                    if (index < 0)
                        return;

                    string szID = m_GoogleCategoryCollection[index].CategoryID;
                    string szName = m_GoogleCategoryCollection[index].CategoryName;
                    if (!WCSpecCategory.IsDefaultCategory(szID))
                    {
                        if (szName != "Starred in Android")
                            DeleteItem();
                    }
                }
            }  
        }

        /// <summary>
        /// When the list loses focus, the selected button is restyled at the current font size.
        /// Default categories get normal weight and others bold, both in gray, and the count text
        /// size follows.
        /// </summary>
        private void GoogleListBox_LostFocus(object sender, RoutedEventArgs e)
        {
            m_GoogleFocus = false;
            WCategoryButton selButton = GoogleListBox.SelectedItem as WCategoryButton;
            #region    v8.7.6.0 [修改] : Ctrl+ mouse scroll will change Category font size.20220728
            if (selButton != null)
            {
                //v8.7.3.0 [修改] : 修改 Category 對 DPI 125, 150, , 175, 200 顯示的寬度20220623
                selButton.FontSize = m_FontSize;
                if (WCSpecCategory.IsDefaultCategory(selButton.CategoryID, selButton.CategoryName))
                {
                    selButton.FontBrush = System.Windows.Media.Brushes.Gray;
                    selButton.FontWeight = FontWeights.Normal;

                }
                else
                {
                    selButton.FontBrush = System.Windows.Media.Brushes.Gray;
                    selButton.FontWeight = FontWeights.Bold;
                }

                selButton.theCount.FontSize = m_FontSize;
            }
            #endregion v8.7.6.0 [修改] : Ctrl+ mouse scroll will change Category font size.20220728
        }
    
        /// <summary>
        /// A double-click on an item starts renaming it, under the conditions checked below. A
        /// button that cannot be edited is reset with SetNormal instead. A double-click on the
        /// empty scroll area is ignored. Otherwise the selected card ID in CardCollection is
        /// cleared either way.
        /// </summary>
        private void GoogleListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Point pt = e.GetPosition(GoogleListBox);
            UIElement element = GoogleListBox.InputHitTest(pt) as UIElement;

            if (element is ScrollViewer)
            {
                return;
            }
            else
            {
                if (sender is ListBox)
                {
                    ListBox lb = (ListBox)sender;
                    int index = lb.SelectedIndex;
                    if (index < 0)
                        return;
                    // Renaming needs canBeEdit, a non-default category, and a name other than the
                    // fixed literal also checked in GoogleListBox_KeyDown.
                    if (m_GoogleCategoryCollection[index].canBeEdit)
                    {
                        if (!WCSpecCategory.IsDefaultCategory(m_GoogleCategoryCollection[index].CategoryID))
                        {
                            if (m_GoogleCategoryCollection[index].CategoryName != "Starred in Android")
                            {
                                m_GoogleCategoryCollection[index].OnLostEdit += new WCategoryButton.EventLostEdit(WCategoryPanel_OnLostEdit);
                                bool bIsEdit = false;
                                // Only one rename at a time: if any button is already in edit
                                // mode, no second edit starts.
                                foreach (WCategoryButton obj in m_GoogleCategoryCollection)
                                {
                                    if (obj != null)
                                    {
                                        if (obj.IsEdit)
                                        {
                                            bIsEdit = true;
                                            break;
                                        }
                                    }
                                }
                                if (bIsEdit == false)
                                    m_GoogleCategoryCollection[index].SetEdit(m_GoogleCategoryCollection[index].CategoryName, false);
                            }
                        }
                    }
                    else
                    {
                        WCategoryButton theButton = m_GoogleCategoryCollection[index];
                        if (theButton != null)
                            theButton.SetNormal();
                    }

                    CateItem test = new CateItem();
                    test.ID = m_GoogleCategoryCollection[index].CategoryID;
                    test.Name = m_GoogleCategoryCollection[index].CategoryName;

                    // Clears CardCollection's selected card ID after a double-click on an item.
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.szSelectCardID = "";
                }
            }
        }

        /// <summary>
        /// A click on the empty scroll area below the items moves keyboard focus to the list.
        /// </summary>
        private void GoogleListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point pt = e.GetPosition(GoogleListBox);
            UIElement element = GoogleListBox.InputHitTest(pt) as UIElement;

            if (element is ScrollViewer)
            {
                GoogleListBox.Focus();
            }
        }

        /// <summary>
        /// Builds the context menu for the selected entry on each right-button release, with one
        /// layout per kind: root, recycle, user category, all-contacts (no menu) and the other
        /// default categories, such as favorite. Read-only projects disable add, edit and delete.
        /// Export and mail are enabled only for entries with cards.
        /// </summary>
        private void GoogleListBox_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point pt = e.GetPosition(GoogleListBox);
            UIElement element = GoogleListBox.InputHitTest(pt) as UIElement;

            if (WSSystem.GetSystem() == null || WSSystem.GetSystem().GetCurrProject() == null)
                return;

            // Right-clicking empty space removes the menu, so none appears there.
            if (element is ScrollViewer)
            {
                GoogleListBox.ContextMenu = null;
                return;
            }
            else
            {
                string szSelected = "";
                #region    v8.7.6.0 [修改] : Ctrl+ mouse scroll will change Category font size.20220728
                string szClickedItemName = "";
                #endregion v8.7.6.0 [修改] : Ctrl+ mouse scroll will change Category font size.20220728
                if (sender is ListBox)
                {
                    ListBox theBox = (ListBox)sender;
                    WCategoryButton theButton = null;
                    if (theBox.SelectedItems.Count > 0)
                    {
                        szSelected = m_GoogleCategoryCollection[theBox.SelectedIndex].CategoryID;

                        theButton = m_GoogleCategoryCollection[theBox.SelectedIndex];
                        #region    v8.7.6.0 [修改] : Ctrl+ mouse scroll will change Category font size.20220728
                        szClickedItemName = m_GoogleCategoryCollection[theBox.SelectedIndex].CategoryName;
                        #endregion v8.7.6.0 [修改] : Ctrl+ mouse scroll will change Category font size.20220728
                    }

                    ContextMenu menu = new ContextMenu();
                    #region deal with All Contact
                    if (szSelected == WCSpecCategory.ConvertID2String(WCSpecCategory.spec_root))
                    {
                        MenuItem MenuItemAppend = new MenuItem();
                        string szAppend = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 20);
                        MenuItemAppend.Header = szAppend;
                        MenuItemAppend.Click += new RoutedEventHandler(ExportItem_Click);
                        if (theButton != null)
                        {
                            if (theButton.Count > 0)
                                MenuItemAppend.IsEnabled = true;
                            else
                                MenuItemAppend.IsEnabled = false;
                        }
                        menu.Items.Add(MenuItemAppend);

                        MenuItem MenuItemSearch = new MenuItem();
                        string szSearch = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 21);
                        MenuItemSearch.Header = szSearch;
                        MenuItemSearch.Click += new RoutedEventHandler(AdvanceSearchItem_Click);
                        menu.Items.Add(MenuItemSearch);

                        menu.Items.Add(new Separator());

                        MenuItem MenuItemAdd = new MenuItem();
                        string szAdd = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 3);
                        MenuItemAdd.Header = szAdd;
                        MenuItemAdd.Click += new RoutedEventHandler(AddItem_Click);
                        // Adding a category is offered only from the root entry, and only for
                        // projects that are not read-only.
                        MenuItemAdd.IsEnabled = !(WSSystem.GetSystem().GetCurrProject().IsReadOnly);
                        menu.Items.Add(MenuItemAdd);

                        MenuItem MenuItemEdit = new MenuItem();
                        string szEdit = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 4);
                        MenuItemEdit.Header = szEdit;
                        MenuItemEdit.IsEnabled = false; //always false
                        menu.Items.Add(MenuItemEdit);

                        MenuItem MenuItemDelete = new MenuItem();
                        string szDelete = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 2);
                        MenuItemDelete.Header = szDelete;
                        MenuItemDelete.IsEnabled = false;
                        menu.Items.Add(MenuItemDelete);

                        menu.Items.Add(new Separator());

                        MenuItem MenuItemSendMail = new MenuItem();
                        MenuItemSendMail.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 22); // "Send E-mail";
                        // The Tag marks this item as the mail item. UpdateListContextMenu later
                        // enables items that carry a Tag once the card load commits, so an item
                        // disabled here can be enabled after the menu is built.
                        MenuItemSendMail.Tag = szSelected;

                        if (theButton != null)
                        {
                            if (theButton.Count > 0)
                            {
                                //v8.6.9.9    20220729 [修改] : 修改 Category 的匯出
                                MenuItemSendMail.IsEnabled = m_bGetCardFinish;
                            }
                            else
                            {
                                MenuItemSendMail.IsEnabled = false;
                            }
                        }
                        MenuItemSendMail.Click += new RoutedEventHandler(SendMailItem_Click);
                        menu.Items.Add(MenuItemSendMail);

                        GoogleListBox.ContextMenu = menu;
                    }
                    #endregion end deal with All Contact
                    #region deal with Delete Box
                    else if (szSelected == WCSpecCategory.ConvertID2String(WCSpecCategory.spec_recycle))
                    {
                        // The recycle entry gets only the empty command, which is wired and
                        // enabled when the entry's count is above zero.
                        MenuItem MenuItemEmpty = new MenuItem();
                        string szEmpty = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 7);
                        MenuItemEmpty.Header = szEmpty;
                        if (m_GoogleCategoryCollection[theBox.SelectedIndex].Count > 0)
                        {
                            MenuItemEmpty.Click += new RoutedEventHandler(ClearItem_Click);
                            MenuItemEmpty.IsEnabled = true;
                        }
                        else
                            MenuItemEmpty.IsEnabled = false;
                        menu.Items.Add(MenuItemEmpty);

                        GoogleListBox.ContextMenu = menu;
                    }
                    #endregion end deal with Delete Box
                    #region deal with other normal cases
                    else if (!WCSpecCategory.IsDefaultCategory(szSelected))
                    {
                        WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "!WCSpecCategory.IsDefaultCategory(strSelectedID) 2705");
                        #region    v8.7.6.0 [修改] : Ctrl+ mouse scroll will change Category font size.20220728
                        WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "selectedButton.Name != Starred in Android 2712");
                        WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "selectedButton.Name : " + szClickedItemName);

                        MenuItem MenuItemAppend = new MenuItem();
                        string szAppend = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 20);
                        MenuItemAppend.Header = szAppend;
                        MenuItemAppend.Click += new RoutedEventHandler(ExportItem_Click);
                        if (theButton != null)
                        {
                            if (theButton.Count > 0)
                                MenuItemAppend.IsEnabled = true;
                            else
                                MenuItemAppend.IsEnabled = false;
                        }
                        menu.Items.Add(MenuItemAppend);

                        MenuItem MenuItemSearch = new MenuItem();
                        string szSearch = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 21);
                        MenuItemSearch.Header = szSearch;
                        MenuItemSearch.Click += new RoutedEventHandler(AdvanceSearchItem_Click);
                        menu.Items.Add(MenuItemSearch);

                        menu.Items.Add(new Separator());

                        MenuItem MenuItemAdd = new MenuItem();
                        string szAdd = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 3);
                        MenuItemAdd.Header = szAdd;
                        MenuItemAdd.IsEnabled = false; // always false
                        menu.Items.Add(MenuItemAdd);

                        MenuItem MenuItemEdit = new MenuItem();
                        string szEdit = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 4);
                        MenuItemEdit.Header = szEdit;
                        // Edit and delete are disabled for the category whose name equals the
                        // fixed literal, and for read-only projects.
                        if (szClickedItemName == "Starred in Android")
                            MenuItemEdit.IsEnabled = false;
                        else
                            MenuItemEdit.IsEnabled = !(WSSystem.GetSystem().GetCurrProject().IsReadOnly);
                        MenuItemEdit.Click += new RoutedEventHandler(EditItem_Click);
                        menu.Items.Add(MenuItemEdit);

                        MenuItem MenuItemDelete = new MenuItem();
                        string szDelete = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 2);
                        MenuItemDelete.Header = szDelete;
                        if (szClickedItemName == "Starred in Android")
                            MenuItemDelete.IsEnabled = false;
                        else
                            MenuItemDelete.IsEnabled = !(WSSystem.GetSystem().GetCurrProject().IsReadOnly);
                        MenuItemDelete.Click += new RoutedEventHandler(DeleteItem_Click);
                        menu.Items.Add(MenuItemDelete);

                        menu.Items.Add(new Separator());

                        MenuItem MenuItemSendMail = new MenuItem();
                        MenuItemSendMail.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 22); // "Send E-mail";
                        MenuItemSendMail.Tag = szSelected;


                        if (theButton != null)
                        {
                            if (theButton.Count > 0)
                            {
                                //v8.6.9.9    20220729 [修改] : 修改 Category 的匯出
                                MenuItemSendMail.IsEnabled = true;
                            }
                            else
                            {
                                MenuItemSendMail.IsEnabled = false;
                            }
                        }
                        MenuItemSendMail.Click += new RoutedEventHandler(SendMailItem_Click);
                        menu.Items.Add(MenuItemSendMail);
                        GoogleListBox.ContextMenu = menu;
                        #endregion v8.7.6.0 [修改] : Ctrl+ mouse scroll will change Category font size.20220728

                    }
                    #endregion end deal with other normal cases
                    #region deal with uncheck cassed
                    else if (WCSpecCategory.IsUnCheck(szSelected))
                    {
                        // The all-contacts entry has no context menu.
                        GoogleListBox.ContextMenu = null;
                    }
                    #endregion end deal with uncheck cassed
                    #region deal with Starred in android
                    else
                    {
                        WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "Starred in Android 2778");
                        MenuItem MenuItemAppend = new MenuItem();
                        string szAppend = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 20);
                        MenuItemAppend.Header = szAppend;
                        MenuItemAppend.Click += new RoutedEventHandler(ExportItem_Click);
                        if (theButton != null)
                        {
                            if (theButton.Count > 0)
                                MenuItemAppend.IsEnabled = true;
                            else
                                MenuItemAppend.IsEnabled = false;
                        }
                        menu.Items.Add(MenuItemAppend);

                        MenuItem MenuItemSearch = new MenuItem();
                        string szSearch = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 21);
                        MenuItemSearch.Header = szSearch;
                        MenuItemSearch.Click += new RoutedEventHandler(AdvanceSearchItem_Click);
                        menu.Items.Add(MenuItemSearch);

                        menu.Items.Add(new Separator());

                        MenuItem MenuItemAdd = new MenuItem();
                        string szAdd = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 3);
                        MenuItemAdd.Header = szAdd;
                        MenuItemAdd.Click += new RoutedEventHandler(AddItem_Click);
                        MenuItemAdd.IsEnabled = false;
                        menu.Items.Add(MenuItemAdd);

                        MenuItem MenuItemEdit = new MenuItem();
                        string szEdit = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 4);
                        MenuItemEdit.Header = szEdit;
                        MenuItemEdit.IsEnabled = false;
                        MenuItemEdit.Click += new RoutedEventHandler(EditItem_Click);
                        menu.Items.Add(MenuItemEdit);

                        MenuItem MenuItemDelete = new MenuItem();
                        string szDelete = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 2);
                        MenuItemDelete.Header = szDelete;
                        MenuItemDelete.IsEnabled = false;
                        MenuItemDelete.Click += new RoutedEventHandler(DeleteItem_Click);
                        menu.Items.Add(MenuItemDelete);

                        menu.Items.Add(new Separator());

                        MenuItem MenuItemSendMail = new MenuItem();
                        MenuItemSendMail.Header = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 22); // "Send E-mail";
                        MenuItemSendMail.Tag = szSelected;


                        if (theButton != null)
                        {
                            if (theButton.Count > 0)
                            {
                                //v8.6.9.9    20220729 [修改] : 修改 Category 的匯出
                                MenuItemSendMail.IsEnabled = m_bGetCardFinish;
                            }
                            else
                            {
                                MenuItemSendMail.IsEnabled = false;
                            }
                        }
                        MenuItemSendMail.Click += new RoutedEventHandler(SendMailItem_Click);
                        menu.Items.Add(MenuItemSendMail);


                        GoogleListBox.ContextMenu = menu;
                    }
                    #endregion end deal with Starred in android
                }
            }
        }

        private void GoogleListBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {

        }

        /// <summary>
        /// Ctrl+wheel zoom: each wheel event with a positive delta adds 1 to m_FontSize up to 20,
        /// and each other event subtracts 1 down to 1. For example, 14 becomes 15, and at 20 a
        /// further upward step changes nothing. The new size goes to every button and to the Bin,
        /// and the event is marked handled so the list does not scroll.
        /// </summary>
        private void GoogleListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (e.Delta > 0)
                {
                    if (m_FontSize < 20)
                        m_FontSize++;
                }
                else
                {
                    if (m_FontSize > 1)
                        m_FontSize--;
                }

                // The Bin takes the size uncapped here; the 16-point cap is applied only on the
                // next selection change or option change.
                foreach (WCategoryButton selButton in GoogleListBox.Items)
                {
                    selButton.FontSize = m_FontSize;
                }

                Bin.FontSize = m_FontSize;

                e.Handled = true;
            }
        }

        #region    v8.7.6.0 [修改(2)] : Ctrl+ mouse scroll will change Category font size.20220728
        /// <summary>
        /// 當 Category 的 Selection 變了時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GoogleListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // v8.7.4.0 [修改] : 特別情況判斷會出錯郵件系統 20220801
            if (WSSystem.GetSystem() == null)
                return;

            #region    v8.7.6.0 [修改] : Ctrl+ mouse scroll will change Category font size.20220728
            // Runs on every selection change, including those made by code. It records the index,
            // then takes one of four paths. It undoes a cleared selection, restyles the buttons in
            // search or compare mode, or switches the styling to recycle-bin mode. For a real
            // selection, it makes that button the current category and starts its card query.
            GoogleListBoxSelectindex = (sender as ListBox).SelectedIndex.ToString();
            WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "GoogleListBoxSelectindex " + GoogleListBoxSelectindex);
            #endregion    v8.7.6.0 [修改] : Ctrl+ mouse scroll will change Category font size.20220728

            //09.29.update v8.6.9.7    20220719 [修改] : 修改 Category 邏輯, 被選取的不可取消
            ObservableCollection<WCategoryButton> vCate = m_GoogleCategoryCollection;
            int iSelected = GoogleListBox.SelectedIndex;
            // A selection cleared outside Bin, search and compare modes is undone by re-selecting
            // the button still marked IsSelected. That nested change re-enters this handler with a
            // valid index.
            if (iSelected < 0 && Bin.IsChecked != true && !m_bSearch && !m_bDuplicatedCompare)
            {
                int iIndex = 0;
                foreach (WCategoryButton btn in m_GoogleCategoryCollection)
                {
                    if (btn.IsSelected)
                    {
                        GoogleListBox.SelectedIndex = iIndex;
                        SetLastCategoryID(btn.CategoryID);
                        m_bRecycle = false;
                        return;
                    }
                    iIndex++;
                }
                m_bRecycle = false;
                return;
            }

            // A real selection ends search mode and marks the card load as unfinished.
            if (iSelected >= 0)
            {
                m_bGetCardFinish = false;
                m_bSearch = false;
                // Compare部分
                // GoogleListBox改變清除Compare
                if (m_bDuplicatedCompare)
                {
                    // An active duplicate compare is torn down: the compare collections are
                    // cleared, listeners are told the result bar is hidden, and the compare-result
                    // command is disabled.
                    m_bDuplicatedCompare = false;
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.SetDuplicatedCompare(false);
                    WSSystem.GetSystem().GetGlobalObj().IsCompareSearching = false;
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.DuplicatedCollection.Clear();
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.BrushCollection.Clear();
                    WSSystem.GetSystem().GetEvent().NotifyShowDuplicatedResult(false, DuplicateResultBarType.None);
                    WSSystem.GetSystem().GetCommand().RunEnableCompareResult(false);
                }
            }

            #region    v8.7.6.5 [修改] : 修正Category 沒完全縮放問題 {Up and Down}.
            //v8.7.3.0 [修改] : 修改 Category 對 DPI 125, 150, , 175, 200 顯示的寬度20220623
            if (m_FontSize > 16)
                Bin.FontSize = 16;
            else
                Bin.FontSize = m_FontSize;
            #endregion v8.7.6.5 [修改] : 修正Category 沒完全縮放問題{Up and Down}.

            // Reached only with a cleared selection, since a valid selection reset both flags
            // above. Buttons are only restyled; no current category is set and no query runs.
            if (m_bSearch || m_bDuplicatedCompare)
            {
                foreach (WCategoryButton btn in vCate)
                {
                    if (WCSpecCategory.IsDefaultCategory(btn.CategoryID, btn.CategoryName))
                    {
                        btn.FontBrush = System.Windows.Media.Brushes.Gray;
                        btn.FontWeight = FontWeights.Normal;
                    }
                    else
                    {
                        btn.FontBrush = System.Windows.Media.Brushes.Gray;
                        btn.FontWeight = FontWeights.Bold;
                    }
                    //v8.7.3.0 [修改] : 修改 Category 對 DPI 125, 150, , 175, 200 顯示的寬度20220623
                    btn.FontSize = m_FontSize;

                }
            }
            else if (iSelected < 0 && Bin.IsChecked == true)
            {
                foreach (WCategoryButton btn in vCate)
                {
                    btn.IsSelected = false;
                    if (WCSpecCategory.IsDefaultCategory(btn.CategoryID, btn.CategoryName))
                    {
                        btn.FontBrush = System.Windows.Media.Brushes.Gray;
                        btn.FontWeight = FontWeights.Normal;
                    }
                    else
                    {
                        btn.FontBrush = System.Windows.Media.Brushes.Gray;
                        btn.FontWeight = FontWeights.Bold;
                    }
                    //v8.7.3.0 [修改] : 修改 Category 對 DPI 125, 150, , 175, 200 顯示的寬度20220623
                    btn.FontSize = m_FontSize;
                }
                // With the Bin checked and no list selection, every button loses IsSelected and
                // the spec_swap ID is stored as the last category.
                SetLastCategoryID(WCSpecCategory.ConvertID2String(WCSpecCategory.spec_swap));
                return;
            }

            else if (iSelected >= 0)
            {
                // Unchecks the Bin, resets the query label and clears the current category. Unless
                // a sort is running, it also clears the loaded cards before the loop below sets
                // the new category.
                Bin.IsChecked = false; m_bRecycle = false;
                WSSystem.GetSystem().GetDB().SetQueryLabelID(WSSystem.GetSystem().GetDefaultLabel());
                WSSystem.GetSystem().GetGlobalObj().CardCollection.SetCurrentCategory(null);
                WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "GoogleListBox_SelectionChanged SetCurrentCategory 1");
                // GoogleListBox改變清除CardCollection
                if (!m_bSort)
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.Clear();

                int iClick = 0;
                foreach (WCategoryButton btn in vCate)
                {
                    // The loop position matches SelectedIndex because the ListBox shows the
                    // collection in order.
                    if (iClick == iSelected)
                    {
                        btn.IsSelected = true;
                        System.Windows.Media.SolidColorBrush brushOnCateClick = new System.Windows.Media.SolidColorBrush();
                        brushOnCateClick.Color = System.Windows.Media.Color.FromArgb(255, 181, 72, 50);

                        if (WCSpecCategory.IsDefaultCategory(btn.CategoryID, btn.CategoryName))
                        {
                            btn.FontBrush = System.Windows.Media.Brushes.Gray;
                            btn.FontWeight = FontWeights.Normal;
                        }
                        else
                        {
                            btn.FontWeight = FontWeights.Bold;
                            btn.FontBrush = System.Windows.Media.Brushes.Gray;
                        }
                        //v8.7.3.0 [修改] : 修改 Category 對 DPI 125, 150, , 175, 200 顯示的寬度20220623
                        btn.FontSize = m_FontSize;
                        CateItem nowCate = new CateItem();
                        nowCate.ID = btn.CategoryID;
                        nowCate.Name = btn.CategoryName;
                        // The chosen entry becomes CardCollection's current category, with its
                        // button count as the card number. Its ID is saved to "SelectCategoryID"
                        // so the choice can be restored after a rebuild.
                        WSSystem.GetSystem().GetGlobalObj().CardCollection.SetCurrentCategory(nowCate);
                        WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "GoogleListBox_SelectionChanged SetCurrentCategory 2");
                        WSSystem.GetSystem().GetGlobalObj().CardCollection.SetCurrentCategoryCardsNum(btn.Count);
                        SetLastCategoryID(nowCate.ID);

                        // During SortGoogleCategory the category is set, but listeners are not
                        // notified and no query starts, so a reorder does not reload the cards.
                        if (!m_bSort)
                        {
                            WSSystem.GetSystem().GetEvent().NotifyCategoryChange(this, nowCate.ID);
                            IndexInfo theInfo = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetIndexInfo();
                            WSSystem.GetSystem().GetEvent().NotifyIndexChange(this, theInfo.SettingType, theInfo.MarkSign, "");
                            QueryCondiction qc = null;
                            if (WSSystem.GetSystem() != null)
                            {
                                if (WSSystem.GetSystem().GetCurrProject() != null)
                                {
                                    Guid ProjectID = WSSystem.GetSystem().GetCurrProject().DBID;
                                    Guid QueryID = Guid.Empty;

                                    // The previous query, identified by CardCollection's query ID,
                                    // is suspended before the new one starts. The new ID then
                                    // replaces it in CardCollection.
                                    WSSystem.GetSystem().GetDB().SuspendQuery(ProjectID, WSSystem.GetSystem().GetGlobalObj().CardCollection.GetQueryID());
                                    QueryID = Guid.NewGuid();
                                    // Three query kinds. All-contacts uses an advanced search on
                                    // Status equal to "0", favorite uses an advanced search on
                                    // Favorite equal to 0, and every other category uses a GetCard
                                    // query on its CategoryID under the default label. Advanced
                                    // searches return their own query ID through the out
                                    // parameter, replacing the GUID made above.
                                    if (WCSpecCategory.IsUnCheck(nowCate.ID))
                                    {
                                        List<QueryCondiction> lfQuery = new List<QueryCondiction>();
                                        QueryCondiction qcIsCheck = WSSystem.GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.Status, "0", Compare_Condiction.EQUAL);
                                        lfQuery.Add(qcIsCheck);
                                        WSSystem.GetSystem().GetDB().AdvanceSearch(ProjectID, lfQuery, out QueryID, Binding_Method.Binding_AND, new DBLayer.ReturnGetCard(WSSystem.GetSystem().ReturnQueryCard));
                                        WSSystem.GetSystem().GetGlobalObj().CardCollection.SetQueryID(QueryID);
                                    }
                                    else
                                    {
                                        WSSystem.GetSystem().GetDB().InitialQueryCondiction();
                                        WSSystem.GetSystem().GetDB().InitialQueryCondiction();
                                        #region    v8.7.5.0 [修改] : All Contacts無法被 refresh到 20220812
                                        // Favorite is the only category routed away from the
                                        // CategoryID query on this path.
                                        if (nowCate.ID != WCSpecCategory.ConvertID2String(WCSpecCategory.spec_favorite))
                                        {
                                            MiriVio.WSField field = new WSField(WCFieldID.CategoryID);
                                            field.SetStringFromDB(nowCate.ID);
                                            QueryCondiction qc_Cate = WSSystem.GetSystem().GetDB().SetQueryCondiction(field, Compare_Condiction.EQUAL);
                                            WSSystem.GetSystem().GetDB().SetQueryLabelID(WSSystem.GetSystem().GetDefaultLabel());
                                            qc = WSSystem.GetSystem().GetDB().CompleteQueryCondiction(qc_Cate, false);
                                            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetQueryID(QueryID);
                                            WSResult result = WSSystem.GetSystem().GetDB().GetCard(ProjectID, qc, QueryID,
                                                                            new DBLayer.ReturnGetCard(WSSystem.GetSystem().ReturnQueryCard));
                                            // the following line is no use if condition is not search
                                            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetSearch(false);

                                        }
                                        else
                                        {
                                            MiriVio.WSField field = new WSField(WCFieldID.Favorite);
                                            field.SetStringFromDB(0.ToString());
                                            QueryCondiction qcIsCheck = WSSystem.GetSystem().GetDB().SetQueryCondiction(field, Compare_Condiction.EQUAL);
                                            WSSystem.GetSystem().GetDB().SetQueryLabelID(WSSystem.GetSystem().GetDefaultLabel());
                                            List<QueryCondiction> lfQuery = new List<QueryCondiction>();
                                            lfQuery.Add(qcIsCheck);
                                            Binding_Method binding = Binding_Method.Binding_AND;
                                            WSSystem.GetSystem().GetDB().SuspendQuery(ProjectID, WSSystem.GetSystem().GetGlobalObj().CardCollection.GetQueryID());

                                            WSSystem.GetSystem().GetDB().AdvanceSearch(ProjectID, lfQuery, out QueryID, binding, new DBLayer.ReturnGetCard(WSSystem.GetSystem().ReturnQueryCard));
                                            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetQueryID(QueryID);
                                        }
                                    }
                                    #endregion end All Contacts無法被 refresh到
                                }
                            }
                            WSSystem.GetSystem().GetEvent().NotifySearchDB(false, Searchtype.ST_SIMP, true);
                        }
                    }
                    else
                    {
                        // Every other button is cleared and given the unselected style for its
                        // kind, at the current font size.
                        btn.IsSelected = false;
                        if (WCSpecCategory.IsDefaultCategory(btn.CategoryID, btn.CategoryName))
                        {
                            btn.FontWeight = FontWeights.Normal;
                            btn.FontBrush = System.Windows.Media.Brushes.Gray;
                        }
                        else
                        {
                            btn.FontBrush = System.Windows.Media.Brushes.Gray;
                            btn.FontWeight = FontWeights.Bold;
                        }
                        //v8.7.3.0 [修改] : 修改 Category 對 DPI 125, 150, , 175, 200 顯示的寬度20220623
                        btn.FontSize = m_FontSize;
                    }
                    iClick++;
                }
            }
        }

        #endregion

        /// <summary>
        /// Scrolls the selected entry into view. WCategoryPanel_OnViewModeSwitch queues it after
        /// changing the layout row.
        /// </summary>
        private void GoogleListBoxScroll()
        {
            if (GoogleListBox != null)
                GoogleListBox.ScrollIntoView(GoogleListBox.SelectedItem);
        }

        private void grMain_GotFocus(object sender, RoutedEventArgs e)
        {
            int i = 0;
        }

        private void RecycleBin_Click(object sender, RoutedEventArgs e)
        {
            bool bControl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            bool bLC = Keyboard.IsKeyDown(Key.L) && Keyboard.IsKeyDown(Key.I);
            if (bControl && bLC)
            {
                TagItemsDlg dlg = new TagItemsDlg();
                dlg.Owner = Window.GetWindow(this);
                dlg.Show();
            }
            else
            {
                if (WSSystem.GetSystem().GetDB() == null)
                    return;
                // The search is ended first, so listeners leave search mode before the bin is
                // selected.
                if (m_bSearch)
                {
                    WSSystem.GetSystem().GetEvent().NotifySearchDB(false, Searchtype.ST_SIMP, true);
                }
                if (sender is ToggleButton)
                {
                    ToggleButton btn = sender as ToggleButton;
                    // Setting IsChecked back to true keeps a second click from unchecking the Bin.
                    // m_bRecycle marks the bin view for SortGoogleCategory.
                    m_bRecycle = true;
                    btn.IsChecked = true; // force always recyle bin is checked
                }
                if (m_bDuplicatedCompare)
                {
                    m_bDuplicatedCompare = false;
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.SetDuplicatedCompare(false);
                    WSSystem.GetSystem().GetGlobalObj().IsCompareSearching = false;
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.DuplicatedCollection.Clear();
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.BrushCollection.Clear();
                    WSSystem.GetSystem().GetEvent().NotifyShowDuplicatedResult(false, DuplicateResultBarType.None);
                    WSSystem.GetSystem().GetCommand().RunEnableCompareResult(false);
                }
                WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "SelectRecycleBin RecycleBin_Click");
                SelectRecycleBin();

                if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_MLayerSCate)
                {
                    if (CategoryUpGrid.Children != null)
                    {
                        foreach (object o in CategoryUpGrid.Children)
                        {
                            if (o is MultiLayerCategoryGrid)
                            {
                                MultiLayerCategoryGrid layerGrid = o as MultiLayerCategoryGrid;
                                layerGrid.SelectRecycleBin();
                            }
                        }
                    }
                }
            }
        }

        #region "Google Function"

        /// <summary>
        /// Rebuilds the single-layer list from a fresh tree in the same order as InitialCategory
        /// and re-selects the saved category by index. In multi-layer mode it reloads each grid's
        /// tree instead. Unlike InitialCategory, it sets the selection before appending the
        /// all-contacts entry and does not touch the Bin count.
        /// </summary>
        private void ReloadLocalCategory()
        {
            if (WSSystem.GetSystem().GetCurrProject() == null)
                return;
            string szCategoryID = "";
            // The saved ID is read before the list is cleared.
            GetLastCategoryID(ref szCategoryID);

            Guid DBGUID = WSSystem.GetSystem().GetCurrProject().DBID;

            m_GoogleCategoryCollection.Clear();
            WSResult result = new WSResult();
            result.Success = false;

            if (WSSystem.GetSystem().GetDB() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                {
                    try
                    {
                        #region old GOOGLE
                        // The fresh tree replaces m_GoogleTree, as in InitialCategory.
                        result = WSSystem.GetSystem().GetDB().GetDBTree(DBGUID, (int)WSSystem.GetSystem().GetDefaultLabel(), out m_GoogleTree);
                        List<WCategoryButton> vButton = new List<WCategoryButton>();
                        List<WCategoryButton> vButtonSpecial = new List<WCategoryButton>();
                        #region v8.7.0.0   1110722 [修改] : Category pannel add new elements.

                        if (result.Success == true && m_GoogleTree != null)
                        {
                            if (m_GoogleTree.Nodes.Count > 0)
                            {
                                WCategoryButton recyleBtn = null;
                                WCategoryButton unfiledBtn = null;
                                WCategoryButton favoriteBtn = new WCategoryButton();
                                favoriteBtn.CategoryID = WCSpecCategory.ToSpecString(WCSpecCategory.spec_favorite);
                                favoriteBtn.CategoryName = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 25); // "My Contacts";
                                int iFavoriteCount = 0;
                                QueryCondiction qcFavorite = new QueryCondiction("Select count(*) From CardView Where bDelete = "
                                                                            + "0 and "
                                                                            + " LabelID = '"
                                                                            + ((int)WSSystem.GetSystem().GetDefaultLabel()).ToString()
                                                                            + "' and FieldID = '"
                                                                            + ((int)WCFieldID.Favorite).ToString()
                                                                            + "' and Value = '0';");
                                WSSystem.GetSystem().GetDB().GetCardNumber(DBGUID, qcFavorite, out iFavoriteCount);
                                favoriteBtn.Count = iFavoriteCount;
                                favoriteBtn.FontBrush = System.Windows.Media.Brushes.Gray;
                                favoriteBtn.IsSelected = false;
                                favoriteBtn.TheImg.Source = new BitmapImage(new Uri("pack://application:,,,/WSACategory;component/Images/MyFavorites16X16.png", UriKind.Absolute));
                                m_GoogleCategoryCollection.Add(favoriteBtn);
                                foreach (TreeNode node in m_GoogleTree.Nodes)
                                {
                                    if (node.Name == WCSpecCategory.ConvertID2String(WCSpecCategory.spec_root))
                                    {
                                        int iCount = 0;
                                        WSSystem.GetSystem().GetDB().GetCardNumber(DBGUID,
                                                                    (int)WSSystem.GetSystem().GetDefaultLabel(), node.Name, ref iCount);
                                        WCategoryButton test2 = new WCategoryButton();
                                        test2.CategoryName = node.Text;
                                        test2.CategoryID = node.Name;
                                        test2.Count = iCount;
                                        test2.LabelID = WSSystem.GetSystem().GetDefaultLabel();
                                        test2.IsSelected = true;
                                        m_GoogleCategoryCollection.Add(test2);
                                    }
                                    WCategoryButton aButton = null;
                                    foreach (TreeNode Tmpnode in node.Nodes)
                                    {
                                        int iCount2 = 0;
                                        WSSystem.GetSystem().GetDB().GetCardNumber(DBGUID,
                                                                    (int)WSSystem.GetSystem().GetDefaultLabel(), Tmpnode.Name, ref iCount2);
                                        aButton = new WCategoryButton();
                                        aButton.Count = iCount2;
                                        aButton.gLeft.Width = 20;
                                        aButton.CategoryName = Tmpnode.Text;
                                        aButton.CategoryID = Tmpnode.Name;
                                        aButton.LabelID = WSSystem.GetSystem().GetDefaultLabel();
                                        if (WCSpecCategory.IsDefaultCategory(aButton.CategoryID))
                                        {
                                            if (!WCSpecCategory.IsRecycle(aButton.CategoryID) && !WCSpecCategory.IsUnFiled(aButton.CategoryID))
                                            {
                                                aButton.FontBrush = System.Windows.Media.Brushes.Gray;
                                                vButtonSpecial.Add(aButton);
                                            }
                                            if (WCSpecCategory.IsRecycle(aButton.CategoryID))
                                            {
                                                recyleBtn = aButton;
                                                recyleBtn.gLeft.Width = 0;
                                            }
                                            else if (WCSpecCategory.IsUnFiled(aButton.CategoryID))
                                            {
                                                aButton.FontBrush = System.Windows.Media.Brushes.Gray;
                                                unfiledBtn = aButton;
                                            }
                                        }
                                        else
                                        {
                                            vButton.Add(aButton);
                                        }
                                    }
                                }
                                List<Category> vCateLocal = new List<Category>();

                                vButton.Sort();
                                if (WSProduct.GetProductType() == ProductType.PT_WCRETAIL)
                                {
                                    foreach (WCategoryButton button in vButtonSpecial)
                                    {
                                        if (button.CategoryID == WCSpecCategory.ToSpecString(WCSpecCategory.spec_blacklist))
                                        {
                                            m_GoogleCategoryCollection.Add(button);
                                            Category test = new Category();
                                            test.CategoryID = button.CategoryID;
                                            test.CategoryName = button.CategoryName;
                                            vCateLocal.Add(test);
                                            break;
                                        }
                                    }
                                    foreach (WCategoryButton button in vButtonSpecial)
                                    {
                                        if (button.CategoryID == WCSpecCategory.ToSpecString(WCSpecCategory.spec_blockedlist))
                                        {
                                            m_GoogleCategoryCollection.Add(button);
                                            Category test = new Category();
                                            test.CategoryID = button.CategoryID;
                                            test.CategoryName = button.CategoryName;
                                            vCateLocal.Add(test);
                                            break;
                                        }
                                    }
                                    foreach (WCategoryButton button in vButtonSpecial)
                                    {
                                        if (button.CategoryID == WCSpecCategory.ToSpecString(WCSpecCategory.spec_sent))
                                        {
                                            m_GoogleCategoryCollection.Add(button);
                                            Category test = new Category();
                                            test.CategoryID = button.CategoryID;
                                            test.CategoryName = button.CategoryName;
                                            vCateLocal.Add(test);
                                            break;
                                        }
                                    }
                                    foreach (WCategoryButton button in vButtonSpecial)
                                    {
                                        if (button.CategoryID == WCSpecCategory.ToSpecString(WCSpecCategory.spec_invalid))
                                        {
                                            m_GoogleCategoryCollection.Add(button);
                                            Category test = new Category();
                                            test.CategoryID = button.CategoryID;
                                            test.CategoryName = button.CategoryName;
                                            vCateLocal.Add(test);
                                            break;
                                        }
                                    }
                                }
                                foreach (WCategoryButton button in vButton)
                                {
                                    m_GoogleCategoryCollection.Add(button);
                                    Category test = new Category();
                                    test.CategoryID = button.CategoryID;
                                    test.CategoryName = button.CategoryName;
                                    vCateLocal.Add(test);
                                }
                                if (unfiledBtn != null)
                                {
                                    m_GoogleCategoryCollection.Add(unfiledBtn);
                                    Category test = new Category();
                                    test.CategoryID = unfiledBtn.CategoryID;
                                    test.CategoryName = unfiledBtn.CategoryName;
                                    vCateLocal.Add(test);
                                }
                                WSSystem.GetSystem().GetGlobalObj().CardCollection.SetLocalCategory(vCateLocal);

                                // index counts up to the first entry with the saved ID, which is
                                // also marked IsSelected. The all-contacts entry is not yet in the
                                // list at this point.
                                int index = 0;
                                foreach (WCategoryButton btn in m_GoogleCategoryCollection)
                                {
                                    if (btn.CategoryID == szCategoryID)
                                    {
                                        btn.IsSelected = true;
                                        break;
                                    }
                                    index++;
                                }
                                GoogleListBox.SelectedIndex = index;

                            }
                            #region    v8.7.6.5 [修改] : Category windows size becomes smaller after advance search. 20220817
                            #region set all contact
                            // All-contacts is appended last, at the current font size, after the
                            // selection has been set.
                            WCategoryButton test3 = new WCategoryButton();
                            test3.CategoryID = WCSpecCategory.ToSpecString(WCSpecCategory.spec_uncheck);
                            test3.CategoryName = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 23); // "All Contacts";

                            #region v8.7.6.0 [修改] : All Contact 有加入 DPI 125, 150, , 175, 200 聽話部分20220623
                            test3.FontSize = m_FontSize;
                            #endregion v8.7.6.0 [修改] : All Contact 有加入 DPI 125, 150, , 175, 200 聽話部分20220623

                            int iNumber = 0;
                            QueryCondiction qcAllContact = new QueryCondiction("Select count(*) From CardView Where bDelete = "
                                                                        + "0 and "
                                                                        + " LabelID = '"
                                                                        + ((int)WSSystem.GetSystem().GetDefaultLabel()).ToString()
                                                                        + "' and FieldID = '"
                                                                        + ((int)WCFieldID.Status).ToString()
                                                                        + "' and Value = '0';");
                            WSSystem.GetSystem().GetDB().GetCardNumber(DBGUID, qcAllContact, out iNumber);
                            test3.Count = iNumber;
                            test3.FontBrush = System.Windows.Media.Brushes.Gray;
                            test3.IsSelected = false;
                            test3.TheImg.Source = new BitmapImage(new Uri("pack://application:,,,/WSACategory;component/Images/Info-Not-Verify未確認16X16.png", UriKind.Absolute));
                            m_GoogleCategoryCollection.Add(test3);
                            #endregion end set all contact
                            #endregion    v8.7.6.5 [修改] : Category windows size becomes smaller after advance search. 20220817
                        }
                        #endregion v8.7.0.0    1110722 [修改] : Category pannel add new elements.
                        #endregion
                    }
                    catch (Exception error)
                    {
                        WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.ERROR, error.Message);
                    }
                }
                else
                {
                    // In multi-layer mode each grid reloads its own tree; the flat list stays
                    // empty.
                    foreach (object o in CategoryUpGrid.Children)
                    {
                        if (o is MultiLayerCategoryGrid)
                        {
                            MultiLayerCategoryGrid layerGrid = o as MultiLayerCategoryGrid;
                            layerGrid.ReloadCategoryTree();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the modal RestoreDlg. This method is reached through the OnRestoreRecycleBin
        /// event.
        /// </summary>
        private void RestoreRecycleBin()
        {
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null && WSSystem.GetSystem().GetGlobalObj() != null)
                {
                    Guid DBID = WSSystem.GetSystem().GetCurrProject().DBID;
                    string szCategory = WCSpecCategory.ConvertID2String(WCSpecCategory.spec_recycle);

                    RestoreDlg dlg = new RestoreDlg();
                    dlg.Owner = Window.GetWindow(this);
                    dlg.ShowDialog();
                }
            }
        }
        #endregion

        /// <summary>
        /// Selects the first entry with the given ID; an unknown ID leaves the selection unchanged.
        /// WCategoryPanel_OnCardInserted queues it for the unfiled category.
        /// </summary>
        private void SelectCateory(string szCategory)
        {
            int iIndex = 0;
            foreach (WCategoryButton btn in m_GoogleCategoryCollection)
            {
                if (btn.CategoryID == szCategory)
                {
                    GoogleListBox.SelectedIndex = iIndex;
                    break;
                }
                iIndex++;
            }
        }

        /// <summary>
        /// Makes the recycle bin of the current label the current category and notifies category
        /// and index listeners. It clears the loaded cards, suspends the running query, starts a
        /// GetCard query for deleted cards, then clears the list selection. Its callers check the
        /// Bin first. The cleared selection therefore lands in the Bin branch of
        /// GoogleListBox_SelectionChanged, unless search or compare mode is still on.
        /// </summary>
        private void SelectRecycleBin()
        {
            CateItem nowCate = new CateItem();
            WCLabelID LabelID = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();
            nowCate.ID = WCSpecCategory.ConvertID2String(WCSpecCategory.GetRecycle(LabelID));
            nowCate.Name = Bin.Content.ToString(); //"Bin";
            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetCurrentCategory(nowCate);
            WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "SelectRecycleBin SetCurrentCategory");
            // Uses the count from the last recycle count query rather than counting again.
            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetCurrentCategoryCardsNum(RecycleBin_Count);
            WSSystem.GetSystem().GetEvent().NotifyCategoryChange(this, nowCate.ID);
            IndexInfo theInfo = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetIndexInfo();
            WSSystem.GetSystem().GetEvent().NotifyIndexChange(this, theInfo.SettingType, theInfo.MarkSign, "");
            preCateItem = null;

            // Loaded cards are cleared before the new query, so only bin cards arrive afterwards.
            WSSystem.GetSystem().GetGlobalObj().CardCollection.Clear();

            if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCurrProject() != null && WSSystem.GetSystem().GetDB() != null)
            {
                WSSystem.GetSystem().GetDB().InitialQueryCondiction();
                // The condition text is passed as written and does not use the default label,
                // unlike the recycle count queries.
                QueryCondiction queryCondiction = new QueryCondiction("bDelete = 1 And (LabelID = '1' Or LabelID = '2')");

                Guid QueryID = Guid.NewGuid();
                Guid ProjectID = WSSystem.GetSystem().GetCurrProject().DBID;
                // The running query is suspended and the new ID stored before GetCard starts,
                // matching the order used in GoogleListBox_SelectionChanged.
                WSSystem.GetSystem().GetDB().SuspendQuery(ProjectID, WSSystem.GetSystem().GetGlobalObj().CardCollection.GetQueryID());
                WSSystem.GetSystem().GetGlobalObj().CardCollection.SetQueryID(QueryID);
                WSResult result = WSSystem.GetSystem().GetDB().GetCard(ProjectID, queryCondiction, QueryID,
                                                new DBLayer.ReturnGetCard(WSSystem.GetSystem().ReturnQueryCard));
                // the following line is no use if condition is not search
                WSSystem.GetSystem().GetGlobalObj().CardCollection.SetSearch(false);

                // In multi-layer mode each grid also selects its own recycle entry.
                GoogleListBox.SelectedIndex = -1;
                if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_MLayerSCate)
                {
                    if (CategoryUpGrid.Children != null)
                    {
                        foreach (object o in CategoryUpGrid.Children)
                        {
                            if (o is MultiLayerCategoryGrid)
                            {
                                MultiLayerCategoryGrid layerGrid = o as MultiLayerCategoryGrid;
                                layerGrid.SelectRecycleBin();
                            }
                        }
                    }
                }
            }
            else
            {
                WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "GetDB() null)");
            }
        }

        private void SendMailItem_Click(object sender, RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSendmail(SendMailType.mailto, UI_DataRange.UIDR_InCategory);
        }

        /// <summary>
        /// Prepares the favorite field values. m_FieldFavoriteYes holds 0, the value the count
        /// queries treat as favorite, and m_FieldFavoriteNo holds 1. Each is wrapped in its own
        /// one-element list.
        /// </summary>
        private void SetFieldFavoriteYesNo()
        {
            m_FieldFavoriteYes = new WSField(WCFieldID.Favorite);
            m_FieldFavoriteNo = new WSField(WCFieldID.Favorite);
            if (m_FieldFavoriteYes != null)
            {
                m_FieldFavoriteYes.SetValue(0);
                m_lfFavoriteYes = new List<WSField>();
                if (m_lfFavoriteYes != null)
                {
                    m_lfFavoriteYes.Add(m_FieldFavoriteYes);
                }
            }
            if (m_FieldFavoriteNo != null)
            {
                m_FieldFavoriteNo.SetValue(1);
                m_lfFavoriteNo = new List<WSField>();
                if (m_lfFavoriteNo != null)
                {
                    m_lfFavoriteNo.Add(m_FieldFavoriteNo);
                }
            }
        }

        #region "SetLastCategoryID"

        /// <summary>
        /// Saves the ID under the "SelectCategoryID" project setting that GetLastCategoryID reads
        /// back. Ignored when no project is loaded.
        /// </summary>
        private void SetLastCategoryID(string szCategoryID)
        {
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    WSSystem.GetSystem().GetCurrProject().SetSettingValue<string>("SelectCategoryID", szCategoryID);
                }
            }

        }

        #endregion

        /// <summary>
        /// Reorders the list in place into favorite, root, blacklist, blockedlist, sent, invalid,
        /// sorted user categories, unfiled and all-contacts. It creates the favorite entry with a
        /// fresh count if it is missing. The previously selected button is then re-selected at its
        /// new index, unless Bin, compare or search mode is active.
        /// </summary>
        private void SortGoogleCategory()
        {
            // Held for the whole rebuild, so two sorts queued back to back do not interleave their
            // Clear and Add calls.
            lock (thislock)
            {
                if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCurrProject() != null)
                {
                    // Set before Clear so the selection changes raised during the rebuild do not
                    // clear CardCollection or start queries.
                    m_bSort = true;
                    List<WCategoryButton> vSource = new List<WCategoryButton>();
                    List<WCategoryButton> vF1 = new List<WCategoryButton>();
                    WCategoryButton unFilled = null;
                    WCategoryButton root = null;
                    WCategoryButton uncheck = null;
                    WCategoryButton itemFavorite = null;
                    int iLastIndex = -1;
                    if (m_GoogleCategoryCollection.Count > 0)
                    {
                        // Sorts buttons into buckets by ID. Unfiled, root, all-contacts and
                        // favorite each go to their own slot, and a later match overwrites an
                        // earlier one. Other default categories go to vF1 and user categories to
                        // vSource.
                        foreach (WCategoryButton button in m_GoogleCategoryCollection)
                        {
                            if (button != null)
                            {
                                if (WCSpecCategory.IsUnFiled(button.CategoryID))
                                    unFilled = button;
                                else if (WCSpecCategory.IsRoot(button.CategoryID))
                                    root = button;
                                else if (WCSpecCategory.IsUnCheck(button.CategoryID))
                                    uncheck = button;
                                else if (button.CategoryID == WCSpecCategory.ToSpecString(WCSpecCategory.spec_favorite))
                                {
                                    itemFavorite = button;
                                }
                                else
                                {
                                    if (WCSpecCategory.IsDefaultCategory(button.CategoryID))
                                    {
                                        vF1.Add(button);
                                    }
                                    else
                                        vSource.Add(button);
                                }
                            }
                        }
                        // User categories are ordered with WCategoryButton's own comparison, as in
                        // InitialCategory.
                        vSource.Sort();
                        // Clearing empties the ListBox, and the selection-change handler it
                        // triggers finds no button to re-select.
                        m_GoogleCategoryCollection.Clear();

                        int iAdd = 0;
                        // iAdd tracks the index each button receives as it is appended, and
                        // iLastIndex records the index of the button marked IsSelected. Example:
                        // favorite at 0, root at 1, no special categories, and user categories "A"
                        // and "B" at 2 and 3. If "B" was selected, iLastIndex ends as 3.
                        if (itemFavorite == null)
                        {
                            WCategoryButton favoriteBtn = new WCategoryButton();
                            favoriteBtn.CategoryID = WCSpecCategory.ToSpecString(WCSpecCategory.spec_favorite);
                            favoriteBtn.CategoryName = WSSystem.GetSystem().GetUIString("WSACATEGORY.mlg", 25); // "My Contacts";
                            int iFavoriteCount = 0;
                            QueryCondiction qcFavorite = new QueryCondiction("Select count(*) From CardView Where bDelete = "
                                                                        + "0 and "
                                                                        + " LabelID = '"
                                                                        + ((int)WSSystem.GetSystem().GetDefaultLabel()).ToString()
                                                                        + "' and FieldID = '"
                                                                        + ((int)WCFieldID.Favorite).ToString()
                                                                        + "' and Value = '0';");
                            Guid DBGUID = WSSystem.GetSystem().GetCurrProject().DBID;
                            WSSystem.GetSystem().GetDB().GetCardNumber(DBGUID, qcFavorite, out iFavoriteCount);
                            favoriteBtn.Count = iFavoriteCount;
                            favoriteBtn.FontBrush = System.Windows.Media.Brushes.Gray;
                            favoriteBtn.IsSelected = false;
                            m_GoogleCategoryCollection.Add(favoriteBtn);
                        }
                        else
                        {
                            m_GoogleCategoryCollection.Add(itemFavorite);
                            if (itemFavorite.IsSelected)
                            {
                                iLastIndex = iAdd;
                            }
                        }
                        iAdd++;

                        // The root is placed second, right after the favorite entry.
                        m_GoogleCategoryCollection.Add(root);
                        if (root.IsSelected)
                        {
                            iLastIndex = iAdd;
                        }
                        iAdd++;

                        // Special categories follow in fixed order, taking the first match for
                        // each ID, as InitialCategory does for the retail product.
                        foreach (WCategoryButton btn in vF1)
                        {
                            if (btn != null)
                            {
                                if (btn.CategoryID == WCSpecCategory.ToSpecString(WCSpecCategory.spec_blacklist))
                                {
                                    m_GoogleCategoryCollection.Add(btn);
                                    if (btn.IsSelected)
                                    {
                                        iLastIndex = iAdd;
                                    }
                                    iAdd++;
                                    break;
                                }
                            }
                        }
                        foreach (WCategoryButton btn in vF1)
                        {
                            if (btn != null)
                            {
                                if (btn.CategoryID == WCSpecCategory.ToSpecString(WCSpecCategory.spec_blockedlist))
                                {
                                    m_GoogleCategoryCollection.Add(btn);
                                    if (btn.IsSelected)
                                    {
                                        iLastIndex = iAdd;
                                    }
                                    iAdd++;
                                    break;
                                }
                            }
                        }
                        foreach (WCategoryButton btn in vF1)
                        {
                            if (btn != null)
                            {
                                if (btn.CategoryID == WCSpecCategory.ToSpecString(WCSpecCategory.spec_sent))
                                {
                                    m_GoogleCategoryCollection.Add(btn);
                                    if (btn.IsSelected)
                                    {
                                        iLastIndex = iAdd;
                                    }
                                    iAdd++;
                                    break;
                                }
                            }
                        }
                        foreach (WCategoryButton btn in vF1)
                        {
                            if (btn != null)
                            {
                                if (btn.CategoryID == WCSpecCategory.ToSpecString(WCSpecCategory.spec_invalid))
                                {
                                    m_GoogleCategoryCollection.Add(btn);
                                    if (btn.IsSelected)
                                    {
                                        iLastIndex = iAdd;
                                    }
                                    iAdd++;
                                    break;
                                }
                            }
                        }
                        // Sorted user categories come next, each checked for the selection mark as
                        // it is added.
                        foreach (WCategoryButton btn in vSource)
                        {
                            if (btn != null)
                            {
                                if (btn.IsSelected)
                                    iLastIndex = iAdd;

                                m_GoogleCategoryCollection.Add(btn);
                                iAdd++;
                            }
                        }

                        if (unFilled != null)
                        {
                            m_GoogleCategoryCollection.Add(unFilled);
                            if (unFilled.IsSelected)
                                iLastIndex = iAdd;
                            iAdd++;
                        }

                        if (uncheck != null)
                        {
                            m_GoogleCategoryCollection.Add(uncheck);
                            if (uncheck.IsSelected)
                            {
                                iLastIndex = iAdd;
                            }
                            iAdd++;
                        }

                        // The old selection is restored only in normal category mode. With the
                        // Bin, compare or search active, the list is left unselected.
                        if (!m_bRecycle)
                        {
                            if (!m_bDuplicatedCompare && !m_bSearch)
                            {
                                if (iLastIndex >= 0)
                                    GoogleListBox.SelectedIndex = iLastIndex;
                            }
                        }

                        // Cleared once the rebuild and re-selection are done, so later selection
                        // changes load cards normally.
                        m_bSort = false;
                    }
                }
            }
        }

        private void TestBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void TestProgress(uint uIndex, uint uAmount, uint iPercentage, bool bError)
        {
        }

        private void ToItem_Click(object sender, RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSendmail(SendMailType.mailto, UI_DataRange.UIDR_InCategory);
        }

        /// <summary>
        /// Enables the tagged mail item of the context menu once cards have finished loading,
        /// provided the selected entry has cards. WCategoryPanel_OnGetCard queues it when the query
        /// commits.
        /// </summary>
        private void UpdateListContextMenu()
        {
            if (GoogleListBox.SelectedItem != null)
            {
                WCategoryButton selButton = GoogleListBox.SelectedItem as WCategoryButton;
                if (selButton != null && selButton.Count > 0)
                {
                    if (GoogleListBox.ContextMenu != null)
                    {
                        int iCount = GoogleListBox.ContextMenu.Items.Count;
                        if (m_bGetCardFinish)
                        {
                            for (int i = 0; i < iCount; i++)
                            {
                                if (GoogleListBox.ContextMenu != null)
                                {
                                    if (i < GoogleListBox.ContextMenu.Items.Count)
                                    {
                                        MenuItem item = GoogleListBox.ContextMenu.Items[i] as MenuItem;
                                        // Only items with a Tag are enabled. The mail items are
                                        // the ones given a Tag in
                                        // GoogleListBox_MouseRightButtonUp.
                                        if (item != null && item.Tag != null)
                                        {
                                            item.IsEnabled = true;
                                        }
                                    }
                                }
                                else
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flips a card's favorite flag in the database. A card whose CardFavorite is CF_FALSE is
        /// written with value 0, the value counted as favorite, and any other state is written with
        /// value 1. The field list is first tried with AddCardFields and, if that fails, written
        /// with ModifyCardFields.
        /// </summary>
        private void UpDateMyFavorite(WSCard wsCard)
        {
            List<WSField> vSource = m_lfFavoriteYes;

            // The preset list chosen here is replaced below by a freshly built list whenever it is
            // non-null, which is the case once the constructor has run.
            if (wsCard.CardFavorite == CARD_FAVORITE.CF_TRUE)
                vSource = m_lfFavoriteNo;

            if (vSource != null)
            {
                WSField test = new WSField(WCFieldID.Favorite);
                if (wsCard.CardFavorite == CARD_FAVORITE.CF_FALSE)
                    test.SetValue(0);
                else
                    test.SetValue(1);
                vSource = new List<WSField>();
                vSource.Add(test);

            }
            if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCurrProject() != null)
            {
                WSResult ret = WSSystem.GetSystem().GetDB().AddCardFields(WSSystem.GetSystem().GetCurrProject().DBID,
                                                wsCard.LabelID, wsCard.CardID, vSource, false);
                if (!ret.Success)
                {
                    ret = WSSystem.GetSystem().GetDB().ModifyCardFields(WSSystem.GetSystem().GetCurrProject().DBID,
                                wsCard.LabelID, wsCard.CardID, vSource);
                }
            }
        }

        #region    delegate
        /// <summary>
        /// Kind of change reported with a category count. An update sets the count, renames or
        /// adds; a delete removes.
        /// </summary>
        public enum CategroyAction
        {
            UpdateCategory_Action,
            DeleteCategory_Action
        }

        /// <summary>
        /// Signature that CategoryThread calls back with; GetCategoryDelegate matches it.
        /// </summary>
        public delegate void ReturnGetCategory(WCLabelID LabelID, string CategoryID, int number, string CategoryName,
            WCategoryPanel.CategroyAction action, bool bSort);

        /// <summary>
        /// Same signature as ReturnGetCategory, used to queue UpdateNumber on the dispatcher.
        /// </summary>
        public delegate void UpdateDelegate(WCLabelID LabelID, string CategoryID, int number, string CategoryName,
            WCategoryPanel.CategroyAction action, bool bSort);

        /// <summary>
        /// Parameterless dispatcher callback used for UpdateRecycle, UpdateUncheck and
        /// UpdateMyFavorite.
        /// </summary>
        public delegate void UpdateCategoryDelegate();
        private delegate void UpdateCategoryNumberDelegate(List<string> vCategoryID);
        private delegate void UpdateAllCategoryNumberDelegate();
        private delegate void UpdateListContextMenuDelegate();
        private delegate void ReloadLocalCategoryDelegate();
        private delegate void SelectCateoryDelegate(string szCategory);
        private delegate void ListBoxScrollDelegate();

        #endregion delegate

        #endregion "Click function"

        #region "Event handle function"

        /// <summary>
        /// Runs when the control is loaded. It subscribes to OnCategoryCanDrop, binds GoogleListBox
        /// to the collection and attaches the list, Bin and grid handlers. It then selects the
        /// saved category, or the root when none is saved or the saved ID is not in the list.
        /// </summary>
        private void WCategoryPanel_Loaded(object sender, RoutedEventArgs e)
        {

            if (WSSystem.GetSystem() != null)
            {
                // OnCategoryCanDrop is subscribed here rather than in InitialCategory.
                WSSystem.GetSystem().GetEvent().OnCategoryCanDrop += new WSEvent.EventCategoryCanDrop(WCategoryPanel_OnCategoryCanDrop);
            }

            Bin.Visibility = Visibility.Visible;

            // GoogleListBox gets the collection as its DataContext.
            GoogleListBox.DataContext = m_GoogleCategoryCollection;
            GoogleListBox.MouseRightButtonUp += new MouseButtonEventHandler(GoogleListBox_MouseRightButtonUp);
            GoogleListBox.MouseLeftButtonUp += new MouseButtonEventHandler(GoogleListBox_MouseLeftButtonUp);
            GoogleListBox.MouseDoubleClick += new MouseButtonEventHandler(GoogleListBox_MouseDoubleClick);
            GoogleListBox.KeyDown += new KeyEventHandler(GoogleListBox_KeyDown);
            GoogleListBox.DragEnter += new DragEventHandler(GoogleListBox_DragEnter);
            GoogleListBox.Drop += new DragEventHandler(GoogleListBox_Drop);
            GoogleListBox.DragOver += new DragEventHandler(GoogleListBox_DragOver);
            GoogleListBox.DragLeave += new DragEventHandler(GoogleListBox_DragLeave);
            GoogleListBox.LostFocus += new RoutedEventHandler(GoogleListBox_LostFocus);
            GoogleListBox.GotFocus += new RoutedEventHandler(GoogleListBox_GotFocus);
            GoogleListBox.SelectionChanged += new SelectionChangedEventHandler(GoogleListBox_SelectionChanged);
            CategoryUpGrid.GotFocus += new RoutedEventHandler(CategoryUpGrid_GotFocus);
            grMain.GotFocus += new RoutedEventHandler(grMain_GotFocus);
            //default select
            bool bFound = false;
            string szCategoryID = "";
            GetLastCategoryID(ref szCategoryID);
            // Uses the same -1 then index pattern as InitialCategory, so SelectionChanged fires
            // even when the index was already selected. If the list is still empty at this point,
            // no selection is made.
            if (!string.IsNullOrEmpty(szCategoryID))
            {
                int iIndex = 0;

                foreach (WCategoryButton btn in m_GoogleCategoryCollection)
                {
                    if (btn.CategoryID == szCategoryID)
                    {
                        if (iIndex == 0)
                        {
                            GoogleListBox.SelectedIndex = -1;
                            GoogleListBox.SelectedIndex = 0;
                        }
                        else
                        {
                            GoogleListBox.SelectedIndex = -1;
                            GoogleListBox.SelectedIndex = iIndex;
                        }
                        bFound = true;
                        break;
                    }
                    iIndex++;
                }
            }
            // Falls back to the root entry when no saved category matched.
            if (!bFound)
            {
                int iIndex = 0;
                foreach (WCategoryButton btn in m_GoogleCategoryCollection)
                {
                    if (WCSpecCategory.IsRoot(btn.CategoryID))
                    {
                        GoogleListBox.SelectedIndex = -1;
                        GoogleListBox.SelectedIndex = iIndex;
                        break;
                    }
                    iIndex++;
                }
            }

            #region event
            Bin.Drop += new DragEventHandler(Bin_Drop);
            Bin.DragOver += new DragEventHandler(Bin_DragOver);
            Bin.DragLeave += new DragEventHandler(Bin_DragLeave);
            CategoryGrid.KeyDown += new KeyEventHandler(CategoryGrid_KeyDown);
            CategoryGrid.LostFocus += new RoutedEventHandler(CategoryGrid_LostFocus);
            #endregion
        }

        #region "OnCardInserted"

        /// <summary>
        /// After a card is inserted, all counts are refreshed on the dispatcher. When the favorite
        /// or all-contacts view is current and the insert asks for selection, the unfiled category
        /// is queued for selection before the refresh. Nothing happens when no category is current.
        /// </summary>
        private void WCategoryPanel_OnCardInserted(object sender, CardEventArgs e)
        {
            if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory() != null)
            {
                if (WCSpecCategory.IsFavorite(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID) ||
                    WCSpecCategory.IsUnCheck(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID))
                {
                    // The unfiled category is selected through the dispatcher, so the change
                    // happens after the current event finishes.
                    if (e.IsNeedSelect)
                    {
                        string szSpecial = WCSpecCategory.ConvertID2String(WCSpecCategory.spec_unfiled);
                        object[] args = new object[] { szSpecial };
                        Dispatcher.BeginInvoke(new SelectCateoryDelegate(SelectCateory), args);
                    }
                }

                // The full refresh is queued after any selection change, so it runs second.
                Dispatcher.BeginInvoke(new UpdateAllCategoryNumberDelegate(UpdateAllCategoryNumber), null);
            }
        }

        #endregion

        #region "OnCategoryCanDrop"

        /// <summary>
        /// Shows gNotDropPanel while the system reports that the category list cannot accept a
        /// drop, and hides it otherwise. Visibility is written only when it changes.
        /// </summary>
        private void WCategoryPanel_OnCategoryCanDrop(object sender, bool isCanDrop)
        {
            if (isCanDrop)
            {
                if (gNotDropPanel.Visibility != Visibility.Collapsed)
                    gNotDropPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (gNotDropPanel.Visibility != Visibility.Visible)
                    gNotDropPanel.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region "OnCategoryChange"

        /// <summary>
        /// When another sender changes the category, the Bin is unchecked; changes raised by this
        /// panel are ignored.
        /// </summary>
        private void WCategoryPanel_OnCategoryChange(object sender, CategoryChangeEventArgs e)
        {
            if (sender == this)
                return;

            if (Bin.IsChecked == true)
            {
                Bin.IsChecked = new System.Nullable<bool>(false);
            }
        }

        #endregion

        #region "OnCleanRecycleBin"

        /// <summary>
        /// Handles the system's clean-recycle-bin request through the same confirmation path as the
        /// menu.
        /// </summary>
        private void WCategoryPanel_OnCleanRecycleBin(object sender, EventArgs e)
        {
            ClearRecycleBin();
        }

        #endregion

        #region "OnCurrProjectChange"

        /// <summary>
        /// A project change reuses the general-option handler to reload the font size.
        /// </summary>
        private void WCategoryPanel_OnCurrProjectChange(object sender, ProjectChangeEventArgs e)
        {
            WSSystem.GetSystem().WriteLog("WSACategory", WSBUtility.LOG_LEVEL.DEBUG, "project change WCategoryPanel_OnCurrProjectChange s");
            WCategoryPanel_OnGeneralOptionModify(this, null);
            WSSystem.GetSystem().WriteLog("WSACategory", WSBUtility.LOG_LEVEL.DEBUG, "project change WCategoryPanel_OnCurrProjectChange e");
        }

        #endregion

        #region "OnGeneralOptionModify"

        /// <summary>
        /// In single-layer mode, reloads LayoutFontSize and applies it to every button and to the
        /// Bin. The Bin is capped at 16, so a size of 18 gives 18 for the buttons and 16 for the
        /// Bin.
        /// </summary>
        private void WCategoryPanel_OnGeneralOptionModify(object sender, EventArgs e)
        {
            if ((object)WSSystem.GetSystem() != null && (object)WSSystem.GetSystem().GetCurrProject() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                {
                    List<WCLabelID> vLabels = new List<WCLabelID>();

                    if ((object)WSSystem.GetSystem() != null && (object)WSSystem.GetSystem().GetCurrProject() != null)
                    {
                        if (WSSystem.GetSystem().GetCurrProject().GetProjectSetting().IsLabelDisplayed(WCLabelID.LABEL_LOCAL))
                            vLabels.Add(WCLabelID.LABEL_LOCAL);
                        if (WSSystem.GetSystem().GetCurrProject().GetProjectSetting().IsLabelDisplayed(WCLabelID.LABEL_GOOGLE))
                            vLabels.Add(WCLabelID.LABEL_GOOGLE);

                        m_FontSize = WSSystem.GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;

                        // The Bin is set inside the loop, so with an empty list it keeps its
                        // previous size.
                        foreach (WCategoryButton selButton in GoogleListBox.Items)
                        {
                            //v8.7.3.0 [修改] : 修改 Category 對 DPI 125, 150, , 175, 200 顯示的寬度20220623
                            selButton.FontSize = m_FontSize;

                            if (m_FontSize > 16)
                                Bin.FontSize = 16;
                            else
                                Bin.FontSize = m_FontSize;
                        }
                    }
                }
            }
        }

        #endregion

        #region "OnGetCard"

        /// <summary>
        /// Tracks card-query state. BEGIN marks loading as unfinished. COMMIT marks it finished and
        /// queues UpdateListContextMenu on the dispatcher, so the menu is changed on the UI thread.
        /// </summary>
        private void WCategoryPanel_OnGetCard(object sender, GetCardEventArgs e)
        {

            if (e.state == SQLCommandState.SQLSTATE_BEGIN)
            {
                m_bGetCardFinish = false;
            }
            else if (e.state == SQLCommandState.SQLSTATE_COMMIT)
            {
                m_bGetCardFinish = true;
                Dispatcher.BeginInvoke(new UpdateListContextMenuDelegate(UpdateListContextMenu), null);
            }
        }

        #endregion

        #region "OnGoogleSettingModify"

        private void WCategoryPanel_OnGoogleSettingModify(object sender, EventArgs e)
        {

        }

        #endregion

        #region "OnIndexChange"

        /// <summary>
        /// Index changes raised by other senders are copied into CardCollection; this panel's own
        /// notifications are skipped.
        /// </summary>
        private void WCategoryPanel_OnIndexChange(object sender, IndexChangeEventArgs e)
        {
            if (sender == this)
                return;

            if ((object)WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection != null)
                {
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.SetIndexInfo(e.sType, e.IndexLang, e.strKey);
                }
            }
        }

        #endregion

        #region "OnLostEdit"

        /// <summary>
        /// Finishes a rename or new-category edit raised by a button. The checks below on lParam
        /// and Param decide whether the last list entry is removed or a button's name is copied
        /// from the tree. Each path also re-sorts, reloads the list, or both. Afterwards, loaded
        /// cards carrying the current category take its name and sync work is resumed.
        /// </summary>
        private void WCategoryPanel_OnLostEdit(object sender, LostEditEventArgs e)
        {
            if (sender is WCategoryButton && WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCurrProject() != null && WSSystem.GetSystem().GetDB() != null)
            {
                WCategoryButton button = sender as WCategoryButton;
                // Detaching here pairs with the attach in AddItem, ModifyItem and the double-click
                // handler, so the next edit subscribes afresh.
                button.OnLostEdit -= new WCategoryButton.EventLostEdit(WCategoryPanel_OnLostEdit);
                WCLabelID LabelID = button.LabelID;

                // lParam is cast to bool, so it must hold a boxed bool.
                if ((bool)e.lParam == false)
                {
                    if (e.Param == null)
                    {
                        #region new code
                        // Removes the entry at Count - 1, the last one in the list, then rebuilds
                        // the order and the content.
                        m_GoogleCategoryCollection.RemoveAt(m_GoogleCategoryCollection.Count - 1);
                        SortGoogleCategory();
                        ReloadLocalCategory();
                        #endregion
                    }
                    else
                    {
                        if (m_GoogleTree != null)
                        {
                            // A disconnected tree is re-fetched. On failure the error is shown,
                            // but the name lookup below still runs.
                            if (!m_GoogleTree.IsDBConnected())
                            {
                                Guid DBGUID = WSSystem.GetSystem().GetCurrProject().DBID;
                                WSResult result = WSSystem.GetSystem().GetDB().GetDBTree(DBGUID, (int)WSSystem.GetSystem().GetDefaultLabel(), out m_GoogleTree);
                                if (!result.Success)
                                {
                                    WSSystem.GetSystem().WriteLog("WSACategoryPanel", LOG_LEVEL.ERROR, "DB Connection error");
                                    WSSystem.GetSystem().ShowMessageBox(result.RetMsg, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                                }

                            }
                            // The button's name is refreshed from the tree entry for the edited
                            // ID, not from the event.
                            string szCate = m_GoogleTree.GetCategoyName((string)e.Param);
                            foreach (WCategoryButton btn in m_GoogleCategoryCollection)
                            {
                                if (btn != null)
                                {
                                    if (btn.CategoryID == (string)e.Param)
                                    {
                                        if (btn.CategoryName != szCate)
                                        {
                                            btn.CategoryName = szCate;
                                        }
                                        break;
                                    }
                                }
                            }
                        }

                        ReloadLocalCategory();
                    }
                }
                else
                {
                    // With lParam true, the button named by Param takes its name from
                    // m_GoogleTree, and the list is then re-sorted and reloaded.
                    string szCate = m_GoogleTree.GetCategoyName((string)e.Param);
                    foreach (WCategoryButton btn in m_GoogleCategoryCollection)
                    {
                        if (btn != null)
                        {
                            if (btn.CategoryID == (string)e.Param)
                            {
                                if (btn.CategoryName != szCate)
                                {
                                    btn.CategoryName = szCate;
                                }
                                break;
                            }
                        }
                    }
                    SortGoogleCategory();
                    ReloadLocalCategory();
                }
            }

            // Every loaded card that carries the current category gets that category's name as
            // CardCollection currently holds it.
            if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory() != null)
            {
                foreach (WSCard card in WSSystem.GetSystem().GetGlobalObj().CardCollection.CardCollection)
                {
                    for (int i = 0; i < card.Category.Count; i++)
                    {
                        if (card.Category[i].ID == WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID)
                        {
                            card.Category[i].Name = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().Name;
                            break;
                        }
                    }
                }
            }
            // Resumes the sync work paused by AddItem or ModifyItem. It runs even when the checks
            // above failed.
            WSSystem.GetSystem().GetCommand().RunGoogleSyncWork(GoogleSyncWork.GSW_START);
        }

        #endregion

        #region "OnRestoreRecycleBin"

        private void WCategoryPanel_OnRestoreRecycleBin(object sender, EventArgs e)
        {
            RestoreRecycleBin();
        }

        #endregion

        #region "OnSearchDB"

        /// <summary>
        /// Reacts to the start and end of a search. Starting one sets m_bSearch, unchecks the Bin
        /// and clears the list selection, which SelectionChanged accepts in search mode. Ending one
        /// that is not flagged bFromCategory restores a selection. In single-layer mode that is the
        /// button still marked IsSelected, or else the recycle bin. In multi-layer mode it is the
        /// recycle bin, when that was the saved category.
        /// </summary>
        private void WCategoryPanel_OnSearchDB(object sender, EventArgs e)
        {
            WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "WCategoryPanel_OnSearchDB   GoogleListBox.SelectedIndex = -1  857");
            if (((SearchEventArgs)e).bEnableSearch)
            {
                WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "WCategoryPanel_OnSearchDB   GoogleListBox.SelectedIndex = -1  859");

                // Search mode is set before the selection is cleared, so SelectionChanged sees it.
                m_bSearch = true;
                if (Bin.IsChecked == true)
                    Bin.IsChecked = new System.Nullable<bool>(false);

                GoogleListBox.SelectedIndex = -1;

                WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "WCategoryPanel_OnSearchDB   GoogleListBox.SelectedIndex = -1  864");
            }
            else
            {
                // Ending a search flagged bFromCategory leaves the selection as it is.
                if (!((SearchEventArgs)e).bFromCategory)
                {
                    WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "WCategoryPanel_OnSearchDB 872");

                    m_bSearch = false;
                    bool bFinded = false;

                    if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                    {
                        WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "WCategoryPanel_OnSearchDB 877");

                        int iIndex = 0;
                        foreach (WCategoryButton btn in m_GoogleCategoryCollection)
                        {
                            if (btn.IsSelected)
                            {
                                WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "WCategoryPanel_OnSearchDB 884");

                                GoogleListBox.SelectedIndex = iIndex;
                                bFinded = true;
                                break;
                            }
                            iIndex++;

                            // While no button has been found selected and the list has no
                            // selection, a button whose name equals the current category's name is
                            // marked IsSelected. That mark does not set bFinded.
                            if (!bFinded)
                            {
                                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory() != null && GoogleListBox.SelectedIndex == -1)
                                {
                                    if (btn.CategoryName == WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().Name)
                                    {
                                        btn.IsSelected = true;

                                        WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "WCategoryPanel_OnSearchDB 902");
                                        WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "aButton.CategoryName : " + btn.CategoryName);
                                    }
                                }
                            }
                        }

                        // With no selected button found, the recycle bin becomes the view, unless
                        // the Bin is already checked.
                        if (!bFinded)
                        {
                            if (!(Bin.IsChecked == true))
                            {
                                Bin.IsChecked = new System.Nullable<bool>(true);
                                WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "SelectRecycleBin WCategoryPanel_OnSearchDB 875");
                                SelectRecycleBin();
                            }
                        }
                    }
                    else
                    {
                        // In multi-layer mode only a saved recycle category is restored here.
                        string szCategoryID = "";
                        GetLastCategoryID(ref szCategoryID);

                        if (!string.IsNullOrEmpty(szCategoryID))
                        {
                            if (WCSpecCategory.IsRecycle(szCategoryID))
                            {
                                Bin.IsChecked = new System.Nullable<bool>(true);
                                WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "SelectRecycleBin WCategoryPanel_OnSearchDB 889");
                                SelectRecycleBin();
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region "OnSelectRecycleBin"

        /// <summary>
        /// Selects the recycle bin when another sender asks for it; requests from this panel are
        /// ignored.
        /// </summary>
        private void WCategoryPanel_OnSelectRecycleBin(object sender, EventArgs e)
        {
            if (sender == this)
                return;

            Bin.IsChecked = new System.Nullable<bool>(true);
            SelectRecycleBin();

            WSSystem.GetSystem().WriteLog("WSACategory", LOG_LEVEL.DEBUG, "WCategoryPanel_OnSelectRecycleBin 436");
        }

        #endregion

        #region "OnShowDuplicatedResult"

        /// <summary>
        /// Enters or leaves the duplicate-compare view. Showing it clears the list selection, or
        /// each grid's selection, and unchecks the Bin. Hiding it restores the previous category by
        /// re-marking and selecting a button; if none is marked, the recycle bin is selected.
        /// Multi-layer mode uses the saved category ID instead.
        /// </summary>
        private void WCategoryPanel_OnShowDuplicatedResult(object sender, bool bShow, DuplicateResultBarType tType)
        {
            m_bDuplicatedCompare = bShow;
            if (bShow)
            {
                if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                {
                    // With m_bDuplicatedCompare already true, the cleared selection is accepted by
                    // SelectionChanged instead of being undone.
                    GoogleListBox.SelectedIndex = -1;
                    Bin.IsChecked = new System.Nullable<bool>(false);
                }
                else
                {
                    if (CategoryUpGrid.Children != null)
                    {
                        foreach (object o in CategoryUpGrid.Children)
                        {
                            if (o is MultiLayerCategoryGrid)
                            {
                                MultiLayerCategoryGrid layerGrid = o as MultiLayerCategoryGrid;
                                layerGrid.SetSelectNull();
                            }
                        }
                    }
                }
            }
            else
            {
                int index = 0;
                if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                {
                    foreach (WCategoryButton btn in m_GoogleCategoryCollection)
                    {
                        // Unless a duplicate delete just ran, a button whose name equals the
                        // current category's name is marked IsSelected while the list has no
                        // selection.
                        if (!WSSystem.GetSystem().GetGlobalObj().CardCollection.DuplicateDelAction)
                        {
                            CateItem currentCate = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                            WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.WARNING, "m_GoogleCategoryCollection 526 " + (currentCate != null ? currentCate.Name : ""));
                            WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.WARNING, "GoogleListBoxSelectindex :" + GoogleListBoxSelectindex);
                            if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory() != null && GoogleListBox.SelectedIndex == -1)
                            {
                                WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.WARNING, "m_GoogleCategoryCollection 529"+ WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().Name);
                                if (btn.CategoryName == WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().Name)
                                    btn.IsSelected = true;
                            }
                        }
                        if (btn.IsSelected)
                        {
                            WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "SelectRecycleBin index " + index);
                            // Showing the result set SelectedIndex to -1, which SelectionChanged
                            // recorded as "-1". The loop index is therefore used unless another
                            // selection was recorded in between; a recorded index such as "4" is
                            // parsed and used instead.
                            if (GoogleListBoxSelectindex!="-1"&& GoogleListBoxSelectindex != "")
                            {
                                GoogleListBox.SelectedIndex = Convert.ToInt32(GoogleListBoxSelectindex);
                            }
                            else GoogleListBox.SelectedIndex = index;
  
                            m_bRecycle = false;
                            return;
                        }
                        index++;
                    }
                    // No marked button was found, so the recycle bin becomes the view.
                    if (GoogleListBox.SelectedIndex == -1)
                    {
                        m_bRecycle = true;
                        m_bDuplicatedCompare = false;
                        Bin.IsChecked = new System.Nullable<bool>(true);
                        SelectRecycleBin();
                    }
                }

                else
                {
                    // In multi-layer mode, a saved recycle ID selects the Bin; any other saved ID
                    // is restored by each grid's SetLastSelectedItem.
                    string szCategoryID = "";
                    GetLastCategoryID(ref szCategoryID);
                    if (!String.IsNullOrEmpty(szCategoryID))
                    {
                        if (WCSpecCategory.IsRecycle(szCategoryID))
                        {
                            m_bRecycle = true;
                            m_bDuplicatedCompare = false;
                            Bin.IsChecked = new System.Nullable<bool>(true);
                            WSSystem.GetSystem().WriteLog("WCACategory", LOG_LEVEL.DEBUG, "SelectRecycleBin WCategoryPanel_OnShowDuplicatedResult 546");
                            SelectRecycleBin();
                        }
                        else
                        {
                            if (CategoryUpGrid.Children != null)
                            {
                                foreach (object o in CategoryUpGrid.Children)
                                {
                                    if (o is MultiLayerCategoryGrid)
                                    {
                                        MultiLayerCategoryGrid layerGrid = o as MultiLayerCategoryGrid;
                                        layerGrid.SetLastSelectedItem();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region "OnUpdateAllCategoryNumber"

        /// <summary>
        /// The full refresh is queued on the dispatcher instead of running inside the event.
        /// </summary>
        private void WCategoryPanel_OnUpdateAllCategoryNumber(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new UpdateAllCategoryNumberDelegate(UpdateAllCategoryNumber), null);
        }

        #endregion

        #region "OnUpdateCategoryCount"

        /// <summary>
        /// Unlike the other count events, this one updates the Bin count directly, on the thread
        /// that raised the event.
        /// </summary>
        private void WCategoryPanel_OnUpdateCategoryCount(object sender, EventArgs e)
        {
            UpdateRecycle();
        }

        #endregion

        #region "OnUpdateCategoryNumber"

        /// <summary>
        /// The ID list is passed as the single argument of the queued UpdateCategoryNumber call.
        /// </summary>
        private void WCategoryPanel_OnUpdateCategoryNumber(object sender, List<string> vCategoryID)
        {
            object[] oParam = new object[] { vCategoryID };
            Dispatcher.BeginInvoke(new UpdateCategoryNumberDelegate(UpdateCategoryNumber), oParam);
        }

        #endregion

        #region "OnViewModeSwitch"

        /// <summary>
        /// Adjusts the panel when the view mode changes. Leaving the detail view refreshes all
        /// counts. Entering it collapses CategoryGrid's second row to 0 pixels, and any other view
        /// gives that row 45 pixels.
        /// </summary>
        private void WCategoryPanel_OnViewModeSwitch(object sender, SwitchModeEventArgs e)
        {
            if (e.PreVM == ViewMode.VM_DETAIL)
            {
                Dispatcher.BeginInvoke(new UpdateAllCategoryNumberDelegate(UpdateAllCategoryNumber), null);
            }
            if (e.CurrentVM == ViewMode.VM_DETAIL)
            {
                // Either way the grid needs at least two row definitions; otherwise the height is
                // left alone.
                if (CategoryGrid.RowDefinitions.Count >= 2)
                {
                    GridLength height = new GridLength(0, GridUnitType.Pixel);
                    CategoryGrid.RowDefinitions[1].Height = height;
                }
            }
            else
            {
                if (CategoryGrid.RowDefinitions.Count >= 2)
                {
                    GridLength height = new GridLength(45, GridUnitType.Pixel);
                    CategoryGrid.RowDefinitions[1].Height = height;
                }
            }

            // After a 500 ms pause on a pool thread, the selected entry is scrolled into view. The
            // call goes back through the dispatcher because ScrollIntoView must run on the UI
            // thread.
            ThreadPool.QueueUserWorkItem((a) =>
            {
                Thread.Sleep(500);
                Dispatcher.BeginInvoke(new ListBoxScrollDelegate(GoogleListBoxScroll), null);
            });
        }

        #endregion

        private void WorldCardListItem_RightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion
    }
}
