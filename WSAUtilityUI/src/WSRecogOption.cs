/*
 * Registers the recognition-settings page with the option framework. The lparam constructor
 * creates a WRecogSettingUI, installs it as OptionUI, and sets the localized caption and the
 * OPID_RECOG id. OnApply, OnOK and OnDefault forward to that control, whose Apply and OK both save
 * straight into the current project. The parameterless constructor sets only the caption and
 * creates no control.
 */
using System.Windows.Controls;
using WSBGlobal;
using WSBSystem;

namespace WSAUtilityUI
{
    /// <summary>
    /// 识别设置选项卡
    /// </summary>
    public class WSRecogOption : WSOption
    {
        WRecogSettingUI m_SettingUI;
        MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();

         public WSRecogOption(object lparam):base(lparam)
        {
            m_SettingUI = new WRecogSettingUI(this.lParam);
            this.OptionUI = m_SettingUI;
            this.OptionCaption = GetString(MLG_WOPTIONDLG.strID.ID_RECOG_OPT);
            this.UFuncID = OptionID.OPID_RECOG;
        }

        public WSRecogOption()
        {
            this.OptionCaption = GetString(MLG_WOPTIONDLG.strID.ID_RECOG_OPT);
        }

        public MLG_WOPTIONDLG Text
        {
            get { return m_Mlg; }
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
