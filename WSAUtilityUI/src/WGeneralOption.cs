/*
 * Provides the General page of the options dialog. WGeneralOption creates a WGeneralOptionUI
 * control, exposes it through the base option's OptionUI with a localized caption and the
 * OPID_GENERAL id, and forwards Apply and OK to that control. WLabelCheckBox and ASK are display
 * wrappers whose ToString returns a localized name, so lists can show them directly.
 */
using WSBSystem;
using MiriVio;
using System.Windows.Controls;
using System.Windows;

namespace WSAUtilityUI
{
    public class WGeneralOption:WSOption
    {
        WGeneralOptionUI m_SettingUI;
        MLG_WOPTIONDLG m_Mlg = new MLG_WOPTIONDLG();

        public WGeneralOption(object lparam)
            : base(lparam)
        {
            m_SettingUI = new WGeneralOptionUI(lParam);
            OptionUI = m_SettingUI;
            OptionCaption = GetString(MLG_WOPTIONDLG.strID.ID_OPT_GENERAL);
            UFuncID = OptionID.OPID_GENERAL;
        }

        /// <summary>
        /// Sets only the caption; no settings control is created, so m_SettingUI stays null when
        /// this constructor is used.
        /// </summary>
        public WGeneralOption()
        {
            OptionCaption = GetString(MLG_WOPTIONDLG.strID.ID_OPT_GENERAL);
        }

        public MLG_WOPTIONDLG Text { get { return m_Mlg; } }
        /// <summary>
        /// Looks the id up in the WOPTIONDLG.MLG string table through the system; before a system
        /// exists it returns an empty string.
        /// </summary>
        public string GetString(MLG_WOPTIONDLG.strID sID)
        {
            if (WSSystem.GetSystem() != null)
                return WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", (int)sID);
            else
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
    }
    public class WLabelCheckBox : CheckBox
    {
        public WCLabelID LabelID { get; set; }
        public override string ToString()
        {
            return WSSystem.GetSystem().GetDisplayCard().LabelName(LabelID);

        }

    }
    public class ASK
    {
        XGlobalStorage.AddressSearchKernel m_ASK;
        public ASK(XGlobalStorage.AddressSearchKernel cASK)
        {
            m_ASK = cASK;
        }

        bool IsEqual(XGlobalStorage.AddressSearchKernel cASK)
        {
            if (cASK == m_ASK)
                return true;
            return false;
        }

        public override string ToString()
        {
            return XGlobalStorage.GetGlobalX().DisplayCard.AddressSearchKernelName(m_ASK);
        }

        public XGlobalStorage.AddressSearchKernel ask { get { return m_ASK; } }
    }
}
