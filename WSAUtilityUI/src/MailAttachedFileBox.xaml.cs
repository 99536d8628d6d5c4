/*
 * Keeps a scrolling list of attachment rows in step with m_vCardList. AddCard appends a
 * MailAttItem and its card at the same index, and a row's delete button removes both entries at
 * the index of the card stored in its Tag. GetCards hands out that list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MiriVio;
using WSBGlobal;
using WSBSystem;
using System.Web;
using WSBUtility;

namespace WSAUtilityUI
{
    public partial class MailAttachedFileBox : UserControl
    {
        private List<WSCard> m_vCardList= new List<WSCard>();
        public MailAttachedFileBox()
        {
            InitializeComponent();
        }
        public bool AddCard(WSCard aCard)
        {
            if (aCard != null)
            {
                MailAttItem item = new MailAttItem();
                item.AddInfo(aCard);
                item.btnDelete.Click += new RoutedEventHandler(btnDelete_Click);
                DlgItmes.Items.Add(item);
                m_vCardList.Add(aCard);
                ScrollViewer_Attached.ScrollToEnd();
                return true;
            }
            return false;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button)
            {
                Button button = (Button)sender;
                if (button != null)
                {
                    if (button.Tag is WSCard)
                    {
                        WSCard Card = (WSCard)button.Tag;
                        // The row index equals the card's list index because both lists are
                        // appended to and removed from together.
                        int deleteIndex = m_vCardList.IndexOf(Card);
                        DlgItmes.Items.RemoveAt(deleteIndex);
                        m_vCardList.RemoveAt(deleteIndex);
                    }
                }
                
            }
        }
        /// <summary>
        /// Assigns the internal list itself to the caller's variable, so the caller and this
        /// control then refer to the same list object. Always returns true.
        /// </summary>
        public bool GetCards(ref List<WSCard> vCardList)
        {
            vCardList = m_vCardList;
            return true;
        }
    }
}
