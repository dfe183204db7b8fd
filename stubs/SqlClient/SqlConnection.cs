// Stand-in for System.Data.SqlClient.SqlConnection: hands on to MySqlConnector (MariaDB).
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : DbConnection
    {
        string _connectionString;

        internal MySqlConnection Inner { get; private set; }

        public SqlConnection() { Inner = new MySqlConnection(); }

        public SqlConnection(string connectionString) : this() { ConnectionString = connectionString; }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                // The string is parsed as a MySqlConnector string, not a SQL Server one. The
                // getter hands back the text as it was set, while the inner connection gets the
                // rewritten string.
                _connectionString = value;
                // the config holds a MySqlConnector string; add what the stand-in relies on
                var b = new MySqlConnectionStringBuilder(value ?? "");
                b.AllowUserVariables = true;          // T-SQL text may use @variables that are no parameters
                b.IgnoreCommandTransaction = true;    // SqlCommand.Transaction may be left unset
                b.GuidFormat = MySqlGuidFormat.Char36; // CHAR(36) columns read as Guid
                Inner.ConnectionString = b.ConnectionString;
            }
        }

        public override string Database { get { return Inner.Database; } }
        public override string DataSource { get { return Inner.DataSource; } }
        public override string ServerVersion { get { return Inner.ServerVersion; } }
        public override ConnectionState State { get { return Inner.State; } }

        public override void Open() { Inner.Open(); }
        public override void Close() { Inner.Close(); }
        public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }

        public new SqlCommand CreateCommand() { return new SqlCommand(null, this); }
        protected override DbCommand CreateDbCommand() { return CreateCommand(); }

        public new SqlTransaction BeginTransaction() { return BeginTransaction(IsolationLevel.Unspecified); }
        public new SqlTransaction BeginTransaction(IsolationLevel il) { return new SqlTransaction(this, Inner.BeginTransaction(il)); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel il) { return BeginTransaction(il); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
