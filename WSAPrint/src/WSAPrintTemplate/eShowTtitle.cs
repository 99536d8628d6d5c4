#region USING
#endregion
namespace WSAPrintTemplate
{
    /// <summary>
    /// 定义列印内容的标题范围Enum
    /// </summary>
    public enum eShowTtitle
    {
        None,       //全部不显示
        OnePage,    //仅在第一页显示
        AllPage     //每页皆显示
    }
}
