/*
 * Turns one data row of a card list layout into positioned print items: text and image cells for
 * each column, the column titles, the page's fixed objects, the page-index label and the grid
 * border lines. The constructor takes the row's data index, the rows per page and the column
 * model, and derives from them the field list, the title list and the column widths. Each public
 * getter reads that shared state, so the constructor must run first. Every position uses one grid
 * in which columns and rows are separated by bands of the border thickness, and the page number
 * and row slot come from the data index divided by rows per page. OutputWordItem carries a
 * resolved text cell, and PrintFieldInfo pairs a rectangle with a page number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WSABaseUI;
using System.Printing;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows;
using MiriVio;
using System.Windows.Media;
using WSBSystem;
using WSBGlobal;
using System.Windows.Documents;
using System.Windows.Controls;

namespace WSAPrintTemplate
{
    public class OutPutListModel
    {
        /// <summary>
        /// Zero-based position of this row in the whole data set; with m_uRowNum it gives the page
        /// (index / rows + 1) and the slot on that page (index % rows).
        /// </summary>
        private int m_iDataIndex = 0;
        /// <summary>
        /// Total number of data rows, used only by GetTotalPage for the "current/total" label.
        /// </summary>
        private int m_iTotalData = 0;
        private WSCard m_aCard = null;
        /// <summary>
        /// Width of each column, taken from m_LSModelItems in the same order, so column i of the
        /// grid is model item i.
        /// </summary>
        private List<uint> m_ColWidths = null;

        private uint m_uContentHeight = 0;
        private uint m_uTitleHeight = 0;
        private uint m_uBorderThinkness = 0;
        private uint m_uBorderLeft = 0;
        private uint m_uBorderTop = 0;
        private Color m_BorderColor;

        /// <summary>
        /// Rows printed per page; every page and slot calculation divides by it, so zero makes them
        /// throw.
        /// </summary>
        private uint m_uRowNum = 0;

        private eShowTtitle m_eShowTitle;
        private bool m_bIsPrintBorder = false;
        private ePageType m_ePageType = ePageType.None;

        /// <summary>
        /// Half the border thickness; line coordinates are shifted by this so a stroke of full
        /// thickness centred on the coordinate covers the border band instead of spilling past it.
        /// </summary>
        private double m_dStartPointX = 0.0;
        private double m_dStartPointY = 0.0;
        /// <summary>
        /// Field ID of each column's title item, built by GetTitleFieldIDs and searched by
        /// GetListTitlePosition to find a title's column.
        /// </summary>
        private List<WCFieldID> m_LSFieldTitle = null;
        /// <summary>
        /// Field ID and address sub-type of each column's content item; its positions are used as
        /// indexes into m_LSModelItems and m_ColWidths, so it must stay aligned with them.
        /// </summary>
        private List<ListFieldElement> m_LSFieldModel = null;
        /// <summary>
        /// Page-level objects such as fixed text or images placed by their own Rect, not by the
        /// grid.
        /// </summary>
        private List<Item> m_PageObj = null;
        private List<ListModelItem> m_LSModelItems = null;
        private Item m_PageIndexItem = null;

        public OutPutListModel()
        {
        }

        /// <summary>
        /// The assignments that GetContentFieldIDs and GetTitleFieldIDs depend on (m_LSModelItems)
        /// must come before the calls at the derived-list steps, since both helpers read that list.
        /// </summary>
        public OutPutListModel(int iDataIndex, int iTotalData, WSCard aCard, uint uRowNum, uint uBorderLeft, uint uBorderTop, uint uTitleHeight, List<ListModelItem> LSModelItems, eShowTtitle eShowTitle, uint uContentHeight, Item PageIndexItem, List<Item> PageObj, ePageType ePageType, uint uBorderThinkness, Color BorderColor, bool bIsPrintBorder)
        {
            m_iDataIndex = iDataIndex;
            m_iTotalData = iTotalData;
            m_LSModelItems = LSModelItems;
            m_PageIndexItem = PageIndexItem;

            m_aCard = aCard;
            m_uRowNum = uRowNum;
            m_uBorderLeft = uBorderLeft;
            m_uBorderTop = uBorderTop;
            m_uTitleHeight = uTitleHeight;
            // Runs after m_LSModelItems is set; reordering these lines would make the helpers read
            // an unset list.
            m_LSFieldModel = GetContentFieldIDs();
            m_LSFieldTitle = GetTitleFieldIDs();

            m_eShowTitle = eShowTitle;
            m_uContentHeight = uContentHeight;

            // One width per model item, in model order; a null model list leaves an empty width
            // list.
            List<uint> ColWidths = new List<uint>();
            if (m_LSModelItems != null)
            {
                for (int i = 0; i < m_LSModelItems.Count; i++)
                {
                    ColWidths.Add(m_LSModelItems[i].Width);
                }
            }
            m_ColWidths = ColWidths;

            m_PageObj = PageObj;

            m_ePageType = ePageType;

            m_uBorderThinkness = uBorderThinkness;
            m_BorderColor = BorderColor;
            // Both start offsets are half the thickness, e.g. thickness 2 gives 1.0, the centre
            // line of a 2-unit border band.
            m_dStartPointX = m_uBorderThinkness * 0.5;
            m_dStartPointY = m_uBorderThinkness * 0.5;
            m_bIsPrintBorder = bIsPrintBorder;
        }

        /// <summary>
        /// Builds the grid lines for rows iStart up to but not including iEnd: one line under the
        /// title (when shown), one under each row, a left edge, one line at each column's right
        /// edge, and a top edge. Example with thickness 2, title height 20, content height 30,
        /// AllPage, 3 rows: the title line sits at y 23, row lines at 55, 87 and 119, and the
        /// vertical lines run down to 120. Returns an empty list when borders are off.
        /// </summary>
        public List<BorderLine> GetBorderLines(int iStart, int iEnd)
        {
            List<BorderLine> LSOutputBorders = new List<BorderLine>();
            if (m_bIsPrintBorder)
            {
                List<uint> ColWidths = m_ColWidths;
                // Total width is one leading border plus each column and its trailing border;
                // widths 100 and 50 with thickness 2 give 2 + 102 + 52 = 156.
                double uTotalWidth = m_uBorderThinkness;
                for (int i = 0; i < ColWidths.Count; i++)
                {
                    uTotalWidth += ColWidths[i] + m_uBorderThinkness;
                }
                // The title band plus the border below it; uCurrHeight starts at the top border
                // thickness and grows as each band is passed.
                double uTotalHeight = m_uTitleHeight + m_uBorderThinkness;
                double uCurrHeight = m_uBorderThinkness;
                BorderLine Border = new BorderLine();
                switch (m_eShowTitle)
                {
                    case eShowTtitle.AllPage:
                        // The line sits in the middle of the border band just below the title,
                        // hence the half-thickness subtraction.
                        uCurrHeight += uTotalHeight;
                        Border.X1 = 0;
                        Border.Y1 = uCurrHeight - m_dStartPointY;
                        Border.X2 = uTotalWidth - m_dStartPointX;
                        Border.Y2 = uCurrHeight - m_dStartPointY;
                        Border.StrokeThickness = m_uBorderThinkness;
                        Border.StrokeColor = m_BorderColor;
                        LSOutputBorders.Add(Border);
                        break;
                    case eShowTtitle.None:
                        uCurrHeight += 0;
                        break;
                    case eShowTtitle.OnePage:
                        // With OnePage the title row is drawn only when this run of rows starts at
                        // the first data row, matching the first-page check in
                        // GetFieldValuePosition.
                        if (iStart == 0)
                        {
                            uCurrHeight += uTotalHeight;
                            Border.X1 = 0;
                            Border.Y1 = uCurrHeight - m_dStartPointY;
                            Border.X2 = uTotalWidth - m_dStartPointX;
                            Border.Y2 = uCurrHeight - m_dStartPointY;
                            Border.StrokeThickness = m_uBorderThinkness;
                            Border.StrokeColor = m_BorderColor;
                            LSOutputBorders.Add(Border);
                        }
                        else
                        {
                            uCurrHeight += 0;
                        }
                        break;
                }
                // One line below each row; a range with iEnd not greater than iStart draws no row
                // lines, leaving only the title line and the edges.
                for (int i = 0; i < iEnd - iStart; i++)
                {
                    uCurrHeight += m_uContentHeight + m_uBorderThinkness;
                    BorderLine Border1 = new BorderLine();
                    Border1.X1 = 0;
                    Border1.Y1 = uCurrHeight - m_dStartPointY;
                    Border1.X2 = uTotalWidth - m_dStartPointX;
                    Border1.Y2 = uCurrHeight - m_dStartPointY;
                    Border1.StrokeThickness = m_uBorderThinkness;
                    Border1.StrokeColor = m_BorderColor;
                    LSOutputBorders.Add(Border1);
                }
                // Left edge, centred on the first border band; it runs from 0 to the height
                // reached after the last row.
                BorderLine Border2 = new BorderLine();
                Border2.X1 = m_dStartPointX;
                Border2.Y1 = 0;
                Border2.X2 = m_dStartPointX;
                Border2.Y2 = uCurrHeight;
                Border2.StrokeThickness = m_uBorderThinkness;
                Border2.StrokeColor = m_BorderColor;
                LSOutputBorders.Add(Border2);

                // dWidth walks column by column to each column's right border band, so the last
                // value equals the total width computed above.
                double dWidth = m_uBorderThinkness;
                for (int i = 0; i < ColWidths.Count; i++)
                {
                    dWidth += ColWidths[i] + m_uBorderThinkness;

                    BorderLine Border3 = new BorderLine();
                    Border3.X1 = dWidth - m_dStartPointX;
                    Border3.Y1 = 0;

                    Border3.X2 = dWidth - m_dStartPointX;
                    Border3.Y2 = uCurrHeight;
                    Border3.StrokeThickness = m_uBorderThinkness;
                    Border3.StrokeColor = m_BorderColor;
                    LSOutputBorders.Add(Border3);
                }

                // Top edge drawn last, centred in the first border band and as wide as the grid.
                BorderLine Border4 = new BorderLine();
                Border4.X1 = 0;
                Border4.Y1 = m_dStartPointY;
                Border4.X2 = dWidth;
                Border4.Y2 = m_dStartPointY;
                Border4.StrokeThickness = m_uBorderThinkness;
                Border4.StrokeColor = m_BorderColor;
                LSOutputBorders.Add(Border4);
            }
            return LSOutputBorders;
        }
        /// <summary>
        /// Builds one output item per content column in column order. Front and back pictures take
        /// the card's thumbnail or full image path depending on bIsThumbImage, the logo takes the
        /// card's logo path, and every other field is resolved as text. An entry can be null when
        /// no item could be built for the field.
        /// </summary>
        public List<OutputItem> GetContentItems(bool bIsThumbImage)
        {
            List<OutputItem> LSOutputItems = new List<OutputItem>();
            for (int i = 0; i < m_LSFieldModel.Count; i++)
            {
                OutputItem outputItem = null;
                switch (m_LSFieldModel[i].Field)
                {
                    case WCFieldID.Front_Pic_Name:
                        if (bIsThumbImage)
                            outputItem = GetContentItem(m_LSFieldModel[i], m_aCard.Front_Pic_Thumb);
                        else
                            outputItem = GetContentItem(m_LSFieldModel[i], m_aCard.Front_Pic);
                        break;
                    case WCFieldID.Back_Pic_Name:
                        if (bIsThumbImage)
                            outputItem = GetContentItem(m_LSFieldModel[i], m_aCard.Back_Pic_Thumb);
                        else
                            outputItem = GetContentItem(m_LSFieldModel[i], m_aCard.Back_Pic);
                        break;
                    //圖片類
                    case WCFieldID.Logo_Pic_Name:
                        outputItem = GetContentItem(m_LSFieldModel[i], m_aCard.Logo);
                        break;
                    //文字類
                    default:
                        outputItem = GetContentItem(m_LSFieldModel[i]);
                        break;
                }
                LSOutputItems.Add(outputItem);
            }
            return LSOutputItems;
        }

        /// <summary>
        /// Builds the page-number label from m_PageIndexItem, placed at that item's own Rect on the
        /// current page. The type checks compare exact runtime types, so a subclass of WordItem or
        /// ImageItem falls through to null. With ePageType.None a text label returns null, while an
        /// image label is still produced.
        /// </summary>
        public OutputItem GetPageIndexItem()
        {
            uint uCurrPageNum = GetCurrentPage();
            PrintFieldInfo printfieldinfo = new PrintFieldInfo();
            printfieldinfo.uPage = uCurrPageNum;
            if (m_PageIndexItem != null)
            {
                if (m_PageIndexItem.GetType() == typeof(WordItem))
                {
                    WordItem wordItem = m_PageIndexItem as WordItem;
                    string strContent = "";
                    switch (m_ePageType)
                    {
                        case ePageType.None:
                            return null;
                        case ePageType.CurrentPage:
                            strContent = GetCurrentPage().ToString();
                            break;
                        case ePageType.CurrentAndTotalPage:
                            // Example: row index 13 with 10 rows per page and 25 rows in total
                            // gives "2/3".
                            strContent = GetCurrentPage().ToString() + "/" + GetTotalPage().ToString();
                            break;
                    }
                    printfieldinfo.rect = wordItem.Rect;
                    OutputWordItem outputWordItem = new OutputWordItem(
                        wordItem.ZIndex + GetModelMaxZIndex() + 1, wordItem.border, wordItem.HoriAlignment, wordItem.VertiAlignment, printfieldinfo,
                        wordItem.BackGroundColor, wordItem.font, wordItem.Direction,
                        wordItem.TextTrimming, wordItem.TextWrapping, strContent, wordItem.TextColor
                       );
                    return outputWordItem;
                }
                else if (m_PageIndexItem.GetType() == typeof(ImageItem))
                {
                    ImageItem imageItem = m_PageIndexItem as ImageItem;
                    byte[] buff = null;
                    switch (imageItem.image.Src)
                    {
                        case eItemSrc.Custom:
                        case eItemSrc.PageIndex:
                            buff = imageItem.image.Buff;
                            break;
                    }
                    string strContent = "";
                    printfieldinfo.rect = imageItem.Rect;
                    OutputImageItem outputImageItem = new OutputImageItem(
                        imageItem.ZIndex + GetModelMaxZIndex() + 1, imageItem.border, imageItem.HoriAlignment, imageItem.VertiAlignment, printfieldinfo,
                        imageItem.Opacity, imageItem.image.Size, imageItem.image.Buff, strContent, imageItem.image.Src
                        );
                    return outputImageItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the page-level objects for the current page, each at its own Rect and stacked
        /// above the list cells like the page-index label. Text items show their fixed content, or
        /// the page number when their source is PageIndex; other sources leave the text empty.
        /// Items of any other exact type are skipped.
        /// </summary>
        public List<OutputItem> GetPageItems()
        {
            List<OutputItem> LSOutputItems = new List<OutputItem>();
            uint uCurrPageNum = GetCurrentPage();
            if (m_PageObj != null)
            {
                for (int i = 0; i < m_PageObj.Count; i++)
                {
                    PrintFieldInfo printfieldinfo = new PrintFieldInfo();
                    printfieldinfo.uPage = uCurrPageNum;
                    if (m_PageObj[i].GetType() == typeof(WordItem))
                    {
                        WordItem wordItem = m_PageObj[i] as WordItem;
                        string strContent = "";
                        switch (wordItem.text.Src)
                        {
                            case eItemSrc.Custom:
                                strContent = wordItem.text.Content;
                                break;
                            case eItemSrc.PageIndex:
                                switch (m_ePageType)
                                {
                                    case ePageType.None:
                                        // This continue applies to the enclosing for loop, so a
                                        // page-number text item is dropped entirely when page
                                        // numbers are turned off.
                                        continue;
                                    case ePageType.CurrentPage:
                                        strContent = GetCurrentPage().ToString();
                                        break;
                                    case ePageType.CurrentAndTotalPage:
                                        strContent = GetCurrentPage().ToString() + "/" + GetTotalPage().ToString();
                                        break;
                                }
                                break;
                        }
                        printfieldinfo.rect = wordItem.Rect;
                        OutputWordItem outputWordItem = new OutputWordItem(
                            wordItem.ZIndex + GetModelMaxZIndex() + 1, wordItem.border, wordItem.HoriAlignment, wordItem.VertiAlignment, printfieldinfo,
                            wordItem.BackGroundColor, wordItem.font, wordItem.Direction,
                            wordItem.TextTrimming, wordItem.TextWrapping, strContent, wordItem.TextColor
                            );
                        LSOutputItems.Add(outputWordItem);
                    }
                    else if (m_PageObj[i].GetType() == typeof(ImageItem))
                    {
                        ImageItem imageItem = m_PageObj[i] as ImageItem;
                        byte[] buff = null;
                        switch (imageItem.image.Src)
                        {
                            case eItemSrc.Custom:
                            case eItemSrc.PageIndex:
                                buff = imageItem.image.Buff;
                                break;
                        }
                        printfieldinfo.rect = imageItem.Rect;
                        string strContent = "";
                        OutputImageItem outputImageItem = new OutputImageItem(
                            imageItem.ZIndex + GetModelMaxZIndex() + 1, imageItem.border, imageItem.HoriAlignment, imageItem.VertiAlignment, printfieldinfo,
                            imageItem.Opacity, imageItem.image.Size, imageItem.image.Buff, strContent, imageItem.image.Src
                            );
                        LSOutputItems.Add(outputImageItem);
                    }
                }
            }
            return LSOutputItems;
        }

        /// <summary>
        /// Returns the column titles: for every page with AllPage, only when bIsFirstPage with
        /// OnePage, and nothing with None or when there is no title list. Entries are null for
        /// titles whose field has no matching content column.
        /// </summary>
        public List<OutputItem> GetTitleItems(bool bIsFirstPage)
        {
            List<OutputItem> ls = new List<OutputItem>();
            if (m_LSFieldTitle != null)
            {
                switch (m_eShowTitle)
                {
                    case eShowTtitle.None:
                        break;
                    case eShowTtitle.AllPage:
                        for (int i = 0; i < m_LSFieldTitle.Count; i++)
                        {
                            OutputItem item = GetTitleItem(m_LSFieldTitle[i]);
                            ls.Add(item);
                        }
                        break;
                    case eShowTtitle.OnePage:
                        if (bIsFirstPage)
                        {
                            for (int i = 0; i < m_LSFieldTitle.Count; i++)
                            {
                                OutputItem item = GetTitleItem(m_LSFieldTitle[i]);
                                ls.Add(item);
                            }
                        }
                        break;
                }
            }
            return ls;
        }

        /// <summary>
        /// Reads one address part (city, country, state, street or zip) from the field's address
        /// info; used for FieldValue text. Returns an empty string when the field or its address
        /// info is null or the sub-type is none of those five, such as ST_NULL.
        /// </summary>
        private string GetBinFieldCat(WSField wsf, WSBinField.SERIALTYPE BinType)
        {
            string Conntent = "";
            if (wsf != null)
            {
                if (wsf.GetBinInfo() != null)
                {
                    switch (BinType)
                    {
                        case WSBinField.SERIALTYPE.ST_CITY:
                            Conntent = wsf.GetBinInfo().city;
                            break;
                        case WSBinField.SERIALTYPE.ST_COUNTRY:
                            Conntent = wsf.GetBinInfo().country;
                            break;
                        case WSBinField.SERIALTYPE.ST_STATE:
                            Conntent = wsf.GetBinInfo().state;
                            break;
                        case WSBinField.SERIALTYPE.ST_STREET:
                            Conntent = wsf.GetBinInfo().Street;
                            break;
                        case WSBinField.SERIALTYPE.ST_ZIP:
                            Conntent = wsf.GetBinInfo().zip;
                            break;
                    }
                }
            }
            return Conntent;
        }

        /// <summary>
        /// Returns the caption for an address part from the system's display card rather than from
        /// the field itself, so it serves FieldTitle text. The field and its address info are only
        /// checked for null; the empty string results when either is null or the sub-type is not
        /// one of the five handled.
        /// </summary>
        private string GetBinFieldContent(WSField wsf, WSBinField.SERIALTYPE BinType)
        {
            string Conntent = "";
            if (wsf != null)
            {
                if (wsf.GetBinInfo() != null)
                {
                    switch (BinType)
                    {
                        case WSBinField.SERIALTYPE.ST_CITY:
                            Conntent = WSBSystem.WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_CITY).ToString();
                            break;
                        case WSBinField.SERIALTYPE.ST_COUNTRY:
                            Conntent = WSBSystem.WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_COUNTRY).ToString();
                            break;
                        case WSBinField.SERIALTYPE.ST_STATE:
                            Conntent = WSBSystem.WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_STATE).ToString();
                            break;
                        case WSBinField.SERIALTYPE.ST_STREET:
                            Conntent = WSBSystem.WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_STREET).ToString();
                            break;
                        case WSBinField.SERIALTYPE.ST_ZIP:
                            Conntent = WSBSystem.WSSystem.GetSystem().GetDisplayCard().AddrName(AddrID.ADDR_ZIP).ToString();
                            break;
                    }
                }
            }
            return Conntent;
        }

        /// <summary>
        /// Maps each model item's content to its field ID, with the address sub-type for text and
        /// ST_NULL for images. A content item of any other exact type adds no entry, which would
        /// shift later positions out of line with m_LSModelItems and m_ColWidths.
        /// </summary>
        private List<ListFieldElement> GetContentFieldIDs()
        {
            List<ListFieldElement> ls = new List<ListFieldElement>();
            for (int i = 0; i < m_LSModelItems.Count; i++)
            {
                if (m_LSModelItems[i].ContentItem.GetType() == typeof(WordItem))
                {
                    WordItem wordItem = m_LSModelItems[i].ContentItem as WordItem;
                    ListFieldElement item = new ListFieldElement();
                    item.Field = wordItem.text.FieldID;
                    item.BinField = wordItem.text.BFieldIDType;
                    ls.Add(item);
                }
                else if (m_LSModelItems[i].ContentItem.GetType() == typeof(ImageItem))
                {
                    ImageItem imageItem = m_LSModelItems[i].ContentItem as ImageItem;
                    ListFieldElement item = new ListFieldElement();
                    item.Field = imageItem.image.FieldID;
                    item.BinField = WSBinField.SERIALTYPE.ST_NULL;
                    ls.Add(item);
                }
            }
            return ls;
        }

        /// <summary>
        /// Finds the first column whose field ID equals the element's and builds that column's
        /// cell; when two columns share a field ID, both resolve to the first one. strImagePath is
        /// passed through to image cells and is empty for text cells.
        /// </summary>
        private OutputItem GetContentItem(ListFieldElement fieldElement, string strImagePath = "")
        {
            WCFieldID m_wmID = WCFieldID.NULLFIELD;
            for (int j = 0; j < m_LSFieldModel.Count; j++)
            {
                if (fieldElement.Field == m_LSFieldModel[j].Field)
                {
                    m_wmID = fieldElement.Field;
                    //文字類
                    if (m_LSModelItems[j].ContentItem.GetType() == typeof(WordItem))
                    {
                        WordItem wordItem = m_LSModelItems[j].ContentItem as WordItem;
                        string strContent = "";
                        switch (wordItem.text.Src)
                        {
                            case eItemSrc.Custom:
                                strContent = wordItem.text.Content;
                                break;
                            case eItemSrc.FieldTitle:
                                switch (wordItem.text.BFieldIDType)
                                {
                                    case WSBinField.SERIALTYPE.ST_NULL:
                                        // FieldTitle text is the field's category caption, or the
                                        // address-part caption when the column names an address
                                        // sub-type.
                                        strContent = m_aCard.GetFieldCateCaption(m_wmID);
                                        break;
                                    default:
                                        strContent = GetBinFieldContent(m_aCard.GetField(m_wmID), wordItem.text.BFieldIDType);
                                        break;
                                }
                                break;
                            case eItemSrc.FieldValue:
                                if (WSField.GetCateID(fieldElement.Field) == WCFieldCateID.Name)
                                {
                                    // Name fields are looked up by their sequence number in the
                                    // card's name list; a sequence beyond the list leaves the text
                                    // empty.
                                    ushort cseq = WSField.GetFieldSeq(fieldElement.Field);
                                    if (cseq < m_aCard.Name.Count)
                                    {
                                        strContent = m_aCard.Name[cseq].Name;
                                    }
                                }
                                else
                                {
                                    switch (wordItem.text.BFieldIDType)
                                    {
                                        case WSBinField.SERIALTYPE.ST_NULL:
                                            // A field the card does not have leaves the text empty
                                            // rather than calling ToString on null.
                                            if (m_aCard.GetField(m_wmID) != null)
                                                strContent = m_aCard.GetField(m_wmID).ToString();
                                            break;
                                        default:
                                            strContent = GetBinFieldCat(m_aCard.GetField(m_wmID), wordItem.text.BFieldIDType);
                                            break;
                                    }
                                }
                                break;
                            case eItemSrc.PageIndex:
                                break;
                        }

                        OutputWordItem outputWordItem = new OutputWordItem(
                            wordItem.ZIndex, wordItem.border, wordItem.HoriAlignment, wordItem.VertiAlignment, GetFieldValuePosition(m_wmID),
                            wordItem.BackGroundColor, wordItem.font, wordItem.Direction,
                            wordItem.TextTrimming, wordItem.TextWrapping, strContent, wordItem.TextColor
                            );
                        return outputWordItem;
                    }
                    else
                    {
                        ImageItem imageItem = m_LSModelItems[j].ContentItem as ImageItem;
                        byte[] buff = null;
                        switch (imageItem.image.Src)
                        {
                            case eItemSrc.Custom:
                            case eItemSrc.PageIndex:
                                buff = imageItem.image.Buff;
                                break;
                            case eItemSrc.FieldTitle:
                                buff = imageItem.image.Buff;
                                break;
                            case eItemSrc.FieldValue:
                                break;
                        }
                        OutputImageItem OutputImageItem = new OutputImageItem(
                            imageItem.ZIndex, imageItem.border, imageItem.HoriAlignment, imageItem.VertiAlignment, GetFieldValuePosition(m_wmID),
                            imageItem.Opacity, imageItem.image.Size, imageItem.image.Buff, strImagePath, imageItem.image.Src
                            );
                        return OutputImageItem;
                    }
                }
            }
            if (m_wmID == WCFieldID.NULLFIELD)
                return null;
            return null;
        }

        /// <summary>
        /// Returns the one-based page holding this row: both remainder branches add exactly one, so
        /// the result is index / rows + 1. With 10 rows per page, indexes 0 to 9 give page 1 and
        /// index 10 gives page 2.
        /// </summary>
        private uint GetCurrentPage()
        {
            int uCurrPageNum = m_iDataIndex / (int)m_uRowNum;
            int iLeft = m_iDataIndex % (int)m_uRowNum;
            if (iLeft != 0)
            {
                uCurrPageNum++;
            }
            if (iLeft == 0)
            {
                uCurrPageNum++;
            }
            return (uint)uCurrPageNum;
        }

        /// <summary>
        /// Places a content cell in the grid: x skips each earlier column and its border, y skips
        /// the top border, the rows above this one on the page and, when a title is shown on this
        /// page, the title band. Example with thickness 2, widths 100 and 50, content height 30,
        /// title height 20, 10 rows per page, AllPage, index 13, column 1: page 2, slot 3, x = 2 +
        /// 102 = 104, y = 2 + 3 × 32 + 22 = 120, size 50 × 30. Returns null when the field is not a
        /// content column.
        /// </summary>
        private PrintFieldInfo GetFieldValuePosition(WCFieldID wmID)
        {
            int iNum = -1;
            for (int i = 0; i < m_LSFieldModel.Count; i++)
            {
                if (wmID == m_LSFieldModel[i].Field)
                {
                    iNum = i;
                    break;
                }
            }
            if (iNum == -1)
                return null;

            PrintFieldInfo printfieldinfo = new PrintFieldInfo();
            Rect printRect = new Rect();
            Point startPoint = new Point();
            int uCurrPageNum = m_iDataIndex / (int)m_uRowNum;
            int iLeft = m_iDataIndex % (int)m_uRowNum;
            if (iLeft != 0)
            {
                uCurrPageNum++;
            }
            if (iLeft == 0)
            {
                uCurrPageNum++;
            }
            startPoint.X = m_uBorderThinkness;
            startPoint.Y = m_uBorderThinkness;
            for (int i = 0; i < iNum; i++)
            {
                startPoint.X += m_ColWidths[i] + m_uBorderThinkness;
            }

            // iLeft is the row's slot on its page, so each row above it adds one content height
            // plus one border.
            startPoint.Y += m_uContentHeight * iLeft + m_uBorderThinkness * iLeft;
            switch (m_eShowTitle)
            {
                case eShowTtitle.AllPage:
                    startPoint.Y += m_uTitleHeight + m_uBorderThinkness;
                    break;
                case eShowTtitle.OnePage:
                    // With OnePage the title band only pushes rows down on page 1, matching
                    // GetBorderLines drawing the title line only for a range starting at row 0.
                    if (uCurrPageNum == 1)
                    {
                        startPoint.Y += m_uTitleHeight + m_uBorderThinkness;
                    }
                    break;
                case eShowTtitle.None:
                    break;
            }
            printRect.Location = startPoint;
            printRect.Height = m_uContentHeight;
            printRect.Width = m_ColWidths[iNum];
            printfieldinfo.rect = printRect;
            printfieldinfo.uPage = (uint)uCurrPageNum;
            return printfieldinfo;
        }

        /// <summary>
        /// Places a title cell in the top band of the page: same x as the content column at that
        /// title position, y just below the top border, and the title height. Returns null when the
        /// field is not in the title list.
        /// </summary>
        private PrintFieldInfo GetListTitlePosition(WCFieldID m_wmID)
        {
            int iNum = -1;
            for (int i = 0; i < m_LSFieldTitle.Count; i++)
            {
                if (m_wmID == m_LSFieldTitle[i])
                {
                    iNum = i;
                    break;
                }
            }
            if (iNum == -1)
                return null;

            PrintFieldInfo printfieldinfo = new PrintFieldInfo();
            Point startPoint = new Point();
            Rect printRect = new Rect();
            int uCurrPageNum = m_iDataIndex / (int)m_uRowNum;
            int iLeft = m_iDataIndex % (int)m_uRowNum;
            if (iLeft != 0)
            {
                uCurrPageNum++;
            }
            if (iLeft == 0)
            {
                uCurrPageNum++;
            }
            startPoint.X = m_uBorderThinkness;
            startPoint.Y = m_uBorderThinkness;
            for (int i = 0; i < iNum; i++)
            {
                startPoint.X += m_ColWidths[i] + m_uBorderThinkness;
            }
            printRect.Location = startPoint;
            printRect.Height = m_uTitleHeight;
            printRect.Width = m_ColWidths[iNum];
            printfieldinfo.rect = printRect;
            printfieldinfo.uPage = (uint)uCurrPageNum;
            return printfieldinfo;
        }

        /// <summary>
        /// Highest ZIndex among all title and content items of the list, never below 0, so page
        /// objects stacked at this value plus their own ZIndex plus one sit above the list.
        /// </summary>
        private int GetModelMaxZIndex()
        {
            int iMaxZIndex = 0;
            for (int i = 0; i < m_LSModelItems.Count; i++)
            {
                if ((m_LSModelItems[i].TitleItem as Item).ZIndex > iMaxZIndex)
                {
                    iMaxZIndex = (m_LSModelItems[i].TitleItem as Item).ZIndex;
                }
                if ((m_LSModelItems[i].ContentItem as Item).ZIndex > iMaxZIndex)
                {
                    iMaxZIndex = (m_LSModelItems[i].ContentItem as Item).ZIndex;
                }
            }
            return iMaxZIndex;
        }

        /// <summary>
        /// Collects each column's title field ID in column order; title items of any other exact
        /// type are skipped.
        /// </summary>
        private List<WCFieldID> GetTitleFieldIDs()
        {
            List<WCFieldID> ls = new List<WCFieldID>();
            for (int i = 0; i < m_LSModelItems.Count; i++)
            {
                if (m_LSModelItems[i].TitleItem.GetType() == typeof(WordItem))
                {
                    WordItem wordItem = m_LSModelItems[i].TitleItem as WordItem;
                    ls.Add(wordItem.text.FieldID);
                }
                else if (m_LSModelItems[i].TitleItem.GetType() == typeof(ImageItem))
                {
                    ImageItem imageItem = m_LSModelItems[i].TitleItem as ImageItem;
                    ls.Add(imageItem.image.FieldID);
                }
            }
            return ls;
        }

        /// <summary>
        /// Builds the title cell for a field only when that field is also a content column,
        /// otherwise returns null. A text title shows fixed content for Custom, the category or
        /// address caption for FieldTitle, and nothing for other sources.
        /// </summary>
        private OutputItem GetTitleItem(WCFieldID fieldID)
        {
            WCFieldID m_wmID = WCFieldID.NULLFIELD;
            List<ListFieldElement> ContentField = GetContentFieldIDs();
            for (int j = 0; j < ContentField.Count; j++)
            {
                if (ContentField[j].Field == fieldID)
                    m_wmID = fieldID;
            }
            if (m_wmID == WCFieldID.NULLFIELD)
                return null;
            string strimgPath = "";
            for (int j = 0; j < m_LSModelItems.Count; j++)
            {
                if (m_LSModelItems[j].TitleItem.GetType() == typeof(WordItem))
                {
                    WordItem wordItem = m_LSModelItems[j].TitleItem as WordItem;

                    if (m_wmID != wordItem.text.FieldID)
                        continue;

                    string strContent = "";
                    switch (wordItem.text.Src)
                    {
                        case eItemSrc.Custom:
                            strContent = wordItem.text.Content;
                            break;
                        case eItemSrc.FieldTitle:
                            switch (wordItem.text.BFieldIDType)
                            {
                                case WSBinField.SERIALTYPE.ST_NULL:
                                    strContent = m_aCard.GetFieldCateCaption(m_wmID);
                                    break;
                                default:
                                    strContent = GetBinFieldContent(m_aCard.GetField(m_wmID), wordItem.text.BFieldIDType);
                                    break;
                            }
                            break;
                    }


                    // The title rectangle comes from GetListTitlePosition, so it uses the first
                    // title column carrying this field ID.
                    OutputWordItem outputWordItem = new OutputWordItem(
                        wordItem.ZIndex, wordItem.border, wordItem.HoriAlignment, wordItem.VertiAlignment, GetListTitlePosition(m_wmID),
                        wordItem.BackGroundColor, wordItem.font, wordItem.Direction,
                        wordItem.TextTrimming, wordItem.TextWrapping, strContent, wordItem.TextColor
                        );
                    return outputWordItem;
                }

                else if (m_LSModelItems[j].TitleItem.GetType() == typeof(ImageItem))
                {
                    ImageItem imageItem = m_LSModelItems[j].TitleItem as ImageItem;
                    byte[] buff = null;
                    switch (imageItem.image.Src)
                    {
                        case eItemSrc.Custom:
                        case eItemSrc.PageIndex:
                            buff = imageItem.image.Buff;
                            break;
                        case eItemSrc.FieldTitle:
                            buff = imageItem.image.Buff;
                            break;
                        case eItemSrc.FieldValue:
                            break;
                    }
                    OutputImageItem OutputImageItem = new OutputImageItem(
                        imageItem.ZIndex, imageItem.border, imageItem.HoriAlignment, imageItem.VertiAlignment, GetListTitlePosition(m_wmID),
                        imageItem.Opacity, imageItem.image.Size, imageItem.image.Buff, strimgPath, imageItem.image.Src
                        );
                    return OutputImageItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Rounds up so a partly filled last page counts; 25 rows at 10 per page give 3, and zero
        /// rows give 0.
        /// </summary>
        private uint GetTotalPage()
        {
            return (uint)Math.Ceiling((double)m_iTotalData / m_uRowNum);
        }

        /// <summary>
        /// One straight line segment of the grid, in the same units as the column widths, with the
        /// stroke thickness and colour.
        /// </summary>
        public class BorderLine
        {
            public Color StrokeColor { get; set; }
            public uint StrokeThickness { get; set; }
            public double X1 { get; set; }
            public double X2 { get; set; }
            public double Y1 { get; set; }
            public double Y2 { get; set; }
        }
    }

    /// <summary>
    /// A resolved cell rectangle together with the one-based page it belongs on.
    /// </summary>
    public class PrintFieldInfo
    {
        public Rect rect;
        public uint uPage;
    }

    /// <summary>
    /// A text cell ready for output: the placement values passed to it plus the resolved text and
    /// its styling. The parameterless constructor keeps ellipsis trimming and wrapping as defaults.
    /// </summary>
    public class OutputWordItem : OutputItem
    {
        private ppFont m_ppFont = null;
        private Color m_BGColor;
        private eTextDirection m_eDirection;
        private string m_strTextContent;
        private Color m_TextColor;

        private TextTrimming m_eTextTrimming = TextTrimming.WordEllipsis;
        private TextWrapping m_eTextWrapping = TextWrapping.Wrap;

        public OutputWordItem()
        {
        }

        /// <summary>
        /// Rectangle and page are read from printfieldinfo, so a null position passed in here
        /// throws.
        /// </summary>
        public OutputWordItem(int iZIndex, ppBorder ppBord, HorizontalAlignment hori, VerticalAlignment Verti, PrintFieldInfo printfieldinfo,
            Color BGColor, ppFont ppFont, eTextDirection eDirection,
            TextTrimming eTextTrimming, TextWrapping eTextWrapping, string TextContent, Color TextColor
            )
        {
            m_ZIndex = iZIndex;
            m_Bord = ppBord;
            m_hori = hori;
            m_Verti = Verti;
            m_Rect = printfieldinfo.rect;
            m_uPageIndex = printfieldinfo.uPage;

            m_BGColor = BGColor;
            m_ppFont = ppFont;
            m_eDirection = eDirection;
            m_strTextContent = TextContent;
            m_TextColor = TextColor;
            m_eTextTrimming = eTextTrimming;
            m_eTextWrapping = eTextWrapping;
        }

        /// <summary>
        /// Copies every field of another item; the font is a reference type, so both items share
        /// the same ppFont instance.
        /// </summary>
        public OutputWordItem(OutputWordItem otherItem)
        {
            m_ZIndex = otherItem.m_ZIndex;
            m_Bord = otherItem.m_Bord;
            m_hori = otherItem.m_hori;
            m_Verti = otherItem.m_Verti;
            m_Rect = otherItem.m_Rect;
            m_uPageIndex = otherItem.m_uPageIndex;

            m_BGColor = otherItem.m_BGColor;
            m_ppFont = otherItem.m_ppFont;
            m_eDirection = otherItem.m_eDirection;
            m_strTextContent = otherItem.m_strTextContent;
            m_TextColor = otherItem.m_TextColor;
            m_eTextTrimming = otherItem.m_eTextTrimming;
            m_eTextWrapping = otherItem.m_eTextWrapping;
        }

        public Color BackgroundColor { get { return m_BGColor; } }

        public eTextDirection Direction { get { return m_eDirection; } }

        public ppFont ppFont { get { return m_ppFont; } }

        public Color TextColor { get { return m_TextColor; } }

        public string TextContent { get { return m_strTextContent; } }
        public TextTrimming TextTrimming { get { return m_eTextTrimming; } }
        public TextWrapping TextWrapping { get { return m_eTextWrapping; } }
    }
}
