/*
 * Exception that carries only a message, which is handed to the base constructor.
 */
using System;

namespace MIVOVEX.SokCall.Ex
{
    /// <summary>
    /// 通信服务异常：连接重试循环遇到它即停止
    /// </summary>
    public class SokCallExceptio : Exception
    {
        public SokCallExceptio(string message) : base(message)
        {
        }
    }
}
