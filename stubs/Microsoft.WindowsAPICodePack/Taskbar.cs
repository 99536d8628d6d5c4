/*
 * Stand-in for Microsoft.WindowsAPICodePack.Taskbar (progress shown on the taskbar button), which
 * no registry serves. It shows the progress through WPF's own TaskbarItemInfo of the application's
 * main window.
 */
using System;
using System.Windows;
using System.Windows.Shell;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public enum TaskbarProgressBarState
    {
        NoProgress = 0,
        Indeterminate = 1,
        Normal = 2,
        Error = 4,
        Paused = 8
    }

    public class TaskbarManager
    {
        private static readonly TaskbarManager instance = new TaskbarManager();

        public static TaskbarManager Instance { get { return instance; } }

        public static bool IsPlatformSupported
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 1); }
        }

        public void SetProgressState(TaskbarProgressBarState state)
        {
            TaskbarItemInfo info = Info();
            if (info != null)
                info.ProgressState = state == TaskbarProgressBarState.NoProgress ? TaskbarItemProgressState.None
                    : state == TaskbarProgressBarState.Indeterminate ? TaskbarItemProgressState.Indeterminate
                    : state == TaskbarProgressBarState.Error ? TaskbarItemProgressState.Error
                    : state == TaskbarProgressBarState.Paused ? TaskbarItemProgressState.Paused
                    : TaskbarItemProgressState.Normal;
        }

        public void SetProgressValue(int currentValue, int maximumValue)
        {
            TaskbarItemInfo info = Info();
            if (info != null && maximumValue > 0)
                info.ProgressValue = (double)currentValue / maximumValue;
        }

        private static TaskbarItemInfo Info()
        {
            Window main = Application.Current == null ? null : Application.Current.MainWindow;
            if (main == null)
                return null;
            if (main.TaskbarItemInfo == null)
                main.TaskbarItemInfo = new TaskbarItemInfo();
            return main.TaskbarItemInfo;
        }
    }
}
