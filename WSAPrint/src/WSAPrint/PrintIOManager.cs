/*
 * Prints a FixedDocument. OnPrint stores the document and its page count, sets up a PrintDialog on
 * the local default queue with the requested orientation, shows either the standard dialog or
 * ArabicPrintfDialog depending on culture and OS version, and passes the confirmed dialog to
 * PerformPrintRun. PerformPrintRun turns the dialog's page choice into zero-based indices. It then
 * either sends the whole paginator to the queue or, for the XPS writer queue, writes page by page
 * through a visuals collator fed by PageRangeDocumentPaginator. Document and PageCount are the
 * shared state that OnPrint must set before PerformPrintRun runs.
 */
using Microsoft.Win32;
using System;
using System.Windows.Documents;
using System.Printing;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using WSBSystem;
using WSBUtility;
using WSAPrintTemplate;
using System.Threading;
using System.Printing.Interop;

using WSAPrint;
using System.Windows.Input;

namespace WSAPrint
{
	public class PrintIOManager
	{
        #region : Properties

        /// <summary>
        /// Set by OnPrint and read by PerformPrintRun, so PerformPrintRun depends on OnPrint having
        /// run first.
        /// </summary>
        private System.Windows.Documents.FixedDocument Document { get; set; }
        /// <summary>
        /// Page count captured when OnPrint starts; PerformPrintRun uses it to cap the user's last
        /// page.
        /// </summary>
        private int PageCount { get; set; }
        #endregion
        /// <summary>
        /// Values after USE_DEFAULTPRINT_ERROR continue from 1, so RUNPRINT_ERROR is 2 and
        /// EMPTY_FIXDC is 3. OnPrint returns only SUCCESS or RUNPRINT_ERROR.
        /// </summary>
        public enum PrintResault { SUCCESS = 0, USE_DEFAULTPRINT_ERROR = 1, RUNPRINT_ERROR, EMPTY_FIXDC }

        public PrintIOManager() { }

        /// <summary>
        /// Returns SUCCESS only after a dialog is confirmed and PerformPrintRun finishes.
        /// Cancelling either dialog, or any exception inside the try (including one from the print
        /// run), ends in RUNPRINT_ERROR, and an exception's message is shown in a message box. A
        /// null fixedDc throws at the page count read before the try, so that exception reaches the
        /// caller.
        /// </summary>
        public PrintResault OnPrint(System.Windows.Documents.FixedDocument fixedDc, bool bLandscape = false)
        {
            WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "OnPrint()...");

            this.PageCount = fixedDc.Pages.Count;
            Document = fixedDc;

            PrintDialog printDialog = new PrintDialog();

            try
            {
                printDialog.UserPageRangeEnabled = true;
                // Starts from the local default queue, which the dialog lets the user change; the
                // ticket below is taken from this queue's user ticket so the orientation set next
                // applies to it.
                printDialog.PrintQueue = LocalPrintServer.GetDefaultPrintQueue();
                printDialog.PrintTicket = printDialog.PrintQueue.UserPrintTicket;

                if (bLandscape)
                    printDialog.PrintTicket.PageOrientation = PageOrientation.Landscape;
                else
                    printDialog.PrintTicket.PageOrientation = PageOrientation.Portrait;

                // Chooses the dialog path by whether the current culture name contains "ar"; any
                // other culture takes the standard PrintDialog path.
                if (System.Threading.Thread.CurrentThread.CurrentCulture.ToString().Contains("ar"))
                {
                    WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "Arabic!!!");
                    OperatingSystem os = Environment.OSVersion;
                    // The custom dialog is used only when the OS minor version is 1; otherwise the
                    // standard dialog is shown even for this culture.
                    if (os.Version.Minor == 1)
                    {
                        WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "os.Version.Minor == 1!!!");
                        ArabicPrintfDialog dialog = new ArabicPrintfDialog(printDialog);
                        dialog.Owner = WSSystem.GetSystem().GetMainWnd();

                        dialog.ShowDialog();

                        // The custom dialog reports its outcome through ShowDialogResult rather
                        // than through the return value of ShowDialog; a false result falls
                        // through to RUNPRINT_ERROR.
                        if (dialog.ShowDialogResult)
                        {
                            // A null selection keeps the default queue set earlier.
                            if (dialog.SelectedPrintQueue != null)
                            {
                                printDialog.PrintQueue = dialog.SelectedPrintQueue;
                            }

                            PerformPrintRun(printDialog);
                            WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "OnPrint()...done, return PrintResault.SUCCESS");
                            return PrintResault.SUCCESS;
                        }
                    }
                    else
                    {
                        if (printDialog.ShowDialog() == true)
                        {
                            PerformPrintRun(printDialog);
                            WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "OnPrint()...done, return PrintResault.SUCCESS");
                            return PrintResault.SUCCESS;
                        }
                    }
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "printDialog.ShowDialog()...");
                    if (printDialog.ShowDialog() == true)
                    {
                        WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "printDialog.ShowDialog()...done");
                        PerformPrintRun(printDialog);
                        WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "OnPrint()...done, return PrintResault.SUCCESS");
                        return PrintResault.SUCCESS;
                    }
                }
            }
            catch (Exception e)
            {
                WSBSystem.WSSystem.GetSystem().ShowMessageBox(e.Message, MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
            }
            WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "OnPrint()...done, return PrintResault.RUNPRINT_ERROR");
            return PrintResault.RUNPRINT_ERROR;
        }
        /// <summary>
        /// PageMediaSize in a PrintTicket is in device-independent units of 1/96 inch, the same
        /// units as WPF page sizes. Reading .Value throws if the ticket has no media width or
        /// height.
        /// </summary>
        System.Windows.Size GetPaperSize(PrintDialog printDialog)
        {
            System.Printing.PrintTicket pt = printDialog.PrintTicket;

            double width = pt.PageMediaSize.Width.Value;
            double height = pt.PageMediaSize.Height.Value;

            System.Windows.Size size = new System.Windows.Size()
            {
                Width = width,

                Height = height
            };

            return size;
        }

        /// <summary>
        /// Divides the paper size by the paginator page size on each axis. For example, paper 816
        /// wide and a page 408 wide give a width factor of 2. A zero page dimension yields infinity
        /// rather than an exception, because these are double divisions.
        /// </summary>
        System.Windows.Size GetScalingFactor(DocumentPaginator documentPaginator, PrintDialog printDialog)
        {
            System.Windows.Size size = GetPaperSize(printDialog);

            System.Windows.Size scalingFactor = new System.Windows.Size()
            {
                Width = size.Width / documentPaginator.PageSize.Width,

                Height = size.Height / documentPaginator.PageSize.Height
            };

            return scalingFactor;
        }

		/// <summary>
		/// Requires OnPrint to have set Document and PageCount first.
		/// </summary>
		void PerformPrintRun(PrintDialog printDialog)
		{
            WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "PerformPrintRun()...");
            WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "Mouse.SetCursor(Cursors.Wait)...");

            Mouse.SetCursor(System.Windows.Input.Cursors.Wait);

            WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "Mouse.SetCursor(Cursors.Wait)...done");
            
            int start = 0;
			int end = 0;

            var fixedDoc = this.Document;
            var paginator = fixedDoc.DocumentPaginator;

            // Converts the dialog's one-based range into zero-based inclusive indices. For
            // example, with 3 pages and a user range of 2 to 5, start becomes 1 and end becomes 4,
            // which is then clamped to 2. start and end select the pages printed on either branch.
            if (printDialog.PageRangeSelection == PageRangeSelection.AllPages)
			{
				start = 0;
				end = paginator.PageCount - 1;
			}
			else
			{
				start = printDialog.PageRange.PageFrom - 1;
				end = printDialog.PageRange.PageTo - 1;

                // Clamps only the upper end. start is not checked here, and a start past the last
                // page yields an empty PageRangeDocumentPaginator below.
                end = (end < this.PageCount - 1) ? end : this.PageCount - 1;
			}

            bool bSuccess = false;

            WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "printDialog.PrintQueue.Name : " + printDialog.PrintQueue.Name);

			// The queue name is matched exactly; every other queue receives the selected pages
			// through PrintDialog.PrintDocument with the given job description.
			if (printDialog.PrintQueue.Name != "Microsoft XPS Document Writer")
			{
                WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "printDialog.PrintDocument()...");

                printDialog.PrintDocument(new PageRangeDocumentPaginator(fixedDoc.DocumentPaginator, new System.Windows.Controls.PageRange(start + 1, end + 1)), "WorldCard8");

                WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "printDialog.PrintQueue.Name : " + printDialog.PrintQueue.Name);
            }
			else
			{
				XpsDocumentWriter xdw = PrintQueue.CreateXpsDocumentWriter(printDialog.PrintQueue);

				// The collator writes each visual as a page of one batch; BeginBatchWrite must
				// come before the writes, and EndBatchWrite closes the batch.
				VisualsToXpsDocument vtxd = (VisualsToXpsDocument)xdw.CreateVisualsCollator();
                
				vtxd.BeginBatchWrite();

                // Converts the zero-based indices back to one-based, because
                // PageRangeDocumentPaginator subtracts 1 again. In the example above this gives 2
                // to 3, which is two pages.
                PageRange range = new System.Windows.Controls.PageRange(start + 1, end + 1);
                var paginator2 = new PageRangeDocumentPaginator(fixedDoc.DocumentPaginator, range);

                WSSystem.GetSystem().WriteLog("Print", LOG_LEVEL.DEBUG, "paginator.PageCount : " + paginator2.PageCount.ToString());
                for (int i = 0; i < paginator2.PageCount; i++)
                {
                    DocumentPage page = paginator2.GetPage(i);

                    try
                    {
                        // Writes the first child of each FixedPage, not the page itself, using the
                        // dialog's ticket, so each page needs at least one child. bSuccess becomes
                        // true after any page is written. The first failure closes the batch,
                        // with the pages before it written, and passes the error on.
                        vtxd.Write((page.Visual as FixedPage).Children[0], printDialog.PrintTicket);
                        bSuccess = true;
                    }
                    catch (Exception e)
                    {
                        WSBSystem.WSSystem.GetSystem().WriteLog("Print", WSBUtility.LOG_LEVEL.ERROR, "PerformPrintRun error:" + e.Message);
                        vtxd.EndBatchWrite();
                        throw;
                    }
                }

                // The batch is closed here only when at least one page was written, since the
                // collator refuses EndBatchWrite before any Write; a failed write closes it in
                // the catch above.
                if (bSuccess)
                    vtxd.EndBatchWrite();
			}

            WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "Write Finish!!!");

            // Forces a collection after the job, then calls WaitForFullGCComplete with a 5000 ms
            // timeout before the cursor is restored.
            GC.Collect();
            GC.WaitForFullGCComplete(5000);

		    WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "Mouse.SetCursor(Cursors.Arrow)...");
            
            Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);

            WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "Mouse.SetCursor(Cursors.Arrow)...done");
            WSSystem.GetSystem().WriteLog("PrintIOManager", LOG_LEVEL.DEBUG, "PerformPrintRun()...done");
        }

        /// <summary>
        /// Exposes a window of another paginator. Page i maps to inner page i plus the start index,
        /// so callers see the range as pages 0 to PageCount-1.
        /// </summary>
        public class PageRangeDocumentPaginator : DocumentPaginator
        {
            #region Private Data Members

            private DocumentPaginator _paginator;
            private int _startIndex;
            private int _endIndex;

            #endregion Private Data Members

            /// <summary>
            /// Takes one-based PageFrom and PageTo and stores them as zero-based indices, clamping
            /// the end to the inner paginator's last page; the start is kept as given.
            /// </summary>
            public PageRangeDocumentPaginator(DocumentPaginator paginator, System.Windows.Controls.PageRange pageRange)
            {
                _startIndex = pageRange.PageFrom - 1;
                _endIndex = pageRange.PageTo - 1;
                _paginator = paginator;
                _endIndex = Math.Min(_endIndex, _paginator.PageCount - 1);
            }

            /// <summary>
            /// Always reports a valid count, because the range is fixed at construction.
            /// </summary>
            public override bool IsPageCountValid
            {
                get { return true; }
            }

            public override int PageCount
            {

                get
                {
                    // A start past the inner last page, or after the clamped end, gives 0 pages.
                    // Otherwise the count is the inclusive length, so indices 1 to 2 give 2.
                    if (_startIndex > _paginator.PageCount - 1)
                    {
                        return 0;
                    }
                    else if (_startIndex > _endIndex)
                    {
                        return 0;
                    }
                    else
                    {
                        return _endIndex - _startIndex + 1;
                    }
                }
            }

            public override System.Windows.Size PageSize
            {
                get { return _paginator.PageSize; }
                // Setting the size changes the inner paginator, since this class has no size of
                // its own.
                set { _paginator.PageSize = value; }
            }

            public override IDocumentPaginatorSource Source
            {
                get { return _paginator.Source; }
            }

            public override DocumentPage GetPage(int pageNumber)
            {
                // There is no bounds check here; out-of-window numbers are passed to the inner
                // paginator, offset by the start index.
                return _paginator.GetPage(pageNumber + _startIndex);
            }
        }
    }
}
