/*
 * Customer record with an id, code and name. It carries neither [Serializable] nor BaseEntity.
 */
namespace MIVOVEX.Entity.ResponseParam
{
    public class SaasCustRespParam
    {
        public string custid { get; set; }
        public string custcode { get; set; }
        public string custname { get; set; }
    }
}
