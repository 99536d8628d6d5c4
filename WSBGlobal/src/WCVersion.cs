using System;
using MiriVio;

namespace WSBGlobal
{
    /// <summary>
    /// 版本與產品資訊, 存於 Setting\Main.Setting (XML)
    /// </summary>
    [Serializable]
    public class WCVersion
    {
        public WCUI_CharSet wcsLang;
        public int nMain;
        public int nSub;
        public string strBuild;
        public string strSpec;
        public string strKernel;
        public string NeedRebootMsg;
        public string ProductName;
        public string CompanyName;
        public string FullProductName;
        public string FullCompanyName;
        public string CompanyWeb;
        public string SupportEmail;
        public string FindActiveCodeURL;
        public string OffLineActiveURL;

        public override string ToString()
        {
            return nMain.ToString() + "." + nSub.ToString() + strBuild;
        }
    }
}
