/*
 * Moves the open card database to another folder: the project folder is copied there and the copy
 * is opened as the current project. When the copy fails, the project is opened again where it was.
 */
using System.IO;
using System.Windows;
using WSBSystem;

namespace WSAUtilityUI
{
    public partial class ChangePathDlg : Window
    {
        public ChangePathDlg()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PathGrid.InfoLabel.Text = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_MAIN_PATH);
            PathGrid.PathLabel.Content = WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", (int)MLG_WOPTIONDLG.strID.ID_PATH);
            PathGrid.BrowseBtn.Content = WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", (int)MLG_WOPTIONDLG.strID.ID_BROWSE);
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            WSSystem system = WSSystem.GetSystem();
            string strSource = system.GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_MAIN_PATH);
            string strTarget = PathGrid.FiletextBox.Text.Trim();
            if (strTarget.Length == 0 || Path.GetFullPath(strTarget).TrimEnd('\\') == Path.GetFullPath(strSource).TrimEnd('\\'))
                return;
            string strName = system.GetCurrProject().ProjectName;

            system.CloseCurrProject();
            DBCopyDlg copyDlg = new DBCopyDlg();
            copyDlg.Owner = this;
            DBCopy_Status status = copyDlg.Start(strSource, strTarget);
            if (status == DBCopy_Status.DBCopy_Success && system.OpenExistProject(strTarget, this, true) == WSSystem.OPENDB_RTN.OPENDB_OK)
            {
                SystemRegKey.WriteLastProjectR(strTarget, strName);
                DialogResult = true;
                return;
            }
            system.WriteLog("ChangePathDlg", WSBUtility.LOG_LEVEL.ERROR, "Copy to " + strTarget + ": " + status);
            system.OpenExistProject(strSource, this, true);
            system.ShowMessageBox(system.GetUIString("WOPTIONDLG.MLG", (int)MLG_WOPTIONDLG.strID.ID_CREATEPRJ_FAIL) + strTarget + ")",
                MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
        }
    }
}
