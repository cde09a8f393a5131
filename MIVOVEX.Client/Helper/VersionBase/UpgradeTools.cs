/*
 * Checks for and applies program updates. GetXmlInfo loads version.xml from Constants.RemoteUrl
 * into a SoftUpdateInfo, which the caller can compare with CurrentVersion. ExecuteUpdateTool hands
 * the package URL to a separate upgrade executable and then ends this process.
 */
using MIVOVEX.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;

namespace MIVOVEX.Client.Helper.VersionBase
{
    /// <summary>
    /// 升级工具
    /// </summary>
    public static class UpgradeTools
    {
        /// <summary>
        /// 当前运行程序的版本
        /// </summary>
        public static Version CurrentVersion
        {
            // Read from the assembly that runs this code, that is, its AssemblyVersion.
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        /// <summary>
        /// 读取远程升级配置文件 {RemoteUrl}version.xml，读取失败时回调 null
        /// </summary>
        public static void GetXmlInfo(Action<SoftUpdateInfo> callback)
        {
            SoftUpdateInfo info = null;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(Constants.RemoteUrl + "version.xml");
                // AppVersion is required: a missing node or unparsable text throws and the
                // callback receives null. Desc and PackageUrl may be null.
                info = new SoftUpdateInfo()
                {
                    AppVersion = new Version(doc.SelectSingleNode("UpdateInfo/AppVersion").InnerText.Trim()),
                    Desc = doc.SelectSingleNode("UpdateInfo/Desc")?.InnerText,
                    PackageUrl = doc.SelectSingleNode("UpdateInfo/PackageUrl")?.InnerText
                };
            }
            catch (Exception ex)
            {
                Logger.Error("读取升级配置文件出错。", ex);
            }
            // The callback runs synchronously on the caller's thread on both the success path and
            // the failure path.
            callback(info);
        }

        /// <summary>
        /// 启动升级程序（等本程序退出后下载升级包、覆盖并重新启动本程序），然后退出本程序
        /// </summary>
        public static void ExecuteUpdateTool(SoftUpdateInfo info)
        {
            Process current = Process.GetCurrentProcess();
            // Arguments are the process id, the package URL and this executable's path, for
            // example 4120 "<PackageUrl>" "C:\App\Client.exe". The last two are quoted so paths
            // containing spaces stay one argument.
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GjpY.UpGrade.exe"),
                string.Format("{0} \"{1}\" \"{2}\"", current.Id, info.PackageUrl, current.MainModule.FileName));
            // The MQTT connection, if there is one, is closed before Environment.Exit ends the
            // process with code 0.
            if (SokCall.SSKHander._MqttService != null) SokCall.SSKHander._MqttService.Disconnect();
            Environment.Exit(0);
        }
    }
}
