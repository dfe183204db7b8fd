// Stand-in for System.Data.SqlClient.SqlCommand: hands on to MySqlConnector (MariaDB).
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace System.Data.SqlClient
{
    public sealed class SqlCommand : DbCommand
    {
        string _commandText = "";
        SqlConnection _connection;
        SqlTransaction _transaction;
        readonly SqlParameterCollection _parameters = new SqlParameterCollection();

        public SqlCommand() { }
        public SqlCommand(string cmdText) { CommandText = cmdText; }
        public SqlCommand(string cmdText, SqlConnection connection) { CommandText = cmdText; Connection = connection; }

        public override string CommandText { get { return _commandText; } set { _commandText = value ?? ""; } }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; } = UpdateRowSource.None;

        public new SqlConnection Connection { get { return _connection; } set { _connection = value; } }
        protected override DbConnection DbConnection { get { return _connection; } set { _connection = (SqlConnection)value; } }

        public new SqlTransaction Transaction { get { return _transaction; } set { _transaction = value; } }
        protected override DbTransaction DbTransaction { get { return _transaction; } set { _transaction = (SqlTransaction)value; } }

        public new SqlParameterCollection Parameters { get { return _parameters; } }
        protected override DbParameterCollection DbParameterCollection { get { return _parameters; } }

        public new SqlParameter CreateParameter() { return new SqlParameter(); }
        protected override DbParameter CreateDbParameter() { return CreateParameter(); }

        /// <summary>
        /// Cancel and Prepare do nothing in this stub. SqlClient tries to cancel the running
        /// command and prepares the statement on the server.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }

        public override int ExecuteNonQuery()
        {
            Action copyBack;
            using (var my = Build(out copyBack))
            {
                int n = my.ExecuteNonQuery();
                copyBack();
                return n;
            }
        }

        public override object ExecuteScalar()
        {
            Action copyBack;
            using (var my = Build(out copyBack))
            {
                object v = my.ExecuteScalar();
                copyBack();
                return v == null ? null : SqlDataReader.NormalizeValue(v);
            }
        }

        public new SqlDataReader ExecuteReader() { return ExecuteReader(CommandBehavior.Default); }

        public new SqlDataReader ExecuteReader(CommandBehavior behavior)
        {
            Action copyBack;
            var my = Build(out copyBack);
            try
            {
                return new SqlDataReader(my.ExecuteReader(behavior), my, copyBack);
            }
            catch
            {
                my.Dispose();
                throw;
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return ExecuteReader(behavior); }

        // ---- translation to MySqlConnector ----

        // the procedure's parameters (name without '@', direction), per database and procedure name
        sealed class ProcParam { public string Name; public ParameterDirection Direction; }
        static readonly ConcurrentDictionary<string, List<ProcParam>> ProcCache = new ConcurrentDictionary<string, List<ProcParam>>(StringComparer.OrdinalIgnoreCase);

        MySqlCommand Build(out Action copyBack)
        {
            if (_connection == null) throw new InvalidOperationException("Connection property has not been initialized.");
            var my = new MySqlCommand { Connection = _connection.Inner, CommandTimeout = CommandTimeout };
            if (_transaction != null) my.Transaction = _transaction.Inner;

            var binds = new List<KeyValuePair<SqlParameter, MySqlParameter>>();
            var items = _parameters.Items;
            if (CommandType == CommandType.StoredProcedure)
            {
                string name = ProcedureName(CommandText);
                my.CommandType = CommandType.StoredProcedure;
                my.CommandText = name;
                var procParams = ProcedureParameters(name);
                for (int i = 0; i < procParams.Count; i++)
                {
                    var pp = procParams[i];
                    SqlParameter src = null;
                    // ReturnValue -> the procedure's last parameter, OUT RETURN_VALUE INT
                    if (i == procParams.Count - 1 && string.Equals(pp.Name, "RETURN_VALUE", StringComparison.OrdinalIgnoreCase))
                        src = items.FirstOrDefault(p => p.Direction == ParameterDirection.ReturnValue);
                    if (src == null)
                        src = items.FirstOrDefault(p => p.Direction != ParameterDirection.ReturnValue && SqlParameterCollection.SameName(p.ParameterName, pp.Name));

                    // Procedure arguments are matched by name to the parameters MariaDB reports
                    // for the procedure. A SqlParameter the procedure lacks is dropped, and a
                    // procedure parameter with no SqlParameter is sent as NULL. SQL Server instead
                    // rejects extra arguments, and for a missing one it uses the parameter's
                    // default or fails.
                    MySqlParameter mp = src != null && pp.Direction != ParameterDirection.Output
                        ? src.ToMySql("@" + pp.Name)
                        : new MySqlParameter { ParameterName = "@" + pp.Name, Value = DBNull.Value }; // left out -> NULL
                    mp.Direction = pp.Direction;
                    my.Parameters.Add(mp);
                    if (src != null && src.Direction != ParameterDirection.Input && pp.Direction != ParameterDirection.Input)
                        binds.Add(new KeyValuePair<SqlParameter, MySqlParameter>(src, mp));
                }
            }
            else
            {
                my.CommandType = CommandType.Text;
                my.CommandText = TranslateText(CommandText);
                // In text mode every non-ReturnValue parameter is sent as a value, and none is
                // added to the copy-back list. An Output or InputOutput parameter of a text batch
                // therefore keeps its value, while SqlClient would fill it in.
                foreach (var p in items)
                    if (p.Direction != ParameterDirection.ReturnValue)
                        my.Parameters.Add(p.ToMySql("@" + p.BareName));
            }

            var returnParams = items.Where(p => p.Direction == ParameterDirection.ReturnValue && !binds.Any(b => b.Key == p)).ToList();
            copyBack = () =>
            {
                foreach (var b in binds) b.Key.SetOutValue(b.Key.Direction == ParameterDirection.ReturnValue && (b.Value.Value == null || b.Value.Value == DBNull.Value) ? 0 : b.Value.Value); // a NULL RETURN_VALUE is 0, as in SQL Server
                foreach (var p in returnParams) p.Value = 0; // a procedure without RETURN_VALUE returns 0, as in SQL Server
            };
            return my;
        }

        List<ProcParam> ProcedureParameters(string name)
        {
            string key = _connection.Inner.Database + "." + name;
            List<ProcParam> list;
            if (ProcCache.TryGetValue(key, out list)) return list;
            using (var derive = new MySqlCommand(name, _connection.Inner) { CommandType = CommandType.StoredProcedure })
            {
                if (_transaction != null) derive.Transaction = _transaction.Inner;
                MySqlCommandBuilder.DeriveParameters(derive);
                list = derive.Parameters.Cast<MySqlParameter>()
                    .Where(p => p.Direction != ParameterDirection.ReturnValue)
                    .Select(p => new ProcParam { Name = p.ParameterName.TrimStart('@'), Direction = p.Direction })
                    .ToList();
            }
            ProcCache[key] = list;
            return list;
        }

        // "[dbo].[Name]", "dbo.Name", "[Name]" -> "Name"
        internal static string ProcedureName(string text)
        {
            string s = (text ?? "").Trim().Replace("[", "").Replace("]", "").Replace("`", "");
            if (s.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) s = s.Substring(4);
            return s;
        }

        static readonly Regex Brackets = new Regex(@"\[([^\]]*)\]");
        static readonly Regex Dbo = new Regex(@"(?<![\w$`.])`?dbo`?\.", RegexOptions.IgnoreCase);

        static readonly Regex Top = new Regex(@"^\s*SELECT\s+TOP\s+(\d+)\s", RegexOptions.IgnoreCase);

        // in text outside '...' literals: [x] -> `x`, dbo. dropped; "SELECT TOP n ..." -> "SELECT ... LIMIT n"
        internal static string TranslateText(string text)
        {
            // SQL Server sends the text unchanged, but this stub rewrites it. For example, "SELECT
            // TOP 5 [Name] FROM dbo.[Users] WHERE x = 'a[b]'" becomes "SELECT `Name` FROM `Users`
            // WHERE x = 'a[b]' LIMIT 5". The quoted literal is left alone, and any other T-SQL
            // passes through untouched.
            Match top = Top.Match(text);
            if (top.Success)
                return TranslateText("SELECT " + text.Substring(top.Length)) + " LIMIT " + top.Groups[1].Value;
            var sb = new StringBuilder();
            int i = 0;
            while (i < text.Length)
            {
                int q = text.IndexOf('\'', i);
                string code = q < 0 ? text.Substring(i) : text.Substring(i, q - i);
                sb.Append(Dbo.Replace(Brackets.Replace(code, "`$1`"), ""));
                if (q < 0) break;
                int end = text.IndexOf('\'', q + 1);
                if (end < 0) { sb.Append(text.Substring(q)); break; }
                sb.Append(text, q, end - q + 1); // '' inside a literal reads as two literals, which is the same text
                i = end + 1;
            }
            return sb.ToString();
        }
    }
}
