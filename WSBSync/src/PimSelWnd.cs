using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using MiriVio;
using WCSQLDB;
using WSBSync;
using WSBSystem;
using WSBUtility;

namespace WSBSyncAPP
{
    /// <summary>
    /// The application picker of the Import, Export and Sync commands: lists the applications that
    /// the project's SyncFuncSetting registers and that support CurrSupportFunc, and the data range
    /// for an export. OK runs the exchange with the chosen one; a CSV import closes the window with
    /// DialogResult false and SelectAP set, and the main window then opens DLGCSVImport.
    /// </summary>
    public class PimSelWnd : Window
    {
        public SNSupportFunc CurrSupportFunc { get; set; }
        public UI_DataRange DefaultDataRange { get; set; }
        public AppSetting SelectAP { get; private set; }

        private readonly ListBox m_Apps = new ListBox() { Height = 220 };
        private readonly ComboBox m_Range = new ComboBox() { Margin = new Thickness(0, 8, 0, 0) };

        public PimSelWnd()
        {
            Width = 360;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            StackPanel panel = new StackPanel() { Margin = new Thickness(12) };
            panel.Children.Add(m_Apps);
            panel.Children.Add(m_Range);
            panel.Children.Add(ButtonRow("OK", OnOK));
            Content = panel;
            m_Apps.MouseDoubleClick += (s, e) => OnOK();
            Loaded += (s, e) => Fill();
        }

        /// <summary>
        /// The dialog's default button and a Cancel button, right-aligned under its content
        /// </summary>
        internal static StackPanel ButtonRow(string strDefault, Action onDefault)
        {
            Button btnDefault = new Button() { Content = strDefault, MinWidth = 80, IsDefault = true, Margin = new Thickness(0, 0, 8, 0) };
            Button btnCancel = new Button() { Content = "Cancel", MinWidth = 80, IsCancel = true };
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            buttons.Children.Add(btnDefault);
            buttons.Children.Add(btnCancel);
            btnDefault.Click += (s, e) => onDefault();
            return buttons;
        }

        private void Fill()
        {
            Title = CurrSupportFunc.ToString();
            SyncFuncSetting sfs = WSSystem.GetSystem().GetSyncSetting();
            for (int i = 0; sfs != null && i < sfs.Count; i++)
                if (sfs.GetByIdx(i).IsSupportFunc(CurrSupportFunc))
                    m_Apps.Items.Add(sfs.GetByIdx(i));
            if (m_Apps.Items.Count > 0)
                m_Apps.SelectedIndex = 0;
            foreach (UI_DataRange r in Enum.GetValues(typeof(UI_DataRange)))
                m_Range.Items.Add(r);
            m_Range.SelectedItem = DefaultDataRange;
            m_Range.Visibility = CurrSupportFunc == SNSupportFunc.SF_EXPORT ? Visibility.Visible : Visibility.Collapsed;
        }

        private async void OnOK()
        {
            SelectAP = m_Apps.SelectedItem as AppSetting;
            if (SelectAP == null)
                return;
            if (CurrSupportFunc == SNSupportFunc.SF_IMPORT && SelectAP.AppID == APPID.CSV)
            {
                DialogResult = false;
                return;
            }
            SyncWindow wnd = SyncWindowOf(SelectAP.AppID);
            if (wnd != null)
            {
                wnd.Func = CurrSupportFunc;
                if (CurrSupportFunc == SNSupportFunc.SF_EXPORT)
                    wnd.ExportCards = RangeCards();
                wnd.Owner = Owner;
                Hide();
                wnd.ShowDialog();
                DialogResult = true;
                return;
            }
            try
            {
                string strMsg = CurrSupportFunc == SNSupportFunc.SF_EXPORT ? Export() : SelectAP.AppID == APPID.WCF ? await ImportWcf() : Import();
                if (strMsg != null)
                    MessageBox.Show(this, strMsg, Title);
            }
            catch (Exception e)
            {
                WSSystem.GetSystem().WriteLog("WSBSync", LOG_LEVEL.ERROR, "PimSelWnd " + SelectAP.AppID + ": " + e.Message);
                MessageBox.Show(this, e.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            DialogResult = true;
        }

        /// <summary>The window of an application that a sync host back end serves, null for the file-based ones.</summary>
        private static SyncWindow SyncWindowOf(APPID app)
        {
            switch (app)
            {
                case APPID.Google: return new SyncProcDlg(false);
                case APPID.Outlook: return new WAOutlookSync();
                case APPID.ACT: return new WAActSync();
                case APPID.LotusNote: return new WALotusNoteSync();
                case APPID.SaleForce: return new SalesforceSyncer();
                case APPID.SaleForceLead: return new SalesforceSyncer(WSSystem.GetSystem().GetSyncSetting().SaleForceLeadSetting);
            }
            return null;
        }

        /// <summary>The cards of the chosen data range.</summary>
        private List<WSCard> RangeCards()
        {
            WSSystem sys = WSSystem.GetSystem();
            WSDataPackage pkg = sys.GetGlobalObj().CardCollection;
            List<WSCard> vCard = new List<WSCard>();
            switch ((UI_DataRange)m_Range.SelectedItem)
            {
                case UI_DataRange.UIDR_Selected:
                    return pkg.GetSelectCards(true);
                case UI_DataRange.UIDR_InView:
                case UI_DataRange.UIDR_InCategory:
                    pkg.GetCollectionCards(ref vCard);
                    return vCard;
            }
            DBLayer db = sys.GetDB();
            db.InitialQueryCondiction();
            db.SetQueryLabelID(pkg.GetCurrentLabel());
            db.GetCard(sys.GetCurrProject().DBID, db.CompleteQueryCondiction(null, true), out vCard);
            db.InitialQueryCondiction();
            return vCard;
        }

        private string Export()
        {
            List<WSCard> vCard = RangeCards();
            DataExchange de = new DataExchange(SelectAP);
            string[] vPath = de.IsFileTarget ? AskFile(true, de.FileFilter + (SelectAP.AppID == APPID.VCard ? "|vCard + images (*.zip)|*.zip" : "")) : new string[] { null };
            if (vPath == null)
                return null;
            if (SelectAP.AppID == APPID.VCard && vPath[0].EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                CardToZIPFileDlg dlg = new CardToZIPFileDlg(vCard, false) { Owner = this, Finish = z => System.IO.File.Copy(z, vPath[0], true) };
                dlg.ShowDialog();
                return null;
            }
            return string.Format("{0} cards exported.", de.Export(vCard, vPath[0]));
        }

        private string Import()
        {
            DataExchange de = new DataExchange(SelectAP);
            string[] vPath = de.IsFileTarget ? AskFile(false, de.FileFilter) : new string[] { null };
            if (vPath == null)
                return null;
            return string.Format("{0} cards imported.", vPath.Sum(p => de.Import(p)));
        }

        /// <summary>Follows the old-format import to its end, asking for the key of an encrypted file; the message of its result.</summary>
        private async Task<string> ImportWcf()
        {
            DataExchange de = new DataExchange(SelectAP);
            string[] vPath = AskFile(false, de.FileFilter);
            if (vPath == null)
                return null;
            IsEnabled = false;
            try
            {
                string strKey = null;
                int nAdded;
                while ((nAdded = await de.ImportWcfAsync(vPath[0], strKey)) < 0)
                {
                    OpenDBPassword dlg = new OpenDBPassword(strKey == null) { Owner = this };
                    if (dlg.ShowDialog() != true)
                        return null;
                    strKey = dlg.Password;
                }
                return string.Format("{0} cards imported.", nAdded);
            }
            finally
            {
                IsEnabled = true;
            }
        }

        private string[] AskFile(bool bSave, string strFilter)
        {
            FileDialog dlg = bSave ? new SaveFileDialog() : new OpenFileDialog() { Multiselect = SelectAP.AppID == APPID.Image };
            dlg.Filter = strFilter;
            return dlg.ShowDialog(this) == true ? dlg.FileNames : null;
        }
    }
}
