/*
 * Lists in strID fixed numeric identifiers for card fields, smart groups, labels, special
 * categories and several other kinds of entry, and lets WDFieldName pair one of them with a
 * display name. GetIDByString turns a member's name back into its strID and falls back to 0 when
 * parsing fails. WDUserdefineName does the same pairing for user-defined fields.
 */
using System;

using System.Windows.Resources;
using System.Windows;

namespace WKernelObj
{
    public class WDFieldName
    {
        #region 数据定义
        /// <summary>
        /// These are public fields with no checks, so ID can hold any integer, including the 0 that
        /// GetIDByString returns for text it cannot parse.
        /// </summary>
        public strID ID;
        public string strName;
        #endregion

        #region 功能函数
        /// <summary>
        /// Maps a member name such as "Company" to strID.Company (11). Enum.Parse is case-sensitive
        /// here, so "company" fails. A numeric string such as "11" also parses, and an unlisted
        /// number such as "999" is accepted as an unnamed value instead of failing.
        /// </summary>
        public static WDFieldName.strID GetIDByString(string oneStr)
        {
            WDFieldName.strID nID;
            try
            {
                nID = (WDFieldName.strID)Enum.Parse(typeof(WDFieldName.strID), oneStr);
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                // Null, empty, whitespace or unknown names end up here. 0 works as the fallback
                // because no strID member uses it, so callers can test for it.
                nID = 0;
            }
            return nID;
        }
        #endregion

        #region 内部数据结构
        /// <summary>
        /// Every member has an explicit number, so the integer behind each name stays fixed.
        /// Renumbering a member changes what any cast or numeric string maps to. The values are
        /// grouped by kind and leave unused gaps such as 76–79, 94–100, 106–119, 139 and 145–150.
        /// </summary>
        public enum strID
        {
            First_Name = 1,//FirstName
            Middle_Name = 2,//MiddleName
            Last_Name = 3,//LastName
            Name = 4,//LastName(FirstName)
            Prefix = 5,//NamePrefix
            Suffix = 6,//NameSuffix
            Pronu_Name = 7,
            Pronu_First_Name = 8,
            Pronu_Last_Name = 9,
            Pronu_Middle_Name = 10,
            Company = 11,
            Pronu_Company = 12,
            Position = 13,//for IT team 0323
            Department = 14,//for IT team 0323
            Office_Address = 15,
            Home_Address = 16,
            Other_Address = 17,
            Office_TEL = 18,
            Home_TEL = 19,
            Other_TEL = 20,
            GoogleVoice = 21,
            IPhone = 22,
            Office_FAX = 23,
            Home_FAX = 24,
            Company_Main_TEL = 25,
            Pager = 26, //20121220

            Mobile = 27,
            Office_Email = 28,
            Home_Email = 29,
            Other_Email = 30,
            Office_Web = 31,
            Home_Web = 32,
            Other_Web = 33,
            HomePage = 34,
            Blog = 35,
            PersonInfo = 36, //20121220  使用在Label 上存放read_only信息
            CategoryID = 37,
            Nick_Name = 38, //20121220

            Birthday = 39,
            Anniversary = 40,
            Other_Date = 41,
            Note = 42,
            Corpate_Number = 43,//20121220

            Mdy_Time = 44,
            Crt_Time = 45,
            User_Define = 46,
            Msn = 47,//20121220 use in crm
            Skype = 48,//20121220 use in crm
            QQ = 49,//crm
            YahooMessage = 50,
            ICQ = 51,
            Google_Talk = 52,
            Jabber = 53,
            AIM = 54,

            Pic_Name = 55,
            Recognize_charset = 56,
            Logo_Pic_Name = 57,
            Card_ID = 58,
            LabelID = 59,
            Status = 60,
            ExtraInfo = 61,
            CardSideType = 62,
            Index_FirstName = 63, //用於同音排序
            Index_LastName = 64, //用於同音排序
            Index_Company = 65, //用於同音排序

            Create_Type = 66, //創建來源類型
            Street = 67,
            City = 68,
            State = 69,
            Zip = 70,
            Country = 71,

            //自定義欄位
            User_Custom_Head = 72,
            User_Custom_Content = 73,
            Favorite = 74,
            PP_ACNT_ID = 75,

            SG_NAME = 80,     //Smart group
            SG_COMPANY = 81,
            SG_PHONE = 82,
            SG_ADDRESS = 83,
            SG_IMS = 84,
            SG_EMAIL = 85,
            SG_DATE = 86,
            SG_WEB = 87,
            SG_NORMAL = 88,
            SG_CATEGORY = 89,

            SG_NICKNAME = 90,
            SG_IMAGEFILES = 91,
            SG_USERDEFINE = 92,
            SG_USERCUSTOM = 93,

            //自定義Field
            LABEL_LOCAL = 101,
            LABEL_GOOGLE = 102,
            LABEL_OUTLOOK = 103,
            LABEL_ACT = 104,
            LABEL_PERSON = 105,
            //特殊Category
            SPCATE_EMPTY = 120,
            SPCATE_LOCAL_ROOT = 121,
            SPCATE_LOCAL_UNFILED = 122,
            SPCATE_LOCAL_RECYCLEBIN = 123,
            SPCATE_LOCAL_FRIEND = 124,
            SPCATE_LOCAL_FAMILY = 125,
            SPCATE_LOCAL_COWORKER = 126,
            SPCATE_LOCAL_MYCONTACT = 127,
            SPCATE_LOCAL_STARREDINANDROID = 128,
            SPCATE_GOOGLE_ROOT = 129,
            SPCATE_GOOGLE_OTHER = 130,        //2013-12-25 Google Contact的Other group分兩種，第一種Other為根目錄，第二種是分類名稱為Other
            SPCATE_GOOGLE_RECYCLE = 131,
            SPCATE_GOOGLE_MYCONTACT = 132,
            SPCATE_GOOGLE_FRIEND = 133,
            SPCATE_GOOGLE_FAMILY = 134,
            SPCATE_GOOGLE_COWORKER = 135,

            SPCATE_PERSONAL_ROOT = 136,  //WCE Business Card, self defined data

            SPCATE_UPLOAD_ROOT = 137,        //Upload to mobile category
            SPCATE_UPLOAD_UNUPLOAD = 138,    //Upload non to mobile category

            AF_KOREA = 140,
            AF_JAPAN = 141,
            AF_EUROPE = 142,
            AF_USA = 143,
            AF_TAIWAN = 144,

            /// <summary>
            /// The simplified labels 151–155 follow the same order as the labels 101–105, so
            /// matching entries are exactly 50 apart. The extended set 156–159 has no PERSON entry.
            /// </summary>
            SIMP_LABEL_LOCAL = 151,
            SIMP_LABEL_GOOGLE = 152,
            SIMP_LABEL_OUTLOOK = 153,
            SIMP_LABEL_ACT = 154,
            SIMP_LABEL_PERSON = 155,

            SIMP_EXTEND_LABEL_LOCAL = 156,
            SIMP_EXTEND_LABEL_GOOGLE = 157,
            SIMP_EXTEND_LABEL_OUTLOOK = 158,
            SIMP_EXTEND_LABEL_ACT = 159,//simplely is act simplely label
            
           
            /// <summary>
            /// Each source has a FULLNAME and a SHORTNAME value, but the order within a pair
            /// varies. In the first five pairs FULLNAME is even, from 170 to 191 SHORTNAME is even,
            /// and from 192 FULLNAME is even again. One value therefore cannot be derived from the
            /// other by adding or subtracting 1.
            /// </summary>
            PIM_OUTLOOK_FULLNAME = 160,
            PIM_OUTLOOK_SHORTNAME = 161,
            PIM_GOOGLE_FULLNAME = 162,
            PIM_GOOGLE_SHORTNAME = 163,
            PIM_WCXF_FULLNAME = 164,
            PIM_WCXF_SHORTNAME = 165,
            PIM_IMAGE_FULLNAME = 166,
            PIM_IMAGE_SHORTNAME = 167,
            PIM_TEXT_FULLNAME = 168,
            PIM_TEXT_SHORTNAME = 169,
            PIM_OUTLOOKEXPRESS_SHORTNAME = 170,
            PIM_OUTLOOKEXPRESS_FULLNAME = 171,
            PIM_WINDOWSCONTACT_SHORTNAME = 172,
            PIM_WINDOWSCONTACT_FULLNAME = 173,
            PIM_ACT_SHORTNAME = 174,
            PIM_ACT_FULLNAME = 175,
            PIM_LOTUSNOTE_SHORTNAME = 176,
            PIM_LOTUSNOTE_FULLNAME = 177,
            PIM_EXCEL_SHORTNAME = 178,
            PIM_EXCEL_FULLNAME = 179,
            PIM_ACCESS_SHORTNAME = 180,
            PIM_ACCESS_FULLNAME = 181,
            PIM_CSV_SHORTNAME = 182,
            PIM_CSV_FULLNAME = 183,
            PIM_VCARD_SHORTNAME = 184,
            PIM_VCARD_FULLNAME = 185,
            PIM_SALEFORCE_SHORTNAME = 186,
            PIM_SALEFORCE_FULLNAME = 187,
            PIM_SALEFORCELEAD_SHORTNAME = 188,
            PIM_SALEFORCELEAD_FULLNAME = 189,
            PIM_WCF_SHORTNAME = 190,
            PIM_WCF_FULLNAME = 191,
            
            PIM_DBANK_FULLNAME = 192,
            PIM_DBANK_SHORTNAME = 193,

            PIM_DROPBOX_FULLNAME = 194,
            PIM_DROPBOX_SHORTNAME = 195,


            /// <summary>
            /// The same three names exist in XGlobalStorage.AddressSearchKernel with the values
            /// 0–2, so converting between the two enums must go by name, not by number.
            /// </summary>
            ASK_AUTO = 196,
            ASK_Baidu = 197,
            ASK_Google = 198,

            NULL = 199, //主要用在判斷使用者選的diplay位置是不是Empty

            /// <summary>
            /// DISTRICT is the highest value, so a new member needs an unused number, taken either
            /// from a gap or from above 200.
            /// </summary>
            DISTRICT = 200
        };
        #endregion
    }

    /// <summary>
    /// 主要是配合預留的Userdefine欄位，非共用欄位，需要客戶自定義的欄位
    /// </summary>
    public class WDUserdefineName
    {
        /// <summary>
        /// This is keyed by WCFieldID rather than WDFieldName.strID, so user-defined names and
        /// fixed field names are looked up through different types.
        /// </summary>
        public WCFieldID fID;
        public string strName;
    }
}
