/*
 * Drives a native business-card recognition library through P/Invoke. Instance methods turn its
 * negative integer status codes into the nested ER_OPEN, ER_REG and ER_SS enums. RecogCard loads
 * each side's image with SetCardImageFile, runs RecogSide, and then reads the library's current
 * result field by field and character by character into a WSCard. SingleClipRecog and
 * SingleClipNameRecog recognize one cropped bitmap and read the library's last-clip result
 * instead. The field and clip queries take no handle, so each reads whatever result the library
 * produced most recently, and every recognition call must be followed by its own reads before the
 * next one starts. Static helpers convert between recognition charsets and UI charsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using WCExpress;
using WTEnumBase;
using WTEnumCard;
using WTEnumKeyPair;
using WTEnumUser;

namespace WKernelObj
{
    /// <summary>
    /// The only per-instance state is CurrChineseOutput. The loaded image, the recognition results
    /// and the user-definition memory are all read from the library without handles, so two WKernel
    /// objects share them.
    /// </summary>
    public class WKernel
    {
        private const string dllPath_WC = "\\Object\\WCardSDK.dll";

        /// <summary>
        /// Most entry points use cdecl and return an int status in which 0 means success and
        /// negative values are errors mapped by the wrapper methods. The wide-character export is
        /// bound here so the image path is passed as UTF-16.
        /// </summary>
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_SetCardImageFileW", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_SetCardImageFileW(string szImageFile);
        /// <summary>
        /// The library fills pwCharSetID with up to nCharSetIDLength entries and writes the total
        /// count through the pointer. That count is what lets callers retry with a larger array.
        /// </summary>
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_GetAllCharSet", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        unsafe private static extern int WCard_GetAllCharSet(ushort[] pwCharSetID, int nCharSetIDLength, ushort* pwCharSetNumber);
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_GetRegionByCharSetID", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int WCard_GetRegionByCharSetID(ushort wCharSetID, ushort[] pwRegionID, int nRegionIDLength, ushort* pwRegionNumber, bool bAutoMode);
        /// <summary>
        /// Status codes from this call are translated in Open.
        /// </summary>
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_Open", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_Open();
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_SetSerialNumber", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_SetSerialNumber(char[] szSerialNumber);
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_GetLastClip", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_GetLastClip(StringBuilder strChar, ref int rnLength, ref int nleft, ref int ntop, ref int nright, ref int nbottom);
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_GetLastClipCount", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_GetLastClipCount();
        /// <summary>
        /// Returns false when the character at nIdx cannot be read. szChar receives one UTF-16
        /// character, and the four ints receive its bounding box.
        /// </summary>
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_GetLastClipByIdx", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool WCard_GetLastClipByIdx(Int16 nIdx, ref char szChar, ref int nleft, ref int ntop, ref int nright, ref int nbottom);
        /// <summary>
        /// Bound to the native WCard_SingleClipRecogEX export. wFieldType selects the kind of field
        /// the clip is recognized as, and the results are read afterwards through the last-clip
        /// functions.
        /// </summary>
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_SingleClipRecogEX", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_SingleClipRecog(IntPtr hBMp, ushort wFieldType, IntPtr hUserDef, bool bForceAngle, uint dwForceAngleDegree, ushort wCharSet);
        /// <summary>
        /// Recognizes the image loaded by WCard_SetCardImageFileW. It writes the field count
        /// through nField, the detected charset into wCharSetGetting and the detected angle into
        /// dwAngleGetting.
        /// </summary>
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_AutoRecog", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int WCard_AutoRecog(int* nField, IntPtr hUserDef, ushort wCharSetSetting, ref ushort wCharSetGetting, ref UInt64 dwAngleGetting);
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_ManualRecog", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        unsafe private static extern int WCard_ManualRecog(int* nField, IntPtr hUserDef, bool bForceAngle, ushort dwForceAngleDegree, ushort wCharSet);
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_GetFieldNum", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        unsafe private static extern int WCard_GetFieldNum(int* nField);
        /// <summary>
        /// The by-index field functions read the result left by WCard_AutoRecog. Field and
        /// character indices are zero-based and bounded by the counts the library reports.
        /// </summary>
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_GetCharNumByFieldIdx", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_GetCharNumByFieldIdx(ushort nFieldSeq);
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_GetCharRectByFieldIdx", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_GetCharRectByFieldIdx(ushort nFieldSeq, ushort nCharSeq, ref int nleft, ref int ntop, ref int nright, ref int nbottom);
        /// <summary>
        /// strChar is a caller-allocated UTF-16 buffer of nLength characters, and nLengthReq
        /// receives the length the library reports.
        /// </summary>
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_GetCharByFieldIdx", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_GetCharByFieldIdx(ushort nFieldSeq, ushort nCharSeq, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder strChar, int nLength, ref int nLengthReq);
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_GetFieldTypeByIdx", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_GetFieldTypeByIdx(ushort nFieldSeq, ref Int16 pwType);
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_GetFieldRectByIdx", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_GetFieldRectByIdx(ushort nFieldSeq, ref int nleft, ref int ntop, ref int nright, ref int nbottom);
        /// <summary>
        /// Writes the currently loaded card image as a JPEG to pszFileName. The second argument is
        /// passed through unchanged by the callers.
        /// </summary>
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_GetJPGImageFile", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_GetJPGImageFile(string pszFileName, ushort wQuility);
        /// <summary>
        /// The library writes a memory handle through pHMen. The Free and Reset functions act on
        /// library-held user-definition memory without taking that handle.
        /// </summary>
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_AllocUserDefMem", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_AllocUserDefMem(ref IntPtr pHMen);
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_FreeUserDefMem", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_FreeUserDefMem();
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_InsertUserDef", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_InsertUserDef(string strName, string strKey, ushort wCharset, UInt32 dwUserDefID, byte byCahrsetType);
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_ResetUserDef", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_ResetUserDef();
        /// <summary>
        /// Sets which Chinese output form the library produces; SetChineseOutputCharset keeps
        /// CurrChineseOutput in step with it.
        /// </summary>
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_SetChineseOutputCharset", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_SetChineseOutputCharset(ushort wCharSet);
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "Wcard_EnablebCapitalizeName", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void Wcard_EnablebCapitalizeName(bool bEnable);
        [DllImport("\\Object\\WCardSDK.dll", EntryPoint = "WCard_StartParser", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int WCard_StartParser(string strContactInfo);
        /// <summary>
        /// GDI DeleteObject releases the HBITMAP handles created by Bitmap.GetHbitmap, which the
        /// garbage collector does not free.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        private static extern bool DeleteObject(IntPtr hObject);

        public WKernel()
        {
        }
        /// <summary>
        /// Forwards the name-capitalization switch straight to the library and logs before and
        /// after the call.
        /// </summary>
        public void EnablebCapitalizeName(bool bEnable)
        {
            DebugWriter.WriteLog("[WKernelObj]EnablebCapitalizeName()...");
            Wcard_EnablebCapitalizeName(bEnable);
            DebugWriter.WriteLog("[WKernelObj]EnablebCapitalizeName()...done");
        }
        /// <summary>
        /// Loads an image file into the library for the next recognition call and translates the
        /// status. 0 is success, -6 means the file is missing, and -5 and -7 both mean a bad
        /// format. Any other code, or a thrown exception, becomes ER_INTERNEL_ERROR.
        /// </summary>
        private ER_REG SetCardImageFile(string strJpgFileName)
        {
            int iRtn;
            ER_REG fRtn = ER_REG.ER_SUCESS;
            try
            {
                iRtn = WCard_SetCardImageFileW(strJpgFileName);
                switch (iRtn)
                {
                    case 0: fRtn = ER_REG.ER_SUCESS; break;
                    case -6: fRtn = ER_REG.ER_FILE_NOT_EIXST; break;
                    case -5: fRtn = ER_REG.ER_FILE_FMT_ERROR; break;
                    case -7: fRtn = ER_REG.ER_FILE_FMT_ERROR; break;
                    default: fRtn = ER_REG.ER_INTERNEL_ERROR; break;
                }
                return fRtn;
            }
            catch (Exception ex)
            {
                DebugWriter.WriteLog("[WKernelObj]SetCardImageFile(), Error Msg: " + ex.Message.ToString());
            }
            // Reached only when the native call throws, for example when the library cannot be
            // loaded.
            return ER_REG.ER_INTERNEL_ERROR;
        }
        /// <summary>
        /// Opens the library and maps its status: 0 succeeds, -1 is a missing library, -2 already
        /// loaded, -3 a charset failure and -4 a database failure. Any other code, or an exception,
        /// gives ER_INTERNEL_ERROR.
        /// </summary>
        public ER_OPEN Open()
        {
            try
            {
                int i = WCard_Open();
                switch (i)
                {
                    case -2: return ER_OPEN.ER_ARALDY_LOAD;
                    case -1: return ER_OPEN.ER_LIBRARY_MISS;
                    case -3: return ER_OPEN.ER_CHRSET_FAIL;
                    case -4: return ER_OPEN.ER_OPENDB_FAIL;
                    case 0: return ER_OPEN.ER_SUCESS;
                    default:
                        return ER_OPEN.ER_INTERNEL_ERROR;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message.ToString();
            }
            return ER_OPEN.ER_INTERNEL_ERROR;
        }
        /// <summary>
        /// Passes the serial number to the library as a character array. 0 succeeds, -14 is a
        /// decode failure and -9 an invalid serial. -13, any other code or an exception all give
        /// ER_INTERNEL_ERROR.
        /// </summary>
        public ER_SS SetSerialNumber(Char[] szSerialNumber)
        {
            try
            {
                int i = WCard_SetSerialNumber(szSerialNumber);
                switch (i)
                {
                    case 0:
                        return ER_SS.ER_SUCESS;
                    // The native codes -14, -9 and -13 are unrelated to the ER_SS ordinals they
                    // map to.
                    case -14:
                        return ER_SS.ER_DECODE_FAIL;
                    case -9:
                        return ER_SS.ER_INVALIDATE;
                    case -13:
                        return ER_SS.ER_INTERNEL_ERROR;
                    default:
                        return ER_SS.ER_INTERNEL_ERROR;
                }
            }
            catch (Exception ex)
            {
                DebugWriter.WriteLog("[WKernel]SetSerialNumber()...Error code: " + ex.Message);
            }
            return ER_SS.ER_INTERNEL_ERROR;
        }
        /// <summary>
        /// Fills aryCharSetID with the library's charset IDs and returns how many there are,
        /// growing the caller's array once if it is too small. Example: with a 4-element array and
        /// 10 charsets, the first call returns -11 with count 10. The array is resized to 11, the
        /// call is repeated, and 10 is returned. A null array throws on Length and returns 0.
        /// </summary>
        unsafe public static int GetAllCharSet(ref ushort[] aryCharSetID)
        {
            try
            {
                ushort uuCharSetNumber = 0;
                // The array length tells the library how many slots it may fill. The count is
                // written even when the slots run out, which the retry below depends on.
                int iRtn = WCard_GetAllCharSet(aryCharSetID, aryCharSetID.Length, &uuCharSetNumber);
                if (iRtn == -11) // ER_INSUFFICIENT
                {
                    // The array grows to the reported count plus one before the retry, and
                    // Array.Resize keeps the entries already written.
                    Array.Resize(ref aryCharSetID, uuCharSetNumber + 1);
                    iRtn = WCard_GetAllCharSet(aryCharSetID, aryCharSetID.Length, &uuCharSetNumber);
                }
                return uuCharSetNumber;
            }
            catch (Exception ex)
            {
                DebugWriter.WriteLog("[WKernel]GetAllCharSet()...Error: " + ex.Message);
            }
            return 0;
        }
        /// <summary>
        /// Recognizes the image already loaded by SetCardImageFile. On success nFieldNum is the
        /// number of fields now readable by index, and wCharSetGetting is the validated detected
        /// charset, or the requested charset when that value is zero. -10 means an unsupported
        /// charset, -9, -13 and -14 a serial-number problem, and -12 that no image was set. Every
        /// other nonzero code gives ER_KERNEL_FAIL.
        /// </summary>
        private unsafe ER_REG RecogSide(ref int nFieldNum, WRECOG_CharSet wCharSetSetting, ref WRECOG_CharSet wCharSetGetting,
                                        ref UInt64 dwAngleGetting, IntPtr pUserDef)
        {
            ushort tempwCharSetGetting = 0;
            // The angle starts from zero even if the native call never runs.
            dwAngleGetting = 0;
            try
            {
                int iField = 0;
                // The field count and detected charset go to locals first, so nFieldNum and
                // wCharSetGetting keep the caller's values on any failure.
                int iRtn = WCard_AutoRecog(&iField, pUserDef, (ushort)wCharSetSetting, ref tempwCharSetGetting, ref dwAngleGetting);
                DebugWriter.WriteLog("[WKernelObj]WCard_AutoRecog, nRtn = " + iRtn.ToString());
                switch (iRtn)
                {
                    case 0:
                        nFieldNum = iField;
                        // The raw ID is validated, so a number with no PP_ name becomes PP_NULL
                        // instead of an undefined enum value.
                        wCharSetGetting = WKernel.CheckRowCharsetIDValidate(tempwCharSetGetting);
                        DebugWriter.WriteLog("[WKernelObj]WCard_AutoRecog, wCharSetGetting: " + wCharSetGetting.ToString());
                        if ((ushort)wCharSetGetting == 0)
                            wCharSetGetting = wCharSetSetting;

                        break;
                    case -10: return ER_REG.ER_CHARSET_NOT_SUPPORT;
                    case -9:
                    case -13:
                    case -14: return ER_REG.ER_SERIAL_ERROR;
                    case -12: return ER_REG.ER_IMAET_NOT_SET;
                    case -5:
                    case -6:
                    case -7:
                    case -8:
                        return ER_REG.ER_KERNEL_FAIL;
                    default:
                        return ER_REG.ER_KERNEL_FAIL;
                }
            }
            catch (Exception ex)
            {
                // An exception gives ER_INTERNEL_ERROR, which callers can tell apart from the
                // library's own ER_KERNEL_FAIL.
                DebugWriter.WriteLog("[WKernelObj]RecogSide(): " + ex.Message.ToString());
                return ER_REG.ER_INTERNEL_ERROR;
            }

            return ER_REG.ER_SUCESS;
        }
        /// <summary>
        /// Accepts a raw charset number only when it is a named WRECOG_CharSet member whose name
        /// starts with PP_, and otherwise returns PP_NULL. Enum.ToString gives the digits for an
        /// undefined value, so 999 becomes "999", fails the test and yields PP_NULL.
        /// </summary>
        public static WRECOG_CharSet CheckRowCharsetIDValidate(UInt16 uuCharSetID)
        {
            WRECOG_CharSet ret = (WRECOG_CharSet)uuCharSetID;
            string str = ret.ToString();
            // Remove(3) keeps the first three characters. The Length > 3 test stops Remove from
            // throwing on shorter strings and rejects a name that is only PP_.
            if (str.Length > 3 && str.Remove(3).CompareTo("PP_") == 0)
                return ret;
            else
                return WRECOG_CharSet.PP_NULL;
        }
        /// <summary>
        /// Uses the same grow-and-retry pattern as GetAllCharSet, here for the regions of one
        /// charset, with bAutoMode passed through. -10 from either call, a null array or an
        /// exception all return 0. Otherwise the count written by the last call is returned.
        /// </summary>
        unsafe public ushort GetRegionByCharSetID(ushort wCharSetID, ref ushort[] aryRegion, bool bAutoMode)
        {
            try
            {
                ushort wRegionNumber = 0;
                int iRtn = WCard_GetRegionByCharSetID(wCharSetID, aryRegion, aryRegion.Length, &wRegionNumber, bAutoMode);
                if (iRtn == -11) // ER_INSUFFICIENT
                {
                    Array.Resize(ref aryRegion, wRegionNumber + 1);
                    iRtn = WCard_GetRegionByCharSetID(wCharSetID, aryRegion, aryRegion.Length, &wRegionNumber, bAutoMode);
                }
                if (iRtn == -10) // ER_UNKNOWN_CHARSET
                    return 0;
                return wRegionNumber;
            }
            catch (Exception ex)
            {
                var message = ex.Message.ToString();
            }
            return 0;
        }
        /// <summary>
        /// Recognizes the front image into rCard, then the back image into a separate card that is
        /// merged in afterwards. Only one named side gives a single-sided card and two give a
        /// double-sided one. With neither, it returns ER_PARAMETER_FAIL before touching rCard. The
        /// first failing side's error is returned, but rCard may already hold the picture path and
        /// charset of a side whose recognition failed. rUserDefine is passed on to
        /// AddFieldFromRecog.
        /// </summary>
        public ER_REG RecogCard(string strFrontFileName, string strBackFileName, WRECOG_CharSet wFrontCharSetSetting, WRECOG_CharSet wBackCharSetSetting, ref WSCard rCard, List<WCUserDefine> rUserDefine)
        {
            DebugWriter.WriteLog("[WKernelObj]RecogCard()...");
            try
            {
                CARD_SIDE_TYPE fCardSideType = CARD_SIDE_TYPE.CST_NOCARD;
                if (strBackFileName == null || strBackFileName.Length == 0)
                {
                    if (strFrontFileName == null || strFrontFileName.Length == 0)
                        return ER_REG.ER_PARAMETER_FAIL;
                    else
                        fCardSideType = CARD_SIDE_TYPE.CST_SINGLE;
                }
                else
                {
                    if (strFrontFileName == null || strFrontFileName.Length == 0)
                        fCardSideType = CARD_SIDE_TYPE.CST_SINGLE;
                    else
                        fCardSideType = CARD_SIDE_TYPE.CST_DOUBLE;
                }
                DebugWriter.WriteLog("[WKernelObj]RecogCard - cst: " + fCardSideType.ToString());

                // An existing card object is filled in place rather than replaced.
                if (rCard == null)
                    rCard = new WSCard();

                // The card stays marked single-sided until every attempted side succeeds, and the
                // computed side type is stored only at the very end.
                rCard.CardSideType = CARD_SIDE_TYPE.CST_SINGLE;
                rCard.CardStauts = CARD_STATUS.CC_UNREAD;
                rCard.CreateType = CARD_CREATE_TYPE.CCT_RECOG;

                ER_REG fFront = ER_REG.ER_SUCESS;
                ER_REG fBack = ER_REG.ER_SUCESS;
                // Holds a Taiwan or PRC choice made by the caller, because recognition then runs
                // with CHINESE_AUTO and reports only the detected charset. The same variable is
                // reused for the back side.
                WRECOG_CharSet rcsetFront = WRECOG_CharSet.PP_NULL;

                if (strFrontFileName != null && strFrontFileName.Length > 0)
                {
                    DebugWriter.WriteLog("[WKernelObj]RecogCard - Front");
                    // Taiwan and PRC fix the Chinese output form while the recognizer auto-detects
                    // Chinese. HK outputs in the Taiwan form but is still recognized as HK.
                    // Example: a PRC request sets output to PRC, recognizes with CHINESE_AUTO, and
                    // later stores PRC as FrontRecogCharSet.
                    if (wFrontCharSetSetting == WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN ||
                        wFrontCharSetSetting == WRECOG_CharSet.PP_CHARSET_CHINESE_PRC)
                    {
                        this.SetChineseOutputCharset(wFrontCharSetSetting);
                        rcsetFront = wFrontCharSetSetting;
                        wFrontCharSetSetting = WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO;
                    }
                    else if (wFrontCharSetSetting == WRECOG_CharSet.PP_CHARSET_CHINESE_HK)
                    {
                        this.SetChineseOutputCharset(WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN);
                    }

                    // Fields, picture and charset are produced only when the image loads. A load
                    // error skips all three and is returned below.
                    fFront = this.SetCardImageFile(strFrontFileName);
                    if ((int)fFront == (int)ER_REG.ER_SUCESS)
                    {
                        int nFieldCountFront = 0;
                        WRECOG_CharSet wcsFront = wFrontCharSetSetting;
                        UInt64 dwAngleFront = 0;
                        // The front side is recognized with a zero user-definition handle, unlike
                        // the back side, which allocates one.
                        IntPtr rFrontHandle = IntPtr.Zero;

                        // wcsFront starts as the requested charset and receives the detected one
                        // only when recognition succeeds.
                        fFront = RecogSide(ref nFieldCountFront, wFrontCharSetSetting, ref wcsFront, ref dwAngleFront, rFrontHandle);
                        // Released right after recognition, whether it succeeded or not.
                        FreeUserDefineHandle();
                        if ((int)fFront == (int)ER_REG.ER_SUCESS)
                        {
                            DebugWriter.WriteLog("[WKernelObj]RecogCard return Success");
                            // Field indices run from 0 up to the count from RecogSide. Each
                            // field's type, box and characters are pulled one call at a time from
                            // the library's current result.
                            for (ushort i = 0; i < nFieldCountFront; i++)
                            {
                                Int16 n2Type = 0;
                                WCard_GetFieldTypeByIdx(i, ref n2Type);

                                WSBinField f2BF = new WSBinField();
                                WSRect f2Rect = new WSRect();
                                // The WSRect members are passed by ref, so the library writes the
                                // box directly into them.
                                WCard_GetFieldRectByIdx(i, ref f2Rect.left, ref f2Rect.top, ref f2Rect.right, ref f2Rect.bottom);
                                f2BF.Rectangle = f2Rect; f2BF.Side = CARDSIDE.CS_FRONT;

                                // A count of zero or less skips the inner loop and leaves f2Str
                                // empty.
                                int nChar = WCard_GetCharNumByFieldIdx(i);
                                String f2Str = "";
                                for (ushort j = 0; j < nChar; j++)
                                {
                                    WSRect f2CharRect = new WSRect();
                                    WCard_GetCharRectByFieldIdx(i, j, ref f2CharRect.left, ref f2CharRect.top, ref f2CharRect.right, ref f2CharRect.bottom);
                                    // Each character is read into a 30-character buffer. The whole
                                    // returned string goes into the binary field, but only its
                                    // first character is appended to f2Str. Example: a returned
                                    // "AB" stores "AB" in the field and adds 'A' to f2Str; an
                                    // empty result or a leading NUL adds nothing.
                                    StringBuilder resChar = new StringBuilder("", 30);
                                    int uuLength = 0;
                                    WCard_GetCharByFieldIdx(i, j, resChar, resChar.Capacity, ref uuLength);
                                    f2BF.AddCharByIdx(resChar.ToString(), f2CharRect);
                                    if (resChar.Length > 0 && resChar[0] != 0) f2Str += resChar[0].ToString();
                                }
                                Console.WriteLine("i:" + i.ToString() + " strField:" + f2Str);
                                DebugWriter.WriteLog("i:" + i.ToString() + " strField:" + f2Str);

                                // Only address types get structured parsing: ICR_ADDRESS with
                                // false and ICR_ENG_ADDRESS with true. Both use the Chinese output
                                // form last set through SetChineseOutputCharset.
                                if (n2Type == (Int16)KernelID.ICR_ADDRESS) f2BF.FromKernelString(f2Str, wcsFront, false, this.CurrChineseOutput);
                                if (n2Type == (Int16)KernelID.ICR_ENG_ADDRESS) f2BF.FromKernelString(f2Str, wcsFront, true, this.CurrChineseOutput);

                                // The raw type number is cast to KernelID and passed with the
                                // detected charset, so AddFieldFromRecog decides which card field
                                // receives the text.
                                rCard.AddFieldFromRecog(f2BF, (KernelID)n2Type, wcsFront, f2Str, rUserDefine);
                            }
                        }
                        // After the recognition attempt, the image loaded in the library is
                        // exported to a fixed f.jpg under the local application data folder. If
                        // the export fails, the picture name becomes empty.
                        String strPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Penpower\iScan2\CardTemp\f.jpg";
                        if (WCard_GetJPGImageFile(strPath, 2) == 0)
                            strFrontFileName = strPath;
                        else
                            strFrontFileName = "";

                        // A Taiwan or PRC choice held in rcsetFront wins. Otherwise the charset
                        // RecogSide reported, or the requested one, is stored.
                        if ((ushort)rcsetFront != 0)
                            rCard.FrontRecogCharSet = rcsetFront;
                        else
                            rCard.FrontRecogCharSet = wcsFront;

                        // Cleared so a Chinese choice made for the front cannot carry over into
                        // the back side's charset.
                        rcsetFront = WRECOG_CharSet.PP_NULL;

                        rCard.SetFieldString(WCFieldID.Front_Pic_Name, strFrontFileName);
                    }
                }
                // A front error ends the call here, so the back side is never processed after a
                // front failure.
                if ((int)fFront != (int)ER_REG.ER_SUCESS)
                {
                    DebugWriter.WriteLog("[WKernelObj]RecogCard()...done, fRtn error: " + fFront.ToString());
                    return fFront;
                }

                //for Back side
                if (strBackFileName != null && strBackFileName.Length > 0)
                {
                    // The back side repeats the front logic with its own charset rules. It
                    // recognizes into a fresh WSCard so its fields can be post-processed before
                    // merging.
                    DebugWriter.WriteLog("[WKernelObj]RecogCard - Back");
                    if (wBackCharSetSetting == WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN ||
                            wBackCharSetSetting == WRECOG_CharSet.PP_CHARSET_CHINESE_PRC)
                    {
                        this.SetChineseOutputCharset(wBackCharSetSetting);
                        rcsetFront = wBackCharSetSetting;
                        wBackCharSetSetting = WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO;
                    }
                    else if (wBackCharSetSetting == WRECOG_CharSet.PP_CHARSET_CHINESE_HK)
                    {
                        this.SetChineseOutputCharset(WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN);
                    }
                    WSCard rBackCard = new WSCard();
                    rBackCard.CreateType = CARD_CREATE_TYPE.CCT_RECOG;
                    rBackCard.CardStauts = CARD_STATUS.CC_UNREAD;
                    rBackCard.CardSideType = CARD_SIDE_TYPE.CST_SINGLE;

                    fBack = this.SetCardImageFile(strBackFileName);
                    if ((int)fBack == (int)ER_REG.ER_SUCESS)
                    {
                        int nFieldCountBack = 0;
                        WRECOG_CharSet wcsBack = wBackCharSetSetting;
                        UInt64 dwAngleBack = 0;
                        // The back side gets a freshly allocated user-definition handle, released
                        // right after recognition just like the front.
                        IntPtr rUserHandle = GetUserUserDefineHandle(rUserDefine, (ushort)wBackCharSetSetting);
                        fBack = RecogSide(ref nFieldCountBack, wBackCharSetSetting, ref wcsBack, ref dwAngleBack, rUserHandle);
                        FreeUserDefineHandle();
                        if ((int)fBack == (int)ER_REG.ER_SUCESS)
                        {
                            DebugWriter.WriteLog("[WKernelObj]RecogCard return Success");
                            for (ushort i = 0; i < nFieldCountBack; i++)
                            {
                                Int16 n2Type = 0;
                                WCard_GetFieldTypeByIdx(i, ref n2Type);

                                WSBinField f2BF = new WSBinField();
                                WSRect f2Rect = new WSRect();
                                WCard_GetFieldRectByIdx(i, ref f2Rect.left, ref f2Rect.top, ref f2Rect.right, ref f2Rect.bottom);
                                f2BF.Rectangle = f2Rect;
                                f2BF.Side = CARDSIDE.CS_BACK;

                                int nChar = WCard_GetCharNumByFieldIdx(i);
                                String f2Str = "";
                                for (ushort j = 0; j < nChar; j++)
                                {
                                    WSRect f2CharRect = new WSRect();
                                    WCard_GetCharRectByFieldIdx(i, j, ref f2CharRect.left, ref f2CharRect.top, ref f2CharRect.right, ref f2CharRect.bottom);
                                    StringBuilder resChar = new StringBuilder("", 30);
                                    int uuLength = 0;
                                    WCard_GetCharByFieldIdx(i, j, resChar, resChar.Capacity, ref uuLength);
                                    f2BF.AddCharByIdx(resChar.ToString(), f2CharRect);
                                    if (resChar.Length > 0 && resChar[0] != 0) f2Str += resChar[0].ToString();

                                }
                                Console.WriteLine("i:" + i.ToString() + " strField:" + f2Str);
                                DebugWriter.WriteLog("i:" + i.ToString() + " strField:" + f2Str);
                                if (n2Type == (Int16)KernelID.ICR_ADDRESS) f2BF.FromKernelString(f2Str, wcsBack, false, this.CurrChineseOutput);
                                if (n2Type == (Int16)KernelID.ICR_ENG_ADDRESS) f2BF.FromKernelString(f2Str, wcsBack, true, this.CurrChineseOutput);

                                // Fields go into the back card, not into rCard. The returned field
                                // is used below to pair custom content with a header.
                                WSField f2 = rBackCard.AddFieldFromRecog(f2BF, (KernelID)n2Type, wcsBack, f2Str, rUserDefine);

                                // For a user-custom content field, the header field with the same
                                // sequence number is set to the same recognized text.
                                if (f2 != null && f2.CateID == WCFieldCateID.User_Custom_Content)
                                {
                                    //user define field.
                                    WCFieldID fieldID = WSField.GetFieldID(WCFieldCateID.User_Custom_Head, (ushort)f2.GetSeq());
                                    rBackCard.SetFieldString(fieldID, f2Str);
                                }
                            }

                            // Merged only when back recognition succeeds. The picture and charset
                            // below are still written to rCard when it fails.
                            rCard.MergeCard(rBackCard);
                        }

                        // Exported to b.jpg in the same folder as the front's f.jpg, with the same
                        // empty-name fallback.
                        String strPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Penpower\iScan2\CardTemp\b.jpg";
                        if (WCard_GetJPGImageFile(strPath, 2) == 0)
                            strBackFileName = strPath;
                        else
                            strBackFileName = "";

                        // rcsetFront now holds the back side's Taiwan or PRC choice set above, or
                        // PP_NULL after the reset following the front side.
                        if ((ushort)rcsetFront != 0)
                            rCard.BackRecogCharSet = rcsetFront;
                        else
                            rCard.BackRecogCharSet = wcsBack;

                        rCard.SetFieldString(WCFieldID.Back_Pic_Name, strBackFileName);
                    }
                }

                // fBack stays ER_SUCESS when no back file was given, so a front-only card passes
                // this check.
                if ((int)fBack != (int)ER_REG.ER_SUCESS)
                {
                    DebugWriter.WriteLog("[WKernelObj]RecogCard()...done, bRtn error: " + fBack.ToString());
                    return fBack;
                }

                // Reached only when every attempted side succeeded.
                rCard.CardSideType = fCardSideType;

                DebugWriter.WriteLog("[WKernelObj]RecogCard()...done");
                return ER_REG.ER_SUCESS;
            }
            catch (Exception ex)
            {
                // Any exception shows a WPF message box and is logged, then ER_INTERNEL_ERROR is
                // returned. rCard may already be partly filled.
                MessageBox.Show(ex.Message);
                DebugWriter.WriteLog(ex.Message);
            }


            return ER_REG.ER_INTERNEL_ERROR;
        }
        /// <summary>
        /// Frees and resets the library's user-definition memory, then allocates a new block and
        /// returns the handle the library wrote. If the library leaves the handle unset,
        /// IntPtr.Zero is returned.
        /// </summary>
        public static IntPtr GetUserUserDefineHandle(List<WCUserDefine> rList, ushort wCharSet)
        {
            WCard_FreeUserDefMem();
            WCard_ResetUserDef();
            IntPtr pHMem = IntPtr.Zero;
            WCard_AllocUserDefMem(ref pHMem);
            return pHMem;
        }
        /// <summary>
        /// Pairs with GetUserUserDefineHandle. The recognition methods call it after every
        /// recognition run.
        /// </summary>
        public static void FreeUserDefineHandle()
        {
            WCard_FreeUserDefMem();
        }

        /// <summary>
        /// The Chinese output form last sent to the library. Address parsing passes it to
        /// FromKernelString so the parse matches the form the library emits.
        /// </summary>
        WRECOG_CharSet CurrChineseOutput { get; set; }
        /// <summary>
        /// Stores the choice before calling the library, so the property changes even if the native
        /// call fails. Zero is passed through as zero.
        /// </summary>
        public void SetChineseOutputCharset(WRECOG_CharSet rCharSet)
        {
            CurrChineseOutput = rCharSet;
            if ((ushort)rCharSet == 0)
                WCard_SetChineseOutputCharset(0);
            else
                WCard_SetChineseOutputCharset((ushort)rCharSet);
        }
        /// <summary>
        /// Maps a recognition charset to the UI language list. Chinese auto, Taiwan and HK all give
        /// CHT, PRC gives CHS, Mexico Spanish shares SPANISH and Brazil Portuguese gives PT. Any
        /// value not listed, including PP_NULL, gives ENGLISH.
        /// </summary>
        public static WCUI_CharSet RegCharsetToUICharset(WRECOG_CharSet reg)
        {
            WCUI_CharSet wcUICharset = WCUI_CharSet.ENGLISH;

            switch (reg)
            {
                case WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_HK:
                    wcUICharset = WCUI_CharSet.CHT;
                    break;
                case WRECOG_CharSet.PP_CHARSET_CHINESE_PRC:
                    wcUICharset = WCUI_CharSet.CHS;
                    break;
                case WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO:
                    wcUICharset = WCUI_CharSet.ENGLISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_JAPANESE:
                    wcUICharset = WCUI_CharSet.Japanese;
                    break;
                case WRECOG_CharSet.PP_CHARSET_KOREAN:
                    wcUICharset = WCUI_CharSet.KOREAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_FRENCH_AUTO:
                    wcUICharset = WCUI_CharSet.FRENCH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_GERMAN_AUTO:
                    wcUICharset = WCUI_CharSet.GERMAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_ITALIAN_AUTO:
                    wcUICharset = WCUI_CharSet.ITALIAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SPANISH_AUTO:
                    wcUICharset = WCUI_CharSet.SPANISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SPANISH_MEXICO:
                    wcUICharset = WCUI_CharSet.SPANISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_AUTO:
                    wcUICharset = WCUI_CharSet.PORTUGUESE;
                    break;
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_BRAZIL:
                    wcUICharset = WCUI_CharSet.PT;
                    break;
                case WRECOG_CharSet.PP_CHARSET_DUTCH_AUTO:
                    wcUICharset = WCUI_CharSet.DUTCH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_DANISH_AUTO:
                    wcUICharset = WCUI_CharSet.Danish;
                    break;
                case WRECOG_CharSet.PP_CHARSET_NORWEGIAN_AUTO:
                    wcUICharset = WCUI_CharSet.NORWEGIAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SWEDISH_AUTO:
                    wcUICharset = WCUI_CharSet.Swedish;
                    break;
                case WRECOG_CharSet.PP_CHARSET_FINNISH_AUTO:
                    wcUICharset = WCUI_CharSet.FINNISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_RUSSIAN:
                    wcUICharset = WCUI_CharSet.Russian;
                    break;
                case WRECOG_CharSet.PP_CHARSET_POLISH_AUTO:
                    wcUICharset = WCUI_CharSet.POLISH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_HUNGARIAN_AUTO:
                    wcUICharset = WCUI_CharSet.HUNGARIAN;
                    break;
                case WRECOG_CharSet.PP_CHARSET_TURKISH_AUTO:
                    wcUICharset = WCUI_CharSet.Turkish;
                    break;
                case WRECOG_CharSet.PP_CHARSET_GREEK:
                    wcUICharset = WCUI_CharSet.Greece;
                    break;
                case WRECOG_CharSet.PP_CHARSET_CZECH:
                    wcUICharset = WCUI_CharSet.CZECH;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SLOVAK:
                    wcUICharset = WCUI_CharSet.Slovakia;
                    break;
                case WRECOG_CharSet.PP_CHARSET_ARABIC:
                    wcUICharset = WCUI_CharSet.Arabic;
                    break;
                case WRECOG_CharSet.PP_CHARSET_THAILAND:
                    wcUICharset = WCUI_CharSet.Thailand;
                    break;
                default:
                    wcUICharset = WCUI_CharSet.ENGLISH;
                    break;
            }

            return wcUICharset;
        }
        /// <summary>
        /// The reverse mapping is not a round trip. CHINESE_AUTO becomes CHT above, and CHT comes
        /// back as CHINESE_TAIWAN; Mexico Spanish returns as SPANISH_AUTO. Hebrew, Romanian,
        /// Indonesian and Ukrainian share English, Catalan shares Spanish and Croatian shares
        /// Czech.
        /// </summary>
        public static WRECOG_CharSet UICharsetToRegCharset(WCUI_CharSet ui)
        {
            WRECOG_CharSet reg = WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO;

            switch (ui)
            {
                case WCUI_CharSet.ENGLISH:
                case WCUI_CharSet.Hebrew:
                case WCUI_CharSet.ROMANIAN:
                case WCUI_CharSet.Indonesia:
                case WCUI_CharSet.Ukraine:
                    reg = WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO;
                    break;
                case WCUI_CharSet.CHS:
                    reg = WRECOG_CharSet.PP_CHARSET_CHINESE_PRC;
                    break;
                case WCUI_CharSet.CHT:
                    reg = WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN;
                    break;
                case WCUI_CharSet.Russian:
                    reg = WRECOG_CharSet.PP_CHARSET_RUSSIAN;
                    break;
                case WCUI_CharSet.Japanese:
                    reg = WRECOG_CharSet.PP_CHARSET_JAPANESE;
                    break;
                case WCUI_CharSet.KOREAN:
                    reg = WRECOG_CharSet.PP_CHARSET_KOREAN;
                    break;
                case WCUI_CharSet.FRENCH:
                    reg = WRECOG_CharSet.PP_CHARSET_FRENCH_AUTO;
                    break;
                case WCUI_CharSet.GERMAN:
                    reg = WRECOG_CharSet.PP_CHARSET_GERMAN_AUTO;
                    break;
                case WCUI_CharSet.ITALIAN:
                    reg = WRECOG_CharSet.PP_CHARSET_ITALIAN_AUTO;
                    break;
                case WCUI_CharSet.SPANISH:
                case WCUI_CharSet.Catalan:
                    reg = WRECOG_CharSet.PP_CHARSET_SPANISH_AUTO;
                    break;
                case WCUI_CharSet.PORTUGUESE:
                    reg = WRECOG_CharSet.PP_CHARSET_PORTUGUESE_AUTO;
                    break;
                case WCUI_CharSet.PT:
                    reg = WRECOG_CharSet.PP_CHARSET_PORTUGUESE_BRAZIL;
                    break;
                case WCUI_CharSet.DUTCH:
                    reg = WRECOG_CharSet.PP_CHARSET_DUTCH_AUTO;
                    break;
                case WCUI_CharSet.Danish:
                    reg = WRECOG_CharSet.PP_CHARSET_DANISH_AUTO;
                    break;
                case WCUI_CharSet.NORWEGIAN:
                    reg = WRECOG_CharSet.PP_CHARSET_NORWEGIAN_AUTO;
                    break;
                case WCUI_CharSet.Swedish:
                    reg = WRECOG_CharSet.PP_CHARSET_SWEDISH_AUTO;
                    break;
                case WCUI_CharSet.FINNISH:
                    reg = WRECOG_CharSet.PP_CHARSET_FINNISH_AUTO;
                    break;
                case WCUI_CharSet.POLISH:
                    reg = WRECOG_CharSet.PP_CHARSET_POLISH_AUTO;
                    break;
                case WCUI_CharSet.HUNGARIAN:
                    reg = WRECOG_CharSet.PP_CHARSET_HUNGARIAN_AUTO;
                    break;
                case WCUI_CharSet.Turkish:
                    reg = WRECOG_CharSet.PP_CHARSET_TURKISH_AUTO;
                    break;
                case WCUI_CharSet.Greece:
                    reg = WRECOG_CharSet.PP_CHARSET_GREEK;
                    break;
                case WCUI_CharSet.CZECH:
                case WCUI_CharSet.Croatian:
                    reg = WRECOG_CharSet.PP_CHARSET_CZECH;
                    break;
                case WCUI_CharSet.Slovakia:
                    reg = WRECOG_CharSet.PP_CHARSET_SLOVAK;
                    break;
                case WCUI_CharSet.Thailand:
                    reg = WRECOG_CharSet.PP_CHARSET_THAILAND;
                    break;
                // Arabic and every UI value not listed fall through to the Arabic recognition
                // charset, unlike the English default used in the other direction.
                case WCUI_CharSet.Arabic:
                default:
                    reg = WRECOG_CharSet.PP_CHARSET_ARABIC;
                    break;
            }

            return reg;
        }
        /// <summary>
        /// Recognizes a cropped name clip and splits its text at ';' into up to four parts. The
        /// parts are assigned in order to Name, First_Name, Middle_Name and Last_Name. Example: the
        /// characters A ; B give Name "A" and First_Name "B". Each part gets the whole clip as its
        /// box, and rFieldGroup stays null when the library returns no characters.
        /// </summary>
        public void SingleClipNameRecog(System.Drawing.Bitmap rBmpClip, CARDSIDE cs, WRECOG_CharSet rCharSet, out WSNameGroup rFieldGroup, List<WCUserDefine> rUserDefine)
        {
            WCFieldID fInsertFID = WCFieldID.NULLFIELD;
            rFieldGroup = null;
            string nameAll = null;
            WSRect rNameAll = new WSRect();

            // GetHbitmap creates a GDI bitmap outside the garbage collector, so it is deleted
            // right after recognition. The results are then read from the library's last-clip
            // state, not from the bitmap.
            IntPtr HBitMap = rBmpClip.GetHbitmap();
            IntPtr rFrontHandle = IntPtr.Zero;
            // The field type is the fixed value 5051 rather than one derived from a category. The
            // clip is recognized with the force-angle flag set, an angle of 0 and no
            // user-definition handle.
            WCard_SingleClipRecog(HBitMap, (ushort)5051,
                                    rFrontHandle, (bool)true, (uint)0, (ushort)rCharSet);
            DeleteObject(HBitMap);
            FreeUserDefineHandle();
            // The clip's characters are read back by index from 0 to count minus one.
            int resCount = WCard_GetLastClipCount();
            if (resCount > 0)
            {
                rFieldGroup = new WSNameGroup();

                WCFieldCateID[] nameArr =
                {
                    WCFieldCateID.Name,
                    WCFieldCateID.First_Name,
                    WCFieldCateID.Middle_Name,
                    WCFieldCateID.Last_Name
                };
                int splitIdx = 0;

                String str = "";
                // The whole clip, from the origin to the bitmap's width and height, becomes the
                // rectangle of every stored part.
                System.Drawing.Rectangle rfChar = new System.Drawing.Rectangle(0, 0, rBmpClip.Width, rBmpClip.Height);
                for (Int16 j = 0; j < resCount; j++)
                {
                    char resChar = ' ';
                    WSRect f2CharRect = new WSRect();
                    if (!WCard_GetLastClipByIdx(j, ref resChar, ref f2CharRect.left, ref f2CharRect.top, ref f2CharRect.right, ref f2CharRect.bottom))
                    {
                        continue;
                    }

                    System.Drawing.Rectangle rfCurrChar = new System.Drawing.Rectangle(f2CharRect.left, f2CharRect.top, (f2CharRect.right - f2CharRect.left), (f2CharRect.bottom - f2CharRect.top));

                    // A part closes at each ';' or at the last character. The last character,
                    // whatever it is, is appended before the part is stored.
                    if (resChar == (char)';' || j == (resCount - 1))
                    {
                        if (j == (resCount - 1))
                        {
                            str += resChar.ToString();
                        }
                        // An empty part, as from two ';' in a row, stores nothing but still
                        // advances splitIdx, so the next text goes to the following name slot.
                        if (!string.IsNullOrEmpty(str))
                        {
                            f2CharRect.left = rfChar.Left;
                            f2CharRect.right = rfChar.Right;
                            f2CharRect.top = rfChar.Top;
                            f2CharRect.bottom = rfChar.Bottom;
                            WSField f = new WSField(WSField.GetFieldID(nameArr[splitIdx], 0));
                            fInsertFID = f.FieldID;
                            WSBinField fBinData = new WSBinField();
                            fBinData.Rectangle = f2CharRect;
                            fBinData.RegCharSet = rCharSet;
                            fBinData.Side = cs;
                            f.SetBinData(fBinData);
                            f.SetValue(str);
                            rFieldGroup.SetField(nameArr[splitIdx], ref f);
                            // The text and box of the Name1 part are kept for the single-name
                            // fallback below.
                            if (f.FieldID == WCFieldID.Name1)
                            {
                                nameAll = str;
                                rNameAll = f2CharRect;
                            }
                            str = "";
                        }
                        // The loop stops after the fourth part, so any text after a fourth ';' is
                        // dropped.
                        if (++splitIdx < nameArr.Length)
                        {
                            continue;
                        }
                        break;
                    }
                    str += resChar.ToString();
                }
            }
            // When the group holds a single field and the last one stored was Name1, the same text
            // and box are also stored as First_Name.
            if (rFieldGroup != null && fInsertFID != WCFieldID.NULLFIELD 
                && rFieldGroup.Count == 1 && fInsertFID == WCFieldID.Name1)
            {
                WSField f = new WSField(WCFieldID.First_Name1);
                WSBinField fBinData = new WSBinField();
                fBinData.Rectangle = rNameAll;
                fBinData.RegCharSet = rCharSet;
                fBinData.Side = cs;
                f.SetBinData(fBinData);
                f.SetValue(nameAll);
                rFieldGroup.SetField(WCFieldCateID.First_Name, ref f);
            }
        }
        /// <summary>
        /// Recognizes a cropped clip as one non-name field of category nCateID and returns it in
        /// rField. Name categories return at once with rField null, because SingleClipNameRecog
        /// handles them. The box is the union of the character boxes, except for addresses, which
        /// take the whole clip and get structured parsing. rField stays null when the library
        /// returns no characters.
        /// </summary>
        public void SingleClipRecog(System.Drawing.Bitmap rBmpClip, WCFieldCateID nCateID, CARDSIDE cs, WRECOG_CharSet rCharSet, out WSField rField, List<WCUserDefine> rUserDefine)
        {
            DebugWriter.WriteLog("[WKernelObj]SingleClipRecog()...");
            DebugWriter.WriteLog("[WKernelObj]SingleClipRecog(), nCateID: " + nCateID.ToString() + ", cardSide: " + cs.ToString() + ", CharSet: " + rCharSet.ToString());

            rField = null;
            // The category is translated to the library's field type, which is passed straight to
            // recognition.
            KernelID n2ID = WSCard.GetKernelIDbyFieldCateID(nCateID);
            if (n2ID == KernelID.ICR_NAME || n2ID == KernelID.ICR_ENG_NAME)
                return;

            IntPtr HBitMap = rBmpClip.GetHbitmap();
            IntPtr rFrontHandle = IntPtr.Zero;
            WCard_SingleClipRecog(HBitMap, (ushort)n2ID, rFrontHandle, (bool)true, (uint)0, (ushort)rCharSet);
            DeleteObject(HBitMap);
            FreeUserDefineHandle();
            int resCount = WCard_GetLastClipCount();
            if (resCount > 0)
            {
                String str = "";
                System.Drawing.Rectangle rfChar = new System.Drawing.Rectangle();
                for (Int16 j = 0; j < resCount; j++)
                {
                    char resChar = (char)' ';
                    WSRect f2CharRect = new WSRect();
                    if (WCard_GetLastClipByIdx(j, ref resChar, ref f2CharRect.left, ref f2CharRect.top, ref f2CharRect.right, ref f2CharRect.bottom))
                    {
                        System.Drawing.Rectangle rfCurrChar = new System.Drawing.Rectangle(f2CharRect.left, f2CharRect.top, (f2CharRect.right - f2CharRect.left), (f2CharRect.bottom - f2CharRect.top));
                        // A default rectangle means no character box has been seen yet; after
                        // that, each box is merged with Rectangle.Union. Example: boxes
                        // (10,5,20,30) and (32,6,18,29) as x, y, width, height give (10,5,40,30).
                        if (rfChar == default(System.Drawing.Rectangle))
                        {
                            rfChar = rfCurrChar;
                        }
                        else
                        {
                            rfChar = System.Drawing.Rectangle.Union(rfChar, rfCurrChar);
                        }
                        str += resChar.ToString();
                        // The field is built only at the last index. If the final character cannot
                        // be read, rField stays null even when earlier characters were read.
                        if (j == (resCount - 1) && !string.IsNullOrEmpty(str))
                        {
                            // Addresses take the whole clip as their box instead of the character
                            // union.
                            if(n2ID == KernelID.ICR_ADDRESS)
                            {
                                f2CharRect.left = 0;
                                f2CharRect.right = rBmpClip.Width;
                                f2CharRect.top = 0;
                                f2CharRect.bottom = rBmpClip.Height;
                            }
                            else
                            {
                                f2CharRect.left = rfChar.Left;
                                f2CharRect.right = rfChar.Right;
                                f2CharRect.top = rfChar.Top;
                                f2CharRect.bottom = rfChar.Bottom;
                            }
                            // The field takes sequence 0 of the requested category. RegCharSet and
                            // Side record the charset and card side it was recognized with.
                            rField = new WSField(WSField.GetFieldID(nCateID, 0));
                            WSBinField fBinData = new WSBinField();
                            fBinData.Rectangle = f2CharRect;
                            fBinData.RegCharSet = rCharSet;
                            fBinData.Side = cs;
                            if (n2ID == KernelID.ICR_ADDRESS)
                            {
                                fBinData.FromKernelString(str, rCharSet, false, this.CurrChineseOutput);
                            }
                            rField.SetBinData(fBinData);
                            rField.SetValue(str);
                        }
                    }
                }
            }

            DebugWriter.WriteLog("[WKernelObj]SingleClipRecog()...done");
        }

        #region wKernelObj
        /// <summary>
        /// The ordinals do not match the native status codes; Open translates between them, and
        /// only ER_SUCESS is pinned to 0.
        /// </summary>
        public enum ER_OPEN { ER_SUCESS = 0, ER_INTERNEL_ERROR, ER_LIBRARY_MISS, ER_OPENDB_FAIL, ER_CHRSET_FAIL, ER_ARALDY_LOAD };
        /// <summary>
        /// Results of image loading and recognition. RecogCard compares them against ER_SUCESS
        /// through int casts.
        /// </summary>
        public enum ER_REG
        {
            ER_SUCESS = 0, ER_FILE_NOT_EIXST, ER_FILE_FMT_ERROR, ER_INTERNEL_ERROR,
            ER_CHARSET_NOT_SUPPORT, ER_IMAET_NOT_SET, ER_KERNEL_FAIL, ER_SERIAL_ERROR, ER_PARAMETER_FAIL
        }
        /// <summary>
        /// Results of SetSerialNumber. The ordinals are unrelated to the native codes it
        /// translates.
        /// </summary>
        public enum ER_SS { ER_SUCESS = 0, ER_INTERNEL_ERROR, ER_DECODE_FAIL, ER_INVALIDATE };
        #endregion
    }
}
