using System;
using WSAPrintTemplate;

namespace WSAPrint
{
    /// <summary>
    /// 列印模板變更事件的參數: 被選到的模板
    /// </summary>
    public class PrintTemplateChangeEventArgs : EventArgs
    {
        public TempalteInfo info;
    }

    /// <summary>
    /// 列印模組內部的事件
    /// </summary>
    public class WSPrintEvent
    {
        public event EventPrintTemplateChange OnPrintTemplateChange;

        public void NotifyPrintTemplateChange(PrintTemplateChangeEventArgs e)
        {
            if (OnPrintTemplateChange != null)
            {
                OnPrintTemplateChange(this, e);
            }
        }

        /// <summary>
        /// A template was imported, deleted or renamed: the template tree is built again.
        /// </summary>
        public event EventHandler OnTemplateListChange;

        public void NotifyTemplateListChange()
        {
            if (OnTemplateListChange != null)
            {
                OnTemplateListChange(this, EventArgs.Empty);
            }
        }
    }
}
