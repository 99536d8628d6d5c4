using System.Windows;
using System.Windows.Controls;

namespace WCExpress.WCEdit
{
    /// <summary>
    /// The collapsed header of its section in the edit panel; its button opens the section again.
    /// </summary>
    public partial class WCEditNotUseData_Close : UserControl
    {
        private static WCEditNotUseData_Close m_Control = null;

        private SetFieldPositionDelegate setFieldPosition;
        public void AddSetFieldPositionDelegate(SetFieldPositionDelegate delegation)
        {
            setFieldPosition += delegation;
        }

        public WCEditNotUseData_Close()
        {
            InitializeComponent();
        }

        public static void SetWCEditNotUseDataClose(WCEditNotUseData_Close control)
        {
            m_Control = control;
        }

        private void ExpandBtn_Click(object sender, RoutedEventArgs e)
        {
            setFieldPosition(FieldControl.WCEditNotUseData_Close);
        }
    }
}
