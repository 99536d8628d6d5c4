using System;
using System.Windows;
using MiriVio;
using WSBSystem;

namespace WSAScanWzd
{
    /// <summary>
    /// Offline scan wizard: the caller opens it hidden and modal; it asks for the card images that the
    /// scanner stored while it was not connected, sends each one to background recognition as a
    /// single-sided card into the current category, and closes.
    /// </summary>
    public class WSOfflineScanWzd : Window
    {
        MLG_WSASCAN m_Mlg = new MLG_WSASCAN();

        public WSOfflineScanWzd()
        {
            Title = m_Mlg[MLG_WSASCAN.strID.ID_OFFLINE_SCAN_WIZARD.ToString()];
            ShowInTaskbar = false;
            WindowStyle = WindowStyle.None;
            Width = Height = 0;
            Loaded += (s, e) => Dispatcher.BeginInvoke(new Action(() => { RecogOfflineCards(); Close(); }));
        }

        private void RecogOfflineCards()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Title = Title;
            dlg.Multiselect = true;
            dlg.Filter = "JPEG (*.jpg)|*.jpg";
            if (dlg.ShowDialog(Owner) != true)
                return;

            WSSystem system = WSSystem.GetSystem();
            WCGlobalObject global = system.GetGlobalObj();
            global.IsOfflineRecoging = true;
            global.IsCancelOfflineRecoging = false;
            foreach (string strFile in dlg.FileNames)
            {
                if (global.IsCancelOfflineRecoging)
                    break;
                XRecogParam param = new XRecogParam();
                param.FrontFile = strFile;
                param.BackFile = string.Empty;
                param.FrontCharset = system.GetCurrProject().LangFront;
                param.BackCharset = system.GetCurrProject().LangBack;
                param.CateID = global.CardCollection.GetCurrentAddCategoryID();
                param.LabelID = global.CardCollection.GetCurrentLabel();
                param.Success = false;
                param.AddCardSource = MatomoAnalytics.PADD_CARD_SOURCE.Scan;
                param.RecogID = system.AutoRecogCardtoDB(param, false);
            }
            global.IsOfflineRecoging = false;
        }
    }
}
