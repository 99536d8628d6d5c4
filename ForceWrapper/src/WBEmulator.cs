using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace ForceWrapper
{
    /// <summary>
    /// The WebBrowser control renders as an old IE unless FEATURE_BROWSER_EMULATION names the
    /// program; this sets the IE 11 mode (0x2af9) for the running program under the current user,
    /// the same key that WSBSystem's SystemRegKey.WriteGoogleSync writes machine-wide.
    /// </summary>
    internal static class WBEmulator
    {
        private const string BrowserEmulationKey =
            @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
        private const string InternetExplorerKey = @"Software\Microsoft\Internet Explorer";
        private const int IE11Mode = 0x2af9;

        private static string ProgramName
        {
            get { return Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName); }
        }

        public static int GetInternetExplorerMajorVersion()
        {
            try
            {
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(InternetExplorerKey))
                {
                    // IE 10 and later keep their real version in svcVersion; Version says 9.x.
                    string version = (rk?.GetValue("svcVersion") ?? rk?.GetValue("Version")) as string;
                    if (!string.IsNullOrEmpty(version))
                    {
                        return int.Parse(version.Split('.')[0]);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog("ForceManager", LOG_LEVEL.Error, "Read IE version: " + e.Message);
            }
            return 0;
        }

        public static bool IsBrowserEmulationSet()
        {
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(BrowserEmulationKey))
            {
                return rk?.GetValue(ProgramName) != null;
            }
        }

        public static void SetBrowserEmulationVersion()
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(BrowserEmulationKey))
            {
                rk.SetValue(ProgramName, IE11Mode, RegistryValueKind.DWord);
            }
        }
    }
}
