using System.Windows;

namespace WSBSystem
{
    /// <summary>
    /// Asks for the password of the card database that is being opened.
    /// </summary>
    public partial class OpenDBPassword : Window
    {
        private bool m_bFirstTry;

        /// <summary>
        /// The password entered; empty when the dialog was cancelled.
        /// </summary>
        public string Password { get; private set; } = string.Empty;

        /// <param name="bFirstTry">true asks for the password; false says the last one was wrong.</param>
        public OpenDBPassword(bool bFirstTry)
        {
            m_bFirstTry = bFirstTry;
            InitializeComponent();
        }

        private string GetString(MLG_WSYSTEM.strID id)
        {
            return WSSystem.GetSystem().GetUIString("WSYSTEM.MLG", (int)id);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = WSSystem.GetSystem().GetProduct().ProductName;
            txtMessage.Text = GetString(m_bFirstTry ? MLG_WSYSTEM.strID.ID_DBPASSWORDNEED : MLG_WSYSTEM.strID.ID_PASSWORD_ERROR);
            btnOK.Content = GetString(MLG_WSYSTEM.strID.ID_MSG_OK);
            btnCancel.Content = GetString(MLG_WSYSTEM.strID.ID_MSG_CANCEL);
            pbPassword.Focus();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            Password = pbPassword.Password;
            DialogResult = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Password = string.Empty;
            DialogResult = false;
        }
    }
}
