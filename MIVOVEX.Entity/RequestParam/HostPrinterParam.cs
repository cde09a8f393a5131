/*
 * Request body that identifies a host by cpucode, mac and the printer list prilist. oldcpucode and
 * mac start with non-null values, while cpucode and prilist start as null until the caller sets
 * them.
 */
using System;
using System.Collections.Generic;

namespace MIVOVEX.Entity.RequestParam
{
    [Serializable]
    public class HostPrinterParam:BaseEntity
    {
       

        /// <summary>
        /// 硬件识别码
        /// </summary>
        public virtual string cpucode { get; set; }

        /// <summary>
        /// 修改当前Mac后会根据这个Mac查询对应的打印机信息
        /// </summary>
        public virtual string oldcpucode { get; set; } = "CPUCODE";

        public virtual string mac { get; set; } = string.Empty;

        public virtual List<string> prilist { get; set; }
    }
}
