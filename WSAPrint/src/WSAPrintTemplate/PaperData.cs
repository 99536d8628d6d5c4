/*
 * Holds the page layout for a print template: paper size in pixels at a DPI, four borders, a grid
 * of rows and columns with gaps, a page index item, page-level items and a list of models. The
 * first model is a ModelLabel or a ModelList, and its type decides the layout arithmetic. The
 * GetRange methods work out each layout value's allowed minimum and maximum from the other current
 * values. The matching property setters drop any value outside that range, so the order in which
 * values are set matters. GetPageNums records the data count that GetMaxDataNumInPage,
 * GetOutputLabel and GetOutputList later use. Clone makes a deep copy by a BinaryFormatter round
 * trip through the ISerializable members.
 */
using System;
using System.Collections.Generic;
using MiriVio;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;

namespace WSAPrintTemplate
{
    /// <summary>
    /// Serialized field by field through GetObjectData and the SerializationInfo constructor, so a
    /// new field must be added to both under the same key or it is lost on Clone and on any other
    /// serialization.
    /// </summary>
    [Serializable]
    public class PaperData : ISerializable
    {
        /// <summary>
        /// Page background color; it is serialized as four separate channel bytes.
        /// </summary>
        private Color m_BackGroundColor;
        /// <summary>
        /// Paper sizes in millimetres, as portrait width by height. ChangeMMtoPixel turns them into
        /// pixels at m_uDPI. The A1 size also sets the largest Width and Height the range methods
        /// allow.
        /// </summary>
        private System.Drawing.Size A1mm = new System.Drawing.Size(594, 841);
        private System.Drawing.Size A4mm = new System.Drawing.Size(210, 297);
        private System.Drawing.Size B5mm = new System.Drawing.Size(182, 275);
        private System.Drawing.Size Lettermm = new System.Drawing.Size(216, 279);
        private bool m_bIsPrintBorder = false;
        private eDataDirection m_eDataDirection = eDataDirection.TopToButtom;
        private ePagePosition m_ePagePosition = ePagePosition.Down;
        private ePageType m_ePageType = ePageType.None;
        private ePaperType m_ePaperType = ePaperType.Custom;
        /// <summary>
        /// Record count from the last GetPageNums call. GetMaxDataNumInPage and both output models
        /// read it, so GetPageNums must run first with the current count.
        /// </summary>
        private int m_iTotalData = 0;
        /// <summary>
        /// Page-level items handed to the output models. UpdatePageIndexItem replaces null with an
        /// empty list, and SetPageItems stores the caller's list without copying.
        /// </summary>
        private List<Item> m_LS_PageItems = null;
        /// <summary>
        /// Models. The exact runtime type of index 0 decides whether label or list rules apply in
        /// the range, page and output methods; later entries are read only by GetModel and
        /// GetModelInfo.
        /// </summary>
        private List<object> m_Models = null;
        /// <summary>
        /// Page index item built by UpdatePageIndexItem; it stays null while PageType is None.
        /// </summary>
        private Item m_objPageIndex = null;
        private uint m_uBorderBottom = 0;
        private uint m_uBorderLeft = 0;
        private uint m_uBorderRight = 0;
        private uint m_uBorderTop = 0;
        private uint m_uColDistance = 0;
        private uint m_uColNum = 0;
        /// <summary>
        /// Pixels per inch for every millimetre conversion; the full constructor keeps 300 when it
        /// is given 0.
        /// </summary>
        private uint m_uDPI = 300;
        /// <summary>
        /// Page height in pixels. Preset paper types overwrite Width and Height from the millimetre
        /// sizes, while Custom keeps whatever was set.
        /// </summary>
        private uint m_uHeight = 0;
        private uint m_uRowDistance = 0;
        private uint m_uRowNum = 0;
        private uint m_uWidth = 0;

        /// <summary>
        /// Rebuilds an instance from the keys written by GetObjectData. Lookups are by name, so the
        /// read order is free, but each key must exist or SerializationInfo throws. Field
        /// initializers still run first, so the millimetre sizes are present. The page index item
        /// is restored from the stream, not rebuilt by UpdatePageIndexItem.
        /// </summary>
        public PaperData(SerializationInfo info, StreamingContext ctxt)
        {
            m_ePaperType    = (ePaperType)info.GetValue("PaperData.m_ePaperType", typeof(ePaperType));
            m_uWidth        = (uint)info.GetValue("PaperData.m_uWidth", typeof(uint));
            m_uHeight       = (uint)info.GetValue("PaperData.m_uHeight", typeof(uint));
            m_uBorderTop    = (uint)info.GetValue("PaperData.m_uBorderTop", typeof(uint));
            m_uBorderBottom = (uint)info.GetValue("PaperData.m_uBorderBottom", typeof(uint)); 
            m_uBorderLeft   = (uint)info.GetValue("PaperData.m_uBorderLeft", typeof(uint)); 
            m_uBorderRight  = (uint)info.GetValue("PaperData.m_uBorderRight", typeof(uint));
            m_LS_PageItems = (List<Item>)info.GetValue("PaperData.m_LS_PageItems", typeof(List<Item>));
            m_ePagePosition = (ePagePosition)info.GetValue("PaperData.m_ePagePosition", typeof(ePagePosition));
            m_ePageType     = (ePageType)info.GetValue("PaperData.m_ePageType", typeof(ePageType));
            m_uDPI          = (uint)info.GetValue("PaperData.m_uDPI", typeof(uint));
            // The color is reassembled channel by channel from the four bytes GetObjectData wrote.
            m_BackGroundColor.A  = (byte)info.GetValue("PaperData.m_BackGroundColorA", typeof(byte));
            m_BackGroundColor.R  = (byte)info.GetValue("PaperData.m_BackGroundColorR", typeof(byte));
            m_BackGroundColor.G  = (byte)info.GetValue("PaperData.m_BackGroundColorG", typeof(byte));
            m_BackGroundColor.B  = (byte)info.GetValue("PaperData.m_BackGroundColorB", typeof(byte));
            m_Models        = (List<object>)info.GetValue("PaperData.m_Models", typeof(List<object>));
            m_iTotalData    = (int)info.GetValue("PaperData.m_iTotalData", typeof(int));
            m_uRowDistance  = (uint)info.GetValue("PaperData.m_uRowDistance", typeof(uint));
            m_uColDistance  = (uint)info.GetValue("PaperData.m_uColDistance", typeof(uint));
            m_uRowNum       = (uint)info.GetValue("PaperData.m_uRowNum", typeof(uint));
            m_uColNum       = (uint)info.GetValue("PaperData.m_uColNum", typeof(uint));
            m_eDataDirection= (eDataDirection)info.GetValue("PaperData.m_eDataDirection", typeof(eDataDirection));
            m_bIsPrintBorder= (bool)info.GetValue("PaperData.m_bIsPrintBorder", typeof(bool));
            m_objPageIndex  = (Item)info.GetValue("PaperData.m_objPageIndex", typeof(Item));
        }

        /// <summary>
        /// Writes every persisted field under a PaperData-prefixed key. The lists, models and page
        /// index item go into the same object graph, so their types must be serializable as well.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("PaperData.m_ePaperType", m_ePaperType);
            info.AddValue("PaperData.m_uWidth", m_uWidth);
            info.AddValue("PaperData.m_uHeight", m_uHeight);
            info.AddValue("PaperData.m_uBorderTop", m_uBorderTop);
            info.AddValue("PaperData.m_uBorderBottom", m_uBorderBottom);
            info.AddValue("PaperData.m_uBorderLeft", m_uBorderLeft);
            info.AddValue("PaperData.m_uBorderRight", m_uBorderRight);
            info.AddValue("PaperData.m_LS_PageItems", m_LS_PageItems);
            info.AddValue("PaperData.m_ePagePosition", m_ePagePosition);
            info.AddValue("PaperData.m_ePageType", m_ePageType);
            info.AddValue("PaperData.m_uDPI", m_uDPI);
            // The color goes out as separate A, R, G and B bytes, which the deserialization
            // constructor puts back together.
            info.AddValue("PaperData.m_BackGroundColorA", m_BackGroundColor.A);
            info.AddValue("PaperData.m_BackGroundColorR", m_BackGroundColor.R);
            info.AddValue("PaperData.m_BackGroundColorG", m_BackGroundColor.G);
            info.AddValue("PaperData.m_BackGroundColorB", m_BackGroundColor.B);
            info.AddValue("PaperData.m_Models", m_Models);
            info.AddValue("PaperData.m_iTotalData", m_iTotalData);
            info.AddValue("PaperData.m_uRowDistance", m_uRowDistance);
            info.AddValue("PaperData.m_uColDistance", m_uColDistance);
            info.AddValue("PaperData.m_uRowNum", m_uRowNum);
            info.AddValue("PaperData.m_uColNum", m_uColNum);
            info.AddValue("PaperData.m_eDataDirection", m_eDataDirection);
            info.AddValue("PaperData.m_bIsPrintBorder", m_bIsPrintBorder);
            info.AddValue("PaperData.m_objPageIndex", m_objPageIndex);
        }

        /// <summary>
        /// Deep copy made by serializing to a memory stream and reading it back, so models, page
        /// items and the page index item are copied rather than shared. Returns null when
        /// deserialization throws; an exception from Serialize is not caught here and reaches the
        /// caller.
        /// </summary>
        public PaperData Clone()
        {
            if (!typeof(PaperData).IsSerializable) return null;
            var bf = new BinaryFormatter();
            Stream stream = new MemoryStream();
            using (stream)
            {
                bf.Serialize(stream, this);
                // Rewinds so that Deserialize reads from the start of what was just written.
                stream.Seek(0, SeekOrigin.Begin);
                try
                {
                    var cloneOfObject = (PaperData)bf.Deserialize(stream);
                    stream.Close();
                    return cloneOfObject;
                }
                catch(Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Default instance: custom paper of 0 by 0 pixels at 300 DPI, with no borders and no
        /// models. It only ensures the page item list exists and leaves the page index null,
        /// because PageType starts as None.
        /// </summary>
        public PaperData()
        {
            UpdatePageIndexItem();
        }
        /// <summary>
        /// Builds a layout from explicit values. uWidth and uHeight count only for Custom paper,
        /// because the preset types replace them.
        /// </summary>
        public PaperData(ePaperType ePaperType, uint uRowNum, uint uColNum, uint uRowDistance, uint uColDistance, eDataDirection eDataDirection, uint uBorderTop, uint uBorderButtom, uint uBorderLeft, uint uBorderRight, Color BGColor, bool bIsPrintBorder, List<Item> LS_PageItems, ePageType ePageType, ePagePosition ePagePosition, List<Object> LS_Models, uint uWidth = 50, uint uHeight = 50, uint uDPI = 300)
        {
            m_uRowNum = uRowNum;
            m_uColNum = uColNum;
            m_uRowDistance = uRowDistance;
            m_uColDistance = uColDistance;
            m_eDataDirection = eDataDirection;
            m_uBorderRight = uBorderRight;
            m_uBorderLeft  = uBorderLeft;
            m_uBorderTop   = uBorderTop;
            m_uBorderBottom= uBorderButtom;
            // A DPI of 0 would turn every millimetre conversion into 0, so the 300 default stays
            // in that case.
            if (uDPI != 0) m_uDPI = uDPI;
            m_BackGroundColor = BGColor;
            m_LS_PageItems  = LS_PageItems;
            m_ePaperType    = ePaperType;
            m_ePageType     = ePageType;
            m_ePagePosition = ePagePosition;
            m_Models        = LS_Models;
            m_uWidth        = uWidth;   //단위는 pixel
            m_uHeight       = uHeight;
            m_bIsPrintBorder = bIsPrintBorder;
            // Must follow the DPI and size assignments, because the preset size is computed with
            // m_uDPI and overwrites m_uWidth and m_uHeight. Example: A4_Vertical at 300 DPI gives
            // 2481 by 3508.
            ChangePaperSizeByPaperType(m_ePaperType);
            // Runs last so the page index item is placed against the final paper size.
            UpdatePageIndexItem();
        }

        public Color BackGroundColor
        {
            get => m_BackGroundColor;
            set => m_BackGroundColor = value;
        }

        /// <summary>
        /// Each bounded setter asks its GetRange method, which is computed from the other current
        /// fields, and silently keeps the old value when the new one is outside the range. With no
        /// model the range is null and any value is stored. Example with a label model: height
        /// 3508, top border 100, 5 rows of 600 and a row gap of 20 allow a bottom border of at most
        /// 328, so setting 400 is ignored.
        /// </summary>
        public uint BorderBottom
        {
            get => m_uBorderBottom;
            set
            {
                ppRange<uint> range = GetRangeBorderBottom();
                if (range != null)
                {
                    if (value > range.Maximum) return;
                    if (value < range.Minimum) return;
                    m_uBorderBottom = value;
                }
                else m_uBorderBottom = value;
            }
        }
        /// <summary>
        /// Same bounded pattern, limited by GetRangeBorderLeft, which holds the right border and
        /// the content width fixed.
        /// </summary>
        public uint BorderLeft
        {
            get => m_uBorderLeft;
            set
            {
                ppRange<uint> range = GetRangeBorderLeft();
                if (range != null)
                {
                    if (value > range.Maximum) return;
                    if (value < range.Minimum) return;
                    m_uBorderLeft = value;
                }
                else m_uBorderLeft = value;
            }
        }
        public uint BorderRight
        {
            get => m_uBorderRight;
            set
            {
                ppRange<uint> range = GetRangeBorderRight();
                if (range != null)
                {
                    if (value > range.Maximum) return;
                    if (value < range.Minimum) return;
                    m_uBorderRight = value;
                }
                else m_uBorderRight = value;
            }
        }
        public uint BorderTop
        {
            get => m_uBorderTop;
            set
            {
                ppRange<uint> range = GetRangeBorderTop();
                if (range != null)
                {
                    if (value > range.Maximum) return;
                    if (value < range.Minimum) return;
                    m_uBorderTop = value;
                }
                else m_uBorderTop = value;
            }
        }

        public uint ColDistance
        {
            get => m_uColDistance;
            set
            {
                ppRange<uint> range = GetRangeColDistance();
                if (range != null)
                {
                    if (value > range.Maximum) return;
                    if (value < range.Minimum) return;
                    m_uColDistance = value;
                }
                else m_uColDistance = value;
            }
        }

        /// <summary>
        /// ColNum runs from 1 up to the fitted column count for labels and is exactly 1 for lists,
        /// so set Width, the borders and ColDistance before it.
        /// </summary>
        public uint ColNum
        {
            get => m_uColNum;
            set
            {
                ppRange<uint> range = GetRangeColNum();
                if (range != null)
                {
                    if (value > range.Maximum) return;
                    if (value < range.Minimum) return;
                    m_uColNum = value;
                }
                else m_uColNum = value;
            } 
        }
        /// <summary>
        /// Sets the fill order used by GetModelPositions and passed to the label output; it has no
        /// range.
        /// </summary>
        public eDataDirection DataDirection
        {
            get => m_eDataDirection;
            set => m_eDataDirection = value;
        }
        /// <summary>
        /// Read only; it is set only by the full constructor or by deserialization.
        /// </summary>
        public uint DPI => m_uDPI;
        public uint Height
        {
            get => m_uHeight;
            set
            {
                ppRange<uint> range = GetRangeHeight();
                if (range != null)
                {
                    if (value > range.Maximum) return;
                    if (value < range.Minimum) return;
                    m_uHeight = value;
                }
                else m_uHeight = value;
            } 
        }

        /// <summary>
        /// Passed through unchanged to both output models.
        /// </summary>
        public bool IsPrintBorder
        {
            get => m_bIsPrintBorder;
            set => m_bIsPrintBorder = value;
        }
        /// <summary>
        /// Repositions the page index box on every assignment, even when the value is unchanged.
        /// </summary>
        public ePagePosition PagePosition
        {
            get => m_ePagePosition;
            set
            {
                m_ePagePosition = value;
                UpdatePageIndexPosition();
            }
        }
        /// <summary>
        /// Only a real change rebuilds the page index item. The new item replaces the old one, so
        /// changes made to the previous item are not kept.
        /// </summary>
        public ePageType PageType
        {
            get => m_ePageType;
            set
            {
                if (m_ePageType == value) return;
                m_ePageType = value;
                UpdatePageIndexItem();
            }
        }
        /// <summary>
        /// A preset type overwrites Width and Height with its pixel size at the current DPI, and
        /// switching to Custom keeps the last size. The Width and Height setters are not used here,
        /// so their ranges are not checked.
        /// </summary>
        public ePaperType PaperType
        {
            get => m_ePaperType;
            set
            {
                if (m_ePaperType == value) return;
                m_ePaperType = value;
                ChangePaperSizeByPaperType(m_ePaperType);
            }
        }
        public uint RowDistance
        {
            get => m_uRowDistance;
            set
            {
                ppRange<uint> range = GetRangeRowDistance();
                if (range != null)
                {
                    if (value > range.Maximum) return;
                    if (value < range.Minimum) return;
                    m_uRowDistance = value;
                }
                else m_uRowDistance = value;
            }
        }
        /// <summary>
        /// The range comes from GetRangeRowNum, which depends on the height, the borders, the row
        /// gap and the model's heights.
        /// </summary>
        public uint RowNum
        {
            get => m_uRowNum;
            set
            {
                ppRange<uint> range = GetRangeRowNum();
                if (range != null)
                {
                    if (value > range.Maximum) return;
                    if (value < range.Minimum) return;
                    m_uRowNum = value;
                }
                else m_uRowNum = value;
            }
        }
        /// <summary>
        /// Width must be at least what the borders, columns and gaps need and at most the A1 width
        /// in pixels, which is 7016 at 300 DPI.
        /// </summary>
        public uint Width
        {
            get => m_uWidth;
            set
            {
                ppRange<uint> range = GetRangeWidth();
                if (range != null)
                {
                    if (value > range.Maximum) return;
                    if(value < range.Minimum) return;
                    m_uWidth = value;
                }
                else m_uWidth = value;
            }
        }
        /// <summary>
        /// Width left over for list columns: page width minus the left and right borders minus the
        /// sum of all column widths, floored at 0. Labels report 0. Example: a page 2481 wide with
        /// borders of 100 each and columns of 800 and 600 leaves 881.
        /// </summary>
        public uint GetMaxAdditiveColWidth()
        {
            uint uWidth = 0;
            if(m_Models!=null)
            {
                if (m_Models.Count > 0)
                {
                    if(m_Models[0].GetType() == typeof(ModelLabel))
                    {
                        uWidth = 0;
                    }
                    else
                    if (m_Models[0].GetType() == typeof(ModelList))
                    {
                        //방식1.컬럼콤보박스의 최대값 계산
                        ModelList objModel = (m_Models[0] as ModelList);
                        uint uSumModelItemWidth = 0;
                        for(int i=0; i < objModel.GetModelItems().Count;i++)
                        {
                            uSumModelItemWidth += objModel.GetModelItems()[i].Width;
                        }
                        // The uint difference wraps when the columns are wider than the page. The
                        // cast to int turns that into a negative number, which Math.Max raises to
                        // 0.
                        uWidth = (uint)Math.Max(0,(int)(m_uWidth - m_uBorderLeft - m_uBorderRight - uSumModelItemWidth));
                    }
                }
            }
            return uWidth;
        }
        /// <summary>
        /// Largest bottom border that still fits the content under the current top border, with a
        /// minimum of 0; null when there is no model. Labels need rows times the label height plus
        /// one gap between each pair of rows. Lists need one content height when no title is shown,
        /// or rows times the content height plus one title height when it is.
        /// </summary>
        public ppRange<uint> GetRangeBorderBottom()
        {
            uint? uBottom = null;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if(m_Models[0].GetType() == typeof(ModelLabel))
                    {
                        ModelLabel objModel = (m_Models[0] as ModelLabel);
                        uBottom = (uint)Math.Max(0, (int)(m_uHeight - m_uBorderTop - m_uRowNum * objModel.Height) - (int)m_uRowDistance * ((int)m_uRowNum - 1));
                    }
                    else
                    if (m_Models[0].GetType() == typeof(ModelList))
                    {
                        ModelList objModel = (m_Models[0] as ModelList);
                        uint uModelItemHeight=0;
                        switch (objModel.ShowTitle)
                        {
                            case eShowTtitle.None:
                                uModelItemHeight = (uint)(objModel.ContentHeight);
                                break;
                            case eShowTtitle.OnePage:
                            case eShowTtitle.AllPage:
                                uModelItemHeight = (uint)(objModel.ContentHeight * m_uRowNum + objModel.TitleHeight);
                                break;
                        }
                        // Example: a list of 5 rows of 100 with a 60 title shown, on a page 3508
                        // high with a top border of 100: 3508 minus 100 minus 560 allows a bottom
                        // border of up to 2848.
                        uBottom = (uint)Math.Max(0, (int)(m_uHeight - m_uBorderTop - uModelItemHeight));
                    }
                }
            }
            if (uBottom != null)
            {
                ppRange<uint> range = new ppRange<uint>();
                range.Maximum = (uint)uBottom;
                range.Minimum = 0;
                return range;
            }
            else return null;
        }
        /// <summary>
        /// Largest left border for the given right border and content width. For labels the content
        /// is columns times the label width plus the gaps between columns; for lists it is the sum
        /// of all column widths. Negative room is clamped to 0.
        /// </summary>
        public ppRange<uint> GetRangeBorderLeft()
        {
            uint? uLeft = null;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelLabel))
                    {
                        ModelLabel objModel = (m_Models[0] as ModelLabel);
                        uLeft = (uint)Math.Max(0, (int)(m_uWidth - m_uBorderRight - m_uColNum * objModel.Width) - (int)m_uColDistance * ((int)m_uColNum - 1));
                    }
                    else
                    if(m_Models[0].GetType() == typeof(ModelList))
                    {
                        ModelList objModel = (m_Models[0] as ModelList);
                        uint uModelItemTotalWidth = 0;
                        for (int i = 0; i < objModel.GetModelItems().Count; i++)
                        {
                            uModelItemTotalWidth += objModel.GetModelItems()[i].Width;
                        }
                        // Example: width 2481, right border 100 and columns totalling 1400 allow a
                        // left border of up to 981.
                        uLeft = (uint)(Math.Max(0, (int)(m_uWidth - m_uBorderRight - uModelItemTotalWidth)));
                    }

                }
            }
            if (uLeft != null)
            {
                ppRange<uint> range = new ppRange<uint>();
                range.Maximum = (uint)uLeft;
                range.Minimum = 0;
                return range;
            }
            else return null;
        }
        /// <summary>
        /// Mirror of GetRangeBorderLeft with the left border held fixed.
        /// </summary>
        public ppRange<uint> GetRangeBorderRight()
        {
            uint? uRight = null;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelLabel))
                    {
                        ModelLabel objModel = (m_Models[0] as ModelLabel);
                        uRight = (uint)Math.Max(0, (int)(m_uWidth - m_uBorderLeft - m_uColNum * objModel.Width) - (int)m_uColDistance * ((int)m_uColNum - 1));
                    }
                    else
                    if(m_Models[0].GetType() == typeof(ModelList))
                    {
                        ModelList objModel = (m_Models[0] as ModelList);
                        uint uModelItemTotalWidth=0;
                        for(int i=0;i<objModel.GetModelItems().Count;i++)
                        {
                            uModelItemTotalWidth += objModel.GetModelItems()[i].Width;
                        }
                        uRight = (uint)(Math.Max(0, (int)(m_uWidth - m_uBorderLeft - uModelItemTotalWidth) ) );
                    }
                }
            }
            if (uRight != null)
            {
                ppRange<uint> range = new ppRange<uint>();
                range.Maximum = (uint)uRight;
                range.Minimum = 0;
                return range;
            }
            else return null;
        }
        /// <summary>
        /// Mirror of GetRangeBorderBottom with the bottom border held fixed.
        /// </summary>
        public ppRange<uint> GetRangeBorderTop()
        {
            uint? uTop = null;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelLabel))
                    {
                        ModelLabel objModel = (m_Models[0] as ModelLabel);
                        uTop = (uint)Math.Max(0, (int)(m_uHeight - m_uBorderBottom - m_uRowNum * objModel.Height) - (int)m_uRowDistance * ((int)m_uRowNum - 1));
                    }
                    else
                    if (m_Models[0].GetType() == typeof(ModelList))
                    {
                        ModelList objModel = (m_Models[0] as ModelList);
                        uint uModelItemHeight = 0;
                        switch (objModel.ShowTitle)
                        {
                            case eShowTtitle.None:
                                uModelItemHeight = (uint)(objModel.ContentHeight);
                                break;
                            case eShowTtitle.OnePage:
                            case eShowTtitle.AllPage:
                                uModelItemHeight = (uint)(objModel.ContentHeight * m_uRowNum + objModel.TitleHeight);
                                break;
                        }
                        uTop = (uint)Math.Max(0, (int)(m_uHeight - m_uBorderBottom - uModelItemHeight));
                    }
                }
            }
            if (uTop != null)
            {
                ppRange<uint> range = new ppRange<uint>();
                range.Maximum = (uint)uTop;
                range.Minimum = 0;
                return range;
            }
            else return null;
        }
        /// <summary>
        /// Largest column gap for labels: the horizontal room left after the borders and all label
        /// widths, shared among the gaps between columns and rounded down. Lists have a fixed
        /// maximum of 0. Example: width 2481, borders of 100 and 3 labels of 600 leave 481, and 481
        /// / 2 gives 240.
        /// </summary>
        public ppRange<uint> GetRangeColDistance()
        {
            uint? uRight = null;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelLabel))
                    {
                        ModelLabel objModel = (m_Models[0] as ModelLabel);
                        uRight = (uint)(Math.Floor((double)((m_uWidth - m_uBorderLeft - m_uBorderRight) - objModel.Width * m_uColNum) / (m_uColNum - 1)));
                    }
                    else
                        if (m_Models[0].GetType() == typeof(ModelList))
                    {
                        uRight = 0; //임의지정
                    }
                }
            }
            if (uRight != null)
            {
                ppRange<uint> range = new ppRange<uint>();
                range.Maximum = (uint)uRight;
                range.Minimum = 0;
                return range;
            }
            else return null;
        }
        /// <summary>
        /// Column count range starting at 1. Labels get the number of columns that fit, and lists
        /// are held at one column.
        /// </summary>
        public ppRange<uint> GetRangeColNum()
        {
            uint? uMax = null;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelLabel))
                    {
                        ModelLabel objModel = (m_Models[0] as ModelLabel);
                        // Adding one gap to the room accounts for n columns having only n-1 gaps.
                        // Example: width 2481, borders of 100, gap 20 and label width 600 give
                        // (2281 + 20) / 620 = 3.7, so 3 columns.
                        uint uiMaxColNum = (uint)Math.Floor((double)(m_uWidth - m_uBorderLeft + m_uColDistance - m_uBorderRight) / (objModel.Width + m_uColDistance));
                        uMax = uiMaxColNum;
                    }
                    else
                        if (m_Models[0].GetType() == typeof(ModelList))
                    {
                        uMax = 1; 
                    }
                }
            }
            if (uMax != null)
            {
                ppRange<uint> range = new ppRange<uint>();
                range.Maximum = (uint)uMax;
                range.Minimum = 1;
                return range;
            }
            else return null;
        }
        /// <summary>
        /// Height range. The minimum is the borders plus the content height, computed as in
        /// GetRangeBorderBottom; the maximum is the A1 height in pixels, which is 9934 at 300 DPI.
        /// Example with labels: borders of 100 each, 5 rows of 600 and a gap of 20 need at least
        /// 3280.
        /// </summary>
        public ppRange<uint> GetRangeHeight()
        {
            uint? uMin = null;

            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelLabel))
                    {
                        ModelLabel objModel = (m_Models[0] as ModelLabel);
                        uMin = (uint)(m_uBorderTop + m_uBorderBottom + m_uRowNum * objModel.Height + m_uRowDistance * (m_uRowNum - 1));
                    }
                    else
                    if(m_Models[0].GetType() == typeof(ModelList))
                    {
                        ModelList   objModel = (m_Models[0] as ModelList);
                        uint uModelItemHeight = 0;
                        switch (objModel.ShowTitle)
                        {
                            case eShowTtitle.None:
                                uModelItemHeight = (uint)(objModel.ContentHeight);
                                break;
                            case eShowTtitle.OnePage:
                            case eShowTtitle.AllPage:
                                uModelItemHeight = (uint)(objModel.ContentHeight * m_uRowNum + objModel.TitleHeight);
                                break;
                        }
                        uMin = (uint)(m_uBorderTop + m_uBorderBottom + uModelItemHeight);
                    }
                }
            }
            if (uMin != null)
            {
                ppRange<uint> range = new ppRange<uint>();
                range.Maximum = ChangeMMtoPixel(A1mm.Height);
                range.Minimum = (uint)uMin;
                return range;
            }
            else return null;
        }
        /// <summary>
        /// Only lists have a content-height range: from 0 up to the usable height minus the title
        /// height, split evenly over the rows and rounded down. Example: a page 3508 high with
        /// borders of 100, a title of 60 and 5 rows gives 649. Labels return null.
        /// </summary>
        public ppRange<uint> GetRangeModelContentHeight()
        {
            uint? uMax = null;
            uint? uMin = null;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelList))
                    {
                        ModelList objModel = (m_Models[0] as ModelList);
                        uMax = (uint)(Math.Floor((double)(m_uHeight - m_uBorderTop - m_uBorderBottom - objModel.TitleHeight) / m_uRowNum));
                        uMin = 0;
                    }
                }
            }
            if (uMax != null)
            {
                ppRange<uint> range = new ppRange<uint>();
                range.Maximum = (uint)uMax;
                range.Minimum = (uint)uMin;
                return range;
            }
            else return null;
        }
        /// <summary>
        /// Label height range. The maximum splits the usable height, less the gaps between rows,
        /// across the rows. The minimum is the lowest bottom edge of any word or image item, so the
        /// label still encloses its items. Lists get a fixed range of 0 to 0.
        /// </summary>
        public ppRange<uint> GetRangeModelHeight()
        {
            uint? uMax = null;
            uint? uMin = null;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {

                    if (m_Models[0].GetType() == typeof(ModelLabel))
                    {
                        ModelLabel objModel = (m_Models[0] as ModelLabel);
                        // Example: a page 3508 high with borders of 100 each and 5 rows with gap
                        // 20 gives (3308 - 80) / 5 = 645.6, so 645.
                        uMax = (uint)(Math.Floor((double)(m_uHeight - m_uBorderTop - m_uBorderBottom - m_uRowDistance * (m_uRowNum-1) ) / m_uRowNum)); //LabelRowNum추가
                        uMin = 0;

                        // Only items whose exact type is WordItem or ImageItem count, and each
                        // Rect.Bottom is truncated to uint before the comparison.
                        for (int i = 0; i < objModel.GetModelItems().Count; i++)
                        {
                            if (objModel.GetModelItems()[i].GetType() == typeof(WordItem))
                            {
                                WordItem objWordItem = (objModel.GetModelItems()[i] as WordItem);
                                if ((uint)objWordItem.Rect.Bottom > uMin)
                                {
                                    uMin = (uint) objWordItem.Rect.Bottom;
                                }
                            }
                            else if (objModel.GetModelItems()[i].GetType() == typeof(ImageItem))
                            {
                                ImageItem objImage = (objModel.GetModelItems()[i] as ImageItem);
                                if ((uint)objImage.Rect.Bottom > uMin)
                                {
                                    uMin = (uint) objImage.Rect.Bottom;
                                }
                            }
                        }
                    }
                    else
                    if (m_Models[0].GetType() == typeof(ModelList))
                    {
                        uMax = 0;
                        uMin = 0;
                    }
                }
            }
            if (uMax != null)
            {
                ppRange<uint> range = new ppRange<uint>();
                range.Maximum = (uint)uMax;
                range.Minimum = (uint)uMin;
                return range;
            }
            else return null;
        }
        /// <summary>
        /// Largest list title height: the usable height minus rows times the content height. Labels
        /// give null. Example: a page 3508 high with borders of 100 and 5 rows of 100 leaves 2808.
        /// </summary>
        public ppRange<uint> GetRangeModelTitleHeight()
        {
            uint? uMax = null;
            uint? uMin = null;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelList))
                    {
                        ModelList objModel = (m_Models[0] as ModelList);
                        uMax = (uint)(Math.Floor((double)(m_uHeight - m_uBorderTop - m_uBorderBottom - m_uRowNum * objModel.ContentHeight  )));
                        uMin = 0;
                    }
                }
            }
            if (uMax != null)
            {
                ppRange<uint> range = new ppRange<uint>();
                range.Maximum = (uint)uMax;
                range.Minimum = (uint)uMin;
                return range;
            }
            else return null;
        }
        /// <summary>
        /// Horizontal counterpart of GetRangeModelHeight. The maximum label width comes from the
        /// columns and gaps, and the minimum from the rightmost item edge.
        /// </summary>
        public ppRange<uint> GetRangeModelWidth()
        {
            uint? uMax = null;
            uint? uMin = null;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelLabel))
                    {
                        ModelLabel objModel = (m_Models[0] as ModelLabel);
                        // Example: a page 2481 wide with borders of 100 each and 3 columns with
                        // gap 20 gives (2281 - 40) / 3 = 747.
                        uMax = (uint)(Math.Floor((double)(m_uWidth - m_uBorderLeft - m_uBorderRight - m_uColDistance * (m_uColNum-1)) / m_uColNum)); //LabelColNum추가
                        uMin = 0;
                        
                        for(int i=0;i<objModel.GetModelItems().Count;i++)
                        {
                            if (objModel.GetModelItems()[i].GetType() == typeof(WordItem))
                            {
                                WordItem objWordItem = (objModel.GetModelItems()[i] as WordItem);
                                if ((uint)objWordItem.Rect.Right > uMin)
                                {
                                    uMin = (uint) objWordItem.Rect.Right;
                                }
                            }
                            else if (objModel.GetModelItems()[i].GetType() == typeof(ImageItem))
                            {
                                ImageItem objImage = (objModel.GetModelItems()[i] as ImageItem);
                                if ((uint)objImage.Rect.Right > uMin)
                                {
                                    uMin = (uint) objImage.Rect.Right;
                                }
                            }
                        }
                    }
                    else
                    if(m_Models[0].GetType() == typeof(ModelList))
                    {
                        uMax = 0;
                        uMin = 0;
                    }
                }
            }
            if (uMax != null)
            {
                ppRange<uint> range = new ppRange<uint>();
                range.Maximum = (uint)uMax;
                range.Minimum = (uint)uMin;
                return range;
            }
            else return null;
        }
        /// <summary>
        /// Largest row gap for labels: the vertical room left after the borders and all label
        /// heights, shared among the gaps between rows and rounded down. Lists are held at 0.
        /// Example: 3308 usable with 5 rows of 600 leaves 308, and 308 / 4 gives 77.
        /// </summary>
        public ppRange<uint> GetRangeRowDistance()
        {
            uint? uMax = null;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelLabel))
                    {
                        ModelLabel objModel = (m_Models[0] as ModelLabel);
                        uMax = (uint)(Math.Floor((double)(m_uHeight - m_uBorderTop - m_uBorderBottom - objModel.Height * m_uRowNum) / (m_uRowNum - 1)));
                    }
                    else
                       if (m_Models[0].GetType() == typeof(ModelList))
                    {
                        uMax = 0; //임의지정
                    }
                }
            }
            if (uMax != null)
            {
                ppRange<uint> range = new ppRange<uint>();
                range.Maximum = (uint)uMax;
                range.Minimum = 0;
                return range;
            }
            else return null;
        }
        /// <summary>
        /// Row count range starting at 1. The maximum comes from the helper that matches the model
        /// and, for lists, whether a title is shown. A ShowTitle value outside the three cases
        /// leaves the maximum null, so the range is null.
        /// </summary>
        public ppRange<uint> GetRangeRowNum()
        {
            uint? uMax = null;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelLabel))
                    {
                        uMax = GetMaxModelLabelRowNum();
                    }
                    else
                    if (m_Models[0].GetType() == typeof(ModelList))
                    {
                        ModelList objModel = (m_Models[0] as ModelList);
                        switch (objModel.ShowTitle)
                        {
                            case eShowTtitle.None:
                                uMax = GetMaxModelListWithoutTitleRowNum();
                                break;
                            case eShowTtitle.OnePage:
                            case eShowTtitle.AllPage:
                                uMax = GetMaxModelListWithTitleRowNum();
                                break;
                        }
                    }
                }
            }
            if (uMax != null)
            {
                ppRange<uint> range = new ppRange<uint>();
                range.Maximum = (uint)uMax;
                range.Minimum = 1;
                return range;
            }
            else return null;
        }
        /// <summary>
        /// Width range: at least the borders plus the content width, and at most the A1 width in
        /// pixels, which is 7016 at 300 DPI.
        /// </summary>
        public ppRange<uint> GetRangeWidth()
        {
            uint? uMin = null;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelLabel))
                    {
                        ModelLabel objModel = (m_Models[0] as ModelLabel);
                        uMin = (uint)(m_uBorderLeft + m_uBorderRight + m_uColNum * objModel.Width + m_uColDistance * (m_uColNum-1));
                    }
                    else
                    if (m_Models[0].GetType() == typeof(ModelList))
                    {
                        ModelList objModel = (m_Models[0] as ModelList);
                        uint uModelItemTotalWidth = 0;
                        for (int i = 0; i < objModel.GetModelItems().Count; i++)
                        {
                            uModelItemTotalWidth += objModel.GetModelItems()[i].Width;
                        }
                        uMin = (uint)(m_uBorderLeft + m_uBorderRight + uModelItemTotalWidth);
                    }
                }
            }
            if (uMin != null)
            {
                ppRange<uint> range = new ppRange<uint>();
                range.Maximum = ChangeMMtoPixel(A1mm.Width); ;
                range.Minimum = (uint)uMin;
                return range;
            }
            else return null;
        }
        /// <summary>
        /// Rows of labels that fit: floor((usable height + gap) / (label height + gap)), because n
        /// rows need only n-1 gaps. Example: usable height 3308, gap 20 and labels 600 high give
        /// 3328 / 620 = 5.4, so 5. Returns 0 when the first model is not a label.
        /// </summary>
        private uint GetMaxModelLabelRowNum()
        {
            uint uRowNum = 0;
            // Usable height between the borders. A wrapped uint difference turns negative under
            // the int cast and is raised to 0.
            uint uHeight = (uint)Math.Max(0, (int)(m_uHeight - m_uBorderTop - m_uBorderBottom));
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelLabel))
                    {
                        uint uLabelHeight = (m_Models[0] as ModelLabel).Height;
                        uint uRowDistance = m_uRowDistance;
                        double dHeight = Math.Floor((double)(uHeight + uRowDistance) / (uLabelHeight + uRowDistance));
                        uRowNum = (uint)dHeight;
                    }
                }
            }

            return uRowNum;
        }
        /// <summary>
        /// Rows of a list without a title: the usable height divided by the content height, rounded
        /// down. Example: 3308 / 100 gives 33.
        /// </summary>
        private uint GetMaxModelListWithoutTitleRowNum()
        {
            uint uHeight = (uint)Math.Max(0, (int)(m_uHeight - m_uBorderTop - m_uBorderBottom));
            uint uRowNum = 0;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelList))
                    {
                        List<ListModelItem> ModelListItems = (m_Models[0] as ModelList).GetModelItems();
                        if (ModelListItems != null)
                        {
                            uint uTitleHeight = (m_Models[0] as ModelList).TitleHeight;
                            uint uContentHeight = (m_Models[0] as ModelList).ContentHeight;
                            var FMaxRowNum = 0.0;
                            FMaxRowNum = Math.Floor((double)(uHeight)/ (double)(uContentHeight));

                            uRowNum = (uint)FMaxRowNum;
                        }
                    }
                }
            }
            return uRowNum;
        }
        /// <summary>
        /// With a title, the title height comes off the usable height once before dividing.
        /// Example: (3308 - 60) / 100 = 32.48, so 32.
        /// </summary>
        private uint GetMaxModelListWithTitleRowNum()
        {
            uint uHeight = (uint)Math.Max(0, (int)(m_uHeight - m_uBorderTop - m_uBorderBottom));
            double dRowNum = 0;
            uint uRowNum = 0;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelList))
                    {
                        uint uTitleHeight = (m_Models[0] as ModelList).TitleHeight;
                        uint uContentHeight = (m_Models[0] as ModelList).ContentHeight;
                        dRowNum = Math.Floor((double)(uHeight - uTitleHeight) / (double)uContentHeight);
                        uRowNum = (uint)dRowNum;

                    }
                }
            }
            return uRowNum;
        }

        /// <summary>
        /// All ePaperType values, in the order Enum.GetValues returns them, which is by underlying
        /// value.
        /// </summary>
        public List<ePaperType> GetPaperTypes()
        {
            return Enum.GetValues(typeof(ePaperType)).Cast<ePaperType>().ToList();
        }
        /// <summary>
        /// Converts millimetres to pixels at m_uDPI, rounding up. Example at 300 DPI: 210 mm gives
        /// 63000 / 25.4 = 2480.3, so 2481.
        /// </summary>
        private uint ChangeMMtoPixel(int iValue)
        {
            //1 inch = 25.4 mm
            return (uint)Math.Ceiling(iValue * m_uDPI / 25.4);
            
        }
        /// <summary>
        /// Presets set width and height from the portrait sizes and swap them for the horizontal
        /// types. Custom and any unlisted value leave the size alone. Portrait sizes at 300 DPI: A4
        /// is 2481 by 3508, B5 is 2150 by 3249 and Letter is 2552 by 3296.
        /// </summary>
        private void ChangePaperSizeByPaperType(ePaperType eType)
        {
            switch(eType)
            {
                case ePaperType.A4_Vertical:
                    m_uWidth = ChangeMMtoPixel(A4mm.Width);
                    m_uHeight = ChangeMMtoPixel(A4mm.Height);
                    break;
                case ePaperType.A4_Horizontal:
                    m_uWidth = ChangeMMtoPixel(A4mm.Height);
                    m_uHeight = ChangeMMtoPixel(A4mm.Width);
                    break;
                case ePaperType.B5_Vertical:
                    m_uWidth = ChangeMMtoPixel(B5mm.Width);
                    m_uHeight = ChangeMMtoPixel(B5mm.Height);
                    break;
                case ePaperType.B5_Horizontal:
                    m_uWidth = ChangeMMtoPixel(B5mm.Height);
                    m_uHeight = ChangeMMtoPixel(B5mm.Width);
                    break;
                case ePaperType.Letter_Vertical:
                    m_uWidth = ChangeMMtoPixel(Lettermm.Width);
                    m_uHeight = ChangeMMtoPixel(Lettermm.Height);
                    break;
                case ePaperType.Letter_Horizontal:
                    m_uWidth = ChangeMMtoPixel(Lettermm.Height);
                    m_uHeight = ChangeMMtoPixel(Lettermm.Width);
                    break;
                case ePaperType.Custom:
                    break;
            }
        }
        /// <summary>
        /// Number of records printed on the page with the given zero-based index, using the total
        /// stored by the last GetPageNums call. Full pages hold the row count for lists and rows
        /// times columns for labels. The last page holds the remainder when it is not 0.
        /// </summary>
        public int GetMaxDataNumInPage(int iPageIndex)
        {
            int iMaxDataNum = 0;
            if(m_Models!=null)
            {
                if(GetModelItemCount() > 0)
                {
                    int iRemainder = 0;
                    if (m_Models != null)
                    {
                        if (m_Models.Count > 0)
                        {
                            if (m_Models[0].GetType() == typeof(ModelList))
                            {
                                iMaxDataNum = 0;
                                // GetPageNums stores m_iTotalData back into itself here, so the
                                // total does not change. For lists, an index at or past the page
                                // count leaves the result at 0.
                                int iLastPageIndex = GetPageNums(m_iTotalData);
                                if (iPageIndex < iLastPageIndex)
                                {
                                    // First and later pages hold the same number of rows, so the
                                    // OnePage and AllPage formulas reduce to the plain remainder.
                                    // Example: 23 records at 5 rows make 5 pages with a remainder
                                    // of 3, so pages 0 to 3 hold 5 and page 4 holds 3.
                                    int iFirstDataNum = (int)m_uRowNum;
                                    int iNonFirstDataNum = (int)m_uRowNum;
                                    switch ((m_Models[0] as ModelList).ShowTitle)
                                    {                                                                                                
                                        case eShowTtitle.None:	                                             //(((A-1)/B)*B)-0   = A-A%B-0      
                                            // A minus floor(A / B) times B is A modulo B.
                                            iRemainder      = (m_iTotalData - (int)(Math.Floor((double)(m_iTotalData) / iNonFirstDataNum) * iNonFirstDataNum));
                                            iMaxDataNum = iNonFirstDataNum;
                                            break;
                                        case eShowTtitle.OnePage:                                            //(((A-1)/B)*B)-b   = A-A%B-b
                                            if(iPageIndex==0)
                                            {
                                                iMaxDataNum = iFirstDataNum;
                                            }
                                            else
                                            {
                                                iMaxDataNum = iNonFirstDataNum;
                                            }
                                            // Takes the first page's rows off before the
                                            // remainder. Because both row counts are equal, this
                                            // matches the plain modulo, for example (23 - 5) mod 5
                                            // = 3.
                                            iRemainder = (m_iTotalData - iFirstDataNum - (int)(Math.Floor((double)(m_iTotalData - iFirstDataNum) / iNonFirstDataNum) * iNonFirstDataNum));
                                            break;
                                        case eShowTtitle.AllPage:                                            //((A-a+1-1)/a)*a   = (A-a)-A%a+a = A-A%a
                                            iMaxDataNum = iFirstDataNum;
                                            iRemainder      = (m_iTotalData - (int)(Math.Floor((double)(m_iTotalData) / iFirstDataNum) * iFirstDataNum));
                                            break;
                                    }
                                    // With an exact fit the remainder is 0, and the last page
                                    // keeps the full row count.
                                    if (iPageIndex == iLastPageIndex - 1 && iRemainder != 0)
                                    {
                                        iMaxDataNum = iRemainder;
                                    }
                                }

                            }
                            else if(m_Models[0].GetType() == typeof(ModelLabel))
                            {
                                int         iRowNum         = 0;
                                int         iColNum         = 0;
                                int         iLastPageIndex  = 0;
                                int         iMaxDataPerPage = 0;

                                iRowNum = (int)m_uRowNum;
                                iColNum = (int)m_uColNum;
                                iLastPageIndex = GetPageNums(m_iTotalData);

                                // Example: 5 rows by 3 columns hold 15 records per page. 40
                                // records make 3 pages with a remainder of 10, so page 2 holds 10
                                // and pages 0 and 1 hold 15.
                                iMaxDataPerPage = iRowNum * iColNum;
                                iRemainder = (m_iTotalData - iMaxDataPerPage * (int)Math.Floor((double)(m_iTotalData) / iMaxDataPerPage));
                                // An exact fit makes the last page full. With no records the page
                                // count is 0, and the else branch reports a full page for any
                                // index. Indexes past the last page also get a full page.
                                if (iRemainder == 0) iRemainder = iMaxDataPerPage;
                                if (iLastPageIndex > 0)
                                {
                                    if (iPageIndex == iLastPageIndex - 1)
                                    {
                                        iMaxDataNum = iRemainder;
                                    }
                                    else
                                    {
                                        iMaxDataNum = iRowNum * iColNum;
                                    }
                                }
                                else
                                {
                                    iMaxDataNum = iRemainder;
                                }
                            }
                        }
                    }
                }
            }
            return iMaxDataNum;
        }
        /// <summary>
        /// Returns the model at iIndex when the list has entries, and null when the list is null or
        /// empty. An index past the end still throws from the list indexer.
        /// </summary>
        public object GetModelInfo(int iIndex)
        {
            if (m_Models != null)
            {
                if (m_Models.Count > 0) return m_Models[iIndex];
            }
            return null;
        }
        public int GetModelItemCount()
        {
            if (m_Models != null) return m_Models.Count;
            else return 0;
        }
        /// <summary>
        /// Builds the label output for one record from the current layout, the first model and the
        /// total from the last GetPageNums call. Returns null for a null card or when the first
        /// model is not a ModelLabel. A model must already be set, because the type check runs
        /// directly on GetModelInfo(0).
        /// </summary>
        public OutPutLabelModel GetOutputLabel(int nRecordIdx, MiriVio.WSCard aCard)
        {
            if (aCard != null)
            {
                if (GetModelInfo(0).GetType() == typeof(ModelLabel))
                {
                    ModelLabel objModel = (ModelLabel)GetModelInfo(0);
                    OutPutLabelModel aLabel = new OutPutLabelModel(nRecordIdx, m_iTotalData, aCard, m_uRowNum, m_uColNum, m_uBorderLeft, m_uBorderTop, objModel.Width, objModel.Height, m_uColDistance, m_uRowDistance, objModel.GetModelItems(), m_objPageIndex, m_LS_PageItems, m_ePageType, objModel.Border.Thinkness, objModel.Border.Color, m_eDataDirection, m_bIsPrintBorder);
                    return aLabel;
                }
            }
            return null;
        }
        /// <summary>
        /// List counterpart of GetOutputLabel. No column count, column gap or data direction is
        /// passed.
        /// </summary>
        public OutPutListModel GetOutputList(int nRecordIdx, MiriVio.WSCard aCard)
        {
            if (aCard != null)
            {
                if (GetModelInfo(0).GetType() == typeof(ModelList))
                {
                    ModelList objModel = (ModelList)GetModelInfo(0);
                    OutPutListModel aList = new OutPutListModel(nRecordIdx, m_iTotalData, aCard, m_uRowNum, m_uBorderLeft, m_uBorderTop, objModel.TitleHeight, objModel.GetModelItems(true), objModel.ShowTitle, objModel.ContentHeight, m_objPageIndex, m_LS_PageItems, m_ePageType, objModel.Border.Thinkness, objModel.Border.Color, m_bIsPrintBorder);
                    return aList;
                }
            }
            return null;
        }
        /// <summary>
        /// Page count for iTotalData records. As a side effect it stores the count in m_iTotalData,
        /// which the output and per-page methods depend on. Returns 0 when there is no model.
        /// </summary>
        public int GetPageNums(int iTotalData)
        {
            m_iTotalData = iTotalData;
            int iPageNum = 0;
            if (m_Models != null)
            {
                if (m_Models.Count > 0)
                {
                    if (m_Models[0].GetType() == typeof(ModelList))
                    {
                        int iFirstDataNum       = (int)m_uRowNum;
                        int iNonFirstDataNum    = (int)m_uRowNum;
                        switch ((m_Models[0] as ModelList).ShowTitle)
                        {
                            case eShowTtitle.None:	                                                                    //(((A-1)/a)+1)        
                                // Example for lists: 23 records at 5 rows is 4.6 pages, rounded up
                                // to 5.
                                iPageNum        = (int)(Math.Ceiling((double)m_iTotalData / iNonFirstDataNum));
                                break;
                            case eShowTtitle.OnePage:                                                                   //((((A-a'+1-1)/a)+1)+1)
                                // Under OnePage, zero or fewer records still count as one page,
                                // whereas the other cases give 0.
                                if(m_iTotalData-iFirstDataNum>0)
                                {
                                    iPageNum = (int)(Math.Ceiling((double)(m_iTotalData - iFirstDataNum) / iNonFirstDataNum)) + 1; //5-3=2=>1+1, 3-3=0=>1
                                }
                                else
                                {
                                    iPageNum = 1;
                                }
                                break;
                            case eShowTtitle.AllPage:	                                                                //(((A-1)/a)+1)
                                iPageNum        = (int)(Math.Ceiling((double)m_iTotalData / iFirstDataNum));
                                break;
                        }

                    }
                    else if(m_Models[0].GetType() == typeof(ModelLabel))
                    {
                        // Labels: records divided by labels per page, rounded up. For example, 40
                        // records at 5 rows by 3 columns give 3 pages.
                        iPageNum = (int)(Math.Ceiling((double)m_iTotalData / (m_uRowNum * m_uColNum)));
                    }
                }

            }
            return iPageNum;
        }
        public Item GetPageIndexItem()
        {
            return m_objPageIndex;
        }
        /// <summary>
        /// Ensures the page item list exists. For PageType None it clears the page index item;
        /// otherwise it creates a fresh item and places it with UpdatePageIndexPosition. The size
        /// and page position must therefore be final before this runs.
        /// </summary>
        private void UpdatePageIndexItem()
        {
            if (m_LS_PageItems == null)
            {
                m_LS_PageItems = new List<Item>();
            }
            if (m_ePageType == ePageType.None)
            {
                m_objPageIndex = null;
            }
            else
            {
                System.Windows.Rect rect = new System.Windows.Rect(0, 0, 0, 0);
                Color border_color = Color.FromArgb(0, 0, 0, 0);
                // The background is white with 0 alpha, so it is fully transparent, and the text
                // color is opaque black.
                Color BackGroundColor = Color.FromArgb(0, 255, 255, 255);
                Color ForeGroundColor = Color.FromArgb(255, 0, 0, 0);
                ppBorder border = new ppBorder(0, border_color);
                ppText ppText = new ppText( eItemSrc.PageIndex, WCFieldID.NULLFIELD, "", WSBinField.SERIALTYPE.ST_NULL);
                FontFamily ftService;
                // Falls back when creating the Arial family throws. The fallback ends with the
                // system menu font family, which replaces the value just read from
                // SystemFontFamilies.
                try
                {
                    ftService = new FontFamily("Arial");
                }
                catch
                {
                    ftService = Fonts.SystemFontFamilies.FirstOrDefault();
                    ftService = SystemFonts.MenuFontFamily;
                }
                FontStyle fsService = FontStyles.Normal;
                FontWeight fwService = FontWeights.Bold;
                ppFont PPFont = new ppFont( ftService, fsService, 36.0f, fwService, null );
                // The item's text comes from the page index source and is aligned centre and
                // bottom, with word wrapping and ellipsis trimming.
                WordItem WordItem = new WordItem( 0, HorizontalAlignment.Center, VerticalAlignment.Bottom, BackGroundColor, ForeGroundColor, rect, eTextDirection.Horizontal, System.Windows.TextTrimming.WordEllipsis, System.Windows.TextWrapping.Wrap, border, ppText, PPFont );
                m_objPageIndex = WordItem;
                UpdatePageIndexPosition();
            }
        }
        /// <summary>
        /// Places the page index item in a 100 by 100 pixel box at the chosen corner or at the
        /// bottom edge. Down puts the box's left edge at the page's horizontal middle. Example: a
        /// 2481 by 3508 page gives (1240, 3408) for Down and (2381, 3408) for RightDown. Any other
        /// position gets a zero-sized Rect at the origin.
        /// </summary>
        private void UpdatePageIndexPosition()
        {
            Rect rect;
            switch (m_ePagePosition)
            {
                case ePagePosition.Down:
                    rect = new Rect(m_uWidth / 2, m_uHeight - 100, 100, 100);
                    break;
                case ePagePosition.LeftDown:
                    rect = new Rect(0, m_uHeight - 100, 100, 100);
                    break;
                case ePagePosition.LeftUp:
                    rect = new Rect(0, 0, 100, 100);
                    break;
                case ePagePosition.RightDown:
                    rect = new Rect(m_uWidth - 100, m_uHeight - 100, 100, 100);
                    break;
                case ePagePosition.RightUp:
                    rect = new Rect(m_uWidth - 100, 0, 100, 100);
                    break;
                default:
                    rect = new Rect();
                    break;
            }
            if (m_objPageIndex != null)
            {
                m_objPageIndex.Rect = rect;
            }
        }
        /// <summary>
        /// Returns copies made by each item's Clone. Only items whose exact type is WordItem or
        /// ImageItem are copied, and any other item is left out. Returns null when there is no
        /// list.
        /// </summary>
        public List<Item> GetPageItems()
        {
            if (m_LS_PageItems == null) return null;
            else
            {
                List<Item> LS_Items = new List<Item>();
                for (int i = 0; i < m_LS_PageItems.Count; i++)
                {
                    if (m_LS_PageItems[i].GetType() == typeof(WordItem))
                    {
                        WordItem objWordItem = (m_LS_PageItems[i] as WordItem);
                        LS_Items.Add((Item)objWordItem.Clone());
                    }
                    else if (m_LS_PageItems[i].GetType() == typeof(ImageItem))
                    {
                        ImageItem objImgItem = (m_LS_PageItems[i] as ImageItem);
                        LS_Items.Add((Item)objImgItem.Clone());
                    }
                }
                return LS_Items;
            }
        }
        /// <summary>
        /// Stores the caller's list itself, so later changes to that list show up here. A null list
        /// stays null until UpdatePageIndexItem runs.
        /// </summary>
        public void SetPageItems(List<Item> Items)
        {
            m_LS_PageItems = Items;
        }
        /// <summary>
        /// Returns the first model whose exact type is ModelLabel or ModelList, skipping any
        /// others, or null when none matches.
        /// </summary>
        public Object GetModel()
        {
            if (m_Models == null) return null;
            else
            {
                for (int i = 0; i < m_Models.Count; i++)
                {
                    if (m_Models[i].GetType() == typeof(ModelLabel))
                    {
                        return (m_Models[i] as ModelLabel);
                    }
                    else if (m_Models[i].GetType() == typeof(ModelList))
                    {
                        return (m_Models[i] as ModelList);
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Rectangles where models are drawn. A list gets one rectangle covering the page inside
        /// the borders. Labels get one rectangle per grid cell, measured from the grid origin
        /// without the border offset and ordered by DataDirection. GetModel must return a model,
        /// because GetType is called on its result.
        /// </summary>
        public List<Rect> GetModelPositions()
        {
            List<Rect> LS_Models = new List<Rect>();
            if (GetModel().GetType() == typeof(ModelList))
            {
                Rect rect = new Rect();
                rect.Location = new System.Windows.Point { X = m_uBorderLeft, Y = m_uBorderTop };
                rect.Width = m_uWidth - m_uBorderLeft - m_uBorderRight;
                rect.Height = m_uHeight - m_uBorderTop - m_uBorderBottom;
                LS_Models.Add(rect);
            }
            else if (GetModel().GetType() == typeof(ModelLabel))
            {
                ModelLabel objData = GetModel() as ModelLabel;
                for(int i=0;i<m_uRowNum*m_uColNum;i++)
                {
                    System.Windows.Point point = new System.Windows.Point();
                    int iTotal  = (int)(m_uRowNum * m_uColNum);
                    int iIdx    = i % iTotal;
                    int iRow    = 0;
                    int iCol    = 0;
                    // LeftToRight fills a row before moving down, and TopToButtom fills a column
                    // before moving right. Any other direction leaves every cell at row 0, column
                    // 0. Example with 2 rows and 3 columns, index 4: LeftToRight gives row 1,
                    // column 1, and TopToButtom gives row 0, column 2.
                    switch (m_eDataDirection)
                    {
                        case eDataDirection.LeftToRight:
                            iRow = (int)(((iIdx / m_uColNum)) % m_uRowNum);
                            iCol = (int)(iIdx % m_uColNum);
                            break;
                        case eDataDirection.TopToButtom:
                            iRow = (int)(iIdx % m_uRowNum);
                            iCol = (int)(((iIdx / m_uRowNum)) % m_uColNum);
                            break;
                    }
                    // Each cell steps by the label size plus the gap. Example: labels 600 by 400
                    // with gaps of 20 put row 1, column 2 at (1240, 420).
                    point.X = 0;
                    point.X += iCol * (objData.Width + m_uColDistance);
                    point.Y = 0;
                    point.Y += iRow * (objData.Height + m_uRowDistance);
                    Rect rect = new Rect();
                    rect.Location = point;
                    rect.Width = objData.Width;
                    rect.Height = objData.Height;
                    LS_Models.Add(rect);
                }
            }
            return LS_Models;
        }
        /// <summary>
        /// Replaces the first model only with one of the same exact type and returns false
        /// otherwise, so this method cannot switch a page between label and list. The first call
        /// creates the model list.
        /// </summary>
        public bool SetModel(Object Model)
        {
            if (m_Models != null)
            {
                if ((m_Models[0].GetType() == typeof(ModelLabel) && Model.GetType() == typeof(ModelLabel)) ||
                    (m_Models[0].GetType() == typeof(ModelList) && Model.GetType() == typeof(ModelList)))
                {
                    m_Models[0] = Model;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                m_Models = new List<Object>();
                m_Models.Add(Model);
                return true;
            }
        }
    }
}
