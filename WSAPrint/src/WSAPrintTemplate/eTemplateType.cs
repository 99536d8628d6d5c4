#region USING
using System.Collections.Generic;
#endregion
namespace WSAPrintTemplate
{
    /// <summary>
    /// 列印型录的版面型态
    /// </summary>
    public enum eTemplateType
    {
        None,
        Label,    //Label-Like的格式
        List,     //清单型的格式。
    }
}
