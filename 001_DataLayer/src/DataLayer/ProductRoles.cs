/*
 * Reads and changes product roles in SQL Server through stored procedures. Each database method
 * opens a connection from the base class, builds a stored-procedure command with named parameters,
 * runs it, and closes the connection in a finally block. GetProductRoles fills a DataSet from
 * three result sets. ProcessDataSet, ProcessProducts and ProcessUsers then turn those rows into
 * ProductRole objects with their linked products and users. The write methods turn an output
 * parameter or the procedure's return value into a nullable ID or a bool, and the number counted
 * as success differs between methods.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
    /// <summary>
    /// Uses BaseClass here only for OpenConnection and CloseConnection, and holds no fields of its
    /// own, so calls share no state.
    /// </summary>
    public class ProductRoles : BaseClass
    {
        public ProductRoles()
        {

        }

        /// <summary>
        /// Each filter is optional: a null argument leaves its parameter off the command, so the
        /// procedure runs with only the filters given. An empty productIdManual is still sent,
        /// because only null is left out. The result is an empty list when the first result set has
        /// no rows.
        /// </summary>
        public List<ProductRole> GetProductRoles(int? customerID, int? productRoleID, string productIdManual, int? distributorUserID = null)
        {
            List<ProductRole> list = new List<ProductRole>();
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductRoles]";
                if (customerID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                if (productRoleID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("ProductRoleID", productRoleID));
                if (productIdManual != null)
                    cmd.Parameters.Add(new SqlParameter("ProductIdManual", productIdManual));
                if (distributorUserID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("DistributorUserID", distributorUserID));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // The procedure's first, second and third result sets arrive as Table, Table1 and
                // Table2, and these mappings rename them to the names ProcessDataSet looks up. If
                // the procedure returned its result sets in another order, the rows would land in
                // the wrong tables.
                da.TableMappings.Add("Table", "ProductRoles");
                da.TableMappings.Add("Table1", "Products");
                da.TableMappings.Add("Table2", "Users");
                // Fill runs the command on the connection that is already open and leaves it open,
                // so closing is left to the finally block.
                da.Fill(ds);
                
                list = ProcessDataSet(ds);
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {
                // Runs on success and on any exception, so the connection is handed back to
                // CloseConnection either way.
                CloseConnection(conn);
            }

            return list;

        }

        /// <summary>
        /// Expects a DataSet holding ProductRoles, Products and Users tables, as GetProductRoles
        /// builds it. For each role row it picks that role's products and users out of the other
        /// two tables by ProductRoleID, so the grouping happens in memory rather than through
        /// further queries.
        /// </summary>
        public List<ProductRole> ProcessDataSet(DataSet ds)
        {
            List<ProductRole> productRoles = new List<ProductRole>();

            foreach (DataRow row in ds.Tables["ProductRoles"].Rows)
            {
                // For a role row with ProductRoleID 7, the filter reads "ProductRoleID = 7", so
                // Select returns only the product rows and user rows carrying 7. A role with no
                // matching rows gets an empty list, not null. The (int) casts need non-null
                // integer columns and throw InvalidCastException on DBNull.
                ProductRole productRole = new ProductRole()
                {
                    ProductRoleID = (int)row["ProductRoleID"],
                    CustomerID = (int)row["CustomerID"],
                    Name = row["Name"].ToString(),
                    CustomerName = row["CustomerName"].ToString(),
                    Products = ProcessProducts(ds.Tables["Products"].Select(string.Format("ProductRoleID = {0}", (int)row["ProductRoleID"]))),
                    Users = ProcessUsers(ds.Tables["Users"].Select(string.Format("ProductRoleID = {0}", (int)row["ProductRoleID"])))
                };

                // The counts come from the filtered lists, so they always match the products and
                // users attached just above.
                productRole.NumOfProducts = productRole.Products.Count;
                productRole.NumOfUsers = productRole.Users.Count;

                productRoles.Add(productRole);
            }

            return productRoles;
        }

        /// <summary>
        /// Maps each row to a Product_ProductRole in the order given. ToString turns a DBNull in
        /// the text columns into an empty string, while a DBNull ProductID fails the cast.
        /// </summary>
        public List<Product_ProductRole> ProcessProducts(IEnumerable<DataRow> products)
        {
            List<Product_ProductRole> prs = new List<Product_ProductRole>();

            foreach (DataRow prod in products)
            {
                Product_ProductRole pr = new Product_ProductRole()
                {
                    ProductID = (int)prod["ProductID"],
                    ProductIdManual = prod["ProductIdManual"].ToString(),
                    ProductName = prod["ProductName"].ToString()
                };
                prs.Add(pr);
            }

            return prs;
        }

        /// <summary>
        /// The NameOfUser column fills UserName, and the Username column fills Username. The two
        /// properties differ only in letter case, so take care not to swap them.
        /// </summary>
        public List<User_ProductRole> ProcessUsers(IEnumerable<DataRow> users)
        {
            List<User_ProductRole> us = new List<User_ProductRole>();

            foreach (DataRow user in users)
            {
                User_ProductRole u = new User_ProductRole()
                {
                    UserID = (int)user["UserID"],
                    Username = user["Username"].ToString(),
                    UserName = user["NameOfUser"].ToString()
                };
                us.Add(u);
            }

            return us;
        }

        /// <summary>
        /// Returns null for a null argument and when the procedure leaves ProductRoleID as NULL. It
        /// also returns null when running the command throws, because the inner empty catch absorbs
        /// that exception and productRoleID keeps its initial null. Otherwise it returns the ID the
        /// procedure wrote to the output parameter.
        /// </summary>
        public int? CreateProductRole(ProductRole productRole)
        {
            if (productRole == null) return null;

            int? productRoleID = null;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateProductRole]";

                cmd.Parameters.Add(new SqlParameter("CustomerID", productRole.CustomerID));
                cmd.Parameters.Add(new SqlParameter("Name", productRole.Name));

                // Declared as an Int output parameter, so after execution its Value holds what the
                // procedure assigned, or DBNull if nothing was set.
                SqlParameter retval = cmd.Parameters.Add(new SqlParameter("ProductRoleID", System.Data.SqlDbType.Int));
                retval.Direction = ParameterDirection.Output;

                try
                {
                    cmd.ExecuteNonQuery();
                    productRoleID = Convert.IsDBNull(retval.Value) ? null : (int?)retval.Value;
                }
                catch
                {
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

            return productRoleID;
        }

        /// <summary>
        /// Returns true only when the procedure's RETURN value is exactly 1. A null productRole,
        /// any other return value, or an exception inside the inner try all give false, because the
        /// inner catch leaves returnValue at 0.
        /// </summary>
        public bool UpdateProductRole(ProductRole productRole, int productRoleID)
        {
            if (productRole == null) return false;

            int returnValue = 0;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateProductRole]";

                cmd.Parameters.Add(new SqlParameter("ProductRoleID", productRoleID));
                cmd.Parameters.Add(new SqlParameter("Name", productRole.Name));

                // A ReturnValue-direction parameter captures the integer from the procedure's
                // RETURN statement rather than matching a named parameter.
                SqlParameter retval = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retval.Direction = ParameterDirection.ReturnValue;

                try
                {
                    cmd.ExecuteNonQuery();
                    returnValue = (int)retval.Value;
                }
                catch
                {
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

            if (returnValue == 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// There is no inner catch here, so an exception from the procedure or from the cast
        /// reaches the caller after the connection is closed. Only a return value of exactly 1
        /// counts as success.
        /// </summary>
        public bool DeleteProductRole(int productRoleID)
        {
            int returnValue = 0;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteProductRole]";

                cmd.Parameters.Add(new SqlParameter("ProductRoleID", productRoleID));

                SqlParameter retval = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retval.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                returnValue = (int)retval.Value;
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            if (returnValue == 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Any nonzero return value counts as success and 0 as failure, which is the reverse of
        /// AddProductRoleToUser. For example, a return of 2 gives true and a return of 0 gives
        /// false. retval starts false and is set only inside the inner try, so an exception while
        /// executing gives false.
        /// </summary>
        public bool AddProductRoleToProduct(int productRoleID, int productID, bool addBatchProducts)
        {
            int returnValue = 1;
            bool retval = false;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddProductRoleToProduct]";

                cmd.Parameters.Add(new SqlParameter("ProductRoleID", productRoleID));
                cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                // The flag is sent to the procedure as the integer 1 or 0.
                cmd.Parameters.Add(new SqlParameter("AddBatchProducts", addBatchProducts ? 1 : 0));

                SqlParameter returnval = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnval.Direction = ParameterDirection.ReturnValue;

                try
                {
                    cmd.ExecuteNonQuery();
                    returnValue = (int)returnval.Value;

                    if (returnValue == 0)
                    {
                        retval = false;
                    }
                    else
                    {
                        retval = true;
                    }
                }
                catch
                {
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

            return retval;
        }

        /// <summary>
        /// Follows the same pattern as DeleteProductRole: exceptions reach the caller, and only a
        /// return value of exactly 1 gives true.
        /// </summary>
        public bool RemoveProductRoleFromProduct(int productRoleID, int productID)
        {
            int returnValue = 0;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[RemoveProductRoleFromProduct]";

                cmd.Parameters.Add(new SqlParameter("ProductRoleID", productRoleID));
                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter retval = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retval.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                returnValue = (int)retval.Value;
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            if (returnValue == 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// In this method the procedure signals success with 0. returnValue starts at 1 so that if
        /// the inner try throws and its catch absorbs the exception, the method still returns
        /// false. A return of 0 gives true, while 1, -1 or any other value gives false.
        /// </summary>
        public bool AddProductRoleToUser(int productRoleID, int userID)
        {
            int returnValue = 1;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddProductRoleToUser]";

                cmd.Parameters.Add(new SqlParameter("ProductRoleID", productRoleID));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));

                SqlParameter retval = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retval.Direction = ParameterDirection.ReturnValue;

                try
                {
                    cmd.ExecuteNonQuery();
                    returnValue = (int)retval.Value;
                }
                catch
                {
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

            if (returnValue == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Success here is a return value of 1, the opposite code from AddProductRoleToUser, and
        /// exceptions reach the caller because there is no inner catch.
        /// </summary>
        public bool RemoveProductRoleFromUser(int productRoleID, int userID)
        {
            int returnValue = 0;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[RemoveProductRoleFromUser]";

                cmd.Parameters.Add(new SqlParameter("ProductRoleID", productRoleID));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));

                SqlParameter retval = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retval.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                returnValue = (int)retval.Value;
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            if (returnValue == 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Mirrors AddProductRoleToUser: 0 from the procedure means true, and the initial 1 turns
        /// an absorbed exception into false.
        /// </summary>
        public bool AddProductRoleToBillboardAd(int productRoleID, int billboardAdID)
        {
            int returnValue = 1;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddProductRoleToBillboardAd]";

                cmd.Parameters.Add(new SqlParameter("ProductRoleID", productRoleID));
                cmd.Parameters.Add(new SqlParameter("BillboardAdID", billboardAdID));

                SqlParameter retval = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retval.Direction = ParameterDirection.ReturnValue;

                try
                {
                    cmd.ExecuteNonQuery();
                    returnValue = (int)retval.Value;
                }
                catch
                {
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

            if (returnValue == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Mirrors RemoveProductRoleFromUser: it returns true only for a return of exactly 1 and
        /// has no inner catch, so failures surface as exceptions.
        /// </summary>
        public bool RemoveProductRoleFromBillboardAd(int productRoleID, int billboardAdID)
        {
            int returnValue = 0;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[RemoveProductRoleFromBillboardAd]";

                cmd.Parameters.Add(new SqlParameter("ProductRoleID", productRoleID));
                cmd.Parameters.Add(new SqlParameter("BillboardAdID", billboardAdID));

                SqlParameter retval = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retval.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                returnValue = (int)retval.Value;
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            if (returnValue == 1)
                return true;
            else
                return false;
        }
    }
}
