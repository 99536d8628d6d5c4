/*
 * A window for online activation. Activate copies the form into RegData and validates it. It then
 * sends the code, email and computer name for registration into the product's activation file, and
 * records the outcome in m_ActiveResult; the caller reads that outcome with GetResult and
 * GetRegData after the window closes. A code rejected with -4 leads to a query of the devices
 * already registered, a message naming them and an optional jump to a language-specific removal
 * page. Other buttons choose offline activation or trial use, or open web pages for a forgotten or
 * new serial.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Text;
using Microsoft.Win32;
using WSBGlobal;
using WSBSystem;
using MiriVio;
using WSBUtility;
using System.Collections.Generic;
using System.Linq;

namespace WCSevenX
{
	/// <summary>
	/// RegStartWnd.xaml 的互動邏輯
	/// </summary>
	public partial class RegStartWnd : Window
	{
		/// <summary>
		/// Store page opened by the buy button.
		/// </summary>
		private const string BUY_URL = @"http://store.example/products.aspx?sn=102";
		
		private RegData m_CurrRegData = null;
		/// <summary>
		/// Starts as RAR_FAIL, so closing the window without a successful activation, an offline
		/// choice or trial use reports failure.
		/// </summary>
		private RegActiveResult m_ActiveResult = RegActiveResult.RAR_FAIL;
		

		private MLG_MAINDLG m_Mlg = new MLG_MAINDLG();

		private WSSystem GetSystem()
		{
			return WSSystem.GetSystem();
		}
		public MLG_MAINDLG Text
		{
			get { return m_Mlg; }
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

		public RegStartWnd(RegData rData)
		{
			this.m_CurrRegData = rData;
			InitializeComponent();
		}

		public RegData GetRegData()
		{
			return this.m_CurrRegData;
		}


		public RegActiveResult GetResult()
		{
			return this.m_ActiveResult;
		}

		/// <summary>
		/// Creates the RegData when none was passed in. The activation code is upper-cased; the
		/// other fields are copied as typed.
		/// </summary>
		public void UpdateRegData()
		{
			if (this.m_CurrRegData == null)
				this.m_CurrRegData = new RegData();
			this.m_CurrRegData.strActiveCode = this.tbActiveCode.Text.ToUpper();
			this.m_CurrRegData.strEmail = this.tbEmail.Text;
			this.m_CurrRegData.strEmail2 = this.tbEmail2.Text;
			this.m_CurrRegData.strComputerName = this.tbComputName.Text;
		}

		/// <summary>
		/// Reads GetRegData, so UpdateRegData must run first. Checks run in a fixed order and stop
		/// at the first failure, showing its message and focusing a box: code empty, email empty,
		/// confirmation empty, email invalid, code not 16 characters, emails unequal. CompareTo is
		/// culture- and case-sensitive, so addresses that differ only in letter case count as a
		/// mismatch.
		/// </summary>
		private bool CheckRegData()
		{
			//check data
			if (string.IsNullOrEmpty(this.GetRegData().strActiveCode))
			{
				MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_ACEMPTY));
				this.tbActiveCode.Focus();
				return false;
			}

			if (string.IsNullOrEmpty(this.GetRegData().strEmail))
			{
				MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_EMAILEMPTY));
				this.tbEmail.Focus();
				return false;
			}

			if (string.IsNullOrEmpty(this.GetRegData().strEmail2))
			{
				MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_EMAILTWICE));
				this.tbEmail2.Focus();
				return false;
			}


			if (!WSUtility.IsValidEmail(this.GetRegData().strEmail))
			{
				MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_INVALDMAIL));
				this.tbEmail2.Focus();
				return false;
			}


			if (this.GetRegData().strActiveCode.Length != 16)
			{
				MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_ACLENGTH_NOT));
				this.tbActiveCode.Focus();
				return false;
			}

			if (this.GetRegData().strEmail.CompareTo(this.GetRegData().strEmail2) != 0)
			{
				MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_EMAILNOT_MATCH));
				this.tbEmail2.Focus();
				return false;
			}

			return true;
		}

		private void ButtonActivate_Click(object sender, RoutedEventArgs e)
		{
			//Get Register Data
			UpdateRegData();

			//Step 1: Validate Data
			//1-1. Check Product Key
			//1-2. Check Email
			//1-3. Check Product Key length
			//1-4. Check Email match

			if (!CheckRegData()) return;

			// The folder of the activation file is created if it is missing, so registration can
			// write the file there.
			String strLocalFileName = GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_ACTIVE_FILE);
			String folderName = Path.GetDirectoryName(strLocalFileName);
			if (!Directory.Exists(folderName))
			{
				Directory.CreateDirectory(folderName);
			}
			// A return of 1 means accepted, -4 is handled as the device-limit case, and any other
			// value is reported with its error message and code.
			int nResult = RegActive.DoOnlineRegister(this.GetRegData().strActiveCode,
									  this.GetRegData().strEmail,
									  this.GetRegData().strComputerName,
									  strLocalFileName);

			if (1 == nResult) //activation code is accepted.
			{
				m_ActiveResult = RegActiveResult.RAR_PASS;
				MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_SUCCESS));
				// Marks the shared activation control as activated for the rest of the program.
				GetSystem().GetGlobalObj().GetActiveCtrol().IsActived = true;
				Close();
			}
			else
			{
				GetSystem().WriteLog("RegStartWnd", LOG_LEVEL.ERROR, String.Format("DoOnlineRegister() error:{0}.", nResult));

				// On -4 the window stays open and m_ActiveResult keeps its earlier value.
				if (nResult == -4)
				{
					StringBuilder buff = new StringBuilder(128);
					nResult = RegActive.DoOnlineQueryDevice(GetRegData().strActiveCode, buff);
                    int iCount = 0;
					string E1 = "";
					string E2 = "";
					string machines = "";
					if (nResult == 1) // success
					{
						try
						{
							if (!string.IsNullOrEmpty(buff.ToString()))
							{
								// Line breaks become colons before splitting, so labels and values
								// alternate. For example, a reply such as N:2 newline A:PC1
								// newline B:PC2 yields the tokens N, 2, A, PC1, B, PC2, giving a
								// count of 2 and machines PC1,PC2. At most two names are listed,
								// even for larger counts.
								List<string> infos = buff.ToString().Replace("\n", ":").Split(new char[] { ':' }).ToList();
								iCount = Convert.ToInt32(infos[1]);                                
								if (iCount == 1)
								{
									E1 = infos[3];
									machines = E1;
								}
								else if (iCount > 1)
								{
									E1 = infos[3];
									E2 = infos[5];
									machines = E1 + "," + E2;
								}
							}
						}
						catch (Exception ex)
						{
							// A malformed reply is logged and leaves the machine list empty; the
							// limit message is still shown.
							GetSystem().WriteLog("RegStartWnd", LOG_LEVEL.INFO, "ButtonActivate_Click =>DoOnlineQueryDevice  error "+ex.Message);
						}
						
					}

					string strMsg = GetString(MLG_MAINDLG.strID.ID_ACTIVATE_LIMIT_EXCEED);
					// The localized template receives the registered machines as {0} and this
					// computer's name as {1}.
					strMsg = string.Format(strMsg, machines, m_CurrRegData.strComputerName);
					string confirmBtn = GetString(MLG_MAINDLG.strID.ID_DEREGISTER_BTN);
					string cancleBtn = GetString(MLG_MAINDLG.strID.ID_MSG_CANCEL);
					MessageBoxResult result = GetSystem().ShowMessageBox(strMsg, confirmBtn, cancleBtn, MessageBoxImage.Exclamation, true);
					// The deregister button opens the removal page for the UI language, with the
					// activation code as its query value. Traditional and simplified Chinese have
					// their own pages, and every other language gets the English one.
					if (result == MessageBoxResult.OK)
					{
						string removeDevice = string.Format("http://activation.example/userdativ/en/product/remove.asp?sn={0}", m_CurrRegData.strActiveCode);
						switch (GetSystem().GetProduct().UILanguage)
						{
							case WCUI_CharSet.CHINESE_TC:
								removeDevice = string.Format("http://activation.example/userdativ/tc/product/remove.asp?sn={0}", m_CurrRegData.strActiveCode);
								break;
							case WCUI_CharSet.CHINESE_SC:
								removeDevice = string.Format("http://activation.example/userdativ/sc/product/remove.asp?sn={0}", m_CurrRegData.strActiveCode);
								break;
							default:
								removeDevice = string.Format("http://activation.example/userdativ/en/product/remove.asp?sn={0}", m_CurrRegData.strActiveCode);
								break;
						}
						GetSystem().GoURL(removeDevice);
					}
				}
				else
				{
					// The error text is followed by the code in parentheses; for example, code -7
					// gives the message followed by (-7).
					m_ActiveResult = RegActiveResult.RAR_FAIL;
					string strMsg = RegActive.GetErrorMsgByCode(nResult) + String.Format(" ({0})", nResult);
					GetSystem().ShowMessageBox(strMsg, MessageBoxButton.OK, this, MessageBoxImage.Error);
					GetSystem().WriteLog("RegStartWnd", LOG_LEVEL.ERROR, "DoOnlineRegister() error: " + nResult.ToString());
				}
			}
		}
        

		/// <summary>
		/// Writes one key into Active.setting under the product's activation folder path; a failure
		/// is logged instead of thrown.
		/// </summary>
		private void WriteActiveKey(String strSection, String strKey, String strValue)
		{
			String strLocalFileName = GetSystem().GetProduct().GetPath(WSBGlobal.ProductFolderID.WCPF_ACTIVE_FILE_PATH) + @"Active.setting";
			try
			{
				WSBUtility.WCSetting.SetValue(strLocalFileName, strSection, strKey, strValue);
			}
			catch (Exception ex)
			{
				GetSystem().WriteLog("RegStartWnd", LOG_LEVEL.ERROR, "WriteActiveKey" + ex.Message);
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			StringBuilder ComputerName = new StringBuilder(1024);
			// The computer-name box is filled only when the hardware query returns 1; otherwise it
			// keeps its XAML content.
			if (RegActive.GetHardwareInfo((int)RegActive.HARDWARE_TYPE.TYPE_COMPUTER_NAME, ComputerName) == 1)
			{
				this.tbComputName.Text = ComputerName.ToString();
			}
			this.tbActivateNote.Text = GetString(MLG_MAINDLG.strID.ID_NOTE);
		}

		/// <summary>
		/// Saves the form so the caller can pass the data on to offline activation, then closes
		/// with RAR_OFFLINE.
		/// </summary>
		private void OfflineActivate_Click(object sender, RoutedEventArgs e)
		{
			this.UpdateRegData();
			m_ActiveResult = RegActiveResult.RAR_OFFLINE;
			Close();
		}

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			Hyperlink hyperLink = sender as Hyperlink;
			if (hyperLink != null)
			{
				WSBSystem.WSSystem.GetSystem().GoURL(hyperLink.NavigateUri.ToString());
			}
		}

		/// <summary>
		/// Trial use reports RAR_PASS while marking the shared activation control as not activated.
		/// </summary>
		private void BtnTry_Click(object sender, RoutedEventArgs e)
		{
			GetSystem().GetGlobalObj().GetActiveCtrol().IsActived = false;
			m_ActiveResult = RegActiveResult.RAR_PASS;
			Close();
		}

		
		/// <summary>
		/// Picks the lost-serial page by UI language, with English for any language other than the
		/// two Chinese ones.
		/// </summary>
		private void BtnForgetSerial_OnClick(object sender, RoutedEventArgs e)
		{
			string url;
			switch (GetSystem().GetProduct().UILanguage)
			{ 
				case WCUI_CharSet.CHINESE_TC:
					url = "http://activation.example/activation/tc/product/original.asp";
					break;
				case WCUI_CharSet.CHINESE_SC:
					url = "http://activation.example/activation/sc/product/original.asp";
					break;
				default:
					url = "http://activation.example/activation/en/product/original.asp";
					break;
			}
			

			GetSystem().GoURL(url);
		}

		private void BtnBuySerial_OnClick(object sender, RoutedEventArgs e)
		{
			GetSystem().GoURL(BUY_URL);
		}
	}
}
