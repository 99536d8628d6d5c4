/*
 * Lays out the edit panel's four collapsible sections: outlook data, not-use data, personal data
 * and remark. Each section has an open control and a closed counterpart. SetFieldPosition swaps
 * which one of the pair is shown and then SetFieldHeight gives the open ones fixed heights, chosen
 * by how many are open and which. UserControl_Loaded passes SetFieldPosition to all eight controls
 * as their callback, then lets an optional Setup.ini start any section closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WMSystem;
using System.IO;
using MiriVio;
using Ini;
using System.Windows.Threading;
using GlobalObj;
using WCExpress;


namespace WCExpress.WCEdit
{
    /// <summary>
    /// WCEditPanel.xaml 的互動邏輯
    /// </summary>
    public partial class WCEditPanel : UserControl
    {
        /// <summary>
        /// Single shared slot filled by SetEditPanel. A later call replaces the earlier panel, and
        /// GetEditPanel returns null until one is set.
        /// </summary>
        static WCEditPanel m_Panel = null;

        /// <summary>
        /// Handlers accumulate as a multicast delegate, and every one runs on each mouse-down on
        /// the panel.
        /// </summary>
        public void AddSetCleanRect(SetCleanRectDelegate delegation)
        {
            this.cleanRect += delegation;
        }

        SetCleanRectDelegate cleanRect;

        public WCEditPanel()
        {
            // Once the named children exist, each section and its closed counterpart is stored in
            // its own class's static slot, so those classes can be reached without a reference to
            // this panel.
            InitializeComponent();
            WCEditOutlookData.SetWCEditOutlookData(this.WCEditOLData);
            WCEditOutlookData_Close.SetWCEditOutlookDataClose(this.WCEditOLData_Close);
            WCEditNotUseData.SetWCEditOutlookData(this.WCEditNotUseData);
            WCEditNotUseData_Close.SetWCEditNotUseDataClose(this.WCEditNotUseData_Close);
            WCEditPersonalData.SetWCEditPersonalData(this.WCEditPersionalData);
            WCEditPersonalData_Close.SetWCEditPersonalDataClose(this.WCEditPersionalData_Close);
            WCEditRemark.SetRemark(this.WCEditRemark);
            WCEditRemark_Close.SetRemarkClose(this.WCEditRemark_Close);
        }

        public static void SetEditPanel(WCEditPanel control)
        {
            m_Panel = control;
        }

        public static WCEditPanel GetEditPanel()
        {
            return m_Panel;
        }

        /// <summary>
        /// Passing an open section's value closes it by hiding it and showing its counterpart.
        /// Passing a _Close value reopens it. Every listed case ends in SetFieldHeight so the open
        /// sections are resized. Any other value changes nothing.
        /// </summary>
        public void SetFieldPosition(FieldControl field)
        {
            switch (field)
            {
                case FieldControl.WCEditOutlookData:
                    WCEditOLData.Visibility = System.Windows.Visibility.Collapsed;
                    WCEditOLData_Close.Visibility = System.Windows.Visibility.Visible;
                    SetFieldHeight();
                    break;
                case FieldControl.WCEditOutlookData_Close:
                    WCEditOLData.Visibility = System.Windows.Visibility.Visible;
                    WCEditOLData_Close.Visibility = System.Windows.Visibility.Collapsed;
                    SetFieldHeight();
                    break;
                case FieldControl.WCEditNotUseData:
                    WCEditNotUseData.Visibility = System.Windows.Visibility.Collapsed;
                    WCEditNotUseData_Close.Visibility = System.Windows.Visibility.Visible;
                    SetFieldHeight();
                    break;
                case FieldControl.WCEditNotUseData_Close:
                    WCEditNotUseData.Visibility = System.Windows.Visibility.Visible;
                    WCEditNotUseData_Close.Visibility = System.Windows.Visibility.Collapsed;
                    SetFieldHeight();
                    break;
                case FieldControl.WCEditPersonalData:
                    WCEditPersionalData.Visibility = System.Windows.Visibility.Collapsed;
                    WCEditPersionalData_Close.Visibility = System.Windows.Visibility.Visible;
                    SetFieldHeight();
                    break;
                case FieldControl.WCEditPersonalData_Close:
                    WCEditPersionalData.Visibility = System.Windows.Visibility.Visible;
                    WCEditPersionalData_Close.Visibility = System.Windows.Visibility.Collapsed;
                    SetFieldHeight();
                    break;
                case FieldControl.WCEditRemark:
                    WCEditRemark.Visibility = System.Windows.Visibility.Collapsed;
                    WCEditRemark_Close.Visibility = System.Windows.Visibility.Visible;
                    SetFieldHeight();
                    break;
                case FieldControl.WCEditRemark_Close:
                    WCEditRemark.Visibility = System.Windows.Visibility.Visible;
                    WCEditRemark_Close.Visibility = System.Windows.Visibility.Collapsed;
                    SetFieldHeight();
                    break;
            }
        }

        /// <summary>
        /// Closed sections keep their last Height. Example: with only outlook and personal data
        /// open the count is 2. The outlook branch then finds not-use hidden and personal visible,
        /// which gives outlook 370 and personal 231.
        /// </summary>
        private void SetFieldHeight()
        {
            switch (GetOpenFieldCount())
            {
                // A single open section gets the full 581.
                case 1:
                    if (WCEditOLData.IsVisible)
                        WCEditOLData.Height = 581;
                    else if (WCEditNotUseData.IsVisible)
                        WCEditNotUseData.Height = 581;
                    else if (WCEditPersionalData.IsVisible)
                        WCEditPersionalData.Height = 581;
                    else if (WCEditRemark.IsVisible)
                        WCEditRemark.Height = 581;
                    break;
                // Pairs are found by checks in fixed order. Personal data always gets 231 and its
                // partner 370. Any other pair splits 501 and 100, and the 100 goes to not-use data
                // when it is open, otherwise to the remark.
                case 2:
                    if (WCEditOLData.IsVisible)
                    {
                        if (WCEditNotUseData.IsVisible)
                        {
                            WCEditOLData.Height = 501;
                            WCEditNotUseData.Height = 100;
                        }
                        else if (WCEditPersionalData.IsVisible)
                        {
                            WCEditOLData.Height = 370;
                            WCEditPersionalData.Height = 231;
                        }
                        else if (WCEditRemark.IsVisible)
                        {
                            WCEditOLData.Height = 501;
                            WCEditRemark.Height = 100;
                        }
                    }
                    else if (WCEditNotUseData.IsVisible)
                    {
                        if (WCEditPersionalData.IsVisible)
                        {
                            WCEditNotUseData.Height = 370;
                            WCEditPersionalData.Height = 231;
                        }
                        else if (WCEditRemark.IsVisible)
                        {
                            WCEditNotUseData.Height = 100;
                            WCEditRemark.Height = 501;
                        }
                    }
                    else if (WCEditPersionalData.IsVisible)
                    {
                        // Reaching here means outlook and not-use are closed, so the other open
                        // section is the remark.
                        WCEditPersionalData.Height = 231;
                        WCEditRemark.Height = 370;
                    }
                    break;
                // With three open, personal keeps 231, not-use is 100, and remark is 100 beside
                // outlook. The remaining section takes 310, or 461 when personal is the closed
                // one.
                case 3:
                    if (WCEditOLData.IsVisible)
                    {
                        if (WCEditNotUseData.IsVisible)
                        {
                            if (WCEditPersionalData.IsVisible)
                            {

                                WCEditNotUseData.Height = 100;
                                WCEditPersionalData.Height = 231;
                                WCEditOLData.Height = 310;
                            }
                            else if (WCEditRemark.IsVisible)
                            {
                                WCEditNotUseData.Height = 100;
                                WCEditRemark.Height = 100;
                                WCEditOLData.Height = 461;
                            }
                        }
                        else if (WCEditPersionalData.IsVisible)
                        {
                            WCEditOLData.Height = 310;
                            WCEditPersionalData.Height = 231;
                            WCEditRemark.Height = 100;
                        }
                    }
                    else if (WCEditNotUseData.IsVisible)
                    {
                        // With outlook closed and three open, the open ones are not-use, personal
                        // and remark, so no further checks are needed.
                        WCEditNotUseData.Height = 100;
                        WCEditPersionalData.Height = 231;
                        WCEditRemark.Height = 310;
                    }
                    break;
                case 4:
                    WCEditOLData.Height = 230;
                    WCEditNotUseData.Height = 100;
                    WCEditPersionalData.Height = 231;
                    WCEditRemark.Height = 100;
                    break;
                // A count of zero changes no height. This happens when every section is closed, or
                // when IsVisible is false because the panel itself is not shown.
                default:
                    break;

            }

            

        }

        /// <summary>
        /// IsVisible reflects what is actually displayed, including ancestor visibility, not only
        /// each control's own Visibility value.
        /// </summary>
        private int GetOpenFieldCount()
        {
            int cnt = 0;
            if (WCEditOLData.IsVisible)
                cnt++;
            if (WCEditNotUseData.IsVisible)
                cnt++;
            if (WCEditPersionalData.IsVisible)
                cnt++;
            if (WCEditRemark.IsVisible)
                cnt++;
            return cnt;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Both controls of each pair get the same callback, so either one can trigger the
            // swap.
            this.WCEditOLData.AddSetFieldPositionDelegate(SetFieldPosition);
            this.WCEditOLData_Close.AddSetFieldPositionDelegate(SetFieldPosition);
            this.WCEditNotUseData.AddSetFieldPositionDelegate(SetFieldPosition);
            this.WCEditNotUseData_Close.AddSetFieldPositionDelegate(SetFieldPosition);
            this.WCEditPersionalData.AddSetFieldPositionDelegate(SetFieldPosition);
            this.WCEditPersionalData_Close.AddSetFieldPositionDelegate(SetFieldPosition);
            this.WCEditRemark.AddSetFieldPositionDelegate(SetFieldPosition);
            this.WCEditRemark_Close.AddSetFieldPositionDelegate(SetFieldPosition);

            // Applies the saved open or closed state on each Loaded event. Without the file, every
            // section keeps the state declared in XAML.
            SetControlHeight();
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Invokes every handler added through AddSetCleanRect.
            cleanRect();
        }

        private void SetControlHeight()
        {
            DebugWriter.WriteLog("[WCEditPanel]SetControlHeight()...");
            // The settings file sits at a fixed path under the user's local application data
            // folder. If it is missing, nothing is read.
            string szModulePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Sollano\iScan2\log\Setup.ini";
            if (File.Exists(szModulePath))
            {
                DebugWriter.WriteLog("[WCEditPanel]InitFile is Exist, filePath: " + szModulePath);
                IniFile initFile = new IniFile(szModulePath);
                string outlookDlg = initFile.IniReadValue("EditPanel", "OutlookDlg");
                string notUseDlg = initFile.IniReadValue("EditPanel", "NotUseDlg");
                string personalDlg = initFile.IniReadValue("EditPanel", "PersonalDlg");
                string remarkDlg = initFile.IniReadValue("EditPanel", "RemarkDlg");

                DebugWriter.WriteLog("OutlookDlg: " + outlookDlg + ", NotUseDlg: " + notUseDlg + ", PersonalDlg: "
                    + personalDlg + ", RemarkDlg: " + remarkDlg);

                // Only the exact lowercase string "false" closes a section; "False" or any other
                // value leaves it open. Each call resizes the sections still open.
                if (outlookDlg == "false")
                    SetFieldPosition(FieldControl.WCEditOutlookData);
                if (notUseDlg == "false")
                    SetFieldPosition(FieldControl.WCEditNotUseData);
                if (personalDlg == "false")
                    SetFieldPosition(FieldControl.WCEditPersonalData);
                if (remarkDlg == "false")
                    SetFieldPosition(FieldControl.WCEditRemark);
            }
            DebugWriter.WriteLog("[WCEditPanel]SetControlHeight()...done");
        }
    }
}
