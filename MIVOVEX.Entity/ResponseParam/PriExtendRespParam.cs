using MIVOVEX.Common;
using System;

namespace MIVOVEX.Entity.ResponseParam
{
    /// <summary>
    /// 共享分打印机
    /// </summary>
    [Serializable]
    public class PriExtendRespParam:BaseEntity
    {
        public virtual string id { get; set; }
        /// <summary>
        /// 共享分打印机Id
        /// </summary>       
        public virtual string upid { get; set; }
        /// <summary>
        /// 被分享打印机的用户Id
        /// </summary> 
        public virtual string userid { get; set; }
        /// <summary>
        /// 被分享打印机的用户名称
        /// </summary> 
        public virtual string username { get; set; }
        /// <summary>
        ///被分享打印机的备注 
        /// </summary>
        public virtual string printerremake { get; set; }
        /// <summary>
        /// 创建此记录的创建者
        /// </summary>
        public virtual string creatorid { get; set; }
        /// <summary>
        /// 状态：-2 已关闭  -1， 拒绝  0，待审批； 1，已同意
        /// </summary>
        public virtual int state { get; set; }

        public virtual DateTime createdtime { get; set; }
    }
}
