/*
 * Reads and changes roles, and the links between roles and users or admin users, through SQL
 * Server stored procedures. Each database method opens its own connection with the inherited
 * OpenConnection, builds one stored-procedure command, runs it and hands the connection to
 * CloseConnection in a finally block, so calls never share a connection. The three list queries
 * fill a DataSet, rename its first result table to Roles and pass it to ProcessDataSet, which
 * turns the rows into Role objects. Writes and checks return the procedure's integer RETURN
 * status, a new ID from an output parameter, or a bool that is true only when that status is 1.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
    public class Roles : BaseClass
    {
        
        /// <summary>
        /// Lists roles filtered by a type string that the GetRoles procedure receives as its Type
        /// parameter; the result is an empty list when the procedure returns no rows.
        /// </summary>
        public List<Role> getRoles(string type)
        {
            List<Role> lstRoles = new List<Role>();
            DataSet ds = new DataSet();
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetRoles]";
                // A null type is replaced with an empty string, so the parameter always carries a
                // value rather than a C# null.
                cmd.Parameters.Add(new SqlParameter("Type", (type != null ? type : "")));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // Fill names the first result table "Table" by default. This mapping renames it to
                // "Roles", the name ProcessDataSet looks up; without it ds.Tables["Roles"] would
                // be null and the mapping loop would throw a NullReferenceException.
                da.TableMappings.Add("Table", "Roles");
                da.Fill(ds);

                lstRoles = ProcessDataSet(ds);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on both success and exception, so the connection is always released after
                // the query.
                this.CloseConnection(conn);
            }
            return lstRoles;
        }

        /// <summary>
        /// Same load-and-map path as getRoles, but it asks for the roles assigned to one user ID.
        /// </summary>
        public List<Role> getRolesForUser(int userID)
        {
            List<Role> lstRoles = new List<Role>();
            DataSet ds = new DataSet();
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UsersInRoles_GetRolesForUser]";
                // The ID is sent as its string form, so the parameter's type is inferred as a
                // string and SQL Server converts it to the procedure's declared type.
                cmd.Parameters.Add(new SqlParameter("UserID", userID.ToString()));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "Roles");
                da.Fill(ds);

                lstRoles = ProcessDataSet(ds);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(conn);
            }
            return lstRoles;
        }

        /// <summary>
        /// Admin-user counterpart of getRolesForUser; it uses a separate procedure and an
        /// AdminUserID parameter.
        /// </summary>
        public List<Role> getRolesForAdminUser(int adminUserID)
        {
            List<Role> lstRoles = new List<Role>();
            DataSet ds = new DataSet();
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AdminUsersInRoles_GetRolesForAdminUser]";
                cmd.Parameters.Add(new SqlParameter("AdminUserID", adminUserID.ToString()));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "Roles");
                da.Fill(ds);

                lstRoles = ProcessDataSet(ds);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(conn);
            }
            return lstRoles;
        }

        /// <summary>
        /// Maps every row of the table named Roles into a Role. The DataSet must already contain
        /// that table, as the get methods arrange through their table mapping. RoleID is unboxed
        /// directly, so a DBNull or non-int RoleID throws InvalidCastException. The four text
        /// columns become null when they hold DBNull, and otherwise become their string value.
        /// </summary>
        public List<Role> ProcessDataSet(DataSet ds)
        {
            List<Role> lstRoles = new List<Role>();
            Role role;
            foreach (DataRow dr in ds.Tables["Roles"].Rows)
            {
                role = new Role
                {
                    RoleID = (int)dr["RoleID"],
                    RoleName = (dr["RoleName"] != System.DBNull.Value) ? dr["RoleName"].ToString() : null,
                    LoweredRoleName = (dr["LoweredRoleName"] != System.DBNull.Value) ? dr["LoweredRoleName"].ToString() : null,
                    Description = (dr["Description"] != System.DBNull.Value) ? dr["Description"].ToString() : null,
                    Code = (dr["Code"] != System.DBNull.Value) ? dr["Code"].ToString() : null
                };
                lstRoles.Add(role);

            }
            return lstRoles;
        }

        /// <summary>
        /// Lighter mapper for rows from any source: it sets only RoleID, Code and RoleName, and
        /// does not assign LoweredRoleName or Description. Because of that, the rows do not need
        /// those two columns. RoleID must still be a non-null int.
        /// </summary>
        public List<Role> ProcessDataRows(IEnumerable<DataRow> rows)
        {
            List<Role> lstRoles = new List<Role>();
            Role role;
            foreach (DataRow dr in rows)
            {
                role = new Role();
                
                    role.RoleID = (int)dr["RoleID"];
                    role.Code = (dr["Code"] != System.DBNull.Value) ? dr["Code"].ToString() : null;
                    role.RoleName = (dr["RoleName"] != System.DBNull.Value) ? dr["RoleName"].ToString() : null;

                // add to list
                lstRoles.Add(role);

            }
            return lstRoles;
        }
        /// <summary>
        /// Inserts a role and returns the new RoleID from the procedure's output parameter. A null
        /// role returns null without opening a connection.
        /// </summary>
        public int? createRole(Role role)
        {
            if (role == null)
            {
                return null;
            }
            
            int? roleID = null;
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateRole]";
                cmd.Parameters.Add(new SqlParameter("RoleName", role.RoleName));
                cmd.Parameters.Add(new SqlParameter("Description", role.Description));
                cmd.Parameters.Add(new SqlParameter("Code", role.Code));
                // Declared as Int with no value so that the procedure can write the generated ID
                // into it; it is read only after ExecuteNonQuery completes.
                SqlParameter returnValue = cmd.Parameters.Add(new SqlParameter("RoleID", System.Data.SqlDbType.Int));
                returnValue.Direction = System.Data.ParameterDirection.Output;
                cmd.ExecuteNonQuery();

                // If the procedure leaves the output unset, the value is DBNull and the method
                // returns null instead of failing on the cast. For example, an output of 42 gives
                // 42 and DBNull gives null.
                roleID = Convert.IsDBNull(returnValue.Value) ? (int?)null : (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(conn);
            }
            return roleID;
        }

        /// <summary>
        /// Links a user to a role and returns the procedure's RETURN status unchanged; the caller
        /// interprets it.
        /// </summary>
        public int addUserToRole(int userID, int roleID)
        {
            int status = 0;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UsersInRoles_AddUserToRole]";
                cmd.Parameters.Add(new SqlParameter("RoleID", roleID.ToString()));
                cmd.Parameters.Add(new SqlParameter("UserID", userID.ToString()));

                // Output Variable holding the errorcode which can be used for
                // retrieving the localized error message. This error must be included.
                SqlParameter param = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                // ReturnValue direction captures the procedure's RETURN statement, whatever name
                // the parameter is given, and SQL Server always supplies an integer for it, so the
                // int cast below has a value to read.
                param.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                status = (int)param.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return status;

        }

        /// <summary>
        /// Admin-user version of addUserToRole. It follows the same parameter and status handling,
        /// against a different procedure.
        /// </summary>
        public int addAdminUserToRole(int adminUserID, int roleID)
        {
            int status = 0;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AdminUsersInRoles_AddAdminUserToRole]";
                cmd.Parameters.Add(new SqlParameter("RoleID", roleID.ToString()));
                cmd.Parameters.Add(new SqlParameter("AdminUserID", adminUserID.ToString()));

                // Output Variable holding the errorcode which can be used for
                // retrieving the localized error message. This error must be included.
                SqlParameter param = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                param.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                status = (int)param.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return status;

        }

        /// <summary>
        /// Deletes a role by name and returns the procedure's RETURN status. The bool flag is
        /// passed through, so whether a role that still has members is removed is decided inside
        /// DeleteRole.
        /// </summary>
        public int deleteRole(string roleName, bool deleteOnlyIfRoleIsEmpty)
        {
            int status = 0;
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteRole]";
                cmd.Parameters.Add(new SqlParameter("RoleName", roleName));
                // The bool is sent as-is, so its parameter type is inferred as bit.
                cmd.Parameters.Add(new SqlParameter("DeleteOnlyIfRoleIsEmpty", deleteOnlyIfRoleIsEmpty));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                status = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(conn);
            }
            return status;
        }

        /// <summary>
        /// Removes a user from a named role and returns the procedure's integer status. Unlike the
        /// add methods, the ID here goes in as an int rather than a string.
        /// </summary>
        public int deleteUserFromRole(string roleName, int userID)
        {

            int status = 0;

            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteUserFromRole]";
                cmd.Parameters.Add(new SqlParameter("RoleName", roleName));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                status = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(conn);
            }
            return status;
        }

        /// <summary>
        /// Sends RoleName and AdminUserID to the DeleteUserFromRole procedure and returns its
        /// RETURN status.
        /// </summary>
        public int deleteAdminUserFromRole(string roleName, int adminUserID)
        {

            int status = 0;

            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteUserFromRole]";
                cmd.Parameters.Add(new SqlParameter("RoleName", roleName));
                cmd.Parameters.Add(new SqlParameter("AdminUserID", adminUserID));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                status = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(conn);
            }
            return status;
        }

        /// <summary>
        /// Asks RoleExists for a role name and reports true only when the procedure returns exactly
        /// 1; for example, 0 or 2 both give false.
        /// </summary>
        public bool doesRoleExists(string roleName)
        {
            int status = 0;
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[RoleExists]";
                cmd.Parameters.Add(new SqlParameter("RoleName", roleName));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                status = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return (status == 1) ? true : false;
        }

        /// <summary>
        /// Membership check for a user. Only a RETURN status of 1 counts as a member; any other
        /// status yields false.
        /// </summary>
        public bool isUserInRole(string roleName, int userID)
        {
            int status = 0;

            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UsersInRoles_IsUserInRole]";
                cmd.Parameters.Add(new SqlParameter("RoleName", roleName));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                status = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return (status == 1) ? true : false;
        }

        /// <summary>
        /// Membership check for an admin user with the same rule: true only when the procedure
        /// returns 1.
        /// </summary>
        public bool isAdminUserInRole(string roleName, int adminUserID)
        {
            int status = 0;

            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AdminUsersInRoles_IsAdminUserInRole]";
                cmd.Parameters.Add(new SqlParameter("RoleName", roleName));
                cmd.Parameters.Add(new SqlParameter("AdminUserID", adminUserID));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                status = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return (status == 1) ? true : false;
        }
    }
   
}
