/*
 * Exports a list of cards into a single zip archive on a worker thread while the dialog shows
 * progress. When the window loads it starts a BackgroundWorker whose DoWork stages each card's
 * front and back images and a generated vCard 3.0 file in a dated folder under the project's temp
 * folder, then zips the staged files and deletes that folder. WriteaCard builds each contact line
 * by line, using the writer and charset name that DoWork stores in shared fields just before each
 * call. Percentages flow back to the progress bar, and on completion the archive path goes to the
 * Finish callback before the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Ionic.Zip;
using WCSQLDB;
using MiriVio;
using WSBUtility;

using System.Drawing.Imaging;
using System.ComponentModel;
using System.IO.Packaging;
using System.Security.Permissions;
using System.Text;

namespace WSBSystem
{
    public partial class CardToZIPFileDlg : Window
    {
        /// <summary>
        /// Keeps the card list by reference and defers all work to the Loaded handler, so nothing
        /// is written until the window is shown; bAnsi true selects the system default code page
        /// for the .vcf files, false selects UTF-8.
        /// </summary>
        public CardToZIPFileDlg(List<WSCard> vCard, bool bAnsi = true)
        {
            InitializeComponent();

            m_szDestFile = "";
            m_vSourceFile = vCard;
            // Work starts from Loaded, not here, so it begins only once the window is visible and
            // its progress and completion events can update the controls.
            Loaded += CardToZIPFileDlg_Loaded;

            m_bAnsi = bAnsi;
        }

        /// <summary>
        /// Cards to export, in order; the 1-based position of each card in this list prefixes every
        /// file staged for it.
        /// </summary>
        private List<WSCard> m_vSourceFile = null;
        /// <summary>
        /// Full path of the archive; set at the start of DoWork and passed to Finish, while an
        /// empty value or a DoWork error at completion triggers the failure message.
        /// </summary>
        private string m_szDestFile = "";
        /// <summary>
        /// Staging folder path with a trailing backslash, the same folder DoWork deletes after
        /// zipping.
        /// </summary>
        private string m_folder = "";
        /// <summary>
        /// Sum of the lengths of all staged files and the denominator of every progress percentage;
        /// it must be nonzero before a percentage is computed.
        /// </summary>
        private long m_filesize = 0;
        /// <summary>
        /// Running byte total of files already added, the numerator for progress; for staged files
        /// of 200, 300 and 500 bytes, m_filesize is 1000 and the reported values are 20, 50 and
        /// 100.
        /// </summary>
        private long m_zipsize = 0;
        /// <summary>
        /// Set together with m_Error by CompressFile on failure; GetLastError returns the message
        /// only while this flag is true.
        /// </summary>
        private bool m_bError = false;
        private string m_Error = "";
        /// <summary>
        /// Created in the Loaded handler; DoWork and the compress helpers report progress and read
        /// cancellation through it.
        /// </summary>
        private BackgroundWorker m_bkWorker = null;

        /// <summary>
        /// Callback signature that receives the full path of the written archive.
        /// </summary>
        public delegate void FinishDelegate(
            string szDestFile);
        /// <summary>
        /// Invoked on the UI thread from RunWorkerCompleted just before the dialog closes; if it is
        /// left null the path is simply not reported.
        /// </summary>
        public FinishDelegate Finish = null;

        /// <summary>
        /// Returns the last recorded failure message, or an empty string whenever the failure flag
        /// is not set, so a leftover m_Error is hidden once the flag is cleared.
        /// </summary>
        public string GetLastError()
        {
            if (m_bError == true)
            {
                return m_Error;
            }
            return "";
        }

        /// <summary>
        /// Sets a localized title and caption from the system string table, fixes the bar to the 0
        /// to 100 range that matches the percentages reported later, then builds and starts the
        /// worker.
        /// </summary>
        private void CardToZIPFileDlg_Loaded(object sender, RoutedEventArgs e)
        {
            Title = WSSystem.GetSystem().GetUIString("WSYSTEM.MLG",
                (int)WSSTRINGID.WSSTRID_ARCHIVING);
            theAction.Text = WSSystem.GetSystem().GetUIString("WSYSTEM.MLG",
                (int)WSSTRINGID.WSSTRID_COMPRESSCARD);

            // ReportProgress values are percentages, so the range is 0 to 100; the -1 reported on
            // failure is coerced up to the Minimum of 0.
            theProgress.Maximum = 100;
            theProgress.Minimum = 0;


            m_bkWorker = new BackgroundWorker();
            // Cancellation is enabled so CompressDir and CompressFile can stop between entries
            // once CancellationPending is set.
            m_bkWorker.WorkerSupportsCancellation = true;
            m_bkWorker.WorkerReportsProgress = true;
            m_bkWorker.ProgressChanged += m_bkWorker_ProgressChanged;
            m_bkWorker.RunWorkerCompleted += m_bkWorker_RunWorkerCompleted;
            m_bkWorker.DoWork += m_bkWorker_DoWork;
            // Returns at once; DoWork runs on a thread-pool thread while ProgressChanged and
            // RunWorkerCompleted run back on the UI thread.
            m_bkWorker.RunWorkerAsync();

            m_bError = false;
            m_Error = "";
            m_filesize = 0;
            m_zipsize = 0;
        }

        // Return a valid filename without any directory
        private string MakeFilenameValid(string filename)
        {
            // Trailing dots are stripped before the length checks, so a name made only of dots,
            // such as "...", becomes empty and throws ArgumentException; the 245-character limit
            // applies to the trimmed name.
            if (filename == null) throw new ArgumentNullException();

            // If the filename ends with dots then remove them
            if (filename.EndsWith("."))
                filename = System.Text.RegularExpressions.Regex.Replace(filename, @"\.+$", "");

            if (filename.Length == 0) throw new ArgumentException();
            if (filename.Length > 245) throw new PathTooLongException();

            // Every character Windows forbids in a file name, such as '/', ':' or '?', becomes
            // '_', so "A/B:C" yields "A_B_C"; the length is unchanged by this step.
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                filename = filename.Replace(c, '_');
            }
            return filename;
        }

        /// <summary>
        /// Runs on the worker thread: stages every card's files into a dated folder, then zips them
        /// and removes the folder. An exception thrown while staging, for example from File.Copy or
        /// MakeFilenameValid, ends the loop and is handed to RunWorkerCompleted after m_szDestFile
        /// has already been set.
        /// </summary>
        private void m_bkWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string db_path = "";

            //Generate the files for all card
            //Create Temp directory
            db_path = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_TEMP);
            // The folder name is the current date in yyyyMMdd form plus a fixed suffix, appended
            // directly to the project temp path, so every export on the same day shares one folder
            // and one archive name.
            db_path += DateTime.Now.ToString("yyyyMMdd") + @"_WorldCard_contacts";
            // The archive sits beside the staging folder with the same base name; it is assigned
            // before any staging, so RunWorkerCompleted sees a non-empty path once this line has
            // run.
            m_szDestFile = db_path + @".zip";
            // The trailing backslash lets the file names below be appended to db_path directly.
            db_path += @"\";
            // Succeeds when the folder already exists, and the copies below overwrite, so a second
            // export on the same day reuses the folder.
            Directory.CreateDirectory(db_path);
            m_folder = db_path;
            {
                List<string> szFiles = new List<string>();
                // 1-based card counter prefixed to every staged name, so two cards with the same
                // name stay distinct, such as "1_X.vcf" and "2_X.vcf".
                int i = 1;
                foreach (WSCard pCard in m_vSourceFile)
                {
                    // Reused in turn for this card's front image, back image and vCard paths.
                    string szPath2 = "";
                    //Add pic
                    if (!String.IsNullOrEmpty(pCard.Front_Pic))
                    {
                        // A missing source image is skipped without notice; the card still gets
                        // its .vcf file.
                        if (File.Exists(pCard.Front_Pic) == true)
                        {
                            // The front copy is named "<i>_F_<FrontName>.jpg", or uses the
                            // localized card string when FrontName is empty; the .jpg extension is
                            // fixed whatever the source format.
                            if (!String.IsNullOrEmpty(pCard.FrontName))
                                szPath2 = db_path + i.ToString() + "_F_" + pCard.FrontName + ".jpg";
                            else
                                szPath2 = db_path + i.ToString() + "_F_" +
                                    WSSystem.GetSystem().GetUIString("WSYSTEM.MLG",
                                        (int)WSSTRINGID.WSSTRID_CARD) + ".jpg";

                            // Overwrite is true so a file left with the same name by an earlier
                            // run does not throw.
                            File.Copy(pCard.Front_Pic, szPath2, true);
                            // Only files confirmed on disk are listed for zipping and counted in
                            // m_filesize, keeping the denominator equal to the bytes that will be
                            // added later.
                            if (File.Exists(szPath2))
                            {
                                szFiles.Add(szPath2);
                                FileInfo fi = new FileInfo(szPath2);
                                if (fi != null)
                                {
                                    m_filesize += fi.Length;
                                }
                            }
                        }
                    }
                    // The back image follows the same rules with a "_B_" marker, so the front and
                    // back of card 3 become "3_F_…" and "3_B_…".
                    if (!String.IsNullOrEmpty(pCard.Back_Pic))
                    {
                        if (File.Exists(pCard.Back_Pic) == true)
                        {
                            if (!String.IsNullOrEmpty(pCard.BackName))
                                szPath2 = db_path + i.ToString() + "_B_" + pCard.BackName + ".jpg";
                            else
                                szPath2 = db_path + i.ToString() + "_B_" +
                                    WSSystem.GetSystem().GetUIString("WSYSTEM.MLG",
                                        (int)WSSTRINGID.WSSTRID_CARD) + ".jpg";

                            File.Copy(pCard.Back_Pic, szPath2, true);
                            if (File.Exists(szPath2))
                            {
                                szFiles.Add(szPath2);
                                FileInfo fi = new FileInfo(szPath2);
                                if (fi != null)
                                {
                                    m_filesize += fi.Length;
                                }
                            }
                        }
                    }

                    //Add vcf file
                    if (pCard.Name.Count > 0)
                    {
                        
                        // Only the first name entry is used; an empty or all-dot name throws here
                        // and stops the export of the remaining cards.
                        string szFileName = MakeFilenameValid(pCard.Name[0].Name);

                        szPath2 = db_path + i.ToString() + "_" + szFileName + @".vcf";
                    }
                    else
                        szPath2 = db_path + i.ToString() + "_" + WSSystem.GetSystem().GetUIString("WSYSTEM.MLG",
                                    (int)WSSTRINGID.WSSTRID_CARD) + @".vcf";
                    // Stores the writer and the encoding's BodyName in fields so WriteaCard can
                    // put that name in every CHARSET parameter; with UTF-8 the name is "utf-8",
                    // and Encoding.UTF8 makes the writer emit a byte-order mark at the start of
                    // the file.
                    if (m_bAnsi)
                    {
                        writeFile = new StreamWriter(szPath2, false, Encoding.Default);
                        m_strEncoding = System.Text.Encoding.Default.BodyName;
                    }
                    else {
                        writeFile = new StreamWriter(szPath2, false, Encoding.UTF8);
                        m_strEncoding = System.Text.Encoding.UTF8.BodyName;
                    }
                        
                    // WriteaCard catches its own exceptions, so a card that fails part way still
                    // leaves a partial .vcf that is flushed, closed and listed below.
                    new CardToVCard() { m_strEncoding = m_strEncoding }.WriteaCard(ref writeFile, pCard);
                    writeFile.Flush();
                    // Closing releases the file handle so the zip step can read the file.
                    writeFile.Close();
                    if (File.Exists(szPath2))
                    {
                        szFiles.Add(szPath2);
                        FileInfo fi = new FileInfo(szPath2);
                        if (fi != null)
                        {
                            m_filesize += fi.Length;
                        }
                    }
                    // Advances once per card whether or not any file was staged, so numbering
                    // always matches list position.
                    i++;
                }//end for

                // Zipping and folder removal happen only when at least one file was staged, which
                // also keeps the progress division from running over an empty list.
                if (szFiles.Count > 0)
                {
                    try
                    {
                        // The output stream is created first and outlives the ZipFile, because
                        // using blocks dispose in reverse order; FileMode.Create truncates an
                        // archive left by an earlier export on the same day.
                        using (FileStream fs_OutputFileStream =
                            new FileStream(m_szDestFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                        using (ZipFile zip = new ZipFile())
                        {
                            // Forces entry names to be stored as UTF-8 so localized card names
                            // keep their characters regardless of the system code page.
                            zip.AlternateEncodingUsage = ZipOption.Always;
                            zip.AlternateEncoding = System.Text.Encoding.UTF8;
                            m_zipsize = 0;
                            foreach (string szPath in szFiles)
                            {
                                FileInfo fi = new FileInfo(szPath);
                                // The empty directory argument places each entry at the archive
                                // root; AddFile only registers the file, whose bytes are read
                                // later by Save.
                                zip.AddFile(szPath, "");
                                m_zipsize += fi.Length;
                                // Progress counts files registered rather than bytes compressed,
                                // so it reaches 100 before Save runs; multiplying in long before
                                // dividing keeps small ratios from truncating to zero.
                                int i2 = (int)((m_zipsize * 100) / m_filesize);
                                m_bkWorker.ReportProgress(i2);
                            }

                            // Reads every staged file and writes the compressed archive to the
                            // stream; this must finish before the staging folder is deleted below.
                            zip.Save(fs_OutputFileStream);
                        }
                    }
                    catch (System.Exception exp)
                    {
                        // A failure while zipping clears the archive path, so completion shows the
                        // failure message; execution continues to the folder removal.
                        Console.Write(exp.Message);
                        m_szDestFile = "";
                    }
                    //Remove Temp directory
                    try
                    {
                        // Recursive delete of the staging folder and every copy in it, run only
                        // after Save because Save reads the staged files.
                        Directory.Delete(db_path, true);
                    }
                    catch (System.Exception exp)
                    {
                        Console.Write(exp.Message);
                    }
                }//end if
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends for any reason. A non-empty m_szDestFile with no
        /// error from DoWork sends the path to Finish; otherwise the localized compression-failed
        /// message shows; the dialog closes in both cases.
        /// </summary>
        private void m_bkWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null && String.IsNullOrEmpty(m_szDestFile) == false)
            {
                if (Finish != null)
                    Finish(m_szDestFile);
            }
            else
            {
                GetSystem().ShowMessageBox(
                    GetSystem().GetUIString("WSYSTEM.MLG",
                        (int)WSSTRINGID.WSSTRID_COMPRESSFAILED),
                    MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
            }

            // Close comes last, so Finish runs while the dialog is still open.
            Close();
        }

        /// <summary>
        /// Runs on the UI thread; each percentage from ReportProgress maps directly onto the 0 to
        /// 100 bar.
        /// </summary>
        private void m_bkWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            theProgress.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Feeds a directory tree to CompressFile depth-first, checking CancellationPending before
        /// each step. A cancel or any false from a child returns false at once and propagates to
        /// the top call, leaving later entries unprocessed; a null bkWorker disables the
        /// cancellation checks.
        /// </summary>
        private bool CompressDir(
            FileStream filestream,
            DirectoryInfo dir,
            string szDestFile,
            BackgroundWorker bkWorker)
        {
            if (bkWorker != null)
            {
                if (bkWorker.CancellationPending == true)
                    return false;
            }
            // Subdirectories are recursed before this directory's own files, so the deepest files
            // are written first.
            DirectoryInfo[] dirs = dir.GetDirectories();
            foreach (DirectoryInfo d1 in dirs)
            {
                if (bkWorker != null)
                {
                    if (bkWorker.CancellationPending == true)
                        return false;
                }
                if (CompressDir(filestream, d1, szDestFile, bkWorker) == false)
                    return false;
            }
            // Files follow the order GetFiles returns, and each becomes one package part through
            // CompressFile.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo fi in files)
            {
                if (bkWorker != null)
                {
                    if (bkWorker.CancellationPending == true)
                        return false;
                }
                if (CompressFile(filestream, fi, szDestFile, bkWorker) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds one file as a part of an Open Packaging Conventions package on the shared stream,
        /// choosing the content type from the extension, and adds its length to m_zipsize for
        /// progress. Failures set m_bError and m_Error, report -1 and return false.
        /// </summary>
        private bool CompressFile(
            FileStream filestream,
            FileInfo fi,
            string szDestFile,
            BackgroundWorker bkWorker)
        {

            // Only the bare file name is used, so the part sits at the package root whatever
            // folder the file came from.
            string path = fi.Name;
            // CreatePartUri turns the relative name into an absolute part URI, so "a.jpg" becomes
            // "/a.jpg".
            Uri partUriDocument = PackUriHelper.CreatePartUri(new Uri(path, UriKind.RelativeOrAbsolute));
            // The package is opened over the caller's stream for this one file, and disposing it
            // at the end saves its changes to that stream.
            using (Package package = Package.Open(filestream, FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                try
                {
                    System.IO.Packaging.PackagePart pp = null;
                    // The comparisons ignore case, so ".JPG" matches ".jpg"; .jpg and .yxo are
                    // both marked image/jpeg, and every other type falls back to
                    // application/octet-stream.
                    if (string.Compare(fi.Extension, ".xml", true) == 0)
                    {
                        pp = package.CreatePart(partUriDocument, @"text/xml", CompressionOption.Normal);
                    }
                    else if (string.Compare(fi.Extension, ".jpg", true) == 0 ||
                             string.Compare(fi.Extension, ".yxo", true) == 0)
                    {
                        pp = package.CreatePart(partUriDocument, @"image/jpeg", CompressionOption.Normal);
                    }
                    else
                    {
                        pp = package.CreatePart(partUriDocument, @"application/octet-stream", CompressionOption.Normal);
                    }

                    // Code access security demand for read access to this one file; a denial
                    // throws and is handled below as a failure.
                    FileIOPermission filepermission = new FileIOPermission(FileIOPermissionAccess.Read, fi.FullName);

                    try
                    {
                        filepermission.Demand();
                        if (pp != null)
                        {
                            using (FileStream source = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read))
                            {
                                // Copies through CopyStream in 4096-byte chunks into the part's
                                // stream.
                                CopyStream(source, pp.GetStream());
                                source.Close();
                                m_zipsize += fi.Length;
                                // Same formula as DoWork: bytes added so far times 100 over the
                                // total, computed in long before the cast to int.
                                int i = (int)((m_zipsize * 100) / m_filesize);
                                package.Flush();
                                // Both flushes push the part data to the underlying file before
                                // progress is reported.
                                filestream.Flush();
                                if (bkWorker != null)
                                    bkWorker.ReportProgress(i);
                                pp = null;
                            }
                        }
                        else
                        {
                            // Marked as a failure without a message, so GetLastError returns an
                            // empty string in this case.
                            m_bError = true;
                            return false;
                        }
                    }
                    catch (System.Exception exp)
                    {
                        // Any exception while demanding permission or copying records the message,
                        // reports -1 so the bar drops to its minimum, and ends the caller's
                        // traversal through the false return.
                        m_bError = true;
                        m_Error = exp.Message;
                        if (bkWorker != null)
                            bkWorker.ReportProgress(-1);
                        return false;
                    }
                }
                catch (System.IO.IOException exp)
                {
                    // IOExceptions raised while creating the part are handled the same way as copy
                    // failures.
                    m_bError = true;
                    m_Error = exp.Message;
                    if (bkWorker != null)
                        bkWorker.ReportProgress(-1);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies until Read returns 0, writing only the bytes actually read in each pass, so a
        /// final partial chunk of 1000 bytes is written as 1000, not 4096; neither stream is closed
        /// here.
        /// </summary>
        private void CopyStream(Stream source, Stream target)
        {
            byte[] buf = new byte[4096];
            int num = 0;
            while ((num = source.Read(buf, 0, 4096)) > 0)
                target.Write(buf, 0, num);
        }

        /// <summary>
        /// Shorthand for the shared system object used for strings, messages and logging.
        /// </summary>
        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// Shared between DoWork and WriteaCard; DoWork opens and closes a new writer for each
        /// card.
        /// </summary>
        private TextWriter writeFile = null;
        /// <summary>
        /// Always overwritten by the constructor, whose parameter defaults to true.
        /// </summary>
        private bool m_bAnsi = false;
        /// <summary>
        /// Charset name inserted into every CHARSET parameter; empty until DoWork picks an
        /// encoding.
        /// </summary>
        private string m_strEncoding = "";
    }
}
