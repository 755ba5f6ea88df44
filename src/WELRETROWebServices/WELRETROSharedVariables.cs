/*
 * Holds settings and code constants shared by the web services. Database login names and passwords
 * are read from appSettings into static fields once, when the class is first used. One-letter
 * codes group server kinds, user kinds, data types, parameter directions, results and column
 * access levels.
 */
using System;
using System.Configuration;

namespace VS_WebFramework
{
    public class WELRETROSharedVariables
    {
        //StaffCom database username and password, from appSettings
        public static string StaffComDBUserID = ConfigurationManager.AppSettings.Get("StaffComDBUserID");
        public static string StaffComDBUserPassword = ConfigurationManager.AppSettings.Get("StaffComDBUserPassword");

        /// <summary>
        /// Read the same way as the StaffCom pair; a key missing from appSettings leaves the field
        /// null.
        /// </summary>
        public static string ScWebServicesDBUserID = ConfigurationManager.AppSettings.Get("ScWebServicesDBUserID");
        public static string ScWebServicesDBUserPassword = ConfigurationManager.AppSettings.Get("ScWebServicesDBUserPassword");

        public static string DotNetScWebServicesPBL = "sc_webservices.pbl";

        //Constants
        public const string TESTING_SERVER = "T";
        public const string PRODUCTION_SERVER = "P";

        /// <summary>
        /// Codes repeat across groups ("S" is also STRING and SUCCESS, "T" also TESTING_SERVER and
        /// TIME, "D" also DATE and DENY), so compare a value only with constants of its own group.
        /// </summary>
        public const string STAFFCOM_USER = "S";
        public const string WELRETRO_USER = "L";

        public const string STRING = "S";
        public const string DATE = "D";
        public const string TIME = "T";
        public const string NUMBER = "N";

        public const string INPUT = "INPUT";
        public const string OUTPUT = "OUTPUT";
        public const string SQL = "SQL";

        public const string SUCCESS = "S";
        public const string FAILURE = "F";

        // Constants - Column Level Access Types
        public const string FULL_ACCESS = "F";
        public const string READ_ONLY = "R";
        public const string DENY = "D";

        /// <summary>
        /// A missing StaffComDSN key returns null; only a failure while reading the configuration
        /// gives the empty string.
        /// </summary>
        public string GetStaffComDSN()
        {
            try
            {
                return System.Configuration.ConfigurationManager.AppSettings.Get("StaffComDSN");
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
