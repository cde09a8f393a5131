/*
 * Opens the agent site's renewal and upgrade pages for the logged-in user, and the bundled help
 * PDFs, by passing a URL or file path to Process.Start, which hands it to the system's default
 * handler. The two web actions run on the UI thread and need a non-blank saasuserid in
 * AppDataCache.UserInfo. Every failure is logged and shown through TipWinHelper rather than thrown
 * to the caller.
 */
using MIVOVEX.BLL;
using MIVOVEX.Common;
using MIVOVEX.Entity;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Windows;

namespace MIVOVEX.Client.Helper
{
    public static class RedirectWebHelper
    {


        /// <summary>
        /// 充值续费跳转Ie执行
        /// </summary>
        public static void OpenCharge()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                { 
                    UserEntity loginInfo = AppDataCache.UserInfo;

                    // A user without a cloud-platform account id gets a notice, and no page is
                    // opened.
                    if (string.IsNullOrWhiteSpace(loginInfo.saasuserid))
                    {
                        Common.Logger.Error("未绑定云平台账号。");
                        TipWinHelper.ConfirmWin("提示", "未绑定云平台账号。");
                        return;
                    }
                    // The id is URL-encoded so characters such as '&' or spaces cannot break the
                    // query; for example "a b&c" is sent as "userid=a+b%26c".
                    string url = AppConfiguration.AgentHostUrl + $"/Customer/GPSRenew?userid={HttpUtility.UrlEncode(loginInfo.saasuserid)}";
                    Process.Start(url);
                }
                catch (Exception ex)
                {
                    Logger.Error("打开充值续费页面出错。", ex);
                    TipWinHelper.ConfirmWin("提示", "打开充值续费页面出错。");
                }
            });

        }

        /// <summary>
        /// 购买台数跳转Ie执行
        /// </summary>
        public static void BuyPrinter()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    UserEntity loginInfo = AppDataCache.UserInfo;

                    if (string.IsNullOrWhiteSpace(loginInfo.saasuserid))
                    {
                        Common.Logger.Error("未绑定云平台账号。");
                        TipWinHelper.ConfirmWin("提示", "未绑定云平台账号。");
                        return;
                    }
                    // Same flow as OpenCharge; only the page path and the error text differ.
                    string url = AppConfiguration.AgentHostUrl + $"/Customer/GPSUpgradeServer?userid={HttpUtility.UrlEncode(loginInfo.saasuserid)}";
                    Process.Start(url);
                }
                catch (Exception ex)
                {
                    Logger.Error("购买台数出错。", ex);
                    TipWinHelper.ConfirmWin("提示", "发生错误。");
                }
            });
        }

        /// <summary>
        /// 跳转客户端帮助中心
        /// </summary>
        public static void RedirectHelpCenter()
        {
            // Unlike the web actions, this runs on the caller's thread; ConfirmWin still moves its
            // dialog to the UI thread.
            try
            {
                MIVOVEX.BLL.OpenBiz.WriteOLog("云打印帮助中心");
                // The path is built from the application's base directory rather than the working
                // directory, so it does not depend on where the client was launched from.
                Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resources", @"示例云打印机2.0操作手册(客户端）.pdf"));
            }
            catch (Exception ex)
            {
                Logger.Error("打开帮助中心出错。", ex);
                TipWinHelper.ConfirmWin("提示", "发生错误。");
            }
        }

        /// <summary>
        /// 云打印手机端本地帮助
        /// </summary>
        public static void RedirectAppHelpCenter()
        {
            try
            {
                MIVOVEX.BLL.OpenBiz.WriteOLog("移动打印帮助中心");
                Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resources", @"移动云打印配置流程.pdf"));
            }
            catch (Exception ex)
            {
                Logger.Error("打开移动打印帮助出错。", ex);
                TipWinHelper.ConfirmWin("提示", "发生错误。");
            }
        }


    }
}
