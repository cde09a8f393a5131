using System;
using GalaSoft.MvvmLight.Messaging;

namespace MIVOVEX.Common
{
    /// <summary>
    /// 消息管理（基于 MvvmLight 的 Messenger.Default）：不带令牌发送的消息只送达不带令牌注册的接收者，带令牌的只送达同一令牌的接收者
    /// </summary>
    public static class MessageManager
    {
        /// <summary>
        /// 发送消息（不带令牌）
        /// </summary>
        /// <param name="message">消息</param>
        public static void SendMessage(MessageEntity message)
        {
            Messenger.Default.Send(message);
        }

        /// <summary>
        /// 发送消息到指定令牌
        /// </summary>
        /// <param name="message">消息</param>
        /// <param name="token">令牌（ConstField）</param>
        public static void SendMessage(MessageEntity message, string token)
        {
            Messenger.Default.Send(message, token);
        }

        /// <summary>
        /// 注册接收不带令牌的消息
        /// </summary>
        /// <param name="recipient">接收者（窗口或用户控件）</param>
        /// <param name="action">处理方法</param>
        public static void InitMessage(object recipient, Action<MessageEntity> action)
        {
            Messenger.Default.Register(recipient, action);
        }

        /// <summary>
        /// 注册接收指定令牌的消息
        /// </summary>
        /// <param name="recipient">接收者（窗口或用户控件）</param>
        /// <param name="token">令牌（ConstField）</param>
        /// <param name="action">处理方法</param>
        public static void InitMessage(object recipient, string token, Action<MessageEntity> action)
        {
            Messenger.Default.Register(recipient, token, action);
        }
    }
}
