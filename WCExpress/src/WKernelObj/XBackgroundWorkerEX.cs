/*
 * Extends BackgroundWorker with a cooperative pause and a recorded cancel reason. The work loop
 * calls CheckPause, which blocks after Pause(true) and polls every 55 ms until Pause(false).
 * CancelAsync(object) stores the reason and then requests cancellation.
 */
using System.ComponentModel;

namespace WKernelObj
{//擴展BackgroundWorker類
    public class XBackgroundWorkerEX : BackgroundWorker
    {
        private bool m_bPause; 
        public object CancelCase { get; set; }  //記錄異步操作被取消的原因
        public bool IsRealCancel { get; set; }

        /// <summary>
        /// 暫停
        /// </summary>
        /// <param name="bPause"></param>
        public void Pause(bool bPause) 
        {
            m_bPause = bPause;
        }
        /// <summary>  
        /// 檢測什麼時候能暫停  
        /// </summary>  
        public bool IsPause() 
        { 
            return m_bPause;
        }
        /// <summary>  
        /// 所有要暫停的地方  
        /// </summary>  
        public void CheckPause() 
        {
            // While the worker is paused this loop does not look at cancellation, so a cancel
            // request only takes effect after Pause(false).
            while (this.IsPause()) 
            {
                System.Threading.Thread.Sleep(55);
            } 
        }
        public void CancelAsync(object objCancelcase)
        {
            CancelCase = objCancelcase;
            CancelAsync();
        }
    }
}
