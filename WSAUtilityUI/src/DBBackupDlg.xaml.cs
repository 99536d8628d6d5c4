/*
 * Backs up the current project's database folder into a single .wcbk package file from a WPF
 * dialog. On load the dialog reads the database path and password and shows a name-entry grid. The
 * backup button checks the name, free space and write access, then starts a BackgroundWorker. The
 * worker closes the database, waits until the file can be renamed, and writes the files under the
 * database folder as parts of one System.IO.Packaging archive, reporting progress to the UI
 * thread. On completion the database is reopened from the saved path and password and its new DBID
 * is stored on the project; on cancel or error the partial target is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;
using System.Security;
using System.Security.Permissions;

using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Packaging;
using System.ComponentModel;
using System.Threading;
using System.Security.AccessControl;
using System.Windows.Threading;
using WSBSystem;
using WSBUtility;
using WCSQLDB;

namespace WSAUtilityUI
{
    /// <summary>
    /// DBBackupDlg.xaml 的互動邏輯
    /// </summary>
    public partial class DBBackupDlg : Window
    {
        /// <summary>
        /// Phases of the dialog: choosing the target, running the backup, and finished.
        /// </summary>
        public enum BACKUP_STATUS
        {
            Select_Path_State = 0,
            Progress_State,
            Finish_State
        }

        public BACKUP_STATUS m_Status = BACKUP_STATUS.Select_Path_State;
        /// <summary>
        /// Full path of the database file, read on load; the worker renames it to test whether it
        /// is still held open, and the completion handler reopens it from this path.
        /// </summary>
        string m_strDBfile = "";
        /// <summary>
        /// Path of the .wcbk file being written, set just before the worker starts; it is deleted
        /// on cancel or error unless m_bFileExist is set.
        /// </summary>
        string m_strTarget = "";
        string m_ErrorMsg = "";

        /// <summary>
        /// Total bytes under the database folder, from DirSize; it is both the free-space
        /// requirement and the denominator of the progress percentage.
        /// </summary>
        ulong m_size = 0;

        private SetBackupPoint m_SetBackupGrid;
        private ProgressGrid m_ProgressGrid;
        private InformationGrid m_InformationGrid;
        BackgroundWorker m_BackupWorker = null;

        /// <summary>
        /// m_bCancel and m_bError are read by the completion handler to choose the final message
        /// and decide whether to delete the target; m_bClose ends the worker's wait loop once the
        /// database file could be renamed.
        /// </summary>
        bool m_bCancel = false;
        bool m_bError = false;
        bool m_bFileExist = false;
        bool m_bClose = false;

        /// <summary>
        /// Password read on load and passed back to OpenDB when the database is reopened after the
        /// backup.
        /// </summary>
        string m_szPWD = "";

        public DBBackupDlg()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(DBBackupDlg_Loaded);
            Closing += new CancelEventHandler(DBBackupDlg_Closing);
        }

        void DBBackupDlg_Closing(object sender, CancelEventArgs e)
        {
            if (m_BackupWorker != null)
            {
                if (m_BackupWorker.IsBusy)
                {
                    // Closing is refused while the worker runs, which also applies to the close
                    // requested by CancelBtn_Click, so the dialog stays open until the worker
                    // finishes.
                    e.Cancel = true;
                    return;
                }
            }

            // Removes the sync-done handler that the Loaded handler attaches while a Google sync
            // is running.
            WSSystem.GetSystem().GetEvent().OnGoogleSyncDone -= new EventHandler(DBBackupDlg_OnGoogleSyncDone);

            if (m_ProgressGrid != null)
            {
                if (m_ProgressGrid.progressBar != null) m_ProgressGrid.progressBar.Value = 0;
            }

            GC.Collect();
        }

        ~DBBackupDlg()
        {
            // Only drops the grid references; nothing else is released here.
            m_SetBackupGrid = null;
            m_ProgressGrid = null;
            m_InformationGrid = null;
        }

        //---------------------------------------------
        // 初始設定
        //---------------------------------------------
        void DBBackupDlg_Loaded(object sender, RoutedEventArgs e)
        {
            string CancelButton = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", "Dlg_Button_Close");
            string CloseDlgString = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", "Dlg");
            string szBackupButton = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", "DBBackupTitle");
            string szSetBkPoint = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", "Backup_Set_Dir");
            string szName = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", "Backup_Set_Name");

            // The same DBID is used to look up both the database file path and its password.
            Guid zero = WSSystem.GetSystem().GetCurrProject().DBID;

            // With no database object there is nothing to back up, so the dialog closes before any
            // grid is built.
            if (WSSystem.GetSystem().GetDB() == null) {
                Close();
                return;
            }

            m_strDBfile = WSSystem.GetSystem().GetDB().GetDBFullPath(zero);

            // 增加密碼
            m_szPWD = WSSystem.GetSystem().GetDB().GetDBPassword(zero);

            this.Title = szBackupButton;

            m_SetBackupGrid = new SetBackupPoint();
            m_ProgressGrid = new ProgressGrid();
            m_InformationGrid = new InformationGrid();

            if (m_SetBackupGrid != null)
            {
                m_SetBackupGrid.SetBacukupLabel.Content = szSetBkPoint;
                m_SetBackupGrid.NameLabel.Content = szName;
                CentergroupBox.Content = m_SetBackupGrid;

                string szPjName = WSSystem.GetSystem().GetCurrProject().ProjectName;
                // The default name is the project name, an underscore and today's date as
                // yyyyMMdd, so a project named Demo gets Demo_ followed by eight digits.
                string szDefaultName = szPjName + "_" + string.Format("{0:yyyyMMdd}", DateTime.Now);
                m_SetBackupGrid.BacukupText.Text = szDefaultName;
            }

            BackupBtn.Content = szBackupButton;
            EndBtn.Content = CancelButton;
            CancelBtn.Content = CloseDlgString;

            m_Status = BACKUP_STATUS.Select_Path_State;

            // While a Google sync runs, the backup button stays disabled until OnGoogleSyncDone
            // fires; the subscription is removed in the Closing handler.
            if (WSSystem.GetSystem().GetGlobalObj().IsGoogleSyncing)
            {
                BackupBtn.IsEnabled = false;
                WSSystem.GetSystem().GetEvent().OnGoogleSyncDone += new EventHandler(DBBackupDlg_OnGoogleSyncDone);
            }
            else
            {
                BackupBtn.IsEnabled = true;
            }
        }

        //---------------------------------------------
        // GoogleSync是否完成, 完成後, 啟動修單按鈕碼
        //---------------------------------------------
        void DBBackupDlg_OnGoogleSyncDone(object sender, EventArgs e)
        {
            // Only re-enables the button; the handler stays subscribed until the dialog closes.
            BackupBtn.IsEnabled = true;
        }

        /// <summary>
        /// Recursively sums the lengths of every file in the tree, e.g. two files of 100 and 50
        /// bytes plus a subfolder holding 30 bytes gives 180.
        /// </summary>
        ulong DirSize(DirectoryInfo d)
        {
            ulong Size = 0;

            FileInfo[] fis = d.GetFiles();

            foreach (FileInfo fi in fis)
            {
                Size += (ulong)fi.Length;
            }
            DirectoryInfo[] dis = d.GetDirectories();

            foreach (DirectoryInfo di in dis)
            {
                Size += DirSize(di);
            }

            return Size;
        }

        /// <summary>
        /// Finds the fixed or removable drive whose root matches the folder's root, compared
        /// case-insensitively, and returns its free bytes. It returns 0 when no drive matches, the
        /// format is not in the list, or reading the drive throws. DeviceInfo is set as soon as the
        /// root matches, even when 0 is returned for the format.
        /// </summary>
        ulong GetDiskFreeSpace(DirectoryInfo FolderDir, out DriveInfo DeviceInfo)
        {
            DeviceInfo = null;
            DriveInfo[] DriveInfoList = DriveInfo.GetDrives();

            foreach (DriveInfo d in DriveInfoList)
            {
                if (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable)
                {
                    if (d.RootDirectory.ToString().ToUpper() == FolderDir.Root.ToString().ToUpper())
                    {
                        try
                        {
                            DeviceInfo = d;
                            // A matched drive with any other format reports 0 free bytes, which
                            // the caller's free-space check treats as full.
                            if (d.DriveFormat != "NTFS" && d.DriveFormat != "FAT16"
                                && d.DriveFormat != "FAT32" && d.DriveFormat != "FAT"
                                && d.DriveFormat != "exFAT" && d.DriveFormat != "ReFS")
                            {
                                return 0;
                            }

                            // TotalFreeSpace counts all free space on the volume, without regard
                            // to per-user quotas.
                            return (ulong)d.TotalFreeSpace;
                        }
                        catch
                        {
                            return 0;
                        }
                    }
                }
            }

            return 0;
        }

        void CopyStream(Stream source, Stream target)
        {
            // Copies in 4096-byte chunks until Read returns 0, so the whole source is copied
            // without knowing its length.
            const int bufSize = 0x1000;
            byte[] buf = new byte[bufSize];
            int bytesRead = 0;
            while ((bytesRead = source.Read(buf, 0, bufSize)) > 0)
                target.Write(buf, 0, bytesRead);
        }

        /// <summary>
        /// Adds one file as a part of the package on the shared output stream, then updates the
        /// byte count and reports a percentage. Returns false after reporting progress -1 when the
        /// part cannot be created or the file cannot be read, and CompressDir then stops.
        /// </summary>
        bool CompressFile(FileStream filestream, FileInfo fi, string szDestFile, BackgroundWorker bkWorker)
        {
            string szCurrPath = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_MAIN_PATH);
            string szRelateView = "";
            // The part name is made relative to the parent of the project's main folder. For
            // example "C:\Work\Proj\" trims to "C:\Work\Proj", then cuts after the last backslash
            // to give "C:\Work\", so the folder name Proj stays in the part path.
            if (szCurrPath.EndsWith(@"\")) {
                szRelateView = szCurrPath.TrimEnd(new char[] { '\\' });
                if (!szRelateView.EndsWith(@"\")) {
                    szRelateView = szRelateView.Remove(szRelateView.LastIndexOf('\\') + 1);
                }
            }
            // If the main path does not end in a backslash, the prefix stays empty and the whole
            // FullName is used as the relative string.
            string uriString = fi.FullName.Substring(szRelateView.Length);

            Uri uri = PackUriHelper.CreatePartUri(new Uri(uriString, UriKind.Relative));

            // The package is reopened on the same stream for every file, so each call adds one
            // part to the archive written so far; disposing it at the end of the using block
            // writes the package structure back to the stream.
            using (Package package = Package.Open(filestream, FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                try
                {
                    PackagePart packagePart = null;

                    // Content type follows the extension compared case-insensitively: .xml is
                    // text/xml, .jpg and .yxo are image/jpeg, and anything else is
                    // application/octet-stream, all with normal compression.
                    if (string.Compare(fi.Extension, ".xml", true) == 0)
                    {
                        packagePart = package.CreatePart(uri, "text/xml", CompressionOption.Normal);
                    }
                    else if (string.Compare(fi.Extension, ".jpg", true) == 0 ||
                              string.Compare(fi.Extension, ".yxo", true) == 0)
                    {
                        packagePart = package.CreatePart(uri, "image/jpeg", CompressionOption.Normal);
                    }
                    else
                    {
                        packagePart = package.CreatePart(uri, "application/octet-stream", CompressionOption.Normal);
                    }

                    FileIOPermission fp = new FileIOPermission(FileIOPermissionAccess.Read, fi.FullName);
                    try
                    {
                        // A failed demand or read lands in the catch below and is reported as
                        // progress -1.
                        fp.Demand();
                        if (packagePart != null)
                        {
                            using (FileStream st = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read))
                            {
                                //copyStream會丟exception
                                CopyStream(st, packagePart.GetStream());
                                st.Close();

                                // count accumulates bytes copied so far against filesize, e.g.
                                // 1000 of 4000 bytes gives 1000 * 100 / 4000 = 25.
                                m_ProgressGrid.count += fi.Length;
                                int Cnt = (int)(m_ProgressGrid.count * 100 / m_ProgressGrid.filesize);
                                BKInfo bkI = new BKInfo();
                                bkI.szFile = fi.Name;

                                //強制做flush動作 否則會發生 package is in read mode
                                package.Flush();
                                filestream.Flush();

                                // ReportProgress raises ProgressChanged on the UI thread, which
                                // shows the file name and moves the bar.
                                if (bkWorker != null) bkWorker.ReportProgress(Cnt, bkI);
                                packagePart = null;
                            }
                        }
                        else
                        {
                            // Sets the error flag directly and reports nothing, so the completion
                            // handler shows whatever m_ErrorMsg already holds.
                            m_bError = true;
                            return false;
                        }

                    }
                    catch (Exception err)
                    {
                        BKInfo bkI = new BKInfo();
                        bkI.szFile = fi.Name;
                        bkI.szMessage = err.Message;
                        // ProgressChanged also sets m_bError from this -1 report, so the
                        // completion handler treats the run as failed and deletes the target.
                        m_ErrorMsg = err.Message;
                        if (bkWorker != null) bkWorker.ReportProgress(-1, bkI);

                        return false;
                    }

                }
                catch (IOException e)
                {
                    // IOException thrown while creating the part is reported as -1;
                    // ProgressChanged then sets m_ErrorMsg and m_bError from the message.
                    BKInfo bkI = new BKInfo();
                    bkI.szFile = fi.Name;
                    bkI.szMessage = e.Message;
                    if (bkWorker != null) bkWorker.ReportProgress(-1, bkI);

                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the tree depth-first, subfolders before the folder's own files, stopping with
        /// false at the first cancellation request or failed file. Each check of
        /// CancellationPending lets a cancel take effect between files.
        /// </summary>
        bool CompressDir(FileStream filestream, DirectoryInfo dir, string szDestFile, BackgroundWorker bkWorker)
        {
            if (bkWorker != null)
            {
                if (bkWorker.CancellationPending) return false;
            }

            foreach (DirectoryInfo subDir in dir.GetDirectories())
            {
                if (bkWorker != null)
                {
                    if (bkWorker.CancellationPending) return false;
                }
                if (!CompressDir(filestream, subDir, szDestFile, bkWorker)) return false;
            }

            foreach (FileInfo file in dir.GetFiles())
            {
                if (bkWorker != null)
                {
                    if (bkWorker.CancellationPending) return false;
                }
                if (!CompressFile(filestream, file, szDestFile, bkWorker))
                {
                    return false;
                }
            }
            return true;
        }

        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception that escaped DoWork arrives here; it is recorded as the error message
            // shown below.
            if (e.Error != null)
            {
                m_bError = true;
                m_ErrorMsg = e.Error.Message;
                WSSystem.GetSystem().WriteLog("DBBackupDlg", LOG_LEVEL.ERROR, "Bakup DB error:" + e.Error.Message);
            }

            // The database is reopened whatever the outcome, because DoWork closed it before
            // copying.
            Guid DBID = WSSystem.GetSystem().GetCurrProject().DBID;
            if (WSSystem.GetSystem().GetDB() != null)
            {
                Guid NewDBID;
                // The supported label list is adjusted by UpdateSpecCateName before being passed
                // to OpenDB.
                List<DBLabel> lDBLabels = WSSystem.GetSystem().GetProduct().GetSupportDBLabelList();
                WSSystem.GetSystem().UpdateSpecCateName(ref lDBLabels);

                WSResult wsResult = WSSystem.GetSystem().GetDB().OpenDB(m_strDBfile, lDBLabels, true, out NewDBID, m_szPWD);
                if (wsResult.Success)
                {
                    // OpenDB returns a new id, which must replace the project's DBID so later
                    // lookups refer to the reopened database.
                    WSSystem.GetSystem().GetCurrProject().DBID = NewDBID;
                    string str = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", "Backup_File_Step1");
                    str += m_SetBackupGrid.BacukupText.Text;
                    m_ProgressGrid.InfoLabel.Text = str;
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("DBBackupDlg", LOG_LEVEL.ERROR, "Open DB failed");
                    string errorString = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", "Error_Occur");
                    WSSystem.GetSystem().WriteLog("DBBackupDlg", LOG_LEVEL.ERROR, errorString);
                    // A failed reopen replaces the progress view with the generic error message; a
                    // cancel or backup error below can then overwrite that text.
                    m_InformationGrid.InfoLabel.Text = errorString;
                    CentergroupBox.Content = m_InformationGrid;
                }
            }else{
                WSSystem.GetSystem().WriteLog("DBBackupDlg", LOG_LEVEL.ERROR, "GetDB() null");
            }

            // Cancel takes priority over error for the message; on error the text is whatever the
            // last failure stored in m_ErrorMsg.
            if (m_bCancel)
            {
                string szCancel = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", "Cancel_Backup");
                m_InformationGrid.InfoLabel.Text = szCancel;
                CentergroupBox.Content = m_InformationGrid;
            }
            else if (m_bError)
            {
                m_InformationGrid.InfoLabel.Text = m_ErrorMsg;
            }

            // A cancelled or failed run leaves a partial package, so the target is deleted unless
            // m_bFileExist is set; a failed delete is only logged.
            if (m_bCancel || m_bError)
            {
                CentergroupBox.Content = m_InformationGrid;
                if (!m_bFileExist)
                {
                    if (File.Exists(m_strTarget))
                    {
                        try
                        {
                            File.Delete(m_strTarget);
                        }
                        catch (Exception err)
                        {
                            WSSystem.GetSystem().WriteLog("DBBackupDlg", LOG_LEVEL.ERROR, "Delete File:" + err.Message);
                        }
                    }
                }
            }

            // After any outcome only the close button remains, so a new backup needs a new dialog.
            BackupBtn.Visibility = Visibility.Hidden;
            CancelBtn.Visibility = Visibility.Hidden;
            EndBtn.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Negative progress signals a failure and records its message; 0 carries a status text
        /// such as the closing-file notice; positive values carry the name of the file just added.
        /// </summary>
        void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage < 0)
            {
                m_InformationGrid.InfoLabel.Text = ((BKInfo)e.UserState).szMessage;
                m_ErrorMsg = ((BKInfo)e.UserState).szMessage;
                WSSystem.GetSystem().WriteLog("DBBackupDlg", LOG_LEVEL.ERROR, m_ErrorMsg);
                m_bError = true;
            }
            else
            {
                if (e.ProgressPercentage == 0)
                {
                    m_ProgressGrid.progressBar.Value = e.ProgressPercentage;
                    m_ProgressGrid.InfoLabel.Text = ((BKInfo)e.UserState).szMessage;
                }
                else
                {
                    m_ProgressGrid.progressBar.Value = e.ProgressPercentage;
                    m_ProgressGrid.InfoLabel.Text = ((BKInfo)e.UserState).szFile;
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread. It closes the database, waits until the file can be renamed,
        /// then writes the database folder into the target package. Errors are logged and flagged
        /// for the completion handler instead of being rethrown.
        /// </summary>
        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            //傳進來的物件
            BackgroundWorker worker = sender as BackgroundWorker;
            //找到來源
            string szSorDir = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_DB_PATH);
            DirectoryInfo sourceDir = new DirectoryInfo(szSorDir);

            Guid zero = WSSystem.GetSystem().GetCurrProject().DBID;
            if (WSSystem.GetSystem().GetDB() != null) {
                // The database must be closed before its files are copied; the completion handler
                // reopens it.
                WSSystem.GetSystem().GetDB().CloseDB(zero);
            } else {
                WSSystem.GetSystem().WriteLog("DBBackupDlg", LOG_LEVEL.ERROR, "GetDB() null");
            }
            // The temporary name cuts the path at the first ".db" and inserts today's yyyyMMdd,
            // e.g. "C:\P\main.db" becomes "C:\P\main" plus eight digits plus ".db".
            int pos = m_strDBfile.IndexOf(".db");
            string tmpDBFile = m_strDBfile.Remove(pos) + string.Format("{0:yyyyMMdd}", DateTime.Now) + ".db";

            int nSuffix = 1;
            // If that name exists, "(1)", "(2)" and so on are appended after the date until a free
            // name is found.
            while (File.Exists(tmpDBFile))
            {
                tmpDBFile = m_strDBfile.Remove(pos) + string.Format("{0:yyyyMMdd}", DateTime.Now)
                    + "(" + nSuffix.ToString() + ")";
                nSuffix++;
            }

            // Polls until the database file can be renamed, sleeping 200 ms per pass plus 300 ms
            // after a failed try; a cancel during the wait reports 0 and ends the work.
            while (!m_bClose)
            {
                Thread.Sleep(200);

                if (m_bCancel)  //取消執行
                {
                    BKInfo bkI = new BKInfo();
                    worker.ReportProgress(0, bkI);
                    return;
                }

                try
                {
                    // Moving the file away and straight back succeeds only once no handle holds it
                    // open, which shows the close has taken effect; the file ends under its
                    // original name.
                    FileInfo newfile = new FileInfo(m_strDBfile);
                    newfile.MoveTo(tmpDBFile);

                    FileInfo newfile2 = new FileInfo(tmpDBFile);
                    newfile2.MoveTo(m_strDBfile);
                    m_bClose = true;
                }
                catch
                {
                    m_bClose = false;
                    Thread.Sleep(300);
                }

                // A closing-file notice is reported on every pass, including the one that
                // succeeds.
                string returnString = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", "Closing_File");
                BKInfo returnInfo = new BKInfo();
                returnInfo.szMessage = returnString;
                worker.ReportProgress(0, returnInfo);
            }

            try
            {
                // FileMode.Create truncates an existing target, which is how the confirmed
                // overwrite replaces the old backup.
                using (FileStream outFile = new FileStream(m_strTarget, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    //壓縮
                    CompressDir(outFile, sourceDir, m_strTarget, worker);
                    // Flush(true) also flushes the operating system buffers so the package is on
                    // disk before the stream is disposed.
                    outFile.Flush(true);
                }
                    
            }
            catch (Exception err)
            {
                // Exceptions from opening or writing the output stream are caught here, so the
                // completion handler sees them through m_bError rather than e.Error.
                m_bError = true;
                WSSystem.GetSystem().WriteLog("DBBackupDlg", LOG_LEVEL.ERROR, "Bakup DB error:" + err.Message);
                m_ErrorMsg = err.Message;
            }
        }

        private void EndBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch
            { }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (m_BackupWorker != null)
            {
                // CancelAsync only raises CancellationPending, which CompressDir checks between
                // files; the wait loop in DoWork watches m_bCancel instead.
                m_BackupWorker.CancelAsync();
            }

            m_bCancel = true;
            try
            {
                this.Close();
            }
            catch
            { }
        }

        // 過濾字元
        public bool FilterSpecial(string strHtml)
        { 
            // Returns false for an empty name or one containing any of the nine characters Windows
            // forbids in file names, so "proj/1" fails and "Demo_01" passes; null is not handled.
            bool bResult = true;
            if (string.Empty == strHtml) {
                return false;
            }
                
            string[] strFilter = { "/", "\\", ":", "*", "?", "<", ">", "|", @"""" };
            for (int i = 0; i < strFilter.Length; ++i)
            {
                if (strHtml.Contains(strFilter[i]))
                {
                    bResult = false;
                }
            }
            return bResult;
        }

        private void BackupBtn_Click(object sender, RoutedEventArgs e)
        {
            //回備份界面 & 更新狀態       
            string szSorDir = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_DB_PATH);
            DirectoryInfo sourceDir = new DirectoryInfo(szSorDir);

            // A size of 0 is only logged; the backup still proceeds, and a drive with 0 free bytes
            // then fails the free-space check because 0 <= 0.
            m_size = DirSize(sourceDir);

            if (m_size == 0)
            {
                WSSystem.GetSystem().WriteLog("DBBackupDlg", LOG_LEVEL.ERROR, "Get DB info error!");
            }

            // 過濾非法字元
            if (!FilterSpecial(m_SetBackupGrid.BacukupText.Text))
            {
                WSSystem.GetSystem().WriteLog("DBBackupDlg", LOG_LEVEL.ERROR, "Get DB info error!");
                string szErrorA = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", "Error_DB_UnUsable_New");
                WSSystem.GetSystem().ShowMessageBox(szErrorA, MessageBoxButton.OK, null, MessageBoxImage.Information);
                return;
            }

            if (m_SetBackupGrid.BacukupText.Text.Length > 0)
            {
                // The target is the project's backup folder path, the entered name and ".wcbk",
                // e.g. name Demo_01 gives Demo_01.wcbk in that folder.
                string szTargetFilePath = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_BACKUP)
                    + m_SetBackupGrid.BacukupText.Text + ".wcbk";
                DirectoryInfo targetfile = null;

                try
                {
                    // The DirectoryInfo is only used to find the drive root and full path; an
                    // invalid path shows the exception text and stops the backup.
                    targetfile = new DirectoryInfo(szTargetFilePath);
                }
                catch (Exception eerr)
                {
                    WSSystem.GetSystem().ShowMessageBox(eerr.Message, MessageBoxButton.OK, null, MessageBoxImage.Information);
                }

                DriveInfo DevicInfo = null;

                if (targetfile == null) return;

                ulong FreeSpaceInByte = GetDiskFreeSpace(targetfile.Root, out DevicInfo);


                if (DevicInfo != null)
                {
                    if (DevicInfo.DriveType == DriveType.Fixed || DevicInfo.DriveType == DriveType.Removable)
                    {
                        // The check requires strictly more free bytes than the uncompressed folder
                        // size, e.g. 500 free for 500 needed is refused.
                        if (FreeSpaceInByte <= m_size)
                        {
                            string szNoSpace1 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", "NoSpace_1");
                            string szNoSpace2 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", "NoSpace_2");
                            string szNoSpace = szNoSpace1 + "(" + targetfile.Root.ToString() + ")" + szNoSpace2;
                            WSSystem.GetSystem().ShowMessageBox(szNoSpace, MessageBoxButton.OK, null, MessageBoxImage.Information);
                            return;
                        }
                    }
                }

                FileIOPermission fp = new FileIOPermission(FileIOPermissionAccess.Write, targetfile.FullName);
                try
                {
                    // A SecurityException from the write demand shows the no-permission message
                    // and stops before anything is written.
                    fp.Demand();
                }
                catch (SecurityException err)
                {
                    string szNoPermission = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", "NoPermission");
                    WSSystem.GetSystem().ShowMessageBox(szNoPermission, MessageBoxButton.OK, null, MessageBoxImage.Information);
                    WSSystem.GetSystem().WriteLog("DBBackupDlg", LOG_LEVEL.ERROR, err.ToString());
                    return;
                }

                //查詢是否檔案已存在
                if (File.Exists(szTargetFilePath))
                {
                    string szOverWriteString = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", "Does_Overwrite");

                    if (WSSystem.GetSystem().ShowMessageBox(szOverWriteString, 
                        MessageBoxButton.OKCancel, null, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        BackupBtn.Visibility = Visibility.Hidden;

                        // The worker is set up the same way in both branches: progress and
                        // cancellation enabled, the three handlers attached, and the byte counter
                        // reset before RunWorkerAsync.
                        m_BackupWorker = new BackgroundWorker();
                        m_BackupWorker.WorkerReportsProgress = true;
                        m_BackupWorker.WorkerSupportsCancellation = true;
                        m_BackupWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
                        m_BackupWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
                        m_BackupWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
                        // filesize is the denominator CompressFile divides by to turn copied bytes
                        // into a percentage.
                        m_ProgressGrid.filesize = (long)m_size;
                        m_ProgressGrid.count = 0;
                        m_strTarget = szTargetFilePath;
                        //切換成進度畫面
                        CentergroupBox.Content = m_ProgressGrid;
                        m_BackupWorker.RunWorkerAsync();
                    }
                    else{
                        return;
                    }
                }
                else
                {
                    BackupBtn.Visibility = Visibility.Hidden;

                    m_BackupWorker = new BackgroundWorker();
                    m_BackupWorker.WorkerReportsProgress = true;
                    m_BackupWorker.WorkerSupportsCancellation = true;
                    m_BackupWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
                    m_BackupWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
                    m_BackupWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
                    m_ProgressGrid.filesize = (long)m_size;
                    m_ProgressGrid.count = 0;
                    m_strTarget = szTargetFilePath;
                    //切換成進度畫面
                    CentergroupBox.Content = m_ProgressGrid;
                    m_BackupWorker.RunWorkerAsync();
                }
                
            }
            else
            {
                // Shown when the name box is empty, asking the user to enter a backup name.
                string szInfo = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", "Backup_NoName");
                WSSystem.GetSystem().ShowMessageBox(szInfo, MessageBoxButton.OK, null, MessageBoxImage.Information);
            }
        }
    }
}
