/*
 * Copies a whole folder tree from a source folder to a destination folder on a BackgroundWorker,
 * while a modal window shows progress by bytes copied. Start stores the two paths and blocks in
 * ShowDialog. Loaded then checks the paths, creates the destination if needed and starts the
 * worker. DoWork sizes the source, compares it with the destination drive's free space and copies
 * recursively, and RunWorkerCompleted closes the window, after which Start returns m_RetStatus.
 * Both the UI thread and the worker write that status, and DoWork goes ahead only while it still
 * holds DBCopy_Success.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Controls;

namespace WSBSystem
{
    /// <summary>
    /// DBCopyDlg.xaml 的交互逻辑
    /// </summary>
    public partial class DBCopyDlg : Window
    {
        private string              m_szSourceDir = "";
        private string              m_szDestDir = "";
        private  bool                m_bFinish = false;
        private BackgroundWorker     m_CopyWorker;
        /// <summary>
        /// Byte total of the source tree from DirSize, and the bytes copied so far; CopyFile turns
        /// their ratio into a percentage.
        /// </summary>
        private ulong               m_uTotalSize = 0;
        private ulong               m_uCopySize = 0;

        private DBCopy_Status   m_RetStatus;

        public DBCopyDlg()
        {

            InitializeComponent();
            m_CopyWorker = new BackgroundWorker();
            m_CopyWorker.WorkerReportsProgress = true;

            m_CopyWorker.DoWork += m_CopyWorker_DoWork;
            m_CopyWorker.ProgressChanged += m_CopyWorker_ProgressChanged;
            m_CopyWorker.RunWorkerCompleted += m_CopyWorker_RunWorkerCompleted;

            Loaded += DBCopyDlg_Loaded;
            Closed += DBCopyDlg_Closed;
        }

        private void DBCopyDlg_Closed(object sender, EventArgs e)
        {
            theProgress.Value = 0 ;
        }
        
        private void DBCopyDlg_Loaded(object sender, RoutedEventArgs e)
        {
            string strTitle = WSSystem.GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_DB_FMTCONV);
            Title = strTitle;

            string strStep = WSSystem.GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_DB_STEP);
            StepLabel.Content = strStep + ": 1";

            m_bFinish = false;
            m_RetStatus = DBCopy_Status.DBCopy_Success;

            // Missing paths end the dialog at once. Close is queued on the dispatcher rather than
            // called inside Loaded, and the worker never starts, so Start returns
            // DBCopy_Input_Info_Error.
            if(string.IsNullOrEmpty(m_szSourceDir) || string.IsNullOrEmpty(m_szDestDir) )
            {
                m_RetStatus = DBCopy_Status.DBCopy_Input_Info_Error;
                Dispatcher.BeginInvoke(new Action(Close));
                return;
            }

            // A missing source does not return here. The destination is still created and the
            // worker started, but DoWork sees the failed status and exits, and the completion
            // handler closes the window.
            if(!Directory.Exists(m_szSourceDir))
            {
                m_RetStatus = DBCopy_Status.DBCopy_Source_Folder_Not_Exist;
            }

            if (!Directory.Exists(m_szDestDir))
            {
                try
                {
                    DirectoryInfo info = Directory.CreateDirectory(m_szDestDir);
                }
                catch (System.Exception ex)
                {
                    // A failed create is shown and logged. The worker still starts, but it exits
                    // at once because the status is no longer success.
                    WSSystem.GetSystem().ShowMessageBox(ex.Message, MessageBoxButton.OK, null, MessageBoxImage.Exclamation);
                    WSSystem.GetSystem().WriteLog("DBCopyDlg", WSBUtility.LOG_LEVEL.ERROR, ex.Message);
                    m_RetStatus = DBCopy_Status.DBCopy_CreateFolder_Error;
                }
            }

            m_CopyWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Both paths must be stored before ShowDialog, because the Loaded handler reads them.
        /// ShowDialog blocks until the window closes, so this returns the status left by Loaded,
        /// DoWork or the completion handler.
        /// </summary>
        public DBCopy_Status Start(string szSourceDir, string szDestDir)
        {
            m_szDestDir = szDestDir;
            m_szSourceDir = szSourceDir;

            this.ShowDialog();
            
            return m_RetStatus;
        }

        private void m_CopyWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error is set only when an exception escapes DoWork, for example DirSize failing on
            // an unreadable folder. Copy failures are caught in CopyDir and CopyFile and come back
            // as a status instead. On every path the bar goes to 100 before the window closes.
            if (e.Error != null)
            {
                WSSystem.GetSystem().WriteLog("DBCopyDlg", WSBUtility.LOG_LEVEL.ERROR, e.Error.Message);
                m_RetStatus = DBCopy_Status.DBCopy_Copy_Error;
            }
            theProgress.Value = 100;
            Close();
        }

        void m_CopyWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this on the UI thread that started it, so the bar can be set
            // directly.
            theProgress.Value = e.ProgressPercentage;
        }


        /// <summary>
        /// Finds the fixed or removable drive whose root matches the folder's root, ignoring case,
        /// and returns its free bytes if its format is one of those listed. It returns 0 for any
        /// other format, for an exception while reading the drive, and when no drive matches.
        /// DeviceInfo is set whenever a drive matched, so DoWork can tell the no-match case apart.
        /// Example: D:\Data\DB has root D:\ and matches drive D.
        /// </summary>
        private ulong GetDiskFreeSpace(DirectoryInfo FolderDir, out DriveInfo DeviceInfo)
        {
            DeviceInfo = null;
            DriveInfo[] driveInfos = DriveInfo.GetDrives();
            foreach (DriveInfo item in driveInfos)
            {
                if (item.DriveType == DriveType.Fixed || item.DriveType == DriveType.Removable)
                {
                    if (item.RootDirectory.ToString().ToUpper() == FolderDir.Root.ToString().ToUpper())
                    {
                        try
                        {
                            DeviceInfo = item;
                            if (item.DriveFormat == "NTFS" || item.DriveFormat == "FAT16" || item.DriveFormat == "FAT32" || item.DriveFormat == "FAT" || item.DriveFormat == "exFAT" || item.DriveFormat == "ReFS")
                            {
                                
                                return (ulong)item.TotalFreeSpace;
                            }
                            else
                            {
                                return 0;
                            }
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

        private ulong DirSize(DirectoryInfo d)
        {
            // Adds up file lengths recursively. There is no catch, so an access error propagates
            // out of DoWork.
            ulong uSize = 0;
            // Add file sizes.
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {
                uSize += (ulong)fi.Length;
            }
            // Add subdirectory sizes.
            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                uSize += DirSize(di);
            }
            return (uSize);
        }

        // Copies all files and folders from source directory to dest directory
        private bool CopyDir(DirectoryInfo SourceDir, DirectoryInfo Destdir)
        {
            // Recurses depth-first, copying subfolders before the files of the current folder. It
            // stops at the first failure and leaves whatever was already copied in place.
            if (!Directory.Exists(Destdir.FullName))
            {
                try
                {
                    Directory.CreateDirectory(Destdir.FullName);
                }
                catch (Exception err)
                {
                    WSSystem.GetSystem().ShowMessageBox(err.Message, MessageBoxButton.OK, null, MessageBoxImage.Exclamation);
                    return false;
                }
            }


            // Copy everything under source folder
            string DestFolder = "";
            DestFolder = Destdir.FullName;
            // Dropping a trailing backslash keeps the join below from doubling it: the root D:\
            // becomes D:, and its child folder Sub becomes D:\Sub.
            if (DestFolder.EndsWith("\\"))
                DestFolder = DestFolder.TrimEnd(new char[] { '\\' });

            // Copy Folders
            DirectoryInfo[] Dirlist = SourceDir.GetDirectories();
            DirectoryInfo TempDir = null;


            foreach (DirectoryInfo Di in Dirlist)
            {
                TempDir = new DirectoryInfo(DestFolder + "\\" + Di.Name);
                Boolean bRet = CopyDir(Di, TempDir);
                if (!bRet)
                {
                    return false;
                }
            }

            // Copy Files
            FileInfo[] FileList = SourceDir.GetFiles();
            FileInfo TempFi = null;


            foreach (FileInfo Fi in FileList)
            {
                TempFi = new FileInfo(DestFolder + "\\" + Fi.Name);

                Boolean bRet = CopyFile(Fi, TempFi);
                if (!bRet)
                {
                    return false;
                }
            }
            return true;
        }

        // Copy file
        private bool CopyFile(FileInfo SourceFileInfo, FileInfo DestFileInfo)
        {
            try
            {
                File.Copy(SourceFileInfo.FullName, DestFileInfo.FullName, true); //Set false if you want to set fail if file already exist.
                m_uCopySize += (ulong)SourceFileInfo.Length;
                // Percent of bytes done after each file: 3,000 of 12,000 bytes gives 25. An empty
                // source tree has a total of 0 and reports 100, which avoids dividing by zero.
                int progress = m_uTotalSize > 0 ? (int)((m_uCopySize * 100) / m_uTotalSize) : 100;
                m_CopyWorker.ReportProgress(progress);
                return true;
            }
            catch (Exception err)
            {
                WSSystem.GetSystem().ShowMessageBox(err.Message, MessageBoxButton.OK, null, MessageBoxImage.Exclamation);
                return false;
            }
        }

        void m_CopyWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Loaded has already recorded a failure, so nothing is sized or copied.
            if (m_RetStatus != DBCopy_Status.DBCopy_Success)
            {
                return;
            }
            DirectoryInfo SourceInfo = new DirectoryInfo(m_szSourceDir);
            DirectoryInfo DestInfo = new DirectoryInfo(m_szDestDir);

            DriveInfo device = null;
            m_uTotalSize = DirSize(SourceInfo);
            ulong uDestFreeDisk = GetDiskFreeSpace(DestInfo, out device);
            // If no drive matched, the free-space check is skipped and the copy goes ahead.
            if (device != null)
            {
                if (device.DriveType == DriveType.Fixed || device.DriveType == DriveType.Removable)
                {
                    // The >= test also refuses a source whose size equals the free space. A
                    // matched drive with an unlisted format reports 0 free, so every copy to it is
                    // refused, even of an empty source.
                    if (m_uTotalSize >= uDestFreeDisk)
                    {
                        string strText = WSSystem.GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.PP_NO_FREE_DISK);
                        WSSystem.GetSystem().ShowMessageBox(strText, MessageBoxButton.OK, null, MessageBoxImage.Exclamation);
                        m_RetStatus = DBCopy_Status.DBCopy_Disk_Memory_Not_Enough;
                        return;
                    }
                }
            }


            bool bCopySuccess = CopyDir(SourceInfo, DestInfo);
            if (!bCopySuccess)
            {
                m_RetStatus = DBCopy_Status.DBCopy_Copy_Error;
            }
        }
    }
}
