/*
 * Sets the remark text on the record with the given id.
 */
using System;

namespace MIVOVEX.Entity.RequestParam
{
    /// <summary>
    /// 接口：PrinterWebApiController.SetPrinterRemark；
    /// </summary>
    [Serializable]
    public class SetRemarkParam
    {
        /// <summary>
        /// UPHost*.Id
        /// </summary>
        public virtual string id { get; set; }

        /// <summary>
        /// Sent as given; this type does no length or null check.
        /// </summary>
        public virtual string remark { get; set; }
    }
}
