/*
 * Looks up localized UI strings through MLGDLL, loading a message file from a fixed folder and
 * switching the active language. Initial must be called before GetUIString, which otherwise has no
 * MLGDLL instance. The last file name and language are cached so repeated lookups skip reloading,
 * and every lookup fills one shared buffer.
 */
using System.Text;
using WSBUtility;
using WSBGlobal;

namespace WSBSystem
{
    public class WSMLangUIstr
    {
        private MLGDLL mlgDll;
        private string m_csMsgFolder;
        private EnviObj m_EnviObj;
        /// <summary>
        /// Starts at 0, so a first call with language 0 never calls SetActLang.
        /// </summary>
        uint lLastLangu = 0;
        string strLastMsgFile;
        /// <summary>
        /// Capacity and maximum are both 2048 characters, and every lookup reuses this buffer.
        /// </summary>
        StringBuilder m_strBuild = new StringBuilder(2048, 2048);


        public WSMLangUIstr(string csMsgFolder, EnviObj enviObj)
        {
            m_EnviObj = enviObj;
            m_csMsgFolder = csMsgFolder;
        }
        public bool Initial()
        {
            mlgDll = new MLGDLL(m_EnviObj);
            return mlgDll.InitMLG();
        }


        /// <summary>
        /// Releases the MLGDLL session when the object is finalized, but only if Initial created
        /// one.
        /// </summary>
        ~WSMLangUIstr()

        {
            if (mlgDll != null)
                mlgDll.UninitMLG();
        }
        /// <summary>
        /// Get language string by ID.
        /// </summary>
        public string GetUIString(string strFileName, int nID, uint dwLang)
        {
            string strMsgFile = m_csMsgFolder + strFileName;
            m_strBuild.Clear(); 
            if (strFileName != strLastMsgFile)
            {
                if (!mlgDll.SetMLGFile(strMsgFile))
                {
                    WSLog.WriteLog(m_EnviObj, "WSBGlobal", LOG_LEVEL.ERROR, "WSMLangUIstr.GetUIString.SetMLGFile = false");
                    return "";
                }
            }
            // Recorded only after a successful load, so a failed SetMLGFile is retried on the next
            // call.
            strLastMsgFile = strFileName;

            if (lLastLangu != dwLang)
            {
                if (!mlgDll.SetActLang(dwLang))
                {
                    WSLog.WriteLog(m_EnviObj, "WSBGlobal", LOG_LEVEL.ERROR, "WSMLangUIstr.GetUIString.SetActLang = false");
                    return "";
                }
            }
            lLastLangu = dwLang;

            // The size passed is 4096, twice the 2048-character capacity. On failure the method
            // logs and returns "", just as the earlier steps do.
            if (!mlgDll.GetString(nID, m_strBuild, m_strBuild.Capacity * 2))
            {
                WSLog.WriteLog(m_EnviObj, "WSBGlobal", LOG_LEVEL.ERROR, "WSMLangUIstr.GetUIString.GetString = false");
                return "";
            }

            // The string is copied out before the next call clears the shared buffer.
            return m_strBuild.ToString();
        }


    }
}
