/*
 * One downloaded print job: printer, report name, style template, data and copy count, as passed
 * to SendPrint.
 */
using Newtonsoft.Json;

namespace MIVOVEX.SokCall.Services
{
    public class PriTasKResp
    {
        public string priStyTemp { get; set; }

        public string priTaskDb { get; set; }

        public string priName { get; set; }

        public int priCopises { get; set; }

        public string priRepName { get; set; }
    }
}
