/*
 * A modal WPF window that attaches to a running Skype client through the Skype control API
 * window-message handshake, then performs one pending action: calling a Skype ID, calling a phone
 * number, opening a chat or sending an SMS. The public entry points (CallPhone, CallID, Msg, SMS)
 * store the target and the action, then call ShowDialog. Once the window handle exists and Connect
 * has run, a Discover message is broadcast and a 100 ms timer waits for the reply. The WndProc
 * hook receives the Attach result: success stops the timer, runs DoAction and closes the window,
 * while refusal or a timeout shows an error and closes it. Every action goes through the COM Skype
 * object created in the constructor, and if that creation failed, every entry point returns early.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Forms;

using WSBUtility;
using MiriVio;
using WSBSystem;

using SKYPE4COMLib;

using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxButton = System.Windows.MessageBoxButton;
using ProgressBar = System.Windows.Controls.ProgressBar;
using Application = System.Windows.Forms.Application;
using Object = System.Object;
using UserControl = System.Windows.Controls.UserControl;

namespace WSAUtilityUI
{    
    /// <summary>
    /// WSASkypeWnd.xaml 的交互逻辑
    /// </summary>
    public partial class WSASkypeWnd : Window
    {       
        /// <summary>
        /// Owner window passed by the latest entry-point call; it is stored here.
        /// </summary>
        private Window m_UIParent = null;

        /// <summary>
        /// Set once the HWND exists and the Skype messages are registered. ConnectSkype runs only
        /// when this flag and m_bConnect are both true.
        /// </summary>
        private bool m_bSourceinitfinial = false;
        private bool m_bConnect = false;
        /// <summary>
        /// Own window handle, sent as wParam of the Discover broadcast so the Skype client knows
        /// where to send the Attach reply.
        /// </summary>
        private IntPtr m_hWnd = new IntPtr(0);

        /// <summary>
        /// Message IDs returned by RegisterWindowMessage for the two Skype control API names; they
        /// stay 0 until OnSourceInitialized runs.
        /// </summary>
        private int uiGlobal_MsgID_SkypeControlAPIAttach = 0;
        private int uiGlobal_MsgID_SkypeControlAPIDiscover = 0;
        /// <summary>
        /// Handle the Skype client sends as wParam with a successful Attach reply.
        /// </summary>
        private IntPtr hGlobal_SkypeAPIWindowHandle = new IntPtr(0);

        /// <summary>
        /// Win32 imports used to register the API message names and to broadcast the Discover
        /// request.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessage")]
        public static extern int RegisterWindowMessage(string msgName);
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern Int32 SendMessage(IntPtr hwnd, Int32 wMsg,
        IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", EntryPoint = "PostMessageA")]
        public static extern Int32 PostMessage(IntPtr hwnd, Int32 wMsg,
        IntPtr wParam, IntPtr lParam);
        
        /// <summary>
        /// Standard Win32 message number for WM_COPYDATA and the broadcast target handle passed to
        /// PostMessage.
        /// </summary>
        int WM_COPYDATA = 0x004A;
        int HWND_BROADCAST = 0xFFFF;

        /// <summary>
        /// Status codes the Skype client sends in lParam of the Attach message; WndProc casts
        /// lParam straight to this enum.
        /// </summary>
        enum SkypeRTN
        {
            SKYPECONTROLAPI_ATTACH_SUCCESS = 0,
            SKYPECONTROLAPI_ATTACH_PENDING_AUTHORIZATION = 1,
            SKYPECONTROLAPI_ATTACH_REFUSED = 2,
            SKYPECONTROLAPI_ATTACH_NOT_AVAILABLE = 3,
            SKYPECONTROLAPI_ATTACH_API_AVAILABLE = 0x8001
        }

        /// <summary>
        /// Localized string table; reached from outside through the Text property.
        /// </summary>
        MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();

        public MLG_WOPTIONDLG Text
        { get { return m_Mlg; } }

        /// <summary>
        /// Looks up a localized UI string by ID and returns "" when no system object exists yet.
        /// </summary>
        public string GetString(MLG_WOPTIONDLG.strID sID)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
        		return WSBSystem.WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", (int)(sID));
            else
                return "";
        }

        /// <summary>
        /// COM entry point to the Skype client. It stays null when creation fails, and each public
        /// action checks for that first.
        /// </summary>
        SKYPE4COMLib.Skype m_skyMan = null;

        WSBSystem.WSSystem GetSystem()
		{
			return WSBSystem.WSSystem.GetSystem();
		}

        /// <summary>
        /// Creating the Skype COM object fails when the client is not installed. The user is then
        /// offered a download page chosen from the OS language; otherwise a one-time first-launch
        /// notice may be shown. InitializeComponent runs in both cases.
        /// </summary>
        public WSASkypeWnd( Window parent )
        {
            bool bICatch = false;
            try
            {
                m_skyMan = new Skype();
            }
            catch( Exception )
            {
                bICatch = true;
            }

            // On failure only a message box and an optional browser page appear; the window is
            // still built, but later calls do nothing because m_skyMan is null.
            if( bICatch )
            {
                string strDonwPage = null;

                // A download page is chosen only if the user answers Yes; any other answer leaves
                // strDonwPage null, so no URL is opened.
                if( GetSystem().ShowMessageBox(
                 GetString(MLG_WOPTIONDLG.strID.ID_SKYPE_ERR_NOTEXIST),
                 MessageBoxButton.YesNo,
                 null,
                 MessageBoxImage.Asterisk) == MessageBoxResult.Yes )
                {
                    // The low byte of the OS language ID picks the page; a value with no case
                    // falls to the default page.
                    switch( GetSystem().GetProduct().OSLanguage % 256 )
                    {
                    case 0x04: // 网站的语言有两种，简体中文，和繁体中文
                        {
                            // For this low byte the full language ID is compared, so two page
                            // variants can be chosen. Any other full value leaves strDonwPage null
                            // and no page opens.
                            switch( GetSystem().GetProduct().OSLanguage )
                            {
                            case 0x0804: // 简体中文
                            case 0x1004:
                                strDonwPage = "http://www.skype.com/zh-Hans/download-skype/skype-for-windows/downloading/";
                                break;
                            case 0x0404: // 繁体中文
                            case 0x0C04:
                            case 0x7C04:
                                strDonwPage = "http://www.skype.com/zh-Hant/download-skype/skype-for-windows/downloading/";
                                break;
                            }
                            break;
                        }
                    case 0x07:
                        strDonwPage = "http://www.skype.com/de/download-skype/skype-for-windows/downloading/";
                        break;
                    case 0x0a:
                        strDonwPage = "http://www.skype.com/es/download-skype/skype-for-windows/downloading/";
                        break;
                    case 0x0c:
                        strDonwPage = "http://www.skype.com/fr/download-skype/skype-for-windows/downloading/";
                        break;
                    case 0x10:
                        strDonwPage = "http://www.skype.com/it/download-skype/skype-for-windows/downloading/";
                        break;
                    case 0x11:
                        strDonwPage = "http://www.skype.com/ja/download-skype/skype-for-windows/downloading/";
                        break;
                    case 0x12:
                        strDonwPage = "http://www.skype.com/ko/download-skype/skype-for-windows/downloading/";
                        break;

                    case 0x13:
                        strDonwPage = "http://www.skype.com/de/download-skype/skype-for-windows/downloading/";
                        break;
                    case 0x16:
                        strDonwPage = "http://www.skype.com/nl/download-skype/skype-for-windows/downloading/";
                        break;
                    default:
                        strDonwPage = "http://www.skype.com/en/download-skype/skype-for-windows/downloading/";
                        break;
                    }
                }

                if(! String.IsNullOrEmpty( strDonwPage ))
                { 
                    GetSystem().GoURL(strDonwPage);
                }
            }
            else
            {
                // Shows the install notice only on the first successful launch for the current
                // project, then clears the flag so it never repeats.
                if( GetSystem().GetCurrProject().IsFirstTimeLaunchSkype )
                {
                    WSASkypeNotifyInstall dialog = new WSASkypeNotifyInstall();
                    dialog.Owner = parent;
                    dialog.ShowDialog();

                    GetSystem().GetCurrProject().IsFirstTimeLaunchSkype = false;
                }
            }

            InitializeComponent();
        }

        /// <summary>
        /// The HWND first exists at this point, so the message hook, the handle capture and the
        /// message registration all happen here before any Discover broadcast.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "OnSourceInitialized 1" );

            base.OnSourceInitialized(e);

            // Hooking WndProc lets this WPF window receive the Attach replies that the Skype
            // client sends to its HWND.
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;

            hwndSource.AddHook(WndProc);

            WindowInteropHelper wndInterop = new WindowInteropHelper(this);
            IntPtr hwnd = wndInterop.Handle;

            m_hWnd = hwnd;

            // RegisterWindowMessage returns the same ID for the same name in every process, which
            // is how this window and the Skype client agree on message numbers.
            uiGlobal_MsgID_SkypeControlAPIAttach = RegisterWindowMessage("SkypeControlAPIAttach");
            uiGlobal_MsgID_SkypeControlAPIDiscover = RegisterWindowMessage("SkypeControlAPIDiscover");

            hGlobal_SkypeAPIWindowHandle = new IntPtr(0);

            // Must be set before ConnectSkype is called below. If Connect already ran before the
            // handle existed, this call does the pending broadcast.
            m_bSourceinitfinial = true;

            GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "OnSourceInitialized 2");

            ConnectSkype();

            GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "OnSourceInitialized 3");
        }


        /// <summary>
        /// Marks that a connection is wanted and tries to start it. The Loaded handler and the
        /// Connect button both come here; nothing is broadcast until OnSourceInitialized has
        /// finished.
        /// </summary>
        public void Connect()
        {
            m_bConnect = true;

            ConnectSkype();
        }
        private void ConnectSkype()
        {
            this.GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "ConnectSkype 1");
            // Both preconditions are needed: the Discover broadcast carries m_hWnd and the
            // registered message ID, which exist only after OnSourceInitialized.
            if (m_bConnect && m_bSourceinitfinial)
            {
                // Resets the handshake state so the timer judges only the replies to this attempt.
                m_bAuthRequest = true;
                m_bAuthRespone = false;
                m_bAuthAccess = false;
                m_nCheckTime = 0;

                //这里定时器主要是为了检测软件登录成功或失败
                m_ChkAuthTimer = new System.Timers.Timer();
                m_ChkAuthTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.ChkAuthTimer_Elapsed);
                // Ticks every 100 ms on a thread-pool thread, not the UI thread.
                m_ChkAuthTimer.Interval = 100;
                m_ChkAuthTimer.Enabled = true;

                GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "ConnectSkype 2");
                // Announces this window to every top-level window; a running Skype client answers
                // with the Attach message to m_hWnd.
                PostMessage(new IntPtr(HWND_BROADCAST), uiGlobal_MsgID_SkypeControlAPIDiscover, m_hWnd, new IntPtr(0));



                GetSystem().WriteLog("sKYPE", LOG_LEVEL.INFO, "ConnectSkype 3");
            }

        }

        /// <summary>
        /// Timeout watchdog for the handshake. It stops once request, response and access are all
        /// set, and otherwise counts ticks and re-broadcasts Discover.
        /// </summary>
        private void ChkAuthTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (m_bAuthRequest && m_bAuthRespone && m_bAuthAccess)
            {
                m_ChkAuthTimer.Stop();
                m_ChkAuthTimer.Enabled = false;
            }
            else
            {
                m_nCheckTime++;
                // At 100 ms per tick the attempt is abandoned on tick 131, about 13.1 seconds
                // after the start.
                if (m_nCheckTime > 130)
                {
                    m_ChkAuthTimer.Stop();
                    m_ChkAuthTimer.Enabled = false;

                    GetSystem().ShowMessageBox(
                        GetString(MLG_WOPTIONDLG.strID.ID_SKYPE_ERR_CNT_FAIL),
                        MessageBoxButton.OK,
                        null,
                        MessageBoxImage.Asterisk);

                    m_bAuthRequest = false;

                    // The timer thread cannot close the window directly, so Close is routed
                    // through the OnCloseW event and Dispatcher.Invoke onto the UI thread.
                    OnCloseW += new EventHandler(this.WSBSkypeWnd_OnCloseW);
                    this.Dispatcher.Invoke(this.OnCloseW, this, EventArgs.Empty);
                }

                // Re-broadcasts Discover on ticks 29, 59, 89 and 119 (about every 3 s), but only
                // while no pending-authorization reply has arrived.
                if (m_nCheckTime % 30 == 29)
                {
                    if (!m_bAuthRespone)
                    {
                        PostMessage(new IntPtr(HWND_BROADCAST), uiGlobal_MsgID_SkypeControlAPIDiscover, m_hWnd, new IntPtr(0));
                    }
                }
            }
        }//end of void 

        private void WSBSkypeWnd_OnCloseW(object sender, System.EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Reads the text of a WM_COPYDATA payload from a COPYDATASTRUCT pointer and records the
        /// login user when the text contains the CURRENTUSERHANDLE reply.
        /// </summary>
        protected unsafe string TransMsg(IntPtr lParam)
        {
            COPYDATASTRUCT* cst = (COPYDATASTRUCT*)lParam;
            int length = (int)cst->cbData;

            // Caps the copy at 1000 bytes; longer payloads are cut off.
            length = Math.Min(length, 1000);

            byte* lpMsg = (byte*)cst->lpData;

            char[] msg = new char[length];
            // Each byte is widened to one char, so the payload is read as single-byte text.
            for (int i = 0; i < length; i++)
                msg[i] = (char)(lpMsg[i]);

            String strMsg = new String(msg);

            string info = "CURRENTUSERHANDLE ";
            // When the prefix is found, the handle is the text after the prefix length:
            // "CURRENTUSERHANDLE abc" yields "abc".
            int index = strMsg.IndexOf(info);
            if(index >= 0)
            {
                m_LoginUser = strMsg.Substring(info.Length);
            }

            return strMsg;
        }

        ///////////////////////////////////////////////////////

        private string m_LoginUser;
        /// <summary>
        /// Handshake flags: request is set when Discover is sent, response on a
        /// pending-authorization reply, and access on attach success.
        /// </summary>
        private bool m_bAuthRequest;
        private bool m_bAuthRespone;
        private bool m_bAuthAccess;

        /// <summary>
        /// Created anew on each ConnectSkype call; m_nCheckTime counts its ticks.
        /// </summary>
        private System.Timers.Timer m_ChkAuthTimer;
        private int m_nCheckTime;

        /// <summary>
        /// Target handle or phone number for the pending action, and the SMS body used only by the
        /// SMS action.
        /// </summary>
        private string m_strUserName;
        private string m_strSMS;

        /// <summary>
        /// Action chosen by the entry point and run by DoAction after a successful attach.
        /// </summary>
        private SkypeAction m_SA;

        /// <summary>
        /// Dispatches the stored action; a value with no case does nothing.
        /// </summary>
        void DoAction()
        {
            switch (m_SA)
            {
                case SkypeAction.SA_CALL_ID:
                    DoCallID();
                    break;
                case SkypeAction.SA_CALL_PHONE:
                    DoCallPhone();
                    break;
                case SkypeAction.SA_MSG:
                    DoMsg();
                    break;
                case SkypeAction.SA_SMS:
                    DoSMS();
                    break;

            }
        }

        /// <summary>
        /// Hook on the window procedure. It handles Skype Attach replies and claims WM_COPYDATA;
        /// every other message passes through unhandled.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            bool bProcess = false;

            if (msg == this.uiGlobal_MsgID_SkypeControlAPIAttach)
            {
                // The Attach status travels in lParam; a value outside the enum reaches the
                // default case and is ignored.
                SkypeRTN param = (SkypeRTN)((Int32)lParam);

                GetSystem().WriteLog(
                        "sKYPE",
                        LOG_LEVEL.INFO,
                        "WndProc " + param.ToString());

                switch (param)
                {
                    // Success ends the handshake: the timer stops first so it cannot time out and
                    // close the window while the action runs.
                    case SkypeRTN.SKYPECONTROLAPI_ATTACH_SUCCESS:
                        m_bAuthAccess = true;

                        m_ChkAuthTimer.Stop();
                        m_ChkAuthTimer.Enabled = false;

                        // The action runs before Close, while the COM connection is known to be
                        // usable.
                        DoAction();

                        Close();

                        this.hGlobal_SkypeAPIWindowHandle = wParam;
                        break;
                    case SkypeRTN.SKYPECONTROLAPI_ATTACH_PENDING_AUTHORIZATION:
                        // Recording the response stops the timer's periodic Discover
                        // re-broadcasts, but the timeout keeps counting until access is granted.
                        m_bAuthRespone = true;
                        //授权申请被应用程序接受.
                        break;
                    case SkypeRTN.SKYPECONTROLAPI_ATTACH_REFUSED:
                        // On refusal the timer is stopped before the message box so the timeout
                        // cannot show a second error.
                        m_ChkAuthTimer.Stop();
                        m_ChkAuthTimer.Enabled = false;
                        GetSystem().ShowMessageBox(
                        GetString(MLG_WOPTIONDLG.strID.ID_SKYPE_ERR_CNT_REFUSED),
                        MessageBoxButton.OK,
                        null,
                        MessageBoxImage.Asterisk);
                        Close();
                        //授权申请被拒绝.
                        break;
                    case SkypeRTN.SKYPECONTROLAPI_ATTACH_NOT_AVAILABLE:
                        //授权凭证无效, 需要重新获取. 
                        break;
                    case SkypeRTN.SKYPECONTROLAPI_ATTACH_API_AVAILABLE:
                        //Skype客户端已经开启可以接受授权申请.
                        break;
                    default:
                        break;
                }
            }

            //NATIVE 反馈给VC发送的WM_COPYDATA. 
            if (msg == WM_COPYDATA)
            {
                // WM_COPYDATA is claimed and answered with 1 so it is not processed again.
                bProcess = true;
            }

            if (bProcess)
            {
                //防止重复处理, 而引起的闪退. 
                handled = true;
                return new IntPtr(1);
            }

            return IntPtr.Zero;

        }//end of Wnd

        /// <summary>
        /// Calls a phone number through Skype. Numbers without a leading '+' go to a correction
        /// dialog first, and numbers with an extension are dialed without it after a notice. On
        /// return, strPhoneNumber holds the number used and bFix is true whenever the window was
        /// shown.
        /// </summary>
        public void CallPhone(ref string strPhoneNumber, ref bool bFix, Window wndParent)
        {
            GetSystem().WriteLog(
                        "sKYPE",
                        LOG_LEVEL.INFO,
                        "CallPhone 1");

            // Without a Skype COM object nothing happens, and bFix keeps the caller's value.
            if (m_skyMan == null)
                return;

            GetSystem().WriteLog(
                        "sKYPE",
                        LOG_LEVEL.INFO,
                        "CallPhone 2");

            m_UIParent = wndParent;

            // Returns early on a null or empty number, which also keeps the [0] index below in
            // range.
            if (String.IsNullOrEmpty(strPhoneNumber))
            {
                return;
            }

            GetSystem().WriteLog(
                        "sKYPE",
                        LOG_LEVEL.INFO,
                        "CallPhone 3");
                        
            if( '+' != strPhoneNumber[0] )
            {
        	    WSASkypePhoneFixDlg wndFix = new WSASkypePhoneFixDlg();
        	    
        	    if( wndParent != null )
        	    	wndFix.Owner = wndParent;
        	   
        	    wndFix.ShowPhone = strPhoneNumber;
        	    
        	    // Cancelling the fix dialog aborts the call without showing this window.
        	    if( ! wndFix.ShowDialog().Value ) // 必须要返回才能检查. 
        	        return;
        	    
        	    // bFix marks that the dialog changed the number, and the corrected number is
        	    // passed back to the caller.
        	    if( strPhoneNumber != wndFix.ShowPhone )
        	    {
        	        bFix = true;
        	        strPhoneNumber = wndFix.ShowPhone;
        	    }
            }
            else
            {
                // Numbers that already start with '+' are normalized by the utility, which sets
                // bFix.
                bFix = WSUtility.FixPhoneBeforeSkypout(ref strPhoneNumber);

                GetSystem().WriteLog(
                    "sKYPE",
                    LOG_LEVEL.INFO,
                    "CallPhone 4");
        	}
 
            GetSystem().WriteLog(
                        "sKYPE",
                        LOG_LEVEL.INFO,
                        "CallPhone 5");

            m_strUserName = strPhoneNumber;

            string strExtion = null;
            string strInnerPhone = null;

            // Splits the number into the dialable part and any extension.
            KernelAddressPhone.GetPhoneNumberExt(strPhoneNumber, out strInnerPhone, out strExtion);

            // Skype is given only the number without the extension, after a notice that shows both
            // parts.
            if (!string.IsNullOrEmpty(strExtion))
            {
                WSASkypeNotifyExtion dlg = new WSASkypeNotifyExtion();
                dlg.Phone = strPhoneNumber;
                dlg.Extion = strExtion;

                dlg.ShowDialog();

                m_strUserName = strInnerPhone;
            }


            m_SA = SkypeAction.SA_CALL_PHONE;

            GetSystem().WriteLog(
                        "sKYPE",
                        LOG_LEVEL.INFO,
                        "CallPhone 6"); 
                        
            // Set unconditionally here, so the caller sees true whenever the call window is shown.
            bFix = true;        // 表示窗口返回, 表示获取到最新的号码的. 

            try
            {
                // Blocks until the window closes; the attach handshake and DoCallPhone run while
                // it is open. Exceptions from the dialog are swallowed.
                this.ShowDialog();
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Calls a Skype user by handle through the modal handshake window; it does nothing when
        /// the COM object is missing.
        /// </summary>
        public void CallID( string strUserName, Window wndParent )
        {
            if (m_skyMan == null)
                return;

            m_UIParent = wndParent;

            m_SA = SkypeAction.SA_CALL_ID;
            m_strUserName = strUserName;

            try
            {
                this.ShowDialog();
            }
            catch (Exception )
            {
            }
        }
        
        /// <summary>
        /// Asks for the SMS text and the recipient number, then sends through the handshake window.
        /// bFix reports whether the dialog changed the number.
        /// </summary>
        public void SMS(ref string strPhoneNumber, ref bool bFix, Window wndParent)
        {
            // Cleared first, so every early return reports that the number did not change.
            bFix = false;

            if (m_skyMan == null)
                return;

            m_UIParent = wndParent;

            WSASkypeSMSImputDlg dlg = new WSASkypeSMSImputDlg();
            dlg.Phone = strPhoneNumber;

            if( wndParent != null )
            	dlg.Owner = wndParent;
            else
               dlg.Owner = null;


            // Cancelling the input dialog returns before anything is sent.
            if( ! dlg.ShowDialog().Value )
                return;

            if( dlg.Phone != strPhoneNumber )
            {
                //搞不好，这个Dialog传回来的值和参数传进来的值不相同. 
                bFix = true;
                strPhoneNumber = dlg.Phone;
            }

            m_strSMS = dlg.Content;

            try
            {
                // An empty message body skips the handshake entirely and sends nothing.
                if (!string.IsNullOrEmpty(m_strSMS))
                {
                    m_SA = SkypeAction.SA_SMS;
                    m_strUserName = dlg.Phone;

                    this.ShowDialog();
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Opens a Skype chat with a user handle through the handshake window.
        /// </summary>
        public void Msg(string strUserName, Window wndParent)
        {
            if (m_skyMan == null)
                return;

            m_UIParent = wndParent;

            m_SA = SkypeAction.SA_MSG;
            m_strUserName = strUserName;

            try
            {
                this.ShowDialog();
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Places a call to m_strUserName (a phone number here); any COM failure is logged and
        /// reported to the user.
        /// </summary>
        private void DoCallPhone()
        {
            try
            {
                SKYPE4COMLib.ICall objCall;
                objCall = m_skyMan.PlaceCall( m_strUserName, "", "", "");
            }
            catch (Exception theException)
            {
                GetSystem().WriteLog("skype", LOG_LEVEL.ERROR, theException.Message);
                GetSystem().ShowMessageBox(
                    GetString(MLG_WOPTIONDLG.strID.ID_SKYPE_ERR_CALL_FAIL),
                    MessageBoxButton.OK,
                    null,
                    MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Calls a Skype handle only when it is already a friend. Otherwise the user is offered the
        /// add-contact dialog and no call is placed.
        /// </summary>
        private void DoCallID()
        {
            try
            {
                bool bExist = false;

                IUsers objUsers = m_skyMan.Friends;

                // Scans every friend's handle for an exact match; a match anywhere in the list
                // sets bExist.
                foreach (IUser theUser in objUsers)
                {
                    if (theUser.Handle == m_strUserName)
                    {
                        bExist = true;
                    }
                }

                if (!bExist)
                {
                    if (MessageBoxResult.Yes == GetSystem().ShowMessageBox(
                        GetString(MLG_WOPTIONDLG.strID.ID_SURE_TO_ADDSKYPE),
                        MessageBoxButton.YesNo,
                        null,
                        MessageBoxImage.Asterisk))
                    {
                        m_skyMan.Client.OpenAddContactDialog(m_strUserName);
                        // Starts the Skype client so the add-contact dialog it was asked to open
                        // is shown.
                        m_skyMan.Client.Start(false, false); //force do that
                    }
                    return;
                }

                Call call;

                call = m_skyMan.PlaceCall( m_strUserName, "", "", "");
            }
            catch (Exception theException)
            {
                GetSystem().WriteLog("skype", LOG_LEVEL.ERROR, theException.Message);
                GetSystem().ShowMessageBox(
                    GetString(MLG_WOPTIONDLG.strID.ID_SKYPE_ERR_CALL_FAIL),
                    MessageBoxButton.OK,
                    null,
                    MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Creates an outgoing SMS to m_strUserName, sets the body and sends it. A null result
        /// sends nothing, and failures are logged and reported.
        /// </summary>
        private void DoSMS()
        {
            try
            {
                SmsMessage objSmsMessage = m_skyMan.CreateSms(SKYPE4COMLib.TSmsMessageType.smsMessageTypeOutgoing,
                    m_strUserName);

                if (objSmsMessage != null)
                {
                    objSmsMessage.Body = m_strSMS;
                    objSmsMessage.Send();
                }
            }
            catch (Exception ex_msg)
            {
                GetSystem().WriteLog("skype", LOG_LEVEL.ERROR, ex_msg.Message);
                GetSystem().ShowMessageBox(
                    GetString(MLG_WOPTIONDLG.strID.ID_SKYPE_ERR_SMS_FAIL),
                    MessageBoxButton.OK,
                    null,
                    MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Opens a Skype chat window with m_strUserName; a null chat object is skipped.
        /// </summary>
        private void DoMsg()
        {
            try
            {
                IChat msgChat = m_skyMan.CreateChatWith(m_strUserName);
                if (msgChat != null)
                {
                    msgChat.OpenWindow();
                }
            }
            catch(Exception ex_msg)
            {
                GetSystem().WriteLog("skype", LOG_LEVEL.ERROR, ex_msg.Message);
                GetSystem().ShowMessageBox(
                    GetString(MLG_WOPTIONDLG.strID.ID_SKYPE_ERR_MSG_FAIL),
                    MessageBoxButton.OK,
                    null,
                    MessageBoxImage.Asterisk);
            }
        }
        private void Connect_Click(Object sender, RoutedEventArgs e)
        {
            this.Connect();
        }

        /////////////////////// CallBack /////////////////////////////////

        private void m_skyMan_UserStatus(TUserStatus Status)
        {
            
        }

        /////////////////////// CallBack /////////////////////////////////
        private void m_skyMan_OnlineStatus(User pUser, TOnlineStatus Status)
        {
        }

        public delegate void CloseWEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised only by the timeout path so that Close runs on the UI thread.
        /// </summary>
        public event EventHandler OnCloseW;

        /// <summary>
        /// Loaded runs after OnSourceInitialized, so this Connect call finds the handle ready and
        /// broadcasts at once.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Connect();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }//end of class

    /// <summary>
    /// Event data holding one ConnectResult value.
    /// </summary>
    public class ConnectEventArgs : EventArgs
    {
        public ConnectResult Result;
    }
}
