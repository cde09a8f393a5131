/*
 * MIVOVEX.Service (stand-in for the cloud service): the in-memory data and the Account and Open controllers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIVOVEX.Service
{
    /// <summary>账号与用户（服务端一条记录，回给客户端时分成 AccountInfo 与 UserInfo）</summary>
    public class Acct
    {
        public string id = NewId(), userid = NewId(), username, pwd, openid, nickname, telno, saasuserid, wechatname, csn;
        public int ismodify, isdelete, logincount, userrole = ServiceHost.NewRole, buyqty, buymethod;
        public bool guide, autoaudit;
        public DateTime createdtime = DateTime.Now, lastlogindate = DateTime.Now;
        /// <summary>会员开始未付费且已过期</summary>
        public DateTime? vipbegintime, vipendtime;
        public bool Expired => vipendtime == null || vipendtime.Value < DateTime.Now;
        public static string NewId() => Guid.NewGuid().ToString("N");
    }

    public partial class ServiceHost
    {
        readonly List<Acct> accounts = new List<Acct>();
        /// <summary>微信授权码 → openid（只能用一次）</summary>
        readonly Dictionary<string, string> wxCodes = new Dictionary<string, string>();
        /// <summary>已发过找回密码验证码的账号</summary>
        readonly HashSet<string> resetCodes = new HashSet<string>();
        public readonly List<string> OperationLog = new List<string>();
        readonly Random rnd = new Random();

        Acct UserById(string userid) => accounts.FirstOrDefault(a => a.userid == userid);
        int UseQty(Acct a) => printers.Count(p => p.userid == a.userid && p.shared == 1 && p.isdelete == 0);

        /// <summary>LoginRespParam 的形状</summary>
        object Login(Acct a) => new
        {
            AccountInfo = new { a.id, a.createdtime, a.openid, a.username, password = (string)null, a.ismodify, a.isdelete, a.lastlogindate, a.logincount, loginip = "127.0.0.1", a.guide },
            UserInfo = new
            {
                id = a.userid, a.createdtime, accountid = a.id, a.nickname, a.telno, a.buymethod, a.buyqty, useqty = UseQty(a),
                a.vipbegintime, a.vipendtime, modifiedtime = DateTime.Now, a.userrole, a.isdelete, a.saasuserid, a.autoaudit, a.wechatname
            }
        };

        object SignIn(Acct a, string csn)
        {
            a.lastlogindate = DateTime.Now;
            a.logincount++;
            if (csn != null) a.csn = csn;
            return Login(a);
        }

        /// <summary>微信授权码换 openid，一码一用</summary>
        string WxOpenId(string code)
        {
            string openid;
            if (string.IsNullOrWhiteSpace(code) || !wxCodes.TryGetValue(code, out openid)) throw new ApiError(400, "微信授权码无效或已使用，请重新扫码");
            wxCodes.Remove(code);
            return openid;
        }

        string NewCode() => rnd.Next(100000, 1000000).ToString();

        void AccountRoutes()
        {
            On("Account/RegisterOrLogin", false, c =>
            {
                if (!string.IsNullOrWhiteSpace(c.S("wxcode")))
                {
                    string openid = WxOpenId(c.S("wxcode"));
                    var w = accounts.FirstOrDefault(x => x.openid == openid && x.isdelete == 0);
                    if (w == null)
                    {
                        w = new Acct { openid = openid, username = "wx" + NewCode(), wechatname = "微信用户" + openid.Substring(openid.Length - 4) };
                        w.nickname = w.wechatname;
                        w.vipbegintime = w.vipendtime = w.createdtime;
                        accounts.Add(w);
                        Log("registered WeChat user " + w.username + " openid " + openid);
                    }
                    return SignIn(w, c.S("csn"));
                }
                string user = c.S("username"), pwd = c.S("pwd");
                if (string.IsNullOrWhiteSpace(user) || string.IsNullOrWhiteSpace(pwd)) throw new ApiError(400, "账号或密码不能为空");
                var a = accounts.FirstOrDefault(x => x.username == user);
                if (a == null)
                {
                    a = new Acct { username = user, pwd = pwd, nickname = user };
                    a.vipbegintime = a.vipendtime = a.createdtime;
                    accounts.Add(a);
                    Log("registered " + user);
                }
                else if (a.isdelete != 0) throw new ApiError(403, "该账号已失效");
                else if (a.pwd != pwd) throw new ApiError(401, "账号或密码错误");
                return SignIn(a, c.S("csn"));
            });
            On("Account/LoginAccount", true, c => SignIn(c.User, c.S("csn")));
            On("Account/GetUserInfo", true, c => Login(c.User));
            On("Account/SetUserRole", true, c => { c.User.userrole = c.Bare<bool>() ? RoleHost : RoleExtend; return Login(c.User); });
            On("Account/ChangeAccountPwd", true, c =>
            {
                if (c.User.pwd != c.S("oldpwd")) throw new ApiError(400, "原密码错误");
                if (string.IsNullOrWhiteSpace(c.S("newpwd"))) throw new ApiError(400, "新密码不能为空");
                c.User.pwd = c.S("newpwd");
                c.User.ismodify = 1;
                return Login(c.User);
            });
            On("Account/WechatChangeTies", true, c =>
            {
                string openid = WxOpenId(c.Bare<string>());
                if (accounts.Any(x => x.openid == openid && x != c.User && x.isdelete == 0)) throw new ApiError(400, "该微信已绑定其他账号");
                c.User.openid = openid;
                c.User.wechatname = "微信用户" + openid.Substring(openid.Length - 4);
                return Login(c.User);
            });
            On("Account/ChangeAutoAudit", true, c => { c.User.autoaudit = c.Bare<bool>(); return Login(c.User); });
            // 云平台账号：以手机号找到的另一个账号
            On("Account/GetSaasCustInfo", true, c =>
            {
                var t = accounts.FirstOrDefault(x => x.telno == c.Q("telno") && !string.IsNullOrEmpty(x.telno) && x != c.User && x.isdelete == 0);
                if (t == null) throw new ApiError(404, "未找到该手机号的云平台账号");
                return new { custid = t.userid, custcode = t.username, custname = t.nickname };
            });
            // 关联新账号：打印机与分享记录转到新账号，新账号带上云平台客户号，旧账号失效
            On("Account/RelatedAccountInfo", true, c =>
            {
                var t = UserById(c.Bare<string>());
                if (t == null || t == c.User || t.isdelete != 0) throw new ApiError(404, "关联的账号不存在");
                foreach (var p in printers.Where(p => p.userid == c.User.userid)) p.userid = t.userid;
                foreach (var s in shares.Where(s => s.userid == c.User.userid)) s.userid = t.userid;
                foreach (var s in shares.Where(s => s.creatorid == c.User.userid)) s.creatorid = t.userid;
                c.User.saasuserid = t.saasuserid = t.userid;
                c.User.isdelete = 1;
                return true;
            });
            On("Account/EditNickName", true, c =>
            {
                if (string.IsNullOrWhiteSpace(c.Bare<string>())) throw new ApiError(400, "昵称不能为空");
                c.User.nickname = c.Bare<string>();
                return true;
            });
            On("Account/YuBindTel", true, c =>
            {
                string tel = c.Bare<string>();
                if (accounts.Any(x => x.telno == tel && x != c.User && x.isdelete == 0)) throw new ApiError(400, "该手机号已被其他账号绑定");
                c.User.telno = tel;
                return true;
            });
            On("Account/HostRecoveryInit", true, c =>
            {
                var mine = printers.Where(p => p.userid == c.User.userid).Select(p => p.id).ToList();
                shares.RemoveAll(s => mine.Contains(s.upid));
                printers.RemoveAll(p => mine.Contains(p.id));
                c.User.userrole = NewRole;
                return true;
            });
            On("Account/ExtendRecoveryInit", true, c =>
            {
                shares.RemoveAll(s => s.userid == c.User.userid);
                c.User.userrole = NewRole;
                return true;
            });
            // 找回密码在登录前调用，所带签名头无从核对，故不查签名
            On("Account/CheckUsernameAndSendVCode", false, c =>
            {
                string no = c.Bare<string>();
                var a = accounts.FirstOrDefault(x => x.isdelete == 0 && !string.IsNullOrEmpty(no) && (x.username == no || x.telno == no));
                if (a == null) throw new ApiError(404, "账号不存在");
                if (string.IsNullOrEmpty(a.telno)) throw new ApiError(400, "该账号未绑定手机号，无法找回密码");
                string code = NewCode();
                resetCodes.Add(a.id);
                Log($"SMS to {a.telno}: 验证码 {code}");
                return new { accountid = a.id, a.username, a.telno, vcode = code };
            });
            On("Account/ResetAccountPwd", false, c =>
            {
                var a = accounts.FirstOrDefault(x => x.id == c.S("accountid") && x.isdelete == 0);
                if (a == null || !resetCodes.Remove(a.id)) throw new ApiError(400, "请先获取验证码");
                if (string.IsNullOrWhiteSpace(c.S("newpwd"))) throw new ApiError(400, "新密码不能为空");
                a.pwd = c.S("newpwd");
                a.ismodify = 1;
                return true;
            });
            On("Open/SendValidCode", false, c =>
            {
                string tel = c.Bare<string>(), code = NewCode();
                if (string.IsNullOrWhiteSpace(tel)) throw new ApiError(400, "手机号不能为空");
                Log($"SMS to {tel}: 验证码 {code}");
                return code;
            });
            On("Open/WriteOLog", false, c => { OperationLog.Add(DateTime.Now.ToString("s") + " " + c.Bare<string>()); return true; });
            // 替身专用：设置会员（购买数量、起止日期）
            On("StandIn/SetMembership", false, c =>
            {
                var a = accounts.FirstOrDefault(x => x.username == c.S("username") || x.userid == c.S("userid"));
                if (a == null) throw new ApiError(404, "账号不存在");
                a.buyqty = (int?)c.F("buyqty") ?? a.buyqty;
                a.vipbegintime = (DateTime?)c.F("vipbegintime") ?? a.vipbegintime;
                a.vipendtime = (DateTime?)c.F("vipendtime") ?? a.vipendtime;
                return Login(a);
            });
        }
    }
}
