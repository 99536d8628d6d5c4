/*
 * Text directions for print templates; Vertical is the default zero value.
 */
#region USING
#endregion
namespace WSAPrintTemplate
{
    /// <summary>
    /// 列印模板的文字显示方向。
    /// </summary>
    public enum eTextDirection
    {
        Vertical,
        Horizontal
    }
}
