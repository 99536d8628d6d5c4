/*
 * Shows the current card from the global card collection as rows of buttons and lets the user pick
 * a JPEG to become that card's thumbnail. On load, the card's text becomes a tooltip and its
 * categories fill one horizontal row. Each field ID then gets a row with the ID, the field's
 * string and database string, and its binary info when it has any. The image button looks up the
 * current card again when clicked, so it acts on whichever card is current at that moment.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using MiriVio;
using WSBGlobal;
using Microsoft.Win32;

namespace WCSevenX
{
	/// <summary>
	/// Interaction logic for WCardDetailWnd.xaml
	/// </summary>
	public partial class WCardDetailWnd : Window
	{
		public WCardDetailWnd()
		{
			this.InitializeComponent();
			}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
            // Nothing is built when there is no current card, so the window then shows only its
            // XAML content.
            WSCard crd = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();
            if (crd != null)
            {
                WSCard.IMAGESTATUS tmpimgSts = crd.CardPicStatus;
                BtnTip.ToolTip = crd.ToText();
                List<WCFieldID> tempFieldIDs = new List<WCFieldID>();
                // GetAllFieldID fills the list passed by reference, and each ID is then looked up
                // through the card's indexer.
                crd.GetAllFieldID(ref tempFieldIDs);

                if (crd.Category.Count > 0)
                {
                    StackPanel spCe = new StackPanel();
                    spCe.Orientation = Orientation.Horizontal;
                    for (int i = 0; i < crd.Category.Count; i++)
                    {
                        // No separator is placed between the parts, so a category with ID 3 and
                        // Name Work gives "ID=3Name=Work".
                        string strCenter = "ID=" + crd.Category[i].ID + "Name=" + crd.Category[i].Name;
                        Button btnCenter = new Button();
                        btnCenter.Content = strCenter;

                        spCe.Children.Add(btnCenter);
                    }
                    SpMain.Children.Add(spCe);
                }

                foreach (WCFieldID idTmp in tempFieldIDs)
                {
                    WSField fldTmp = crd[idTmp];
                    if (fldTmp != null)
                    {
                        StackPanel spTmp = new StackPanel();
                        spTmp.Orientation = Orientation.Horizontal;


                        Button btn = new Button();
                        btn.HorizontalContentAlignment = HorizontalAlignment.Left;
                        // The fixed widths 140, 270 and 340 keep the columns lined up across rows.
                        btn.Width = 140;
                        btn.Content = fldTmp.FieldID.ToString();
                        btn.ToolTip = btn.Content;
                        spTmp.Children.Add(btn);

                        Button btn1 = new Button();
                        btn1.HorizontalContentAlignment = HorizontalAlignment.Left;
                        btn1.Width = 270;
                        btn1.Content = "S= " + fldTmp.ToString() + " DBS= " + fldTmp.ToDBString();
                        btn1.ToolTip = btn1.Content;
                        spTmp.Children.Add(btn1);


                        // Only fields with binary info get a third button, so a row has either two
                        // or three columns.
                        if (fldTmp.GetBinInfo() != null)
                        {
                            Button btn2 = new Button();
                            btn2.HorizontalContentAlignment = HorizontalAlignment.Left;
                            btn2.Width = 340;
                            btn2.Content = "B: "+fldTmp.GetBinInfo().ToDetailString();
                            btn2.ToolTip = btn2.Content;
                            spTmp.Children.Add(btn2);
                        }


                        SpMain.Children.Add(spTmp);
                    }
                    else
                    {
                        // An ID the indexer can't resolve throws and stops the loop; rows already
                        // added stay in SpMain.
                        throw new Exception("file not found");
                    }
                }
            }
		}

        private void SpMain_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {

        }

        private void Testbtn_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // Set filter for file extension and default file extension 
            dlg.FileName = "";
            dlg.DefaultExt = ".jpg";
            dlg.Filter = "Image files (.jpg)|*.jpg";

            // Browsing starts in the user's desktop folder.
            string sFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            dlg.InitialDirectory = sFolder;
            Nullable<bool> result = dlg.ShowDialog();

            // ShowDialog returns true only when the user confirms a file; false or no value leaves
            // the card unchanged.
            if (result.HasValue)
            {
                if ((bool)result == true)
                {
                    // The card is read again here rather than kept from load time.
                    WSCard crd = WSBSystem.WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();
                    if (crd != null)
                        crd.UpdateImage(dlg.FileName, WSCard.CardImageType.CIT_FRONT);
                }
            }
        }
    }
}
