/*
 * Runs the main window's commands for the selected business cards and keeps its panels laid out.
 * Most dialog commands follow one pattern: hide the logo, stop the Google contact sync, set
 * IsLockAutoScan to true, show a modal dialog or open a URL through GoURL, then clear the lock and
 * resume sync. Card commands read the selection from the global CardCollection and act only when
 * exactly one card is selected. Link commands pick a page by product type and by UI or OS
 * language. Layout methods show or hide grid splitters, animate row heights, and recompute the
 * bound panel sizes; each animation's Completed handler removes the animation and sets the final
 * star heights.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MiriVio;
using WSBSystem;
using WSAUtilityUI;
using WSAScanWzd;
using WSBUtility;
using WSAImageView;
using WSACategory;
using WSAListView;
using WSBScan;
using System.IO;
using System.Text;
using WSBSync;
using System.Windows.Threading;
using WSBGlobal;
using WSAEdit;
using System.Collections.Generic;

namespace WCSevenX
{
    public partial class MainWindow : Window
    {
        #region Events
        /// <summary>
        /// Splits the one selected card in two. SplitCard hands back a new card, which AddCard
        /// stores. The source card then gets a new time via UpdateTime, is saved with ModifyCard,
        /// and both cards are refreshed in the collection. Auto scan is locked and sync is stopped
        /// the whole time. If the selection is not exactly one card, or the card cannot be split,
        /// the lock and sync are restored first and then an exception carrying a localized message
        /// is thrown to the caller.
        /// </summary>
        void OnSeparateCard(object sender, EventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnSeparateCard()...");
            if (GetSystem() != null)
            {
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
                HideLogo();
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...done");

                StopSyncGoogle();

                // The lock is set before the selection is read, and it stays set through the add
                // and save below.
                GetSystem().GetGlobalObj().IsLockAutoScan = true;
                List<WSCard> lstCard = GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                // Exactly one card is required; a selection of 0 or 2 cards goes to the else
                // branch at the end and throws.
                if (lstCard.Count == 1)
                {
                    if (lstCard[0].IsSplitteable())
                    {
                        WSCard splitCard = null;
                        // A false return and a true return with a null card both end in the same
                        // separation-failure message.
                        if (lstCard[0].SplitCard(out splitCard))
                        {
                            if (splitCard != null)
                            {
                                // splitCard is passed by ref, so the Update call below refreshes
                                // whatever instance AddCard leaves in the variable.
                                if (GetSystem().AddCard(ref splitCard, false, true))
                                {
                                    lstCard[0].UpdateTime();
                                    // A failed save only shows a message; the collection is still
                                    // refreshed with both cards afterwards.
                                    if (GetSystem().ModifyCard(lstCard[0]) == false)
                                    {
                                        GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_CARD_MDY_FAIL), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                                    }
                                    GetSystem().GetGlobalObj().CardCollection.Update(lstCard[0]);
                                    GetSystem().GetGlobalObj().CardCollection.Update(splitCard);
                                }
                                else
                                {
                                    GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_CARD_ADD_FAIL), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                                }
                            }
                            else
                            {
                                GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_CARD_SEP_FAIL), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                            }
                        }
                        else
                        {
                            GetSystem().ShowMessageBox(GetString(MLG_MAINFRAME.strID.ID_CARD_SEP_FAIL), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                        }
                    }
                    else
                    {
                        // The lock and sync must be restored here, because the throw skips the
                        // restore at the end of the method.
                        GetSystem().GetGlobalObj().IsLockAutoScan = false;
                        ResumeSyncGoogle();
#pragma warning disable CA1303 // Do not pass literals as localized parameters
                        throw new System.Exception(GetString(MLG_MAINFRAME.strID.ID_CARD_NOT_SPERABLE));
#pragma warning restore CA1303 // Do not pass literals as localized parameters
                    }
                }
                else
                {
                    // Same early restore as in the unsplittable case, since the throw below leaves
                    // the method at once.
                    GetSystem().GetGlobalObj().IsLockAutoScan = false;
#pragma warning disable CA1303 // Do not pass literals as localized parameters
                    ResumeSyncGoogle();
                    throw new System.Exception(GetString(MLG_MAINFRAME.strID.ID_MORE_THAN_ONE));
#pragma warning restore CA1303 // Do not pass literals as localized parameters
                }
                // Reached on every path that does not throw, including the paths that only showed
                // a failure message.
                GetSystem().GetGlobalObj().IsLockAutoScan = false;
                ResumeSyncGoogle();
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnSeparateCard()...done");
        }
        /// <summary>
        /// Runs the Facebook lookup with the usual lock pattern. IsShowDlg decides whether the
        /// dialog is shown modally or whether GoToUrl opens the page straight away. Either way, the
        /// lock is cleared and sync resumes afterwards.
        /// </summary>
        void OnSearchFacebook(object sender, EventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnSearchFacebook()...");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...done");

            StopSyncGoogle();

            GetSystem().GetGlobalObj().IsLockAutoScan = true;

            // Owner ties the dialog to this window, so it stays above the main window while it is
            // open.
            FaceBookDlg sdlg = new FaceBookDlg { Owner = this };
            if (sdlg.IsShowDlg())
            {
                sdlg.ShowDialog();
            }
            else
                sdlg.GoToUrl();

            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            ResumeSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnSearchFacebook()...done");
        }
        /// <summary>
        /// Same sequence as OnSearchFacebook, with LinkedInDlg deciding between showing its dialog
        /// and going straight to its URL.
        /// </summary>
        void OnSearchLinkin(object sender, EventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnSearchLinkin()...");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...done");

            StopSyncGoogle();

            GetSystem().GetGlobalObj().IsLockAutoScan = true;

            LinkedInDlg sdlg = new LinkedInDlg { Owner = this };
            if (sdlg.IsShowDlg())
            {
                sdlg.ShowDialog();
            }
            else
                sdlg.GoToUrl();

            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            ResumeSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnSearchLinkin()...done");
        }
        /// <summary>
        /// Same sequence as OnSearchFacebook, with SWeiboDlg.
        /// </summary>
        void OnSearchSWeibo(object sender, EventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnSearchSWeibo()...");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...done");

            StopSyncGoogle();

            GetSystem().GetGlobalObj().IsLockAutoScan = true;

            SWeiboDlg sdlg = new SWeiboDlg { Owner = this };
            if (sdlg.IsShowDlg())
            {
                sdlg.ShowDialog();
            }
            else
                sdlg.GoToUrl();

            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            ResumeSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnSearchSWeibo()...done");
        }
        /// <summary>
        /// Same sequence as OnSearchFacebook, with TwitterDlg.
        /// </summary>
        void OnSearchTwitter(object sender, EventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnSearchTwitter()...");
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
            HideLogo();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...done");

            StopSyncGoogle();

            GetSystem().GetGlobalObj().IsLockAutoScan = true;

            TwitterDlg sdlg = new TwitterDlg { Owner = this };
            if (sdlg.IsShowDlg())
            {
                sdlg.ShowDialog();
            }
            else
                sdlg.GoToUrl();

            GetSystem().GetGlobalObj().IsLockAutoScan = false;
            ResumeSyncGoogle();
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnSearchTwitter()...done");
        }
        /// <summary>
        /// Maps the send-from choice in tbSendMail to a data range and asks the command object to
        /// send mail with the recipients in To. SMF_CATE gives DATA_SignCategory; any other choice
        /// keeps DATA_SignCard.
        /// </summary>
        void OnSendMailTO(object sender, EventArgs e)
        {
            XSendMailCombobox.SEND_MAIL_FROM eType = tbSendMail.GetSendFrom();
            UI_DataRange range = UI_DataRange.UIDR_Selected;
            if (eType == XSendMailCombobox.SEND_MAIL_FROM.SMF_CATE)
            {
                range = UI_DataRange.UIDR_InCategory;
            }
            GetSystem().GetCommand().RunSendmail(SendMailType.mailto, range);
        }
        /// <summary>
        /// Same mapping as OnSendMailTO, but the recipients go in CC.
        /// </summary>
        void OnSendMailCC(object sender, EventArgs e)
        {
            XSendMailCombobox.SEND_MAIL_FROM eType = tbSendMail.GetSendFrom();
            UI_DataRange range = UI_DataRange.UIDR_Selected;
            if (eType == XSendMailCombobox.SEND_MAIL_FROM.SMF_CATE)
            {
                range = UI_DataRange.UIDR_InCategory;
            }
            GetSystem().GetCommand().RunSendmail(SendMailType.mailcc, range);
        }
        /// <summary>
        /// Same mapping as OnSendMailTO, but the recipients go in BCC.
        /// </summary>
        void OnSendMailBCC(object sender, EventArgs e)
        {
            XSendMailCombobox.SEND_MAIL_FROM eType = tbSendMail.GetSendFrom();
            UI_DataRange range = UI_DataRange.UIDR_Selected;
            if (eType == XSendMailCombobox.SEND_MAIL_FROM.SMF_CATE)
            {
                range = UI_DataRange.UIDR_InCategory;
            }
            GetSystem().GetCommand().RunSendmail(SendMailType.mailbcc, range);
        }
        /// <summary>
        /// Same mapping as OnSendMailTO with MT_ATT as the mail type.
        /// </summary>
        void OnSendMailATT(object sender, EventArgs e)
        {
            XSendMailCombobox.SEND_MAIL_FROM eType = tbSendMail.GetSendFrom();
            UI_DataRange range = UI_DataRange.UIDR_Selected;
            if (eType == XSendMailCombobox.SEND_MAIL_FROM.SMF_CATE)
            {
                range = UI_DataRange.UIDR_InCategory;
            }
            GetSystem().GetCommand().RunSendmail(SendMailType.mailattachment, range);
        }
        /// <summary>
        /// Opens a map for the one selected card. If the card has exactly one address, that
        /// address's map URL is opened and the operation is tracked. With zero or several
        /// addresses, OpenGoogleAddressWnd is shown under the auto-scan lock. Unlike the search
        /// commands, this handler does not stop sync.
        /// </summary>
        void OnGoogleMap(object sender, EventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnGoogleMap()...");
            if (GetSystem() != null)
            {
                List<WSCard> lstCard = GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                if (lstCard.Count == 1)
                {
                    // An address count of 0 or 2 both lead to the address window rather than a
                    // direct link.
                    if (lstCard[0].Address.Count == 1)
                    {
                        string sUrl = lstCard[0].Address[0].ToGoogleAddressURL();
                        // A null or empty URL opens nothing, and the operation is not tracked.
                        if (sUrl != null && sUrl.Length > 0)
                        {
                            GetSystem().GoURL(sUrl);
                            GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.ShowMap);
                        }
                    }
                    else
                    {
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
                        HideLogo();
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...done");

                        GetSystem().GetGlobalObj().IsLockAutoScan = true;
                        OpenGoogleAddressWnd dlg = new OpenGoogleAddressWnd();
                        dlg.Owner = this;
                        dlg.ShowDialog();
                        dlg = null;
                        GetSystem().GetGlobalObj().IsLockAutoScan = false;
                    }
                }
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnGoogleMap()...done");
        }
        /// <summary>
        /// Opens the website of the one selected card. A single web entry is opened directly;
        /// otherwise SelectWebSite is shown under the auto-scan lock.
        /// </summary>
        void OnOpenWebSite(object sender, EventArgs e)
        {
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnOpenWebSite()...");
            // Tracking happens before the selection is checked, so it is counted even when nothing
            // ends up being opened.
            GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.OpenWebSite);

            if (GetSystem() != null)
            {
                List<WSCard> lstCard = GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                if (lstCard.Count == 1)
                {
                    if (lstCard[0].Web.Count == 1)
                    {
                        string sUrl = lstCard[0].Web[0].ToString();
                        // The entry's ToString result is used as the URL; an empty string opens
                        // nothing.
                        if (sUrl.Length > 0)
                            GetSystem().GoURL(sUrl);
                    }
                    else
                    {
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...");
                        HideLogo();
                        GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "HideLogo()...done");

                        GetSystem().GetGlobalObj().IsLockAutoScan = true;
                        SelectWebSite dlg = new SelectWebSite();
                        dlg.Owner = this;
                        dlg.ShowDialog();
                        dlg = null;
                        GetSystem().GetGlobalObj().IsLockAutoScan = false;
                    }
                }
            }
            GetSystem().WriteLog(LOGNAME, LOG_LEVEL.INFO, "OnOpenWebSite()...done");
        }

        /// <summary>
        /// Opens the FAQ page chosen by the OS language. OS languages not listed fall back on the
        /// UI language: CHT gets the same page as a CHT OS, and every other UI language gets the
        /// page used for WCUI_USA.
        /// </summary>
        void OnQandA(object sender, EventArgs e)
        {
            String sUrl = null;
            // OSLanguage is compared as an int, which is why each case casts the WCUI_CharSet
            // value.
            switch (WSSystem.GetSystem().GetProduct().OSLanguage)
            {
                case (int)WCUI_CharSet.CHINESE_TC:
                    sUrl = "http://www.vendor-tw.example/faq.asp";
                    break;
                case (int)WCUI_CharSet.CHINESE_SC:
                    sUrl = "http://www.vendor-cn.example/faq.asp";
                    break;

                case (int)WCSystem_CharSet.CHINESE_HK:
                    sUrl = "http://www.vendor-hk.example/faq.asp";
                    break;
                case (int)WCSystem_CharSet.CHINESE_SG:
                    sUrl = "http://sg.vendor.example/faq.asp";
                    break;
                case (int)WCUI_CharSet.ENGLISH:
                    sUrl = "http://www.vendor-inc.example/faq.asp";
                    break;
                default:
                    if (WSSystem.GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_TC)
                    {
                        sUrl = "http://www.vendor-tw.example/faq.asp";
                    }
                    else
                        sUrl = "http://www.vendor-inc.example/faq.asp";
                    break;
            }
            GetSystem().GoURL(sUrl);
        }
        void OnHelp(object sender, EventArgs e)
        {
        }
        
        /// <summary>
        /// Tracks WebHelp, then opens a PDF manual chosen first by product type and then by UI
        /// language. For PT_WCRETAIL, each listed language has its own file and any other language
        /// gets the English one; PTB and PTG share one file.
        /// </summary>
        void OnManual(object sender, EventArgs e)
        {
            GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.Manual);
            switch (WSProduct.GetProductType())
            {
                case ProductType.PT_WCRETAIL:
                    if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_SC)
                    {
                        GetSystem().GoURL("http://ftp.vendor.example/public/Download/manual/WorldCard/WorldCard_v8_CHS.pdf");
                    }
                    else if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_TC)
                    {
                        GetSystem().GoURL("http://ftp.vendor.example/public/Download/manual/WorldCard/WorldCard_v8_CHT.pdf");
                    }
                    else if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.KOREAN)
                    {
                        GetSystem().GoURL("http://ftp.vendor.example/public/Download/manual/WorldCard/WorldCard_v8_KOR.pdf");
                    }
                    else if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.JAPANESE)
                    {
                        GetSystem().GoURL("http://ftp.vendor.example/public/Download/manual/WorldCard/WorldCard_v8_JPN.pdf");
                    }
                    else if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.GERMAN)
                    {
                        GetSystem().GoURL("http://ftp.vendor.example/public/Download/manual/WorldCard/WorldCard_v8_GER.pdf");
                    }
                    else if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.FRENCH)
                    {
                        GetSystem().GoURL("http://ftp.vendor.example/public/Download/manual/WorldCard/WorldCard_v8_FRN.pdf");
                    }
                    else if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.ITALIAN)
                    {
                        GetSystem().GoURL("http://ftp.vendor.example/public/Download/manual/WorldCard/WorldCard_v8_ITA.pdf");
                    }
                    else if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.SPANISH)
                    {
                        GetSystem().GoURL("http://ftp.vendor.example/public/Download/manual/WorldCard/WorldCard_v8_ESP.pdf");
                    }
                    else if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.PORTUGUESE_BZ ||
                        GetSystem().GetProduct().UILanguage == WCUI_CharSet.PORTUGUESE)
                    {
                        GetSystem().GoURL("http://ftp.vendor.example/public/Download/manual/WorldCard/WorldCard_v8_PRT.pdf");
                    }
                    else if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.DUTCH)
                    {
                        GetSystem().GoURL("http://ftp.vendor.example/public/Download/manual/WorldCard/WorldCard_v8_NDL.pdf");
                    }
                    else if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.POLISH)
                    {
                        GetSystem().GoURL("http://ftp.vendor.example/public/Download/manual/WorldCard/WorldCard_v8_POL.pdf");
                    }
                    else if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.ARABIC)
                    {
                        GetSystem().GoURL("http://ftp.vendor.example/public/Download/manual/WorldCard/WorldCard_v8_ARB.pdf");
                    }
                    else
                    {
                        GetSystem().GoURL("http://ftp.vendor.example/public/Download/manual/WorldCard/WorldCard_v8_ENG.pdf");
                    }
                    break;

                case ProductType.PT_WCCLOUD:
                    break;

                // PT_WCLINK and any product type not listed share this branch. Only CHS, CHT, KOR
                // and JPN have their own manuals here; every other language gets the English file.
                case ProductType.PT_WCLINK:
                default:
                    if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_SC)
                    {
                        GetSystem().GoURL("ftp://ftp.vendor.example/public/Download/WorldCard_Link/WorldCardlink_v2_chs.pdf");
                    }
                    else if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_TC)
                    {
                        GetSystem().GoURL("ftp://ftp.vendor.example/public/Download/WorldCard_Link/WorldCardlink_v2_cht.pdf");
                    }
                    else if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.KOREAN)
                    {
                        GetSystem().GoURL("ftp://ftp.vendor.example/public/Download/WorldCard_Link/WorldCardlink_v2_kr.pdf");
                    }
                    else if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.JAPANESE)
                    {
                        GetSystem().GoURL("ftp://ftp.vendor.example/public/Download/WorldCard_Link/WorldCardlink_v2_jp.pdf");
                    }
                    else
                    {
                        GetSystem().GoURL("http://vendor-us.example/download/worldcard_link/worldcardlink_v2_en.pdf");
                    }
                    break;
            }
        }
        /// <summary>
        /// Opens the registration page in the browser through GoURL.
        /// </summary>
        void OnRegister(object sender, EventArgs e)
        {
            GetSystem().GoURL("http://www.vendor.example/reg.html");
        }
        /// <summary>
        /// Opens the online service page through GoURL.
        /// </summary>
        void OnOnlineService(object sender, EventArgs e)
        {
            GetSystem().GoURL("http://sg.vendor.example/testindex2.asp");
        }
        /// <summary>
        /// Asks for confirmation and, on OK, opens a removal feedback page chosen by UI language.
        /// When a serial is found in the local configuration file, the serial and the email are
        /// appended to the page address as query parameters.
        /// </summary>
        void OnDeleteSoft(object sender, EventArgs e)
        {
            string sMsg = GetString(MLG_MAINFRAME.strID.ID_DELETE_SOFT_MSG);
            string sTitle = GetString(MLG_MAINFRAME.strID.ID_DELETE_SOFT);
            string sBtn = GetSystem().GetUIString("MAINDLG.MLG", 43);
            // Any result other than OK, such as a cancel or a closed box, leaves the method with
            // nothing opened.
            MessageBoxResult res = GetSystem().ShowMessageBox(sMsg, sTitle, sBtn, MessageBoxImage.None, true);
            if (res != MessageBoxResult.OK)
            {
                return;
            }

            string sQuery = null;
            // CHT and CHS each have their own page; every other UI language uses the default one.
            switch (GetSystem().GetProduct().UILanguage)
            {
                case WCUI_CharSet.CHINESE_TC:
                    sQuery = "http://www.vendor.example/Userdativ/tc/ppwcwn/remove.asp";
                    break;

                case WCUI_CharSet.CHINESE_SC:
                    sQuery = "http://www.vendor.example/Userdativ/sc/ppwcwn/remove.asp";
                    break;

                default:
                    sQuery = "http://www.vendor.example/Userdativ/en/ppwcwn/remove.asp";
                    break;
            }

            string sSN = null;
            string sEmail = null;
            try
            {
                // If the WCPF_ACTIVE_FILE path is empty or the file does not exist, sSN and sEmail stay
                // null and the plain page is opened.
                string path = GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_ACTIVE_FILE);
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    // A 1024-character buffer is passed with its capacity, and the text it
                    // receives is split into lines at '\n'.
                    StringBuilder strBuilder = new StringBuilder(1024);
                    RegActive.GetLocalRegisterFileString(path, strBuilder, 1024);
                    string[] saTemp = strBuilder.ToString().Split('\n');
                    if (saTemp != null)
                    {
                        foreach (string stmp in saTemp)
                        {
                            // The first line containing actcode ends the search whether or not a
                            // value is taken. A value is taken only if the line splits into
                            // exactly two parts at ':' and the second part is 16 characters long;
                            // a line with two colons gives three parts and is skipped.
                            if (stmp.Contains("actcode"))
                            {
                                string[] a = stmp.Split(':');
                                if (a.Length == 2)
                                {
                                    if (a[1].Length == 16)
                                    {
                                        sSN = "?sn=" + a[1];
                                    }
                                }
                                break;
                            }
                        }
                        foreach (string stmp in saTemp)
                        {
                            // The first line containing email ends this search too. It uses the
                            // same two-part rule without a length check, and the value is
                            // lowercased.
                            if (stmp.Contains("email"))
                            {
                                string[] a = stmp.Split(':');
                                if (a.Length == 2)
                                {
#pragma warning disable CA1304 // Specify CultureInfo
                                    sEmail = "&email=" + a[1].ToLower();
#pragma warning restore CA1304 // Specify CultureInfo
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading is logged as critical, and the page is still opened
                // with whatever values were found before the failure.
                GetSystem().WriteLog(LOGNAME, LOG_LEVEL.ERROR, "OnDeleteSoft Exception: " + ex.Message);
            }

            // The email is appended only after a serial, because it starts with '&' and relies on
            // the '?' that sSN begins with. The result is the base page, then "?sn=", then the
            // serial, then "&email=" and the address.
            if (!string.IsNullOrEmpty(sSN))
            {
                sQuery += sSN;
                if (!string.IsNullOrEmpty(sEmail))
                {
                    sQuery += sEmail;
                }
            }
            GetSystem().GoURL(sQuery);
        }
        /// <summary>
        /// Stops sync through GoogleSyncCmd, shows the About window modally with no taskbar entry,
        /// then starts sync again. Unlike the other dialog commands, it does not set the auto-scan
        /// lock.
        /// </summary>
        void OnAboutProduct(object sender, EventArgs e)
        {
            GoogleSyncCmd(GoogleSyncWork.GSW_STOP);           
            AboutProductWnd oAbout = new AboutProductWnd();
            oAbout.Owner = this;
            oAbout.ShowInTaskbar = false;
            oAbout.ShowDialog();
            oAbout = null;
            GoogleSyncCmd(GoogleSyncWork.GSW_START);           
        }
        #endregion

        /// <summary>
        /// Shows or collapses the second GridSplitter, in child order, inside grMainClient; the
        /// first splitter is counted and passed over. With fewer than two splitters, nothing
        /// changes. The exact type comparison means classes derived from GridSplitter are not
        /// counted.
        /// </summary>
        void EnableRightSplitter(bool bEnable)
        {
            int splitterIndex = 0;
            foreach (UIElement element in grMainClient.Children)
            {
                if (element.GetType() == typeof(GridSplitter))
                {
                    if (splitterIndex == 1)
                    {
                        if (bEnable == false)
                            element.Visibility = Visibility.Collapsed;
                        else
                            element.Visibility = Visibility.Visible;
                        break;
                    }
                    splitterIndex++;
                }
            }
        }
        /// <summary>
        /// Removes the first GridSplitter in grObj when bEnable is false. When bEnable is true and
        /// the grid has no splitter, it adds one, so calling it twice with true still leaves a
        /// single splitter.
        /// </summary>
        void EnableSplitter(ref Grid grObj, bool bEnable)
        {
            bool bExistSplitter = false;
            foreach (UIElement element in grObj.Children)
            {
                if (element.GetType() == typeof(GridSplitter))
                {
                    if (bEnable == false)
                    {
                        grObj.Children.Remove(element);
                    }
                    else
                    {
                        bExistSplitter = true;
                    }
                    // The loop stops right after Remove, so enumeration never continues over a
                    // changed child collection.
                    break;
                }
            }
            if (bExistSplitter == false && bEnable == true)
            {
                // The new splitter stretches across the grid, sits at the bottom of row 0 and is 5
                // pixels tall, so it forms a horizontal bar between rows 0 and 1. It is not
                // focusable, so it never takes keyboard focus.
                GridSplitter gridSplitter = new GridSplitter();
                gridSplitter.Focusable = false;
                gridSplitter.HorizontalAlignment = HorizontalAlignment.Stretch;
                gridSplitter.VerticalAlignment = VerticalAlignment.Bottom;
                Grid.SetRow(gridSplitter, 0);
                gridSplitter.Height = 5;
                grObj.Children.Add(gridSplitter);
            }
        }
        /// <summary>
        /// Switches the lower-left area between gCate and gTag. When bVisible is true, bCloseTree
        /// false shows gCate and bCloseTree true shows gTag. When bVisible is false, gCate is shown
        /// whatever bCloseTree is.
        /// </summary>
        void SetLeftButtomVisible(bool bVisible, bool bCloseTree)
        {
            if (bVisible == true)
            {
                if (bCloseTree == false)
                {
                    gCate.Visibility = Visibility.Visible;
                    gTag.Visibility = Visibility.Collapsed;
                }
                else
                {
                    gCate.Visibility = Visibility.Collapsed;
                    gTag.Visibility = Visibility.Visible;
                }
            }
            else
            {
                gTag.Visibility = Visibility.Collapsed;
                gCate.Visibility = Visibility.Visible;
            }

            if (gLeft.RowDefinitions.Count > 1)
            {
                if (bVisible == true)
                {
                    if (bCloseTree == false)
                    {
                        gCate.Visibility = Visibility.Visible;
                        gTag.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        gCate.Visibility = Visibility.Collapsed;
                        gTag.Visibility = Visibility.Visible;
                    }
                }
            }

        }
        /// <summary>
        /// Runs when the left show animation ends. Passing null removes the animation so that the
        /// local Height values take effect. The rows then end at 1* for the top and 2* for the
        /// bottom, so the bottom row gets two thirds of the height.
        /// </summary>
        void LBHVisibleCompleted(object sender, EventArgs e)
        {
            gLeft.RowDefinitions[1].BeginAnimation(RowDefinition.HeightProperty, null);
            GridLength _a = new GridLength(2, GridUnitType.Star);
            gLeft.RowDefinitions[1].Height = _a;
            GridLength _b = new GridLength(1, GridUnitType.Star);
            gLeft.RowDefinitions[0].Height = _b;
        }
        /// <summary>
        /// Runs when the left hide animation ends. It removes the animation, sets the bottom row to
        /// 0* and lets the top row take all the height.
        /// </summary>
        void LBHHiddenCompleted(object sender, EventArgs e)
        {
            gLeft.RowDefinitions[1].BeginAnimation(RowDefinition.HeightProperty, null);
            GridLength _a = new GridLength(0, GridUnitType.Star);
            gLeft.RowDefinitions[1].Height = _a;
            GridLength _b = new GridLength(1, GridUnitType.Star);
            gLeft.RowDefinitions[0].Height = _b;
        }
        /// <summary>
        /// Animates row 1 of gMiddle over 100 ms; nothing happens unless the grid has at least two
        /// rows. Showing returns early if the row already has height; otherwise it sets the top row
        /// to 1* and grows the bottom row from 0* to 1*. Hiding shrinks the bottom row to 0*,
        /// starting from its current share of the top row.
        /// </summary>
        void SetMiddleButtomVisible(bool bVisible)
        {
            if (gMiddle.RowDefinitions.Count > 1)
            {
                if (bVisible == true)
                {
                    if (gMiddle.RowDefinitions[1].ActualHeight > 0)
                        return;
                    GridLength trMidTop1 = new GridLength(1, GridUnitType.Star);
                    gMiddle.RowDefinitions[0].Height = trMidTop1;
                    GridLengthAnimation ani = new GridLengthAnimation();
                    ani.Completed += new EventHandler(RBHVisibleCompleted);
                    GridLength _On = new GridLength(1, GridUnitType.Star);
                    GridLength _Off = new GridLength(0, GridUnitType.Star);
                    ani.To = _On;
                    ani.From = _Off;
                    ani.Duration = TimeSpan.FromMilliseconds(100);
                    // HoldEnd keeps the final value in place until RBHVisibleCompleted removes the
                    // animation and sets fixed heights.
                    ani.FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd;
                    gMiddle.RowDefinitions[1].BeginAnimation(RowDefinition.HeightProperty, ani);
                }
                else
                {
                    // Both heights are truncated to whole pixels, and the top is kept at least 1
                    // so the division cannot be by zero. For example, a top of 300 and a bottom of
                    // 150 give a starting value of 0.5*.
                    double dTop = (int)gMiddle.RowDefinitions[0].ActualHeight;
                    double dBottom = (int)gMiddle.RowDefinitions[1].ActualHeight;
                    if (dTop < 1) dTop = 1;
                    double dResult = dBottom / dTop;
                    GridLength ratioTemp = new GridLength(dResult, GridUnitType.Star);
                    GridLengthAnimation ani = new GridLengthAnimation();
                    ani.Completed += new EventHandler(RBHHiddenCompleted);
                    GridLength _On = new GridLength(0, GridUnitType.Star);
                    ani.To = _On;
                    ani.From = ratioTemp;
                    ani.Duration = TimeSpan.FromMilliseconds(100);
                    ani.FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd;
                    gMiddle.RowDefinitions[1].BeginAnimation(RowDefinition.HeightProperty, ani);
                }
            }
        }
        /// <summary>
        /// Runs when the middle show animation ends. It removes the animation and sets both rows to
        /// 1*, so they split the height equally.
        /// </summary>
        void RBHVisibleCompleted(object sender, EventArgs e)
        {
            gMiddle.RowDefinitions[1].BeginAnimation(RowDefinition.HeightProperty, null);
            GridLength _Off = new GridLength(1, GridUnitType.Star);
            gMiddle.RowDefinitions[1].Height = _Off;
            GridLength _On = new GridLength(1, GridUnitType.Star);
            gMiddle.RowDefinitions[0].Height = _On;
        }
        /// <summary>
        /// Runs when the middle hide animation ends. It removes the animation and leaves the bottom
        /// row at 0* and the top row at 1*.
        /// </summary>
        void RBHHiddenCompleted(object sender, EventArgs e)
        {
            gMiddle.RowDefinitions[1].BeginAnimation(RowDefinition.HeightProperty, null);
            GridLength _a = new GridLength(0, GridUnitType.Star);
            gMiddle.RowDefinitions[1].Height = _a;
            GridLength _b = new GridLength(1, GridUnitType.Star);
            gMiddle.RowDefinitions[0].Height = _b;
        }
        /// <summary>
        /// Toggles the status bar based on IsStatusBarExist. It collapses sbStatus and sets row 3
        /// of grAll to 0 pixels, or shows sbStatus with a 21-pixel row. The flag itself is not
        /// changed here.
        /// </summary>
        private void StatusBarSwitch_Click(object sender, RoutedEventArgs e)
        {
            if (IsStatusBarExist)
            {
                sbStatus.Visibility = Visibility.Collapsed;
                GridLength _off = new GridLength(0, GridUnitType.Pixel);
                grAll.RowDefinitions[3].Height = _off;
            }
            else
            {
                sbStatus.Visibility = Visibility.Visible;
                GridLength _on = new GridLength(21, GridUnitType.Pixel);
                grAll.RowDefinitions[3].Height = _on;
            }
        }

        /// <summary>
        /// Negative stored widths count as unset, so the first resize sets them. m_fLastRightWidth
        /// becomes 2/5 of the window width, and m_fActionWidth becomes 1/5 of it but at least 200.
        /// A 1000-pixel window gives 400 and 200; a 1500-pixel window gives 600 and 300.
        /// </summary>
        void MainWnd_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (m_fLastRightWidth < 0)
            {
                m_fLastRightWidth = (e.NewSize.Width * 2) / 5;
            }
            if (m_fActionWidth < 0)
            {
                m_fActionWidth = Math.Max(200, ((e.NewSize.Width * 1) / 5));
            }

            // Above 1200 pixels, SpaceWidth gets the full iAvailableFreeSpaceNeed. Below that, it
            // loses the shortfall and is clamped at 0. With a need of 150, a width of 1100 gives
            // 50, and a width of 1000 gives -50, which is clamped to 0.
            if (e.NewSize.Width > 1200)
            {
                SpaceWidth = iAvailableFreeSpaceNeed;
            }
            else
            {
                int nSpace = iAvailableFreeSpaceNeed - (int)(1200 - e.NewSize.Width);
                if (nSpace > iAvailableFreeSpaceNeed) nSpace = iAvailableFreeSpaceNeed;
                if (nSpace < 0) nSpace = 0;
                SpaceWidth = nSpace;
            }

            UpdateRightMaxWidth();
        }
        /// <summary>
        /// Gives the right panel whatever is left of grMainClient after column 1's minimum width,
        /// gCate's width and 18 pixels, and sets it to 0 if the result is not positive. For
        /// example, 1000 - 300 - 250 - 18 leaves 432.
        /// </summary>
        void UpdateRightMaxWidth()
        {
            double dNewRightWidth = grMainClient.ActualWidth - grMainClient.ColumnDefinitions[1].MinWidth - gCate.ActualWidth - 18;
            if (dNewRightWidth > 0)
                RightPanelWidth = dNewRightWidth;
            else
                RightPanelWidth = 0;
        }

        void CloseSearchClick(object sender, RoutedEventArgs e)
        {
            GetSystem().QuickDBSearch(new Guid(), "", false);
        }

        /// <summary>
        /// Sets IndexBarHeight to gCate's height less 30, or to 0 if that is not positive. Both
        /// size handlers below call it, so it follows resizes of either area.
        /// </summary>
        void DetermineIndexBarHeight()
        {
            double dNewIndexBarHeight = gCate.ActualHeight - 30;
            if (dNewIndexBarHeight > 0)
                IndexBarHeight = dNewIndexBarHeight;
            else
                IndexBarHeight = 0;
        }
        void gList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DetermineIndexBarHeight();
        }
        void gTag_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DetermineIndexBarHeight();
        }

        private void DeleteContact_Click(object sender, RoutedEventArgs e)
        {
#pragma warning disable CA1062 // Validate arguments of public methods
            // Forwards the click, with the same sender and arguments, to OnDeleteCard.
            OnDeleteCard(sender, e);
#pragma warning restore CA1062 // Validate arguments of public methods
        }

        /// <summary>
        /// Opens the Skype dialog only when exactly one card is selected and that card reports
        /// IsSkypeable; in any other case nothing happens.
        /// </summary>
        private void Skype_Click(object sender, RoutedEventArgs e)
        {
            if (GetSystem().GetGlobalObj().CardCollection.GetSelectCards().Count == 1)
            {
                WSCard card = GetSystem().GetGlobalObj().CardCollection.GetSelectCards()[0];
                if (card.IsSkypeable == true)
                {
                    WSypeOutDlg dlg = new WSypeOutDlg();
                    dlg.Owner = this;
                    dlg.Card = card;
                    dlg.ShowDialog();
                    card = dlg.Card;
                }
            }
        }

        /// <summary>
        /// Marks the current card, not the selection, as the start of a route and shows a hint in
        /// the status bar. If there is no current card, nothing happens.
        /// </summary>
        void RoutePlanBegin_Click(object sender, RoutedEventArgs e)
        {
            WSCard card = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();
            if (card != null)
            {
                WSSystem.GetSystem().GetGlobalObj().CardCollection.SetPathStartCard(card);
                GetSystem().GetCommand().RunShowHintinStatusBar(GetString(MLG_MAINFRAME.strID.ID_ROUTE_STARTED));
            }
        }
    }
}
