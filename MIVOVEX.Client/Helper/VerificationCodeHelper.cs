/*
 * Holds one SMS verification code at a time and expires it after a timeout. A code comes either
 * from the server through GetVerificationCode or from the caller through SetVerificationCode, and
 * both arm one shared System.Timers.Timer through SetCodeValidity. A completed
 * CheckVerificationCode and the timer's expiry both clear the code, stop the timer and run the
 * stored callback.
 */
using MIVOVEX.Common;
using System;
using System.Threading.Tasks;
using System.Timers;

namespace MIVOVEX.Client.Helper
{ 
    public sealed class VerificationCodeHelper
    {
        /// <summary>
        /// Static and shared by the single instance; an empty value means there is no valid code.
        /// </summary>
        private static string staticCode = string.Empty;
        private static string staticPhone = string.Empty;
        private Action callBack = null;
        private Timer timer = null;
        private TimeSpan defaultTS = default(TimeSpan);

        /// <summary>
        /// The constructor is private, so this is the only instance.
        /// </summary>
        public static readonly VerificationCodeHelper Instence = new VerificationCodeHelper();

        /// <summary>
        /// 初始化值
        /// </summary>
        private VerificationCodeHelper()
        {
            timer = new Timer();
            //设置默认时间为2分钟
            defaultTS = TimeSpan.FromMilliseconds(120 * 1000);
        }

        /// <summary>
        /// 从网络获取验证码
        /// </summary>
        /// <param name="phoneNumber">接受验证码的电话号码</param>
        /// <param name="callback">失效后的回调事件</param>
        /// <param name="timeSpan">验证码有效的时间</param>
        public void GetVerificationCode(string phoneNumber ,Action  callback = null , TimeSpan timeSpan =default(TimeSpan))
        {
            // The callback is replaced before the phone check, so it changes even if the call then
            // throws.
            callBack = callback;
            if (!RegexCheck.CheckTelNo(phoneNumber))
            {
                throw new ArgumentException("电话号码不正确！");
            }
            string errMsg = null;
            // The request runs on a task, but Result below blocks until it finishes, so this
            // method is effectively synchronous; an exception inside the task comes out as an
            // AggregateException.
            var getCodeTask = Task<string>.Factory.StartNew(() =>
            {
                BLL.OpenBiz bll = new BLL.OpenBiz();
                var result = bll.SendValidCode(phoneNumber);
                if (result == null || result.Code != 200)
                {
                    errMsg = result?.Msg;
                    return string.Empty;
                }
                return result.Data;
            });
            // A failed request stores an empty code, which discards any earlier code, and then
            // throws the error message captured by the task.
            staticCode = getCodeTask.Result;
            staticPhone = phoneNumber;
            if (string.IsNullOrWhiteSpace(staticCode))
            {
                throw new Exception(errMsg ?? "获取验证码失败！");
            }
            SetCodeValidity(timeSpan);
        }

        /// <summary>
        /// 从别的来验证码
        /// </summary>
        /// <param name="vcode">验证码</param>
        /// <param name="callback">失效后的回调事件</param>
        /// <param name="timeSpan">验证码有效的时间</param>
        public void SetVerificationCode(string vcode, Action callback = null, TimeSpan timeSpan = default(TimeSpan))
        {
            callBack = callback;
            // Only the code changes; the phone stays from the last GetVerificationCode, and a
            // check that passes a phone number compares against it.
            staticCode = vcode;
            SetCodeValidity(timeSpan);
        }

        /// <summary>
        /// 检查输入的验证码是否正确
        /// </summary>
        /// <param name="code">原始验证码</param>
        /// <param name="errorMsg">如果不正确的提示</param>
        /// <param name="phoneNumber">使用验证码的电话号码（给出时须是接收验证码的号码）</param>
        /// <returns></returns>
        public bool CheckVerificationCode(string code,out string errorMsg, string phoneNumber = null)
        {
            errorMsg = string.Empty;
            // Blank input is rejected without using up the stored code.
            if (string.IsNullOrWhiteSpace(code))
            {
                errorMsg = "验证码为空！";
                return false;
            }
            if (string.IsNullOrWhiteSpace(staticCode))
            {
                errorMsg = "验证码已失效，请重新获取。";
                return false;
            }
            //保存当前验证结果
            bool isValidity = code.Equals(staticCode) && (phoneNumber == null || phoneNumber == staticPhone);

            //清除计时器事件
            staticCode = string.Empty;
            // The comparison is case-sensitive, and a null phone skips the phone match. Any
            // completed comparison, right or wrong, clears the code and fires the callback, so
            // each code allows one attempt; with code "1234", a first check of "1234" returns true
            // and a second check reports it expired.
            timer.Stop();
            callBack?.Invoke();
            if (!isValidity)
                errorMsg = "验证码不正确。";
            return isValidity;
        }

        /// <summary>
        /// 设置验证码超时时间
        /// </summary>
        /// <param name="timeSpan"></param>
        private void SetCodeValidity(TimeSpan timeSpan)
        {
            // A default TimeSpan means two minutes, 120000 ms.
            if (timeSpan == default(TimeSpan))
            {
                timeSpan = defaultTS;
            }
            timer.Interval = timeSpan.TotalMilliseconds;
            // Removing the handler before adding it keeps exactly one subscription across repeated
            // calls; Start then runs the countdown with the new interval.
            timer.Elapsed -= Timer_Elapsed;
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
        }

        /// <summary>
        /// 时间完成执行的回调事件
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed fires on a thread-pool thread, so the callback does not run on the UI
            // thread.
            staticCode = string.Empty;
            timer.Stop();
            callBack?.Invoke();
        }

    }
}
