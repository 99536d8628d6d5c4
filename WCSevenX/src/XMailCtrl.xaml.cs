/*
 * Shows a label and tooltip taken from a card, together with a drop-down of the card's e-mail
 * addresses and a close button. SetWSCard attaches the card, sets its current mail index to the
 * first address and fills the label and list. Picking another address moves the card's index and
 * re-reads the label and tooltip. The template selector gives the drop-down's closed box and its
 * open list different item templates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WCSevenX
{
    public class eMailTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = (ContentPresenter)container;

            // The presenter in the closed ComboBox has the ComboBox as its templated parent, while
            // presenters in the open list belong to ComboBoxItems, so this test tells the two
            // apart. FindResource throws if the named template is not in scope.
            if (element.TemplatedParent is System.Windows.Controls.ComboBox)
            {
                return (DataTemplate)element.FindResource("eMailComboCollapsed");
            }
            else
            {
                return (DataTemplate)element.FindResource("eMailComboExpanded");
            }
        }
    }

    /// <summary>
    /// Interaction logic for XMailCtrl.xaml
    /// </summary>
    public partial class XMailCtrl : UserControl
    {
        public XMailCtrl()
        {
            InitializeComponent();
        }

        public MiriVio.WSCard Card { get; set; }

        /// <summary>
        /// Event
        /// </summary>
        public event Event OnCloseBtn;

        public delegate void Event(object sender, EventArgs e);

        /// <summary>
        /// Public Property
        /// </summary>
        public static readonly DependencyProperty MailCaptionProperty = DependencyProperty.Register("MailCaption", typeof(string), typeof(XMailCtrl));

        public static readonly DependencyProperty MailTipProperty = DependencyProperty.Register("MailTip", typeof(string), typeof(XMailCtrl));

        public string MailCaption
        {
            get
            {
                return (string)GetValue(MailCaptionProperty);
            }

            set
            {
                SetValue(MailCaptionProperty, value);
            }
        }

        public string MailTip
        {
            get
            {
                return (string)GetValue(MailTipProperty);
            }

            set
            {
                SetValue(MailTipProperty, value);
            }
        }

        public string GetMailCaption()
        {
            if(Card != null)
            {
                return Card.Tag;
            }

            return "";
        }

        public string GetMailTip()
        {
            if (Card != null)
            {
                return Card.MailSentCaption;
            }

            return "";
        }

        public void SetWSCard(MiriVio.WSCard rCard)
        {
            Card = rCard;

            // With one address or none there is nothing to choose, so the list is hidden, though
            // Hidden keeps its space in the row.
            if (Card.EMail.Count > 1)
                cBSelect.Visibility = Visibility.Visible;
            else
                cBSelect.Visibility = Visibility.Hidden;

            Card.SetCurrMailSentIdx(0);

            MailCaption = GetMailCaption();
            MailTip = GetMailTip();

            // Items are appended in the card's EMail order, so a list index equals the mail index
            // passed to SetCurrMailSentIdx on selection. Existing items are not cleared first, so
            // each call adds this card's addresses after any already there.
            for (int i = 0; i < rCard.EMail.Count; ++i)
            {
                cBSelect.Items.Add(rCard.EMail[i]);
            }
        }

        #region Controller Event Section
        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Button_CloseClick(object sender, RoutedEventArgs e)
        {
            if (OnCloseBtn != null)
                OnCloseBtn(this, e);
        }

        private void cBSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Card != null)
            {
                // The card's index is moved first, then caption and tip are read back from the
                // card so the label follows the chosen address.
                Card.SetCurrMailSentIdx(cBSelect.SelectedIndex);

                MailCaption = GetMailCaption();
                MailTip = GetMailTip();                
            }
        }

        #endregion

    }
}
