/*
 * A background-sync status icon that overlays four images in one button and shows exactly one of
 * them for the current state. SetStatus stores the state, sets the TipMsg dependency property and
 * switches the images' visibility. The constructor calls it with the disabled state and an empty
 * tip, so the control starts out showing the disabled image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MiriVio;
using WSBSystem;
using WSBGlobal;
using WSBSync;

namespace WCSevenX
{
    /// <summary>
    /// Interaction logic for XBkSyncStatus.xaml
    /// </summary>
    public partial class XBkSyncStatus : UserControl
    {
        /// <summary>
        /// Registered as a dependency property so TipMsg can take part in WPF binding and styling.
        /// </summary>
        public static readonly DependencyProperty TipMsgProperty = DependencyProperty.Register("TipMsg", typeof(String), typeof (XBkSyncStatus));
        /// <summary>
        /// Backs the read-only Status property and is written only by SetStatus.
        /// </summary>
        XBSyncStatus m_CurStatus;
        String m_strMsgTip;

        public XBkSyncStatus()
        {
            InitializeComponent();
            SetStatus(XBSyncStatus.XSS_DISABLE, "");
        }

        public XBSyncStatus Status
        {
            get
            {
                return m_CurStatus;
            }
        }

        public String TipMsg
        {
            get
            {
                return (String)GetValue(TipMsgProperty);
            }
            set
            {
                SetValue(TipMsgProperty, value);
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps each image's layout slot, so the button's size does
        /// not change between states. A value outside the four cases still updates Status and
        /// TipMsg but leaves the images as they were.
        /// </summary>
        public void SetStatus(XBSyncStatus xss , String strMsgTip)
        {
            m_CurStatus = xss;
            TipMsg = strMsgTip;
            switch (xss)
            {
                case XBSyncStatus.XSS_DISABLE: 
                    ImgDisable.Visibility = Visibility.Visible;
                    ImgError.Visibility = Visibility.Hidden;
                    ImgSnycing.Visibility = Visibility.Hidden;
                    ImgStandby.Visibility = Visibility.Hidden;
                    break;
                case XBSyncStatus.XSS_ERROR:
                    ImgDisable.Visibility = Visibility.Hidden;
                    ImgError.Visibility = Visibility.Visible;
                    ImgSnycing.Visibility = Visibility.Hidden;
                    ImgStandby.Visibility = Visibility.Hidden;
                    break;
                case XBSyncStatus.XSS_STANDBY:
                    ImgDisable.Visibility = Visibility.Hidden;
                    ImgError.Visibility = Visibility.Hidden;
                    ImgSnycing.Visibility = Visibility.Hidden;
                    ImgStandby.Visibility = Visibility.Visible;
                    break;
                case XBSyncStatus.XSS_SYNCING:
                    ImgDisable.Visibility = Visibility.Hidden;
                    ImgError.Visibility = Visibility.Hidden;
                    ImgSnycing.Visibility = Visibility.Visible;
                    ImgStandby.Visibility = Visibility.Hidden;
                    break;
            }
        }

        WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        private void MainBtn_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
