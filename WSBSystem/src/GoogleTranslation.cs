using System;
using System.Runtime.InteropServices;

namespace WSBSystem
{
    public class GoogleTranslation
    {
	    /// <summary>
	    /// Source and target language codes, 1 to 72, for the srcLang and dstLang arguments. This
	    /// numbering differs from BaiduTranslation.LangList, so a value from one table must not be
	    /// passed to the other engine.
	    /// </summary>
	    public const int PPTRANSLATION_LANG_AFRIKAANS       =    1; // 南非荷兰语
	    public const int PPTRANSLATION_LANG_ALBANIAN        =    2; // 阿尔巴尼亚语
	    public const int PPTRANSLATION_LANG_ARABIC          =    3; // 阿拉伯语
	    public const int PPTRANSLATION_LANG_BELARUSIAN      =    4; // 白俄罗斯语
	    public const int PPTRANSLATION_LANG_BULGARIAN       =    5; // 保加利亚语
	    public const int PPTRANSLATION_LANG_CATALAN         =    6; // 加泰罗尼亚语
	    public const int PPTRANSLATION_LANG_CHINESE_SIMPLIFIED		=	7; // 简体中文
	    public const int PPTRANSLATION_LANG_CHINESE_TRADITIONAL		=	8; // 繁体中文
	    public const int PPTRANSLATION_LANG_CROATIAN        =    9; // 克罗地亚语
	    public const int PPTRANSLATION_LANG_CZECH           =   10; // 捷克语
	    public const int PPTRANSLATION_LANG_DANISH          =   11; // 丹麦语
	    public const int PPTRANSLATION_LANG_DUTCH           =   12; // 荷兰语
	    public const int PPTRANSLATION_LANG_ENGLISH         =   13; // 英语
	    public const int PPTRANSLATION_LANG_ESTONIAN        =   14; // 爱沙尼亚语
	    public const int PPTRANSLATION_LANG_FILIPINO        =   15; // 菲律宾语
	    public const int PPTRANSLATION_LANG_FINNISH         =   16; // 芬兰语
	    public const int PPTRANSLATION_LANG_FRENCH          =   17; // 法语
	    public const int PPTRANSLATION_LANG_GALICIAN        =   18; // 加利西亚语
	    public const int PPTRANSLATION_LANG_GERMAN          =   19; // 德语
	    public const int PPTRANSLATION_LANG_GREEK           =   20; // 希腊语
	    public const int PPTRANSLATION_LANG_HEBREW          =   21; // 希伯来语
	    public const int PPTRANSLATION_LANG_HINDI           =   22; // 印地语
	    public const int PPTRANSLATION_LANG_HUNGARIAN       =   23; // 匈牙利语
	    public const int PPTRANSLATION_LANG_ICELANDIC       =   24; // 冰岛语
	    public const int PPTRANSLATION_LANG_INDONESIAN      =   25; // 印尼语
	    public const int PPTRANSLATION_LANG_IRISH           =   26; // 爱尔兰语
	    public const int PPTRANSLATION_LANG_ITALIAN         =   27; // 意大利语
	    public const int PPTRANSLATION_LANG_JAPANESE        =   28; // 日语
	    public const int PPTRANSLATION_LANG_KOREAN          =   29; // 朝鲜语
	    public const int PPTRANSLATION_LANG_LATVIAN         =   30; // 拉脱维亚语
	    public const int PPTRANSLATION_LANG_LITHUANIAN      =   31; // 立陶宛语
	    public const int PPTRANSLATION_LANG_MACEDONIAN      =   32; // 马其顿语
	    public const int PPTRANSLATION_LANG_MALAY           =   33; // 马来语
	    public const int PPTRANSLATION_LANG_MALTESE         =   34; // 马耳他语
	    public const int PPTRANSLATION_LANG_NORWEGIAN       =   35; // 挪威语
	    public const int PPTRANSLATION_LANG_PERSIAN         =   36; // 波斯语
	    public const int PPTRANSLATION_LANG_POLISH          =   37; // 波兰语
	    public const int PPTRANSLATION_LANG_PORTUGUESE      =   38; // 葡萄牙语
	    public const int PPTRANSLATION_LANG_ROMANIAN        =   39; // 罗马尼亚语
	    public const int PPTRANSLATION_LANG_RUSSIAN         =   40; // 俄语
	    public const int PPTRANSLATION_LANG_SERBIAN         =   41; // 塞尔维亚语
	    public const int PPTRANSLATION_LANG_SLOVAK          =   42; // 斯洛伐克语
	    public const int PPTRANSLATION_LANG_SLOVENIAN       =   43; // 斯洛文尼亚语
	    public const int PPTRANSLATION_LANG_SPANISH         =   44; // 西班牙语
	    public const int PPTRANSLATION_LANG_SWAHILI         =   45; // 斯瓦希里语
	    public const int PPTRANSLATION_LANG_SWEDISH         =   46; // 瑞典语
	    public const int PPTRANSLATION_LANG_THAI            =   47; // 泰语
	    public const int PPTRANSLATION_LANG_TURKISH         =   48; // 土耳其语
	    public const int PPTRANSLATION_LANG_UKRAINIAN       =   49; // 乌克兰语
	    public const int PPTRANSLATION_LANG_VIETNAMESE      =   50; // 越南语
	    public const int PPTRANSLATION_LANG_WELSH           =   51; // 威尔士语
	    public const int PPTRANSLATION_LANG_YIDDISH         =   52; // 依地语
	    public const int PPTRANSLATION_LANG_ARMENIAN        =   53; // 亚美尼亚语
	    public const int PPTRANSLATION_LANG_AZERBAIJANI     =   54; // 阿塞拜疆语
	    public const int PPTRANSLATION_LANG_BASQUE          =   55; // 巴斯克语
	    public const int PPTRANSLATION_LANG_BENGALI         =   56; // 孟加拉语
	    public const int PPTRANSLATION_LANG_BOSNIAN         =   57; // 波斯尼亚语
	    public const int PPTRANSLATION_LANG_CEBUANO         =   58; // 宿雾语
	    public const int PPTRANSLATION_LANG_ESPERANTO       =   59; // 世界语
	    public const int PPTRANSLATION_LANG_GEORGIAN        =   60; // 格鲁吉亚语
	    public const int PPTRANSLATION_LANG_GUJARATI        =   61; // 古吉拉特语
	    public const int PPTRANSLATION_LANG_HAITIANCREOLE   =   62; // 海地克里奥尔语
	    public const int PPTRANSLATION_LANG_HMONG           =   63; // 苗语
	    public const int PPTRANSLATION_LANG_JAVANESE        =   64; // 爪哇语
	    public const int PPTRANSLATION_LANG_KANNADA         =   65; // 卡纳达语
	    public const int PPTRANSLATION_LANG_KHMER           =   66; // 高棉语
	    public const int PPTRANSLATION_LANG_LAO             =   67; // 老挝语
	    public const int PPTRANSLATION_LANG_LATIN           =   68; // 拉丁语
	    public const int PPTRANSLATION_LANG_MARATHI         =   69; // 马拉地语
	    public const int PPTRANSLATION_LANG_TAMIL           =   70; // 泰米尔语
	    public const int PPTRANSLATION_LANG_TELUGU          =   71; // 泰卢固语
	    public const int PPTRANSLATION_LANG_URDU            =   72; // 乌尔都语

	    /// <summary>
	    /// Codes for the uiLang argument only. Their range, 1 to 5, overlaps the language codes, so
	    /// the two sets are not interchangeable.
	    /// </summary>
	    public const int PPTRANSLATION_UILANG_ENGLISH              = 1; // 英文
	    public const int PPTRANSLATION_UILANG_CHINESE_SIMPLIFIED   = 2; // 中文简体
	    public const int PPTRANSLATION_UILANG_CHINESE_TRADITIONAL  = 3; // 中文繁体
	    public const int PPTRANSLATION_UILANG_JAPANESE             = 4; // 日语
	    public const int PPTRANSLATION_UILANG_KOREAN               = 5; // 韩文

	    /// <summary>
	    /// Upper limit on string.Length in TranslateContext. Length counts UTF-16 code units, so a
	    /// character outside the Basic Multilingual Plane counts as two.
	    /// </summary>
	    public const int PPTRANSLATION_MOST_CHARACTERS_SUPPORT     = 32778;

	    /// <summary>
	    /// Result codes of TranslateContext. Its own checks can produce 1 and 6, and any code the
	    /// DLL returns is passed through unchanged.
	    /// </summary>
	    public const int PPTRANSLATION_ERROR_SUCCESS               = 0; // 操作成功
	    public const int PPTRANSLATION_ERROR_FAIL                  = 1; // 操作失败
	    public const int PPTRANSLATION_ERROR_ISBUSY                = 2; // 翻译核心被锁定，有正在进行的翻译
	    public const int PPTRANSLATION_ERROR_NETUNAVAILABLE        = 3; // 网络连接不可用
	    public const int PPTRANSLATION_ERROR_PARAMETER_INVALID     = 4; // 参数非法
	    public const int PPTRANSLATION_ERROR_NOT_ENOUGH_MEMORY     = 5; // 内存不足
	    public const int PPTRANSLATION_ERROR_LANGUAGE_NOT_TRANSLATE= 6; // 不支持的翻译语言


        const string foldername = "";
        /// <summary>
        /// The DLL is loaded by file name alone, so Windows finds it through its normal search
        /// order, such as the application folder.
        /// </summary>
        const string dllpath = "PPTranslation.dll";

        /// <summary>
        /// With no MarshalAs attribute, the bool return is read as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(dllpath, EntryPoint = "PPTranslation_IsValidTranslation")]
        public static extern bool PPTranslation_IsValidTranslation(int srcLang, int dstLang);

        [DllImport(dllpath, EntryPoint = "PPTranslation_GetTranslateResult", CharSet = CharSet.Unicode)]
        public static extern int PPTranslation_GetTranslateResult(int srcLang, int dstLang, int uiLang, string pSrcText, ref IntPtr pResultText, ref IntPtr pCopyright);

        /// <summary>
        /// Both pointers are passed by reference, so the DLL receives their addresses and may
        /// overwrite the caller's variables.
        /// </summary>
        [DllImport(dllpath, EntryPoint = "PPTranslation_FreeTranslateResult", CharSet = CharSet.Unicode)]
        public static extern void PPTranslation_FreeTranslateResult(ref IntPtr pResultText, ref IntPtr pCopyright);

        /// <summary>
        /// Checks run cheapest first. An over-long text returns PPTRANSLATION_ERROR_FAIL and an
        /// unsupported pair returns PPTRANSLATION_ERROR_LANGUAGE_NOT_TRANSLATE, both without
        /// touching the two pointers. Example: a 40,000-character text is over the limit and yields
        /// 1 before the DLL is called. A null pStrText throws at the Length check.
        /// </summary>
        public int TranslateContext(int srcLang, int dstLang, int uiLang, string pStrText, ref IntPtr pResultText, ref IntPtr pCopyright)
        {
            if (pStrText.Length > PPTRANSLATION_MOST_CHARACTERS_SUPPORT)
            {
                return PPTRANSLATION_ERROR_FAIL;
            }

            if (!PPTranslation_IsValidTranslation(srcLang, dstLang))
            {
                return PPTRANSLATION_ERROR_LANGUAGE_NOT_TRANSLATE;
            }

            int nError = PPTranslation_GetTranslateResult(srcLang, dstLang, uiLang, pStrText, ref pResultText, ref pCopyright);
            // A non-zero DLL code is returned as it is.
            if (nError != PPTRANSLATION_ERROR_SUCCESS)
            {
                return nError;
            }
            return PPTRANSLATION_ERROR_SUCCESS;
        }

        /// <summary>
        /// Pass the same two variables that a successful TranslateContext filled; they go to the
        /// DLL by reference.
        /// </summary>
        public void FreeTranslateResult(ref IntPtr pResultText, ref IntPtr pCopyright)
        {
            PPTranslation_FreeTranslateResult(ref pResultText, ref pCopyright);
        }
    }
}
