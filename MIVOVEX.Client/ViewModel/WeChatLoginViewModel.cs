/*
 * Runs the WeChat login screen. If the stored WxBind flag is set, it tries auto-login with the
 * saved openid on a pool thread; otherwise it shows an embedded browser with the QR code. The
 * browser helper calls WeChatLogin with the redirect URL, whose code is exchanged through
 * LoginBiz, and a success sets IsWechatLogin and goes to LoginHelper.HandleLoginResult. Failures
 * mostly fall back to RefreshScanQr, which rebuilds the browser. AuthCheckCommand saves the bind
 * checkbox.
 */
using System;
using GalaSoft.MvvmLight;
using CefSharp.Wpf;
using GalaSoft.MvvmLight.Command;
using MIVOVEX.Common;
using System.Windows;
using MIVOVEX.BLL;
using MIVOVEX.Common.API;
using MIVOVEX.Entity;
using MIVOVEX.Entity.ResponseParam;
using System.Threading.Tasks;
using MIVOVEX.Client.Helper;
using MIVOVEX.Entity.RequestParam;
using GalaSoft.MvvmLight.Threading;

namespace MIVOVEX.Client.ViewModel
{
    public class WeChatLoginViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Both helpers are created in InitBaseInfo before it starts auto-login or builds the
        /// browser, which use them.
        /// </summary>
        LoginBiz loginBiz = null;
        LoginHelper loginHelper = null;
        public WeChatLoginViewModel()
        {
            InitBaseInfo();
            RegisterCommand();
        }

        public RelayCommand AuthCheckCommand { get; set; }

        public RelayCommand ChangeAccountLoginCommand { get; private set; }

        /// <summary>
        /// Each CreateWebBrowser call puts a new browser instance here, and the change notice lets
        /// the view show it.
        /// </summary>
        private ChromiumWebBrowser webBrowser;
        public ChromiumWebBrowser WebBrowser
        {
            get { return webBrowser; }
            set { webBrowser = value; RaisePropertyChanged("WebBrowser"); }
        }

        /// <summary>
        /// Starts true; WeChatLogin refuses to go on while it is false.
        /// </summary>
        private bool isAgree;
        public bool IsAgree
        {
            get { return isAgree; }
            set { isAgree = value; RaisePropertyChanged("IsAgree"); }
        }

        /// <summary>
        /// Mirrors the stored WxBind flag: it picks auto-login at startup and sets the bind type on
        /// a QR login.
        /// </summary>
        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; RaisePropertyChanged("IsChecked"); }
        }

        private System.Windows.Visibility loginGridVisi;
        public System.Windows.Visibility LoginGridVisi
        {
            get { return loginGridVisi; }
            set { loginGridVisi = value; RaisePropertyChanged("LoginGridVisi"); }
        }
        /// <summary>
        /// 初始化基本数据
        /// </summary>
        private void InitBaseInfo()
        {
            this.loginBiz = new LoginBiz();
            loginHelper = new LoginHelper();
            IsAgree = true;
            // Convert.ToBoolean accepts only "True" or "False" in any case; any other stored text
            // throws here during construction.
            IsChecked = Convert.ToBoolean(INIHelper.ReadSysSetIni("WxBind", "false"));
            if (IsChecked)
            {
                // The login grid is hidden while auto-login runs; the failure branch shows it
                // again.
                LoginGridVisi = Visibility.Collapsed;
                WeChatAutoLogin();
            }
            else
                CreateWebBrowser();
        }
        /// <summary>
        /// 注册事件
        /// </summary>
        private void RegisterCommand()
        {
            ChangeAccountLoginCommand = new RelayCommand(()=>ChangeAccountLogin());
            AuthCheckCommand = new RelayCommand(()=>AuthCheck());
        }
        /// <summary>
        /// 生成微信登录窗口.
        /// </summary>
        private void CreateWebBrowser()
        {
            loginHelper.HideWaitGrid();
            LoginGridVisi = Visibility.Visible;
            // The browser is a WPF control, so it is created through the dispatcher; this also
            // allows RefreshScanQr to be called from the auto-login pool thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // WeChatLogin is passed as the callback that receives the redirect URL.
                WebBrowser = new WebBrowserHelper(WeChatLogin).CreateWebBrowser();
            });
        }
        /// <summary>
        /// 微信登录
        /// </summary>
        /// <param name="url"></param>
        private void WeChatLogin(string url)
        {
            if (!IsAgree)
            {
                TipWinHelper.ConfirmWin("提示", "请阅读并同意服务协议!", true, null);
                return;
            }            
            // An empty URL just resets the QR code.
            if (string.IsNullOrWhiteSpace(url))
            {
                RefreshScanQr();
                return;
            }
            Uri uri = new Uri(url);
            string query = uri.Query;
            // The code and state parameters are read from the redirect URL's query string.
            var queryParameters = MIVOVEX.Common.Util.GetQueryString(query);
            string code = queryParameters["code"];
            string state = queryParameters["state"];

            // A missing code is treated as the user refusing authorization.
            if (string.IsNullOrWhiteSpace(code))
            {
                TipWinHelper.ConfirmWin("提示信息", "用户禁止授权，请重新扫描二维码重试！", true, null);
                RefreshScanQr();
                return;
            }
            LoginGridVisi = Visibility.Collapsed;
            try
            {
                loginHelper.ShowWaitGrid();
                // The request runs on a pool thread, but reading Result below blocks until it
                // ends; an exception thrown inside comes back as an AggregateException and is
                // handled by the catch.
                var resultTask = Task<object>.Factory.StartNew(() =>
                {
                    // BindType.Bind is sent when the bind box is checked, asking the server to
                    // keep the binding for later auto-login.
                    BindType bt = BindType.Default;
                    if (IsChecked)
                    {
                        bt = BindType.Bind;
                    }
                    return this.loginBiz.WeChatLogin(code, bt);
                });
                var apiResult = resultTask.Result as ApiResult<LoginRespParam>;
                // A non-200 code hides the wait overlay, shows the server message and rebuilds the
                // QR code.
                if (apiResult.Code != 200)
                {
                    loginHelper.HideWaitGrid();
                    TipWinHelper.ConfirmWin("提示", apiResult.Msg, true, null);
                    Logger.Info("微信登录出错。");
                    RefreshScanQr();
                    return;
                }
                // The WeChat login flag is stored before the result is handed to LoginHelper.
                INIHelper.WriteSysSetIni("IsWechatLogin", "true");
                
                new LoginHelper().HandleLoginResult(apiResult, null);
                Logger.Info("微信登录成功。");
            }
            catch (Exception exp)
            {
                // This path shows the message but does not rebuild the QR code, so the login grid
                // stays collapsed.
                loginHelper.HideWaitGrid();
                Logger.Error("微信登录出错。", exp);
                TipWinHelper.ConfirmWin("错误", exp.Message, true, null);
                return;
            }
        }
        /// <summary>
        /// 微信自动登录
        /// </summary>
        private void WeChatAutoLogin()
        {
            loginHelper.ShowWaitGrid();
            // The call runs on a pool thread. On failure, the visibility and dialog calls below
            // are made from that thread; an exception shows its message and falls back to the QR
            // code the same way.
            Task.Factory.StartNew(() =>
            {
                string openid = INIHelper.ReadSysSetIni("WxOpenId", string.Empty);
                // Auto-login sends BindType.Auth with the stored openid.
                ApiResult<LoginRespParam> loginResult = loginBiz.WechatAutoLogin(openid, BindType.Auth);
                if (loginResult.Code != 200)
                {
                    loginHelper.HideWaitGrid();
                    LoginGridVisi = Visibility.Visible;
                    TipWinHelper.ConfirmWin("提示", loginResult.Msg, true, null);
                    Logger.Info("微信登录出错。");
                    RefreshScanQr();
                    return;
                }

                INIHelper.WriteSysSetIni("IsWechatLogin", "true");
                new LoginHelper().HandleLoginResult(loginResult, null);
                Logger.Info("微信登录成功。");
            }).ContinueWith(t =>
            {
                Logger.Error("微信登录出错。", t.Exception.GetBaseException());
                TipWinHelper.ConfirmWin("提示", t.Exception.GetBaseException().Message, true, null);
                RefreshScanQr();
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// 刷新扫描二维码
        /// </summary>
        private void RefreshScanQr()
        {
            // Shows the grid, hides the wait overlay and replaces the browser, which gives a fresh
            // QR code.
            LoginGridVisi = Visibility.Visible;
            loginHelper.HideWaitGrid();
            CreateWebBrowser();
        }
        /// <summary>
        /// 切换登录
        /// </summary>
        private void ChangeAccountLogin()
        {
            // Tells the listeners to switch to account login; this call passes no ConstField.Main
            // token.
            MessageManager.SendMessage(new MessageEntity() { messageType = MessageType.AccountLogin });//切换账户
        }
        /// <summary>
        /// 授权检查
        /// </summary>
        private void AuthCheck()
        {
            // bool.ToString writes "True" or "False", which Convert.ToBoolean reads back at the
            // next start.
            INIHelper.WriteSysSetIni("WxBind", IsChecked.ToString());
        }

    }
}
