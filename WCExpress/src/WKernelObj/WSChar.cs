/*
 * WSRect holds four integer edges, all zero by default, and serializes them under fixed keys that
 * its deserialization constructor reads back. WSChar pairs a candidate string with such a
 * rectangle.
 */
using System;
using System.Runtime.Serialization;

namespace WKernelObj
{
    [Serializable]
    public class WSRect : ISerializable
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public WSRect()
        {
            left = 0;
            top = 0;
            right = 0;
            bottom = 0;
        }

        public override string ToString()
        {
            // Fields are not separated, and right comes before top: left 1, top 2, right 3, bottom
            // 4 gives "l=1r=3t=2b=4".
            return "l=" + left.ToString() + "r=" + right.ToString() + "t=" + top.ToString() + "b=" + bottom.ToString();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("WSRect.left", left);
            info.AddValue("WSRect.top", top);
            info.AddValue("WSRect.right", right);
            info.AddValue("WSRect.bottom", bottom);
        }

        public WSRect(System.Runtime.Serialization.SerializationInfo info, StreamingContext ctxt)
        {
            left = (int)info.GetValue("WSRect.left", typeof(int));
            top = (int)info.GetValue("WSRect.top", typeof(int));
            right = (int)info.GetValue("WSRect.right", typeof(int));
            bottom = (int)info.GetValue("WSRect.bottom", typeof(int));
        }

    }

    public class WSChar
    {
        public string m_strCand;
        /// <summary>
        /// Both fields stay null after the parameterless constructor, so m_rect must be assigned
        /// before its edges are read.
        /// </summary>
        public WSRect m_rect;

        public WSChar()
        {
        }


    }
}
