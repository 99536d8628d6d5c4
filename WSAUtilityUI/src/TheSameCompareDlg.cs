/*
 * Progress dialog that runs the duplicate-card comparison. Loaded creates the TheSameCompare
 * worker, subscribes UpdateProgressBar to its progress delegate and starts it. Percentages below
 * 100 update the bar, 100 closes the dialog, and anything higher cancels the worker. When the
 * dialog closes and the global collection holds no grouped duplicates, the user is told so, the
 * duplicate result view is closed and a warning is logged.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MiriVio;
using WSBUtility;
using WSBSystem;

namespace WSAUtilityUI
{
    /// <summary>
    /// Interaction logic for TheSameCompareDlg.xaml
    /// </summary>
    public partial class TheSameCompareDlg : Window
    {
        private WSBSystem.TheSameCompare m_Compare = null;
        private bool m_bCompareNameOnly = false;


        public TheSameCompareDlg(bool bCompareName = false)
        {
            // The mode is stored at construction so that Loaded, which builds the worker, can read
            // it.
            m_bCompareNameOnly = bCompareName;
            InitializeComponent();
            Loaded += new RoutedEventHandler(TheSameCompareDlg_Loaded);
            this.Closed += new EventHandler(TheSameCompareDlg_Closed);

        }

        private void TheSameCompareDlg_Closed(object sender, EventArgs e)
        {
            if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GroupedCards == null || WSSystem.GetSystem().GetGlobalObj().CardCollection.GroupedCards.Count == 0)
            {
                String Str = "";
                // The message differs by mode: entry 209 for name-only comparison, entry 157
                // otherwise.
                if(m_bCompareNameOnly)
                 Str = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 209);
                else
                 Str = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 157);
                WSSystem.GetSystem().ShowMessageBox(Str, MessageBoxButton.OK, GetWindow(this), MessageBoxImage.Information);
                WSSystem.GetSystem().CloseDuplicatedResult();
                WSSystem.GetSystem().WriteLog("TheSameCompareDlg", WSBUtility.LOG_LEVEL.WARNING, "TheSameCompareDlg_Closed, GroupedCards has no duplicate.");
            }
        }

        public void UpdateProgressBar(uint uPercentage)
        {
            if (uPercentage < 100)
            {
                theProgressControl.theProgress.Value = uPercentage;
                // For example, 42 sets the bar to 42 and the status to "( 42% )".
                theProgressControl.theStatus.Content = "( " + uPercentage.ToString() + "% )";
            }
            else if (uPercentage == 100)
            {
                theProgressControl.theProgress.Value = 0;
                Close();
            }
            else if (uPercentage > 100)
            {
                // m_Compare is assigned only in Loaded, so progress values above 100 expect the
                // worker to exist already.
                m_Compare.cancel();
            }
        }

        private void TheSameCompareDlg_Loaded(object sender, RoutedEventArgs e)
        {
            String sCancel = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 35);
            String sCompare = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg", 151);
            CancelBtn.Content = sCancel;

            theProgressControl.theAction.Text = sCompare;

            if (m_bCompareNameOnly)
            {
                // Name-only mode also selects the SamePhoneEmailList result bar type; the other
                // mode omits that argument.
                m_Compare = new WSBSystem.TheSameCompare(m_bCompareNameOnly, WSBSystem.DuplicateResultBarType.FindDuplicate);
            }
            else
            {
                m_Compare = new WSBSystem.TheSameCompare(m_bCompareNameOnly);
            }

            this.m_Compare.DuplicatedCompareDelegate += new TheSameCompare.theSameCompareDelegate(this.UpdateProgressBar);
            // A failed start is only logged, and the dialog is left open.
            if (!m_Compare.begin())
                WSSystem.GetSystem().WriteLog("TheSameCompareDlg", LOG_LEVEL.ERROR, "TheSameCompare GetError");

        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            m_Compare.cancel();

        }

    }
}
