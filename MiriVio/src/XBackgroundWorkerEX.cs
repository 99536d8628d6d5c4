using System.ComponentModel;

namespace MiriVio
{
    /// <summary>
    /// .net 2.0没有BackgroundWorker.CancelAsync(object objCancelcase)
    /// 这个函数可以传入用户自定义输入。
    /// </summary>
    public class XBackgroundWorkerEX : BackgroundWorker
    {
        public object CancelCase { get; set; }

        /// <summary>
        /// 是否为真正的取消
        /// </summary>
        public bool IsRealCancel { get; set; }

        /// <summary>
        /// 来自于UI程序的取消请求
        /// </summary>
        /// <param name="objCancelcase"></param>
        public void CancelAsync(object objCancelcase)
        {
            CancelCase = objCancelcase;
            base.CancelAsync();
        }
        /// <summary>
        /// 工作线程检测到IsPause，就循环等待；做到暂停功能
        /// </summary>
        public void CheckPause()
        {
            while (IsPause())
            {
                System.Threading.Thread.Sleep(55);
            }
        }

        private bool m_bPause;
        /// <summary>
        /// 检查是否处于Pause状态
        /// </summary>
        /// <returns></returns>
        public bool IsPause()
        {
            return m_bPause;
        }

        /// <summary>
        /// 设置暂停请求
        /// </summary>
        /// <param name="bPause"></param>
        public void Pause(bool bPause)
        {
            m_bPause = bPause;
        }
    }

}
