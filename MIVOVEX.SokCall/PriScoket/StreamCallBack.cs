using System;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace MIVOVEX.SokCall.PriScoket
{
    /// <summary>
    /// Polling read loop on the socket stream, handing each received chunk to the callback.
    /// </summary>
    public class StreamCallBack
    {
        private NetworkStream _stream = null;

        private Action<StreamTask> act;

        public StreamCallBack(NetworkStream stream, Action<StreamTask> actt)
        {
            _stream = stream;
            act = actt;
        }
        public void StartCallBackAsyncEvent()
        {
            // One buffer is reused by every read, so a slow consumer can see its data overwritten
            // by the next read.
            StreamTask ptask = new StreamTask();

            Task.Factory.StartNew(() =>
            {
                while (true)
                {

                    // A fresh cancellation source every 2.5 s; it is only passed along with the
                    // data and never cancels the read.
                    ptask.cts = new System.Threading.CancellationTokenSource(2500);//2.5秒后取消

                    try//超时处理
                    {
                        _stream.ReadTimeout = 2000;
                        if (_stream.CanRead)//判断服务端是否发送数据 如果数据可读的时候 是选择同步读取数据还是异步读取数据
                        {
                            // The next read starts only once this one has finished, so reads never
                            // overlap in the shared buffer.
                            var ar = _stream.BeginRead(ptask.buffer, 0, ptask.buffer.Length,
                                            new AsyncCallback(CallBackAsyncEvent), (ptask.buffer, ptask.cts));
                            ar.AsyncWaitHandle.WaitOne();
                        }
                        else
                            act(null);
                        Task.Delay(2500).Wait();
                    }
                    catch (Exception)
                    {
                        // The stream is closed or the link is broken: the loop ends.
                        break;
                    }
                }
            });
        }



        private void CallBackAsyncEvent(IAsyncResult ar)
        {
            // State is the (buffer, source) tuple passed to BeginRead.
            var res = ((byte[] bufferRecv, System.Threading.CancellationTokenSource cts))ar.AsyncState;

            int bytesread;
            try
            {
                bytesread = _stream.EndRead(ar);
            }
            catch (Exception)
            {
                // Reset or closed while the read was pending.
                bytesread = 0;
            }

            if (bytesread > 0)
            {
                // Decodes only the bytes actually read; a UTF-8 character split between two reads
                // decodes wrongly.
                var str_data = Encoding.UTF8.GetString(res.bufferRecv, 0, bytesread);//数据接收的时候是byte 转换成其他的格式进行传输的   所以读取数据也应该是相应的格式
                //判断传递的真实数据
                act(new StreamTask()
                {
                    datastr = str_data,
                    buffer = res.bufferRecv,
                    CancellationToken = res.cts.Token
                });
            }
            else
                // The remote side has closed the link: closing the stream ends the read loop and
                // lets the client see it is no longer connected.
                _stream.Close();
        }


    }
}
