using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media;
using MiriVio;

namespace WSAPrintTemplate
{
    /// <summary>
    /// 列印模板: 檔頭(版本、型態、各語系名稱)與紙張資料
    /// </summary>
    public class Template
    {
        private HeaderData m_HeaderData = null;
        private PaperData m_PaperData = null;

        public Template(HeaderData headerData, PaperData paperData)
        {
            m_HeaderData = headerData;
            m_PaperData = paperData;
        }

        public HeaderData GetHeaderData()
        {
            return m_HeaderData;
        }

        public PaperData Paper
        {
            get { return m_PaperData; }
            set { m_PaperData = value; }
        }

        public string GetTemplateNameByCharSet(WCUI_CharSet CharSet)
        {
            if (m_HeaderData == null || m_HeaderData.TemplateName == null) return null;
            TemplateName aName = m_HeaderData.TemplateName.Find(n => n.CharSet == CharSet);
            return aName == null ? null : aName.Name;
        }

        public void SetTemplateName(WCUI_CharSet CharSet, string strName)
        {
            if (m_HeaderData.TemplateName == null) m_HeaderData.TemplateName = new List<TemplateName>();
            TemplateName aName = m_HeaderData.TemplateName.Find(n => n.CharSet == CharSet);
            if (aName != null) aName.Name = strName;
            else m_HeaderData.TemplateName.Add(new TemplateName(CharSet, strName));
        }
    }

    /// <summary>
    /// 模板在某一語系的名稱
    /// </summary>
    [Serializable]
    public class TemplateName
    {
        public TemplateName(WCUI_CharSet CharSet, string strName)
        {
            this.CharSet = CharSet;
            Name = strName;
        }

        public WCUI_CharSet CharSet { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// 標籤型模板的單一標籤: 大小、框線與其上的項目
    /// </summary>
    [Serializable]
    public class ModelLabel : ISerializable
    {
        private uint m_uWidth = 0;
        private uint m_uHeight = 0;
        private ppBorder m_Border = null;
        private List<Item> m_LS_Items = null;

        public ModelLabel(uint uWidth, uint uHeight, List<Item> LS_Items, uint uBorderThinkness, Color BorderColor)
        {
            m_uWidth = uWidth;
            m_uHeight = uHeight;
            m_LS_Items = LS_Items ?? new List<Item>();
            m_Border = new ppBorder(uBorderThinkness, BorderColor);
        }

        protected ModelLabel(SerializationInfo info, StreamingContext ctxt)
        {
            m_uWidth = info.GetUInt32("ModelLabel.m_uWidth");
            m_uHeight = info.GetUInt32("ModelLabel.m_uHeight");
            m_Border = (ppBorder)info.GetValue("ModelLabel.m_Border", typeof(ppBorder));
            m_LS_Items = (List<Item>)info.GetValue("ModelLabel.m_LS_Items", typeof(List<Item>));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("ModelLabel.m_uWidth", m_uWidth);
            info.AddValue("ModelLabel.m_uHeight", m_uHeight);
            info.AddValue("ModelLabel.m_Border", m_Border);
            info.AddValue("ModelLabel.m_LS_Items", m_LS_Items);
        }

        /// <param name="bClone">true: 傳回項目的複本; false: 傳回項目本身</param>
        public List<Item> GetModelItems(bool bClone = false)
        {
            if (!bClone) return m_LS_Items;
            return m_LS_Items.ConvertAll(i => (Item)i.Clone());
        }

        public ppBorder Border
        {
            get { return m_Border; }
        }
        public uint Height
        {
            get { return m_uHeight; }
            set { m_uHeight = value; }
        }
        public uint Width
        {
            get { return m_uWidth; }
            set { m_uWidth = value; }
        }
    }

    /// <summary>
    /// 清單型模板的列: 標題列、內容列的高度、框線與各欄
    /// </summary>
    [Serializable]
    public class ModelList : ISerializable
    {
        private eShowTtitle m_eShowTitle = eShowTtitle.AllPage;
        private uint m_uTitleHeight = 0;
        private uint m_uContentHeight = 0;
        private ppBorder m_Border = null;
        private List<ListModelItem> m_LS_Items = null;

        public ModelList(eShowTtitle eShowTitle, uint uTitleHeight, uint uContentHeight, List<ListModelItem> LS_Items, uint uBorderThinkness, Color BorderColor)
        {
            m_eShowTitle = eShowTitle;
            m_uTitleHeight = uTitleHeight;
            m_uContentHeight = uContentHeight;
            m_LS_Items = LS_Items ?? new List<ListModelItem>();
            m_Border = new ppBorder(uBorderThinkness, BorderColor);
        }

        protected ModelList(SerializationInfo info, StreamingContext ctxt)
        {
            m_eShowTitle = (eShowTtitle)info.GetValue("ModelList.m_eShowTitle", typeof(eShowTtitle));
            m_uTitleHeight = info.GetUInt32("ModelList.m_uTitleHeight");
            m_uContentHeight = info.GetUInt32("ModelList.m_uContentHeight");
            m_Border = (ppBorder)info.GetValue("ModelList.m_Border", typeof(ppBorder));
            m_LS_Items = (List<ListModelItem>)info.GetValue("ModelList.m_LS_Items", typeof(List<ListModelItem>));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("ModelList.m_eShowTitle", m_eShowTitle);
            info.AddValue("ModelList.m_uTitleHeight", m_uTitleHeight);
            info.AddValue("ModelList.m_uContentHeight", m_uContentHeight);
            info.AddValue("ModelList.m_Border", m_Border);
            info.AddValue("ModelList.m_LS_Items", m_LS_Items);
        }

        /// <param name="bClone">true: 傳回各欄的複本; false: 傳回各欄本身</param>
        public List<ListModelItem> GetModelItems(bool bClone = false)
        {
            if (!bClone) return m_LS_Items;
            return m_LS_Items.ConvertAll(i => i.Clone());
        }

        public ppBorder Border
        {
            get { return m_Border; }
        }
        public uint ContentHeight
        {
            get { return m_uContentHeight; }
            set { m_uContentHeight = value; }
        }
        public eShowTtitle ShowTitle
        {
            get { return m_eShowTitle; }
            set { m_eShowTitle = value; }
        }
        public uint TitleHeight
        {
            get { return m_uTitleHeight; }
            set { m_uTitleHeight = value; }
        }
    }
}
