// Stand-in for System.Data.OleDb with the Microsoft.ACE.OLEDB.12.0 Excel provider (Windows only): "SELECT cols|* FROM [Sheet$]" read from the workbook with ExcelDataReader.
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace System.Data.OleDb
{
    /// <summary>A connection to one Excel workbook: "Provider=...;Data Source=file;Extended Properties='Excel 12.0;HDR=YES;IMEX=1;'".</summary>
    public class OleDbConnection : IDisposable
    {
        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }
        public ConnectionState State { get; private set; } = ConnectionState.Closed;

        internal string FilePath { get; private set; }
        /// <summary>HDR: the first row of a sheet names its columns (the provider's default).</summary>
        internal bool FirstRowIsHeader { get; private set; } = true;

        /// <summary>
        /// Only the Data Source and the HDR setting of Extended Properties are read here. Provider
        /// is ignored, and so is IMEX. The real class loads the named OLE DB provider, and with
        /// IMEX=1 that provider reads mixed-type columns as text. Here the column types come from
        /// ExcelSheetReader.ToTable.
        /// </summary>
        public void Open()
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString ?? string.Empty };
            if (!builder.TryGetValue("Data Source", out var source) || string.IsNullOrWhiteSpace(Convert.ToString(source)))
                throw new InvalidOperationException("The connection string names no Data Source (the workbook file).");
            string path = Convert.ToString(source).Trim();
            if (!File.Exists(path))
                throw new FileNotFoundException("The workbook '" + path + "' could not be found.", path);

            FirstRowIsHeader = true;
            if (builder.TryGetValue("Extended Properties", out var extended))
            {
                var m = Regex.Match(Convert.ToString(extended), @"HDR\s*=\s*(\w+)", RegexOptions.IgnoreCase);
                if (m.Success) FirstRowIsHeader = !m.Groups[1].Value.Equals("NO", StringComparison.OrdinalIgnoreCase);
            }
            FilePath = path;
            State = ConnectionState.Open;
        }

        public void Close()
        {
            State = ConnectionState.Closed;
        }

        public void Dispose()
        {
            Close();
        }
    }

    /// <summary>A query on one sheet: SELECT * or SELECT [col], [col] FROM [Sheet$].</summary>
    public class OleDbCommand : IDisposable
    {
        /// <summary>
        /// Only a plain SELECT of a whole sheet matches. WHERE, ORDER BY, cell ranges such as
        /// [Sheet1$A1:C10] and named ranges without a trailing $ all end in NotSupportedException,
        /// whereas the ACE provider runs them.
        /// </summary>
        private static readonly Regex Select = new Regex(
            @"^\s*SELECT\s+(?<cols>.+?)\s+FROM\s+(\[(?<sheet>[^\]]+)\]|`(?<sheet>[^`]+)`|(?<sheet>\S+?))\s*;?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public OleDbCommand()
        {
        }

        public OleDbCommand(string cmdText)
        {
            CommandText = cmdText;
        }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public OleDbConnection Connection { get; set; }

        public void Dispose()
        {
        }

        /// <summary>Runs the query: the selected columns of the sheet's rows.</summary>
        internal DataTable ExecuteTable()
        {
            if (Connection == null || Connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The command needs an open connection.");
            var m = Select.Match(CommandText ?? string.Empty);
            if (!m.Success)
                throw new NotSupportedException("Only SELECT <columns> FROM [Sheet$] is supported: " + CommandText);

            string sheet = m.Groups["sheet"].Value.Trim().Trim('\'');
            int dollar = sheet.LastIndexOf('$');
            if (dollar < 0 || dollar != sheet.Length - 1)
                throw new NotSupportedException("Only whole sheets ([Name$]) can be read: " + sheet);
            sheet = sheet.Substring(0, dollar);

            DataTable table = ReadSheet(Connection.FilePath, sheet, Connection.FirstRowIsHeader);

            string cols = m.Groups["cols"].Value.Trim();
            if (cols == "*") return table;

            var wanted = cols.Split(',').Select(c => c.Trim().Trim('[', ']', '`').Trim()).ToList();
            var result = new DataTable(table.TableName);
            foreach (var name in wanted)
            {
                if (!table.Columns.Contains(name))
                    throw new InvalidOperationException("No value given for one or more required parameters: column '" + name + "' is not in sheet '" + sheet + "'.");
                var source = table.Columns[name];
                result.Columns.Add(source.ColumnName, source.DataType);
            }
            foreach (DataRow row in table.Rows)
                result.Rows.Add(wanted.Select(name => row[name]).ToArray());
            return result;
        }

        private static DataTable ReadSheet(string path, string sheet, bool firstRowIsHeader)
        {
            using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    if (!string.Equals(reader.Name, sheet, StringComparison.OrdinalIgnoreCase)) continue;

                    var rows = ExcelSheetReader.ReadRows(reader);
                    int width = rows.Count == 0 ? 0 : rows[0].Length;
                    var names = new List<string>();
                    for (int c = 0; c < width; c++)
                    {
                        string name = firstRowIsHeader && rows[0][c] != null
                            ? Convert.ToString(rows[0][c], CultureInfo.InvariantCulture).Trim()
                            : string.Empty;
                        if (name.Length == 0 || names.Contains(name, StringComparer.OrdinalIgnoreCase))
                            name = "F" + (c + 1);
                        names.Add(name);
                    }
                    if (firstRowIsHeader && rows.Count > 0) rows.RemoveAt(0);
                    return ExcelSheetReader.ToTable(reader.Name, rows, names, true);
                } while (reader.NextResult());
            }
            throw new InvalidOperationException("'" + sheet + "$' is not a valid name: the workbook has no such sheet.");
        }
    }

    /// <summary>Fills a DataSet with a command's rows, into the table "Table" as data adapters do.</summary>
    public class OleDbDataAdapter : DataAdapter
    {
        public OleDbDataAdapter()
        {
        }

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public OleDbCommand SelectCommand { get; set; }

        public override int Fill(DataSet dataSet)
        {
            if (dataSet == null) throw new ArgumentNullException(nameof(dataSet));
            if (SelectCommand == null) throw new InvalidOperationException("The SelectCommand property has not been initialized.");
            using (var reader = SelectCommand.ExecuteTable().CreateDataReader())
                return Fill(dataSet, "Table", reader, 0, 0);
        }
    }
}
