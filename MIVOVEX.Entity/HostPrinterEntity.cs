using System;
using System.Windows;

namespace MIVOVEX.Entity
{
    /// <summary>
    /// A printer owned by this host, with the flags that drive its icons and action columns.
    /// </summary>
    [Serializable]
    public class HostPrinterEntity : BaseEntity
    {
        public string ID { get; set; }

        /// <summary>
        /// 未分享时显示分享图标（保存且未删除时）
        /// </summary>
        public Visibility SharedVisi { get; set; }

        /// <summary>
        /// 已分享时显示取消分享图标（蓝色图标）
        /// </summary>
        public Visibility UnsharedVisi { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 打印机绑定编号
        /// </summary>
        public string PrinterCode { get; set; }

        /// <summary>
        /// 打印机备注
        /// </summary>
        public string PrinterRemake { get; set; }

        /// <summary>
        /// 打印机备注
        /// </summary>
        public string PrinterRemarkName { get; set; }

        /// <summary>
        /// 是否分享
        /// </summary>
        public int IsShared { get; set; }

        /// <summary>
        /// 打印机Id
        /// </summary>
        public string PrinterId { get; set; }

        /// <summary>
        /// 打印机名称
        /// </summary>
        public string PrinterName { get; set; }

        /// <summary>
        /// 打印机MAC地址
        /// </summary>
        public string Mac { get; set; }

        /// <summary>
        /// 打印机硬件识别码
        /// </summary>
        public string CpuCode { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        public int IsDelete { get; set; }

        /// <summary>
        /// 分享次数（对于家庭版只有一个分享机会）
        /// </summary>
        public int ShareCount { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedTime { get; set; }

        /// <summary>
        /// 未过期  
        /// 掌上管家婆软件中的本机打印机：
        ///     1.分享打印机已过期
        /// 掌管家中：
        ///     1.分享打印机已过期
        /// </summary>
        public Visibility ExpiredVisi { get; set; }

        /// <summary>
        /// 已过期  未过期时的条件，取反
        /// 掌上管家婆软件中的本机打印机：
        ///     1.蓝色图标，取消分享，存在已加入成员；
        ///     2.红点标志，已有好友申请加入分享，未操作；
        /// 掌管家中：
        ///     1.分享打印机，已有好友加入；
        ///     2.好友申请加入分享，未操作；
        ///           限制：添加备注 
        /// </summary>
        public Visibility UnexpiredVisi { get; set; }

        /// <summary>
        /// 新申请标志
        /// </summary>
        public Visibility RedIconVisi { get; set; }

        /// <summary>
        /// 本机打印机菜单中，共享分为已过期时（共享分已有成员），显示文字操作成员
        /// </summary>
        public Visibility ExtTextVisi { get; set; }

        /// <summary>
        /// 掌心通时共享非分的操作列：
        /// 其中1.添加备注
        /// 已删除时，没有掌上管家婆共享分已有成员暂不能删除文字操作
        /// </summary>
        public Visibility ExtTextPrinterVisi { get; set; }

        /// <summary>
        /// 掌心通时共享非分的操作列：
        /// 其中1.取消分享
        /// </summary>
        public Visibility ShareTextPrinterVisi { get; set; }

        /// <summary>
        /// 掌心通时共享非分的操作列：
        /// 未删除并且状态为取消分享时显示,显示分享
        /// </summary>
        public Visibility SharePrinterVisi { get; set; }

        /// <summary>
        /// 是否可用
        /// </summary>
        public bool isEnabled { get; set; }

    }
}
