/*
 * Holds the edit module's shared state and a small message bus between edit panels. One xGrobal
 * instance is registered with SetGlobal and read back through GetGlobal. Initial must run before
 * GetEvent or GetTimerSelectChange return anything but null. Panels subscribe to the xEvent
 * events, and other code raises them through the Notify methods, passing untyped wParam and lParam
 * values. The instance also keeps page counters, a temporary card, column widths and modification
 * flags, while read-only status is read live from the current project.
 */
using System;
using System.Windows;

using MiriVio;
using WSBSystem;

namespace WSAEdit
{
    /// <summary>
    /// Carries two untyped values that each subscriber casts to what it expects; the font-change
    /// handler, for example, unboxes wParam as an int.
    /// </summary>
    public class EditViewInnerPassingEventArgs : EventArgs
    {
        public object wParam;
        public object lParam;
    }

    public class xEvent
    {
        public xEvent()
        {
        }
        /// <summary>
        /// Each Notify method builds arguments only when the event has subscribers. It then calls
        /// the handlers synchronously on the caller's thread, in subscription order, and a throwing
        /// handler stops the ones after it.
        /// </summary>
        public void NotifyPassEventCheckReadOnly(object sender, object wParam, object lParam = null)
        {
            if (OnMsgPassCheckReadOnly != null)
            {
                EditViewInnerPassingEventArgs kArgs = new EditViewInnerPassingEventArgs();

                kArgs.wParam = wParam;
                kArgs.lParam = lParam;
                OnMsgPassCheckReadOnly(sender, kArgs);
            }
        }
        /// <summary>
        /// Both wParam and lParam stay null for this message.
        /// </summary>
        public void NotifyPassEventClearData(object sender)
        {
            if (OnMsgPassClearData != null)
            {

                EditViewInnerPassingEventArgs kArgs = new EditViewInnerPassingEventArgs();
                OnMsgPassClearData(sender, kArgs);
            }
        }

        /// <summary>
        /// Raises OnMsgPassTextFontChange, the event WEditGroupTitle handles by setting its font
        /// size from wParam.
        /// </summary>
        public void NotifyPassEventGridLengthChange(object sender, object wParam, object lParam = null)
        {
            if (OnMsgPassTextFontChange != null)
            {
                EditViewInnerPassingEventArgs kArgs = new EditViewInnerPassingEventArgs();

                kArgs.wParam = wParam;
                kArgs.lParam = lParam;
                OnMsgPassTextFontChange(sender, kArgs);
            }
        }

        public void NotifyUintTextFocusEvent(object sender, object wParam, object lParam = null)
        {
            if(OnMsgPassUintTextFocusEvent != null)
            {
                EditViewInnerPassingEventArgs kArgs = new EditViewInnerPassingEventArgs();

                kArgs.wParam = wParam;
                kArgs.lParam = lParam;
                OnMsgPassUintTextFocusEvent(sender, kArgs);
            }
        }

        public delegate void EvenPassEditPanel(object sender, EditViewInnerPassingEventArgs e);

        public event EvenPassEditPanel OnMsgPassCheckReadOnly;
        public event EvenPassEditPanel OnMsgPassClearData;
        public event EvenPassEditPanel OnMsgPassTextFontChange;
        public event EvenPassEditPanel OnMsgPassUintTextFocusEvent;
    };

    public class xGrobal
    {
        public enum wParamMem
        {
            Initial,
            Recovery,
            BackVM,
            PartitialSelect_Add,
            RecognitionAgain,
            SetImageSide,
            AddData,
            CategoryChange,
            Save,
            CheckPage,
            Keydown,
            PreData,
            NextData
        }

        public enum lParamMem
        {
            NAME,
            Start,
            End,
            LogoChange
        }

        /// <summary>
        /// Front and Back are single bits, so Both equals Front | Back (1 | 2 = 3), and None is 0.
        /// </summary>
        public enum eCardRecogSide
        {
            None,
            Front = 1,
            Back = 2,
            Both = 3,
        }

        public int CurrentPage
        {
            get { return g_iCurrentPage; }
            set { g_iCurrentPage = value; }
        }

        public int TotalPage
        {
            get { return g_iTotalPage; }
            set { g_iTotalPage = value; }
        }

        public WSCard TempCard
        {
            get { return m_currentCardTemp; }
            set { m_currentCardTemp = value; }
        }

        public GridLength GL_LeftFieldCate
        {
            get { return m_GL_LeftFieldCate; }
            set { m_GL_LeftFieldCate = value; }
        }

        public GridLength GL_RightFieldCate
        {
            get { return m_GL_RightFieldCate; }
            set { m_GL_RightFieldCate = value; }
        }

        public enum Phonetic
        {
            PRONU_JP = 1,
            PRONU_KO = 2,
            PRONU_NONE = 3
        };

        public const int MAX_TAGITEM = 100;

        int g_iCurrentPage = 0;
        int g_iTotalPage = 0;
        /// <summary>
        /// Both field-category columns start at a fixed 100 pixels until a caller sets them.
        /// </summary>
        GridLength m_GL_LeftFieldCate = new GridLength(100, GridUnitType.Pixel);
        GridLength m_GL_RightFieldCate = new GridLength(100, GridUnitType.Pixel);

        /// <summary>
        /// Stays null until a caller assigns TempCard, because nothing here creates a card.
        /// </summary>
        WSCard m_currentCardTemp = null;

        bool m_bImgFrontModify = false;
        bool m_bImgBackModify = false;
        bool m_bImgLogoModify = false;
        bool m_bPrePhoneticModify = false;
        bool m_bTextModify = false;

        xEvent m_Event = null;
        TimerSelectChange m_TimerSelectChange = null;

        public bool IsCreateCardFinish { get; set; }
        public bool IsBackVM { get; set; }
        /// <summary>
        /// Returns false only when the system, its current project and that project's IsReadOnly
        /// flag are all present and false. A missing system or project counts as read-only, so
        /// editing stays blocked until a project is open.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                if(WSSystem.GetSystem() != null)
                {
                    if(WSSystem.GetSystem().GetCurrProject()!=null)
                    {
                        if(false == WSSystem.GetSystem().GetCurrProject().IsReadOnly)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        
        public bool IsUpdateDataFinish { get; set; }
        public bool IsEditView { get; set; }

        public bool IsPrePhoneticModifyed
        {
            get { return m_bPrePhoneticModify; }
        }

        public void EnablePrePhoneticModify(bool bEnable)
        {
            m_bPrePhoneticModify = bEnable;
        }

        public bool IsTextModifyed
        {
            get { return m_bTextModify; }
        }

        public void EnableTextModify(bool bEnable)
        {
            m_bTextModify = bEnable;
        }

        public bool IsImgFrontModifyed
        {
            get { return m_bImgFrontModify; }
        }

        public bool IsImgBackModifyed
        {
            get { return m_bImgBackModify; }
        }

        public bool IsImgLogoModifyed
        {
            get { return m_bImgLogoModify; }
        }

        /// <summary>
        /// True when any of the three image flags is set. EnableImgModify sets or clears all three
        /// together, while the single Enable methods change one flag each.
        /// </summary>
        public bool IsImgModifyed
        {
            get
            {
                if (m_bImgFrontModify || m_bImgBackModify || m_bImgLogoModify)
                    return true;
                return false;
            }
        }

        public void EnableImgFrontModify(bool bEnable)
        {
            m_bImgFrontModify = bEnable;
        }

        public void EnableImgBackModify(bool bEnable)
        {
            m_bImgBackModify = bEnable;
        }

        public void EnableImgLogoModify(bool bEnable)
        {
            m_bImgLogoModify = bEnable;
        }

        public void EnableImgModify(bool bEnable)
        {
            m_bImgFrontModify = bEnable;
            m_bImgBackModify = bEnable;
            m_bImgLogoModify = bEnable;
        }
        
        /// <summary>
        /// Null until SetGlobal runs, which is why callers such as WEditGroupTitle check GetGlobal
        /// for null first.
        /// </summary>
        private static xGrobal s_Global;
        public static xGrobal GetGlobal() { return s_Global; }
        /// <summary>
        /// The ref argument is only read. The stored reference points to the caller's own object,
        /// so later changes made through either reference are seen by both.
        /// </summary>
        public static void    SetGlobal(ref xGrobal rSystem){ s_Global = rSystem; }

        /// <summary>
        /// Creates the event hub and timer only on the first call. Later calls keep the existing
        /// objects, so subscribers already attached to the events are not lost.
        /// </summary>
        public void Initial()
        {
            if (m_Event == null)
                m_Event = new xEvent();

            if (m_TimerSelectChange == null)
                m_TimerSelectChange = new TimerSelectChange();
        }

        /// <summary>
        /// Returns null until Initial has run, so callers that subscribe earlier would dereference
        /// null.
        /// </summary>
        public xEvent GetEvent()
        {
            return m_Event;
        }

        public TimerSelectChange GetTimerSelectChange()
        {
            return m_TimerSelectChange;
        }
    }
}
