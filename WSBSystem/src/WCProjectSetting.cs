namespace WSBSystem
{
    using System;
    using System.Collections.Generic;
    using MiriVio;
    using WSBScan;
    using WSBUtility;

    /// <summary>
    /// The settings of the open project. They are kept in [MainSetting] and [UserDefine] of the
    /// project's project.setting, under the keys that WCProject.OpenProject reads; the display
    /// settings that the kernel reads live in XGlobalStorage and are read and written through it.
    /// </summary>
    public class WCProjectSetting
    {
        private const string SECTION = "MainSetting";
        private const string USERDEFINE_SECTION = "UserDefine";

        private EnviObj m_EnviObj;
        private double m_LayoutFontSize = 14;
        private XGlobalStorage.AddressSearchKernel m_AddressSearchKernel;
        private List<WCUserDefine> m_UserDefine;

        public UI_TREEMODE m_UITreeMode;

        public string ProjectName { get; set; }
        public WRECOG_CharSet FrontRecogCharset { get; set; }
        public WRECOG_CharSet BackRecogCharset { get; set; }
        public WRECOG_CharSet ChineseOutputCharset { get; set; }
        public ScanSide ScanSide { get; set; }
        public bool IsFirstCaption { get; set; }
        public WSCard.IndexMarkSign CurrentIndexMarkSign { get; set; }
        public WSCard.IndexFiledSettingType CurrentIndexFieldSettingType { get; set; }

        public WCProjectSetting(EnviObj enviObj)
        {
            m_EnviObj = enviObj;
        }

        private string SettingFile
        {
            get { return m_EnviObj.ProjectPath + "DBFile\\Setting\\project.setting"; }
        }

        private void Save(string strSection, string strKey, object value)
        {
            try
            {
                WCSetting.SetValue(SettingFile, strSection, strKey, value.ToString());
            }
            catch (Exception ex)
            {
                WSLog.WriteLog(m_EnviObj, "Global", LOG_LEVEL.ERROR, "Can't set setting\r\n" + ex.Message);
            }
        }

        private string Load(string strSection, string strKey)
        {
            string strValue;
            WCSetting.GetValue(SettingFile, strSection, strKey, out strValue);
            return strValue;
        }

        public double LayoutFontSize
        {
            get { return m_LayoutFontSize; }
            set { m_LayoutFontSize = value; Save(SECTION, "LayoutFontSize", value); }
        }

        public XGlobalStorage.AddressSearchKernel CurrentAddressSearchKernel
        {
            get { return m_AddressSearchKernel; }
            set
            {
                m_AddressSearchKernel = value;
                XGlobalStorage.GetGlobalX().CurrentAddressSearchKernel = value;
                Save(SECTION, "CurrentAddressSearchKernel", value);
            }
        }

        public XGlobalStorage.NAME_ARRAY AsiaFullNameArray
        {
            get { return XGlobalStorage.GetGlobalX().AsiaFullNameArray; }
            set { XGlobalStorage.GetGlobalX().AsiaFullNameArray = value; Save(SECTION, "AsiaFullNameArray", value); }
        }

        public XGlobalStorage.NAME_ARRAY unAsiaFullNameArray
        {
            get { return XGlobalStorage.GetGlobalX().unAsiaFullNameArray; }
            set { XGlobalStorage.GetGlobalX().unAsiaFullNameArray = value; Save(SECTION, "unAsiaFullNameArray", value); }
        }

        public XAddress_Display AddressDisplay
        {
            get { return XGlobalStorage.GetGlobalX().AddressDisplay; }
            set
            {
                XGlobalStorage.GetGlobalX().AddressDisplay = value;
                Save(SECTION, "AddressDisplayRule", value.Rule);
                Save(SECTION, "AddressDisplayCountryKey", value.CountryKey);
            }
        }

        public bool IsDisplayIndependZipCode
        {
            get { return XGlobalStorage.GetGlobalX().IsDisplayIndependZipCode; }
            set { XGlobalStorage.GetGlobalX().IsDisplayIndependZipCode = value; Save(SECTION, "IsDisplayIndependZipCode", value); }
        }

        public bool IsUsingGoogleTranslate
        {
            get { return XGlobalStorage.GetGlobalX().IsUsingGoogleTranslate; }
            set { XGlobalStorage.GetGlobalX().IsUsingGoogleTranslate = value; Save(SECTION, "IsUsingGoogleTranslate", value); }
        }

        public bool IsUsingBaiduTranslate
        {
            get { return XGlobalStorage.GetGlobalX().IsUsingBaiduTranslate; }
            set { XGlobalStorage.GetGlobalX().IsUsingBaiduTranslate = value; Save(SECTION, "IsUsingBaiduTranslate", value); }
        }

        public bool IsWsortAsV
        {
            get { return XGlobalStorage.GetGlobalX().IsWsortAsV; }
            set { XGlobalStorage.GetGlobalX().IsWsortAsV = value; Save(SECTION, "IsWsortAsV", value); }
        }

        public bool IsSendByNotes
        {
            get
            {
                bool b;
                return bool.TryParse(Load(SECTION, "IsSendByNotes"), out b) && b;
            }
            set { Save(SECTION, "IsSendByNotes", value); }
        }

        public void SaveCurrentIndexMarkSign(WSCard.IndexMarkSign ims)
        {
            CurrentIndexMarkSign = ims;
            Save(SECTION, "IndexMarkSign", ims);
        }

        public void SaveCurrentIndexFieldSettingType(WSCard.IndexFiledSettingType ifst)
        {
            CurrentIndexFieldSettingType = ifst;
            Save(SECTION, "IndexFiledSettingType", ifst);
        }

        /// <summary>
        /// A label's cards are shown when the product supports that label.
        /// </summary>
        public bool IsLabelDisplayed(WCLabelID lID)
        {
            return WSSystem.GetSystem().GetProduct().GetSupportLabelList().Contains(lID);
        }

        public ListColumn GetListViewColumn()
        {
            return new ListColumn();
        }

        /************* User-defined fields: User_Define1 to User_Define16 ******************/

        private List<WCUserDefine> UserDefines
        {
            get
            {
                if (m_UserDefine == null)
                {
                    m_UserDefine = new List<WCUserDefine>();
                    for (WCFieldID fid = WCFieldID.User_Define1; fid <= WCFieldID.User_Define16; fid += WCFieldID.User_Define2 - WCFieldID.User_Define1)
                    {
                        WCUserDefine ud = new WCUserDefine();
                        ud.FieldID = fid;
                        ud.Name = Load(USERDEFINE_SECTION, fid + "_Name");
                        ud.Key = Load(USERDEFINE_SECTION, fid + "_Key");
                        WCUDUserfor userFor;
                        if (Enum.TryParse(Load(USERDEFINE_SECTION, fid + "_UserFor"), out userFor))
                            ud.UserFor = userFor;
                        m_UserDefine.Add(ud);
                    }
                    ShowUserDefine();
                }
                return m_UserDefine;
            }
        }

        /// <summary>
        /// Gives the display card the names of the user-defined fields in use.
        /// </summary>
        private void ShowUserDefine()
        {
            WDisplayCard card = XGlobalStorage.GetGlobalX().DisplayCard;
            card.ClearUserDefine();
            foreach (WCUserDefine ud in m_UserDefine.FindAll(u => u.IsValidate()))
                card.AddUserDefine(ud.FieldID, ud.Name);
        }

        public int UserDefineCount
        {
            get { return UserDefines.Count; }
        }

        public WCUserDefine GetUserDefineByIdx(int nIdx)
        {
            return UserDefines[nIdx];
        }

        public List<WCUserDefine> GetValidateUserDefine()
        {
            return UserDefines.FindAll(ud => ud.IsValidate());
        }

        public void ResetUserDefine()
        {
            foreach (WCUserDefine ud in UserDefines)
            {
                ud.Name = string.Empty;
                ud.Key = string.Empty;
            }
        }

        public void UpdateUserDefine(WCFieldID fid, string strKey, string strName, WCUDUserfor userFor)
        {
            WCUserDefine ud = UserDefines.Find(u => u.FieldID == fid);
            if (ud != null)
            {
                ud.Name = strName;
                ud.Key = strKey;
                ud.UserFor = userFor;
            }
        }

        public void SaveUserdefine()
        {
            foreach (WCUserDefine ud in UserDefines)
            {
                Save(USERDEFINE_SECTION, ud.FieldID + "_Name", ud.Name ?? string.Empty);
                Save(USERDEFINE_SECTION, ud.FieldID + "_Key", ud.Key ?? string.Empty);
                Save(USERDEFINE_SECTION, ud.FieldID + "_UserFor", ud.UserFor);
            }
            ShowUserDefine();
        }
    }
}
