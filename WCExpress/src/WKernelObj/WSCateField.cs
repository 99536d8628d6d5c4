/*
 * Keeps a serializable list of CateItem ID and name pairs, together with a flag that starts true
 * for new instances and that callers may read or reset. ToNameString joins the names of items
 * whose ID is not null, and RemoveEmpty drops items whose ID and Name are both null or empty.
 * Out-of-range indexes return null on read and are ignored on removal.
 */
using System;
using System.Collections.Generic;
using static WKernelObj.XGlobalStorage;
using System.Runtime.Serialization;

namespace WKernelObj
{
	[Serializable]
	public class WSCateField : ISerializable
	{
		List<CateItem> m_rList;
		bool m_bNeedToModify;

		#region reproduction
		public void GetObjectData(SerializationInfo info, StreamingContext sc)
		{
			// These keys must match the ones read by the serialization constructor.
			info.AddValue("WSCateField.m_bNeedToModify", m_bNeedToModify); 
			info.AddValue("WSCateField.m_rList", m_rList);
		}
		public void RemoveEmpty()
		{
			for (int i = m_rList.Count - 1; i >= 0; i--)
			{
				// An item is removed only when both its ID and Name are null or empty; either one
				// alone keeps it.
				if( (string.IsNullOrEmpty(m_rList[i].ID)) &&(string.IsNullOrEmpty(m_rList[i].Name)))
				{
					m_rList.RemoveAt(i);
				}
			}
		}
		public WSCateField(SerializationInfo info, StreamingContext ctxt)
		{
			m_bNeedToModify = (bool)info.GetValue("WSCateField.m_bNeedToModify", typeof(bool));
			m_rList = (List<CateItem>)info.GetValue("WSCateField.m_rList", typeof(List<CateItem>));
		}
		#endregion
		public bool IsNeedToModify
		{
			get { return m_bNeedToModify; }
			set { m_bNeedToModify = value; }
		}
		public WSCateField()
		{
			m_bNeedToModify = true; 
            m_rList = new List<CateItem>();
		}
		public int Count
		{
			get { return m_rList.Count; }
		}
		public CateItem this[int nIdx]
		{
			get
			{
				if (nIdx < 0 || nIdx >= Count)
				{
					return null;
				}
				return m_rList[nIdx];
			}
		}
		public void AddCate(string strID, string strName)
		{
			CateItem ci = new CateItem();
			ci.ID = strID;
			ci.Name = strName;
			m_rList.Add(ci);
		}
		public void RemoveAll()
		{
			m_rList.Clear();
		}
		public void RemoveItem(int nIdx)
		{
			if (nIdx < 0 || nIdx >= Count)
			{
				return;
			}
			m_rList.Remove(m_rList[nIdx]);
		}
        /// <summary>
        /// Each name is followed by "@#". Items ("1","Work"), (null,"X") and ("2","Home") give
        /// "Work@#Home@#". Only a null ID is skipped, so an item with an empty-string ID still
        /// contributes.
        /// </summary>
        public string ToNameString()
        {
            if (m_rList == null || m_rList.Count == 0)
            {
                return "";
            }
            string strResult = "";
            foreach (CateItem ci in m_rList)
            {
                if (ci.ID == null)
                {
                    continue;
                }
                strResult = strResult + ci.Name + "@#";

            }
            return strResult;

        }
		public override string ToString()
		{
			return "";
		}
	}

}
