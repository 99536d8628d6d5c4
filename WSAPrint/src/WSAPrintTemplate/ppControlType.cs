/*
 * Serializable settings for print template items: a font, an image with its source and format, and
 * a text item with its source field. Each class implements ISerializable with a constructor and a
 * GetObjectData that must use the same keys. ppFont stores style, family and weight as their
 * ToString text and folds its text decorations into one comma-separated string, parsing all of
 * them back into WPF values on load. ppImage and ppText store their fields directly.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;


using MiriVio;

namespace WSAPrintTemplate
{
	using WCData = Dictionary<Object, WSBinField>;

	/// <summary>
	/// Font settings kept as WPF types in memory but written out as plain strings and a double, so
	/// loading rebuilds the WPF values from text.
	/// </summary>
	[Serializable]
	public class ppFont : ISerializable
	{
		private FontFamily		        m_FontFamily = null;
		private FontStyle		m_FontStyle;
		private	FontWeight		m_FontWeight;
		private	double					m_dTextFontSize;
		private TextDecorationCollection		m_aTextTextDecorate;


		public ppFont(SerializationInfo info, StreamingContext ctxt)
		{
			m_FontStyle = new FontStyle(); 
			string cStyle = (string)info.GetValue("ppFont.m_FontStyle", typeof(String));
			// Only "Regular", "Italic" and "Oblique" are recognized; any other text leaves the
			// value from new FontStyle().
			switch(cStyle)
			{
			case "Regular":
				m_FontStyle = FontStyles.Normal;
				break;
			case "Italic":
				m_FontStyle = FontStyles.Italic;
				break;
			case "Oblique":
				m_FontStyle = FontStyles.Oblique;
				break;
			}
			m_FontFamily = new FontFamily((string)info.GetValue("ppFont.m_FontFamily", typeof(String)));
			string cWeight = (string)info.GetValue("ppFont.m_FontWeight", typeof(String));
			// Names match FontWeight.ToString output; for example "SemiBold" gives
			// FontWeights.SemiBold, and an unknown name falls back to Normal.
			switch(cWeight)
			{
			case "Black":
				m_FontWeight = FontWeights.Black;
				break;
			case "Bold":
				m_FontWeight = FontWeights.Bold;
				break;
			case "DemiBold":
				m_FontWeight = FontWeights.DemiBold;
				break;
			case "ExtraBlack":
				m_FontWeight = FontWeights.ExtraBlack;
				break;
			case "ExtraBold":
				m_FontWeight = FontWeights.ExtraBold;
				break;
			case "ExtraLight":
				m_FontWeight = FontWeights.ExtraLight;
				break;
			case "Heavy":
				m_FontWeight = FontWeights.Heavy;
				break;
			case "Light":
				m_FontWeight = FontWeights.Light;
				break;
			case "Medium":
				m_FontWeight = FontWeights.Medium;
				break;
			case "Normal":
				m_FontWeight = FontWeights.Normal;
				break;
			case "Regular":
				m_FontWeight = FontWeights.Regular;
				break;
			case "SemiBold":
				m_FontWeight = FontWeights.SemiBold;
				break;
			case "Thin":
				m_FontWeight = FontWeights.Thin;
				break;
			case "UltraBlack":
				m_FontWeight = FontWeights.UltraBlack;
				break;
			case "UltraBold":
				m_FontWeight = FontWeights.UltraBold;
				break;
			case "UltraLight":
				m_FontWeight = FontWeights.UltraLight;
				break;
			default:
				m_FontWeight = FontWeights.Normal;
				break;
			}
			m_dTextFontSize = (Double)info.GetValue("ppFont.m_dTextFontSize", typeof(Double));
			// Same key GetObjectData writes; a null or empty string means no decorations.
			string cursor= (string)info.GetValue("WordItem.m_aTextTextDecorateString", typeof(String));
			if(string.IsNullOrEmpty(cursor))
			{
				m_aTextTextDecorate=null;
			}
			else
			{
				m_aTextTextDecorate=null;
				// Example: "Underline,Strikethrough" first keeps the Underline collection itself,
				// then clones it and adds the Strikethrough decoration, giving two entries.
				// Unknown parts are skipped, so input with no known name leaves the field null.
				foreach(string cPart in cursor.Split(','))
				{
					TextDecorationCollection aPart = null;
					if(cPart=="Baseline")
						aPart = TextDecorations.Baseline;
					else if(cPart=="OverLine")
						aPart = TextDecorations.OverLine;
					else if(cPart=="Strikethrough")
						aPart = TextDecorations.Strikethrough;
					else if(cPart=="Underline")
						aPart = TextDecorations.Underline;
					if(aPart==null)
						continue;
					if(m_aTextTextDecorate==null)
					{
						m_aTextTextDecorate = aPart;
					}
					else
					{
						// The shared TextDecorations collections are frozen, so adding to one of
						// them directly would throw; the clone is modifiable.
						m_aTextTextDecorate = m_aTextTextDecorate.Clone();
						foreach(TextDecoration dec in aPart)
							m_aTextTextDecorate.Add(dec);
					}
				}
			}
		}

		private static string AppendDecorate(string cursor, string name)
		{
			// For example (null, "Underline") gives "Underline", and ("Underline", "Baseline")
			// gives "Underline,Baseline".
			return string.IsNullOrEmpty(cursor) ? name : cursor + "," + name;
		}
		
		public void GetObjectData(SerializationInfo info, StreamingContext sc)
		{
			info.AddValue("ppFont.m_FontStyle", m_FontStyle.ToString());
			// m_FontFamily must be set before serializing, otherwise ToString throws; the
			// parameterless constructor leaves it null.
			info.AddValue("ppFont.m_FontFamily", m_FontFamily.ToString());
			info.AddValue("ppFont.m_FontWeight", m_FontWeight.ToString());
			info.AddValue("ppFont.m_dTextFontSize", m_dTextFontSize);
			string cursor=null;
			if(m_aTextTextDecorate==null)
			{
				cursor=null;
			}
			else
			{
				// Each decoration is named by its Location, so the string lists one name per
				// decoration in collection order; a null or empty collection writes null.
				for(int i=0;i<m_aTextTextDecorate.Count;i++)
				{
					if (m_aTextTextDecorate[i].Location.ToString() == "Baseline")
					{
						cursor=AppendDecorate(cursor, "Baseline");
					}
					else if(m_aTextTextDecorate[i].Location.ToString() == "OverLine")
					{	
						cursor=AppendDecorate(cursor, "OverLine");
					}
					else if(m_aTextTextDecorate[i].Location.ToString() == "Strikethrough")
					{
						cursor=AppendDecorate(cursor, "Strikethrough");
					}
					else if (m_aTextTextDecorate[i].Location.ToString() == "Underline")
					{
						cursor=AppendDecorate(cursor, "Underline");
					}
					else
					{
						// An unrecognized location adds no name and only turns a null string into
						// an empty one, which loads back as no decorations.
						cursor =cursor ?? string.Empty ;
					}
				}
			}
			info.AddValue("WordItem.m_aTextTextDecorateString", cursor);
		}


        public ppFont()
        {
        }

		public ppFont(FontFamily TextFontFamily, FontStyle TextFontStyle, double dTextFontSize, FontWeight TextFontWeight, TextDecorationCollection aTextTextDecorate)
		{
			m_dTextFontSize = dTextFontSize;
			m_FontFamily = TextFontFamily;
			m_FontStyle = TextFontStyle;
			m_FontWeight = TextFontWeight;
			m_aTextTextDecorate = aTextTextDecorate;
		}

		public FontFamily		FontFamily
		{
			get
			{
				return m_FontFamily;
			}
			set
			{
				m_FontFamily = value;
			}
		}
		public double	FontSize
		{
			get
			{
				return m_dTextFontSize;
			}
			set
			{
				m_dTextFontSize = value;
			}
		}
		public FontStyle		FontStyle
		{
			get
			{
				return m_FontStyle;
			}
			set
			{
				m_FontStyle = value;
			}
		}
		public FontWeight		FontWeight
		{
			get
			{
				return m_FontWeight;
			}
			set
			{
				m_FontWeight = value;
			}
		}
		public TextDecorationCollection 			TextDecorationCollection
		{
			get
			{
				return m_aTextTextDecorate;
			}
			set
			{
				m_aTextTextDecorate = value;
			}
		}
	}

	/// <summary>
	/// Image item settings; the SerializationInfo constructor reads back the five keys
	/// GetObjectData writes, each typed as the field it fills.
	/// </summary>
	[Serializable]
    public class ppImage : ISerializable
    {
        private eItemSrc m_eSrc = eItemSrc.Custom;
        private WCFieldID m_uFieldID = 0;                    //Src Desc Field ID
        private uint m_uSize = 0;							//目标Image控件的宽度或者高度
        private byte[] m_Buff = null;						//图象缓冲区
        private eImageFormat m_eFormate = eImageFormat.JPG;	//图象格式

        public ppImage(SerializationInfo info, StreamingContext ctxt)
        {
            m_eSrc = (eItemSrc)info.GetValue("ppImage.m_eSrc", typeof(eItemSrc));
            m_uFieldID = (WCFieldID)info.GetValue("ppImage.m_uFieldID", typeof(WCFieldID));
            m_uSize = (uint)info.GetValue("ppImage.m_uSize", typeof(uint));
            m_Buff = (byte[])info.GetValue("ppImage.m_Buff", typeof(byte[]));
            m_eFormate = (eImageFormat)info.GetValue("ppImage.m_eFormate", typeof(eImageFormat));
        }
        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("ppImage.m_eSrc", m_eSrc);
            info.AddValue("ppImage.m_uFieldID", m_uFieldID);
            info.AddValue("ppImage.m_uSize", m_uSize);
            info.AddValue("ppImage.m_Buff", m_Buff);
            info.AddValue("ppImage.m_eFormate", m_eFormate);
        }

        public ppImage()
        {
        }
        public ppImage(eItemSrc eaItemSrc, WCFieldID uFieldID, uint uSize, eImageFormat eFormate, byte[] Buff)
        {
            m_eSrc = eaItemSrc;
            m_uFieldID = uFieldID;
            m_uSize = uSize;
            // The array reference is stored, not copied, so later changes to the caller's buffer
            // show through Buff.
            m_Buff = Buff;
            m_eFormate = eFormate;
        }

        public byte[] Buff
        {
            get { return m_Buff; }
            set { m_Buff = value; }
        }
        public WCFieldID FieldID
        {
            get { return m_uFieldID; }
            set { m_uFieldID = value; }
        }
        public eImageFormat Format
        {
            get { return m_eFormate; }
            set { m_eFormate = value; }
        }
        public uint Size
        {
            get { return m_uSize; }
            set { m_uSize = value; }
        }
        public eItemSrc Src
        {
            get { return m_eSrc; }
            set { m_eSrc = value; }
        }
    }
	
	/// <summary>
	/// Text item holding either literal content or a field reference. Serialization covers four
	/// fields and leaves out wsb, which every constructor, the deserializing one included, sets to
	/// a fresh WSBinField.
	/// </summary>
	[Serializable]
	public class ppText : ISerializable
	{
		private WSBinField.SERIALTYPE m_eBFieldIDType = 0;
		private eItemSrc		m_eSrc = eItemSrc.Custom;
		private string			m_strContent = "";
		private WCFieldID		m_eFieldID = 0;
		private WSBinField wsb = new WSBinField ();


		public ppText(SerializationInfo info, StreamingContext ctxt)
		{
			m_eSrc = (eItemSrc)info.GetValue("ppText.m_eSrc", typeof(eItemSrc));
			m_eFieldID = (WCFieldID)info.GetValue("ppText.m_eFieldID", typeof(WCFieldID));
			m_strContent = (string)info.GetValue("ppText.m_strContent", typeof(string));
			m_eBFieldIDType = (WSBinField.SERIALTYPE)info.GetValue("ppText.m_eBFieldIDType", typeof(WSBinField.SERIALTYPE));
		}

		public void GetObjectData(SerializationInfo info, StreamingContext sc)
		{
			info.AddValue("ppText.m_eSrc", m_eSrc);
			info.AddValue("ppText.m_eFieldID", m_eFieldID);
			info.AddValue("ppText.m_strContent", m_strContent);
			info.AddValue("ppText.m_eBFieldIDType", m_eBFieldIDType);
		}

        public ppText()
        {
        }
		/// <summary>
		/// The last parameter defaults to 0, the same value the field starts with in the other
		/// constructors.
		/// </summary>
		public ppText(eItemSrc eaItemSrc, WCFieldID eFieldID, string strContent, WSBinField.SERIALTYPE eBFieldIDType = 0)
		{
			m_eSrc = eaItemSrc;
			m_eFieldID = eFieldID;
			m_strContent = strContent;
			m_eBFieldIDType = eBFieldIDType;
		}

		public WSBinField.SERIALTYPE BFieldIDType
		{
			get { return m_eBFieldIDType; }
			set { m_eBFieldIDType = value; }
		}

		public string Content
		{
			get { return m_strContent; }
			set { m_strContent = value; }
		}


		public WCFieldID FieldID
		{
			get { return m_eFieldID; }
			set { m_eFieldID = value; }
		}

		public eItemSrc Src
		{
			get { return m_eSrc; }
			set { m_eSrc = value; }
		}
	}
}
