/*
 * Print view panel that owns the process-wide PrintInfo and PrintTemplateManager, which
 * TempletCategoryPanel reads through static accessors. On each project change it creates a new
 * manager over the product and project template folders. On switching into print preview, it sends
 * a print range based on the current data range.
 */
using System.Windows;
using System.Windows.Controls;
using WSAPrintTemplate;
using WSBGlobal;
using WSBSystem;
using WSBUtility;

namespace WSAPrint
{
    /// <summary>
    /// WSAPrintPanel.xaml 的互動邏輯
    /// </summary>
    public partial class WSAPrintPanel : UserControl
    {
        /// <summary>
        /// Static and created once, so GetPrintInfo returns the same object to every caller.
        /// </summary>
        private static PrintInfo m_PrintInfo = new PrintInfo();
        /// <summary>
        /// Null until a project change arrives with a current project; until then the category
        /// panel skips collecting categories.
        /// </summary>
        private static PrintTemplateManager m_TempletManager = null;

        public WSAPrintPanel()
        {
            InitializeComponent();
            if (WSSystem.GetSystem() != null)
            {
                WSSystem.GetSystem().GetEvent().OnViewModeSwitch += WSAPrintPanel_OnViewModeSwitch;
                WSSystem.GetSystem().GetEvent().OnCurrProjectChange += WSAPrintPanel_OnCurrProjectChange;

            }
        }
        static public PrintInfo GetPrintInfo()
        {
            return m_PrintInfo;
        }

     static public   PrintTemplateManager GetPrintManager()
        {
            return m_TempletManager;
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// A new manager is created on each project change; if there is no current project, the
        /// previous manager stays. The category panel reads this field on the same event, so it
        /// sees the new manager only if this handler has already run.
        /// </summary>
        private void WSAPrintPanel_OnCurrProjectChange(object sender, ProjectChangeEventArgs e)
        {
            WSSystem.GetSystem().WriteLog("Main", LOG_LEVEL.WARNING, "project change WSAPrintPanel_OnCurrProjectChange");
            if (WSSystem.GetSystem() != null && e.CurProject != null)
            {
                WSSystem.GetSystem().WriteLog("Main", LOG_LEVEL.WARNING, "project change WSAPrintPanel_OnCurrProjectChange 1");
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                        WSSystem.GetSystem().WriteLog("Main", LOG_LEVEL.WARNING, "project change WSAPrintPanel_OnCurrProjectChange 2");
                    string strProjPath =  WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_PRINT_TEMPLATE);
                        WSSystem.GetSystem().WriteLog("Main", LOG_LEVEL.WARNING, "project change WSAPrintPanel_OnCurrProjectChange 3");
                    string strProductPath = WSSystem.GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_PRINT_TEMPLATE);
                        WSSystem.GetSystem().WriteLog("Main", LOG_LEVEL.WARNING, "project change WSAPrintPanel_OnCurrProjectChange 4");
                    // Combines the product's built-in template folder with the project's own
                    // template folder and the system's EnviObj.
                    m_TempletManager = new PrintTemplateManager(strProductPath, strProjPath, WSSystem.GetSystem().EnviObj);
                        WSSystem.GetSystem().WriteLog("Main", LOG_LEVEL.WARNING, "project change WSAPrintPanel_OnCurrProjectChange 5");
                }

            }
            WSSystem.GetSystem().WriteLog("Main", LOG_LEVEL.WARNING, "project change WSAPrintPanel_OnCurrProjectChangee");
        }

        /// <summary>
        /// Acts only when entering print preview: the in-category data range (UIDR_InCategory)
        /// prints everything, and any other range prints only the current selection.
        /// </summary>
        private void WSAPrintPanel_OnViewModeSwitch(object sender, SwitchModeEventArgs e)
        {
            if (e.CurrentVM == ViewMode.VM_PRINT_PREVIEW)
            {
                if (e.dr == UI_DataRange.UIDR_InCategory)
                    WSSystem.GetSystem().GetEvent().NotifyPrintRangeChange(PrintRange.PRINT_ALL);
                else
                    WSSystem.GetSystem().GetEvent().NotifyPrintRangeChange(PrintRange.PRINT_SEL_CURRENT);
            }
        }
    }
}
