// Stand-in for M2Mqtt's event arguments (uPLibrary.Networking.M2Mqtt.Messages; the package is not
// served): only the members MIVOVEX.SokCall's MqttService reads. MqttClient.cs beside it raises them.
using System;

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    /// <summary>
    /// 收到的消息
    /// </summary>
    public class MqttMsgPublishEventArgs : EventArgs
    {
        public MqttMsgPublishEventArgs(string topic, byte[] message)
        {
            Topic = topic;
            Message = message;
        }

        public string Topic { get; private set; }

        public byte[] Message { get; private set; }
    }

    /// <summary>
    /// 订阅已确认（SUBACK）
    /// </summary>
    public class MqttMsgSubscribedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// 取消订阅已确认（UNSUBACK）
    /// </summary>
    public class MqttMsgUnsubscribedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// 消息已发布（QoS 0 发出后；QoS 1 PUBACK；QoS 2 PUBCOMP）
    /// </summary>
    public class MqttMsgPublishedEventArgs : EventArgs
    {
    }
}
