/*
 * Splits a code of up to sixteen characters across four text boxes of four characters each, and
 * joins them back together. The Text setter fills the boxes from a string. While typing, focus
 * moves from one box to the next when the caret reaches position 4 in the first three boxes. The
 * fourth box has no such handler, so focus stays there, and loading the control puts focus in the
 * first box.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WCSevenX
{
    /// <summary>
    /// Interaction logic for XCodeTextBox.xaml
    /// </summary>
    public partial class XCodeTextBox : UserControl
    {
        public XCodeTextBox()
        {
            InitializeComponent();
        }

        public string Text
        {
            get
            {
                // Joins the four boxes with no separator, so the result's length is the sum of
                // what each box holds.
                return tb1.Text + tb2.Text + tb3.Text + tb4.Text;
            }

            set
            {
                string sCodeText = value;

                // Each pass takes the slice starting at i * 4, up to four characters long. For
                // "ABCD123", box 1 gets "ABCD", box 2 gets "123", and boxes 3 and 4 are cleared
                // because nLeft is zero for them. Characters past the sixteenth
                // are dropped.
                for (int i = 0; i < 4; ++i)
                {
                    int nStartIdx = Math.Min(i * 4, sCodeText.Length);
                    int nLeft = sCodeText.Length - nStartIdx;

                    if (nLeft >= 0)
                    {
                        string s = sCodeText.Substring(nStartIdx, Math.Min(nLeft, 4));

                        switch(i)
                        {
                            case (0):
                                tb1.Text = s;
                                break;

                            case (1):
                                tb2.Text = s;
                                break;

                            case (2):
                                tb3.Text = s;
                                break;

                            case (3):
                                tb4.Text = s;
                                break;
                        }
                    }
                }
            }
        }

        private void tb1_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (tb != null)
            {
                int nCaretIdx = tb.CaretIndex;

                // Reaching caret position 4 hands focus to the second box, so entry continues
                // without a click; the next two handlers chain the same way.
                if(nCaretIdx ==4)
                {
                    tb2.Focus();
                }
            }
        }

        private void tb2_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (tb != null)
            {
                int nCaretIdx = tb.CaretIndex;

                if (nCaretIdx == 4)
                {
                    tb3.Focus();
                }
            }
        }

        private void tb3_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (tb != null)
            {
                int nCaretIdx = tb.CaretIndex;

                if (nCaretIdx == 4)
                {
                    tb4.Focus();
                }
            }
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            tb1.Focus();
        }
    }
}
