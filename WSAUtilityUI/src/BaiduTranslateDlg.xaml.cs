/*
 * Runs a dialog that translates the text of the card being edited through BaiduTranslation and
 * shows the result beside the source. Window_Loaded fills both language lists, picks source and
 * target from the card's recognition language and the UI language, writes the card fields into
 * SrcContentBox and starts a first translation. Later edits restart a two-second DispatcherTimer,
 * and language changes call RunTranslate directly. RunTranslate copies the source text into
 * mBufferLasttime and hands it to a BackgroundWorker: DoWork fills mResult and
 * mTranslationErrorCode off the UI thread, and RunWorkerCompleted shows the text or messages back
 * on the UI thread. mIsTranslate and the worker's IsBusy keep translations to one at a time.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using WSBSystem;

namespace WSAUtilityUI
{
    /// <summary>
    /// BaiduTranslateDlg.xaml 的互動邏輯
    /// </summary>
    public partial class BaiduTranslateDlg : System.Windows.Window
    {
        #region Language Support
        private MLG_WSAUTILITYUI m_Mlg = new MLG_WSAUTILITYUI();
        public MLG_WSAUTILITYUI Text { get { return m_Mlg; } }
        /// <summary>
        /// Looks up a dialog string by the enum member's name in m_Mlg, so each enum name has to
        /// match a key of that table.
        /// </summary>
        public string GetString(MLG_WSAUTILITYUI.strID sID)
        {
            return Text[sID.ToString()];
        }
        /// <summary>
        /// Fetches a language display name by numeric id from the WSBTRANSLATELANGUAGE.MLG table.
        /// Literal backslash-r-backslash-n pairs in the stored text become real line breaks, an
        /// empty lookup falls back to the enum member's name, and with no system object the result
        /// is an empty string.
        /// </summary>
        public static string GetString(MLG_WSBTRANSLATELANGUAGE.strID sID)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                string s = WSBSystem.WSSystem.GetSystem().GetUIString("WSBTRANSLATELANGUAGE.MLG", (int)sID);
                WSBUtility.WSUtility.ReplaceString("\\r\\n", "\r\n", ref s);
                if (!String.IsNullOrEmpty(s))
                    return s;
                else
                    return sID.ToString();
            }
            return "";

        }

        #endregion
        #region Process MultiThread Variable
        /// <summary>
        /// Created anew each time RunTranslate starts work and null until then; its IsBusy gates
        /// new runs and the closing of the window.
        /// </summary>
        private System.ComponentModel.BackgroundWorker mBackgroundWorker = null;
        /// <summary>
        /// Copy of SrcContentBox.Text taken on the UI thread in RunTranslate; DoWork translates
        /// this copy, so the worker thread never reads the TextBox.
        /// </summary>
        string mBufferLasttime = "";
        string mResult = "";
        /// <summary>
        /// True from RunTranslate until RunWorkerCompleted. While it is set, timer ticks start
        /// nothing and leave the timer running, so it fires again two seconds later.
        /// </summary>
        bool mIsTranslate = false;
        bool mTranslateNotSupport = true;
        /// <summary>
        /// mLangSource and mTranslateLang hold BaiduTranslation.LangList values cast to int; DoWork
        /// passes both to Translate and skips the call when they are equal.
        /// </summary>
        int mLangSource = (int)BaiduTranslation.LangList.BAIDU_ZH;
        int mUILangId = (int)BaiduTranslation.LangList.BAIDU_ZH;
        int mTranslateLang = (int)BaiduTranslation.LangList.BAIDU_ZH;
        /// <summary>
        /// Native buffer written by Translate and read with PtrToStringUni; after a successful
        /// non-empty result the completed handler frees it with FreeText and sets it back to zero.
        /// </summary>
        IntPtr mTranslateResult = IntPtr.Zero;
        IntPtr mTranslateCopyRight = IntPtr.Zero;
        BaiduTranslation mTranslation = new BaiduTranslation();
        /// <summary>
        /// Each flag swallows the first SelectionChanged of its list, normally the one raised when
        /// CheckToolsLanguage sets SelectedIndex during loading, so that selection is not handled
        /// as a user choice. If loading selects nothing, the user's first pick is the one ignored.
        /// </summary>
        bool mIsSrcFirst = true;
        bool mIsDestFirst = true;
        bool mIsTextFirst = true;
        private System.Windows.Threading.DispatcherTimer mCheckDataTimer = null;
        private String mCopyRightString = "翻译内容来自百度.";
        /// <summary>
        /// -1 while running or after an exception from Translate, 0 on success or when no call was
        /// needed, otherwise the code Translate returned.
        /// </summary>
        private int mTranslationErrorCode;
        #endregion

        public BaiduTranslateDlg()
        {
            InitializeComponent();
        }

        #region 初始化下拉式選單
        private WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }

        /// <summary>
        /// Fills both combo boxes with the same BaiduCharSet objects, so an item in SrcLangList and
        /// the one at the same index in TranLangList are the same instance.
        /// </summary>
        void InitLanguageSetting()
        {
            SrcLangList.Items.Clear();
            WSBSystem.TranslateCharSet[] mCharSetList = null;

            // mCharSetList and mBIDList are parallel: entry i of one belongs with entry i of the
            // other, and the loop runs to mBIDList.Length, so a language has to be added to both
            // arrays at the same index.
            mCharSetList = new WSBSystem.TranslateCharSet[] { WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_CHINESE_SIMPLIFIED, WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_ENGLISH, WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_JAPANESE,
                WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_KOREAN, WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_GERMAN, WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_RUSSIAN, WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_FRENCH, WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_PORTUGUESE,
                WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_THAI, WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_SPANISH, WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_ITALIAN, WSBSystem.TranslateCharSet.PPTRANSLATION_LANG_ARABIC };

            WSBSystem.BaiduTranslation.LangList[] mBIDList = new WSBSystem.BaiduTranslation.LangList[]
            { WSBSystem.BaiduTranslation.LangList.BAIDU_ZH, WSBSystem.BaiduTranslation.LangList.BAIDU_EN, WSBSystem.BaiduTranslation.LangList.BAIDU_JP, WSBSystem.BaiduTranslation.LangList.BAIDU_KOR,
              WSBSystem.BaiduTranslation.LangList.BAIDU_DE, WSBSystem.BaiduTranslation.LangList.BAIDU_RU, WSBSystem.BaiduTranslation.LangList.BAIDU_FRA, WSBSystem.BaiduTranslation.LangList.BAIDU_PT,
              WSBSystem.BaiduTranslation.LangList.BAIDU_TH, WSBSystem.BaiduTranslation.LangList.BAIDU_SPA, WSBSystem.BaiduTranslation.LangList.BAIDU_IT, WSBSystem.BaiduTranslation.LangList.BAIDU_ARA };

            WSBSystem.BaiduCharSet py = null;
            for (int i = 0; i < mBIDList.Length; i++)
            {
                // The display name is found by turning the TranslateCharSet member name into a
                // MLG_WSBTRANSLATELANGUAGE id.
                py = new WSBSystem.BaiduCharSet(mCharSetList[i], mBIDList[i], GetString(MLG_WSBTRANSLATELANGUAGE.GetIDByString(mCharSetList[i].ToString())));
                TranLangList.Items.Add(py);
                SrcLangList.Items.Add(py);
            }
        }
        #endregion
        #region 初始化來源文字
        /// <summary>
        /// Turns the card in TempEditCard into source text with one "label: value" line per
        /// non-empty value, in the order name, company, department, position, addresses. Text is
        /// appended, so anything already in the box stays in front.
        /// </summary>
        void InitSrcContentBoxText()
        {
            MiriVio.WSCard card = WSBSystem.WSSystem.GetSystem().GetGlobalObj().TempEditCard;

            if (card != null)
            {
                // bNoData is reset for each category and cleared as soon as that category has one
                // non-empty value.
                bool bNoData = true;
                string szCategory = "";
                //姓名
                if (card.Name !=null && card.Name.Count > 0)
                {
                    bNoData = true;

                    szCategory = GetSystem().GetDisplayCard().CateName (MiriVio.WCFieldCateID.Name).ToString ()+ ": ";
                    for (int i = 0; i < card.Name.Count; i++)
                    {
                        if (card.Name[i].Name.Length > 0)
                        {
                            bNoData = false;
                            SrcContentBox.Text += szCategory + card.Name[i].Name + "\r\n";
                        }
                    }

                    // A category whose values are all empty still gets one line holding just its
                    // label.
                    if (bNoData)
                    {
                        SrcContentBox.Text += szCategory + "\r\n";
                    }
                }


                //公司
                if (card.Organization != null && card.Organization.Count > 0)
                {
                    bNoData = true;
                    szCategory = GetSystem().GetDisplayCard().CateName (MiriVio.WCFieldCateID.Company).ToString ()+ ": ";
                   
                    // Companies, departments and positions each scan every organization, so a card
                    // with two organizations lists both companies before either department.
                    for (int i = 0; i < card.Organization.Count; i++)
                    {
                        if (card.Organization[i].Company.Length > 0)
                        {
                            bNoData = false;
                            SrcContentBox.Text += szCategory + card.Organization[i].Company + "\r\n";
                        }
                    }

                    if (bNoData)
                    {
                        SrcContentBox.Text += szCategory + "\r\n";
                    }
                    //部門
                    bNoData = true;
                    szCategory = GetSystem().GetDisplayCard().CateName (MiriVio.WCFieldCateID.Department).ToString ()+ ": ";
                    for (int i = 0; i < card.Organization.Count; i++)
                    {
                        if (card.Organization[i].Department.Length > 0)
                        {
                            bNoData = false;
                            SrcContentBox.Text += szCategory + card.Organization[i].Department + "\r\n";
                        }
                    }

                    if (bNoData)
                    {
                        SrcContentBox.Text += szCategory + "\r\n";
                    }

                    //職業
                    bNoData = true;
                    szCategory = GetSystem().GetDisplayCard().CateName (MiriVio.WCFieldCateID.Position).ToString ()+ ": ";
                    for (int i = 0; i < card.Organization.Count; i++)
                    {
                        if (card.Organization[i].Position.Length > 0)
                        {
                            bNoData = false;
                            SrcContentBox.Text += szCategory + card.Organization[i].Position + "\r\n";
                        }
                    }

                    if (bNoData)
                    {
                        SrcContentBox.Text += szCategory + "\r\n";
                    }
                }


                //地址
                bNoData = true;
                if (card.Address != null && card.Address.Count > 0)
                {
                    // The three address labels are built once before the loop rather than for each
                    // address.
                    string szHomeAddress = GetSystem().GetDisplayCard().CateName(MiriVio.WCFieldCateID.Home_Address).ToString() + ": ";
                    string szCompAddress = GetSystem().GetDisplayCard().CateName(MiriVio.WCFieldCateID.Office_Address).ToString() + ": ";
                    string szOtherAddress = GetSystem().GetDisplayCard().CateName(MiriVio.WCFieldCateID.Other_Address).ToString() + ": ";
                    string szCategoryName = "";
                    for (int i = 0; i < card.Address.Count; i++)
                    {
                        // An address whose CateID is none of the three kinds keeps the label of
                        // the address before it, or no label if it is the first.
                        switch (card.Address[i].CateID)
                        {
                            case MiriVio.WCFieldCateID.Home_Address:
                                szCategoryName = szHomeAddress;
                                break;
                            case MiriVio.WCFieldCateID.Office_Address:
                                szCategoryName = szCompAddress;
                                break;
                            case MiriVio.WCFieldCateID.Other_Address:
                                szCategoryName = szOtherAddress;
                                break;
                        }

                        SrcContentBox.Text += szCategoryName + card.Address[i].ToOutput + "\r\n";
                    }
                }
            }

            // The handler is attached only after the initial text is built, so filling the box
            // above does not start the timer; Window_Loaded translates this text directly instead.
            // It is attached even when there is no card.
            SrcContentBox.TextChanged += new TextChangedEventHandler(SrcContentBox_TextChanged);
        }
        #endregion
        #region 根據系統語言與載入圖文的語文，初始化語言來源與目標
        /// <summary>
        /// Chooses the selected item of both lists. Source: the card's front recognition language
        /// if the list has it, else the UI-language default, else Simplified Chinese. Target: the
        /// UI-language default, else Simplified Chinese. For example, a card recognized as Japanese
        /// in an English UI gets BAIDU_JP as source and BAIDU_EN as target. With no card nothing is
        /// selected.
        /// </summary>
        void CheckToolsLanguage()
        {
            MiriVio.WSCard card = WSBSystem.WSSystem.GetSystem().GetGlobalObj().TempEditCard;

            if (card != null)
            {
                // CharSetToBaiduCharSet maps any unlisted set, PP_NULL included, to BAIDU_ZH, so
                // mLangSource is never negative here.
                mLangSource = CharSetToBaiduCharSet(card.FrontRecogCharSet);

                bool bFind = false;
                //Source Language
                if (card.FrontRecogCharSet != MiriVio.WRECOG_CharSet.PP_NULL)
                {
                    // mTranslateLang is used only as the search key here; the destination block
                    // below overwrites it.
                    mTranslateLang = CharSetToBaiduCharSet(card.FrontRecogCharSet);
                    WSBSystem.BaiduCharSet py;

                    int cIndex = 0;
                    for (; cIndex < SrcLangList.Items.Count; cIndex++)
                    {
                        if (SrcLangList.Items[cIndex] is WSBSystem.BaiduCharSet)
                        {
                            py = (WSBSystem.BaiduCharSet)SrcLangList.Items[cIndex];
                            if (py.BID == (WSBSystem.BaiduTranslation.LangList)mTranslateLang)
                            {
                                SrcLangList.SelectedIndex = cIndex;
                                bFind = true;
                                break;
                            }
                        }
                    }
                }
                //What if we cannot find the word that recognized in the translation set
                if (bFind == false)
                {
                    // The recognized language is missing from the list, so the source falls back
                    // to the language matching the UI.
                    mLangSource = GetDefaultCharSetWithUILanguage();

                    WSBSystem.BaiduCharSet py;

                    if (SrcLangList.Items.Count > 0)
                    {
                        //Find out where is the src language in the ui language set
                        for (int cIndex = 0; cIndex < SrcLangList.Items.Count; cIndex++)
                        {
                            if (SrcLangList.Items[cIndex] is WSBSystem.BaiduCharSet)
                            {
                                py = (WSBSystem.BaiduCharSet)SrcLangList.Items[cIndex];
                                if (py.BID == (WSBSystem.BaiduTranslation.LangList)mLangSource)
                                {
                                    SrcLangList.SelectedIndex = cIndex;
                                    bFind = true;
                                    break;
                                }
                            }
                        }
                    }

                    //What if there is no src language in the ui language set?
                    if (bFind == false)
                    {
                        for (int cIndex = 0; cIndex < SrcLangList.Items.Count; cIndex++)
                        {
                            if (SrcLangList.Items[cIndex] is WSBSystem.BaiduCharSet)
                            {
                                py = (WSBSystem.BaiduCharSet)SrcLangList.Items[cIndex];
                                //Default is Simplified Chinese
                                if (py.BID == BaiduTranslation.LangList.BAIDU_ZH)
                                {
                                    SrcLangList.SelectedIndex = cIndex;
                                    bFind = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (SrcLangList.SelectedItem is WSBSystem.BaiduCharSet)
                {

                    WSBSystem.BaiduCharSet py = (WSBSystem.BaiduCharSet)SrcLangList.SelectedItem;
                    // Arabic text is shown right to left; other sources keep the box's current
                    // direction.
                    if (py.BID == BaiduTranslation.LangList.BAIDU_ARA)
                    {
                        SrcContentBox.FlowDirection = FlowDirection.RightToLeft;
                    }
                }

                //Destination Language
                {
                    // The target starts from the UI language; a traditional Chinese UI, for
                    // instance, reaches BAIDU_ZH through the switch default.
                    mTranslateLang = GetDefaultCharSetWithUILanguage();

                    if (TranLangList.Items.Count > 0)
                    {
                        //Default to the system language
                        bFind = false;
                        WSBSystem.BaiduCharSet py;

                        for (int cIndex = 0; cIndex < TranLangList.Items.Count; cIndex++)
                        {
                            if (TranLangList.Items[cIndex] is WSBSystem.BaiduCharSet)
                            {
                                py = (WSBSystem.BaiduCharSet)TranLangList.Items[cIndex];
                                if (py.BID == (WSBSystem.BaiduTranslation.LangList)mTranslateLang)
                                {
                                    TranLangList.SelectedIndex = cIndex;
                                    bFind = true;
                                    break;
                                }
                            }
                        }

                        if (!bFind)
                        {
                            //Default to Simplified Chinese
                            for (int cIndex = 0; cIndex < TranLangList.Items.Count; cIndex++)
                            {
                                if (TranLangList.Items[cIndex] is WSBSystem.BaiduCharSet)
                                {
                                    py = (WSBSystem.BaiduCharSet)SrcLangList.Items[cIndex];
                                    //Default is Simplified Chinese
                                    if (py.BID == BaiduTranslation.LangList.BAIDU_ZH)
                                    {
                                        TranLangList.SelectedIndex = cIndex;
                                        break;
                                    }
                                }
                            }

                            // mTranslateLang is set to BAIDU_ZH so the field agrees with the
                            // fallback item.
                            mTranslateLang = (int)BaiduTranslation.LangList.BAIDU_ZH;
                        }
                    }
                }

                if (TranLangList.SelectedItem is WSBSystem.BaiduCharSet)
                {

                    WSBSystem.BaiduCharSet py = (WSBSystem.BaiduCharSet)TranLangList.SelectedItem;
                    if (py.BID == BaiduTranslation.LangList.BAIDU_ARA)
                    {
                        TraContentBox.FlowDirection = FlowDirection.RightToLeft;
                    }

                }
            }
        }
        #endregion
        #region Background Work
        /// <summary>
        /// Runs on a thread-pool thread, so it reads only fields set before RunWorkerAsync and
        /// touches no controls; results go back through mResult, mTranslationErrorCode and
        /// mTranslateResult.
        /// </summary>
        void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            mIsTranslate = true;
            mResult = "";
            mTranslationErrorCode = -1;

            // Equal source and target, or a negative source, skip the engine with code 0 and an
            // empty result; when the two are equal the completed handler copies the source text
            // into the target box.
            if (mLangSource == mTranslateLang || mLangSource < 0)
            {
                mTranslateNotSupport = true;
                mIsTranslate = false;
                mTranslationErrorCode = 0;
            }
            else
            {
                try
                {
                    // Translate receives both language ids and the text copy and writes the native
                    // result pointer through the ref argument.
                    mTranslationErrorCode = mTranslation.Translate(mLangSource, mTranslateLang, mBufferLasttime, ref mTranslateResult);

                    switch (mTranslationErrorCode)
                    {
                        case 0:
                            // Only code 0 reads the native buffer, as UTF-16; the other codes
                            // leave mResult empty and are reported by the completed handler.
                            mResult = System.Runtime.InteropServices.Marshal.PtrToStringUni(mTranslateResult);
                            break;
                        case (int)BaiduTranslation.errStatus.WR_E_NEEDRESOURCE:
                            break;
                        case (int)BaiduTranslation.errStatus.WR_E_NETWORKFAIL:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception leaves mTranslationErrorCode at -1 and mResult empty, so the
                    // dialog shows nothing new and only the log records it.
                    GetSystem().WriteLog("BaiduTranslateDlg", WSBUtility.LOG_LEVEL.ERROR, ex.Message);
                }
                //Take Care of Mircrocoft Line Feed
                mResult = mResult.Replace("<br>", "");
            }
        }

        void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared first so the next timer tick can start a new run.
            mIsTranslate = false;
            if (mLangSource == mTranslateLang)
            {
                TraContentBox.Text = SrcContentBox.Text;
            }
            //From Baidu Free Translate doesn't supply this engine any more
            if (mTranslationErrorCode == (int)BaiduTranslation.errStatus.WR_E_NOTSUPPORT)
            {
                GetSystem().ShowMessageBox(GetString(MLG_WSAUTILITYUI.strID.PP_TRANSLATE_NOT_SUPPORT), MessageBoxButton.OK, null, MessageBoxImage.Information);
            }
            else
            {
                if (mResult.Length > 0)
                {
                    //error message to process
                    if (mTranslationErrorCode == 0)
                    {
                        try
                        {
                            TraContentBox.Text = mResult;
                            string szCopyRight = System.Runtime.InteropServices.Marshal.PtrToStringUni(mTranslateCopyRight);
                            CopyRight.Text = szCopyRight;
                            // The native buffer is freed only on this success path; both pointers
                            // go back to zero so no later run sees the freed address.
                            mTranslation.FreeText(mTranslateResult);
                            mTranslateResult = IntPtr.Zero;
                            mTranslateCopyRight = IntPtr.Zero;

                            if (mTranslateLang == (int)WSBSystem.BaiduTranslation.LangList.BAIDU_ARA)
                                TraContentBox.FlowDirection = FlowDirection.RightToLeft;
                            else
                                TraContentBox.FlowDirection = FlowDirection.LeftToRight;
                        }
                        catch (Exception ex)
                        {
                            GetSystem().WriteLog("BaiduTranslateDlg", WSBUtility.LOG_LEVEL.ERROR, ex.Message);
                        }
                    }
                }

                if (mTranslationErrorCode == (int)BaiduTranslation.errStatus.WR_E_NETWORKFAIL)
                {
                    GetSystem().ShowMessageBox(GetString(MLG_WSAUTILITYUI.strID.PP_NETWORK_FAIL), MessageBoxButton.OK, null, MessageBoxImage.Information);
                }
            }

            // Runs after any outcome, so the attribution line is filled even after a failure.
            if (String.IsNullOrEmpty(CopyRight.Text))
                CopyRight.Text = mCopyRightString;
            gWaitPanel.Visibility = Visibility.Collapsed;
            this.Cursor = null;

            if (mTranslateLang == (int)WSBSystem.BaiduTranslation.LangList.BAIDU_ARA)
                TraContentBox.FlowDirection = FlowDirection.RightToLeft;
            else
                TraContentBox.FlowDirection = FlowDirection.LeftToRight;
        }
        #endregion
        #region Window function
        /// <summary>
        /// The order matters: the timer must exist before InitSrcContentBoxText attaches the
        /// TextChanged handler that uses it, the lists must be filled before CheckToolsLanguage
        /// selects items, and languages must be chosen before RunTranslate starts the first
        /// translation. mTranslation.Init comes before any Translate call.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (GetSystem() != null)
            {
                switch (GetSystem().GetProduct().UILanguage)
                {
                    case MiriVio.WCUI_CharSet.CHINESE_TC:
                        mCopyRightString = "翻譯內容來自百度.";
                        break;
                    case MiriVio.WCUI_CharSet.CHINESE_SC:
                        mCopyRightString = "翻译内容来自百度.";
                        break;
                    default:
                        mCopyRightString = "Translation from Baidu.";
                        break;
                }
            }
            mTranslation.Init();

            mUILangId = GetCopyRightCharSet();

            // Each edit restarts this timer, so a translation starts two seconds after the last
            // change to the source text.
            mCheckDataTimer = new System.Windows.Threading.DispatcherTimer();
            mCheckDataTimer.Tick += new EventHandler(TimerTextChangeTranslateTick);
            mCheckDataTimer.Interval = new TimeSpan(0, 0, 0, 2);

            InitLanguageSetting();

            CheckToolsLanguage();

            InitSrcContentBoxText();

            RunTranslate();
        }
  
        /// <summary>
        /// While the worker is busy, e.Cancel is inverted, so a close that no earlier handler
        /// cancelled is held back until the translation has completed.
        /// </summary>
        private void MainWnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // If a background operation is in progress... 
            if (mBackgroundWorker != null && mBackgroundWorker.IsBusy)
                // Cancel the close. 
                e.Cancel = !e.Cancel;
        }

        /// <summary>
        /// Stops the timer so no tick runs after closing; Uninit pairs with the Init call in
        /// Window_Loaded.
        /// </summary>
        private void MainWnd_Closed(object sender, EventArgs e)
        {
            if (mCheckDataTimer != null)
                mCheckDataTimer.Stop();
            mTranslation.Uninit();
        }
        #endregion
        #region Helper Function
        /// <summary>
        /// Maps a recognition charset to a Baidu language id: both Portuguese variants give
        /// BAIDU_PT, both Spanish variants BAIDU_SPA, and any set not listed gives BAIDU_ZH.
        /// </summary>
        int CharSetToBaiduCharSet(MiriVio.WRECOG_CharSet aCharSet)
        {
            switch (aCharSet)
            {
                case MiriVio.WRECOG_CharSet.PP_CHARSET_ARABIC:
                    return (int)BaiduTranslation.LangList.BAIDU_ARA;
                case MiriVio.WRECOG_CharSet.PP_CHARSET_GERMAN_GERMANY:
                    return (int)BaiduTranslation.LangList.BAIDU_DE;
                case MiriVio.WRECOG_CharSet.PP_CHARSET_RUSSIAN:
                    return (int)BaiduTranslation.LangList.BAIDU_RU;
                case MiriVio.WRECOG_CharSet.PP_CHARSET_FRENCH_FRANCE:
                    return (int)BaiduTranslation.LangList.BAIDU_FRA;
                case MiriVio.WRECOG_CharSet.PP_CHARSET_KOREAN:
                    return (int)BaiduTranslation.LangList.BAIDU_KOR;
                case MiriVio.WRECOG_CharSet.PP_CHARSET_PORTUGUESE_PORTUGAL:
                case MiriVio.WRECOG_CharSet.PP_CHARSET_PORTUGUESE_BRAZIL:
                    return (int)BaiduTranslation.LangList.BAIDU_PT;
                case MiriVio.WRECOG_CharSet.PP_CHARSET_JAPANESE:
                    return (int)BaiduTranslation.LangList.BAIDU_JP;
                case MiriVio.WRECOG_CharSet.PP_CHARSET_SPANISH_SPAIN:
                case MiriVio.WRECOG_CharSet.PP_CHARSET_SPANISH_MEXICO:
                    return (int)BaiduTranslation.LangList.BAIDU_SPA;
                case MiriVio.WRECOG_CharSet.PP_CHARSET_ITALIAN_ITALY:
                    return (int)BaiduTranslation.LangList.BAIDU_IT;
                case MiriVio.WRECOG_CharSet.PP_CHARSET_ENGLISH_USA:
                    return (int)BaiduTranslation.LangList.BAIDU_EN;
                case MiriVio.WRECOG_CharSet.PP_CHARSET_CHINESE_PRC:
                    return (int)BaiduTranslation.LangList.BAIDU_ZH;
            }
            return (int)BaiduTranslation.LangList.BAIDU_ZH;
        }

        /// <summary>
        /// Maps the UI language to a small integer, with 1 for every language not listed; the
        /// result is stored in mUILangId.
        /// </summary>
        int GetCopyRightCharSet()
        {

            switch (GetSystem().GetProduct().UILanguage)
            {
                case MiriVio.WCUI_CharSet.CHINESE_TC:
                    return 3;
                case MiriVio.WCUI_CharSet.CHINESE_SC:
                    return 2;
                case MiriVio.WCUI_CharSet.KOREAN:
                    return 5;
                case MiriVio.WCUI_CharSet.JAPANESE:
                    return 4;
            }

            return 1;
        }

        /// <summary>
        /// Maps the UI language to a Baidu language id; both Portuguese variants give BAIDU_PT, and
        /// any language not listed, traditional Chinese included, gives BAIDU_ZH.
        /// </summary>
        int GetDefaultCharSetWithUILanguage()
        {
            switch (GetSystem().GetProduct().UILanguage)
            {
                case MiriVio.WCUI_CharSet.CHINESE_SC:
                    return (int)BaiduTranslation.LangList.BAIDU_ZH;
                case MiriVio.WCUI_CharSet.ENGLISH:
                    return (int)BaiduTranslation.LangList.BAIDU_EN;
                case MiriVio.WCUI_CharSet.KOREAN:
                    return (int)BaiduTranslation.LangList.BAIDU_KOR;
                case MiriVio.WCUI_CharSet.JAPANESE:
                    return (int)BaiduTranslation.LangList.BAIDU_JP;
                case MiriVio.WCUI_CharSet.FRENCH:
                    return (int)BaiduTranslation.LangList.BAIDU_FRA;
                case MiriVio.WCUI_CharSet.GERMAN:
                    return (int)BaiduTranslation.LangList.BAIDU_DE;
                case MiriVio.WCUI_CharSet.ITALIAN:
                    return (int)BaiduTranslation.LangList.BAIDU_IT;
                case MiriVio.WCUI_CharSet.SPANISH:
                    return (int)BaiduTranslation.LangList.BAIDU_SPA;
                case MiriVio.WCUI_CharSet.PORTUGUESE_BZ:
                case MiriVio.WCUI_CharSet.PORTUGUESE:
                    return (int)BaiduTranslation.LangList.BAIDU_PT;
                case MiriVio.WCUI_CharSet.RUSSIAN:
                    return (int)BaiduTranslation.LangList.BAIDU_RU;
                case MiriVio.WCUI_CharSet.ARABIC:
                    return (int)BaiduTranslation.LangList.BAIDU_ARA;
                default:
                    return (int)BaiduTranslation.LangList.BAIDU_ZH;
            }
        }
        #endregion

        #region Message
        private void ClearBtn_Click(object sender, RoutedEventArgs e)
        {
            this.SrcContentBox.Text = "";
            this.TraContentBox.Text = "";
        }
        /// <summary>
        /// Empty text is not copied; failures of the Windows Forms clipboard, such as a clipboard
        /// held by another program, are logged.
        /// </summary>
        private void CopySrcContentBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.SrcContentBox.Text != null && this.SrcContentBox.Text.Length > 0)
                    System.Windows.Forms.Clipboard.SetText(this.SrcContentBox.Text);
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog("BaiduTranslateDlg", WSBUtility.LOG_LEVEL.ERROR, ex.Message);
            }
        }

        private void CopyTraContentBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.TraContentBox.Text != null && this.TraContentBox.Text.Length > 0)
                    System.Windows.Forms.Clipboard.SetText(this.TraContentBox.Text);
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog("BaiduTranslateDlg", WSBUtility.LOG_LEVEL.ERROR, ex.Message);
            }
        }
        #endregion
        #region Control Event
        /// <summary>
        /// Debounces edits: each change stops and restarts the two-second timer. An emptied box
        /// clears the target and the attribution and leaves the timer stopped, so no translation
        /// follows. Exceptions go to the console only.
        /// </summary>
        private void SrcContentBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                mCheckDataTimer.Stop();
                System.Windows.Controls.TextBox tb = (System.Windows.Controls.TextBox)sender;
                if (tb.Text.Length == 0)
                {
                    
                    SrcContentBox.Clear();
                    TraContentBox.Clear();
                    CopyRight.Text = "";
                    return;
                }
                mCheckDataTimer.Start();
            }
            catch (Exception ee)
            {
                System.Console.Write(ee.Message);
            }
            finally
            {

            }
        }

        /// <summary>
        /// A new target language translates at once; the same language does nothing. The target box
        /// direction is set in the completed handler, not here.
        /// </summary>
        private void TranLangList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (mIsDestFirst)
            {
                mIsDestFirst = false;
                return;
            }

            if (TranLangList.SelectedIndex < 0)
                return;

            if (TranLangList.SelectedItem is WSBSystem.BaiduCharSet)
            {
                WSBSystem.BaiduCharSet py = (WSBSystem.BaiduCharSet)TranLangList.SelectedItem;
                int lang = (int)py.BID;
                if (lang == mTranslateLang)
                    return;

                mTranslateLang = lang;
                RunTranslate();
            }
        }

        /// <summary>
        /// A new source language sets the source box direction, right to left only for Arabic, and
        /// translates at once; the same language does nothing.
        /// </summary>
        private void SrcLangList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (mIsSrcFirst)
            {
                mIsSrcFirst = false;
                return;
            }

            if (SrcLangList.SelectedIndex < 0)
                return;

            if (SrcLangList.SelectedItem is WSBSystem.BaiduCharSet)
            {
                WSBSystem.BaiduCharSet py = (WSBSystem.BaiduCharSet)SrcLangList.SelectedItem;
                int lang = (int)py.BID;
                if (lang == mLangSource)
                    return;

                if (py.BID == BaiduTranslation.LangList.BAIDU_ARA)
                    SrcContentBox.FlowDirection = FlowDirection.RightToLeft;
                else
                    SrcContentBox.FlowDirection = FlowDirection.LeftToRight;

                mLangSource = lang;
                RunTranslate();
            }
        }
        /// <summary>
        /// Starts one background translation of the current source text. If a worker is still
        /// running it restarts the timer, so the request is retried two seconds later instead of
        /// being dropped. Text that is empty or exactly "\r\n" starts nothing.
        /// </summary>
        void RunTranslate()
        {
            if (mBackgroundWorker != null && mBackgroundWorker.IsBusy)
            {
                mCheckDataTimer.Start();
                return;
            }
            mBufferLasttime = SrcContentBox.Text;
            if (mBufferLasttime.Length > 0 && mBufferLasttime.CompareTo("\r\n") != 0)
            {
                this.Cursor = Cursors.Wait;
                gWaitPanel.Visibility = Visibility.Visible;
                // A fresh worker per run, so each one has its handlers attached exactly once.
                mBackgroundWorker = new System.ComponentModel.BackgroundWorker();
                mBackgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
                mBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
                // Set here on the UI thread and not only in DoWork, so a timer tick arriving
                // before the worker starts already sees it.
                mIsTranslate = true;
                mBackgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Fires two seconds after the last edit; while a translation is pending it does nothing
        /// and keeps ticking until the run has completed.
        /// </summary>
        void TimerTextChangeTranslateTick(object sender, EventArgs e)
        {
            // Code to be executed
            if (!mIsTranslate)
            {
                //Stop it to remember we have excuted a translation operation.
                mCheckDataTimer.Stop();
                RunTranslate();
            }
        }
        #endregion
    }
}
