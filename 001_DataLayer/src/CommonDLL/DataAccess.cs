/*
 * Runs SQL Server stored procedures against a connection string given at construction. FetchData
 * fills a DataSet with every result set, and FetchScalar returns the first column of the first row
 * as T. Each call opens its own connection and hands it to the inherited CloseConnection in a
 * finally block. Exceptions are thrown on to the caller after that.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DataLayer;

namespace CommonDLL
{
    public class DataAccess : BaseClass
    {
        private readonly string connectionString = null;

        public DataAccess(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DataSet FetchData(string storedProcedureName, List<SqlParameter> parameters)
        {
            DataSet ds = new DataSet();
            SqlConnection cn = new SqlConnection(connectionString);
            try
            {
                cn.Open();
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = storedProcedureName;
                // The caller's SqlParameter objects are added as they are. ADO.NET refuses to add
                // an instance that another command's collection still holds, so fresh ones are
                // needed for each call.
                foreach (SqlParameter parameter in parameters)
                {
                    cmd.Parameters.Add(parameter);
                }
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cn);
            }
            return ds;
        }

        public T FetchScalar<T, TValue>(string storedProcedureName, Dictionary<string, TValue> parameters)
        {
            T value = default(T);
            SqlConnection cn = new SqlConnection(connectionString);
            try
            {
                cn.Open();
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = storedProcedureName;
                foreach (KeyValuePair<string, TValue> parameter in parameters)
                {
                    // Each dictionary key becomes the parameter name and its value the parameter
                    // value, with the SQL type inferred from that value.
                    cmd.Parameters.Add(new SqlParameter(parameter.Key, parameter.Value));
                }
                object obj = cmd.ExecuteScalar();
                if (obj != null && obj != DBNull.Value)
                {
                    // A cast from object is an unboxing, so T must be the exact type returned: an
                    // int result read as long throws InvalidCastException. A null or DBNull result
                    // leaves default(T).
                    value = (T)obj;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cn);
            }
            return value;
        }
    }
}
