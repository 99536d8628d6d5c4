/*
 * Turns user actions into command notifications, describes a saved project entry, builds a
 * plain-text diagnostic report and loads cards under a category tree in the background. WSCommand
 * forwards every action to the event object of the WSSystem singleton through NotifyCommand,
 * tagged with a CMDID and up to two loosely typed arguments, so the actual work happens in
 * whatever handlers listen there. WSSystemInfo assembles its report from product paths, runtime OS
 * data, a CPU name and memory counters. TreeCardQuery walks a category and its subcategories on an
 * XBackgroundWorkerEX and reports progress and each batch of cards through its two events, which
 * carry ProgressEventArgs and CardGetEventArgs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiriVio;
using WSBGlobal;
using WSBUtility;
using WCSQLDB;
using System.Windows.Controls;

namespace WSBSystem
{
   /************* Dispatchable Command ******************/

  
    
    
    public class WSCommand{


        /// <summary>
        /// Raises CMPrintOut with no arguments.
        /// </summary>
        public void RunPrintOut(){
            DocumentViewer dv = new DocumentViewer();
            
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMPrintOut,null,null);
        }

        public void RunPreviewZoomIn(){
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMPreviewZoomIn,null,null);
        }

        public void RunPreviewZoomOut(){
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMPreviewZoomOut,null,null);
        }


        /// <summary>
        /// The search-history hook runs before the switch notification, and only when search status
        /// is on, the target is VM_DETAIL and a current card exists; any other combination just
        /// forwards vm and eCmd under CMSWitchView.
        /// </summary>
        public void RunSwitchViewMode(ViewMode vm, EditCmd eCmd)
        {
            if (WSSystem.GetSystem().IsSearchStatus)
            {
                if (vm == ViewMode.VM_DETAIL)
                {
                    if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCard() != null)
                    {
                        WSSystem.GetSystem().GetEvent().NotifySearchHistoryInsert(); 
                    }
                }
            }

    
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMSWitchView, vm, eCmd);
        }

        public void RunBackMainView(){
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMBackMainView,null,null);
        }

        /// <summary>
        /// Announces the collection's current card as the selected card, passing the caller's
        /// sender through rather than this command object.
        /// </summary>
        public void RunLoopCollectCard(Object sender, bool bNext)
        {
         

            WSSystem.GetSystem().GetEvent().NotifyCardSelectedChange(sender, WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCard());
        }

        public void RunMergeCard(){
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMMergeCard, null,null);
        }


        public void RunSeparateCard(){
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMSeparateCard, null,null);
        }

        /// <summary>
        /// Packs the action and phone ID into a SkypeActionParam that handlers receive by
        /// reference, then copies bFix and strPhoneFix back out of it into the caller's ref
        /// arguments, so whatever a handler stored there becomes the result.
        /// </summary>
        public void RunSkype(SkypeAction sa, ref string strID, ref bool bFix)
        {
           SkypeActionParam param = new SkypeActionParam();

           param.act = sa;
           param.strPhoneID = strID;
    
           WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMSkypeAction, param, strID);
           bFix = param.bFix;
           strID = param.strPhoneFix;
        }

        public void RunRoutePlan(RoutePlanType rpt)
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMRoutePlan, rpt,null);
        }

        public void RunSendmail(SendMailType smt, UI_DataRange range)
        {
           WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMSendMail, smt, range);
        }

        public void RunOpenWeb(){
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMOpenWeb,null,null);
        }

        public void RunSkype()
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMSkype, null, null);
        }

        public void RunOpenGoogleAddress(){
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMOpenGoogleAddress,null,null);
        }

        /// <summary>
        /// The caller's sender is forwarded instead of this, so handlers see the original source of
        /// the scan request.
        /// </summary>
        public void RunScanWizard(Object sender, ScanFuncType sft)
        {
         
            WSSystem.GetSystem().GetEvent().NotifyCommand(sender, CMDID.CMScanWizard, sft, null);
        }

        public void RunHideScanLogo()
        {
        
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMHideScanLogo, null,null);
        }

        /// <summary>
        /// The app ID goes as the first argument and bShowUI, true unless the caller passes false,
        /// as the second.
        /// </summary>
        public void RunSyncApp(APPID app, bool bShowUI=true)
        {
           
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMRunSync, app, bShowUI);
        }

        public void RunShowHintinStatusBar(String strMsg){
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMShowHint, strMsg, null);
        }

        public void RunMakeUnEdit()
        {
                WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMMakeUnEdit, null, null);
        }

        public void RunMakeEdit()
        {
                WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMMakeEdit, null, null);
        }



        public void RunExportCard(UI_DataRange DataRange)
        {

            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMExportCard, DataRange, null);
        }

        public void RunDeleteCard()
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMDeleteCard, null, null);
        }


        public void RunPasteCard()
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMPasteCard, null, null);


        }
        public void RunRestoreCard()
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMRestoreCard, null, null);
        }

        /// <summary>
        /// lParam travels untouched as the second argument and is null when omitted.
        /// </summary>
        public void RunDisplayOption(OptionID optID, Object lParam = null)
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMDDisplayOpt, optID, lParam);
        }


        public void RunSetCategory()
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMSetCategory, null, null);
        }



        public void RunChangeLabel()
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMChangeLabel, null, null);
        }
    
        /// <summary>
        /// The bClose flag is passed as the first argument of CMPrjoectOperate.
        /// </summary>
        public void RunCommandProjectOperate( Boolean bClose)
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMPrjoectOperate, bClose, null);
        }

        public bool RunGoogleSetting()
        {
            bool nRet = true;
   
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMGoogleSetting, null, null);

            return nRet;
        }

        public void RunCheckDeviceRegist()
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMCheckProject, null, null);
        }

        public void RunSearchSocialNetwork(SN_TYPE snType)
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMSearchSocialNetwork, snType, null);

        }

        public void RunCheckDBFormat()
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMCheckDBFormat, null, null);
        }


        public void RunUpdateSyncinStatusbar(XBSyncStatus xss, String strMsg)
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMUpdateSyncStatus, xss, strMsg);
        
        }

        public void RunCheckGoogleSyncEnable()
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMCheckGoogleSyncEnable, null, null);

        }


        public void RunEnableCompareResult(bool bEnable)
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CMEnableCompareResult, bEnable, null);
        }

        public void RunGoogleSyncWork(GoogleSyncWork gsw)
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CM_GoogleSyncWork, gsw, null);

        }


        public void RunShowActionPanel(bool bShow)
        {
            WSSystem.GetSystem().GetEvent().NotifyCommand(this, CMDID.CM_ShowActionPanel, bShow, null);
        }
    }

    /// <summary>
    /// Holds a named project location; equality uses the path alone.
    /// </summary>
    public class ProjectReg
    {
       public string Name {get;set;}
       public string Path {get;set;}
                  
                     
       /// <summary>
       /// Valid only when both Name and Path are non-empty; a null or "" in either fails.
       /// </summary>
       public bool IsValidate(){
           if (String.IsNullOrEmpty(this.Name) || String.IsNullOrEmpty(this.Path))
               return false;
          return true;
      }

      /// <summary>
      /// A null argument never matches. Otherwise paths are compared after lower-casing, so
      /// "C:\Data" equals "c:\data", Name is ignored, and two entries whose Path is null count as
      /// equal.
      /// </summary>
      public bool IsEqual(ProjectReg aobj){
  
          if (aobj == null)
              return false;
          return this.Path?.ToLower() == aobj?.Path?.ToLower();
      }


    }

    /// <summary>
    /// Each section getter reads the WSSystem singleton afresh, so the report reflects the product
    /// and project state at the moment it is built.
    /// </summary>
    public class WSSystemInfo
    {
        private WSSystem GetSystem(){
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// Any exception raised while reading the CPU name yields an empty string, so the report
        /// section is left blank instead of failing.
        /// </summary>
        public String GetCPUInfo(){
            try
            {
                CpuClr.CpuId oId = new CpuClr.CpuId();
                String strInfo = oId.GetName();
                return strInfo;
            }
            catch (Exception) { }
   
            return String.Empty;
        }

        private String GetFileFolder(){
            return GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_MAIN);
        }

        /// <summary>
        /// Joins product name, version text and kernel text with single spaces.
        /// </summary>
        public String GetVersionInfo(){
            return GetSystem().GetProduct().ProductName + " " +  GetSystem().GetProduct().VersionText +  " " +  GetSystem().GetProduct().KernelText;
           
        }

        public String GetUserLogInfo()
        {
            return GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_LOG);

        }

        /// <summary>
        /// Total and free physical memory come in bytes and are shifted to megabytes; the process
        /// counters come in bytes and are reported in kilobytes.
        /// </summary>
        public String GetMemoryinfo(){
            Microsoft.VisualBasic.Devices.ComputerInfo oComInfo = new Microsoft.VisualBasic.Devices.ComputerInfo();
             UInt64 nTotalMem = oComInfo.TotalPhysicalMemory;
            UInt64 nFreeMem = oComInfo.AvailablePhysicalMemory;

             // Dividing by 1024 * 1024 turns bytes into whole megabytes, for example 8589934592
             // becomes 8192, with any remainder dropped.
             nTotalMem /= (1024 * 1024) ;
             nFreeMem/= (1024 * 1024);
             
   
            System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess();
            // Integer division by 1024 gives kilobytes, so a working set of 52428800 bytes is
            // reported as 51200.
            long  nPagedMemory = process.PagedMemorySize64/ 1024;
            long nWorkMemory = process.WorkingSet64 / 1024;

            String strInfo = String.Format("PagedMemorySize = {0} KBytes\r\nWorkingSet = {1} KBytes\r\nAvailable Memory = {2} MBytes",
                                            nPagedMemory, nWorkMemory,    nFreeMem) ;

            return strInfo;
        }



        /// <summary>
        /// The Work Path section appears only when a current project exists, because GetWorkPath
        /// reads its path from that project and would dereference null otherwise.
        /// </summary>
        public String GetSystemInfoPart1(){

            if (GetSystem().GetCurrProject() != null)
            {
                return    "[Software Version]\r\n" + GetVersionInfo() + "\r\n\r\n" +
                          "[Work Path]\r\n" + GetWorkPath()    + "\r\n\r\n" +
                          "[File Folder]\r\n" + GetFileFolder() + "\r\n\r\n" +
                          "[User Log Folder]\r\n" + GetUserLogInfo() + "\r\n\r\n" +
                          "[OS Info]\r\n" + GetOSInfo();
            }
            else
                return    "[Software Version]\r\n" + GetVersionInfo() + "\r\n\r\n" +
                          "[File Folder]\r\n" + GetFileFolder() + "\r\n\r\n" +
                          "[User Log Folder]\r\n" + GetUserLogInfo() + "\r\n\r\n" +
                          "[OS Info]\r\n" + GetOSInfo();

        }

        /// <summary>
        /// Starts with blank lines so it follows the OS section of part 1 directly when the two are
        /// concatenated.
        /// </summary>
        public String GetSystemInfoPart2()
        {
            return "\r\n\r\n[CPU Info]\r\n" + GetCPUInfo() + "\r\n\r\n[Memory Info]\r\n" + GetMemoryinfo() ;
        }

        /// <summary>
        /// Part 1 must come first; part 2 begins with its own separator.
        /// </summary>
        public String GetSystemInfo()
        {
            return GetSystemInfoPart1() + GetSystemInfoPart2();
        }

        /// <summary>
        /// Produces a single comma-separated line of OS description, process architecture and
        /// runtime description.
        /// </summary>
        public String GetOSInfo()
        {
            String strInfo = System.Runtime.InteropServices.RuntimeInformation.OSDescription;
            strInfo += ", " + System.Runtime.InteropServices.RuntimeInformation.OSArchitecture.ToString();
            strInfo += ", " + System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription;
            return strInfo;
        }
        /// <summary>
        /// Callers must ensure GetCurrProject() is non-null, as GetSystemInfoPart1 does.
        /// </summary>
        private String GetWorkPath()
        {

            return GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_MAIN_PATH);
        }
    }




    /// <summary>
    /// StartCardUnderTree fills m_Cate and m_CurrLabelID, then starts the worker whose DoWork reads
    /// them, so a query runs only after a successful start.
    /// </summary>
    public class TreeCardQuery
    {

        XBackgroundWorkerEX bkWork;
        List<Category> m_Cate = null;
        WCLabelID m_CurrLabelID;

        /// <summary>
        /// Receives one report before the loop, one after each category, and a final bDone report
        /// when the worker completes.
        /// </summary>
        public event EventProgress OnProgress;
        public event EventCardGet OnCardget;

        public delegate void EventProgress(object sender, ProgressEventArgs e);
        public delegate void EventCardGet(object sender, CardGetEventArgs e);


        public  WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// Returns false when no tree comes back for the current project's DB and this label, or
        /// when the tree has no subcategory list for strCateID; otherwise it starts the worker and
        /// returns true without waiting.
        /// </summary>
        public bool StartCardUnderTree(String strCateID, WCLabelID labID)
        {
            WCTreeView aTreeView = null;
            m_CurrLabelID = labID;
            GetSystem().GetDB().GetDBTree(GetSystem().GetCurrProject().DBID, (int) labID, out aTreeView);
            if (aTreeView != null)
            {
                m_Cate = aTreeView.GetSubCategory(strCateID);
                if (m_Cate != null)
                {
                    // A bare Category carrying only strCateID goes in at index 0 so the starting
                    // category's own cards are fetched first, ahead of its subcategories.
                    Category aCate = new Category(null, null);
                    aCate.CategoryID = strCateID;
                    m_Cate.Insert(0, aCate);
                }
                else
                {
                    return false;
                }

                bkWork = new XBackgroundWorkerEX();
                bkWork.DoWork += new System.ComponentModel.DoWorkEventHandler(bkWork_DoWork);
                bkWork.WorkerReportsProgress = true;
                bkWork.WorkerSupportsCancellation = true;
                bkWork.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bkWork_RunWorkerCompleted);
                bkWork.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bkWork_ProgressChanged);
                // From here the work runs asynchronously, and results arrive only through
                // OnProgress and OnCardget.
                bkWork.RunWorkerAsync();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reports whose UserState is not a ProgressEventArgs are dropped rather than forwarded.
        /// </summary>
        void bkWork_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {

            if (this.OnProgress != null)
            {
                ProgressEventArgs aArgs = e.UserState as ProgressEventArgs;
                if (aArgs != null)
                    OnProgress(sender, aArgs);
            }
        }

        /// <summary>
        /// Completion is signalled with bDone true and zero counts whether the work finished,
        /// failed or was cancelled, since e is not inspected.
        /// </summary>
        void bkWork_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (this.OnProgress != null)
            {
                ProgressEventArgs param = new ProgressEventArgs();
                param.bDone = true;
                param.nCurr = 0;
                param.nTotal = 0;
                OnProgress(sender, param);
            }
        }

        /// <summary>
        /// With a start category that has three subcategories, m_Cate holds four entries and
        /// progress goes 0/4, 1/4, 2/4, 3/4, 4/4, followed by the done report.
        /// </summary>
        void bkWork_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            XBackgroundWorkerEX worker = sender as XBackgroundWorkerEX;
            NotifyProgress(worker, false, 0, m_Cate.Count);

            int nCurr = 0;
            foreach (Category ca in m_Cate)
            {
                // The query is rebuilt from scratch for each category in a fixed order: reset, set
                // the label, add the category-ID equality, complete; skipping the reset would
                // carry the previous category's condition into this one.
                GetSystem().GetDB().InitialQueryCondiction();
                GetSystem().GetDB().SetQueryLabelID(m_CurrLabelID);
                QueryCondiction qc1 = GetSystem().GetDB().SetQueryCondiction(WCFieldCateID.CategoryID, ca.CategoryID, Compare_Condiction.EQUAL);
                QueryCondiction qc = GetSystem().GetDB().CompleteQueryCondiction(qc1, false);

                String strAll = WCSpecCategory.ToSpecString(WCSpecCategory.GetRoot(m_CurrLabelID));

                List<WSCard> lCard = null;

                // Each category's cards are raised as their own batch, so a listener gets one
                // OnCardget per entry in m_Cate.
                GetSystem().GetDB().GetCard(GetSystem().GetCurrProject().DBID, qc, out lCard);
                NotifyCardGet(this, lCard);

                nCurr++;
                NotifyProgress(worker, false, nCurr, m_Cate.Count);
            }

        }

        ProgressEventArgs m_aArgs = null;
        /// <summary>
        /// The sender must be the running XBackgroundWorkerEX, because progress goes through its
        /// ReportProgress with the new args as UserState, which bkWork_ProgressChanged then
        /// unwraps.
        /// </summary>
        public void NotifyProgress(object sender, bool bDone, int nCurrent, int nTotal)
        {
            XBackgroundWorkerEX worker = sender as XBackgroundWorkerEX;

            ProgressEventArgs aArgs = new ProgressEventArgs();
            aArgs.bDone = bDone;
            aArgs.nCurr = nCurrent;
            aArgs.nTotal = nTotal;
            m_aArgs = aArgs;
            worker.ReportProgress(nCurrent, aArgs);
        }

        /// <summary>
        /// Nothing is raised when no handler is attached; otherwise the list is passed exactly as
        /// the DB returned it.
        /// </summary>
        public void NotifyCardGet(object sender, List<WSCard> lCard)
        {
            if (this.OnCardget != null)
            {
                CardGetEventArgs param = new CardGetEventArgs();
                param.lCard = lCard;
                OnCardget(sender, param);
            }
        }
    }




    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// True only in the final report raised after the worker completes.
        /// </summary>
        public bool bDone;

        /// <summary>
        /// Number of categories finished so far, starting at 0.
        /// </summary>
        public int nCurr;

        /// <summary>
        /// Count of categories to process, including the starting category itself; it is 0 in the
        /// final done report.
        /// </summary>
        public int nTotal;

    }

    /// <summary>
    /// Carries one category's cards from the background query to OnCardget listeners.
    /// </summary>
    public class CardGetEventArgs : EventArgs
    {
        public List<WSCard> lCard;

    }

}
