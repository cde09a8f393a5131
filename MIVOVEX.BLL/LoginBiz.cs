/*
 * Builds login, registration and account-recovery requests and passes each to SendApi, returning
 * its ApiResult unchanged. WeChat logins add a terminal number built from the CPU code and machine
 * GUID. Account passwords get two MD5 passes before they leave the method. No state is kept, so
 * the calls can come in any order.
 */
using System;
using MIVOVEX.Entity.ResponseParam;
using MIVOVEX.Common.API;
using MIVOVEX.Entity.RequestParam;
using MIVOVEX.Common;

namespace MIVOVEX.BLL
{
    /// <summary>
    /// 登录相关
    /// </summary>
    public class LoginBiz
    {
        #region 微信登录，包含注册
        /// <summary>
        /// 微信登录
        /// </summary>
        /// <param name="wxcode">微信授权码</param>
        /// <param name="bindtype">绑定类型：Bind--首次绑定/刷新绑定（默认）;Default--只登陆不绑定</param>
        /// <returns></returns>
        public ApiResult<LoginRespParam> WeChatLogin(string wxcode,
            BindType bindtype = BindType.Bind)
        {
            // WeChat login and account login share this request type and the same SendApi call,
            // and each fills only its own fields.
            RegisterOrLoginParam param = new RegisterOrLoginParam();
            param.wxcode = wxcode;
            param.WxBindType = bindtype;
            // 终端唯一号
            param.CSN = (Util.GetCpuCode() + DeviceIDTools.MachineGuid()).ToUpper();
            return SendApi.HttpRequestRegisterOrLoginFunc<LoginRespParam>(param);
        }
        #endregion

        #region 微信自动登录
        /// <summary>
        /// 微信自动登录
        /// </summary>
        /// <param name="openid">微信openid</param>
        /// <param name="bindtype">绑定类型：Bind--刷新绑定（默认）;Default--只登陆不绑定</param>
        /// <returns></returns>
        public ApiResult<LoginRespParam> WechatAutoLogin(string openid,
            BindType bindtype = BindType.Bind)
        {
            // Auto-login passes the stored openid as a separate argument, and the body carries
            // only the bind mode and terminal number.
            LoginParam para = new LoginParam();
            para.WxBindType = bindtype;
            // The terminal number joins the CPU code and machine GUID and upper-cases the whole,
            // so ab12 and c3-d4 give AB12C3-D4. WeChatLogin builds it the same way, so change both
            // together to keep them equal.
            para.CSN = (Util.GetCpuCode() + DeviceIDTools.MachineGuid()).ToUpper();
            return SendApi.HttpRequestWxAutoLoginFunc<LoginRespParam>(openid, para);
        }
        #endregion

        #region 账号登录，包含注册
        /// <summary>
        /// 账号登录
        /// </summary>
        /// <param name="accountNumber">登录账号</param>
        /// <param name="password">登录账号对应的密码</param>
        /// <returns></returns>
        public ApiResult<LoginRespParam> AccountLogin(string accountNumber, string password)
        {
            RegisterOrLoginParam param = new RegisterOrLoginParam();
            param.username = accountNumber;
            // The password is hashed with MD5 and that hash is hashed again. ResetAccountPwd and
            // MainBiz.ChangeAccountPwd apply the same two passes, so all three must stay alike for
            // the hashed values to line up.
            param.pwd = CommonTools.EncryptMD5(CommonTools.EncryptMD5(password));
            return SendApi.HttpRequestRegisterOrLoginFunc<LoginRespParam>(param);
        }
        #endregion

        #region 主机恢复
        /// <summary>
        /// 主机恢复
        /// </summary>
        /// <returns></returns>
        public ApiResult<bool> HostRecoveryInit()
        {
            // Put with a null payload, so the operation name alone selects the recovery.
            // ExtendRecoveryInit differs only in that name.
            return SendApi.HttpRequestFunc<bool>("Account", "HostRecoveryInit", MethodEnum.Put, null);
        }
        #endregion

        #region 扩展机恢复
        /// <summary>
        /// 扩展机恢复
        /// </summary>
        /// <returns></returns>
        public ApiResult<bool> ExtendRecoveryInit()
        {
            return SendApi.HttpRequestFunc<bool>("Account", "ExtendRecoveryInit", MethodEnum.Put, null);
        }
        #endregion

        #region 检查用户名是否重复并发送验证码
        /// <summary>
        /// 检查用户名是否重复并发送验证码
        /// </summary>
        /// <param name="accountNumber"></param>
        /// <returns></returns>
        public static ApiResult<CheckUnRespParam> CheckUsernameAndSendVCode(string accountNumber)
        {
            // Static, like ResetAccountPwd, so callers need no LoginBiz instance. The raw account
            // string is the whole payload.
            return SendApi.HttpRequestFunc<CheckUnRespParam>("Account", "CheckUsernameAndSendVCode", MethodEnum.Put, accountNumber);
        }
        #endregion

        #region 根据ID重置帐号密码
        /// <summary>
        /// 根据ID重置帐号密码
        /// </summary>
        /// <param name="accountid"></param>
        /// <param name="newpwd"></param>
        /// <returns></returns>
        public static ApiResult<bool> ResetAccountPwd(string accountid, string newpwd)
        {
            // The property names of this anonymous object become the payload keys, and the new
            // password gets the same double MD5 as AccountLogin.
            var param = new
            {
                accountid = accountid,
                newpwd = CommonTools.EncryptMD5(CommonTools.EncryptMD5(newpwd))
            };
            return SendApi.HttpRequestFunc<bool>("Account", "ResetAccountPwd", MethodEnum.Put, param);
        }
        #endregion
    }
}
