/*
 * Shows a Windows Forms print dialog from inside a right-to-left WPF window and turns the user's
 * choice into a WPF print queue plus copy and collation settings. As soon as the window loads, it
 * opens the Forms dialog and looks up the chosen printer among the local print server's queues. It
 * then writes copies and collation into the PrintTicket of the PrintDialog passed to the
 * constructor, and closes itself. Callers read ShowDialogResult and SelectedPrintQueue once the
 * window has closed. Closing runs RestoreRTL through the Closed handler, which puts the main
 * window into right-to-left flow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System;

using WSBSystem;
using System.Printing;

namespace WSAPrint
{
	/// <summary>
	/// ArabicPrintfDialog.xaml 的交互逻辑
	/// </summary>
	public partial class ArabicPrintfDialog 
	{
		public PrintQueue SelectedPrintQueue = null;	//当前选择的打印队列
		public bool ShowDialogResult = false;            //打印对话框是否以OK返回
		PrintDialog mPrintDialog = null;

		public ArabicPrintfDialog(PrintDialog printDialog)
		{
			this.InitializeComponent();
			// Wired in the constructor so that each close path, including the one in the exception
			// handler, ends by forcing the main window to right-to-left.
			this.Closed += new EventHandler(this.ArabicPrintfDialog_Closed);
			this.FlowDirection=FlowDirection.RightToLeft;
			mPrintDialog = printDialog;
		}

		//恢复系统的RTL设定
		void ArabicPrintfDialog_Closed(object sender, EventArgs e)
		{
			this.RestoreRTL();
		}
		private void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				DispatcherTimer timer = (DispatcherTimer)sender;
				timer.IsEnabled = false;
				RestoreRTL();

			}
			catch (Exception)
			{
			}
		}
		//恢复系统以前的RTL设定
		private void RestoreRTL()
		{
			Window MWnd = WSBSystem.WSSystem.GetSystem().GetMainWnd();
			if (MWnd != null)
			{
				// Writes only when the flow differs, so a main window that is already
				// right-to-left is left as is, and a null main window is skipped.
				if (MWnd.FlowDirection != FlowDirection.RightToLeft)
					MWnd.FlowDirection = FlowDirection.RightToLeft;
			}
		}

		/// <summary>
		/// @{ 以下是捆绑到Forms打印机}
		/// </summary>
		#region FormsPrintingMaping
		/// <summary>
		/// 显示Forms类型的打印机对话框
		/// </summary>
		private void ShowFormsPrintDialog()
		{
			System.Windows.Forms.PrintDialog printdlg = new System.Windows.Forms.PrintDialog();
			try
			{
				printdlg.AllowPrintToFile = false;

				printdlg.AllowSelection = false;


				// Get the list of local print queues.
				string localServerName;
				using (LocalPrintServer localPrintServer = new LocalPrintServer())
					localServerName = localPrintServer.Name;
                // The queue list is taken before the dialog is shown, so the matching below works
                // on the queues as they stood at that moment.
                PrintServer currentPrintServer = new PrintServer(localServerName);
				PrintQueueCollection localQueues = currentPrintServer.GetPrintQueues();

				ShowDialogResult = (printdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK);
				if (ShowDialogResult)
				{
                    foreach (PrintQueue pq in localQueues)
					{
						// Exact name match first; if several queues matched, the last one seen
						// would be the one kept, and queues that do not match are refreshed.
						if (pq.Name.Equals(printdlg.PrinterSettings.PrinterName))
						{
							SelectedPrintQueue = pq;
							this.mPrintDialog.PrintTicket.CopyCount=printdlg.PrinterSettings.Copies;
							if (printdlg.PrinterSettings.Collate)
								this.mPrintDialog.PrintTicket.Collation = System.Printing.Collation.Collated;
							else
								this.mPrintDialog.PrintTicket.Collation = System.Printing.Collation.Uncollated;
						}

						else
						{
							pq.Refresh();
						}
					}
					// 没找到一致名称时实现模糊匹配
					if (SelectedPrintQueue == null)
                        foreach (PrintQueue pq in localQueues)
						{
							// Fallback when no exact match was found: any queue whose name
							// contains the dialog's printer name is taken, the last such queue
							// winning, with the same copy and collation copying.
							if (pq.Name.Contains(printdlg.PrinterSettings.PrinterName))
							{
								SelectedPrintQueue = pq;
								this.mPrintDialog.PrintTicket.CopyCount = printdlg.PrinterSettings.Copies;
								if (printdlg.PrinterSettings.Collate)
									this.mPrintDialog.PrintTicket.Collation = System.Printing.Collation.Collated;
								else
									this.mPrintDialog.PrintTicket.Collation = System.Printing.Collation.Uncollated;
							}
							else
							{
								pq.Refresh();
							}
						}
				}
				// The server is disposed only when no queue was chosen; a chosen queue is handed
				// to the caller while its server stays undisposed.
				if (SelectedPrintQueue == null)
					currentPrintServer.Dispose();
				this.Close();
			} 
			catch (Exception)
			{
				// Any exception, whether from the dialog or from the queue lookup, reports a
				// cancelled result with no queue.
				ShowDialogResult = false;
				SelectedPrintQueue = null;
				this.Close();
			}
		}
		#endregion
		/// <summary>
		/// @{ 以上是Forms打印机接口文件}
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
            this.ShowFormsPrintDialog();
		}
	}
}
