/*
 * Code-behind for the panel where the user picks a folder (the database's new place) or the file
 * that a backup is written to.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using WSABaseUI;

namespace WSAUtilityUI
{
    public partial class SelectFileGrid : UserControl
    {
        public enum SELECT_TYPE
        {
            SELECT_FOLDER,
            SELECT_FILE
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
            else if (SelectType == SELECT_TYPE.SELECT_FILE)
            {
                SaveFileDialog fileDialog = new SaveFileDialog { Filter = "*.wcbk|*.wcbk", DefaultExt = ".wcbk", OverwritePrompt = false, FileName = FiletextBox.Text };
                if (fileDialog.ShowDialog(Window.GetWindow(this)) == true)
                    FiletextBox.Text = fileDialog.FileName;
            }
        }
    }
}
