/*
 * Builds a list of Product models from a DataSet with many tables, one model per row of its
 * Products table. Each row's child collections come from the other named tables, selected by the
 * same ProductID. The admin, salesPrices and customerID arguments pick the audience. Admin and
 * sales views get customers, categories, roles and tags. The webshop path (neither flag set) adds
 * VAT to sample prices, builds batch sizes and colors, moves past incoming-stock dates and
 * computes delivery dates. For a non-admin with shoppingCartItem set, each product also gets a
 * prefilled cart item priced at its minimum order, built from values set earlier in the loop.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Data;
using Models;

namespace DataLayer
{
    public partial class Products : BaseClass
    {
        /// <summary>
        /// Walks the Products table in row order and builds a fully populated Product for each row.
        /// Every other table named below must be present in ds, even if empty, because each lookup
        /// indexes ds.Tables by name and calls Select on the result. A null customerID means no
        /// known customer. translations controls whether the full translation list is attached.
        /// deliveryCountry selects which governmental costs reach the cart item.
        /// </summary>
        public List<Product> ProcessDataSet(DataSet ds, string languageCode, bool translations, bool admin, int? customerID, bool shoppingCartItem, string deliveryCountry, bool salesPrices, bool dontCorrectIncomingStocksDate)
        {
            // Turns a VAT percentage into a fraction for the sample prices. For example, a price
            // of 50 at 25 percent VAT gives 50 * 25 = 1250, then 1250 / 100 = 12.5 is added, for
            // 62.5 before rounding.
            int perHundred = 100;

            // Holds one entry per Products row, in table order, so an empty Products table yields
            // an empty list.
            List<Product> returnValue = new List<Models.Product>();

            // Each iteration is independent except for the isFixedLogo flags written back into
            // shared ProductPrintPrices rows further down.
            foreach (DataRow dr in ds.Tables["Products"].Rows)
            {
                // Columns read through a direct cast without a DBNull check (ProductID,
                // SupplierID, VisibleOnEvraFen, the currency IDs, CreationDate, ImageName inside
                // ImageURL and others) must hold values, because unboxing DBNull throws. Columns
                // read with ToString become an empty string when NULL. The three isXDisabled flags
                // are int columns where only 1 means true. VATPercentageToInclude falls back to 0.
                // isLockedDeliveryDate is true whenever a locked production line exists. Brand is
                // read only if the column exists and is otherwise 0. MRP goes through
                // Convert.ToInt32, so any fraction is rounded to a whole number.
                Product Product = new Product()
                {
                    ProductID = (int?)dr["ProductID"],
                    SupplierID = (int?)dr["SupplierID"],
                    SupplierName = dr["SupplierName"].ToString(),
                    SupplierQualityLevel = dr["SupplierQualityLevel"] != DBNull.Value ? (int?)dr["SupplierQualityLevel"] : null,
                    ProductGroupID = dr["ProductGroupID"] != DBNull.Value ? (int?)dr["ProductGroupID"] : null,
                    ProductGroupName = dr["ProductGroupName"] != DBNull.Value ? dr["ProductGroupName"].ToString() : null,
                    ProductIdManual = dr["ProductIdManual"].ToString(),
                    OriginalProductID = dr["OriginalProductID"] != DBNull.Value ? (int?)dr["OriginalProductID"] : null,
                    ParentProductID = dr["ParentProductID"] != DBNull.Value ? (int?)dr["ParentProductID"] : null,
                    ParentProductIdManual = dr["ParentProductIdManual"] != DBNull.Value ? dr["ParentProductIdManual"].ToString() : null,
                    StockParentProductID = dr["StockParentProductID"] != DBNull.Value ? (int?)dr["StockParentProductID"] : null,
                    StockParentProductIdManual = dr["StockParentProductIdManual"] != DBNull.Value ? dr["StockParentProductIdManual"].ToString() : null,
                    StockParentProductDiscontinuedDate = dr["StockParentProductDiscontinuedDate"] != DBNull.Value ? (DateTime?)dr["StockParentProductDiscontinuedDate"] : null,
                    IsStockParentProductDiscontinued = false,
                    ProductionProductID = dr["ProductionProductID"] != DBNull.Value ? (int?)dr["ProductionProductID"] : null,
                    ProductionProductIdManual = dr["ProductionProductIdManual"] != DBNull.Value ? dr["ProductionProductIdManual"].ToString() : null,
                    ProductBatchID = dr["ProductBatchID"] != DBNull.Value ? (int?)dr["ProductBatchID"] : null,
                    UndersupplierID = dr["UndersupplierID"] != DBNull.Value ? (int?)dr["UndersupplierID"] : null,
                    UndersupplierProductID = dr["UndersupplierProductID"] != DBNull.Value ? dr["UndersupplierProductID"].ToString() : null,
                    VisibleOnEvraFen = (bool)dr["VisibleOnEvraFen"],
                    MinimumOrder = dr["MinimumOrder"] != DBNull.Value ? (int?)dr["MinimumOrder"] : null,
                    MinimumProductionOrder = dr["MinimumProductionOrder"] != DBNull.Value ? (int?)dr["MinimumProductionOrder"] : null,
                    DeliveryWeeksFrom = dr["DeliveryWeeksFrom"] != DBNull.Value ? (int?)dr["DeliveryWeeksFrom"] : null,
                    DeliveryWeeksTo = dr["DeliveryWeeksTo"] != DBNull.Value ? (int?)dr["DeliveryWeeksTo"] : null,
                    ImageName = dr["ImageName"].ToString(),
                    ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + (string)dr["ImageName"],
                    LinkToVideo = dr["LinkToVideo"] != DBNull.Value ? dr["LinkToVideo"].ToString() : null,
                    PiecesPerUnit = dr["PiecesPerUnit"] != DBNull.Value ? (int?)dr["PiecesPerUnit"] : null,
                    FixedUnits = (bool)dr["FixedUnits"],
                    UnitWeight = dr["UnitWeight"] != DBNull.Value ? (double?)dr["UnitWeight"] : null,
                    UnitHeight = dr["UnitHeight"] != DBNull.Value ? (double?)dr["UnitHeight"] : null,
                    UnitWidth = dr["UnitWidth"] != DBNull.Value ? (double?)dr["UnitWidth"] : null,
                    UnitDepth = dr["UnitDepth"] != DBNull.Value ? (double?)dr["UnitDepth"] : null,
                    UnitDiameter = dr["UnitDiameter"] != DBNull.Value ? (double?)dr["UnitDiameter"] : null,
                    UnitsPerCarton = dr["UnitsPerCarton"] != DBNull.Value ? (int?)dr["UnitsPerCarton"] : null,
                    CartonWeight = dr["CartonWeight"] != DBNull.Value ? (double?)dr["CartonWeight"] : null,
                    CartonHeight = dr["CartonHeight"] != DBNull.Value ? (double?)dr["CartonHeight"] : null,
                    CartonWidth = dr["CartonWidth"] != DBNull.Value ? (double?)dr["CartonWidth"] : null,
                    CartonDepth = dr["CartonDepth"] != DBNull.Value ? (double?)dr["CartonDepth"] : null,
                    UnitsOnPallet = dr["UnitsOnPallet"] != DBNull.Value ? (int?)dr["UnitsOnPallet"] : null,
                    CurrencyID = (int?)dr["RequestedCurrencyID"],
                    PrintPricesCurrencyID = (int?)dr["RequestedPrintPricesCurrencyID"],
                    CurrencyCode = dr["CurrencyCode"].ToString(),
                    CurrencySymbol = dr["CurrencySymbol"].ToString(),
                    VisibleDate = dr["VisibleDate"] != DBNull.Value ? (DateTime?)dr["VisibleDate"] : null,
                    DiscontinuedDate = dr["DiscontinuedDate"] != DBNull.Value ? (DateTime?)dr["DiscontinuedDate"] : null,
                    UpdateReminderDate = dr["UpdateReminderDate"] != DBNull.Value ? (DateTime?)dr["UpdateReminderDate"] : null,
                    AllowOrderSketch = (bool)dr["AllowOrderSketch"],
                    SketchPrice = dr["SketchPrice"] != DBNull.Value ? (decimal?)dr["SketchPrice"] : null,
                    IsLogoDisabled = dr["isLogoDisabled"] != DBNull.Value && (int)dr["isLogoDisabled"] == 1 ? true : false,
                    IsSampleWithoutLogoDisabled = dr["isSampleWithoutLogoDisabled"] != DBNull.Value && (int)dr["isSampleWithoutLogoDisabled"] == 1 ? true : false,
                    IsSampleWithLogoDisabled = dr["isSampleWithLogoDisabled"] != DBNull.Value && (int)dr["isSampleWithLogoDisabled"] == 1 ? true : false,
                    AllowOrderSampleWithoutLogo = (bool)dr["AllowOrderSampleWithoutLogo"],
                    SampleWithoutLogoPrice = dr["SampleWithoutLogoPrice"] != DBNull.Value ? (decimal?)dr["SampleWithoutLogoPrice"] : null,
                    SampleWithoutLogoDeliveryDays = dr["SampleWithoutLogoDeliveryDays"] != DBNull.Value ? (int?)dr["SampleWithoutLogoDeliveryDays"] : null,
                    AllowOrderSampleWithLogo = (bool)dr["AllowOrderSampleWithLogo"],
                    SampleWithLogoPrice = dr["SampleWithLogoPrice"] != DBNull.Value ? (decimal?)dr["SampleWithLogoPrice"] : null,
                    SampleWithLogoDeliveryDays = dr["SampleWithLogoDeliveryDays"] != DBNull.Value ? (int?)dr["SampleWithLogoDeliveryDays"] : null,
                    InspectionFee = dr["InspectionFee"] != DBNull.Value ? (decimal?)dr["InspectionFee"] : null,
                    isInternalStockProduct = (bool)dr["isInternalStockProduct"],
                    StockBalance = dr["StockBalance"] != DBNull.Value ? (int?)dr["StockBalance"] : null,
                    StockBalanceAlert = dr["StockBalanceAlert"] != DBNull.Value ? (int?)dr["StockBalanceAlert"] : null,
                    OnStockFromDate = dr["OnStockFromDate"] != DBNull.Value ? (DateTime?)dr["OnStockFromDate"] : null,
                    NextShipmentDate = dr["NextShipmentDate"] != DBNull.Value ? (DateTime?)dr["NextShipmentDate"] : null,
                    NextShipmentStockBalance = dr["NextShipmentStockBalance"] != DBNull.Value ? (int?)dr["NextShipmentStockBalance"] : null,
                    ProductNewEndDate = dr["ProductNewEndDate"] != DBNull.Value ? (DateTime?)dr["ProductNewEndDate"] : null,
                    ProductFeaturedEndDate = dr["ProductFeaturedEndDate"] != DBNull.Value ? (DateTime?)dr["ProductFeaturedEndDate"] : null,
                    ProductHotDealEndDate = dr["ProductHotDealEndDate"] != DBNull.Value ? (DateTime?)dr["ProductHotDealEndDate"] : null,
                    ProductDiscountEndDate = dr["ProductDiscountEndDate"] != DBNull.Value ? (DateTime?)dr["ProductDiscountEndDate"] : null,
                    ProductDiscountPercentage = dr["ProductDiscountPercentage"] != DBNull.Value ? (int?)dr["ProductDiscountPercentage"] : null,
                    ChristmasGiftEndDate = dr["ChristmasGiftEndDate"] != DBNull.Value ? (DateTime?)dr["ChristmasGiftEndDate"] : null,
                    ExpressDeliveryEndDate = dr["ExpressDeliveryEndDate"] != DBNull.Value ? (DateTime?)dr["ExpressDeliveryEndDate"] : null,
                    NewsEndDate = dr["NewsEndDate"] != DBNull.Value ? (DateTime?)dr["NewsEndDate"] : null,
                    SpecialOffersEndDate = dr["SpecialOffersEndDate"] != DBNull.Value ? (DateTime?)dr["SpecialOffersEndDate"] : null,
                    isIndexedBySearchEngines = (bool)dr["isIndexedBySearchEngines"],
                    ProductUnitID = (int?)dr["ProductUnitID"],
                    ProductUnitName = dr["ProductUnitName"].ToString(),
                    CreationDate = (DateTime?)dr["CreationDate"],
                    CreatedByUserID = dr["CreatedByUserID"] != DBNull.Value ? (int?)dr["CreatedByUserID"] : null,
                    CreatedByUserName = dr["CreatedByUserName"] != DBNull.Value ? dr["CreatedByUserName"].ToString() : null,
                    CreatedByCustomerID = dr["CreatedByCustomerID"] != DBNull.Value ? (int?)dr["CreatedByCustomerID"] : null,
                    LastUpdateDate = dr["LastUpdateDate"] != DBNull.Value ? (DateTime?)dr["LastUpdateDate"] : null,
                    LastUpdatedByUserID = dr["LastUpdatedByUserID"] != DBNull.Value ? (int?)dr["LastUpdatedByUserID"] : null,
                    LastUpdatedByUserName = dr["LastUpdatedByUserName"] != DBNull.Value ? dr["LastUpdatedByUserName"].ToString() : null,
                    TotalLikedQuantity = (int?)dr["TotalLikedQuantity"],
                    TotalNumberOfLikes = (int?)dr["TotalNumberOfLikes"],
                    AverageProductReviewRank = dr["AverageProductReviewRank"] != DBNull.Value ? (double?)dr["AverageProductReviewRank"] : null,
                    AverageSupplierReviewRank = dr["AverageSupplierReviewRank"] != DBNull.Value ? (double?)dr["AverageSupplierReviewRank"] : null,
                    isDeleted = (bool)dr["isDeleted"],
                    DisablePrices = (bool?)dr["DisablePrices"],
                    isProductImported = (bool?)dr["isProductImported"],
                    isExpressOrderEnabled = (bool?)dr["isExpressOrderEnabled"],
                    isTransportationFree = (bool?)dr["isTransportationFree"],
                    DisableTransportationCostCalculation = (bool?)dr["DisableTransportationCostCalculation"],
                    isTransportationHandlingCostFree = (bool?)dr["isTransportationHandlingCostFree"],
                    TransportationOriginCountryCode = dr["TransportationOriginCountryCode"].ToString(),
                    TransportationOriginCountryName = dr["TransportationOriginCountryName"].ToString(),
                    isVolumeItem = (bool?)dr["isVolumeItem"],
                    PriorityProductionLineID = dr["PriorityProductProductionLineID"] != DBNull.Value ? (int?)dr["PriorityProductProductionLineID"] : null,
                    ProductionDate = dr["PriorityProductProductionDate"] != DBNull.Value ? (DateTime?)dr["PriorityProductProductionDate"] : null,
                    DeliveryDate = dr["PriorityProductDeliveryDate"] != DBNull.Value ? (DateTime?)dr["PriorityProductDeliveryDate"] : null,
                    isLockedDeliveryDate = dr["LockedProductProductionLineID"] != DBNull.Value ? true : false,
                    VATPercentageToInclude = dr["VATPercentage"] != DBNull.Value ? (double?)dr["VATPercentage"] : (double?)0,
                    DefaultLogoTypeID = dr["DefaultLogoTypeID"] != DBNull.Value ? (int?)dr["DefaultLogoTypeID"] : null,
                    DefaultLogoPositionID = dr["DefaultLogoPositionID"] != DBNull.Value ? (int?)dr["DefaultLogoPositionID"] : null,
                    DefaultLogoMaxAreaID = dr["DefaultLogoMaxAreaID"] != DBNull.Value ? (int?)dr["DefaultLogoMaxAreaID"] : null,
                    isMarketingProduct = (bool?)dr["isMarketingProduct"],
                    HSCode = dr["HSCode"] != DBNull.Value ? dr["HSCode"].ToString() : null,
                    WarehouseID = dr["WarehouseID"] != DBNull.Value ? (int?)dr["WarehouseID"] : null,
                    SupplierFamilyCode = dr["SupplierFamilyCode"] != DBNull.Value ? dr["SupplierFamilyCode"].ToString() : null,
                    SupplierProductBrand = dr["SupplierProductBrand"] != DBNull.Value ? dr["SupplierProductBrand"].ToString() : null,
                    SupplierIntraCode = dr["SupplierIntraCode"] != DBNull.Value ? dr["SupplierIntraCode"].ToString() : null,
                    CountryOfOrigin = dr["CountryOfOrigin"] != DBNull.Value ? dr["CountryOfOrigin"].ToString() : null,
                    DisablePriceDropNotification = (bool?)dr["DisablePriceDropNotification"],

                    ProductSizes = new ProductSizes().ProcessProductDataRows(ds.Tables["ProductSizes"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"]))),
                    ProductColors = new ProductColors().ProcessProductDataRows(ds.Tables["ProductColors"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"]))),
                    ProductProperties = new ProductProperties().ProcessProductDataRows(ds.Tables["ProductProperties"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), ds.Tables["ProductOptions"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"]))),
                    ProductLogoPositions = new LogoPositions().ProcessProductDataRows(ds.Tables["ProductLogoPositions"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"]))),
                    ProductLogoMaxAreas = new LogoMaxAreas().ProcessProductDataRows(ds.Tables["ProductLogoMaxAreas"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"]))),
                    ProductDownloads = ProcessProductDownloads(ds.Tables["ProductDownloads"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), ds.Tables["ProductDownloadsTranslations"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), languageCode, translations),
                    ProductRelatedProducts = new List<Product_RelatedProduct>(),

                    IsEditable = (bool?)dr["IsEditable"],
                    BarCode = dr["BarCode"] != DBNull.Value ? dr["BarCode"].ToString() : null,
                    ISPCount = dr["ISPCount"] != DBNull.Value ? (int?)dr["ISPCount"] : null,
                    ISPProductID = dr["ISPProductID"] != DBNull.Value ? (int?)dr["ISPProductID"] : null,
                    OpenbookBasedSupplierID = Convert.ToInt32(dr["OpenbookBasedSupplierID"]),
                    MRP = (decimal?)Convert.ToInt32(dr["MRP"]),
                    Brand = Convert.ToInt32((ds.Tables["Products"].Columns.Contains("Brand") ? Convert.ToInt32(dr["Brand"]) : 0)),

                };

                // p and Product refer to the same object, so changes made through p are what gets
                // returned.
                Product p = Product;

                // Admin views and visitors without a customer get a VAT rate of zero. Every later
                // step that receives VATPercentageToInclude therefore adds no VAT for them:
                // additional costs, governmental costs, the sample prices and ProductPrices.
                if (admin || customerID == null)
                {
                    p.VATPercentageToInclude = 0;
                }

                // A locked production line is used only when no priority line was read. The cast
                // on the next line relies on isLockedDeliveryDate, which is true only when
                // LockedProductProductionLineID is not NULL.
                if (p.isLockedDeliveryDate == true && p.PriorityProductionLineID == null)
                {
                    p.PriorityProductionLineID = (int)dr["LockedProductProductionLineID"];
                    p.ProductionDate = dr["LockedProductProductionDate"] != DBNull.Value ? (DateTime?)dr["LockedProductProductionDate"] : null;
                    p.DeliveryDate = dr["LockedProductDeliveryDate"] != DBNull.Value ? (DateTime?)dr["LockedProductDeliveryDate"] : null;
                }

                // VATPercentageToInclude.Value cannot be null here, because the initializer
                // defaults it to 0 and the step above only ever sets 0. Four related tables are
                // each filtered by this product's ID.
                p.ProductAdditionalCosts = new ProductAdditionalCosts().ProcessProductDataRows(ds.Tables["ProductAdditionalCosts"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), ds.Tables["ProductAdditionalCostOptions"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), ds.Tables["ProductAdditionalCostsPrices"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), ds.Tables["ProductAdditionalCostOptionsPrices"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), admin, p.VATPercentageToInclude.Value);
                p.ProductGovernmentalCosts = new ProductGovernmentalCosts().ProcessProductDataRows(ds.Tables["ProductGovernmentalCosts"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), admin, p.VATPercentageToInclude.Value);

                // Overwrites the DisablePrices value read from the row. Prices are disabled for
                // child products (any ParentProductID) and for marketing products; a null
                // isMarketingProduct counts as false.
                p.DisablePrices = p.ParentProductID != null || p.isMarketingProduct == true ? true : false;
                // Stock data is hidden when stock is tracked on a stock parent or the product is a
                // marketing product.
                p.DisableStockData = p.StockParentProductID != null || p.isMarketingProduct == true ? true : false;

                // The stored date is cut to midnight and compared with the current time including
                // its time of day. A stock parent discontinued on today's date therefore counts as
                // discontinued as soon as the day has begun.
                if (p.StockParentProductDiscontinuedDate != null && p.StockParentProductDiscontinuedDate.Value.Date < DateTime.Now)
                {
                    p.IsStockParentProductDiscontinued = true;
                }

                // The customer list is filled only for admin, sales or anonymous views. For a
                // known customer in the webshop it is not assigned here.
                if (admin || salesPrices || customerID == null)
                {
                    p.ProductCustomers = new Customers().ProcessProductDataRows(ds.Tables["ProductCustomers"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])));
                }

                // Webshop and sales views get VAT added to both sample prices. With a VAT rate of
                // 0 (no customer) nothing is added, but the prices still pass through
                // Utils.LinkRound. Null prices stay null, because lifted decimal arithmetic
                // propagates null.
                if (!admin)
                {
                    // A throwaway Product used only to hold the two VAT amounts before they are
                    // divided and added back.
                    Product SamplePricesVAT = new Models.Product()
                    {
                        SampleWithLogoPrice = p.SampleWithLogoPrice * (decimal)p.VATPercentageToInclude,
                        SampleWithoutLogoPrice = p.SampleWithoutLogoPrice * (decimal)p.VATPercentageToInclude,
                    };

                    // Dividing by 100 after the multiply turns percent times price into the VAT
                    // amount. For example, 20 * 21 = 420 becomes 4.2.
                    SamplePricesVAT.SampleWithLogoPrice = SamplePricesVAT.SampleWithLogoPrice / perHundred;
                    SamplePricesVAT.SampleWithoutLogoPrice = SamplePricesVAT.SampleWithoutLogoPrice / perHundred;

                    // Adds the VAT amount to the net price, so each sample price becomes gross.
                    p.SampleWithLogoPrice += SamplePricesVAT.SampleWithLogoPrice;
                    p.SampleWithoutLogoPrice += SamplePricesVAT.SampleWithoutLogoPrice;


                    // Rounding is applied to the gross amount, after VAT has been added.
                    p.SampleWithLogoPrice = Utils.LinkRound(p.SampleWithLogoPrice);
                    p.SampleWithoutLogoPrice = Utils.LinkRound(p.SampleWithoutLogoPrice);

                }
                // The webshop path, where neither admin nor salesPrices is set, gets
                // webshop-shaped categories only. Admin and sales views get full categories plus
                // roles, tags and the convert-to-batch flag.
                if (!admin && !salesPrices)
                {
                    p.ProductCategories = new Categories().ProcessProductDataRowsForWebshop(ds.Tables["ProductCategories"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])));
                }
                else
                {
                    // A product can be converted to a batch only if isMarketingProduct is
                    // explicitly false, it is not already in a batch, and it has more than one
                    // color or more than one size. For example, 3 colors with 1 size gives true,
                    // and 1 color with 1 size gives false.
                    p.EnableConvertToBatch = p.isMarketingProduct == false && p.ProductBatchID == null && ((p.ProductColors != null && p.ProductColors.Count > 1) || (p.ProductSizes != null && p.ProductSizes.Count > 1)) ? true : false;
                    // Uses the general category processing rather than the webshop variant used in
                    // the other branch.
                    p.ProductCategories = new Categories().ProcessProductDataRows(ds.Tables["ProductCategories"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])));
                    p.ProductRoles = ProcessProductRoles(ds.Tables["ProductRoles"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])));
                    p.ProductTags = ProcessProductTags(ds.Tables["ProductTags"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])));
                }
                // Logo types are loaded for every audience, because both the print-price logic and
                // the cart item use them.
                p.ProductLogoTypes = new LogoTypes().ProcessProductDataRows(ds.Tables["ProductLogoTypes"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])));




                // Stock
                if (p.ParentProductID == null && p.StockParentProductID == null)
                {
                    // A product with neither kind of parent reads its own future stock. The three
                    // branches cover every case, so ProductFutureStock is always assigned before
                    // the loops below iterate it. admin || salesPrices is passed so the processor
                    // can tell internal views from the webshop.
                    p.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ProductFutureStocks"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), ds.Tables["ProductFutureStocksTranslations"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), languageCode, admin || salesPrices);
                }
                else if (p.ParentProductID != null)
                {
                    // A child product shows its parent's stock balance and on-stock date instead
                    // of its own. If both parent IDs are set, this branch wins over the
                    // stock-parent branch.
                    p.StockBalance = dr["ParentStockBalance"] != DBNull.Value ? (int?)dr["ParentStockBalance"] : null;
                    p.OnStockFromDate = dr["ParentOnStockFromDate"] != DBNull.Value ? (DateTime?)dr["ParentOnStockFromDate"] : null;
                    // Future stock quantities come from the parent's ID, but their translations
                    // are still selected by the child's own ProductID.
                    p.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ProductFutureStocks"].Select(String.Format("ProductID = {0}", (int)dr["ParentProductID"])), ds.Tables["ProductFutureStocksTranslations"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), languageCode, admin || salesPrices);
                }
                else if (p.StockParentProductID != null)
                {
                    // Same substitution as for a parent, using the stock parent's balance, date
                    // and future stock rows.
                    p.StockBalance = dr["StockParentStockBalance"] != DBNull.Value ? (int?)dr["StockParentStockBalance"] : null;
                    p.OnStockFromDate = dr["StockParentOnStockFromDate"] != DBNull.Value ? (DateTime?)dr["StockParentOnStockFromDate"] : null;
                    p.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ProductFutureStocks"].Select(String.Format("ProductID = {0}", (int)dr["StockParentProductID"])), ds.Tables["ProductFutureStocksTranslations"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), languageCode, admin || salesPrices);
                }

                // Only in the webshop, and unless the caller opts out, incoming stock dated before
                // today is moved to today and marked expired. For example, an entry dated three
                // days ago becomes today with isExpired true. An entry dated today is left
                // unchanged, because the check is strictly earlier.
                if (!admin && !salesPrices && !dontCorrectIncomingStocksDate)
                {
                    foreach (Product_FutureStock psfs in p.ProductFutureStock)
                    {
                        if (psfs.Date != null && psfs.Date.Value.Date < DateTime.Now.Date)
                        {
                            // Builds today's date at midnight, matching the date-only comparison
                            // above.
                            psfs.Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                            psfs.isExpired = true;
                        }
                    }
                }

                // A NULL value counts as false. When true, and the product is an internal stock
                // product, delivery weeks are read as days: the multiplier below becomes 1 instead
                // of 7.
                bool TreatDeliveryWeeksAsDaysForISPs = dr["TreatDeliveryWeeksAsDaysForISPs"] != DBNull.Value && (bool)dr["TreatDeliveryWeeksAsDaysForISPs"] ? true : false;

                // The batch sizes and colors and all delivery-date computations below exist only
                // for the webshop path.
                if (!admin && !salesPrices)
                {
                    // A product in a batch takes its sizes and colors from the batch tables.
                    // Select() with no filter returns every row, so these tables are used whole
                    // rather than filtered by this product.
                    if (p.ProductBatchID != null)
                    {
                        // Batch size future stocks are built first so that the colors' available
                        // sizes can borrow them below.
                        p.ProductBatchSizes = new ProductSizes().ProcessProductBatchSizesDataSet(ds.Tables["ProductBatchSizes"].Select(), ds.Tables["ProductBatchSizesFutureStocks"].Select());
                        p.ProductBatchColors = new ProductColors().ProcessProductBatchColorsDataSet(ds.Tables["ProductBatchColors"].Select(), ds.Tables["ProductBatchColorsFutureStocks"].Select(), ds.Tables["AvailableSizes"].Select());
                        // Applies the same past-date correction to batch size and color stock.
                        // Unlike the product-level correction above, dontCorrectIncomingStocksDate
                        // does not switch this one off.
                        foreach (ProductBatchSize pbs in p.ProductBatchSizes)
                        {
                            if (pbs.ProductFutureStock != null)
                            {
                                foreach (Product_FutureStock psfs in pbs.ProductFutureStock)
                                {
                                    if (psfs.Date != null && psfs.Date.Value.Date < DateTime.Now.Date)
                                    {
                                        psfs.Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                                        psfs.isExpired = true;
                                    }
                                }
                            }
                        }
                        foreach (ProductBatchColor pbc in p.ProductBatchColors)
                        {
                            if (pbc.ProductFutureStock != null)
                            {
                                foreach (Product_FutureStock psfs in pbc.ProductFutureStock)
                                {
                                    if (psfs.Date != null && psfs.Date.Value.Date < DateTime.Now.Date)
                                    {
                                        psfs.Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                                        psfs.isExpired = true;
                                    }
                                }
                            }
                            // Each available size of a color gets the future stock of the batch
                            // size with the same ProductSizeID. Only entries whose ProductID
                            // equals that available size's ProductID are kept.
                            if (pbc.AvailableSizes != null)
                            {
                                foreach (ProductBatchSize avsize in pbc.AvailableSizes)
                                {
                                    ProductBatchSize pzise = p.ProductBatchSizes.FirstOrDefault(x => x.ProductSizeID == avsize.ProductSizeID);
                                    if (pzise != null)
                                    {
                                        avsize.ProductFutureStock = pzise.ProductFutureStock.Where(x => x.ProductID == avsize.ProductID).ToList();
                                    }
                                }
                            }
                        }
                        // When the batch has any sizes or colors, the product-level future stock
                        // is rebuilt from them. Colors take priority: sizes are used only when
                        // there are no colors.
                        if (p.ProductBatchSizes.Count > 0 || p.ProductBatchColors.Count > 0)
                        {
                            // Clears the list built in the stock section first, so entries are not
                            // doubled.
                            p.ProductFutureStock.Clear();
                            if (p.ProductBatchColors.Count > 0)
                            {
                                foreach (var bp in p.ProductBatchColors)
                                    p.ProductFutureStock.AddRange(bp.ProductFutureStock);
                            }
                            else
                            {
                                foreach (var bp in p.ProductBatchSizes)
                                    p.ProductFutureStock.AddRange(bp.ProductFutureStock);
                            }
                            // Sorting by the nullable date puts entries with no date first, then
                            // ascending dates. The delivery-date step further down takes the first
                            // positive entry in this order.
                            p.ProductFutureStock = p.ProductFutureStock.OrderBy(x => x.Date).ToList();
                        }
                    }
                    else
                    {
                        // A product outside any batch converts its own sizes and colors into the
                        // batch shape, using its stock balance and future stock. Colors receive
                        // the freshly built batch sizes, so sizes must be converted first.
                        p.ProductBatchSizes = ConvertSizesToBatchSizes(p.ProductSizes, p.ProductIdManual, p.ImageURL, p.StockBalance, p.ProductFutureStock);
                        p.ProductBatchColors = ConvertColorsToBatchColors(p.ProductColors, p.ProductIdManual, p.ImageURL, p.StockBalance, p.ProductFutureStock, p.ProductBatchSizes);
                    }
                    // Sum over nullable ints skips null values. For example, entries of 100, null
                    // and 50 give 150.
                    foreach (ProductBatchColor pbc in p.ProductBatchColors)
                    {
                        pbc.TotalFutureStockQuantity = pbc.ProductFutureStock.Sum(x => x.Value);
                    }
                    // A known customer gets only the batch representations. The raw size and color
                    // lists are dropped after conversion, while anonymous visitors keep both.
                    if (customerID != null)
                    {
                        p.ProductSizes = null;
                        p.ProductColors = null;
                    }


                    // For every batch-size stock entry with a date and a positive quantity, the
                    // earliest delivery is the stock date plus DeliveryWeeksTo weeks. For example,
                    // stock on day D with DeliveryWeeksTo 3 gives D + 21 days, or D + 3 for an
                    // internal stock product with the days flag. DeliveryWeeksTo must be set
                    // whenever such an entry exists.
                    foreach (ProductBatchSize pbs in p.ProductBatchSizes)
                    {
                        if (pbs.ProductFutureStock != null)
                        {
                            foreach (Product_FutureStock psfs in pbs.ProductFutureStock)
                            {

                                if (psfs.Date != null && psfs.Value != null && psfs.Value > 0)
                                {
                                    psfs.EarliestDeliveryDate = psfs.Date.Value.AddDays(
                                        (TreatDeliveryWeeksAsDaysForISPs && p.isInternalStockProduct == true ? 1 : 7) * p.DeliveryWeeksTo.Value
                                    );

                                    // Express delivery uses DeliveryWeeksFrom instead. When that
                                    // is 0 it equals the normal earliest delivery; for example, a
                                    // From of 1 on day D gives D + 7. DeliveryWeeksFrom must be
                                    // non-null here.
                                    psfs.ExpressOrderEarliestDeliveryDate = p.DeliveryWeeksFrom.Value == 0 ? psfs.EarliestDeliveryDate :
                                        psfs.Date.Value.AddDays(
                                        (TreatDeliveryWeeksAsDaysForISPs && p.isInternalStockProduct == true ? 1 : 7) * p.DeliveryWeeksFrom.Value
                                    );
                                }
                            }
                        }
                    }
                    // Applies the same two date calculations to the product-level future stock
                    // entries.
                    foreach (Product_FutureStock psfs in p.ProductFutureStock)
                    {
                        if (psfs.Date != null && psfs.Value != null && psfs.Value > 0)
                        {
                            psfs.EarliestDeliveryDate = psfs.Date.Value.AddDays(
                                (TreatDeliveryWeeksAsDaysForISPs && p.isInternalStockProduct == true ? 1 : 7) * p.DeliveryWeeksTo.Value
                            );

                            psfs.ExpressOrderEarliestDeliveryDate = p.DeliveryWeeksFrom.Value == 0 ? psfs.EarliestDeliveryDate :
                                psfs.Date.Value.AddDays(
                                (TreatDeliveryWeeksAsDaysForISPs && p.isInternalStockProduct == true ? 1 : 7) * p.DeliveryWeeksFrom.Value
                            );
                        }
                    }
                }

                // Admin views, sales views and products outside a batch use the product's own
                // images. Customer-specific images are chosen whenever that table has any rows at
                // all, even rows for other products, except in sales views. In that case this
                // product gets only what the customer table holds for its ID.
                if (admin || salesPrices || p.ProductBatchID == null)
                {
                    if (ds.Tables["CustomerProductImages"].Rows.Count > 0 && !salesPrices)
                    {
                        // SupplierID.Value relies on SupplierID having been read from a non-null
                        // column in the initializer.
                        p.ProductImages = new ProductImages().ProcessProductDataRows(ds.Tables["CustomerProductImages"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), ds.Tables["CustomerProductImagesTranslations"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), languageCode, translations, p.SupplierID.Value, p.ProductIdManual);
                    }
                    else
                    {
                        p.ProductImages = new ProductImages().ProcessProductDataRows(ds.Tables["ProductImages"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), ds.Tables["ProductImagesTranslations"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), languageCode, translations, p.SupplierID.Value, p.ProductIdManual);
                    }
                }
                else
                {
                    // A batch product in the webshop takes every row of the batch image table,
                    // unfiltered.
                    p.ProductImages = new ProductImages().ProcessProductDataRowsForBatchProduct(ds.Tables["ProductBatchImages"].Select());
                }

                // In the webshop, images with ShowInProductDetails true stay in ProductImages.
                // Images where it is false or null move to ProductImagesForLogoPositions, so each
                // image ends up in exactly one list.
                if (!admin && !salesPrices)
                {
                    p.ProductImagesForLogoPositions = new List<ProductImage>();
                    foreach (ProductImage pi in p.ProductImages)
                        if (pi.ShowInProductDetails != true) p.ProductImagesForLogoPositions.Add(pi);

                    p.ProductImages = p.ProductImages.Where(x => x.ShowInProductDetails == true).ToList();
                }

                // Carried into the cart item, where it decides between one blank logo slot and one
                // preset logo per fixed print price.
                bool isFixedLogo = false;
                IEnumerable<DataRow> ProductPrintPricesRows;
                // Print prices and ProductPrices are built only for admins or a known customer.
                // For anonymous visitors ProductPrices is not assigned in this method.
                if (admin || customerID != null)
                {
                    ProductPrintPricesRows = ds.Tables["ProductPrintPrices"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"]));
                    DataRow[] CustomerProductFixedLogosRows;

                    // A disabled logo leaves no print price rows at all; null is passed to the
                    // price processing.
                    if (p.IsLogoDisabled == true)
                    {
                        ProductPrintPricesRows = null;
                    }
                    else if (!admin)
                    {
                        // Non-admin customers may have fixed logos for this product that restrict
                        // which print prices they can see.
                        CustomerProductFixedLogosRows = ds.Tables["CustomerProductFixedLogos"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"]));
                        // Keeps only print price rows that match a fixed logo on logo type, number
                        // of colors, position and maximum area. Null positions or areas match each
                        // other. A price row that matches two fixed-logo rows is added once for
                        // each match.
                        if (CustomerProductFixedLogosRows.Any())
                        {
                            isFixedLogo = true;

                            List<DataRow> drs = new List<DataRow>();
                            foreach (DataRow drFL in CustomerProductFixedLogosRows)
                            {
                                // ProductPrintPricesRows is still the array returned by Select at
                                // this point, so it can be enumerated once per fixed logo.
                                var matchingRows = ProductPrintPricesRows.Where(x => x.Field<int>("LogoTypeID") == drFL.Field<int>("LogoTypeID")
                                && x.Field<int>("NumberOfColors") == drFL.Field<int>("NumberOfColors")
                                && x.Field<int?>("LogoPositionID") == drFL.Field<int?>("LogoPositionID")
                                && x.Field<int?>("LogoMaxAreaID") == drFL.Field<int?>("LogoMaxAreaID")
                                ).ToList();

                                if (matchingRows != null) drs.AddRange(matchingRows);

                            }
                            // Replaces the full row set with the matches only.
                            ProductPrintPricesRows = drs;
                            foreach (DataRow pp in ProductPrintPricesRows)
                            {
                                // SetField writes into the shared DataRow of the
                                // ProductPrintPrices table, so the flag stays set in ds after this
                                // method returns.
                                pp.SetField<bool>("isFixedLogo", true);
                            }

                        }
                        else
                        {
                            // Without customer fixed logos, a print price row already flagged
                            // isFixedLogo in the data still restricts the selection. The first
                            // flagged row picks the logo type, color count, position and area to
                            // keep.
                            DataRow PrintPriceWithFixedLogo = ProductPrintPricesRows.Where(x => x.Field<bool>("isFixedLogo")).FirstOrDefault();

                            if (PrintPriceWithFixedLogo != null)
                            {
                                isFixedLogo = true;
                                // The Where is deferred, so the filter runs only when
                                // ProductPrices enumerates the rows. It compares against the first
                                // flagged row captured here.
                                ProductPrintPricesRows = ProductPrintPricesRows.Where(x => x.Field<int>("LogoTypeID") == PrintPriceWithFixedLogo.Field<int>("LogoTypeID")
                                && x.Field<int>("NumberOfColors") == PrintPriceWithFixedLogo.Field<int>("NumberOfColors")
                                && x.Field<int?>("LogoPositionID") == PrintPriceWithFixedLogo.Field<int?>("LogoPositionID")
                                && x.Field<int?>("LogoMaxAreaID") == PrintPriceWithFixedLogo.Field<int?>("LogoMaxAreaID")
                                );
                            }
                        }
                    }

                    // A product without a parent uses its own tiers plus supplier profits,
                    // commissions and customer fees, all selected by its own ID.
                    if (p.ParentProductID == null)
                    {
                        p.ProductPrices = new ProductPrices().ProcessProductDataRows(ds.Tables["ProductPrices"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), ProductPrintPricesRows, ds.Tables["ProductPrintPricesTranslations"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), ds.Tables["ProductPriceSupplierProfits"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), ds.Tables["ProductPriceEvraFenCommissions"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), ds.Tables["ProductPriceCustomerFees"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), languageCode, translations, admin, p.VATPercentageToInclude.Value);
                    }
                    else
                    {
                        if (!admin)
                        { // use prices from parent product for ProductPrintPricesTranslations
                            // A child product shown to a customer uses its parent's price tiers,
                            // with print prices and their translations selected by its own ID. The
                            // profit, commission and fee tables are passed as null.
                            p.ProductPrices = new ProductPrices().ProcessProductDataRows(ds.Tables["ProductPrices"].Select(String.Format("ProductID = {0}", (int)dr["ParentProductID"])), ProductPrintPricesRows, ds.Tables["ProductPrintPricesTranslations"].Select(String.Format("ProductID = {0}", (int)dr["ProductID"])), null, null, null, languageCode, translations, admin, p.VATPercentageToInclude.Value);
                        }
                        else
                        {
                            // An admin viewing a child product gets a price list built from no
                            // rows at all, with translations off.
                            p.ProductPrices = new ProductPrices().ProcessProductDataRows(null, null, null, null, null, null, languageCode, false, admin, p.VATPercentageToInclude.Value);
                        }

                    }


                    // In the webshop, the first entry in the price list has its lower bound raised
                    // or lowered to the product's minimum order. For example, a first tier of 100
                    // to 499 with a MinimumOrder of 250 becomes 250 to 499.
                    if (!admin && !salesPrices)
                    {
                        if (p.ProductPrices != null && p.ProductPrices.Count > 0)
                        {
                            p.ProductPrices[0].MinimumQuantity = p.MinimumOrder;
                        }
                    }
                }

                // A disabled sample without logo clears the flag, price, delivery days and
                // delivery date, whatever the row said.
                if (p.IsSampleWithoutLogoDisabled == true)
                {
                    p.AllowOrderSampleWithoutLogo = false;
                    p.SampleWithoutLogoPrice = null;
                    p.SampleWithoutLogoDeliveryDays = null;
                    p.SampleWithoutLogoDeliveryDate = null;
                }
                else if (p.AllowOrderSampleWithoutLogo == true && p.SampleWithoutLogoDeliveryDays != null)
                {
                    // The sample delivery date counts calendar days from today's midnight. For
                    // example, 5 delivery days gives today + 5.
                    p.SampleWithoutLogoDeliveryDate = DateTime.Now.Date.AddDays(p.SampleWithoutLogoDeliveryDays.Value);
                }

                // Same rule for the sample with logo.
                if (p.IsSampleWithLogoDisabled == true)
                {
                    p.AllowOrderSampleWithLogo = false;
                    p.SampleWithLogoPrice = null;
                    p.SampleWithLogoDeliveryDays = null;
                    p.SampleWithLogoDeliveryDate = null;
                }
                else if (p.AllowOrderSampleWithLogo == true && p.SampleWithLogoDeliveryDays != null)
                {
                    p.SampleWithLogoDeliveryDate = DateTime.Now.Date.AddDays(p.SampleWithLogoDeliveryDays.Value);
                }


                if (!admin && !salesPrices)
                {
                    // Express delivery counts from today: DeliveryWeeksFrom weeks when it is
                    // positive, otherwise DeliveryWeeksTo weeks. A null DeliveryWeeksFrom fails
                    // the > 0 test and falls back to To. For example, From 2 and To 4 give today +
                    // 14, with a multiplier of 1 instead of 7 for internal stock products with the
                    // days flag.
                    p.ExpressOrderDeliveryDate = DateTime.Now.Date.AddDays((TreatDeliveryWeeksAsDaysForISPs && p.isInternalStockProduct == true ? 1 : 7) * (p.DeliveryWeeksFrom > 0 ? p.DeliveryWeeksFrom : p.DeliveryWeeksTo).Value);

                    p.ExpressOrderProductionStartsInNumberOfDays = 0;

                    // The normal earliest delivery always uses DeliveryWeeksTo. For example, To 4
                    // gives today + 28, so DeliveryWeeksTo must be set on the webshop path.
                    p.EarliestDeliveryDate = DateTime.Now.Date.AddDays((TreatDeliveryWeeksAsDaysForISPs && p.isInternalStockProduct == true ? 1 : 7) * p.DeliveryWeeksTo.Value);

                    // Internal stock products can be delivered at the earliest date with
                    // production starting immediately.
                    if (p.isInternalStockProduct == true)
                    {
                        p.SelectedDeliveryDate = p.EarliestDeliveryDate;
                        p.SelectedDeliveryDateProductionStartsInNumberOfDays = 0;
                    }
                    else
                    {
                        // Other products default to a 6-day lead before production starts.
                        int ShippingFeeProductionStartsInNumberOfDays = 6;

                        // The three configured customer IDs are read only when customerID is not
                        // null, thanks to short-circuit evaluation. When they are read, all three
                        // app settings must exist and parse as integers. For these customers the
                        // lead time comes from WSADefaultJoinOrderDays.
                        if (customerID != null && (
                            customerID == Convert.ToInt32(ConfigurationManager.AppSettings["UPSCustomerID"].ToString())
                            || customerID == Convert.ToInt32(ConfigurationManager.AppSettings["GNCustomerID"].ToString())
                            || customerID == Convert.ToInt32(ConfigurationManager.AppSettings["BOCustomerID"].ToString())
                            )
                        )
                        {
                            ShippingFeeProductionStartsInNumberOfDays = Convert.ToInt32(ConfigurationManager.AppSettings["WSADefaultJoinOrderDays"].ToString());
                        }

                        p.SelectedDeliveryDate = p.EarliestDeliveryDate;
                        p.SelectedDeliveryDateProductionStartsInNumberOfDays = ShippingFeeProductionStartsInNumberOfDays;
                    }




                    // With no stock on hand and incoming stock present, every delivery date shifts
                    // by the number of days until the first entry in list order that has a date
                    // and a positive quantity. A null StockBalance fails the <= comparison and
                    // skips this step.
                    if (p.StockBalance <= 0
                        && p.ProductFutureStock.Any())
                    {
                        foreach (Product_FutureStock psfs in p.ProductFutureStock)
                        {
                            if (psfs.Date != null && psfs.Value != null && psfs.Value > 0)
                            {
                                // TotalDays is truncated toward zero. A stock date in the past,
                                // possible when the date correction was skipped, gives a negative
                                // shift.
                                int numberOfDays = (int)(psfs.Date.Value - DateTime.Now.Date).TotalDays;

                                p.ExpressOrderDeliveryDate = p.ExpressOrderDeliveryDate.Value.AddDays(numberOfDays);

                                p.ExpressOrderProductionStartsInNumberOfDays = p.ExpressOrderProductionStartsInNumberOfDays + (int?)numberOfDays;

                                // For products that are not internal stock, the earliest date
                                // shifts one day less. For example, stock in 10 days with
                                // DeliveryWeeksTo 4 moves today + 28 to today + 37, while express
                                // and selected dates move by the full 10.
                                p.EarliestDeliveryDate = p.EarliestDeliveryDate.Value.AddDays(numberOfDays - ((bool)p.isInternalStockProduct ? 0 : 1));

                                p.SelectedDeliveryDate = p.SelectedDeliveryDate.Value.AddDays(numberOfDays);

                                p.SelectedDeliveryDateProductionStartsInNumberOfDays = p.SelectedDeliveryDateProductionStartsInNumberOfDays + (int?)numberOfDays;

                                // Only the first qualifying incoming stock entry is used; later
                                // arrivals do not change the dates.
                                break;
                            }
                        }
                    }
                }

                // Runs for every product and every audience, after prices, stock and delivery
                // dates have been set.
                SetProductTags(p);


                // The full translation list is attached only on request, but the localized names
                // below are resolved whenever the Translations table has any rows.
                if (translations)
                {
                    p.Translations = new Translations().ProcessDataRows(ds.Tables["Translations"].Select(String.Format("ObjectID = {0}", (int)dr["ProductID"])));
                }
                if (ds.Tables["Translations"].Rows.Count > 0)
                {
                    // Each lookup takes the first row for this product, language and property.
                    // When none exists, indexing [0] throws and the empty catch leaves the
                    // property unchanged. AdditionalData is set only here, not from customer
                    // translations.
                    try { p.Name = ds.Tables["Translations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ProductName'", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { p.H1Name = ds.Tables["Translations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ProductH1Name'", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { p.Description = ds.Tables["Translations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ProductDescription'", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { p.MetaDescription = ds.Tables["Translations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ProductMetaDescription'", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { p.ImageAlternativeText = ds.Tables["Translations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ImageAlternativeText'", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { p.Material = ds.Tables["Translations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'Material'", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { p.AdditionalData = ds.Tables["Translations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'AdditionalData'", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { p.ProductCardLabel = ds.Tables["Translations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ProductCardLabel'", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { p.OriginCountry = ds.Tables["Translations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'OriginCountry'", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                }
                // Override translations for customer
                if (ds.Tables["CustomerTranslations"].Rows.Count > 0)
                {
                    // Runs after the general translations, so a customer's text replaces them. The
                    // first five properties ignore NULL values. For Material, ProductCardLabel and
                    // OriginCountry the filter has no IS NOT NULL, so a NULL value turns into an
                    // empty string.
                    try { p.Name = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ProductName' AND PropertyValue IS NOT NULL", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { p.H1Name = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ProductH1Name' AND PropertyValue IS NOT NULL", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { p.Description = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ProductDescription' AND PropertyValue IS NOT NULL", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { p.MetaDescription = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ProductMetaDescription' AND PropertyValue IS NOT NULL", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { p.ImageAlternativeText = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ImageAlternativeText' AND PropertyValue IS NOT NULL", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { p.Material = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'Material'", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { p.ProductCardLabel = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ProductCardLabel'", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { p.OriginCountry = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'OriginCountry'", (int)dr["ProductID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                }


                // Create shopping cart item
                if (shoppingCartItem && !admin)
                {
                    // Built only for non-admin calls that ask for it. The default quantity is the
                    // minimum order and the default date is the selected delivery date. Print
                    // prices come from the price tier whose range contains MinimumOrder; for
                    // example, MinimumOrder 250 picks the 100 to 499 tier. Sizes, colors and logo
                    // lists are the same list objects as on the product.
                    p.ShoppingCartItem = new ShoppingCartItem()
                    {
                        ShoppingCartItemID = 0,
                        ProductID = p.ProductID,
                        SupplierID = p.SupplierID,
                        ParentProductID = p.ParentProductID,
                        StockParentProductID = p.StockParentProductID,
                        ProductBatchID = p.ProductBatchID,
                        DeliveryDate = p.SelectedDeliveryDate,
                        OrderedQuantity = p.MinimumOrder,
                        ProductionLineOrderedQuantity = 0,
                        isExpressOrder = false,
                        isSampleWithoutLogo = false,
                        isSampleWithLogo = false,
                        isProceedWithoutLogo = false,
                        Comment = "",
                        isChecked = false,
                        isInitialStepCompleted = false,
                        isDeliveryTimeCompleted = false,
                        isColorStepCompleted = false,
                        isSizesStepCompleted = false,
                        isAdditionalCostsStepCompleted = false,
                        isProductPropertiesStepCompleted = false,
                        isLogosStepCompleted = false,
                        ProductIdManual = p.ProductIdManual,
                        ProductName = p.Name,
                        ProductUnitName = p.ProductUnitName,
                        ProductImageURL = p.ImageURL,
                        isInternalStockProduct = p.isInternalStockProduct,
                        MinimumOrder = p.MinimumOrder,
                        DeliveryWeeksFrom = p.DeliveryWeeksFrom,
                        DeliveryWeeksTo = p.DeliveryWeeksTo,
                        PiecesPerUnit = p.PiecesPerUnit,
                        FixedUnits = p.FixedUnits,
                        isFixedLogo = isFixedLogo,
                        UnitsPerCarton = p.UnitsPerCarton,
                        EarliestDeliveryDate = p.EarliestDeliveryDate,
                        EarliestDeliveryDateForNumOfDaysTillProductStart = p.EarliestDeliveryDate,
                        SampleWithoutLogoDeliveryDays = p.SampleWithoutLogoDeliveryDays,
                        SampleWithLogoDeliveryDays = p.SampleWithLogoDeliveryDays,
                        StockBalance = p.StockBalance,
                        VATPercentageToInclude = p.VATPercentageToInclude,
                        isJoinOrder = false,
                        isDeliveryDateCorrected = false,
                        isDisabled = false,
                        isProductDeleted = false,
                        isExpired = false,
                        isValid = true,
                        DefaultLogoTypeID = p.DefaultLogoTypeID,
                        DefaultLogoPositionID = p.DefaultLogoPositionID,
                        DefaultLogoMaxAreaID = p.DefaultLogoMaxAreaID,

                        ProductPrices = new List<ProductPrice>(),
                        ProductPrintPrices = p.ProductPrices?.FirstOrDefault(x => x.MinimumQuantity <= p.MinimumOrder && p.MinimumOrder <= x.MaximumQuantity)?.ProductPrintPrices,
                        ProductSizes = p.ProductBatchSizes,
                        ProductColors = p.ProductBatchColors,
                        ProductProperties = new List<ShoppingCartItemProductProperty>(),
                        AdditionalCosts = new List<ShoppingCartItemAdditionalCost>(),
                        ProductLogoPositions = p.ProductLogoPositions,
                        ProductLogoMaxAreas = p.ProductLogoMaxAreas,
                        ProductLogoTypes = p.ProductLogoTypes,
                        Logos = new List<ShoppingCartItemLogo>()
                    };

                    // Copies only ID, quantity range, price and the fixed-price flag into new
                    // ProductPrice objects. The cart tiers therefore carry no print prices of
                    // their own.
                    if (p.ProductPrices != null)
                    {
                        foreach (ProductPrice spp in p.ProductPrices)
                        {
                            p.ShoppingCartItem.ProductPrices.Add(new ProductPrice()
                            {
                                ProductPriceID = spp.ProductPriceID,
                                MinimumQuantity = spp.MinimumQuantity,
                                MaximumQuantity = spp.MaximumQuantity,
                                Price = spp.Price,
                                isFixedPrice = spp.isFixedPrice
                            });
                        }
                    }



                    // Every product property becomes a cart property with each option unselected,
                    // keeping the option's MOQ. ProductPropertyID must be non-null for the int
                    // cast.
                    foreach (Product_ProductProperty pp in p.ProductProperties)
                    {
                        ShoppingCartItemProductProperty scipp = new ShoppingCartItemProductProperty()
                        {
                            ProductPropertyID = (int)pp.ProductPropertyID,
                            ProductPropertyName = pp.Name,
                            ProductOptions = new List<ShoppingCartItemProductOption>()
                        };

                        foreach (Product_ProductOption po in pp.ProductOptions)
                        {
                            scipp.ProductOptions.Add(new ShoppingCartItemProductOption()
                            {
                                ProductOptionID = po.ProductOptionID,
                                ProductOptionName = po.Name,
                                MOQ = po.MOQ,
                                isSelected = false
                            });
                        }

                        p.ShoppingCartItem.ProductProperties.Add(scipp);
                    }


                    // Each additional cost starts unselected. Without options it takes the price
                    // of the tier containing MinimumOrder, or null if no tier contains it. For
                    // example, MinimumOrder 250 with tiers 1 to 99 and 100 to 499 takes the second
                    // tier's price.
                    foreach (Product_ProductAdditionalCost pac in p.ProductAdditionalCosts)
                    {
                        ShoppingCartItemAdditionalCost scipac = new ShoppingCartItemAdditionalCost()
                        {
                            ProductAdditionalCostID = (int)pac.ProductAdditionalCostID,
                            ProductAdditionalCostName = pac.Name,
                            ProductAdditionalCostTypeID = pac.ProductAdditionalCostTypeID,
                            CostTypeCode = pac.CostTypeCode,
                            CostTypeName = pac.CostTypeName,
                            isOptionalForBuyer = pac.isOptionalForBuyer,
                            isSelected = false
                        };

                        if (pac.ProductAdditionalCostOptions == null)
                        {
                            scipac.Price = pac.Prices.FirstOrDefault(x => x.MinimumQuantity <= p.MinimumOrder && p.MinimumOrder <= x.MaximumQuantity)?.Price;
                        }
                        else
                        {
                            scipac.AdditionalCostOptions = new List<ShoppingCartItemAdditionalCostOption>();
                            // With options, each option is priced separately with the same tier
                            // rule, and the cost itself gets no single price.
                            foreach (Product_ProductAdditionalCostOption paco in pac.ProductAdditionalCostOptions)
                            {
                                ShoppingCartItemAdditionalCostOption s = new ShoppingCartItemAdditionalCostOption()
                                {
                                    ProductAdditionalCostOptionID = paco.ProductAdditionalCostOptionID,
                                    ProductAdditionalCostOptionName = paco.Name,
                                    isSelected = false,
                                    Price = paco.Prices.FirstOrDefault(x => x.MinimumQuantity <= p.MinimumOrder && p.MinimumOrder <= x.MaximumQuantity)?.Price
                                };

                                scipac.AdditionalCostOptions.Add(s);
                            }
                        }
                        p.ShoppingCartItem.AdditionalCosts.Add(scipac);
                    }

                    // The product-level future stock is attached only when there is no batch, or
                    // the batch ended up with no colors and no sizes.
                    if (p.ProductBatchID == null || (p.ShoppingCartItem.ProductColors.Count == 0 && p.ShoppingCartItem.ProductSizes.Count == 0))
                    {
                        // Only one product batch - set all Productfuturestock as there is no more than one batch
                        p.ShoppingCartItem.ProductFutureStock = p.ProductFutureStock;
                    }



                    // Logo slots exist only when the chosen tier has print prices. A non-fixed
                    // logo gets one blank slot for the customer to fill in.
                    if (p.ShoppingCartItem.ProductPrintPrices != null && p.ShoppingCartItem.ProductPrintPrices.Count > 0)
                    {
                        if (p.ShoppingCartItem.isFixedLogo != true)
                        {
                            p.ShoppingCartItem.Logos.Add(new ShoppingCartItemLogo() { isEmailLogoLater = false, OrderLogoColors = new List<string>() });
                        }
                        else
                        {
                            // Fixed logos get one preset slot per remaining print price, copying
                            // its type, color count, position, area and color setting.
                            foreach (ProductPrintPrice ppp in p.ShoppingCartItem.ProductPrintPrices)
                            {
                                ShoppingCartItemLogo scil = new ShoppingCartItemLogo()
                                {
                                    isEmailLogoLater = false,
                                    OrderLogoColors = new List<string>()
                                };

                                scil.PrintPriceID = ppp.ProductPrintPriceID;
                                scil.LogoTypeID = ppp.LogoTypeID;
                                scil.NumberOfColors = ppp.NumberOfColors;
                                scil.LogoPositionID = ppp.LogoPositionID;
                                scil.LogoMaxAreaID = ppp.LogoMaxAreaID;
                                scil.DisableLogoColors = ppp.DisableLogoColors;

                                p.ShoppingCartItem.Logos.Add(scil);
                            }
                        }
                    }


                    // The casts require ProductID, SelectedDeliveryDate and MinimumOrder to be
                    // non-null for every product that gets a cart item.
                    p.ShoppingCartItem.Price = new ShoppingCartItemPrice()
                    {
                        ProductID = (int)p.ProductID,
                        DeliveryDate = (DateTime)p.SelectedDeliveryDate,
                        OrderedQuantity = (int)p.MinimumOrder,
                        GovernmentalCosts = new List<ShoppingCartItemGovernmentalCostPrice>()
                    };

                    // Governmental costs are added only for entries whose country code matches
                    // deliveryCountry, ignoring letter case. A null deliveryCountry adds none.
                    if (deliveryCountry != null && p.ProductGovernmentalCosts != null)
                    {
                        foreach (Product_ProductGovernmentalCost pgc in p.ProductGovernmentalCosts)
                        {
                            if (pgc.CountryAlpha2Code.ToLower() == deliveryCountry.ToLower())
                            {
                                ShoppingCartItemGovernmentalCostPrice scigcp = new ShoppingCartItemGovernmentalCostPrice()
                                {
                                    ProductGovernmentalCostID = pgc.ProductGovernmentalCostID,
                                    GovernmentalCostName = pgc.Name,
                                    ProductAdditionalCostTypeID = pgc.ProductAdditionalCostTypeID,
                                    GovernmentalCostTypeCode = pgc.CostTypeCode,
                                    GovernmentalCostTypeName = pgc.CostTypeName,
                                    GovernmentalCostPrice = pgc.Price
                                };

                                // Totals are computed only when PiecesPerUnit is positive. For
                                // example, MinimumOrder 500, UnitWeight 0.2 and PiecesPerUnit 1
                                // give a weight of 100, and a price of 0.5 gives a total of 50.
                                // With a null UnitWeight, Convert.ToDecimal yields 0 for the cost
                                // while the weight stays null.
                                if (p.PiecesPerUnit > 0)
                                {
                                    scigcp.TotalWeight = ((double?)p.MinimumOrder * p.UnitWeight) / (double?)p.PiecesPerUnit;
                                    scigcp.TotalGovernmentalCostPrice = (pgc.Price * p.MinimumOrder) * Convert.ToDecimal(p.UnitWeight) / (int?)p.PiecesPerUnit;

                                }

                                // The entry is added even when the totals were not computed, in
                                // which case it carries only the unit price.
                                p.ShoppingCartItem.Price.GovernmentalCosts.Add(scigcp);

                            }

                        }
                    }


                }


                // Added only after every step above, so callers never see a partly processed
                // product.
                returnValue.Add(p);

            }

            // Returns one product per Products row, and an empty list when that table has no rows.
            return returnValue;
        }
    }
}
