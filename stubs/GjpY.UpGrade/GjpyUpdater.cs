// Plain stand-in for the maker's updater GjpY.UpGrade (not served anywhere). It is written from its callers only:
// App.xaml.cs calls FrCopyDirectory() and CheckUpdateStatus(isTestVersion) at start, and the client's
// UpgradeTools.ExecuteUpdateTool starts this assembly as a program with: <client process id> <package url> <client exe>.
// The version file is {RemoteUrl}version.xml (appSettings RemoteUrl), as served by the service replacement:
// <UpdateInfo><AppVersion>1.0.1.0</AppVersion><Desc>text</Desc><PackageUrl>{RemoteUrl}package.zip</PackageUrl></UpdateInfo>
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Xml;

namespace GjpY.UpGrade
{
    /// <summary>
    /// 升级程序（替身）
    /// </summary>
    public static class GjpyUpdater
    {
        /// <summary>
        /// 解压后的升级包所在的目录（程序目录下的 Upgrade）
        /// </summary>
        internal static readonly string UpgradeDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upgrade");

        /// <summary>
        /// 把升级目录里的文件复制到程序目录；复制成功的文件从升级目录删除，正在使用的文件留到下次启动再复制，升级目录空了就删除
        /// </summary>
        public static void FrCopyDirectory()
        {
            if (!Directory.Exists(UpgradeDir))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(UpgradeDir, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file.Substring(UpgradeDir.Length + 1));
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target, true);
                    File.Delete(file);
                }
                catch (IOException ex)
                {
                    Trace.WriteLine("升级文件暂不能复制：" + target + " " + ex.Message);
                }
                catch (UnauthorizedAccessException ex)
                {
                    Trace.WriteLine("升级文件暂不能复制：" + target + " " + ex.Message);
                }
            }
            if (Directory.GetFiles(UpgradeDir, "*", SearchOption.AllDirectories).Length == 0)
            {
                Directory.Delete(UpgradeDir, true);
            }
        }

        /// <summary>
        /// 读取版本文件，与正在运行的程序版本比较，记录是否有新版本
        /// </summary>
        /// <param name="isTestVersion">是否测试版本（只记入日志）</param>
        public static void CheckUpdateStatus(bool isTestVersion)
        {
            string remoteUrl = ConfigurationManager.AppSettings["RemoteUrl"];
            if (string.IsNullOrWhiteSpace(remoteUrl))
            {
                Trace.WriteLine("未配置 RemoteUrl，不检查升级。");
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(remoteUrl + "version.xml");
            Version remote = new Version(doc.SelectSingleNode("UpdateInfo/AppVersion").InnerText.Trim());
            Version current = (Assembly.GetEntryAssembly() ?? typeof(GjpyUpdater).Assembly).GetName().Version;
            Trace.WriteLine(string.Format("{0}当前版本 {1}，服务器版本 {2}：{3}", isTestVersion ? "测试版，" : "", current, remote,
                remote > current ? "有新版本" : "已是最新版本"));
        }
    }

    /// <summary>
    /// 升级程序入口：等待客户端退出，下载并解压升级包，复制到程序目录，再启动客户端
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("用法: GjpY.UpGrade.exe <客户端进程号> <升级包地址> <客户端程序>");
                return 2;
            }
            try
            {
                Process.GetProcessById(int.Parse(args[0])).WaitForExit();
            }
            catch (ArgumentException)
            {
                // 客户端已经退出
            }
            string zip = Path.Combine(Path.GetTempPath(), "GjpY.UpGrade." + Guid.NewGuid().ToString("N") + ".zip");
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(args[1], zip);
                }
                if (Directory.Exists(GjpyUpdater.UpgradeDir))
                {
                    Directory.Delete(GjpyUpdater.UpgradeDir, true);
                }
                ZipFile.ExtractToDirectory(zip, GjpyUpdater.UpgradeDir);
                GjpyUpdater.FrCopyDirectory();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("升级失败：" + ex.Message);
            }
            finally
            {
                File.Delete(zip);
            }
            Process.Start(args[2]);
            return 0;
        }
    }
}
