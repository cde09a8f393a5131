/*
 * Server data for a printer registered on this host: binding code, remark, hardware identifiers,
 * sharing and deletion flags, share count, creation time and the validly and audit flags.
 * HostPrinterEntity holds the same fields in Pascal-case names, plus Visibility properties for the
 * view.
 */
using MIVOVEX.Common;
using System;

namespace MIVOVEX.Entity.ResponseParam
{
    [Serializable]
    public class HostPriRespParam : BaseEntity
    {
        public virtual string id { get; set; }

        public virtual string userid { get; set; }

        public virtual string printercode { get; set; }

        public virtual string printerremake { get; set; }

        /// <summary>
        /// isshared and isdelete are int flags rather than bool, so code that reads them compares
        /// them with numbers.
        /// </summary>
        public virtual int isshared { get; set; }

        public virtual string printerid { get; set; }

        public virtual string printername { get; set; }

        public virtual string mac { get; set; }

        public virtual string cpucode { get; set; }

        public virtual int isdelete { get; set; }

        /// <summary>
        /// Starts at 0 when the response leaves it out.
        /// </summary>
        public virtual int sharecount { get; set; }

        public virtual DateTime createdtime { get; set; }

        /// <summary>
        /// 允许展示，已经分享的 并且 时间为开始分享至今未超过十分钟的
        /// 其他的都不允许展示
        /// true:可查看和分享
        /// false:不可查看和分享
        /// </summary>
        public bool validly { get; set; }

        public bool audit { get; set; }
    }
}
