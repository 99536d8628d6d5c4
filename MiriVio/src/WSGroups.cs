/*
 * Keeps an ordered list of groups with an optional size limit, where a negative limit means no
 * limit. Each group is cast to WSGroup, and fields are found by the sequence number that the field
 * ID carries, compared with each group's GetCurrSeq. Callers fill the list through Add, AddEmpty,
 * SetField, Update or the merge methods. Finial then renumbers groups from zero and drops empty
 * ones; Update calls it itself. The list and limit are written and read under matching keys for
 * serialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace MiriVio
{
    /// <summary>
    /// WSGroups
    /// </summary>
    [Serializable]
    public class WSGroups<T> : IEnumerable where T : ISerializable, new()
    {
        #region private
        /// <summary>
        /// Backing store for the groups, in list order; the index here is not necessarily the
        /// group's sequence number.
        /// </summary>
        private List<T> m_rList;
        /// <summary>
        /// Limit on the group count; any negative value turns off every size check below.
        /// </summary>
        private int m_nMaxCount = -1;
        #endregion

        #region ISerializable

        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            // These key strings must match the ones read in the deserialization constructor, or
            // restoring fails.
            info.AddValue("WSGroups.m_rList", m_rList);
            info.AddValue("WSGroups.m_nMaxCount", m_nMaxCount);
        }
        #endregion

        #region Construction

        /// <summary>
        /// constructor for DeSerialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ctxt"></param>
        public WSGroups(SerializationInfo info, StreamingContext ctxt)
        {
            // Reads back the two values written by GetObjectData, using the same keys.
            m_rList = (List<T>)info.GetValue("WSGroups.m_rList", typeof(List<T>));
            m_nMaxCount = (int)info.GetValue("WSGroups.m_nMaxCount", typeof(int));
        }
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="nMaxCount">最多能包含数据的组个数</param>
        public WSGroups(int nMaxCount)
        {
            // Starts empty; nMaxCount of -1 gives an unbounded collection.
            m_rList = new List<T>();
            m_nMaxCount = nMaxCount;
        }
        #endregion

        /// <summary>
        /// 保证取到。如果没有就增加
        /// </summary>
        /// <param name="nIdx"></param>
        /// <returns></returns>
        public T GetandInsert(int nIdx)
        {
            // Stays default(T) when the index is past the end and the collection is full.
            T rlt = default(T);
            if (nIdx >= Count)
            {
                // Only one group is appended, whatever the gap: with Count 2 and nIdx 5 the new
                // group lands at index 2 and that is what is returned.
                int nRet = AddEmpty();
                if (nRet >= 0)
                {
                    rlt = this[nRet];
                }
            }
            else
            {
                rlt = this[nIdx];
            }

            return rlt;
        }

        /// <summary>
        /// 增加一条记录, 返回存放的下标
        /// </summary>
        /// <param name="t"></param>
        /// <returns>-1 代表已满 </returns>
        public int Add(T t)
        {
            // Equality rather than IsFull is used, so a negative MaxCount never matches a Count
            // and never blocks the add; with MaxCount 3 and Count 3 it returns -1.
            if (MaxCount == Count) { return -1; }
            m_rList.Add(t);
            return m_rList.Count - 1;
        }

        /// <summary>
        /// 增加一个空的, 返回存放的下标
        /// </summary>
        /// <returns>-1 代表已满 </returns>
        public int AddEmpty()
        {
            if (MaxCount == Count) { return -1; }

            // The new() constraint lets an empty group be built here with no arguments.
            T t = new T();
            m_rList.Add(t);
            return m_rList.Count - 1;
        }

        /// <summary>
        /// Swaps two positions in place; both indexes must be within the list or List throws.
        /// </summary>
        public void Exchange(int iIdxSrc, int iIdxDest)
        {
            T tmp = m_rList[iIdxSrc];
            m_rList[iIdxSrc] = m_rList[iIdxDest];
            m_rList[iIdxDest] = tmp;
        }

        #region public properties

        public int MaxCount { get { return m_nMaxCount; } }
        /// <summary>
        /// 拥有的数据的组数
        /// </summary>
        public int Count { get { return m_rList.Count; } }

        /// <summary>
        /// 取得某一组的数据
        /// </summary>
        public T this[int nIdx]
        {
            get
            {
                // Indexes at or past Count return default(T) instead of throwing.
                if (nIdx < m_rList.Count)
                {
                    return m_rList[nIdx];
                }
                return default(T);
            }
        }
        #endregion

        #region public method
        
        /// <summary>
        /// 删除某一个类型的数据
        /// </summary>
        /// <param name="cs"></param>
        public void RemoveSideData(CARDSIDE cs)
        {
            // Walks backwards so RemoveAt does not shift the items still to be checked.
            for (int i = m_rList.Count - 1; i >= 0; i--)
            {
                T key = m_rList[i];
                WSGroup wsGroup = key as WSGroup;
                // Relies on every item casting to WSGroup.
                if (wsGroup.CardSide == cs)
                {
                    m_rList.RemoveAt(i);
                }
            }
        }

        public void Update(WSGroups<T> otherGroup)
        {
            // Pairs groups by list position, not by sequence number: existing positions are
            // updated in place, extra positions in otherGroup get a new empty group first.
            for (int i = 0; i < otherGroup.Count; i++)
            {
                if (i < Count)
                {
                    // 主键相同组
                    WSGroup srcGroup = this[i] as WSGroup;
                    WSGroup otherGroup2 = otherGroup[i] as WSGroup;
                    srcGroup.Update(otherGroup2);
                }
                else
                {
                    // 新组
                    int idx = this.AddEmpty();
                    WSGroup srcGroup = this[idx] as WSGroup;
                    WSGroup otherGroup2 = otherGroup[i] as WSGroup;
                    srcGroup.Update(otherGroup2);
                }
            }
            // Renumbers from zero and removes groups left empty by the update.
            Finial();
        }

        /// <summary>
        /// 以本集合为基础，合并
        /// </summary>
        /// 如果本集合满了，足够多的话，这里就会发生扔掉数据的情况。
        /// <param name="otherGroup">添加进来的数据</param>
        /// <param name="strFullField">返回的被扔掉的数据</param>
        public void MergeGroup(WSGroups<T> otherGroup, ref string strFullField)
        {
            // Each incoming group is added only if no existing group is Equal to it; duplicates
            // are skipped silently.
            foreach (T tItemOther in otherGroup.m_rList)
            {
                WSGroup wsOther = tItemOther as WSGroup;

                bool bSame = false;
                foreach (T tItem in m_rList)
                {
                    WSGroup ws = tItem as WSGroup;

                    if (ws.Equals(wsOther))
                    {
                        bSame = true;
                        break;
                    }
                }

                // When full, a new group is not added but its text is appended to strFullField on
                // a new line, so the caller can report what was dropped.
                if (IsFull && !bSame)
                {
                    strFullField += "\r\n" + wsOther.ToText();
                }
                else if (!bSame)
                {
                    // The added group is numbered with its position at the end of the list,
                    // keeping sequence numbers continuous from the current count.
                    wsOther.SetSeq(m_rList.Count);
                    m_rList.Add(tItemOther);
                }
            }
        }

        /// <summary>
        /// Same merge steps as MergeGroup: skip groups Equal to an existing one, append the rest
        /// numbered by list position, and record those that do not fit as text in strFullField.
        /// </summary>
        public void DuplicateMergeGroup(WSGroups<T> otherGroup, ref string strFullField)
        {
            foreach (T tItemOther in otherGroup.m_rList)
            {
                WSGroup wsOther = tItemOther as WSGroup;

                bool bSame = false;
                foreach (T tItem in m_rList)
                {
                    WSGroup ws = tItem as WSGroup;

                    if (ws.Equals(wsOther))
                    {
                        bSame = true;
                        break;
                    }
                }

                if (IsFull && !bSame)
                {
                    strFullField += "\r\n" + wsOther.ToText();
                }
                else if (!bSame)
                {
                    wsOther.SetSeq(m_rList.Count);
                    m_rList.Add(tItemOther);
                }
            }
        }
        /// <summary>
        /// 是否已经满了
        /// </summary>
        public bool IsFull
        {
            get
            {
                // MaxCount 5 with Count 5 is full; MaxCount -1 is never full.
                if (Count >= MaxCount && MaxCount >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 清理空组。重序号。
        /// </summary>
        public void Finial()
        {
            // 填充序号，最终从0开始
            for (int i = 0; i < m_rList.Count; i++)
            {
                WSGroup wsItem = m_rList[i] as WSGroup;

                // Each group takes its list index as its sequence before the emptiness check, so
                // numbering always follows the current position.
                wsItem.Finial(i);
                if (wsItem.IsEmpty(true))    // 清理空组
                {
                    m_rList.RemoveAt(i);
                    // Stepping back after RemoveAt makes the next group, now at this index, get
                    // this same sequence number.
                    i--;
                }
            }
        }

        /// <summary>
        /// 设置某一个Category里的某一个Field的值
        /// </summary>
        /// <param name="rField"></param>
        /// <returns></returns>
        public bool SetField(ref WSField rField)
        {
            WCFieldID fID = rField.GetID();
            WCFieldCateID cateID = WSField.GetCateID(fID);
            // The field ID carries both the category and the group sequence it belongs to.
            UInt16 uiSeq = WSField.GetFieldSeq(fID);

            bool bRet = false;
            // A sequence at or above the limit is rejected outright, e.g. seq 3 with MaxCount 3.
            if (uiSeq < this.MaxCount || this.MaxCount < 0)
            {
                // 获取组号
                bool bFoundSeq = false;
                // The loop does not stop at the first match: every group with this sequence
                // receives the field, and bRet reflects the last one.
                foreach (T tItem in m_rList)
                {
                    WSGroup ws = tItem as WSGroup;

                    if (ws.GetCurrSeq() == uiSeq)
                    {
                        bFoundSeq = true;
                        bRet = ws.SetField(cateID, ref rField);
                    }
                }

                // 猥琐的办法
                if (!bFoundSeq && !this.IsFull) // 产生一个新的组（包含了增加一个组的算法）
                {
                    // A fresh group is kept only when SetField on it succeeds, so a failed set
                    // adds nothing.
                    T newItem = new T();
                    WSGroup ws = newItem as WSGroup;

                    bRet = ws.SetField(cateID, ref rField);
                    if (bRet)
                    {
                        m_rList.Add(newItem);
                    }
                }
            }
            else
            {
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// 某一个categoryFiled 设置为Empty为止
        /// </summary>
        /// <param name="fID"></param>
        /// <returns></returns>
        public bool RemoveField(WCFieldID fID)
        {
            WCFieldCateID cateID = WSField.GetCateID(fID);
            UInt16 uiSeq = WSField.GetFieldSeq(fID);

            bool bRet = false;

            // 获取组号
            for (int i = m_rList.Count - 1; i >= 0; i--)
            {
                T tItem = m_rList[i];
                WSGroup ws = tItem as WSGroup;

                if (ws.GetCurrSeq() == uiSeq)
                {
                    bRet = ws.RemoveField(cateID);

                    // A group whose last field was removed is taken out of the list.
                    if (ws.Count == 0)
                    {
                        m_rList.Remove(tItem);
                    }
                    break;
                }
            }
            return bRet;
        }
        
        /// <summary>
        /// 清除所有数据
        /// </summary>
        public void Clear()
        {
            m_rList.Clear();
        }

        /// <summary>
        /// 取得Cate
        /// </summary>
        /// <param name="fID"></param>
        /// <returns></returns>
        public WSField GetField(WCFieldID fID)
        {
            WCFieldCateID cateID = WSField.GetCateID(fID);
            UInt16 uiSeq = WSField.GetFieldSeq(fID);

            // 获取组号
            foreach (T tItem in m_rList)
            {
                WSGroup ws = tItem as WSGroup;

                // Returns from the first group in list order with this sequence; null means no
                // group has it.
                if (ws.GetCurrSeq() == uiSeq)
                {
                    return ws[cateID];
                }
            }
            return null;
        }

        /// <summary>
        /// GetAllFieldID
        /// </summary>
        /// <param name="lFieldID"></param>
        public void GetAllFieldID(ref List<WCFieldID> lFieldID)
        {
            foreach (T tItem in m_rList)
            {
                WSGroup ws = tItem as WSGroup;
                // Each group appends its own field IDs, so the list gathers IDs from all groups in
                // order.
                ws.GetAllFieldID(ref lFieldID);
            }
        }
        #endregion

        #region others

        /// <summary>
        /// 转换为文本
        /// </summary>
        /// <returns></returns>
        public string ToText()
        {
            string strRet = "";
            foreach (T tItem in m_rList)
            {
                WSGroup ws = tItem as WSGroup;
                // Every group's text ends with a line break, including the last; an empty
                // collection gives an empty string.
                strRet += ws.ToText() + "\r\n";
            }
            return strRet;
        }

        public void Remove(int nIdx)
        {
            // An index at or past Count is ignored instead of throwing.
            if (nIdx < Count)
            {
                m_rList.RemoveAt(nIdx);
            }
        }
        #endregion

        #region IEnumerable 成员

        public IEnumerator GetEnumerator()
        {
            // Enumerates the live list, so changing the collection during a foreach makes List
            // throw.
            return ((IEnumerable)m_rList).GetEnumerator();
        }

        #endregion
    }
}
