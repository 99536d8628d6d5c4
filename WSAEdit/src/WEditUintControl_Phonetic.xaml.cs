/*
 * Edits a field's text through an editable phonetic combo box and sets its category through a
 * second combo. SetCurrentField loads the field's text into the phonetic combo;
 * Phonetic_TextChanged writes every edit back with SetValue. The m_bPreLoaded flag makes the first
 * text change after a field is loaded count as loading, so only later changes enable global text
 * modification. The control becomes visible on load only when the product displays Japanese or
 * Korean phonetics. Font-change and clear-data events are subscribed on load and removed on
 * unload.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

using System.Windows.Interop;
using MiriVio;
using WSBSystem;
using WSBUtility;

namespace WSAEdit
{
    /// <summary>
    /// Interaction logic for WEditUintControl_Phonetic.xaml
    /// </summary>
    public partial class WEditUintControl_Phonetic : Grid
    {
        private void OnTextFontChange(Object sender, EditViewInnerPassingEventArgs e)
        {
            int iTextFontFamily = (int)e.wParam;
            SetFontSize(iTextFontFamily);
        }
        private void SetFontSize(int iFontSize)
        {
            theCombo_Phonetic.FontSize = iFontSize;
            theCombo.FontSize = iFontSize;
            // Each font change also resets the first data column to the global GL_RightFieldCate
            // width.
            Grid_DataFrame.ColumnDefinitions[0].Width = xGrobal.GetGlobal().GL_RightFieldCate;
        }

        /// <summary>
        /// False right after a field is loaded; the next CheckTextModify only sets it to true, and
        /// later calls may enable text modification.
        /// </summary>
        private bool m_bPreLoaded = false;
        private TextBox m_CombTextBox = null;
        /// <summary>
        /// The category combo is synced in SetCurrentField only when this is not SG_ADDRESS.
        /// </summary>
        private SHARE_GROUP m_CurrentSharGroup = SHARE_GROUP.SG_NONE;
        private WSField m_wsf = null;

        #region Common Functions
        public WEditUintControl_Phonetic()
        {
            InitializeComponent();
        }
        private void WEditUintControl_Phonetic_Loaded(object sender, RoutedEventArgs e)
        {
            if (null != xGrobal.GetGlobal())
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange += new xEvent.EvenPassEditPanel(OnTextFontChange);
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData += new xEvent.EvenPassEditPanel(WEditUintControl_Phonetic_OnMsgPassClearData);
            }
            

            if (null != WSSystem.GetSystem())
            {
                if (null != WSSystem.GetSystem().GetCurrProject())
                {
                    int iFontSize = (int)WSSystem.GetSystem().GetCurrProject().GetProjectSetting().LayoutFontSize;
                    if (theCombo_Phonetic.FontSize != iFontSize)
                    {
                        SetFontSize(iFontSize);
                    }
                }
            }

            // Load only ever sets Visible here; otherwise the visibility is left as it was.
            if (ThePhonetic == xGrobal.Phonetic.PRONU_KO || ThePhonetic == xGrobal.Phonetic.PRONU_JP)
            {
                this.Visibility = Visibility.Visible;
            }

        }
        private void WEditUintControl_Phonetic_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (null != xGrobal.GetGlobal())
            {
                xGrobal.GetGlobal().GetEvent().OnMsgPassTextFontChange -= new xEvent.EvenPassEditPanel(OnTextFontChange);
                xGrobal.GetGlobal().GetEvent().OnMsgPassClearData -= new xEvent.EvenPassEditPanel(WEditUintControl_Phonetic_OnMsgPassClearData);
            }

            m_wsf = null;
        }
        #endregion

        /// <summary>
        /// The Japanese flag is checked first, so a product with both flags yields PRONU_JP; a
        /// missing system or product yields PRONU_NONE.
        /// </summary>
        private xGrobal.Phonetic ThePhonetic
        {
            get
            {
                if (WSSystem.GetSystem() != null)
                {
                    if (WSSystem.GetSystem().GetProduct() != null)
                    {
                        if (WSSystem.GetSystem().GetProduct().IsDisplayJapanPhonetic) return xGrobal.Phonetic.PRONU_JP;
                        else if (WSSystem.GetSystem().GetProduct().IsDisplayKoreanPhonetic) return xGrobal.Phonetic.PRONU_KO;
                        else return xGrobal.Phonetic.PRONU_NONE;
                    }
                    else return xGrobal.Phonetic.PRONU_NONE;
                }
                else return xGrobal.Phonetic.PRONU_NONE;
            }
        }

        public void SetCurrentShareGroup(SHARE_GROUP SharGroup)
        {
            m_CurrentSharGroup = SharGroup;
        }

        public void SetCurrentField(ref WSField wsf)
        {
            // Turning undo off clears the text box's undo stack, so the text loaded below cannot
            // be undone back to the previous field's text; undo is turned on again at the end.
            m_CombTextBox = theCombo_Phonetic.Template.FindName("PART_EditableTextBox", theCombo_Phonetic) as TextBox;
            if (null != m_CombTextBox)
            {
                m_CombTextBox.IsUndoEnabled = false;
            }

            m_wsf = wsf;

            if (m_wsf != null)
            {
                // Resetting the flag makes the load's own text change only flip it to true.
                m_bPreLoaded = false;

                // When the text is already equal, no TextChanged fires, so CheckTextModify is
                // called directly to do the same flip.
                if (theCombo_Phonetic.Text == m_wsf.ToString()) CheckTextModify();
                else theCombo_Phonetic.Text = m_wsf.ToString();

                theCombo_Phonetic.DataContext = m_wsf.ToString();



                // IndexOf gives -1 when the category name is not among the items, which clears the
                // selection.
                if (m_CurrentSharGroup != SHARE_GROUP.SG_ADDRESS)
                    theCombo.SelectedIndex = theCombo.Items.IndexOf(WSSystem.GetSystem().GetDisplayCard().CateName(m_wsf.GetCateID()).ToString());
            }
            else
            {
                m_bPreLoaded = true;
            }


            if (null != m_CombTextBox)
            {
                m_CombTextBox.IsUndoEnabled = true;
            }
        }

        private void CheckTextModify()
        {
            if (m_wsf != null)
            {
                // Text modification is enabled only after the load step and only once the global
                // data update has finished.
                if (m_bPreLoaded)
                {
                    if (xGrobal.GetGlobal().IsUpdateDataFinish) xGrobal.GetGlobal().EnableTextModify(true);
                }
                else m_bPreLoaded = true;
            }
        }

        private void Phonetic_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (m_wsf != null)
                {
                    // Each change writes the combo's whole current text into the field.
                    m_wsf.SetValue(theCombo_Phonetic.Text);
                }
                CheckTextModify();
            }
            catch (Exception ex)
            {
                // Any failure in SetValue or CheckTextModify is written to the console and
                // swallowed.
                Console.Write(ex.Message);
            }
            finally
            {

            }
        }
        private void WEditUintControl_Phonetic_OnMsgPassClearData(object sender, EditViewInnerPassingEventArgs e)
        {
            // Clearing also resets m_bPreLoaded, so the next loaded field starts again with the
            // load step.
            m_wsf = null;
            m_bPreLoaded = false;
        }

        private void theCombo_DropDownClosed(object sender, EventArgs e)
        {
            xGrobal.GetGlobal().EnableTextModify(true);
        }
        private void theCombo_Phonetic_DropDownClosed(object sender, EventArgs e)
        {
            xGrobal.GetGlobal().EnableTextModify(true);
        }

        private void theCombo_Phonetic_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        #region Cut out
        /// <summary>
        /// Cut is allowed only while the phonetic combo's text box has a selection and the global
        /// state is not read-only; a failed template lookup is logged and leaves it disabled.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            TextBox tb = null;
            try
            {
                tb = this.theCombo_Phonetic.Template.FindName("PART_EditableTextBox", this.theCombo_Phonetic) as TextBox;
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("WEdit.log", LOG_LEVEL.ERROR, "GetxGrobalCanvasTip() 225: " + ex.Message);
            }
            if (tb != null)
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
            // Delete is sent to whichever element has keyboard focus.
            EditingCommands.Delete.Execute(null, Keyboard.FocusedElement);
        }
        #endregion
    }
}
