/*
 * Wraps a CommonOpenFileDialog as a single-folder picker. Callers set the start folder, title and
 * Owner, call ShowDialog, then read SelectedPath. ShowDialog sets its picker options again on
 * every call, so any values given earlier for those options through the Dialog property are
 * overwritten.
 */
using System;
using System.IO;
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace WSABaseUI
{
    public class XFolderBrowserDialog
    {
        #region 成员属性
        private CommonOpenFileDialog dialog = new CommonOpenFileDialog();

        public CommonOpenFileDialog Dialog
        {
            get { return dialog; }
            set { dialog = value; }
        }

        public Window Owner { get; set; }
        #endregion

        #region 重写属性
        public string SelectedPath
        {
            get
            {
                try
                {
                    // If the chosen name is neither an existing file nor an existing folder, its
                    // parent is returned instead, so "C:\a\b" with no such entry gives "C:\a". If
                    // the check throws, the raw FileName is returned.
                    if (dialog.FileName != null && !File.Exists(dialog.FileName) &&
                        !Directory.Exists(dialog.FileName))
                    {
                        return Path.GetDirectoryName(dialog.FileName);
                    }
                    return dialog.FileName;
                }
                catch (Exception e)
                {
                    return dialog.FileName;
                }
            }
            set
            {
                // Null or empty values are ignored, which keeps the previous start folder.
                if (value != null && value != "")
                {
                    dialog.InitialDirectory = value;
                    dialog.DefaultDirectory = value;
                }
            }
        }

        public string Title
        {
            set { dialog.Title = value; }
        }
        #endregion

        public CommonFileDialogResult ShowDialog()
        {
            dialog.IsFolderPicker = true;

            dialog.AddToMostRecentlyUsedList = false;

            dialog.AllowNonFileSystemItems = false;

            dialog.EnsureFileExists = true;

            dialog.EnsurePathExists = true;

            dialog.EnsureReadOnly = false;

            dialog.EnsureValidNames = true;

            dialog.Multiselect = false;

            dialog.ShowPlacesList = true;

            return dialog.ShowDialog(Owner);
        }
    }
}
