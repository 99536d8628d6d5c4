/*
 * Stand-in for Microsoft.WindowsAPICodePack.Dialogs (the Windows shell's common file dialog), which
 * no registry serves. It keeps the members the program calls and shows the framework's own
 * dialogs: a folder picker through WinForms' FolderBrowserDialog, a file picker through WPF's
 * OpenFileDialog.
 */
using System.Windows;
using System.Windows.Interop;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }

    public class CommonOpenFileDialog
    {
        public string Title { get; set; }
        public string FileName { get; private set; }
        public string InitialDirectory { get; set; }
        public string DefaultDirectory { get; set; }
        public bool IsFolderPicker { get; set; }
        public bool AddToMostRecentlyUsedList { get; set; }
        public bool AllowNonFileSystemItems { get; set; }
        public bool EnsureFileExists { get; set; }
        public bool EnsurePathExists { get; set; }
        public bool EnsureReadOnly { get; set; }
        public bool EnsureValidNames { get; set; }
        public bool Multiselect { get; set; }
        public bool ShowPlacesList { get; set; }

        public CommonFileDialogResult ShowDialog(Window owner)
        {
            string start = string.IsNullOrEmpty(InitialDirectory) ? DefaultDirectory : InitialDirectory;
            if (IsFolderPicker)
            {
                using (var dlg = new System.Windows.Forms.FolderBrowserDialog())
                {
                    dlg.Description = Title;
                    dlg.SelectedPath = start;
                    var handle = owner == null ? null : new WindowHandle(new WindowInteropHelper(owner).Handle);
                    if (dlg.ShowDialog(handle) != System.Windows.Forms.DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dlg.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
            }
            var file = new Microsoft.Win32.OpenFileDialog
            {
                Title = Title,
                InitialDirectory = start,
                CheckFileExists = EnsureFileExists,
                CheckPathExists = EnsurePathExists,
                Multiselect = Multiselect
            };
            if (file.ShowDialog(owner) != true)
                return CommonFileDialogResult.Cancel;
            FileName = file.FileName;
            return CommonFileDialogResult.Ok;
        }

        private class WindowHandle : System.Windows.Forms.IWin32Window
        {
            public WindowHandle(System.IntPtr handle) { Handle = handle; }
            public System.IntPtr Handle { get; }
        }
    }
}
