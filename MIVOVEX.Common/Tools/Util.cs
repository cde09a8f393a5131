/*
 * Static helpers for hardware identifiers, printer names, query strings, WPF focus, restarting and
 * per-user autostart. Each hardware getter calls ReadWmi, which runs QueryWmi and turns any
 * exception into an empty string. Restart and SetStartup both use the executable path of the
 * current process's main module.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Management;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows;
using Microsoft.Win32;

namespace MIVOVEX.Common
{
    /// <summary>
    /// 常用工具：本机信息、地址参数、控件焦点、重启与开机启动
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// 开机启动的注册表项（当前用户）
        /// </summary>
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// 开机启动项名称
        /// </summary>
        private const string StartupName = "MIVOVEX";

        #region 本机信息
        /// <summary>
        /// CPU 序列号（WMI Win32_Processor.ProcessorId），读取失败时返回空字符串
        /// </summary>
        public static string GetCpuCode()
        {
            return ReadWmi("Win32_Processor", "ProcessorId", null);
        }

        /// <summary>
        /// 网卡 MAC 地址（WMI Win32_NetworkAdapterConfiguration，已启用 IP 的第一块网卡），读取失败时返回空字符串
        /// </summary>
        public static string GetMacAddress()
        {
            return ReadWmi("Win32_NetworkAdapterConfiguration", "MacAddress", "IPEnabled = TRUE");
        }

        /// <summary>
        /// 硬盘序列号（WMI Win32_DiskDrive.SerialNumber，第一块硬盘），读取失败时返回空字符串
        /// </summary>
        public static string GetDiskDriveCode()
        {
            return ReadWmi("Win32_DiskDrive", "SerialNumber", null);
        }

        /// <summary>
        /// 本机已安装的全部打印机名称
        /// </summary>
        public static List<string> GetAllPrinterNames()
        {
            var names = new List<string>();
            foreach (string name in PrinterSettings.InstalledPrinters)
            {
                names.Add(name);
            }
            return names;
        }

        /// <summary>
        /// 读取 WMI 类第一条记录（可带条件）的属性值，读取失败（如非 Windows 系统）时返回空字符串
        /// </summary>
        private static string ReadWmi(string className, string propertyName, string condition)
        {
            try
            {
                return QueryWmi(className, propertyName, condition);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 单独的方法：缺少 System.Management 时，异常在调用处（ReadWmi 的 try 内）抛出
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string QueryWmi(string className, string propertyName, string condition)
        {
            // E.g. GetMacAddress builds SELECT MacAddress FROM Win32_NetworkAdapterConfiguration
            // WHERE IPEnabled = TRUE; a null or empty condition drops the WHERE clause.
            string query = "SELECT " + propertyName + " FROM " + className + (string.IsNullOrEmpty(condition) ? string.Empty : " WHERE " + condition);
            using (var searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementBaseObject mo in searcher.Get())
                {
                    object value = mo[propertyName];
                    // Rows whose value is null or only whitespace are skipped, and the first
                    // usable value is returned trimmed; if every row is blank the result is an
                    // empty string.
                    if (value != null && !string.IsNullOrWhiteSpace(value.ToString()))
                    {
                        return value.ToString().Trim();
                    }
                }
            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// 解析地址的查询字符串（可带开头的“?”）
        /// </summary>
        /// <param name="query">查询字符串</param>
        /// <returns>参数集合，按名称取值</returns>
        public static NameValueCollection GetQueryString(string query)
        {
            // A null query parses as empty. TrimStart removes every leading '?', so "?id=5&t=a"
            // gives id = "5" and t = "a", with values URL-decoded.
            return HttpUtility.ParseQueryString((query ?? string.Empty).TrimStart('?'));
        }

        /// <summary>
        /// 查找指定名称的控件并设置焦点（在控件所属的界面线程上执行）
        /// </summary>
        /// <param name="elementName">控件名称（x:Name）</param>
        /// <param name="owner">所在的窗口或用户控件</param>
        public static void SetTextFocus(string elementName, FrameworkElement owner)
        {
            // BeginInvoke queues the lookup on the owner's dispatcher and returns at once. It can
            // therefore be called from any thread and runs after work already queued. A name that
            // is not found, or that is not a UIElement, is ignored.
            owner.Dispatcher.BeginInvoke(new Action(() =>
            {
                var element = owner.FindName(elementName) as UIElement;
                element?.Focus();
            }));
        }

        /// <summary>
        /// 重启程序：先执行 beforeExit，再启动新实例，然后结束当前进程
        /// </summary>
        /// <param name="beforeExit">退出前要执行的操作</param>
        public static void Restart(Action beforeExit)
        {
            beforeExit?.Invoke();
            // The new instance starts while this process is still alive.
            // OneProcessManager.GetRunningInstance waits up to 2 s for an exiting copy, so the new
            // instance does not mistake this one for a running instance. Any cleanup must already
            // be done in beforeExit, because Environment.Exit follows.
            Process.Start(Process.GetCurrentProcess().MainModule.FileName);
            Environment.Exit(0);
        }

        /// <summary>
        /// 设置是否开机启动（当前用户的 Run 注册表项）
        /// </summary>
        /// <param name="isStartup">true：开机启动；false：取消</param>
        public static void SetStartup(bool isStartup)
        {
            // CreateSubKey opens the key for writing and creates it if it is absent.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                if (isStartup)
                {
                    // The path is quoted so that a folder name with spaces still starts as one
                    // command.
                    key.SetValue(StartupName, "\"" + Process.GetCurrentProcess().MainModule.FileName + "\"");
                }
                else
                {
                    // Passing false makes the removal a no-op when the value is not there.
                    key.DeleteValue(StartupName, false);
                }
            }
        }
    }
}
