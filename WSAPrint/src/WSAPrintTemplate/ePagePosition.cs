/*
 * Page number positions; Down is the default zero value, followed by four corner positions.
 */
#region USING
#endregion
namespace WSAPrintTemplate
{
    /// <summary>
    /// 列印页码的显示位置
    /// </summary>
    public enum ePagePosition
    {
        Down,
        LeftDown,
        RightDown,
        LeftUp,
        RightUp
    }
}
