/*
 * Declares the shared enumerations for cards, fields, share groups, address formats, export
 * targets and images, plus internal types used for exchange with a scanner driver. Some of these
 * enums also serve as lookup keys by their member names: WDisplayCard turns SHARE_GROUP,
 * AddrID-mapped fields and APPID values into strings before it searches localized names. Renaming
 * a member therefore changes those lookups. Members without an explicit value continue counting
 * from the previous one.
 */
using System;
using System.Runtime.InteropServices;

namespace MiriVio
{
    /// <summary>
    /// Sequential layout with 2-byte packing fixes the field offsets for native interop: the
    /// pointer comes first and the 16-bit message follows it, aligned to 2 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct TwEvent
    {
        public IntPtr EventPtr;
        public Int16 Message;
    }

    /// <summary>
    /// Flags values can be combined, so Control | Image is 3.
    /// </summary>
    [Flags]
    internal enum TwDG : short
    {
        Control = 0x0001,
        Image = 0x0002,
        Audio = 0x0004
    }

    /// <summary>
    /// Implicit values run from Success 0 to BadCap 6. BadProtocol restarts at 9, so 7 and 8 are
    /// not members, and the trailing comments give the values that follow from there.
    /// </summary>
    internal enum TwCC : short
    {
        Success,
        Bummer,
        LowMemory,
        NoDS,
        MaxConnections,
        OperationError,
        BadCap,
        BadProtocol = 0x0009, // 0x0009
        BadValue, // 0x000A
        SeqError, // 0x000B
        BadDest, // 0x000C
        CapUnsupported, // 0x000D
        CapBadOperation, // 0x000E
        CapSeqError, // 0x000F
        Denied, // 0x0010
        FileExists, // 0x0011
        FileNotFound, // 0x0012
        NotEmpty, // 0x0013
        PaperJam, // 0x0014
        PaperDoubleFeed, // 0x0015
        FileWriteError, // 0x0016
        CheckDeviceOnline // 0x0017
    }

    internal enum TwCap : short
    {
        XferCount = 0x0001,
        ICompression = 0x0100,
        IPixelType = 0x0101,
        IUnits = 0x0102,
        IXferMech = 0x0103
    } 

    /// <summary>
    /// Starts at 1 so that 0 is not a member. WDisplayCard.AddrName maps each value to a field
    /// name, from STREET 1 through DISTRICT 6.
    /// </summary>
    public enum AddrID
    {
        ADDR_STREET = 1,
        ADDR_CITY,
        ADDR_STATE,
        ADDR_ZIP,
        ADDR_COUNTRY,
        ADDR_DISTRICT
    }

    //For SHARE_GROUP_MAX_COUNT 最大數定義
    public enum SHARE_GROUP_MAX_COUNT
    {
        /// <summary>
        /// A value of -1 means no limit. Several members share a value (6, 16 and 7), so turning a
        /// number back into a member name cannot tell them apart.
        /// </summary>
        SGMC_NORMAL = -1,  //無限制
        SGMC_PHONE = 16,   //最大值為16
        SGMC_ADDRESS = 6,  //最大值為6
        SGMC_EMAIL = 6,    //最大值為6
        SGMC_WEB = 6,      //最大值為6
        SGMC_IMS = 10,     //最大值為10
        SGMC_COMPANY = 6,  //最大值為6
        SGMC_NAME = 4,     //最大值為4
        SGMC_DATE = 4,     //最大值為4
        SGMC_CATEGORY = -1,//無限制
        SGMC_USERDEFINE = 16,//最大值為16
        SGMC_USERCUSTOM = 16,//最大值為16
        SGMC_IMGFILE = 7,
        SGMC_SOCIAL = 7
    }

    public enum CARD_CREATE_TYPE
    {
        CCT_RECOG = 1,//名片辨識
        CCT_TYPE = 2,//手動建立
        CCT_IMPORT_FROM_APP = 3//來至其它 Application
    }

    public enum CARD_USE_FOR
    {
        CUF_INSTER_TO_DB = 1,
        CUF_MODIFY_ALL_TO_DB,
        CUF_MODIFY_PARTIAL_TO_DB,
        CUF_GET_FROM_DB,
        CUF_MAIL_SELECT
    }
    
    public enum CARDSIDE
    {
        CS_FRONT = 0,
        CS_BACK = 1,
        CS_NOLINK = 2
    }

    public enum CARD_SIDE_TYPE
    {
        CST_NOCARD = 0,
        CST_SINGLE = 1,
        CST_DOUBLE = 2,
        CST_FRONT = 3,
        CST_BACK = 4
    }

    public enum CARD_FAVORITE
    {
        /// <summary>
        /// CF_TRUE is 0 and CF_FALSE is 1, the reverse of converting a bool to an int.
        /// </summary>
        CF_TRUE = 0,
        CF_FALSE = 1
    }

    public enum CARD_STATUS
    {
        CC_UNREAD = 0,
        CC_READ = 1,
        CC_NEW = 2
    }

    public enum FIELD_CONTENT_TYPE
    {
        FCT_DATETIME = 1,
        FCT_STRING = 2,
        FCT_INDEX = 3,
        FCT_RECOGDATA = 4,
        FCT_RECOGDATA_ADDR = 5,
        FCT_DATE = 6,
        FCT_INT = 7
    }

    /// <summary>
    /// Implicit counting gives SG_NAME 1 through SG_SOCIAL 14. WDisplayCard.GroupCount counts all
    /// 15 members including SG_NONE, and GroupName looks each one up by its member name.
    /// </summary>
    public enum SHARE_GROUP
    {
        SG_NONE = 0,
        SG_NAME = 1,
        SG_COMPANY,
        SG_PHONE,
        SG_ADDRESS,
        SG_EMAIL,
        SG_WEB,
        SG_IMS,
        SG_CATEGORY,
        SG_DATE,
        SG_NORMAL,
        SG_USERDEFINE,
        SG_IMAGEFILE,   //只有一筆，因為名片只有一個 Image File 欄位
        SG_USERCUSTOM,
        SG_SOCIAL
    }

    public enum ADDR_FMT
    {
        AF_NONE = 0,
        AF_TAIWAN = 1,
        AF_USA = 2,
        AF_EUROPE = 3,
        AF_JAPAN = 4,
        AF_KOREA = 5,
        AF_SINGAPORE = 6,
        AF_INDIA = 7,
        AF_CANADA = 8,
        AF_RUSSIA = 9,
        AF_HUNGARY = 10
    }

    public enum KernelID
    {
        /// <summary>
        /// Explicit values do not follow declaration order: ICR_LAST_NAME 5081 is declared after
        /// ICR_FIRST_NAME 5082, and the skype and messenger entries sit between other ranges.
        /// Enum.GetValues therefore lists the members in a different order from this listing.
        /// </summary>
        ICR_NAME = 5051,	//(姓名 )
        ICR_POSITION = 5052,	//(職稱)
        ICR_COMPANY = 5053,	//(公司名稱)
        ICR_ADDRESS = 5054,	//(地址)
        ICR_PHONE = 5055,	//(室內電話)
        ICR_FAX = 5056,	//(傳真機)
        ICR_BBCALL = 5057,	//(呼叫器)
        ICR_MOBILE = 5058,	//(行動電話)
        ICR_EMAIL = 5059,	//(電子郵件)
        ICR_COMPANYNO = 5060,	//(公司電話)
        ICR_HOMEPAGE = 5061,	//(網址)
        ICR_OTHERS = 5062,	//(其他)
        ICR_ENG_NAME = 5063,	//(英文姓名 )
        ICR_ENG_POSITION = 5064,	//(英文職稱 )
        ICR_ENG_COMPANY = 5065,	//(英文公司名稱 )
        ICR_ENG_ADDRESS = 5066,	//(英文地址 )
        ICR_DEPARTMENT = 5071,	//(部 門)
        ICR_ENG_DEPARTMENT = 5072,	//(英文部門)
        ID_BCR_ENG_SURNAME = 5076,
        ID_BCR_ENG_1STNAME = 5077,
        ID_BCR_SKYPE = 5069,//即時通訊Skype
        ID_BCR_MESSENGER = 5070,//即時通訊Messenger
        ID_BCR_TITLE_SKYPE = 5169,//即時通訊Skype
        ID_BCR_TITLE_MESSENGER = 5170,//即時通訊Messenger
        ID_BCR_ENG_MiddleNAME = 5078,
        ICR_FIRST_NAME = 5082,				//(名稱)
        ICR_LAST_NAME = 5081,				//(名稱)
        //User-defined fields: the engine reports the id that WCard_InsertUserDef gave (index + 1).
        OCR_UserDefine = 1,
        OCR_UserDefine_99 = 99,
        CR_UserDefine = 101,
        CR_UserDefine_99 = 199,
    }
    
    public enum FieldProp
    {
        PROP_DIRECT = 1,
        PROP_MAIN,
        PROP_WORK,
        PROP_HOME,
        PROP_OTHER
    }

    public enum INDEX_TYPE
    {
        IT_HANPIN = 0,
        IT_ZYYIN,
        IT_ENGLISH,
        IT_HANGUL,
        IT_HIRAGANA,
        IT_STOKE
    }

    public enum COUNTRY_IN_ADDRESS_DISPLAY
    {
        CIAD_NOCOUNTRY = 1,             // 不放國家於地址中
        CIAD_WITH_COUNTRY,             // 國家放於地址中
        CIAD_ONE_COUNTRY_NOT_DISPLAY    // 单國家資訊時不顯示
    }

    public enum T
    {  // enumerated constants (DAT)
        Not = -1,

        Null = 0,
        TransferReady = 0xC13A,
        CloseRequest = 0xC16B,
        CloseOk = 0x0003,
        DeviceEvent = 0x0004
    }

    /// <summary>
    /// No member has the value 3, since WCXF jumps to 4, and the rest count on to GoogleDrive 22.
    /// WDisplayCard builds PIM name keys from the upper-cased member names, so renaming a member
    /// changes its key.
    /// </summary>
    public enum APPID
    {
        Outlook = 1,
        Google,
        WCXF = 4,
        Text,
        Image,
        OutlookExpress,
        WindowsContact,
        ACT,
        LotusNote,
        Excel,
        Access,
        CSV,
        VCard,
        SaleForce,
        SaleForceLead,
        WCF,
        Dbank,
        Dropbox,
        OneDrive,
        Office365,
        GoogleDrive
    }

    public enum Filed_action
    {
        FA_CLEAR = 1,
        FA_MODIFY = 2
    }

    public enum IMAGE_TYPE_GET
    {
        IT_INSERT = 1,
        IT_GET_FULL,
        IT_GET_HALF,
        IT_GET_SMALL
    }

    public enum IMAGE_TYPE_SET
    {
        ITS_FRONT = 1,
        ITS_BACK,
        ITS_LOGO,
    }

    public enum UI_TREEMODE
    {
        UTM_MLayerSCate = 1,
        UTM_SLayerMCate
    }
    public enum ValidateUsefor
    {
        VUFSUCCESS = 1,
        VUFNAMEEMPTY,
        VUFKEYEMPTY
    }

    public enum SPEC_UI_STRING_ID
    {
        CATEGORY_SETTING = 1,
        CATEGORY_SEARCH_SETTING,
        CONFIRM_DELETE_CATEGORY,
        QUERY_CATEGORY_STRING,
        ADD_CATEGORY_STRING,
        MODIFY_CATEGORY_STRING,
        QUERY_DELETE_STRING,
        DELETE_CATEGORY_STRING,
        CATEGORY_CHANGE,
        COMPLETE_STRING,
        NEW_CATEGORY,
        DUPLIDATEDE_GROUP
    }

    /// <summary>
    /// Return codes of the recognition engine \Object\WCardSDK.dll, one enum per entry point:
    /// 0 is success and errors are negative.
    /// </summary>
    public enum WCARDSDK_RECODE
    {
        WSB_CS_SUCESS = 0,
        WSB_CS_ERROR = -1,
        WSB_CS_CHARSET_NOT_SUPPORT = -2,
        WSB_CS_AUTHORIZE = -3,
        WSB_CS_SERIAL_NOT_SEILALIZE = -4,
        WSB_CS_SERIAL_NOT_IN_DUE = -5,
        WSB_CS_IMAEG_NOTSET = -6,
        WSB_CS_ICR_MGR_FIELD_INNER = -7,
        WSB_CS_LAYOUT_MGR_ANALYSET_INNER = -8,
        WSB_CS_CHECK_MGR_FIELD_INNER = -9,
        WSB_CS_LAYOUT_MGR_LAYOUT_INNER = -10
    }

    public enum KERNEL_FFIR_RESULT
    {
        WSB_FIR_SUCESS = 0,
        WSB_FIR_FILE_NOT_EXIST = -1,
        WSB_FIR_READ_MEMORY_FAIL = -2,
        WSB_FIR_FILE_FORMAT_ERROR = -3
    }

    public enum KERNEL_JPG_RESULT
    {
        WSB_JPG_SUCESS = 0
    }

    /// <summary>
    /// JPEG quality handed to WCard_GetJPGImageFile.
    /// </summary>
    public enum ImageQaulitye
    {
        Color_HighQaulity = 90
    }

    public enum KERNEL_SN_RESULT
    {
        WSB_SN_SUCESS = 0,
        WSB_SN_INTERNAL_ERROR = -1,
        WSB_SN_DECODE_FAIL = -2,
        WSB_SN_INVALIDATE_INPUT = -3
    }

    public enum PARSERNAME_RECODE
    {
        WSB_PN_SUCESS = 0
    }
}
