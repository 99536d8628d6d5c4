/*
 * Base for workers whose run executes on one background thread that start creates on first use;
 * Abort only sets m_bAbort for subclasses to check.
 */
using System.Threading;

namespace WSACategory
{
    abstract class MyThread
    {       
        protected bool m_bAbort = false;
        Thread thread = null;
        public abstract void run();
       
        public void Abort()
        {
            if (thread != null)
            {
                m_bAbort = true;
            }
        }

        public bool IsAlive()
        {
            if (thread != null)
                return thread.IsAlive;
            else
                return false;
        }

        public void start()
        {
            if (thread == null)
                thread = new Thread(run);
            // A background thread does not keep the process alive once the foreground threads end.
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
