/*
 * Backs the change-password dialog. ConfirmModifyPwdCommand validates NewPassword and
 * ConfirmPassword with CheckInput, then sends the saved, decrypted login password and the new one
 * to the server. On success it clears the saved password and closes the window once the user
 * confirms the message.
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
    /// 修改密码窗口的viewModel
    /// </summary>
    public class ModifyPwdWinViewModel : BaseViewModel {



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
        public RelayCommand CloseModifyPwdWinCommand { get; set; }

        /// <summary>
        /// 确认新密码
        /// </summary>
        public RelayCommand ConfirmModifyPwdCommand { get; set; }


        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="win">主窗口</param>
        public ModifyPwdWinViewModel(Window win) : base(win) {
            RegisterCommand();
        }

        /// <summary>
        /// 命令注册
        /// </summary>
        private void RegisterCommand() {
            CloseModifyPwdWinCommand = new RelayCommand(() => {
                CloseWindow();
            });

            ConfirmModifyPwdCommand = new RelayCommand(() => {
                ConfirmModifyPwd();
            });
        }

        /// <summary>
        /// Validation runs first on the calling thread; the server call then runs on a task whose
        /// Result is read synchronously.
        /// </summary>
        private void ConfirmModifyPwd() {
            if (!CheckInput()) {
                return;
            }
            var t = System.Threading.Tasks.Task<Object>.Factory.StartNew(() => {
                // The old password sent to the server is the one saved in the INI, DES-decrypted
                // when it is not blank. A blank stored value is sent unchanged, so an absent key
                // sends an empty string.
                String pwd = INIHelper.ReadSysSetIni("UserPwd", String.Empty);
                if (!String.IsNullOrWhiteSpace(pwd)) {
                    pwd = DESEncrypt.Decrypt(pwd);
                }
                return MainBiz.ChangeAccountPwd(pwd, NewPassword);
            });
            // The result is cast with as; anything that is not ApiResult<LoginRespParam>,
            // including null, takes the generic error branch.
            ApiResult<LoginRespParam> apiResult = t.Result as ApiResult<LoginRespParam>;
            if (apiResult != null) {
                if (apiResult.Code != 200) {
                    Logger.Error("修改密码出错：" + apiResult.Msg);
                    TipWinHelper.ConfirmWin("提示", apiResult.Msg, true);
                    return;
                } else {//清空本地的密码信息
                    // Clearing UserPwd removes the saved password that the old value was stored
                    // in. The window closes only when the user confirms the success message.
                    INIHelper.WriteSysSetIni("UserPwd", String.Empty);
                    TipWinHelper.ConfirmWin("提示", "修改密码成功，请重新登录。", false,()=> {
                        CloseWindow();
                    });
                }
            } else {
                TipWinHelper.ConfirmWin("提示", "修改密码出现异常。", true);
            }
        }

        /// <summary>
        /// Both fields need at least six characters and must match exactly, so "abc12" fails with
        /// five. The first short field gets focus through its element name in mainWin, while a
        /// mismatch only shows the message.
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
