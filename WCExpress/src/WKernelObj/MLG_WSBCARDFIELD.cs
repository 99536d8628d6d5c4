/*
 * Defines one integer ID space for card fields and for related sets with the prefixes SG_, LABEL_,
 * SPCATE_, AF_, SIMP_, PIM_ and ASK_, and turns member names back into IDs. Each block starts at
 * an explicit value, and its members count up by one from there. GetIDByString reverses a member's
 * ToString and returns 0, a value no member has, when parsing fails.
 */
using System;

namespace WKernelObj
{
    public class MLG_WSBCARDFIELD
    {
        /// <summary>
        /// Values are compared as integers, so inserting a member inside a block shifts every later
        /// member of that block to a new number.
        /// </summary>
        public enum strID
        {
            First_Name = 1, // 名
            Middle_Name,    // 姓中間名
            Last_Name,      // 姓
            Name,           // 全名 
            Prefix,         // 稱謂前辭
            Suffix,         // 稱謂後辭		
            Pronu_Name,     // 陌生的連續音
            Pronu_First_Name, // 陌生的名
            Pronu_Last_Name, // 陌生的姓
            Pronu_Middle_Name, // 陌生的姓中間名
            Company,        // 公司名稱
            Pronu_Company,  // 陌生的連續音公司名稱
            Position,       // 職稱
            Department,     // 部門
            Office_Address, // 辦公室地址
            Home_Address,   // 住家地址
            Other_Address,  // 其他地址
            Office_TEL,     // 辦公室電話
            Home_TEL,       // 住家電話
            Other_TEL,      // 其他電話
            /// <summary>
            /// GoogleVoice and IPhone sit between Other_TEL and Office_FAX, which puts Office_FAX
            /// at 23 rather than 21.
            /// </summary>
            GoogleVoice,     // Google Voice
            IPhone,          // IPhone
            Office_FAX,     // 辦公室傳真電話
            Home_FAX,       // 住家傳真電話
            Company_Main_TEL, // 公司總機
            Pager,          // 呼叫器電話
            Mobile,         // 手機電話
            Office_Email,   // 辦公室E-mail
            Home_Email,     // 住家e-mail
            Other_Email,    // 其他e-mail
            Office_Web,     // 辦公室網站
            Home_Web,       // 自用網站
            Other_Web,      // 其他網站
            HomePage,       // 個人網站(登錄Mail WebLink)
            Blog,		    // Blog網站
            PersonInfo,     // 名片來源 (重要人物、祝賀卡......)
            CategoryID,     // 類別清單（不是群組）
            Nick_Name,      // 暱稱
            Birthday,       // 生日
            Anniversary,    // 紀念日
            Other_Date,     // 其他日期
            Note,           // 備註
            Corpate_Number, // 統一編號
            Mdy_Time,       // 修改名片時間
            Crt_Time,       // 建立名片時間
            User_Define,    // 手動輸入欄位
            Msn,            // MSN 帳號
            Skype,          // Skype
            QQ,             // QQ 帳號
            YahooMessage,   // Yahoo Message 帳號
            ICQ,            // ICQ 帳號
            Google_Talk,    // Google Talk 
            Jabber,         // Jabber 帳號
            AIM,            // AIM 帳號
            Pic_Name,       // 個人圖片檔名 
            Recognize_charset, // 辨識時使用的語系
            Logo_Pic_Name,  // 公司 Logo 圖片檔名
            Card_ID, // 辨識書時會選，名片的唯一ID 名片庫存專用 
            LabelID,
            Status,
            ExtraInfo,
            CardSideType, // type of this card, ref CARD_SIDE_TYPE
            Index_FirstName,
            Index_LastName,
            Index_Company,
            Create_Type,
            Street, City, State, Zip, Country, //系統 人工 欄位
            User_Custom_Head,
            User_Custom_Content,
            Favorite, //星號
            /// <summary>
            /// PP_ACNT_ID works out to 75, so only 76 to 79 are free before SG_NAME, and a fifth
            /// new member here would share a value with SG_NAME.
            /// </summary>
            PP_ACNT_ID,


            SG_NAME = 80,
            SG_COMPANY,
            SG_PHONE,
            SG_ADDRESS,
            SG_IMS,
            SG_EMAIL,
            SG_DATE,
            SG_WEB,
            SG_NORMAL,
            SG_CATEGORY,
            SG_NICKNAME,
            SG_IMAGEFILES,
            SG_USERDEFINE,
            SG_USERCUSTOM,

            LABEL_LOCAL = 101,
            LABEL_GOOGLE,
            LABEL_OUTLOOK,
            LABEL_ACT,
            LABEL_PERSON,

            /// <summary>
            /// SPCATE_ runs from 120 to SPCATE_UPLOAD_UNUPLOAD at 138, leaving only 139 free before
            /// AF_KOREA.
            /// </summary>
            SPCATE_EMPTY = 120,
            SPCATE_LOCAL_ROOT, SPCATE_LOCAL_UNFILED, SPCATE_LOCAL_RECYCLEBIN,
            SPCATE_LOCAL_FRIEND, SPCATE_LOCAL_FAMILY, SPCATE_LOCAL_COWORKER, SPCATE_LOCAL_MYCONTACT,
            SPCATE_LOCAL_STARREDINANDROID,
            SPCATE_GOOGLE_ROOT, SPCATE_GOOGLE_OTHER, SPCATE_GOOGLE_RECYCLE, SPCATE_GOOGLE_MYCONTACT, SPCATE_GOOGLE_FRIEND, SPCATE_GOOGLE_FAMILY, SPCATE_GOOGLE_COWORKER,
            SPCATE_PERSONAL_ROOT,
            SPCATE_UPLOAD_ROOT, SPCATE_UPLOAD_UNUPLOAD,

            AF_KOREA = 140, AF_JAPAN, AF_EUROPE, AF_USA, AF_TAIWAN, 

            /// <summary>
            /// This block has the same suffixes in the same order as the LABEL_ block, each 50
            /// higher: LABEL_ACT is 104 and SIMP_LABEL_ACT is 154.
            /// </summary>
            SIMP_LABEL_LOCAL = 151,
            SIMP_LABEL_GOOGLE,
            SIMP_LABEL_OUTLOOK,
            SIMP_LABEL_ACT,
            SIMP_LABEL_PERSON,

            SIMP_EXTEND_LABEL_LOCAL = 156,
            SIMP_EXTEND_LABEL_GOOGLE,
            SIMP_EXTEND_LABEL_OUTLOOK,
            SIMP_EXTEND_LABEL_ACT,

            /// <summary>
            /// PIM_ runs from 160 to PIM_DROPBOX_SHORTNAME at 195, right below ASK_AUTO at 196, so
            /// a new PIM_ member would take 196 and share its value.
            /// </summary>
            PIM_OUTLOOK_FULLNAME = 160,
            PIM_OUTLOOK_SHORTNAME,
            PIM_GOOGLE_FULLNAME,
            PIM_GOOGLE_SHORTNAME,
            PIM_WCXF_FULLNAME,
            PIM_WCXF_SHORTNAME,
            PIM_IMAGE_FULLNAME,
            PIM_IMAGE_SHORTNAME,
            PIM_TEXT_FULLNAME,
            PIM_TEXT_SHORTNAME,
            /// <summary>
            /// From here to PIM_WCF the pairs list SHORTNAME first, so parity does not tell full
            /// from short names: PIM_OUTLOOK_FULLNAME is 160 but PIM_OUTLOOKEXPRESS_FULLNAME is
            /// 171.
            /// </summary>
            PIM_OUTLOOKEXPRESS_SHORTNAME,
            PIM_OUTLOOKEXPRESS_FULLNAME,
            PIM_WINDOWSCONTACT_SHORTNAME,
            PIM_WINDOWSCONTACT_FULLNAME,
            PIM_ACT_SHORTNAME,
            PIM_ACT_FULLNAME,
            PIM_LOTUSNOTE_SHORTNAME,
            PIM_LOTUSNOTE_FULLNAME,
            PIM_EXCEL_SHORTNAME,
            PIM_EXCEL_FULLNAME,
            PIM_ACCESS_SHORTNAME,
            PIM_ACCESS_FULLNAME,
            PIM_CSV_SHORTNAME,
            PIM_CSV_FULLNAME,
            PIM_VCARD_SHORTNAME,
            PIM_VCARD_FULLNAME,
            PIM_SALEFORCE_SHORTNAME,
            PIM_SALEFORCE_FULLNAME,
            PIM_SALEFORCELEAD_SHORTNAME,
            PIM_SALEFORCELEAD_FULLNAME,
            PIM_WCF_SHORTNAME,
            PIM_WCF_FULLNAME,
            PIM_DBANK_FULLNAME,
            PIM_DBANK_SHORTNAME,
            PIM_DROPBOX_FULLNAME,
            PIM_DROPBOX_SHORTNAME,

            ASK_AUTO = 196,
            ASK_Baidu,
            ASK_Google,

            /// <summary>
            /// NULL is an ordinary member name, so GetIDByString("NULL") gives 199, while an
            /// unknown name gives 0.
            /// </summary>
            NULL = 199,
            DISTRICT = 200,
        }

        /// <summary>
        /// Matches names case-sensitively, and null, empty or unknown input makes Enum.Parse throw,
        /// which is caught. Numeric strings also parse, so "11" gives Company and "500" gives an
        /// undefined value instead of 0.
        /// </summary>
        public static strID GetIDByString(string oneStr)
        {
            try
            {
                return (strID)Enum.Parse(typeof(strID), oneStr);
            }
            catch (Exception)
            {
                return (strID)0;
            }
        }
    }

}
