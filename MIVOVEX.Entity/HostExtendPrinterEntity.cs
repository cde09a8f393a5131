using System;
using System.Windows;

namespace MIVOVEX.Entity
{
    /// <summary>
    /// A join request or membership on a shared printer, seen from the host side.
    /// </summary>
    [Serializable]
    public class HostExtendPrinterEntity : BaseEntity
    {
        public string Id { get; set; }

        /// <summary>
        /// 共享分打印机Id
        /// </summary>
        public string UPId { get; set; }

        /// <summary>
        /// 被分享打印机的用户Id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 被分享打印机的用户名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 被分享打印机的备注
        /// </summary>
        public string PrinterRemake { get; set; }

        /// <summary>
        /// 创建此记录的创建者
        /// </summary>
        public string CreatorId { get; set; }

        /// <summary>
        /// 状态：-2 已关闭  -1， 拒绝  0，待审批； 1，已同意
        /// </summary>
        public int State { get; set; }

        public DateTime CreatedTime { get; set; }

        /// <summary>
        /// 待操作  主机档案中，绑定的加入新成员状态为0时，表格操作列显示的内容
        /// </summary>
        public Visibility AuditVisi { get; set; }

        /// <summary>
        /// 是否已在本机打印机列表 
        /// </summary>
        public Visibility HasInVisi { get; set; }

        /// <summary>
        /// 主机中加入新成员申请 被拒绝指的能点击“取消关联”，申请中加入其他任何状态都是“移除成员”
        /// </summary>
        public Visibility RefuseVisi { get; set; }
    }
}
