/*
 * Shows the chosen e-mail send mode as an image button, with an arrow button that opens a list of
 * modes. Clicking the current button puts the remembered index back into the list and raises
 * OnSelectChange with the list's selected index. When the control is loaded it subscribes to
 * project changes on the global WSSystem event source. Each project change then adds or removes a
 * card-collection handler, which sets a loading flag while a collection query runs. Every resize
 * recalculates ComboPostionY from the control's height and the list's height.
 */
using System.Windows;
using System.Windows.Controls;
using WSBSystem;
using MiriVio;
using WSBUtility;
using WSABaseUI;
using System.Reflection;
using WSBGlobal;
using WSBSync;
using WSBScan;
using WSAScanWzd;
using Microsoft.Practices.Prism.Commands;
using Penpower.Update;
using WSAEdit;
using WCSQLDB;
using WSACategory;
using System.Windows.Threading;
using WSAImageView;
using WSAListView;

namespace WCSevenX
{
    /// <summary>
    /// XSendMailCombobox.xaml 的互動邏輯
    /// </summary>
    public partial class XSendMailCombobox : UserControl
    {
        /// <summary>
        /// Created with the control and exposed without change through the Text property.
        /// </summary>
        private MLG_MAINFRAME m_Mlg = new MLG_MAINFRAME();
        /// <summary>
        /// Becomes true on a Prepare card-collection notification and false again on Complete.
        /// </summary>
        private bool m_bCateRecordLoading = false;
        private bool m_bChangePicMode = false;

        public MLG_MAINFRAME Text
        {
            get { return m_Mlg; }
        }
        private int m_nCurBtnIdx = -1;
        /// <summary>
        /// The members start at 1, so default(SEND_MAIL_FROM), which is 0, has no name; the field
        /// below starts as SMF_LIST.
        /// </summary>
        public enum SEND_MAIL_FROM
        {
            SMF_CATE = 1,
            SMF_LIST = 2
        }
        private SEND_MAIL_FROM m_from = SEND_MAIL_FROM.SMF_LIST;

        public SEND_MAIL_FROM GetSendFrom()
        {
            return m_from;
        }

        /// <summary>
        /// Stores the new source first and then calls UpdateCurrList, so the refresh sees the new
        /// value.
        /// </summary>
        public void SetSendFrom(SEND_MAIL_FROM  smf)
        {
            m_from = smf;
            UpdateCurrList();
        }
        /// <summary>
        /// Converts the id to int and looks it up in the MAINFRAME.MLG string table; returns an
        /// empty string when no WSSystem instance exists.
        /// </summary>
        public string GetString(MLG_MAINFRAME.strID sID)
        {
            WSBSystem.WSSystem xSys = WSBSystem.WSSystem.GetSystem();
            if (xSys != null)
                return WSBSystem.WSSystem.GetSystem().GetUIString("MAINFRAME.MLG", (int)sID);
            return "";
        }

        /// <summary>
        /// MainWnd_SizeChanged recalculates this on every resize, so a value set from outside lasts
        /// only until the next size change.
        /// </summary>
        public double ComboPostionY
        {
            get
            {
                return (double)GetValue(ComboPostionYProperty);
            }
            set
            {
                SetValue(ComboPostionYProperty, value);
            }
        }

        /// <summary>
        /// Registered without metadata, so its default is 0.0 and there is no change callback.
        /// </summary>
        public static readonly DependencyProperty ComboPostionYProperty =
            DependencyProperty.Register("ComboPostionY", typeof(double), typeof(XSendMailCombobox));

        /// <summary>
        /// The UpdateCurrList call runs only when code sets this CLR property; bindings, styles and
        /// direct SetValue calls write the dependency property and skip it.
        /// </summary>
        public bool IsSendAtt
        {
            get
            {
                return (bool)GetValue(IsSendAttProperty);
            }
            set
            {
                SetValue(IsSendAttProperty, value);
                UpdateCurrList();
            }
        }
        public bool IsSendCCBCCTO
        {
            get
            {
                return (bool)GetValue(IsSendCCBCCTOProperty);
            }
            set
            {
                SetValue(IsSendCCBCCTOProperty, value);
                UpdateCurrList();
            }
        }

        /// <summary>
        /// Both flags are registered without metadata, so they default to false and have no
        /// callbacks.
        /// </summary>
        public static readonly DependencyProperty IsSendAttProperty =
        DependencyProperty.Register("IsSendAtt", typeof(bool), typeof(XSendMailCombobox));

        public static readonly DependencyProperty IsSendCCBCCTOProperty =
        DependencyProperty.Register("IsSendCCBCCTO", typeof(bool), typeof(XSendMailCombobox));

        /// <summary>
        /// Field initialisers run before the constructor body, so the 0 values set here replace the
        /// -1 initial values of the two index fields declared below.
        /// </summary>
        public XSendMailCombobox()
        {
            m_bChangePicMode = true;
            InitializeComponent();
            Unloaded += XSendMailCombobox_Unloaded;
            m_ntempHistoryList = 0;
            m_nCurrSelIdx = 0;
            ChangeIdx(false, 0);
            ChangeBtn();
        }
        /// <summary>
        /// Index of the mode shown on CurrBtn; a click on CurrBtn applies it to cbList again.
        /// </summary>
        private int m_nCurrSelIdx = -1;
        /// <summary>
        /// Copy of the index last applied through a CurrBtn click.
        /// </summary>
        private int m_ntempHistoryList = -1;
        private WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }

        private void ChangeBtn()
        {            
        }

        private void ChangeIdx(bool bWithInvoke, int nSeq)
        {
        }

        public delegate void EventSelChange(object sender, EventSelChangeArgs e);
        public event EventSelChange OnSelectChange;
        /// <summary>
        /// Records the current index as history and writes it into cbList, which raises
        /// SelectionChanged only if the index differs. It then notifies listeners.
        /// </summary>
        private void xItemSelect_Click(object sender, RoutedEventArgs e)
        {
            m_ntempHistoryList = m_nCurrSelIdx;
            cbList.SelectedIndex = m_nCurrSelIdx;
            ChangeBtn();
            ChangedInvoke();
        }
        /// <summary>
        /// Raises the event only when a handler is attached, and reads nCurrSel from
        /// cbList.SelectedIndex, not from m_nCurrSelIdx.
        /// </summary>
        private void ChangedInvoke()
        {
            if (OnSelectChange != null)
            {
                EventSelChangeArgs sArg = new EventSelChangeArgs();
                sArg.nCurrSel = cbList.SelectedIndex;
                OnSelectChange(this, sArg);
            }
        }

        /// <summary>
        /// Makes cbList visible and then opens its drop-down.
        /// </summary>
        private void xBtn_Click(object sender, RoutedEventArgs e)
        {
            cbList.Visibility = Visibility.Visible;
            cbList.IsDropDownOpen = true;
        }

        private void spMain_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void cbList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void cbList_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void UpdateCurrList()
        {
        }

        /// <summary>
        /// A new delegate for the same method compares equal to the old one, so -= removes a
        /// handler added earlier. A non-null project change removes any earlier handler before adding it.
        /// </summary>
        private void XSendMailCombobox_OnCurrProjectChange(object sender, WSBSystem.ProjectChangeEventArgs e)
        {
            if (e.CurProject != null)
            {
                WSBSystem.WSSystem.GetSystem().GetEvent().OnCardCollectionChange -= new WSBSystem.WSEvent.EventCardCollectionChange(XSendMailCombobox_OnCardCollectionChange);
                WSBSystem.WSSystem.GetSystem().GetEvent().OnCardCollectionChange += new WSBSystem.WSEvent.EventCardCollectionChange(XSendMailCombobox_OnCardCollectionChange);
            }
            else
                WSBSystem.WSSystem.GetSystem().GetEvent().OnCardCollectionChange -= new WSBSystem.WSEvent.EventCardCollectionChange(XSendMailCombobox_OnCardCollectionChange);
        }

        /// <summary>
        /// Prepare sets the loading flag. Complete clears it and then calls UpdateCurrList. Other
        /// states are ignored.
        /// </summary>
        private void XSendMailCombobox_OnCardCollectionChange(object sender, WSBSystem.CardCollectionChangeEventArgs e)
        {
            switch (e.state)
            {
                case SQLCommandState.SQLSTATE_BEGIN:
                    {
                        m_bCateRecordLoading = true;
                        break;
                    }
                case SQLCommandState.SQLSTATE_COMMIT:
                    {
                        m_bCateRecordLoading = false;
                        UpdateCurrList();
                        break;
                    }
            }
        }

        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree; it keeps a single
        /// project-change handler, which Unloaded removes.
        /// </summary>
        private void MainWnd_Loaded(object sender, RoutedEventArgs e)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                if (WSBSystem.WSSystem.GetSystem().GetEvent() != null)
                {
                    WSBSystem.WSSystem.GetSystem().GetEvent().OnCurrProjectChange -= new WSBSystem.WSEvent.EventProjectChange(XSendMailCombobox_OnCurrProjectChange);
                    WSBSystem.WSSystem.GetSystem().GetEvent().OnCurrProjectChange += new WSBSystem.WSEvent.EventProjectChange(XSendMailCombobox_OnCurrProjectChange);
                }
            }
        }

        private void XSendMailCombobox_Unloaded(object sender, RoutedEventArgs e)
        {
            if (WSBSystem.WSSystem.GetSystem() != null && WSBSystem.WSSystem.GetSystem().GetEvent() != null)
                WSBSystem.WSSystem.GetSystem().GetEvent().OnCurrProjectChange -= new WSBSystem.WSEvent.EventProjectChange(XSendMailCombobox_OnCurrProjectChange);
        }

        /// <summary>
        /// Puts the list 3 units above the bottom edge. For example, with ActualHeight 40 and a
        /// list height of 22, ComboPostionY is 40 - 3 - 22 = 15.
        /// </summary>
        private void MainWnd_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ComboPostionY = this.ActualHeight - 3 - cbList.ActualHeight;
        }
    }
}
