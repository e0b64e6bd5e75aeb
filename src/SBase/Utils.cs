using System;
using System.IO;

namespace SBase
{
    /// <summary>
    /// Turns values read from the database into their types, and writes the log.
    /// </summary>
    public static class Utils
    {
        public enum LogType
        {
            Error,
            critical_error
        }

        public static int SQLObjectGetId(object pValue)
        {
            return Convert.IsDBNull(pValue) ? -1 : Convert.ToInt32(pValue);
        }

        public static string SQLObjectGetString(object pValue)
        {
            return Convert.IsDBNull(pValue) ? "" : Convert.ToString(pValue);
        }

        public static DateTime SQLObjectGetDateTime(object pValue)
        {
            return Convert.IsDBNull(pValue) ? DateTime.MinValue : Convert.ToDateTime(pValue);
        }

        public static decimal SQLObjectGetDecimal(object pValue)
        {
            return Convert.IsDBNull(pValue) ? 0 : Convert.ToDecimal(pValue);
        }

        /// <summary>
        /// Appends the time, the type and the exception to the log file beside the program.
        /// </summary>
        public static void WriteLog(Exception pException, LogType pLogType)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SdlReports.log");
            File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + pLogType + " " + pException + Environment.NewLine);
        }
    }
}
