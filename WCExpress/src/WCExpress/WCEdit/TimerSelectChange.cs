/*
 * Defers a card-selection-changed notification onto the dispatcher. Start queues a zero-interval
 * tick. The tick stops the timer and passes the system's current RecogedCard to the event object's
 * NotifyCardSelectedChange.
 */
using System.Windows.Threading;
using System;
using WMSystem;

namespace WCExpress.WCEdit
{
    public class TimerSelectChange
    {
        private DispatcherTimer m_dispatcherTimer = new DispatcherTimer();

        public TimerSelectChange()
        {
            m_dispatcherTimer = new DispatcherTimer();
            m_dispatcherTimer.Interval = TimeSpan.FromMilliseconds(0);
            m_dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so that each Start produces a single notification.
            m_dispatcherTimer.Stop();
            
            // No notification is sent while the system or its global object is missing.
            if (WSystem.GetSystem() != null && WSystem.GetSystem().GetGlobalObj()!=null)
            {
                WSystem.GetSystem().GetEvent().NotifyCardSelectedChange(sender, WSystem.GetSystem().RecogedCard);
            }
        }

        public void Stop()
        {
            m_dispatcherTimer.Stop();
        }

        public void Start()
        {
            m_dispatcherTimer.Start();
        }
    }
}
