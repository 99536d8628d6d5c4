/*
 * Sources a print template item can take its content from; FieldValue is the default.
 */
#region USING
#endregion
namespace WSAPrintTemplate
{
    /// <summary>
    /// 列印模板的项目来源
    /// </summary>
    public enum eItemSrc
    {
        FieldValue,
        FieldTitle,
        Custom,
        PageIndex
    }
}
