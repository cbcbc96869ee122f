/*
 * Each call writes one entry made of a local 24-hour timestamp, the page name, the method name and
 * the exception message, followed by the stack trace on a second line when the flag is true.
 */
using System;
using System.IO;
using System.Web.Hosting;

namespace FT.GenericBL
{
    /// <summary>
    /// Appends the application's errors to App_Data/ErrorLog.txt.
    /// </summary>
    public class ErrorLog
    {
        public static void WriteLog(string sPageName, string sMethodName, bool bStackTraceStatus, Exception ex)
        {
            string sEntry = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + sPageName + " " + sMethodName + ": " + ex.Message + Environment.NewLine;
            if (bStackTraceStatus)
            {
                sEntry += ex.StackTrace + Environment.NewLine;
            }
            // AppendAllText creates the file if it does not exist, and opens and closes it on
            // every call.
            File.AppendAllText(HostingEnvironment.MapPath("~/App_Data/ErrorLog.txt"), sEntry);
        }
    }
}
