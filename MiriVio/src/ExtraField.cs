/*
 * Holds a list of category entries, each an ID and a display name, and converts it between
 * in-memory, binary-serialized, database and display forms. CateItem is one entry, and WSCateField
 * owns the list together with a modify flag. Both types use ISerializable with fixed key strings.
 * The database form is each ID followed by "@#". FromDBString restores IDs only, so ToString looks
 * names up again in the global category list and does not use the stored Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Forms;

namespace MiriVio
{
    /// <summary>
    /// Serialized through GetObjectData and the matching constructor, so the two must use the same
    /// key strings.
    /// </summary>
    [Serializable]
    public class CateItem : ISerializable
    {
        private string m_Name;
        private string m_ID;       

        /// <summary>
        /// for serilize
        /// </summary>
        /// <param name="info"></param>
        /// <param name="sc"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            // These keys are what the deserializing constructor reads back. Renaming them breaks
            // loading of data already serialized.
            info.AddValue("CateItem.m_Name", m_Name);
            info.AddValue("CateItem.m_ID", m_ID);
        }
        /// <summary>
        /// for deserilize
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ctxt"></param>
        public CateItem(SerializationInfo info, StreamingContext ctxt)
        {
            m_Name = (String)info.GetValue("CateItem.m_Name", typeof(string));
            m_ID = (String)info.GetValue("CateItem.m_ID", typeof(string));
        }
        public CateItem()
        {
        }
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        public string ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        /// <summary>
        /// Returns the name, which stays null for items built only from an ID, for example by
        /// FromDBString.
        /// </summary>
        public override string ToString()
        {
            return m_Name;
        }
    }

    /// <summary>
    /// class for erp category field
    /// </summary>
    [Serializable]
    public class WSCateField : ISerializable
    {
        /// <summary>
        /// Created empty by the default constructor and replaced by the deserialized list, so all
        /// members assume it is non-null.
        /// </summary>
        private List<CateItem> m_rList;
        /// <summary>
        /// Starts as true for a new instance and is restored from serialized data otherwise.
        /// </summary>
        private bool m_bNeedToModify;        

        #region ISerializable

        /// <summary>
        /// for serilize
        /// </summary>
        /// <param name="info"></param>
        /// <param name="sc"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("WSCateField.m_bNeedToModify", m_bNeedToModify);
            // The list is stored as a whole, and each CateItem in it goes through its own
            // GetObjectData.
            info.AddValue("WSCateField.m_rList", m_rList);
        }
        /// <summary>
        /// 清除掉空属性
        /// </summary>
        public void RemoveEmpty()
        {
            int iTotal = m_rList.Count;
            // Walks backwards so that RemoveAt does not shift the items not yet visited. An item
            // goes only when both its ID and its Name are null or empty.
            for (int i = iTotal - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(m_rList[i].ID) && string.IsNullOrEmpty(m_rList[i].Name))
                {
                    m_rList.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// for deserilize
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ctxt"></param>
        public WSCateField(SerializationInfo info, StreamingContext ctxt)
        {
            // Reads the same keys GetObjectData wrote, and the casts must match the stored types.
            m_bNeedToModify = (Boolean)info.GetValue("WSCateField.m_bNeedToModify", typeof(Boolean));
            m_rList = (List<CateItem>)info.GetValue("WSCateField.m_rList", typeof(List<CateItem>));
        }
        #endregion
        /// <summary>
        /// indicate if items need to modify
        /// </summary>
        public bool IsNeedToModify
        {
            get
            {
                return m_bNeedToModify;
            }
            set
            {
                m_bNeedToModify = value;
            }
        }
        /// <summary>
        /// constructor
        /// </summary>
        public WSCateField()
        {
            m_bNeedToModify = true;
            m_rList = new List<CateItem>();
        }        
        /// <summary>
        /// item count
        /// </summary>
        public int Count { get { return m_rList.Count; } }
        /// <summary>
        /// get the item with index: nIdx. 
        /// retrun null if nIdx out of range
        /// </summary>
        public CateItem this[int nIdx]
        {
            get
            {
                // Out-of-range indexes give null instead of throwing, so callers must check the
                // result.
                if (nIdx < 0 || nIdx >= this.Count) { return null; }
                return m_rList[nIdx];
            }
        }

        /// <summary>
        /// add category
        /// </summary>
        /// <param name="strID"></param>
        /// <param name="strName"></param>
        public void AddCate(string strID, string strName = "")
        {
            // No duplicate check is made, so the same ID can be added more than once.
            CateItem item = new CateItem();
            item.ID = strID;
            item.Name = strName;
            m_rList.Add(item);
        }

        /// <summary>
        /// Remove categories with the specified ID
        /// </summary>
        /// <param name="CateID"></param>
        public void RemoveCate(string CateID)
        {
            int iTotal = m_rList.Count;
            // Loops backwards and removes every item whose ID equals CateID, so duplicates all go.
            for (int i = iTotal - 1; i >= 0; i--)
            {
                if (m_rList[i].ID == CateID)
                {
                    m_rList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// remove Uinfiled Category;
        /// </summary>
        public void RemoveUnfiledCate()
        {
            int iTotal = m_rList.Count;
            for (int i = iTotal - 1; i >= 0; i--)
            {
                // The ID is 18 formatted as ten uppercase hex digits, giving "0000000012". The
                // match is an exact string comparison.
                if (m_rList[i].ID == string.Format("{0:X10}", 18UL))  // unfiled category
                {
                    m_rList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Does a linear search of the global local-category list and returns the first matching
        /// name. It returns null when the list is null or no ID matches.
        /// </summary>
        public static string CategoryIDToName(string strCateID)
        {
            // get category xlist
            List<CategoryX> listCategory = XGlobalStorage.GetGlobalX().vLocalCategoryX;
            if (null != listCategory)
            {
                // search
                foreach (CategoryX category in listCategory)
                {
                    if (category.CategoryID == strCateID)
                    {
                        // found
                        return category.CategoryName;
                    }
                }
            }

            // not found
            return null;
        }

        public string ToText()
        {
            // Builds the category field label, ": ", then the stored names joined with ";". For
            // example, the names "A" and "B" give "label: A;B". A null name adds nothing.
            string result = XGlobalStorage.GetGlobalX().DisplayCard.FieldName(WCFieldID.CategoryID, true) + ": ";
            for (int i = 0; i < this.Count; i++)
            {
                if (i != this.Count - 1)
                {
                    result += m_rList[i].Name + ";";
                }
                else
                {
                    result += m_rList[i].Name;
                }
            }
            return result;
        }
        /// <summary>
        /// clear the item list
        /// </summary>
        public void RemoveAll()
        {
            m_rList.Clear();            
        }
        /// <summary>
        /// remove one item with idx nIdx
        /// </summary>
        /// <param name="nIdx"></param>
        public void RemoveItem(int nIdx)
        {
            if (nIdx < 0 || nIdx >= this.Count) { return; }
            m_rList.Remove(m_rList[nIdx]);
        }

        /// <summary>
        /// To string for UI display
        /// </summary>
        /// <returns></returns>
        public string ToNameString()
        {
            // Returns "" for an empty list. Otherwise each item with a non-null ID adds its Name
            // plus "@#", so the result keeps a trailing separator.
            if (null == m_rList || m_rList.Count == 0) { return ""; }
            string strAll = "";
            foreach (CateItem item in m_rList)
            {
                if (item.ID == null)
                {
                    continue;
                }
                strAll += item.Name + "@#";
            }
            return strAll;
        }

        /// <summary>
        /// To string for DB operation
        /// </summary>
        /// <returns></returns>
        public string ToDBString()
        {
            // Each non-null ID is followed by "@#". For example, the IDs "12" and "34" give
            // "12@#34@#", and an empty list gives "".
            if (null == m_rList) { return ""; }
            string strAll = "";
            foreach (CateItem item in m_rList)
            {
                if (item.ID != null)
                {
                    strAll += item.ID + "@#";
                }
            }
            return strAll;
        }

        public void FromDBString(string strIDs)
        {
            // A null or empty input returns early and leaves the current items in place. Only
            // non-empty input clears and reloads the list.
            if (strIDs == null)
            {
                return;
            }
            if (strIDs.Length == 0)
            {
                return;
            }

            // 剔除
            m_rList.Clear();

            // 获得
            string[] sArray = strIDs.Split(new string[] { "@#" }, StringSplitOptions.None);
            foreach (string i in sArray)
            {
                // Splitting "12@#34@#" yields "12", "34" and a trailing "". Empty pieces are
                // skipped, and only IDs are set, with names left null.
                if (i.Length > 0)
                {
                    CateItem item = new CateItem();
                    item.ID = i;
                    m_rList.Add(item);
                }
            }
        }

        public override string ToString()
        {
            if (null == m_rList) { return ""; }
            string strAll = "";
            foreach (CateItem item in m_rList)
            {
                // Resolves each ID through the global category list. IDs with no name found are
                // left out, and the names found are joined with ";" and no leading separator.
                string strCat = CategoryIDToName(item.ID);
                if (!string.IsNullOrEmpty(strCat))
                {
                    if (!string.IsNullOrEmpty(strAll))
                    {
                        strAll += ";" + strCat;
                    }
                    else
                    {
                        strAll = strCat;
                    }
                }
            }
            return strAll;
        }

        /// <summary>
        /// 去格式化(针对格式化过的数据库字符串进行去格式化,返回String数组)
        /// </summary>
        /// <param name="strDBString"></param>
        /// <returns></returns>
        public static string[] UnFormatDBString(string strDBString)
        {
            // strDBString must not be null. Pieces are counted first so the result array is sized
            // exactly.
            string[] sArray = strDBString.Split(new string[] { "@#" }, StringSplitOptions.None);
            int count = 0;
            foreach (string i in sArray)
            {
                if (!string.IsNullOrEmpty(i))
                {
                    count++;
                }
            }

            // With no non-empty pieces, for example "" or "@#@#", the method returns null instead
            // of an empty array.
            if (count > 0)
            {
                string[] destArray = new string[count];
                int idy = 0;
                foreach (string i in sArray)
                {
                    if (!string.IsNullOrEmpty(i))
                    {
                        destArray[idy] = i;
                        idy++;
                    }
                }
                return destArray;
            }
            return null;
        }

        /// <summary>
        /// Returns true on the first item whose ID equals CateID by ordinal string equality.
        /// </summary>
        public bool Contains(string CateID)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (m_rList[i].ID == CateID)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
