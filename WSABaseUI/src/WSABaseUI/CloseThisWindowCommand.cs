/*
 * Provides one shared ICommand that closes the Window passed as its command parameter; any other
 * parameter, including null, makes CanExecute false and Execute do nothing.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace WSABaseUI
{
    public class CloseThisWindowCommand : ICommand
    {
        public static readonly ICommand Instance = new CloseThisWindowCommand();

        #region ICommand Implementation

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is Window;
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                var window = (Window) parameter;
                window.Close();
            }
        }

        #endregion

        private CloseThisWindowCommand()
        {
            // Subscribing a no-op handler here means the event field is never null.
            CanExecuteChanged = onCanExecuteChanged;
        }

        private void onCanExecuteChanged(object sender, EventArgs e)
        {
        }
    }
}
