/*
 * Drives the account-and-password sign-in form. On construction it restores the saved user name,
 * the two flags and the DES-encrypted password from the system settings INI, and it may sign in at
 * once. AccountLogin checks the agreement flag and both fields, then calls LoginBiz on a
 * background task. A success writes the credentials and flags back to the INI and hands the result
 * to LoginHelper, while a failure or fault shows a tip window. The remember-password and
 * auto-login toggles are kept linked by two commands, and the WeChat switch is only sent out as a
 * message.
 */
using MIVOVEX.BLL;
using MIVOVEX.Client.Helper;
using MIVOVEX.Common;
using MIVOVEX.Common.API;
using MIVOVEX.Entity.ResponseParam;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading.Tasks;

namespace MIVOVEX.Client.ViewModel
{
    /// <summary>
    /// 账号登录视图模型
    /// </summary>
    public class AccountLoginViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region Fields

        //业务同意状态
        private bool isAgree;

        private string account;

        private string password;

        private bool isRemember;

        private bool isAutoLogin;

        /// <summary>
        /// Holds the stored ciphertext read at startup, and is overwritten with a fresh encryption
        /// of Password after each successful login.
        /// </summary>
        private string encryptPwd = null;

        private LoginHelper loginHelper = null;

        /// <summary>
        /// Used as the target for Util.SetTextFocus and LoginHelper.HandleLoginResult; nothing in
        /// this class assigns it, so it is still null while the constructor runs.
        /// </summary>
        public System.Windows.Controls.UserControl view = null;

        #endregion Fields

        public AccountLoginViewModel()
        {
            // Runs before RegisterCommand, so an auto-login started from here happens before any
            // command property is assigned.
            InitBaseInfo();

            RegisterCommand();
        }

        /// <summary>
        /// 初始化基础信息
        /// </summary>
        private void InitBaseInfo()
        {
            IsAgree = true;
            loginHelper = new LoginHelper();

            Account = INIHelper.ReadSysSetIni("UserName", string.Empty);
            // Convert.ToBoolean accepts only "true" or "false" in any letter case and throws
            // FormatException for any other text.
            IsAutoLogin = Convert.ToBoolean(INIHelper.ReadSysSetIni("AutoLogin", "false"));
            IsRemember = Convert.ToBoolean(INIHelper.ReadSysSetIni("RememberPwd", "false"));
            // Auto-login needs a remembered password: AutoLogin=true with RememberPwd=false gives
            // false here.
            IsAutoLogin = IsAutoLogin && IsRemember;

            if (IsRemember)
            {
                // The password is only restored when RememberPwd is set and the stored value is
                // not blank, so HandleAutoLogin otherwise sees an empty Password.
                encryptPwd = INIHelper.ReadSysSetIni("UserPwd", string.Empty);
                if (!string.IsNullOrWhiteSpace(encryptPwd))
                {
                    Password = DESEncrypt.Decrypt(encryptPwd);
                }
            }

            HandleAutoLogin();
        }

        /// <summary>
        /// 处理自动登录控制
        /// </summary>
        private void HandleAutoLogin()
        {
            // All three must hold, so a remembered account with no stored password never signs in
            // by itself.
            if (IsAutoLogin && !string.IsNullOrEmpty(Account) && !string.IsNullOrEmpty(Password))
            {
                AccountLogin();
            }
        }

        /// <summary>
        /// 注册各个交互命令
        /// </summary>
        private void RegisterCommand()
        {
            AccountLoginCommand = new RelayCommand(AccountLogin);
            ChangeWechatLoginCommand = new RelayCommand(ChangeWechatLogin);
            AutoLoginCommand = new RelayCommand(SetAutoLogin);
            RememberPwdCommand = new RelayCommand(SetRememberPwd);
            ForgetPwdCommand = new RelayCommand(ForgetPwd);
        }

        /// <summary>
        /// 账号登录
        /// </summary>
        private void AccountLogin()
        {
            // The agreement check comes first, so with IsAgree false nothing else is validated and
            // the service is not called.
            if (!IsAgree)
            {
                TipWinHelper.ConfirmWin("提示", "请阅读并同意服务协议!");
                Util.SetTextFocus("txtAccount", view);
                return;
            }

            if (string.IsNullOrWhiteSpace(Account))
            {
                Util.SetTextFocus("txtAccount", view);
                return;
            }

            if (string.IsNullOrWhiteSpace(Password))
            {
                Util.SetTextFocus("txtPwd", view);
                return;
            }

            var loginBiz = new LoginBiz();
            try
            {
                loginHelper.ShowWaitGrid();

                // The service call runs off the calling thread. The surrounding try/catch only
                // sees exceptions thrown while starting the task; exceptions inside it reach the
                // OnlyOnFaulted continuation instead.
                Task.Factory.StartNew(() =>
                {
                    ApiResult<LoginRespParam> resultMsg = loginBiz.AccountLogin(Account, Password);
                    // Any code other than 200 is a failure. The wait grid is hidden here because a
                    // non-200 result does not fault the task, so the continuation will not run.
                    if (resultMsg.Code != 200)
                    {
                        Logger.Error("账号登录出错。" + resultMsg.Msg);
                        TipWinHelper.ConfirmWin("提示", resultMsg.Msg);

                        loginHelper.HideWaitGrid();
                    }
                    else
                    {
                        // The name and encrypted password are written whatever IsRemember is; at
                        // startup the password is only read back when RememberPwd is true.
                        encryptPwd = DESEncrypt.Encrypt(Password);
                        INIHelper.WriteSysSetIni("UserName", Account);
                        INIHelper.WriteSysSetIni("UserPwd", encryptPwd);
                        INIHelper.WriteSysSetIni("RememberPwd", IsRemember.ToString());
                        INIHelper.WriteSysSetIni("AutoLogin", IsAutoLogin.ToString());

                        //配置结果，当前方式为非微信登录
                        INIHelper.WriteSysSetIni("IsWechatLogin", "false");

                        LoginHelper login = new LoginHelper();
                        login.HandleLoginResult(resultMsg, view);

                        Logger.Info("账号登录成功。");
                    }
                }).ContinueWith(t =>
                {
                    loginHelper.HideWaitGrid();
                    // t.Exception is an AggregateException; GetBaseException reaches the exception
                    // actually thrown inside the task.
                    Logger.Error("账号登录出错。", t.Exception.GetBaseException());
                    TipWinHelper.ConfirmWin("提示", t.Exception.GetBaseException().Message);
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                loginHelper.HideWaitGrid();
                Logger.Error("账号登录出错。", ex);
                TipWinHelper.ConfirmWin("提示", ex.Message);
            }
        }

        /// <summary>
        /// 切换登录方式
        /// </summary>
        private void ChangeWechatLogin()
        {
            // Without agreement this returns silently, unlike AccountLogin, which shows a tip.
            if (!IsAgree)
            {
                return;
            }

            MessageManager.SendMessage(new MessageEntity
            {
                messageType = MessageType.WeChatLogin
            });
        }

        /// <summary>
        /// 设置自动登录
        /// </summary>
        private void SetAutoLogin()
        {
            // Turning auto-login on forces remember-password on; turning it off leaves
            // remember-password unchanged.
            if (IsAutoLogin)
            {
                IsRemember = IsAutoLogin;
            }
        }

        /// <summary>
        /// 设置记住密码
        /// </summary>
        private void SetRememberPwd()
        {
            // Auto-login follows remember-password both ways: checking it turns auto-login on,
            // unchecking turns it off.
            IsAutoLogin = IsRemember;
        }

        /// <summary>
        /// 忘记密码操作
        /// </summary>
        private void ForgetPwd()
        {
            LoginHelper.ForgetPwdWin();
        }

        #region Command

        public RelayCommand ChangeWechatLoginCommand
        {
            get;
            private set;
        }

        public RelayCommand AccountLoginCommand
        {
            get;
            private set;
        }

        public RelayCommand AutoLoginCommand
        {
            get;
            set;
        }

        public RelayCommand RememberPwdCommand
        {
            get;
            set;
        }

        public RelayCommand ForgetPwdCommand
        {
            get;
            set;
        }

        #endregion Command

        #region Propertys

        public bool IsAgree
        {
            get { return isAgree; }
            set
            {
                isAgree = value;
                this.RaisePropertyChanged("IsAgree");
            }
        }

        public string Account
        {
            get
            {
                return account;
            }

            set
            {
                account = value;
                this.RaisePropertyChanged("Account");
            }
        }

        public string Password
        {
            get
            {
                return password;
            }

            set
            {
                password = value;
                this.RaisePropertyChanged("Password");
            }
        }

        public bool IsRemember
        {
            get
            {
                return isRemember;
            }

            set
            {
                isRemember = value;
                this.RaisePropertyChanged("IsRemember");
            }
        }

        public bool IsAutoLogin
        {
            get
            {
                return isAutoLogin;
            }

            set
            {
                isAutoLogin = value;
                this.RaisePropertyChanged("IsAutoLogin");
            }
        }

        #endregion Propertys
    }
}
