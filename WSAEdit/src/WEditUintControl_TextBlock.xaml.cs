using System;
using System.Windows;
using System.Windows.Controls;
using MiriVio;
using WSBSystem;

namespace WSAEdit
{
    /// <summary>
    /// One text field with a fixed caption (name and organisation parts). Typing writes the text to
    /// the field, then raises TextChanged2; leaving the box after a change raises Name_Edited.
    /// </summary>
    public partial class WEditUintControl_TextBlock : Grid
    {
        public static readonly RoutedEvent Name_EditedEvent = EventManager.RegisterRoutedEvent("Name_Edited", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WEditUintControl_TextBlock));

        private WSField m_wsf = null;
        private bool m_bEdited = false;

        public event TextChangedEventHandler TextChanged2;

        public event RoutedEventHandler Name_Edited
        {
            add { AddHandler(Name_EditedEvent, value); }
            remove { RemoveHandler(Name_EditedEvent, value); }
        }

        public WEditUintControl_TextBlock()
        {
            InitializeComponent();
        }

        private void WEditUintControl_TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange += OnTextFontChange;
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData += WEditUintControl_TextBlock_OnMsgPassClearData;
            }
            if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCurrProject() != null)
                SetFontSize((int)WSSystem.GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize);
        }

        private void WEditUintControl_TextBlock_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -= OnTextFontChange;
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData -= WEditUintControl_TextBlock_OnMsgPassClearData;
            }
            m_wsf = null;
        }

        private void WEditUintControl_TextBlock_OnMsgPassClearData(object sender, EditViewInnerPassingEventArgs e)
        {
            m_wsf = null;
        }

        public void SetCurrentField(ref WSField wsf, FlowDirection aFlowDirection = FlowDirection.LeftToRight)
        {
            m_wsf = null;
            theText.IsUndoEnabled = false;
            theText.FlowDirection = aFlowDirection;
            theText.Text = wsf != null ? wsf.ToString() : "";
            m_wsf = wsf;
            theText.IsUndoEnabled = true;
        }

        private void On_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_wsf != null && m_wsf.ToString() != theText.Text)
            {
                m_wsf.SetValue(theText.Text);
                m_bEdited = true;
                if (xGrobal.GetGlobal().IsUpdateDataFinish) xGrobal.GetGlobal().EnableTextModify(true);
            }
            TextChanged2?.Invoke(sender, e);
        }

        private void theText_GotFocus(object sender, RoutedEventArgs e)
        {
            m_bEdited = false;
        }

        private void theText_LostFocus(object sender, RoutedEventArgs e)
        {
            xGrobalCanvasTip.GetxGrobalCanvasTip().CanvasTip.Visibility = Visibility.Hidden;
            if (m_bEdited)
            {
                m_bEdited = false;
                RaiseEvent(new RoutedEventArgs(Name_EditedEvent));
            }
        }

        private void OnTextFontChange(object sender, EditViewInnerPassingEventArgs e)
        {
            if (e.wParam != null)
                SetFontSize((int)e.wParam);
        }

        private void SetFontSize(int iFontSize)
        {
            theText.FontSize = iFontSize;
            theTextBlock.FontSize = iFontSize;
        }
    }
}
