/*
 * A group title label whose font size follows the editor's text size. It listens to the shared
 * font-change event while loaded and stops listening when unloaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace WSAEdit
{
    /// <summary>
    /// WEditGroupTitle.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class WEditGroupTitle : Label
    {
        #region 이벤트 메세지 핸들러

        private void OnTextFontChange(object sender, EditViewInnerPassingEventArgs e)
        {
            // wParam must hold a boxed int, or the unboxing cast throws. A size of 12 gives a
            // title size of 15.
            int iFontSize = (int)e.wParam;

            theLabel.FontSize = iFontSize + 3;
        }

        #endregion

        public WEditGroupTitle()
        {
            this.InitializeComponent();
        }

        private void WEditGroupTitle_Loaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange += new xEvent.EvenPassEditPanel(OnTextFontChange);
            }
        }

        private void WEditGroupTitle_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                // A new delegate for the same instance and method compares equal, so this removes
                // the one added on Loaded.
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -= new xEvent.EvenPassEditPanel(OnTextFontChange);
            }
        }
    }
}
