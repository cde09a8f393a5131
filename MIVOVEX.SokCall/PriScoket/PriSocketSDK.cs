/*
 * Wraps a SuperSocket EasyClient for a line-based TCP exchange with one host and port. The
 * constructor wires a long-lived client whose decoded packages, close events and errors go
 * straight to the three callbacks. SendMsg writes through that client and connects first when
 * needed. SendMsgSync instead opens a separate client per call and waits up to 10 seconds for one
 * reply. Incoming packages are cut by ReceiveFilter, and outgoing text gets CRLF appended.
 */
using SuperSocket.ClientEngine;
using SuperSocket.ProtoBase;
using System;
using System.Text;
using System.Threading;

namespace MIVOVEX.SokCall.PriScoket
{
    public class PriSocketSDK  
    {
        #region  Private 

        private string _host;

        private int _port;
        
        private EasyClient client;

        private Action<string> _notification;

        /// <summary>
        /// Time of the last meaningful receive; SupSkt sets it and compares it with the heartbeat
        /// window.
        /// </summary>
        internal DateTime _lastreceivingtime;

        #endregion

        public PriSocketSDK(string host, int port, Action<string> notification, Action<EasyClientBase> action, Action<ErrorEventArgs> acterror)
        {
            this._host = host;
            this._port = port;
            this._notification = notification;
            #region  回调方法
                 client = new EasyClient();
                // Each package's Key holds the decoded text, which is passed to the notification
                // callback.
                client.Initialize(new ReceiveFilter(), request => {
                _notification.Invoke(request.Key);
            });
            client.Closed += (sender, e) =>
            {
                action.Invoke(sender as EasyClientBase);
            };
            client.Error += (sender, e) =>
            {
                acterror.Invoke(e);
            };
                
          
            #endregion
        }
      
        
        /// <summary>
        /// 发送信息
        /// </summary>
        /// <param name="client"></param>
        /// <param name="content"></param>
        private void SendMsg(EasyClient client, string content)=> client.Send(Encoding.Default.GetBytes($"{content}\r\n"));

        public string SendMsg(string content)
        {
            var result = client.IsConnected;
            if (!result)
            {
                // IPAddress.Parse accepts only an IP literal, so a host name throws
                // FormatException; .Result blocks until the connect finishes.
                result = client.ConnectAsync(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(_host), _port)).Result;
            }
            if (!result) return $"tcp error:远程服务器连接失败";
            SendMsg(client, content);
            // success only means the bytes were handed to the client, not that the server
            // answered.
            return "success";
        }
        /// <summary>
        /// 同步
        /// </summary>
        /// <param name="content"></param>
        public string SendMsgSync(string content,out bool result)
        {
            result = false;
            // A fresh client per call keeps the reply from reaching the shared client's
            // notification callback.
            var client = new EasyClient();
            var canWait = true;
            string data = string.Empty;
            client.Initialize(new ReceiveFilter(), request => {
                data = request.Key;
                Volatile.Write(ref canWait, false);
            });

            var connected = client.ConnectAsync(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(_host), _port)).Result;
            if (!connected) return $"tcp error:远程服务器连接失败";
            SendMsg(client, content);
            var endtime = DateTime.Now.AddSeconds(10);
            // Busy-waits until the receive callback clears the flag, or until 10 seconds have
            // passed. On timeout the client is closed before returning.
            while (Volatile.Read(ref canWait))
            {
                if (DateTime.Now > endtime)
                {
                    client.Close();
                    return "tcp error:请求超时";
                }
            }
            client.Close();
            result = true;
            return data;
        }
        /// <summary>
        /// 关闭服务器
        /// </summary>
        public void Close()
        {
            if (client.IsConnected) client.Close();
        }
    }
}
