/*
 * Backs the WeChat rebinding window, which shows a QR-scanning browser built by WebBrowserHelper
 * and receives the redirect URL through the ChangeWeChat callback. A blank URL or a missing code
 * rebuilds the browser so a fresh QR is offered. Otherwise the code from the query string is sent
 * to MainBiz.WechatChangeTies on a worker task. On success the saved WxOpenId, UserName and
 * UserPwd settings are cleared, and the program restarts after the user confirms.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using CefSharp.Wpf;
using MIVOVEX.BLL;
using MIVOVEX.Client.Helper;
using MIVOVEX.Common;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;

namespace MIVOVEX.Client.ViewModel
{
    /// <summary>
    /// 微信换绑窗口
    /// </summary>
    public class ChangeWeChatWinViewModel : BaseViewModel
    {
        #region 属性
        private ChromiumWebBrowser webBrowser;
        /// <summary>
        /// 微信扫码
        /// </summary>
        public ChromiumWebBrowser WebBrowser
        {
            get { return webBrowser; }
            set
            {
                webBrowser = value;
                RaisePropertyChanged("WebBrowser");
            }
        }
        #endregion
        #region 命令

        /// <summary>
        /// 关闭微信换绑窗口
        /// </summary>
        public RelayCommand CloseChangeWeChatWinCommand { get; set; }
        /// <summary>
        /// Set in InitBaseInfo before CreateWebBrowser runs, so it is already in place before the
        /// browser can hand back a URL.
        /// </summary>
        private MainBiz mBiz = null;
        #endregion
        #region 构造函数
        public ChangeWeChatWinViewModel(Window win)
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
            CreateWebBrowser();
        }
        private void RegisterCommand()
        {
            CloseChangeWeChatWinCommand = new RelayCommand(() =>
            {
                CloseWindow();
            });
        }
        /// <summary>
        /// 创建扫描区域
        /// </summary>
        private void CreateWebBrowser()
        {
            // The browser is a WPF control, so it is created on the UI thread. Assigning
            // WebBrowser raises the change, so the bound view picks up the new instance.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                          {
                              WebBrowser = new WebBrowserHelper(ChangeWeChat).CreateWebBrowser();
                          });
        }
        /// <summary>
        /// 请求换绑
        /// </summary>
        /// <param name="url">跳转页面</param>
        private void ChangeWeChat(string url)
        {
            string code;
            if (string.IsNullOrWhiteSpace(url))
            {
                RefreshScanQr();
            }
            else
            {
                // Uri.Query keeps the leading '?', for example "?code=abc&state=1", and
                // Util.GetQueryString turns it into the lookup read below.
                var urlPage = new Uri(url);
                string query = urlPage.Query;
                var queryStringValue = Util.GetQueryString(query);
                code = queryStringValue["code"];
                var state = queryStringValue["state"];
                if (string.IsNullOrWhiteSpace(code))  //用户禁止授权
                {
                    TipWinHelper.ConfirmWin("提示", "用户禁止授权，请重新扫描二维码重试！", true);
                    RefreshScanQr();
                    return;
                }
                var task = Task.Factory.StartNew(() =>
                {
                    return mBiz.WechatChangeTies(code);
                });
                // Blocks until WechatChangeTies returns; only code 200 is treated as success.
                var result = task.Result;
                if (result.Code != 200)
                {
                    Logger.Error("换绑微信出错。" + result.Msg);
                    TipWinHelper.ConfirmWin("提示", result.Msg, true);
                    // After a failure the QR area is rebuilt, so the user can scan again without
                    // reopening the window.
                    RefreshScanQr();
                    return;
                }
                Logger.Error("换绑微信成功。" + result.Msg);
                TipWinHelper.ConfirmWin("提示", "换绑微信成功，请重新登录。", false, () =>
                {
                    // All three saved login settings are cleared, so none of the old login remains
                    // in the settings file when the program restarts.
                    INIHelper.WriteSysSetIni("WxOpenId", string.Empty);
                    INIHelper.WriteSysSetIni("UserName", string.Empty);
                    INIHelper.WriteSysSetIni("UserPwd", string.Empty);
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
        /// 刷新二维码
        /// </summary>
        private void RefreshScanQr()
        {
            CreateWebBrowser();
        }
        #endregion
    }
}
