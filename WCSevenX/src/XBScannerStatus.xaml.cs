/*
 * A scanner status icon that stacks four images in one grid cell; SetScanFuncType shows the one
 * matching the scan function type and collapses the rest.
 */
using System.Windows;
using System.Windows.Controls;
using MiriVio;
using WSBSystem;
using WSBGlobal;
using WSBSync;

namespace WCSevenX
{
    /// <summary>
    /// Interaction logic for XBScannerStatus.xaml
    /// </summary>
    public partial class XBScannerStatus : UserControl
    {
        /// <summary>
        /// No state is set here, so all four images keep their default visibility until
        /// SetScanFuncType is first called.
        /// </summary>
        public XBScannerStatus()
        {
            InitializeComponent();
            
        }
        public void SetScanFuncType(ScanFuncType sft)
        {
            // Collapsed frees each hidden image's layout slot, so the cell's size follows the
            // visible image. A type outside the four cases changes nothing.
            switch (sft)
            {
                case ScanFuncType.SFT_OFFLINE:
                    ImgOffline.Visibility = Visibility.Visible;
                    ImgOnline.Visibility = Visibility.Collapsed;
                    ImgBoth.Visibility = Visibility.Collapsed;
                    ImgUnConnect.Visibility = Visibility.Collapsed;
                    break;
                case ScanFuncType.SFT_ONLINE:
                    ImgOffline.Visibility = Visibility.Collapsed;
                    ImgOnline.Visibility = Visibility.Visible;
                    ImgBoth.Visibility = Visibility.Collapsed;
                    ImgUnConnect.Visibility = Visibility.Collapsed;
                    break;
                case ScanFuncType.SFT_BOTH:
                    ImgOffline.Visibility = Visibility.Collapsed;
                    ImgOnline.Visibility = Visibility.Collapsed;
                    ImgBoth.Visibility = Visibility.Visible;
                    ImgUnConnect.Visibility = Visibility.Collapsed;
                    break;
                case ScanFuncType.SFT_NONE:
                    ImgOffline.Visibility = Visibility.Collapsed;
                    ImgOnline.Visibility = Visibility.Collapsed;
                    ImgBoth.Visibility = Visibility.Collapsed;
                    ImgUnConnect.Visibility = Visibility.Visible;
                    break;
            }
        }        
    }
}
