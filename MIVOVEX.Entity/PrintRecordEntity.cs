using MIVOVEX.Entity.Enum;
using System;
using System.Windows;

namespace MIVOVEX.Entity
{
    /// <summary>
    /// 打印记录实体类
    /// </summary>
    [Serializable]
    public class PrintRecordEntity : BaseEntity
    {
        /// <summary>
        /// Print history row for the screen; FailVisi, SuccessVisi and InPrintVisi should match
        /// PrintStatus.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 打印机Id
        /// </summary>
        public string UPId { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 任务编码
        /// </summary>
        public string TaskCode { get; set; }

        /// <summary>
        /// 打印时间
        /// </summary>
        public DateTime PrintTime { get; set; }

        /// <summary>
        /// 打印状态
        /// </summary>
        public PrintState PrintStatus { get; set; }

        /// <summary>
        /// 信息
        /// </summary>
        public string LogMessage { get; set; }

        /// <summary>
        /// 单据来源
        /// </summary>
        public virtual TaskSourceEnum TaskSource { get; set; } = TaskSourceEnum.Unknown;

        /// <summary>
        /// 打印机编号
        /// </summary>
        public string PrinterCode { get; set; }

        /// <summary>
        /// 打印机备注
        /// </summary>
        public string NickName { get; set; }
        
        /// <summary>
        /// 失败可见性
        /// </summary>
        public Visibility FailVisi { get; set; }

        /// <summary>
        /// 成功可见性
        /// </summary>
        public Visibility SuccessVisi { get; set; }

        /// <summary>
        /// 打印中
        /// </summary>
        public Visibility InPrintVisi { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderCode { get; set; }

        /// <summary>
        /// 单据来源标题
        /// </summary>
        public virtual string TaskSourceTitle { get; set; }
    }
}
