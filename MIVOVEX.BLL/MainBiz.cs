/*
 * Wraps user-profile and settings operations of the "Account" group. Each method picks an
 * operation name and HTTP verb, packs its arguments into a payload and returns SendApi's ApiResult
 * directly. Reads use Get and changes use Put, and several setters return the same LoginRespParam
 * type as GetUserInfo. No state is kept between calls.
 */
using MIVOVEX.Entity.RequestParam;
using MIVOVEX.Entity.ResponseParam;
using MIVOVEX.Common.API;
using MIVOVEX.Common;

namespace MIVOVEX.BLL
{
    /// <summary>
    /// 主要操作
    /// </summary>
    public class MainBiz
    {
        #region 获取用户基础信息
        /// <summary>
        /// 获取用户基础信息
        /// </summary>
        /// <returns></returns>
        public ApiResult<LoginRespParam> GetUserInfo()
        {
            // Get with a null payload, since the method takes no argument that names the user.
            return SendApi.HttpRequestFunc<LoginRespParam>("Account", "GetUserInfo", MethodEnum.Get, null);
        }
        #endregion

        #region 设置用户角色
        /// <summary>
        /// 设置用户角色 true--主机端，false--扩展机端
        /// </summary>
        /// <returns></returns>
        public ApiResult<LoginRespParam> SetUserRole(bool isHost)
        {
            // The bool itself is the payload: true selects the host role and false the extension
            // role, as the summary states.
            return SendApi.HttpRequestFunc<LoginRespParam>("Account", "SetUserRole", MethodEnum.Put, isHost);
        }
        #endregion

        #region 整体修改---包括登录及验证密码

        /// <summary>
        /// 修改帐号密码
        /// </summary>
        /// <param name="oldpwd">原密码</param>
        /// <param name="newpwd">新密码</param>
        /// <returns></returns>
        public static ApiResult<LoginRespParam> ChangeAccountPwd(string oldpwd, string newpwd)
        {
            // Both the old and new passwords get two MD5 passes, matching AccountLogin and
            // ResetAccountPwd so the hashed values line up.
            ChangePwdParam para = new ChangePwdParam();
            para.oldpwd = CommonTools.EncryptMD5(CommonTools.EncryptMD5(oldpwd));
            para.newpwd = CommonTools.EncryptMD5(CommonTools.EncryptMD5(newpwd));
            return SendApi.HttpRequestFunc<LoginRespParam>("Account", "ChangeAccountPwd", MethodEnum.Put, para);
        }

        #endregion

        #region 解绑重新绑定微信

        /// <summary>
        /// 解绑重新绑定微信
        /// </summary>
        /// <param name="wxcode"></param>
        /// <returns></returns>
        public ApiResult<LoginRespParam> WechatChangeTies(string wxcode)
        {
            // The new WeChat authorization code is sent as a bare string payload.
            return SendApi.HttpRequestFunc<LoginRespParam>("Account", "WechatChangeTies", MethodEnum.Put, wxcode);
        }

        #endregion

        #region 切换自动打印开关

        /// <summary>
        /// 切换自动打印开关
        /// </summary>
        /// <param name="isAuto"></param>
        /// <returns></returns>
        public ApiResult<LoginRespParam> ChangeAutoAudit(bool isAuto)
        {
            // The operation sent is ChangeAutoAudit, and the bool switches it on or off.
            return SendApi.HttpRequestFunc<LoginRespParam>("Account", "ChangeAutoAudit", MethodEnum.Put, isAuto);
        }

        #endregion

        #region 获取用户信息

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="telno"></param>
        /// <returns></returns>
        public ApiResult<SaasCustRespParam> GetSaasCustInfo(string telno)
        {
            // Wrapping the number in an anonymous object sends it under the telno key, unlike the
            // bare-string payloads of the Put calls.
            var param = new
            {
                telno=telno
            };
            return SendApi.HttpRequestFunc<SaasCustRespParam>("Account", "GetSaasCustInfo", MethodEnum.Get, param);
        }

        #endregion

        #region 关联云印帐号信息
        /// <summary>
        /// 关联云印帐号信息
        /// </summary>
        /// <param name="saasuserid"></param>
        /// <returns></returns>
        public ApiResult<bool> RelatedAccountInfo(string saasuserid)
        {
            // The SaaS user id is sent as a bare string, and the result only reports success as a
            // bool.
            return SendApi.HttpRequestFunc<bool>("Account", "RelatedAccountInfo", MethodEnum.Put, saasuserid);
        }

        #endregion

        #region 编辑用户基本信息---昵称
        /// <summary>
        /// 编辑用户基本信息
        /// </summary>
        /// <param name="nickname"></param>
        /// <returns></returns>
        public ApiResult<bool> EditNickNameInfo(string nickname)
        {
            // The method is named EditNickNameInfo, but the operation sent is EditNickName, and
            // the string is the new nickname.
            return SendApi.HttpRequestFunc<bool>("Account", "EditNickName", MethodEnum.Put, nickname);
        }
        #endregion

        #region 编辑用户基本信息---手机号码

        /// <summary>
        /// 编辑用户基本信息
        /// </summary>
        /// <param name="telphone"></param>
        /// <returns></returns>
        public ApiResult<bool> BindingTelPhone(string telphone)
        {
            // Sends the phone number under the YuBindTel operation, and callers see only a bool
            // result.
            return SendApi.HttpRequestFunc<bool>("Account", "YuBindTel", MethodEnum.Put, telphone);
        }
        #endregion
    }
}
