/*
 * Wraps the native business-card recognizer in WCardSDK.dll. It opens the library, sets the serial
 * number and output options, feeds it a card image, a bitmap clip or raw contact text, and turns
 * the fields it finds into WSCard data. The native side keeps state between calls. An input is
 * loaded first, with WCard_SetCardImageFileW, WCard_StartParser or WCard_SingleClipRecog. A
 * recognize or parse call then runs, and the field, character and clip query functions read back
 * that last result, so this order must be kept. User-defined entries are loaded into the library
 * before each side is recognized and freed straight after. A two-sided card is built by
 * recognizing the back into a separate card and merging it into the front one.
 */
namespace MiriVio
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.IO;
    using System.Windows;
    using WSBUtility;
    using System.Drawing;
    using System.Windows.Media;
    /// <summary>
    /// 巡迴聯络人名片識別器類別
    /// 一定要初始化，
    /// </summary>
    public class WSKernel
    {
        /// <summary>
        /// Result codes of Open, each chosen from the integer that WCard_Open returns.
        /// </summary>
        public enum ER_OPEN : int
        {
            ER_SUCESS,
            ER_INTERNEL_ERROR,		//與外部開發的內核識別相關的錯誤
            ER_LIBRARY_MISS,		//DLL or DB not found
            ER_OPENDB_FAIL,		//OPEN DB FILE FAIL
            ER_CHRSET_FAIL,		    //language setting fail
            ER_ARALDY_LOAD,
        }
        /// <summary>
        /// 名片識別器初始化傳回訊息
        /// </summary>
        public enum ER_SCI
        {
            ER_SUCESS,				//成功
            ER_INTERNEL_ERROR,		//與外部開發的內核識別相關的錯誤
            ER_FILE_NOT_EIXST,		//查不到該名片,傳入的名片檔案不存在
            ER_FILE_FMT_ERROR,		//Error format不合法的檔案格式
        }
        /// <summary>
        /// 名片識別傳回訊息
        /// </summary>
        public enum ER_REG
        {
            ER_SUCESS,				//成功
            ER_FILE_NOT_EIXST,		//查不到該名片	
            ER_FILE_FMT_ERROR,		//Error format不合法的檔案格式
            ER_INTERNEL_ERROR,		//與外部開發的內核識別相關的錯誤
            ER_CHARSET_NOT_SUPPORT,	//不支援此語系
            ER_IMAET_NOT_SET,		//影像不合法或尚未設定影像
            ER_KERNEL_FAIL,			//內核識別錯誤
            /// <summary>
            /// Returned when the SDK reports one of its authorize or serial codes, as mapped in
            /// AutoRecogSide, both ManualRecogSide overloads and ParserWord.
            /// </summary>
            ER_SERIAL_ERROR,        //SerialNumber
            /// <summary>
            /// Returned by AutoRecogCard and ManualRecogCard when both file names are null or
            /// empty, and by AutoRecogOnSideCard when its single file name is.
            /// </summary>
            ER_PARAMETER_FAIL,      //Parameter Invalidate
        }
        /// <summary>
        /// 初始化用途的代碼
        /// </summary>
        public enum ER_SS
        {
            /// <summary>
            /// ER_SS is the type SetSerialNumber returns; any native code it does not recognise is
            /// reported as ER_INTERNEL_ERROR.
            /// </summary>
            ER_SUCESS,		            //Success	
            ER_INTERNEL_ERROR,			//Internal error related to the kernel recognizer
            ER_DECODE_FAIL,				//Decode fail
            ER_INVALIDATE,				//Invalidate SerialNumber
        }
        /// <summary>
        /// Environment given to the constructor. Its TempPath is the folder where each recognized
        /// side's JPG is briefly written, and it is the context passed to every WSLog.WriteLog
        /// call.
        /// </summary>
        private WSBUtility.EnviObj m_EnviObj = null;

        private string m_stLogPath;
        private string m_stSettingPath;

        /// <summary>
        /// Each native import below binds to WCardSDK.dll at this same path with the Cdecl
        /// convention. This one writes into pHMen a handle to the user-defined entries inserted
        /// since the last WCard_ResetUserDef.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_AllocUserDefMem",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl,
                CharSet = CharSet.Unicode)]
        private static extern int WCard_AllocUserDefMem(ref IntPtr pHMen);

        /// <summary>
        /// Runs automatic recognition on the image last loaded. It writes the field count through
        /// nField, the detected charset ID into wCharSetGetting and the detected angle into
        /// dwAngleGetting. The raw int pointer is why its callers are declared unsafe.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_AutoRecog",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int WCard_AutoRecog(int* nField, IntPtr hUserDef, ushort wCharSetSetting, ref ushort wCharSetGetting, ref UInt64 dwAngleGetting);

        /// <summary>
        /// Switches the library option that capitalizes the first letter of each word in names; it
        /// is reached only through EnablebCapitalizeName.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "Wcard_EnablebCapitalizeName",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl,
                    CharSet = CharSet.Unicode)]
        private static extern void Wcard_EnablebCapitalizeName(Boolean bEnable);
        
        /// <summary>
        /// Releases the native memory allocated by WCard_AllocUserDefMem.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_FreeUserDefMem",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl,
                CharSet = CharSet.Unicode)]
        private static extern int WCard_FreeUserDefMem();

        /// <summary>
        /// Fills the caller's array with charset IDs, up to the length given, and writes the number
        /// of IDs through the pointer argument.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_GetAllCharSet",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int WCard_GetAllCharSet(UInt16[] pwCharSetID, int nCharSetIDLength, UInt16* pwCharSetNumber);

        /// <summary>
        /// Copies one recognized character of one field into a UTF-16 buffer, because of
        /// CharSet.Unicode. nLength is the buffer capacity and nLengthReq receives the length
        /// required.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_GetCharByFieldIdx",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl,
                    CharSet = CharSet.Unicode)]
        private static extern int WCard_GetCharByFieldIdx(UInt16 nFieldSeq, UInt16 nCharSeq, StringBuilder strChar, int nLength, ref int nLengthReq);

        /// <summary>
        /// Number of characters in field nFieldSeq of the last recognition or parse; the callers
        /// loop over the characters up to this count.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_GetCharNumByFieldIdx",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_GetCharNumByFieldIdx(UInt16 nFieldSeq);

        /// <summary>
        /// Bounding box of one character inside a field, written into four ints in left, top,
        /// right, bottom order; callers pass the WSRect members directly.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_GetCharRectByFieldIdx",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_GetCharRectByFieldIdx(UInt16 nFieldSeq, UInt16 nCharSeq, ref int nleft, ref int ntop, ref int nright, ref int nbottom);

        /// <summary>
        /// Writes the field count of the last recognition or parse; GetFieldNum wraps it and turns
        /// every non-zero return into a count of 0.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_GetFieldNum",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int WCard_GetFieldNum(int* nField);
        
        /// <summary>
        /// Bounding box of a whole field, in the same left, top, right, bottom order as the
        /// character rectangle.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_GetFieldRectByIdx",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_GetFieldRectByIdx(UInt16 nFieldSeq, ref int nleft, ref int ntop, ref int nright, ref int nbottom);

        /// <summary>
        /// Field type code of one field; the callers cast it to KernelID to pick address handling
        /// and to place the field on the card.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_GetFieldTypeByIdx",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_GetFieldTypeByIdx(UInt16 nFieldSeq, ref short pwType);

        /// <summary>
        /// Saves the image currently loaded in the kernel as a JPG at the given path and quality;
        /// the callers compare the result with WSB_JPG_SUCESS.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_GetJPGImageFile",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl,
                 CharSet = CharSet.Unicode)]
        private static extern int WCard_GetJPGImageFile(string pszFileName, ushort wQuility);

        /// <summary>
        /// Returns the text of the last clip recognition in one call; the single-clip methods read
        /// clips one character at a time through WCard_GetLastClipByIdx instead.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_GetLastClip",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl,
                    CharSet = CharSet.Unicode)]
        private static extern int WCard_GetLastClip(StringBuilder strChar, ref int rnLength, ref int nleft, ref int ntop, ref int nright, ref int nbottom);

        /// <summary>
        /// Reads one character and its rectangle from the last single-clip recognition; false means
        /// that index gave no usable character and the callers skip it.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_GetLastClipByIdx",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl,
                    CharSet = CharSet.Unicode)]
        private static extern Boolean WCard_GetLastClipByIdx(Int16 nIdx, ref Char szChar, ref int nleft, ref int ntop, ref int nright, ref int nbottom);

        /// <summary>
        /// Number of characters produced by the most recent single-clip recognition.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_GetLastClipCount",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl,
                    CharSet = CharSet.Unicode)]
        private static extern int WCard_GetLastClipCount();

        /// <summary>
        /// Same calling pattern as WCard_GetAllCharSet, but lists the region IDs for one charset;
        /// bAutoMode is passed through unchanged.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_GetRegionByCharSetID",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int WCard_GetRegionByCharSetID(UInt16 wCharSetID, UInt16[] pwRegionID, int nRegionIDLength, UInt16* pwRegionNumber, bool bAutoMode);

        /// <summary>
        /// Adds one user-defined entry to the library's pending list; GetUserUserDefineHandle gives
        /// each entry a 1-based ID and a type byte.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_InsertUserDef",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl,
                CharSet = CharSet.Unicode)]
        private static extern int WCard_InsertUserDef(string strName, string strKey, UInt16 wCharset, UInt32 dwUserDefID, byte byCahrsetType);

        /// <summary>
        /// Manual recognition with an optional forced angle, used by both ManualRecogSide
        /// overloads.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_ManualRecog",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int WCard_ManualRecog(int* nField, IntPtr hUserDef, bool bForceAngle, UInt16 dwForceAngleDegree, UInt16 wCharSet);
        
        /// <summary>
        /// Loads the recognizer; Open maps its integer result to ER_OPEN.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_Open",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_Open();
        
        /// <summary>
        /// Clears the pending user-defined entries so a new set can be inserted.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_ResetUserDef",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl,
                CharSet = CharSet.Unicode)]
        private static extern int WCard_ResetUserDef();
       
        /// <summary>
        /// Loads the card image that the next recognize call and the JPG export work on; the
        /// managed wrapper is SetCardImageFile.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_SetCardImageFileW",
                ExactSpelling = false,
                  CallingConvention = CallingConvention.Cdecl,
                CharSet = CharSet.Unicode)]
        private static extern int WCard_SetCardImageFileW(string szImageFile);

        
        
        /// <summary>
        /// Sets the Chinese output charset inside the library; a value of 0 is sent for PP_NULL.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_SetChineseOutputCharset",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl,
                    CharSet = CharSet.Unicode)]
        private static extern int WCard_SetChineseOutputCharset(UInt16 wCharSet);
        
        /// <summary>
        /// Hands the serial number to the library. The recognition and parser wrappers turn the
        /// SDK's authorize and serial codes into ER_SERIAL_ERROR.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_SetSerialNumber",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_SetSerialNumber(Char[] szSerialNumber);

        /// <summary>
        /// The managed name WCard_SingleClipRecog binds to the native export
        /// WCard_SingleClipRecogEX. It takes a GDI bitmap handle instead of a file, and its output
        /// is read through the last-clip functions.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll",
            EntryPoint = "WCard_SingleClipRecogEX",
                ExactSpelling = false,
                 SetLastError = true,
                  CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_SingleClipRecog(IntPtr hBMp, UInt16 wFieldType, IntPtr hUserDef, Boolean bForceAngle, UInt32 dwForceAngleDegree, UInt16 wCharSet);

        /// <summary>
        /// Parses free contact text. Its fields are read back through the same field-index
        /// functions as image recognition, which is why ParserName and ParserWord reuse the image
        /// field loop.
        /// </summary>
        [DllImport(@"\Object\WCardSDK.dll", EntryPoint = "WCard_StartParser",
                 ExactSpelling = false,
                  SetLastError = true,
                   CallingConvention = CallingConvention.Cdecl,
                    CharSet = CharSet.Unicode)]
        private static extern int WCard_StartParser(string strContactInfo); 

       
        
        /// <summary>
        /// Frees the GDI bitmap that Bitmap.GetHbitmap creates. The single-clip methods call it
        /// after recognition; without it, every call would leave a GDI object allocated.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// The Constructor
        /// </summary>
        /// <param name="obj"></param>
        public WSKernel(WSBUtility.EnviObj obj)
        {
            // Only stores the environment; the native library is not touched until Open is called.
            this.m_EnviObj = obj;
        }

        /// <summary>
        /// Last charset given to SetChineseOutputCharset, holding the enum's default until then. It
        /// is passed to every FromKernelString call so that address parsing follows the same
        /// Chinese output choice the kernel was given.
        /// </summary>
        private WRECOG_CharSet CurrChineseOutput { get; set; }

        /// <summary>
        /// 檢查辨識器回傳的 CharSetID 是否合法，若不合法就回傳 PP_NULL
        /// </summary>
        public static WRECOG_CharSet CheckRowCharsetIDValidate(ushort uuCharSetID)
        {
            // The raw ID is cast without checking; an ID with no enum member gives ToString a
            // plain number, which the prefix test below rejects.
            WRECOG_CharSet ti = (WRECOG_CharSet)uuCharSetID;
            string tsName = ti.ToString();
            // The length check keeps Remove(3) from throwing on short names. A numeric string such
            // as "42" fails it, and "1234" gets past it only to fail the "PP_" test.
            if (tsName.Length > 3)
            {
                string tsSubName = tsName.Remove(3);
                // A defined member such as PP_CHARSET_JAPANESE keeps its first three characters
                // "PP_" and is returned unchanged.
                if (tsSubName.CompareTo("PP_")==0)
                {
                    return ti;
                }
            }
            // Callers read PP_NULL as meaning that no usable charset was reported, and fall back
            // to the charset they asked for.
            return WRECOG_CharSet.PP_NULL;
        }

        public static void FreeUserDefineHandle()
        {
            // The native return value is ignored; the recognition paths call this after every
            // side, even when the handle they got was IntPtr.Zero.
            WCard_FreeUserDefMem(); 
        }

        public static unsafe int GetAllCharSet(ushort[] aryCharSetID)
        {
            try
            {
                ushort wCharSetNeed = 0;
                // The first call uses the caller's array as it is; the needed count comes back
                // through the wCharSetNeed pointer.
                int rtn = WCard_GetAllCharSet(aryCharSetID, aryCharSetID.Length, &wCharSetNeed);
                // On -11 the code grows the array to wCharSetNeed + 1 and calls again, using the
                // count from the first call as the size.
                if (rtn == -11)
                {
                    Array.Resize(ref aryCharSetID, wCharSetNeed + 1);
                    rtn = WCard_GetAllCharSet(aryCharSetID, aryCharSetID.Length, &wCharSetNeed);
                }
                // The native count is returned, not the array contents. Any exception gives 0, the
                // same result as an empty list.
                return wCharSetNeed;
            }
            catch (Exception er)
            {
                string er2 = er.Message.ToString();
                return 0;
            }
            
        }

        public static WRECOG_CharSet GetRecogAt(int nIdx)
        {
            // Indexes into the WRECOG_CharSet values; an index at or past the member count returns
            // PP_CHARSET_ENGLISH_AUTO instead of throwing.
            if (nIdx >= GetRecogCharSetCount())
            {   return WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO; }
            // Enum.GetValues returns the members sorted by their numeric values, so nIdx counts
            // positions in that order, not in declaration order.
            return (WRECOG_CharSet)Enum.GetValues(typeof(WRECOG_CharSet)).GetValue(nIdx);
        }

        public static int GetRecogCharSetCount()
        {
            // Counts every declared member, PP_NULL included, so it is the upper bound for
            // GetRecogAt.
            return Enum.GetValues(typeof(WRECOG_CharSet)).Length;
        }

        public static IntPtr GetUserUserDefineHandle(List<WCUserDefine> rList, ushort wCharSet)
        {
            bool bAnyValid = false;

            // Both calls come before any insert, so the entries inserted below are the only
            // content of the handle allocated at the end.
            WCard_FreeUserDefMem();   //先釋放、再Reset，應該不會有記憶體被占住
            WCard_ResetUserDef();
            // Entry IDs are the list position plus one. For the list [UD_ASIA, UD_UNRECOG,
            // UD_ALPHA] the inserts get IDs 1 and 3, because a skipped entry still uses up its
            // position.
            for (uint i = 0; i < rList.Count; i++)
            {
                WCUserDefine wc = rList[(int)i];
                byte b = 0;
                // The type byte is 1 for UD_ASIA and 2 for UD_ALPHA. Any other usage keeps 0, but
                // is still inserted unless it is UD_UNRECOG.
                switch (wc.UserFor)
                {
                    case WCUDUserfor.UD_ASIA:
                        b = 1;
                        break;
                    case WCUDUserfor.UD_ALPHA:
                        b = 2;
                        break;
                }
                if (wc.UserFor != WCUDUserfor.UD_UNRECOG)
                {
                    WCard_InsertUserDef(wc.Name, wc.Key, wCharSet, i + 1, b);

                    bAnyValid = true;
                }
            }
            // When nothing was inserted no native memory is allocated and IntPtr.Zero goes to the
            // recognizer; callers still call FreeUserDefineHandle afterwards.
            if (!bAnyValid)
            {   return IntPtr.Zero; }

            IntPtr rtn = IntPtr.Zero;
            // The native return code is ignored; rtn holds whatever handle WCard_AllocUserDefMem
            // wrote, or stays IntPtr.Zero.
            WCard_AllocUserDefMem(ref rtn);
            return rtn;
        }

        public static WCUI_CharSet RegCharsetToUICharset(WRECOG_CharSet reg)
        {
            // Several recognizer charsets map to one UI charset. Chinese auto, Taiwan and Hong
            // Kong all give CHINESE_TC, and Spanish Mexico gives SPANISH. Anything not listed,
            // PP_NULL included, gives ENGLISH.
            WCUI_CharSet ret = WCUI_CharSet.ENGLISH;

            switch (reg)
            {
                case WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_HK:
                    ret = WCUI_CharSet.CHINESE_TC;
                    break;
                case WRECOG_CharSet.PP_CHARSET_CHINESE_PRC:
                    ret = WCUI_CharSet.CHINESE_SC;
                    break;
                case WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO:
                    ret = WCUI_CharSet.ENGLISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_JAPANESE:
                    ret = WCUI_CharSet.JAPANESE;
                    break;
                case WRECOG_CharSet.PP_CHARSET_KOREAN:
                    ret = WCUI_CharSet.KOREAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_FRENCH_AUTO:
                    ret = WCUI_CharSet.FRENCH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_GERMAN_AUTO:
                    ret = WCUI_CharSet.GERMAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_ITALIAN_AUTO:
                    ret = WCUI_CharSet.ITALIAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SPANISH_AUTO:
                    ret = WCUI_CharSet.SPANISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SPANISH_MEXICO:
                    ret = WCUI_CharSet.SPANISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_AUTO:
                    ret = WCUI_CharSet.PORTUGUESE;
                    break;
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_BRAZIL:
                    ret = WCUI_CharSet.PORTUGUESE_BZ;
                    break;
                case WRECOG_CharSet.PP_CHARSET_DUTCH_AUTO:
                    ret = WCUI_CharSet.DUTCH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_DANISH_AUTO:
                    ret = WCUI_CharSet.DANISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_NORWEGIAN_AUTO:
                    ret = WCUI_CharSet.NORWEGIAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SWEDISH_AUTO:
                    ret = WCUI_CharSet.SWEDISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_FINNISH_AUTO:
                    ret = WCUI_CharSet.FINNISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_RUSSIAN:
                    ret = WCUI_CharSet.RUSSIAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_POLISH_AUTO:
                    ret = WCUI_CharSet.POLISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_HUNGARIAN_AUTO:
                    ret = WCUI_CharSet.HUNGARIAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_TURKISH_AUTO:
                    ret = WCUI_CharSet.TURKISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_GREEK:
                    ret = WCUI_CharSet.GREECE;
                    break;
                case WRECOG_CharSet.PP_CHARSET_CZECH:
                    ret = WCUI_CharSet.CZECH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SLOVAK:
                    ret = WCUI_CharSet.SLOVAK;
                    break;
                case WRECOG_CharSet.PP_CHARSET_ARABIC:
                    ret = WCUI_CharSet.ARABIC;
                    break;
                default:
                    ret = WCUI_CharSet.ENGLISH;
                    break;
            }
            return ret;
        }

        public static WRECOG_CharSet UICharsetToRegCharset(WCUI_CharSet ui)
        {
            // This is the reverse mapping, and it does not round-trip. PP_CHARSET_CHINESE_HK goes
            // to CHINESE_TC here and comes back as PP_CHARSET_CHINESE_TAIWAN.
            WRECOG_CharSet ret = WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO;
            switch (ui)
            {
                // These UI languages have no charset of their own in this table and are all
                // recognized as English auto.
                case WCUI_CharSet.ENGLISH:
                case WCUI_CharSet.HEBREW:
                case WCUI_CharSet.ROMANIAN:
                case WCUI_CharSet.THAI:
                case WCUI_CharSet.UKRAINIAN:
                case WCUI_CharSet.INDONESIAN:
                    ret = WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO;
                    break;
                // Catalan is recognized with the Spanish auto charset.
                case WCUI_CharSet.CATALAN:
                    ret = WRECOG_CharSet.PP_CHARSET_SPANISH_AUTO;
                    break;

                case WCUI_CharSet.CHINESE_SC:
                    ret = WRECOG_CharSet.PP_CHARSET_CHINESE_PRC;
                    break;
                case WCUI_CharSet.CHINESE_TC:
                    ret = WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN;
                    break;

                // Croatian shares the Czech recognizer charset.
                case WCUI_CharSet.CZECH:
                case WCUI_CharSet.CROATIAN:
                    ret = WRECOG_CharSet.PP_CHARSET_CZECH;
                    break;

                case WCUI_CharSet.DANISH:
                    ret = WRECOG_CharSet.PP_CHARSET_DANISH_AUTO;
                    break;

                case WCUI_CharSet.GERMAN:
                    ret = WRECOG_CharSet.PP_CHARSET_GERMAN_AUTO;
                    break;

                case WCUI_CharSet.GREECE:
                    ret = WRECOG_CharSet.PP_CHARSET_GREEK;
                    break;

                case WCUI_CharSet.SPANISH:
                    ret = WRECOG_CharSet.PP_CHARSET_SPANISH_AUTO;
                    break;

                case WCUI_CharSet.FINNISH:
                    ret = WRECOG_CharSet.PP_CHARSET_FINNISH_AUTO;
                    break;

                case WCUI_CharSet.FRENCH:
                    ret = WRECOG_CharSet.PP_CHARSET_FRENCH_AUTO;
                    break;

                case WCUI_CharSet.HUNGARIAN:
                    ret = WRECOG_CharSet.PP_CHARSET_HUNGARIAN_AUTO;
                    break;

                case WCUI_CharSet.ITALIAN:
                    ret = WRECOG_CharSet.PP_CHARSET_ITALIAN_AUTO;
                    break;

                case WCUI_CharSet.JAPANESE:
                    ret = WRECOG_CharSet.PP_CHARSET_JAPANESE;
                    break;

                case WCUI_CharSet.KOREAN:
                    ret = WRECOG_CharSet.PP_CHARSET_KOREAN;
                    break;

                case WCUI_CharSet.DUTCH:
                    ret = WRECOG_CharSet.PP_CHARSET_DUTCH_AUTO;
                    break;

                case WCUI_CharSet.NORWEGIAN:
                    ret = WRECOG_CharSet.PP_CHARSET_NORWEGIAN_AUTO;
                    break;

                case WCUI_CharSet.POLISH:
                    ret = WRECOG_CharSet.PP_CHARSET_POLISH_AUTO;
                    break;

                case WCUI_CharSet.PORTUGUESE_BZ:
                    ret = WRECOG_CharSet.PP_CHARSET_PORTUGUESE_BRAZIL;
                    break;

                case WCUI_CharSet.PORTUGUESE:
                    ret = WRECOG_CharSet.PP_CHARSET_PORTUGUESE_AUTO;
                    break;
                case WCUI_CharSet.RUSSIAN:
                    ret = WRECOG_CharSet.PP_CHARSET_RUSSIAN;
                    break;

                case WCUI_CharSet.SLOVAK:
                    ret = WRECOG_CharSet.PP_CHARSET_SLOVAK;
                    break;

                case WCUI_CharSet.SWEDISH:
                    ret = WRECOG_CharSet.PP_CHARSET_SWEDISH_AUTO;
                    break;

                case WCUI_CharSet.TURKISH:
                    ret = WRECOG_CharSet.PP_CHARSET_TURKISH_AUTO;
                    break;

                // The default shares the ARABIC branch, so any UI charset not listed above is
                // recognized as PP_CHARSET_ARABIC rather than English.
                case WCUI_CharSet.ARABIC:
                default:
                    ret = WRECOG_CharSet.PP_CHARSET_ARABIC;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// 名片自動辨識
        /// </summary>
        /// <param name="strFronFileName"></param>正面影像檔
        /// <param name="strBackFileName"></param>反面影像檔
        /// <param name="wFrontCharSetSetting"></param>正面語言設定
        /// <param name="wBackCharSetSetting"></param>反面語言設定
        /// <param name="rCard"></param>回傳的名片
        /// <returns></returns>傳回代碼
        public ER_REG AutoRecogCard(string strFronFileName, string strBackFileName,
             WRECOG_CharSet wFrontCharSetSetting, WRECOG_CharSet wBackCharSetSetting,
            ref WSCard rCard,
            List<WCUserDefine> rUserDefine)
        {
            try
            {
                // Only back given: CST_SINGLE. Only front: CST_SINGLE. Both: CST_DOUBLE. Neither:
                // ER_PARAMETER_FAIL before anything else runs. The result is written to the card
                // only after both sides have succeeded.
                CARD_SIDE_TYPE nCardType = CARD_SIDE_TYPE.CST_NOCARD;
                if (strBackFileName == null || strBackFileName.Length == 0)
                {
                    if (strFronFileName == null || strFronFileName.Length == 0)
                    {   return ER_REG.ER_PARAMETER_FAIL;    }
                    else
                    {   nCardType = CARD_SIDE_TYPE.CST_SINGLE;  }
                }
                else
                {
                    if (strFronFileName == null || strFronFileName.Length == 0)
                    {   nCardType = CARD_SIDE_TYPE.CST_SINGLE;  }
                    else
                    {   nCardType = CARD_SIDE_TYPE.CST_DOUBLE;  }
                }

                // A card passed in by the caller is reused, and the recognized fields are added to
                // whatever it already holds.
                if (rCard == null)
                {   rCard = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);  }

                
                // The card stays marked single-sided while the sides are processed; a failure
                // return leaves it with this value.
                rCard.CardSideType = CARD_SIDE_TYPE.CST_SINGLE;
                rCard.CardStauts = CARD_STATUS.CC_UNREAD;
                rCard.CreateType = CARD_CREATE_TYPE.CCT_RECOG; 
                ER_REG rRegResultFront = ER_REG.ER_SUCESS;
                ER_REG rRegResultBack = ER_REG.ER_SUCESS;
                // A side is processed only when its file name is non-empty, so a back-only card
                // skips this block and rRegResultFront stays ER_SUCESS.
                if (strFronFileName != null && strFronFileName.Length > 0)
                {
                    // The image must be loaded before recognition. Every later kernel query,
                    // including the JPG export, reads from this loaded image.
                    rRegResultFront = SetCardImageFile(strFronFileName);
                    if (rRegResultFront == ER_REG.ER_SUCESS)
                    {
                        int nFieldNum = 0;
                        WRECOG_CharSet charsetGetting = wFrontCharSetSetting;
                        UInt64 dwAngleGetting = 0;

                        // The user-defined handle is built with this side's charset and freed as
                        // soon as recognition returns; the field queries that follow do not use
                        // it.
                        IntPtr pUserDef = GetUserUserDefineHandle(rUserDefine, (ushort)wFrontCharSetSetting);
                        rRegResultFront = AutoRecogSide(ref nFieldNum, wFrontCharSetSetting, ref charsetGetting, ref dwAngleGetting, pUserDef);
                        FreeUserDefineHandle();

                        if (rRegResultFront == ER_REG.ER_SUCESS)
                        {
                            // The field and character queries read the result of the AutoRecogSide
                            // call just made, so this loop has to finish before the back image is
                            // loaded.
                            for (UInt16 i = 0; i < nFieldNum; i++)
                            {
                                short lType = 0;
                                WCard_GetFieldTypeByIdx(i, ref lType);

                                WSBinField wBinField = new WSBinField();
                                WSRect sRect = new WSRect();
                                WCard_GetFieldRectByIdx(i, ref sRect.left, ref sRect.top, ref sRect.right, ref sRect.bottom);
                                wBinField.Rectangle = sRect;
                                wBinField.Side = CARDSIDE.CS_FRONT;
                                // A negative or zero count from the kernel skips the character
                                // loop and leaves stWhole empty.
                                int nCharNum = WCard_GetCharNumByFieldIdx(i);
                                string stWhole = "";
                                for (UInt16 j = 0; j < nCharNum; j++)
                                {
                                    WSRect sCharRect = new WSRect();
                                    WCard_GetCharRectByFieldIdx(i, j, ref sCharRect.left, ref sCharRect.top, ref sCharRect.right, ref sCharRect.bottom);
                                    // Each character gets its own 30-character buffer. The full
                                    // buffer string goes to AddCharByIdx, but only its first
                                    // character goes into stWhole.
                                    StringBuilder pchar = new StringBuilder("", 30);
                                    int nRg = 0;
                                    int rtn = WCard_GetCharByFieldIdx(i, j, pchar, pchar.Capacity, ref nRg);
                                    wBinField.AddCharByIdx(pchar.ToString(), sCharRect);
                                    // For characters "J", "o", "e", stWhole becomes "Joe". An
                                    // empty buffer, or one starting with '\0', adds nothing to the
                                    // text, though AddCharByIdx has already received it.
                                    if (pchar.Length > 0 && pchar[0] != '\0')
                                    {   stWhole += pchar[0].ToString();  }
                                }
                                // The third argument of FromKernelString is false for English
                                // addresses and true for ICR_ADDRESS. Either way the parsed
                                // address then gets a default country if it lacks one.
                                if (lType == (int)KernelID.ICR_ENG_ADDRESS)
                                {
                                    wBinField.FromKernelString(stWhole, charsetGetting, false, this.CurrChineseOutput); //內核要求的,判斷不是中文
                                    FillMissingCountryCode(wBinField, charsetGetting);
                                }
                                if (lType == (int)KernelID.ICR_ADDRESS)
                                {
                                    wBinField.FromKernelString(stWhole, charsetGetting, true, this.CurrChineseOutput);
                                    FillMissingCountryCode(wBinField, charsetGetting);
                                }
                                // The whole text and the user-defined list go with the field; the
                                // returned field is not inspected on the front side.
                                rCard.AddFieldFromRecog(wBinField, (KernelID)lType, charsetGetting, stWhole, rUserDefine);
                            }
                        }
                        //取影像
                        string stImage = m_EnviObj.TempPath + rCard.CardID + "f.jpg";
                        // The kernel writes its current image to TempPath + CardID + "f.jpg". This
                        // block runs once the image has loaded, even when recognition itself
                        // failed.
                        int rtnSavejpg = WCard_GetJPGImageFile(stImage, (UInt16)ImageQaulitye.Color_HighQaulity);
                        // A failed export still calls UpdateImage, with an empty path, for the
                        // front image.
                        if (rtnSavejpg == (int)KERNEL_JPG_RESULT.WSB_JPG_SUCESS)
                        {   rCard.UpdateImage(stImage, WSCard.CardImageType.CIT_FRONT); }
                        else
                        {   rCard.UpdateImage("", WSCard.CardImageType.CIT_FRONT);  }
                        // This is the charset the kernel detected, or the requested one when the
                        // detected ID was not usable, as AutoRecogSide decides.
                        rCard.FrontRecogCharSet = charsetGetting;
                        // The temp JPG exists only between the kernel writing it and this delete.
                        File.Delete(stImage);
                    }
                }
                // A front failure returns before the back is touched, so a failed two-sided call
                // never loads the back image.
                if (rRegResultFront != ER_REG.ER_SUCESS)
                {   return rRegResultFront;  }

                if (strBackFileName != null && strBackFileName.Length > 0)
                {
                    //Reset辨識名片
                    WSCard rCard_Back = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);  
                    // The back is recognized into a fresh card so that its fields can be merged
                    // into rCard as one step.
                    rCard_Back.CreateType = CARD_CREATE_TYPE.CCT_RECOG; 
                    rCard_Back.CardStauts = CARD_STATUS.CC_UNREAD;
                    rCard_Back.CardSideType = CARD_SIDE_TYPE.CST_SINGLE;

                    // Loading the back image replaces the front image and the front's recognition
                    // state in the kernel.
                    rRegResultBack = SetCardImageFile(strBackFileName);
                    if (rRegResultBack == ER_REG.ER_SUCESS)
                    {
                        int nFieldNum = 0;
                        WRECOG_CharSet charsetGetting = wBackCharSetSetting;
                        UInt64 dwAngleGetting = 0;

                        IntPtr pUserDef = GetUserUserDefineHandle(rUserDefine, (ushort)wBackCharSetSetting);
                        // The same recognize-and-read sequence as the front, with the back charset
                        // and CS_BACK written on each field.
                        rRegResultBack = AutoRecogSide(ref nFieldNum, wBackCharSetSetting, ref charsetGetting, ref dwAngleGetting, pUserDef);
                        FreeUserDefineHandle();
                        if (rRegResultBack == ER_REG.ER_SUCESS)
                        {
                            for (UInt16 i = 0; i < nFieldNum; i++)
                            {
                                short lType = 0;
                                WCard_GetFieldTypeByIdx(i, ref lType);

                                WSBinField wBinField = new WSBinField();
                                WSRect sRect = new WSRect();
                                WCard_GetFieldRectByIdx(i, ref sRect.left, ref sRect.top, ref sRect.right, ref sRect.bottom);
                                wBinField.Rectangle = sRect;
                                wBinField.Side = CARDSIDE.CS_BACK;
                                int nCharNum = WCard_GetCharNumByFieldIdx(i);
                                string stWhole = "";
                                for (UInt16 j = 0; j < nCharNum; j++)
                                {
                                    WSRect sCharRect = new WSRect();
                                    WCard_GetCharRectByFieldIdx(i, j, ref sCharRect.left, ref sCharRect.top, ref sCharRect.right, ref sCharRect.bottom);
                                    StringBuilder pchar = new StringBuilder("", 30);
                                    int nRg = 0;
                                    int rtn = WCard_GetCharByFieldIdx(i, j, pchar, pchar.Capacity, ref nRg);
                                    wBinField.AddCharByIdx(pchar.ToString(), sCharRect);
                                    if (pchar.Length > 0 && pchar[0] != '\0')
                                    {   stWhole += pchar[0].ToString();  }
                                }
                                if (lType == (int)KernelID.ICR_ENG_ADDRESS)
                                {
                                    wBinField.FromKernelString(stWhole, charsetGetting, false, this.CurrChineseOutput); //內核要求的,判斷不是中文
                                    FillMissingCountryCode(wBinField, charsetGetting);
                                }
                                if (lType == (int)KernelID.ICR_ADDRESS)
                                {
                                    wBinField.FromKernelString(stWhole, charsetGetting, true, this.CurrChineseOutput);
                                    FillMissingCountryCode(wBinField, charsetGetting);
                                }
                                // When the field lands in the user-defined content category, the
                                // whole text is also written to the matching User_Custom_Head
                                // field with the same sequence number.
                                WSField wField = rCard_Back.AddFieldFromRecog(wBinField, (KernelID)lType, charsetGetting, stWhole, rUserDefine);
                                if (wField != null && wField.CateID == WCFieldCateID.User_Custom_Content)
                                {
                                    WCFieldID wFieldID = WSField.GetFieldID(WCFieldCateID.User_Custom_Head, wField.GetSeq());
                                    rCard_Back.SetFieldString(wFieldID, stWhole);
                                }
                            }
                            
                            // Back fields reach the caller's card only through this merge, and
                            // only when back recognition succeeded.
                            rCard.MergeCard(rCard_Back, false); 
                        }
                        //取影像
                        string stImage = m_EnviObj.TempPath + rCard_Back.CardID + "B.jpg";
                        // The back JPG is named after the temporary back card's ID with "B.jpg",
                        // so it cannot collide with the front file.
                        int rtnSavejpg = WCard_GetJPGImageFile(stImage, (UInt16)ImageQaulitye.Color_HighQaulity);
                        if (rtnSavejpg == (int)KERNEL_JPG_RESULT.WSB_JPG_SUCESS)
                        {
                            rCard.UpdateImage(stImage, WSCard.CardImageType.CIT_BACK);
                        }
                        else
                        {   rCard.UpdateImage("", WSCard.CardImageType.CIT_BACK);  }
                        // When recognition failed, charsetGetting still holds the requested back
                        // charset, and the method then returns the failure below.
                        rCard.BackRecogCharSet = charsetGetting;
                        File.Delete(stImage);
                    } 
                }

                if (rRegResultBack != ER_REG.ER_SUCESS)
                {   return rRegResultBack;  }

                // Phonetics are generated once, after both sides have been merged.
                rCard.GeneralPhonetic();
                // The side type worked out at the start is written only on full success.
                rCard.CardSideType = nCardType;
                return ER_REG.ER_SUCESS;
            }
            catch (Exception ex)
            {
                // Any exception, including a null rUserDefine reaching rList.Count, is logged and
                // reported as ER_INTERNEL_ERROR. By then rCard may already hold part of the
                // result.
                WSLog.WriteLog(m_EnviObj, "Kernel", LOG_LEVEL.ERROR, "AutoRecogCard error: " + ex.Message);
                return ER_REG.ER_INTERNEL_ERROR;
            }
        }

        /// <summary>
        /// 若地址欄位沒有國別或國別代碼，依辨識語言帶出國別預設值
        /// 若有讀到國別則不動
        /// </summary>
        public static void FillMissingCountryCode(WSBinField addressField, WRECOG_CharSet recognitionCharSet)
        {
            // The defaults are applied when either the country name or the country code is empty,
            // so a field that has only one of them is filled too.
            if (string.IsNullOrEmpty(addressField.country) || string.IsNullOrEmpty(addressField.strCountryCode))
            {
                // For these charsets the code takes the key from RegionHelper.GetLocationCode. For
                // every other charset it takes the default country code of the mapped UI charset;
                // for example, PP_CHARSET_GERMAN_AUTO gives GERMAN and that language's default
                // code.
                switch (recognitionCharSet)
                {
                    case WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO:
                    case WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO:
                    case WRECOG_CharSet.PP_CHARSET_SPANISH_AUTO:
                    case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_AUTO:
                    case WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN:
                    case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_BRAZIL:
                    case WRECOG_CharSet.PP_CHARSET_CHINESE_PRC:
                    case WRECOG_CharSet.PP_CHARSET_SPANISH_MEXICO:
                    case WRECOG_CharSet.PP_CHARSET_CHINESE_HK:
                        string locationCode = RegionHelper.GetLocationCode();  
                        addressField.SetCountryKey(locationCode);
                        break;
                    default:
                        WCUI_CharSet uiCharSet = RegCharsetToUICharset(recognitionCharSet);
                        MLG_COUNTRYCODE.strID matchingCode = XCountryCode.GetDefaultCountryCodeByUI(uiCharSet);
                        addressField.SetCountryCode(matchingCode);
                        break;
                }
            }
        }

        /// <summary>
        /// 單面辨識
        /// </summary>
        /// <param name="strFileName"></param>單面影像檔
        /// <param name="wCharSet"></param>語言設定
        /// <param name="rCard"></param>回傳的名片
        /// <returns></returns>傳回代碼
        public ER_REG AutoRecogOnSideCard(string strFileName, WRECOG_CharSet wCharSet, ref WSCard rCard, IntPtr pUserDef)
        {
            // The string.IsNullOrEmpty test below repeats this one. Unlike the two-sided methods,
            // a caller's user-defined handle is taken here instead of being built from a list.
            if (strFileName == null || strFileName.Length == 0)
            {   return ER_REG.ER_PARAMETER_FAIL;    }

             // A null card is replaced by a new one, and the caller sees it through the ref
             // parameter.
             if (rCard == null)
            {  rCard = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);   }

            ER_REG rRegResult = ER_REG.ER_SUCESS;

            if (string.IsNullOrEmpty(strFileName))
            {   return ER_REG.ER_PARAMETER_FAIL;    }
            rRegResult = SetCardImageFile(strFileName);
            if (rRegResult == ER_REG.ER_SUCESS)
            {
                int nFieldNum = 0;
                WRECOG_CharSet charsetGetting = wCharSet;
                UInt64 dwAngleGetting = 0;

                // The caller owns pUserDef, and it is not freed here.
                rRegResult = AutoRecogSide(ref nFieldNum, wCharSet, ref charsetGetting, ref dwAngleGetting, pUserDef);
                if (rRegResult == ER_REG.ER_SUCESS)
                {
                    for (UInt16 i = 0; i < nFieldNum; i++)
                    {
                        short lType = 0;
                        WCard_GetFieldTypeByIdx(i, ref lType);

                        WSBinField wBinField = new WSBinField();
                        WSRect sRect = new WSRect();
                        WCard_GetFieldRectByIdx(i, ref sRect.left, ref sRect.top, ref sRect.right, ref sRect.bottom);
                        wBinField.Rectangle = sRect;
                        wBinField.Side = CARDSIDE.CS_FRONT;
                        int nCharNum = WCard_GetCharNumByFieldIdx(i);
                        string stWhole = "";
                        for (UInt16 j = 0; j < nCharNum; j++)
                        {
                            WSRect sCharRect = new WSRect();
                            WCard_GetCharRectByFieldIdx(i, j, ref sCharRect.left, ref sCharRect.top, ref sCharRect.right, ref sCharRect.bottom);
                            StringBuilder pchar = new StringBuilder("", 30);
                            int nRg = 0;
                            int rtn = WCard_GetCharByFieldIdx(i, j, pchar, pchar.Capacity, ref nRg);
                            wBinField.AddCharByIdx(pchar.ToString(), sCharRect);
                            if (pchar.Length > 0 && pchar[0] != '\0')
                            {   stWhole += pchar[0].ToString();  }
                        }
                        // Address fields are parsed here, but they do not go through
                        // FillMissingCountryCode, so an address read without a country keeps an
                        // empty one.
                        if (lType == (int)KernelID.ICR_ENG_ADDRESS)
                            wBinField.FromKernelString(stWhole, charsetGetting, false, this.CurrChineseOutput); //內核要求的,判斷不是中文
                        if (lType == (int)KernelID.ICR_ADDRESS)
                            wBinField.FromKernelString(stWhole, charsetGetting, true, this.CurrChineseOutput);

                        // No user-defined list is passed, so AddFieldFromRecog gets null for it.
                        WSField wField = rCard.AddFieldFromRecog(wBinField, (KernelID)lType, charsetGetting, stWhole, null);
                        if (wField != null && wField.CateID == WCFieldCateID.User_Custom_Content)
                        {
                            WCFieldID wFieldID = WSField.GetFieldID(WCFieldCateID.User_Custom_Head, wField.GetSeq());
                            rCard.SetFieldString(wFieldID, stWhole);
                        }
                    }
                    //取影像
                    string stImage = m_EnviObj.TempPath + rCard.CardID + "_f.jpg";
                    // The single-side JPG name ends in "_f.jpg". It is written only when
                    // recognition succeeded.
                    int rtnSavejpg = WCard_GetJPGImageFile(stImage, (UInt16)ImageQaulitye.Color_HighQaulity);
                    if (rtnSavejpg == (int)KERNEL_JPG_RESULT.WSB_JPG_SUCESS)
                    {   rCard.UpdateImage(stImage, WSCard.CardImageType.CIT_FRONT); }
                    else
                    {   rCard.UpdateImage("", WSCard.CardImageType.CIT_FRONT);  }

                    // The charset is recorded after the temp file has been deleted; the order does
                    // not matter, because the card gets only the path through UpdateImage.
                    File.Delete(stImage);
                    rCard.FrontRecogCharSet = charsetGetting;
                }
            }
             
            // Returns the image-load result or the recognition result, whichever ran last.
            return rRegResult;
        }

        /// <summary>
        /// 打開或關閉每個單字都大寫第一個字母的功能
        /// </summary>
        /// <param name="bEnable">是否啟用此功能</param>
        public void EnablebCapitalizeName(Boolean bEnable)
        {
            // Forwards the flag directly; it affects the names produced by every recognition that
            // runs after it.
            Wcard_EnablebCapitalizeName(bEnable);
        }

        /// <summary>
        /// 取得辨識出的區塊的數量
        /// </summary>
        /// <returns></returns> 區塊的數量
        public unsafe int GetFieldNum()
        {
            try
            {
                int nField = 0;
                // The native return code and the count are separate; nField is trusted only when
                // the code is 0.
                int rtn = WCard_GetFieldNum(&nField);
                // Every non-zero code is logged before being mapped.
                if (rtn != 0)
                    WSLog.WriteLog(m_EnviObj, "Kernel", LOG_LEVEL.ERROR, "GetFieldNumrtn = {0}  ", rtn);
                // Both -12 and any other non-zero code give 0, so a caller's field loop simply
                // does not run.
                switch (rtn)
                {
                    case -12:
                        return 0;
                    case 0:
                        break;
                    default:
                        return 0;
                }
                return nField; 
            }
            catch (Exception er)
            {
                WSLog.WriteLog(m_EnviObj, "Kernel", LOG_LEVEL.INFO, "GetFieldNum" + er.Message);
                return 0;
            }
        }

        public unsafe ushort GetRegionByCharSetID(ushort wCharSetID, ushort[] aryRegion, bool bAutoMode)
        {
            try
            {
                ushort wCharSetNeed = 0;
                // The same two-pass sizing as GetAllCharSet: on -11 the array is grown to the
                // needed count plus one and the query is repeated.
                int rtn = WCard_GetRegionByCharSetID(wCharSetID, aryRegion, aryRegion.Length, &wCharSetNeed, bAutoMode);
                if (rtn == -11)
                {
                    Array.Resize(ref aryRegion, wCharSetNeed+1);
                    rtn = WCard_GetRegionByCharSetID(wCharSetID, aryRegion, aryRegion.Length, &wCharSetNeed, bAutoMode);
                }
                // -10 is reported as zero regions; any other code returns the count the native
                // side wrote.
                if (rtn == -10)
                {   return 0;   }
                return wCharSetNeed;
            }
            catch (Exception er)
            {
                string ers = er.Message.ToString();
                return 0;
            }

        }
        /// <summary>
        /// 名片手動辨識
        /// </summary>
        /// <param name="strFronFileName"></param>正面影像檔
        /// <param name="strBackFileName"></param>反面影像檔
        /// <param name="wFrontCharSetSetting"></param>正面語言設定
        /// <param name="wBackCharSetSetting"></param>反面語言設定
        /// <param name="rCard"></param>回傳的名片
        /// <returns></returns>代碼
        public ER_REG ManualRecogCard(string strFronFileName, string strBackFileName, 
            WRECOG_CharSet wFrontCharSetSetting, WRECOG_CharSet wBackCharSetSetting, 
            ref WSCard rCard,
            List<WCUserDefine> rUserDefine)
        {
            // Same card-side rules and flow as AutoRecogCard, but there is no try/catch, so
            // exceptions reach the caller.
            CARD_SIDE_TYPE nCardType = CARD_SIDE_TYPE.CST_NOCARD;
            if (strBackFileName == null || strBackFileName.Length == 0)
            {
                if (strFronFileName == null || strFronFileName.Length == 0)
                {   return ER_REG.ER_PARAMETER_FAIL;    }
                else
                {   nCardType = CARD_SIDE_TYPE.CST_SINGLE;  }
            }
            else
            {
                if (strFronFileName == null || strFronFileName.Length == 0)
                {   nCardType = CARD_SIDE_TYPE.CST_SINGLE;  }
                else
                {   nCardType = CARD_SIDE_TYPE.CST_DOUBLE;  }
            }

            if (rCard == null)
            {   rCard = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);  }

            rCard.CardSideType = CARD_SIDE_TYPE.CST_SINGLE;
            rCard.CardStauts = CARD_STATUS.CC_UNREAD;
            rCard.CreateType = CARD_CREATE_TYPE.CCT_RECOG;

            ER_REG rRegResultFront = ER_REG.ER_SUCESS;
            ER_REG rRegResultBack = ER_REG.ER_SUCESS;
            if (strFronFileName != null && strFronFileName.Length > 0)
            {
                rRegResultFront = SetCardImageFile(strFronFileName);
                if (rRegResultFront == ER_REG.ER_SUCESS)
                {
                    int nFieldNum = 0;
                    WRECOG_CharSet charsetGetting = wFrontCharSetSetting;
                    UInt64 dwAngleGetting = 0;

                    IntPtr pUserDef = GetUserUserDefineHandle(rUserDefine, (ushort)wFrontCharSetSetting);
                    // This overload forces angle 0 and sets dwAngleGetting to 0 instead of reading
                    // an angle back.
                    rRegResultFront = ManualRecogSide(ref nFieldNum, wFrontCharSetSetting, ref charsetGetting, ref dwAngleGetting, pUserDef);
                    FreeUserDefineHandle();
                    if (rRegResultFront == ER_REG.ER_SUCESS)
                    {
                        for (UInt16 i = 0; i < nFieldNum; i++)
                        {
                            short lType = 0;
                            WCard_GetFieldTypeByIdx(i, ref lType);

                            WSBinField wBinField = new WSBinField();
                            WSRect sRect = new WSRect();
                            WCard_GetFieldRectByIdx(i, ref sRect.left, ref sRect.top, ref sRect.right, ref sRect.bottom);
                            wBinField.Rectangle = sRect;
                            wBinField.Side = CARDSIDE.CS_FRONT;
                            int nCharNum = WCard_GetCharNumByFieldIdx(i);
                            string stWhole = "";
                            for (UInt16 j = 0; j < nCharNum; j++)
                            {
                                WSRect sCharRect = new WSRect();
                                WCard_GetCharRectByFieldIdx(i, j, ref sCharRect.left, ref sCharRect.top, ref sCharRect.right, ref sCharRect.bottom);
                                StringBuilder pchar = new StringBuilder("", 30);
                                int nRg = 0;
                                int rtn = WCard_GetCharByFieldIdx(i, j, pchar, pchar.Capacity, ref nRg);
                                wBinField.AddCharByIdx(pchar.ToString(), sCharRect);
                                if (pchar.Length > 0 && pchar[0] != '\0')
                                {   stWhole += pchar[0].ToString();  }
                            }
                            if (lType == (int)KernelID.ICR_ENG_ADDRESS)
                            {
                                wBinField.FromKernelString(stWhole, charsetGetting, false, this.CurrChineseOutput); //內核要求的,判斷不是中文
                                FillMissingCountryCode(wBinField, charsetGetting);
                            }
                            if (lType == (int)KernelID.ICR_ADDRESS)
                            {
                                wBinField.FromKernelString(stWhole, charsetGetting, true, this.CurrChineseOutput);
                                FillMissingCountryCode(wBinField, charsetGetting);
                            }
                            // As on the front of AutoRecogCard, the returned field is not checked
                            // for custom content.
                            rCard.AddFieldFromRecog(wBinField, (KernelID)lType, charsetGetting, stWhole, rUserDefine);
                        }
                        //取影像
                        string stImage = m_EnviObj.TempPath + rCard.CardID + "f.jpg";
                        // Here the JPG is exported only when recognition succeeded; in
                        // AutoRecogCard it is exported whenever the image loaded.
                        int rtnSavejpg = WCard_GetJPGImageFile(stImage, (UInt16)ImageQaulitye.Color_HighQaulity);
                        if (rtnSavejpg == (int)KERNEL_JPG_RESULT.WSB_JPG_SUCESS)
                        {   rCard.UpdateImage(stImage, WSCard.CardImageType.CIT_FRONT); }
                        else
                        {   rCard.UpdateImage("", WSCard.CardImageType.CIT_FRONT);    }
                        rCard.FrontRecogCharSet = charsetGetting;
                        File.Delete(stImage);
                    }
                }
            }
            if (rRegResultFront != ER_REG.ER_SUCESS)
            {   return rRegResultFront;  }
             
            if (strBackFileName != null && strBackFileName.Length > 0)
            {
                WSCard rCardBack = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
                rCardBack.CreateType = CARD_CREATE_TYPE.CCT_RECOG;
                rCardBack.CardStauts = CARD_STATUS.CC_UNREAD;
                rCardBack.CardSideType = CARD_SIDE_TYPE.CST_SINGLE;
                rRegResultBack = SetCardImageFile(strBackFileName);
                if (rRegResultBack == ER_REG.ER_SUCESS)
                {
                    int nFieldNum = 0;
                    WRECOG_CharSet charsetGetting = wBackCharSetSetting;
                    UInt64 dwAngleGetting = 0;

                    IntPtr pUserDef = GetUserUserDefineHandle(rUserDefine, (ushort)wBackCharSetSetting);
                    rRegResultBack = ManualRecogSide(ref nFieldNum, wBackCharSetSetting, ref charsetGetting, ref dwAngleGetting, pUserDef);
                    FreeUserDefineHandle();
                    if (rRegResultBack == ER_REG.ER_SUCESS)
                    {
                        for (UInt16 i = 0; i < nFieldNum; i++)
                        {
                            short lType = 0;
                            WCard_GetFieldTypeByIdx(i, ref lType);

                            WSBinField wBinField = new WSBinField();
                            WSRect sRect = new WSRect();
                            WCard_GetFieldRectByIdx(i, ref sRect.left, ref sRect.top, ref sRect.right, ref sRect.bottom);
                            wBinField.Rectangle = sRect;
                            wBinField.Side = CARDSIDE.CS_BACK;
                            int nCharNum = WCard_GetCharNumByFieldIdx(i);
                            string stWhole = "";
                            for (UInt16 j = 0; j < nCharNum; j++)
                            {
                                WSRect sCharRect = new WSRect();
                                WCard_GetCharRectByFieldIdx(i, j, ref sCharRect.left, ref sCharRect.top, ref sCharRect.right, ref sCharRect.bottom);
                                StringBuilder pchar = new StringBuilder("", 30);
                                int nRg = 0;
                                int rtn = WCard_GetCharByFieldIdx(i, j, pchar, pchar.Capacity, ref nRg);
                                wBinField.AddCharByIdx(pchar.ToString(), sCharRect);
                                if (pchar.Length > 0 && pchar[0] != '\0')
                                {   stWhole += pchar[0].ToString();  }
                            }
                            if (lType == (int)KernelID.ICR_ENG_ADDRESS)
                            {
                                wBinField.FromKernelString(stWhole, charsetGetting, false, this.CurrChineseOutput); //內核要求的,判斷不是中文
                                FillMissingCountryCode(wBinField, charsetGetting);
                            }

                            if (lType == (int)KernelID.ICR_ADDRESS)
                            {
                                wBinField.FromKernelString(stWhole, charsetGetting, true, this.CurrChineseOutput);
                                FillMissingCountryCode(wBinField, charsetGetting);
                            }
                            // Unlike the back side in AutoRecogCard, custom-content fields here
                            // are not copied into their head field.
                            rCardBack.AddFieldFromRecog(wBinField, (KernelID)lType, charsetGetting, stWhole, rUserDefine);
                        }

                        // The merge comes before the image export, and the image is then set on
                        // the merged card, not on the back card.
                        rCard.MergeCard(rCardBack, false);
                        //取影像
                        string stImage = m_EnviObj.TempPath + rCardBack.CardID + "B.jpg";
                        int rtnSavejpg = WCard_GetJPGImageFile(stImage, (UInt16)ImageQaulitye.Color_HighQaulity);
                        if (rtnSavejpg == (int)KERNEL_JPG_RESULT.WSB_JPG_SUCESS)
                        {
                            rCard.UpdateImage(stImage, WSCard.CardImageType.CIT_BACK);
                        }
                        else
                        {   rCard.UpdateImage("", WSCard.CardImageType.CIT_BACK);  }
                        rCard.BackRecogCharSet = charsetGetting;
                        // The back JPG is removed after UpdateImage, as on the front.
                        File.Delete(stImage);
                    }
                }
            }

            if (rRegResultBack != ER_REG.ER_SUCESS)
            {   return rRegResultBack;  }

            rCard.GeneralPhonetic();
            rCard.CardSideType = nCardType;
            return ER_REG.ER_SUCESS;
        }

        public ER_OPEN Open()
        {
            try
            {
                // The raw result is logged before mapping, so unexpected codes still show up in
                // the log.
                int result = WCard_Open();
                WSLog.WriteLog(m_EnviObj, "Kernel", LOG_LEVEL.INFO, "WCard_Open Result : " + result.ToString());

                // -2 is reported as ER_ARALDY_LOAD, -1 as a missing library, -3 as a charset
                // failure and -4 as a database failure. Any other non-zero value becomes
                // ER_INTERNEL_ERROR.
                switch (result)
                {
                    case -2:
                        return ER_OPEN.ER_ARALDY_LOAD;
                    case -1:
                        return ER_OPEN.ER_LIBRARY_MISS;
                    case -3:
                        return ER_OPEN.ER_CHRSET_FAIL;
                    case -4:
                        return ER_OPEN.ER_OPENDB_FAIL;
                    case 0:
                        return ER_OPEN.ER_SUCESS;
                    default:
                        return ER_OPEN.ER_INTERNEL_ERROR;
                }
            }
            catch (Exception er)
            {
                WSLog.WriteLog(m_EnviObj, "Kernel", LOG_LEVEL.ERROR, "WCard_Open Exception : " + er.Message);
                return ER_OPEN.ER_INTERNEL_ERROR;
            }
        }


        public List<WSField> ParserName(string strWord, ref WSCard rCard, WRECOG_CharSet rCharset)
        {
            // The parser fills the same native field tables as image recognition, so the loop
            // below reads them in the same way.
            int rtnName = WCard_StartParser(strWord);
            List<WSField> rListField = new List<WSField>();
            WSField lastphoneticName = null;
            if (rtnName == (int)PARSERNAME_RECODE.WSB_PN_SUCESS)
            {
                int nFieldNum = GetFieldNum();
                // A null card is created only after a successful parse; on failure rCard is left
                // as it was and an empty list is returned.
                if (rCard == null)
                {    rCard = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);  }
                
                for (UInt16 i = 0; i < nFieldNum; i++)
                {
                    short lType = 0;
                    WCard_GetFieldTypeByIdx(i, ref lType);

                    WSBinField wBinField = new WSBinField();
                    WSRect sRect = new WSRect();
                    WCard_GetFieldRectByIdx(i, ref sRect.left, ref sRect.top, ref sRect.right, ref sRect.bottom);
                    wBinField.Rectangle = sRect;
                    wBinField.Side = CARDSIDE.CS_FRONT;
                    int nCharNum = WCard_GetCharNumByFieldIdx(i);
                    string stWhole = "";
                    for (UInt16 j = 0; j < nCharNum; j++)
                    {
                        WSRect sCharRect = new WSRect();
                        WCard_GetCharRectByFieldIdx(i, j, ref sCharRect.left, ref sCharRect.top, ref sCharRect.right, ref sCharRect.bottom);
                        StringBuilder pchar = new StringBuilder("", 30);
                        int nRg = 0;
                        int rtn = WCard_GetCharByFieldIdx(i, j, pchar, pchar.Capacity, ref nRg);
                        wBinField.AddCharByIdx(pchar.ToString(), sCharRect);
                        if (pchar.Length > 0 && pchar[0] != '\0')
                        {   stWhole += pchar[0].ToString();  }
                    }
                    // Addresses are parsed with the caller's charset, since the parser reports no
                    // detected charset; no default country is filled in.
                    if (lType == (int)KernelID.ICR_ENG_ADDRESS)
                    {   wBinField.FromKernelString(stWhole, rCharset, false, this.CurrChineseOutput);   }
                    if (lType == (int)KernelID.ICR_ADDRESS)
                    {    wBinField.FromKernelString(stWhole, rCharset, true, this.CurrChineseOutput);  }
                    
                    WSField field = rCard.AddFieldFromRecog(wBinField, (KernelID)lType, rCharset, stWhole, null);
                    // Phone, fax, mobile and email results are collected as AddFieldFromRecog
                    // returned them, before the null check below.
                    if(lType == (int)KernelID.ICR_PHONE || lType == (int)KernelID.ICR_FAX || lType == (int)KernelID.ICR_MOBILE || lType == (int)KernelID.ICR_EMAIL)
                    {   rListField.Add(field);  }
                    if (field != null)
                    {
                        if(field.CateID == WCFieldCateID.User_Custom_Content)
                        {
                            WCFieldID wFieldID = WSField.GetFieldID(WCFieldCateID.User_Custom_Head, field.GetSeq());
                            rCard.SetFieldString(wFieldID, stWhole);
                        }
                        lastphoneticName = field;
                        // The loop stops after the first phone field that was actually added.
                        // Fields after it are neither added to the card nor returned.
                        if (lType == (int)KernelID.ICR_PHONE)
                        {   break;  }
                    }
                }
                 
            }
            // Callers get only the contact-type fields; every other parsed field is visible
            // through rCard alone.
            return rListField;
        }


        public ER_REG ParserWord(string strWord, ref WSCard rCard, WRECOG_CharSet rCharset)
        {
            // The same parse-and-read sequence as ParserName, but every field is kept and the
            // result is a status code.
            int rtnName = WCard_StartParser(strWord);
            if (rtnName == (int)PARSERNAME_RECODE.WSB_PN_SUCESS)
            {
                int nFieldNum = GetFieldNum();
                // A successful parse with no fields counts as a failure, and rCard is not created.
                if (nFieldNum == 0)
                {   return ER_REG.ER_INTERNEL_ERROR;  }

                if (rCard == null)
                {    rCard = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);  }
                
                for (UInt16 i = 0; i < nFieldNum; i++)
                {
                    short lType = 0;
                    WCard_GetFieldTypeByIdx(i, ref lType);

                    WSBinField wBinField = new WSBinField();
                    WSRect sRect = new WSRect();
                    WCard_GetFieldRectByIdx(i, ref sRect.left, ref sRect.top, ref sRect.right, ref sRect.bottom);
                    wBinField.Rectangle = sRect;
                    wBinField.Side = CARDSIDE.CS_FRONT;
                    int nCharNum = WCard_GetCharNumByFieldIdx(i);
                    string stWhole = "";
                    for (UInt16 j = 0; j < nCharNum; j++)
                    {
                        WSRect sCharRect = new WSRect();
                        WCard_GetCharRectByFieldIdx(i, j, ref sCharRect.left, ref sCharRect.top, ref sCharRect.right, ref sCharRect.bottom);
                        StringBuilder pchar = new StringBuilder("", 30);
                        int nRg = 0;
                        int rtn = WCard_GetCharByFieldIdx(i, j, pchar, pchar.Capacity, ref nRg);
                        wBinField.AddCharByIdx(pchar.ToString(), sCharRect);
                        if (pchar.Length > 0 && pchar[0] != '\0')
                        {   stWhole += pchar[0].ToString();  }
                    }
                    if (lType == (int)KernelID.ICR_ENG_ADDRESS)
                    {   wBinField.FromKernelString(stWhole, rCharset, false, this.CurrChineseOutput);   }
                    if (lType == (int)KernelID.ICR_ADDRESS)
                    {   wBinField.FromKernelString(stWhole, rCharset, true, this.CurrChineseOutput);  }
                    
                    WSField wField = rCard.AddFieldFromRecog(wBinField, (KernelID)lType, rCharset, stWhole, null);

                    if (wField != null && wField.CateID == WCFieldCateID.User_Custom_Content)
                    {
                        WCFieldID wFieldID = WSField.GetFieldID(WCFieldCateID.User_Custom_Head, wField.GetSeq());
                        rCard.SetFieldString(wFieldID, stWhole);
                    }
                }
               
            }
            else if (rtnName == (int)WCARDSDK_RECODE.WSB_CS_AUTHORIZE || rtnName == (int)WCARDSDK_RECODE.WSB_CS_SERIAL_NOT_SEILALIZE || rtnName == (int)WCARDSDK_RECODE.WSB_CS_SERIAL_NOT_IN_DUE)
            {   return ER_REG.ER_SERIAL_ERROR;  }
            else
            {   return ER_REG.ER_KERNEL_FAIL;  }
            // Reached only after a successful parse and field loop.
            return ER_REG.ER_SUCESS;
        }

        public void SetChineseOutputCharset(WRECOG_CharSet rCharSet)
        {
            // The value is cached first, so later address parsing uses it even when the native
            // call does not change anything.
            this.CurrChineseOutput = rCharSet;
            // PP_NULL is sent to the library as 0.
            if (rCharSet == WRECOG_CharSet.PP_NULL)
            {
                WCard_SetChineseOutputCharset(0);
            }
            else
            {
                WCard_SetChineseOutputCharset((UInt16)rCharSet);
            }  
            
        }

        public ER_SS SetSerialNumber(Char[] szSerialNumber)
        {
            try
            {
                // The native code is mapped one-to-one through KERNEL_SN_RESULT; any code not in
                // that table, and any exception, gives ER_INTERNEL_ERROR.
                int rtn = WCard_SetSerialNumber(szSerialNumber);
                switch (rtn)
                {
                    case (int)KERNEL_SN_RESULT.WSB_SN_INTERNAL_ERROR:
                        return ER_SS.ER_INTERNEL_ERROR;
                    case (int)KERNEL_SN_RESULT.WSB_SN_DECODE_FAIL:
                        return ER_SS.ER_DECODE_FAIL;
                    case (int)KERNEL_SN_RESULT.WSB_SN_INVALIDATE_INPUT:
                        return ER_SS.ER_INVALIDATE;
                    case (int)KERNEL_SN_RESULT.WSB_SN_SUCESS:
                        return ER_SS.ER_SUCESS;
                    default:
                        return ER_SS.ER_INTERNEL_ERROR;
                }
            }
            catch (Exception er)
            {
                er.Message.ToString();
                return ER_SS.ER_INTERNEL_ERROR;
            }
        }

        public unsafe void SingleClipNameRecog(System.Drawing.Bitmap rBmpClip, CARDSIDE cs, WRECOG_CharSet rCharSet, out WSNameGroup rFieldGroup, List<WCUserDefine> rUserDefine)
        {
            WCFieldID Fid = WCFieldID.NULLFIELD;
            rFieldGroup = null;
            
            string firstName = null;
            WSRect rectClip = new WSRect();
            // GetHbitmap creates a GDI bitmap that only exists for the native call; DeleteObject
            // below releases it straight after.
            IntPtr hBmpHandle = rBmpClip.GetHbitmap();
            IntPtr pUserDef = IntPtr.Zero;
            // The clip is recognized as a name with angle 0 forced and no user-defined handle;
            // rUserDefine is not passed to the library.
            WCard_SingleClipRecog(hBmpHandle, (UInt16)KernelID.ICR_NAME, pUserDef, true, 0, (UInt16)rCharSet);
            DeleteObject(hBmpHandle);
            FreeUserDefineHandle();
            // The clip characters stay readable after the bitmap handle has been deleted, because
            // they come from the library's own last-clip result.
            int nClipCount = WCard_GetLastClipCount();
            if (nClipCount > 0)
            {
                rFieldGroup = new WSNameGroup();
                // The name parts fill these categories in this order: full name, first, middle,
                // last.
                WCFieldCateID[] waySplit = new WCFieldCateID[]{WCFieldCateID.Name, WCFieldCateID.First_Name, WCFieldCateID.Middle_Name, WCFieldCateID.Last_Name};
                int currWayIdx = 0;
                string currWay = "";
                Rectangle rectBmpClip = new Rectangle(0, 0, rBmpClip.Width, rBmpClip.Height);
                // Clips "A", ";", "B", ";", "C" give Name "A", First_Name "B" and Middle_Name "C".
                // Each ';' closes a part, and the last clip is appended before its part is closed.
                for (Int16 i = 0; i < nClipCount; i++)
                {
                    Char szPchar = ' ';
                    WSRect wsRect = new WSRect();
                    Boolean bResult = WCard_GetLastClipByIdx(i, ref szPchar, ref wsRect.left, ref wsRect.top, ref wsRect.right, ref wsRect.bottom);
                    if (bResult == true)
                    {
                        Rectangle rectChar = new Rectangle(wsRect.left, wsRect.top, (wsRect.right - wsRect.left), (wsRect.bottom - wsRect.top));
                        
                        //分割姓名
                        if (szPchar == ';' || i == nClipCount - 1)
                        {
                            // The last clip ends the final part even when it is not ';', so its
                            // character has to be appended before the part is stored.
                            if (i == nClipCount - 1)
                            {   currWay += szPchar.ToString();  }   //最後一個字元也要加入
                            //add寫到各欄位
                            if (!string.IsNullOrEmpty(currWay))
                            {
                                // Each name part gets the whole clip bitmap as its rectangle, not
                                // the bounds of its own characters.
                                wsRect.left = rectBmpClip.Left;
                                wsRect.right = rectBmpClip.Right;
                                wsRect.top = rectBmpClip.Top;
                                wsRect.bottom = rectBmpClip.Bottom;
                                WSField field1 = new WSField(WSField.GetFieldID(waySplit[currWayIdx], 0));
                                Fid = field1.FieldID;
                                WSBinField fieldBinData = new WSBinField();
                                fieldBinData.Rectangle = wsRect;
                                fieldBinData.RegCharSet = rCharSet;
                                fieldBinData.Side = cs;
                                field1.SetBinData(fieldBinData);
                                field1.SetValue(currWay);
                                rFieldGroup.SetField(waySplit[currWayIdx], ref field1);
                                // The full name's text and rectangle are kept in case it turns out
                                // to be the only part.
                                if (field1.FieldID == WCFieldID.Name1)
                                {   
                                    firstName = currWay;
                                    rectClip = wsRect;
                                }
                                currWay = "";
                            }
                            // The part index advances even for an empty part, so ";;X" stores X as
                            // Middle_Name. Reading stops once all four categories have been used.
                            currWayIdx++;
                            if (currWayIdx >= (waySplit.Length))
                            {   break;  }
                        }
                        else
                        {   currWay += szPchar.ToString();  }
                    }
                }
            }
            
            //如果只有辨識出全名，依需求搬一份到first name
            if (rFieldGroup != null && Fid != WCFieldID.NULLFIELD && rFieldGroup.Count == 1 && Fid == WCFieldID.Name1)
            {
                // When the group's only field is the one whose ID is Name1, a copy with the same
                // text, rectangle and charset is added as First_Name1.
                WSField field2 = new WSField(WCFieldID.First_Name1);
                WSBinField fieldBinData = new WSBinField();
                fieldBinData.Rectangle = rectClip;
                fieldBinData.RegCharSet = rCharSet;
                fieldBinData.Side = cs;
                field2.SetBinData(fieldBinData);
                field2.SetValue(firstName);
                rFieldGroup.SetField(WCFieldCateID.First_Name, ref field2);
            }
        }
        

        public void SingleClipRecog(System.Drawing.Bitmap rBmpClip, WCFieldCateID nCateID, CARDSIDE cs, WRECOG_CharSet rCharSet, out WSField rField, List<WCUserDefine> rUserDefine)
        {
            rField = null;
            KernelID nType = WSCard.GetKernelIDbyFieldCateID(nCateID);
            // Name types return a null field without calling the library; names go through
            // SingleClipNameRecog, which splits them into parts.
            if (nType == KernelID.ICR_NAME || nType == KernelID.ICR_ENG_NAME)
            {   return;   }   //For WCard_SingleClipRecog的姓名類型只有Name，但Name又有自動拆字的效果，在此拆除。

            IntPtr hBmpHandle = rBmpClip.GetHbitmap();
            IntPtr pUserDef = IntPtr.Zero;
            // No user-defined handle is passed, and the angle is forced to 0, as in the name path.
            WCard_SingleClipRecog(hBmpHandle, (UInt16)nType, pUserDef, true, 0, (UInt16)rCharSet);
            DeleteObject(hBmpHandle);
            FreeUserDefineHandle();
            int nClipCount = WCard_GetLastClipCount();
            if (nClipCount > 0)
            {
                string stWhole = "";
                Rectangle rectClip = default(Rectangle);
                // Character rectangles are merged into one bounding box, and the text is built one
                // character at a time.
                for (Int16 i = 0; i < nClipCount; i++)
                {
                    Char szPchar = ' ';
                    WSRect wsRect = new WSRect();
                    Boolean bResult = WCard_GetLastClipByIdx(i, ref szPchar, ref wsRect.left, ref wsRect.top, ref wsRect.right, ref wsRect.bottom);
                    if (bResult == true)
                    {
                        Rectangle rectChar = new Rectangle(wsRect.left, wsRect.top, (wsRect.right - wsRect.left), (wsRect.bottom - wsRect.top));
                        
                        // default(Rectangle) marks "not set yet". Boxes (10,5,10,10) and
                        // (22,5,8,10), given as x, y, width, height, join into a box spanning x 10
                        // to 30 and y 5 to 15.
                        if (rectClip == default(Rectangle))
                        {   rectClip = rectChar;    }
                        else
                        {   rectClip = Rectangle.Union(rectClip, rectChar); }

                        stWhole += szPchar.ToString();
                        //最後一個做add
                        if (i == nClipCount - 1 && !string.IsNullOrEmpty(stWhole))
                        {
                            // Addresses use the whole bitmap as their rectangle; other types use
                            // the joined character bounds.
                            if (nType == KernelID.ICR_ADDRESS)
                            {
                                wsRect.left = 0;
                                wsRect.right = rBmpClip.Width;
                                wsRect.top = 0;
                                wsRect.bottom = rBmpClip.Height;
                            }
                            else
                            {
                                wsRect.left = rectClip.Left;
                                wsRect.right = rectClip.Right;
                                wsRect.top = rectClip.Top;
                                wsRect.bottom = rectClip.Bottom;
                            }
                            
                            // The field takes sequence 0 of the requested category.
                            rField = new WSField(WSField.GetFieldID(nCateID, 0));
                            WSBinField fieldBinData = new WSBinField();
                            fieldBinData.Rectangle = wsRect;
                            fieldBinData.RegCharSet = rCharSet;
                            fieldBinData.Side = cs;
                            if (nType == KernelID.ICR_ADDRESS)
                            {   fieldBinData.FromKernelString(stWhole, rCharSet, false, this.CurrChineseOutput); }
                            rField.SetBinData(fieldBinData);
                            rField.SetValue(stWhole);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 單面辨識
        /// </summary>
        /// <param name="nFieldNum"></param>辨識出的區域數量
        /// <param name="wCharSetSetting"></param>語言設定
        /// <param name="wCharSetGetting"></param>辨識出的語言設定
        /// <param name="dwAngleGetting"></param>辨識出的角度
        /// <returns></returns>>傳回代碼
        private unsafe ER_REG AutoRecogSide(ref int nFieldNum, WRECOG_CharSet wCharSetSetting, 
            ref WRECOG_CharSet wCharSetGetting, ref UInt64 dwAngleGetting, IntPtr pUserDef)
        {
            // The detected charset arrives as a raw ushort and is checked by
            // CheckRowCharsetIDValidate before it is used.
            UInt16 wCharSetGett = 0; 
            try
            {
                int nField = 0;
                // The field count is copied out only on success, so on failure nFieldNum keeps the
                // caller's value, which is 0 at every call site.
                int rtn = WCard_AutoRecog(&nField, pUserDef, (UInt16)wCharSetSetting, ref wCharSetGett, ref dwAngleGetting);
                switch (rtn)
                {
                    case (int)WCARDSDK_RECODE.WSB_CS_CHARSET_NOT_SUPPORT:
                        return ER_REG.ER_CHARSET_NOT_SUPPORT;
                    // Three separate SDK codes, for authorization and serial number problems, all
                    // become ER_SERIAL_ERROR.
                    case (int)WCARDSDK_RECODE.WSB_CS_AUTHORIZE:	//序號不正確，或序號沒有設定
                    case (int)WCARDSDK_RECODE.WSB_CS_SERIAL_NOT_SEILALIZE:
                    case (int)WCARDSDK_RECODE.WSB_CS_SERIAL_NOT_IN_DUE:
                        return ER_REG.ER_SERIAL_ERROR;
                    case (int)WCARDSDK_RECODE.WSB_CS_IMAEG_NOTSET:
                        return ER_REG.ER_IMAET_NOT_SET;
                    case (int)WCARDSDK_RECODE.WSB_CS_ICR_MGR_FIELD_INNER:
                    case (int)WCARDSDK_RECODE.WSB_CS_LAYOUT_MGR_ANALYSET_INNER:
                    case (int)WCARDSDK_RECODE.WSB_CS_CHECK_MGR_FIELD_INNER:
                    case (int)WCARDSDK_RECODE.WSB_CS_LAYOUT_MGR_LAYOUT_INNER:
                    case (int)WCARDSDK_RECODE.WSB_CS_ERROR:
                        return ER_REG.ER_KERNEL_FAIL;
                    case (int)WCARDSDK_RECODE.WSB_CS_SUCESS:
                        {
                            nFieldNum = nField;
                            // A detected ID with no PP_ member, such as a number with no enum
                            // name, falls back to the charset that was requested.
                            wCharSetGetting = CheckRowCharsetIDValidate(wCharSetGett);
                            if (wCharSetGetting == WRECOG_CharSet.PP_NULL)
                            {   wCharSetGetting = wCharSetSetting;  }
                        }
                        break;
                    default:
                        return ER_REG.ER_KERNEL_FAIL;
                }
            }
            catch (Exception er)
            {
                WSLog.WriteLog(m_EnviObj, "Kernel", LOG_LEVEL.ERROR, "WCard_AutoRecog error: " + er.Message);
                return ER_REG.ER_INTERNEL_ERROR;
            }
            return ER_REG.ER_SUCESS;
        }

        /// <summary>
        /// Force Angle手動辨識
        /// </summary>
        /// <param name="nFieldNum"></param>辨識出的區域數量
        /// <param name="wCharSetSetting"></param>語言設定
        /// <param name="bForceAngle">forece angle</param>是否要強制角度，如果不強制，後兩個參數無意義
        /// <param name="dwForceAngleDegress">強制的角度</param>
        /// <returns></returns>傳回代碼
        private unsafe ER_REG ManualRecogSide(ref int nFieldNum, WRECOG_CharSet wCharSetSetting,
             bool bForceAngle, UInt16 dwForceAngleDegress)
        {
            try
            {
                // This overload sends no user-defined handle, and the caller chooses whether to
                // force an angle and which one.
                IntPtr pUserDef = new IntPtr(0);
                int nField = 0;
                int rtn = WCard_ManualRecog(&nField, pUserDef, bForceAngle, dwForceAngleDegress, (UInt16)wCharSetSetting);
                switch (rtn)
                {
                    case (int)WCARDSDK_RECODE.WSB_CS_CHARSET_NOT_SUPPORT:
                        return ER_REG.ER_CHARSET_NOT_SUPPORT;
                    case (int)WCARDSDK_RECODE.WSB_CS_AUTHORIZE:	//序號不正確，或序號沒有設定
                    case (int)WCARDSDK_RECODE.WSB_CS_SERIAL_NOT_SEILALIZE:
                    case (int)WCARDSDK_RECODE.WSB_CS_SERIAL_NOT_IN_DUE:
                        return ER_REG.ER_SERIAL_ERROR;
                    case (int)WCARDSDK_RECODE.WSB_CS_IMAEG_NOTSET:
                        return ER_REG.ER_IMAET_NOT_SET;
                    case (int)WCARDSDK_RECODE.WSB_CS_ICR_MGR_FIELD_INNER:
                    case (int)WCARDSDK_RECODE.WSB_CS_LAYOUT_MGR_ANALYSET_INNER:
                    case (int)WCARDSDK_RECODE.WSB_CS_CHECK_MGR_FIELD_INNER:
                    case (int)WCARDSDK_RECODE.WSB_CS_LAYOUT_MGR_LAYOUT_INNER:
                    case (int)WCARDSDK_RECODE.WSB_CS_ERROR:
                        return ER_REG.ER_KERNEL_FAIL;
                    case (int)WCARDSDK_RECODE.WSB_CS_SUCESS:
                        nFieldNum = nField;
                        break;
                    default:
                        return ER_REG.ER_KERNEL_FAIL;
                }
            }
            catch (Exception er)
            {
                er.Message.ToString();
                return ER_REG.ER_INTERNEL_ERROR;
            }
            return ER_REG.ER_SUCESS;
        }

        /// <summary>
        /// Force Layout手動辨識
        /// </summary>
        /// <param name="nFieldNum"></param>辨識出的區域數量
        /// <param name="wCharSetSetting"></param>語言設定
        /// <param name="wCharSetGetting"></param>辨識出的語言設定
        /// <param name="dwAngleGetting"></param>辨識出的角度
        /// <returns></returns>傳回代碼
        private unsafe ER_REG ManualRecogSide(ref int nFieldNum, WRECOG_CharSet wCharSetSetting, ref WRECOG_CharSet  wCharSetGetting, 
            ref UInt64 dwAngleGetting, IntPtr pUserDef)
        {
            
            UInt16 wCharSetGett = 0;
             
            // The manual call reports no angle, so the out angle is reset to 0.
            dwAngleGetting = 0;
            
            try
            {
                int nField = 0;
                // The angle is forced to 0 on every call made through this overload.
                int rtn = WCard_ManualRecog(&nField, pUserDef, true, 0, (UInt16)wCharSetSetting);
                switch (rtn)
                {
                    case (int)WCARDSDK_RECODE.WSB_CS_CHARSET_NOT_SUPPORT:
                        return ER_REG.ER_CHARSET_NOT_SUPPORT;
                    case (int)WCARDSDK_RECODE.WSB_CS_AUTHORIZE:	//序號不正確，或序號沒有設定
                    case (int)WCARDSDK_RECODE.WSB_CS_SERIAL_NOT_SEILALIZE:
                    case (int)WCARDSDK_RECODE.WSB_CS_SERIAL_NOT_IN_DUE:
                        return ER_REG.ER_SERIAL_ERROR;
                    case (int)WCARDSDK_RECODE.WSB_CS_IMAEG_NOTSET:
                        return ER_REG.ER_IMAET_NOT_SET;
                    case (int)WCARDSDK_RECODE.WSB_CS_ICR_MGR_FIELD_INNER:
                    case (int)WCARDSDK_RECODE.WSB_CS_LAYOUT_MGR_ANALYSET_INNER:
                    case (int)WCARDSDK_RECODE.WSB_CS_CHECK_MGR_FIELD_INNER:
                    case (int)WCARDSDK_RECODE.WSB_CS_LAYOUT_MGR_LAYOUT_INNER:
                    case (int)WCARDSDK_RECODE.WSB_CS_ERROR:
                        return ER_REG.ER_KERNEL_FAIL;
                    case (int)WCARDSDK_RECODE.WSB_CS_SUCESS:
                        {
                            nFieldNum = nField;
                            // wCharSetGett is never written by WCard_ManualRecog, so the result is
                            // whatever CheckRowCharsetIDValidate makes of its initial value, with
                            // wCharSetSetting as the fallback.
                            wCharSetGetting = CheckRowCharsetIDValidate(wCharSetGett);
                            if (wCharSetGetting == WRECOG_CharSet.PP_NULL)
                            {   wCharSetGetting = wCharSetSetting;  }
                        }
                        break;
                    default:
                        return ER_REG.ER_KERNEL_FAIL;
                }
            }
            catch (Exception er)
            {
                er.Message.ToString();
                return ER_REG.ER_INTERNEL_ERROR;
            }
            return ER_REG.ER_SUCESS;
        }

        private WSKernel.ER_REG SetCardImageFile(string strJpgFileName)
        {
            try
            {
                // A missing file gives ER_FILE_NOT_EIXST. A memory read failure and a format error
                // both give ER_FILE_FMT_ERROR. Other codes, and any exception, give
                // ER_INTERNEL_ERROR.
                int rtn = WCard_SetCardImageFileW(strJpgFileName);
                switch (rtn)
                {
                    case (int)KERNEL_FFIR_RESULT.WSB_FIR_FILE_NOT_EXIST:
                        return ER_REG.ER_FILE_NOT_EIXST;
                    case (int)KERNEL_FFIR_RESULT.WSB_FIR_READ_MEMORY_FAIL:
                    case (int)KERNEL_FFIR_RESULT.WSB_FIR_FILE_FORMAT_ERROR:
                        return ER_REG.ER_FILE_FMT_ERROR;
                    case (int)KERNEL_FFIR_RESULT.WSB_FIR_SUCESS:
                        return ER_REG.ER_SUCESS;
                    default:
                        return ER_REG.ER_INTERNEL_ERROR;
                }
            }
            catch (Exception er)
            {
                WSLog.WriteLog(m_EnviObj, "Kernel", LOG_LEVEL.ERROR, "SetCardImageFile error: " + er.Message);
                return ER_REG.ER_INTERNEL_ERROR;
            }
        }
    }
}
