/*
 * Holds a per-process product profile built from two sources. The constructor fills a
 * WSProductInfo capability record for whatever GetProductType reports, and Initial deserializes a
 * WCVersion from the Main.Setting XML file in the product setting folder. Most other members read
 * through to one of these two objects and return a fallback such as false, an empty string or a
 * default enum value when that object is null. The language flags, the recognition charset and the
 * address search kernel switch on the loaded wcsLang, so Initial must run before them. GetPath
 * maps a ProductFolderID to a folder or file, and the label helpers turn the supported WCLabelID
 * mask into label lists and category trees.
 */
using System;
using System.Collections.Generic;
using WSBUtility;
using MiriVio;
using static MiriVio.XGlobalStorage;
using WCSQLDB;
using System.Xml.Serialization;
using System.IO;
using System.Threading;

namespace WSBGlobal
{   
    /// <summary>
    /// Build an instance with the environment object, then call Initial before using any member
    /// that reads m_versionInfo without a null check: IsAsia, IsDislpayCorpateNum,
    /// IsDisplayMiddleName, the phonetic flags, GetDefaultAddressSearchKernel,
    /// GetDefaultKernelCharset and SaveMainSetting. Before Initial, m_versionInfo is null and each
    /// of these throws NullReferenceException.
    /// </summary>
    public class WSProduct
    {
        /// <summary>
        /// Version and language data read from Main.Setting. It stays null until Initial runs.
        /// After Initial it is never null, even when loading fails, because Initial assigns a fresh
        /// instance before it reads the file.
        /// </summary>
        WCVersion m_versionInfo;       
        /// <summary>
        /// Environment handle passed to WSLog when Initial or SaveMainSetting records an error.
        /// </summary>
        EnviObj m_EnviObj;
        /// <summary>
        /// Capability record filled by the constructor from the product type. The capability
        /// properties below fall back to false when it is null.
        /// </summary>
        WSProductInfo m_ProductInfo;

        public uint LogoMaxLength
        {
            get 
            {
                return 160;
            }
        }

        /// <summary>
        /// Picks the address lookup back end from the UI language. Only CHINESE_SC maps to
        /// ASK_Baidu, and every other language, including traditional Chinese, gets ASK_Google.
        /// </summary>
        public AddressSearchKernel GetDefaultAddressSearchKernel()
        {
            if (m_versionInfo.wcsLang == WCUI_CharSet.CHINESE_SC)
            {
                return AddressSearchKernel.ASK_Baidu;
            }
            else
            {
                return AddressSearchKernel.ASK_Google;
            }
        }

        /// <summary>
        /// True for the four East Asian UI languages. IsDisplayMiddleName tests the same four
        /// values with the opposite result, so the two flags are always complements of each other.
        /// </summary>
        public bool IsAsia
        {
            get
            {
                WCUI_CharSet lang = m_versionInfo.wcsLang;
                switch (lang)
                {
                    case WCUI_CharSet.CHINESE_TC:
                    case WCUI_CharSet.CHINESE_SC:
                    case WCUI_CharSet.JAPANESE:
                    case WCUI_CharSet.KOREAN:
                        return true;
                }
                return false;
            }  
        }

        /// <summary>
        /// The flags below all repeat the same pattern: they return the value the constructor
        /// stored for the current product type, or false if there is no record.
        /// </summary>
        public bool IsNeedActive 
        {
            get
            {
                if (m_ProductInfo != null)
                {
                    return m_ProductInfo.IsNeedActive;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty string, when Initial has not run. This differs from the
        /// string properties further down, which return "".
        /// </summary>
        public string GetNeedToRebootMsg()
        {
            if (this.m_versionInfo == null)
            {
                return null;
            }

            return m_versionInfo.NeedRebootMsg;
        }

        public bool IsSupportScan 
        {
            get
            {
                if (m_ProductInfo != null)
                {
                    return m_ProductInfo.IsSupportScan;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsSupportOfflineScan 
        {
            get
            {
                if (m_ProductInfo != null)
                {
                    return m_ProductInfo.IsSupportOfflineScan;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsSupportIE
        {
            get
            {
                if (m_ProductInfo != null)
                {
                    return m_ProductInfo.IsSupportIE;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsSupportSync
        {
            get
            {
                if (m_ProductInfo != null)
                {
                    return m_ProductInfo.IsSupportSync;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsSupportIES
        {
            get
            {
                if (m_ProductInfo != null)
                {
                    return m_ProductInfo.IsSupportIES;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Falls back to PT_WCRETAIL, which matches the value GetProductType returns.
        /// </summary>
        public ProductType ProductType 
        {
            get
            {
                if (m_ProductInfo != null)
                {
                    return m_ProductInfo.ProductType;
                }
                else
                {
                    return ProductType.PT_WCRETAIL;
                }
            }
        }

        /// <summary>
        /// True only for CHINESE_TC. Reads wcsLang directly, so Initial must have run first.
        /// </summary>
        public bool IsDislpayCorpateNum
        {
            get { 
                if (m_versionInfo.wcsLang == WCUI_CharSet.CHINESE_TC)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsDisplayMiddleName
        {
            get
            {
                WCUI_CharSet lang = m_versionInfo.wcsLang;
                switch (lang)
                {
                    case WCUI_CharSet.CHINESE_TC:
                    case WCUI_CharSet.CHINESE_SC:
                    case WCUI_CharSet.JAPANESE:
                    case WCUI_CharSet.KOREAN:
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The two phonetic flags each match exactly one language: JAPANESE here and KOREAN below.
        /// At most one of them is ever true.
        /// </summary>
        public bool IsDisplayJapanPhonetic
        {
            get 
            {
                if (m_versionInfo.wcsLang == WCUI_CharSet.JAPANESE)
                    return true;
                else
                    return false;
            }

        }

        public bool IsDisplayKoreanPhonetic
        {
            get
            {
                if (m_versionInfo.wcsLang == WCUI_CharSet.KOREAN)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Static and fixed. The constructor, GetProductRegisterRoot, GetDefaultLabel and
        /// GetSupportContactLabel all branch on this value, so changing it changes the capability
        /// flags, the registry root and the supported labels together.
        /// </summary>
        public static ProductType GetProductType()
        {
            return ProductType.PT_WCRETAIL;
        }

        /// <summary>
        /// Stores the environment object and fills m_ProductInfo from a switch on GetProductType.
        /// With PT_WCRETAIL the retail case runs: activation, scanning, offline scanning and IES
        /// are enabled, and IE and Sync are disabled.
        /// </summary>
        public WSProduct(EnviObj obj)
        {
            m_EnviObj = obj;
            // Created before the switch, so m_ProductInfo is non-null after construction. An
            // unmatched product type, handled by the default case, leaves the record with
            // WSProductInfo's own defaults.
            m_ProductInfo = new WSProductInfo();

            switch (GetProductType())
            {
                case ProductType.PT_WCCLOUD:
                    {
                        m_ProductInfo.KeyName = "WorldCardCloud";
                        m_ProductInfo.ProductType = global::WSBGlobal.ProductType.PT_WCCLOUD;
                        m_ProductInfo.KeyNameWithSpace = "Worldcard Cloud";
                        m_ProductInfo.IsNeedActive = false;
                        m_ProductInfo.IsSupportIES = false;
                        m_ProductInfo.IsSupportIE = false;
                        m_ProductInfo.IsSupportSync = false;
                        m_ProductInfo.IsSupportScan = true;
                        m_ProductInfo.IsSupportOfflineScan = true;
                    }
                    break;
                case ProductType.PT_WCLINK:
                    {
                        m_ProductInfo.KeyName = "WorldCardLink";
                        m_ProductInfo.KeyNameWithSpace = "WorldCard Link";
                        m_ProductInfo.ProductType = global::WSBGlobal.ProductType.PT_WCLINK;
                        m_ProductInfo.IsNeedActive = true;
                        m_ProductInfo.IsSupportIES = true;
                        m_ProductInfo.IsSupportIE = false;
                        m_ProductInfo.IsSupportSync = false;
                        m_ProductInfo.IsSupportScan = false;
                        m_ProductInfo.IsSupportOfflineScan = true;
                    }
                    break;
                case ProductType.PT_WCRETAIL:
                    {
                        m_ProductInfo.KeyName = "WorldCard8";
                        m_ProductInfo.KeyNameWithSpace = "WorldCard 8";
                        m_ProductInfo.ProductType = global::WSBGlobal.ProductType.PT_WCRETAIL;
                        m_ProductInfo.IsNeedActive = true;
                        m_ProductInfo.IsSupportIES = true;
                        m_ProductInfo.IsSupportIE = false;
                        m_ProductInfo.IsSupportSync = false;
                        m_ProductInfo.IsSupportScan = true;
                        m_ProductInfo.IsSupportOfflineScan = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the registry subkey path under which the product's settings live. When b64bit is
        /// true, the path goes through Wow6432Node, which is the branch that holds 32-bit
        /// application keys when viewed from a 64-bit process.
        /// </summary>
        public static string GetProductRegisterRoot(bool b64bit = false)
        {
            switch (GetProductType())
            {
                case ProductType.PT_WCLINK:
                    if (!b64bit)
                    {
                        return @"SOFTWARE\Sollano\WorldCard Link";
                    }
                    else
                    { 
                        return @"SOFTWARE\Wow6432Node\Sollano\WorldCard Link";
                    }
                case ProductType.PT_WCCLOUD:
                    if (!b64bit)
                    {
                        return @"SOFTWARE\Sollano\WorldCard Cloud";
                    }
                    else
                    {
                        return @"SOFTWARE\Wow6432Node\Sollano\WorldCard Cloud";
                    }

                // Covers PT_WCRETAIL and any unlisted type. Unlike the other two cases, this path
                // ends in a ProjectList subkey.
                default:
                    if (!b64bit)
                    {
                        return @"SOFTWARE\Sollano\WorldCard 8\ProjectList";
                    }
                    else 
                    {
                        return @"SOFTWARE\Wow6432Node\Sollano\WorldCard 8\ProjectList";
                    }
            }
        }

        /// <summary>
        /// ProductKeyName and ProductRegisterKey return the same constant string. GetDefaultLogPath
        /// and the project and update paths use ProductKeyName, while the active-file and
        /// global-setting paths use ProductRegisterKey.
        /// </summary>
        public static string ProductKeyName
        {
            get
            {
                return "Worldcard8";
            }
        }

        public static string ProductRegisterKey
        {
            get
            {
                return "Worldcard8";
            }
        }

        /// <summary>
        /// Loads m_versionInfo from the setting folder and reports whether deserialization
        /// succeeded. On any exception it logs the message and returns false, and m_versionInfo
        /// keeps the default WCVersion assigned at the start.
        /// </summary>
        public bool Initial()
        {
            // Assigned before the try block so that a failed read still leaves a usable, non-null
            // object. It also supplies the type that XmlSerializer needs.
            m_versionInfo = new WCVersion();
            // The setting folder path already ends in a backslash, so the file name is appended
            // directly. The result is BaseDirectory followed by \..\Setting\Main.Setting.
            string strPath = GetPath(ProductFolderID.WCPF_PRODUCT_SETTING);
            string strSettingName = "Main.Setting";
            try
            {
                XmlSerializer mySerializer = new XmlSerializer(m_versionInfo.GetType());
                StreamReader myReader = new StreamReader(
                               strPath + strSettingName);
                m_versionInfo = (WCVersion)mySerializer.Deserialize(myReader);
                myReader.Close();
            }
            catch (Exception e)
            {
                // The message is appended directly after the method name with no separator.
                WSLog.WriteLog(m_EnviObj, "WSBGlobal", LOG_LEVEL.ERROR, "WSProduct.Initial" + e.Message);
                return false;
            }


            return true;
        }

        /// <summary>
        /// Reports the current thread's culture identifier, not the UI language from the setting
        /// file. It can therefore differ between threads and from UILanguage.
        /// </summary>
        public int OSLanguage
        { 
            get
            {
                return Thread.CurrentThread.CurrentCulture.LCID;
            }
        }

        /// <summary>
        /// Maps a label to the category that holds its unfiled contacts: LABEL_GOOGLE gives
        /// SPCATE_GOOGLE_OTHER and LABEL_LOCAL gives SPCATE_LOCAL_UNFILED. Any other label gives
        /// SPCATE_EMPTY.
        /// </summary>
        public WCSpecCate GetSpecUnFiledbyLabel(WCLabelID lID)
        {
            switch (lID)
            {
                case WCLabelID.LABEL_GOOGLE:
                    return WCSpecCate.SPCATE_GOOGLE_OTHER;
                case WCLabelID.LABEL_LOCAL:
                    return WCSpecCate.SPCATE_LOCAL_UNFILED;
            }
            return WCSpecCate.SPCATE_EMPTY;
        }

        /// <summary>
        /// Builds a new DBLabel with its fixed category list on every call, in the order the
        /// categories are added. A label other than LABEL_LOCAL or LABEL_GOOGLE comes back with no
        /// categories.
        /// </summary>
        public DBLabel GetDBLabelByLabeID( WCLabelID nID)
        {
            DBLabel dbcat = new DBLabel( nID);
            switch (nID)
            {
                // LABEL_LOCAL gets three categories: root, recycle bin and unfiled. The unfiled
                // entry is the one GetSpecUnFiledbyLabel returns for this label.
                case WCLabelID.LABEL_LOCAL:
                    {
                        WCSpecCategory cat = new WCSpecCategory( WCSpecCate.SPCATE_LOCAL_ROOT );
                        cat.Name = "All";
                        dbcat.Add(cat);

                        WCSpecCategory catrecycle = new WCSpecCategory( WCSpecCate.SPCATE_LOCAL_RECYCLEBIN);
                        catrecycle.Name = "Recycle bin";
                        dbcat.Add(catrecycle);

                        WCSpecCategory catunfield = new WCSpecCategory( WCSpecCate.SPCATE_LOCAL_UNFILED);
                        catunfield.Name = "Unfied";

                        dbcat.Add(catunfield);
                    }
                    break;
                // LABEL_GOOGLE gets seven categories, from its root through recycle bin.
                // SPCATE_GOOGLE_OTHER doubles as this label's unfiled category.
                case WCLabelID.LABEL_GOOGLE:
                    {
                        WCSpecCategory cat = new WCSpecCategory( WCSpecCate.SPCATE_GOOGLE_ROOT);
                        cat.Name = "All";
                        dbcat.Add(cat);

                        WCSpecCategory cat1 = new WCSpecCategory( WCSpecCate.SPCATE_GOOGLE_COWORKER);
                        cat1.Name = "Coworker";
                        dbcat.Add(cat1);

                        WCSpecCategory cat2 = new WCSpecCategory( WCSpecCate.SPCATE_GOOGLE_FAMILY);
                        cat2.Name = "Family";
                        dbcat.Add(cat2);

                        WCSpecCategory cat3 = new WCSpecCategory( WCSpecCate.SPCATE_GOOGLE_FRIEND);
                        cat3.Name = "Friend";
                        dbcat.Add(cat3);

                        WCSpecCategory cat4 = new WCSpecCategory( WCSpecCate.SPCATE_GOOGLE_MYCONTACT);
                        cat4.Name = "MyContant";
                        dbcat.Add(cat4);

                        WCSpecCategory cat5 = new WCSpecCategory( WCSpecCate.SPCATE_GOOGLE_OTHER);
                        cat5.Name = "Other";
                        dbcat.Add(cat5);

                        WCSpecCategory cat6 = new WCSpecCategory( WCSpecCate.SPCATE_GOOGLE_RECYCLE);
                        cat6.Name = "Recycle bin";
                        dbcat.Add(cat6);
                    }
                    break;
            }
            return dbcat;
        }

        /// <summary>
        /// Chooses the recognition charset from the UI language. bAuto changes only the two Chinese
        /// cases, switching them from the region-specific charset to PP_CHARSET_CHINESE_AUTO.
        /// </summary>
        public WRECOG_CharSet GetDefaultKernelCharset( bool bAuto = false)
        {
            // Initial value that any language without its own case keeps, for example ENGLISH or
            // any language not listed below.
            WRECOG_CharSet ch = WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO;
            switch (m_versionInfo.wcsLang)
            {

                case WCUI_CharSet.ARABIC:
                    {
                        ch = WRECOG_CharSet.PP_CHARSET_ARABIC;
                    }
                    break;

                // Example with CHINESE_SC: passing bAuto = false yields PP_CHARSET_CHINESE_PRC,
                // and passing true yields PP_CHARSET_CHINESE_AUTO.
                case WCUI_CharSet.CHINESE_SC:
                    {
                        if (bAuto)
                        { 
                            ch = WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO; 
                        }
                        else
                        {
                            ch = WRECOG_CharSet.PP_CHARSET_CHINESE_PRC;
                        }
                    }
                    break;
                    
                case WCUI_CharSet.FRENCH:
                    {
                        ch = WRECOG_CharSet.PP_CHARSET_FRENCH_AUTO;
                    }
                    break;

                case WCUI_CharSet.GERMAN:
                    {
                        ch = WRECOG_CharSet.PP_CHARSET_GERMAN_AUTO;
                    }
                    break;

                case WCUI_CharSet.ITALIAN:
                    {
                          ch = WRECOG_CharSet.PP_CHARSET_ITALIAN_AUTO;
                    }
                    break;

                case WCUI_CharSet.SPANISH:
                    {
                        ch = WRECOG_CharSet.PP_CHARSET_SPANISH_AUTO;
                    }
                    break;

                case WCUI_CharSet.PORTUGUESE:
                    {
                        ch = WRECOG_CharSet.PP_CHARSET_PORTUGUESE_AUTO;
                    }
                    break;

                case WCUI_CharSet.JAPANESE:
                    {
                        ch = WRECOG_CharSet.PP_CHARSET_JAPANESE;
                    }
                    break;
                case WCUI_CharSet.CHINESE_TC:
                    {
                        if (bAuto)
                        { 
                            ch = WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO; 
                        }
                        else
                        { 
                            ch = WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN; 
                        }
                    }
                    break;
                case WCUI_CharSet.KOREAN:
                    { 
                        ch = WRECOG_CharSet.PP_CHARSET_KOREAN;
                    }
                    break;

                default:
                    break;
            }
            return ch;
        }

        /// <summary>
        /// Returns every WCLabelID value that shares at least one set bit with the mask from
        /// GetSupportContactLabel, in Enum.GetValues order, which is sorted by the unsigned
        /// magnitude of the values.
        /// </summary>
        public List<WCLabelID> GetSupportLabelList()
        {
            
            WCLabelID n1 = GetSupportContactLabel();
            List<WCLabelID> supportLabel = new List<WCLabelID>();
            int n = Enum.GetValues(typeof(WCLabelID)).Length;
            for (int i = 0; i < n; ++i)
            {
                WCLabelID n2 = (WCLabelID)Enum.GetValues(typeof(WCLabelID)).GetValue(i);
                // Bitwise test against the supported mask. For example, a mask of 2 and a value of
                // 6 give 2, which is greater than 0, so the value is kept. A value of 4 against
                // the same mask gives 0 and is skipped.
                int n3 = ((int)n1 & (int)n2);
                if (n3 > 0)
                {
                    supportLabel.Add(n2);
                }
            }
            return supportLabel;
        }

        /// <summary>
        /// Applies the same bit filter as GetSupportLabelList but returns a category tree for each
        /// kept label. The two lists line up index by index.
        /// </summary>
        public List<DBLabel> GetSupportDBLabelList()
        {
            WCLabelID n1 = GetSupportContactLabel();
            List<DBLabel> supportLabel = new List<DBLabel>();
            int n = Enum.GetValues(typeof(WCLabelID)).Length;
            for (int i = 0; i < n; ++i)
            {
                WCLabelID n2 = (WCLabelID)Enum.GetValues(typeof(WCLabelID)).GetValue(i);
                int n3 = ((int)n1 & (int)n2);
                if (n3 > 0)
                {
                    // Each matching label gets a freshly built DBLabel, so callers can modify the
                    // returned categories without affecting later calls.
                    DBLabel da = GetDBLabelByLabeID( n2);
                    supportLabel.Add(da);
                }
            }
            return supportLabel;
        }

        /// <summary>
        /// Returns LABEL_ZERO until Initial has set m_versionInfo. After that it answers from the
        /// product type: LABEL_GOOGLE for PT_WCLINK and LABEL_LOCAL for the other two types.
        /// </summary>
        public WCLabelID GetDefaultLabel()
        {
            if (m_versionInfo != null)
            {
                switch (GetProductType())
                {
                    case ProductType.PT_WCLINK:
                        return WCLabelID.LABEL_GOOGLE;
                    case ProductType.PT_WCRETAIL:
                        return WCLabelID.LABEL_LOCAL;
                    case ProductType.PT_WCCLOUD:
                        return WCLabelID.LABEL_LOCAL;
                }
            }
            return WCLabelID.LABEL_ZERO;
        }

        /// <summary>
        /// Returns the count of defined WCLabelID values, not a mask. Use it as the upper bound for
        /// the index passed to GetAllProuductByIdx.
        /// </summary>
        public int GetAllContactLabel()
        {
            return Enum.GetValues(typeof(WCLabelID)).Length;
        }

        /// <summary>
        /// Indexes into Enum.GetValues order. An index below 0 or at or above GetAllContactLabel()
        /// makes Array.GetValue throw IndexOutOfRangeException.
        /// </summary>
        public WCLabelID GetAllProuductByIdx(int nIdx)
        {
            return ((WCLabelID)Enum.GetValues(typeof(WCLabelID)).GetValue(nIdx));
        }

        /// <summary>
        /// Supplies the mask used by both label-list methods. It has the same product-type mapping
        /// and the same LABEL_ZERO fallback as GetDefaultLabel.
        /// </summary>
        public WCLabelID GetSupportContactLabel()
        {
            if (m_versionInfo != null)
            {
                switch (GetProductType())
                {
                    case ProductType.PT_WCLINK:
                        return WCLabelID.LABEL_GOOGLE;
                    case ProductType.PT_WCRETAIL:
                        return WCLabelID.LABEL_LOCAL;
                    case ProductType.PT_WCCLOUD:
                        return WCLabelID.LABEL_LOCAL;
                }
            }
            return WCLabelID.LABEL_ZERO;
        }

        /// <summary>
        /// Overwrites the version, language and name fields of m_versionInfo with the fixed values
        /// below, then writes the whole object back to the same Main.Setting file that Initial
        /// reads. Fields not assigned here keep their loaded values. Requires Initial to have run
        /// first.
        /// </summary>
        public void SaveMainSetting()
        {
            m_versionInfo.nMain = 7;
            m_versionInfo.nSub = 1;
            m_versionInfo.strBuild = "a";
            m_versionInfo.strSpec = "oem";
            m_versionInfo.wcsLang = WCUI_CharSet.CHINESE_TC;
            m_versionInfo.FullProductName = "Sollano ltd";
            m_versionInfo.ProductName = "WorldCard Cloud";
            m_versionInfo.CompanyName = "Sollano";
            // Built the same way as in Initial, so a later Initial call reads back exactly what
            // this method writes.
            string strPath = GetPath(ProductFolderID.WCPF_PRODUCT_SETTING);
            string strSettingName = "Main.Setting";
            try
            {
                XmlSerializer mySerializer = new XmlSerializer(m_versionInfo.GetType());
                StreamWriter myWriter = new StreamWriter(
                                strPath + strSettingName);
                mySerializer.Serialize(myWriter, m_versionInfo);
                myWriter.Close();
            }
            catch (Exception e)
            {
                // Write failures are logged and swallowed. The method returns normally, and
                // callers cannot tell that the save failed.
                WSLog.WriteLog(m_EnviObj, "Global", LOG_LEVEL.ERROR, "product.SaveMainSetting" + e.Message);
            }

        }

        /// <summary>
        /// The string properties from here on return "" before Initial has run, and otherwise
        /// return the loaded field unchanged, which may itself be null.
        /// </summary>
        public string ProductName
        {
            get 
            {
                if (m_versionInfo != null)
                {
                    return m_versionInfo.ProductName;
                }
                else
                {
                    return "";
                }
            }
        }

        public string CompanyName
        {
            get
            {
                if (m_versionInfo != null)
                {
                    return m_versionInfo.CompanyName;
                }
                else
                {
                    return "";
                }
            }
        }

        public string FullProductName
        {
            get
            {
                if (m_versionInfo != null)
                {
                    return m_versionInfo.FullProductName;
                }
                else
                {
                    return "";
                }
            }
        }

        public string FullCompanyName
        {
            get
            {
                if (m_versionInfo != null)
                {
                    return m_versionInfo.FullCompanyName;
                }
                else
                {
                    return "";
                }
            }
        }

        public uint ImageMaxLength
        {
            get { return 1440; }
        }

        public string CompanyWeb
        {
            get
            {
                if (m_versionInfo != null)
                {
                    return m_versionInfo.CompanyWeb;
                }
                else
                {
                    return "";
                }
            }
        }

        public string SupportEmail
        {
            get
            {
                if (m_versionInfo != null)
                {
                    return m_versionInfo.SupportEmail;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Falls back to ENGLISH when nothing is loaded. Unlike IsAsia and the other language
        /// checks, this property is safe to read before Initial.
        /// </summary>
        public MiriVio.WCUI_CharSet UILanguage
        {
            get 
            {
                if (m_versionInfo != null)
                    return m_versionInfo.wcsLang;
                else
                    return WCUI_CharSet.ENGLISH;
            }
        }

        public string KernelText
        {
            get
            {
                if (m_versionInfo != null)
                    return m_versionInfo.strKernel;
                else 
                    return "";
            }
        }

        /// <summary>
        /// Formatting is delegated entirely to WCVersion.ToString.
        /// </summary>
        public string VersionText
        {
            get
            {
                if (m_versionInfo != null)
                    return m_versionInfo.ToString();
                else
                    return "";
            }
        }

        /// <summary>
        /// Joins the main and sub numbers with a dot. For example, nMain 7 and nSub 1 give "7.1".
        /// </summary>
        public string VersionValue
        {
            get
            {
                if (m_versionInfo != null)
                    return m_versionInfo.nMain.ToString()+"."+m_versionInfo.nSub.ToString();
                else
                    return "";
            }
        }

        /// <summary>
        /// Concatenates the main number, sub number and build string with no separators. For
        /// example, 7, 1 and "a" give "71a".
        /// </summary>
        public string VersionLongValue
        {
            get
            {
                if (m_versionInfo != null)
                {
                    string strVersion = m_versionInfo.nMain.ToString() + m_versionInfo.nSub.ToString() + m_versionInfo.strBuild;
                    return strVersion;
                }
                else
                    return "";
            }
        }

        public string FindActiveCodeURL
        {
            get
            {
                if (m_versionInfo != null)
                    return m_versionInfo.FindActiveCodeURL;
                else
                    return "";
            }
        }

        public string OffLineActiveURL
        {
            get
            {
                if (m_versionInfo != null)
                    return m_versionInfo.OffLineActiveURL;
                else
                    return "";
            }
        }

        /// <summary>
        /// Builds a per-user folder: LocalApplicationData, then a vendor folder, then
        /// ProductKeyName, then log. The result always ends in a backslash. GetPath(WCPF_LOG)
        /// returns this same value.
        /// </summary>
        public static string GetDefaultLogPath()
        {
            return Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData)+@"\penpower\"+ProductKeyName+@"\log\";

        }
        /// <summary>
        /// Returns the user's Personal folder with a trailing backslash guaranteed, so callers can
        /// append names directly. An empty folder path is returned as is.
        /// </summary>
        public static string GetPersonalPath()
        { 
            string strPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal );
            if(!string.IsNullOrEmpty(strPath))
            {
                if(strPath[strPath.Length-1] != '\\')
                {
                    strPath +="\\";
                }
            }
            return strPath;
        }

        /// <summary>
        /// Resolves a ProductFolderID to a path. Most results end in a backslash. The exceptions
        /// are WCPF_ACTIVE_FILE, which is a file, WCPF_UPDATE, which has no trailing backslash, and
        /// WCPF_PRODUCTNAME, which is a fixed name rather than a path. Unknown IDs, including 0,
        /// return "".
        /// </summary>
        public string GetPath(ProductFolderID pfid)
        {
            switch(pfid)
            {
                case ProductFolderID.WCPF_MAIN:
                    {
                        // Starts from the application's base directory and appends a backslash if
                        // one is missing. WCPF_HELP, WCPF_ESIGN, WCPF_ROOT and WCPF_PRINT_TEMPLATE
                        // all build on this value.
                        string strMain = AppDomain.CurrentDomain.BaseDirectory;
                        if(!string.IsNullOrEmpty(strMain))
                        {
                            if(!(strMain[strMain.Length-1] == '\\'))
                                strMain += '\\';
                            return strMain;
                        }
                        else
                            return "";
                    }
                case ProductFolderID.WCPF_HELP:
                    {
                        return GetPath( ProductFolderID.WCPF_MAIN)+ "Help\\";
                    }
                case ProductFolderID.WCPF_ESIGN:
                    {
                        return GetPath( ProductFolderID.WCPF_MAIN)+ "Help\\eSign\\";
                    }
                case ProductFolderID.WCPF_LOG:
                    {
                        return GetDefaultLogPath();    
                    }
                case ProductFolderID.WCPF_PRODUCTNAME:
                    {
                        return "WorldcardLinkV2U";
                    }
                case ProductFolderID.WCPF_DEFAULT_EXPORT:
                    {
                        return GetPersonalPath();
                    }
                case ProductFolderID.WCPF_DEFAULT_WORK_PROJECT:
                    {
                        string strPath = GetPersonalPath() + ProductKeyName+ @"\";
                        return strPath;
                    }
                // Returns the first folder that does not exist yet. If Default already exists, the
                // search continues with the key name plus (1), then (2), and so on. These fallback
                // candidates sit directly in the Personal folder and have no Default subfolder.
                case ProductFolderID.WCPF_DEFAULT_NEW_WORK_PROJECT:
                    {
                        string strPath = GetPersonalPath() + ProductKeyName + @"\Default\";
                        int n = 1;
                        while (System.IO.Directory.Exists(strPath))
                        { 
                            strPath = GetPersonalPath() + ProductKeyName + "(" + n.ToString() + @")\";
                            n++;
                        }
                        return strPath;
                    }
                // Returns the parent of the main folder. For example, "X:\A\B\" loses its trailing
                // backslash to become "X:\A\B", and cutting after the last backslash gives
                // "X:\A\". If no backslash appears after position 0, the result is the trimmed
                // path without a trailing backslash.
                case ProductFolderID.WCPF_ROOT:
                    {
                        string root = GetPath(ProductFolderID.WCPF_MAIN);
                        if(!string.IsNullOrEmpty( root ))
                        {
                            // Removing the trailing backslash first is needed so that LastIndexOf
                            // finds the separator before the last folder name rather than the
                            // final character.
                            root = root.Substring(0, root.Length-1);
                            if(!string.IsNullOrEmpty( root ))
                            {
                                int n = root.LastIndexOf('\\');
                                if(n > 0)
                                {
                                    root = root.Substring(0,n+1);
                                }
                            }
                        }
                        return root;
                    }
                case ProductFolderID.WCPF_EXPRESS:
                    {
                        return GetPath(ProductFolderID.WCPF_ROOT) + "Bin\\";
                    }
                // Built on the raw BaseDirectory rather than on WCPF_MAIN, so the relative \..\
                // segment is resolved by the file system when the path is opened.
                case ProductFolderID.WCPF_MSG:
                    {
                        return AppDomain.CurrentDomain.BaseDirectory + @"\..\Msg\";
                    }
                case ProductFolderID.WCPF_PRODUCT_SETTING:
                    {
                        return AppDomain.CurrentDomain.BaseDirectory + @"\..\Setting\";
                    }
                // The two active-file entries and WCPF_GLOBAL_SETTING live under
                // CommonApplicationData, which is shared by all users, in a folder named by
                // ProductRegisterKey.
                case ProductFolderID.WCPF_ACTIVE_FILE:
                    {
                        return Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\Penpower\" + ProductRegisterKey + @"\WorldCardSync.wreg";
                    }
                case ProductFolderID.WCPF_ACTIVE_FILE_PATH:
                    {
                        return Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\Penpower\" + ProductRegisterKey + @"\";
                    }
                case ProductFolderID.WCPF_PRINT_TEMPLATE:
                    {
                        return GetPath(ProductFolderID.WCPF_MAIN) + @"..\PrintTemplate\";
                    }
                case ProductFolderID.WCPF_GLOBAL_SETTING:
                    {
                        return Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\Penpower\" + ProductRegisterKey + @"\Setting\";
                    }
                case ProductFolderID.WCPF_UPDATE:
                    {
                        string strPath = GetPersonalPath() + ProductKeyName + @"\Update";
                        return strPath;
                    }
                default:
                    return "";
            }
            
        }
    }

    /// <summary>
    /// Numbering starts at 1, so a default-initialized value of 0 matches no case and makes GetPath
    /// return "".
    /// </summary>
    public enum ProductFolderID
    {
        WCPF_MAIN = 1,
        WCPF_LOG,
        WCPF_MSG,
        WCPF_PRODUCT_SETTING,
        WCPF_DEFAULT_NEW_WORK_PROJECT,
        WCPF_DEFAULT_WORK_PROJECT,
        WCPF_DEFAULT_EXPORT,
        WCPF_ACTIVE_FILE,
        WCPF_ACTIVE_FILE_PATH,
        WCPF_PRINT_TEMPLATE,
        WCPF_PRODUCTNAME,
        WCPF_HELP,
        WCPF_ESIGN,
        WCPF_EXPRESS,
        WCPF_ROOT,
        WCPF_GLOBAL_SETTING,
        WCPF_UPDATE,
    };

    /// <summary>
    /// Numbering starts at 1. The switches in this class test PT_WCLINK, PT_WCRETAIL and PT_WCCLOUD
    /// by name.
    /// </summary>
    public enum ProductType
    {
        PT_WCLINK = 1,
        PT_WCRETAIL,
        PT_WCCLOUD,
    };
}
