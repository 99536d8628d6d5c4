using System.Windows;
using System.Windows.Controls;

namespace WCExpress.WCEdit
{
    /// <summary>
    /// The collapsed header of its section in the edit panel; its button opens the section again.
    /// </summary>
    public partial class WCEditRemark_Close : UserControl
    {
        private static WCEditRemark_Close m_Control = null;

        private SetFieldPositionDelegate setFieldPosition;
        public void AddSetFieldPositionDelegate(SetFieldPositionDelegate delegation)
        {
            setFieldPosition += delegation;
        }

        public WCEditRemark_Close()
        {
            InitializeComponent();
        }

        public static void SetRemarkClose(WCEditRemark_Close control)
        {
            m_Control = control;
        }

        private void ExpandBtn_Click(object sender, RoutedEventArgs e)
        {
            setFieldPosition(FieldControl.WCEditRemark_Close);
        }
    }
}
