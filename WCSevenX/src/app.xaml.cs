/*
 * Startup passes three checks in order: enough free disk space in roaming AppData for logging, no
 * marker file left by an unfinished installation, and no other running instance, found through a
 * named mutex. A failed check ends the process at once. The first two show a message first; the
 * duplicate instance exits without one. Only when all checks pass does base.OnStartup run. OnExit
 * releases the mutex that this instance owns.
 */
using System;
using System.IO;
using System.Windows;
using WSBGlobal;
using WSBSystem;
using WSBUtility;

namespace WCSevenX
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Owned only by the first instance. A duplicate sets it back to null so that OnExit never
        /// calls ReleaseMutex on a mutex this process does not own.
        /// </summary>
        System.Threading.Mutex _instanceMutex = null;
        private int SW_MAXIMIZE = 3;

        /// <summary>
        /// ReleaseMutex must run on the thread that took the mutex; OnStartup and OnExit both run
        /// on the application's UI thread.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            if (_instanceMutex != null)
                _instanceMutex.ReleaseMutex();

            base.OnExit(e);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            string strAppLogToFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (false == WSSystem.CheckDiskFreeSpace(strAppLogToFolder))
            {
                MessageBox.Show("No enough disk space for logging.");

                // Shutdown only schedules the exit, so Kill follows to stop this method from going
                // on to the next checks.
                Application.Current.Shutdown(1);
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }

            if (this.IsSystemNeedReboot())
            {
                WSProduct wsProduct = new WSProduct(null);
                string strMessage = null;

                // Falls back to a fixed English message when the product fails to initialise or
                // returns no text.
                if (wsProduct.Initial())
                {
                    strMessage = wsProduct.GetNeedToRebootMsg();
                }

                if (String.IsNullOrEmpty(strMessage))
                {
                    strMessage = "System Need Reboot.";
                }

                MessageBox.Show(strMessage);
                Application.Current.Shutdown(1);
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            else
            {
                System.Diagnostics.Process currProcess = System.Diagnostics.Process.GetCurrentProcess();
                System.Diagnostics.Process[] arrProcesses = System.Diagnostics.Process.GetProcesses();
                bool bCreatedNew = true;

                string strMutex = "";
                // Each product type has its own name, and unknown types share the default name.
                // The Global\ prefix makes the mutex visible across all user sessions on the
                // machine.
                switch (WSProduct.GetProductType())
                {
                    case ProductType.PT_WCLINK:
                        strMutex = "Global\\WorldcardLink";
                        break;
                    case ProductType.PT_WCCLOUD:
                        strMutex = "Global\\WorldcardCloud";
                        break;
                    case ProductType.PT_WCRETAIL:
                    default:
                        strMutex = "Global\\Worldcard8";
                        break;
                }

                // With initiallyOwned set to true, bCreatedNew is false when another process
                // already holds the name, and this process then does not own the mutex.
                _instanceMutex = new System.Threading.Mutex(true, strMutex, out bCreatedNew);
                if (!bCreatedNew)
                {
                    _instanceMutex = null;
                    Application.Current.Shutdown();
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
                else
                    base.OnStartup(e);
            }
        }

        /// <summary>
        /// Adds a backslash if the base directory lacks one, then checks for a file named
        /// InstallUnCompleted in that folder. An empty base path counts as no reboot needed.
        /// </summary>
        private bool IsSystemNeedReboot()
        {
            string strPath = AppDomain.CurrentDomain.BaseDirectory;
            if (!String.IsNullOrEmpty(strPath))
            {
                if (strPath[strPath.Length - 1] != '\\')
                    strPath += "\\";

                strPath += "InstallUnCompleted";

                if (System.IO.File.Exists(strPath))
                    return true;
            }

            return false;
        }
    }
}
