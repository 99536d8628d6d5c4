/*
 * Registers the online-update page with the option framework. The lparam constructor builds a
 * WOnlineUpdateOptionUI, installs it as OptionUI, and sets the localized caption and the
 * OPID_ONLINEUPDATE id. OnApply, OnOK and OnDefault forward to that control's button handlers. The
 * parameterless constructor sets only the caption and creates no control.
 */
using System.Windows.Controls;
using WSBGlobal;
using WSBSystem;

namespace WSAUtilityUI
{
    public class WOnlineUpdateOption : WSOption
    {
        WOnlineUpdateOptionUI m_SettingUI;

        public WOnlineUpdateOption(object lparam)
            : base(lparam)
        {
            m_SettingUI = new WOnlineUpdateOptionUI(this.lParam);
            this.OptionUI = m_SettingUI;
            this.OptionCaption = GetString(MLG_WOPTIONDLG.strID.ID_ONLINEUPDATE);
            this.UFuncID = OptionID.OPID_ONLINEUPDATE;
        }

        public WOnlineUpdateOption()
        {
            this.OptionCaption = GetString(MLG_WOPTIONDLG.strID.ID_ONLINEUPDATE);
        }

        public string GetString(MLG_WOPTIONDLG.strID sID)
        {
            if (WSBSystem.WSSystem.GetSystem() != null)
                return WSBSystem.WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", sID.GetHashCode());
            return "";
        }

        public override void OnApply()
        {
            m_SettingUI.OnBtnApply();
        }

        public override void OnOK()
        {
            m_SettingUI.OnBtnOK();
        }

        public override void OnDefault()
        {
            m_SettingUI.OnBtnDefault();
        }
    }
}
