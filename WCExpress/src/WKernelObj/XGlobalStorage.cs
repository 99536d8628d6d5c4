/*
 * Holds application-wide settings and helpers in one shared instance. A caller builds an
 * XGlobalStorage, registers it with SetGlobalX, and other code reads it back with GetGlobalX. The
 * constructor creates the country code table and the display card, applies defaults through
 * InitSettingValue, loads a language data file into a native library and starts an empty local
 * category list. GetCountryIDByLanguageTable then asks that library to map text to a country ID.
 * CategoryX and XAddress_Display are plain data holders.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Windows.Resources;
using System.Windows;
using System.Runtime.InteropServices;

namespace WKernelObj
{
    public class XGlobalStorage
    {
        #region DLL Import

        /// <summary>
        /// Both entry points are resolved from a native library at run time. CharSet.Unicode
        /// marshals the strings as UTF-16, and GCID writes its result into the StringBuilder.
        /// </summary>
        [DllImport("PPS2CountryID.dll", EntryPoint = "IDF", CharSet = CharSet.Unicode)]
        private static extern int InitDatFile(String fileName);

        [DllImport("PPS2CountryID.dll", EntryPoint = "GCID", CharSet = CharSet.Unicode)]
        private static extern int GetCountryID(String findStr, StringBuilder retCountryID, int retBufSize);
        #endregion

        public enum NAME_ARRAY
        {
            NA_FL = 1,
            NA_LF = 2,
        }
        [Serializable()]
        public enum AddressSearchKernel
        {
            ASK_AUTO = 0,
            ASK_Baidu = 1,
            ASK_Google = 2
        }
        /// <summary>
        /// This is null until SetGlobalX stores an instance, and GetGlobalX returns whatever was
        /// stored last.
        /// </summary>
        static XGlobalStorage m_GlobalStorage;

        XCountryCode   m_CountryCode = null; //國家表
        WDisplayCard m_DisplayCard = null;
        XAddress_Display m_addressDisplay;

        public UI_TREEMODE ProjectUITreeMode { get; set; }
        public List<CategoryX> vLocalCategoryX { get; set; }
        public WCFieldID SortField { get; set; }    //（搜索結果界面）

        public NAME_ARRAY AsiaFullNameArray { get; set; }
        public NAME_ARRAY unAsiaFullNameArray { get; set; }
        public bool IsDisplayMiddleName { get; set; }
        public bool IsDislpayCorpateNum { get; set; }
        public UInt32 LogoMaxLength { get; set; }
        public bool IsDisplayIndependZipCode { get; set; }
        public bool IsDisplayJapanPhonetic { get; set; }
        public bool IsDisplayKoreanPhonetic { get; set; }
        public bool IsUsingGoogleTranslate { get; set; }
        public bool IsUsingBaiduTranslate { get; set; }
        public bool IsAsia { get; set; }
        public AddressSearchKernel CurrentAddressSearchKernel { get; set; }
        public XAddress_Display AddressDisplay
        {
            get
            {
                return m_addressDisplay;
            }
            set
            {
                this.m_addressDisplay = value;
            }
        }
        public WCUI_CharSet ProductUICharSet { get; set; }

        /// <summary>
        /// Sets AsiaFullNameArray to NA_LF and unAsiaFullNameArray to NA_FL, creates a new address
        /// display whose rule starts as CIAD_WITH_COUNTRY, and sets the automatic search kernel.
        /// Calling it again resets only these values and replaces AddressDisplay, which drops any
        /// changes made to the old object.
        /// </summary>
        public void InitSettingValue() 
        {
            AsiaFullNameArray = NAME_ARRAY.NA_LF;
            unAsiaFullNameArray = NAME_ARRAY.NA_FL;
            m_addressDisplay = new XAddress_Display();
            
            IsDisplayIndependZipCode = false;
            CurrentAddressSearchKernel = AddressSearchKernel.ASK_AUTO;
        }
        public XGlobalStorage()
        {
            // The path goes up one level from the application base directory into Bin. It always
            // ends in a fixed file name, so it is never empty and InitDatFile is always called.
            string langDatPath = AppDomain.CurrentDomain.BaseDirectory +"..\\Bin\\langcode.TXT";

            m_CountryCode = new XCountryCode();
            // The field initializer leaves m_DisplayCard null, so every new instance creates its
            // own WDisplayCard.
            if (m_DisplayCard == null)
            {
                m_DisplayCard = new WDisplayCard();
            }
            InitSettingValue();

            if (!String.IsNullOrEmpty(langDatPath))
            {
                InitDatFile(langDatPath);
            }

            vLocalCategoryX = new List<CategoryX>();
        }

        public WDisplayCard DisplayCard
        {
            get
            {
                return m_DisplayCard;
            }
        }

        public XCountryCode CountryCode
        {
            get
            {
                return m_CountryCode;
            }
        }

        /// <summary>
        /// Returns the text only when the native lookup reports 1. Any other result gives null, so
        /// callers must handle null for input the table does not know.
        /// </summary>
        public string GetCountryIDByLanguageTable(string findStr)
        {
            int retBufSize = 512;
            // The capacity equals retBufSize, so the buffer has the room the native side is told
            // it has.
            StringBuilder retCountryID = new StringBuilder("", retBufSize);

            if (GetCountryID(findStr, retCountryID, retBufSize) == 1)
            {
                return retCountryID.ToString();
            }
            
            return null;
        }

        public static void SetGlobalX(XGlobalStorage xgs)
        {
            m_GlobalStorage = xgs;
        }

        public static XGlobalStorage GetGlobalX()
        {
            return m_GlobalStorage;
        }

    }
    public class CategoryX
    {
        public string CategoryID { get; set; }
        public string CategoryName { get; set; }
        public string ParentID { get; set; }
        public string CategoryTreePath { get; set; }
    }
    public class XAddress_Display
    {
        /// <summary>
        /// The constructor does not set this field, so CountryKey holds the enum's zero value until
        /// it is assigned.
        /// </summary>
        COUNTRY_IN_ADDRESS_DISPLAY m_DisplayRune;
        MLG_COUNTRYCODE.strID m_NoCountryID;

        public XAddress_Display()
        {
            m_DisplayRune = COUNTRY_IN_ADDRESS_DISPLAY.CIAD_WITH_COUNTRY;
        }
        public COUNTRY_IN_ADDRESS_DISPLAY Rule
        {
            get { return m_DisplayRune; }
            set{ m_DisplayRune = value; }
        }
        public MLG_COUNTRYCODE.strID CountryKey
        {
            get { return m_NoCountryID; }
            set { m_NoCountryID = value; }
        }
    }
}
