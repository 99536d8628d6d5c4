/*
 * Holds shared state for the card edit page and a small event hub. xEvent wraps five events that
 * carry two untyped parameters from one edit control to its listeners. xGrobal keeps a
 * process-wide instance, registered through SetGlobal, which owns the xEvent and a
 * TimerSelectChange once Initial runs, along with page counters, column widths, a temporary card
 * and modification flags. xGrobalCanvasTip is a Canvas whose static instance is registered the
 * same way; it keeps the front and back image sources and two scroll positions. Callers must
 * register each static instance and call Initial before reading them, because the getters return
 * null until then.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WCExpress.WCEdit
{
    /// <summary>
    /// Payload for every xEvent notification. wParam and lParam are untyped, so handlers must cast
    /// them to whatever the raiser passed, and both stay null when NotifyPassEventClearData raises
    /// the event.
    /// </summary>
    public class EditViewInnerPassingEventArgs : EventArgs
    {
        public object wParam;
        public object lParam;
        public EditViewInnerPassingEventArgs()
        {

        }
    }

    public class xEvent
    {
        /// <summary>
        /// Signature shared by all five events, following the sender plus EventArgs pattern with
        /// the args fixed to EditViewInnerPassingEventArgs.
        /// </summary>
        public delegate void EvenPassEditPanel(object sender, EditViewInnerPassingEventArgs e);

        public event EvenPassEditPanel OnMsgPassTextFontChange;
        public event EvenPassEditPanel OnMsgPassUintTextFocusEvent;
        public event EvenPassEditPanel OnMsgPassUnMatchUintTextFocusEvent;
        public event EvenPassEditPanel OnMsgPassClearData;
        public event EvenPassEditPanel OnMsgPassCheckReadOnly;

        /// <summary>
        /// Raises OnMsgPassTextFontChange, since no event here has a grid-length name. The null
        /// check skips the call when nothing is subscribed, because invoking a null delegate throws
        /// NullReferenceException. A fresh args object is built for each raise, so separate
        /// notifications never share one.
        /// </summary>
        public void NotifyPassEventGridLengthChange(object sender, object wParam, object lParam)
        {
            if (OnMsgPassTextFontChange != null)
            {
                EditViewInnerPassingEventArgs e = new EditViewInnerPassingEventArgs();
                e.wParam = wParam;
                e.lParam = lParam;
                OnMsgPassTextFontChange(sender, e);
            }
        }

        public void NotifyUintTextFocusEvent(object sender, object wParam, object lParam)
        {
            if (OnMsgPassUintTextFocusEvent != null)
            {
                EditViewInnerPassingEventArgs e = new EditViewInnerPassingEventArgs();
                e.wParam = wParam;
                e.lParam = lParam;
                OnMsgPassUintTextFocusEvent(sender, e);
            }
        }

        public void NotifyUnMatchUintTextFocusEvent(object sender, object wParam, object lParam)
        {
            if (OnMsgPassUnMatchUintTextFocusEvent != null)
            {
                EditViewInnerPassingEventArgs e = new EditViewInnerPassingEventArgs();
                e.wParam = wParam;
                e.lParam = lParam;
                OnMsgPassUnMatchUintTextFocusEvent(sender, e);
            }
        }

        /// <summary>
        /// Takes no parameters, so subscribers receive args whose wParam and lParam are both null.
        /// </summary>
        public void NotifyPassEventClearData(object sender)
        {
            if (OnMsgPassClearData != null)
            {
                EditViewInnerPassingEventArgs e = new EditViewInnerPassingEventArgs();
                OnMsgPassClearData(sender, e);
            }
        }

        public void NotifyPassEventCheckReadOnly(object sender, object wParam, object lParam)
        {
            if (OnMsgPassCheckReadOnly != null)
            {
                EditViewInnerPassingEventArgs e = new EditViewInnerPassingEventArgs();
                e.wParam = wParam;
                e.lParam = lParam;
                OnMsgPassCheckReadOnly(sender, e);
            }
        }
    }

    public class xGrobal
    {
        /// <summary>
        /// All modification flags start false, since bool fields default to false, and change only
        /// through the Enable methods below.
        /// </summary>
        private Boolean m_bPrePhoneticModify;
        private Boolean m_bTextModify;
        private Boolean m_bImgFrontModify;
        private Boolean m_bImgBackModify;
        private Boolean m_bImgLogoModify;
        /// <summary>
        /// Process-wide instance that stays null until SetGlobal runs, so GetGlobal returns null
        /// before then.
        /// </summary>
        private static xGrobal s_Global;

        private MiriVio.WSCard m_currentCardTemp;

        private xEvent m_Event;

        private TimerSelectChange m_TimerSelectChange;

        /// <summary>
        /// Creates the event hub and timer only when they are absent, so repeated calls keep the
        /// existing objects and the handlers already subscribed to them. GetEvent and
        /// GetTimerSelectChange return null until this has run once.
        /// </summary>
        public void Initial()
        {
            if (m_Event == null)
                m_Event = new xEvent();

            if (m_TimerSelectChange == null)
                m_TimerSelectChange = new TimerSelectChange();
        }

        public enum Phonetic
        {
            PRONU_JP = 1,
            PRONU_KO = 2,
            PRONU_NONE = 3,
        };

        /// <summary>
        /// The ref parameter only lets the method read the caller's variable; it stores the object
        /// that variable refers to and leaves the variable unchanged. Callers must pass an
        /// assignable variable, not an expression.
        /// </summary>
        public static void SetGlobal(ref xGrobal rSystem)
        {
            s_Global = rSystem;
        }

        public static xGrobal GetGlobal()
        {
            return s_Global;
        }

        public xEvent GetEvent()
        {
            return m_Event;
        }

        public TimerSelectChange GetTimerSelectChange()
        {
            return m_TimerSelectChange;
        }

        /* WParam */
        public enum wParamMem
        {
            Initial = 0,
            Recovery = 1,
            BackVM = 2,
            PartitialSelect_Add = 3,
            RecognitionAgain = 4,
            SetImageSide = 5,
            AddData = 6,
            CategoryChange = 7,
            Save = 8,
            CheckPage = 9,
            Keydown = 10,
            PreData = 11,
            NextData = 12,
        };

        /* LParam */
        public enum lParamMem
        {
            NAME = 0,
            Start = 1,
            End = 2,
            LogoChange = 3,
        };

        public Boolean IsUpdateDataFinish { get; set; }

        public Boolean IsEditView { get; set; }

        public Boolean IsCreateCardFinish { get; set; }

        /// <summary>
        /// Bit values so that sides can be combined: Front is 1, Back is 2 and Both is 1 | 2 = 3,
        /// so a test such as (side &amp; Front) != 0 is true for both Front and Both.
        /// </summary>
        public enum eCardRecogSide
        {
            None = 0,
            Front = 1 << 0,
            Back = 1 << 1,
            Both = Front | Back
        };

        /* card tag */
        public const int MAX_TAGITEM = 100;
        /// <summary>
        /// Both field-category widths start as fixed 100-pixel GridLengths until a caller sets them
        /// through the properties below.
        /// </summary>
        private GridLength m_GL_LeftFieldCate = new GridLength(100, GridUnitType.Pixel);
        private GridLength m_GL_RightFieldCate = new GridLength(100, GridUnitType.Pixel);

        /* Page Change */
        private int g_iCurrentPage;
        private int g_iTotalPage;
        /// <summary>
        /// Plain storage with no range check. Nothing here keeps CurrentPage within TotalPage, so
        /// callers must do that themselves.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return g_iCurrentPage;
            }
            set
            {
                this.g_iCurrentPage = value;
            }
        }
        public int TotalPage
        {
            get
            {
                return g_iTotalPage;
            }
            set
            {
                this.g_iTotalPage = value;
            }
        }


        public MiriVio.WSCard TempCard
        {
            get
            {
                return m_currentCardTemp;
            }
            set
            {
                this.m_currentCardTemp = value;
            }
        }

        public GridLength GL_LeftFieldCate
        {
            get
            {
                return this.m_GL_LeftFieldCate;
            }
            set
            {
                this.m_GL_LeftFieldCate = value;
            }
        }

        public GridLength GL_RightFieldCate
        {
            get
            {
                return this.m_GL_RightFieldCate;
            }
            set
            {

                this.m_GL_RightFieldCate = value;
            }
        }

        public Boolean IsPrePhoneticModifyed
        {
            get
            {
                return m_bPrePhoneticModify;
            }
        }

        public void EnablePrePhoneticModify(Boolean bEnable)
        {
            m_bPrePhoneticModify = bEnable;
        }

        public void EnableTextModify(Boolean bEnable)
        {
            m_bTextModify = bEnable;
        }

        public Boolean IsTextModifyed
        {
            get
            {
                return m_bTextModify;
            }
        }


        /// <summary>
        /// Sets or clears the front, back and logo flags together; the per-side methods below
        /// change only one of them.
        /// </summary>
        public void EnableImgModify(Boolean bEnable)
        {
            m_bImgFrontModify = bEnable;
            m_bImgBackModify = bEnable;
            m_bImgLogoModify = bEnable;
        }

        /// <summary>
        /// True when any of the three image flags is set. Example: EnableImgModify(false) followed
        /// by EnableImgLogoModify(true) makes this true, while IsImgFrontModifyed and
        /// IsImgBackModifyed stay false.
        /// </summary>
        public Boolean IsImgModifyed
        {
            get
            {
                if (m_bImgFrontModify == true || m_bImgBackModify == true || m_bImgLogoModify == true)
                    return true;
                else
                    return false;
            }
        }

        public void EnableImgFrontModify(Boolean bEnable)
        {
            m_bImgFrontModify = bEnable;
        }

        public Boolean IsImgFrontModifyed
        {
            get
            {
                return m_bImgFrontModify;
            }
        }

        public void EnableImgBackModify(Boolean bEnable)
        {
            m_bImgBackModify = bEnable;
        }

        public Boolean IsImgBackModifyed
        {
            get
            {
                return m_bImgBackModify;
            }
        }

        public void EnableImgLogoModify(Boolean bEnable)
        {
            m_bImgLogoModify = bEnable;
        }

        public Boolean IsImgLogoModifyed
        {
            get
            {
                return m_bImgLogoModify;
            }
        }
    }

    /// <summary>
    /// Interaction logic for xGrobalCanvasTip.xaml
    /// </summary>
    public partial class xGrobalCanvasTip : Canvas
    {
        /// <summary>
        /// Static instance registered through SetxGrobalCanvasTip; it is null until that runs.
        /// </summary>
        private static xGrobalCanvasTip g_xGrobalCanvasTip;
        private System.Windows.Media.ImageSource g_ImageSourceFront;
        private System.Windows.Media.ImageSource g_ImageSourceBack;
        /// <summary>
        /// Point is a value type, so the getters below return copies. Changing X or Y on a returned
        /// Point does not touch these fields; only the setters write them.
        /// </summary>
        private Point g_ptRelativeScrollView = new Point(0, 0);
        private Point g_ptScrollViewOffset = new Point(0, 0);
        public Boolean IsShowFront = true;
        public Boolean IsShowBack = true;

        public xGrobalCanvasTip()
        {
            InitializeComponent();
        }

        public void SetScrollGroupRelateToScreen(Double dRelative_X, Double dRelative_Y)
        {
            g_ptRelativeScrollView.X = dRelative_X;
            g_ptRelativeScrollView.Y = dRelative_Y;
        }

        public Point GetScrollGroupRelateToScreen()
        {
            return g_ptRelativeScrollView;
        }

        public void SetScrollGroupOffset(Double dOffset_X, Double dOffset_Y)
        {
            g_ptScrollViewOffset.X = dOffset_X;
            g_ptScrollViewOffset.Y = dOffset_Y;
        }

        public Point GetScrollGroupOffset()
        {
            return g_ptScrollViewOffset;
        }

        public static xGrobalCanvasTip GetxGrobalCanvasTip()
        {
            return g_xGrobalCanvasTip;
        }

        public static void SetxGrobalCanvasTip(ref xGrobalCanvasTip rSystem)
        {
            g_xGrobalCanvasTip = rSystem;
        }

        public System.Windows.Media.ImageSource GetSourceImageFront()
        {
            return g_ImageSourceFront;
        }

        public System.Windows.Media.ImageSource GetSourceImageBack()
        {
            return g_ImageSourceBack;
        }

        /// <summary>
        /// Replaces the stored front image. Passing null clears it, and GetSourceImageFront then
        /// returns null.
        /// </summary>
        public void SetSourceImageFront(System.Windows.Media.ImageSource ImgSourceFront)
        {
            g_ImageSourceFront = null;
            g_ImageSourceFront = ImgSourceFront;
        }

        public void SetSourceImageBack(System.Windows.Media.ImageSource ImgSourceBack)
        {
            g_ImageSourceBack = null;
            g_ImageSourceBack = ImgSourceBack;
        }

    }
}
