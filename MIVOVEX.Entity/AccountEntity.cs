/*
 * Holds one account record: identifiers, credentials, login statistics and the ismodify and
 * isdelete flags. It is a serializable BaseEntity, so it can be deep-copied with Clone, and
 * LoginRespParam carries it as AccountInfo.
 */
using System;

namespace MIVOVEX.Entity
{
    [Serializable]
    public class AccountEntity : BaseEntity
    {
        public virtual string id { get; set; }
        public virtual DateTime createdtime { get; set; }
        public virtual string openid { get; set; }
        public virtual string username { get; set; }
        public virtual string password { get; set; }
        public virtual int ismodify { get; set; }
        public virtual int isdelete { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so an account that has never logged in reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public virtual DateTime lastlogindate { get; set; }
        public virtual int logincount { get; set; }
        public virtual string loginip { get; set; }

        /// <summary>
        /// 引导示范只显示一次
        /// </summary>
        public bool guide { get; set; }
    }
}
