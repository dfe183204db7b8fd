/*
 * Loads, creates, deletes and summarises product likes through SQL Server stored procedures, and
 * turns their result sets into ProductLike and ProductLikeStatsResponse objects. The two read
 * methods fill a DataSet whose result sets are renamed by table mappings, then hand it to
 * ProcessDataSet. ProcessDataSet builds one ProductLike per Products row and joins the other
 * tables to it by ProductID, ParentProductID, ProductionLineID or ProductLikeID. It also works out
 * stock, discount, new-product, last-chance and price-drop values and folds fixed-logo print
 * prices into each price tier. Every stored-procedure method except the two LikedProductOverview
 * overloads opens its own connection through BaseClass and closes it in finally; those two call
 * the DataAccess field instead.
 */
using CommonDLL;
using Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace DataLayer
{
    /// <summary>
    /// Each call builds its own command and DataSet, so the only state kept between calls is the
    /// DataAccess instance.
    /// </summary>
    public class ProductLikes : BaseClass
    {
        /// <summary>
        /// Built once in the constructor from GetConnectionString; only the LikedProductOverview
        /// overloads use it.
        /// </summary>
        private readonly DataAccess dbaccess = null;
        public ProductLikes()
        {
            dbaccess = new DataAccess(GetConnectionString());
        }
        /// <summary>
        /// Returns one page of likes from GetProductLikes. PageSize, PageIndex, LanguageCode and
        /// FilterBatchProducts are always sent. Each nullable filter is added only when it has a
        /// value, so a null filter is left out of the call rather than sent as NULL. An empty
        /// result gives an empty list.
        /// </summary>
        public List<ProductLike> getProductLikes(int pageSize, int pageIndex, string languageCode, int? productID, int? userID, int? currencyID, int? customerID, bool filterBatchProducts)
        {
            List<ProductLike> productLikes = new List<ProductLike>();
            DataSet ds = new DataSet();
            // The connection is opened before the try, so a failure to open propagates without
            // reaching CloseConnection; once it is open, the finally block closes it on every
            // path.
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand dbCommand = conn.CreateCommand();
                dbCommand.CommandType = CommandType.StoredProcedure;
                dbCommand.CommandText = "[dbo].[GetProductLikes]";
                dbCommand.Parameters.Add(new SqlParameter("PageSize", pageSize));
                dbCommand.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                dbCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                // The flag goes to the procedure as 1 or 0.
                dbCommand.Parameters.Add(new SqlParameter("FilterBatchProducts", (filterBatchProducts) ? 1 : 0));
                if (productID != null)
                    dbCommand.Parameters.Add(new SqlParameter("ProductID", productID));
                if (userID != null)
                    dbCommand.Parameters.Add(new SqlParameter("UserID", userID));
                if (currencyID != null)
                    dbCommand.Parameters.Add(new SqlParameter("CurrencyID", currencyID));
                if (customerID != null)
                    dbCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = dbCommand;
                // The adapter names successive result sets Table, Table1, Table2 and so on, and
                // these mappings rename them so ProcessDataSet can look them up by name. The
                // procedure must therefore return the result sets in exactly this order; for
                // example, the seventh set becomes ProductColors.
                da.TableMappings.Add("Table", "Products");
                da.TableMappings.Add("Table1", "ProductPrices");
                da.TableMappings.Add("Table2", "CustomerProductFixedLogos");
                da.TableMappings.Add("Table3", "ProductPrintPrices");
                da.TableMappings.Add("Table4", "ProductionLinePrices");
                da.TableMappings.Add("Table5", "ProductionLinePrintPrices");
                da.TableMappings.Add("Table6", "ProductColors");
                da.TableMappings.Add("Table7", "ProductFutureStocks");
                da.TableMappings.Add("Table8", "ParentProductFutureStocks");
                da.TableMappings.Add("Table9", "ProductDownloads");
                da.Fill(ds);

                productLikes = ProcessDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return productLikes;
        }
        /// <summary>
        /// Fetches a single like by sending ProductLikeID to the same GetProductLikes procedure,
        /// without paging, product, user or batch filter. It reuses the same table mappings and
        /// ProcessDataSet, then returns the first mapped like, or null when no Products rows come
        /// back.
        /// </summary>
        public ProductLike getProductLike(int productLikeID, string languageCode, int? currencyID, int? customerID)
        {
            ProductLike productLike = null;
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand dbCommand = conn.CreateCommand();
                dbCommand.CommandType = CommandType.StoredProcedure;
                dbCommand.CommandText = "[dbo].[GetProductLikes]";
                dbCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                dbCommand.Parameters.Add(new SqlParameter("ProductLikeID", productLikeID));
                if (currencyID != null)
                    dbCommand.Parameters.Add(new SqlParameter("CurrencyID", currencyID));
                if (customerID != null)
                    dbCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = dbCommand;
                da.TableMappings.Add("Table", "Products");
                da.TableMappings.Add("Table1", "ProductPrices");
                da.TableMappings.Add("Table2", "CustomerProductFixedLogos");
                da.TableMappings.Add("Table3", "ProductPrintPrices");
                da.TableMappings.Add("Table4", "ProductionLinePrices");
                da.TableMappings.Add("Table5", "ProductionLinePrintPrices");
                da.TableMappings.Add("Table6", "ProductColors");
                da.TableMappings.Add("Table7", "ProductFutureStocks");
                da.TableMappings.Add("Table8", "ParentProductFutureStocks");
                da.TableMappings.Add("Table9", "ProductDownloads");
                da.Fill(ds);

                List<ProductLike> productLikes = ProcessDataSet(ds);
                if (productLikes.Count > 0)
                    productLike = productLikes.First();
                else
                    productLike = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return productLike;
        }
        /// <summary>
        /// Builds one ProductLike per row of the Products table, in that table's order. It pulls
        /// the product's colours, downloads, future stock, prices and print prices from the other
        /// tables with DataTable.Select filters. The DataSet must carry the table names set by the
        /// callers' mappings.
        /// </summary>
        public List<ProductLike> ProcessDataSet(DataSet ds)
        {
            // Divisor for the VAT share of each print price step below. With 100, a VAT value of
            // 25 adds a quarter of the step price.
            int LogoNumberOfColors = 100;

            List<ProductLike> productLikes = new List<ProductLike>();
            foreach (DataRow drProductLikes in ds.Tables["Products"].Rows)
            {
                ProductLike productLike = new ProductLike();
                // Columns read with a plain cast, such as ProductLikeID, Quantity, LikeDate and
                // the delivery and minimum-order fields, must not hold DBNull, because unboxing
                // DBNull.Value throws InvalidCastException. Columns tested against DBNull first
                // map to null instead.
                productLike.ProductLikeID = (int)drProductLikes["ProductLikeID"];
                productLike.SupplierID = (int)drProductLikes["SupplierID"];
                productLike.SupplierName = drProductLikes["SupplierName"].ToString();
                productLike.SupplierQualityLevel = (drProductLikes["SupplierQualityLevel"] != DBNull.Value) ? (int?)drProductLikes["SupplierQualityLevel"] : null;
                productLike.UserID = (int)drProductLikes["UserID"];
                productLike.UserName = drProductLikes["UserName"].ToString();
                productLike.Quantity = (int)drProductLikes["Quantity"];
                productLike.LikeDate = (DateTime?)drProductLikes["LikeDate"];
                productLike.TotalQuantity = (int)drProductLikes["TotalQuantity"];
                productLike.NumberOfLikes = (int)drProductLikes["NumberOfLikes"];
                productLike.ProductID = (int)drProductLikes["ProductID"];
                productLike.ProductIdManual = drProductLikes["ProductIdManual"].ToString();
                productLike.ParentProductID = (drProductLikes["ParentProductID"] != DBNull.Value) ? (int?)drProductLikes["ParentProductID"] : null;
                productLike.StockParentProductID = (drProductLikes["StockParentProductID"] != DBNull.Value) ? (int?)drProductLikes["StockParentProductID"] : null;
                productLike.StockParentProductDiscontinuedDate = (drProductLikes["StockParentProductDiscontinuedDate"] != DBNull.Value) ? (DateTime?)drProductLikes["StockParentProductDiscontinuedDate"] : null;
                // IsStockParentProductDiscontinued, isNewProduct, isDiscountedProduct and
                // LastChanceToOrder start false. Only the date checks further down switch them on.
                productLike.IsStockParentProductDiscontinued = false;
                productLike.Name = drProductLikes["ProductName"].ToString();
                productLike.ImageName = drProductLikes["ImageName"].ToString();
                // The image link is FilesURL40 from app settings followed by
                // ProductImages/SupplierID/ProductIdManual/ImageName. For example, supplier 12,
                // product A100 and image a.jpg give ProductImages/12/A100/a.jpg after the base
                // URL.
                productLike.ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + drProductLikes["SupplierID"].ToString() + "/" + drProductLikes["ProductIdManual"].ToString() + "/" + drProductLikes["ImageName"].ToString();
                productLike.ImageAlternativeText = drProductLikes["ImageAlternativeText"].ToString();
                productLike.ProductCardLabel = drProductLikes["ProductCardLabel"].ToString();
                productLike.ProductUnitName = drProductLikes["ProductUnitName"].ToString();
                productLike.CurrencyID = (int)drProductLikes["CurrencyID"];
                productLike.CurrencyCode = drProductLikes["CurrencyCode"].ToString();
                productLike.CurrencySymbol = drProductLikes["CurrencySymbol"].ToString();
                productLike.DeliveryWeeksFrom = (int?)drProductLikes["DeliveryWeeksFrom"];
                productLike.DeliveryWeeksTo = (int?)drProductLikes["DeliveryWeeksTo"];
                productLike.MinimumOrder = (int?)drProductLikes["MinimumOrder"];
                productLike.MinimumProductionOrder = (int?)drProductLikes["MinimumProductionOrder"];
                productLike.isInternalStockProduct = (bool?)drProductLikes["isInternalStockProduct"];
                productLike.StockBalance = (drProductLikes["StockBalance"] != DBNull.Value) ? (int?)drProductLikes["StockBalance"] : null;
                productLike.OnStockFromDate = (drProductLikes["OnStockFromDate"] != DBNull.Value) ? (DateTime?)drProductLikes["OnStockFromDate"] : null;
                productLike.isNewProduct = false;
                productLike.isDiscountedProduct = false;
                productLike.PriorityProductionLineID = (drProductLikes["PriorityProductProductionLineID"] != DBNull.Value) ? (int?)drProductLikes["PriorityProductProductionLineID"] : null;
                productLike.ProductionDate = (drProductLikes["ProductionDate"] != DBNull.Value) ? (DateTime?)drProductLikes["ProductionDate"] : null;
                productLike.DeliveryDate = (drProductLikes["DeliveryDate"] != DBNull.Value) ? (DateTime?)drProductLikes["DeliveryDate"] : null;
                productLike.NearestDeliveryDate = (drProductLikes["NearestDeliveryDate"] != DBNull.Value) ? (DateTime?)drProductLikes["NearestDeliveryDate"] : null;
                productLike.LastChanceToOrder = false;
                productLike.OrderedQuantity = (int)drProductLikes["OrderedQuantity"];
                // A missing VAT percentage becomes 0. Later price calls then receive a plain
                // double, and print steps add no VAT share.
                productLike.VATPercentageToInclude = drProductLikes["VATPercentage"] != DBNull.Value ? (double?)drProductLikes["VATPercentage"] : 0;
                productLike.TransportationOriginCountryCode = drProductLikes["TransportationOriginCountryCode"].ToString();
                productLike.TransportationOriginCountryName = drProductLikes["TransportationOriginCountryName"].ToString();
                productLike.isMarketingProduct = (bool?)drProductLikes["isMarketingProduct"];
                productLike.TotalItemsCount = (drProductLikes["TotalItemsCount"] != DBNull.Value) ? (int?)drProductLikes["TotalItemsCount"] : null;
                // Select filters the shared ProductColors table to this product's rows; the ID is
                // written into the filter expression as an integer.
                productLike.ProductColors = new ProductColors().ProcessProductPreviewDataRows(ds.Tables["ProductColors"].Select(String.Format("ProductID = {0}", (int)drProductLikes["ProductID"])));
                productLike.ProductDownloads = new Products().ProcessProductDownloads(
                    ds.Tables["ProductDownloads"].Select(String.Format("ProductID = {0}", (int)drProductLikes["ProductID"]))
                    , null, null, false);

                ProductLike p = productLike;
                // Chooses whose stock the like shows. With no parent of either kind, the product's
                // own future stock is used. Otherwise the parent's balance and on-stock date
                // replace the values read above. Future stock then comes from
                // ParentProductFutureStocks, keyed by ParentProductID, or by StockParentProductID
                // when only that is set.
                if (p.ParentProductID == null && p.StockParentProductID == null)
                {
                    p.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(
                        ds.Tables["ProductFutureStocks"].Select(String.Format("ProductID = {0}", (int)drProductLikes["ProductID"])), null, null, false);
                }
                else
                {
                    p.StockBalance = (drProductLikes["ParentStockBalance"] != DBNull.Value) ? (int?)drProductLikes["ParentStockBalance"] : null;
                    p.OnStockFromDate = (drProductLikes["ParentOnStockFromDate"] != DBNull.Value) ? (DateTime?)drProductLikes["ParentOnStockFromDate"] : null;
                    if (p.ParentProductID != null)
                    {
                        p.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(
                           ds.Tables["ParentProductFutureStocks"].Select(String.Format("ProductID = {0}", (int)drProductLikes["ParentProductID"])), null, null, false);
                    }
                    else
                    {
                        // The discontinued date is taken at midnight and compared with the current
                        // time, so a stock parent discontinued today already counts as
                        // discontinued. Its future stock is then an empty list, so no incoming
                        // stock can be shown.
                        if (p.StockParentProductDiscontinuedDate != null && p.StockParentProductDiscontinuedDate.Value.Date < DateTime.Now)
                            p.IsStockParentProductDiscontinued = true;
                        if (!p.IsStockParentProductDiscontinued.Value)
                        {
                            p.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(
                               ds.Tables["ParentProductFutureStocks"].Select(String.Format("ProductID = {0}", (int)drProductLikes["StockParentProductID"])), null, null, false);
                        }
                        else
                        {
                            p.ProductFutureStock = new List<Product_FutureStock>();
                        }
                    }

                }

                // Future stock dated before today is moved to today and marked expired. A past
                // arrival still appears, but as due now rather than in the past.
                foreach (Product_FutureStock pfs in p.ProductFutureStock)
                {
                    if (pfs.Date != null && pfs.Date.Value.Date < DateTime.Now.Date)
                    {
                        pfs.Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                        pfs.isExpired = true;
                    }
                }

                p.ShowIncomingStock = false;
                // Incoming stock is only offered when a known balance is zero or negative. A null
                // balance skips this block, so ShowIncomingStock stays false.
                if (p.StockBalance != null && p.StockBalance <= 0)
                {
                    if (p.ProductFutureStock.Any())

                    {
                        // TreatDeliveryWeeksAsDaysForISPs must be a non-null bit column. It is
                        // read only when there is future stock.
                        bool TreatDeliveryWeeksAsDaysForISPs = (bool)drProductLikes["TreatDeliveryWeeksAsDaysForISPs"];
                        // Takes the first entry, in list order, that has a date and a positive
                        // quantity. Its delivery date adds DeliveryWeeksTo days when the flag and
                        // isInternalStockProduct are both true, and that many weeks otherwise. A
                        // DeliveryWeeksTo of 3 lands 3 or 21 days after the stock date.
                        foreach (Product_FutureStock pfs in p.ProductFutureStock)
                        {
                            if (pfs.Date != null && pfs.Value != null && pfs.Value > 0)
                            {
                                p.ShowIncomingStock = true;
                                p.IncomingStockBalance = pfs.Value;
                                p.IncomingStockDeliveryDate = pfs.Date.Value.AddDays((p.DeliveryWeeksTo.Value * ((TreatDeliveryWeeksAsDaysForISPs && p.isInternalStockProduct.Value) ? 1 : 7)));
                                break;
                            }
                        }
                    }
                }
                // A product counts as new while ProductNewEndDate is set and still in the future.
                if (drProductLikes["ProductNewEndDate"] != DBNull.Value && (DateTime)drProductLikes["ProductNewEndDate"] > DateTime.Now)
                {
                    p.isNewProduct = true;
                }
                // A discount applies when a percentage is present and its end date is either
                // absent or still in the future. An absent end date means the discount never
                // expires.
                if ((drProductLikes["ProductDiscountEndDate"] == DBNull.Value || (drProductLikes["ProductDiscountEndDate"] != DBNull.Value && (DateTime)drProductLikes["ProductDiscountEndDate"] > DateTime.Now))
                    && drProductLikes["ProductDiscountPercentage"] != DBNull.Value)
                {
                    p.isDiscountedProduct = true;
                    p.DiscountPercentage = (drProductLikes["ProductDiscountPercentage"] == DBNull.Value) ? null : (int?)drProductLikes["ProductDiscountPercentage"];
                }
                // Internal stock products drop all production line data. This forces the catalogue
                // price branch below and sets the ordered quantity to 0.
                if (p.isInternalStockProduct.Value)
                {
                    p.PriorityProductionLineID = null;
                    p.ProductionDate = null;
                    p.DeliveryDate = null;
                    p.NearestDeliveryDate = null;
                    p.OrderedQuantity = 0;
                }
                // Without a production line, prices come from ProductPrices. For a child product
                // the parent's tiers are used, keeping only tiers whose MaximumQuantity reaches
                // the child's MinimumOrder. With MinimumOrder 50, a tier of 1 to 24 is dropped and
                // a tier of 25 to 99 is kept. The cast of MinimumOrder requires that column to be
                // non-null.
                if (p.PriorityProductionLineID == null)
                {
                    if (p.ParentProductID == null)
                        p.ProductPrices = new ProductPrices().ProcessProductPreviewDataRows(ds.Tables["ProductPrices"].Select(String.Format("ProductID = {0}", (int)drProductLikes["ProductID"])), (double)p.VATPercentageToInclude);
                    else
                        p.ProductPrices = new ProductPrices().ProcessProductPreviewDataRows(ds.Tables["ProductPrices"].Select(String.Format("ProductID = {0} AND MaximumQuantity >= {1}", (int)drProductLikes["ParentProductID"], (int)drProductLikes["MinimumOrder"])), (double)p.VATPercentageToInclude);
                }
                else
                {
                    // With a production line, the current tier is decided by the quantity already
                    // ordered on the line plus this product's minimum order. If MinimumOrder is
                    // null, the sum is null.
                    p.OrderedQuantityPlusMOQ = p.OrderedQuantity + p.MinimumOrder;

                    if (p.ProductionDate != null)
                        p.DaysOnlineToJoin = (p.ProductionDate.Value.Date - DateTime.Now.Date).Days - 1;
                    // LastChanceToOrder is set when today plus the configured number of days
                    // passes the production date. A missing or non-numeric setting leaves it
                    // false. With a setting of 3 and production two days ahead, the flag is set.
                    if (p.ProductionDate != null && ConfigurationManager.AppSettings["LastChanceToOrder_NumberOfDays"] != null && Int32.TryParse(ConfigurationManager.AppSettings["LastChanceToOrder_NumberOfDays"].ToString(), out int LastChanceToOrderNumberOfDays))
                    {
                        DateTime LastChancetoOrderDate = DateTime.Now.AddDays(LastChanceToOrderNumberOfDays);
                        if (p.ProductionDate != null && LastChancetoOrderDate > p.ProductionDate)
                        {
                            p.LastChanceToOrder = true;
                        }
                    }

                    // Line prices come from ProductionLinePrices, filtered by the production line
                    // ID.
                    p.ProductPrices = new ProductPrices().ProcessProductPreviewDataRows(ds.Tables["ProductionLinePrices"].Select(String.Format("ProductionLineID = {0}", p.PriorityProductionLineID)), (double)p.VATPercentageToInclude);
                    if (p.ProductPrices != null)
                    {
                        // Picks the tier whose range holds OrderedQuantityPlusMOQ. When none
                        // matches, it falls back to the tier with the lowest MinimumQuantity.
                        ProductPrice productPrice = p.ProductPrices.FirstOrDefault(x => x.MinimumQuantity <= p.OrderedQuantityPlusMOQ && p.OrderedQuantityPlusMOQ <= x.MaximumQuantity);
                        if (productPrice == null)
                            productPrice = p.ProductPrices.OrderBy(x => x.MinimumQuantity).FirstOrDefault();
                        if (productPrice != null)
                        {
                            // A tier ending at Int32.MaxValue is the last one, so progress shows
                            // 100 and no further quantity is needed.
                            if (productPrice.MaximumQuantity == Int32.MaxValue)
                            {
                                p.NextPriceDropPercentage = 100;
                                p.NextPriceDropQuantity = 0;
                            }
                            else
                            {
                                // Progress toward the next tier is the quantity divided by the
                                // tier's upper bound plus one, truncated to a whole percent. With
                                // 250 ordered and a tier ending at 499, 250 / 500 × 100 = 50
                                // percent, and 500 − 250 = 250 more units reach the next tier.
                                p.NextPriceDropPercentage = (int)Math.Truncate((decimal)p.OrderedQuantityPlusMOQ / (decimal)(productPrice.MaximumQuantity.Value + 1) * 100);
                                p.NextPriceDropQuantity = productPrice.MaximumQuantity + 1 - p.OrderedQuantityPlusMOQ;
                            }
                        }
                    }
                }
                // Print prices are folded in only when at least one price tier exists. Rows come
                // from ProductPrintPrices for catalogue pricing or from ProductionLinePrintPrices
                // for a production line, matching the price source chosen above.
                if (p.ProductPrices != null && p.ProductPrices.Count > 0)
                {
                    IEnumerable<DataRow> ProductPrintPrices = null;
                    if (p.PriorityProductionLineID == null)
                    {
                        ProductPrintPrices = ds.Tables["ProductPrintPrices"].Select(String.Format("ProductID = {0}", (int)drProductLikes["ProductID"]));
                    }
                    else
                    {
                        ProductPrintPrices = ds.Tables["ProductionLinePrintPrices"].Select(String.Format("ProductionLineID = {0}", p.PriorityProductionLineID));
                    }

                    bool logoIsFixedLogo = false;

                    // Fixed logos stored for this like take priority. For each one, a print price
                    // row is kept only if logo type, number of colours, logo position and maximum
                    // area all match; a null position or area matches only null.
                    var FixedLogos = ds.Tables["CustomerProductFixedLogos"].Select(String.Format("ProductLikeID = {0}", (int)drProductLikes["ProductLikeID"]));

                    if (FixedLogos.Any())
                    {
                        var ListProductPrintPrices = new List<DataRow>();

                        foreach (var drFL in FixedLogos)
                        {
                            var productPrintPrice = ProductPrintPrices.Where(x => x.Field<int>("LogoTypeID") == drFL.Field<int>("LogoTypeID") && x.Field<int>("NumberOfColors") == drFL.Field<int>("NumberOfColors") && x.Field<int?>("LogoPositionID") == drFL.Field<int?>("LogoPositionID") && x.Field<int?>("LogoMaxAreaID") == drFL.Field<int?>("LogoMaxAreaID")).ToList();
                            if (productPrintPrice != null)
                                ListProductPrintPrices.AddRange(productPrintPrice);
                        }

                        // From here on, the matched rows stand in for the product's print price
                        // rows.
                        ProductPrintPrices = ListProductPrintPrices;
                        logoIsFixedLogo = true;
                    }
                    else
                    {
                        // Without stored fixed logos, the rows flagged isFixedLogo are used.
                        // logoIsFixedLogo turns true only when at least one such row exists.
                        ProductPrintPrices = ProductPrintPrices.Where(x => x.Field<bool>("isFixedLogo"));
                        if (ProductPrintPrices.Count() > 0)
                        {
                            logoIsFixedLogo = true;
                        }
                    }

                    // Print prices are added only when fixed-logo rows remain. Stored fixed logos
                    // that match no row therefore leave the tiers unchanged.
                    if (logoIsFixedLogo && ProductPrintPrices.Count() > 0)
                    {
                        // Each tier gets the print rows tied to its ID. Catalogue tiers match on
                        // ProductPriceID and line tiers on ProductionLinePriceID, both compared
                        // with the tier's ProductPriceID.
                        foreach (ProductPrice pp in p.ProductPrices)
                        {
                            DataRow[] ProductPrintPrice = null;
                            if (p.PriorityProductionLineID == null)
                            {
                                ProductPrintPrice = ProductPrintPrices.Where(x => x.Field<int>("ProductPriceID") == pp.ProductPriceID).ToList().ToArray();
                            }
                            else
                            {
                                ProductPrintPrice = ProductPrintPrices.Where(x => x.Field<int>("ProductionLinePriceID") == pp.ProductPriceID).ToList().ToArray();
                            }
                            if (ProductPrintPrice != null)
                            {
                                foreach (var pppStep in ProductPrintPrice)
                                {
                                    // Each print step goes through Utils.LinkRound and is then
                                    // added together with its VAT share. If a step comes back as
                                    // 2.00 at a VAT of 25, the tier gains 2.00 + 2.00 × 25 / 100 =
                                    // 2.50. The tier total passes through LinkRound once more
                                    // after all steps.
                                    decimal? pppNormalPrintPrice = Utils.LinkRound(pppStep.Field<decimal>("Price"));
                                    pp.Price += pppNormalPrintPrice + ((pppNormalPrintPrice * (decimal)p.VATPercentageToInclude.Value)) / (decimal)LogoNumberOfColors;
                                }
                                pp.Price = Utils.LinkRound(pp.Price);
                            }
                        }
                    }
                    // MinPrice and MaxPrice are taken after print prices are added, so they
                    // include them.
                    p.MinPrice = p.ProductPrices.Min(x => x.Price);
                    p.MaxPrice = p.ProductPrices.Max(x => x.Price);
                    // The first tier in list order has its MinimumQuantity replaced by the
                    // product's MinimumOrder, so the lowest quantity shown is the minimum order.
                    p.ProductPrices[0].MinimumQuantity = p.MinimumOrder;
                }
                productLikes.Add(p);
            }
            return productLikes;
        }
        /// <summary>
        /// Inserts a like through CreateProductLike and reports success by whether the
        /// ProductLikeID output parameter comes back with a value. A null argument returns false
        /// without touching the database; a database error is rethrown.
        /// </summary>
        public bool createProductLike(ProductLike productLike)
        {
            if (productLike == null)
            {
                return false;
            }

            int? newProductLikeID = null;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand dbCommand = conn.CreateCommand();
                dbCommand.CommandType = CommandType.StoredProcedure;
                dbCommand.CommandText = "[dbo].[CreateProductLike]";

                dbCommand.Parameters.Add(new SqlParameter("ProductID", productLike.ProductID));
                dbCommand.Parameters.Add(new SqlParameter("UserID", productLike.UserID));
                dbCommand.Parameters.Add(new SqlParameter("Quantity", productLike.Quantity));

                // The new ID is read from this output parameter after ExecuteNonQuery. DBNull
                // becomes null, which makes the method return false.
                var returnParameter = dbCommand.Parameters.Add(new SqlParameter("ProductLikeID", SqlDbType.Int));
                returnParameter.Direction = ParameterDirection.Output;

                dbCommand.ExecuteNonQuery();

                newProductLikeID = Convert.IsDBNull(returnParameter.Value) ? (int?)null : (int)returnParameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return newProductLikeID != null;
        }
        /// <summary>
        /// Deletes through DeleteProductLike and returns true only when the procedure's return
        /// value is exactly 1. Any failure while executing is caught and treated as 0, so a
        /// database error gives false rather than an exception.
        /// </summary>
        public bool deleteProductLike(int productLikeID)
        {

            int deleted = 0;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand dbCommand = conn.CreateCommand();
                dbCommand.CommandType = CommandType.StoredProcedure;
                dbCommand.CommandText = "[dbo].[DeleteProductLike]";
                dbCommand.Parameters.Add(new SqlParameter("@ProductLikeID", productLikeID));

                // The ReturnValue direction captures the procedure's RETURN code, not a row count.
                SqlParameter returnParameter = dbCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParameter.Direction = ParameterDirection.ReturnValue;
                try
                {
                    dbCommand.ExecuteNonQuery();
                    deleted = (int)returnParameter.Value;
                }
                catch
                {
                    deleted = 0;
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

            return deleted == 1;
        }
        /// <summary>
        /// Fetches like statistics between req.Start and req.End, maps every row, then keeps the
        /// first req.Count entries. A Count larger than the list returns all of them, and a Count
        /// of zero or less returns none.
        /// </summary>
        public List<ProductLikeStatsResponse> getProductLikeStats(ProductLikeStatsRequest req, string languageCode)
        {
            List<ProductLikeStatsResponse> stats = new List<ProductLikeStatsResponse>();

            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand dbCommand = conn.CreateCommand();
                dbCommand.CommandType = CommandType.StoredProcedure;
                dbCommand.CommandText = "[dbo].[GetProductLikeStats]";
                dbCommand.Parameters.Add(new SqlParameter("Start", req.Start));
                dbCommand.Parameters.Add(new SqlParameter("End", req.End));
                dbCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = dbCommand;
                // No table mappings are set, because ProcessDataSetStats reads the first table by
                // index.
                da.Fill(ds);

                stats = ProcessDataSetStats(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return stats.Take(req.Count).ToList();
        }
        /// <summary>
        /// Maps rows into a lighter ProductLike holding only the ID, user, quantity and like date.
        /// Unlike ProcessDataSet, DBNull in these columns becomes null rather than throwing;
        /// ProductLikeID must still be non-null.
        /// </summary>
        public List<ProductLike> ProcessProductDataRows(IEnumerable<DataRow> rowsProductLikes)
        {
            List<ProductLike> productLikes = new List<ProductLike>();
            foreach (DataRow drProductLikes in rowsProductLikes)
            {
                ProductLike productLike = new ProductLike();
                productLike.ProductLikeID = (int)drProductLikes["ProductLikeID"];
                productLike.UserID = (drProductLikes["UserID"] == DBNull.Value) ? (int?)null : (int?)drProductLikes["UserID"];
                productLike.UserName = drProductLikes["UserName"].ToString();
                productLike.Quantity = (drProductLikes["Quantity"] == DBNull.Value) ? (int?)null : (int?)drProductLikes["Quantity"];
                productLike.LikeDate = (drProductLikes["LikeDate"] == DBNull.Value) ? (DateTime?)null : (DateTime?)drProductLikes["LikeDate"];

                productLikes.Add(productLike);
            }
            return productLikes;
        }

        /// <summary>
        /// Builds one stats entry per row of the first table, with the image URL put together the
        /// same way as in ProcessDataSet. ProductID, Quantity, NumberOfLikes and SupplierID must be
        /// non-null.
        /// </summary>
        public List<ProductLikeStatsResponse> ProcessDataSetStats(DataSet ds)
        {
            List<ProductLikeStatsResponse> stats = new List<ProductLikeStatsResponse>();

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                ProductLikeStatsResponse stat = new ProductLikeStatsResponse()
                {
                    ProductID = (int)dr["ProductID"],
                    Quantity = (int)dr["Quantity"],
                    NumberOfLikes = (int)dr["NumberOfLikes"],
                    ProductName = dr["ProductName"].ToString(),
                    ImageAlternativeText = dr["ImageAlternativeText"].ToString(),
                    ImageName = dr["ImageName"].ToString(),
                    ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + dr["ImageName"].ToString(),
                    ProductIdManual = dr["ProductIdManual"].ToString(),
                    SupplierName = dr["SupplierName"].ToString(),
                    SupplierID = (int)dr["SupplierID"]
                };
                stats.Add(stat);
            }

            return stats;
        }

        /// <summary>
        /// Reads liked products from the LikedProductOverview procedure, with optional filters
        /// taken from a JSON object. An absent key leaves its parameter out of the call, and
        /// present values are converted with Convert.ToInt32 or ToString. The image base URL and
        /// main domain always come from app settings, and the domain setting must exist or ToString
        /// throws.
        /// </summary>
        public List<ProductLike> LikedProductOverview(JObject jObject)
        {

            List<ProductLike> LikedProductOverviewlList = new List<ProductLike>();


            try
            {
                List<SqlParameter> SpList = new List<SqlParameter>();

                if (jObject["CustomerId"] != null)
                    SpList.Add(new SqlParameter("@CustomerId", Convert.ToInt32(jObject["CustomerId"])));


                SpList.Add(new SqlParameter("@ImageLocation", ConfigurationManager.AppSettings["FilesURL40"]));
                SpList.Add(new SqlParameter("@MainDomain", ConfigurationManager.AppSettings["domain"].ToString()));
                if (jObject["PageSize"] != null) SpList.Add(new SqlParameter("@PageSize", Convert.ToInt32(jObject["PageSize"])));
                if (jObject["PageIndex"] != null) SpList.Add(new SqlParameter("@PageIndex", Convert.ToInt32(jObject["PageIndex"])));
                if (jObject["ProductIdManual"] != null) SpList.Add(new SqlParameter("@ProductIdManual", jObject["ProductIdManual"].ToString()));

                DataSet objDT = new DataSet();

                // The result's first table, if any, goes to CommonMethod.ConvertDataTabletoList.
                // With no tables, the empty list created above is returned.
                objDT = dbaccess.FetchData("LikedProductOverview", SpList);

                if (objDT.Tables.Count > 0)
                {
                    LikedProductOverviewlList = CommonMethod.ConvertDataTabletoList<ProductLike>(objDT.Tables[0]);
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return LikedProductOverviewlList;
        }

        /// <summary>
        /// Typed counterpart of the JSON overload. Each null argument is left out of the call, the
        /// two settings are always sent, and the first result table is converted the same way. An
        /// empty ProductIdManual string is still sent, since only null is skipped.
        /// </summary>
        public List<ProductLike> LikedProductOverview(int? CustomerId, int? PageSize, int? PageIndex, string ProductIdManual)
        {
            List<ProductLike> LikedProductOverviewlList = new List<ProductLike>();

            try
            {
                List<SqlParameter> SpList = new List<SqlParameter>();

                if (CustomerId.HasValue) SpList.Add(new SqlParameter("@CustomerId", CustomerId));
                SpList.Add(new SqlParameter("@ImageLocation", ConfigurationManager.AppSettings["FilesURL40"]));
                SpList.Add(new SqlParameter("@MainDomain", ConfigurationManager.AppSettings["domain"].ToString()));
                if (PageSize.HasValue) SpList.Add(new SqlParameter("@PageSize", PageSize));
                if (PageIndex.HasValue) SpList.Add(new SqlParameter("@PageIndex", PageIndex));
                if (ProductIdManual != null) SpList.Add(new SqlParameter("@ProductIdManual", ProductIdManual));

                DataSet objDT = new DataSet();

                objDT = dbaccess.FetchData("LikedProductOverview", SpList);

                if (objDT.Tables.Count > 0)
                {
                    LikedProductOverviewlList = CommonMethod.ConvertDataTabletoList<ProductLike>(objDT.Tables[0]);
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return LikedProductOverviewlList;
        }

    }
}
