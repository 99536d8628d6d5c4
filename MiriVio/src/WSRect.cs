/*
 * Stores a rectangle as four integer edges and serializes each edge under its own named key.
 */
using System;
using System.Runtime.Serialization;

namespace MiriVio
{
	[Serializable()]
	public class WSRect : ISerializable
	{
		public Int32 left;
		public Int32 top;
		public Int32 right;
		public Int32 bottom;

		////////////////////////////////////////////////////////////////////////////////
		// コンストラクタ
		////////////////////////////////////////////////////////////////////////////////
		public WSRect()
		{
			// A new rectangle starts with all four edges at zero.
			left = 0;
			top = 0;
			right = 0;
			bottom = 0;
		}

		public override string ToString()
		{
			// The edges are joined with no separators in the order left, right, top, bottom; for
			// example, left 1, top 2, right 3, bottom 4 gives "l=1r=3t=2b=4".
			return "l=" + left + "r=" + right + "t=" + top + "b=" + bottom;
		}

		////////////////////////////////////////////////////////////////////////////////
		// シリアライズ・デシリアライズ　を行うための実装
		////////////////////////////////////////////////////////////////////////////////
		// シリアライズ情報を取得する
		public void GetObjectData(SerializationInfo info, StreamingContext sc)
		{
			// These keys must stay the same as the ones read by the deserialization constructor.
			info.AddValue("WSRect.left", left);
			info.AddValue("WSRect.top", top);
			info.AddValue("WSRect.right", right);
			info.AddValue("WSRect.bottom", bottom);
		}
		////////////////////////////////////////////////////////////////////////////////
		// デシリアライズ時に使われるコンストラクタ
		////////////////////////////////////////////////////////////////////////////////
		public WSRect(SerializationInfo info, StreamingContext ctxt)
		{
			left = (Int32)info.GetValue("WSRect.left", typeof(Int32));
			top = (Int32)info.GetValue("WSRect.top", typeof(Int32));
			right = (Int32)info.GetValue("WSRect.right", typeof(Int32));
			bottom = (Int32)info.GetValue("WSRect.bottom", typeof(Int32));
		}

	}
}
