using MIVOVEX.BLL;
using MIVOVEX.Common;
using MIVOVEX.Entity.RequestParam;
using MIVOVEX.Entity.ResponseParam;
using MIVOVEX.SokCall;
using MIVOVEX.SokCall.Mqtt;
using MIVOVEX.SokCall.PriScoket;
using MIVOVEX.SokCall.SysPri;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using uPLibrary.Networking.M2Mqtt;
using Xunit;

namespace MIVOVEX.Tests
{
    /// <summary>
    /// 后台打印服务：像 SocketHelper 那样启动 SSKHander，对服务替身与 mosquitto 跑通
    /// 推送（TCP / MQTT）→ 下载任务 → 经打印管理器替身打印（gjppri/spool 里的作业文件）→ 回报结果。
    /// SokCall 的状态是进程级的（连接配置、TCP 与 MQTT 连接、已加载的打印管理器、已打印缓存），
    /// 所以像客户端一样每个进程只启动一次会话（一个主机用户，TCP 与 MQTT 两条链路）。
    /// </summary>
    [Collection("Service")]
    public class PrintServiceTests
    {
        /// <summary>
        /// Written verbatim into the job file and checked there.
        /// </summary>
        private const string Template = "{\"样式\":\"小票\"}";
        /// <summary>
        /// Static so it outlives the per-test instances xUnit creates; null until the first
        /// constructor runs.
        /// </summary>
        private static Session session;
        private readonly ServiceFixture f;
        private readonly PrinterBiz pb = new PrinterBiz();

        private static string Spool => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gjppri", "spool");

        private class Session
        {
            /// <summary>
            /// Upid is the id of the host's single printer.
            /// </summary>
            public string User, UserId, Upid;
            /// <summary>
            /// Filled from the SSKHander callback thread, so every access locks the list.
            /// </summary>
            public readonly List<SokEnumn> Events = new List<SokEnumn>();
        }

        public PrintServiceTests(ServiceFixture fixture)
        {
            f = fixture;
            // Locking on the type makes check-and-start happen once even if constructors race.
            lock (typeof(PrintServiceTests))
                if (session == null) session = Start();
        }

        /// <summary>新主机用户和它的一台打印机，再做 SocketHelper 的那一步，等到服务确认注册</summary>
        private Session Start()
        {
            if (Directory.Exists(Spool)) Directory.Delete(Spool, true);
            // An 8-hex-digit random suffix gives a user that does not exist yet, so SignIn
            // registers it.
            var s = new Session { User = "printhost" + Guid.NewGuid().ToString("N").Substring(0, 8) };
            var login = f.SignIn(s.User);
            // Registers exactly one printer for this CPU code; Single() below fails if the query
            // returns any other count.
            Assert.True(pb.InitHostPrinter(new HostPrinterParam { cpucode = "CPU-" + s.User, prilist = new List<string> { "打印机A" } }).Data);
            s.Upid = pb.QueryHostPrinterList("CPU-" + s.User, "").Data.Single().id;
            s.UserId = login.UserInfo.id;

            // The same address form SocketHelper passes: HostUrl, then ApiVersion, then a slash.
            string adr = AppConfiguration.HostUrl + AppConfiguration.ApiVersion + "/";
            // UserPwd read from INI is the DES-encrypted value SignIn stored.
            new SSKHander(login.AccountInfo.username, INIHelper.ReadSysSetIni("UserPwd"), (int)login.UserInfo.userrole, login.AccountInfo.openid, adr, login.UserInfo.id)
                .SpSokRunAsync(e => { lock (s.Events) s.Events.Add(e); });
            // OnlineReminder shows the service accepted the registration; waiting for it keeps the
            // first test from submitting before the host is reachable.
            WaitFor(() => Has(s.Events, SokEnumn.OnlineReminder));
            return s;
        }

        private static bool Has(List<SokEnumn> events, SokEnumn e)
        {
            lock (events) return events.Contains(e);
        }

        private static void WaitFor(Func<bool> done, int seconds = 10)
        {
            // Polls every 50 ms until done or the deadline, then checks once more, so a success
            // just at the deadline still passes.
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end) Thread.Sleep(50);
            Assert.True(done(), "timed out");
        }

        /// <summary>一条打印任务从手机或别的程序进入服务，由服务按 push（tcp / mqtt）推给本主机</summary>
        private string Submit(string push, string data, int copies = 1)
        {
            var r = f.StandIn("SubmitPrintTask", new { upid = session.Upid, template = Template, data, reportname = "销售单", copies, push });
            Assert.True((int)r["Code"] == 200, (string)r["Msg"]);
            // Data holds the new task id.
            return (string)r["Data"];
        }

        /// <summary>打印管理器替身为含此数据的作业写下的文件</summary>
        private static string[] Jobs(string data) =>
            Directory.Exists(Spool) ? Directory.GetFiles(Spool, "*.job").Where(p => File.ReadAllText(p).Contains(data)).ToArray() : new string[0];

        /// <summary>主机打印记录里此任务回报后的样子</summary>
        private PriTaskPageRespParam Reported(string taskId)
        {
            // SignIn rewrites the INI login, so the next call is signed as the session host
            // whatever login was stored last.
            f.SignIn(session.User);
            PriTaskPageRespParam r = null;
            // Reads page 1 with size 100 and waits until this task's printstatus is no longer 2;
            // the assignment inside the lambda keeps the last row read.
            WaitFor(() => (r = pb.HostPriTaskList(1, 100, session.Upid, null).Data.PageData.Single(t => t.id == taskId)).printstatus != 2);
            return r;
        }

        /// <summary>
        /// A fresh GUID per call keeps each task's data unique, so Jobs matches only its own file.
        /// </summary>
        private static string Data() => "{\"单号\":\"" + Guid.NewGuid().ToString("N") + "\"}";

        [Fact]
        public void A_task_pushed_over_TCP_is_printed_and_reported_as_a_success()
        {
            string data = Data();
            string id = Submit("tcp", data, 3);

            // Exactly one file shows the task was printed once.
            WaitFor(() => Jobs(data).Length == 1);
            string job = File.ReadAllText(Jobs(data)[0]);
            // Job lines are key=value ending in \n; the trailing \n in each check stops a value
            // from matching only a prefix.
            Assert.Contains("printer=打印机A\n", job);
            Assert.Contains("report=销售单\n", job);
            Assert.Contains("copies=3\n", job);
            Assert.Contains("template=" + Template + "\n", job);
            Assert.Contains("data=" + data + "\n", job);
            var r = Reported(id);
            // Status 1 with "Success" is what the host reports for a finished print.
            Assert.Equal(1, r.printstatus);
            Assert.Equal("Success", r.message);
        }

        [Fact]
        public void A_task_published_over_MQTT_to_a_host_is_printed_and_reported_as_a_success()
        {
            string data = Data();
            string id = Submit("mqtt", data);

            WaitFor(() => Jobs(data).Length == 1);
            Assert.Equal(1, Reported(id).printstatus);
        }

        [Fact]
        public void A_task_printed_once_is_not_printed_again_over_either_link()
        {
            string data = Data();
            string id = Submit("tcp", data);
            Assert.Equal(1, Reported(id).printstatus);

            // Re-sends the already printed id over both links straight from the host.
            Assert.True(f.Host.PushTasks(session.UserId, new List<string> { id }));
            Assert.True(f.Host.PublishTasks(session.UserId, new List<string> { id }));
            // A later task is printed and reported, so the repeats above have been handled by then.
            string next = Data();
            Assert.Equal(1, Reported(Submit("tcp", next)).printstatus);

            // The first task still has a single job file, so neither repeat printed.
            Assert.Single(Jobs(data));
        }

        /// <summary>
        /// 打印管理器文件不在：回报失败，带改写后的消息；放回后同一任务再推送（一次推两遍）只打印一次。
        /// 打印管理器每个进程只加载一次（PriSysApI 的单例），这里把单例清空，像新进程第一次打印那样去加载它。
        /// </summary>
        [Fact]
        public void A_print_without_the_print_manager_is_reported_as_failed_with_its_message()
        {
            // The static that caches the loaded print manager; nulling it makes the next print
            // load the manager again.
            var instance = typeof(PriSysApI).GetField("_basecprint", BindingFlags.NonPublic | BindingFlags.Static);
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gjppri");
            // Directory.Move fails if the target exists, so a leftover .off folder is removed
            // first.
            if (Directory.Exists(dir + ".off")) Directory.Delete(dir + ".off", true);
            // Moving gjppri aside takes away the print manager's files and its spool.
            Directory.Move(dir, dir + ".off");
            string data = Data(), id;
            try
            {
                instance.SetValue(null, null);
                var r = Reported(id = Submit("tcp", data));

                Assert.Equal(0, r.printstatus);
                // The failure message starts with a fixed prefix and names the missing file's
                // path.
                Assert.StartsWith("打印管理器文件丢失，", r.message);
                Assert.Contains(Path.Combine("gjppri", "Cprint.dll"), r.message);
                Assert.Empty(Jobs(data));
            }
            finally
            {
                // Put the folder back and clear the cache again, so later prints load the real
                // manager.
                Directory.Move(dir + ".off", dir);
                instance.SetValue(null, null);
            }

            // The same id twice in one push; only one job file may result.
            Assert.True(f.Host.PushTasks(session.UserId, new List<string> { id, id }));
            WaitFor(() => Jobs(data).Length == 1);
            // A later task is printed and reported, so the second copy has been handled by then.
            Assert.Equal(1, Reported(Submit("tcp", Data())).printstatus);
            Assert.Single(Jobs(data));
        }

        /// <summary>
        /// 消息服务（MqttService 单例，即会话的 MQTT 链路）的恢复：用尽重试次数后再连仍会去连；Disconnect 后再连上的链路
        /// 被代理断开（另一客户端用了同一 ClientId）时会重连，并重新订阅，MQTT 推来的任务照常打印。
        /// </summary>
        [Fact]
        public void The_MQTT_link_connects_again_after_exhausted_attempts_a_disconnect_and_a_drop()
        {
            // The session's shared MQTT link, so reconnect effects here are seen by the MQTT print
            // check at the end.
            var mq = SSKHander._MqttService;
            // Connection options reused for every reconnect and for the rival client below.
            var ob = mq._mqttOb;
            var events = new List<SokEnumn>();
            Action<SokEnumn> act = e => { lock (events) events.Add(e); };
            Func<int> online = () => { lock (events) return events.Count(e => e == SokEnumn.MQTTTCP_Online); };

            // as after five failed attempts: this call gives up, the next one connects
            typeof(MqttService).GetField("count", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mq, 5);
            // With count at 5 this call gives up and raises TCPMQTTException; the next call is
            // expected to connect, giving the first online event.
            mq.DefaultConnection(ob, act);
            Assert.True(Has(events, SokEnumn.TCPMQTTException));
            mq.DefaultConnection(ob, act);
            Assert.Equal(1, online());

            mq.Disconnect();
            // Disconnect followed by reconnect gives the second online event.
            mq.DefaultConnection(ob, act);
            Assert.Equal(2, online());
            // A second client with the same ClientId makes the broker drop the service's link; the
            // service must reconnect by itself, giving the third online event.
            new MqttClient(ob.BrokerUrl).Connect(ob.ClientId, ob.UserName, ob.Pwd, true, 60);
            WaitFor(() => online() == 3);

            // A task sent over MQTT still prints, showing the subscription was restored after the
            // drop.
            Assert.Equal(1, Reported(Submit("mqtt", Data())).printstatus);
        }

        /// <summary>
        /// SockClient：已连通时再 Connect（链路监控每次检测都会调用）保留原连接；对端关闭连接后，再 Connect 建立新连接。
        /// </summary>
        [Fact]
        public void A_socket_client_keeps_its_live_link_and_connects_anew_once_the_server_closed_it()
        {
            // Port 0 lets the system pick a free port.
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            int port = ((IPEndPoint)server.LocalEndpoint).Port;
            try
            {
                var client = new SockClient();
                Assert.True(client.Connect("127.0.0.1", port, e => { }));
                // Accepted so this end can close it later.
                var first = server.AcceptTcpClient();
                Assert.True(client.Connect("127.0.0.1", port, e => { }));
                // Nothing queued shows the second Connect kept the live socket instead of opening
                // another.
                Assert.False(server.Pending());

                first.Close();
                // Connect may need several calls before it sees the closed link, so it is retried
                // until a new connection is queued.
                WaitFor(() => client.Connect("127.0.0.1", port, e => { }) && server.Pending());
            }
            finally
            {
                server.Stop();
            }
        }

        /// <summary>同一用户从另一条连接再注册，服务向旧连接发 S_QReset，旧连接的回调收到 ForcedOffline（用另一用户，不动主会话）</summary>
        [Fact]
        public void The_same_user_registering_from_another_link_forces_the_first_offline()
        {
            // A random user id unrelated to the session's user.
            string userid = Guid.NewGuid().ToString("N");
            var events = new List<SokEnumn>();
            var first = new SupSkt("127.0.0.1", f.TcpPort, e => { lock (events) events.Add(e); });
            Assert.Equal("success", first.Register(userid));
            WaitFor(() => Has(events, SokEnumn.OnlineReminder));

            // A second registration with the same id.
            Assert.Equal("success", new SupSkt("127.0.0.1", f.TcpPort, e => { }).Register(userid));

            WaitFor(() => Has(events, SokEnumn.ForcedOffline));
        }

        /// <summary>
        /// 服务不应答：SpSokRunAsync 抛出 ConfigHost 的消息。SokCall 的 HttpClient 每个进程只建一次（首次的地址），
        /// 这里把它清空，像新进程那样按新地址建立，结束后再清空并还原会话的设置。
        /// </summary>
        [Fact]
        public void The_service_not_answering_gives_ConfigHost_s_message()
        {
            // The static HttpClient field is reached by type name through reflection.
            var client = typeof(SSKHander).Assembly.GetType("MIVOVEX.SokCall.Services.BaseServices").GetField("client", BindingFlags.NonPublic | BindingFlags.Static);
            var login = f.SignIn(session.User);
            // A port that was found free and released, so nothing answers there.
            string pwd = INIHelper.ReadSysSetIni("UserPwd"), dead = "http://127.0.0.1:" + ServiceFixture.FreePort() + "/v1/";
            try
            {
                client.SetValue(null, null);
                var sh = new SSKHander(login.AccountInfo.username, pwd, (int)login.UserInfo.userrole, login.AccountInfo.openid, dead, login.UserInfo.id);

                // Assert.Throws needs exactly Exception, not a subtype.
                var ex = Assert.Throws<Exception>(() => sh.SpSokRunAsync(e => { }));
                Assert.Equal("网络请求异常,获取配置信息失败.", ex.Message);
            }
            finally
            {
                client.SetValue(null, null);
                // Constructed only, never run, to put the session's address and credentials back.
                new SSKHander(login.AccountInfo.username, pwd, (int)login.UserInfo.userrole, login.AccountInfo.openid, f.HostUrl + "v1/", login.UserInfo.id);
            }
        }
    }
}
