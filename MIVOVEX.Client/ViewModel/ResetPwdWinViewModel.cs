/*
 * Backs the reset-password dialog for the account id given at construction. ConfirmCommand checks
 * NewPassword and ConfirmPassword, then asks LoginBiz.ResetAccountPwd to set the new password for
 * that account. On success it clears the saved login password and closes the window after the user
 * confirms.
 */
using System;
using System.Windows;
using MIVOVEX.BLL;
using MIVOVEX.Client.Helper;
using MIVOVEX.Common;
using MIVOVEX.Common.API;
using MIVOVEX.Entity.ResponseParam;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace MIVOVEX.Client.ViewModel {
    /// <summary>
    /// 初始化密码
    /// </summary>
    public class ResetPwdWinViewModel : BaseViewModel {

        private String newPassword;
        /// <summary>
        /// 新密码
        /// </summary>
        public String NewPassword {
            get {
                return newPassword;
            }
            set {
                newPassword = value;
                RaisePropertyChanged("NewPassword");
            }
        }

        private String confirmPassword;
        /// <summary>
        /// 确认密码
        /// </summary>
        public String ConfirmPassword {
            get {
                return confirmPassword;
            }
            set {
                confirmPassword = value;
                RaisePropertyChanged("ConfirmPassword");
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public RelayCommand CloseWinCommand { get; set; }

        /// <summary>
        /// 确认新密码
        /// </summary>
        public RelayCommand ConfirmCommand { get; set; }

        /// <summary>
        /// Account whose password is reset; set once by the constructor and sent with the new
        /// password.
        /// </summary>
        private string AccountId = String.Empty;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="win"></param>
        /// <param name="accountid"></param>
        public ResetPwdWinViewModel(Window win, String accountid) : base(win) {
            AccountId = accountid;
            RegisterCommand();
        }

        /// <summary>
        /// 命令注册
        /// </summary>
        private void RegisterCommand() {
            CloseWinCommand = new RelayCommand(() => {
                CloseWindow();
            });

            ConfirmCommand = new RelayCommand(() => {
                ConfirmModifyPwd();
            });
        }

        /// <summary>
        /// Unlike ModifyPwdWinViewModel, no old password is read: LoginBiz.ResetAccountPwd receives
        /// only AccountId and the new password, and the task's Result is read at once, so the call
        /// is waited on.
        /// </summary>
        private void ConfirmModifyPwd() {
            if (!CheckInput()) {
                return;
            }
            var t = System.Threading.Tasks.Task<Object>.Factory.StartNew(() => {
                return LoginBiz.ResetAccountPwd(AccountId, NewPassword);
            });
            // A result that is not ApiResult<bool> becomes null and takes the generic error
            // branch. On a 200 code, the saved UserPwd is cleared and the window closes after the
            // user confirms.
            ApiResult<bool> apiResult = t.Result as ApiResult<bool>;
            if (apiResult != null) {
                if (apiResult.Code != 200) {
                    Logger.Error("重置密码出错：" + apiResult.Msg);
                    TipWinHelper.ConfirmWin("提示", apiResult.Msg, true);
                    return;
                } else {//清空本地的密码信息
                    INIHelper.WriteSysSetIni("UserPwd", String.Empty);
                    TipWinHelper.ConfirmWin("提示", "重置密码成功，请重新登录。", false, () => {
                        CloseWindow();
                    });
                }
            } else {
                TipWinHelper.ConfirmWin("提示", "重置密码出现异常。", true);
            }
        }

        /// <summary>
        /// Same rules as in ModifyPwdWinViewModel: each field needs six or more characters and the
        /// two must match exactly. Focus moves to the first field that is too short; a mismatch
        /// only shows the message.
        /// </summary>
        private bool CheckInput() {
            if (String.IsNullOrEmpty(NewPassword) || NewPassword.Length < 6) {
                TipWinHelper.ConfirmWin("提示", "密码长度不能低于6位。", true);
                Util.SetTextFocus("txtNewPwd", mainWin);
                return false;
            }
            if (String.IsNullOrEmpty(ConfirmPassword) || ConfirmPassword.Length < 6) {
                TipWinHelper.ConfirmWin("提示", "密码长度不能低于6位。", true);
                Util.SetTextFocus("txtConfirmPwd", mainWin);
                return false;
            }
            if (!NewPassword.Equals(ConfirmPassword)) {
                TipWinHelper.ConfirmWin("提示", "两次新密码不一致。", true);
                return false;
            }
            return true;
        }

    }
}
