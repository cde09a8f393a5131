/*
 * Exposes the client's appSettings entries as static string properties. Each get reads
 * ConfigurationManager again, so nothing is cached here, and a missing key yields null.
 */
using System.Configuration;

namespace MIVOVEX.Common
{
    /// <summary>
    /// 应用程序配置（appSettings），每次访问都重新读取
    /// </summary>
    public static class AppConfiguration
    {
        /// <summary>
        /// 服务地址，以“/”结尾
        /// </summary>
        public static string HostUrl
        {
            get { return ConfigurationManager.AppSettings["HostUrl"]; }
        }

        /// <summary>
        /// 接口版本
        /// </summary>
        public static string ApiVersion
        {
            get { return ConfigurationManager.AppSettings["ApiVersion"]; }
        }

        /// <summary>
        /// 代理商（续费、购买）页面地址
        /// </summary>
        public static string AgentHostUrl
        {
            get { return ConfigurationManager.AppSettings["AgentHostUrl"]; }
        }

        /// <summary>
        /// 刷新主机打印机列表的间隔（分钟）
        /// </summary>
        public static string RefreshExtPrinter
        {
            // Returned as text; the minute count is not parsed here.
            get { return ConfigurationManager.AppSettings["RefreshExtPrinter"]; }
        }

        /// <summary>
        /// 是否记录打印任务日志（true/false）
        /// </summary>
        public static string TaskWriteLog
        {
            // Also text, for example "true"; no conversion to bool happens here.
            get { return ConfigurationManager.AppSettings["TaskWriteLog"]; }
        }

        /// <summary>
        /// 是否测试版本（true/false），用于升级检查
        /// </summary>
        public static string TestVersion
        {
            get { return ConfigurationManager.AppSettings["TestVersion"]; }
        }
    }
}
