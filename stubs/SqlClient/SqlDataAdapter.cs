// Stand-in for System.Data.SqlClient.SqlDataAdapter: hands on to MySqlConnector (MariaDB) through SqlCommand/SqlDataReader.
using System.Data;
using System.Data.Common;

namespace System.Data.SqlClient
{
    // Fill and TableMappings come from DbDataAdapter; the rows are read through SqlDataReader, so integers are Int32
    public sealed class SqlDataAdapter : DbDataAdapter
    {
        public SqlDataAdapter() { }
        public SqlDataAdapter(SqlCommand selectCommand) { SelectCommand = selectCommand; }

        public new SqlCommand SelectCommand
        {
            get { return (SqlCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }
    }
}
