/*
 * Finds a desktop Skype installation and starts calls and chats through Skype: URIs. The
 * constructor records the Windows version and looks for Skype's executable path in the current
 * user's registry, falling back to the machine-wide uninstall entry. If neither is found, it sets
 * HasSkype false and offers to get Skype, from the Store on newer Windows or from the website
 * otherwise. CallID, CallPhone, SendSMS and SendMsg each build a Skype URI and pass it to
 * Process.Start. The phone methods first let the user correct numbers lacking a leading '+',
 * report through bFix whether the number changed, and record the action in analytics.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Management.Automation;
using WSBGlobal;
using Microsoft.Win32;
using MiriVio;
using WSBSystem;
using WSBUtility;
using System.Windows;
using System.Diagnostics;
using System.ComponentModel;

namespace WSAUtilityUI
{
    public class WSASkypeImp
    {
        /// <summary>
        /// Set by the constructor from the registry checks, and set to true again by
        /// TryForceLaunchSkype when the Store app is found.
        /// </summary>
        public bool HasSkype;

        /// <summary>
        /// Used only as owner of the phone-correction dialog; when null, that dialog opens without
        /// an owner.
        /// </summary>
        public Window ParentWnd
        {
            set { m_ParentWnd = value; }
            get { return m_ParentWnd; }
        }

        private WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }

        public string GetString(MLG_WOPTIONDLG.strID sID)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
                return WSBSystem.WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", sID.GetHashCode());
            return "";
        }

        /// <summary>
        /// Folder holding the Skype executable, that is, the registry path without its last
        /// component. It is empty when Skype was not found or the path could not be split.
        /// </summary>
        private string m_strSkypePath = "";
        /// <summary>
        /// Text before the first colon of m_strSkypePath.
        /// </summary>
        private string m_strSkypeDisk = "";
        private Boolean m_bSkypeExiest = false;
        private Window m_ParentWnd = null;
        private bool IsHigherThanWin8 = false;
        private bool IsHigherThanWin10 = false;

        public WSASkypeImp()
        {

            // Windows NT 6.2.9200 or later sets IsHigherThanWin8. A major version of 10 or more
            // sets IsHigherThanWin10; that test does not check the platform.
            Version version = new Version(6, 2, 9200, 0);
            if ((Environment.OSVersion.Platform == PlatformID.Win32NT) && (Environment.OSVersion.Version >= version))
            {
                IsHigherThanWin8 = true;
            }

            if (Environment.OSVersion.Version.Major >= 10)
                IsHigherThanWin10 = true;


            string strSkypePath = "";
            bool bSkypeExiest = false;
            //check skype install path by registry
            using (RegistryKey hk = Registry.CurrentUser.OpenSubKey("Software"))
            if (hk != null)
            {
                using (RegistryKey hkSkype = hk.OpenSubKey("Skype"))
                if (hkSkype != null)
                {
                    using (RegistryKey hkPhone = hkSkype.OpenSubKey("Phone"))
                    if (hkPhone != null)
                    {
                        // Reads HKCU\Software\Skype\Phone\SkypePath. Any missing key along the way
                        // leaves strSkypePath empty.
                        object reg_obj = hkPhone.GetValue("SkypePath");
                        if (reg_obj != null)
                        {
                            strSkypePath = reg_obj.ToString();//注册表中完整路径
                            bSkypeExiest = true;
                        }
                    }
                }
            }

            if (!bSkypeExiest)
            {
                strSkypePath = "";
            }

            // A registry value only counts when the file it names exists on disk.
            if (!string.IsNullOrEmpty(strSkypePath))
            {
                m_bSkypeExiest = System.IO.File.Exists(strSkypePath);
            }
            else
                bSkypeExiest = false;
            // The fallback only confirms that the uninstall entry has a non-empty DisplayIcon. It
            // returns no path, so strSkypePath keeps whatever the first lookup found.
            if (!m_bSkypeExiest)
                m_bSkypeExiest = CheckSkypeUninstallPath();

            if (!m_bSkypeExiest)
            {
                HasSkype = false;
                // This runs from the constructor, so creating this object can show a message box
                // and, on Windows 10 or later, wait on the Store process.
                SkyNotExiest();
                m_strSkypePath = "";
                strSkypePath = "";
            }
            else
            {
                HasSkype = true;
                //check skype disk
                try
                {
                    // Example: D:\Apps\Skype\Skype.exe gives folder D:\Apps\Skype and disk D. When
                    // strSkypePath is empty (Skype known only from the uninstall entry),
                    // LastIndexOf returns -1 and Substring throws, and the empty catch leaves both
                    // fields empty.
                    int pos = strSkypePath.LastIndexOf('\\');
                    m_strSkypePath = strSkypePath.Substring(0, pos);//skype 文件夹路径//脱离skype.exe的文件夹路径

                    int colonPos = m_strSkypePath.IndexOf(":");
                    m_strSkypeDisk = m_strSkypePath.Substring(0, colonPos);
                }
                catch (Exception)
                {
                }
            }


        }

        /// <summary>
        /// Checks HKLM\Software\Microsoft\Windows\CurrentVersion\Uninstall\Skype_is1 for a
        /// non-empty DisplayIcon value and logs the path it holds. Any exception while reading is
        /// logged and yields false.
        /// </summary>
        bool CheckSkypeUninstallPath()
        {
            bool ok = false;
            try
            {
                using (RegistryKey hk = Registry.LocalMachine.OpenSubKey(@"Software", false))
                if (hk != null)
                {
                    using (RegistryKey hkSkype = hk.OpenSubKey(@"Microsoft", false))
                    if (hkSkype != null)
                    {
                        using (RegistryKey hkPhone = hkSkype.OpenSubKey(@"Windows\CurrentVersion\Uninstall\Skype_is1", false))
                        if (hkPhone != null)
                        {
                            object reg_obj = hkPhone.GetValue("DisplayIcon");
                            if (reg_obj != null)
                            {
                                string strSkypePath = reg_obj.ToString();//注册表中完整路径
                                if (!string.IsNullOrEmpty(strSkypePath))
                                {
                                    ok = true;
                                    GetSystem().WriteLog("skype", WSBUtility.LOG_LEVEL.INFO, "skype path: " + strSkypePath);
                                }
                                else
                                    GetSystem().WriteLog("skype", WSBUtility.LOG_LEVEL.WARNING, "skype path is empty!");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog("skype", WSBUtility.LOG_LEVEL.ERROR, ex.Message);
            }
            return ok;
        }

        /// <summary>
        /// Asks whether to use the Store app; answering No returns false at once. If the Skype app
        /// package is installed, HasSkype becomes true and the result is true. Otherwise, on
        /// Windows 10 or later it opens the Store's Skype protocol page, waits for the started
        /// process if one is returned, and returns false. On Windows 8 it only returns true without
        /// launching anything.
        /// </summary>
        public bool TryForceLaunchSkype()
        {
            bool forceLaunchAfterLaunchMSStore = false;
            if (GetSystem().ShowMessageBox(GetString(MLG_WOPTIONDLG.strID.ID_SKYPE_TRY_LAUNCH_UWP), MessageBoxButton.YesNo, null, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
            {
                if (IsSkypeAppInstalled())
                {
                    HasSkype = true;
                    return true;
                }
                else if (IsHigherThanWin10)
                {
                    forceLaunchAfterLaunchMSStore = false;
                    string url = @"ms-windows-store://assoc/?Protocol=skype";
                    try
                    {
                        Process p = Process.Start(url);
                        // This is an asynchronous API call to launch the process so required 
                        // to wait for the process to exit in order to be launched again.
                        if (p != null)
                        {
                            p.WaitForExit();
                            p.Close();
                        }
                    }
                    catch (Win32Exception ex)
                    {
                        GetSystem().WriteLog("skype", WSBUtility.LOG_LEVEL.ERROR, ex.Message);
                    }
                }
                else if (IsHigherThanWin8)
                {
                    forceLaunchAfterLaunchMSStore = true;
                }
            }
            return forceLaunchAfterLaunchMSStore;


        }


        /// <summary>
        /// Handles a missing desktop Skype. On Windows 8 or later it defers to TryForceLaunchSkype
        /// and ignores its result. On older Windows, a Yes answer opens the Skype website through
        /// GoURL.
        /// </summary>
        private void SkyNotExiest()
        {
            if (IsHigherThanWin8)
            {
                TryForceLaunchSkype();
            }
            else
            {
                string url = null;
                if (GetSystem().ShowMessageBox(GetString(MLG_WOPTIONDLG.strID.ID_SKYPE_ERR_NOTEXIST), MessageBoxButton.YesNo, null, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    url = "http://www.skype.com ";
                }
                if (!string.IsNullOrEmpty(url))
                {
                    GetSystem().GoURL(url);
                }
            }
        }
        /// <summary>
        /// Empty names are ignored. The user name goes into the URI as is, so user1 becomes
        /// Skype:user1?call. A start failure is logged and shown to the user.
        /// </summary>
        public void CallID(string strUserName)
        {
            if (string.IsNullOrEmpty(strUserName))
            {
                return;
            }
            try
            {
                String strCMD = "Skype:" + strUserName + "?call";
                System.Diagnostics.Process.Start(strCMD);
            }
            catch (System.Exception e)
            {
                GetSystem().WriteLog("skype", WSBUtility.LOG_LEVEL.WARNING, e.Message);
                GetSystem().ShowMessageBox(GetString(MLG_WOPTIONDLG.strID.ID_SKYPE_ERR_CALL_FAIL), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Dials a phone number through Skype. Both arguments are in/out: strOriginalPhone returns
        /// the number actually dialled, including any #extension, and bFix is set to true when the
        /// user edited the number in the correction dialog. bFix is never reset to false here.
        /// </summary>
        public void CallPhone(ref string strOriginalPhone, ref Boolean bFix)
        {
            if (string.IsNullOrEmpty(strOriginalPhone))
            {
                return;
            }
            string strPhoneNumber = null;
            string strPhoneNumberExt = null;
            string nativecall = null;
            // Splits off an extension. When one exists, the dialable form is number#extension; for
            // example, number 5550100 with extension 12 gives 5550100#12.
            KernelAddressPhone.GetPhoneNumberExt(strOriginalPhone, out strPhoneNumber, out strPhoneNumberExt);
            if (!string.IsNullOrEmpty(strPhoneNumberExt))
            {
                nativecall = strPhoneNumber + "#" + strPhoneNumberExt;
            }
            else
            {
                nativecall = strOriginalPhone;
            }

            // The test is on the unsplit input. Numbers not starting with '+' go through the
            // correction dialog, and cancelling it aborts the call with both ref arguments
            // unchanged.
            if ((strOriginalPhone[0] != '+'))
            {
                WSASkypePhoneFixDlg dlg = new WSASkypePhoneFixDlg();
                if (m_ParentWnd != null)
                    dlg.Owner = m_ParentWnd;
                dlg.FixPhone = nativecall;
                dlg.ShowPhone = strOriginalPhone;
                dlg.IsCall = true;
                if (dlg.ShowDialog() == true)
                {
                    if (nativecall != dlg.FixPhone)
                    {
                        nativecall = dlg.FixPhone;
                        bFix = true;
                    }
                }
                else
                    return;
            }
            // The URI below carries only the main number, so an extension is shown in a notice
            // first. Closing that notice without its button aborts the call.
            if (!string.IsNullOrEmpty(strPhoneNumberExt))
            {
                WSASkypeNotifyExtion notifyExtionDlg = new WSASkypeNotifyExtion();
                notifyExtionDlg.Phone = strOriginalPhone;
                notifyExtionDlg.Extion = strPhoneNumberExt;
                if (notifyExtionDlg.ShowDialog() == false)//分机号弹窗提示
                    return;
            }

            // FixPhoneBeforeSkypout may rewrite nativecall. Unlike in SendSMS, a change made here
            // does not set bFix.
            WSBUtility.WSUtility.FixPhoneBeforeSkypout(ref nativecall);

            // Splits the final number again so only its main part goes into the Skype URI, while
            // strOriginalPhone keeps the #extension form.
            KernelAddressPhone.GetPhoneNumberExt(nativecall, out strPhoneNumber, out strPhoneNumberExt);
            strOriginalPhone = nativecall;
            try
            {
                String strCMD = "Skype:" + strPhoneNumber + "?call";
                Process.Start(strCMD);//拨打电话

                // Tracked only when Process.Start did not throw.
                GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.SkypeCall);

            }
            catch (System.Exception e)
            {
                string textAddInfo = e.Message + System.Environment.NewLine + GetString(MLG_WOPTIONDLG.strID.ID_SKYPE_ERR_CALL_FAIL);
                GetSystem().ShowMessageBox(textAddInfo, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                GetSystem().WriteLog("skype", WSBUtility.LOG_LEVEL.WARNING, e.Message);

            }
        }

        /// <summary>
        /// Opens a Skype chat to a phone number. strPhoneNumber returns the corrected number, and
        /// bFix is set to true when either the correction dialog or FixPhoneBeforeSkypout changed
        /// it.
        /// </summary>
        public void SendSMS(ref string strPhoneNumber, ref Boolean bFix)
        {
            if (string.IsNullOrEmpty(strPhoneNumber))
            {
                return;
            }

            string strExt = null;
            string strTempPhone = null;
            string strTempPhoneSaved = null;
            KernelAddressPhone.GetPhoneNumberExt(strPhoneNumber, out strTempPhone, out strExt);
            // Here the '+' test is on the number with its extension removed, and the dialog is
            // prefilled with that part. A confirmed edit replaces the whole strPhoneNumber.
            if (strTempPhone[0] != '+')
            {
                WSASkypePhoneFixDlg dlg = new WSASkypePhoneFixDlg();
                if (m_ParentWnd != null)
                    dlg.Owner = m_ParentWnd;
                dlg.ShowPhone = strPhoneNumber;
                dlg.FixPhone = strTempPhone;
                dlg.IsCall = false;
                if (dlg.ShowDialog() == true)
                {
                    if (strTempPhone != dlg.FixPhone)
                    {
                        bFix = true;
                        strPhoneNumber = dlg.FixPhone;
                    }
                }
                else
                    return;
            }
            // Snapshot kept so that a rewrite by FixPhoneBeforeSkypout can be detected by the
            // comparison below.
            strTempPhoneSaved = strPhoneNumber;
            WSBUtility.WSUtility.FixPhoneBeforeSkypout(ref strPhoneNumber);
            if (string.Compare(strTempPhoneSaved, strPhoneNumber) != 0)
                bFix = true;
            try
            {
                //打开Skype
                String strCMD = "Skype:" + strPhoneNumber + "?chat";
                // Unlike CallPhone, the URI is built from the full corrected string, so any
                // extension stays in it.
                Process.Start(strCMD);

                GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.SkypeSMS);

            }
            catch (System.Exception e)
            {
                string textAddInfo = e.Message + System.Environment.NewLine + GetString(MLG_WOPTIONDLG.strID.ID_SKYPE_ERR_SMS_FAIL);
                GetSystem().ShowMessageBox(textAddInfo, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                GetSystem().WriteLog("skype", WSBUtility.LOG_LEVEL.WARNING, e.Message);
            }

        }
        /// <summary>
        /// Opens a chat with a Skype user name. Empty names are ignored, and failures are logged
        /// and reported with the message-failure text.
        /// </summary>
        public void SendMsg(string strUserName)
        {
            if (string.IsNullOrEmpty(strUserName))
            {
                return;
            }
            try
            {
                //打开Skype
                String strCMD = "Skype:" + strUserName + "?chat";
                Process.Start(strCMD);
            }
            catch (System.Exception e)
            {
                GetSystem().WriteLog("skype", WSBUtility.LOG_LEVEL.WARNING, e.Message);
                GetSystem().ShowMessageBox(GetString(MLG_WOPTIONDLG.strID.ID_SKYPE_ERR_MSG_FAIL), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
            }
        }
        /// <summary>
        /// Runs Get-AppxPackage in an in-process PowerShell, joins its formatted output into text
        /// with Out-String and searches it for Microsoft.SkypeApp. The inner catch logs script
        /// failures; the outer one logs failures to create the PowerShell instance. Either failure
        /// returns false. A warning is also logged after a run with no match or after a script
        /// failure.
        /// </summary>
        private bool IsSkypeAppInstalled()
        {
            bool isInstalled = false;
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    try
                    {
                        ps.AddScript(@"Get-AppxPackage | ft Name, PackageFullName -AutoSize");
                        ps.AddCommand("Out-String");
                        Collection<PSObject> results = ps.Invoke();

                        foreach (var result in results)
                        {
                            if (result != null)
                            {
                                var str = result.ToString();
                                if (!string.IsNullOrEmpty(str) && str.Contains(@"Microsoft.SkypeApp"))
                                {
                                    GetSystem().WriteLog("skype", LOG_LEVEL.INFO, @"Found Microsoft.SkypeApp installed.");
                                    isInstalled = true;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        GetSystem().WriteLog("skype", LOG_LEVEL.ERROR, @"Error executing power shell: " + e);
                    }
                }
                if (!isInstalled)
                    GetSystem().WriteLog("skype", WSBUtility.LOG_LEVEL.WARNING, @"Cannot find Microsoft.SkypeApp.");
            }
            catch (Exception e)
            {
                GetSystem().WriteLog("skype", LOG_LEVEL.ERROR, @"Error creating power shell instance: " + e);
            }

            return isInstalled;
        }

    }

}
