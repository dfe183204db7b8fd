/*
 * Stores and checks one-time email codes and reads contact and customer-name data, with each
 * method calling one stored procedure. Each method gets a connection from the base class, builds a
 * stored-procedure command with named parameters, runs it, and passes the connection to
 * CloseConnection in a finally block, so nothing is kept open between calls. The code is meant to
 * be stored by an Update method and then checked by the matching Validate method. The account pair
 * keys on a numeric user id, and the sign-up pair keys on a user name. Exceptions are rethrown to
 * the caller after the connection has been handed back.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace DataLayer
{
    public class ContactValidation : BaseClass
    {
        /// <summary>
        /// Saves a code for an email tied to an existing user id through AddEmailOTP. It reports
        /// success only if the procedure reports at least one affected row.
        /// </summary>
        public bool UpdateEmailOTP(string Email, int OTP, int UserId)
        {
            bool IsSuccess = false;
            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[AddEmailOTP]";
                command.Parameters.Add(new SqlParameter("Email", Email));
                command.Parameters.Add(new SqlParameter("OTP", OTP));
                command.Parameters.Add(new SqlParameter("UserId", UserId));
                // ExecuteNonQuery returns the affected row count, so 1 gives true and 0 gives
                // false. It returns -1 when the procedure turns off row counts, and that also
                // reads as false.
                IsSuccess = command.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // This runs on success and on the rethrow path alike, so the connection is closed
                // even when the procedure fails.
                CloseConnection(connection);
            }
            return IsSuccess;
        }
        /// <summary>
        /// This is the sign-up form of UpdateEmailOTP. It keys the code on a user name instead of a
        /// user id and calls AddSignUpEmailOTP.
        /// </summary>
        public bool UpdateSignUpEmailOTP(string Email, int OTP, string UserName)
        {
            bool IsSuccess = false;
            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[AddSignUpEmailOTP]";
                command.Parameters.Add(new SqlParameter("Email", Email));
                command.Parameters.Add(new SqlParameter("OTP", OTP));
                command.Parameters.Add(new SqlParameter("UserName", UserName));
                IsSuccess = command.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }
            return IsSuccess;
        }
        /// <summary>
        /// Returns true when ValidateEmailOTP yields a first column greater than zero. The expected
        /// pairing is a code saved earlier by UpdateEmailOTP for the same email and user id.
        /// </summary>
        public bool ValidateEmailOTP(string Email, int OTP, int UserId)
        {
            bool IsExists = false;
            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[ValidateEmailOTP]";
                command.Parameters.Add(new SqlParameter("Email", Email));
                command.Parameters.Add(new SqlParameter("OTP", OTP));
                command.Parameters.Add(new SqlParameter("UserId", UserId));
                // ExecuteScalar returns null when the procedure produces no rows, and ?? 0 turns
                // that case into false. For example, a scalar of 1 gives Result 1 and true, while
                // no row gives 0 and false.
                int Result = Convert.ToInt16(command.ExecuteScalar() ?? 0);
                IsExists = Result > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }
            return IsExists;
        }
        /// <summary>
        /// This is the sign-up counterpart of ValidateEmailOTP. It checks against codes stored by
        /// UpdateSignUpEmailOTP under the same user name.
        /// </summary>
        public bool ValidateSignUpEmailOTP(string Email, int OTP, string UserName)
        {
            bool IsExists = false;
            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[ValidateSignUpEmailOTP]";
                command.Parameters.Add(new SqlParameter("Email", Email));
                command.Parameters.Add(new SqlParameter("OTP", OTP));
                command.Parameters.Add(new SqlParameter("UserName", UserName));
                int Result = Convert.ToInt16(command.ExecuteScalar() ?? 0);
                IsExists = Result > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }
            return IsExists;
        }
        /// <summary>
        /// Returns every row and column that GetContact produces for the user name. If nothing
        /// matches, the result is an empty DataTable, not null.
        /// </summary>
        public DataTable GetContactDetails(string UserName)
        {
            SqlConnection connection = OpenConnection();
            DataTable dataTable = new DataTable();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetContact]";
                command.Parameters.Add(new SqlParameter("UserName", UserName));
                using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                {
                    // Fill runs the command and loads its result set into the table.
                    adapter.Fill(dataTable);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }
            return dataTable;
        }
        /// <summary>
        /// Asynchronously reads a single name value for the user id. The connection is still opened
        /// synchronously before the first await.
        /// </summary>
        public async Task<string> GetCustomerName(int? UserId)
        {
            string Result = string.Empty;
            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetCustomerName]";
                command.Parameters.Add(new SqlParameter("UserId", UserId));
                object ResultObj = await command.ExecuteScalarAsync();
                // Both null (no rows) and DBNull (a SQL NULL) become an empty string, so callers
                // never receive null.
                Result = ResultObj?.ToString() ?? string.Empty;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }
            return Result;
        }
        /// <summary>
        /// Works the same way as GetCustomerName, but looks the name up by user name through a
        /// separate procedure.
        /// </summary>
        public async Task<string> GetCustomerNameByUserName(string UserName)
        {
            string Result = string.Empty;
            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetCustomerNameByUserName]";
                command.Parameters.Add(new SqlParameter("UserName", UserName));
                object ResultObj = await command.ExecuteScalarAsync();
                Result = ResultObj?.ToString() ?? string.Empty;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }
            return Result;
        }
    }
}
