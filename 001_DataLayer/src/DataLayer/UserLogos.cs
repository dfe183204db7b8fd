/*
 * Lists, adds and deletes logo files recorded for a user, and each method closes its own
 * connection from the inherited OpenConnection in a finally block. Listing runs a parameterised
 * text query and maps each reader row through FetchReader. Creation sends all logos in one call as
 * a table-valued parameter and reports whether the procedure's output count is above zero.
 * Deletion turns the procedure's return value into a flag.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
    public class UserLogos: BaseClass
    {
        public UserLogos() { }

        public List<UserLogo> getUserLogos(int userID)
        {
            List<UserLogo> userLogos = new List<UserLogo>();
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Newest uploads come first because of the descending UploadDate order.
                cmd.CommandText = "SELECT * FROM [dbo].[UserLogos] WHERE UserID = @UserID ORDER BY UploadDate DESC";
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    userLogos.Add(FetchReader(reader));
                }

                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return userLogos;
        }

        /// <summary>
        /// Maps the reader's current row, so it must be called only after Read has returned true.
        /// </summary>
        public UserLogo FetchReader(SqlDataReader reader)
        {
            // When the stored name is longer than 37 characters, FileName keeps only what follows
            // the first 37, e.g. a 45-character name shows its last 8. FullFileName keeps the
            // whole stored name, and FileURL joins the FilesURL40 setting, /UserLogos/ and that
            // whole name.
            return new UserLogo { LogoID = (int?)reader["LogoID"], UserID = (int?)reader["UserID"], FileName = reader["FileName"].ToString().Length > 37 ? reader["FileName"].ToString().Substring(37) : reader["FileName"].ToString(), FullFileName = reader["FileName"].ToString(), FileURL = ConfigurationManager.AppSettings["FilesURL40"] + "/UserLogos/" + (string)reader["FileName"], UploadDate = (DateTime?)reader["UploadDate"] };
        }

        public bool createUserLogos(List<UserLogo> userLogos)
        {
            int numberOfLogosCreated = 0;
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateUserLogos]";

                DataTable dataTable = new DataTable("UserLogos");

                // Add the columns as seen in the Stored Procedure
                dataTable.Columns.Add("UserID");
                dataTable.Columns.Add("FileName");

                // Fill in some data
                foreach (UserLogo userLogo in userLogos)
                {
                    // Values are added by position, so their order must match the UserID, FileName
                    // column order above.
                    dataTable.Rows.Add(userLogo.UserID, userLogo.FileName);
                }

                SqlParameter parameter = cmd.Parameters.AddWithValue("UserLogosTableParameter", dataTable);
                // Structured marks the DataTable as a table-valued parameter, so all rows reach
                // the procedure in a single call.
                parameter.SqlDbType = SqlDbType.Structured;

                SqlParameter numberOfLogosCreatedParam = cmd.Parameters.Add(new SqlParameter("NumberOfLogosCreated", SqlDbType.Int));
                numberOfLogosCreatedParam.Direction = ParameterDirection.Output;

                cmd.ExecuteNonQuery();

                // A DBNull count is treated as 0, which makes the method return false.
                numberOfLogosCreated = Convert.IsDBNull(numberOfLogosCreatedParam.Value) ? 0 : (int)numberOfLogosCreatedParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return numberOfLogosCreated > 0 ? true : false;
        }

        public bool deleteUserLogo(int logoID)
        {
            int returnCode = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteUserLogo]";

                cmd.Parameters.Add(new SqlParameter("LogoID", logoID));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                try
                {
                    cmd.ExecuteNonQuery();
                    // If running the procedure or reading its return value fails, the catch below
                    // sets the code to 0. A failed delete then returns false instead of throwing.
                    returnCode = (int)returnValue.Value;
                }
                catch
                {
                    returnCode = 0;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // True only when the procedure returned exactly 1.
            return returnCode == 1 ? true : false;
        }
    }
}
