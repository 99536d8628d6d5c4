/*
 * Wraps four exports of the native BaiduEngine.dll behind an instance that keeps the service id
 * they share. Init must run first, because PPBD_Initial writes the id into m_dwServiceId. While
 * that id is still 0, Translate, FreeText and Uninit return 0 without calling native code. A
 * translation comes back as a native string pointer, and FreeText hands that pointer back to the
 * DLL together with the same id.
 */
using System;
using System.Runtime.InteropServices;

namespace WSBSystem
{
    public class BaiduTranslation
    {
        /// <summary>
        /// Engine language codes, which callers pass as the integer iSrcLang and iDestLang. They
        /// are numbered differently from the GoogleTranslation constants: English is 10 here and 13
        /// there.
        /// </summary>
        public enum LangList : int
        {
	        BAIDU_ARA = 0,
	        BAIDU_DE  = 1,
	        BAIDU_RU  = 2,
	        BAIDU_FRA = 3,
	        BAIDU_KOR = 4,
	        BAIDU_PT  = 5,
	        BAIDU_JP  = 6,
	        BAIDU_TH  = 7,
	        BAIDU_SPA = 8,
	        BAIDU_IT  = 9,
	        BAIDU_EN  = 10,
	        BAIDU_ZH  = 11 
        }

        public enum errStatus : int
        {
            WR_E_NEEDRESOURCE = 1,
            WR_E_NETWORKFAIL = 2,
            WR_E_NOTSUPPORT = 3
        }

        const string foldername = "";
        const string BaiduEngine_Path = "BaiduEngine.dll";

        [DllImport(BaiduEngine_Path, EntryPoint = "PPBD_Initial")]
        public static extern int  PPBD_Initial(ref uint pdwServiceID);

        [DllImport(BaiduEngine_Path, EntryPoint = "PPBD_Translate", CharSet = CharSet.Unicode)]
        public static extern int PPBD_Translate(
	        uint        dwServiceID,
	        int  iSrcLang,
	        int  iDstLang,
	        string      strSrcText,
	        ref IntPtr  pwszResultText
	        );       

        [DllImport(BaiduEngine_Path, EntryPoint = "PPBD_FreeMemory")]
        public static extern int PPBD_FreeMemory(uint dwServiceID, IntPtr pText);

        [DllImport(BaiduEngine_Path, EntryPoint = "PPBD_Uninitial")]
        public static extern int PPBD_Uninitial(uint dwServiceID);

        /// <summary>
        /// Zero means not initialised; every wrapper except Init checks this value.
        /// </summary>
        private uint m_dwServiceId = 0;

        public BaiduTranslation()
        {

        }

        public bool Init()
        {
            bool ret = false;

            int showDlg = PPBD_Initial(ref m_dwServiceId);

            // Init reports success only for a return value of exactly 1, but the other wrappers
            // check only the id and ignore this result.
            if (showDlg == 1)
            {
                ret = true;
            }
            return ret;
        }

        public int Translate(int iSrcLang, int iDestLang, string strSrcText, ref IntPtr pwszResultText)
        {
            int ret = 0;
            if (m_dwServiceId == 0)
            {
                return ret;
            }            
            ret = PPBD_Translate(m_dwServiceId, iSrcLang, iDestLang, strSrcText, ref pwszResultText);
            return ret;
        }

        public int FreeText(IntPtr pwszResultText)
        {
            int ret = 0;
            if (m_dwServiceId == 0)
            {
                return ret;
            }
            ret = PPBD_FreeMemory(m_dwServiceId, pwszResultText);
            return ret; 
        }

        /// <summary>
        /// Uninit leaves m_dwServiceId unchanged, so any later call still reaches the DLL with the
        /// old id.
        /// </summary>
        public int Uninit()
        {
            int ret = 0;
            if (m_dwServiceId == 0)
            {
                return ret;
            }

            ret = PPBD_Uninitial(m_dwServiceId);
            return ret;
        }
    }
}
