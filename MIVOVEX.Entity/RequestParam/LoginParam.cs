/*
 * Login request carrying a CSN and a BindType mode. WxBindType defaults to Default (0), so a
 * caller that never sets it sends an ordinary login.
 */
using System;

namespace MIVOVEX.Entity.RequestParam
{
    /// <summary>
    /// 默认：登录，Bind：绑定微信，Auth：微信授权
    /// </summary>
    public enum BindType
    {
        Default = 0,

        Bind = 1,

        Auth = 2
    }

    [Serializable]
    public class LoginParam
    {
        public string CSN { get; set; }

        public BindType WxBindType { get; set; } = BindType.Default;
    }
}
