/*
 * Request body for joining a shared printer: the printer (upid), the account that shares it
 * (userid) and the creator of the record. Its properties are virtual and it derives from
 * BaseEntity, so Clone can copy it.
 */
using MIVOVEX.Common;
using System;

namespace MIVOVEX.Entity.RequestParam
{
    [Serializable]
    public class ExtendJionPriParam:BaseEntity
    {
       
        /// <summary>
        /// 打印机编号
        /// </summary>
        public virtual string upid { get; set; }
        /// <summary>
        /// 分享打印机主账号Id
        /// </summary>
        public virtual string userid { get; set; }
        /// <summary>
        /// 创建者Id
        /// </summary>
        public virtual string creatorid { get; set; }
    }
}
