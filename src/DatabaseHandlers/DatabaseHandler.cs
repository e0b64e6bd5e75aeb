namespace DatabaseHandlers
{
    public static class DatabaseHandler
    {
        /// <summary>
        /// The SQL literal of a boolean as SQL Server keeps it in a bit column.
        /// </summary>
        public static string SQLBoolean(bool pValue)
        {
            return pValue ? "1" : "0";
        }
    }
}
