/*
 * Holds per-application sync settings and persists them to per-application setting files in the
 * current project. SyncFuncSetting builds one settings object per supported application and
 * registers a subset of them in an ordered list. It drives that list through Initial (load every
 * entry from its file), DeleteAllSyncMap, and Uninitial (save every entry, then empty the list).
 * DataExchangeUserSetting carries the user-editable values such as account ID, password, tokens
 * and merge options; AppSetting adds per-application identity, capability lists, load and save
 * logic, and sync map file naming. Passwords are stored encrypted with a key derived from the
 * account ID, so the ID must be known before the password can be recovered.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

using MiriVio;
using WSBUtility;
using WSBGlobal;

using WSBScan;

using System.Security.Cryptography.X509Certificates;



using System.IO;

namespace WSBSystem
{
    /// <summary>
    /// Owns one settings object per application kind, created in the constructor and exposed
    /// through the read-only properties below; those properties return the same instances for the
    /// object's lifetime, even after Uninitial empties the list.
    /// </summary>
    public class SyncFuncSetting
    {
        public OutlookSetting     OutlookSetting
        {
            get { return m_OutlookSetting; }
        }
        public GoogleSetting   GoogleSetting
        {
            get { return m_GoogleSetting; }
        }
        public WCXFSetting   WCXFSetting
        {
            get { return m_WCXFSetting; }
        }
        
        public DbankSetting DbankSetting
        {
            get { return m_DbankSetting; }
        }
        public DropboxSetting DropboxSetting
        {
            get { return m_DropboxSetting; }
        }
        public TextSetting TextSetting
        {
            get { return m_TextSetting; }
        }
        public ImageSetting ImageSetting
        {
            get { return m_ImageSetting; }
        }
        public OutlookExpressSetting OutlookExpressSetting
        {
            get { return m_OutlookExpressSetting; }
        }
        public ACTSetting ACTSetting
        {
            get { return m_ACTSSetting; }
        }
        public LotusNoteSetting LotusNoteSetting
        {
            get { return m_LotusNoteSetting; }
        }
        public ExcelSetting ExcelSetting
        {
            get { return m_ExcelSetting; }
        }
        public AccessSetting AccessSetting
        {
            get { return m_AccessSetting; }
        }
        public CSVSetting CSVSetting
        {
            get { return m_CSVSetting; }
        }
        public VCardSetting VCardSetting
        {
            get { return m_VCardSetting; }
        }
        public SaleForceSetting SaleForceSetting
        {
            get { return m_SaleForceSetting; }
        }
        public SaleForceLeadSetting SaleForceLeadSetting
        {
            get { return m_SaleForceLeadSetting; }
        }
        public WCFSetting WCFSetting
        {
            get { return m_WCFSetting; }
        }
        public Office365Setting Office365Setting
        {
            get { return m_Office365Setting; }
        }
        public OneDriveSetting OneDriveSetting
        {
            get { return m_OneDriveSetting; }
        }
        public GoogleDriveSetting GoogleDriveSetting
        {
            get { return m_GoogleDriveSetting; }
        }
        /// <summary>
        /// Ordered list that Count, GetByIdx, Initial, Uninitial and DeleteAllSyncMap work on. It
        /// holds 15 of the 20 objects; the DbankSetting, OutlookExpressSetting, AccessSetting,
        /// OneDriveSetting and GoogleDriveSetting objects are reachable only through their
        /// properties and are not loaded, saved or cleaned by this class.
        /// </summary>
        private List<AppSetting> m_rList = new List<AppSetting>();
        private OutlookSetting m_OutlookSetting = null;
        private GoogleSetting m_GoogleSetting = null;
        private ImageSetting m_ImageSetting = null;
        private TextSetting m_TextSetting = null;
        private WCXFSetting m_WCXFSetting = null;
        private DbankSetting m_DbankSetting = null;
        private DropboxSetting m_DropboxSetting = null;
        private OutlookExpressSetting m_OutlookExpressSetting = null;
        private ACTSetting m_ACTSSetting = null;
        private LotusNoteSetting m_LotusNoteSetting = null;
        private ExcelSetting m_ExcelSetting = null;

        private AccessSetting m_AccessSetting = null;

        private CSVSetting m_CSVSetting = null;
        private VCardSetting m_VCardSetting = null;
        private SaleForceSetting m_SaleForceSetting = null;
        private SaleForceLeadSetting m_SaleForceLeadSetting = null;
        private WCFSetting m_WCFSetting = null;
        private Office365Setting m_Office365Setting = null;

        private OneDriveSetting m_OneDriveSetting = null;
        private GoogleDriveSetting m_GoogleDriveSetting = null;
        /// <summary>
        /// Number of registered entries: 15 after construction and 0 once Uninitial has run.
        /// </summary>
        public int Count
        {
            get { return m_rList.Count; }
        }
        /// <summary>
        /// Returns the entry at nIdx in registration order (0 is the Google setting, 1 the Outlook
        /// setting, and so on); an index outside 0..Count-1 throws from the list indexer.
        /// </summary>
        public AppSetting GetByIdx(int nIdx)
        {
            return m_rList[nIdx];
        }
        /// <summary>
        /// Removes the sync map files of every registered entry; each entry catches its own file
        /// errors, so an IO failure in one entry does not stop the loop.
        /// </summary>
        public void DeleteAllSyncMap()
        {
            foreach(AppSetting setting in m_rList)
            {
                setting.DeleteSyncMapFile();
            }
        }
        /// <summary>
        /// laDefaultID is passed only to the Google setting; the other objects that take an
        /// argument receive just uiTreeMode, and the Text, Image, Excel, Access, CSV and VCard
        /// settings take none.
        /// </summary>
        public SyncFuncSetting(WCLabelID laDefaultID, UI_TREEMODE uiTreeMode)
        {
            m_OutlookSetting = new OutlookSetting(uiTreeMode);
            m_GoogleSetting = new GoogleSetting(laDefaultID, uiTreeMode);
            m_WCXFSetting = new WCXFSetting(uiTreeMode);
            m_DbankSetting = new DbankSetting(uiTreeMode);
            m_DropboxSetting = new DropboxSetting(uiTreeMode);

            m_TextSetting = new TextSetting();
            m_ImageSetting = new ImageSetting();

            m_OutlookExpressSetting = new OutlookExpressSetting(uiTreeMode);

            m_ACTSSetting = new ACTSetting(uiTreeMode);
            m_LotusNoteSetting = new LotusNoteSetting(uiTreeMode);
            m_ExcelSetting = new ExcelSetting();

            m_AccessSetting = new AccessSetting();

            m_CSVSetting = new CSVSetting();
            m_VCardSetting = new VCardSetting();
            m_SaleForceSetting = new SaleForceSetting(uiTreeMode);
            m_SaleForceLeadSetting = new SaleForceLeadSetting(uiTreeMode);
            m_WCFSetting = new WCFSetting(uiTreeMode);
            m_Office365Setting = new Office365Setting(uiTreeMode);
            m_OneDriveSetting = new OneDriveSetting(uiTreeMode);
            m_GoogleDriveSetting = new GoogleDriveSetting(uiTreeMode);

            
            // Registration order fixes the indices seen through GetByIdx and the order in which
            // Initial loads and Uninitial saves the entries, so inserting or moving a line here
            // shifts every later index.
            m_rList.Add(m_GoogleSetting);
            m_rList.Add(m_OutlookSetting);

            m_rList.Add(m_Office365Setting);
            m_rList.Add(m_ACTSSetting);
            m_rList.Add(m_LotusNoteSetting);
            m_rList.Add(m_SaleForceSetting);

            m_rList.Add(m_SaleForceLeadSetting);
            m_rList.Add(m_DropboxSetting);

            m_rList.Add(m_ExcelSetting);

            m_rList.Add(m_WCXFSetting);
            m_rList.Add(m_WCFSetting);
            m_rList.Add(m_ImageSetting);
            m_rList.Add(m_TextSetting);
            m_rList.Add(m_CSVSetting);
            m_rList.Add(m_VCardSetting);

        }

        /// <summary>
        /// Loads each registered entry from its setting file via AppSetting.Init; call it after
        /// construction and before reading any entry's user values, since until then they hold only
        /// defaults.
        /// </summary>
        public void Initial()
        {
            foreach (AppSetting setting in m_rList)
            {
                if (setting != null) setting.Init();
            }
        }
        /// <summary>
        /// Saves each registered entry via AppSetting.UnInit and then empties the list, so
        /// afterwards Count is 0, GetByIdx throws and a second Initial or Uninitial does nothing;
        /// the property getters still return the objects.
        /// </summary>
        public void Uninitial()
        {
            foreach (AppSetting setting in m_rList)
            {
                if (setting != null) setting.UnInit();
            }
            m_rList.Clear();
        }

    }
    /// <summary>
    /// Holder for the user-editable values common to all application settings; AppSetting inherits
    /// it and adds persistence and file naming.
    /// </summary>
    public class DataExchangeUserSetting
    {
        /// <summary>
        /// Persisted by member name through ToString and Enum.TryParse, so renaming a member makes
        /// stored values fall back to CMM_COMBINE on load.
        /// </summary>
        public enum CATEGORY_MERGE_METHOD
        {
            CMM_KEEP_ROOT,
            CMM_COMBINE
        };
        public bool IsCheckDuplicate = false;
        public bool IsKeepCategoryInfo = true;

        private bool iskeepLoginnnn = false;
        
        public bool IsKeepLogin
        {
            get { return iskeepLoginnnn; }
            set { iskeepLoginnnn=value;}
        }

        public string ID = null;
        private string mPassword = null;
        private int mLimitCardCount = 0;
        private int mCurrentCardCount = 0;
        private string mPasswordTemp = null;

        /// <summary>
        /// Empty and null both read back as null, so callers need only a null check; the setter
        /// stores the value unchanged.
        /// </summary>
        public string Password
        {
            get { if (!string.IsNullOrEmpty(mPassword)) return mPassword; else return null; }
            set { mPassword = value; }
        }



        public int MaxCardLimit
        {
            get { return mLimitCardCount; }
            set { mLimitCardCount = value; }
        }

        public int CurrentCardNumber
        {
            get { return mCurrentCardCount; }
            set { mCurrentCardCount = value; }
        }

        /// <summary>
        /// Shares mPassword with Password on write, but its getter never reads it: it returns the
        /// fixed text "nopassword" whenever ID is non-empty and null otherwise.
        /// </summary>
        public string GooglePassword
        {
            get { if (!string.IsNullOrEmpty(ID)) return "nopassword"; else return null; }
            set { mPassword = value; }
        }
        public string PasswordTemp
        {
            get { return mPasswordTemp; }
            set { mPasswordTemp = value; }
        }
        /// <summary>
        /// Returns the same fixed text as GooglePassword, without looking at ID.
        /// </summary>
        public string GetGooglePasswordTemp()
        {
            return "nopassword";
        }
        public string DBFilePath = null;
        public string Sectorken = null;
        public SNConfilteRule CurrConfilteRule = SNConfilteRule.CR_BYDATE;


        public string OLEntryID = null;
        public string OLStoreID = null;
        public string OLFolderName = null;

        private bool v_IsFinishFirstSyncGoogleLink = false;
        public bool IsFinishFirstSyncGoogleLink
        {
            get
            {
                return v_IsFinishFirstSyncGoogleLink;
            }
            set
            {
                v_IsFinishFirstSyncGoogleLink = value;
            }
        }

        private bool m_bBackGroundSync = false;
        /// <summary>
        /// The getter reports the stored flag only while IsBackGroundavailbe holds, otherwise
        /// false; the setter stores the value as given. Because Update, Clone and SaveToFile read
        /// through this getter, they copy or write false for an account lacking an ID or either
        /// token, even if the stored flag is true.
        /// </summary>
        public bool IsBackGroundSync
        {
            get
            {
                if (this.IsBackGroundavailbe)
                {
                    return m_bBackGroundSync;
                }
                else
                {
                    return false;
                }
                
            }
            set { m_bBackGroundSync = value; }
        }
        /// <summary>
        /// True only when ID, AccessToken and RefreshToken are all non-null and non-empty.
        /// </summary>
        public bool IsBackGroundavailbe
        {
            get
            {
                if (!string.IsNullOrEmpty(ID) && !string.IsNullOrEmpty(AccessToken) && !string.IsNullOrEmpty(RefreshToken))
                {
                    return true;
                }
                return false;
            }
        }
        public bool IsExportImage = true;

        public bool IsSupportGoogleDrive = false;


        /// <summary>
        /// Tokens start as empty strings rather than null, and DefaultValue resets them the same
        /// way.
        /// </summary>
        public string AccessToken = "";

        public string RefreshToken = "";

        public bool IsTrial { get; set; } = true;

        public string SFIdentityUrl = null;
        public CATEGORY_MERGE_METHOD CategoryMergeMetohd = CATEGORY_MERGE_METHOD.CMM_COMBINE;
        
        
        /// <summary>
        /// Fields already carry initial values above; DefaultValue repeats most of them so a later
        /// reset gives the same state as a new object.
        /// </summary>
        public DataExchangeUserSetting()
        {
            this.DefaultValue();
        }

        /// <summary>
        /// Restores the user values to their defaults, writing the background flag's backing field
        /// directly so the token check in the setter path is not involved. Card counts, IsTrial,
        /// PasswordTemp and SFIdentityUrl are not touched here, so on a reused object they keep
        /// their current values.
        /// </summary>
        public void DefaultValue()
        {
            CurrConfilteRule = SNConfilteRule.CR_BYDATE;
            IsCheckDuplicate = false;
            IsKeepCategoryInfo = true;
            IsExportImage = true;

            
            IsKeepLogin = false;

            
            CategoryMergeMetohd = CATEGORY_MERGE_METHOD.CMM_COMBINE;
            ID = null;
            Password = null;
            DBFilePath = null;
            Sectorken = null;


            OLEntryID = null;
            OLStoreID = null;
            OLFolderName = null;
            
            m_bBackGroundSync = false;

            IsFinishFirstSyncGoogleLink = false;

            AccessToken = "";
            RefreshToken = "";
            IsSupportGoogleDrive = false;
        }

    }
    /// <summary>
    /// One application's settings: identity (AppID, names, target label), capability lists, the
    /// inherited user values, their persistence in the project's setting file, and the paths of its
    /// sync map files.
    /// </summary>
    public class AppSetting : DataExchangeUserSetting
    {
        public bool IsShortNameString {get;set;}
        public bool IsOptionable { get; set; }
        public bool SalesforceUseSandbox = false;
        public long SubscriptionExpiredUnixTime;
        /// <summary>
        /// Capability lists start empty and nothing in this class adds to them, so on a bare
        /// AppSetting every IsSupportFunc, IsConfliteSupport, IsEnableOpt and IsSupportTargetLabel
        /// call returns false.
        /// </summary>
        protected List<SNSupportFunc> m_supportfunc = new List<SNSupportFunc>();
        protected List<SNConfilteRule> m_Confurule = new List<SNConfilteRule>();

        protected List<SNOpt> m_EnableOpt = new List<SNOpt>();
        protected List<WCLabelID> m_supportTargetLabel = new List<WCLabelID>();
        /// <summary>
        /// Linear scan of m_supportfunc that returns on the first equal entry.
        /// </summary>
        public bool IsSupportFunc(SNSupportFunc sf)
        {
            foreach (SNSupportFunc f in m_supportfunc)
            {
                if (sf == f)return true;
            }
            return false;
        }
        public bool IsConfliteSupport(SNConfilteRule snfr)
        {
            foreach (SNConfilteRule f in m_Confurule)
            {
                if (snfr == f) return true;
            }
            return false;
        }
        /// <summary>
        /// Counts every member of SNConfilteRule, not just the supported ones; pair it with
        /// GetConfilteByIdx to walk all rules and with IsConfliteSupport to filter them.
        /// </summary>
        public int ConfilteRuleCount
        {
            get
            {
                return Enum.GetValues(typeof(SNConfilteRule)).Length;
            }
        }
        /// <summary>
        /// Enum.GetValues returns members sorted by underlying value, so nIdx follows that order;
        /// an index at or beyond ConfilteRuleCount throws.
        /// </summary>
        public SNConfilteRule GetConfilteByIdx(int nIdx)
        {
            return (SNConfilteRule)Enum.GetValues(typeof(SNConfilteRule)).GetValue(nIdx);
        }
        /// <summary>
        /// Chooses the display text by IsShortNameString, which the constructor sets to false, so
        /// the full name shows unless a caller switches it.
        /// </summary>
        public override string ToString()
        {
            if(this.IsShortNameString) return this.ShortName;
            else
            return this.FullName;
            
        }
        protected string m_strShortName = null;
        protected string m_strFullName = null;
        protected WCLabelID m_TargetLabel = WCLabelID.LABEL_ZERO;
        /// <summary>
        /// Google until another value is assigned (Clone copies it); KeyName and every file name
        /// below derive from it.
        /// </summary>
        protected APPID m_AppID = MiriVio.APPID.Google;

        public APPID AppID
        {
            get {return m_AppID;}
        }

        /// <summary>
        /// The enum member name, e.g. "Google" for APPID.Google, used as the prefix of the setting
        /// file and of every sync map file.
        /// </summary>
        protected string KeyName
        {
            get { return m_AppID.ToString(); }
        }
        /// <summary>
        /// Init and UnInit are the load and save hooks that SyncFuncSetting.Initial and Uninitial
        /// call.
        /// </summary>
        public void Init()
        {
            LoadFromFile();
        }
        public void UnInit()
        {
            SaveToFile();
        }
        /// <summary>
        /// Key name plus "Sync.Setting", e.g. "GoogleSync.Setting"; empty when no system object
        /// exists, in which case SyncMapFile is empty too.
        /// </summary>
        public string SettingFileName
        {
            get
            {
                if (WSSystem.GetSystem() != null)
                {
                    return this.KeyName + "Sync.Setting";
                }
                else return "";
            }
        }
        
        public WCLabelID CurrTargetLabel
        {
            get { return m_TargetLabel; }
        }
        
        /// <summary>
        /// Linear scan over the supported labels; an empty list gives false for every label.
        /// </summary>
        public bool IsSupportTargetLabel(WCLabelID nLabel)
        {
            foreach (WCLabelID l in m_supportTargetLabel)
            {
                if (nLabel == l) return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the live list, not a copy, so a caller's changes alter this object's supported
        /// labels and those of any clone sharing the list.
        /// </summary>
        public List<WCLabelID> GetSupportLabels()
        {
            return m_supportTargetLabel;
        }
        /// <summary>
        /// Linear scan over the enabled options; SyncMapFile relies on this to pick its naming
        /// scheme.
        /// </summary>
        public bool IsEnableOpt(SNOpt snopt)
        {
            
            foreach (SNOpt opt in m_EnableOpt)
            {
                if (snopt == opt)
                {
                    return true;
                }
            }
            return false;
        }
        
        
        public string ShortName
        {
            get { return m_strShortName; }
        }
        public string FullName
        {
            get { return m_strFullName; }
        }
        
        
        
        /// <summary>
        /// Sets only the naming and sandbox flags; user values come from the base constructor's
        /// DefaultValue and identity fields from their initializers.
        /// </summary>
        public AppSetting()
        {
            IsShortNameString = false;
            SalesforceUseSandbox = false;
        }

        
        
        
        /// <summary>
        /// Copies user-editable values from ast but leaves identity untouched: AppID, names, target
        /// label, IsOptionable and the capability lists keep this object's values, so it suits
        /// writing an edited copy back. Password is read through its getter, so an empty source
        /// password arrives as null.
        /// </summary>
        public void Update(AppSetting ast)
        {
            this.Password = ast.Password;
            this.ID = ast.ID;
            this.CurrConfilteRule = ast.CurrConfilteRule;
            this.DBFilePath = ast.DBFilePath;
            this.Sectorken = ast.Sectorken;
            this.IsCheckDuplicate = ast.IsCheckDuplicate;
            this.IsExportImage = ast.IsExportImage;
            this.IsKeepLogin = ast.IsKeepLogin;
            this.CategoryMergeMetohd = ast.CategoryMergeMetohd;
            this.IsKeepCategoryInfo = ast.IsKeepCategoryInfo;
            
            this.OLEntryID = ast.OLEntryID;
            this.OLStoreID = ast.OLStoreID;
            this.OLFolderName = ast.OLFolderName;
            this.IsBackGroundSync = ast.IsBackGroundSync;
            this.IsKeepLogin = ast.IsKeepLogin;

            this.IsTrial = ast.IsTrial;
            this.CurrentCardNumber = ast.CurrentCardNumber;
            this.MaxCardLimit = ast.MaxCardLimit;
            this.SubscriptionExpiredUnixTime = ast.SubscriptionExpiredUnixTime;
            this.SalesforceUseSandbox = ast.SalesforceUseSandbox;
            this.AccessToken = ast.AccessToken;
            this.RefreshToken = ast.RefreshToken;
            this.IsFinishFirstSyncGoogleLink = ast.IsFinishFirstSyncGoogleLink;
            this.IsSupportGoogleDrive = ast.IsSupportGoogleDrive;
            this.SFIdentityUrl = ast.SFIdentityUrl;
        }
        /// <summary>
        /// Produces a plain AppSetting, not the derived type, with identity and user values copied.
        /// The capability lists are shared by reference, so changing them on either object affects
        /// both; IsShortNameString and PasswordTemp are not copied and keep their defaults.
        /// </summary>
        public AppSetting Clone()
        {
            AppSetting ast = new AppSetting();
            
            ast.Password = this.Password;
            ast.ID = this.ID;
            ast.CurrConfilteRule = this.CurrConfilteRule;
            ast.DBFilePath = this.DBFilePath;
            ast.Sectorken = this.Sectorken;
            ast.IsCheckDuplicate = this.IsCheckDuplicate;
            ast.IsExportImage = this.IsExportImage;
            ast.CategoryMergeMetohd = this.CategoryMergeMetohd;
            ast.IsKeepCategoryInfo = this.IsKeepCategoryInfo;
            
            ast.m_EnableOpt = this.m_EnableOpt;
            ast.m_supportfunc = this.m_supportfunc;
            ast.m_supportTargetLabel = this.m_supportTargetLabel;
            ast.m_strShortName = this.m_strShortName;
            ast.m_strFullName = this.m_strFullName;
            ast.m_TargetLabel = this.m_TargetLabel;
            ast.m_AppID = this.m_AppID;
            ast.m_Confurule = this.m_Confurule;
            ast.IsOptionable = this.IsOptionable;
            ast.OLFolderName = this.OLFolderName;
            ast.OLEntryID = this.OLEntryID;
            ast.OLStoreID = this.OLStoreID;
            ast.IsBackGroundSync = this.IsBackGroundSync;
            ast.IsKeepLogin = this.IsKeepLogin;

            ast.AccessToken = this.AccessToken;
            ast.RefreshToken = this.RefreshToken;
            ast.IsFinishFirstSyncGoogleLink = this.IsFinishFirstSyncGoogleLink;
            ast.IsSupportGoogleDrive = this.IsSupportGoogleDrive;

            ast.IsTrial = this.IsTrial;
            ast.CurrentCardNumber = this.CurrentCardNumber;
            ast.MaxCardLimit = this.MaxCardLimit;
            ast.SubscriptionExpiredUnixTime = this.SubscriptionExpiredUnixTime;
            ast.SalesforceUseSandbox = this.SalesforceUseSandbox;
            ast.SFIdentityUrl = this.SFIdentityUrl;
            
            return ast;
        }
        /// <summary>
        /// An empty SyncMapFile (no system, or a required ID or database path missing) makes
        /// File.Exists return false.
        /// </summary>
        public bool IsSyncFileExist()
    {
        if (System.IO.File.Exists(this.SyncMapFile))
        {
            return true;
        }
        return false;
    }
    public DateTime GetLastSyncTime()
    {
        
        return DateTime.Now;
    }
    /// <summary>
    /// Deletes the group, main, work and source map files in that order, skipping any that do not
    /// exist. One catch covers all four, so an error on one file leaves the later ones in place
    /// without any report.
    /// </summary>
    public void DeleteSyncMapFile()
    {
        try
        {
            if (System.IO.File.Exists(this.SyncGroupMapFile))
            {

                System.IO.File.Delete(this.SyncGroupMapFile);
            }
            if (System.IO.File.Exists(this.SyncMapFile))
            {

                System.IO.File.Delete(this.SyncMapFile);
            }
            if (System.IO.File.Exists(this.WorkSyncMapFile))
            {

                System.IO.File.Delete(this.WorkSyncMapFile);
            }
            if (System.IO.File.Exists(this.SourceSyncMapFile))
            {

                System.IO.File.Delete(this.SourceSyncMapFile);
            }
        }
        catch (Exception){}
    }


        /// <summary>
        /// Hashes the text with MD5 over the platform default encoding and returns the 16-byte
        /// digest as Base64, 24 characters ending in "==". Base64 may contain '/' and '+', which is
        /// why SyncMapFile passes the result through RemoveNotvalidateChar.
        /// </summary>
        private string GetMD5(string strSource)
    {
       byte[] inputBytes = System.Text.Encoding.Default.GetBytes(strSource);
       MD5 mD5 = MD5.Create();
        byte[] bytes = mD5.ComputeHash(inputBytes);
        return Convert.ToBase64String(bytes);
    }

        /// <summary>
        /// Companion files share the main map file's path plus one letter: "s" here, "w" for the
        /// work file, "g" for the group file, so "Google.sync" becomes "Google.syncs". When the
        /// main path is empty they are empty too, and DeleteSyncMapFile's Exists checks skip them.
        /// </summary>
        public string SourceSyncMapFile
    {
        get
        {
            
            string strFile = this.SyncMapFile;
            if(!string.IsNullOrEmpty(strFile)) return this.SyncMapFile + "s";
            else return "";

        }
    }


 
        public string WorkSyncMapFile
    {
        get
        {
            string strFile = this.SyncMapFile;
            if (!string.IsNullOrEmpty(strFile)) return this.SyncMapFile + "w";
            else return "";
        }
    }

        public string SyncGroupMapFile
    {
        get
        {
            string strFile = this.SyncMapFile;
            if (!string.IsNullOrEmpty(strFile)) return this.SyncMapFile + "g";
            else return "";
        }
    }

        /// <summary>
        /// Builds the map file path in a "syncmap" subfolder of the project's setting folder,
        /// returning empty when no system exists or a required value is missing. With OP_ID the
        /// name holds the target label and account ID (plus the database path if OP_DBPATH is
        /// enabled); with OP_SEL_OL_FOLDER it holds hashes of the store and entry IDs; otherwise it
        /// is just the key name. Different accounts, databases or folders thus get separate map
        /// files.
        /// </summary>
        public string SyncMapFile
    {
        get
        {
            

            
                if (WSSystem.GetSystem() != null)
                {
                    if (this.IsEnableOpt(SNOpt.OP_ID))
                    {
                        if (this.ID != null && this.ID.Length > 0)
                        {
                            string strAdd = null;
                            if (this.IsEnableOpt(SNOpt.OP_DBPATH))
                            {
                                if (DBFilePath != null && DBFilePath.Length > 0 &&
                                    this.ID != null && this.ID.Length > 0)
                                {
                                    string strDBPath = this.DBFilePath;
                                    // Separators are flattened so the path fits in one file name:
                                    // ID "u" with DBFilePath "C:\data\x.db" gives
                                    // "u_C__data_x_db".
                                    strDBPath = strDBPath.Replace("\\", "_");
                                    strDBPath = strDBPath.Replace(".", "_");
                                    strDBPath = strDBPath.Replace(":", "_");
                                    strAdd = this.ID + "_" + strDBPath;
                                }
                                else return "";
                            }
                            else
                            {
                                strAdd = this.ID;
                            }
                            WSUtility.ReplaceString("@", "__", ref strAdd);
                            // For APPID.Google and label LABEL_ZERO the file name begins
                            // "Google_LABEL_ZERO_", followed by the adjusted ID text and ".sync";
                            // GetPath's folder text is joined directly, with no separator added.
                            return WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_SETTING) + @"syncmap\" + this.KeyName + "_" + this.CurrTargetLabel.ToString() + "_" + strAdd + ".sync";
                        }
                        else return "";
                    }
                    else
                    {
                        if (this.IsEnableOpt(SNOpt.OP_SEL_OL_FOLDER))
                        {
                            // Hashing turns the store and entry IDs into fixed-length text; the
                            // target label is not part of this name.
                            string strStoreHashCode = GetMD5(OLStoreID);

                            string strEntryHashCode = GetMD5(OLEntryID);

                            RemoveNotvalidateChar(ref strStoreHashCode);
                            RemoveNotvalidateChar(ref strEntryHashCode);
                            return WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_SETTING) + @"syncmap\" + this.KeyName + "_"  + strStoreHashCode + "_" + strEntryHashCode + ".sync";
                        }
                        else
                        {
                            // Without either option there is one map file per application, such as
                            // "Google.sync".
                            return WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_SETTING) + @"syncmap\" + this.KeyName + ".sync";
                        }
                    }
                    
                    
                }
                else return "";
            
        }
    }
        /// <summary>
        /// Strips backslash, slash, asterisk and question mark from the text by way of
        /// WSUtility.ReplaceAllString; '+' and '=' from Base64 are left in place.
        /// </summary>
        private void RemoveNotvalidateChar(ref string strPath)
        {
            WSUtility.ReplaceAllString(@"\", "", ref strPath);
            WSUtility.ReplaceAllString(@"/", "", ref strPath);
            WSUtility.ReplaceAllString("*", "", ref strPath);
            WSUtility.ReplaceAllString("?", "", ref strPath);
        }
        public void ClearMapFile()
        {
        }
        /// <summary>
        /// Reads the user values from this application's setting file under section "UserSetting".
        /// ID must be read before Password, because the stored password is hex text of a cipher
        /// keyed on the ID. Values that fail to parse, including missing keys, fall back to the
        /// defaults on each line; key names must match those written by SaveToFile.
        /// </summary>
        public void LoadFromFile()
        {
            string strValue = null;
       
            // The "IsSupportGoogleDrive" key only steers the stored file here: if it is absent and
            // this is GoogleSync.Setting, the whole file is deleted before the remaining reads; if
            // it holds "False" it is rewritten as "True". The IsSupportGoogleDrive property itself
            // is not assigned during loading.
            WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "IsSupportGoogleDrive", out strValue);
            if (string.IsNullOrEmpty(strValue))
            {
                if(this.SettingFileName == "GoogleSync.Setting") WSSystem.GetSystem().GetCurrProject().DeleteSettingFile(this.SettingFileName);
            }
            else
            {
                if (strValue == "False")
                {
                    WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "IsSupportGoogleDrive", "True");
                }
            }
            
			WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "ID", out this.ID);
            string strPW = "";
			WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "Password", out strPW);
            // The hex text becomes bytes and is decrypted with the ID; a decryption failure yields
            // an empty string, which the Password getter then reports as null.
            byte[] hex = WSUtility.HexToByte(strPW);
            this.Password = decrypt(hex , this.ID);
			WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "DBFilePath", out this.DBFilePath);
			WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "Sectorken", out this.Sectorken);

            WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "OLEntryID", out this.OLEntryID);
            WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "OLStoreID", out this.OLStoreID);
            WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "OLFolderName", out this.OLFolderName);


            // bool.TryParse accepts "True" or "False" in any case, matching what bool.ToString
            // writes in SaveToFile.
            WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "IsCheckDuplicate", out strValue);
            bool bValue;
            if (Boolean.TryParse(strValue, out bValue)) IsCheckDuplicate = bValue;
            else IsCheckDuplicate = false;
            WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "IsExportImage", out strValue);
            
            if (Boolean.TryParse(strValue, out bValue)) IsExportImage = bValue;
            else IsExportImage = true; //default value
            


			WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "CategoryMergeMetohd", out strValue);
            CATEGORY_MERGE_METHOD emerge;
            if (Enum.TryParse<CATEGORY_MERGE_METHOD>(strValue, out emerge)) CategoryMergeMetohd = emerge;
            else CategoryMergeMetohd = CATEGORY_MERGE_METHOD.CMM_COMBINE;

			WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "CurrConfilteRule", out strValue);
            SNConfilteRule srule;
            if (Enum.TryParse<SNConfilteRule>(strValue, out srule)) CurrConfilteRule = srule;
            else CurrConfilteRule = SNConfilteRule.CR_BYDATE; //default value
			WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "IsKeepCategoryInfo", out strValue);
            if (Boolean.TryParse(strValue, out bValue)) IsKeepCategoryInfo = bValue;
            else IsKeepCategoryInfo = true;
			WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "IsBackGroundSync", out strValue);
            // The setter stores this flag even though the tokens are read only further down; the
            // getter applies the token check whenever it is read later.
            if (Boolean.TryParse(strValue, out bValue)) IsBackGroundSync = bValue;
            else IsBackGroundSync = false;
			WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "IsKeepLogin", out strValue);
            if (Boolean.TryParse(strValue, out bValue)) IsKeepLogin = bValue;
            else IsKeepLogin = false;
            // The stored key "IsFirstSyncGoogleLinkTwo" differs from the property name; SaveToFile
            // writes the same key, so both must change together.
            WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "IsFirstSyncGoogleLinkTwo", out strValue);
            if (Boolean.TryParse(strValue, out bValue)) IsFinishFirstSyncGoogleLink = bValue;
            else IsFinishFirstSyncGoogleLink = false;

            WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "AccessToken", out this.AccessToken);

            WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "RefreshToken", out this.RefreshToken);

            // Trial status, card counters and subscription expiry are read only for the two
            // APPID.SaleForce kinds; for other applications these fields keep their current
            // values.
            if (AppID == APPID.SaleForce || AppID == APPID.SaleForceLead)
            {
                WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "IsTrial", out strValue);
                bool bvalue;
                if (Boolean.TryParse(strValue, out bvalue)) IsTrial = bvalue;
                else IsTrial = true;

                WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "CurrentCardNumber", out strValue);
                int intvalue;
                if (Int32.TryParse(strValue, out intvalue)) CurrentCardNumber = intvalue;
                else CurrentCardNumber = 0;

                WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "MaxCardLimit", out strValue);
                if (Int32.TryParse(strValue, out intvalue)) MaxCardLimit = intvalue;
                else
                {
                    // 50 is the card limit used when no parsable limit is stored.
                    MaxCardLimit = 50; 
                }


                // The identity URL and sandbox flag are read only for APPID.SaleForce, not for the
                // lead variant.
                if (AppID == APPID.SaleForce)
                {
                    WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "SFIdentityUrl", out SFIdentityUrl);
                    WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "SalesforceUseSandbox", out strValue);
                    if (Boolean.TryParse(strValue, out bvalue)) SalesforceUseSandbox = bvalue;
                    else
                    {
                        SalesforceUseSandbox = false;
                    }
                }

                // An unparsable or missing expiry becomes 0.
                WSSystem.GetSystem().GetCurrProject().GetSettingValue(this.SettingFileName, "UserSetting", "SubscriptionExpiredUnixTime", out strValue);
                if (!Int64.TryParse(strValue, out SubscriptionExpiredUnixTime))
                {
                    SubscriptionExpiredUnixTime = 0;
                }
            }
         }
        /// <summary>
        /// Deletes only this application's setting file; the sync map files are removed separately
        /// by DeleteSyncMapFile.
        /// </summary>
        public void DeleteFile()
        {
            WSSystem.GetSystem().GetCurrProject().DeleteSettingFile(this.SettingFileName);
        }
        /// <summary>
        /// Returns null when either the password or the ID is null or empty, otherwise the Rijndael
        /// ciphertext of the UTF-8 password. The 16-byte MD5 digest of the UTF-8 ID serves as both
        /// key and IV under the class defaults (128-bit block, CBC, PKCS7 padding), so output
        /// length is the password length rounded up to the next multiple of 16: 5 bytes give 16, 16
        /// bytes give 32.
        /// </summary>
        public static byte[] encrypt(string string_PW, string string_ID)
        {
            if (!string.IsNullOrEmpty(string_PW) && !string.IsNullOrEmpty(string_ID))
            {
                byte[] pw = Encoding.UTF8.GetBytes(string_PW);
                byte[] key = Encoding.UTF8.GetBytes(string_ID);

                MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
                byte[] password = md5Provider.ComputeHash(key);

                RijndaelManaged cipher = new RijndaelManaged();
                ICryptoTransform encryptor = cipher.CreateEncryptor(password, password);

                byte[] byte_ciphertext = encryptor.TransformFinalBlock(pw, 0, pw.Length);
                return byte_ciphertext;
            }
            else return null;
        }
        /// <summary>
        /// Reverses encrypt by deriving the same key and IV from the ID, so a changed ID cannot
        /// recover an existing password. Any exception in the final transform, such as bad padding
        /// from a different ID, is caught and an empty string is returned.
        /// </summary>
        public static string decrypt(byte[] byte_ciphertext, string string_ID)
        {
            byte[] key = Encoding.UTF8.GetBytes(string_ID);

            MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
            byte[] password = md5Provider.ComputeHash(key);

            RijndaelManaged cipher = new RijndaelManaged();
            ICryptoTransform decryptor = cipher.CreateDecryptor(password, password);

            string result = "";
            try
            {
                byte[] result_byte_decrypted = decryptor.TransformFinalBlock(byte_ciphertext, 0, byte_ciphertext.Length);
                result = Encoding.UTF8.GetString(result_byte_decrypted);
            }
            catch (Exception){}
            return result;
        }
        /// <summary>
        /// Writes the user values back under the same keys LoadFromFile reads, doing nothing when
        /// the system has no current project. The background flag is written through its getter, so
        /// it is saved as false whenever the ID or a token is missing.
        /// </summary>
        public void SaveToFile()
        {
            if (WSSystem.GetSystem().GetCurrProject() != null)
            {
                // The password is encrypted with the current ID, so ID and password must be saved
                // and reloaded as a pair.
                byte[] encrypted_pw = encrypt(Password, ID);
                string pw = WSUtility.ByteToHexString(encrypted_pw);
			    WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "ID", this.ID);
                WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "Password", pw);
			    WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "DBFilePath", this.DBFilePath);
			    WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "Sectorken", this.Sectorken);

                WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "OLStoreID", this.OLStoreID);
                WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "OLEntryID", this.OLEntryID);
                WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "OLFolderName", this.OLFolderName);
			


				string strValue = IsCheckDuplicate.ToString();
			    WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "IsCheckDuplicate", strValue);
			    strValue = IsKeepCategoryInfo.ToString();
			    WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "IsKeepCategoryInfo", strValue);
			    strValue = IsExportImage.ToString();
			    WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "IsExportImage", strValue);
			    strValue = CategoryMergeMetohd.ToString();
			    WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "CategoryMergeMetohd", strValue);
			    strValue = CurrConfilteRule.ToString();
			    WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "CurrConfilteRule", strValue);
			    strValue = IsBackGroundSync.ToString();
			    WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "IsBackGroundSync", strValue);
			    strValue = IsKeepLogin.ToString();
			    WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "IsKeepLogin", strValue);
                strValue = IsFinishFirstSyncGoogleLink.ToString();
                WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "IsFirstSyncGoogleLinkTwo", strValue);

                strValue = AccessToken.ToString();
                WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "AccessToken", strValue);
                strValue = RefreshToken.ToString();
                WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "RefreshToken", strValue);
                // Written as held in memory; on the next load only the stored text is adjusted, as
                // described in LoadFromFile.
                strValue = IsSupportGoogleDrive.ToString();
                WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "IsSupportGoogleDrive", strValue);

			    // Same APPID.SaleForce split as in LoadFromFile, with the identity URL and sandbox
			    // flag again limited to APPID.SaleForce; keep the two blocks in step.
			    if (AppID == APPID.SaleForce || AppID == APPID.SaleForceLead)
			    {
				    strValue = IsTrial.ToString();
				    WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "IsTrial", strValue);

                    strValue = CurrentCardNumber.ToString();
                    WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "CurrentCardNumber", strValue);

                    strValue = MaxCardLimit.ToString();
                    WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "MaxCardLimit", strValue);

				    if (AppID == APPID.SaleForce)
                    {
                        WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "SFIdentityUrl", SFIdentityUrl);

                        WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "SalesforceUseSandbox", SalesforceUseSandbox.ToString());
                    }

                    strValue = SubscriptionExpiredUnixTime.ToString();
                    WSSystem.GetSystem().GetCurrProject().SetSettingValue(this.SettingFileName, "UserSetting", "SubscriptionExpiredUnixTime", strValue);

                }
            }
        }
        /// <summary>
        /// Sets the text ToString shows while IsShortNameString is false; the short name has no
        /// setter in this class.
        /// </summary>
        public void SetAppFullName(string name)
        {
            m_strFullName = name;
        }
    }
}
