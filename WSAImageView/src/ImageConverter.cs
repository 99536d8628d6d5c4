/*
 * Supplies WPF binding converters that turn card data into a tool tip or into card images.
 * ArabicToolTipConverter wraps a card in an ArabicTip when the card's text is non-empty.
 * ImageConverter_single loads a picture path as a small bitmap, or loads a packaged placeholder
 * chosen by the parameter. ImageConverter_multi loads a visible tile's picture, or else loads a
 * placeholder whose shape follows the chosen side's width and height. Static helpers draw a
 * centered, framed thumbnail with GDI+ and carry it into a WPF BitmapImage through BMP bytes. Each
 * ConvertBack throws NotImplementedException, so these converters work one way only.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WSAImageView
{
    /// <summary>
    /// Converter card to arabic tool tip
    /// </summary>
    public class ArabicToolTipConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Returns an ArabicTip for a card with non-empty text, and an empty string for anything
        /// else, including null.
        /// </summary>
        public object Convert(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {

            MiriVio.WSCard rCard = null;
            if (value is MiriVio.WSCard)
            {
                rCard = value as MiriVio.WSCard;
            }

            if (rCard != null)
            {
                // ToText only decides whether a tip is shown; the tip itself is built from the
                // card's separate fields.
                string strTip = rCard.ToText();
                if (!string.IsNullOrEmpty(strTip))
                {
                    ArabicTip tip = new ArabicTip(rCard);
                    return tip;
                }
                else
                {
                    return "";
                }
            }
            else
                return "";
        }
        public object ConvertBack(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #region ImageConverter_single
    /// <summary>
    /// Converter Image photo to image
    /// </summary>
    public class ImageConverter_single : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converter Image photo to image
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            System.Windows.Media.Imaging.BitmapImage photo = new System.Windows.Media.Imaging.BitmapImage();

            // A null or empty value, or a value that is already a pack URI, gets a placeholder
            // instead of a file load. The value's own pack URI is not loaded.
            if (value == null || value.ToString().Length == 0 || value.ToString().StartsWith("pack:"))
            {

                photo.BeginInit();
                photo.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                if (parameter == null)
                    photo.UriSource = new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Horizontal)-F.png", UriKind.Absolute);
                else
                {
                    // A null parameter or "h" selects the horizontal placeholder; any other
                    // parameter selects the straight one.
                    if (parameter.ToString() == "h")
                        photo.UriSource = new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Horizontal)-F.png", UriKind.Absolute);
                    else
                        photo.UriSource = new Uri("pack://application:,,,/WSAImageView;component/Images/BusCard(Straight)-F.png", UriKind.Absolute);
                }
                // Only the width is fixed, so WPF scales the decoded height to keep the aspect
                // ratio.
                photo.DecodePixelWidth = 20;
                photo.EndInit();

                return photo;
            }
            else
            {
                // 打开文件流
                try
                {
                    // OnLoad makes EndInit read the whole stream, so the image stays usable after
                    // the using block closes the file.
                    using (System.IO.FileStream fileStream = new System.IO.FileStream(value.ToString(), System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        photo.BeginInit();
                        photo.StreamSource = fileStream;
                        photo.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        photo.DecodePixelWidth = 20;
                        photo.EndInit();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, such as a missing file or an undecodable image, is logged, and
                    // the binding then gets null rather than a placeholder.
                    GetSystem().WriteLog("FunctionName:loadPic", WSBUtility.LOG_LEVEL.ERROR, "Error Message:" + ex.ToString());
                    return null;
                }

                return photo;
            }
        }
        /// <summary>
        /// 轉換後的Image，建立一個固定大小的縮圖，將圖片畫在中間。
        /// </summary>
        /// <param name="fileName">檔名</param>
        /// <param name="imgWidth">轉換後的寬</param>
        /// <param name="imgHeight">轉換後的高</param>
        /// <param name="penColor">顏色</param>
        /// <returns></returns>
        public static BitmapImage GetThumbNail(string fileName, int imgWidth, int imgHeight, System.Drawing.Color penColor)
        {
            // Fits the source into an imgWidth by imgHeight canvas, keeping its ratio, centering
            // it, and framing it with a 1-pixel border. For example, 400×200 into 100×100 is drawn
            // at 100×50 from (0, 25), and 60×40 into 100×100 is drawn at its own size from (20,
            // 30).
            System.Drawing.Bitmap iSource = new System.Drawing.Bitmap(fileName);
            System.Drawing.Bitmap oSource = new System.Drawing.Bitmap(imgWidth, imgHeight);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(oSource);
            System.Drawing.Pen drawPen = new System.Drawing.Pen(penColor);
            int dw = 0;
            int dh = 0;
            int startX = 0;
            int startY = 0;
            if (iSource.Width > imgWidth || iSource.Height > imgHeight)
            {
                if (iSource.Width > iSource.Height)
                {
                    dw = imgWidth;
                    // Multiplying before dividing keeps integer precision: 200 * 100 / 400 = 50,
                    // whereas dividing first would truncate to 0 here.
                    dh = iSource.Height * dw / iSource.Width;
                    startY = (imgHeight - dh) / 2;
                }
                else
                {
                    dh = imgHeight;
                    dw = iSource.Width * dh / iSource.Height;
                    startX = (imgWidth - dw) / 2;
                }
            }
            else
            {
                dw = iSource.Width;
                dh = iSource.Height;
                startX = (imgWidth - dw) / 2;
                startY = (imgHeight - dh) / 2;
            }
            g.DrawImage(iSource, startX, startY, dw, dh);
            // A 1-pixel pen draws the right and bottom edges at x + width and y + height, so
            // subtracting 1 keeps the frame inside the canvas.
            g.DrawRectangle(drawPen, 0, 0, imgWidth - 1, imgHeight - 1);
            g.Dispose();
            drawPen.Dispose();
            iSource.Dispose();

            // The GDI+ bitmap becomes a WPF image by saving it as BMP bytes and decoding those
            // bytes again.
            byte[] bytes = BitmapToBytes(oSource);
            oSource.Dispose();
            return BytesToBitmapImage(bytes);
        }
        /// <summary>
        /// byte[] to bitmap
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static BitmapImage BytesToBitmapImage(byte[] bytes)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = new System.IO.MemoryStream(bytes);
            image.EndInit();
            return image;
        }
        /// <summary>
        /// bitmap to byte[]
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public static byte[] BitmapToBytes(System.Drawing.Bitmap bmp)
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
            // MemoryStream.ToArray still returns the written bytes after Close.
            stream.Close();
            return stream.ToArray();
        }

        /// <summary>
        /// Get WSSystem
        /// </summary>
        /// <returns></returns>
        public WSBSystem.WSSystem GetSystem()
        {
            // Used by Convert to write its error log.
            if (WSBSystem.WSSystem.GetSystem() != null)
                return WSBSystem.WSSystem.GetSystem();
            else
                return null;
        }
        /// <summary>
        /// Converter Image photo to image back
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion
    #region ImageConverter_multi
    /// <summary>
    /// Converter of a photo view tile. The values are the side's picture path, the front width and
    /// height, the back width and height, IsVisibleForPhotoView, CardPicStatus and then the fields
    /// the tile stands for (Logo, Name, Organization, Address, Phone, EMail, Web), which only make it
    /// convert again when they change. The parameter "F" or "B" names the side whose shape counts.
    /// A tile out of view, or a side without a readable picture, gets the placeholder of its shape.
    /// </summary>
    public class ImageConverter_multi : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // "B" selects the back width and height at indexes 3 and 4; any other parameter,
            // including null, selects the front pair at 1 and 2. A value that is not an int counts
            // as 0.
            bool bBack = parameter != null && parameter.ToString() == "B";
            int width = values[bBack ? 3 : 1] is int ? (int)values[bBack ? 3 : 1] : 0;
            int height = values[bBack ? 4 : 2] is int ? (int)values[bBack ? 4 : 2] : 0;
            string path = values[0] as string;
            // Loading needs values[5] to be a boolean true, a non-empty path and an existing file.
            // If values[5] is false, the placeholder is used even when the file exists.
            if (values[5] is bool && (bool)values[5] && !string.IsNullOrEmpty(path) && System.IO.File.Exists(path))
            {
                try
                {
                    BitmapImage photo = new BitmapImage();
                    using (System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        photo.BeginInit();
                        photo.StreamSource = fileStream;
                        photo.CacheOption = BitmapCacheOption.OnLoad;
                        photo.DecodePixelWidth = 500;
                        photo.EndInit();
                    }
                    // Freezing makes the bitmap read-only and usable from other threads.
                    photo.Freeze();
                    return photo;
                }
                catch (Exception ex)
                {
                    // After logging, control falls through to the placeholder below.
                    WSBSystem.WSSystem.GetSystem().WriteLog("ImageConverter_multi", WSBUtility.LOG_LEVEL.ERROR, "Error Message:" + ex.ToString());
                }
            }
            // A tall side, such as 300×500, gets the straight placeholder; equal sizes, or both 0
            // from non-int values, get the horizontal one.
            return new BitmapImage(new Uri(height > width ? "pack://application:,,,/WSAImageView;component/Images/BusCard(Straight)-F.png"
                : "pack://application:,,,/WSAImageView;component/Images/BusCard(Horizontal)-F.png", UriKind.Absolute));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion
}
