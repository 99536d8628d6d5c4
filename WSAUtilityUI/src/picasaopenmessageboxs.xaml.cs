/*
 * Shows a message followed by a clickable link to a fixed photo service address, plus an OK button
 * that closes the window. The message and button caption come through the constructor. The Loaded
 * handler places the message before the link and sets both the link's target and its visible text.
 */
using System;
using System.Windows;
using WSBSystem;

namespace WSAUtilityUI {
    /// <summary>
    /// Message box with a hyperlink.
    /// </summary>
    public partial class PicasaOpenMessageBoxs : Window {

        public string mMsg;

        private WSSystem GetSystem() {
            return WSSystem.GetSystem();
        }


        public PicasaOpenMessageBoxs(string ok, string msg) {
            InitializeComponent();

            mMsg = msg;

            btn_ok.Content = ok;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e) {
            var hyperlink = sender as System.Windows.Documents.Hyperlink;
            if (hyperlink != null) {
                // Opens the link's target through WSSystem.GoURL.
                WSSystem.GetSystem().GoURL(hyperlink.NavigateUri.ToString());
            }
        }

        private void MainWnd_Loaded(object sender, RoutedEventArgs e) {
            string one = mMsg;
            string two = "";
            string three = "https://photos.google.com/";
            hlink.NavigateUri = new System.Uri(three);
            rnT1.Text = one;
            rnT2.Text = two;
            hlink.Inlines.Add(three);
        }
    }
}
