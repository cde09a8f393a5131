/*
 * Starts the background push connection for the logged-in account and reacts to its failure
 * signals. The handler is built on a worker task from the cached account and user info plus the
 * remembered password. Its status callback chooses between restarting at once, showing a dialog
 * and then restarting, or showing a dialog and ending the process.
 */
using MIVOVEX.Common;
using MIVOVEX.SokCall;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace MIVOVEX.Client.Helper
{
    public static class SocketHelper
    {
        /// <summary>
        /// 启动socket
        /// </summary>
        public static void InitSocketCall()
        {
            // The password is read from the INI file on the caller's thread, before the task
            // starts.
            var pwd = INIHelper.ReadSysSetIni("UserPwd");
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string adr = AppConfiguration.HostUrl + AppConfiguration.ApiVersion + "/";
                    // Needs AccountInfo and UserInfo cached by an earlier login; if either is
                    // null, the exception is caught below and only logged.
                    var sh = new SSKHander(AppDataCache.AccountInfo.username, pwd, (int)AppDataCache.UserInfo.userrole, AppDataCache.AccountInfo.openid, adr, AppDataCache.UserInfo.id);
                    sh.SpSokRunAsync(arg =>
                    {
                        // Any status not listed here is ignored.
                        switch (arg)
                        {
                            case SokEnumn.ForcedOffline:
                                // The dialog has no close button. Its action sets AutoLogin and
                                // WxBind to false so the restarted client does not sign straight
                                // back in, then hands an MQTT disconnect to Util.Restart.
                                TipWinHelper.ConfirmWin("提示", "您的账号在其他设备登录，您已被强制下线.", false, () =>
                                {
                                    Logger.Info("强制下线。");

                                    INIHelper.WriteSysSetIni("AutoLogin", "false");
                                    INIHelper.WriteSysSetIni("WxBind", "false");
                                    Util.Restart(() =>
                                    {
                                        if (SSKHander._MqttService != null) SSKHander._MqttService.Disconnect();
                                    });
                                });
                                break;
                            case SokEnumn.AbnormalCommunication:
                                Common.Logger.Info("通讯服务异常,重启客服端.");
                                // A communication error restarts at once, with no dialog and no
                                // change to the saved settings.
                                Util.Restart(() =>
                                {
                                    if (SSKHander._MqttService != null) SSKHander._MqttService.Disconnect();
                                });
                                break;

                            case SokEnumn.TCPMQTTException:
                                TipWinHelper.ConfirmWin("提示", "连接服务器失败,请稍后再重新登录.", false, () =>
                                {
                                    if (SSKHander._MqttService != null) SSKHander._MqttService.Disconnect();

                                    // Killing the process ends it immediately, so no normal
                                    // shutdown code runs after the disconnect.
                                    Process.GetCurrentProcess().Kill();
                                });
                                break;
                        }
                    });
                }
                catch (Exception e)
                {
                    // Only the exception message is logged, not its stack trace.
                    Common.Logger.Fatal("启动socket出错。" + e.Message);
                }
            });
        }
    }
}
