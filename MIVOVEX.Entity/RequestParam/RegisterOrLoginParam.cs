/*
 * Combined register-or-login request holding wxcode, username, pwd and CSN. WxBindType defaults to
 * Default, as in LoginParam.
 */
using System;

namespace MIVOVEX.Entity.RequestParam
{
    [Serializable]
    public class RegisterOrLoginParam
    {
        public string wxcode { get; set; }
       
        public string username { get; set; }

        public string pwd { get; set; }

        public string CSN { get; set; }

        public BindType WxBindType { get; set; } = BindType.Default;

    }
}
