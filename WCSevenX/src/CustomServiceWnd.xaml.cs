/*
 * Implements the customer-service dialog. It shows a localized FAQ link and a company link, and
 * opens a mail dialog addressed to support. The constructor starts a background thread to collect
 * system information, so the slow collection overlaps window construction. The send button briefly
 * waits for that thread's result and passes it, with a subject built from product name, version
 * and time, to the MAPI mail dialog. Links open in the shell's default handler, and failures there
 * are shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using WSBGlobal;
using WSBUtility;
using System.Diagnostics;
using WSBSystem;
using MiriVio;
using System.Threading;

namespace WCSevenX
{
    /// <summary>
    /// CustomServiceWnd.xaml 的互動邏輯
    /// </summary>
    public partial class CustomServiceWnd : Window
    {
        /// <summary>
        /// Null until the collection thread stores the system information. The send handler polls
        /// it for that reason.
        /// </summary>
        private String m_CpuInfo = null;
        MLG_MAINDLG m_Mlg = new MLG_MAINDLG();
        public CustomServiceWnd()
        {
            // The thread starts before InitializeComponent so the collection runs while the window
            // is being built.
            Thread CmdThread = new Thread(new ThreadStart(ThreadToCmd));
            CmdThread.Start();
            InitializeComponent();
        }

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        private void ThreadToCmd()
        {
            m_CpuInfo = GetSystem().GetSystemInfo().GetSystemInfo();
        }

        private string GetCompanyURL()
        {
            return "http://www.vendor.example/index.html";
        }

        private string GetQAURL()
        {
            // Chooses the FAQ site by OS language first: traditional Chinese, simplified Chinese,
            // Hong Kong, Singapore, English. Any other OS language falls back on the UI language.
            if (WSSystem.GetSystem().GetProduct().OSLanguage == (int)WCUI_CharSet.CHINESE_TC)
                return "http://www.vendor-tw.example/faq.asp";
            else if (WSSystem.GetSystem().GetProduct().OSLanguage == (int)WCUI_CharSet.CHINESE_SC)
                return "http://www.vendor-cn.example/faq.asp";
            else if (WSSystem.GetSystem().GetProduct().OSLanguage == (int)WCSystem_CharSet.CHINESE_HK)
                return "http://www.vendor-hk.example/faq.asp";
            else if (WSSystem.GetSystem().GetProduct().OSLanguage == (int)WCSystem_CharSet.CHINESE_SG)
                return "http://sg.vendor.example/faq.asp";
            else if (WSSystem.GetSystem().GetProduct().OSLanguage == (int)WCUI_CharSet.ENGLISH)
                return "http://www.vendor-inc.example/faq.asp";
            else
            {
                // Among fallback cases only a traditional-Chinese UI gets the Chinese FAQ, and
                // every other UI gets the English one.
                if (WSSystem.GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_TC)
                    return "http://www.vendor-tw.example/faq.asp";
                else
                    return "http://www.vendor-inc.example/faq.asp";
            }
        }

        public MLG_MAINDLG Text
        {
            get
            {
                return m_Mlg;
            }
        }

        /// <summary>
        /// 取MLG字串
        /// </summary>
        /// <param name="sID"></param>
        /// <returns></returns>
        public String GetString(MLG_MAINDLG.strID sID)
        {
            // Returns the localized MAINDLG.MLG entry, or an empty string when no global system
            // object exists.
            if (WSSystem.GetSystem() != null)
                return (WSSystem.GetSystem().GetUIString("MAINDLG.MLG", (int)sID));
            else
                return "";
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Each link shows its own URL as the visible text and uses it as the navigation
            // target.
            Run rn1 = new Run(GetQAURL());
            Hyperlink hp1 = new Hyperlink(rn1);
            hp1.NavigateUri = new Uri(GetQAURL());
            hp1.RequestNavigate += new RequestNavigateEventHandler(hp_RequestNavigate);
            Uri itemUri1 = new Uri(GetQAURL());
            laQAURL.Inlines.Add(hp1);

            Run rn = new Run(GetCompanyURL());
            Hyperlink hp = new Hyperlink(rn);
            hp.NavigateUri = new Uri(GetCompanyURL());
            hp.RequestNavigate += new RequestNavigateEventHandler(hp_RequestNavigate);
            Uri itemUri = new Uri(GetCompanyURL());
            lacompwebURL.Inlines.Add(hp);
        }


        private void hp_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Opens the URL in the shell's default handler. If that throws, the error message
                // is shown and the event is left unhandled.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().ShowMessageBox(ex.Message, MessageBoxButton.OK, null, MessageBoxImage.Information);
            }
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MailRecipient toMsg = new MailRecipient("support@vendor.example", "", MailRecipient.MailRecipientType.RECIPIENT_TO);
            toMsg._displayName = null;
            List<MailRecipient> mailToList = new List<MailRecipient>();
            mailToList.Add(toMsg);

            {
                int i = 0;

                // Polls every 55 ms and stops after the 101st sleep, so it waits about 5.5 seconds
                // at most (101 × 55 = 5555 ms) before going on.
                while (this.m_CpuInfo == null)
                {
                    Thread.Sleep(55);
                    ++i;
                    if (i > 100)
                    {
                        break;
                    }

                }

            }


            string MailTitle = GetSystem().GetProduct().ProductName + " " +
                               GetSystem().GetProduct().VersionText + " " +
                               DateTime.Now.ToLocalTime().ToString();
            // Unlike the About dialog, this read is not guarded, so a missing project or setting
            // throws here.
            bool isSendByNotes = GetSystem().GetCurrProject().GetProjectSetting().IsSendByNotes;
            // The collected system information goes to the mail dialog as is, so it is null if the
            // wait timed out.
            MapiInter vn = new MapiInter(isSendByNotes, MailTitle, m_CpuInfo, null, mailToList, null);
            vn.ShowDialog();
        }
    }
}
