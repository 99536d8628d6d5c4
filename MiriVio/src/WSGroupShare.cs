/*
 * Keeps a serializable list of WSField entries tagged with a SHARE_GROUP and limited by a maximum
 * count, where a negative maximum means no limit. Add, SetField and SetFieldString refuse to grow
 * the list once IsFull is true. MergeGroup adds another group's fields by comparing database
 * strings, while Update matches fields by ID. Both finish with Finial, which sorts the list, drops
 * empty fields and renumbers each field within its run of categories. GetObjectData and the
 * serialization constructor must use the same three keys.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace MiriVio
{
	[Serializable]
	public class WSGroupShare: ISerializable
	{
		SHARE_GROUP m_sg;
		List<WSField> m_rField;
		int m_nMaxCount;

		/// <summary>
		/// Each field's text is followed by CRLF, so an empty list yields an empty string.
		/// </summary>
		public string ToText()
		{
			string strResult = "";
			foreach( WSField ws in m_rField)
			{
				strResult += ws.ToText() + "\r\n";
			}
			return strResult;
		}
		public void ClearEmpty()
		{
			// Walks backwards so that removing an entry does not shift the indexes still to be
			// visited.
			for (int i = m_rField.Count - 1; i >= 0; i--)
			{
				if (m_rField[i].IsEmpty(true))
				{
					m_rField.RemoveAt(i);
				}
			}
		}
		/// <summary>
		/// The number of fields already in the category becomes the next sequence, so three
		/// existing fields give sequence 3. A category holding 16 or more fields yields NULLFIELD
		/// instead.
		/// </summary>
		public WCFieldID GetNewID(WCFieldCateID nCate)
		{
			int n2 = 0;
			foreach( WSField ws in m_rField)
			{
				if( ws.GetCateID() == nCate)
				{
					n2++;
				}
			}
			if( n2 >= 16)
			{
				return WCFieldID.NULLFIELD;
			}
			return WSField.GetFieldID(nCate, n2);
		}
		/// <summary>
		/// Adds the other group's fields whose value this group lacks; with bSameCateOnly a value
		/// counts as present only in the same category. Fields past MaxCount go to strFullField.
		/// </summary>
		public void MergeGroup( WSGroupShare otherWsgs, ref string strFullField, bool bSameCateOnly = false)
		{
			foreach (WSField ws in otherWsgs.m_rField)
			{ 
				bool bSame = false;
				foreach( WSField r in m_rField)
				{
					if( r.ToDBString() == ws.ToDBString() && (!bSameCateOnly || r.GetCateID() == ws.GetCateID()) )
					{
						bSame = true;
						break;
					}
				}
				if( !bSame )
				{
					// The sequence is set before the field is appended, so the field takes the
					// next free slot in its category rather than keeping the slot it had in the
					// other group.
					ws.SetSeq(WSField.GetFieldSeq(GetNewID(ws.GetCateID())));
					m_rField.Add(ws);
				}
			}
			// Finial runs before trimming, so empty fields are dropped and do not take a place
			// within MaxCount.
			Finial();
			// With MaxCount 5 and 7 fields after merging, the list is sorted by
			// WSFieldSortByIDSeq. Fields 5 and 6 are then appended to strFullField, each preceded
			// by CRLF, and removed from the end. A final default sort restores the usual order.
			if( m_rField.Count > MaxCount )
			{
				WSFieldSortByIDSeq ws = new WSFieldSortByIDSeq();
				m_rField.Sort(ws);
				for( int i= m_nMaxCount; i < m_rField.Count; i++ )
				{
					strFullField += "\r\n"+m_rField[i].ToText();
				}
				for (int i = m_rField.Count - 1; i >= m_nMaxCount; i--)
				{
					m_rField.RemoveAt(i);
				}
				m_rField.Sort();
			}
		}



		/// <summary>
		/// After sorting and removing empty fields, numbers the fields 0, 1, 2 and so on within
		/// each run of consecutive equal category IDs, restarting at 0 when the category changes.
		/// Categories A, A, B therefore get 0, 1, 0.
		/// </summary>
		public void Finial() //在Sort之后能正确处理。
		{
			m_rField.Sort();
			ClearEmpty();
			WCFieldCateID nOldID = WCFieldCateID.NULL;
			int nIdx = 0;
			foreach (WSField ws in m_rField)
			{
				if (ws.GetCateID() != nOldID)
				{
					nOldID = ws.GetCateID();
					nIdx = 0;
				}
				ws.Finial(nIdx);
				nIdx++;
			}
		}
		/// <summary>
		/// A full group ignores the field without any signal; use SetField when the caller needs to
		/// know.
		/// </summary>
		public void Add(WSField aField)
		{
			if (!IsFull)
			{
				m_rField.Add(aField);
			}
		}

		public int GetCountInSameCate(WCFieldCateID nCate)
		{
			int nCount = 0;
			for (int i = m_rField.Count - 1; i >= 0; i--)
			{
				if (m_rField[i].GetCateID() == nCate)
				{
					nCount++;
				}
			}
			return nCount;
		}


		#region 通用函数
		/// <summary>
		/// Fields without bin info are always kept; only those whose bin info is on the given side
		/// are removed.
		/// </summary>
		public void RemoveSideData(CARDSIDE cs)
		{
			for (int i = m_rField.Count - 1; i >= 0; i--)
			{
				if (m_rField[i].GetBinInfo() != null && m_rField[i].GetBinInfo().Side == cs)
				{
					m_rField.RemoveAt(i);
				}
			}
		}
		//reproduction
		public void GetObjectData(SerializationInfo info, StreamingContext sc)
		{
			// These keys must match the ones read by the serialization constructor below.
			info.AddValue("WSGroupShare.m_sg", m_sg);
			info.AddValue("WSGroupShare.m_nMaxCount", m_nMaxCount);
			info.AddValue("WSGroupShare.m_rField", m_rField);
		}
		public WSGroupShare(SerializationInfo info, StreamingContext ctxt)
		{
			m_sg = (SHARE_GROUP)info.GetValue("WSGroupShare.m_sg", typeof(SHARE_GROUP));
			m_nMaxCount = (int)info.GetValue("WSGroupShare.m_nMaxCount", typeof(int));
			m_rField = (List<WSField>)info.GetValue("WSGroupShare.m_rField", typeof(List<WSField>));
		}
		public WSGroupShare(SHARE_GROUP sg, SHARE_GROUP_MAX_COUNT nMaxCount)
		{
			// The SHARE_GROUP_MAX_COUNT enum value becomes the cap that IsFull tests.
			m_nMaxCount = (int)nMaxCount;
			m_sg = sg;
			m_rField = new List<WSField>();
		}
		/// <summary>
		/// Returns the first field with the given ID, or null when there is none.
		/// </summary>
		public WSField GetField(WCFieldID fID)
		{
			int nidx = 0;
			foreach (WSField aItem in m_rField)
			{
				if (aItem.GetID() == fID)
				{
					return m_rField[nidx];
				}
				nidx++;
			}
			return null;
		}
		/// <summary>
		/// A field whose ID already exists updates that field in place. Other fields are appended
		/// only while the group is not full, and the rest are dropped.
		/// </summary>
		public void Update(WSGroupShare otherws)
		{
			foreach (WSField wsField in otherws.m_rField)
			{
				WSField wsFieldx = GetField(wsField.GetID());
				if (wsFieldx != null)
				{
					wsFieldx.Update(wsField);
				}else if( !IsFull )
				{
					m_rField.Add(wsField);
				}
			}
			Finial();
		}
		public bool RemoveField(WCFieldID fID)
		{
			// Scans from the end, so only the last field with a matching ID is removed.
			for (int i = m_rField.Count - 1; i >= 0; i--)
			{
				if (m_rField[i].GetID() == fID)
				{
					m_rField.RemoveAt(i);
					return true;
				}
			}
			return false;
		}
		public bool RemoveAt(int nIdx)
		{
			// An index past the end returns false without changing the list.
			if (nIdx >= Count)
			{
				return false;
			}
			m_rField.RemoveAt(nIdx);
			return true;
		}
		public void GetAllFieldID(ref List<WCFieldID> lFieldID)
		{
			foreach (WSField aItem in m_rField)
			{
				lFieldID.Add(aItem.GetID());
			}
		}
		public void ClearField()
		{
			m_rField.Clear();
		}
		#endregion
		#region properties
		public int MaxCount { get { return m_nMaxCount; } }
		public bool IsFull
		{
			get
			{
				// A negative cap means the group never counts as full.
				if (MaxCount < 0)
				{
					return false;
				}
				if (Count >= MaxCount)
				{
					return true;
				}
				return false;
			}
		}
		public int Count
		{
			get { return m_rField.Count; }
		}
		public WSField this[int nIdx]
		{
			get
			{
				// An out-of-range index returns null on read, and a write to such an index is
				// ignored.
				if (nIdx >= m_rField.Count || nIdx < 0)
				{
					return null;
				}
				return m_rField[nIdx];
			}
			set
			{
				if (nIdx < m_rField.Count && nIdx >= 0)
				{
					m_rField[nIdx] = value;
				}
			}
		}
		#endregion
		#region general function

		/// <summary>
		/// Overwrites the value of the first field with this ID. Otherwise a new field is created
		/// while there is room, and false is returned only when the field is absent and the group
		/// is full.
		/// </summary>
		public bool SetFieldString(WCFieldID fid, string strValue)
		{

			int nIdx = 0;
			foreach (WSField si in m_rField)
			{
				if (si.GetID() == fid)
				{
					si.SetValue(strValue);
					return true;
				}
				nIdx++;
			}
			if (!IsFull)
			{
				WSField aField1 = new WSField(fid);
				aField1.SetValue(strValue);
				m_rField.Add(aField1);
			}
			else
			{
				return false;
			}
			return true;

		}
		public bool SetField(ref WSField rField)
		{
			WCFieldID fid = rField.GetID();
			int nIdx = 0;
			foreach (WSField si in m_rField)
			{
				if (si.GetID() == fid)
				{
					// The existing field is replaced by removing it and appending the new one,
					// which moves it to the end. The immediate return means the loop never
					// continues over the changed list.
					m_rField.Remove(si);
					m_rField.Add(rField);
					return true;
				}
				nIdx++;

			}
			if (!IsFull)
			{
				m_rField.Add(rField);
			}
			else
			{
				return false;
			}
			return true;
		}
		#endregion
	}
}
