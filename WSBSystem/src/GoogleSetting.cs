/*
 * Sets up the Google target for the settings tree. The constructor fills the inherited capability
 * lists. Sync, its account options and the verify-account option are added only in UTM_SLayerMCate
 * tree mode. It then records the label chosen by the caller and looks up the display names.
 */
using MiriVio;

namespace WSBSystem
{
    ///////////////////////////////////////////////////////////////////////////////
    // Google
    public class GoogleSetting : AppSetting
    {
        /// <summary>
        /// Unlike the other settings classes, the target label is passed in by the caller rather
        /// than read from the system default label.
        /// </summary>
        public GoogleSetting(WCLabelID laDefaultID, UI_TREEMODE uiTreeMode)
        {
            if (uiTreeMode == UI_TREEMODE.UTM_SLayerMCate)
            {
                m_supportfunc.Add(SNSupportFunc.SF_SYNC);
                m_EnableOpt.Add(SNOpt.OP_CONFILTE);
                m_EnableOpt.Add(SNOpt.OP_CLEARSYNCMAP);
                m_EnableOpt.Add(SNOpt.OP_ID);
                m_EnableOpt.Add(SNOpt.OP_PW);
                m_EnableOpt.Add(SNOpt.OP_CLEARIDPW);
                m_EnableOpt.Add(SNOpt.OP_SUPPORTBGSYNC);
                m_EnableOpt.Add(SNOpt.OP_VERTIFY_ACCOUNT);
                // Only this branch marks the target optionable. In other tree modes the conflict
                // rules below are still added, even though OP_CONFILTE is not enabled.
                IsOptionable = true;
            }
            else
                // general setting
                IsOptionable = false;

            m_Confurule.Add(SNConfilteRule.CR_APPWIN);
            m_Confurule.Add(SNConfilteRule.CR_WCWIN);
            m_Confurule.Add(SNConfilteRule.CR_BYDATE);
            IsCheckDuplicate = false; // do not support check duplicate for import function.
            // target label
            m_supportTargetLabel.Add(laDefaultID);
            m_TargetLabel = laDefaultID;
            // app info
            m_AppID = APPID.Google;
            // m_AppID must be assigned first, because both name lookups take it as their key.
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);


        }
    }
}
