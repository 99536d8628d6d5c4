/*
 * Shows cards from the global sorted card collection as tag buttons in a wrapping list and keeps
 * the checked tag in step with the globally selected card. Collection, view-mode and edit-panel
 * events rebuild the displayed list through GetTagRange, CheckStrentchElement and SetMyCollection,
 * always in that order after clearing m_MyCardCollections. Checking a tag starts a 300 ms timer
 * whose tick selects that card, notifies listeners and updates page counters through CheckPages.
 * TimerSelectChange is a one-shot deferred selection notice that this view stops whenever it makes
 * the selection itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Automation;
using System.ComponentModel;

using WSBSystem;
using static WSBSystem.WSEvent;
using MiriVio;
using static WSAEdit.xGrobal;
using WSBUtility;
using WCSQLDB;
using System.Windows.Threading;

namespace WSAEdit
{
    /// <summary>
    /// One-shot deferred notice: Start queues a tick on the dispatcher, and the tick stops the
    /// timer before raising NotifyCardSelectedChange for the current card, so each Start produces
    /// at most one notice.
    /// </summary>
    public class TimerSelectChange
    {
        private System.Windows.Threading.DispatcherTimer m_dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        
        public TimerSelectChange()
        {
            m_dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

            // A zero interval makes the tick run on the next dispatcher pass rather than after a
            // delay.
            m_dispatcherTimer.Interval = TimeSpan.FromMilliseconds(0);
            m_dispatcherTimer.Tick += dispatcherTimer_Tick;
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per Start instead of repeating.
            m_dispatcherTimer.Stop();
            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                if (WSBSystem.WSSystem.GetSystem().GetGlobalObj() != null) WSBSystem.WSSystem.GetSystem().GetEvent().NotifyCardSelectedChange(sender, WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCard());
            }
        }

        public void Start()
        {
            m_dispatcherTimer.Start();
        }
        /// <summary>
        /// Cancels a pending notice; TagView calls this before it selects a card itself, so
        /// listeners get only its own notice.
        /// </summary>
        public void Stop ()
        {
            m_dispatcherTimer.Stop();
        }
    }

    public partial class TagView : UserControl, INotifyPropertyChanged
    {
        private const int FONTSIZE_MAX = 20;
        private const int FONTSIZE_MIN = 12;

        public TagView()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Tag currently checked; GetCurrentTagUIIndex, GetOneLineElementNums and CheckPages all
        /// read their position or margins from it.
        /// </summary>
        private TagElement m_BtnTag = null;
        private bool m_bIsEditView = false;
        private bool m_bIsExpanded = false;
        /// <summary>
        /// Set just before InitialElement checks a tag in code, so TogBtn_Checked swallows that one
        /// Checked event instead of starting the selection timer.
        /// </summary>
        private bool m_bIsInitialChecked = false;
        /// <summary>
        /// True when SetMyCollection bound the list to a multi-card selection; IsCardTotalCount
        /// then reports m_iMultiSelectCnt.
        /// </summary>
        private bool m_bIsMultiSelect = false;
        private int m_iMultiSelectCnt = 0;
        private MLG_WEDIT m_Mlg = new MLG_WEDIT();
        /// <summary>
        /// Sample digit string measured by GetMaxStringLength to size every tag; chosen by
        /// character set in GetTagItemStringContainer.
        /// </summary>
        private string m_MaxString = "";
        private int m_iCurrentUIIndex = 0;
        private bool m_IsDirectScan = false;
        /// <summary>
        /// First card of the latest insert, held until the next CheckedSelectCard call selects it
        /// and clears it.
        /// </summary>
        private WSCard m_InsertCard = null;

        
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Debounce timer for tag checks; its Tag holds the card ID to select when it ticks.
        /// </summary>
        private DispatcherTimer m_timer = new DispatcherTimer();
        private WSCard m_WScardforDelete = null;
        private double m_dElementLength = 0;

        /// <summary>
        /// Row heights for the expand button row: 0 hides it, 30 shows it.
        /// </summary>
        private GridLength gl_0 = new GridLength(0, GridUnitType.Pixel);
        private GridLength gl_30 = new GridLength(30, GridUnitType.Pixel);
        /// <summary>
        /// Half-open index range [From, To) into CardCollection that SetMyCollection copies into
        /// the displayed list.
        /// </summary>
        private int m_iTagIndexRangeFrom = 0;
        private int m_iTagIndexRangeTo = 0;
        public MyCollection<WSCard> m_MyCardCollections = new MyCollection<WSCard>();
        /// <summary>
        /// Global sorted view of the cards; the range indices and the total count in GetTagRange
        /// refer to this collection.
        /// </summary>
        public ItemCollection CardCollection
        {
            get
            {
                return WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.SortedCardCollection;
            }
        }

        /// <summary>
        /// The getter recomputes from m_MaxString and the project font size on every read, so a
        /// value stored by the setter is replaced by the next read.
        /// </summary>
        public double TagElementWidth {
            get {
                m_dElementLength = GetMaxStringLength();
                return m_dElementLength;
            }

            set {
                m_dElementLength = value;
            }
        }

        private int m_iTageFontSize;
        /// <summary>
        /// The getter reloads the project layout font size whenever a project with settings exists,
        /// otherwise it returns the last stored value.
        /// </summary>
        public int TagFontSize
        {
            get
            {
                if (GetSystem().GetCurrProject() != null)
                {
                    if (GetSystem().GetCurrProject().GetProjectSetting() != null)
                        m_iTageFontSize = (int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
                }
                return m_iTageFontSize;
            }
            set
            {
                m_iTageFontSize = value;
                // Width depends on font size, so both bindings are told to re-read.
                Notify("TagFontSize");
                Notify("TagElementWidth");
            }
        }

        public MLG_WEDIT Text
        {
            get { return m_Mlg; }
        }

        protected void Notify(string propName)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        public WSBSystem.WSSystem GetSystem()
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
                return WSBSystem.WSSystem.GetSystem();
            else
                return null;
        }

        /// <summary>
        /// Subscribes to the system events that drive this view, picks the sample string for tag
        /// width and sets up the 300 ms selection debounce.
        /// </summary>
        private void TagView_Loaded(object sender, RoutedEventArgs e)
        {

            if (GetSystem() != null)
            {

                GetSystem().WriteLog("TagView", LOG_LEVEL.DEBUG, "Row 50");
                //Subscription event
                GetSystem().GetEvent().OnViewModeSwitch += TagView_OnViewModeSwitch;
                GetSystem().GetEvent().OnMsgPassFieldtoTagofEdit += OnMsgPassFieldtoTagofEdit;
                GetSystem().GetEvent().OnCardCollectionChange += TagView_OnCardCollectionChange;
                GetSystem().GetEvent().OnCardDeleted += TagView_OnCardDeleted;
                GetSystem().GetEvent().OnCategoryChange += TagView_OnCategoryChange;
                GetSystem().GetEvent().OnGeneralOptionModify += TagView_OnGeneralOptionModify;
                GetSystem().GetEvent().OnCardInserted += TagView_OnCardInserted;

                GetTagItemStringContainer();
                m_timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
                m_timer.Tick += timer_Tick;
            }
        }

        /// <summary>
        /// Remembers the inserted card and whether it came from a direct scan, and cancels any
        /// pending deferred selection notice; CheckedSelectCard later selects this card unless it
        /// was a direct scan.
        /// </summary>
        private void TagView_OnCardInserted(object sender, CardEventArgs e)
        {
            GetSystem().WriteLog("TagView", LOG_LEVEL.DEBUG, "TagView_OnCardInserted() 66");

            if (e.rCardList != null)
            {
                if (e.rCardList.Count > 0)
                {
                    xGrobal.GetGlobal().GetTimerSelectChange().Stop();
                    m_InsertCard = e.rCardList[0];
                    m_IsDirectScan = e.IsDirectScan;
                }
            }
        }

        /// <summary>
        /// Assigning TagFontSize raises change notices so bound tags pick up the new font size and
        /// width.
        /// </summary>
        private void TagView_OnGeneralOptionModify(object sender, EventArgs e)
        {
            GetSystem().WriteLog("TagView", LOG_LEVEL.DEBUG, "TagView_OnGeneralOptionModify() 80");

            if (GetSystem() != null)
            {
                if (GetSystem().GetCurrProject() != null)
                {
                    TagFontSize = (int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
                }
            }
        }

        /// <summary>
        /// Shows every card: marks the view expanded, hides the button, detaches the list before
        /// rebuilding so the control does not track the rebuild, then fills the full range.
        /// </summary>
        private void Button_Strentch_Click(object sender, RoutedEventArgs e)
        {
            m_bIsExpanded = true;
            CheckStrentchElement();
            DlgItmes.ItemsSource = null;
            m_MyCardCollections.Clear();
            GetTagRange();
            SetMyCollection();
        }

        /// <summary>
        /// Publishes page counters and tells edit fields to re-read them. Expanded: total is all
        /// cards (or the multi-selection count), current is the global current index. Collapsed
        /// with more than 100 cards: total is capped at 100 and current is the checked tag's
        /// position in the displayed list, or 0 with no checked tag.
        /// </summary>
        private void CheckPages()
        {
            GetSystem().WriteLog("TagView", LOG_LEVEL.DEBUG, "CheckPages() 840");
            if (xGrobal.GetGlobal() != null)
            {
                if (m_bIsExpanded)
                {
                    xGrobal.GetGlobal().TotalPage = IsCardTotalCount();
                    xGrobal.GetGlobal().CurrentPage = GetSystem().GetGlobalObj().CardCollection.GetCurrentCardIndex();
                }
                else
                {
                    if (WSSystem.GetSystem().GetGlobalObj().CardCollection.CardCollection.Count > 100)
                        xGrobal.GetGlobal().TotalPage = 100;
                    else
                        xGrobal.GetGlobal().TotalPage = IsCardTotalCount();
                    if (m_BtnTag != null)
                        xGrobal.GetGlobal().CurrentPage = GetCurrentTagUIIndex();
                    else
                        xGrobal.GetGlobal().CurrentPage = 0;
                }
            }
            WSSystem.GetSystem().GetEvent().NotifyPassEventTagToFieldofEdit(this, wParamMem.CheckPage, null);
        }

        /// <summary>
        /// Shows the expand button, captioned with the localized text plus the card count, only
        /// when there are more than 100 cards and the view is collapsed; otherwise the row height
        /// is zero.
        /// </summary>
        private void CheckStrentchElement()
        {
            if (GetSystem().GetGlobalObj().CardCollection.CardCollection.Count > 100)
            {
                if (!m_bIsExpanded)
                {
                    TagTemplete.RowDefinitions[1].Height = gl_30;
                    Button_Strentch.Content = Text["IDE_EXPANDDATA"] + GetSystem().GetGlobalObj().CardCollection.CardCollection.Count.ToString();
                }
                else
                {
                    TagTemplete.RowDefinitions[1].Height = gl_0;
                }
            }
            else
            {
                TagTemplete.RowDefinitions[1].Height = gl_0;
            }
        }

        /// <summary>
        /// Sets the display range. Collapsed: up to 100 cards starting at the current index,
        /// shifted back near the end. With 500 cards and current index 30 the range is 30 to 130;
        /// at index 450 it is 400 to 500; with 60 cards From goes to -40 and is clamped to 0.
        /// Expanded: all cards.
        /// </summary>
        private void GetTagRange()
        {
            GetSystem().WriteLog("TagView", LOG_LEVEL.DEBUG, "GetTagRange 196");
            if (GetSystem() != null)
            {
                if (GetSystem().GetGlobalObj() != null)
                {
                    if (!m_bIsExpanded)
                    {
                        var intpage = GetSystem().GetGlobalObj().CardCollection.GetCurrentCardIndex();
                        if (intpage + 100 < CardCollection.Count)
                        {
                            m_iTagIndexRangeTo = intpage + 100;
                            m_iTagIndexRangeFrom = m_iTagIndexRangeTo - 100;
                            if (m_iTagIndexRangeFrom < 0)
                                m_iTagIndexRangeFrom = 0;
                        }
                        else
                        {
                            m_iTagIndexRangeTo = CardCollection.Count;
                            m_iTagIndexRangeFrom = m_iTagIndexRangeTo - 100;
                            if (m_iTagIndexRangeFrom < 0)
                                m_iTagIndexRangeFrom = 0;
                        }
                    }
                    else
                    {
                        m_iTagIndexRangeFrom = 0;
                        m_iTagIndexRangeTo = CardCollection.Count;
                    }

                }
            }
        }

        /// <summary>
        /// Rebuilds the collapsed list and checks the tag of the current card. With
        /// bIsInitialChecked true the resulting Checked event does not start the selection timer;
        /// with false it does.
        /// </summary>
        private void InitialElement(bool bIsInitialChecked = true)
        {
            m_bIsExpanded = false;

            m_MyCardCollections.Clear();
            GetTagRange();
            CheckStrentchElement();
            SetMyCollection();


            if (GetSystem() != null)
            {
                if (GetSystem().GetGlobalObj() != null)
                {
                    WSCard card = GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();


                    if (card != null)
                    {
                        // ContainerFromItem gives null for items that have no container yet, so
                        // those are skipped; SetMyCollection has just forced a layout pass so
                        // containers normally exist.
                        for (int i = 0; i < DlgItmes.Items.Count; ++i)
                        {
                            ContentPresenter c = (ContentPresenter)DlgItmes.ItemContainerGenerator.ContainerFromItem(DlgItmes.Items[i]);
                            if (c != null)
                            {
                                TagElement t = c.ContentTemplate.FindName("TagBtn", c) as TagElement;
                                if (card.CardID == t.CardID)
                                {
                                    m_bIsInitialChecked = bIsInitialChecked;
                                    t.IsChecked = true;
                                    t.Focus();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        public delegate void DelegateDelegate(CardEventArgs e);
        /// <summary>
        /// Runs on the UI thread through the dispatcher; in edit view it drops the first deleted
        /// card from the displayed list and refreshes the counters.
        /// </summary>
        public void DelegateMethod(CardEventArgs e)
        {
            if (m_bIsEditView)
            {
                m_WScardforDelete = e.rCardList[0];

                //Update or remove card in view      
                if (m_WScardforDelete != null)
                {
                    m_MyCardCollections.Remove(m_WScardforDelete);
                    m_WScardforDelete = null;
                    CheckPages();
                }
            }
        }

        private void TagView_OnCardCollectionChange(object sender, CardCollectionChangeEventArgs e)
        {
            GetSystem().WriteLog("TagView", LOG_LEVEL.DEBUG, "TagView_OnCardCollectionChange 308");
            if (m_bIsEditView)
            {
                // A new record only empties the backing list; it is refilled by a later AddData
                // message or view switch.
                if (e.state == SQLCommandState.sqlNew)
                {
                    m_MyCardCollections.Clear();
                }

                // After a delete the list is rebuilt collapsed around the current card.
                if (e.state == SQLCommandState.sqlDelete)
                {
                    m_MyCardCollections.Clear();
                    m_bIsExpanded = false;
                    GetTagRange();
                    CheckStrentchElement();
                    SetMyCollection();
                }
            }
        }

        private void TagView_OnCardDeleted(object sender, CardEventArgs e)
        {
            GetSystem().WriteLog("TagView", LOG_LEVEL.DEBUG, "TagView_OnCardDeleted() 289");

            // BeginInvoke queues the removal on this control's dispatcher, so the list is changed
            // on the UI thread after this handler returns.
            this.Dispatcher.BeginInvoke(new DelegateDelegate(DelegateMethod), e);
        }

        private void TagView_OnCategoryChange(object sender, CategoryChangeEventArgs e)
        {
            GetSystem().WriteLog("TagView", LOG_LEVEL.DEBUG, "TagView_OnCategoryChange() 280");
            if (m_bIsEditView)
            {
                m_MyCardCollections.Clear();
                CheckPages();
            }
        }

        /// <summary>
        /// Entering edit mode rebuilds the list, checks the current card without restarting
        /// selection, and publishes counters; leaving detaches the items.
        /// </summary>
        private void TagView_OnViewModeSwitch(object sender, SwitchModeEventArgs e)
        {
            if (e.CurrentVM == ViewMode.VM_DETAIL)
            {
                m_bIsEditView = true;
                InitialElement(true);
                CheckPages();
            }
            else
            {
                m_bIsEditView = false;
                DlgItmes.ItemsSource = null;
            }
        }

        /// <summary>
        /// Acts only on messages sent by a WEditPanel whose wParam is a wParamMem; previous and
        /// next move the checked tag, Save refreshes captions, AddData rebuilds while keeping the
        /// current expanded state.
        /// </summary>
        private void OnMsgPassFieldtoTagofEdit(object sender, EditViewEventArgs e)
        {
            GetSystem().WriteLog("TagView", LOG_LEVEL.DEBUG, "OnMsgPassFieldtoTagofEdit() 336");
            if (sender.GetType() == typeof(WEditPanel))
            {
                if (((object)e.wParam).GetType() == typeof(wParamMem))
                {
                    switch ((wParamMem)e.wParam)
                    {
                        case wParamMem.PreData:
                            CheckPreUI();
                            break;
                        case wParamMem.NextData:
                            CheckNextUI();
                            break;
                        case wParamMem.Initial:
                            break;
                        case wParamMem.Save:
                            ReSetItemControlContent();
                            break;
                        case wParamMem.AddData:
                            m_MyCardCollections.Clear();
                            GetTagRange();
                            CheckStrentchElement();
                            SetMyCollection();
                            break;
                        case xGrobal.wParamMem.CategoryChange:
                            break;
                        case wParamMem.CheckPage:
                            break;
                        case wParamMem.Keydown:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Measures m_MaxString with GDI+ on a 1x1 bitmap, using this control's font family and the
        /// project layout font size in pixels (14 when no project or settings), and returns the
        /// width in pixels.
        /// </summary>
        public double GetMaxStringLength()
        {
            SizeF MaxStringSize = new SizeF();
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                var f = this.FontFamily.Source;
                var FontSize = 14;
                if(GetSystem().GetCurrProject() != null)
                {
                    if (GetSystem().GetCurrProject().GetProjectSetting() != null)
                    {
                        FontSize = (int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
                    }
                }

                using (System.Drawing.Font font = new System.Drawing.Font(this.FontFamily.Source,
                                                FontSize, System.Drawing.FontStyle.Regular,
                                                System.Drawing.GraphicsUnit.Pixel))
                    MaxStringSize = g.MeasureString(m_MaxString, font);
            }
            return MaxStringSize.Width;
        }

        // Bigger lenth strings are depends on global charset
        private void GetTagItemStringContainer()
        {
            WRECOG_CharSet defaultCharSet = WSSystem.GetSystem().GetProduct().GetDefaultKernelCharset(false);
            switch (defaultCharSet)
            {
                case WRECOG_CharSet.PP_CHARSET_SWEDISH_AUTO:
                case WRECOG_CharSet.PP_CHARSET_KOREAN:
                case WRECOG_CharSet.PP_CHARSET_ENGLISH_KOREA:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_TRADITIONAL:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_SIMPLIFIED:
                    m_MaxString = "12345678";
                    break;
                case WRECOG_CharSet.PP_CHARSET_JAPANESE:
                    m_MaxString = "1234567890";
                    break;
                default:
                    m_MaxString = "123456789012";
                    break;
            }
        }

        private void ScrollViewer_PreMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        /// <summary>
        /// Checks the tag after the current one; past the last item the loop finds no match and
        /// nothing changes. If a container lookup throws, the layout is updated so a later attempt
        /// can find generated containers.
        /// </summary>
        private void CheckNextUI()
        {
            m_iCurrentUIIndex = GetCurrentTagUIIndex();
            if (m_iCurrentUIIndex < DlgItmes.Items.Count)
            {
                try
                {
                    for (int i = 0; i < DlgItmes.Items.Count; ++i)
                    {
                        ContentPresenter c = (ContentPresenter)DlgItmes.ItemContainerGenerator.ContainerFromItem(DlgItmes.Items[i]);
                        if (c != null)
                        {
                            TagElement tag = c.ContentTemplate.FindName("TagBtn", c) as TagElement;
                            // Checking the tag raises its Checked event, which starts the debounce
                            // that selects the card.
                            if (i == (m_iCurrentUIIndex + 1))
                            {
                                if (tag != null)
                                {
                                    tag.IsChecked = true;
                                    tag.Focus();
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    this.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Checks the tag before the current one; does nothing when the first tag, or no tag, is
        /// current.
        /// </summary>
        private void CheckPreUI()
        {
            m_iCurrentUIIndex = GetCurrentTagUIIndex();
            if (m_iCurrentUIIndex > 0)
            {
                try
                {
                    for (int i = 0; i < DlgItmes.Items.Count; ++i)
                    {
                        ContentPresenter c = (ContentPresenter)DlgItmes.ItemContainerGenerator.ContainerFromItem(DlgItmes.Items[i]);
                        if (c != null)
                        {
                            TagElement tag = c.ContentTemplate.FindName("TagBtn", c) as TagElement;
                            if (i == (m_iCurrentUIIndex - 1))
                            {
                                if (tag != null)
                                {
                                    {
                                        tag.IsChecked = true;
                                        tag.Focus();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    this.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Counts tags per row from the list width and the checked tag's width plus margins,
        /// truncated. Width 600, tag width 100 and margins 5 and 5 give 600 / 110 = 5.45, so 5.
        /// </summary>
        private int GetOneLineElementNums()
        {
            var j = (DlgItmes.ActualWidth / (TagElementWidth + m_BtnTag.Margin.Left + m_BtnTag.Margin.Right));
            return (int)j;
        }

        /// <summary>
        /// Returns the checked tag's position in the displayed items by card ID; returns 0 when no
        /// tag is checked or its card is not shown, the same as for the first item.
        /// </summary>
        private int GetCurrentTagUIIndex()
        {
            int intret = 0;
            int i = 0;
            if (m_BtnTag != null)
            {
                foreach (WSCard card in DlgItmes.Items)
                {
                    if (card.CardID == m_BtnTag.CardID)
                    {
                        intret = i;
                        break;
                    }
                    i++;
                }
            }
            return intret;
        }

        /// <summary>
        /// In edit view every key is marked handled so the scroll viewer does not scroll; arrow
        /// keys move the checked tag and other keys do nothing.
        /// </summary>
        private void ScrollViewer_PreKeyDown(object sender, KeyEventArgs e)
        {
            if (xGrobal.GetGlobal().IsEditView)
            {
                e.Handled = true;

                int iBeforeUIIndex = 0;
                int iAfterUIIndex = 0;
                switch (e.Key)
                {
                    case Key.Left:
                        CheckPreUI();
                        break;

                    case Key.Right:
                        CheckNextUI();
                        break;

                    case Key.Up:
                        m_iCurrentUIIndex = GetCurrentTagUIIndex();
                        if (m_iCurrentUIIndex > 0)
                        {
                            iBeforeUIIndex = GetOneLineElementNums();
                            // Up moves one row back. Index 12 with 5 per row gives 7; index 3
                            // gives -2, clamped to the first tag.
                            int iParm = (m_iCurrentUIIndex - iBeforeUIIndex);
                            if (iParm < 0)
                                iParm = 0;

                            for (int i = 0; i < DlgItmes.Items.Count; ++i)
                            {
                                ContentPresenter c = (ContentPresenter)DlgItmes.ItemContainerGenerator.ContainerFromItem(DlgItmes.Items[i]);
                                if (c != null)
                                {
                                    TagElement tag = c.ContentTemplate.FindName("TagBtn", c) as TagElement;
                                    if (i == iParm)
                                    {
                                        tag.IsChecked = true;
                                        tag.Focus();
                                        break;
                                    }
                                }
                            }
                        }
                        break;

                    case Key.Down:
                        m_iCurrentUIIndex = GetCurrentTagUIIndex();
                        if (m_BtnTag != null && m_iCurrentUIIndex < DlgItmes.Items.Count)
                        {
                            iBeforeUIIndex = GetOneLineElementNums();
                            // Down moves one row forward, clamped to the last tag. Index 12 with 5
                            // per row and 14 items gives 17, clamped to 13.
                            int iParm = (m_iCurrentUIIndex + iBeforeUIIndex);
                            if (iParm >= DlgItmes.Items.Count)
                                iParm = (DlgItmes.Items.Count - 1);

                            for (int i = 0; i < DlgItmes.Items.Count; ++i)
                            {
                                ContentPresenter c = (ContentPresenter)DlgItmes.ItemContainerGenerator.ContainerFromItem(DlgItmes.Items[i]);
                                if (c != null)
                                {
                                    TagElement tag = c.ContentTemplate.FindName("TagBtn", c) as TagElement;
                                    if (i == iParm)
                                    {
                                        {
                                            tag.IsChecked = true;
                                            tag.Focus();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Selects a displayed card as the only selected card and raises NotifyCardSelectedChange.
        /// A pending non-direct-scan insert takes priority over strCardID: that card is selected,
        /// the list is rebuilt, the insert is cleared and true is returned even if it was not
        /// found. Otherwise returns the SetSelectCards result, or false when no displayed card has
        /// that ID.
        /// </summary>
        private bool CheckedSelectCard(string strCardID, bool bCheckSave = true)
        {
            int i = 0;
            if (m_InsertCard != null && !m_IsDirectScan)
            {
                foreach (WSCard card in DlgItmes.Items)
                {
                    if (card.CardID == m_InsertCard.CardID)
                    {
                        if (xGrobal.GetGlobal() != null)
                            xGrobal.GetGlobal().GetTimerSelectChange().Stop();
                        // Stopping the debounce keeps a queued tag selection from overriding the
                        // inserted card.
                        m_timer.Stop();

                        List<WSCard> wscards = new List<WSCard>();
                        wscards.Add(card);
                        bool bRet = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.SetSelectCards(wscards, 0);
                        WSBSystem.WSSystem.GetSystem().GetEvent().NotifyCardSelectedChange(this, card);
                        // Passing false lets the re-check of the inserted card's tag start the
                        // debounce again.
                        InitialElement(false);
                        break;
                    }
                    i++;
                }
                m_InsertCard = null;
                return true;
            }
            else
            {
                foreach (WSCard card in DlgItmes.Items)
                {
                    if (card.CardID == strCardID)
                    {
                        if (card != null)
                        {
                            if (xGrobal.GetGlobal() != null)
                                xGrobal.GetGlobal().GetTimerSelectChange().Stop();

                            // Before switching to a different card, edit fields are told to save
                            // so the outgoing card's edits are kept.
                            if (bCheckSave)
                            {
                                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCard() != null)
                                {
                                    if (card.CardID != WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCard().CardID)
                                        GetSystem().GetEvent().NotifyPassEventTagToFieldofEdit(this, wParamMem.Save, null);
                                }
                            }

                            List<WSCard> wscards = new List<WSCard>();
                            wscards.Add(card);
                            bool bRet = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.SetSelectCards(wscards, 0);
                            if (WSBSystem.WSSystem.GetSystem() != null)
                            {
                                if (WSBSystem.WSSystem.GetSystem().GetGlobalObj() != null)
                                    WSBSystem.WSSystem.GetSystem().GetEvent().NotifyCardSelectedChange(this, card);
                            }
                            return bRet;
                        }
                    }
                    i++;
                }
                return false;
            }
        }

        /// <summary>
        /// After a save, finds the first tag whose caption differs from the one its card's Tag
        /// gives and updates only that tag, showing the localized empty-tag text when Tag is
        /// blank. Any exception is logged and ends the pass.
        /// </summary>
        private void ReSetItemControlContent()
        {
            try
            {
                for (int i = 0; i < DlgItmes.Items.Count; ++i)
                {
                    ContentPresenter c = (ContentPresenter)DlgItmes.ItemContainerGenerator.ContainerFromItem(DlgItmes.Items[i]);
                    if (c != null)
                    {
                        WSCard card = c.Content as WSCard;
                        var elem = c.ContentTemplate.FindName("TagBtn", c);
                        if (elem != null && elem is TagElement)
                        {
                            TagElement tag = elem as TagElement;
                            if (tag.Content.ToString() != (string.IsNullOrWhiteSpace(card.Tag) ? Text["IDE_EMPTYTAG"].ToString() : card.Tag))
                            {
                                if (!string.IsNullOrEmpty(card.Tag) || !string.IsNullOrWhiteSpace(card.Tag))
                                {
                                    tag.Content = card.Tag;
                                }
                                else
                                {
                                    tag.Content = Text["IDE_EMPTYTAG"];
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex0)
            {
                GetSystem().WriteLog("WEdit.log", WSBUtility.LOG_LEVEL.DEBUG, "TagView ReSetItemControlContent : " + ex0.Message);
            }

        }

        /// <summary>
        /// Checks and focuses the tag when it belongs to the given current card; a null card leaves
        /// it unchanged.
        /// </summary>
        private void SetFocus(Object sender, WSCard CurrentCard)
        {
            if (CurrentCard != null)
            {
                if (((TagElement)sender).CardID == CurrentCard.CardID)
                {
                    ((TagElement)sender).IsChecked = true;
                    ((TagElement)sender).Focus();
                }
            }
        }

        /// <summary>
        /// Clicking the tag that is already current keeps it checked and focused.
        /// </summary>
        private void TagBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is TagElement)
            {
                if ((TagElement)sender == m_BtnTag)
                {
                    m_BtnTag.IsChecked = true;
                    m_BtnTag.Focus();
                }
            }
        }

        /// <summary>
        /// When a tag loads in edit view it is checked if it shows the current card, so the
        /// selection reappears as containers are generated.
        /// </summary>
        private void TagBtn_Loaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                if (xGrobal.GetGlobal().IsEditView)
                {
                    WSCard wscard = null;
                    wscard = GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();

                    SetFocus(sender, wscard);
                }
            }
        }

        /// <summary>
        /// Debounce end: selects the card whose ID the last check stored, then refreshes counters.
        /// Quick successive checks restart the timer, so only the last one selects.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            var timer = sender as DispatcherTimer;
            timer.Stop();
            CheckedSelectCard(timer.Tag.ToString());
            CheckPages();
        }

        /// <summary>
        /// Makes the new tag the only checked one and records it. The first Checked event after
        /// InitialElement only clears m_bIsInitialChecked; later ones restart the 300 ms timer with
        /// the tag's card ID.
        /// </summary>
        private void TogBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is TagElement)
            {
                if (m_BtnTag != (TagElement)sender)
                {
                    if (m_BtnTag != null)
                    {
                        m_BtnTag.IsChecked = false;
                        m_BtnTag.Focus();
                    }

                    m_BtnTag = sender as TagElement;

                    if (m_bIsInitialChecked)
                    {
                        m_bIsInitialChecked = false;
                    }
                    else
                    {
                        var getStr = m_BtnTag.CardID;
                        if (!string.IsNullOrEmpty(getStr))
                        {
                            m_timer.Stop();
                            m_timer.Tag = getStr;
                            m_timer.Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Total for the page counter: the selection size while a multi-selection is shown,
        /// otherwise all cards.
        /// </summary>
        private int IsCardTotalCount()
        {
            if (m_bIsMultiSelect)
                return m_iMultiSelectCnt;
            else
                return GetSystem().GetGlobalObj().CardCollection.CardCollection.Count;
        }

        /// <summary>
        /// Suppresses the context menu only when it opens on the scroll viewer itself, so menus
        /// from tags inside still open.
        /// </summary>
        private void ScrollViewer_Tag_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (e.Source.GetType().Name == "ScrollViewer")
                e.Handled = true;
        }

        /// <summary>
        /// Appends CardCollection[From..To) to m_MyCardCollections, so callers clear it first to
        /// avoid duplicates. If more than one card is selected, the selection is shown instead and
        /// the multi-select count is stored. UpdateLayout forces container generation so the
        /// ContainerFromItem lookups that follow find the tags.
        /// </summary>
        private void SetMyCollection()
        {
            List<WSCard> maList = new List<WSCard>();
            var intpage = GetSystem().GetGlobalObj().CardCollection.GetCurrentCardIndex();
            GetSystem().WriteLog("TagView", LOG_LEVEL.DEBUG, "SetMyCollection() 815");
            GetSystem().WriteLog("TagView", LOG_LEVEL.DEBUG, "SetMyCollection() intpage: " + intpage.ToString());
            GetSystem().WriteLog("TagView", LOG_LEVEL.DEBUG, "SetMyCollection() m_iTagIndexRangeFrom : " + m_iTagIndexRangeFrom.ToString());

            for (int i = m_iTagIndexRangeFrom; i < m_iTagIndexRangeTo; i++)
            {
                m_MyCardCollections.Add((WSCard)CardCollection.GetItemAt(i));
            }

            maList = GetSystem().GetGlobalObj().CardCollection.GetSelectCards(false);
            if (maList.Count > 1)
            {
                DlgItmes.ItemsSource = maList;
                m_bIsMultiSelect = true;
                m_iMultiSelectCnt = maList.Count;
            }

            else
            {
                DlgItmes.ItemsSource = m_MyCardCollections;
                m_bIsMultiSelect = false;
            }
            DlgItmes.UpdateLayout();
        }
    }
}
