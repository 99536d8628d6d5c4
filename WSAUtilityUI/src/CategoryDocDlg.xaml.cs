/*
 * Window that, once loaded, fills its labels and checkbox text from the WSAUTILITYUI.MLG string
 * table through the WSSystem singleton, opens clicked links outside the app, and runs the setting
 * command when asked; OK closes it and, if ticked, first records that the tip should not show
 * again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

using WSBSystem;

namespace WSAUtilityUI
{
    /// <summary>
    /// CategoryDocDlg.xaml の相互作用ロジック 
    /// </summary>
    public partial class CategoryDocDlg : Window
    {
        public CategoryDocDlg()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(CategoryDocDlg_Loaded);
    }


        private void CategoryDocDlg_Loaded(object sender, RoutedEventArgs e)
        {
            descrip1.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 123);
            descript2.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 125);
            Settinglink.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 126);
            CheckDisp.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 127);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Hands the link's absolute URI to the shell as a new process; setting Handled stops
            // the Hyperlink from also navigating itself.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void IDSetting_Click(object sender, RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunGoogleSetting();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) state counts as unchecked
            // here.
            if (this.CheckDisp.IsChecked == true)
            {
                GoogleTip.SetNotShow();
            }

            this.Close();
        }
    }
}
