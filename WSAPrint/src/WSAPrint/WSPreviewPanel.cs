using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using MiriVio;
using WSAPrintTemplate;
using WSBSystem;
using WSBUtility;

namespace WSAPrint
{
    /// <summary>
    /// 列印預覽: 以所選模板把列印範圍內的名片排成 FixedDocument 顯示, 並在列印命令時送印
    /// </summary>
    public class WSPreviewPanel : UserControl
    {
        private DocumentViewer m_Viewer = new DocumentViewer();
        private TempalteInfo m_TemplateInfo = null;
        private Template m_Template = null;
        private PrintRange m_Range = PrintRange.PRINT_SEL_CURRENT;
        private FixedDocument m_Document = null;

        public WSPreviewPanel()
        {
            Content = m_Viewer;
            TempletCategoryPanel.GetPrintEvent().OnPrintTemplateChange += WSPreviewPanel_OnPrintTemplateChange;
            WSAPrintPanel.GetPrintInfo().OnPrintPageChange += WSPreviewPanel_OnPrintPageChange;
            if (WSSystem.GetSystem() != null)
            {
                WSSystem.GetSystem().GetEvent().OnPrintRangeChange += WSPreviewPanel_OnPrintRangeChange;
                WSSystem.GetSystem().GetEvent().OnCmdRecive += WSPreviewPanel_OnCmdRecive;
            }
        }

        private void WSPreviewPanel_OnPrintTemplateChange(object sender, PrintTemplateChangeEventArgs e)
        {
            m_TemplateInfo = e.info;
            m_Template = null;
            if (m_TemplateInfo != null && WSAPrintPanel.GetPrintManager() != null)
                m_Template = WSAPrintPanel.GetPrintManager().GetTemplate(m_TemplateInfo);
            UpdatePreview();
        }

        private void WSPreviewPanel_OnPrintRangeChange(object sender, PrintRangeEventArgs e)
        {
            m_Range = e.pRange;
            UpdatePreview();
        }

        private void WSPreviewPanel_OnPrintPageChange(object sender, uint iPage)
        {
            if (m_Document != null && iPage > 0)
                m_Viewer.GoToPage((int)iPage);
        }

        private void WSPreviewPanel_OnCmdRecive(object sender, CmdReciveEventArgs e)
        {
            // 預覽與模板編輯各有一個預覽面板, 只由顯示中的那一個處理
            if (!IsVisible) return;
            switch (e.ID)
            {
                case CMDID.CMPreviewZoomIn:
                    m_Viewer.IncreaseZoom();
                    break;
                case CMDID.CMPreviewZoomOut:
                    m_Viewer.DecreaseZoom();
                    break;
                case CMDID.CMPrintOut:
                    if (m_Document != null && m_Document.Pages.Count > 0)
                    {
                        PaperData paper = m_Template.Paper;
                        if (new PrintIOManager().OnPrint(m_Document, paper.Width > paper.Height) == PrintIOManager.PrintResault.SUCCESS)
                            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMUpdateRecentlyList, null, null);
                    }
                    break;
            }
        }

        /// <summary>
        /// 列印範圍內的名片: 所選的名片(沒有時為目前的名片), 或目前類別顯示的全部名片
        /// </summary>
        private List<WSCard> GetRangeCards()
        {
            List<WSCard> vCard = new List<WSCard>();
            WSDataPackage data = WSSystem.GetSystem().GetGlobalObj().CardCollection;
            if (m_Range == PrintRange.PRINT_SEL_CURRENT)
            {
                vCard = data.GetSelectCards();
                if (vCard.Count == 0 && data.GetCurrentCard() != null)
                    vCard.Add(data.GetCurrentCard());
            }
            else
            {
                data.GetCollectionCards(ref vCard);
            }
            return vCard;
        }

        private void UpdatePreview()
        {
            m_Document = null;
            if (m_Template != null && m_Template.Paper != null && m_Template.Paper.GetModel() != null && WSSystem.GetSystem() != null)
            {
                try
                {
                    m_Document = BuildDocument(m_Template.Paper, GetRangeCards());
                }
                catch (Exception ex)
                {
                    WSSystem.GetSystem().WriteLog("WSPreviewPanel", LOG_LEVEL.ERROR, "BuildDocument fail: " + ex.Message);
                }
            }
            m_Viewer.Document = m_Document;
            uint uTotal = m_Document == null ? 0 : (uint)m_Document.Pages.Count;
            WSAPrintPanel.GetPrintInfo().NotifyPrintTotalPageChange(uTotal);
        }

        /// <summary>
        /// 依模板的版面計算器把每張名片的項目放到所在頁上; 每頁一個 Canvas, 以模板 DPI 的像素為單位
        /// </summary>
        private FixedDocument BuildDocument(PaperData paper, List<WSCard> vCard)
        {
            FixedDocument doc = new FixedDocument();
            double dScale = 96.0 / paper.DPI;
            doc.DocumentPaginator.PageSize = new Size(paper.Width * dScale, paper.Height * dScale);
            bool bLabel = paper.GetModel() is ModelLabel;
            int iPerPage = (int)(bLabel ? paper.RowNum * paper.ColNum : paper.RowNum);
            int iPages = paper.GetPageNums(vCard.Count);
            List<Canvas> vPage = new List<Canvas>();
            for (int p = 0; p < iPages; p++)
            {
                Canvas canvas = new Canvas { Width = paper.Width, Height = paper.Height, Background = new SolidColorBrush(paper.BackGroundColor) };
                canvas.LayoutTransform = new ScaleTransform(dScale, dScale);
                FixedPage page = new FixedPage { Width = paper.Width * dScale, Height = paper.Height * dScale };
                page.Children.Add(canvas);
                PageContent content = new PageContent();
                ((System.Windows.Markup.IAddChild)content).AddChild(page);
                doc.Pages.Add(content);
                vPage.Add(canvas);
            }
            Point origin = new Point(paper.BorderLeft, paper.BorderTop);
            for (int i = 0; i < vCard.Count && iPerPage > 0; i++)
            {
                Canvas canvas = vPage[i / iPerPage];
                bool bFirstInPage = i % iPerPage == 0;
                if (bLabel)
                {
                    OutPutLabelModel aLabel = paper.GetOutputLabel(i, vCard[i]);
                    AddItems(canvas, aLabel.GetContentItems(false), origin);
                    if (paper.IsPrintBorder)
                    {
                        OutPutLabelModel.BorderRact r = aLabel.GetBorderRect();
                        AddShape(canvas, new Rectangle { Width = r.Width, Height = r.Height }, r.StrokeColor, r.StrokeThinkness, origin.X + r.Left, origin.Y + r.Top);
                    }
                    if (bFirstInPage)
                    {
                        AddItems(canvas, aLabel.GetPageItems(), new Point());
                        AddItems(canvas, new List<OutputItem> { aLabel.GetPageIndexItem() }, new Point());
                    }
                }
                else
                {
                    OutPutListModel aList = paper.GetOutputList(i, vCard[i]);
                    AddItems(canvas, aList.GetContentItems(false), origin);
                    if (bFirstInPage)
                    {
                        AddItems(canvas, aList.GetTitleItems(i == 0), origin);
                        foreach (OutPutListModel.BorderLine b in aList.GetBorderLines(i, Math.Min(i + iPerPage, vCard.Count)))
                            AddShape(canvas, new Line { X1 = b.X1, Y1 = b.Y1, X2 = b.X2, Y2 = b.Y2 }, b.StrokeColor, b.StrokeThickness, origin.X, origin.Y);
                        AddItems(canvas, aList.GetPageItems(), new Point());
                        AddItems(canvas, new List<OutputItem> { aList.GetPageIndexItem() }, new Point());
                    }
                }
            }
            return doc;
        }

        private static void AddShape(Canvas canvas, Shape shape, Color color, uint uThickness, double dLeft, double dTop)
        {
            shape.Stroke = new SolidColorBrush(color);
            shape.StrokeThickness = uThickness;
            Canvas.SetLeft(shape, dLeft);
            Canvas.SetTop(shape, dTop);
            canvas.Children.Add(shape);
        }

        private static void AddItems(Canvas canvas, List<OutputItem> vItem, Point origin)
        {
            if (vItem == null) return;
            foreach (OutputItem item in vItem)
            {
                if (item == null) continue;
                FrameworkElement element = null;
                if (item is OutputWordItem)
                {
                    OutputWordItem word = item as OutputWordItem;
                    TextBlock text = new TextBlock { Text = word.TextContent, Foreground = new SolidColorBrush(word.TextColor), TextTrimming = word.TextTrimming, TextWrapping = word.TextWrapping };
                    if (word.ppFont != null)
                    {
                        text.FontFamily = word.ppFont.FontFamily;
                        text.FontSize = word.ppFont.FontSize;
                        text.FontStyle = word.ppFont.FontStyle;
                        text.FontWeight = word.ppFont.FontWeight;
                        text.TextDecorations = word.ppFont.TextDecorationCollection;
                    }
                    text.HorizontalAlignment = word.HorizontalAlignment;
                    text.VerticalAlignment = word.VerticalAlignment;
                    element = new Border { Background = new SolidColorBrush(word.BackgroundColor), Child = text };
                }
                else if (item is OutputImageItem)
                {
                    OutputImageItem image = item as OutputImageItem;
                    BitmapImage bitmap = LoadImage(image);
                    if (bitmap == null) continue;
                    element = new Border { Child = new Image { Source = bitmap, Stretch = Stretch.Uniform, Opacity = image.Opacity / 100.0, HorizontalAlignment = image.HorizontalAlignment, VerticalAlignment = image.VerticalAlignment } };
                }
                Border border = element as Border;
                if (item.ppBorder != null)
                {
                    border.BorderBrush = new SolidColorBrush(item.ppBorder.Color);
                    border.BorderThickness = new Thickness(item.ppBorder.Thinkness);
                }
                element.Width = item.Position.Width;
                element.Height = item.Position.Height;
                Canvas.SetLeft(element, origin.X + item.Position.Left);
                Canvas.SetTop(element, origin.Y + item.Position.Top);
                Panel.SetZIndex(element, item.ZIndex);
                canvas.Children.Add(element);
            }
        }

        /// <summary>
        /// 名片的圖片由檔案路徑取得, 模板自訂的圖片在緩衝區中
        /// </summary>
        private static BitmapImage LoadImage(OutputImageItem image)
        {
            byte[] buff = !string.IsNullOrEmpty(image.Path) && File.Exists(image.Path) ? File.ReadAllBytes(image.Path) : image.Buff;
            if (buff == null || buff.Length == 0) return null;
            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = new MemoryStream(buff);
                bitmap.EndInit();
                return bitmap;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
