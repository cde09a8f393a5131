/*
 * Request body for a password change, carrying the old and new password values.
 */
using System;

namespace MIVOVEX.Entity.RequestParam
{
    [Serializable]
    public class ChangePwdParam
    {
        public string oldpwd { get; set; }

        public string newpwd { get; set; }
    }
}
