/*
 * Keeps a serializable list of WSField entries with an optional cap, where -1 means unbounded, and
 * an optional base category. When the base category is set, the list holds a single category. In
 * that mode Add, SetField and SetFieldString reject fields of other categories and match fields by
 * sequence. Otherwise fields are matched by their full ID. MergeGroup and Update bring in another
 * list's fields, and Update ends with Finial, which sorts and renumbers fields within each
 * category run.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace MiriVio
{
	[Serializable]
	public class WSMultiField : ISerializable
	{
		/// <summary>
		/// A negative value means no limit; see IsFull.
		/// </summary>
		int m_nMaxCount = -1;
		List<WSField> m_rList = new List<WSField>();
		/// <summary>
		/// A value other than WCFieldCateID.NULL restricts the list to that category, while
		/// MergeGroup tests this field against 0.
		/// </summary>
		WCFieldCateID m_nBaseCate;


        #region general function

        public void MergeGroup( WSMultiField otherGroup, ref string strFullField )
        {
            // Without a base category, a field whose ID is absent is renumbered to the next free
            // sequence of its category and appended. A present field whose ID is Note gets the
            // incoming text appended after CRLF, and other present fields are left as they are.
            if (m_nBaseCate == 0)
            { 
                foreach (WSField ws in otherGroup.m_rList)
                {
                    WSField wsx = GetField(ws.GetID());
                    if (wsx == null)
                    {
                        WCFieldCateID nCate = ws.GetCateID();
                        ws.SetSeq( WSField.GetFieldSeq( GetNewID(ws.GetCateID())) );
                        m_rList.Add(ws);
                    }
                    else if( wsx.GetID() == WCFieldID.Note )
                    {
                        string s = wsx.ToString() + "\r\n" + ws.ToString();
                        wsx.SetValue(s);
                    }
                }
            }
            else
            {
                // With a cap, only the first MaxCount minus Count incoming fields are taken. For
                // MaxCount 4, Count 3 and three incoming fields, only the first is added. A list
                // already at or over the cap gets none.
                if (MaxCount >= 0)
                {
                    int nRes = MaxCount - m_rList.Count;
                    for (int i = 0; i < otherGroup.m_rList.Count; i++)
                    {
                        if (i < nRes)
                        {
                            m_rList.Add(otherGroup[i]);
                        }
                    }

                }
                else
                {
                    foreach (WSField ws in otherGroup.m_rList)
                    {
                        m_rList.Add(ws);
                    }
                }
            }
        }
		public void ClearEmpty()
		{
			for (int i = m_rList.Count - 1; i >= 0; i--)
			{
				// Walks backwards so that removals do not skip entries.
				if (m_rList[i].IsEmpty(false))
				{
					m_rList.RemoveAt(i);
				}
			}
		}
		public WCFieldID GetNewID(WCFieldCateID nCate)
		{
			// With a base category every field shares it, so Count itself is the next sequence. A
			// different category throws, and 16 or more fields yield NULLFIELD.
			if (m_nBaseCate != WCFieldCateID.NULL)
			{
				if (m_nBaseCate != nCate)
				{
					throw new System.Exception("cate id not match");
				}
				if (Count >= 16)
				{
					return WCFieldID.NULLFIELD;
				}
				return WSField.GetFieldID(nCate, Count);
			}
			int n2 = 0;
			foreach (WSField ws in m_rList)
			{
				if (ws.GetCateID() == nCate)
				{
					n2++;
				}
			}
			if (n2 >= 16)
			{
				return WCFieldID.NULLFIELD;
			}
			return WSField.GetFieldID(nCate, n2);
		}
		#endregion
		#region reproduction
		public void GetObjectData(SerializationInfo info, StreamingContext sc)
		{
			// These keys must match the ones read by the serialization constructor.
			info.AddValue("WSMultiField.m_nMaxCount", m_nMaxCount);
			info.AddValue("WSMultiField.m_nBaseCate", m_nBaseCate); 
			info.AddValue("WSMultiField.m_rList", m_rList);
		}

        /// <summary>
        /// Incoming fields whose category is in rSkipCate or whose FieldID is in rSkipField are
        /// ignored. Matching IDs update the existing field in place, and other fields are appended
        /// without a cap check before Finial renumbers the list.
        /// </summary>
        public void Update(WSMultiField otherws, List<WCFieldCateID> rSkipCate = null, List<WCFieldID> rSkipField = null )
		{
			foreach (WSField wsField in otherws.m_rList)
			{
                if (rSkipCate != null)
                {
                    bool bskip = false;
                    foreach ( WCFieldCateID nc in rSkipCate)
                    {
                        if( wsField.GetCateID() == nc)
                        { 
                            bskip = true;
                            break;
                        }
                    }
                    if (bskip)
                    {
                        continue;
                    }
                }
                if (rSkipField != null)
                {
                    bool bskip = false;
                    foreach (WCFieldID nc in rSkipField)
                    {
                        if (wsField.FieldID == nc)
                        {
                            bskip = true;
                            break;
                        }
                    }
                    if (bskip)
                    {
                        continue;
                    }
                }
				WSField wsFieldx = GetField(wsField.GetID());
                if (wsFieldx != null)
                {
                    wsFieldx.Update(wsField); 
                }
                else
                {
                    m_rList.Add(wsField);
                }
			}
            Finial();
		}


		public WSMultiField(SerializationInfo info, StreamingContext ctxt)
		{
			m_nMaxCount = (int)info.GetValue("WSMultiField.m_nMaxCount", typeof(int));
			m_nBaseCate = (WCFieldCateID)info.GetValue("WSMultiField.m_nBaseCate", typeof(WCFieldCateID));
			m_rList = (List<WSField>)info.GetValue("WSMultiField.m_rList", typeof(List<WSField>));
		}
		#endregion
		#region constructor
		public WSMultiField(int nMaxCount)
		{
			// The base category keeps its default value, so it is only set through the
			// two-argument constructor or deserialization.
			m_nMaxCount = nMaxCount;
		}
		public WSMultiField(int nMaxCount, WCFieldCateID nCateID)
		{
			m_nMaxCount = nMaxCount;
			m_nBaseCate = nCateID;
		}
		#endregion

		public void RemoveSideData(CARDSIDE cs)
		{
			// Walks backwards and drops fields whose bin info is on the given side, while fields
			// without bin info stay.
			for (int i = m_rList.Count - 1; i >= 0; i--)
			{
				WSField wsf = m_rList[i];
                if (wsf.GetBinInfo() != null && wsf.GetBinInfo().Side == cs)
                {
                    m_rList.Remove(wsf);
                }
			}
		}
		public bool IsFull
		{
			get
			{
                // The list is full once Count reaches a non-negative MaxCount, so a MaxCount of 0
                // makes it full from the start.
                if (Count < MaxCount || MaxCount < 0)
                {
                    return false;
                }
                return true;
			}
		}
		public void Finial()//在Sort之后正确处理
	    {   
			// Unlike the WSGroupShare version, this does not remove empty fields before
			// renumbering within each category run.
			m_rList.Sort();
			WCFieldCateID nOldID = WCFieldCateID.NULL;
			int nIdx = 0;
			foreach (WSField ws in m_rList)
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
		#region properties
		//properties
		public int MaxCount { get { return m_nMaxCount; } }
		public int Count { get { return m_rList.Count; } }
		public WSField this[int nIdx]
		{
			get
			{
				// Reading is not range-checked, so a bad index throws from List; writing past the
				// end is ignored.
				return m_rList[nIdx];
			}
			set
			{
				if (m_rList.Count > nIdx)
				{
					m_rList[nIdx] = value;
				}
			}
		}
		#endregion
		#region general function


		public bool SetFieldString(WCFieldCateID nCateID, int nSeq, string strValue)
		{
			// Builds the field ID from the category and sequence, then applies the ID-based
			// overload.
			return SetFieldString( WSField.GetFieldID( nCateID, nSeq ),strValue );
		}
		public bool Add( WSField rField )
		{
			// With a base category, a field of another category or a full list returns false;
			// without one, only a full list does.
			if (m_nBaseCate != WCFieldCateID.NULL)
			{
				if (rField.GetCateID() == m_nBaseCate)
				{
					if (!IsFull)
					{
						m_rList.Add(rField);
					}else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				if (!IsFull)
				{
					m_rList.Add(rField);
				}
				else
				{
					return false;
				}
			}
			return true;
		}
		public bool SetFieldString(WCFieldID fid, string strValue)
		{
			if (m_nBaseCate != WCFieldCateID.NULL)
			{
				// With a base category, the existing field is found by the sequence encoded in fid
				// rather than by the whole ID, and an ID from another category is rejected.
				if (WSField.GetCateID(fid) == m_nBaseCate)
				{
					foreach (WSField si2 in m_rList)
					{
                        if (si2.GetSeq() == WSField.GetFieldSeq(fid))
                        {
							si2.SetValue(strValue);
							return true;
						}
					}
					if (!IsFull )
					{
						WSField aField1 = new WSField(fid);
						aField1.SetValue(strValue);
						m_rList.Add(aField1);
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				foreach (WSField si2 in m_rList)
				{
					if (si2.GetID() == fid)
					{
						si2.SetValue(strValue);
						return true;
					}
				}
				if (!IsFull )
				{
					WSField aField1 = new WSField(fid);
					aField1.SetValue(strValue);
					m_rList.Add(aField1);
				}
				else
				{
					return false;
				}
			}
			return true;

		}
		public bool SetField( ref WSField rField )
		{
			if (m_nBaseCate != WCFieldCateID.NULL)
			{
				if (rField.GetCateID() == m_nBaseCate)
				{
                    // Only the last field with the same sequence is removed. Because removal comes
                    // before the fullness check, replacing an existing field in a full list
                    // succeeds.
                    for( int i= m_rList.Count-1; i>=0 ; i-- )
                    {
                        WSField wsr = m_rList[i];
                        if( wsr.GetSeq() == rField.GetSeq())
                        {
                            m_rList.Remove(wsr);
                            break;
                        }
                    }
					if (!IsFull )
					{
						m_rList.Add(rField);
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				// Without a base category, every field with the same ID is removed before the new
				// one is appended.
				for (int i = m_rList.Count-1; i>= 0; i--)
				{
					if (m_rList[i].GetID() == rField.GetID())
					{
						m_rList.RemoveAt(i);
					}
				}
				if (!IsFull)
				{
					m_rList.Add(rField);
				}
				else
				{
					return false;
				}
			}
			return true;
		}
		public bool RemoveField( WCFieldID fid )
		{
            // Scans from the end and removes only the last field with this ID.
            for( int i=m_rList.Count-1; i>=0; i-- )
            {
                WSField wsr = m_rList[i];
                if( wsr.GetID() == fid )
                {
                    m_rList.Remove(wsr);
                    return true;
                }
            }
			return false;
		}
		public WSField GetField(WCFieldID fID)
		{
            // Returns the first field with the given ID, or null when there is none.
            foreach( WSField si in m_rList)
            {
				if (si.GetID() == fID)
				{
					return si;
				}
			}
            return null;
		}
		public void Clear(List<WCFieldCateID> rSkipCate = null, List<WCFieldID> rSkipField = null)
		{
			// With no skip lists everything is cleared. Otherwise fields whose category is in
			// rSkipCate or whose FieldID is in rSkipField are kept and all others are removed.
			if (rSkipCate == null && rSkipField == null)
			{
				m_rList.Clear();
				return;
            }
            for (int i = m_rList.Count - 1; i >= 0; i--)
            {
                bool bR = true;
                if (rSkipCate != null)
                {
                    foreach (WCFieldCateID si1 in rSkipCate)
                    {
                        if (m_rList[i].GetCateID() == si1)
                        {
                            bR = false;
                            break;
                        }
                    }
                }
                if (rSkipField != null)
                {
                    foreach (WCFieldID si1 in rSkipField)
                    {
                        if (m_rList[i].FieldID == si1)
                        {
                            bR = false;
                            break;
                        }
                    }
                }
                if (bR)
				{
					m_rList.RemoveAt(i);
				}
			}
		}
		public void GetAllField(ref List<WCFieldID> lFieldID)
		{
			// Appends to the caller's list without clearing it first.
			foreach ( WSField ws in m_rList)
			{
				lFieldID.Add(ws.GetID());
			}
		}
		#endregion
		public void RemoveAt(int nIdx)
		{
			// An out-of-range index is ignored.
			if (nIdx >= 0 && nIdx < Count)
			{
				m_rList.RemoveAt(nIdx);
			}
		}
		public string ToText()
		{
			return "";
		}
	}

}
