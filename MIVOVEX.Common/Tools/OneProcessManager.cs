/*
 * Detects another running copy of the current program by process name and brings its main window
 * forward through two user32 calls: ShowWindowAsync restores the window, then SetForegroundWindow
 * activates it.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MIVOVEX.Common
{
    /// <summary>
    /// 单实例管理：查找已运行的本程序实例，并把它的窗口调到前台
    /// </summary>
    public static class OneProcessManager
    {
        /// <summary>
        /// 还原窗口
        /// </summary>
        private const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// 查找与指定进程同名的另一个正在运行的进程，没有时返回 null
        /// </summary>
        /// <param name="current">当前进程</param>
        /// <returns>已运行的实例</returns>
        public static Process GetRunningInstance(Process current)
        {
            // The list includes the current process itself, which is skipped by Id. Each other
            // candidate can block the caller for up to 2 s while WaitForExit checks whether it is
            // exiting.
            foreach (Process process in Process.GetProcessesByName(current.ProcessName))
            {
                // 正在退出的进程（如 Util.Restart 重启时的旧实例）不算运行中的实例
                if (process.Id != current.Id && !process.WaitForExit(2000))
                {
                    return process;
                }
            }
            return null;
        }

        /// <summary>
        /// 把已运行实例的主窗口还原并调到前台
        /// </summary>
        /// <param name="instance">已运行的实例</param>
        public static void ShowRunningInstance(Process instance)
        {
            IntPtr handle = instance.MainWindowHandle;
            // The handle is zero when the instance has no main window, for example when its window
            // is hidden; nothing is shown then.
            if (handle == IntPtr.Zero)
            {
                return;
            }
            ShowWindowAsync(handle, SW_RESTORE);
            SetForegroundWindow(handle);
        }
    }
}
