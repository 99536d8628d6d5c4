/*
 * Builds a map query between one address of the path start card and one of the path end card, and
 * opens it through the shell. On load, both cards are read from the global card collection and the
 * labels are localized. Each combo box is then filled with its card's addresses in map-text form,
 * with the first one selected. OK encodes the two chosen texts into the query string and closes
 * whether or not the launch worked.
 */
#region

using System.Diagnostics;
using System.Windows;

using WSABaseUI;
using WSBGlobal;
using System.Web;

#endregion

namespace WSAUtilityUI {
    public partial class PathPlanDlg : Window {
        MiriVio.WSCard m_SartCard = null;
        MiriVio.WSCard m_EndCard = null;


        public PathPlanDlg() {
            InitializeComponent();
            this.Loaded += PathPlanDlg_Loaded;
        }

        /// <summary>
        /// Main window loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PathPlanDlg_Loaded(object sender, RoutedEventArgs e) {
            m_SartCard = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetPathStartCard();
            m_EndCard = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetPathEndCard();


            this.Title = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 146);
            this.startPoint.Text = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 149);
            this.endPoint.Text = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 150);
            this.BTN_OK.Content = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 34);
            this.BTN_CANCEL.Content = WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 35);

            // A missing card leaves its combo box empty, so its address is empty on OK.
            if (m_SartCard != null) {
                for (int i = 0; i < m_SartCard.Address.Count; i++) {
                    comboBox1.Items.Add(m_SartCard.Address[i].ToGoogleAddressText());
                }
                comboBox1.SelectedIndex = 0;
            }

            if (m_EndCard != null) {
                for (int i = 0; i < m_EndCard.Address.Count; i++) {
                    comboBox2.Items.Add(m_EndCard.Address[i].ToGoogleAddressText());
                }
                comboBox2.SelectedIndex = 0;
            }

        }

        /// <summary>
        /// Event for clicking ok button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BTN_OK_Click(object sender, RoutedEventArgs e) {
            string strSAddress = "";
            string strDAddress = "";

            if (comboBox1.Text != null) strSAddress = comboBox1.Text;
            if (comboBox2.Text != null) strDAddress = comboBox2.Text;

            // Each address is URL-encoded so spaces and commas stay inside their parameter. An
            // empty address yields null, which string.Format writes as nothing, leaving that
            // parameter blank.
            string uri = string.Format("http://maps.google.com/maps?f=d&saddr={0}&daddr={1}",
                UrlEncode(strSAddress), UrlEncode(strDAddress));

            try {
                // Process.Start with a URL relies on the shell to open it. Any failure is
                // swallowed and the dialog still closes.
                Process.Start(uri);
            } catch {

            }

            Close();
        }

        /// <summary>
        /// Event for cancel button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        /// <summary>
        /// Get url encode string.
        /// </summary>
        /// <param name="strAddr"></param>
        private string? UrlEncode(string strAddr) {
            // HttpUtility.UrlEncode writes spaces as plus signs; for example, 1 Main St becomes
            // 1+Main+St.
            if (!string.IsNullOrEmpty(strAddr))
                return HttpUtility.UrlEncode(strAddr);
            return null;
        }


    }
}
