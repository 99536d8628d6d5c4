using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Threading;


using MiriVio;
using WSBSystem;
using WSBUtility;
using WSABaseUI;
using System.Security.Permissions;
using System.Windows.Threading;

namespace WSAUtilityUI
{
    #region Main Window

    /// <summary>
    /// GoogleTranslateDlg.xaml 的互動邏輯
    /// </summary>
    public partial class GoogleTranslateDlg : System.Windows.Window
    {
        #region 成員變數
        /// <summary>
        /// Holds the dialog's own UI strings. The Text property and the instance GetString read
        /// them by key.
        /// </summary>
        private MLG_WSAUTILITYUI m_Mlg = new MLG_WSAUTILITYUI();

        /// <summary>
        /// Stays null until the first RunTranslate, which then creates a new worker for each run.
        /// Its IsBusy flag decides whether RunTranslate, the timer tick and the Closing handler
        /// treat a translation as still running.
        /// </summary>
        private BackgroundWorker mBackgroundWorker = null;

        /// <summary>
        /// Copy of the source text that DoWork translates. RunTranslate overwrites it from
        /// SrcContentBox on the UI thread before the worker starts, so the worker thread never
        /// reads the TextBox itself.
        /// </summary>
        private String mBufferLasttime = "who are you?";
        /// <summary>
        /// Written by DoWork on the worker thread and read by the completed handler on the UI
        /// thread. It is reset to an empty string at the start of each run.
        /// </summary>
        private String mResult = "";

        private bool mIsTranslate = true;
        private bool mTranslateNotSupport = true;

        /// <summary>
        /// Status code returned by TranslateContext. DoWork sets it to 1 before the call and to 0
        /// when the call is skipped, and the completed handler switches on it.
        /// </summary>
        int mTranslationErrorCode;
        /// <summary>
        /// Language ids are kept as ints cast from TranslateCharSet, so they can be compared with
        /// each other and passed straight to TranslateContext. CheckToolsLanguage replaces this
        /// default during loading.
        /// </summary>
        int mLangSource = (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_CHINESE_TRADITIONAL;
        /// <summary>
        /// Set from GetCopyRightCharSet in Window_Loaded and passed as the third argument of every
        /// TranslateContext call.
        /// </summary>
        int mUILangId = 1;
        int mTranslateLang = (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_ENGLISH;
        /// <summary>
        /// Native buffers filled by TranslateContext. They are released through FreeTranslateResult
        /// and set back to Zero only after a successful, non-empty result has been read.
        /// </summary>
        IntPtr mTranslateResult = IntPtr.Zero;
        IntPtr mTranslateCopyRight = IntPtr.Zero;

        WSBSystem.GoogleTranslation mTranslation = new WSBSystem.GoogleTranslation();

        /// <summary>
        /// These flags make each list's SelectionChanged handler ignore its first event, which
        /// comes from CheckToolsLanguage choosing the first entry while Window_Loaded already
        /// starts a translation itself.
        /// </summary>
        bool mIsSrcFirst = true;
        bool mIsDestFirst = true;
        bool mIsTextFirst = true;

        /// <summary>
        /// Debounce timer, created in Window_Loaded with a 2-second interval.
        /// SrcContentBox_TextChanged restarts it, and TimerTextChangeTranslateTick turns it into a
        /// RunTranslate call.
        /// </summary>
        DispatcherTimer mCheckDataTimer = null;
        #endregion
        #region 公開區方法
        public MLG_WSAUTILITYUI Text
        {
            get { return m_Mlg; }
        }

        /// <summary>
        /// Looks up a string by the enum member's name, so the strID names must match the keys in
        /// the MLG table.
        /// </summary>
        public String GetString(MLG_WSAUTILITYUI.strID sID)
        {
            return Text[sID.ToString()];
        }

        /// <summary>
        /// Reads a string by numeric id from the "WSBTRANSLATELANGUAGE.MLG" resource and turns each
        /// literal backslash-r-backslash-n pair into a real line break. If the text comes back
        /// empty, the enum member's name is returned instead, and if there is no system object an
        /// empty string is returned.
        /// </summary>
        static public String GetString(MLG_WSBTRANSLATELANGUAGE.strID sID)
        {
            if (WSSystem.GetSystem() != null)
            {
                String sText = WSSystem.GetSystem().GetUIString("WSBTRANSLATELANGUAGE.MLG", (int)sID);

                WSUtility.ReplaceString(@"\r\n", "\r\n", ref sText);

                if (!String.IsNullOrEmpty(sText))
                    return sText;
                else
                    return sID.ToString();
            }
            else
                return "";
        }
        #endregion
        #region 私有區方法
        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }
        #endregion
        #region Constructor & Initialize Methods
        /// <summary>
        /// Only builds the XAML tree. All setup waits for Window_Loaded, because it reads and
        /// selects in controls that must already exist.
        /// </summary>
        public GoogleTranslateDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills SrcLangList with the kernel's WSCharSet entries, which are the languages
        /// recognition supports. TranLangList gets one GoogleCharSet per entry of the array below,
        /// in array order. CheckToolsLanguage later selects entries by index in both lists, so it
        /// must run after this method.
        /// </summary>
        void InitLanguageSetting()
        {
            int index;

            SrcLangList.Items.Clear();
            // When the kernel set is null, the source list stays empty, and later source
            // selections and source speech find nothing to use.
            if (GetSystem().GetKernelSet(false) != null)
            {
                for (index = 0; index < GetSystem().GetKernelSet(false).LangCount; ++index)
                    SrcLangList.Items.Add(GetSystem().GetKernelSet(false)[index]);
            }

            // The order of this array is the order the target list shows. Entries from AMHARIC
            // onward follow the first alphabetical run instead of being sorted into it.
            TranslateCharSet[] anType = null;
            anType = new TranslateCharSet[]
                {
                    TranslateCharSet.PPTRANSLATION_LANG_AFRIKAANS,
                    TranslateCharSet.PPTRANSLATION_LANG_ALBANIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_ARABIC,
                    TranslateCharSet.PPTRANSLATION_LANG_BELARUSIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_BULGARIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_CATALAN,
                    TranslateCharSet.PPTRANSLATION_LANG_CHINESE_SIMPLIFIED,
                    TranslateCharSet.PPTRANSLATION_LANG_CHINESE_TRADITIONAL,
                    TranslateCharSet.PPTRANSLATION_LANG_CROATIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_CZECH,
                    TranslateCharSet.PPTRANSLATION_LANG_DANISH,
                    TranslateCharSet.PPTRANSLATION_LANG_DUTCH,
                    TranslateCharSet.PPTRANSLATION_LANG_ENGLISH,
                    TranslateCharSet.PPTRANSLATION_LANG_ESTONIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_FILIPINO,
                    TranslateCharSet.PPTRANSLATION_LANG_FINNISH,
                    TranslateCharSet.PPTRANSLATION_LANG_FRENCH,
                    TranslateCharSet.PPTRANSLATION_LANG_GALICIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_GERMAN,
                    TranslateCharSet.PPTRANSLATION_LANG_GREEK,
                    TranslateCharSet.PPTRANSLATION_LANG_HEBREW,
                    TranslateCharSet.PPTRANSLATION_LANG_HINDI,
                    TranslateCharSet.PPTRANSLATION_LANG_HUNGARIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_ICELANDIC,
                    TranslateCharSet.PPTRANSLATION_LANG_INDONESIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_IRISH,
                    TranslateCharSet.PPTRANSLATION_LANG_ITALIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_JAPANESE,
                    TranslateCharSet.PPTRANSLATION_LANG_KOREAN,
                    TranslateCharSet.PPTRANSLATION_LANG_LATVIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_LITHUANIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_MACEDONIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_MALAY,
                    TranslateCharSet.PPTRANSLATION_LANG_MALTESE,
                    TranslateCharSet.PPTRANSLATION_LANG_NORWEGIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_PERSIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_POLISH,
                    TranslateCharSet.PPTRANSLATION_LANG_PORTUGUESE,
                    TranslateCharSet.PPTRANSLATION_LANG_ROMANIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_RUSSIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_SERBIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_SLOVAK,
                    TranslateCharSet.PPTRANSLATION_LANG_SLOVENIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_SPANISH,
                    TranslateCharSet.PPTRANSLATION_LANG_SWAHILI,
                    TranslateCharSet.PPTRANSLATION_LANG_SWEDISH,
                    TranslateCharSet.PPTRANSLATION_LANG_THAI,
                    TranslateCharSet.PPTRANSLATION_LANG_TURKISH,
                    TranslateCharSet.PPTRANSLATION_LANG_UKRAINIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_VIETNAMESE,
                    TranslateCharSet.PPTRANSLATION_LANG_WELSH,
                    TranslateCharSet.PPTRANSLATION_LANG_YIDDISH,
                    TranslateCharSet.PPTRANSLATION_LANG_AMHARIC,
                    TranslateCharSet.PPTRANSLATION_LANG_ARMENIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_AZERBAIJANI,
                    TranslateCharSet.PPTRANSLATION_LANG_BENGALI,
                    TranslateCharSet.PPTRANSLATION_LANG_BOSNIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_GEORGIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_GUJARATI,
                    TranslateCharSet.PPTRANSLATION_LANG_HAITIANCREOLE,
                    TranslateCharSet.PPTRANSLATION_LANG_KANNADA,
                    TranslateCharSet.PPTRANSLATION_LANG_KAZAKH,
                    TranslateCharSet.PPTRANSLATION_LANG_KHMER,
                    TranslateCharSet.PPTRANSLATION_LANG_LAO,
                    TranslateCharSet.PPTRANSLATION_LANG_MALAYALAM,
                    TranslateCharSet.PPTRANSLATION_LANG_MARATHI,
                    TranslateCharSet.PPTRANSLATION_LANG_MONGOLIAN,
                    TranslateCharSet.PPTRANSLATION_LANG_NEPALI,
                    TranslateCharSet.PPTRANSLATION_LANG_PUNJABI,
                    TranslateCharSet.PPTRANSLATION_LANG_TAMIL,
                    TranslateCharSet.PPTRANSLATION_LANG_TELUGU,
                    TranslateCharSet.PPTRANSLATION_LANG_URDU
                };

            GoogleCharSet oOneItem = null;
            foreach (TranslateCharSet aType in anType)
            {
                // Each label comes from mapping the enum member's name to its MLG id and then to
                // the localized text. If that text is empty, the static GetString falls back to
                // the id's name.
                oOneItem = new GoogleCharSet(aType, GetString(MLG_WSBTRANSLATELANGUAGE.GetIDByString(aType.ToString())));
                TranLangList.Items.Add(oOneItem);
            }
        }

        void InitTranslateEngine()
        {
        }
        /// <summary>
        /// Builds the source text as lines of the form "Category: value\r\n" from TempEditCard, in
        /// the order names, companies, departments, positions, addresses. Lines are appended with
        /// +=, so this relies on the box being empty and on being called only once. The TextChanged
        /// handler is attached only at the end, so building the text does not start the debounce
        /// timer.
        /// </summary>
        private void InitSrcContentBoxText()
        {
            int i;
            
            WSCard oTempEditCard = WSBSystem.WSSystem.GetSystem().GetGlobalObj().TempEditCard;
            
            if(oTempEditCard != null)
            {
                // In each category, true means no non-empty value has been found yet. When it is
                // still true after the loop, a single "Label: " line with no value is written so
                // the category stays visible and can be filled in.
                bool bFlag= true; //未支援時 欄位要顯示

                //添加Name
                if (oTempEditCard.Name != null && oTempEditCard.Name.Count > 0)
                {
                    bFlag = true; //未支援時 欄位要顯示
                    String sUTF16Text = GetSystem().GetDisplayCard().CateName(WCFieldCateID.Name) + ": ";

                    for (i = 0; i < oTempEditCard.Name.Count;++i )
                    {
                        if (oTempEditCard.Name[i].Name.Length > 0)
                        {
                            bFlag = false; //有支援時 欄位不能顯示
                            SrcContentBox.Text += sUTF16Text + oTempEditCard.Name[i].Name + "\r\n";
                        }
                    }

                    // Example: two names, both empty, give the single line "Name: \r\n". With one
                    // empty and one filled name, only the filled name's line appears.
                    if (bFlag) //至少要有一個欄位可以顯示出空白的欄位
                    {
                        SrcContentBox.Text += sUTF16Text + "\r\n";
                    }
                }
                //添加Org
                if (oTempEditCard.Organization != null && oTempEditCard.Organization.Count > 0)
                {
                    bFlag = true;
                    String sUTF16Text = GetSystem().GetDisplayCard().CateName(WCFieldCateID.Company) + ": ";
                    for (i = 0; i < oTempEditCard.Organization.Count;i++ )
                    {
                        if (oTempEditCard.Organization[i].Company.Length > 0)
                        {
                            bFlag = false; //有支援時 欄位不能顯示
                            SrcContentBox.Text += sUTF16Text + oTempEditCard.Organization[i].Company + "\r\n";
                        }
                    }

                    if (bFlag) //至少要有一個欄位可以顯示出空白的欄位
                    {
                        SrcContentBox.Text += sUTF16Text + "\r\n";
                    }

                    //添加Dep.
                    bFlag = true;
                    sUTF16Text = GetSystem().GetDisplayCard().CateName(WCFieldCateID.Department) + ": ";
                    for (i = 0; i < oTempEditCard.Organization.Count; ++i)
                    {
                        if (oTempEditCard.Organization[i].Department.Length > 0)
                        {
                            bFlag = false; //有支援時 欄位不能顯示
                            SrcContentBox.Text += sUTF16Text + oTempEditCard.Organization[i].Department + "\r\n";
                        }
                    }

                    if (bFlag) //至少要有一個欄位可以顯示出空白的欄位
                    {
                        SrcContentBox.Text += sUTF16Text + "\r\n";
                    }

                    //添加Title
                    bFlag = true;
                    sUTF16Text = GetSystem().GetDisplayCard().CateName(WCFieldCateID.Position) + ": ";
                    for (i = 0; i < oTempEditCard.Organization.Count; ++i)
                    {
                        if (oTempEditCard.Organization[i].Position.Length > 0)
                        {
                            bFlag = false; //有支援時 欄位不能顯示
                            SrcContentBox.Text += sUTF16Text + oTempEditCard.Organization[i].Position + "\r\n";
                        }
                    }

                    if (bFlag) //至少要有一個欄位可以顯示出空白的欄位
                    {
                        SrcContentBox.Text += sUTF16Text + "\r\n";
                    }
                }
                //添加Address
                bFlag = true;
                if (oTempEditCard.Address != null && oTempEditCard.Address.Count > 0)
                {
                    String sUTF16Text_Work = GetSystem().GetDisplayCard().CateName(WCFieldCateID.Office_Address) + ": ";
                    String sUTF16Text_Home = GetSystem().GetDisplayCard().CateName(WCFieldCateID.Home_Address) + ": ";
                    String sUTF16Text_Mailing = GetSystem().GetDisplayCard().CateName(WCFieldCateID.Other_Address) + ": ";

                    String sCurrAdr = "";
                    for (i = 0; i < oTempEditCard.Address.Count;++i )
                    {
                        // An address whose CateID matches no case keeps the label of the previous
                        // address. When it is the first one, it gets no label, because sCurrAdr
                        // starts as an empty string.
                        switch (oTempEditCard.Address[i].CateID)
                        {
                            case WCFieldCateID.Office_Address:
                                sCurrAdr = sUTF16Text_Work;
                                break;
                            case WCFieldCateID.Home_Address:
                                sCurrAdr = sUTF16Text_Home;
                                break;
                            case WCFieldCateID.Other_Address:
                                sCurrAdr = sUTF16Text_Mailing;
                                break;
                        }

                        SrcContentBox.Text += sCurrAdr + oTempEditCard.Address[i].ToOutput + "\r\n";
                    }
                } 
            }

            // Attached after the text is built, so later edits, including Clear, go through the
            // debounce and the clearing logic.
            SrcContentBox.TextChanged += new TextChangedEventHandler(SrcContentBox_TextChanged);
        }

        /// <summary>
        /// Picks the source language from the card's recognized charset. If that is zero, it uses
        /// the project's manual front language, and if that is zero too, it uses the UI language.
        /// The target comes from the UI language, falling back to English. Both lists are selected
        /// by index here, and the first SelectionChanged of each list is then ignored by its
        /// handler. Arabic switches the matching text box to right-to-left.
        /// </summary>
        private void CheckToolsLanguage()
        {
            WSCard oTempEditCard = WSBSystem.WSSystem.GetSystem().GetGlobalObj().TempEditCard;
            if (oTempEditCard != null)
            {
                // Converted before the zero test, so mLangSource always gets a value. When no
                // kernel entry has the card's charset, mLangSource keeps that value and
                // SrcLangList stays unselected.
                mLangSource = CharSetToGoogleCharSet(oTempEditCard.FrontRecogCharSet);
                if (oTempEditCard.FrontRecogCharSet != 0x0)
                {
                    for (int i = 0; i < GetSystem().GetKernelSet(false).LangCount; ++i)
                    {
                        if (oTempEditCard.FrontRecogCharSet == GetSystem().GetKernelSet(false)[i].uID)
                        {
                            SrcLangList.SelectedIndex = i;
                            break;
                        }
                    }
                }
                else if ((WSBSystem.WSSystem.GetSystem().GetCurrProject() != null) &&
                         (WSBSystem.WSSystem.GetSystem().GetCurrProject().LangFrontManual != 0x0))
                {
                    // mLangSource changes only when a kernel entry matches the project's language.
                    // Otherwise it keeps the value converted from the card's zero charset above.
                    for (int i = 0; i < GetSystem().GetKernelSet(false).LangCount; ++i)
                    {
                        if (GetSystem().GetKernelSet(false)[i].uID ==
                            WSBSystem.WSSystem.GetSystem().GetCurrProject().LangFrontManual)
                        {
                            mLangSource = CharSetToGoogleCharSet(GetSystem().GetKernelSet(false)[i].uID);

                            SrcLangList.SelectedIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    //set the LanguageSource base on the CRG language_document language
                    mLangSource = GetDefaultCharSetWithUILanguage();

                    // Selects the first source entry whose charset converts to the default id.
                    // Example: with a Traditional Chinese UI, both Taiwan and Hong Kong charsets
                    // map to Traditional Chinese, so whichever comes first in the kernel list is
                    // selected.
                    if (SrcLangList.Items.Count > 0)
                    {
                        for (int i = 0; i < SrcLangList.Items.Count; ++i)
                        {
                            if (SrcLangList.Items[i] is WSCharSet)
                            {
                                WSCharSet oCurrCharSet = (WSCharSet)SrcLangList.Items[i];

                                if (CharSetToGoogleCharSet(oCurrCharSet.uID) == mLangSource)
                                {
                                    SrcLangList.SelectedIndex = i;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Only sets right-to-left here. During loading the box starts in the default
                // direction, and SrcLangList_SelectionChanged sets both directions later.
                if (SrcLangList.SelectedItem is WSCharSet)
                {
                    WSCharSet oCurrCharSet = (WSCharSet)SrcLangList.SelectedItem;
                    if (oCurrCharSet.uID == WRECOG_CharSet.PP_CHARSET_ARABIC)
                    {
                        SrcContentBox.FlowDirection = FlowDirection.RightToLeft;
                    }
                }

                //obtain the UIlanguage
                mTranslateLang = GetDefaultCharSetWithUILanguage();
                // Every id GetDefaultCharSetWithUILanguage can return is in the target array, so
                // this search finds a match whenever that list was filled from it.
                if (TranLangList.Items.Count > 0)
                {
                    bool bFlag = false;
                    for (int i = 0; i < TranLangList.Items.Count; ++i)
                    {
                        if (TranLangList.Items[i] is GoogleCharSet)
                        {
                            GoogleCharSet oCurrCharSet = (GoogleCharSet)TranLangList.Items[i];
                            if ((int)oCurrCharSet.ID == mTranslateLang)
                            {
                                TranLangList.SelectedIndex = i;
                                bFlag = true;
                                break;
                            }
                        }
                    }

                    // When no entry matched, mTranslateLang is set to English.
                    if (!bFlag)
                    {
                        for (int i = 0; i < TranLangList.Items.Count; ++i)
                        {
                            if (TranLangList.Items[i] is GoogleCharSet)
                            {
                                GoogleCharSet oCurrCharSet = (GoogleCharSet)SrcLangList.Items[i];
                                if (oCurrCharSet.ID == TranslateCharSet.PPTRANSLATION_LANG_ENGLISH)
                                {
                                    TranLangList.SelectedIndex = i;
                                    break;
                                }
                            }
                        }

                        mTranslateLang = (int)TranslateCharSet.PPTRANSLATION_LANG_ENGLISH; 
                    }
                }

                if (TranLangList.SelectedItem is GoogleCharSet)
                {
                    GoogleCharSet oCurrCharSet = (GoogleCharSet)TranLangList.SelectedItem;
                    if (oCurrCharSet.ID == TranslateCharSet.PPTRANSLATION_LANG_ARABIC)
                    {
                        TraContentBox.FlowDirection = FlowDirection.RightToLeft;
                    }
                }
            }
        }
        #endregion

        #region Background Work Events
        /// <summary>
        /// Runs on the worker thread, so it touches only fields: the source copy, the language ids
        /// and the result fields. When the ids are equal or the source id is negative, the engine
        /// is not called; the code is set to 0 and mResult stays empty. The completed handler then
        /// copies the source text when the ids are equal.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            mIsTranslate = true;
            mResult = "";
            mTranslationErrorCode = 1;

            //if the language source is not supported, no need to send the 
            //request to server.
            if ( (mLangSource == mTranslateLang) ||
                 (mLangSource < 0)
               )
            {
                mTranslateNotSupport = true;
                mIsTranslate = false;
                mTranslationErrorCode = 0;

                return;
            }

            // Blocks this worker thread until the engine returns. On success it fills the two
            // native pointers that the completed handler reads and frees.
            mTranslationErrorCode
                = mTranslation.TranslateContext
                    (mLangSource,
                     mTranslateLang,
                     mUILangId,
                     mBufferLasttime,
                     ref mTranslateResult,
                     ref mTranslateCopyRight
                    );


            // Only code 0 reads the result. PtrToStringUni reads a null-terminated UTF-16 string
            // from the native pointer. Every other code leaves mResult empty.
            switch (mTranslationErrorCode)
            {
                case 0:
                    mResult = Marshal.PtrToStringUni(mTranslateResult);
                    break;
                case 1:
                    break;
                case 3: //无法連接网路
                    break;
            }

            // Removes literal "<br>" tags from the result, for example "a<br>b" becomes "ab". This
            // also runs on an empty mResult, which stays empty.
            mResult = mResult.Replace("<br>", "");

        }

        /// <summary>
        /// Runs on the UI thread that started the worker, so it can update controls. The steps are:
        /// copy for identical languages, act on the status code, set the target's text direction,
        /// then hide the wait panel and restore the cursor.
        /// </summary>
        void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            mIsTranslate = false;

            if (mLangSource == mTranslateLang)
            {
                TraContentBox.Text = SrcContentBox.Text;
            }

            switch (mTranslationErrorCode)
            {
                case 6:
                    GetSystem().ShowMessageBox(GetString(MLG_WSAUTILITYUI.strID.PP_TRANSLATE_NOT_SUPPORT), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                    break;
                default:
                    #region 修改CopyRight
                    if (mResult.Length > 0)
                    {
                        if (mTranslationErrorCode == 0)
                        {
                            try
                            {
                                TraContentBox.Text = mResult;
                                String sCopyRight = Marshal.PtrToStringUni(mTranslateCopyRight);
                                CopyRight.Text = sCopyRight;

                                mTranslation.FreeTranslateResult(ref mTranslateResult, ref mTranslateCopyRight);
                                mTranslateResult = IntPtr.Zero;
                                mTranslateCopyRight = IntPtr.Zero;
                            }
                            catch (Exception oErr)
                            {
                                GetSystem().WriteLog("GoogleTranslateDlg", LOG_LEVEL.ERROR, oErr.Message);
                            }
                        }
                    }
                    #endregion

                    // Status 3 is the only code here that shows a network-failure message box.
                    // Other non-zero codes besides 6 end silently.
                    if (mTranslationErrorCode == 3)
                    {
                        GetSystem().ShowMessageBox(GetString(MLG_WSAUTILITYUI.strID.PP_NETWORK_FAIL), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                    }

                    break;
            }


            // Unlike CheckToolsLanguage, this sets the direction after every run and includes
            // Hebrew. Any other target goes back to left-to-right.
            if (mTranslateLang == (int)TranslateCharSet.PPTRANSLATION_LANG_ARABIC ||mTranslateLang == (int)TranslateCharSet.PPTRANSLATION_LANG_HEBREW)
                TraContentBox.FlowDirection = FlowDirection.RightToLeft;
            else
                TraContentBox.FlowDirection = FlowDirection.LeftToRight;

            //隱藏等待視窗
            gWaitPanel.Visibility = Visibility.Collapsed;
            // A null Cursor makes the window use its inherited cursor again after the Wait cursor
            // set by RunTranslate.
            this.Cursor = null;
        }
        #endregion

        #region Event Functions
        /// <summary>
        /// The order matters. The timer must exist before InitSrcContentBoxText attaches
        /// TextChanged, whose handler calls Stop and Start on it. InitLanguageSetting must fill the
        /// lists before CheckToolsLanguage selects in them. The text must be built before
        /// RunTranslate copies it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            mUILangId = GetCopyRightCharSet();

            InitTranslateEngine();

            mCheckDataTimer = new DispatcherTimer();
            mCheckDataTimer.Tick += new EventHandler(TimerTextChangeTranslateTick);
            // Example: the last keystroke restarts the timer, and if nothing else changes, the
            // Tick 2 seconds later starts the translation.
            mCheckDataTimer.Interval = new TimeSpan(0, 0, 2);

            InitLanguageSetting();

            CheckToolsLanguage();
            
            InitSrcContentBoxText();
            RunTranslate();
        }

        /// <summary>
        /// While a translation is running, this flips the Cancel flag, so a close request that was
        /// not yet cancelled keeps the window open. The user has to close again after the worker
        /// finishes.
        /// </summary>
        private void MainWnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if ((mBackgroundWorker != null) && (mBackgroundWorker.IsBusy))
            {
                e.Cancel = !e.Cancel;
            }
        }

        /// <summary>
        /// Stopping the timer keeps a pending Tick from starting a translation after the window has
        /// closed. A failure while stopping speech is logged and not thrown.
        /// </summary>
        private void MainWnd_Closed(object sender, EventArgs e)
        {
            if (mCheckDataTimer != null)
                mCheckDataTimer.Stop();
            try
            {
                PPOnlineTTS.PPOnlineTTS_StopSpeak();
            }
            catch (Exception oErr)
            {
                GetSystem().WriteLog("GoogleTranslateDlg", LOG_LEVEL.ERROR, oErr.Message);
            }
        }

        #endregion

        #region Convert functions
        /// <summary>
        /// Maps a recognition charset to a translation language id. Regional variants collapse into
        /// one language, for example Mexican Spanish becomes Spanish. Any charset not listed, zero
        /// included, becomes Afrikaans.
        /// </summary>
        private int CharSetToGoogleCharSet(WRECOG_CharSet aCharSet)
        {
            switch (aCharSet)
            {
                case WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_HK:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_CHINESE_TRADITIONAL;
                case WRECOG_CharSet.PP_CHARSET_CHINESE_PRC:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_CHINESE_SIMPLIFIED;
                case WRECOG_CharSet.PP_CHARSET_ENGLISH_USA:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_ENGLISH;
                case WRECOG_CharSet.PP_CHARSET_JAPANESE:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_JAPANESE;
                case WRECOG_CharSet.PP_CHARSET_KOREAN:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_KOREAN;
                case WRECOG_CharSet.PP_CHARSET_FRENCH_FRANCE:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_FRENCH;
                case WRECOG_CharSet.PP_CHARSET_GERMAN_GERMANY:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_GERMAN;
                case WRECOG_CharSet.PP_CHARSET_ITALIAN_ITALY:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_ITALIAN;
                case WRECOG_CharSet.PP_CHARSET_SPANISH_SPAIN:
                case WRECOG_CharSet.PP_CHARSET_SPANISH_MEXICO:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_SPANISH;
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_PORTUGAL:
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_BRAZIL:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_PORTUGUESE;
                case WRECOG_CharSet.PP_CHARSET_DUTCH_NETHERLAND:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_DUTCH;
                case WRECOG_CharSet.PP_CHARSET_DANISH_DENMARK:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_DANISH;
                case WRECOG_CharSet.PP_CHARSET_NORWEGIAN_NORWAY:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_NORWEGIAN;
                case WRECOG_CharSet.PP_CHARSET_SWEDISH_SWEDEN:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_SWEDISH;
                case WRECOG_CharSet.PP_CHARSET_FINNISH_FINLAND:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_FINNISH;
                case WRECOG_CharSet.PP_CHARSET_RUSSIAN:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_RUSSIAN;
                case WRECOG_CharSet.PP_CHARSET_POLISH_POLAND:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_POLISH;
                case WRECOG_CharSet.PP_CHARSET_HUNGARIAN_HUNGARY:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_HUNGARIAN;
                case WRECOG_CharSet.PP_CHARSET_TURKISH:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_TURKISH;
                case WRECOG_CharSet.PP_CHARSET_GREEK:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_GREEK;
                case WRECOG_CharSet.PP_CHARSET_CZECH:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_CZECH;
                case WRECOG_CharSet.PP_CHARSET_SLOVAK:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_SLOVAK;
                case WRECOG_CharSet.PP_CHARSET_ARABIC:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_ARABIC;
                default:
                    return (int)WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_AFRIKAANS;
            }
        }

        /// <summary>
        /// Maps the product UI language to the small integer passed to TranslateContext as
        /// mUILangId. Four UI languages get their own value, and every other language gets 1.
        /// </summary>
        private int GetCopyRightCharSet()
        {
            switch (GetSystem().GetProduct().UILanguage)
            {
                case WCUI_CharSet.CHINESE_TC:
                    return 3;
                case WCUI_CharSet.CHINESE_SC:
                    return 2;
                case WCUI_CharSet.JAPANESE:
                    return 4;
                case WCUI_CharSet.KOREAN:
                    return 5;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Used both as the last fallback for the source language and as the default target. Both
        /// Portuguese UI variants map to Portuguese, and any UI language not listed maps to
        /// English.
        /// </summary>
        private int GetDefaultCharSetWithUILanguage()
        {

            switch (GetSystem().GetProduct().UILanguage)
            {
                case WCUI_CharSet.CHINESE_TC:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_CHINESE_TRADITIONAL;
                case WCUI_CharSet.CHINESE_SC:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_CHINESE_SIMPLIFIED;
                case WCUI_CharSet.ENGLISH:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_ENGLISH;
                case WCUI_CharSet.JAPANESE:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_JAPANESE;
                case WCUI_CharSet.KOREAN:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_KOREAN;
                case WCUI_CharSet.FRENCH:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_FRENCH;
                case WCUI_CharSet.GERMAN:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_GERMAN;
                case WCUI_CharSet.ITALIAN:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_ITALIAN;
                case WCUI_CharSet.SPANISH:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_SPANISH;
                case WCUI_CharSet.PORTUGUESE_BZ:
                case WCUI_CharSet.PORTUGUESE:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_PORTUGUESE;
                case WCUI_CharSet.DUTCH:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_DUTCH;
                case WCUI_CharSet.DANISH:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_DANISH;
                case WCUI_CharSet.NORWEGIAN:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_NORWEGIAN;
                case WCUI_CharSet.SWEDISH:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_SWEDISH;
                case WCUI_CharSet.FINNISH:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_FINNISH;
                case WCUI_CharSet.RUSSIAN:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_RUSSIAN;
                case WCUI_CharSet.POLISH:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_POLISH;
                case WCUI_CharSet.HUNGARIAN:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_HUNGARIAN;
                case WCUI_CharSet.TURKISH:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_TURKISH;
                case WCUI_CharSet.GREECE:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_GREEK;
                case WCUI_CharSet.CZECH:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_CZECH;
                case WCUI_CharSet.SLOVAK:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_SLOVAK;
                case WCUI_CharSet.ARABIC:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_ARABIC;
                default:
                    return (int)TranslateCharSet.PPTRANSLATION_LANG_ENGLISH;
            }
        }

        /// <summary>
        /// Speech code for a source charset. The values agree with the GoogleCharSet overload for
        /// the same language, for example Japanese gives 21 and Spanish gives 33 in both. Unlisted
        /// charsets get 1, never -1, so the source speak button is always enabled and SpeakText
        /// does not test the source code.
        /// </summary>
        private int CharSetToPPOnlineTTS(WSCharSet aCharSet)
        {
            switch (aCharSet.uID)
            {
                case WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_HK:
                    return 6;
                case WRECOG_CharSet.PP_CHARSET_CHINESE_PRC:
                    return 5;
                case WRECOG_CharSet.PP_CHARSET_ENGLISH_USA:
                    return 11;
                case WRECOG_CharSet.PP_CHARSET_JAPANESE:
                    return 21;
                case WRECOG_CharSet.PP_CHARSET_KOREAN:
                    return 22;
                case WRECOG_CharSet.PP_CHARSET_FRENCH_FRANCE:
                    return 13;
                case WRECOG_CharSet.PP_CHARSET_GERMAN_GERMANY:
                    return 14;
                case WRECOG_CharSet.PP_CHARSET_ITALIAN_ITALY:
                    return 20;
                case WRECOG_CharSet.PP_CHARSET_SPANISH_SPAIN:
                case WRECOG_CharSet.PP_CHARSET_SPANISH_MEXICO:
                    return 33;
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_PORTUGAL:
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_BRAZIL:
                    return 28;
                case WRECOG_CharSet.PP_CHARSET_DUTCH_NETHERLAND:
                    return 10;
                case WRECOG_CharSet.PP_CHARSET_DANISH_DENMARK:
                    return 9;
                case WRECOG_CharSet.PP_CHARSET_NORWEGIAN_NORWAY:
                    return 26;
                case WRECOG_CharSet.PP_CHARSET_SWEDISH_SWEDEN:
                    return 35;
                case WRECOG_CharSet.PP_CHARSET_FINNISH_FINLAND:
                    return 12;
                case WRECOG_CharSet.PP_CHARSET_RUSSIAN:
                    return 30;
                case WRECOG_CharSet.PP_CHARSET_POLISH_POLAND:
                    return 27;
                case WRECOG_CharSet.PP_CHARSET_HUNGARIAN_HUNGARY:
                    return 17;
                case WRECOG_CharSet.PP_CHARSET_TURKISH:
                    return 36;
                case WRECOG_CharSet.PP_CHARSET_GREEK:
                    return 15;
                case WRECOG_CharSet.PP_CHARSET_CZECH:
                    return 8;
                case WRECOG_CharSet.PP_CHARSET_SLOVAK:
                    return 32;
                case WRECOG_CharSet.PP_CHARSET_ARABIC:
                    return 3;
                default:
                    return 1;
            }
        }


        /// <summary>
        /// Speech code for a target language. It returns -1 for languages the switch does not list,
        /// such as Belarusian or Hebrew. That disables SpeakVoiceBtn in
        /// TranLangList_SelectionChanged and makes SpeakText skip speaking.
        /// </summary>
        private int CharSetToPPOnlineTTS(GoogleCharSet aCharSet)
        {
            switch (aCharSet.ID)
            {
                case TranslateCharSet.PPTRANSLATION_LANG_AFRIKAANS:
                    return 1;
                case TranslateCharSet.PPTRANSLATION_LANG_ALBANIAN:
                    return 2;
                case TranslateCharSet.PPTRANSLATION_LANG_ARABIC:
                    return 3;
                case TranslateCharSet.PPTRANSLATION_LANG_CATALAN:
                    return 4;
                case TranslateCharSet.PPTRANSLATION_LANG_CHINESE_SIMPLIFIED:
                    return 5;
                case TranslateCharSet.PPTRANSLATION_LANG_CHINESE_TRADITIONAL:
                    return 6;
                case TranslateCharSet.PPTRANSLATION_LANG_CROATIAN:
                    return 7;
                case TranslateCharSet.PPTRANSLATION_LANG_CZECH:
                    return 8;
                case TranslateCharSet.PPTRANSLATION_LANG_DANISH:
                    return 9;
                case TranslateCharSet.PPTRANSLATION_LANG_DUTCH:
                    return 10;
                case TranslateCharSet.PPTRANSLATION_LANG_ENGLISH:
                    return 11;
                case TranslateCharSet.PPTRANSLATION_LANG_FINNISH:
                    return 12;
                case TranslateCharSet.PPTRANSLATION_LANG_FRENCH:
                    return 13;
                case TranslateCharSet.PPTRANSLATION_LANG_GERMAN:
                    return 14;
                case TranslateCharSet.PPTRANSLATION_LANG_GREEK:
                    return 15;
                case TranslateCharSet.PPTRANSLATION_LANG_HINDI:
                    return 16;
                case TranslateCharSet.PPTRANSLATION_LANG_HUNGARIAN:
                    return 17;
                case TranslateCharSet.PPTRANSLATION_LANG_ICELANDIC:
                    return 18;
                case TranslateCharSet.PPTRANSLATION_LANG_INDONESIAN:
                    return 19;
                case TranslateCharSet.PPTRANSLATION_LANG_ITALIAN:
                    return 20;
                case TranslateCharSet.PPTRANSLATION_LANG_JAPANESE:
                    return 21;
                case TranslateCharSet.PPTRANSLATION_LANG_KOREAN:
                    return 22;
                case TranslateCharSet.PPTRANSLATION_LANG_LATVIAN:
                    return 23;
                case TranslateCharSet.PPTRANSLATION_LANG_MACEDONIAN:
                    return 24;
                case TranslateCharSet.PPTRANSLATION_LANG_MALAY:
                    return 25;
                case TranslateCharSet.PPTRANSLATION_LANG_NORWEGIAN:
                    return 26;
                case TranslateCharSet.PPTRANSLATION_LANG_POLISH:
                    return 27;
                case TranslateCharSet.PPTRANSLATION_LANG_PORTUGUESE:
                    return 28;
                case TranslateCharSet.PPTRANSLATION_LANG_ROMANIAN:
                    return 29;
                case TranslateCharSet.PPTRANSLATION_LANG_RUSSIAN:
                    return 30;
                case TranslateCharSet.PPTRANSLATION_LANG_SERBIAN:
                    return 31;
                case TranslateCharSet.PPTRANSLATION_LANG_SLOVAK:
                    return 32;
                case TranslateCharSet.PPTRANSLATION_LANG_SPANISH:
                    return 33;
                case TranslateCharSet.PPTRANSLATION_LANG_SWAHILI:
                    return 34;
                case TranslateCharSet.PPTRANSLATION_LANG_SWEDISH:
                    return 35;
                case TranslateCharSet.PPTRANSLATION_LANG_TURKISH:
                    return 36;
                case TranslateCharSet.PPTRANSLATION_LANG_VIETNAMESE:
                    return 37;
                case TranslateCharSet.PPTRANSLATION_LANG_WELSH:
                    return 38;
                default:
                    return -1;
            }
        }
        #endregion

        #region Button Click Event
        private void ClearBtn_Click(object sender, RoutedEventArgs e)
        {
            SrcContentBox.Text = "";
            TraContentBox.Text = "";
        }

        private void SpeakVoiceBtn_Click(object sender, RoutedEventArgs e)
        {
            SpeakText(false);
        }

        private void SpeakSrcVoiceBtn_Click(object sender, RoutedEventArgs e)
        {
            SpeakText(true);
        }

        /// <summary>
        /// Uses the Windows Forms clipboard. Any exception from setting the text is logged instead
        /// of reaching the caller.
        /// </summary>
        private void CopySrcContentBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((SrcContentBox.Text != null) && (SrcContentBox.Text.Length > 0))
                    System.Windows.Forms.Clipboard.SetText(SrcContentBox.Text);
            }
            catch (Exception oErr)
            {
                GetSystem().WriteLog("GoogleTranslateDlg", LOG_LEVEL.ERROR, oErr.Message);
            }
        }

        private void CopyTraContentBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((TraContentBox.Text != null) && (TraContentBox.Text.Length > 0))
                    System.Windows.Forms.Clipboard.SetText(TraContentBox.Text);
            }
            catch (Exception oErr)
            {
                GetSystem().WriteLog("GoogleTranslateDlg", LOG_LEVEL.ERROR, oErr.Message);
            }
        }
        #endregion

        #region ListBox & TextBox Event
        private void SrcContentBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                mCheckDataTimer.Stop();

                TextBox oSrcMapList = (TextBox)sender;
                if (oSrcMapList.Text.Length == 0)
                {
                    SrcContentBox.Clear();
                    TraContentBox.Clear();

                    CopyRight.Text = "";
                }
                else
                {
                    mCheckDataTimer.Start();
                }
            }
            catch (Exception oErr)
            {
                Console.Write(oErr.Message);
            }
        }

        /// <summary>
        /// The first event is skipped. If CheckToolsLanguage selected nothing, for example because
        /// no card was being edited, the user's first choice is the one skipped.
        /// </summary>
        private void TranLangList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (mIsDestFirst)
            {
                mIsDestFirst = false;
            }
            else if (TranLangList.SelectedIndex >= 0)
            {
                if (TranLangList.SelectedItem is GoogleCharSet)
                {
                    GoogleCharSet oCharSet = (GoogleCharSet)TranLangList.SelectedItem;

                    int nNewTranslateLang = (int)oCharSet.ID;
                    // Translates again only when the id really changes. The speak button is
                    // updated either way.
                    if (nNewTranslateLang != mTranslateLang)
                    {
                        mTranslateLang = nNewTranslateLang;
                        RunTranslate();
                    }

                    int nTTS = CharSetToPPOnlineTTS(oCharSet);
                    if (nTTS != -1)
                        SpeakVoiceBtn.IsEnabled = true;
                    else
                        SpeakVoiceBtn.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Same first-event rule as the target list. The text direction is set both ways here, and
        /// RunTranslate runs only when the converted id differs.
        /// </summary>
        private void SrcLangList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (mIsSrcFirst)
            {
                mIsSrcFirst = false;
            }
            else if (SrcLangList.SelectedIndex >= 0)
            {
                if (SrcLangList.SelectedItem is WSCharSet)
                {
                    WSCharSet oCharSet = (WSCharSet)SrcLangList.SelectedItem;
                    if (oCharSet.uID == WRECOG_CharSet.PP_CHARSET_ARABIC)
                        SrcContentBox.FlowDirection = FlowDirection.RightToLeft;
                    else
                        SrcContentBox.FlowDirection = FlowDirection.LeftToRight;

                    // Choosing another charset that converts to the same id, for example Hong Kong
                    // after Taiwan, does not translate again.
                    int nNewLangSrc = CharSetToGoogleCharSet(oCharSet.uID);
                    if (nNewLangSrc != mLangSource)
                    {
                        mLangSource = nNewLangSrc;
                        RunTranslate();
                    }

                    int nTTS = CharSetToPPOnlineTTS(oCharSet);
                    if (nTTS != -1)
                        SpeakSrcVoiceBtn.IsEnabled = true;
                    else
                        SpeakSrcVoiceBtn.IsEnabled = false;
                }
            }
        }
        #endregion

        #region Action Functions

        /// <summary>
        /// When a run is still busy, the timer is restarted so the request is tried again on a
        /// later Tick instead of being dropped. Otherwise it copies the source text and starts a
        /// new worker. Empty text, or text that is exactly "\r\n", starts nothing and leaves the
        /// target as it is.
        /// </summary>
        private void RunTranslate()
        {
            if ((mBackgroundWorker != null) && mBackgroundWorker.IsBusy)
            {
                mCheckDataTimer.Start();
                return;
            }

            // Copied on the UI thread because DoWork reads only this field.
            mBufferLasttime = SrcContentBox.Text;

            // Example: a text of only "\r\n" is skipped, but "\r\n\r\n" or "Name: \r\n" is
            // translated.
            if ((mBufferLasttime.Length > 0) &&
                (mBufferLasttime.CompareTo("\r\n") != 0))
            {
                try
                {
                    // Any speech still playing is stopped before the text it may belong to is
                    // replaced.
                    PPOnlineTTS.PPOnlineTTS_StopSpeak();
                }
                catch (Exception oErr)
                {
                    GetSystem().WriteLog("GoogleTranslateDlg", LOG_LEVEL.ERROR, oErr.Message);
                }

                this.Cursor = Cursors.Wait;
                gWaitPanel.Visibility = Visibility.Visible;

                // A new worker each run means the handlers are attached once to each instance and
                // never pile up on one worker.
                mBackgroundWorker = new BackgroundWorker();
                mBackgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
                mBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
                mBackgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// isSrc chooses which box and which list to use. Current speech is stopped, the UI thread
        /// then pauses for 500 ms, and the new text is sent for speaking. Only the target path
        /// tests for -1, because the WSCharSet overload never returns it.
        /// </summary>
        private void SpeakText(bool isSrc=true)
        {
            if (isSrc)
            {
                if ((SrcContentBox.Text != null) && (SrcContentBox.Text.Length > 0))
                {
                    if (SrcLangList.SelectedIndex >= 0)
                    {
                        if (SrcLangList.SelectedItem is WSCharSet)
                        {
                            WSCharSet oCharSet = (WSCharSet)SrcLangList.SelectedItem;

                            int nLang = CharSetToPPOnlineTTS(oCharSet);
                            try
                            {
                                PPOnlineTTS.PPOnlineTTS_StopSpeak();
                                Thread.Sleep(500);
                                PPOnlineTTS.PPOnlineTTS_SpeakText(nLang, SrcContentBox.Text);

                            }
                            catch (Exception oErr)
                            {
                                GetSystem().WriteLog("GoogleTranslateDlg", LOG_LEVEL.ERROR, oErr.Message);
                            }
                        }
                    }   
                }  
            }
            else
            {
                if ((TraContentBox.Text != null) && (TraContentBox.Text.Length > 0))
                {
                    if (TranLangList.SelectedIndex >= 0)
                    {
                        if (TranLangList.SelectedItem is GoogleCharSet)
                        {
                            GoogleCharSet oCharSet = (GoogleCharSet)TranLangList.SelectedItem;

                            int nLang = CharSetToPPOnlineTTS(oCharSet);
                            if (nLang != -1)
                            {
                                try
                                {
                                    PPOnlineTTS.PPOnlineTTS_StopSpeak();
                                    Thread.Sleep(500);
                                    PPOnlineTTS.PPOnlineTTS_SpeakText(nLang, TraContentBox.Text);
                                }
                                catch (Exception oErr)
                                {
                                    GetSystem().WriteLog("GoogleTranslateDlg", LOG_LEVEL.ERROR, oErr.Message);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// While a translation is still running, the timer keeps going and checks again every 2
        /// seconds. Once the worker is idle, the timer is stopped before RunTranslate, so one pause
        /// leads to only one run.
        /// </summary>
        private void TimerTextChangeTranslateTick(object sender, EventArgs e)
        {
            if ((mBackgroundWorker == null) || !mBackgroundWorker.IsBusy)
            {
                mCheckDataTimer.Stop();
                RunTranslate();
            }
        }
        #endregion

    }

    #endregion
}
