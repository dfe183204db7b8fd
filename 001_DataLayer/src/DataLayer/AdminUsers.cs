/*
 * Stores and reads admin user accounts in SQL Server and handles their passwords. Every database
 * method gets a connection from OpenConnection and releases it in a finally block through
 * CloseConnection, so a connection is closed even when the method throws. Rows are turned into
 * Enti.AdminUser objects by FetchReader, for a single reader row, or by ProcessAdminUsersDataSet,
 * for a filled DataSet. Passwords are stored as GetHash(password + per-user GUID string), with the
 * GUID in the UserGuid column. Creation, login, uniqueness checks, reset and recovery must all
 * join the strings in that same order. The static checkPassword helpers validate a candidate
 * password without touching the database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Enti = Models;


namespace DataLayer
{
    public class AdminUsers : BaseClass
    {
        /// <summary>
        /// Runs GetAdminUsers with the ID and the deleted flag, and maps only the first returned
        /// row through FetchReader. It returns null when the procedure yields no rows. Exceptions
        /// reach the caller after the finally block has closed the connection.
        /// </summary>
        public Enti.AdminUser getAdminUser(int adminUserID, bool deleted)
        {
            Enti.AdminUser adminUser = null;

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand sqlComm = cnn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[GetAdminUsers]";

                sqlComm.Parameters.Add(new SqlParameter("AdminUserID", adminUserID));
                // The flag is sent as the integer 1 or 0 rather than as a bool.
                sqlComm.Parameters.Add(new SqlParameter("Deleted", deleted == true ? 1 : 0));

                SqlDataReader reader = sqlComm.ExecuteReader();

                // Any rows after the first are ignored.
                if (reader.Read())
                {
                    adminUser = FetchReader(reader);
                }

                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }
            return adminUser;
        }

        /// <summary>
        /// Expects a table named "AdminUsers" in the DataSet. getUsersInRole gets that name through
        /// its table mapping. Without the mapping, Tables["AdminUsers"] would be null and the loop
        /// would throw. An empty table gives an empty list. The mapping must stay column-for-column
        /// in step with FetchReader.
        /// </summary>
        public List<Enti.AdminUser> ProcessAdminUsersDataSet(DataSet ds)
        {
            List<Enti.AdminUser> adminUsers = new List<Enti.AdminUser>();
            foreach (DataRow dsRow in ds.Tables["AdminUsers"].Rows)
            {
                // ToString turns a DBNull column into an empty string, but the (int) cast on
                // AdminUserID throws on DBNull. isDeleted keeps DBNull as a null bool?.
                Enti.AdminUser adminUser = new Enti.AdminUser
                {
                    AdminUserID = (int)dsRow["AdminUserID"],
                    Name = dsRow["Name"].ToString(),
                    JobPosition = dsRow["JobPosition"].ToString(),
                    EmployeeID = dsRow["EmployeeID"].ToString(),
                    PhoneNumber = dsRow["PhoneNumber"].ToString(),
                    Email = dsRow["Email"].ToString(),
                    VAT = dsRow["VAT"].ToString(),
                    StoreName = dsRow["StoreName"].ToString(),
                    Address = dsRow["Address"].ToString(),
                    City = dsRow["City"].ToString(),
                    PostalCode = dsRow["PostalCode"].ToString(),
                    Country = dsRow["Country"].ToString(),
                    ImageName = dsRow["ImageName"].ToString(),
                    isDeleted = (dsRow["isDeleted"] == DBNull.Value) ? new bool?() : (bool?)(dsRow["isDeleted"])
                };

                adminUsers.Add(adminUser);
            }
            return adminUsers;
        }

        /// <summary>
        /// Maps the reader's current row, so the caller must already have had Read() return true.
        /// Password and UserGuid are not read, so loaded users never carry the hash or salt.
        /// </summary>
        public Enti.AdminUser FetchReader(SqlDataReader reader)
        {
            Enti.AdminUser adminUser = new Enti.AdminUser
            {
                AdminUserID = (int)reader["AdminUserID"],
                Name = reader["Name"].ToString(),
                JobPosition = reader["JobPosition"].ToString(),
                EmployeeID = reader["EmployeeID"].ToString(),
                PhoneNumber = reader["PhoneNumber"].ToString(),
                Email = reader["Email"].ToString(),
                VAT = reader["VAT"].ToString(),
                StoreName = reader["StoreName"].ToString(),
                Address = reader["Address"].ToString(),
                City = reader["City"].ToString(),
                PostalCode = reader["PostalCode"].ToString(),
                Country = reader["Country"].ToString(),
                ImageName = reader["ImageName"].ToString(),
                isDeleted = (reader["isDeleted"] == DBNull.Value) ? new bool?() : (bool?)(reader["isDeleted"])
            };
            return adminUser;
        }

        /// <summary>
        /// Returns null for a null user or when isPasswordEmailPairUnique rejects the pair.
        /// Otherwise it returns the new ID reported by CreateAdminUser. The plain password in
        /// adminUser is sent only in hashed form.
        /// </summary>
        public int? createAdminUser(Enti.AdminUser adminUser)
        {
            if (adminUser == null)
                return null;

            // This check opens and closes its own connection before this method opens one. It
            // rejects only an email that already has an account with this same password. The same
            // email with a different password passes.
            if (!isPasswordEmailPairUnique(adminUser.Password, adminUser.Email))
                return null;


            
            int? returnValue = null;

            // The fresh GUID is the salt. Login later rebuilds the hash from the stored UserGuid
            // read back as a string, so the string form used here and the one read back must
            // agree.
            Guid UserGuid = Guid.NewGuid();
            string hashedPassword = GetHash(adminUser.Password + UserGuid.ToString());

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand sqlComm = cnn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[CreateAdminUser]";

                sqlComm.Parameters.Add(new SqlParameter("Password", hashedPassword));
                sqlComm.Parameters.Add(new SqlParameter("Name", adminUser.Name));
                sqlComm.Parameters.Add(new SqlParameter("JobPosition", adminUser.JobPosition));
                sqlComm.Parameters.Add(new SqlParameter("EmployeeID", adminUser.EmployeeID));
                sqlComm.Parameters.Add(new SqlParameter("PhoneNumber", adminUser.PhoneNumber));
                sqlComm.Parameters.Add(new SqlParameter("Email", adminUser.Email));
                sqlComm.Parameters.Add(new SqlParameter("VAT", adminUser.VAT));
                sqlComm.Parameters.Add(new SqlParameter("StoreName", adminUser.StoreName));
                sqlComm.Parameters.Add(new SqlParameter("Address", adminUser.Address));
                sqlComm.Parameters.Add(new SqlParameter("City", adminUser.City));
                sqlComm.Parameters.Add(new SqlParameter("PostalCode", adminUser.PostalCode));
                sqlComm.Parameters.Add(new SqlParameter("Country", adminUser.Country));
                sqlComm.Parameters.Add(new SqlParameter("ImageName", adminUser.ImageName));
                sqlComm.Parameters.Add(new SqlParameter("isDeleted", adminUser.isDeleted));
                sqlComm.Parameters.Add(new SqlParameter("UserGuid", UserGuid));

                // The procedure must assign the adminUserID output parameter for an ID to come
                // back.
                var outputIdParam = sqlComm.Parameters.Add(new SqlParameter("adminUserID", SqlDbType.Int));
                outputIdParam.Direction = ParameterDirection.Output;

                sqlComm.ExecuteNonQuery();
                // If the procedure leaves the output unset, its value is DBNull and the method
                // returns null. A value of 42 comes back as 42.
                returnValue = Convert.IsDBNull(outputIdParam.Value) ? default(int?) : (int)outputIdParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }
            return returnValue;
        }

        /// <summary>
        /// Reads every account with this email and rehashes the plain password with each row's own
        /// GUID. It compares the result with that row's stored hash. Any match makes the result
        /// false. An email with no rows yields true.
        /// </summary>
        public bool isPasswordEmailPairUnique(string nonHashedPassword, string email)
        {
            bool returnValue = true;

            SqlConnection cnn = OpenConnection();
            try
            {
                using (SqlCommand cmd = new SqlCommand("SELECT Password, UserGuid FROM [AdminUsers] WHERE Email=@email", cnn))
                {
                    cmd.Parameters.AddWithValue("@email", email);
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        string password = Convert.ToString(reader["Password"]);
                        string userGuid = Convert.ToString(reader["UserGuid"]);
                        string hashedPassword = GetHash(nonHashedPassword + userGuid);

                        if (password == hashedPassword)
                        {
                            // This is simply false, and it stays false once set. The loop still
                            // reads the remaining rows.
                            returnValue = returnValue && false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }
            return returnValue;
        }

        /// <summary>
        /// Sends the user as a one-row table-valued parameter to UpdateAdminUser. Structured
        /// parameters bind columns by position, so the column list, the object array and the
        /// database table type must stay in the same order.
        /// </summary>
        public bool updateAdminUser(Enti.AdminUser adminUser, int userID)
        {
            bool returnValue = false;

            if (adminUser == null)
                return returnValue;

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand sqlComm = cnn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[UpdateAdminUser]";

                // Object initialization
                DataTable dtAdminUsersTable = new DataTable("AdminUsers");


                // Columns Initialization
                dtAdminUsersTable.Columns.Add("AdminUserID");
                dtAdminUsersTable.Columns.Add("Name");
                dtAdminUsersTable.Columns.Add("JobPosition");
                dtAdminUsersTable.Columns.Add("EmployeeID");
                dtAdminUsersTable.Columns.Add("PhoneNumber");
                dtAdminUsersTable.Columns.Add("Email");
                dtAdminUsersTable.Columns.Add("VAT");
                dtAdminUsersTable.Columns.Add("StoreName");
                dtAdminUsersTable.Columns.Add("Address");
                dtAdminUsersTable.Columns.Add("City");
                dtAdminUsersTable.Columns.Add("PostalCode");
                dtAdminUsersTable.Columns.Add("Country");
                dtAdminUsersTable.Columns.Add("ImageName");
                dtAdminUsersTable.Columns.Add("isDeleted");
                // The extra Action column carries the literal "update" as the row's last value.
                dtAdminUsersTable.Columns.Add("Action");

                // Rows initialization
                dtAdminUsersTable.Rows.Add(new object[] {
                    adminUser.AdminUserID,
                    adminUser.Name,
                    adminUser.JobPosition,
                    adminUser.EmployeeID,
                    adminUser.PhoneNumber,
                    adminUser.Email,
                    adminUser.VAT,
                    adminUser.StoreName,
                    adminUser.Address,
                    adminUser.City,
                    adminUser.PostalCode,
                    adminUser.Country,
                    adminUser.ImageName,
                    adminUser.isDeleted,
                    "update"
                });


                SqlParameter adminUsersParam = sqlComm.Parameters.AddWithValue("AdminUserTableParameter", dtAdminUsersTable);
                adminUsersParam.SqlDbType = System.Data.SqlDbType.Structured;

                sqlComm.ExecuteNonQuery();
                // Set whenever ExecuteNonQuery does not throw. The affected-row count is not
                // checked, so an unknown AdminUserID still gives true.
                returnValue = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }
            return returnValue;
        }

        /// <summary>
        /// Updates one column from a "field=value" string. It returns false without running SQL
        /// when the pair is malformed or the field is refused. A null pair throws on its Length.
        /// </summary>
        public bool updateAdminUserField(string field_value_pair, int adminUserID)
        {
            bool returnValue = false;

            string field = "";
            string value = "";

            // Accepts accountID=1 as a valid value!!!
            if (field_value_pair.Length > 0 && field_value_pair.IndexOf("=") > 0)
            {
                // Only the first two pieces are used. "City=Paris" sets City to "Paris".
                // "Note=a=b" sets Note to "a", dropping "=b".
                string[] fieldValueArray = field_value_pair.Split("=".ToCharArray());

                field = fieldValueArray[0];
                value = fieldValueArray[1];

                SqlConnection cnn = OpenConnection();
                try
                {
                    // The key, hash and salt columns are refused case-insensitively. The regex
                    // limits the name to letters, digits and underscores, since the name is placed
                    // directly into both the column brackets and the parameter name.
                    if (field.ToString().ToLower() != "adminuserid" && field.ToString().ToLower() != "password" && field.ToString().ToLower() != "userguid"
                        && System.Text.RegularExpressions.Regex.IsMatch(field, @"^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        using (SqlCommand cmd = new SqlCommand("UPDATE [AdminUsers] SET [" + field + "] = @" + field + " WHERE AdminUserID = @adminUserId", cnn))
                        {
                            // The value is always sent as a string, and SQL Server converts it to
                            // the column's type. The ID is sent as a string too.
                            cmd.Parameters.AddWithValue("@" + field, value);
                            cmd.Parameters.AddWithValue("@adminUserId", adminUserID.ToString());
                            SqlDataReader reader = cmd.ExecuteReader();
                            // True once the command runs without throwing, even if no row had that
                            // AdminUserID.
                            returnValue = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    CloseConnection(cnn);
                }
            }


            return returnValue;
        }

        /// <summary>
        /// Treats every current Password value as plain text and replaces it with GetHash(Password
        /// + UserGuid). It must run only while the stored values are still plain text. A second run
        /// would hash the hashes, and loginAdminUser would then never match.
        /// </summary>
        public bool updatePasswords()
        {
            bool returnValue = false;

            DataSet ds = new DataSet();

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand sqlComm = cnn.CreateCommand();
                sqlComm.CommandType = CommandType.Text;
                sqlComm.CommandText = "SELECT AdminUserID, Password, UserGuid FROM [AdminUsers]";

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlComm;
                // Maps the adapter's default "Table" name so the loop below can look up
                // "AdminUsers".
                da.TableMappings.Add("Table", "AdminUsers");

                da.Fill(ds);

                foreach (DataRow dsRow in ds.Tables["AdminUsers"].Rows)
                {
                    int adminUserID = Convert.ToInt32(dsRow["AdminUserID"]);
                    string nonHashedPassword = Convert.ToString(dsRow["Password"]);
                    string userGuid = Convert.ToString(dsRow["UserGuid"]);
                    string hashedPassword = GetHash(nonHashedPassword + userGuid);

                    // The updates reuse the same connection, which is free because Fill has
                    // already finished reading.
                    SqlCommand sqlCommUpdate = cnn.CreateCommand();
                    sqlCommUpdate.CommandType = CommandType.Text;
                    sqlCommUpdate.CommandText = "UPDATE [AdminUsers] SET Password = @HashedPassword WHERE AdminUserID = @userId";
                    sqlCommUpdate.Parameters.AddWithValue("@HashedPassword", hashedPassword);
                    sqlCommUpdate.Parameters.AddWithValue("@userId", adminUserID.ToString());
                    sqlCommUpdate.ExecuteNonQuery();


                    // The result is true when at least one row was rewritten. An empty table
                    // returns false.
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }
            return returnValue;
        }

        /// <summary>
        /// Reports success only when DeleteAdminUser's RETURN value is exactly 1. A return of 0 or
        /// any other number gives false.
        /// </summary>
        public bool deleteAdminUser(int adminUserID)
            {
            int returnValue = 0;

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand sqlComm = cnn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[DeleteAdminUser]";

                sqlComm.Parameters.Add(new SqlParameter("AdminUserID", adminUserID));

                // A ReturnValue-direction parameter receives the procedure's RETURN status, not a
                // result row.
                SqlParameter rtnval = sqlComm.Parameters.Add("@ReturnVal", SqlDbType.Int);
                rtnval.Direction = ParameterDirection.ReturnValue;

                sqlComm.ExecuteNonQuery();
                returnValue = (int)rtnval.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }
            return returnValue == 1;
        }


        /// <summary>
        /// Returns the ID of the non-deleted account whose stored hash equals GetHash(password +
        /// its UserGuid), or 0 when none matches. Because 0 means failure, callers cannot tell it
        /// apart from a real ID of 0. If several rows with the email match, the last one read wins.
        /// </summary>
        public int loginAdminUser(string email, string password)
        {
            int returnValue = 0;

            SqlConnection cnn = OpenConnection();
            try
            {
                // In SQL, "isDeleted = 0" is not true for NULL, so accounts with a null isDeleted
                // cannot log in.
                using (SqlCommand cmd = new SqlCommand("SELECT AdminUserID, Password, UserGuid FROM [AdminUsers] WHERE Email=@email AND isDeleted = 0", cnn))
                {
                    cmd.Parameters.AddWithValue("@email", email);
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        int adminUserID = Convert.ToInt32(reader["AdminUserID"]);
                        string hashedPassword = Convert.ToString(reader["Password"]);
                        string userGuid = Convert.ToString(reader["UserGuid"]);
                        string checkedPassword = GetHash(password + userGuid);

                        if (hashedPassword == checkedPassword)
                        {
                            returnValue = adminUserID;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }
            return returnValue;
        }

        /// <summary>
        /// Generates a new random plain password and a new salt, and stores their hash for the
        /// email through UpdateAdminUserSetPassword. It returns the plain password so the caller
        /// can deliver it. On an exception the method throws instead of returning, so a normal
        /// return carries the new password.
        /// </summary>
        public string resetPassword(string email)
        {
            bool returnValue = false;
            string nonHashedPassword = "";
            string guidString = System.Guid.NewGuid().ToString();
            // The new password is a GUID string: 36 characters of hex digits and hyphens.
            nonHashedPassword = System.Guid.NewGuid().ToString();
            string hashedPassword = GetHash(nonHashedPassword + guidString);
            

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand sqlComm = cnn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[UpdateAdminUserSetPassword]";

                sqlComm.Parameters.Add(new SqlParameter("hashedPassword", hashedPassword));
                sqlComm.Parameters.Add(new SqlParameter("email", email));
                sqlComm.Parameters.Add(new SqlParameter("userGuid", guidString));
                
                sqlComm.ExecuteNonQuery();

                returnValue = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }
            return returnValue ? nonHashedPassword : "";
        }

        /// <summary>
        /// Checks oldPassword against the stored hash for the email, then stores the new password
        /// under a fresh salt. It returns false when the old password does not match. An unknown
        /// email leaves the stored hash empty, and a 40-character hash never equals "", so that
        /// also returns false.
        /// </summary>
        public bool recoveryPassword(string email, string password, string oldPassword)
        {
            bool returnValue = false;

            string currentDbPassword = "";
            string currentDbUserGuid = "";

            SqlConnection cnn = OpenConnection();
            try
            {
                using (SqlCommand cmd1 = new SqlCommand("SELECT AdminUserID, Password, UserGuid FROM [AdminUsers] WHERE Email=@email", cnn))
                {
                    cmd1.Parameters.AddWithValue("@email", email);
                    SqlDataReader reader1 = cmd1.ExecuteReader();
                    // With several rows for one email, the last row read is the one checked.
                    while (reader1.Read())
                    {
                        currentDbPassword = Convert.ToString(reader1["Password"]);
                        currentDbUserGuid = Convert.ToString(reader1["UserGuid"]);
                    }
                    // The reader must be closed before the second command runs on this connection.
                    // An open DataReader keeps the connection busy, and ExecuteNonQuery would
                    // otherwise throw.
                    reader1.Close();
                }

                string oldHashedPassword = GetHash(oldPassword + currentDbUserGuid);

                if (oldHashedPassword == currentDbPassword)
                {
                    Guid newUserGuid = Guid.NewGuid();
                    string hashedPassword = GetHash(password + newUserGuid.ToString());

                    SqlCommand sqlComm = cnn.CreateCommand();
                    sqlComm.CommandType = CommandType.StoredProcedure;
                    sqlComm.CommandText = "[dbo].[UpdateAdminUserSetPassword]";

                    sqlComm.Parameters.Add(new SqlParameter("hashedPassword", hashedPassword));
                    sqlComm.Parameters.Add(new SqlParameter("email", email));
                    sqlComm.Parameters.Add(new SqlParameter("userGuid", newUserGuid.ToString()));
                    // The old password is passed in its hashed form, matching what is stored.
                    sqlComm.Parameters.Add(new SqlParameter("oldPassword", oldHashedPassword));

                    sqlComm.ExecuteNonQuery();

                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }
            return returnValue;
        }


        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-1 and returns lower-case hex. Twenty bytes give 40
        /// characters. Every stored password and every comparison depends on this exact format.
        /// </summary>
        public static string GetHash(string inputString)
        {
            System.Security.Cryptography.HashAlgorithm algorithm = System.Security.Cryptography.SHA1.Create();
            byte[] hash = algorithm.ComputeHash(System.Text.Encoding.UTF8.GetBytes(inputString));
            StringBuilder sb = new StringBuilder();
            // "x2" writes two lower-case hex digits per byte. For example, byte 10 becomes "0a"
            // and byte 255 becomes "ff".
            for (int i = 0; i < hash.Length; i++) sb.Append(hash[i].ToString("x2"));
            return sb.ToString();
        }


        /// <summary>
        /// Returns "OK!" when all three rules pass. Otherwise it returns a message built from the
        /// text of each failed rule.
        /// </summary>
        public static string checkPassword(string password, string username)
        {
            string returnString = "";

            // Unanchored lookaheads: the match succeeds when there are at least six characters and
            // a digit somewhere. "abc123" passes, "abcdef" fails, and "123456" passes even without
            // letters.
            System.Text.RegularExpressions.Regex letterAndNumberRule = new System.Text.RegularExpressions.Regex(@"(?=.{6,})(?=.*[0-9])");
            bool isLetterAndNumber = false;
            isLetterAndNumber = letterAndNumberRule.IsMatch(password);
            if (isLetterAndNumber
                && (!hasConsecutiveCharacters(password))
                && (!doesContainUserName(password, username))
            )
            {
                returnString = "OK!";
            }
            else
            {
                if (!isLetterAndNumber)
                {
                    returnString = "Password must meet the following requirements:\n";
                    returnString = returnString + "- The password is at least six (6) characters long;\n\n";
                    returnString = returnString + "- The password must be consisted of:\n";
                    returnString = returnString + "\t English alphabet characters (A - Z, a-z);\n";
                    returnString = returnString + "\t Base 10 digits (0 - 9);\n";
                }

                if (hasConsecutiveCharacters(password))
                {
                    returnString = returnString + "Password can not contain three or more consecutive identical characters!\n\n";
                }

                if (doesContainUserName(password, username))
                {
                    returnString = returnString + "Password cannot contain parts of your username!\n\n";
                }
                // This closing sentence is added whenever at least one rule failed.
                returnString = returnString + "\n\n Please change your password!";
            }


            return returnString;
        }

        /// <summary>
        /// Case-insensitive check for three identical characters in a row. "xAaA1" gives true at i
        /// = 1. Strings shorter than three characters skip the loop and give false.
        /// </summary>
        public static bool hasConsecutiveCharacters(string password)
        {
            bool hasConsecutive = false;
            for (int i = 0; i < password.Length - 2; i++)
            {
                if (password.ToLower().Substring(i, 1) == password.ToLower().Substring(i + 1, 1)
                    && password.ToLower().Substring(i, 1) == password.ToLower().Substring(i + 2, 1))
                {
                    hasConsecutive = true;
                }
            }

            return hasConsecutive;
        }

        public static bool doesContainUserName(string password, string userName)
        {
            bool hasDoesContainUserName = false;
            if (userName.Length > 0 && userName.IndexOf(".") > 0)
            {
                string[] userNameArray = userName.Split(".".ToCharArray());
                for (int i = 0; i < userNameArray.Length; i++)
                {
                    if (password.ToLower().IndexOf(userNameArray[i].ToLower()) > -1)
                        hasDoesContainUserName = true;
                }

                string[] userNameArray2 = userName.Split("@".ToCharArray());
                for (int i = 0; i < userNameArray2.Length; i++)
                {
                    if (password.ToLower().IndexOf(userNameArray2[i].ToLower()) > -1)
                        hasDoesContainUserName = true;
                }
            }
            return hasDoesContainUserName;
        }

        /// <summary>
        /// Runs the role procedure, fills a DataSet and maps it through ProcessAdminUsersDataSet. A
        /// role with no members gives an empty list.
        /// </summary>
        public List<Enti.AdminUser> getUsersInRole(string roleName)
        {
            List<Enti.AdminUser> returnList = new List<Enti.AdminUser>();

            DataSet ds = new DataSet();

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand sqlComm = cnn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[AdminUsersInRoles_GetAdminUsersInRole]";

                sqlComm.Parameters.Add(new SqlParameter("RoleName", roleName));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlComm;
                // The mapping gives the filled table the "AdminUsers" name that
                // ProcessAdminUsersDataSet looks up.
                da.TableMappings.Add("Table", "AdminUsers");

                da.Fill(ds);

                returnList = ProcessAdminUsersDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }
            return returnList;
        }
    }
}
