/*
 * Shows a card's Skype accounts and phone numbers as rows of XSkypeDailCell cells, and writes
 * chosen rows back to the card when the window closes. The load handler fills two panels from the
 * card's two field lists, each headed by a SAT_NONE caption cell, and collapses any panel whose
 * list is empty. The close handler collects every cell marked IsFix from both panels into new
 * fields and hands them to ModifyFieldInCard. Card must be set beforehand, since without it the
 * load handler places nothing and the close handler writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using MiriVio;
using WSBSystem;

namespace WSAUtilityUI
{
    /// <summary>
    /// WSypeOutDlg.xaml 的互動邏輯
    /// </summary>
    public partial class WSypeOutDlg : Window
    {
        private WSCard m_rCard = null;
        /// <summary>
        /// A plain wrapper over m_rCard. It starts null, and the close handler may replace it with
        /// the reference returned by ModifyFieldInCard.
        /// </summary>
        public WSCard Card
        {
            set
            {
                m_rCard = value;
            }
            get
            {
                return m_rCard;
            }
        }

        public WSypeOutDlg()
        {
            InitializeComponent();
        }

        //MLG Object
        private MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();
        public MLG_WOPTIONDLG Text
        {
            get
            {
                return m_Mlg;
            }
        }
        // Get String
        public string GetString(MLG_WOPTIONDLG.strID sID)
        {
            if (GetSystem() != null)
            {
                return GetSystem().GetUIString("WOPTIONDLG.MLG", (int)sID);
            }
            return "";
        }
        private WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }
        #region Private Method
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Stays false when the card is null or both field lists are null or empty, which
            // triggers the message at the end.
            bool bPlaced = false;   // Is any control placed in this dialog
            if (Card != null)
            {
                lbContact.Content = Card.Tag;
                //SkypeField
                List<WSField> SkypeFields = Card.GetSkypeField();
                if (SkypeFields != null && SkypeFields.Count > 0)
                {
                    // Account Class
                    XSkypeDailCell xcAccountCell = new XSkypeDailCell();
                    xcAccountCell.Type = XSkypeDailCell.SKYPE_ACCOUNT_TYPE.SAT_NONE;
                    xcAccountCell.PhoneID = GetString(MLG_WOPTIONDLG.strID.ID_SKYPE_ACCOUNT);
                    spSkype.Children.Add(xcAccountCell);

                    for (int i = 0; i < SkypeFields.Count; i++)
                    {
                        // Each row keeps its field's FieldID so the close handler can build a
                        // field with the same id.
                        XSkypeDailCell SkypeCommunicationCell = new XSkypeDailCell();
                        SkypeCommunicationCell.Type = XSkypeDailCell.SKYPE_ACCOUNT_TYPE.SAT_ACCOUNT;
                        SkypeCommunicationCell.PhoneID = SkypeFields[i].ToString();
                        SkypeCommunicationCell.FieldID = SkypeFields[i].FieldID;
                        spSkype.Children.Add(SkypeCommunicationCell);
                    }
                    bPlaced = true;
                }
                else
                {
                    spSkype.Visibility = Visibility.Collapsed;
                }

                // The same layout is repeated for the phone list, with SAT_PHONE rows in spTel.
                SkypeFields = Card.GetSkypeFieldInIphone();
                if (SkypeFields != null && SkypeFields.Count > 0)
                {
                    // Account Class
                    XSkypeDailCell xcAccountCell = new XSkypeDailCell();
                    xcAccountCell.Type = XSkypeDailCell.SKYPE_ACCOUNT_TYPE.SAT_NONE;
                    xcAccountCell.PhoneID = GetString(MLG_WOPTIONDLG.strID.ID_PHONE);
                    spTel.Children.Add(xcAccountCell);
                    for (int i = 0; i < SkypeFields.Count; i++)
                    {
                        XSkypeDailCell SkypeCommunicationCell = new XSkypeDailCell();
                        SkypeCommunicationCell.Type = XSkypeDailCell.SKYPE_ACCOUNT_TYPE.SAT_PHONE;
                        SkypeCommunicationCell.PhoneID = SkypeFields[i].ToString();
                        SkypeCommunicationCell.FieldID = SkypeFields[i].FieldID;
                        spTel.Children.Add(SkypeCommunicationCell);
                    }
                    bPlaced = true;
                }
                else
                {
                    spTel.Visibility = Visibility.Collapsed;
                }
            }
            if (!bPlaced)
            {
                // The message is shown, but the window is not closed here.
                WSSystem.GetSystem().ShowMessageBox("Fail", MessageBoxButton.OK, null, MessageBoxImage.Information);
            }
        }
        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void MainWnd_Closed(object sender, EventArgs e)
        {
            if(Card != null)
            {
                // ModifyFieldInCard takes the card by ref, so a local copy of the reference is
                // passed and then assigned back, letting Card follow any replacement.
                WSCard CurrentCard = Card;
                List<WSField> AllSkypeFields = new List<WSField>();
                // Skype rows take their value from PhoneText and phone rows from PhoneID. Rows not
                // marked IsFix are left out, and ModifyFieldInCard is called even if the list ends
                // up empty.
                foreach(XSkypeDailCell xc in spSkype.Children)
                {
                    if (xc.IsFix)
                    {
                        WSField nowSkypeField = new WSField(xc.FieldID, xc.PhoneText.ToString());
                        AllSkypeFields.Add(nowSkypeField);
                    }
                }
                foreach (XSkypeDailCell xc in spTel.Children)
                {
                    if (xc.IsFix)
                    {
                        WSField nowSkypeField = new WSField(xc.FieldID, xc.PhoneID);
                        AllSkypeFields.Add(nowSkypeField);
                    }
                }
                GetSystem().ModifyFieldInCard(ref CurrentCard, AllSkypeFields);
                Card = CurrentCard;
            }
        }

        #endregion
    }
}
