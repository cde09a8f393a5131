/*
 * Registers the client over TCP at startup. RunAsync builds the cached SupSkt from the TCP
 * settings and calls Register until one send succeeds, sleeping 15 seconds between tries. It
 * reports online, offline or failure through the callback. The cached handler here is its own,
 * separate from ScoketHander's.
 */
using MIVOVEX.SokCall.Logs;
using System;
using System.Net.Sockets;
using System.Threading;

namespace MIVOVEX.SokCall.PriScoket
{
    public class SokSetup
    {
        /// <summary>
        /// Starts at 1, and RunAsync increments it before checking. The first run therefore tries
        /// at 2 to 10, nine attempts, and gives up at 11; a success resets it to 0, which gives a
        /// later run ten attempts.
        /// </summary>
        private int rescount = 1;//超时记数
        private int rcount = 10;//最大连接数
        /// <summary>
        /// 单例
        /// </summary>
        private static SokSetup _sokSetup;
        private static ISupSkt handler;
        //通过此属性返回对象
        public static SokSetup sokSetup {
            get
            {
                if (_sokSetup == null)
                    _sokSetup = new SokSetup();
                return _sokSetup;
            }
        }
        private static ISupSkt SSSTCPHandler(string host, int port, Action<SokEnumn> act)
        {
            if (handler == null)
            {
                handler = new SupSkt(host, port, act);
            }
            return handler;
        }
        public void RunAsync(Action<SokEnumn> act)
        {
            
            handler = SSSTCPHandler(SSKHander.configModel.tcpConf.sckhost, SSKHander.configModel.tcpConf.port, act);
            while (true)
            {
                rescount++;
                if (rescount > rcount)
                {
                    Logger.Info($"【通信服务】连接通信服务已经超过最大连接次数,连接失败，请重新登录");
                    act.Invoke(SokEnumn.TCPMQTTException);
                    break;
                }
                // Register returns success once the message is sent, so online here does not wait
                // for the server's reply.
                var result = handler.Register(SSKHander.configModel.tcpConf.userid);
                if (result == "success")
                {
                    act.Invoke(SokEnumn.MQTTTCP_Online);
                    this.rescount = 0;
                    Logger.Info($"【通信服务】已注册");
                    break;
                }
                else
                {
                    act.Invoke(SokEnumn.MQTTTCP_Offline);
                    Logger.Info($"【通信服务】服务已经断线,重新连接服务器[{rescount}/{rcount}]");
                    Thread.Sleep(15000);
                }
            }

            handler.OnNotification = context => {
                Logger.Info("【通信服务】OnNotification_ " + context);

            };
        }
    }
}
