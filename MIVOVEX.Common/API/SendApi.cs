/*
 * Builds versioned API URLs, attaches signed authentication headers and turns the JSON reply into
 * an ApiResult<T>. The public entry points choose the header set: none for RegisterOrLogin, an
 * OpenId signature for WeChat auto-login, or GetHeader's signature from stored settings for
 * everything else. The private HttpRequestFunc dispatches on MethodEnum to RequestMethod and
 * deserializes the reply. It turns exceptions raised while requesting or parsing into a Code 500
 * result rather than throwing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Security.Cryptography;

namespace MIVOVEX.Common.API
{
    public static class SendApi
    {
        /// <summary>
        /// Read from appSettings once, when the type initializes, and used as the first URL
        /// segment.
        /// </summary>
        private static readonly string ApiVersion = ConfigurationManager.AppSettings.Get("ApiVersion");

        /// <summary>
        /// Passes false for isAddHeader, so GetHeader returns null and the request carries no
        /// signature headers.
        /// </summary>
        public static ApiResult<T> HttpRequestRegisterOrLoginFunc<T>(object param)
        {
            return HttpRequestFunc<T>("Account", "RegisterOrLogin", MethodEnum.Post, param, false);
        }

        /// <summary>
        /// The signature is the MD5 of openid, timestamp and random number concatenated without
        /// separators; for example, openid abc, time 1700 and random 42 hash the string abc170042.
        /// </summary>
        public static ApiResult<T> HttpRequestWxAutoLoginFunc<T>(string openid, object param)
        {
            long time = CommonMethod.ConvertDateTimeInt(DateTime.Now);
            int random = CreateRandom();
            string sig = CommonTools.EncryptMD5(string.Format("{0}{1}{2}", openid, time, random));
            var header = new Dictionary<string, string>();
            header.Add("Sig", sig);
            header.Add("Time", time.ToString());
            header.Add("Random", random.ToString());
            header.Add("OpenId", openid);
            // Passing the Dictionary selects the private overload, which takes headers directly.
            return HttpRequestFunc<T>("Account", "LoginAccount", MethodEnum.Post, header, param);
        }

        public static ApiResult<T> HttpRequestFunc<T>(string controllerName, string actionName, MethodEnum requestMethod, object param = null, bool isAddHeader = true)
        {
            return HttpRequestFunc<T>(controllerName, actionName, requestMethod, GetHeader(isAddHeader), param);
        }

        private static ApiResult<T> HttpRequestFunc<T>(string controllerName, string actionName, MethodEnum requestMethod, Dictionary<string, string> dic = null, object param = null)
        {
            try
            {
                string json = string.Empty;
                // With ApiVersion v1 the path appended to the host is /v1/Account/LoginAccount.
                string url = CommonMethod.CombineUriToString(AppConfiguration.HostUrl, "/" + ApiVersion + "/" + controllerName + "/" + actionName);
                switch (requestMethod)
                {
                    case MethodEnum.Post:
                        json = RequestMethod.HttpPost(url, dic, param);
                        break;
                    case MethodEnum.Put:
                        json = RequestMethod.HttpPut(url, dic, param);
                        break;
                    case MethodEnum.Get:
                        json = RequestMethod.HttpGet(url, dic, param);
                        break;
                    case MethodEnum.Delete:
                        json = RequestMethod.HttpDelete(url, dic, param);
                        break;
                }
                ApiResult<T> result;
                // The first pass reads the reply loosely, only to see whether Data is present.
                // When it is, the typed pass runs; otherwise Code and Msg are copied and Data
                // stays default(T).
                ApiResult<dynamic> baseResult = DeserializeJsonToObject<ApiResult<dynamic>>(json);
                if (baseResult.Data != null)
                {
                    result = DeserializeJsonToObject<ApiResult<T>>(json);
                }
                else
                {
                    result = new ApiResult<T>();
                    result.Code = baseResult.Code;
                    result.Msg = baseResult.Msg;
                    result.Data = default(T);
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error("调用接口【" + controllerName + "/" + actionName + "】异常", ex);
                // Blocking on .Result wraps transport failures in an AggregateException. Its
                // message, in Chinese or English, is matched here and replaced by a retry prompt
                // (network request failed, please retry).
                if (ex.Message.Contains("发生一个或多个错误。") || ex.Message.Contains("One or more errors occurred."))
                {
                    return new ApiResult<T>() { Code = 500, Msg = "网络请求失败,请重试" };
                }
                return new ApiResult<T>() { Code = 500, Msg = ex.Message };
            }
        }

        /// <summary>
        /// Reads the login settings from the INI file on every call, so a newly stored user or
        /// login mode is used by the next request.
        /// </summary>
        private static Dictionary<string, string> GetHeader(bool isAddHeader = true)
        {
            if (!isAddHeader)
            {
                return null;
            }
            long time = CommonMethod.ConvertDateTimeInt(DateTime.Now);
            int random = CreateRandom();
            string isWechatLoginText = INIHelper.ReadSysSetIni("IsWechatLogin", "false");
            // A blank setting counts as false.
            bool isWechatLogin = Convert.ToBoolean(!string.IsNullOrWhiteSpace(isWechatLoginText) ? isWechatLoginText : "false");
            string openId = INIHelper.ReadSysSetIni("WxOpenId", string.Empty);
            string userName = INIHelper.ReadSysSetIni("UserName", string.Empty);
            string userPwd = INIHelper.ReadSysSetIni("UserPwd", string.Empty);
            if (!string.IsNullOrWhiteSpace(userPwd))
            {
                userPwd = DESEncrypt.Decrypt(userPwd);
            }
            // The stored password is DES-decrypted when present and then hashed with MD5 twice, so
            // only its double hash enters the signature.
            userPwd = CommonTools.EncryptMD5(CommonTools.EncryptMD5(userPwd));
            string sig = string.Empty;
            if (isWechatLogin)
            {
                sig = CommonTools.EncryptMD5(string.Format("{0}{1}{2}", openId, time, random));
            }
            else
            {
                sig = CommonTools.EncryptMD5(string.Format("{0}{1}{2}{3}", userName, userPwd, time, random));
            }
            var header = new Dictionary<string, string>();
            header.Add("Sig", sig);
            header.Add("Time", time.ToString());
            header.Add("Random", random.ToString());
            // The identity header matches the signature branch: OpenId for WeChat login, UserName
            // otherwise.
            if (isWechatLogin)
            {
                header.Add("OpenId", openId);
            }
            else
            {
                header.Add("UserName", userName);
            }
            return header;
        }

        private static int CreateRandom()
        {
            var bytes = new byte[4];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            // Four random bytes are read as an unsigned int and reduced modulo 100,000,000 so the
            // result fits in an int; for example, 4,294,967,295 becomes 94,967,295.
            return (int)(BitConverter.ToUInt32(bytes, 0) % 100000000);
        }

        /// <summary>
        /// Local DateTimeZoneHandling converts parsed dates to the machine's local time.
        /// </summary>
        private static T DeserializeJsonToObject<T>(string json) where T : class
        {
            return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings()
            {
                DateTimeZoneHandling = DateTimeZoneHandling.Local
            });
        }
    }
}
