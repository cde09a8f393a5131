namespace MIVOVEX.SokCall.PriScoket
{
   public enum MsgType
    {
        /// <summary>
        /// 注册客户端
        /// </summary>
        Register = 100,
        /// <summary>
        /// 心跳
        /// </summary>
        HeartBeat = 200,
        /// <summary>
        /// 打印结果
        /// </summary>
        PrintResults = 300,
        /// <summary>
        /// 其它
        /// </summary>
        Others = 400,
        /// <summary>
        /// 错误
        /// </summary>
        Error = 500,
        /// <summary>
        /// 自定义S后端返回系统消息
        /// </summary>
        S_MSg=600,
        /// <summary>
        /// The server sends print jobs with this code. The number must match the server exactly,
        /// and PrintResults is not handled on receive.
        /// </summary>
        PocketPrint = 710,


        /// <summary>
        /// Code for a forced logout. It blocks further automatic reconnects in SupSkt.
        /// </summary>
        S_QReset=10080
    }
}
