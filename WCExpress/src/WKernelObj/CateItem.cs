/*
 * Holds a category's name and ID as two strings and lets them round-trip through .NET custom
 * serialization. GetObjectData writes both under fixed keys, and the matching constructor reads
 * them back under the same keys. ToString returns only the name, so a list bound to these items
 * shows names.
 */
using System;
using System.Runtime.Serialization;

namespace WKernelObj
{
    [Serializable()]
    public class CateItem : ISerializable
    {
        /************************************************
             *  Two properties - Category Name, Category ID
            *************************************************/
        private string m_Name;
        private string m_ID;

        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("CateItem.m_Name", m_Name);
            info.AddValue("CateItem.m_ID", m_ID);
        }

        /// <summary>
        /// The key strings here must stay identical to those in GetObjectData, because a mismatch
        /// makes GetValue throw when saved data is read.
        /// </summary>
        public CateItem(SerializationInfo info, StreamingContext ctxt)
        {
            m_Name = (String)info.GetValue("CateItem.m_Name", typeof(string));
            m_ID = (String)info.GetValue("CateItem.m_ID", typeof(string));
        }

        public CateItem()
        {
        }

        /// <summary>Gets or sets the group contact's Name</summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>Gets or sets the group contact's ID</summary>
        public string ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public override string ToString()
        {
            return m_Name;
        }
    }

}
