/*
 * Audit decision for the join record named by spid. isPass defaults to false, so an unset decision
 * is sent as not passed.
 */
using MIVOVEX.Common;
using System;

namespace MIVOVEX.Entity.RequestParam
{
    [Serializable]
    public class PriJionAuditParam
    {
        /// <summary>
        /// UPHost*.Id
        /// </summary>
        public virtual string spid { get; set; }

        /// <summary>
        /// 是否通过审核
        /// </summary>
        public virtual bool isPass { get; set; } = false;
    }
}
