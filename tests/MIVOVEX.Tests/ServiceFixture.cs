using MIVOVEX.BLL;
using MIVOVEX.Common;
using MIVOVEX.Entity.ResponseParam;
using MIVOVEX.Service;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace MIVOVEX.Tests
{
    /// <summary>
    /// 服务替身夹具：在 127.0.0.1 的空闲端口上进程内启动 stubs/MIVOVEX.Service，把测试配置的 appSettings HostUrl
    /// 指向它，并清空客户端 INI（SysSet.ini）。用法：类上加 [Collection("Service")]，构造函数收 ServiceFixture。
    ///   Host / HttpPort / TcpPort      运行中的服务替身及其端口（TCP 推送端口即 YuQurTcpConfig 给出的 Port）
    ///   HostUrl                        "http://127.0.0.1:{HttpPort}/"；SokCall 的地址为 HostUrl + "v1/"
    ///   SetHostUrl(url)                改写 appSettings HostUrl 并刷新（Dispose 时恢复原值）
    ///   ResetIni()                     像 LoginHelper.InitINIFile 那样清空 INI 各键
    ///   SignIn(user, pwd)              经 LoginBiz.AccountLogin 登录（新账号即注册），并像 AccountLoginViewModel 那样写 INI
    ///                                  （UserName、DESEncrypt 后的 UserPwd、IsWechatLogin=false），之后的 BLL 调用以此账号签名
    ///   WxCode(wxid)                   打开微信扫码替身页，取回一个一次性授权码（同一 wxid 即同一微信用户）
    ///   StandIn(action, body)          不签名地调用替身专用接口："SetMembership"（username, buyqty, vipbegintime, vipendtime）、
    ///                                  "SubmitPrintTask"（upid 或 printercode, userid, nickname, template, data, reportname,
    ///                                  copies, tasksource, ordercode, push = "tcp"|"mqtt"），返回 {Code, Msg, Data}
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        /// <summary>
        /// Read before the constructor changes HostUrl, so Dispose can put it back.
        /// </summary>
        private readonly string savedHostUrl = AppConfiguration.HostUrl;
        private readonly object logLock = new object();

        public ServiceHost Host { get; } = new ServiceHost();
        /// <summary>
        /// Property initializers run before the constructor body, so both ports are chosen before
        /// Start.
        /// </summary>
        public int HttpPort { get; } = FreePort();
        public int TcpPort { get; } = FreePort();
        public string HostUrl => "http://127.0.0.1:" + HttpPort + "/";

        public ServiceFixture()
        {
            // The log is started fresh for each run.
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service.log");
            File.Delete(log);
            // The lock keeps appends from concurrent Log calls from interleaving.
            Host.Log = s => { lock (logLock) File.AppendAllText(log, DateTime.Now.ToString("HH:mm:ss.fff ") + s + Environment.NewLine); };
            // The host is started before HostUrl points at it.
            Host.Start(HttpPort, TcpPort);
            SetHostUrl(HostUrl);
            ResetIni();
        }

        public void Dispose()
        {
            Host.Stop();
            SetHostUrl(savedHostUrl);
        }

        public static int FreePort()
        {
            // Binding port 0 gets a system-chosen port; stopping releases it for the caller to
            // bind.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>同 CommonTests.SetHostUrl（OpenMappedExeConfiguration + Save + RefreshSection，另丢弃 Mono 的配置缓存）</summary>
        public void SetHostUrl(string url) => CommonTests.SetHostUrl(url);

        public void ResetIni()
        {
            // Keys are set to empty, not removed; ReadSysSetIni treats an empty value like a
            // missing one.
            foreach (var key in new[] { "IsWechatLogin", "WxOpenId", "UserName", "UserPwd", "WxBind", "AutoLogin", "RememberPwd" })
                INIHelper.WriteSysSetIni(key, string.Empty);
        }

        public LoginRespParam SignIn(string user, string pwd = "Pw-123456")
        {
            var result = new LoginBiz().AccountLogin(user, pwd);
            Assert.True(result.Code == 200, result.Msg);
            INIHelper.WriteSysSetIni("UserName", user);
            // Stored encrypted, the same form the login view writes and SSKHander later reads.
            INIHelper.WriteSysSetIni("UserPwd", DESEncrypt.Encrypt(pwd));
            INIHelper.WriteSysSetIni("IsWechatLogin", "false");
            return result.Data;
        }

        public string WxCode(string wxid)
        {
            using (var http = new HttpClient())
            {
                string page = http.GetStringAsync(HostUrl + "wx/qrconnect?redirect_uri=" + Uri.EscapeDataString(HostUrl + "wx/callback") + "&state=t&wxid=" + wxid).Result;
                return Regex.Match(page, "code=([0-9a-f]{32})").Groups[1].Value;
            }
        }

        public JObject StandIn(string action, object body)
        {
            using (var http = new HttpClient())
            {
                var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                // Posts without signing headers and parses the reply as JSON whatever its HTTP
                // status.
                return JObject.Parse(http.PostAsync(HostUrl + "v1/StandIn/" + action, content).Result.Content.ReadAsStringAsync().Result);
            }
        }
    }

    /// <summary>
    /// xUnit creates one ServiceFixture shared by every class in the Service collection and runs
    /// those classes one after another.
    /// </summary>
    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
