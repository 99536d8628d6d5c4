using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MiriVio;
using WCSQLDB;
using WSBSystem;

namespace WCSevenX
{
    public partial class MainWindow
    {
        /// <summary>A unit of disk size, as the power of 1024 that it counts in bytes.</summary>
        public enum DiskSizeUnit
        {
            MegaBytes = 2,
        }

        public delegate void EventHandlerCmdReciv(object sender, CmdReciveEventArgs e);
        public delegate void EventSyncStatusChange(object sender, EventSyncStatusArgs e);
        public delegate void ScanMsgDelegate(IntPtr wParam, IntPtr lParam);

        private const int WM_ACTIVATE = 0x0006;
        private const int WA_INACTIVE = 0;
        private const int WA_ACTIVE = 1;
        private const int WA_CLICKACTIVE = 2;
        private const int WM_POWERBROADCAST = 0x0218;
        private const int PBT_APMSUSPEND = 0x0004;
        private const int PBT_APMRESUMEAUTOMATIC = 0x0012;
        private const int WM_WTSSESSION_CHANGE = 0x02B1;
        private const int WTS_CONSOLE_DISCONNECT = 0x2;

        /// <summary>The cards selected in the list are the selection that the card commands act on.</summary>
        private void lvCardList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GetSystem().GetGlobalObj().CardCollection.SetSelectCards(lvCardList.SelectedItems.Cast<WSCard>().ToList());
        }

        /// <summary>
        /// A card added to the database goes into the open view when the card collection finds it
        /// belongs there (the recycle bin shows deleted cards only); one to select is handed to the
        /// views that select it.
        /// </summary>
        private void MainWindow_OnCardAddedToView(object sender, CardEventArgs e)
        {
            OnViewThread(() =>
            {
                WSDataPackage cards = GetSystem().GetGlobalObj().CardCollection;
                if (cards.GetCurrentCategory() == null || WCSpecCategory.IsRecycle(cards.GetCurrentCategory().ID))
                    return;
                foreach (WSCard card in e.rCardList)
                    cards.Add(card);
                if (e.IsNeedSelect)
                    GetSystem().GetEvent().NotifyCardCollectionChange(this, e.rCardList[0], CardCollectionArgActions.ADD_SELECT_ACT, SQLCommandState.sqlNew);
            });
        }

        private void MainWindow_OnCardModify(object sender, CardEventArgs e)
        {
            OnViewThread(() => e.rCardList.ForEach(card => GetSystem().GetGlobalObj().CardCollection.Update(card)));
        }

        private void MainWindow_OnCardDeleted(object sender, CardEventArgs e)
        {
            OnViewThread(() => e.rCardList.ForEach(card => GetSystem().GetGlobalObj().CardCollection.Delete(card)));
        }

        /// <summary>The views' lists belong to this window's thread: a change made on another one waits for it.</summary>
        private void OnViewThread(Action change)
        {
            if (Dispatcher.CheckAccess())
                change();
            else
                Dispatcher.BeginInvoke(change);
        }

        /// <summary>
        /// The open view is read again: the recycle bin's cards, or the categories with their counts
        /// and the cards of the one selected.
        /// </summary>
        private void MainWindow_OnListViewReloadData(object sender, ReloadDataEventArgs e)
        {
            CateItem cate = GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
            if (cate != null && WCSpecCategory.IsRecycle(cate.ID))
                GetSystem().GetEvent().NotitySelectRecycleBin();
            else
                plCategory.InitialCategory();
        }

        public static readonly DependencyProperty DataBaseObjProperty = DependencyProperty.Register("DataBaseObj", typeof(Visibility), typeof(MainWindow), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty IndexBarHeightProperty = DependencyProperty.Register("IndexBarHeight", typeof(double), typeof(MainWindow), new PropertyMetadata(0.0));
        public static readonly DependencyProperty RightPanelWidthPanelProperty = DependencyProperty.Register("RightPanelWidth", typeof(double), typeof(MainWindow), new PropertyMetadata(0.0));
        public static readonly DependencyProperty SpaceWidthProperty = DependencyProperty.Register("SpaceWidth", typeof(int), typeof(MainWindow), new PropertyMetadata(0));
        public static readonly DependencyProperty ScanFuncTypeProperty = DependencyProperty.Register("ScanFunc", typeof(ScanFuncType), typeof(MainWindow), new PropertyMetadata(ScanFuncType.SFT_NONE));
        public static readonly DependencyProperty IsDataBaseReadyProperty = DependencyProperty.Register("IsDataBaseReady", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsDeletableProperty = DependencyProperty.Register("IsDeletable", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsDeleteRecyclebinProperty = DependencyProperty.Register("IsDeleteRecyclebin", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsExportableProperty = DependencyProperty.Register("IsExportable", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsFileDeleteCateProperty = DependencyProperty.Register("IsFileDeleteCate", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsFileNewCateProperty = DependencyProperty.Register("IsFileNewCate", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsFileNewProperty = DependencyProperty.Register("IsFileNew", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsFileNewSameCompanyProperty = DependencyProperty.Register("IsFileNewSameCompany", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsFileRenameCateProperty = DependencyProperty.Register("IsFileRenameCate", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsGoogleAddressProperty = DependencyProperty.Register("IsGoogleAddress", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsLabelLocalEnableProperty = DependencyProperty.Register("IsLabelLocalEnable", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsMakeEditProperty = DependencyProperty.Register("IsMakeEdit", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsMakeUnEditProperty = DependencyProperty.Register("IsMakeUnEdit", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsMergeCardProperty = DependencyProperty.Register("IsMergeCard", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsOpenURLProperty = DependencyProperty.Register("IsOpenURL", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsOpenWebProperty = DependencyProperty.Register("IsOpenWeb", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsPathPlanProperty = DependencyProperty.Register("IsPathPlan", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsPrintViewableProperty = DependencyProperty.Register("IsPrintViewable", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsRestoreRecyclebinProperty = DependencyProperty.Register("IsRestoreRecyclebin", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsSendMailAttachmentProperty = DependencyProperty.Register("IsSendMailAttachment", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsSendMailProperty = DependencyProperty.Register("IsSendMail", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsSendMailToCCCBCCProperty = DependencyProperty.Register("IsSendMailToCCCBCC", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsSeparateCardProperty = DependencyProperty.Register("IsSeparateCard", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsSetCategoryProperty = DependencyProperty.Register("IsSetCategory", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsShowActionPanelProperty = DependencyProperty.Register("IsShowActionPanel", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsShowClearSearchProperty = DependencyProperty.Register("IsShowClearSearch", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsSkypeableProperty = DependencyProperty.Register("IsSkypeable", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsSocialNetWorkProperty = DependencyProperty.Register("IsSocialNetWork", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
    }

    public class EventSyncStatusArgs : EventArgs
    {
        public XBSyncStatus status;
        public string strMsg;
    }
}
