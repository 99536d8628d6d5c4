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
        private MLG_WSAUTILITYUI m_Mlg = new MLG_WSAUTILITYUI();

        private BackgroundWorker mBackgroundWorker = null;

        private String mBufferLasttime = "who are you?";
        private String mResult = "";

        private bool mIsTranslate = true;
        private bool mTranslateNotSupport = true;

        int mTranslationErrorCode;
        int mLangSource = (int)WSBSystem.TranslateCharSet.ZH_TW;
        int mUILangId = 1;
        int mTranslateLang = (int)WSBSystem.TranslateCharSet.EN;
        IntPtr mTranslateResult = IntPtr.Zero;
        IntPtr mTranslateCopyRight = IntPtr.Zero;

        WSBSystem.GoogleTranslation mTranslation = new WSBSystem.GoogleTranslation();

        bool mIsSrcFirst = true;
        bool mIsDestFirst = true;
        bool mIsTextFirst = true;

        DispatcherTimer mCheckDataTimer = null;
        #endregion
        #region 公開區方法
        public MLG_WSAUTILITYUI Text
        {
            get { return m_Mlg; }
        }

        public String GetString(MLG_WSAUTILITYUI.strID sID)
        {
            return Text[sID.ToString()];
        }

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
        public GoogleTranslateDlg()
        {
            InitializeComponent();
        }

        void InitLanguageSetting()
        {
            int index;

            SrcLangList.Items.Clear();
            if (GetSystem().GetKernelSet(false) != null)
            {
                for (index = 0; index < GetSystem().GetKernelSet(false).LangCount; ++index)
                    SrcLangList.Items.Add(GetSystem().GetKernelSet(false)[index]);
            }

            TranslateCharSet[] anType = null;
            anType = new TranslateCharSet[]
                {
                    TranslateCharSet.AF,
                    TranslateCharSet.SQ,
                    TranslateCharSet.AR,
                    TranslateCharSet.BE,
                    TranslateCharSet.BG,
                    TranslateCharSet.CA,
                    TranslateCharSet.ZH_CN,
                    TranslateCharSet.ZH_TW,
                    TranslateCharSet.HR,
                    TranslateCharSet.CS,
                    TranslateCharSet.DA,
                    TranslateCharSet.NL,
                    TranslateCharSet.EN,
                    TranslateCharSet.ET,
                    TranslateCharSet.TL,
                    TranslateCharSet.FI,
                    TranslateCharSet.FR,
                    TranslateCharSet.GL,
                    TranslateCharSet.DE,
                    TranslateCharSet.EL,
                    TranslateCharSet.HE,
                    TranslateCharSet.HI,
                    TranslateCharSet.HU,
                    TranslateCharSet.IS,
                    TranslateCharSet.ID,
                    TranslateCharSet.GA,
                    TranslateCharSet.IT,
                    TranslateCharSet.JA,
                    TranslateCharSet.KO,
                    TranslateCharSet.LV,
                    TranslateCharSet.LT,
                    TranslateCharSet.MK,
                    TranslateCharSet.MS,
                    TranslateCharSet.MT,
                    TranslateCharSet.NO,
                    TranslateCharSet.FA,
                    TranslateCharSet.PL,
                    TranslateCharSet.PT,
                    TranslateCharSet.RO,
                    TranslateCharSet.RU,
                    TranslateCharSet.SR,
                    TranslateCharSet.SK,
                    TranslateCharSet.SL,
                    TranslateCharSet.ES,
                    TranslateCharSet.SW,
                    TranslateCharSet.SV,
                    TranslateCharSet.TH,
                    TranslateCharSet.TR,
                    TranslateCharSet.UK,
                    TranslateCharSet.VI,
                    TranslateCharSet.CY,
                    TranslateCharSet.YI,
                    TranslateCharSet.AM,
                    TranslateCharSet.HY,
                    TranslateCharSet.AZ,
                    TranslateCharSet.BN,
                    TranslateCharSet.BS,
                    TranslateCharSet.KA,
                    TranslateCharSet.GU,
                    TranslateCharSet.HT,
                    TranslateCharSet.KN,
                    TranslateCharSet.KK,
                    TranslateCharSet.KM,
                    TranslateCharSet.LO,
                    TranslateCharSet.ML,
                    TranslateCharSet.MR,
                    TranslateCharSet.MN,
                    TranslateCharSet.NE,
                    TranslateCharSet.PA,
                    TranslateCharSet.TA,
                    TranslateCharSet.TE,
                    TranslateCharSet.UR
                };

            GoogleCharSet oOneItem = null;
            foreach (TranslateCharSet aType in anType)
            {
                oOneItem = new GoogleCharSet(aType, GetString(MLG_WSBTRANSLATELANGUAGE.GetIDByString(aType.ToString())));
                TranLangList.Items.Add(oOneItem);
            }
        }

        void InitTranslateEngine()
        {
        }
        private void InitSrcContentBoxText()
        {
            int i;
            
            WSCard oTempEditCard = WSBSystem.WSSystem.GetSystem().GetGlobalObj().TempEditCard;
            
            if(oTempEditCard != null)
            {
                bool bFlag= true; //未支援時 欄位要顯示

                //添加Name
                if (oTempEditCard.Name != null && oTempEditCard.Name.Count > 0)
                {
                    bFlag = true; //未支援時 欄位要顯示
                    String sUTF16Text = GetSystem().GetDisplayCard().CateName(WCFieldCateID.EN_NAME) + ": ";

                    for (i = 0; i < oTempEditCard.Name.Count;++i )
                    {
                        if (oTempEditCard.Name[i].Name.Length > 0)
                        {
                            bFlag = false; //有支援時 欄位不能顯示
                            SrcContentBox.Text += sUTF16Text + oTempEditCard.Name[i].Name + "\r\n";
                        }
                    }

                    if (bFlag) //至少要有一個欄位可以顯示出空白的欄位
                    {
                        SrcContentBox.Text += sUTF16Text + "\r\n";
                    }
                }
                //添加Org
                if (oTempEditCard.Organization != null && oTempEditCard.Organization.Count > 0)
                {
                    bFlag = true;
                    String sUTF16Text = GetSystem().GetDisplayCard().CateName(WCFieldCateID.EN_ORG) + ": ";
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
                    sUTF16Text = GetSystem().GetDisplayCard().CateName(WCFieldCateID.EN_DEPARTMENT) + ": ";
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
                    sUTF16Text = GetSystem().GetDisplayCard().CateName(WCFieldCateID.EN_TITLE) + ": ";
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
                    String sUTF16Text_Work = GetSystem().GetDisplayCard().CateName(WCFieldCateID.EN_WORK) + ": ";
                    String sUTF16Text_Home = GetSystem().GetDisplayCard().CateName(WCFieldCateID.EN_HOME) + ": ";
                    String sUTF16Text_Mailing = GetSystem().GetDisplayCard().CateName(WCFieldCateID.EN_MAILING) + ": ";

                    String sCurrAdr = "";
                    for (i = 0; i < oTempEditCard.Address.Count;++i )
                    {
                        switch (oTempEditCard.Address[i].CateID)
                        {
                            case WCFieldCateID.EN_WORK:
                                sCurrAdr = sUTF16Text_Work;
                                break;
                            case WCFieldCateID.EN_HOME:
                                sCurrAdr = sUTF16Text_Home;
                                break;
                            case WCFieldCateID.EN_MAILING:
                                sCurrAdr = sUTF16Text_Mailing;
                                break;
                        }

                        SrcContentBox.Text += sCurrAdr + oTempEditCard.Address[i].ToOutput + "\r\n";
                    }
                } 
            }

            SrcContentBox.TextChanged += new TextChangedEventHandler(SrcContentBox_TextChanged);
        }

        private void CheckToolsLanguage()
        {
            WSCard oTempEditCard = WSBSystem.WSSystem.GetSystem().GetGlobalObj().TempEditCard;
            if (oTempEditCard != null)
            {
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

                if (SrcLangList.SelectedItem is WSCharSet)
                {
                    WSCharSet oCurrCharSet = (WSCharSet)SrcLangList.SelectedItem;
                    if (oCurrCharSet.uID == WRECOG_CharSet.AR_SA)
                    {
                        SrcContentBox.FlowDirection = FlowDirection.RightToLeft;
                    }
                }

                //obtain the UIlanguage
                mTranslateLang = GetDefaultCharSetWithUILanguage();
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

                    if (!bFlag)
                    {
                        for (int i = 0; i < TranLangList.Items.Count; ++i)
                        {
                            if (TranLangList.Items[i] is GoogleCharSet)
                            {
                                GoogleCharSet oCurrCharSet = (GoogleCharSet)SrcLangList.Items[i];
                                if (oCurrCharSet.ID == TranslateCharSet.EN)
                                {
                                    TranLangList.SelectedIndex = i;
                                    break;
                                }
                            }
                        }

                        mTranslateLang = (int)TranslateCharSet.EN; 
                    }
                }

                if (TranLangList.SelectedItem is GoogleCharSet)
                {
                    GoogleCharSet oCurrCharSet = (GoogleCharSet)TranLangList.SelectedItem;
                    if (oCurrCharSet.ID == TranslateCharSet.AR)
                    {
                        TraContentBox.FlowDirection = FlowDirection.RightToLeft;
                    }
                }
            }
        }
        #endregion

        #region Background Work Events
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

            mTranslationErrorCode
                = mTranslation.TranslateContext
                    (mLangSource,
                     mTranslateLang,
                     mUILangId,
                     mBufferLasttime,
                     ref mTranslateResult,
                     ref mTranslateCopyRight
                    );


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

            mResult = mResult.Replace("<br>", "");

        }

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

                    if (mTranslationErrorCode == 3)
                    {
                        GetSystem().ShowMessageBox(GetString(MLG_WSAUTILITYUI.strID.PP_NETWORK_FAIL), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                    }

                    break;
            }


            if (mTranslateLang == (int)TranslateCharSet.AR ||mTranslateLang == (int)TranslateCharSet.HE)
                TraContentBox.FlowDirection = FlowDirection.RightToLeft;
            else
                TraContentBox.FlowDirection = FlowDirection.LeftToRight;

            //隱藏等待視窗
            gWaitPanel.Visibility = Visibility.Collapsed;
            this.Cursor = null;
        }
        #endregion

        #region Event Functions
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            mUILangId = GetCopyRightCharSet();

            InitTranslateEngine();

            mCheckDataTimer = new DispatcherTimer();
            mCheckDataTimer.Tick += new EventHandler(TimerTextChangeTranslateTick);
            mCheckDataTimer.Interval = new TimeSpan(0, 0, 2);

            InitLanguageSetting();

            CheckToolsLanguage();
            
            InitSrcContentBoxText();
            RunTranslate();
        }

        private void MainWnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if ((mBackgroundWorker != null) && (mBackgroundWorker.IsBusy))
            {
                e.Cancel = !e.Cancel;
            }
        }

        private void MainWnd_Closed(object sender, EventArgs e)
        {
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
        private int CharSetToGoogleCharSet(WRECOG_CharSet aCharSet)
        {
            switch (aCharSet)
            {
                case WRECOG_CharSet.ZH_TW:
                case WRECOG_CharSet.ZH_HK:
                    return (int)WSBSystem.TranslateCharSet.ZH_TW;
                case WRECOG_CharSet.ZH_CN:
                    return (int)WSBSystem.TranslateCharSet.ZH_CN;
                case WRECOG_CharSet.EN_US:
                    return (int)WSBSystem.TranslateCharSet.EN;
                case WRECOG_CharSet.JA_JP:
                    return (int)WSBSystem.TranslateCharSet.JA;
                case WRECOG_CharSet.KO_KR:
                    return (int)WSBSystem.TranslateCharSet.KO;
                case WRECOG_CharSet.FR_FR:
                    return (int)WSBSystem.TranslateCharSet.FR;
                case WRECOG_CharSet.DE_DE:
                    return (int)WSBSystem.TranslateCharSet.DE;
                case WRECOG_CharSet.IT_IT:
                    return (int)WSBSystem.TranslateCharSet.IT;
                case WRECOG_CharSet.ES_ES:
                case WRECOG_CharSet.ES_LA:
                    return (int)WSBSystem.TranslateCharSet.ES;
                case WRECOG_CharSet.PT_PT:
                case WRECOG_CharSet.PT_BR:
                    return (int)WSBSystem.TranslateCharSet.PT;
                case WRECOG_CharSet.NL_NL:
                    return (int)WSBSystem.TranslateCharSet.NL;
                case WRECOG_CharSet.DA_DK:
                    return (int)WSBSystem.TranslateCharSet.DA;
                case WRECOG_CharSet.NB_NO:
                    return (int)WSBSystem.TranslateCharSet.NO;
                case WRECOG_CharSet.SV_SE:
                    return (int)WSBSystem.TranslateCharSet.SV;
                case WRECOG_CharSet.FI_FI:
                    return (int)WSBSystem.TranslateCharSet.FI;
                case WRECOG_CharSet.RU_RU:
                    return (int)WSBSystem.TranslateCharSet.RU;
                case WRECOG_CharSet.PL_PL:
                    return (int)WSBSystem.TranslateCharSet.PL;
                case WRECOG_CharSet.HU_HU:
                    return (int)WSBSystem.TranslateCharSet.HU;
                case WRECOG_CharSet.TR_TR:
                    return (int)WSBSystem.TranslateCharSet.TR;
                case WRECOG_CharSet.EL_GR:
                    return (int)WSBSystem.TranslateCharSet.EL;
                case WRECOG_CharSet.CS_CZ:
                    return (int)WSBSystem.TranslateCharSet.CS;
                case WRECOG_CharSet.SK_SK:
                    return (int)WSBSystem.TranslateCharSet.SK;
                case WRECOG_CharSet.AR_SA:
                    return (int)WSBSystem.TranslateCharSet.AR;
                default:
                    return (int)WSBSystem.TranslateCharSet.AF;
            }
        }

        private int GetCopyRightCharSet()
        {
            switch (GetSystem().GetProduct().UILanguage)
            {
                case WCUI_CharSet.ZH_TW:
                    return 3;
                case WCUI_CharSet.ZH_CN:
                    return 2;
                case WCUI_CharSet.JA_JP:
                    return 4;
                case WCUI_CharSet.KO_KR:
                    return 5;
                default:
                    return 1;
            }
        }

        private int GetDefaultCharSetWithUILanguage()
        {

            switch (GetSystem().GetProduct().UILanguage)
            {
                case WCUI_CharSet.ZH_TW:
                    return (int)TranslateCharSet.ZH_TW;
                case WCUI_CharSet.ZH_CN:
                    return (int)TranslateCharSet.ZH_CN;
                case WCUI_CharSet.EN_US:
                    return (int)TranslateCharSet.EN;
                case WCUI_CharSet.JA_JP:
                    return (int)TranslateCharSet.JA;
                case WCUI_CharSet.KO_KR:
                    return (int)TranslateCharSet.KO;
                case WCUI_CharSet.FR_FR:
                    return (int)TranslateCharSet.FR;
                case WCUI_CharSet.DE_DE:
                    return (int)TranslateCharSet.DE;
                case WCUI_CharSet.IT_IT:
                    return (int)TranslateCharSet.IT;
                case WCUI_CharSet.ES_ES:
                    return (int)TranslateCharSet.ES;
                case WCUI_CharSet.PT_BR:
                case WCUI_CharSet.PT_PT:
                    return (int)TranslateCharSet.PT;
                case WCUI_CharSet.NL_NL:
                    return (int)TranslateCharSet.NL;
                case WCUI_CharSet.DA_DK:
                    return (int)TranslateCharSet.DA;
                case WCUI_CharSet.NB_NO:
                    return (int)TranslateCharSet.NO;
                case WCUI_CharSet.SV_SE:
                    return (int)TranslateCharSet.SV;
                case WCUI_CharSet.FI_FI:
                    return (int)TranslateCharSet.FI;
                case WCUI_CharSet.RU_RU:
                    return (int)TranslateCharSet.RU;
                case WCUI_CharSet.PL_PL:
                    return (int)TranslateCharSet.PL;
                case WCUI_CharSet.HU_HU:
                    return (int)TranslateCharSet.HU;
                case WCUI_CharSet.TR_TR:
                    return (int)TranslateCharSet.TR;
                case WCUI_CharSet.EL_GR:
                    return (int)TranslateCharSet.EL;
                case WCUI_CharSet.CS_CZ:
                    return (int)TranslateCharSet.CS;
                case WCUI_CharSet.SK_SK:
                    return (int)TranslateCharSet.SK;
                case WCUI_CharSet.AR_SA:
                    return (int)TranslateCharSet.AR;
                default:
                    return (int)TranslateCharSet.EN;
            }
        }

        private int CharSetToPPOnlineTTS(WSCharSet aCharSet)
        {
            switch (aCharSet.uID)
            {
                case WRECOG_CharSet.ZH_TW:
                case WRECOG_CharSet.ZH_HK:
                    return 6;
                case WRECOG_CharSet.ZH_CN:
                    return 5;
                case WRECOG_CharSet.EN_US:
                    return 11;
                case WRECOG_CharSet.JA_JP:
                    return 21;
                case WRECOG_CharSet.KO_KR:
                    return 22;
                case WRECOG_CharSet.FR_FR:
                    return 13;
                case WRECOG_CharSet.DE_DE:
                    return 14;
                case WRECOG_CharSet.IT_IT:
                    return 20;
                case WRECOG_CharSet.ES_ES:
                case WRECOG_CharSet.ES_LA:
                    return 33;
                case WRECOG_CharSet.PT_PT:
                case WRECOG_CharSet.PT_BR:
                    return 28;
                case WRECOG_CharSet.NL_NL:
                    return 10;
                case WRECOG_CharSet.DA_DK:
                    return 9;
                case WRECOG_CharSet.NB_NO:
                    return 26;
                case WRECOG_CharSet.SV_SE:
                    return 35;
                case WRECOG_CharSet.FI_FI:
                    return 12;
                case WRECOG_CharSet.RU_RU:
                    return 30;
                case WRECOG_CharSet.PL_PL:
                    return 27;
                case WRECOG_CharSet.HU_HU:
                    return 17;
                case WRECOG_CharSet.TR_TR:
                    return 36;
                case WRECOG_CharSet.EL_GR:
                    return 15;
                case WRECOG_CharSet.CS_CZ:
                    return 8;
                case WRECOG_CharSet.SK_SK:
                    return 32;
                case WRECOG_CharSet.AR_SA:
                    return 3;
                default:
                    return 1;
            }
        }


        private int CharSetToPPOnlineTTS(GoogleCharSet aCharSet)
        {
            switch (aCharSet.ID)
            {
                case TranslateCharSet.AF:
                    return 1;
                case TranslateCharSet.SQ:
                    return 2;
                case TranslateCharSet.AR:
                    return 3;
                case TranslateCharSet.CA:
                    return 4;
                case TranslateCharSet.ZH_CN:
                    return 5;
                case TranslateCharSet.ZH_TW:
                    return 6;
                case TranslateCharSet.HR:
                    return 7;
                case TranslateCharSet.CS:
                    return 8;
                case TranslateCharSet.DA:
                    return 9;
                case TranslateCharSet.NL:
                    return 10;
                case TranslateCharSet.EN:
                    return 11;
                case TranslateCharSet.FI:
                    return 12;
                case TranslateCharSet.FR:
                    return 13;
                case TranslateCharSet.DE:
                    return 14;
                case TranslateCharSet.EL:
                    return 15;
                case TranslateCharSet.HI:
                    return 16;
                case TranslateCharSet.HU:
                    return 17;
                case TranslateCharSet.IS:
                    return 18;
                case TranslateCharSet.ID:
                    return 19;
                case TranslateCharSet.IT:
                    return 20;
                case TranslateCharSet.JA:
                    return 21;
                case TranslateCharSet.KO:
                    return 22;
                case TranslateCharSet.LV:
                    return 23;
                case TranslateCharSet.MK:
                    return 24;
                case TranslateCharSet.MS:
                    return 25;
                case TranslateCharSet.NO:
                    return 26;
                case TranslateCharSet.PL:
                    return 27;
                case TranslateCharSet.PT:
                    return 28;
                case TranslateCharSet.RO:
                    return 29;
                case TranslateCharSet.RU:
                    return 30;
                case TranslateCharSet.SR:
                    return 31;
                case TranslateCharSet.SK:
                    return 32;
                case TranslateCharSet.ES:
                    return 33;
                case TranslateCharSet.SW:
                    return 34;
                case TranslateCharSet.SV:
                    return 35;
                case TranslateCharSet.TR:
                    return 36;
                case TranslateCharSet.VI:
                    return 37;
                case TranslateCharSet.CY:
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
                    if (oCharSet.uID == WRECOG_CharSet.AR_SA)
                        SrcContentBox.FlowDirection = FlowDirection.RightToLeft;
                    else
                        SrcContentBox.FlowDirection = FlowDirection.LeftToRight;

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

        private void RunTranslate()
        {
            mBufferLasttime = SrcContentBox.Text;

            if ((mBufferLasttime.Length > 0) &&
                (mBufferLasttime.CompareTo("\r\n") != 0))
            {
                try
                {
                    PPOnlineTTS.PPOnlineTTS_StopSpeak();
                }
                catch (Exception oErr)
                {
                    GetSystem().WriteLog("GoogleTranslateDlg", LOG_LEVEL.ERROR, oErr.Message);
                }

                this.Cursor = Cursors.Wait;
                gWaitPanel.Visibility = Visibility.Visible;

                mBackgroundWorker = new BackgroundWorker();
                mBackgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
                mBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
                mBackgroundWorker.RunWorkerAsync();
            }
        }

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

        private void TimerTextChangeTranslateTick(object sender, EventArgs e)
        {
            if(mIsTranslate == false)
            {
                RunTranslate();
                mCheckDataTimer.Stop();
            }
        }
        #endregion

    }

    #endregion
}
