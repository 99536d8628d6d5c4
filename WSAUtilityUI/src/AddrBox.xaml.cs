/*
 * Shows one address row, either a dropdown of address choices or a plain text box, with up, down,
 * delete and add buttons that appear only while the mouse is over the row. The row finds its place
 * by scanning the sibling rows in its parent StackPanel, and that place decides whether up, down
 * and add are enabled. The buttons never change the list themselves: each click turns the row's
 * Tag, a WSCard or a Guid, into an ID string and passes it to a delegate the owner assigned, so
 * the owner must set Tag and the delegates and then reorder or rebuild the rows.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using WSABaseUI;
using MiriVio;

namespace WSAUtilityUI
{
    /// <summary>
    /// AddrBox.xaml 的互動邏輯
    /// </summary>
    public partial class AddrBox : UserControl
    {
        /// <summary>
        /// Each delegate field holds one owner callback that receives the row's ID string; while a
        /// field is null, its button click does nothing.
        /// </summary>
        public delegate void OnUpPositionDelegate(string CardID);
        public OnUpPositionDelegate OnUpPositionEvent = null;

        public delegate void OnDownPositionDelegate(string CardID);
        public OnDownPositionDelegate OnDownPositionEvent = null;

        public delegate void OnDeleteDelegate(string CardID);
        public OnDeleteDelegate OnDeleteEvent = null;

        public delegate void OnAddDelegate(string szID);
        public OnAddDelegate OnAddEvent = null;

        // BTextBox -- 是否顯示文字輸入盒 (land mark 不用 textbox)
        public AddrBox(bool bTextBox = false)
        {
            InitializeComponent();

            // With a text box the combo is collapsed, not just hidden, so it takes no space in the
            // horizontal row.
            if (bTextBox)
            {
                AddrNameCombo.Visibility = System.Windows.Visibility.Collapsed;
                AddrTextBox.Visibility = System.Windows.Visibility.Visible;
            }

            // Hovering over the inner container, not the title, shows and hides the buttons.
            Container.MouseEnter += new System.Windows.Input.MouseEventHandler(Container_MouseEnter);
            Container.MouseLeave += new System.Windows.Input.MouseEventHandler(Container_MouseLeave);

            AddrNameCombo.DropDownOpened += new EventHandler(AddrNameCombo_DropDownOpened); 
            AddrNameCombo.DropDownClosed += new EventHandler(AddrNameCombo_DropDownClosed); 
        }
        /// <summary>
        /// Every combo item must be an AddrComboItem, as the foreach cast requires. On close the
        /// add buttons are collapsed and each item's saved column widths are restored, which undoes
        /// what DropDownOpened did.
        /// </summary>
        private void AddrNameCombo_DropDownClosed(object sender, EventArgs e)
        {
            foreach(AddrComboItem addritem in AddrNameCombo.Items)
            {
                addritem.AddTextBtn.Visibility = System.Windows.Visibility.Collapsed;
                addritem.FixWidth();
            }
        }
        /// <summary>
        /// Add buttons show only when the combo holds more than one item, so with a single item
        /// they stay collapsed. Widths switch to Auto so items size to their content while the list
        /// is open.
        /// </summary>
        private void AddrNameCombo_DropDownOpened(object sender, EventArgs e)
        {
            foreach (AddrComboItem addritem in AddrNameCombo.Items)
            {
                if (AddrNameCombo.Items.Count > 1)
                {
                    addritem.AddTextBtn.Visibility = System.Windows.Visibility.Visible;
                }

                addritem.UnFixWidth();
            }
        }

        private void Container_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            HideFunctionButton();
        }

        private void Container_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ShowFunctionButton();
        }

        public void HideFunctionButton()
        {
            // The buttons use Hidden rather than Collapsed, so they keep their layout space and
            // the row width does not change on hover. The check makes repeated leave events do
            // nothing.
            if (UpBtn.Visibility == Visibility.Visible)
            {
                UpBtn.Visibility = Visibility.Hidden;
                DownBtn.Visibility = Visibility.Hidden;
                DelBtn.Visibility = Visibility.Hidden;
                AddBtn.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Returns this row's index among the parent StackPanel's children by comparing Tag with ==
        /// on object, which is reference equality; every child must be an AddrBox. Returns -1 when
        /// the parent is not a StackPanel or no child matches.
        /// </summary>
        private int GetPosition()
        {
            if(this.Parent is StackPanel)
            {
                StackPanel parent = this.Parent as StackPanel;

                int i = 0;
                foreach (AddrBox box in parent.Children)
                {
                    if (box.Tag == this.Tag)
                        return i;
                    i++;
                }
            }

            return -1;
        }

        public void ShowFunctionButton()
        {
            // Enable states are worked out only when the buttons go from hidden to visible, so
            // they reflect the row count at the moment the mouse enters.
            if(UpBtn.Visibility == Visibility.Hidden)
            {
                UpBtn.Visibility = Visibility.Visible;
                DownBtn.Visibility = Visibility.Visible;
                DelBtn.Visibility = Visibility.Visible;
                AddBtn.Visibility = Visibility.Visible;

                // 位置最前面，不能往上移
                if (GetPosition() == 0)
                {
                    UpBtn.IsEnabled = false;
                }
                else
                {
                    UpBtn.IsEnabled = true;
                }

                // 位置最後面，不能往下移
                if (this.Parent is StackPanel)
                {
                    StackPanel parent = this.Parent as StackPanel;
                    // Example: with three rows, the row at index 2 gives 2 + 1 == 3, so it cannot
                    // move down.
                    if(parent.Children.Count == (GetPosition() + 1))
                    {
                        DownBtn.IsEnabled = false;
                    }
                    else
                    {
                        DownBtn.IsEnabled = true;
                    }

                    // 超過 25 個小景點，不能再新增
                    if(parent.Children.Count >= 25)
                    {
                        AddBtn.IsEnabled = false;
                    }
                    else
                    {
                        AddBtn.IsEnabled = true;
                    }
                }
            }
        }

        private void UpBtn_Click(object sender, RoutedEventArgs e)
        {
            // A WSCard Tag sends its CardID and a Guid Tag sends its string form; any other Tag
            // type sends nothing. The down, delete and add handlers follow the same pattern.
            if (OnUpPositionEvent != null && Tag != null)
            {
                if(Tag is WSCard)
                {
                    WSCard card = Tag as WSCard;

                    if (card != null)
                        OnUpPositionEvent(card.CardID);
                }
                else if(Tag is Guid)
                {
                    string szID = Tag.ToString();

                    OnUpPositionEvent(szID);
                }
            }
        }

        private void DownBtn_Click(object sender, RoutedEventArgs e)
        {
            if (OnDownPositionEvent != null && Tag != null)
            {
                if (Tag is WSCard)
                {
                    WSCard card = Tag as WSCard;

                    if (card != null)
                        OnDownPositionEvent(card.CardID);
                }
                else if(Tag is Guid)
                {
                    string szID = Tag.ToString();

                    OnDownPositionEvent(szID);
                }
            }
        }

        private void DelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (OnDeleteEvent != null && Tag != null)
            {
                if (Tag is WSCard)
                {
                    WSCard card = Tag as WSCard;

                    if (card != null)
                        OnDeleteEvent(card.CardID);
                }

                if(Tag is Guid)
                {
                    OnDeleteEvent(Tag.ToString());
                }
            }
        }

        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            if (OnAddEvent != null && Tag != null)
            {
                if(Tag is Guid)
                {
                    string szID = Tag.ToString();

                    OnAddEvent(szID);
                }

                WSCard card = Tag as WSCard;
                if(card != null)
                {
                    OnAddEvent(card.CardID);
                }
            }
        }

        private void AddTextBtn_Click(object sender, RoutedEventArgs e)
        {
            if (OnAddEvent != null && Tag != null)
            {
                if (Tag is Guid)
                {
                    string szID = Tag.ToString();

                    OnAddEvent(szID);
                }

                WSCard card = Tag as WSCard;
                if (card != null)
                {
                    OnAddEvent(card.CardID);
                }
            }
        }
    }
}
