/*
 * Declares the application's shared enumerations: view modes, option pages, command ids, startup
 * error codes, social-network options, sync and duplicate states, translation languages and
 * string-table ids. None of these types holds logic. Other code compares, stores or passes their
 * numeric values, so those numbers matter. Many members have no initializer and so take the
 * previous member's value plus one. Inserting or reordering members therefore changes every later
 * number.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace WSBSystem
{
	/// <summary>
	/// Values start at 1, so a default ViewMode of 0 matches no named view.
	/// </summary>
	public enum ViewMode
	{
		VM_LIST = 1,
		VM_DETAIL = 2,
		VM_IMAGE = 3,
		VM_PRINT_PREVIEW = 4,
		VM_PRINT_TEMPLATE_EDIT = 5
	};

	/// <summary>
	/// Only the first member has a value. OPID_SCAN through OPID_ONLINEUPDATE follow as 2 to 8.
	/// </summary>
	public enum OptionID
	{
		OPID_GENERAL = 1,
		OPID_SCAN,
		OPID_DISPLAY_FIELD,
		OPID_USERDEFINE,
		OPID_PERSONALINFO,
		OPID_RECOG ,
		OPID_DATAEXCHANGE ,
		OPID_ONLINEUPDATE,
	};

    public enum ScanFuncType
    {
        /// <summary>
        /// SFT_BOTH is 3, the same number as SFT_OFFLINE | SFT_ONLINE (1 | 2). The enum has no
        /// Flags attribute, so the combined case is its own named member.
        /// </summary>
        SFT_NONE=0,
        SFT_OFFLINE=1,
        SFT_ONLINE=2,
        SFT_BOTH=3,
    }

	public enum SendMailType
	{
		mailto = (1),
		mailcc = (2),
		mailbcc = (3),
		mailattachment = (4)
	};

	public enum Searchtype
	{
		/// <summary>
		/// ST_ADVANCE has no initializer and takes 1.
		/// </summary>
		ST_SIMP=0,
		ST_ADVANCE
	};
    public enum PrintRange
    {
        PRINT_ALL = 0,
        PRINT_SEL_CATEGORY = 1,
        PRINT_SEL_CURRENT = 2
    }

	/// <summary>
	/// Starts at 1, so the zero default is not a defined action.
	/// </summary>
	public enum CardCollectionArgActions
	{
		ADD_ACT =(1),
		ADD_SELECT_ACT = (2),
		Delete_ACT = (3)
	};

	public enum CMDID
	{
		/// <summary>
		/// From CMOpenGoogleAddress = 2 each id counts up by one, so CMSendMail is 3 and
		/// CMUpdateRecentlyList is 38. Adding a member anywhere but the end shifts every later id.
		/// </summary>
		CMSWitchView =(1),
		CMOpenGoogleAddress = 2,
		CMSendMail,
		CMOpenWeb,
		CMMergeCard,
		CMSeparateCard,
		CMExportCard,
		CMDeleteCard,
		CMRestoreCard,
		CMPasteCard,
		CMMakeUnEdit,
		CMMakeEdit,
		CMDDisplayOpt,
		CMSetCategory,
		CMPrjoectOperate,
		CMChangeLabel,
		CMGoogleSetting,
		CMCheckProject,
		CMSearchSocialNetwork,
        CMBackMainView,
        CMPreviewZoomIn,
        CMPreviewZoomOut,
        CMPrintOut,
        CMScanWizard,
        CMHideScanLogo,
        CMCheckDBFormat,
        CMRunSync,
        CMShowHint,
        CMUpdateSyncStatus,
        CMCheckGoogleSyncEnable,
        CMEnableCompareResult,
        CMSkypeAction,
        CMSkype,
        CMRoutePlan,
        CM_GoogleSyncWork,
        CM_ShowActionPanel,
		CM_Translate,
        CMUpdateRecentlyList
	};

    public enum ER_InitSys
    {
        /// <summary>
        /// Zero means success and every failure is nonzero. Failures count from 1 for
        /// ER_IS_OBJECT_INFO_INITFAIL up to 15 for ER_IS_SCANNER_DRIVER_FAIL.
        /// </summary>
        ER_IS_SUCESS = 0,
        ER_IS_OBJECT_INFO_INITFAIL,
        ER_IS_SCANPRODUCT_NOT_SUPPORT,
        ER_IS_SCAN_INITFAIL,
        ER_IS_PROJECT_INIT_FAIL,
        ER_IS_KERNEL_INIT_FAIL,
        ER_IS_KERNEL_SERIAL_FAIL,
        ER_IS_PROJECT_CANOT_CREATED,
        ER_IS_PROJECT_READ_ONLY,
        ER_IS_PROJECT_CANNT_OPEND,
        ER_IS_PROJECT_CREATE_EXIST_ERROR,
        ER_IS_EXIT,
        ER_IS_DB_NEEDPASSWORD,
        ER_IS_OS_CORRUPTED,
        ER_IS_SELECT_PROJECT,
        ER_IS_SCANNER_DRIVER_FAIL,
    }

    public enum UI_Focus_Panel
    {
        UIFP_CATEGORY =1,
        UIFP_LIST_OR_IMAGE =2,
        UIFP_OTHER=3
    }
    public enum UI_DataRange
    {
        UIDR_Label =1,
        UIDR_Selected =2,
        UIDR_InView =3,
        UIDR_InCategory =4,
    }

    public enum SN_TYPE
    {
        /// <summary>
        /// Starts at 0, unlike many enums here, so default(SN_TYPE) is SN_FACEBOOK.
        /// </summary>
        SN_FACEBOOK = 0,
        SN_TWITER,
        SN_LINKEDIN,
        SN_SWEIBO,
    }

    public enum SNOpt
    {
        /// <summary>
        /// No member has an initializer, so values run from 0 (OP_ID) to 15 (OP_ISKEEPLOGIN), and
        /// default(SNOpt) equals OP_ID.
        /// </summary>
        OP_ID,
        OP_PW,
        OP_CONFILTE,
        OP_DBPATH,
        OP_SECTORKEN,
        OP_CLEARSYNCMAP,
        OP_CLEARIDPW,
        OP_ISCHKDUPLICATE,
        OP_ISIMPORTCATEINFO,
        OP_SEL_OL_FOLDER,
        OP_EXPORTFIELDSETTING,
        OP_SUPPORTBGSYNC,
        OP_EXPORT_IMAGE,
        OP_VERTIFY_ACCOUNT,
        OP_SHOW_CATEGORY_IMP_METHOD,
        OP_ISKEEPLOGIN
    }

    public enum SNSupportFunc
    {
        /// <summary>
        /// SF_EXPORT and SF_IMPORT follow as 2 and 3.
        /// </summary>
        SF_SYNC = 1,
        SF_EXPORT,
        SF_IMPORT,
    }

   public enum SNConfilteRule
   {
       /// <summary>
       /// CR_WCWIN and CR_BYDATE follow as 2 and 3. A value of 0 is not a defined rule.
       /// </summary>
       CR_APPWIN = 1,
       CR_WCWIN,
       CR_BYDATE,

   }
     
    public enum DBCopy_Status
    {
         /// <summary>
         /// Success is 0, so a default DBCopy_Status reads as success. The error members run from 1
         /// to 5.
         /// </summary>
         DBCopy_Success,
         DBCopy_Disk_Memory_Not_Enough,
         DBCopy_Input_Info_Error,
         DBCopy_Source_Folder_Not_Exist,
         DBCopy_CreateFolder_Error,
         DBCopy_Copy_Error
    }

    public enum DuplicateActionType
    {
        /// <summary>
        /// None = 0 makes it the value of any uninitialized field of this type.
        /// </summary>
        None = 0,
        Marge = 1,
        Delete = 2
    }

    public enum DuplicateResultBarType
    {
        /// <summary>
        /// None = 0 here as well, and the other bar types run from 1 to 3.
        /// </summary>
        None = 0,
        FindDuplicate = 1,
        FindTheSameName = 2,
        SyncCard = 3
    }

    public enum GoogleSyncWork
    {
        /// <summary>
        /// GSW_STOP is 0 and GSW_START is 1, so default(GoogleSyncWork) is GSW_STOP.
        /// </summary>
        GSW_STOP,
        GSW_START,
    }

    public enum RoutePlanType
    {
        RPT_START = 0,
        RPT_END = 1,
    }
    /// <summary>
    /// Members after SA_CALL_PHONE = 1 count up, so SA_CALL_ID is 2 and SA_ADDNEW is 6.
    /// </summary>
    public enum SkypeAction { SA_CALL_PHONE=1,
     SA_CALL_ID,
     SA_MSG,
     SA_SMS,
     SA_ISINLIST,
     SA_ADDNEW
    
    }
       public enum TranslateCharSet
        { 
            /// <summary>
            /// Only the first language has a value, and the rest follow by position. That makes
            /// PPTRANSLATION_LANG_YIDDISH 52, PPTRANSLATION_LANG_ARMENIAN 53 and
            /// PPTRANSLATION_LANG_PUNJABI 78.
            /// </summary>
            PPTRANSLATION_LANG_AFRIKAANS = 1,
            PPTRANSLATION_LANG_ALBANIAN   ,
            PPTRANSLATION_LANG_ARABIC     ,
            PPTRANSLATION_LANG_BELARUSIAN ,
            PPTRANSLATION_LANG_BULGARIAN  ,
            PPTRANSLATION_LANG_CATALAN    ,
            PPTRANSLATION_LANG_CHINESE_SIMPLIFIED   ,
            PPTRANSLATION_LANG_CHINESE_TRADITIONAL  ,
            PPTRANSLATION_LANG_CROATIAN   ,
            PPTRANSLATION_LANG_CZECH      ,
            PPTRANSLATION_LANG_DANISH     ,
            PPTRANSLATION_LANG_DUTCH      ,
            PPTRANSLATION_LANG_ENGLISH    ,
            PPTRANSLATION_LANG_ESTONIAN   ,
            PPTRANSLATION_LANG_FILIPINO   ,
            PPTRANSLATION_LANG_FINNISH    ,
            PPTRANSLATION_LANG_FRENCH     ,
            PPTRANSLATION_LANG_GALICIAN   ,
            PPTRANSLATION_LANG_GERMAN     ,
            PPTRANSLATION_LANG_GREEK      ,
            PPTRANSLATION_LANG_HEBREW     ,
            PPTRANSLATION_LANG_HINDI      ,
            PPTRANSLATION_LANG_HUNGARIAN  ,
            PPTRANSLATION_LANG_ICELANDIC  ,
            PPTRANSLATION_LANG_INDONESIAN ,
            PPTRANSLATION_LANG_IRISH      ,
            PPTRANSLATION_LANG_ITALIAN    ,
            PPTRANSLATION_LANG_JAPANESE   ,
            PPTRANSLATION_LANG_KOREAN     ,
            PPTRANSLATION_LANG_LATVIAN    ,
            PPTRANSLATION_LANG_LITHUANIAN ,
            PPTRANSLATION_LANG_MACEDONIAN ,
            PPTRANSLATION_LANG_MALAY      ,
            PPTRANSLATION_LANG_MALTESE    ,
            PPTRANSLATION_LANG_NORWEGIAN  ,
            PPTRANSLATION_LANG_PERSIAN    ,
            PPTRANSLATION_LANG_POLISH     ,
            PPTRANSLATION_LANG_PORTUGUESE ,
            PPTRANSLATION_LANG_ROMANIAN   ,
            PPTRANSLATION_LANG_RUSSIAN    ,
            PPTRANSLATION_LANG_SERBIAN    ,
            PPTRANSLATION_LANG_SLOVAK     ,
            PPTRANSLATION_LANG_SLOVENIAN  ,
            PPTRANSLATION_LANG_SPANISH    ,
            PPTRANSLATION_LANG_SWAHILI    ,
            PPTRANSLATION_LANG_SWEDISH    ,
            PPTRANSLATION_LANG_THAI       ,
            PPTRANSLATION_LANG_TURKISH    ,
            PPTRANSLATION_LANG_UKRAINIAN  ,
            PPTRANSLATION_LANG_VIETNAMESE ,
            PPTRANSLATION_LANG_WELSH      ,
            PPTRANSLATION_LANG_YIDDISH    ,
            /// <summary>
            /// From here on the list is no longer in alphabetical order with the entries above.
            /// Sorting or inserting entries would renumber every member after the change.
            /// </summary>
            PPTRANSLATION_LANG_ARMENIAN   ,
            PPTRANSLATION_LANG_AZERBAIJANI,
            PPTRANSLATION_LANG_BASQUE     ,
            PPTRANSLATION_LANG_BENGALI    ,
            PPTRANSLATION_LANG_BOSNIAN    ,
            PPTRANSLATION_LANG_CEBUANO    ,
            PPTRANSLATION_LANG_ESPERANTO  ,
            PPTRANSLATION_LANG_GEORGIAN   ,
            PPTRANSLATION_LANG_GUJARATI   ,
            PPTRANSLATION_LANG_HAITIANCREOLE,
            PPTRANSLATION_LANG_HMONG      ,
            PPTRANSLATION_LANG_JAVANESE   ,
            PPTRANSLATION_LANG_KANNADA    ,
            PPTRANSLATION_LANG_KHMER      ,
            PPTRANSLATION_LANG_LAO        ,
            PPTRANSLATION_LANG_LATIN      ,
            PPTRANSLATION_LANG_MARATHI    ,
            PPTRANSLATION_LANG_TAMIL      ,
            PPTRANSLATION_LANG_TELUGU     ,
            PPTRANSLATION_LANG_URDU       ,
            PPTRANSLATION_LANG_AMHARIC,
            PPTRANSLATION_LANG_KAZAKH,
            PPTRANSLATION_LANG_MALAYALAM,
            PPTRANSLATION_LANG_MONGOLIAN,
            PPTRANSLATION_LANG_NEPALI,
            PPTRANSLATION_LANG_PUNJABI,
        };
  
    public enum EditCmd
    {
        /// <summary>
        /// EC_NEW_SAME_COMPANY_CARD and EC_CURRENT_CARD_EDIT follow as 2 and 3.
        /// </summary>
        EC_NEWCARD = 1,
        EC_NEW_SAME_COMPANY_CARD,
        EC_CURRENT_CARD_EDIT
    }



    public enum WSCLIPDATA_STATUS
    {
        /// <summary>
        /// COPY is 0 and CUT is 1, so an unset value reads as COPY.
        /// </summary>
        COPY,
        CUT
    }

    public enum XBSyncStatus
    {
        /// <summary>
        /// Starts at 1, so the default value 0 matches no status. XSS_ERROR is 4.
        /// </summary>
        XSS_DISABLE = 1,
        XSS_STANDBY,
        XSS_SYNCING,
        XSS_ERROR,
    }

    // String ids in WSYSTEM.MLG
    public enum WSSTRINGID
    {
        /// <summary>
        /// The first two ids take their numbers from MLG_WSYSTEM.strID and change with it. The last
        /// two are fixed at 59 and 60.
        /// </summary>
        WSSTRID_ARCHIVING = (int)MLG_WSYSTEM.strID.ID_COMPRESS_ATTATCHMENT,
        WSSTRID_COMPRESSCARD = (int)MLG_WSYSTEM.strID.ID_COMPRESSING,
        WSSTRID_CARD = 59,
        WSSTRID_COMPRESSFAILED = 60,
    }

    // String ids in MAINFRAME.MLG
    public enum MAINFRAME
    {
        /// <summary>
        /// ID_ABOUT_PRODUCT_NAME follows as 2.
        /// </summary>
        ID_COM_INFO = 1,
        ID_ABOUT_PRODUCT_NAME,
    }
}
