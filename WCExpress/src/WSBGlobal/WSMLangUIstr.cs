/*
 * Fetches localized UI strings by message file, numeric ID and language through an MLGDLL
 * instance. Initial must succeed before GetUIString, which reloads the message file and switches
 * language only when they differ from the previous call, and the finalizer releases the instance.
 */
using System;
using System.Text;

namespace WSBGlobal
{
    public class WSMLangUIstr
    {
        private MLGDLL mlgDll;
        private string strLastMsgFile;
        private uint lLastLangu;

        private WSBUtility.EnviObj m_EnviObj;

        public WSMLangUIstr(WSBUtility.EnviObj enviObj)
        {
            m_EnviObj = enviObj;
        }

        public bool Initial()
        {
            mlgDll = new MLGDLL(m_EnviObj);
            return mlgDll.InitMLG();
        }

        ~WSMLangUIstr()
        {
            if (mlgDll != null)
                mlgDll.UninitMLG();
        }

        /// <summary>
        /// Looks up files in the Msg folder one level above the application base directory. Any
        /// failed step logs and returns an empty string, and the cached file and language are
        /// updated only after their step succeeds, so a failed switch is retried on the next call.
        /// </summary>
        public string GetUIString(string strFileName, int nID, uint dwLang)
        {
            //在Desktop執行
            string m_csMsgFolder = System.AppDomain.CurrentDomain.BaseDirectory + "..\\Msg\\";


            System.Text.StringBuilder m_strBuild = new System.Text.StringBuilder(2048, 2048);  //	should be initial size

            string strBuf = m_csMsgFolder + strFileName;
            m_strBuild.Clear();

            if (strFileName != strLastMsgFile)
            {
                if (!mlgDll.SetMLGFile(strBuf))
                {
                    WCExpress.DebugWriter.WriteLog("[WSBGlobal]GetUIString()... Error: WSMLangUIstr.GetUIString.SetMLGFile = false");
                    return ("");
                }
            }

            strLastMsgFile = strFileName;

            // lLastLangu starts at 0, so a first call with language 0 skips SetActLang.
            if (lLastLangu != dwLang)
            {
                if (!mlgDll.SetActLang(dwLang))
                {
                    WCExpress.DebugWriter.WriteLog("[WSBGlobal]GetUIString()... Error: WSMLangUIstr.GetUIString.SetActLang = false");
                    return ("");
                }
            }

            lLastLangu = dwLang;

            // The builder is fixed at 2048 characters, and the size passed is twice its capacity,
            // 4096.
            if (!mlgDll.GetString(nID, m_strBuild, m_strBuild.Capacity * 2))
            {
                WCExpress.DebugWriter.WriteLog("[WSBGlobal]GetUIString()... Error: WSMLangUIstr.GetUIString.GetString = false");
                return ("");
            }
            return (m_strBuild.ToString());
        }
    }
}
