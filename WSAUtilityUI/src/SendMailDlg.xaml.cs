/*
 * Lets the user pick contact cards from a list and route them into To, CC, BCC and attachment
 * boxes, then passes those four lists and an encoding flag to the system's SendMail. The list
 * starts with the cards given to the constructor. A quick search or the advanced search dialog
 * replaces it; their results come back through QueryReturn, are queued onto the UI thread, and
 * reach AddCard, which keeps only rows whose command ID matches m_QueryID. A timer debounces
 * selection changes into m_selectCards, and both the routing buttons and the drag code read that
 * list. Dragging rows shows an adorner and opens the boxes to drops, and a drop on a box runs that
 * box's button handler. Column reorders in the grid are copied into the shared column definition
 * list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace WSAUtilityUI
{
    using System.Windows.Controls;
    using System.Windows.Media;
    using WCSQLDB;
    using MiriVio;
    using WSBSystem;

    public partial class SendMailDlg : System.Windows.Window
    {
        /// <summary>
        /// Column definitions that InitialColumnList fills when the list loads. The same entries
        /// drive both the visible grid and the hidden drag-preview grid, and SetName writes each
        /// header text into them.
        /// </summary>
        private List<ColumnDefine> m_vColDef;
        /// <summary>
        /// Command ID of the search whose results are accepted. AdvanceSearch writes it through its
        /// out parameter and the advanced dialog sets it through SetQueryID. AddCard drops any
        /// callback that carries a different ID, so rows from an earlier search that arrive late
        /// never mix into the current list.
        /// </summary>
        private Guid m_QueryID = Guid.Empty;
        /// <summary>
        /// Global sort field as it was when the list loaded. Load overrides the global field with
        /// Name1, and the Closed handler writes this value back.
        /// </summary>
        private WCFieldID m_SortedID;
        /// <summary>
        /// Items source of WSlist. The constructor seeds it, and each search clears it and refills
        /// it through AddCard.
        /// </summary>
        private WSCardCollection CardCollection { get; set; }

        /// <summary>
        /// A new advanced search dialog is created on every click and stored here.
        /// </summary>
        MailSearchDlg m_AdvanceSearchDlg;
        /// <summary>
        /// These delegate types wrap methods for Dispatcher.BeginInvoke, so callbacks that may run
        /// off the UI thread can queue their UI work instead of touching controls directly.
        /// </summary>
        private delegate void UpdateCardCollectionDelegate(List<WSCard> vCard);
        private delegate void AddCardDelegate(Guid CommandID, WSCard aCard, SQLCommandState state, bool bUpdate);
        private delegate void DisplayWarringDelegate(string szWarring);
        private delegate void UnDisplayWarringDelegate();
        private delegate void UpdateUIControlDelegate();

        int m_WebCurrentPage = 0;
        int m_WebTotalPage = 0;
        /// <summary>
        /// Set to true when a quick or advanced search begins. Only BeginAdvanceSearch sets
        /// m_bAdvanceSearch.
        /// </summary>
        bool m_bSearch = false;
        bool m_bAdvanceSearch = false;
        string m_szSearchKey = "";

        //hiding the maximize and minimize buttons
        const int GWL_STYLE = -16;
        /// <summary>
        /// Bits of the window style value. WSlist_Loaded masks both out with &amp; ~, so every
        /// other style bit stays as GetWindowLong returned it.
        /// </summary>
        const int WS_MAXIMIZEBOX = 0x10000; //maximize button
        const int WS_MINIMIZEBOX = 0x20000; //minimize button

        /// <summary>
        /// Win32 call that reads a window long value. With GWL_STYLE it returns the current style
        /// bits of the window handle.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hwnd, int index);

        /// <summary>
        /// Writes a window long value back. Here it stores the style with the maximize and minimize
        /// bits cleared.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        //constructor
        public SendMailDlg(List<WSCard> vCard, bool bEnablePage, string szPageInfo)
        {
            // Must run first so the named controls exist before their captions are set below.
            InitializeComponent();
            // Captions are loaded from the UI string file only when the system object exists;
            // otherwise the XAML defaults stay.
            if (GetSystem() != null)
            {
                Title = GetSystem().GetUIString("WSAUTILITYUI.MLG", 22);
                SearchText.Text = GetSystem().GetUIString("WSAUTILITYUI.MLG", 106) + ":";
                SearchBtn.Content = GetSystem().GetUIString("WSAUTILITYUI.MLG", 106);
                AdvanceSearchBtn.Content = GetSystem().GetUIString("WSAUTILITYUI.MLG", 105);
                // The four routing buttons get " ->" after their localized text, pointing toward
                // the boxes they fill.
                SendToBtn.Content = GetSystem().GetUIString("WSAUTILITYUI.MLG", 23) + " ->";
                CCBtn.Content = GetSystem().GetUIString("WSAUTILITYUI.MLG", 24) + " ->";
                BCCBtn.Content = GetSystem().GetUIString("WSAUTILITYUI.MLG", 25) + " ->";
                AttatchBtn.Content = GetSystem().GetUIString("WSAUTILITYUI.MLG", 26) + " ->";
                AnsiRadioBtn.Content = GetSystem().GetUIString("WSAUTILITYUI.MLG", 185);
                UniCodeRadioBtn.Content = GetSystem().GetUIString("WSAUTILITYUI.MLG", 186);
                OKBtn.Content = GetSystem().GetUIString("WSAUTILITYUI.MLG", 34);
                CancelBtn.Content = GetSystem().GetUIString("WSAUTILITYUI.MLG", 35);
            }
            // Starts empty and is filled only when the list loads.
            m_vColDef = new List<ColumnDefine>();
            CardCollection = new WSCardCollection();
            CardCollection.AddRange(vCard);
            // Closed restores the global sort field, and Enter in the search box runs the quick
            // search.
            Closed += new EventHandler(SendMailDlg_Closed);
            SearchKey.KeyDown += new KeyEventHandler(SearchKey_KeyDown);
            // The same card list goes into MailEditorDlg.SelectedCard. WSlist_Loaded reads it back
            // to pre-fill the To box, and Window_Closing sets it to null.
            MailEditorDlg.SelectedCard = vCard;
        }

        /// <summary>
        /// Enable and Disable queue the change on the dispatcher instead of applying it at once, so
        /// the controls change after the current handler returns.
        /// </summary>
        private void Disable()
        {
            this.Dispatcher.BeginInvoke(new UpdateUIControlDelegate(disalbeUI));
        }

        private void Enable()
        {
            this.Dispatcher.BeginInvoke(new UpdateUIControlDelegate(enableUI));
        }

        /// <summary>
        /// Only the search controls are switched off. The routing, OK and Cancel buttons stay
        /// usable while results are still arriving.
        /// </summary>
        private void disalbeUI()
        {
            SearchKey.IsEnabled = false;
            SearchBtn.IsEnabled = false;
            AdvanceSearchBtn.IsEnabled = false;
        }

        private void enableUI()
        {
            SearchKey.IsEnabled = true;
            SearchBtn.IsEnabled = true;
            AdvanceSearchBtn.IsEnabled = true;
        }

        /// <summary>
        /// Enter reuses the click handler with null event arguments; SearchBtn_Click reads only
        /// SearchKey.Text, so the null is never dereferenced.
        /// </summary>
        private void SearchKey_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SearchBtn_Click(sender, null);
            }
        }

        /// <summary>
        /// Undoes the Name1 override that WSlist_Loaded applied to the global sort field. If the
        /// list never loaded, m_SortedID still holds default(WCFieldID).
        /// </summary>
        private void SendMailDlg_Closed(object sender, EventArgs e)
        {
            WSSystem.GetSystem().SortField = m_SortedID;
        }
        #region DataSource

        /// <summary>
        /// Thin wrappers that fetch the process-wide system object on each call and forward to it.
        /// </summary>
        WCGlobalObject GetGlobalObj()
        {
            return WSSystem.GetSystem().GetGlobalObj();
        }

        DBLayer GetDB()
        {
            return WSSystem.GetSystem().GetDB();
        }

        string GetUIString(string szFile, int StringID)
        {
            return WSSystem.GetSystem().GetUIString(szFile, StringID);
        }

        WSEvent GetEvent()
        {
            return WSSystem.GetSystem().GetEvent();
        }

        /// <summary>
        /// Replaces the list contents inside one BeginEdit/CommitEdit batch, adding each card in
        /// input order.
        /// </summary>
        void UpdateCardCollection(List<WSCard> vCard)
        {
            CardCollection.Clear();
            CardCollection.BeginEdit();
            foreach (WSCard aCard in vCard)
            {
                CardCollection.Add(aCard);
            }
            CardCollection.CommitEdit();
        }

        /// <summary>
        /// Builds one OR-tree of LIKE conditions that match the same key against many contact
        /// fields, then starts the search with QueryReturn as the per-row callback. The return
        /// value tells only whether the search started. The rows arrive later through the callback.
        /// A null or empty key returns false and leaves m_szSearchKey unchanged.
        /// </summary>
        bool QuickDBSearch(Guid DBid, string szKey, int Page = 1)
        {
            bool bRet = false;
            if (!string.IsNullOrEmpty(szKey))
            {
                m_szSearchKey = szKey;
                WSResult wsResult = new WSResult();
                wsResult.Success = false;

                QueryCondiction vmQc = null;
                List<QueryCondiction> vQc = new List<QueryCondiction>();

                if (!string.IsNullOrEmpty(szKey))
                {
                    // Each condition compares one field category with the key using the like
                    // comparison.
                    var qcName = GetDB().SetQueryCondiction(WCFieldCateID.Name, szKey, Compare_Condiction.like);
                    var qcNameFirst = GetDB().SetQueryCondiction(WCFieldCateID.First_Name, szKey, Compare_Condiction.like);
                    var qcNameLast = GetDB().SetQueryCondiction(WCFieldCateID.Last_Name, szKey, Compare_Condiction.like);
                    var qcOrgCompany = GetDB().SetQueryCondiction(WCFieldCateID.Company, szKey, Compare_Condiction.like);
                    var qcEmailAddress = GetDB().SetQueryCondiction(WCFieldCateID.Office_Email, szKey, Compare_Condiction.like);
                    var qcTelLabelNumber = GetDB().SetQueryCondiction(WCFieldCateID.Office_TEL, szKey, Compare_Condiction.like);
                    var qcOrganization = GetDB().SetQueryCondiction(WCFieldCateID.Company, szKey, Compare_Condiction.like);
                    var qcNickName = GetDB().SetQueryCondiction(WCFieldCateID.Nick_Name, szKey, Compare_Condiction.like);
                    var qcUrl = GetDB().SetQueryCondiction(WCFieldCateID.Office_Web, szKey, Compare_Condiction.like);
                    var qcNote = GetDB().SetQueryCondiction(WCFieldCateID.Note, szKey, Compare_Condiction.like);
                    var qcOrgDepartment = GetDB().SetQueryCondiction(WCFieldCateID.Department, szKey, Compare_Condiction.like);
                    var qcIM = GetDB().SetQueryCondiction(WCFieldCateID.Skype, szKey, Compare_Condiction.like);
                    var qcSNS = GetDB().SetQueryCondiction(WCFieldCateID.OtherSocial, szKey, Compare_Condiction.like);
                    var qcCustom = GetDB().SetQueryCondiction(WCFieldCateID.User_Define, szKey, Compare_Condiction.like);

                    // The chain is built left-deep. After the first four calls the tree is (((Name
                    // OR First_Name) OR Last_Name) OR Company) OR Office_Email, and each later
                    // call wraps the whole tree again.
                    vmQc = GetDB().QueryCondictionBinding(qcName, qcNameFirst, Binding_Method.Binding_OR);
                    vmQc = GetDB().QueryCondictionBinding(vmQc, qcNameLast, Binding_Method.Binding_OR);
                    vmQc = GetDB().QueryCondictionBinding(vmQc, qcOrgCompany, Binding_Method.Binding_OR);
                    vmQc = GetDB().QueryCondictionBinding(vmQc, qcEmailAddress, Binding_Method.Binding_OR);
                    vmQc = GetDB().QueryCondictionBinding(vmQc, qcTelLabelNumber, Binding_Method.Binding_OR);
                    vmQc = GetDB().QueryCondictionBinding(vmQc, qcOrganization, Binding_Method.Binding_OR);
                    vmQc = GetDB().QueryCondictionBinding(vmQc, qcNickName, Binding_Method.Binding_OR);
                    vmQc = GetDB().QueryCondictionBinding(vmQc, qcUrl, Binding_Method.Binding_OR);
                    vmQc = GetDB().QueryCondictionBinding(vmQc, qcNote, Binding_Method.Binding_OR);
                    vmQc = GetDB().QueryCondictionBinding(vmQc, qcOrgDepartment, Binding_Method.Binding_OR);
                    vmQc = GetDB().QueryCondictionBinding(vmQc, qcIM, Binding_Method.Binding_OR);
                    vmQc = GetDB().QueryCondictionBinding(vmQc, qcSNS, Binding_Method.Binding_OR);
                    vmQc = GetDB().QueryCondictionBinding(vmQc, qcCustom, Binding_Method.Binding_OR);

                    // The middle-name field joins the search only when the product shows middle
                    // names.
                    if (WSSystem.GetSystem().GetProduct().IsDisplayMiddleName)
                    {
                        var qcNameMiddle = GetDB().SetQueryCondiction(WCFieldCateID.Middle_Name, szKey, Compare_Condiction.like);
                        vmQc = GetDB().QueryCondictionBinding(vmQc, qcNameMiddle, Binding_Method.Binding_OR);
                    }

                    //Japan Name
                    if ((WSSystem.GetSystem().GetProduct().IsDisplayJapanPhonetic)
                        || (WSSystem.GetSystem().GetProduct().IsDisplayKoreanPhonetic))
                    {
                        // Phonetic name fields are searched when either Japanese or Korean
                        // phonetic display is on.
                        var qcNamePhonetic1 = GetDB().SetQueryCondiction(WCFieldCateID.Pronu_Name, szKey, Compare_Condiction.like);
                        var qcNamePhonetic2 = GetDB().SetQueryCondiction(WCFieldCateID.Pronu_First_Name, szKey, Compare_Condiction.like);
                        var qcNamePhonetic3 = GetDB().SetQueryCondiction(WCFieldCateID.Pronu_Last_Name, szKey, Compare_Condiction.like);
                        var qcNamePhonetic4 = GetDB().SetQueryCondiction(WCFieldCateID.Pronu_Name, szKey, Compare_Condiction.like);

                        vmQc = GetDB().QueryCondictionBinding(vmQc, qcNamePhonetic1, Binding_Method.Binding_OR);
                        vmQc = GetDB().QueryCondictionBinding(vmQc, qcNamePhonetic2, Binding_Method.Binding_OR);
                        vmQc = GetDB().QueryCondictionBinding(vmQc, qcNamePhonetic3, Binding_Method.Binding_OR);
                        vmQc = GetDB().QueryCondictionBinding(vmQc, qcNamePhonetic4, Binding_Method.Binding_OR);
                    }
                    // The whole OR-tree is the only element of vQc, so the outer Binding_OR passed
                    // to AdvanceSearch has a single member.
                    vQc.Add(vmQc);
                    // AdvanceSearch writes the new command ID into m_QueryID, and AddCard later
                    // compares each callback's ID against it.
                    wsResult = GetDB().AdvanceSearch(DBid, vQc, out m_QueryID, Binding_Method.Binding_OR, QueryReturn);
                    bRet = wsResult.Success;
                }
            }
            return bRet;
        }

        //查询关联点击传下去的回调函数
        void QueryReturn(Guid CommandID, ref WSCard aCard, SQLCommandState state, bool bUpdate)
        {
            // The array order must match the AddCardDelegate parameters (CommandID, aCard, state,
            // bUpdate), because BeginInvoke passes the array items as those arguments in order.
            // The card reference is copied now, so later reassignment of the ref parameter by the
            // caller is not seen.
            object[] objs = new object[4];
            objs[0] = CommandID;
            objs[1] = aCard;
            objs[2] = state;
            objs[3] = bUpdate;

            // Queues AddCard on the UI thread, so the collection bound to WSlist is only changed
            // there.
            this.Dispatcher.BeginInvoke(new AddCardDelegate(AddCard), objs);
        }

        /// <summary>
        /// Callback the advanced dialog uses to register the command ID of the search it started,
        /// so AddCard accepts its rows.
        /// </summary>
        void SetQueryID(Guid QueryID)
        {
            m_QueryID = QueryID;
        }

        /// <summary>
        /// Callback the advanced dialog runs when its search starts. It empties the list and locks
        /// the search controls until the first result reaches AddCard.
        /// </summary>
        void BeginAdvanceSearch()
        {
            CardCollection.Clear();
            Disable();
            m_bSearch = true;
            m_bAdvanceSearch = true;
        }

        /// <summary>
        /// Queues the warning panel display. DisplayWarring ignores a null or empty message, so
        /// such a call leaves the panel as it was.
        /// </summary>
        void ShowWarringMessage(string szWarring)
        {
            this.Dispatcher.BeginInvoke(new DisplayWarringDelegate(DisplayWarring), szWarring);
        }

        void DisplayWarring(string szWarring)
        {
            if (!string.IsNullOrEmpty(szWarring))
            {
                ListViewWarring.Visibility = Visibility.Visible;
                ListViewWarringText.Text = szWarring;
            }
        }

        /// <summary>
        /// AddCard calls this on every callback, so the warning panel collapses as soon as any
        /// result arrives.
        /// </summary>
        void HideWarringMessage()
        {
            this.Dispatcher.BeginInvoke(new UnDisplayWarringDelegate(UnDisplayWarring));
        }

        void UnDisplayWarring()
        {
            ListViewWarring.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs on the UI thread once per callback. Search controls are re-enabled and the warning
        /// hidden on every call, even for a stale command ID. For the current ID the state steps
        /// are independent, so one call can begin a batch, add a card and commit. Example: (BEGIN,
        /// null), (other, card1), (other, card2), (COMMIT, null) adds two rows inside one edit
        /// batch.
        /// </summary>
        void AddCard(Guid CommandID, WSCard aCard, SQLCommandState state, bool bUpdate)
        {
            Enable();
            HideWarringMessage();
            if (CommandID == m_QueryID)
            {
                if (state == SQLCommandState.SQLSTATE_BEGIN)
                    CardCollection.BeginEdit();

                if (aCard != null)
                    CardCollection.Add(aCard);

                if (state == SQLCommandState.SQLSTATE_COMMIT)
                    CardCollection.CommitEdit();
            }
        }

        #endregion

        #region ClickEvent
        /// <summary>
        /// 快速搜寻
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            // An empty key does nothing, and the controls stay enabled.
            if (!string.IsNullOrEmpty(SearchKey.Text))
            {
                //disable some button
                Disable();

                // The list is cleared before the search starts, so rows from the new query never
                // mix with old ones.
                CardCollection.Clear();
                Guid DBID = WSSystem.GetSystem().GetCurrProject().DBID;
                QuickDBSearch(DBID, SearchKey.Text, 1);
                // Set whatever QuickDBSearch returns. The controls stay disabled until a callback
                // reaches AddCard.
                m_bSearch = true;
            }
        }

        private void AdvanceSearchBtn_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets three callbacks. BeginAdvanceSearch runs when a search starts,
            // SetQueryID records its command ID, and QueryReturn delivers each row. Advanced
            // results therefore take the same AddCard path as quick search.
            m_AdvanceSearchDlg = new MailSearchDlg(
                false,
                new MailSearchDlg.StartSearchDelegate(BeginAdvanceSearch),
                new MailSearchDlg.SetQueryIDDelegate(SetQueryID),
                new MailSearchDlg.SearchLocalContact(QueryReturn));
            // ShowDialog is modal, so this handler returns only after the advanced dialog closes.
            m_AdvanceSearchDlg.Owner = this;
            m_AdvanceSearchDlg.ShowDialog();
        }
        #endregion
        #region ListViewControl
        /// <summary>
        /// Fixed four-column layout, with widths in pixels. The list is cleared first, so a
        /// repeated call does not duplicate columns.
        /// </summary>
        void InitialColumnList(ref List<ColumnDefine> vDef)
        {
            vDef.Clear();

            ColumnDefine colDef = new ColumnDefine(WCFieldID.Name1, 120);
            vDef.Add(colDef);

            colDef = new ColumnDefine(WCFieldID.Office_TEL1, 150);
            vDef.Add(colDef);

            colDef = new ColumnDefine(WCFieldID.Office_Email1, 150);
            vDef.Add(colDef);

            colDef = new ColumnDefine(WCFieldID.Position1, 200);
            vDef.Add(colDef);
        }


        //Event
        void WSlist_Loaded(object sender, RoutedEventArgs e)
        {
            // The hidden list is not placed in this window's visual tree. It is the drag preview
            // handed to DragAdorner, so it gets its own GridView with matching columns.
            HideListView = new ListView();
            GridView gridView = new GridView();
            HideListView.View = gridView;
            
            // The item container style stretches cell content across the column width.
            Style style = new Style();
            style.TargetType = typeof(ListViewItem);
            style.Setters.Add(new Setter(HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
            HideListView.ItemContainerStyle = style;

            if (GetSystem() != null)
            {
                // Saves the global sort field before it is overwritten with Name1 below. The
                // Closed handler restores it.
                m_SortedID = GetSystem().SortField;

                InitialColumnList(ref m_vColDef);
                foreach (ColumnDefine def in m_vColDef)
                {
                    GridViewColumn gridViewColumn = new GridViewColumn();
                    // The header text comes from the display card's field name and is stored on
                    // the definition, because the definition object itself is used as the column
                    // header.
                    string szHeader = GetSystem().GetDisplayCard().FieldName(def.wcField, true);
                    def.SetName(szHeader);
                    gridViewColumn.Header = def;
                    gridViewColumn.Width = def.uWidth;

                    FrameworkElementFactory title = new FrameworkElementFactory(typeof(TextBlock));
                    title.SetValue(TextBlock.TextAlignmentProperty, def.colAlign);
                    string szField = "";

                    // The binding path depends on the field category. Names bind Name[seq].Name
                    // and companies bind Organization[seq].Company, where seq is the field's
                    // sequence number. Any other field binds the card indexer with the field ID's
                    // integer value, so a field whose enum value is N binds "[N]".
                    if (WSField.GetCateID(def.wcField) == WCFieldCateID.Name)
                    {
                        int nSequence = WSField.GetFieldSeq(def.wcField);
                        szField = "Name[" + nSequence.ToString() + "].Name";
                    }
                    else if (WSField.GetCateID(def.wcField) == WCFieldCateID.Company)
                    {
                        int nSequence = WSField.GetFieldSeq(def.wcField);
                        szField = "Organization[" + nSequence.ToString() + "].Company";
                    }
                    else
                        szField = "[" + ((int)def.wcField).ToString() + "]";
                    Binding binding = new Binding(szField);
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    title.SetBinding(TextBlock.TextProperty, binding);
                    title.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

                    // The template is built from a TextBlock factory, so each cell gets its own
                    // ellipsis-trimmed TextBlock.
                    DataTemplate templateTitle = new DataTemplate();
                    templateTitle.VisualTree = title;
                    gridViewColumn.CellTemplate = templateTitle;
                    listGridView.Columns.Add(gridViewColumn);
                }

                // The same column construction runs again, building separate column objects for
                // the hidden drag-preview grid rather than sharing the visible grid's columns.
                foreach (ColumnDefine def in m_vColDef)
                {
                    GridViewColumn gridViewColumn = new GridViewColumn();
                    string szHeader = GetSystem().GetDisplayCard().FieldName(def.wcField, true);
                    def.SetName(szHeader);
                    gridViewColumn.Header = def;
                    gridViewColumn.Width = def.uWidth;

                    FrameworkElementFactory title = new FrameworkElementFactory(typeof(TextBlock));
                    title.SetValue(TextBlock.TextAlignmentProperty, def.colAlign);
                    string szField = "";

                    if (WSField.GetCateID(def.wcField) == WCFieldCateID.Name)
                    {
                        int nSequence = WSField.GetFieldSeq(def.wcField);
                        szField = "Name[" + nSequence.ToString() + "].Name";
                    }
                    else if (WSField.GetCateID(def.wcField) == WCFieldCateID.Company)
                    {
                        int nSequence = WSField.GetFieldSeq(def.wcField);
                        szField = "Organization[" + nSequence.ToString() + "].Company";
                    }
                    else
                        szField = "[" + ((int)def.wcField).ToString() + "]";
                    Binding binding = new Binding(szField);
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    title.SetBinding(TextBlock.TextProperty, binding);
                    title.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

                    DataTemplate templateTitle = new DataTemplate();
                    templateTitle.VisualTree = title;
                    gridViewColumn.CellTemplate = templateTitle;
                    gridView.Columns.Add(gridViewColumn);
                }//foreach (ColumnDefine def in m_vColDef)

                // The list shows the card collection directly, so AddCard and UpdateCardCollection
                // changes appear in it.
                if (CardCollection != null)
                    WSlist.ItemsSource = CardCollection;

                //sort by name
                WSSystem.GetSystem().SortField = WCFieldID.Name1;
                // The global sort field was set to Name1 just before this. The default view then
                // gets an ascending WSCardSort, and the Closed handler restores the previous sort
                // field.
                ListCollectionView lcv = (ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(CardCollection);
                lcv.CustomSort = new WSCardSort(System.ComponentModel.ListSortDirection.Ascending);

            }//if (GetSystem() != null)

            // Cards passed to the constructor are pre-loaded into the To box.
            if (MailEditorDlg.SelectedCard != null && MailEditorDlg.SelectedCard.Count > 0)
            {
                List<WSCard> pSelectedCard = MailEditorDlg.SelectedCard;
                SendToBox.AddSelectedCards(pSelectedCard);
            }

            if (GetSystem() != null && (GetSystem().GetEvent() != null))
            {
                // Tells the event hub that category drops are not allowed while this window is
                // open. Window_Closing turns them back on.
                GetSystem().GetEvent().NotifyCategoryCanDrop(this, false);
            }

            // The dependency property is static and registered once per process. Registering the
            // same name for the same owner type twice throws, so the null check lets later
            // instances of this window reuse the first registration. SetListColumn uses it to tag
            // each column with its field ID.
            if (m_dependencyPropertyRegister == null)
                m_dependencyPropertyRegister = DependencyProperty.Register("XFieldIDTest", typeof(WCFieldID), typeof(GridViewColumn));

            // MouseMove can start a drag, MouseDown records the drag start point, SelectionChanged
            // restarts the debounce timer, and the column collection reports reorders.
            WSlist.MouseMove += new MouseEventHandler(WSlist_MouseMove); //MouseMove - 在这方法中触发拖动方法            
            WSlist.MouseDown += new MouseButtonEventHandler(WSlist_MouseDown);
            WSlist.SelectionChanged += new SelectionChangedEventHandler(WSlist_SelectionChanged);
            listGridView.Columns.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Columns_CollectionChanged);
                       
            // Any left-button release in the window closes all four drop targets. They accept
            // drops only while a drag started by StartDragInProcAdorner is in progress.
            this.PreviewMouseLeftButtonUp += SendMailDlg_MouseLeftButtonUp;
            // A drop on a box forwards to that box's button handler. The handler reads
            // m_selectCards or the list selection, not the drag's DataObject.
            SendToBox.gTempPanel.PreviewDrop += SendToBoxPreviewDrop;
            ccBox.gTempPanel.PreviewDrop += CCBoxPreviewDrop;
            bccBox.gTempPanel.PreviewDrop += BCCBoxPreviewDrop;
            AttatchBox.PreviewDrop += AttatchBoxPreviewDrop;
            // The window handle is read after load. Resizing must be allowed for the style edit to
            // take effect. If any step throws, the fallback below fixes the size instead.
            try
            {
                //required to enable
                ResizeMode = ResizeMode.CanResize;

                //get the window handle
                IntPtr hwnd = new WindowInteropHelper(this).Handle;

                //retrieves and stores the current window style
                int value = GetWindowLong(hwnd, GWL_STYLE);
                // Minimum and starting size are set inside the try, so they are skipped if reading
                // the handle or style throws first.
                this.MinWidth = 640;
                this.MinHeight = 540;
                this.Height = 540;

                //sets the window style to non-maximizable and non-minimizable
                SetWindowLong(hwnd, GWL_STYLE, (value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));
            }
            catch (Exception)
            {
                // Fallback when the style edit fails. With a fixed size the maximize and minimize
                // buttons are not offered.
                ResizeMode = ResizeMode.NoResize;//disable minmize maximize button
            }
        }

        /// <summary>
        /// Turns category drops back on and clears the shared selected-card list, so the next send
        /// dialog does not pre-fill the To box from this one.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (GetSystem() != null && (GetSystem().GetEvent() != null))
            {
                GetSystem().GetEvent().NotifyCategoryCanDrop(this, true);
            }
            MailEditorDlg.SelectedCard = null;
        }

        /// <summary>
        /// The drop handlers ignore the drag data and run the matching button handler with this
        /// window as sender.
        /// </summary>
        private void CCBoxPreviewDrop(object sender, DragEventArgs e)
        {
            CCBtn_Click(this, null);
        }

        private void BCCBoxPreviewDrop(object sender, DragEventArgs e)
        {
            BCCBtn_Click(this, null);
        }

        private void SendToBoxPreviewDrop(object sender, DragEventArgs e)
        {
            SendToBtn_Click(this, null);
        }

        private void AttatchBoxPreviewDrop(object sender, DragEventArgs e)
        {
            // The attachment drop acts only when the debounced selection holds at least one card.
            if (m_selectCards.Count > 0)
            {
                AttatchBtn_Click(this, null);
            }
        }

        /// <summary>
        /// Closes all drop targets on any left-button release. Dragging turns them on again.
        /// </summary>
        private void SendMailDlg_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AttatchBox.AllowDrop = false;
            SendToBox.SetCanDrop(false);
            ccBox.SetCanDrop(false);
            bccBox.SetCanDrop(false);
        }

        WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// Marks the move handled, so parent handlers registered the usual way do not see mouse
        /// moves that start on a list item.
        /// </summary>
        private void listViewItem_MouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Closes without sending. Window_Closing still runs and restores the shared state.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Shows nothing when the list is empty. If any failed card has an empty TagFull, one
        /// generic error is shown and the rest are not listed. Otherwise the TagFull values are
        /// joined with commas into the message's format placeholder. Example: failed cards tagged
        /// "a" and "b" fill the placeholder with "a,b".
        /// </summary>
        private void ShowMailError(List<WSCard> vErrorCard)
        {
            if (vErrorCard.Count > 0)
            {
                bool bEmailAddressEmpty = false;
                foreach (WSCard vCard in vErrorCard)
                {
                    if (string.IsNullOrEmpty(vCard.TagFull))
                    {
                        bEmailAddressEmpty = true;
                        break;
                    }
                }

                if (bEmailAddressEmpty)
                {
                    string szMessage = GetSystem().GetUIString("WSAUTILITYUI.MLG", 188);
                    GetSystem().ShowMessageBox(szMessage, MessageBoxButton.OK, this, MessageBoxImage.Error);
                    return;
                }
                else
                {
                    string szMessage = GetSystem().GetUIString("WSAUTILITYUI.MLG", 187);
                    string szInfo = "";
                    int index = 0;
                    foreach (WSCard vCard in vErrorCard)
                    {
                        if (index > 0)
                            szInfo += ",";
                        szInfo += vCard.TagFull;
                        index++;
                    }

                    szMessage = string.Format(szMessage, szInfo);
                    GetSystem().ShowMessageBox(szMessage, MessageBoxButton.OK, this, MessageBoxImage.Error);
                    return;
                }
            }
        }

        /// <summary>
        /// With no rows selected, a warning is shown. Otherwise every card in m_selectCards goes
        /// into the To box, each selected row is then checked with IsCanSend, and failures are
        /// collected and reported. m_selectCards holds the selection as of the last debounce tick,
        /// 110 ms after the last change.
        /// </summary>
        private void SendToBtn_Click(object sender, RoutedEventArgs e)
        {
            List<WSCard> vErrorCard = new List<WSCard>();
            double sendTobox = SendToBox.ActualHeight;

            if (WSlist.SelectedItems.Count <= 0)
            {
                string szMessage = GetSystem().GetUIString("WSAUTILITYUI.MLG", 190);
                GetSystem().ShowMessageBox(szMessage, MessageBoxButton.OK, this, MessageBoxImage.Warning);
            }
            else if (m_selectCards.Count > 0)
            {
                SendToBox.AddSelectedCards(m_selectCards);

                // The error check walks WSlist.SelectedItems, not m_selectCards, and skips any
                // item that is not a WSCard.
                foreach (var card in WSlist.SelectedItems)
                {
                    if (card is WSCard)
                    {
                        WSCard vWSCard = card as WSCard;
                        if (!SendToBox.IsCanSend(vWSCard))
                            vErrorCard.Add(vWSCard);
                    }
                }       
                
                // The window can grow only when at least one card was accepted, meaning not every
                // card failed.
                if (vErrorCard.Count != m_selectCards.Count)
                {
                    // Once SizeToContent is Height it stays that way, so this check runs at most
                    // until the window first switches to auto height.
                    if (this.SizeToContent != System.Windows.SizeToContent.Height)
                    {
                        var vlineCount = SendToBox.GetCurrentLineCount();
                        // The box counts as 20 pixels per line. Example: 3 lines need 60 pixels,
                        // so a box 45 pixels high switches the window to auto height, while a box
                        // 70 pixels high does not.
                        if (vlineCount <= 3 || SendToBox.ActualHeight < 60)
                        {
                            if (SendToBox.ActualHeight < vlineCount * 20) //20 is a row
                            {
                                this.SizeToContent = System.Windows.SizeToContent.Height;
                            }
                        }
                    }
                }

                // Errors are reported after any resize, so the message box opens over the final
                // layout.
                ShowMailError(vErrorCard);
            }
            // Clears the wait cursor and title suffix that the preview mouse-up handler sets for
            // large selections.
            this.Cursor = Cursors.Arrow;
            Title = GetSystem().GetUIString("WSAUTILITYUI.MLG", 22);
        }

        /// <summary>
        /// Same flow as SendToBtn_Click, run against the CC box.
        /// </summary>
        private void CCBtn_Click(object sender, RoutedEventArgs e)
        {
            List<WSCard> vErrorCard = new List<WSCard>();

            if (WSlist.SelectedItems.Count <= 0)
            {
                string szMessage = GetSystem().GetUIString("WSAUTILITYUI.MLG", 190);
                GetSystem().ShowMessageBox(szMessage, MessageBoxButton.OK, this, MessageBoxImage.Warning);
            }
            else if (m_selectCards.Count > 0)
            {
                ccBox.AddSelectedCards(m_selectCards);

                foreach (var card in WSlist.SelectedItems)
                {
                    if (card is WSCard)
                    {
                        WSCard vWSCard = card as WSCard;
                        if (!ccBox.IsCanSend(vWSCard))
                            vErrorCard.Add(vWSCard);
                    }
                }

                if (vErrorCard.Count != m_selectCards.Count)
                {
                    if (this.SizeToContent != System.Windows.SizeToContent.Height)
                    {
                        var vlineCount = ccBox.GetCurrentLineCount();
                        if (vlineCount <= 3 || ccBox.ActualHeight < 60)
                        {
                            if (ccBox.ActualHeight < vlineCount * 20)
                            {
                                this.SizeToContent = System.Windows.SizeToContent.Height;
                            }
                        }
                    }
                }
                ShowMailError(vErrorCard);
            }
            this.Cursor = Cursors.Arrow;
            Title = GetSystem().GetUIString("WSAUTILITYUI.MLG", 22);
        }

        /// <summary>
        /// Same flow as SendToBtn_Click, run against the BCC box.
        /// </summary>
        private void BCCBtn_Click(object sender, RoutedEventArgs e)
        {
            List<WSCard> vErrorCard = new List<WSCard>();

            if (WSlist.SelectedItems.Count <= 0)
            {
                string szMessage = GetSystem().GetUIString("WSAUTILITYUI.MLG", 190);
                GetSystem().ShowMessageBox(szMessage, MessageBoxButton.OK, this, MessageBoxImage.Warning);
            }
            else if (m_selectCards.Count > 0)
            {
                bccBox.AddSelectedCards(m_selectCards);

                foreach (var card in WSlist.SelectedItems)
                {
                    if (card is WSCard)
                    {
                        WSCard vWSCard = card as WSCard;
                        if (!bccBox.IsCanSend(vWSCard))
                            vErrorCard.Add(vWSCard);
                    }
                }

                if (vErrorCard.Count != m_selectCards.Count)
                {
                    if (this.SizeToContent != System.Windows.SizeToContent.Height)
                    {
                        var vlineCount = bccBox.GetCurrentLineCount();
                        if (vlineCount <= 3 || bccBox.ActualHeight < 60)
                        {
                            if (bccBox.ActualHeight < vlineCount * 20)
                            {
                                this.SizeToContent = System.Windows.SizeToContent.Height;
                            }
                        }
                    }
                }

                ShowMailError(vErrorCard);
            }
            this.Cursor = Cursors.Arrow;
            Title = GetSystem().GetUIString("WSAUTILITYUI.MLG", 22);
        }

        /// <summary>
        /// Adds selected rows to the attachment box one at a time, reading WSlist.SelectedItems
        /// directly rather than m_selectCards. Each card that AddCard rejects is counted, and any
        /// rejection shows one generic error rather than a list.
        /// </summary>
        private void AttatchBtn_Click(object sender, RoutedEventArgs e)
        {
            List<WSCard> vErrorCard = new List<WSCard>();

            if (WSlist.SelectedItems.Count <= 0)
            {
                string szMessage = GetSystem().GetUIString("WSAUTILITYUI.MLG", 190);
                GetSystem().ShowMessageBox(szMessage, MessageBoxButton.OK, this, MessageBoxImage.Warning);
            }
            else
            {
                foreach (var card in WSlist.SelectedItems)
                {
                    if (card is WSCard)
                    {
                        WSCard vWSCard = card as WSCard;
                        if (!AttatchBox.AddCard(vWSCard))
                            vErrorCard.Add(vWSCard);
                    }
                }

                if (vErrorCard.Count > 0)
                {
                    string szMessage = GetSystem().GetUIString("WSAUTILITYUI.MLG", 189);
                    GetSystem().ShowMessageBox(szMessage, MessageBoxButton.OK, this, MessageBoxImage.Error);
                }
            }
            this.Cursor = Cursors.Arrow;
            Title = GetSystem().GetUIString("WSAUTILITYUI.MLG", 22);
        }

        /// <summary>
        /// Reads the four boxes into new lists and passes them to SendMail. The flag is true only
        /// when the ANSI radio button is checked. IsChecked is nullable, so comparing with true
        /// treats null as false. The window then closes.
        /// </summary>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            List<WSCard> SendToList = new List<WSCard>();
            SendToBox.GetCards(ref SendToList);
            List<WSCard> CcList = new List<WSCard>();
            ccBox.GetCards(ref CcList);
            List<WSCard> BccList = new List<WSCard>();
            bccBox.GetCards(ref BccList);
            List<WSCard> AttatchList = new List<WSCard>();
            AttatchBox.GetCards(ref AttatchList);
            bool bEnsoid = false;
            if (AnsiRadioBtn.IsChecked == true)
                bEnsoid = true;
            GetSystem().SendMail(SendToList, CcList, BccList, AttatchList, bEnsoid);
            this.Close();
        }

        /// <summary>
        /// Preview mouse-up runs before Click. For a selection above 50 rows the title gains a busy
        /// suffix and the cursor becomes Wait, and the click handler restores both. Example: 51
        /// rows triggers it, 50 does not.
        /// </summary>
        private void SendToBtn_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //如果选取的关系人大於50, 游标转圈圈
            if (WSlist.SelectedItems.Count > 50)
            {
                Title = GetSystem().GetUIString("WSAUTILITYUI.MLG", 22) + "(" + GetSystem().GetUIString("WSAUTILITYUI.MLG", 191) + ")";
                this.Cursor = Cursors.Wait;
            }
        }

        private void CCBtn_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //如果选取的关系人大於50, 游标转圈圈
            if (WSlist.SelectedItems.Count > 50)
            {
                Title = GetSystem().GetUIString("WSAUTILITYUI.MLG", 22) + "(" + GetSystem().GetUIString("WSAUTILITYUI.MLG", 191) + ")";
                this.Cursor = Cursors.Wait;
            }
        }

        private void BCCBtn_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //如果选取的关系人大於50, 游标转圈圈
            if (WSlist.SelectedItems.Count > 50)
            {
                Title = GetSystem().GetUIString("WSAUTILITYUI.MLG", 22) + "(" + GetSystem().GetUIString("WSAUTILITYUI.MLG", 191) + ")";
                this.Cursor = Cursors.Wait;
            }
        }

        private void AttatchBtn_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //如果选取的关系人大於50, 游标转圈圈
            if (WSlist.SelectedItems.Count > 50)
            {
                Title = GetSystem().GetUIString("WSAUTILITYUI.MLG", 22) + "(" + GetSystem().GetUIString("WSAUTILITYUI.MLG", 191) + ")";
                this.Cursor = Cursors.Wait;
            }
        }

        void InitialHideListView(List<ColumnDefine> vDef)
        {
        }

        /// <summary>
        /// Custom selection on mouse down. Without Shift, pressing an already selected row keeps a
        /// multi-row selection, so that set can be dragged. Ctrl on a selected row removes it when
        /// other rows remain selected. Pressing an unselected row replaces the selection, or adds
        /// to it under Ctrl. Shift selects the whole range from the anchor card m_FirstCard to the
        /// clicked row.
        /// </summary>
        private void listViewItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Reset on each press. Branches that change the selection set it again, which blocks a
            // drag from this press until the debounce tick.
            m_bSelectionChange = false;
            m_startPoint = e.GetPosition(null);

            ListViewItem listViewItem = sender as ListViewItem;

            if ((!Keyboard.IsKeyDown(Key.LeftShift)) && (!Keyboard.IsKeyDown(Key.RightShift)))
            {
                // Pressing a selected row is the start of a possible drag.
                if (listViewItem.IsSelected == true)
                {
                    #region control key
                    if ((Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl)))
                    {
                        if (WSlist.SelectedItems.Count > 1)
                        {
                            listViewItem.IsSelected = false;

                            m_bSelectionChange = true;
                        }
                    }
                    else
                    {
                        listViewItem.Focus();
                    }
                    // One selected row becomes the anchor for later Shift ranges. With several
                    // selected, the event is handled, so the default handling does not collapse
                    // the multi-selection.
                    if (WSlist.SelectedItems.Count == 1)
                    {
                        m_FirstCard = listViewItem.Content as WSCard;
                    }
                    else if(WSlist.SelectedItems.Count > 1)
                        e.Handled = true;
                    #endregion
                }
                else
                {
                    // Pressing an unselected row always changes the selection, so no drag starts
                    // from this press.
                    m_bSelectionChange = true;

                    // Without Ctrl the selection is cleared first, so the row below becomes the
                    // only selection.
                    if (!Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftCtrl))
                        WSlist.SelectedItems.Clear();

                    if (WSlist.SelectedItems.Count == 1)
                    {
                        m_FirstCard = listViewItem.Content as WSCard;
                    }
                    // The row is added through SelectedItems and the event is handled, so default
                    // selection handling does not run again.
                    if (listViewItem.Content is WSCard)
                    {
                        WSCard pSelectedCard = listViewItem.Content as WSCard;
                        WSlist.SelectedItems.Add(pSelectedCard);
                        listViewItem.Focus();
                    }
                    e.Handled = true;
                }
            }
            else
            {
                #region shift key
                // When the debounced selection holds exactly one card, that card becomes the
                // anchor.
                if (m_selectCards.Count == 1)
                    m_FirstCard = m_selectCards[0];

                int nMax = 0;
                int nMin = 0;
                // IndexOf returns -1 for an item not in the list. The range start is clamped to 0.
                // Example: anchor at 7 and click at 3 selects rows 3 to 7, five rows. A missing
                // anchor (-1) and a click at 4 selects rows 0 to 4.
                int nCardIndex = WSlist.Items.IndexOf(listViewItem.Content);
                int nFirstCardIndex = WSlist.Items.IndexOf(m_FirstCard);

                if (nFirstCardIndex > nCardIndex)
                {
                    nMax = nFirstCardIndex;

                    nMin = (nCardIndex > 0) ? nCardIndex : 0;
                }
                else
                {
                    nMax = nCardIndex;

                    nMin = (nFirstCardIndex > 0) ? nFirstCardIndex : 0;
                }

                // The selection is rebuilt from scratch. The clicked row is one end of the range,
                // so it stays selected.
                WSlist.SelectedItems.Clear();
                WSlist.SelectedItem = listViewItem.Content;

                for (int i = nMin; i <= nMax; i++)
                {
                    if (WSlist.Items[i] is WSCard)
                    {
                        WSCard pSelectedCard = WSlist.Items[i] as WSCard;
                        WSlist.SelectedItems.Add(pSelectedCard);
                    }
                }

                // A one-row range makes the clicked row the new anchor.
                if (WSlist.SelectedItems.Count == 1)
                    m_FirstCard = listViewItem.Content as WSCard;

                // Blocks a drag from this press until the debounce tick clears the flag.
                m_bSelectionChange = true;
                e.Handled = true;
                #endregion
                listViewItem.Focus();
            }
        }

        /// <summary>
        /// Releasing a selected row with no Ctrl or Shift narrows a multi-row selection to that
        /// row. Mouse down kept the multi-selection so it could be dragged, and this completes a
        /// plain click once no drag happened.
        /// </summary>
        void listViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListViewItem listViewItem = sender as ListViewItem;
           
            Point mouseUpPos = e.GetPosition(null);

            if (listViewItem != null && e.LeftButton == MouseButtonState.Released)
            {
                if (listViewItem.IsSelected == true)
                {
                    //Ctrl,Shift
                    if ((!Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftCtrl)) &&
                        (!Keyboard.IsKeyDown(Key.RightShift) && !Keyboard.IsKeyDown(Key.LeftShift)))
                    {
                        if (WSlist.SelectedItems.Count > 1)
                        {
                            // SelectedIndex -1 clears every selected row before the clicked one is
                            // selected again.
                            WSlist.SelectedIndex = -1;
                        }
                        listViewItem.IsSelected = true;
                    }

                    if (WSlist.SelectedItems.Count == 1)
                        m_FirstCard = listViewItem.Content as WSCard;
                }
            }
        }
        /// <summary>
        /// Focuses the list and records the press point that the drag threshold is measured from.
        /// </summary>
        void WSlist_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WSlist.Focus();

            m_startPoint = e.GetPosition(null);
        }
        /// <summary>
        /// Starts a row drag once the left button moves past the system drag distance. A drag needs
        /// a current category in the global collection, no adorner already shown, and no selection
        /// change from the same press. Rows never drag out of the favorite, unchecked or recycle
        /// categories.
        /// </summary>
        void WSlist_MouseMove(object sender, MouseEventArgs e)
        {
            if (WSBSystem.WSSystem.GetSystem() == null
                || WSBSystem.WSSystem.GetSystem().GetGlobalObj() == null
                || WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection == null
                || WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory() == null)
            {
                return;
            }

            string szCateID = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (_adorner == null)
                {
                    if (WCSpecCategory.IsFavorite(szCateID)
                        || WCSpecCategory.IsUnCheck(szCateID) ||
                        WCSpecCategory.IsRecycle(szCateID))
                    {
                        return;
                    }
                    Point position = e.GetPosition(null);

                    // Both axes use the system minimum drag distances, and exceeding either one
                    // starts a drag.
                    if (Math.Abs(position.X - m_startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                           Math.Abs(position.Y - m_startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        ListView listView = sender as ListView;
                        // Walks up from the element under the pointer to its row. The result is
                        // null when the press was not on a row, such as over a header or empty
                        // space.
                        ListViewItem listViewItem =
                            FindAnchestor<ListViewItem>((DependencyObject)e.OriginalSource);

                        if (listViewItem != null)
                        {
                            if (WSBSystem.WSSystem.GetSystem() != null)
                            {
                                if (WSBSystem.WSSystem.GetSystem().GetGlobalObj() != null)
                                {
                                    // The preview list is refilled from the debounced selection.
                                    // The count check runs after each add, so the preview holds at
                                    // most 41 rows.
                                    HideListView.Items.Clear();

                                    foreach (WSCard card in m_selectCards)
                                    {
                                        HideListView.Items.Add(card);

                                        //最多拖拉40笔资料
                                        if (HideListView.Items.Count > 40)
                                        {
                                            break;
                                        }
                                    }
                                    // A press that changed the selection starts no drag. The press
                                    // must be on an already selected row.
                                    if(!m_bSelectionChange)
                                        StartDragInProcAdorner(e, listViewItem);
                                }//end WSBSystem.WSSystem.GetSystem().GetGlobalObj() != null
                            }//end  WSBSystem.WSSystem.GetSystem() != null
                        }//end if  (listViewItem != null)
                    }
                }//end if(_adorner == null)
            }
        }

        
       
        /// <summary>
        /// Debounces selection changes. Each change restarts a 110 ms timer, so five changes 20 ms
        /// apart produce one tick about 110 ms after the last change.
        /// </summary>
        private void WSlist_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (m_TimerSelectChanged == null)
            {
                m_TimerSelectChanged = new DispatcherTimer();
                m_TimerSelectChanged.Tick += new EventHandler(m_TimerSelectChanged_Tick);
                m_TimerSelectChanged.Interval = new TimeSpan(0, 0, 0, 0, 110);
            }
            m_TimerSelectChanged.Stop();
            m_TimerSelectChanged.Start();
        }
        /// <summary>
        /// Created on the first selection change and reused after that.
        /// </summary>
        private DispatcherTimer m_TimerSelectChanged = null;
        /// <summary>
        /// Rebuilds m_selectCards from WSlist.SelectedItems in their current order.
        /// </summary>
        void m_TimerSelectChanged_Tick(object sender, EventArgs e)
        {
            // Stopping the timer makes each debounce fire once.
            m_TimerSelectChanged.Stop();

            if (m_selectCards == null)
                m_selectCards = new List<WSCard>();

            WSCard card = null;
            if (WSlist.SelectedItem != null)
            {
                card = (WSCard)WSlist.SelectedItem;
            }

            int index = 0;
            int singlepos = 0;
            // The list is cleared and refilled in place, so code holding a reference to it sees
            // the new selection.
            m_selectCards.Clear();
            foreach (var item in WSlist.SelectedItems)
            {
                if (card.CardID == (item as WSCard).CardID)
                    singlepos = index;

                m_selectCards.Add(item as WSCard);
                index++;
            }
            // The selection is now settled, so drags from later presses are allowed again.
            m_bSelectionChange = false;
        }

        /// <summary>
        /// Returns the start element itself if it is a T, otherwise the nearest visual ancestor of
        /// type T, or null after passing the root.
        /// </summary>
        static T FindAnchestor<T>(DependencyObject current)
            where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);

            return null;
        }
        /// <summary>
        /// StartDragInProcAdorner sets this to the window's root content. The drag handlers and the
        /// adorner layer both hang off it.
        /// </summary>
        public FrameworkElement DragScope
        {
            get
            {
                return _dragScope;
            }
            set
            {
                _dragScope = value;
            }
        }
        FrameworkElement _dragScope;
        /// <summary>
        /// Static, so every instance of this window shares the one registration made in
        /// WSlist_Loaded.
        /// </summary>
        static DependencyProperty m_dependencyPropertyRegister;
        /// <summary>
        /// Off-screen list whose rows are drawn by the drag adorner.
        /// </summary>
        ListView HideListView = null;
        /// <summary>
        /// True from a press that changed the selection until the debounce tick clears it. While
        /// true, no drag starts.
        /// </summary>
        bool m_bSelectionChange = false;
        /// <summary>
        /// Press point in window coordinates, since GetPosition(null) is used, and compared with
        /// move points in the same coordinates.
        /// </summary>
        Point m_startPoint = new Point(0, 0);
        /// <summary>
        /// Anchor card for Shift-click ranges.
        /// </summary>
        WSCard m_FirstCard = null;
        /// <summary>
        /// Debounced copy of the list selection, read by the routing buttons, the attachment drop
        /// and the drag preview.
        /// </summary>
        List<WSCard> m_selectCards = new List<WSCard>();
        /// <summary>
        /// Lock object used by GetColumnDefList.
        /// </summary>
        object m_objColumnLock = new object();
        /// <summary>
        /// Non-null while a drag preview is shown. WSlist_MouseMove starts no new drag while it is
        /// set.
        /// </summary>
        DragAdorner _adorner = null;
        AdornerLayer _layer = null;
        /// <summary>
        /// Opens the four boxes to drops, hooks the drag handlers on the root content, shows the
        /// hidden list as an adorner, and runs a blocking DoDragDrop with copy effect. Each handler
        /// is removed before being added, and removing one that is not attached does nothing, so
        /// repeated drags never stack duplicate handlers.
        /// </summary>
        private void StartDragInProcAdorner(MouseEventArgs e, ListViewItem listViewItem)
        {
            AttatchBox.AllowDrop = true;
            SendToBox.SetCanDrop(true);
            ccBox.SetCanDrop(true);
            bccBox.SetCanDrop(true);
            // The drag scope is the window's root content, so the adorner can follow the pointer
            // anywhere in the window.
            DragScope = this.Content as FrameworkElement;
            Debug.Assert(DragScope != null);

            // The scope's previous AllowDrop value is saved and restored once DoDragDrop returns.
            bool previousDrop = DragScope.AllowDrop;
            DragScope.AllowDrop = true;

            GiveFeedbackEventHandler feedbackHandler = DragSource_GiveFeedback;
            WSlist.GiveFeedback -= feedbackHandler;
            WSlist.GiveFeedback += feedbackHandler;

            DragEventHandler preDragOverHandler = DragScope_DragOver;
            DragScope.PreviewDragOver -= preDragOverHandler;
            DragScope.PreviewDragOver += preDragOverHandler;

            DragEventHandler dragLeaveHandler = DragScope_DragLeave;
            DragScope.DragLeave -= dragLeaveHandler;
            DragScope.DragLeave += dragLeaveHandler;

            QueryContinueDragEventHandler QueryContinueHandler = DragScope_QueryContinueDrag;
            DragScope.QueryContinueDrag -= QueryContinueHandler;
            DragScope.QueryContinueDrag += QueryContinueHandler;
            DragScope.PreviewDrop -= DragScope_PreviewDrop;
            DragScope.PreviewDrop += DragScope_PreviewDrop;
            DragScope.MouseMove -= DragScope_MouseMove;
            DragScope.MouseMove += DragScope_MouseMove;
            // The hidden list is laid out before the adorner captures it, so its rows have sizes.
            HideListView.UpdateLayout();
            // The preview is given the dragged row's width and height.
            _adorner = new DragAdorner(DragScope, HideListView, true, 0.5, listViewItem.ActualWidth, listViewItem.ActualHeight);
            _layer = AdornerLayer.GetAdornerLayer(DragScope);
            _layer.Add(_adorner);
            // Reset for each drag, so an earlier drag that left the window does not cancel this
            // one.
            _dragHasLeftScope = false;

            //建立 the DataObject instance 
            System.Collections.Generic.List<WSCard> vCard = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards(false);

            // The payload is the global collection's selected cards under the "WSCardFormat"
            // format name, not m_selectCards.
            DataObject dataObj = new DataObject("WSCardFormat", vCard);

            //開始拖拉物件; 塞進去drag source, 複製拖拉, and 資料物件.
            DragDropEffects ddE = DragDrop.DoDragDrop(listViewItem, dataObj, DragDropEffects.Copy);
            // Runs only after DoDragDrop returns, when the drop has completed or been cancelled.
            DragScope.AllowDrop = previousDrop;

        }
        /// <summary>
        /// Cleanup for a drag that ended without a drop. The first move with the button released
        /// removes the adorner and closes the drop targets.
        /// </summary>
        void DragScope_MouseMove(object sender, MouseEventArgs e)
        {
            if (_adorner != null)
            {
                if (e.LeftButton == MouseButtonState.Released)
                {
                    AdornerLayer.GetAdornerLayer(DragScope).Remove(_adorner);
                    _adorner = null;

                    SendToBox.SetCanDrop(false);
                    ccBox.SetCanDrop(false);
                    bccBox.SetCanDrop(false);
                    AttatchBox.AllowDrop = false;
                }
            }
        }
        /// <summary>
        /// Preview events tunnel from ancestor to target, so this scope handler runs before any
        /// box's PreviewDrop. It removes the adorner, closes the targets and restores the arrow
        /// cursor.
        /// </summary>
        void DragScope_PreviewDrop(object sender, DragEventArgs e)
        {
            if (_adorner != null)
            {
                AdornerLayer.GetAdornerLayer(DragScope).Remove(_adorner);
                _adorner = null;

                SendToBox.SetCanDrop(false);
                ccBox.SetCanDrop(false);
                bccBox.SetCanDrop(false);
                AttatchBox.AllowDrop = false;
            }
            this.Cursor = Cursors.Arrow;
            Mouse.SetCursor(this.Cursor);
        }
        /// <summary>
        /// After the pointer has left the scope, the next query cancels the whole drag.
        /// </summary>
        void DragScope_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // This mirrors what DefaultQueryContinueDrag does inside when 
            // you call DoDragDrop, but we can't pass this additional flag. 
            if (_dragHasLeftScope)
            {
                e.Action = DragAction.Cancel;
                e.Handled = true;
            }
        }

        bool _dragHasLeftScope = false;
        /// <summary>
        /// DragLeave also fires when the pointer crosses between child elements. Only a leave
        /// raised by the scope itself, at a point outside its content bounds, counts as leaving the
        /// window.
        /// </summary>
        void DragScope_DragLeave(object sender, DragEventArgs e)
        {
            if (e.OriginalSource == DragScope)
            {
                Point p = e.GetPosition(DragScope);
                Rect r = VisualTreeHelper.GetContentBounds(DragScope);
                if (!r.Contains(p))
                {
                    _dragHasLeftScope = true;
                    e.Handled = true;
                }
            }
            // The arrow cursor is set on every leave, including ones between child elements.
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Keeps the preview under the pointer, using positions relative to the scope.
        /// </summary>
        void DragScope_DragOver(object sender, DragEventArgs args)
        {
            if (_adorner != null)
            {
                _adorner.LeftOffset = args.GetPosition(DragScope).X;
                _adorner.TopOffset = args.GetPosition(DragScope).Y;
            }

        }

        /// <summary>
        /// Shows the No cursor when the pointer is over a category that cannot take the drop. From
        /// any category other than recycle, the forbidden targets are the root, the source category
        /// itself, unchecked and favorite. From recycle, only the recycle category is forbidden. In
        /// every other case the default drag cursors stay.
        /// </summary>
        void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            try
            {
                //設定滑鼠游標
                //以類別為基準檢查滑鼠所在項目
                if (WSBSystem.WSSystem.GetSystem().GetGlobalObj() != null)
                {
                    if (WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection != null)
                    {
                        // Both the category under the pointer and the current one come from the
                        // global card collection, and nothing is decided unless both exist.
                        CateItem vOverCateItem = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetMouseOverCategory();
                        CateItem vCateItem = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                        if (vOverCateItem != null && vCateItem != null)
                        {
                            if (!WCSpecCategory.IsRecycle(vCateItem.ID))
                            {

                                if (WCSpecCategory.IsRoot(vOverCateItem.ID))
                                {
                                    this.Cursor = Cursors.No;
                                    Mouse.SetCursor(this.Cursor);
                                    e.UseDefaultCursors = false;
                                    e.Handled = true;
                                    return;
                                }
                                else
                                    if (vOverCateItem.ID == vCateItem.ID)
                                    {
                                        this.Cursor = Cursors.No;
                                        Mouse.SetCursor(this.Cursor);
                                        e.UseDefaultCursors = false;
                                        e.Handled = true;
                                        return;
                                    }
                                    else if (WCSpecCategory.IsUnCheck(vOverCateItem.ID))
                                    {
                                        this.Cursor = Cursors.No;
                                        Mouse.SetCursor(this.Cursor);
                                        e.UseDefaultCursors = false;
                                        e.Handled = true;
                                        return;
                                    }
                                    else if (WCSpecCategory.IsFavorite(vOverCateItem.ID))
                                    {
                                        this.Cursor = Cursors.No;
                                        Mouse.SetCursor(this.Cursor);
                                        e.UseDefaultCursors = false;
                                        e.Handled = true;
                                        return;
                                    }
                            }
                            else
                            {
                                if (WCSpecCategory.IsRecycle(vOverCateItem.ID))
                                {
                                    this.Cursor = Cursors.No;
                                    Mouse.SetCursor(this.Cursor);
                                    e.UseDefaultCursors = false;
                                    e.Handled = true;
                                    return;
                                }
                            }
                        }//end vOverCateItem != null && vCateItem != null
                    }//end WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection != null
                }//end WSBSystem.WSSystem.GetSystem().GetGlobalObj() != null
               

            }
            finally
            { }
        }

        #endregion


        /// <summary>
        /// Returns the field-ID property registered in WSlist_Loaded, or null before any list has
        /// loaded.
        /// </summary>
        DependencyProperty GetDependencyPropertyRegister()
        {
            return m_dependencyPropertyRegister;
        }

        /// <summary>
        /// The lock covers only reading the reference. The list returned belongs to the global card
        /// collection, so Remove and Insert through ColumnDefList change that shared list directly.
        /// </summary>
        List<ColumnDefine> GetColumnDefList()
        {
            lock (m_objColumnLock)
            {
                //base the selected category
                return WSSystem.GetSystem().GetGlobalObj().CardCollection.ColumnDefList;
            }
        }

        /// <summary>
        /// The setter replaces the global collection's list itself.
        /// </summary>
        List<ColumnDefine> ColumnDefList
        {
            get
            {
                return GetColumnDefList();
            }
            set
            {
                WSSystem.GetSystem().GetGlobalObj().CardCollection.ColumnDefList = value;
            }
        }

        //由传输过来的vDef做DataBinding
        void SetListColumn(List<ColumnDefine> vDef)
        {
            //删除的话会把边标栏也删除 除了“姓名”栏
            if (listGridView.Columns.Count > 0)
            {
                // Keeps the first column whose header is not a ColumnDefine and rebuilds all
                // others from vDef, after that kept column.
                GridViewColumn gridViewColumn = null;
                foreach (GridViewColumn header in listGridView.Columns)
                {
                    if (!(header.Header is ColumnDefine))
                    {
                        gridViewColumn = header;
                        break;
                    }
                }
                listGridView.Columns.Clear();
                listGridView.Columns.Add(gridViewColumn);
            }//end if

            // Nothing is added while the system object is missing, so the grid then holds only the
            // kept column.
            foreach (ColumnDefine def in vDef)
            {
                if (WSBSystem.WSSystem.GetSystem() != null)
                {
                    uint uWidth = def.uWidth;

                    GridViewColumn gridViewColumn = new GridViewColumn();

                    // Tags the column with its field ID through the registered property, which
                    // must already exist from WSlist_Loaded.
                    gridViewColumn.SetCurrentValue(m_dependencyPropertyRegister, def.wcField);

                    //headers
                    string szHeader;
                    // The label column gets a literal header and, below, a LabelIDConverter on its
                    // binding.
                    if (def.wcField == WCFieldID.LabelID)
                    {
                        szHeader = "123";
                        def.SetName(szHeader);
                    }
                    else
                    {
                        szHeader = WSBSystem.WSSystem.GetSystem().GetDisplayCard().FieldName(def.wcField, true);
                        def.SetName(szHeader);
                    }

                    gridViewColumn.Header = def;
                    gridViewColumn.Width = uWidth;

                    FrameworkElementFactory title = new FrameworkElementFactory(typeof(TextBlock));
                    title.SetValue(TextBlock.TextAlignmentProperty, def.colAlign);
                    string szField = "";
                   
                    // The binding path is picked by field category. Phonetic names bind properties
                    // of Name[seq]; for example a Pronu_First_Name field with sequence 2 binds
                    // "Name[2].FirstNamePhonetic". Other fields mostly bind the card indexer with
                    // the field ID's integer value.
                    if (WSField.GetCateID(def.wcField) == WCFieldCateID.Name)
                    {
                        int nSequence = WSField.GetFieldSeq(def.wcField);
                        szField = "Name[" + nSequence.ToString() + "].Name";
                    }
                    else if (WSField.GetCateID(def.wcField) == WCFieldCateID.Pronu_Name)
                    {
                        int nSequence = WSField.GetFieldSeq(def.wcField);
                        szField = "Name[" + nSequence.ToString() + "].NamePhonetic";
                    }
                    else if (WSField.GetCateID(def.wcField) == WCFieldCateID.Pronu_First_Name)
                    {
                        int nSequence = WSField.GetFieldSeq(def.wcField);
                        szField = "Name[" + nSequence.ToString() + "].FirstNamePhonetic";
                    }
                    else if (WSField.GetCateID(def.wcField) == WCFieldCateID.Pronu_Last_Name)
                    {
                        int nSequence = WSField.GetFieldSeq(def.wcField);
                        szField = "Name[" + nSequence.ToString() + "].LastNamePhonetic";
                    }

                    else if (WSField.GetCateID(def.wcField) == WCFieldCateID.Office_Address || WSField.GetCateID(def.wcField) == WCFieldCateID.Home_Address ||
                        WSField.GetCateID(def.wcField) == WCFieldCateID.Other_Address)
                    {
                        // When the project shows the zip code separately, address cells bind
                        // ToNoZipAddress on the indexed value.
                        if (WSBSystem.WSSystem.GetSystem().GetCurrProject().GetProjectSetting().IsDisplayIndependZipCode)
                        {
                            szField = "[" + ((int)def.wcField).ToString() + "].ToNoZipAddress";
                        }
                        else
                            szField = "[" + ((int)def.wcField).ToString() + "]";
                    }
                    else if ((int)WSField.GetCateID(def.wcField) == (int)WCFieldCateID.Office_Email)
                    {
                        // Office email columns bind the card's Category property instead of an
                        // indexed field.
                        szField = "Category";
                    }
                    
                    else
                        szField = "[" + ((int)def.wcField).ToString() + "]";

                    Binding binding = new Binding(szField);
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

                    if (def.wcField == WCFieldID.LabelID)
                    {
                        binding.Converter = new LabelIDConverter();
                    }

                    title.SetBinding(TextBlock.TextProperty, binding);
                    title.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

                    // A binding with no path passes the whole card to FontStyleConverter, which
                    // sets the cell's font weight.
                    Binding fontBinding = new Binding();
                    fontBinding.Converter = new FontStyleConverter();
                    title.SetBinding(TextBlock.FontWeightProperty, fontBinding);

                    DataTemplate templateTitle = new DataTemplate();
                    templateTitle.VisualTree = title;

                    gridViewColumn.CellTemplate = templateTitle;
                    // FindResource throws if "myHeaderTemplate" cannot be found from this window.
                    gridViewColumn.HeaderTemplate = (DataTemplate)this.FindResource("myHeaderTemplate");
                    listGridView.Columns.Add(gridViewColumn);
                }//end if  (WSBSystem.WSSystem.GetSystem() != null)
            }//end foreach
        }//end function

        /// <summary>
        /// Mirrors a dragged column reorder into the shared column definition list. Only Move
        /// actions matter. Any exception is logged, not rethrown.
        /// </summary>
        void Columns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (sender is System.Windows.Controls.GridViewColumnCollection)
                {
                    GridViewColumnCollection vGridViewColumnCollection = sender as GridViewColumnCollection;
                    if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Move)
                    {
                        // A move into or out of index 0 is undone by rebuilding every column from
                        // the definition list.
                        if (e.NewStartingIndex == 0 || e.OldStartingIndex == 0)
                        {
                            //我不知道为什么iconColumn被拖了第一栏, 然后回复原状, SetListColumn..
                            SetListColumn(ColumnDefList);
                            return;
                        }
                        // Only moved columns whose header is a ColumnDefine are mirrored.
                        if (vGridViewColumnCollection[e.NewStartingIndex].Header is ColumnDefine)
                        {
                            if (e.OldStartingIndex >= 0 && e.NewStartingIndex >= 0)
                            {
                                // Counts the ColumnDefine columns at the start of the grid,
                                // stopping at the first other header.
                                int iFixedColumn = 0;
                                foreach (GridViewColumn column in vGridViewColumnCollection)
                                {
                                    if (column.Header is ColumnDefine)
                                    {
                                        iFixedColumn++;
                                    }
                                    else
                                        break;
                                }//end foreach
                                // NewStartingIndex is at least 1 here, because index 0 returned
                                // earlier.
                                ColumnDefine preDef = (vGridViewColumnCollection[e.NewStartingIndex - 1].Header as ColumnDefine);
                                int square = 0;
                                if (preDef != null && MiriVio.WSField.GetCateID(preDef.wcField) == WCFieldCateID.Pronu_Name)
                                    square = e.NewStartingIndex + 1;
                                else
                                    square = e.NewStartingIndex;

                                // The moved definition is found by field ID in the shared list,
                                // removed, and reinserted.
                                ColumnDefine header = vGridViewColumnCollection[e.NewStartingIndex].Header as ColumnDefine;
                                ColumnDefine delDef = null;
                                if (header == null)
                                    return;
                                foreach (var def in this.ColumnDefList)
                                {
                                    if (def.wcField == header.wcField)
                                    {
                                        delDef = def;
                                        break;
                                    }
                                }//end foreach

                                // Target index: square is the new grid index, plus one when the
                                // column before it is Pronu_Name. Past the fixed run it is shifted
                                // down one. Example: with a non-ColumnDefine first column the
                                // count is 0, so a move to grid index 3 after a non-phonetic
                                // column inserts at list index 2.
                                if (delDef != null)
                                {
                                    this.ColumnDefList.Remove(delDef);
                                    if (square > iFixedColumn)
                                    {
                                        if (square - 1 < 0)
                                            this.ColumnDefList.Insert(0, delDef);
                                        else
                                        {
                                            if (square - 1 <= this.ColumnDefList.Count)
                                                this.ColumnDefList.Insert(square - 1, delDef);
                                        }
                                    }
                                    else
                                    {
                                        if (square <= this.ColumnDefList.Count)
                                            this.ColumnDefList.Insert(square, delDef);
                                    }

                                    // A moved Pronu_Name definition takes the Pronu_Company
                                    // definition of the same sequence with it, reinserted just
                                    // after it. iKanjiPos counts entries before the matching
                                    // Pronu_Name, so the insert lands at that index plus one.
                                    if (WSField.GetCateID(delDef.wcField) == WCFieldCateID.Pronu_Name)
                                    {
                                        ColumnDefine delZoneDef = null;
                                        int iSequence = WSField.GetFieldSeq(delDef.wcField);
                                        foreach (var def in this.ColumnDefList)
                                        {
                                            if (WSField.GetCateID(def.wcField) == WCFieldCateID.Pronu_Company)
                                            {
                                                if (WSField.GetFieldSeq(def.wcField) == iSequence)
                                                {
                                                    delZoneDef = def;
                                                    break;
                                                }
                                            }
                                        }//end foreach

                                        if (delZoneDef != null)
                                        {
                                            this.ColumnDefList.Remove(delZoneDef);
                                            int iKanjiPos = 0;
                                            foreach (var def in this.ColumnDefList)
                                            {
                                                if (WSField.GetCateID(def.wcField) == WCFieldCateID.Pronu_Name)
                                                {
                                                    if (WSField.GetFieldSeq(def.wcField) == iSequence)
                                                    {
                                                        break;
                                                    }
                                                }
                                                iKanjiPos++;
                                            }
                                            this.ColumnDefList.Insert(iKanjiPos + 1, delZoneDef);
                                        }
                                    }//end if (WSField.GetCateID(delDef.wcField) == WCFieldCateID.Pronu_Name)

                                }//end if (delDef != null)
                            }//end if (e.OldStartingIndex >= 0)
                        }
                        InitialHideListView(ColumnDefList);
                    }
                }//end sender is System.Windows.Controls.GridViewColumnCollection)
            }
            catch (Exception ex)
            {
                // Column sync errors go to the log under "WSAListView" at error level, and the
                // grid keeps its current state.
                WSBSystem.WSSystem.GetSystem().WriteLog("WSAListView", WSBUtility.LOG_LEVEL.ERROR, ex.Message);
            }
        }
    }
}
