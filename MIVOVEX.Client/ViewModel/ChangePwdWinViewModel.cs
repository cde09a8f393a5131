/*
 * Backs the change-password window, with bound text properties for the old, new and confirmation
 * passwords and commands that close the window or submit the change. Submitting runs CheckInput
 * first, then calls MainBiz.ChangeAccountPwd on a worker task and waits for its result. A non-200
 * code is logged and its message shown. On success the saved UserPwd setting is cleared, and once
 * the user confirms, the program restarts with a callback that disconnects the MQTT service if one
 * exists.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using MIVOVEX.BLL;
using MIVOVEX.Client.Helper;
using MIVOVEX.Common;
using MIVOVEX.Common.API;
using MIVOVEX.Entity.ResponseParam;
using GalaSoft.MvvmLight.Command;

namespace MIVOVEX.Client.ViewModel
{
    /// <summary>
    /// 修改密码窗口
    /// </summary>
    public class ChangePwdWinViewModel : BaseViewModel
    {
        #region 属性

        private string oldPassword;
        /// <summary>
        /// 旧密码
        /// </summary>
        public string OldPassword
        {
            get { return oldPassword; }
            set
            {
                oldPassword = value;
                RaisePropertyChanged("OldPassword");
            }
        }

        private string newPassword;
        /// <summary>
        /// 新密码
        /// </summary>
        public string NewPassword
        {
            get { return newPassword; }
            set
            {
                newPassword = value;
                RaisePropertyChanged("NewPassword");
            }
        }

        private string confirmPassword;
        /// <summary>
        /// 确认密码
        /// </summary>
        public string ConfirmPassword
        {
            get { return confirmPassword; }
            set
            {
                confirmPassword = value;
                RaisePropertyChanged("ConfirmPassword");
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 关闭修改密码窗口
        /// </summary>
        public RelayCommand CloseChangePwdWinCommand { get; set; }
        /// <summary>
        /// 确认修改密码
        /// </summary>
        public RelayCommand ConfirmModifyPwdCommand { get; set; }
        #endregion
        #region 构造函数
        public ChangePwdWinViewModel(Window win)
            : base(win)
        {
            // InitBaseInfo is empty, so construction only wires up the two commands.
            InitBaseInfo();
            RegisterCommand();
        }
        #endregion
        #region 方法
        private void InitBaseInfo()
        {

        }
        private void RegisterCommand()
        {
            CloseChangePwdWinCommand = new RelayCommand(() =>
            {
                CloseWindow();
            });
            ConfirmModifyPwdCommand = new RelayCommand(() =>
            {
                ConfirmModifyPwd();
            });
        }
        /// <summary>
        /// 确认修改密码
        /// </summary>
        private void ConfirmModifyPwd()
        {
            if (!CheckInput())
            {
                return;
            }
            // Task.Result below blocks the calling thread until ChangeAccountPwd returns, so the
            // rest of the method always works with a finished result.
            var task = Task<object>.Factory.StartNew(() =>
            {
                return MainBiz.ChangeAccountPwd(OldPassword, NewPassword);
            });
            // The task is typed as object, so its result is cast with as. A value of any other
            // type becomes null and falls through to the generic error message in the else branch.
            var result = task.Result as ApiResult<LoginRespParam>;
            if (result != null)
            {
                // Only code 200 counts as success; any other code shows the server's Msg and
                // leaves the saved settings untouched.
                if (result.Code != 200)
                {
                    Logger.Error("修改密码出错：" + result.Msg);
                    TipWinHelper.ConfirmWin("提示", result.Msg, true);
                    return;
                }
                // The stored UserPwd is cleared here, before the prompt, and again in the callback
                // that runs when the prompt is confirmed.
                INIHelper.WriteSysSetIni("UserPwd", string.Empty);
                TipWinHelper.ConfirmWin("提示", "修改密码成功，请重新登录。", false, () =>
                {
                    INIHelper.WriteSysSetIni("UserPwd", string.Empty);
                    // The callback handed to Util.Restart disconnects the shared MQTT service,
                    // checking it for null first.
                    Util.Restart(()=>{
                        if (SokCall.SSKHander._MqttService != null)
                        {
                            SokCall.SSKHander._MqttService.Disconnect();
                        }
                    });
                });
            }
            else
            {
                TipWinHelper.ConfirmWin("提示", "修改密码出现异常。", true);

            }
        }
        /// <summary>
        /// 检查输入密码是否合格
        /// </summary>
        /// <returns></returns>
        private bool CheckInput()
        {
            // The checks run in order and stop at the first failure. An empty old password only
            // moves focus to its box and shows no message.
            if (string.IsNullOrEmpty(OldPassword))
            {
                Util.SetTextFocus("txtOldPwd", mainWin);
                return false;
            }
            // Length is counted in string characters, so six is the shortest accepted new
            // password; for example, "abc12" (5 characters) is rejected here.
            if (string.IsNullOrEmpty(NewPassword) || NewPassword.Length < 6)
            {
                TipWinHelper.ConfirmWin("提示", "密码长度不能低于6位。", true);
                Util.SetTextFocus("txtNewPwd", mainWin);
                return false;
            }
            if (string.IsNullOrEmpty(ConfirmPassword) || ConfirmPassword.Length < 6)
            {
                TipWinHelper.ConfirmWin("提示", "密码长度不能低于6位。", true);
                Util.SetTextFocus("txtConfirmPwd", mainWin);
                return false;
            }
            // Both values have already passed the length checks. string.Equals is ordinal and
            // case-sensitive, so "Abc123" and "abc123" do not match.
            if (!NewPassword.Equals(ConfirmPassword))
            {
                TipWinHelper.ConfirmWin("提示", "两次新密码不一致。", true);
                return false;
            }
            return true;
        }
        #endregion
    }
}
