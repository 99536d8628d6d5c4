#region USING
using WSAPrintTemplate;
using System.Windows.Controls;
using System.Windows;
#endregion
namespace WSAPrint
{
    /// <summary>
    /// 枚举委派列印范围
    /// </summary>
    public enum Sel_Range { SEL_ALL,SEL_CATEGORY, SEL_CURRENT };
}
