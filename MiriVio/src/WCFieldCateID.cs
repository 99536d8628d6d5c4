namespace MiriVio
{
    /// <summary>
    /// Field category and display order of 32/64bit OS.
    /// </summary>
    public enum WCFieldCateID
    {
        NULL = 0,

        Name = 1,
        Name_Asia = 39,
        First_Name = 2,    //First name of name contact display.
        Last_Name = 3,     //Last name of name contact display.
        Middle_Name = 4,
        Prefix = 1584,
        Suffix = 1585,
        Pronu_First_Name = 33,  //Chinese only.
        Pronu_Last_Name = 34,   //Chinese only.
        Pronu_Name = 35,        //Chinese only.
        Nick_Name = 513,

        Company = 5,
        Pronu_Company = 36,     //Chinese only.
        Position = 6,
        Department = 7,

        Office_Address = 8,
        Home_Address = 9,
        Other_Address = 10,

        Office_TEL = 11,
        Home_TEL = 12,
        GoogleVoice = 529,
        IPhone = 530,
        Other_TEL = 1586,

        Company_Main_TEL = 14,
        Primary_TEL = 15,
        Office_FAX = 16,
        Home_FAX = 17,
        Other_FAX = 18,
        Mobile = 19,
        Pager = 20,

        Office_Email = 21,
        Home_Email = 22,
        Other_Email = 23,

        Office_Web = 24,
        Home_Web = 25,
        Other_Web = 26,
        Working_Web = 27,
        HomePage = 1587,
        Blog = 1588,
        PersonInfo = 1589,

        Msn = 28,
        Skype = 29,
        QQ = 531,
        YahooMessage = 532,
        ICQ = 533,
        Google_Talk = 534,
        Jabber = 535,
        AIM = 536,

        Spouse = 514,
        Birthday = 517,
        Anniversary = 520,
        Other_Date = 1590,

        Note = 528,

        Twitter = 1591,
        Facebook = 1592,
        Flicker = 1593,
        LinkedIn = 1594,
        Myspace = 1595,
        SinaWeibo = 1596,
        OtherSocial = 1597,

        //Property fields.
        CategoryID = (5 * 256) + 16,
        GoogleExtentField = (5 * 256) + 18,
        Pic_Name = (5 * 256),
        Recognize_charset = (5 * 256) + 7,

        Logo_Pic_Name = (5 * 256) + 4,
        Mdy_Time = (5 * 256) + 5,
        Crt_Time = (5 * 256) + 6,

        Card_ID = 1300,
        Corpate_Number = 66,
        PP_ACNT_ID = 1292,   //Account ID for shared card.

        Status = 1290,
        ExtraInfo = 1344,
        Favorite = 1291,

        User_Define = 48,
        User_Define1 = 49,
        User_Define2 = 50,
        User_Define3 = 51,
        User_Define4 = 52,
        User_Define5 = 53,
        User_Define6 = 54,
        User_Define7 = 55,
        User_Define8 = 56,
        User_Define9 = 57,
        User_Define10 = 58,
        User_Define11 = 59,
        User_Define12 = 60,
        User_Define13 = 61,
        User_Define14 = 62,
        User_Define15 = 63,

        User_Custom_Head = 64,  //Custom define.
        User_Custom_Content = 65,
        //One category per user-defined recognition field, in the order of KernelID 1 to 16.
        User_Custom_Content_1 = 1601,
        User_Custom_Content_2 = 1602,
        User_Custom_Content_3 = 1603,
        User_Custom_Content_4 = 1604,
        User_Custom_Content_5 = 1605,
        User_Custom_Content_6 = 1606,
        User_Custom_Content_7 = 1607,
        User_Custom_Content_8 = 1608,
        User_Custom_Content_9 = 1609,
        User_Custom_Content_10 = 1610,
        User_Custom_Content_11 = 1611,
        User_Custom_Content_12 = 1612,
        User_Custom_Content_13 = 1613,
        User_Custom_Content_14 = 1614,
        User_Custom_Content_15 = 1615,
        User_Custom_Content_16 = 1616,

        CardSideType = (5 * 256) + 30,

        Index_FirstName = (5 * 256) + 26,
        Index_LastName = (5 * 256) + 27,
        Index_Company = (5 * 256) + 28,
        Index_Full_Name = 1314,         //Use together with FIELD_CONTENT_TYPE.FCT_INT
        Index_Full_Name_Aaia = 1315,    //Use together with FIELD_CONTENT_TYPE.FCT_INT
        LabelID = (5 * 256) + 32,

        Create_Type = (5 * 256) + 29,
        CardSideLength = (5 * 256) + 33,

        //for join
        Office_ZipCode = 1314,
        Home_ZipCode = 1315,
        Other_ZipCode = 1316
    }

}
