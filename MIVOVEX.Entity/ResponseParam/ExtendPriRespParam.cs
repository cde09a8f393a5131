/*
 * Server data for a printer shared to this user: the record id, owner, remark, state code,
 * creation time and the parent printer's id, code, model and nickname. ExtendPrinterEntity holds
 * the same data in Pascal-case names, plus Visibility properties for the view.
 */
using MIVOVEX.Common;
using MIVOVEX.Entity.Enum;
using System;

namespace MIVOVEX.Entity.ResponseParam
{
    [Serializable]
    public class ExtendPriRespParam : BaseEntity
    {
        public string id { get; set; }

        public string userid { get; set; }

        public string printerremake { get; set; }

        /// <summary>
        /// state is a plain int code with no range check here.
        /// </summary>
        public int state { get; set; }

        /// <summary>
        /// Non-nullable, so a value that was never set reads as DateTime.MinValue.
        /// </summary>
        public DateTime createdtime { get; set; }

        /// <summary>
        /// 上级打印机Id
        /// </summary>
        public string upid { get; set; }

        /// <summary>
        /// 上级打印机编号
        /// </summary>
        public string printercode { get; set; }

        /// <summary>
        /// 打印机产品型号
        /// </summary>
        public string printername { get; set; }

        /// <summary>
        /// 打印机单据昵称
        /// </summary>
        public string nickname { get; set; }

        /// <summary>
        /// 允许展示，已经分享的 并且 时间为开始分享至今未超过十分钟的
        /// 其他的都不允许展示
        /// </summary>
        public bool validly { get; set; }
    }
}
