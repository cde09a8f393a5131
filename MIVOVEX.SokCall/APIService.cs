/*
 * Wraps the native print library and the print server's HTTP API. PriSysApI is a lazily built
 * singleton that loads Cprint.dll and calls its print export. PriServics downloads a print task,
 * reports its result, and fetches the socket and MQTT settings into SSKHander.configModel. Every
 * request goes through one shared HttpClient from BaseServices, whose getter re-signs the default
 * headers on each access with a timestamp, a random number and an MD5 signature built from the
 * stored credentials. DEncrypt supplies the Triple DES decryption of the stored password and the
 * MD5 hex digest used in those signatures.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Text;
using MIVOVEX.SokCall.Mqtt;
using System.Net.Security;
using MIVOVEX.SokCall.Logs;

namespace MIVOVEX.SokCall
{
    public class PriTaskMode
    {
        public string priname { get; set; }

        public string stydb { get; set; }

        public string pridb { get; set; }

        public string pritaskid { get; set; }
    }
}

namespace MIVOVEX.SokCall.SysPri
{

    /// <summary>
    /// Calls exported functions of the native print library, looking each one up by name at call
    /// time.
    /// </summary>
    public class PriSysApI
    {
        private static PriSysApI _basecprint;
        /// <summary>
        /// Built on first read and then reused. Building it runs the dllInvoke field initializer,
        /// which loads Cprint.dll, so a missing or unloadable DLL throws from this getter. Because
        /// the field then stays null, the next read tries again.
        /// </summary>
        public static PriSysApI _BaseCPrint
        {
            get
            {
                if (_basecprint == null)
                    _basecprint = new PriSysApI();
                return _basecprint;
            }
        }



        //GetStyleNames
        //获取云样式
        private string GetStyleNames(string reportName)
        {
            // The 1024-capacity builder is the buffer the native function writes the style names
            // into.
            GetStyleNamesDelegate getstylenames = (GetStyleNamesDelegate)dllInvoke.Invoke("GetStyleNames", typeof(GetStyleNamesDelegate));
            StringBuilder styleNames = new StringBuilder(1024);
            getstylenames(reportName, styleNames);
            return styleNames.ToString();
        }


        private bool Print(string printerName, string aReportName, string aTemplateJson, string jsonData, int aCopies, ref string message)
        {

            // The export is looked up again on every print, and the 1024-capacity builder receives
            // the library's message text.
            PrintDelegate printer = (PrintDelegate)dllInvoke.Invoke("CloudPartPrint", typeof(PrintDelegate));
            StringBuilder priMessage = new StringBuilder(1024);
            
            var isPrint = printer(printerName, aReportName, aTemplateJson, jsonData, aCopies, priMessage);

            message = priMessage.ToString();

            // Any return of 0 or above counts as success: -1 gives false and 0 gives true.
            return isPrint > -1;
        }

        /// <summary>
        /// 发送打印
        /// </summary>
        /// <param name="printerName">当前打印机</param>
        /// <param name="aReportName">模板标识</param>
        /// <param name="jsonData">数据</param>
        /// <returns></returns>
        public bool SendPrint(string printerName, string aReportName, string aTemplateJson, string jsonData, int aCopies, ref string message)
        {
            // Always goes through the singleton, whichever instance SendPrint is called on.
            return _BaseCPrint.Print(printerName, aReportName, aTemplateJson, jsonData, aCopies, ref message);

        }
        #region delegate

        /// <summary>
        /// Both signatures must match the native exports, since Invoke turns raw function pointers
        /// into these delegate types.
        /// </summary>
        public delegate int PrintDelegate(string printerName, string aReportName, string aTemplateJson, string jsonData, int aCopies, StringBuilder message);

        public delegate int GetStyleNamesDelegate(string reportName, StringBuilder styleNames);


        #endregion
        //打印机
        SysDllInvoke dllInvoke = new SysDllInvoke(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gjppri", "Cprint.dll"));
    }
}

namespace MIVOVEX.SokCall.Services
{

    /// <summary>
    /// Shared HTTP plumbing: one client for the process plus the signing helpers used by
    /// DefaultHeaders.
    /// </summary>
    internal abstract class BaseServices
    {

        /// <summary>
        /// Shared by every derived service and null until _Client is first read.
        /// </summary>
        protected static HttpClient client = null;

        /// <summary>
        /// Builds the client once with GZip decompression, a 30-second timeout and a JSON Accept
        /// header, then re-signs the headers on every read.
        /// </summary>
        protected static HttpClient _Client
        {
            get
            {
                try
                {
                    if (client == null)
                    {
                        var httpHandler = new HttpClientHandler()
                        {
                            AutomaticDecompression = System.Net.DecompressionMethods.GZip
                        };
                        client = new HttpClient(httpHandler);

                        client.Timeout = TimeSpan.FromSeconds(30);
                        client.BaseAddress = new Uri(SSKHander.configModel.tcpConf.hosturl);
                        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    }
                    // Runs on every access, so each request carries a new Time, Random and Sig.
                    client.DefaultHeaders();//构造http头
                }
                catch (Exception)
                {
                    // A client left half built is dropped, and the error reaches the caller.
                    client = null;
                    throw;
                }
                return client;
            }
        }

        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        public static string GetTimeStamp()
        {
            try
            {
                // Whole seconds from 1 January 1970, as read through these conversions, up to
                // DateTime.Now. The cast truncates, so 12.9 s becomes "12". Any exception gives an
                // empty string.
                TimeSpan cha = (DateTime.Now - TimeZoneInfo.ConvertTimeToUtc(new DateTime(1970, 1, 1)).ToLocalTime());
                long t = (long)cha.TotalSeconds;
                return t.ToString();
            }
            catch (Exception)
            {
                return "";
            }

        }

        /// <summary>
        /// 获取随机数
        /// </summary>
        /// <returns></returns>
        public static string GetRandom()
        {
            try
            {
                using (var ran = RandomNumberGenerator.Create())
                {
                    byte[] bytes = new byte[4];
                    ran.GetBytes(bytes);
                    // Masking clears the sign bit, so the result is 0 to 2147483647. For example,
                    // bytes read as -5 (0xFFFFFFFB) become 2147483643.
                    int n = BitConverter.ToInt32(bytes, 0) & int.MaxValue;
                    return n.ToString();
                }

            }
            catch (Exception)
            {
                return "";
            }

        }

        /// <summary>
        /// Joins the parts with no separator and then hashes. QuSig("a", "b") hashes "ab", and
        /// because GetMD5Hash trims, outer spaces of the joined text do not count.
        /// </summary>
        public static string QuSig(params string[] key)
        {
            var preKey = string.Join("", key);
            return preKey.GetMD5Hash();
        }

        /// <summary>
        /// Accepts the server certificate only when the TLS check reported no policy errors.
        /// </summary>
        internal static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }


    }

    internal class PriServics : BaseServices
    {
        /// <summary>
        /// 拾取打印任务
        /// </summary>
        /// <param name="taskid"></param>
        /// <returns></returns>
        public static PriTasKResp PriTaskDown(string taskid)
        {
            try
            {
                // ServicePointManager is process-wide, so this setting applies to every HTTPS call
                // in the process, not just this one.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                var respon = _Client.GetAsync($"PriTaskQuy/YuDownTaskLoad?taskid={taskid}").Result;
                var respBody = respon.Content.ReadAsStringAsync().Result;
                // An empty body or an HTML page, such as a proxy or error page, is treated as a
                // failure and reported with the HTTP reason phrase.
                if (string.IsNullOrWhiteSpace(respBody) || respBody.IndexOf("<html", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    throw new Exception(respon.ReasonPhrase);
                }

                // The body is read a second time as JSON. Any Code other than 200 fails with the
                // server's Msg.
                var resul = respon.Content.ReadAsAsync<ResultModel<object>>().Result;
                if (resul.Code != 200)
                {
                    throw new Exception(resul.Msg);
                }
                // Data is turned back into JSON text and then mapped onto PriTasKResp.
                return JsonConvert.DeserializeObject<PriTasKResp>(resul.Data.ToString());

            }
            catch (Exception es)
            {
                // Blocking on .Result wraps failures in an AggregateException whose message is
                // this fixed text, so network-level failures get one readable message.
                if (es.Message.Contains("发生一个或多个错误。") || es.Message.Contains("One or more errors occurred."))
                {
                    throw new Exception("网络请求异常,获取打印任务失败.");
                }
                // Any other failure is rethrown as a new exception that keeps only the message.
                throw new Exception(es.Message);
            }

        }

        /// <summary>
        /// 打印成功与失败的回掉
        /// </summary>
        /// <param name="status"></param>
        /// <param name="respmsg"></param>
        /// <param name="taskid"></param>
        /// <returns></returns>
        public static bool PriTaskCallBack(bool status, string respmsg, string taskid)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(taskid))
                {
                    // A blank ID fails before any request is made. The catch below adds the
                    // "更新打印任务:" prefix to this message.
                    throw new Exception("任务标识无效或丢失,更新失败");
                }

                // Serialized as, for example, {"status":true,"respmsg":"Success","taskid":"T1"}.
                var model = new
                {
                    status = status,
                    respmsg = respmsg,
                    taskid = taskid
                };
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                HttpContent content = new StringContent(JsonConvert.SerializeObject(model));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                var respon = _Client.PostAsync($"PriTaskQuy/YuTaskCallBack", content).Result;
                var respBody = respon.Content.ReadAsStringAsync().Result;
                if (string.IsNullOrWhiteSpace(respBody) || respBody.IndexOf("<html", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    throw new Exception(respon.ReasonPhrase);
                }
                var resul = respon.Content.ReadAsAsync<ResultModel<object>>().Result;
                if (resul.Code != 200)
                {
                    throw new Exception(resul.Msg);
                }
                // Either returns true or throws, so callers never see false.
                return true;

            }
            catch (Exception es)
            {
                if (es.Message.Contains("发生一个或多个错误。") || es.Message.Contains("One or more errors occurred."))
                {
                    throw new Exception("网络请求异常,打印任务更新失败.");
                }
                throw new Exception($"更新打印任务:{es.Message}");
            }
        }

        /// <summary>
        /// 获取连接配置
        /// </summary>
        public static void ConfigHost()
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                // Relies on the same signed client, so the credentials in configModel must be
                // valid before this call.
                var respon = _Client.GetAsync("PriCofig/YuQurTcpConfig").Result;
                var respBody = respon.Content.ReadAsStringAsync().Result;
                if (string.IsNullOrWhiteSpace(respBody) || respBody.IndexOf("<html", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    throw new Exception(respon.ReasonPhrase);
                }

                // With dynamic, Data arrives as a JSON object, which ToObject maps onto
                // ConfigModel.
                var resul = respon.Content.ReadAsAsync<ResultModel<dynamic>>().Result;
                if (resul.Code != 200)
                {
                    throw new Exception(resul.Msg);
                }         
                ConfigModel model = resul.Data.ToObject<ConfigModel>();
                // These values feed the socket connection in sokSetupIdle and the MQTT connection
                // started by SSKHander. The reply must carry mqttOb with a Topic list, or the
                // lines below throw.
                SSKHander.configModel.tcpConf.sckhost = model.Sckhost;
                SSKHander.configModel.tcpConf.port = model.Port;
                SSKHander.configModel.mqttOb = model.mqttOb;
                SSKHander.configModel.mqttOb.UserId = SSKHander.configModel.tcpConf.userid;
                SSKHander.configModel.IsOpenMqtt = model.IsOpenMqtt;
                // Each topic is a format string filled with the user ID: "pri/{0}/task" with user
                // ID 42 becomes "pri/42/task".
                SSKHander.configModel.mqttOb.Topic = SSKHander.configModel.mqttOb.Topic.Select(n => n = string.Format(n, SSKHander.configModel.mqttOb.UserId)).ToList();

            }
            catch (Exception es)
            {
                if (es.Message.Contains("发生一个或多个错误。") || es.Message.Contains("One or more errors occurred."))
                {
                    throw new Exception("网络请求异常,获取配置信息失败.");
                }
                throw new Exception(es.Message);
            }
        }
    }

    internal static class HttpClientExpented
    {



        /// <summary>
        /// Computes a fresh signature and replaces the five auth headers on the shared client.
        /// </summary>
        public static void DefaultHeaders(this HttpClient client)
        {
            var random = BaseServices.GetRandom();
            var time = BaseServices.GetTimeStamp();
            var sig = string.Empty;
            if (!string.IsNullOrWhiteSpace(SSKHander.configModel.tcpConf.wxopenid))
            {
                //前后台微信认领
                sig = BaseServices.QuSig(SSKHander.configModel.tcpConf.wxopenid, time, random);
                // Clears username in the shared config itself, so every later request also sends
                // an empty UserName.
                SSKHander.configModel.tcpConf.username = string.Empty;
            }
            else
            {
                // The stored password is decrypted, then MD5-hashed twice. The signature is
                // MD5(username + that hash + time + random).
                string preopenid = DEncrypt.Decrypt(SSKHander.configModel.tcpConf.openid).GetMD5Hash().GetMD5Hash();
                sig = BaseServices.QuSig(SSKHander.configModel.tcpConf.username, preopenid, time, random);
            }
            // Removal comes first because Add appends, and a second value would otherwise pile up
            // under the same header name.
            if (client.DefaultRequestHeaders.Contains("Random"))
            {
                client.DefaultRequestHeaders.Remove("Random");
            }

            if (client.DefaultRequestHeaders.Contains("Time"))
            {
                client.DefaultRequestHeaders.Remove("Time");
            }

            if (client.DefaultRequestHeaders.Contains("Sig"))
            {
                client.DefaultRequestHeaders.Remove("Sig");
            }

            if (client.DefaultRequestHeaders.Contains("UserName"))
            {
                client.DefaultRequestHeaders.Remove("UserName");
            }
            if (client.DefaultRequestHeaders.Contains("OpenId"))
            {
                client.DefaultRequestHeaders.Remove("OpenId");
            }
            // OpenId carries wxopenid, which is blank on the username path.
            client.DefaultRequestHeaders.Add("Time", time);
            client.DefaultRequestHeaders.Add("Random", random);
            client.DefaultRequestHeaders.Add("Sig", sig);
            client.DefaultRequestHeaders.Add("UserName", SSKHander.configModel.tcpConf.username);
            client.DefaultRequestHeaders.Add("OpenId", SSKHander.configModel.tcpConf.wxopenid);

        }

    }


    /// <summary>
    /// Envelope of every server reply; callers treat only Code 200 as success.
    /// </summary>
    public class ResultModel<T>
    {
        public int Code { get; set; }

        public string Msg { get; set; }

        public T Data { get; set; }
    }


    /// <summary>
    /// Decrypts the stored password and produces the lowercase MD5 hex used for signatures.
    /// </summary>
    public static class DEncrypt
    {
        /// <summary>
        /// 直接解密字符串
        /// </summary>
        public static string Decrypt(this string original)
        {
            // Uses a fixed key string and Encoding.Default for the output text.
            return Decrypt(original, "DES_KEY_PLACEHOLDER", Encoding.Default);
        }

        /// <summary>
        /// 直接解密字符串
        /// </summary>
        public static string Decrypt(string encrypted, string key, Encoding encoding)
        {
            // The input must be valid Base64; otherwise Convert throws FormatException.
            byte[] buff = Convert.FromBase64String(encrypted);
            // Key bytes always come from Encoding.Default; the encoding parameter affects only the
            // decoded output.
            byte[] kb = Encoding.Default.GetBytes(key);
            return encoding.GetString(Decrypt(buff, kb));
        }



        //32位返回
        public static string GetMD5Hash(this string input)
        {
            // Builds a 32-character lowercase hex string from the 16-byte MD5 digest.
            string hash = string.Empty;
            try
            {
                // The input is trimmed and encoded as GB2312 before hashing, so "abc " and "abc"
                // give the same hash.
                byte[] inputBytes = Encoding.GetEncoding("GB2312").GetBytes(input.Trim());
                inputBytes = new MD5CryptoServiceProvider().ComputeHash(inputBytes);
                for (int i = 0; i < inputBytes.Length; i++)
                {
                    // "x" prints a single digit for values under 16, so PadLeft restores two: 0x0a
                    // becomes "a" and then "0a".
                    hash += inputBytes[i].ToString("x").PadLeft(2, '0');
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return hash;

        }

        /// <summary>
        /// des 解密
        /// </summary>
        /// <param name="encrypted"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static byte[] Decrypt(byte[] encrypted, byte[] key)
        {
            // The Triple DES key is the 16-byte MD5 of the key bytes, used in ECB mode with the
            // provider's default padding. The ciphertext length must be a multiple of 8.
            var des = new TripleDESCryptoServiceProvider();
            des.Key = MakeMD5(key);
            des.Mode = CipherMode.ECB;
            return des.CreateDecryptor().TransformFinalBlock(encrypted, 0, encrypted.Length);
        }


        /// <summary>
        /// Returns the 16-byte MD5 digest that serves as the Triple DES key.
        /// </summary>
        private static byte[] MakeMD5(byte[] original)
        {
            var provider = new MD5CryptoServiceProvider();
            var keyHash = provider.ComputeHash(original);
            provider = null;
            return keyHash;
        }

    }
}
