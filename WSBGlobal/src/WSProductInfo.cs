namespace WSBGlobal
{
    /// <summary>
    /// 產品的識別與功能 (依 ProductType 填入)
    /// </summary>
    public class WSProductInfo
    {
        public string KeyName;
        public string KeyNameWithSpace;
        public ProductType ProductType;
        public bool IsNeedActive;
        public bool IsSupportIES;
        public bool IsSupportIE;
        public bool IsSupportSync;
        public bool IsSupportScan;
        public bool IsSupportOfflineScan;
    }
}
