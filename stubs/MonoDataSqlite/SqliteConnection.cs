// Stand-in for Mono.Data.Sqlite: its SqliteConnection over Microsoft.Data.Sqlite; Mono's "URI=file:path"
// connection string becomes "Data Source=path". Commands, parameters and readers are Microsoft.Data.Sqlite's.
using Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public class SqliteConnection : Microsoft.Data.Sqlite.SqliteConnection
    {
        public SqliteConnection(string connectionString) : base(Translate(connectionString)) { }

        private static string Translate(string connectionString)
        {
            const string prefix = "URI=file:";
            if (connectionString == null || !connectionString.StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase))
                return connectionString;
            string path = connectionString.Substring(prefix.Length).Split(';')[0];
            return new SqliteConnectionStringBuilder { DataSource = path }.ToString();
        }
    }
}
