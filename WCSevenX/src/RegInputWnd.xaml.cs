/*
 * WPF dialog for offline activation: it edits a RegData object handed in by the caller, checks it,
 * and has the native helper write a license file to a path the user picks. The constructor stores
 * the object and points the find-code hyperlink at the product URL. Window_Loaded copies the
 * object into the text boxes, and the button handler copies the boxes back, validates them and
 * calls RegActive.DoOfflineRegister_Generate_LicenseFile. Because the fields are written into the
 * caller's own object, the caller sees whatever was typed before the last button click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WSBGlobal;
using WSBSystem;
using WSBUtility;
using Microsoft.Win32;
using WCSevenX;

namespace WCSevenX
{
	public partial class RegInputWnd : Window
    {
        private MLG_MAINDLG      m_Mlg = new MLG_MAINDLG();
        RegData                  m_CurrData;

        /// <summary>
        /// InitializeComponent must run before hlFindActive is touched; the Uri constructor throws
        /// if the product URL is empty or not absolute.
        /// </summary>
        public RegInputWnd(RegData rData)
        {
            m_CurrData = rData;
            InitializeComponent();

            Uri url = new Uri(WSSystem.GetSystem().GetProduct().FindActiveCodeURL);
            hlFindActive.NavigateUri = url;
        }

        public MLG_MAINDLG Text
        {
            get { return m_Mlg;  }
        }

        /// <summary>
        /// Same lookup as RegActive.GetString: the MAINDLG.MLG table, or an empty string without
        /// WSSystem.
        /// </summary>
        public string GetString(MLG_MAINDLG.strID sID)
        {
            if (WSSystem.GetSystem() != null)
            {
                return WSSystem.GetSystem().GetUIString("MAINDLG.MLG", (int)sID);
            }
            return "";
        }

        /// <summary>
        /// Fills the boxes from the data; with null data the boxes keep their defaults.
        /// </summary>
        void UpdateDataToUI()
        {
            if (m_CurrData == null)
                return;
                        
            tbActiveCode.Text    = m_CurrData.strActiveCode;
            tbEmail.Text         = m_CurrData.strEmail;
            tbEmail2.Text        = m_CurrData.strEmail2;
            tbComputName.Text    = m_CurrData.strComputerName;     
        }

        /// <summary>
        /// Copies the boxes back into the shared RegData. CheckRegData and the license call read
        /// the object, not the boxes, so this must run first.
        /// </summary>
        public void UpdateRegData()
        {
            if (m_CurrData == null)
                return;          

            m_CurrData.strActiveCode    = tbActiveCode.Text;
            m_CurrData.strEmail         = tbEmail.Text;
            m_CurrData.strEmail2        = tbEmail2.Text;
            m_CurrData.strComputerName  = tbComputName.Text;     
       }      

        void Button_Click(object sender, RoutedEventArgs e)
        {            
            UpdateRegData();

            if (CheckRegData()==false)
                return;

            //select save file
            SaveFileDialog dialog = new SaveFileDialog();
            // Suggests WClicense.bin in the user's Documents folder. The filter text comes from
            // the string table and must follow the Description|pattern form, or SaveFileDialog
            // throws.
            dialog.FileName = "WClicense.bin";
            dialog.DefaultExt = ".bin";
            dialog.Filter = GetString (MLG_MAINDLG.strID.ID_OFFLINEFILE);
            dialog.OverwritePrompt = true;
            dialog.CreatePrompt = false;
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // ShowDialog returns a nullable bool; only an explicit true goes on, so cancelling or
            // closing the dialog does nothing.
            Nullable<bool> result = dialog.ShowDialog();
            if (result == true)
            {
                //Offline mode to call DLL to create license
                //_Generate...
                int nRet = RegActive.DoOfflineRegister_Generate_LicenseFile(GetRegData().strActiveCode,
                                                             GetRegData().strEmail,
                                                             GetRegData().strComputerName,
                                                             dialog.FileName);

                // On success the window closes. On failure it stays open so the user can correct
                // the data, and it shows the mapped message, which is empty for codes
                // GetErrorMsgByCode doesn't list.
                if (nRet == RegActive.PPREG_CODE_CREATELINCENSE_OK)
                {                    
                    MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_GETFILESUCCESS));
                    Close();
                }
                else
                {
                    string current = RegActive.GetErrorMsgByCode(nRet);
                    MessageBox.Show(current);
                }
               
            }
        }

        /// <summary>
        /// Writes one section/key value into Active.setting in the product's active-file folder.
        /// The folder path is concatenated directly, so it must end with a separator; write errors
        /// are logged as warnings.
        /// </summary>
        void WriteActiveKey(string strSection, string strKey, string strValue)
        {
            //Check data floder
            string strWCDataPath = WSSystem.GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_ACTIVE_FILE_PATH);
            try
            {
                //Create & save file
                WCSetting.SetValue(strWCDataPath + "Active.setting",
                    strSection,
                    strKey,
                    strValue);
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("RegInputWnd", WSBUtility.LOG_LEVEL.WARNING, "WriteActiveKey" + ex.Message);
            }
        }
             
      

        public RegData GetRegData()
        {
            return m_CurrData;
        }

        /// <summary>
        /// Checks in a fixed order and stops at the first problem, showing its message and focusing
        /// a box. The active code, email and confirmation must be non-empty, the email must pass
        /// WSUtility.IsValidEmail, the code must be exactly 16 characters (15 fails), and both
        /// emails must compare equal.
        /// </summary>
        bool CheckRegData()
        {
            if (string.IsNullOrEmpty(GetRegData().strActiveCode))
            {
                MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_ACEMPTY));
                tbActiveCode.Focus();
                return false;
            }
            else if (string.IsNullOrEmpty(GetRegData().strEmail))
            {
                MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_EMAILEMPTY));
                tbEmail.Focus();
                return false;
            }
            else if (string.IsNullOrEmpty(GetRegData().strEmail2))
            {
                MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_EMAILTWICE));
                tbEmail2.Focus();
                return false;
            }
            else if (!WSUtility.IsValidEmail(GetRegData().strEmail))
            {
                MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_INVALDMAIL));
                tbEmail2.Focus();
                return false;
            }
            else if (GetRegData().strActiveCode.Length != 16)
            {
                MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_ACLENGTH_NOT));
                tbActiveCode.Focus();
                return false;
            }
            else if (GetRegData().strEmail.CompareTo(GetRegData().strEmail2) != 0)
            {
                MessageBox.Show(GetString(MLG_MAINDLG.strID.ID_EMAILNOT_MATCH));
                tbEmail2.Focus();
                return false;
            }

            return true;
        }
        

        /// <summary>
        /// Fills the boxes from the data once the window has loaded.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateDataToUI();
        }

        /// <summary>
        /// Opens the link target through WSSystem.GoURL; a sender that isn't a Hyperlink is
        /// ignored.
        /// </summary>
        private void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Hyperlink hyperLink = sender as Hyperlink;

            if (hyperLink != null)
            {
                WSSystem.GetSystem().GoURL(hyperLink.NavigateUri.ToString());
            }
        }       

    }
}
