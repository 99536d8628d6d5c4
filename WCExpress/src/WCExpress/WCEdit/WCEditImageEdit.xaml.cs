using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WMSystem;

namespace WCExpress.WCEdit
{
    /// <summary>
    /// The image pane of the edit dialog: shows the front and back images of the recognised card.
    /// </summary>
    public partial class WCEditImageEdit : UserControl
    {
        private static WCEditImageEdit m_ImageEdit = null;

        private GetOutlookDataControlDelegate getOutlookDataControl;
        private GetNotUseDataControlDelegate getNotUseDataControl;

        public WCEditImageEdit()
        {
            InitializeComponent();
        }

        public static void SetWCEditImageEdit(WCEditImageEdit control)
        {
            m_ImageEdit = control;
        }

        public static WCEditImageEdit GetWCEditImageEdit()
        {
            return m_ImageEdit;
        }

        public void AddGetOutlookDataControlDelegate(GetOutlookDataControlDelegate delegation)
        {
            getOutlookDataControl += delegation;
        }

        public void AddGetNotUseDataControlDelegate(GetNotUseDataControlDelegate delegation)
        {
            getNotUseDataControl += delegation;
        }

        /// <summary>
        /// Whether the image of one side is shown deframed; this pane shows each side as scanned.
        /// </summary>
        public bool IsDeframe(bool bFront)
        {
            return false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DebugWriter.WriteLog("[WCEditImageEdit]UserControl_Loaded()...");
            FrontImage.Source = LoadImage(WSystem.GetSystem().RecogedCard.Front_Pic);
            BackImage.Source = LoadImage(WSystem.GetSystem().RecogedCard.Back_Pic);
            BackTab.Visibility = BackImage.Source == null ? Visibility.Collapsed : Visibility.Visible;

            // a click on the other panes or a collapse button clears the field's rectangle
            WCEditPanel panel = WCEditPanel.GetEditPanel();
            panel.AddSetCleanRect(CleanRect);
            panel.WCEditOLData.AddSetCleanRectDelegate(CleanRect);
            panel.WCEditNotUseData.AddSetCleanRect(CleanRect);
            panel.WCEditPersionalData.AddSetCleanRect(CleanRect);
            panel.WCEditRemark.AddSetCleanRect(CleanRect);
            WCEditToolBar.GetEditToolBar().AddSetCleanRect(CleanRect);
            DebugWriter.WriteLog("[WCEditImageEdit]UserControl_Loaded()...done");
        }

        /// <summary>
        /// Hides the focused field's rectangle cut from the card image (the tip under the field),
        /// as the field does when it loses the focus.
        /// </summary>
        public void CleanRect()
        {
            if (xGrobalCanvasTip.GetxGrobalCanvasTip() != null)
            {
                xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Visibility = Visibility.Hidden;
            }
        }

        private static BitmapImage LoadImage(string strFile)
        {
            if (string.IsNullOrEmpty(strFile) || !File.Exists(strFile))
            {
                return null;
            }
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(strFile);
            image.EndInit();
            return image;
        }
    }
}
