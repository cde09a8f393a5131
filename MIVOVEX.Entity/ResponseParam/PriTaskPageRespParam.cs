using MIVOVEX.Entity.Enum;
using System;

namespace MIVOVEX.Entity.ResponseParam
{
    /// <summary>
    /// A print history row as the server sends it, before mapping to PrintRecordEntity.
    /// </summary>
    [Serializable]
    public class PriTaskPageRespParam:BaseEntity
    {
        /// <summary>
        /// 打印记录Id
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 打印机Id
        /// </summary>
        public string upid { get; set; }
        /// <summary>
        /// 用户Id
        /// </summary>
        public string userid { get; set; }
        /// <summary>
        /// 任务编码
        /// </summary>
        public string taskcode { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string ordercode { get; set; }
        /// <summary>
        /// 打印时间
        /// </summary>
        public DateTime printtime { get; set; }
        /// <summary>
        /// 打印记录新增时间
        /// </summary>
        public DateTime createdtime { get; set; }
        /// <summary>
        /// 打印状态
        /// </summary>
        public int printstatus { get; set; }
        /// <summary>
        /// 信息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 份数
        /// </summary>
        public int copies { get; set; }
        /// <summary>
        /// 打印机编号
        /// </summary>
        public string printercode { get; set; }
        /// <summary>
        /// 打印机备注
        /// </summary>
        public string nickname { get; set; }
        /// <summary>
        /// 单据来源
        /// </summary>
        public virtual TaskSourceEnum tasksource { get; set; } = TaskSourceEnum.Unknown;
    }
}
