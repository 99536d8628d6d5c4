/*
 * Wraps native address-formatting and phone-number routines behind static methods. Each wrapper
 * gives the native call a 1024-character StringBuilder, lets the native code fill it, and returns
 * its contents as a string. For phone numbers, a country-code enum value is turned into a key by
 * XCountryCode.GetKeyByID, upper-cased and parsed as a dialing-country name, and that number tells
 * CutPhoneNumber_Plus how to treat the digits. Parse failures become fallback values: an empty
 * nullable, the unchanged phone string, or enum value 0. The methods keep no shared state and can
 * be called in any order.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using WSBUtility;

namespace MiriVio
{
    /// <summary>
    /// Static bridge between managed strings and the two native libraries; it has no fields, so
    /// calls do not affect one another.
    /// </summary>
    public class KernelAddressPhone
    {
        /// <summary>
        /// Turns a country-code enum into the matching dialing-country enum by name. The key from
        /// XCountryCode.GetKeyByID is upper-cased and parsed as a CALLPHONE_COUNTRYID member name,
        /// so a key that upper-cases to "US" gives US (2). A key with no matching member gives an
        /// empty nullable instead of an exception.
        /// </summary>
        public static CALLPHONE_COUNTRYID? CountryCodeToCallPhoneCountryID(MLG_COUNTRYCODE.strID sID)
        {
            string str = XCountryCode.GetKeyByID(sID);
            str = str.ToUpper();
            try
            {
                // Enum.Parse here is case-sensitive, so the upper-casing on the line above is what
                // lets a lower-case key match the upper-case member names. A string of digits also
                // parses, even to a value that has no named member.
                return (CALLPHONE_COUNTRYID)Enum.Parse(typeof(CALLPHONE_COUNTRYID), str);
            }
            catch (Exception)
            {
                // This is a nullable with no value. GetPhoneNumOverSea checks HasValue and returns
                // the phone string untouched in that case.
                return new CALLPHONE_COUNTRYID?();
            }
        }
        /// <summary>
        /// Asks worldcard_address.dll for an address format code. The street, city, state and zip
        /// go in as strings, the country as a writable buffer, the country key from XCountryCode as
        /// text, and the recognition and system languages as int and ushort. The int that comes
        /// back is cast to ADDR_FMT.
        /// </summary>
        public static ADDR_FMT GetAddressFormatID(string strStreet, string strCity, string strState, string strZipCode, string strCountry, ADDR_FMT FmtID, MLG_COUNTRYCODE.strID strCountryCode, WSCard.KernelLangID BCRID, WCSystem_CharSet csSystem)
        {
            string strCountryCodeAlpha2 = XCountryCode.GetKeyByID(strCountryCode);
            StringBuilder builder = null;
            if (string.IsNullOrEmpty(strCountry))
            {
                // Capacity 0x400 (1024 chars) is the space the native side may write into when it
                // fills in a country. An empty or null country starts as an empty buffer.
                builder = new StringBuilder("", 0x400);
            }
            else
            {
                builder = new StringBuilder(strCountry, 0x400);
            }
            // Starts at 1 so that, if the native call throws (for example because the library
            // cannot be loaded), the method still returns ADDR_FMT value 1.
            int num = 1;
            try
            {
                // FormatID is passed as -1. BCRID and csSystem are narrowed to int and ushort to
                // match the native signature.
                num = AddressFormatID(strStreet, strCity, strState, strZipCode,
                    builder, -1, strCountryCodeAlpha2, (int)BCRID, (ushort)csSystem);
                // The buffer is read back only when the caller gave no country, because only then
                // could its contents differ from the country passed in.
                if (string.IsNullOrEmpty(strCountry))
                {
                    strCountry = builder.ToString();
                }
            }
            catch (Exception)
            {

            }
            try
            {
                // C# accepts any int in a cast to ADDR_FMT, including values that match no named
                // member.
                return (ADDR_FMT)num;
            }
            catch (Exception)
            {
                return ADDR_FMT.AF_NONE;
            }
        }

        /// <summary>
        /// Builds the member names in Enum.GetValues order, which sorts by underlying value.
        /// CALLPHONE_COUNTRYID runs 1 to 55 with no gaps, so index i holds the name for value i+1:
        /// index 0 is "TW" and index 54 is "SA".
        /// </summary>
        public static string[] GetCallPhoneCountryID()
        {
            int length = Enum.GetValues(typeof(CALLPHONE_COUNTRYID)).Length;
            string[] strArray = new string[length];
            for (int i = 0; i < length; i++)
            {
                strArray[i] = ((CALLPHONE_COUNTRYID)Enum.GetValues(typeof(CALLPHONE_COUNTRYID)).GetValue(i)).ToString();
            }
            return strArray;
        }

        /// <summary>
        /// Returns the member count of CALLPHONE_COUNTRYID, which is 55 for the enum as declared,
        /// so it matches the length of GetCallPhoneCountryID's array.
        /// </summary>
        public static int GetCallPhoneCountryIDCount()
        {
            return Enum.GetValues(typeof(CALLPHONE_COUNTRYID)).Length;
        }

        /// <summary>
        /// Passes the address parts and FmtID, as an int, to native FullAddress, which writes the
        /// combined address into a 1024-char buffer. The native int result is discarded, and only
        /// the buffer text is returned.
        /// </summary>
        public static string GetFullAddress(string strStreet, string strCity, string strState, string strZipCode, string strCountry, ADDR_FMT FmtID)
        {
            StringBuilder strAddress = new StringBuilder("", 0x400);
            FullAddress(strStreet, strCity, strState, strZipCode, strCountry, (int)FmtID, strAddress);
            return strAddress.ToString();
        }

        /// <summary>
        /// Native GoogleMapAddress takes no format number. It writes the combined address into the
        /// 1024-char buffer, which is returned as a string, and its int result is discarded.
        /// </summary>
        public static string GetGoogleMapAddress(string strStreet, string strCity, string strState, string strZipCode, string strCountry, ADDR_FMT FmtID)
        {
            StringBuilder strAddress = new StringBuilder("", 0x400);
            GoogleMapAddress(strStreet, strCity, strState, strZipCode, strCountry, strAddress);
            return strAddress.ToString();
        }

        /// <summary>
        /// Splits a phone string in native code. CutExtension writes the number without its
        /// extension into one buffer and the extension into the other, and both are copied to the
        /// out parameters, as empty strings if the native side writes nothing.
        /// </summary>
        public static void GetPhoneNumberExt(string strPhone, out string strPhonePure, out string strExt)
        {
            StringBuilder strOut = new StringBuilder("", 0x400);
            StringBuilder strExt2 = new StringBuilder("", 0x400);
            CutExtension(strPhone, strOut, strExt2);
            strPhonePure = strOut.ToString();
            strExt = strExt2.ToString();
        }

        /// <summary>
        /// Returns null for null or empty input, and the input unchanged when the country has no
        /// dialing enum member. Otherwise CutPhoneNumber_Plus gets that member's number: a country
        /// whose key parses to US passes byte 2 with bCountryCode true.
        /// </summary>
        public static string GetPhoneNumOverSea(string strPhone, MLG_COUNTRYCODE.strID countryID)
        {
            if (string.IsNullOrEmpty(strPhone))
            {
                return null;
            }
            // The input is copied into its own buffer because the native function takes it as a
            // StringBuilder, which the native code may write to.
            StringBuilder strInput = new StringBuilder(strPhone, 0x400);
            StringBuilder strOut = new StringBuilder("", 0x400);
            CALLPHONE_COUNTRYID? callCountryID = CountryCodeToCallPhoneCountryID(countryID);
            if (!callCountryID.HasValue)
            {
                return strPhone;
            }
            // The dialing IDs run from 1 to 55, so the byte cast loses nothing for named members.
            CutPhoneNumber_Plus(strInput, strOut, (byte)callCountryID.Value, true);
            return strOut.ToString();
        }

        /// <summary>
        /// The int is cut to its low 16 bits and reinterpreted as WCSystem_CharSet without checking
        /// that the value is a named member. For example, 0x10409 becomes 0x0409, unless the build
        /// enables overflow checking, in which case the cast throws and ENGLISH is returned.
        /// </summary>
        public static WCSystem_CharSet GetSystemLangIDByOSLangID(int nOSLang)
        {
            WCSystem_CharSet english = WCSystem_CharSet.ENGLISH;
            try
            {
                return (WCSystem_CharSet)((ushort)nOSLang);
            }
            catch (Exception)
            {
                return english;
            }
        }

        /// <summary>
        /// The library paths start with a backslash, so Windows resolves them from the root of the
        /// current drive. CharSet.Unicode marshals strings as UTF-16, and each StringBuilder is
        /// passed as a buffer whose capacity is the limit the native code may write.
        /// </summary>
        [DllImport("\\object\\worldcard_address.dll", EntryPoint = "AddressFormatID", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int AddressFormatID(string wStreet, string wCity, string wProvince, string wPostalCode, StringBuilder wCountry, int FormatID, string szcountryCode, int BCRLang, ushort SysLang);
        [DllImport("\\object\\cut_phone_number_dll.dll", EntryPoint = "_CutExtension_Plus@12", CharSet = CharSet.Unicode)]
        private static extern void CutExtension(string strSrc, StringBuilder strOut, StringBuilder strExt);
        [DllImport("\\object\\cut_phone_number_dll.dll", EntryPoint = "_CutPhoneNumber_Plus@16", CharSet = CharSet.Unicode)]
        private static extern void CutPhoneNumber_Plus(StringBuilder strInput, StringBuilder strOut, byte byCountry, bool bCountryCode);
        /// <summary>
        /// FormatID carries the ADDR_FMT value as an int. The result is written into strAddress,
        /// which must be allocated with enough capacity before the call.
        /// </summary>
        [DllImport("\\object\\worldcard_address.dll", EntryPoint = "FullAddress", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int FullAddress(string wStreet, string wCity, string wProvince, string wPostalCode, string wCountry, int FormatID, StringBuilder strAddress);
        /// <summary>
        /// Same argument layout as FullAddress without a format number. The caller supplies the
        /// output buffer.
        /// </summary>
        [DllImport("\\object\\worldcard_address.dll", EntryPoint = "GoogleMapAddress", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int GoogleMapAddress(string wStreet, string wCity, string wProvince, string wPostalCode, string wCountry, StringBuilder strAddress);

        /// <summary>
        /// Dialing-country numbers handed to the phone library as a byte. Member names must equal
        /// the upper-cased country key for CountryCodeToCallPhoneCountryID to find them, and the
        /// decimal and hex literals together form the single run 1 to 55.
        /// </summary>
        public enum CALLPHONE_COUNTRYID
        {
            TW = 1,
            US = 2,
            CN = 3,
            HK = 4,
            CA = 5,
            UK = 6,
            IND = 7,
            SG = 8,
            MY = 9,
            INA = 10,
            JP = 11,
            KR = 12,
            AU = 13,
            DE = 14,
            FR = 15,
            IT = 16,
            ES = 17,
            PT = 18,
            NL = 19,
            BR = 20,
            AT = 0x15,
            BE = 0x16,
            CH = 0x17,
            NO = 0x18,
            HU = 0x19,
            PL = 0x1a,
            SE = 0x1b,
            DK = 0x1c,
            FI = 0x1d,
            TR = 30,
            RU = 0x1f,
            GR = 0x20,
            MX = 0x21,
            CZ = 0x22,
            SK = 0x23,
            NZ = 0x24,
            PH = 0x25,
            TH = 0x26,
            VN = 0x27,
            BG = 40,
            CY = 0x29,
            SI = 0x2a,
            RO = 0x2b,
            HR = 0x2c,
            IE = 0x2d,
            LI = 0x2e,
            LU = 0x2f,
            BY = 0x30,
            UA = 0x31,
            EE = 50,
            KZ = 0x33,
            LV = 0x34,
            LT = 0x35,
            AE = 0x36,
            SA = 0x37
        }
    }
    /// <summary>
    /// Holds the country-code enum and a name-to-value lookup used by callers that store countries
    /// as text.
    /// </summary>
    public class MLG_COUNTRYCODE
    {
        /// <summary>
        /// Parses a member name case-sensitively: "cc_us" gives 0x41 (65), while "CC_US", an empty
        /// string, null or an unknown name all give 0. Because no member has the value 0, a 0
        /// result means the lookup failed.
        /// </summary>
        public static strID GetIDByString(string oneStr)
        {
            try
            {
                return (strID)Enum.Parse(typeof(strID), oneStr);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Country codes numbered from 1 to 0xca (202). Value 0 is left free so GetIDByString can
        /// use it as the failure result, and KernelAddressPhone converts these to dialing IDs
        /// through their string keys rather than their numbers.
        /// </summary>
        public enum strID
        {
            cc_bi = 1,
            cc_dj = 2,
            cc_er = 3,
            cc_et = 4,
            cc_ke = 5,
            cc_km = 6,
            cc_mg = 7,
            cc_mu = 8,
            cc_mw = 9,
            cc_mz = 10,
            cc_rw = 11,
            cc_sc = 12,
            cc_so = 13,
            cc_tz = 14,
            cc_ug = 15,
            cc_zm = 0x10,
            cc_zw = 0x11,
            cc_ao = 0x12,
            cc_cd = 0x13,
            cc_cf = 20,
            cc_cg = 0x15,
            cc_cm = 0x16,
            cc_ga = 0x17,
            cc_gq = 0x18,
            cc_st = 0x19,
            cc_td = 0x1a,
            cc_dz = 0x1b,
            cc_eg = 0x1c,
            cc_ly = 0x1d,
            cc_ma = 30,
            cc_sd = 0x1f,
            cc_tn = 0x20,
            cc_bw = 0x21,
            cc_ls = 0x22,
            cc_na = 0x23,
            cc_sz = 0x24,
            cc_za = 0x25,
            cc_bf = 0x26,
            cc_bj = 0x27,
            cc_ci = 40,
            cc_cv = 0x29,
            cc_gm = 0x2a,
            cc_gn = 0x2b,
            cc_gw = 0x2c,
            cc_lr = 0x2d,
            cc_ml = 0x2e,
            cc_mr = 0x2f,
            cc_ne = 0x30,
            cc_ng = 0x31,
            cc_sh = 50,
            cc_sl = 0x33,
            cc_sn = 0x34,
            cc_tg = 0x35,
            cc_bz = 0x36,
            cc_cr = 0x37,
            cc_gt = 0x38,
            cc_hn = 0x39,
            cc_mx = 0x3a,
            cc_ni = 0x3b,
            cc_pa = 60,
            cc_sv = 0x3d,
            cc_bm = 0x3e,
            cc_ca = 0x3f,
            cc_gl = 0x40,
            cc_us = 0x41,
            cc_ar = 0x42,
            cc_bo = 0x43,
            cc_br = 0x44,
            cc_cl = 0x45,
            cc_co = 70,
            cc_ec = 0x47,
            cc_fk = 0x48,
            cc_gy = 0x49,
            cc_pe = 0x4a,
            cc_py = 0x4b,
            cc_sr = 0x4c,
            cc_uy = 0x4d,
            cc_ve = 0x4e,
            cc_kg = 0x4f,
            cc_kz = 80,
            cc_tj = 0x51,
            cc_tm = 0x52,
            cc_uz = 0x53,
            cc_cn = 0x54,
            cc_hk = 0x55,
            cc_jp = 0x56,
            cc_kp = 0x57,
            cc_kr = 0x58,
            cc_mn = 0x59,
            cc_mo = 90,
            cc_tw = 0x5b,
            cc_bn = 0x5c,
            cc_id = 0x5d,
            cc_kh = 0x5e,
            cc_la = 0x5f,
            cc_mm = 0x60,
            cc_my = 0x61,
            cc_ph = 0x62,
            cc_sg = 0x63,
            cc_th = 100,
            cc_tl = 0x65,
            cc_vn = 0x66,
            cc_af = 0x67,
            cc_bd = 0x68,
            cc_bt = 0x69,
            cc_in = 0x6a,
            cc_ir = 0x6b,
            cc_lk = 0x6c,
            cc_mv = 0x6d,
            cc_np = 110,
            cc_pk = 0x6f,
            cc_ae = 0x70,
            cc_am = 0x71,
            cc_az = 0x72,
            cc_bh = 0x73,
            cc_ge = 0x74,
            cc_il = 0x75,
            cc_iq = 0x76,
            cc_jo = 0x77,
            cc_kw = 120,
            cc_lb = 0x79,
            cc_om = 0x7a,
            cc_qa = 0x7b,
            cc_sa = 0x7c,
            cc_sy = 0x7d,
            cc_tr = 0x7e,
            cc_ye = 0x7f,
            cc_ag = 0x80,
            cc_bb = 0x81,
            cc_bs = 130,
            cc_cu = 0x83,
            cc_dm = 0x84,
            cc_do = 0x85,
            cc_gd = 0x86,
            cc_ht = 0x87,
            cc_jm = 0x88,
            cc_ky = 0x89,
            cc_lc = 0x8a,
            cc_tt = 0x8b,
            cc_vc = 140,
            cc_ad = 0x8d,
            cc_al = 0x8e,
            cc_at = 0x8f,
            cc_ba = 0x90,
            cc_be = 0x91,
            cc_bg = 0x92,
            cc_by = 0x93,
            cc_ch = 0x94,
            cc_cy = 0x95,
            cc_cz = 150,
            cc_de = 0x97,
            cc_dk = 0x98,
            cc_ee = 0x99,
            cc_es = 0x9a,
            cc_fi = 0x9b,
            cc_fo = 0x9c,
            cc_fr = 0x9d,
            cc_uk = 0x9e,
            cc_gr = 0x9f,
            cc_hr = 160,
            cc_hu = 0xa1,
            cc_ie = 0xa2,
            cc_im = 0xa3,
            cc_is = 0xa4,
            cc_it = 0xa5,
            cc_li = 0xa6,
            cc_lt = 0xa7,
            cc_lu = 0xa8,
            cc_lv = 0xa9,
            cc_mc = 170,
            cc_md = 0xab,
            cc_me = 0xac,
            cc_mk = 0xad,
            cc_mt = 0xae,
            cc_nl = 0xaf,
            cc_no = 0xb0,
            cc_pl = 0xb1,
            cc_pt = 178,
            cc_ro = 0xb3,
            cc_rs = 180,
            cc_ru = 0xb5,
            cc_se = 0xb6,
            cc_si = 0xb7,
            cc_sk = 0xb8,
            cc_ua = 0xb9,
            cc_va = 0xba,
            cc_au = 0xbb,
            cc_fj = 0xbc,
            cc_gs = 0xbd,
            cc_ki = 190,
            cc_nc = 0xbf,
            cc_nr = 0xc0,
            cc_nz = 0xc1,
            cc_pf = 0xc2,
            cc_pg = 0xc3,
            cc_sb = 0xc4,
            cc_to = 0xc5,
            cc_tv = 0xc6,
            cc_vu = 0xc7,
            cc_ws = 200,
            cc_gh = 0xc9,
            cc_cc = 0xca
        }
    }
    /// <summary>
    /// Holds the card-field enum and a name-to-value lookup that works the same way as the
    /// country-code one.
    /// </summary>
    public class MLG_WSBCARDFIELD
    {
        /// <summary>
        /// Case-sensitive parse of a member name, for example "Mobile" gives 27. Any failure
        /// returns 0, which is not a member, so callers can test for 0. A string of digits parses
        /// to that number, even one that has no named member.
        /// </summary>
        public static strID GetIDByString(string oneStr)
        {
            try
            {
                return (strID)Enum.Parse(typeof(strID), oneStr);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Card-field, label, category, address-format and export-target IDs share one number
        /// space, so values must stay unique. The numbers are not contiguous: 76–79, 94–100,
        /// 106–119, 139 and 145–150 are unused, AF_USA sits at 0x8f (143) between AF_EUROPE and
        /// AF_TAIWAN, and the last member is 0xdd (221).
        /// </summary>
        public enum strID
        {
            First_Name = 1,
            Middle_Name = 2,
            Last_Name = 3,
            Name = 4,
            Prefix = 5,
            Suffix = 6,
            Pronu_Name = 7,
            Pronu_First_Name = 8,
            Pronu_Last_Name = 9,
            Pronu_Middle_Name = 10,
            Company = 11,
            Pronu_Company = 12,
            Position = 13,
            Department = 14,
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
            Pager = 26,
            Mobile = 27,
            Office_Email = 28,
            Home_Email = 29,
            Other_Email = 30,
            Office_Web = 31,
            Home_Web = 32,
            Other_Web = 33,
            HomePage = 34,
            Blog = 35,
            PersonInfo = 36,
            CategoryID = 0x25,
            Nick_Name = 38,
            Birthday = 39,
            Anniversary = 40,
            Other_Date = 41,
            Note = 42,
            Corpate_Number = 43,
            Mdy_Time = 44,
            Crt_Time = 45,
            User_Define = 46,
            Msn = 47,
            Skype = 48,
            QQ = 49,
            YahooMessage = 50,
            ICQ = 51,
            Google_Talk = 52,
            Jabber = 53,
            AIM = 54,
            Pic_Name = 0x37,
            Recognize_charset = 56,
            Logo_Pic_Name = 57,
            Card_ID = 58,
            LabelID = 59,
            Status = 60,
            ExtraInfo = 61,
            CardSideType = 62,
            Index_FirstName = 63,
            Index_LastName = 64,
            Index_Company = 65,
            Create_Type = 66,
            Street = 67,
            City = 68,
            State = 69,
            Zip = 70,
            Country = 71,
            User_Custom_Head = 72,
            User_Custom_Content = 73,
            Favorite = 74,
            PP_ACNT_ID = 75,
            SG_NAME = 80,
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
            LABEL_LOCAL = 101,
            LABEL_GOOGLE = 102,
            LABEL_OUTLOOK = 103,
            LABEL_ACT = 104,
            LABEL_PERSON = 105,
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
            SPCATE_GOOGLE_OTHER = 130,
            SPCATE_GOOGLE_RECYCLE = 131,
            SPCATE_GOOGLE_MYCONTACT = 132,
            SPCATE_GOOGLE_FRIEND = 133,
            SPCATE_GOOGLE_FAMILY = 134,
            SPCATE_GOOGLE_COWORKER = 135,
            SPCATE_PERSONAL_ROOT = 136,
            SPCATE_UPLOAD_ROOT = 137,
            SPCATE_UPLOAD_UNUPLOAD = 138,
            AF_KOREA = 140,
            AF_JAPAN = 141,
            AF_EUROPE = 142,
            AF_USA = 0x8f,
            AF_TAIWAN = 144,
            SIMP_LABEL_LOCAL = 151,
            SIMP_LABEL_GOOGLE = 152,
            SIMP_LABEL_OUTLOOK = 153,
            SIMP_LABEL_ACT = 154,
            SIMP_LABEL_PERSON = 155,
            SIMP_EXTEND_LABEL_LOCAL = 156,
            SIMP_EXTEND_LABEL_GOOGLE = 157,
            SIMP_EXTEND_LABEL_OUTLOOK = 158,
            SIMP_EXTEND_LABEL_ACT = 159,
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
            ASK_AUTO = 196,
            ASK_Baidu = 197,
            ASK_Google = 198,
            NULL = 199,
            DISTRICT = 200,
            ID_ERROR_MSG = 201,
            ID_CONTACT = 202,
            ID_FIELD_NAME = 203,
            ID_VERSION = 204,
            PIM_OFFICE365_FULLNAME = 205,
            PIM_OFFICE365_SHORTNAME = 206,
            PIM_ONEDRIVE_FULLNAME = 207,
            PIM_ONEDRIVE_SHORTNAME = 208,
            PIM_GOOGLEDRIVE_FULLNAME = 209,
            PIM_GOOGLEDRIVE_SHORTNAME = 210,
            GADU_GADU = 211,
            Other_IM = 212,
            Twitter = 213,
            Facebook = 214,
            Flicker = 215,
            LinkedIn = 216,
            Myspace = 217,
            SinaWeibo = 218,
            OtherSocial = 219,
            SG_SOCIAL = 220,
            PIM_IMAGE_IMPORT_NAME = 0xdd,
        }
    }
}
