/*
 * Keeps a registered TCP session with the print server and runs the print jobs it sends. The
 * constructor builds a PriSocketSDK whose notification callback parses each reply as a MsgEntity
 * and acts on its msgtype. A Register reply sets the heartbeat window and starts a one-minute
 * timer, a PocketPrint reply hands the job list to the print runner, and S_QReset marks the client
 * as forced offline. Each handled reply refreshes the SDK's last-receive time, except a
 * PocketPrint reply whose result is false. The close callback stops the timer and, when the socket
 * is down, runs Reconnection.
 */
using MIVOVEX.SokCall.Logs;
using MIVOVEX.SokCall.QCom;
using MIVOVEX.SokCall.SysPri;
using Newtonsoft.Json;
using SuperSocket.ClientEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Timers;

namespace MIVOVEX.SokCall.PriScoket
{
    public class SupSkt : ISupSkt
    {
        #region  private
        private PriSocketSDK _socketSDK;

        public Action<string> OnNotification { get; set; }

        //心跳信息
        private Timer _tc;
        /// <summary>
        /// Created on first read and then reused, so every Register reply and every close event
        /// works on the same timer.
        /// </summary>
        public Timer timer
        {
            get
            {
                if (_tc == null) _tc = new Timer();
                return _tc;
            }
        }
        //确定最大超时时间
        private int Heartime = 10;

        /// <summary>
        /// Retry counter shared by Reconnection and the offline check; 1 means no reconnect loop is
        /// running.
        /// </summary>
        private int rescount = 1;//超时记数
        private int rcount = 10;//最大连接数
        /// <summary>
        /// Set by an S_QReset reply and never cleared, so every later Reconnection call returns
        /// without trying.
        /// </summary>
        private bool isForcedOffline = false;

        #endregion

       

        public SupSkt(string host, int port, Action<SokEnumn> act)
        {
            //通信实例化
            _socketSDK = new PriSocketSDK(host, port, o => {
                          
             // msgtype values not listed in the switch, such as Others, change nothing and do not
             // refresh the receive time.
             var  msg = JsonConvert.DeserializeObject<MsgEntity>(o);
                
                switch (msg.msgtype)
                {
                    case MsgType.Register:

                        // The heartbeat window comes from the text after the first underscore in
                        // msg. For a msg of a_5, Heartime becomes 5; text that does not parse sets
                        // it to 0, because TryParse writes 0 on failure.
                        this._socketSDK._lastreceivingtime = DateTime.Now;
                        //注册打印机消息
                        int.TryParse(msg.msg.Split('_')[1], out Heartime);
                        act(SokEnumn.OnlineReminder);
                        Logger.Info("【通信服务】客户端注册:" + msg.msg);
                        // Each Register reply adds the handler and starts the 60-second timer; the
                        // close callback stops the timer and removes one handler.
                        timer.Elapsed += Timer_Elapsed;
                        timer.Interval = 60 * 1000;
                        timer.Start();
                        Task.Factory.StartNew(() =>
                        {
                            // If the network check reports offline while no reconnect loop is
                            // running, the socket is closed.
                            NetCommon.ConnectedInternetStatus(p =>
                            {
                                if (!p)
                                {
                                    if(this.rescount <= 1) _socketSDK.Close();
                                }
                            });
                            

                        });


                        break;

                    case MsgType.PocketPrint:   //打印信息
                        // Only replies with result true are processed. The job list in msg is
                        // parsed and printed on a background task, and errors are logged without
                        // notifying the server.
                        if (msg.result)
                        {
                            _socketSDK._lastreceivingtime = DateTime.Now;
                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    var res = JsonConvert.DeserializeObject<List<string>>(msg.msg);
                                    if(res.Any()) ProketPri.PriRunAsync(res, status =>
                                    {
                                    });
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error("【打印结果】:" + ex.Message);
                                  //出错不告诉服务
                                }

                            });
                        }
                        break;
                    case MsgType.Error:
                        _socketSDK._lastreceivingtime = DateTime.Now;
                    break;
                    case MsgType.HeartBeat:
                        _socketSDK._lastreceivingtime = DateTime.Now;
                        var obj = new { userid = SSKHander.configModel.tcpConf.userid, msgtype = MsgType.HeartBeat, content = "sucess" };
                        
                        if (AppSetting.TaskWriteLog)
                        {
                            Logger.Info("【HT】:" + msg.msg);

                        }
                        break;
                    // Reports ForcedOffline and sets the flag that stops Reconnection from
                    // re-registering.
                    case MsgType.S_QReset:
                        this._socketSDK._lastreceivingtime = DateTime.Now;
                        this.isForcedOffline = true;
                        act.Invoke(SokEnumn.ForcedOffline);
                        break;
                }
            }, p => {
                //关闭服务事件
                if (timer != null)
                {
                    Logger.Info("【通信服务】远程计算机已关闭连接，正在注销HT");
                    this.timer.Stop();
                    this.timer.Elapsed -= Timer_Elapsed;
                }
                   

                // Reconnection runs only when the closed client reports it is not connected, and
                // it blocks this close callback until it finishes. An exception from it is logged
                // and reported as AbnormalCommunication.
                var res = p.IsConnected;
                if (!res)
                {
                    try
                    {
                        Logger.Info("【通信服务】远程级计算机已经断开连接，正在恢复连接...");
                        this.Reconnection(act);
                    }
                    catch (Exception ex)
                    {
                        Logger.Info($"【通信服务连接异常】重新连接失败。异常-{ex.Message}_{ex.InnerException}");
                        act(SokEnumn.AbnormalCommunication);
                    }
                }
            }, ex => {
                // Socket errors are only logged here.
                Logger.Info($"【通信服务连接异常】重新连接失败，异常-{ex.Exception?.Message}_{ex.Exception?.InnerException}");
            });
        }

        /// <summary>
        /// 恢复连接
        /// </summary>
        public void Reconnection(Action<SokEnumn> act)
        {

            // The forced-offline flag is checked before each attempt. From rescount 1, attempts
            // run at 2 to 10, nine tries 20 seconds apart, and the loop gives up at 11 with
            // TCPMQTTException; success resets the counter to 1.
            while (true)
            {

                if (isForcedOffline)
                {
                    Logger.Info("【通信服务】通信注册失败,该账号已经在其地方登录了 ");
                    return;
                }
                rescount++;
                if (rescount > rcount)
                {
                    Logger.Info($"【通信服务】连接通信服务已经超过最大连接次数,连接失败，请重新登录");
                    act.Invoke(SokEnumn.TCPMQTTException);
                    break;

                }
                var result = Register(SSKHander.configModel.tcpConf.userid);
                if (result == "success")
                {
                    act.Invoke(SokEnumn.MQTTTCP_Online);
                    Logger.Info("【通信服务】已经恢复连接... ");

                    this.rescount = 1; 
                    break;
                }
                else
                {
                    act.Invoke(SokEnumn.MQTTTCP_Offline);
                    Logger.Info($"【通信服务】正在重新连接服务器[{rescount}/{rcount}]");
                    System.Threading.Thread.Sleep(20000);
                }

            }
            
        }


        /// <summary>
        /// 退出当前打印客户端
        /// </summary>
        public void Pir_Quit()
        {
            _socketSDK.Close();
        }


        /// <summary>
        /// 页面加载注册客户端
        /// </summary>
        /// <param name="userid"></param>
        /// <returns></returns>
        public string Register(string userid)
        {
            
           // Registration is an anonymous JSON object sent with no command prefix. The server's
           // answer arrives later as a Register reply in the constructor's callback.
           var obj = new { userid=userid, msgtype =MsgType.Register, content ="" };
           return SendMessage(string.Empty, obj);
        }

        /// <summary>
        /// 发送信息
        /// </summary>
        /// <param name="msgtype"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public string SendMessage(MsgType msgtype,string content)
        {
            return _socketSDK.SendMsg(ConvertMsg(msgtype, content));
          
        }


        /// <summary>
        /// Both string-command overloads send the command text immediately followed by the body,
        /// with no separator.
        /// </summary>
        public string SendMessage(string comand, string msg)
        {

            return _socketSDK.SendMsg(comand+msg);
        }

        public string SendMessage<T>(string comand,T t)
        {
            var obj= ConvertMsg(t);
            return _socketSDK.SendMsg(comand + obj);
        }

        /// <summary>
        /// 转化投字符
        /// </summary>
        /// <param name="msgtype"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private string ConvertMsg(MsgType msgtype ,string msg)
        {
            var obj = new MsgEntity { msg = msg, msgtype = msgtype };
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// 转化
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private string ConvertMsg<T>(T msg)
        {
            return JsonConvert.SerializeObject(msg);
        }

        #region  心跳 

        /// <summary>
        /// Runs every 60 seconds. Sends a heartbeat once the whole number of minutes since the
        /// last receive plus Heartime truncates to 0 or more. With Heartime 10 and the last receive
        /// 10m30s ago, that is 0, so it sends; at 11m30s ago it is 1, so it sends again while the
        /// server stays silent. At 8m30s ago it is -1, so it waits.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The heartbeat goes out through SendMessage, which first connects the shared client
            // when it is down.
            var checkdate = _socketSDK._lastreceivingtime.AddMinutes(Heartime);
            var time = (int)(DateTime.Now - checkdate).TotalMinutes;
            if (time >= 0)
            {
                var obj = new { userid = SSKHander.configModel.tcpConf.userid, msgtype = MsgType.HeartBeat, content = "" };
                SendMessage(string.Empty, obj);
            }
        }

        #endregion


    }
}
