using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Media;

namespace WSAPrintTemplate
{
    /// <summary>
    /// 列印模板的項目(文字或圖片)共同部分
    /// </summary>
    [Serializable]
    public abstract class Item
    {
        private int m_iZIndex = 0;
        private Rect m_Rect;
        private ppBorder m_Border = null;
        private HorizontalAlignment m_HoriAlignment = HorizontalAlignment.Left;
        private VerticalAlignment m_VertiAlignment = VerticalAlignment.Top;

        protected Item(int iZIndex, HorizontalAlignment HoriAlignment, VerticalAlignment VertiAlignment, Rect rect, ppBorder border)
        {
            m_iZIndex = iZIndex;
            m_HoriAlignment = HoriAlignment;
            m_VertiAlignment = VertiAlignment;
            m_Rect = rect;
            m_Border = border;
        }

        protected Item(SerializationInfo info, StreamingContext ctxt)
        {
            m_iZIndex = info.GetInt32("Item.m_iZIndex");
            m_Rect = new Rect(info.GetDouble("Item.m_RectLeft"), info.GetDouble("Item.m_RectTop"), info.GetDouble("Item.m_RectWidth"), info.GetDouble("Item.m_RectHeight"));
            m_Border = (ppBorder)info.GetValue("Item.m_Border", typeof(ppBorder));
            m_HoriAlignment = (HorizontalAlignment)info.GetValue("Item.m_HoriAlignment", typeof(HorizontalAlignment));
            m_VertiAlignment = (VerticalAlignment)info.GetValue("Item.m_VertiAlignment", typeof(VerticalAlignment));
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("Item.m_iZIndex", m_iZIndex);
            info.AddValue("Item.m_RectLeft", m_Rect.Left);
            info.AddValue("Item.m_RectTop", m_Rect.Top);
            info.AddValue("Item.m_RectWidth", m_Rect.Width);
            info.AddValue("Item.m_RectHeight", m_Rect.Height);
            info.AddValue("Item.m_Border", m_Border);
            info.AddValue("Item.m_HoriAlignment", m_HoriAlignment);
            info.AddValue("Item.m_VertiAlignment", m_VertiAlignment);
        }

        /// <summary>
        /// 克隆此项对象..
        /// </summary>
        public object Clone()
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (Stream objStream = new MemoryStream())
            {
                formatter.Serialize(objStream, this);
                objStream.Seek(0, SeekOrigin.Begin);
                return formatter.Deserialize(objStream);
            }
        }

        public ppBorder border
        {
            get { return m_Border; }
            set { m_Border = value; }
        }
        public HorizontalAlignment HoriAlignment
        {
            get { return m_HoriAlignment; }
            set { m_HoriAlignment = value; }
        }
        public Rect Rect
        {
            get { return m_Rect; }
            set { m_Rect = value; }
        }
        public VerticalAlignment VertiAlignment
        {
            get { return m_VertiAlignment; }
            set { m_VertiAlignment = value; }
        }
        public int ZIndex
        {
            get { return m_iZIndex; }
            set { m_iZIndex = value; }
        }

        internal static void AddColor(SerializationInfo info, string strName, Color color)
        {
            info.AddValue(strName, new byte[] { color.A, color.R, color.G, color.B });
        }

        internal static Color GetColor(SerializationInfo info, string strName)
        {
            byte[] argb = (byte[])info.GetValue(strName, typeof(byte[]));
            return Color.FromArgb(argb[0], argb[1], argb[2], argb[3]);
        }
    }

    /// <summary>
    /// 列印模板的文字項目
    /// </summary>
    [Serializable]
    public class WordItem : Item, ISerializable
    {
        private Color m_BackGroundColor;
        private Color m_TextColor;
        private eTextDirection m_eDirection = eTextDirection.Horizontal;
        private TextTrimming m_eTextTrimming = TextTrimming.WordEllipsis;
        private TextWrapping m_eTextWrapping = TextWrapping.Wrap;
        private ppFont m_Font = null;
        private ppText m_Text = null;

        public WordItem(int iZIndex, HorizontalAlignment HoriAlignment, VerticalAlignment VertiAlignment, Color BackGroundColor, Color TextColor, Rect rect,
            eTextDirection eDirection, TextTrimming eTextTrimming, TextWrapping eTextWrapping, ppBorder border, ppText text, ppFont font)
            : base(iZIndex, HoriAlignment, VertiAlignment, rect, border)
        {
            m_BackGroundColor = BackGroundColor;
            m_TextColor = TextColor;
            m_eDirection = eDirection;
            m_eTextTrimming = eTextTrimming;
            m_eTextWrapping = eTextWrapping;
            m_Text = text;
            m_Font = font;
        }

        protected WordItem(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
            m_BackGroundColor = GetColor(info, "WordItem.m_BackGroundColor");
            m_TextColor = GetColor(info, "WordItem.m_TextColor");
            m_eDirection = (eTextDirection)info.GetValue("WordItem.m_eDirection", typeof(eTextDirection));
            m_eTextTrimming = (TextTrimming)info.GetValue("WordItem.m_eTextTrimming", typeof(TextTrimming));
            m_eTextWrapping = (TextWrapping)info.GetValue("WordItem.m_eTextWrapping", typeof(TextWrapping));
            m_Font = (ppFont)info.GetValue("WordItem.m_Font", typeof(ppFont));
            m_Text = (ppText)info.GetValue("WordItem.m_Text", typeof(ppText));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            base.GetObjectData(info, sc);
            AddColor(info, "WordItem.m_BackGroundColor", m_BackGroundColor);
            AddColor(info, "WordItem.m_TextColor", m_TextColor);
            info.AddValue("WordItem.m_eDirection", m_eDirection);
            info.AddValue("WordItem.m_eTextTrimming", m_eTextTrimming);
            info.AddValue("WordItem.m_eTextWrapping", m_eTextWrapping);
            info.AddValue("WordItem.m_Font", m_Font);
            info.AddValue("WordItem.m_Text", m_Text);
        }

        public Color BackGroundColor
        {
            get { return m_BackGroundColor; }
            set { m_BackGroundColor = value; }
        }
        public eTextDirection Direction
        {
            get { return m_eDirection; }
            set { m_eDirection = value; }
        }
        public ppFont font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }
        public ppText text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
        public Color TextColor
        {
            get { return m_TextColor; }
            set { m_TextColor = value; }
        }
        public TextTrimming TextTrimming
        {
            get { return m_eTextTrimming; }
            set { m_eTextTrimming = value; }
        }
        public TextWrapping TextWrapping
        {
            get { return m_eTextWrapping; }
            set { m_eTextWrapping = value; }
        }
    }

    /// <summary>
    /// 列印模板的圖片項目
    /// </summary>
    [Serializable]
    public class ImageItem : Item, ISerializable
    {
        private uint m_uOpacity = 100;
        private ppImage m_Image = null;

        public ImageItem(int iZIndex, HorizontalAlignment HoriAlignment, VerticalAlignment VertiAlignment, Rect rect, uint uOpacity, ppBorder border, ppImage image)
            : base(iZIndex, HoriAlignment, VertiAlignment, rect, border)
        {
            m_uOpacity = uOpacity;
            m_Image = image;
        }

        protected ImageItem(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
            m_uOpacity = info.GetUInt32("ImageItem.m_uOpacity");
            m_Image = (ppImage)info.GetValue("ImageItem.m_Image", typeof(ppImage));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            base.GetObjectData(info, sc);
            info.AddValue("ImageItem.m_uOpacity", m_uOpacity);
            info.AddValue("ImageItem.m_Image", m_Image);
        }

        public ppImage image
        {
            get { return m_Image; }
            set { m_Image = value; }
        }
        public uint Opacity
        {
            get { return m_uOpacity; }
            set { m_uOpacity = value; }
        }
    }

    /// <summary>
    /// 項目或模型的框線
    /// </summary>
    [Serializable]
    public class ppBorder : ISerializable
    {
        private uint m_uThinkness = 0;
        private Color m_Color;

        public ppBorder(uint uThinkness, Color color)
        {
            m_uThinkness = uThinkness;
            m_Color = color;
        }

        protected ppBorder(SerializationInfo info, StreamingContext ctxt)
        {
            m_uThinkness = info.GetUInt32("ppBorder.m_uThinkness");
            m_Color = Item.GetColor(info, "ppBorder.m_Color");
        }

        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("ppBorder.m_uThinkness", m_uThinkness);
            Item.AddColor(info, "ppBorder.m_Color", m_Color);
        }

        public Color Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
        public uint Thinkness
        {
            get { return m_uThinkness; }
            set { m_uThinkness = value; }
        }
    }

    /// <summary>
    /// 設定值的可用範圍
    /// </summary>
    [Serializable]
    public class ppRange<T>
    {
        public T Maximum { get; set; }
        public T Minimum { get; set; }
    }
}
