/*
 * Shows the cards of the global sorted card collection as a grid of thumbnails, and does so only
 * while the application is in image view mode (IsPhotoView). System events drive the view: they
 * switch the mode in and out, move the selection and change the category. Each of these, and each
 * scroll, restarts the shared 100 ms timer. Its tick queues LoadPicFromCard at background
 * priority, which rebinds the image of every realized item and marks the visible ones as shown.
 * List box selection is written back into the card collection and announced through the system
 * event hub. Per-item flip state sits in resetFlipedFlag, indexed by list position, and must be
 * rebuilt whenever the item set or the grid side changes. Clipboard, delete, restore, select-all,
 * favorite toggling and drag-out of cards are handled here too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Windows.Threading;
using WSBSystem;
using MiriVio;
using WSAUtilityUI;
using WCSQLDB;
using System.Collections;




namespace WSAImageView
{
    public partial class ImageAllView : System.Windows.Controls.UserControl
    {
        #region Declare
        /// <summary>
        /// Wraps m_IsFocused, which the GotFocus and LostFocus handlers keep in step with focus
        /// inside the control. Setting it from outside changes only the flag and does not move
        /// keyboard focus.
        /// </summary>
        public bool IsGetFocus
        {
            get
            {
                return m_IsFocused;
            }
            set
            {
                m_IsFocused = value;
            }
        }
        /// <summary>
        /// Defaults to true. CheckFavoriteEnable turns it off in the special favorite category or
        /// when the project is read-only. Being a dependency property, it can be bound from XAML.
        /// </summary>
        public Boolean IsFavoriteEnable { get { return (Boolean)GetValue(IsFavoriteEnableProperty); } set { SetValue(IsFavoriteEnableProperty, value); } }
        public static readonly DependencyProperty IsFavoriteEnableProperty = DependencyProperty.Register("IsFavoriteEnable", typeof(Boolean), typeof(ImageAllView), new PropertyMetadata(true));
        /// <summary>
        /// Returns the global SortedCardCollection, or null when there is none. Several callers
        /// read Count on the result without a null check and rely on surrounding try blocks to
        /// absorb that case.
        /// </summary>
        public System.Windows.Controls.ItemCollection CardCollection
        {
            get
            {
                ItemCollection m_CardCollection = null;
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.SortedCardCollection != null)
                    m_CardCollection = WSSystem.GetSystem().GetGlobalObj().CardCollection.SortedCardCollection;
                else
                    return null;
                return m_CardCollection;
            }
        }
        /// <summary>
        /// A missing system or missing current project counts as read-only. The result is false
        /// only when a project exists and reports that it is not read-only.
        /// </summary>
        public Boolean IsReadOnly
        {
            get
            {
                if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCurrProject() != null)
                {
                    if (!(WSSystem.GetSystem().GetCurrProject().IsReadOnly))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Set by MyFavoriteClick to the card whose favorite state just changed.
        /// ImageAllView_OnClientViewUpdateUI reads it to reselect that card and then clears it.
        /// While it is set, ItemContainerGenerator_ItemsChanged does not auto-select the first
        /// card.
        /// </summary>
        private WSCard m_FavoriteClickCard = null;
        /// <summary>
        /// Field objects built once by SetFieldFavoriteYesNo. The "Yes" pair carries CF_FALSE and
        /// the "No" pair carries CF_TRUE, the reverse of what the names suggest, so read the values
        /// and not the names.
        /// </summary>
        private WSField m_FieldFavoriteYes = null;
        private WSField m_FieldFavoriteNo = null;
        private WSField m_FieldFavoriteYesMdy = null;
        private WSField m_FieldFavoriteNoMdy = null;
        /// <summary>
        /// Each list holds a Favorite field followed by a Mdy_Time field. UpDateMyFavorite only
        /// checks these lists for null and then builds a new list of its own.
        /// </summary>
        private List<WSField> m_lfFavoriteYes = null;
        private List<WSField> m_lfFavoriteNo = null;
        /// <summary>
        /// Which face the whole grid shows by default. A per-item flip in resetFlipedFlag inverts
        /// it for that item only.
        /// </summary>
        public enum SideStatus
        {
            FrontPic,
            BackPic
        }

        /// <summary>
        /// Set to FrontPic on Loaded and changed only by Btn_FrontClicked and Btn_BackClicked,
        /// which also swap the item template.
        /// </summary>
        public SideStatus CardSide { get; set; }

        /// <summary>
        /// Returns the same singleton as WSSystem.GetSystem(), or null before it exists. Callers
        /// compare the result with null before subscribing to events.
        /// </summary>
        public WSSystem GetSystem()
        {
            if (WSSystem.GetSystem() != null)
                return WSSystem.GetSystem();
            return null;

        }

        private bool m_IsFocused = false;
        /// <summary>
        /// Non-null while a drag ghost is shown. ListBoxConverter_MouseMove returns early while it
        /// is set, so a second drag cannot start. DragScope_MouseMove (on button release) or
        /// DragScope_PreviewDrop removes it and sets it back to null.
        /// </summary>
        private DragAdorner _adorner = null;
        /// <summary>
        /// An off-screen list box that is never placed in the visual tree. It is filled with the
        /// drag preview in ListBoxConverter_MouseMove, and DragAdorner renders it under the
        /// pointer.
        /// </summary>
        private ListBox HideListView = null;


        /// <summary>
        /// The gate for most handlers. It becomes true on a switch into VM_IMAGE and false on a
        /// switch to any other mode, so the work here runs only while the grid is the active view.
        /// </summary>
        public bool IsPhotoView = false;

        /// <summary>
        /// Set by the item right-button-up handler. The control-level MouseRightButtonUp handler,
        /// which runs after it as the event bubbles, then keeps the item's context menu instead of
        /// replacing it with the paste-only menu. Any mouse down resets it.
        /// </summary>
        private bool m_bFireWhithItem = false;
        /// <summary>
        /// One bool per list position. True means that item shows the side opposite to CardSide.
        /// resetCardToFrontOrBack replaces the whole list, so indices stay valid only until the
        /// item set changes.
        /// </summary>
        private List<bool> resetFlipedFlag = new List<bool>();
        /// <summary>
        /// CardIDs of items already marked visible in LoadPicFromCard, oldest first. It is capped
        /// at UpdateBufferMax and cleared whenever the side, category, item set or view mode
        /// changes, so those items get marked again.
        /// </summary>
        private List<string> UpdateBufferFlag = new List<string>();
        /// <summary>
        /// Reused buffer that receives the list box's current selection before it is handed to the
        /// card collection.
        /// </summary>
        private List<WSCard> m_selectCards = new List<WSCard>();
        /// <summary>
        /// ClickTime and ClickViewItem record the time and container of the last left-button
        /// release on an item.
        /// </summary>
        private DateTime ClickTime = DateTime.Now;
        private ListBoxItem ClickViewItem = null;
        /// <summary>
        /// Cap for UpdateBufferFlag. For example, when the 201st CardID is added the entry at index
        /// 0 is removed, so the count returns to 200 and the earliest-seen card loses its buffered
        /// status.
        /// </summary>
        private const int UpdateBufferMax = 200;

        /// <summary>
        /// Adorner layer of DragScope, looked up at the start of each drag. The drag ghost is added
        /// to it there.
        /// </summary>
        private AdornerLayer _layer;



        #endregion
        #region Constructor
        /// <summary>
        /// InitializeComponent must run first, because ListBoxConverter, SizeSlider and the buttons
        /// exist only after it. Subscriptions to system events are deferred to Loaded, since the
        /// system singleton may not be ready at construction time.
        /// </summary>
        public ImageAllView()
        {
            InitializeComponent();
            HideListView = new ListBox();

            this.Loaded += new RoutedEventHandler(ImageAllView_Loaded);

            // ItemsChanged on the container generator fires when the bound collection adds,
            // removes or resets items. Its handler rebuilds the flip flags and schedules an image
            // refresh.
            ListBoxConverter.ItemContainerGenerator.ItemsChanged +=
                new ItemsChangedEventHandler(ItemContainerGenerator_ItemsChanged);
            ListBoxConverter.SelectionChanged += new SelectionChangedEventHandler(ListBoxConverter_SelectionChanged);

            ListBoxConverter.MouseMove += new MouseEventHandler(ListBoxConverter_MouseMove);
            ListBoxConverter.MouseDown += new MouseButtonEventHandler(ListBoxConverter_MouseDown);

            // Control-level mouse handlers run after item-level ones as the events bubble. The
            // right-button-up handler depends on this order to check m_bFireWhithItem.
            this.MouseRightButtonUp += new MouseButtonEventHandler(ImageAllView_MouseRightButtonUp);
            this.MouseDown += new MouseButtonEventHandler(ImageAllView_MouseDown);
            this.GotFocus += new RoutedEventHandler(WSImage_GotFocus);
            this.LostFocus += new RoutedEventHandler(WSImage_LostFocus);

            // Each standard command is bound on the UserControl itself, and every CanExecute
            // handler (except paste) checks that the sender is this view. The commands are
            // therefore enabled only when routed through this control.
            CommandBinding aCopyCommand = new CommandBinding(ApplicationCommands.Copy,
                               new ExecutedRoutedEventHandler(CopyContactHandeler),
                               new CanExecuteRoutedEventHandler(CanExecuteCopyContact));
            this.CommandBindings.Add(aCopyCommand);

            CommandBinding aPasteCommand = new CommandBinding(ApplicationCommands.Paste,
                               new ExecutedRoutedEventHandler(PasteContactHandler),
                               new CanExecuteRoutedEventHandler(CanExecutePasteContact));
            this.CommandBindings.Add(aPasteCommand);

            CommandBinding aCutCommand = new CommandBinding(ApplicationCommands.Cut,
                               new ExecutedRoutedEventHandler(CutContactHandler),
                               new CanExecuteRoutedEventHandler(CanExecuteCutContact));
            this.CommandBindings.Add(aCutCommand);

            CommandBinding aSelectAllCommand = new CommandBinding(ApplicationCommands.SelectAll,
                               new ExecutedRoutedEventHandler(SelectAllContactHandler),
                               new CanExecuteRoutedEventHandler(CanSelectAllContact));
            this.CommandBindings.Add(aSelectAllCommand);

            CommandBinding aDeleteCommand = new CommandBinding(ApplicationCommands.Delete,
                               new ExecutedRoutedEventHandler(DeleteContactHandler),
                               new CanExecuteRoutedEventHandler(CanDeleteContact));
            this.CommandBindings.Add(aDeleteCommand);

            // Undo is mapped to restoring cards from the recycle category. CanRestoreContact
            // enables it only there.
            CommandBinding aRestoreCommand = new CommandBinding(ApplicationCommands.Undo,
                              new ExecutedRoutedEventHandler(RestoreContactHandler),
                              new CanExecuteRoutedEventHandler(CanRestoreContact));
            this.CommandBindings.Add(aRestoreCommand);

            SizeSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(SizeSlider_ValueChanged);
            // Builds the favorite field lists once per instance. The finalizer clears them.
            SetFieldFavoriteYesNo();
        }

        /// <summary>
        /// GotFocus and LostFocus are routed events, so focus moving between children of this
        /// control also toggles the flag.
        /// </summary>
        private void WSImage_LostFocus(object sender, RoutedEventArgs e)
        {
            m_IsFocused = false;
        }
        private void WSImage_GotFocus(object sender, RoutedEventArgs e)
        {
            m_IsFocused = true;
        }
        /// <summary>
        /// Reaches the list box's ScrollViewer by assuming its template's first visual child is a
        /// Border whose first child is the ScrollViewer. The direct casts depend on that template
        /// shape.
        /// </summary>
        public ScrollViewer ScrollViewer
        {
            get
            {
                Border border1 = (Border)VisualTreeHelper.GetChild(ListBoxConverter, 0);
                return (ScrollViewer)VisualTreeHelper.GetChild(border1, 0);
            }
        }
        /// <summary>
        /// Keeps the list box at least one tile wide plus the content panel's horizontal margins.
        /// For example, a slider value of 200 with margins 10 and 10 gives MinWidth 220.
        /// </summary>
        private void SizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ListBoxConverter.MinWidth = SizeSlider.Value + this.ContentPanel.Margin.Left + this.ContentPanel.Margin.Right;
        }
        /// <summary>
        /// Releases the two favorite field lists when the control is finalized.
        /// </summary>
        ~ImageAllView()
        {
            if (m_lfFavoriteYes != null)
            {
                m_lfFavoriteYes.Clear();
                m_lfFavoriteYes = null;
            }
            if (m_lfFavoriteNo != null)
            {
                m_lfFavoriteNo.Clear();
                m_lfFavoriteNo = null;
            }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Prepares the two Favorite/Mdy_Time pairs. No value is set on the Mdy_Time fields here;
        /// the time is filled in when a favorite change is saved.
        /// </summary>
        private void SetFieldFavoriteYesNo()
        {
            m_FieldFavoriteYes = new WSField(WCFieldID.Favorite);
            m_FieldFavoriteNo = new WSField(WCFieldID.Favorite);
            m_FieldFavoriteYesMdy = new WSField(WCFieldID.Mdy_Time);
            m_FieldFavoriteNoMdy = new WSField(WCFieldID.Mdy_Time);

            if (m_FieldFavoriteYes != null)
            {
                m_FieldFavoriteYes.SetValue((int)CARD_FAVORITE.CF_FALSE);
                m_lfFavoriteYes = new List<WSField>();
                if (m_lfFavoriteYes != null)
                {
                    m_lfFavoriteYes.Add(m_FieldFavoriteYes);
                    m_lfFavoriteYes.Add(m_FieldFavoriteYesMdy);
                }
            }
            if (m_FieldFavoriteNo != null)
            {
                m_FieldFavoriteNo.SetValue((int)CARD_FAVORITE.CF_TRUE);
                m_lfFavoriteNo = new List<WSField>();
                if (m_lfFavoriteNo != null)
                {
                    m_lfFavoriteNo.Add(m_FieldFavoriteNo);
                    m_lfFavoriteNo.Add(m_FieldFavoriteNoMdy);
                }
            }
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Loaded can run only after the system exists. It sets the default side, hooks the
        /// mode-switch, collection-change and client-update events, and localizes the zoom button
        /// tooltips from the WSAIMAGEVIEW string table.
        /// </summary>
        private void ImageAllView_Loaded(object sender, RoutedEventArgs e)
        {
            if (GetSystem() != null)
            {
                CardSide = SideStatus.FrontPic;
                GetSystem().GetEvent().OnViewModeSwitch += ImageAllView_OnViewModeSwitch;
                GetSystem().GetEvent().OnCardCollectionChange += ImageAllView_OnCardCollectionChange;
                GetSystem().GetEvent().OnClientViewUpdateUI += ImageAllView_OnClientViewUpdateUI;
                BtnZoomOut.ToolTip = GetSystem().GetUIString("WSAIMAGEVIEW.MLG", (int)WSAIMAGEVIEW.WCSAIMAGEVIEW.WS_ZOOM_OUT);
                BtnZoomIn.ToolTip = GetSystem().GetUIString("WSAIMAGEVIEW.MLG", (int)WSAIMAGEVIEW.WCSAIMAGEVIEW.WS_ZOOM_IN);
            }
        }
        /// <summary>
        /// Runs only in image view. When a favorite click is pending, that card is reselected and
        /// the marker cleared. Otherwise, if the collection has no selection, the first sorted card
        /// is selected, and images are refreshed through UpdateShowCard.
        /// </summary>
        private void ImageAllView_OnClientViewUpdateUI(object sender, EventArgs e)
        {
            if (IsPhotoView)
            {
                if (m_FavoriteClickCard != null)
                {
                    if (ListBoxConverter.Items.Count > 0)
                    {
                        ListBoxConverter.SelectedItem = m_FavoriteClickCard;

                    }
                    m_FavoriteClickCard = null;
                }
                else
                {
                    List<WSCard> wSCards = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                    if (wSCards.Count == 0)
                    {
                        if (CardCollection != null)
                        {
                            if (CardCollection.Count > 0)
                            {
                                WSCard aCard = (WSCard)CardCollection.GetItemAt(0);
                                ListBoxConverter.SelectedItem = aCard;

                            }
                        }
                    }
                    UpdateShowCard(null, null);
                }
            }
        }

        /// <summary>
        /// Reacts only in image view. A committed ADD_ACT selects the first item. ADD_SELECT_ACT
        /// selects the given card and focuses the list. Any other action is ignored.
        /// </summary>
        private void ImageAllView_OnCardCollectionChange(object sender, CardCollectionChangeEventArgs e)
        {
            if (IsPhotoView)
            {
                switch (e.action)
                {
                    case CardCollectionArgActions.ADD_ACT:
                        if (e.state == SQLCommandState.SQLSTATE_COMMIT)
                        {
                            if (ListBoxConverter.Items.Count > 0)
                                ListBoxConverter.SelectedIndex = 0;
                        }
                        break;
                    case CardCollectionArgActions.ADD_SELECT_ACT:
                        {
                            WSCard aCard = e.Card;
                            if (aCard != null)
                            {
                                ListBoxConverter.SelectedItem = aCard;
                                ListBoxConverter.Focus();
                            }
                        }
                        break;

                }

            }
        }

        /// <summary>
        /// Entering VM_IMAGE binds the list to the sorted collection, restores the collection's
        /// selection in the list and scrolls so the first selected card heads the top row. Leaving
        /// image view cancels pending image loads and unbinds the list.
        /// </summary>
        private void ImageAllView_OnViewModeSwitch(object sender, WSBSystem.SwitchModeEventArgs e)
        {

            if (e.CurrentVM == ViewMode.VM_IMAGE)
            {
                UpdateBufferFlag.Clear();
                IsPhotoView = true;
                List<WSCard> aCardList = new List<WSCard>();
                if (WSBSystem.WSSystem.GetSystem().GetGlobalObj() != null)
                {
                    aCardList = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                }
                else
                    return;

                // Coming back from the detail view while the unchecked category is current, any
                // selected card still in CC_NEW status is deleted from the collection before the
                // grid shows.
                if (e.PreVM == ViewMode.VM_DETAIL)
                {
                    if (WCSpecCategory.IsUnCheck(WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID))
                    {
                        foreach (var tmpCard in aCardList)
                        {
                            if (tmpCard.CardStauts == CARD_STATUS.CC_NEW)
                            {
                                WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.Delete(tmpCard);
                            }
                        }
                    }
                }

                // The selection is read again because the deletions above can change it.
                aCardList = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                ListBoxConverter.ItemsSource = CardCollection;
                ListBoxConverter.Focus();
                // The flip flags must match the new item count before any item template asks
                // getMultiBindingDate for its flag.
                resetCardToFrontOrBack();


                if (WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards() != null)
                {
                    try
                    {
                        // Removing before adding keeps exactly one category-change subscription,
                        // however many times the view is entered.
                        GetSystem().GetEvent().OnCategoryChange -= ImageAllView_OnCategoryChange;
                        GetSystem().GetEvent().OnCategoryChange += ImageAllView_OnCategoryChange;

                        if (aCardList.Count > 0)
                        {
                            // The collection's selection is copied into the list one card at a
                            // time. Each Add raises SelectionChanged, which writes the selection
                            // back to the collection.
                            ListBoxConverter.SelectedItems.Clear();

                            foreach (var tmpCard in aCardList)
                            {
                                ListBoxConverter.SelectedItems.Add(tmpCard);
                            }

                            ItemsPresenter presenter = this.FindVisualChild<ItemsPresenter>(ListBoxConverter);
                            VirtualizingTilePanel panel = this.FindVisualChild<VirtualizingTilePanel>(presenter);
                            // UpdateLayout forces the tile panel to measure the new items so
                            // SetFirstRowViewItemIndex works on a realized layout. Any failure
                            // here, such as a missing panel, is swallowed by the empty catch.
                            this.UpdateLayout();
                            panel.SetFirstRowViewItemIndex(ListBoxConverter.Items.IndexOf(ListBoxConverter.SelectedItems[0]));

                        }
                        else
                        {
                            return;
                        }
                    }
                    catch { }

                }
                else
                {
                    return;
                }
            }
            else
            {
                // Only when image view was active: stop the debounce timer and abort every queued
                // LoadPicFromCard, so none runs against an unbound list.
                if (IsPhotoView)
                {
                    t.Stop();
                    if (updateOperations != null)
                    {
                        foreach (var tmp in updateOperations)
                        {
                            tmp.Abort();
                        }
                        updateOperations.Clear();
                    }
                }
                ListBoxConverter.ItemsSource = null;
                IsPhotoView = false;
            }
        }
        /// <summary>
        /// Disables favorite buttons in the special favorite category. Elsewhere it enables them
        /// only for a writable project. Nothing changes when the global object is missing.
        /// </summary>
        private void CheckFavoriteEnable()
        {
            if (WSSystem.GetSystem().GetGlobalObj() != null)
            {
                CateItem category = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                if (category.ID == WCSpecCategory.ToSpecString(WCSpecCate.SPCATE_GOOGLE_FAVORITE))
                {
                    IsFavoriteEnable = false;
                }
                else
                {
                    if (!this.IsReadOnly)
                        IsFavoriteEnable = true;
                    else
                        IsFavoriteEnable = false;

                }
            }
        }
        /// <summary>
        /// After a category change the template is set to null and then reassigned, so every
        /// container is regenerated with the side's template. Every card is then flagged visible
        /// and the grid scrolls to the top. The flag loop indexes Items by CardCollection.Count,
        /// and its try swallows a null collection.
        /// </summary>
        private void ImageAllView_OnCategoryChange(object sender, CategoryChangeEventArgs e)
        {
            CheckFavoriteEnable();

            if (IsPhotoView)
            {

                ListBoxConverter.ItemTemplate = null;
                UpdateBufferFlag.Clear();
                if (CardSide == SideStatus.FrontPic)
                {
                    DataTemplate template = this.FindResource("ppDataTemplate_Front") as DataTemplate;
                    ListBoxConverter.ItemTemplate = template;

                }
                else
                {
                    DataTemplate template = this.FindResource("ppDataTemplate_Back") as DataTemplate;
                    ListBoxConverter.ItemTemplate = template;
                }

                try
                {
                    for (int i = 0; i < CardCollection.Count; i++)
                    {
                        var tmpCard = ListBoxConverter.Items[i] as WSCard;
                        tmpCard.IsVisibleForPhotoView = true;
                    }
                }
                catch { }
                ItemsPresenter presenter = this.FindVisualChild<ItemsPresenter>(ListBoxConverter);
                VirtualizingTilePanel panel = this.FindVisualChild<VirtualizingTilePanel>(presenter);
                panel.ScrollOwner.ScrollToTop();
            }
        }

        /// <summary>
        /// Mirrors the list box selection into the card collection in image view. The index passed
        /// to SetSelectCards is the position of SelectedItem within SelectedItems. For example,
        /// with [A, B, C] selected and SelectedItem B, the index is 1. An empty selection returns
        /// before anything is sent.
        /// </summary>
        private void ListBoxConverter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (IsPhotoView && WSBSystem.WSSystem.GetSystem() != null)
            {
                if (m_selectCards == null) m_selectCards = new List<WSCard>();
                m_selectCards.Clear();

                WSCard aCard = null;

                if (ListBoxConverter.SelectedItem != null)
                {
                    aCard = (WSCard)ListBoxConverter.SelectedItem;
                }
                else
                {
                    return;
                }

                int i = 0;
                int index = 0;
                foreach (WSCard card in ListBoxConverter.SelectedItems)
                {
                    if (aCard.CardID == card.CardID) index = i;
                    m_selectCards.Add(card);
                    i++;
                }

                WSSystem.GetSystem().GetGlobalObj().CardCollection.SetSelectCards(m_selectCards, index);

                // Other views learn of the new current card from this notification, sent after the
                // collection has been updated.
                WSSystem.GetSystem().GetEvent().NotifyCardSelectedChange(sender, aCard);



                // Scrolling is skipped while Ctrl or Shift is down, so extending a selection does
                // not move the grid.
                if (!Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftCtrl)
                    && !Keyboard.IsKeyDown(Key.RightShift) && !Keyboard.IsKeyDown(Key.LeftShift))
                {
                    ItemsPresenter presenter = this.FindVisualChild<ItemsPresenter>(ListBoxConverter);
                    VirtualizingTilePanel panel = this.FindVisualChild<VirtualizingTilePanel>(presenter);
                    int firstVisibleItemIndex;
                    int lastVisibleItemIndex;
                    panel.GetVisibleRange(out firstVisibleItemIndex, out lastVisibleItemIndex);

                    int nowSelectedItemIndex = ListBoxConverter.Items.IndexOf(aCard);
                    // Tiles per row is the viewport width divided by the tile width, rounded down
                    // and at least 1. For example, a width of 650 with tiles of 200 gives 3, and a
                    // viewport narrower than one tile still gives 1.
                    int ItemIndexInOneRow = Math.Max(1, (int)Math.Floor((panel.ViewportWidth) / panel.ChildWidth));

                    // If the tiles left, right, one row above and one row below the selected one
                    // are all in the visible range, the empty statement leaves the scroll alone.
                    // Otherwise the selected card is scrolled to the top row. Example with range
                    // 0–11, 3 per row and selection 5: 4, 2, 6 and 8 are all in range, so nothing
                    // moves. With selection 10, 13 exceeds 11, so it scrolls.
                    if ((nowSelectedItemIndex - 1) >= firstVisibleItemIndex &&
                        ((nowSelectedItemIndex - ItemIndexInOneRow) >= firstVisibleItemIndex) &&
                        (nowSelectedItemIndex + 1) <= lastVisibleItemIndex &&
                        nowSelectedItemIndex + ItemIndexInOneRow <= lastVisibleItemIndex) ;

                    else
                        panel.SetFirstRowViewItemIndex(ListBoxConverter.Items.IndexOf(aCard));
                }

            }

        }

        /// <summary>
        /// Every scroll event in image view restarts the 100 ms timer. The tick runs
        /// UpdateShowCard, which stops the timer, so a burst of scrolling leads to one image
        /// refresh shortly after it ends.
        /// </summary>
        private void ListBoxConverter_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (!IsPhotoView) return;

            if (updateOperations == null) updateOperations = new List<DispatcherOperation>();


            t.Interval = new TimeSpan(0, 0, 0, 0, 100);
            // Removing the handler before adding it keeps exactly one UpdateShowCard subscription
            // on the shared timer.
            t.Tick -= UpdateShowCard;
            t.Tick += UpdateShowCard;
            t.Start();

            // When the viewport reaches the end of the extent, the panel is scrolled fully to the
            // bottom.
            if (e.VerticalOffset + e.ViewportHeight >= e.ExtentHeight)
            {
                ItemsPresenter presenter = this.FindVisualChild<ItemsPresenter>(ListBoxConverter);
                VirtualizingTilePanel panel = this.FindVisualChild<VirtualizingTilePanel>(presenter);
                int firstVisibleItemIndex;
                int lastVisibleItemIndex;
                panel.GetVisibleRange(out firstVisibleItemIndex, out lastVisibleItemIndex);
                panel.ScrollOwner.ScrollToBottom();

            }
        }
        #region ShowToolTip
        /// <summary>
        /// Starts a one-shot timer of 2000/4 = 500 ms that carries the hovered element in Tag. The
        /// tick replaces the element's plain tooltip.
        /// </summary>
        private void ShowTips(object sender)
        {
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Tag = sender;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 2000 / 4);
            dispatcherTimer.Start();
        }

        /// <summary>
        /// The tick disables its own timer first, so it fires once. It acts only on a ListBoxItem
        /// whose tooltip is still a string and whose content is a card with a non-empty ToTip. It
        /// then swaps in an ArabicTip, so a later tick leaves an already converted tooltip alone.
        /// Exceptions are swallowed.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                DispatcherTimer dispatcherTimer = (DispatcherTimer)sender;
                dispatcherTimer.IsEnabled = false;
                if (dispatcherTimer.Tag is ListBoxItem)
                {
                    var tmpControl = dispatcherTimer.Tag as ListBoxItem;
                    if (tmpControl.ToolTip is string)
                    {
                        if (tmpControl.Content is WSCard)
                        {
                            var tmpCard = (WSCard)tmpControl.Content;
                            if (tmpCard != null)
                            {
                                string sTip = tmpCard.ToTip;
                                if (sTip.Length > 0)
                                {
                                    ArabicTip arabicTip = new ArabicTip(sTip);
                                    tmpControl.ToolTip = arabicTip;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {

            }
        }
        #endregion

        private void listboxItem_MouseMove(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// Press position relative to the window, recorded by ImageName_MouseDown. It is compared
        /// against the current position to decide when a drag starts.
        /// </summary>
        protected Point m_startPoint;

        /// <summary>
        /// Starts a drag when the left button is held and the pointer has moved beyond the system
        /// drag threshold from m_startPoint. No drag starts while a ghost is active, in the recycle
        /// category, or without a selection.
        /// </summary>
        private void ListBoxConverter_MouseMove(object sender, MouseEventArgs e)
        {

            if (e.LeftButton == MouseButtonState.Pressed && WSBSystem.WSSystem.GetSystem() != null)
            {
                if (_adorner != null) return;

                if (WCSpecCategory.IsRecycle(WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID)) return;

                Point currentPoint = e.GetPosition(null);

                if ((Math.Abs(currentPoint.X - m_startPoint.X) > SystemParameters.MinimumHorizontalDragDistance) || (Math.Abs(currentPoint.Y - m_startPoint.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    ListBox listBox = sender as ListBox;
                    ListBoxItem item = FindAnchestor<ListBoxItem>((DependencyObject)e.OriginalSource);
                    if (item != null)
                    {
                        HideListView.Items.Clear();


                        List<WSCard> aCardList;
                        if (WSBSystem.WSSystem.GetSystem().GetGlobalObj() != null)
                        {
                            if (WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards() != null)
                                aCardList = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                            else
                                return;
                        }
                        else
                            return;


                        // Builds the preview shown under the pointer. Each card adds a grid with
                        // its image. Once the list holds two items it is cleared and that card's
                        // grid gets a blue badge. For three cards: A is added; B is added, the
                        // list is cleared and B's grid gets a "3" badge; C is added, cleared and
                        // badged. The preview ends as the last card with a count.
                        foreach (WSCard aCard in aCardList)
                        {
                            Image image = new Image();

                            Grid newGrid = new Grid();
                            Border border = new Border();
                            border.CornerRadius = new CornerRadius(6);
                            border.BorderThickness = new Thickness(2);
                            image.Source = LoadAdornerImage(aCard);

                            newGrid.Children.Add(border);
                            newGrid.Children.Add(image);
                            HideListView.Items.Add(newGrid);

                            if (HideListView.Items.Count > 1)
                            {
                                HideListView.Items.Clear();
                                Rectangle rectangle = new Rectangle();
                                rectangle.Height = rectangle.Width = 80;
                                rectangle.RadiusY = rectangle.RadiusX = 4;

                                var rectFill = new LinearGradientBrush();
                                rectFill.GradientStops.Add(new GradientStop(Colors.AliceBlue, 0.0));
                                rectFill.GradientStops.Add(new GradientStop(Colors.Blue, 1.0));
                                rectangle.Fill = rectFill;

                                newGrid.Children.Add(rectangle);

                                TextBlock aTextBlock = new TextBlock();
                                aTextBlock.Text = aCardList.Count.ToString();
                                FontSizeConverter fsc = new FontSizeConverter();
                                aTextBlock.FontSize = (double)fsc.ConvertFromString("16pt");
                                aTextBlock.Margin = new Thickness(7);
                                aTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
                                aTextBlock.VerticalAlignment = VerticalAlignment.Center;

                                BlurEffect blur = new BlurEffect();
                                blur.Radius = 1;
                                blur.KernelType = KernelType.Box;
                                aTextBlock.Effect = blur;
                                aTextBlock.Foreground = Brushes.White;

                                newGrid.Children.Add(aTextBlock);

                                HideListView.Items.Add(newGrid);
                            }
                        }

                        // DragDrop.DoDragDrop inside this call blocks until the drop ends, so the
                        // lines after it run once the drag is over.
                        StartDragInProcAdorner(e, item);


                        // Puts the selection back after a drag that may have moved cards out. An
                        // index still below Count is reapplied. Otherwise it steps back one when
                        // that is above 0. For example, Count 9 and index 9 gives 8.
                        int selectedIndex = ListBoxConverter.SelectedIndex;
                        if (selectedIndex < CardCollection.Count)
                        {
                            ListBoxConverter.SelectedIndex = selectedIndex;
                        }
                        else
                        {
                            if ((selectedIndex - 1) < CardCollection.Count)
                                if ((selectedIndex - 1) > 0) ListBoxConverter.SelectedIndex = selectedIndex - 1;

                        }


                    }

                }
            }
        }

        /// <summary>
        /// Focuses the list so the command bindings query this view. It also clears the item-click
        /// marker and any context menu left from an earlier right click.
        /// </summary>
        private void ListBoxConverter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxConverter.Focus();
            m_bFireWhithItem = false;
            ListBoxConverter.ContextMenu = null;
        }

        /// <summary>
        /// Runs before the control-level right-button-up handler and marks the click as an item
        /// click. The recycle category gets its own menu; every other category gets the general
        /// card menu.
        /// </summary>
        private void ListBoxConverterItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            {
                m_bFireWhithItem = true;
                ListBoxConverter.ContextMenu = null;
                String aID = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID;

                if (WCSpecCategory.IsRecycle(aID))
                {
                    WSRecycleMenu m = new WSRecycleMenu();
                    ListBoxConverter.ContextMenu = m;
                }
                else
                {
                    WSContextMenu m = new WSContextMenu(false);
                    ListBoxConverter.ContextMenu = m;
                }


            }
        }

        /// <summary>
        /// A plain click on an item that is already selected collapses a multi-selection to that
        /// item. Setting SelectedIndex to -1 clears every selection, then the item is reselected.
        /// The release time and item are recorded.
        /// </summary>
        private void ListBoxConverterItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem currentItem = sender as ListBoxItem;

            if (currentItem != null && e.LeftButton == MouseButtonState.Released)
            {

                if (currentItem.IsSelected)
                {
                    if (!Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftCtrl) &&
                        !Keyboard.IsKeyDown(Key.RightShift) && !Keyboard.IsKeyDown(Key.LeftShift))
                    {
                        ListBoxConverter.SelectedIndex = -1;
                        currentItem.IsSelected = true;
                    }
                }

                DateTime now = DateTime.Now;
                ClickTime = now;
                ClickViewItem = currentItem;
            }
        }

        /// <summary>
        /// Clicking empty space focuses the list and drops any leftover context menu. The
        /// item-click marker is cleared, so the right-button-up handler builds the paste menu.
        /// </summary>
        private void ImageAllView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxConverter.Focus();
            m_bFireWhithItem = false;
            ListBoxConverter.ContextMenu = null;
        }

        /// <summary>
        /// A right click that did not land on an item gets a one-entry menu bound to the Paste
        /// command, so its enabled state follows CanExecutePasteContact.
        /// </summary>
        private void ImageAllView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!m_bFireWhithItem)
            {
                ListBoxConverter.ContextMenu = null;
                ListBoxConverter.ContextMenu = new ContextMenu();
                MenuItem item4 = new MenuItem();
                item4.Header = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", (int)WCSAUTILITYUI.WSCTRIGHTMENUIITEM_PASTE);
                item4.Command = ApplicationCommands.Paste;
                ListBoxConverter.ContextMenu.Items.Add(item4);
            }

        }

        /// <summary>
        /// When the bound items change in image view, positions shift, so the flip flags are
        /// rebuilt. The first card is selected if nothing is selected and no favorite reselect is
        /// pending. The visible range is unmarked, the buffer is emptied and a refresh is
        /// scheduled.
        /// </summary>
        private void ItemContainerGenerator_ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            if (WSBSystem.WSSystem.GetSystem().GetGlobalObj() != null)
            {
                if (ListBoxConverter.Items.Count == 0 || !IsPhotoView)
                    return;
                resetCardToFrontOrBack();
                List<WSCard> aCardList = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                if (aCardList.Count <= 0 && IsPhotoView)
                {
                    if (CardCollection.Count > 0)
                    {
                        if (m_FavoriteClickCard == null)
                        {
                            WSCard aCard = (WSCard)CardCollection.GetItemAt(0);
                            ListBoxConverter.SelectedItems.Add(aCard);
                        }
                    }
                }

                ItemsPresenter presenter = this.FindVisualChild<ItemsPresenter>(ListBoxConverter);
                VirtualizingTilePanel panel = this.FindVisualChild<VirtualizingTilePanel>(presenter);
                int firstVisibleItemIndex;
                int lastVisibleItemIndex;
                panel.GetVisibleRange(out firstVisibleItemIndex, out lastVisibleItemIndex);

                try
                {
                    // Clearing the visible flag here together with emptying UpdateBufferFlag makes
                    // LoadPicFromCard treat every visible card as new and mark it visible again.
                    for (int i = firstVisibleItemIndex; i < lastVisibleItemIndex + 1; i++)
                    {
                        if (ListBoxConverter.Items[i] != null)
                        {
                            WSCard tmpCard = ListBoxConverter.Items[i] as WSCard;
                            tmpCard.IsVisibleForPhotoView = false;
                        }
                    }
                }
                catch { }

                UpdateBufferFlag.Clear();

                if (updateOperations == null) updateOperations = new List<DispatcherOperation>();

                t.Interval = new TimeSpan(0, 0, 0, 0, 100);
                t.Tick -= UpdateShowCard;
                t.Tick += UpdateShowCard;
                t.Start();
            }
        }

        /// <summary>
        /// Undo runs the system's restore command on the current selection.
        /// </summary>
        private void RestoreContactHandler(object sender, ExecutedRoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunRestoreCard();
        }

        /// <summary>
        /// Enabled only when this view is the sender, the current category is the recycle category
        /// and an item is selected. Marking the query handled stops it from routing further.
        /// </summary>
        private void CanRestoreContact(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sender is ImageAllView)
            {
                if (WCSpecCategory.IsRecycle(WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID))
                {
                    if (ListBoxConverter.SelectedIndex != -1)
                        e.CanExecute = true;
                    else
                        e.CanExecute = false;
                }
                else
                    e.CanExecute = false;
            }
            else
                e.CanExecute = false;


            e.Handled = true;
        }

        /// <summary>
        /// Delete hands the current selection to the system's delete command.
        /// </summary>
        private void DeleteContactHandler(object sender, ExecutedRoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunDeleteCard();
        }

        /// <summary>
        /// Delete is enabled whenever this view has a selected item, in every category.
        /// </summary>
        private void CanDeleteContact(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sender is ImageAllView)
            {
                if (ListBoxConverter.SelectedIndex != -1)
                    e.CanExecute = true;
                else
                    e.CanExecute = false;
            }
            else
                e.CanExecute = false;

            e.Handled = true;



        }

        /// <summary>
        /// Copies the collection's current selection to the clipboard.
        /// </summary>
        private void CopyContactHandeler(object sender, ExecutedRoutedEventArgs e)
        {

            WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.CopyToClipboard();
        }

        /// <summary>
        /// Copy is disabled in the recycle category. Elsewhere it needs this view as the sender and
        /// a selected item. The null checks only decide whether the recycle test runs; they do not
        /// block the command.
        /// </summary>
        private void CanExecuteCopyContact(object sender, CanExecuteRoutedEventArgs e)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                if (WSBSystem.WSSystem.GetSystem().GetGlobalObj() != null)
                {
                    if (WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory() != null)
                    {
                        if (WCSpecCategory.IsRecycle(WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID))
                        {
                            e.CanExecute = false;
                            e.Handled = true;
                            return;
                        }
                    }
                }
            }


            if (sender is ImageAllView)
            {
                if (ListBoxConverter.SelectedIndex != -1)
                {
                    e.CanExecute = true;
                }
                else
                    e.CanExecute = false;
            }
            else
                e.CanExecute = false;

            e.Handled = true;

        }

        /// <summary>
        /// After pasting, images are refreshed at once through UpdateShowCard, so new cards do not
        /// wait for a scroll.
        /// </summary>
        private void PasteContactHandler(object sender, ExecutedRoutedEventArgs e)
        {
            WSBSystem.WSSystem.GetSystem().GetCommand().RunPasteCard();
            UpdateShowCard(null, null);
        }

        /// <summary>
        /// Paste depends only on the collection's IsPaste flag, not on focus or selection. The
        /// query is not marked handled.
        /// </summary>
        private void CanExecutePasteContact(object sender, CanExecuteRoutedEventArgs e)
        {

            if (WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.IsPaste)
                e.CanExecute = true;
            else
                e.CanExecute = false;

        }

        /// <summary>
        /// Cuts the collection's current selection to the clipboard.
        /// </summary>
        private void CutContactHandler(object sender, ExecutedRoutedEventArgs e)
        {
            WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.CutToClipboard();
        }

        /// <summary>
        /// Same gating as copy: disabled in the recycle category, otherwise enabled by this view
        /// with a selected item.
        /// </summary>
        private void CanExecuteCutContact(object sender, CanExecuteRoutedEventArgs e)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                if (WSBSystem.WSSystem.GetSystem().GetGlobalObj() != null)
                {
                    if (WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory() != null)
                    {
                        if (WCSpecCategory.IsRecycle(WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID))
                        {
                            e.CanExecute = false;
                            e.Handled = true;
                            return;
                        }
                    }
                }
            }


            if (sender is ImageAllView)
            {
                if (ListBoxConverter.SelectedIndex != -1)
                    e.CanExecute = true;
                else
                    e.CanExecute = false;
            }
            else
                e.CanExecute = false;


            e.Handled = true;
        }

        /// <summary>
        /// SelectAll raises SelectionChanged, which pushes every card into the collection's
        /// selection.
        /// </summary>
        private void SelectAllContactHandler(object sender, ExecutedRoutedEventArgs e)
        {
            ListBoxConverter.SelectAll();
        }

        /// <summary>
        /// Select-all needs this view as the sender and at least one item.
        /// </summary>
        private void CanSelectAllContact(object sender, CanExecuteRoutedEventArgs e)
        {

            if (sender is ImageAllView)
            {
                if (ListBoxConverter.Items.Count > 0)
                    e.CanExecute = true;
                else
                    e.CanExecute = false;
            }
            else
                e.CanExecute = false;


            e.Handled = true;


        }


        /// <summary>
        /// Queued LoadPicFromCard operations. UpdateShowCard aborts every entry before queuing one
        /// new one, so at most one load from it is pending.
        /// </summary>
        private ICollection<DispatcherOperation> updateOperations { get; set; }

        /// <summary>
        /// Hides the inherited Dispatcher and returns the dispatcher of the calling thread. The
        /// handlers here run on the UI thread, so it is that thread's dispatcher.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get
            {
                return System.Windows.Threading.Dispatcher.CurrentDispatcher;
            }
        }

        /// <summary>
        /// Serves as the timer's tick handler and is also called directly with null arguments. It
        /// stops the timer, aborts pending loads and queues LoadPicFromCard at Background priority,
        /// so loading waits until input and rendering work is done.
        /// </summary>
        private void UpdateShowCard(object sender, EventArgs e)
        {
            t.Stop();
            if (updateOperations == null) updateOperations = new List<DispatcherOperation>();
            foreach (var tmp in updateOperations)
            {
                tmp.Abort();
            }
            updateOperations.Clear();

            updateOperations.Add(this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                        new ThreadStart(LoadPicFromCard)));
        }
        /// <summary>
        /// Builds a new all-false flag list, one entry per card, so every item starts on CardSide.
        /// If CardCollection is null the exception is swallowed and the list stays cleared.
        /// </summary>
        private void resetCardToFrontOrBack()
        {

            lock (this)
            {
                resetFlipedFlag.Clear();
                try
                {
                    resetFlipedFlag = Enumerable.Repeat(false, CardCollection.Count).ToList();
                }
                catch { }
            }
        }

        /// <summary>
        /// Builds the image binding for one item. The first binding picks the thumbnail path from
        /// the side and the item's flag; the rest are fixed. ImageConverter_multi receives the
        /// values in this order, so the order must not change.
        /// </summary>
        private System.Windows.Data.MultiBinding getMultiBindingDate(int index, Boolean isVisible, SideStatus side, WSCard.IMAGESTATUS ImageStatus)
        {
            MultiBinding multiValueConverter = new MultiBinding();

            ImageConverter_multi multiConverter = new ImageConverter_multi();
            multiValueConverter.Converter = multiConverter;


            if (resetFlipedFlag != null)
            {
                // Thumbnail choice: FrontPic and not flipped gives the front, or the back for
                // single-back cards. FrontPic and flipped gives the back. BackPic and not flipped
                // gives the back. BackPic and flipped gives the front, or the back for single-back
                // cards. An index beyond the flag list throws, and the caller's catch handles it.
                if (side == SideStatus.FrontPic)
                {
                    if (resetFlipedFlag[index])
                    {
                        multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("Back_Pic_Thumb") });
                    }
                    else
                    {
                        if (ImageStatus == WSCard.IMAGESTATUS.IS_SINGLE_BACK_H || ImageStatus == WSCard.IMAGESTATUS.IS_SINGLE_BACK_V)
                        {
                            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("Back_Pic_Thumb") });
                        }
                        else
                        {
                            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("Front_Pic_Thumb") });
                        }
                    }
                }
                else
                {
                    if (resetFlipedFlag[index])
                    {

                        if (ImageStatus == WSCard.IMAGESTATUS.IS_SINGLE_BACK_H || ImageStatus == WSCard.IMAGESTATUS.IS_SINGLE_BACK_V)
                        {
                            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("Back_Pic_Thumb") });
                        }
                        else
                        {
                            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("Front_Pic_Thumb") });
                        }
                    }
                    else
                    {
                        multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("Back_Pic_Thumb") });
                    }

                }

            }
            // Thirteen fixed bindings follow the thumbnail: sizes of both faces, the visibility
            // flag, picture status, logo and the contact text fields.
            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("FrontCardWidth") });
            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("FrontCardHeight") });
            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("BackCardWidth") });
            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("BackCardHeight") });
            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("IsVisibleForPhotoView") });
            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("CardPicStatus") });
            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("Logo") });
            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("Name") });
            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("Organization") });
            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("Address") });
            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("Phone") });
            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("EMail") });
            multiValueConverter.Bindings.Add(new System.Windows.Data.Binding() { Path = new System.Windows.PropertyPath("Web") });


            return multiValueConverter;
        }

        /// <summary>
        /// Applies one item's image and layout. With bErase false it rebinds the image and sets
        /// stretch and border margin from picture status and flip state. With bErase true it only
        /// sets a placeholder when the card has no thumbnails. Items without a realized container
        /// are skipped, and any failure is logged.
        /// </summary>
        private void UpdateCurrentCardQuality(int index, Boolean isVisibleInThisView, SideStatus witchSide, WSCard wsCard, Boolean bErase = false)
        {
            try
            {

                if (!bErase)
                {
                    // ContainerFromItem returns null for items the virtualizing panel has not
                    // realized, so off-screen items usually return here.
                    ListBoxItem currentItem = (ListBoxItem)(this.ListBoxConverter.ItemContainerGenerator.ContainerFromItem(this.ListBoxConverter.Items[index]));
                    if (currentItem == null)
                    {
                        return;
                    }


                    ContentPresenter contentPresenter = this.FindVisualChild<ContentPresenter>(currentItem);
                    DataTemplate aDataTemplate = contentPresenter.ContentTemplate;


                    Image ppImage = (Image)aDataTemplate.FindName("ImageName", contentPresenter);

                    Button aFlipBtn = (Button)aDataTemplate.FindName("FGbtn", contentPresenter);
                    // Cards without pictures or with one side have nothing to flip, so the flip
                    // button is collapsed.
                    if (wsCard.CardSideType == CARD_SIDE_TYPE.CST_NOCARD || wsCard.CardSideType == CARD_SIDE_TYPE.CST_SINGLE)
                    {
                        aFlipBtn.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        aFlipBtn.Visibility = Visibility.Visible;
                    }


                    MultiBinding multiBinding = getMultiBindingDate(index, isVisibleInThisView, witchSide, wsCard.CardPicStatus);

                    // The converter parameter tells the converter which face is requested. It is
                    // set before SetBinding, because a binding cannot be changed once it is in
                    // use.
                    if (witchSide == SideStatus.FrontPic) multiBinding.ConverterParameter = "F";
                    else multiBinding.ConverterParameter = "B";


                    // The binding is applied through the image's dispatcher at Background
                    // priority, so it lands after the current layout work.
                    ppImage.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)delegate
                    {
                        ppImage.SetBinding(Image.SourceProperty, multiBinding);
                    });

                    Border aBorder = (Border)aDataTemplate.FindName("FGB", contentPresenter);


                    if (wsCard != null)
                    {
                        if (wsCard.CardSideType != CARD_SIDE_TYPE.CST_NOCARD)
                        {
                            // 顯示整張
                            if (wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_DOUBLE_FRONT_H_BACK_H || wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_SINGLE_FRONT_H
                           || wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_SINGLE_BACK_H)
                                ppImage.Stretch = Stretch.Fill;
                            else if (wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_DOUBLE_FRONT_V_BACK_V || wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_SINGLE_FRONT_V
                              || wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_SINGLE_BACK_V)
                            {
                                ppImage.Stretch = Stretch.Uniform;
                                aBorder.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                            }
                            else if (wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_DOUBLE_FRONT_H_BACK_V)
                            {
                                // For front-horizontal/back-vertical cards the shown face is
                                // horizontal when CardSide is FrontPic and not flipped, or BackPic
                                // and flipped. Those get Fill with a 10-unit margin; the vertical
                                // face gets Uniform with no margin.
                                try
                                {
                                    if (!(resetFlipedFlag[index].ToString().Length == 0))
                                        if (CardSide == SideStatus.FrontPic)
                                        {
                                            if (!resetFlipedFlag[index])
                                            {
                                                ppImage.Stretch = Stretch.Fill;
                                                aBorder.Margin = new Thickness(10.0, 10.0, 10.0, 10.0);
                                            }
                                            else
                                            {
                                                ppImage.Stretch = Stretch.Uniform;
                                                aBorder.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                                            }

                                        }
                                        else
                                        {
                                            if (!resetFlipedFlag[index])
                                            {
                                                ppImage.Stretch = Stretch.Uniform;
                                                aBorder.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                                            }
                                            else
                                            {
                                                ppImage.Stretch = Stretch.Fill;
                                                aBorder.Margin = new Thickness(10.0, 10.0, 10.0, 10.0);
                                            }
                                        }
                                }
                                catch { }
                            }
                            else if (wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_DOUBLE_FRONT_V_BACK_H)
                            {
                                // For front-vertical/back-horizontal cards the same rule is
                                // inverted and uses the side argument. The front shown unflipped
                                // is vertical, so Uniform with no margin; the horizontal face gets
                                // Fill with a 10-unit margin.
                                try
                                {
                                    if (!(resetFlipedFlag[index].ToString().Length == 0))
                                        if (!resetFlipedFlag[index])
                                        {
                                            if (witchSide == SideStatus.FrontPic)
                                            {
                                                ppImage.Stretch = Stretch.Uniform;
                                                aBorder.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                                            }
                                            else
                                            {
                                                ppImage.Stretch = Stretch.Fill;
                                                aBorder.Margin = new Thickness(10.0, 10.0, 10.0, 10.0);
                                            }
                                        }
                                        else
                                        {
                                            if (witchSide == SideStatus.FrontPic)
                                            {
                                                ppImage.Stretch = Stretch.Fill;
                                                aBorder.Margin = new Thickness(10.0, 10.0, 10.0, 10.0);
                                            }
                                            else
                                            {
                                                ppImage.Stretch = Stretch.Uniform;
                                                aBorder.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                                            }
                                        }

                                }
                                catch { }
                            }


                        }
                        else
                        {
                            // Cards with no pictures stretch the placeholder to fill, with a
                            // 10-unit margin.
                            ppImage.Stretch = Stretch.Fill;
                            aBorder.Margin = new Thickness(10.0, 10.0, 10.0, 10.0);
                        }
                    }

                }
                else
                {
                    // The erase path touches only cards with neither thumbnail. It gives them the
                    // horizontal placeholder decoded 10 pixels wide, keeping its memory small.
                    if ((string.IsNullOrEmpty(wsCard.Front_Pic_Thumb) && string.IsNullOrEmpty(wsCard.Back_Pic_Thumb)))
                    {
                        ListBoxItem currentItem = (ListBoxItem)(this.ListBoxConverter.ItemContainerGenerator.ContainerFromItem(this.ListBoxConverter.Items[index]));
                        if (currentItem == null)
                        {
                            return;
                        }


                        ContentPresenter contentPresenter = this.FindVisualChild<ContentPresenter>(currentItem);
                        DataTemplate aDataTemplate = contentPresenter.ContentTemplate;

                        Image image = (Image)aDataTemplate.FindName("ImageName", contentPresenter);

                        BitmapImage OriginalBitmapImage = new BitmapImage();
                        RenderOptions.SetBitmapScalingMode(OriginalBitmapImage, BitmapScalingMode.LowQuality);
                        RenderOptions.SetCachingHint(OriginalBitmapImage, CachingHint.Cache);

                        OriginalBitmapImage.BeginInit();
                        // OnLoad decodes the whole resource during EndInit, so the image does not
                        // depend on the source afterwards.
                        OriginalBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        OriginalBitmapImage.DecodePixelWidth = 10;
                        OriginalBitmapImage.UriSource = new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Horizontal)-F.png", UriKind.Absolute);
                        OriginalBitmapImage.EndInit();
                        image.Source = OriginalBitmapImage;
                    }
                }

            }
            catch
            {
                GetSystem().WriteLog("UpdateCurrentCardQuality", WSBUtility.LOG_LEVEL.ERROR,
                    "index = " + index.ToString() + ",isVisibleInThisView=" + isVisibleInThisView.ToString() + ",witchSide=" + witchSide.ToString());
            }
        }

        /// <summary>
        /// Refreshes every realized item around the visible range. Each loop has its own try, so a
        /// failure in one region does not skip the others.
        /// </summary>
        private void LoadPicFromCard()
        {
            if (ListBoxConverter.Items.Count == 0 || !IsPhotoView) return;
            ItemsPresenter presenter = this.FindVisualChild<ItemsPresenter>(ListBoxConverter);
            VirtualizingTilePanel panel = this.FindVisualChild<VirtualizingTilePanel>(presenter);
            int firstVisibleItemIndex;
            int lastVisibleItemIndex;
            panel.GetVisibleRange(out firstVisibleItemIndex, out lastVisibleItemIndex);

            try
            {
                // Items before the visible range: a card flagged visible but not in the buffer is
                // unflagged and rebound. Otherwise only the erase path runs, which keeps the
                // current image unless thumbnails are missing.
                for (int i = 0; i < firstVisibleItemIndex; i++)
                {
                    if (ListBoxConverter.Items[i] != null)
                    {
                        WSCard tmpCard = ListBoxConverter.Items[i] as WSCard;
                        Boolean aFlag = false;
                        if (tmpCard.IsVisibleForPhotoView && !UpdateBufferFlag.Contains(tmpCard.CardID))
                        {
                            tmpCard.IsVisibleForPhotoView = false;
                        }
                        else
                        {
                            aFlag = true;
                        }
                        UpdateCurrentCardQuality(i, tmpCard.IsVisibleForPhotoView, CardSide, tmpCard, aFlag);
                    }
                }
            }
            catch { }
            try
            {
                // Items after the visible range follow the same rule. Example: after range 12–23
                // was buffered, scrolling to 24–35 makes 12–23 off-screen but buffered, so they
                // keep their images until the buffer evicts them.
                for (int i = lastVisibleItemIndex + 1; i < (ListBoxConverter.Items.Count); i++)
                {
                    if (ListBoxConverter.Items[i] != null)
                    {
                        WSCard tmpCard = ListBoxConverter.Items[i] as WSCard;
                        Boolean aFlag = false;
                        if (tmpCard.IsVisibleForPhotoView && !UpdateBufferFlag.Contains(tmpCard.CardID))
                        {
                            tmpCard.IsVisibleForPhotoView = false;
                        }
                        else
                        {
                            aFlag = true;
                        }
                        UpdateCurrentCardQuality(i, tmpCard.IsVisibleForPhotoView, CardSide, tmpCard, aFlag);
                    }
                }
            }
            catch { }
            try
            {
                // Visible items not yet buffered are added to the buffer (trimmed to
                // UpdateBufferMax) and flagged visible. Every visible item is rebound in full.
                for (int i = firstVisibleItemIndex; i < lastVisibleItemIndex + 1; i++)
                {
                    if (ListBoxConverter.Items[i] != null)
                    {
                        WSCard tmpCard = ListBoxConverter.Items[i] as WSCard;
                        if (!UpdateBufferFlag.Contains(tmpCard.CardID))
                        {
                            UpdateBufferFlag.Add(tmpCard.CardID);
                            if (UpdateBufferFlag.Count > UpdateBufferMax)
                            {
                                UpdateBufferFlag.RemoveAt(0);
                            }
                            tmpCard.IsVisibleForPhotoView = true;
                        }
                        UpdateCurrentCardQuality(i, tmpCard.IsVisibleForPhotoView, CardSide, tmpCard, false);
                    }
                }
            }
            catch { }

            // The second collection reclaims objects whose finalizers ran during
            // WaitForPendingFinalizers, releasing memory from replaced bitmaps and bindings.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();

        }

        /// <summary>
        /// Depth-first, pre-order search of the visual tree. It returns the first descendant of the
        /// requested type, or null when obj is null or none exists.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            if (obj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    if (child != null && child is childItem)
                        return (childItem)child;
                    else
                    {
                        childItem childOfChild = FindVisualChild<childItem>(child);
                        if (childOfChild != null)
                            return childOfChild;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Walks up visual parents starting with the element itself and returns the first of the
        /// requested type, or null at the root.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current)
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
        /// The main window's content element, which receives the drop handlers and hosts the drag
        /// adorner.
        /// </summary>
        public FrameworkElement DragScope
        {
            get { return _dragScope; }
            set { _dragScope = value; }
        }
        private FrameworkElement _dragScope;

        /// <summary>
        /// Runs a complete drag of the selected cards. It hooks feedback and drop handlers, builds
        /// the adorner and the data object, and blocks in DoDragDrop. Afterwards it deletes
        /// temporary files and restores AllowDrop and the temporary handlers. The favorite category
        /// never drags.
        /// </summary>
        private void StartDragInProcAdorner(MouseEventArgs e, ListBoxItem listboxItem)
        {
            if (WCSpecCategory.IsFavorite(WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID)) return;

            DragScope = (Window.GetWindow(Application.Current.MainWindow).Content) as FrameworkElement;
            bool previousDrop = DragScope.AllowDrop;
            DragScope.AllowDrop = true;
            GiveFeedbackEventHandler feedbackhandler = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
            ListBoxConverter.GiveFeedback += feedbackhandler;

            DragEventHandler previewDragOver = new DragEventHandler(DragScope_DragOver);
            DragScope.PreviewDragOver += previewDragOver;

            DragEventHandler dragleavehandler = new DragEventHandler(DragScope_DragLeave);
            DragScope.DragLeave += dragleavehandler;

            QueryContinueDragEventHandler queryhandler = new QueryContinueDragEventHandler(DragScope_QueryContinueDrag);
            DragScope.QueryContinueDrag += queryhandler;

            // PreviewDrop and MouseMove stay attached after the drag because they remove the
            // adorner. Removing them first prevents duplicate subscriptions across drags.
            DragScope.PreviewDrop -= DragScope_PreviewDrop;
            DragScope.MouseMove -= DragScope_MouseMove;
            DragScope.PreviewDrop += new DragEventHandler(DragScope_PreviewDrop);
            DragScope.MouseMove += new MouseEventHandler(DragScope_MouseMove);


            HideListView.UpdateLayout();

            // Each drag starts as inside the scope. DragScope_DragLeave may set this flag, which
            // makes QueryContinueDrag cancel.
            _dragHasLeftScope = false;


            List<WSCard> aCardList = null;
            if (WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards() != null)
            {
                aCardList = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                // An adorner is created for each selected card, each replacing the last, so the
                // last card's orientation decides the ghost's size. Horizontal faces use the
                // tile's width and height; vertical faces swap them.
                foreach (WSCard aCard in aCardList)
                {
                    switch (CardSide)
                    {
                        case SideStatus.FrontPic:
                            if (aCard.CardPicStatus == WSCard.IMAGESTATUS.IS_DOUBLE_FRONT_H_BACK_H || aCard.CardPicStatus == WSCard.IMAGESTATUS.IS_DOUBLE_FRONT_H_BACK_V
                                || aCard.CardPicStatus == WSCard.IMAGESTATUS.IS_SINGLE_BACK_H || aCard.CardPicStatus == WSCard.IMAGESTATUS.IS_SINGLE_FRONT_H ||
                                aCard.CardPicStatus == WSCard.IMAGESTATUS.IS_NONE)
                                _adorner = new DragAdorner(DragScope, HideListView, true, 0.5, listboxItem.ActualWidth, listboxItem.ActualHeight);
                            else
                                _adorner = new DragAdorner(DragScope, HideListView, true, 0.5, listboxItem.ActualHeight, listboxItem.ActualWidth);
                            break;

                        case SideStatus.BackPic:
                            if (aCard.CardPicStatus == WSCard.IMAGESTATUS.IS_DOUBLE_FRONT_V_BACK_H || aCard.CardPicStatus == WSCard.IMAGESTATUS.IS_DOUBLE_FRONT_V_BACK_V ||
                                aCard.CardPicStatus == WSCard.IMAGESTATUS.IS_SINGLE_BACK_V || aCard.CardPicStatus == WSCard.IMAGESTATUS.IS_SINGLE_FRONT_V)
                                _adorner = new DragAdorner(DragScope, HideListView, true, 0.5, listboxItem.ActualHeight, listboxItem.ActualWidth);
                            else
                                _adorner = new DragAdorner(DragScope, HideListView, true, 0.5, listboxItem.ActualWidth, listboxItem.ActualHeight);
                            break;
                    }

                }
            }
            else
                return;

            // Other parts of the program read the card list under the custom "WSCardFormat"
            // format.
            DataObject data = new DataObject("WSCardFormat", aCardList);
            List<String> aFiles = new List<String>();
            // Only a single-card drag also offers files. Its existing front and back pictures are
            // copied into the project temp folder as F_ and B_ prefixed .jpg files, named after
            // the card's side names or a localized fallback, and offered as FileDrop.
            if (aCardList.Count == 1)
            {
                foreach (WSCard aCard in aCardList)
                {
                    if (!String.IsNullOrEmpty(aCard.Front_Pic))
                    {
                        if (System.IO.File.Exists(aCard.Front_Pic))
                        {
                            String DragFile = "";
                            if (!String.IsNullOrEmpty(aCard.FrontName))
                                DragFile = WSSystem.GetSystem().GetCurrProject().GetPath(WSBSystem.WCProject.ProjectFolderID.WCP_TEMP) + "F_" + aCard.FrontName + ".jpg";
                            else
                                DragFile = WSSystem.GetSystem().GetCurrProject().GetPath(WSBSystem.WCProject.ProjectFolderID.WCP_TEMP) + "F_" + GetSystem().GetUIString("WSAIMAGEVIEW.MLG", (int)WSAIMAGEVIEW.WCSAIMAGEVIEW.WS_CARD_EXCAHNGE) + ".jpg";

                            try
                            {
                                System.IO.File.Copy(aCard.Front_Pic, DragFile, true);
                            }
                            catch (Exception ex)
                            {
                                System.Console.Write(ex.Message);
                            }

                            if (System.IO.File.Exists(DragFile))
                            {
                                aFiles.Add(DragFile);
                            }
                        }
                    }
                    if (!String.IsNullOrEmpty(aCard.Back_Pic))
                    {
                        if (System.IO.File.Exists(aCard.Back_Pic))
                        {
                            String DragFile = "";
                            if (!String.IsNullOrEmpty(aCard.BackName))
                                DragFile = WSBSystem.WSSystem.GetSystem().GetCurrProject().GetPath(WSBSystem.WCProject.ProjectFolderID.WCP_TEMP) + "B_" + aCard.BackName + ".jpg";
                            else
                                DragFile = WSBSystem.WSSystem.GetSystem().GetCurrProject().GetPath(WSBSystem.WCProject.ProjectFolderID.WCP_TEMP) + "B_" + GetSystem().GetUIString("WSAIMAGEVIEW.MLG", (int)WSAIMAGEVIEW.WCSAIMAGEVIEW.WS_CARD_EXCAHNGE) + ".jpg";
                            try
                            {
                                System.IO.File.Copy(aCard.Back_Pic, DragFile, true);
                            }
                            catch (Exception ex)
                            {
                                System.Console.Write(ex.Message);
                            }


                            if (System.IO.File.Exists(DragFile))
                            {
                                aFiles.Add(DragFile);

                            }
                        }
                    }
                    if (aFiles.Count > 0)
                    {
                        String[] a = aFiles.ToArray();
                        data.SetData(DataFormats.FileDrop, a);
                    }
                }
            }

            // Without an adorner layer or adorner no drag happens, but the cleanup below still
            // runs.
            _layer = AdornerLayer.GetAdornerLayer(DragScope);
            if (_layer != null && _adorner != null)
            {
                _layer.Add(_adorner);

                DragDropEffects aDragDropEffects;
                // DoDragDrop returns when the drop completes or is cancelled. Only then are the
                // temporary files deleted.
                aDragDropEffects = DragDrop.DoDragDrop(listboxItem, data, DragDropEffects.Copy);

                // Clear temporary drag files
                foreach (String f in aFiles)
                {
                    try
                    {
                        if (System.IO.File.Exists(f))
                        {
                            System.IO.File.Delete(f);
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Console.Write(ex.Message);
                    }
                }
            }

            DragScope.AllowDrop = previousDrop;
            ListBoxConverter.GiveFeedback -= feedbackhandler;
            DragScope.DragLeave -= dragleavehandler;
            DragScope.QueryContinueDrag -= queryhandler;
            DragScope.PreviewDragOver -= previewDragOver;

            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Removes the ghost as soon as the left button is seen released over the scope.
        /// </summary>
        private void DragScope_MouseMove(object sender, MouseEventArgs e)
        {
            if (_adorner != null)
            {
                if (e.LeftButton == MouseButtonState.Released)
                {
                    AdornerLayer.GetAdornerLayer(DragScope).Remove(_adorner);
                    _adorner = null;
                }
            }
        }

        /// <summary>
        /// A drop anywhere in the scope removes the ghost before the target handles the drop.
        /// </summary>
        private void DragScope_PreviewDrop(object sender, DragEventArgs e)
        {
            if (_adorner != null)
            {

                AdornerLayer.GetAdornerLayer(DragScope).Remove(_adorner);

                _adorner = null;

            }
        }

        /// <summary>
        /// Cancels the drag once DragLeave has recorded that the pointer left the scope.
        /// </summary>
        private void DragScope_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (_dragHasLeftScope)
            {
                e.Action = DragAction.Cancel;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only a leave raised by the scope element itself, at a point outside its content bounds,
        /// counts as leaving. Leaves between child elements are ignored.
        /// </summary>
        private void DragScope_DragLeave(object sender, DragEventArgs e)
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
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Moves the ghost to the pointer position, measured in DragScope coordinates.
        /// </summary>
        private void DragScope_DragOver(object sender, DragEventArgs args)
        {
            if (_adorner != null)
            {
                _adorner.LeftOffset = args.GetPosition(DragScope).X;
                _adorner.TopOffset = args.GetPosition(DragScope).Y;
            }
        }
        private bool _dragHasLeftScope = false;

        /// <summary>
        /// Shows the no-drop cursor over invalid targets. From a normal category these are the
        /// root, the same category, the unchecked category and the favorite category. From the
        /// recycle category only the recycle category is invalid. Any other target keeps the
        /// default drag cursors.
        /// </summary>
        private void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            try
            {
                if (WSBSystem.WSSystem.GetSystem().GetGlobalObj() != null)
                {
                    if (WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection != null)
                    {

                        CateItem MouseOverCate = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetMouseOverCategory();
                        CateItem CurrentCate = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                        if (MouseOverCate != null && CurrentCate != null)
                        {
                            if (!WCSpecCategory.IsRecycle(CurrentCate.ID))
                            {
                                if (WCSpecCategory.IsRoot(MouseOverCate.ID))
                                {
                                    this.Cursor = Cursors.No;
                                    System.Windows.Input.Mouse.SetCursor(this.Cursor);
                                    e.UseDefaultCursors = false;
                                    e.Handled = true;
                                }
                                else if (MouseOverCate.ID == CurrentCate.ID)
                                {
                                    this.Cursor = Cursors.No;
                                    System.Windows.Input.Mouse.SetCursor(this.Cursor);
                                    e.UseDefaultCursors = false;
                                    e.Handled = true;
                                }
                                else if (WCSpecCategory.IsUnCheck(MouseOverCate.ID))
                                {
                                    this.Cursor = Cursors.No;
                                    System.Windows.Input.Mouse.SetCursor(this.Cursor);
                                    e.UseDefaultCursors = false;
                                    e.Handled = true;
                                }
                                else if (WCSpecCategory.IsFavorite(MouseOverCate.ID))
                                {
                                    this.Cursor = Cursors.No;
                                    System.Windows.Input.Mouse.SetCursor(this.Cursor);
                                    e.UseDefaultCursors = false;
                                    e.Handled = true;
                                }
                            }
                            else
                            {
                                if (WCSpecCategory.IsRecycle(MouseOverCate.ID))
                                {
                                    this.Cursor = Cursors.No;
                                    System.Windows.Input.Mouse.SetCursor(this.Cursor);
                                    e.UseDefaultCursors = false;
                                    e.Handled = true;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
            }
        }

        #region Switch Photo
        /// <summary>
        /// Picks the drag preview image for a card. Cards with no pictures get the horizontal
        /// placeholder. Single-sided cards use their thumbnail when the face in view has one,
        /// otherwise an orientation placeholder. Double-sided cards use the thumbnail for the face
        /// in view. The flip flag is read at the position of the first selected item.
        /// </summary>
        private BitmapImage LoadAdornerImage(WSCard aCard)
        {
            if (aCard == null) return null;
            BitmapImage originalImage = new BitmapImage();
            String ImageURI = string.Empty;
            if (ListBoxConverter.SelectedItems.Count > 0)
            {
                int Index = ListBoxConverter.Items.IndexOf(ListBoxConverter.SelectedItems[0]);

                switch (aCard.CardSideType)
                {
                    case CARD_SIDE_TYPE.CST_NOCARD:
                        originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Horizontal)-F.png", UriKind.RelativeOrAbsolute));
                        return originalImage;

                    // Example: CardSide FrontPic, not flipped, status IS_SINGLE_BACK_H. The front
                    // in view has no picture, so the horizontal placeholder is returned without
                    // reading a file.
                    case CARD_SIDE_TYPE.CST_SINGLE:

                        switch (CardSide)
                        {
                            case SideStatus.FrontPic:

                                if (resetFlipedFlag[Index])
                                {

                                    switch (aCard.CardPicStatus)
                                    {
                                        case WSCard.IMAGESTATUS.IS_SINGLE_FRONT_H:
                                            originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Horizontal)-F.png", UriKind.RelativeOrAbsolute));
                                            return originalImage;

                                        case WSCard.IMAGESTATUS.IS_SINGLE_FRONT_V:
                                            originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Straight)-F.png", UriKind.RelativeOrAbsolute));
                                            return originalImage;

                                        case WSCard.IMAGESTATUS.IS_SINGLE_BACK_H:
                                            if (aCard.Back_Pic_Thumb != "")
                                                ImageURI = aCard.Back_Pic_Thumb.ToString();
                                            else
                                            {
                                                originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Horizontal)-F.png", UriKind.RelativeOrAbsolute));
                                                return originalImage;
                                            }
                                            break;

                                        case WSCard.IMAGESTATUS.IS_SINGLE_BACK_V:
                                            if (aCard.Back_Pic_Thumb != "")
                                                ImageURI = aCard.Back_Pic_Thumb.ToString();
                                            else
                                            {
                                                originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Straight)-F.png", UriKind.RelativeOrAbsolute));
                                                return originalImage;
                                            }
                                            break;

                                    }

                                }
                                else
                                {
                                    switch (aCard.CardPicStatus)
                                    {
                                        case WSCard.IMAGESTATUS.IS_SINGLE_FRONT_H:
                                            if (aCard.Front_Pic_Thumb != "") ImageURI = aCard.Front_Pic_Thumb.ToString();
                                            else
                                            {
                                                originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Horizontal)-F.png", UriKind.RelativeOrAbsolute));
                                                return originalImage;

                                            }
                                            break;

                                        case WSCard.IMAGESTATUS.IS_SINGLE_FRONT_V:
                                            if (aCard.Front_Pic_Thumb != "") ImageURI = aCard.Front_Pic_Thumb.ToString();
                                            else
                                            {
                                                originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Straight)-F.png", UriKind.RelativeOrAbsolute));
                                                return originalImage;
                                            }

                                            break;
                                        case WSCard.IMAGESTATUS.IS_SINGLE_BACK_H:
                                            originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Horizontal)-F.png", UriKind.RelativeOrAbsolute));
                                            return originalImage;

                                        case WSCard.IMAGESTATUS.IS_SINGLE_BACK_V:
                                            originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Straight)-F.png", UriKind.RelativeOrAbsolute));
                                            return originalImage;

                                    }
                                }
                                break;
                            case SideStatus.BackPic:

                                if (!resetFlipedFlag[Index])
                                {

                                    switch (aCard.CardPicStatus)
                                    {
                                        case WSCard.IMAGESTATUS.IS_SINGLE_FRONT_H:
                                            originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Horizontal)-F.png", UriKind.RelativeOrAbsolute));
                                            return originalImage;

                                        case WSCard.IMAGESTATUS.IS_SINGLE_FRONT_V:
                                            originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Straight)-F.png", UriKind.RelativeOrAbsolute));
                                            return originalImage;

                                        case WSCard.IMAGESTATUS.IS_SINGLE_BACK_H:
                                            if (aCard.Back_Pic_Thumb != "")
                                                ImageURI = aCard.Back_Pic_Thumb.ToString();
                                            else
                                            {
                                                originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Horizontal)-F.png", UriKind.RelativeOrAbsolute));
                                                return originalImage;
                                            }
                                            break;

                                        case WSCard.IMAGESTATUS.IS_SINGLE_BACK_V:
                                            if (aCard.Back_Pic_Thumb != "")
                                                ImageURI = aCard.Back_Pic_Thumb.ToString();
                                            else
                                            {
                                                originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Straight)-F.png", UriKind.RelativeOrAbsolute));
                                                return originalImage;
                                            }
                                            break;

                                    }

                                }
                                else
                                {
                                    switch (aCard.CardPicStatus)
                                    {
                                        case WSCard.IMAGESTATUS.IS_SINGLE_FRONT_H:
                                            if (aCard.Front_Pic_Thumb != "") ImageURI = aCard.Front_Pic_Thumb.ToString();
                                            else
                                            {
                                                originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Horizontal)-F.png", UriKind.RelativeOrAbsolute));
                                                return originalImage;

                                            }
                                            break;

                                        case WSCard.IMAGESTATUS.IS_SINGLE_FRONT_V:
                                            if (aCard.Front_Pic_Thumb != "") ImageURI = aCard.Front_Pic_Thumb.ToString();
                                            else
                                            {
                                                originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Straight)-F.png", UriKind.RelativeOrAbsolute));
                                                return originalImage;
                                            }

                                            break;
                                        case WSCard.IMAGESTATUS.IS_SINGLE_BACK_H:
                                            originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Horizontal)-F.png", UriKind.RelativeOrAbsolute));
                                            return originalImage;

                                        case WSCard.IMAGESTATUS.IS_SINGLE_BACK_V:
                                            originalImage = new BitmapImage(new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Straight)-F.png", UriKind.RelativeOrAbsolute));
                                            return originalImage;

                                    }
                                }

                                break;
                        }
                        break;

                    // Double-sided cards always take a thumbnail path: the back when FrontPic is
                    // flipped, the front when BackPic is flipped, otherwise the face matching
                    // CardSide.
                    case CARD_SIDE_TYPE.CST_DOUBLE:
                        switch (CardSide)
                        {
                            case SideStatus.FrontPic:
                                if (resetFlipedFlag[Index]) ImageURI = aCard.Back_Pic_Thumb.ToString();

                                else
                                    ImageURI = aCard.Front_Pic_Thumb.ToString();
                                break;
                            case SideStatus.BackPic:
                                if (resetFlipedFlag[Index]) ImageURI = aCard.Front_Pic_Thumb.ToString();
                                else
                                    ImageURI = aCard.Back_Pic_Thumb.ToString();
                                break;
                        }
                        break;
                }


            }

            try
            {

                // The thumbnail is read through a stream with OnLoad caching, so decoding
                // completes before the stream closes. Freeze then makes the image usable from any
                // thread. An empty path or unreadable file is logged, and the BitmapImage is
                // returned as it stands.
                using (System.IO.FileStream imageStreamSource = new System.IO.FileStream(ImageURI, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                {
                    originalImage.BeginInit();
                    originalImage.StreamSource = imageStreamSource;
                    originalImage.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreColorProfile;
                    originalImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    originalImage.EndInit();
                }
                originalImage.Freeze();
            }
            catch (System.Exception ex)
            {
                GetSystem().WriteLog("WSImageView", WSBUtility.LOG_LEVEL.ERROR, "LoadAdornerImage" + ex.ToString());
            }

            return originalImage;
        }

        /// <summary>
        /// Runs when an item's image loads with a source. It sets localized tooltips on the flip
        /// and favorite buttons, shows the favorite button that fits the card's state, and sets
        /// stretch and margin from picture status and CardSide. Flip flags are not consulted here.
        /// </summary>
        private void ImageName_Loaded(object sender, RoutedEventArgs e)
        {


            Image ppImage = sender as Image;

            if (ppImage.Source == null)
            {
                return;
            }
            else
            {
                Object obj = ppImage.DataContext;
                ListBoxItem currentItem = this.ListBoxConverter.ItemContainerGenerator.ContainerFromItem(obj) as ListBoxItem;
                ContentPresenter contentPresenter = this.FindVisualChild<ContentPresenter>(currentItem);
                DataTemplate aDataTemplate = contentPresenter.ContentTemplate;

                ppImage = (Image)aDataTemplate.FindName("ImageName", contentPresenter);
                Button aFlipBtn = (Button)aDataTemplate.FindName("FGbtn", contentPresenter);
                aFlipBtn.ToolTip = GetSystem().GetUIString("WSAIMAGEVIEW.MLG", (int)WSAIMAGEVIEW.WCSAIMAGEVIEW.WS_FLIP_SIDE);


                Border aBorder = (Border)aDataTemplate.FindName("FGB", contentPresenter);


                WSCard wsCard = (WSCard)ppImage.DataContext;
                Button aFavoriteBtn = (Button)aDataTemplate.FindName("MyFavoriteYes", contentPresenter);
                Button aNFavoriteBtn = (Button)aDataTemplate.FindName("MyFavoriteNo", contentPresenter);

                aFavoriteBtn.ToolTip = GetSystem().GetUIString("WSAIMAGEVIEW.MLG", (int)WSAIMAGEVIEW.WCSAIMAGEVIEW.WS_FAVORITE_YES);
                aNFavoriteBtn.ToolTip = GetSystem().GetUIString("WSAIMAGEVIEW.MLG", (int)WSAIMAGEVIEW.WCSAIMAGEVIEW.WS_FAVORITE_NO);

                Button MyFavoriteYes = (Button)aDataTemplate.FindName("MyFavoriteYes", contentPresenter);
                Button MyFavoriteNo = (Button)aDataTemplate.FindName("MyFavoriteNo", contentPresenter);
                // A card not marked favorite shows the add-favorite button; a favorite card shows
                // the remove button.
                if (wsCard.CardFavorite == CARD_FAVORITE.CF_FALSE)
                {
                    MyFavoriteYes.Visibility = Visibility.Visible;
                }
                else
                {
                    MyFavoriteNo.Visibility = Visibility.Visible;
                }

                if (wsCard.CardSideType != CARD_SIDE_TYPE.CST_NOCARD)
                {
                    // 顯示整張
                    if (wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_DOUBLE_FRONT_H_BACK_H || wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_SINGLE_FRONT_H
                   || wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_SINGLE_BACK_H)
                        ppImage.Stretch = Stretch.Fill;
                    else if (wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_DOUBLE_FRONT_V_BACK_V || wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_SINGLE_FRONT_V
                      || wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_SINGLE_BACK_V)
                    {
                        ppImage.Stretch = Stretch.Uniform;
                        aBorder.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                    }
                    else if (wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_DOUBLE_FRONT_H_BACK_V)
                    {
                        if (CardSide == SideStatus.FrontPic)
                        {
                            ppImage.Stretch = Stretch.Fill;
                        }
                        else
                        {
                            ppImage.Stretch = Stretch.Uniform;
                            aBorder.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                        }
                    }
                    else if (wsCard.CardPicStatus == WSCard.IMAGESTATUS.IS_DOUBLE_FRONT_V_BACK_H)
                    {
                        if (CardSide == SideStatus.FrontPic)
                        {
                            ppImage.Stretch = Stretch.Uniform;
                            aBorder.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                        }
                        else
                        {
                            ppImage.Stretch = Stretch.Fill;
                        }
                    }


                }
                else
                {
                    ppImage.Stretch = Stretch.Fill;
                }
            }
        }

        /// <summary>
        /// Toggles the clicked card's favorite state and saves it. In the special "not favorite"
        /// category, marking a card favorite removes it from the collection and announces the new
        /// current card. Otherwise the card is remembered so the client-update event can reselect
        /// it.
        /// </summary>
        private void MyFavoriteClick(object sender, RoutedEventArgs e)
        {
            Button aBtn = sender as Button;
            Object obj = aBtn.DataContext;
            ListBoxItem currentItem = this.ListBoxConverter.ItemContainerGenerator.ContainerFromItem(obj) as ListBoxItem;
            if (currentItem == null)
            {
                return;
            }


            ContentPresenter contentPresenter = this.FindVisualChild<ContentPresenter>(currentItem);
            DataTemplate aDataTemplate = contentPresenter.ContentTemplate;


            Image ppImage = (Image)aDataTemplate.FindName("ImageName", contentPresenter);
            int index = ListBoxConverter.ItemContainerGenerator.IndexFromContainer(currentItem);

            WSCard ppBtn = (WSCard)ppImage.DataContext;

            if (ppBtn == null) return;
            Button aFavoriteBtn = (Button)aDataTemplate.FindName("MyFavoriteYes", contentPresenter);
            Button aNFavoriteBtn = (Button)aDataTemplate.FindName("MyFavoriteNo", contentPresenter);
            if (ppBtn.CardFavorite == CARD_FAVORITE.CF_FALSE)
            {
                CateItem category = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                ppBtn.CardFavorite = CARD_FAVORITE.CF_TRUE;
                if (category.ID == WCSpecCategory.ToSpecString(WCSpecCate.SPCATE_GOOGLE_NOT_FAVORITE))
                {
                    WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.Delete(ppBtn);

                    WSCard card = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();
                    WSBSystem.WSSystem.GetSystem().GetEvent().NotifyCardSelectedChange(this, card);
                }
                else
                {
                    m_FavoriteClickCard = ppBtn;
                }



            }
            else
            {
                ppBtn.CardFavorite = CARD_FAVORITE.CF_FALSE;
                m_FavoriteClickCard = ppBtn;
            }

            SetMyMyFavorite(ppBtn.CardFavorite, ref aFavoriteBtn, ref aNFavoriteBtn);
            UpDateMyFavorite(ppBtn);
        }


        /// <summary>
        /// Shows exactly one of the two buttons: the "Yes" button when the card is not favorite,
        /// the "No" button when it is.
        /// </summary>
        private void SetMyMyFavorite(CARD_FAVORITE CardFavorite, ref Button MyFavoriteYes, ref Button MyFavoriteNo)
        {
            if (CardFavorite == CARD_FAVORITE.CF_FALSE)
            {
                MyFavoriteNo.Visibility = Visibility.Collapsed;
                MyFavoriteYes.Visibility = Visibility.Visible;
            }
            else
            {
                MyFavoriteYes.Visibility = Visibility.Collapsed;
                MyFavoriteNo.Visibility = Visibility.Visible;
            }

        }


        /// <summary>
        /// Saves the favorite flag and a new modification time. It first tries to add the fields
        /// and, if that fails, modifies them instead. On success the card is updated in the
        /// collection. Category counts are refreshed either way.
        /// </summary>
        private void UpDateMyFavorite(WSCard wsCard)
        {

            List<WSField> lField = m_lfFavoriteYes;
            if (wsCard.CardFavorite == CARD_FAVORITE.CF_TRUE) lField = m_lfFavoriteNo;

            WSResult wsresult;

            if (lField != null)
            {
                // A new list is built on each save, so the shared favorite lists are not changed.
                // The modification time is also written into the card itself.
                WSField field = new WSField(WCFieldID.Favorite);
                if (wsCard.CardFavorite == CARD_FAVORITE.CF_FALSE) field.SetValue((int)CARD_FAVORITE.CF_FALSE);
                else field.SetValue((int)CARD_FAVORITE.CF_TRUE);
                lField = new List<WSField>();
                lField.Add(field);
                WSField fieldMdy = new WSField(WCFieldID.Mdy_Time);
                fieldMdy.SetValue(DateTime.Now);
                wsCard.SetField(ref fieldMdy);
                lField.Add(fieldMdy);


            }
            else
            {
                lField[1].SetValue(DateTime.Now);
            }

            wsresult = WSBSystem.WSSystem.GetSystem().GetDB().AddCardFields(WSBSystem.WSSystem.GetSystem().GetCurrProject().DBID, wsCard.LabelID, wsCard.CardID, lField, false);
            if (!wsresult.Success)
            {
                wsresult = WSBSystem.WSSystem.GetSystem().GetDB().ModifyCardFields(WSBSystem.WSSystem.GetSystem().GetCurrProject().DBID, wsCard.LabelID, wsCard.CardID, lField);
                if (wsresult.Success) WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.Update(wsCard);
            }
            else WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.Update(wsCard);


            WSBSystem.WSSystem.GetSystem().GetEvent().NotifyUpdateAllCategoryNumber(this, null);

        }



        /// <summary>
        /// Pressing an item's image focuses the list and records the drag start point. On an
        /// already-selected item, Ctrl deselects it. Marking the press handled keeps the list box
        /// from reselecting on press, so a multi-selection survives the start of a drag.
        /// </summary>
        private void ImageName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxConverter.Focus();
            m_bFireWhithItem = false;
            ListBoxConverter.ContextMenu = null;


            Image ppImage = sender as Image;
            Object obj = ppImage.DataContext;
            ListBoxItem currentItem = this.ListBoxConverter.ItemContainerGenerator.ContainerFromItem(obj) as ListBoxItem;
            if (currentItem == null) return;
            if (currentItem.IsSelected)
            {
                if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    currentItem.IsSelected = false;

                }
                e.Handled = true;
            }

            m_startPoint = e.GetPosition(null);
        }



        /// <summary>
        /// A left double-click outside the recycle category, with exactly one card selected and no
        /// Ctrl key down, opens that card in the detail view for editing. A double-click that lands
        /// on the pressed flip button is ignored.
        /// </summary>
        private void ImageItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            if (e.ChangedButton == MouseButton.Left)
            {
                if (WSBSystem.WSSystem.GetSystem() != null && WSBSystem.WSSystem.GetSystem().GetCommand() != null)
                {

                    if (!WCSpecCategory.IsRecycle(WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID))
                    {
                        if ((ListBoxConverter.SelectedItems.Count == 1 && Keyboard.IsKeyUp(Key.RightCtrl) && Keyboard.IsKeyUp(Key.LeftCtrl)))
                        {
                            bool IsControl = false;

                            ListBoxItem currentItem = (sender as ListBoxItem);
                            if (currentItem != null)
                            {
                                Object obj = currentItem.DataContext;
                                ContentPresenter contentPresenter = this.FindVisualChild<ContentPresenter>(currentItem);
                                DataTemplate aDataTemplate = contentPresenter.ContentTemplate;
                                Object controlObj = aDataTemplate.FindName("FGbtn", contentPresenter);
                                if (controlObj is Button)
                                {
                                    Button aBtn = (Button)controlObj;
                                    IsControl = aBtn.IsPressed;
                                }
                            }

                            if (!IsControl)
                                WSBSystem.WSSystem.GetSystem().GetCommand().RunSwitchViewMode(ViewMode.VM_DETAIL, EditCmd.EC_CURRENT_CARD_EDIT);

                        }

                    }

                }
            }
        }
        #endregion
        /// <summary>
        /// Shared debounce timer. Scrolling and item changes restart it, and its tick runs
        /// UpdateShowCard.
        /// </summary>
        System.Windows.Threading.DispatcherTimer t = new System.Windows.Threading.DispatcherTimer();
        #region Btn cliced
        /// <summary>
        /// Switches the grid to fronts. It clears the buffer, swaps in the front template so
        /// containers regenerate, and resets every flip. Nothing happens when fronts are already
        /// shown.
        /// </summary>
        private void Btn_FrontClicked(object sender, RoutedEventArgs e)
        {
            if (CardSide == SideStatus.FrontPic) return;
            UpdateBufferFlag.Clear();

            DataTemplate template = this.FindResource("ppDataTemplate_Front") as DataTemplate;
            ListBoxConverter.ItemTemplate = template;

            CardSide = SideStatus.FrontPic;
            resetCardToFrontOrBack();

        }

        /// <summary>
        /// Switches the grid to backs in the same way: buffer cleared, back template applied, all
        /// flips reset.
        /// </summary>
        private void Btn_BackClicked(object sender, RoutedEventArgs e)
        {
            if (CardSide == SideStatus.BackPic) return;
            UpdateBufferFlag.Clear();

            DataTemplate template = this.FindResource("ppDataTemplate_Back") as DataTemplate;
            ListBoxConverter.ItemTemplate = template;
            CardSide = SideStatus.BackPic;

            resetCardToFrontOrBack();
        }

        /// <summary>
        /// Flips one item. It inverts that item's flag at its container index, then reapplies its
        /// image and layout directly without waiting for the timer.
        /// </summary>
        private void Btn_FlipClicked(object sender, RoutedEventArgs e)
        {
            Button ppBtn = sender as Button;

            Object obj = ppBtn.DataContext;
            ListBoxItem currentItem = this.ListBoxConverter.ItemContainerGenerator.ContainerFromItem(obj) as ListBoxItem;
            if (currentItem == null)
            {
                return;
            }

            ContentPresenter contentPresenter = this.FindVisualChild<ContentPresenter>(currentItem);
            DataTemplate aDataTemplate = contentPresenter.ContentTemplate;


            Image ppImage = (Image)aDataTemplate.FindName("ImageName", contentPresenter);
            int index = ListBoxConverter.ItemContainerGenerator.IndexFromContainer(currentItem);
            WSCard aCard = (WSCard)ppImage.DataContext;

            try
            {
                if (!(resetFlipedFlag[index].ToString().Length == 0))
                    if (!resetFlipedFlag[index]) resetFlipedFlag[index] = true;
                    else resetFlipedFlag[index] = false;

            }
            catch { }
            UpdateCurrentCardQuality(index, true, CardSide, aCard);
        }

        /// <summary>
        /// Shrinks tiles by 10, clamped at the slider minimum. For example, 55 with a minimum of 50
        /// becomes 50.
        /// </summary>
        private void Btn_ZoomOut(object sender, RoutedEventArgs e)
        {
            double aValue = SizeSlider.Value;
            aValue -= 10;
            if (aValue < SizeSlider.Minimum)
                aValue = SizeSlider.Minimum;
            SizeSlider.Value = aValue;
        }

        /// <summary>
        /// Grows tiles by 10, clamped at the slider maximum. The slider's ValueChanged handler then
        /// updates the list width.
        /// </summary>
        private void Btn_ZoonIn(object sender, RoutedEventArgs e)
        {
            double aValue = SizeSlider.Value;
            aValue += 10;
            if (aValue > SizeSlider.Maximum)
                aValue = SizeSlider.Maximum;
            SizeSlider.Value = aValue;
        }
        #endregion
        #endregion
    }
}
