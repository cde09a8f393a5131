/*
 * Result envelope: status Code, message text Msg and typed Data payload.
 */
namespace MIVOVEX.Common.API
{
    public class ApiResult<T>
    {
        public int Code { get; set; }
        public string Msg { get; set; }

        public T Data { get; set; }
    }
}
