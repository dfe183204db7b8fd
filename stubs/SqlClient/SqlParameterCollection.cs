// Stand-in for System.Data.SqlClient.SqlParameterCollection: hands on to MySqlConnector (MariaDB).
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace System.Data.SqlClient
{
    public sealed class SqlParameterCollection : DbParameterCollection
    {
        readonly List<SqlParameter> _items = new List<SqlParameter>();

        internal SqlParameterCollection() { }

        internal List<SqlParameter> Items { get { return _items; } }

        /// <summary>
        /// A null parameter is added here, unlike SqlClient, which throws ArgumentNullException,
        /// and a parameter already held by another collection is not refused.
        /// </summary>
        public SqlParameter Add(SqlParameter value) { _items.Add(value); return value; }
        public SqlParameter Add(string parameterName, SqlDbType sqlDbType) { return Add(new SqlParameter(parameterName, sqlDbType)); }
        public SqlParameter Add(string parameterName, SqlDbType sqlDbType, int size) { return Add(new SqlParameter(parameterName, sqlDbType, size)); }
        public SqlParameter AddWithValue(string parameterName, object value) { return Add(new SqlParameter(parameterName, value)); }

        public new SqlParameter this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        public new SqlParameter this[string parameterName]
        {
            get
            {
                int i = IndexOf(parameterName);
                if (i < 0) throw new IndexOutOfRangeException("An SqlParameter with ParameterName '" + parameterName + "' is not contained by this SqlParameterCollection.");
                return _items[i];
            }
            // An unknown name fails here with the list's ArgumentOutOfRangeException, unlike
            // SqlClient, which throws IndexOutOfRangeException; the same holds for RemoveAt and
            // SetParameter by name.
            set { _items[IndexOf(parameterName)] = value; }
        }

        // names match with or without '@', case-insensitively
        internal static bool SameName(string a, string b)
        {
            return string.Equals((a ?? "").TrimStart('@'), (b ?? "").TrimStart('@'), StringComparison.OrdinalIgnoreCase);
        }

        public override int Add(object value) { _items.Add((SqlParameter)value); return _items.Count - 1; }
        public override void AddRange(Array values) { foreach (object v in values) Add(v); }
        public override void Clear() { _items.Clear(); }
        public override bool Contains(object value) { return _items.Contains(value as SqlParameter); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)_items).CopyTo(array, index); }
        public override int Count { get { return _items.Count; } }
        public override IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
        public override int IndexOf(object value) { return _items.IndexOf(value as SqlParameter); }
        public override int IndexOf(string parameterName) { return _items.FindIndex(p => SameName(p.ParameterName, parameterName)); }
        public override void Insert(int index, object value) { _items.Insert(index, (SqlParameter)value); }
        public override void Remove(object value) { _items.Remove(value as SqlParameter); }
        public override void RemoveAt(int index) { _items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { _items.RemoveAt(IndexOf(parameterName)); }
        public override object SyncRoot { get { return ((ICollection)_items).SyncRoot; } }

        protected override DbParameter GetParameter(int index) { return _items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return this[parameterName]; }
        protected override void SetParameter(int index, DbParameter value) { _items[index] = (SqlParameter)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { _items[IndexOf(parameterName)] = (SqlParameter)value; }
    }
}
