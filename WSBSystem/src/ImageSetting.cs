/*
 * Sets up the Image target: import and export with a duplicate-check option, and the system
 * default label as the only supported and current target label. Display names are looked up once
 * m_AppID is set. No tree mode is taken, so every instance is set up the same way.
 */
using MiriVio;


namespace WSBSystem
{
    ///////////////////////////////////////////////////////////////////////////////
    // Image
    public class ImageSetting : AppSetting
    {
        public ImageSetting()
        {
            m_supportfunc.Add(SNSupportFunc.SF_IMPORT);
            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            m_EnableOpt.Add(SNOpt.OP_ISCHKDUPLICATE);
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();

            // app info
            m_AppID = APPID.Image;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);

            // general setting
            IsOptionable = false; // not support additional settings
        }
    }
}
