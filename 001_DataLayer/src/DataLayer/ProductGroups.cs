/*
 * Loads and changes product groups and the products that belong to them through stored procedures.
 * Reads fill a DataSet with a "ProductGroups" table and a "ProductGroupsProducts" table, and
 * ProcessDataSet joins them by ProductGroupID, leaving product mapping to ProductsPreview. Write
 * methods pass IDs and names and turn the output or return value into an ID, a bool, a raw code or
 * a message. Each method that opens a connection closes it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Models;
using CommonDLL;

namespace DataLayer
{
    /// <summary>
    /// Connections come from BaseClass through OpenConnection and CloseConnection.
    /// </summary>
    public class ProductGroups : BaseClass
    {
        public ProductGroups() : base()
        {
        }

        /// <summary>
        /// PageSize and PageIndex are always sent. Nullable IDs are sent only when set, and text
        /// filters only when non-null and non-empty, so "" means no filter rather than a match on
        /// an empty value.
        /// </summary>
        public List<ProductGroup> getProductGroups(int pageSize, int pageIndex, int? supplierID, int? productID, int? productGroupID, string productGroupName, string productIdManual, string productName, int? customerID, bool includChildShopGroups = false)
        {
            List<ProductGroup> productGroups = new List<ProductGroup>();

            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductGroups]";
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));

                if (supplierID != null) cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                if (productID != null) cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                if (productGroupID != null) cmd.Parameters.Add(new SqlParameter("ProductGroupID", productGroupID));
                if (string.IsNullOrEmpty(productGroupName) == false) cmd.Parameters.Add(new SqlParameter("ProductGroupName", productGroupName));
                if (string.IsNullOrEmpty(productIdManual) == false) cmd.Parameters.Add(new SqlParameter("ProductIdManual", productIdManual));
                if (string.IsNullOrEmpty(productName) == false) cmd.Parameters.Add(new SqlParameter("ProductName", productName));
                if (customerID != null) cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                // The flag is sent as the integer 1 or 0.
                cmd.Parameters.Add(new SqlParameter("IncludChildShopGroups", includChildShopGroups ? 1 : 0));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // ProcessDataSet reads both tables by these names, so the procedure has to return
                // groups first and group-product rows second.
                da.TableMappings.Add("Table", "ProductGroups");
                da.TableMappings.Add("Table1", "ProductGroupsProducts");
                da.Fill(ds);

                productGroups = ProcessDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return productGroups;
        }

        /// <summary>
        /// Sends only ProductGroupID, without paging parameters, and returns the first mapped group
        /// or null when none comes back.
        /// </summary>
        public ProductGroup getProductGroup(int productGroupID)
        {
            ProductGroup productGroup;
            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductGroups]";
                cmd.Parameters.Add(new SqlParameter("ProductGroupID", productGroupID));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "ProductGroups");
                da.TableMappings.Add("Table1", "ProductGroupsProducts");
                da.Fill(ds);

                List<ProductGroup> productGroups = ProcessDataSet(ds);

                if (productGroups.Count > 0)
                    productGroup = productGroups.First();
                else
                    productGroup = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return productGroup;
        }

        /// <summary>
        /// Produces one group per row of the "ProductGroups" table, in result order. ProductGroupID
        /// and NumberOfProducts must be non-null, since they are cast without a DBNull check;
        /// SupplierID and TotalItemsCount fall back to null.
        /// </summary>
        public List<ProductGroup> ProcessDataSet(DataSet ds)
        {
            List<ProductGroup> productGroups = new List<ProductGroup>();

            foreach (DataRow dr in ds.Tables["ProductGroups"].Rows)
            {
                // Products are the "ProductGroupsProducts" rows selected with a filter such as
                // "ProductGroupID = 4", so a group with no member rows gets whatever
                // ProductsPreview builds from an empty array.
                ProductGroup productGroup = new ProductGroup
                {
                    ProductGroupID = (int?)dr["ProductGroupID"],
                    Name = dr["Name"].ToString(),
                    SupplierID = dr["SupplierID"] != DBNull.Value ? (int?)dr["SupplierID"] : null,
                    NumberOfProducts = (int?)dr["NumberOfProducts"],
                    TotalItemsCount = dr["TotalItemsCount"] != DBNull.Value ? (int?)dr["TotalItemsCount"] : null,
                    Products = new ProductsPreview().ProcessProductGroupDataRows(ds.Tables["ProductGroupsProducts"].Select(string.Format("ProductGroupID = {0}", ((int)dr["ProductGroupID"])))),
                };

                productGroups.Add(productGroup);
            }

            return productGroups;
        }

        /// <summary>
        /// Returns the new ID from the output parameter, or null when the model is null or the
        /// procedure leaves the output NULL.
        /// </summary>
        public int? createProductGroup(ProductGroup productGroup)
        {
            int? productGroupID = null;

            if (productGroup == null)
            {
                return null;
            }

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateProductGroup]";

                // Only Name and SupplierID go to the procedure; other model fields are not sent.
                cmd.Parameters.Add(new SqlParameter("Name", productGroup.Name));
                cmd.Parameters.Add(new SqlParameter("SupplierID", productGroup.SupplierID));

                SqlParameter parameter = cmd.Parameters.Add(new SqlParameter("ProductGroupID", SqlDbType.Int));
                parameter.Direction = ParameterDirection.Output;
                cmd.ExecuteNonQuery();

                productGroupID = Convert.IsDBNull(parameter.Value) ? (int?)null : (int)parameter.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return productGroupID;
        }

        /// <summary>
        /// Sends only the ID and Name. No return value is read, so the result is true whenever the
        /// procedure runs without throwing, including when no group has that ID; a null model gives
        /// false.
        /// </summary>
        public bool updateProductGroup(ProductGroup productGroup, int productGroupID)
        {
            if (productGroup == null)
            {
                return false;
            }

            bool result = false;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateProductGroup]";

                cmd.Parameters.Add(new SqlParameter("ProductGroupID", productGroupID));
                cmd.Parameters.Add(new SqlParameter("Name", productGroup.Name));

                cmd.ExecuteNonQuery();

                result = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return result;
        }

        /// <summary>
        /// Returns the procedure's raw return value without mapping it, so callers must know its
        /// codes.
        /// </summary>
        public int deleteProductGroup(int productGroupID)
        {
            int returnResult = 0;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteProductGroup]";
                cmd.Parameters.Add(new SqlParameter("ProductGroupID", productGroupID));

                SqlParameter parameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                parameter.Direction = ParameterDirection.ReturnValue;

                // A failure during execution or while reading the return value is turned into 0,
                // so callers see 0 instead of an exception; only errors before this point reach
                // the outer catch.
                try
                {
                    cmd.ExecuteNonQuery();
                    returnResult = (int)parameter.Value;
                }
                catch
                {
                    returnResult = 0;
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

            return returnResult;
        }

        /// <summary>
        /// True only when the procedure returns 1; every other code gives false.
        /// </summary>
        public bool addProductToProductGroup(int productGroupID, int productID)
        {
            int returnResult = 0;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddProductToGroup]";
                cmd.Parameters.Add(new SqlParameter("ProductGroupID", productGroupID));
                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter parameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                parameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnResult = (int)parameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return returnResult == 1;
        }

        public string removeProductFromProductGroup(int productGroupID, int productID)
        {
            string result = string.Empty;
            int returnResult = 0;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[RemoveProductFromGroup]";
                cmd.Parameters.Add(new SqlParameter("ProductGroupID", productGroupID));
                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter parameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                parameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnResult = (int)parameter.Value;
            }
            catch (Exception ex)
            {
                result = ex.Message;
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // 10 to 13 name the reasons removal was refused and 1 means success; any other code
            // returns an empty string.
            if (returnResult == 10)
            {
                result = "Group does not exist.";
            }
            else if (returnResult == 11)
            {
                result = "Product does not exist.";
            }
            else if (returnResult == 12)
            {
                result = "Product is not member of that group.";
            }
            else if (returnResult == 13)
            {
                result = "Product cannot be removed from the group because it has active LINK order(s).";
            }
            else if (returnResult == 1)
            {
                result = "Product successfully removed from group.";
            }

            return result;
        }

        /// <summary>
        /// Any positive return value counts as membership; zero or a negative value means the
        /// product is in no group.
        /// </summary>
        public bool isProductInGroup(int productID)
        {
            int result = 1;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CheckIsProductInGroup]";
                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter parameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                parameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                result = (int)parameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return result > 0;
        }
    }
}
