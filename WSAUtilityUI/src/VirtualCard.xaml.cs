/*
 * Fills a fixed 350 by 200 business-card panel from card data and can render it to a bitmap. The
 * constructors call InitializeComponent and then, when data is given, TransData. TransData loads
 * the logo file and copies the first entry of the name, organization, address, mail and web groups
 * into the matching TextBlocks. Phone entries are split by category into a mobile line and a
 * telephone-and-fax line. GetMaxAddrHeight measures a line height with System.Drawing to cap the
 * address at about two lines. ToImageSource lays the panel out at its own size, renders it, and
 * then restores its transform and margin.
 */
using System;
using System.Windows; 
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing;
using System.Drawing.Text;
using WSAUtilityUI;
using MiriVio;

namespace WSAUtilityUI
{
    /// <summary>
    /// VirtualCard.xaml 的互動邏輯
    /// </summary> 
    public partial class VirtualCard : DockPanel
    {
        /// <summary>
        /// Leaves every field empty; call TransData afterwards to fill the card.
        /// </summary>
        public VirtualCard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 把電子名片的資料填入
        /// </summary>
        /// <param name="strLogoPath">Logo的檔名</param>
        /// <param name="Name">姓名</param>
        /// <param name="Orgain">組織資訊(公司/部門/職稱)</param>
        /// <param name="Addr">地址</param>
        /// <param name="Phone">電話</param>
        /// <param name="Mail">電子郵件</param>
        /// <param name="Web">網頁</param>
        public VirtualCard(string strLogoPath,
            object Name,
            object Orgain,
            object Addr,
            object Phone,
            object Mail,
            object Web)
        {
            // InitializeComponent must run first because TransData writes to the named elements it
            // creates.
            InitializeComponent();

            TransData(strLogoPath, Name, Orgain, Addr, Phone, Mail, Web);
        }
        /// <summary>
        /// 把電子名片的資料填入
        /// </summary>
        /// <param name="aCard">電子名片物件</param>
        public VirtualCard(WSCard aCard)
        {
            InitializeComponent();

            // A null card leaves the control blank, as the parameterless constructor does.
            if (aCard != null)
            {
                TransData(aCard.Logo,
                    aCard.Name,
                    aCard.Organization,
                    aCard.Address,
                    aCard.Phone,
                    aCard.EMail,
                    aCard.Web);
            }
        }

        /// <summary>
        /// Each argument is handled on its own. A null value, or one whose runtime type is not
        /// exactly the expected group type, leaves its TextBlocks as they were, so calling this
        /// again does not clear fields the new data lacks. If the logo fails to load, the failure
        /// is logged and the other fields are still filled.
        /// </summary>
        public void TransData(string strLogoPath,
            object Name,
            object Orgain,
            object Addr,
            object Phone,
            object Mail,
            object Web)
        {
            if (!string.IsNullOrEmpty(strLogoPath))
            {
                try
                {
                    FileStream fs = new FileStream(strLogoPath, FileMode.Open, FileAccess.Read);
                    BitmapImage LogoBitmap = new BitmapImage();

                    //  降低點陣圖品質
                    RenderOptions.SetBitmapScalingMode(LogoBitmap, BitmapScalingMode.LowQuality);
                    RenderOptions.SetCachingHint(LogoBitmap, CachingHint.Cache);

                    LogoBitmap.BeginInit();
                    LogoBitmap.StreamSource = fs;
                    // OnLoad makes EndInit read and decode the whole stream, which is why the
                    // stream can be released right afterwards without losing the picture.
                    LogoBitmap.CacheOption = BitmapCacheOption.OnLoad;
                    // Decoding at 350 pixels wide, the card's width, with the height scaled in
                    // proportion, keeps a large logo from being held in memory at full size.
                    LogoBitmap.DecodePixelWidth = 350;
                    LogoBitmap.EndInit();

                    LogoBitmap.StreamSource.Dispose();

                    fs.Dispose();
                    fs.Close();

                    Logo.Source = LogoBitmap;
                    LogoBitmap = null;
                }
                catch (Exception ex)
                {
                    // Any failure to open or decode the file, such as a missing path or an
                    // unreadable format, ends here and the logo stays unchanged.
                    this.GetSystem().WriteLog("WSImageView", WSBUtility.LOG_LEVEL.ERROR, ex.Message);
                }
            }

            if (Name != null)
            {
                // The exact-type check means that a subclass of the group type is ignored rather
                // than cast.
                if (Name.GetType() == typeof(WSGroups<WSNameGroup>))
                {
                    WSGroups<WSNameGroup> aNameGroups = Name as WSGroups<WSNameGroup>;

                    if (aNameGroups.Count > 0)
                    {
                        this.TbName.Text = aNameGroups[0].Name;
                    }//end if
                }
            }//end if

            if (Orgain != null)
            {
                if (Orgain.GetType() == typeof(WSGroups<WSOrgianGroup>))
                {
                    WSGroups<WSOrgianGroup> aOrgianGroups = Orgain as WSGroups<WSOrgianGroup>;

                    if (aOrgianGroups.Count > 0)
                    {
                        // Only the first organization entry is shown; company, position and
                        // department all come from it.
                        TbCompany.Text = aOrgianGroups[0].Company;
                        TbPosition.Text = aOrgianGroups[0].Position;
                        TbDepartment.Text = aOrgianGroups[0].Department;
                    }
                }
            }//end if

            if (Addr != null)
            {
                if (Addr.GetType() == typeof(WSGroupShare))
                {
                    WSGroupShare TheGroupShare = Addr as WSGroupShare;

                    if (TheGroupShare.Count > 0)
                    {
                        TbAddr.Text = TheGroupShare[0].ToString();
                        // The cap is twice the pixel height of one line at the block's font size,
                        // so a wrapped address shows about two lines; if the measurement returns
                        // 13 for size 11, MaxHeight is 26.
                        TbAddr.MaxHeight = GetMaxAddrHeight((int)TbAddr.FontSize) * 2;
                    }
                }
            }//end if

            if (Phone != null)
            {
                if (Phone.GetType() == typeof(WSGroupShare))
                {
                    WSGroupShare TheGroupShare = Phone as WSGroupShare;

                    if (TheGroupShare.Count > 0)
                    {
                        string strMobile = "";
                        string strFax = "";
                        string strTelephone = "";

                        // All entries are scanned, but the first entry of each kind wins and later
                        // ones of the same kind are skipped.
                        for (int i = 0; i < TheGroupShare.Count; i++)
                        {
                            switch (TheGroupShare[i].CateID)
                            {
                                case WCFieldCateID.Office_FAX:
                                    if (string.IsNullOrEmpty(strFax))
                                    {
                                        strFax = TheGroupShare[i].ToString();
                                        strFax = "Fax:" + strFax;
                                    }
                                    break;
                                case WCFieldCateID.Mobile:
                                    if (string.IsNullOrEmpty(strMobile))
                                    {
                                        strMobile = TheGroupShare[i].ToString();
                                    }//end if
                                    break;
                                // Every category not named above is treated as a telephone number.
                                default:
                                    if (string.IsNullOrEmpty(strTelephone))
                                    {
                                        strTelephone = TheGroupShare[i].ToString();
                                        strTelephone = "Tel:" + strTelephone;
                                    }//end if                                        
                                    break;
                            }//end switch
                        }//end for

                        // The two-space separator is added only when a telephone exists, giving
                        // for example "Tel:123  Fax:456". With no telephone, the fax text starts
                        // at the left edge; with no fax, the line ends in the two spaces.
                        if (!string.IsNullOrEmpty(strTelephone)) strFax = "  " + strFax;

                        TbTelMobile.Text = strMobile;
                        TbTelAndFax.Text = strTelephone + strFax;
                    }//end if
                }//end if
            }//end if

            if (Mail != null)
            {
                if (Mail.GetType() == typeof(WSGroupShare))
                {
                    WSGroupShare TheGroupShare = Mail as WSGroupShare;

                    if (TheGroupShare.Count > 0)
                    {
                        TbTelMail.Text = TheGroupShare[0].ToString();
                    }//end if
                }//end if
            }//end if

            if (Web != null)
            {
                if (Web.GetType() == typeof(WSGroupShare))
                {
                    WSGroupShare TheGroupShare = Web as WSGroupShare;

                    if (TheGroupShare.Count > 0)
                    {
                        TbTelWeb.Text = TheGroupShare[0].ToString();
                    }//end if
                }//end if
            }//end if
        }
        public WSBSystem.WSSystem GetSystem()
        {
            // Returns whatever the static WSSystem.GetSystem yields, so the result is null when
            // that call returns null.
            if (WSBSystem.WSSystem.GetSystem() != null) return WSBSystem.WSSystem.GetSystem();
            return null;
        }
        /// <summary>
        /// 取得地址文字的最大高度
        /// </summary>
        public int GetMaxAddrHeight(int iFontSize)
        {
            SizeF TextSize;
            // The one-pixel bitmap only supplies a Graphics object to measure with; nothing is
            // drawn.
            using (Graphics g = Graphics.FromImage(new System.Drawing.Bitmap(1, 1)))
            {
                // GraphicsUnit.Pixel treats the size as pixels, the same unit as the TextBlock's
                // FontSize, and the height is truncated to whole pixels on return.
                TextSize = g.MeasureString("A", new System.Drawing.Font("Arial", iFontSize, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel));
            }
            return (int)TextSize.Height;
        }
        /// <summary>
        /// The bitmap is Width by Height pixels, which is 350 by 200 for the default card, and iDpi
        /// is used as both the horizontal and the vertical DPI.
        /// </summary>
        public System.Windows.Media.ImageSource ToImageSource
        (int iDpi = 96)
        {
            var element = this as FrameworkElement;
            var oldTransform = element.LayoutTransform;
            // The transform is cleared, and the margin is changed below, so the rendered content
            // starts at the bitmap's origin; both are restored after rendering.
            element.LayoutTransform = null;
            var oldMargin = element.Margin;
            // Only the right-minus-left and bottom-minus-top differences are kept, so a margin of
            // 10,5,20,5 becomes 0,0,10,0.
            element.Margin = new Thickness(0, 0, oldMargin.Right - oldMargin.Left, oldMargin.Bottom - oldMargin.Top);
            var size = new System.Windows.Size(element.Width, element.Height);
            // Measure and Arrange at the element's own Width and Height force a layout pass, so
            // the render reflects the current field values.
            element.Measure(size);
            element.Arrange(new Rect(size));
            var bitmap = new RenderTargetBitmap(
                (int)element.Width, (int)element.Height, iDpi, iDpi, System.Windows.Media.PixelFormats.Pbgra32);
            bitmap.Render(element);
            element.LayoutTransform = oldTransform;
            element.Margin = oldMargin;

            return bitmap;
        }
    }
}
