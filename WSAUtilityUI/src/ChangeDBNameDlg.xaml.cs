/*
 * Renames the open card database (its project). The caller writes the new name to the list of
 * recent projects.
 */
using System.Windows;
using WSBSystem;

namespace WSAUtilityUI
{
    public partial class ChangeDBNameDlg : Window
    {
        MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();

        public ChangeDBNameDlg()
        {
            InitializeComponent();
        }

        public MLG_WOPTIONDLG Text
        {
            get { return m_Mlg; }
        }

        private void MainWnd_Loaded(object sender, RoutedEventArgs e)
        {
            tbCurrName.Text = WSSystem.GetSystem().GetCurrProject().ProjectName;
            tbNewName.Text = tbCurrName.Text;
            tbNewName.SelectAll();
            tbNewName.Focus();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            string strName = tbNewName.Text.Trim();
            if (strName.Length == 0)
            {
                WSSystem.GetSystem().ShowMessageBox(WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", (int)MLG_WOPTIONDLG.strID.ID_NAME_NESSARY),
                    MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
                return;
            }
            WSSystem.GetSystem().GetCurrProject().ProjectName = strName;
            DialogResult = true;
        }
    }
}
