/*
 * Marks the selected cards as edited (read) or not edited (unread), with a progress bar while the
 * cards are written. The caller updates the category counts afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using MiriVio;
using WSBSystem;

namespace WSAUtilityUI
{
    public partial class MakeReadDlg : Window
    {
        public enum MKFUNC
        {
            MakeRead,
            MakeUnRead
        }

        public MKFUNC Func { get; set; }

        private List<WSCard> m_vCard;
        private BackgroundWorker m_Worker = new BackgroundWorker();

        public MakeReadDlg()
        {
            InitializeComponent();
            m_Worker.WorkerReportsProgress = true;
            m_Worker.DoWork += Worker_DoWork;
            m_Worker.ProgressChanged += (s, e) => theProgress.Value = e.ProgressPercentage;
            m_Worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            m_vCard = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards(false);
            StepLabel.Content = m_vCard.Count.ToString();
            m_Worker.RunWorkerAsync(Func == MKFUNC.MakeRead ? CARD_STATUS.CC_READ : CARD_STATUS.CC_UNREAD);
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            CARD_STATUS status = (CARD_STATUS)e.Argument;
            for (int i = 0; i < m_vCard.Count; i++)
            {
                m_vCard[i].CardStauts = status;
                WSSystem.GetSystem().ModifyCard(m_vCard[i], false, false);
                m_Worker.ReportProgress((i + 1) * 100 / m_vCard.Count);
            }
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            foreach (WSCard card in m_vCard)
                WSSystem.GetSystem().GetEvent().NotifyCardModify(this, card);
            Close();
        }
    }
}
