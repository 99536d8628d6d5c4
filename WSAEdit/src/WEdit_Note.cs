/*
 * Shows and edits the note field of the temporary card held by the global object, inside a WPF
 * StackPanel. InitialUIElements sets up the embedded text control when the tab is shown: wrapping,
 * returns, the group title and a read-only state taken from the global flag. UpdateUIData then
 * fetches the note field from the card, creates and stores an empty one if none exists, binds it
 * to the control and refreshes visibility. In read-only mode the whole group is hidden while the
 * card's note is empty.
 */
using System.Linq;
using System.Windows;
using MiriVio;
using System.Windows.Controls;

/* User Name Space Base on Different Project*/
using WSBSystem;
using WSBGlobal;

namespace WSAEdit
{
    /// <summary>
    /// WEdit_Note.xaml 的互動邏輯
    /// </summary>
    public partial class WEdit_Note : StackPanel
    {
        /// <summary>
        /// Created once per panel and returned by Text, so every caller gets the same instance.
        /// </summary>
        private MLG_WEDIT m_Mlg = new MLG_WEDIT();
        public WEdit_Note()
        {
            this.InitializeComponent();
            
        }

        /// <summary>
        /// Get the language control define by resources
        /// </summary>
        public MLG_WEDIT Text
        {
            get
            {
                return m_Mlg;
            }
        }

        /// <summary>
        /// get the wssystem object if exists
        /// </summary>
        /// <returns></returns>
        private WSSystem GetSystem()
        {
            // Yields whatever WSSystem.GetSystem returns, null included.
            if (WSSystem.GetSystem() != null)
                return WSSystem.GetSystem();
            else
                return null; // nothing to do
        }

        /// <summary>
        /// This tab will call it when show this tab
        /// </summary>
        public void InitialUIElements()
        {
            this.Note.theText.TextWrapping = TextWrapping.Wrap;
            this.Note.theText.AcceptsReturn = true;
            this.Note.theText.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            // The handler marks each wheel event as handled, so no element above the text box
            // receives it.
            this.Note.theText.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(theText_MouseWheel);
            // The result of GetSystem is used without a null check, so a system object must exist
            // before this runs.
            this.GroupTitle.Content = GetSystem().GetDisplayCard().CateName(WCFieldCateID.Note).ToString();
            
            // The combo part of the shared control is hidden, so the note is entered only as free
            // text.
            this.Note.theCombo.Visibility = Visibility.Collapsed;
            this.Note.theCombo.IsReadOnly = true;
            // Editable text uses normal weight and read-only text uses bold. The font is switched
            // back only when the box is currently read-only.
            if (!xGrobal.GetGlobal().IsReadOnly)
            {
                if (this.Note.theText.IsReadOnly == true)
                {
                    this.Note.theText.FontWeight = FontWeights.Normal;
                    this.Note.theText.IsReadOnly = false;
                }
            }
            else
            {
                this.Note.theText.FontWeight = FontWeights.Bold;
                this.Note.theText.IsReadOnly = true;
            }
            Note.SetCurrentShareGroup(SHARE_GROUP.SG_NONE);

            // Setting the first column to zero width hides that part of the data frame.
            Note.Grid_DataFrame.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);
        }

        /// <summary>
        /// 當情境下需要更新UI資料時呼叫
        /// </summary>
        public void UpdateUIData()
        {
            // The column is reset only when it is not already zero wide.
            if (Note.Grid_DataFrame.ColumnDefinitions[0].Width.Value != 0)
                Note.Grid_DataFrame.ColumnDefinitions[0].Width = new GridLength(0);
            /* update the data */
            
            WSField wsField = xGrobal.GetGlobal().TempCard.GetField(WCFieldID.Note);
            if (wsField == null)
            {
                /* there is no data in card, to create a new empty data for UI show */
                wsField = new WSField(WCFieldID.Note);
                // The empty field is stored in the card before it is bound, so the card holds a
                // Note field from then on.
                xGrobal.GetGlobal().TempCard.SetField(ref wsField);
                Note.SetCurrentField(ref wsField);
            }
            else
            {
                /* Show data from card */
                Note.SetCurrentField(ref wsField);
            }
            CheckUIVisibility();
        }

        /// <summary>
        /// Binds a field supplied by the caller without the read-only and visibility checks that
        /// UpdateUIData performs.
        /// </summary>
        public void SetUintData_Note(ref WSField wsField, bool bToFocus = false)
        {
            /* set share group */
            this.Note.SetCurrentShareGroup(SHARE_GROUP.SG_NONE);
            this.Note.SetCurrentField(ref wsField);
        }

        private void theText_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            e.Handled = true;
        }

        #region Tool
        public void ClearAllUI()
        {
            // Only the displayed text is cleared. The title, visibility and read-only state stay
            // as they are.
            this.Note.theText.Text = "";
        }
        #endregion

        /// <summary>
        /// check UI's  visibility
        /// </summary>
        private void CheckUIVisibility()
        {
            if (!xGrobal.GetGlobal().IsReadOnly)
            {
                if (this.Note.theText.IsReadOnly == true)
                {
                    this.Note.theText.FontWeight = FontWeights.Normal;
                    this.Note.theText.IsReadOnly = false;
                }                   
            }
            else
            {
                // In read-only mode, an empty or null note hides both the title and the border.
                if (string.IsNullOrEmpty(xGrobal.GetGlobal().TempCard.Note))
                {
                    GroupTitle.Visibility = Visibility.Collapsed;
                    BorderGroup.Visibility = Visibility.Collapsed;

                }
                else
                {
                    GroupTitle.Visibility = Visibility.Visible;
                    BorderGroup.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
