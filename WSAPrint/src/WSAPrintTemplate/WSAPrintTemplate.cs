/*
 * Turns a label sheet template and one card's data into positioned items for printing.
 * OutPutLabelModel is built once per record. It takes the record's position in the print run, the
 * grid size and gaps, the template items and the per-page items, and from these it works out which
 * sheet and which grid cell the record falls on. GetContentItems then resolves each template
 * item's text or image from the card and places it relative to that cell, while GetPageItems and
 * GetPageIndexItem add per-page items stacked above all template items. OutputItem and
 * OutputImageItem carry the results as read-only placement data, and ListFieldElement mirrors the
 * template items in order so that lookups by index line up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;

using WSBUtility;
using MiriVio;
using WSBGlobal;
using WSBSystem;

namespace WSAPrintTemplate
{
    /// <summary>
    /// Pairs a card field ID with an optional address sub-part selector; OutPutLabelModel builds
    /// one per template item, in template order, and later finds it again by reference.
    /// </summary>
    public class ListFieldElement
    {
        public WSBinField.SERIALTYPE BinField
        {
            get
            {
                return m_BinType;
            }
            set
            {
                m_BinType = value;
            }
        }

        public WCFieldID Field
        {
            get
            {
                return m_Field;
            }
            set
            {
                m_Field = value;
            }
        }

        /// <summary>
        /// ST_NULL selects the plain field handling in GetContentItem instead of one address part.
        /// </summary>
        private WSBinField.SERIALTYPE m_BinType = WSBinField.SERIALTYPE.ST_NULL;
        private WCFieldID m_Field = WCFieldID.NULLFIELD;
    }

    /// <summary>
    /// Image result of a template item, carrying the template's image buffer and, for card pictures
    /// and the logo, a path taken from the card, plus opacity and size.
    /// </summary>
    public class OutputImageItem : OutputItem
    {

        /// <summary>
        /// Rectangle and page are both taken from the PrintFieldInfo, so a caller that leaves its
        /// rect unset gets a default Rect here.
        /// </summary>
        public OutputImageItem(int iZIndex, ppBorder ppBord, HorizontalAlignment hori,VerticalAlignment Verti, PrintFieldInfo printfieldinfo,
            uint uOpacity, uint uSize, byte[] buff,string strPath, eItemSrc eSrc)
        {
            m_ZIndex = iZIndex;
            m_Bord = ppBord;
            m_hori = hori;
            m_Verti = Verti;
            m_Rect = printfieldinfo.rect;
            m_uPageIndex = printfieldinfo.uPage;
            m_uOpacity = uOpacity;
            m_uSize = uSize;
            m_byBuff = buff;
            m_strPath = strPath;
            m_eSrc = eSrc;
        }

        public OutputImageItem()
        {

        }

        /// <summary>
        /// Copy constructor; the buffer array is shared by reference with otherItem, not
        /// duplicated.
        /// </summary>
        public OutputImageItem(OutputImageItem otherItem)
        {
            m_ZIndex = otherItem.m_ZIndex;
            m_Bord = otherItem.m_Bord;
            m_hori = otherItem.m_hori;
            m_Rect = otherItem.m_Rect;
            m_hori = otherItem.m_hori;
            m_Verti = otherItem.m_Verti;
            m_uOpacity = otherItem.m_uOpacity;
            m_uSize = otherItem.m_uSize;
            m_uPageIndex = otherItem.m_uPageIndex;
            m_byBuff = otherItem.m_byBuff;
            m_strPath = otherItem.m_strPath;
            m_eSrc = otherItem.m_eSrc;
        }

        public byte[] Buff
        {
            get
            {
                return m_byBuff;
            }
        }

        public UInt32 ImageSize
        {
            get
            {
                return m_uSize;
            }
        }

        public UInt32 Opacity
        {
            get
            {
                return m_uOpacity;
            }
        }

        public string Path
        {
            get
            {
                return m_strPath;
            }
        }

        public eItemSrc Src
        {
            get
            {
                return m_eSrc;
            }
        }


        private byte[] m_byBuff = null;
        private eItemSrc m_eSrc = eItemSrc.Custom;
        /// <summary>
        /// Stays empty for page items and page index images, which pass an empty path.
        /// </summary>
        private string m_strPath = "";
        private UInt32 m_uOpacity = 0;
        private UInt32 m_uSize = 0;
    }

    /// <summary>
    /// Placement data common to printed items: rectangle, page number, alignment, border and Z
    /// order. The fields are protected and only subclass constructors set them, so the properties
    /// are read-only.
    /// </summary>
    public abstract class OutputItem
    {
        /// <summary>
        /// For content items this is the grid cell offset plus the template item's own rectangle,
        /// so it is a position on the whole sheet.
        /// </summary>
        protected Rect m_Rect;

        public HorizontalAlignment HorizontalAlignment
        {
            get
            {
                return m_hori;
            }
        }

        public UInt32 PageIndex
        {
            get
            {
                return m_uPageIndex;
            }
        }

        public Rect Position
        {
            get
            {
                return m_Rect;
            }
        }

        public ppBorder ppBorder
        {
            get
            {
                return m_Bord;
            }
        }

        public VerticalAlignment VerticalAlignment
        {
            get
            {
                return m_Verti;
            }
        }

        public int ZIndex
        {
            get
            {
                return m_ZIndex;
            }
        }

        protected ppBorder m_Bord = null;
        protected HorizontalAlignment m_hori = HorizontalAlignment.Center;
        /// <summary>
        /// Pages from OutPutLabelModel start at 1, so 0 is only the unset default.
        /// </summary>
        protected UInt32 m_uPageIndex = 0;
        protected VerticalAlignment m_Verti = VerticalAlignment.Center;
        protected int m_ZIndex = 0;
    }

    /// <summary>
    /// Layout model for one record on a label sheet. It holds the card, the template items and the
    /// grid settings, and derives the page, the cell and every printed item from them.
    /// </summary>
    public class OutPutLabelModel
    {
        /// <summary>
        /// Plain border rectangle for one label cell; GetBorderRect leaves every value at its
        /// default when no border is printed.
        /// </summary>
        public class BorderRact
        {
            public double Height
            {
                get;               
                set;
            }

            public double Left
            {
                get;
               
                set;
            }

            public Color StrokeColor { get; set;}
            public UInt32 StrokeThinkness { get; set; }

            public double Top
            {
                get;
                
                set;
            }

            public double Width
            {
                get;
              
                set;
            }
        }
        public OutPutLabelModel()
        { }

        /// <summary>
        /// iDataIndex is the zero-based position of this record in the print run and iTotalData the
        /// number of records; together with uRowNum and uColNum they decide the page and the cell.
        /// </summary>
        public OutPutLabelModel(int iDataIndex, int iTotalData, WSCard aCard, UInt32 uRowNum,UInt32 uColNum, UInt32 uBorderLeft, UInt32 uBorderTop,
                               UInt32 uWidth, UInt32 uHeight, UInt32 uColDistance, UInt32 uRowDistance,
                               List<Item> LSObj, Item PageIndexItem, List<Item> PageItem, ePageType PageType, uint  uBorderThinkness
                               ,Color BorderColor,  eDataDirection enDataDirection, bool bIsPrintBorder
            )
        {

            m_aCard = aCard;
            m_iDataIndex = iDataIndex;
            m_iTotalData = iTotalData;
            m_uRowNum = uRowNum;
            m_uColNum = uColNum;
            m_uBorderLeft = uBorderLeft;
            m_uBorderTop = uBorderTop;
            m_uWidth = uWidth;
            m_uHeight = uHeight;
            m_Obj = LSObj;
            m_PageObj = PageItem;
            m_PageIndexItem = PageIndexItem;
            m_ePageType = PageType;
            // Must run after m_Obj is assigned, since it walks the template items; the resulting
            // list lines up index for index with m_Obj.
            m_LSFieldModel = GetModelFieldIDs();
            m_uBorderThinkness = uBorderThinkness;
            m_uColDistance = uColDistance;
            m_uRowDistance = uRowDistance;
            // Half the stroke thickness; GetBorderRect shifts the border right and down by this
            // amount, so a thickness of 3 gives a shift of 1.5.
            m_dStartPointX = uBorderThinkness * 0.5;
            m_dStartPointY = uBorderThinkness * 0.5;
            m_BorderColor = BorderColor;
            m_eDataDirection = enDataDirection;
            m_bIsPrintBorder = bIsPrintBorder;
        }

        /// <summary>
        /// Returns the current record's cell rectangle, with the same width and height, moved by
        /// half the stroke thickness. When printing borders is off it returns an empty BorderRact
        /// with zero size rather than null.
        /// </summary>
        public OutPutLabelModel.BorderRact GetBorderRect()
        {
            OutPutLabelModel.BorderRact aRect = new OutPutLabelModel.BorderRact();
            if(m_bIsPrintBorder)
            {
                Rect aTmpRect = GetContentLabelPosition();
                aRect.StrokeColor = m_BorderColor;
                aRect.StrokeThinkness = m_uBorderThinkness;
                aRect.Width = aTmpRect.Width;
                aRect.Height = aTmpRect.Height;
                aRect.Left = aTmpRect.Left + m_dStartPointX;
                aRect.Top = aTmpRect.Top + m_dStartPointY;
            }           

            return aRect;
        }

        /// <summary>
        /// Builds one output item per template entry, in template order. Front and back pictures
        /// use the card's thumbnail or full-size value depending on bIsThumbImage, and the logo
        /// always uses m_aCard.Logo. A null from GetContentItem is still added, so the list length
        /// always equals the number of template entries.
        /// </summary>
        public List<OutputItem> GetContentItems(bool bIsThumbImage)
        {
            List<OutputItem> aOutPutList = new List<OutputItem>();
    
            for (int i = 0; i < m_LSFieldModel.Count; i++)
            {
                OutputItem aItem = null;
                switch (m_LSFieldModel[i].Field)
                {
                    case WCFieldID.Front_Pic_Name:
                        if( bIsThumbImage )
                            aItem = GetContentItem(m_LSFieldModel[i], m_aCard.Front_Pic_Thumb);
                        else
                            aItem = GetContentItem(m_LSFieldModel[i], m_aCard.Front_Pic);
                        break;
                    case WCFieldID.Back_Pic_Name:
                        if (bIsThumbImage)
                            aItem = GetContentItem(m_LSFieldModel[i], m_aCard.Back_Pic_Thumb);
                        else
                            aItem = GetContentItem(m_LSFieldModel[i], m_aCard.Back_Pic);
                        break;
                    case WCFieldID.Logo_Pic_Name:
                        aItem = GetContentItem(m_LSFieldModel[i], m_aCard.Logo);
                        break;
                    default:
                        aItem = GetContentItem(m_LSFieldModel[i]);
                        break;
                }
                aOutPutList.Add(aItem);
            }

            return aOutPutList;
        }

        /// <summary>
        /// Builds the standalone page number item. Only the exact WordItem and ImageItem types are
        /// handled, so a subclass or a null template item yields null.
        /// </summary>
        public OutputItem GetPageIndexItem()
        {
            UInt32 uPageIndex = GetCurrentPage();

            PrintFieldInfo fieldInfo = new PrintFieldInfo();
            fieldInfo.uPage = uPageIndex;
            if ( m_PageIndexItem != null )
            {
                 if( m_PageIndexItem.GetType() == typeof(WordItem))
                 {
                     WordItem aItem = (m_PageIndexItem as WordItem);
                     string strPageIndexText = "";
                     // None returns null, so nothing is printed. With 6 cells per page, record
                     // index 13 of 15 records gives "3" or "3/3".
                     switch(m_ePageType)
                     {
                     case ePageType.None:
                         return null;
                     case ePageType.CurrentPage:
                         strPageIndexText = GetCurrentPage().ToString();
                         break;
                     case ePageType.CurrentAndTotalPage:
                         strPageIndexText = GetCurrentPage().ToString() + "/" + GetTotalPage().ToString();
                         break;
                    }

                    fieldInfo.rect = aItem.Rect;
                    // Z order is the template's highest Z index plus one plus the item's own,
                    // which puts it above every content item: with a maximum of 5 and its own Z of
                    // 0 it becomes 6.
                    OutputWordItem aOutItem = new OutputWordItem(aItem.ZIndex + GetModelMaxZIndex() + 1, aItem.border, aItem.HoriAlignment, aItem.VertiAlignment,
                       fieldInfo, aItem.BackGroundColor, aItem.font, aItem.Direction,
                       aItem.TextTrimming, aItem.TextWrapping, strPageIndexText, aItem.TextColor);

                    return aOutItem;
                 }else if( m_PageIndexItem.GetType() == typeof(ImageItem))
                 {
                     ImageItem aItem = (m_PageIndexItem as ImageItem);
                    // Passes an empty path, so the image comes only from the template's buffer.
                    OutputImageItem aOutItem = new OutputImageItem(aItem.ZIndex + GetModelMaxZIndex() + 1, aItem.border, aItem.HoriAlignment, aItem.VertiAlignment,
                      fieldInfo, aItem.Opacity, aItem.image.Size, aItem.image.Buff, "", aItem.image.Src);

                    return aOutItem;
                 }
            }

            return null;
        }

        /// <summary>
        /// Produces items printed once per page rather than per record. Each one is stamped with
        /// the current page number and raised above the template content in the same way as the
        /// page index item. Returns an empty list when there are no page items, and items of other
        /// types are skipped.
        /// </summary>
        public List<OutputItem> GetPageItems()
        {
            List<OutputItem> aOutPutList = new List<OutputItem>();
            if (m_PageObj != null)
            {
                UInt32 uPageIndex = GetCurrentPage();
                for (int i = 0; i < m_PageObj.Count; i++)             
                {
                    PrintFieldInfo fieldInfo = new PrintFieldInfo();
                    fieldInfo.uPage = uPageIndex;
                    if ( m_PageObj[i].GetType() == typeof(WordItem))
                    {
                       WordItem aItem = (m_PageObj[i] as WordItem);
                       string strText = "";
                       // Custom text prints as typed and PageIndex text follows m_ePageType; any
                       // other source leaves the text empty.
                       switch( aItem.text.Src)
                       {
                       case eItemSrc.Custom:
                           strText = aItem.text.Content;
                            break;
                        case eItemSrc.PageIndex:
                               switch( m_ePageType)
                               {
                               // This continue leaves the switch and skips to the next page item,
                               // so nothing is added for it.
                               case ePageType.None: continue;
                               case ePageType.CurrentPage:
                                   strText = GetCurrentPage().ToString();
                                   break;
                               case ePageType.CurrentAndTotalPage:
                                   strText = GetCurrentPage().ToString() + "/" + GetTotalPage().ToString();
                                   break;
                               }
                           break;
                       }

                       // Unlike content items, the template rectangle is used without adding the
                       // grid cell offset.
                       fieldInfo.rect = aItem.Rect;
                       OutputWordItem aOutItem = new OutputWordItem(aItem.ZIndex + GetModelMaxZIndex()+1, aItem.border, aItem.HoriAlignment, aItem.VertiAlignment,
                           fieldInfo, aItem.BackGroundColor, aItem.font, aItem.Direction, aItem.TextTrimming,aItem.TextWrapping,strText, aItem.TextColor);
                        aOutPutList.Add(aOutItem);

                    }else if (m_PageObj[i].GetType() == typeof(ImageItem))
                    {
                       ImageItem aItem = (m_PageObj[i] as ImageItem);

                       OutputImageItem aOutItem = new OutputImageItem(aItem.ZIndex + GetModelMaxZIndex()+1, aItem.border, aItem.HoriAlignment, aItem.VertiAlignment,
                           fieldInfo, aItem.Opacity, aItem.image.Size,  aItem.image.Buff, "", aItem.image.Src);
                        aOutPutList.Add(aOutItem);
                    }
                }
            }
            return aOutPutList;
        }

        /// <summary>
        /// Reads the selected address part (city, country, state, street or zip) from the field's
        /// own bin info. Returns an empty string when the field or its bin info is null, or when
        /// the selector is ST_NULL or any other value.
        /// </summary>
        private string GetBinFieldCat(WSField wsf, WSBinField.SERIALTYPE BinType)
        {
            string result = "";
            if (wsf != null)
            {
                if (wsf.GetBinInfo() != null)
                {
                    switch (BinType)
                    {
                        case WSBinField.SERIALTYPE.ST_CITY:
                            result = wsf.GetBinInfo().city;
                            break;
                        case WSBinField.SERIALTYPE.ST_COUNTRY:
                            result = wsf.GetBinInfo().country;
                            break;
                        case WSBinField.SERIALTYPE.ST_STATE:
                            result = wsf.GetBinInfo().state;
                            break;
                        case WSBinField.SERIALTYPE.ST_STREET:
                            result = wsf.GetBinInfo().Street;
                            break;
                        case WSBinField.SERIALTYPE.ST_ZIP:
                            result = wsf.GetBinInfo().zip;
                            break;
                        default:
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Uses wsf only to check that it and its bin info exist; the returned text is the
        /// displayed card's AddrName for the selected part, which GetContentItem prints as a field
        /// title. The result is empty when either check fails or the selector has no case.
        /// </summary>
        private string GetBinFieldContent(WSField wsf, WSBinField.SERIALTYPE BinType)
        {
            string result = "";
            if (wsf != null)
            {
                if (wsf.GetBinInfo() != null)
                {
                    switch (BinType)
                    {
                        case WSBinField.SERIALTYPE.ST_CITY:
                            result = WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_CITY).ToString();
                            break;
                        case WSBinField.SERIALTYPE.ST_COUNTRY:
                            result = WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_COUNTRY).ToString();
                            break;
                        case WSBinField.SERIALTYPE.ST_STATE:
                            result = WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_STATE).ToString();
                            break;
                        case WSBinField.SERIALTYPE.ST_STREET:
                            result = WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_STREET).ToString();
                            break;
                        case WSBinField.SERIALTYPE.ST_ZIP:
                            result = WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_ZIP).ToString();
                            break;
                        default:
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds fieldElement in m_LSFieldModel by reference and reads the template item at the
        /// same index in m_Obj, which relies on both lists sharing their order. Returns null when
        /// the element is not in the list. strImagePath is used only on the image branch.
        /// </summary>
        private OutputItem GetContentItem(ListFieldElement fieldElement, String strImagePath="")
        {
            WCFieldID WMID = WCFieldID.NULLFIELD;

            for (int i = 0; i < m_LSFieldModel.Count; i++)
            {

                if (fieldElement == m_LSFieldModel[i])
                {
                    WMID = fieldElement.Field;

                    // Exact type test; anything else is handled as an ImageItem.
                    if ( m_Obj[i].GetType() == typeof(WordItem))
                    {
                        WordItem aItem = (m_Obj[i] as WordItem);
                        string strText = "";
                        switch (aItem.text.Src)
                        {
                        // Custom text ignores the template content and prints a fixed string for a
                        // Japanese or Korean UI, and empty text for any other language.
                        case eItemSrc.Custom:
                                if (WSSystem.GetSystem().GetProduct().UILanguage == WCUI_CharSet.JAPANESE)
                                    strText = "樣";
                                else if (WSSystem.GetSystem().GetProduct().UILanguage == WCUI_CharSet.KOREAN)
                                    strText = "님께/귀하";
                            break;
                        case eItemSrc.FieldTitle:
                                // Title text is the field category caption for ST_NULL, or the
                                // display card's name for the chosen address part.
                                switch( aItem.text.BFieldIDType)
                                {
                                case WSBinField.SERIALTYPE.ST_NULL:
                                    strText = m_aCard.GetFieldCateCaption(WMID);
                                    break;
                                case WSBinField.SERIALTYPE.ST_CITY:
                                case WSBinField.SERIALTYPE.ST_COUNTRY:
                                case WSBinField.SERIALTYPE.ST_STATE:
                                case WSBinField.SERIALTYPE.ST_STREET:
                                case WSBinField.SERIALTYPE.ST_ZIP:
                                        strText = GetBinFieldContent(m_aCard.GetField(WMID), aItem.text.BFieldIDType);
                                        break;

                                }
                                break;
                        case eItemSrc.FieldValue:
                                // Name fields are looked up by sequence number in the card's name
                                // list. An index at or past the count leaves the text empty, for
                                // example sequence 2 when the card has two names.
                                if (WSField.GetCateID(fieldElement.Field) == WCFieldCateID.Name)
                                {
                                    UInt16 index = WSField.GetFieldSeq(fieldElement.Field);
                                    if (index < m_aCard.Name.Count)
                                    {
                                        strText = m_aCard.Name[index].Name;
                                    } 
                                }
                                else
                                {
                                    switch (aItem.text.BFieldIDType)
                                    {
                                        case WSBinField.SERIALTYPE.ST_NULL:
                                            // Zip fields come from GetZipCode. Address fields
                                            // leave out their zip when the project shows zip codes
                                            // separately, and other fields print their string
                                            // form. A missing field yields empty text.
                                            if (IsBelogZipCode(WMID))
                                            {
                                                strText = m_aCard.GetZipCode(WMID);
                                            }
                                            else
                                            {
                                                if (IsBelogAddress(WMID))
                                                {
                                                    if (WSSystem.GetSystem().GetCurrProject().GetProjectSetting().IsDisplayIndependZipCode)
                                                    {
                                                        if (m_aCard.GetField(WMID) != null)
                                                        strText = m_aCard.GetField(WMID).ToNoZipAddress;
                                                    }
                                                    else
                                                    {
                                                        if (m_aCard.GetField(WMID) != null)
                                                        strText = m_aCard.GetField(WMID).ToString();
                                                    }
                                                }
                                                else
                                                {
                                                    if (m_aCard.GetField(WMID) != null)
                                                        strText = m_aCard.GetField(WMID).ToString();
                                                }
                                            }
                                            break;
                                        case WSBinField.SERIALTYPE.ST_CITY:
                                        case WSBinField.SERIALTYPE.ST_COUNTRY:
                                        case WSBinField.SERIALTYPE.ST_STATE:
                                        case WSBinField.SERIALTYPE.ST_STREET:
                                        case WSBinField.SERIALTYPE.ST_ZIP:
                                            // Address parts here are the actual values from the
                                            // field's bin info, not captions.
                                            strText = GetBinFieldCat(m_aCard.GetField(WMID), aItem.text.BFieldIDType);
                                            break;
                                    }
                                }
                           
                            break;
                        // Page numbers are never filled per record; GetPageItems and
                        // GetPageIndexItem produce them.
                        case eItemSrc.PageIndex:
                           break;
                       }
                       // Keeps the template Z index, unlike page items, and places the item at the
                       // cell origin plus its template rectangle.
                       OutputWordItem aOutItem = new OutputWordItem(aItem.ZIndex, aItem.border, aItem.HoriAlignment, aItem.VertiAlignment,
                           GetItemValuePosition(WMID, aItem.Rect), aItem.BackGroundColor, aItem.font, aItem.Direction, aItem.TextTrimming,aItem.TextWrapping, strText, aItem.TextColor);
                       return aOutItem;
                    }
                    else
                    {
                        ImageItem aItem = (m_Obj[i] as ImageItem);
                        OutputImageItem aOutItem = new OutputImageItem(aItem.ZIndex, aItem.border, aItem.HoriAlignment, aItem.VertiAlignment,
                            GetItemValuePosition(WMID, aItem.Rect), aItem.Opacity, aItem.image.Size, aItem.image.Buff, strImagePath, aItem.image.Src);
                        return aOutItem;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Computes the grid cell for m_iDataIndex on its page. For 2 rows, 3 columns and index 7
        /// there are 6 cells and m = 1; left-to-right gives row 0, column 1, and top-to-bottom
        /// gives row 1, column 0. The origin is column times (width + column gap) and row times
        /// (height + row gap). Row and column counts must be nonzero, or the modulo throws.
        /// </summary>
        private Rect GetContentLabelPosition()
        {
            Point aPoint = new Point(0, 0);

            int c = (int)(m_uRowNum * m_uColNum);//計算每張標籤可放置列印資料數
            int m = m_iDataIndex % c;
            int r = 0;
            int ci = 0;

            // Any other direction value leaves row and column at 0, which places the record in the
            // first cell.
            switch (m_eDataDirection)
            { 
                case eDataDirection.LeftToRight:
                    r = (m / (int)m_uColNum) % (int)m_uRowNum;//計算該位置為列的第幾列
                    ci = m % (int)m_uColNum;//計算該位置為第幾行
                    break;
                case eDataDirection.TopToButtom:
                    r = m % (int)m_uRowNum;//計算該位置為列的第幾列
                    ci = (m / (int)m_uRowNum) % (int)m_uColNum;//計算該位置為第幾行
                    break;
            }

            aPoint.X = 0;
            aPoint.X += ci * (m_uWidth + m_uColDistance);

            aPoint.Y = 0;
            aPoint.Y += r * (m_uHeight + m_uRowDistance);

            Rect rect = new Rect();
            rect.Location = aPoint;
          
            rect.Width = m_uWidth;
            rect.Height = m_uHeight;
            return rect;
        }

        /// <summary>
        /// Both branches add one, so the result is always index / cells + 1: with 6 cells, indexes
        /// 0 to 5 give page 1 and index 6 gives page 2.
        /// </summary>
        private UInt32 GetCurrentPage()
        {
            int c = (int)(m_uRowNum * m_uColNum);//計算每張標籤可放置列印資料數
            int iCurrentPage = m_iDataIndex / c;

            int m = m_iDataIndex % c;
            if (m != 0)
            {
                iCurrentPage++;
            }

            if (m == 0)
            {
                iCurrentPage++;
            }

            return (UInt32)iCurrentPage;
        }

        /// <summary>
        /// Repeats the page and cell computation. If a word item in the template has the requested
        /// field ID, it adds that item's offset and size; the first match wins. When no word item
        /// matches, the rect keeps its default.
        /// </summary>
        private PrintFieldInfo GetFieldValuePosition(WCFieldID wmID)
        {
            PrintFieldInfo filedPos = new PrintFieldInfo();
            
            Point aPoint = new Point(0,0);

            int c = (int)(m_uRowNum * m_uColNum);//計算每張標籤可放置列印資料數
            int iCurrentPage = m_iDataIndex / c;
            int r = 0;
            int ci = 0;
           
            int m = m_iDataIndex % c;
            if ( m != 0)
            {
                iCurrentPage++;
            }

            if (m == 0)
            {
                iCurrentPage++;
            }

            switch (m_eDataDirection)
            { 
                case eDataDirection.LeftToRight:
                    r = (m / (int)m_uColNum) % (int)m_uRowNum;//計算該位置為列的第幾列
                    ci = m % (int)m_uColNum;//計算該位置為第幾行
                    break;
                case eDataDirection.TopToButtom:
                    r = m % (int)m_uRowNum;//計算該位置为列的第幾列
                    ci = (m / (int)m_uRowNum)% (int)m_uColNum;//計算該位置為第幾行 
                    break;
            }
            
            
            aPoint.X = 0;
            aPoint.X += ci * (m_uWidth + m_uColDistance);

            aPoint.Y = 0;
            aPoint.Y += r * (m_uHeight + m_uRowDistance);

            filedPos.uPage = (UInt32)iCurrentPage;

            foreach (Item obj in m_Obj)
            {
                if (obj is WordItem)
                {
                    WordItem wordItem = obj as WordItem;
                    if (wordItem.text.FieldID == wmID)
                    {
                        aPoint.X += wordItem.Rect.Left;
                        aPoint.Y += wordItem.Rect.Top;
                        filedPos.rect.Location = aPoint;
                        filedPos.rect.Width = wordItem.Rect.Width;
                        filedPos.rect.Height = wordItem.Rect.Height;
                        break;
                    }
                }
            }

            return filedPos;
        }

        /// <summary>
        /// Only the page number from GetFieldValuePosition is kept. The rect is rebuilt from the
        /// cell origin plus the given item rectangle, so word and image items are placed the same
        /// way: a cell at (110, 0) and an item at (5, 8, 40, 10) give (115, 8, 40, 10).
        /// </summary>
        private PrintFieldInfo GetItemValuePosition(WCFieldID wmID, Rect itemRect)
        {
            PrintFieldInfo filedPos = GetFieldValuePosition(wmID);
            Rect labelRect = GetContentLabelPosition();
            filedPos.rect = new Rect(labelRect.Left + itemRect.Left, labelRect.Top + itemRect.Top, itemRect.Width, itemRect.Height);
            return filedPos;
        }

        /// <summary>
        /// Builds the field list in template order, one entry per WordItem or ImageItem, with
        /// images carrying ST_NULL. The index lookups in GetContentItem expect m_Obj to hold only
        /// these two types, so that positions match.
        /// </summary>
        private List<ListFieldElement> GetModelFieldIDs()
        {
            List<ListFieldElement> arrayFieldIDs = new List<ListFieldElement>();

            for (int i = 0; i < m_Obj.Count; i++)
            {
                if( m_Obj[i].GetType() == typeof(WordItem))
                { 
                    WordItem aItem = (m_Obj[i] as WordItem);
                    ListFieldElement filedElement = new ListFieldElement();
                    filedElement.Field = aItem.text.FieldID;
                    filedElement.BinField = aItem.text.BFieldIDType;
                    arrayFieldIDs.Add(filedElement);
                }else if( m_Obj[i].GetType() == typeof(ImageItem))
                {
                    ImageItem aItem = (m_Obj[i] as ImageItem);
                    ListFieldElement filedElement = new ListFieldElement();
                    filedElement.Field = aItem.image.FieldID;
                    filedElement.BinField = WSBinField.SERIALTYPE.ST_NULL;
                    arrayFieldIDs.Add(filedElement);
                }
            }
           
            return arrayFieldIDs;
        }

        /// <summary>
        /// Highest Z index among the template items, starting from 0, so an empty template or
        /// all-negative values give 0.
        /// </summary>
        private int GetModelMaxZIndex()
        {
            int iMax = 0;
            for (int i = 0; i < m_Obj.Count; i++)
            {
                if(m_Obj[i].ZIndex > iMax)
                {
                    iMax = m_Obj[i].ZIndex;
                }
            }

            return iMax;
        }

        /// <summary>
        /// Pages needed for all records, rounded up: 13 records at 6 cells per page give 3.
        /// </summary>
        private UInt32 GetTotalPage()
        {
            int c = (int)(m_uRowNum * m_uColNum);//計算每張標籤可放置列印資料數
            return (UInt32)Math.Ceiling((double)m_iTotalData / c);

        }

        /// <summary>
        /// True for home, office and other address categories; GetContentItem uses it to decide
        /// whether the form without the zip applies.
        /// </summary>
        private bool IsBelogAddress(WCFieldID fieldID)
        {
            bool bRet = false;
            switch (WSField.GetCateID(fieldID))
            {
                case WCFieldCateID.Other_Address:
                case WCFieldCateID.Office_Address:
                case WCFieldCateID.Home_Address:
                    bRet = true;
                    break;
                default:
                    bRet = false;
                    break;
            }
            return bRet;
        }

        /// <summary>
        /// True for home, office and other zip code categories, which GetContentItem reads through
        /// GetZipCode.
        /// </summary>
        private bool IsBelogZipCode(WCFieldID fieldID)
        {
            bool bRet = false;
            switch (WSField.GetCateID(fieldID))
            {
                case WCFieldCateID.Home_ZipCode:
                case WCFieldCateID.Office_ZipCode:
                case WCFieldCateID.Other_ZipCode:
                    bRet = true;
                    break;
                default:
                    bRet = false;
                    break;
            }
            return bRet;
        }

        /// <summary>
        /// Card whose fields and pictures fill the label.
        /// </summary>
        private WSCard m_aCard = null;

        /// <summary>
        /// Template items for one label; m_LSFieldModel mirrors their order.
        /// </summary>
        private List<Item> m_Obj = null;
        /// <summary>
        /// Items repeated on each page; may be null, in which case GetPageItems returns an empty
        /// list.
        /// </summary>
        private List<Item> m_PageObj = null;

        private Item m_PageIndexItem = null;
        private ePageType m_ePageType = ePageType.None;

        private UInt32 m_uRowNum = 0;
        private UInt32 m_uColNum = 0;
        private UInt32 m_uBorderLeft = 0;
        private UInt32 m_uBorderTop = 0;
        private UInt32 m_uWidth = 0;
        private UInt32 m_uHeight = 0;
        private UInt32 m_uBorderThinkness = 0;
        private UInt32 m_uColDistance = 0;
        private UInt32 m_uRowDistance = 0;

        /// <summary>
        /// Zero-based record position in the print run.
        /// </summary>
        private int m_iDataIndex = 0;
        private int m_iTotalData = 0;
        private bool m_bIsPrintBorder = false;
        private double m_dStartPointX = 0;
        private double m_dStartPointY = 0;
        private Color m_BorderColor;
        /// <summary>
        /// Fill order of cells on a page; the constructor overwrites this default.
        /// </summary>
        eDataDirection m_eDataDirection = eDataDirection.TopToButtom;

        /// <summary>
        /// Built once in the constructor; its entries are the keys that GetContentItem searches for
        /// by reference.
        /// </summary>
        private List<ListFieldElement> m_LSFieldModel = null;
    }
}
