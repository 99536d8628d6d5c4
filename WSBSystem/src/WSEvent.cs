/*
 * Carries change notifications between parts of the application. Event argument classes describe
 * cards, categories, views, options, scans and commands, and WSEvent exposes public events, most
 * of them paired with a Notify method. A Notify method usually checks for subscribers, copies its
 * parameters into a new argument object and invokes the handlers synchronously on the calling
 * thread, in subscription order. Several raise with null instead of an argument object, so those
 * handlers must not read e. The only value read back after handlers run is bCloseCancel in
 * NotifyCheckCloseApp. WSOption is a base for option pages, with OnApply, OnOK and OnDefault hooks
 * that do nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using MiriVio;

namespace WSBSystem
{
    /// <summary>
    /// Bundles a SkypeAction with phone strings; act starts as SA_CALL_ID and bFix as false, and
    /// strPhoneID and strPhoneFix stay null until a caller sets them.
    /// </summary>
    public class SkypeActionParam
    {
        public SkypeAction act = SkypeAction.SA_CALL_ID;
        public string strPhoneID;			// dailnumber
        public bool bFix = false;
        public string strPhoneFix;
    }

    /// <summary>
    /// Filled by NotifyPrintRangeChange with the range it was given.
    /// </summary>
    public class PrintRangeEventArgs : EventArgs
    {
        public PrintRange pRange;
    }

    /// <summary>
    /// Filled by NotifyIndexChange, which copies its three arguments here unchanged.
    /// </summary>
    public class IndexChangeEventArgs : EventArgs
    {
        public WSCard.IndexFiledSettingType sType;
        public WSCard.IndexMarkSign IndexLang;
        public string strKey;
    }

    /// <summary>
    /// NotifyCheckCloseApp creates one instance per call and hands the same object to every
    /// subscribed handler in turn. The caller sees the bCloseCancel value left after the last
    /// handler runs, so a later handler can overwrite an earlier one's true.
    /// </summary>
    public class CheckCloseAppEventArgs : EventArgs
    {
        public bool bCloseCancel=false;
    }
    public class ProjectChangeEventArgs : EventArgs
    {
        public WCProject CurProject=null;
    }
    public class CategoryChangeEventArgs : EventArgs
    {
        public string CategoryID=null;
    }
    /// <summary>
    /// Built by NotifyCardCollectionChange; action and state start at the zero value of their enums
    /// and are always overwritten there.
    /// </summary>
    public class CardCollectionChangeEventArgs : EventArgs
    {
        public WSCard Card=null;
        public CardCollectionArgActions action=0;
        public WCSQLDB.SQLCommandState state=0;
    }
    public class UserDefineModifyEventArgs : EventArgs
    {
        public List<WCUserDefine> rValidateList=null;
    }

    /// <summary>
    /// Untyped pair for the edit-view messages; NotifyPassEventEditSaveImage puts its WSCard into
    /// lParam, and the other edit messages forward whatever the caller passes, null included.
    /// </summary>
    public class EditViewEventArgs : EventArgs
    {
        public object wParam = null; //ContainerField
        public object lParam = null;
    }

    /// <summary>
    /// Carries the two pointer-sized values from NotifyScanMsg unchanged; both default to
    /// IntPtr.Zero.
    /// </summary>
    public class ScanMsgArgs : EventArgs
    {
        public IntPtr wParam=IntPtr.Zero;
        public IntPtr lParam=IntPtr.Zero;
    }
    public class SearchEventArgs : EventArgs
    {
        public bool bEnableSearch=false;
        public Searchtype stType=0;
        public bool bFromCategory=false;
    }
    public class SelectEventArgs:EventArgs
    {
        public List<WSCard> vCard = null;
    }
    /// <summary>
    /// Shared by the inserted, recognized, deleted and modified card events. rCardList is null when
    /// NotifyCardRecoged runs without a card, and ulRecogID is 0 for inserts that carry no
    /// recognition ID. CardSide keeps its default unless the recognized path or the ID-carrying
    /// insert sets it.
    /// </summary>
    public class CardEventArgs : EventArgs
    {
        public List<WSCard> rCardList { get; set; }
        public ulong ulRecogID { get; set; } = 0;
        public WSBScan.ScanSideLogo CardSide { get; set; }
        public bool IsDirectScan { get; set; } = false;
        public bool IsNeedSelect { get; set; } = false;
    }
    public class OptionModifyEventArgs:EventArgs
    {
        public OptionID OptID=0;
    }
    /// <summary>
    /// dr has no initializer here, but NotifySwitchView always assigns it, defaulting to
    /// UIDR_Selected.
    /// </summary>
    public class SwitchModeEventArgs:EventArgs
    {
        public ViewMode CurrentVM=0, PreVM=0;	//Cmd 是如果切换到VM_EDIT后执行cmd模式
        public EditCmd Cmd=0;
        public UI_DataRange dr;
    }
    /// <summary>
    /// Built by NotifyGetCard, which sets all four fields; CommandID starts as Guid.Empty and
    /// bUpdate as false.
    /// </summary>
    public class GetCardEventArgs : EventArgs
    {
        public Guid CommandID=Guid.Empty;
        public WCSQLDB.SQLCommandState state=0;
        public WSCard m_Card=null;
        public bool bUpdate = false;  
    }
    public class CardSelectChangeEventArgs : EventArgs
    {
        public WSCard rCard=null;
    }
    /// <summary>
    /// Built by NotifyCommand; lParam is null when the caller omits it, and Param is forwarded as
    /// given.
    /// </summary>
    public class CmdReciveEventArgs : EventArgs
    {
        public CMDID ID=default(CMDID);
        public object Param;
        public object lParam;
    }

    /// <summary>
    /// When built by NotifyListViewReloadData, szCardID is never null: a missing or empty ID
    /// arrives as an empty string.
    /// </summary>
    public class ReloadDataEventArgs : EventArgs
    {
        public string szCardID = null;
    }
    #region WSOption Base Class


    /// <summary>
    /// Base for option pages: a page supplies OptionUI and OptionCaption and overrides OnApply,
    /// OnOK and OnDefault, whose base versions do nothing.
    /// </summary>
    public class WSOption
    {
        public WSOption()
        {
        }
        public WSOption(object lParam)
        {
        }
        public virtual System.Windows.Window ParentWnd { get; set; }
        public bool IsModify { get; set; }

        public object lParam { get; set; }
        public OptionID UFuncID { get; set; }
        public virtual void OnApply() { }
        public virtual void OnOK() { }
        public virtual void OnDefault() { }
        public string OptionCaption { get; set; }
        /// <summary>
        /// Returns OptionCaption, so controls that display items through ToString show the caption,
        /// or nothing while it is null.
        /// </summary>
        public override string ToString()
        {
            return OptionCaption;
        }
        /// <summary>
        /// Stays null until a derived page or a caller assigns its control.
        /// </summary>
        public System.Windows.Controls.UserControl OptionUI { get; set; } = null;
        public delegate void EventContentModify(object sender, EventArgs e);
    }
    #endregion
    /// <summary>
    /// A Notify method with no subscribers returns without building arguments.
    /// NotifyAutoRecogCompleted is the exception, building its EventArgs first, and
    /// NotifyCardRecoged still writes its first log lines.
    /// </summary>
    public class WSEvent
    {
        /// <summary>
        /// EvID_RECORD_LIST_UPDATE takes the value 2 by following the explicit 1.
        /// </summary>
        public enum EventID
        {
            EvID_RECORD_UPDATE = 1,
            EvID_RECORD_LIST_UPDATE,
            
        }

        public delegate void EventUpdateTreeCount(object sender,EventArgs e);
        public event EventUpdateTreeCount OnUpdateCategoryCount;
        /// <summary>
        /// Passes the bool straight to handlers with no argument object; the null-conditional call
        /// skips the raise when nobody has subscribed.
        /// </summary>
        public void NotifyCategoryCanDrop(object sender, bool isCanDrop)
        {
            OnCategoryCanDrop?.Invoke(sender, isCanDrop);
        }
        /// <summary>
        /// Handlers of this event and of NotifyReloadLocalCategory receive null for e, so they must
        /// not read it.
        /// </summary>
        public void NotifyUpdateTreeCount(object sender)
        {
            if (OnUpdateCategoryCount != null)
            {
                OnUpdateCategoryCount(sender, null);
            }
        }

        public delegate void EventReloadLocalCategory(object sender, EventArgs e);

        public event EventReloadLocalCategory OnReloadLocalCategory;
        public void NotifyReloadLocalCategory(object sender)
        {
            if (OnReloadLocalCategory != null)
            {
                OnReloadLocalCategory(sender, null);
            }
        }
        public delegate void EventCategoryCanDrop(object sender, bool isCanDrop);
        public event EventCategoryCanDrop OnCategoryCanDrop = null;
         private ArrayList m_aryPage = new ArrayList();
        
        public delegate void EventScanMsg(object sender,ScanMsgArgs e);
        public event EventScanMsg OnScanMsg;
        /// <summary>
        /// Arguments are built only when there is a subscriber; both pointers go through unchanged,
        /// with no check or conversion.
        /// </summary>
        public void NotifyScanMsg(object sender,IntPtr wParam,IntPtr lParam)
        {
            if (OnScanMsg != null)
            {
                ScanMsgArgs e = new ScanMsgArgs();
                e.wParam = wParam;
                e.lParam = lParam;
                OnScanMsg(sender, e);
            }
        }

        public delegate void EventSearchDB(object sender, SearchEventArgs e);
        public event EventSearchDB OnSearchDB;
        public delegate void EventUpdateCategoryCount(object sender, List<string> vCategoryID);
        public event EventUpdateCategoryCount OnUpdateCategoryNumber;
        /// <summary>
        /// Handlers get the caller's list object itself, so changes either side makes to it are
        /// seen by the other.
        /// </summary>
        public void NotifyUpdateCategoryCount(object sender,List<string> vCategoryID)
        {
            if (OnUpdateCategoryNumber != null)
            {
                OnUpdateCategoryNumber(sender, vCategoryID);
            }
        }

        public event EventHandler OnSearchHistoryInsert;
        /// <summary>
        /// Raised with this hub as sender and null arguments; the recycle bin notifications below
        /// follow the same pattern.
        /// </summary>
        public void NotifySearchHistoryInsert()
        {
            if (OnSearchHistoryInsert != null)
                OnSearchHistoryInsert(this, null);
        }
        public delegate void EventSelectRecycleBin(object sender, EventArgs e);
        public event EventSelectRecycleBin OnSelectRecycleBin;
        public delegate void EventRestoreRecycleBin(object sender, EventArgs e);
        public event EventRestoreRecycleBin OnRestoreRecycleBin;
        public delegate void EventCleanRecycleBin(object sender, EventArgs e);
        public event EventCleanRecycleBin OnCleanRecycleBin;
        public void NotitySelectRecycleBin()
        {
            if (OnSelectRecycleBin != null)
            {
                OnSelectRecycleBin(this, null);
            }
        }
        public void NotifyRestoreRecycleBin()
        {
            if (OnRestoreRecycleBin != null)
            {
                OnRestoreRecycleBin(this, null);
            }
        }
        public void NotifyCleanRecycleBin()
        {
            if (OnCleanRecycleBin != null)
            {
                OnCleanRecycleBin(this, null);
            }
        }
        
        public delegate void EventShowDuplicatedResult(object sender,bool bShow,DuplicateResultBarType tType= DuplicateResultBarType.None);
        public event EventShowDuplicatedResult OnShowDuplicatedResult;
        /// <summary>
        /// tType defaults to None when the caller only toggles visibility; both values go to
        /// handlers with this hub as sender.
        /// </summary>
        public void NotifyShowDuplicatedResult(bool bShow,DuplicateResultBarType tType = DuplicateResultBarType.None)
        {
            if (OnShowDuplicatedResult != null)
            {
                OnShowDuplicatedResult(this, bShow, tType);
            }
        }
        public delegate void EventPrintRangeChange(object sender, PrintRangeEventArgs e);
        public event EventPrintRangeChange OnPrintRangeChange;
        public void NotifyPrintRangeChange(PrintRange range)
        {
            if(OnPrintRangeChange!=null)
            {
                PrintRangeEventArgs e = new PrintRangeEventArgs();
                e.pRange = range;
                OnPrintRangeChange(this, e);
            }
        }
        public event EventHandler OnRefreshIndex;
        /// <summary>
        /// The sender parameter is not forwarded: handlers always see this hub as sender, with a
        /// fresh empty EventArgs.
        /// </summary>
        public void NotifyRefreshIndex(object sender)
        {
            if (OnRefreshIndex != null)
            {
                EventArgs e = new EventArgs();
                OnRefreshIndex(this, e);
            }
        }
        public delegate void EventIndexChange(object sender, IndexChangeEventArgs e);
        public event EventIndexChange OnIndexChange;
        /// <summary>
        /// Copies the three values into one IndexChangeEventArgs and forwards the caller's sender.
        /// </summary>
        public void NotifyIndexChange(object sender, WSCard.IndexFiledSettingType sType, WSCard.IndexMarkSign IndexLang,string strKey)
        {
            if (OnIndexChange != null)
            {
                IndexChangeEventArgs e = new IndexChangeEventArgs();
                e.sType = sType;
                e.IndexLang = IndexLang;
                e.strKey = strKey;
                OnIndexChange(sender, e);
            }
        }

        public delegate void EventClientViewUpdateUI(object sender, EventArgs e);
        public event EventClientViewUpdateUI OnClientViewUpdateUI;
        public void NotifyClientViewUpdateUI()
        {
            if (OnClientViewUpdateUI != null)
            {
                OnClientViewUpdateUI(this, null);
            }
        }

        public delegate void EventListViewRelodData(object sender, ReloadDataEventArgs e);
        public event EventListViewRelodData OnListViewReloadData;
        /// <summary>
        /// Null and empty IDs are both turned into the empty string, so handlers can test Length
        /// alone; a non-empty ID such as "42" passes through unchanged.
        /// </summary>
        public void NotifyListViewReloadData(string szCardID=null)
        {
            if (OnListViewReloadData != null)
            {
                ReloadDataEventArgs e = new ReloadDataEventArgs();
                if(szCardID !=null && szCardID.Length >0)
                e.szCardID = szCardID;
                else
                    e.szCardID = "";
                OnListViewReloadData(this, e);
            }
        }
        public delegate void EventSelectCard(object sender, SelectEventArgs e);
        public event EventSelectCard OnSelectWSCard;
        /// <summary>
        /// The caller's list is passed as is, including null; no count check is made here, unlike
        /// the list overloads for deleting, modifying and inserting cards.
        /// </summary>
        public void NotifySelectCards(List<WSCard> vCard)
        {
            if(OnSelectWSCard!=null)
            {
                SelectEventArgs e = new SelectEventArgs();
                e.vCard = vCard;
                OnSelectWSCard(this, e);
            }
        }

        /// <summary>
        /// bFromCategory defaults to false; all three values are copied into a new SearchEventArgs
        /// on each call.
        /// </summary>
        public void NotifySearchDB(bool bEnableSearch,Searchtype stType,bool bFromCategory=false)
        {
            if (this.OnSearchDB != null)
            {
                SearchEventArgs ce = new SearchEventArgs();
                ce.bEnableSearch = bEnableSearch;
                ce.stType = stType;
                ce.bFromCategory = bFromCategory;
                this.OnSearchDB(this, ce);
            }
        }
        public delegate void EventCheckCloseApp(object sender, CheckCloseAppEventArgs e);
        public event EventCheckCloseApp OnCheckCloseApp;
        public event EventHandler OnCloseApp;
        public event EventHandler OnCloseWait;
        public event EventHandler OnGoogleSyncDone;
        public event EventHandler OnGoogleSyncStart;
        /// <summary>
        /// bCancel is only ever set to true here, never cleared, so the caller must initialize it,
        /// and a true it already holds survives. With no subscribers, bCancel is left as it was.
        /// </summary>
        public void NotifyCheckCloseApp(ref bool bCancel)
        {
            if (OnCheckCloseApp != null)
            {
                CheckCloseAppEventArgs e = new CheckCloseAppEventArgs();
                e.bCloseCancel = false;
                OnCheckCloseApp(this, e);
                if (e.bCloseCancel)
                    bCancel = true;
            }
        }
        /// <summary>
        /// NotifyCloseWait and NotifyCloseApp each raise their own event with a fresh EventArgs and
        /// this hub as sender; neither calls the other.
        /// </summary>
        public void NotifyCloseWait()
        {
            if (OnCloseWait != null)
            {
                EventArgs e = new EventArgs();
                OnCloseWait(this, e);
            }
        }
        public void NotifyCloseApp()
        {
            if (OnCloseApp != null)
            {
                EventArgs e = new EventArgs();
                OnCloseApp(this, e);
            }
        }
        public delegate void EventCardCollectionChange(object sender, CardCollectionChangeEventArgs e);
        public event EventCardCollectionChange OnCardCollectionChange;
        /// <summary>
        /// Forwards the caller's sender with the card, action and SQL command state; aCard goes
        /// through even when it is null.
        /// </summary>
        public void NotifyCardCollectionChange(object sender,WSCard aCard,CardCollectionArgActions act,WCSQLDB.SQLCommandState state)
        {
            if (OnCardCollectionChange != null)
            {
                CardCollectionChangeEventArgs e = new CardCollectionChangeEventArgs();
                e.action = act;
                e.Card = aCard;
                e.state = state;
                OnCardCollectionChange(sender, e);
            }
        }

        public delegate void EventCategoryChange(object sender,CategoryChangeEventArgs e);
        public event EventCategoryChange OnCategoryChange;
        public void NotifyCategoryChange(object sender,string CategoryID)
        {
            if (OnCategoryChange != null)
            {
                CategoryChangeEventArgs e = new CategoryChangeEventArgs();
                e.CategoryID = CategoryID;
                OnCategoryChange(sender, e);
            }
        }
        public delegate void EventListViewColumnSave(object sender,EventArgs e);
        public event EventListViewColumnSave OnListViewColumnSave;
        /// <summary>
        /// Handlers of this event and of NotifyListViewReload receive null for e.
        /// </summary>
        public void NotifyListViewColumnSave(object sender)
        {
            if(OnListViewColumnSave!=null)
            {
                EventArgs e = null;
                OnListViewColumnSave(sender,e);
            }
        }
        public delegate void EventListViewReload(object sender,EventArgs e);
        public event EventListViewReload OnListViewReload;
        public void NotifyListViewReload(object sender)
        {
            if(OnListViewReload != null)
            {
                EventArgs e = null;
                OnListViewReload(sender,e);
            }
        }
        public event EventHandler OnGeneralOptionModify;
        /// <summary>
        /// Raised with the caller's sender and null arguments; NotifyOnlineUpdateOptionModify does
        /// the same for its own event.
        /// </summary>
        public void NotifyGeneralOptionModify(object sender)
        {
            if (OnGeneralOptionModify != null)
            {
                OnGeneralOptionModify(sender, null);
            }
        }
        public event EventHandler OnOnlineUpdateOptionModify;
        public void NotifyOnlineUpdateOptionModify(object sender)
        {
            if (OnOnlineUpdateOptionModify != null)
            {
                OnOnlineUpdateOptionModify(sender, null);
            }
        }

        public event EventHandler OnAutoRecogCompleted;
        public void NotifyAutoRecogCompleted(object sender)
        {
            // The EventArgs is created even when no handler is attached; the null-conditional call
            // then skips the raise.
            EventArgs e = new EventArgs();
            OnAutoRecogCompleted?.Invoke(sender, e);
        }

        public delegate void EventUserDefineModify(object sender,UserDefineModifyEventArgs e);
        public event EventUserDefineModify OnUserDefineModify;
        /// <summary>
        /// Handlers receive the caller's list object in rValidateList, not a copy.
        /// </summary>
        public void NotifyUserDefineModify(object sender,List<WCUserDefine> rValidateUserDefine)
        {
            if(OnUserDefineModify!=null)
            {
                UserDefineModifyEventArgs e = new UserDefineModifyEventArgs();
                e.rValidateList = rValidateUserDefine;
                OnUserDefineModify(sender,e);
            }
        }
        public delegate void EventPassImageToFieldInEdit(object sender, EditViewEventArgs e);
        public delegate void EventPassInEdit(object sender,EditViewEventArgs e);
        /// <summary>
        /// Seven edit-view events share one delegate type and EditViewEventArgs. Each Notify method
        /// below fills wParam and lParam and raises only its own event.
        /// </summary>
        public event EventPassInEdit OnMsgPassFieldtoImageofEdit;
        public event EventPassInEdit OnMsgPassImagetoFieldofEdit;
        public event EventPassInEdit OnMsgPassEditSaveImage;
        public event EventPassInEdit OnMsgPassTagtoFieldofEdit;
        public event EventPassInEdit OnMsgPassFieldtoTagofEdit;
        public event EventPassInEdit OnMsgPassToolBartoFieldofEdit;
        public event EventPassInEdit OnMsgPassFieldtoToolBarofEdit;

        //  ToolBar 2 Field
        public void NotifyPassEventToolBarToFieldofEdit(object sender, object wParam, object lParam)
        {
            if (OnMsgPassToolBartoFieldofEdit != null)
            {
                EditViewEventArgs e = new EditViewEventArgs();
                e.wParam = wParam;
                e.lParam = lParam;
                OnMsgPassToolBartoFieldofEdit(sender, e);
            }
        }
        //  Field 2 ToolBar
        public void NotifyPassEventFieldToToolBarofEdit(object sender, object wParam, object lParam = null)
        {
            // lParam is optional here and in the field-to-image and field-to-tag methods, and it
            // arrives as null when omitted.
            if (OnMsgPassFieldtoToolBarofEdit != null)
            {
                EditViewEventArgs e = new EditViewEventArgs();
                e.wParam = wParam;
                e.lParam = lParam;
                OnMsgPassFieldtoToolBarofEdit(sender, e);
            }
        }
        //  Image to Field
        public void NotifyPassEventImageToFieldofEdit(object sender, object wParam, object lParam)
        {
            if (OnMsgPassImagetoFieldofEdit != null)
            {
                EditViewEventArgs e = new EditViewEventArgs();
                e.wParam = wParam;
                e.lParam = lParam;
                OnMsgPassImagetoFieldofEdit(sender, e);
            }
        }
        //  Edit save image
        public void NotifyPassEventEditSaveImage(object sender, object wParam, ref WSCard aCard)
        {
            // The card, passed by ref, is placed in lParam. The method never reassigns it, so the
            // caller's variable comes back unchanged, while handlers reach the same card object
            // through lParam.
            if (OnMsgPassEditSaveImage != null)
            {
                EditViewEventArgs e = new EditViewEventArgs();
                e.wParam = wParam;
                e.lParam = aCard;
                OnMsgPassEditSaveImage(sender, e);
            }
        }
        //  Field 2 Image
        public void NotifyPassEventFieldToImageofEdit(object sender, object wParam, object lParam = null)
        {
            if (OnMsgPassFieldtoImageofEdit != null)
            {
                EditViewEventArgs e = new EditViewEventArgs();
                e.wParam = wParam;
                e.lParam = lParam;
                OnMsgPassFieldtoImageofEdit(sender, e);
            }
        }
        //  Field 2 Tag
        public void NotifyPassEventFieldToTagofEdit(object sender, object wParam, object lParam = null)
        {
            if (OnMsgPassFieldtoTagofEdit != null)
            {
                EditViewEventArgs e = new EditViewEventArgs();
                e.wParam = wParam;
                e.lParam = lParam;
                OnMsgPassFieldtoTagofEdit(sender, e);
            }
        }
        //  Tag 2 Field
        public void NotifyPassEventTagToFieldofEdit(object sender, object wParam, object lParam)
        {
            if (OnMsgPassTagtoFieldofEdit != null)
            {
                EditViewEventArgs e = new EditViewEventArgs();
                e.wParam = wParam;
                e.lParam = lParam;
                OnMsgPassTagtoFieldofEdit(sender, e);
            }
        }
        public event EventHandler OnUpdateAllCategoryNumber;
        /// <summary>
        /// Forwards the caller's own sender and EventArgs, so e is null whenever the caller passes
        /// null.
        /// </summary>
        public void NotifyUpdateAllCategoryNumber(object sender, EventArgs e)
        {
            if (OnUpdateAllCategoryNumber != null)
            {
                OnUpdateAllCategoryNumber(sender, e);
            }
        }
        public delegate void EventOptionModify(object sender, OptionModifyEventArgs e);
        public event EventOptionModify OnOptionModify;
        /// <summary>
        /// Wraps the option ID in OptionModifyEventArgs for the shared OnOptionModify event.
        /// </summary>
        public void NotifyOptionModify(object sender, OptionID nOptID)
        {
            if (OnOptionModify != null)
            {
                OptionModifyEventArgs e = new OptionModifyEventArgs();
                e.OptID = nOptID;
                OnOptionModify(sender, e);
            }
        }
        public delegate void EventCard(object sender, CardEventArgs e);
        public event EventCard OnCardInserted;
        public event EventCard OnCardRecoged;
        public event EventCard OnCardDeleted;
        public event EventCard OnCardModify;

        /// <summary>
        /// A null card returns at once; otherwise the card is wrapped in a one-item list, so
        /// deleted-card handlers always read rCardList.
        /// </summary>
        public void NotifyCardDelete(object sender, WSCard rCard)
        {
            if (rCard == null) return;
            if (OnCardDeleted != null)
            {
                CardEventArgs e = new CardEventArgs();
                e.rCardList = new List<WSCard>();
                e.rCardList.Add(rCard);
                OnCardDeleted(sender, e);
            }
        }
        /// <summary>
        /// rList must not be null, since Count is read first. An empty list raises nothing, and a
        /// non-empty one is passed without copying.
        /// </summary>
        public void NotifyCardDelete(object sender, List<WSCard> rList)
        {
            if (rList.Count == 0) return;
            if (OnCardDeleted != null)
            {
                CardEventArgs e = new CardEventArgs();
                e.rCardList = rList;
                OnCardDeleted(sender, e);
            }
        }
        /// <summary>
        /// Same wrapping as the single-card delete: a null card returns, otherwise the card goes
        /// into a one-item rCardList.
        /// </summary>
        public void NotifyCardModify(object sender,WSCard rCard)
        {
            if (rCard == null) return;
            if (OnCardModify != null)
            {
                CardEventArgs e = new CardEventArgs();
                e.rCardList = new List<WSCard>();
                e.rCardList.Add(rCard);
                OnCardModify(sender, e);
            }
        }
        /// <summary>
        /// Same rules as the list delete: an empty list returns, and the list itself goes to
        /// handlers.
        /// </summary>
        public void NotifyCardModify(object sender, List<WSCard> rList)
        {
            if (rList.Count == 0) return;
            if (OnCardModify != null)
            {
                CardEventArgs e = new CardEventArgs();
                e.rCardList = rList;
                OnCardModify(sender, e);
            }
        }

        /// <summary>
        /// Logs progress at each step and raises OnCardRecoged only for a nonzero recognition ID.
        /// With a card, handlers get a one-item rCardList plus the side and the direct-scan flag.
        /// Without one, rCardList stays null and CardSide keeps its default, so handlers must check
        /// rCardList first.
        /// </summary>
        public void NotifyCardRecoged(object sender, WSCard rCard,ulong ulRegID, WSBScan.ScanSideLogo cardSide, bool bDirectScan)
        {
            WSSystem.GetSystem().WriteLog("System", WSBUtility.LOG_LEVEL.INFO, "NotifyCardRecoged  start");
            // An ID of 0 raises nothing; only the start log line has been written by then.
            if (ulRegID == 0) return;
            WSSystem.GetSystem().WriteLog("System", WSBUtility.LOG_LEVEL.INFO, "NotifyCardRecoged  1");
            if (OnCardRecoged != null)
            {
                WSSystem.GetSystem().WriteLog("System", WSBUtility.LOG_LEVEL.INFO, "NotifyCardRecoged  2");
                if (rCard != null)
                {
                    WSSystem.GetSystem().WriteLog("System", WSBUtility.LOG_LEVEL.INFO, "NotifyCardRecoged  3");
                    CardEventArgs e = new CardEventArgs();
                    e.rCardList = new List<WSCard>();
                    e.rCardList.Add(rCard);
                    e.ulRecogID = ulRegID;
                    e.CardSide = cardSide;
                    e.IsDirectScan = bDirectScan;
                    OnCardRecoged(sender, e);
                    WSSystem.GetSystem().WriteLog("System", WSBUtility.LOG_LEVEL.INFO, "NotifyCardRecoged  4");
                }
                else
                {
                    // No card list is built here: e.rCardList remains null and cardSide is not
                    // copied.
                    WSSystem.GetSystem().WriteLog("System", WSBUtility.LOG_LEVEL.INFO, "NotifyCardRecoged  3a");
                    CardEventArgs e = new CardEventArgs();
                    e.ulRecogID = ulRegID;
                    e.IsDirectScan = bDirectScan;
                    OnCardRecoged(sender, e);
                    WSSystem.GetSystem().WriteLog("System", WSBUtility.LOG_LEVEL.INFO, "NotifyCardRecoged  4a");
                }
            }
        }

        /// <summary>
        /// Insert with recognition data: a null card returns; otherwise the ID, the side, the
        /// direct-scan flag and the select flag are all copied.
        /// </summary>
        public void NotifyCardInserted(object sender,WSCard rCard,ulong ulRegID, WSBScan.ScanSideLogo ScanSide,bool bDirectScan,bool bNeedSelect= false)
        {
            if (rCard == null) return;
            if (OnCardInserted != null)
            {
                CardEventArgs e = new CardEventArgs();
                e.rCardList = new List<WSCard>();
                e.rCardList.Add(rCard);
                e.ulRecogID = ulRegID;
                e.CardSide= ScanSide;
                e.IsDirectScan = bDirectScan;
                e.IsNeedSelect = bNeedSelect;
                OnCardInserted(sender, e);
            }
        }
        
        /// <summary>
        /// Insert without recognition: ulRecogID is fixed at 0 and CardSide keeps its default; both
        /// flags default to false.
        /// </summary>
        public void NotifyCardInserted(object sender, WSCard rCard,bool bDirectScan=false, bool bNeedSelect=false)
        {
            if (rCard == null) return;
            if (OnCardInserted != null)
            {
                CardEventArgs e = new CardEventArgs();
                e.rCardList = new List<WSCard>();
                e.rCardList.Add(rCard);
                e.ulRecogID = 0;
                e.IsNeedSelect = bNeedSelect;
                e.IsDirectScan = bDirectScan;
                OnCardInserted(sender, e);
            }
        }
        /// <summary>
        /// List insert: rList must not be null, and an empty list raises nothing. IsDirectScan
        /// stays false because this overload has no such parameter.
        /// </summary>
        public void NotifyCardInserted(object sender, List<WSCard> rList, bool bNeedSelect=false)
        {
            if (rList.Count == 0) return;
            if (OnCardInserted != null)
            {
                CardEventArgs e = new CardEventArgs();
                e.rCardList = rList;
                e.ulRecogID = 0;
                e.IsNeedSelect = bNeedSelect;
                if (OnCardInserted != null)
                {
                    OnCardInserted(sender, e);
                }
            }
        }
        public delegate void EventProjectChange(object sender,ProjectChangeEventArgs e);
        public event EventProjectChange OnCurrProjectChange;
        /// <summary>
        /// Passes the project through unchanged, null included.
        /// </summary>
        public void NotifyCurrentProjectChange(object sender,WCProject project)
        {
            if (OnCurrProjectChange != null)
            {
                ProjectChangeEventArgs e = new ProjectChangeEventArgs();
                e.CurProject = project;
                OnCurrProjectChange(sender,e);
            }
        }
        public delegate void EventSwitchModeChange(object sender,SwitchModeEventArgs e);
        public event EventSwitchModeChange OnViewModeSwitch;

        public delegate void EventIndexSortChange(object sender);
        public event EventIndexSortChange OnIndexSortChanged;
        /// <summary>
        /// Takes only a sender; the null-conditional call skips the raise when nothing is
        /// subscribed.
        /// </summary>
        public void NotifyIndexSortChanged(object sender)
        {
            OnIndexSortChanged?.Invoke(sender);
        }
        public delegate void EventGetCard(object sender, GetCardEventArgs e);
        public event EventGetCard OnGetCard;
        /// <summary>
        /// Copies the card, command ID, SQL state and update flag into GetCardEventArgs and
        /// forwards the caller's sender.
        /// </summary>
        public void NotifyGetCard(object sender, Guid CommandID, WSCard aCard,WCSQLDB.SQLCommandState state,bool bUpdate)
        {
            if (OnGetCard != null)
            {
                GetCardEventArgs e = new GetCardEventArgs();
                e.m_Card = aCard;
                e.CommandID = CommandID;
                e.state = state;
                e.bUpdate = bUpdate;
                OnGetCard(sender, e);
            }
        }
        /// <summary>
        /// dr defaults to UIDR_Selected and eCmd to the enum's zero value; both view modes are
        /// copied as given.
        /// </summary>
        public void NotifySwitchView(object sender, ViewMode CurrentvMode, ViewMode PreVMode,UI_DataRange dr = UI_DataRange.UIDR_Selected, EditCmd eCmd = default(EditCmd))
        {
            if (OnViewModeSwitch != null)
            {
                SwitchModeEventArgs e = new SwitchModeEventArgs();
                e.CurrentVM = CurrentvMode;
                e.PreVM = PreVMode;
                e.Cmd = eCmd;
                e.dr = dr;
                OnViewModeSwitch(sender,e);
            }
        }
        public delegate void EventCardSelectedChange(object sender, CardSelectChangeEventArgs e);
        public event EventCardSelectedChange OnCardSelectedChange;
        public event EventHandler OnCardDataChange;
		/// <summary>
		/// Raised with the caller's sender and null for e, so handlers must not read e.
		/// </summary>
		public void NotidyCardDataChange(object sender)
		{
			if(OnCardDataChange!=null)
			{
				OnCardDataChange(sender, null);
			}
		}
        /// <summary>
        /// rCard is forwarded even when it is null; no check is made here.
        /// </summary>
        public void NotifyCardSelectedChange(object sender,WSCard rCard)
        {
            if (OnCardSelectedChange != null)
            {
                CardSelectChangeEventArgs e = new CardSelectChangeEventArgs();
                e.rCard = rCard;
                OnCardSelectedChange(sender,e);
            }
        }
        public delegate void EventCmdRecive(object sender,CmdReciveEventArgs e);
        public event EventCmdRecive OnCmdRecive;
        /// <summary>
        /// lParam defaults to null; the ID and both parameters are copied into a new
        /// CmdReciveEventArgs on each call.
        /// </summary>
        public void NotifyCommand(object sender,CMDID nid,object CmdParam,object lParam = null)
        {
            if (OnCmdRecive != null)
            {
                CmdReciveEventArgs e = new CmdReciveEventArgs();
                e.ID = nid;
                e.Param = CmdParam;
                e.lParam = lParam;
                OnCmdRecive(sender, e);
            }
        }
        /// <summary>
        /// NotifyGoogleSyncDone and NotifyGoogleSyncStart pass null for e, while
        /// NotifyGoogleSettingModify below builds a fresh EventArgs.
        /// </summary>
        public void NotifyGoogleSyncDone(object sender)
        {
            if (OnGoogleSyncDone != null)
            {
                OnGoogleSyncDone(sender, null);
            }
        }
        public void NotifyGoogleSyncStart(object sender)
        {
            if (OnGoogleSyncStart != null)
            {
                OnGoogleSyncStart(sender, null);
            }
        }
        public event EventHandler OnGoogleSettingModify;
        public void NotifyGoogleSettingModify(object sender)
        {
            if (OnGoogleSettingModify != null)
            {
                EventArgs e = new EventArgs();
                OnGoogleSettingModify(sender, e);
            }
        }
    }
}
