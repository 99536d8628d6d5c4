/*
 * A dialog that lists the web addresses of the single selected card as flat buttons. Clicking a
 * button asks the system to open that URL, and the dialog closes if GoURL returns true.
 * Window_Loaded builds the buttons and closes the window when there is not exactly one selected
 * card, or when that card has no web entries. A null card list or a missing system object throws.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WSBGlobal;
using MiriVio;
using WSBSystem;

namespace WCSevenX
{
    /// <summary>
    /// SelectWebSite.xaml 的互動邏輯
    /// </summary>
    public partial class SelectWebSite : Window
    {
        MLG_MAINDLG m_Mlg = new MLG_MAINDLG();
        public SelectWebSite()
        {
            InitializeComponent();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        public WSSystem GetSystem() { return WSSystem.GetSystem(); }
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
        /// The button content is the URL string set in Window_Loaded, so it is read back directly.
        /// When GoURL returns false, the dialog stays open.
        /// </summary>
        private void aBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender.GetType() == typeof(Button))
            {
                Button btn = sender as Button;
                string url = btn.Content.ToString();

                if (GetSystem().GoURL(url))
                    Close();
            }
        }

        /// <summary>
        /// Builds one button per non-empty web entry of the selected card, in order. A null card
        /// list closes the window and then throws.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (GetSystem() != null)
            {
                // The selection must hold exactly one card. Zero cards or several close the dialog
                // without showing any addresses.
                List<WSCard> cardList = GetSystem().GetGlobalObj().CardCollection.GetSelectCards(false);
                if (cardList != null)
                {
                    if (cardList.Count == 1)
                    {
                        WSCard card = cardList[0];
                        if (card.Web.Count > 0)
                        {
                            for (int i = 0; i < card.Web.Count; i++)
                            {
                                string strUrl = card.Web[i].ToString();
                                if (strUrl != null && strUrl.Length > 0)
                                {
                                    Button aBtn = new Button();
                                    aBtn.Height = 20;
                                    aBtn.Click += new RoutedEventHandler(aBtn_Click);
                                    aBtn.ToolTip = strUrl;
                                    aBtn.HorizontalContentAlignment = HorizontalAlignment.Left;
                                    aBtn.Content = strUrl;
                                    // FindResource throws if no resource with the key "Flat" can
                                    // be reached from this window.
                                    aBtn.Style = (Style)FindResource("Flat");
                                    spUrl.Children.Add(aBtn);
                                    if (i != card.Count - 1)
                                    {
                                        Label aLbl = new Label();
                                        aLbl.Height = 10;
                                        aLbl.Visibility = Visibility.Collapsed;
                                        spUrl.Children.Add(aLbl);
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.Close();
                            return;
                        }
                    }
                    else
                    {
                        this.Close();
                        return;
                    }
                }
                else
                {
                    this.Close();
                    throw new System.Exception("Selected Cards is null");
                }
            }
            else
            {
                throw new System.Exception("getsystem == null");
            }
        }
    }
}
