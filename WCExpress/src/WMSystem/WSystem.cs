using System.Windows;
using WSBScan;
using MiriVio;
using WSBGlobal;
using System.Drawing;
using WCExpress;
using System.Collections.Generic;
using WSBUtility;

namespace WMSystem
{

    public class WSystem
    {
        public enum ER_InitSys : int
        {
            ER_IS_SUCESS = 0,
            ER_IS_OBJECT_INFO_INITFAIL,
            ER_IS_SCANPRODUCT_NOT_SUPPORT,
            ER_IS_SCAN_INITFAIL,
            ER_IS_PROJECT_INIT_FAIL,
            ER_IS_KERNEL_INIT_FAIL,
            ER_IS_KERNEL_SERIAL_FAIL,
            ER_IS_PROJECT_CANOT_CRATEED,
            ER_IS_PROJECT_READ_ONLY,
            ER_IS_PROJECT_CANNT_OPEND,
            ER_IS_PROJECT_CREATE_EXIST_ERROR,
            ER_IS_EXIT,
            ER_IS_DB_NEEDPASSWORD,
        }

        #region Public

        /// <summary>
        /// 提供支援查詢多國語系字串
        /// </summary>
        /// <param name="strMsgFile">對應的檔名</param>
        /// <param name="uID">對應的ID對</param>
        /// <param name="wCharset">對應的語系</param>
        /// <returns></returns>
        public string GetUIString(string strMsgFile, int uID, WCUI_CharSet wCharset)
        {
            if (m_Mlang != null)
            {
                string strTemp = m_Mlang.GetUIString(strMsgFile, uID, (ushort)wCharset);
                if (!string.IsNullOrEmpty(strTemp))
                {
                    return strTemp.Replace("\\r\\n", "\r\n");
                }
                else
                {
                    return strTemp;
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 設定類別的敘述
        /// </summary>
        /// <param name="rSystem"></param>
        public static void SetSystem(ref WSystem rSystem)
        {
            m_System = rSystem;
        }

        /// <summary>
        /// 取得類別的敘述
        /// </summary>
        /// <returns></returns>
        public static WSystem GetSystem()
        {
            return m_System;
        }

        /// <summary>
        /// 取得WScan的實體
        /// </summary>
        /// <returns></returns>
        public WSScan GetScan()
        {
            if (m_WScan == null)
            {
                m_WScan = new WSScan();
            }
            return m_WScan;
        }

        /// <summary>
        /// 取得Kernel的實體
        /// </summary>
        /// <returns></returns>
        public WSKernel GetKernel()
        {
            return m_WKernel;
        }

        public WSEvent GetEvent()
        {
            return m_Event;
        }

        /// <summary>
        /// 取得全域物件的實體
        /// </summary>
        /// <returns></returns>
        public WCGlobalObject GetGlobalObj()
        {
            return m_GlobalObj;
        }

        /// <summary>
        /// 設定主UI的實體
        /// </summary>
        /// <returns></returns>
        public void SetMainWnd(Window wMainWnd)
        {
            m_MainWnd = wMainWnd;
        }

        /// <summary>
        /// 取得主UI的實體
        /// </summary>
        /// <returns></returns>
        public Window GetMainWnd(Window wMainWnd)
        {
            return m_MainWnd as Window;
        }

        public WSCard RecogedCard
        {
            get
            {
                return m_RecogCard;
            }
            set
            {
                m_RecogCard = value;
            }
        }

        public string UILang
        {
            get
            {
                return m_UILang;
            }
            set
            {
                m_UILang = value;
            }
        }

        public void Initial(System.IntPtr hWnd)
        {
            DebugWriter.WriteLog("[WMSystem]Initial()...");

            if (m_EnviObj == null)
            {
                m_EnviObj = new EnviObj();
                m_EnviObj.ProgramPath = System.AppDomain.CurrentDomain.BaseDirectory + "..\\Bin\\";
                m_EnviObj.TempPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Penpower\\iScan2\\CardTemp\\";
                System.IO.Directory.CreateDirectory(m_EnviObj.TempPath);
                m_EnviObj.ProjectPath = m_EnviObj.TempPath;
            }

            //initial object information
            if (m_GlobalObj == null)
            {
                m_GlobalObj = new WCGlobalObject();
                if (m_GlobalObj == null)
                {
                    m_InitRtn = ER_InitSys.ER_IS_OBJECT_INFO_INITFAIL;
                    return;
                }
            }

            if (m_Event == null)
            {
                m_Event = new WSEvent();
            }

            if (m_Mlang == null)
            {
                DebugWriter.WriteLog("[WMSystem]Initial m_Mlang...");
                try
                {
                    m_Mlang = new WSMLangUIstr(m_EnviObj);
                    if(m_Mlang.Initial() == false)
                    {
                        DebugWriter.WriteLog("[WMSystem]m_Mlang == null");
                        m_Mlang = null;
                    }
                }
                catch (System.Exception ex)
                {
                    DebugWriter.WriteLog("[WMSystem]m_Mlang, Error Msg: " + ex.Message);
                }
                DebugWriter.WriteLog("[WMSystem]Initial m_Mlang...done");
            }

            if (m_WKernel == null)
            {
                DebugWriter.WriteLog("[WMSystem]Initial m_WKernel...");
                m_WKernel = new WSKernel(m_EnviObj);

                //kernle init 包含serial check後切換爲togo, trial, pro等版本
                InitialKernelLib();
                DebugWriter.WriteLog("[WMSystem]Initial m_WKernel...done");
            }

            if (m_XGlobal == null)
            {
                DebugWriter.WriteLog("[WMSystem]Initial m_XGlobal...");
                m_XGlobal = new XGlobalStorage(m_EnviObj);
                XGlobalStorage.SetGlobalX(m_XGlobal);
                DebugWriter.WriteLog("[WMSystem]Initial m_XGlobal...done");
            }

            DebugWriter.WriteLog("[WMSystem]Set Country Language");
            XCountryCode xCC = XGlobalStorage.GetGlobalX().CountryCode;
            int uiCount = xCC.UICount;
            int countryCount = xCC.CountryCount;
            string[] countryFieldName = new string[countryCount];
            MLG_COUNTRYCODE.strID[] countryID = new MLG_COUNTRYCODE.strID[countryCount];
            for (int i = 0; i < countryCount; ++i)
            {
                countryFieldName[i] = xCC.GetKey(i);
                countryID[i] = xCC.GetID(i);
            }

            for (int i = 1; i <= uiCount; ++i)
            {
                WCUI_CharSet currentUI = xCC.GetUIByIdx(i);
                MLG_COUNTRYCODELANG mlgCountryCode;

                if(currentUI.ToString() == "PORTUGUESE_BZ")
                {
                    mlgCountryCode = new MLG_COUNTRYCODELANG("PORTUGUESE(PT)");
                }
                else if(currentUI.ToString() == "RUSSIAN")
                {
                    mlgCountryCode = new MLG_COUNTRYCODELANG("RUSSIA");
                }
                else
                {
                    mlgCountryCode = new MLG_COUNTRYCODELANG(currentUI.ToString());
                }
                
                for (int j = 0; j < countryCount; ++j)
                {
                    string fieldName = countryFieldName[j];
                    MLG_COUNTRYCODE.strID id = countryID[j];
                    string strValue = mlgCountryCode.GetStringByID(id.ToString());
                    if (null != strValue && strValue.Length > 0)
                    {
                        xCC.Add(currentUI, id, fieldName, strValue);
                    }
                }
            }

            DebugWriter.WriteLog("[WMSystem]Initial()...done");
        }

        /// <summary>
        /// 初始化 设置kernel中的参数
        /// </summary>
        /// <returns></returns>
        public ER_InitSys InitialKernelLib()
        {
            DebugWriter.WriteLog("[WMSystem]InitialKernelLib()...");
            ER_InitSys erRtn = ER_InitSys.ER_IS_SUCESS;

            //Kernel Get ready!
            WSKernel.ER_OPEN erRtnOpen = m_WKernel.Open();
            switch (erRtnOpen)
            {
                case WSKernel.ER_OPEN.ER_SUCESS:
                    erRtn = ER_InitSys.ER_IS_SUCESS;
                    break;
                case WSKernel.ER_OPEN.ER_INTERNEL_ERROR:
                case WSKernel.ER_OPEN.ER_LIBRARY_MISS:
                case WSKernel.ER_OPEN.ER_OPENDB_FAIL:
                case WSKernel.ER_OPEN.ER_CHRSET_FAIL:
                    {
                        DebugWriter.WriteLog("[WMSystem]Kernel Init Error, Error code: " + erRtnOpen.ToString());
                        erRtn = ER_InitSys.ER_IS_KERNEL_INIT_FAIL;
                    }
                    break;
            }


            //serial Get ready!
            if (erRtn == ER_InitSys.ER_IS_SUCESS)
            {
                string serialNum = "YOUR_KERNEL_SERIAL_NUMBER";
                
                WSKernel.ER_SS EResult1 = m_WKernel.SetSerialNumber(WSBUtility.WSUtility.UniStrToAnsiChar(serialNum));
                switch (EResult1)
                {
                    case WSKernel.ER_SS.ER_SUCESS:
                        erRtn = ER_InitSys.ER_IS_SUCESS;
                        break;
                    case WSKernel.ER_SS.ER_INTERNEL_ERROR:
                    case WSKernel.ER_SS.ER_DECODE_FAIL:
                    case WSKernel.ER_SS.ER_INVALIDATE:
                        {
                            DebugWriter.WriteLog("[WMSystem]Kernel Init Error, Error code: " + EResult1.ToString());
                            erRtn = ER_InitSys.ER_IS_KERNEL_SERIAL_FAIL;
                        }
                        break;
                }
            }

            //必需調用函式來啟動語言類型的設定（如果沒有調用會導致baldefield無法查詢正確的的欄位名稱）
            if (erRtn == ER_InitSys.ER_IS_SUCESS)
            {
                ushort[] charSetList = new ushort[0xFF];
                WSKernel.GetAllCharSet(charSetList);
                for (int i = 0; i < charSetList.Length; ++i)
                {
                    ushort[] nameRows = new ushort[0xFF], nameFields = new ushort[0xFF];
                    if (WSKernel.CheckRowCharsetIDValidate(charSetList[i]) != 0)
                    {
                        m_WKernel.GetRegionByCharSetID(charSetList[i], nameRows, true);
                        m_WKernel.GetRegionByCharSetID(charSetList[i], nameFields, false);

                    }
                }
            }

            DebugWriter.WriteLog("[WMSystem]InitialKernelLib()...done");
            return erRtn;
        }

        /// <summary>
        /// 辨識單一names
        /// </summary>
        /// <param name="rBmpClip">辨識影像</param>
        /// <param name="cs">賀片的正背面,讓辨識引擎知道要辨識正面還是背面</param>
        /// <param name="rCharSet">辨識語系</param>
        /// <param name="rFieldGroup">回傳辨識出來的胖名</param>
        public void SingleClipNameRecog(Bitmap rBmpClip, CARDSIDE cs, WRECOG_CharSet rCharSet, out WSNameGroup rFieldGroup)
        {
            List<WCUserDefine> listUserDef = new List<WCUserDefine>();
            WSystem.GetSystem().GetKernel().SingleClipNameRecog(rBmpClip, cs, rCharSet, out rFieldGroup, listUserDef);
        }

        /// <summary>
        /// 辨識單一文字方塊
        /// </summary>
        /// <param name="rBmpClip">辨識影像</param>
        /// <param name="nCateID">文字類型</param>
        /// <param name="cs">賀片的正背面,讓辨識引擎知道要辨識正面還是背面</param>
        /// <param name="rCharSet">辨識語系</param>
        /// <param name="rField">回傳辨識出來的胖名</param>
        public void SingleClipRecog(Bitmap rBmpClip, WCFieldCateID nCateID, CARDSIDE cs, WRECOG_CharSet rCharSet, out WSField rField)
        {
            List<WCUserDefine> listUserDef = new List<WCUserDefine>();
            WSystem.GetSystem().GetKernel().SingleClipRecog(rBmpClip, nCateID, cs, rCharSet, out rField, listUserDef);

        }
        #endregion

        #region private

        private WSScan m_WScan;
        private object m_MainWnd;

        private WSKernel m_WKernel;
        private XGlobalStorage m_XGlobal;
        private WSCard m_RecogCard;

        private string m_UILang;

        private EnviObj m_EnviObj;
        private WSMLangUIstr m_Mlang;
        private WCGlobalObject m_GlobalObj;
        private WSEvent m_Event;
        private static WSystem m_System;

        private ER_InitSys m_InitRtn;

        #endregion
    }

}
