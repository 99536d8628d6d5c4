/*
 * Wraps a field-display settings UI as an option page. The lParam constructor creates that UI,
 * sets it as the page content and assigns a localized caption and a function ID. Apply and OK are
 * passed on to the settings UI.
 */
using WSBSystem;
using MiriVio;
using WSBGlobal;
using System.Windows;

namespace WSAUtilityUI
{
    public class WSFieldOption : WSOption
    {
        FieldSettingUI m_FieldsSetting;
        /// <summary>
        /// Only the caption is set here, so OnApply and OnOK need the lParam constructor, which
        /// creates m_FieldsSetting.
        /// </summary>
        public WSFieldOption()
        {
            // The caption is set only when the system object exists; otherwise it stays as the
            // base class leaves it.
            if (WSSystem.GetSystem() != null)
            {
                OptionCaption = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 136);
            }
        }

        public WSFieldOption(object lParam)
            : base(lParam)
        {
            m_FieldsSetting = new FieldSettingUI(lParam);
            OptionUI = m_FieldsSetting;
            if (WSSystem.GetSystem() != null)
            {
                OptionCaption = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 136);
            }
            UFuncID = OptionID.OPID_DISPLAY_FIELD;
        }

        public override void OnApply()
        {
            m_FieldsSetting.OnBtnApply();
        }

        public override void OnOK()
        {
            m_FieldsSetting.OnBtnOK();
        }

    }
}
