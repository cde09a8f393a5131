/*
 * Drives the forgot-password window, where the user enters an account, requests a verification
 * code and types it in; on success this window closes and a reset-password window opens for the
 * stored account id. GetVerifyCode asks LoginBiz to check the account and send a code. It keeps
 * the returned account id in AccountId and hands the returned code to VerificationCodeHelper.
 * CheckVerifyCode later checks the typed code against that helper and needs AccountId to be set. A
 * one-second DispatcherTimer counts down a 120-second cooldown on the button label, and only the
 * callback given to the helper stops it and re-enables the button.
 */
using MIVOVEX.BLL;
using MIVOVEX.Client.Helper;
using MIVOVEX.Common;
using MIVOVEX.Common.API;
using MIVOVEX.Entity.ResponseParam;
using GalaSoft.MvvmLight.Command;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace MIVOVEX.Client.ViewModel
{
    /// <summary>
    /// 忘记密码窗体
    /// </summary>
    public class ForgetPwdWinViewModel : BaseViewModel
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

        /// <summary>
        /// Set false when a code is sent, and set back to true only by the callback given to
        /// VerificationCodeHelper.
        /// </summary>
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

        public RelayCommand CloseWinCommand { get; set; }
        public RelayCommand SendVerifyCodeCommand { get; set; }
        public RelayCommand ConfirmCommand { get; set; }

        /// <summary>
        /// 输入账号密码时，修改密码暂存的账号
        /// </summary>
        private string AccountId = string.Empty;
        #endregion

        #region 倒计时
        private DispatcherTimer contentTimer = null;
        /// <summary>
        /// Seconds shown on the button label; reset to 120 on each successful send and lowered once
        /// per tick.
        /// </summary>
        private uint BaseContentTime = 120;
        #endregion

        /// <summary>
        /// InitBaseInfo runs first, so contentTimer already exists before any command that starts
        /// it can fire.
        /// </summary>
        public ForgetPwdWinViewModel(Window win)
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
            EnlableVerifyBtn = true;
            VerifyBtnContent = "获取验证码";
            Util.SetTextFocus("txtPhone", mainWin);
            SetContentTimer();
        }

        #region 命令注册
        private void RegisterCommand()
        {
            CloseWinCommand = new RelayCommand(() => { CloseWindow(); });
            SendVerifyCodeCommand = new RelayCommand(() => { GetVerifyCode(); });
            ConfirmCommand = new RelayCommand(() => { CheckVerifyCode(); });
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
                if (string.IsNullOrWhiteSpace(PhoneNum))
                {
                    TipWinHelper.ConfirmWin("提示", "请输入云打印账号");
                    Util.SetTextFocus("txtPhone", mainWin);
                    return;
                }

                // The account check and send run on a worker task, but reading Result below waits
                // for it, so the rest of the method sees the outcome in order; a non-OK reply
                // shows the server message and yields null, which skips the success branch.
                var checkRet = Task<CheckUnRespParam>.Factory.StartNew(() =>
                    {
                        var ret = LoginBiz.CheckUsernameAndSendVCode(PhoneNum);
                        if (ret.Code == (int)HttpStatusCode.OK)
                            return ret.Data;
                        else
                        {
                            Logger.Error("校验账号失败。" + ret.Msg);
                            TipWinHelper.ConfirmWin("提示", ret.Msg);
                            return null;
                        }
                    });

                if (checkRet.Result != null)
                {
                    // Shows only the first three and last four characters, e.g. "12345678901"
                    // becomes "123****8901"; a number shorter than four characters makes Substring
                    // throw, and the catch below reports it.
                    TipWinHelper.ConfirmWin("提示", "验证码已发送至您的手机[" + checkRet.Result.telno.Substring(0, 3) + "****" + checkRet.Result.telno.Substring(checkRet.Result.telno.Length - 4, 4) + "]", false, () =>
                    {
                        // AccountId is set only here, inside the callback passed to the tip
                        // window; CheckVerifyCode refuses to go on while it is empty.
                        AccountId = checkRet.Result.accountid;
                        // The server-issued code is stored in the helper so CheckVerifyCode can
                        // compare against it; this callback is the only place that re-enables the
                        // button and stops the countdown.
                        VerificationCodeHelper.Instence.SetVerificationCode(checkRet.Result.vcode, () =>
                        {
                            EnlableVerifyBtn = true;
                            VerifyBtnContent = "获取验证码";
                            contentTimer.Stop();
                        });

                        // Resetting before Start makes the label count from 120 again even if an
                        // earlier countdown was still running.
                        BaseContentTime = 120;
                        contentTimer.Start();
                        EnlableVerifyBtn = false;
                        Util.SetTextFocus("txtVerifyCode", mainWin);
                    });
                }
            }
            catch (Exception ex)
            {
                // Also reached when reading Result rethrows a failure from the task, or when the
                // masking above throws.
                Logger.Error("获取验证码失败。" + ex.Message);
                TipWinHelper.ConfirmWin("提示", ex.Message);
            }
        }
        #endregion

        #region 校验验证码
        /// <summary>
        /// 校验验证码
        /// </summary>
        private void CheckVerifyCode()
        {
            string mes = string.Empty;
            // mes receives the helper's reason when the code does not match; it is logged and
            // shown as is.
            bool ret = VerificationCodeHelper.Instence.CheckVerificationCode(VerifyCode, out mes);
            if (!ret)
            {
                Logger.Error(mes ?? "");
                TipWinHelper.ConfirmWin("提示", mes);
            }
            else if (string.IsNullOrWhiteSpace(AccountId))
            {
                // Empty when no successful send has completed its tip callback in this window.
                TipWinHelper.ConfirmWin("提示", "待重置密码的账号信息丢失");
            }
            else
            {
                // The account id is handed to the reset window so it knows which account to
                // change.
                CloseWindow();
                var resetPwdWin = new View.ResetPwdWin(AccountId);
                resetPwdWin.Show();
            }
        }
        #endregion

        #region 定时器
        private void SetContentTimer()
        {
            contentTimer = new DispatcherTimer();
            contentTimer.Interval = TimeSpan.FromMilliseconds(1000);
            contentTimer.Tick += ContentTimer_Tick;
        }

        void ContentTimer_Tick(object sender, EventArgs e)
        {
            // The value is shown before it is lowered, so ticks read 120, 119, down to 1, then 0
            // repeatedly; the guard keeps the unsigned counter from wrapping to its maximum. The
            // timer is not stopped here.
            VerifyBtnContent = string.Format("获取验证码({0})", BaseContentTime);
            if (BaseContentTime > 0) BaseContentTime--;
        }
        #endregion
    }
}
