/*
 * Implements a quick-contact button that shows one card field's text next to an action icon and
 * carries out that field's action when clicked. InitBtn must run first: it stores the card, the
 * field and the action, copies the field text into ppContent, and picks the icon and tooltip. The
 * XAML binds the image and the text to ppImageSrc and ppContent. Button_Click dispatches on the
 * stored action; the four Skype actions may hand back an edited value, which, when the project is
 * writable, is written into the card and then saved by SetCardChanged to the database and to the
 * shared card collection. The font size follows the project layout setting, refreshed whenever the
 * general options change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;                   // RoutedEventArgs
using System.Windows.Documents;
using System.Windows.Media;
using WSBSystem;
using System.Windows.Media.Imaging;

namespace WSAImageView
{
    /// <summary>
    /// TextImageRelationBtn.xaml 的互動邏輯
    /// </summary>
    public partial class TextImageRelationBtn : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The registered name "ppContent" is the path the XAML TextBlock binds to through
        /// ElementName=UintAction, so it must stay equal to the CLR property name.
        /// </summary>
        public static readonly DependencyProperty ContentSrcProperty  //快速聯絡右邊的
            = DependencyProperty.Register("ppContent", typeof(string), typeof(TextImageRelationBtn));

        /// <summary>
        /// Registered as "ppImageSrc", the binding path of the XAML Image; InitBtn sets it only for
        /// actions that have an icon.
        /// </summary>
        public static readonly DependencyProperty ImageSrcProperty  //快速聯絡按鈕
            = DependencyProperty.Register("ppImageSrc", typeof(ImageSource), typeof(TextImageRelationBtn));

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Holds the field text: InitBtn fills it, the click handler reads it as the value to act
        /// on, and edits from Skype or SetCardChanged write it back.
        /// </summary>
        public string ppContent
        {
            get { return (string)GetValue(ContentSrcProperty); }
            set { SetValue(ContentSrcProperty, value); }
        }

        public ImageSource ppImageSrc
        {
            get { return (ImageSource)GetValue(ImageSrcProperty); }
            set { SetValue(ImageSrcProperty, value); }
        }

        /// <summary>
        /// The action run on click; InitBtn overwrites this default.
        /// </summary>
        private ViewAction m_action = ViewAction.SkypeCallPhone;

        /// <summary>
        /// The field shown by the button; it stays null until InitBtn runs, so the Map and Skype
        /// click paths, which dereference it, need InitBtn first.
        /// </summary>
        private MiriVio.WSField m_wsf = null;
        /// <summary>
        /// Explicit numeric values fix each action's number independently of declaration order.
        /// </summary>
        public enum ViewAction
        {
            SkypeCallPhone = 0,
            SkypeCallID = 1,
            SkypeMSG = 2,
            SkypeSMS = 3,
            Mail = 4,
            Map = 5,
            Web = 6,
            Facebook = 7,
            Twitter = 8,
            LinkedIn = 9,
            SWeibo = 10
        }
        /// <summary>
        /// The card that owns m_wsf; it may stay null, in which case SetCardChanged saves nothing.
        /// </summary>
        private MiriVio.WSCard m_CurrentCard = null;
        /// <summary>
        /// May return null; the constructor and IsProjReadOnly test for that before going further.
        /// </summary>
        private WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }
        private MLG_WSAIMAGEVIEW m_Mlg = new MLG_WSAIMAGEVIEW();

        /// <summary>
        /// String table indexed by keys such as "ID_SENDMAIL", used for the icon tooltips.
        /// </summary>
        public MLG_WSAIMAGEVIEW Text
        {
            get { return m_Mlg; }
        }


        public bool IsProjReadOnly
        {
            // Returns true only when a system, a current project and that project's read-only flag
            // all exist and are set; a missing system or project counts as writable.
            get
            {
                if (GetSystem() != null)
                {
                    if (GetSystem().GetCurrProject() != null)
                    {
                        if (GetSystem().GetCurrProject().IsReadOnly)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        public ViewAction Action
        {
            get { return m_action; }
            set
            {
                m_action = value;
            }
        }

        /// <summary>
        /// TextImageRelationBtn
        /// </summary>
        public TextImageRelationBtn()
        {
            InitializeComponent();
            // Without a system, the font is not sized and no option-change handler is attached.
            if (GetSystem() != null)
            {
                SetUISize();
                GetSystem().GetEvent().OnGeneralOptionModify += new EventHandler(TextImageRelationBtn_OnGeneralOptionModify);
            }
            // The handler attached above is removed on Unloaded so the system event stops calling
            // into this control.
            Unloaded += new RoutedEventHandler(TextImageRelationBtn_Unloaded);
        }
        private void TextImageRelationBtn_Unloaded(object sender, RoutedEventArgs e)
        {
            if (GetSystem() != null)
            {
                GetSystem().GetEvent().OnGeneralOptionModify -= TextImageRelationBtn_OnGeneralOptionModify;
            }
        }
        /// <summary>
        /// Re-reads the layout font size each time the general options change.
        /// </summary>
        private void TextImageRelationBtn_OnGeneralOptionModify(object sender, EventArgs e)
        {
            SetUISize();
        }


        /// <summary>
        /// Acts on the current ppContent, so the action always uses the text on screen.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Passed by ref to RunSkype, which may replace it and set bModify to report that the
            // user edited the value.
            string sUserName = this.ppContent;
            bool bModify = false;
            switch (m_action)
            {
                case ViewAction.Mail:
                    string sURI = sUserName;

                    System.Collections.Generic.List<string> oUri = new System.Collections.Generic.List<string>();
                    oUri.Add(sURI);
                    // The single recipient goes in a list; the other arguments are null or empty.
                    // An empty or null return means success, any other text is the error.
                    string sError = MailToUtility.SendMailToURI(oUri, null, null, string.Empty, string.Empty);

                    if (!string.IsNullOrEmpty(sError))
                    {
                        // Puts the UI string in front of the returned error text, then shows it
                        // and logs it as an error.
                        string sMail = GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_SENDMAIL_FAIL) + System.Environment.NewLine + sError;
                        GetSystem().ShowMessageBox(sMail, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                        GetSystem().WriteLog("ActionView", WSBUtility.LOG_LEVEL.ERROR, "SendMailToURI error: " + sError);
                    }
                    else
                    {
                        GetSystem().WriteLog("ActionView", WSBUtility.LOG_LEVEL.INFO, "SendMailToURI success.");
                    }
                    break;


                case ViewAction.Map:
                    // Opens the map address built by the field through the shell, so whatever
                    // handles that URL opens it.
                    System.Diagnostics.Process.Start(m_wsf.ToGoogleAddressURL());
                    break;
                case ViewAction.SkypeCallPhone:
                    // The Skype cases differ only in the SkypeAction passed; each then runs the
                    // same save-on-edit steps.
                    GetSystem().GetCommand().RunSkype(SkypeAction.SA_CALL_PHONE, ref sUserName, ref bModify);
                    // An edit is kept only when the project is writable; otherwise the returned
                    // value is dropped and the card stays as it was.
                    if (bModify &&
                        IsProjReadOnly == false)
                    {
                        ppContent = sUserName;
                        // Takes the card by ref, so m_CurrentCard can be replaced before
                        // SetCardChanged reads it.
                        GetSystem().ModifyFieldInCard(ref m_CurrentCard, m_wsf.FieldID, sUserName);
                        // Must follow ModifyFieldInCard, because it compares the card's new field
                        // text with the old m_wsf to decide whether to save.
                        SetCardChanged();
                    }
                    break;
                case ViewAction.SkypeCallID:
                    GetSystem().GetCommand().RunSkype(SkypeAction.SA_CALL_ID, ref sUserName, ref bModify);
                    if (bModify &&
                        IsProjReadOnly == false)
                    {
                        ppContent = sUserName;
                        GetSystem().ModifyFieldInCard(ref m_CurrentCard, m_wsf.FieldID, sUserName);
                        SetCardChanged();
                    }
                    break;
                case ViewAction.SkypeMSG:
                    GetSystem().GetCommand().RunSkype(SkypeAction.SA_MSG, ref sUserName, ref bModify);
                    if (bModify &&
                        IsProjReadOnly == false)
                    {
                        ppContent = sUserName;
                        GetSystem().ModifyFieldInCard(ref m_CurrentCard, m_wsf.FieldID, sUserName);
                        SetCardChanged();
                    }
                    break;
                case ViewAction.SkypeSMS:
                    GetSystem().GetCommand().RunSkype(SkypeAction.SA_SMS, ref sUserName, ref bModify);
                    if (bModify &&
                        IsProjReadOnly == false)
                    {
                        ppContent = sUserName;
                        GetSystem().ModifyFieldInCard(ref m_CurrentCard, m_wsf.FieldID, sUserName);
                        SetCardChanged();
                    }
                    break;
                case ViewAction.Web:
                    // Uses the displayed text as the URL.
                    GetSystem().GoURL(sUserName);
                    break;
                case ViewAction.Facebook:
                    // The social searches ignore ppContent and pass only the network type.
                    GetSystem().GetCommand().RunSearchSocialNetwork(SN_TYPE.SN_FACEBOOK);
                    break;
                case ViewAction.Twitter:
                    GetSystem().GetCommand().RunSearchSocialNetwork(SN_TYPE.SN_TWITER);
                    break;
                case ViewAction.LinkedIn:
                    GetSystem().GetCommand().RunSearchSocialNetwork(SN_TYPE.SN_LINKEDIN);
                    break;
                case ViewAction.SWeibo:
                    GetSystem().GetCommand().RunSearchSocialNetwork(SN_TYPE.SN_SWEIBO);
                    break;
            }
        }

        /// <summary>
        /// InitBtn
        /// </summary>
        /// <param name="action"></param>
        /// <param name="wsf"></param>
        /// <param name="aCard"></param>
        /// <param name="bIsShowImg"></param>
        public void InitBtn(ViewAction action, MiriVio.WSField wsf, MiriVio.WSCard aCard = null, bool bIsShowImg = true)
        {
            // m_wsf is set before ppContent because ppContent is read from it; a null wsf throws
            // here, outside the try, with the fields already partly set.
            m_CurrentCard = aCard;
            m_wsf = wsf;
            ppContent = m_wsf.ToString();
            m_action = action;
            Uri oUri = null;


            // Card, field, text and action are set before this block, so an icon failure still
            // leaves a working text button.
            try
            {
                switch (action)
                {
                    // Facebook, Twitter, LinkedIn and SWeibo have no case, so they get no icon or
                    // tooltip and keep any earlier ppImageSrc.
                    case ViewAction.Mail:
                        oUri = new Uri("pack://application:,,,/WSAImageView;component/Images/快速連絡icon_email.png");
                        if (oUri != null && bIsShowImg == true)
                        {
                            // The tooltip goes on the inner Image, so it shows only over the icon
                            // and not over the text.
                            ppImageSrc = BitmapFrame.Create(oUri);
                            ImageInfo.ToolTip = Text["ID_SENDMAIL"];

                        }
                        break;
                    case ViewAction.Map:
                        oUri = new Uri("pack://application:,,,/WSAImageView;component/Images/快速連絡icon_adress.png");
                        if (oUri != null && bIsShowImg == true)
                        {
                            ppImageSrc = BitmapFrame.Create(oUri);
                            ImageInfo.ToolTip = Text["ID_MAPLINK"];

                        }
                        break;
                    case ViewAction.SkypeCallPhone:
                        // SkypeCallPhone and SkypeCallID share the dial icon and tooltip; SkypeMSG
                        // and SkypeSMS share the message icon but use different tooltips.
                        oUri = new Uri("pack://application:,,,/WSAImageView;component/Images/快速連絡icon_撥號.png");
                        if (oUri != null && bIsShowImg == true)
                        {
                            ppImageSrc = BitmapFrame.Create(oUri);
                            ImageInfo.ToolTip = Text["ID_SKYPECALL"];

                        }
                        break;
                    case ViewAction.SkypeCallID:
                        oUri = new Uri("pack://application:,,,/WSAImageView;component/Images/快速連絡icon_撥號.png");
                        if (oUri != null && bIsShowImg == true)
                        {
                            ppImageSrc = BitmapFrame.Create(oUri);
                            ImageInfo.ToolTip = Text["ID_SKYPECALL"];

                        }
                        break;
                    case ViewAction.SkypeMSG:
                        oUri = new Uri("pack://application:,,,/WSAImageView;component/Images/快速連絡icon_簡訊.png");
                        if (oUri != null && bIsShowImg == true)
                        {
                            ppImageSrc = BitmapFrame.Create(oUri);
                            ImageInfo.ToolTip = Text["ID_SKYPEMSG"];

                        }
                        break;
                    case ViewAction.SkypeSMS:
                        oUri = new Uri("pack://application:,,,/WSAImageView;component/Images/快速連絡icon_簡訊.png");
                        if (oUri != null && bIsShowImg == true)
                        {
                            ppImageSrc = BitmapFrame.Create(oUri);
                            ImageInfo.ToolTip = Text["ID_SKYPESMS"];

                        }
                        break;
                    case ViewAction.Web:
                        oUri = new Uri("pack://application:,,,/WSAImageView;component/Images/快速連絡icon_website.png");
                        if (oUri != null && bIsShowImg == true)
                        {
                            ppImageSrc = BitmapFrame.Create(oUri);
                            ImageInfo.ToolTip = Text["ID_WEBLINK"];

                        }
                        break;
                }
            }
            catch (Exception)
            {
                // An icon or tooltip failure is swallowed and logged at info level; the button
                // stays without an icon.
                WSBSystem.WSSystem.GetSystem().WriteLog("ActionView", WSBUtility.LOG_LEVEL.INFO, "Btn Creat Fail");
            }
        }


        private void SetUISize()
        {
            // Both the project and its setting must exist; otherwise the font size is left
            // unchanged.
            if ((GetSystem().GetCurrProject() != null) &&
                (GetSystem().GetCurrProject().GetProjectSetting() != null))
            {
                // The int cast truncates a fractional setting, so 12.7 becomes 12.
                TBInfo.FontSize = (int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
            }

        }

        /// <summary>
        /// SetCardChanged
        /// </summary>
        private void SetCardChanged()
        {
            // With no card nothing is saved, although the click handler has already shown the
            // edited text.
            if (m_CurrentCard != null)
            {
                // Looks the field up again by FieldID, because the card now holds the edited
                // value.
                MiriVio.WSField wsfNew = m_CurrentCard.GetField(m_wsf.FieldID);
                // Saves only on a real change: if the field text was "0912" and Skype returned
                // "0913", the texts differ and the card is saved; if they are the same, nothing is
                // written.
                if (m_wsf.ToString() != wsfNew.ToString())
                {
                    // The new field becomes the reference for the next comparison.
                    m_wsf = wsfNew;
                    ppContent = wsfNew.ToString();
                    m_CurrentCard.UpdateTime(false, true, false, false, false);
                    // The card is marked AUTO_SAVE before it is written.
                    m_CurrentCard.UserFor = MiriVio.CARD_USE_FOR.CUF_MODIFY_ALL_TO_DB;
                    // Writes to the current project's database; the result is not checked, so the
                    // steps below run either way.
                    WCSQLDB.WSResult oResult = GetSystem().GetDB().SetCard(WSBSystem.WSSystem.GetSystem().GetCurrProject().DBID, m_CurrentCard, true);
                    // Refreshes the shared in-memory card collection after the database write.
                    GetSystem().GetGlobalObj().CardCollection.Update(m_CurrentCard);
                }
            }
        }

    }

    /// <summary>
    /// Attached ImageSource properties for five button states, settable from XAML as
    /// ButtonImage.NormalButtonImage and the like; no change callback is registered, so this class
    /// only stores the values.
    /// </summary>
    public static class ButtonImage
    {
        public static readonly DependencyProperty NormalButtonImageProperty = DependencyProperty.RegisterAttached("NormalButtonImage", typeof(ImageSource), typeof(ButtonImage));
        public static readonly DependencyProperty MouseOverButtonImageProperty = DependencyProperty.RegisterAttached("MouseOverButtonImage", typeof(ImageSource), typeof(ButtonImage));
        public static readonly DependencyProperty PressedButtonImageProperty = DependencyProperty.RegisterAttached("PressedButtonImage", typeof(ImageSource), typeof(ButtonImage));
        public static readonly DependencyProperty DisabledButtonImageProperty = DependencyProperty.RegisterAttached("DisabledButtonImage", typeof(ImageSource), typeof(ButtonImage));
        public static readonly DependencyProperty CheckedButtonImageProperty = DependencyProperty.RegisterAttached("CheckedButtonImage", typeof(ImageSource), typeof(ButtonImage));

        /// <summary>
        /// The Get and Set static pairs follow the attached-property naming that lets XAML find
        /// each property by name.
        /// </summary>
        public static ImageSource GetNormalButtonImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(NormalButtonImageProperty);
        }

        public static void SetNormalButtonImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(NormalButtonImageProperty, value);
        }

        public static ImageSource GetMouseOverButtonImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(MouseOverButtonImageProperty);
        }

        public static void SetMouseOverButtonImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(MouseOverButtonImageProperty, value);
        }

        public static ImageSource GetPressedButtonImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(PressedButtonImageProperty);
        }

        public static void SetPressedButtonImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(PressedButtonImageProperty, value);
        }

        public static ImageSource GetDisabledButtonImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(DisabledButtonImageProperty);
        }

        public static void SetDisabledButtonImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(DisabledButtonImageProperty, value);
        }

        public static ImageSource GetCheckedButtonImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(CheckedButtonImageProperty);
        }

        public static void SetCheckedButtonImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(CheckedButtonImageProperty, value);
        }
    }
}
