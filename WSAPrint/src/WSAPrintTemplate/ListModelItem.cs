/*
 * Holds one column of a list layout: a width plus a title item and a content item, each of which
 * must be a WordItem or an ImageItem. Clone makes a deep copy by sending the object through a
 * BinaryFormatter in memory. The SerializationInfo constructor and GetObjectData read and write
 * the same three keys.
 */
using System.Runtime.Serialization.Formatters.Binary;
using WSAPrintTemplate;
using System;
using System.Runtime.Serialization;

using System.Windows.Controls;

namespace WSAPrintTemplate
{
    [System.Serializable]
    public class ListModelItem
    {
        private uint m_uWidth;
        private object m_ContentItem = null;
        private object m_TitleItem = null;

        /// <summary>
        /// Keys must match those written in GetObjectData exactly, including the WordItem prefix,
        /// or GetValue throws SerializationException.
        /// </summary>
        public ListModelItem(SerializationInfo info, StreamingContext ctxt)
        {
            m_uWidth = (uint)info.GetValue("WordItem.m_Width", typeof(uint));
            m_TitleItem = info.GetValue("WordItem.m_TitleItem", typeof(Object));
            m_ContentItem = info.GetValue("WordItem.m_ContentItem", typeof(Object));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("WordItem.m_Width", m_uWidth);
            info.AddValue("WordItem.m_TitleItem", m_TitleItem);
            info.AddValue("WordItem.m_ContentItem", m_ContentItem);
        }
        /// <summary>
        /// 克隆此项对象..
        /// </summary>
        /// <returns>ListModelItem 成功; null,失败</returns>
        public ListModelItem Clone()
        {
            //不可序列化直接返回NULL
            if (typeof(ListModelItem).IsSerializable)
            {
                // The round trip copies the whole object graph, so the title and content items
                // must be serializable too; an exception thrown while serializing is not caught
                // here and reaches the caller.
                BinaryFormatter formatter = new BinaryFormatter();
                System.IO.Stream objStream = new System.IO.MemoryStream();
                using (objStream)
                {
                    formatter.Serialize(objStream, this);
                    objStream.Seek(0, System.IO.SeekOrigin.Begin);
                    try
                    {
                        // A failed deserialization yields null instead of an exception, so callers
                        // must check the result.
                        ListModelItem o = (ListModelItem)formatter.Deserialize(objStream);
                        objStream.Close();
                        return o;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        public ListModelItem()
        {
        }

        public object ContentItem
        {
            get
            {
                return m_ContentItem;
            }
            set
            {
                // Only an exact WordItem or ImageItem runtime type is stored; any other value,
                // subclasses included, is ignored without notice, and null throws from GetType.
                if (value.GetType() == typeof(WordItem) || value.GetType() == typeof(ImageItem))
                    m_ContentItem = value;
            }
        }
        public object TitleItem
        {
            get
            {
                return m_TitleItem;
            }
            set
            {
                if (value.GetType() == typeof(WordItem) || value.GetType() == typeof(ImageItem))
                    m_TitleItem = value;
            }
        }
        public uint Width
        {
            get { return m_uWidth; }
            set { m_uWidth = value; }
        }
    }
}
