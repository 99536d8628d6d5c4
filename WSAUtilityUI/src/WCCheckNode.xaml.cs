/*
 * Shows a category as an icon beside a text label and lets lists of these nodes be sorted by their
 * label text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WSAUtilityUI;

namespace WSAUtilityUI
{
    /// <summary>
    /// WCCheckNode.xaml 的互動邏輯
    /// </summary>
    public partial class WCCheckNode : UserControl, IComparable
    {
        public WCCheckNode()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These properties hide the inherited UserControl members of the same name, so they reach
        /// the label only when used through a WCCheckNode reference.
        /// </summary>
        public double FontSize { get { return (double)theCategory.FontSize; } set { theCategory.FontSize = value; } }
        public Brush Foreground { get { return theCategory.Foreground; } set { theCategory.Foreground = value; } }
        public string CategoryName { get { return theCategory.Text; } set { theCategory.Text = value; } }
        public string CategoryID;
        /// <summary>
        /// Orders nodes by CategoryName with culture-sensitive string comparison; any argument that
        /// is not a WCCheckNode, including null, throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            WCCheckNode item = obj as WCCheckNode;
            if (item != null)
            {
                string firstname = this.CategoryName;
                string lastname = item.CategoryName;
                return firstname.CompareTo(lastname);
            }
            else
                throw new ArgumentException("Object is invalid");
        }
    }
}
