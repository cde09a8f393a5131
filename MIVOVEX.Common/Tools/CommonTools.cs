using MIVOVEX.SokCall.Services;

namespace MIVOVEX.Common
{
    /// <summary>
    /// 通用工具
    /// </summary>
    public static class CommonTools
    {
        /// <summary>
        /// MD5 加密（GB2312 编码、去首尾空格，32 位小写），与后台服务 DEncrypt.GetMD5Hash 一致
        /// </summary>
        /// <param name="input">原文</param>
        /// <returns>32 位小写十六进制</returns>
        public static string EncryptMD5(string input)
        {
            return input.GetMD5Hash();
        }
    }
}
