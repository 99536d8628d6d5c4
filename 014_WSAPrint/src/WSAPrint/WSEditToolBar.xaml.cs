/*
 * Horizontal bar of image buttons; only Back has a click handler, which asks the system's command
 * object to return to the main view.
 */
using System.Windows;
using System.Windows.Controls;
using WSABaseUI;
using WSBGlobal;
using MiriVio;
using WSBSystem;
using WSBUtility;

namespace WSAPrint
{
    /// <summary>
    /// WSEditToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class WSEditToolBar : UserControl
    {
        public WSEditToolBar()
        {
            InitializeComponent();
        }

        //  返回
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // When no system object exists the click does nothing.
            if (WSSystem.GetSystem() != null)
            {
                WSSystem.GetSystem().GetCommand().RunBackMainView();
            }
        }

        private void WSPrintToolBar_OnTemplateChange()
        {
            // Writes to the print info shared through the WSAPrintPanel.GetPrintInfo call, so the
            // preview restarts at page 1.
            WSAPrintPanel.GetPrintInfo().CurrentPage = 1;
        }
    }
}
