/*
 * Runs the app's start sequence. The constructor claims a named system mutex, so a second launch
 * shuts itself down. OnStartup sets debug logging from the registry LogLevel and the command-line
 * switches, then calls the base method. That base call raises the Startup event wired in App.xaml,
 * which runs Application_Startup. Application_Startup makes sure the per-user log folder exists,
 * writes a default scan-wizard profile if there is none, and copies Setup.ini from the install
 * folder if the user has no copy.
 */
using System;
using System.Data;
using System.Windows;

using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.ExceptionServices;

namespace WCExpress
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Kept in a field so the mutex object stays reachable and the name stays claimed while
        /// this instance runs.
        /// </summary>
        System.Threading.Mutex mutex;
        public App()
        {
            // 確定 [WCExpress] 只有一個實體在執行
            string appName = "WorldCard.WCExpress";
            bool createdNew;
            // Passing true asks for initial ownership. createdNew is false when another process
            // already holds a mutex with this name.
            this.mutex = new System.Threading.Mutex(true, appName, out createdNew);
            if (!createdNew)
            {
                DebugWriter.WriteLog("[App]WCExpress is running.");
                this.Shutdown();	// 結束 WCExpress
                return;
            }
        }

        /// <summary>
        /// 程式啟動時呼叫
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            DebugWriter.WriteLog("[App]Application_Startup()...");
            CheckMainInitFileExist();
            CheckSetupFileExist();
            DebugWriter.WriteLog("[App]Application_Startup()...done");
        }

        /// <summary>
        /// 程式啟動時呼叫
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Logging starts off and can only be switched on below, by LogLevel "4" or by a -debug
            // argument; either one is enough.
            DebugWriter.DebugOff();
            if (ReadRegistryKey() == "4")
            {
                DebugWriter.DebugOn();
            }

            // Arguments are matched exactly and case-sensitively, so "-Debug" or "/debug" is
            // ignored.
            foreach (string arg in e.Args)
            {
                if (arg == "-debug")
                {
                    DebugWriter.DebugOn();
                }

                if (arg == "-autoRun")
                {
                    Util.SetAutoRun(true);
                }
            }
            
            DebugWriter.WriteLog("[App]OnStartup()...");
            // The base call raises Startup, so Application_Startup runs here, after the debug
            // level is settled.
            base.OnStartup(e);
            DebugWriter.WriteLog("[App]OnStartup()...done");
        }

        private string ReadRegistryKey()
        {
            DebugWriter.WriteLog("[App]ReadRegistryKey()...");
            string projectListKeyName = @"Software\SollaNo\WorldCard 8\ProjectList";
            string regT = "";
            try
            {
                // A missing subkey makes OpenSubKey return null and GetValue throw, and a
                // non-string value makes the cast throw; both leave regT empty. A missing value
                // gives null, which also fails the "4" test.
                using (Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(projectListKeyName))
                {
                    regT = (string)RegKey.GetValue("LogLevel");
                }
            }
            catch (Exception)
            {
                DebugWriter.WriteLog("[App]ReadRegistryKey() error");
            }
            DebugWriter.WriteLog("[App]ReadRegistryKey()...done, regT = " + regT);
            return regT;
        }

        private void CheckMainInitFileExist()
        {
            DebugWriter.WriteLog("[App]CheckMainInitFileExist()...");
            string filePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Appending one level at a time builds LocalAppData\Sollano\iScan2\log and creates
            // each missing folder; the loop bound 3 must match the array length.
            string[] pathArray = { "\\Sollano", "\\iScan2", "\\log" };
            for (int i = 0; i < 3; i++)
            {
                filePath += pathArray[i];
                if (!System.IO.Directory.Exists(filePath))
                {
                    System.IO.Directory.CreateDirectory(filePath);
                }
            }
            filePath += @"\ScanWizard.pni";
            DebugWriter.WriteLog("[App]CheckMainInitFileExist, filePath: " + filePath);
            // Defaults are written only when the file is missing, so an existing ScanWizard.pni
            // never receives keys added here.
            if (!System.IO.File.Exists(filePath))
            {
                PPIni ppini = new PPIni();
                ppini.SetProfileValue("ScannerWizard","AutoDetect","False",filePath);
                ppini.SetProfileValue("ScannerWizard","ScanToReg","True",filePath);
                ppini.SetProfileValue("ScannerWizard","ScanToEdit","True",filePath);
                ppini.SetProfileValue("ScannerWizard","ShowScanFlash","False",filePath);
                ppini.SetProfileValue("ScannerWizard","Side","Single",filePath);
                ppini.SetProfileValue("ScannerWizard","bUseHK","False",filePath);
                ppini.SetProfileValue("ScannerWizard","FrontLang","-1",filePath);
                ppini.SetProfileValue("ScannerWizard","BackLang","-1",filePath);
                ppini.SetProfileValue("ScannerWizard","ChineseOutputCode","404",filePath);
                ppini.SetProfileValue("ScannerWizard","bCapitalizeName","True",filePath);
            }
            DebugWriter.WriteLog("[App]CheckMainInitFileExist()...done");
        }

        private void CheckSetupFileExist()
        {
            DebugWriter.WriteLog("[App]CheckSetupFileExist()...");
            string filePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string[] pathArray = { "\\Sollano", "\\iScan2", "\\log" };
            for (int i = 0; i < 3; i++)
            {
                filePath += pathArray[i];
                if (!System.IO.Directory.Exists(filePath))
                {
                    System.IO.Directory.CreateDirectory(filePath);
                }
            }
            filePath += @"\Setup.ini";
            DebugWriter.WriteLog("[App]CheckSetupFileExist, filePath: " + filePath);
            if (!System.IO.File.Exists(filePath))
            {
                // If no Setup.ini sits beside the executable, nothing is copied and nothing is
                // logged.
                string WCExpressSetupFilePath = System.AppDomain.CurrentDomain.BaseDirectory + @"\Setup.ini";
                if (System.IO.File.Exists(WCExpressSetupFilePath))
                {
                    try
                    {
                        // Copy does not overwrite, so a target that appears in the meantime
                        // throws. Any failure is only logged, and startup continues.
                        System.IO.File.Copy(WCExpressSetupFilePath, filePath);
                    }
                    catch (Exception e)
                    {
                        DebugWriter.WriteLog("[App]Application_Startup, file copy error: " + e.Message);
                    }
                }
            }
            DebugWriter.WriteLog("[App]CheckSetupFileExist()...done");
        }

    }
}
