/*
 * Stand-in for the WPF WebView toolkit control (WebViewCompatible): it shows the page in WPF's own
 * WebBrowser. Setting Source navigates; NavigationCompleted is raised when a page has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT;

namespace Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT
{
    public class WebViewControlNavigationCompletedEventArgs : EventArgs
    {
    }
}

namespace Microsoft.Toolkit.Wpf.UI.Controls
{
    public class WebViewCompatible : ContentControl
    {
        private readonly WebBrowser m_Browser = new WebBrowser();

        public event EventHandler<WebViewControlNavigationCompletedEventArgs> NavigationCompleted;

        public WebViewCompatible()
        {
            Content = m_Browser;
            m_Browser.LoadCompleted += (sender, e) =>
                NavigationCompleted?.Invoke(this, new WebViewControlNavigationCompletedEventArgs());
        }

        public Uri Source
        {
            get { return m_Browser.Source; }
            set { m_Browser.Source = value; }
        }
    }
}
