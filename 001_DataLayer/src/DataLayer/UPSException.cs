/*
 * Stores records of failed UPS rate or shipping calls and looks up state or province codes, each
 * through its own stored procedure. Both methods open a connection per call, rethrow database
 * errors, and close the connection in finally.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
  public  class UPSException : BaseClass
    {
        /// <summary>
        /// The returned number is the affected-row count from ExecuteNonQuery, not the ID of the
        /// inserted row. It is -1 if the procedure runs with SET NOCOUNT ON.
        /// </summary>
        public int? InsertUPSException( string UpsRateORShipping, string OrderRequest, string UPSAPIRequest, string UPSAPIResponse, string ExceptionMessage)
        {
            int? id = null;
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[InsertUPSException]";
              
                cmd.Parameters.Add(new SqlParameter("UpsRateORShipping", UpsRateORShipping));
                cmd.Parameters.Add(new SqlParameter("OrderRequest", OrderRequest));
                cmd.Parameters.Add(new SqlParameter("UPSAPIRequest", UPSAPIRequest));
                cmd.Parameters.Add(new SqlParameter("UPSAPIResponse", UPSAPIResponse));
                cmd.Parameters.Add(new SqlParameter("ExceptionMessage", ExceptionMessage));

                id = cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return id;
        }

        /// <summary>
        /// Returns the first column of the first row as text. When no row comes back, ExecuteScalar
        /// gives null and the result is "".
        /// </summary>
        public string GetStateProvinceCode(string StateName, string CountryCode)
        {
            string value = string.Empty;
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetStateProvinceCode]";

                cmd.Parameters.Add(new SqlParameter("StateName", StateName));
                cmd.Parameters.Add(new SqlParameter("CountryCode", CountryCode));

                 object obj = cmd.ExecuteScalar();
                // A database NULL arrives as DBNull rather than null, and its ToString is also "".
                // Both cases therefore give the caller an empty string.
                if (obj != null)
                {
                    value = obj.ToString();
                }
                else
                {
                    value = "";
                }

            }
            catch (Exception ex)
            {
                value = ex.Message;
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return value;
        }
    }
}
