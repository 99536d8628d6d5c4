/*
 * Shows a side panel of actions for the currently selected card: social network buttons, the
 * card's note, and a stack of action buttons built from the card's fields. The constructor
 * subscribes to system events, and each handler calls UpdateActionView, SetUISize or both.
 * UpdateActionView rebuilds the panel from CurrentCard by sorting its fields into per-action lists
 * by share group and adding one TextImageRelationBtn per field. IsProjReadOnly and
 * m_bIsCateRecycle decide whether the note may be edited. BtnEditNote_Click opens NoteEditDlg and,
 * on a changed note, writes the card to the database and the card collection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WSAImageView
{
    /// <summary>
    /// Action area partialview
    /// </summary>
    public partial class ActionArea : UserControl
    {
        /// <summary>
        /// Backing store for IsSocialNetWork. WPF bindings and styles call SetValue directly, so
        /// only assignments through the CLR setter also toggle the four social buttons.
        /// </summary>
        public static readonly DependencyProperty IsSocialNetWorkProperty =
          DependencyProperty.Register("IsSocialNetWork", typeof(bool), typeof(ActionArea));

        private MLG_WSAIMAGEVIEW m_Mlg = new MLG_WSAIMAGEVIEW();

        public ActionArea()
        {
            InitializeComponent();
            // Without a system instance no handlers are attached, so the panel is never refreshed
            // by events and keeps its initial state.
            if (GetSystem() != null)
            {
                GetSystem().GetEvent().OnGeneralOptionModify += new EventHandler(ActionArea_OnGeneralOptionModify);//跟新休閒設定
                GetSystem().GetEvent().OnCardSelectedChange += new WSBSystem.WSEvent.EventCardSelectedChange(ActionArea_OnCardSelectedChange);//當選卡片改變時
                GetSystem().GetEvent().OnViewModeSwitch += new WSBSystem.WSEvent.EventSwitchModeChange(ActionArea_OnViewModeSwitch);//Card列表轉換
                GetSystem().GetEvent().OnClientViewUpdateUI += new WSBSystem.WSEvent.EventClientViewUpdateUI(ActionArea_OnClientViewUpdateUI);//Update畫面
                GetSystem().GetEvent().OnCategoryChange += new WSBSystem.WSEvent.EventCategoryChange(ActionArea_OnCategoryChange);
                GetSystem().GetEvent().OnCurrProjectChange += new WSBSystem.WSEvent.EventProjectChange(ActionArea_OnCurrProjectChange);
                // Under Simplified Chinese the Sina Weibo button is moved to the front. This is
                // done only when the stack holds at least four children.
                if (GetSystem().GetProduct().UILanguage == MiriVio.WCUI_CharSet.CHINESE_SC)
                { //如果系統語系為簡體中文
                    //將新浪微博(中國)移至第1個位置
                    if (SocialStack.Children.Count >= 4)
                    {
                        // Removed before re-inserting because a WPF element can have only one
                        // parent, and inserting it while still a child would throw.
                        SocialStack.Children.Remove(SinaWeibo);
                        SocialStack.Children.Insert(0, SinaWeibo);
                    }
                }
            }
        }

        /// <summary>
        /// A project change only reapplies font sizes from the new project's settings. The action
        /// list is not rebuilt here.
        /// </summary>
        private void ActionArea_OnCurrProjectChange(object sender, WSBSystem.ProjectChangeEventArgs e)
        {
            GetSystem().WriteLog("Main", WSBUtility.LOG_LEVEL.DEBUG, "project change ActionArea_OnCurrProjectChange se");
            SetUISize();
            GetSystem().WriteLog("Main", WSBUtility.LOG_LEVEL.DEBUG, "project change ActionArea_OnCurrProjectChange e");
        }

        /// <summary>
        /// Access the language resource
        /// </summary>
        public MLG_WSAIMAGEVIEW Text
        {
            get
            {
                return m_Mlg;
            }
        }
        /// <summary>
        /// Get the if the current Project is read only
        /// </summary>
        public bool IsProjReadOnly
        {
            get
            {
                // Returns true only when a system, a current project and its read-only flag are
                // all present; any missing link yields false (editable).
                if (GetSystem() != null)
                    if (GetSystem().GetCurrProject() != null)
                        if (GetSystem().GetCurrProject().IsReadOnly == true)
                            return true;

                return false;
            }
        }
        /// <summary>
        /// Get current Cards
        /// </summary>
        private MiriVio.WSCard CurrentCard
        {
            get { return m_CurrentCard; }
            set { m_CurrentCard = value; }
        }

        private MiriVio.WSCard m_CurrentCard;

        /// <summary>
        /// Get/Set social network's button enable or disable
        /// </summary>
        public bool IsSocialNetWork
        {
            // The getter reports the stored value, which can differ from the buttons' real state
            // because UpdateActionView sets IsEnabled on them without touching this property.
            get { return (bool)GetValue(IsSocialNetWorkProperty); }
            set
            {
                Facebook.IsEnabled = value;
                LinkedIn.IsEnabled = value;
                Twitter.IsEnabled = value;
                SinaWeibo.IsEnabled = value;
                SetValue(IsSocialNetWorkProperty, value);
            }
        }
        /// <summary>
        /// Get WSSystem
        /// </summary>
        /// <returns></returns>
        private WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }
        /// <summary>
        /// Mode switch
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActionArea_OnViewModeSwitch(object sender, WSBSystem.SwitchModeEventArgs e)
        {
            //當為ViewMode.VM_LIST and ViewMode.Backstage時，更新畫面
            if ((e.CurrentVM == WSBSystem.ViewMode.VM_LIST)
                || (e.CurrentVM == WSBSystem.ViewMode.VM_IMAGE))
            {
                // Only list and image modes trigger a rebuild; switching to any other mode leaves
                // the panel as it was.
                UpdateActionView();
            }
        }
        /// <summary>
        /// Card change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActionArea_OnCardSelectedChange(object sender, WSBSystem.CardSelectChangeEventArgs e)
        {
            // With both cards present, cards are compared by CardID, so a new object with the same
            // ID neither refreshes nor replaces CurrentCard. Otherwise references are compared:
            // null to card or card to null refreshes, and null to null does nothing.
            if ((e.rCard != null) && (CurrentCard != null))
            {
                if (e.rCard.CardID != CurrentCard.CardID)
                {
                    CurrentCard = e.rCard;
                    UpdateActionView();//更新Action畫面                    
                }
            }
            else if (e.rCard != CurrentCard)
            {
                CurrentCard = e.rCard;
                UpdateActionView();//更新Action畫面 
            }
        }
        /// <summary>
        /// cliend view update UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActionArea_OnClientViewUpdateUI(object sender, EventArgs e)
        {
            // An explicit UI update request always rebuilds, even for an unchanged card.
            UpdateActionView();//更新Action畫面 
        }
        /// <summary>
        /// Card modify
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActionArea_OnGeneralOptionModify(object sender, EventArgs e)
        {
            // Fonts are set before the rebuild so the size applies to the existing social buttons
            // and headers.
            SetUISize();
            UpdateActionView();
        }
        //Category Changed
        private bool m_bIsCateRecycle = false;
        /// <summary>
        /// Semi category Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActionArea_OnCategoryChange(object sender, WSBSystem.CategoryChangeEventArgs e)
        {
            // Entering the recycle category rebuilds at once so the edit button is hidden. Leaving
            // it only clears the flag, and the button reappears at the next rebuild caused by
            // another event.
            if (WCSQLDB.WCSpecCategory.IsRecycle(e.CategoryID) == true)
            {
                m_bIsCateRecycle = true;
                UpdateActionView();
            }
            else
                m_bIsCateRecycle = false;
        }
        /// <summary>
        /// note modify
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnEditNote_Click(object sender, RoutedEventArgs e)
        {
            // With no selected card there is no note to edit.
            if (CurrentCard == null)
                return;
            //因為Note是Card的屬性，所以就不必再從resource讀Note tag 名字了

            NoteEditDlg dlg = new NoteEditDlg();
            // Owner ties the modal dialog to the window hosting this control.
            dlg.Owner = Window.GetWindow(this);
            dlg.ResponseText = CurrentCard.Note;

            // ShowDialog returns true only when OK set DialogResult to true; Cancel or closing the
            // window returns false.
            if (dlg.ShowDialog() == true)
            {
                // An unchanged note skips the timestamp update and database write entirely.
                if (dlg.ResponseText != CurrentCard.Note)
                {
                    CurrentCard.Note = dlg.ResponseText;
                    // The modification time is stamped and the card is flagged for a full write
                    // before SetCard, so the database receives the new note together with its
                    // timestamp. The in-memory collection is updated afterwards.
                    CurrentCard.UpdateTime(false, true, false, false, false);
                    CurrentCard.UserFor = MiriVio.CARD_USE_FOR.CUF_MODIFY_ALL_TO_DB;
                    WCSQLDB.WSResult db_result = this.GetSystem().GetDB().SetCard(GetSystem().GetCurrProject().DBID, CurrentCard, true);
                    this.GetSystem().GetGlobalObj().CardCollection.Update(CurrentCard);
                }
            }
        }
        /// <summary>
        /// closed actionArea partialview
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCollepse_Click(object sender, RoutedEventArgs e)
        {
            // Hides the panel through the system command rather than changing this control's
            // visibility directly.
            if(GetSystem() != null)
                GetSystem().GetCommand().RunShowActionPanel(false);
        }
        /// <summary>
        /// Update Action panel view
        /// </summary>
        private void UpdateActionView()
        {
            // Everything is reset first, so with no card selected the panel ends empty, the social
            // buttons are disabled and the note is blank.
            StackAction.Children.Clear();
            Facebook.IsEnabled = false;
            Twitter.IsEnabled = false;
            LinkedIn.IsEnabled = false;
            SinaWeibo.IsEnabled = false;
            BtnEditNote.Visibility = System.Windows.Visibility.Collapsed;
            TextNote.Text = "";

            if (CurrentCard != null)
            {
                Facebook.IsEnabled = true;
                Twitter.IsEnabled = true;
                LinkedIn.IsEnabled = true;
                SinaWeibo.IsEnabled = true;
                // Note editing is offered only when the project is writable and the current
                // category is not the recycle category.
                if (!IsProjReadOnly && !m_bIsCateRecycle)
                    BtnEditNote.Visibility = System.Windows.Visibility.Visible;

                List<MiriVio.WCFieldID> ls_allFieldID = new List<MiriVio.WCFieldID>();
                //找出所有欄位
                List<MiriVio.WSField> LS_WSFEmail = new List<MiriVio.WSField>();
                List<MiriVio.WSField> LS_WSFAddr = new List<MiriVio.WSField>();
                List<MiriVio.WSField> LS_WSFCall = new List<MiriVio.WSField>();
                List<MiriVio.WSField> LS_WSFPhone = new List<MiriVio.WSField>();
                List<MiriVio.WSField> LS_WSFSMS = new List<MiriVio.WSField>();
                List<MiriVio.WSField> LS_WSFCallID = new List<MiriVio.WSField>();
                List<MiriVio.WSField> LS_WSFMSGID = new List<MiriVio.WSField>();
                List<MiriVio.WSField> LS_WSFWebsite = new List<MiriVio.WSField>();

                // Field IDs are collected first, then each field is fetched; IDs whose field comes
                // back null are skipped.
                CurrentCard.GetAllFieldID(ref ls_allFieldID);
                for (int i = 0; i < ls_allFieldID.Count; i++)
                {
                    MiriVio.WSField wsf = CurrentCard.GetField(ls_allFieldID[i]);
                    if (wsf != null)
                    {
                        // Skype phone fields go to both the call and SMS lists, and Skype IM
                        // fields to both the call-ID and message lists. Non-Skype phones and IMs
                        // produce no button. Email, address and web fields are taken whatever
                        // their category.
                        switch (MiriVio.WSCard.GetShareGroupByCateID(wsf.CateID))//CateIDExt
                        {
                            case MiriVio.SHARE_GROUP.SG_EMAIL:
                                LS_WSFEmail.Add(wsf);
                                break;
                            case MiriVio.SHARE_GROUP.SG_ADDRESS:
                                LS_WSFAddr.Add(wsf);
                                break;
                            case MiriVio.SHARE_GROUP.SG_PHONE:
                                if (MiriVio.WSField.IsBelongSkype(wsf.CateID) == true)
                                {
                                    LS_WSFCall.Add(wsf);
                                    LS_WSFSMS.Add(wsf);
                                }
                                break;
                            case MiriVio.SHARE_GROUP.SG_IMS:
                                if (MiriVio.WSField.IsBelongSkype(wsf.CateID) == true)
                                {
                                    LS_WSFCallID.Add(wsf);
                                    LS_WSFMSGID.Add(wsf);
                                }
                                break;
                            case MiriVio.SHARE_GROUP.SG_WEB:
                                LS_WSFWebsite.Add(wsf);
                                break;
                            default:
                                if (wsf.CateID == MiriVio.WCFieldCateID.Note) //舊note的Tag
                                {
                                    // If several note fields exist, the last one read is the one
                                    // shown.
                                    TextNote.Text = wsf.ToString();
                                }
                                break;
                        }
                    }
                }
                //遞回加入元件
                AddListAction(TextImageRelationBtn.ViewAction.SkypeCallID, LS_WSFCallID);
                // The call order fixes the button order in the stack. A Skype phone field
                // therefore yields two buttons, call then SMS, separated by other groups.
                AddListAction(TextImageRelationBtn.ViewAction.SkypeCallPhone, LS_WSFCall);
                AddListAction(TextImageRelationBtn.ViewAction.SkypeMSG, LS_WSFMSGID);
                AddListAction(TextImageRelationBtn.ViewAction.SkypeSMS, LS_WSFSMS);
                AddListAction(TextImageRelationBtn.ViewAction.Mail, LS_WSFEmail);
                AddListAction(TextImageRelationBtn.ViewAction.Map, LS_WSFAddr);
                AddListAction(TextImageRelationBtn.ViewAction.Web, LS_WSFWebsite);
            }
        }
        /// <summary>
        /// reset project font size
        /// </summary>
        private void SetUISize()
        {
            // Example: a LayoutFontSize of 12 gives the social buttons and edit button size 12 and
            // the three section headers size 14. Without a project or its settings, fonts are left
            // unchanged.
            if (GetSystem().GetCurrProject() != null && GetSystem().GetCurrProject().GetProjectSetting() != null)
            {
                Facebook.TBInfo.FontSize = (int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
                Twitter.TBInfo.FontSize = (int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
                LinkedIn.TBInfo.FontSize = (int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
                SinaWeibo.TBInfo.FontSize = (int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
                BtnEditNote.FontSize = (int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
                SocialInfo.FontSize = (int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize + 2;
                PersonInfo.FontSize = (int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize + 2;
                NoteInfo.FontSize = (int)GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize + 2;
            }
        }
        /// <summary>
        /// Create Action relation button
        /// </summary>
        /// <param name="action"></param>
        /// <param name="LS_wsf"></param>
        private void AddListAction(TextImageRelationBtn.ViewAction action, List<MiriVio.WSField> LS_wsf)
        {
            // A null or empty list adds nothing. Each field gets its own button bound to both the
            // field and CurrentCard, forced to left-to-right layout.
            if (LS_wsf != null)
            {
                foreach (MiriVio.WSField nwsf in LS_wsf)
                {
                    TextImageRelationBtn tb = new TextImageRelationBtn();
                    tb.InitBtn(action, nwsf, CurrentCard, true);
                    tb.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                    StackAction.Children.Add(tb);
                }
            }
        }

    }
}
