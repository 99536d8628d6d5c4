using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using MiriVio;
using WSBSystem;
using WSBUtility;

namespace WSAEdit
{
    /// <summary>
    /// Image pane of the edit view: shows the front or back of the card being edited with the
    /// rectangles of its recognised fields. A region dragged on the image becomes the logo (when
    /// the panel asked for it) or, chosen from a menu, a field recognised from that region; both
    /// are handed to the edit panel. It also recognises the whole card again on request.
    /// </summary>
    public partial class ImageEdit : UserControl
    {
        private static readonly WCFieldCateID[] m_FieldCates =
        {
            WCFieldCateID.Name, WCFieldCateID.Company, WCFieldCateID.Position, WCFieldCateID.Department,
            WCFieldCateID.Office_TEL, WCFieldCateID.Mobile, WCFieldCateID.Office_FAX, WCFieldCateID.Office_Email,
            WCFieldCateID.Office_Web, WCFieldCateID.Office_Address, WCFieldCateID.Skype
        };

        private BitmapSource m_Front = null;
        private BitmapSource m_Back = null;
        private bool m_bLogoSelect = false;
        private Point m_ptStart;
        private Rectangle m_rcSelect = null;

        public ImageEdit()
        {
            InitializeComponent();
            rbFront.Content = new MLG_WEDIT()[MLG_WEDIT.strID.IDE_FRONTSIDE.ToString()];
            rbBack.Content = new MLG_WEDIT()[MLG_WEDIT.strID.IDE_BACKSIDE.ToString()];
            BN_RecogAgain.Content = new MLG_WEDIT()[MLG_WEDIT.strID.IDE_RECOGNIZEAGAIN.ToString()];
        }

        private void ImageEdit_Loaded(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
                WSSystem.GetSystem().GetEvent().OnMsgPassFieldtoImageofEdit += OnMsgPassFieldtoImageofEdit;
        }

        private void ImageEdit_Unloaded(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null)
                WSSystem.GetSystem().GetEvent().OnMsgPassFieldtoImageofEdit -= OnMsgPassFieldtoImageofEdit;
        }

        private void OnMsgPassFieldtoImageofEdit(object sender, EditViewEventArgs e)
        {
            if (!(e.wParam is xGrobal.wParamMem))
                return;
            switch ((xGrobal.wParamMem)e.wParam)
            {
                case xGrobal.wParamMem.Initial:
                case xGrobal.wParamMem.AddData:
                case xGrobal.wParamMem.Recovery:
                    LoadCard();
                    break;
                case xGrobal.wParamMem.SetImageSide:
                    if (e.lParam is CARDSIDE)
                        ShowSide((CARDSIDE)e.lParam != CARDSIDE.CS_BACK);
                    break;
                case xGrobal.wParamMem.PartitialSelect_Add:
                    m_bLogoSelect = e.lParam is bool && (bool)e.lParam;
                    break;
                case xGrobal.wParamMem.RecognitionAgain:
                    RecognizeAgain();
                    break;
            }
        }

        private static BitmapSource LoadImage(string strFile)
        {
            if (string.IsNullOrEmpty(strFile) || !File.Exists(strFile))
                return null;
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.StreamSource = new MemoryStream(File.ReadAllBytes(strFile));
            bi.EndInit();
            return bi;
        }

        /// <summary>
        /// Loads both sides of the card being edited and hands them to the field tooltip.
        /// </summary>
        public void LoadCard()
        {
            WSCard card = xGrobal.GetGlobal() != null ? xGrobal.GetGlobal().TempCard : null;
            m_Front = card != null ? LoadImage(card.Front_Pic) : null;
            m_Back = card != null ? LoadImage(card.Back_Pic) : null;
            xGrobalCanvasTip tip = xGrobalCanvasTip.GetxGrobalCanvasTip();
            if (tip != null)
            {
                tip.SetSourceImageFront(m_Front != null ? new TransformedBitmap(m_Front, Transform.Identity) : null);
                tip.SetSourceImageBack(m_Back != null ? new TransformedBitmap(m_Back, Transform.Identity) : null);
            }
            rbBack.IsEnabled = m_Back != null;
            ShowSide(rbFront.IsChecked == true || m_Back == null);
        }

        private bool IsFront
        {
            get { return rbFront.IsChecked == true; }
        }

        private void ShowSide(bool bFront)
        {
            rbFront.IsChecked = bFront;
            rbBack.IsChecked = !bFront;
            BitmapSource src = bFront ? m_Front : m_Back;
            imgCard.Source = src;
            cvRects.Children.Clear();
            cvRects.Width = src != null ? src.PixelWidth : 0;
            cvRects.Height = src != null ? src.PixelHeight : 0;
            imgCard.Width = cvRects.Width;
            imgCard.Height = cvRects.Height;
            WSCard card = xGrobal.GetGlobal() != null ? xGrobal.GetGlobal().TempCard : null;
            if (src == null || card == null)
                return;
            List<WCFieldID> ids = new List<WCFieldID>();
            card.GetAllFieldID(ref ids);
            foreach (WCFieldID id in ids)
            {
                WSField field = card.GetField(id);
                WSBinField bin = field != null ? field.GetBinInfo() : null;
                if (bin == null || bin.Rectangle == null || bin.Side != (bFront ? CARDSIDE.CS_FRONT : CARDSIDE.CS_BACK))
                    continue;
                Rectangle r = new Rectangle() { Stroke = Brushes.Blue, StrokeThickness = 2, ToolTip = field.ToString(), IsHitTestVisible = false };
                r.Width = Math.Max(0, bin.Rectangle.right - bin.Rectangle.left);
                r.Height = Math.Max(0, bin.Rectangle.bottom - bin.Rectangle.top);
                Canvas.SetLeft(r, bin.Rectangle.left);
                Canvas.SetTop(r, bin.Rectangle.top);
                cvRects.Children.Add(r);
            }
        }

        private void rbSide_Checked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded && imgCard.Source != (IsFront ? m_Front : m_Back))
                ShowSide(IsFront);
        }

        private void cvRects_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (imgCard.Source == null || xGrobal.GetGlobal().IsReadOnly)
                return;
            m_ptStart = e.GetPosition(cvRects);
            m_rcSelect = new Rectangle() { Stroke = Brushes.Red, StrokeThickness = 2, IsHitTestVisible = false };
            Canvas.SetLeft(m_rcSelect, m_ptStart.X);
            Canvas.SetTop(m_rcSelect, m_ptStart.Y);
            cvRects.Children.Add(m_rcSelect);
            cvRects.CaptureMouse();
        }

        private void cvRects_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_rcSelect == null)
                return;
            Point pt = e.GetPosition(cvRects);
            Canvas.SetLeft(m_rcSelect, Math.Min(pt.X, m_ptStart.X));
            Canvas.SetTop(m_rcSelect, Math.Min(pt.Y, m_ptStart.Y));
            m_rcSelect.Width = Math.Abs(pt.X - m_ptStart.X);
            m_rcSelect.Height = Math.Abs(pt.Y - m_ptStart.Y);
        }

        private void cvRects_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (m_rcSelect == null)
                return;
            cvRects.ReleaseMouseCapture();
            BitmapSource src = (BitmapSource)imgCard.Source;
            Int32Rect rc = new Int32Rect((int)Canvas.GetLeft(m_rcSelect), (int)Canvas.GetTop(m_rcSelect), (int)m_rcSelect.Width, (int)m_rcSelect.Height);
            rc.Width = Math.Min(rc.Width, src.PixelWidth - rc.X);
            rc.Height = Math.Min(rc.Height, src.PixelHeight - rc.Y);
            cvRects.Children.Remove(m_rcSelect);
            m_rcSelect = null;
            if (rc.Width < 4 || rc.Height < 4)
                return;
            CroppedBitmap clip = new CroppedBitmap(src, rc);
            if (m_bLogoSelect)
            {
                m_bLogoSelect = false;
                NotifyImageToField(xGrobal.wParamMem.PartitialSelect_Add, EncodeJpeg(clip));
                return;
            }
            ContextMenu menu = new ContextMenu();
            foreach (WCFieldCateID cate in m_FieldCates)
            {
                MenuItem item = new MenuItem() { Header = WSSystem.GetSystem().GetDisplayCard().CateName(cate), Tag = cate };
                item.Click += (s, a) => RecognizeClip(clip, (WCFieldCateID)((MenuItem)s).Tag);
                menu.Items.Add(item);
            }
            menu.IsOpen = true;
        }

        private static byte[] EncodeJpeg(BitmapSource src)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(src));
            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Recognises the region as the chosen field (a whole name group for a name) in the side's
        /// recognition language and hands the result to the edit panel.
        /// </summary>
        private void RecognizeClip(BitmapSource clip, WCFieldCateID cate)
        {
            WSSystem system = WSSystem.GetSystem();
            CARDSIDE side = IsFront ? CARDSIDE.CS_FRONT : CARDSIDE.CS_BACK;
            WRECOG_CharSet charset = IsFront ? system.GetCurrProject().LangFront : system.GetCurrProject().LangBack;
            List<WCUserDefine> userDefine = system.GetCurrProject().GetProjectSetting().GetValidateUserDefine();
            using (MemoryStream ms = new MemoryStream(EncodeJpeg(clip)))
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(ms))
            {
                try
                {
                    if (cate == WCFieldCateID.Name)
                    {
                        WSNameGroup group;
                        system.GetKernel().SingleClipNameRecog(bmp, side, charset, out group, userDefine);
                        if (group != null)
                            NotifyImageToField(xGrobal.wParamMem.PartitialSelect_Add, group);
                    }
                    else
                    {
                        WSField field;
                        system.GetKernel().SingleClipRecog(bmp, cate, side, charset, out field, userDefine);
                        if (field != null)
                            NotifyImageToField(xGrobal.wParamMem.PartitialSelect_Add, field);
                    }
                }
                catch (Exception ex)
                {
                    system.WriteLog("WEdit.log", LOG_LEVEL.WARNING, "ImageEdit RecognizeClip: " + ex.Message);
                }
            }
        }

        private void BN_RecogAgain_Click(object sender, RoutedEventArgs e)
        {
            if (!xGrobal.GetGlobal().IsReadOnly)
                RecognizeAgain();
        }

        /// <summary>
        /// Recognises the card's images again and puts the result's fields into the card being edited;
        /// when the kernel reports an error the card stays as it was.
        /// </summary>
        private void RecognizeAgain()
        {
            WSSystem system = WSSystem.GetSystem();
            WSCard card = xGrobal.GetGlobal().TempCard;
            if (card == null || system == null)
                return;
            NotifyImageToField(xGrobal.wParamMem.RecognitionAgain, xGrobal.lParamMem.Start);
            WSCard result = new WSCard(CARD_USE_FOR.CUF_MODIFY_ALL_TO_DB);
            WSKernel.ER_REG rtn = system.GetKernel().AutoRecogCard(card.Front_Pic, card.Back_Pic, system.GetCurrProject().LangFront, system.GetCurrProject().LangBack,
                                             ref result, system.GetCurrProject().GetProjectSetting().GetValidateUserDefine());
            if (rtn == WSKernel.ER_REG.ER_SUCESS)
            {
                card.ReplaceCard(result);
                xGrobal.GetGlobal().EnableTextModify(true);
            }
            else
                system.WriteLog("WEdit.log", LOG_LEVEL.WARNING, "ImageEdit RecognizeAgain: " + rtn);
            NotifyImageToField(xGrobal.wParamMem.RecognitionAgain, xGrobal.lParamMem.End);
            ShowSide(IsFront);
        }

        private void NotifyImageToField(xGrobal.wParamMem wParam, object lParam)
        {
            WSSystem.GetSystem().GetEvent().NotifyPassEventImageToFieldofEdit(this, wParam, lParam);
        }
    }
}
