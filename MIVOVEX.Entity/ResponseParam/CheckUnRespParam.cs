/*
 * Response carrying an account id, username, phone number and vcode, as a plain serializable type
 * outside BaseEntity.
 */
using System;

namespace MIVOVEX.Entity.ResponseParam
{
    [Serializable]
    public class CheckUnRespParam
    {
        public string accountid { get; set; }

        public string username { get; set; }

        public string telno { get; set; }

        public string vcode { get; set; }
    }
}
