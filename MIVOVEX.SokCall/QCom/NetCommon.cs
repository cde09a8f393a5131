/*
 * Judges network reachability by pinging one host every 15 seconds and passing the result to
 * callbacks.
 */
using System;
using System.Configuration;
using System.Net.NetworkInformation;
using System.Timers;

namespace MIVOVEX.SokCall.QCom
{
    public class NetCommon
    {
        /// <summary>
        /// Reachability is judged by pinging this host: appSettings PingHost, else the public host.
        /// </summary>
        static string server = ConfigurationManager.AppSettings["PingHost"] ?? "www.baidu.com";

        static Ping p = new Ping();

        static Timer _tc = new Timer();

        /// <summary>
        /// Each call adds another handler to the single shared timer, and earlier handlers stay, so
        /// every tick runs all of them. The first check comes 15 seconds after Start, not at once.
        /// Elapsed runs on thread-pool threads, so a tick can fire while a slow handler, such as a
        /// connection retry loop, is still running.
        /// </summary>
        public static void ConnectedInternetStatus(Action<bool> act)
        {

            _tc.Interval = 15000;//15秒检测循环

            _tc.Elapsed += (e, s) =>
            {
                try
                {
                    var pr = p.Send(server);
                    // Any status other than Success, such as TimedOut, counts as offline.
                    if (pr.Status != IPStatus.Success)
                    {
                        act(false);
                    }
                    else
                        act(true);
                }
                catch (Exception)
                {
                    // A ping exception, such as an unresolvable host name, also counts as offline.
                    Logs.Logger.Error($"网络检测失败，请检测网络是否正常连接");
                    act(false);

                }
            };
            _tc.Start();
        }

    }
}
