// Stand-in for System.Data.SQLite's ADO.NET layer: System.Data.SQLite.EF6 writes the SQL and the
// provider manifest, and this runs that SQL through Microsoft.Data.Sqlite.
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.SQLite.EF6;
using Microsoft.Data.Sqlite;

namespace Stubs
{
    public class SqliteProviderServices : DbProviderServices
    {
        private static readonly DbProviderServices inner =
            (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices));

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest manifest, DbCommandTree commandTree)
        {
            return CreateCommandDefinition(inner.CreateCommandDefinition(manifest, commandTree).CreateCommand());
        }

        protected override DbCommand CloneDbCommand(DbCommand fromDbCommand)
        {
            // System.Data.SQLite's last_rows_affected() is SQLite's changes().
            var command = new SqliteCommand(fromDbCommand.CommandText.Replace("last_rows_affected()", "changes()"));
            foreach (DbParameter parameter in fromDbCommand.Parameters)
            {
                command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
            }
            return command;
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // The connection is ignored and ISO8601 is always returned, whereas System.Data.SQLite
            // reads the token from the connection string's DateTimeFormat setting and falls back
            // to ISO8601.
            return "ISO8601";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return inner.GetProviderManifest(manifestToken);
        }
    }

    public class SqliteConfiguration : DbConfiguration
    {
        public const string InvariantName = "Microsoft.Data.Sqlite";

        public SqliteConfiguration()
        {
            SetProviderFactory(InvariantName, SqliteFactory.Instance);
            SetProviderServices(InvariantName, new SqliteProviderServices());
        }
    }
}
