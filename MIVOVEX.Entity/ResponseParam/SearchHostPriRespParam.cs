/*
 * Search hit for a host printer: id, creator, code, remark, share flag, model name and nickname.
 * Its properties are virtual and it derives from BaseEntity, so Clone applies.
 */
using System;

namespace MIVOVEX.Entity.ResponseParam
{
    [Serializable]
    public class SearchHostPriRespParam:BaseEntity
    {
        public virtual string id { get; set; }

        public virtual string creatorid { get; set; }

        public virtual string printercode { get; set; }

        public virtual string printerremake { get; set; }

        public virtual int isshared { get; set; }

        public virtual string printername { get; set; }

        public virtual string nickname { get; set; }
    }
}
