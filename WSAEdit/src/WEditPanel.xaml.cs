/*
 * Drives a WPF card-editing panel. It loads the selected or newly created card into a working
 * clone, binds that clone's name, organization and other field groups to child editor controls,
 * and writes changes back to the database when the user saves or leaves. Application events reach
 * it from the view switch, selection and collection changes, and the toolbar, tag view and image
 * view. Most of them end in SaveCard, which uses the modified flags and the card's content to
 * decide whether to replace, delete or keep a card, or in Update, which rebuilds the clone and
 * refreshes the controls on the UI thread through a BackgroundWorker. The child editors are built
 * in stages 0 to 12, one per dispatcher idle event, and any stages left are finished at once when
 * the detail view opens. Name and organization groups can be added, deleted and reordered; a
 * reorder swaps the data at once and swaps the controls only after both move animations report
 * completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using MiriVio;
using WSBGlobal;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using WSBUtility;
using WSBSystem;
using System.IO;
using System.Windows.Interop;

namespace WSAEdit
{
    /// <summary>
    /// WEditPanel.xaml 的互動邏輯
    /// </summary>
    public partial class WEditPanel : Grid
    {        
        /// <summary>
        /// Counts move-animation completion events. Both the name and organization completion
        /// handlers increment it and act when it reaches 2, because each move animates two
        /// controls. They then reset it to 0.
        /// </summary>
        private int m_iAnnCount = 0;
        /// <summary>
        /// Index of the next deferred UI construction stage, from 0 up to EDIT_UI_COUNT. The idle
        /// handler and AddRestInitialUIElement both advance it, so each stage runs once whichever
        /// path reaches it first.
        /// </summary>
        private int m_ProjReadyIdleTimes = 0;

        /// <summary>
        /// Holds the logo image shown on Button_Logo. LoadLogo sets it from Picload (a
        /// TransformedBitmap or null), the delete menu item clears it, and SaveImage encodes it to
        /// JPEG when the logo has been modified.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ImageLogoProperty =
            System.Windows.DependencyProperty.Register(
            "ImageLogo", typeof(ImageSource), typeof(WEditPanel));

        public ImageSource ImageLogo
        {
            get { return (ImageSource)GetValue(ImageLogoProperty); }
            set { SetValue(ImageLogoProperty, value); }
        }

        /// <summary>
        /// Number of counter values handled by the construction stages (cases 0 to 12). Once
        /// m_ProjReadyIdleTimes reaches this value, both staging paths stop.
        /// </summary>
        private const int EDIT_UI_COUNT = 13;
        /// <summary>
        /// Card created by the last new-card or same-company command while it is being edited.
        /// ReSetTempCard clones from it in preference to the collection's current card. SaveCard
        /// writes to it or deletes it, and then clears it.
        /// </summary>
        private WSCard m_aNewCard = null;
        /// <summary>
        /// Command of the last detail-view switch. SaveCard reads it to choose the save target and
        /// to record the add source. After a new card has been saved or discarded, the command is
        /// reset to current-card editing.
        /// </summary>
        private WSBSystem.EditCmd m_EditCmd = EditCmd.EC_CURRENT_CARD_EDIT;
        /// <summary>
        /// Set when a category changes while in edit view. The next ADD_SELECT_ACT collection
        /// change reloads the temp card once and clears the flag. It starts as true, so the first
        /// such change also reloads.
        /// </summary>
        private bool m_bIsCatChangeStart = true;
        /// <summary>
        /// Runs DoWork, which marshals UpdateUIData onto the UI thread. Update starts it or cancels
        /// a pass that is still running, and closing the app is vetoed while it is busy.
        /// </summary>
        private BackgroundWorker backgroundWorker = null;
        /// <summary>
        /// Upper bounds on name and organization groups, read from SHARE_GROUP_MAX_COUNT when the
        /// first two construction stages run. Until then they are 0, so the add, visibility and
        /// slot-search loops that use them do nothing.
        /// </summary>
        private int MAX_NAME = 0;
        private int MAX_ORGANIZATION = 0;

        /// <summary>
        /// Scratch references reused by many methods to hold the child control currently being
        /// wired or bound. Each use sets them back to null afterwards, so no method relies on their
        /// value on entry.
        /// </summary>
        private WEdit_Name m_WEdit_Name = null;
        private WEdit_Organize m_WEdit_Organize = null;
        const int FONTSIZE_MAX = 20;
        const int FONTSIZE_MIN = 12;
        /// <summary>
        /// Localized string table, exposed through Text and indexed by resource keys such as
        /// ID_SAVEFAIL or IDE_CHANGELOGO.
        /// </summary>
        private MLG_WEDIT m_Mlg = new MLG_WEDIT();      
        /// <summary>
        /// Longest category labels of the left and right field columns, computed in construction
        /// stage 12. The grid-length methods measure these strings to size the label columns, so
        /// before that stage they measure the initial value.
        /// </summary>
        private string m_MaxFieldString = "";
        private string m_MaxRightFieldString = "";
        /// <summary>
        /// The stored card the temp clone was taken from, either the new card or the collection's
        /// current card. SaveCard writes edits into it, UpdateLogo reads its logo path, and
        /// OnMakeEdit marks its status. It is cleared at the end of SaveCard.
        /// </summary>
        private MiriVio.WSCard m_CurrentCardForSave = null;
        public WEditPanel()
        {           
            InitializeComponent();
        }
        /// <summary>
        /// On load, when the system object exists, this creates the shared edit state, starts
        /// staged construction on dispatcher idle, subscribes to the application events that drive
        /// the panel and sets the two group titles. It then subscribes to text-focus messages when
        /// the shared state exists, and always creates the refresh worker.
        /// </summary>
        private void WEditPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.GetSystem() != null)
            { 
                // Must run before anything reads xGrobal.GetGlobal(), including the focus
                // subscription below.
                InitialGrobalMember();
                // Each idle notification runs one construction stage, which spreads control
                // creation over idle time instead of doing it all during load.
                ComponentDispatcher.ThreadIdle += new EventHandler(ComponentDispatcher_ThreadIdle);

                WSSystem.GetSystem().GetEvent().OnViewModeSwitch += new WSBSystem.WSEvent.EventSwitchModeChange(OnViewModeSwitch);
                WSSystem.GetSystem().GetEvent().OnMsgPassImagetoFieldofEdit += new WSBSystem.WSEvent.EventPassInEdit(OnMsgPassImagetoFieldofEdit);
                WSSystem.GetSystem().GetEvent().OnMsgPassTagtoFieldofEdit += new WSBSystem.WSEvent.EventPassInEdit(OnMsgPassTagtoFieldofEdit);
                WSSystem.GetSystem().GetEvent().OnMsgPassToolBartoFieldofEdit += new WSBSystem.WSEvent.EventPassInEdit(OnMsgPassToolBartoFieldofEdit);
                WSSystem.GetSystem().GetEvent().OnCardCollectionChange += new WSBSystem.WSEvent.EventCardCollectionChange(WEditPanel_OnCardCollectionChange);
                WSSystem.GetSystem().GetEvent().OnCategoryChange += new WSBSystem.WSEvent.EventCategoryChange(WEditPanel_OnCategoryChange);
                WSSystem.GetSystem().GetEvent().OnCardSelectedChange += new WSBSystem.WSEvent.EventCardSelectedChange(WEditPanel_OnCardSelectedChange);
                WSSystem.GetSystem().GetEvent().OnCheckCloseApp += new WSBSystem.WSEvent.EventCheckCloseApp(WEditPanel_OnCheckCloseApp);
                WSSystem.GetSystem().GetEvent().OnGeneralOptionModify += new EventHandler(WEditPanel_OnGeneralOptionModify);
                WSSystem.GetSystem().GetEvent().OnCurrProjectChange += new WSBSystem.WSEvent.EventProjectChange(WEditPanel_OnCurrProjectChange);
                
                this.ScrollView_Group.ContextMenuOpening += ScrollView_Group_ContextMenuOpening;
                WSSystem.GetSystem().GetEvent().OnGoogleSyncDone += new EventHandler(WEditPanel_OnGoogleSyncDone);
                // Group titles come from the display card's group names for the name and company
                // share groups.
                NameGroupTitle.Content = WSSystem.GetSystem().GetDisplayCard().GroupName(SHARE_GROUP.SG_NAME).ToString();
                OrganGroupTitle.Content = WSSystem.GetSystem().GetDisplayCard().GroupName(SHARE_GROUP.SG_COMPANY).ToString();
            }
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassUintTextFocusEvent += new xEvent.EvenPassEditPanel(WEditPanel_OnMsgPassUintTextFocusEvent);
            }        

            // Supports cancellation so that Update can call CancelAsync while a refresh pass is
            // pending. DoWork checks CancellationPending before invoking the UI update.
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);   
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);                      
        }       
        /// <summary>
        /// Re-enables the panel after a sync completes. The worker's UI pass disables it while the
        /// global object reports a sync in progress.
        /// </summary>
        private void WEditPanel_OnGoogleSyncDone(object sender, EventArgs e)
        {
            this.IsEnabled = true;
        }
        
        /// <summary>
        /// Suppresses the context menu only when the event source's runtime type name is exactly
        /// ScrollViewer, so the menus of controls inside the scroll area still open.
        /// </summary>
        private void ScrollView_Group_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // the Scrollview, dont open contextmenu 
            if(e.Source.GetType().Name == "ScrollViewer")
              e.Handled = true;
        }
        /// <summary>
        /// Before the application closes while in edit view, this saves any pending temp card. It
        /// cancels the close through bCloseCancel if the refresh worker is still busy.
        /// </summary>
        private void WEditPanel_OnCheckCloseApp(object sender, CheckCloseAppEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {                
                if (xGrobal.GetGlobal().IsEditView)
                {
                    if (xGrobal.GetGlobal().TempCard != null)
                        SaveCard();
                    if (backgroundWorker != null)
                    {
                        if (backgroundWorker.IsBusy)
                            e.bCloseCancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the shared edit-state object and registers it as the global instance before
        /// initializing it. It also registers the balloon-tip canvas declared in XAML, which the
        /// focus handler positions later.
        /// </summary>
        private void InitialGrobalMember()
        {
            xGrobal      _GrobalObj = new xGrobal();
            xGrobal.SetGlobal(ref _GrobalObj);
            _GrobalObj.Initial();

            xGrobalCanvasTip.SetxGrobalCanvasTip(ref xg_canvastip);
        }

        /// <summary>
        /// 函數功能：隨著字體的變化產生的最大邏輯字串
        /// </summary>
        /// <param name="List_WCFieldCateID">List of Enum </param>
        /// <param name="iMaxWords">目前字元個數最大值</param>
        /// <param name="strMaxWords">目前字元個數最大值的字串</param>
        private void GetMaxStringByShareGroup(List<WCFieldCateID> List_WCFieldCateID, ref int iMaxWords, ref string strMaxWords)
        {
            // Keeps a running maximum across calls through the ref parameters. A label replaces
            // the current one only when it has strictly more UTF-16 characters, so on a tie the
            // earlier label is kept. Labels come from the display card's CateName for each
            // category ID.
            for (int i = 0; i < List_WCFieldCateID.Count; i++)
            {
                if (WSSystem.GetSystem() != null)
                {
                    if (WSSystem.GetSystem().GetDisplayCard() != null)
                    {
                        // Skips pronunciation labels. Because && binds tighter than ||, the test
                        // reads: not Japanese mode, and either the ID is Pronu_First_Name or (not
                        // Korean mode and the ID is one of the three pronunciation IDs). Traced
                        // case by case: Japanese mode skips nothing, Korean mode skips only
                        // Pronu_First_Name, and with no phonetic mode all three pronunciation
                        // labels are skipped.
                        if ((ThePhonetic != xGrobal.Phonetic.PRONU_JP) &&
                              (List_WCFieldCateID[i] == WCFieldCateID.Pronu_First_Name ||
                              (ThePhonetic != xGrobal.Phonetic.PRONU_KO) &&
                              (List_WCFieldCateID[i] == WCFieldCateID.Pronu_Last_Name ||
                              List_WCFieldCateID[i] == WCFieldCateID.Pronu_First_Name ||
                             List_WCFieldCateID[i] == WCFieldCateID.Pronu_Company)))
                            continue;

                        string str = WSSystem.GetSystem().GetDisplayCard().CateName(List_WCFieldCateID[i]).ToString();
                        int clen = str.Count();

                        if (clen > iMaxWords)
                        {
                            iMaxWords = clen;
                            strMaxWords = str;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 函數功能：隨著字體的變化產生的最大邏輯字串(右側群組)
        /// </summary>
        private string GetMaxStringByRightCatName()
        {
            // Starts from the Office_Email label. Only in Japanese or Korean phonetic mode is it
            // replaced by a pronunciation label with more characters. Each comparison uses strict
            // greater-than, so the first longest label wins.
            string strRight_MaxString = "";
            int iRight_MaxCount = 0;
            string str = WSSystem.GetSystem().GetDisplayCard().CateName(WCFieldCateID.Office_Email);
            iRight_MaxCount = str.Count();
            strRight_MaxString = str;
            // Pronunciation labels enter the right column only in Japanese or Korean mode.
            if ((ThePhonetic == xGrobal.Phonetic.PRONU_JP) ||
                (ThePhonetic == xGrobal.Phonetic.PRONU_KO))
            {
                string strRight_IndexPhoneAnnounce = WSSystem.GetSystem().GetDisplayCard().CateName(WCFieldCateID.Pronu_Company);
                if (strRight_IndexPhoneAnnounce.Count() > iRight_MaxCount)
                {
                    iRight_MaxCount = strRight_IndexPhoneAnnounce.Count();
                    strRight_MaxString = strRight_IndexPhoneAnnounce;
                }

                string strRight_IndexFurigana = WSSystem.GetSystem().GetDisplayCard().CateName(WCFieldCateID.Pronu_Last_Name);
                if (strRight_IndexFurigana.Count() > iRight_MaxCount)
                {
                    iRight_MaxCount = strRight_IndexFurigana.Count();
                    strRight_MaxString = strRight_IndexFurigana;
                }

                string strRight_IndexOrgIpa = WSSystem.GetSystem().GetDisplayCard().CateName(WCFieldCateID.Pronu_First_Name);
                if (strRight_IndexOrgIpa.Count() > iRight_MaxCount)
                {
                    iRight_MaxCount = strRight_IndexOrgIpa.Count();
                    strRight_MaxString = strRight_IndexOrgIpa;
                }

                string strRight_IndexHandGiven = WSSystem.GetSystem().GetDisplayCard().CateName(WCFieldCateID.Pronu_First_Name);
                if (strRight_IndexHandGiven.Count() > iRight_MaxCount)
                {
                    iRight_MaxCount = strRight_IndexHandGiven.Count();
                    strRight_MaxString = strRight_IndexHandGiven;
                }
            }
            return strRight_MaxString;
        }

        /// <summary>
        /// 函數功能：隨著字體的變化產生的最大邏輯字串(左側群組)
        /// </summary>
        private string GeMaxCateString()
        {
            // Accumulates one maximum over nine share groups in turn: name, company, phone,
            // address, IMS, user custom, date, web and normal. Because iMaxWords is shared, a
            // later group wins only with a strictly longer label.
            string strMaxWords = "";
            int iMaxWords = 0;

            List<WCFieldCateID> List_WCFieldCateID = null;

            List_WCFieldCateID = MiriVio.WSCard.GetCateIDbyShareGroup(MiriVio.SHARE_GROUP.SG_NAME);
            GetMaxStringByShareGroup(List_WCFieldCateID, ref iMaxWords, ref strMaxWords);

            List_WCFieldCateID = MiriVio.WSCard.GetCateIDbyShareGroup(MiriVio.SHARE_GROUP.SG_COMPANY);
            GetMaxStringByShareGroup(List_WCFieldCateID, ref iMaxWords, ref strMaxWords);

            List_WCFieldCateID = MiriVio.WSCard.GetCateIDbyShareGroup(MiriVio.SHARE_GROUP.SG_PHONE);
            GetMaxStringByShareGroup(List_WCFieldCateID, ref iMaxWords, ref strMaxWords);

            List_WCFieldCateID = MiriVio.WSCard.GetCateIDbyShareGroup(MiriVio.SHARE_GROUP.SG_ADDRESS);
            GetMaxStringByShareGroup(List_WCFieldCateID, ref iMaxWords, ref strMaxWords);

            List_WCFieldCateID = MiriVio.WSCard.GetCateIDbyShareGroup(MiriVio.SHARE_GROUP.SG_IMS);
            GetMaxStringByShareGroup(List_WCFieldCateID, ref iMaxWords, ref strMaxWords);

            List_WCFieldCateID = MiriVio.WSCard.GetCateIDbyShareGroup(MiriVio.SHARE_GROUP.SG_USERCUSTOM);
            GetMaxStringByShareGroup(List_WCFieldCateID, ref iMaxWords, ref strMaxWords);

            List_WCFieldCateID = MiriVio.WSCard.GetCateIDbyShareGroup(MiriVio.SHARE_GROUP.SG_DATE);
            GetMaxStringByShareGroup(List_WCFieldCateID, ref iMaxWords, ref strMaxWords);

            List_WCFieldCateID = MiriVio.WSCard.GetCateIDbyShareGroup(MiriVio.SHARE_GROUP.SG_WEB);
            GetMaxStringByShareGroup(List_WCFieldCateID, ref iMaxWords, ref strMaxWords);

            List_WCFieldCateID = MiriVio.WSCard.GetCateIDbyShareGroup(MiriVio.SHARE_GROUP.SG_NORMAL);
            GetMaxStringByShareGroup(List_WCFieldCateID, ref iMaxWords, ref strMaxWords);

            return strMaxWords;
        }
        /// <summary>
        /// Gives callers and this panel the localized strings, for example Text["IDE_CHANGELOGO"]
        /// for a menu header.
        /// </summary>
        public MLG_WEDIT Text
        {
            get { return m_Mlg; }
        }
        /// <summary>
        /// 本機系統，集會將所有系統內容集中在此。
        /// </summary>
        /// <returns>系統集會</returns>
        public WSSystem GetSystem()
        {
            // Returns the process-wide system instance, or null when none is set.
            if (WSSystem.GetSystem() != null)
            {
                return WSSystem.GetSystem();
            }
            return (null);
        }
        /// <summary>
        /// Current pronunciation mode from the product settings. Japanese takes precedence when
        /// both flags are set, and PRONU_NONE is returned when the system or product is missing.
        /// </summary>
        private xGrobal.Phonetic ThePhonetic
        {
            get
            {
                if(GetSystem() != null )
                if(GetSystem().GetProduct() != null )
                {
                    if (GetSystem().GetProduct().IsDisplayJapanPhonetic)
                        return xGrobal.Phonetic.PRONU_JP;
                    if (GetSystem().GetProduct().IsDisplayKoreanPhonetic)
                        return xGrobal.Phonetic.PRONU_KO;
                }
                return xGrobal.Phonetic.PRONU_NONE;
                
            }
        }
        /// <summary>
        /// Rebuilds the working copy. It clears TempCard and both modified flags. If the collection
        /// has a current card, it clones either the card being created (when m_aNewCard is set) or
        /// the current card, records the source in m_CurrentCardForSave and shares the clone as
        /// TempEditCard. With no current card TempCard stays null, and the next refresh pass
        /// collapses the panel.
        /// </summary>
        public void ReSetTempCard()
        {
            xGrobal.GetGlobal().TempCard = null;
            xGrobal.GetGlobal().EnableTextModify(false);
            xGrobal.GetGlobal().EnableImgModify(false);

            // The test looks at the collection's current card, even when the clone is then taken
            // from m_aNewCard.
            if (GetSystem().GetGlobalObj().CardCollection.GetCurrentCard() != null)
            {
                if (m_aNewCard != null)
                {
                    m_CurrentCardForSave = m_aNewCard;
                    // Editors bind to this clone rather than to the stored card. SaveCard later
                    // brings the clone's content back into the stored card with ReplaceCard.
                    xGrobal.GetGlobal().TempCard = m_aNewCard.Clone(false);
                    GetSystem().GetGlobalObj().TempEditCard = xGrobal.GetGlobal().TempCard;
                }
                else
                {
                    m_CurrentCardForSave = GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();
                    xGrobal.GetGlobal().TempCard =
                        m_CurrentCardForSave.Clone(false);
                    GetSystem().GetGlobalObj().TempEditCard = xGrobal.GetGlobal().TempCard;
                }
            }
        }

        /// <summary>
        /// Reloads the working copy and schedules a UI refresh; the worker's DoWork marshals
        /// UpdateUIData onto the UI thread. If a pass is already running, that pass is cancelled
        /// instead, and the shared selection-change timer is stopped and started again, which
        /// restarts its interval.
        /// </summary>
        private void Update()
        {    
            ReSetTempCard();
            // Forces a full collection, waits for pending finalizers and collects again, so that
            // objects released with the previous temp card and finalized in between are reclaimed
            // before the refresh.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            if (backgroundWorker != null)
            {
                if (backgroundWorker.IsBusy != true)
                {
                    backgroundWorker.RunWorkerAsync();
                }
                else
                {
                    backgroundWorker.CancelAsync();

                    // restart editview timer
                    xGrobal.GetGlobal().GetTimerSelectChange().Stop();
                    xGrobal.GetGlobal().GetTimerSelectChange().Start();
                }
                
            }
        }

        /// <summary>
        /// Pushes TempCard into every child editor. IsUpdateDataFinish is false for the whole pass
        /// and true only at the end, so anything reading it during the pass sees the load as
        /// unfinished. The read-only notification and the logo button state change only when the
        /// read-only flag disagrees with the button's current state, so repeated passes do not
        /// resend it.
        /// </summary>
        private void UpdateUIData()
        {
            if (xGrobal.GetGlobal() != null)
            {       
                xGrobal.GetGlobal().GetEvent().NotifyPassEventClearData(this);
                xGrobal.GetGlobal().IsUpdateDataFinish = false;
                if (xGrobal.GetGlobal().IsReadOnly == false)
                {
                    if (Button_Logo.IsEnabled == false)
                    {
                        xGrobal.GetGlobal().GetEvent().NotifyPassEventCheckReadOnly(this, false);
                        Button_Logo.IsEnabled = true;
                    }
                }
                else
                {
                    if (Button_Logo.IsEnabled == true)
                    {
                        xGrobal.GetGlobal().GetEvent().NotifyPassEventCheckReadOnly(this, true);
                        Button_Logo.IsEnabled = false;
                    }
                }   
                GetSystem().GetGlobalObj().TempEditCard = xGrobal.GetGlobal().TempCard;
            }

            // Scrolls back to the top, so each newly loaded card starts at its first group.
            ScrollView_Group.ScrollToVerticalOffset(0);
            UpdateUIData_Name();
            UpdateUIData_Organize();
            
            m_WEdit_Phone.UpdateUIData();
            m_WEdit_Address.UpdateUIData();
            m_WEdit_Email.UpdateUIData();
            m_WEdit_Web.UpdateUIData();
            m_WEdit_Ims.UpdateUIData();
            m_WEdit_Date.UpdateUIData();
            m_WEdit_Other.UpdateUIData();
            m_WEdit_Note.UpdateUIData();
            m_WEdit_UserCustom.UpdateUIData();
            // Reloads the logo from m_CurrentCardForSave's logo path, so the button shows the
            // stored logo rather than any unsaved change.
            UpdateLogo();
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().IsUpdateDataFinish = true;
            }
        }
        /// <summary>
        /// Binds name groups to the two name panels. The upper panel's single control shows
        /// Name[0], and lower control i shows Name[i + 1]. If the card has no name group, one empty
        /// group is added so the upper control is always bound. Lower controls beyond the data get
        /// a null group, which CheckUIVisibility_Name then collapses.
        /// </summary>
        private void UpdateUIData_Name()
        {
            if (xGrobal.GetGlobal() != null)
            {
                if (xGrobal.GetGlobal().TempCard != null)
                {
                    if (xGrobal.GetGlobal().TempCard.Name != null)
                    {
                        MiriVio.WSNameGroup aGroup = null;
                        if (xGrobal.GetGlobal().TempCard.Name.Count > 0)
                        {
                            // Requires construction stage 0 to have run, since the upper panel's
                            // only control is created there.
                            m_WEdit_Name = (WEdit_Name)StackPanel_Name_Up.Children[0];
                            aGroup = xGrobal.GetGlobal().TempCard.Name[0];
                            // Applied before binding, so groups read from an Arabic card side are
                            // shown right to left.
                            SetGroupFlowDirection(aGroup);
                            m_WEdit_Name.SetGroup(ref aGroup);

                            for (int i = 0; i < StackPanel_Name_Down.Children.Count; i++)
                            {
                                if (i < xGrobal.GetGlobal().TempCard.Name.Count)
                                {
                                    m_WEdit_Name = (WEdit_Name)StackPanel_Name_Down.Children[i];
                                    aGroup = xGrobal.GetGlobal().TempCard.Name[i + 1];
                                    SetGroupFlowDirection(aGroup);
                                    m_WEdit_Name.SetGroup(ref aGroup);
                                    
                                    m_WEdit_Name = null;
                                }
                                else
                                {
                                    MiriVio.WSNameGroup aCloneGorup = null;
                                    m_WEdit_Name = (WEdit_Name)StackPanel_Name_Down.Children[i];
                                    m_WEdit_Name.SetGroup(ref aCloneGorup);
                                    
                                    m_WEdit_Name = null;
                                }
                            }
                        }
                        else
                        {
                            // AddEmpty creates the group the upper control needs; its return value
                            // is not used.
                            int ret = xGrobal.GetGlobal().TempCard.Name.AddEmpty();
                            m_WEdit_Name = (WEdit_Name)StackPanel_Name_Up.Children[0];
                            MiriVio.WSNameGroup aCloneGorup = xGrobal.GetGlobal().TempCard.Name[0];                        
                            m_WEdit_Name.SetGroup(ref aCloneGorup);
                            m_WEdit_Name = null;
                            aGroup = null;
                            for (int i = 0; i < StackPanel_Name_Down.Children.Count; i++)
                            {
                                m_WEdit_Name = (WEdit_Name)StackPanel_Name_Down.Children[i];
                                m_WEdit_Name.SetGroup(ref aGroup);                            
                                m_WEdit_Name = null;
                            }
                        }
                        CheckUIVisibility_Name();
                    }
                }
            }
        }
        /// <summary>
        /// Same scheme as the name panels but with a single panel. Organization control i shows
        /// Organization[i], an empty group is added when the card has none, and unbound controls
        /// receive null. CheckUIVisibility_Organize then collapses the unbound controls other than
        /// the first.
        /// </summary>
        private void UpdateUIData_Organize()
        {
            if (xGrobal.GetGlobal() != null)
            {
                if (xGrobal.GetGlobal().TempCard.Organization != null)
                {
                    MiriVio.WSGroup aGroup = null;
                    if (xGrobal.GetGlobal().TempCard.Organization.Count > 0)
                    {
                        for (int i = 0; i < StackPanel_Organization.Children.Count; i++)
                        {
                            
                            if (i < xGrobal.GetGlobal().TempCard.Organization.Count)
                            {
                                m_WEdit_Organize = (WEdit_Organize)StackPanel_Organization.Children[i];
                                aGroup = xGrobal.GetGlobal().TempCard.Organization[i];
                                SetGroupFlowDirection(aGroup);
                                m_WEdit_Organize.SetGroup(ref aGroup, null);
                                m_WEdit_Organize = null;
                            }
                            else
                            {
                                MiriVio.WSGroup aCloneGorup = null;
                                m_WEdit_Organize = (WEdit_Organize)StackPanel_Organization.Children[i];
                                m_WEdit_Organize.SetGroup(ref aCloneGorup, null);
                                m_WEdit_Organize = null;                        
                            }                            
                        }
                    }
                    else
                    {
                        int ret = xGrobal.GetGlobal().TempCard.Organization.AddEmpty();
                        m_WEdit_Organize = (WEdit_Organize)StackPanel_Organization.Children[0];
                        MiriVio.WSGroup aCloneGorup = xGrobal.GetGlobal().TempCard.Organization[0];
                        m_WEdit_Organize.SetGroup(ref aCloneGorup, null);
                        m_WEdit_Organize = null;
                        aGroup = null;
                        // Starts at 1 because control 0 was just bound to the newly added empty
                        // group.
                        for (int i = 1; i < StackPanel_Organization.Children.Count; i++)
                        {
                            m_WEdit_Organize = (WEdit_Organize)StackPanel_Organization.Children[i];
                            m_WEdit_Organize.SetGroup(ref aGroup, null);
                            m_WEdit_Organize = null;
                        }
                    }
                    CheckUIVisibility_Organize();
                }
            }
        }
        /// <summary>
        /// Shows the add button on the name control that holds the last group, and only while the
        /// card has fewer than MAX_NAME groups. In read-only mode every add button is hidden.
        /// Example: with three groups, they sit in the upper control and lower controls 0 and 1, so
        /// if MAX_NAME is above 3 only lower control 1 (Count - 2) shows the button.
        /// </summary>
        private void CheckAdderBNVisibility_Name()
        {
            if (xGrobal.GetGlobal() != null)
            {
                if (xGrobal.GetGlobal().IsReadOnly == false)
                {
                    if (xGrobal.GetGlobal().TempCard.Name.Count > 0)
                    {
                        if (xGrobal.GetGlobal().TempCard.Name.Count > 1)
                        {
                            ((WEdit_Name)StackPanel_Name_Up.Children[0]).BN_GroupAdder.Visibility = System.Windows.Visibility.Collapsed;

                            for (int i = 0; i < StackPanel_Name_Down.Children.Count; i++)
                            {
                                if (i == (xGrobal.GetGlobal().TempCard.Name.Count - 2) &&
                                    xGrobal.GetGlobal().TempCard.Name.Count < MAX_NAME)
                                {
                                    ((WEdit_Name)StackPanel_Name_Down.Children[i]).BN_GroupAdder.Visibility = System.Windows.Visibility.Visible;
                                }
                                else
                                {
                                    ((WEdit_Name)StackPanel_Name_Down.Children[i]).BN_GroupAdder.Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                        }
                        else
                        {
                            ((WEdit_Name)StackPanel_Name_Up.Children[0]).BN_GroupAdder.Visibility = System.Windows.Visibility.Visible;
                            foreach (WEdit_Name ctrlWEdit_People in StackPanel_Name_Down.Children)
                            {
                                ctrlWEdit_People.BN_GroupAdder.Visibility = System.Windows.Visibility.Collapsed;
                            }
                        }
                    }
                    else
                    {
                        ((WEdit_Name)StackPanel_Name_Up.Children[0]).BN_GroupAdder.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    foreach (WEdit_Name ctrlWEdit_People in StackPanel_Name_Up.Children)
                    {
                        ctrlWEdit_People.BN_GroupAdder.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    foreach (WEdit_Name ctrlWEdit_People in StackPanel_Name_Down.Children)
                    {
                        ctrlWEdit_People.BN_GroupAdder.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }
        /// <summary>
        /// Shows the add button on the control holding the last organization group while the count
        /// is below MAX_ORGANIZATION. When the card has no organization group, every control's
        /// button is set visible, although collapsed controls stay hidden. In read-only mode
        /// nothing is changed here.
        /// </summary>
        private void CheckAdderBNVisibility_Organization()
        {
            if (xGrobal.GetGlobal().IsReadOnly == false)
            {
                for (int i = 0; i < StackPanel_Organization.Children.Count; i++)
                {
                    if ((i == (xGrobal.GetGlobal().TempCard.Organization.Count - 1) ||
                        xGrobal.GetGlobal().TempCard.Organization.Count == 0)&&
                        xGrobal.GetGlobal().TempCard.Organization.Count < MAX_ORGANIZATION)
                    {
                        ((WEdit_Organize)StackPanel_Organization.Children[i]).BN_GroupAdder.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        ((WEdit_Organize)StackPanel_Organization.Children[i]).BN_GroupAdder.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }
        /// <summary>
        /// Shows each lower name control that has a group and collapses the rest; the upper control
        /// is never collapsed here. The add buttons are then refreshed, since they depend on the
        /// same group count.
        /// </summary>
        private void CheckUIVisibility_Name()
        {
            for (int i = 0; i < StackPanel_Name_Down.Children.Count; i++)
            {
                m_WEdit_Name = StackPanel_Name_Down.Children[i] as WEdit_Name;
                if (m_WEdit_Name.GetGroup() != null)
                    m_WEdit_Name.Visibility = System.Windows.Visibility.Visible;
                else
                    m_WEdit_Name.Visibility = System.Windows.Visibility.Collapsed;                
            }
            CheckAdderBNVisibility_Name();
        }
        /// <summary>
        /// Control 0 is skipped, so the first organization editor always stays visible even when
        /// unbound.
        /// </summary>
        private void CheckUIVisibility_Organize()
        {
            for (int i = 0; i < StackPanel_Organization.Children.Count; i++)
            {
                if (i == 0) continue;
                m_WEdit_Organize = StackPanel_Organization.Children[i] as WEdit_Organize;
                if (m_WEdit_Organize.GetGroup() != null)
                    m_WEdit_Organize.Visibility = System.Windows.Visibility.Visible;
                else
                    m_WEdit_Organize.Visibility = System.Windows.Visibility.Collapsed;

            }
            CheckAdderBNVisibility_Organization();
        }        
        /// <summary>
        /// Both add-button handlers pass true, so focus moves into the newly shown group.
        /// </summary>
        private void AddGroup_Name(object sender, RoutedEventArgs e)
        {
            AddGroupData_Name(true);
        }
        private void AddGroup_Organization(object sender, RoutedEventArgs e)
        {
            AddGroupData_Organization(true);
        }
        /// <summary>
        /// Finds the sender, removes its group from TempCard.Name and then rebuilds the panel.
        /// Upper and lower controls share one index into Name. After the upper loop, _iUpChildIndex
        /// equals the upper panel's child count, so lower control d maps to Name[_iUpChildIndex +
        /// d]; with the single upper control, lower control 2 removes Name[3]. When the sender is
        /// the upper control the index stays 0, and Name[0] is removed.
        /// </summary>
        private void UserControl_Name_Delete(object sender, RoutedEventArgs e)
        {
            int _iUpChildIndex = 0;
            int _iDownChildIndex = 0;
            foreach (WEdit_Name ctrlWEdit_People in StackPanel_Name_Up.Children)
            {
                if (ctrlWEdit_People == sender as WEdit_Name)
                {
                    // Removes the data first; the control replacement that follows mirrors the
                    // shift in the list.
                    xGrobal.GetGlobal().TempCard.Name.Remove(_iUpChildIndex);
                    DeleteNameGroup_UpPanel(_iUpChildIndex);
                    break;
                }
                _iUpChildIndex++;                
            }

            foreach (WEdit_Name ctrlWEdit_People in StackPanel_Name_Down.Children)
            {
                if (ctrlWEdit_People.GetType() == typeof(WEdit_Name))
                {
                    if (ctrlWEdit_People == sender as WEdit_Name)
                    {
                        xGrobal.GetGlobal().TempCard.Name.Remove(_iUpChildIndex + _iDownChildIndex);
                        DeleteNameGroup_DownPanel(_iDownChildIndex);
                        break;
                    }                    
                }
                _iDownChildIndex++;
            }

            // Visibility is recomputed because every later control has moved one position toward
            // the top.
            CheckUIVisibility_Name();
            CheckAdderBNVisibility_Name();
        }
        /// <summary>
        /// Finds the sender's position. DeleteOrganizationGroup removes both the data and the
        /// control at that index.
        /// </summary>
        private void UserControl_Organization_Delete(object sender, RoutedEventArgs e)
        {
            int _iChildIndex = 0;
            foreach (WEdit_Organize ctrlWEdit_People in StackPanel_Organization.Children)
            {
                if (ctrlWEdit_People == sender as WEdit_Organize)
                {
                    DeleteOrganizationGroup(_iChildIndex);
                    break;
                }
                _iChildIndex++;
            }

            CheckUIVisibility_Organize();
        }
        /// <summary>
        /// Replaces the upper control after the first group is deleted. The group is read from the
        /// lower control at the given index (0 from the delete handler) before that control is
        /// removed. With index 0, the former second group therefore moves into a new upper control,
        /// and a fresh empty lower control is appended to keep MAX_NAME - 1 lower controls. New
        /// controls get the same four handlers and the project's layout font size.
        /// </summary>
        private void DeleteNameGroup_UpPanel(int iUpChildIndex)
        {
            WEdit_Name _delWEdit_Name = ((WEdit_Name)StackPanel_Name_Down.Children[iUpChildIndex]);
            WSNameGroup aNameGroup = _delWEdit_Name.GetGroup();
            // Both removals happen before the new controls are added, so the upper panel is
            // briefly empty.
            StackPanel_Name_Up.Children.RemoveAt(iUpChildIndex);
            StackPanel_Name_Down.Children.RemoveAt(0);

            m_WEdit_Name = new WEdit_Name();
            m_WEdit_Name.Name_Delete += new RoutedEventHandler(UserControl_Name_Delete);
            m_WEdit_Name.Name_AddGroup += new RoutedEventHandler(AddGroup_Name);
            m_WEdit_Name.Name_MovePre += new RoutedEventHandler(UserControl_Name_MovePre);
            m_WEdit_Name.Name_MoveNext += new RoutedEventHandler(UserControl_Name_MoveNext);
            m_WEdit_Name.InitialUIElement();
            m_WEdit_Name.SetGroup(ref aNameGroup);
            if (GetSystem().GetCurrProject() != null)
                m_WEdit_Name.SetTextFont((int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize);
            StackPanel_Name_Up.Children.Add(m_WEdit_Name);
            m_WEdit_Name = null;

            m_WEdit_Name = new WEdit_Name();
            m_WEdit_Name.Name_Delete += new RoutedEventHandler(UserControl_Name_Delete);
            m_WEdit_Name.Name_AddGroup += new RoutedEventHandler(AddGroup_Name);
            m_WEdit_Name.Name_MovePre += new RoutedEventHandler(UserControl_Name_MovePre);
            m_WEdit_Name.Name_MoveNext += new RoutedEventHandler(UserControl_Name_MoveNext);
            m_WEdit_Name.InitialUIElement();
            if (GetSystem().GetCurrProject() != null)
                m_WEdit_Name.SetTextFont((int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize);
            StackPanel_Name_Down.Children.Add(m_WEdit_Name);
            m_WEdit_Name = null;
        }
        /// <summary>
        /// Removes one lower control and appends an empty one at the end, so the count stays at
        /// MAX_NAME - 1. The controls after the removed one move up one place, matching the shift
        /// in TempCard.Name.
        /// </summary>
        private void DeleteNameGroup_DownPanel(int iDownChildIndex)
        {
            StackPanel_Name_Down.Children.RemoveAt(iDownChildIndex);

            m_WEdit_Name = new WEdit_Name();
            m_WEdit_Name.Name_Delete += new RoutedEventHandler(UserControl_Name_Delete);
            m_WEdit_Name.Name_AddGroup += new RoutedEventHandler(AddGroup_Name);
            m_WEdit_Name.Name_MovePre += new RoutedEventHandler(UserControl_Name_MovePre);
            m_WEdit_Name.Name_MoveNext += new RoutedEventHandler(UserControl_Name_MoveNext);
            m_WEdit_Name.InitialUIElement();
            if (GetSystem().GetCurrProject() != null)
                m_WEdit_Name.SetTextFont((int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize);
            StackPanel_Name_Down.Children.Add(m_WEdit_Name);
            m_WEdit_Name = null;
        }
        /// <summary>
        /// Removes the group from TempCard.Organization first, then the matching control. A fresh
        /// unbound control is appended so the panel keeps MAX_ORGANIZATION editors, and later
        /// controls move up one place to match the shifted list.
        /// </summary>
        private void DeleteOrganizationGroup(int iChildIndex)
        {
            xGrobal.GetGlobal().TempCard.Organization.Remove(iChildIndex);

            StackPanel_Organization.Children.RemoveAt(iChildIndex);
            m_WEdit_Organize = new WEdit_Organize();
            m_WEdit_Organize.Company_Delete += new RoutedEventHandler(UserControl_Organization_Delete);
            m_WEdit_Organize.AddGroup_Organization += new RoutedEventHandler(AddGroup_Organization);
            m_WEdit_Organize.Orgainize_MovePre += new RoutedEventHandler(UserControl_Orgainize_MovePre);
            m_WEdit_Organize.Orgainize_MoveNext += new RoutedEventHandler(UserControl_Orgainize_MoveNext);
            m_WEdit_Organize.InitialUIElement();
            if (GetSystem().GetCurrProject() != null)
                m_WEdit_Organize.SetTextFont((int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize);
            StackPanel_Organization.Children.Add(m_WEdit_Organize);
            m_WEdit_Organize = null;
        }
        
        /// <summary>
        /// Scans the MAX_NAME slots for the first whose group is null. It adds an empty group to
        /// TempCard.Name and binds it to the control for that slot: slot 0 is the upper control,
        /// and slot i is lower control i - 1. Returns 0 on success and -1 when no slot is null.
        /// With bFocus, both panels are laid out first so the newly shown control can take keyboard
        /// focus in its first text box.
        /// </summary>
        public int AddGroupData_Name(bool bFocus = false)
        {
            for (int i = 0; i < MAX_NAME; i++)
            {
                if (xGrobal.GetGlobal().TempCard.Name[i] == null)
                {
                    int ret = xGrobal.GetGlobal().TempCard.Name.AddEmpty();
                    MiriVio.WSNameGroup aGroup = xGrobal.GetGlobal().TempCard.Name[i];
                    if (i > 0)
                        m_WEdit_Name = StackPanel_Name_Down.Children[i - 1] as WEdit_Name;
                    else
                        m_WEdit_Name = StackPanel_Name_Up.Children[i] as WEdit_Name;
                    m_WEdit_Name.SetGroup(ref aGroup);
                    m_WEdit_Name = null;
                    CheckUIVisibility_Name();

                    if (bFocus)
                    {
                        // Layout is forced first because the control was collapsed until
                        // CheckUIVisibility_Name just made it visible.
                        StackPanel_Name_Down.UpdateLayout();
                        StackPanel_Name_Up.UpdateLayout();

                        if (i > 0)
                            ((WEdit_Name)StackPanel_Name_Down.Children[i - 1]).First.theText.Focus();
                        else
                            ((WEdit_Name)StackPanel_Name_Up.Children[i]).First.theText.Focus();
                    }
                    return 0;
                }
            }
            return -1;
        }
        /// <summary>
        /// Same slot search as the other overload, but it appends the given group (from an image
        /// selection) instead of an empty one. It also applies right-to-left flow for Arabic card
        /// sides before binding.
        /// </summary>
        public int AddGroupData_Name(WSNameGroup wsNameGroup, bool bToFocus = false)
        {
            for (int i = 0; i < MAX_NAME; i++)
            {
                if (xGrobal.GetGlobal().TempCard.Name[i] == null)
                {
                    int ret = xGrobal.GetGlobal().TempCard.Name.Add(wsNameGroup);
                    MiriVio.WSNameGroup aGroup = xGrobal.GetGlobal().TempCard.Name[i];
                    if (i > 0)
                        m_WEdit_Name = StackPanel_Name_Down.Children[i - 1] as WEdit_Name;
                    else
                        m_WEdit_Name = StackPanel_Name_Up.Children[i] as WEdit_Name;

                    SetGroupFlowDirection(aGroup);
                    m_WEdit_Name.SetGroup(ref aGroup);                 
                    m_WEdit_Name = null;
                    CheckUIVisibility_Name();

                    if (bToFocus)
                    {
                        StackPanel_Name_Down.UpdateLayout();
                        StackPanel_Name_Up.UpdateLayout();

                        if (i > 0)
                            ((WEdit_Name)StackPanel_Name_Down.Children[i - 1]).First.theText.Focus();
                        else
                            ((WEdit_Name)StackPanel_Name_Up.Children[i]).First.theText.Focus();

                    }


                    return 0;
                }
            }
            return -1;
        }
        /// <summary>
        /// Appends an empty organization group at the first null slot, binds organization control i
        /// to it and, if asked, focuses its company box after layout. Returns 0, or -1 when none of
        /// the MAX_ORGANIZATION slots is null.
        /// </summary>
        public int AddGroupData_Organization(bool bFocus = false)
        {
            for (int i = 0; i < MAX_ORGANIZATION; i++)
            {
                if (xGrobal.GetGlobal().TempCard.Organization[i] == null)
                {
                    int ret = xGrobal.GetGlobal().TempCard.Organization.AddEmpty();
                    MiriVio.WSGroup aGroup = xGrobal.GetGlobal().TempCard.Organization[i];
                    m_WEdit_Organize = StackPanel_Organization.Children[i] as WEdit_Organize;
                    m_WEdit_Organize.SetGroup(ref aGroup, null);
                    m_WEdit_Organize = null;
                    CheckUIVisibility_Organize();

                    if (bFocus)
                    {
                        StackPanel_Organization.UpdateLayout();
                        ((WEdit_Organize)StackPanel_Organization.Children[i]).Company.theText.Focus();                        
                    }
                    return 0;
                }
            }
            return -1;
        }
        /// <summary>
        /// Appends a given organization group at the first free slot. When wcfc names a field
        /// category, that category's box in the new editor gets focus; WCFieldCateID.NULL means
        /// focus is left alone.
        /// </summary>
        public int AddGroupData_Organization(WSOrgianGroup wsOrgianGroup, MiriVio.WCFieldCateID wcfc = WCFieldCateID.NULL)
        {
            for (int i = 0; i < MAX_ORGANIZATION; i++)
            {
                if (xGrobal.GetGlobal().TempCard.Organization[i] == null)
                {
                    int ret = xGrobal.GetGlobal().TempCard.Organization.Add(wsOrgianGroup);
                    MiriVio.WSGroup aGroup = xGrobal.GetGlobal().TempCard.Organization[i];
                    m_WEdit_Organize = StackPanel_Organization.Children[i] as WEdit_Organize;
                    SetGroupFlowDirection(aGroup);
                    m_WEdit_Organize.SetGroup(ref aGroup, null);
                    m_WEdit_Organize = null;
                    CheckUIVisibility_Organize();
                    
                    if (wcfc != MiriVio.WCFieldCateID.NULL)
                    {
                        StackPanel_Organization.UpdateLayout();
                        SetAddList_OrganizationFocus(wcfc, i);
                    }

                    return 0;
                }
            }
            return -1;
        }
        /// <summary>
        /// Only Company, Position and Department have a box to focus; any other category leaves
        /// focus unchanged.
        /// </summary>
        private void SetAddList_OrganizationFocus(MiriVio.WCFieldCateID wcfc, int iIndex)
        {
            switch (wcfc)
            {
                case WCFieldCateID.Company:
                    ((WEdit_Organize)StackPanel_Organization.Children[iIndex]).Company.theText.Focus();
                    break;
                case WCFieldCateID.Position:
                    ((WEdit_Organize)StackPanel_Organization.Children[iIndex]).Position.theText.Focus();
                    break;
                case WCFieldCateID.Department:
                    ((WEdit_Organize)StackPanel_Organization.Children[iIndex]).Department.theText.Focus();
                    break;
            }
            
        }
        /// <summary>
        /// Swaps a name group with the next one. The data is exchanged at once. The two visible
        /// controls start their move animations, and two new controls already bound to the swapped
        /// groups are stored in m_AnimationCompleteAction, which Name_GroupAnnComplete applies once
        /// both animations have finished. The last lower control has no next group, so nothing
        /// happens for it.
        /// </summary>
        private void UserControl_Name_MoveNext(object sender, RoutedEventArgs e)
        {

            if (sender.GetType() == typeof(WEdit_Name))
            {
                WEdit_Name _MoveNextWEdit = sender as WEdit_Name;
                // The upper control swaps with lower control 0 across panels. ParamUp holds the
                // moving group and goes to the lower panel, ParamDown holds the former second
                // group and goes to the upper panel, and Name[0] and Name[1] are exchanged.
                if (((StackPanel)_MoveNextWEdit.Parent).Name == "StackPanel_Name_Up")
                {
                    if (StackPanel_Name_Down.Children.Count > 0)
                    {
                        WEdit_Name _DownWEdit_Name = StackPanel_Name_Down.Children[0] as WEdit_Name;

                        _DownWEdit_Name.Name_GroupAnnComplete += new RoutedEventHandler(Name_GroupAnnComplete);
                        _DownWEdit_Name.RunAnimationMove(true, false);
                        _MoveNextWEdit.Name_GroupAnnComplete += new RoutedEventHandler(Name_GroupAnnComplete);
                        _MoveNextWEdit.RunAnimationMove(false, false);

                        m_WEdit_Name = new WEdit_Name();
                        m_WEdit_Name.Name_Delete += new RoutedEventHandler(UserControl_Name_Delete);
                        m_WEdit_Name.Name_AddGroup += new RoutedEventHandler(AddGroup_Name);
                        m_WEdit_Name.Name_MovePre += new RoutedEventHandler(UserControl_Name_MovePre);
                        m_WEdit_Name.Name_MoveNext += new RoutedEventHandler(UserControl_Name_MoveNext);
                        MiriVio.WSNameGroup aNameGroup = _DownWEdit_Name.GetGroup();
                        m_WEdit_Name.SetGroup(ref aNameGroup);
                        m_WEdit_Name.InitialUIElement();
                        m_WEdit_Name.EditFullName();

                        WEdit_Name _UpWEdit_Name = new WEdit_Name();
                        _UpWEdit_Name.Name_Delete += new RoutedEventHandler(UserControl_Name_Delete);
                        _UpWEdit_Name.Name_AddGroup += new RoutedEventHandler(AddGroup_Name);
                        _UpWEdit_Name.Name_MovePre += new RoutedEventHandler(UserControl_Name_MovePre);
                        _UpWEdit_Name.Name_MoveNext += new RoutedEventHandler(UserControl_Name_MoveNext);
                        MiriVio.WSNameGroup aCloneName = _MoveNextWEdit.GetGroup();
                        _UpWEdit_Name.SetGroup(ref aCloneName);
                        _UpWEdit_Name.InitialUIElement();
                        _UpWEdit_Name.EditFullName();

                        m_AnimationCompleteAction = new AnimationCompleteAction();
                        m_AnimationCompleteAction.ActionCrossPanel = true;
                        m_AnimationCompleteAction.CtrlIdx = 0;
                        m_AnimationCompleteAction.Action = AnnAction.MoveNext;
                        m_AnimationCompleteAction.ParamUp = _UpWEdit_Name;
                        m_AnimationCompleteAction.ParamDown = m_WEdit_Name;

                        // The data swap happens now; the controls change only when both animations
                        // report completion.
                        xGrobal.GetGlobal().TempCard.Name.Exchange(0, 1);
                    }
                }
                else
                {
                    // Lower control i shows Name[i + 1], so moving it down exchanges Name[i + 1]
                    // and Name[i + 2]. For example, i = 0 swaps Name[1] and Name[2].
                    for (int i = 0; i < StackPanel_Name_Down.Children.Count; i++)
                    {
                        if ((WEdit_Name)StackPanel_Name_Down.Children[i] == _MoveNextWEdit)
                        {
                            if ((i + 1) < StackPanel_Name_Down.Children.Count)
                            {
                                WEdit_Name _Next2WEdit_Name = StackPanel_Name_Down.Children[i + 1] as WEdit_Name;
                                _Next2WEdit_Name.Name_GroupAnnComplete += new RoutedEventHandler(Name_GroupAnnComplete);
                                _Next2WEdit_Name.RunAnimationMove(true, false);
                                _MoveNextWEdit.Name_GroupAnnComplete += new RoutedEventHandler(Name_GroupAnnComplete);
                                _MoveNextWEdit.RunAnimationMove(false, false);

                                m_WEdit_Name = new WEdit_Name();
                                m_WEdit_Name.Name_Delete += new RoutedEventHandler(UserControl_Name_Delete);
                                m_WEdit_Name.Name_AddGroup += new RoutedEventHandler(AddGroup_Name);
                                m_WEdit_Name.Name_MovePre += new RoutedEventHandler(UserControl_Name_MovePre);
                                m_WEdit_Name.Name_MoveNext += new RoutedEventHandler(UserControl_Name_MoveNext);
                                MiriVio.WSNameGroup aNameGroup = _Next2WEdit_Name.GetGroup();
                                m_WEdit_Name.SetGroup(ref aNameGroup);
                                m_WEdit_Name.InitialUIElement();
                                m_WEdit_Name.EditFullName();

                                WEdit_Name _NextWEdit_Name = new WEdit_Name();
                                _NextWEdit_Name.Name_Delete += new RoutedEventHandler(UserControl_Name_Delete);
                                _NextWEdit_Name.Name_AddGroup += new RoutedEventHandler(AddGroup_Name);
                                _NextWEdit_Name.Name_MovePre += new RoutedEventHandler(UserControl_Name_MovePre);
                                _NextWEdit_Name.Name_MoveNext += new RoutedEventHandler(UserControl_Name_MoveNext);
                                MiriVio.WSNameGroup aName = _MoveNextWEdit.GetGroup();
                                _NextWEdit_Name.SetGroup(ref aName);
                                _NextWEdit_Name.InitialUIElement();
                                _NextWEdit_Name.EditFullName();

                                // Within one panel, CtrlIdx is the upper of the two positions. The
                                // completion handler removes positions i and i + 1, then inserts
                                // ParamUp and then ParamDown at i. That leaves ParamDown (the
                                // former next group) at i and ParamUp (the moving group) at i + 1.
                                m_AnimationCompleteAction = new AnimationCompleteAction();
                                m_AnimationCompleteAction.ActionCrossPanel = false;
                                m_AnimationCompleteAction.CtrlIdx = i;
                                m_AnimationCompleteAction.Action = AnnAction.MoveNext;
                                m_AnimationCompleteAction.ParamUp = _NextWEdit_Name;
                                m_AnimationCompleteAction.ParamDown = m_WEdit_Name;

                                int _lidx = (i + 1);
                                xGrobal.GetGlobal().TempCard.Name.Exchange(_lidx, _lidx + 1);

                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Swaps a lower name group with the one above it. Lower control 0 crosses panels with the
        /// upper control and exchanges Name[1] and Name[0]. A lower control at i &gt; 0 swaps with
        /// lower control i - 1 and exchanges Name[i + 1] and Name[i]. As with moving down, only the
        /// data changes now; the replacement controls wait in m_AnimationCompleteAction.
        /// </summary>
        private void UserControl_Name_MovePre(object sender, RoutedEventArgs e)
        {
            if (sender.GetType() == typeof(WEdit_Name))
            {
                WEdit_Name _MovePreWEdit = sender as WEdit_Name;
                for (int i = 0; i < StackPanel_Name_Down.Children.Count; i++)
                {
                    if ((WEdit_Name)StackPanel_Name_Down.Children[i] == _MovePreWEdit)
                    {
                        if (i == 0)
                        {
                            if (StackPanel_Name_Down.Children.Count > 0)
                            {
                                WEdit_Name _UpWEdit_Name = StackPanel_Name_Up.Children[0] as WEdit_Name;
                                _UpWEdit_Name.Name_GroupAnnComplete += new RoutedEventHandler(Name_GroupAnnComplete);
                                _UpWEdit_Name.RunAnimationMove(false, false);
                                _MovePreWEdit.Name_GroupAnnComplete += new RoutedEventHandler(Name_GroupAnnComplete);
                                _MovePreWEdit.RunAnimationMove(true, false);

                                WEdit_Name _DownWEdit_Name = new WEdit_Name();
                                _DownWEdit_Name.Name_Delete += new RoutedEventHandler(UserControl_Name_Delete);
                                _DownWEdit_Name.Name_AddGroup += new RoutedEventHandler(AddGroup_Name);
                                _DownWEdit_Name.Name_MovePre += new RoutedEventHandler(UserControl_Name_MovePre);
                                _DownWEdit_Name.Name_MoveNext += new RoutedEventHandler(UserControl_Name_MoveNext);
                                MiriVio.WSNameGroup aNameGroup = _MovePreWEdit.GetGroup();
                                _DownWEdit_Name.SetGroup(ref aNameGroup);
                                _DownWEdit_Name.InitialUIElement();
                                _DownWEdit_Name.EditFullName();

                                WEdit_Name _newWEdit_Name = new WEdit_Name();
                                _newWEdit_Name.Name_Delete += new RoutedEventHandler(UserControl_Name_Delete);
                                _newWEdit_Name.Name_AddGroup += new RoutedEventHandler(AddGroup_Name);
                                _newWEdit_Name.Name_MovePre += new RoutedEventHandler(UserControl_Name_MovePre);
                                _newWEdit_Name.Name_MoveNext += new RoutedEventHandler(UserControl_Name_MoveNext);
                                MiriVio.WSNameGroup aName = _UpWEdit_Name.GetGroup();
                                _newWEdit_Name.SetGroup(ref aName);
                                _newWEdit_Name.InitialUIElement();
                                _newWEdit_Name.EditFullName();

                                // Cross-panel case: ParamUp, holding the old upper group, goes
                                // into the lower panel at 0, and ParamDown, holding the moving
                                // group, goes into the upper panel.
                                m_AnimationCompleteAction = new AnimationCompleteAction();
                                m_AnimationCompleteAction.ActionCrossPanel = true;
                                m_AnimationCompleteAction.CtrlIdx = 0;
                                m_AnimationCompleteAction.Action = AnnAction.MovePre;
                                m_AnimationCompleteAction.ParamUp = _newWEdit_Name;
                                m_AnimationCompleteAction.ParamDown = _DownWEdit_Name;

                                int _lidx = (i + 1);
                                xGrobal.GetGlobal().TempCard.Name.Exchange(_lidx, _lidx - 1);
                            }
                        }
                        else
                        {
                            if (i > 0)
                            {
                                WEdit_Name _UpWEdit_Name = StackPanel_Name_Down.Children[i - 1] as WEdit_Name;
                                _UpWEdit_Name.Name_GroupAnnComplete += new RoutedEventHandler(Name_GroupAnnComplete);
                                _UpWEdit_Name.RunAnimationMove(false, false);
                                _MovePreWEdit.Name_GroupAnnComplete += new RoutedEventHandler(Name_GroupAnnComplete);
                                _MovePreWEdit.RunAnimationMove(true, false);

                                WEdit_Name _DownWEdit_Name = new WEdit_Name();
                                _DownWEdit_Name.Name_Delete += new RoutedEventHandler(UserControl_Name_Delete);
                                _DownWEdit_Name.Name_AddGroup += new RoutedEventHandler(AddGroup_Name);
                                _DownWEdit_Name.Name_MovePre += new RoutedEventHandler(UserControl_Name_MovePre);
                                _DownWEdit_Name.Name_MoveNext += new RoutedEventHandler(UserControl_Name_MoveNext);
                                MiriVio.WSNameGroup aNameGroup = _MovePreWEdit.GetGroup();
                                _DownWEdit_Name.SetGroup(ref aNameGroup);
                                _DownWEdit_Name.InitialUIElement();
                                _DownWEdit_Name.EditFullName();

                                WEdit_Name _newWEdit_Name = new WEdit_Name();
                                _newWEdit_Name.Name_Delete += new RoutedEventHandler(UserControl_Name_Delete);
                                _newWEdit_Name.Name_AddGroup += new RoutedEventHandler(AddGroup_Name);
                                _newWEdit_Name.Name_MovePre += new RoutedEventHandler(UserControl_Name_MovePre);
                                _newWEdit_Name.Name_MoveNext += new RoutedEventHandler(UserControl_Name_MoveNext);
                                MiriVio.WSNameGroup aName = _UpWEdit_Name.GetGroup();
                                _newWEdit_Name.SetGroup(ref aName);
                                _newWEdit_Name.InitialUIElement();
                                _newWEdit_Name.EditFullName();

                                // CtrlIdx is i - 1. Inserting ParamUp and then ParamDown at that
                                // index puts the moving group (ParamDown) at i - 1 and the group
                                // that was above it at i.
                                m_AnimationCompleteAction = new AnimationCompleteAction();
                                m_AnimationCompleteAction.ActionCrossPanel = false;
                                m_AnimationCompleteAction.CtrlIdx = i - 1;
                                m_AnimationCompleteAction.Action = AnnAction.MovePre;
                                m_AnimationCompleteAction.ParamUp = _newWEdit_Name;
                                m_AnimationCompleteAction.ParamDown = _DownWEdit_Name;

                                int _lidx = (i + 1);
                                xGrobal.GetGlobal().TempCard.Name.Exchange(_lidx, _lidx - 1);

                                break;
                            }
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Pending control swap recorded by a move handler and applied when both animations finish.
        /// It holds the index of the upper position, whether the swap crosses the upper and lower
        /// name panels, the action, and the two replacement controls.
        /// </summary>
        private class AnimationCompleteAction
        {
            private int iCtrlIndex = 0;
            private bool bCrossPanel = false;
            private AnnAction eAction = AnnAction.Delete;
            private System.Object ObjParamUp;
            private System.Object ObjParamDown;

            public int CtrlIdx
            {
                get{return iCtrlIndex;}
                set{iCtrlIndex = value;}
            }
            public bool ActionCrossPanel
            {
                get { return bCrossPanel; }
                set { bCrossPanel = value; }
            }
            public System.Object ParamUp
            {
                get { return ObjParamUp; }
                set { ObjParamUp = value; }
            }
            public System.Object ParamDown
            {
                get { return ObjParamDown; }
                set { ObjParamDown = value; }
            }
            public AnnAction Action
            {
                get { return eAction; }
                set { eAction = value; }
            }
        }
        /// <summary>
        /// Kind of pending animation action; the completion handlers act only on MovePre and
        /// MoveNext.
        /// </summary>
        private enum AnnAction
        {
            None,
            MovePre,
            MoveNext,
            Delete,
        }
        /// <summary>
        /// Only one swap can be pending at a time. A new move replaces this record, and the
        /// completion handler clears it after acting.
        /// </summary>
        private AnimationCompleteAction m_AnimationCompleteAction = null;
        /// <summary>
        /// Counts completion events from the two animated name controls and, on the second one,
        /// replaces them with the prepared controls. A cross-panel swap removes and inserts at
        /// CtrlIdx in both panels, and CtrlIdx is 0 there. A same-panel swap removes two controls
        /// at CtrlIdx and inserts ParamUp and then ParamDown there, so ParamDown ends up first.
        /// Direction does not change the placement, because each move handler already chose which
        /// control is ParamUp.
        /// </summary>
        private void Name_GroupAnnComplete(object sender, RoutedEventArgs e)
        {
            m_iAnnCount++;
            if (m_AnimationCompleteAction != null)
            {
                switch (m_AnimationCompleteAction.Action)
                {
                    case AnnAction.MovePre:             
                        if (m_iAnnCount == 2)
                        {

                            if (m_AnimationCompleteAction.ActionCrossPanel)
                            {                                
                                StackPanel_Name_Down.Children.RemoveAt(m_AnimationCompleteAction.CtrlIdx);
                                StackPanel_Name_Up.Children.RemoveAt(m_AnimationCompleteAction.CtrlIdx);

                                StackPanel_Name_Down.Children.Insert(m_AnimationCompleteAction.CtrlIdx, m_AnimationCompleteAction.ParamUp as WEdit_Name);
                                StackPanel_Name_Up.Children.Insert(m_AnimationCompleteAction.CtrlIdx, m_AnimationCompleteAction.ParamDown as WEdit_Name);
                            }
                            else
                            {
                                StackPanel_Name_Down.Children.RemoveAt(m_AnimationCompleteAction.CtrlIdx);
                                StackPanel_Name_Down.Children.RemoveAt(m_AnimationCompleteAction.CtrlIdx);

                                StackPanel_Name_Down.Children.Insert(m_AnimationCompleteAction.CtrlIdx, m_AnimationCompleteAction.ParamUp as WEdit_Name);
                                StackPanel_Name_Down.Children.Insert(m_AnimationCompleteAction.CtrlIdx, m_AnimationCompleteAction.ParamDown as WEdit_Name);
                            }
                        }
                     break;                  
                    case AnnAction.MoveNext:
                        if (m_iAnnCount == 2)
                        {

                            if (m_AnimationCompleteAction.ActionCrossPanel)
                            {                                
                                StackPanel_Name_Down.Children.RemoveAt(m_AnimationCompleteAction.CtrlIdx);
                                StackPanel_Name_Up.Children.RemoveAt(m_AnimationCompleteAction.CtrlIdx);

                                StackPanel_Name_Down.Children.Insert(m_AnimationCompleteAction.CtrlIdx, m_AnimationCompleteAction.ParamUp as WEdit_Name);
                                StackPanel_Name_Up.Children.Insert(m_AnimationCompleteAction.CtrlIdx, m_AnimationCompleteAction.ParamDown as WEdit_Name);
                            }
                            else
                            {
                                StackPanel_Name_Down.Children.RemoveAt(m_AnimationCompleteAction.CtrlIdx);
                                StackPanel_Name_Down.Children.RemoveAt(m_AnimationCompleteAction.CtrlIdx);

                                StackPanel_Name_Down.Children.Insert(m_AnimationCompleteAction.CtrlIdx, m_AnimationCompleteAction.ParamUp as WEdit_Name);
                                StackPanel_Name_Down.Children.Insert(m_AnimationCompleteAction.CtrlIdx, m_AnimationCompleteAction.ParamDown as WEdit_Name);
                            }
                        }
                     break;         
                }
            }
            // After the second completion, the record and its control references are dropped and
            // visibility and add buttons are recomputed for the new order. The counter is then
            // reset, and a full collection is forced so the replaced controls can be reclaimed.
            if (m_iAnnCount == 2)
            {
                if (m_AnimationCompleteAction != null)
                {
                    m_AnimationCompleteAction.ParamDown = null;
                    m_AnimationCompleteAction.ParamUp = null;
                }
                m_AnimationCompleteAction = null;
                CheckUIVisibility_Name();

                m_iAnnCount = 0;
                GC.Collect();
                GC.WaitForFullGCComplete();
                GC.Collect();  
            }
        }
        /// <summary>
        /// Organization version of moving down. Controls i and i + 1 animate, Organization[i] and
        /// Organization[i + 1] are exchanged at once, and two new bound controls wait in
        /// m_AnimationCompleteAction. The last control does nothing.
        /// </summary>
        private void UserControl_Orgainize_MoveNext(object sender, RoutedEventArgs e)
        {
            if (sender.GetType() == typeof(WEdit_Organize))
            {
                WEdit_Organize _MoveNextWEdit = sender as WEdit_Organize;
                for (int i = 0; i < StackPanel_Organization.Children.Count; i++)
                {
                    if ((WEdit_Organize)StackPanel_Organization.Children[i] == _MoveNextWEdit)
                    {
                        if ((i + 1) < StackPanel_Organization.Children.Count)
                        {
                            WEdit_Organize _Next2WEdit_Organize = StackPanel_Organization.Children[i + 1] as WEdit_Organize;
                            _Next2WEdit_Organize.Organize_GroupAnnComplete += new RoutedEventHandler(Organize_GroupAnnComplete);
                            _Next2WEdit_Organize.RunAnimationMove(true, false);
                            _MoveNextWEdit.Organize_GroupAnnComplete += new RoutedEventHandler(Organize_GroupAnnComplete);
                            _MoveNextWEdit.RunAnimationMove(false, false);

                            m_WEdit_Organize = new WEdit_Organize();
                            m_WEdit_Organize.Company_Delete += new RoutedEventHandler(UserControl_Organization_Delete);
                            m_WEdit_Organize.AddGroup_Organization += new RoutedEventHandler(AddGroup_Organization);
                            m_WEdit_Organize.Orgainize_MovePre += new RoutedEventHandler(UserControl_Orgainize_MovePre);
                            m_WEdit_Organize.Orgainize_MoveNext += new RoutedEventHandler(UserControl_Orgainize_MoveNext);
                            MiriVio.WSGroup aGroup = _Next2WEdit_Organize.GetGroup();
                            m_WEdit_Organize.SetGroup(ref aGroup, null);
                            m_WEdit_Organize.InitialUIElement();

                            WEdit_Organize _NextWEdit_Organize = new WEdit_Organize();
                            _NextWEdit_Organize.Company_Delete += new RoutedEventHandler(UserControl_Organization_Delete);
                            _NextWEdit_Organize.AddGroup_Organization += new RoutedEventHandler(AddGroup_Organization);
                            _NextWEdit_Organize.Orgainize_MovePre += new RoutedEventHandler(UserControl_Orgainize_MovePre);
                            _NextWEdit_Organize.Orgainize_MoveNext += new RoutedEventHandler(UserControl_Orgainize_MoveNext);
                            MiriVio.WSGroup aGroup2 = _MoveNextWEdit.GetGroup();
                            _NextWEdit_Organize.SetGroup(ref aGroup2, null);
                            _NextWEdit_Organize.InitialUIElement();

                            m_AnimationCompleteAction = new AnimationCompleteAction();
                            m_AnimationCompleteAction.ActionCrossPanel = false;
                            m_AnimationCompleteAction.CtrlIdx = i;
                            m_AnimationCompleteAction.Action = AnnAction.MoveNext;
                            m_AnimationCompleteAction.ParamUp = _NextWEdit_Organize;
                            m_AnimationCompleteAction.ParamDown = m_WEdit_Organize;

                            // Organization control i shows Organization[i] directly, so no offset
                            // is needed, unlike the lower name panel.
                            xGrobal.GetGlobal().TempCard.Organization.Exchange(i, (i + 1));
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Organization version of moving up. Control i swaps with i - 1 and the data exchange is
        /// immediate. CtrlIdx is i - 1, so the completion handler's two removals and two inserts at
        /// that index leave the moving group (ParamDown) above the other. Control 0 does nothing.
        /// </summary>
        private void UserControl_Orgainize_MovePre(object sender, RoutedEventArgs e)
        {
            if (sender.GetType() == typeof(WEdit_Organize))
            {
                WEdit_Organize _MovePreWEdit = sender as WEdit_Organize;
                for (int i = 0; i < StackPanel_Organization.Children.Count; i++)
                {
                    if ((WEdit_Organize)StackPanel_Organization.Children[i] == _MovePreWEdit)
                    {
                        if (i > 0)
                        {
                            WEdit_Organize _UpWEdit_Organize = StackPanel_Organization.Children[i - 1] as WEdit_Organize;
                            _UpWEdit_Organize.Organize_GroupAnnComplete += new RoutedEventHandler(Organize_GroupAnnComplete);
                            _UpWEdit_Organize.RunAnimationMove(false, false);
                            _MovePreWEdit.Organize_GroupAnnComplete += new RoutedEventHandler(Organize_GroupAnnComplete);
                            _MovePreWEdit.RunAnimationMove(true, false);

                            WEdit_Organize _DownWEdit_Organize = new WEdit_Organize();
                            _DownWEdit_Organize.Company_Delete += new RoutedEventHandler(UserControl_Organization_Delete);
                            _DownWEdit_Organize.AddGroup_Organization += new RoutedEventHandler(AddGroup_Organization);
                            _DownWEdit_Organize.Orgainize_MovePre += new RoutedEventHandler(UserControl_Orgainize_MovePre);
                            _DownWEdit_Organize.Orgainize_MoveNext += new RoutedEventHandler(UserControl_Orgainize_MoveNext);
                            MiriVio.WSGroup aGroup = _MovePreWEdit.GetGroup();
                            _DownWEdit_Organize.SetGroup(ref aGroup, null);
                            _DownWEdit_Organize.InitialUIElement();

                            WEdit_Organize _newWEdit_Organize = new WEdit_Organize();
                            _newWEdit_Organize.Company_Delete += new RoutedEventHandler(UserControl_Organization_Delete);
                            _newWEdit_Organize.AddGroup_Organization += new RoutedEventHandler(AddGroup_Organization);
                            _newWEdit_Organize.Orgainize_MovePre += new RoutedEventHandler(UserControl_Orgainize_MovePre);
                            _newWEdit_Organize.Orgainize_MoveNext += new RoutedEventHandler(UserControl_Orgainize_MoveNext);
                            MiriVio.WSGroup aGroup2 = _UpWEdit_Organize.GetGroup();
                            _newWEdit_Organize.SetGroup(ref aGroup2, null);
                            _newWEdit_Organize.InitialUIElement();

                            m_AnimationCompleteAction = new AnimationCompleteAction();
                            m_AnimationCompleteAction.ActionCrossPanel = false;
                            m_AnimationCompleteAction.CtrlIdx = i - 1;
                            m_AnimationCompleteAction.Action = AnnAction.MovePre;
                            m_AnimationCompleteAction.ParamUp = _newWEdit_Organize;
                            m_AnimationCompleteAction.ParamDown = _DownWEdit_Organize;

                            xGrobal.GetGlobal().TempCard.Organization.Exchange(i, (i - 1));
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same counting as the name handler and shares m_iAnnCount with it. On the second
        /// event, in either direction, the two controls at CtrlIdx are removed and ParamUp and then
        /// ParamDown are inserted there, leaving ParamDown first. The record is then cleared,
        /// visibility recomputed and a collection forced.
        /// </summary>
        private void Organize_GroupAnnComplete(object sender, RoutedEventArgs e)
        {
            m_iAnnCount++;
            if (m_AnimationCompleteAction != null)
            {
                switch (m_AnimationCompleteAction.Action)
                {
                    case AnnAction.MovePre: 
                        if (m_iAnnCount == 2)
                        {
                            StackPanel_Organization.Children.RemoveAt(m_AnimationCompleteAction.CtrlIdx);
                            StackPanel_Organization.Children.RemoveAt(m_AnimationCompleteAction.CtrlIdx);

                            StackPanel_Organization.Children.Insert(m_AnimationCompleteAction.CtrlIdx, m_AnimationCompleteAction.ParamUp as WEdit_Organize);
                            StackPanel_Organization.Children.Insert(m_AnimationCompleteAction.CtrlIdx, m_AnimationCompleteAction.ParamDown as WEdit_Organize);

                        }
                        break;
                    case AnnAction.MoveNext:
                        if (m_iAnnCount == 2)
                        {
                            StackPanel_Organization.Children.RemoveAt(m_AnimationCompleteAction.CtrlIdx);
                            StackPanel_Organization.Children.RemoveAt(m_AnimationCompleteAction.CtrlIdx);

                            StackPanel_Organization.Children.Insert(m_AnimationCompleteAction.CtrlIdx, m_AnimationCompleteAction.ParamUp as WEdit_Organize);
                            StackPanel_Organization.Children.Insert(m_AnimationCompleteAction.CtrlIdx, m_AnimationCompleteAction.ParamDown as WEdit_Organize);
                        }
                        break;
                }
            }

            if (m_iAnnCount == 2)
            {
                if (m_AnimationCompleteAction != null)
                {
                    m_AnimationCompleteAction.ParamDown = null;
                    m_AnimationCompleteAction.ParamUp = null;
                }
                m_AnimationCompleteAction = null;
                CheckUIVisibility_Organize();

                m_iAnnCount = 0;
                GC.Collect();
                GC.WaitForFullGCComplete();
                GC.Collect(); 
            }
        }
        
        /// <summary>
        /// Construction stage 0 creates one upper name control and then MAX_NAME - 1 lower
        /// controls, each wired to the delete, add and move handlers.
        /// </summary>
        private void InitialEditUI_Name()
        {
            m_WEdit_Name = new WEdit_Name();
            m_WEdit_Name.Name_Delete += new RoutedEventHandler(UserControl_Name_Delete);
            m_WEdit_Name.Name_AddGroup += new RoutedEventHandler(AddGroup_Name);
            m_WEdit_Name.Name_MovePre += new RoutedEventHandler(UserControl_Name_MovePre);
            m_WEdit_Name.Name_MoveNext += new RoutedEventHandler(UserControl_Name_MoveNext);
            m_WEdit_Name.InitialUIElement();
            StackPanel_Name_Up.Children.Add(m_WEdit_Name);
            m_WEdit_Name = null;

            // MAX_NAME is set here, which is why it stays 0 until this stage runs; MAX_NAME groups
            // means one upper control plus MAX_NAME - 1 lower ones.
            MAX_NAME = (int)SHARE_GROUP_MAX_COUNT.SGMC_NAME;                       
            for (int i = 0; i < (MAX_NAME - 1); i++)
            {
                m_WEdit_Name = new WEdit_Name();
                m_WEdit_Name.Name_Delete += new RoutedEventHandler(UserControl_Name_Delete);
                m_WEdit_Name.Name_AddGroup += new RoutedEventHandler(AddGroup_Name);
                m_WEdit_Name.Name_MovePre += new RoutedEventHandler(UserControl_Name_MovePre);
                m_WEdit_Name.Name_MoveNext += new RoutedEventHandler(UserControl_Name_MoveNext);
                m_WEdit_Name.InitialUIElement();
                StackPanel_Name_Down.Children.Add(m_WEdit_Name);
                m_WEdit_Name = null;
            }
        }
        /// <summary>
        /// Construction stage 1 sets MAX_ORGANIZATION and creates that many organization controls
        /// in one panel, each wired to the delete, add and move handlers.
        /// </summary>
        private void InitialEditUI_Organize()
        {
            MAX_ORGANIZATION = (int)SHARE_GROUP_MAX_COUNT.SGMC_COMPANY;
            for (int i = 0; i < MAX_ORGANIZATION; i++)
            {
                m_WEdit_Organize = new WEdit_Organize();
                m_WEdit_Organize.Company_Delete += new RoutedEventHandler(UserControl_Organization_Delete);
                m_WEdit_Organize.AddGroup_Organization += new RoutedEventHandler(AddGroup_Organization);
                m_WEdit_Organize.Orgainize_MoveNext += new RoutedEventHandler(UserControl_Orgainize_MoveNext);
                m_WEdit_Organize.Orgainize_MovePre += new RoutedEventHandler(UserControl_Orgainize_MovePre);
                m_WEdit_Organize.InitialUIElement();
                StackPanel_Organization.Children.Add(m_WEdit_Organize);
                m_WEdit_Organize = null;
            }
        }
        /// <summary>
        /// Opens the file dialog directly when no logo is shown, or a change/delete menu otherwise;
        /// see SetProductLogoClick.
        /// </summary>
        private void Button_Logo_Click(object sender, RoutedEventArgs e)
        {
            SetProductLogoClick();
        }
      
        #region MenuItem
        /// <summary>
        /// Menu item that opens the logo file dialog; its header comes from the string table.
        /// </summary>
        private MenuItem MenuAdd_ChangeLogo()
        {
            MenuItem mi = new MenuItem();
            mi.Header = this.Text["IDE_CHANGELOGO"];
            mi.Click += new RoutedEventHandler(itemChangeLogo_Click);
            return mi;
        }
        private MenuItem MenuAdd_DeleteLogo()
        {
            MenuItem mi = new MenuItem();
            mi.Header = this.Text["IDE_DELETELOGO"];
            mi.Click += new RoutedEventHandler(itemDeleteLogo_Click);
            return mi;
        }
        /// <summary>
        /// Change-logo menu with two sub-items, load from file or take from the card. The second
        /// sub-item sends PartitialSelect_Add to the image view with true as the extra argument.
        /// </summary>
        private MenuItem MenuAdd_ChangeLogo_PublicCard()
        {
            MenuItem mi = new MenuItem();
            mi.Header = this.Text["IDE_CHANGELOGO"];
            MenuItem subItemFile = new MenuItem();
            subItemFile.Header = this.Text["IDE_LOGOGETFROMFILE"];
            subItemFile.Click += new RoutedEventHandler(itemChangeLogo_Click);
            mi.Items.Add(subItemFile);

            MenuItem subItemCard = new MenuItem();
            subItemCard.Header = this.Text["IDE_LOGOGETFROMCARD"];
            subItemCard.Click += new RoutedEventHandler(itemChangeLogoFromCard_Click);
            mi.Items.Add(subItemCard);

            return mi;
        }
        private MenuItem MenuAdd_LoadLogo_PublicCard_FromFile()
        {
            MenuItem mi = new MenuItem();
            mi.Header = this.Text["IDE_LOGOGETFROMFILE"];
            mi.Click += new RoutedEventHandler(itemChangeLogo_Click);
            return mi;
        }
        /// <summary>
        /// Same take-from-card action as the sub-item above, but this item is created disabled.
        /// </summary>
        private MenuItem MenuAdd_LoadLogo_PublicCard_FromCard()
        {
            MenuItem mi = new MenuItem();
            mi.Header = this.Text["IDE_LOGOGETFROMCARD"];
            mi.Click += new RoutedEventHandler(itemChangeLogoFromCard_Click);
            mi.IsEnabled = false;
            return mi;
        }
        private void contextMenu_Closed(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion        
        private void itemChangeLogo_Click(object sender, RoutedEventArgs e)
        {
            LogoChangeDlg();
        }
        /// <summary>
        /// Asks the image view, through the system event, to start a partial selection for the
        /// logo. The chosen region comes back as a byte array in OnMsgPassImagetoFieldofEdit, which
        /// loads it as the new logo.
        /// </summary>
        private void itemChangeLogoFromCard_Click(object sender, RoutedEventArgs e)
        {
            GetSystem().GetEvent().NotifyPassEventFieldToImageofEdit(this, xGrobal.wParamMem.PartitialSelect_Add, true);
        }
        /// <summary>
        /// Removes the logo by clearing ImageLogo, restoring the button's original content and
        /// marking the logo modified, so the next SaveCard writes an empty logo through SaveImage.
        /// </summary>
        private void itemDeleteLogo_Click(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                if (ImageLogo != null)
                {
                    ImageLogo = null;                    
                    Button_Logo.Content = BN_LogoOriginal;
                    xGrobal.GetGlobal().EnableImgLogoModify(true);
                }
            }
        }
        /// <summary>
        /// Decodes image bytes with OnLoad caching, which reads the whole stream during EndInit. A
        /// clone is then wrapped in a TransformedBitmap with no transform set. Any exception gives
        /// null. Unlike the file overload, no size limit is applied here.
        /// </summary>
        private TransformedBitmap Picload(byte[] bytes)
        {
            try
            {
                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.StreamSource = new MemoryStream(bytes);
                bmp.EndInit();

                TransformedBitmap tb = new TransformedBitmap();
                tb.BeginInit();
                tb.Source = bmp.Clone();
                tb.EndInit();
                bmp.StreamSource = null;
                bmp = null;
                return tb;
            }
            catch (Exception)
            {

                return null;
            }


        }
        /// <summary>
        /// Reads a whole file; FileShare.ReadWrite lets it open a file that another process holds
        /// open for writing. An empty file returns null. If the image's longer side exceeds the
        /// product's LogoMaxLength, the bytes are decoded again at a scale of LogoMaxLength /
        /// longer side; for example, a 1600 × 800 image with a limit of 400 gives a ratio of 0.25
        /// and a 400 × 200 result. Exceptions are logged to WEdit.log and return null.
        /// </summary>
        private TransformedBitmap Picload(string path)
        {
            try
            {
                BinaryReader br = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                FileInfo file = new FileInfo(path);
                byte[] buffer = br.ReadBytes((Int32)file.Length);
                br.Close();
                br.Dispose();
                // The buffer is read before this check; for an empty file it is simply discarded.
                if (file.Length == 0)
                {
                    file = null;
                    br = null;
                    return null;
                }

                file = null;
                br = null;
                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.StreamSource = new MemoryStream(buffer);
                bmp.EndInit();                

                double originalWidth = Math.Max(bmp.PixelWidth, bmp.PixelHeight);
                if (originalWidth > this.GetSystem().GetProduct().LogoMaxLength)
                {
                    var rzRatio = this.GetSystem().GetProduct().LogoMaxLength / originalWidth;
                    bmp = ResizeImg(buffer, Convert.ToInt32(bmp.PixelWidth * rzRatio), Convert.ToInt32(bmp.PixelHeight * rzRatio));
                }

                TransformedBitmap tb = new TransformedBitmap();
                tb.BeginInit();
                tb.Source = bmp.Clone();
                tb.EndInit();
                bmp.StreamSource = null;
                bmp = null;
                return tb;
            }
            catch (Exception e)
            {
                this.GetSystem().WriteLog("WEdit.log", LOG_LEVEL.INFO, "Picload() error: " + e.Message);
                return (null);
            }


        }      
        /// <summary>
        /// Decodes the bytes directly at the requested pixel size. Setting both DecodePixelWidth
        /// and DecodePixelHeight fixes both dimensions, so the aspect ratio is kept only because
        /// the caller scales both by the same ratio. Returns null for null bytes.
        /// </summary>
        private BitmapImage ResizeImg(byte[] bytes, int inewWidth, int inewHeight)
        {
            if (bytes != null)
            {

                BitmapImage img = new BitmapImage();
                img.BeginInit();
                img.StreamSource = new MemoryStream(bytes);
                img.DecodePixelWidth = inewWidth;        //設定圖片寬度
                img.DecodePixelHeight = inewHeight;      //設定圖片高度
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.EndInit();
                return img;
            }
            return null;

        }
        /// <summary>
        /// Lets the user pick a JPEG, starting in the product's default export folder. The logo
        /// counts as modified only after the picked file loads, so a cancelled dialog or a failed
        /// load leaves the flags unchanged.
        /// </summary>
        private void LogoChangeDlg()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // Set filter for file extension and default file extension
            dlg.DefaultExt = ".jpg";
            dlg.Filter = "JPEG (.jpg)|*.jpg";
            dlg.InitialDirectory = GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_DEFAULT_EXPORT);
            Nullable<bool> result = dlg.ShowDialog();
            if (result == true)
            {
                // Open document
                string filename = dlg.FileName;
                if (LoadLogo(filename))
                {
                    xGrobal.GetGlobal().EnableImgLogoModify(true);
                }
            }
        }

        /// <summary>
        /// Shows the stored logo of the card being edited, taken as a file path string; nothing is
        /// done when there is no stored card.
        /// </summary>
        private void UpdateLogo()
        {
            if (m_CurrentCardForSave != null)
                LoadLogo(m_CurrentCardForSave.Logo.ToString());
        }
        /// <summary>
        /// Loads a logo from bytes, used for a region cut from the card image. Picload reports a
        /// decoding failure as null rather than an exception, so in that case this still returns
        /// true and the button shows an image with no source.
        /// </summary>
        private bool LoadLogo(byte[] Bitbmp)
        {

            try
            {
                ImageLogo = Picload(Bitbmp);
                Button_Logo.Content = new Image() { Source = ImageLogo };

                return true;
            }
            catch (Exception e)
            {
                GetSystem().WriteLog("WEdit.log", LOG_LEVEL.INFO, "ReadPic Error, Because of:" + e.Message);

                return false;
            }
        }
        /// <summary>
        /// A null, empty or nonexistent path restores the default button content and returns true.
        /// An existing file that fails to decode returns false, after putting an image with no
        /// source on the button. Other exceptions are logged and return false.
        /// </summary>
        private bool LoadLogo(string strPath)
        {

            try
            {
                if (!String.IsNullOrEmpty(strPath) && File.Exists(strPath))
                {
                    ImageLogo = Picload(strPath);
                    Button_Logo.Content = new Image() { Source = ImageLogo };
                    if (ImageLogo == null)
                        return false;
                }
                else
                {
                    Button_Logo.Content = BN_LogoOriginal;
                }

                return true;
            }
            catch (Exception e)
            {
                GetSystem().WriteLog("WEdit.log", LOG_LEVEL.INFO, "ReadPic Error, Because of:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// A project switch can change the layout font size, so the label column widths are
        /// rechecked; the two log lines bracket that call.
        /// </summary>
        private void WEditPanel_OnCurrProjectChange(object sender, ProjectChangeEventArgs e)
        {
            WSBSystem.WSSystem.GetSystem().WriteLog("Main", LOG_LEVEL.INFO, "project change WEditPanel_OnCurrProjectChange s");
            SentFontChangeMsg();
            WSBSystem.WSSystem.GetSystem().WriteLog("Main", LOG_LEVEL.INFO, "project change WEditPanel_OnCurrProjectChange e");
        }
        /// <summary>
        /// Changes to the general options go through the same font-size check.
        /// </summary>
        private void WEditPanel_OnGeneralOptionModify(object sender, EventArgs e)
        {
            SentFontChangeMsg();
        }
        private void ScrollView_PreMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }
        /// <summary>
        /// Recomputes the label column widths for the current project's font size, but only when
        /// the new left width differs from the stored one, so a repeat call with the same size does
        /// nothing. The titles get the font size plus 3 (12 gives 15), both widths are stored in
        /// the shared state, and the size is broadcast through the grid-length event.
        /// </summary>
        private void SentFontChangeMsg()
        {
            if (GetSystem().GetCurrProject() != null)
            {
                if (GetSystem().GetCurrProject().GetProjectSetting() != null)
                {
                    var CurrentLeftFieldNameFontSize = GetFontSizeChange_LeftCateGridLength((int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize);
                    if (CurrentLeftFieldNameFontSize != xGrobal.GetGlobal().GL_LeftFieldCate)
                    {
                        NameGroupTitle.FontSize = (int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize + 3;
                        OrganGroupTitle.FontSize = (int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize + 3;
                        xGrobal.GetGlobal().GL_LeftFieldCate = GetFontSizeChange_LeftCateGridLength((int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize);

                        xGrobal.GetGlobal().GL_RightFieldCate = GetFontSizeChange_RightCateGridLength((int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize);
                        xGrobal.GetGlobal().GetEvent().NotifyPassEventGridLengthChange(this, (int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize);
                    }
                }
            }
        }
        /// <summary>
        /// Column width in pixels for the left labels: the measured width of the longest left label
        /// at this font size, plus 21. For example, a label measuring 87.6 pixels is truncated to
        /// 87 and gives 108.
        /// </summary>
        public GridLength GetFontSizeChange_LeftCateGridLength(int iFontSize)
        {
            int iFontWidth = GetMaxUILength(m_MaxFieldString, iFontSize) + 21;

            GridLength aGridLength = new GridLength(iFontWidth, GridUnitType.Pixel);
            return aGridLength;
        }
        /// <summary>
        /// Same rule, applied to the longest right-column label.
        /// </summary>
        public GridLength GetFontSizeChange_RightCateGridLength(int iFontSize)
        {
            int iFontWidth = GetMaxUILength(m_MaxRightFieldString, iFontSize) + 21;

            GridLength aGridLength = new GridLength(iFontWidth, GridUnitType.Pixel);
            return aGridLength;

        }
        /// <summary>
        /// Measures with GDI+ on a 1 × 1 bitmap, using Arial at iFontSize in pixel units, and
        /// truncates the width to an int.
        /// </summary>
        public int GetMaxUILength(string strMaxString, int iFontSize)
        {
            System.Drawing.SizeF strSize;
            using (System.Drawing.Graphics g =
            System.Drawing.Graphics.FromImage(
            new System.Drawing.Bitmap(1, 1)))
            {
                strSize = g.MeasureString(strMaxString, new System.Drawing.Font("Arial", iFontSize,
                    System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel));
            }
            return (int)strSize.Width;
        }
         
        /// <summary>
        /// Encodes the image as JPEG at quality 90 into a byte array; the source is taken as a
        /// TransformedBitmap. Returns null for a null image.
        /// </summary>
        public byte[] BufferFromTransformedImageSource(ImageSource tranImg)
        {
            if (tranImg != null)
            {
                JpegBitmapEncoder imageEncoder = null;
                imageEncoder = new JpegBitmapEncoder();                
                imageEncoder.QualityLevel = 90;                
                imageEncoder.Frames.Add(
                    BitmapFrame.Create(tranImg as TransformedBitmap));

                var buffer = new byte[0];
                using (MemoryStream ms = new MemoryStream())
                {
                    // The encoder writes into a memory stream, and ToArray takes its bytes before
                    // the stream is disposed.
                    imageEncoder.Save(ms);
                    buffer = ms.ToArray();
                }
                imageEncoder = null;

                return buffer;
            }
            else
                return null;
        }
        /// <summary>
        /// Writes the logo into the given card: the encoded JPEG bytes when a logo is shown, or an
        /// empty string when it is not. An exception during encoding or update is logged and not
        /// rethrown.
        /// </summary>
        private void SaveImage(ref WSCard aCard)
        {
            {
                if (ImageLogo != null)
                {
                    try
                    {
                        byte[] buffer = BufferFromTransformedImageSource(ImageLogo);
                        aCard.UpdateImage(buffer, WSCard.CardImageType.CIT_LOGO);
                    }
                    catch (Exception e)
                    {
                        GetSystem().WriteLog("WEdit.log", LOG_LEVEL.INFO, "EditPanel SaveImage Fail" + e.Message);
                    }
                }
                else
                {
                    aCard.UpdateImage("", WSCard.CardImageType.CIT_LOGO);
                }
            }
        }
        /// <summary>
        /// Returns true when the card has something worth keeping, and false only when every check
        /// below finds it empty. First it pushes pending front, back or logo images into TempCard.
        /// If no image was modified but the stored card has any front, back or logo path, it
        /// returns true at once. Otherwise it sets IsPhonetic to match the current phonetic mode
        /// before testing.
        /// </summary>
        private bool WSCardItemIsNull(WSCard TempCard)
        {
            if (xGrobal.GetGlobal().IsImgModifyed)
            {
                if (xGrobal.GetGlobal().IsImgFrontModifyed || xGrobal.GetGlobal().IsImgBackModifyed)
                    WSBSystem.WSSystem.GetSystem().GetEvent().NotifyPassEventEditSaveImage(this, xGrobal.wParamMem.Save, ref TempCard);
                if (xGrobal.GetGlobal().IsImgLogoModifyed)
                    SaveImage(ref TempCard);
            }
            else
            {
                if (m_CurrentCardForSave != null)
                    if (m_CurrentCardForSave.Back_Pic != "" || m_CurrentCardForSave.Front_Pic != "" || m_CurrentCardForSave.Logo != "")
                        return true;
            }

            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP ||
                ThePhonetic == xGrobal.Phonetic.PRONU_KO)
            {
                TempCard.IsPhonetic = true;
            }
            else
                TempCard.IsPhonetic = false;

            // Every group and scalar field must be empty: no pictures, no group content, a blank
            // nickname, note and corporate number, and a birthday whose year is at most 1, as in
            // DateTime's default value.
            if (
                    !TempCard.IsBackPicExist &&
                    !TempCard.IsEditEmailable &&
                    !TempCard.IsFrontPicExist &&
                    !TempCard.IsEditOpenBrowserable &&
                    !TempCard.IsEditNameable &&
                    TempCard.IsEditCompanyEmpty() &&
                    !TempCard.IsEditOrganizationsable &&
                    !TempCard.IsEditUserCustomGroupsable &&
                    !TempCard.IsEditPhoneable &&
                    !TempCard.IsEditImsable &&
                    !TempCard.IsEditAddressable &&
                    !TempCard.IsEditDateable &&
                    !TempCard.IsEdifPic &&
                    !(TempCard.NickName.Trim() != "") &&
                    !(TempCard.Note.Trim() != "") &&
                    TempCard.Birthday.Year<=1 &&
                    !(TempCard.CorprationNum.ToOutput.Trim() != "") &&
                    !(TempCard.Back_Pic != "") &&
                    !(TempCard.Front_Pic != "") &&
                    !(TempCard.Logo != "")
                )
                return false;

            return true;
        }
        /// <summary>
        /// Commits or discards the edit in progress. TempEditCard and the email-recognition flag
        /// are cleared whenever the shared state exists; the rest is skipped in read-only mode or
        /// with no open project. Modified content is written to the database, an empty card is
        /// deleted (after confirmation for an existing card), and an unmodified new card is
        /// removed. Unless a card was deleted, OnMakeEdit then updates the stored card's status,
        /// and both card references are cleared.
        /// </summary>
        public void SaveCard()
        {
            if (xGrobal.GetGlobal() != null)
            {
                GetSystem().GetGlobalObj().TempEditCard = null;
                GetSystem().GetGlobalObj().IsEmailRecog = false;

                if (xGrobal.GetGlobal().IsReadOnly == false)
                {
                    if (GetSystem().GetCurrProject() != null)
                    {
                        // Computing this also pushes pending image changes into TempCard as a side
                        // effect.
                        bool IsCardItemNull = WSCardItemIsNull(xGrobal.GetGlobal().TempCard);
                        bool bIsWasteCard = false;
                        // Saved only when something changed and the card is not empty; the two
                        // conditions come from the shared modified flags and WSCardItemIsNull.
                        if ((xGrobal.GetGlobal().IsTextModifyed || xGrobal.GetGlobal().IsImgModifyed) && IsCardItemNull)
                        {

                            // The clone is given TempCard's CardID and marked
                            // CUF_MODIFY_ALL_TO_DB, and UpdateTime receives the three
                            // image-modified flags. Pending images are pushed into this clone too,
                            // as WSCardItemIsNull did for TempCard.
                            MiriVio.WSCard aCard = xGrobal.GetGlobal().TempCard.Clone(false);
                            aCard.CardID = xGrobal.GetGlobal().TempCard.CardID;

                            aCard.UserFor = CARD_USE_FOR.CUF_MODIFY_ALL_TO_DB;
                            aCard.UpdateTime(false, true, xGrobal.GetGlobal().IsImgLogoModifyed, xGrobal.GetGlobal().IsImgFrontModifyed, xGrobal.GetGlobal().IsImgBackModifyed);

                            if (xGrobal.GetGlobal().IsImgModifyed)
                            {
                                if (xGrobal.GetGlobal().IsImgFrontModifyed || xGrobal.GetGlobal().IsImgBackModifyed)
                                    WSBSystem.WSSystem.GetSystem().GetEvent().NotifyPassEventEditSaveImage(this, xGrobal.wParamMem.Save, ref aCard);
                                if (xGrobal.GetGlobal().IsImgLogoModifyed)
                                    SaveImage(ref aCard);
                            }
                           
                            MiriVio.WSCard aExistCard = null;
                            // For a card created in this session the new card is the target. The
                            // add is recorded under its source (same company or manual add), and
                            // the command returns to current-card editing. Otherwise the target is
                            // the stored card the clone came from.
                            if (m_EditCmd == WSBSystem.EditCmd.EC_NEWCARD || m_EditCmd == WSBSystem.EditCmd.EC_NEW_SAME_COMPANY_CARD)
                            {
                                aExistCard = m_aNewCard;
                                if (m_EditCmd == WSBSystem.EditCmd.EC_NEW_SAME_COMPANY_CARD)
                                    WSSystem.GetSystem().GetMatomoAnalytics().TrackAddCardCount(MatomoAnalytics.PADD_CARD_SOURCE.SameCompany, 1);
                                else if (m_EditCmd == WSBSystem.EditCmd.EC_NEWCARD)
                                    WSSystem.GetSystem().GetMatomoAnalytics().TrackAddCardCount(MatomoAnalytics.PADD_CARD_SOURCE.ManualAdd, 1);
                                m_EditCmd = WSBSystem.EditCmd.EC_CURRENT_CARD_EDIT;
                            }
                            else
                            {
                                aExistCard = m_CurrentCardForSave;
                            }
                            if (aExistCard != null)
                            {
                                // Without image changes, the clone's content replaces the target's
                                // in one call. With image changes, WasteCard is called on the
                                // target with the three image flags, ReplaceCard receives the same
                                // flags, and WasteCard is then called on the clone.
                                if (xGrobal.GetGlobal().IsImgModifyed == false)
                                {
                                    aExistCard.ReplaceCard(aCard);
                                }
                                else
                                {
                                    aExistCard.WasteCard(xGrobal.GetGlobal().IsImgLogoModifyed, xGrobal.GetGlobal().IsImgFrontModifyed, xGrobal.GetGlobal().IsImgBackModifyed);
                                    aExistCard.ReplaceCard(aCard, xGrobal.GetGlobal().IsImgLogoModifyed, xGrobal.GetGlobal().IsImgFrontModifyed, xGrobal.GetGlobal().IsImgBackModifyed);
                                    aCard.WasteCard();
                                }
                                // On success the collection gets the saved card. On failure the
                                // message is shown and the card is read back from the database by
                                // ContactID, with single quotes in the ID doubled for the SQL
                                // literal, so the collection holds the stored version.
                                WCSQLDB.WSResult aResult = GetSystem().GetDB().SetCard(WSBSystem.WSSystem.GetSystem().GetCurrProject().DBID, aExistCard, true);
                                if (aResult.Success)
                                {
                                    GetSystem().GetGlobalObj().CardCollection.Update(aExistCard);
                                }
                                else
                                {
                                    string strMessage = aResult.RetMsg;
                                    GetSystem().ShowMessageBox(Text["ID_SAVEFAIL"] + ": " + strMessage, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                                    List<WSCard> lstCard = null;
                                    WCSQLDB.QueryCondiction aCon = new WCSQLDB.QueryCondiction("ContactID = '" + aExistCard.CardID.ToString().Replace("'", "''") + "'");
                                    WCSQLDB.WSResult aResult2 = GetSystem().GetDB().GetCard(WSBSystem.WSSystem.GetSystem().GetCurrProject().DBID, aCon, out lstCard);
                                    if (aResult2.Success)
                                    {
                                        if (lstCard != null)
                                        {
                                            if (lstCard.Count > 0)
                                            {
                                                GetSystem().GetGlobalObj().CardCollection.Update(lstCard[0]);
                                            }
                                        }
                                    }
                                }

                                // Tags are told to save only when text changed. Both modified
                                // flags are reset afterwards, whether or not the write succeeded.
                                if (xGrobal.GetGlobal().IsTextModifyed)
                                    WSBSystem.WSSystem.GetSystem().GetEvent().NotifyPassEventFieldToTagofEdit(this, xGrobal.wParamMem.Save, null);
                                xGrobal.GetGlobal().EnableTextModify(false);
                                xGrobal.GetGlobal().EnableImgModify(false);


                            }                        
                        }
                        else if (IsCardItemNull == false)
                        {
                            // Empty card: a new card is deleted without asking, and an existing
                            // card only after the user confirms.
                            if (m_aNewCard != null)
                            {
                                bIsWasteCard = WasteNewCard();
                                GetSystem().GetEvent().NotifyCardCollectionChange(
                                    this,
                                    m_aNewCard,
                                    CardCollectionArgActions.Delete_ACT, WCSQLDB.SQLCommandState.sqlDelete);
                            }
                            else
                            {
                                // With no new card but the new-card command still set,
                                // WasteNewCard finds nothing to delete and only resets the command
                                // and flags.
                                if (m_EditCmd == WSBSystem.EditCmd.EC_NEWCARD)
                                {
                                    bIsWasteCard = WasteNewCard();
                                    GetSystem().GetEvent().NotifyCardCollectionChange(
                                        this,
                                        m_aNewCard,
                                        CardCollectionArgActions.Delete_ACT, WCSQLDB.SQLCommandState.sqlDelete);
                                }
                                else
                                {
                                    string strMessage = Text["IDE_SURE_DELETE_CONTACT"];
                                    if (
                                    WSBSystem.WSSystem.GetSystem().ShowMessageBox(strMessage, MessageBoxButton.YesNo, null, MessageBoxImage.Question)
                                    == MessageBoxResult.Yes)
                                    {
                                        bIsWasteCard = WasteCurrentCard();
                                        GetSystem().GetEvent().NotifyCardCollectionChange(
                                            this,
                                            m_CurrentCardForSave,
                                            CardCollectionArgActions.Delete_ACT, WCSQLDB.SQLCommandState.sqlDelete);
                                    }
                                    else
                                    {
                                        // Declining keeps the card and the editor. The
                                        // back-to-view flag is cleared, and the method returns
                                        // before OnMakeEdit and before the card references are
                                        // cleared.
                                        xGrobal.GetGlobal().IsBackVM = false;
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {

                            // Content present but nothing modified: an unsaved new card is still
                            // removed.
                            if (m_aNewCard != null)
                            {
                                bIsWasteCard = WasteNewCard();
                                GetSystem().GetEvent().NotifyCardCollectionChange(
                                    this,
                                    m_aNewCard,
                                    CardCollectionArgActions.Delete_ACT, WCSQLDB.SQLCommandState.sqlDelete);
                            }
                        }

                        //if EditView still live
                        if (bIsWasteCard == false)
                            OnMakeEdit();

                        // Both references are cleared, so the next SaveCard needs ReSetTempCard or
                        // a new command to set a target again.
                        m_aNewCard = null;
                        m_CurrentCardForSave = null;
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the card created for a new-card command and returns DeleteCard's result, or
        /// false when there is no such card. Before deletion the card is set to CC_READ and
        /// full-field write. Even with no card, the toolbar is told to recheck its page, the
        /// command returns to current-card editing and both modified flags are reset.
        /// </summary>
        private bool WasteNewCard()
        {
            bool ret = false;
            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                if (m_aNewCard != null)
                {
                    m_aNewCard.CardStauts = CARD_STATUS.CC_READ;
                    m_aNewCard.UserFor = CARD_USE_FOR.CUF_MODIFY_ALL_TO_DB;
                    ret = WSBSystem.WSSystem.GetSystem().DeleteCard(m_aNewCard, false);
                    m_aNewCard = null;
                }
                WSBSystem.WSSystem.GetSystem().GetEvent().NotifyPassEventFieldToToolBarofEdit(this, xGrobal.wParamMem.CheckPage, null);
                m_EditCmd = WSBSystem.EditCmd.EC_CURRENT_CARD_EDIT;
                xGrobal.GetGlobal().EnableTextModify(false);
                xGrobal.GetGlobal().EnableImgModify(false);
            }
            return ret;
        }
        /// <summary>
        /// Deletes the stored card being edited and drops TempCard. Status and write mode are set
        /// on TempCard, while DeleteCard receives m_CurrentCardForSave. The toolbar, command and
        /// flags are reset as in WasteNewCard.
        /// </summary>
        private bool WasteCurrentCard()
        {
            bool ret = false;
            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                if (m_CurrentCardForSave != null)
                {
                    xGrobal.GetGlobal().TempCard.CardStauts = CARD_STATUS.CC_READ;
                    xGrobal.GetGlobal().TempCard.UserFor = CARD_USE_FOR.CUF_MODIFY_ALL_TO_DB;
                    ret = WSBSystem.WSSystem.GetSystem().DeleteCard(m_CurrentCardForSave, false);
                    xGrobal.GetGlobal().TempCard = null;
                }
                WSBSystem.WSSystem.GetSystem().GetEvent().NotifyPassEventFieldToToolBarofEdit(this, xGrobal.wParamMem.CheckPage, null);
                m_EditCmd = WSBSystem.EditCmd.EC_CURRENT_CARD_EDIT;
                xGrobal.GetGlobal().EnableTextModify(false);
                xGrobal.GetGlobal().EnableImgModify(false);
            }
            return ret;
        }
        /// <summary>
        /// Copies fields from wsng into aNameGroup. First and last names are copied whenever
        /// present, the middle name only when the product displays it, and the two pronunciation
        /// names only in Japanese or Korean mode. Fields missing from wsng leave the target's
        /// fields untouched.
        /// </summary>
        private void SetNameGroup(WSNameGroup wsng, ref WSNameGroup aNameGroup)
        { 
            WSField aField = null;
            if (wsng[WCFieldCateID.Index_FirstName] != null)
            {
                aField = wsng[WCFieldCateID.Index_FirstName];
                aNameGroup.SetField(WCFieldCateID.Index_FirstName, ref aField);
            }

            if (wsng[WCFieldCateID.Index_LastName] != null)
            {
                aField = wsng[WCFieldCateID.Index_LastName];
                aNameGroup.SetField(WCFieldCateID.Index_LastName, ref aField);
            }


            if (WSSystem.GetSystem().GetProduct().IsDisplayMiddleName)
            {
                if (wsng[WCFieldCateID.Middle_Name] != null)
                {
                    aField = wsng[WCFieldCateID.Middle_Name];
                    aNameGroup.SetField(WCFieldCateID.Middle_Name, ref aField);
                }
            }
            if (ThePhonetic == xGrobal.Phonetic.PRONU_JP ||
                ThePhonetic == xGrobal.Phonetic.PRONU_KO)
            {
                if (wsng[WCFieldCateID.Pronu_Last_Name] != null)
                {
                    WSField aField_Furigana_Hurigana = wsng[WCFieldCateID.Pronu_Last_Name];
                    aNameGroup.SetField(WCFieldCateID.Pronu_Last_Name, ref aField_Furigana_Hurigana);
                }
                if (wsng[WCFieldCateID.Pronu_First_Name] != null)
                {
                    WSField aField_Furigana_HandGiven = wsng[WCFieldCateID.Pronu_First_Name];
                    aNameGroup.SetField(WCFieldCateID.Pronu_First_Name, ref aField_Furigana_HandGiven);
                }
            }
        }

        /// <summary>
        /// Tries to place an incoming name group into an existing empty one instead of adding a
        /// group. Controls are walked in display order, upper then lower, with _i as the matching
        /// index into TempCard.Name. A group counts as empty when its first and last names are
        /// empty, its middle name is empty or not displayed, and its pronunciation names are empty
        /// or phonetic mode is off. The first such group receives the fields and is rebound to its
        /// control.
        /// </summary>
        private bool IsToSetEmptyNameGroup(WSNameGroup wsng)
        {
            int _i = 0;
            foreach (WEdit_Name ctrlWEdit_Name in StackPanel_Name_Up.Children)
            {
                // Only groups below Name.Count are checked; the first control whose index is past
                // the list ends the walk, and false follows.
                if (xGrobal.GetGlobal().TempCard.Name.Count > _i)
                {
                    if (String.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Name[_i].FirstName) &&
                       String.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Name[_i].LastName))
                    {
                        if (String.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Name[_i].MiddleName) ||
                           !WSSystem.GetSystem().GetProduct().IsDisplayMiddleName)
                        {
                            if ((String.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Name[_i].FirstNamePhonetic) &&
                               String.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Name[_i].NamePhonetic) &&
                               String.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Name[_i].LastNamePhonetic))
                               || ((ThePhonetic != xGrobal.Phonetic.PRONU_JP) && (ThePhonetic != xGrobal.Phonetic.PRONU_KO)))
                            {
                                MiriVio.WSNameGroup aName = xGrobal.GetGlobal().TempCard.Name[_i];
                                SetNameGroup(wsng, ref aName);
                                ctrlWEdit_Name.SetGroup(ref aName);
                                return true;
                            }
                        }
                    }
                    _i++;
                }
                else
                    break;
            }
            foreach (WEdit_Name ctrlWEdit_Name in StackPanel_Name_Down.Children)
            {
                if (xGrobal.GetGlobal().TempCard.Name.Count > _i)
                {
                    if (String.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Name[_i].FirstName) &&
                       String.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Name[_i].LastName))
                    {
                        if (String.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Name[_i].MiddleName) ||
                           !WSSystem.GetSystem().GetProduct().IsDisplayMiddleName)
                        {
                            if ((String.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Name[_i].FirstNamePhonetic) &&
                               String.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Name[_i].NamePhonetic) &&
                               String.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Name[_i].LastNamePhonetic))
                               || ((ThePhonetic != xGrobal.Phonetic.PRONU_JP) && (ThePhonetic != xGrobal.Phonetic.PRONU_KO)))
                            {
                                MiriVio.WSNameGroup aName = xGrobal.GetGlobal().TempCard.Name[_i];
                                SetNameGroup(wsng, ref aName);
                                ctrlWEdit_Name.SetGroup(ref aName);

                                return true;
                            }
                        }
                    }
                    _i++;
                }
                else
                    break;
            }
            return false;
        }
        /// <summary>
        /// Fills the first organization group whose slot for the incoming category is empty.
        /// Company is matched when the field's CateID is Index_Company, and Department or Position
        /// by their own IDs. The field is set into the group, flow direction is applied and the
        /// control is rebound with the field. It returns false when no group qualifies, and the
        /// caller then adds a group.
        /// </summary>
        private bool IsToSetEmptyOrganizationField(WSField wsf)
        {
            // Position, Company
            int _i = 0;
            foreach (WEdit_Organize ctrlWEdit_Organize in StackPanel_Organization.Children)
            {
                if (xGrobal.GetGlobal().TempCard.Organization.Count > _i)
                {
                    if (String.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Organization[_i].Company) && wsf.CateID == WCFieldCateID.Index_Company ||
                       String.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Organization[_i].Department) && wsf.CateID == WCFieldCateID.Department ||
                       String.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Organization[_i].Position) && wsf.CateID == WCFieldCateID.Position)
                    {
                            WSGroup wsog = xGrobal.GetGlobal().TempCard.Organization[_i];
                            wsog.SetField(wsf.GetCateID(), ref wsf);
                            SetGroupFlowDirection(wsog);
                            ctrlWEdit_Organize.SetGroup(ref wsog, wsf);
                        return true;
                    }
                    _i++;
                }
                else
                    break;
            }            
            return false;
        }
        /// <summary>
        /// Positions the shared balloon tip just below the text box that got focus. The box origin
        /// is translated into ScrollView_Group coordinates and the vertical scroll offset is added,
        /// so the tip sits under the box within the scrolled content. If the tip is wider than the
        /// box, it is narrowed to the box width minus its left and right border.
        /// </summary>
        private void WEditPanel_OnMsgPassUintTextFocusEvent(object sender, EditViewInnerPassingEventArgs e)
        {
            TextBox aTBox = sender as TextBox;

            {
                Point aTBoxPoint;
                aTBoxPoint = new Point();
                aTBoxPoint = aTBox.TranslatePoint(new Point(), ScrollView_Group);

                if (xGrobalCanvasTip.GetxGrobalCanvasTip() != null)
                {
                    if (xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageTip.Width > aTBox.ActualWidth)
                        xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageTip.Width =
                            (aTBox.ActualWidth - (xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageBorder.BorderThickness.Left +
                                                  xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageBorder.BorderThickness.Right));

                    // In WPF a right-to-left box inside a left-to-right view has its origin at its
                    // right edge, so the tip is moved left by its own width to line up with that
                    // edge.
                    if (aTBox.FlowDirection == System.Windows.FlowDirection.RightToLeft && aTBox.FlowDirection != ScrollView_Group.FlowDirection)
                    {
                        xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Margin =
                            new Thickness(
                                            (aTBoxPoint.X - xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.ImageTip.Width) - GridInnerSpace_Group.Margin.Left,
                                            (aTBoxPoint.Y + aTBox.ActualHeight + ScrollView_Group.VerticalOffset), 0, 0);
                    }
                    else {
                        xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Margin =
                            new Thickness(
                                            (aTBoxPoint.X) - GridInnerSpace_Group.Margin.Left,
                                            (aTBoxPoint.Y + aTBox.ActualHeight + ScrollView_Group.VerticalOffset), 0, 0);
                    
                    }

                    //將Balloon Tip 設定在TextBox凸出來
                    if ((bool)e.wParam)
                    {
                        // The tip is made visible only when the message's wParam is true;
                        // otherwise its position is updated and its visibility left as it was.
                        xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }

        // on message from WEdit ToolBar
        private void OnMsgPassToolBartoFieldofEdit(object sender, EditViewEventArgs e)
        {

            // Only messages from the toolbar type whose wParam is a wParamMem are handled;
            // everything else is ignored.
            if (sender.GetType() == typeof(WEditToolBar))
            {
                if (e.wParam.GetType() == typeof(xGrobal.wParamMem))
                {
                    switch ((xGrobal.wParamMem)e.wParam)
                    {
                        // Going back to the list view and an explicit save both commit through
                        // SaveCard.
                        case xGrobal.wParamMem.BackVM:
                            {
                                SaveCard();
                                break;
                            }
                        case xGrobal.wParamMem.PreData:
                            {
                                WSBSystem.WSSystem.GetSystem().GetEvent().NotifyPassEventFieldToTagofEdit(this, xGrobal.wParamMem.PreData);
                                break;
                            }
                        case xGrobal.wParamMem.NextData:
                            {
                                WSBSystem.WSSystem.GetSystem().GetEvent().NotifyPassEventFieldToTagofEdit(this, xGrobal.wParamMem.NextData);
                                break;
                            }
                        case xGrobal.wParamMem.Save:
                            {
                                SaveCard();
                                break;
                            }
                        // Discards unsaved edits. The flags are reset first, the temp card's data
                        // is discarded, Update clones a fresh copy from the stored card and
                        // refreshes, and the image view is told to restore its state. With nothing
                        // modified, this does nothing.
                        case xGrobal.wParamMem.Recovery:
                            {
                                if (xGrobal.GetGlobal().IsTextModifyed || xGrobal.GetGlobal().IsImgModifyed)
                                {
                                    xGrobal.GetGlobal().EnableImgModify(false);
                                    xGrobal.GetGlobal().EnableTextModify(false);
                                    xGrobal.GetGlobal().TempCard.WasteCard();
                                    this.Update();
                                    GetSystem().GetEvent().NotifyPassEventFieldToImageofEdit(this, xGrobal.wParamMem.Recovery);
                                }
                                break;
                            }
                        case xGrobal.wParamMem.RecognitionAgain:
                            {
                                GetSystem().GetEvent().NotifyPassEventFieldToImageofEdit(this, xGrobal.wParamMem.RecognitionAgain);
                                break;
                            }
                        // PartitialSelect_Add, CheckPage and Keydown have no action here.
                        case xGrobal.wParamMem.PartitialSelect_Add:
                            {

                                break;
                            }
                        case xGrobal.wParamMem.CheckPage:
                            {

                                break;
                            }
                        case xGrobal.wParamMem.Keydown:
                            {
                                break;
                            }
                    }
                }
            }
        }

        // on message from WEdit tag
        private void OnMsgPassTagtoFieldofEdit(object sender, EditViewEventArgs e)
        {
            // Handles tag view messages. Save commits the card and then asks the toolbar to
            // recheck its page; CheckPage, and AddData with End, are forwarded to the toolbar.
            if (sender.GetType() == typeof(TagView))
            {
                if (e.wParam.GetType() == typeof(xGrobal.wParamMem))
                {
                    switch ((xGrobal.wParamMem)e.wParam)
                    {
                        case xGrobal.wParamMem.Save:
                            {
                                SaveCard();
                                WSBSystem.WSSystem.GetSystem().GetEvent().NotifyPassEventFieldToToolBarofEdit(this, xGrobal.wParamMem.CheckPage);
                                break;
                            }
                        case xGrobal.wParamMem.CheckPage:
                            {
                                WSBSystem.WSSystem.GetSystem().GetEvent().NotifyPassEventFieldToToolBarofEdit(this, xGrobal.wParamMem.CheckPage);
                                break;
                            }
                        case xGrobal.wParamMem.AddData:
                            {
                                switch ((xGrobal.lParamMem)e.lParam)
                                {
                                    case xGrobal.lParamMem.End:
                                        WSBSystem.WSSystem.GetSystem().GetEvent().NotifyPassEventFieldToToolBarofEdit(this, xGrobal.wParamMem.AddData, xGrobal.lParamMem.End);
                                        break;
                                }
                                break;
                            }
                    }
                }
            }
        }

        // on message from WEdit Image
        private void OnMsgPassImagetoFieldofEdit(object sender, EditViewEventArgs e)
        {
            // Handles image view messages. PartitialSelect_Add delivers a region read from the
            // card image as a field, a name group or raw logo bytes. RecognitionAgain brackets a
            // new recognition run: start and end are forwarded to the toolbar, and the editors are
            // refreshed at the end.
            if (sender.GetType() == typeof(ImageEdit))
            {
                if (e.wParam.GetType() == typeof(xGrobal.wParamMem))
                {
                    switch ((xGrobal.wParamMem)e.wParam)
                    {
                        case xGrobal.wParamMem.PartitialSelect_Add:
                            {
                                if (e.lParam.GetType() == typeof(WSField))
                                {
                                    WSField aField = (WSField)e.lParam;
                                    // Fields are routed by category to the group editor of their
                                    // kind. Each kind is accepted only while its group count is
                                    // below MaxCount, and the field is first given a new ID from
                                    // GetNewIDbyCate for its category.
                                    switch (aField.CateID)
                                    {
                                        case WCFieldCateID.Company:
                                        case WCFieldCateID.Position:
                                        case WCFieldCateID.Department:
                                            {
                                                // Organization fields first try an empty slot in an
                                                // existing group; otherwise a new group holding just
                                                // this field is appended and the matching box is
                                                // focused. Text is marked modified even when the
                                                // list is full and nothing was added.
                                                if (!IsToSetEmptyOrganizationField(aField))
                                                {
                                                    if (xGrobal.GetGlobal().TempCard.Organization.Count < xGrobal.GetGlobal().TempCard.Organization.MaxCount)
                                                    {                                                       
                                                        aField.ChangeFieldID(xGrobal.GetGlobal().TempCard.GetNewIDbyCate(aField.CateID));
                                                        WSOrgianGroup wsOgrianGroup = new WSOrgianGroup();
                                                        wsOgrianGroup.SetField(aField.GetCateID(), ref aField);

                                                        AddGroupData_Organization(wsOgrianGroup, aField.CateID);
                                                    }
                                                }
                                                xGrobal.GetGlobal().EnableTextModify(true);
                                                break;
                                            }
                                        case WCFieldCateID.Mobile:
                                        case WCFieldCateID.Company_Main_TEL:
                                        case WCFieldCateID.Office_TEL:
                                        case WCFieldCateID.Office_FAX:
                                        case WCFieldCateID.Home_TEL:
                                        case WCFieldCateID.Home_FAX:
                                        case WCFieldCateID.Other_FAX:
                                        case WCFieldCateID.Primary_TEL:
                                        case WCFieldCateID.Other_TEL:
                                        case WCFieldCateID.Pager:
                                            {
                                                if (xGrobal.GetGlobal().TempCard.Phone.Count < xGrobal.GetGlobal().TempCard.Phone.MaxCount)
                                                {
                                                    aField.ChangeFieldID(xGrobal.GetGlobal().TempCard.GetNewIDbyCate(aField.CateID));                                                    
                                                    m_WEdit_Phone.AddUintData(ref aField, true);
                                                    xGrobal.GetGlobal().EnableTextModify(true);
                                                }
                                                break;
                                            }
                                        case WCFieldCateID.Office_Address:
                                        case WCFieldCateID.Home_Address:
                                        case WCFieldCateID.Other_Address:
                                            {
                                                if (xGrobal.GetGlobal().TempCard.Address.Count < xGrobal.GetGlobal().TempCard.Address.MaxCount)
                                                {
                                                    aField.ChangeFieldID(xGrobal.GetGlobal().TempCard.GetNewIDbyCate(aField.CateID));                                                    
                                                    m_WEdit_Address.AddUintData(ref aField, true);
                                                    xGrobal.GetGlobal().EnableTextModify(true);
                                                }
                                                break;
                                            }
                                        case WCFieldCateID.Other_Email:
                                        case WCFieldCateID.Home_Email:
                                        case WCFieldCateID.Office_Email:
                                            {
                                                if (xGrobal.GetGlobal().TempCard.EMail.Count < xGrobal.GetGlobal().TempCard.EMail.MaxCount)
                                                {
                                                    aField.ChangeFieldID(xGrobal.GetGlobal().TempCard.GetNewIDbyCate(aField.CateID));
                                                    m_WEdit_Email.AddUintData(ref aField, true);
                                                    xGrobal.GetGlobal().EnableTextModify(true);
                                                }
                                                break;
                                            }
                                        case WCFieldCateID.HomePage:
                                        case WCFieldCateID.Home_Web:
                                        case WCFieldCateID.Other_Web:
                                        case WCFieldCateID.Blog:
                                        case WCFieldCateID.PersonInfo:
                                        case WCFieldCateID.Office_Web:
                                            {
                                                if (xGrobal.GetGlobal().TempCard.Web.Count < xGrobal.GetGlobal().TempCard.Web.MaxCount)
                                                {
                                                    aField.ChangeFieldID(xGrobal.GetGlobal().TempCard.GetNewIDbyCate(aField.CateID));
                                                    m_WEdit_Web.AddUintData(ref aField, true);
                                                    xGrobal.GetGlobal().EnableTextModify(true);
                                                }
                                                break;
                                            }
                                        case WCFieldCateID.YahooMessage:
                                        case WCFieldCateID.ICQ:
                                        case WCFieldCateID.Google_Talk:
                                        case WCFieldCateID.Msn:
                                        case WCFieldCateID.QQ:
                                        case WCFieldCateID.Skype:
                                        case WCFieldCateID.Jabber:
                                        case WCFieldCateID.AIM:
                                            {
                                                if (xGrobal.GetGlobal().TempCard.Ims.Count < xGrobal.GetGlobal().TempCard.Ims.MaxCount)
                                                {
                                                    aField.ChangeFieldID(xGrobal.GetGlobal().TempCard.GetNewIDbyCate(aField.CateID));
                                                    m_WEdit_Ims.AddUintData(ref aField, true);
                                                    xGrobal.GetGlobal().EnableTextModify(true);
                                                }
                                                break;
                                            }
                                        case WCFieldCateID.Corpate_Number:
                                            {
                                                // The corporate number is a single value, so it is
                                                // overwritten without a count check.
                                                xGrobal.GetGlobal().TempCard.CorprationNum.Update(aField);
                                                m_WEdit_Other.SetUintData_CN(ref aField, true);
                                                xGrobal.GetGlobal().EnableTextModify(true);
                                                break;
                                            }
                                    }
                                }
                                else if (e.lParam.GetType() == typeof(WSNameGroup))
                                {
                                    // A name group first tries an existing empty group. Otherwise
                                    // its field IDs are renumbered and it is appended when there
                                    // is room, and the text counts as modified only if
                                    // AddGroupData_Name returns 0.
                                    if (IsToSetEmptyNameGroup((WSNameGroup)e.lParam) == false)
                                    {
                                        WSNameGroup _CroppedImgSetNameGroupNewCatIDByRef = (WSNameGroup)e.lParam;
                                        CroppedImgSetNameGroupNewCatID(ref _CroppedImgSetNameGroupNewCatIDByRef);
                                        if (xGrobal.GetGlobal().TempCard.Name.Count < xGrobal.GetGlobal().TempCard.Name.MaxCount)
                                        {
                                            if (AddGroupData_Name((WSNameGroup)e.lParam, true) == 0)
                                                xGrobal.GetGlobal().EnableTextModify(true);
                                        }
                                    }
                                    else
                                        xGrobal.GetGlobal().EnableTextModify(true);
                                }
                                else if (e.lParam.GetType() == typeof(byte[]))
                                {
                                    // Raw bytes are a logo cut from the card image; the logo
                                    // counts as modified only when LoadLogo reports success.
                                    byte[] b = e.lParam as byte[];                                    
                                    if (LoadLogo(b))
                                    {
                                        xGrobal.GetGlobal().EnableImgLogoModify(true);
                                    }


                                }
                                break;
                            }
                        case xGrobal.wParamMem.RecognitionAgain:
                            {
                                if (e.lParam.GetType() == typeof(xGrobal.lParamMem))
                                {
                                    switch ((xGrobal.lParamMem)(e.lParam))
                                    {
                                        case xGrobal.lParamMem.Start:
                                            GetSystem().GetEvent().NotifyPassEventFieldToToolBarofEdit(this, xGrobal.wParamMem.RecognitionAgain, xGrobal.lParamMem.Start);
                                            break;
                                        // When recognition ends, the toolbar is told first, and
                                        // then all editors reload from TempCard.
                                        case xGrobal.lParamMem.End:
                                            GetSystem().GetEvent().NotifyPassEventFieldToToolBarofEdit(this, xGrobal.wParamMem.RecognitionAgain, xGrobal.lParamMem.End);
                                            UpdateUIData();
                                            break;
                                    }
                                }
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the Name, first, middle and last name fields of an incoming group new IDs from the
        /// temp card, each only while Name.Count is below MaxCount. Pronunciation fields keep their
        /// IDs.
        /// </summary>
        private void CroppedImgSetNameGroupNewCatID(ref WSNameGroup rGroup)
        {
            if (rGroup[WCFieldCateID.Name] != null)
            {
                if (xGrobal.GetGlobal().TempCard.Name.Count < xGrobal.GetGlobal().TempCard.Name.MaxCount)
                    rGroup[WCFieldCateID.Name].ChangeFieldID(xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.Name));
            }

            if (rGroup[WCFieldCateID.Index_FirstName] != null)
            {
                if (xGrobal.GetGlobal().TempCard.Name.Count < xGrobal.GetGlobal().TempCard.Name.MaxCount)
                    rGroup[WCFieldCateID.Index_FirstName].ChangeFieldID(xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.Index_FirstName));
            }

           

            if (rGroup[WCFieldCateID.Middle_Name] != null)
            {
                if (xGrobal.GetGlobal().TempCard.Name.Count < xGrobal.GetGlobal().TempCard.Name.MaxCount)
                    rGroup[WCFieldCateID.Middle_Name].ChangeFieldID(xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.Middle_Name));
            }

          

            if (rGroup[WCFieldCateID.Index_LastName] != null)
            {
                if (xGrobal.GetGlobal().TempCard.Name.Count < xGrobal.GetGlobal().TempCard.Name.MaxCount)
                    rGroup[WCFieldCateID.Index_LastName].ChangeFieldID(xGrobal.GetGlobal().TempCard.GetNewIDbyCate(WCFieldCateID.Index_LastName));
            }
        }

        /// <summary>
        /// Arms the one-time temp card reload done by the next ADD_SELECT_ACT collection change,
        /// but only while in edit view.
        /// </summary>
        private void WEditPanel_OnCategoryChange(object sender, CategoryChangeEventArgs e)
        {
            if (xGrobal.GetGlobal().IsEditView)
            {
                //set bool for ViewMode switched onece
                m_bIsCatChangeStart = true;
            }
        }

        /// <summary>
        /// BeginInvoke queues the handling on this panel's dispatcher and returns without waiting,
        /// so the handler runs after whatever the UI thread is currently doing.
        /// </summary>
        private void WEditPanel_OnCardCollectionChange(object sender, CardCollectionChangeEventArgs e)
        {

            object[] objArgs = new object[] { this, e };
            this.Dispatcher.BeginInvoke(new CardCollectionChangeDelegate(CardCollectionChangeDelegateMethod), objArgs);

        }
        /// <summary>
        /// In edit view, selecting a card tells the toolbar to recheck its page and reloads the
        /// editors from the new selection through Update. A null card is ignored.
        /// </summary>
        private void WEditPanel_OnCardSelectedChange(object sender, CardSelectChangeEventArgs e)
        {
            if (xGrobal.GetGlobal().IsEditView)
            {
                if (e.rCard != null)
                {                    
                    GetSystem().GetEvent().NotifyPassEventFieldToToolBarofEdit(this, xGrobal.wParamMem.CheckPage);
                    Update();
                }
            }
        }

        public delegate void CardCollectionChangeDelegate(object o, CardCollectionChangeEventArgs myArg);
        /// <summary>
        /// Runs on the UI thread. For ADD_SELECT_ACT while a card is being created, the new card is
        /// selected and the image view, toolbar and tag view receive AddData or CheckPage.
        /// Otherwise the temp card is reloaded once after a category change and the toolbar
        /// rechecks its page. Other actions and the list view are ignored.
        /// </summary>
        public void CardCollectionChangeDelegateMethod(object sender, CardCollectionChangeEventArgs CardCollectionChangeArg)
        {

            if (xGrobal.GetGlobal().IsEditView)
            {
                if (CardCollectionChangeArg.action == CardCollectionArgActions.ADD_SELECT_ACT)
                {
                    if (m_EditCmd == WSBSystem.EditCmd.EC_NEW_SAME_COMPANY_CARD || m_EditCmd == WSBSystem.EditCmd.EC_NEWCARD)                    
                    {                        
                        if (WSBSystem.WSSystem.GetSystem() != null)
                        {


                            List<WSCard> lstCard = new List<WSCard>();
                            lstCard.Add(m_aNewCard);
                            // The collection's selection becomes just the new card; the return
                            // value is not used.
                            bool ret = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.SetSelectCards(lstCard);
                            GetSystem().GetEvent().NotifyPassEventFieldToImageofEdit(this, xGrobal.wParamMem.AddData);
                            GetSystem().GetEvent().NotifyPassEventFieldToToolBarofEdit(this, xGrobal.wParamMem.CheckPage);
                            GetSystem().GetEvent().NotifyPassEventFieldToTagofEdit(this, xGrobal.wParamMem.AddData);
                        }
                    }
                    else
                    {
                        if (m_bIsCatChangeStart)
                        {
                            ReSetTempCard();
                            m_bIsCatChangeStart = false;
                        }
                        if (WSBSystem.WSSystem.GetSystem() != null)
                        {
                            GetSystem().GetEvent().NotifyPassEventFieldToToolBarofEdit(this, xGrobal.wParamMem.CheckPage);
                        }
                    }
                }
            }



        }
        /// <summary>
        /// Runs one construction stage per dispatcher idle event: 0 builds the names, 1 the
        /// organizations, 2 to 11 the other group editors (7 does nothing), and 12 computes the
        /// longest labels and applies the font size. Once the counter reaches EDIT_UI_COUNT no case
        /// matches and the counter stays there, so later idle events do nothing.
        /// </summary>
        private void ComponentDispatcher_ThreadIdle(object sender, EventArgs e)
        {
            switch (m_ProjReadyIdleTimes)
            {
                case 0:
                    InitialEditUI_Name();
                    break;
                case 1:
                    InitialEditUI_Organize();
                    break;
                case 2:
                    m_WEdit_Phone.InitialUIElements();
                    break;
                case 3:
                    m_WEdit_Address.InitialUIElements();
                    break;
                case 4:
                    m_WEdit_Email.InitialUIElements();
                    break;
                case 5:
                    m_WEdit_Web.InitialUIElements();
                    break;
                case 6:
                    m_WEdit_Ims.InitialUIElements();
                    break;
                case 7:
                    break;
                case 8:
                    m_WEdit_Date.InitialUIElements();
                    break;
                case 9:
                    m_WEdit_Other.InitialUIElements();
                    break;
                case 10:
                    m_WEdit_UserCustom.InitialUIElements();
                    break;
                case 11:
                    m_WEdit_Note.InitialUIElements();
                    break;
                case 12:
                    // The longest labels must be stored before SentFontChangeMsg, which measures
                    // them to size the label columns.
                    m_MaxFieldString = GeMaxCateString();
                    m_MaxRightFieldString = GetMaxStringByRightCatName();
                    SentFontChangeMsg();
                    break;

            }

            if (m_ProjReadyIdleTimes < EDIT_UI_COUNT)
                m_ProjReadyIdleTimes++;
        }
        /// <summary>
        /// Runs every stage not yet done, synchronously, so the editors exist before the detail
        /// view uses them. The stages are the same as in the idle handler, with a readying hint
        /// sent while they run. Stage 11 clears the hint, and stage 12 sends it again without
        /// clearing it.
        /// </summary>
        private void AddRestInitialUIElement()
        {
            while (m_ProjReadyIdleTimes < EDIT_UI_COUNT)
            {
                switch (m_ProjReadyIdleTimes)
                {
                    case 0:
                        GetSystem().GetEvent().NotifyCommand(this, WSBSystem.CMDID.CMShowHint, Text["ID_EDITREADYING"]);                        
                        InitialEditUI_Name();
                        break;
                    case 1:
                        GetSystem().GetEvent().NotifyCommand(this, WSBSystem.CMDID.CMShowHint, Text["ID_EDITREADYING"]);
                        InitialEditUI_Organize();
                        break;
                    case 2:
                        GetSystem().GetEvent().NotifyCommand(this, WSBSystem.CMDID.CMShowHint, Text["ID_EDITREADYING"]);
                        m_WEdit_Phone.InitialUIElements();
                        break;
                    case 3:
                        GetSystem().GetEvent().NotifyCommand(this, WSBSystem.CMDID.CMShowHint, Text["ID_EDITREADYING"]);
                        m_WEdit_Address.InitialUIElements();
                        break;
                    case 4:
                        GetSystem().GetEvent().NotifyCommand(this, WSBSystem.CMDID.CMShowHint, Text["ID_EDITREADYING"]);
                        m_WEdit_Email.InitialUIElements();
                        break;
                    case 5:
                        GetSystem().GetEvent().NotifyCommand(this, WSBSystem.CMDID.CMShowHint, Text["ID_EDITREADYING"]);
                        m_WEdit_Web.InitialUIElements();
                        break;
                    case 6:
                        GetSystem().GetEvent().NotifyCommand(this, WSBSystem.CMDID.CMShowHint, Text["ID_EDITREADYING"]);
                        m_WEdit_Ims.InitialUIElements();
                        break;
                    case 7:
                        break;
                    case 8:
                        GetSystem().GetEvent().NotifyCommand(this, WSBSystem.CMDID.CMShowHint, Text["ID_EDITREADYING"]);
                        m_WEdit_Date.InitialUIElements();
                        break;
                    case 9:
                        GetSystem().GetEvent().NotifyCommand(this, WSBSystem.CMDID.CMShowHint, Text["ID_EDITREADYING"]);
                        m_WEdit_Other.InitialUIElements();
                        break;
                    case 10:
                        GetSystem().GetEvent().NotifyCommand(this, WSBSystem.CMDID.CMShowHint, Text["ID_EDITREADYING"]);
                        m_WEdit_UserCustom.InitialUIElements();
                        break;
                    case 11:
                        m_WEdit_Note.InitialUIElements();
                        GetSystem().GetEvent().NotifyCommand(this, WSBSystem.CMDID.CMShowHint, "");                        
                        break;
                    case 12:
                        GetSystem().GetEvent().NotifyCommand(this, WSBSystem.CMDID.CMShowHint, Text["ID_EDITREADYING"]);                        
                        m_MaxFieldString = GeMaxCateString();
                        m_MaxRightFieldString = GetMaxStringByRightCatName();
                        SentFontChangeMsg();
                        break;

                }
                m_ProjReadyIdleTimes++;
            }
        }
        /// <summary>
        /// Entering the detail view finishes construction, sets the edit-view flag and prepares the
        /// card to edit, depending on e.Cmd: the current card, a new blank card, or a clone of the
        /// current card's company data. Any edit left from a previous detail view is saved first.
        /// New cards are added to the database, made current and selected before Update loads the
        /// temp card and refreshes the editors. Leaving the detail view only clears the edit-view
        /// flag.
        /// </summary>
        private void OnViewModeSwitch(object sender, SwitchModeEventArgs e)
        {
            //WEdit
            if (e.CurrentVM == ViewMode.VM_DETAIL)
            {
                AddRestInitialUIElement();

                xGrobal.GetGlobal().IsEditView = true;
                if (WSBSystem.WSSystem.GetSystem() != null)
                {
                    if (WSBSystem.WSSystem.GetSystem().GetCurrProject() != null)
                    {
                        bool isAdded = false;
                        //提高用履歷辨認有可能暫存在Global內的卡 換入Editview
                        if (GetSystem().GetGlobalObj().IsEmailRecog && GetSystem().GetGlobalObj().IdentifyCard != null)
                            GetSystem().GetGlobalObj().CardCollection.SetCurrentCard(GetSystem().GetGlobalObj().IdentifyCard);

                        // Read after the identify card may have been made current above.
                        MiriVio.WSCard aCard = GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();
                        MiriVio.WSCard newCard = null;
                        switch (e.Cmd)
                        {
                            case EditCmd.EC_NEWCARD:
                                {
                                    // For a new blank card, the previous edit is saved before the
                                    // card is built, while m_EditCmd and m_aNewCard still describe
                                    // the previous session.
                                    if (e.PreVM == ViewMode.VM_DETAIL)
                                        SaveCard();
                                    newCard = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB,
                                           GetSystem().GetGlobalObj().CardCollection.GetCurrentAddCategoryID(),
                                           GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel(),
                                           CARD_STATUS.CC_READ,
                                           CARD_SIDE_TYPE.CST_NOCARD, CARD_CREATE_TYPE.CCT_TYPE);
                                }
                                break;
                            // Same-company cards copy the current card's company data and are
                            // placed only in the current add category. With no current card, a
                            // blank card is made instead.
                            case EditCmd.EC_NEW_SAME_COMPANY_CARD:
                                if (GetSystem().GetGlobalObj().CardCollection.GetCurrentCard() != null)
                                {
                                    newCard = GetSystem().GetGlobalObj().CardCollection.GetCurrentCard().CloneSameCompany();
                                    newCard.Category.RemoveAll();
                                    newCard.Category.AddCate(GetSystem().GetGlobalObj().CardCollection.GetCurrentAddCategoryID());
                                }
                                else
                                    newCard = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB,
                                           GetSystem().GetGlobalObj().CardCollection.GetCurrentAddCategoryID(),
                                           GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel(),
                                           CARD_STATUS.CC_READ,
                                           CARD_SIDE_TYPE.CST_NOCARD, CARD_CREATE_TYPE.CCT_TYPE);
                                break;
                            case EditCmd.EC_CURRENT_CARD_EDIT:
                                break;
                        }
                            // For the other commands the previous edit is saved here, after the
                            // new card is built but before m_aNewCard is replaced, so SaveCard
                            // still targets the previous card.
                            if (e.PreVM == ViewMode.VM_DETAIL && e.Cmd != EditCmd.EC_NEWCARD)
                                SaveCard();

                        switch (e.Cmd)
                        {
                           
                            case EditCmd.EC_NEWCARD:
                            case EditCmd.EC_NEW_SAME_COMPANY_CARD:
                                {
                                    m_aNewCard = newCard;
                                    // This clone is replaced when Update calls ReSetTempCard,
                                    // which clones m_aNewCard again once it has been made the
                                    // collection's current card below.
                                    xGrobal.GetGlobal().TempCard = m_aNewCard.Clone(false);

                                    GetSystem().GetGlobalObj().GetActiveCtrol().PlusCount();

                                    List<WSCard> lstCard = new List<WSCard>();
                                    lstCard.Add(m_aNewCard);
                                    // AddCard takes the card by ref. Listeners are told of the
                                    // insert only when it succeeds, but the card is made current
                                    // and selected either way.
                                    isAdded = GetSystem().AddCard(ref m_aNewCard, false);
                                    if (isAdded)
                                    {
                                        GetSystem().GetEvent().NotifyCardInserted(this, lstCard, true);
                                    }
                                    if (lstCard.Count > 0)
                                        GetSystem().GetGlobalObj().CardCollection.SetCurrentCard(lstCard[0]);

                                    bool ret = GetSystem().GetGlobalObj().CardCollection.SetSelectCards(lstCard);
                                    GetSystem().GetEvent().NotifyCardSelectedChange(this, m_aNewCard);
                                    WSBSystem.WSSystem.GetSystem().GetEvent().NotifyPassEventFieldToToolBarofEdit(this, xGrobal.wParamMem.AddData, xGrobal.lParamMem.End);
                                }
                                break;
                            case EditCmd.EC_CURRENT_CARD_EDIT:
                                break;
                        }

                        Update();

                        GetSystem().GetEvent().NotifyPassEventFieldToToolBarofEdit(this, xGrobal.wParamMem.CheckPage);

                        GetSystem().GetEvent().NotifyPassEventFieldToImageofEdit(this, xGrobal.wParamMem.Initial);
                        // Recorded last, so any SaveCard call during this switch still saw the
                        // previous command.
                        m_EditCmd = e.Cmd;
                    }
                }
            }
            else
            {
                xGrobal.GetGlobal().IsEditView = false;

            }
        }

       
        /// <summary>
        /// After a refresh pass, resets the modified flags so that changes raised while loading the
        /// editors do not count as edits. When IsPrePhoneticModifyed is set, text is instead marked
        /// modified (unless read-only) and that flag is cleared. The toolbar then receives AddData
        /// with End.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                if (xGrobal.GetGlobal().IsPrePhoneticModifyed)
                {
                    if (xGrobal.GetGlobal().IsReadOnly == false)
                        xGrobal.GetGlobal().EnableTextModify(true);
                    xGrobal.GetGlobal().EnablePrePhoneticModify(false);
                }
                else
                    xGrobal.GetGlobal().EnableTextModify(false);
                xGrobal.GetGlobal().EnableImgModify(false);

                WSBSystem.WSSystem.GetSystem().GetEvent().NotifyPassEventFieldToToolBarofEdit(this, xGrobal.wParamMem.AddData, xGrobal.lParamMem.End);
            }
        }
        private void backgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
        }

        public delegate void backgroundWorker_DoWorkDelegate(object o, DoWorkEventArgs myArg);
        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke. With a temp card, the panel is shown
        /// and refreshed, and disabled while a sync is running. Without one, the panel is
        /// collapsed.
        /// </summary>
        private void backgroundWorker_DoWorkDelegateMethod(object sender, DoWorkEventArgs DoWorkEventArgs)
        {
            if (xGrobal.GetGlobal().TempCard != null)
            {
                this.Visibility = System.Windows.Visibility.Visible;                
                UpdateUIData();

                if (WSSystem.GetSystem().GetGlobalObj().IsGoogleSyncing)
                {
                    this.IsEnabled = false;
                }
                else
                    this.IsEnabled = true;
            }
            else
            {
                this.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Runs on the worker thread and does no data work itself. When cancellation is pending and
        /// a project is open, it marks the pass cancelled and returns. Otherwise it blocks on
        /// Dispatcher.Invoke while the UI thread performs the refresh.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            if (GetSystem().GetCurrProject() != null)
            {
                // Cancellation is honoured only while a project is open; without one, the UI pass
                // runs even if cancellation was requested.
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }
            }

            object[] objArgs = new object[] { this, e };
            // Invoke blocks the worker until the UI thread finishes, so RunWorkerCompleted resets
            // the flags only after the editors are filled.
            Dispatcher.Invoke(new backgroundWorker_DoWorkDelegate(backgroundWorker_DoWorkDelegateMethod), objArgs);

        }
        /// <summary>
        /// Marks a group right to left when it was read from a card side recognized with the Arabic
        /// character set. Other groups keep their current direction, since nothing here sets left
        /// to right.
        /// </summary>
        private void SetGroupFlowDirection(WSGroup aGroup)
        {
            if (aGroup != null && xGrobal.GetGlobal().TempCard != null)
            {
                if (xGrobal.GetGlobal().TempCard.FrontRecogCharSet == WRECOG_CharSet.PP_CHARSET_ARABIC &&
                     aGroup.CardSide == CARDSIDE.CS_FRONT)
                {
                    aGroup.FlowDirections = FlowDirection.RightToLeft;
                }
                else if (xGrobal.GetGlobal().TempCard.BackRecogCharSet == WRECOG_CharSet.PP_CHARSET_ARABIC &&
                    aGroup.CardSide == CARDSIDE.CS_BACK)
                {
                    aGroup.FlowDirections = FlowDirection.RightToLeft;
                }
            }
        }
        /// <summary>
        /// After a save that deleted nothing, this marks the stored card CC_NEW if it is not
        /// already. It updates the card's time, tells the tag view to save, refreshes the
        /// collection and writes 1 into the card's Status field in the database. Cards already in
        /// CC_NEW are left untouched.
        /// </summary>
        private void OnMakeEdit()
        {
            if (GetSystem() != null)
            {
                if (m_CurrentCardForSave != null)
                {
                    if (m_CurrentCardForSave.CardStauts != CARD_STATUS.CC_NEW)
                    {

                        WSField TempField = new WSField(WCFieldID.Status);
                        TempField.SetValue(1);
                        List<WSField> lstTempField = new List<WSField>();
                        lstTempField.Add(TempField);
                        m_CurrentCardForSave.CardStauts = CARD_STATUS.CC_NEW;
                        m_CurrentCardForSave.UpdateTime(false, true, false, false, false);
                        WSBSystem.WSSystem.GetSystem().GetEvent().NotifyPassEventFieldToTagofEdit(this, xGrobal.wParamMem.Save, null);
                        GetSystem().GetGlobalObj().CardCollection.Update(m_CurrentCardForSave);
                        GetSystem().GetDB().ModifyCardFields(this.GetSystem().GetCurrProject().DBID, m_CurrentCardForSave.LabelID, m_CurrentCardForSave.CardID, lstTempField);
                    }
                }
            }
        }
        #region UI Related
        /// <summary>
        /// Swallows right-button presses in the scroll area.
        /// </summary>
        private void ScrollView_Group_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }        
        /// <summary>
        /// Logo button behaviour: nothing happens for the PT_WCLINK product type. With the original
        /// content, the file dialog opens directly; with a logo shown, a menu with change and
        /// delete opens at once on the button.
        /// </summary>
        private void SetProductLogoClick()
        {
            System.Windows.Controls.ContextMenu lvContextMenu = new System.Windows.Controls.ContextMenu();

            lvContextMenu.Closed += new RoutedEventHandler(contextMenu_Closed);

            switch (GetSystem().GetProduct().ProductType)
            {
                // This product type returns before any menu is attached or opened.
                case (ProductType.PT_WCLINK):
                    return;
            }

            // Comparing against BN_LogoOriginal tells whether a logo image is currently shown on
            // the button.
            if (Button_Logo.Content == BN_LogoOriginal)
            {
                LogoChangeDlg();
            }
            else
            {
                lvContextMenu.Items.Add(MenuAdd_ChangeLogo());               
                lvContextMenu.Items.Add(MenuAdd_DeleteLogo());
                Button_Logo.ContextMenu = lvContextMenu;
                Button_Logo.ContextMenu.IsOpen = true;
            }
        }
        #endregion UI Related
    }
}
