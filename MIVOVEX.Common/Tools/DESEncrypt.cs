using System;
using System.Security.Cryptography;
using System.Text;
using MIVOVEX.SokCall.Services;

namespace MIVOVEX.Common
{
    /// <summary>
    /// 密码加解密（TripleDES-ECB，密钥为密钥串的 MD5），与后台服务 DEncrypt.Decrypt 一致
    /// </summary>
    public static class DESEncrypt
    {
        /// <summary>
        /// 密钥（与 DEncrypt 相同）
        /// </summary>
        private const string Key = "DES_KEY_PLACEHOLDER";

        /// <summary>
        /// 加密字符串，返回 Base64 密文
        /// </summary>
        /// <param name="original">明文</param>
        /// <returns>密文</returns>
        public static string Encrypt(string original)
        {
            byte[] buff = Encoding.Default.GetBytes(original);
            using (var md5 = new MD5CryptoServiceProvider())
            using (var des = new TripleDESCryptoServiceProvider())
            {
                des.Key = md5.ComputeHash(Encoding.Default.GetBytes(Key));
                des.Mode = CipherMode.ECB;
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(buff, 0, buff.Length));
            }
        }

        /// <summary>
        /// 解密 Base64 密文
        /// </summary>
        /// <param name="encrypted">密文</param>
        /// <returns>明文</returns>
        public static string Decrypt(string encrypted)
        {
            return DEncrypt.Decrypt(encrypted);
        }
    }
}
