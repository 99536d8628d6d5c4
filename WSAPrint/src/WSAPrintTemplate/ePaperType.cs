/*
 * Paper sizes, each with a vertical and a horizontal orientation, plus Custom for a user-defined
 * size; A4_Vertical is the default.
 */
#region USING
#endregion
namespace WSAPrintTemplate
{
    /// <summary>
    /// 定义纸张方向的形状Enum
    /// </summary>
    public enum ePaperType
    {
        A4_Vertical,
        A4_Horizontal,
        Letter_Vertical,
        Letter_Horizontal,
        B5_Vertical,
        B5_Horizontal,
        Custom//自订尺寸.
    }
}
