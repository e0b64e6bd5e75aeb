/*
 * Runs one query per call and returns every result set it produces as tables of a new DataSet.
 * GetDataSet2 gets the provider factory named by the SdlDatabase connection string and binds each
 * DBParam to a command by name, type and value. It then fills the DataSet through the factory's
 * data adapter. GetDataSetTable hands back the first table of such a set. Each call builds and
 * disposes its own connection, command and adapter, so nothing is shared between calls.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using SdlUtils.Structs;

namespace DatabaseHandlers
{
    /// <summary>
    /// Runs queries on the program's database: the connection string SdlDatabase of the program's
    /// config, through the ADO.NET provider that its providerName names.
    /// </summary>
    public static class HelperClass
    {
        public static DataSet GetDataSet2(string pSql, List<DBParam> pParams)
        {
            // A missing SdlDatabase entry leaves settings null, and the next line throws.
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["SdlDatabase"];
            DbProviderFactory factory = DbProviderFactories.GetFactory(settings.ProviderName);
            using (DbConnection connection = factory.CreateConnection())
            using (DbCommand command = connection.CreateCommand())
            using (DbDataAdapter adapter = factory.CreateDataAdapter())
            {
                // The connection is not opened here; the adapter's Fill opens it for the query and
                // closes it again.
                connection.ConnectionString = settings.ConnectionString;
                command.CommandText = pSql;
                foreach (DBParam param in pParams)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = param.Name;
                    parameter.DbType = param.DBType;
                    parameter.Value = param.Value;
                    command.Parameters.Add(parameter);
                }
                adapter.SelectCommand = command;
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }

        public static DataTable GetDataSetTable(DataSet pDataSet)
        {
            // Throws if the set has no tables, as when the SQL returns no result set.
            return pDataSet.Tables[0];
        }
    }
}
