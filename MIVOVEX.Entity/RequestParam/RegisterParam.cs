/*
 * Registration request carrying wxcode, a password and a nickname.
 */
using System;

namespace MIVOVEX.Entity.RequestParam
{
    [Serializable]
    public class RegisterParam
    {
        public string wxcode { get; set; }

        public string pwd { get; set; }

        public string nickname { get; set; }
    }
}
