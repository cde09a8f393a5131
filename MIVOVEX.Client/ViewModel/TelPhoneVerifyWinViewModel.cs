/*
 * Drives the window that links a new phone number to the logged-in user. GetVerifyCode validates
 * the number and rejects the one already cached in AppDataCache.UserInfo. It then asks
 * VerificationCodeHelper to send a code and starts a 120-second button countdown driven by a
 * one-second DispatcherTimer. CorrelateNewTelPhone validates the number again and checks the typed
 * code against the helper together with the phone number. It then calls MainBiz.BindingTelPhone,
 * and only a true result updates the cached number and closes the window. The countdown is stopped
 * only through the callback handed to the helper.
 */
using MIVOVEX.BLL;
using MIVOVEX.Client.Helper;
using MIVOVEX.Common;
using MIVOVEX.Common.API;
using GalaSoft.MvvmLight.Command;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace MIVOVEX.Client.ViewModel
{
    public class TelPhoneVerifyWinViewModel : BaseViewModel
    {
        #region 绑定属性
        private string phoneNum;
        public string PhoneNum
        {
            get { return phoneNum; }
            set { phoneNum = value; RaisePropertyChanged("PhoneNum"); }
        }

        private string verifyCode;
        public string VerifyCode
        {
            get { return verifyCode; }
            set { verifyCode = value; RaisePropertyChanged("VerifyCode"); }
        }

        private bool enlableVerifyBtn;
        public bool EnlableVerifyBtn
        {
            get { return enlableVerifyBtn; }
            set { enlableVerifyBtn = value; RaisePropertyChanged("EnlableVerifyBtn"); }
        }

        private string verifyBtnContent;
        public string VerifyBtnContent
        {
            get { return verifyBtnContent; }
            set { verifyBtnContent = value; RaisePropertyChanged("VerifyBtnContent"); }
        }

        /// <summary>
        /// 关联手机号命令
        /// </summary>
        public RelayCommand ConfirmCommand { get; set; }
        /// <summary>
        /// 获取验证码命令
        /// </summary>
        public RelayCommand GetVerifyCodeCommand { get; set; }
        /// <summary>
        /// 关闭窗体命令
        /// </summary>
        public RelayCommand CloseCorrelateWinCommand { get; set; }
        #endregion

        /// <summary>
        /// Created in InitBaseInfo and used only for the binding call.
        /// </summary>
        private MainBiz mBiz = null;

        #region 倒计时
        private DispatcherTimer contentTimer = null;
        private uint BaseContentTime = 120;
        #endregion

        /// <summary>
        /// InitBaseInfo runs first, so mBiz and contentTimer exist before any command can use them.
        /// </summary>
        public TelPhoneVerifyWinViewModel(Window win)
            : base(win)
        {
            InitBaseInfo();
            RegisterCommand();
        }

        /// <summary>
        /// 初始化基础信息
        /// </summary>
        private void InitBaseInfo()
        {
            mBiz = new MainBiz();
            EnlableVerifyBtn = true;
            VerifyBtnContent = "获取验证码";
            Util.SetTextFocus("txtPhone", mainWin);
            SetContentTimer();
        }

        #region 命令注册
        private void RegisterCommand()
        {
            CloseCorrelateWinCommand = new RelayCommand(() => { CloseWindow(); });
            GetVerifyCodeCommand = new RelayCommand(() => { GetVerifyCode(); });
            ConfirmCommand = new RelayCommand(() => { CorrelateNewTelPhone(); });
        }
        #endregion

        #region 关联新手机号
        /// <summary>
        /// 关联新手机号
        /// </summary>
        private void CorrelateNewTelPhone()
        {
            // All checks and the server call run in a worker task; reading Result below waits for
            // it, so the cache update and close happen only after the outcome is known. Each
            // failing step shows its own tip and returns false, leaving the window open.
            var bindingRet = Task<bool>.Factory.StartNew(() =>
            {
                if (!RegexCheck.CheckTelNo(PhoneNum))
                {
                    TipWinHelper.ConfirmWin("提示", "请输入11位手机号码。");
                    return false;

                }
                else if (!CheckVerifyCode())
                {
                    // CheckVerifyCode has already shown and logged the helper's message, so
                    // nothing more is reported here.
                    return false;
                }
                else
                {
                    ApiResult<bool> ret = mBiz.BindingTelPhone(PhoneNum);
                    // Only code 200 counts; even then ret.Data decides, so a 200 reply carrying
                    // false leaves the window open without a message.
                    if (ret.Code != 200)
                    {
                        Logger.Error("绑定手机号失败。" + ret.Msg);
                        TipWinHelper.ConfirmWin("提示", ret.Msg);
                        return false;
                    }
                    else
                    {
                        return ret.Data;
                    }
                }
            });

            // Updating the cached user info means later comparisons against
            // AppDataCache.UserInfo.telno, such as the one in GetVerifyCode, see the new number.
            if (bindingRet.Result)
            {
                //绑定成功
                AppDataCache.UserInfo.telno = PhoneNum;
                CloseWindow();
            }
        }
        #endregion

        #region 校验验证码
        /// <summary>
        /// 校验验证码
        /// </summary>
        /// <returns></returns>
        private bool CheckVerifyCode()
        {
            string mes = string.Empty;
            // PhoneNum is passed along with the typed code, so the helper checks the code against
            // the number currently in the box.
            bool ret = VerificationCodeHelper.Instence.CheckVerificationCode(VerifyCode, out mes, PhoneNum);
            if (!ret)
            {
                Logger.Error(mes ?? "");
                TipWinHelper.ConfirmWin("提示", mes);
            }
            // Returns the helper's verdict; the message is shown only on failure.
            return ret;
        }
        #endregion

        #region 订时器
        private void SetContentTimer()
        {
            contentTimer = new DispatcherTimer();
            contentTimer.Interval = TimeSpan.FromMilliseconds(1000);
            contentTimer.Tick += ContentTimer_Tick;
        }

        void ContentTimer_Tick(object sender, EventArgs e)
        {
            // Shows the value before lowering it: 120, 119, down to 1, then 0 on every later tick,
            // since the guard stops the unsigned counter from wrapping.
            VerifyBtnContent = string.Format("获取验证码({0})", BaseContentTime);
            if (BaseContentTime > 0) BaseContentTime--;
        }

        #endregion

        #region 获取验证码
        /// <summary>
        /// 获取验证码
        /// </summary>
        private void GetVerifyCode()
        {
            try
            {
                // Validated before anything is sent, so an invalid number never starts a
                // countdown.
                if (!RegexCheck.CheckTelNo(PhoneNum))
                {
                    TipWinHelper.ConfirmWin("提示", "请输入11位手机号码。");
                    Util.SetTextFocus("txtPhone", mainWin);
                    return;
                }
                // Exact string comparison with the number already cached for this user; only that
                // number is refused here.
                if (PhoneNum == AppDataCache.UserInfo.telno)
                {
                    TipWinHelper.ConfirmWin("提示", "手机号已经被使用。");
                    Util.SetTextFocus("txtPhone", mainWin);
                    return;
                }
                // The helper sends the code; this callback is the only place that re-enables the
                // button and stops the timer.
                VerificationCodeHelper.Instence.GetVerificationCode(PhoneNum, () =>
                {
                    EnlableVerifyBtn = true;
                    VerifyBtnContent = "获取验证码";
                    contentTimer.Stop();
                });

                // Resetting before Start restarts the label at 120 even if an earlier countdown
                // was running.
                BaseContentTime = 120;
                contentTimer.Start();

                // Kept disabled until the helper's callback runs, so no second send can start
                // meanwhile.
                EnlableVerifyBtn = false;
                Util.SetTextFocus("txtVerifyCode", mainWin);
            }
            catch (Exception ex)
            {
                // Catches anything thrown by validation, the helper call or the timer setup, logs
                // it and shows the exception message.
                Logger.Error("获取验证码失败。" + ex.Message);
                TipWinHelper.ConfirmWin("提示", ex.Message);
            }
        }
        #endregion
    }
}
