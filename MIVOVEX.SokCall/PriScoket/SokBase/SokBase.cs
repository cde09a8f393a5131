/*
 * Starts and retries the socket link. RunAsync leads to SocketOpen, which does nothing when no
 * socket host is set and otherwise registers a 15-second network check. Each successful check
 * creates the shared SockClient once and runs StartCorConnect, which loops until Connect returns
 * true. RunAsync therefore returns once the check is registered, before any connection exists.
 */
using System;
using System.Threading;
using MIVOVEX.SokCall.Logs;
using MIVOVEX.SokCall.QCom;

namespace MIVOVEX.SokCall.PriScoket.SokBase
{
    class sokSetupIdle
    {
        static SockClient _SockClient;

        public static void SocketOpen(Action<SokEnumn> act)
        {
            // With a blank host no check is registered and nothing starts.
            if (string.IsNullOrWhiteSpace(SSKHander.configModel.tcpConf.sckhost)) return;
            NetCommon.ConnectedInternetStatus((done) =>
            {
                //连接失败，等待网络可用
                if (!done) return;
                else
                {
                    // One SockClient is kept across checks, so later ticks reuse its live link.
                    if (_SockClient == null) _SockClient = new SockClient();
                    StartCorConnect(_SockClient, act);
                }
            });
        }

        /// <summary>
        /// 建立连接，失败时重试
        /// </summary>
        /// <param name="_SockClient"></param>
        public static void StartCorConnect(SockClient _SockClient, Action<SokEnumn> act)
        {
            while (true)
            {
                try
                {
                    // False means an ordinary failure, and the loop tries again with no limit on
                    // attempts.
                    if (!_SockClient.Connect(SSKHander.configModel.tcpConf.sckhost, SSKHander.configModel.tcpConf.port, act))
                    {
                        Thread.Sleep(2000);
                        Logger.Error($"无法建立连接,5秒后重新链接");
                        continue;
                    }
                    else
                    {
                        Logger.Info($"建立连接{SSKHander.configModel.tcpConf.sckhost}::{SSKHander.configModel.tcpConf.port}");
                    }
                    return;
                }
                catch (Ex.SokCallExceptio)
                {
                    // SokCallExceptio ends the loop and reaches the caller.
                    throw;
                }
                catch (Exception es)
                {

                    // Other exceptions are logged, and the loop retries at once without waiting.
                    Logger.Error($"无法建立连接:{es.Message}");
                }
            }
        }


    }

    class sokSetup : sokSetupIdle
    {
        public static void RunAsync(Action<SokEnumn> act)
        {
            try
            {
                //启动打印程序流
                SocketClient(act);
                // Logged as soon as the network check is registered, not after a connection is
                // made.
                Logger.Info($"结束连接尝试");
            }
            catch (Ex.SokCallExceptio ses)
            {
                throw new Ex.SokCallExceptio(ses.Message);
            }
            catch (Exception es)
            {
                Logger.Error($"{es.Message}");
            }
        }

        /// <summary>
        /// 启动client 连接环境
        /// </summary>
        public static void SocketClient(Action<SokEnumn> act)
        {
            SocketOpen(act);
        }
    }
}
