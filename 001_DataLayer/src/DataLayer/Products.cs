/*
 * Creates a product and its dependent records in one stored procedure call, then copies the
 * product's image files on disk. createProduct turns the product and each attached collection into
 * DataTables sent as table-valued parameters. No database IDs exist yet, so child rows point at
 * their parent through new GUID strings in UID and ParentUID columns. Action flags are rewritten
 * on the way: update becomes insert, and children of a parent that is not being inserted become
 * delete. After the call returns the new ID, image files are copied into a folder named from the
 * supplier and manual product ID, with IsInsideFolder checking resolved paths against the images
 * root.
 */
using CommonDLL;
using Models;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace DataLayer
{
    public partial class Products : BaseClass
    {
        /// <summary>
        /// Returns the ID that the stored procedure writes to its ProductID output parameter. It
        /// returns null when product is null or when the procedure leaves that output as DBNull.
        /// Any exception from the database call or from the later file copying reaches the caller
        /// after the connection is closed. The method also writes back to the caller's objects.
        /// Action properties on the nested items are rewritten in place, so after this call returns
        /// the same object graph no longer holds its original action values.
        /// </summary>
        public int? createProduct(Product product)
        {
            // A null product ends the call before any connection is opened, so nothing is sent to
            // the database and no folder is created.
            if (product == null)
            {
                return null;
            }

            // Stays null unless the procedure runs and its output parameter carries a value. An
            // exception leaves the method without reaching the final return.
            int? result = null;
            // The connection is opened before the try block. If opening it throws, the finally
            // block that closes the connection is never entered. Once this line succeeds, every
            // later path, normal or exceptional, goes through CloseConnection.
            var cnn = OpenConnection();
            
            try
            {
                var cmd = cnn.CreateCommand();

                // With CommandType set to StoredProcedure, CommandText is only the procedure name,
                // and each parameter added below is passed by its name rather than placed in a SQL
                // text.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateProduct]";

                // This table holds exactly one row, the product itself. Columns.Add with only a
                // name types every column as string, so each value put into a row is stored in its
                // string form. The column order here must match the value order in the row added
                // below, because Rows.Add fills the columns by position.
                DataTable dtProduct = new DataTable("Product");

                // ProductID stays empty in the row because the identity does not exist before the
                // insert. The new value comes back through the output parameter instead.
                dtProduct.Columns.Add("ProductID");
                dtProduct.Columns.Add("SupplierID");
                // ProductIdManual is also used after the insert as the last segment of the
                // product's image folder path.
                dtProduct.Columns.Add("ProductIdManual");
                dtProduct.Columns.Add("isImported");
                // The copy step after the insert reads ClonedFromProductIdManual from the product
                // together with ClonedFromSupplierID. Only ClonedFromProductIdManual is sent to
                // the database in this table.
                dtProduct.Columns.Add("ClonedFromProductIdManual");
                dtProduct.Columns.Add("ParentProductID");
                dtProduct.Columns.Add("StockParentProductID");
                dtProduct.Columns.Add("UndersupplierID");
                dtProduct.Columns.Add("UndersupplierProductID");
                dtProduct.Columns.Add("VisibleOnEvraFen");
                dtProduct.Columns.Add("MinimumOrder");
                dtProduct.Columns.Add("MinimumProductionOrder");
                dtProduct.Columns.Add("DeliveryWeeksFrom");
                dtProduct.Columns.Add("DeliveryWeeksTo");
                // The same ImageName is used after the insert as the file name copied from the
                // images root into the product folder, when no clone source is given.
                dtProduct.Columns.Add("ImageName");
                dtProduct.Columns.Add("LinkToVideo");
                dtProduct.Columns.Add("PiecesPerUnit");
                dtProduct.Columns.Add("FixedUnits");
                dtProduct.Columns.Add("UnitWeight");
                dtProduct.Columns.Add("UnitHeight");
                dtProduct.Columns.Add("UnitWidth");
                dtProduct.Columns.Add("UnitDepth");
                dtProduct.Columns.Add("UnitDiameter");
                dtProduct.Columns.Add("UnitsPerCarton");
                dtProduct.Columns.Add("CartonWeight");
                dtProduct.Columns.Add("CartonHeight");
                dtProduct.Columns.Add("CartonWidth");
                dtProduct.Columns.Add("CartonDepth");
                dtProduct.Columns.Add("UnitsOnPallet");
                dtProduct.Columns.Add("CurrencyID");
                dtProduct.Columns.Add("PrintPricesCurrencyID");
                dtProduct.Columns.Add("VisibleDate");
                dtProduct.Columns.Add("DiscontinuedDate");
                dtProduct.Columns.Add("UpdateReminderDate");
                dtProduct.Columns.Add("AllowOrderSketch");
                dtProduct.Columns.Add("SketchPrice");
                dtProduct.Columns.Add("AllowOrderSampleWithoutLogo");
                dtProduct.Columns.Add("SampleWithoutLogoPrice");
                dtProduct.Columns.Add("SampleWithoutLogoDeliveryDays");
                dtProduct.Columns.Add("AllowOrderSampleWithLogo");
                dtProduct.Columns.Add("SampleWithLogoPrice");
                dtProduct.Columns.Add("SampleWithLogoDeliveryDays");
                dtProduct.Columns.Add("InspectionFee");
                dtProduct.Columns.Add("isInternalStockProduct");
                dtProduct.Columns.Add("StockBalance");
                dtProduct.Columns.Add("StockBalanceAlert");
                dtProduct.Columns.Add("OnStockFromDate");
                dtProduct.Columns.Add("NextShipmentDate");
                dtProduct.Columns.Add("NextShipmentStockBalance");
                dtProduct.Columns.Add("ProductNewEndDate");
                dtProduct.Columns.Add("ProductFeaturedEndDate");
                dtProduct.Columns.Add("ProductHotDealEndDate");
                dtProduct.Columns.Add("ProductDiscountEndDate");
                dtProduct.Columns.Add("ProductDiscountPercentage");
                dtProduct.Columns.Add("ChristmasGiftEndDate");
                dtProduct.Columns.Add("ExpressDeliveryEndDate");
                dtProduct.Columns.Add("NewsEndDate");
                dtProduct.Columns.Add("SpecialOffersEndDate");
                dtProduct.Columns.Add("isIndexedBySearchEngines");
                dtProduct.Columns.Add("ProductUnitID");
                dtProduct.Columns.Add("isExpressOrderEnabled");
                dtProduct.Columns.Add("isTransportationFree");
                dtProduct.Columns.Add("DisableTransportationCostCalculation");
                dtProduct.Columns.Add("isTransportationHandlingCostFree");
                dtProduct.Columns.Add("TransportationOriginCountryCode");
                dtProduct.Columns.Add("isVolumeItem");
                // This column is named UserID, but the row below fills it from
                // product.CreatedByUserID.
                dtProduct.Columns.Add("UserID");
                dtProduct.Columns.Add("isDeleted");
                // A new product always gets a literal 0 here, whatever the product object holds.
                dtProduct.Columns.Add("IsUpdated");
                dtProduct.Columns.Add("DefaultLogoTypeID");
                dtProduct.Columns.Add("DefaultLogoPositionID");
                dtProduct.Columns.Add("DefaultLogoMaxAreaID");
                dtProduct.Columns.Add("isMarketingProduct");
                dtProduct.Columns.Add("HSCode");
                dtProduct.Columns.Add("WarehouseID");
                dtProduct.Columns.Add("ProductionProductID");
                dtProduct.Columns.Add("SupplierFamilyCode");
                dtProduct.Columns.Add("SupplierProductBrand");
                dtProduct.Columns.Add("SupplierIntraCode");
                dtProduct.Columns.Add("CountryOfOrigin");
                dtProduct.Columns.Add("DisablePriceDropNotification");
                dtProduct.Columns.Add("BarCode");
                dtProduct.Columns.Add("CreatedByCustomerID");
                // Set to the literal "insert" for this row. That is the same lowercase text that
                // ActionOptions values produce after ToString().ToLower() in the child tables.
                dtProduct.Columns.Add("Action");

                // Values are positional and must stay in step with the column list above, so a new
                // column needs a value at the same index. A null entry, including a nullable
                // property that is null, takes the column default, which for these columns is
                // DBNull. Some flags get defaults when null: the coalesced booleans become false,
                // isExpressOrderEnabled becomes true, ProductUnitID becomes 1, and isDeleted
                // becomes 0. For example, a product with isImported null and ProductUnitID null is
                // sent with False and 1 in those columns. Uncoalesced properties such as
                // AllowOrderSketch go as DBNull.
                dtProduct.Rows.Add(new object[] {
                    null,
                    product.SupplierID,
                    Utils.EmptyString2DBNull(product.ProductIdManual),
                    (product.isImported ?? false),
                    Utils.EmptyString2DBNull(product.ClonedFromProductIdManual),
                    product.ParentProductID,
                    product.StockParentProductID,
                    product.UndersupplierID,
                    Utils.EmptyString2DBNull(product.UndersupplierProductID),
                    product.VisibleOnEvraFen,
                    product.MinimumOrder,
                    product.MinimumProductionOrder,
                    product.DeliveryWeeksFrom,
                    product.DeliveryWeeksTo,
                    product.ImageName,
                    Utils.EmptyString2DBNull(product.LinkToVideo),
                    product.PiecesPerUnit,
                    (product.FixedUnits ?? false),
                    product.UnitWeight,
                    product.UnitHeight,
                    product.UnitWidth,
                    product.UnitDepth,
                    product.UnitDiameter,
                    product.UnitsPerCarton,
                    product.CartonWeight,
                    product.CartonHeight,
                    product.CartonWidth,
                    product.CartonDepth,
                    product.UnitsOnPallet,
                    product.CurrencyID,
                    product.PrintPricesCurrencyID,
                    product.VisibleDate,
                    product.DiscontinuedDate,
                    product.UpdateReminderDate,
                    product.AllowOrderSketch,
                    product.SketchPrice,
                    product.AllowOrderSampleWithoutLogo,
                    product.SampleWithoutLogoPrice,
                    product.SampleWithoutLogoDeliveryDays,
                    product.AllowOrderSampleWithLogo,
                    product.SampleWithLogoPrice,
                    product.SampleWithLogoDeliveryDays,
                    product.InspectionFee,
                    (product.isInternalStockProduct ?? false),
                    product.StockBalance,
                    product.StockBalanceAlert,
                    product.OnStockFromDate,
                    product.NextShipmentDate,
                    product.NextShipmentStockBalance,
                    product.ProductNewEndDate,
                    product.ProductFeaturedEndDate,
                    product.ProductHotDealEndDate,
                    product.ProductDiscountEndDate,
                    product.ProductDiscountPercentage,
                    product.ChristmasGiftEndDate,
                    product.ExpressDeliveryEndDate,
                    product.NewsEndDate,
                    product.SpecialOffersEndDate,
                    product.isIndexedBySearchEngines,
                    (product.ProductUnitID ?? 1),
                    (product.isExpressOrderEnabled ?? true),
                    (product.isTransportationFree ?? false),
                    (product.DisableTransportationCostCalculation ?? false),
                    (product.isTransportationHandlingCostFree ?? false),
                    Utils.EmptyString2DBNull(product.TransportationOriginCountryCode),
                    (product.isVolumeItem ?? false),
                    product.CreatedByUserID,
                    (product.isDeleted != null ? (object)product.isDeleted : 0),
                    0,
                    product.DefaultLogoTypeID,
                    product.DefaultLogoPositionID,
                    product.DefaultLogoMaxAreaID,
                    (product.isMarketingProduct ?? false),
                    Utils.EmptyString2DBNull(product.HSCode),
                    product.WarehouseID,
                    product.ProductionProductID,
                    Utils.EmptyString2DBNull(product.SupplierFamilyCode),
                    Utils.EmptyString2DBNull(product.SupplierProductBrand),
                    Utils.EmptyString2DBNull(product.SupplierIntraCode),
                    product.CountryOfOrigin,
                    (product.DisablePriceDropNotification ?? false),
                    Utils.EmptyString2DBNull(product.BarCode),
                    product.CreatedByCustomerID,
                    "insert"
                });

                // The product table goes to the procedure as a table-valued parameter. The next
                // line sets SqlDbType to Structured explicitly, and every table parameter below
                // follows the same add-then-mark pattern.
                SqlParameter prProduct = cmd.Parameters.AddWithValue("ProductTableParameter", dtProduct);

                prProduct.SqlDbType = SqlDbType.Structured;
                
                // All six price-related tables and their parameters are created only when
                // ProductPrices is non-null. A null list sends none of them, while an empty list
                // sends six tables with zero rows.
                if (product.ProductPrices != null)
                {
                    // This table gets one row per ProductPrice. ProductPriceID and ProductID stay
                    // empty because neither exists yet. The UID column is the key that the print
                    // price, profit, commission and fee rows use to find their parent price.
                    DataTable dtProductPrice = new DataTable("ProductPrices");

                    dtProductPrice.Columns.Add("ProductPriceID");
                    dtProductPrice.Columns.Add("ProductID");
                    dtProductPrice.Columns.Add("MinimumQuantity");
                    dtProductPrice.Columns.Add("MaximumQuantity");
                    dtProductPrice.Columns.Add("Price");
                    dtProductPrice.Columns.Add("isFixedPrice");
                    dtProductPrice.Columns.Add("UID");
                    dtProductPrice.Columns.Add("Action");

                    // Print prices belong to a price. Each row's ParentUID holds the UID of its
                    // ProductPrice row, and the row's own UID is what its translations point back
                    // to.
                    DataTable dtProductPrintPrice = new DataTable("ProductPrintPrices");

                    dtProductPrintPrice.Columns.Add("ProductPrintPriceID");
                    dtProductPrintPrice.Columns.Add("ProductPriceID");
                    dtProductPrintPrice.Columns.Add("LogoTypeID");
                    dtProductPrintPrice.Columns.Add("NumberOfColors");
                    dtProductPrintPrice.Columns.Add("Price");
                    dtProductPrintPrice.Columns.Add("ScreenChargesCost");
                    dtProductPrintPrice.Columns.Add("SetupCost");
                    dtProductPrintPrice.Columns.Add("HandlingCost");
                    dtProductPrintPrice.Columns.Add("HandlingCostTypeID");
                    dtProductPrintPrice.Columns.Add("ToolCost");
                    dtProductPrintPrice.Columns.Add("isFixedLogo");
                    dtProductPrintPrice.Columns.Add("LogoPositionID");
                    dtProductPrintPrice.Columns.Add("LogoMaxAreaID");
                    dtProductPrintPrice.Columns.Add("isDefault");
                    dtProductPrintPrice.Columns.Add("ParentUID");
                    dtProductPrintPrice.Columns.Add("UID");
                    dtProductPrintPrice.Columns.Add("SupplierPrintTechniqueID");
                    dtProductPrintPrice.Columns.Add("Action");

                    // Print price translations use the generic translation layout that appears
                    // again for images, certificates, future stock, downloads and the product
                    // itself. ObjectID stays empty, ObjectType names the owning kind as text, and
                    // ParentUID links the row to its owner's UID.
                    DataTable dtProductPrintPriceTranslation = new DataTable("ProductPrintPricesTranslations");

                    dtProductPrintPriceTranslation.Columns.Add("TranslationID");
                    dtProductPrintPriceTranslation.Columns.Add("LanguageID");
                    dtProductPrintPriceTranslation.Columns.Add("LanguageCode");
                    dtProductPrintPriceTranslation.Columns.Add("ObjectID");
                    dtProductPrintPriceTranslation.Columns.Add("ObjectType");
                    dtProductPrintPriceTranslation.Columns.Add("PropertyName");
                    dtProductPrintPriceTranslation.Columns.Add("PropertyValue");
                    dtProductPrintPriceTranslation.Columns.Add("ParentUID");
                    dtProductPrintPriceTranslation.Columns.Add("Action");

                    // Holds a supplier profit percentage per customer. Each row is linked to its
                    // price only through ParentUID, because ProductPriceID is still empty.
                    DataTable dtProductPriceSupplierProfit = new DataTable("ProductPriceSupplierProfits");

                    dtProductPriceSupplierProfit.Columns.Add("ProductPriceSupplierProfitID");
                    dtProductPriceSupplierProfit.Columns.Add("ProductPriceID");
                    dtProductPriceSupplierProfit.Columns.Add("CustomerID");
                    dtProductPriceSupplierProfit.Columns.Add("SupplierProfitPercentage");
                    dtProductPriceSupplierProfit.Columns.Add("ParentUID");
                    dtProductPriceSupplierProfit.Columns.Add("Action");

                    // Holds a commission percentage per customer, linked to the price row through
                    // ParentUID in the same way as the supplier profits.
                    DataTable dtProductPriceEvraFenCommission = new DataTable("ProductPriceEvraFenCommissions");

                    dtProductPriceEvraFenCommission.Columns.Add("ProductPriceEvraFenCommissionID");
                    dtProductPriceEvraFenCommission.Columns.Add("ProductPriceID");
                    dtProductPriceEvraFenCommission.Columns.Add("CustomerID");
                    dtProductPriceEvraFenCommission.Columns.Add("EvraFenCommissionPercentage");
                    dtProductPriceEvraFenCommission.Columns.Add("ParentUID");
                    dtProductPriceEvraFenCommission.Columns.Add("Action");

                    // Holds a customer fee percentage per customer, linked to the price row
                    // through ParentUID in the same way.
                    DataTable dtProductPriceCustomerFees = new DataTable("ProductPriceCustomerFees");

                    dtProductPriceCustomerFees.Columns.Add("ProductPriceCustomerFeeID");
                    dtProductPriceCustomerFees.Columns.Add("ProductPriceID");
                    dtProductPriceCustomerFees.Columns.Add("CustomerID");
                    dtProductPriceCustomerFees.Columns.Add("CustomerFeePercentage");
                    dtProductPriceCustomerFees.Columns.Add("ParentUID");
                    dtProductPriceCustomerFees.Columns.Add("Action");

                    // Rows for every nested level are appended during this one pass. For example,
                    // a price with two print prices adds one row here and two rows to the print
                    // price table, and both of those rows carry this price's UID.
                    foreach (ProductPrice productPrice in product.ProductPrices)
                    {
                        // A new GUID string is made for each price. It only ties rows together
                        // across the separate tables within this one call and is not stored on the
                        // ProductPrice object.
                        string UIDProductPrice = Guid.NewGuid().ToString();

                        // A create has no existing price to update, so an update request becomes
                        // an insert. This assignment changes the caller's object, and it runs
                        // before the child loops below test the parent's action.
                        if (productPrice.Action == ActionOptions.update)
                            productPrice.Action = ActionOptions.insert;

                        // The first two values are null because the price and product IDs are not
                        // known yet. The last value is the action in lowercase; for example,
                        // ActionOptions.insert becomes "insert".
                        dtProductPrice.Rows.Add(new object[] {
                            null,
                            null,
                            productPrice.MinimumQuantity,
                            productPrice.MaximumQuantity,
                            productPrice.Price,
                            productPrice.isFixedPrice,
                            UIDProductPrice,
                            productPrice.Action.ToString().ToLower()
                        });

                        // Print prices are optional per price. A null list adds no rows, but the
                        // print price table is still sent.
                        if (productPrice.ProductPrintPrices != null)
                        {
                            foreach (ProductPrintPrice productPrintPrice in productPrice.ProductPrintPrices)
                            {
                                // Each print price gets its own UID so that its translation rows
                                // can reference it.
                                string UIDProductPrintPrice = Guid.NewGuid().ToString();

                                // Same update-to-insert rewrite as for the parent price.
                                if (productPrintPrice.Action == ActionOptions.update)
                                    productPrintPrice.Action = ActionOptions.insert;

                                // Whatever the print price asked for, it becomes delete when its
                                // parent price is not an insert. A parent update was already
                                // rewritten to insert above, so this only applies to other parent
                                // actions. For example, a price marked delete forces all its print
                                // prices to delete.
                                if (productPrice.Action != ActionOptions.insert)
                                    productPrintPrice.Action = ActionOptions.delete;

                                // Both ID columns stay empty. ParentUID gets the parent price's
                                // UID and UID gets this print price's own. isFixedLogo and
                                // isDefault become false when null.
                                dtProductPrintPrice.Rows.Add(new object[] {
                                    null,
                                    null,
                                    productPrintPrice.LogoTypeID,
                                    productPrintPrice.NumberOfColors,
                                    productPrintPrice.Price,
                                    productPrintPrice.ScreenChargesCost,
                                    productPrintPrice.SetupCost,
                                    productPrintPrice.HandlingCost,
                                    productPrintPrice.HandlingCostTypeID,
                                    productPrintPrice.ToolCost,
                                    (productPrintPrice.isFixedLogo ?? false),
                                    productPrintPrice.LogoPositionID,
                                    productPrintPrice.LogoMaxAreaID,
                                    (productPrintPrice.isDefault ?? false),
                                    UIDProductPrice,
                                    UIDProductPrintPrice,
                                    productPrintPrice.SupplierPrintTechniqueID,
                                    productPrintPrice.Action.ToString().ToLower()
                                });

                                if (productPrintPrice.Translations != null)
                                {
                                    foreach (Translation productPriceTranslation in productPrintPrice.Translations)
                                    {
                                        // A translation row takes the print price's action after
                                        // the rewrites above, not an action of its own. So
                                        // translations of a print price forced to delete are also
                                        // sent as delete. ObjectType is the fixed text
                                        // "ProductPrintPrices", and ParentUID is the print price's
                                        // UID.
                                        dtProductPrintPriceTranslation.Rows.Add(new object[] {
                                            null,
                                            productPriceTranslation.LanguageID,
                                            productPriceTranslation.LanguageCode,
                                            null,
                                            "ProductPrintPrices",
                                            productPriceTranslation.PropertyName,
                                            Utils.EmptyString2DBNull(productPriceTranslation.PropertyValue),
                                            UIDProductPrintPrice,
                                            productPrintPrice.Action.ToString().ToLower()
                                        });
                                    }
                                }
                            }
                        }

                        // Profit rows are optional per price. A null list adds nothing, and the
                        // profits table is still sent as long as ProductPrices is non-null.
                        if (productPrice.ProductPriceSupplierProfits != null)
                        {
                            foreach (ProductPriceSupplierProfit productPriceSupplierProfit in productPrice.ProductPriceSupplierProfits)
                            {
                                // Same update-to-insert rewrite as the other price children.
                                if (productPriceSupplierProfit.Action == ActionOptions.update)
                                    productPriceSupplierProfit.Action = ActionOptions.insert;

                                // A profit under a price that is not an insert is sent as delete.
                                if (productPrice.Action != ActionOptions.insert)
                                    productPriceSupplierProfit.Action = ActionOptions.delete;

                                // ParentUID is the price's UID. The profit row itself has no UID
                                // column because nothing is nested below it.
                                dtProductPriceSupplierProfit.Rows.Add(new object[] {
                                    null,
                                    null,
                                    productPriceSupplierProfit.CustomerID,
                                    productPriceSupplierProfit.SupplierProfitPercentage,
                                    UIDProductPrice,
                                    productPriceSupplierProfit.Action.ToString().ToLower()
                                });
                            }
                        }

                        if (productPrice.ProductPriceEvraFenCommissions != null)
                        {
                            foreach (ProductPriceEvraFenCommission productPriceevraFenCommission in productPrice.ProductPriceEvraFenCommissions)
                            {
                                // Same update-to-insert rewrite as the other price children.
                                if (productPriceevraFenCommission.Action == ActionOptions.update)
                                    productPriceevraFenCommission.Action = ActionOptions.insert;

                                // A commission under a price that is not an insert becomes delete,
                                // the same as the supplier profits.
                                if (productPrice.Action != ActionOptions.insert)
                                    productPriceevraFenCommission.Action = ActionOptions.delete;

                                // CustomerID and the percentage come from the item. ParentUID ties
                                // the row to the current price.
                                dtProductPriceEvraFenCommission.Rows.Add(new object[] {
                                    null,
                                    null,
                                    productPriceevraFenCommission.CustomerID,
                                    productPriceevraFenCommission.EvraFenCommissionPercentage,
                                    UIDProductPrice,
                                    productPriceevraFenCommission.Action.ToString().ToLower()
                                });
                            }
                        }

                        if (productPrice.ProductPriceCustomerFees != null)
                        {
                            foreach (ProductPriceCustomerFee productPricelCustomerFee in productPrice.ProductPriceCustomerFees)
                            {
                                // Same update-to-insert rewrite as the other price children.
                                if (productPricelCustomerFee.Action == ActionOptions.update)
                                    productPricelCustomerFee.Action = ActionOptions.insert;

                                // A fee under a price that is not an insert becomes delete.
                                if (productPrice.Action != ActionOptions.insert)
                                    productPricelCustomerFee.Action = ActionOptions.delete;

                                // Same row shape as profits and commissions: two empty IDs, the
                                // customer, the percentage, the parent price's UID, and the
                                // action.
                                dtProductPriceCustomerFees.Rows.Add(new object[] {
                                    null,
                                    null,
                                    productPricelCustomerFee.CustomerID,
                                    productPricelCustomerFee.CustomerFeePercentage,
                                    UIDProductPrice,
                                    productPricelCustomerFee.Action.ToString().ToLower()
                                });
                            }
                        }
                    }

                    // The parameters are added once, after the loop. So a price list that produces
                    // no print prices or no fees still sends those tables with zero rows.
                    SqlParameter pr2 = cmd.Parameters.AddWithValue("ProductPricesTableParameter", dtProductPrice);
                    SqlParameter pr3 = cmd.Parameters.AddWithValue("ProductPrintPricesTableParameter", dtProductPrintPrice);
                    SqlParameter pr4 = cmd.Parameters.AddWithValue("ProductPrintPricesTranslationsTableParameter", dtProductPrintPriceTranslation);
                    SqlParameter pr5 = cmd.Parameters.AddWithValue("ProductPriceSupplierProfitsTableParameter", dtProductPriceSupplierProfit);
                    SqlParameter pr6 = cmd.Parameters.AddWithValue("ProductPriceEvraFenCommissionsTableParameter", dtProductPriceEvraFenCommission);
                    SqlParameter pr7 = cmd.Parameters.AddWithValue("ProductPriceCustomerFeesTableParameter", dtProductPriceCustomerFees);
                    
                    // All six price-related tables are marked Structured together, using the same
                    // pattern as the single-table parameters.
                    pr2.SqlDbType = SqlDbType.Structured;
                    pr3.SqlDbType = SqlDbType.Structured;
                    pr4.SqlDbType = SqlDbType.Structured;
                    pr5.SqlDbType = SqlDbType.Structured;
                    pr6.SqlDbType = SqlDbType.Structured;
                    pr7.SqlDbType = SqlDbType.Structured;
                }

                // Image rows and their translations are sent only when ProductImages is non-null.
                // The same list is read again after the procedure call to decide which image files
                // to copy.
                if (product.ProductImages != null)
                {
                    DataTable dtProductImage = new DataTable("ProductImages");

                    dtProductImage.Columns.Add("ProductImageID");
                    dtProductImage.Columns.Add("ProductID");
                    dtProductImage.Columns.Add("ImageName");
                    dtProductImage.Columns.Add("LargeImageName");
                    dtProductImage.Columns.Add("Position");
                    dtProductImage.Columns.Add("LogoPositionID");
                    dtProductImage.Columns.Add("ProductColorID");
                    dtProductImage.Columns.Add("ShowInProductDetails");
                    dtProductImage.Columns.Add("UID");
                    dtProductImage.Columns.Add("Action");

                    DataTable dtProductImageTranslation = new DataTable("ProductImagesTranslations");

                    dtProductImageTranslation.Columns.Add("TranslationID");
                    dtProductImageTranslation.Columns.Add("LanguageID");
                    dtProductImageTranslation.Columns.Add("LanguageCode");
                    dtProductImageTranslation.Columns.Add("ObjectID");
                    dtProductImageTranslation.Columns.Add("ObjectType");
                    dtProductImageTranslation.Columns.Add("PropertyName");
                    dtProductImageTranslation.Columns.Add("PropertyValue");
                    dtProductImageTranslation.Columns.Add("ParentUID");
                    dtProductImageTranslation.Columns.Add("Action");

                    foreach (ProductImage productImage in product.ProductImages)
                    {
                        // This GUID links the image's translation rows to it.
                        string UIDProductImage = Guid.NewGuid().ToString();

                        // An image update becomes an insert, since the product is new.
                        if (productImage.Action == ActionOptions.update)
                            productImage.Action = ActionOptions.insert;

                        // ShowInProductDetails becomes true when null, unlike most flags in this
                        // method, which become false. The LargeImageName string goes through the
                        // same helper used for the other optional text columns.
                        dtProductImage.Rows.Add(new object[] {
                            null,
                            null,
                            productImage.ImageName,
                            Utils.EmptyString2DBNull(productImage.LargeImageName),
                            productImage.Position,
                            productImage.LogoPositionID,
                            productImage.ProductColorID,
                            (productImage.ShowInProductDetails ?? true),
                            UIDProductImage,
                            productImage.Action.ToString().ToLower()
                        });

                        if (productImage.Translations != null)
                        {
                            foreach (Translation productImageTranslation in productImage.Translations)
                            {
                                // ObjectType is "ProductImages". The action comes from the image
                                // after its rewrite, not from the translation.
                                dtProductImageTranslation.Rows.Add(new object[] {
                                    null,
                                    productImageTranslation.LanguageID,
                                    productImageTranslation.LanguageCode,
                                    null,
                                    "ProductImages",
                                    productImageTranslation.PropertyName,
                                    Utils.EmptyString2DBNull(productImageTranslation.PropertyValue),
                                    UIDProductImage,
                                    productImage.Action.ToString().ToLower()
                                });
                            }
                        }
                    }

                    // Both image tables are added only inside this branch, so their parameters are
                    // missing from the call when ProductImages is null.
                    SqlParameter pr8 = cmd.Parameters.AddWithValue("ProductImagesTableParameter", dtProductImage);
                    SqlParameter pr9 = cmd.Parameters.AddWithValue("ProductImagesTranslationsTableParameter", dtProductImageTranslation);

                    pr8.SqlDbType = SqlDbType.Structured;
                    pr9.SqlDbType = SqlDbType.Structured;
                }

                // Sizes are a flat list with no child rows, so no UID is needed. ProductID stays
                // empty, and only ProductSizeID, MOQ and the action are taken from each item.
                if (product.ProductSizes != null)
                {
                    DataTable dtProductSizes = new DataTable("ProductSizes");

                    dtProductSizes.Columns.Add("ProductID");
                    dtProductSizes.Columns.Add("ProductSizeID");
                    dtProductSizes.Columns.Add("MOQ");
                    dtProductSizes.Columns.Add("Action");

                    foreach (Product_ProductSize productSize in product.ProductSizes)
                    {
                        // A size update becomes an insert.
                        if (productSize.Action == ActionOptions.update)
                            productSize.Action = ActionOptions.insert;

                        dtProductSizes.Rows.Add(new object[] {
                            null,
                            productSize.ProductSizeID,
                            productSize.MOQ,
                            productSize.Action.ToString().ToLower()
                        });
                    }

                    SqlParameter pr = cmd.Parameters.AddWithValue("ProductSizesTableParameter", dtProductSizes);

                    pr.SqlDbType = SqlDbType.Structured;
                }

                // Colors use the same flat shape as sizes: an empty ProductID, the color ID, MOQ
                // and the action.
                if (product.ProductColors != null)
                {
                    DataTable dtProductColors = new DataTable("ProductColors");

                    dtProductColors.Columns.Add("ProductID");
                    dtProductColors.Columns.Add("ProductColorID");
                    dtProductColors.Columns.Add("MOQ");
                    dtProductColors.Columns.Add("Action");

                    foreach (Product_ProductColor productColor in product.ProductColors)
                    {
                        // A color update becomes an insert.
                        if (productColor.Action == ActionOptions.update)
                            productColor.Action = ActionOptions.insert;

                        dtProductColors.Rows.Add(new object[] {
                            null,
                            productColor.ProductColorID,
                            productColor.MOQ,
                            productColor.Action.ToString().ToLower()
                        });
                    }

                    SqlParameter pr = cmd.Parameters.AddWithValue("ProductColorsTableParameter", dtProductColors);

                    pr.SqlDbType = SqlDbType.Structured;
                }

                // Properties have options nested under them. The option table has no UID or
                // ParentUID column, so each option row carries only its own ProductOptionID, MOQ,
                // default flag and action.
                if (product.ProductProperties != null)
                {
                    DataTable dtProductProperty = new DataTable("ProductProperties");

                    dtProductProperty.Columns.Add("ProductID");
                    dtProductProperty.Columns.Add("ProductPropertyID");
                    dtProductProperty.Columns.Add("Action");

                    DataTable dtProductOption = new DataTable("ProductOptions");

                    dtProductOption.Columns.Add("ProductID");
                    dtProductOption.Columns.Add("ProductOptionID");
                    dtProductOption.Columns.Add("MOQ");
                    dtProductOption.Columns.Add("isDefault");
                    dtProductOption.Columns.Add("Action");

                    foreach (Product_ProductProperty productProperty in product.ProductProperties)
                    {
                        // A property update becomes an insert. This runs before the option loop
                        // reads the property's action.
                        if (productProperty.Action == ActionOptions.update)
                            productProperty.Action = ActionOptions.insert;

                        dtProductProperty.Rows.Add(new object[] {
                            null,
                            productProperty.ProductPropertyID,
                            productProperty.Action.ToString().ToLower()
                        });

                        if (productProperty.ProductOptions != null)
                        {
                            foreach (Product_ProductOption productOption in productProperty.ProductOptions)
                            {
                                if (productOption.Action == ActionOptions.update)
                                    productOption.Action = ActionOptions.insert;

                                // Options under a property whose action is not insert become
                                // delete. A property update has already been rewritten to insert
                                // above, so its options keep their own actions.
                                if (productProperty.Action != ActionOptions.insert)
                                    productOption.Action = ActionOptions.delete;

                                // isDefault becomes false when null.
                                dtProductOption.Rows.Add(new object[] {
                                    null,
                                    productOption.ProductOptionID,
                                    productOption.MOQ,
                                    (productOption.isDefault ?? false),
                                    productOption.Action.ToString().ToLower()
                                });
                            }
                        }
                    }

                    SqlParameter pr1 = cmd.Parameters.AddWithValue("ProductPropertiesTableParameter", dtProductProperty);
                    SqlParameter pr2 = cmd.Parameters.AddWithValue("ProductOptionsTableParameter", dtProductOption);
                    
                    pr1.SqlDbType = SqlDbType.Structured;
                    pr2.SqlDbType = SqlDbType.Structured;
                }

                // Customer links. Unlike most tables here, CustomerID is the first column and
                // ProductID the second, and the row values follow that order.
                if (product.ProductCustomers != null)
                {
                    DataTable dtProductCustomers = new DataTable("ProductCustomers");

                    dtProductCustomers.Columns.Add("CustomerID");
                    dtProductCustomers.Columns.Add("ProductID");
                    dtProductCustomers.Columns.Add("isApproved");
                    dtProductCustomers.Columns.Add("IsOriginalProductPublished");
                    dtProductCustomers.Columns.Add("Action");

                    foreach (Customer_Product productCustomer in product.ProductCustomers)
                    {
                        // A customer link update becomes an insert.
                        if (productCustomer.Action == ActionOptions.update)
                            productCustomer.Action = ActionOptions.insert;

                        // isApproved and isOriginalProductPublished become false when null. The
                        // property isOriginalProductPublished feeds the column named
                        // IsOriginalProductPublished.
                        dtProductCustomers.Rows.Add(new object[] {
                            productCustomer.CustomerID,
                            null,
                            (productCustomer.isApproved != null ? productCustomer.isApproved : false),
                            (productCustomer.isOriginalProductPublished != null ? productCustomer.isOriginalProductPublished : false),
                            productCustomer.Action.ToString().ToLower()
                        });
                    }

                    SqlParameter pr = cmd.Parameters.AddWithValue("ProductCustomersTableParameter", dtProductCustomers);

                    pr.SqlDbType = SqlDbType.Structured;
                }

                // Each category row carries the item's CategoryID and CustomerID, and ProductID
                // stays empty.
                if (product.ProductCategories != null)
                {
                    DataTable dtProductCategories = new DataTable("ProductCategories");

                    dtProductCategories.Columns.Add("ProductID");
                    dtProductCategories.Columns.Add("CategoryID");
                    dtProductCategories.Columns.Add("CustomerID");
                    dtProductCategories.Columns.Add("Action");

                    foreach (Product_Category productCategory in product.ProductCategories)
                    {
                        // A category update becomes an insert.
                        if (productCategory.Action == ActionOptions.update)
                            productCategory.Action = ActionOptions.insert;

                        dtProductCategories.Rows.Add(new object[] {
                            null,
                            productCategory.CategoryID,
                            productCategory.CustomerID,
                            productCategory.Action.ToString().ToLower()
                        });
                    }

                    SqlParameter pr = cmd.Parameters.AddWithValue("ProductCategoriesTableParameter", dtProductCategories);

                    pr.SqlDbType = SqlDbType.Structured;
                }

                // Payment types and their terms are sent as two tables, both only when
                // ProductPaymentTypes is non-null.
                if (product.ProductPaymentTypes != null)
                {
                    DataTable dtProductPaymentType = new DataTable("ProductPaymentTypes");
                    
                    dtProductPaymentType.Columns.Add("ProductID");
                    dtProductPaymentType.Columns.Add("PaymentTypeID");
                    dtProductPaymentType.Columns.Add("Action");

                    DataTable dtProductPaymentTerm = new DataTable("ProductPaymentTerms");

                    dtProductPaymentTerm.Columns.Add("ProductID");
                    dtProductPaymentTerm.Columns.Add("PaymentTypeID");
                    dtProductPaymentTerm.Columns.Add("PaymentTermID");
                    dtProductPaymentTerm.Columns.Add("Action");

                    foreach (Product_PaymentType productPaymentType in product.ProductPaymentTypes)
                    {
                        // A payment type update becomes an insert before its terms are examined.
                        if (productPaymentType.Action == ActionOptions.update)
                            productPaymentType.Action = ActionOptions.insert;

                        dtProductPaymentType.Rows.Add(new object[] {
                            null,
                            productPaymentType.PaymentTypeID,
                            productPaymentType.Action.ToString().ToLower()
                        });

                        if (productPaymentType.PaymentTerms != null) 
                        {
                            foreach (Product_PaymentTerm productPaymentTerm in productPaymentType.PaymentTerms) 
                            {
                                // Terms under a payment type whose action is not insert become
                                // delete.
                                if (productPaymentType.Action != ActionOptions.insert)
                                    productPaymentTerm.Action = ActionOptions.delete;

                                // PaymentTypeID is copied from the parent type onto each term row.
                                // That shared ID is what ties a term to its payment type in the
                                // separate table, since this table has no UID column.
                                dtProductPaymentTerm.Rows.Add(new object[] {
                                    null,
                                    productPaymentType.PaymentTypeID,
                                    productPaymentTerm.PaymentTermID,
                                    productPaymentTerm.Action.ToString().ToLower()
                                });
                            }
                        }
                    }

                    SqlParameter pr1 = cmd.Parameters.AddWithValue("ProductPaymentTypesTableParameter", dtProductPaymentType);
                    SqlParameter pr2 = cmd.Parameters.AddWithValue("ProductPaymentTermsTableParameter", dtProductPaymentTerm);

                    pr1.SqlDbType = SqlDbType.Structured;
                    pr2.SqlDbType = SqlDbType.Structured;
                }

                // Language rows carry only the LanguageID and the action, with ProductID left
                // empty.
                if (product.ProductLanguages != null)
                {
                    DataTable dtProductLanguages = new DataTable("ProductLanguages");

                    dtProductLanguages.Columns.Add("ProductID");
                    dtProductLanguages.Columns.Add("LanguageID");
                    dtProductLanguages.Columns.Add("Action");

                    foreach (Product_Language productLanguage in product.ProductLanguages)
                    {
                        // Each language's action is sent as it stands.
                        dtProductLanguages.Rows.Add(new object[] {
                            null,
                            productLanguage.LanguageID,
                            productLanguage.Action.ToString().ToLower()
                        });
                    }

                    SqlParameter pr = cmd.Parameters.AddWithValue("ProductLanguagesTableParameter", dtProductLanguages);

                    pr.SqlDbType = SqlDbType.Structured;
                }

                // Certificates and their translations, linked through a per-certificate UID.
                if (product.ProductCertificates != null)
                {
                    DataTable dtProductCertificate = new DataTable("ProductCertificates");

                    dtProductCertificate.Columns.Add("ProductCertificateID");
                    dtProductCertificate.Columns.Add("ProductID");
                    dtProductCertificate.Columns.Add("FileName");
                    dtProductCertificate.Columns.Add("UID");
                    dtProductCertificate.Columns.Add("Action");

                    DataTable dtProductCertificateTranslation = new DataTable("ProductCertificatesTranslations");

                    dtProductCertificateTranslation.Columns.Add("TranslationID");
                    dtProductCertificateTranslation.Columns.Add("LanguageID");
                    dtProductCertificateTranslation.Columns.Add("LanguageCode");
                    dtProductCertificateTranslation.Columns.Add("ObjectID");
                    dtProductCertificateTranslation.Columns.Add("ObjectType");
                    dtProductCertificateTranslation.Columns.Add("PropertyName");
                    dtProductCertificateTranslation.Columns.Add("PropertyValue");
                    dtProductCertificateTranslation.Columns.Add("ParentUID");
                    dtProductCertificateTranslation.Columns.Add("Action");

                    foreach (ProductCertificate productCertificate in product.ProductCertificates)
                    {
                        // This GUID links the certificate's translations to it.
                        string UIDProductCertificate = Guid.NewGuid().ToString();

                        // A certificate update becomes an insert.
                        if (productCertificate.Action == ActionOptions.update)
                            productCertificate.Action = ActionOptions.insert;

                        // Only FileName comes from the item. Both ID columns are empty, then the
                        // UID and the action follow.
                        dtProductCertificate.Rows.Add(new object[] {
                            null,
                            null,
                            productCertificate.FileName,
                            UIDProductCertificate,
                            productCertificate.Action.ToString().ToLower()
                        });

                        if (productCertificate.Translations != null) 
                        {
                            foreach (Translation productCertificateTranslation in productCertificate.Translations) 
                            {
                                // ObjectType is "ProductCertificates", ParentUID is the
                                // certificate's UID, and the action is the certificate's.
                                dtProductCertificateTranslation.Rows.Add(new object[] {
                                    null,
                                    productCertificateTranslation.LanguageID,
                                    productCertificateTranslation.LanguageCode,
                                    null,
                                    "ProductCertificates",
                                    productCertificateTranslation.PropertyName,
                                    Utils.EmptyString2DBNull(productCertificateTranslation.PropertyValue),
                                    UIDProductCertificate,
                                    productCertificate.Action.ToString().ToLower()
                                });
                            }
                        }
                    }

                    SqlParameter pr1 = cmd.Parameters.AddWithValue("ProductCertificatesTableParameter", dtProductCertificate);
                    SqlParameter pr2 = cmd.Parameters.AddWithValue("ProductCertificatesTranslationsTableParameter", dtProductCertificateTranslation);

                    pr1.SqlDbType = SqlDbType.Structured;
                    pr2.SqlDbType = SqlDbType.Structured;
                }

                // Additional costs and their options. As with properties, the option table has no
                // UID or ParentUID column.
                if (product.ProductAdditionalCosts != null)
                {
                    DataTable dtProductAdditionalCost = new DataTable("ProductAdditionalCosts");

                    dtProductAdditionalCost.Columns.Add("ProductID");
                    dtProductAdditionalCost.Columns.Add("ProductAdditionalCostID");
                    dtProductAdditionalCost.Columns.Add("Price");
                    dtProductAdditionalCost.Columns.Add("CurrencyID");
                    dtProductAdditionalCost.Columns.Add("ProductAdditionalCostTypeID");
                    dtProductAdditionalCost.Columns.Add("isOptional");
                    dtProductAdditionalCost.Columns.Add("Action");

                    DataTable dtProductAdditionalCostOption = new DataTable("ProductAdditionalCostOptions");

                    dtProductAdditionalCostOption.Columns.Add("ProductID");
                    dtProductAdditionalCostOption.Columns.Add("ProductAdditionalCostOptionID");
                    dtProductAdditionalCostOption.Columns.Add("Price");
                    dtProductAdditionalCostOption.Columns.Add("Action");

                    foreach (Product_ProductAdditionalCost productAdditionalCost in product.ProductAdditionalCosts)
                    {
                        // An additional cost update becomes an insert before its options test the
                        // parent's action.
                        if (productAdditionalCost.Action == ActionOptions.update)
                            productAdditionalCost.Action = ActionOptions.insert;

                        // The column named isOptional is filled from isOptionalForBuyer. Price,
                        // currency and cost type come straight from the item.
                        dtProductAdditionalCost.Rows.Add(new object[] {
                            null,
                            productAdditionalCost.ProductAdditionalCostID,
                            productAdditionalCost.Price,
                            productAdditionalCost.CurrencyID,
                            productAdditionalCost.ProductAdditionalCostTypeID,
                            productAdditionalCost.isOptionalForBuyer,
                            productAdditionalCost.Action.ToString().ToLower()
                        });

                        if (productAdditionalCost.ProductAdditionalCostOptions != null) 
                        {
                            foreach (Product_ProductAdditionalCostOption productAdditionalCostOption in productAdditionalCost.ProductAdditionalCostOptions) 
                            {
                                // An option update becomes an insert.
                                if (productAdditionalCostOption.Action == ActionOptions.update)
                                    productAdditionalCostOption.Action = ActionOptions.insert;

                                // Options under an additional cost that is not an insert become
                                // delete, the same rule as the other nested children.
                                if (productAdditionalCost.Action != ActionOptions.insert)
                                    productAdditionalCostOption.Action = ActionOptions.delete;

                                dtProductAdditionalCostOption.Rows.Add(new object[] {
                                    null,
                                    productAdditionalCostOption.ProductAdditionalCostOptionID,
                                    productAdditionalCostOption.Price,
                                    productAdditionalCostOption.Action.ToString().ToLower()
                                });
                            }
                        }
                    }

                    SqlParameter pr1 = cmd.Parameters.AddWithValue("ProductAdditionalCostsTableParameter", dtProductAdditionalCost);
                    SqlParameter pr2 = cmd.Parameters.AddWithValue("ProductAdditionalCostOptionsTableParameter", dtProductAdditionalCostOption);

                    pr1.SqlDbType = SqlDbType.Structured;
                    pr2.SqlDbType = SqlDbType.Structured;
                }

                // Governmental costs use the same column layout as additional costs, including a
                // column named ProductAdditionalCostTypeID, but have no option table.
                if (product.ProductGovernmentalCosts != null)
                {
                    DataTable dtProductGovernmentalCost = new DataTable("ProductGovernmentalCosts");

                    dtProductGovernmentalCost.Columns.Add("ProductID");
                    dtProductGovernmentalCost.Columns.Add("ProductGovernmentalCostID");
                    dtProductGovernmentalCost.Columns.Add("Price");
                    dtProductGovernmentalCost.Columns.Add("CurrencyID");
                    dtProductGovernmentalCost.Columns.Add("ProductAdditionalCostTypeID");
                    dtProductGovernmentalCost.Columns.Add("isOptional");
                    dtProductGovernmentalCost.Columns.Add("Action");

                    foreach (Product_ProductGovernmentalCost productGovernmentalCost in product.ProductGovernmentalCosts)
                    {
                        // A governmental cost update becomes an insert.
                        if (productGovernmentalCost.Action == ActionOptions.update)
                            productGovernmentalCost.Action = ActionOptions.insert;

                        dtProductGovernmentalCost.Rows.Add(new object[] {
                            null,
                            productGovernmentalCost.ProductGovernmentalCostID,
                            productGovernmentalCost.Price,
                            productGovernmentalCost.CurrencyID,
                            productGovernmentalCost.ProductAdditionalCostTypeID,
                            productGovernmentalCost.isOptionalForBuyer,
                            productGovernmentalCost.Action.ToString().ToLower()
                        });
                    }

                    SqlParameter pr = cmd.Parameters.AddWithValue("ProductGovernmentalCostsTableParameter", dtProductGovernmentalCost);

                    pr.SqlDbType = SqlDbType.Structured;
                }

                // Logo positions carry a height and width per position. Each item's action is sent
                // as it stands.
                if (product.ProductLogoPositions != null)
                {
                    DataTable dtProductLogoPositions = new DataTable("ProductLogoPositions");

                    dtProductLogoPositions.Columns.Add("ProductID");
                    dtProductLogoPositions.Columns.Add("LogoPositionID");
                    dtProductLogoPositions.Columns.Add("LogoHeight");
                    dtProductLogoPositions.Columns.Add("LogoWidth");
                    dtProductLogoPositions.Columns.Add("Action");

                    foreach (Product_LogoPosition productLogoPosition in product.ProductLogoPositions)
                    {
                        dtProductLogoPositions.Rows.Add(new object[] {
                            null,
                            productLogoPosition.LogoPositionID,
                            productLogoPosition.LogoHeight,
                            productLogoPosition.LogoWidth,
                            productLogoPosition.Action.ToString().ToLower()
                        });
                    }

                    SqlParameter pr = cmd.Parameters.AddWithValue("ProductLogoPositionsTableParameter", dtProductLogoPositions);

                    pr.SqlDbType = SqlDbType.Structured;
                }

                // Logo max areas carry only the area ID and the action.
                if (product.ProductLogoMaxAreas != null)
                {
                    DataTable dtProductLogoMaxAreas = new DataTable("ProductLogoMaxAreas");

                    dtProductLogoMaxAreas.Columns.Add("ProductID");
                    dtProductLogoMaxAreas.Columns.Add("LogoMaxAreaID");
                    dtProductLogoMaxAreas.Columns.Add("Action");

                    foreach (Product_LogoMaxArea productLogoMaxArea in product.ProductLogoMaxAreas)
                    {
                        dtProductLogoMaxAreas.Rows.Add(new object[] {
                            null,
                            productLogoMaxArea.LogoMaxAreaID,
                            productLogoMaxArea.Action.ToString().ToLower()
                        });
                    }

                    SqlParameter pr = cmd.Parameters.AddWithValue("ProductLogoMaxAreasTableParameter", dtProductLogoMaxAreas);

                    pr.SqlDbType = SqlDbType.Structured;
                }

                // Related products form a single-column table of IDs with no action column. Each
                // value is the ProductID of the related product, not of the product being created.
                if (product.ProductRelatedProducts != null)
                {
                    DataTable dtRelatedProducts = new DataTable("RelatedProducts");

                    dtRelatedProducts.Columns.Add("RelatedProductID");

                    foreach (Product_RelatedProduct relatedProduct in product.ProductRelatedProducts)
                    {
                        dtRelatedProducts.Rows.Add(new object[] {
                            relatedProduct.ProductID
                        });
                    }

                    SqlParameter pr = cmd.Parameters.AddWithValue("RelatedProductsTableParameter", dtRelatedProducts);

                    pr.SqlDbType = SqlDbType.Structured;
                }

                // Future stock entries and their translations, linked through a per-entry UID.
                if (product.ProductFutureStock != null)
                {
                    DataTable dtProductFutureStock = new DataTable("FutureStock");

                    dtProductFutureStock.Columns.Add("FutureStockID");
                    dtProductFutureStock.Columns.Add("ProductID");
                    dtProductFutureStock.Columns.Add("Value");
                    dtProductFutureStock.Columns.Add("Date");
                    dtProductFutureStock.Columns.Add("UID");
                    dtProductFutureStock.Columns.Add("Action");

                    DataTable dtProductFutureStockTranslation = new DataTable("FutureStockTranslations");

                    dtProductFutureStockTranslation.Columns.Add("TranslationID");
                    dtProductFutureStockTranslation.Columns.Add("LanguageID");
                    dtProductFutureStockTranslation.Columns.Add("LanguageCode");
                    dtProductFutureStockTranslation.Columns.Add("ObjectID");
                    dtProductFutureStockTranslation.Columns.Add("ObjectType");
                    dtProductFutureStockTranslation.Columns.Add("PropertyName");
                    dtProductFutureStockTranslation.Columns.Add("PropertyValue");
                    dtProductFutureStockTranslation.Columns.Add("ParentUID");
                    dtProductFutureStockTranslation.Columns.Add("Action");

                    foreach (Product_FutureStock productFutureStock in product.ProductFutureStock)
                    {
                        // This GUID links the entry's translations to it.
                        string UIDProductFutureStock = Guid.NewGuid().ToString();

                        // A future stock update becomes an insert.
                        if (productFutureStock.Action == ActionOptions.update)
                            productFutureStock.Action = ActionOptions.insert; 

                        // Value and Date come from the item. Both ID columns stay empty.
                        dtProductFutureStock.Rows.Add(new object[] {
                            null,
                            null,
                            productFutureStock.Value,
                            productFutureStock.Date,
                            UIDProductFutureStock,
                            productFutureStock.Action.ToString().ToLower()
                        });

                        if (productFutureStock.Translations != null) 
                        {
                            foreach (Translation productFutureStockTranslation in productFutureStock.Translations) 
                            {
                                // ObjectType here is "ProductFutureStocks", while the DataTable
                                // itself is named "FutureStock". ParentUID is the entry's UID.
                                dtProductFutureStockTranslation.Rows.Add(new object[] {
                                    null,
                                    productFutureStockTranslation.LanguageID,
                                    productFutureStockTranslation.LanguageCode,
                                    null,
                                    "ProductFutureStocks",
                                    productFutureStockTranslation.PropertyName,
                                    Utils.EmptyString2DBNull(productFutureStockTranslation.PropertyValue),
                                    UIDProductFutureStock,
                                    productFutureStock.Action.ToString().ToLower()
                                });
                            }
                        }
                    }

                    SqlParameter pr1 = cmd.Parameters.AddWithValue("FutureStockTableParameter", dtProductFutureStock);
                    SqlParameter pr2 = cmd.Parameters.AddWithValue("FutureStockTranslationsTableParameter", dtProductFutureStockTranslation);

                    pr1.SqlDbType = SqlDbType.Structured;
                    pr2.SqlDbType = SqlDbType.Structured;
                }

                // Downloads and their translations, linked through a per-download UID.
                if (product.ProductDownloads != null)
                {
                    DataTable dtProductDownloads = new DataTable("ProductDownloads");

                    dtProductDownloads.Columns.Add("ProductDownloadID");
                    dtProductDownloads.Columns.Add("ProductID");
                    dtProductDownloads.Columns.Add("URL");
                    dtProductDownloads.Columns.Add("UID");
                    dtProductDownloads.Columns.Add("Action");

                    DataTable dtProductDownloadTranslation = new DataTable("ProductDownloadsTranslations");

                    dtProductDownloadTranslation.Columns.Add("TranslationID");
                    dtProductDownloadTranslation.Columns.Add("LanguageID");
                    dtProductDownloadTranslation.Columns.Add("LanguageCode");
                    dtProductDownloadTranslation.Columns.Add("ObjectID");
                    dtProductDownloadTranslation.Columns.Add("ObjectType");
                    dtProductDownloadTranslation.Columns.Add("PropertyName");
                    dtProductDownloadTranslation.Columns.Add("PropertyValue");
                    dtProductDownloadTranslation.Columns.Add("ParentUID");
                    dtProductDownloadTranslation.Columns.Add("Action");

                    foreach (ProductDownload productDownload in product.ProductDownloads) 
                    {
                        // This GUID links the download's translations to it.
                        string UIDProductDownload = Guid.NewGuid().ToString();

                        // A download update becomes an insert.
                        if (productDownload.Action == ActionOptions.update)
                            productDownload.Action = ActionOptions.insert;
                        
                        // Only URL comes from the item, together with the generated UID and the
                        // rewritten action.
                        dtProductDownloads.Rows.Add(new object[] {
                            null,
                            null,
                            productDownload.URL,
                            UIDProductDownload,
                            productDownload.Action.ToString().ToLower()
                        });

                        if (productDownload.Translations != null)
                        {
                            foreach (Translation productDownloadTranslation in productDownload.Translations)
                            {
                                // ObjectType is "ProductDownloads", and the action is the
                                // download's.
                                dtProductDownloadTranslation.Rows.Add(new object[] {
                                    null,
                                    productDownloadTranslation.LanguageID,
                                    productDownloadTranslation.LanguageCode,
                                    null,
                                    "ProductDownloads",
                                    productDownloadTranslation.PropertyName,
                                    Utils.EmptyString2DBNull(productDownloadTranslation.PropertyValue),
                                    UIDProductDownload,
                                    productDownload.Action.ToString().ToLower()
                                });
                            }
                        }
                    }

                    SqlParameter pr1 = cmd.Parameters.AddWithValue("ProductDownloadsTableParameter", dtProductDownloads);
                    SqlParameter pr2 = cmd.Parameters.AddWithValue("ProductDownloadsTranslationsTableParameter", dtProductDownloadTranslation);

                    pr1.SqlDbType = SqlDbType.Structured;
                    pr2.SqlDbType = SqlDbType.Structured;                    
                }

                // Translations of the product itself. ObjectType is "Products" and ParentUID is
                // empty, because the product row has no UID. Every row is sent with the literal
                // "insert", whatever state the translation object holds.
                if(product.Translations != null)
                {
                    DataTable dtProductTranslations = new DataTable("Translations");

                    dtProductTranslations.Columns.Add("TranslationID");
                    dtProductTranslations.Columns.Add("LanguageID");
                    dtProductTranslations.Columns.Add("LanguageCode");
                    dtProductTranslations.Columns.Add("ObjectID");
                    dtProductTranslations.Columns.Add("ObjectType");
                    dtProductTranslations.Columns.Add("PropertyName");
                    dtProductTranslations.Columns.Add("PropertyValue");
                    dtProductTranslations.Columns.Add("ParentUID");
                    dtProductTranslations.Columns.Add("Action");

                    foreach (Translation productTranslation in product.Translations)
                    {
                        dtProductTranslations.Rows.Add(new object[] {
                            null,
                            productTranslation.LanguageID,
                            productTranslation.LanguageCode,
                            null,
                            "Products",
                            productTranslation.PropertyName,
                            Utils.EmptyString2DBNull(productTranslation.PropertyValue),
                            null,
                            "insert"
                        });
                    }

                    SqlParameter pr = cmd.Parameters.AddWithValue("TranslationsTableParameter", dtProductTranslations);

                    pr.SqlDbType = SqlDbType.Structured;
                }                

                // Declared as an output Int parameter. The procedure writes the new product's ID
                // here, and it is read back after execution.
                var param1 = cmd.Parameters.Add(new SqlParameter("ProductID", SqlDbType.Int));
                param1.Direction = ParameterDirection.Output;

                // The brand is passed as a plain scalar parameter, and SqlClient infers its type
                // from product.Brand.
                cmd.Parameters.Add(new SqlParameter("BrandId", product.Brand));

                // The whole insert runs in this one call. ExecuteNonQuery discards any result
                // sets, so only the output parameter is read afterwards.
                cmd.ExecuteNonQuery();

                // DBNull in the output becomes null. Otherwise the boxed value is unboxed as an
                // int; for example, 4711 gives 4711.
                result = (Convert.IsDBNull(param1.Value) ? (int?)null : (int?)param1.Value);



                // copy images
                var supplierProductImagesPath = ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "ProductImages\\";
                // The product folder is the images root plus SupplierID and ProductIdManual, each
                // followed by a backslash. For example, with a root of D:\files\ProductImages\,
                // supplier 12 and manual ID AB-1, the folder is D:\files\ProductImages\12\AB-1\.
                // The root is the configuration value with ProductImages\ appended as plain text,
                // so the setting needs its own trailing separator. All file work happens after the
                // procedure has run. An exception from here on reaches the caller even though the
                // database call has already completed.
                var productImagesPath = supplierProductImagesPath + product.SupplierID + "\\" + product.ProductIdManual + "\\";

                // This check throws instead of skipping when SupplierID or ProductIdManual would
                // place the folder outside the root. For example, a manual ID of ..\..\x resolves
                // above ProductImages and causes the throw.
                if (!IsInsideFolder(supplierProductImagesPath, productImagesPath))
                {
                    throw new UnauthorizedAccessException("The product images folder lies outside the product images root folder.");
                }

                // CreateDirectory also creates any missing parent folders and does nothing when
                // the folder already exists. A second product for the same supplier therefore
                // reuses the existing supplier folder.
                Directory.CreateDirectory(productImagesPath);

                // Cloning applies only when both the source supplier and the source manual ID are
                // set. Otherwise the product's own image names are copied from the root.
                if (product.ClonedFromSupplierID != null && product.ClonedFromProductIdManual != null)
                {
                    // The source folder is built the same way as the product folder, from the
                    // clone source's supplier and manual ID.
                    var clonedFromProductImagesPath = supplierProductImagesPath + product.ClonedFromSupplierID + "\\" + product.ClonedFromProductIdManual + "\\";

                    // Like the target folder, a source folder that resolves outside the root
                    // throws rather than being skipped.
                    if (!IsInsideFolder(supplierProductImagesPath, clonedFromProductImagesPath))
                    {
                        throw new UnauthorizedAccessException("The cloned product images folder lies outside the product images root folder.");
                    }

                    // GetFiles lists only the files directly in the source folder, not those in
                    // subfolders, and it throws if the folder does not exist.
                    String[] files = Directory.GetFiles(clonedFromProductImagesPath);

                    for (int i=0; i < files.Length; i++)
                    {
                        // Each file keeps its name and overwrites any file with the same name
                        // already in the new product folder.
                        System.IO.File.Copy(files[i], productImagesPath + Path.GetFileName(files[i]), true);
                    }
                }
                else
                {
                    // Here the checks are part of the condition, so a main image that is missing,
                    // or whose name resolves outside either folder, is skipped without throwing.
                    // The source is checked against the root and the destination against the
                    // product folder. For example, an ImageName of ..\a.jpg fails these checks and
                    // nothing is copied.
                    if (File.Exists(supplierProductImagesPath + product.ImageName)
                        && IsInsideFolder(supplierProductImagesPath, supplierProductImagesPath + product.ImageName)
                        && IsInsideFolder(productImagesPath, productImagesPath + product.ImageName))
                    {
                        // The copy overwrites a file with the same name already in the product
                        // folder.
                        File.Copy(supplierProductImagesPath + product.ImageName, productImagesPath + product.ImageName, true);
                    }

                    // Each listed image gets the same existence and containment checks as the main
                    // image and is copied with overwrite.
                    if (product.ProductImages != null)
                    {
                        foreach (ProductImage productImage in product.ProductImages)
                        {
                            if (File.Exists(supplierProductImagesPath + productImage.ImageName)
                                && IsInsideFolder(supplierProductImagesPath, supplierProductImagesPath + productImage.ImageName)
                                && IsInsideFolder(productImagesPath, productImagesPath + productImage.ImageName))
                            {
                                File.Copy(supplierProductImagesPath + productImage.ImageName, productImagesPath + productImage.ImageName, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on every exception raised after the connection opened,
                // including file-copy failures.
                CloseConnection(cnn);
            }

            // Reached only when the database call and all the copying succeeded.
            return result;
        }

        /// <summary>
        /// Reports whether path, once fully resolved, is folder itself or lies anywhere below it.
        /// Both inputs go through Path.GetFullPath, so relative segments such as .. are resolved
        /// before the comparison, and neither path needs to exist.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            // Both separator kinds are trimmed, so C:\a\ and C:\a/ compare the same.
            var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Adding one separator after trimming makes the prefix end at a folder boundary. For
            // example, the prefix C:\img\ProductImages\ is not found at the start of
            // C:\img\ProductImages2\x\, so that path does not count as inside.
            var folderPath = Path.GetFullPath(folder).TrimEnd(separators) + Path.DirectorySeparatorChar;
            // The candidate path gets the same treatment. A path equal to the folder itself, such
            // as C:\img\ProductImages, becomes C:\img\ProductImages\ and counts as inside.
            var fullPath = Path.GetFullPath(path).TrimEnd(separators) + Path.DirectorySeparatorChar;

            // The comparison is ordinal and ignores case, so C:\IMG\ and c:\img\ are treated as
            // the same folder. It is a pure string test and does not touch the file system.
            return fullPath.StartsWith(folderPath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
