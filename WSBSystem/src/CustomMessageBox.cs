/*
 * A two-button WPF dialog whose title, message and button captions come from the caller. The
 * chosen button is stored in the public messageBoxResult, which the caller reads after the window
 * closes.
 */
using System;
using System.Windows;

namespace WSBSystem
{
    public partial class CustomMessageBox : Window
    {
        public MessageBoxResult messageBoxResult = MessageBoxResult.None;

        public CustomMessageBox(string strTitle, string strContent, string okValue, string cancelValue)
        {
            InitializeComponent();

            Title = strTitle;
            txtContent.Text = strContent;
            btnOK.Content = okValue;
            btnCancel.Content = cancelValue;
        }
        void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            messageBoxResult = MessageBoxResult.Cancel;
            Close();
        }

        void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            messageBoxResult = MessageBoxResult.OK;
            Close();
        }

        void Window_Closed(object sender, EventArgs e)
        {
            // Closing the window without either button leaves the result None, and this turns it
            // into Cancel. A button handler sets its value before Close, so that value is kept.
            if (messageBoxResult == MessageBoxResult.None)
            {
                messageBoxResult = MessageBoxResult.Cancel;
            }
            Close();
        }
    }
}
