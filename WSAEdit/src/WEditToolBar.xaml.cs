/*
 * A WPF toolbar for the card edit view. Its buttons send requests (recognize again, recovery,
 * back, previous, next) through the system event hub, and messages from WEditPanel arriving
 * through OnMsgPassFieldtoToolBarofEdit turn buttons on or off. Handlers are attached only in the
 * load handler, so the toolbar reacts to nothing until it has loaded while a system instance
 * exists. CheckPage rebuilds the page label and the previous/next states from the global TotalPage
 * and zero-based CurrentPage. The view mode that was active before detail mode is remembered so
 * that BackVM can return to it.
 */
using System.Windows;
using System.Windows.Controls;
using WSBSystem;
using WCSQLDB;
using WSBGlobal;
using static WSAEdit.xGrobal;
using MiriVio;
using System.Data.SqlClient;
using WSAScanWzd;
using WSABaseUI;


namespace WSAEdit
{
    /// <summary>
    /// WEditToolBar.xaml 的互動邏輯
    /// </summary>
    public partial class WEditToolBar : UserControl
    {
        /// <summary>
        /// Signature used to queue DelegateMethod on the UI dispatcher when a card is deleted.
        /// </summary>
        public delegate void DelegateDelegate();


        /// <summary>
        /// Localized text source, exposed through the Text property.
        /// </summary>
        MLG_WEDIT m_Mlg = new MLG_WEDIT();
        /// <summary>
        /// Last view mode other than detail, written by OnViewModeSwitch and read by BackVM; it
        /// stays default(ViewMode) until the first switch into detail mode.
        /// </summary>
        ViewMode m_PreViewMode;
        #region Constructor
        public WEditToolBar()
        {
            InitializeComponent();
        }
        private void WEdit_Panel_Load(object sender, RoutedEventArgs e)
        {
            if (GetSystem() != null)
            {
                GetSystem().GetEvent().OnCardDeleted += new WSEvent.EventCard(WEditPanel_OnCardDeleted);
                GetSystem().GetEvent().OnViewModeSwitch += new WSEvent.EventSwitchModeChange(OnViewModeSwitch);
                GetSystem().GetEvent().OnMsgPassFieldtoToolBarofEdit += new WSEvent.EventPassInEdit(WEditToolBar_OnMsgPassFieldtoToolBarofEdit);
            }
        }

        #endregion


        public WSSystem GetSystem()
        {
            if (WSSystem.GetSystem() != null)
                return WSSystem.GetSystem();
            return null;
        }
        public MLG_WEDIT Text
        {
            get
            {
                return m_Mlg;
            }
        }

        /// <summary>
        /// Collapsed only when a current project exists and is read-only; Visible when there is no
        /// system or no project.
        /// </summary>
        public Visibility IsProjReadOnly
        {
            get
            {
                if (WSSystem.GetSystem() != null)
                    if (WSSystem.GetSystem().GetCurrProject() != null)
                        if (WSSystem.GetSystem().GetCurrProject().IsReadOnly)
                        {
                            return Visibility.Collapsed;
                        }
                return Visibility.Visible;
            }
        }

        private void OnViewModeSwitch(object sender, SwitchModeEventArgs e)
        {
            // Entering detail mode disables the same-company button, which comes back on only when
            // WEditPanel reports AddData End.
            if (e.CurrentVM == ViewMode.VM_DETAIL)
            {
                BN_NewSameCompanyCard.IsEnabled = false;
                // A switch from detail to detail leaves the stored mode alone, so Back still
                // returns to the mode used before detail was first entered.
                if (e.PreVM != ViewMode.VM_DETAIL)
                    m_PreViewMode = e.PreVM;
            }
        }

        private void WEditPanel_OnCardDeleted(object sender, CardEventArgs e)
        {
            // Only queues the work on the dispatcher; the label and buttons are refreshed later on
            // the UI thread.
            Dispatcher.BeginInvoke(new DelegateDelegate(DelegateMethod), null);
        }
        public void DelegateMethod()
        {
            // The page refresh is skipped while the global state is read-only.
            if (!xGrobal.GetGlobal().IsReadOnly)
            {
                CheckPage();
            }
        }

        private void WEditToolBar_OnMsgPassFieldtoToolBarofEdit(object sender, EditViewEventArgs e)
        {
            // Exact type comparisons apply here, so a sender that only derives from WEditPanel, or
            // a payload of another type, is ignored.
            if (sender.GetType() == typeof(WEditPanel))
                if (e.wParam.GetType() == typeof(wParamMem))
                    switch ((wParamMem)e.wParam)
                    {
                        case wParamMem.RecognitionAgain:
                            if (e.lParam.GetType() == typeof(lParamMem))
                                switch ((lParamMem)e.lParam)
                                {
                                    case lParamMem.Start:
                                        // While recognition runs again, navigation, Back and
                                        // Recovery stay disabled so the user can't leave or reset
                                        // the card mid-run.
                                        BN_BackVM.IsEnabled = false;
                                        BN_NextData.IsEnabled = false;
                                        BN_PreData.IsEnabled = false;
                                        BN_Recovery.IsEnabled = false;
                                        break;
                                    case lParamMem.End:
                                        BN_BackVM.IsEnabled = true;
                                        // Prev and Next are recomputed from the page counts rather
                                        // than simply enabled; Recovery is then forced on,
                                        // overriding CheckPage's card-based setting.
                                        CheckPage();
                                        BN_Recovery.IsEnabled = true;
                                        break;
                                }
                            break;
                        case wParamMem.AddData:
                            if (e.lParam.GetType() == typeof(lParamMem))
                                switch ((lParamMem)e.lParam)
                                {
                                    case lParamMem.Start:
                                        break;
                                    case lParamMem.End:
                                        BN_NewSameCompanyCard.IsEnabled = true;
                                        break;
                                }
                            break;
                        case wParamMem.CheckPage:
                            CheckPage();
                            break;
                    }




        }


        private void BN_NewCard_Click(object sender, RoutedEventArgs e)
        {
            if (GetSystem() != null)
                GetSystem().GetCommand().RunSwitchViewMode(ViewMode.VM_DETAIL, EditCmd.EC_NEWCARD);
        }

        private void BN_NewSameCompanyCard_Click(object sender, RoutedEventArgs e)
        {
            if (GetSystem() != null)
            {
                // Disabled before the switch so a second click can't start another same-company
                // card before AddData End arrives.
                BN_NewSameCompanyCard.IsEnabled = false;
                GetSystem().GetCommand().RunSwitchViewMode(ViewMode.VM_DETAIL, EditCmd.EC_NEW_SAME_COMPANY_CARD);
            }
        }

        private void BN_Recovery_Click(object sender, RoutedEventArgs e)
        {
            Recovery();
        }

        public void Recognize()
        {
            // Sends RecognitionAgain with no argument, and the system is not null-checked here.
            WSSystem.GetSystem().GetEvent().NotifyPassEventToolBarToFieldofEdit(this, wParamMem.RecognitionAgain, null);

        }

        public void Recovery()
        {
            if (GetSystem() != null)
            {
                GetSystem().GetEvent().NotifyPassEventToolBarToFieldofEdit(this, wParamMem.Recovery, null);
            }
        }

        public void BackVM()
        {
            if (WSSystem.GetSystem() != null)
            {
                // The flag is set before the BackVM message and read again after it, so the view
                // mode is switched back only if it is still true once the message has been sent.
                xGrobal.GetGlobal().IsBackVM = true;
                if (xGrobal.GetGlobal() != null)
                {
                    xGrobal.GetGlobal().IsEditView = false;
                    GetSystem().GetEvent().NotifyPassEventToolBarToFieldofEdit(this, wParamMem.BackVM, null);
                }
                if (xGrobal.GetGlobal().IsBackVM)
                {

                    // Returns to the remembered mode with default(EditCmd), then announces the
                    // current card as modified.
                    GetSystem().GetCommand().RunSwitchViewMode(m_PreViewMode, default(EditCmd));
                    GetSystem().GetEvent().NotifyCardModify(this, GetSystem().GetGlobalObj().CardCollection.GetCurrentCard());
                }
            }
        }
        private void BN_BackVM_Click(object sender, RoutedEventArgs e)
        {
            BackVM();
        }

        /// <summary>
        /// //使用者按前一頁
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private void BN_PreData_Click(object sender, RoutedEventArgs e)
        {
            // Sends PreData without a null check on the system.
            WSSystem.GetSystem().GetEvent().NotifyPassEventToolBarToFieldofEdit(this, wParamMem.PreData, null);
        }
        /// <summary>
        /// 使用者按下一頁
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BN_NextData_Click(object sender, RoutedEventArgs e)
        {
            GetSystem().GetEvent().NotifyPassEventToolBarToFieldofEdit(this, wParamMem.NextData, null);
        }

        private void BN_SetUpload_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Example: TotalPage 5 and CurrentPage 0 give "1/5", with Prev off and Next on. TotalPage
        /// 0 leaves CurrEntry at 0, giving "0/0" with both off.
        /// </summary>
        private void CheckPage()
        {
            int TotalEntry = 0, CurrEntry = 0;
            if (xGrobal.GetGlobal() != null)
            {
                TotalEntry = xGrobal.GetGlobal().TotalPage;
                if (TotalEntry > 0)
                    CurrEntry = xGrobal.GetGlobal().CurrentPage + 1;
            }
            WhichData_Label.Content = CurrEntry.ToString() + "/" + TotalEntry.ToString();
            CheckBNEnable(TotalEntry, CurrEntry);
        }

        private void CheckBNEnable(int iTotalMember, int iCurrentMember)
        {

            // Recovery is offered only when the collection has a current card.
            if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCard() != null)
                BN_Recovery.IsEnabled = true;
            else
                BN_Recovery.IsEnabled = false;
            BN_PreData.IsEnabled = true;
            BN_NextData.IsEnabled = true;

            // Next is off once the one-based position reaches or passes the total; Prev is off at
            // position 1 or below, which includes 0 for an empty set.
            if (!(iCurrentMember < iTotalMember))
            {
                BN_NextData.IsEnabled = false;
            }
            if (!(iCurrentMember > 1))
            {
                BN_PreData.IsEnabled = false;
            }
        }

        private void BN_Translate_Click(object sender, RoutedEventArgs e)
        {

        }


    }
}
