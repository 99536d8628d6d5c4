/*
 * Holds a serializable, size-limited list of items, each handled as a WSGroup and located by its
 * current sequence. SetField, GetField and RemoveField split a field ID into a category and a
 * group sequence, then act on the matching group; SetField creates a new group when none matches.
 * A negative MaxCount means no limit. Finial drops groups that became empty and renumbers the rest
 * by list position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static WKernelObj.XGlobalStorage;
using System.Runtime.Serialization;

namespace WKernelObj
{
	[Serializable]
	public class WSGroups<T> where T: ISerializable, new()
	{
		List<T> m_rList;
		int m_nMaxCount = -1;

		#region reproduction
		/// <summary>
		/// The serialization constructor reads these fixed keys back, so renaming one breaks
		/// restoring saved data.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext sc)
		{
			info.AddValue("WSGroups.m_rList", m_rList);
			info.AddValue("WSGroups.m_nMaxCount", m_nMaxCount);
		}
		public WSGroups(SerializationInfo info, StreamingContext ctxt)
		{
			m_rList = (List<T>)info.GetValue("WSGroups.m_rList", typeof(List<T>));
			m_nMaxCount = (int)info.GetValue("WSGroups.m_nMaxCount", typeof(int));
		}
		#endregion
		public WSGroups(int nMaxCount)
		{
			m_rList = new List<T>();
			m_nMaxCount = nMaxCount;
		}
		/// <summary>
		/// Any index at or past the end appends exactly one empty item. For example, with Count 2
		/// and nIdx 5 the new item lands at index 2. The result is default when the list is full.
		/// </summary>
		public T GetandInsert(int nIdx )
		{
			T t = default(T);
			if (nIdx >= Count)
			{
				int nNewSeq = AddEmpty();
				if (nNewSeq >= 0)
				{
					t = this[nNewSeq];
				}
			}
			else
			{
				t = this[nIdx];
			}
			return t;
		}
		public int Add(T t)
		{
			// A negative MaxCount never equals Count, so the list is unbounded.
			if (MaxCount == Count)
			{
				return -1;
			}
			m_rList.Add(t);
			return m_rList.Count - 1;
		}
		public int AddEmpty()
		{
			if (MaxCount == Count)
			{
				return -1;
			}
			T t = new T();
			m_rList.Add(t);
			return m_rList.Count - 1;
		}

		public void Exchange(int iIdxSrc, int iIdxDest)
		{
			T tSrc = m_rList[iIdxSrc];
			m_rList[iIdxSrc] = m_rList[iIdxDest];
			m_rList[iIdxDest] = tSrc;
		}
		#region properties
		//properties
		public int MaxCount { get { return m_nMaxCount; } }
		public int Count { get { return m_rList.Count; } }
		public T this[int nIdx]
		{
			get
			{
				if (nIdx < m_rList.Count)
				{
					return m_rList[nIdx];
				}
				return default(T);
			}
		}
		#endregion
		#region general function
		public void RemoveSideData(CARDSIDE cs)
		{
			// Walks backward so RemoveAt does not shift items that have not been visited yet.
			for (int i = m_rList.Count - 1; i >= 0; i--)
			{
				WSGroup wsg = m_rList[i] as WSGroup;
				if (wsg.CardSide == cs)
				{
					m_rList.RemoveAt(i);
				}
			}
		}
		/// <summary>
		/// Pairs groups by index, appending empty groups for extra items in otherGroup. Local
		/// groups beyond otherGroup.Count are kept, and Finial then prunes and renumbers.
		/// </summary>
		public void Update(WSGroups<T> otherGroup )
		{
            for (int idx = 0; idx < otherGroup.Count; idx++)
            {
                if (idx < Count)
                {
                    WSGroup wsgNI = this[idx] as WSGroup;
                    WSGroup wsgI = otherGroup[idx] as WSGroup;
                    wsgNI.Update(wsgI);
                }
                else
                {
                    int nNew = AddEmpty();
                    WSGroup wsgNI = this[nNew] as WSGroup;
                    WSGroup wsgI = otherGroup[idx] as WSGroup;
                    wsgNI.Update(wsgI);
                }
            }
            Finial();
		}

		/// <summary>
		/// Unequal groups get the next sequence and are appended. Once full, each rejected group's
		/// text is added to strFullField on a new line instead.
		/// </summary>
		public void MergeGroup(WSGroups<T> otherGroup, ref string strFullField)
		{
			foreach( T t in otherGroup.m_rList )
			{
				WSGroup wsg = t as WSGroup; 
				bool bSame = false;
				foreach( T tx in m_rList)
				{ 
					WSGroup wsg1 = tx as WSGroup;
					if( wsg1.Equals(wsg))
					{
						bSame = true;
						break;
					}
				}
				if( IsFull && !bSame )
				{
					strFullField += "\r\n" + wsg.ToText();
				}
				else if( !bSame )
				{
					wsg.SetSeq(m_rList.Count);
					m_rList.Add(t);
				}
			}
		}


		public bool IsFull
		{
			get
			{
                // With MaxCount 3 and Count 3 the list is full; with MaxCount -1 it never is.
                if (Count < MaxCount || MaxCount<0 )
                {
                    return false;
                }
                return true;
			}
		}
		public void Finial()
	    {
			for (int i = m_rList.Count - 1; i >= 0; i--)
            {
				WSGroup wsd = m_rList[i] as WSGroup;
				wsd.Finial(i);
				if (wsd.IsEmpty(true))
				{ 
					m_rList.RemoveAt(i);
				}
			}
			// Renumbers the remaining groups 0 to Count-1 so no gaps are left after removals.
			for (int i = 0; i < m_rList.Count; i++)
			{
				(m_rList[i] as WSGroup).SetSeq(i);
			}
	    }
       
        /// <summary>
        /// A non-negative MaxCount rejects sequences at or above it. Every group with a matching
        /// sequence receives the field. A new group is kept only if it accepts the field.
        /// </summary>
        public bool SetField(ref WSField rField )
		{
			WCFieldID fid = rField.GetID();
			WCFieldCateID  nidc = WSField.GetCateID( fid );
			ushort ids = WSField.GetFieldSeq(fid);
			bool bRes = false;
			if (ids < MaxCount || MaxCount < 0)
			{
				bool bFound = false;
				foreach( var t in m_rList )
				{
					WSGroup wsg = t as WSGroup;
					if( wsg.GetCurrSeq() == ids )
					{
						
						bFound = true;
						bRes = wsg.SetField(nidc, ref rField);
					}
				}
				if (!bFound && !IsFull)
				{
					T t2 = new T();
					bRes = (t2 as WSGroup).SetField(nidc, ref rField);
					if (bRes)
					{
						m_rList.Add(t2);
					}
				}
			}else
			{
				bRes = false;
			}
			return bRes;
		}
		/// <summary>
		/// Searches from the end and stops at the first group with a matching sequence. That group
		/// is dropped once it has no fields left.
		/// </summary>
		public bool RemoveField( WCFieldID fID)
		{
			WCFieldCateID nidc = WSField.GetCateID(fID);
			ushort ids = WSField.GetFieldSeq(fID);
			bool bRes = false;
			for (int nIdx = m_rList.Count-1; nIdx>=0; nIdx--)
			{
				T t = m_rList[nIdx];
				WSGroup wsg = t as WSGroup;
				if (wsg.GetCurrSeq() == ids)
				{

					bRes = wsg.RemoveField(nidc);
					if (wsg.Count == 0)
					{
						m_rList.Remove(t);
					}
					break;
				}
			}
			return bRes;
		}
		public void Clear()
		{
			m_rList.Clear();
		}
		/// <summary>
		/// Returns null when no group's sequence matches.
		/// </summary>
		public WSField GetField(WCFieldID fID)
		{
			WCFieldCateID nidc = WSField.GetCateID(fID);
			ushort ids = WSField.GetFieldSeq(fID);
			foreach (var t in m_rList)
			{
				WSGroup wsg = t as WSGroup;
				if (wsg.GetCurrSeq() == ids)
				{
					return (wsg)[nidc ];
				}
			}
			return null;
		}
		public void GetAllFieldID(ref List<WCFieldID> lFieldID)
		{
			foreach (var t in m_rList)
			{
				(t as WSGroup).GetAllFieldID(ref lFieldID);
			}
		}
		#endregion
		public string ToText()
		{
			string strRes = "";
			foreach (var t in m_rList)
			{
				WSGroup wsg = t as WSGroup;
				strRes += wsg.ToText() + "\r\n";
			}
			return strRes;
		}
		public void Remove(int nIdx) //不处理ID
		{
			if (nIdx < Count)
			{
				m_rList.RemoveAt( nIdx );
			}
		}
	}

}
