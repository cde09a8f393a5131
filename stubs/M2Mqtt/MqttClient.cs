// Stand-in for M2Mqtt's MqttClient (uPLibrary.Networking.M2Mqtt; the package is not served): a small
// working MQTT 3.1.1 client over TcpClient, broker port 1883, with only the members MIVOVEX.SokCall's
// MqttService calls plus what the service replacement needs to publish (Connect, Publish,
// Disconnect). QoS 0, 1 and 2 both ways, PINGREQ every keep-alive period. Subscribe needs a
// connected client. ConnectionClosed is raised once per link, by Disconnect or when the broker ends
// the link.
// Written from its callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    /// <summary>
    /// MQTT 3.1.1 客户端
    /// </summary>
    public class MqttClient
    {
        private const int BrokerPort = 1883;
        private const int WaitMs = 10000;

        private readonly string _brokerHostName;
        private readonly object _writeLock = new object();
        private readonly HashSet<ushort> _qos2Received = new HashSet<ushort>();
        private NetworkStream _stream;
        private Timer _keepAlive;
        private int _messageId;

        public MqttClient(string brokerHostName)
        {
            _brokerHostName = brokerHostName;
        }

        public event EventHandler<MqttMsgPublishEventArgs> MqttMsgPublishReceived;

        public event EventHandler<MqttMsgSubscribedEventArgs> MqttMsgSubscribed;

        /// <summary>
        /// Declared for MqttService's handler; nothing unsubscribes, so it is never raised.
        /// </summary>
        public event EventHandler<MqttMsgUnsubscribedEventArgs> MqttMsgUnsubscribed;

        public event EventHandler<MqttMsgPublishedEventArgs> MqttMsgPublished;

        public event EventHandler ConnectionClosed;

        public bool IsConnected => _stream != null;

        /// <summary>
        /// Returns the CONNACK code (0 = accepted); throws when the broker can't be reached or doesn't answer.
        /// </summary>
        public byte Connect(string clientId, string username, string password, bool cleanSession, ushort keepAlivePeriod)
        {
            var tcp = new TcpClient();
            tcp.Connect(_brokerHostName, BrokerPort);
            var stream = tcp.GetStream();
            stream.ReadTimeout = WaitMs;
            var body = new MemoryStream();
            WriteString(body, "MQTT");
            body.WriteByte(4);
            body.WriteByte((byte)((username != null ? 0x80 : 0) | (password != null ? 0x40 : 0) | (cleanSession ? 0x02 : 0)));
            WriteId(body, keepAlivePeriod);
            WriteString(body, clientId ?? "");
            if (username != null) WriteString(body, username);
            if (password != null) WriteString(body, password);
            WritePacket(stream, 0x10, body.ToArray());
            byte header = 0;
            byte[] connack = null;
            try { connack = ReadPacket(stream, out header); } catch (IOException) { }
            if (connack == null || header != 0x20 || connack[1] != 0)
            {
                stream.Close();
                if (connack == null || header != 0x20) throw new IOException("The broker did not accept the connection.");
                return connack[1];
            }
            stream.ReadTimeout = Timeout.Infinite;
            _stream = stream;
            new Thread(() => Receive(stream)) { IsBackground = true }.Start();
            // In this stub the timer sends PINGREQ every period even while other packets flow, and
            // a missing PINGRESP never closes the link. M2Mqtt, by contrast, pings only after a
            // quiet period and closes the connection when no PINGRESP comes back.
            if (keepAlivePeriod > 0)
                _keepAlive = new Timer(_ => { try { Send(0xC0, new byte[0]); } catch (Exception) { } }, null, keepAlivePeriod * 1000, keepAlivePeriod * 1000);
            return 0;
        }

        public ushort Subscribe(string[] topics, byte[] qosLevels)
        {
            var id = NextId();
            SendSubscribe(id, topics, qosLevels);
            return id;
        }

        public ushort Publish(string topic, byte[] message, byte qosLevel, bool retain)
        {
            var id = NextId();
            var body = new MemoryStream();
            WriteString(body, topic);
            if (qosLevel > 0) WriteId(body, id);
            body.Write(message, 0, message.Length);
            // No copy is kept for retransmission here, so a QoS 1 or 2 message whose
            // acknowledgement is lost is never resent. M2Mqtt resends unacknowledged messages a
            // limited number of times.
            Send((byte)(0x30 | (qosLevel << 1) | (retain ? 1 : 0)), body.ToArray());
            if (qosLevel == 0) MqttMsgPublished?.Invoke(this, new MqttMsgPublishedEventArgs());
            return id;
        }

        public void Disconnect()
        {
            // The link is taken before DISCONNECT goes out, so the close is raised here, not by the
            // receive thread once the broker has closed the socket.
            var stream = Interlocked.Exchange(ref _stream, null);
            if (stream == null) return;
            try { lock (_writeLock) WritePacket(stream, 0xE0, new byte[0]); } catch (Exception) { }
            Ended(stream);
        }

        private void SendSubscribe(ushort id, string[] topics, byte[] qosLevels)
        {
            var body = new MemoryStream();
            WriteId(body, id);
            for (int i = 0; i < topics.Length; i++)
            {
                WriteString(body, topics[i]);
                // In this stub, a shorter qosLevels array reuses its last level for the remaining
                // topics. M2Mqtt instead throws when topics and QoS levels differ in length.
                body.WriteByte(qosLevels[Math.Min(i, qosLevels.Length - 1)]);
            }
            Send(0x82, body.ToArray());
        }

        private void Receive(NetworkStream stream)
        {
            try
            {
                byte header;
                byte[] body;
                while ((body = ReadPacket(stream, out header)) != null)
                {
                    switch (header >> 4)
                    {
                        case 3: // PUBLISH
                            int qos = (header >> 1) & 3;
                            int topicLength = (body[0] << 8) | body[1];
                            var topic = Encoding.UTF8.GetString(body, 2, topicLength);
                            int start = 2 + topicLength + (qos > 0 ? 2 : 0);
                            var id = qos > 0 ? (ushort)((body[2 + topicLength] << 8) | body[3 + topicLength]) : (ushort)0;
                            var payload = new byte[body.Length - start];
                            Buffer.BlockCopy(body, start, payload, 0, payload.Length);
                            if (qos == 1) Send(0x40, IdBytes(id));
                            // This stub raises MqttMsgPublishReceived for an incoming QoS 2
                            // message as soon as PUBLISH arrives. M2Mqtt holds the message until
                            // the broker's PUBREL and raises the event then.
                            if (qos == 2)
                            {
                                Send(0x50, IdBytes(id));
                                // A retransmitted QoS 2 message (same id before PUBREL) is delivered once.
                                lock (_qos2Received) if (!_qos2Received.Add(id)) break;
                            }
                            MqttMsgPublishReceived?.Invoke(this, new MqttMsgPublishEventArgs(topic, payload));
                            break;
                        case 4: // PUBACK
                        case 7: // PUBCOMP
                            MqttMsgPublished?.Invoke(this, new MqttMsgPublishedEventArgs());
                            break;
                        case 5: // PUBREC
                            Send(0x62, IdBytes(Id(body)));
                            break;
                        case 6: // PUBREL
                            lock (_qos2Received) _qos2Received.Remove(Id(body));
                            Send(0x70, IdBytes(Id(body)));
                            break;
                        case 9: // SUBACK
                            MqttMsgSubscribed?.Invoke(this, new MqttMsgSubscribedEventArgs());
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // The link is gone (or closed by Disconnect); Closed tells whoever listens, once.
            }
            Closed(stream);
        }

        private void Closed(NetworkStream stream)
        {
            if (Interlocked.CompareExchange(ref _stream, null, stream) == stream) Ended(stream);
        }

        private void Ended(NetworkStream stream)
        {
            _keepAlive?.Dispose();
            stream.Close();
            ConnectionClosed?.Invoke(this, EventArgs.Empty);
        }

        private ushort NextId()
        {
            return (ushort)(Interlocked.Increment(ref _messageId) % 65535 + 1);
        }

        private void Send(byte header, byte[] body)
        {
            var stream = _stream;
            if (stream == null) throw new IOException("The MQTT client is not connected.");
            lock (_writeLock) WritePacket(stream, header, body);
        }

        private static ushort Id(byte[] body) => (ushort)((body[0] << 8) | body[1]);

        private static byte[] IdBytes(ushort id) => new[] { (byte)(id >> 8), (byte)id };

        private static void WriteId(Stream s, ushort id) => s.Write(IdBytes(id), 0, 2);

        private static void WriteString(Stream s, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            WriteId(s, (ushort)bytes.Length);
            s.Write(bytes, 0, bytes.Length);
        }

        private static void WritePacket(Stream s, byte header, byte[] body)
        {
            var packet = new MemoryStream();
            packet.WriteByte(header);
            int length = body.Length;
            do
            {
                byte digit = (byte)(length % 128);
                length /= 128;
                packet.WriteByte(length > 0 ? (byte)(digit | 0x80) : digit);
            } while (length > 0);
            packet.Write(body, 0, body.Length);
            s.Write(packet.ToArray(), 0, (int)packet.Length);
        }

        /// <summary>
        /// Reads one packet; null when the link has ended.
        /// </summary>
        private static byte[] ReadPacket(Stream s, out byte header)
        {
            header = 0;
            int b = s.ReadByte();
            if (b < 0) return null;
            header = (byte)b;
            int length = 0, multiplier = 1;
            do
            {
                if ((b = s.ReadByte()) < 0) return null;
                length += (b & 0x7F) * multiplier;
                multiplier *= 128;
            } while ((b & 0x80) != 0);
            var body = new byte[length];
            for (int read = 0, n; read < length; read += n)
                if ((n = s.Read(body, read, length - read)) <= 0) return null;
            return body;
        }
    }
}
