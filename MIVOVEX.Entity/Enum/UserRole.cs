/*
 * User role codes for UserEntity.userrole. An unset field is 0, which is Extend, not Init.
 */
using System;

namespace MIVOVEX.Entity.Enum
{
    /// <summary>
    /// 用户角色
    /// </summary>
    public enum UserRole
    {
        Init = -1,
        Host = 1,
        Extend = 0
    }
}
