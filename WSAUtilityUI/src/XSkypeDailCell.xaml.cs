/*
 * Displays a phone number or account ID with Skype action buttons, showing only the buttons that
 * suit the cell's Type. Each button passes the current text by reference to the system command's
 * RunSkype along with its action. When RunSkype reports a correction, the cell shows the returned
 * text and sets IsFix. LineWidth follows the control's width so bound XAML elements can size to
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WSABaseUI;
using MiriVio;
using WSBSystem;

namespace WSAUtilityUI
{
    /// <summary>
    /// XSkypeDailCell.xaml 的互動邏輯
    /// </summary>
    public partial class XSkypeDailCell : UserControl
    {
        /// <summary>
        /// Registered so XAML can bind to the cell width, which MainWnd_SizeChanged keeps updated.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
      DependencyProperty.Register("LineWidth", typeof(double), typeof(XSkypeDailCell));

        MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();
        public MLG_WOPTIONDLG Text { get { return m_Mlg; } }
        /// <summary>
        /// Returns a localized string from the "WOPTIONDLG.MLG" table by numeric ID, or an empty
        /// string when no system instance exists.
        /// </summary>
        public string GetString(MLG_WOPTIONDLG.strID sID)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
                return WSBSystem.WSSystem.GetSystem().GetUIString( "WOPTIONDLG.MLG", (int)sID);
            return "";
        }

        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }
        /// <summary>
        /// Idicate the skype function to show for the Control
        /// </summary>
        public enum SKYPE_ACCOUNT_TYPE
        {
            SAT_PHONE = 1,
            SAT_ACCOUNT = 2,
            SAT_NONE = 3
        };


        SKYPE_ACCOUNT_TYPE m_Type;

        public SKYPE_ACCOUNT_TYPE Type
        {
            get { return m_Type; }
            // Only this setter changes button visibility; SAT_PHONE shows the call-phone and SMS
            // buttons, SAT_ACCOUNT shows the call-ID and message buttons, and SAT_NONE hides all
            // four.
            set
            {
                m_Type = value;
                // change the show&hide of button
                switch (m_Type)
                {
                    case SKYPE_ACCOUNT_TYPE.SAT_PHONE:
                        BtnCallID.Visibility = Visibility.Hidden;
                        BtnCallPhone.Visibility = Visibility.Visible;
                        BtnSMS.Visibility = Visibility.Visible;
                        BtnMsg.Visibility = Visibility.Hidden;
                        break;
                    case SKYPE_ACCOUNT_TYPE.SAT_ACCOUNT:
                        BtnCallID.Visibility = Visibility.Visible;
                        BtnCallPhone.Visibility = Visibility.Hidden;
                        BtnSMS.Visibility = Visibility.Hidden;
                        BtnMsg.Visibility = Visibility.Visible;
                        break;
                    case SKYPE_ACCOUNT_TYPE.SAT_NONE:
                        BtnCallID.Visibility = Visibility.Hidden;
                        BtnCallPhone.Visibility = Visibility.Hidden;
                        BtnSMS.Visibility = Visibility.Hidden;
                        BtnMsg.Visibility = Visibility.Hidden;
                        break;

                }
            }
        }



        
      
        public XSkypeDailCell()
        {
            InitializeComponent();
            // Sets the field directly, bypassing the setter, so the buttons keep the visibility
            // declared in XAML until Type is assigned.
            m_Type = SKYPE_ACCOUNT_TYPE.SAT_PHONE;
            IsFix = false;
        }

        public string PhoneID
        {
            get { return PhoneText.Text; }
            set { PhoneText.Text = value; }
        }

        public WCFieldID FieldID
        {
            get;
            set;
        }

        public bool IsFix
        {
            get;
            set;
        }

        /// <summary>
        /// Calls by account ID; if RunSkype sets bFix, the cell takes the adjusted text and marks
        /// itself as fixed.
        /// </summary>
        private void BtnCall_Click(object sender, RoutedEventArgs e)
        {
            bool bFix = false;
            string s = PhoneText.Text;
            GetSystem().GetCommand().RunSkype(SkypeAction.SA_CALL_ID, ref s, ref bFix);
            if (bFix)
            {
                IsFix = true;
                PhoneText.Text = s;
            }
        }

        private void BtnMsg_Click(object sender, RoutedEventArgs e)
        {
            bool bFix = false;
            string s = PhoneText.Text;
            GetSystem().GetCommand().RunSkype(SkypeAction.SA_MSG, ref s, ref bFix);
            if (bFix)
            {
                IsFix = true;
                PhoneText.Text = s;
            }
        }

        private void BtnSMS_Click(object sender, RoutedEventArgs e)
        {
            bool bFix = false;
            string s = PhoneText.Text;
            GetSystem().GetCommand().RunSkype(SkypeAction.SA_SMS, ref s, ref bFix);
            if (bFix)
            {
                IsFix = true;
                PhoneText.Text = s;
            }
        }

        private void MainWnd_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            LineWidth = e.NewSize.Width;
        }

        /// <summary>
        /// Same flow as the other buttons, using the phone-call action on the displayed number.
        /// </summary>
        private void BtnCallPhone_Click(object sender, RoutedEventArgs e)
        {
            bool bFix = false;
            string s = PhoneText.Text;
            GetSystem().GetCommand().RunSkype(SkypeAction.SA_CALL_PHONE, ref s, ref bFix);
            if (bFix)
            {
                IsFix = true;
                PhoneText.Text = s;
            }
        }
    }
}
