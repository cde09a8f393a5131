/*
 * MIVOVEX.Service: a small working stand-in for the MIVOVEX cloud service, which can't be had here.
 * One console program (net48, runs under Mono) that serves, on in-memory data:
 *  - the HTTP API the BLL (through Common's SendApi) and SokCall (PriServics) call:
 *    {HostUrl}{ApiVersion}/{controller}/{action}, replies {Code, Msg, Data}; signed calls are checked
 *    (Sig/Time/Random with UserName or OpenId, as SendApi.GetHeader and SokCall's DefaultHeaders build them);
 *  - the TCP push link SokCall's SupSkt registers on (PushServer.cs) and MQTT publishing through mosquitto;
 *  - the upgrade ({RemoteUrl}version.xml and package.zip, from the folder of new program files, setting UpgradeDir), the WeChat sign-in stand-in page (/wx/qrconnect, /wx/callback)
 *    and plain pages for the renew/buy links (/Customer/*);
 *  - stand-in-only calls: StandIn/SubmitPrintTask (a print task entering as from a phone or another program)
 *    and StandIn/SetMembership (only tests/hand trials set membership; it starts unpaid and expired).
 * Start: mono MIVOVEX.Service.exe [httpPort] [tcpPort] [broker]  (defaults from App.config: 8090, 8091, 127.0.0.1)
 * In-process (tests): var host = new ServiceHost(); host.Start(httpPort, tcpPort); ... host.Stop();
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MIVOVEX.Service
{
    /// <summary>接口拒绝：Code 与 Msg 原样返回给客户端</summary>
    public class ApiError : Exception
    {
        public int Code { get; }
        public ApiError(int code, string msg) : base(msg) { Code = code; }
    }

    /// <summary>一次接口调用：签名用户、JSON 正文、查询串</summary>
    public class Call
    {
        public Acct User;
        public JToken Body;
        public NameValueCollection Query;
        /// <summary>查询串参数（不分大小写）</summary>
        public string Q(string name) => Query.AllKeys.Where(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase)).Select(k => Query[k]).FirstOrDefault();
        /// <summary>正文字段（SendApi 用 camelCase 发送，这里不分大小写）</summary>
        public JToken F(string name) => (Body as JObject)?.GetValue(name, StringComparison.OrdinalIgnoreCase);
        public string S(string name) => F(name)?.Type == JTokenType.Null ? null : (string)F(name);
        /// <summary>正文为裸值（字符串、布尔、列表）时</summary>
        public T Bare<T>() => Body == null || Body.Type == JTokenType.Null ? default(T) : Body.ToObject<T>();
    }

    /// <summary>服务替身主体：HTTP 接口、签名检查、静态页面</summary>
    public partial class ServiceHost
    {
        public const int RoleExtend = 0, RoleHost = 1;
        /// <summary>新账号的角色：欢迎页只在“主机”角色下打开角色选择窗口(MainInitWin)，故新账号为主机，选择后再由 SetUserRole 定下</summary>
        public const int NewRole = RoleHost;

        readonly object sync = new object();
        readonly Dictionary<string, Tuple<bool, Func<Call, object>>> routes = new Dictionary<string, Tuple<bool, Func<Call, object>>>(StringComparer.OrdinalIgnoreCase);
        HttpListener http;
        public int HttpPort { get; private set; }
        public string ApiVersion = Setting("ApiVersion", "v1");
        public Action<string> Log = s => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + s);

        /// <summary>升级目录：新版本的程序文件（设置 UpgradeDir，缺省为服务程序旁的 upgrade）</summary>
        static string UpgradeDir => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Setting("UpgradeDir", "upgrade"));

        public static string Setting(string key, string def) => string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[key]) ? def : ConfigurationManager.AppSettings[key];

        public ServiceHost()
        {
            AccountRoutes();
            PrinterRoutes();
            TaskRoutes();
        }

        /// <summary>注册接口；signed=false 的接口不查签名</summary>
        void On(string path, bool signed, Func<Call, object> f) => routes[path] = Tuple.Create(signed, f);

        /// <summary>在 127.0.0.1 上启动 HTTP 与 TCP 推送</summary>
        public void Start(int httpPort, int tcpPort)
        {
            HttpPort = httpPort;
            http = new HttpListener();
            http.Prefixes.Add($"http://127.0.0.1:{httpPort}/");
            http.Start();
            StartPush(tcpPort);
            new Thread(() =>
            {
                while (http != null && http.IsListening)
                {
                    try { var ctx = http.GetContext(); Task.Run(() => Serve(ctx)); }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            Log($"HTTP http://127.0.0.1:{httpPort}/{ApiVersion}/  TCP {TcpHost}:{tcpPort}  MQTT {Broker}:1883");
        }

        public void Stop()
        {
            var h = http; http = null;
            try { h?.Stop(); h?.Close(); } catch (Exception) { }
            StopPush();
        }

        void Serve(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string path = string.Join("/", req.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
            try
            {
                if (path.StartsWith("wx/", StringComparison.OrdinalIgnoreCase) || path.StartsWith("upgrade/", StringComparison.OrdinalIgnoreCase)
                    || path.StartsWith("Customer/", StringComparison.OrdinalIgnoreCase))
                {
                    Page(ctx, path);
                    return;
                }
                string body;
                using (var rd = new System.IO.StreamReader(req.InputStream, Encoding.UTF8)) body = rd.ReadToEnd();
                object reply;
                int code = 404;
                var key = path.StartsWith(ApiVersion + "/", StringComparison.OrdinalIgnoreCase) ? path.Substring(ApiVersion.Length + 1) : null;
                if (key == null || !routes.ContainsKey(key))
                    reply = new { Code = 404, Msg = "接口不存在:" + path, Data = (object)null };
                else
                {
                    try
                    {
                        var call = new Call { Query = req.QueryString, Body = string.IsNullOrWhiteSpace(body) ? null : JToken.Parse(body) };
                        object data;
                        lock (sync)
                        {
                            if (routes[key].Item1) call.User = CheckSig(req.Headers);
                            data = routes[key].Item2(call);
                        }
                        reply = new { Code = code = 200, Msg = "success", Data = data };
                    }
                    catch (ApiError e) { reply = new { Code = code = e.Code, Msg = e.Message, Data = (object)null }; }
                    Log($"{req.HttpMethod} {path} {body} -> {code}");
                }
                Write(ctx, 200, "application/json", JsonConvert.SerializeObject(reply));
            }
            catch (Exception e)
            {
                Log("error " + path + ": " + e);
                Write(ctx, 200, "application/json", JsonConvert.SerializeObject(new { Code = 500, Msg = e.Message }));
            }
        }

        static void Write(HttpListenerContext ctx, int status, string type, string text) => Write(ctx, status, type, Encoding.UTF8.GetBytes(text));

        static void Write(HttpListenerContext ctx, int status, string type, byte[] b)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type + "; charset=utf-8";
            ctx.Response.ContentLength64 = b.Length;
            ctx.Response.OutputStream.Write(b, 0, b.Length);
            ctx.Response.Close();
        }

        /// <summary>版本文件、微信扫码替身页、续费/购买页</summary>
        void Page(HttpListenerContext ctx, string path)
        {
            var q = ctx.Request.QueryString;
            string root = $"http://{ctx.Request.Url.Authority}/";
            switch (path.ToLowerInvariant())
            {
                case "upgrade/version.xml":
                    // 版本号取升级目录里 MIVOVEX.Client.exe 的程序集版本；没有新程序时为 0.0.0.0（客户端即为最新）
                    string exe = Path.Combine(UpgradeDir, "MIVOVEX.Client.exe");
                    string ver = File.Exists(exe) ? AssemblyName.GetAssemblyName(exe).Version.ToString() : "0.0.0.0";
                    Write(ctx, 200, "text/xml", $"<UpdateInfo><AppVersion>{ver}</AppVersion><Desc>MIVOVEX {ver}</Desc><PackageUrl>{root}upgrade/package.zip</PackageUrl></UpdateInfo>");
                    return;
                case "wx/qrconnect":
                    // 每次打开页面发一个新授权码；wxid 选定一个固定的微信用户，缺省为新用户
                    string openid = "o" + Md5(string.IsNullOrEmpty(q["wxid"]) ? Guid.NewGuid().ToString() : q["wxid"]).Substring(0, 27);
                    // Unlike WeChat's own qrconnect page, which shows a QR code and sends the
                    // browser to redirect_uri with code and state only after the user scans and
                    // confirms in the app, this stub checks no appid and at once offers that
                    // redirect link, with a fresh code mapped in wxCodes to the openid above.
                    string code = Guid.NewGuid().ToString("N");
                    lock (sync) wxCodes[code] = openid;
                    string redirect = q["redirect_uri"] ?? root + "wx/callback";
                    string link = redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + code + "&state=" + Uri.EscapeDataString(q["state"] ?? "");
                    Write(ctx, 200, "text/html", $"<html><body><p>WeChat sign-in stand-in</p><a id=\"scan\" href=\"{WebUtility.HtmlEncode(link)}\">扫码登录 (stand-in scan)</a></body></html>");
                    return;
                case "wx/callback":
                    Write(ctx, 200, "text/html", "<html><body>WeChat sign-in stand-in: done</body></html>");
                    return;
                case "upgrade/package.zip":
                    // 升级包：把升级目录整个打包，升级程序解压后复制到客户端程序目录
                    if (!Directory.Exists(UpgradeDir)) break;
                    string zip = Path.Combine(Path.GetTempPath(), "MIVOVEX.upgrade." + Guid.NewGuid().ToString("N") + ".zip");
                    try
                    {
                        ZipFile.CreateFromDirectory(UpgradeDir, zip);
                        Write(ctx, 200, "application/zip", File.ReadAllBytes(zip));
                    }
                    finally { File.Delete(zip); }
                    return;
            }
            if (path.StartsWith("customer/", StringComparison.OrdinalIgnoreCase))
                Write(ctx, 200, "text/html", "<html><body>Renew/buy stand-in page. Membership is set only by StandIn/SetMembership.</body></html>");
            else
                Write(ctx, 404, "text/plain", "not found");
        }

        #region 签名
        /// <summary>
        /// 查签名：有 OpenId 时 Sig = MD5(openid+Time+Random)；否则 Sig = MD5(UserName + MD5(MD5(密码)) + Time + Random)，
        /// MD5(MD5(密码)) 即注册/改密时客户端发来并保存的值
        /// </summary>
        Acct CheckSig(NameValueCollection h)
        {
            string openid = h["OpenId"], user = h["UserName"], sig = h["Sig"], tr = h["Time"] + h["Random"];
            Acct a;
            if (!string.IsNullOrWhiteSpace(openid))
                a = accounts.FirstOrDefault(x => x.openid == openid && x.isdelete == 0 && Md5(openid + tr) == sig);
            else
                a = accounts.FirstOrDefault(x => x.username == user && x.isdelete == 0 && x.pwd != null && Md5(user + x.pwd + tr) == sig);
            if (a == null) throw new ApiError(401, "签名验证失败，请重新登录");
            return a;
        }

        /// <summary>与 SokCall 的 GetMD5Hash 相同：GB2312、去首尾空白、32 位小写十六进制</summary>
        public static string Md5(string s)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.GetEncoding("GB2312").GetBytes((s ?? "").Trim())).Select(b => b.ToString("x2")));
        }

        /// <summary>按 SokCall 的 DEncrypt 能解的方式加密：TripleDES-ECB，密钥为占位串的 MD5，Base64</summary>
        public static string Encrypt(string s)
        {
            using (var des = new TripleDESCryptoServiceProvider())
            using (var md5 = MD5.Create())
            {
                des.Key = md5.ComputeHash(Encoding.Default.GetBytes("DES_KEY_PLACEHOLDER"));
                des.Mode = CipherMode.ECB;
                var b = Encoding.Default.GetBytes(s);
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(b, 0, b.Length));
            }
        }
        #endregion

        static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : int.Parse(Setting("HttpPort", "8090"));
            int tcp = args.Length > 1 ? int.Parse(args[1]) : int.Parse(Setting("TcpPort", "8091"));
            var host = new ServiceHost();
            if (args.Length > 2) host.Broker = args[2];
            host.Start(port, tcp);
            Console.WriteLine("MIVOVEX service stand-in running; Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
