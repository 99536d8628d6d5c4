/*
 * A mail composer that keeps recipient cards as XMailCtrl chips in four wrap panels: To, CC, BCC
 * and forward. AddList adds one chip per card to the panel for the given recipient type. Each
 * chip's close button removes it from its own panel. Send collects the cards from all four panels
 * and calls the system's SendMail. On success, on Cancel and on any close attempt, the panels are
 * emptied and the window is collapsed rather than closed, so the same instance can be filled and
 * shown again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WSBGlobal;
using MiriVio;
using WSBSystem;

namespace WCSevenX
{
    /// <summary>
    /// SendMailWnd.xaml 的互動邏輯
    /// </summary>

    public partial class SendMailWnd : Window
    {
        MLG_MAINDLG m_Mlg = new MLG_MAINDLG();
        public SendMailWnd()
        {
            InitializeComponent();
        }
        public MLG_MAINDLG Text
        {
            get { return m_Mlg; }
        }
        public string GetString(MLG_MAINDLG.strID sID)
        {
            if (WSSystem.GetSystem() != null)
            {
                return WSSystem.GetSystem().GetUIString("MAINDLG.MLG", (int)sID);
            }
            else
                return "";
        }
        /// <summary>
        /// rList is passed by ref but only read. To, CC and BCC chips hold a Clone(false) copy of
        /// each card, while forward chips hold the passed card itself. Each chip is followed by a
        /// Label 3 pixels wide as a gap. The close handlers remove only the chip, so its gap label
        /// stays in the panel until ClearDataAndHide. An unlisted type adds nothing.
        /// </summary>
        public void AddList(ref List<WSCard> rList, MailRecipient.MailRecipientType nType)
        {
            switch (nType)
            {
                case MailRecipient.MailRecipientType.RECIPIENT_TO:
                    foreach (WSCard card in rList)
                    {
                        XMailCtrl mc = new XMailCtrl();
                        mc.OnCloseBtn += new XMailCtrl.Event(mc_OnCloseBtnTo);
                        WSCard cardDup = card.Clone(false);

                        mc.SetWSCard(cardDup);
                        wpTo.Children.Add(mc);

                        Label label = new Label();
                        label.Width = 3;

                        wpTo.Children.Add(label);
                    }
                    break;
                case MailRecipient.MailRecipientType.RECIPIENT_BCC:
                    foreach (WSCard card in rList)
                    {
                        XMailCtrl mc = new XMailCtrl();
                        mc.OnCloseBtn += new XMailCtrl.Event(mc_OnCloseBtnBCC);
                        WSCard cardDup = card.Clone(false);
                        mc.SetWSCard(cardDup);
                        wpbcc.Children.Add(mc);

                        Label label = new Label();
                        label.Width = 3;

                        wpbcc.Children.Add(label);
                    }
                    break;
                case MailRecipient.MailRecipientType.RECIPIENT_CC:
                    foreach (WSCard card in rList)
                    {
                        XMailCtrl mc = new XMailCtrl();
                        mc.OnCloseBtn += new XMailCtrl.Event(mc_OnCloseBtnCC);
                        WSCard cardDup = card.Clone(false);
                        mc.SetWSCard(cardDup);
                        wpcc.Children.Add(mc);

                        Label label = new Label();
                        label.Width = 3;

                        wpcc.Children.Add(label);
                    }
                    break;
                case MailRecipient.MailRecipientType.RECIPIENT_FORWARD:
                    foreach (WSCard card in rList)
                    {
                        XMailCtrl mc = new XMailCtrl();
                        mc.OnCloseBtn += new XMailCtrl.Event(mc_OnCloseBtnATT);
                        mc.SetWSCard(card);
                        wpatt.Children.Add(mc);

                        Label label = new Label();
                        label.Width = 3;

                        wpatt.Children.Add(label);
                    }
                    break;
                default:
                    break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Cancelling the close keeps the window object alive; it is cleared and hidden instead, so
        /// it can be shown again.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            ClearDataAndHide();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        ~SendMailWnd()
        {
        }
        private WSSystem GetSystem() { return WSSystem.GetSystem(); }
        /// <summary>
        /// Only XMailCtrl children with a non-null Card are collected, which skips the gap labels.
        /// For example, two To chips and one CC chip give lists of 2, 1, 0 and 0; the total of 3 is
        /// above zero, so SendMail is called. With no cards nothing is sent. If SendMail returns
        /// false, the window stays open with its recipients intact.
        /// </summary>
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            List<WSCard> rCardTo = new List<WSCard>();
            foreach (Object obj in this.wpTo.Children)
            {
                XMailCtrl mc = obj as XMailCtrl;
                if (mc != null)
                {
                    if (mc.Card != null)
                        rCardTo.Add(mc.Card);
                }
            }

            List<WSCard> rCardCC = new List<WSCard>();
            foreach (Object obj in this.wpcc.Children)
            {
                XMailCtrl mc = obj as XMailCtrl;
                if (mc != null)
                {
                    if (mc.Card != null)
                        rCardCC.Add(mc.Card);
                }
            }

            List<WSCard> rCardBCC = new List<WSCard>();
            foreach (Object obj in this.wpbcc.Children)
            {
                XMailCtrl mc = obj as XMailCtrl;
                if (mc != null)
                {
                    if (mc.Card != null)
                        rCardBCC.Add(mc.Card);
                }
            }

            List<WSCard> rCardATT = new List<WSCard>();
            foreach (Object obj in this.wpatt.Children)
            {
                XMailCtrl mc = obj as XMailCtrl;
                if (mc != null)
                {
                    if (mc.Card != null)
                        rCardATT.Add(mc.Card);
                }
            }

            if (GetSystem() != null)
            {
                if ((rCardTo.Count + rCardCC.Count + rCardBCC.Count + rCardATT.Count) > 0)
                {
                    if (GetSystem().SendMail(rCardTo, rCardCC, rCardBCC, rCardATT, true))
                    {
                        ClearDataAndHide();
                    }
                    else
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Each panel has its own handler because a chip must be removed from the panel it was
        /// added to. A sender that is not an XMailCtrl is ignored.
        /// </summary>
        private void mc_OnCloseBtnTo(object sender, System.EventArgs e)
        {
            XMailCtrl mc = sender as XMailCtrl;
            if (mc != null)
                this.wpTo.Children.Remove(mc);
        }

        private void mc_OnCloseBtnCC(object sender, System.EventArgs e)
        {
            XMailCtrl mc = sender as XMailCtrl;
            if (mc != null)
                this.wpcc.Children.Remove(mc);
        }
        private void mc_OnCloseBtnBCC(object sender, System.EventArgs e)
        {
            XMailCtrl mc = sender as XMailCtrl;
            if (mc != null)
                this.wpbcc.Children.Remove(mc);
        }

        private void mc_OnCloseBtnATT(object sender, System.EventArgs e)
        {
            XMailCtrl mc = sender as XMailCtrl;
            if (mc != null)
                this.wpatt.Children.Remove(mc);
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ClearDataAndHide();
        }

        /// <summary>
        /// Clearing drops all chips and gap labels, so the next AddList starts from empty panels.
        /// Setting Collapsed hides the window without closing it.
        /// </summary>
        private void ClearDataAndHide()
        {
            wpcc.Children.Clear();
            wpbcc.Children.Clear();
            wpTo.Children.Clear();
            wpatt.Children.Clear();

            this.Visibility = Visibility.Collapsed;
        }
    }
}
