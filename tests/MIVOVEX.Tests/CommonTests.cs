/*
 * Runs the client's shared helpers against a throwaway HTTP listener. Most tests store login data
 * through INIHelper and call Serve to answer every request with a fixed status and body. They then
 * check both the ApiResult that came back and the method, path, headers and body the listener
 * recorded. Serve points the config's HostUrl at the listener through SetHostUrl, and Dispose
 * closes the listener and writes the saved HostUrl back. The seen* fields are written on the
 * listener thread and read only after the synchronous SendApi call has returned. The remaining
 * tests cover page counts, cloning, enum show names and mobile number checks.
 */
using MIVOVEX.BLL;
using MIVOVEX.Common;
using MIVOVEX.Common.API;
using MIVOVEX.Entity;
using MIVOVEX.Entity.Enum;
using MIVOVEX.Entity.ResponseParam;
using MIVOVEX.SokCall.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;

namespace MIVOVEX.Tests
{
    /// <summary>
    /// Common 的规则：密码存储与签名和 SokCall 一致、INI 默认值、SendApi 的回复处理、
    /// 分页与克隆（按视图模型的用法）、枚举显示名、手机号校验
    /// </summary>
    public class CommonTests : IDisposable
    {
        /// <summary>
        /// Read when xUnit builds the instance for a test, before any Serve or SetHostUrl call, so
        /// Dispose can put it back.
        /// </summary>
        private readonly string savedHostUrl = AppConfiguration.HostUrl;
        private HttpListener listener;

        /// <summary>
        /// 监听端收到的最后一个请求
        /// </summary>
        private string seenMethod, seenPath, seenBody;
        /// <summary>
        /// Cast from Request.Headers so tests can index headers by name; a header that was not sent
        /// reads as null, which the AccountLogin test relies on for Sig.
        /// </summary>
        private WebHeaderCollection seenHeaders;

        public void Dispose()
        {
            // Listener stays null in tests that never call Serve.
            if (listener != null)
            {
                // Closing makes the blocked GetContext on the Serve thread throw, which ends that
                // thread through its catch.
                listener.Close();
            }
            SetHostUrl(savedHostUrl);
        }

        /// <summary>
        /// 改写测试配置中的 HostUrl 并刷新（AppConfiguration 每次访问都重新读取）
        /// </summary>
        internal static void SetHostUrl(string url)
        {
            // Opens the test host's own config file as an editable Configuration, because
            // ConfigurationManager.AppSettings itself is read-only.
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            // HostUrl must already be a key in appSettings; only its Value is replaced.
            config.AppSettings.Settings["HostUrl"].Value = url;
            // Modified writes back only the settings that changed.
            config.Save(ConfigurationSaveMode.Modified);
            // Without the refresh, the next read would come from the cached section and still
            // return the old URL.
            ConfigurationManager.RefreshSection("appSettings");
            // Mono 的 RefreshSection 不重新读文件：丢弃它缓存的配置（.NET Framework 上没有这些字段）
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null);
            // Both lookups use ?. so on a runtime without these private fields the two lines do
            // nothing.
            system?.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(system, null);
        }

        /// <summary>
        /// 在 127.0.0.1 的空闲端口上应答每个请求（固定状态码与正文），并把 HostUrl 指向它
        /// </summary>
        private void Serve(int status, string body)
        {
            // The port is found by briefly binding port 0 and releasing it.
            int port = ServiceFixture.FreePort();
            listener = new HttpListener();
            // HttpListener prefixes must end with a slash.
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Requests are handled one at a time in an endless loop; only closing the listener
            // breaks it.
            var thread = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext ctx = listener.GetContext();
                        // The recorded fields are overwritten on each request, so after a call
                        // that sends several requests only the last one is visible.
                        seenMethod = ctx.Request.HttpMethod;
                        seenPath = ctx.Request.Url.AbsolutePath;
                        seenHeaders = (WebHeaderCollection)ctx.Request.Headers;
                        using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        {
                            seenBody = reader.ReadToEnd();
                        }
                        // Every request gets the same body; the content type is picked from a
                        // leading '<', so the 502 page goes out as text/html and JSON as
                        // application/json.
                        byte[] bytes = Encoding.UTF8.GetBytes(body);
                        ctx.Response.StatusCode = status;
                        ctx.Response.ContentType = body.StartsWith("<") ? "text/html" : "application/json";
                        // Setting the length lets an empty body (the 404 case) go out as a
                        // zero-length reply.
                        ctx.Response.ContentLength64 = bytes.Length;
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        ctx.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // 监听关闭
                }
            });
            // Background, so a thread still blocked in GetContext never keeps the test process
            // alive.
            thread.IsBackground = true;
            thread.Start();
            // HostUrl is switched only after the listener has started, so the first request cannot
            // reach a port that is not yet open.
            SetHostUrl("http://127.0.0.1:" + port + "/");
        }

        #region 密码存储与签名
        /// <summary>
        /// 记住的密码由 Common 的 DESEncrypt 写入 INI，由 SokCall 的 DEncrypt 读回；
        /// SendApi 的 Sig 头与 SokCall 按同一账号、时间、随机数算出的签名相同
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SendApi_signs_the_stored_login_as_SokCall_does(bool isWechatLogin)
        {
            // Mixes ASCII, a space and CJK text so the round trip covers multi-byte UTF-8.
            const string pwd = "Pass 密码123";
            string stored = DESEncrypt.Encrypt(pwd);
            // Encrypting with one library and decrypting with the other shows the two
            // implementations are compatible.
            Assert.NotEqual(pwd, stored);
            Assert.Equal(pwd, DEncrypt.Decrypt(stored));

            // SendApi reads these INI keys when it builds headers, so they are written before the
            // call; bool.ToString gives "True"/"False", lowered here.
            INIHelper.WriteSysSetIni("IsWechatLogin", isWechatLogin.ToString().ToLower());
            INIHelper.WriteSysSetIni("UserName", "alice");
            INIHelper.WriteSysSetIni("UserPwd", stored);
            INIHelper.WriteSysSetIni("WxOpenId", "oWx-123");
            Serve(200, "{\"Code\":200,\"Msg\":\"ok\",\"Data\":null}");

            // The path asserted below shows SendApi builds the URL as "v1/" + controller + "/" +
            // action.
            ApiResult<object> result = SendApi.HttpRequestFunc<object>("Account", "GetUserInfo", MethodEnum.Get);

            Assert.Equal(200, result.Code);
            Assert.Equal("/v1/Account/GetUserInfo", seenPath);
            // Time and Random are taken from the request itself, so the expected signature is
            // rebuilt with exactly the values SendApi sent.
            string time = seenHeaders["Time"], random = seenHeaders["Random"];
            // 32 lowercase hex digits, the form of an MD5 digest.
            Assert.Matches("^[0-9a-f]{32}$", seenHeaders["Sig"]);
            if (isWechatLogin)
            {
                Assert.Equal("oWx-123", seenHeaders["OpenId"]);
                // WeChat login signs openid + time + random and sends the openid in its own
                // header.
                Assert.Equal(("oWx-123" + time + random).GetMD5Hash(), seenHeaders["Sig"]);
            }
            else
            {
                // SokCall: QuSig(username, DEncrypt.Decrypt(openid).GetMD5Hash().GetMD5Hash(), time, random)
                string pwdHash = DEncrypt.Decrypt(stored).GetMD5Hash().GetMD5Hash();
                Assert.Equal("alice", seenHeaders["UserName"]);
                // Account login signs username + double-hashed password + time + random.
                Assert.Equal(("alice" + pwdHash + time + random).GetMD5Hash(), seenHeaders["Sig"]);
            }
        }

        /// <summary>
        /// 账号登录发送的密码是 EncryptMD5 两次（与 SokCall 的 GetMD5Hash 两次相同）；
        /// 登录结果按 LoginHelper 的用法深拷贝进缓存
        /// </summary>
        [Fact]
        public void AccountLogin_sends_the_double_hash_and_its_reply_clones_deeply()
        {
            // The reply nests AccountInfo and UserInfo under Data, and createdtime is an ISO
            // timestamp, so the clone check below covers a parsed DateTime.
            Serve(200, "{\"Code\":200,\"Msg\":\"\",\"Data\":{\"AccountInfo\":{\"id\":\"a1\",\"username\":\"alice\",\"openid\":\"oWx\",\"ismodify\":1,\"guide\":true,\"createdtime\":\"2024-05-06T07:08:09\"},\"UserInfo\":{\"id\":\"u1\",\"nickname\":\"小明\"}}}");

            ApiResult<LoginRespParam> result = new LoginBiz().AccountLogin("alice", "密码1");

            Assert.Equal("/v1/Account/RegisterOrLogin", seenPath);
            Assert.Equal("POST", seenMethod);
            // RegisterOrLogin goes out with no Sig header at all.
            Assert.Null(seenHeaders["Sig"]);
            JObject body = JObject.Parse(seenBody);
            Assert.Equal("alice", (string)body["username"]);
            // The body carries the double MD5 of the password, not the password itself.
            Assert.Equal("密码1".GetMD5Hash().GetMD5Hash(), (string)body["pwd"]);

            Assert.Equal(200, result.Code);
            AccountEntity source = result.Data.AccountInfo;
            // Clone must return a separate object whose fields all match the source, the DateTime
            // included.
            AccountEntity copy = CloneEntity.Clone<AccountEntity>(source);
            Assert.NotSame(source, copy);
            Assert.Equal(new object[] { "a1", "alice", "oWx", 1, true, new DateTime(2024, 5, 6, 7, 8, 9) },
                new object[] { copy.id, copy.username, copy.openid, copy.ismodify, copy.guide, copy.createdtime });
            // Changing the copy leaves the source unchanged, so the two objects do not share this
            // field.
            copy.username = "bob";
            Assert.Equal("alice", source.username);
            // Type argument inferred from UserInfo.
            Assert.Equal("小明", CloneEntity.Clone(result.Data.UserInfo).nickname);
            // A null source gives a null copy rather than an exception.
            Assert.Null(CloneEntity.Clone<AccountEntity>(null));
        }
        #endregion

        /// <summary>
        /// INI：缺少或为空的值返回默认值（调用方用 Convert.ToBoolean 解析），否则返回写入的值
        /// </summary>
        [Fact]
        public void INIHelper_returns_the_default_for_missing_or_empty_values()
        {
            // INI 文件在程序目录下；删除后从无文件开始
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SysSet.ini"));
            // A key used only by this test.
            const string key = "CommonTestsKey";
            Assert.Equal("false", INIHelper.ReadSysSetIni(key, "false"));
            // Without a default, a missing key reads as an empty string.
            Assert.Equal(string.Empty, INIHelper.ReadSysSetIni(key));

            // An empty stored value still yields the default: "" with default "true" reads "true",
            // which Convert.ToBoolean turns into true.
            INIHelper.WriteSysSetIni(key, string.Empty);
            Assert.True(Convert.ToBoolean(INIHelper.ReadSysSetIni(key, "true")));

            // A non-empty stored value wins over the default.
            INIHelper.WriteSysSetIni(key, "false");
            Assert.Equal("false", INIHelper.ReadSysSetIni(key, "true"));
            // Spaces and CJK text survive the write and read unchanged.
            INIHelper.WriteSysSetIni(key, "用户 名");
            Assert.Equal("用户 名", INIHelper.ReadSysSetIni(key));
        }

        #region SendApi 的回复处理
        /// <summary>
        /// 业务失败（Data 为空）、HTML 错误页、空正文：都得到状态码与消息，Data 为默认值
        /// </summary>
        [Theory]
        [InlineData(200, "{\"Code\":401,\"Msg\":\"签名错误\",\"Data\":null}", 401, "签名错误")]
        [InlineData(502, "<html><head><title>502 Bad Gateway</title></head><body>nginx</body></html>", 502, null)]
        [InlineData(404, "", 404, null)]
        public void SendApi_turns_each_reply_into_a_code_and_message(int status, string body, int code, string msg)
        {
            // Selects the account signing path, so no WeChat openid is needed.
            INIHelper.WriteSysSetIni("IsWechatLogin", "false");
            Serve(status, body);

            // A static call that goes out as PUT.
            ApiResult<CheckUnRespParam> result = LoginBiz.CheckUsernameAndSendVCode("13800000000");

            Assert.Equal("PUT", seenMethod);
            // Code comes from the JSON Code when the body parses (401, although HTTP said 200).
            // Otherwise it comes from the HTTP status (502, 404).
            Assert.Equal(code, result.Code);
            Assert.Null(result.Data);
            // Even when no message can be read from the body, Msg is still filled.
            Assert.False(string.IsNullOrEmpty(result.Msg));
            // Only the JSON case has an exact message to compare.
            if (msg != null)
            {
                Assert.Equal(msg, result.Msg);
            }
        }

        /// <summary>
        /// 连接失败：500 与“网络请求失败,请重试”
        /// </summary>
        [Fact]
        public void SendApi_reports_a_failed_connection()
        {
            // The port was found free and then released, so nothing listens there and the
            // connection fails.
            SetHostUrl("http://127.0.0.1:" + ServiceFixture.FreePort() + "/");

            ApiResult<bool> result = new LoginBiz().HostRecoveryInit();

            // A failed connection is reported as code 500 rather than thrown.
            Assert.Equal(500, result.Code);
            Assert.Equal("网络请求失败,请重试", result.Msg);
        }

        /// <summary>
        /// 打印记录分页：按 PrintRecordWinViewModel 的用法取页数（用服务端返回的页大小）、来源显示名
        /// </summary>
        [Fact]
        public void Print_record_page_gives_pages_and_source_names()
        {
            // The reply's PageSize of 10 differs from the 20 requested; the page count must use
            // the server's value: ceil(23/10) = 3, where 20 would give 2.
            Serve(200, "{\"Code\":200,\"Msg\":\"\",\"Data\":{\"PageSize\":10,\"PageIndex\":3,\"DataSize\":23,\"PageData\":[{\"id\":\"r1\",\"printstatus\":1,\"tasksource\":2},{\"id\":\"r2\",\"printstatus\":0}]}}");

            ApiResult<PageResponse<PriTaskPageRespParam>> result = new PrinterBiz().HostPriTaskList(3, 20, "up1", "", (int)PrintState.All, (int)TaskSourceEnum.All);

            Assert.Equal("/v1/PriTaskQuy/HostPriTaskList", seenPath);
            PageResponse<PriTaskPageRespParam> page = result.Data;
            Assert.Equal(3, Convert.ToInt32(Math.Ceiling(Convert.ToDouble(page.DataSize) / Convert.ToDouble(page.PageSize))));
            // Rows keep the server's order.
            Assert.Equal(new[] { "r1", "r2" }, page.PageData.Select(p => p.id));
            // r2 has no tasksource in the JSON, so it deserializes to 0, whose show name is
            // checked here.
            Assert.Equal("未知来源", EnumUtility.GetShowName(typeof(TaskSourceEnum), (int)page.PageData[1].tasksource));
        }
        #endregion

        /// <summary>
        /// 来源筛选列表：每个来源一项（值 → [ShowName]），按值排序时“全部”在前；未定义的值没有名称
        /// </summary>
        [Fact]
        public void EnumUtility_lists_task_sources_by_show_name()
        {
            Dictionary<int, string> dic = EnumUtility.ToDictionary(typeof(TaskSourceEnum));

            // Exactly the five values -1 to 3, one entry each.
            Assert.Equal(new[] { -1, 0, 1, 2, 3 }, dic.Keys.OrderBy(k => k));
            // The lowest key, -1, carries the "all" name, so an ordered list puts it first.
            Assert.Equal("全部", dic.OrderBy(kv => kv.Key).First().Value);
            Assert.Equal("未知来源", dic[0]);
            // An undefined value such as 9 gives an empty string rather than throwing.
            Assert.Equal(string.Empty, EnumUtility.GetShowName(typeof(TaskSourceEnum), 9));
        }

        /// <summary>
        /// 手机号：11 位、1 开头、第二位 3-9
        /// </summary>
        [Theory]
        [InlineData("13812345678", true)]
        [InlineData("19912345678", true)]
        [InlineData("12812345678", false)]
        [InlineData("1381234567", false)]
        [InlineData("138123456789", false)]
        [InlineData("1381234567a", false)]
        [InlineData(" 13812345678", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void RegexCheck_accepts_only_11_digit_mobile_numbers(string telNo, bool valid)
        {
            // Rejects a second digit of 2, ten or twelve digits, a letter, a leading space, empty
            // and null; null must give false, not an exception.
            Assert.Equal(valid, RegexCheck.CheckTelNo(telNo));
        }
    }
}
