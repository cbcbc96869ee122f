using System.Configuration;

namespace FT.GenericBL
{
    /// <summary>
    /// Settings of the WebAdmin database and of the error log, read from web.config.
    /// </summary>
    public class GenericConfigManager
    {
        public static readonly string WEBADMIN_CONN_STRING = ConfigurationManager.AppSettings["WEBADMIN_CONN_STRING"];
        public static readonly bool EXCEPTION_STACKTRACE_STATUS = bool.Parse(ConfigurationManager.AppSettings["EXCEPTION_STACKTRACE_STATUS"]);
    }

    /// <summary>
    /// Settings of the pages, read from web.config.
    /// </summary>
    public class ConfigManager
    {
        public static readonly string MAIN_PAGE_TITLE = ConfigurationManager.AppSettings["MAIN_PAGE_TITLE"];
    }

    /// <summary>
    /// Settings of the WebAdmin pages, read from web.config.
    /// </summary>
    public class AdminConfigManager
    {
        public static readonly string WA_SSO_WEBSERVICE_URL = ConfigurationManager.AppSettings["WA_SSO_WEBSERVICE_URL"];
    }
}
