/*
 * A dialog that lets the user pick either the online scanner or offline mode, and reports the
 * choice through ScannerSelection after it closes. Both labels are built before the XAML loads:
 * the online one from the scan module's machine name and the offline one from a localized string.
 * Localized text comes from the shared system object, read from either the main-frame or the
 * main-dialog string table.
 */
using System.Windows;
using System.Windows.Controls;
using System.Security;
using WSBSystem;
using MiriVio;
using WSBUtility;

namespace WCSevenX
{
    /// <summary>
    /// Interaction logic for ScannerSelectDlg.xaml
    /// </summary>
    public partial class ScannerSelectDlg : Window
    {
        public enum ScannerSel
        {
            SS_ONLINE = 1,
            SS_OFFLINE = 2
        }
        /// <summary>
        /// Stays at its default of zero, which matches neither member, when the dialog closes
        /// through Cancel or the window frame.
        /// </summary>
        public ScannerSel ScannerSelection { get; set; }
        private string m_stOnLineScanner;
        private string m_stOffLineScanner;

        public MLG_MAINFRAME Text
        {
            get { return m_Mlg; }
        }

        /// <summary>
        /// Returns an empty string when no system object exists. Otherwise it turns literal
        /// backslash-r-backslash-n sequences into real line breaks, and falls back to the enum name
        /// when the lookup comes back empty.
        /// </summary>
        public string GetString(MLG_MAINFRAME.strID sID)
        {
            if (WSSystem.GetSystem() != null)
            {
                string sString = WSSystem.GetSystem().GetUIString("MAINFRAME.MLG", (int)sID);
                WSUtility.ReplaceString(@"\r\n", "\r\n", ref sString);
                if (!string.IsNullOrEmpty(sString))
                {
                    return sString;
                }
                else
                {
                    return sID.ToString();
                }
            }
            else
                return "";
        }

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        private MLG_MAINFRAME m_Mlg = new MLG_MAINFRAME();

		
		/// <summary>
		/// The names are assigned before InitializeComponent because these properties raise no
		/// change notification; anything that reads them while the XAML initializes sees these
		/// values.
		/// </summary>
		public ScannerSelectDlg()
		{
			this.OffLineScanner = this.GetString(MLG_MAINFRAME.strID.ID_SCANNER_CNT_OFFLINE);
			this.OnLineScanner = GetSystem().GetScan().GetMachineName();
            InitializeComponent();
        }

        public string OnLineScanner
        {
            get { return m_stOnLineScanner; }
            set { m_stOnLineScanner = value; }
        }

        public string OffLineScanner
        {
            get { return m_stOffLineScanner; }
            set { m_stOffLineScanner = value; }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Unlike the main-frame overload, this one returns the lookup as is, with no line-break
        /// conversion and no fallback to the enum name.
        /// </summary>
        public string GetString(MLG_MAINDLG.strID sID)
        {
            if (WSSystem.GetSystem() != null)
            {
                return WSSystem.GetSystem().GetUIString("MAINDLG.MLG", (int)sID);
            }
            else
                return "";
        }

        /// <summary>
        /// Each choice button records its selection and closes; the caller reads ScannerSelection
        /// afterwards.
        /// </summary>
        private void OnLine_Click(object sender, RoutedEventArgs e)
        {
            ScannerSelection = ScannerSel.SS_ONLINE;
            Close();
        }

        private void OffLine_Click(object sender, RoutedEventArgs e)
        {
            ScannerSelection = ScannerSel.SS_OFFLINE;
            Close();
        }

        private void MainWnd_Loaded(object sender, RoutedEventArgs e)
        {
        }

    }
}
