/*
 * Shows the print templates as a two-level WPF tree: one header node per category, with one child
 * node per template, all taken from the shared PrintTemplateManager that WSAPrintPanel holds.
 * UserControl_Loaded builds the tree only while m_iLoaded is zero. A project change resets that
 * counter and builds again, and a template-list change first saves the current choice to the
 * project setting "SelectTemplate" so the rebuild can select it again. When the user selects a
 * template node, the panel raises the static print event and tells PrintInfo. The
 * CMUpdateRecentlyList command adds the chosen template to the recent list and refreshes the first
 * tree node.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WSAPrintTemplate;
using WSBGlobal;
using WSBSystem;
using WSBUtility;

namespace WSAPrint
{
    /// <summary>
    /// TempletCategoryPanel.xaml 的互動邏輯
    /// </summary>
    public partial class TempletCategoryPanel : UserControl
    {
        /// <summary>
        /// Static, so every panel instance and any code calling GetPrintEvent share one event
        /// object and one list of subscribers.
        /// </summary>
        private static WSPrintEvent m_PrintEvent = new WSPrintEvent();

        /// <summary>
        /// Categories in build order; UserControl_Loaded turns entry i into top-level tree item i,
        /// and the recent-list command relies on that pairing at index 0.
        /// </summary>
        private List<TemplateCatgory> m_vCategory;
        /// <summary>
        /// Build gate: the tree is built only when this is zero; every call to UserControl_Loaded
        /// increments it, and a project change sets it back to zero.
        /// </summary>
        private int m_iLoaded = 0;
        /// <summary>
        /// Last template node chosen by the user or by the rebuild; its Tag is the TempalteInfo
        /// that gets persisted on close and marked recent on command.
        /// </summary>
        private TreeViewItem m_SelectedItem = null;
        /// <summary>
        /// Backing field for m_SelectedTemp.
        /// </summary>
        private WSAPrintTemplate.TempalteInfo m_Temp = null;
        /// <summary>
        /// Copied from WSAPrintPanel.GetPrintManager() during a build; while it is null the
        /// recent-list command does nothing.
        /// </summary>
        private PrintTemplateManager m_TempletManager = null;

        public TempletCategoryPanel()
        {
            InitializeComponent();
            this.TempletTree.SelectedItemChanged += TempletTree_SelectedItemChanged;
            // The event object is static, so each new instance adds its own handler to the same
            // shared event.
            GetPrintEvent().OnTemplateListChange += TempletCategoryPanel_OnTemplateListChange;

            m_vCategory = new List<TemplateCatgory>();
            // When there is no system object, no command or project events are hooked, so the tree
            // can only be built from the Loaded event.
            if (WSSystem.GetSystem() != null)
            {
                WSSystem.GetSystem().GetEvent().OnCmdRecive += TempletCategoryPanel_OnCmdRecive;
                WSSystem.GetSystem().GetEvent().OnCurrProjectChange += TempletCategoryPanel_OnCurrProjectChange;
            }
        }

        /// <summary>
        /// Template announced by the last selection or restored by a build; the recent-list command
        /// passes it to the manager.
        /// </summary>
        private WSAPrintTemplate.TempalteInfo m_SelectedTemp//設定時紀錄模板狀態
        {
            get
            {
                return m_Temp;
            }
            set
            {
                m_Temp = value;
            }
        }
        static public WSPrintEvent GetPrintEvent()
        {
            return m_PrintEvent;
        }
        private void item_Expanded(object sender, RoutedEventArgs e)
        {
        }

        private void item_Selected(object sender, RoutedEventArgs e)
        {
            if (sender is TreeViewItem)
            {
            }

        }
        /// <summary>
        /// Saves the chosen template as a SelectedTemplate holding CateID, IsDefult and FileName,
        /// the same three keys UserControl_Loaded compares to restore it. Nothing is written
        /// without a current project or a chosen node, or when the node's Tag is not a TempalteInfo
        /// (category headers carry the string "Category").
        /// </summary>
        void TempletCategoryPanel_OnCloseApp(object sender, System.EventArgs e)
        {
            WSSystem.GetSystem().WriteLog("TempletCategoryPanel", LOG_LEVEL.DEBUG, "On Close App");
            if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCurrProject() != null && m_SelectedItem != null)
            {
                if (m_SelectedItem.Tag != null)
                {
                    if (m_SelectedItem.Tag is TempalteInfo)
                    {
                        TempalteInfo temp = m_SelectedItem.Tag as TempalteInfo;
                        SelectedTemplate data = new SelectedTemplate();
                        data.CateID = temp.CatID;
                        data.IsDefult = temp.IsDefultRoot;
                        data.FileName = temp.FileName;
                        // A failed write is logged as an error and not rethrown, so closing and
                        // rebuilding carry on.
                        try
                        {
                            WSSystem.GetSystem().GetCurrProject().SetSettingValue<SelectedTemplate>("SelectTemplate", data);
                        }
                        catch (System.Exception ex)
                        {
                            WSSystem.GetSystem().WriteLog("TempletCategoryPanel", LOG_LEVEL.ERROR, ex.Message);
                        }

                    }
                }
            }                
            WSSystem.GetSystem().WriteLog("TempletCategoryPanel", LOG_LEVEL.DEBUG, "Write selected template finish.");
        }

        /// <summary>
        /// Marks the chosen template as recent in the manager, then reads the recent list again in
        /// the UI language and replaces both the cached category and its tree node with it.
        /// </summary>
        void TempletCategoryPanel_OnCmdRecive(object sender, CmdReciveEventArgs e)
        {
            if (e.ID == CMDID.CMUpdateRecentlyList)
            {
                if (m_TempletManager != null && m_SelectedItem != null)
                {
                    m_TempletManager.SetRecentlyTemplate(m_SelectedTemp);
                    List<TempalteInfo> vTemp = m_TempletManager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_RECENTLY, WSSystem.GetSystem().GetProduct().UILanguage);
                    //set UI
                    if (vTemp != null && m_vCategory != null)
                    {
                        // Index 0 is taken to be the recent category, in both m_vCategory and the
                        // tree.
                        m_vCategory[0].vTemplate.Clear();
                        TreeViewItem recentlyTreeView = TempletTree.Items[0] as TreeViewItem;
                        // Cleared before refilling, so the node holds exactly the manager's
                        // current list rather than old and new entries together.
                        recentlyTreeView.Items.Clear();
                        foreach (var temp in vTemp)
                        {
                            m_vCategory[0].vTemplate.Add(temp);
                            if (TempletTree.Items[0] != null)
                            {
                                if (TempletTree.Items[0] is TreeViewItem)
                                {

                                    TreeViewItem item = new TreeViewItem();
                                    item.Header = temp.TemplateName;
                                    item.Tag = temp;
                                    recentlyTreeView.Items.Add(item);
                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Resetting the counter makes the direct call below build the tree again; the null
        /// arguments are never read by UserControl_Loaded.
        /// </summary>
        void TempletCategoryPanel_OnCurrProjectChange(object sender, ProjectChangeEventArgs e)
        {
            m_iLoaded = 0;
            UserControl_Loaded(this, null);
        }

        // The tree is built again with the current template kept selected.
        void TempletCategoryPanel_OnTemplateListChange(object sender, System.EventArgs e)
        {
            // Saving first writes the current choice into the project setting, which the rebuild
            // then reads back to find the node to select.
            TempletCategoryPanel_OnCloseApp(this, e);
            TempletCategoryPanel_OnCurrProjectChange(this, null);
        }


        /// <summary>
        /// Only nodes whose Tag is a TempalteInfo count; clicking a category header changes nothing
        /// here.
        /// </summary>
        private void TempletTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (sender is TreeView)
            {
                TreeView tree = (TreeView)sender;
                if (tree.SelectedItem is TreeViewItem)
                {
                    TreeViewItem nowItem = (TreeViewItem)tree.SelectedItem;
                    if (nowItem.Tag is TempalteInfo)//真的選到template層級
                    {
                        if (m_SelectedItem != null)
                        {
                            // Clears the flag on the previous template node when a different one
                            // is chosen.
                            if (m_SelectedItem != nowItem)
                                m_SelectedItem.IsSelected = false;
                        }


                        PrintTemplateChangeEventArgs arg1 = new PrintTemplateChangeEventArgs();
                        arg1.info = nowItem.Tag as WSAPrintTemplate.TempalteInfo;
                        // Both branches raise the same two notifications, so the first choice and
                        // later ones behave alike.
                        if (m_SelectedTemp != null)
                        {
                            GetPrintEvent().NotifyPrintTemplateChange(arg1);
                            WSAPrintPanel.GetPrintInfo().NotifyTemplateChange();
                        }
                        else
                        {
                            GetPrintEvent().NotifyPrintTemplateChange(arg1);
                            WSAPrintPanel.GetPrintInfo().NotifyTemplateChange();
                        }
                        // Recorded after notifying; the recent-list command and the save on close
                        // read these two fields.
                        m_SelectedTemp = arg1.info;
                        m_SelectedItem = nowItem;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the saved choice, collects templates for each category, rebuilds the tree, then
        /// selects the saved template or a fallback.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            WSSystem.GetSystem().WriteLog("TempletCategoryPanel", LOG_LEVEL.DEBUG, "UserControl_Loaded()...");
            if (m_iLoaded == 0)
            {
                if (WSSystem.GetSystem() != null)
                {
                    // Removing before adding keeps exactly one OnCloseApp subscription, however
                    // many times the tree is built.
                    WSSystem.GetSystem().GetEvent().OnCloseApp -= TempletCategoryPanel_OnCloseApp;
                    WSSystem.GetSystem().GetEvent().OnCloseApp += TempletCategoryPanel_OnCloseApp;
                    // The default SelectedTemplate is used when no setting can be read; it is
                    // boxed into o so GetSettingValue can replace it through ref.
                    SelectedTemplate data = new SelectedTemplate();
                    object o = data;
                    if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCurrProject() != null)
                    {
                        try
                        {
                            WSSystem.GetSystem().GetCurrProject().GetSettingValue("SelectTemplate", ref o);
                            // If reading or the cast fails, a warning is logged and the default
                            // data stays in use.
                            data = (SelectedTemplate)o;
                        }
                        catch (System.Exception ex)
                        {
                            WSSystem.GetSystem().WriteLog("Get SelectTemplate", LOG_LEVEL.WARNING, "Can't getting user column define:" + ex.Message);
                        }
                    }

                    // With no manager, m_vCategory is not cleared, so the tree is built again from
                    // the categories of the previous build.
                    if (WSAPrintPanel.GetPrintManager() != null)
                    {
                        m_TempletManager = WSAPrintPanel.GetPrintManager();
                        m_vCategory.Clear();
                        // Enum.GetNames returns the names ordered by their values, so that order
                        // sets the order of tree categories; a name with no matching branch below
                        // adds nothing.
                        List<string> vCate = new List<string>(System.Enum.GetNames(typeof(PrintTemplateManager.eTemplateCat)));
                        foreach (string cat in vCate)
                        {
                            WSSystem.GetSystem().WriteLog("TempletCategoryPanel", LOG_LEVEL.DEBUG, "TemplateCat = " + cat);
                            // The recent category is added whenever its list is not null, even if
                            // empty; user-defined is added only when it has at least one template,
                            // and the other categories whenever their list is not null.
                            if (cat == PrintTemplateManager.eTemplateCat.TC_RECENTLY.ToString())
                            {
                                List<TempalteInfo> vTemp = m_TempletManager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_RECENTLY, WSSystem.GetSystem().GetProduct().UILanguage);
                                TemplateCatgory it = new TemplateCatgory();
                                it.Name = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_RECENT_USE);
                                if (vTemp != null)
                                {
                                    foreach (TempalteInfo temp in vTemp)
                                    {
                                        WSSystem.GetSystem().WriteLog("TempletCategoryPanel", LOG_LEVEL.DEBUG, "TempalteInfo = " + temp.ToString());
                                        it.vTemplate.Add(temp);
                                    }
                                    m_vCategory.Add(it);
                                }
                            }
                            else if (cat == PrintTemplateManager.eTemplateCat.TC_USERDEFINE.ToString())
                            {
                                List<TempalteInfo> vTemp = m_TempletManager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_USERDEFINE, WSSystem.GetSystem().GetProduct().UILanguage);
                                // Sorted with TempalteInfo's default comparison; the recent list
                                // is not sorted and keeps the manager's order.
                                vTemp.Sort();
                                TemplateCatgory it = new TemplateCatgory();
                                it.Name = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_USER_DEFINED);
                                if (vTemp != null)
                                {
                                    foreach (TempalteInfo temp in vTemp)
                                    {
                                        WSSystem.GetSystem().WriteLog("TempletCategoryPanel", LOG_LEVEL.DEBUG, "TempalteInfo = " + temp.ToString());
                                        it.vTemplate.Add(temp);
                                    }
                                    if (vTemp.Count > 0)
                                        m_vCategory.Add(it);
                                }
                            }
                            else if (cat == PrintTemplateManager.eTemplateCat.TC_ADDRESSBOOK.ToString())
                            {
                                List<TempalteInfo> vTemp = m_TempletManager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_ADDRESSBOOK, WSSystem.GetSystem().GetProduct().UILanguage);
                                vTemp.Sort();
                                TemplateCatgory it = new TemplateCatgory();
                                it.Name = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_ADDRESS_BOOK);
                                if (vTemp != null)
                                {
                                    foreach (TempalteInfo temp in vTemp)
                                    {
                                        WSSystem.GetSystem().WriteLog("TempletCategoryPanel", LOG_LEVEL.DEBUG, "TempalteInfo = " + temp.ToString());
                                        it.vTemplate.Add(temp);
                                    }
                                    m_vCategory.Add(it);
                                }
                            }
                            else if (cat == PrintTemplateManager.eTemplateCat.TC_LABEL.ToString())
                            {
                                List<TempalteInfo> vTemp = m_TempletManager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_LABEL, WSSystem.GetSystem().GetProduct().UILanguage);
                                vTemp.Sort();
                                TemplateCatgory it = new TemplateCatgory();
                                it.Name = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_LABEL);
                                if (vTemp != null)
                                {
                                    foreach (TempalteInfo temp in vTemp)
                                    {
                                        WSSystem.GetSystem().WriteLog("TempletCategoryPanel", LOG_LEVEL.DEBUG, "TempalteInfo = " + temp.ToString());
                                        it.vTemplate.Add(temp);
                                    }
                                    m_vCategory.Add(it);
                                }
                            }
                            else if (cat == PrintTemplateManager.eTemplateCat.TC_PHONEBOOK.ToString())
                            {
                                List<TempalteInfo> vTemp = m_TempletManager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_PHONEBOOK, WSSystem.GetSystem().GetProduct().UILanguage);
                                vTemp.Sort();
                                TemplateCatgory it = new TemplateCatgory();
                                it.Name = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_PHONE_BOOK);
                                if (vTemp != null)
                                {
                                    foreach (TempalteInfo temp in vTemp)
                                    {
                                        WSSystem.GetSystem().WriteLog("TempletCategoryPanel", LOG_LEVEL.DEBUG, "TempalteInfo = " + temp.ToString());
                                        it.vTemplate.Add(temp);
                                    }
                                    m_vCategory.Add(it);
                                }
                            }
                            else if (cat == PrintTemplateManager.eTemplateCat.TC_LETTER.ToString())
                            {
                                List<TempalteInfo> vTemp = m_TempletManager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_LETTER, WSSystem.GetSystem().GetProduct().UILanguage);
                                vTemp.Sort();
                                TemplateCatgory it = new TemplateCatgory();
                                it.Name = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_LETTER);
                                if (vTemp != null)
                                {
                                    foreach (TempalteInfo temp in vTemp)
                                    {
                                        WSSystem.GetSystem().WriteLog("TempletCategoryPanel", LOG_LEVEL.DEBUG, "TempalteInfo = " + temp.ToString());
                                        it.vTemplate.Add(temp);
                                    }
                                    m_vCategory.Add(it);
                                }
                            }
                            else if (cat == PrintTemplateManager.eTemplateCat.TC_CARD.ToString())
                            {
                                List<TempalteInfo> vTemp = m_TempletManager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_CARD, WSSystem.GetSystem().GetProduct().UILanguage);
                                vTemp.Sort();
                                TemplateCatgory it = new TemplateCatgory();
                                it.Name = WSSystem.GetSystem().GetUIString("WSAPrint.mlg", (int)MLG_WSAPRINT.strID.PP_CARD);
                                if (vTemp != null)
                                {
                                    foreach (TempalteInfo temp in vTemp)
                                    {
                                        WSSystem.GetSystem().WriteLog("TempletCategoryPanel", LOG_LEVEL.DEBUG, "TempalteInfo = " + temp.ToString());
                                        it.vTemplate.Add(temp);
                                    }
                                    m_vCategory.Add(it);
                                }
                            }
                        }
                    }


                    // The tree is rebuilt from scratch from m_vCategory.
                    TempletTree.Items.Clear();
                    bool hadSelected = false;
                    foreach (TemplateCatgory category in m_vCategory)
                    {
                        TreeViewItem item = new TreeViewItem();
                        item.Header = category.Name;
                        // The string tag marks header nodes, so the selection handler and the save
                        // on close skip them.
                        item.Tag = "Category";

                        if (category.vTemplate != null)
                        {
                            foreach (TempalteInfo temp in category.vTemplate)
                            {
                                TreeViewItem child = new TreeViewItem();
                                child.Header = temp.TemplateName;
                                child.Tag = temp;
                                // All three fields must match: a template with the same FileName
                                // in another category, or with a different IsDefultRoot, is not
                                // restored. When several match, the last one wins because the loop
                                // does not stop.
                                if (temp.FileName == data.FileName)
                                {
                                    if (temp.CatID == data.CateID)
                                    {
                                        if (temp.IsDefultRoot == data.IsDefult)
                                        {
                                            item.IsExpanded = true;
                                            m_SelectedItem = child;
                                            m_SelectedTemp = (TempalteInfo)child.Tag;
                                            hadSelected = true;
                                        }
                                    }
                                }
                                item.Items.Add(child);
                            }
                        }

                        TempletTree.Items.Add(item);
                    }
                    // Fallback: the first child of the first category that has any, e.g. with an
                    // empty recent list it picks the first template of the next non-empty
                    // category.
                    if (!hadSelected)
                    {
                        if (TempletTree.Items.Count > 0)
                        {
                            foreach (TreeViewItem item in TempletTree.Items)
                            {
                                if (item.Items.Count > 0)
                                {
                                    if (item.Items[0] is TreeViewItem)
                                    {
                                        TreeViewItem child = item.Items[0] as TreeViewItem;
                                        m_SelectedItem = child;
                                        m_SelectedTemp = (TempalteInfo)child.Tag;
                                        item.IsExpanded = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Setting IsSelected raises SelectedItemChanged, so the handler above runs and
                    // sends the template-change notifications for the restored choice.
                    if (m_SelectedItem != null)
                        m_SelectedItem.IsSelected = true;
                    TempletTree.Focus();

                }


            }
            // Incremented even when nothing was built, so later Loaded events skip the build until
            // a project change resets the counter.
            m_iLoaded++;
            WSSystem.GetSystem().WriteLog("TempletCategoryPanel", LOG_LEVEL.DEBUG, "UserControl_Loaded()...done");

        }

    }

}
