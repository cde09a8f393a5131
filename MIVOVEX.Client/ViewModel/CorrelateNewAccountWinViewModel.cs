/*
 * Backs the window that links a new cloud-platform account using a phone number and a verification
 * code. GetVerifyCode checks the phone format, asks VerificationCodeHelper for a code, then
 * disables the button and starts a one-second timer that rewrites the button text as a countdown.
 * The next-step command checks the entered code with the same helper and asks the user to confirm.
 * It then resolves the phone to a customer id on a worker task and links that id with
 * MainBiz.RelatedAccountInfo. A successful link clears the saved WeChat id, user name and password
 * and restarts the program.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using MIVOVEX.BLL;
using MIVOVEX.Client.Helper;
using MIVOVEX.Common;
using MIVOVEX.Entity.ResponseParam;
using GalaSoft.MvvmLight.Command;

namespace MIVOVEX.Client.ViewModel
{
    /// <summary>
    /// 关联新账号
    /// </summary>
    public class CorrelateNewAccountWinViewModel : BaseViewModel
    {

        #region 属性
        private string phoneNum;
        /// <summary>
        /// 云平台账号
        /// </summary>
        public string PhoneNum
        {
            get { return phoneNum; }
            set
            {
                phoneNum = value;
                RaisePropertyChanged("PhoneNum");
            }
        }

        private string verifyCode;
        /// <summary>
        /// 验证码
        /// </summary>
        public string VerifyCode
        {
            get { return verifyCode; }
            set
            {
                verifyCode = value;
                RaisePropertyChanged("VerifyCode");
            }
        }

        /// <summary>
        /// Bound to the verify-code button's enabled state. GetVerifyCode sets it to false, and the
        /// callback given to GetVerificationCode sets it back to true.
        /// </summary>
        private bool enlableVerifyBtn;
        /// <summary>
        /// 激活验证码按钮
        /// </summary>
        public bool EnlableVerifyBtn
        {
            get { return enlableVerifyBtn; }
            set
            {
                enlableVerifyBtn = value;
                RaisePropertyChanged("EnlableVerifyBtn");
            }
        }

        private string verifyBtnContent;
        /// <summary>
        /// 获取验证码内容
        /// </summary>
        public string VerifyBtnContent
        {
            get { return verifyBtnContent; }
            set
            {
                verifyBtnContent = value;
                RaisePropertyChanged("VerifyBtnContent");
            }
        }

        #endregion

        #region 命令

        /// <summary>
        /// 下一步
        /// </summary>
        public RelayCommand NextStepCommand { get; set; }
        /// <summary>
        /// 获取验证码
        /// </summary>
        public RelayCommand GetVerifyCodeCommand { get; set; }
        /// <summary>
        /// 关闭关联新账号窗口
        /// </summary>
        public RelayCommand CloseCorrelateWinCommand { get; set; }

        #endregion
        private MainBiz mBiz = null;
        /// <summary>
        /// Created but not started in InitBaseInfo. Only GetVerifyCode starts it, and only the
        /// GetVerificationCode callback stops it.
        /// </summary>
        private DispatcherTimer contentTimer = null;
        /// <summary>
        /// Seconds shown on the verify-code button; uint, set to 120 when a code is requested and
        /// decremented once per timer tick down to 0.
        /// </summary>
        private uint BaseContentTime = 120;
        #region 构造函数
        public CorrelateNewAccountWinViewModel(Window win)
            : base(win)
        {
            InitBaseInfo();
            RegisterCommand();
        }
        #endregion
        #region 方法
        private void InitBaseInfo()
        {
            mBiz = new MainBiz();
            EnlableVerifyBtn = true;
            VerifyBtnContent = "获取验证码";
            // Initial focus goes to the phone box, because a valid phone number is needed before a
            // code can be requested.
            Util.SetTextFocus("txtPhone", mainWin);
            SetContentTimer();
        }

        private void RegisterCommand()
        {
            CloseCorrelateWinCommand = new RelayCommand(() =>
            {
                CloseWindow();
            });

            GetVerifyCodeCommand = new RelayCommand(() =>
            {
                GetVerifyCode();
            });
            NextStepCommand = new RelayCommand(() =>
            {
                // The code is checked before the warning dialog appears, so a rejected code never
                // reaches the account-linking calls.
                if (!CheckVerifyCode())
                {
                    return;
                }
                TipWinHelper.CustomerWin("关联新账号", "关联新账号后，旧账号失效，打印机分享记录将转移到新账号上！", "确认", true, "取消", true, true, () =>
                {
                    CorrelateNewAccount();
                });
            });
        }
        /// <summary>
        /// 关联新账号
        /// </summary>
        private void CorrelateNewAccount()
        {
            // Both server calls run in sequence inside one task: the phone number is first
            // resolved to a custid, then that custid is linked. A non-200 code at either step logs
            // and shows its message and makes the task return false.
            var task = Task<bool>.Factory.StartNew(() =>
             {
                 var custResult = mBiz.GetSaasCustInfo(PhoneNum);
                 if (custResult.Code != 200)
                 {
                     Logger.Error("查询云平台账号失败。" + custResult.Msg);
                     TipWinHelper.ConfirmWin("提示", custResult.Msg, true);
                     return false;
                 }
                 var result = mBiz.RelatedAccountInfo(custResult.Data.custid);
                 if (result.Code != 200)
                 {
                     Logger.Error("关联新账号失败。" + result.Msg);
                     TipWinHelper.ConfirmWin("提示", result.Msg, true);
                     return false;
                 }
                 return result.Data;
             });
            // Task.Result blocks until both calls finish. When the result is false nothing more
            // happens here, so a 200 reply whose Data is false shows no message.
            if (task.Result)
            {
                TipWinHelper.ConfirmWin("提示", "关联新账号成功，将重启云打印程序。", false, () =>
                {
                    INIHelper.WriteSysSetIni("WxOpenId", string.Empty);
                    INIHelper.WriteSysSetIni("UserPwd", string.Empty);
                    INIHelper.WriteSysSetIni("UserName", string.Empty);
                    // The Restart callback disconnects the MQTT service only if one exists.
                    Util.Restart(()=>{
                        if (SokCall.SSKHander._MqttService != null)
                        {
                            SokCall.SSKHander._MqttService.Disconnect();
                        }
                    });
                });
            }
        }
        /// <summary>
        /// 检查验证码是否正确
        /// </summary>
        /// <returns></returns>
        private bool CheckVerifyCode()
        {
            string errMsg = string.Empty;
            // VerificationCodeHelper decides validity from the entered code and the phone number;
            // on failure, errMsg carries the text shown to the user.
            var result = VerificationCodeHelper.Instence.CheckVerificationCode(VerifyCode, out errMsg, PhoneNum);
            if (!result)
            {
                // errMsg may be null, in which case an empty string is logged instead.
                Logger.Error(errMsg ?? string.Empty);
                TipWinHelper.ConfirmWin("提示", errMsg, true);
            }
            return result;
        }

        /// <summary>
        /// 初始化验证码定时器
        /// </summary>
        private void SetContentTimer()
        {
            contentTimer = new DispatcherTimer();
            // One tick per second, so each tick lowers the seconds shown on the button by one.
            contentTimer.Interval = TimeSpan.FromMilliseconds(1000);
            contentTimer.Tick += ContentTimer_Tick;
        }
        void ContentTimer_Tick(object sender, EventArgs e)
        {
            // The text is built before the decrement. The first tick after a request shows 120 and
            // leaves 119, and the 121st tick shows 0. Later ticks keep showing 0, because the
            // guard stops the uint from wrapping below zero.
            VerifyBtnContent = string.Format("获取验证码({0})", BaseContentTime);
            if (BaseContentTime > 0) BaseContentTime--;
        }
        /// <summary>
        /// 获取验证码
        /// </summary>
        private void GetVerifyCode()
        {
            try
            {
                if (!RegexCheck.CheckTelNo(PhoneNum))
                {
                    TipWinHelper.ConfirmWin("提示", "电话号码格式不正确。", true);
                    Util.SetTextFocus("txtPhone", mainWin);
                    return;
                }
                // The callback restores the button text and enabled state and stops the timer.
                // When it is called is up to VerificationCodeHelper.
                VerificationCodeHelper.Instence.GetVerificationCode(PhoneNum, () =>
                {
                    EnlableVerifyBtn = true;
                    VerifyBtnContent = "获取验证码";
                    contentTimer.Stop();
                });
                // The counter is reset on every request, so each new request starts the countdown
                // again at 120.
                BaseContentTime = 120;
                contentTimer.Start();
                EnlableVerifyBtn = false;
                Util.SetTextFocus("txtVerifyCode", mainWin);
            }
            catch (Exception ex)
            {
                // Any exception from the format check or the code request is logged, and its
                // message is shown to the user.
                Logger.Error("获取验证码失败。" + ex.Message);
                TipWinHelper.ConfirmWin("提示", ex.Message, true);
            }
        }
        #endregion
    }
}
