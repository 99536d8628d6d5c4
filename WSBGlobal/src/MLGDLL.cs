/*
 * Wraps the functions imported from PPMlangCS.DLL behind instance methods that return bool.
 * InitMLG must run first: it obtains the handle kept in m_tlsID, which every other call passes
 * back to the DLL, and UninitMLG releases it and resets it to 0. Each wrapper treats a native
 * return of exactly 1 as success and any other value as failure. Exceptions from a call, such as a
 * missing DLL or entry point, are caught, logged through WSLog with m_EnviObj, and reported as
 * false.
 */
using System;
using System.Runtime.InteropServices; //this is requred to call the DLL
using System.Text;
using WSBUtility;

namespace WSBGlobal
{
    public class MLGDLL
    {
        //Define Functions of the PPMlangCS.DLL
        uint m_tlsID;
        EnviObj m_EnviObj;

        public MLGDLL(EnviObj enviObj)
        {
            m_EnviObj = enviObj;
        }

        [DllImport("PPMlangCS.DLL")]
        private static extern uint InitializePPMlagTls();

        [DllImport("PPMlangCS.DLL")]
        private static extern void UnInitializePPMlagTls(uint dwTlsID);

        [DllImport("PPMlangCS.DLL", CharSet = CharSet.Unicode)]
        private static extern uint GetLanguageStringW(uint dwTlsID,
                                  int nID, StringBuilder bufferRetStr,
                                  int buffSize);

        [DllImport("PPMlangCS.DLL", CharSet = CharSet.Unicode)]
        private static extern uint SetMLGFile(uint dwTlsID, string unicodeFileName);

        [DllImport("PPMlangCS.DLL")]
        private static extern uint SetActiveLanguage(uint dwTlsID, uint dwLangID);

        [DllImport("PPMlangCS.DLL", CharSet = CharSet.Unicode)]
        private static extern uint SetInitPPMlagIniFileW(uint dwTlsID, string unicodeFileName);

        public bool InitMLG()
        {
            try
            {
                m_tlsID = InitializePPMlagTls();
            }
            catch (Exception ex)
            {
                WSLog.WriteLog(m_EnviObj, "WSBGlobal", LOG_LEVEL.ERROR, "[PPMLang]InitMLG()... Error: " + ex.Message);
                return false;
            }

            return true;
        }

        public bool UninitMLG()
        {
            try
            {
                // Called with whatever m_tlsID holds, which is 0 if InitMLG never succeeded.
                UnInitializePPMlagTls(m_tlsID);
                m_tlsID = 0;
                return true;
            }
            catch (Exception ex)
            {
                WSLog.WriteLog(m_EnviObj, "WSBGlobal", LOG_LEVEL.ERROR, "[PPMLang]UninitMLG()... Error: " + ex.Message);
                return false;
            }
        }

        public bool SetIniFileName(string fileName)
        {
            try
            {
                if (SetInitPPMlagIniFileW(m_tlsID, fileName) == 1)
                {
                    return true;
                }
                else return false;
            }
            catch (Exception ex)
            {
                WSLog.WriteLog(m_EnviObj, "WSBGlobal", LOG_LEVEL.ERROR, "[PPMLang]SetIniFileName()... Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// This public overload differs from the private extern of the same name by its parameter
        /// list, so the call inside resolves to the extern with the stored handle added in front.
        /// </summary>
        public bool SetMLGFile(string mlgFile)
        {
            try
            {
                if (SetMLGFile(m_tlsID, mlgFile) == 1)
                {
                    return true;
                }
                else return false;
            }
            catch (Exception ex)
            {
                WSLog.WriteLog(m_EnviObj, "WSBGlobal", LOG_LEVEL.ERROR, "[PPMLang]SetMLGFile()... Error: " + ex.Message);
                return false;
            }
        }

        public bool SetActLang(uint dwLangID)
        {
            try
            {
                if (SetActiveLanguage(m_tlsID, dwLangID) == 1)
                {
                    return true;
                }
                else return false;
            }
            catch (Exception ex)
            {
                WSLog.WriteLog(m_EnviObj, "WSBGlobal", LOG_LEVEL.ERROR, "[PPMLang]SetActLang()... Error: " + ex.Message);
                return false;
            }
        }

        //this function operates StringBuilder type
        public bool GetString(int nID, StringBuilder bufferRetStr, int buffSize)
        {
            // The builder is marshaled as a writable UTF-16 buffer that the DLL fills for string
            // nID. buffSize is passed to the DLL unchanged.
            try
            {
                if (GetLanguageStringW(m_tlsID, nID, bufferRetStr, buffSize) == 1)
                {
                    return true;
                }
                else return false;
            }
            catch (Exception ex)
            {
                WSLog.WriteLog(m_EnviObj, "WSBGlobal", LOG_LEVEL.ERROR, "[PPMLang]GetString()... Error: " + ex.Message);
                return false;
            }
        }
    }
}
