/*
 * Holds one character position's candidate string together with the rectangle it was read from.
 */
namespace MiriVio
{
	////////////////////////////////////////////////////////////////////////////////
	public class WSChar
	{
		public string m_strCand;      // 候補文字列 ("xyz" 候補０、１、２)
		public WSRect m_rect;							// 座標の合ったバイナリインフォ

		public WSChar()
		{
		}
	}
}
