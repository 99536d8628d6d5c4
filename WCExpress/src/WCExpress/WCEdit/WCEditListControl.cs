/*
 * Declares callback delegate signatures and an enum naming edit panels, each paired with a close
 * value.
 */
using System.Windows;
using System.Windows.Controls;
using MiriVio;
using System.Windows.Threading;

namespace WCExpress.WCEdit
{
    public delegate void SetFirstItemDelegate(WCFieldID destID, WCFieldID srcID);
    public delegate WCEditOutlookData GetOutlookDataControlDelegate();
    public delegate WCEditNotUseData GetNotUseDataControlDelegate();
    public delegate void SetFieldPositionDelegate(FieldControl field);
    public delegate void SetCleanRectDelegate();

    /// <summary>
    /// Each panel is followed by its _Close member, so panels take 0, 2, 4 and 6 and each close
    /// value is its panel plus 1.
    /// </summary>
    public enum FieldControl { WCEditOutlookData, WCEditOutlookData_Close, 
        WCEditNotUseData, WCEditNotUseData_Close,
        WCEditPersonalData, WCEditPersonalData_Close,
        WCEditRemark, WCEditRemark_Close
    }
}
