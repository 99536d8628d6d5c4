/*
 * Three collection helpers: a plain holder for index settings, and two observable collections
 * whose change events can be paused between BeginEdit and CommitEdit. CommitEdit sends one Reset
 * to listeners. WSCardCollection also keeps a dictionary from each card's CardID to its list
 * position. Add and AddRange skip cards whose ID is already present. Remove shifts the stored
 * positions, while RemoveWithoutIndex leaves them stale until CommitRemove rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MiriVio;
using System.Linq;

namespace WSBSystem
{
    public class IndexInfo
    {
        MiriVio.WSCard.IndexFiledSettingType m_IndexSettingType;
        MiriVio.WSCard.IndexMarkSign m_IndexMark;
        string m_szIndexKey;

        /// <summary>
        /// Stores all three values at once; the matching properties only read them back.
        /// </summary>
        public void SetInfo(MiriVio.WSCard.IndexFiledSettingType SettingInfo, MiriVio.WSCard.IndexMarkSign IndexMark, string szKey)
        {
            m_IndexSettingType = SettingInfo;
            m_IndexMark = IndexMark;
            m_szIndexKey = szKey;
        }
        public MiriVio.WSCard.IndexFiledSettingType SettingType { get { return m_IndexSettingType; } }
        public MiriVio.WSCard.IndexMarkSign MarkSign { get { return m_IndexMark; } }
        public string szIndexKey { get { return m_szIndexKey; } }
    }

    public class MyCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// While true, OnCollectionChanged drops every change event.
        /// </summary>
        bool _isInEditMode = false;

        public void BeginEdit()
        {
            _isInEditMode = true;
        }

        public void CommitEdit()
        {
            _isInEditMode = false;
            // Events dropped during edit mode are not replayed, so listeners get one Reset and
            // must re-read the whole list.
            this.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }
        public void Add(T obj)
        {
            lock (this)
            {
                base.Add(obj);
            }
        }

        public void Clear()
        {
            lock (this)
            {
                base.Clear();
            }
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!_isInEditMode)
            {
                base.OnCollectionChanged(e);
            }
        }
    }

    public class WSCardCollection : ObservableCollection<WSCard>
    {
        /// <summary>
        /// Duplicate IDs are skipped, both against cards already stored and within the input
        /// itself.
        /// </summary>
        public void AddRange(IEnumerable<WSCard> collection)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            lock (this)
            {
                foreach (var item in collection)
                {
                    if (!dtID.Keys.Contains(item.CardID))
                    {
                        base.Add(item);
                        // The new position equals the dictionary count because the dictionary and
                        // the list grow together, so the count is the index the card just got.
                        dtID.Add(item.CardID, dtID.Keys.Count);
                    }
                }
            }
            // Any per-item Add events have already been raised (unless in edit mode), and this
            // Reset follows them.
            this.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }

        public void Add(WSCard obj)
        {
            lock (this)
            {
                if (!dtID.ContainsKey(obj.CardID))
                {
                    base.Add(obj);
                    dtID.Add(obj.CardID, dtID.Keys.Count);
                }
            }
        }

        public void Clear()
        {
            lock (this)
            {
                base.Clear();
                dtID.Clear();
            }
        }

        /// <summary>
        /// Lookup is by CardID, so the card at the stored position is removed even if obj is
        /// another instance with the same ID.
        /// </summary>
        public bool Remove(WSCard obj)
        {
            lock (this)
            {
                if (obj != null && dtID.ContainsKey(obj.CardID))
                {
                    int index = dtID[obj.CardID];
                    dtID.Remove(obj.CardID);
                    // Positions after the removed one move down by one: with A→0, B→1, C→2,
                    // removing B leaves A→0, C→1.
                    for (int i = 0; i < dtID.Keys.Count; i++)
                    {
                        if (dtID[dtID.Keys.ElementAt(i)] > index)
                            dtID[dtID.Keys.ElementAt(i)] = dtID[dtID.Keys.ElementAt(i)] - 1;
                    }
                    // base.Remove removes the first item equal to the card at that position.
                    return base.Remove(base[index]);
                }
                return false;
            }
        }

        private bool needCommitRemove = false;
        /// <summary>
        /// Only the list changes here, so dtID positions stay stale until CommitRemove; ID lookups
        /// before that can point at wrong cards.
        /// </summary>
        public bool RemoveWithoutIndex(WSCard obj)
        {
            lock (this)
            {
                bool removed = base.Remove(obj);
                // The OR keeps the flag set across several removals, even if a later call fails.
                needCommitRemove |= removed;
                return removed;
            }
        }

        public void CommitRemove()
        {
            lock (this)
            {
                if (needCommitRemove)
                {
                    dtID.Clear();
                    // Rebuilds every entry from current list order.
                    for (int i = 0; i < Count; i++)
                    {
                        dtID.Add(this[i].CardID, i);
                    }
                    needCommitRemove = false;
                }
            }
        }

        /// <summary>
        /// Tests by CardID, not by reference.
        /// </summary>
        public bool Contains(WSCard obj)
        {
            if (obj == null) return false;
            return dtID.Keys.Contains(obj.CardID);
        }

        public new WSCard this[int index]
        {
            get
            {
                return base[index];
            }
            // Dictionary.Add throws if the new card's CardID is already mapped to another
            // position.
            set
            {
                lock (this)
                {
                    dtID.Remove(base[index].CardID);
                    base[index] = value;
                    dtID.Add(base[index].CardID, index);
                }
            }
        }

        public bool ReplaceByID(WSCard obj)
        {
            lock (this)
            {
                if (obj != null && dtID.Keys.Contains(obj.CardID))
                {
                    int index = dtID[obj.CardID];
                    // Goes through the indexer above, so the ID entry is removed and re-added at
                    // the same position.
                    this[index] = obj;
                    return true;
                }
                return false;
            }
        }
        private bool _isInEditMode = false;
        /// <summary>
        /// CardID to list position; kept in step with the list by every method except
        /// RemoveWithoutIndex.
        /// </summary>
        private Dictionary<string, int> dtID = new Dictionary<string, int>();


        public WSCard GetByID(string cardID)
        {
            if (dtID.Keys.Contains(cardID))
                return this[dtID[cardID]];
            return null;
        }

        /// <summary>
        /// Returns -1 when the ID is not stored.
        /// </summary>
        public int GetIndexByID(string cardID)
        {
            if (dtID.ContainsKey(cardID))
                return dtID[cardID];
            else
                return -1;
        }

        public void BeginEdit()
        {
            _isInEditMode = true;
        }

        public void CommitEdit()
        {
            _isInEditMode = false;
            this.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!_isInEditMode)
            {
                base.OnCollectionChanged(e);
            }
        }
    }
}
