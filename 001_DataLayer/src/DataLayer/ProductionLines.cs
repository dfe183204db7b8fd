/*
 * Reads and updates production lines through SQL Server stored procedures, with each call opening
 * a connection from the base class and closing it in a finally block. The read methods fill a
 * DataSet whose result sets are mapped to named tables. ProcessDataSet then turns each
 * ProductionLines row into a ProductionLine model, attaching filtered print prices, price tiers,
 * progress toward the next price drop and, outside admin mode, additional costs. Most update
 * methods pass values to a procedure and turn its integer return value into a bool or a message.
 * updateProductionLine also refreshes user budgets for the orders the procedure reports.
 * checkProductionLineMerge asks the database whether a proposed delivery date would merge the line
 * with another one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using Models;
using CommonDLL;
using System.Collections;

namespace DataLayer
{
    /// <summary>
    /// Data access for production lines. Every public method works on its own connection and keeps
    /// nothing in fields, so an instance can be created for a single call.
    /// </summary>
    public class ProductionLines : BaseClass
    {
        public ProductionLines() : base()
        {

        }

        /// <summary>
        /// Paged admin listing. pageSize and pageIndex go to the procedure unchanged, optional
        /// filters are sent only when they have a value, and booleans are sent as 0 or 1. Only four
        /// result sets are mapped, which is why ProcessDataSet is called with admin set to true.
        /// </summary>
        public List<ProductionLine> getProductionLinesAdmin(int pageSize, int pageIndex, int? productID, bool inactive, bool deletedProducts, bool deletedProductionLines, int? currencyID, int? customerID, bool sortByPrice)
        {
            List<ProductionLine> productionLines = new List<ProductionLine>();
            // Filled by the adapter. The table names it ends up with are the names ProcessDataSet
            // looks up.
            DataSet DsProductionLines = new DataSet();

            // The connection comes from the base class and is closed in the finally block below,
            // including when an exception is rethrown.
            SqlConnection Conn = OpenConnection();

            try
            {

                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetAdminProductionLines]";
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                // Nullable filters are added only when set, so the procedure receives no parameter
                // at all instead of a null.
                if (productID.HasValue) cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                if (currencyID.HasValue) cmd.Parameters.Add(new SqlParameter("CurrencyID", currencyID));
                if (customerID.HasValue) cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                // When a specific product is requested, deleted products are included regardless
                // of the flag. For example, productID 42 with deletedProducts false still sends 1.
                cmd.Parameters.Add(new SqlParameter("DeletedProducts", productID.HasValue ? 1 : (deletedProducts ? 1 : 0)));//if admin enables fetching deleted products, allow 
                cmd.Parameters.Add(new SqlParameter("DeletedProductionLines", deletedProductionLines ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("Inactive", inactive ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("SortByPrice", sortByPrice ? 1 : 0));


                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // Procedure result sets arrive as Table, Table1 and so on, in order. These
                // mappings give them the names ProcessDataSet reads, so the procedure's result-set
                // order must match this list.
                da.TableMappings.Add("Table", "ProductionLines");
                da.TableMappings.Add("Table1", "ProductionLinePrices");
                da.TableMappings.Add("Table2", "ProductionLinePrintPrices");
                da.TableMappings.Add("Table3", "CustomerProductFixedLogos");
                da.Fill(DsProductionLines);

                // With admin true, ProcessDataSet reads TotalItemsCount and skips the
                // additional-cost tables, which this query does not map. With includeVAT false,
                // every price in the admin listing is built with a VAT percentage of 0.
                productionLines = ProcessDataSet(DsProductionLines, true, false);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }


            return productionLines;
        }

        /// <summary>
        /// Unpaged and language-specific listing. It can be narrowed to a user and to an explicit
        /// set of production line IDs, and it maps eight result sets, including additional costs,
        /// their options and their prices.
        /// </summary>
        public List<ProductionLine> getProductionLines(string languageCode, int? productID, bool inactive, bool deletedProducts, bool deletedProductionLines, int? currencyID, int? customerID, bool sortByPrice, List<int> ProductionLineIDs, bool includeVAT, int? userID)
        {
            List<ProductionLine> productionLines = new List<ProductionLine>();
            DataSet DsProductionLines = new DataSet();

            SqlConnection Conn = OpenConnection();

            try
            {

                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductionLines]";
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (productID.HasValue) cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                if (currencyID.HasValue) cmd.Parameters.Add(new SqlParameter("CurrencyID", currencyID));
                if (customerID.HasValue) cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("DeletedProducts", productID.HasValue ? 1 : (deletedProducts ? 1 : 0)));//if admin enables fetching deleted products, allow 
                cmd.Parameters.Add(new SqlParameter("DeletedProductionLines", deletedProductionLines ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("Inactive", inactive ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("SortByPrice", sortByPrice ? 1 : 0));

                // UserID is sent only when given, and only this listing passes it.
                if (userID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("UserID", userID));


                // A null list leaves the filter out entirely. An empty list still sends an empty
                // table, and duplicate IDs are sent as they are.
                if (ProductionLineIDs != null)
                {
                    // The IDs travel as a table-valued parameter: a one-column DataTable with one
                    // row per ID, marked Structured so SQL Server receives it as a table. The
                    // column layout has to match the table type the procedure expects.
                    DataTable ProductionLineIDsTable = new DataTable("ProductionLines");
                    ProductionLineIDsTable.Columns.Add("ProductionLineID");

                    foreach (int i in ProductionLineIDs)
                    {
                        ProductionLineIDsTable.Rows.Add(i);
                    }

                    SqlParameter productionLineParam = cmd.Parameters.AddWithValue("ProductionLineIDs", ProductionLineIDsTable);
                    productionLineParam.SqlDbType = SqlDbType.Structured;
                }

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // Tables 4 to 7 feed the additional-cost step in ProcessDataSet. The procedure
                // must return all eight sets in this order, because the non-admin path looks each
                // of them up by name.
                da.TableMappings.Add("Table", "ProductionLines");
                da.TableMappings.Add("Table1", "ProductionLinePrices");
                da.TableMappings.Add("Table2", "ProductionLinePrintPrices");
                da.TableMappings.Add("Table3", "CustomerProductFixedLogos");
                da.TableMappings.Add("Table4", "ProductionLineAdditionalCosts");
                da.TableMappings.Add("Table5", "ProductionLineAdditionalCostsPrices");
                da.TableMappings.Add("Table6", "ProductionLineAdditionalCostOptions");
                da.TableMappings.Add("Table7", "ProductionLineAdditionalCostOptionsPrices");
                da.Fill(DsProductionLines);

                // With admin false, additional costs are attached, and VAT is applied only when
                // includeVAT is true.
                productionLines = ProcessDataSet(DsProductionLines, false, includeVAT);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }


            return productionLines;
        }

        /// <summary>
        /// Fetches one production line by ID through the same procedure as getProductionLines,
        /// without SortByPrice and without forcing deleted products on. It returns the first
        /// processed line, or null when the procedure returns no ProductionLines rows.
        /// </summary>
        public ProductionLine getProductionLine(string languageCode, int productionLineID, int? currencyID, int? customerID, bool inactive, bool deletedProducts, bool deletedProductionLines, bool includeVAT)
        {
            ProductionLine productionLine;
            DataSet DsProductionLines = new DataSet();

            SqlConnection Conn = OpenConnection();

            try
            {

                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductionLines]";
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                // A single ProductionLineID is sent here in place of the ProductionLineIDs table
                // used by the listing.
                cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));
                if (currencyID.HasValue) cmd.Parameters.Add(new SqlParameter("CurrencyID", currencyID));
                if (customerID.HasValue) cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("DeletedProducts", (deletedProducts ? 1 : 0)));//if admin enables fetching deleted products, allow 
                cmd.Parameters.Add(new SqlParameter("DeletedProductionLines", deletedProductionLines ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("Inactive", inactive ? 1 : 0));


                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "ProductionLines");
                da.TableMappings.Add("Table1", "ProductionLinePrices");
                da.TableMappings.Add("Table2", "ProductionLinePrintPrices");
                da.TableMappings.Add("Table3", "CustomerProductFixedLogos");
                da.TableMappings.Add("Table4", "ProductionLineAdditionalCosts");
                da.TableMappings.Add("Table5", "ProductionLineAdditionalCostsPrices");
                da.TableMappings.Add("Table6", "ProductionLineAdditionalCostOptions");
                da.TableMappings.Add("Table7", "ProductionLineAdditionalCostOptionsPrices");
                da.Fill(DsProductionLines);

                List<ProductionLine> processed = ProcessDataSet(DsProductionLines, false, includeVAT);
                // An unknown ID, or one excluded by the inactive or deleted flags, yields an empty
                // list and therefore null rather than an exception.
                if (processed.Count > 0)
                    productionLine = processed.First();
                else
                    productionLine = null;



            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }


            return productionLine;
        }

        /// <summary>
        /// Builds one model per ProductionLines row and pulls each line's child rows from the other
        /// named tables by ProductionLineID. ProductionLines, ProductionLinePrices,
        /// ProductionLinePrintPrices and CustomerProductFixedLogos must exist, and when admin is
        /// false the four additional-cost tables must exist too. Rows in ProductionLinePrintPrices
        /// can have their isFixedLogo column set to true as a side effect.
        /// </summary>
        public List<ProductionLine> ProcessDataSet(DataSet ds, bool admin, bool includeVAT)
        {
            List<ProductionLine> pls = new List<ProductionLine>();

            foreach (DataRow dr in ds.Tables["ProductionLines"].Rows)
            {
                // Columns read with a direct cast must be non-null in every row, or the cast
                // throws. Nullable columns are checked against DBNull first. isLogoDisabled counts
                // as disabled only when it holds the integer 1, and a missing VATPercentage
                // becomes 0.0.
                ProductionLine pl = new ProductionLine
                {
                    ProductionLineID = (int)dr["ProductionLineID"],
                    ProductID = (int)dr["ProductID"],
                    ProductionDate = (DateTime)dr["ProductionDate"],
                    DeliveryDate = (DateTime)dr["DeliveryDate"],
                    CurrencyID = (int)dr["CurrencyID"],
                    PrintPricesCurrencyID = (int)dr["PrintPricesCurrencyID"],
                    CurrencyCode = dr["CurrencyCode"].ToString(),
                    CurrencySymbol = dr["CurrencySymbol"].ToString(),
                    PiecesPerUnit = (int)dr["PiecesPerUnit"],
                    UnitWeight = (double)dr["UnitWeight"],
                    UnitsPerCarton = dr["UnitsPerCarton"] != DBNull.Value ? (int?)dr["UnitsPerCarton"] : null,
                    Quantity = (int)dr["Quantity"],
                    QuantityForFixedLogoProducts = (int)dr["QuantityForFixedLogoProducts"],
                    QuantityForFixedLogoProducts2 = (int)dr["QuantityForFixedLogoProducts2"],
                    ProductionLineCreationDate = (DateTime)dr["ProductionLineCreationDate"],
                    DiscountPercentage = dr["DiscountPercentage"] != DBNull.Value ? (double?)dr["DiscountPercentage"] : null,
                    IsLogoDisabled = dr["isLogoDisabled"] != DBNull.Value && (int)dr["isLogoDisabled"] == 1,
                    VATPercentageToInclude = dr["VATPercentage"] != DBNull.Value ? (double?)dr["VATPercentage"] : 0.0,

                    LastUpdateDate = dr["LastUpdateDate"] != DBNull.Value ? (DateTime?)dr["LastUpdateDate"] : null,
                    LastUpdatedByUserID = dr["LastUpdatedByUserID"] != DBNull.Value ? (int?)dr["LastUpdatedByUserID"] : null,
                    LastUpdatedByUserName = dr["LastUpdatedByUserName"] != DBNull.Value ? dr["LastUpdatedByUserName"].ToString() : null,
                };

                // These are cast straight to bool, so both columns must be non-null bit values.
                pl.isLocked = (bool)dr["isLocked"];
                pl.isDeleted = (bool)dr["isDeleted"];

                pl.InternalNote = dr["InternalNote"] != DBNull.Value ? dr["InternalNote"].ToString() : null;
                pl.ProductionStartedNote = dr["ProductionStartedNote"] != DBNull.Value ? dr["ProductionStartedNote"].ToString() : null;
                pl.ProductionCompletedNote = dr["ProductionCompletedNote"] != DBNull.Value ? dr["ProductionCompletedNote"].ToString() : null;

                // includeVAT false overrides whatever VATPercentage the row carried, so later
                // price processing receives 0.
                if (!includeVAT)
                    pl.VATPercentageToInclude = 0;

                // Whole calendar days from today until the production date, minus one. A
                // production date five days ahead gives 4, tomorrow gives 0 and today gives -1.
                // Using .Value is safe to rely on because the direct cast above already required a
                // value.
                pl.ProductionStartsInNumberOfDays = (pl.ProductionDate.Value.Date - DateTime.Now.Date).Days - 1;

                // production line print prices
                IEnumerable<DataRow> productionLinePrintPricesRows = ds.Tables["ProductionLinePrintPrices"].Select(string.Format("ProductionLineID = {0}", (int)dr["ProductionLineID"]));

                // When logos are disabled, no print prices are passed on at all (null). Otherwise,
                // the fixed logos stored for this line decide which print prices remain.
                if (pl.IsLogoDisabled.Value)
                {
                    productionLinePrintPricesRows = null;
                }
                else
                {
                    // Fixed logos are matched to print prices on four attributes: LogoTypeID,
                    // NumberOfColors, LogoPositionID and LogoMaxAreaID. The last two are nullable,
                    // and two nulls count as equal.
                    var customerProductFixedLogos = ds.Tables["CustomerProductFixedLogos"].Select(string.Format("ProductionLineID = {0}", (int)dr["ProductionLineID"]));

                    if (customerProductFixedLogos.Any())
                    {
                        // Matches for every fixed logo are concatenated. A print price that
                        // matches two fixed logos therefore appears twice, and prices that match
                        // none are dropped.
                        var filteredPrintPricesRows = new List<DataRow>();

                        foreach (DataRow drFL in customerProductFixedLogos)
                        {
                            //get print prices that correspond to this fixed logo
                            var printPricesRows = productionLinePrintPricesRows.Where(x => (x.Field<int>("LogoTypeID") == drFL.Field<int>("LogoTypeID")) && (x.Field<int>("NumberOfColors") == drFL.Field<int>("NumberOfColors")) && (x.Field<int?>("LogoPositionID") == drFL.Field<int?>("LogoPositionID")) && (x.Field<int?>("LogoMaxAreaID") == drFL.Field<int?>("LogoMaxAreaID"))).ToList();
                            if (printPricesRows != null)
                                filteredPrintPricesRows.AddRange(printPricesRows);
                        }

                        // The filtered list replaces the original selection, and the loop below
                        // marks each row that was kept.
                        productionLinePrintPricesRows = filteredPrintPricesRows;

                        foreach (DataRow dr1 in productionLinePrintPricesRows)
                        {
                            // Writes into the DataSet's own rows, so the flag is seen by
                            // ProcessProductionLineDataRows and by anything else reading this
                            // DataSet afterwards.
                            dr1.SetField<bool>("isFixedLogo", true);
                        }
                    }
                    else
                    {
                        // With no fixed logos, a print price already flagged isFixedLogo in the
                        // data still narrows the list. Only rows sharing the first flagged row's
                        // four logo attributes are kept, and if no row is flagged, all print
                        // prices stay.
                        var PrintPriceWithFixedLogo = productionLinePrintPricesRows.Where(x => x.Field<bool?>("isFixedLogo") == true).FirstOrDefault();

                        if (PrintPriceWithFixedLogo != null)
                        {
                            // This Where is lazy and runs only when the rows are enumerated later.
                            // It captures PrintPriceWithFixedLogo, which does not change
                            // afterwards.
                            productionLinePrintPricesRows = productionLinePrintPricesRows.Where(x => (x.Field<int>("LogoTypeID") == PrintPriceWithFixedLogo.Field<int>("LogoTypeID")) && (x.Field<int>("NumberOfColors") == PrintPriceWithFixedLogo.Field<int>("NumberOfColors")) && (x.Field<int?>("LogoPositionID") == PrintPriceWithFixedLogo.Field<int?>("LogoPositionID")) && (x.Field<int?>("LogoMaxAreaID") == PrintPriceWithFixedLogo.Field<int?>("LogoMaxAreaID")));
                        }
                    }
                }
                // Price tiers for this line are built from its ProductionLinePrices rows and the
                // print prices chosen above (null when logos are disabled). They use the line's
                // VAT percentage as it stands after the includeVAT override.
                pl.ProductionLinePrices = new ProductionLinePrices().ProcessProductionLineDataRows(ds.Tables["ProductionLinePrices"].Select(string.Format("ProductionLineID = {0}", (int)dr["ProductionLineID"])), productionLinePrintPricesRows, null, null, null, true, (double)pl.VATPercentageToInclude, true);
                if (pl.ProductionLinePrices != null)
                {
                    // Cast directly, so MinimumOrder must be present and non-null whenever prices
                    // were returned.
                    int MinimumOrder = (int)dr["MinimumOrder"];

                    // Finds the tier that would apply if one more minimum order were added to the
                    // current quantity. Tier bounds are inclusive at both ends, and the first
                    // match wins. If no tier matches, both next-drop fields stay unset.
                    var nextPricePer1 = pl.ProductionLinePrices.FirstOrDefault(x => x.MinimumQuantity <= (pl.Quantity + MinimumOrder) && (pl.Quantity + MinimumOrder) <= x.MaximumQuantity);
                    if (nextPricePer1 != null)
                    {
                        // The open-ended top tier has no further drop, so it reports 100 percent
                        // with 0 pieces to go. This branch also keeps MaximumQuantity + 1 below
                        // from overflowing.
                        if (nextPricePer1.MaximumQuantity == int.MaxValue)
                        {
                            pl.NextPriceDropPercentage = 100;
                            pl.NextPriceDropQuantity = 0;
                        }
                        else
                        {
                            // Truncated percentage of the way to the next tier. With Quantity 700
                            // and MinimumOrder 300 the target is 1000; in a 500–1999 tier the next
                            // tier starts at 2000, giving 1000/2000*100 = 50 percent and 2000 -
                            // 1000 = 1000 pieces still needed. Decimal division keeps the fraction
                            // from becoming 0 before the multiply.
                            pl.NextPriceDropPercentage = (int)Math.Truncate(((decimal)(pl.Quantity + MinimumOrder)) / (decimal)(nextPricePer1.MaximumQuantity + 1) * 100);
                            pl.NextPriceDropQuantity = (nextPricePer1.MaximumQuantity + 1) - (pl.Quantity + MinimumOrder);
                        }
                    }
                }
                // Admin datasets carry a paging total on each row. Non-admin datasets carry
                // additional costs instead, and each of their four tables is filtered by this
                // line's ID and priced with the same VAT percentage.
                if (admin)
                {
                    pl.TotalItemsCount = dr["TotalItemsCount"] != DBNull.Value ? (int?)dr["TotalItemsCount"] : null;
                }
                else
                {
                    pl.ProductionLineAdditionalCosts = new ProductAdditionalCosts().ProcessProductionLineDataRows(ds.Tables["ProductionLineAdditionalCosts"].Select(string.Format("ProductionLineID = {0}", (int)dr["ProductionLineID"])), ds.Tables["ProductionLineAdditionalCostOptions"].Select(string.Format("ProductionLineID = {0}", (int)dr["ProductionLineID"])), ds.Tables["ProductionLineAdditionalCostsPrices"].Select(string.Format("ProductionLineID = {0}", (int)dr["ProductionLineID"])), ds.Tables["ProductionLineAdditionalCostOptionsPrices"].Select(string.Format("ProductionLineID = {0}", (int)dr["ProductionLineID"])), (double)pl.VATPercentageToInclude);
                }

                pls.Add(pl);
            }

            return pls;

        }

        /// <summary>
        /// Sends the editable fields to UpdateProductionLine, which returns a status code plus a
        /// result set of affected order IDs. Each listed order is reloaded and its user budget is
        /// refreshed with the order's current amount including VAT and excluding rejected items.
        /// The status code is then turned into a message.
        /// </summary>
        public string updateProductionLine(int productionLineID, ProductionLineUpdate pl)
        {
            int result = 0;
            string ResultText = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection Conn = OpenConnection();

            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateProductionLine]";
                cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));
                cmd.Parameters.Add(new SqlParameter("DeliveryDate", pl.DeliveryDate));
                cmd.Parameters.Add(new SqlParameter("DiscountPercentage", pl.DiscountPercentage));

                cmd.Parameters.Add(new SqlParameter("LastUpdatedByUserID", pl.LastUpdatedByUserID));

                cmd.Parameters.Add(new SqlParameter("DeliveryNotificationMessage", pl.DeliveryNotificationMessage));
                cmd.Parameters.Add(new SqlParameter("DonotAllowJoinOrders", pl.DonotAllowJoinOrders));

                // The procedure's RETURN value is read through a ReturnValue parameter. That value
                // is available only after all result sets have been read, which Fill does before
                // it is used below.
                SqlParameter retVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;


                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // The procedure's single result set is named Orders, and rows with a null OrderID
                // are skipped.
                da.TableMappings.Add("Table", "Orders");
                da.Fill(ds);


                result = (int)retVal.Value;

                List<int> orderIDs = new List<int>();
                foreach (DataRow dr in ds.Tables["Orders"].Rows)
                {
                    if (dr["OrderID"] != DBNull.Value)
                        orderIDs.Add((int)dr["OrderID"]);
                }

                if (orderIDs.Count > 0)
                {
                    foreach (int orderID in orderIDs)
                    {
                        // Each order is loaded with language "en" and fixed flags, and an order
                        // that loads as null is skipped. These budget calls run after the update
                        // has already been committed by the procedure call above.
                        Order o = new Orders().getOrder(orderID, "en", false, true, false, false);
                        if (o != null)
                        {
                            // The order's amount is cast to decimal and handed, together with the
                            // order ID, to UserBudgets.
                            decimal CurrentTotalForBudgetUpdate = (decimal)o.OrderCurrentAmountWithVATWithoutRejectedItems;
                            new UserBudgets().FixUserBudget(orderID, CurrentTotalForBudgetUpdate);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ResultText = ex.Message; throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }

            // Codes: 1 means a plain update, 2 means another line was absorbed into this one, 3
            // means this line was absorbed into another and deleted, 0 means nothing changed, and
            // -1 means not found. Any other code returns an empty string.
            if (result == 1)
                ResultText = "Production line successfully updated.";
            else if (result == 2)
                ResultText = "Production line successfully updated. Another production line for this product which had same delivery date was merged with this production line and deleted.";
            else if (result == 3)
                ResultText = "Production line successfully updated. This production line was merged with another production line for this product which has same delivery date. This production line was deleted.";
            else if (result == 0)
                ResultText = "No changes were made.";
            else if (result == -1)
                ResultText = "Production line not found.";

            return ResultText;
        }

        /// <summary>
        /// Previews whether moving the line to pl.DeliveryDate would merge it with another line. It
        /// returns price-drop notifications built from the Orders and Product result sets when the
        /// procedure returns 1 and the first set has rows, and null in every other case.
        /// </summary>
        public Notifications checkProductionLineMerge(int productionLineID, ProductionLineUpdate pl)
        {
            // result:  1 - Merge will be successful
            //          0 - Another productionline in this same delivery date does not exist
            int result = 0;
            DataSet ds = new DataSet();
            var notification = new Notifications();

            SqlConnection Conn = OpenConnection();

            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CheckProductionLineMerge]";
                cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));
                cmd.Parameters.Add(new SqlParameter("DeliveryDate", pl.DeliveryDate));

                SqlParameter retVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;


                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "Orders");
                da.TableMappings.Add("Table1", "Product");
                da.Fill(ds);


                // Any code other than 1 collapses to 0 below, so only a 1 that comes with rows
                // produces a notification.
                result = (int)retVal.Value;

                if (result == 1)
                {
                    // A return of 1 with no result sets, or with an empty first set, is treated as
                    // no merge.
                    if (ds.Tables.Count == 0)
                        result = 0;
                    else
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                            notification = new OrderItems().FetchPriceDropData(ds, false, null);
                        else
                            result = 0;
                    }
                }
                else
                    result = 0;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }

            if (result == 1)
            {
                return notification;
            }

            return null;
        }

        /// <summary>
        /// Marks production as started or not started. The start date is sent only when starting,
        /// otherwise a null value is sent, and the note goes through Utils.EmptyString2DBNull.
        /// Returns true when the procedure's return value is positive.
        /// </summary>
        public bool updateProductionLineIsProductionStarted(int productionLineID, bool isProductionStarted, DateTime? productionStartDate, string note)
        {
            int result = 0;

            SqlConnection Conn = OpenConnection();

            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateProductionLineSetIsProductionStarted]";
                cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));
                cmd.Parameters.Add(new SqlParameter("IsProductionStarted", isProductionStarted ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("ProductionStartDate", isProductionStarted ? productionStartDate : (DateTime?)null));
                cmd.Parameters.Add(new SqlParameter("Note", Utils.EmptyString2DBNull(note)));

                SqlParameter retVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;

                // ExecuteNonQuery runs the procedure without reading rows, and the return value is
                // read once it completes.
                cmd.ExecuteNonQuery();

                result = (int)retVal.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }

            return result > 0;
        }

        /// <summary>
        /// Counterpart of the production-started update for completion. The completion date is sent
        /// only when isProductionCompleted is true, and any positive return value counts as
        /// success.
        /// </summary>
        public bool updateProductionLineIsProductionCompleted(int productionLineID, bool isProductionCompleted, DateTime? productionCompleteDate, string note)
        {
            int result = 0;

            SqlConnection Conn = OpenConnection();

            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateProductionLineSetIsProductionCompleted]";
                cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));
                cmd.Parameters.Add(new SqlParameter("IsProductionCompleted", isProductionCompleted ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("ProductionCompleteDate", isProductionCompleted ? productionCompleteDate : (DateTime?)null));
                cmd.Parameters.Add(new SqlParameter("Note", Utils.EmptyString2DBNull(note)));


                SqlParameter retVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                result = (int)retVal.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }

            return result > 0;
        }

        /// <summary>
        /// Sets a new delivery date directly through UpdateProductionLineDeliveryDate and returns
        /// true when the return value is positive. Unlike updateProductionLine, it reads no orders
        /// and refreshes no budgets.
        /// </summary>
        public bool updateProductionLineDeliveryDate(int productionLineID, DateTime deliveryDate)
        {
            int result = 0;

            SqlConnection Conn = OpenConnection();

            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateProductionLineDeliveryDate]";
                cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));
                cmd.Parameters.Add(new SqlParameter("DeliveryDate", deliveryDate));


                SqlParameter retVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                result = (int)retVal.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }

            return result > 0;
        }

        /// <summary>
        /// Updates the delivery notification message and the join-orders flag. The result is true
        /// whenever the procedure returns a positive value, a result the variable name reads as
        /// joining not being allowed.
        /// </summary>
        public bool UpdateJoinOrdersStatus(int productionLineID, ProductionLineUpdate pl)
        {
            int result = 0;
            bool JoinNotAllowed = false;

            SqlConnection Conn = OpenConnection();

            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateJoinOrdersStatus]";
                cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));
                cmd.Parameters.Add(new SqlParameter("DeliveryNotificationMessage", pl.DeliveryNotificationMessage));
                cmd.Parameters.Add(new SqlParameter("DonotAllowJoinOrders", pl.DonotAllowJoinOrders));

                SqlParameter retVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                result = (int)retVal.Value;

                if (result > 0)
                {
                    JoinNotAllowed = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return JoinNotAllowed;
        }

        /// <summary>
        /// Reads the stored message with a parameterized query. No matching row gives null from
        /// ExecuteScalar, and a NULL column gives DBNull, whose text is empty, so both cases return
        /// an empty string.
        /// </summary>
        public string getDeliveryNotificationMessages(int productionLineID)
        {
            string result = string.Empty;

            SqlConnection Conn = OpenConnection();

            try
            {
                using (SqlCommand cmd = new SqlCommand("SELECT DeliveryNotificationMessage FROM ProductionLines WHERE ProductionLineID=@ProductionLineID", Conn))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@ProductionLineID", productionLineID);

                    Object result1 = cmd.ExecuteScalar();

                    if (result1 != null)
                        result = result1.ToString();
                }

                // A non-empty message is wrapped in brackets, so abc becomes [abc].
                if (result.Length > 0)
                    result = "[" + result + "]";
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }

            return result;
        }

        /// <summary>
        /// Deletes through DeleteProductionLine and returns true for any positive return value.
        /// </summary>
        public bool deleteProductionLine(int productionLineID)
        {
            int result = 0;

            SqlConnection Conn = OpenConnection();

            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteProductionLine]";
                cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));

                SqlParameter retVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                result = (int)retVal.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }


            return result > 0;
        }

        /// <summary>
        /// Asks CreateLockedProductionLine to create a locked line for a product. Dates left null
        /// are omitted, so the procedure works without them. Return codes become user-facing
        /// messages.
        /// </summary>
        public string createLockedProductionLine(ProductionLineCreateLocked request)
        {
            int result = 0;

            SqlConnection Conn = OpenConnection();

            try
            {

                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateLockedProductionLine]";
                cmd.Parameters.Add(new SqlParameter("ProductID", request.ProductID));
                if (request.ProductionDate.HasValue)
                    cmd.Parameters.Add(new SqlParameter("ProductionDate", request.ProductionDate));
                if (request.DeliveryDate.HasValue)
                    cmd.Parameters.Add(new SqlParameter("DeliveryDate", request.DeliveryDate));

                SqlParameter retVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                result = (int)retVal.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }


            // Codes 1, 0, -1 and -2 have fixed messages. Any other code is echoed back, so 5
            // becomes "5 - API error."
            if (result == 0)
                return "Locked delivery date was not set because product already has production line with that delivery date.";
            else if (result == -1)
                return "Automatically calculated Production Date is not valid. It must be a date in the future.";
            else if (result == -2)
                return "Locked delivery date cannot be set for internal stock products.";
            else if (result == 1)
                return "Locked delivery date successfully set for this product.";
            else
                return result.ToString() + " - API error.";

        }

        /// <summary>
        /// Removes the locked production lines for a product and returns true when the return value
        /// is positive.
        /// </summary>
        public bool deleteLockedProductionLines(int productID)
        {
            int result = 0;

            SqlConnection Conn = OpenConnection();

            try
            {

                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteLockedProductionLines]";
                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter retVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                result = (int)retVal.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }


            return result > 0;
        }

        /// <summary>
        /// Calls the scalar function GetNumberOfOrdersByProductionLineIDAndCustomerID with both IDs
        /// written into the query text as numbers. The result is parsed from its text form.
        /// </summary>
        public int getNumberOfOrdersByProductionLineIDNotOnWebshop(int ProductionLineID, int CustomerID)
        {
            int result = 0;
            SqlConnection Conn = OpenConnection();
            try
            {
                using (SqlCommand cmd = new SqlCommand(("SELECT dbo.GetNumberOfOrdersByProductionLineIDAndCustomerID(" + ProductionLineID + ", " + CustomerID + ")"), Conn))
                {
                    cmd.CommandType = CommandType.Text;

                    Object result1 = cmd.ExecuteScalar();
                    // A NULL function result turns into empty text, which int.Parse rejects with a
                    // FormatException.
                    result = int.Parse(result1.ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return result;

        }

        /// <summary>
        /// Loads the rows for a line and a proposed delivery date into a single DataTable and
        /// converts them through OrderItems.FetchUpdatedDeliveryDateProductionLines. Returns null
        /// when no rows come back.
        /// </summary>
        public GetDeliveryDateUpdatedProductionLine getDeliveryDateUpdatedProductionLine(int productionLineID, DateTime DeliveryDate)
        {
            DataTable dt = new DataTable();
            GetDeliveryDateUpdatedProductionLine getDeliveryDateUpdatedPLs = new GetDeliveryDateUpdatedProductionLine();
            SqlConnection Conn = OpenConnection();

            try
            {

                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetUpdatedDeliveryDateProductionLine]";
                cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));
                cmd.Parameters.Add(new SqlParameter("DeliveryDate", DeliveryDate));
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "Productionlines");
                // Filling a DataTable, rather than a DataSet, keeps only the procedure's first
                // result set.
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    getDeliveryDateUpdatedPLs = new OrderItems().FetchUpdatedDeliveryDateProductionLines(dt);

                }
                else
                {
                    // Returning from inside try still runs the finally block, so the connection is
                    // closed on this path too.
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }

                return getDeliveryDateUpdatedPLs;

        }
    

    /// <summary>
    /// Same pattern as getDeliveryDateUpdatedProductionLine but keyed on the line ID alone, through
    /// GetUpdatedByProductionLine. Returns null when the procedure returns no rows.
    /// </summary>
    public GetDeliveryDateUpdatedProductionLine getUpdatedByProductionLine(int productionLineID)
    {
            DataTable dt = new DataTable();
            GetDeliveryDateUpdatedProductionLine getDeliveryDateUpdatedPLs = new GetDeliveryDateUpdatedProductionLine();
            SqlConnection Conn = OpenConnection();

            try
            {

                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetUpdatedByProductionLine]";
                cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));
               
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "Productionlines");
                da.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    getDeliveryDateUpdatedPLs = new OrderItems().FetchUpdatedDeliveryDateProductionLines(dt);

                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }

            return getDeliveryDateUpdatedPLs;

        }

        /// <summary>
        /// The note parameter is left out when InternalNote is null; any other value goes through
        /// Utils.EmptyString2DBNull.
        /// </summary>
        public bool UpdateProductionLineInternalNote(int productionLineID, ProductionLineInternalNote internalNote)
        {
            int result = 0;

            SqlConnection Conn = OpenConnection();

            try
            {

                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateProductionLineInternalNote]";
                cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));
                if (internalNote.InternalNote != null)
                    cmd.Parameters.Add(new SqlParameter("InternalNote", Utils.EmptyString2DBNull(internalNote.InternalNote)));

                SqlParameter retVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retVal.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                result = (int)retVal.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }

            // Success here requires a return value of exactly 1, while the other update methods
            // accept any positive value.
            return result == 1;
        }



    }
}
