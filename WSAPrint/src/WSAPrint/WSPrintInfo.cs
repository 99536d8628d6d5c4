#region USING
using WSABaseUI;
using WSAPrintTemplate;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Printing;
#endregion
namespace WSAPrint
{
    /// <summary>
    /// 列印委派事件定义
    /// </summary>
    //总页数变更通知委派
    public delegate void EventPrintTotalPageChange(object sender, uint iTotal);
    //页面变更通知委派
    public delegate void EventPrintPageChange(object sender, uint iPage);
    //列印模板变更通知委派
    public delegate void EventPrintTemplateChange(object sender, PrintTemplateChangeEventArgs e);
    //模板变更通知委派
    public delegate void EventTemplateChange();
}
