/*
 * Lookup key for a host printer by MAC address and hardware code. Both start as null, and the
 * class is not a BaseEntity, so Clone does not apply.
 */
using System;

namespace MIVOVEX.Entity.RequestParam
{
    /// <summary>
    /// 接口：/PrinterWebApi/HostQuery;
    /// </summary>
    [Serializable]
    public class HostQueryParam
    {
        public virtual string mac { get; set; }
        
        /// <summary>
        /// 硬件识别码
        /// </summary>
        public virtual string cpucode { get; set; }
    }
}
