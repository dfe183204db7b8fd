/*
 * Reads product listings from SQL Server stored procedures and turns their result sets into
 * ProductPreview, SearchProduct, SearchMaterial and SearchPhrase lists. Each get method opens a
 * connection from the base class before its try block and fills a DataSet through a
 * SqlDataAdapter. The listing methods rename the numbered result sets through table mappings. The
 * get method then hands the DataSet to a matching Process method and closes the connection in a
 * finally block. ProcessDataSet and its block and folder variants share one pattern: map the
 * product row, attach colours, downloads and future stock selected from sibling tables, pick price
 * tiers, add print prices with VAT, then derive badges, incoming stock and price-drop figures. The
 * Process methods look tables up by fixed names, so any caller that builds its own DataSet must
 * use those names, as the home page category code does.
 */
using System;
using Models;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CommonDLL;

namespace DataLayer
{

    /// <summary>
    /// Inherits OpenConnection and CloseConnection from BaseClass and declares no fields of its
    /// own, so one instance can serve any of these calls one after another.
    /// </summary>
    public class ProductsPreview : BaseClass
    {

        #region "Constructors"

        public ProductsPreview()
        {

        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Builds the storefront listing query for GetProductsPreview from flat arguments,
        /// converting each bool to 1 or 0 and sending nullable IDs only when they have a value,
        /// then maps up to 23 result sets. When returnHomePageCategoryProducts is true and a
        /// HomePageCategoryInfo row comes back, the out parameters receive that category's ID, its
        /// name and its own processed product list; otherwise all three out values stay null.
        /// </summary>
        public List<ProductPreview> getProductsPreview(
                string languageCode, int pageSize, int pageIndex,
                bool activeLinkOrders, bool featured, bool christmas, bool express, bool news,
                bool special, bool hotDeals, bool newProducts, bool stockBalance, bool deleted,
                bool invisible, int? categoryID, int? supplierID, int? currencyID, int? customerID,
                bool isAdmin, int? childCustomerID, bool filterBatchProducts, bool onlyWithoutWebshop, int? onlyWithoutWebshopCustomerID,
                bool onlyISPs, int? sortBy, int? sortByColorID, bool firstSubcategoryRule,
                bool returnHomePageCategoryProducts,
                out int? HomePageCategoryID, out string HomePageCategoryName, out List<ProductPreview> HomePageCategoryProducts,
                bool isWebshop = false, int? userID = null)
        {

            List<ProductPreview> preview = new List<ProductPreview>();
            DataSet ds = new DataSet();
            // Opened before the try so that the finally block can close it; if OpenConnection
            // itself throws, the method exits before any close is attempted.
            SqlConnection connection = OpenConnection();

            try
            {
                SqlCommand sqlCommand = connection.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "[dbo].[GetProductsPreview]";

                // PageSize and PageIndex go to the procedure unchanged, so the paging itself
                // happens on the database side.
                sqlCommand.Parameters.Add(new SqlParameter("PageSize", pageSize));
                sqlCommand.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                sqlCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                // Flags are sent as the integers 1 or 0 rather than as booleans, and this overload
                // sends every bool flag on every call, so the procedure always receives an
                // explicit 0 for each option that is off.
                sqlCommand.Parameters.Add(new SqlParameter("ActiveLinkOrders", (activeLinkOrders == true ? 1 : 0)));
                sqlCommand.Parameters.Add(new SqlParameter("Featured", (featured == true ? 1 : 0)));
                sqlCommand.Parameters.Add(new SqlParameter("Christmas", (christmas == true ? 1 : 0)));
                sqlCommand.Parameters.Add(new SqlParameter("Express", (express == true ? 1 : 0)));
                sqlCommand.Parameters.Add(new SqlParameter("News", (news == true ? 1 : 0)));
                sqlCommand.Parameters.Add(new SqlParameter("Special", (special == true ? 1 : 0)));
                sqlCommand.Parameters.Add(new SqlParameter("HotDeals", (hotDeals == true ? 1 : 0)));
                sqlCommand.Parameters.Add(new SqlParameter("New", (newProducts == true ? 1 : 0)));
                sqlCommand.Parameters.Add(new SqlParameter("StockBalance", (stockBalance == true ? 1 : 0)));
                sqlCommand.Parameters.Add(new SqlParameter("Deleted", (deleted == true ? 1 : 0)));
                // When deleted products are requested, NotDeleted is sent as false alongside
                // Deleted = 1, and just below Visible = false is paired with Invisible = 1 in the
                // same way. The nullable overload follows the same pairing unless the caller
                // supplies NotDeleted or Visible explicitly.
                if (deleted == true)
                    sqlCommand.Parameters.Add(new SqlParameter("NotDeleted", false));
                if (invisible == true)
                    sqlCommand.Parameters.Add(new SqlParameter("Visible", false));
                sqlCommand.Parameters.Add(new SqlParameter("Invisible", (invisible == true ? 1 : 0)));
                sqlCommand.Parameters.Add(new SqlParameter("FilterBatchProducts", (filterBatchProducts == true ? 1 : 0)));
                // Nullable IDs are added only when set, so a null leaves that procedure parameter
                // out of the call rather than sending DBNull.
                if (categoryID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("CategoryID", categoryID));
                if (supplierID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                if (currencyID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("CurrencyID", currencyID));
                if (customerID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                if (childCustomerID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("ChildCustomerID", childCustomerID));
                sqlCommand.Parameters.Add(new SqlParameter("isAdmin", (isAdmin == true ? 1 : 0)));
                sqlCommand.Parameters.Add(new SqlParameter("OnlyWithoutWebshop", (onlyWithoutWebshop == true ? 1 : 0)));
                if (onlyWithoutWebshopCustomerID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("OnlyWithoutWebshopCustomerID", onlyWithoutWebshopCustomerID));
                sqlCommand.Parameters.Add(new SqlParameter("OnlyISPs", (onlyISPs == true ? 1 : 0)));
                if (sortBy != null)
                    sqlCommand.Parameters.Add(new SqlParameter("SortBy", sortBy));
                if (sortByColorID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("SortByColorID", sortByColorID));
                sqlCommand.Parameters.Add(new SqlParameter("FirstSubcategoryRule", (firstSubcategoryRule == true ? 1 : 0)));
                sqlCommand.Parameters.Add(new SqlParameter("ReturnHomePageCategoryProducts", (returnHomePageCategoryProducts == true ? 1 : 0)));
                if (userID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("UserID", userID));
                sqlCommand.Parameters.Add(new SqlParameter("IsWebshop", (isWebshop == true ? 1 : 0)));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlCommand;
                // The timeout is set on the same SqlCommand object through the adapter, which
                // gives this call 240 seconds. The search overload and the single-product lookup
                // keep the command's default timeout.
                da.SelectCommand.CommandTimeout = 240;
                // SqlDataAdapter names result sets Table, Table1, Table2 and so on in the order
                // the procedure returns them, and these mappings rename them to the names
                // ProcessDataSet reads. The order must match the procedure's SELECT order exactly.
                // A result set that does not come back produces no table, and ds.Tables then
                // returns null for that name.
                da.TableMappings.Add("Table", "Products");
                da.TableMappings.Add("Table1", "ProductPrices");
                da.TableMappings.Add("Table2", "CustomerProductFixedLogos");
                da.TableMappings.Add("Table3", "ProductPrintPrices");
                da.TableMappings.Add("Table4", "ProductionLinePrices");
                da.TableMappings.Add("Table5", "ProductionLinePrintPrices");
                da.TableMappings.Add("Table6", "ProductColors");
                da.TableMappings.Add("Table7", "ProductCustomers");
                da.TableMappings.Add("Table8", "ProductFutureStocks");
                da.TableMappings.Add("Table9", "ParentProductFutureStocks");
                da.TableMappings.Add("Table10", "ProductDownloads");
                // Tables 11 to 22 repeat the first eleven for the home page category. They must
                // carry the same columns as the main tables, because they are later fed through
                // the same ProcessDataSet code after renaming.
                da.TableMappings.Add("Table11", "HomePageCategoryInfo");
                da.TableMappings.Add("Table12", "HomePageCategoryProducts");
                da.TableMappings.Add("Table13", "HomePageCategoryProductPrices");
                da.TableMappings.Add("Table14", "HomePageCategoryCustomerProductFixedLogos");
                da.TableMappings.Add("Table15", "HomePageCategoryProductPrintPrices");
                da.TableMappings.Add("Table16", "HomePageCategoryProductionLinePrices");
                da.TableMappings.Add("Table17", "HomePageCategoryProductionLinePrintPrices");
                da.TableMappings.Add("Table18", "HomePageCategoryProductColors");
                da.TableMappings.Add("Table19", "HomePageCategoryProductCustomers");
                da.TableMappings.Add("Table20", "HomePageCategoryProductFutureStocks");
                da.TableMappings.Add("Table21", "HomePageCategoryParentProductFutureStocks");
                da.TableMappings.Add("Table22", "HomePageCategoryProductDownloads");
                da.Fill(ds);

                // The main listing and the home page category list are both priced against the
                // same customerID.
                preview = ProcessDataSet(ds, customerID);

                // The out parameters are assigned first, so they are definitely set on every
                // normal return, including when no home page category data comes back.
                HomePageCategoryID = null;
                HomePageCategoryName = null;
                HomePageCategoryProducts = null;
                // The null check covers a DataSet with no table under that name, which happens
                // when fewer than twelve result sets come back. Only the first row is read, and
                // its HomePageCategoryID must be a non-null int or the cast throws.
                if (returnHomePageCategoryProducts)
                    if (ds.Tables["HomePageCategoryInfo"] != null && ds.Tables["HomePageCategoryInfo"].Rows.Count > 0)
                    {
                        HomePageCategoryID = (int)ds.Tables["HomePageCategoryInfo"].Rows[0]["HomePageCategoryID"];
                        HomePageCategoryName = ds.Tables["HomePageCategoryInfo"].Rows[0]["HomePageCategoryName"].ToString();
                        
                        // Once category info exists, the list is an empty list rather than null,
                        // even when the category has no product rows.
                        HomePageCategoryProducts = new List<ProductPreview>();
                        if (ds.Tables["HomePageCategoryProducts"] != null && ds.Tables["HomePageCategoryProducts"].Rows.Count > 0)
                        {
                            // ProcessDataSet finds its tables by their plain names, so the home
                            // page tables are copied into a fresh DataSet and renamed. Copy is
                            // needed because a DataTable that already belongs to ds cannot be
                            // added to a second DataSet. All eleven companion HomePageCategory
                            // tables must be present here, since each one is copied without a null
                            // check.
                            DataSet dsHomePageCategoryProducts = new DataSet();
                            DataTable dt = ds.Tables["HomePageCategoryProducts"].Copy();
                            dsHomePageCategoryProducts.Tables.Add(dt);
                            // Renaming by index relies on each Add appending at the end, so index
                            // 0 is the first table added, index 1 the second, and so on through
                            // index 10.
                            dsHomePageCategoryProducts.Tables[0].TableName = "Products";
                            dt = ds.Tables["HomePageCategoryProductPrices"].Copy();
                            dsHomePageCategoryProducts.Tables.Add(dt);
                            dsHomePageCategoryProducts.Tables[1].TableName = "ProductPrices";
                            dt = ds.Tables["HomePageCategoryCustomerProductFixedLogos"].Copy();
                            dsHomePageCategoryProducts.Tables.Add(dt);
                            dsHomePageCategoryProducts.Tables[2].TableName = "CustomerProductFixedLogos";
                            dt = ds.Tables["HomePageCategoryProductPrintPrices"].Copy();
                            dsHomePageCategoryProducts.Tables.Add(dt);
                            dsHomePageCategoryProducts.Tables[3].TableName = "ProductPrintPrices";
                            dt = ds.Tables["HomePageCategoryProductionLinePrices"].Copy();
                            dsHomePageCategoryProducts.Tables.Add(dt);
                            dsHomePageCategoryProducts.Tables[4].TableName = "ProductionLinePrices";
                            dt = ds.Tables["HomePageCategoryProductionLinePrintPrices"].Copy();
                            dsHomePageCategoryProducts.Tables.Add(dt);
                            dsHomePageCategoryProducts.Tables[5].TableName = "ProductionLinePrintPrices";
                            dt = ds.Tables["HomePageCategoryProductColors"].Copy();
                            dsHomePageCategoryProducts.Tables.Add(dt);
                            dsHomePageCategoryProducts.Tables[6].TableName = "ProductColors";
                            dt = ds.Tables["HomePageCategoryProductCustomers"].Copy();
                            dsHomePageCategoryProducts.Tables.Add(dt);
                            dsHomePageCategoryProducts.Tables[7].TableName = "ProductCustomers";
                            dt = ds.Tables["HomePageCategoryProductFutureStocks"].Copy();
                            dsHomePageCategoryProducts.Tables.Add(dt);
                            dsHomePageCategoryProducts.Tables[8].TableName = "ProductFutureStocks";
                            dt = ds.Tables["HomePageCategoryParentProductFutureStocks"].Copy();
                            dsHomePageCategoryProducts.Tables.Add(dt);
                            dsHomePageCategoryProducts.Tables[9].TableName = "ParentProductFutureStocks";
                            dt = ds.Tables["HomePageCategoryProductDownloads"].Copy();
                            dsHomePageCategoryProducts.Tables.Add(dt);
                            dsHomePageCategoryProducts.Tables[10].TableName = "ProductDownloads";
                            HomePageCategoryProducts = ProcessDataSet(dsHomePageCategoryProducts,customerID);
                        }
                    }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // CloseConnection runs both on success and when an exception propagates, so the
                // connection opened above is released either way.
                CloseConnection(connection);
            }

            return preview;

        }

        /// <summary>
        /// Search overload. It takes its filters from a SearchRequest plus tri-state deleted and
        /// visibility flags and sends them to the same procedure. It maps only the first eleven
        /// result sets, then passes ShowPricesIncludingLogoType and Quantity to ProcessDataSet so
        /// that logo-type print prices can be added and a SearchedPrice picked.
        /// </summary>
        public List<ProductPreview> getProductsPreview(string languageCode, int pageSize, int pageIndex, SearchRequest search, bool? deleted, bool? notDeleted, bool? invisible, bool? visible)
        {

            List<ProductPreview> preview = new List<ProductPreview>();
            DataSet ds = new DataSet();
            SqlConnection connection = OpenConnection();

            try
            {
                SqlCommand sqlCommand = connection.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "[dbo].[GetProductsPreview]";

                sqlCommand.Parameters.Add(new SqlParameter("PageSize", pageSize));
                sqlCommand.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                sqlCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                // BrandId is added unconditionally, unlike the filters below, which are added only
                // when set.
                sqlCommand.Parameters.Add(new SqlParameter("BrandId", search.BrandId));
                // The name is normalised before use: it is trimmed, every "@_" becomes a double
                // quote, and each run of whitespace collapses to one space. For example, "  red
                // @_mug@_ " is trimmed, then gets quotes around mug, then ends up with a single
                // space between the two words. The cleaned value is written back to
                // search.ProductName.
                if (!string.IsNullOrWhiteSpace(search.ProductName))
                {
                    search.ProductName = search.ProductName.Trim();
                    search.ProductName = Regex.Replace(search.ProductName, @"\@_", "\"");
                    search.ProductName = Regex.Replace(search.ProductName, @"\s+", " ");
                    sqlCommand.Parameters.Add(new SqlParameter("ProductName", search.ProductName));

                }
                // Material is only trimmed; whitespace inside it is kept as entered.
                if (!string.IsNullOrWhiteSpace(search.ProductMaterial))
                {
                    search.ProductMaterial = search.ProductMaterial.Trim();
                    sqlCommand.Parameters.Add(new SqlParameter("ProductMaterial", search.ProductMaterial));
                }
                if (search.ProductID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("ProductID", search.ProductID));
                if (search.CategoryID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("CategoryID", search.CategoryID));
                if (search.Quantity != null)
                    sqlCommand.Parameters.Add(new SqlParameter("Quantity", search.Quantity));
                if (search.PriceFrom != null)
                    sqlCommand.Parameters.Add(new SqlParameter("PriceFrom", search.PriceFrom));
                if (search.PriceTo != null)
                    sqlCommand.Parameters.Add(new SqlParameter("PriceTo", search.PriceTo));
                if (search.CurrencyID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("CurrencyID", search.CurrencyID));
                if (search.DeliveryDate != null)
                    sqlCommand.Parameters.Add(new SqlParameter("DeliveryDate", search.DeliveryDate));
                if (search.ColorID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("ColorID", search.ColorID));
                if (search.CustomerID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("CustomerID", search.CustomerID));
                if (search.ChildCustomerID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("ChildCustomerID", search.ChildCustomerID));
                if (search.SupplierID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("SupplierID", search.SupplierID));
                if (search.ProductBlockID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("ProductBlockID", search.ProductBlockID));
                // A blank or whitespace-only manual ID is not sent.
                if (search.ProductManualID != null && !string.IsNullOrWhiteSpace(search.ProductManualID))
                    sqlCommand.Parameters.Add(new SqlParameter("ProductManualID", search.ProductManualID));
                sqlCommand.Parameters.Add(new SqlParameter("FilterBatchProducts", (search.FilterBatchProducts == true ? 1 : 0)));
                sqlCommand.Parameters.Add(new SqlParameter("isAdmin", (search.isAdmin == true ? 1 : 0)));
                // Unlike in the flat overload, these nullable flags are sent only when set, and a
                // set flag goes as 1 or 0.
                if (search.OnlyWithoutWebshop != null)
                    sqlCommand.Parameters.Add(new SqlParameter("OnlyWithoutWebshop", ((bool)search.OnlyWithoutWebshop == true ? 1 : 0)));
                if (search.OnlyWithoutWebshopCustomerID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("OnlyWithoutWebshopCustomerID", search.OnlyWithoutWebshopCustomerID));
                if (search.OnlyInCategoriesOfSupplierID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("OnlyInCategoriesOfSupplierID", search.OnlyInCategoriesOfSupplierID));
                if (search.SortBy != null)
                    sqlCommand.Parameters.Add(new SqlParameter("SortBy", search.SortBy));
                if (search.SortByColorID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("SortByColorID", search.SortByColorID));
                if (search.MaxDeliveryWeeks != null)
                    sqlCommand.Parameters.Add(new SqlParameter("MaxDeliveryWeeks", search.MaxDeliveryWeeks));
                if (search.ReturnBatchProducts != null)
                    sqlCommand.Parameters.Add(new SqlParameter("ReturnBatchProducts", ((bool)search.ReturnBatchProducts == true ? 1 : 0)));
                if (search.FirstSubcategoryRule != null)
                    sqlCommand.Parameters.Add(new SqlParameter("FirstSubcategoryRule", ((bool)search.FirstSubcategoryRule == true ? 1 : 0)));
                if (search.isWebshop != null)
                    sqlCommand.Parameters.Add(new SqlParameter("IsWebshop", ((bool)search.isWebshop == true ? 1 : 0)));
                if (search.MinimumSupplierQualityLevel != null)
                    sqlCommand.Parameters.Add(new SqlParameter("MinimumSupplierQualityLevel", search.MinimumSupplierQualityLevel));
                if (search.ShowPricesIncludingLogoType != null)
                    sqlCommand.Parameters.Add(new SqlParameter("ShowPricesIncludingLogoType", search.ShowPricesIncludingLogoType));
                if (search.UserID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("UserID", search.UserID));

                // Deleted is sent as the bool itself when set. NotDeleted defaults to false only
                // when deleted is true and the caller gave no notDeleted; an explicit notDeleted
                // always wins. For example, deleted = true with notDeleted = null sends Deleted =
                // true and NotDeleted = false, while deleted = true with notDeleted = true sends
                // both as true.
                if (deleted != null)
                    sqlCommand.Parameters.Add(new SqlParameter("Deleted", deleted));
                if (deleted == true && notDeleted == null)
                    sqlCommand.Parameters.Add(new SqlParameter("NotDeleted", false));
                else if (notDeleted != null)
                    sqlCommand.Parameters.Add(new SqlParameter("NotDeleted", notDeleted));
                // Visibility follows the same rule: Visible falls back to false only when
                // invisible is true and no explicit visible value was given.
                if (invisible == true && visible == null)
                    sqlCommand.Parameters.Add(new SqlParameter("Visible", false));
                else if (visible != null)
                    sqlCommand.Parameters.Add(new SqlParameter("Visible", visible));
                if (invisible != null)
                    sqlCommand.Parameters.Add(new SqlParameter("Invisible", invisible));
                // Sent under the parameter name SizeId, not SizeID.
                if(search.SizeID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("SizeId", search.SizeID));

                // Tag IDs travel as a table-valued parameter: a one-column DataTable with column
                // ProductTagID and one row per ID, passed as SqlDbType.Structured. A non-null but
                // empty list still sends an empty table, and the column layout must match the
                // table type the procedure declares.
                if(search.ProductTagIDs != null)
                {
                    DataTable tagsTable = new DataTable("Tags");
                    tagsTable.Columns.Add("ProductTagID");
                    foreach (int tagID in search.ProductTagIDs)
                    {
                        tagsTable.Rows.Add(tagID);
                    }

                    SqlParameter param = sqlCommand.Parameters.AddWithValue("ProductTagIDs", tagsTable);
                    param.SqlDbType = SqlDbType.Structured;
                }
                

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlCommand;
                // Only the eleven main result sets are mapped here, so any further result sets
                // keep default names such as Table11 and ProcessDataSet never reads them.
                da.TableMappings.Add("Table", "Products");
                da.TableMappings.Add("Table1", "ProductPrices");
                da.TableMappings.Add("Table2", "CustomerProductFixedLogos");
                da.TableMappings.Add("Table3", "ProductPrintPrices");
                da.TableMappings.Add("Table4", "ProductionLinePrices");
                da.TableMappings.Add("Table5", "ProductionLinePrintPrices");
                da.TableMappings.Add("Table6", "ProductColors");
                da.TableMappings.Add("Table7", "ProductCustomers");
                da.TableMappings.Add("Table8", "ProductFutureStocks");
                da.TableMappings.Add("Table9", "ParentProductFutureStocks");
                da.TableMappings.Add("Table10", "ProductDownloads");
                da.Fill(ds);

                // Passing Quantity lets ProcessDataSet fill SearchedPrice from the matching price
                // tier, and ShowPricesIncludingLogoType switches on the logo-type print-price
                // step.
                preview = ProcessDataSet(ds, search.CustomerID, search.ShowPricesIncludingLogoType, search.Quantity);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return preview;

        }

        /// <summary>
        /// Single-product lookup through the same procedure, with ProductID set and no paging
        /// parameters. It returns the first processed product, or null when the Products table has
        /// no rows. Logo-type and searched-quantity pricing are not applied.
        /// </summary>
        public ProductPreview getProductPreview(int productID, string languageCode, bool deleted, bool invisible, int? currencyID, int? customerID, bool isAdmin)
        {

            ProductPreview preview = null;
            DataSet ds = new DataSet();
            SqlConnection connection = OpenConnection();

            try
            {
                SqlCommand sqlCommand = connection.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "[dbo].[GetProductsPreview]";

                sqlCommand.Parameters.Add(new SqlParameter("ProductID", productID));
                sqlCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                sqlCommand.Parameters.Add(new SqlParameter("Deleted", (deleted == true ? 1 : 0)));
                if (deleted == true)
                    sqlCommand.Parameters.Add(new SqlParameter("NotDeleted", false));
                if (invisible == true)
                    sqlCommand.Parameters.Add(new SqlParameter("Visible", false));
                sqlCommand.Parameters.Add(new SqlParameter("Invisible", (invisible == true ? 1 : 0)));
                if (currencyID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("CurrencyID", currencyID));
                if (customerID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                sqlCommand.Parameters.Add(new SqlParameter("isAdmin", (isAdmin == true ? 1 : 0)));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlCommand;
                da.TableMappings.Add("Table", "Products");
                da.TableMappings.Add("Table1", "ProductPrices");
                da.TableMappings.Add("Table2", "CustomerProductFixedLogos");
                da.TableMappings.Add("Table3", "ProductPrintPrices");
                da.TableMappings.Add("Table4", "ProductionLinePrices");
                da.TableMappings.Add("Table5", "ProductionLinePrintPrices");
                da.TableMappings.Add("Table6", "ProductColors");
                da.TableMappings.Add("Table7", "ProductCustomers");
                da.TableMappings.Add("Table8", "ProductFutureStocks");
                da.TableMappings.Add("Table9", "ParentProductFutureStocks");
                da.TableMappings.Add("Table10", "ProductDownloads");
                da.Fill(ds);

                List<ProductPreview> list = ProcessDataSet(ds, customerID);
                if (list.Count > 0)
                    preview = list.First();
                else
                    preview = null;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return preview;

        }

        /// <summary>
        /// Maps every row of the Products table to a ProductPreview. Companion rows come from
        /// ProductColors, ProductDownloads, ProductPrices, ProductionLinePrices,
        /// ProductPrintPrices, ProductionLinePrintPrices, CustomerProductFixedLogos,
        /// ProductCustomers, ProductFutureStocks and ParentProductFutureStocks, selected by
        /// ProductID or ProductionLineID. Prices are built only when customerID is non-null and
        /// non-zero; otherwise customer mappings are attached instead. The output keeps the row
        /// order of the Products table.
        /// </summary>
        public List<ProductPreview> ProcessDataSet(DataSet ds, int? customerID, int? ShowPricesIncludingLogoType = null, int? searchedQty = null)
        {           

            // Divisor that turns a VAT percentage into a fraction: a price of 10.00 with VAT 25
            // becomes 10.00 + 10.00 × 25 / 100 = 12.50.
            int RoundDecimals = 100;

            List<ProductPreview> preview = new List<ProductPreview>();
            ProductPreview p;
            foreach (DataRow dr in ds.Tables["Products"].Rows)
            {
                #region "Basic info"

                p = new ProductPreview();
                // Direct casts such as (int) or (int?) on a DataRow value need the column to hold
                // a non-null value of exactly that type, because DBNull cannot be unboxed. Columns
                // that may be null are read through the DBNull.Value checks instead.
                p.ProductID = (int)dr["ProductID"];
                p.SupplierID = (int)dr["SupplierID"];
                p.ProductBatchID = (dr["ProductBatchID"] != DBNull.Value ? (int?)dr["ProductBatchID"] : null);
                p.SupplierName = dr["SupplierName"].ToString();
                p.SupplierQualityLevel = (dr["SupplierQualityLevel"] != DBNull.Value ? (int?)dr["SupplierQualityLevel"] : null);
                p.ProductIdManual = dr["ProductIdManual"].ToString();
                p.ParentProductID = (dr["ParentProductID"] != DBNull.Value ? (int?)dr["ParentProductID"] : null);
                p.StockParentProductID = (dr["StockParentProductID"] != DBNull.Value ? (int?)dr["StockParentProductID"] : null);
                p.StockParentProductDiscontinuedDate = (dr["StockParentProductDiscontinuedDate"] != DBNull.Value ? (DateTime?)dr["StockParentProductDiscontinuedDate"] : null);
                // IsStockParentProductDiscontinued, isDiscountedProduct, LastChanceToOrder and
                // isNewProduct all start false here and are switched on only further down.
                p.IsStockParentProductDiscontinued = false;
                p.Name = dr["ProductName"].ToString();
                p.Description = dr["ProductDescription"].ToString();
                p.ImageName = dr["ImageName"].ToString();
                // The image URL is the FilesURL40 app setting followed by
                // ProductImages/SupplierID/ProductIdManual/ImageName. A missing setting
                // concatenates as nothing, so the URL then starts at ProductImages/.
                p.ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + dr["ImageName"].ToString();
                p.ProductImageID = (dr["ProductImageID"] != DBNull.Value ? (int?)dr["ProductImageID"] : null);
                p.ImageAlternativeText = dr["ImageAlternativeText"].ToString();
                p.ProductCardLabel = dr["ProductCardLabel"].ToString();
                p.ProductUnitName = dr["ProductUnitName"].ToString();
                p.CurrencyID = (int?)dr["CurrencyID"];
                p.CurrencyCode = dr["CurrencyCode"].ToString();
                p.CurrencySymbol = dr["CurrencySymbol"].ToString();
                p.DeliveryWeeksFrom = (int?)dr["DeliveryWeeksFrom"];
                p.DeliveryWeeksTo = (int?)dr["DeliveryWeeksTo"];
                p.MinimumOrder = (int?)dr["MinimumOrder"];
                p.MinimumProductionOrder = (int?)dr["MinimumProductionOrder"];
                p.isInternalStockProduct = (bool?)dr["isInternalStockProduct"];
                p.StockBalance = (dr["StockBalance"] != DBNull.Value ? (int?)dr["StockBalance"] : null);
                p.OnStockFromDate = (dr["OnStockFromDate"] != DBNull.Value ? (DateTime?)dr["OnStockFromDate"] : null);
                p.isDiscountedProduct = false;
                p.PriorityProductionLineID = (dr["PriorityProductProductionLineID"] != DBNull.Value ? (int?)dr["PriorityProductProductionLineID"] : null);
                p.ProductionDate = (dr["ProductionDate"] != DBNull.Value ? (DateTime?)dr["ProductionDate"] : null);
                p.DeliveryDate = (dr["DeliveryDate"] != DBNull.Value ? (DateTime?)dr["DeliveryDate"] : null);
                p.NearestDeliveryDate = (dr["NearestDeliveryDate"] != DBNull.Value ? (DateTime?)dr["NearestDeliveryDate"] : null);
                p.LastChanceToOrder = false;
                p.OrderedQuantity = (int?)dr["OrderedQuantity"];
                // A null VAT becomes 0, so prices are then used with no VAT surcharge. Every later
                // VAT step casts this value to double or decimal and relies on it being non-null.
                p.VATPercentageToInclude = (dr["VATPercentage"] != DBNull.Value ? (double?)dr["VATPercentage"] : 0);
                p.TransportationOriginCountryCode = dr["TransportationOriginCountryCode"].ToString();
                p.TransportationOriginCountryName = dr["TransportationOriginCountryName"].ToString();
                p.isMarketingProduct = (bool?)dr["isMarketingProduct"];
                p.CreationDate = (dr["CreationDate"] != DBNull.Value ? (DateTime?)dr["CreationDate"] : null);
                p.TotalItemsCount = (dr["TotalItemsCount"] != DBNull.Value ? (int?)dr["TotalItemsCount"] : null);
                // Kept as a comma-separated string; it is split only for batch products further
                // down.
                p.ParentProductIDs = (dr["ParentProductIDs"] == DBNull.Value ? null : dr["ParentProductIDs"].ToString());

                p.isNewProduct = false;
                p.BrandId = (dr["BrandId"] != DBNull.Value ? (int?)dr["BrandId"] : null);
                p.BrandName = (dr["BrandName"] == DBNull.Value ? null : Convert.ToString(dr["BrandName"]));

                #endregion

                #region "Product Colors - also used for colors mix match (advanced colors search)"

                // DataTable.Select takes a filter expression string with the integer ProductID
                // formatted into it, so each call scans ProductColors for this product's rows.
                p.ProductColors = new ProductColors().ProcessProductPreviewDataRows(ds.Tables["ProductColors"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])));

                #endregion

                #region "Product Downloads"

                p.ProductDownloads = new Products().ProcessProductDownloads(ds.Tables["ProductDownloads"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])),null, null, false);
                #endregion


                // Internal stock products drop all production-line data. This sends them down the
                // ordinary price path below and skips the price-drop and last-chance logic.
                // OrderedQuantity is set to 0 rather than null.
                if (p.isInternalStockProduct == true)
                {
                    p.PriorityProductionLineID = null;
                    p.ProductionDate = null;
                    p.DeliveryDate = null;
                    p.NearestDeliveryDate = null;
                    p.OrderedQuantity = 0;
                }
				
                // Prices are built only for a real customer. A null or 0 customerID skips all
                // pricing and fills ProductCustomers instead, so this method never assigns
                // ProductPrices in that case.
                if (customerID != null && customerID != 0)
                {
                    #region "Product prices"

                    // There are three price sources: the product's own ProductPrices rows, the
                    // parent's rows for a child product, or the ProductionLinePrices rows of the
                    // priority production line. Each is passed on together with the VAT
                    // percentage.
                    if (p.PriorityProductionLineID == null)
                    {
                        // A child product reuses its parent's tiers, but only those whose
                        // MaximumQuantity reaches the child's MinimumOrder. With MinimumOrder 500
                        // and parent tiers ending at 249, 499 and 999, only the 999 tier and any
                        // above it remain.
                        if (p.ParentProductID == null)
                            p.ProductPrices = new ProductPrices().ProcessProductPreviewDataRows(ds.Tables["ProductPrices"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])), (double)p.VATPercentageToInclude);
                        else
                            p.ProductPrices = new ProductPrices().ProcessProductPreviewDataRows(ds.Tables["ProductPrices"].Select(string.Format("ProductID = {0} AND MaximumQuantity >= {1}", (int)dr["ParentProductID"], (int)dr["MinimumOrder"])), (double)p.VATPercentageToInclude);
                    }
                    else
                    {
                        // ProductionLinePrices rows are keyed by ProductionLineID rather than
                        // ProductID, so products on the same line get the same tiers.
                        p.ProductPrices = new ProductPrices().ProcessProductPreviewDataRows(ds.Tables["ProductionLinePrices"].Select(string.Format("ProductionLineID = {0}", (int)p.PriorityProductionLineID)), (double)p.VATPercentageToInclude);
                    }
                    #endregion

                    #region "Print Prices"
                    /*Calculating the prices plus print position change and print type change if a customer has this feature*/
                    if (p.ProductPrices != null && p.ProductPrices.Count > 0)
                    {                       
                        // Print prices come from the product's own rows or, for a production line,
                        // from that line's rows. These are the candidates for the fixed-logo step.
                        IEnumerable<DataRow> ProductPrintPrices;
                        if (p.PriorityProductionLineID == null)
                        {
                            ProductPrintPrices = ds.Tables["ProductPrintPrices"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"]));

                        }
                        else
                        {
                            ProductPrintPrices = ds.Tables["ProductionLinePrintPrices"].Select(string.Format("ProductionLineID = {0}", (int)p.PriorityProductionLineID));
                        }

                        // Fixed-logo selection has two cases. If CustomerProductFixedLogos has
                        // rows for this product, print rows are kept whose LogoTypeID,
                        // NumberOfColors, LogoPositionID and LogoMaxAreaID all equal one of those
                        // rows, with null matching null through int? equality. Otherwise the print
                        // rows flagged isFixedLogo are used. In the first case isFixedLogoIds
                        // becomes true even when no print row matched, and that also keeps the
                        // logo-type step below from running.
                        bool isFixedLogoIds = false;
                        var rowsCustomerProductFixedLogos = ds.Tables["CustomerProductFixedLogos"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"]));
                        if (rowsCustomerProductFixedLogos.Any()){
                            //Just indentifying which row should be picked up upon Logotype, NumberOfColors(if it is selected) , LogoPosition(if it is selected), LogoMaxArea(if it is selected) 

                            List<DataRow> rowsProductPrintPricesFixedLogoIds = new List<DataRow>();
                            foreach (var drFL in rowsCustomerProductFixedLogos)
                            {
                                var rowsProductPrintPricesTempFixedLogoIds = ProductPrintPrices.Where(x => x.Field<int>("LogoTypeID") == drFL.Field<int>("LogoTypeID") && x.Field<int>("NumberOfColors") == drFL.Field<int>("NumberOfColors") && x.Field<int?>("LogoPositionID") == drFL.Field<int?>("LogoPositionID") && x.Field<int?>("LogoMaxAreaID") == drFL.Field<int?>("LogoMaxAreaID")).ToList();
                                if (rowsProductPrintPricesTempFixedLogoIds != null)
                                    rowsProductPrintPricesFixedLogoIds.AddRange(rowsProductPrintPricesTempFixedLogoIds);
                            }
                            ProductPrintPrices = rowsProductPrintPricesFixedLogoIds;
                            isFixedLogoIds =true;
                        }
                        else
                        {
                            // Where is lazy, so this filtered sequence is evaluated again by each
                            // Count() and by each later Where over it.
                            ProductPrintPrices = ProductPrintPrices.Where(x => x.Field<bool>("isFixedLogo") == true);
                            if (ProductPrintPrices.Count() > 0)
                            {
                                isFixedLogoIds = true;
                            }
                        }                        

                        // Every print row tied to a price tier is added to that tier: the print
                        // price is rounded by Utils.LinkRound, VAT is added on it, and the tier
                        // total is rounded again. Tiers link to print rows by ProductPriceID, or
                        // by ProductionLinePriceID for production-line prices, and both are
                        // compared with pp.ProductPriceID. Example: a tier at 12.50, one print row
                        // at 1.00 and VAT 25 give 12.50 + 1.00 + 0.25 = 13.75 before the final
                        // rounding.
                        if(isFixedLogoIds && ProductPrintPrices.Count() > 0)
                        {
                            foreach (ProductPrice pp in p.ProductPrices)
                            {
                                List<DataRow> rowsP;
                                if (p.PriorityProductionLineID == null)
                                    rowsP = ProductPrintPrices.Where(x => x.Field<int>("ProductPriceID") == pp.ProductPriceID).ToList();
                                else
                                    rowsP = ProductPrintPrices.Where(x => x.Field<int>("ProductionLinePriceID") == pp.ProductPriceID).ToList();

                                if (rowsP != null)
                                {
                                    foreach (DataRow drT in rowsP)
                                    {
                                        decimal? _ProductPrintPrice = Utils.LinkRound(drT.Field<decimal?>("Price"));
                                        pp.Price += _ProductPrintPrice + ((_ProductPrintPrice * (decimal)p.VATPercentageToInclude) / RoundDecimals);
                                    }
                                    pp.Price = Utils.LinkRound(pp.Price);
                                }
                            }
                        }
                        // Logo-type pricing runs only when a logo type group was requested and no
                        // fixed logo applied. The print rows are reloaded because
                        // ProductPrintPrices was narrowed to isFixedLogo rows above.
                        if(ShowPricesIncludingLogoType !=null && !isFixedLogoIds)
                        {
                            if (p.PriorityProductionLineID == null)
                            {
                                ProductPrintPrices = ds.Tables["ProductPrintPrices"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"]));

                            }
                            else
                            {
                                ProductPrintPrices = ds.Tables["ProductionLinePrintPrices"].Select(string.Format("ProductionLineID = {0}", (int)p.PriorityProductionLineID));
                            }


                            List<string> LogoTypesCodes = new List<string>();
                            // Values 1 to 4 share one list of logo type codes and also restrict
                            // NumberOfColors to that value or 0. Values 5 to 9 each select their
                            // own codes, with no colour restriction. Any other value leaves the
                            // list empty, so nothing matches and no print price is added.
                            if (ShowPricesIncludingLogoType >= 1 && ShowPricesIncludingLogoType <= 4) //1 colour = SILKSCREEN,2 colours = PAD,3 Colours can be SCREEN AND 4 Colours can be TRANSFER
                            {
                                LogoTypesCodes.Add("SILKSCREEN");
                                LogoTypesCodes.Add("PAD");
                                LogoTypesCodes.Add("SCREEN");
                                LogoTypesCodes.Add("TRANSFER");

                                LogoTypesCodes.Add("DOMING");
                                LogoTypesCodes.Add("ALLOVER");
                                LogoTypesCodes.Add("CERAMICXP");
                                LogoTypesCodes.Add("CERAMICPAD");
                                LogoTypesCodes.Add("CYLINDRICALSCREEN");
                                LogoTypesCodes.Add("VINYLSTICKER");
                                LogoTypesCodes.Add("LABEL");
                                LogoTypesCodes.Add("WPTRANSFER");

                            }
                            else if (ShowPricesIncludingLogoType == 5) /*Group 2*/
                            {
                                LogoTypesCodes.Add("EMBROIDERY");
                            }
                            else if (ShowPricesIncludingLogoType == 6) /*Group 3*/
                            {
                                LogoTypesCodes.Add("ENGRAVING");
                                LogoTypesCodes.Add("3DENGRAVING");
                            }
                            else if (ShowPricesIncludingLogoType == 7) /*Group 4*/
                            {
                                LogoTypesCodes.Add("EMBOSSING");
                            }
                            else if (ShowPricesIncludingLogoType == 8) /*Group 5*/
                            {
                                LogoTypesCodes.Add("DEBOSSING");
                            }
                            else if (ShowPricesIncludingLogoType == 9) /*Group 6*/
                            {
                                LogoTypesCodes.Add("SUBLIMATION");
                                LogoTypesCodes.Add("DIGITAL");
                                LogoTypesCodes.Add("CMYK");
                            }




                            // For ShowPricesIncludingLogoType = 2, a PAD row with 2 colours or 0
                            // colours is kept but a 3-colour row is not. For 6, ENGRAVING and
                            // 3DENGRAVING rows with any colour count are kept.
                            ProductPrintPrices = ProductPrintPrices.Where(x => LogoTypesCodes.Contains(x.Field<string>("LogoTypeCode")) && (ShowPricesIncludingLogoType > 4 ? true : (x.Field<int>("NumberOfColors") == ShowPricesIncludingLogoType || x.Field<int>("NumberOfColors") == 0)));
                            if (ProductPrintPrices.Count() > 0)
                            {
                               
                                foreach (ProductPrice pp in p.ProductPrices)
                                {
                                    List<DataRow> rowsP;
                                    if (p.PriorityProductionLineID == null)
                                        rowsP = ProductPrintPrices.Where(x => x.Field<int>("ProductPriceID") == pp.ProductPriceID).ToList();
                                    else
                                        rowsP = ProductPrintPrices.Where(x => x.Field<int>("ProductionLinePriceID") == pp.ProductPriceID).ToList();

                                    // Unlike the fixed-logo step, only the cheapest matching print
                                    // row for each tier is added, once, with VAT, and then the
                                    // tier is rounded. A tier with no matching print row keeps its
                                    // price.
                                    DataRow drPrintPrice = rowsP.OrderBy(x => x.Field<decimal>("Price")).FirstOrDefault();
                                    if (drPrintPrice != null)
                                    {
                                        decimal? _ProductPrintPrice = Utils.LinkRound(drPrintPrice.Field<decimal?>("Price"));
                                        pp.Price += _ProductPrintPrice + ((_ProductPrintPrice * (decimal)p.VATPercentageToInclude) / RoundDecimals);
                                        pp.Price = Utils.LinkRound(pp.Price);
                                    }
                                }
                            }
                        }
                    }
                    #endregion


                }
                else
                {
                    #region "Customers - mapping"

                    p.ProductCustomers = new Customers().ProcessProductPreviewDataRows(ds.Tables["ProductCustomers"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])));

                    #endregion
                }

                // SearchedPrice is the price of the first tier, in list order, whose
                // MinimumQuantity to MaximumQuantity range contains searchedQty. It is taken after
                // any print-price additions and before the first tier's MinimumQuantity is
                // overwritten below. With tiers 1–99 and 100–249 and a searched quantity of 150,
                // the second tier's price is used; a quantity outside every tier leaves
                // SearchedPrice unset.
                if (searchedQty != null && p.ProductPrices != null)
                {
                    var priceTier = p.ProductPrices.Where(sp => sp.MinimumQuantity <= searchedQty && sp.MaximumQuantity >= searchedQty).ToList();
                    if (priceTier.Any())
                    {
                        p.SearchedPrice = priceTier[0].Price;
                    }
                }
                // Products with neither a parent nor a stock parent use their own future stock
                // rows. All others take stock balance, on-stock date and future stock from a
                // parent, reading the Parent* columns of this same row.
                if (p.ParentProductID == null && p.StockParentProductID == null)
                {
                    #region "Product Future stocks"

                    p.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ProductFutureStocks"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])),null, null, false);

                    #endregion
                }
                else
                {
                    #region "Parent Product stock availability"

                    p.StockBalance = (dr["ParentStockBalance"] != DBNull.Value ? (int?)dr["ParentStockBalance"] : null);
                    p.OnStockFromDate = (dr["ParentOnStockFromDate"] != DBNull.Value ? (DateTime?)dr["ParentOnStockFromDate"] : null);

                    #endregion

                    #region "Product Future stocks (parent)"

                    // Three parent cases are checked in order. A child takes its ParentProductID's
                    // future stock. A batch product combines several parents. Anything else is
                    // treated as a concatenated product under its StockParentProductID. The batch
                    // branch is reached only when StockParentProductID is set, because products
                    // with neither parent went to the own-stock branch above. ParentProductIDs
                    // must be non-null there.
                    if (p.ParentProductID != null)
                        p.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ParentProductFutureStocks"].Select(string.Format("ProductID = {0}", (int)dr["ParentProductID"])), null, null, false); //if this is a child, it will get the parent future stock
                    else if (p.ProductBatchID != null && p.ParentProductIDs.Length > 0) //if this is a batch product, combine the future stocks of all its parent products
                    {
                        p.ProductFutureStock = new List<Product_FutureStock>();
                        // The string is split on commas and each piece is put into the filter as
                        // it stands, so "12,15" yields product 12's future stock rows followed by
                        // product 15's.
                        foreach (string parentProductID in p.ParentProductIDs.Split(','))
                        {
                            List<Product_FutureStock> parentFutureStocks = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ParentProductFutureStocks"].Select(string.Format("ProductID = {0}", parentProductID)), null, null, false);
                            foreach (Product_FutureStock parentFutureStock in parentFutureStocks)
                            {
                                p.ProductFutureStock.Add(parentFutureStock);
                            }
                        }
                    }
                    else
                    {
                        // The date part of the discontinued date is compared with the current date
                        // and time, so a discontinued date of today already counts once midnight
                        // has passed. A discontinued stock parent leaves the product with an empty
                        // future stock list.
                        if (p.StockParentProductDiscontinuedDate != null && p.StockParentProductDiscontinuedDate.Value.Date < DateTime.Now) //the concatenated product was discontinued
                            p.IsStockParentProductDiscontinued = true;

                        if (p.IsStockParentProductDiscontinued == false)
                            p.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ParentProductFutureStocks"].Select(string.Format("ProductID = {0}", (int)dr["StockParentProductID"])), null, null, false); //if is a concatenated product, make sure it's not discontinued
                        else
                            p.ProductFutureStock = new List<Product_FutureStock>(); //make sure the future stock is empty if the product is discontinued
                    }
                    #endregion
                }

                // Past arrival dates are moved to today's date and flagged isExpired, so they
                // count as arriving today in the steps below. The Product_FutureStock objects are
                // changed in place.
                foreach (Product_FutureStock fs in p.ProductFutureStock)
                {
                    if (fs.Date != null && fs.Date.Value.Date < DateTime.Now.Date) //if the date has expired, move it to today (to avoid duplicates when concatenating batch products)
                    {
                        fs.Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                        fs.isExpired = true;
                    }
                }

                // Read for every product, so the column must be non-null in each Products row.
                // When it is true, an internal stock product's DeliveryWeeksTo counts days instead
                // of weeks.
                bool treatDeliveryWeeksAsDaysForISPs = (bool)dr["TreatDeliveryWeeksAsDaysForISPs"];
                if (p.isInternalStockProduct == true)
                {
                    // Example: DeliveryWeeksTo 2 gives today + 2 days when the flag is set,
                    // otherwise today + 14 days. DeliveryWeeksTo must be non-null for internal
                    // stock products.
                    p.DeliveryDate = DateTime.Now.Date.AddDays((treatDeliveryWeeksAsDaysForISPs == true && p.isInternalStockProduct.Value == true ? 1 : 7) * p.DeliveryWeeksTo.Value);
                }

                p.ShowIncomingStock = false;
                // Only the first future stock entry with a date and a positive quantity is used
                // here; the loop then stops.
                if (p.ProductFutureStock.Any() == true)
                {
                    #region "Get (up to) First Incoming (Future) stock as Incoming Stock"

                    foreach (Product_FutureStock fs in p.ProductFutureStock)
                    {
                        if (fs.Date != null && fs.Value != null && fs.Value > 0)
                        {
                            // Whole days from today until the arrival; an arrival moved to today
                            // above gives 0.
                            int daysUntilIncomingStock = (fs.Date.Value - DateTime.Now.Date).Days;
                            // The badge is shown only when isInternalStockProduct is false.
                            // Internal stock products still get the figures but not
                            // ShowIncomingStock, and a null flag also leaves it off.
                            if (p.isInternalStockProduct == false)
                                p.ShowIncomingStock = true;
                            p.IncomingStockBalance = fs.Value;

                            // The incoming delivery date is the arrival date plus the lead time.
                            // An arrival in 5 days with DeliveryWeeksTo 1 gives arrival + 7 days,
                            // or arrival + 1 day for an internal stock product with the days flag
                            // set.
                            p.IncomingStockDeliveryDate = fs.Date.Value.AddDays(p.DeliveryWeeksTo.Value * (treatDeliveryWeeksAsDaysForISPs == true && p.isInternalStockProduct.Value == true ? 1 : 7));
                            // An internal stock product with nothing on hand has its delivery
                            // pushed back by the wait for the incoming stock. A DeliveryDate of
                            // today + 2 with stock arriving in 10 days gives today + 12. A null
                            // StockBalance does not trigger this, because the comparison is then
                            // false.
                            if (p.StockBalance <= 0 && p.isInternalStockProduct == true)
                            {
                                p.DeliveryDate = p.DeliveryDate.Value.AddDays(daysUntilIncomingStock - (p.isInternalStockProduct == true ? 0 : 1));
                            }

                            break;
                        }
                    }
                    #endregion
                }

                #region "Get Incoming Stock Quantity across all future stocks and not just the first one for internal stock products and not replenishable"

                // IncomingStockBalance is then replaced by the sum of every positive future
                // quantity, so the first-entry value above survives only when that sum is 0.
                // Entries of 100, 0 and 50 give 150. The sum also counts entries that have no
                // date.
                int? ISQ = 0;
                foreach (Product_FutureStock fsx in p.ProductFutureStock)
                {
                    if (fsx.Value != null && fsx.Value > 0)
                    {
                        ISQ = ISQ + fsx.Value;
                    }

                }

                if (ISQ > 0)
                    p.IncomingStockBalance = ISQ;

                #endregion

                #region "New product badge"

                // The new badge lasts while ProductNewEndDate is in the future; a null end date
                // never sets it.
                if (dr["ProductNewEndDate"] != DBNull.Value && (DateTime)dr["ProductNewEndDate"] > DateTime.Now)
                {
                    p.isNewProduct = true;
                }

                #endregion

                #region "Discounted product info"

                // A discount applies when a percentage is present and its end date is either
                // missing or still in the future. An end date in the past leaves
                // isDiscountedProduct false and DiscountPercentage unset.
                if ((dr["ProductDiscountEndDate"] == DBNull.Value ||
                    (dr["ProductDiscountEndDate"] != DBNull.Value && (DateTime)dr["ProductDiscountEndDate"] > DateTime.Now))
                    && dr["ProductDiscountPercentage"] != DBNull.Value)
                {
                    p.isDiscountedProduct = true;
                    p.DiscountPercentage = (dr["ProductDiscountPercentage"] == DBNull.Value ? (int?)null : (int?)dr["ProductDiscountPercentage"]);
                }
                #endregion

                // Production-line figures. OrderedQuantityPlusMOQ adds the line's ordered quantity
                // to the minimum order and is null if either is null. DaysOnlineToJoin is the
                // whole days until production minus one, so production 10 days ahead gives 9.
                if (p.PriorityProductionLineID != null)
                {
                    p.OrderedQuantityPlusMOQ = p.OrderedQuantity + p.MinimumOrder;
                    if (p.ProductionDate != null)
                        p.DaysOnlineToJoin = (p.ProductionDate.Value.Date - DateTime.Now.Date).Days - 1;

                    if (p.ProductPrices != null)
                    {
                        // The target tier is the first one that contains OrderedQuantityPlusMOQ,
                        // falling back to the tier with the lowest MinimumQuantity.
                        ProductPrice ppTarget = p.ProductPrices.FirstOrDefault(x =>
                                (x.MinimumQuantity <= p.OrderedQuantityPlusMOQ) &&
                                (p.OrderedQuantityPlusMOQ <= x.MaximumQuantity));
                        if (ppTarget == null)
                            ppTarget = p.ProductPrices.OrderBy(x => x.MinimumQuantity).FirstOrDefault();
                        if (ppTarget != null)
                        {
                            // A tier ending at int.MaxValue is the last one, so there is no
                            // further drop, and the check also keeps MaximumQuantity + 1 from
                            // overflowing. Otherwise the percentage, truncated, is how far the
                            // quantity has come towards the next tier's start. Example: 150 in a
                            // tier ending at 249 gives 150 / 250 × 100 = 60, with 100 more units
                            // needed.
                            if (ppTarget.MaximumQuantity == int.MaxValue)
                            {
                                p.NextPriceDropPercentage = 100;
                                p.NextPriceDropQuantity = 0;
                            }
                            else
                            {
                                p.NextPriceDropPercentage = (int)Math.Truncate((decimal)p.OrderedQuantityPlusMOQ / (decimal)(ppTarget.MaximumQuantity + 1) * 100);
                                p.NextPriceDropQuantity = (ppTarget.MaximumQuantity + 1) - p.OrderedQuantityPlusMOQ;
                            }
                        }
                    }

                    // LastChanceToOrder turns on when production starts within the configured
                    // number of days from now. With the setting at 3 and production in 2 days it
                    // is true. A missing or non-integer setting leaves it false.
                    if (p.ProductionDate != null && ConfigurationManager.AppSettings["LastChanceToOrder_NumberOfDays"] != null && int.TryParse(ConfigurationManager.AppSettings["LastChanceToOrder_NumberOfDays"].ToString(), out int LastChanceToOrder_NumberOfDays))
                    {
                        if (DateTime.Now.AddDays(LastChanceToOrder_NumberOfDays) > p.ProductionDate)
                        {
                            p.LastChanceToOrder = true;
                        }
                    }
                }

                // Minimum and maximum are taken after print prices were added. The first tier's
                // MinimumQuantity is then overwritten with the product's MinimumOrder, so the
                // listed tiers start at the minimum order; SearchedPrice was already chosen above
                // using the original value.
                if (p.ProductPrices != null && p.ProductPrices.Count > 0)
                {
                    p.MinPrice = p.ProductPrices.Min(x => x.Price);
                    p.MaxPrice = p.ProductPrices.Max(x => x.Price);
                    p.ProductPrices[0].MinimumQuantity = p.MinimumOrder;
                }

                preview.Add(p);

            }

            return preview;

        }

        /// <summary>
        /// Admin product search through GetProductsAdminSearch with a 120-second timeout. Only the
        /// first result set is mapped, and it goes to ProcessProductsAdminSearchDataSet, so no
        /// prices, colours or stock are attached.
        /// </summary>
        public List<ProductPreview> getProductsAdminSearch(string languageCode, int pageSize, int pageIndex, ProductsAdminSearchRequest search)
        {

            List<ProductPreview> preview = new List<ProductPreview>();
            DataSet ds = new DataSet();
            SqlConnection connection = OpenConnection();

            try
            {
                SqlCommand sqlCommand = connection.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "[dbo].[GetProductsAdminSearch]";
                sqlCommand.CommandTimeout = 120; 
                sqlCommand.Parameters.Add(new SqlParameter("PageSize", pageSize));
                sqlCommand.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                sqlCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                if (search.SupplierID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("SupplierID", search.SupplierID));
                if (search.UndersupplierID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("UndersupplierID", search.UndersupplierID));
                if (search.CustomerID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("CustomerID", search.CustomerID));
                if (search.ProductIdManual != null)
                    sqlCommand.Parameters.Add(new SqlParameter("ProductIdManual", search.ProductIdManual.Trim()));
                if (search.ProductIdManualExact != null)
                    sqlCommand.Parameters.Add(new SqlParameter("ProductIdManualExact", search.ProductIdManualExact));
                // OnlyDeleted and OnlyNotDeleted are sent under the procedure's parameter names
                // OnlyInactive and OnlyActive.
                if (search.OnlyDeleted != null)
                    sqlCommand.Parameters.Add(new SqlParameter("OnlyInactive", (search.OnlyDeleted == true ? 1 : 0)));
                if (search.OnlyNotDeleted != null)
                    sqlCommand.Parameters.Add(new SqlParameter("OnlyActive", (search.OnlyNotDeleted == true ? 1 : 0)));
                if (search.OnlyWithoutWebshop != null)
                    sqlCommand.Parameters.Add(new SqlParameter("OnlyWithoutWebshop", (search.OnlyWithoutWebshop == true ? 1 : 0)));
                if (search.PendingUpdate != null)
                    sqlCommand.Parameters.Add(new SqlParameter("PendingUpdate", (search.PendingUpdate == true ? 1 : 0)));
                if (search.OnlyWithStockAlarm != null)
                    sqlCommand.Parameters.Add(new SqlParameter("OnlyWithStockAlarm", (search.OnlyWithStockAlarm == true ? 1 : 0)));
                if (search.DontShowDeleted != null)
                    sqlCommand.Parameters.Add(new SqlParameter("DontShowDeleted", (search.DontShowDeleted == true ? 1 : 0)));
                if (search.OnlyProductionProducts != null)
                    sqlCommand.Parameters.Add(new SqlParameter("OnlyProductionProducts", (search.OnlyProductionProducts == true ? 1 : 0)));
                if (search.UndersupplierProductID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("UndersupplierProductID", search.UndersupplierProductID));
                if (search.IncludeChildCustomers != null)
                    sqlCommand.Parameters.Add(new SqlParameter("IncludeChildCustomers", (search.IncludeChildCustomers == true ? 1 : 0)));
                if (search.LoggedInCustomerID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("LoggedInCustomerID", search.LoggedInCustomerID));
                // ShowMappedCustomers is passed as its own value rather than converted to 1 or 0
                // like the flags around it.
                if (search.ShowMappedCustomers != null)
                    sqlCommand.Parameters.Add(new SqlParameter("ShowMappedCustomers", search.ShowMappedCustomers));
                if (search.InternalstockProducts != null)
                    sqlCommand.Parameters.Add(new SqlParameter("InternalstockProducts", (search.InternalstockProducts == true ? 1 : 0)));
                // The admin name filter is trimmed and has each "@_" turned into a double quote,
                // but unlike the storefront search its inner whitespace is not collapsed.
                if (!string.IsNullOrWhiteSpace(search.ProductName))
                {
                    search.ProductName = search.ProductName.Trim();
                    search.ProductName = Regex.Replace(search.ProductName, @"\@_", "\"");
                    sqlCommand.Parameters.Add(new SqlParameter("ProductName", search.ProductName));
                }


                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlCommand;
                da.TableMappings.Add("Table", "Products");
                da.Fill(ds);

                preview = ProcessProductsAdminSearchDataSet(ds);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return preview;

        }

        /// <summary>
        /// Maps admin search rows to lightweight previews with supplier, parent, stock, visibility
        /// and ownership fields. Columns that only some result shapes contain are probed with
        /// Columns.Contains first, so the same method can read rows with or without them.
        /// </summary>
        public List<ProductPreview> ProcessProductsAdminSearchDataSet(DataSet ds)
        {
            List<ProductPreview> preview = new List<ProductPreview>();
            ProductPreview p;
            foreach (DataRow dr in ds.Tables["Products"].Rows)
            {
                p = new ProductPreview();
                p.ProductID = (int)dr["ProductID"];
                p.Name = dr["ProductName"].ToString();
                p.SupplierID = (int)dr["SupplierID"];
                p.SupplierName = dr["SupplierName"].ToString();
                p.ProductIdManual = dr["ProductIdManual"].ToString();
                p.ParentProductID = (dr["ParentProductID"] != DBNull.Value ? (int?)dr["ParentProductID"] : null);
                p.StockParentProductID = (dr["StockParentProductID"] != DBNull.Value ? (int?)dr["StockParentProductID"] : null);
                p.ProductBatchID = (dr["ProductBatchID"] != DBNull.Value ? (int?)dr["ProductBatchID"] : null);
                p.OriginalProductID = (dr["OriginalProductID"] != DBNull.Value ? (int?)dr["OriginalProductID"] : null);
                p.ImageName = dr["ImageName"].ToString();
                p.ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + dr["ImageName"].ToString();
                p.DeliveryWeeksFrom = (int?)dr["DeliveryWeeksFrom"];
                p.DeliveryWeeksTo = (int?)dr["DeliveryWeeksTo"];
                p.MinimumOrder = (int?)dr["MinimumOrder"];
                p.MinimumProductionOrder = (int?)dr["MinimumProductionOrder"];
                p.isInternalStockProduct = (bool?)dr["isInternalStockProduct"];
                p.StockBalance = (dr["StockBalance"] != DBNull.Value ? (int?)dr["StockBalance"] : null);
                p.VisibleDate = (dr["VisibleDate"] != DBNull.Value ? (DateTime?)dr["VisibleDate"] : null);
                p.DiscontinuedDate = (dr["DiscontinuedDate"] != DBNull.Value ? (DateTime?)dr["DiscontinuedDate"] : null);
                ((Models.BaseClass)p).isDeleted = (bool?)dr["isDeleted"];
                p.isMarketingProduct = (bool?)dr["isMarketingProduct"];
                p.isImported = (bool?)dr["isImported"];
                p.ProductionProductID = (dr["ProductionProductID"] != DBNull.Value ? (int?)dr["ProductionProductID"] : null);
                p.UndersupplierProductID = dr["UndersupplierProductID"].ToString();
                p.TotalItemsCount = (dr["TotalItemsCount"] != DBNull.Value ? (int?)dr["TotalItemsCount"] : null);
                p.CustomerName = dr["CustomerName"].ToString();
                p.EditableType = dr["EditableType"].ToString();

                // When a MappedCustomerID column exists it takes priority over CustomerID even if
                // its value is DBNull, in which case CustomerID stays null.
                if (ds.Tables["Products"].Columns.Contains("MappedCustomerID"))
                    p.CustomerID = (dr["MappedCustomerID"] != DBNull.Value ? (int?)dr["MappedCustomerID"] : null);
                else
                    p.CustomerID = (dr["CustomerID"] != DBNull.Value ? (int?)dr["CustomerID"] : null);

                // IsUnpublishedByCustomer and IsMultipleCustomer arrive as integers and become
                // true only for the value 1. IsUnpublishedByCust keeps the integer, and
                // IsOriginalProductPublished is read as a bool column.
                if (ds.Tables["Products"].Columns.Contains("IsUnpublishedByCustomer") && dr["IsUnpublishedByCustomer"] != DBNull.Value)
                    p.isUnpublishedByCustomer = ((int)dr["IsUnpublishedByCustomer"] == 1);

                if(ds.Tables["Products"].Columns.Contains("IsUnpublishedByCust") && dr["IsUnpublishedByCust"] != DBNull.Value)
                    p.IsUnpublishedByCust = (int)dr["IsUnpublishedByCust"];

                if (ds.Tables["Products"].Columns.Contains("IsMultipleCustomer") && dr["IsMultipleCustomer"] != DBNull.Value)
                    p.IsMultipleCustomer = ((int)dr["IsMultipleCustomer"] == 1);

                if (ds.Tables["Products"].Columns.Contains("IsOriginalProductPublished") && dr["IsOriginalProductPublished"] != DBNull.Value)
                    p.IsOriginalProductPublished = (bool)dr["IsOriginalProductPublished"];

                preview.Add(p);

            }

            return preview;

        }

        /// <summary>
        /// Minimal mapping for batch member rows: IDs, name and image fields only. Every listed
        /// column must be present, and ProductID must be non-null.
        /// </summary>
        public List<ProductPreview> ProcessProductBatchDataRows(IEnumerable<DataRow> ProductBatchProducts)
        {

            List<ProductPreview> preview = new List<ProductPreview>();
            ProductPreview p;
            foreach (DataRow dr in ProductBatchProducts)
            {
                p = new ProductPreview();
                p.ProductID = (int)dr["ProductID"];
                p.ProductIdManual = dr["ProductIdManual"].ToString();
                p.Name = dr["ProductName"].ToString();
                p.ImageName = dr["ImageName"].ToString();
                p.ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + dr["ImageName"].ToString();
                p.ImageAlternativeText = dr["ImageAlternativeText"].ToString();

                preview.Add(p);

            }

            return preview;

        }

        /// <summary>
        /// Maps product group members with image, delivery and ordering fields. The delivery,
        /// minimum-order and production-line columns may be null, while OrderedQuantity and
        /// TotalOrderedQuantity must hold values.
        /// </summary>
        public List<ProductPreview> ProcessProductGroupDataRows(IEnumerable<DataRow> ProductGroupProducts)
        {

            List<ProductPreview> preview = new List<ProductPreview>();
            ProductPreview p;
            foreach (DataRow dr in ProductGroupProducts)
            {
                p = new ProductPreview();
                p.ProductID = (int)dr["ProductID"];
                p.ProductIdManual = dr["ProductIdManual"].ToString();
                p.Name = dr["ProductName"].ToString();
                p.ImageName = dr["ImageName"].ToString();
                p.ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + dr["ImageName"].ToString();
                p.ImageAlternativeText = dr["ImageAlternativeText"].ToString();
                p.DeliveryWeeksFrom = (dr["DeliveryWeeksFrom"] != DBNull.Value ? (int?)dr["DeliveryWeeksFrom"] : null);
                p.DeliveryWeeksTo = (dr["DeliveryWeeksTo"] != DBNull.Value ? (int?)dr["DeliveryWeeksTo"] : null);
                p.MinimumOrder = (dr["MinimumOrder"] != DBNull.Value ? (int?)dr["MinimumOrder"] : null);
                p.MinimumProductionOrder = (dr["MinimumProductionOrder"] != DBNull.Value ? (int?)dr["MinimumProductionOrder"] : null);
                p.PriorityProductionLineID = (dr["PriorityProductProductionLineID"] != DBNull.Value ? (int?)dr["PriorityProductProductionLineID"] : null);
                p.DeliveryDate = (dr["DeliveryDate"] != DBNull.Value ? (DateTime?)dr["DeliveryDate"] : null);
                p.OrderedQuantity = (int?)dr["OrderedQuantity"];
                p.TotalOrderedQuantity = (int?)dr["TotalOrderedQuantity"];

                preview.Add(p);

            }

            return preview;

        }

        /// <summary>
        /// Builds previews for a product block. Price rows arrive as two separate sequences, one
        /// keyed by ProductID and one by ProductionLineID, while colours, downloads, future stock
        /// and print prices are read from ds by table name. Prices are built for every product with
        /// no customer check, and fixed logos are filtered by both ProductBlockID and ProductID. No
        /// logo-type or searched-quantity pricing is applied.
        /// </summary>
        public List<ProductPreview> ProcessProductBlockDataRows(IEnumerable<DataRow> ProductBlockProducts, IEnumerable<DataRow> ProductPrices, IEnumerable<DataRow> ProductionLinePrices, DataSet ds, int ProductBlockID)
        {

            int RoundDecimals = 100;

            List<ProductPreview> preview = new List<ProductPreview>();
            ProductPreview p;
            foreach (DataRow dr in ProductBlockProducts)
            {
                p = new ProductPreview();
                p.ProductID = (int)dr["ProductID"];
                p.ProductIdManual = dr["ProductIdManual"].ToString();
                p.SupplierQualityLevel = (dr["SupplierQualityLevel"] != DBNull.Value ? (int?)dr["SupplierQualityLevel"] : null);
                p.ParentProductID = (dr["ParentProductID"] != DBNull.Value ? (int?)dr["ParentProductID"] : null);
                p.StockParentProductID = (dr["StockParentProductID"] != DBNull.Value ? (int?)dr["StockParentProductID"] : null);
                p.StockParentProductDiscontinuedDate = (dr["StockParentProductDiscontinuedDate"] != DBNull.Value ? (DateTime?)dr["StockParentProductDiscontinuedDate"] : null);
                p.IsStockParentProductDiscontinued = false;
                p.Name = dr["ProductName"].ToString();
                p.ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + dr["ImageName"].ToString();
                p.ProductCardLabel = dr["ProductCardLabel"].ToString();
                p.ProductUnitName = dr["ProductUnitName"].ToString();
                p.CurrencyCode = dr["CurrencyCode"].ToString();
                p.DeliveryWeeksFrom = (dr["DeliveryWeeksFrom"] != DBNull.Value ? (int?)dr["DeliveryWeeksFrom"] : null);
                p.DeliveryWeeksTo = (dr["DeliveryWeeksTo"] != DBNull.Value ? (int?)dr["DeliveryWeeksTo"] : null);
                p.MinimumOrder = (dr["MinimumOrder"] != DBNull.Value ? (int?)dr["MinimumOrder"] : null);
                p.isInternalStockProduct = (bool?)dr["isInternalStockProduct"];
                p.StockBalance = (dr["StockBalance"] != DBNull.Value ? (int?)dr["StockBalance"] : null);
                p.isNewProduct = false;
                p.isDiscountedProduct = false;
                p.PriorityProductionLineID = (dr["PriorityProductProductionLineID"] != DBNull.Value ? (int?)dr["PriorityProductProductionLineID"] : null);
                p.ProductionDate = (dr["ProductionDate"] != DBNull.Value ? (DateTime?)dr["ProductionDate"] : null);
                p.DeliveryDate = (dr["DeliveryDate"] != DBNull.Value ? (DateTime?)dr["DeliveryDate"] : null);
                p.NearestDeliveryDate = (dr["NearestDeliveryDate"] != DBNull.Value ? (DateTime?)dr["NearestDeliveryDate"] : null);
                p.LastChanceToOrder = false;
                p.OrderedQuantity = (int?)dr["OrderedQuantity"];
                p.TransportationOriginCountryCode = dr["TransportationOriginCountryCode"].ToString();
                p.TransportationOriginCountryName = dr["TransportationOriginCountryName"].ToString();
                p.isMarketingProduct = (bool?)dr["isMarketingProduct"];
                // Convert.ToInt32 accepts any numeric column type for BrandId. BrandName uses
                // ToString, so a DBNull becomes an empty string here, whereas ProcessDataSet keeps
                // null.
                p.BrandId = (dr["BrandId"] != DBNull.Value ? (int?)Convert.ToInt32(dr["BrandId"]) : null);
                p.BrandName = dr["BrandName"].ToString();

                #region "Product Colors - also used for colors mix match (advanced colors search)"

                p.ProductColors = new ProductColors().ProcessProductPreviewDataRows(ds.Tables["ProductColors"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])));

                #endregion

                #region "Product Downloads"

                p.ProductDownloads = new Products().ProcessProductDownloads(ds.Tables["ProductDownloads"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])), null, null, false);
                #endregion
                // Future stock follows the same own, child and stock-parent rules as
                // ProcessDataSet, without the batch case.
                if (p.ParentProductID == null && p.StockParentProductID == null)
                {
                    #region "Product Future stocks"

                    p.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ProductFutureStocks"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])), null, null, false);

                    #endregion
                }
                else
                {
                    #region "Parent Product stock availability"

                    p.StockBalance = (dr["ParentStockBalance"] != DBNull.Value ? (int?)dr["ParentStockBalance"] : null);
                    p.OnStockFromDate = (dr["ParentOnStockFromDate"] != DBNull.Value ? (DateTime?)dr["ParentOnStockFromDate"] : null);

                    #endregion

                    #region "Product Future stocks (parent)"

                    if (p.ParentProductID != null)
                        p.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ParentProductFutureStocks"].Select(string.Format("ProductID = {0}", (int)dr["ParentProductID"])), null, null, false); //if this is a child, it will get the parent future stock
                    else
                    {
                        if (p.StockParentProductDiscontinuedDate != null && p.StockParentProductDiscontinuedDate.Value.Date < DateTime.Now) //the concatenated product was discontinued
                            p.IsStockParentProductDiscontinued = true;

                        if (p.IsStockParentProductDiscontinued == false)
                            p.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ParentProductFutureStocks"].Select(string.Format("ProductID = {0}", (int)dr["StockParentProductID"])), null, null, false); //if is a concatenated product, make sure it's not discontinued
                        else
                            p.ProductFutureStock = new List<Product_FutureStock>(); //make sure the future stock is empty if the product is discontinued
                    }
                    #endregion
                }

                foreach (Product_FutureStock fs in p.ProductFutureStock)
                {
                    if (fs.Date != null && fs.Date.Value.Date < DateTime.Now.Date) //if the date has expired, move it to today (to avoid duplicates when concatenating batch products)
                    {
                        fs.Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                        fs.isExpired = true;
                    }
                }

                // Here ShowIncomingStock is set for internal stock products too, and no delivery
                // date is shifted. The days-for-weeks flag is read only when future stock exists.
                p.ShowIncomingStock = false;
                if (p.ProductFutureStock.Any() == true)
                {
                    #region "Get (up to) First Incoming (Future) stock as Incoming Stock"

                    bool treatDeliveryWeeksAsDaysForISPs = (bool)dr["TreatDeliveryWeeksAsDaysForISPs"];

                    foreach (Product_FutureStock fs in p.ProductFutureStock)
                    {
                        if (fs.Date != null && fs.Value != null && fs.Value > 0)
                        {
                            p.ShowIncomingStock = true;
                            p.IncomingStockBalance = fs.Value;

                            p.IncomingStockDeliveryDate = fs.Date.Value.AddDays(p.DeliveryWeeksTo.Value * (treatDeliveryWeeksAsDaysForISPs == true && p.isInternalStockProduct.Value == true ? 1 : 7));

                            break;
                        }
                    }
                    #endregion
                }

                // Future stock is dropped once the incoming figures have been taken from it, so
                // block previews carry only IncomingStockBalance, IncomingStockDeliveryDate and
                // ShowIncomingStock.
                p.ProductFutureStock = null;

                #region "New product badge"

                if (dr["ProductNewEndDate"] != DBNull.Value && (DateTime)dr["ProductNewEndDate"] > DateTime.Now)
                {
                    p.isNewProduct = true;
                }

                #endregion

                #region "Discounted product info"

                if ((dr["ProductDiscountEndDate"] == DBNull.Value ||
                    (dr["ProductDiscountEndDate"] != DBNull.Value && (DateTime)dr["ProductDiscountEndDate"] > DateTime.Now))
                    && dr["ProductDiscountPercentage"] != DBNull.Value)
                {
                    p.isDiscountedProduct = true;
                    p.DiscountPercentage = (dr["ProductDiscountPercentage"] == DBNull.Value ? (int?)null : (int?)dr["ProductDiscountPercentage"]);
                }
                #endregion
                // Production-line data is cleared here, after the stock steps and before pricing,
                // so internal stock products still take the ProductID price path.
                if (p.isInternalStockProduct == true)
                {
                    p.PriorityProductionLineID = null;
                    p.ProductionDate = null;
                    p.DeliveryDate = null;
                    p.NearestDeliveryDate = null;
                    p.OrderedQuantity = 0;
                }
                // VAT percentage for this row, 0 when null; it is used for both tier prices and
                // print prices.
                double r = dr["VATPercentage"] != DBNull.Value ? (double)dr["VATPercentage"] : 0;
                if (p.PriorityProductionLineID == null)
                {
                    if (p.ParentProductID == null)
                    {
                        // The lambda reads p only when ProcessProductBlockPricesDataRows
                        // enumerates the rows. That happens inside this call while p still refers
                        // to this row's product.
                        p.ProductPrices = ProcessProductBlockPricesDataRows(ProductPrices.Where(x => x.Field<int>("ProductID") == p.ProductID), r);
                    }
                    else
                    {
                        // Child products use the parent's tiers whose MaximumQuantity reaches the
                        // child's MinimumOrder. A null MinimumOrder makes the lifted comparison
                        // false, so no tiers are left.
                        p.ProductPrices = ProcessProductBlockPricesDataRows(ProductPrices.Where(x => x.Field<int>("ProductID") == p.ParentProductID && x.Field<int>("MaximumQuantity") >= p.MinimumOrder), r);
                    }
                }
                else
                {
                    // These are the same production-line figures as in ProcessDataSet, computed
                    // here before the line's prices load. Only the tiers' quantity bounds matter
                    // for the price-drop figures.
                    p.OrderedQuantityPlusMOQ = p.OrderedQuantity + p.MinimumOrder;
                    if (p.ProductionDate != null)
                        p.DaysOnlineToJoin = (p.ProductionDate.Value.Date - DateTime.Now.Date).Days - 1;

                    if (p.ProductionDate != null && ConfigurationManager.AppSettings["LastChanceToOrder_NumberOfDays"] != null && int.TryParse(ConfigurationManager.AppSettings["LastChanceToOrder_NumberOfDays"].ToString(), out int LastChanceToOrder_NumberOfDays))
                    {
                        if (DateTime.Now.AddDays(LastChanceToOrder_NumberOfDays) > p.ProductionDate)
                        {
                            p.LastChanceToOrder = true;
                        }
                    }
                    // Production-line tiers go through ProductPrices.ProcessProductPreviewDataRows
                    // rather than the local price method.
                    p.ProductPrices = new DataLayer.ProductPrices().ProcessProductPreviewDataRows(ProductionLinePrices.Where(x => x.Field<int>("ProductionLineID") == p.PriorityProductionLineID), r);
                    if (p.ProductPrices != null)
                    {
                        ProductPrice ppTarget = p.ProductPrices.FirstOrDefault(x =>
                            (x.MinimumQuantity <= p.OrderedQuantityPlusMOQ) &&
                            (p.OrderedQuantityPlusMOQ <= x.MaximumQuantity));
                        if (ppTarget == null)
                            ppTarget = p.ProductPrices.OrderBy(x => x.MinimumQuantity).FirstOrDefault();
                        if (ppTarget != null)
                        {
                            if (ppTarget.MaximumQuantity == int.MaxValue)
                            {
                                p.NextPriceDropPercentage = 100;
                                p.NextPriceDropQuantity = 0;
                            }
                            else
                            {
                                p.NextPriceDropPercentage = (int)Math.Truncate((decimal)p.OrderedQuantityPlusMOQ / (decimal)(ppTarget.MaximumQuantity+1) * 100);
                                p.NextPriceDropQuantity = (ppTarget.MaximumQuantity + 1) - p.OrderedQuantityPlusMOQ;
                            }
                        }
                    }
                    
                }

                #region "Print Prices"
                /*Calculating the prices plus print position change and print type change if a customer has this feature*/
                if (p.ProductPrices != null && p.ProductPrices.Count > 0)
                {                       
                    IEnumerable<DataRow> ProductPrintPrices;
                    if (p.PriorityProductionLineID == null)
                    {
                        ProductPrintPrices = ds.Tables["ProductPrintPrices"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"]));

                    }
                    else
                    {
                        ProductPrintPrices = ds.Tables["ProductionLinePrintPrices"].Select(string.Format("ProductionLineID = {0}", (int)p.PriorityProductionLineID));
                    }

                    bool isFixedLogoIds = false;
                    // Fixed logos are matched on ProductBlockID as well, so each block can carry
                    // its own fixed-logo set for the same product.
                    var rowsCustomerProductFixedLogos = ds.Tables["CustomerProductFixedLogos"].Select(string.Format("ProductBlockID = {0} AND ProductID = {1}", ProductBlockID, (int)dr["ProductID"]));
                    if (rowsCustomerProductFixedLogos.Any()){

                        List<DataRow> rowsProductPrintPricesFixedLogoIds = new List<DataRow>();
                        foreach (var drFL in rowsCustomerProductFixedLogos)
                        {
                            var rowsProductPrintPricesTempFixedLogoIds = ProductPrintPrices.Where(x => x.Field<int>("LogoTypeID") == drFL.Field<int>("LogoTypeID") && x.Field<int>("NumberOfColors") == drFL.Field<int>("NumberOfColors") && x.Field<int?>("LogoPositionID") == drFL.Field<int?>("LogoPositionID") && x.Field<int?>("LogoMaxAreaID") == drFL.Field<int?>("LogoMaxAreaID")).ToList();
                            if (rowsProductPrintPricesTempFixedLogoIds != null)
                                rowsProductPrintPricesFixedLogoIds.AddRange(rowsProductPrintPricesTempFixedLogoIds);
                        }
                        ProductPrintPrices = rowsProductPrintPricesFixedLogoIds;
                        isFixedLogoIds =true;
                    }
                    else
                    {
                        ProductPrintPrices = ProductPrintPrices.Where(x => x.Field<bool>("isFixedLogo") == true);
                        if (ProductPrintPrices.Count() > 0)
                        {
                            isFixedLogoIds = true;
                        }
                    }


                    // Each matching print row adds its rounded price plus r percent of it to the
                    // tier, and the tier is rounded after all its rows are added.
                    if(isFixedLogoIds && ProductPrintPrices.Count() > 0)
                    {
                        foreach (ProductPrice pp in p.ProductPrices)
                        {
                            List<DataRow> rowsP;
                            if (p.PriorityProductionLineID == null)
                                rowsP = ProductPrintPrices.Where(x => x.Field<int>("ProductPriceID") == pp.ProductPriceID).ToList();
                            else
                                rowsP = ProductPrintPrices.Where(x => x.Field<int>("ProductionLinePriceID") == pp.ProductPriceID).ToList();

                            if (rowsP != null)
                            {
                                foreach (DataRow drT in rowsP)
                                {
                                    decimal? _ProductPrintPrice = Utils.LinkRound(drT.Field<decimal?>("Price"));
                                    pp.Price += _ProductPrintPrice + ((_ProductPrintPrice * (decimal)r) / RoundDecimals);
                                }
                            pp.Price = Utils.LinkRound(pp.Price);
                            }
                        }
                    }
                }
                #endregion

                // As in ProcessDataSet, min and max include print additions, and the first tier's
                // minimum becomes MinimumOrder.
                if (p.ProductPrices != null && p.ProductPrices.Count > 0)
                {
                    p.MinPrice = p.ProductPrices.Min(x => x.Price);
                    p.MaxPrice = p.ProductPrices.Max(x => x.Price);
                    p.ProductPrices[0].MinimumQuantity = p.MinimumOrder;
                }

                preview.Add(p);


            }

            return preview;

        }

        /// <summary>
        /// Turns price rows into ProductPrice tiers with VAT added and rounded. A row price of 8.00
        /// with VAT 25 gives 8.00 + 8.00 × 25 / 100 = 10.00 before Utils.LinkRound.
        /// </summary>
        public List<ProductPrice> ProcessProductBlockPricesDataRows(IEnumerable<DataRow> rowsProductPrices, double VATPercentageToInclude)
        {
            int RoundDecimals = 100;

            List<ProductPrice> preview = new List<ProductPrice>();
            ProductPrice p;
            foreach (DataRow dr in rowsProductPrices)
            {
                p = new ProductPrice();
                p.MinimumQuantity = (int)dr["MinimumQuantity"];
                p.MaximumQuantity = (int)dr["MaximumQuantity"];
                p.Price = (decimal)dr["Price"];
                p.Price = p.Price + ((p.Price * (decimal)VATPercentageToInclude) / RoundDecimals);
                p.Price = Utils.LinkRound(p.Price);
                // ProductPriceID is taken from whichever ID column the rows carry. A missing
                // column or a null value throws inside its try and is ignored. If both columns
                // hold values, ProductionLinePriceID, read second, wins. This lets the same method
                // handle both product tiers and production-line tiers.
                try
                {
                    p.ProductPriceID = (int)dr["ProductPriceID"];
                }
                catch
                {

                }
                try
                {
                    p.ProductPriceID = (int)dr["ProductionLinePriceID"];
                }
                catch
                {

                }
                preview.Add(p);

            }

            return preview;

        }

        /// <summary>
        /// Maps folder product rows from a supplied row sequence, reading colours, downloads, stock
        /// and price tables from ds. It follows ProcessDataSet's stock and price rules, but prices
        /// every product regardless of customer and applies only fixed-logo print prices. Logo-type
        /// pricing, searched-quantity pricing and the internal stock delivery-date adjustments are
        /// skipped.
        /// </summary>
        public List<ProductPreview> ProcessFoldersDataRows(IEnumerable<DataRow> ProductDataRows, DataSet ds)
        {
            int RoundDecimals = 100;

            List<ProductPreview> preview = new List<ProductPreview>();
            ProductPreview p;
            foreach (DataRow dr in ProductDataRows)
            {
                p = new ProductPreview();
                p.ProductID = (int)dr["ProductID"];
                p.SupplierID = (int)dr["SupplierID"];
                p.SupplierName = dr["SupplierName"].ToString();
                p.SupplierQualityLevel = (dr["SupplierQualityLevel"] != DBNull.Value ? (int?)dr["SupplierQualityLevel"] : null);
                p.ProductIdManual = dr["ProductIdManual"].ToString();
                p.ParentProductID = (dr["ParentProductID"] != DBNull.Value ? (int?)dr["ParentProductID"] : null);
                p.StockParentProductID = (dr["StockParentProductID"] != DBNull.Value ? (int?)dr["StockParentProductID"] : null);
                p.StockParentProductDiscontinuedDate = (dr["StockParentProductDiscontinuedDate"] != DBNull.Value ? (DateTime?)dr["StockParentProductDiscontinuedDate"] : null);
                p.IsStockParentProductDiscontinued = false;
                p.Name = dr["ProductName"].ToString();
                p.ImageName = dr["ImageName"].ToString();
                p.ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + dr["ImageName"].ToString();
                p.ImageAlternativeText = dr["ImageAlternativeText"].ToString();
                p.ProductCardLabel = dr["ProductCardLabel"].ToString();
                p.ProductUnitName = dr["ProductUnitName"].ToString();
                p.CurrencyID = (int?)dr["CurrencyID"];
                p.CurrencyCode = dr["CurrencyCode"].ToString();
                p.CurrencySymbol = dr["CurrencySymbol"].ToString();
                p.DeliveryWeeksFrom = (int?)dr["DeliveryWeeksFrom"];
                p.DeliveryWeeksTo = (int?)dr["DeliveryWeeksTo"];
                p.MinimumOrder = (int?)dr["MinimumOrder"];
                p.MinimumProductionOrder = (int?)dr["MinimumProductionOrder"];
                p.isInternalStockProduct = (bool?)dr["isInternalStockProduct"];
                p.StockBalance = (dr["StockBalance"] != DBNull.Value ? (int?)dr["StockBalance"] : null);
                p.OnStockFromDate = (dr["OnStockFromDate"] != DBNull.Value ? (DateTime?)dr["OnStockFromDate"] : null);
                p.isNewProduct = false;
                p.isDiscountedProduct = false;
                p.PriorityProductionLineID = (dr["PriorityProductProductionLineID"] != DBNull.Value ? (int?)dr["PriorityProductProductionLineID"] : null);
                p.ProductionDate = (dr["ProductionDate"] != DBNull.Value ? (DateTime?)dr["ProductionDate"] : null);
                p.DeliveryDate = (dr["DeliveryDate"] != DBNull.Value ? (DateTime?)dr["DeliveryDate"] : null);
                p.NearestDeliveryDate = (dr["NearestDeliveryDate"] != DBNull.Value ? (DateTime?)dr["NearestDeliveryDate"] : null);
                p.LastChanceToOrder = false;
                p.OrderedQuantity = (int?)dr["OrderedQuantity"];
                p.VATPercentageToInclude = (dr["VATPercentage"] != DBNull.Value ? (double?)dr["VATPercentage"] : 0);
                p.TransportationOriginCountryCode = dr["TransportationOriginCountryCode"].ToString();
                p.TransportationOriginCountryName = dr["TransportationOriginCountryName"].ToString();
                p.isMarketingProduct = (bool?)dr["isMarketingProduct"];

                #region "Product Colors - also used for colors mix match (advanced colors search)"

                p.ProductColors = new ProductColors().ProcessProductPreviewDataRows(ds.Tables["ProductColors"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])));

                #endregion

                #region "Product Downloads"

                p.ProductDownloads = new Products().ProcessProductDownloads(ds.Tables["ProductDownloads"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])), null, null, false);
                #endregion



                if (p.ParentProductID == null && p.StockParentProductID == null)
                {
                    #region "Product Future stocks"

                    p.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ProductFutureStocks"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])),null, null, false);

                    #endregion
                }
                else
                {
                    #region "Parent Product stock availability"

                    p.StockBalance = (dr["ParentStockBalance"] != DBNull.Value ? (int?)dr["ParentStockBalance"] : null);
                    p.OnStockFromDate = (dr["ParentOnStockFromDate"] != DBNull.Value ? (DateTime?)dr["ParentOnStockFromDate"] : null);

                    #endregion

                    #region "Product Future stocks (parent)"

                    if (p.ParentProductID != null)
                        p.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ParentProductFutureStocks"].Select(string.Format("ProductID = {0}", (int)dr["ParentProductID"])), null, null, false); //if this is a child, it will get the parent future stock
                    else
                    {
                        if (p.StockParentProductDiscontinuedDate != null && p.StockParentProductDiscontinuedDate.Value.Date < DateTime.Now) //the concatenated product was discontinued
                            p.IsStockParentProductDiscontinued = true;

                        if (p.IsStockParentProductDiscontinued == false)
                            p.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ParentProductFutureStocks"].Select(string.Format("ProductID = {0}", (int)dr["StockParentProductID"])), null, null, false); //if is a concatenated product, make sure it's not discontinued
                        else
                            p.ProductFutureStock = new List<Product_FutureStock>(); //make sure the future stock is empty if the product is discontinued
                    }
                    #endregion
                }

                foreach (Product_FutureStock fs in p.ProductFutureStock)
                {
                    if (fs.Date != null && fs.Date.Value.Date < DateTime.Now.Date) //if the date has expired, move it to today (to avoid duplicates when concatenating batch products)
                    {
                        fs.Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                        fs.isExpired = true;
                    }
                }

                p.ShowIncomingStock = false;
                // Incoming stock is shown only when nothing is on hand: StockBalance must be 0 or
                // less, and a null balance skips the block.
                if (p.StockBalance <= 0 && p.ProductFutureStock.Any() == true)
                {
                    #region "Get (up to) First Incoming (Future) stock as Incoming Stock"

                    bool treatDeliveryWeeksAsDaysForISPs = (bool)dr["TreatDeliveryWeeksAsDaysForISPs"];

                    foreach (Product_FutureStock fs in p.ProductFutureStock)
                    {
                        if (fs.Date != null && fs.Value != null && fs.Value > 0)
                        {
                            p.ShowIncomingStock = true;
                            p.IncomingStockBalance = fs.Value;

                            p.IncomingStockDeliveryDate = fs.Date.Value.AddDays(p.DeliveryWeeksTo.Value * (treatDeliveryWeeksAsDaysForISPs == true && p.isInternalStockProduct.Value == true ? 1 : 7));

                            break;
                        }
                    }
                    #endregion
                }

                #region "New product badge"

                if (dr["ProductNewEndDate"] != DBNull.Value && (DateTime)dr["ProductNewEndDate"] > DateTime.Now)
                {
                    p.isNewProduct = true;
                }

                #endregion

                #region "Discounted product info"

                if ((dr["ProductDiscountEndDate"] == DBNull.Value ||
                    (dr["ProductDiscountEndDate"] != DBNull.Value && (DateTime)dr["ProductDiscountEndDate"] > DateTime.Now))
                    && dr["ProductDiscountPercentage"] != DBNull.Value)
                {
                    p.isDiscountedProduct = true;
                    p.DiscountPercentage = (dr["ProductDiscountPercentage"] == DBNull.Value ? (int?)null : (int?)dr["ProductDiscountPercentage"]);
                }
                #endregion

                // Internal stock products lose production-line data here, after the stock steps
                // and before pricing.
                if (p.isInternalStockProduct == true)
                {
                    p.PriorityProductionLineID = null;
                    p.ProductionDate = null;
                    p.DeliveryDate = null;
                    p.NearestDeliveryDate = null;
                    p.OrderedQuantity = 0;
                }

                if (p.PriorityProductionLineID == null)
                {
                    if (p.ParentProductID == null)
                    {
                        p.ProductPrices = new ProductPrices().ProcessProductPreviewDataRows(ds.Tables["ProductPrices"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])), (double)p.VATPercentageToInclude);
                    }
                    else
                    {
                        p.ProductPrices = new ProductPrices().ProcessProductPreviewDataRows(ds.Tables["ProductPrices"].Select(string.Format("ProductID = {0} AND MaximumQuantity >= {1}", (int)dr["ParentProductID"], (int)dr["MinimumOrder"])), (double)p.VATPercentageToInclude);
                    }
                }
                else
                {
                    p.OrderedQuantityPlusMOQ = p.OrderedQuantity + p.MinimumOrder;
                    if (p.ProductionDate != null)
                        p.DaysOnlineToJoin = (p.ProductionDate.Value.Date - DateTime.Now.Date).Days - 1;

                    if (p.ProductionDate != null && ConfigurationManager.AppSettings["LastChanceToOrder_NumberOfDays"] != null && int.TryParse(ConfigurationManager.AppSettings["LastChanceToOrder_NumberOfDays"].ToString(), out int LastChanceToOrder_NumberOfDays))
                    {
                        if (DateTime.Now.AddDays(LastChanceToOrder_NumberOfDays) > p.ProductionDate)
                        {
                            p.LastChanceToOrder = true;
                        }
                    }
                    p.ProductPrices = new ProductPrices().ProcessProductPreviewDataRows(ds.Tables["ProductionLinePrices"].Select(string.Format("ProductionLineID = {0}", (int)p.PriorityProductionLineID)), (double)p.VATPercentageToInclude);
                    if (p.ProductPrices != null)
                    {
                        ProductPrice ppTarget = p.ProductPrices.FirstOrDefault(x =>
                            (x.MinimumQuantity <= p.OrderedQuantityPlusMOQ) &&
                            (p.OrderedQuantityPlusMOQ <= x.MaximumQuantity));
                        if (ppTarget == null)
                            ppTarget = p.ProductPrices.OrderBy(x => x.MinimumQuantity).FirstOrDefault();
                        if (ppTarget != null)
                        {
                            if (ppTarget.MaximumQuantity == int.MaxValue)
                            {
                                p.NextPriceDropPercentage = 100;
                                p.NextPriceDropQuantity = 0;
                            }
                            else
                            {
                                p.NextPriceDropPercentage = (int)Math.Truncate((decimal)p.OrderedQuantityPlusMOQ / (decimal)(ppTarget.MaximumQuantity + 1) * 100);
                                p.NextPriceDropQuantity = (ppTarget.MaximumQuantity + 1) - p.OrderedQuantityPlusMOQ;
                            }
                        }

                    }
                }

                /*Calculating the prices plus print position change and print type change if a customer has this feature*/
                if (p.ProductPrices != null && p.ProductPrices.Count > 0)
                {
                    IEnumerable<DataRow> ProductPrintPrices;
                    if (p.PriorityProductionLineID == null)
                    {
                        ProductPrintPrices = ds.Tables["ProductPrintPrices"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"]));

                    }
                    else
                    {
                        ProductPrintPrices = ds.Tables["ProductionLinePrintPrices"].Select(string.Format("ProductionLineID = {0}", (int)p.PriorityProductionLineID));
                    }

                    bool isFixedLogoIds = false;
                    var rowsCustomerProductFixedLogos = ds.Tables["CustomerProductFixedLogos"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"]));
                    if (rowsCustomerProductFixedLogos.Any())
                    {

                        List<DataRow> rowsProductPrintPricesFixedLogoIds = new List<DataRow>();
                        foreach (var drFL in rowsCustomerProductFixedLogos)
                        {
                            var rowsProductPrintPricesTempFixedLogoIds = ProductPrintPrices.Where(x => x.Field<int>("LogoTypeID") == drFL.Field<int>("LogoTypeID") && x.Field<int>("NumberOfColors") == drFL.Field<int>("NumberOfColors") && x.Field<int?>("LogoPositionID") == drFL.Field<int?>("LogoPositionID") && x.Field<int?>("LogoMaxAreaID") == drFL.Field<int?>("LogoMaxAreaID")).ToList();
                            if (rowsProductPrintPricesTempFixedLogoIds != null)
                                rowsProductPrintPricesFixedLogoIds.AddRange(rowsProductPrintPricesTempFixedLogoIds);
                        }
                        ProductPrintPrices = rowsProductPrintPricesFixedLogoIds;
                        isFixedLogoIds = true;
                    }
                    else
                    {
                        ProductPrintPrices = ProductPrintPrices.Where(x => x.Field<bool>("isFixedLogo") == true);
                        if (ProductPrintPrices.Count() > 0)
                        {
                            isFixedLogoIds = true;
                        }
                    }



                    // Fixed-logo print rows are added to each tier with VAT exactly as in
                    // ProcessDataSet.
                    if (isFixedLogoIds && ProductPrintPrices.Count() > 0)
                    {
                        foreach (ProductPrice pp in p.ProductPrices)
                        {
                            List<DataRow> rowsP;
                            if (p.PriorityProductionLineID == null)
                                rowsP = ProductPrintPrices.Where(x => x.Field<int>("ProductPriceID") == pp.ProductPriceID).ToList();
                            else
                                rowsP = ProductPrintPrices.Where(x => x.Field<int>("ProductionLinePriceID") == pp.ProductPriceID).ToList();

                            if (rowsP != null)
                            {
                                foreach (DataRow drT in rowsP)
                                {
                                    decimal? _ProductPrintPrice = Utils.LinkRound(drT.Field<decimal?>("Price"));
                                    pp.Price += _ProductPrintPrice + ((_ProductPrintPrice * (decimal)p.VATPercentageToInclude) / RoundDecimals);
                                }
                                pp.Price = Utils.LinkRound(pp.Price);
                            }
                        }
                    }
                }

                if (p.ProductPrices != null && p.ProductPrices.Count > 0)
                {
                    p.MinPrice = p.ProductPrices.Min(x => x.Price);
                    p.MaxPrice = p.ProductPrices.Max(x => x.Price);
                    p.ProductPrices[0].MinimumQuantity = p.MinimumOrder;
                }

                preview.Add(p);

            }

            return preview;

        }

        /// <summary>
        /// Name suggestions through GetProductName. customerID is always sent and userID only when
        /// given. The single result set is read as Tables[0], so no table mapping is needed.
        /// </summary>
        public List<SearchProduct> getSearchProductName(string name, int customerID, string languageCode, int? userID)
        {

            List<SearchProduct> preview = new List<SearchProduct>();
            DataSet ds = new DataSet();
            SqlConnection connection = OpenConnection();

            try
            {
                SqlCommand sqlCommand = connection.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "[dbo].[GetProductName]";
                sqlCommand.Parameters.Add(new SqlParameter("SearchName", name));
                sqlCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                sqlCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                if (userID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("UserID", userID));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlCommand;
                da.Fill(ds);

                preview = ProcessSearchProductDataSet(ds);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return preview;

        }

        public List<SearchProduct> ProcessSearchProductDataSet(DataSet ds)
        {
            List<SearchProduct> preview = new List<SearchProduct>();
            SearchProduct p;
            // Only the ProductName column is read from each row.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                p = new SearchProduct();
                p.ProductName = dr["ProductName"].ToString();

                preview.Add(p);

            }

            return preview;

        }


        /// <summary>
        /// Material suggestions through GetProductMaterials, with the same fixed parameters as the
        /// name lookup but no user ID.
        /// </summary>
        public List<SearchMaterial> getSearchProductMaterial(string material, int customerID, string languageCode)
        {

            List<SearchMaterial> preview = new List<SearchMaterial>();
            DataSet ds = new DataSet();
            SqlConnection connection = OpenConnection();

            try
            {
                SqlCommand sqlCommand = connection.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "[dbo].[GetProductMaterials]";
                sqlCommand.Parameters.Add(new SqlParameter("SearchMaterial", material));
                sqlCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                sqlCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlCommand;
                da.Fill(ds);

                preview = ProcessSearchProductMaterialsDataSet(ds);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return preview;

        }

        public List<SearchMaterial> ProcessSearchProductMaterialsDataSet(DataSet ds)
        {
            List<SearchMaterial> preview = new List<SearchMaterial>();
            SearchMaterial p;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                p = new SearchMaterial();
                // Materials are trimmed on the way out, so two values that differ only by
                // surrounding spaces become equal strings but still appear as separate entries.
                p.ProductMaterial = dr["ProductMaterial"].ToString().Trim();

                preview.Add(p);

            }

            return preview;

        }

        /// <summary>
        /// Search phrase statistics. The customer and each date bound are sent only when supplied,
        /// so passing all nulls leaves every one of those parameters out.
        /// </summary>
        public List<SearchPhrase> getSearchPhrases(int? customerID, DateTime? FromDate, DateTime? ToDate)
        {
            List<SearchPhrase> preview = new List<SearchPhrase>();
            DataSet ds = new DataSet();
            SqlConnection connection = OpenConnection();

            try
            {
                SqlCommand sqlCommand = connection.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "[dbo].[GetSearchPhrases]";
                if (customerID != null)
                    sqlCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                if (FromDate != null)
                    sqlCommand.Parameters.Add(new SqlParameter("FromDate", FromDate));
                if (ToDate != null)
                    sqlCommand.Parameters.Add(new SqlParameter("ToDate", ToDate));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlCommand;
                da.Fill(ds);

                preview = ProcessSearchPhrasesDataSet(ds);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return preview;
        }

        public List<SearchPhrase> ProcessSearchPhrasesDataSet(DataSet ds)
        {
            List<SearchPhrase> preview = new List<SearchPhrase>();
            SearchPhrase p;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                p = new SearchPhrase();
                p.SearchPhraseText = dr["SearchPhrase"].ToString();
                p.WebshopName = dr["WebShop"].ToString();
                // TimesSearched is cast directly, so the column must hold a non-null int.
                p.TimesSearched = (int?)dr["TimesSearched"];

                preview.Add(p);

            }

            return preview;

        }


        #endregion

    }
}
