/*
 * Runs a WPF dialog for typing or editing one mail address in an autocomplete box (actbox). The
 * constructor picks edit mode, keeping the given Run in m_EditRun, or tip mode, where szKey shows
 * in gray as a placeholder that m_bTip tracks. Once the window loads, key and selection handlers
 * are wired. Enter goes through KeyDown(), which either rewrites the edited Run's MailContent or
 * builds a new Run and passes it to AddMail. Picking a suggestion goes through
 * MailBoxSelectedComboBoxFinish. Both paths end by closing the dialog.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using MiriVio;
using WSBSystem;
using WSBUtility;

namespace WSAUtilityUI
{
    /// <summary>
    /// MailEditorDlg.xaml 的互動邏輯
    /// </summary>
    public partial class MailEditorDlg : Window
    {
        public static List<WSCard> SelectedCard;

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        public MailEditorDlg(System.Windows.Documents.Run editRun, string szKey)
        {
            InitializeComponent();
            // A missing Run, an empty one, or one whose text is exactly ";" leaves m_EditRun null,
            // so Enter later creates a new address instead of editing one.
            if (editRun == null || string.IsNullOrEmpty(editRun.Text))
            {
                m_bTip = true;
                actbox.MailBox.Foreground = Brushes.Gray;
                actbox.MailBox.Text = szKey;
                actbox.MailBox.CaretIndex = 0;
            }
            else
            {
                if (editRun != null && string.Compare(editRun.Text, ";") != 0)
                {
                    m_EditRun = editRun;
                    this.actbox.MailBox.Text = m_EditRun.Text;
                    this.actbox.MailBox.CaretIndex = this.actbox.MailBox.Text.Length;
                    this.actbox.MailBox.CaretIndex = 0;
                }
                else
                {
                    m_bTip = true;
                    actbox.MailBox.Foreground = Brushes.Gray;
                    actbox.MailBox.Text = szKey;
                    actbox.MailBox.CaretIndex = 0;
                }
            }

            // Focus and handler wiring wait for Loaded because the text box can only take keyboard
            // focus once the window is shown.
            this.Loaded += new RoutedEventHandler(MailEditorDlg_Loaded);
        }
        private void MailEditorDlg_Loaded(object sender, RoutedEventArgs e)
        {
            this.actbox.MailBox.Focus();
            Keyboard.Focus(actbox.MailBox);
            actbox.MailBox.KeyDown += MailBox_KeyDown;
            actbox.MailBox.PreviewKeyDown += MailBox_PreviewKeyDown;
            actbox.SelectedComboBoxFinish += MailBoxSelectedComboBoxFinish;
        }

        /// <summary>
        /// When the edited Run has changed text, or was edited before, the chosen card replaces its
        /// MailContent in place. The display text is the first Name entry, falling back to the
        /// first EMail entry when that name is empty. Otherwise the card goes to the
        /// SelectedComboBoxFinish subscriber, or, with none, the box text is handled as if Enter
        /// were pressed.
        /// </summary>
        private void MailBoxSelectedComboBoxFinish(object sender, WSCard aCard)
        {
            if (m_EditRun != null && IsEdit(m_EditRun, actbox.MailBox.Text))
            {
                if (m_EditRun.Tag is MailContent)
                {
                    MailContent mailComent = m_EditRun.Tag as MailContent;
                    // Indexes [0] directly, so the card needs at least one Name entry, and at
                    // least one EMail entry when that name is empty.
                    if (aCard.Name[0] != null && !string.IsNullOrEmpty(aCard.Name[0].Name))
                    {
                        mailComent.strShowUI = aCard.Name[0].Name;
                    }
                    else
                    {
                        mailComent.strShowUI = aCard.EMail[0].ToString();
                    }                    
                    mailComent.theCard = aCard;
                    m_EditRun.Text = mailComent.strShowUI;
                    this.Close();
                    return;
                }

            }
            if(this.SelectedComboBoxFinish != null)
            {
                this.SelectedComboBoxFinish(this, aCard);
            }
            else
            {
                KeyDown();
            }
            this.Close();
        }
        private bool IsEdit(System.Windows.Documents.Run aRun, string szKeyin)
        {
            bool bEdit = false;
            if (aRun.Tag is MailContent)
            {
                MailContent t = aRun.Tag as MailContent;
                if (t.bEdit == false)
                {
                    if (string.Compare(szKeyin, aRun.Text) == 0)
                    {
                        bEdit = false;
                    }
                    else
                    {
                        bEdit = true;
                    }
                }
                else
                {
                    bEdit = true;
                }
            }
            return bEdit;
        }
        private void MailBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                KeyDown();
            }
        }
        private void KeyDown()
        {
            // Edit mode changes the Run only when IsEdit reports a change; an unchanged address
            // just closes the dialog.
            if (m_EditRun != null)
            {
                if (IsEdit(m_EditRun, actbox.MailBox.Text))
                {
                    if (m_EditRun.Tag is MailContent)
                    {
                        m_EditRun.Text = this.actbox.MailBox.Text;
                        MailContent mailContent = m_EditRun.Tag as MailContent;
                        mailContent.bEdit = true;
                        mailContent.strShowUI = this.actbox.MailBox.Text;
                        // The changes below go to the card returned by Clone, not to the one the
                        // Run held before.
                        mailContent.theCard = mailContent.theCard.Clone(false);
                        // The typed text becomes the card's only address, stored as Office_Email1.
                        // Name and Organization are cleared so the Run's display comes from the
                        // address alone.
                        mailContent.theCard.SetFieldString(WCFieldID.Home_Email1, "");
                        mailContent.theCard.SetFieldString(WCFieldID.Office_Email1, actbox.MailBox.Text);
                        mailContent.theCard.Name.Clear();
                        mailContent.theCard.Organization.Clear();
                        mailContent.theCard.SetFieldString(WCFieldID.Other_Email1, "");
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(this.actbox.MailBox.Text) == true)
                        {
                            this.Close();
                            return;
                        }
                        System.Windows.Documents.Run newRun = new System.Windows.Documents.Run(this.actbox.MailBox.Text);
                        WSCard card = new WSCard(CARD_USE_FOR.CUF_MAIL_SELECT);
                        card.SetFieldString(WCFieldID.Home_Email1, "");
                        card.SetFieldString(WCFieldID.Office_Email1, actbox.MailBox.Text);
                        card.SetFieldString(WCFieldID.Other_Email1, "");
                        MailContent controlMemebr = new MailContent();
                        controlMemebr.theCard = card;
                        controlMemebr.strShowUI = this.actbox.MailBox.Text;
                        controlMemebr.bEdit = true;
                        newRun.Tag = controlMemebr;
                        if (AddMail != null) AddMail(newRun);
                    }
                    // FindResource throws if no "NormalDecorations" style is reachable from the
                    // Run.
                    m_EditRun.Style = (Style)m_EditRun.FindResource("NormalDecorations");
                }
            }
            else
            {
                // An empty box adds nothing. Pressing Enter while the placeholder shows ends up
                // here, because the preview handler clears the text first.
                if (string.IsNullOrEmpty(this.actbox.MailBox.Text) == true)
                {
                    this.Close();
                    return;
                }
                // The new card is built only from the typed address and is marked bEdit, so IsEdit
                // treats it as edited later. AddMail is called with its default isAdd of true.
                System.Windows.Documents.Run newRun = new System.Windows.Documents.Run(this.actbox.MailBox.Text);
                WSCard card = new WSCard(CARD_USE_FOR.CUF_MAIL_SELECT);
                card.SetFieldString(WCFieldID.Home_Email1, "");
                card.SetFieldString(WCFieldID.Office_Email1, actbox.MailBox.Text);
                card.SetFieldString(WCFieldID.Other_Email1, "");
                MailContent controlMemebr = new MailContent();
                controlMemebr.theCard = card;
                controlMemebr.strShowUI = this.actbox.MailBox.Text;
                controlMemebr.bEdit = true;
                newRun.Tag = controlMemebr;
                if (AddMail != null) AddMail(newRun);
                this.Close();
                return;
            }
            this.Close();          
        }

        /// <summary>
        /// PreviewKeyDown runs before the box handles the key. While the placeholder shows,
        /// navigation keys leave it in place. Any other key clears it and switches to black text,
        /// so a typed character lands in an empty box.
        /// </summary>
        private void MailBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (m_bTip == true)
            {
                switch (e.Key)
                {
                    case Key.PageUp:
                    case Key.PageDown:
                    case Key.End:
                    case Key.Home:
                    case Key.Left:
                    case Key.Up:
                    case Key.Right:
                    case Key.Down:
                        break;
                    default:
                        actbox.MailBox.Text = "";
                        actbox.MailBox.Foreground = Brushes.Black;
                        m_bTip = false;
                        break;
                }
            }
        }

        /// <summary>
        /// isAdd defaults to true; this class always calls AddMail with the Run alone.
        /// </summary>
        public delegate void AddMailDelegate(System.Windows.Documents.Run newRun, bool isAdd = true);
        public AddMailDelegate AddMail = null;
        /// <summary>
        /// When set, a picked suggestion is handed here instead of being added through KeyDown.
        /// </summary>
        public AutoCompleteTextBox.EventSelectedComboBoxFinish SelectedComboBoxFinish = null;
        /// <summary>
        /// Null when the dialog creates a new address rather than editing an existing Run.
        /// </summary>
        private System.Windows.Documents.Run m_EditRun = null;
        /// <summary>
        /// True while the gray szKey placeholder is in the box and not yet cleared by a keystroke.
        /// </summary>
        private bool m_bTip = false;
    }

}
