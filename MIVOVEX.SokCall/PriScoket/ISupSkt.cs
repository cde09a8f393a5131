using System;

namespace MIVOVEX.SokCall.PriScoket
{
    /// <summary>
    /// The TCP print client contract. SendMessage returns "success" or an error text rather than
    /// throwing on connect failure.
    /// </summary>
    public interface ISupSkt
    {

        /// <summary>
        /// 结束打印
        /// </summary>
        void Pir_Quit();

        /// <summary>
        /// Returns the raw send result, which is "success" once the bytes are written.
        /// </summary>
        string Register(string userid);

        Action<string> OnNotification { get; set; }


        /// <summary>
        /// 发送注册信息
        /// </summary>
        /// <param name="msgtype"></param>
        /// <param name="content"></param>
        string SendMessage(MsgType msgtype, string content);

        /// <summary>
        /// 发送信息
        /// </summary>
        /// <param name="comand"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        string SendMessage(string comand, string msg);


        /// <summary>
        /// Serializes t to JSON and prefixes it with comand.
        /// </summary>
        string SendMessage<T>(string comand, T t);




    }
}
