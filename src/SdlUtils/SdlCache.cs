using System.Configuration;

namespace SdlUtils
{
    /// <summary>
    /// What the calling program has in hand: the venue it works in and where the shared tables are.
    /// </summary>
    public static class SdlCache
    {
        /// <summary>
        /// The venue the calling program works in, set by that program.
        /// </summary>
        public static Venue ActiveVenue { get; set; }

        /// <summary>
        /// The name under which a table of the database shared between venues is queried:
        /// &lt;db&gt;.dbo.&lt;table&gt; where the appSettings key SharedDatabase names that database.
        /// </summary>
        public static string GetSharedTableName(string pTableName)
        {
            string sharedDatabase = ConfigurationManager.AppSettings["SharedDatabase"];
            return string.IsNullOrEmpty(sharedDatabase) ? pTableName : sharedDatabase + ".dbo." + pTableName;
        }
    }

    public class Venue
    {
        public string CurrencySymbol { get; set; }
    }
}
