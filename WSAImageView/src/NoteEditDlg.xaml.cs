/*
 * Modal dialog for editing a card's note text, used through ShowDialog. ResponseText reads and
 * writes the text box directly, so the caller sets it before showing the dialog and reads it back
 * afterwards. OK and Cancel set DialogResult to true or false, which becomes ShowDialog's return
 * value. The title is the display card's category name for notes.
 */
using System.Windows;
using System.Windows.Controls;


namespace WSAImageView
{
    /// <summary>
    /// Interaction logic for NoteEditDlg.xaml
    /// </summary>
    public partial class NoteEditDlg : Window
    {
        private MLG_WSAIMAGEVIEW m_Mlg = new MLG_WSAIMAGEVIEW();

        #region properties
        /// <summary>
        /// 取得multi language resource
        /// </summary>
        public MLG_WSAIMAGEVIEW Text
        {
            get { return m_Mlg; }
        }

        public string ResponseText
        {
            get { return ResponseTextBox.Text; }
            set { ResponseTextBox.Text = value; }
        }
        #endregion

        #region constructor
        public NoteEditDlg()
        {
            InitializeComponent();
            ResponseTextBox.Focus();

            // Requires a system instance with a display card at construction time.
            Title = WSBSystem.WSSystem.GetSystem().GetDisplayCard().CateName(MiriVio.WCFieldCateID.Note).ToString();
        }
        #endregion

        #region event handler - button & checkbox click
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window already ends ShowDialog with that value.
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void PWDlg_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion


    }
}
