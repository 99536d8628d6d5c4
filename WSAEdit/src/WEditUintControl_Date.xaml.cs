/*
 * Edits one date field of a WSField with a WPF Grid that pairs a DatePicker (theDate) with a
 * category combo box (theCombo). On load it subscribes to global font-change, clear-data and
 * read-only messages and applies the project font size, and on unload it removes those handlers
 * and drops the field. SetCurrentField loads the field into the picker while undo is off. Picker
 * and combo handlers compare the controls with the field, write picked dates back into it and call
 * EnableTextModify(true) to mark the edit as modified. The m_wsf reference is shared by every
 * handler and set to null by clear-data and unload.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using MiriVio;
using WSBSystem;
using WSBUtility;

namespace WSAEdit
{
    /// <summary>
    /// Interaction logic for WEditUintControl_Date.xaml
    /// </summary>
    public partial class WEditUintControl_Date : Grid
    {
        private void OnTextFontChange(Object sender, EditViewInnerPassingEventArgs e)
        {
            // The message's wParam carries the new size, which is applied to both controls.
            int iTextFontFamily = (int)e.wParam;
            SetFontSize(iTextFontFamily);
        }
        private void SetFontSize(int iFontSize)
        {
            theCombo.FontSize = iFontSize;
            theDate.FontSize = iFontSize;
            // The category column width is reset to the global left-field width on every size
            // change.
            Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_LeftFieldCate;
        }

        private WSField m_wsf = null;
        private DatePickerTextBox m_DatePickerTextBox = null;

        #region Common Functions
        public WEditUintControl_Date()
        {
            InitializeComponent();
        }
        private void WEditUintControl_Date_Loaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                // Subscribing on Loaded pairs with removal on Unloaded, and removal with a new
                // delegate works because delegates compare equal by target and method.
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange += new xEvent.EvenPassEditPanel(OnTextFontChange);
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData += new xEvent.EvenPassEditPanel(WEditUintControl_Date_OnMsgPassClearData);
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly += new xEvent.EvenPassEditPanel(WEditUintControl_Date_OnMsgPassCheckReadOnly);
            }

            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    int iFontSize = (int)WSSystem.GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
                    // Resizes only when the project size differs from the current one.
                    if (theDate.FontSize != iFontSize)
                    {
                        SetFontSize(iFontSize);
                    }
                }
            }
        }
        private void WEditUintControl_Date_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -= new xEvent.EvenPassEditPanel(OnTextFontChange);
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData -= new xEvent.EvenPassEditPanel(WEditUintControl_Date_OnMsgPassClearData);
                xGrobal.GetGlobal().GetEvent().OnMsgPassCheckReadOnly -= new xEvent.EvenPassEditPanel(WEditUintControl_Date_OnMsgPassCheckReadOnly);
            }

            // Drops the field so an unloaded control no longer writes into it.
            m_wsf = null;
        }
        #endregion

        private void WEditUintControl_Date_OnMsgPassCheckReadOnly(object sender, EditViewInnerPassingEventArgs e)
        {
            // wParam is the read-only flag: false restores normal weight, true makes the text bold
            // and the combo non-editable.
            if ((bool)e.wParam == false)
            {
                // PART_TextBox is the DatePicker template's text box; FindName gives null if the
                // template is not applied yet, hence the check.
                var dpTextBox = this.theDate.Template.FindName("PART_TextBox", this.theDate) as DatePickerTextBox;
                if (dpTextBox != null)
                    dpTextBox.FontWeight = System.Windows.FontWeights.Normal;
            }
            else
            {
                var dpTextBox = this.theDate.Template.FindName("PART_TextBox", this.theDate) as DatePickerTextBox;
                if (dpTextBox != null)
                    dpTextBox.FontWeight = System.Windows.FontWeights.Bold;

                theCombo.IsEditable = false;
            }
        }

        #region MSG Pass
        private void WEditUintControl_Date_OnMsgPassClearData(object sender, EditViewInnerPassingEventArgs e)
        {
            m_wsf = null;
        }
        #endregion

        public void SetCurrentField(ref WSField wsf)
        {
            // Undo is switched off while the field is loaded and back on afterwards, so loading
            // does not leave an undo step; turning it off also clears the undo stack.
            m_DatePickerTextBox = theDate.Template.FindName("PART_TextBox", theDate) as DatePickerTextBox;
            if (null != m_DatePickerTextBox)
                m_DatePickerTextBox.IsUndoEnabled = false;

            m_wsf = wsf;

            if (m_wsf != null)
            {
                // default(DateTime) marks an empty date and shows blank text; ClearSelectedDate
                // writes the same value.
                if (m_wsf.ToDateTimeValue() != default(DateTime))
                {
                    var cInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
                    // A culture name containing "ar", such as "ar-SA", sets the date through
                    // SelectedDate from GetArabicDate instead of as text.
                    if (cInfo.ToString().Contains("ar"))
                    {
                        theDate.SelectedDate = m_wsf.GetArabicDate();
                    }
                    else
                    {
                        theDate.Text = m_wsf.ToString();
                    }
                }
                else
                {
                    theDate.Text = "";
                }
                // Selects the combo item whose text equals the field's category name; IndexOf
                // gives -1 when absent, which leaves nothing selected.
                theCombo.SelectedIndex = theCombo.Items.IndexOf(WSSystem.GetSystem().GetDisplayCard().CateName(m_wsf.GetCateID()).ToString());
            }
            else
            {
                theDate.Text = "";
            }

            if (null != m_DatePickerTextBox)
                m_DatePickerTextBox.IsUndoEnabled = true;
        }
        #region Text Modify
        private void On_Date_Changed(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (xGrobal.GetGlobal() != null)
            {
                // Flags a modification only when the global IsUpdateDataFinish flag is set, so
                // date changes made while it is false are not counted.
                if (xGrobal.GetGlobal().IsUpdateDataFinish) xGrobal.GetGlobal().EnableTextModify(true);
            }
        }
        private void theCombo_DropDownClosed(object sender, EventArgs e)
        {
        }
        private void theCombo_SelectChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_wsf != null)
            {
                // Flags a modification only when the chosen caption differs from the field's; the
                // field itself is not changed here.
                if (theCombo.SelectedValue != null && m_wsf.ToCaption != theCombo.SelectedValue.ToString())
                {
                    xGrobal.GetGlobal().EnableTextModify(true);
                }
            }
        }
        private void theDate_CalendarClosed(object sender, EventArgs e)
        {
            // With no field bound, closing the calendar still flags the edit as modified.
            if (m_wsf == null) xGrobal.GetGlobal().EnableTextModify(true);
        }
        private void theDate_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {

        }
        private void theDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_wsf != null)
            {
                // Comparing the field's text with the picker's means a date equal to the stored
                // one is not written again or flagged.
                if (m_wsf.ToString() != theDate.Text)
                {
                    if (theDate.SelectedDate.HasValue)
                    {
                        m_wsf.SetValue(theDate.SelectedDate.Value);
                        xGrobal.GetGlobal().EnableTextModify(true);
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of theDate_SelectedDateChanged for a picker with no date selected: stores
        /// the empty default(DateTime) and flags a modification.
        /// </summary>
        public void ClearSelectedDate()
        {
            if (m_wsf != null)
            {
                if (m_wsf.ToString() != theDate.Text)
                {
                    if (!theDate.SelectedDate.HasValue)
                    {
                        m_wsf.SetValue(default(DateTime));
                        xGrobal.GetGlobal().EnableTextModify(true);
                    }
                }
            }
        }
        #endregion

        #region Cut out

        /// <summary>
        /// The bound command is enabled only when text is selected in the picker's text box and the
        /// global state is not read-only; otherwise CanExecute stays false.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            DatePickerTextBox tb = null;
            try
            {
                tb = this.theDate.Template.FindName("PART_TextBox", this.theDate) as DatePickerTextBox;
            }
            catch (Exception ex)
            {
                // A failed template lookup is logged and tb stays null, leaving the command
                // disabled.
                WSSystem.GetSystem().WriteLog("WEdit.log", LOG_LEVEL.ERROR, "GetxGrobalCanvasTip() 269: " + ex.Message);
            }

            if (null != tb)
            {
                if (tb.SelectionLength > 0)
                {
                    if (xGrobal.GetGlobal().IsReadOnly == false)
                        e.CanExecute = true;
                }
            }
        }
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Deletes the selection in whichever element has keyboard focus, not necessarily the
            // picker's text box.
            EditingCommands.Delete.Execute(null, Keyboard.FocusedElement);
        }
        #endregion
    }
}
