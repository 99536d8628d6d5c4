/*
 * Lets the user set, change or remove the current project's database password. On load it fills
 * captions from WSAUTILITYUI.mlg. If a password is stored, the group box content becomes a
 * ResetPasswordControl that also asks for the original password; otherwise the dialog's own boxes
 * are shown disabled and faded. The radio buttons only adjust the group box's enabled state and
 * opacity, and the OK handler chooses remove, first-time set or change from the radio choice and
 * the stored password. Success updates the global DBPassWord, and setting or changing also stores
 * the encrypted password in the project settings before the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data.Common;
using MiriVio;
using WCSQLDB;
using WSBSystem;
using WSBGlobal;
using WSBUtility;
using System.Runtime.InteropServices;

namespace WSAUtilityUI
{
    /// <summary>
    /// WSPasseordDlg.xaml 的互動邏輯
    /// </summary>
    public partial class WSPasseordDlg : Window
    {
        /// <summary>
        /// Captions and the radio and button handlers are all set up in the Loaded handler, so
        /// nothing here touches WSSystem.
        /// </summary>
        public WSPasseordDlg()
        {
            InitializeComponent();
            this.Loaded += WSPasseordDlg_Loaded;
        }

        /// <summary>
        /// Without a system or database, the captions and the initial radio choice are skipped, but
        /// the handlers and the OK/Cancel captions below are still set.
        /// </summary>
        private void WSPasseordDlg_Loaded(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetDB() != null)
            {
                this.Title = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 145);
                string message = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 39);
                string message2 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 40);
                string message3 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 41);
                string message4 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 43);
                string message5 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 44);
                string message6 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 45);
                this.radioNoPasswordBtn.Content = message;
                this.radioUsePasswordBtn.Content = message3;
                this.PasswordgroupBox.Header = "";
                this.PasswordLabel.Content = message4;
                this.Conformlabel.Content = message5;


                // A stored password counts only when it is non-null and non-empty, so an empty
                // string is treated like no password. When one exists, the dialog's PWtextBox and
                // ConfirmtextBox are replaced by this content, and OK reads the control's own
                // boxes instead.
                Guid guidDBID = WSSystem.GetSystem().GetCurrProject().DBID;
                if (WSSystem.GetSystem().GetDB().GetDBPassword(guidDBID) != null && WSSystem.GetSystem().GetDB().GetDBPassword(guidDBID).Length > 0)
                {
                    ResetPasswordControl resetControl = new ResetPasswordControl();
                    resetControl.Original_Password.Content = message6;
                    resetControl.PasswordLabel.Content = message4;
                    resetControl.Conformlabel.Content = message5;
                    this.PasswordgroupBox.Content = resetControl;
                    this.radioUsePasswordBtn.IsChecked = true;
                }
                else
                {
                    // With no password stored there is nothing to remove, so the entry boxes start
                    // disabled at half opacity.
                    this.radioNoPasswordBtn.IsChecked = true;
                    this.PasswordgroupBox.IsEnabled = false;
                    this.PasswordgroupBox.Opacity = 0.5;
                }
            }

            // These handlers are attached only after the initial IsChecked assignments, so setting
            // the starting choice above does not run them and the enabled state chosen above
            // stands.
            this.radioNoPasswordBtn.Checked += radioNoPasswordBtn_Checked;
            this.radioUsePasswordBtn.Checked += radioUsePasswordBtn_Checked;
            this.OKBtn.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 34);
            this.OKBtn.Click += OKBtn_Click;
            this.CancelBtn.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 35);
            this.CancelBtn.Click += CancelBtn_Click;
        }
        /// <summary>
        /// Each validation failure shows an error and returns with the window still open, and only
        /// a successful ChangePassword closes it. With no database, only a debug log line is
        /// written.
        /// </summary>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            if (WSSystem.GetSystem().GetDB() != null)
            {
                if (this.radioNoPasswordBtn.IsChecked == true)
                {
                    Guid guidDBID = WSSystem.GetSystem().GetCurrProject().DBID;
                    // The control exists only when a password was stored at load, so the
                    // original-password check applies only then. With no stored password,
                    // ChangePassword is still called with an empty string.
                    ResetPasswordControl control = PasswordgroupBox.Content as ResetPasswordControl;
                    if (control != null && control.Original_PWtextBox.Password != WSSystem.GetSystem().GetDB().GetDBPassword(guidDBID))
                    {
                        string error = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 49);
                        WSSystem.GetSystem().ShowMessageBox(error, MessageBoxButton.OK, this, MessageBoxImage.Error);
                        return;
                    }
                    // Passing an empty string removes the password. On failure the database's
                    // RetMsg is shown and the window stays open.
                    WSResult res = WSSystem.GetSystem().GetDB().ChangePassword(guidDBID, "");

                    if (res.Success)
                    {
                        WSSystem.GetSystem().GetGlobalObj().DBPassWord = "";
                        this.Close();
                    }
                    else
                    {
                        WSSystem.GetSystem().ShowMessageBox(res.RetMsg, MessageBoxButton.OK, this, MessageBoxImage.Error);
                    }
                }
                else
                {
                    Guid guidDBID = WSSystem.GetSystem().GetCurrProject().DBID;
                    // First-time set: no password is stored, so the dialog's own PWtextBox and
                    // ConfirmtextBox hold the entry, since no ResetPasswordControl was installed.
                    // The checks run in order: non-empty, then equal. For example, "abc" with
                    // confirm "abd" passes the first check and fails the second with message 47.
                    if (WSSystem.GetSystem().GetDB().GetDBPassword(guidDBID) == null || WSSystem.GetSystem().GetDB().GetDBPassword(guidDBID).Length == 0)
                    {
                        string curPassword = WSSystem.GetSystem().GetDB().GetDBPassword(guidDBID);
                        WSResult res;
                        if (!(this.PWtextBox.Password.Length > 0))
                        {
                            string error = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 48);
                            WSSystem.GetSystem().ShowMessageBox(error, MessageBoxButton.OK, this, MessageBoxImage.Error);
                            return;
                        }
                        else if (this.ConfirmtextBox.Password != this.PWtextBox.Password)
                        {
                            string error2 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 47);
                            WSSystem.GetSystem().ShowMessageBox(error2, MessageBoxButton.OK, this, MessageBoxImage.Error);
                            return;
                        }
                        else
                        {
                            res = WSSystem.GetSystem().GetDB().ChangePassword(guidDBID, this.PWtextBox.Password);
                            if (res.Success)
                            {
                                WSSystem.GetSystem().GetGlobalObj().DBPassWord = this.PWtextBox.Password;
                                // The cached password is encrypted by AppSetting.encrypt with a
                                // fixed second argument and saved as the project's WCSQLDB.setting
                                // value, so the project keeps the password only in encrypted form.
                                byte[] encryptBytes = AppSetting.encrypt(WSSystem.GetSystem().GetGlobalObj().DBPassWord, "ENCRYPTION_SALT_PLACEHOLDER");
                                WSSystem.GetSystem().GetCurrProject().SetSettingValue<byte[]>("WCSQLDB.setting", encryptBytes);
                                Close();
                            }
                            else
                            {
                                WSSystem.GetSystem().ShowMessageBox(res.RetMsg, MessageBoxButton.OK, this, MessageBoxImage.Error);
                            }
                        }
                    }
                    else
                    {

                        // Change path: a password is stored, so the ResetPasswordControl installed
                        // at load supplies all three boxes. The checks run in order: original,
                        // non-empty, confirm. A wrong original stops with message 49 before the
                        // new entry is looked at.
                        if (PasswordgroupBox.Content is ResetPasswordControl)
                        {
                            ResetPasswordControl control = PasswordgroupBox.Content as ResetPasswordControl;

                            if (control != null)
                            {
                                if (control.Original_PWtextBox.Password != WSSystem.GetSystem().GetDB().GetDBPassword(guidDBID))
                                {
                                    string error = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 49);
                                    WSSystem.GetSystem().ShowMessageBox(error, MessageBoxButton.OK, this, MessageBoxImage.Error);
                                    return;
                                }
                                else if (!(control.PWtextBox.Password.Length > 0))
                                {
                                    string error = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 48);
                                    WSSystem.GetSystem().ShowMessageBox(error, MessageBoxButton.OK, this, MessageBoxImage.Error);
                                    return;
                                }
                                else if (control.ConfirmPWtextBox.Password != control.PWtextBox.Password)
                                {
                                    string error = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 47);
                                    WSSystem.GetSystem().ShowMessageBox(error, MessageBoxButton.OK, this, MessageBoxImage.Error);
                                    return;
                                }
                            }
                            // This is reached only after all three checks pass. The stored setting
                            // is then rewritten with the encrypted new password, as in the
                            // first-time path.
                            WSResult res = WSSystem.GetSystem().GetDB().ChangePassword(guidDBID, control.PWtextBox.Password);

                            if (res.Success)
                            {
                                WSSystem.GetSystem().GetGlobalObj().DBPassWord = control.PWtextBox.Password;
                                byte[] encryptBytes = AppSetting.encrypt(WSSystem.GetSystem().GetGlobalObj().DBPassWord, "ENCRYPTION_SALT_PLACEHOLDER");
                                WSSystem.GetSystem().GetCurrProject().SetSettingValue<byte[]>("WCSQLDB.setting", encryptBytes);
                                Close();
                            }
                            else
                            {
                                WSSystem.GetSystem().ShowMessageBox(res.RetMsg, MessageBoxButton.OK, this, MessageBoxImage.Error);
                            }
                        }
                    }
                }
            }
            else
            {
                WSSystem.GetSystem().WriteLog("WSPasseordDlg", LOG_LEVEL.DEBUG, "GetDB() null");
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Enables the group box at full opacity, whichever content it holds.
        /// </summary>
        private void radioUsePasswordBtn_Checked(object sender, RoutedEventArgs e)
        {
            this.PasswordgroupBox.IsEnabled = true;
            this.PasswordgroupBox.Opacity = 1;
        }

        private void radioNoPasswordBtn_Checked(object sender, RoutedEventArgs e)
        {
            // A set password stays typable in the original box: removing it asks for it.
            this.PasswordgroupBox.IsEnabled = this.PasswordgroupBox.Content is ResetPasswordControl;
            this.PasswordgroupBox.Opacity = 0.5;
        }
    }
}
