/*
 * Static state shared across the client: the logged-in account and user, plus two read-only
 * derived values, the assembly version and the membership-expiry flag.
 */
using System.Reflection;
using MIVOVEX.Entity;

namespace MIVOVEX.Client
{
    /// <summary>
    /// 本地缓存（当登录成功后相应的信息存入缓存中）
    /// </summary>
    public static class AppDataCache
    {
        /// <summary>
        /// 当前登录的账户，退出登录则置空
        /// </summary>
        public static AccountEntity AccountInfo { get; set; }

        /// <summary>
        /// 当前登录用户
        /// </summary>
        public static UserEntity UserInfo { get; set; }

        /// <summary>
        /// 当前程序集的版本
        /// </summary>
        public static string Version
        {
            // Gives four dot-separated parts: major.minor.build.revision.
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// 是否已到期,true:表示会员已到期,false:表示会员有效
        /// </summary>
        public static bool IsExpired
        {
            get
            {
                // With no user or no end time, the membership counts as expired.
                if (UserInfo == null || UserInfo.vipendtime == null)
                {
                    return true;
                }
                else
                {
                    // Compared with local time using a strict less-than, so an end time of
                    // yesterday gives true and an end time equal to now gives false.
                    return UserInfo.vipendtime.Value < System.DateTime.Now;
                }
            }
        }
    }
}
