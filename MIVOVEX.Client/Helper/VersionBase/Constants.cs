/*
 * Reads the upgrade-history server address from the RemoteUrl appSetting once, using a built-in
 * fallback when that key is absent.
 */
using System.Configuration;

namespace MIVOVEX.Client.Helper.VersionBase
{
    public static class Constants
    {
        //升级历史文件远程服务器的地址
        public static readonly string RemoteUrl = ConfigurationManager.AppSettings["RemoteUrl"] ?? "https://product-upgrade.example/";
    }
}
