/*
 * Gives the tests direct access to the database named by the SdlDatabase connection string. Reset
 * deletes every row from a fixed list of tables, and Insert turns an anonymous object into one
 * parameterised INSERT. Both go through Execute, which opens a fresh connection for each statement
 * from the configured provider factory. As a result each statement runs on its own, and nothing is
 * held between calls. Both test classes call Reset in their constructors, and because they share
 * the database, parallel test runs are turned off.
 */
using System.Configuration;
using System.Data.Common;
using System.Linq;
using Xunit;

// The tests share one database, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SdlReports.Tests
{
    /// <summary>
    /// Empties the report tables and puts rows in, through the provider that App.config names.
    /// </summary>
    internal static class Db
    {
        /// <summary>
        /// Every table a test inserts into is listed here; a table left out would keep rows from
        /// earlier tests.
        /// </summary>
        private static readonly string[] Tables =
        {
            "SdReservations", "SdTransactions", "SdContacts", "SdAccounts", "SdlProducts", "SdlProductTypes",
            "SdlContactText1s", "SdlContactText2s", "SdlMarketCategories", "SdlReservationText3s"
        };

        public static void Reset()
        {
            foreach (string table in Tables)
            {
                // An empty value array adds no parameters to the command.
                Execute("DELETE FROM " + table, new object[0]);
            }
        }

        /// <summary>
        /// Inserts one row: each property of pValues is a column and its value.
        /// </summary>
        public static void Insert(string pTable, object pValues)
        {
            var properties = pValues.GetType().GetProperties();
            string columns = string.Join(",", properties.Select(p => p.Name));
            // Columns and placeholders come from the same properties array, so they stay paired
            // whatever order reflection returns; three properties, for example, give @p0,@p1,@p2.
            string values = string.Join(",", properties.Select((p, i) => "@p" + i));
            Execute("INSERT INTO " + pTable + " (" + columns + ") VALUES (" + values + ")",
                properties.Select(p => p.GetValue(pValues)).ToArray());
        }

        private static void Execute(string pSql, object[] pValues)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["SdlDatabase"];
            using (DbConnection connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                connection.ConnectionString = settings.ConnectionString;
                command.CommandText = pSql;
                for (int i = 0; i < pValues.Length; i++)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    // No DbType is set, so the provider infers it from the value; DBNull.Value is
                    // sent as SQL NULL.
                    parameter.Value = pValues[i];
                    command.Parameters.Add(parameter);
                }
                // Unlike an adapter fill, ExecuteNonQuery needs the connection opened here.
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
