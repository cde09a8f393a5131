/*
 * Sets up the WPF application. The constructor wires the exit, startup and UI-thread exception
 * handlers, then ends the process at once if another instance is already running. On startup it
 * initialises the MvvmLight dispatcher helper and hooks the AppDomain and task-scheduler exception
 * events, then runs the updater; update failures are logged and do not stop startup. On exit it
 * clears the stored password unless remember-password is set. Each exception handler shows a
 * message box and logs through Logger.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using MIVOVEX.Common;
using GjpY.UpGrade;

namespace MIVOVEX.Client
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            this.Exit += App_Exit;
            this.Startup += App_Startup;
            this.DispatcherUnhandledException += App_DispatcherUnhandledException;
            // This runs in the constructor, before Startup fires, so a second launch exits before
            // any startup work or update check.
            HandleRunningInstance(Process.GetCurrentProcess());
        }
        private void App_Exit(object sender, ExitEventArgs e)
        {
            // The password is kept in SysSet.ini while the client runs (requests are signed with
            // it); without remember-password it does not outlast the session.
            if (!Convert.ToBoolean(INIHelper.ReadSysSetIni("RememberPwd", "false")))
            {
                // Reached when RememberPwd reads false or is missing, since the default is
                // "false". A stored value other than true or false makes Convert.ToBoolean throw
                // before this line.
                INIHelper.WriteSysSetIni("UserPwd", string.Empty);
            }
        }
        private void App_Startup(object sender, StartupEventArgs e)
        {
            // The dispatcher helper is initialised here, on the UI thread, before the exception
            // hooks and the updater run.
            InitAppConfig();
            RegisterUnhandledExceptionEvents();
            try
            {
                GjpyUpdater.FrCopyDirectory();
                // A missing TestVersion falls back to "false", so Convert.ToBoolean gets a valid
                // value. Any exception from the copy or the check ends up in the catch below.
                GjpyUpdater.CheckUpdateStatus(Convert.ToBoolean(AppConfiguration.TestVersion ?? "false"));
            }
            catch (Exception ex)
            {
                Logger.Error("程序升级失败。", ex);
            }
        }

        /// <summary>
        /// 注册捕获未处理异常的事件
        /// </summary>
        private void RegisterUnhandledExceptionEvents()
        {
            //注册捕获未处理异常的事件
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            //注册捕获线程内未处理异常的事件，这个异常可能导致UI界面停止响应
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }

        /// <summary>
        /// 捕获未处理异常（来自UI线程）,避免出现未捕获异常导致进程终止
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                // Setting Handled first keeps the application running after a UI-thread exception,
                // even if showing or logging the message then fails.
                e.Handled = true;
                MessageBox.Show("捕获未处理异常:" + e.Exception.Message);
                Logger.Error("捕获未处理异常:" + e.Exception.Message);

            }
            catch (System.Exception ex)
            {
                // Reached only if the message box or the log call above throws. Handled is already
                // true at this point.
                Logger.Error("捕获未处理异常：" + ex.Message, ex);
                MessageBox.Show("程序发生致命错误，将终止，请联系运营商！");
            }
        }

        /// <summary>
        /// 捕获未处理异常（来自不是UI线程）
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            StringBuilder s = new StringBuilder();
            // IsTerminating is true when the runtime will end the process after this handler, so
            // the fatal-error line is prefixed only in that case.
            if (e.IsTerminating)
            {
                s.Append("程序发生致命错误，将终止，请联系运营商！\n");
            }
            s.Append("捕获未处理异常：");
            if (e.ExceptionObject is Exception)
            {
                s.Append(((Exception)e.ExceptionObject).Message);
            }
            else
            {
                // ExceptionObject need not be an Exception; any other object is appended through
                // its ToString.
                s.Append(e.ExceptionObject);
            }
            MessageBox.Show(s.ToString());
            // Unlike the message box, the log gets the whole ToString, which for an Exception
            // includes its stack trace.
            Logger.Error("捕获未处理异常：" + e.ExceptionObject?.ToString());
        }

        /// <summary>
        /// 捕获未处理异常（来自不是UI线程）
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            MessageBox.Show("捕获线程内未处理异常：" + e.Exception.Message);
            Logger.Error("捕获线程内未处理异常。", e.Exception);
            // Marking the exception observed stops the runtime's unobserved-task-exception policy
            // from escalating it.
            e.SetObserved();
        }

        /// <summary>
        /// 初始化应用程序配置
        /// </summary>
        private void InitAppConfig()
        {
            //Initialize underneath application messaging utilities. 
            GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();
        }

        /// <summary>
        /// 处理应用程序单一实例
        /// </summary>
        private void HandleRunningInstance(Process process)
        {
            // Null means no other instance was found; otherwise that instance is surfaced and this
            // process exits with Environment.ExitCode.
            Process running = OneProcessManager.GetRunningInstance(process);
            if (running != null)
            {
                OneProcessManager.ShowRunningInstance(running);
                Environment.Exit(Environment.ExitCode);
            }
        }
    }
}
