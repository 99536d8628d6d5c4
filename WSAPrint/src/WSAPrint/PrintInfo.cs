/*
 * Holds print-preview state (the current page, the total page count and two zoom flags) and
 * exposes events for page, total-page and template changes. Setting the properties raises no
 * events, so callers must invoke the matching Notify method themselves, and each Notify method
 * fires its event only when a handler is attached.
 */
using System.Windows;

namespace WSAPrint
{
    public class PrintInfo
    {
        private uint m_CurrentPage;
        private uint m_TotalPage;

        public event EventPrintPageChange OnPrintPageChange;
        public event EventPrintTotalPageChange OnPrintTotalPageChange;
        public event EventTemplateChange OnTemplateChange;

        public PrintInfo()
        {
            // Both zoom directions start enabled.
            IsZoomInEnable = true;
            IsZoomOutEnable = true;
        }
        /// <summary>
        /// 目前顯示頁數
        /// </summary>
        public uint CurrentPage
        {
            get
            {
                return m_CurrentPage;
            }

            set
            {
                // For a uint the lower bound always holds, so only values above TotalPage are
                // rejected, and silently: with TotalPage 5, assigning 7 keeps the old page.
                if (value >= 0 && value <= m_TotalPage)
                {
                    m_CurrentPage = value;
                }
            }
        }

        public bool IsZoomInEnable { get; set; }



        public bool IsZoomOutEnable { get; set; }


        public string PageInfo
        {
            get
            {
                // Produces text such as "3/10"; a fresh instance shows "0/0".
                return this.CurrentPage.ToString() + "/" + this.TotalPage.ToString();
            }
        }
        /// <summary>
        /// 總頁數
        /// </summary>
        public uint TotalPage
        {
            get
            {
                return m_TotalPage;
            }

            set
            {
                // CurrentPage is not re-clamped here, so lowering the total can leave CurrentPage
                // above it.
                m_TotalPage = value;
            }
        }



        public void NotifyPrintPageChange(uint iPage)
        {
            // The null check lets this be called with no subscribers without throwing.
            if (OnPrintPageChange != null)
            {
                OnPrintPageChange(this, iPage);
            }
        }

        public void NotifyPrintTotalPageChange(uint iTotalPage)
        {
            if (OnPrintTotalPageChange != null)
            {
                OnPrintTotalPageChange(this, iTotalPage);
            }
        }

        public void NotifyTemplateChange()
        {
            if (OnTemplateChange != null)
            {
                OnTemplateChange();
            }
        }

    }
}
