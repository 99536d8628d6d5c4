/*
 * Keeps application-wide state in one WCGlobalObject: status flags, a shared edit card and window,
 * and two lists that track recognition requests as they move from pending to done. XRecogParam
 * carries one request's input files, charsets, category and label along with its outcome. WSEvent
 * lets one part of the code raise card-selection and edit-image notifications that others
 * subscribe to. A request is added with AddToRecoging, read from the head with GetUnRecogParam,
 * and moved to the finished list by FinishRecogParam, matched on RecogID.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using MiriVio;

namespace WSBGlobal
{
    public class WCGlobalObject
    {
        #region UI_FocusPanel 類型
        private bool m_bGoogleSyncing;
        private ActiveControl m_ActiveCtrl = new ActiveControl();
        private List<XRecogParam> RecogingList = new List<XRecogParam>();
        private List<XRecogParam> RecogedList = new List<XRecogParam>();
        public UI_Focus_Panel UIFocusPanel { get; set; }

        /// <summary>
        /// Starts with auto-scan unlocked, no sync or compare search running, and UIFocusPanel at
        /// UIFP_OTHER. IsOfflineRecoging and IsCancelOfflineRecoging keep their default of false.
        /// </summary>
        public WCGlobalObject()
        {
            IsLockAutoScan = false;//全域是否Lock AutoScan
            m_bGoogleSyncing = false;
            IsCompareSearching = false;

            UIFocusPanel = UI_Focus_Panel.UIFP_OTHER;
        }
        #endregion

        public ActiveControl GetActiveCtrol()
        {
            return m_ActiveCtrl;
        }

        public bool IsOfflineRecoging
        {
            get;
            set;
        }

        public bool IsCancelOfflineRecoging
        {
            get;
            set;
        }

        // 目前是否為比對系統狀況
        public bool IsCompareSearching
        {
            get;
            set;
        }

        public string DBPassWord
        {
            get;
            set;
        }

        

        //全域的Card，暫時目前於編輯功能有使用到
        public WSCard TempEditCard { get; set; }

        //用在有多層子視窗，要通知Parent關閉時，必須通知他的Child一起關閉，而Child有區分類型，因此使用Class全域承法
        public Window TempWindow { get { return m_TempWindow as Window; } set { m_TempWindow = value; } }
        /// <summary>
        /// Stored as object and read back with as, so the getter yields null until a window is set.
        /// </summary>
        private object m_TempWindow;

        #region Queues
        public void AddToRecoging(XRecogParam aParam)
        {
            RecogingList.Add(aParam);
        }

        public int RecogingCount
        {
            get
            {
                return RecogingList.Count;
            }
        }

        /// <summary>
        /// Peeks at the oldest pending request without removing it, so repeated calls return the
        /// same item until FinishRecogParam takes it off. Returns null when nothing is pending.
        /// </summary>
        public XRecogParam GetUnRecogParam()
        {
            if (RecogingList.Count > 0)
            {
                return (XRecogParam)RecogingList[0];
            }
            return null;
        }

        /// <summary>
        /// Moves the first pending request whose RecogID equals aParam's into the finished list.
        /// Later requests with the same ID stay pending, and an unmatched ID changes nothing.
        /// </summary>
        public void FinishRecogParam(XRecogParam aParam)
        {
            foreach (XRecogParam element in RecogingList)
            {
                if (element.RecogID == aParam.RecogID)
                {
                    // Breaking right after Remove is required, because continuing a foreach over a
                    // list that was just changed throws InvalidOperationException.
                    RecogingList.Remove(element);
                    RecogedList.Add(element);
                    break;
                }
            }
        }
        #endregion

        //全域是否Lock AutoScan
        public bool IsLockAutoScan { get; set; }
    }

    public class XRecogParam
    {
        public enum RecogAddRtn
        {
            RAR_SUCCESS = 0,
            RAR_SUCCESS_UPDATE,
            RAR_FAIL_DUPLICATE,
            RAR_FAIL
        };

        /// <summary>
        /// Defaults describe an automatic recognition that is written to the database without a
        /// duplicate check. RecogRtn starts at RAR_SUCCESS while Success is false, so RecogRtn
        /// alone does not show that the request succeeded.
        /// </summary>
        public XRecogParam()
        {
            Success = false;
            RecogID = 0;
            IsInsertToDB = true;
            IsAutoRecog = true;
            IsCheckDuplicate = false;
            RecogRtn = RecogAddRtn.RAR_SUCCESS;
            IsDirectScan = false; //一般的掃描是false, 迄今包含 MUI,FI,DV.掃描皆是
        }

        public string FrontFile
        {
            get;
            set;
        }
        public string BackFile
        {
            get;
            set;
        }

        public WRECOG_CharSet FrontCharset
        {
            get;
            set;
        }

        public WRECOG_CharSet BackCharset
        {
            get;
            set;
        }

        public string CateID
        {
            get;
            set;
        }

        public WCLabelID LabelID
        {
            get;
            set;
        }

        /// <summary>
        /// Stays 0 unless set. Because FinishRecogParam matches on it, several requests left at 0
        /// are finished in list order.
        /// </summary>
        public UInt64 RecogID
        {
            get;
            set;
        }

        public String CardID
        {
            get;
            set;
        }

        public bool Success
        {
            get;
            set;
        }

        public WSCard Card
        {
            get;
            set;
        }

        public RecogAddRtn RecogRtn
        {
            get;
            set;
        }

        public bool IsInsertToDB
        {
            get;
            set;
        }

        //是否為自動辨識 true自動辨識 false非自動辨識
        public bool IsAutoRecog
        {
            get;
            set;
        }

        //是否檢查名片重複
        public bool IsCheckDuplicate
        {
            get;
            set;
        }

        //一般的掃描是false, 迄今包含 MUI,FI,DV.掃描皆是
        public bool IsDirectScan
        {
            get;
            set;
        }
    }

    public class CardSelectChangeEventArgs : EventArgs
    {
        public WSCard rCard;
    }

    public class EditViewEventArgs : EventArgs
    {
        public Object wParam;
        public Object lParam;
    }

    public class WSEvent
    {
        public delegate void EventCardSelectedChange(Object sender, CardSelectChangeEventArgs e);
        public event EventCardSelectedChange OnCardSelectedChange;//ChangeID or Viewer

        //用在EditIDCar時，要改正反面影像時的Event
        public delegate void EventPassInEdit(Object sender, EditViewEventArgs e);
        public event EventPassInEdit OnMsgPassFieldtoImageofEdit;

        /// <summary>
        /// Wraps the card in a CardSelectChangeEventArgs and raises the event only when a handler
        /// is attached; with no subscriber the call does nothing.
        /// </summary>
        public void NotifyCardSelectedChange(Object sender, WSCard rCard)
        {
            if (null != OnCardSelectedChange)
            {
                CardSelectChangeEventArgs args = new CardSelectChangeEventArgs();
                args.rCard = rCard;
                OnCardSelectedChange(sender, args);
            }
        }

        //用在EditIDCar時，要改正反面影像時的Event
        public void NotifyPassEventFieldToImageofEdit(Object sender, Object wParam, Object lParam)
        {
            // Same pattern as above: wParam and lParam are placed in the event args as given, and
            // nothing happens without subscribers.
            if (null != OnMsgPassFieldtoImageofEdit)
            {
                EditViewEventArgs args = new EditViewEventArgs();
                args.wParam = wParam;
                args.lParam = lParam;
                OnMsgPassFieldtoImageofEdit(sender, args);
            }
        }
    }



}
