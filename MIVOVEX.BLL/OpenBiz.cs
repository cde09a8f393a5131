/*
 * Posts to the "Open" group: a verification-code request and an operation-log entry. Each passes a
 * false flag that the other classes omit.
 */
using System.Threading.Tasks;
using MIVOVEX.Common;
using MIVOVEX.Common.API;
using MIVOVEX.Entity.ResponseParam;

namespace MIVOVEX.BLL
{
    public class OpenBiz
    {
        #region 发送验证码

        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="telno"></param>
        /// <returns></returns>
        public ApiResult<string> SendValidCode(string telno)
        {
            return SendApi.HttpRequestFunc<string>("Open", "SendValidCode", MethodEnum.Post, telno, false);
        }

        #endregion

        #region 写操作日志
        /// <summary>
        /// 写操作日志
        /// </summary>
        public static void WriteOLog(string moduleName)
        {
            // The Task is dropped, so the method returns at once and its result or exceptions
            // never reach the caller.
            Task.Factory.StartNew(() =>
              {
                  return SendApi.HttpRequestFunc<bool>("Open", "WriteOLog", MethodEnum.Post, moduleName, false);
              });
        }
        #endregion
    }
}
