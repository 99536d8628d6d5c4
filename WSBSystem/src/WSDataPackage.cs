/*
 * Keeps the card-list state behind one card view: a full collection of accepted cards, a filtered
 * collection that the WPF side binds to, the selected cards and one current card. It also keeps
 * the label, category, index filter and the search and duplicate-compare modes. Add decides
 * whether an incoming card belongs to the current label and category, and then whether it passes
 * the index filter. ChangeCollectionByIndex rebuilds the filtered collection from the full one
 * when the index changes. Navigation and deletion work on positions in SortedCardCollection, an
 * ItemCollection that is assigned from outside. UpdateSelectStatus turns the current selection
 * into the Is* flags, and the clipboard methods put a card count on the clipboard that IsPaste
 * reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using MiriVio;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;
using System.Threading;
using System.Data;
using WCSQLDB;
using WSBUtility;


namespace WSBSystem
{
    /// <summary>
    /// Holds the collections and selection for one view. Callers set the label, category and mode
    /// before calling Add, because Add reads those fields on every call.
    /// </summary>
    public class WSDataPackage
    {
        /// <summary>
        /// Takes no arguments. Handlers learn the new selection by calling GetSelectCards or
        /// GetCurrentCard on this package.
        /// </summary>
        public delegate void EventSelectCardChange();

        //
        // Table Column Define
        //
        private List<ColumnDefine> m_ColumnDef = new List<ColumnDefine>();

        /// <summary>
        /// When true, Add skips every label and category test and takes any card not already in the
        /// full collection. SetSearch(true) clears it, so search mode and duplicate-compare mode
        /// are never both set through SetSearch.
        /// </summary>
        private bool m_bDuplicatedCompare = false;
        
        //
        // Card Collection - Current Display Collection
        //
        private System.Collections.Generic.List<MiriVio.WSCard> m_SelectCards;
        /// <summary>
        /// The card that navigation and deletion move from. Its position is found by matching
        /// CardID against m_SortedCardCollection, not by object identity, and it can stay null
        /// while cards are selected.
        /// </summary>
        private MiriVio.WSCard m_CurrentCard;
        /// <summary>
        /// Start point for route planning. IsPathPalnReady accepts it only when it has at least one
        /// address.
        /// </summary>
        private MiriVio.WSCard m_PathStartCard;
        /// <summary>
        /// End point for route planning. OpenPathPlan uses only its first address.
        /// </summary>
        private MiriVio.WSCard m_PathEndCard;

        //
        //  Query String
        //
        private string m_QueryCondiction = null;

        /// <summary>
        /// The subset of m_CardCollection that passes the index filter. It is exposed as
        /// CardCollection, and ChangeCollectionByIndex locks on this object.
        /// </summary>
        private WSCardCollection m_FilterCollection;
        /// <summary>
        /// Every card accepted for the current label and category, before index filtering. The
        /// constructor calls BeginEdit on it.
        /// </summary>
        private WSCardCollection m_CardCollection;
        /// <summary>
        /// The order the view displays, supplied by a WPF control through SortedCardCollection.
        /// While it is null, the index lookups return -1 and Delete returns false.
        /// </summary>
        private System.Windows.Controls.ItemCollection m_SortedCardCollection;
        //
        // Duplicate
        //
        private MyCollection<MiriVio.WSCard> m_DuplicatedCollection;
        /// <summary>
        /// Brushes paired with the duplicate display. This class only stores them.
        /// </summary>
        private ObservableCollection<Brush> m_vDuplicatedBrush;
        private int m_RecycleCount = 0;
        /// <summary>
        /// A named system mutex created without initial ownership. Because it has a name, every
        /// process that opens "ColumnMutex" shares the same kernel object.
        /// </summary>
        private System.Threading.Mutex m_mut = new Mutex(false, "ColumnMutex");
        /// <summary>
        /// Card groups held by this package. GetQuickDuplicateCard reads the groups of the package
        /// held by the global object, which need not be this instance.
        /// </summary>
        public List<WSCardGroup> vWSCardGroup
        {
            get
            {
                return m_vWSCardGroup;
            }
            set
            {
                m_vWSCardGroup = value;
            }
        }
        /// <summary>
        /// ID of the current card. SetSelectCards and DeleteInBackground refresh it when they pick
        /// a new current card.
        /// </summary>
        public string szSelectCardID
        {
            get
            {
                return m_szSelectCardID;
            }
            set
            {
                m_szSelectCardID = value;
            }
        }
        //
        // Recycle
        // 
        public int RecycleCount
        {
            get
            {
                return m_RecycleCount;
            }
            set
            {
                m_RecycleCount = value;
            }
        }
        //
        // Category
        //
        private MiriVio.CateItem m_CurrentCate;
        /// <summary>
        /// Label that Add compares against each card's LabelID. It starts as the system's default
        /// label.
        /// </summary>
        private MiriVio.WCLabelID m_CurrentLabel;
        /// <summary>
        /// Set only through SetLocalCategory, so it stays null until that call.
        /// </summary>
        private List<Category> m_vLocalCategory;
        //
        // Query ID
        //
        private System.Guid m_QueryID;

        //
        // MouseOver Category
        //
        private MiriVio.CateItem m_MouseOverCate;
        /// <summary>
        /// Category chosen as the destination of a card move. It is only stored here, next to
        /// m_vMoveCard.
        /// </summary>
        private MiriVio.CateItem m_MoveTargetCate;
        //
        // Move-Card Reserve
        //
        List<MiriVio.WSCard> m_vMoveCard;

        //
        // Search Flag
        //
        private bool m_bSearch;
        /// <summary>
        /// A count stored for callers; no method here derives it from the collections.
        /// </summary>
        private int m_CurrentCardNum;

        private string m_szSelectCardID;

        /// <summary>
        /// A flag only stored and returned here.
        /// </summary>
        private bool m_DuplicateDelAction = false;

        /// <summary>
        /// Setting type, mark sign and key of the active index. An empty key means no filter: every
        /// card then passes into m_FilterCollection.
        /// </summary>
        private IndexInfo m_Index_info;

        private List<WSCardGroup> m_vWSCardGroup;
        /// <summary>
        /// WSSystem.GetSystem() must already return a system here, because the default label is
        /// read from it.
        /// </summary>
        public WSDataPackage()
        {
            m_SelectCards = new System.Collections.Generic.List<WSCard>();
            m_CurrentCard = null;
            m_FilterCollection = new WSCardCollection();
            m_CardCollection = new WSCardCollection();
            m_DuplicatedCollection = new MyCollection<WSCard>();
            m_vDuplicatedBrush = new ObservableCollection<Brush>();
            m_CurrentCate = null;
            m_CurrentLabel = WSSystem.GetSystem().GetDefaultLabel();
            m_MouseOverCate = null;
            m_vMoveCard = new List<WSCard>();
            m_bSearch = false;
            m_QueryCondiction = "";
            // Puts the full collection into edit mode from the start; no matching end call appears
            // in this class.
            m_CardCollection.BeginEdit();
            m_Index_info = new IndexInfo();
            // Both lists start empty rather than null, so callers can add to them at once.
            CheckedCards = new List<WSCard>();
            GroupedCards = new List<WSCardGroup>();
        }
        /// <summary>
        /// Returns the list reference passed to SetLocalCategory, not a copy.
        /// </summary>
        public List<Category> vLocalCategory
        {
            get
            {
                return m_vLocalCategory;
            }
        }

        public bool DuplicateDelAction
        {
            get
            {
                return m_DuplicateDelAction;
            }
            set
            {
                m_DuplicateDelAction = value;
            }
        }
        /// <summary>
        /// Starts as an empty list in the constructor; only stored and replaced here.
        /// </summary>
        public List<MiriVio.WSCard> CheckedCards { get; set; }
        public List<WSCardGroup> GroupedCards { get; set; }
        /// <summary>
        /// The setter swaps the whole list; callers holding the old list do not see the new one.
        /// </summary>
        public List<ColumnDefine> ColumnDefList
        {
            get
            {
                return m_ColumnDef;
            }
            set
            {
                m_ColumnDef = value;
            }
        }

        /// <summary>
        /// Rebuilds the global CategoryX list as a copy of the ID and name of each category, and
        /// keeps the caller's list itself as m_vLocalCategory. The global list is cleared first, so
        /// a null argument leaves it empty and m_vLocalCategory null before foreach throws
        /// NullReferenceException.
        /// </summary>
        public void SetLocalCategory(List<Category> vCategory)
        {
            XGlobalStorage.GetGlobalX().vLocalCategoryX.Clear();
            m_vLocalCategory = vCategory;
            foreach (Category it in vCategory)
            {
                CategoryX src = new CategoryX();
                src.CategoryID = it.CategoryID;
                src.CategoryName = it.CategoryName;
                XGlobalStorage.GetGlobalX().vLocalCategoryX.Add(src);
            }
        }
        /// <summary>
        /// The finalizer only drops references; it does not close m_mut.
        /// </summary>
        ~WSDataPackage()
        {
            m_SelectCards = null;
            m_CardCollection = null;
            m_vMoveCard = null;
        }
        /// <summary>
        /// The text is only stored; nothing here runs it. It starts as an empty string.
        /// </summary>
        public void SetQueryCondiction(string szQuery)
        {
            m_QueryCondiction = szQuery;
        }
        public string GetQueryCondiction()
        {
            return m_QueryCondiction;
        }
        public void SetPathStartCard(MiriVio.WSCard aCard)
        {
            m_PathStartCard = aCard;
        }
        public void SetPathEndCard(MiriVio.WSCard aCard)
        {
            m_PathEndCard = aCard;
        }
        public MiriVio.WSCard GetPathStartCard()
        {
            return m_PathStartCard;
        }
        public MiriVio.WSCard GetPathEndCard()
        {
            return m_PathEndCard;
        }
        /// <summary>
        /// True only when both path cards are set and each has at least one address. For example, a
        /// start card with two addresses and an end card with none gives false.
        /// </summary>
        public bool IsPathPalnReady
        {
            get
            {
                if (m_PathStartCard != null && m_PathEndCard != null)
                {
                    if (m_PathStartCard.Address.Count > 0 && m_PathEndCard.Address.Count > 0)
                    {
                        return true;
                    }
                    else return false;
                }
                else return false;
            }
        }
        /// <summary>
        /// Builds a directions URL from the first address of each path card, escaped with
        /// Uri.EscapeDataString, and hands it to the shell. Callers must check IsPathPalnReady
        /// first: a null card or empty address list throws before the try block is reached.
        /// </summary>
        public void OpenPathPlan()
        {
            string szURL = string.Format("http://maps.google.com/maps?f=d&saddr={0}&daddr={1}",
                Uri.EscapeDataString(Convert.ToString(m_PathStartCard.Address[0])),
                Uri.EscapeDataString(Convert.ToString(m_PathEndCard.Address[0])));

            // Only errors from starting the browser are caught and discarded, so a failed launch
            // leaves no trace.
            try
            {
                System.Diagnostics.Process.Start(szURL);
            }
            catch { }
        }
        /// <summary>
        /// Entering or leaving search mode resets the index to default values with an empty key.
        /// The filtered collection is not rebuilt here, so only later Add calls see the cleared
        /// key.
        /// </summary>
        public void SetSearch(bool bSearch)
        {
            m_bSearch = bSearch;
            if (m_Index_info != null)
            {
                m_Index_info.SetInfo(default(WSCard.IndexFiledSettingType), default(WSCard.IndexMarkSign), "");
            }
            // Search and duplicate compare exclude each other only in this direction. Leaving
            // search does not change the compare flag.
            if (bSearch)
            {
                m_bDuplicatedCompare = false;
            }
        }
        public void SetDuplicatedCompare(bool bCompare)
        {
            m_bDuplicatedCompare = bCompare;
        }
        public bool GetDuplicatedCompare()
        {
            return m_bDuplicatedCompare;
        }
        public event EventSelectCardChange OnSelectCardChange;
        /// <summary>
        /// Raises OnSelectCardChange synchronously on the caller's thread when at least one handler
        /// is attached; otherwise it does nothing.
        /// </summary>
        public void NotifySelectCardChange()
        {
            if (OnSelectCardChange != null)
            {
                OnSelectCardChange();
            }
        }
        /// <summary>
        /// Rebuilds the filtered collection only when at least one of the three values differs.
        /// Setting the same type, sign and key again is a no-op, so no rebuild and no selection
        /// reset happen.
        /// </summary>
        public void SetIndexInfo(WSCard.IndexFiledSettingType SettingType, WSCard.IndexMarkSign MarkSign, string szKey)
        {
            if (m_Index_info != null)
            {
                if (m_Index_info.SettingType != SettingType || m_Index_info.MarkSign != MarkSign || m_Index_info.szIndexKey != szKey)
                {
                    m_Index_info.SetInfo(SettingType, MarkSign, szKey);
                    ChangeCollectionByIndex();
                }
            }
        }
        public IndexInfo GetIndexInfo()
        {
            return m_Index_info;
        }
        /// <summary>
        /// Rebuilds m_FilterCollection from m_CardCollection using the current index. The selection
        /// is reduced to the first card that passes. For example, if only cards B and C of A, B, C
        /// match the key, the filter holds B and C and the selection holds only B. m_CurrentCard is
        /// not touched.
        /// </summary>
        public void ChangeCollectionByIndex()
        {
            // Locks on the filter collection so that two rebuilds in this method cannot
            // interleave; Add and the update methods do not take this lock.
            lock (m_FilterCollection)
            {
                m_FilterCollection.Clear();
                m_SelectCards.Clear();
                if (m_CardCollection != null)
                {
                    foreach (MiriVio.WSCard a in m_CardCollection)
                    {
                        // An empty key lets every card through, so the filter becomes a copy of
                        // the full collection.
                        if(!String.IsNullOrEmpty(m_Index_info.szIndexKey))
                        {
                            if (a.IsBelongIndex(m_Index_info.SettingType, m_Index_info.MarkSign, m_Index_info.szIndexKey))
                            {
                                m_FilterCollection.Add(a);
                                if (m_SelectCards.Count == 0)
                                {
                                    m_SelectCards.Add(a);
                                }
                            }
                        }
                        else
                        {
                            m_FilterCollection.Add(a);
                            if (m_SelectCards.Count == 0)
                            {
                                m_SelectCards.Add(a);
                            }
                        }
                        }
                }
            }
        }
        /// <summary>
        /// Empties the selection, both collections and the move list, and drops the current card.
        /// The label, category, index and sorted view are kept.
        /// </summary>
        public void Clear()
        {
            m_SelectCards.Clear();
            m_CurrentCard = null;
            if (m_CardCollection != null)
                m_CardCollection.Clear();
            if (m_FilterCollection != null)
                m_FilterCollection.Clear();
            m_vMoveCard.Clear();
        }
        /// <summary>
        /// For each duplicate group, keeps the most recently modified card and returns all the
        /// others. Groups of times 1, 5, 3 give primary 5 and return the cards with times 1 and 3.
        /// On equal times the earlier card stays primary, and an empty group adds nothing.
        /// </summary>
        public List<MiriVio.WSCard> GetQuickDuplicateCard()
        {
            List<WSCardGroup> vGroups = WSSystem.GetSystem().GetGlobalObj().CardCollection.vWSCardGroup;
            System.Collections.Generic.List<MiriVio.WSCard> tmpVectorDuplicate = new System.Collections.Generic.List<WSCard>();
            if (vGroups != null)
            {
                foreach (WSCardGroup group in vGroups)
                {
                    MiriVio.WSCard PrimaryCard = null;
                    for (int i = 0; i < group.Count; i++)
                    {
                        if (PrimaryCard == null)
                        {
                            PrimaryCard = group[i];
                        }
                        else
                        {
                            if (PrimaryCard.LastModifytime < group[i].LastModifytime)
                            {
                                PrimaryCard = group[i];
                            }
                        }
                    }
                    for (int i = 0; i < group.Count; i++)
                    {
                        // Cards are excluded by CardID, so any other group member that shares the
                        // primary's ID is also left out.
                        if (PrimaryCard.CardID != group[i].CardID)
                        {
                            tmpVectorDuplicate.Add(group[i]);
                        }
                    }
                }
            }
            return tmpVectorDuplicate;
        }
        public ItemCollection SortedCardCollection
        {
            get
            {
                return m_SortedCardCollection;
            }
            set
            {
                m_SortedCardCollection = value;
            }
        }
        /// <summary>
        /// Linear scan of the sorted view by CardID. It returns -1 when there is no current card,
        /// no sorted view, or the current card is not in the view.
        /// </summary>
        public int GetCurrentCardIndex()
        {
            if (m_CurrentCard == null) return -1;
            else
            {
                int nInx = 0;
                if (m_SortedCardCollection != null)
                {
                    foreach (object a in m_SortedCardCollection)
                    {
                        // The explicit cast throws InvalidCastException if the view holds an item
                        // that is not a WSCard.
                        MiriVio.WSCard test = (MiriVio.WSCard)a;
                        if (m_CurrentCard.CardID == test.CardID)
                        {
                            return nInx;
                        }
                        nInx++;
                    }
                }
                return -1;
            }
        }
        /// <summary>
        /// Gives the same position as GetCurrentCardIndex, scanning with the typed foreach
        /// variable; that cast also throws on a non-WSCard item.
        /// </summary>
        public int GetCurrentCardFocusIndex()
        {
            if (m_CurrentCard == null) return -1;
            else
            {
                int nInx = 0;
                if (m_SortedCardCollection != null)
                {
                    foreach (MiriVio.WSCard a in m_SortedCardCollection)
                    {
                        if (m_CurrentCard.CardID == a.CardID)
                        {
                            return nInx;
                        }
                        nInx++;
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Counts the displayed, sorted items, not m_CardCollection, so filtered-out cards are not
        /// included.
        /// </summary>
        public int GetCount()
        {
            if (m_SortedCardCollection != null)
                return m_SortedCardCollection.Count;
            else return 0;
        }
        /// <summary>
        /// Moves to the next card in display order and makes it the only selection. At the last
        /// position, or when the current card is not found, nothing changes. For example, index 4
        /// of 5 items stays at 4 and returns the same card.
        /// </summary>
        public MiriVio.WSCard Next()
        {
            int nInx = GetCurrentCardIndex();
            if (nInx >= 0)
            {
                if ((nInx + 1) < SortedCardCollection.Count)
                {
                    m_CurrentCard = (MiriVio.WSCard)SortedCardCollection[nInx + 1];
                    m_SelectCards.Clear();
                    m_SelectCards.Add(m_CurrentCard);
                }
            }
            return m_CurrentCard;
        }
        /// <summary>
        /// Moves to the previous card in display order and makes it the only selection. At index 0,
        /// or when the current card is not found, the current card stays as it was.
        /// </summary>
        public MiriVio.WSCard Last()
        {
            int nInx = GetCurrentCardIndex();
            if (nInx > 0)
            {
                if ((nInx - 1) < SortedCardCollection.Count)
                {
                    m_CurrentCard = (MiriVio.WSCard)SortedCardCollection[nInx - 1];
                    m_SelectCards.Clear();
                    m_SelectCards.Add(m_CurrentCard);
                }
            }
            return m_CurrentCard;
        }

        /// <summary>
        /// Files one card into the collections. Nothing happens without a system and a current
        /// project. In normal mode the card must match the current label, or the view must be the
        /// recycle category, and then must fit the category's rule. In search or compare mode only
        /// duplicates are refused. Each accepted card also goes to the filtered collection if it
        /// passes the index.
        /// </summary>
        public void Add(MiriVio.WSCard aCard)
        {
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    if (!m_bSearch && !m_bDuplicatedCompare)
                    {
                        // m_CurrentCate must be set before Add in normal mode; its ID is read
                        // here, and a null category throws NullReferenceException.
                        if (aCard.LabelID == m_CurrentLabel
                            || WCSpecCategory.IsRecycle(m_CurrentCate.ID))
                        {
                            // The root category accepts every card of the label; only the index
                            // filter decides whether it is shown.
                            if (WCSpecCategory.IsRoot(m_CurrentCate.ID))                         //Root Cate
                            {
                                m_CardCollection.Add(aCard);
                                if (!String.IsNullOrEmpty(m_Index_info.szIndexKey))
                                {
                                    if (aCard.IsBelongIndex(m_Index_info.SettingType, m_Index_info.MarkSign, m_Index_info.szIndexKey))
                                    {
                                        m_FilterCollection.Add(aCard);
                                    }
                                }
                                else
                                {
                                    m_FilterCollection.Add(aCard);
                                }
                            }
                            else if (WCSpecCategory.IsRecycle(m_CurrentCate.ID))
                            {
                                // The recycle view puts the card into both collections without
                                // checking the index key.
                                Guid pKey = WSSystem.GetSystem().GetCurrProject().DBID;
                                m_CardCollection.Add(aCard);
                                m_FilterCollection.Add(aCard);
                            }
                            else if (WCSpecCategory.IsFavorite(m_CurrentCate.ID))
                            {
                                // The favorites view accepts only cards marked CF_TRUE.
                                if (aCard.CardFavorite == CARD_FAVORITE.CF_TRUE)
                                {
                                    m_CardCollection.Add(aCard);
                                    if (!String.IsNullOrEmpty(m_Index_info.szIndexKey))
                                    {
                                        if (aCard.IsBelongIndex(m_Index_info.SettingType, m_Index_info.MarkSign, m_Index_info.szIndexKey))
                                        {
                                            m_FilterCollection.Add(aCard);
                                        }
                                    }
                                    else
                                    {
                                        m_FilterCollection.Add(aCard);
                                    }
                                }
                            }
                            else if (WCSpecCategory.IsUnCheck(m_CurrentCate.ID))
                            {
                                // The unchecked view accepts only cards whose status is CC_UNREAD.
                                if (aCard.CardStauts == CARD_STATUS.CC_UNREAD)
                                {
                                    m_CardCollection.Add(aCard);
                                    if (!String.IsNullOrEmpty(m_Index_info.szIndexKey))
                                    {
                                        if (aCard.IsBelongIndex(m_Index_info.SettingType, m_Index_info.MarkSign, m_Index_info.szIndexKey))
                                        {
                                            m_FilterCollection.Add(aCard);
                                        }
                                    }
                                    else
                                    {
                                        m_FilterCollection.Add(aCard);
                                    }
                                }
                            }
                            else if (WCSpecCategory.IsUnFiled(m_CurrentCate.ID))
                            {
                                // The unfiled view accepts a card only when its single category is
                                // the unfiled one. For example, a card in both Unfiled and another
                                // category is refused.
                                if (aCard.Category != null)
                                {
                                    if (aCard.Category.Count == 1)
                                    {
                                        if (WCSpecCategory.IsUnFiled(aCard.Category[0].ID))
                                        {
                                            m_CardCollection.Add(aCard);
                                            if (!String.IsNullOrEmpty(m_Index_info.szIndexKey))
                                            {
                                                if (aCard.IsBelongIndex(m_Index_info.SettingType, m_Index_info.MarkSign, m_Index_info.szIndexKey))
                                                {
                                                    m_FilterCollection.Add(aCard);
                                                }
                                            }
                                            else
                                            {
                                                m_FilterCollection.Add(aCard);
                                            }
                                        }
                                    }

                                }
                            }
                            else
                            {//Category

                                // An ordinary category accepts a card listing the category's ID
                                // anywhere. The break adds the card once even if the ID appears
                                // twice.
                                if (aCard.Category != null)
                                {
                                    for (int i = 0; i < aCard.Category.Count; i++)
                                    {
                                        if (aCard.Category[i].ID == m_CurrentCate.ID)
                                        {
                                            m_CardCollection.Add(aCard);
                                            if (!String.IsNullOrEmpty(m_Index_info.szIndexKey))
                                            {
                                                if (aCard.IsBelongIndex(m_Index_info.SettingType, m_Index_info.MarkSign, m_Index_info.szIndexKey))
                                                {
                                                    m_FilterCollection.Add(aCard);
                                                }
                                            }
                                            else
                                            {
                                                m_FilterCollection.Add(aCard);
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
                        // Only this branch checks Contains, so repeated Add calls here never put a
                        // card in twice. The normal branch above has no such check.
                        if (!m_CardCollection.Contains(aCard))
                        {
                            m_CardCollection.Add(aCard);
                            if (!String.IsNullOrEmpty(m_Index_info.szIndexKey))
                            {
                                if (aCard.IsBelongIndex(m_Index_info.SettingType, m_Index_info.MarkSign, m_Index_info.szIndexKey))
                                {
                                    m_FilterCollection.Add(aCard);
                                }
                            }
                            else
                            {
                                m_FilterCollection.Add(aCard);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Appends the current selection to vCard without clearing it first; a null vCard is left
        /// as it is.
        /// </summary>
        internal void BackupSelectedCards(ref List<MiriVio.WSCard> vCard)
        {
            if (vCard != null)
            {
                if (m_SelectCards != null)
                {
                    foreach (WSCard a in m_SelectCards)
                    {
                        vCard.Add(a);
                    }
                }
            }
        }
        /// <summary>
        /// Replaces the card only in the full collection, matched by ID. The filtered collection,
        /// the events and the UI are untouched.
        /// </summary>
        public bool Update_withoutUI(MiriVio.WSCard aCard)
        {
            bool bResult = false;
            List<MiriVio.WSCard> vCard = new List<WSCard>();
            BackupSelectedCards(ref vCard);
            if (m_CardCollection != null)
            {
                bResult = m_CardCollection.ReplaceByID(aCard);
            }
            // The selection becomes the new list built by the backup. It holds the same card
            // objects as before, so the replaced card's old object stays selected.
            m_SelectCards = vCard;
            return bResult;
        }
        /// <summary>
        /// Replaces a card in both collections and in the selection, without raising events. A card
        /// that m_CardCollection.Contains does not report returns false with nothing changed.
        /// </summary>
        public bool UpdateInBackGround(MiriVio.WSCard aCard)
        {
            bool bResult = false;
            int nnCnt = m_SelectCards.Count;
            int nCnt = 0;
            bool bFind = false;
            List<MiriVio.WSCard> vCard = new List<WSCard>();
            BackupSelectedCards(ref vCard);            
            if (m_CardCollection == null || !m_CardCollection.Contains(aCard)) return false;            
            nCnt = 0;
            if (m_CardCollection != null)
            {
                bResult = m_CardCollection.ReplaceByID(aCard);
            }
            nCnt = 0;
            if (m_FilterCollection != null)
            {
                // This overwrites the result of the full collection, so the return value reflects
                // only the filtered collection.
                bResult = m_FilterCollection.ReplaceByID(aCard);
            }
            nCnt = 0;
            // Only the first selected entry with the same CardID is swapped for the new object.
            for (int i = 0; i < vCard.Count; i++)
            {
                if (vCard[i].CardID == aCard.CardID)
                {
                    vCard[i] = aCard;
                    break;
                }
            }
            // The selection list keeps its identity and is refilled in place, unlike in
            // Update_withoutUI.
            m_SelectCards.Clear();
            if (vCard != null)
            {
                foreach (WSCard a in vCard)
                {
                    m_SelectCards.Add(a);
                }
            }
            return bResult;
        }

        /// <summary>
        /// Replaces a card in both collections and raises an index-change event when the filtered
        /// collection accepted it. It always asks the client view to redraw. The selection is
        /// restored with its previous card objects, so the new object is not swapped into it here.
        /// </summary>
        public bool Update(MiriVio.WSCard aCard)
        {
            bool bResult = false;
            int nnCnt = m_SelectCards.Count;
            int nCnt = 0;
            List<MiriVio.WSCard> vCard = new List<WSCard>();
            BackupSelectedCards(ref vCard);            
                if (m_CardCollection != null)
                {
                    bResult = m_CardCollection.ReplaceByID(aCard);
                }

                nCnt = 0;
                if (m_FilterCollection != null)
                {
                    bResult = m_FilterCollection.ReplaceByID(aCard);
                }
            // bResult comes from the filtered collection only. A card present only in the full
            // collection raises no index-change event.
            if(bResult)
            {
                
                WSSystem.GetSystem().GetEvent().NotifyIndexChange(this, m_Index_info.SettingType, m_Index_info.MarkSign, m_Index_info.szIndexKey);
            }
            m_SelectCards.Clear();
            if (vCard != null)
            {
                foreach (WSCard a in vCard)
                {
                    m_SelectCards.Add(a);
                }
            }

            WSSystem.GetSystem().GetEvent().NotifyClientViewUpdateUI();
            return bResult;
        }

        /// <summary>
        /// Removes through RemoveWithoutIndex, and from the filtered collection only when the full
        /// collection held the card. CommitDelete calls CommitRemove on these same two collections.
        /// </summary>
        public bool Delete_directly(WSCard aCard)
        {
            if (m_CardCollection.RemoveWithoutIndex(aCard))
            {
                m_FilterCollection.RemoveWithoutIndex(aCard);
                return true;
            }
            return false;
        }
        public void CommitDelete()
        {
            m_CardCollection.CommitRemove();
            m_FilterCollection.CommitRemove();
        }

        /// <summary>
        /// Removes a card without raising events and always returns true. The selection and current
        /// card are repaired only when the deleted card is the current one.
        /// </summary>
        public bool DeleteInBackground(MiriVio.WSCard aCard)
        {
            if (m_CurrentCard != null)
            {
                if (m_CurrentCard.CardID != aCard.CardID)
                {
                    if (m_CardCollection.Remove(aCard))
                    {
                        m_FilterCollection.Remove(aCard);
                        m_SelectCards.Remove(aCard);
                    }
                    
                }
                else                    //Current card delete
                {
                    // The position is read before removal. If the sorted view drops the removed
                    // card, the same position then holds the following card; deleting position 2
                    // of 5 picks what was at position 3.
                    int nIndex = GetCurrentCardIndex();
                    
                    if (m_CardCollection.Remove(aCard))
                    {
                        m_FilterCollection.Remove(aCard);
                        m_SelectCards.Remove(aCard);
                    }
                    
                    // With no selection left, the card at the old position becomes current. Past
                    // the end the last card is used, and an empty view leaves no current card.
                    if (!(m_SelectCards.Count > 0))
                    {
                        if (m_SortedCardCollection == null)
                        {
                            m_CurrentCard = null;
                        }
                        else if (nIndex >= 0 && nIndex < m_SortedCardCollection.Count)
                        {
                            m_CurrentCard = (MiriVio.WSCard)m_SortedCardCollection[nIndex];
                            m_SelectCards.Add(m_CurrentCard);
                        }
                        else
                        {
                            if (m_SortedCardCollection.Count > 0)
                            {
                                m_CurrentCard = (MiriVio.WSCard)m_SortedCardCollection[m_SortedCardCollection.Count - 1];
                                m_SelectCards.Add(m_CurrentCard);
                            }
                            else m_CurrentCard = null;
                        }
                    }
                    else
                    {

                        // Other selected cards remain here. Only when nIndex is below their count
                        // does the first remaining one become current, with its ID stored;
                        // otherwise m_CurrentCard is left as it was.
                        if (nIndex < m_SelectCards.Count)
                        {
                            m_CurrentCard = m_SelectCards[0];
                            m_szSelectCardID = m_CurrentCard.CardID;
                        }

                    }
                    
                }
            }
            else
            {
                // With no current card, the card leaves both collections while the selection stays
                // unchanged.
                m_CardCollection.Remove(aCard);
                m_FilterCollection.Remove(aCard);
            }
            return true;
        }
        /// <summary>
        /// Deletes a card and moves the current card and the single selection to whatever now sits
        /// at the deleted card's old display position. Without a sorted view nothing is removed and
        /// false is returned. A card missing from the view keeps nOldIndex at 0.
        /// </summary>
        public bool Delete(MiriVio.WSCard aCard )
        {
            int nOldIndex = 0;
            int nnInx = 0;
            if (m_SortedCardCollection != null)
            {
                foreach (MiriVio.WSCard a in m_SortedCardCollection)
                {
                    if (a.CardID == aCard.CardID)
                    {
                        nOldIndex = nnInx;
                        break;
                    }
                    nnInx++;
                }

                if (m_CardCollection.Remove(aCard))
                {
                    m_FilterCollection.Remove(aCard);
                    m_SelectCards.Remove(aCard);

                    // Example: deleting index 3 of 4 leaves 3 items, so 3 < 3 fails and the else
                    // branch takes the last card, at index 2.
                    if (nOldIndex < m_SortedCardCollection.Count)
                    {
                        m_CurrentCard = (MiriVio.WSCard)m_SortedCardCollection[nOldIndex];
                        m_SelectCards.Clear();
                        m_SelectCards.Add(m_CurrentCard);
                    }
                    else
                    {
                        // The emptiness test reads the filtered collection while the card is taken
                        // from the sorted view, so both are assumed to hold the same items.
                        if ((m_FilterCollection.Count - 1) >= 0)
                        {
                            m_CurrentCard = (MiriVio.WSCard)m_SortedCardCollection[m_SortedCardCollection.Count - 1];
                            m_SelectCards.Clear();
                            m_SelectCards.Add(m_CurrentCard);
                        }
                        else
                        {
                            m_CurrentCard = null;
                            m_SelectCards.Clear();
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        //
        // For WPF
        //
        public WSCardCollection CurrentCardCollection
        {
            // Returns the full, unfiltered collection; the filtered one is exposed as
            // CardCollection.
            get
            {
                return m_CardCollection;
            }
        }
        public WSCardCollection CardCollection
        {
            get
            {
                
                // Returns the index-filtered collection, which is the one views display.
                return m_FilterCollection;

            }
        }
        //
        //  For WPF
        //

        //
        //  Duplicated Cards
        //
        public MyCollection<MiriVio.WSCard> DuplicatedCollection
        {
            get
            {
                return m_DuplicatedCollection;
            }
            set
            {
                m_DuplicatedCollection = value;
            }
        }
        public ObservableCollection<Brush> BrushCollection
        {
            get
            {
                return m_vDuplicatedBrush;
            }
            set
            {
                m_vDuplicatedBrush = value;
            }
        }
        //
        //  Duplicated Cards
        //
        public void GetCollectionCards(ref List<MiriVio.WSCard> rCard)
        {
            // Appends the filtered cards to rCard, which must not be null; existing entries in
            // rCard are kept.
            if (CardCollection != null)
            {
                foreach (MiriVio.WSCard a in CardCollection)
                {
                    rCard.Add(a);
                }
            }
        }

        /// <summary>
        /// Looks the ID up in the full collection, so cards hidden by the index filter are still
        /// found.
        /// </summary>
        public MiriVio.WSCard GetCardByID(string szCardID)
        {
            if (m_CardCollection != null)
            {
                return m_CardCollection.GetByID(szCardID);
            }
            return null;
        }
        
        /// <summary>
        /// Returns a new list holding the selected cards. The order is the selection order unless
        /// sortForExport applies WSCardComparer, and sorting never reorders m_SelectCards.
        /// </summary>
        public List<MiriVio.WSCard> GetSelectCards(bool sortForExport = false)
        {
            List<MiriVio.WSCard> vCard = new List<MiriVio.WSCard>();
            if (m_SelectCards != null)
            {
                foreach (MiriVio.WSCard a in m_SelectCards)
                {
                    vCard.Add(a);
                }
            }
            
            if(sortForExport)
            {
                vCard.Sort(new WSCardComparer());
            }
            return vCard;
        }
        public MiriVio.WSCard GetCurrentCard()
        {
            return m_CurrentCard;
        }
        /// <summary>
        /// Accepts the selection only if every card is in the full collection; one stranger returns
        /// false with nothing changed. The current card is set only when index is in range, so
        /// index 2 with two cards keeps the old current card. It then logs, shows the count in the
        /// status bar and recomputes the menu flags. A null list returns false.
        /// </summary>
        public bool SetSelectCards(List<MiriVio.WSCard> vCard, int index = 0)
        {
            if (vCard != null)
            {
                foreach (MiriVio.WSCard a in vCard)
                {
                    if (!m_CardCollection.Contains(a))
                        return false;
                }
                m_SelectCards.Clear();
                m_SelectCards.AddRange(vCard);

                if (index < m_SelectCards.Count)
                {
                    m_CurrentCard = m_SelectCards[index];
                    m_szSelectCardID = m_CurrentCard.CardID;
                }
                // The localized text is used as a format string with the selected count as its
                // argument.
                string szMessage = WSSystem.GetSystem().GetUIString("WSYSTEM.mlg", (int)MLG_WSYSTEM.strID.PP_SELECT_NUMBER);
                szMessage = String.Format(szMessage, m_SelectCards.Count.ToString());
                WSSystem.GetSystem().WriteLog("WSDataPackage", LOG_LEVEL.INFO, "SetSelectCards : " + szMessage);
                WSSystem.GetSystem().GetCommand().RunShowHintinStatusBar(szMessage);
                UpdateSelectStatus();
                return true;
            }
            return false;
        }
        public void SetCurrentLabel(MiriVio.WCLabelID aLabelID)
        {
            m_CurrentLabel = aLabelID;
        }
        public MiriVio.WCLabelID GetCurrentLabel()
        {
            return m_CurrentLabel;
        }
        /// <summary>
        /// Compares references, so an equal but different CateItem object still replaces the stored
        /// one.
        /// </summary>
        public void SetCurrentCategory(MiriVio.CateItem itCate)
        {
            if (m_CurrentCate != itCate)
            {
                m_CurrentCate = itCate;
            }
        }
        public void SetCurrentCard(WSCard CurrentCard)
        {
            if (m_CurrentCard != CurrentCard)
            {
                m_CurrentCard = CurrentCard;
            }
        }
        public MiriVio.CateItem GetCurrentCategory()
        {
            return m_CurrentCate;
        }

        /// <summary>
        /// Stores the number as given; nothing here checks it against the collections.
        /// </summary>
        public void SetCurrentCategoryCardsNum( int number )
        {
            m_CurrentCardNum = number;
        }
        public int GetCurrentCategoryCardsNum()
        {
            return m_CurrentCardNum;
        }

        /// <summary>
        /// Chooses the category that a newly added card should go into. Local root or recycle map
        /// to local unfiled, and the LABEL_GOOGLE root, recycle, favorite and my-contact categories
        /// map to that label's other category. Any other category returns its own ID, and no
        /// category or another label returns an empty string.
        /// </summary>
        public string GetCurrentAddCategoryID()
        {
            if (m_CurrentLabel == WCLabelID.LABEL_LOCAL)
            {
                if (m_CurrentCate != null)
                {
                    if (m_CurrentCate.ID == WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_ROOT) ||
                        m_CurrentCate.ID == WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_RECYCLEBIN))
                    {
                        return WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_UNFILED);
                    }
                    else return m_CurrentCate.ID;
                }
                else return "";
            }
            else if (m_CurrentLabel == WCLabelID.LABEL_GOOGLE)
            {
                if (m_CurrentCate != null)
                {
                    if (m_CurrentCate.ID == WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_GOOGLE_ROOT) ||
                        m_CurrentCate.ID == WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_GOOGLE_RECYCLE) ||
                        m_CurrentCate.ID == WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_GOOGLE_FAVORITE) ||
                        m_CurrentCate.ID == WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_GOOGLE_MYCONTACT))
                    {
                        return WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_GOOGLE_OTHER);
                    }
                    else
                    {
                        return m_CurrentCate.ID;
                    }
                }
                else return "";
            }
            else
            {
                return "";
            }
        }

        public void SetMouseOverCategory(MiriVio.CateItem itCate)
        {
            m_MouseOverCate = itCate;
        }
        public MiriVio.CateItem GetMouseOverCategory()
        {
            return m_MouseOverCate;
        }
        public void SetMoveTargetCate(MiriVio.CateItem targetCate)
        {
            m_MoveTargetCate = targetCate;
        }
        public MiriVio.CateItem GetMoveTargetCate()
        {
            return m_MoveTargetCate;
        }
        /// <summary>
        /// Returns the list itself, not a copy, so callers fill or clear the move list directly.
        /// </summary>
        public List<MiriVio.WSCard> GetMoveCard()
        {
            return m_vMoveCard;
        }

        //
        // Query ID
        //
        public void SetQueryID(System.Guid gQueryID)
        {
            m_QueryID = gQueryID;
        }
        public System.Guid GetQueryID()
        {
            return m_QueryID;
        }

        /// <summary>
        /// These flags start false and are recomputed together by UpdateSelectStatus; the setters
        /// let callers override them until the next recomputation.
        /// </summary>
        public bool IsPathPlan { get; set; }

        public bool IsGoogleAddress { get; set; }

        public bool IsSendMailToCCCBCC { get; set; }

        public bool IsSendMailAttachment { get; set; }

        public bool IsOpenWeb { get; set; }

        public bool IsMakeEdit { get; set; }

        public bool IsMakeUnEdit { get; set; }

        public bool IsMergeCard { get; set; }

        public bool IsSeparateCard { get; set; }

        public bool IsExportCard { get; set; }

        public bool IsDeleteCard { get; set; }

        public bool IsSetCategory { get; set; }

        public bool IsSocialNetWork { get; set; }

        public bool IsShowSendLocalLabel { get; set; }

        public bool IsSkypeable { get; set; }

        public bool IsSendMailToCCBCCinCate { get; set; }

        public bool IsSendMailAttachmentinCate { get; set; }

        /// <summary>
        /// Decides whether paste is allowed. Recycle and unchecked views refuse it, and so does a
        /// clipboard without a WSClipboardData holding a positive int count. A copy is always
        /// accepted. A cut reads the saved cards and refuses the root of the same label, or a
        /// category the first card is already in. Category and label are read from the global
        /// object's package, not from this instance.
        /// </summary>
        public bool IsPaste
        {
            get
            {
                bool bMenu = true;
                if (WSSystem.GetSystem() != null)
                {
                    if (WSSystem.GetSystem().GetGlobalObj() != null)
                    {
                        if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory() != null)
                        {
                            if (WCSpecCategory.IsRecycle(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID))
                            {
                                bMenu = false;
                                return bMenu;
                            }
                            if (WCSpecCategory.IsUnCheck(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID))
                            {
                                bMenu = false;
                                return bMenu;
                            }
                        }
                    }
                }

                // WPF clipboard calls need an STA thread, so this getter must be read from the UI
                // thread.
                object obj = Clipboard.GetData(WSClipboardData.ToDataString());
                if (obj != null)
                {
                    if (obj is WSClipboardData)
                    {
                        WSClipboardData pData = obj as WSClipboardData;
                        if (pData.data is int)
                        {
                            if ((int)pData.data > 0)
                            {
                                if (pData.status == WSCLIPDATA_STATUS.CUT)
                                {
                                    MiriVio.CateItem cate = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                                    MiriVio.WCLabelID label = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();

                                    List<MiriVio.WSCard> cards = WSClipboardFile.GetCard();
                                    // Only the first saved card is checked for label and category;
                                    // the other cut cards do not affect the result.
                                    if (cards.Count > 0 && cate != null)
                                    {
                                        if (cards[0].LabelID == label)
                                        {
                                            if (WCSpecCategory.IsRoot(cate.ID)) bMenu = false; //Root Cannot Paste
                                            else
                                            {
                                                bool bChecker = false;
                                                for (int i = 0; i < cards[0].Category.Count; i++)
                                                {
                                                    if (cards[0].Category[i].ID == cate.ID)
                                                    {
                                                        bChecker = true;
                                                        break;
                                                    }
                                                }
                                                if (!bChecker) bMenu = true;
                                                else bMenu = false;
                                            }
                                        }
                                        else bMenu = true;
                                    }
                                    else bMenu = false;
                                }
                                else bMenu = true;
                            }
                            else bMenu = false;


                        }
                        else bMenu = false;
                    }
                    else bMenu = false;
                }
                else bMenu = false;
                return bMenu;
            }
        }

        /// <summary>
        /// Saves the selected cards through WSClipboardFile and puts only their count, marked COPY,
        /// on the clipboard. IsPaste reads that count and status back. The selection is copied
        /// twice, once for the count and once for the file.
        /// </summary>
        public void CopyToClipboard()
        {
            WSClipboardData data = new WSClipboardData();
            data.status = WSCLIPDATA_STATUS.COPY;
            data.data = this.GetSelectCards(false).Count;
            WSClipboardFile.WriteCard(this.GetSelectCards(false));//clipboard copy한 카드줌
            if (data.data != null)
                Clipboard.SetData(WSClipboardData.ToDataString(), data);
        }
        /// <summary>
        /// Same as CopyToClipboard but marked CUT, which makes IsPaste apply the label and category
        /// checks.
        /// </summary>
        public void CutToClipboard()
        {
            WSClipboardData data = new WSClipboardData();
            data.status = WSCLIPDATA_STATUS.CUT;
            data.data = this.GetSelectCards(false).Count;
            WSClipboardFile.WriteCard(this.GetSelectCards(false));
            if (data.data != null)
                Clipboard.SetData(WSClipboardData.ToDataString(), data);
        }
        /// <summary>
        /// Recomputes every menu flag from scratch, so any flag not set again below stays false.
        /// The order matters: no project leaves all flags false, and a read-only project enables
        /// only the viewing and sending actions. The recycle view allows only delete, and the
        /// remaining rules then read the filtered collection and the selection.
        /// </summary>
        public void UpdateSelectStatus()
        {
            IsPathPlan = false;
            IsGoogleAddress = false;
            IsSendMailAttachment = false;
            IsSendMailToCCCBCC = false;
            IsSendMailAttachmentinCate = false;
            IsSendMailToCCBCCinCate = false;
            IsOpenWeb = false;
            IsMakeEdit = false;
            IsMakeUnEdit = false;
            IsMergeCard = false;
            IsSeparateCard = false;
            IsExportCard = false;
            IsDeleteCard = false;
            IsSetCategory = false;
            IsSocialNetWork = false;
            IsSkypeable = false;

            if (WSSystem.GetSystem() == null || WSSystem.GetSystem().GetCurrProject() == null) return;

            // A read-only project returns early, so editing flags such as delete, merge and set
            // category stay false whatever is selected.
            if (WSSystem.GetSystem().GetCurrProject().IsReadOnly)
            {
                IsGoogleAddress = true;
                IsSendMailAttachment = true;
                IsSendMailToCCCBCC = true;
                IsOpenWeb = true;
                IsSocialNetWork = true;
                return;
            }

            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetGlobalObj() != null)
                {
                    // In the recycle view only deletion is offered, and only while something is
                    // selected.
                    if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory() != null)
                    {
                        if (WCSpecCategory.IsRecycle(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID))
                        {
                            List<MiriVio.WSCard> vFiltered = GetSelectCards(false);
                            if (vFiltered.Count > 0)
                            {
                                IsDeleteCard = true;
                            }
                            return;
                        }
                    }
                }
            }


            // This local list hides the CardCollection property; it is filled with the filtered
            // cards and drives the send-to-whole-category flags.
            List<MiriVio.WSCard> CardCollection = new List<MiriVio.WSCard>();
            GetCollectionCards(ref CardCollection);
            if (CardCollection.Count > 0)
            {
                IsSendMailAttachmentinCate = true;
                foreach (MiriVio.WSCard card in CardCollection)
                {
                    if (card.EMail.Count > 0)
                    {
                        IsSendMailToCCBCCinCate = true;
                        break;
                    }
                }
            }


            // Any selection enables attachment mail, export and delete. Path planning and address
            // lookup need at least one selected card with an address.
            List<MiriVio.WSCard> Card = GetSelectCards(false);
            if (Card.Count > 0)
            {
                IsSendMailAttachment = true;
                IsExportCard = true;
                IsDeleteCard = true;
                for (int i = 0; i < Card.Count; i++)
                {
                    if (Card[i].Address.Count > 0)
                    {
                        IsGoogleAddress = true;
                        IsPathPlan = true;
                        break;
                    }
                }
            }


            // The single-card actions (separate, open web, social, Skype) are judged only when
            // exactly one card is selected.
            if (Card.Count == 1)
            {
                if (Card[0].CardSideType == CARD_SIDE_TYPE.CST_SINGLE) IsSeparateCard = true;
                if (!IsOpenWeb)
                {
                    if (Card[0].Web.Count > 0) IsOpenWeb = true;
                }
                if(Card[0].IsSocialable)
                {
                    IsSocialNetWork = true;
                }
                else IsSocialNetWork = false;

                if (Card[0].IsSkypeable)
                {
                    IsSkypeable = true;
                }
                else IsSkypeable = false;
            }
            else IsSkypeable = false;


            // LABEL_ZERO marks that no label has been seen yet, and bFlag turns true once a second
            // label appears. For example, labels local, local, LABEL_GOOGLE set bFlag on the third
            // card.
            WCLabelID CurrentLabelID = WCLabelID.LABEL_ZERO;
            bool bFlag = false;
            foreach (MiriVio.WSCard card in Card)
            {
                if (CurrentLabelID == WCLabelID.LABEL_ZERO)
                {
                    CurrentLabelID = card.LabelID;
                }
                else
                {
                    if (CurrentLabelID != card.LabelID)
                        bFlag = true;
                }
                if (!IsSendMailToCCCBCC)
                {
                    if (card.EMail.Count > 0)
                        IsSendMailToCCCBCC = true;
                }
                if (!IsMakeEdit)
                {
                    if (card.CardStauts == CARD_STATUS.CC_UNREAD)
                    {
                        IsMakeEdit = true;
                    }
                }

                if (!IsMakeUnEdit)
                {
                    if (card.CardStauts == CARD_STATUS.CC_READ)
                    {
                        IsMakeUnEdit = true;
                    }
                }
                //이미 모두다 검색 한 경우는 어차피 결과는 TRUE 지만 Card의 수가 많을수록 비교시간이 더 오래걸리니..
                if (IsMakeUnEdit && IsMakeEdit && IsSendMailToCCCBCC && bFlag)
                {
                    // Every flag this loop can set is now true, so scanning further cards cannot
                    // change the result.
                    break;
                }
            }
            // Outside search, any selection may be filed into a category. In search results this
            // is allowed only when all cards share one label and the project setting shows that
            // label.
            if (Card.Count > 0)
            {
                if (!m_bSearch)
                {
                    IsSetCategory = true;
                }
                else
                {
                    if (!bFlag)
                    {
                        if (WSSystem.GetSystem().GetCurrProject().GetProjectSetting().IsLabelDisplayed(CurrentLabelID))
                            IsSetCategory = true;
                        else
                            IsSetCategory = false;
                    }
                    else
                        IsSetCategory = false;
                }
            }
            else
                IsSetCategory = false;

            // Merging needs exactly two selected cards of one label that IsMergeable accepts;
            // three cards, or two of different labels, leave it false.
            if (Card.Count == 2)
            {
                if (!bFlag)
                {
                    if (Card[0].IsMergeable(Card[1]))
                        IsMergeCard = true;
                }
                else
                {
                    IsMergeCard = false;
                }
            }

        }
    }
}
