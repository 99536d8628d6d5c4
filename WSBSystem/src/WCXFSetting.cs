/*
 * Builds the capability set for APPID.WCXF: import and export, duplicate check and category import
 * info. The category import method is either enabled as an option in UTM_SLayerMCate mode or fixed
 * by this constructor.
 */
using MiriVio;

namespace WSBSystem
{
    ///////////////////////////////////////////////////////////////////////////////
    // WCE XML Format
    public class WCXFSetting : AppSetting
    {
        public WCXFSetting(UI_TREEMODE uiTreeMode)
        {
            m_supportfunc.Add(SNSupportFunc.SF_IMPORT);
            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            m_EnableOpt.Add(SNOpt.OP_ISCHKDUPLICATE);
            // In other modes no category-method option is enabled, so CategoryMergeMetohd is set
            // directly to CMM_COMBINE. The two branches never both apply.
            if (uiTreeMode == UI_TREEMODE.UTM_SLayerMCate)
                m_EnableOpt.Add(SNOpt.OP_SHOW_CATEGORY_IMP_METHOD);
            else
                CategoryMergeMetohd = DataExchangeUserSetting.CATEGORY_MERGE_METHOD.CMM_COMBINE; // default
            m_EnableOpt.Add(SNOpt.OP_ISIMPORTCATEINFO);

            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            // app info
            m_AppID = APPID.WCXF;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);
            // general setting
            IsOptionable = true; // support additional settings
        }
    }
}
