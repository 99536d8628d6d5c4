/*
 * Image formats for template pictures, with None as the default zero value.
 */
#region USING
#endregion
namespace WSAPrintTemplate
{
    /// <summary>
    /// 列印模板的图片显示格式
    /// </summary>
    public enum eImageFormat
    {
        None,
        JPG,
        PNG,
        BMP,
        TIF
    }
}
