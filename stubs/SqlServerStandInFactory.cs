// Stand-in for SQL Server, which can't run here: an ADO.NET provider that hands the program's
// T-SQL on to PostgreSQL through Npgsql. compat.sql gives PostgreSQL the rest of what the T-SQL uses.
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServerStandIn
{
    public sealed class SqlServerStandInFactory : DbProviderFactory
    {
        public static readonly SqlServerStandInFactory Instance = new SqlServerStandInFactory();

        public override DbConnection CreateConnection()
        {
            return new NpgsqlConnection();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new NoLockDataAdapter();
        }
    }

    /// <summary>
    /// Drops the T-SQL table hint (NOLOCK), which PostgreSQL does not take, before it fills.
    /// </summary>
    public sealed class NoLockDataAdapter : DbDataAdapter
    {
        protected override int Fill(DataSet dataSet, int startRecord, int maxRecords, string srcTable,
            IDbCommand command, CommandBehavior behavior)
        {
            command.CommandText = Regex.Replace(command.CommandText, @"\(NOLOCK\)", "", RegexOptions.IgnoreCase);
            return base.Fill(dataSet, startRecord, maxRecords, srcTable, command, behavior);
        }
    }
}
