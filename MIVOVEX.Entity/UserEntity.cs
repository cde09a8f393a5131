using MIVOVEX.Entity.Enum;
using System;

namespace MIVOVEX.Entity
{
    /// <summary>
    /// Profile and quota data for a logged-in user; the role decides host or extend behaviour.
    /// </summary>
    [Serializable]
    public class UserEntity : BaseEntity
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public virtual string id { get; set; }
        /// <summary>
        /// Value-type DateTime, so a missing value stays at DateTime.MinValue.
        /// </summary>
        public virtual DateTime createdtime { get; set; }
        /// <summary>
        /// 账号ID
        /// </summary>
        public virtual string accountid { get; set; }
        /// <summary>
        /// 用户昵称
        /// </summary>
        public string nickname { get; set; }
        /// <summary>
        /// 电话号码
        /// </summary>
        public virtual string telno { get; set; }
        /// <summary>
        /// 购买方式：
        /// </summary>
        public virtual int buymethod { get; set; }
        /// <summary>
        /// 购买数量
        /// </summary>
        public virtual int buyqty { get; set; }
        /// <summary>
        /// 使用数量
        /// </summary>
        public virtual int useqty { get; set; }
        /// <summary>
        /// VIP开始时间
        /// </summary>
        public virtual DateTime? vipbegintime { get; set; }
        /// <summary>
        /// VIP结束时间
        /// </summary>
        public virtual DateTime? vipendtime { get; set; }

        /// <summary>
        /// Nullable, unlike createdtime, so it can be absent.
        /// </summary>
        public virtual DateTime? modifiedtime { get; set; }
        /// <summary>
        /// 用户角色
        /// </summary>
        public virtual UserRole userrole { get; set; }
        
        /// <summary>
        /// Integer delete flag, the same style as the other entities.
        /// </summary>
        public virtual int isdelete { get; set; }

        public virtual string saasuserid { get; set; }

        /// <summary>
        /// 自动审核
        /// </summary>
        public bool autoaudit { get; set; }

        /// <summary>
        /// 微信昵称
        /// </summary>
        public string wechatname { get; set; }
    }
}
