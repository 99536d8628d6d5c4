using System.Windows;
using System.Windows.Controls;

namespace WCExpress.WCEdit
{
    /// <summary>
    /// The collapsed header of its section in the edit panel; its button opens the section again.
    /// </summary>
    public partial class WCEditOutlookData_Close : UserControl
    {
        private static WCEditOutlookData_Close m_Control = null;

        private SetFieldPositionDelegate setFieldPosition;
        public void AddSetFieldPositionDelegate(SetFieldPositionDelegate delegation)
        {
            setFieldPosition += delegation;
        }

        public WCEditOutlookData_Close()
        {
            InitializeComponent();
        }

        public static void SetWCEditOutlookDataClose(WCEditOutlookData_Close control)
        {
            m_Control = control;
        }

        private void ExpandBtn_Click(object sender, RoutedEventArgs e)
        {
            setFieldPosition(FieldControl.WCEditOutlookData_Close);
        }
    }
}
