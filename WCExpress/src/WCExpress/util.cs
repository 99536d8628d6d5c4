using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;


namespace WCExpress
{
    /// <summary>
    /// Holds a process-wide auto-run flag in a static field that starts false.
    /// </summary>
    class Util
    {
        static bool g_bIsAutoRun = false;
        /// <summary>
        /// Every caller reads and writes the same static flag.
        /// </summary>
        public static void SetAutoRun(bool bIsAutoRun)
        {
            g_bIsAutoRun = bIsAutoRun;
        }

        public static bool GetAutoRun()
        {
            return g_bIsAutoRun;
        }
    }
}
