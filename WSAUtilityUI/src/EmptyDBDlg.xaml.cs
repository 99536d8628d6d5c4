/*
 * Empties the current project's database, either directly or after first packing the whole project
 * main folder into a backup file. Button clicks move m_Status through EmptyDB_Detail,
 * Backup_Select and Backup_Finish, and each step swaps which grid CentergroupBox shows. The backup
 * and the emptying each run on a BackgroundWorker. Each worker first waits until the database file
 * can be renamed, and that sets the shared m_bClose flag so a later worker skips the wait.
 * Emptying moves the database file aside, deletes the files directly inside the picture folder,
 * deletes the moved file and reopens the database at its original path. Progress, failures and
 * cancellation pass between threads through ReportProgress and the m_bError, m_bCancel and
 * m_ErrorMsg fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.IO.Packaging;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using WCSQLDB;
using WSBSystem;
using WSBUtility;

namespace WSAUtilityUI
{
    public partial class EmptyDBDlg : Window
    {
        /// <summary>
        /// Grids for the path without a backup. The detail grid's checkbox decides the path in
        /// NextBtn_Click, m_ProgressGrid shows the emptying worker's progress, and the finish grid
        /// shows an emptying failure.
        /// </summary>
        InformationGrid m_EmptyDBDetailGrid = null;
        ProgressGrid m_ProgressGrid = null;
        InformationGrid m_EmptyDBFinishGrid = null;
        /// <summary>
        /// Current wizard page. PreBtn_Click and NextBtn_Click branch on it, and it only ever takes
        /// the three values assigned in those handlers and the backup completion handler.
        /// </summary>
        EMPTY_DB_STATUS m_Status;

        /// <summary>
        /// Grids for the backup path, created the first time they are needed and reused when the
        /// user comes back to that page. The result grid also shows the OpenDB failure text.
        /// </summary>
        SelectFileGrid m_BackupSelectGrid = null;
        ProgressGrid m_BackupProgressGrid = null;
        InformationGrid m_BackupResultGrid = null;

        /// <summary>
        /// Becomes true once a worker has renamed the database file away and back, which means the
        /// file is no longer held. It is never reset, so after a backup the emptying worker skips
        /// its wait loop and NextBtn_Click does not call CloseDB again.
        /// </summary>
        bool m_bClose = false;
        /// <summary>
        /// True once this dialog has called CloseDB. EndBtn_Click then runs the project command
        /// after the window closes.
        /// </summary>
        bool m_bCallClose = false;

        /// <summary>
        /// A new backup worker is made for each backup attempt, and closing is refused while it is
        /// busy. The emptying worker, once created, blocks closing until EndBtn_Click sets it back
        /// to null.
        /// </summary>
        private BackgroundWorker m_BackupWorker = null;
        private BackgroundWorker m_EmptyWorker = null;

        /// <summary>
        /// m_strDBfile is read by both workers and by OpenDB. m_strTmpFile is the name the database
        /// is moved to before it is deleted. m_strBackupTarget is copied from the text box so the
        /// worker thread does not read UI controls.
        /// </summary>
        string m_strDBfile = "";
        string m_strPicPath = "";
        string m_strDataFolder = "";
        string m_strTmpFile = "";
        string m_strBackupTarget = "";
        /// <summary>
        /// m_bError and m_ErrorMsg are written on the worker thread or in the progress handlers and
        /// read by the completion handlers. m_bCancel is set only by CancelBtn_Click.
        /// </summary>
        string m_ErrorMsg = "";
        bool m_bError = false;
        bool m_bCancel = false;

        /// <summary>
        /// m_size is the byte total of the main folder from DirSize. It is used for the free space
        /// check and as the backup progress denominator. m_bFileExist marks a backup target that
        /// already existed, which the completion handler must then leave in place.
        /// </summary>
        ulong m_size = 0;
        bool m_bFileExist = false;

        /// <summary>
        /// Resolves the database path from the current project's DBID once. OpenDB may later give
        /// the project a new DBID, but it reopens at this same path.
        /// </summary>
        public EmptyDBDlg()
        {
            this.InitializeComponent();
            this.m_bClose = false;
            this.m_bCallClose = false;
            this.Loaded += new RoutedEventHandler(EmptyDBDlg_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(EmptyDBDlg_Closing);

            Guid dbUID = WSSystem.GetSystem().GetCurrProject().DBID;
            m_strDBfile = WSSystem.GetSystem().GetDB().GetDBFullPath(dbUID);
        }

        /// <summary>
        /// Refuses to close while a backup is running, and at any time the emptying worker exists.
        /// Only EndBtn_Click clears that worker before calling Close, so once emptying has started
        /// the window leaves only through the End button. Otherwise the handler resets both
        /// progress bars and forces a collection.
        /// </summary>
        void EmptyDBDlg_Closing(object sender, CancelEventArgs e)
        {
            if (m_BackupWorker != null)
            {
                if (m_BackupWorker.IsBusy)
                {
                    e.Cancel = true;
                    return;
                }
            }
            if (m_EmptyWorker != null)
            {
                e.Cancel = true;
            }
            else
            {
                if (m_ProgressGrid != null)
                {
                    if (m_ProgressGrid.progressBar != null) m_ProgressGrid.progressBar.Value = 0.0f;
                }
                if (m_BackupProgressGrid != null)
                {
                    if (m_BackupProgressGrid.progressBar != null) m_BackupProgressGrid.progressBar.Value = 0.0f;
                }
                GC.Collect();
            }
        }

        /// <summary>
        /// Loads the localized strings by index from the UI string table and builds the three grids
        /// for the path without a backup. It then shows the detail page with the auto-backup
        /// checkbox. Pre is hidden because this is the first page.
        /// </summary>
        void EmptyDBDlg_Loaded(object sender, RoutedEventArgs e)
        {
            String mgs_EmptyDBFormat = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 69);
            String mgs_AutoBackup = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 64);
            String mgs_Next = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 53);
            String mgs_Pre = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 54);
            String mgs_Finish = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 87);
            String mgs_Cancel = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 35);
            String mgs_EmptyDBFormatDialog = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 96);
            Title = mgs_EmptyDBFormatDialog;
            m_EmptyDBDetailGrid = new InformationGrid();
            m_ProgressGrid = new ProgressGrid();
            m_EmptyDBFinishGrid = new InformationGrid();
            if (m_EmptyDBDetailGrid != null)
            {
                m_EmptyDBDetailGrid.InfoLabel.Text = mgs_EmptyDBFormat;
                m_EmptyDBDetailGrid.checkBox.Content = mgs_AutoBackup;
                m_EmptyDBDetailGrid.checkBox.Visibility = Visibility.Visible;
                CentergroupBox.Content = m_EmptyDBDetailGrid;
            }
            PreBtn.Content = mgs_Pre;
            PreBtn.Visibility = Visibility.Hidden;
            NextBtn.Content = mgs_Next;
            CancelBtn.Content = mgs_Cancel;
            EndBtn.Content = mgs_Finish;
            m_Status = EMPTY_DB_STATUS.EmptyDB_Detail;
        }

        /// <summary>
        /// Runs on the UI thread after the emptying work. On failure it leaves the failure text set
        /// by the progress handler. On success it clears the global card collection, deletes the
        /// moved-aside database file (a failure there is only logged) and reopens the database. In
        /// both cases only End stays visible.
        /// </summary>
        private void EmptyWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Guid uid = Guid.Empty;
            if (m_bError)
            {
            }
            else
            {
                WSSystem.GetSystem().GetGlobalObj().CardCollection.Clear();
                m_ProgressGrid.InfoLabel.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 73);
                m_ProgressGrid.progressBar.Value = 100;
                try
                {
                    if (File.Exists(m_strTmpFile))
                        File.Delete(m_strTmpFile);
                }
                catch (Exception exp)
                {
                    WSSystem.GetSystem().WriteLog("EmptyDBDlg", LOG_LEVEL.ERROR, exp.Message);
                }
                OpenDB();
            }
            PreBtn.Visibility = Visibility.Hidden;
            NextBtn.Visibility = Visibility.Hidden;
            CancelBtn.Visibility = Visibility.Hidden;
            EndBtn.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A negative percentage is the failure signal from the emptying worker and
        /// DeleteFolderFile. UserState then carries the exception message, which is appended after
        /// the localized failure text. The handler also sets m_bError so the completion handler
        /// skips cleanup and the reopen.
        /// </summary>
        private void EmptyWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage < 0)
            {
                String mgs_TransferFail = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 98);
                // Every negative report in this file passes a message string, so UserState is not
                // null on this branch.
                if (e.UserState.ToString().Length > 0)
                    mgs_TransferFail = mgs_TransferFail + ", " + e.UserState.ToString();
                m_EmptyDBFinishGrid.InfoLabel.Text = mgs_TransferFail;
                CentergroupBox.Content = m_EmptyDBFinishGrid;
                m_bError = true;
            }
            else
            {
                // Non-negative reports only update m_ProgressGrid and always show the same label.
                // Text passed with them is not displayed.
                m_ProgressGrid.InfoLabel.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 97);
                m_ProgressGrid.progressBar.Value = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Deletes only the files directly inside strFolder, so subfolders and their contents
        /// remain. Progress is scaled to 90 against DirSize, which counts subfolders too, so with
        /// subfolders present the bar stays below 90. A failed delete is reported as -1 and logged,
        /// and the loop goes on with the next file.
        /// </summary>
        private void DeleteFolderFile(String strFolder, BackgroundWorker bkWorker)
        {
            DirectoryInfo rootpath = new DirectoryInfo(strFolder);

            ulong size = DirSize(rootpath);
            ulong count = 0;
            FileInfo[] fi = rootpath.GetFiles();
            foreach (FileInfo foundFile in fi)
            {
                if (File.Exists(foundFile.FullName))
                {
                    try
                    {
                        File.Delete(foundFile.FullName);
                        count = count + (ulong)foundFile.Length;
                        // Example: if size is 1000 and files of 250 and 150 bytes are gone, count
                        // is 400 and the percentage is 400 * 90 / 1000 = 36.
                        Int32 percentage = (Int32)(count * 90 / size);
                        bkWorker.ReportProgress(percentage);
                    }
                    catch (Exception ex)
                    {
                        bkWorker.ReportProgress(-1, ex.Message);
                        WSSystem.GetSystem().WriteLog("EmptyDBDlg", LOG_LEVEL.ERROR, ex.Message);
                    }
                }
            }

            rootpath = null;
        }


        /// <summary>
        /// Finds the fixed or removable drive whose root matches the folder's root and returns its
        /// free bytes. It returns 0 when no drive matches, when the format is not in the accepted
        /// list, or when reading the drive throws.
        /// </summary>
        private ulong GetDiskFreeSpace(DirectoryInfo FolderDir, out DriveInfo DeviceInfo)
        {
            DeviceInfo = null;
            ulong strFreeSpace = 0;
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (var drive in drives)
            {
                // Network and other drive types never match, so DeviceInfo stays null and the
                // caller skips its space check.
                if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Removable)
                {
                    // Roots are compared upper-cased, so "d:\" matches "D:\".
                    if (drive.RootDirectory.ToString().ToUpper() == FolderDir.Root.ToString().ToUpper())
                    {
                        try
                        {
                            // DeviceInfo is set before DriveFormat is read, so the caller sees the
                            // drive even when the format check or a throw makes the result 0.
                            DeviceInfo = drive;
                            // For any format outside this list the result is 0. Because the caller
                            // rejects when free <= m_size, such a drive always fails the space
                            // check.
                            if (drive.DriveFormat != "NTFS" && drive.DriveFormat != "FAT16" && drive.DriveFormat != "FAT32" && drive.DriveFormat != "FAT"
                                && drive.DriveFormat != "exFAT" && drive.DriveFormat != "ReFS")
                                strFreeSpace = 0;
                            else
                                strFreeSpace = (ulong)drive.TotalFreeSpace;
                        }
                        catch
                        {
                            strFreeSpace = 0;
                        }
                        break;
                    }
                }
            }
            return strFreeSpace;
        }

        /// <summary>
        /// Sums the lengths of all files under d, recursing into every subfolder. It has no catch,
        /// so an exception from GetFiles or GetDirectories goes to the caller. A folder holding
        /// only empty files gives 0.
        /// </summary>
        private ulong DirSize(DirectoryInfo d)
        {
            ulong Size = 0;
            // 算文件
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {
                Size += (ulong)fi.Length;
            }

            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo dis_d in dis)
            {
                Size += DirSize(dis_d);
            }
            return Size;
        }

        /// <summary>
        /// Waits until the database file is free, moves it to a dated name and deletes the files
        /// directly inside the picture folder. The completion handler later deletes the moved file
        /// and reopens the database. This worker has no cancellation: WorkerSupportsCancellation is
        /// false and m_bCancel is not checked.
        /// </summary>
        private void EmptyWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bkWorker = sender as BackgroundWorker;
            String dir = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_MAIN_PATH);
            // IndexOf finds the first ".db". For "C:\Proj\main.db" the probe name is
            // "C:\Proj\main" plus the yyyyMMdd digits plus ".db". If that exists, later names are
            // the same prefix with "(1)", "(2)" and so on appended.
            int cur = m_strDBfile.IndexOf(".db");
            String tempDBFile = m_strDBfile.Remove(cur) + String.Format("{0:yyyyMMdd}", System.DateTime.Now) + ".db";
            int iVerify = 1;
            while (File.Exists(tempDBFile))
            {
                tempDBFile = m_strDBfile.Remove(cur) + String.Format("{0:yyyyMMdd}", System.DateTime.Now) + "(" + iVerify.ToString() + ")";
                iVerify++;
            }

            // The round-trip rename succeeds only when nothing blocks moving the file, and success
            // ends the loop by setting m_bClose. Each failure waits another 300 ms, and every pass
            // reports progress 0. The loop is skipped entirely when a backup worker already set
            // m_bClose.
            while (!m_bClose)
            {
                System.Threading.Thread.Sleep(100);
                try
                {
                    FileInfo tempF = new FileInfo(m_strDBfile);
                    tempF.MoveTo(tempDBFile);
                    tempF = null;
                    FileInfo originF = new FileInfo(tempDBFile);
                    originF.MoveTo(m_strDBfile);
                    originF = null;
                    m_bClose = true;
                }
                catch
                {
                    m_bClose = false;
                    System.Threading.Thread.Sleep(300);
                }
                String strMsg = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 141);
                bkWorker.ReportProgress(0, strMsg);
            }


            // If the database file is gone after the wait, nothing is moved or deleted and no
            // failure is reported, so the completion handler still reopens the database.
            if (File.Exists(m_strDBfile))
            {
                int i = m_strDBfile.IndexOf(".db");
                String strName = m_strDBfile.Remove(i);
                try
                {
                    // The moved-aside name uses an underscore. For "C:\Proj\main.db" it is
                    // "C:\Proj\main_" plus the date digits plus ".db". If that name is taken, it
                    // becomes "...(1).db", then "...(2).db".
                    m_strTmpFile = strName + "_" + String.Format("{0:yyyyMMdd}", System.DateTime.Now);
                    String strTemp = m_strTmpFile + ".db";
                    int iNameVerify = 1;
                    while (File.Exists(strTemp))
                    {
                        strTemp = m_strTmpFile + "(" + iNameVerify.ToString() + ").db";
                        iNameVerify++;
                    }
                    m_strTmpFile = strTemp;
                    // If the move throws, -1 is reported and the picture files are not touched. An
                    // exception thrown by DeleteFolderFile outside its per-file try, such as from
                    // DirSize, also lands in this catch.
                    File.Move(m_strDBfile, m_strTmpFile);
                    bkWorker.ReportProgress(10);
                    DeleteFolderFile(m_strPicPath, bkWorker);
                }
                catch (Exception ex)
                {
                    bkWorker.ReportProgress(-1, ex.Message);
                    WSSystem.GetSystem().WriteLog("EmptyDBDlg", LOG_LEVEL.ERROR, ex.Message);
                }
            }
        }

        /// <summary>
        /// Goes back one page. From the backup selection it returns to the detail page. From the
        /// backup result it returns to the selection and clears m_bError so the next attempt starts
        /// without an earlier failure.
        /// </summary>
        private void PreBtn_Click(object sender, RoutedEventArgs e)
        {
            if (m_Status == EMPTY_DB_STATUS.Backup_Select)
            {
                CentergroupBox.Content = m_EmptyDBDetailGrid;
                m_Status = EMPTY_DB_STATUS.EmptyDB_Detail;
                PreBtn.Visibility = Visibility.Hidden;
            }
            else if (m_Status == EMPTY_DB_STATUS.Backup_Finish)
            {
                CentergroupBox.Content = m_BackupSelectGrid;
                m_Status = EMPTY_DB_STATUS.Backup_Select;
                PreBtn.Visibility = Visibility.Visible;
                PreBtn.IsEnabled = true;
                NextBtn.Visibility = Visibility.Visible;
                NextBtn.IsEnabled = true;

                m_bError = false;
            }
        }

        /// <summary>
        /// Moves the wizard forward according to m_Status. The detail page either starts emptying
        /// or opens the backup selection. The selection page starts the backup after its checks.
        /// The backup result page starts emptying.
        /// </summary>
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            if (m_Status == EMPTY_DB_STATUS.EmptyDB_Detail)
            {
                // An unchecked auto-backup box means emptying starts at once. A checked box leads
                // to the backup selection page.
                if (m_EmptyDBDetailGrid.checkBox.IsChecked != true)
                {
                    // The worker is created once and kept, so it stays non-null and blocks closing
                    // from here on.
                    if (m_EmptyWorker == null)
                    {
                        m_EmptyWorker = new BackgroundWorker();
                        m_EmptyWorker.WorkerReportsProgress = true;
                        m_EmptyWorker.WorkerSupportsCancellation = false;
                        m_EmptyWorker.DoWork += new DoWorkEventHandler(EmptyWorker_DoWork);
                        m_EmptyWorker.ProgressChanged += new ProgressChangedEventHandler(EmptyWorker_ProgressChanged);
                        m_EmptyWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(EmptyWorker_RunWorkerCompleted);
                    }
                    // CloseDB is called only while no worker has confirmed that the file is
                    // released. m_bCallClose remembers the call for EndBtn_Click.
                    if (!m_bClose)
                    {
                        if (WSSystem.GetSystem().GetDB() != null)
                        {
                            Guid dbUID = WSSystem.GetSystem().GetCurrProject().DBID;
                            WSSystem.GetSystem().GetDB().CloseDB(dbUID);
                            m_bCallClose = true;
                        }
                        else
                        {
                            WSSystem.GetSystem().WriteLog("EmptyDBDlg", LOG_LEVEL.WARNING, "GetDB() null");
                        }
                    }
                    //改存檔名
                    string strPath = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_MAIN_PATH);
                    // Probes the main folder by renaming it to a sibling name and back. If either
                    // move throws, a message naming the path is shown and this step stops on the
                    // same page, with the database already closed. For "D:\Proj\" the sibling is
                    // "D:\Proj" plus the date digits. Collision suffixes accumulate, giving
                    // "...(1)", then "...(1)(2)".
                    string strTmpPath = strPath;
                    if (strTmpPath.EndsWith("\\"))
                        strTmpPath = strTmpPath.TrimEnd('\\');

                    strTmpPath += String.Format("{0:yyyyMMdd}", System.DateTime.Now);
                    int iVerify = 1;
                    while (System.IO.Directory.Exists(strTmpPath))
                    {
                        strTmpPath = strTmpPath + "(" + iVerify.ToString() + ")";
                        iVerify++;
                    }

                    try
                    {
                        Directory.Move(strPath, strTmpPath);
                        Directory.Move(strTmpPath, strPath);
                    }
                    catch
                    {
                        String strMsg = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 99);
                        strMsg = String.Format(strMsg, strPath);
                        WSSystem.GetSystem().ShowMessageBox(strMsg, MessageBoxButton.OK, null, MessageBoxImage.Information);
                        return;
                    }

                    // All buttons are hidden while the worker runs. The completion handler makes
                    // End visible again.
                    m_ProgressGrid.InfoLabel.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 97);
                    CentergroupBox.Content = m_ProgressGrid;
                    m_strDataFolder = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_DATA);
                    m_strPicPath = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_PIC);
                    PreBtn.Visibility = Visibility.Hidden;
                    NextBtn.Visibility = Visibility.Hidden;
                    CancelBtn.Visibility = Visibility.Hidden;
                    EndBtn.Visibility = Visibility.Hidden;
                    if (m_EmptyWorker != null)
                        m_EmptyWorker.RunWorkerAsync();
                }
                else
                {
                    // The selection grid is built on first use, so a path the user typed is kept
                    // after going back and forward.
                    if (m_BackupSelectGrid == null)
                    {
                        m_BackupSelectGrid = new SelectFileGrid();
                        m_BackupSelectGrid.InfoLabel.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 50);
                        m_BackupSelectGrid.SelectType = SelectFileGrid.SELECT_TYPE.SELECT_FILE;
                        m_BackupSelectGrid.PathLabel.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 51);
                        m_BackupSelectGrid.BrowseBtn.Content = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 52);
                    }
                    CentergroupBox.Content = m_BackupSelectGrid;
                    m_Status = EMPTY_DB_STATUS.Backup_Select;
                    PreBtn.Visibility = Visibility.Visible;
                    NextBtn.Visibility = Visibility.Visible;
                    EndBtn.Visibility = Visibility.Hidden;
                    CancelBtn.Visibility = Visibility.Hidden;
                }
            }
            else if (m_Status == EMPTY_DB_STATUS.Backup_Finish)
            {
                // Reached after a backup finishes successfully or is cancelled, because the error
                // path disables Next. The database was already closed before that backup started,
                // so only the folder probe is repeated here before the emptying worker starts.
                string strPath = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_MAIN_PATH);
                string strTmpPath = strPath;
                if (strTmpPath.EndsWith("\\"))
                    strTmpPath = strTmpPath.TrimEnd('\\');

                strTmpPath += String.Format("{0:yyyyMMdd}", System.DateTime.Now);
                int iVerify = 1;
                while (System.IO.Directory.Exists(strTmpPath))
                {
                    strTmpPath = strTmpPath + "(" + iVerify.ToString() + ")";
                    iVerify++;
                }

                try
                {
                    Directory.Move(strPath, strTmpPath);
                    Directory.Move(strTmpPath, strPath);
                }
                catch
                {
                    String strMsg = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 99);
                    strMsg = String.Format(strMsg, strPath);
                    WSSystem.GetSystem().ShowMessageBox(strMsg, MessageBoxButton.OK, null, MessageBoxImage.Information);
                    return;
                }

                if (m_EmptyWorker == null)
                {
                    m_EmptyWorker = new BackgroundWorker();
                    m_EmptyWorker.WorkerReportsProgress = true;
                    m_EmptyWorker.WorkerSupportsCancellation = false;
                    m_EmptyWorker.DoWork += new DoWorkEventHandler(EmptyWorker_DoWork);
                    m_EmptyWorker.ProgressChanged += new ProgressChangedEventHandler(EmptyWorker_ProgressChanged);
                    m_EmptyWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(EmptyWorker_RunWorkerCompleted);
                }

                m_ProgressGrid.InfoLabel.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 97);
                CentergroupBox.Content = m_ProgressGrid;
                Guid uid = WSSystem.GetSystem().GetCurrProject().DBID;
                m_strDataFolder = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_DATA);
                m_strPicPath = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_PIC);
                PreBtn.Visibility = Visibility.Hidden;
                NextBtn.Visibility = Visibility.Hidden;
                CancelBtn.Visibility = Visibility.Hidden;
                EndBtn.Visibility = Visibility.Hidden;
                if (m_EmptyWorker != null)
                    m_EmptyWorker.RunWorkerAsync();
            }
            else if (m_Status == EMPTY_DB_STATUS.Backup_Select)
            {
                // The folder size is computed again on each attempt. A zero result is only logged,
                // and the checks below go on.
                String strPath = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_MAIN_PATH);
                DirectoryInfo rootpath = new System.IO.DirectoryInfo(strPath);
                m_size = DirSize(rootpath);
                rootpath = null;

                if (m_size == 0)
                {
                    WSSystem.GetSystem().WriteLog("DBBackupDlg", LOG_LEVEL.WARNING, "Get DB info error!");
                }

                // An empty path prompts the user to choose a file. A path that already exists is
                // refused. Any other path goes through the free space and write permission checks
                // before the backup starts.
                if (m_BackupSelectGrid.FiletextBox.Text.Length <= 0)
                {
                    String mgs_Select_File = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 58);
                    WSSystem.GetSystem().ShowMessageBox(mgs_Select_File, MessageBoxButton.OK, null, MessageBoxImage.Information);
                }
                else
                {
                    if (File.Exists(m_BackupSelectGrid.FiletextBox.Text))
                    {
                        String mgs_FileExist = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 88);
                        WSSystem.GetSystem().ShowMessageBox(mgs_FileExist, MessageBoxButton.OK, null, MessageBoxImage.Information);
                    }
                    else
                    {
                        // The target path goes into a DirectoryInfo only to get its drive root and
                        // full name.
                        System.IO.DirectoryInfo pathinfo = new System.IO.DirectoryInfo(m_BackupSelectGrid.FiletextBox.Text);

                        //Check the free space enough or not!
                        DriveInfo drive = null;
                        ulong free = GetDiskFreeSpace(pathinfo, out drive);
                        if (drive != null)
                        {
                            if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Removable)
                            {
                                // The check needs strictly more free bytes than the folder total.
                                // With 500 free bytes and a 500-byte folder, the backup is
                                // refused. The comparison uses the uncompressed size.
                                if (free <= m_size)
                                {
                                    String mgs_DiskSpaceNotEnough = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 56);
                                    String mgs_DiskSpaceNotEnough_Ext = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 57);
                                    String mgs = mgs_DiskSpaceNotEnough + "(" + pathinfo.Root?.ToString() + ")" + mgs_DiskSpaceNotEnough_Ext;
                                    WSSystem.GetSystem().ShowMessageBox(mgs, MessageBoxButton.OK, null, MessageBoxImage.Information);
                                    return;
                                }
                            }
                        }

                        // Only a SecurityException from the demand is handled: it shows a message,
                        // logs and stops the step.
                        FileIOPermission filepermission = new FileIOPermission(FileIOPermissionAccess.Write, pathinfo.FullName);
                        try
                        {
                            filepermission.Demand();
                        }
                        catch (SecurityException se)
                        {
                            String mgs_DenySecuriy = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 59);
                            WSSystem.GetSystem().ShowMessageBox(mgs_DenySecuriy, MessageBoxButton.OK, null, MessageBoxImage.Information);
                            WSSystem.GetSystem().WriteLog("EmptyDBDlg", LOG_LEVEL.ERROR, se.ToString());
                            return;
                        }
                        pathinfo = null;

                        Guid uid = WSSystem.GetSystem().GetCurrProject().DBID;
                        // The database is closed before the worker starts so that the worker's
                        // rename loop can succeed.
                        if (!m_bClose)
                        {
                            if (WSSystem.GetSystem().GetDB() != null)
                            {
                                WSSystem.GetSystem().GetDB().CloseDB(uid);
                                m_bCallClose = true;
                            }
                            else
                            {
                                WSSystem.GetSystem().WriteLog("EmptyDBDlg", LOG_LEVEL.WARNING, "GetDB() null");
                            }
                        }

                        // A fresh worker with cancellation enabled is made for each attempt. The
                        // progress grid's filesize and count are reset so the percentage starts
                        // from 0.
                        m_BackupWorker = new BackgroundWorker();
                        m_BackupWorker.WorkerReportsProgress = true;
                        m_BackupWorker.WorkerSupportsCancellation = true;
                        m_BackupWorker.DoWork += new DoWorkEventHandler(BackupWorker_DoWork);
                        m_BackupWorker.ProgressChanged += new ProgressChangedEventHandler(BackupWorker_ProgressChanged);
                        m_BackupWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackupWorker_RunWorkerCompleted);

                        if (m_BackupProgressGrid == null)
                        {
                            m_BackupProgressGrid = new ProgressGrid();
                        }

                        if (m_BackupResultGrid == null)
                        {
                            m_BackupResultGrid = new InformationGrid();
                        }

                        m_BackupProgressGrid.filesize = (long)m_size;
                        m_BackupProgressGrid.count = 0;
                        m_BackupProgressGrid.InfoLabel.Text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 62);
                        m_strBackupTarget = m_BackupSelectGrid.FiletextBox.Text;
                        CentergroupBox.Content = m_BackupProgressGrid;
                        m_BackupWorker.RunWorkerAsync();
                        PreBtn.Visibility = Visibility.Hidden;
                        NextBtn.Visibility = Visibility.Hidden;
                        EndBtn.Visibility = Visibility.Hidden;
                        // During the backup only Cancel stays visible, and CancelBtn_Click is what
                        // stops the work.
                        CancelBtn.Visibility = Visibility.Visible;
                    }
                }
            }
        }



        /// <summary>
        /// Copies in 4096-byte chunks until Read returns 0. It closes neither stream.
        /// </summary>
        private void CopyStream(System.IO.Stream source, System.IO.Stream target)
        {
            const int bufSize = 0x1000;
            byte[] buf = new byte[bufSize];
            int bytesRead = 0;
            while ((bytesRead = source.Read(buf, 0, bufSize)) > 0)
                target.Write(buf, 0, bytesRead);
        }

        /// <summary>
        /// Adds one file as a part of the zip package held in filestream. The package is opened
        /// over the same stream with OpenOrCreate for every file, so parts accumulate in one
        /// archive, and the using block writes it out on disposal. The method returns false after
        /// reporting -1 with a BKInfo, which stops CompressDir.
        /// </summary>
        private bool CompressFile(System.IO.FileStream filestream, System.IO.FileInfo fi, String szDestFile, BackgroundWorker bkWorker)
        {
            String strPath = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_MAIN_PATH);
            String szTemp = "";

            // The part name is made relative to the parent of the main folder. For a main path
            // "C:\Data\Proj\", trimming gives "C:\Data\Proj", the last backslash is at index 7,
            // Remove(8) gives "C:\Data\", and a file "C:\Data\Proj\a.xml" becomes "Proj\a.xml".
            // When the main path has no trailing backslash, szTemp stays empty and the full path
            // is used.
            if (strPath.EndsWith("\\"))
            {
                szTemp = strPath.TrimEnd('\\');
                if (!szTemp.EndsWith("\\"))
                {
                    int i = szTemp.LastIndexOf('\\');
                    szTemp = szTemp.Remove(i + 1);
                }
            }

            String szDir = fi.FullName.Substring(szTemp.Length);

            Uri partUriDocument = PackUriHelper.CreatePartUri(new Uri(szDir, UriKind.Relative));
            using (System.IO.Packaging.Package package = System.IO.Packaging.Package.Open(filestream, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite))
            {
                try
                {
                    System.IO.Packaging.PackagePart packagepart = null;

                    // The content type is chosen by a case-insensitive extension match: ".xml"
                    // maps to text/xml, ".jpg" and ".yxo" map to image/jpeg, and anything else
                    // maps to application/octet-stream. Every part uses Normal compression.
                    if (String.Compare(fi.Extension, ".xml", true) == 0)
                    {
                        packagepart = package.CreatePart(partUriDocument, "text/xml", System.IO.Packaging.CompressionOption.Normal);
                    }
                    else if (String.Compare(fi.Extension, ".jpg", true) == 0 || String.Compare(fi.Extension, ".yxo", true) == 0)
                    {
                        packagepart = package.CreatePart(partUriDocument, "image/jpeg", System.IO.Packaging.CompressionOption.Normal);
                    }
                    else
                    {
                        packagepart = package.CreatePart(partUriDocument, "application/octet-stream", System.IO.Packaging.CompressionOption.Normal);
                    }

                    // Any exception from the read demand, the file read or the copy is caught
                    // here. It is reported with the file name, kept in m_ErrorMsg for the
                    // completion handler, and makes the method return false.
                    FileIOPermission fp = new FileIOPermission(FileIOPermissionAccess.Read, fi.FullName);
                    try
                    {
                        fp.Demand();
                        if (packagepart != null)
                        {
                            using (System.IO.FileStream fileStreamItem = new System.IO.FileStream(fi.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                            {
                                CopyStream(fileStreamItem, packagepart.GetStream());
                                fileStreamItem.Close();
                                // count keeps growing across calls, so the percentage covers the
                                // whole folder. For example, if filesize is 2000 and count reaches
                                // 500, the report is 500 * 100 / 2000 = 25, with the file name
                                // shown as the label.
                                m_BackupProgressGrid.count = m_BackupProgressGrid.count + fi.Length;
                                Int32 percentage = (int)((m_BackupProgressGrid.count * 100) / m_BackupProgressGrid.filesize);
                                BKInfo info = new BKInfo();
                                info.szFile = fi.Name;
                                package.Flush();
                                filestream.Flush();
                                if (bkWorker != null)
                                    bkWorker.ReportProgress(percentage, info);
                                packagepart = null;
                            }
                        }
                        else
                        {
                            m_bError = true;
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        BKInfo info = new BKInfo();
                        info.szFile = fi.Name;
                        info.szMessage = ex.Message;
                        m_ErrorMsg = ex.Message;
                        if (bkWorker != null)
                            bkWorker.ReportProgress(-1, info);
                        return false;
                    }
                }
                catch (System.IO.IOException ex)
                {
                    BKInfo info = new BKInfo();
                    info.szFile = fi.Name;
                    info.szMessage = ex.Message;
                    if (bkWorker != null)
                        bkWorker.ReportProgress(-1, info);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the folder depth first, compressing subfolders before the files beside them.
        /// CancellationPending is checked before each entry, and the first false result stops the
        /// whole walk.
        /// </summary>
        private bool CompressDir(System.IO.FileStream filestream, DirectoryInfo dir, String szDestFile, BackgroundWorker bkWorker)
        {
            if (bkWorker != null)
            {
                if (bkWorker.CancellationPending)
                    return false;
            }

            DirectoryInfo[] dirs = dir.GetDirectories();
            foreach (DirectoryInfo subdir in dirs)
            {
                if (bkWorker != null)
                {
                    if (bkWorker.CancellationPending)
                        return false;
                }

                if (!CompressDir(filestream, subdir, szDestFile, bkWorker))
                    return false;
            }

            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                if (bkWorker != null)
                {
                    if (bkWorker.CancellationPending)
                        return false;
                }

                if (!CompressFile(filestream, file, szDestFile, bkWorker))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Picks among three outcomes. Cancel is checked first, then m_bError, and otherwise the
        /// backup succeeded. Progress reports posted by the worker are handled before this handler,
        /// so an m_bError set from a -1 report is already visible here.
        /// </summary>
        private void BackupWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (m_bCancel)
            {
                String mgs_Cancel = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 89);
                m_BackupResultGrid.InfoLabel.Text = mgs_Cancel;
                CentergroupBox.Content = m_BackupResultGrid;
                // A partly written target is deleted only when it did not exist before.
                // m_bFileExist is set only when the worker found the file already present and
                // wrote nothing to it.
                if (!m_bFileExist)
                {
                    if (File.Exists(m_strBackupTarget))
                    {
                        try
                        {
                            File.Delete(m_strBackupTarget);
                        }
                        catch (Exception ex)
                        {
                            WSSystem.GetSystem().WriteLog("DBRestoreDlg", LOG_LEVEL.ERROR, "Delete File:" + ex.Message);
                        }
                    }
                }
            }
            else
            {
                // On failure Next stays visible but disabled, so the user can only go back with
                // Pre to pick another target.
                if (m_bError)
                {
                    m_Status = EMPTY_DB_STATUS.Backup_Finish;
                    m_BackupResultGrid.InfoLabel.Text = m_ErrorMsg;
                    CentergroupBox.Content = m_BackupResultGrid;
                    PreBtn.Visibility = Visibility.Visible;
                    NextBtn.Visibility = Visibility.Visible;
                    NextBtn.IsEnabled = false;
                    CancelBtn.Visibility = Visibility.Hidden;
                    EndBtn.Visibility = Visibility.Hidden;

                    if (!m_bFileExist)
                    {
                        if (File.Exists(m_strBackupTarget))
                        {
                            try
                            {
                                File.Delete(m_strBackupTarget);
                            }
                            catch (Exception ex)
                            {
                                WSSystem.GetSystem().WriteLog("DBRestoreDlg", LOG_LEVEL.ERROR, "Delete File:" + ex.Message);
                            }
                        }
                    }


                    return;
                }
                else
                {
                    // On success the progress grid stays on screen, showing the success text
                    // followed by the target path.
                    String mgs_Success = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 70);
                    mgs_Success += m_BackupSelectGrid.FiletextBox.Text;
                    m_BackupProgressGrid.InfoLabel.Text = mgs_Success;
                }
            }

            // Success and cancel both end here. Next then leads to the Backup_Finish branch of
            // NextBtn_Click, which starts emptying.
            m_Status = EMPTY_DB_STATUS.Backup_Finish;
            PreBtn.Visibility = Visibility.Hidden;
            NextBtn.Visibility = Visibility.Visible;
            CancelBtn.Visibility = Visibility.Hidden;
            EndBtn.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Reopens the database at m_strDBfile. The password is looked up with the old DBID before
        /// the open. On success the project takes the new DBID from outUID. On failure the message
        /// is logged and shown in the backup result grid.
        /// </summary>
        private void OpenDB()
        {
            Guid dbUID = WSSystem.GetSystem().GetCurrProject().DBID;
            String strPass = WSSystem.GetSystem().GetDB().GetDBPassword(dbUID);
            Guid outUID;
            List<DBLabel> dbLabels = WSSystem.GetSystem().GetProduct().GetSupportDBLabelList();
            WSSystem.GetSystem().UpdateSpecCateName(ref dbLabels);
            WSResult Result = WSSystem.GetSystem().GetDB().OpenDB(m_strDBfile, dbLabels, true, out outUID, strPass);
            if (Result.Success)
                WSSystem.GetSystem().GetCurrProject().DBID = outUID;
            else
            {
                String mgs = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 86);
                WSSystem.GetSystem().WriteLog("DBBackupDlg", LOG_LEVEL.WARNING, mgs);
                m_BackupResultGrid.InfoLabel.Text = mgs;
                CentergroupBox.Content = m_BackupResultGrid;
            }
        }


        /// <summary>
        /// Every backup report carries a BKInfo. A negative value shows its message and sets
        /// m_bError. A value of 0 shows the message from the wait loop or cancel. Positive values
        /// show the file just added.
        /// </summary>
        private void BackupWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage < 0)
            {
                m_BackupResultGrid.InfoLabel.Text = ((BKInfo)e.UserState).szMessage;
                CentergroupBox.Content = m_BackupResultGrid;
                m_bError = true;
            }
            else
            {
                if (e.ProgressPercentage == 0)
                {
                    m_BackupProgressGrid.progressBar.Value = e.ProgressPercentage;
                    m_BackupProgressGrid.InfoLabel.Text = ((BKInfo)e.UserState).szMessage;
                }
                else
                {
                    m_BackupProgressGrid.progressBar.Value = e.ProgressPercentage;
                    m_BackupProgressGrid.InfoLabel.Text = ((BKInfo)e.UserState).szFile;
                }
            }
        }

        /// <summary>
        /// Waits until the database file is free, then writes the whole main folder into a new zip
        /// package at m_strBackupTarget. Failures reach the completion handler through m_bError and
        /// m_ErrorMsg. Cancellation reaches it through m_bCancel.
        /// </summary>
        private void BackupWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bkWorker = sender as BackgroundWorker;

            String dir = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_MAIN_PATH);
            System.IO.DirectoryInfo rootpath = new System.IO.DirectoryInfo(dir);

            Guid dbUID = WSSystem.GetSystem().GetCurrProject().DBID;

            // NextBtn_Click already refuses existing files, so this branch handles a file created
            // after that check. The file is left untouched, and the -1 report makes the completion
            // handler take the error path.
            if (File.Exists(m_strBackupTarget))
            {
                m_bFileExist = true;
                String mgs = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 79);
                String mgs_exist = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 88);

                BKInfo info = new BKInfo();
                info.szMessage = mgs + "(" + mgs_exist + ")"; ;
                bkWorker.ReportProgress(-1, info);
            }
            else
            {
                //改存檔名
                int i = m_strDBfile.IndexOf(".db");
                // The probe name is the same as in the emptying worker: the path up to the first
                // ".db", plus the date digits and ".db", with "(n)" appended on collisions.
                String tempDBFile = m_strDBfile.Remove(i) + String.Format("{0:yyyyMMdd}", System.DateTime.Now) + ".db";
                int iVerify = 1;
                while (File.Exists(tempDBFile))
                {
                    tempDBFile = m_strDBfile.Remove(i) + String.Format("{0:yyyyMMdd}", System.DateTime.Now) + "(" + iVerify.ToString() + ")";
                    iVerify++;
                }

                // Polls every 200 ms, and each failed rename waits another 300 ms. m_bCancel is
                // checked on every pass, so a cancel returns before the target file is created.
                while (!m_bClose)
                {
                    System.Threading.Thread.Sleep(200);
                    if (m_bCancel)
                    {
                        BKInfo info = new BKInfo();
                        bkWorker.ReportProgress(0, info);
                        return;
                    }
                    try
                    {
                        FileInfo tempF = new FileInfo(m_strDBfile);
                        tempF.MoveTo(tempDBFile);
                        FileInfo originF = new FileInfo(tempDBFile);
                        originF.MoveTo(m_strDBfile);
                        tempF = null;
                        originF = null;

                        m_bClose = true;
                    }
                    catch
                    {
                        m_bClose = false;
                        System.Threading.Thread.Sleep(300);
                    }

                    String mgs = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 141);
                    BKInfo info1 = new BKInfo();
                    info1.szMessage = mgs;
                    bkWorker.ReportProgress(0, info1);
                }
                
                // FileMode.Create makes a new, empty target. CompressDir's result is not used
                // here, because failures and cancels are already recorded in the shared flags. An
                // exception from DirectoryInfo or the stream sets both error fields and is logged.
                try
                {
                    using (System.IO.FileStream filestream = new System.IO.FileStream(
                        m_strBackupTarget, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite))
                    {
                        CompressDir(filestream, rootpath, m_strBackupTarget, bkWorker);
                        filestream.Flush(true);
                    }
                }
                catch (Exception ex)
                {
                    m_bError = true;
                    WSSystem.GetSystem().WriteLog("DBBackupDlg", LOG_LEVEL.WARNING, "Bakup DB error:" + ex.Message);
                    m_ErrorMsg = ex.Message;
                }
                rootpath = null;
            }
        }

        /// <summary>
        /// m_EmptyWorker is cleared first so the Closing handler lets the window close. After that,
        /// if this dialog closed the database, the project command runs with false. Any exception
        /// in this handler is ignored.
        /// </summary>
        private void EndBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_EmptyWorker = null;
                Close();

                if (m_bCallClose)
                    WSSystem.GetSystem().GetCommand().RunCommandProjectOperate(false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// m_bCancel is read by the backup wait loop and the completion handler, and CancelAsync
        /// raises the CancellationPending that CompressDir checks. The Cancel button is visible
        /// only while a backup runs.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            m_bCancel = true;
            if (m_BackupWorker != null)
                m_BackupWorker.CancelAsync();
        }
    }
}
