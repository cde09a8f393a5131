/*
 * Keeps a TCP link to the print server. Connect opens it, starts a background read loop through
 * StreamCallBack, and sends a registration line naming the role and user ID. The stream sits in a
 * static field, so all instances share the last one opened. Ordinary failures return false, so the
 * retry loop in sokSetupIdle can try again.
 */
using MIVOVEX.SokCall.Logs;
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MIVOVEX.SokCall.PriScoket.SokBase;
using MIVOVEX.SokCall.QCom;

namespace MIVOVEX.SokCall.PriScoket
{
    public class SockClient
    {
        //客户端连接

        TcpClient _teClientConnect;

        StreamCallBack callbackStream;

        /// <summary>
        /// Replaced on each successful connect.
        /// </summary>
        public static NetworkStream _stream = null;

        public SockClient()
        {
        }

        /// <summary>
        /// Returns false on an ordinary failure; SokCallExceptio is thrown on to the caller. A live
        /// link is kept as it is; otherwise the old client is closed and a new one connects.
        /// </summary>
        public bool Connect(string ip, int port,Action<SokEnumn> act)
        {
            try
            {
                // A still-connected client returns at once, so repeated calls from the network
                // check do not reconnect.
                if (_teClientConnect != null && _teClientConnect.Connected) return true;
                _teClientConnect?.Close();
                _teClientConnect = new TcpClient();

                _teClientConnect.Connect(ip, port);

                if (_teClientConnect.Connected)
                {
                    _stream = _teClientConnect.GetStream();

                    //开启接收循环

                    callbackStream = new StreamCallBack(_stream, acttask);
                    // Received chunks are handed to acttask from the read loop's own task.
                    callbackStream.StartCallBackAsyncEvent();

                    //发送认证
                    var buf = Encoding.UTF8.GetBytes($"{MIVOVEX.SokCall.PriScoket.MsgCommand.Regester}*{SSKHander.configModel.RoleType}|{ SSKHander.configModel.tcpConf.userid}");

                    //写入流
                    _stream.Write(buf, 0, buf.Length);
                    // The line has the form regester*role|userid, for example regester*1|42.
                    Logs.Logger.Info("成功发送认证：" + Encoding.UTF8.GetString(buf));

                    //监控链接
                    SokBase.sokSetup.SocketClient(act);
                }
                else
                {
                    Logger.Error("无法建立连接");
                    return false;
                }

                return true;
            }
            catch (Ex.SokCallExceptio ses)
            {
                // Rethrown with only its message, so it escapes the retry loop in StartCorConnect.
                throw new Ex.SokCallExceptio(ses.Message);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);

                // Other errors, such as a refused connection, are logged and returned as false.
                return false;
            }
        }



        /// <summary>
        /// 异步回调
        /// </summary>
        /// <param name="task"></param>
        private void acttask(StreamTask task)
        {
            if (string.IsNullOrWhiteSpace(task.datastr)) return;
        }

        /// <summary>
        /// mqtt接收任务
        /// </summary>
        /// <param name="sendres"></param>
        public static void ReciveAsyncEvet(string sendres) {
            Task.Factory.StartNew(() =>
            {
                if (string.IsNullOrWhiteSpace(sendres)) return;
            });
        }
    }

}
