/*
 * Lets the user pick a .wcbk backup from the project's backup folder and replace the project's
 * database folder with the backup's contents. Loaded lists the backups newest first, and choosing
 * one enables the Restore and Browse buttons. RestoreBtn_Click checks the file, the free space and
 * the first package part, closes the database, tests that the database folder can be moved, and
 * then starts the BackgroundWorker. DoWork waits until the folder is free and extracts the package
 * into a temporary folder, reporting progress as it goes. RunWorkerCompleted then either deletes
 * that folder or swaps it in as the live database folder. The handlers coordinate through the
 * fields m_SelectFile, m_TmpFolder, m_bCancel, m_bError and m_bClose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WCSQLDB;
using WSBSystem;
using WSBUtility;

namespace WSAUtilityUI
{
    /// <summary>
    /// Pairs a backup's display name (the file name without ".wcbk") with the file's creation time,
    /// so Loaded can sort backups by age.
    /// </summary>
    public class BackupFile
    {
        public string strFileName
        {
            get;
            set;
        }

        public DateTime CreateTime
        {
            get;
            set;
        }

        public BackupFile(string fileName, DateTime dt)
        {
            this.strFileName = fileName;
            this.CreateTime = dt;
        }
    }


    public partial class DBRestoreDlg : Window
    {
        public enum DBRESTORE_STATUS : int
        {
            Restore_Detail = 0,
            Select_File = 1,
            Progress_Status = 2,
            Restore_Finish = 3,
            Backup_Select = 4,
            Backup_Progress = 5,
            Backup_Finish = 6
        }

        private SelectBackupGrid m_SelectBackupGrid;
        private ProgressGrid m_ProgressGrid;
        private InformationGrid m_FinishGrid;
        /// <summary>
        /// Full path of the chosen .wcbk file; RestoreBtn_Click sets it before RunWorkerAsync, and
        /// DoWork reads it on the worker thread.
        /// </summary>
        private string m_SelectFile = "";
        /// <summary>
        /// Extraction folder, ending in a backslash, chosen by DoWork; RunWorkerCompleted either
        /// moves its DBFile subfolder into place or deletes it.
        /// </summary>
        private string m_TmpFolder = "";
        /// <summary>
        /// RunWorkerCompleted chooses between cleanup and the folder swap from this flag and
        /// m_bError; it never reads e.Cancelled.
        /// </summary>
        private bool m_bCancel = false;
        /// <summary>
        /// Set by UnCompress on the worker thread when extraction fails, and by RunWorkerCompleted
        /// when the swap fails.
        /// </summary>
        private bool m_bError = false;
        /// <summary>
        /// Becomes true once DoWork has moved the database folder out and back; while it is false,
        /// RestoreBtn_Click closes the database before starting.
        /// </summary>
        private bool m_bClose;
        private bool m_bFileExist = false;
        private UInt64 m_size = 0;
        /// <summary>
        /// Records that this dialog closed the project database, so EndBtn_Click runs the project
        /// command after the window closes.
        /// </summary>
        private bool m_bCallClose;
        private string m_strBackupTarget = "";
        /// <summary>
        /// Resolved once in the constructor and stays empty when GetDB returns null at that moment;
        /// OpenDB reopens this path.
        /// </summary>
        private string m_strDBfile = "";
        private string m_ErrorMsg = "";

        private Package m_package = null;

        /// <summary>
        /// Created in Loaded; Closing refuses to close the window while this worker is busy.
        /// </summary>
        private BackgroundWorker m_RestoreWorker = null;

        public DBRestoreDlg()
        {
            this.InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(this.DBRestoreDlg_Loaded);
            this.Closing += new CancelEventHandler(this.DBRestoreDlg_Closing);

            Guid DBID = WSSystem.GetSystem().GetCurrProject().DBID;

            this.m_bClose = false;
            this.m_bCallClose = false;
            if (WSSystem.GetSystem().GetDB() != null)
                this.m_strDBfile = WSSystem.GetSystem().GetDB().GetDBFullPath(DBID);
        }

        /// <summary>
        /// Vetoes every close while the worker runs, so neither the Cancel button nor the window
        /// frame can dismiss the dialog mid-restore. Removing the handler with a new delegate
        /// instance works because delegates compare equal by target and method.
        /// </summary>
        void DBRestoreDlg_Closing(object sender, CancelEventArgs e)
        {
            if (m_RestoreWorker != null)
            {
                if (m_RestoreWorker.IsBusy)
                {
                    e.Cancel = true;
                    return;
                }
            }

            WSSystem.GetSystem().GetEvent().OnGoogleSyncDone -= new EventHandler(DBRestoreDlg_OnGoogleSyncDone);

            if (m_ProgressGrid != null)
            {
                if (m_ProgressGrid.progressBar != null)
                    m_ProgressGrid.progressBar.Value = 0;
            }
            System.GC.Collect();
        }

        /// <summary>
        /// Builds the three content grids, fills the backup list, and wires the worker; the buttons
        /// get their captions here rather than in the constructor.
        /// </summary>
        private void DBRestoreDlg_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            string ok_btn = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 87);
            string cancel_btn = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 35);
            string dlg_title = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 63);
            string restore_BrowserBtn = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 164);

            this.Title = dlg_title;

            m_ProgressGrid = new ProgressGrid();
            m_FinishGrid = new InformationGrid();
            m_SelectBackupGrid = new SelectBackupGrid();

            if (m_SelectBackupGrid != null)
            {
                m_SelectBackupGrid.Selectlabel.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 162);
                m_SelectBackupGrid.Warringlabel.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 163);

                string dirPath = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_BACKUP);
                DirectoryInfo TheFolder = new DirectoryInfo(dirPath);

                List<BackupFile> fileList = new List<BackupFile>();

                fileList.Clear();
                // Only files whose extension equals ".wcbk" exactly are listed, and the comparison
                // is case-sensitive. Dropping the last five characters turns "proj_1.wcbk" into
                // "proj_1"; a file named just ".wcbk" gives length 0 and is skipped.
                foreach (FileInfo NextFile in TheFolder.GetFiles())
                {
                    if (NextFile.Extension == ".wcbk")
                    {
                        int temp_size = NextFile.Name.Length - 5;

                        if (temp_size > 0)
                        {
                            string nameString = NextFile.Name.Remove(temp_size);
                            BackupFile tempFile = new BackupFile(nameString, NextFile.CreationTime);
                            fileList.Add(tempFile);
                        }
                    }
                }

                if (fileList.Count > 0)
                {
                    // Sorted oldest first by creation time and then added in reverse, so the
                    // newest backup is at the top of the list box.
                    List<BackupFile> orderList = fileList.OrderBy(o => o.CreateTime).ToList();

                    for (int i = orderList.Count - 1; i >= 0; i--)
                    {
                        m_SelectBackupGrid.BackuplistBox.Items.Add(orderList[i].strFileName);
                    }
                }

                m_SelectBackupGrid.BackuplistBox.SelectionChanged += new SelectionChangedEventHandler(BackuplistBox_SelectionChanged);
                CentergroupBox.Content = m_SelectBackupGrid;
            }

            RestoreBtn.Content = dlg_title;
            BrowserBtn.Content = restore_BrowserBtn;
            CancelBtn.Content = cancel_btn;
            EndBtn.Content = ok_btn;

            // Both buttons stay disabled until BackuplistBox_SelectionChanged sees an added item.
            RestoreBtn.IsEnabled = false;
            BrowserBtn.IsEnabled = false;

            m_RestoreWorker = new BackgroundWorker();
            m_RestoreWorker.DoWork += new DoWorkEventHandler(m_RestoreWorker_DoWork);
            m_RestoreWorker.ProgressChanged += new ProgressChangedEventHandler(m_RestoreWorker_ProgressChanged);
            m_RestoreWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_RestoreWorker_RunWorkerCompleted);
            // Both settings are required: CancelBtn_Click calls CancelAsync and the worker calls
            // ReportProgress, and BackgroundWorker throws InvalidOperationException for either
            // call when its flag is off.
            m_RestoreWorker.WorkerSupportsCancellation = true;
            m_RestoreWorker.WorkerReportsProgress = true;

            //if google syncing, then this window can't be settings
            if (WSSystem.GetSystem().GetGlobalObj().IsGoogleSyncing)
            {
                // During a sync the backup list grid is disabled; the subscription re-enables it
                // when the sync-done event fires, and Closing removes the subscription.
                this.m_SelectBackupGrid.IsEnable = false;
                WSSystem.GetSystem().GetEvent().OnGoogleSyncDone += new EventHandler(DBRestoreDlg_OnGoogleSyncDone);
            }
            else
            {
                this.m_SelectBackupGrid.IsEnable = true;
            }
        }

        void DBRestoreDlg_OnGoogleSyncDone(object sender, EventArgs e)
        {
            this.m_SelectBackupGrid.IsEnable = true;
        }

        /// <summary>
        /// Enables Restore and Browse only when the change added an item; clearing the selection
        /// disables both.
        /// </summary>
        private void BackuplistBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                RestoreBtn.IsEnabled = true;
                BrowserBtn.IsEnabled = true;
            }
            else
            {
                RestoreBtn.IsEnabled = false;
                BrowserBtn.IsEnabled = false;
            }

        }


        /// <summary>
        /// Sums file lengths in bytes through all subfolders. For example, a 100-byte file plus a
        /// subfolder holding a 50-byte file gives 150. Exceptions from GetFiles or GetDirectories
        /// propagate to the caller.
        /// </summary>
        public UInt64 DirSize(DirectoryInfo d)
        {
            UInt64 Size = 0;
            FileInfo[] fis = d.GetFiles();

            foreach (FileInfo fi in fis)
            {
                Size += (UInt64)fi.Length;
            }

            DirectoryInfo[] dis = d.GetDirectories();

            foreach (DirectoryInfo di in dis)
            {
                Size += DirSize(di);
            }

            return (Size);
        }

        /// <summary>
        /// Finds the fixed or removable drive whose root matches the folder's root (compared
        /// case-insensitively) and returns its TotalFreeSpace in bytes. It returns 0 when no drive
        /// matches (DeviceInfo stays null). It also returns 0, with DeviceInfo left set, when the
        /// format is not one of those listed or when reading the drive throws.
        /// </summary>
        private UInt64 GetDiskFreeSpace(DirectoryInfo FolderDir, out DriveInfo DeviceInfo)
        {
            DeviceInfo = null;

            foreach (DriveInfo tempInfo in DriveInfo.GetDrives())
            {
                if (tempInfo.DriveType == DriveType.Fixed || tempInfo.DriveType == DriveType.Removable)
                {
                    if (tempInfo.RootDirectory.ToString().ToUpper() == FolderDir.Root.ToString().ToUpper())
                    {
                        try
                        {
                            DeviceInfo = tempInfo;

                            if ((tempInfo.DriveFormat != "NTFS") && (tempInfo.DriveFormat != "FAT16")
                            && (tempInfo.DriveFormat != "FAT32") && (tempInfo.DriveFormat != "FAT")
                            && (tempInfo.DriveFormat != "exFAT") && (tempInfo.DriveFormat != "ReFS"))
                            {
                                break; // do nothing
                            }

                            return (UInt64)tempInfo.TotalFreeSpace;
                        }
                        catch (Exception)
                        {
                            break; // do nothing
                        }
                    }
                }
            }

            return 0;
        }


        /// <summary>
        /// Reopens m_strDBfile with the password stored under the current DBID and with the
        /// product's label list. On success the project takes the DBID returned by OpenDB. Only
        /// RestoreBtn_Click calls this, after the folder test fails.
        /// </summary>
        private void OpenDB()
        {
            if (WSSystem.GetSystem().GetDB() != null)
            {
                Guid ID = WSSystem.GetSystem().GetCurrProject().DBID;
                string strPassword = WSSystem.GetSystem().GetDB().GetDBPassword(ID);
                Guid DBID;
                List<DBLabel> label_list = WSSystem.GetSystem().GetProduct().GetSupportDBLabelList();
                WSSystem.GetSystem().UpdateSpecCateName(ref label_list);
                WSResult result = WSSystem.GetSystem().GetDB().OpenDB(m_strDBfile, label_list, true, out DBID, strPassword);

                if (result.Success) //open the new database.
                    WSSystem.GetSystem().GetCurrProject().DBID = DBID;
                else
                {
                    string openDBFail = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 86);
                    WSSystem.GetSystem().WriteLog("DBBackupDlg", LOG_LEVEL.ERROR, openDBFail);
                }
            }
            else
            {
                WSSystem.GetSystem().WriteLog("DBRestoreDlg", LOG_LEVEL.ERROR, "GETDB() null");
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns, whether it finished, failed or was
        /// cancelled.
        /// </summary>
        private void m_RestoreWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string end_title = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 71);
            string ok_btn = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 87);
            m_ProgressGrid.InfoLabel.Text = end_title;
            // On cancel the finish grid shows the cancel text; after an extraction error it keeps
            // the failure text that ProgressChanged already placed there.
            if (m_bCancel)
            {
                string operate_cancel = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 91);
                m_FinishGrid.InfoLabel.Text = operate_cancel;
                CentergroupBox.Content = m_FinishGrid;
            }

            // Cancel or extraction error: only the temporary folder is removed, and the live
            // database folder is left as it was.
            if (m_bCancel || m_bError)
            {
                if (m_TmpFolder.Length > 0 && Directory.Exists(m_TmpFolder))
                {
                    try
                    {
                        recursiveDel(m_TmpFolder);
                    }
                    catch (Exception ex)
                    {
                        WSSystem.GetSystem().WriteLog("DBRestoreDlg", LOG_LEVEL.ERROR, "recursiveDel:" + ex.Message);
                    }
                }
            }
            else
            {
                string oldFolder = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_DB_PATH);
                string newFolder = "";

                if (oldFolder.EndsWith("\\"))
                    oldFolder = oldFolder.TrimEnd('\\');

                // For example "D:\Proj\DB\" becomes "D:\Proj\DB_tmp" plus yyyyMMdd digits. On a
                // collision suffixes pile up, giving "…(1)" and then "…(1)(2)".
                newFolder = oldFolder + "_tmp" + string.Format("{0:yyyyMMdd}", System.DateTime.Now);

                int index = 1;
                while (Directory.Exists(newFolder))
                {
                    newFolder = newFolder + "(" + index.ToString() + ")";
                    index++;
                }
                newFolder = newFolder + "\\";

                try
                {
                    bool bIsDOneProblem = false;
                    int nIndex = 0;
                    // The live folder can stay locked briefly after the database closes, so each
                    // move attempt is preceded by a 100 ms sleep; the last exception is rethrown
                    // once the attempts run out.
                    while (!bIsDOneProblem)
                    {
                        System.Threading.Thread.Sleep(100);
                        try
                        {
                            System.IO.Directory.Move(oldFolder, newFolder);
                            bIsDOneProblem = true;
                        }
                        catch (Exception NTFSException)     //解決重覆Backup的問題
                        {
                            nIndex++;
                            if (nIndex > 100)     //約10秒
                            {
                                throw NTFSException;
                            }
                        }
                    }
                    // The extracted DBFile subfolder becomes the live database folder.
                    // recursiveDel swallows its own errors, so leftovers from the two deletions do
                    // not reach the catch.
                    Directory.Move(m_TmpFolder + "DBFile\\", oldFolder);
                    recursiveDel(newFolder);
                    recursiveDel(m_TmpFolder);

                    //還原成功要刪除   因為資料清除要同時將后台刪掉的資料真正清除要使用還原來實作
                    DeleteSyncMapFile();
                }
                catch (Exception nonExistException)
                {
                    // Rolls back only when the live folder was moved aside and nothing replaced
                    // it. If DBFile had already been moved in, the set-aside copy is left where it
                    // is.
                    if (Directory.Exists(newFolder) && !Directory.Exists(oldFolder))
                    {
                        try
                        {
                            Directory.Move(newFolder, oldFolder);
                        }
                        catch (Exception moveBackException)
                        {
                            WSSystem.GetSystem().WriteLog("DBRestoreDlg", LOG_LEVEL.ERROR, moveBackException.Message);
                        }
                    }
                    if (Directory.Exists(m_TmpFolder))
                    {
                        recursiveDel(m_TmpFolder);
                    }
                    m_bError = true;
                    WSSystem.GetSystem().WriteLog("DBRestoreDlg", LOG_LEVEL.ERROR, nonExistException.Message);
                    string failMsg = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 80);

                    m_FinishGrid.InfoLabel.Text = failMsg + "(" + nonExistException.Message + ")";
                    CentergroupBox.Content = m_FinishGrid;
                }
            }

            // Whatever the outcome, Cancel is hidden and End is shown, so End is the only way out
            // of the dialog.
            EndBtn.Content = ok_btn;
            CancelBtn.Visibility = System.Windows.Visibility.Hidden;
            EndBtn.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// Removes every sync map entry through the sync settings; it is called only after a
        /// successful swap.
        /// </summary>
        private void DeleteSyncMapFile()
        {
            WSSystem.GetSystem().GetSyncSetting().DeleteAllSyncMap();
        }

        /// <summary>
        /// A negative percentage is UnCompress's failure signal, with the message as UserState, and
        /// it switches to the finish grid. Other values update the bar and label, either with a
        /// part name during extraction or with the wait text (at 0) while DoWork waits for the
        /// folder.
        /// </summary>
        private void m_RestoreWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage < 0)
            {
                string failMsg = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 80);

                m_FinishGrid.InfoLabel.Text = failMsg + "(" + e.UserState.ToString() + ")";
                CentergroupBox.Content = m_FinishGrid;
            }
            else
            {
                string decom_title = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 63);
                m_ProgressGrid.progressBar.Value = e.ProgressPercentage;

                m_ProgressGrid.InfoLabel.Text = decom_title + " " + e.UserState.ToString();
            }
        }

        /// <summary>
        /// Runs on the worker thread. It touches no controls directly and sends all UI updates
        /// through ReportProgress.
        /// </summary>
        void m_RestoreWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string tmpDir = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_DB_PATH);
            BackgroundWorker worker = sender as BackgroundWorker;

            string Folder = tmpDir;
            if (Folder.EndsWith("\\"))
                Folder = Folder.TrimEnd('\\');
            // Same test name as in RestoreBtn_Click: the database path without its trailing
            // backslash, plus yyyyMMdd digits and cumulative "(n)" suffixes on a collision.
            Folder = Folder + string.Format("{0:yyyyMMdd}", System.DateTime.Now);

            int index = 1;
            while (Directory.Exists(Folder))
            {
                Folder = Folder + "(" + index.ToString() + ")";
                index++;
            }

            // Each pass checks for cancellation, then tries to move the folder out and back.
            // Success means nothing holds it; failure waits another 300 ms. There is no retry
            // limit, so only success or cancellation ends the loop, and every pass reports
            // progress 0 with a wait text.
            while (!m_bClose)
            {
                System.Threading.Thread.Sleep(100);

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                try
                {
                    System.IO.Directory.Move(tmpDir, Folder);
                    System.IO.Directory.Move(Folder, tmpDir);

                    m_bClose = true;
                }
                catch (Exception)
                {
                    m_bClose = false;
                    System.Threading.Thread.Sleep(300);
                }
                string strWait1 = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 141);
                worker.ReportProgress(0, strWait1);
            }

            string folder = tmpDir.TrimEnd('\\');

            // Here the suffix replaces the previous one ("X(1)", then "X(2)") instead of piling
            // up. The trailing backslash matters: UnCompress resolves part names as relative URIs
            // against this folder, and a base URI without a final separator would lose its last
            // segment.
            m_TmpFolder = folder + "_tmp" + string.Format("{0:yyyyMMdd}", System.DateTime.Now);

            string path = m_TmpFolder;
            int index2 = 1;
            while (Directory.Exists(path))
            {
                path = m_TmpFolder + "(" + index2.ToString() + ")";
                index2++;
            }
            m_TmpFolder = path + "\\";

            // UnCompress reports failures through m_bError and negative progress instead of
            // throwing. The tracking call therefore runs whenever the wait loop has finished, even
            // after a failed or partly cancelled extraction.
            UnCompress(m_SelectFile, m_TmpFolder, worker);
            
            WSSystem.GetSystem().GetMatomoAnalytics().TrackOP(MatomoAnalytics.PWCR_OP.Recovery);
        }

        /// <summary>
        /// Opens the file as an OPC package and inspects only its first part. The result is true
        /// when that part's name, with leading '/' removed, contains "Default.db" after position 0:
        /// "DBFile/Default.db" gives index 7 and true, while "Default.db" alone gives 0 and false.
        /// A failure to open returns false.
        /// </summary>
        private bool checkIsCompress(string strFileName)
        {
            bool bCompressed = false;
            try
            {
                using (Package package = Package.Open(strFileName, FileMode.Open, FileAccess.Read))
                {
                    int nI = 0;
                    foreach (PackagePart part in package.GetParts())
                    {
                        if (nI == 0)
                        {
                            string strFileUri = part.Uri.ToString().TrimStart('/');
                            //判斷是否為資料庫檔
                            if (strFileUri.IndexOf("Default.db") > 0)
                            {
                                bCompressed = true;
                            }
                            else
                                bCompressed = false;
                            break;
                        }
                        nI++;
                    }
                    package.Close();
                }
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("DBRestoreDlg", LOG_LEVEL.ERROR, "recursiveDel:" + ex.Message);
                return false;
            }

            return bCompressed;
        }

        /// <summary>
        /// Best-effort delete: files first, then each subfolder recursively, then the folder
        /// itself. Every failure is ignored, so anything that could not be deleted keeps its parent
        /// folder in place.
        /// </summary>
        private void recursiveDel(string targetPath)
        {
            if (Directory.Exists(targetPath))
            {
                String[] strFiles = Directory.GetFiles(targetPath);
                foreach (String sFile in strFiles)
                {
                    String fileName = Path.GetFileName(sFile);
                    String sDestFile = Path.Combine(targetPath, fileName);
                    try
                    {
                        File.Delete(sDestFile);
                    }
                    catch
                    {
                    }
                }

                String[] strDirectorys = Directory.GetDirectories(targetPath);

                foreach (String sDirectory in strDirectorys)
                {
                    String sPath = sDirectory + "\\";

                    recursiveDel(sPath);
                    if (Directory.Exists(sDirectory))
                    {
                        try
                        {
                            Directory.Delete(sDirectory);
                        }
                        catch
                        {
                        }
                    }
                }

                if (Directory.Exists(targetPath))
                {
                    try
                    {
                        Directory.Delete(targetPath);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Resets the bar and closes the window first, then runs the project command only if this
        /// dialog closed the database. End is shown only after completion, so Closing does not veto
        /// this close.
        /// </summary>
        private void EndBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_ProgressGrid.progressBar.Value = 0;
            this.Hide();
            this.Close();

            if (m_bCallClose)
                WSSystem.GetSystem().GetCommand().RunCommandProjectOperate(false); // We should close database first.
        }

        /// <summary>
        /// Sets m_bCancel before requesting cancellation. While the worker is busy, Closing vetoes
        /// the Close call, so the window stays open until RunWorkerCompleted shows the cancel
        /// message; when the worker is idle the window closes at once.
        /// </summary>
        private void CancelBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            m_bCancel = true;
            if (m_RestoreWorker != null)
                m_RestoreWorker.CancelAsync();
            this.Close();
        }

        /// <summary>
        /// Copies in 4096-byte chunks until Read returns 0; a short read simply writes fewer bytes.
        /// </summary>
        private void CopyStream(Stream source, Stream target)
        {
            const int bufSize = 0x1000;
            byte[] buf = new byte[bufSize];
            int bytesRead = 0;
            while ((bytesRead = source.Read(buf, 0, bufSize)) > 0)
                target.Write(buf, 0, bytesRead);
        }
        /// <summary>
        /// Writes each package part under targetDirectory and reports a percentage per part. Each
        /// progress report calls GetParts().Count() again.
        /// </summary>
        private void UnCompress(string strFileName, string targetDirectory, BackgroundWorker bkWorker)
        {
            try
            {
                using (Package package = Package.Open(strFileName, FileMode.Open, FileAccess.Read))
                {
                    int count = 0;
                    if (package.GetParts().Count() > 0)
                    {
                        foreach (PackagePart part in package.GetParts())
                        {
                            if (bkWorker.CancellationPending)
                            {
                                break;
                            }

                            // Leading slashes are trimmed and the first path segment is dropped:
                            // "/a/b/c.db" gives "a/b/c.db" and then "b/c.db". A name with no '/'
                            // is kept whole, because IndexOf returns -1 and the offset is 0.
                            string strFileUri = part.Uri.ToString().TrimStart('/');

                            if (!strFileUri.StartsWith("//"))
                            {
                                int offset = strFileUri.IndexOf('/') + 1;
                                strFileUri = strFileUri.Substring(offset);
                            }
                            try
                            {
                                // Joins the name to the folder as a relative URI; with the base
                                // "D:\Proj\DB_tmp…\", "DBFile/Default.db" maps to
                                // "…\DBFile\Default.db". Missing parent folders are created before
                                // the file is written.
                                Uri uri = new Uri(new Uri(targetDirectory, UriKind.Absolute), strFileUri);
                                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(uri.LocalPath));
                                using (FileStream copyTargetFile = File.Create(uri.LocalPath))
                                {
                                    CopyStream(part.GetStream(), copyTargetFile);
                                }

                                count++;
                                // Integer percentage of parts written; for example, the 3rd of 8
                                // parts gives 300 / 8 = 37.
                                int percent = count * 100 / package.GetParts().Count();
                                bkWorker.ReportProgress(percent, strFileUri);
                            }
                            catch (Exception except)
                            {
                                m_bError = true;
                                bkWorker.ReportProgress(-1, except.Message);
                                // The first failing part stops extraction. Parts already written
                                // remain until RunWorkerCompleted deletes the temporary folder.
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A package with no parts counts as an error and reports the same message
                        // that RestoreBtn_Click shows for an invalid backup.
                        m_bError = true;
                        string strUIMsg = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 92);
                        bkWorker.ReportProgress(-1, strUIMsg);
                    }
                    package.Close();
                }
            }
            catch (Exception exceptName)
            {
                m_bError = true;
                bkWorker.ReportProgress(-1, exceptName.Message);
            }
        }

        /// <summary>
        /// Runs its checks in order (file exists, enough space, valid package), then closes the
        /// database, tests the folder, switches to the progress grid and starts the worker. Any
        /// failed check shows a message and returns before the database is touched.
        /// </summary>
        private void RestoreBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string dirPath = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_BACKUP);

            // 先檢查目標位置容量是否足夠
            if (m_SelectBackupGrid.BackuplistBox.SelectedItem is string)
            {
                // The path is rebuilt from the backup folder path, the listed name and ".wcbk", so
                // it mirrors the name stripping done in Loaded.
                string strFilePath = dirPath + (string)m_SelectBackupGrid.BackuplistBox.SelectedItem + ".wcbk";

                if (!File.Exists(strFilePath))
                {
                    string strInfoMsg = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 90);
                    WSSystem.GetSystem().ShowMessageBox(strInfoMsg, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                    return;
                }

                string targetPath = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_DB_PATH);

                //計算DST磁傳剩餘容量
                DirectoryInfo destdicInfo = new DirectoryInfo(targetPath);
                DriveInfo destinationDrive;
                // Compares the backup file's size with the free space. A 2 GB backup against 1.5
                // GB free is refused, and the check is skipped when no matching drive is found. An
                // unlisted format reports 0 free, so any non-empty backup on it is refused.
                UInt64 destinationFree = GetDiskFreeSpace(destdicInfo, out destinationDrive);
                destdicInfo = null;

                FileInfo fileInfo = new FileInfo(strFilePath);

                if (destinationDrive != null)
                {
                    if (destinationDrive.DriveType == DriveType.Fixed || destinationDrive.DriveType == DriveType.Removable)
                    {
                        if ((UInt64)fileInfo.Length > destinationFree)
                        {
                            string tempString = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 77); ;
                            WSSystem.GetSystem().ShowMessageBox(tempString, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                            return;
                        }
                    }
                }

                if (fileInfo.Length <= 0 || !checkIsCompress(strFilePath))
                {
                    string emptyString = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 92);
                    WSSystem.GetSystem().ShowMessageBox(emptyString, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                    return;
                }
                Guid ID = WSSystem.GetSystem().GetCurrProject().DBID;

                // The database is closed only while m_bClose is false; closing it is what sets
                // m_bCallClose.
                if (!m_bClose)
                {
                    if (WSSystem.GetSystem().GetDB() != null)
                    {
                        WSSystem.GetSystem().GetDB().CloseDB(ID);
                        m_bCallClose = true;
                    }
                    else
                    {
                        WSSystem.GetSystem().WriteLog("DBRestoreDlg", LOG_LEVEL.ERROR, "GetDB null");
                    }
                }
                string Folder = targetPath;
                if (Folder.EndsWith("\\"))
                    Folder = Folder.TrimEnd('\\');
                Folder = Folder + string.Format("{0:yyyyMMdd}", System.DateTime.Now);

                int index = 1;
                while (Directory.Exists(Folder))
                {
                    Folder = Folder + "(" + index.ToString() + ")";
                    index++;
                }

                try
                {
                    // Moving the folder out and back tests whether anything still holds it. On
                    // failure the database is reopened through OpenDB and the restore is
                    // abandoned.
                    System.IO.Directory.Move(targetPath, Folder);
                    System.IO.Directory.Move(Folder, targetPath);
                }
                catch (Exception)
                {
                    string lockString = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 99);
                    lockString = string.Format(lockString, targetPath);
                    WSSystem.GetSystem().ShowMessageBox(lockString, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                    OpenDB();
                    return;
                }
                m_ProgressGrid.filesize = fileInfo.Length;
                m_ProgressGrid.count = 0;

                string dlgTitle = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 63);
                m_ProgressGrid.InfoLabel.Text = dlgTitle;
                CentergroupBox.Content = m_ProgressGrid;

                // Must be set before RunWorkerAsync, because DoWork reads it when extraction
                // starts.
                m_SelectFile = strFilePath;

                fileInfo = null;
                if (m_RestoreWorker != null)
                    m_RestoreWorker.RunWorkerAsync();

                // Hides Restore and Browse so a second restore cannot be started while the worker
                // runs.
                RestoreBtn.Visibility = System.Windows.Visibility.Hidden;
                BrowserBtn.Visibility = System.Windows.Visibility.Hidden;
            }

        }

        /// <summary>
        /// Opens Explorer in a new window with the selected backup file highlighted; any failure,
        /// including a missing Explorer, is silently ignored.
        /// </summary>
        private void BrowserBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                string dirPath = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_BACKUP);

                if (m_SelectBackupGrid.BackuplistBox.SelectedItem is string)
                {
                    string strFilePath = dirPath + (string)m_SelectBackupGrid.BackuplistBox.SelectedItem + ".wcbk";
                    System.Diagnostics.Process proc = new System.Diagnostics.Process();
                    proc.StartInfo.FileName = "explorer.exe";
                    proc.StartInfo.Arguments = "/n,/select,\"" + strFilePath + "\"";
                    proc.Start();
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
