/*
 * Maps ADO.NET result rows to model objects for the Products data-access class and loads one
 * supplier product for import. The row mappers build role, tag and download lists from DataRow
 * sequences. The batch converters copy each colour or size into a batch entry that carries the
 * caller's manual id, image, stock balance and future-stock list, and a size list from
 * ConvertSizesToBatchSizes can be passed to each colour as AvailableSizes. SetProductTags derives
 * the marketing flags from end dates, discount data and a configured day count.
 * getProductDetailsForImport runs a stored procedure, names its result tables and returns the
 * first product that ProcessDataSetForImport builds, or null.
 */
using CommonDLL;
using Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Configuration;

namespace DataLayer
{
    public partial class Products : BaseClass
    {
        #region RoleAssigneningMethods

        /// <summary>
        /// Builds one role per row, in row order, and returns an empty list for no rows. The (int)
        /// casts throw InvalidCastException when an id column holds DBNull, while the name columns
        /// go through ToString, so DBNull becomes an empty string.
        /// </summary>
        private List<Product_ProductRole> ProcessProductRoles(IEnumerable<DataRow> rows)
        {
            List<Product_ProductRole> ls = new List<Product_ProductRole>();

            foreach (DataRow dr in rows)
            {
                Product_ProductRole tempProdProductRole = new Product_ProductRole
                {
                    ProductRoleID = (int)dr["ProductRoleID"],
                    ProductRoleName = dr["ProductRoleName"].ToString(),
                    CustomerID = (int)dr["CustomerID"],
                    CustomerName = dr["CustomerName"].ToString()
                };
                ls.Add(tempProdProductRole);
            }
            return ls;
        }

        /// <summary>
        /// Works like ProcessProductRoles: one tag per row, with no merging of duplicate rows, and
        /// the same cast rules for the three id columns and the three name columns.
        /// </summary>
        private List<Product_ProductTag> ProcessProductTags(IEnumerable<DataRow> rows)
        {
            List<Product_ProductTag> ls = new List<Product_ProductTag>();
            foreach (DataRow dr in rows)
            {
                Product_ProductTag tempProductTag = new Product_ProductTag()
                {
                    ProductTagsGroupID = (int)dr["ProductTagsGroupID"],
                    ProductTagsGroupName = dr["ProductTagsGroupName"].ToString(),
                    ProductTagID = (int)dr["ProductTagID"],
                    ProductTagName = dr["ProductTagName"].ToString(),
                    CustomerID = (int)dr["CustomerID"],
                    CustomerName = dr["CustomerName"].ToString()
                };
                ls.Add(tempProductTag);
            }
            return ls;
        }

        #endregion RoleAssigneningMethods

        #region Batch

        /// <summary>
        /// Each colour entry gets the same StockBalance value and the same futureStocks and
        /// productBatchSizes list objects, so a change to one entry's list shows in every entry.
        /// ProductID.Value and ProductColorID.Value throw InvalidOperationException when the colour
        /// has no value. For example, 3 colours and a 2-size list give 3 entries, each with
        /// AvailableSizes holding those 2 sizes.
        /// </summary>
        public List<ProductBatchColor> ConvertColorsToBatchColors(List<Product_ProductColor> colors, string ProductIdManual, string ImageURL, int? StockBalance, List<Product_FutureStock> futureStocks, List<ProductBatchSize> productBatchSizes)
        {
            List<ProductBatchColor> returnColors = new List<ProductBatchColor>();

            foreach (Product_ProductColor temp in colors)
            {
                ProductBatchColor tempBatch = new ProductBatchColor()
                {
                    ProductID = temp.ProductID.Value,
                    ProductIdManual = ProductIdManual,
                    ImageURL = ImageURL,
                    ProductColorID = temp.ProductColorID.Value,
                    Name = temp.Name,
                    ColorCode = temp.ColorCode,
                    ColorCodes = temp.ColorCodes,
                    ParentColorID = temp.ParentColorID,
                    MOQ = temp.MOQ,
                    StockBalance = StockBalance,
                    ProductFutureStock = futureStocks,
                    AvailableSizes = productBatchSizes
                };
                returnColors.Add(tempBatch);
            }
            return returnColors;
        }

        /// <summary>
        /// Same mapping as ConvertColorsToBatchColors, applied to sizes, and AvailableSizes is not
        /// set. ProductID and ProductSizeID must have values, and every entry shares the one
        /// futureStocks list.
        /// </summary>
        public List<ProductBatchSize> ConvertSizesToBatchSizes(List<Product_ProductSize> sizes, string ProductIdManual, string ImageURL, int? StockBalance, List<Product_FutureStock> futureStocks)
        {
            List<ProductBatchSize> returnSizes = new List<ProductBatchSize>();

            foreach (Product_ProductSize temp in sizes)
            {
                ProductBatchSize tempSize = new ProductBatchSize()
                {
                    ProductID = temp.ProductID.Value,
                    ProductIdManual = ProductIdManual,
                    ImageURL = ImageURL,
                    ProductSizeID = temp.ProductSizeID.Value,
                    Name = temp.Name,
                    MOQ = temp.MOQ,
                    StockBalance = StockBalance,
                    ProductFutureStock = futureStocks
                };
                returnSizes.Add(tempSize);
            }
            return returnSizes;
        }

        #endregion Batch

        #region Downloads

        /// <summary>
        /// When translations is true, rowsProductDownloadsTranslations must not be null, because it
        /// is filtered with Where before any null check. The name comes from translation rows if
        /// any exist, otherwise from the download row itself.
        /// </summary>
        public List<ProductDownload> ProcessProductDownloads(IEnumerable<DataRow> rowsProductDownloads, IEnumerable<DataRow> rowsProductDownloadsTranslations, string languageCode, bool translations)
        {
            List<ProductDownload> productDownloads = new List<ProductDownload>();
            foreach (DataRow dr in rowsProductDownloads)
            {
                ProductDownload tempProductDownload = new ProductDownload
                {
                    ProductDownloadID = (int)dr["ProductDownloadID"],
                    ProductID = (int)dr["ProductID"],
                    URL = dr["URL"].ToString()
                };

                // Only translation rows whose ObjectID equals this download's id are passed on.
                // Field<int> throws if ObjectID is DBNull.
                if (translations)
                    tempProductDownload.Translations = new Translations().ProcessDataRows(rowsProductDownloadsTranslations.Where(x => x.Field<int>("ObjectID") == (int)dr["ProductDownloadID"]));

                if (rowsProductDownloadsTranslations != null && rowsProductDownloadsTranslations.Any())
                {
                    try
                    {
                        // For download 7 and languageCode "en", this picks the first row with
                        // ObjectID 7, LanguageCode "en" and PropertyName "ProductDownloadName". If
                        // no row matches, First throws, the empty catch swallows it, and Name
                        // stays unset, with no fallback to the row's own column.
                        tempProductDownload.Name = rowsProductDownloadsTranslations.Where(x => x.Field<int>("ObjectID") == (int)dr["ProductDownloadID"] && x.Field<string>("LanguageCode") == languageCode && x.Field<string>("PropertyName") == "ProductDownloadName").First()["PropertyValue"].ToString();
                    }
                    catch
                    { }
                }
                else
                {
                    try
                    {
                        // Reached only when there are no translation rows. If the
                        // ProductDownloadName column is absent, the indexer throws and Name stays
                        // unset.
                        tempProductDownload.Name = dr["ProductDownloadName"].ToString();
                    }
                    catch { }
                }
                productDownloads.Add(tempProductDownload);
            }
            return productDownloads;
        }

        #endregion Downloads

        /// <summary>
        /// Sets the product's flags from its dates, using the current local time (DateTime.Now) for
        /// every comparison.
        /// </summary>
        private void SetProductTags(Product p)
        {
            int LastChanceToOrderDays;
            p.LastChanceToOrder = false;
            // isInternalStockProduct.Value throws if it has no value. If the app setting is
            // missing or not an integer, LastChanceToOrder stays false.
            if (!p.isInternalStockProduct.Value && p.ProductionDate.HasValue && ConfigurationManager.AppSettings["LastChanceToOrder_NumberOfDays"] != null && int.TryParse(ConfigurationManager.AppSettings["LastChanceToOrder_NumberOfDays"].ToString(), out LastChanceToOrderDays))
            {
                DateTime LastChanceDate = DateTime.Now.AddDays(LastChanceToOrderDays);
                // With a setting of 14 and a production date 10 days from now, now+14 falls after
                // the production date, so the flag turns true. A production date 20 days out
                // leaves it false.
                if (LastChanceDate > p.ProductionDate.GetValueOrDefault())
                {
                    p.LastChanceToOrder = true;
                }
            }

            // A discount counts only when a percentage is present. A missing end date means the
            // discount never ends, and a present end date must lie in the future.
            p.IsDiscountedProduct = ((!p.ProductDiscountEndDate.HasValue || (p.ProductDiscountEndDate.HasValue && p.ProductDiscountEndDate > DateTime.Now)) && p.ProductDiscountPercentage.HasValue);
            // Unlike the discount flag, the new, featured and hot-deal flags need an end date that
            // lies strictly in the future, and a missing date gives false.
            p.IsNewProduct = (p.ProductNewEndDate.HasValue && p.ProductNewEndDate.Value > DateTime.Now);
            p.IsFeaturedProduct = (p.ProductFeaturedEndDate.HasValue && p.ProductFeaturedEndDate.Value > DateTime.Now);
            p.IsHotDealProduct = (p.ProductHotDealEndDate.HasValue && p.ProductHotDealEndDate.Value > DateTime.Now);
        }

        #region ImportProductsMethods

        public Product getProductDetailsForImport(int supplierID, string supplierProductID, bool returnSizes, bool returnProperties, bool returnCustomers, bool returnCategories)
        {
            Product product = null;

            DataSet ds = new DataSet();

            using (SqlConnection con = OpenConnection())
            {
                try
                {
                    SqlCommand cmd = con.CreateCommand();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "[dbo].[GetProductDetailsForImport]";
                    cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                    cmd.Parameters.Add(new SqlParameter("SupplierProductID", supplierProductID));
                    // The optional flags are sent only when true. When a flag is false the
                    // parameter is left out and the procedure uses its own default.
                    if (returnSizes)
                        cmd.Parameters.Add(new SqlParameter("ReturnSizes", 1));
                    if (returnProperties)
                        cmd.Parameters.Add(new SqlParameter("ReturnProperties", 1));
                    if (returnCustomers)
                        cmd.Parameters.Add(new SqlParameter("ReturnCustomers", 1));
                    if (returnCategories)
                        cmd.Parameters.Add(new SqlParameter("ReturnCategories", 1));

                    SqlDataAdapter da = new SqlDataAdapter();
                    da.SelectCommand = cmd;
                    // DataAdapter names result sets Table, Table1, Table2 and so on, in the order
                    // they are returned, so the procedure must return its result sets in exactly
                    // this order. A result set that is not returned leaves its named table absent
                    // from ds.
                    da.TableMappings.Add("Table", "Products");
                    da.TableMappings.Add("Table1", "ProductPrices");
                    da.TableMappings.Add("Table2", "ProductPrintPrices");
                    da.TableMappings.Add("Table3", "ProductPrintPricesTranslations");
                    da.TableMappings.Add("Table4", "ProductImages");
                    da.TableMappings.Add("Table5", "ProductImagesTranslations");
                    da.TableMappings.Add("Table6", "ProductSizes");
                    da.TableMappings.Add("Table7", "ProductColors");
                    da.TableMappings.Add("Table8", "ProductProperties");
                    da.TableMappings.Add("Table9", "ProductOptions");
                    da.TableMappings.Add("Table10", "ProductCustomers");
                    da.TableMappings.Add("Table11", "ProductCategories");
                    da.TableMappings.Add("Table12", "Translations");
                    da.TableMappings.Add("Table13", "ProductFutureStocks");
                    da.TableMappings.Add("Table14", "ProductFutureStocksTranslations");
                    da.TableMappings.Add("Table15", "ProductGovernmentalCosts");
                    da.Fill(ds);

                    // The "all" argument and the four flags tell ProcessDataSetForImport which
                    // tables to read. If several products come back, only the first one is
                    // returned.
                    List<Product> products = ProcessDataSetForImport(ds, "all", returnSizes, returnProperties, returnCustomers, returnCategories);
                    if (products.Count > 0)
                        product = products.First();
                    else
                        product = null;
                }
                catch (Exception ex)
                { throw ex; }
                finally
                {
                    // Runs on both success and failure, before the using block disposes the
                    // connection.
                    CloseConnection(con);
                }
            }
            return product;

        }

        #endregion ImportProductsMethods
    }
}
