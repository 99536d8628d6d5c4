namespace WSAPrintTemplate
{
    /// <summary>
    /// 列印型录的页码可被显示的类型
    /// </summary>
    public enum ePageType
    {
        None,
        CurrentPage,        //仅有当前页数显示。
        CurrentAndTotalPage //以当前页数/总页数显示。
    }
}
