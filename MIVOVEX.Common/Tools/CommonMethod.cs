using System;

namespace MIVOVEX.Common
{
    /// <summary>
    /// 通用方法
    /// </summary>
    public static class CommonMethod
    {
        /// <summary>
        /// 时间转 Unix 时间戳（秒）
        /// </summary>
        /// <param name="time">时间</param>
        /// <returns>自 1970-01-01 UTC 起的秒数</returns>
        public static long ConvertDateTimeInt(DateTime time)
        {
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>
        /// 拼接地址，连接处只保留一个“/”
        /// </summary>
        /// <param name="baseUrl">基础地址</param>
        /// <param name="path">相对路径</param>
        /// <returns>完整地址</returns>
        public static string CombineUriToString(string baseUrl, string path)
        {
            return baseUrl.TrimEnd('/') + "/" + path.TrimStart('/');
        }
    }
}
