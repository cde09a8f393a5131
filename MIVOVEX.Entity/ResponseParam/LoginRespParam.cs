/*
 * Login result that pairs the account record with the user profile. Both are null until assigned.
 */
using System;

namespace MIVOVEX.Entity.ResponseParam
{
    /// <summary>
    /// 登录返回实体
    /// </summary>
    [Serializable]
    public class LoginRespParam : BaseEntity
    {
        public AccountEntity AccountInfo { get; set; }

        public UserEntity UserInfo { get; set; }
    }
}
