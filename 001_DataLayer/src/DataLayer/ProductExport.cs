/*
 * Collects product, stock and category data for export through stored procedures that return one
 * or more result sets. In the usual flow, GetProductListOfIdsForExport fetches the IDs of a
 * supplier's products changed after a date. GetProductsDataForExport then sends those IDs, plus
 * customer IDs, as table-valued parameters and splits the many result sets into the lists of an
 * ExportDataModel. Each public method opens a connection and builds a command, then passes the
 * adapter or filled DataSet to a private Process method before closing the connection. Those
 * Process methods rename the adapter's numbered tables ("Table", "Table1", ...) and convert each
 * table into typed lists with DataTableUtils or DataTableMapper.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
    public class ProductExport : BaseClass
    {
        public ProductExport()
        {

        }

        /// <summary>
        /// Returns one ProductIdExportModel per row of GetExportProductsId for the given supplier
        /// and date cutoff. The list is meant to be passed into GetProductsDataForExport.
        /// </summary>
        public List<ProductIdExportModel> GetProductListOfIdsForExport(int supplierId, DateTime updatedAfterDate)
        {
            DataSet ds = new DataSet();
            List<ProductIdExportModel> listResult;
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetExportProductsId]";

                cmd.Parameters.Add(new SqlParameter("SupplierId", supplierId));
                cmd.Parameters.Add(new SqlParameter("UpdatedAfterDate", updatedAfterDate));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                // Keys are suffixes on the adapter's default table names: "" stands for "Table",
                // the first result set. The same pattern, with more entries, is used by the other
                // Process methods.
                Dictionary<string, string> tableModelMapping = new Dictionary<string, string>
                {
                    { "", "ProductIdExportModel" }
                };

                foreach (KeyValuePair<string, string> keyValuePair in tableModelMapping)
                {
                    da.TableMappings.Add("Table" + keyValuePair.Key, keyValuePair.Value);
                }

                da.Fill(ds);

                listResult = ProcessProductListForExporDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return listResult;
        }

        /// <summary>
        /// Builds one DataTableMapper for the table and reuses it for every row, which keeps the
        /// mapper's setup to one per call. The table exists only if the caller mapped it to
        /// "ProductIdExportModel"; an empty table gives an empty list.
        /// </summary>
        private List<ProductIdExportModel> ProcessProductListForExporDataSet(DataSet ds)
        {
            List<ProductIdExportModel> listResult = new List<ProductIdExportModel>();

            DataTable dataTable = ds.Tables["ProductIdExportModel"];

            DataTableMapper<ProductIdExportModel> mapper = new DataTableMapper<ProductIdExportModel>(dataTable);

            foreach (DataRow dr in dataTable.Rows)
            {
                listResult.Add(mapper.MapDataTableToObject(dr));
            }

            return listResult;
        }

        // Export Main Method
        public ExportDataModel GetProductsDataForExport(
            List<ProductIdExportModel> productIdList,
            List<int> customerIds
        )
        {
            // Loads full export data for the chosen products, scoped by the given customer IDs. A
            // null productIdList or customerIds throws while the tables are being built, before
            // the procedure runs.
            DataSet ds = new DataSet();
            ExportDataModel productList;
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetExportSelectedProductsData]";

                // A one-column Int32 table carries the product IDs in list order, with duplicates
                // kept; only ProductId is taken from each model.
                DataTable dtProductIdNumbers = new DataTable("dtProductId");
                dtProductIdNumbers.Columns.Add("ProductId", typeof(Int32));
                foreach (ProductIdExportModel productKeyPair in productIdList)
                {
                    DataRow dr = dtProductIdNumbers.NewRow();
                    dr["ProductId"] = productKeyPair.ProductId;
                    dtProductIdNumbers.Rows.Add(dr);
                }

                DataTable dtCustomerIds = new DataTable("dtCustomerId");
                dtCustomerIds.Columns.Add("ID", typeof(Int32));
                foreach (int customerId in customerIds)
                {
                    DataRow dr = dtCustomerIds.NewRow();
                    dr["ID"] = customerId;
                    dtCustomerIds.Rows.Add(dr);
                }

                // Setting SqlDbType.Structured makes the DataTable travel as a table-valued
                // parameter rather than as a scalar value.
                var productIds = cmd.Parameters.AddWithValue("selectedProductIds", dtProductIdNumbers);
                productIds.SqlDbType = SqlDbType.Structured;

                var customerIdList = cmd.Parameters.AddWithValue("selectedCustomers", dtCustomerIds);
                customerIdList.SqlDbType = SqlDbType.Structured;

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = cmd;

                // The Fill happens inside the helper while this method's connection is still open;
                // the finally block closes it only afterwards.
                productList = ProcessExportDataDataSet(dataAdapter);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return productList;
        }

        /// <summary>
        /// Maps fourteen result sets by position, so the procedure's result order decides meaning.
        /// For example, the sixth set ("Table5") becomes ProductImages and the fourteenth
        /// ("Table13") becomes ProductCategories. Sets "1" and "7" are both read as
        /// TranslationExportModel, for products and print prices respectively. The mapping keys are
        /// reused to look the tables up, so the two steps always agree on names.
        /// </summary>
        private ExportDataModel ProcessExportDataDataSet(SqlDataAdapter da)
        {
            DataSet ds = new DataSet();
            Dictionary<string, string> tableModelMapping = new Dictionary<string, string>
            {
                { "", "ProductExportModel" },
                { "1", "ProductExportModelTranslations" },
                { "2", "ProductPricesExportModel" },
                { "3", "FutureStocksExportModel" },
                { "4", "Product_ProductColorExt" },
                { "5", "ProductImagesExportModel" },
                { "6", "ProductPrintPricesExportModel" },
                { "7", "ProductPrintPricesExportModelTranslations" },
                { "8", "Product_ProductSizesExportModel" },
                { "9", "ProductPropertiesExportModel" },
                { "10", "ProductOptionsExportModel" },
                { "11", "Product_ProductAdditionalCostsExportModel" },
                { "12", "Product_ProductAdditionalCostOptionsExportModel" },
                { "13", "ProductCategoryExportModel" }
            };

            // The mappings are added to the adapter passed in, so they must be in place before
            // Fill runs below.
            foreach (KeyValuePair<string, string> keyValuePair in tableModelMapping)
            {
                da.TableMappings.Add("Table" + keyValuePair.Key, keyValuePair.Value);
            }
            
            da.Fill(ds);

            DataTableUtils dataTableUtils = new DataTableUtils();

            ExportDataModel export = new ExportDataModel();
            export.Products = dataTableUtils.ProcessDataTable<ProductExportModel>(ds.Tables[tableModelMapping[""]]);
            export.ProductsTranslations = dataTableUtils.ProcessDataTable<TranslationExportModel>(ds.Tables[tableModelMapping["1"]]);
            export.ProductPrice = dataTableUtils.ProcessDataTable<ProductPricesExportModel>(ds.Tables[tableModelMapping["2"]]);
            export.FutureStocks = dataTableUtils.ProcessDataTable<FutureStocksExportModel>(ds.Tables[tableModelMapping["3"]]);
            export.ProductColors = dataTableUtils.ProcessDataTable<Product_ProductColorExt>(ds.Tables[tableModelMapping["4"]]);
            export.ProductImages = dataTableUtils.ProcessDataTable<ProductImagesExportModel>(ds.Tables[tableModelMapping["5"]]);
            export.ProductPrintPrices = dataTableUtils.ProcessDataTable<ProductPrintPricesExportModel>(ds.Tables[tableModelMapping["6"]]);
            export.ProductPrintPricesTranslations = dataTableUtils.ProcessDataTable<TranslationExportModel>(ds.Tables[tableModelMapping["7"]]);
            export.ProductSizes = dataTableUtils.ProcessDataTable<Product_ProductSizesExportModel>(ds.Tables[tableModelMapping["8"]]);
            export.ProductProperties = dataTableUtils.ProcessDataTable<ProductPropertiesExportModel>(ds.Tables[tableModelMapping["9"]]);
            export.ProductOptions = dataTableUtils.ProcessDataTable<ProductOptionsExportModel>(ds.Tables[tableModelMapping["10"]]);
            export.AdditionalCosts = dataTableUtils.ProcessDataTable<Product_ProductAdditionalCostsExportModel>(ds.Tables[tableModelMapping["11"]]);
            export.AdditionalCostOptions = dataTableUtils.ProcessDataTable<Product_ProductAdditionalCostOptionsExportModel>(ds.Tables[tableModelMapping["12"]]);
            export.ProductCategories = dataTableUtils.ProcessDataTable<ProductCategoryExportModel>(ds.Tables[tableModelMapping["13"]]);

            return export;
        }

        // Export Stocks
        public List<ProductStocksExportModel> GetStocksForExport()
        {
            // Returns the full stock list from a procedure that takes no parameters, mapping its
            // single result set through ProcessFutureStockForExporDataSet.
            DataSet ds = new DataSet();
            List<ProductStocksExportModel> stocks;
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetExportFullStocksProducts]";

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = cmd;

                stocks = this.ProcessFutureStockForExporDataSet(dataAdapter);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return stocks;
        }

        /// <summary>
        /// Renames the single result set to "ProductStocksExportModel" before filling, then
        /// converts that table into the returned list.
        /// </summary>
        private List<ProductStocksExportModel> ProcessFutureStockForExporDataSet(SqlDataAdapter da)
        {
            DataSet ds = new DataSet();
            Dictionary<string, string> tableModelMapping = new Dictionary<string, string>
            {
                { "", "ProductStocksExportModel" }
            };

            foreach (KeyValuePair<string, string> keyValuePair in tableModelMapping)
            {
                da.TableMappings.Add("Table" + keyValuePair.Key, keyValuePair.Value);
            }

            da.Fill(ds);

            DataTableUtils dataTableUtils = new DataTableUtils();

            ExportDataModel export = new ExportDataModel();
            return dataTableUtils.ProcessDataTable<ProductStocksExportModel>(ds.Tables[tableModelMapping[""]]);
        }
        
        /// <summary>
        /// Loads category export data with a 240-second command timeout, longer than SqlCommand's
        /// 30-second default. The procedure's three result sets are split by
        /// ProcessCategoryDataExportDataSet.
        /// </summary>
        public CategoryDataExportModel GetCategoriesData()
        {
            CategoryDataExportModel ds;
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CategoriesExport]";
                cmd.CommandTimeout = 240;

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = cmd;

                ds = ProcessCategoryDataExportDataSet(dataAdapter);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return ds;
        }

        /// <summary>
        /// The first two result sets are both converted to CategoryExport lists, becoming
        /// Categories and CustomerCategories. The third becomes the translation list, so the
        /// procedure's result order must stay category, customer category, translation.
        /// </summary>
        private CategoryDataExportModel ProcessCategoryDataExportDataSet(SqlDataAdapter da)
        {
            DataSet ds = new DataSet();
            Dictionary<string, string> tableModelMapping = new Dictionary<string, string>
            {
                { "", "CategoryExport" },
                { "1", "CustomerCategoryExport" },
                { "2", "CategoriesTranslationExportModel" }
            };

            foreach (KeyValuePair<string, string> keyValuePair in tableModelMapping)
            {
                da.TableMappings.Add("Table" + keyValuePair.Key, keyValuePair.Value);
            }

            da.Fill(ds);

            DataTableUtils dataTableUtils = new DataTableUtils();
            CategoryDataExportModel export = new CategoryDataExportModel();

            export.Categories = dataTableUtils.ProcessDataTable<CategoryExport>(ds.Tables[tableModelMapping[""]]);
            export.CustomerCategories = dataTableUtils.ProcessDataTable<CategoryExport>(ds.Tables[tableModelMapping["1"]]);
            export.CategoriesTranslations = dataTableUtils.ProcessDataTable<TranslationExportModel>(ds.Tables[tableModelMapping["2"]]);

            return export;
        }
    }
}
