/*
 * Shows the web page at the given address in a window; releasing Escape closes it, and other keys
 * do nothing.
 */
using Microsoft.Toolkit.Wpf.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WSBSystem
{
    /// <summary>
    /// WebAdWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WebAdWindow : Window
    {
        public WebAdWindow(string adUrl)
        {
            InitializeComponent();
            // adUrl must be an absolute URI string, because new Uri throws otherwise.
            this.webBrowser.Source = new Uri(adUrl);
            this.KeyUp += WebAdWindow_KeyUp;
        }

        private void WebAdWindow_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    this.Close();
                    break;

                default:
                    break;
            }
        }
    }
}
