/*
 * Wraps an XProgressBarEx between an action line and a status label; the constructor hides the
 * bar's count label.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WSAUtilityUI {
    /// <summary>
    /// Custom control showing progress.
    /// </summary>
    public partial class ProgressControl : UserControl {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProgressControl() {
            InitializeComponent();

            theProgress.EnableCountLabel(false);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ProgressControl() {
        }

    }
}
