using System;

namespace MIVOVEX.Common
{
    /// <summary>
    /// 日志记录（转交 MIVOVEX.SokCall.Logs.Logger，共用同一个 log4net.config）
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// 记录错误日志
        /// </summary>
        /// <param name="msg">日志内容</param>
        public static void Error(string msg)
        {
            MIVOVEX.SokCall.Logs.Logger.Error(msg);
        }

        /// <summary>
        /// 记录错误日志（含异常）
        /// </summary>
        /// <param name="msg">日志内容</param>
        /// <param name="ex">异常</param>
        public static void Error(string msg, Exception ex)
        {
            MIVOVEX.SokCall.Logs.Logger.Error(msg, ex);
        }

        /// <summary>
        /// 记录信息日志
        /// </summary>
        /// <param name="msg">日志内容</param>
        public static void Info(string msg)
        {
            MIVOVEX.SokCall.Logs.Logger.Info(msg);
        }

        /// <summary>
        /// 记录致命错误日志
        /// </summary>
        /// <param name="msg">日志内容</param>
        public static void Fatal(string msg)
        {
            MIVOVEX.SokCall.Logs.Logger.Fatal(msg);
        }
    }
}
