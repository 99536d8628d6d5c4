/*
 * Warning dialog whose OK button saves the "don't show again" choice into the current project's
 * settings and then closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MiriVio;
using WSBUtility;
using WSBSystem;

namespace WSAUtilityUI
{
    /// <summary>
    /// SetMainCategoryWarringDlg.xaml 的互動邏輯
    /// </summary>
    public partial class SetMainCategoryWarringDlg : Window
    {
        public SetMainCategoryWarringDlg()
        {
            InitializeComponent();
            {
                // The button text comes from entry 34 of the utility UI string table.
                String sString = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 34);
                OKBtn.Content = sString;
            }
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an unchecked box and an indeterminate box both
            // store false under MainCategoryShowWarring.
            if (NotShowBox.IsChecked == true)
                WSSystem.GetSystem().GetCurrProject().SetSettingValue<bool>("MainCategoryShowWarring", true);
            else
                WSSystem.GetSystem().GetCurrProject().SetSettingValue<bool>("MainCategoryShowWarring", false);
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }

}
