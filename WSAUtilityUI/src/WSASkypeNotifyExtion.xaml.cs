/*
 * Modal notice that shows a phone number and its extension. Set Phone and Extion before
 * ShowDialog; Loaded copies them into the labels. Its button sets DialogResult to true, so closing
 * the window any other way makes ShowDialog return false.
 */
using System.Windows;
using System.Windows.Controls;
using WSBGlobal;

namespace WSAUtilityUI
{
    public partial class WSASkypeNotifyExtion : Window
    {
        public string Phone { get; set; }
        public string Extion { get; set; }
        MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();

        public WSASkypeNotifyExtion()
        {
            InitializeComponent();
        }

        public MLG_WOPTIONDLG Text
        {
            get { return m_Mlg; }
        }

        public string GetString(MLG_WOPTIONDLG.strID sID)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
            {
                var strContents = WSBSystem.WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", sID.GetHashCode());
                
                if (!string.IsNullOrEmpty(strContents))
                {
                    // Localized texts store line breaks as the literal escapes backslash-r
                    // backslash-n; these are turned into a real carriage return and line feed.
                    return strContents.Replace("\\r\\n", "\r\n");
                }

                return strContents;
            }
            return "";
        }

        private WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void MainWnd_Loaded(object sender, RoutedEventArgs e)
        {
            tbExt.Text = Extion;
            lbPhoneNumber.Content = Phone;
        }
    }
}
