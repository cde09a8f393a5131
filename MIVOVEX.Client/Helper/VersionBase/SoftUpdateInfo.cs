using System;

namespace MIVOVEX.Client.Helper.VersionBase
{
    /// <summary>
    /// 升级配置文件（version.xml）的内容
    /// </summary>
    public class SoftUpdateInfo
    {
        /// <summary>
        /// 服务器上的程序版本
        /// </summary>
        public Version AppVersion { get; set; }

        /// <summary>
        /// 版本说明
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// 升级包地址
        /// </summary>
        public string PackageUrl { get; set; }
    }
}
