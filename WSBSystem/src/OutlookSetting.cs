/*
 * Builds the capability set for APPID.Outlook. Export, import and the export-image option are
 * added in every mode. In UTM_SLayerMCate mode it also adds sync, with conflict, clear-sync-map
 * and folder-selection options and three conflict rules.
 */
using MiriVio;

namespace WSBSystem
{
    ///////////////////////////////////////////////////////////////////////////////
    // Outlook
    public class OutlookSetting : AppSetting
    {
        public OutlookSetting(UI_TREEMODE uiTreeMode)
        {
            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            m_supportfunc.Add(SNSupportFunc.SF_IMPORT);
            // Outside UTM_SLayerMCate mode m_Confurule gets no rules. This way OP_CONFILTE and its
            // rules are either added together or not at all.
            if (uiTreeMode == UI_TREEMODE.UTM_SLayerMCate)
            {
                m_supportfunc.Add(SNSupportFunc.SF_SYNC);
                m_EnableOpt.Add(SNOpt.OP_CONFILTE);
                m_EnableOpt.Add(SNOpt.OP_CLEARSYNCMAP);
                m_EnableOpt.Add(SNOpt.OP_SEL_OL_FOLDER);
                m_Confurule.Add(SNConfilteRule.CR_APPWIN);
                m_Confurule.Add(SNConfilteRule.CR_WCWIN);
                m_Confurule.Add(SNConfilteRule.CR_BYDATE);
            }
            m_EnableOpt.Add(SNOpt.OP_EXPORT_IMAGE);
            // general setting
            IsOptionable = true; // support additional settings
            IsCheckDuplicate = false; // do not support check duplicate for import function.
            // target label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            // app info
            m_AppID = APPID.Outlook;
            // These calls run after m_AppID is assigned, because both lookups are keyed on it.
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);
        }
    }
}
