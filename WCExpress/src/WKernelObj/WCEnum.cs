/*
 * Declares the kernel's numeric codes: address formats and parts, application IDs, card side,
 * creation, favorite, status and use flags, field content types and properties, share groups with
 * their SHARE_GROUP_MAX_COUNT values, and, in the WCExpress namespace, log levels. Several enums
 * start at 1, so a zero default names no member there; those starting at 0 default to their first
 * member.
 */
namespace WKernelObj
{
    public enum ADDR_FMT
    {
        AF_NONE = 0, 
        AF_TAIWAN,
        AF_USA,
        AF_EUROPE,
        AF_JAPAN,
        AF_KOREA,
        AF_SINGAPORE,
        AF_INDIA,
        AF_CANADA,
        AF_RUSSIA,
        AF_HUNGARY
    }

    public enum AddrID
    {
        ADDR_STREET = 1,
        ADDR_CITY,
        ADDR_STATE,
        ADDR_ZIP,
        ADDR_COUNTRY,
        ADDR_DISTRICT,
        ADDR_CHARSET
    }

    public enum APPID
    {
        Outlook = 1,
        Google,
        /// <summary>
        /// WCXF is fixed at 4, leaving 3 unassigned; the members after it count on from there, Text
        /// 5 through Dropbox 19.
        /// </summary>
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
        Dropbox
    }

    public enum CARDSIDE
    {
        CS_FRONT = 0, 
        CS_BACK, 
        CS_NOLINK
    }

    public enum CARD_CREATE_TYPE
    {
        CCT_RECOG = 1,
        CCT_TYPE,
        CCT_IMPORT_FROM_APP
    }

    public enum CARD_FAVORITE
    {
        /// <summary>
        /// CF_TRUE is 0, so a defaulted CARD_FAVORITE value reads as CF_TRUE, not CF_FALSE.
        /// </summary>
        CF_TRUE = 0, 
        CF_FALSE

    }

    public enum CARD_SIDE_TYPE
    {
        CST_NOCARD = 0,
        CST_SINGLE,
        CST_DOUBLE
    }

    public enum CARD_STATUS
    {
        CC_UNREAD = 0, 
        CC_READ
    }

    public enum CARD_USE_FOR
    {
        /// <summary>
        /// Insert info, as Static, no need to check the fields of card
        /// </summary>
        CUF_INSTER_TO_DB = 1, 

        /// <summary>
        /// modify fields of  card, as Static, no need to check the fields of card
        /// </summary>
        CUF_MODIFY_ALL_TO_DB, 
        /// <summary>
        /// check timestap for field modification, as Light One
        /// </summary>
        CUF_MODIFY_PARTIAL_TO_DB, 
        /// <summary>
        /// get db to memory
        /// </summary>
        CUF_GET_FROM_DB,          
        /// <summary>
        /// Takes 5, after CUF_GET_FROM_DB at 4.
        /// </summary>
        CUF_MAIL_SELECT
    }

    public enum COUNTRY_IN_ADDRESS_DISPLAY
    {
        CIAD_NOCOUNTRY = 1, // user not add country
        CIAD_WITH_COUNTRY,
        CIAD_ONE_COUNTRY_NOT_DISPLAY
    }

    public enum FIELD_CONTENT_TYPE
    {
        FCT_DATETIME = 1, 
        FCT_STRING, 
        FCT_INDEX,
        FCT_RECOGDATA,
        FCT_RECOGDATA_ADDR,
        FCT_DATE,
        FCT_INT
    }

    public enum FieldProp
    {
        PROP_DIRECT = 1,
        PROP_MAIN,
        PROP_WORK,
        PROP_HOME,
        PROP_OTHER
    }

    public enum SHARE_GROUP
    {
        SG_NONE = 0, 
        SG_NAME, 
        SG_COMPANY, 
        SG_PHONE, 
        SG_ADDRESS,
        SG_EMAIL, 
        SG_WEB, 
        SG_IMS, 
        SG_CATEGORY, 
        /// <summary>
        /// Nickname is fixed at 14 and SG_DATE restarts the count at 9, so the members after it run
        /// 10 to 13 and each code from 0 to 14 is used once.
        /// </summary>
        SG_NICKNAME = 14, 
        SG_DATE = 9, 
        SG_NORMAL, 
        SG_USERDEFINE, 
        SG_IMAGEFILE, 
        SG_USERCUSTOM
    }

    public enum SHARE_GROUP_MAX_COUNT
    {
        /// <summary>
        /// Values repeat (-1 twice, 6 four times, 16 three times, 4 twice), so a number cast back
        /// to this enum and printed shows one of the matching names, not necessarily the intended
        /// one.
        /// </summary>
        SGMC_NORMAL = -1, 
        SGMC_PHONE = 16, 
        SGMC_ADDRESS = 6, 
        SGMC_EMAIL = 6, 
        SGMC_WEB = 6, 
        SGMC_IMS = 10, 
        SGMC_COMPANY = 6, 
        SGMC_NAME = 4, 
        SGMC_DATE = 4, 
        SGMC_CATEGORY = -1,
        SGMC_NICKNAME = 1, 
        SGMC_USERDEFINE = 16, 
        SGMC_USERCUSTOM = 16, 
        SGMC_IMGFILE = 7
    }
}

namespace WCExpress
{
    /// <summary>
    /// Runs from 1 for LL_SERIOUS_ERROR to 4 for LL_TRACE_LOG; 0 matches no level.
    /// </summary>
    internal enum LOG_LEVEL
    {
        LL_SERIOUS_ERROR = 1,
        LL_SUB_FUNC,
        LL_NORMAL_LOG,
        LL_TRACE_LOG
    }
}
