/*
 * Builds a lookup of recognition-language names for the current UI language, where each key is the
 * same IDS_RECOG_* ID it is translated from. The constructor fills the table once through
 * MLG_WCEXPRESS and writes log lines before and after. GetStringByID then reads entries from the
 * table. Unlike PartitialRecogLang, a lookup that misses returns null here, not "".
 */
using System.Collections.Generic;
using System.Windows;
namespace WCExpress
{
    public class RecogLang
    {
		private MLG_WCEXPRESS langConvertion = null;
		private Dictionary<string, string> m_LangStrings = null;
        /// <summary>
        /// Resolved from the application's resources when the instance is created, before the
        /// constructor body runs; FindResource throws if no "BindingObject" resource is found.
        /// </summary>
        private BindingObject g_BindingObj =
             (BindingObject)(System.Windows.Application.Current.FindResource("BindingObject"));

        public RecogLang() 
		{
			InitialString ();
		}

		/// <summary>
		/// A missing key returns null, because TryGetValue sets the out value to null on failure
		/// and nothing resets it. Callers that need "" must handle this themselves.
		/// </summary>
		public string GetStringByID(string strID)
		{
			string strValue = "";
			if (m_LangStrings != null) 
			{
                m_LangStrings.TryGetValue(strID, out strValue);
                   return strValue;
                
			}

            return strValue;
		}

		private void InitialString()
		{
            DebugWriter.WriteLog("[PPMLang]InitialString()...");

			if (m_LangStrings == null) 
			{
				m_LangStrings = new Dictionary<string,string> ();
			}

			if (m_LangStrings != null) 
			{
				// Uses the UI language current at construction, so the strings do not follow later
				// language changes.
				langConvertion = new MLG_WCEXPRESS (WMSystem.WSystem.GetSystem().UILang);

				// Clearing first keeps Add from throwing on duplicate keys if the table is filled
				// a second time.
				m_LangStrings.Clear ();
				m_LangStrings.Add ("IDS_RECOG_TURKISH",
                    langConvertion.GetStringByID("IDS_RECOG_TURKISH"));

				m_LangStrings.Add ("IDS_RECOG_CHINESE",
				        		langConvertion.GetStringByID("IDS_RECOG_CHINESE"));

				m_LangStrings.Add ("IDS_RECOG_DANISH", langConvertion.GetStringByID("IDS_RECOG_DANISH"));

				m_LangStrings.Add ("IDS_RECOG_JAPANESE", langConvertion.GetStringByID("IDS_RECOG_JAPANESE"));

				m_LangStrings.Add ("IDS_RECOG_HUNGARIAN", langConvertion.GetStringByID("IDS_RECOG_HUNGARIAN"));

				m_LangStrings.Add ("IDS_RECOG_SPANISH", langConvertion.GetStringByID("IDS_RECOG_SPANISH"));

				m_LangStrings.Add ("IDS_RECOG_SPANISH_MEXICO",
				        		langConvertion.GetStringByID("IDS_RECOG_SPANISH_MEXICO"));

				m_LangStrings.Add ("IDS_RECOG_GREEK",  langConvertion.GetStringByID("IDS_RECOG_GREEK"));

				m_LangStrings.Add ("IDS_RECOG_FRENCH", langConvertion.GetStringByID("IDS_RECOG_FRENCH"));

				m_LangStrings.Add ("IDS_RECOG_POLISH", langConvertion.GetStringByID("IDS_RECOG_POLISH"));

				m_LangStrings.Add ("IDS_RECOG_FINNISH",
				        		langConvertion.GetStringByID("IDS_RECOG_FINNISH"));

				m_LangStrings.Add ("IDS_RECOG_RUSSIAN", langConvertion.GetStringByID("IDS_RECOG_RUSSIAN"));

				m_LangStrings.Add ("IDS_RECOG_ENGLISH", langConvertion.GetStringByID("IDS_RECOG_ENGLISH"));

				m_LangStrings.Add ("IDS_RECOG_NORWEGIAN",
				        		langConvertion.GetStringByID("IDS_RECOG_NORWEGIAN"));

				m_LangStrings.Add ("IDS_RECOG_CZECH",
					langConvertion.GetStringByID("IDS_RECOG_CZECH"));

				m_LangStrings.Add ("IDS_RECOG_DUTCH", langConvertion.GetStringByID("IDS_RECOG_DUTCH"));

				m_LangStrings.Add ("IDS_RECOG_SLOVAK", langConvertion.GetStringByID("IDS_RECOG_SLOVAK"));

				m_LangStrings.Add ("IDS_RECOG_SWEDISH",
				        		langConvertion.GetStringByID("IDS_RECOG_SWEDISH"));

				m_LangStrings.Add ("IDS_RECOG_ITALIAN", langConvertion.GetStringByID("IDS_RECOG_ITALIAN"));

				m_LangStrings.Add ("IDS_RECOG_PORTUGUESE",
				        		langConvertion.GetStringByID("IDS_RECOG_PORTUGUESE"));

				m_LangStrings.Add ("IDS_RECOG_PORTUGUESE_BRAZIL",
				        		langConvertion.GetStringByID("IDS_RECOG_PORTUGUESE_BRAZIL"));

				m_LangStrings.Add ("IDS_RECOG_GERMAN", langConvertion.GetStringByID("IDS_RECOG_GERMAN"));
                // Each key is added once; a repeated key would make Dictionary.Add throw
                // ArgumentException.
                m_LangStrings.Add("IDS_RECOG_KOREAN", langConvertion.GetStringByID("IDS_RECOG_KOREAN"));
                m_LangStrings.Add("IDS_RECOG_ARABIC", langConvertion.GetStringByID("IDS_RECOG_ARABIC"));
                m_LangStrings.Add("IDS_RECOG_THAI", langConvertion.GetStringByID("IDS_RECOG_THAI"));
                
			}

            DebugWriter.WriteLog("[PPMLang]InitialString()...done");
		}
    }
}
