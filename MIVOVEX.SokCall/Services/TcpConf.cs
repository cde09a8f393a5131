/*
 * Holds the credentials and addresses used to sign HTTP requests and open the socket link.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;

namespace MIVOVEX.SokCall.Services
{
    public class TcpConf
    {
        /// <summary>
        /// 账户
        /// </summary>
        public string username { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string openid { get; set; }

        /// <summary>
        /// When set, DefaultHeaders signs with it alone and clears username. It is also sent as the
        /// OpenId header.
        /// </summary>
        public string wxopenid { get; set; }

        /// <summary>
        /// Base address of the shared HTTP client, read only when that client is first built.
        /// </summary>
        public string hosturl { get; set; }

        public string userid { get; set; }

        /// <summary>
        /// Filled in by ConfigHost. SpSokRunAsync requires a non-blank host and a port of at least
        /// 1.
        /// </summary>
        public string sckhost { get; set; }

        public int port { get; set; }



    }
}
