using System;
using System.Windows;

namespace MIVOVEX.Entity
{
    /// <summary>
    /// A printer this user has joined through a share, with visibility flags for the screen that
    /// lists it.
    /// </summary>
    [Serializable]
    public class ExtendPrinterEntity : BaseEntity
    {
        public string Id { get; set; }

        public string UserId { get; set; }

        public string PrinterRemake { get; set; }

        public int State { get; set; }

        public DateTime CreatedTime { get; set; }

        /// <summary>
        /// 上级打印机Id
        /// </summary>
        public string UPId { get; set; }

        /// <summary>
        /// 上级打印机编号
        /// </summary>
        public string PrinterCode { get; set; }

        /// <summary>
        /// 打印机产品型号
        /// </summary>
        public string PrinterName { get; set; }

        /// <summary>
        /// 打印机单据昵称
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// Sits beside PrinterRemake as a separate field; the two are not kept in step here.
        /// </summary>
        public string PrinterRemarkName { get; set; }

        /// <summary>
        /// 未过期  
        /// 掌管家中：1.分享打印机，已有好友加入；2.好友申请加入分享，未操作；
        ///           限制：添加备注 
        /// </summary>
        public Visibility ExpiredVisi { get; set; }

        /// <summary>
        /// 已过期  未过期时的条件，取反
        /// 掌管家中：1.加入已被清除
        ///           限制：无法查看偏好设置
        /// </summary>
        public Visibility UnexpiredVisi { get; set; }

    }
}
