/*
 * Reads the TaskWriteLog appSettings flag, which turns on the detailed job log in ProketPri.
 */
using System;
using System.Configuration;

namespace MIVOVEX.SokCall
{
    public class AppSetting
    {

        static bool result = false;

        public static bool TaskWriteLog
        {
            get
            {
                try
                {
                    string res = ConfigurationManager.AppSettings["TaskWriteLog"];

                    // Re-read on every access. A missing or unparsable value makes TryParse set
                    // result to false.
                    bool.TryParse(res, out result);
                }
                catch (Exception)
                {

                }
                return result;
            }

        }
    }
}
