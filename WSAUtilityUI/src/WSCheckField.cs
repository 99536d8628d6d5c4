/*
 * A check box for one card field in the field options page. Ticking or clearing it, by the user or
 * by code, raises OnCmdCheck with the new state and the field's ID.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MiriVio;

namespace WSAUtilityUI
{
    public class CheckEventArgs : EventArgs
    {
        /// <summary>The new state of the check box (bool).</summary>
        public object lParam;
        /// <summary>The field the check box stands for (WCFieldID).</summary>
        public object Param;
    }

    public class WSCheckField : UserControl
    {
        public delegate void EventCheck(object sender, CheckEventArgs e);
        public event EventCheck OnCmdCheck;

        private CheckBox theCheck = new CheckBox();

        public WCFieldID FieldID { get; set; }

        public WSCheckField()
        {
            theCheck.Margin = new Thickness(4, 2, 0, 2);
            theCheck.Checked += theCheck_CheckChanged;
            theCheck.Unchecked += theCheck_CheckChanged;
            Content = theCheck;
        }

        public string Header
        {
            get { return theCheck.Content as string; }
            set { theCheck.Content = value; }
        }

        public bool IsChecked
        {
            get { return theCheck.IsChecked == true; }
            set { theCheck.IsChecked = value; }
        }

        private void theCheck_CheckChanged(object sender, RoutedEventArgs e)
        {
            if (OnCmdCheck != null)
                OnCmdCheck(sender, new CheckEventArgs { lParam = IsChecked, Param = FieldID });
        }
    }
}
