/*
 * Shows a splash window that runs system initialization on a BackgroundWorker and then closes
 * itself with a dialog result for the outcome. Window_Loaded sets the logo and starts the worker.
 * DoWork hands the worker to WSSystem.Initial so initialization can report progress through it.
 * ProgressChanged runs on the UI thread: it moves the bar, and when a report carries user state 1
 * it shows the modal database-password dialog and stores the entered password on the system
 * object. RunWorkerCompleted turns the ER_InitSys result into DialogResult, and ExitProc is raised
 * on ER_IS_EXIT or when no password is entered.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.IO;
using System.Resources;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WSBGlobal;
using MiriVio;
using WSBUtility;

namespace WSBSystem
{
    /// <summary>
    /// Interaction logic for InitWindow.xaml
    /// </summary>
    public partial class InitWindow : Window
    {
        /// <summary>
        /// Parent window handle, passed unchanged to WSSystem.Initial.
        /// </summary>
        private nint m_hParentWnd = 0;
        
        //  初始化
        //  初始化時所需執行之時間
        private DateTime m_initTime;
        /// <summary>
        /// 程式關閉 (break) 用
        /// </summary>
        public bool ExitProc = false;
        //  初始化ProgressBar用
        private BackgroundWorker backgroundWorker;


        /// <summary>
        /// constructor
        /// </summary>
        public InitWindow(nint hWnd)
        {
            // Taken before InitializeComponent, so the two-second minimum splash time in DoWork
            // counts from construction, not from Loaded.
            m_initTime = DateTime.Now;
            InitializeComponent();
            m_hParentWnd = hWnd;
        }


        /// <summary>
        /// Picks the splash bitmap from the product type and the UI language. The two language
        /// codes tested get the localized file, any other value gets the _EN file, and an unknown
        /// product type leaves the image empty. Any exception, such as a missing resource, is only
        /// logged, so startup goes on without a logo.
        /// </summary>
        void LoadLogo()
        {
            try
            {
                switch (GetSystem().GetProduct().ProductType)
                {
                    case ProductType.PT_WCLINK:
                        {
                            Uri uri = null; 
                            if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_TC || GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_SC)
                            {
                                uri = new Uri("pack://application:,,,/Images/product/WCL/600x400_安裝畫面.bmp", UriKind.Absolute);
                            }
                            else
                            {
                                uri = new Uri("pack://application:,,,/Images/product/WCL/600x400_安裝畫面_EN.bmp", UriKind.Absolute);
                            }

                            if (uri != null)
                                this.tbLogo.Source = BitmapFrame.Create(uri);
                        } break;
                    case ProductType.PT_WCRETAIL:
                        {
                            Uri uri = null;
                            if (GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_TC || GetSystem().GetProduct().UILanguage == WCUI_CharSet.CHINESE_SC)
                            {
                                uri = new Uri("pack://application:,,,/Images/product/WCR/600x400_TCH.bmp", UriKind.Absolute);
                            }
                            else
                            {
                                uri = new Uri("pack://application:,,,/Images/product/WCR/600x400_EN.bmp", UriKind.Absolute);
                            }

                            if (uri != null)
                                this.tbLogo.Source = BitmapFrame.Create(uri);
                        } break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {                
                
                GetSystem().WriteLog("WMmain", LOG_LEVEL.WARNING, "AboutProductWnd CONST" + ex.Message);
            }
           
        }
        /// <summary>
        /// 取得系統
        /// </summary>
        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// 視窗載入時被觸發
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //  ProgressBar            
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);

            // Runs on the UI thread before the worker starts, because it assigns the Image source.
            LoadLogo();
            // Starting from the UI thread makes ProgressChanged and RunWorkerCompleted run on the
            // UI thread, which the password dialog and the progress bar need.
            backgroundWorker.RunWorkerAsync();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Shows a small value at once, before Initial reports anything itself.
            worker.ReportProgress(2);
            // The worker is passed by ref so Initial can report progress, including a user state 1
            // password request, through this same worker.
            ER_InitSys pInitRes = WSSystem.GetSystem().Initial(ref worker, m_hParentWnd, this);
            if (pInitRes == ER_InitSys.ER_IS_EXIT) ExitProc = true;
            // RunWorkerCompleted reads this result, and ER_IS_EXIT has also raised ExitProc.
            e.Result = pInitRes;
            WSSystem.GetSystem().LogSystemStatus();
            TimeSpan deftime = WSUtility.GetTimeDef(m_initTime, DateTime.Now);
            // Keeps the splash visible for at least two seconds. If initialization ended 500 ms
            // after construction, the worker sleeps another 1500 ms before completing.
            if (deftime.TotalMilliseconds < 2000)
            {
                Thread.Sleep(2000 - (int)deftime.TotalMilliseconds);
            }
        }

        /// <summary>
        /// 當回報進度時被觸發
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if(e.UserState != null)
            {
                // User state 1 is the request for the database password; every other report only
                // moves the bar.
                if ((int)e.UserState == 1) 
                {
                    WSSystem.GetSystem().WriteLog("startup", LOG_LEVEL.DEBUG, "backgroundWorker_ProgressChanged");
                    OpenDBPassword passwordWnd = new OpenDBPassword(true);
                    passwordWnd.Owner = this;
                    // ShowDialog blocks this handler until the dialog closes.
                    passwordWnd.ShowDialog();
                    // A non-empty password is stored and IsWaitforCheckPW is cleared. An empty one
                    // sets ExitProc instead and leaves the wait flag unchanged.
                    if (!string.IsNullOrEmpty(passwordWnd.Password))
                    {
                        WSSystem.GetSystem().InputedPassword = passwordWnd.Password;
                        WSSystem.GetSystem().IsWaitforCheckPW = false;
                        WSSystem.GetSystem().WriteLog("startup", LOG_LEVEL.DEBUG, "backgroundWorker_ProgressChanged finish");
                    }
                    else
                        ExitProc = true;
                }
            }
            progressBar1.Value = e.ProgressPercentage;
        }


       

        /// <summary>
        /// 當回報進度作業完成時被觸發
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                WSSystem.GetSystem().WriteLog("startup", LOG_LEVEL.ERROR, "Init window completed error: " + e.Error.Message);
                this.DialogResult = false;
                this.Close();
                return;
            }
            ER_InitSys pInitRes = (ER_InitSys)e.Result;
            // Every result other than ER_IS_SUCESS, ER_IS_EXIT included, is logged and yields
            // DialogResult false.
            if (pInitRes != ER_InitSys.ER_IS_SUCESS)
            {
                WSSystem.GetSystem().WriteLog("startup", LOG_LEVEL.ERROR, "Init window completed error: " + pInitRes.ToString());
                this.DialogResult = false;
            }
            else
            {
                this.DialogResult = true;
            }
            this.Close();
        }
    }
}
