/*
 * Drives the client's business-layer classes (LoginBiz, MainBiz, PrinterBiz, OpenBiz) against a
 * running service host owned by the shared ServiceFixture, and checks the Code and Data of each
 * ApiResult. Each test first signs in through the fixture, which saves the credentials that later
 * BLL calls sign with. The account that a later call acts for is therefore whichever account
 * signed in last. The helpers build setups in a fixed order: NewHost registers three printers and
 * grants membership, Shared shares one of them and sets auto-audit, and Join requests that printer
 * as the account signed in at that moment. Membership and print tasks are created by calling the
 * service's own routes through StandIn. The xUnit collection makes these tests run one after
 * another, so no two tests change the saved INI settings at the same time.
 */
using MIVOVEX.BLL;
using MIVOVEX.Common;
using MIVOVEX.Common.API;
using MIVOVEX.Entity.Enum;
using MIVOVEX.Entity.RequestParam;
using MIVOVEX.Entity.ResponseParam;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Xunit;

namespace MIVOVEX.Tests
{
    /// <summary>
    /// 每个 BLL 调用经服务替身走一遍，按客户端的调用方式（先登录并写 INI，SendApi 以其签名）
    /// </summary>
    [Collection("Service")]
    public class BizTests
    {
        /// <summary>
        /// Shared by every test in the collection, so accounts and printers built by earlier tests
        /// stay on the service; unique names from U keep tests from seeing each other's data.
        /// </summary>
        private readonly ServiceFixture f;
        /// <summary>
        /// Carries no account of its own: the tests at 451 and 533 show that each call signs with
        /// whatever password is saved in the INI at that moment.
        /// </summary>
        private readonly PrinterBiz pb = new PrinterBiz();
        private readonly MainBiz mb = new MainBiz();
        private static readonly Random rnd = new Random();

        public BizTests(ServiceFixture fixture)
        {
            f = fixture;
        }

        /// <summary>
        /// Appends the first 8 hex digits of a new GUID, so U("acc") gives a name such as "acc"
        /// followed by 8 hex characters, new on every call.
        /// </summary>
        private static string U(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Next's upper bound is exclusive, so the suffix runs from 10000000 to 99999998 and the
        /// number always has 11 digits; a second call is used as a phone that is bound to no
        /// account.
        /// </summary>
        private static string Tel() => "139" + rnd.Next(10000000, 99999999);

        /// <summary>新主机：本机三台打印机，已付费 quota 台、会员一个月</summary>
        private List<HostPriRespParam> NewHost(string user, int quota = 1)
        {
            // Signs in before registering, so the printers belong to this user.
            f.SignIn(user);
            // Derives the CPU code and MAC from the user name, so QueryHostPrinterList can find
            // this host's printers again with the same strings.
            Assert.True(pb.InitHostPrinter(new HostPrinterParam { cpucode = "CPU-" + user, mac = "MAC-" + user, prilist = new List<string> { "P-A", "P-B", "P-C" } }).Data);
            // Membership goes straight to the service rather than through the BLL; quota is how
            // many printers may be shared at once, as the 403 at 616 shows once one printer is
            // shared under a quota of 1.
            Assert.Equal(200, (int)f.StandIn("SetMembership", new { username = user, buyqty = quota, vipendtime = DateTime.Now.AddMonths(1) })["Code"]);
            return pb.QueryHostPrinterList("CPU-" + user, "MAC-" + user).Data;
        }

        /// <summary>主机共享一台打印机，返回其 id 与编号</summary>
        private HostPriRespParam Shared(string user, bool autoAudit = false)
        {
            // Picks the printer by name, because the list comes back with shared printers first
            // (see 618), not in the order of registration.
            var p = NewHost(user).First(x => x.printername == "P-A");
            Assert.Equal(200, pb.HostQuickShared(p.id).Code);
            // False leaves later join requests pending (state 0); true approves them at once.
            Assert.Equal(200, mb.ChangeAutoAudit(autoAudit).Code);
            return p;
        }

        /// <summary>扩展机按编号查到打印机并请求加入</summary>
        private ApiResult<ExtendJionRespParam> Join(string printercode)
        {
            var found = pb.SearchYunPrinterInfo(printercode).Data;
            // The joining user id is read from the current sign-in, so the caller must sign in as
            // the extension before calling Join.
            return pb.ExtendJionPriterList(new ExtendJionPriParam { upid = found.id, creatorid = found.creatorid, userid = mb.GetUserInfo().Data.UserInfo.id });
        }

        [Fact]
        public void AccountLogin_RegistersNewAccount_RefusesWrongPassword_AndSignsWithSavedPassword()
        {
            string user = U("acc");
            // An unknown user name registers a new account, which starts with ismodify 0.
            var first = new LoginBiz().AccountLogin(user, "Secret-1");
            Assert.Equal(200, first.Code);
            Assert.Equal(0, first.Data.AccountInfo.ismodify);
            Assert.Equal(user, first.Data.AccountInfo.username);
            // The name now exists, so a different password is refused with 401 instead of
            // registering again.
            Assert.Equal(401, new LoginBiz().AccountLogin(user, "Secret-2").Code);

            f.SignIn(user, "Secret-1");
            Assert.Equal(first.Data.UserInfo.id, mb.GetUserInfo().Data.UserInfo.id);
            // Overwriting the saved password makes the next signed call fail with 401 and null
            // Data, with no new login involved.
            INIHelper.WriteSysSetIni("UserPwd", DESEncrypt.Encrypt("Secret-2"));
            var refused = mb.GetUserInfo();
            Assert.Equal(401, refused.Code);
            Assert.Null(refused.Data);
        }

        /// <summary>LoginBiz 的机器码（WMI、注册表）在 Mono 下取不到，CSN 为空串；其余照客户端走</summary>
        [Fact]
        public void WeChatLogin_CodeWorksOnce_ThenAutoLoginByOpenId()
        {
            // Each code from WxCode works once (see 466); a fresh code for the same WeChat id logs
            // into the same user again (467).
            string wxid = U("wx"), code = f.WxCode(wxid);
            var login = new LoginBiz().WeChatLogin(code);
            Assert.Equal(200, login.Code);
            string openid = login.Data.AccountInfo.openid;
            Assert.False(string.IsNullOrEmpty(openid));
            Assert.Equal(400, new LoginBiz().WeChatLogin(code).Code);
            Assert.Equal(login.Data.UserInfo.id, new LoginBiz().WeChatLogin(f.WxCode(wxid)).Data.UserInfo.id);

            // WechatAutoLogin is called after these two keys are saved, so that call and the
            // GetUserInfo check after it run with them in place.
            INIHelper.WriteSysSetIni("IsWechatLogin", "true");
            INIHelper.WriteSysSetIni("WxOpenId", openid);
            var auto = new LoginBiz().WechatAutoLogin(openid);
            Assert.Equal(200, auto.Code);
            Assert.Equal(login.Data.UserInfo.id, auto.Data.UserInfo.id);
            Assert.Equal(200, mb.GetUserInfo().Code);
            Assert.Equal(401, new LoginBiz().WechatAutoLogin("o-unknown").Code);
            // Restores the INI so that these WeChat settings do not carry into later tests in the
            // collection.
            f.ResetIni();
        }

        [Fact]
        public void ChangeWeChat_BindsTheScannedWeChat_OnlyToOneAccount()
        {
            f.SignIn(U("tie"));
            string wxid = U("wx"), code = f.WxCode(wxid);
            var tied = mb.WechatChangeTies(code);
            Assert.Equal(200, tied.Code);
            Assert.False(string.IsNullOrEmpty(tied.Data.AccountInfo.openid));
            // A bind code that has already been used is refused with 400.
            Assert.Equal(400, mb.WechatChangeTies(code).Code);

            f.SignIn(U("tie"));
            // Even with a fresh code, a WeChat id that is already bound to one account cannot be
            // bound to a second account.
            Assert.Equal(400, mb.WechatChangeTies(f.WxCode(wxid)).Code);
        }

        [Fact]
        public void SetUserRole_NewAccountCanChooseItsRole()
        {
            var user = f.SignIn(U("role"));
            // A new account starts as Host; SetUserRole(false) changes it to Extend, and the
            // change is kept on the server (499).
            Assert.Equal(UserRole.Host, user.UserInfo.userrole);
            Assert.Equal(UserRole.Extend, mb.SetUserRole(false).Data.UserInfo.userrole);
            Assert.Equal(UserRole.Extend, mb.GetUserInfo().Data.UserInfo.userrole);
            Assert.Equal(UserRole.Host, mb.SetUserRole(true).Data.UserInfo.userrole);
        }

        [Fact]
        public void ForgottenPassword_CodeSentToBoundPhone_ResetOnce_LoginWithNewPassword()
        {
            string user = U("fp"), tel = Tel();
            var account = f.SignIn(user, "Old-pwd");
            Assert.True(mb.BindingTelPhone(tel).Data);
            // Clears the saved sign-in, so the reset calls below run with no logged-in account.
            f.ResetIni();

            // Resetting before a code check has passed is refused with 400.
            Assert.Equal(400, LoginBiz.ResetAccountPwd(account.AccountInfo.id, "New-pwd").Code);
            Assert.Equal(404, LoginBiz.CheckUsernameAndSendVCode(Tel()).Code);
            var check = LoginBiz.CheckUsernameAndSendVCode(tel);
            Assert.Equal(200, check.Code);
            Assert.Equal(user, check.Data.username);
            Assert.Matches("^[0-9]{6}$", check.Data.vcode);
            Assert.True(LoginBiz.ResetAccountPwd(check.Data.accountid, "New-pwd").Data);
            // One successful check allows only one reset; a second reset is refused.
            Assert.Equal(400, LoginBiz.ResetAccountPwd(check.Data.accountid, "Other-pwd").Code);

            Assert.Equal(401, new LoginBiz().AccountLogin(user, "Old-pwd").Code);
            // ismodify becomes 1 once the password has been changed.
            Assert.Equal(1, new LoginBiz().AccountLogin(user, "New-pwd").Data.AccountInfo.ismodify);
        }

        [Fact]
        public void ChangePassword_NeedsTheOldOne_ThenSignsWithTheNewOne()
        {
            string user = U("cp");
            f.SignIn(user, "Pwd-1");
            Assert.Equal(400, MainBiz.ChangeAccountPwd("Pwd-x", "Pwd-2").Code);
            Assert.Equal(1, MainBiz.ChangeAccountPwd("Pwd-1", "Pwd-2").Data.AccountInfo.ismodify);

            // The INI still holds Pwd-1 after the change, so signed calls fail until the new
            // password is saved at 533.
            Assert.Equal(401, mb.GetUserInfo().Code);
            INIHelper.WriteSysSetIni("UserPwd", DESEncrypt.Encrypt("Pwd-2"));
            Assert.Equal(200, mb.GetUserInfo().Code);
            Assert.Equal(401, new LoginBiz().AccountLogin(user, "Pwd-1").Code);
        }

        [Fact]
        public void EditNickName_IsKept()
        {
            f.SignIn(U("nick"));
            Assert.True(mb.EditNickNameInfo("前台小王").Data);
            Assert.Equal("前台小王", mb.GetUserInfo().Data.UserInfo.nickname);
        }

        [Fact]
        public void BindPhone_WithSentCode_OnePhoneOneAccount()
        {
            string tel = Tel();
            f.SignIn(U("tel"));
            // The code is returned in Data as six digits; BindingTelPhone itself takes only the
            // phone.
            Assert.Matches("^[0-9]{6}$", new OpenBiz().SendValidCode(tel).Data);
            Assert.True(mb.BindingTelPhone(tel).Data);
            Assert.Equal(tel, mb.GetUserInfo().Data.UserInfo.telno);

            f.SignIn(U("tel"));
            // One phone binds to only one account.
            Assert.Equal(400, mb.BindingTelPhone(tel).Code);
        }

        [Fact]
        public void CorrelateAccount_MovesPrintersToTheNewAccount_AndRetiresTheOldOne()
        {
            string newUser = U("new"), oldUser = U("old"), tel = Tel();
            var fresh = f.SignIn(newUser);
            mb.BindingTelPhone(tel);
            // NewHost signs in as oldUser, so the lookup and the linking below run as the old
            // account.
            NewHost(oldUser);

            Assert.Equal(404, mb.GetSaasCustInfo(Tel()).Code);
            var cust = mb.GetSaasCustInfo(tel).Data;
            // Looking up by the phone gives the id of the new account that bound it.
            Assert.Equal(fresh.UserInfo.id, cust.custid);
            Assert.True(mb.RelatedAccountInfo(cust.custid).Data);

            // Pw-123456 is the password the fixture signs in with (see Report); after linking, the
            // old account's login is refused with 403.
            Assert.Equal(403, new LoginBiz().AccountLogin(oldUser, "Pw-123456").Code);
            f.SignIn(newUser);
            Assert.Equal(cust.custid, mb.GetUserInfo().Data.UserInfo.saasuserid);
            // The old host's three printers now list under the new account when looked up by CPU
            // code, with an empty MAC.
            Assert.Equal(3, pb.QueryHostPrinterList("CPU-" + oldUser, "").Data.Count);
        }

        [Fact]
        public void Recovery_HostResetDropsPrinters_ExtensionResetDropsJoins()
        {
            var p = Shared(U("rh"), autoAudit: true);
            f.SignIn(U("re"));
            // Auto-audit is on, so the join takes effect at once; the extension reset then empties
            // the joined list.
            Assert.True(Join(p.printercode).Data.Result);
            Assert.True(new LoginBiz().ExtendRecoveryInit().Data);
            Assert.Empty(pb.QueryExtendPriterList().Data);

            string host = U("rh");
            NewHost(host);
            Assert.True(new LoginBiz().HostRecoveryInit().Data);
            Assert.Empty(pb.QueryHostPrinterList("CPU-" + host, "MAC-" + host).Data);
            // After the host reset, the account has no printers but keeps the Host role.
            Assert.Equal(UserRole.Host, mb.GetUserInfo().Data.UserInfo.userrole);
        }

        [Fact]
        public void GuideComplete_IsShownOnce()
        {
            Assert.False(f.SignIn(U("guide")).AccountInfo.guide);
            Assert.True(pb.GuideComplete().Data);
            Assert.True(mb.GetUserInfo().Data.AccountInfo.guide);
        }

        [Fact]
        public void HostPrinters_Init_ShareWithinPaidQuota_SharedFirst_Cancel_Remark()
        {
            string user = U("hp");
            f.SignIn(user);
            var param = new HostPrinterParam { cpucode = "CPU-" + user, oldcpucode = "OLD-" + user, mac = "MAC-" + user, prilist = new List<string> { "P-A", "P-B", "P-C" } };
            Assert.True(pb.InitHostPrinter(param).Data);
            var list = pb.QueryHostPrinterList(param.cpucode, param.mac).Data;
            Assert.Equal(new[] { "P-A", "P-B", "P-C" }, list.Select(p => p.printername).OrderBy(n => n));
            string b = list.First(p => p.printername == "P-B").id, c = list.First(p => p.printername == "P-C").id;

            // Sharing without membership is refused with 403.
            Assert.Equal(403, pb.HostQuickShared(b).Code);
            f.StandIn("SetMembership", new { username = user, buyqty = 1, vipendtime = DateTime.Now.AddDays(30) });
            Assert.Equal(1, pb.HostQuickShared(b).Data.isshared);
            // The quota of 1 is used up by P-B, so P-C is refused.
            Assert.Equal(403, pb.HostQuickShared(c).Code);
            list = pb.QueryHostPrinterList(param.cpucode, param.mac).Data;
            // The shared printer is listed first, and useqty counts one used share.
            Assert.Equal("P-B", list[0].printername);
            Assert.Equal(1, mb.GetUserInfo().Data.UserInfo.useqty);

            // Cancelling P-B frees the quota, so P-C can then be shared.
            Assert.Equal(0, pb.HostCancelShared(b).Data.isshared);
            Assert.Equal(1, pb.HostQuickShared(c).Data.isshared);
            // The membership is now set to have ended yesterday, and sharing P-B is refused.
            f.StandIn("SetMembership", new { username = user, vipendtime = DateTime.Now.AddDays(-1) });
            Assert.Equal(403, pb.HostQuickShared(b).Code);

            Assert.True(pb.SetHostPrinterRemark(c, "前台").Data);
            Assert.Equal("前台", pb.QueryHostPrinterInfo(c).Data.printerremake);
            param.prilist.Remove("P-A");
            // Running the init again with only P-B and P-C leaves two printers, so the stored list
            // follows the list that was sent.
            Assert.True(pb.InitHostPrinter(param).Data);
            Assert.Equal(2, pb.QueryHostPrinterList(param.cpucode, param.mac).Data.Count);
        }

        [Fact]
        public void JoinByCode_ApproveRefuseDelete_AndAutoApprove()
        {
            string host = U("jh");
            var p = Shared(host);
            // A printer code that matches no printer gives 404.
            Assert.Equal(404, pb.SearchYunPrinterInfo("00000000").Code);
            var ext = f.SignIn(U("je"));
            var join = Join(p.printercode);
            Assert.True(join.Data.Result);
            // Auto-audit was left off by Shared, so the request waits for the host's decision.
            Assert.False(join.Data.IsAutoAudit);

            f.SignIn(host);
            var req = pb.QueryPriExtendList(p.id).Data.Single();
            Assert.Equal(ext.UserInfo.id, req.userid);
            Assert.Equal(0, req.state);
            // The host's printer shows the audit flag while a request is pending.
            Assert.True(pb.QueryHostPrinterList("CPU-" + host, "MAC-" + host).Data.Single(x => x.id == p.id).audit);
            Assert.True(pb.AuditJionRequest(req.id, false).Data);
            // Refusing sets the request's state to 2; approving afterwards still works and counts
            // one share (652).
            Assert.Equal(2, pb.QueryPriExtendList(p.id).Data.Single().state);
            Assert.True(pb.AuditJionRequest(req.id, true).Data);
            Assert.Equal(1, pb.QueryHostPrinterList("CPU-" + host, "MAC-" + host).Data.Single(x => x.id == p.id).sharecount);
            Assert.True(pb.DeleteJionRequest(req.id).Data);
            Assert.Empty(pb.QueryPriExtendList(p.id).Data);

            // This call runs as the host, because the last sign-in was at 644; the next extension
            // is then approved at once with state 1.
            Assert.True(mb.ChangeAutoAudit(true).Data.UserInfo.autoaudit);
            f.SignIn(U("je"));
            Assert.True(Join(p.printercode).Data.IsAutoAudit);
            Assert.Equal(1, pb.QueryExtendPriterList().Data.Single().state);
        }

        [Fact]
        public void ExtensionPrinters_ListRemarkAndValidity()
        {
            string host = U("eh");
            var p = Shared(host, autoAudit: true);
            f.SignIn(U("ee"));
            Join(p.printercode);
            var mine = pb.QueryExtendPriterList().Data.Single();
            Assert.Equal(p.printercode, mine.printercode);
            // The assertion expects the host's nickname to equal its user name, since the host
            // never set one.
            Assert.Equal(host, mine.nickname);
            Assert.True(mine.validly);

            Assert.True(pb.SetExtendPrinterRemark(mine.id, "二楼").Data);
            Assert.Equal("二楼", pb.QueryExtendPriterInfo(mine.id).Data.printerremake);
            OpenBiz.WriteOLog("快速复制");
            f.StandIn("SetMembership", new { username = host, vipendtime = DateTime.Now.AddDays(-1) });
            // Once the host's membership has ended, the joined printer reports validly false.
            Assert.False(pb.QueryExtendPriterList().Data.Single().validly);
            // The log entry shows up only some time later, so the loop polls up to 50 times at 100
            // ms, about 5 seconds, before the final check.
            for (int i = 0; i < 50 && !f.Host.OperationLog.Any(l => l.EndsWith("快速复制")); i++) Thread.Sleep(100);
            Assert.Contains(f.Host.OperationLog, l => l.EndsWith("快速复制"));
        }

        /// <summary>主机按 SokCall 的方式签名回报打印结果（PriTaskQuy/YuTaskCallBack）</summary>
        private void Report(string user, string taskid, bool ok, string msg)
        {
            string time = CommonMethod.ConvertDateTimeInt(DateTime.Now).ToString(), random = "4711";
            // Signs as the host does: MD5 of the user name, the double MD5 of the password, the
            // time and the random value, with the fixture's password Pw-123456.
            string sig = CommonTools.EncryptMD5(user + CommonTools.EncryptMD5(CommonTools.EncryptMD5("Pw-123456")) + time + random);
            using (var http = new HttpClient())
            {
                var req = new HttpRequestMessage(HttpMethod.Post, f.HostUrl + "v1/PriTaskQuy/YuTaskCallBack");
                req.Headers.Add("Time", time);
                req.Headers.Add("Random", random);
                req.Headers.Add("Sig", sig);
                req.Headers.Add("UserName", user);
                // The service sets printstatus to 1 when status is true and to 0 otherwise, stores
                // respmsg as the message, and stamps printtime.
                req.Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new { status = ok, respmsg = msg, taskid }), Encoding.UTF8, "application/json");
                // Checks for success by matching the raw JSON text, not by parsing the response.
                Assert.Contains("\"Code\":200", http.SendAsync(req).Result.Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void PrintRecords_PagingStateSourceAndNameFilters_AndReprint()
        {
            string host = U("ph");
            var p = Shared(host, autoAudit: true);
            var ext = f.SignIn(U("pe"));
            Join(p.printercode);
            // Returns the new task id from the Data field; push tcp forces TCP delivery whatever
            // the MQTT setting is.
            Func<object, string> submit = body => (string)f.StandIn("SubmitPrintTask", body)["Data"];
            string t1 = submit(new { upid = p.id, userid = ext.UserInfo.id, template = "{}", data = "[1]", tasksource = 1, push = "tcp" });
            string t2 = submit(new { upid = p.id, userid = ext.UserInfo.id, template = "{}", data = "[2]", tasksource = 2, push = "tcp" });
            // t3 is looked up by printer code and has no userid, so it keeps the given visitor
            // nickname and belongs to no extension.
            string t3 = submit(new { printercode = p.printercode, nickname = "手机访客", template = "{}", data = "[3]", tasksource = 3, push = "tcp" });
            Report(host, t1, true, "Success");
            Report(host, t2, false, "缺纸");

            f.SignIn(host);
            // The service sorts pages newest first, so page 1 of size 2 holds t3 and t2, and page
            // 2 holds only t1.
            var page1 = pb.HostPriTaskList(1, 2, p.id, "").Data;
            Assert.Equal(3, page1.DataSize);
            Assert.Equal(2, page1.PageData.Count);
            Assert.Equal(t1, pb.HostPriTaskList(2, 2, p.id, "").Data.PageData.Single().id);
            Assert.Equal(t1, pb.HostPriTaskList(1, 10, p.id, "", (int)PrintState.Success).Data.PageData.Single().id);
            Assert.Equal("缺纸", pb.HostPriTaskList(1, 10, p.id, "", (int)PrintState.Fail).Data.PageData.Single().message);
            // t3 was never reported, so it stays in print (printstatus 2).
            Assert.Equal(t3, pb.HostPriTaskList(1, 10, p.id, "", (int)PrintState.InPrint).Data.PageData.Single().id);
            // Only t2 is expected here, so ZSGJP must match its tasksource of 2.
            Assert.Equal(t2, pb.HostPriTaskList(1, 10, p.id, "", -1, (int)TaskSourceEnum.ZSGJP).Data.PageData.Single().id);
            // t1 and t2 carry the extension's nickname; t3 carries the visitor nickname, so the
            // count is 2.
            Assert.Equal(2, pb.HostPriTaskList(1, 10, p.id, ext.UserInfo.nickname).Data.DataSize);

            f.SignIn(ext.AccountInfo.username);
            // The extension sees only the tasks it submitted, t1 and t2; t3 has no userid.
            Assert.Equal(2, pb.ExtendPriTaskList(1, 10, string.Empty, null).Data.DataSize);
            Assert.True(pb.RetryExtendPrint(new List<string> { t2 }).Data);
            // The retry returned t2 to in print and cleared its message; t1 stays successful, so
            // the filter yields only t2.
            var again = pb.ExtendPriTaskList(1, 10, p.id, null, (int)PrintState.InPrint).Data.PageData.Single();
            Assert.Equal(t2, again.id);
            Assert.Null(again.message);
        }
    }
}
