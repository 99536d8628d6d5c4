/*
 * Holds the auto-update checkbox of the online-update page. On load it copies the stored
 * OnlineUpdateData into the checkbox and into m_isAutoUpdate. Clicks update that field and report
 * a pending change. Apply and OK both call SaveSetting, which rereads the stored data, overwrites
 * only isAutoUpdate, writes it back and then raises the online-update-modified event.
 */
using System.Windows.Controls;

namespace WSAUtilityUI
{
    /// <summary>
    /// Interaction logic for WOnlineUpdateOptionUI.xaml
    /// </summary>
    public partial class WOnlineUpdateOptionUI : UserControl
    {
        /// <summary>
        /// Mirrors the checkbox. SaveSetting reads this field, not the control, so the load and
        /// click handlers must keep it in step.
        /// </summary>
        bool m_isAutoUpdate = false;
        MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();
        public WOnlineUpdateOptionUI(object lParam)
        {
            InitializeComponent();
        }

        public MLG_WOPTIONDLG Text
        {
            get { return m_Mlg; }
        }
        public string GetString(MLG_WOPTIONDLG.strID sID)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
                return WSBSystem.WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", sID.GetHashCode());
            return "";
        }
        private WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            WSBSystem.OnlineUpdateData data;
            GetSystem().GetOnlineUpdate().GetUpdateInfo(out data);
            if (data != null)
            {
                if (data.isAutoUpdate)
                {
                    checkbox_AutoUdate.IsChecked = true;
                    m_isAutoUpdate = true;
                }
                else
                {
                    checkbox_AutoUdate.IsChecked = false;
                    m_isAutoUpdate = false;
                }
            }
            else
            {
                // With no stored update data, the page shows auto-update switched on.
                checkbox_AutoUdate.IsChecked = true;
                m_isAutoUpdate = true;
            }
        }

        public void OnBtnApply()
        {
            SaveSetting();
        }

        public void OnBtnOK()
        {
            SaveSetting();
        }

        public void OnBtnDefault()
        {
        }

        private void SaveSetting()
        {
            WSBSystem.OnlineUpdateData data;
            // Fetches the current record first, so fields other than isAutoUpdate keep their
            // stored values when it is written back.
            GetSystem().GetOnlineUpdate().GetUpdateInfo(out data);
            data.isAutoUpdate = m_isAutoUpdate;
            GetSystem().GetOnlineUpdate().SetUpdateInfo(data);
            // Raised only after SetUpdateInfo, so listeners see the new value.
            GetSystem().GetEvent().NotifyOnlineUpdateOptionModify(this);
        }

        private void checkbox_AutoUdate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if(sender is System.Windows.Controls.CheckBox)
            {
                System.Windows.Controls.CheckBox ele = (sender as System.Windows.Controls.CheckBox);
                m_isAutoUpdate = (bool)ele.IsChecked;
                // Only marks the page as modified; nothing is stored until Apply or OK runs
                // SaveSetting.
                GetSystem().GetEvent().NotifyOptionModify(this, WSBSystem.OptionID.OPID_ONLINEUPDATE);
            }
        }
    }
}
