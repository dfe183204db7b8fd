/*
 * Reads, creates, updates and deletes product sizes through SQL Server stored procedures, and also
 * maps size rows for product batches. Each database method opens a connection with OpenConnection
 * and releases it in a finally block with CloseConnection, so the connection is closed whether the
 * call succeeds or throws. Read methods fill a DataSet, mapping the first result set to a
 * "ProductSizes" table and the second to "Translations". ProcessDataSet relies on those table
 * names to build ProductSize objects and resolve each Name in the requested language. Create and
 * update send translations as a structured table parameter and turn the procedure's return value
 * into a message string.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace DataLayer
{
    public class ProductSizes : BaseClass
    {
        public ProductSizes()
        {

        }

        /// <summary>
        /// Get the list of product sizes
        /// If Supplier ID is NULL all Sizes returned (including deleted)
        /// </summary>
        /// <param name="languageCode"></param>
        /// <param name="translations"></param>
        /// <param name="supplierID"></param>
        /// <returns></returns>
        public List<ProductSize> getProductSizes(string languageCode, bool translations, int? supplierID, bool includeDeleted = false)
        {
            // Optional filters are added only when supplied. The literal "all" leaves out
            // LanguageCode, and a null supplierID leaves out SupplierID, so the procedure is
            // called without them. IncludeDeleted is always sent.
            var productSizes = new List<ProductSize>();
            DataSet ds = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetProductSizes]";

                if (languageCode != "all")
                    command.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (supplierID.HasValue)
                    command.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                command.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));

                var dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = command;
                // These mappings rename the first two result sets so that ProcessDataSet can find
                // them as "ProductSizes" and "Translations". Without them, Fill would name the
                // tables "Table" and "Table1".
                dataAdapter.TableMappings.Add("Table", "ProductSizes");
                dataAdapter.TableMappings.Add("Table1", "Translations");
                dataAdapter.Fill(ds);

                // Results are sorted by the resolved Name, so the order depends on languageCode.
                // Sizes whose Name stayed null sort first under the default string comparer.
                productSizes = ProcessDataSet(ds, languageCode, translations).OrderBy(o => o.Name).ToList();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(connection);
            }

            return productSizes;
        }

        /// <summary>
        /// Get the product size with a specific ID
        /// Returns null if product size not exist
        /// </summary>
        /// <param name="productSizeID"></param>
        /// <param name="languageCode"></param>
        /// <param name="translations"></param>
        /// <returns></returns>
        public ProductSize getProductSize(int productSizeID, string languageCode, bool translations)
        {
            // Calls the same GetProductSizes procedure, filtered by ProductSizeID; SupplierID and
            // IncludeDeleted are not sent. Only the first mapped size is returned, or null when no
            // rows come back.
            ProductSize productSize;
            DataSet ds = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetProductSizes]";
                command.Parameters.Add(new SqlParameter("ProductSizeID", productSizeID));

                if (languageCode != "all")
                    command.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                var dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = command;
                dataAdapter.TableMappings.Add("Table", "ProductSizes");
                dataAdapter.TableMappings.Add("Table1", "Translations");
                dataAdapter.Fill(ds);

                var getProductSizes = ProcessDataSet(ds, languageCode, translations);
                if (getProductSizes.Count > 0)
                    productSize = getProductSizes.First();
                else
                    productSize = null;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(connection);
            }

            return productSize;
        }

        /// <summary>
        /// Get the list of product sizes with Pagination
        /// If Supplier ID is NULL all Sizes returned (including deleted)
        /// </summary>
        /// <param name="languageCode"></param>
        /// <param name="translations"></param>
        /// <param name="supplierID"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="productSizeID"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<ProductSize> getProductSizesWithPagination(string languageCode, bool translations, int? supplierID, int? pageSize, int? pageIndex, int? productSizeID, bool includeDeleted = false, string name = null)
        {
            // Sends the same parameters as getProductSizes, plus paging and filter values, each
            // only when it has a value. name is sent whenever it is non-null, even if empty;
            // getSizesByName, by contrast, skips blank names.
            List<ProductSize> result = new List<ProductSize>();
            DataSet ds = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetProductSizesWithPagination]";

                if (languageCode != "all")
                    command.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (supplierID.HasValue)
                    command.Parameters.Add(new SqlParameter("SupplierID", supplierID));

                command.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));

                if (pageSize.HasValue)
                    command.Parameters.Add(new SqlParameter("PageSize", pageSize));
                if (pageIndex.HasValue)
                    command.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                if (productSizeID.HasValue)
                    command.Parameters.Add(new SqlParameter("ProductSizeID", productSizeID));
                if (name != null)
                    command.Parameters.Add(new SqlParameter("Name", name));

                var dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = command;
                dataAdapter.TableMappings.Add("Table", "ProductSizes");
                dataAdapter.TableMappings.Add("Table1", "Translations");
                dataAdapter.Fill(ds);

                // Sorting happens here on the rows that came back, so it orders only the requested
                // page. ProcessDataSet fills TotalItemsCount when the result includes that column.
                result = ProcessDataSet(ds, languageCode, translations).OrderBy(o => o.Name).ToList();

            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(connection);
            }

            return result;
        }

        /// <summary>
        /// Get the list of product sizes by name (partial text match)
        /// If Supplier ID is NULL all Sizes returned (including deleted)
        /// </summary>
        /// <param name="languageCode"></param>
        /// <param name="translations"></param>
        /// <param name="supplierID"></param>
        /// <returns></returns>
        public List<ProductSize> getSizesByName(string languageCode, bool translations, int? supplierID, string name, bool includeDeleted = false)
        {
            // Uses GetProductSizes with an optional Name filter. A null, empty or whitespace name
            // is not sent, and the call then carries the same parameters as getProductSizes.
            List<ProductSize> productSize;
            List<ProductSize> result = new List<ProductSize>();
            DataSet ds = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetProductSizes]";

                if (languageCode != "all")
                    command.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (supplierID.HasValue)
                    command.Parameters.Add(new SqlParameter("SupplierID", supplierID));

                command.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));
                if (!string.IsNullOrWhiteSpace(name))
                {
                    command.Parameters.Add(new SqlParameter("Name", name));
                }

                var dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = command;
                dataAdapter.TableMappings.Add("Table", "ProductSizes");
                dataAdapter.TableMappings.Add("Table1", "Translations");
                dataAdapter.Fill(ds);

                productSize = ProcessDataSet(ds, languageCode, translations).OrderBy(o => o.Name).ToList();
                // Drops sizes whose Name resolved to null or "" in the chosen language, so a size
                // without a name in that language is not returned.
                result = productSize.Where(o => o.Name != "" && o.Name != null).ToList();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(connection);
            }

            return result;
        }

        /// <summary>
        /// Process the returned the DataSet and return a list of ProductSize objects
        /// </summary>
        /// <param name="ds">the DataSet</param>
        /// <param name="languageCode">language request to return the data in</param>
        /// <param name="translations">return also the translations in other languages</param>
        /// <returns>a list of ProductSize objects</returns>
        public List<ProductSize> ProcessDataSet(DataSet ds, string languageCode, bool translations)
        {
            // languageCode must be non-null. Here "all" is matched in any letter case and replaced
            // by "en" for name resolution, so callers asking for every language still get a Name
            // in "en".
            var lstProductSizes = new List<ProductSize>();
            languageCode = languageCode.ToLower() == "all" ? "en" : languageCode;

            foreach (DataRow dr in ds.Tables["ProductSizes"].Rows)
            {
                // SupplierID stays null for DBNull. TotalItemsCount is read only when the
                // ProductSizes table has that column, and is 0 otherwise.
                ProductSize productSize = new ProductSize
                {
                    ProductSizeID = (int)dr["ProductSizeID"],
                    SupplierID = dr["SupplierID"] == DBNull.Value ? (int?)null : (int)dr["SupplierID"],
                    TotalItemsCount = ds.Tables["ProductSizes"].Columns.Contains("TotalItemsCount") ? (int)dr["TotalItemsCount"] : 0
                };

                if (translations == true)
                {
                    // DataTable.Select takes a filter expression string. For size 12 it becomes
                    // "ObjectID = 12", which selects that size's translation rows in every
                    // language.
                    var rows = ds.Tables["Translations"].Select(String.Format("ObjectID = {0}", (int)dr["ProductSizeID"]));
                    productSize.Translations = new Translations().ProcessDataRows(rows);
                }

                // Name is resolved only when the Translations table has at least one row;
                // otherwise it stays unset. DTHelper.DTTranslations receives the whole DataSet,
                // the size ID, the language and the property name "ProductSizeName".
                if (ds.Tables["Translations"].Rows.Count > 0)
                {
                    productSize.Name = DTHelper.DTTranslations(ds, (int)dr["ProductSizeID"], languageCode, "ProductSizeName");
                }

                lstProductSizes.Add(productSize);
            }

            return lstProductSizes;
        }

        /// <summary>
        /// Create product size
        /// </summary>
        /// <param name="productSize">Product size info</param>
        /// <returns>Error message if failed creating the product size</returns>
        public string createProductSize(ProductSize productSize)
        {
            // A null productSize returns null instead of a message string, so callers see null, ""
            // and text as three different results.
            string message = string.Empty;
            if (productSize == null)
                return null;

            int res;
            int? id = null;

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[CreateProductSize]";

                command.Parameters.Add(new SqlParameter("SupplierID", productSize.SupplierID));
                // Translations Table Structured Param
                if (productSize.Translations != null)
                {
                    // These columns define the row layout sent to the procedure. Values are added
                    // by position in Rows.Add, so the order of these columns and of the values
                    // below must match.
                    DataTable dtTranslations = new DataTable("Translations");
                    dtTranslations.Columns.Add("TranslationID");
                    dtTranslations.Columns.Add("LanguageID");
                    dtTranslations.Columns.Add("LanguageCode");
                    dtTranslations.Columns.Add("ObjectID");
                    dtTranslations.Columns.Add("ObjectType");
                    dtTranslations.Columns.Add("PropertyName");
                    dtTranslations.Columns.Add("PropertyValue");
                    dtTranslations.Columns.Add("ParentUID");
                    dtTranslations.Columns.Add("Action");

                    foreach (Translation t in productSize.Translations)
                    {
                        // New rows carry no TranslationID or ObjectID, because the size has no ID
                        // yet. Every row is marked "insert", and PropertyValue passes through
                        // Utils.EmptyString2DBNull.
                        dtTranslations.Rows.Add(null, t.LanguageID, t.LanguageCode, null, "ProductSizes", t.PropertyName, Utils.EmptyString2DBNull(t.PropertyValue), null, "insert");
                    }

                    SqlParameter param = command.Parameters.AddWithValue("TranslationsTableParameter", dtTranslations);
                    // Structured makes ADO.NET send the DataTable to the server as a table-valued
                    // parameter.
                    param.SqlDbType = SqlDbType.Structured;
                }

                // The new ID comes back through this output parameter and the status through the
                // return value. Both are read only after ExecuteNonQuery has run.
                SqlParameter productSizeId = command.Parameters.Add(new SqlParameter("ProductSizeID", SqlDbType.Int));
                productSizeId.Direction = ParameterDirection.Output;
                SqlParameter retVal = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();
                // A DBNull output leaves id null, and a null int? prints as empty text in the
                // success message.
                id = Convert.IsDBNull(productSizeId.Value) ? (int?)null : (int)productSizeId.Value;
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

            // Return value 0 means the size was created and 2 means a duplicate name; any other
            // value leaves the message empty. Example: 0 with ID 37 gives "Size successfully
            // created (ProductSizeID = 37)".
            if (res == 0)
                message = "Size successfully created (ProductSizeID = " + id.ToString() + ")";
            else if (res == 2)
                message = "ErrorDuplicateName";

            return message;
        }

        /// <summary>
        /// update product size required and translations properties
        /// </summary>
        /// <param name="productSize">Product Size Info</param>
        /// <param name="productSizeID">Product Size ID</param>
        /// <returns>Error message if failed to interact with the database</returns>
        public string updateProductSize(ProductSize productSize, int productSizeID)
        {
            string message = string.Empty;
            if (productSize == null)
                return null;

            int res = 0;
            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[UpdateProductSize]";

                command.Parameters.Add(new SqlParameter("ProductSizeID", productSizeID));
                // Translations Table Structured Param
                if (productSize.Translations != null)
                {
                    DataTable dtTranslations = new DataTable("Translations");
                    dtTranslations.Columns.Add("TranslationID");
                    dtTranslations.Columns.Add("LanguageID");
                    dtTranslations.Columns.Add("LanguageCode");
                    dtTranslations.Columns.Add("ObjectID");
                    dtTranslations.Columns.Add("ObjectType");
                    dtTranslations.Columns.Add("PropertyName");
                    dtTranslations.Columns.Add("PropertyValue");
                    dtTranslations.Columns.Add("ParentUID");
                    dtTranslations.Columns.Add("Action");

                    foreach (Translation t in productSize.Translations)
                    {
                        // Each row keeps its TranslationID and takes ObjectID from productSizeID.
                        // Its Action is t.Action lower-cased, whereas creation always sends
                        // "insert".
                        dtTranslations.Rows.Add(t.TranslationID, t.LanguageID, t.LanguageCode, productSizeID, "ProductSizes", t.PropertyName, Utils.EmptyString2DBNull(t.PropertyValue), null, t.Action.ToString().ToLower());
                    }
                    SqlParameter param = command.Parameters.AddWithValue("TranslationsTableParameter", dtTranslations);
                    param.SqlDbType = SqlDbType.Structured;
                }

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

            // Success codes differ from creation: 1 means updated, 0 means the record was not
            // found and 2 means a duplicate name. Any other value gives an empty message.
            if (res == 1)
                message = "Size successfully updated";
            else if (res == 0)
                message = "ErrorRecordNotExist";
            else if (res == 2)
                message = "ErrorDuplicateName";

            return message;
        }

        /// <summary>
        /// Delete a Product Size by its ID (and all its translations)
        /// </summary>
        /// <param name="productSizeID">ID of the product size to be deleted</param>
        /// <returns>Ture if succeeded, false otherwise</returns>
        public bool deleteProductSize(int productSizeID)
        {
            // The procedure's return value is read as a count. Only exactly 1 yields true; 0 or
            // any other value yields false.
            int count = 0;

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[DeleteProductSize]";

                command.Parameters.Add(new SqlParameter("ProductSizeID", productSizeID));

                SqlParameter retVal = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();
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

            return count == 1 ? true : false;
        }

        /// <summary>
        /// Maps product-to-size link rows that already carry the size name. ProductID,
        /// ProductSizeID and MOQ must be non-null ints, and a DBNull ProductSizeName gives a null
        /// Name.
        /// </summary>
        public List<Product_ProductSize> ProcessProductDataRows(IEnumerable<DataRow> rows)
        {
            var lstProductSizes = new List<Product_ProductSize>();
            foreach (DataRow dr in rows)
            {
                Product_ProductSize productSize = new Product_ProductSize
                {
                    ProductID = (int)dr["ProductID"],
                    ProductSizeID = (int)dr["ProductSizeID"],
                    MOQ = (int)dr["MOQ"],

                    Name = dr["ProductSizeName"] != DBNull.Value ? dr["ProductSizeName"].ToString() : null
                };

                lstProductSizes.Add(productSize);
            }

            return lstProductSizes;
        }

        /// <summary>
        /// Get the list of product sizes
        /// </summary>
        /// <param name="languageCode"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        public List<ProductBatchSize> getProductBatchSizes(string languageCode, ProductBatchColorsSizesRequest request)
        {
            // LanguageCode is sent as given, without the "all" check the other reads apply.
            // request must be non-null, and its single ProductID is sent as a one-row ProductIDs
            // table parameter.
            var productBatchSizes = new List<ProductBatchSize>();
            DataSet ds = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetProductBatchSizes]";

                command.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (request.CustomerID.HasValue)
                    command.Parameters.Add(new SqlParameter("CustomerID", request.CustomerID));

                DataTable dtProducts = new DataTable("Products");
                dtProducts.Columns.Add("ProductID");

                dtProducts.Rows.Add(request.ProductID);

                SqlParameter param = command.Parameters.AddWithValue("ProductIDs", dtProducts);
                param.SqlDbType = SqlDbType.Structured;

                var dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = command;
                dataAdapter.TableMappings.Add("Table", "ProductBatchSizes");
                // The second result set holds future stock rows. Both tables are passed to
                // ProcessProductBatchSizesDataSet as row arrays from Select().
                dataAdapter.TableMappings.Add("Table1", "ProductBatchSizesFutureStocks");
                dataAdapter.Fill(ds);

                productBatchSizes = ProcessProductBatchSizesDataSet(ds.Tables["ProductBatchSizes"].Select(), ds.Tables["ProductBatchSizesFutureStocks"].Select());
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(connection);
            }

            return productBatchSizes;
        }

        /// <summary>
        /// Process the returned the DataSet and return a list of ProductBatchSize objects
        /// </summary>
        /// <param name="rowsSizes">the DataSet</param>
        /// <param name="rowsFutureStocks">Future Stock Details</param>
        /// <returns>a list of ProductBatchSize objects</returns>
        public List<ProductBatchSize> ProcessProductBatchSizesDataSet(IEnumerable<DataRow> rowsSizes, IEnumerable<DataRow> rowsFutureStocks)
        {
            // For each size row, the image URL is the FilesURL40 app setting followed by
            // "ProductImages/", SupplierID, ProductIdManual and ImageName, separated by slashes.
            // Example: SupplierID 7, ProductIdManual AB12 and ImageName a.jpg give the setting
            // plus "ProductImages/7/AB12/a.jpg". The string cast needs a non-null ImageName.
            var lstProductBatchSizes = new List<ProductBatchSize>();
            ProductBatchSize iters;

            foreach (DataRow dr in rowsSizes)
            {
                ProductBatchSize productBatchSize = new ProductBatchSize();

                productBatchSize.ProductID = (int)dr["ProductID"];
                productBatchSize.ProductIdManual = dr["ProductIdManual"].ToString();
                productBatchSize.ImageURL = System.Configuration.ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + (string)dr["ImageName"];
                productBatchSize.ProductSizeID = (int)dr["ProductSizeID"];
                productBatchSize.MOQ = (int)dr["MOQ"];
                // A DBNull TotalStockBalance gives null, which stays distinct from a balance of
                // zero.
                productBatchSize.StockBalance = dr["TotalStockBalance"] == DBNull.Value ? (int?)null : (int?)dr["TotalStockBalance"];
                productBatchSize.Name = dr["SizeName"].ToString();

                iters = productBatchSize;

                // Future stock rows are matched to this size by ProductSizeID. When
                // rowsFutureStocks is null, each size gets an empty list instead of null.
                if (rowsFutureStocks != null)
                {
                    iters.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(rowsFutureStocks.Where(x => (int)x["ProductSizeID"] == (int)dr["ProductSizeID"]), null, null, false);
                }
                else
                {
                    iters.ProductFutureStock = new List<Models.Product_FutureStock>();
                }

                lstProductBatchSizes.Add(iters);
            }

            return lstProductBatchSizes;
        }

        /// <summary>
        /// Process the returned the DataSet and return a list of ProductBatchSize objects
        /// </summary>
        /// <param name="rows">the DataSet rows</param>
        /// <returns>a list of ProductBatchSize objects</returns>
        public List<ProductBatchSize> ProcessBatchColorAvalableSizesDataRows(IEnumerable<DataRow> rows)
        {
            // Applies the same mapping as ProcessProductBatchSizesDataSet, but reads the
            // StockBalance column instead of TotalStockBalance and attaches no future stock list.
            var lstProductBatchSizes = new List<ProductBatchSize>();
            ProductBatchSize iters;

            foreach (DataRow dr in rows)
            {
                ProductBatchSize productBatchSize = new ProductBatchSize();

                productBatchSize.ProductID = (int)dr["ProductID"];
                productBatchSize.ProductIdManual = dr["ProductIdManual"].ToString();
                productBatchSize.ImageURL = System.Configuration.ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + (string)dr["ImageName"];
                productBatchSize.ProductSizeID = (int)dr["ProductSizeID"];
                productBatchSize.MOQ = (int)dr["MOQ"];
                productBatchSize.StockBalance = dr["StockBalance"] == DBNull.Value ? (int?)null : (int?)dr["StockBalance"];
                productBatchSize.Name = dr["SizeName"].ToString();

                iters = productBatchSize;
                lstProductBatchSizes.Add(iters);
            }

            return lstProductBatchSizes;
        }
    }
}
