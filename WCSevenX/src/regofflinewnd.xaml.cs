/*
 * A window for offline activation. It shows the product's offline activation link, lets the user
 * pick a .waf file, converts that file into the local activation file and verifies the result. The
 * outcome is kept in m_bPass, which the caller reads through IsPass after the window closes. A
 * separate button opens RegInputWnd with the same RegData this window received.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;
using WSBSystem;
using WSBUtility;
using MiriVio;
using WSBGlobal;
using WSAScanWzd;

namespace WCSevenX
{
	/// <summary>
	/// RegOffLineWnd.xaml 的互動邏輯
	/// </summary>
	public partial class RegOffLineWnd : Window
	{

		private RegData m_CurrData = null;
		/// <summary>
		/// Stays false until both the conversion and the local file check return 1; closing by any
		/// other path leaves it false.
		/// </summary>
		private bool m_bPass = false;
		private MLG_MAINDLG m_Mlg = new MLG_MAINDLG();
		public MLG_MAINDLG Text
		{
			get { return m_Mlg; }
		}


		/// <summary>
		/// The hyperlink's target and visible text are both the product's offline activation
		/// address, and new Uri throws if that address is not a valid absolute URI. Clicks are
		/// routed through hlRegURL_Click so the system object opens the address.
		/// </summary>
		public RegOffLineWnd(RegData rData)  
		{
			this.m_CurrData = rData;
			InitializeComponent();
			this.rnSetp2A.Text = this.GetString(MLG_MAINDLG.strID.ID_STEP2) + " ";
			this.hlink.Click += new RoutedEventHandler(hlRegURL_Click);
			string url = this.GetSystem().GetProduct().OffLineActiveURL;
			Uri uri = new Uri(url);
			this.hlink.NavigateUri = uri;
			this.hlink.Inlines.Add(url);
			this.rnSetp2B.Text = GetString(MLG_MAINDLG.strID.ID_STEP2A);
		}


		public string GetString(MLG_MAINDLG.strID sID)
		{
			if (WSSystem.GetSystem() != null)
			{
				return WSSystem.GetSystem().GetUIString("MAINDLG.MLG", (int)sID);
			}
			else
				return "";
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Owned by this window and shown modally, so this window stays blocked until the input
			// window closes.
			RegInputWnd rInputWnd = new RegInputWnd(this.m_CurrData);
			rInputWnd.Owner = this;
			rInputWnd.ShowDialog();
		}


		public bool IsPass()
		{
			return this.m_bPass;
		}

		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			// The suggested file name is localized text and only .waf files are listed; the chosen
			// path goes into the text box only when the user confirms.
			Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
			// Set filter for file extension and default file extension 
			dlg.FileName = this.GetString(MLG_MAINDLG.strID.ID_OFFLINE);
			dlg.DefaultExt = ".waf";
			dlg.Filter = "waf files (.waf)|*.waf";
			dlg.Multiselect = false;
			bool bResult = (bool)dlg.ShowDialog();

			if (bResult)
			{
                this.tbWabfile.Text = dlg.FileName;
			}	

		}

		public WSSystem GetSystem()
		{
			return WSSystem.GetSystem();
		}
		/// <summary>
		/// The activate button is disabled while working and re-enabled on each failure path that
		/// shows a message, so the user can retry. A conversion result of 1 means success; the
		/// written file must then exist and pass the local check, which must also return 1. A
		/// failed check shows the message for code -12, and any other conversion result shows the
		/// message for its own code.
		/// </summary>
		private void Button_Click_2(object sender, RoutedEventArgs e)
		{

			if (string.IsNullOrEmpty(tbWabfile.Text))
			{
				MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_SELECT_OFFFILE));
			}
			else
			{
				btnActive.IsEnabled = false;
				int nResult = 0;
				// Destination of the converted file; it is the same product path the online
				// activation writes to.
				string strLocalFileName = GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_ACTIVE_FILE);
				nResult = RegActive.DoOfflineRegister_DoRegister(tbWabfile.Text, strLocalFileName);
				if (1 == nResult)
				{
					//DoOfflineRegister successfully!
					if (System.IO.File.Exists(strLocalFileName))
					{
						nResult = RegActive.DoCheckLocalRegisterFileOK(strLocalFileName);
                        if (nResult == 1)
                        {
                             m_bPass = true;
                             MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_SUCCESS));
                             Close();
                        }    
                        else
                        {
                            m_bPass = false;
						    MessageBox.Show(RegActive.GetErrorMsgByCode(-12));
							btnActive.IsEnabled = true;
                        }					
					}
				}
				else
				{
					m_bPass = false;
					MessageBox.Show(RegActive.GetErrorMsgByCode(nResult));
					btnActive.IsEnabled = true;
				}

			}
		}

		/// <summary>
		/// Closes without touching m_bPass.
		/// </summary>
		private void Button_Click_3(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void hlRegURL_Click(object sender, RoutedEventArgs e)
		{
			Hyperlink hyperLink = sender as Hyperlink;
			if (hyperLink != null)
			{
				this.GetSystem().GoURL(hyperLink.NavigateUri.ToString());
			}
		}

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			Hyperlink hyperLink = sender as Hyperlink;
			if (hyperLink != null)
			{
				this.GetSystem().GoURL(hyperLink.NavigateUri.ToString());
			}
		}

		private void MainWnd_Loaded(object sender, RoutedEventArgs e)
		{

		}
	}
}
