namespace MIVOVEX.SokCall.Enumn
{
   /// <summary>
   /// Byte values passed to M2Mqtt as QoS levels, one per subscribed topic.
   /// </summary>
   public class MQTTQoSEum
    {

        /// <summary>
        /// 至多一次 表示发送一条消息，并不关心这条消息是否传送到Broker，也不会有后续操作来保证该消息是否可达。
        /// 也就是这条消息有任何异常导致未到达的话，就彻底丢失了。
        /// </summary>
        public const byte QOS_LEVEL_AT_MOST_ONCE = 0x00;
        /// <summary>
        /// 至少一次 表示发送一条消息时，消息是一定会传送到Broker的。但由于传送异常(例如超时,Broker是否接收到了是个未知数)的原因，Broker可能会收到不止一条相同消息。
        /// 也就是说这种机制下，消息至少会送达一次。
        /// </summary>
        public const byte QOS_LEVEL_AT_LEAST_ONCE = 0x01;
        /// <summary>
        /// 恰好一次 发送一条消息时，消息一定会被Broker收到并且只收到一条消息。避免异常状况(例如超时等)导致消息重复送达。
        /// </summary>
        public const byte QOS_LEVEL_EXACTLY_ONCE = 0x02;
    }
}
