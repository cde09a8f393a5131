/*
 * Turns login and user-info API results into client state and UI notifications. HandleLoginResult
 * and RefreshLoginInfo copy the returned account and user entities into AppDataCache and then call
 * SetIniFile, which saves or clears the remembered identity keys from that cache, so the cache
 * must be filled before the INI write. UI effects are not done here directly: each one posts a
 * MessageEntity through MessageManager on the UI thread, and the view that handles that message
 * type acts on it.
 */
using MIVOVEX.BLL;
using MIVOVEX.Common;
using MIVOVEX.Entity;
using MIVOVEX.Entity.ResponseParam;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Controls;

namespace MIVOVEX.Client.Helper
{
    public class LoginHelper
    {
        /// <summary>
        /// 处理登录成功后的数据结果
        /// </summary>
        /// <param name="result"></param>
        public void HandleLoginResult(Common.API.ApiResult<LoginRespParam> result, UserControl uc = null)
        {
            // A null result or any code other than 200 ends here after the message is shown and
            // logged; for a null result that message is null.
            if (result == null || result.Code != 200)
            {
                TipWinHelper.ConfirmWin("提示", result?.Msg);
                Logger.Error(result?.Msg);
                return;
            }

            // When a login view is passed, an empty Data or an ismodify value other than 1 sends
            // the user to change the password instead of logging in, and nothing is cached or
            // written to the INI file.
            if (uc != null && (result.Data == null || result.Data.AccountInfo?.ismodify !=1))
            {
                // CheckBeginInvokeOnUI runs the work at once on the UI thread and otherwise queues
                // it there, so this method may be called from a worker thread; the password box is
                // cleared before the change-password message goes out.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    (uc as View.AccountLoginView).txtPwd.Password = string.Empty;
                });
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    MessageManager.SendMessage(new MessageEntity() { messageType = MessageType.ModifyPwd });
                });
            }
            else if (result.Code == 200)
            {
                // Reached whenever the branch above does not apply, since non-200 results already
                // returned; SetIniFile reads these cached copies right after.
                AppDataCache.AccountInfo = CloneEntity.Clone<AccountEntity>(result.Data.AccountInfo);
                AppDataCache.UserInfo = CloneEntity.Clone<UserEntity>(result.Data.UserInfo);
                SetIniFile();
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    MessageManager.SendMessage(new MessageEntity() { messageType = MessageType.LoginSuccess });
                });
            }
        }

        /// <summary>
        /// 设置登录成功后相关INI文件 （只在登录成功后相关缓存数据不为空时设置）
        /// </summary>
        private void SetIniFile()
        {
            // If either cache entry is missing, the WeChat flag, open id, password and user name
            // are cleared so no earlier identity stays remembered.
            if (AppDataCache.AccountInfo == null || AppDataCache.UserInfo == null)
            {
                INIHelper.WriteSysSetIni("IsWechatLogin", "false");
                INIHelper.WriteSysSetIni("WxOpenId", string.Empty);
                INIHelper.WriteSysSetIni("UserPwd", string.Empty);
                INIHelper.WriteSysSetIni("UserName", string.Empty);
            }
            else
            {
                // Only the open id and user name are written; UserPwd, IsWechatLogin and the other
                // keys keep their current values.
                INIHelper.WriteSysSetIni("WxOpenId", AppDataCache.AccountInfo.openid);
                INIHelper.WriteSysSetIni("UserName", AppDataCache.AccountInfo.username);
            }
        }

        public  void RefreshLoginInfo()
        {
            MainBiz biz = new MainBiz();
            Common.API.ApiResult<LoginRespParam> result = biz.GetUserInfo();
            // A failed refresh returns silently and leaves the existing cache and INI values as
            // they were.
            if (result.Code != 200)
            {
                return;
            }
            AppDataCache.AccountInfo = CloneEntity.Clone<AccountEntity>(result.Data.AccountInfo);
            AppDataCache.UserInfo = CloneEntity.Clone<UserEntity>(result.Data.UserInfo);
            SetIniFile();
        }

        /// <summary>
        /// 显示等待页面
        /// </summary>
        public void ShowWaitGrid()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                MessageManager.SendMessage(new MessageEntity() { messageType = MessageType.ShowWaitGrid });
            });
        }

        /// <summary>
        /// 隐藏等待页面
        /// </summary>
        public void HideWaitGrid()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                MessageManager.SendMessage(new MessageEntity() { messageType = MessageType.HideWaitGrid });
            });
        }


        /// <summary>
        /// 初始化INI文件
        /// </summary>
         public  void InitINIFile()
        {
            // Blanks all seven remembered login settings, including AutoLogin, RememberPwd and
            // WxBind, which SetIniFile never writes; IsWechatLogin becomes empty here rather than
            // "false".
            INIHelper.WriteSysSetIni("IsWechatLogin", string.Empty);
            INIHelper.WriteSysSetIni("WxOpenId", string.Empty);
            INIHelper.WriteSysSetIni("UserName", string.Empty);
            INIHelper.WriteSysSetIni("UserPwd", string.Empty);
            INIHelper.WriteSysSetIni("WxBind", string.Empty);
            INIHelper.WriteSysSetIni("AutoLogin", string.Empty);
            INIHelper.WriteSysSetIni("RememberPwd", string.Empty);
        }

        /// <summary>
        /// 忘记密码弹出窗口
        /// </summary>
        public static void ForgetPwdWin()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                MessageManager.SendMessage(new MessageEntity() { messageType = MessageType.ForgetPwd });
            });
        }
    }
}
