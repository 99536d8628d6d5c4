/*
 * Horizontal bar of image buttons; each acts on the template chosen in the template tree through
 * the print template manager, Preview switches to the print preview and Back asks the system's
 * command object to return to the main view.
 */
using System.Windows;
using System.Windows.Controls;
using WSABaseUI;
using WSBGlobal;
using MiriVio;
using WSBSystem;
using WSBUtility;
using WSAPrintTemplate;

namespace WSAPrint
{
    /// <summary>
    /// WSEditToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class WSEditToolBar : UserControl
    {
        /// <summary>
        /// Lets the user save, save as, rename, delete, import and export print templates through
        /// the print template manager, and switch to print preview or back to the main view.
        /// m_TemplateInfo holds the template last reported by the category panel's change event. It
        /// stays null until that event fires, and until then every template action except import
        /// does nothing. A rename, a successful delete or a successful import raises a list change
        /// so the template tree reloads. A template change reported by the shared print info resets
        /// the current page to 1.
        /// </summary>
        private TempalteInfo m_TemplateInfo = null;

        public WSEditToolBar()
        {
            InitializeComponent();
            // Both subscriptions are made once per instance, so each toolbar tracks the selection
            // from the moment it is built.
            TempletCategoryPanel.GetPrintEvent().OnPrintTemplateChange += WSEditToolBar_OnPrintTemplateChange;
            WSAPrintPanel.GetPrintInfo().OnTemplateChange += WSPrintToolBar_OnTemplateChange;
        }

        private void WSEditToolBar_OnPrintTemplateChange(object sender, PrintTemplateChangeEventArgs e)
        {
            m_TemplateInfo = e.info;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            PrintTemplateManager manager = WSAPrintPanel.GetPrintManager();
            // Save writes back whatever template object the manager returns for the selected info,
            // under that same info.
            if (manager != null && m_TemplateInfo != null)
                manager.WriteTemplate(m_TemplateInfo, manager.GetTemplate(m_TemplateInfo));
        }

        private void SaveAsButton_Click(object sender, RoutedEventArgs e)
        {
            PrintTemplateManager manager = WSAPrintPanel.GetPrintManager();
            if (manager != null && m_TemplateInfo != null)
                manager.TemplateSaveAs(m_TemplateInfo, manager.GetTemplate(m_TemplateInfo));
        }

        private void RenameButton_Click(object sender, RoutedEventArgs e)
        {
            PrintTemplateManager manager = WSAPrintPanel.GetPrintManager();
            if (manager == null || m_TemplateInfo == null) return;
            // The tooltip text serves as both the prompt and the title, and the current name is
            // the default. InputBox returns an empty string on Cancel, so a cancel and a cleared
            // name both leave the template unchanged.
            string strName = Microsoft.VisualBasic.Interaction.InputBox(RenameButton.ToolTip.ToString(), RenameButton.ToolTip.ToString(), m_TemplateInfo.TemplateName);
            if (!string.IsNullOrEmpty(strName))
            {
                // The new name is stored for the product's current UI language only.
                manager.ChangeTemplateName(m_TemplateInfo, WSSystem.GetSystem().GetProduct().UILanguage, strName);
                TempletCategoryPanel.GetPrintEvent().NotifyTemplateListChange();
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            PrintTemplateManager manager = WSAPrintPanel.GetPrintManager();
            if (manager != null && m_TemplateInfo != null)
            {
                int iResult = manager.DeleteTemplate(m_TemplateInfo);
                // Any nonzero result counts as a failure, which is logged and leaves the list as
                // it is. Only a zero result refreshes the tree.
                if (iResult != 0)
                    WSSystem.GetSystem().WriteLog("WSEditToolBar", LOG_LEVEL.WARNING, "DeleteTemplate " + m_TemplateInfo.FileName + " returns " + iResult);
                else
                    TempletCategoryPanel.GetPrintEvent().NotifyTemplateListChange();
            }
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { Filter = "*.template|*.template" };
            // The short-circuit order means no dialog opens when there is no manager. The list is
            // refreshed only when the import returns a non-null result.
            if (WSAPrintPanel.GetPrintManager() != null && dialog.ShowDialog() == true && WSAPrintPanel.GetPrintManager().ImportTemplate(dialog.FileName) != null)
                TempletCategoryPanel.GetPrintEvent().NotifyTemplateListChange();
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            if (WSAPrintPanel.GetPrintManager() == null || m_TemplateInfo == null) return;
            // The save dialog suggests the template's own file name.
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog { Filter = "*.template|*.template", FileName = m_TemplateInfo.FileName };
            if (dialog.ShowDialog() == true)
                WSAPrintPanel.GetPrintManager().ExportTemplate(m_TemplateInfo, dialog.FileName);
        }

        private void PreviewButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes a default EditCmd value with the preview mode switch.
            if (WSSystem.GetSystem() != null)
                WSSystem.GetSystem().GetCommand().RunSwitchViewMode(ViewMode.VM_PRINT_PREVIEW, default(EditCmd));
        }

        //  返回
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // When no system object exists the click does nothing.
            if (WSSystem.GetSystem() != null)
            {
                WSSystem.GetSystem().GetCommand().RunBackMainView();
            }
        }

        private void WSPrintToolBar_OnTemplateChange()
        {
            // Writes to the print info shared through the WSAPrintPanel.GetPrintInfo call, so the
            // preview restarts at page 1.
            WSAPrintPanel.GetPrintInfo().CurrentPage = 1;
        }
    }
}
