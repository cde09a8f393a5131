/*
 * Response to a join request. The two flags are separate, so Result can be true while IsAutoAudit
 * is false.
 */
using System;

namespace MIVOVEX.Entity.ResponseParam
{
    [Serializable]
    public class ExtendJionRespParam : BaseEntity
    {
        /// <summary>
        /// 申请加入成功或失败
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// 自动审批是否成功
        /// </summary>
        public bool IsAutoAudit { get; set; }
    }
}
