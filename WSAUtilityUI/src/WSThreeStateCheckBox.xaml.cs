/*
 * A user control that pairs a check box with a text label holding a category name and supports
 * renaming in place. SetEditStatus hides the label and adds a text box with the current name,
 * remembering the old one. SetReadStatus copies the edited text back to the label and to
 * CategoryName, then removes the box. Instances sort by CategoryName, and clicks on the inner
 * check box are re-raised as OnCmdClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WSAUtilityUI
{
    /// <summary>
    /// WSThreeStateCheckBox.xaml 的互動邏輯
    /// </summary>
    public partial class WSThreeStateCheckBox : UserControl ,IComparable
    {
        public delegate void EventClick(object sender, EventArgs e);
        public event EventClick OnCmdClick;

        public string CategoryName;
        public string CategoryID;

        public int CheckNum;
        public bool bPrimary;   //title-category editor

        public TextBox editBox;//use to edit for Title-Category
        private string m_strName;

        public bool bNew;
        public bool bEdit;

        public Nullable<Boolean> IsChecked;

        public WSThreeStateCheckBox()
        {
            InitializeComponent();
            editBox = new TextBox();
            CheckNum = 0;
            bPrimary = false;
            bNew = false;
            bEdit = false;
            theCheck.Click += theCheck_Click;
            CategoryName = "";
            CategoryID = "";
        }

        /// <summary>
        /// Subscribers receive this control, not the inner check box, as the sender.
        /// </summary>
        void theCheck_Click(object sender, RoutedEventArgs e)
        {
            if (OnCmdClick != null)
                OnCmdClick(this, e);
        }

        public string GetOriginalName()
        {
            // Returns the name saved by the last SetEditStatus, or null if it was never called.
            return m_strName;
        }

        /// <summary>
        /// Orders by string.CompareTo on CategoryName, which is a culture-sensitive comparison.
        /// Anything that is not a WSThreeStateCheckBox, null included, throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            WSThreeStateCheckBox temp = obj as WSThreeStateCheckBox;
            if (temp != null)
            {
                string thisCatName = this.CategoryName;
                string tempCatName = temp.CategoryName;
                return thisCatName.CompareTo(tempCatName);
            }
            else
                throw new ArgumentException("Object is invalid");
        }

        public void SetEditStatus()
        {
            m_strName = theText.Text;
            editBox.Text = theText.Text;
            theCheck.Margin = new Thickness(0, 0, 0, 0);
            theCheck.Content = "";

            theText.Visibility = Visibility.Collapsed;
            // This check keeps repeated calls from adding the edit box twice.
            if (!panel.Children.Contains(editBox))
                panel.Children.Add(editBox);
            editBox.SelectAll();
            editBox.Focus();

            bEdit = true;
        }

        public void SetReadStatus()
        {
            theText.Text = editBox.Text;
            theText.Visibility = Visibility.Visible;

            CategoryName = editBox.Text;
            panel.Children.Remove(editBox);

            bNew = false;
            bEdit = false;
        }
    }
}
