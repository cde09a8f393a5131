/*
 * MIVOVEX.Service (stand-in for the cloud service): the PriTaskQuy and PriCofig controllers (print records,
 * task download and result, connection settings) and StandIn/SubmitPrintTask.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIVOVEX.Service
{
    /// <summary>打印任务；printstatus 取客户端 PrintState：0 失败、1 成功、2 打印中</summary>
    public class PriTask
    {
        public string id = Acct.NewId(), upid, userid, nickname, taskcode, ordercode, template, data, reportname, message;
        public int printstatus = 2, copies = 1, tasksource;
        public DateTime createdtime = DateTime.Now, printtime = DateTime.Now;
    }

    public partial class ServiceHost
    {
        readonly List<PriTask> tasks = new List<PriTask>();
        int taskNo;

        /// <summary>PageResponse&lt;PriTaskPageRespParam&gt; 的形状；过滤：状态、来源（-1 为全部）</summary>
        object Page(Call c, IEnumerable<PriTask> list)
        {
            int index = Math.Max(1, (int?)c.F("pageIndex") ?? 1), size = Math.Max(1, (int?)c.F("pageSize") ?? 10);
            var f = c.F("queryFilter") as JObject ?? new JObject();
            int state = (int?)f.GetValue("printstatus", StringComparison.OrdinalIgnoreCase) ?? -1, source = (int?)f.GetValue("tasksource", StringComparison.OrdinalIgnoreCase) ?? -1;
            var all = list.Where(t => (state == -1 || t.printstatus == state) && (source == -1 || t.tasksource == source)).OrderByDescending(t => t.createdtime).ToList();
            return new
            {
                PageSize = size, PageIndex = index, DataSize = all.Count,
                PageData = all.Skip((index - 1) * size).Take(size).Select(t => new
                {
                    t.id, t.upid, t.userid, t.taskcode, t.ordercode, t.printtime, t.createdtime, t.printstatus, t.message, t.copies,
                    printers.FirstOrDefault(p => p.id == t.upid)?.printercode, t.nickname, t.tasksource
                }).ToList()
            };
        }

        /// <summary>把任务推给打印机所属主机：push 为 "tcp" 或 "mqtt"；缺省时主机角色且开了 MQTT 走 MQTT，否则走 TCP</summary>
        void Dispatch(IEnumerable<PriTask> list, string push)
        {
            foreach (var g in list.GroupBy(t => printers.First(p => p.id == t.upid).userid))
            {
                var ids = g.Select(t => t.id).ToList();
                bool mqtt = push == null ? IsOpenMqtt && UserById(g.Key)?.userrole == RoleHost : push.Equals("mqtt", StringComparison.OrdinalIgnoreCase);
                if (mqtt) PublishTasks(g.Key, ids); else PushTasks(g.Key, ids);
            }
        }

        void TaskRoutes()
        {
            On("PriTaskQuy/HostPriTaskList", true, c =>
            {
                var f = c.F("queryFilter") as JObject ?? new JObject();
                var p = MyPrinter(c, (string)f.GetValue("upid", StringComparison.OrdinalIgnoreCase));
                string nick = (string)f.GetValue("extnickname", StringComparison.OrdinalIgnoreCase);
                return Page(c, tasks.Where(t => t.upid == p.id && (string.IsNullOrWhiteSpace(nick) || (t.nickname ?? "").Contains(nick))));
            });
            // 分机的记录：自己发起的任务；upid 为空时全部，也可给加入记录的 id
            On("PriTaskQuy/ExtendPriTaskList", true, c =>
            {
                string upid = (string)(c.F("queryFilter") as JObject)?.GetValue("upid", StringComparison.OrdinalIgnoreCase);
                upid = shares.FirstOrDefault(s => s.id == upid && s.userid == c.User.userid)?.upid ?? upid;
                return Page(c, tasks.Where(t => t.userid == c.User.userid && (string.IsNullOrWhiteSpace(upid) || t.upid == upid)));
            });
            // 分机重新打印：任务回到打印中，再推给主机
            On("PriTaskQuy/RetryExtendPrint", true, c =>
            {
                var ids = c.Bare<List<string>>() ?? new List<string>();
                var list = tasks.Where(t => ids.Contains(t.id) && t.userid == c.User.userid && printers.Any(p => p.id == t.upid && p.isdelete == 0)).ToList();
                if (list.Count == 0) throw new ApiError(404, "没有可重新打印的任务");
                foreach (var t in list) { t.printstatus = 2; t.message = null; }
                Dispatch(list, null);
                return true;
            });
            // 主机下载任务：模板、数据、打印机、报表名、份数
            On("PriTaskQuy/YuDownTaskLoad", true, c =>
            {
                var t = tasks.FirstOrDefault(x => x.id == c.Q("taskid"));
                var p = t == null ? null : printers.FirstOrDefault(x => x.id == t.upid && x.userid == c.User.userid);
                if (p == null) throw new ApiError(404, "打印任务不存在");
                return new { priStyTemp = t.template, priTaskDb = t.data, priName = p.printername, priCopises = t.copies, priRepName = t.reportname };
            });
            On("PriTaskQuy/YuTaskCallBack", true, c =>
            {
                var t = tasks.FirstOrDefault(x => x.id == c.S("taskid") && printers.Any(p => p.id == x.upid && p.userid == c.User.userid));
                if (t == null) throw new ApiError(404, "打印任务不存在");
                t.printstatus = (bool?)c.F("status") == true ? 1 : 0;
                t.message = c.S("respmsg");
                t.printtime = DateTime.Now;
                return true;
            });
            // 连接配置：TCP 主机（IP）与端口，MQTT 设置按 SokCall 的 DEncrypt 加密，主题含 {0} 由客户端填用户 id
            On("PriCofig/YuQurTcpConfig", true, c => new
            {
                Sckhost = TcpHost, Port = TcpPort, IsOpenMqtt,
                mqttOb = new
                {
                    BrokerUrl = Encrypt(Broker), UserName = Encrypt(Setting("MqttUser", "mivovex")), Pwd = Encrypt(Setting("MqttPwd", "mivovex")),
                    ClientId = Encrypt("mivovex-" + c.User.userid), Topic = new[] { TopicFormat }, EndMsg = EndMsg, QosLevels = new byte[] { 1 }
                }
            });
            // 替身专用：提交一条打印任务（如手机或别的程序提交），存记录并推给主机
            On("StandIn/SubmitPrintTask", false, c =>
            {
                var p = printers.FirstOrDefault(x => (x.id == c.S("upid") || x.printercode == c.S("printercode")) && x.isdelete == 0);
                if (p == null) throw new ApiError(404, "打印机不存在");
                var u = UserById(c.S("userid"));
                if (u != null && u.userid != p.userid && !(Valid(p) && shares.Any(s => s.upid == p.id && s.userid == u.userid && s.state == 1)))
                    throw new ApiError(403, "未加入该共享打印机");
                var t = new PriTask
                {
                    upid = p.id, userid = u?.userid, nickname = u?.nickname ?? c.S("nickname"), template = c.S("template"), data = c.S("data"),
                    reportname = c.S("reportname"), copies = (int?)c.F("copies") ?? 1, tasksource = (int?)c.F("tasksource") ?? 0,
                    ordercode = c.S("ordercode"), taskcode = "T" + (++taskNo).ToString("D6")
                };
                tasks.Add(t);
                Dispatch(new[] { t }, c.S("push"));
                return t.id;
            });
        }
    }
}
