/*
 * Builds an export-only capability set for APPID.Text, with an export field setting option and the
 * default label, and marks it optionable. It takes no tree mode, so every instance is set up the
 * same way.
 */
using MiriVio;

namespace WSBSystem
{
    ///////////////////////////////////////////////////////////////////////////////
    // Text
    public class TextSetting : AppSetting
    {
        public TextSetting()
        {
            m_supportfunc.Add(SNSupportFunc.SF_EXPORT);
            // Target Label : By Label
            m_supportTargetLabel.Add(WSSystem.GetSystem().GetDefaultLabel());
            m_TargetLabel = WSSystem.GetSystem().GetDefaultLabel();
            m_EnableOpt.Add(SNOpt.OP_EXPORTFIELDSETTING);
            // app info
            m_AppID = APPID.Text;
            m_strFullName = WSSystem.GetSystem().GetDisplayCard().PIMFullName(m_AppID);
            m_strShortName = WSSystem.GetSystem().GetDisplayCard().PIMShortName(m_AppID);
            // general setting
            IsOptionable = true; // support additional settings
        }
    }
}
