// Stand-in for System.Data.SqlClient.SqlDataReader: hands on to MySqlConnector (MariaDB).
using System.Collections;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace System.Data.SqlClient
{
    public sealed class SqlDataReader : DbDataReader
    {
        readonly MySqlDataReader _inner;
        readonly MySqlCommand _command;
        readonly Action _copyBack;
        bool _closed;

        internal SqlDataReader(MySqlDataReader inner, MySqlCommand command, Action copyBack)
        {
            _inner = inner;
            _command = command;
            _copyBack = copyBack;
        }

        // integers come back as Int32, as SQL Server's INT would (MariaDB makes COUNT(*) and arithmetic BIGINT);
        // TINYINT(1) stays bool
        internal static object NormalizeValue(object v)
        {
            // SqlClient returns each column's own type: long for BIGINT, short for SMALLINT and
            // byte for TINYINT. This stub narrows all of these to Int32. A value outside Int32
            // range throws OverflowException, so a BIGINT of 3000000000 fails here where SqlClient
            // would return it.
            if (v is long || v is ulong || v is uint || v is short || v is ushort || v is sbyte || v is byte)
                return Convert.ToInt32(v);
            return v;
        }

        object Normalize(int ordinal, object v)
        {
            try { return NormalizeValue(v); }
            catch (OverflowException) { throw new OverflowException("column " + _inner.GetName(ordinal) + ": " + v + " does not fit Int32 (the SqlClient stand-in hands integers back as Int32)"); }
        }

        internal static Type NormalizeType(Type t)
        {
            if (t == typeof(long) || t == typeof(ulong) || t == typeof(uint) || t == typeof(short)
                || t == typeof(ushort) || t == typeof(sbyte) || t == typeof(byte))
                return typeof(int);
            return t;
        }

        public override void Close()
        {
            if (_closed) return;
            _closed = true;
            _inner.Dispose();   // reads what is left, OUT values included
            _copyBack();
            _command.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }

        public override bool Read() { return _inner.Read(); }
        public override bool NextResult() { return _inner.NextResult(); }
        public override bool HasRows { get { return _inner.HasRows; } }
        public override bool IsClosed { get { return _closed; } }
        public override int Depth { get { return 0; } }
        public override int RecordsAffected { get { return _inner.RecordsAffected; } }
        public override int FieldCount { get { return _inner.FieldCount; } }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override string GetName(int ordinal) { return _inner.GetName(ordinal); }
        public override int GetOrdinal(string name) { return _inner.GetOrdinal(name); }
        public override string GetDataTypeName(int ordinal) { return _inner.GetDataTypeName(ordinal); }
        /// <summary>
        /// Reported field types are narrowed the same way, so GetFieldType and the DataType column
        /// of GetSchemaTable give int where SqlClient gives long, short or byte.
        /// </summary>
        public override Type GetFieldType(int ordinal) { return NormalizeType(_inner.GetFieldType(ordinal)); }
        public override object GetValue(int ordinal) { return Normalize(ordinal, _inner.GetValue(ordinal)); }

        public override int GetValues(object[] values)
        {
            int n = _inner.GetValues(values);
            for (int i = 0; i < n; i++) values[i] = Normalize(i, values[i]);
            return n;
        }

        public override bool IsDBNull(int ordinal) { return _inner.IsDBNull(ordinal); }
        public override bool GetBoolean(int ordinal) { return _inner.GetBoolean(ordinal); }
        public override byte GetByte(int ordinal) { return _inner.GetByte(ordinal); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return _inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override char GetChar(int ordinal) { return _inner.GetChar(ordinal); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return _inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override DateTime GetDateTime(int ordinal) { return _inner.GetDateTime(ordinal); }
        public override decimal GetDecimal(int ordinal) { return _inner.GetDecimal(ordinal); }
        public override double GetDouble(int ordinal) { return _inner.GetDouble(ordinal); }
        public override float GetFloat(int ordinal) { return _inner.GetFloat(ordinal); }
        public override Guid GetGuid(int ordinal) { return _inner.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return _inner.GetInt16(ordinal); }
        public override int GetInt32(int ordinal) { return _inner.GetInt32(ordinal); }
        public override long GetInt64(int ordinal) { return _inner.GetInt64(ordinal); }
        public override string GetString(int ordinal) { return _inner.GetString(ordinal); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        public override DataTable GetSchemaTable()
        {
            var table = _inner.GetSchemaTable();
            if (table != null && table.Columns.Contains("DataType"))
                foreach (DataRow row in table.Rows)
                    if (row["DataType"] is Type)
                        row["DataType"] = NormalizeType((Type)row["DataType"]);
            return table;
        }
    }
}
