/*
 * Code-behind for the panel where the user picks the folder that a backup goes to.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;
using WSABaseUI;

namespace WSAUtilityUI
{
    public partial class SelectFileGrid : UserControl
    {
        public enum SELECT_TYPE
        {
            SELECT_FOLDER
        }

        public SELECT_TYPE SelectType { get; set; }

        public SelectFileGrid()
        {
            InitializeComponent();
        }

        private void BrowseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SelectType == SELECT_TYPE.SELECT_FOLDER)
            {
                XFolderBrowserDialog dirDialog = new XFolderBrowserDialog();
                dirDialog.Owner = Window.GetWindow(this);
                dirDialog.SelectedPath = FiletextBox.Text;
                if (dirDialog.ShowDialog() == CommonFileDialogResult.Ok)
                    FiletextBox.Text = dirDialog.SelectedPath;
            }
        }
    }
}
