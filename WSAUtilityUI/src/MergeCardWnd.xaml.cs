/*
 * Merges the two selected cards into one double-sided card when their sides do not tell which one
 * is the front: the user picks the front, the other card becomes its back and is deleted.
 */
using System.Collections.Generic;
using System.Windows;
using MiriVio;
using WSBSystem;

namespace WSAUtilityUI
{
    public partial class MergeCardWnd : Window
    {
        private List<WSCard> m_vCard;

        public MergeCardWnd()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            m_vCard = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards(false);
            if (m_vCard.Count != 2)
            {
                Close();
                return;
            }
            rbFirst.Content = CardName(m_vCard[0]);
            rbSecond.Content = CardName(m_vCard[1]);
        }

        private static string CardName(WSCard card)
        {
            return card.Name[0] != null ? card.Name[0].Name : "";
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            WSCard front = rbFirst.IsChecked == true ? m_vCard[0] : m_vCard[1];
            WSCard back = rbFirst.IsChecked == true ? m_vCard[1] : m_vCard[0];
            WSCard lastCard = front.Clone(true);

            if (front.MergeCard(back, false) && WSSystem.GetSystem().ModifyCard(front, false, true))
            {
                WSSystem.GetSystem().DeleteCard(back, false, true);
                lastCard.WasteCard();
            }
            else
            {
                front.UpdateCard(lastCard, true, true, true);
                WSSystem.GetSystem().ShowMessageBox("fail", MessageBoxButton.OK, this, MessageBoxImage.Asterisk);
            }
            WSSystem.GetSystem().GetGlobalObj().CardCollection.Update(front);
            DialogResult = true;
        }
    }
}
