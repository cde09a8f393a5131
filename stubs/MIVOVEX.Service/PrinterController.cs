/*
 * MIVOVEX.Service (stand-in for the cloud service): the TorPrinter controller (host printers, shares, join requests).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIVOVEX.Service
{
    /// <summary>主机打印机</summary>
    public class Printer
    {
        public string id = Acct.NewId(), userid, printercode, printername, printerremake, cpucode, mac;
        public int shared, isdelete;
        public DateTime createdtime = DateTime.Now;
    }

    /// <summary>扩展机加入主机打印机的记录：state 0 待审核、1 已接入、2 拒绝</summary>
    public class Share
    {
        public string id = Acct.NewId(), upid, userid, creatorid, printerremake;
        public int state;
        public DateTime createdtime = DateTime.Now;
    }

    public partial class ServiceHost
    {
        readonly List<Printer> printers = new List<Printer>();
        readonly List<Share> shares = new List<Share>();

        /// <summary>有效共享：已共享、未删除，且主机会员未过期</summary>
        bool Valid(Printer p) => p != null && p.shared == 1 && p.isdelete == 0 && UserById(p.userid)?.Expired == false;

        Printer MyPrinter(Call c, string upid)
        {
            var p = printers.FirstOrDefault(x => x.id == upid && x.userid == c.User.userid && x.isdelete == 0);
            if (p == null) throw new ApiError(404, "打印机不存在");
            return p;
        }

        Share MyShare(Call c, string spid)
        {
            var s = shares.FirstOrDefault(x => x.id == spid && x.userid == c.User.userid);
            if (s == null) throw new ApiError(404, "打印机不存在");
            return s;
        }

        /// <summary>HostPriRespParam 的形状</summary>
        object HostPri(Printer p) => new
        {
            p.id, p.userid, p.printercode, p.printerremake, isshared = p.shared, printerid = p.id, p.printername, p.mac, p.cpucode, p.isdelete,
            sharecount = shares.Count(s => s.upid == p.id && s.state == 1), p.createdtime, validly = Valid(p), audit = shares.Any(s => s.upid == p.id && s.state == 0)
        };

        /// <summary>ExtendPriRespParam 的形状</summary>
        object ExtPri(Share s)
        {
            var p = printers.First(x => x.id == s.upid);
            return new { s.id, s.userid, s.printerremake, s.state, s.createdtime, s.upid, p.printercode, printername = p.printerremake ?? p.printername, UserById(p.userid).nickname, validly = Valid(p) };
        }

        string NewPrinterCode()
        {
            string code;
            do code = rnd.Next(10000000, 100000000).ToString(); while (printers.Any(p => p.printercode == code));
            return code;
        }

        void PrinterRoutes()
        {
            // 本机打印机：按 cpucode（或旧的 oldcpucode、mac）认本机，prilist 里新的加入、没有的标记删除
            On("TorPrinter/InitHostPrinter", true, c =>
            {
                string cpu = c.S("cpucode"), old = c.S("oldcpucode"), mac = c.S("mac");
                if (string.IsNullOrWhiteSpace(cpu)) throw new ApiError(400, "无法获取机器码");
                var names = c.F("prilist")?.ToObject<List<string>>() ?? new List<string>();
                var mine = printers.Where(p => p.userid == c.User.userid && (p.cpucode == cpu || p.cpucode == old || (!string.IsNullOrEmpty(mac) && p.mac == mac))).ToList();
                foreach (var p in mine)
                {
                    p.cpucode = cpu;
                    p.mac = mac;
                    p.isdelete = names.Contains(p.printername) ? 0 : 1;
                    if (p.isdelete == 1) p.shared = 0;
                }
                foreach (var n in names.Distinct().Where(n => !mine.Any(p => p.printername == n)))
                    printers.Add(new Printer { userid = c.User.userid, printername = n, cpucode = cpu, mac = mac, printercode = NewPrinterCode() });
                return true;
            });
            On("TorPrinter/GuideComplete", true, c => c.User.guide = true);
            On("TorPrinter/QueryHostPrinterList", true, c => printers
                .Where(p => p.userid == c.User.userid && p.isdelete == 0 && (p.cpucode == c.Q("cpucode") || (!string.IsNullOrEmpty(c.Q("mac")) && p.mac == c.Q("mac"))))
                .OrderByDescending(p => p.shared).ThenBy(p => p.createdtime).Select(HostPri).ToList());
            On("TorPrinter/QueryHostPrinterInfo", true, c => HostPri(MyPrinter(c, c.Q("upid"))));
            On("TorPrinter/SetHostPrinterRemark", true, c => { MyPrinter(c, c.S("id")).printerremake = c.S("remark"); return true; });
            // 共享受会员约束：过期不能共享，共享数不超过购买数量
            On("TorPrinter/HostQuickShared", true, c =>
            {
                var p = MyPrinter(c, c.Bare<string>());
                if (p.shared == 1) return HostPri(p);
                if (c.User.Expired) throw new ApiError(403, "云打印服务已过期，请续费后继续使用。");
                if (UseQty(c.User) >= c.User.buyqty) throw new ApiError(403, $"共享打印机数量已达上限({c.User.buyqty})，请购买后再共享。");
                p.shared = 1;
                return HostPri(p);
            });
            On("TorPrinter/HostCancelShared", true, c => { var p = MyPrinter(c, c.Bare<string>()); p.shared = 0; return HostPri(p); });
            On("TorPrinter/QueryPriExtendList", true, c =>
            {
                var p = MyPrinter(c, c.Q("upid"));
                return shares.Where(s => s.upid == p.id).OrderBy(s => s.createdtime).Select(s =>
                {
                    var u = UserById(s.userid);
                    return new { s.id, s.upid, s.userid, username = u?.nickname ?? u?.username, s.printerremake, s.creatorid, s.state, s.createdtime };
                }).ToList();
            });
            On("TorPrinter/AuditJionRequest", true, c =>
            {
                var s = shares.FirstOrDefault(x => x.id == c.S("spid") && x.creatorid == c.User.userid);
                if (s == null) throw new ApiError(404, "入网请求不存在");
                s.state = (bool?)c.F("isPass") == true ? 1 : 2;
                return true;
            });
            // 主机移除分机，或分机移除自己加入的打印机
            On("TorPrinter/DeleteJionRequest", true, c =>
            {
                if (shares.RemoveAll(x => x.id == c.Q("spid") && (x.creatorid == c.User.userid || x.userid == c.User.userid)) == 0) throw new ApiError(404, "入网请求不存在");
                return true;
            });
            On("TorPrinter/QueryExtendPriterList", true, c => shares.Where(s => s.userid == c.User.userid).OrderBy(s => s.createdtime).Select(ExtPri).ToList());
            On("TorPrinter/QueryExtendPriterInfo", true, c => ExtPri(MyShare(c, c.Q("spid"))));
            On("TorPrinter/SetExtendPrinterRemark", true, c => { MyShare(c, c.S("id")).printerremake = c.S("remark"); return true; });
            On("TorPrinter/SearchYunPrinterInfo", true, c =>
            {
                var p = printers.FirstOrDefault(x => x.printercode == c.Q("printercode") && Valid(x));
                if (p == null) throw new ApiError(404, "未找到该编号的共享打印机");
                return new { p.id, creatorid = p.userid, p.printercode, p.printerremake, isshared = p.shared, p.printername, UserById(p.userid).nickname };
            });
            // 入网请求：主机开了自动审核则直接接入
            On("TorPrinter/ExtendJionPriterList", true, c =>
            {
                var p = printers.FirstOrDefault(x => x.id == c.S("upid"));
                if (!Valid(p)) throw new ApiError(404, "该打印机未共享或已失效");
                if (p.userid == c.User.userid) throw new ApiError(400, "不能加入自己共享的打印机");
                var host = UserById(p.userid);
                var s = shares.FirstOrDefault(x => x.upid == p.id && x.userid == c.User.userid);
                if (s == null) shares.Add(s = new Share { upid = p.id, userid = c.User.userid, creatorid = p.userid });
                if (s.state != 1) s.state = host.autoaudit ? 1 : 0;
                return new { Result = true, IsAutoAudit = host.autoaudit };
            });
        }
    }
}
