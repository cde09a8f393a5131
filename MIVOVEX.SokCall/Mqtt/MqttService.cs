/*
 * Keeps one process-wide M2Mqtt client connected to a broker, subscribes it to the configured
 * topics and hands each received JSON string list to the print runner. Callers get the instance
 * from CreateInstance and call DefaultConnection. That call validates the settings, stores them
 * with the status callback, and retries Connection until it succeeds or runs out of attempts,
 * reporting each outcome through the callback. When the link closes, the ConnectionClosed handler
 * runs DefaultConnection again with the stored settings, unless Disconnect set the close flag
 * first. Publishing and the raw-client helpers use the stored client and settings, so they need a
 * prior connect.
 */
using MIVOVEX.SokCall.Enumn;
using MIVOVEX.SokCall.Logs;
using MIVOVEX.SokCall.QCom;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace MIVOVEX.SokCall.Mqtt
{
    /// <summary>
    /// 只支持单例模式打印
    /// </summary>
    public class MqttService
    {
        /// <summary>
        /// volatile lets the unlocked first null check in CreateInstance see a fully built instance
        /// that another thread wrote.
        /// </summary>
        private static volatile MqttService _instance = null;
        private static readonly object LockObject = new object();

        /// <summary>
        /// Set by Disconnect so the close that follows does not reconnect; DefaultConnection clears
        /// it again, so a link connected later reconnects when it drops.
        /// </summary>
        private static bool IsCloseMqtt = false;
        /// <summary>
        /// Status callback stored by DefaultConnection; the close handler passes it back in when
        /// reconnecting.
        /// </summary>
        private Action<SokEnumn> _actInvoke;

        //重连试次数
        private int count = 0;

        //总尝试次数
        private int totalcount = 5;

        /// <summary>
        /// Double-checked locking: the lock is taken only while no instance exists, and the second
        /// check stops two threads that both saw null from each creating one.
        /// </summary>
        public static MqttService CreateInstance()
        {
          
            if (_instance == null)
            {
                lock (LockObject)
                {
                    if (_instance == null)
                        _instance = new MqttService();
                }
            }
            return _instance;

        }
        public MqttOb _mqttOb { get;  set; }

        private MqttClient client;

        /// <summary>
        /// Returns whether the client is connected after at most one connect attempt. Any exception
        /// is logged and returned as false, which DefaultConnection counts as a failed attempt.
        /// </summary>
        public bool Connection(MqttOb _mqttOb)
        {
                try
                {
                    if (client == null)
                    {
                        // The client and its handlers are created only on the first call, so a
                        // later call with a different BrokerUrl still reuses the first client and
                        // broker.
                        client = new MqttClient(_mqttOb.BrokerUrl);
                        // register to message received
                        client.MqttMsgPublishReceived += client_MqttMsgPublishReceived;
                        client.MqttMsgSubscribed += client_MqttMsgSubscribed;
                        client.MqttMsgUnsubscribed += client_MqttMsgUnsubscribed;
                        client.MqttMsgPublished += client_MqttMsgPublished;
                        client.ConnectionClosed += client_ConnectionClosed;
                    }

                    if (client.IsConnected == false)
                    {
                        // The clean session setting applies on each connect. With the default of
                        // true, subscriptions do not survive a reconnect, so each connect subscribes.
                        var connectAc = client.Connect(_mqttOb.ClientId, _mqttOb.UserName, _mqttOb.Pwd, _mqttOb.CleanSession, _mqttOb.keepAlivePeriod);
                        client.Subscribe(_mqttOb.Topic.ToArray(), _mqttOb.QosLevels);
                    }
                    return client.IsConnected;
                }
                catch (Exception ex)
                {
                    if (AppSetting.TaskWriteLog)
                    {
                        Logger.Info(ex.Message, ex);
                    }

                Logger.Info($"【消息服务】连接远程计算机失败");
                    return false;
                }

            
        }
        /// <summary>
        /// 切换环境需要重新
        /// </summary>
        public void DefaultConnection(MqttOb _mqttOb, Action<SokEnumn> actInvoke)
        {
            // Validation runs before any field is stored, so invalid settings throw and leave the
            // previous settings and callback in place.
            Invalid(_mqttOb);
            this._mqttOb = _mqttOb;
            this._actInvoke = actInvoke;
            IsCloseMqtt = false;

            // With totalcount 5, attempts run at count 1 to 5, with a 15-second sleep after each
            // failure including the fifth. Giving up at count 6 therefore takes about 75 seconds,
            // and the calling thread is blocked the whole time.
            while (true)
            {
                // The counter is reset on success and after the final failure, so each call gets
                // the full number of attempts.
                count++;
                if (count > totalcount)
                {
                    Logger.Info($"【消息服务】连接消息服务已经超过最大连接次数,连接失败，请重新登录");
                    count = 0;
                    _actInvoke.Invoke(SokEnumn.TCPMQTTException);
                    break;
                }
                else
                {
                    if (Connection(_mqttOb))
                    {
                        _actInvoke.Invoke(SokEnumn.MQTTTCP_Online);
                        count = 0;
                        Logger.Info($"【消息服务】消息服务已连接");
                        break;
                    }
                    else
                    {
                        _actInvoke.Invoke(SokEnumn.MQTTTCP_Offline);
                        Logger.Info($"【消息服务】消息服务已经断线,重新连接服务器[{count}/{totalcount}]");
                        Thread.Sleep(15000);
                    }
                }
            }

          

        }

        /// <summary>
        /// 判断是否有效性
        /// </summary>
        private void Invalid(MqttOb _mqttOb)
        {
            // Throws on the first missing value, in this order: null settings, then a blank
            // BrokerUrl, UserId, UserName or Pwd, then an empty Topic list. The values checked are
            // the ones returned by the property getters.
            if (_mqttOb == null) throw new Exception("获取配置文件异常");
            if(string.IsNullOrWhiteSpace(_mqttOb.BrokerUrl))
                throw new Exception("无法获取远程通讯url.");

            if (string.IsNullOrWhiteSpace(_mqttOb.UserId))
                throw new Exception("无法获取通讯clientid.");

            if (string.IsNullOrWhiteSpace(_mqttOb.UserName))
                throw new Exception("获取配置文件name is null");
            if (string.IsNullOrWhiteSpace(_mqttOb.Pwd))
                throw new Exception("无法获取远程Key.");
            if (!_mqttOb.Topic.Any()) throw new Exception("无法获取远程配置");
        }

        /// <summary>
        /// 订阅消息
        /// </summary>
        public void SigSubscribeMessage()
        {
            // Subscribes every configured topic at the exactly-once level, regardless of QosLevels
            // in the settings.
            byte[] qosLevels = { MQTTQoSEum.QOS_LEVEL_EXACTLY_ONCE};
            client.Subscribe(_mqttOb.Topic.ToArray(), qosLevels);
        }

        /// <summary>
        /// Passes the raw client to the caller; it is null until Connection has run once.
        /// </summary>
        public void SubscribeMessage(Action<MqttClient> act)
        {
            act(client);
        }

        /// <summary>
        /// 发布消息
        /// </summary>
        public void SigPublishMessage(object obj)
        {
            // Serializes the object to JSON and publishes it as UTF-8, not retained, to the first
            // topic in Topic with the first entry of QosLevels.
            if (obj == null) return;
            //获取第一个注册的
            var message = JsonConvert.SerializeObject(obj);
            byte[] result = Encoding.UTF8.GetBytes(message);
            ushort sid = client.Publish(_mqttOb.Topic[0], result, _mqttOb.QosLevels[0], false);
        }

        public void SigPublishMessage(Action<MqttClient> act)
        {
            act(client);
        }



        /// <summary>
        /// 断开连接
        /// </summary>
        public void Disconnect()
        {
            IsCloseMqtt = true;
            if (client != null && client.IsConnected == true)
            {
                client.Disconnect();
            }
        }




        /// <summary>
        /// 订阅消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void client_MqttMsgSubscribed(object sender, MqttMsgSubscribedEventArgs e)
        {
            var topics = string.Empty;
            if (AppSetting.TaskWriteLog)
            {
                topics = string.Join(",", _mqttOb.Topic.ToArray());
            }

            Logger.Info($"【消息服务】完成消息订阅." + topics);
            //链接ping内网是否可以
            Task.Factory.StartNew(() => {
                // After each subscription a background task runs the network check. If the check
                // reports offline while the retry counter is 0 or less, as it is outside a
                // DefaultConnection retry loop, the client is disconnected. Any exception from
                // that disconnect is swallowed.
                NetCommon.ConnectedInternetStatus(p =>
                  {
                      if (!p)
                      {
                          if (this.count <= 0)
                          {
                              //状态为断开客户端
                              try
                              {
                                  if (client != null) client.Disconnect();
                              }
                              catch{}
                          }
                          
                      }
                     
                  });
                
                
            });

        }
        /// <summary>
        /// 处理服务端返回消息  根据不同的主题有服务端进行判断 消息这里处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void client_MqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
        {
            try
            {
                var remsg = Encoding.UTF8.GetString(e.Message);

                if (AppSetting.TaskWriteLog)
                {
                    Logger.Info("【消息服务】Received = " + Encoding.UTF8.GetString(e.Message) + " on topic " + e.Topic);
                }

                // Blank payloads and payloads equal to EndMsg are dropped before any parsing.
                if (string.IsNullOrWhiteSpace(remsg) || _mqttOb.EndMsg == remsg) return;
                // Parsing and printing run on a background task, so the receive handler returns at
                // once. The payload must be a JSON array of strings; a non-empty list goes to
                // PriRunAsync, and parse errors are only logged.
                var res = Task.Factory.StartNew(() =>
                {
                    
                        try
                        {
                            var response = JsonConvert.DeserializeObject<List<string>>(remsg);
                            if(response.Any())SysPri.ProketPri.PriRunAsync(response, status =>
                            {
                               
                            });

                        }
                        catch (Exception ex)
                        {
                            Logger.Error("【打印结果】:" + ex.Message);
                        }
                   

                });
            }
            catch (Exception ex)
            {
                Logger.Error("【接收打印任务异常】:" + ex.Message);
            }
        }

        private void client_MqttMsgPublished(object sender, MqttMsgPublishedEventArgs e)
        {
        }

        private void client_ConnectionClosed(object sender, EventArgs e)
        {
            Logger.Info("【消息服务】远程计算机已经关闭连接");
            // Reconnects through the singleton with the settings and callback last stored by
            // DefaultConnection. This runs the blocking retry loop on the thread that raised the
            // event.
            if (!IsCloseMqtt)
            {
                Logger.Info($"【消息服务】开始重新连接消息服务");
                CreateInstance().DefaultConnection(this._mqttOb, this._actInvoke);

            }
        }
        private void client_MqttMsgUnsubscribed(object sender, MqttMsgUnsubscribedEventArgs e)
        {
            if (AppSetting.TaskWriteLog)
            {
                Logger.Info("【取消订阅】");
            }
        }
    }
}
