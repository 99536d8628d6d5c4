/*
 * A plain WPF window whose only behaviour is closing itself when its button is clicked; its
 * localized texts come either from the MLG_WOPTIONDLG table exposed through Text or from
 * GetString.
 */
using System.Windows.Controls;
using System.Windows;
using WSBSystem;
using MiriVio;
using MiriVio;
using WSBScan;

namespace WSAUtilityUI
{
    public partial class WSASkypeNotifyInstall : System.Windows.Window
    {
		#region [vars]
       
        private MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();
		#endregion

        public WSASkypeNotifyInstall()
        {
            InitializeComponent();
     
        }

        public MLG_WOPTIONDLG Text
        {
            get
            {
                return m_Mlg;
            }
        }

        /// <summary>
        /// Looks the string up in the "WOPTIONDLG.MLG" table of the running WSSystem, and returns
        /// an empty string when no system instance exists yet.
        /// </summary>
        public string GetString(MLG_WOPTIONDLG.strID sID)
        {
            if (WSSystem.GetSystem() != null)
                return WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", (int)sID);
            return "";
        }

        WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        private void MainWnd_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
