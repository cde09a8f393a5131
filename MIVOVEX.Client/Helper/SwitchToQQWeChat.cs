/*
 * Starts QQ or WeChat by reading the program's install folder from the registry, joining it with
 * the launcher file name and running that file. Both public methods pass their registry details to
 * Open. Open turns any failure into a log entry and calls the caller's onFail callback.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using MIVOVEX.Common;

namespace MIVOVEX.Client.Helper
{
    /// <summary>
    /// 打开本机安装的QQ或微信（从注册表读取安装目录后启动）
    /// </summary>
    public static class SwitchToQQWeChat
    {
        /// <summary>
        /// 打开QQ
        /// </summary>
        /// <param name="onFail">未安装或启动失败时执行</param>
        public static void OpenQQ(Action onFail)
        {
            Open(RegistryHive.LocalMachine, @"SOFTWARE\Tencent\QQ2009", "Install", @"Bin\QQScLauncher.exe", onFail);
        }

        /// <summary>
        /// 打开微信
        /// </summary>
        /// <param name="onFail">未安装或启动失败时执行</param>
        public static void OpenWeChat(Action onFail)
        {
            Open(RegistryHive.CurrentUser, @"Software\Tencent\WeChat", "InstallPath", "WeChat.exe", onFail);
        }

        /// <summary>
        /// 读取注册表中的安装目录，启动其中的程序
        /// </summary>
        private static void Open(RegistryHive hive, string keyPath, string valueName, string exeName, Action onFail)
        {
            try
            {
                // Both hives are read through the 32-bit registry view, so on 64-bit Windows the
                // LocalMachine lookup resolves to the WOW6432Node branch.
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32))
                using (RegistryKey key = baseKey.OpenSubKey(keyPath))
                {
                    // If the key or the value is missing, key or GetValue returns null. The
                    // exception that follows lands in the catch, so onFail runs just as it does
                    // for a missing file.
                    string exePath = Path.Combine(key.GetValue(valueName).ToString(), exeName);
                    if (!File.Exists(exePath))
                    {
                        throw new FileNotFoundException("未找到程序。", exePath);
                    }
                    Process.Start(exePath);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("打开" + exeName + "失败。", ex);
                // onFail may be null; in that case the failure is only logged.
                onFail?.Invoke();
            }
        }
    }
}
