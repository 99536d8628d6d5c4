/*
 * Shows mail recipients in a rich text box as a single paragraph of runs. Each recipient is an
 * underlined run tagged with a MailContent and followed by a plain ";" run. Cards come in through
 * AddCard, AddSelectedCards or the editor dialog's AddMail event, and GetCards reads them back
 * from the run tags. Selection changes record the run under the caret in m_CurrentRun and select
 * it whole. The key and mouse handlers then move it, delete it or open the editor dialog relative
 * to that run, rather than editing text character by character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MiriVio;
using WSBUtility;
using WSBSystem;
using WSBGlobal;
using WCSQLDB;
using WSAUtilityUI;

namespace WSAUtilityUI
{
    public partial class MailAddressBox : UserControl
    {
        /// <summary>
        /// Run that the key handlers act on. SelectionChanged sets it to the run holding the caret,
        /// and Right, Delete and Back move it or set it to null.
        /// </summary>
        private Run m_CurrentRun = null;
        /// <summary>
        /// Paragraph that holds every recipient run. The constructor makes it the document's only
        /// block, so the other methods read and change it directly.
        /// </summary>
        private Paragraph m_MainParagraph = new System.Windows.Documents.Paragraph();
        /// <summary>
        /// Most recent editor dialog. A new one is created only when this is null or no longer
        /// active.
        /// </summary>
        private MailEditorDlg m_EditorDlg = null;
        /// <summary>
        /// Scratch copy of the paragraph's runs, refilled on each Right, Delete and Back key press
        /// before it is indexed.
        /// </summary>
        private List<Run> m_RunList = new List<Run>();
        private int mPrevMailAddressTextBoxLineCount = 1;

        public MailAddressBox()
        {
            InitializeComponent();
            // Keeps the box height between 30 and 60 device-independent units.
            MailAddressTextBox.MinHeight = 30;
            MailAddressTextBox.MaxHeight = 60;
            // Replaces whatever blocks the markup created with m_MainParagraph, which every other
            // method assumes is the document's content.
            MailAddressTextBox.Document.Blocks.Clear();
            MailAddressTextBox.Document.Blocks.Add(m_MainParagraph);
            // Tags the whole document content with the "en" language.
            TextRange ssText = new System.Windows.Documents.TextRange(MailAddressTextBox.Document.ContentStart, MailAddressTextBox.Document.ContentEnd);
            ssText.ApplyPropertyValue(TextElement.LanguageProperty, "en");

        }

        /// <summary>
        /// Clears the caller's list and fills it in place with the card of every inline whose Tag
        /// is a MailContent, in display order. The ";" separators carry no such Tag and are
        /// skipped. Always returns true.
        /// </summary>
        public bool GetCards(ref List<WSCard> vCardList)
        {
            vCardList.Clear();
            foreach (Inline node in m_MainParagraph.Inlines)
            {
                if (node.Tag is MailContent)
                {
                    MailContent mailinfo = node.Tag as MailContent;
                    vCardList.Add(mailinfo.theCard);
                }
            }
            return true;
        }
        /// <summary>
        /// Appends each emailable card as a labelled run plus a ";" separator, skipping null and
        /// non-emailable cards. It then puts the caret at the end and scrolls so the last added
        /// recipient is visible.
        /// </summary>
        public void AddSelectedCards(List<WSCard> aCards)
        {
            foreach (WSCard card in aCards)
            {
                if (card != null && card.IsEmailable)
                {
                    MailContent mailinfo = new MailContent();
                    // The label is the first name when it is set, otherwise the first e-mail
                    // address as text. For example, a card with an empty name shows its address.
                    if (card.Name[0] != null && !string.IsNullOrEmpty(card.Name[0].Name))
                    {
                        mailinfo.strShowUI = card.Name[0].Name;
                    }
                    else
                    {
                        mailinfo.strShowUI = card.EMail[0].ToString();
                    }
                    mailinfo.theCard = card;
                    Run mailAddress = new Run(mailinfo.strShowUI);
                    // UnderlineDecorations marks a recipient run and NormalDecorations a
                    // separator. Both styles must exist in the control's resources, or
                    // FindResource throws.
                    mailAddress.Style = (Style)this.FindResource("UnderlineDecorations");
                    // GetCards reads this MailContent tag back, so a run without it is not treated
                    // as a recipient.
                    mailAddress.Tag = mailinfo;
                    m_MainParagraph.Inlines.Add(mailAddress);
                    Run mailSplitter = new Run(";");
                    mailSplitter.Style = (Style)this.FindResource("NormalDecorations");
                    m_MainParagraph.Inlines.Add(mailSplitter);
                }
            }
            MailAddressTextBox.CaretPosition = MailAddressTextBox.Document.ContentEnd;
            MailAddressTextBox.ScrollToEnd();
            GetLineCount(true);
        }

        /// <summary>
        /// Adds one card the same way as AddSelectedCards, but through AddNewCardinUI, which first
        /// drops one empty run. Returns false and adds nothing when the card is null or cannot
        /// receive mail.
        /// </summary>
        public bool AddCard(WSCard aCard)
        {
            if (aCard != null && aCard.IsEmailable)
            {
                MailContent mailinfo = new MailContent();
                if (aCard.Name[0] != null && !string.IsNullOrEmpty(aCard.Name[0].Name))
                {
                    mailinfo.strShowUI = aCard.Name[0].Name;
                }
                else
                {
                    mailinfo.strShowUI = aCard.EMail[0].ToString();
                }
                AddNewCardinUI(mailinfo);//ui에 추가
                // Setting the card after the run is built still reaches GetCards, because the
                // run's Tag refers to this same MailContent object.
                mailinfo.theCard = aCard; 
                GetLineCount();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same null and emailable test as AddCard, without changing the box.
        /// </summary>
        public bool IsCanSend(WSCard aCard)
        {
            if (aCard != null && aCard.IsEmailable)
            {
                return true;
            }
            return false;
        }
        private void GetLineCount(bool isAddMoreHeight = false)
        {
            MailAddressTextBox.CaretPosition = MailAddressTextBox.Document.ContentEnd;
            MailAddressTextBox.ScrollToEnd();
        }
        /// <summary>
        /// Counts the caret's line, starting at 1, by stepping from the document's first line start
        /// one line at a time. It stops when it reaches or passes the line start holding the caret,
        /// or when no further line exists. For example, with the caret on the third line the loop
        /// moves twice and returns 3.
        /// </summary>
        public int GetCurrentLineCount()
        {
            TextPointer tpStart = MailAddressTextBox.CaretPosition.GetLineStartPosition(0);
            TextPointer tpNewStart = MailAddressTextBox.Document.ContentStart.GetLineStartPosition(0);
            int count = 1;
            while (true)
            {
                if (tpStart.CompareTo(tpNewStart) <= 0) break;
                int linesMoved;
                tpNewStart = tpNewStart.GetLineStartPosition(1, out linesMoved);
                // Stops at the last line so the loop ends even if the caret's line start is never
                // passed.
                if (linesMoved == 0) break;
                count++;
            }
            return count;
        }
        /// <summary>
        /// Returns the first card whose first name, or failing that whose first e-mail text, equals
        /// strKey under String.CompareTo. Returns null when none matches.
        /// </summary>
        private WSCard GetCardinList(String strKey, List<WSCard> vCardList)
        {
            foreach (WSCard card in vCardList)
            {
                if (card.Name[0] != null && strKey.CompareTo(card.Name[0].Name) == 0) return card;
                if (card.EMail[0] != null && strKey.CompareTo(card.EMail[0].ToString()) == 0) return card;
            }
            return null;
        }
        /// <summary>
        /// Puts strData in the office e-mail field and leaves the name and company fields empty.
        /// </summary>
        private WSCard NewStringCard(string strData)
        {//  원래 카드형태가 아니었던 이메일의 경우 카드를 만들어 넣어줘야한다.
            WSCard card = new WSCard(CARD_USE_FOR.CUF_MAIL_SELECT);
            card.SetFieldString(WCFieldID.Name1, "");//name
            card.SetFieldString(WCFieldID.Office_Email1, strData);//email
            card.SetFieldString(WCFieldID.Company1, "");//company
            return card;
        }



        /// <summary>
        /// Removes the first run whose text is empty, if there is one, then appends the recipient
        /// run and its ";" separator at the end of the paragraph.
        /// </summary>
        private void AddNewCardinUI(MailContent NameEmail)
        {
            //바뀐 마지막 run
            Run mailAddress = new Run(NameEmail.strShowUI);
            mailAddress.Style = (Style)this.FindResource("UnderlineDecorations");
            mailAddress.Tag = NameEmail;

            // The loop breaks right after Remove, so the collection is not enumerated again after
            // it changes. Only one empty run is removed per call.
            foreach (Run node in m_MainParagraph.Inlines)
            {
                if (string.IsNullOrEmpty(node.Text))
                {
                    m_MainParagraph.Inlines.Remove(node);
                    break;
                }
            }
            m_MainParagraph.Inlines.Add(mailAddress);
            Run mailSplitter = new Run(";");
            mailSplitter.Style = (Style)this.FindResource("NormalDecorations");
            m_MainParagraph.Inlines.Add(mailSplitter);
        }



        /// <summary>
        /// Finds the run in the first paragraph whose range contains the caret, records it in
        /// m_CurrentRun and selects the whole run, so a recipient behaves as a single unit.
        /// </summary>
        private void MailAddressTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            //선택한 Inlines가 m_CurrentRun과 다르면 변경한다.
            TextRange ssRange = new TextRange(MailAddressTextBox.Document.ContentStart, MailAddressTextBox.CaretPosition);

            foreach (Block mainblock in MailAddressTextBox.Document.Blocks)
            {
                if (mainblock is Paragraph == false) continue;
                Paragraph ssParagraph = mainblock as Paragraph;

                foreach (Run ssInline in ssParagraph.Inlines)
                {
                    TextRange sSRunRange = new TextRange(ssInline.ContentStart, ssInline.ContentEnd);
                    if (sSRunRange.Contains(MailAddressTextBox.CaretPosition))
                    {
                        // Detaches this handler while selecting, because Select raises
                        // SelectionChanged again and would re-enter this method. It is attached
                        // again afterwards.
                        MailAddressTextBox.SelectionChanged -= MailAddressTextBox_SelectionChanged;
                        m_CurrentRun = ssInline;
                        // In the last run, the caret is left alone when it sits at the run's end;
                        // anywhere else in that run the run is selected. For example, with a last
                        // run of ";" and the caret after it, the offset is 1, equal to the length,
                        // so nothing is selected.
                        if (m_CurrentRun == m_MainParagraph.Inlines.LastInline)
                        {
                            int offset = m_CurrentRun.ContentStart.GetOffsetToPosition(MailAddressTextBox.CaretPosition);
                            if (offset != m_CurrentRun.Text.Length)
                                MailAddressTextBox.Selection.Select(m_CurrentRun.ContentStart, m_CurrentRun.ContentEnd);
                        }
                        else
                        {
                            MailAddressTextBox.Selection.Select(m_CurrentRun.ContentStart, m_CurrentRun.ContentEnd);
                        }
                        MailAddressTextBox.SelectionChanged += MailAddressTextBox_SelectionChanged;
                        break;
                    }
                }
                // Only the first paragraph block is examined.
                break;
            }
        }
        /// <summary>
        /// Handler for the editor dialog's AddMail event. It appends aRun and a new ";" run to the
        /// first paragraph and puts the caret after that separator, doing nothing when the document
        /// is null.
        /// </summary>
        public void AddNewRun(Run aRun, bool isAdd=true)
        {
            if (MailAddressTextBox.Document != null)
            {
                foreach (Block node in MailAddressTextBox.Document.Blocks)
                {
                    if(node is Paragraph)
                    {
                        Paragraph para = node as Paragraph;
                        para.Inlines.Add(aRun);
                        if(aRun.Tag!=null && aRun.Tag is MailContent)
                        {
                            MailContent info = aRun.Tag as MailContent;
                        }

                        Run mailEmpty = new Run(";");
                        para.Inlines.Add(mailEmpty);
                        MailAddressTextBox.CaretPosition = mailEmpty.ContentEnd;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Handler for the editor dialog's SelectedComboBoxFinish event. The chosen card goes
        /// through AddCard, so a null or non-emailable card is ignored.
        /// </summary>
        private void SelectedComboBoxFinish(object sender, WSCard card)
        {
            AddCard(card);
        }
        /// <summary>
        /// On a double click no further right than x = 460 in the box, opens the editor dialog for
        /// m_CurrentRun in three cases. These are when the current run is a recipient rather than a
        /// ";" separator, when the caret lies in the paragraph's last run, or when the paragraph
        /// holds no run. A dialog opens only when none exists or the last one is no longer active.
        /// </summary>
        private void MailAddressTextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if(MailAddressTextBox.Selection!=null)
            {
                System.Windows.Point clickedpoint = e.GetPosition(this.MailAddressTextBox);
                if (clickedpoint.X > 460) return;
                //임의대로 그 유저컨트롤위치가 결정되고나서 다이얼로그 위치를 설급한다.
                Point pp = e.GetPosition(Application.Current.MainWindow);
                TextRange range = MailAddressTextBox.Selection;
                int offset = range.Start.GetOffsetToPosition(MailAddressTextBox.CaretPosition);
                if (m_CurrentRun != null && (string.Compare(m_CurrentRun.Text, ";", StringComparison.Ordinal) != 0))
                {
                    if (m_EditorDlg == null || m_EditorDlg.IsActive == false)
                    {
                        string title = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 183);
                        m_EditorDlg = new MailEditorDlg(m_CurrentRun, title);


                        TextPointer pp2 = MailAddressTextBox.CaretPosition;
                        Rect r2 = pp2.GetCharacterRect(LogicalDirection.Backward);

                        m_EditorDlg.AddMail += AddNewRun;
                        m_EditorDlg.Owner = Window.GetWindow(this);
                        // Top aligns the dialog with the text box's top-left corner, converted to
                        // main-window coordinates.
                        Point ss = MailAddressTextBox.PointToScreen(new Point(0, 0));
                        ss = Application.Current.MainWindow.PointFromScreen(ss);
                        m_EditorDlg.Top = ss.Y;

                        // For a run of at most one character, such as ";" or an empty run, Left
                        // follows the caret: box X plus the caret's character rectangle X.
                        // Otherwise Left is the mouse position in main-window coordinates.
                        if (m_CurrentRun != null && m_CurrentRun.Text.Length <= 1)
                            m_EditorDlg.Left = ss.X + r2.X;
                        else
                            m_EditorDlg.Left = pp.X;
                        m_EditorDlg.SelectedComboBoxFinish += SelectedComboBoxFinish;
                        // ShowDialog blocks until the dialog closes, so GetLineCount then scrolls
                        // to whatever AddNewRun or AddCard appended.
                        m_EditorDlg.ShowDialog();

                        GetLineCount();
                    }
                }
                else
                {
                    // Reached when m_CurrentRun is null or a ";" separator. The dialog opens only
                    // when the caret is in the last run.
                    Run lastRun = m_MainParagraph.Inlines.LastInline as Run;
                    if (lastRun != null)
                    {
                        TextRange range2 = new TextRange(lastRun.ContentStart, lastRun.ContentEnd);
                        if (range2.Contains(MailAddressTextBox.CaretPosition))
                        {
                            if (m_EditorDlg == null || m_EditorDlg.IsActive == false)
                            {
                                string title = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 183);
                                m_EditorDlg = new MailEditorDlg(m_CurrentRun, title);
                                TextPointer pp2 = MailAddressTextBox.CaretPosition;
                                Rect r2 = pp2.GetCharacterRect(LogicalDirection.Backward);

                                m_EditorDlg.AddMail += AddNewRun;
                                m_EditorDlg.Owner = Window.GetWindow(this);
                                Point ss = MailAddressTextBox.PointToScreen(new Point(0, 0));
                                ss = Application.Current.MainWindow.PointFromScreen(ss);
                                m_EditorDlg.Top = ss.Y;

                                if (m_CurrentRun != null && m_CurrentRun.Text.Length <= 1)
                                    m_EditorDlg.Left = ss.X + r2.X;
                                else
                                    m_EditorDlg.Left = pp.X;
                                m_EditorDlg.SelectedComboBoxFinish += SelectedComboBoxFinish;
                                m_EditorDlg.ShowDialog();
                                GetLineCount();
                            }
                        }
                    }
                    else
                    {
                        // No last run here means an empty paragraph, so the dialog opens for the
                        // first recipient.
                        if (m_EditorDlg == null || m_EditorDlg.IsActive == false)
                        {
                            string title = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 183);
                            m_EditorDlg = new MailEditorDlg(m_CurrentRun, title);
                            TextPointer pp2 = MailAddressTextBox.CaretPosition;
                            Rect r2 = pp2.GetCharacterRect(LogicalDirection.Backward);

                            m_EditorDlg.AddMail += AddNewRun;
                            m_EditorDlg.Owner = Window.GetWindow(this);
                            Point ss = MailAddressTextBox.PointToScreen(new Point(0, 0));
                            ss = Application.Current.MainWindow.PointFromScreen(ss);
                            m_EditorDlg.Top = ss.Y;

                            if (m_CurrentRun != null && m_CurrentRun.Text.Length <= 1)
                                m_EditorDlg.Left = ss.X + r2.X;
                            else
                                m_EditorDlg.Left = pp.X;
                            m_EditorDlg.SelectedComboBoxFinish += SelectedComboBoxFinish;
                            m_EditorDlg.ShowDialog();
                            GetLineCount();
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// For keys other than Tab and Escape, opens the editor dialog when the caret is in the
        /// first paragraph's last run and m_CurrentRun is a ";" separator or empty. It also opens
        /// the dialog when that paragraph has no inlines.
        /// </summary>
        private void MailAddressTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case System.Windows.Input.Key.Tab:
                case System.Windows.Input.Key.Escape:
                    break;
                default:
                    TextRange range = MailAddressTextBox.Selection;
                    foreach (Block node in MailAddressTextBox.Document.Blocks)
                    {
                        if (node is Paragraph)
                        {
                            Paragraph para = node as Paragraph;
                            if (para.Inlines.LastInline is Run)
                            {
                                Run lastRun = para.Inlines.LastInline as Run;
                                TextRange range2 = new TextRange(lastRun.ContentStart, lastRun.ContentEnd);
                                if (range2.Contains(MailAddressTextBox.CaretPosition))
                                {
                                    if (m_CurrentRun != null && (string.Compare(m_CurrentRun.Text, ";", StringComparison.Ordinal) == 0 || m_CurrentRun.Text.Length == 0))
                                    {
                                        #region 에디터 다이얼로그
                                        if (m_EditorDlg == null || m_EditorDlg.IsActive == false)
                                        {
                                            bool isCap = System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock);
                                            string title = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 183);
                                            m_EditorDlg = new MailEditorDlg(m_CurrentRun, title);
                                            m_EditorDlg.Owner = Window.GetWindow(this);
                                            m_EditorDlg.AddMail += AddNewRun;

                                            TextRange range3 = new TextRange(MailAddressTextBox.Document.ContentStart, MailAddressTextBox.CaretPosition);
                                            TextPointer pp = MailAddressTextBox.CaretPosition;


                                            Rect r2 = pp.GetCharacterRect(LogicalDirection.Backward);
                                            Point pp2 = MailAddressTextBox.PointToScreen(new Point(0, 0));
                                            pp2 = Application.Current.MainWindow.PointFromScreen(pp2);
                                            m_EditorDlg.Top = pp2.Y;
                                            // Places the dialog at the caret. Top is the box's
                                            // top, and Left is box X plus the caret rectangle X,
                                            // both in main-window coordinates.
                                            m_EditorDlg.Left = pp2.X + r2.X;
                                            m_EditorDlg.SelectedComboBoxFinish += SelectedComboBoxFinish;
                                            m_EditorDlg.ShowDialog();
                                            GetLineCount();
                                        }
                                        #endregion
                                    }
                                }
                            }
                            else if (para.Inlines.Count == 0)
                            {
                                if (m_EditorDlg == null || m_EditorDlg.IsActive == false)
                                {
                                    bool isCap = System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock);
                                    string title = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", 183);
                                    m_EditorDlg = new MailEditorDlg(m_CurrentRun, title);
                                    m_EditorDlg.Owner = Window.GetWindow(this);
                                    m_EditorDlg.AddMail += AddNewRun;

                                    TextRange range3 = new TextRange(MailAddressTextBox.Document.ContentStart, MailAddressTextBox.CaretPosition);
                                    TextPointer pp = MailAddressTextBox.CaretPosition;


                                    Rect r2 = pp.GetCharacterRect(LogicalDirection.Backward);
                                    Point pp2 = MailAddressTextBox.PointToScreen(new Point(0, 0));
                                    pp2 = Application.Current.MainWindow.PointFromScreen(pp2);
                                    m_EditorDlg.Top = pp2.Y;
                                    m_EditorDlg.Left = pp2.X + r2.X;
                                    m_EditorDlg.SelectedComboBoxFinish += SelectedComboBoxFinish;
                                    m_EditorDlg.ShowDialog();
                                    GetLineCount();
                                }
                            }
                        }

                        // Only the first paragraph block is examined.
                        break;
                    }
                    // Set outside the loop, so every key except Tab and Escape is marked handled,
                    // whether or not a dialog opened.
                    e.Handled = true;
                    break;
            }
        }
        /// <summary>
        /// Runs before the default editing. Enter and Space are swallowed, Right steps to the next
        /// run, and Delete and Back remove m_CurrentRun from the paragraph. Z and all other keys
        /// pass through to normal handling and to KeyDown.
        /// </summary>
        private void MailAddressTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Z:
                    break;
                case System.Windows.Input.Key.Enter:
                case System.Windows.Input.Key.Space:
                    e.Handled = true;
                    break;
                case System.Windows.Input.Key.Right:
                    if (m_CurrentRun != null)
                    {
                        // Takes a snapshot of the paragraph's runs in order, used to find the
                        // neighbour of m_CurrentRun.
                        m_RunList.Clear();
                        if (m_MainParagraph != null)
                        {
                            foreach (Inline node in m_MainParagraph.Inlines)
                            {
                                if (node is Run)
                                {
                                    Run run = node as Run;
                                    m_RunList.Add(run);
                                }
                            }
                        }
                        if (m_RunList.Contains(m_CurrentRun))
                        {
                            int off = m_RunList.IndexOf(m_CurrentRun);
                            // Steps to and selects the next run. Past the last run, the current
                            // run is cleared and the caret goes to the document end. For example,
                            // with runs [A, ;, B, ;] and A current, the ";" at index 1 becomes
                            // current.
                            if (off + 1 < m_RunList.Count)
                            {
                                m_CurrentRun = m_RunList[off + 1];
                                MailAddressTextBox.Selection.Select(m_CurrentRun.ContentStart, m_CurrentRun.ContentEnd);
                            }
                            else
                            {
                                m_CurrentRun = null;
                                MailAddressTextBox.CaretPosition = MailAddressTextBox.Document.ContentEnd;
                            }
                        }
                    }
                    // Right is consumed even when there is no current run, so the caret never
                    // moves character by character.
                    e.Handled = true;
                    break;
                case System.Windows.Input.Key.Delete:
                    if (m_CurrentRun != null)
                    {
                        m_RunList.Clear();
                        if (m_MainParagraph != null)
                        {
                            foreach (Inline node in m_MainParagraph.Inlines)
                            {
                                if (node is Run)
                                {
                                    Run run = node as Run;
                                    m_RunList.Add(run);
                                }
                            }
                        }
                        if (m_RunList.Contains(m_CurrentRun))
                        {
                            int off = m_RunList.IndexOf(m_CurrentRun);
                            if (off >= 0)
                            {
                                // Removes only the current run; its neighbouring separator stays.
                                // The run that slides into the same index becomes current, else
                                // the previous one, else null. For example, [A, ;, B, ;] with B
                                // current becomes [A, ;, ;] with the ";" at index 2 current.
                                m_RunList.RemoveAt(off);
                                if (off <= m_RunList.Count - 1)
                                {
                                    m_CurrentRun = m_RunList[off];
                                }
                                else
                                {
                                    if (off - 1 >= 0)
                                        m_CurrentRun = m_RunList[off - 1];
                                    else
                                        m_CurrentRun = null;
                                }
                                // Clearing detaches every run so the remaining ones can be added
                                // back in list order, since a run belongs to only one parent at a
                                // time.
                                m_MainParagraph.Inlines.Clear();
                                foreach (Run run in m_RunList)
                                {
                                    m_MainParagraph.Inlines.Add(run);
                                }
                                if (m_CurrentRun != null)
                                    MailAddressTextBox.Selection.Select(m_CurrentRun.ContentStart, m_CurrentRun.ContentEnd);
                            }

                        }
                    }
                    e.Handled = true;
                    break;

                case System.Windows.Input.Key.Back:
                    if (m_CurrentRun != null)
                    {
                        m_RunList.Clear();
                        if (m_MainParagraph != null)
                        {
                            foreach (Inline node in m_MainParagraph.Inlines)
                            {
                                if (node is Run)
                                {
                                    Run run = node as Run;
                                    m_RunList.Add(run);
                                }
                            }
                        }
                        if (m_RunList.Contains(m_CurrentRun))
                        {
                            int off = m_RunList.IndexOf(m_CurrentRun);
                            if (off >= 0)
                            {
                                // Back removes the current run and moves to the one before it, or
                                // to null when it was first. For example, [A, ;, B, ;] with B at
                                // index 2 becomes [A, ;, ;] with the ";" at index 1 current.
                                m_RunList.RemoveAt(off);
                                if (off - 1 >= 0)
                                {
                                    m_CurrentRun = m_RunList[off - 1];
                                }
                                else
                                {
                                    m_CurrentRun = null;
                                }
                                m_MainParagraph.Inlines.Clear();
                                foreach (Run run in m_RunList)
                                {
                                    m_MainParagraph.Inlines.Add(run);
                                }
                                if (m_CurrentRun != null)
                                    MailAddressTextBox.Selection.Select(m_CurrentRun.ContentStart, m_CurrentRun.ContentEnd);
                            }
                        }
                    }
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Shows gTempPanel while a drop is allowed and hides it otherwise. Hidden keeps its layout
        /// space, and the checks avoid setting a value that is already in place.
        /// </summary>
        public void SetCanDrop(bool isCanDrop)
        {
            if (isCanDrop)
            {
                if(gTempPanel.Visibility != Visibility.Visible)
                    gTempPanel.Visibility = Visibility.Visible;
            }
            else
            {
                if (gTempPanel.Visibility != Visibility.Hidden)
                    gTempPanel.Visibility = Visibility.Hidden;
            }

        }


    }
    /// <summary>
    /// Payload stored in a recipient run's Tag: the card, the label shown for it, and an edit flag
    /// that starts false.
    /// </summary>
    public class MailContent
    {
        public MailContent()
        {
            bEdit = false;
        }
        public WSCard theCard { get; set; }
        public string strShowUI { get; set; }
        public bool bEdit { get; set; }
    }
}
