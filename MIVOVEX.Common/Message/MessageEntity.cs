namespace MIVOVEX.Common
{
    /// <summary>
    /// 界面间传递的消息
    /// </summary>
    public class MessageEntity
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        public MessageType messageType { get; set; }

        /// <summary>
        /// 消息内容（如协议勾选状态 bool）
        /// </summary>
        public object Message { get; set; }
    }
}
