/*
 * Wraps a XAML progress bar (progBar) with a count label (LaTip), a message line (laMsg) and
 * optional progress shown through TaskbarManager. The display mode decides how UpdateLabel formats
 * the label; setting Value, Minimum or Maximum refreshes it, but changing the mode does not. The
 * mode with no label runs a DispatcherTimer that loops the bar as an animation, paused on Unloaded
 * and resumed on Loaded.
 */
using System;
using System.Windows.Threading;
using Microsoft.WindowsAPICodePack.Taskbar;

namespace WSABaseUI
{
    /// <summary>
    /// XProgressBarEx.xaml 的交互逻辑
    /// </summary>
    public partial class XProgressBarEx
    {
        /// <summary>
        /// UpdateLabel has no case for SM_Indeterminate, so in that mode the label text stays as it
        /// was.
        /// </summary>
        public enum ShowMode
        {
            SM_Percentage,
            SM_Count,
            SM_NoLebel,
            SM_Indeterminate
        }

        #region 成员变量
        private DispatcherTimer m_annTimer = null;
        /// <summary>
        /// True while this control has set Normal progress on the shared TaskbarManager.Instance,
        /// and cleared whenever it sets NoProgress, so the finalizer clears only progress it set.
        /// </summary>
        private bool m_bShow = false;
        #endregion

        public bool IsIndeterminate
        {
            set { progBar.IsIndeterminate = value; }
        }

        /// <summary>
        /// During the first UpdateLabel call ShowInTaskBar is still false, so the taskbar is left
        /// alone. Assigning SM_Count then runs the setter, which turns off indeterminate animation
        /// and shows the count label.
        /// </summary>
        public XProgressBarEx()
        {
            InitializeComponent();
            UpdateLabel();
            LabelShowMode = ShowMode.SM_Count;
            ShowInTaskBar = true;
            Unloaded += (s, e) => { if (m_annTimer != null) m_annTimer.Stop(); };
            // Only SM_NoLebel restarts the timer, because EnableAnn(false) stopped it in every
            // other mode.
            Loaded += (s, e) => { if (m_showMode == ShowMode.SM_NoLebel && m_annTimer != null) m_annTimer.Start(); };
        }

        ~XProgressBarEx()
        {
            EnableAnn(false);

            if (m_bShow)
            {
                if (TaskbarManager.IsPlatformSupported)
                {
                    TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.NoProgress);
                }
            }
        }

        #region 成员函数
        #region 属性成员
        private ShowMode m_showMode = ShowMode.SM_Count;
        public ShowMode LabelShowMode
        {
            get
            {
                return m_showMode;
            }
            // m_showMode is stored first so that UpdateLabel, called from the Minimum, Maximum and
            // Value setters inside EnableAnn, already sees the new mode. In SM_NoLebel the bar's
            // IsIndeterminate and the label's visibility keep their earlier values.
            set
            {
                m_showMode = value;

                if (m_showMode == ShowMode.SM_NoLebel)
                {
                    EnableAnn(true);
                }
                else
                {
                    EnableAnn(false);

                    progBar.IsIndeterminate = m_showMode == ShowMode.SM_Indeterminate;
                    EnableCountLabel(!(m_showMode == ShowMode.SM_Indeterminate));
                }
            }
        }

        public double Maximum
        {
            get { return progBar.Maximum; }
            set
            {
                progBar.Maximum = value;
                UpdateLabel();
            }
        }

        public double Minimum
        {
            get { return progBar.Minimum; }
            set { progBar.Minimum = value; UpdateLabel(); }
        }

        public bool ShowInTaskBar { get; set; }

        public bool ShowPercentage
        {
            get
            {
                if (LabelShowMode == ShowMode.SM_Percentage)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                    LabelShowMode = ShowMode.SM_Percentage;
                else
                    LabelShowMode = ShowMode.SM_Count;
            }
        }

        public double Value
        {
            get { return progBar.Value; }
            set
            {
                progBar.Value = value; UpdateLabel();
            }
        }
        #endregion

        /// <summary>
        /// Hidden rather than Collapsed keeps the label's layout space, so the bar does not shift
        /// when the label toggles.
        /// </summary>
        public void EnableCountLabel(bool bEnable)
        {
            if (bEnable)
                LaTip.Visibility = System.Windows.Visibility.Visible;
            else
                LaTip.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Null or empty text hides the message line, but the text is still assigned so no stale
        /// content remains.
        /// </summary>
        public void EnableMsg(string strMsg)
        {
            if (!string.IsNullOrEmpty(strMsg))
            {
                laMsg.Text = strMsg;
                laMsg.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                laMsg.Text = strMsg;
                laMsg.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        #region 私有函数
        /// <summary>
        /// Enabling resets the range to 0–100 and the value to 0, giving the tick loop a known
        /// span. Disabling only stops the timer and keeps the current value.
        /// </summary>
        private void EnableAnn(bool bEnable)
        {
            if (bEnable)
            {
                if (m_annTimer == null)
                {
                    m_annTimer = new DispatcherTimer();
                    m_annTimer.Tick += new EventHandler(m_annTimer_Tick);
                }

                m_annTimer.Interval = new TimeSpan(0, 0, 0, 0, 55);
                m_annTimer.Start();
                Minimum = 0;
                Maximum = 100;
                Value = 0;
            }
            else
            {
                if (m_annTimer != null)
                    m_annTimer.Stop();
            }
        }

        /// <summary>
        /// Steps by 2 on each 55 ms tick and wraps. With Maximum 100, 98 goes to 100, then 100 + 2
        /// exceeds 100 so it returns to 0, which gives 51 values per cycle, about 2.8 seconds.
        /// </summary>
        private void m_annTimer_Tick(object sender, EventArgs e)
        {
            if (Value + 2 > Maximum)
            {
                Value = 0;
            }
            else
                Value += 2;
        }

        private void UpdateLabel()
        {
            switch (LabelShowMode)
            {
                // With Value 3 and Maximum 10 the label reads "3/10" and the taskbar mirrors it.
                // Both the label and the taskbar are cleared when the range is empty or the value
                // is at Minimum.
                case ShowMode.SM_Count:
                    if (progBar.Maximum > progBar.Minimum)
                    {
                        if (progBar.Value > progBar.Minimum)
                        {
                            if (ShowInTaskBar)
                            {
                                if (TaskbarManager.IsPlatformSupported)
                                {
                                    TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Normal);
                                    // The taskbar gets the raw Value and Maximum cut to int, not
                                    // offset by Minimum, so Minimum 5, Maximum 10 and Value 7
                                    // shows as 7 of 10.
                                    TaskbarManager.Instance.SetProgressValue((int)(Value), (int)(Maximum));
                                    m_bShow = true;
                                }
                            }
                            LaTip.Text = progBar.Value.ToString() + "/" + progBar.Maximum.ToString();
                        }
                        else
                        {
                            if (ShowInTaskBar)
                            {
                                if (TaskbarManager.IsPlatformSupported)
                                {
                                    m_bShow = false;
                                    TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.NoProgress);
                                }
                            }

                            LaTip.Text = "";
                        }
                    }
                    else
                    {
                        LaTip.Text = "";

                        if (ShowInTaskBar)
                        {
                            if (TaskbarManager.IsPlatformSupported)
                            {
                                TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.NoProgress);
                                m_bShow = false;
                            }
                        }
                    }
                    break;
                case ShowMode.SM_NoLebel:
                    LaTip.Text = "";
                    break;
                case ShowMode.SM_Percentage:
                    // The percentage counts from Minimum and is truncated: Minimum 0, Maximum 8
                    // and Value 3 give 37.5, shown as "37%". An empty or inverted range shows
                    // "0%".
                    LaTip.Text = (progBar.Maximum > progBar.Minimum ? (int)((progBar.Value - progBar.Minimum) * 100 / (progBar.Maximum - progBar.Minimum)) : 0).ToString() + "%";
                    if (ShowInTaskBar)
                    {
                        if (TaskbarManager.IsPlatformSupported)
                        {
                            TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Normal);
                            TaskbarManager.Instance.SetProgressValue((int)(Value), (int)(Maximum));
                            m_bShow = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Clears taskbar progress no matter which control set it, then resets m_bShow.
        /// </summary>
        public void ForceHideTaskbarProgress()
        {
            if (TaskbarManager.IsPlatformSupported)
            {
                TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.NoProgress);
                m_bShow = false;
            }
        }
        #endregion
        #endregion
    }
}
