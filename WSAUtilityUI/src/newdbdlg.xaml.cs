/*
 * Collects a folder, a database name, a tree mode and an optional password, then asks WSSystem to
 * create the project and, on success, records it as the last project and resets global settings.
 * On load, the name field gets a dated name that does not yet exist under the default user project
 * folder. Every edit to the path, name or password fields and every toggle of the password option
 * reruns CheckItemCtrlValidate to enable or disable OK. OK then runs CheckItemValidate against the
 * disk before anything is created. InitMode must be set before the window loads, since the Loaded
 * handler copies it into the two radio buttons.
 */
#region

using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;

using WSABaseUI;
using MiriVio;
using WSBSystem;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;

using WSBGlobal;

using System.Threading;
using Forms = System.Windows.Forms;

#endregion

namespace WSAUtilityUI {
    /// <summary>
    /// Class for new DB project.
    /// </summary>
    public partial class NewDbDlg : Window {
        /// <summary>
        /// Starting mode set by the caller and read only in MainWnd_Loaded to choose which radio
        /// button starts checked. The mode passed on OK comes from the radio buttons, not from this
        /// field.
        /// </summary>
        public UI_TREEMODE InitMode = UI_TREEMODE.UTM_MLayerSCate;

        private MLG_WOPTIONDLG m_Mlg = new();

        /// <summary>
        /// Native window handle, filled in OnSourceInitialized once the window exists.
        /// </summary>
        private nint m_hWnd = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        public NewDbDlg() {
            InitializeComponent();
        }


        /// <summary>
        /// Text getter.
        /// </summary>
        public MLG_WOPTIONDLG Text {
            get {
                return m_Mlg;
            }
        }

        /// <summary>
        /// Get a string in MLG.
        /// </summary>
        /// <param name="sID"></param>
        /// <returns></returns>
        public string GetString(MLG_WOPTIONDLG.strID sID) {
            // Returns an empty string, without a lookup, when no WSSystem instance exists.
            if (WSSystem.GetSystem() != null) {
                return WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", (int)sID);
            } else
                return "";
        }

        /// <summary>
        /// Get WSSystem instance.
        /// </summary>
        /// <returns></returns>
        private WSSystem GetSystem() {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// Get UI mode
        /// </summary>
        /// <returns>type of UI mode.</returns>
        private UI_TREEMODE GetCurrUIMode() {
            // IsChecked is a nullable bool, so only an explicit true selects manual-only;
            // unchecked or indeterminate both give the auto-import mode.
            if (MLSC.IsChecked == true)
                return UI_TREEMODE.UTM_MLayerSCate;
            else
                return UI_TREEMODE.UTM_SLayerMCate;
        }

        /// <summary>
        /// Event for clicking OK button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btOK_Click(object sender, RoutedEventArgs e) {

            string strPath = "";
            string strName = "";

            // Stops here and leaves the dialog open when the target folder already holds
            // Default.wrp. strPath comes back as tbPath plus tbName with trailing backslashes; for
            // example, D:\Cards and CardDB_X give D:\Cards\CardDB_X\.
            if (!CheckItemValidate(out strPath, out strName)) {
                return;
            }

            // CreateDirectory also succeeds when the folder already exists, so only real failures
            // such as a bad path or denied access reach the catch. The catch shows the exception
            // text and keeps the dialog open.
            try {
                DirectoryInfo di = Directory.CreateDirectory(strPath);
            } catch (Exception ex) {
                GetSystem().ShowMessageBox(ex.Message, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                return;
            }

            // While the password option is off, the box is disabled and cleared by
            // ckPasswordEnable_Unchecked, so the key passed is empty.
            string key = tbPassword.Password.ToString();
            ER_InitSys ret = GetSystem().CreateNewProject(strPath, strName, key, GetCurrUIMode(), this);

            bool isProc = false;

            // Only ER_IS_SUCESS lets the dialog finish. ER_IS_PROJECT_CANOT_CREATED shows the
            // localized failure text with the path and a closing parenthesis appended. Any other
            // result leaves the dialog open with no message.
            switch (ret) {
            case ER_InitSys.ER_IS_SUCESS:
                isProc = true;
                break;

            case ER_InitSys.ER_IS_PROJECT_CANOT_CREATED:
                GetSystem().ShowMessageBox(GetString(MLG_WOPTIONDLG.strID.ID_CREATEPRJ_FAIL) + strPath + ")", MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
                break;
            }

            if (isProc) {

                ProjectReg reg = new ProjectReg();

                // Records the new project's folder and name through SystemRegKey.WriteLastProjectR
                // before the global settings are reset.
                SystemRegKey.WriteLastProjectR(strPath, strName);

                XGlobalStorage.GetGlobalX().InitSettingValue();

                // The translate flags are assigned after InitSettingValue, so whatever it set for
                // them is replaced here. Only CHINESE_SC gets IsUsingBaiduTranslate;
                // every other language gets IsUsingGoogleTranslate.
                if (GetSystem().GetProduct().UILanguage != WCUI_CharSet.CHINESE_SC) {
                    XGlobalStorage.GetGlobalX().IsUsingGoogleTranslate = true;
                    XGlobalStorage.GetGlobalX().IsUsingBaiduTranslate = false;
                } else {
                    XGlobalStorage.GetGlobalX().IsUsingGoogleTranslate = false;
                    XGlobalStorage.GetGlobalX().IsUsingBaiduTranslate = true;
                }

                // Stores the same text that was passed as key into the global object's DBPassWord.
                GetSystem().GetGlobalObj().DBPassWord = tbPassword.Password.ToString();//Master password

                // The caller reads true here after ShowDialog returns; the cancel path sets false.
                DialogResult = true;

                Close();
            }
        }

        /// <summary>
        /// Event for clicking cancel button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btCancel_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
            Close();
        }

        /// <summary>
        ///  Intialize event for this window.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;

            // WindowInteropHelper gives a non-zero handle only once the native window exists,
            // which is why the handle is read in OnSourceInitialized and not in the constructor.
            WindowInteropHelper p = new WindowInteropHelper(this);

            nint h = p.Handle;

            m_hWnd = h;
        }

        /// <summary>
        /// Shows XFolderBrowserDialog starting at the current path and turns the choice into a
        /// folder path that ends in one backslash.
        /// </summary>
        private void RunBrowse() {

            XFolderBrowserDialog m_DirDialog = new XFolderBrowserDialog();

            m_DirDialog.Owner = this;

            m_DirDialog.SelectedPath = tbPath.Text;//Selected path

            //If dialog result is ok.
            if (m_DirDialog.ShowDialog() == CommonFileDialogResult.Ok) {//Show the file of folder browser dialog

                string path = m_DirDialog.SelectedPath;

                FileInfo name = new FileInfo(path);

                // If the selection is an existing file, its containing folder is used instead.
                if (name.Exists) {
                    tbPath.Text = name.DirectoryName + "\\";
                } else {
                    // A non-root folder gets a backslash before GetDirectoryName, which then
                    // returns the folder itself: C:\Data becomes C:\Data\, GetDirectoryName gives
                    // C:\Data, and the result is C:\Data\. A root such as C:\ equals its own root
                    // and is kept as is.
                    string root = Path.GetPathRoot(path);
                    if (root != path) {
                        path += "\\";
                        tbPath.Text = Path.GetDirectoryName(path) + "\\";
                    } else
                        tbPath.Text = path;
                }
            }

        }

        /// <summary>
        /// Event for clicking browse button of DB path.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btBrowse_Click(object sender, RoutedEventArgs e) {

            string culture = Thread.CurrentThread.CurrentCulture.ToString();

            // The Windows Forms folder dialog is used, with no owner and no starting folder, only
            // when the culture name contains the substring ar and the OS version is exactly 5.1.
            // Every other case goes to RunBrowse.
            if (!string.IsNullOrEmpty(culture) && culture.Contains("ar")) {

                OperatingSystem os = Environment.OSVersion;

                if (os.Version.Major == 5 && os.Version.Minor == 1) {

                    Forms.FolderBrowserDialog m_DirDialog = new Forms.FolderBrowserDialog();

                    Forms.DialogResult result = m_DirDialog.ShowDialog();

                    if (result == Forms.DialogResult.OK) {

                        string path = m_DirDialog.SelectedPath;

                        // Same normalization as in RunBrowse: an existing file maps to its folder,
                        // and other paths end with a single backslash.
                        FileInfo name = new FileInfo(path);

                        if (name.Exists) {
                            tbPath.Text = name.DirectoryName + "\\";
                        } else {
                            string root = Path.GetPathRoot(path);
                            if (root != path) {
                                path += "\\";
                                tbPath.Text = Path.GetDirectoryName(path) + "\\";
                            } else
                                tbPath.Text = path;
                        }
                    }

                } else {
                    RunBrowse();
                }
            } else {
                RunBrowse();
            }
        }

        /// <summary>
        /// Main window loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWnd_Loaded(object sender, RoutedEventArgs e) {
            // The default user project folder is set first so UpdateDBName can search it. Setting
            // tbPath also raises tbPath_TextChanged, and the later change to tbName rechecks OK.
            tbPath.Text = GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_DEFAULT_WORK_PROJECT);
            UpdateDBName();
            // Setting IsChecked to false when it is already false raises no Unchecked event, so
            // the password boxes are disabled directly here.
            ckPasswordEnable.IsChecked = false;
            tbPassword.IsEnabled = false;
            tbPassWordAgain.IsEnabled = false;
            if (InitMode == UI_TREEMODE.UTM_MLayerSCate) {
                MLSC.IsChecked = true;
                SLMC.IsChecked = false;
            } else {
                MLSC.IsChecked = false;
                SLMC.IsChecked = true;
            }
        }

        /// <summary>
        /// Update database name
        /// </summary>
        private void UpdateDBName() {
            string strPath = tbPath.Text;
            // Runs only when tbPath is non-empty and names an existing folder; otherwise tbName
            // keeps its current value.
            if (!string.IsNullOrEmpty(strPath)) {
                if (strPath[strPath.Length - 1] != '\\')
                    strPath += "\\";
                if (Directory.Exists(strPath)) {

                    string strName = "";
                    bool bFind = false;
                    int i = 0;
                    // Tries CardDB_ plus today's date as yyyyMMdd, then the same name with (1),
                    // (2) and so on, until no folder of that name exists under strPath. For
                    // example, if the bare name and (1) both exist, the loop ends on the name with
                    // (2). Only folders are checked, not files.
                    while (!bFind) {

                        string format = "yyyyMMdd";

                        strName = "CardDB_" + DateTime.Now.ToString(format);

                        if (i != 0) {
                            strName = strName + "(" + i.ToString() + ")";
                        }
                        if (!Directory.Exists(strPath + strName)) {
                            bFind = true;
                        }
                        i++;
                    }
                    tbName.Text = strName;
                }
            }
        }


        /// <summary>
        /// Event for checking the password option.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ckPasswordEnable_Checked(object sender, RoutedEventArgs e) {
            // Enabling the fields leaves OK disabled until two matching, non-empty passwords are
            // typed, because CheckItemCtrlValidate now requires them.
            tbPassword.IsEnabled = true;
            tbPassWordAgain.IsEnabled = true;
            tbbPassWordAgain.IsEnabled = true;
            tbbPassword.IsEnabled = true;

            if (CheckItemCtrlValidate())
                btOK.IsEnabled = true;
            else
                btOK.IsEnabled = false;
        }

        /// <summary>
        /// Event for unchecking the password option.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ckPasswordEnable_Unchecked(object sender, RoutedEventArgs e) {
            tbPassword.IsEnabled = false;
            tbPassWordAgain.IsEnabled = false;
            // Both boxes are cleared, so a later re-check starts empty and OK passes an empty key
            // while the option is off.
            tbPassword.Password = "";
            tbPassWordAgain.Password = "";
            tbbPassWordAgain.IsEnabled = false;
            tbbPassword.IsEnabled = false;

            if (CheckItemCtrlValidate())
                btOK.IsEnabled = true;
            else
                btOK.IsEnabled = false;
        }

        /// <summary>
        /// Check input data.
        /// </summary>
        /// <param name="strPath"></param>
        /// <param name="strName"></param>
        /// <returns></returns>
        private bool CheckItemValidate(out string strPath, out string strName) {
            strPath = tbPath.Text;

            // Indexing the last character needs a non-empty tbPath. OK stays disabled while tbPath
            // is empty because CheckItemCtrlValidate requires text.
            if (strPath[strPath.Length - 1] != '\\') {
                strPath += "\\";
            }
            strPath += tbName.Text + "\\";
            strName = tbName.Text;

            // An existing folder is accepted unless it already holds Default.wrp; in that case the
            // localized message is shown and false is returned.
            if (Directory.Exists(strPath)) {
                string strFileName = strPath + "Default.wrp";

                if (File.Exists(strFileName)) {
                    string msg = GetSystem().GetUIString("WSAUTILITYUI.mlg", 76);

                    GetSystem().ShowMessageBox(msg, MessageBoxButton.OK, this, MessageBoxImage.Hand);

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Event for path text changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbPath_TextChanged(object sender, TextChangedEventArgs e) {
            // Every field handler below reruns the same check, so OK always matches the current
            // input.
            if (CheckItemCtrlValidate())
                btOK.IsEnabled = true;
            else
                btOK.IsEnabled = false;
        }

        /// <summary>
        /// Event for DB name changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbName_TextChanged(object sender, TextChangedEventArgs e) {

            if (CheckItemCtrlValidate())
                btOK.IsEnabled = true;
            else
                btOK.IsEnabled = false;
        }

        /// <summary>
        /// Event for key up event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbPassword_KeyUp(object sender, KeyEventArgs e) {
            // Checked on KeyUp, after the key's character has reached Password.
            if (CheckItemCtrlValidate())
                btOK.IsEnabled = true;
            else
                btOK.IsEnabled = false;
        }


        /// <summary>
        /// Event for key up event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbPassWordAgain_KeyUp(object sender, KeyEventArgs e) {
            if (CheckItemCtrlValidate())
                btOK.IsEnabled = true;
            else
                btOK.IsEnabled = false;
        }

        /// <summary>
        /// Check input data valide.
        /// </summary>
        /// <returns></returns>
        private bool CheckItemCtrlValidate() {

            // OK is enabled when both name and path are non-empty. With the password option on,
            // the two boxes must also match and be non-empty. Disk state is checked only later, in
            // CheckItemValidate.
            if (!string.IsNullOrEmpty(tbName.Text.ToString()) && !string.IsNullOrEmpty(tbPath.Text.ToString())) {
                if (ckPasswordEnable.IsChecked == true) {

                    if (tbPassword.Password != tbPassWordAgain.Password) {
                        return false;
                    }

                    string s = tbPassword.Password.ToString();

                    if (string.IsNullOrEmpty(s)) {
                        return false;
                    }
                }

                return true;
            }
            return false;
        }

    }
}
