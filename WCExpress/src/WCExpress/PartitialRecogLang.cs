/*
 * Builds a table of display names for recognition languages in the current UI language, keyed by
 * IDS_PARTRECOG_* IDs. The constructor fills the table once by asking MLG_WCEXPRESS for
 * IDS_RECOG_* strings, and GetStringByID only reads from it. The three Chinese entries join a
 * language name with a region name; every other entry copies one looked-up string. The text is
 * fixed when the object is built, so a later change of UI language needs a new instance.
 */
using System.Collections.Generic;
using System.Windows;
using MiriVio;
namespace WCExpress
{
    public class PartitialRecogLang
    {
		/// <summary>
		/// Created for the UI language current at construction and used only while the table is
		/// filled.
		/// </summary>
		private MLG_WCEXPRESS langConvertion = null;
		/// <summary>
		/// Maps each IDS_PARTRECOG_* key to its display text; it is filled by InitialString and
		/// read by GetStringByID.
		/// </summary>
		private Dictionary<string, string> m_LangStrings = null;

        public PartitialRecogLang() 
		{
			InitialString ();
		}

		/// <summary>
		/// Returns "" for an unknown ID, because the failed TryGetValue sets strValue to null and
		/// the next line resets it. A null strID makes the dictionary throw ArgumentNullException.
		/// </summary>
		public string GetStringByID(string strID)
		{
			string strValue = "";
			if (m_LangStrings != null) 
			{
					if (!m_LangStrings.TryGetValue(strID, out strValue))
						strValue = "";
                   return strValue;
                
			}

            return strValue;
		}

		private void InitialString()
		{
			if (m_LangStrings == null) 
			{
				m_LangStrings = new Dictionary<string,string> ();
			}

			if (m_LangStrings != null) 
			{
                langConvertion = new MLG_WCEXPRESS(WMSystem.WSystem.GetSystem().UILang);

				// Clearing first lets InitialString run again without Dictionary.Add throwing on
				// keys that are already present.
				m_LangStrings.Clear ();

				// The value is built as language + "(" + region + ")"; if the two lookups return
				// "Chinese" and "China", the entry is "Chinese(China)".
				m_LangStrings.Add ("IDS_PARTRECOG_CHINESE_CHINA",
							langConvertion.GetStringByID("IDS_RECOG_CHINESE") + "(" +
							langConvertion.GetStringByID("IDS_COUNTRY_CHINA") + ")");
				
				m_LangStrings.Add ("IDS_PARTRECOG_CHINESE_TAIWAN",
				        		langConvertion.GetStringByID("IDS_RECOG_CHINESE") + "(" + langConvertion.GetStringByID("IDS_COUNTRY_TAIWAN") + ")");

				m_LangStrings.Add ("IDS_PARTRECOG_CHINESE_HK",
				        		langConvertion.GetStringByID("IDS_RECOG_CHINESE") + "(" + langConvertion.GetStringByID("IDS_COUNTRY_HK") + ")");

				m_LangStrings.Add ("IDS_PARTRECOG_DANISH",
				        		langConvertion.GetStringByID("IDS_RECOG_DANISH"));

				m_LangStrings.Add ("IDS_PARTRECOG_RUSSIAN",
				        		langConvertion.GetStringByID("IDS_RECOG_RUSSIAN"));

				m_LangStrings.Add ("IDS_PARTRECOG_HUNGARIAN",
				        		langConvertion.GetStringByID("IDS_RECOG_HUNGARIAN"));

				m_LangStrings.Add ("IDS_PARTRECOG_TURKISH",
				        		langConvertion.GetStringByID("IDS_RECOG_TURKISH"));

				m_LangStrings.Add ("IDS_PARTRECOG_GREEK",
				        		langConvertion.GetStringByID("IDS_RECOG_GREEK"));

				m_LangStrings.Add ("IDS_PARTRECOG_GERMAN",
					langConvertion.GetStringByID("IDS_RECOG_GERMAN"));

				m_LangStrings.Add ("IDS_PARTRECOG_NORWEGIAN",
				        		langConvertion.GetStringByID("IDS_RECOG_NORWEGIAN"));

				m_LangStrings.Add ("IDS_PARTRECOG_CZECH",
				        		langConvertion.GetStringByID("IDS_RECOG_CZECH"));


				m_LangStrings.Add ("IDS_PARTRECOG_SLOVAK",
				langConvertion.GetStringByID("IDS_RECOG_SLOVAK") );

				m_LangStrings.Add ("IDS_PARTRECOG_JAPANESE",
				        		langConvertion.GetStringByID("IDS_RECOG_JAPANESE"));

				m_LangStrings.Add ("IDS_PARTRECOG_FRENCH",
				        		langConvertion.GetStringByID("IDS_RECOG_FRENCH"));

				m_LangStrings.Add ("IDS_PARTRECOG_POLISH",
				        		langConvertion.GetStringByID("IDS_RECOG_POLISH"));

				m_LangStrings.Add ("IDS_PARTRECOG_SWEDISH",
				        		langConvertion.GetStringByID("IDS_RECOG_SWEDISH"));

				m_LangStrings.Add ("IDS_PARTRECOG_ITALIAN",
				        		langConvertion.GetStringByID("IDS_RECOG_ITALIAN"));

				m_LangStrings.Add ("IDS_PARTRECOG_FINNISH",
				        		langConvertion.GetStringByID("IDS_RECOG_FINNISH"));

				m_LangStrings.Add ("IDS_PARTRECOG_ENGLISH",
				        		langConvertion.GetStringByID("IDS_RECOG_ENGLISH"));

				m_LangStrings.Add ("IDS_PARTRECOG_DUTCH",
					langConvertion.GetStringByID("IDS_RECOG_DUTCH"));

				m_LangStrings.Add ("IDS_PARTRECOG_PORTUGUESE",
				        		langConvertion.GetStringByID("IDS_RECOG_PORTUGUESE") );

				m_LangStrings.Add ("IDS_PARTRECOG_PORTUGUESE_BRAZIL",
				        		langConvertion.GetStringByID("IDS_RECOG_PORTUGUESE_BRAZIL") );

				m_LangStrings.Add ("IDS_PARTRECOG_SPANISH",
				        		langConvertion.GetStringByID("IDS_RECOG_SPANISH"));

				m_LangStrings.Add ("IDS_PARTRECOG_SPANISH_MEXICO",
				        		langConvertion.GetStringByID("IDS_RECOG_SPANISH_MEXICO"));

                // Every key is added once only, since Add throws on a duplicate; these keys match
                // the RecogLangStr names in PPRecogLang.
                m_LangStrings.Add("IDS_PARTRECOG_KOREAN",
                                langConvertion.GetStringByID("IDS_RECOG_KOREAN"));
                m_LangStrings.Add("IDS_PARTRECOG_ARABIC",
                                langConvertion.GetStringByID("IDS_RECOG_ARABIC"));
                m_LangStrings.Add("IDS_PARTRECOG_THAI",
                                langConvertion.GetStringByID("IDS_RECOG_THAI"));
			}
		}
    }
}
