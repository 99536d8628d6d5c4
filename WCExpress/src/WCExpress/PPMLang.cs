/*
 * Maps recognition-language identifiers to MiriVio.WRECOG_CharSet codes and looks up display
 * strings for them. SetLang creates the RecogLang string source and fills the id-to-charset
 * dictionary. Until SetLang has run, GetRecogLangID returns 0 and GetRecogLangString returns an
 * empty string. The RecogLangString values 1 to 25, cast to int, are the dictionary keys, so
 * callers may pass either the cast enum or a stored integer.
 */
using System;
using System.Collections.Generic;

namespace WCExpress
{
    public class PPMLang
    {
		/// <summary>
		/// Created by SetLang; while it is null, GetRecogLangString returns an empty string.
		/// </summary>
		private RecogLang recogLang = null;

		/// <summary>
        /// IDS String
        /// </summary>
		public enum RecogLangString
		{
			IDS_RECOG_CHINESE = 1,
			IDS_RECOG_ENGLISH = 2,
		 	IDS_RECOG_GERMAN = 3,
		 	IDS_RECOG_FRENCH = 4,
		 	IDS_RECOG_ITALIAN = 5,
		 	IDS_RECOG_SPANISH = 6,
		 	IDS_RECOG_NORWEGIAN = 7,
		 	IDS_RECOG_HUNGARIAN = 8,
		 	IDS_RECOG_POLISH = 9,
		 	IDS_RECOG_SWEDISH = 10,
		 	IDS_RECOG_DANISH = 11,
		 	IDS_RECOG_FINNISH = 12,
		 	IDS_RECOG_DUTCH = 13,
		 	IDS_RECOG_TURKISH = 14,
		 	IDS_RECOG_RUSSIAN = 15,
		 	IDS_RECOG_PORTUGUESE = 16,
		 	IDS_RECOG_GREEK = 17,
		 	IDS_RECOG_SPANISH_MEXICO = 18,
		 	IDS_RECOG_PORTUGUESE_BRAZIL = 19,
		 	IDS_RECOG_CZECH = 20,
		 	IDS_RECOG_SLOVAK = 21,
		 	IDS_RECOG_JAPANESE = 22,
            IDS_RECOG_KOREAN = 23,
            IDS_RECOG_ARABIC = 24,
            /// <summary>
            /// A new language needs a member here and a matching Add in SetLang, otherwise
            /// GetRecogLangID returns 0 for it.
            /// </summary>
            IDS_RECOG_THAI = 25,
		};

        /// <summary>
        /// Keyed by the int value of a RecogLangString member; each value is a WRECOG_CharSet code
        /// narrowed to UInt16.
        /// </summary>
        private Dictionary<int, UInt16> m_RecogLangID = null;

        public UInt16 GetRecogLangID(int langID)
        {
            UInt16 uLangID = 0;
            if (m_RecogLangID != null)
            {
                // TryGetValue sets uLangID to 0 on a miss, so an unknown id such as 26 returns 0,
                // the same result as when SetLang has not run.
                m_RecogLangID.TryGetValue(langID, out uLangID);
                return uLangID;
            }
            return uLangID;
        }


		public string GetRecogLangString(RecogLangString langID)
		{
			if (recogLang != null) 
			{
				// The member's name, for example "IDS_RECOG_ENGLISH", is the lookup key rather
				// than its number, so renaming a member changes which string is found.
				return recogLang.GetStringByID (langID.ToString ());
			}
			return "";
         }
		public void SetLang() 
		{
			DebugWriter.WriteLog("[PPMLang]SetLang()...");

			// Replaced on every call, so each SetLang gets a fresh string source.
			recogLang = new RecogLang ();

			if (m_RecogLangID == null) 
			{
				m_RecogLangID = new Dictionary<int, ushort>();
			}
			// Clearing first lets SetLang run more than once, since Dictionary.Add throws on a key
			// that is already present.
			m_RecogLangID.Clear();
			// Chinese maps to the traditional charset; for example GetRecogLangID(1) returns that
			// code and GetRecogLangID(2) returns the English auto code.
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_CHINESE)),(UInt16) MiriVio.WRECOG_CharSet.PP_CHARSET_CHINESE_TRADITIONAL);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_ENGLISH)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_GERMAN)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_GERMAN_AUTO);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_FRENCH)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_FRENCH_AUTO);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_ITALIAN)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_ITALIAN_AUTO);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_SPANISH)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_SPANISH_AUTO);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_NORWEGIAN)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_NORWEGIAN_AUTO);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_HUNGARIAN)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_HUNGARIAN_AUTO);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_POLISH)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_POLISH_AUTO);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_SWEDISH)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_SWEDISH_AUTO);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_DANISH)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_DANISH_AUTO);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_FINNISH)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_FINNISH_AUTO);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_DUTCH)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_DUTCH_AUTO);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_TURKISH)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_TURKISH_AUTO);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_RUSSIAN)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_RUSSIAN);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_PORTUGUESE)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_PORTUGUESE_AUTO);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_GREEK)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_GREEK);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_SPANISH_MEXICO)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_SPANISH_MEXICO);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_PORTUGUESE_BRAZIL)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_PORTUGUESE_BRAZIL);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_CZECH)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_CZECH);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_SLOVAK)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_SLOVAK);
			m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_JAPANESE)),(UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_JAPANESE);
            m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_KOREAN)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_KOREAN);
            m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_ARABIC)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_ARABIC);
            m_RecogLangID.Add(((int)(RecogLangString.IDS_RECOG_THAI)), (UInt16)MiriVio.WRECOG_CharSet.PP_CHARSET_THAILAND);

            DebugWriter.WriteLog("[PPMLang]SetLang()...done");
        }
    }
}
