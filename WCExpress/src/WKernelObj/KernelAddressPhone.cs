/*
 * Wraps native address and phone-number routines called through P/Invoke and turns their
 * buffer-filling interfaces into plain string results. Each wrapper hands the native side
 * StringBuilder buffers pre-sized to 1024 characters and returns what was written into them.
 * Countries arrive as MLG_COUNTRYCODE.strID values and pass through XCountryCode.GetKeyByID. They
 * become either a CALLPHONE_COUNTRYID byte for the phone routine or a code string for the
 * address-format routine. Only the enum parse and the address-format call catch exceptions, and
 * failures in the other native calls reach the caller.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace WKernelObj
{
    public class KernelAddressPhone
    {
        /// <summary>
        /// Each value is cast to byte and passed straight to CutPhoneNumber_Plus, so renumbering
        /// changes what the native side receives. Names are matched by Enum.Parse against
        /// upper-cased country keys, so renaming a member stops that key from mapping.
        /// </summary>
        public enum CALLPHONE_COUNTRYID
        {
            TW = 1, US = 2, CN = 3, HK = 4, CA = 5,
            UK = 6, IND = 7, SG = 8, MY = 9, INA = 10,
            JP = 11, KR = 12, AU = 13, DE = 14, FR = 15,
            IT = 16, ES = 17, PT = 18, NL = 19, BR = 20,
            AT = 21, BE = 22, CH = 23, NO = 24, HU = 25,
            PL = 26, SE = 27, DK = 28, FI = 29, TR = 30,
            RU = 31, GR = 32, MX = 33, CZ = 34, SK = 35,
            NZ = 36, PH = 37, TH = 38, VN = 39, BG = 40,
            CY = 41, SI = 42, RO = 43, HR = 44, IE = 45,
            LI = 46, LU = 47, BY = 48, UA = 49, EE = 50,
            KZ = 51, LV = 52, LT = 53, AE = 54, SA = 55
        }

        /// <summary>
        /// The library path begins with a backslash, so Windows resolves it from the root of the
        /// current drive rather than from the application folder.
        /// </summary>
        [DllImport("\\object\\worldcard_address.dll", ExactSpelling = false, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern int AddressFormatID(string wStreet, string wCity, string wProvince, string wPostalCode, StringBuilder wCountry, int FormatID, string szcountryCode, int BCRLang, ushort SysLang);

        [DllImport("\\object\\worldcard_address.dll", ExactSpelling = false, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern int FullAddress(string wStreet, string wCity, string wProvince, string wPostalCode, string wCountry, int FormatID, StringBuilder strAddress);

        [DllImport("\\object\\worldcard_address.dll", ExactSpelling = false, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern int GoogleMapAddress(string wStreet, string wCity, string wProvince, string wPostalCode, string wCountry, StringBuilder strAddress);

        [DllImport("\\object\\cut_phone_number_dll.dll", CharSet = CharSet.Unicode, EntryPoint = "_CutExtension_Plus@12")]
        static extern void CutExtension(string strSrc, StringBuilder strOut, StringBuilder strExt);

        [DllImport("\\object\\cut_phone_number_dll.dll", CharSet = CharSet.Unicode, EntryPoint = "_CutPhoneNumber_Plus@16")]
        static extern void CutPhoneNumber_Plus(StringBuilder strInput, StringBuilder strOut, byte byCountry, bool bCountryCode);

        /// <summary>
        /// Returns null for null or empty input, and returns the input unchanged when the country
        /// has no CALLPHONE_COUNTRYID member. Otherwise the native routine gets the number, the
        /// country byte and true for bCountryCode, and its output buffer is returned.
        /// </summary>
        public static string GetPhoneNumOverSea(string strPhone, MLG_COUNTRYCODE.strID countryID)
        {
            if (string.IsNullOrEmpty(strPhone))
            {
                return null;
            }

            // The native routine writes into these buffers in place, so each gets 1024 characters
            // of capacity up front.
            StringBuilder tmpPhone = new StringBuilder(strPhone, 1024);
            StringBuilder tmpOutputPhone = new StringBuilder("", 1024);
            CALLPHONE_COUNTRYID? cpcID = CountryCodeToCallPhoneCountryID(countryID);
            if (cpcID == null)
            {
                return strPhone;
            }
            CutPhoneNumber_Plus(tmpPhone, tmpOutputPhone, (byte)cpcID.Value, true);
            return tmpOutputPhone.ToString();
        }


        public static int GetCallPhoneCountryIDCount()
        {
            return Enum.GetValues(typeof(CALLPHONE_COUNTRYID)).Length;
        }

        /// <summary>
        /// Enum.GetValues orders members by value, so the result runs TW, US, CN and on to SA, and
        /// its length matches GetCallPhoneCountryIDCount.
        /// </summary>
        public static string[] GetCallPhoneCountryID()
        {
            int length = Enum.GetValues(typeof(CALLPHONE_COUNTRYID)).Length;
            string[] r = new string[length];

            for (int i = 0; i < length; i++)
            {
                CALLPHONE_COUNTRYID CountryID = (CALLPHONE_COUNTRYID)Enum.GetValues(typeof(CALLPHONE_COUNTRYID)).GetValue(i);
                r[i] = CountryID.ToString();
            }
            return r;
        }

        /// <summary>
        /// Maps through the upper-cased country key, so a key of "tw" becomes "TW" and yields value
        /// 1. Enum.Parse also accepts numeric strings, so a key of "5" would give CA. Any parse
        /// failure returns null.
        /// </summary>
        public static CALLPHONE_COUNTRYID? CountryCodeToCallPhoneCountryID(MLG_COUNTRYCODE.strID sID)
        {
            string strID_Str = XCountryCode.GetKeyByID(sID);
            // ToUpper runs before the try, so a null key throws here instead of returning null.
            strID_Str = strID_Str.ToUpper();
            try
            {
                CALLPHONE_COUNTRYID cpcID = (CALLPHONE_COUNTRYID)Enum.Parse(typeof(CALLPHONE_COUNTRYID), strID_Str);
                return cpcID;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Splits off an extension through the native routine, reading both outputs from
        /// 1024-character buffers. Each is an empty string if the routine writes nothing to it.
        /// </summary>
        public static void GetPhoneNumberExt(string strPhone, out string strPhonePure, out string strExt)
        {
            StringBuilder Output = new StringBuilder("", 1024);
            StringBuilder Output2 = new StringBuilder("", 1024);
            CutExtension(strPhone, Output, Output2);
            strPhonePure = Output.ToString();
            strExt = Output2.ToString();
        }

        public static ADDR_FMT GetAddressFormatID(string strStreet, string strCity, string strState, string strZipCode, string strCountry, ADDR_FMT FmtID, MLG_COUNTRYCODE.strID strCountryCode, WSCard.KernelLangID BCRID, WCSystem_CharSet csSystem)
        {
            string strCode = XCountryCode.GetKeyByID(strCountryCode);

            StringBuilder wCountry = null;
            if (string.IsNullOrEmpty(strCountry))
            {
                // The country goes in a writable 1024-character buffer, empty when strCountry is
                // null or empty, so the native call has room to write a country into it.
                wCountry = new StringBuilder("", 1024);
            }
            else
            {
                wCountry = new StringBuilder(strCountry, 1024);
            }
            
            // r starts at 1, so if the native call throws, the method returns (ADDR_FMT)1.
            int r = 1;
            try
            {
                r = AddressFormatID(strStreet, strCity, strState, strZipCode, wCountry, -1, strCode, (int)BCRID, (ushort)csSystem);
                if (string.IsNullOrEmpty(strCountry))
                {
                    strCountry = wCountry.ToString();
                }
            }
            catch (Exception)
            {

            }

            try
            {
                ADDR_FMT nr = (ADDR_FMT)r;
                return nr;
            }
            catch (Exception)
            {
                return ADDR_FMT.AF_NONE;
            }
        }



        public static WCSystem_CharSet GetSystemLangIDByOSLangID(int nOSLang)
        {
            WCSystem_CharSet r = WCSystem_CharSet.ENGLISH;
            try
            {
                r = (WCSystem_CharSet)nOSLang;
                return r;
            }
            catch (Exception)
            {
                return r;
            }
        }

        /// <summary>
        /// The format ID is passed as its int value, and the assembled address comes back through a
        /// 1024-character buffer.
        /// </summary>
        public static string GetFullAddress(string strStreet, string strCity, string strState, string strZipCode, string strCountry, ADDR_FMT FmtID)
        {
            StringBuilder strAddress = new StringBuilder("", 1024);
            FullAddress(strStreet, strCity, strState, strZipCode, strCountry, (int)FmtID, strAddress);
            return strAddress.ToString();
        }


        public static string GetGoogleMapAddress(string strStreet, string strCity, string strState, string strZipCode, string strCountry, ADDR_FMT FmtID)
        {
            StringBuilder strAddress = new StringBuilder("", 1024);
            GoogleMapAddress(strStreet, strCity, strState, strZipCode, strCountry, strAddress);
            return strAddress.ToString();
        }

    }

}
