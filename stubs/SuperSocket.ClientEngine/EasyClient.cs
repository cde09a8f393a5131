// Stand-in for SuperSocket.ClientEngine (no registry serves it for net48): a small working TCP
// client with only the members MIVOVEX.SokCall calls (PriSocketSDK.cs, SupSkt.cs): connect to an
// endpoint, send bytes, read on a background thread, cut what arrives into packages with the
// receive filter (ProtoBase.cs) and hand each to the handler; Closed when the link ends (IsConnected
// is already false then), Error for a failed connect, send or handler. Written from its callers.
using SuperSocket.ProtoBase;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace SuperSocket.ClientEngine
{
    /// <summary>
    /// 错误事件参数
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    /// <summary>
    /// TCP 客户端：连接、发送、接收循环
    /// </summary>
    public abstract class EasyClientBase
    {
        private volatile Socket _socket;
        private readonly object _sendLock = new object();

        /// <summary>
        /// Takes the received bytes data[0..length) and returns how many of them made a package
        /// (0 while the package is incomplete).
        /// </summary>
        protected Func<byte[], int, int> PackageHandler;

        public event EventHandler Closed;

        public event EventHandler<ErrorEventArgs> Error;

        public bool IsConnected => _socket != null;

        public Task<bool> ConnectAsync(EndPoint remoteEndPoint)
        {
            var socket = new Socket(remoteEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Connect(remoteEndPoint);
            }
            catch (Exception ex)
            {
                socket.Close();
                OnError(ex);
                return Task.FromResult(false);
            }
            _socket = socket;
            new Thread(() => Receive(socket)) { IsBackground = true }.Start();
            return Task.FromResult(true);
        }

        public void Send(byte[] data)
        {
            var socket = _socket;
            if (socket == null) throw new InvalidOperationException("The socket is not connected.");
            try
            {
                lock (_sendLock) socket.Send(data);
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }

        public void Close()
        {
            var socket = _socket;
            _socket = null;
            if (socket == null) return;
            try { socket.Shutdown(SocketShutdown.Both); } catch (SocketException) { }
            socket.Close();
        }

        protected void OnError(Exception ex)
        {
            Error?.Invoke(this, new ErrorEventArgs(ex));
        }

        private void Receive(Socket socket)
        {
            var buffer = new byte[4096];
            var pending = new byte[4096];
            int count = 0;
            try
            {
                int read;
                while ((read = socket.Receive(buffer)) > 0)
                {
                    if (count + read > pending.Length) Array.Resize(ref pending, Math.Max(pending.Length * 2, count + read));
                    Buffer.BlockCopy(buffer, 0, pending, count, read);
                    count += read;
                    int consumed;
                    while (count > 0 && (consumed = PackageHandler(pending, count)) > 0)
                    {
                        count -= consumed;
                        Buffer.BlockCopy(pending, consumed, pending, 0, count);
                    }
                }
            }
            catch (Exception ex)
            {
                // A link closed here by Close() ends quietly; any other failure is reported.
                if (_socket == socket) OnError(ex);
            }
            if (_socket == socket) _socket = null;
            socket.Close();
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// 按接收过滤器分包的 TCP 客户端
    /// </summary>
    public class EasyClient : EasyClientBase
    {
        public void Initialize<TPackageInfo>(IReceiveFilter<TPackageInfo> receiveFilter, Action<TPackageInfo> handler) where TPackageInfo : IPackageInfo
        {
            PackageHandler = (data, length) =>
            {
                int consumed;
                var package = receiveFilter.Filter(data, length, out consumed);
                if (consumed > 0)
                {
                    try { handler(package); }
                    catch (Exception ex) { OnError(ex); }
                }
                return consumed;
            };
        }
    }
}
