// Stand-in for System.Data.SqlClient.SqlParameter: hands on to MySqlConnector (MariaDB).
using System.Data;
using System.Data.Common;
using MySqlConnector;
using Newtonsoft.Json;

namespace System.Data.SqlClient
{
    public sealed class SqlParameter : DbParameter
    {
        SqlDbType? _sqlDbType;
        string _name = "";
        string _sourceColumn = "";

        public SqlParameter() { }

        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public SqlParameter(string parameterName, SqlDbType dbType)
        {
            ParameterName = parameterName;
            SqlDbType = dbType;
        }

        public SqlParameter(string parameterName, SqlDbType dbType, int size) : this(parameterName, dbType)
        {
            Size = size;
        }

        public SqlDbType SqlDbType
        {
            get
            {
                // Inference from the value covers fewer types than SqlClient. A double, float,
                // short, byte or byte[] gives NVarChar here, whereas SqlClient infers Float, Real,
                // SmallInt, TinyInt and VarBinary.
                if (_sqlDbType.HasValue) return _sqlDbType.Value;
                var v = Value;
                if (v is DataTable) return SqlDbType.Structured;
                if (v is int) return SqlDbType.Int;
                if (v is long) return SqlDbType.BigInt;
                if (v is bool) return SqlDbType.Bit;
                if (v is decimal) return SqlDbType.Decimal;
                if (v is DateTime) return SqlDbType.DateTime;
                if (v is Guid) return SqlDbType.UniqueIdentifier;
                return SqlDbType.NVarChar;
            }
            set { _sqlDbType = value; }
        }

        internal bool HasSqlDbType { get { return _sqlDbType.HasValue; } }

        public override DbType DbType
        {
            get
            {
                // The getter maps Money to DbType.Decimal, where SqlClient gives DbType.Currency.
                // The setter turns every DbType it does not list into NVarChar, so setting
                // DbType.Double gives NVarChar here instead of Float.
                switch (SqlDbType)
                {
                    case SqlDbType.Int: return DbType.Int32;
                    case SqlDbType.BigInt: return DbType.Int64;
                    case SqlDbType.Bit: return DbType.Boolean;
                    case SqlDbType.Decimal: case SqlDbType.Money: return DbType.Decimal;
                    case SqlDbType.DateTime: return DbType.DateTime;
                    case SqlDbType.UniqueIdentifier: return DbType.Guid;
                    case SqlDbType.Structured: return DbType.Object;
                    default: return DbType.String;
                }
            }
            set
            {
                switch (value)
                {
                    case DbType.Int32: SqlDbType = SqlDbType.Int; break;
                    case DbType.Int64: SqlDbType = SqlDbType.BigInt; break;
                    case DbType.Boolean: SqlDbType = SqlDbType.Bit; break;
                    case DbType.Decimal: SqlDbType = SqlDbType.Decimal; break;
                    case DbType.DateTime: SqlDbType = SqlDbType.DateTime; break;
                    case DbType.Guid: SqlDbType = SqlDbType.UniqueIdentifier; break;
                    default: SqlDbType = SqlDbType.NVarChar; break;
                }
            }
        }

        public override void ResetDbType() { _sqlDbType = null; }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get { return _name; } set { _name = value ?? ""; } }
        public override int Size { get; set; }
        public override string SourceColumn { get { return _sourceColumn; } set { _sourceColumn = value ?? ""; } }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get; set; }

        // the name without '@', as MariaDB procedures name their parameters
        internal string BareName { get { return _name.TrimStart('@'); } }

        // the value as MySqlConnector gets it: null -> NULL, a DataTable (Structured) -> JSON text
        internal MySqlParameter ToMySql(string name)
        {
            // A Structured value is sent as JSON text rather than as a table-valued parameter.
            // Size is not passed on to the MySqlParameter.
            var p = new MySqlParameter { ParameterName = name };
            object v = Value;
            if (v == null || v == DBNull.Value)
                p.Value = DBNull.Value;
            else if (v is DataTable || SqlDbType == SqlDbType.Structured)
                p.Value = ToJson(v);
            else
                p.Value = v;

            if (_sqlDbType.HasValue && _sqlDbType.Value != SqlDbType.Structured)
            {
                var t = MapType(_sqlDbType.Value);
                if (t.HasValue) p.MySqlDbType = t.Value;
            }
            return p;
        }

        // the value handed back from an OUT parameter, integers as Int32 (BigInt stays Int64 when asked for)
        internal void SetOutValue(object v)
        {
            if (v == null) v = DBNull.Value;
            if (v != DBNull.Value && _sqlDbType == SqlDbType.BigInt && !(v is bool))
                v = Convert.ToInt64(v);
            else
                v = SqlDataReader.NormalizeValue(v);
            Value = v;
        }

        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            DateFormatString = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.FFFFFF",
            DateTimeZoneHandling = DateTimeZoneHandling.Unspecified,
        };

        static string ToJson(object v)
        {
            if (v is string) return (string)v;
            return JsonConvert.SerializeObject(v, Formatting.None, JsonSettings);
        }

        static MySqlDbType? MapType(SqlDbType t)
        {
            switch (t)
            {
                case SqlDbType.Int: return MySqlDbType.Int32;
                case SqlDbType.BigInt: return MySqlDbType.Int64;
                case SqlDbType.SmallInt: return MySqlDbType.Int16;
                case SqlDbType.TinyInt: return MySqlDbType.UByte;
                case SqlDbType.Bit: return MySqlDbType.Bool;
                case SqlDbType.Decimal:
                case SqlDbType.Money:
                case SqlDbType.SmallMoney: return MySqlDbType.Decimal;
                case SqlDbType.Float: return MySqlDbType.Double;
                case SqlDbType.Real: return MySqlDbType.Float;
                case SqlDbType.Date: return MySqlDbType.Date;
                case SqlDbType.DateTime:
                case SqlDbType.DateTime2:
                case SqlDbType.SmallDateTime: return MySqlDbType.DateTime;
                case SqlDbType.UniqueIdentifier: return MySqlDbType.Guid;
                case SqlDbType.NVarChar:
                case SqlDbType.VarChar:
                case SqlDbType.NChar:
                case SqlDbType.Char:
                case SqlDbType.NText:
                case SqlDbType.Text: return MySqlDbType.VarChar;
                case SqlDbType.VarBinary:
                case SqlDbType.Binary:
                case SqlDbType.Image: return MySqlDbType.Blob;
                default: return null;
            }
        }
    }
}
