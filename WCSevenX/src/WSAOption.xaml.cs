/*
 * A settings dialog that builds a fixed set of option pages, lists them on the left and shows the
 * selected page's UI on the right. Each page is an option object whose OptionUI is stacked in
 * spOpClient, and a selection change collapses all but the chosen one. The system's option-modify
 * event marks the matching pages as modified and enables Apply. OK and Apply pass only modified
 * pages to OnOK or OnApply and then clear every flag. Closing stores the selected page's ID in
 * SelectID for the caller.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


using WSBGlobal;
using WSAUtilityUI;
using WSBSystem;
using MiriVio;
using WSBSync;
using WSAScanWzd;

using Microsoft.Win32;
using Microsoft.Practices.Prism.Commands;
using System.Reflection;
using WSAImageView;

namespace WCSevenX
{
	/// <summary>
	/// Interaction logic for WSAOption.xaml
	/// </summary>
	public partial class WSAOption : Window
	{
        /// <summary>
        /// Page ID to preselect, matched against each page's UFuncID after all pages have been
        /// added.
        /// </summary>
        OptionID m_DefaultOption;

        public OptionID SelectID { set; get; }

        public MLG_MAINDLG Text
        {
            get
            {
                return m_Mlg;
            }
        }

        public String GetString(MLG_MAINDLG.strID sID)
        {
            if (WSSystem.GetSystem() != null)
            {
                return WSSystem.GetSystem().GetUIString("MAINDLG.MLG", (Int32)sID);
            }
            else
            {
                return "";
            }
        }

        MLG_MAINDLG m_Mlg = new MLG_MAINDLG();

        public WSAOption(OptionID nDefaultID, object lParam)
		{
            m_DefaultOption = nDefaultID;

			this.InitializeComponent();

            WGeneralOption optionGeneral = new WGeneralOption(lParam);
			optionGeneral.ParentWnd = this;
			lbOpList.Items.Add(optionGeneral);
            // Each page starts unmodified, so OK and Apply skip it until an option-modify event
            // names it.
            optionGeneral.IsModify = false;
			spOpClient.Children.Add(optionGeneral.OptionUI);

            // Products that support scanning get the scan page; other products get the recognition
            // page in the same place.
            if (WSystem.GetProduct().IsSupportScan)
            {
                XOptionScan optionScan = new XOptionScan(lParam);
                optionScan.ParentWnd = this;
                lbOpList.Items.Add(optionScan);
                optionScan.IsModify = false;
                spOpClient.Children.Add(optionScan.OptionUI);
                // The scan page carries the recognition ID and answers the scan ID as well.
                if (m_DefaultOption == OptionID.OPID_SCAN)
                    m_DefaultOption = OptionID.OPID_RECOG;
            }
            else
            {
                WSRecogOption optionRecog = new WSRecogOption(lParam);
                optionRecog.ParentWnd = this;
                optionRecog.IsModify = false;
                lbOpList.Items.Add(optionRecog);
                spOpClient.Children.Add(optionRecog.OptionUI);
            }


            XOptionSync optionsync = new XOptionSync(lParam);
            optionsync.ParentWnd = this;
            lbOpList.Items.Add(optionsync);
            optionsync.IsModify = false;
            spOpClient.Children.Add(optionsync.OptionUI);

            WSFieldOption optionField = new WSFieldOption(lParam);
            optionField.ParentWnd = this;
            optionField.IsModify = false;
            lbOpList.Items.Add(optionField);
            spOpClient.Children.Add(optionField.OptionUI);


            WUserDefineOption optionUserDeifine = new WUserDefineOption(lParam);
            optionUserDeifine.ParentWnd = this;
            optionUserDeifine.IsModify = false;
            lbOpList.Items.Add(optionUserDeifine);
            spOpClient.Children.Add(optionUserDeifine.OptionUI);


            WOnlineUpdateOption optionOnlineUpdate = new WOnlineUpdateOption(lParam);
            optionOnlineUpdate.ParentWnd = this;
            optionOnlineUpdate.IsModify = false;
            lbOpList.Items.Add(optionOnlineUpdate);
            spOpClient.Children.Add(optionOnlineUpdate.OptionUI);

			WSystem.GetEvent().OnOptionModify += new WSBSystem.WSEvent.EventOptionModify(OnOptionModify);
			// Apply starts disabled and is enabled only by a modification or a reset to defaults.
			SetApplyEnable(false);

			foreach (WSOption tmpOP in lbOpList.Items)
			{
                if (tmpOP.UFuncID == m_DefaultOption)
				{
                    // If several pages share the default ID, the last one stays selected.
                    tmpOP.lParam = lParam;
					lbOpList.SelectedItem = tmpOP;
				}
			}



			// Falls back to the first page when no page matches the requested ID.
			if (lbOpList.SelectedItem == null && lbOpList.Items.Count > 0)
				lbOpList.SelectedIndex = 0;
		}

		private void OnOptionModify(object sender, OptionModifyEventArgs e)
		{
			foreach (WSOption tmpOP in lbOpList.Items)
			{
                if (tmpOP.UFuncID == e.OptID)
					tmpOP.IsModify = true;
			}

			// Apply is enabled even when the event names no listed page.
			SetApplyEnable(true);
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			foreach (WSOption tmpOP in lbOpList.Items)
			{
				if (tmpOP.IsModify)
				{
					tmpOP.OnOK();
				}

				tmpOP.IsModify = false;
			}

			SetApplyEnable(false);
			Close();
		}

		void SetApplyEnable(bool bEnable)
		{
			btnApply.IsEnabled = bEnable;
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void btnDefault_Click(object sender, RoutedEventArgs e)
		{
			foreach (WSOption tmpOP in lbOpList.Items)
			{
				// Only the selected page is reset. OK and Apply still act only on pages whose
				// IsModify is set.
				if (tmpOP == lbOpList.SelectedItem)
					tmpOP.OnDefault();
			}

			SetApplyEnable(true);
		}

		private void btnAppy_Click(object sender, RoutedEventArgs e)
		{
			foreach (WSOption tmpOP in lbOpList.Items)
			{
				if (tmpOP.IsModify)
				{
					tmpOP.OnApply();
				}

				// Flags are cleared on every page, whether or not it was applied.
				tmpOP.IsModify = false;
			}

			SetApplyEnable(false);
		}

		WSSystem WSystem
		{
			get
			{
				return WSSystem.GetSystem();
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Registers this window as the global TempWindow when both the system and its global
			// object exist.
			if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetGlobalObj() != null)
				WSSystem.GetSystem().GetGlobalObj().TempWindow = this;

            // While a sync is running, the whole window stays disabled until the sync-done event
            // enables it again.
            if (WSSystem.GetSystem().GetGlobalObj().IsGoogleSyncing)
            {
                this.IsEnabled = false;
                WSSystem.GetSystem().GetEvent().OnGoogleSyncDone += new EventHandler(WSAOption_OnGoogleSyncDone);
            }
            else
            {
                this.IsEnabled = true;
            }
		}

        void WSAOption_OnGoogleSyncDone(object sender, EventArgs e)
        {
            this.IsEnabled = true;
        }

		private void lbOpList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			foreach (WSOption tmpOP in ((ListBox)sender).Items)
			{
				// All pages share spOpClient; Collapsed removes the hidden ones from layout, so
				// the visible page takes the space.
				if (tmpOP == ((ListBox)sender).SelectedItem)
					tmpOP.OptionUI.Visibility = Visibility.Visible;
				else
					tmpOP.OptionUI.Visibility = Visibility.Collapsed;
			}
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// SelectID keeps its previous value when nothing is selected.
			if (lbOpList.SelectedItem != null)
                SelectID = ((WSOption)lbOpList.SelectedItem).UFuncID;

			WSystem.GetEvent().OnOptionModify -= new WSBSystem.WSEvent.EventOptionModify(OnOptionModify);
			WSSystem.GetSystem().GetEvent().OnGoogleSyncDone -= new EventHandler(WSAOption_OnGoogleSyncDone);
		}
	}

}
