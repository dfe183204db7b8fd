/*
 * Reads and writes product blocks through SQL Server stored procedures, using the connection
 * helpers inherited from BaseClass. The two query methods fill a DataSet with up to twelve result
 * sets, renamed by table mappings, and hand it to ProcessDataSet. ProcessDataSet turns each block
 * row into a ProductBlock with its products, optional translations and a localized name. Each
 * command method runs one procedure and reads either its return value or an output parameter.
 * Product ID lists and translations travel as table-valued parameters. Every public method except
 * ProcessDataSet closes its connection in a finally block, so the connection is released even when
 * the procedure throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Models;

namespace DataLayer
{
    /// <summary>
    /// Data access class for product blocks; holds no fields of its own, so each call opens and
    /// closes its own connection.
    /// </summary>
    public class ProductBlocks : BaseClass
    {
        public ProductBlocks() : base() { }

        #region Queries
        /// <summary>
        /// Loads every block visible to the caller, with products, prices and translations, and
        /// passes no paging values to ProcessDataSet.
        /// </summary>
        public List<ProductBlock> getProductBlocks(string languageCode, bool translations, bool admin, int? currencyID, int? customerID, bool filterBatchProducts, int? numOfProductsPerBlock, int? userID, int? CampaignId, bool? IsChildShop)
        {
            List<ProductBlock> productBlocks = new List<ProductBlock>();
            DataSet ds = new DataSet();
            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                // A null IsChildShop counts as false here, because the comparison with true fails,
                // so the ordinary procedure is used.
                if (IsChildShop == true)
                {
                    cmd.CommandText = "[dbo].[GetChildProductBlocks]";
                    // CampaignId is sent only to the child-shop procedure; the ordinary procedure
                    // never receives it.
                    cmd.Parameters.Add(new SqlParameter("CampaignId", CampaignId));

                }
                else
                {
                    cmd.CommandText = "[dbo].[GetProductBlocks]";

                }
                // The value "all" means no language filter, so the LanguageCode parameter is left
                // out entirely rather than sent as "all".
                if (languageCode != "all")
                    cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (currencyID != null)
                    cmd.Parameters.Add(new SqlParameter("CurrencyID", currencyID));
                if (customerID != null)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("isAdmin", admin));
                // FilterBatchProducts is sent as the integer 1 or 0, while isAdmin goes as a bool.
                cmd.Parameters.Add(new SqlParameter("FilterBatchProducts", filterBatchProducts ? 1 : 0));
                // Optional filters are added only when they have a value, so an absent argument
                // means the parameter is not sent at all.
                if (numOfProductsPerBlock != null)
                    cmd.Parameters.Add(new SqlParameter("NumOfProductsPerBlock", numOfProductsPerBlock));
                if (userID != null)
                    cmd.Parameters.Add(new SqlParameter("UserID", userID));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // The procedure returns unnamed result sets that arrive as Table, Table1 and so
                // on; these mappings rename them by position. ProcessDataSet and the product
                // preview code look tables up by these names, so the procedure's result-set order
                // must match this list.
                da.TableMappings.Add("Table", "ProductBlocks");
                da.TableMappings.Add("Table1", "ProductBlocksProducts");
                da.TableMappings.Add("Table2", "ProductPrices");
                da.TableMappings.Add("Table3", "CustomerProductFixedLogos");
                da.TableMappings.Add("Table4", "ProductPrintPrices");
                da.TableMappings.Add("Table5", "ProductionLinePrices");
                da.TableMappings.Add("Table6", "ProductionLinePrintPrices");
                da.TableMappings.Add("Table7", "Translations");
                da.TableMappings.Add("Table8", "ProductColors");
                da.TableMappings.Add("Table9", "ProductFutureStocks");
                da.TableMappings.Add("Table10", "ParentProductFutureStocks");
                da.TableMappings.Add("Table11", "ProductDownloads");
                // The connection is already open, so Fill leaves it open and the finally block
                // below closes it.
                da.Fill(ds);

                productBlocks = ProcessDataSet(ds, languageCode, translations, null, null, true, admin);
            }

            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                // Runs on success and on failure, so the connection is never left open.
                CloseConnection(cn);
            }

            return productBlocks;
        }

        /// <summary>
        /// Loads one block by ID, optionally paged, by calling the same procedure as
        /// getProductBlocks with a ProductBlockID filter.
        /// </summary>
        public ProductBlock getProductBlock(int productBlockID, int? pageSize, int? pageIndex,
            string languageCode, bool translations, bool admin, int? currencyID, int? customerID,
            bool filterBatchProducts, int? userID)
        {
            ProductBlock productBlock;
            DataSet ds = new DataSet();
            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductBlocks]";
                // ProductBlockID is always sent here, which limits the procedure's result to the
                // single requested block.
                cmd.Parameters.Add(new SqlParameter("ProductBlockID", productBlockID));
                // PageSize and PageIndex are sent only when supplied; ProcessDataSet copies them
                // onto the block only if both are present.
                if (pageSize != null)
                    cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                if (pageIndex != null)
                    cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                if (languageCode != "all")
                    cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (currencyID != null)
                    cmd.Parameters.Add(new SqlParameter("CurrencyID", currencyID));
                if (customerID != null)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("isAdmin", admin));
                cmd.Parameters.Add(new SqlParameter("FilterBatchProducts", filterBatchProducts ? 1 : 0));
                if (userID != null)
                    cmd.Parameters.Add(new SqlParameter("UserID", userID));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "ProductBlocks");
                da.TableMappings.Add("Table1", "ProductBlocksProducts");
                da.TableMappings.Add("Table2", "ProductPrices");
                da.TableMappings.Add("Table3", "CustomerProductFixedLogos");
                da.TableMappings.Add("Table4", "ProductPrintPrices");
                da.TableMappings.Add("Table5", "ProductionLinePrices");
                da.TableMappings.Add("Table6", "ProductionLinePrintPrices");
                da.TableMappings.Add("Table7", "Translations");
                da.TableMappings.Add("Table8", "ProductColors");
                da.TableMappings.Add("Table9", "ProductFutureStocks");
                da.TableMappings.Add("Table10", "ParentProductFutureStocks");
                da.TableMappings.Add("Table11", "ProductDownloads");
                da.Fill(ds);

                // Returns null not only when the ID does not exist but also when a non-admin asks
                // for a block with zero products, because ProcessDataSet drops such blocks.
                var productBlocks = ProcessDataSet(ds, languageCode, translations, pageSize, pageIndex, false, admin);
                if (productBlocks.Count > 0)
                    productBlock = productBlocks.First();
                else
                    productBlock = null;


            }

            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                CloseConnection(cn);
            }

            return productBlock;
        }


        /// <summary>
        /// Builds ProductBlock objects from a DataSet whose tables carry the names set by the query
        /// methods. Child rows are matched to each block by filtering on its ProductBlockID, for
        /// example Select("ProductBlockID = 7") for block 7. Non-nullable columns are cast
        /// directly, so a DBNull in ProductBlockID, CustomerID or NumberOfProducts throws an
        /// InvalidCastException.
        /// </summary>
        public List<ProductBlock> ProcessDataSet(DataSet ds, string languageCode,
            bool translations, int? pageSize, int? pageIndex, bool randomizeOrderOfProducts, bool isAdmin)
        {
            List<ProductBlock> productBlocks = new List<ProductBlock>();
            // One ProductBlock is built for each row of the ProductBlocks table; the other tables
            // hold child rows for all blocks together.
            foreach (DataRow dr in ds.Tables["ProductBlocks"].Rows)
            {
                // The image URL is the FilesURL40 app setting plus "/ProductBlocks/" plus the
                // image name, for example "a.png" gives "<FilesURL40>/ProductBlocks/a.png"; if the
                // setting is missing, null concatenates as empty and the result is
                // "/ProductBlocks/a.png".
                ProductBlock productBlock = new ProductBlock()
                {
                    ProductBlockID = (int)dr["ProductBlockID"],
                    CustomerID = (int)dr["CustomerID"],
                    ImageName = dr["ImageName"] == DBNull.Value ? null : dr["ImageName"].ToString(),
                    ImageURL = dr["ImageName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "/ProductBlocks/" + (string)dr["ImageName"],
                    VisibleFrom = dr["VisibleFrom"] == DBNull.Value ? null : (DateTime?)dr["VisibleFrom"],
                    IsVisible = dr["IsVisible"] == DBNull.Value ? null : (bool?)dr["IsVisible"],
                    VisibleTo = dr["VisibleTo"] == DBNull.Value ? null : (DateTime?)dr["VisibleTo"],
                    BlockColor = dr["BlockColor"] == DBNull.Value ? null : dr["BlockColor"].ToString(),
                    TextColor = dr["TextColor"] == DBNull.Value ? null : dr["TextColor"].ToString(),
                    TotalItemsCount = dr["TotalItemsCount"] == DBNull.Value ? null : (int?)dr["TotalItemsCount"],
                    NumberOfProducts = (int)dr["NumberOfProducts"],

                    Products = new ProductsPreview().ProcessProductBlockDataRows(
                    ds.Tables["ProductBlocksProducts"].Select(string.Format("ProductBlockID = {0}", (int)dr["ProductBlockID"])),
                    ds.Tables["ProductPrices"].Select(string.Format("ProductBlockID = {0}", (int)dr["ProductBlockID"])),
                            ds.Tables["ProductionLinePrices"].Select(string.Format("ProductBlockID = {0}", (int)dr["ProductBlockID"])),
                    ds,
                    (int)dr["ProductBlockID"])

                };

                // Paging values are stored only when both are present; one of them alone is
                // ignored.
                if (pageSize != null && pageIndex != null)
                {
                    productBlock.ProductsPageIndex = pageIndex;
                    productBlock.ProductsPageSize = pageSize;
                }

                // Products are sorted by Name ascending, replacing whatever order the product rows
                // arrived in.
                productBlock.Products = productBlock.Products.OrderBy(a => a.Name).ToList();
                // start and end are set to 0 and 5 for every block, whatever the product count.
                productBlock.start = 0;
                productBlock.end = 5;

                // The translations flag only controls whether the full list is attached; the name
                // lookup below runs either way.
                if (translations)
                {
                    productBlock.Translations = new Translations().
                    ProcessDataRows(ds.Tables["Translations"].
                    Select(string.Format("ObjectID = {0}", (int)dr["ProductBlockID"])));
                }

                // The name is taken from the first translation row for this block, the requested
                // language and the ProductBlockName property. When no row matches, indexing [0]
                // throws, the exception is swallowed and Name is left unset; with languageCode
                // "all" a match needs a row whose LanguageCode is literally 'all'.
                if (ds.Tables["Translations"].Rows.Count > 0)
                {
                    try
                    {
                        productBlock.Name = ds.Tables["Translations"]
                        .Select(string.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ProductBlockName'",
                        (int)dr["ProductBlockID"], languageCode))[0]["PropertyValue"].ToString();
                    }
                    catch
                    {
                        // do nothing
                    }
                }

                // Blocks with no products are dropped for non-admin callers; for example a block
                // with NumberOfProducts 0 is kept only when isAdmin is true.
                if ((productBlock.NumberOfProducts > 0) || isAdmin)
                {
                    productBlocks.Add(productBlock);
                }
            }

            return productBlocks;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Removes several products from one block in a single procedure call and returns true when
        /// the procedure's return value is above zero.
        /// </summary>
        public bool bulkRemoveProductFromProductBlock(int productBlockID, CommonBulkAction cb)
        {
            int ret = 0;
            SqlConnection cn = OpenConnection();
            try
            {

                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[RemoveBulkProductFromBlock]";
                cmd.Parameters.Add(new SqlParameter("ProductBlockID", productBlockID));

                // When ListOfID is null the table parameter is not sent at all, so the procedure
                // receives only the block ID.
                if (cb.ListOfID != null)
                {
                    // The single column is added without a type, so the DataTable stores each
                    // product ID as a string.
                    DataTable ids = new DataTable("Ids");
                    ids.Columns.Add("Ids");
                    foreach (int productID in cb.ListOfID)
                    {
                        ids.Rows.Add(new object[] { productID });
                    }

                    // Setting SqlDbType.Structured makes the DataTable travel as a table-valued
                    // parameter; its column layout must match the table type the procedure
                    // declares.
                    SqlParameter tvparamId = cmd.Parameters.AddWithValue("ProductIDTableParam", ids);
                    tvparamId.SqlDbType = SqlDbType.Structured;
                }

                // A ReturnValue parameter captures the integer the procedure returns, which is
                // what decides the method's result.
                SqlParameter errorCode = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                errorCode.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                ret = (int)errorCode.Value;

            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                CloseConnection(cn);
            }
            return (ret > 0);

        }
        /// <summary>
        /// Adds several products to one block and returns the procedure's return value unchanged,
        /// or -1 on a duplicate key.
        /// </summary>
        public int bulkAddToProductBlock(int productBlockID, CommonBulkAction cb)
        {
            int ret = 0;
            SqlConnection cn = OpenConnection();
            try
            {

                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddBulkProductToBlock]";
                cmd.Parameters.Add(new SqlParameter("ProductBlockID", productBlockID));

                if (cb.ListOfID != null)
                {
                    DataTable ids = new DataTable("Ids");
                    ids.Columns.Add("Ids");
                    foreach (int productID in cb.ListOfID)
                    {
                        ids.Rows.Add(new object[] { productID });
                    }

                    SqlParameter tvparamId = cmd.Parameters.AddWithValue("ProductIDTableParam", ids);
                    tvparamId.SqlDbType = SqlDbType.Structured;
                }

                SqlParameter errorCode = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                errorCode.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                ret = (int)errorCode.Value;

            }
            catch (Exception exc)
            {
                // A unique-key violation from SQL Server has "duplicate key" in its message; it is
                // turned into -1 so the caller gets a code instead of an exception. Any other
                // error is rethrown.
                if (exc.Message.Contains("duplicate key"))
                {
                    ret = -1;
                }
                else
                {
                    throw exc;
                }

            }
            finally
            {
                CloseConnection(cn);
            }
            return ret;

        }
        /// <summary>
        /// Creates a block with its translations and returns the new ID from the output parameter,
        /// or null when the input is null or the procedure leaves the output as DBNull.
        /// </summary>
        public int? createProductBlock(ProductBlock productBlock)
        {
            if (productBlock == null)
                return null;

            int? retProductBlockID = null;
            SqlConnection cn = OpenConnection();
            try
            {

                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateProductBlock]";
                // CustomerID is set only here on create; updateProductBlock does not send it.
                cmd.Parameters.Add(new SqlParameter("CustomerID", productBlock.CustomerID));
                cmd.Parameters.Add(new SqlParameter("ImageName", productBlock.ImageName));
                cmd.Parameters.Add(new SqlParameter("VisibleFrom", productBlock.VisibleFrom));
                cmd.Parameters.Add(new SqlParameter("IsVisible", productBlock.IsVisible));
                cmd.Parameters.Add(new SqlParameter("VisibleTo", productBlock.VisibleTo));
                cmd.Parameters.Add(new SqlParameter("BlockColor", productBlock.BlockColor));
                cmd.Parameters.Add(new SqlParameter("TextColor", productBlock.TextColor));
                if (productBlock.Translations != null)
                {
                    DataTable translations = new DataTable("Translations");
                    // Table-valued parameter columns are matched by position, so this column order
                    // must match the procedure's table type and the row arrays below.
                    translations.Columns.Add("TranslationID");
                    translations.Columns.Add("LanguageID");
                    translations.Columns.Add("LanguageCode");
                    translations.Columns.Add("ObjectID");
                    translations.Columns.Add("ObjectType");
                    translations.Columns.Add("PropertyName");
                    translations.Columns.Add("PropertyValue");
                    translations.Columns.Add("ParentUID");
                    translations.Columns.Add("Action");
                    foreach (Models.Translation t in productBlock.Translations)
                    {
                        // TranslationID and ObjectID are null because the block does not exist
                        // yet, and every row is marked "insert" with object type "ProductBlocks".
                        translations.Rows.Add(new object[] {null, t.LanguageID, t.LanguageCode, null, "ProductBlocks",
                                    t.PropertyName, Utils.EmptyString2DBNull(t.PropertyValue), null, "insert"});
                    }

                    SqlParameter tvparam = cmd.Parameters.AddWithValue("TranslationsTableParameter", translations);
                    tvparam.SqlDbType = SqlDbType.Structured;
                }

                // The new block's ID comes back through this output parameter after
                // ExecuteNonQuery.
                SqlParameter returnProductBlockID = cmd.Parameters.Add(new SqlParameter("ProductBlockID", SqlDbType.Int));
                returnProductBlockID.Direction = ParameterDirection.Output;
                cmd.ExecuteNonQuery();
                retProductBlockID = Convert.IsDBNull(returnProductBlockID.Value) ? (int?)null : (int?)returnProductBlockID.Value;



            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                CloseConnection(cn);
            }
            return retProductBlockID;
        }

        /// <summary>
        /// Updates a block's display fields and translations; returns false without touching the
        /// database when the block is null, and true whenever the procedure runs without throwing.
        /// </summary>
        public bool updateProductBlock(ProductBlock productBlock, int productBlockID)
        {
            if (productBlock == null)
                return false;

            bool ret = false;
            SqlConnection cn = OpenConnection();
            try
            {

                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateProductBlock]";
                // The ID comes from the separate argument, not from productBlock.ProductBlockID,
                // so the two may differ.
                cmd.Parameters.Add(new SqlParameter("ProductBlockID", productBlockID));
                cmd.Parameters.Add(new SqlParameter("ImageName", productBlock.ImageName));
                cmd.Parameters.Add(new SqlParameter("VisibleFrom", productBlock.VisibleFrom));
                cmd.Parameters.Add(new SqlParameter("IsVisible", productBlock.IsVisible));
                cmd.Parameters.Add(new SqlParameter("VisibleTo", productBlock.VisibleTo));
                cmd.Parameters.Add(new SqlParameter("BlockColor", productBlock.BlockColor));
                cmd.Parameters.Add(new SqlParameter("TextColor", productBlock.TextColor));

                if (productBlock.Translations != null)
                {
                    DataTable translations = new DataTable("Translations");
                    translations.Columns.Add("TranslationID");
                    translations.Columns.Add("LanguageID");
                    translations.Columns.Add("LanguageCode");
                    translations.Columns.Add("ObjectID");
                    translations.Columns.Add("ObjectType");
                    translations.Columns.Add("PropertyName");
                    translations.Columns.Add("PropertyValue");
                    translations.Columns.Add("ParentUID");
                    translations.Columns.Add("Action");
                    foreach (Models.Translation t in productBlock.Translations)
                    {
                        // Each row carries its existing TranslationID, the block ID as ObjectID
                        // and an action taken from the enum name in lower case; for example a
                        // value named Update becomes "update".
                        translations.Rows.Add(new object[] {t.TranslationID, t.LanguageID, t.LanguageCode, productBlockID, "ProductBlocks",
                                    t.PropertyName, Utils.EmptyString2DBNull(t.PropertyValue), null, t.Action.ToString().ToLower()});
                    }

                    SqlParameter tvparam = cmd.Parameters.AddWithValue("TranslationsTableParameter", translations);
                    tvparam.SqlDbType = SqlDbType.Structured;
                }

                cmd.ExecuteNonQuery();
                // Success is reported whenever no exception occurs; the number of affected rows is
                // not checked.
                ret = true;
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                CloseConnection(cn);
            }
            return ret;
        }

        /// <summary>
        /// Deletes a block and returns a message built from the procedure's return value. A return
        /// value of 0 gives the not-found message, and any other value gives the success message.
        /// Errors from the procedure escape as exceptions before any message is produced.
        /// </summary>
        public string deleteProductBlock(int productBlockID)
        {
            string ret = string.Empty;
            int result = 0;
            SqlConnection cn = OpenConnection();
            try
            {

                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteProductBlock]";
                cmd.Parameters.Add(new SqlParameter("ProductBlockID", productBlockID));

                SqlParameter errorCode = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                errorCode.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                result = (int)errorCode.Value;

            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                CloseConnection(cn);
            }

            if (result == 0)
            {
                ret = "Product Block not found.";
            }
            else
            {
                ret = "Product Block deleted successfully.";
            }

            return ret;
        }

        /// <summary>
        /// Adds one product to a block; returns true only when the procedure returns exactly 1, so
        /// 0 or 2 both give false.
        /// </summary>
        public bool addProductToProductBlock(int productBlockID, int productID)
        {
            int ret = 0;
            SqlConnection cn = OpenConnection();
            try
            {

                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddProductToBlock]";
                cmd.Parameters.Add(new SqlParameter("ProductBlockID", productBlockID));
                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter errorCode = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                errorCode.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                ret = (int)errorCode.Value;

            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                CloseConnection(cn);
            }
            return (ret == 1);

        }

        /// <summary>
        /// Removes one product from a block with the same rule: true only when the procedure
        /// returns exactly 1.
        /// </summary>
        public bool removeProductFromProductBlock(int productBlockID, int productID)
        {
            int ret = 0;
            SqlConnection cn = OpenConnection();
            try
            {

                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[RemoveProductFromBlock]";
                cmd.Parameters.Add(new SqlParameter("ProductBlockID", productBlockID));
                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter errorCode = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                errorCode.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                ret = (int)errorCode.Value;

            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                CloseConnection(cn);
            }
            return (ret == 1);

        }

        /// <summary>
        /// Moves a customer's block from its current sort position to the desired one and returns
        /// the procedure's return value unchanged.
        /// </summary>
        public int changeSortOrder(BlockSortOrder ad)
        {   int ret;
            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[ChangeBlockSortOrder]";

                // AddWithValue infers each SQL type from the property value; a null ad throws
                // before any parameter is added.
                cmd.Parameters.AddWithValue("CurrentSortOrder", ad.CurrentSortOrder);
                cmd.Parameters.AddWithValue("CustomerID", ad.CustomerID);
                cmd.Parameters.AddWithValue("DesiredSortOrder", ad.DesiredSortOrder);

                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                ret = (int)returnVal.Value;
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                CloseConnection(cn);
            }
            return ret;
        }

        #endregion
    }
}
