/*
 * Wraps the product batch stored procedures: a paged search that returns batches with their
 * products, plus create, update, delete, and adding or removing one product. Every method opens a
 * connection from the base class, runs one stored procedure and calls CloseConnection in a finally
 * block. The search fills a two-table DataSet, and ProcessDataSet joins the two tables in memory
 * by ProductBatchID. The write methods read the procedure's RETURN value and turn known codes into
 * fixed message strings. Any code they do not map comes back as an empty string.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
    public class ProductBatches : BaseClass
    {
        public ProductBatches()
        {
        }

        /// <summary>
        /// Get the list of product batches with Pagination, each with its products
        /// </summary>
        public List<ProductBatch> getProductBatchesWithPagination(int? pageSize, int? pageIndex, int? supplierID, int? productBatchID, string productIdManual, string batchCode, int? customerID, bool includeDeleted = false)
        {
            List<ProductBatch> productBatches = new List<ProductBatch>();
            DataSet ds = new DataSet();

            // OpenConnection runs before the try. Once the connection exists, the finally block
            // closes it on both the success path and the rethrow path.
            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetProductBatches]";

                // Each optional filter is added only when it has a value, and strings only when
                // they are not blank. An absent filter leaves the procedure to use its own
                // default. For example, pageSize null and supplierID 4 sends SupplierID,
                // IncludeDeleted and any other filters that are set, but no PageSize.
                if (pageSize.HasValue)
                    command.Parameters.Add(new SqlParameter("PageSize", pageSize));
                if (pageIndex.HasValue)
                    command.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                if (supplierID.HasValue)
                    command.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                if (productBatchID.HasValue)
                    command.Parameters.Add(new SqlParameter("ProductBatchID", productBatchID));
                if (!string.IsNullOrWhiteSpace(productIdManual))
                    command.Parameters.Add(new SqlParameter("ProductIdManual", productIdManual));
                if (!string.IsNullOrWhiteSpace(batchCode))
                    command.Parameters.Add(new SqlParameter("BatchCode", batchCode));
                if (customerID.HasValue)
                    command.Parameters.Add(new SqlParameter("CustomerID", customerID));
                // IncludeDeleted is the only parameter sent on every call, with false when the
                // caller does not pass it.
                command.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));

                var dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = command;
                // SqlDataAdapter names the first and second result sets Table and Table1. These
                // mappings rename them so ProcessDataSet can find the batches and their product
                // rows by name. The procedure must return both result sets in that order;
                // otherwise the ProductBatchProducts table is never created and ProcessDataSet
                // fails on the null lookup.
                dataAdapter.TableMappings.Add("Table", "ProductBatches");
                dataAdapter.TableMappings.Add("Table1", "ProductBatchProducts");
                dataAdapter.Fill(ds);

                productBatches = ProcessDataSet(ds);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(connection);
            }

            return productBatches;
        }

        /// <summary>
        /// Process the returned the DataSet and return a list of ProductBatch objects
        /// </summary>
        public List<ProductBatch> ProcessDataSet(DataSet ds)
        {
            var lstProductBatches = new List<ProductBatch>();

            // Each batch row becomes one ProductBatch, in the order the procedure returned the
            // rows. Its products come from filtering the second table on the same ID. For example,
            // batch 7 builds the filter expression ProductBatchID = 7 and receives only the child
            // rows that carry 7.
            foreach (DataRow dr in ds.Tables["ProductBatches"].Rows)
            {
                // ProductBatchID is unboxed directly, so it must be a non-NULL int. BatchCode
                // turns a database NULL into an empty string through DBNull.ToString, while Name
                // and CompanyName keep NULL as null. A batch with no product rows passes an empty
                // DataRow array to ProcessProductBatchDataRows.
                ProductBatch productBatch = new ProductBatch
                {
                    ProductBatchID = (int)dr["ProductBatchID"],
                    BatchCode = dr["BatchCode"].ToString(),
                    SupplierID = dr["SupplierID"] == DBNull.Value ? (int?)null : (int)dr["SupplierID"],
                    CustomerID = dr["CustomerID"] == DBNull.Value ? (int?)null : (int)dr["CustomerID"],
                    Name = dr["Name"] == DBNull.Value ? null : dr["Name"].ToString(),
                    CompanyName = dr["CompanyName"] == DBNull.Value ? null : dr["CompanyName"].ToString(),
                    TotalItemsCount = dr["TotalItemsCount"] == DBNull.Value ? (int?)null : (int)dr["TotalItemsCount"],
                    Products = new ProductsPreview().ProcessProductBatchDataRows(ds.Tables["ProductBatchProducts"].Select(String.Format("ProductBatchID = {0}", (int)dr["ProductBatchID"])))
                };

                lstProductBatches.Add(productBatch);
            }

            return lstProductBatches;
        }

        /// <summary>
        /// Create product batch
        /// </summary>
        /// <param name="productBatch">Product batch info</param>
        /// <returns>Error message if failed creating the product batch</returns>
        public string createProductBatch(ProductBatch productBatch)
        {
            string message = string.Empty;
            // A null batch returns null without a database call. Callers can therefore see three
            // outcomes: null, an empty string for an unmapped code, or a message.
            if (productBatch == null)
                return null;

            int res;
            int? id = null;

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[CreateProductBatch]";

                command.Parameters.Add(new SqlParameter("BatchCode", productBatch.BatchCode));
                // SupplierID, CustomerID and Name may be null. A SqlParameter whose Value is null
                // is sent as an omitted parameter, so the procedure's default applies rather than
                // SQL NULL.
                command.Parameters.Add(new SqlParameter("SupplierID", productBatch.SupplierID));
                command.Parameters.Add(new SqlParameter("CustomerID", productBatch.CustomerID));
                command.Parameters.Add(new SqlParameter("Name", productBatch.Name));

                // The procedure fills the ProductBatchID output parameter with the new batch's ID.
                // @ReturnVal captures the integer the procedure RETURNs. Both values are readable
                // only after ExecuteNonQuery has run.
                SqlParameter productBatchId = command.Parameters.Add(new SqlParameter("ProductBatchID", SqlDbType.Int));
                productBatchId.Direction = ParameterDirection.Output;
                SqlParameter retVal = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();
                // A DBNull output becomes null. The ID is used only inside the success message.
                id = Convert.IsDBNull(productBatchId.Value) ? (int?)null : (int)productBatchId.Value;
                res = (int)retVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(connection);
            }

            // Here success is return code 0, while the update and add methods treat 1 as success.
            // For example, code 0 with ID 15 yields Batch successfully created (ProductBatchID =
            // 15). Code 2 yields ErrorDuplicateName, and any other code returns the empty string.
            if (res == 0)
                message = "Batch successfully created (ProductBatchID = " + id.ToString() + ")";
            else if (res == 2)
                message = "ErrorDuplicateName";

            return message;
        }

        /// <summary>
        /// Update product batch
        /// </summary>
        /// <param name="productBatch">Product batch info, with its ProductBatchID</param>
        /// <returns>Error message if failed to interact with the database</returns>
        public string updateProductBatch(ProductBatch productBatch)
        {
            string message = string.Empty;
            // A null batch returns null without touching the database, as in createProductBatch.
            if (productBatch == null)
                return null;

            int res = 0;
            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[UpdateProductBatch]";

                // ProductBatchID identifies the batch. The other four values are passed the same
                // way as in createProductBatch, and nulls are sent as omitted parameters.
                command.Parameters.Add(new SqlParameter("ProductBatchID", productBatch.ProductBatchID));
                command.Parameters.Add(new SqlParameter("BatchCode", productBatch.BatchCode));
                command.Parameters.Add(new SqlParameter("SupplierID", productBatch.SupplierID));
                command.Parameters.Add(new SqlParameter("CustomerID", productBatch.CustomerID));
                command.Parameters.Add(new SqlParameter("Name", productBatch.Name));

                SqlParameter retVal = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();
                res = (int)retVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(connection);
            }

            // Code 1 means updated, 0 gives ErrorRecordNotExist and 2 gives ErrorDuplicateName;
            // any other value returns the empty string. res starts at 0, but the return value
            // always replaces it, because exceptions are rethrown before this point.
            if (res == 1)
                message = "Batch successfully updated";
            else if (res == 0)
                message = "ErrorRecordNotExist";
            else if (res == 2)
                message = "ErrorDuplicateName";

            return message;
        }

        /// <summary>
        /// Delete a Product Batch by its ID
        /// </summary>
        /// <param name="productBatchID">ID of the product batch to be deleted</param>
        /// <returns>True if succeeded, false otherwise</returns>
        public bool deleteProductBatch(int productBatchID)
        {
            int count = 0;

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[DeleteProductBatch]";

                command.Parameters.Add(new SqlParameter("ProductBatchID", productBatchID));

                SqlParameter retVal = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();
                // The local named count holds the procedure's RETURN value, not the affected-row
                // count that ExecuteNonQuery returns.
                count = (int)retVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(connection);
            }

            // Only a return value of exactly 1 counts as success. A 0, a 2 or any other code gives
            // false.
            return count == 1 ? true : false;
        }

        /// <summary>
        /// Add product to product batch
        /// </summary>
        /// <returns>Error code if the product cannot be added</returns>
        public string addProductToProductBatch(int productBatchID, int productID)
        {
            string message = string.Empty;
            int res = 0;

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[AddProductToProductBatch]";

                command.Parameters.Add(new SqlParameter("ProductBatchID", productBatchID));
                command.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter retVal = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();
                res = (int)retVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(connection);
            }

            // Code 1 is success, and codes 2, 3 and 4 map to the duplicate, multiple-colors and
            // multiple-sizes error strings. Any other code, including 0, returns an empty string.
            if (res == 1)
                message = "Product successfully added to batch";
            else if (res == 2)
                message = "ErrorDuplicate";
            else if (res == 3)
                message = "ErrorMultipleColors";
            else if (res == 4)
                message = "ErrorMultipleSizes";

            return message;
        }

        /// <summary>
        /// Remove product from product batch
        /// </summary>
        /// <returns>Error code if the product cannot be removed</returns>
        public string removeProductFromProductBatch(int productBatchID, int productID)
        {
            string message = string.Empty;
            int res = 0;

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[RemoveProductFromProductBatch]";

                command.Parameters.Add(new SqlParameter("ProductBatchID", productBatchID));
                command.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter retVal = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();
                res = (int)retVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(connection);
            }

            // This procedure uses a different code range. Codes 10 to 12 map to batch-missing,
            // product-missing and not-a-member errors, and 1 is success. Anything else returns an
            // empty string.
            if (res == 10)
                message = "ErrorBatchNotExist";
            else if (res == 11)
                message = "ErrorProductNotExist";
            else if (res == 12)
                message = "ErrorProductNotAMember";
            else if (res == 1)
                message = "Product successfully removed from batch";

            return message;
        }
    }
}
