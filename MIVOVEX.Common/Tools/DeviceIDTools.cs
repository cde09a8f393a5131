/*
 * Reads the machine's MachineGuid from the local-machine registry. On a 64-bit OS it opens the
 * 64-bit view so that a 32-bit process is not redirected. It returns an empty string when the key
 * or value is absent or when any step throws.
 */
using System;
using Microsoft.Win32;

namespace MIVOVEX.Common
{
    /// <summary>
    /// 设备标识
    /// </summary>
    public static class DeviceIDTools
    {
        /// <summary>
        /// 本机的 MachineGuid（注册表 HKLM\SOFTWARE\Microsoft\Cryptography），读取失败时返回空字符串
        /// </summary>
        /// <returns>MachineGuid</returns>
        public static string MachineGuid()
        {
            try
            {
                // 64 位系统上读 64 位视图，32 位进程否则会被重定向到 WOW6432Node（那里没有此值）
                RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (RegistryKey key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    return key?.GetValue("MachineGuid")?.ToString() ?? string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
