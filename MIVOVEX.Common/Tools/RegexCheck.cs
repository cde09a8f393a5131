using System.Text.RegularExpressions;

namespace MIVOVEX.Common
{
    /// <summary>
    /// 正则校验
    /// </summary>
    public static class RegexCheck
    {
        /// <summary>
        /// 校验 11 位手机号码（1 开头，第二位 3-9）
        /// </summary>
        /// <param name="telNo">手机号码</param>
        /// <returns>是否合法</returns>
        public static bool CheckTelNo(string telNo)
        {
            return !string.IsNullOrEmpty(telNo) && Regex.IsMatch(telNo, @"^1[3-9]\d{9}$");
        }
    }
}
