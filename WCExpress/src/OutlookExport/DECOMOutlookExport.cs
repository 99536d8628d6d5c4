/*
 * Creates a contact through WSAOutlookImp for each card in a list that the constructor fills with
 * the system's recognized card, running the loop on an XBackgroundWorkerEX via RunWorkerAsync. The
 * constructor must run first: it sets up m_olImp, and its Init call fills the three public OL
 * fields by reference. StartExport wires the worker's handlers, DoWork counts failed cards in
 * m_nFailcount, and the completion handler clears IsWorking and raises OnFinish, after which
 * FailCount holds the final tally.
 */
using System;
using System.Collections.Generic;
using WMSystem;
using MiriVio;
using System.ComponentModel;
using WCExpress;
using WSBSyncAPP;

namespace OutlookExport
{
    public class DECOMOutlookExport
    {
        XBackgroundWorkerEX bkWorkExport;
        bool IsWorking;
        List<WSCard> m_GetCard = new List<WSCard>();

        public string OLEntryID;
        public string OLStoreID;
        public string OLFolderName;
        System.Globalization.CultureInfo mOldCultureInfo;
        /// <summary>
        /// Reset to 0 in DoWork only when there are cards. It goes up once for each card whose
        /// entry could not be created or filled, and once more if DoWork throws.
        /// </summary>
        int m_nFailcount;


        WSAOutlookImp m_olImp;

        public DECOMOutlookExport()
        {
            DebugWriter.WriteLog("[OutlookExport]DECOMOutlookExport()...");
            WSCard rCard = this.GetSystem().RecogedCard;//同辨識下來的結果，但有可能它沒有經過DB
            m_GetCard.Add(rCard);

            if (m_olImp == null)
            {
                m_olImp = new WSAOutlookImp();
            }

            //變更參數為傳址
            m_olImp.Init(ref OLStoreID, ref OLEntryID, ref OLFolderName, true);
            DebugWriter.WriteLog("[OutlookExport]DECOMOutlookExport()...done");
        }

        #region 系統
        WSystem GetSystem()
        {
            return (WSystem.GetSystem());
        }
        #endregion

        public event EventHandler OnFinish;

        /// <summary>The cards that were not added, read when OnFinish is raised.</summary>
        public int FailCount { get { return m_nFailcount; } }

        public void StartExport()
        {
            DebugWriter.WriteLog("[OutlookExport]StartExport()...");
            // DoWork overwrites this capture with the worker thread's own culture, and that later
            // value is the one that gets restored.
            this.mOldCultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
            IsWorking = true;
            bkWorkExport = new XBackgroundWorkerEX();
            bkWorkExport.WorkerReportsProgress = true;
            bkWorkExport.WorkerSupportsCancellation = true;
            bkWorkExport.DoWork += new DoWorkEventHandler(this.bkWorkExportDoWork);
            bkWorkExport.ProgressChanged += new ProgressChangedEventHandler(this.bkWorkExportProgressChange);
            bkWorkExport.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bkWorkExportCompleted);
            bkWorkExport.RunWorkerAsync(this);
            DebugWriter.WriteLog("[OutlookExport]StartExport()...done");
        }

        private void bkWorkExportDoWork(object sender, DoWorkEventArgs e)
        {
            DebugWriter.WriteLog("[OutlookExport]bkWorkExportDoWork()...");

            //解阿拉伯語系的問題
            this.mOldCultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
            // This is a substring match on the culture name, so "ar" and "ar-SA" both switch the
            // worker thread to en-US until the culture is restored below.
            if (mOldCultureInfo.ToString().Contains("ar"))
            {
                System.Globalization.CultureInfo englishInfo = new System.Globalization.CultureInfo("en-us");
                System.Threading.Thread.CurrentThread.CurrentCulture = englishInfo;
            }


            XBackgroundWorkerEX worker = sender as XBackgroundWorkerEX;
            if (m_GetCard.Count != 0)
            {
                m_nFailcount = 0;

                // The progress percentage carries an enumProgressChanged stage code, not a
                // percent. The user state is the card count here and the current card for
                // PCS_ONEPROCCESSED.
                worker.ReportProgress((int)enumProgressChanged.PCS_PREPARE, m_GetCard.Count);
                for (int i = 0; i < m_GetCard.Count; i++)
                {
                    // Cancellation is checked before each card, so the card in progress always
                    // finishes. The culture is restored here because this return skips the restore
                    // at the end.
                    if (worker.CancellationPending)
                    {
                        worker.ReportProgress((int)enumProgressChanged.PCS_CANCEL, 0);
                        e.Cancel = true;

                        System.Threading.Thread.CurrentThread.CurrentCulture = this.mOldCultureInfo;
                        if (System.Threading.Thread.CurrentThread.CurrentCulture != this.mOldCultureInfo)
                        {
                            System.Threading.Thread.CurrentThread.CurrentCulture = this.mOldCultureInfo;
                        }

                        return;
                    }

                    //高速化Retail版
                    string strOLEntryID = null;
                    if (!m_olImp.CreateContact(out strOLEntryID))
                    {
                        m_nFailcount++;
                        worker.ReportProgress((int)enumProgressChanged.PCS_ONEPROCCESSED, m_GetCard[i]);
                        worker.CheckPause();
                        continue;
                    }


                    DateTime dtLastModifyTime = new DateTime();
                    bool bExpAll = true;
                    // If filling the new entry fails, the entry created just above is deleted so
                    // no empty contact is left, and the card counts as failed; a failed create has
                    // nothing to delete. For example, one card whose fill fails ends with
                    // FailCount 1 and no new entry.
                    if (!m_olImp.SetContactByCard(strOLEntryID, m_GetCard[i],
                                                    ref dtLastModifyTime, bExpAll))
                    {
                        m_olImp.DeleteContact(strOLEntryID);
                        m_nFailcount++;
                        worker.ReportProgress((int)enumProgressChanged.PCS_ONEPROCCESSED, m_GetCard[i]);
                        worker.CheckPause();
                        continue;
                    }




                    worker.ReportProgress((int)enumProgressChanged.PCS_ONEPROCCESSED, m_GetCard[i]);
                    worker.CheckPause();

                }
            }

            //加入語系
            if (System.Threading.Thread.CurrentThread.CurrentCulture != this.mOldCultureInfo)
            {
                // CultureInfo has no == overload, so this compares references and assigns only
                // when the thread's culture object was replaced, as by the Arabic switch above.
                System.Threading.Thread.CurrentThread.CurrentCulture = this.mOldCultureInfo;
            }

            DebugWriter.WriteLog("[OutlookExport]bkWorkExportDoWork()...done");
        }

        private void bkWorkExportProgressChange(object sender, ProgressChangedEventArgs e)
        {
            int percent = 0;
            percent = e.ProgressPercentage;
            switch (percent)
            {
                case (int)enumProgressChanged.PCS_PREPARE:
                    break;
                case (int)enumProgressChanged.PCS_ONEPROCCESSED:
                    WSCard aCard = (WSCard)e.UserState;
                    break;
            }


        }

        private void bkWorkExportCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            DebugWriter.WriteLog("[OutlookExport]bkWorkExportCompleted()...");
            IsWorking = false;

            // Runs after DoWork finishes, returns on cancel, or throws. An exception from DoWork
            // arrives here as e.Error rather than on the calling thread.
            if (e.Error != null)
            {
                DebugWriter.WriteLog("[OutlookExport]bkWorkExportCompleted() error: " + e.Error.ToString());
                m_nFailcount++;//the card in hand when the work stopped was not added
            }
            else if (e.Cancelled)
            {
                DebugWriter.WriteLog("[OutlookExport]bkWorkExportCompleted() cancelled");
            }

            // The completed args are passed on as plain EventArgs, so a handler can cast them back
            // to RunWorkerCompletedEventArgs to read Cancelled or Error.
            if (OnFinish != null)
            {
                OnFinish(this, e);
            }
            DebugWriter.WriteLog("[OutlookExport]bkWorkExportCompleted()...done");
        }

    }
}
