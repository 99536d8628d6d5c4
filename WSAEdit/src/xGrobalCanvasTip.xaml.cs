/*
 * Holds one shared canvas instance that callers register and fetch statically. Along with it, it
 * stores two scroll points, one for the scroll group's offset and one for its position relative to
 * the screen, plus front and back image sources, through plain getters and setters.
 */
using System;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;


namespace WSAEdit
{
    /// <summary>xGrobalCanvasTip.xaml 的互動邏輯
    /// xGrobalCanvasTip
    /// </summary>
    public partial class xGrobalCanvasTip : Canvas
    {
        public Boolean IsShowBack = true;
        public Boolean IsShowFront = true;

        /// <summary>
        /// Stays null until SetxGrobalCanvasTip is called; the getter returns whichever instance
        /// was registered last.
        /// </summary>
        static xGrobalCanvasTip g_xGrobalCanvasTip;
        private ImageSource g_ImageSourceBack = null;
        private ImageSource g_ImageSourceFront = null;

        /// <summary>
        /// Point is a struct, so the getters return copies, and changes must go through the
        /// setters.
        /// </summary>
        Point g_ptRelativeScrollView = new Point(0.00, 0.00);
        Point g_ptScrollViewOffset = new Point(0.00, 0.00);

        public xGrobalCanvasTip()
        {
            InitializeComponent();
        }

        public Point GetScrollGroupOffset()
        {
            return g_ptScrollViewOffset;
        }
        public Point GetScrollGroupRelateToScreen()
        {
            return g_ptRelativeScrollView;
        }
        public void SetScrollGroupOffset(double dOffset_X, double dOffset_Y)
        {
            g_ptScrollViewOffset.X = dOffset_X;
            g_ptScrollViewOffset.Y = dOffset_Y;
        }
        public void SetScrollGroupRelateToScreen(double dRelative_X, double dRelative_Y)
        {
            g_ptRelativeScrollView.X = dRelative_X;
            g_ptRelativeScrollView.Y = dRelative_Y;
        }

        static public xGrobalCanvasTip GetxGrobalCanvasTip()
        {
            return g_xGrobalCanvasTip;
        }
        static public void SetxGrobalCanvasTip(ref xGrobalCanvasTip rSystem)
        {
            g_xGrobalCanvasTip = rSystem;
        }

        public ImageSource GetSourceImageBack()
        {
            return g_ImageSourceBack;
        }
        public ImageSource GetSourceImageFront()
        {
            return g_ImageSourceFront;
        }

        public void SetSourceImageBack(ImageSource ImgSourceBack)
        {
            // The stored reference is simply replaced, and null is accepted.
            g_ImageSourceBack = null;
            g_ImageSourceBack = ImgSourceBack;
        }
        public void SetSourceImageFront(ImageSource ImgSourceFront)
        {
            g_ImageSourceFront = null;
            g_ImageSourceFront = ImgSourceFront;
        }
    }
}
