/*
 * Fills one attachment row. The label shows the card's first name, else its first organization's
 * company, else "no name". The delete button's Tag keeps the card so the owning list can find
 * which row to drop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MiriVio;

namespace WSAUtilityUI
{
    public partial class MailAttItem : UserControl
    {
        public int iIndex = 0;

        public MailAttItem()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns false and leaves the row unchanged when the card is null; otherwise returns
        /// true.
        /// </summary>
        public bool AddInfo(WSCard aCard)
        {
            if (aCard != null)
            {
                String strName = "";
                if (aCard.Name != null && aCard.Name[0] != null && !string.IsNullOrEmpty(aCard.Name[0].Name))
                {
                    strName = aCard.Name[0].Name;
                }
                else if (aCard.Organization != null && aCard.Organization[0] != null && !string.IsNullOrEmpty(aCard.Organization[0].Company))
                {
                    strName = aCard.Organization[0].Company;
                }
                else
                {
                    strName = "no name";
                }
                LabelName.Content = strName;
                btnDelete.Tag = aCard;
                return true;
            }
            return false;
        }
    }
}
