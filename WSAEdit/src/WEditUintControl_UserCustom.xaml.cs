using System.Windows;
using System.Windows.Controls;
using MiriVio;

namespace WSAEdit
{
    /// <summary>
    /// A user-made field: the editable combo holds its caption (the head field), the text box its
    /// value (the content field); typing writes either back to its field.
    /// </summary>
    public partial class WEditUintControl_UserCustom : Grid
    {
        private WSField m_wsfHead = null;
        private WSField m_wsfContent = null;

        public WEditUintControl_UserCustom()
        {
            InitializeComponent();
        }

        public void SetCurrentFieldContent(ref WSField wsf)
        {
            m_wsfContent = null;
            theText.Text = wsf != null ? wsf.ToString() : "";
            m_wsfContent = wsf;
        }

        public void SetCurrentFieldHead(ref WSField wsf)
        {
            m_wsfHead = null;
            theCombo.Text = wsf != null ? wsf.ToString() : "";
            m_wsfHead = wsf;
        }

        /// <summary>
        /// A caption left empty takes the first offered caption.
        /// </summary>
        public void CheckEmptyHeader()
        {
            if (string.IsNullOrEmpty(theCombo.Text) && theCombo.Items.Count > 0)
                theCombo.Text = theCombo.Items[0].ToString();
        }

        private void theCombo_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetValue(m_wsfHead, theCombo.Text);
        }

        private void On_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetValue(m_wsfContent, theText.Text);
        }

        private static void SetValue(WSField wsf, string strText)
        {
            if (wsf != null && wsf.ToString() != strText)
            {
                wsf.SetValue(strText);
                if (xGrobal.GetGlobal().IsUpdateDataFinish) xGrobal.GetGlobal().EnableTextModify(true);
            }
        }
    }
}
