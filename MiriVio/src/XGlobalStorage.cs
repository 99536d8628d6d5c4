/*
 * Keeps one set of program-wide settings. The constructor stores the environment, creates the
 * country code library and display card, and applies defaults through InitSettingValue. When a
 * program path exists, it then hands the language table file to the native library. Other code
 * reaches the shared instance through GetGlobalX, which returns null until SetGlobalX stores one.
 * Country codes are looked up through a native call that writes into a buffer sized by the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;
using WSBUtility;

namespace MiriVio
{
    /// <summary>
    /// 全局的设置类
    /// 主程序：init， exit，读取与保存设置， 
    /// 插件的设置放在MiriVio下的Storage类中： StorageReadWriteClass
    /// 主程序程序只共享：StorageDataClass
    /// </summary>
    public class XGlobalStorage
    {
        /// <summary>
        /// This is the instance behind GetGlobalX and SetGlobalX. Each SetGlobalX call replaces it
        /// for every caller.
        /// </summary>
        private static XGlobalStorage m_GlobalStorage = null;
        private XAddress_Display m_addressDisplay = null;
        private XCountryCode m_CountryCode = null;
        private WDisplayCard m_DisplayCard = null;
        private EnviObj m_Envirogj = null;

        #region 0 全局变量
        [DllImport("PPS2CountryID.dll", EntryPoint = "IDF", CharSet = CharSet.Unicode)]
        private static extern int InitDatFile(string fileName);
        /// <summary>
        /// The native lookup writes its result into retCountryID, with retBufSize giving the buffer
        /// capacity. GetCountryIDByLanguageTable treats a return of 1 as success.
        /// </summary>
        [DllImport("PPS2CountryID.dll", EntryPoint = "GCID", CharSet = CharSet.Unicode)]
        private static extern int GetCountryID(string findStr, System.Text.StringBuilder retCountryID, int retBufSize);

        public XGlobalStorage(EnviObj env)
        {
            m_Envirogj = env;
            m_CountryCode = new XCountryCode();
            if (m_DisplayCard == null)
            {
                m_DisplayCard = new WDisplayCard();
            }
            // This also creates the address display object, so AddressDisplay is not null once
            // construction finishes.
            InitSettingValue();

            // The path is joined directly to the file name, so ProgramPath must already end with a
            // separator. With a null or empty path the language table is not loaded.
            if (!String.IsNullOrEmpty(env.ProgramPath))
            {
                InitDatFile(env.ProgramPath+"langcode.txt");
            }

            vLocalCategoryX = new List<CategoryX>();
        }

        #endregion

        #region 3 数据属性

        /// <summary>
        /// Starts as the object made by InitSettingValue. Any later InitSettingValue call swaps in
        /// a fresh one, dropping any rule or country key set on the old object.
        /// </summary>
        public XAddress_Display AddressDisplay
        {
            get
            {
                return m_addressDisplay;
            }
            set
            {
                m_addressDisplay = value;
            }
        }
        /// <summary>
        /// 亚洲区域的人名展现方式：洛美家族（后）+ 大卫 （前）
        /// </summary>
        public NAME_ARRAY AsiaFullNameArray
        {
            get;
            set;
        }
        /// <summary>
        /// 国际代码库
        /// </summary>
        public XCountryCode CountryCode
        {
            get
            {
                return m_CountryCode;
            }
        }

        /// <summary>
        /// 将执行的地址搜索
        /// </summary>
        public AddressSearchKernel CurrentAddressSearchKernel { get; set; }
        /// <summary>
        /// Display Card
        /// </summary>
        public WDisplayCard DisplayCard
        {
            get
            {
                return m_DisplayCard;
            }
        }
        /// <summary>
        /// 环境变量
        /// </summary>
        public EnviObj EnvirObj
        {
            get
            {
                return m_Envirogj;
            }
        }
        /// <summary>
        /// 判断UI是否是亚洲
        /// </summary>
        public bool IsAsia
        {
            get;
            set;
        }
        /// <summary>
        /// 显式公司编号
        /// </summary>
        public bool IsDislpayCorpateNum
        {
            get;
            set;
        }
        /// <summary>
        /// set in register ui == country
        /// </summary>
        public bool IsDisplayIndependZipCode
        {
            get;
            set;
        }
        /// <summary>
        /// 日文拼音是否显示出来
        /// </summary>
        public bool IsDisplayJapanPhonetic
        {
            get;
            set;
        }
        /// <summary>
        /// 韩文拼音是否显示出来
        /// </summary>
        public bool IsDisplayKoreanPhonetic
        {
            get;
            set;
        }
        /// <summary>
        /// 是否显示中间名
        /// </summary>
        public bool IsDisplayMiddleName
        {
            get;
            set;
        }
        public bool IsUsingBaiduTranslate { get; set; }

        public bool IsUsingGoogleTranslate { get; set; }
        /// <summary>
        /// 是否将"v"大写V 用这个字符串进入asia fulll name的拼音
        /// </summary>
        public bool IsWsortAsV
        {
            get;
            set;
        }
        /// <summary>
        /// Logo 产品辅助说明：15个字母，大写
        /// </summary>
        public uint LogoMaxLength
        {
            get;
            set;
        }
        /// <summary>
        /// 产品的UI显示
        /// </summary>
        public WCUI_CharSet ProductUICharSet
        {
            get;
            set;
        }
        /// <summary>
        /// 项目的UI树模式
        /// </summary>
        public UI_TREEMODE ProjectUITreeMode
        {
            get;
            set;
        }
        /// <summary>
        /// 排序的字段
        /// </summary>
        public WCFieldID SortField
        {
            get;
            set;
        }
        /// <summary>
        /// 欧美区域的人名展现方式
        /// </summary>
        public NAME_ARRAY unAsiaFullNameArray
        {
            get;
            set;
        }
        public List<CategoryX> vLocalCategoryX
        {
            get;
            set;
        }
        /// <summary>
        /// 通过语言表查找国家代码
        /// </summary>
        /// <param name="findStr"></param>
        /// <returns></returns>
        public string GetCountryIDByLanguageTable(string findStr)
        {
            // The same 512 is used for the StringBuilder capacity and the retBufSize argument, so
            // the two always agree.
            int Size = 512;
            System.Text.StringBuilder retCountryID = new System.Text.StringBuilder("", Size);
            // Any result other than 1 makes the method return null instead of the buffer text, so
            // callers must handle null.
            if (GetCountryID(findStr, retCountryID, Size) == 1)//计算成功
            {
                return retCountryID.ToString();
            }
            return null;
        }
        /// <summary>
        /// 完成初始化。
        /// </summary>
        public void InitSettingValue()
        {
            // Asian names default to NA_LF and other names to NA_FL. Each call overwrites whatever
            // order was chosen before.
            AsiaFullNameArray = NAME_ARRAY.NA_LF;
            unAsiaFullNameArray = NAME_ARRAY.NA_FL;
            m_addressDisplay = new XAddress_Display();
            // Only five settings are reset here. Flags such as IsAsia or the phonetic switches
            // keep their current values, which are false only on a fresh instance.
            IsDisplayIndependZipCode = false;
            CurrentAddressSearchKernel = AddressSearchKernel.ASK_AUTO;
        }

        /// <summary>
        /// Creating an XGlobalStorage does not register it, so this returns null until SetGlobalX
        /// has been called.
        /// </summary>
        public static XGlobalStorage GetGlobalX()
        {
            return m_GlobalStorage;
        }
        public static void SetGlobalX(XGlobalStorage xgs)
        {
            m_GlobalStorage = xgs;
        }

        #endregion

        #region 2 内部枚举类
        public enum AddressSearchKernel
        {
            ASK_AUTO = 0,
            ASK_Baidu = 1,
            ASK_Google = 2,
        }
        /// <summary>
        /// Values start at 1, so a field left at its default 0 matches neither member.
        /// InitSettingValue assigns both name order properties.
        /// </summary>
        public enum NAME_ARRAY
        {
            NA_FL = 1,
            NA_LF = 2,
        }
        #endregion
    }
}
