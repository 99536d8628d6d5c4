/*
 * Builds the capability set for APPID.OutlookExpress. Export and import are always added. Sync and
 * the clear-sync-map option are added only when the tree mode is UTM_SLayerMCate.
 */
using MiriVio;

namespace WSBSystem
{
    ///////////////////////////////////////////////////////////////////////////////
    // Outlook Express
    public class OutlookExpressSetting : AppSetting
    {
        public OutlookExpressSetting(UI_TREEMODE uiTreeMode)
        {
            if (uiTreeMode == UI_TREEMODE.UTM_SLayerMCate)
            {
                m_supportfunc.Add(SNSupportFunc.SF_SYNC);
                m_EnableOpt.Add(SNOpt.OP_CLEARSYNCMAP);
            }
            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            m_supportfunc.Add(SNSupportFunc.SF_IMPORT);
            // Target Label : By Label
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            // app info
            m_AppID = APPID.OutlookExpress;
            // Duplicate checking is switched off here even though import is supported.
            IsCheckDuplicate = false;
            // The full and short names are keyed on m_AppID, so it has to be set above these
            // calls.
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);

            // general setting
            IsOptionable = true; // support additional settings
        }
    }
}
