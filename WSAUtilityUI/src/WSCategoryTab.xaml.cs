/*
 * Code-behind for the category page of the category dialog: the category list with its check
 * boxes, the buttons that change the categories, a progress line and OK/Cancel. The dialog wires the
 * handlers.
 */
using System.Windows.Controls;

namespace WSAUtilityUI
{
    public partial class WSCategoryTab : UserControl
    {
        public WSCategoryTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Whether the user may change categories (off while a sync is running).
        /// </summary>
        public bool IsEnable
        {
            get { return ModifyPanel.IsEnabled; }
            set
            {
                ModifyPanel.IsEnabled = value;
                ContactListBox.IsEnabled = value;
                OKBtn.IsEnabled = value;
            }
        }
    }
}
