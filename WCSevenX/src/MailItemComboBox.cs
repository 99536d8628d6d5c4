/*
 * Fills a combo box with the sent-mail address strings of one card. SetCard stores the card and
 * rebuilds the item list from it, and a null card leaves the list empty.
 */
using System;
using System.Windows.Controls;
using MiriVio;
using System.Windows;
using System.Windows.Media;

namespace WCSevenX
{
    public class MailItemComboBox : ComboBox
    {
        private WSCard m_Card = null;

        public MailItemComboBox()
        {
        }
        public void SetCard(WSCard rCard)
        {
            m_Card = rCard;
            this.UpdateCardToList();
        }
        /// <summary>
        /// Clearing first makes a repeated SetCard replace the items rather than append to them.
        /// Addresses are added in index order, from 0 up to MailSentCount minus one.
        /// </summary>
        private void UpdateCardToList()
        {
            this.Items.Clear();

            if (m_Card == null)
                return;

            for (int n = 0; n < m_Card.MailSentCount; n++)
            {
                String strMail = m_Card.MailSentByIdx(n);

                this.Items.Add(strMail);
            }
        }
        protected override Visual GetVisualChild(int index)
        {
            Visual vc = base.GetVisualChild(index);

            return base.GetVisualChild(index);
        }

        public override string ToString()
        {
            String str = base.ToString();
            return base.ToString();
        }
    }

}
