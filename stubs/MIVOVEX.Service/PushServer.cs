/*
 * MIVOVEX.Service (stand-in for the cloud service): the push side. A TCP listener for SokCall's SupSkt
 * (JSON lines in: {userid, msgtype, content}; JSON MsgEntity {msgtype, msg, result} out, each ended by
 * ReceiveFilter's terminator) and MQTT publishing of task ids through the broker (mosquitto) with stubs/M2Mqtt.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using uPLibrary.Networking.M2Mqtt;

namespace MIVOVEX.Service
{
    public partial class ServiceHost
    {
        /// <summary>SokCall 的 MsgType：注册、心跳、打印、强制下线</summary>
        const int Register = 100, HeartBeat = 200, PocketPrint = 710, S_QReset = 10080;
        const string EOT = "#12455DDD5B664D1D82E4D411C0E8FF65#";
        public string TcpHost = Setting("TcpHost", "127.0.0.1"), Broker = Setting("MqttBroker", "127.0.0.1");
        public string TopicFormat = Setting("MqttTopic", "mivovex/print/{0}"), EndMsg = Setting("MqttEndMsg", "END");
        public bool IsOpenMqtt = bool.Parse(Setting("IsOpenMqtt", "true"));
        /// <summary>注册回复里的心跳分钟数</summary>
        public int HeartbeatMinutes = int.Parse(Setting("HeartbeatMinutes", "1"));
        public int TcpPort { get; private set; }
        TcpListener tcp;
        /// <summary>每个用户最新的一条 TCP 连接</summary>
        readonly Dictionary<string, TcpClient> links = new Dictionary<string, TcpClient>();
        readonly List<TcpClient> allLinks = new List<TcpClient>();
        MqttClient mqtt;

        void StartPush(int tcpPort)
        {
            TcpPort = tcpPort;
            tcp = new TcpListener(IPAddress.Parse(TcpHost), tcpPort);
            tcp.Start();
            new Thread(() =>
            {
                while (tcp != null)
                {
                    try
                    {
                        var cl = tcp.AcceptTcpClient();
                        lock (links) allLinks.Add(cl);
                        new Thread(() => Link(cl)) { IsBackground = true }.Start();
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
        }

        void StopPush()
        {
            var t = tcp; tcp = null;
            try { t?.Stop(); } catch (Exception) { }
            lock (links) { foreach (var c in allLinks) c.Close(); allLinks.Clear(); links.Clear(); }
            try { if (mqtt != null && mqtt.IsConnected) mqtt.Disconnect(); } catch (Exception) { }
        }

        /// <summary>读一条连接的各行消息</summary>
        void Link(TcpClient cl)
        {
            try
            {
                var rd = new StreamReader(cl.GetStream(), Encoding.Default);
                string line;
                while ((line = rd.ReadLine()) != null)
                {
                    if (string.IsNullOrWhiteSpace(line)) continue;
                    var m = JObject.Parse(line);
                    string userid = (string)m["userid"];
                    switch ((int?)m["msgtype"])
                    {
                        case Register:
                            TcpClient old;
                            lock (links)
                            {
                                links.TryGetValue(userid ?? "", out old);
                                links[userid ?? ""] = cl;
                            }
                            // 同一用户再次注册：旧连接被强制下线
                            if (old != null && old != cl) try { Send(old, S_QReset, "账号在其他地方登录", true); } catch (Exception) { }
                            Send(cl, Register, userid + "_" + HeartbeatMinutes, true);
                            Log("TCP register " + userid);
                            break;
                        case HeartBeat:
                            Send(cl, HeartBeat, DateTime.Now.ToString("s"), true);
                            break;
                    }
                }
            }
            catch (Exception e) { Log("TCP link closed: " + e.Message); }
            lock (links) { allLinks.Remove(cl); foreach (var k in links.Where(x => x.Value == cl).Select(x => x.Key).ToList()) links.Remove(k); }
            cl.Close();
        }

        static void Send(TcpClient cl, int type, string msg, bool result)
        {
            var b = Encoding.Default.GetBytes(JsonConvert.SerializeObject(new { msgtype = type, msg, result }) + EOT);
            lock (cl) cl.GetStream().Write(b, 0, b.Length);
        }

        /// <summary>TCP 推送 PocketPrint（任务 id 的 JSON 列表）给该用户的连接</summary>
        public bool PushTasks(string userid, List<string> ids)
        {
            TcpClient cl;
            lock (links) links.TryGetValue(userid, out cl);
            if (cl == null) { Log("TCP push: no link for user " + userid); return false; }
            try { Send(cl, PocketPrint, JsonConvert.SerializeObject(ids), true); Log("TCP push " + string.Join(",", ids)); return true; }
            catch (Exception e) { Log("TCP push failed: " + e.Message); return false; }
        }

        /// <summary>MQTT 发布任务 id 的 JSON 列表到该用户的主题</summary>
        public bool PublishTasks(string userid, List<string> ids)
        {
            try
            {
                if (mqtt == null || !mqtt.IsConnected)
                {
                    mqtt = new MqttClient(Broker);
                    mqtt.Connect("mivovex-service-" + Acct.NewId().Substring(0, 8), Setting("MqttUser", "mivovex"), Setting("MqttPwd", "mivovex"), true, 60);
                }
                string topic = string.Format(TopicFormat, userid);
                mqtt.Publish(topic, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(ids)), 0, false);
                Log("MQTT publish " + topic + " " + string.Join(",", ids));
                return true;
            }
            catch (Exception e) { Log("MQTT publish failed: " + e.Message); return false; }
        }
    }
}
