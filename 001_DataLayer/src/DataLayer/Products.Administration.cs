/*
 * Wraps SQL Server stored procedures that administer products: deletion, webshop and category
 * membership, batch assignment, existence checks, id and image lookups, visibility and
 * publish-status changes, and discontinuation. Every method follows the same path. It opens a
 * connection through the base class's OpenConnection, builds a StoredProcedure command on it, and
 * adds input parameters. It then executes the command and reads the result from a ReturnValue
 * parameter, named output parameters, a data reader or a filled DataSet. Each integer code is
 * mapped per method to a bool, a nullable id, a message or a raw int. The connection is handed
 * back to CloseConnection in a finally block, and any exception is rethrown, so callers see
 * database errors as exceptions rather than as a false or null result.
 */
using System;
using System.Data;
using Models;
using System.Data.SqlClient;

namespace DataLayer
{
    public partial class Products : BaseClass
    {
        #region Delete

        /// <summary>
        /// Deletes one product through DeleteProduct and returns true only when the procedure's
        /// return code is exactly 1. Any other code, such as 0 or 2, yields false.
        /// </summary>
        public bool deleteProduct(int productID, bool? deleteCustomerFromProduct)
        {
            int returnValue = 0;
            // OpenConnection is called before the try, so if opening fails, the exception leaves
            // the method without running the finally block or calling CloseConnection.
            SqlConnection cnn = OpenConnection();
            try
            {
                // The command comes from the open connection, so it is already bound to it and
                // needs no separate Connection assignment.
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteProduct]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                // When the flag has no value, the parameter is left out of the call altogether,
                // rather than being sent as a database null.
                if (deleteCustomerFromProduct != null)
                    cmd.Parameters.Add(new SqlParameter("DeleteCustomerFromProduct", deleteCustomerFromProduct));

                // A ReturnValue-direction parameter receives the integer from the procedure's
                // RETURN statement. Its name is not matched against anything in the procedure, and
                // it is filled only after execution completes.
                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                // The value is read only after ExecuteNonQuery has returned, because the return
                // code is not available until the command finishes. The direct int cast expects a
                // populated integer.
                returnValue = (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on both the success path and the rethrow path, so the connection is
                // released whether the procedure succeeds or fails.
                CloseConnection(cnn);
            }

            // Mapping example: a return code of 1 gives true, while a code of 0 or 2 gives false.
            return (returnValue == 1);
        }

        /// <summary>
        /// Bulk delete. The product ids travel as a single table-valued parameter instead of one
        /// call per id. Success means any positive return code, which is looser than the
        /// single-product overload's requirement of exactly 1.
        /// </summary>
        public bool deleteProduct(BulkProduct bulkProduct)
        {
            int returnValue = 0;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[BulkDeleteProduct]";

                // The table's single column is created without a type, so it holds the ids as
                // text. The server applies its own table type's column type when it receives the
                // rows.
                DataTable tblProduct = new DataTable("ProductTable");
                tblProduct.Columns.Add("ProductID");
                // An empty ProductIDs list still sends a table with zero rows. A null list throws
                // inside the try, which rethrows after the finally closes the connection.
                foreach (int i in bulkProduct.ProductIDs)
                {
                    tblProduct.Rows.Add(i);
                }

                // Setting SqlDbType.Structured is what makes the DataTable go to the server as a
                // table-valued parameter. Its columns are matched to the server table type by
                // position.
                SqlParameter BulkdeleteProductParam = cmd.Parameters.AddWithValue("ProductTableParam", tblProduct);
                BulkdeleteProductParam.SqlDbType = SqlDbType.Structured;

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            // Mapping example: a return code of 3 gives true, while 0 or any negative code gives
            // false.
            return (returnValue > 0);
        }
        #endregion

        #region Web Shop Methods

        /// <summary>
        /// Adds a product to a customer's webshop through AddProductToWebshop. Both ids are always
        /// sent, and the result is true only when the return code is exactly 1.
        /// </summary>
        public bool addProductToWebshop(int productID, int customerID)
        {
            int returnValue = 0;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddProductToWebshop]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return (returnValue == 1);
        }

        /// <summary>
        /// Mirror of addProductToWebshop that calls RemoveProductFromWebshop with the same two ids
        /// and the same rule: exactly 1 means true.
        /// </summary>
        public bool removeProductFromWebshop(int productID, int customerID)
        {
            int returnValue = 0;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[RemoveProductFromWebshop]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return (returnValue == 1);
        }

        #endregion

        #region Category Methods

        /// <summary>
        /// Links a product to a category within a customer's webshop through AddProductToCategory,
        /// sending product, category and customer ids. The result is true only for a return code of
        /// 1.
        /// </summary>
        public bool addProductToWebShopCategory(int productID, int categoryID, int customerID)
        {
            int returnValue = 0;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddProductToCategory]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                cmd.Parameters.Add(new SqlParameter("CategoryID", categoryID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return (returnValue == 1);
        }

        /// <summary>
        /// Same pattern as addProductToWebShopCategory but against
        /// AddProductToLinkPlatformCategory, which takes no customer id.
        /// </summary>
        public bool addProductToLinkPlatformCategory(int productID, int categoryID)
        {
            int returnValue = 0;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddProductToLinkPlatformCategory]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                cmd.Parameters.Add(new SqlParameter("CategoryID", categoryID));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return (returnValue == 1);
        }

        /// <summary>
        /// Removes a product from a customer's webshop category. It returns a user-facing message
        /// instead of a bool, chosen from the procedure's return code after the connection has been
        /// closed.
        /// </summary>
        public string removeProductFromWebShopCategory(int productID, int categoryID, int customerID)
        {
            int returnValue = 0;
            string result = string.Empty;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[RemoveProductFromCategory]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                cmd.Parameters.Add(new SqlParameter("CategoryID", categoryID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            // Code 1 means removed and code 2 means the product must stay in at least one
            // category. Every other code, including 0 and negatives, falls through to "not found".
            // For example, a return of 5 gives "Product not found.".
            if (returnValue == 1)
                result = "Product Removed Successfuly";
            else if (returnValue == 2)
                result = "Product has to be there in at least one category";
            else
                result = "Product not found.";

            return result;
        }

        /// <summary>
        /// Removes a product from a link-platform category and returns a message chosen from the
        /// return code. Only codes 1 and 0 have messages.
        /// </summary>
        public string removeProductFromLinkPlatformCategory(int productID, int categoryID)
        {
            int returnValue = 0;
            string returnMsg = string.Empty;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[RemoveProductFromLinkPlatformCategory]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                cmd.Parameters.Add(new SqlParameter("CategoryID", categoryID));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                returnMsg = ex.Message;
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            // Codes other than 1 and 0 match neither branch, so the method returns the empty
            // string it started with. For example, a return of 3 gives "".
            if (returnValue == 1)
            {
                returnMsg = "Product successfuly removed from EvraFen platform category";
            }
            else if (returnValue == 0)
            {
                returnMsg = "Product not found in specified EvraFen platform category.";
            }

            return returnMsg;
        }

        #endregion

        /// <summary>
        /// Assigns a product to a batch identified by a string code through AddProductToBatch. The
        /// result is true only for a return code of exactly 1.
        /// </summary>
        public bool addProductToBatch(string batchCode, int productID)
        {
            int returnValue = 0;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddProductToBatch]";

                cmd.Parameters.Add(new SqlParameter("BatchCode", batchCode));
                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return (returnValue == 1);
        }

        /// <summary>
        /// Asks CheckProductIdManual whether the given manual product id is already in use, passing
        /// the product's own id alongside it. A positive return code reads as true and 0 or a
        /// negative code as false.
        /// </summary>
        public bool existsProductIdManual(int productID, string productIdManual)
        {
            int returnValue = 1;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CheckProductIdManual]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                cmd.Parameters.Add(new SqlParameter("ProductIdManual", productIdManual));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            // Positive rule example: a return of 2 gives true, while 0 gives false.
            return (returnValue > 0);
        }

        /// <summary>
        /// Asks CheckProductHasSiblings about the product. Any positive return code is reported as
        /// true.
        /// </summary>
        public bool hasSiblings(int productID)
        {
            int returnValue = 0;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CheckProductHasSiblings]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return (returnValue > 0);
        }

        /// <summary>
        /// Asks CheckUndersupplierProductID whether the under-supplier product id is in use. Unlike
        /// the optional flags elsewhere in this class, supplierID is added on every call, even when
        /// it has no value. Any positive return code means true.
        /// </summary>
        public bool existsUndersupplierProductID(int productID, string undersupplierProductID, int? supplierID)
        {
            int returnValue = 1;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CheckUndersupplierProductID]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                cmd.Parameters.Add(new SqlParameter("UndersupplierProductID", undersupplierProductID));
                cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return (returnValue > 0);
        }

        /// <summary>
        /// Looks up a product id from a production line id using the procedure's return code. A
        /// code of 0 is reserved to mean "no product" and becomes null.
        /// </summary>
        public int? getProductIDByProductionLineID(int productionLineID)
        {
            int? productID = null;

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductIDByProductionLineID]";

                cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                // The return value is cast twice, once for the zero test and once for the result.
                // Example: a code of 42 gives 42, while a code of 0 gives null.
                productID = ((int)outputParam.Value == 0) ? (int?)null : (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return productID;
        }

        /// <summary>
        /// Same zero-means-null lookup as getProductIDByProductionLineID, but keyed by supplier id
        /// plus the supplier's own product id string.
        /// </summary>
        public int? getProductIDBySupplierProductID(int supplierID, string supplierProductID)
        {
            int? productID = null;

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductIDBySupplierProductID]";

                cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                cmd.Parameters.Add(new SqlParameter("SupplierProductID", supplierProductID));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                productID = ((int)outputParam.Value == 0) ? (int?)null : (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return productID;
        }

        /// <summary>
        /// Writes units per carton and unit weight for one product. No return-value parameter is
        /// registered, so the method reports nothing back and success is simply the absence of an
        /// exception.
        /// </summary>
        public void tmpWriteUnitsPerCartonAndUnitWeight(int productID, int unitsPerCarton, double unitWeight)
        {
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[tmpWriteUnitsPerCartonAndUnitWeight]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                cmd.Parameters.Add(new SqlParameter("UnitsPerCarton", unitsPerCarton));
                cmd.Parameters.Add(new SqlParameter("UnitWeight", unitWeight));

                cmd.ExecuteNonQuery();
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

        /// <summary>
        /// Toggles or sets a single product's visibility through ChangeProductVisibility. userID is
        /// always sent, even when it has no value, and the result is true only for a return code of
        /// 1.
        /// </summary>
        public bool changeProductVisibility(int productID, int? userID)
        {
            int returnValue = 0;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[ChangeProductVisibility]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return (returnValue == 1);
        }

        /// <summary>
        /// Bulk visibility change. The ids go as a one-column table-valued parameter built the same
        /// way as in the bulk delete. An optional VisibleDate from the same BulkProduct is added as
        /// well. Any positive return code counts as success.
        /// </summary>
        public bool changeProductVisibility(BulkProduct bulkProduct, int? userID)
        {
            int returnValue = 0;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[BulkChangeProductVisibility]";

                DataTable tblProduct = new DataTable("ProductTable");
                tblProduct.Columns.Add("ProductID");
                foreach (int i in bulkProduct.ProductIDs)
                {
                    tblProduct.Rows.Add(i);
                }

                SqlParameter productTableParam = cmd.Parameters.AddWithValue("ProductTableParam", tblProduct);
                productTableParam.SqlDbType = SqlDbType.Structured;

                // The date parameter is added only when the BulkProduct carries one. When absent,
                // the procedure is called without it.
                if(bulkProduct.VisibleDate != null)
                    cmd.Parameters.Add(new SqlParameter("VisibleDate", bulkProduct.VisibleDate));

                // userID is added unconditionally, unlike VisibleDate.
                cmd.Parameters.Add(new SqlParameter("UserID", userID));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return (returnValue > 0);
        }

        /// <summary>
        /// Changes one product's publish status for a customer and returns the procedure's raw
        /// return code unchanged, leaving its interpretation to the caller. The two flags are sent
        /// only when they have a value.
        /// </summary>
        public int changePublishStatusForProduct(int customerID, int productID, bool? ChangeOriginalProductStatus, bool? SWAP)
        {
            int returnValue = 0;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[ChangePublishStatusForProduct]";

                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                if (ChangeOriginalProductStatus != null)
                    cmd.Parameters.Add(new SqlParameter("ChangeOriginalProductStatus", ChangeOriginalProductStatus));

                if (SWAP != null)
                    cmd.Parameters.Add(new SqlParameter("SWAP", SWAP));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)outputParam.Value;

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
        /// Changes publish status for many customer/product pairs in one call. The pairs go as a
        /// five-column table-valued parameter, and the method returns the raw code plus two string
        /// output values.
        /// </summary>
        public int BulkChangePublishStatus(System.Collections.Generic.List<Customer_Product> lstCP, bool IsOrginalProduct, bool Publish, out string ProductIdManual, out string Customer)
        {
            int returnValue = 0;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[BulkChangePublishStatus]";

                // The five columns must stay in this order because the server table type maps them
                // by position. Only the first two are filled from lstCP.
                DataTable tblCustomerProduct = new DataTable("CustomerProductTable");
                tblCustomerProduct.Columns.Add("ProductID");
                tblCustomerProduct.Columns.Add("CustomerID");
                tblCustomerProduct.Columns.Add("IsApproved");
                tblCustomerProduct.Columns.Add("IsOriginalProductPublished");
                tblCustomerProduct.Columns.Add("Action");

                foreach (Customer_Product cp in lstCP)
                {
                    // Each pair contributes one row. IsApproved, IsOriginalProductPublished and
                    // Action are left empty for every row, and an empty lstCP sends a table with
                    // no rows.
                    tblCustomerProduct.Rows.Add(cp.ProductID, cp.CustomerID, null, null, null);
                }

                SqlParameter customerProductTableParam = cmd.Parameters.AddWithValue("CustomerProductTableParam", tblCustomerProduct);
                customerProductTableParam.SqlDbType = SqlDbType.Structured;

                // These two scalar flags are sent on every call, unlike the optional flags in
                // changePublishStatusForProduct.
                cmd.Parameters.Add(new SqlParameter("IsOrginalProduct", IsOrginalProduct));
                cmd.Parameters.Add(new SqlParameter("Publish", Publish));

                // These two output parameters are declared as NVarChar with size 100 and carry
                // strings back from the procedure alongside the return code.
                SqlParameter outputProductIdManualParam = cmd.Parameters.Add(new SqlParameter("ProductIdManual", SqlDbType.NVarChar, 100));
                outputProductIdManualParam.Direction = System.Data.ParameterDirection.Output;

                SqlParameter outputCustomerParam = cmd.Parameters.Add(new SqlParameter("Customer", SqlDbType.NVarChar, 100));
                outputCustomerParam.Direction = System.Data.ParameterDirection.Output;

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                // After execution, both output values and the return code are read. The out
                // arguments are assigned only on this success path, and any failure rethrows
                // instead of returning.
                cmd.ExecuteNonQuery();

                // A database null in either output parameter becomes a C# null rather than a
                // string.
                ProductIdManual = (Convert.IsDBNull(outputProductIdManualParam.Value)) ? null : (string)outputProductIdManualParam.Value;
                Customer = (Convert.IsDBNull(outputCustomerParam.Value)) ? null : (string)outputCustomerParam.Value;

                returnValue = (int)outputParam.Value;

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
        /// Fetches a product's manual id through an NVarChar(100) output parameter rather than the
        /// return code, because the result is a string. A database null becomes null.
        /// </summary>
        public string getProductIdManualByProductID(int productID)
        {
            string result = null;

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductIdManualByProductID]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter outputParam = cmd.Parameters.Add(new SqlParameter("ProductIdManual", SqlDbType.NVarChar, 100));
                outputParam.Direction = System.Data.ParameterDirection.Output;

                cmd.ExecuteNonQuery();

                result = (Convert.IsDBNull(outputParam.Value)) ? null : (string)outputParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return result;
        }

        /// <summary>
        /// Looks up the supplier of a product from the return code, with 0 reserved to mean "none".
        /// For example, a code of 0 gives null and a code of 17 gives 17.
        /// </summary>
        public int? getSupplierIDByProductID(int productID)
        {
            int? supplierID = null;

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetSupplierIDByProductID]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                supplierID = ((int)outputParam.Value == 0) ? (int?)null : (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return supplierID;
        }

        /// <summary>
        /// Fetches a product's image value through an NVarChar(100) output parameter and maps a
        /// database null to null.
        /// </summary>
        public string getProductImageByProductID(int productID)
        {
            string result = null;

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductImageByProductID]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter outputParam = cmd.Parameters.Add(new SqlParameter("ProductImage", SqlDbType.NVarChar, 100));
                outputParam.Direction = System.Data.ParameterDirection.Output;

                cmd.ExecuteNonQuery();

                result = (Convert.IsDBNull(outputParam.Value)) ? null : (string)outputParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return result;
        }

        /// <summary>
        /// Loads products for a supplier from a procedure that returns two result sets, then
        /// delegates row-to-object conversion to ProcessNonDiscontinuedImportedProduct.
        /// </summary>
        public System.Collections.Generic.List<Product> getNonDiscontinuedImportedProductBySupplierID(int supplierID)
        {
            System.Collections.Generic.List<Product> lstProduct = new System.Collections.Generic.List<Product>();

            DataSet ds = new DataSet();

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetNonDiscontinuedImportedProductBySupplierID]";

                cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));

                // Fill is given a command on an already open connection, so the adapter leaves
                // that connection open. It is closed by the finally block instead.
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // "Table" and "Table1" are the default names the adapter gives the first and
                // second result sets. The mappings rename them to the names
                // ProcessNonDiscontinuedImportedProduct looks up, so the procedure must return
                // products first and customers second.
                da.TableMappings.Add("Table", "Products");
                da.TableMappings.Add("Table1", "ProductPartnerCustomers");

                da.Fill(ds);

                // The list created at the top is replaced by the processed result whenever Fill
                // succeeds.
                lstProduct = ProcessNonDiscontinuedImportedProduct(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return lstProduct;
        }

        /// <summary>
        /// Turns the two filled tables into Product objects. It requires both "Products" and
        /// "ProductPartnerCustomers" tables in the DataSet, and it sets only the id, the
        /// under-supplier product id and the customer list on each product.
        /// </summary>
        public System.Collections.Generic.List<Product> ProcessNonDiscontinuedImportedProduct(DataSet ds)
        {
            System.Collections.Generic.List<Product> products = new System.Collections.Generic.List<Product>();
            Product product;

            // Each product row is handled in the order the procedure returned it, and an empty
            // Products table yields an empty list.
            foreach (DataRow dr in ds.Tables["Products"].Rows)
            {
                product = new Product()
                {
                    ProductID = (int)dr["ProductID"],
                    UndersupplierProductID = dr["UndersupplierProductID"].ToString(),
                    ProductCustomers = new Customers().ProcessImportedProductDataRows(ds.Tables["ProductPartnerCustomers"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])))
                };

                products.Add(product);
            }

            return products;
        }

        /// <summary>
        /// Runs NullifyDiscontinuedDateForProductSiblings for a product and returns true only for a
        /// return code of exactly 1.
        /// </summary>
        public bool nullifyDiscontinuedDateForProductSiblings(int productID)
        {
            int result = 0;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[NullifyDiscontinuedDateForProductSiblings]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter outputParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParam.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                result = (int)outputParam.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return (result == 1);
        }

        /// <summary>
        /// Discontinues a product and its siblings, then reports which ones were affected. The
        /// procedure returns rows, so it is run through an adapter instead of ExecuteNonQuery.
        /// </summary>
        public string discontinueProductAndSiblings(int productID)
        {
            string productsDiscontinued = "";

            DataSet ds = new DataSet();

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DiscontinueProductAndSiblings]";

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // The first result set is renamed to "Siblings" so the loop below can find it by
                // that name.
                da.TableMappings.Add("Table", "Siblings");

                da.Fill(ds);

                // The ProductIdManual values are joined with '#', the separator going before each
                // value once the string is non-empty. For example, rows A1, B2 and C3 give
                // "A1#B2#C3", and no rows give "".
                foreach (DataRow dr in ds.Tables["Siblings"].Rows)
                {
                    if (productsDiscontinued != "")
                        productsDiscontinued += "#";

                    productsDiscontinued += dr["ProductIdManual"].ToString();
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

            return productsDiscontinued;
        }

        /// <summary>
        /// Reads the name, manual product id and supplier id for one product image. The bool flag
        /// is sent as 1 or 0, and only the first row of the result is used.
        /// </summary>
        public ProductImageData GetProductImageData(int productImageID, bool isCustomerImage)
        {
            ProductImageData productImageData = new ProductImageData();
            DataSet ds = new DataSet();

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductImageData]";

                cmd.Parameters.Add(new SqlParameter("ProductImageID", productImageID));
                cmd.Parameters.Add(new SqlParameter("IsCustomerImage", (isCustomerImage) ? 1 : 0));

                // ExecuteReader runs on the connection opened above, and the reader must be closed
                // before that connection is reused.
                SqlDataReader dr = cmd.ExecuteReader();

                // When no row comes back, the method returns a new ProductImageData with its
                // default property values instead of null.
                if (dr.Read())
                {
                    // These direct casts require non-null values of the matching types in all
                    // three columns. A database null throws, and the exception is rethrown to the
                    // caller.
                    productImageData.ImageName = (string)dr["ImageName"];
                    productImageData.ProductIdManual = (string)dr["ProductIdManual"];
                    productImageData.SupplierID = (int)dr["SupplierID"];
                }

                // The reader is closed here, on the success path, before the finally block closes
                // the connection.
                dr.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return productImageData;
        }
    }
}
