/*
 * Saves one edited product and its child collections through a single call to the UpdateProduct
 * stored procedure, then brings the product's image folder on disk and a warehouse queue in line
 * with the saved data. updateProduct turns the product graph into one DataTable per child table
 * and sends each as a table-valued parameter. Rows with UID columns are paired with their children
 * through fresh GUID strings in ParentUID. A parent marked Delete pushes Delete onto its children.
 * IsImageFolderName checks the old and new product codes before the procedure runs whenever an
 * update changes the code or supplier.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Models;
using CommonDLL;

namespace DataLayer
{
    public partial class Products : BaseClass
    {
        /// <summary>
        /// Returns false only when product is null; every other path either returns true or throws.
        /// productID, not a field of product, fills every ProductID column and the Products
        /// translation ObjectID. OldSupplierID and OldProductIdManual are the values from before
        /// the edit and are compared with the new ones to decide on folder validation and folder
        /// moves. dt receives the procedure's first result table only for products that are not
        /// imported.
        /// </summary>
        public bool updateProduct(Product product, int productID, int OldSupplierID, string OldProductIdManual, out DataTable dt)
        {
            // The out parameter has to be set before the early return below. It keeps this null
            // unless the non-imported branch later gets at least one row back.
            dt = null;

            // Checked before any connection is opened, so a null product costs no database work
            // and is the only case that yields false.
            if (product == null)
                return false;

            // Becomes true only after the procedure call, the folder work and the warehouse queue
            // call have all finished. Any exception skips that assignment and reaches the caller
            // instead.
            bool OperationSucceeded = false;

            // OpenConnection and CloseConnection come from BaseClass. The finally block at the end
            // passes this connection back on every path, including the validation exception thrown
            // before execution.
            SqlConnection cn = OpenConnection();
            try
            {

                // CreateCommand ties the command to cn. With CommandType.StoredProcedure the
                // parameters added below bind to the procedure by name, so the order in which they
                // are added does not matter.
                SqlCommand cm = cn.CreateCommand();
                cm.CommandType = CommandType.StoredProcedure;
                cm.CommandText = @"[dbo].[UpdateProduct]";
                #region 1- Table Products

                // Holds exactly one row describing the product itself. Structured parameters built
                // from a DataTable are matched to the database table type by column position, not
                // by name, so these columns must stay in the same order as that type. Columns
                // added without a type are string columns, so every value is stored in its string
                // form and null values become DBNull.
                DataTable dtProducts = new DataTable("Product");
                dtProducts.Columns.Add("ProductID");
                dtProducts.Columns.Add("SupplierID");
                dtProducts.Columns.Add("ProductIdManual");
                dtProducts.Columns.Add("isImported");
                // Always filled with DBNull.Value in the row below; this method never passes a
                // value for it.
                dtProducts.Columns.Add("ClonedFromProductIdManual");
                dtProducts.Columns.Add("ParentProductID");
                dtProducts.Columns.Add("StockParentProductID");
                dtProducts.Columns.Add("UndersupplierID");
                dtProducts.Columns.Add("UndersupplierProductID");
                dtProducts.Columns.Add("VisibleOnEvraFen");
                dtProducts.Columns.Add("MinimumOrder");
                dtProducts.Columns.Add("MinimumProductionOrder");
                dtProducts.Columns.Add("DeliveryWeeksFrom");
                dtProducts.Columns.Add("DeliveryWeeksTo");
                dtProducts.Columns.Add("ImageName");
                dtProducts.Columns.Add("LinkToVideo");
                dtProducts.Columns.Add("PiecesPerUnit");
                dtProducts.Columns.Add("FixedUnits");
                dtProducts.Columns.Add("UnitWeight");
                dtProducts.Columns.Add("UnitHeight");
                dtProducts.Columns.Add("UnitWidth");
                dtProducts.Columns.Add("UnitDepth");
                dtProducts.Columns.Add("UnitDiameter");
                dtProducts.Columns.Add("UnitsPerCarton");
                dtProducts.Columns.Add("CartonWeight");
                dtProducts.Columns.Add("CartonHeight");
                dtProducts.Columns.Add("CartonWidth");
                dtProducts.Columns.Add("CartonDepth");
                dtProducts.Columns.Add("UnitsOnPallet");
                dtProducts.Columns.Add("CurrencyID");
                dtProducts.Columns.Add("PrintPricesCurrencyID");
                dtProducts.Columns.Add("VisibleDate");
                dtProducts.Columns.Add("DiscontinuedDate");
                dtProducts.Columns.Add("UpdateReminderDate");
                dtProducts.Columns.Add("AllowOrderSketch");
                dtProducts.Columns.Add("SketchPrice");
                dtProducts.Columns.Add("AllowOrderSampleWithoutLogo");
                dtProducts.Columns.Add("SampleWithoutLogoPrice");
                dtProducts.Columns.Add("SampleWithoutLogoDeliveryDays");
                dtProducts.Columns.Add("AllowOrderSampleWithLogo");
                dtProducts.Columns.Add("SampleWithLogoPrice");
                dtProducts.Columns.Add("SampleWithLogoDeliveryDays");
                dtProducts.Columns.Add("InspectionFee");
                dtProducts.Columns.Add("isInternalStockProduct");
                dtProducts.Columns.Add("StockBalance");
                dtProducts.Columns.Add("StockBalanceAlert");
                dtProducts.Columns.Add("OnStockFromDate");
                dtProducts.Columns.Add("NextShipmentDate");
                dtProducts.Columns.Add("NextShipmentStockBalance");
                dtProducts.Columns.Add("ProductNewEndDate");
                dtProducts.Columns.Add("ProductFeaturedEndDate");
                dtProducts.Columns.Add("ProductHotDealEndDate");
                dtProducts.Columns.Add("ProductDiscountEndDate");
                dtProducts.Columns.Add("ProductDiscountPercentage");
                dtProducts.Columns.Add("ChristmasGiftEndDate");
                dtProducts.Columns.Add("ExpressDeliveryEndDate");
                dtProducts.Columns.Add("NewsEndDate");
                dtProducts.Columns.Add("SpecialOffersEndDate");
                dtProducts.Columns.Add("isIndexedBySearchEngines");
                dtProducts.Columns.Add("ProductUnitID");
                dtProducts.Columns.Add("isExpressOrderEnabled");
                dtProducts.Columns.Add("isTransportationFree");
                dtProducts.Columns.Add("DisableTransportationCostCalculation");
                dtProducts.Columns.Add("isTransportationHandlingCostFree");
                dtProducts.Columns.Add("TransportationOriginCountryCode");
                dtProducts.Columns.Add("isVolumeItem");
                // Filled from product.LastUpdatedByUserID, not from a field named UserID.
                dtProducts.Columns.Add("UserID");
                dtProducts.Columns.Add("isDeleted");
                dtProducts.Columns.Add("IsUpdated");
                dtProducts.Columns.Add("DefaultLogoTypeID");
                dtProducts.Columns.Add("DefaultLogoPositionID");
                dtProducts.Columns.Add("DefaultLogoMaxAreaID");
                dtProducts.Columns.Add("isMarketingProduct");
                dtProducts.Columns.Add("HSCode");
                dtProducts.Columns.Add("WarehouseID");
                dtProducts.Columns.Add("ProductionProductID");
                dtProducts.Columns.Add("SupplierFamilyCode");
                dtProducts.Columns.Add("SupplierProductBrand");
                dtProducts.Columns.Add("SupplierIntraCode");
                dtProducts.Columns.Add("CountryOfOrigin");
                dtProducts.Columns.Add("DisablePriceDropNotification");
                dtProducts.Columns.Add("BarCode");
                dtProducts.Columns.Add("CreatedByCustomerID");
                // Like every Action column in this method, it receives the ActionOptions name in
                // lower case, for example ActionOptions.Update becomes "update".
                dtProducts.Columns.Add("Action");
                // Values are listed in the same order as the columns above; inserting or removing
                // one shifts every later column. Optional strings pass through
                // Utils.EmptyString2DBNull. Unset nullable flags get fixed defaults: FixedUnits,
                // isInternalStockProduct and the transport flags become false,
                // isExpressOrderEnabled becomes true, and a null ProductUnitID is sent as 1.
                dtProducts.Rows.Add(
                    productID
                    , product.SupplierID
                    , Utils.EmptyString2DBNull(product.ProductIdManual)
                    , product.isImported
                    , DBNull.Value
                    , product.ParentProductID
                    , product.StockParentProductID
                    , product.UndersupplierID
                    , Utils.EmptyString2DBNull(product.UndersupplierProductID)
                    , product.VisibleOnEvraFen
                    , product.MinimumOrder
                    , product.MinimumProductionOrder
                    , product.DeliveryWeeksFrom
                    , product.DeliveryWeeksTo
                    , product.ImageName
                    , Utils.EmptyString2DBNull(product.LinkToVideo)
                    , product.PiecesPerUnit
                    , (product.FixedUnits.HasValue) ? product.FixedUnits : false
                    , product.UnitWeight
                    , product.UnitHeight
                    , product.UnitWidth
                    , product.UnitDepth
                    , product.UnitDiameter
                    , product.UnitsPerCarton
                    , product.CartonWeight
                    , product.CartonHeight
                    , product.CartonWidth
                    , product.CartonDepth
                    , product.UnitsOnPallet
                    , product.CurrencyID
                    , product.PrintPricesCurrencyID
                    , product.VisibleDate
                    , product.DiscontinuedDate
                    , product.UpdateReminderDate
                    , product.AllowOrderSketch
                    , product.SketchPrice
                    , product.AllowOrderSampleWithoutLogo
                    , product.SampleWithoutLogoPrice
                    , product.SampleWithoutLogoDeliveryDays
                    , product.AllowOrderSampleWithLogo
                    , product.SampleWithLogoPrice
                    , product.SampleWithLogoDeliveryDays
                    , product.InspectionFee
                    , (product.isInternalStockProduct.HasValue) ? product.isInternalStockProduct : false
                    , product.StockBalance
                    , product.StockBalanceAlert
                    , product.OnStockFromDate
                    , product.NextShipmentDate
                    , product.NextShipmentStockBalance
                    , product.ProductNewEndDate
                    , product.ProductFeaturedEndDate
                    , product.ProductHotDealEndDate
                    , product.ProductDiscountEndDate
                    , product.ProductDiscountPercentage
                    , product.ChristmasGiftEndDate
                    , product.ExpressDeliveryEndDate
                    , product.NewsEndDate
                    , product.SpecialOffersEndDate
                    , product.isIndexedBySearchEngines
                    , product.ProductUnitID ?? 1
                    , (product.isExpressOrderEnabled.HasValue) ? product.isExpressOrderEnabled : true
                    , (product.isTransportationFree.HasValue) ? product.isTransportationFree : false
                    , (product.DisableTransportationCostCalculation.HasValue) ? product.DisableTransportationCostCalculation : false
                    , (product.isTransportationHandlingCostFree.HasValue) ? product.isTransportationHandlingCostFree : false
                    , Utils.EmptyString2DBNull(product.TransportationOriginCountryCode)
                    , (product.isVolumeItem.HasValue) ? product.isVolumeItem : false
                    , product.LastUpdatedByUserID
                    , product.isDeleted
                    , product.IsUpdated
                    , product.DefaultLogoTypeID
                    , product.DefaultLogoPositionID
                    , product.DefaultLogoMaxAreaID
                    , (product.isMarketingProduct.HasValue) ? product.isMarketingProduct : false
                    , Utils.EmptyString2DBNull(product.HSCode)
                    , product.WarehouseID
                    , product.ProductionProductID
                    , Utils.EmptyString2DBNull(product.SupplierFamilyCode)
                    , Utils.EmptyString2DBNull(product.SupplierProductBrand)
                    , Utils.EmptyString2DBNull(product.SupplierIntraCode)
                    , product.CountryOfOrigin
                    , (product.DisablePriceDropNotification.HasValue) ? product.DisablePriceDropNotification : false
                    , Utils.EmptyString2DBNull(product.BarCode)
                    , product.CreatedByCustomerID
                    , product.Action.ToString().ToLower()
                    );

                // Marking the parameter Structured makes SqlClient send the DataTable as a
                // table-valued parameter instead of a single scalar value.
                SqlParameter p1 = cm.Parameters.AddWithValue("ProductTableParameter", dtProducts);
                p1.SqlDbType = SqlDbType.Structured;

                #region 1.1- Table ProductPrices

                // All six price-related tables are built and attached only inside this block. When
                // ProductPrices is null, none of those six parameters is added, even though the
                // models could hold print prices or fees. An empty but non-null list sends six
                // tables with no rows.
                if (product.ProductPrices != null)
                {
                    // One row per price tier. The UID column holds a GUID made for that row, which
                    // the print price, profit, commission and fee rows repeat in their ParentUID
                    // column.
                    DataTable dtProductPricesTableParameter = new DataTable("ProductPrices");
                    dtProductPricesTableParameter.Columns.Add("ProductPriceID");
                    dtProductPricesTableParameter.Columns.Add("ProductID");
                    dtProductPricesTableParameter.Columns.Add("MinimumQuantity");
                    dtProductPricesTableParameter.Columns.Add("MaximumQuantity");
                    dtProductPricesTableParameter.Columns.Add("Price");
                    dtProductPricesTableParameter.Columns.Add("isFixedPrice");
                    dtProductPricesTableParameter.Columns.Add("UID");
                    dtProductPricesTableParameter.Columns.Add("Action");

                    #region 1.1.1- Table ProductPrintPrices

                    //ProductPrintPrices
                    DataTable dtProductPrintPricesTableParameter = new DataTable("ProductPrintPrices");
                    // Print price rows name their price in two ways: ProductPriceID holds the
                    // parent price's ID, and ParentUID holds the parent row's GUID. Their own UID
                    // is a second GUID that their translations point back to.
                    dtProductPrintPricesTableParameter.Columns.Add("ProductPrintPriceID");
                    dtProductPrintPricesTableParameter.Columns.Add("ProductPriceID");
                    dtProductPrintPricesTableParameter.Columns.Add("LogoTypeID");
                    dtProductPrintPricesTableParameter.Columns.Add("NumberOfColors");
                    dtProductPrintPricesTableParameter.Columns.Add("Price");
                    dtProductPrintPricesTableParameter.Columns.Add("ScreenChargesCost");
                    dtProductPrintPricesTableParameter.Columns.Add("SetupCost");
                    dtProductPrintPricesTableParameter.Columns.Add("HandlingCost");
                    dtProductPrintPricesTableParameter.Columns.Add("HandlingCostTypeID");
                    dtProductPrintPricesTableParameter.Columns.Add("ToolCost");
                    dtProductPrintPricesTableParameter.Columns.Add("isFixedLogo");
                    dtProductPrintPricesTableParameter.Columns.Add("LogoPositionID");
                    dtProductPrintPricesTableParameter.Columns.Add("LogoMaxAreaID");
                    dtProductPrintPricesTableParameter.Columns.Add("isDefault");
                    dtProductPrintPricesTableParameter.Columns.Add("ParentUID");
                    dtProductPrintPricesTableParameter.Columns.Add("UID");
                    dtProductPrintPricesTableParameter.Columns.Add("SupplierPrintTechniqueID");
                    dtProductPrintPricesTableParameter.Columns.Add("Action");

                    //ProductPrintPricesTranslations
                    DataTable dtProductPrintPricesTranslationsTableParameter = new DataTable("ProductPrintPricesTranslations");
                    // Translation rows share one layout in every table of this method. ObjectID
                    // and ObjectType name the owning row, ParentUID holds the owner's GUID, and
                    // PropertyName and PropertyValue hold the translated text.
                    dtProductPrintPricesTranslationsTableParameter.Columns.Add("TranslationID");
                    dtProductPrintPricesTranslationsTableParameter.Columns.Add("LanguageID");
                    dtProductPrintPricesTranslationsTableParameter.Columns.Add("LanguageCode");
                    dtProductPrintPricesTranslationsTableParameter.Columns.Add("ObjectID");
                    dtProductPrintPricesTranslationsTableParameter.Columns.Add("ObjectType");
                    dtProductPrintPricesTranslationsTableParameter.Columns.Add("PropertyName");
                    dtProductPrintPricesTranslationsTableParameter.Columns.Add("PropertyValue");
                    dtProductPrintPricesTranslationsTableParameter.Columns.Add("ParentUID");
                    dtProductPrintPricesTranslationsTableParameter.Columns.Add("Action");

                    #endregion

                    #region 1.1.2- Table ProductPriceSupplierProfits

                    // This table and the two after it have the same shape: an ID, the price ID, a
                    // customer, a percentage, the parent price's GUID and the action.
                    DataTable dtProductPriceSupplierProfitsTableParameter = new DataTable("ProductPriceSupplierProfits");
                    dtProductPriceSupplierProfitsTableParameter.Columns.Add("ProductPriceSupplierProfitID");
                    dtProductPriceSupplierProfitsTableParameter.Columns.Add("ProductPriceID");
                    dtProductPriceSupplierProfitsTableParameter.Columns.Add("CustomerID");
                    dtProductPriceSupplierProfitsTableParameter.Columns.Add("SupplierProfitPercentage");
                    dtProductPriceSupplierProfitsTableParameter.Columns.Add("ParentUID");
                    dtProductPriceSupplierProfitsTableParameter.Columns.Add("Action");

                    DataTable dtProductPriceEvraFenCommissionsTableParameter = new DataTable("ProductPriceEvraFenCommissions");
                    dtProductPriceEvraFenCommissionsTableParameter.Columns.Add("ProductPriceEvraFenCommissionID");
                    dtProductPriceEvraFenCommissionsTableParameter.Columns.Add("ProductPriceID");
                    dtProductPriceEvraFenCommissionsTableParameter.Columns.Add("CustomerID");
                    dtProductPriceEvraFenCommissionsTableParameter.Columns.Add("EvraFenCommissionPercentage");
                    dtProductPriceEvraFenCommissionsTableParameter.Columns.Add("ParentUID");
                    dtProductPriceEvraFenCommissionsTableParameter.Columns.Add("Action");

                    DataTable dtProductPriceCustomerFeesTableParameter = new DataTable("ProductPriceCustomerFees");
                    dtProductPriceCustomerFeesTableParameter.Columns.Add("ProductPriceCustomerFeeID");
                    dtProductPriceCustomerFeesTableParameter.Columns.Add("ProductPriceID");
                    dtProductPriceCustomerFeesTableParameter.Columns.Add("CustomerID");
                    dtProductPriceCustomerFeesTableParameter.Columns.Add("CustomerFeePercentage");
                    dtProductPriceCustomerFeesTableParameter.Columns.Add("ParentUID");
                    dtProductPriceCustomerFeesTableParameter.Columns.Add("Action");

                    #endregion

                    // Declared once for the whole loop and given a new value at the start of each
                    // price, so every child row added during one pass carries that pass's value.
                    string GUID;
                    foreach (ProductPrice productPrice in product.ProductPrices)
                    {
                        // A fresh GUID per price row. With two tiers, for example, the print
                        // prices of the first tier all carry the first GUID in ParentUID and those
                        // of the second tier the second.
                        GUID = Guid.NewGuid().ToString();
                        // MinimumQuantity and MaximumQuantity go in unchanged; this method does
                        // not check that tiers are ordered or that they do not overlap.
                        dtProductPricesTableParameter.Rows.Add(
                            productPrice.ProductPriceID
                            , productID
                            , productPrice.MinimumQuantity
                            , productPrice.MaximumQuantity
                            , productPrice.Price
                            , productPrice.isFixedPrice
                            , GUID
                            , productPrice.Action.ToString().ToLower()
                            );

                        #region 1.1.1- Fill ProductPrintPrices

                        // A price without print prices adds no rows here but still gets its own
                        // row in the prices table.
                        if (productPrice.ProductPrintPrices != null)
                        {
                            foreach (ProductPrintPrice productPrintPrice in productPrice.ProductPrintPrices)
                            {
                                // Made once per print price and used both as that row's UID and as
                                // ParentUID for each of its translations.
                                string GUID2 = Guid.NewGuid().ToString();

                                //Check for productPrice deleted not marked as deleted because we send delete to DB since no "Delete" object sent on saving Product
                                if (productPrice.Action == ActionOptions.Delete)
                                    productPrintPrice.Action = ActionOptions.Delete;

                                // The Delete cascade just above writes to the caller's
                                // ProductPrintPrice objects, so the changed Action stays on the
                                // model after this method returns and is also what the warehouse
                                // call at the end receives. isFixedLogo and isDefault are sent as
                                // false when unset.
                                dtProductPrintPricesTableParameter.Rows.Add(
                                    productPrintPrice.ProductPrintPriceID
                                    , productPrice.ProductPriceID
                                    , productPrintPrice.LogoTypeID
                                    , productPrintPrice.NumberOfColors
                                    , productPrintPrice.Price
                                    , productPrintPrice.ScreenChargesCost
                                    , productPrintPrice.SetupCost
                                    , productPrintPrice.HandlingCost
                                    , productPrintPrice.HandlingCostTypeID
                                    , productPrintPrice.ToolCost
                                    , (productPrintPrice.isFixedLogo.HasValue) ? productPrintPrice.isFixedLogo : false
                                    , productPrintPrice.LogoPositionID
                                    , productPrintPrice.LogoMaxAreaID
                                    , (productPrintPrice.isDefault.HasValue) ? productPrintPrice.isDefault : false
                                    , GUID
                                    , GUID2
                                    , productPrintPrice.SupplierPrintTechniqueID
                                    , productPrintPrice.Action.ToString().ToLower()
                                    );

                                #region 1.1.1.1- Fill Translations

                                // Translations under a print price are read only when the list is
                                // non-null. When the print price is marked Delete, the loop sets
                                // each translation to Delete before writing it.
                                if (productPrintPrice.Translations != null)
                                {
                                    foreach (Translation translation in productPrintPrice.Translations)
                                    {
                                        //Check for productPrintPrice deleted not marked as deleted because we send delete to DB since no "Delete" object sent on saving Product
                                        if (productPrintPrice.Action == ActionOptions.Delete)
                                            translation.Action = ActionOptions.Delete;

                                        // ObjectID holds the print price's ID and ObjectType the
                                        // fixed text "ProductPrintPrices". For a print price that
                                        // has no ID yet, GUID2 in ParentUID is the only value in
                                        // this row that ties the translation to its print price
                                        // row.
                                        dtProductPrintPricesTranslationsTableParameter.Rows.Add(
                                            translation.TranslationID
                                            , translation.LanguageID
                                            , translation.LanguageCode
                                            , productPrintPrice.ProductPrintPriceID
                                            , "ProductPrintPrices"
                                            , translation.PropertyName
                                            , Utils.EmptyString2DBNull(translation.PropertyValue)
                                            , GUID2
                                            , translation.Action.ToString().ToLower()
                                            );
                                    }
                                }

                                #endregion
                            }
                        }

                        #endregion

                        #region 1.1.2- Fill ProductPriceSupplierProfits, ProductPriceEvraFenCommissions, ProductPriceCustomerFees

                        // Profit rows take ProductPriceID from their own object, not from the
                        // enclosing price, while ParentUID holds that price's GUID, so the two
                        // values can disagree for a new price.
                        if (productPrice.ProductPriceSupplierProfits != null)
                        {
                            foreach (ProductPriceSupplierProfit productPriceSupplierProfit in productPrice.ProductPriceSupplierProfits)
                            {
                                //Check for productPrice/supplierprofit deleted not marked as deleted because we send delete to DB since no "Delete" object sent on saving Product
                                if (productPrice.Action == ActionOptions.Delete)
                                    productPriceSupplierProfit.Action = ActionOptions.Delete;

                                // The parent price's GUID goes in ParentUID; these rows have no
                                // UID of their own.
                                dtProductPriceSupplierProfitsTableParameter.Rows.Add(
                                    productPriceSupplierProfit.ProductPriceSupplierProfitID
                                    , productPriceSupplierProfit.ProductPriceID
                                    , productPriceSupplierProfit.CustomerID
                                    , productPriceSupplierProfit.SupplierProfitPercentage
                                    , GUID
                                    , productPriceSupplierProfit.Action.ToString().ToLower()
                                    );
                            }
                        }
                        // Same pattern as the supplier profits: read only when the list is
                        // non-null, and set to Delete when the price is marked Delete.
                        if (productPrice.ProductPriceEvraFenCommissions != null)
                        {
                            foreach (ProductPriceEvraFenCommission productPriceEvraFenCommission in productPrice.ProductPriceEvraFenCommissions)
                            {
                                //Check for productPrice/EvraFenCommission deleted not marked as deleted because we send delete to DB since no "Delete" object sent on saving Product
                                if (productPrice.Action == ActionOptions.Delete)
                                    productPriceEvraFenCommission.Action = ActionOptions.Delete;

                                // ProductPriceID comes from the commission object, and GUID links
                                // the row to the current price row.
                                dtProductPriceEvraFenCommissionsTableParameter.Rows.Add(
                                    productPriceEvraFenCommission.ProductPriceEvraFenCommissionID
                                    , productPriceEvraFenCommission.ProductPriceID
                                    , productPriceEvraFenCommission.CustomerID
                                    , productPriceEvraFenCommission.EvraFenCommissionPercentage
                                    , GUID
                                    , productPriceEvraFenCommission.Action.ToString().ToLower()
                                    );
                            }
                        }
                        // Customer fees follow the same rules as profits and commissions,
                        // including the Delete cascade from the price.
                        if (productPrice.ProductPriceCustomerFees != null)
                        {
                            foreach (ProductPriceCustomerFee productPriceCustomerFee in productPrice.ProductPriceCustomerFees)
                            {
                                //Check for productPrice/customerfee deleted not marked as deleted because we send delete to DB since no "Delete" object sent on saving Product
                                if (productPrice.Action == ActionOptions.Delete)
                                    productPriceCustomerFee.Action = ActionOptions.Delete;

                                // The row layout matches the other two per-price tables, with
                                // CustomerFeePercentage in the percentage column.
                                dtProductPriceCustomerFeesTableParameter.Rows.Add(
                                    productPriceCustomerFee.ProductPriceCustomerFeeID
                                    , productPriceCustomerFee.ProductPriceID
                                    , productPriceCustomerFee.CustomerID
                                    , productPriceCustomerFee.CustomerFeePercentage
                                    , GUID
                                    , productPriceCustomerFee.Action.ToString().ToLower()
                                    );
                            }

                        }

                        #endregion
                    }

                    //add parameters
                    SqlParameter p2 = cm.Parameters.AddWithValue("ProductPricesTableParameter", dtProductPricesTableParameter);
                    // These six parameters are added together after the loop, so each of them is
                    // sent whenever ProductPrices is non-null, even if some tables ended with no
                    // rows.
                    p2.SqlDbType = SqlDbType.Structured;
                    SqlParameter p3 = cm.Parameters.AddWithValue("ProductPrintPricesTableParameter", dtProductPrintPricesTableParameter);
                    p3.SqlDbType = SqlDbType.Structured;
                    SqlParameter p3b = cm.Parameters.AddWithValue("ProductPrintPricesTranslationsTableParameter", dtProductPrintPricesTranslationsTableParameter);
                    p3b.SqlDbType = SqlDbType.Structured;
                    SqlParameter p6 = cm.Parameters.AddWithValue("ProductPriceSupplierProfitsTableParameter", dtProductPriceSupplierProfitsTableParameter);
                    p6.SqlDbType = SqlDbType.Structured;
                    SqlParameter p7 = cm.Parameters.AddWithValue("ProductPriceEvraFenCommissionsTableParameter", dtProductPriceEvraFenCommissionsTableParameter);
                    p7.SqlDbType = SqlDbType.Structured;
                    SqlParameter p8 = cm.Parameters.AddWithValue("ProductPriceCustomerFeesTableParameter", dtProductPriceCustomerFeesTableParameter);
                    p8.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region 1.2- Table ProductImages

                // Images and their translations are sent only when ProductImages is non-null; a
                // null list leaves both parameters off the call.
                if (product.ProductImages != null)
                {
                    DataTable dtProductImagesTableParameter = new DataTable("ProductImages");
                    // Each image row gets a GUID in UID that its translation rows repeat in
                    // ParentUID.
                    dtProductImagesTableParameter.Columns.Add("ProductImageID");
                    dtProductImagesTableParameter.Columns.Add("ProductID");
                    dtProductImagesTableParameter.Columns.Add("ImageName");
                    dtProductImagesTableParameter.Columns.Add("LargeImageName");
                    dtProductImagesTableParameter.Columns.Add("Position");
                    dtProductImagesTableParameter.Columns.Add("LogoPositionID");
                    dtProductImagesTableParameter.Columns.Add("ProductColorID");
                    dtProductImagesTableParameter.Columns.Add("ShowInProductDetails");
                    dtProductImagesTableParameter.Columns.Add("UID");
                    dtProductImagesTableParameter.Columns.Add("Action");

                    #region 1.2.1- Table ProductImagesTranslations

                    //ProductImagesTranslations
                    DataTable dtProductImagesTranslationsTableParameter = new DataTable("ProductImagesTranslations");
                    // Same translation layout as for print prices, with ObjectType set to
                    // "ProductImages" in the rows below.
                    dtProductImagesTranslationsTableParameter.Columns.Add("TranslationID");
                    dtProductImagesTranslationsTableParameter.Columns.Add("LanguageID");
                    dtProductImagesTranslationsTableParameter.Columns.Add("LanguageCode");
                    dtProductImagesTranslationsTableParameter.Columns.Add("ObjectID");
                    dtProductImagesTranslationsTableParameter.Columns.Add("ObjectType");
                    dtProductImagesTranslationsTableParameter.Columns.Add("PropertyName");
                    dtProductImagesTranslationsTableParameter.Columns.Add("PropertyValue");
                    dtProductImagesTranslationsTableParameter.Columns.Add("ParentUID");
                    dtProductImagesTranslationsTableParameter.Columns.Add("Action");

                    #endregion
                    string GUID;
                    foreach (ProductImage productImage in product.ProductImages)
                    {
                        // A new GUID per image, assigned before the image row and its translations
                        // are written, so both use the same value.
                        GUID = Guid.NewGuid().ToString();
                        // ShowInProductDetails defaults to true when unset, unlike most flags in
                        // this method, which default to false. An empty LargeImageName is sent as
                        // DBNull, while ImageName is sent as given.
                        dtProductImagesTableParameter.Rows.Add(
                            productImage.ProductImageID
                            , productID
                            , productImage.ImageName
                            , Utils.EmptyString2DBNull(productImage.LargeImageName)
                            , productImage.Position
                            , productImage.LogoPositionID
                            , productImage.ProductColorID
                            , (productImage.ShowInProductDetails.HasValue) ? productImage.ShowInProductDetails : true
                            , GUID
                            , productImage.Action.ToString().ToLower()
                            );

                        #region 1.2.1- Fill ProductImagesTranslation

                        // Translations of an image marked Delete are set to Delete here before
                        // being written, which also changes the caller's Translation objects.
                        if (productImage.Translations != null)
                        {
                            foreach (Translation translation in productImage.Translations)
                            {
                                //Check for productimage deleted not marked as deleted because we send delete to DB since no "Delete" object sent on saving Product
                                if (productImage.Action == ActionOptions.Delete)
                                    translation.Action = ActionOptions.Delete;

                                // ObjectID is the image's ID, which may be empty or zero for a new
                                // image; GUID in ParentUID still links the row to its image row.
                                dtProductImagesTranslationsTableParameter.Rows.Add(
                                    translation.TranslationID
                                    , translation.LanguageID
                                    , translation.LanguageCode
                                    , productImage.ProductImageID
                                    , "ProductImages"
                                    , translation.PropertyName
                                    , Utils.EmptyString2DBNull(translation.PropertyValue)
                                    , GUID
                                    , translation.Action.ToString().ToLower()
                                    );
                            }
                        }
                        #endregion
                    }
                    //add parameters
                    SqlParameter p4 = cm.Parameters.AddWithValue("ProductImagesTableParameter", dtProductImagesTableParameter);
                    p4.SqlDbType = SqlDbType.Structured;
                    SqlParameter p4b = cm.Parameters.AddWithValue("ProductImagesTranslationsTableParameter", dtProductImagesTranslationsTableParameter);
                    p4b.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region 1.3- Table ProductSizes

                // Size rows carry only the product, the size and an MOQ; there is no UID, because
                // nothing nests under them.
                if (product.ProductSizes != null)
                {
                    DataTable dtProductSizesTableParameter = new DataTable("ProductSizes");
                    dtProductSizesTableParameter.Columns.Add("ProductID");
                    dtProductSizesTableParameter.Columns.Add("ProductSizeID");
                    dtProductSizesTableParameter.Columns.Add("MOQ");
                    dtProductSizesTableParameter.Columns.Add("Action");
                    foreach (Product_ProductSize productSize in product.ProductSizes)
                    {
                        // Each row uses productID from the parameters, so sizes on this product
                        // are always saved against the product being updated.
                        dtProductSizesTableParameter.Rows.Add(
                            productID
                            , productSize.ProductSizeID
                            , productSize.MOQ
                            , productSize.Action.ToString().ToLower()
                            );
                    }
                    //add parameters
                    SqlParameter p5 = cm.Parameters.AddWithValue("ProductSizesTableParameter", dtProductSizesTableParameter);
                    p5.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region 1.4- Table ProductColors

                // Colors follow the same shape and null rule as sizes.
                if (product.ProductColors != null)
                {
                    DataTable dtProductColorsTableParameter = new DataTable("ProductColors");
                    dtProductColorsTableParameter.Columns.Add("ProductID");
                    dtProductColorsTableParameter.Columns.Add("ProductColorID");
                    dtProductColorsTableParameter.Columns.Add("MOQ");
                    dtProductColorsTableParameter.Columns.Add("Action");
                    foreach (Product_ProductColor productColor in product.ProductColors)
                    {
                        // productColor.MOQ is sent as it is, null included; null values end up as
                        // DBNull in the table.
                        dtProductColorsTableParameter.Rows.Add(
                            productID
                            , productColor.ProductColorID
                            , productColor.MOQ
                            , productColor.Action.ToString().ToLower()
                            );
                    }
                    //add parameters
                    SqlParameter p5b = cm.Parameters.AddWithValue("ProductColorsTableParameter", dtProductColorsTableParameter);
                    p5b.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region 1.5- Table ProductProperties y ProductOptions

                // Properties and their options are sent together. Option rows are flattened into
                // one table that carries productID but no property ID, so an option row does not
                // itself name its property.
                if (product.ProductProperties != null)
                {
                    DataTable dtProductPropertiesTableParameter = new DataTable("ProductProperties");
                    dtProductPropertiesTableParameter.Columns.Add("ProductID");
                    dtProductPropertiesTableParameter.Columns.Add("ProductPropertyID");
                    dtProductPropertiesTableParameter.Columns.Add("Action");

                    DataTable dtProductOptionsTableParameter = new DataTable("ProductOptions");
                    dtProductOptionsTableParameter.Columns.Add("ProductID");
                    dtProductOptionsTableParameter.Columns.Add("ProductOptionID");
                    dtProductOptionsTableParameter.Columns.Add("MOQ");
                    dtProductOptionsTableParameter.Columns.Add("isDefault");
                    dtProductOptionsTableParameter.Columns.Add("Action");
                    foreach (Product_ProductProperty productProperty in product.ProductProperties)
                    {
                        // Each property row holds only the product, the property and the action.
                        dtProductPropertiesTableParameter.Rows.Add(
                            productID
                            , productProperty.ProductPropertyID
                            , productProperty.Action.ToString().ToLower()
                            );

                        // When a property is marked Delete, its options are set to Delete as well
                        // before being written, which changes the caller's option objects.
                        if (productProperty.ProductOptions != null)
                        {
                            foreach (Product_ProductOption productOption in productProperty.ProductOptions)
                            {
                                //Check for ProductProperty deleted not marked as deleted because we send delete to DB since no "Delete" object sent on saving Product
                                if (productProperty.Action == ActionOptions.Delete)
                                    productOption.Action = ActionOptions.Delete;

                                // isDefault is sent as false when unset.
                                dtProductOptionsTableParameter.Rows.Add(
                                    productID
                                    , productOption.ProductOptionID
                                    , productOption.MOQ
                                    , (productOption.isDefault.HasValue) ? productOption.isDefault : false
                                    , productOption.Action.ToString().ToLower()
                                    );
                            }
                        }
                    }
                    //add parameters
                    SqlParameter p6 = cm.Parameters.AddWithValue("ProductPropertiesTableParameter", dtProductPropertiesTableParameter);
                    p6.SqlDbType = SqlDbType.Structured;
                    SqlParameter p7 = cm.Parameters.AddWithValue("ProductOptionsTableParameter", dtProductOptionsTableParameter);
                    p7.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region 1.6- Table ProductCustomers

                // Customer rows put CustomerID first and ProductID second, the reverse of most
                // tables here; the database table type must list its columns in that same order.
                if (product.ProductCustomers != null)
                {
                    DataTable dtProductCustomersTableParameter = new DataTable("ProductCustomers");
                    dtProductCustomersTableParameter.Columns.Add("CustomerID");
                    dtProductCustomersTableParameter.Columns.Add("ProductID");
                    dtProductCustomersTableParameter.Columns.Add("isApproved");
                    dtProductCustomersTableParameter.Columns.Add("IsOriginalProductPublished");
                    dtProductCustomersTableParameter.Columns.Add("Action");
                    foreach (Customer_Product productCustomer in product.ProductCustomers)
                    {
                        // isApproved defaults to false and isOriginalProductPublished to true when
                        // unset.
                        dtProductCustomersTableParameter.Rows.Add(
                            productCustomer.CustomerID
                            , productID
                            , (productCustomer.isApproved.HasValue) ? productCustomer.isApproved : false
                            , (productCustomer.isOriginalProductPublished.HasValue) ? productCustomer.isOriginalProductPublished : true
                            , productCustomer.Action.ToString().ToLower()
                            );
                    }
                    //add parameters
                    SqlParameter p8 = cm.Parameters.AddWithValue("ProductCustomersTableParameter", dtProductCustomersTableParameter);
                    p8.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region 1.7- Table ProductCategories

                // Category rows include a CustomerID, so the same category can appear more than
                // once for different customers.
                if (product.ProductCategories != null)
                {
                    DataTable dtProductCategoriesTableParameter = new DataTable("ProductCategories");
                    dtProductCategoriesTableParameter.Columns.Add("ProductID");
                    dtProductCategoriesTableParameter.Columns.Add("CategoryID");
                    dtProductCategoriesTableParameter.Columns.Add("CustomerID");
                    dtProductCategoriesTableParameter.Columns.Add("Action");
                    foreach (Product_Category productCategory in product.ProductCategories)
                    {
                        // Each row uses the category's own CustomerID.
                        dtProductCategoriesTableParameter.Rows.Add(
                            productID
                            , productCategory.CategoryID
                            , productCategory.CustomerID
                            , productCategory.Action.ToString().ToLower()
                            );
                    }
                    //add parameters
                    SqlParameter p9 = cm.Parameters.AddWithValue("ProductCategoriesTableParameter", dtProductCategoriesTableParameter);
                    p9.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region 1.8- Table ProductPaymentTypes and ProductPaymentTerms

                // Payment types and their terms are sent together, and only when
                // ProductPaymentTypes is non-null.
                if (product.ProductPaymentTypes != null)
                {
                    DataTable dtProductPaymentTypesTableParameter = new DataTable("ProductPaymentTypes");
                    dtProductPaymentTypesTableParameter.Columns.Add("ProductID");
                    dtProductPaymentTypesTableParameter.Columns.Add("PaymentTypeID");
                    dtProductPaymentTypesTableParameter.Columns.Add("Action");

                    DataTable dtProductPaymentTermsTableParameter = new DataTable("ProductPaymentTerms");
                    dtProductPaymentTermsTableParameter.Columns.Add("ProductID");
                    dtProductPaymentTermsTableParameter.Columns.Add("PaymentTypeID");
                    dtProductPaymentTermsTableParameter.Columns.Add("PaymentTermID");
                    dtProductPaymentTermsTableParameter.Columns.Add("Action");
                    foreach (Product_PaymentType productPaymentType in product.ProductPaymentTypes)
                    {
                        // One row per payment type for this product.
                        dtProductPaymentTypesTableParameter.Rows.Add(
                            productID
                            , productPaymentType.PaymentTypeID
                            , productPaymentType.Action.ToString().ToLower()
                            );

                        // Terms of a payment type marked Delete are set to Delete before being
                        // written.
                        if (productPaymentType.PaymentTerms != null)
                        {
                            foreach (Product_PaymentTerm productPaymentTerm in productPaymentType.PaymentTerms)
                            {
                                //Check for ProductPaymentType deleted not marked as deleted because we send delete to DB since no "Delete" object sent on saving Product
                                if (productPaymentType.Action == ActionOptions.Delete)
                                    productPaymentTerm.Action = ActionOptions.Delete;

                                // A term row repeats its parent's PaymentTypeID, which is what
                                // ties it to the payment type row, because there is no UID here.
                                dtProductPaymentTermsTableParameter.Rows.Add(
                                    productID
                                    , productPaymentType.PaymentTypeID
                                    , productPaymentTerm.PaymentTermID
                                    , productPaymentTerm.Action.ToString().ToLower()
                                    );
                            }
                        }
                    }
                    //add parameters
                    SqlParameter p10 = cm.Parameters.AddWithValue("ProductPaymentTypesTableParameter", dtProductPaymentTypesTableParameter);
                    p10.SqlDbType = SqlDbType.Structured;
                    SqlParameter p11 = cm.Parameters.AddWithValue("ProductPaymentTermsTableParameter", dtProductPaymentTermsTableParameter);
                    p11.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region 1.9- Table ProductLanguages

                // Language rows list the languages attached to this product, each with its own
                // action.
                if (product.ProductLanguages != null)
                {
                    DataTable dtProductLanguagesTableParameter = new DataTable("ProductLanguages");
                    dtProductLanguagesTableParameter.Columns.Add("ProductID");
                    dtProductLanguagesTableParameter.Columns.Add("LanguageID");
                    dtProductLanguagesTableParameter.Columns.Add("Action");
                    foreach (Product_Language productLanguage in product.ProductLanguages)
                    {
                        dtProductLanguagesTableParameter.Rows.Add(
                            productID
                            , productLanguage.LanguageID
                            , productLanguage.Action.ToString().ToLower()
                            );
                    }
                    //add parameters
                    SqlParameter p12 = cm.Parameters.AddWithValue("ProductLanguagesTableParameter", dtProductLanguagesTableParameter);
                    p12.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region 1.10- Table ProductCertificates

                // Certificates and their translations are sent as a pair; a null list omits both
                // parameters.
                if (product.ProductCertificates != null)
                {
                    DataTable dtProductCertificatesTableParameter = new DataTable("ProductCertificates");
                    dtProductCertificatesTableParameter.Columns.Add("ProductCertificateID");
                    dtProductCertificatesTableParameter.Columns.Add("ProductID");
                    dtProductCertificatesTableParameter.Columns.Add("FileName");
                    dtProductCertificatesTableParameter.Columns.Add("UID");
                    dtProductCertificatesTableParameter.Columns.Add("Action");

                    #region 1.10.1- Table ProductCertificatesTranslations

                    DataTable dtProductCertificatesTranslationsTableParameter = new DataTable("ProductCertificatesTranslations");
                    dtProductCertificatesTranslationsTableParameter.Columns.Add("TranslationID");
                    dtProductCertificatesTranslationsTableParameter.Columns.Add("LanguageID");
                    dtProductCertificatesTranslationsTableParameter.Columns.Add("LanguageCode");
                    dtProductCertificatesTranslationsTableParameter.Columns.Add("ObjectID");
                    dtProductCertificatesTranslationsTableParameter.Columns.Add("ObjectType");
                    dtProductCertificatesTranslationsTableParameter.Columns.Add("PropertyName");
                    dtProductCertificatesTranslationsTableParameter.Columns.Add("PropertyValue");
                    dtProductCertificatesTranslationsTableParameter.Columns.Add("ParentUID");
                    dtProductCertificatesTranslationsTableParameter.Columns.Add("Action");

                    #endregion

                    string GUID;
                    foreach (ProductCertificate productCertificate in product.ProductCertificates)
                    {
                        // A new GUID per certificate links its translations to it through
                        // ParentUID.
                        GUID = Guid.NewGuid().ToString();

                        // FileName is sent as given, with no empty-to-DBNull conversion.
                        dtProductCertificatesTableParameter.Rows.Add(
                            productCertificate.ProductCertificateID
                            , productID
                            , productCertificate.FileName
                            , GUID
                            , productCertificate.Action.ToString().ToLower()
                            );

                        #region 1.10.1- Fill Translations

                        // A certificate marked Delete forces Delete on its translations before
                        // they are written.
                        if (productCertificate.Translations != null)
                        {
                            foreach (Translation translation in productCertificate.Translations)
                            {
                                //Check for productCertificate deleted not marked as deleted because we send delete to DB since no "Delete" object sent on saving Product
                                if (productCertificate.Action == ActionOptions.Delete)
                                    translation.Action = ActionOptions.Delete;

                                // ObjectType is "ProductCertificates" and ObjectID is the
                                // certificate's ID.
                                dtProductCertificatesTranslationsTableParameter.Rows.Add(
                                    translation.TranslationID
                                    , translation.LanguageID
                                    , translation.LanguageCode
                                    , productCertificate.ProductCertificateID
                                    , "ProductCertificates"
                                    , translation.PropertyName
                                    , Utils.EmptyString2DBNull(translation.PropertyValue)
                                    , GUID
                                    , translation.Action.ToString().ToLower()
                                    );
                            }
                        }

                        #endregion
                    }

                    //add parameters
                    SqlParameter p13 = cm.Parameters.AddWithValue("ProductCertificatesTableParameter", dtProductCertificatesTableParameter);
                    p13.SqlDbType = SqlDbType.Structured;
                    SqlParameter p13b = cm.Parameters.AddWithValue("ProductCertificatesTranslationsTableParameter", dtProductCertificatesTranslationsTableParameter);
                    p13b.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region 1.11- Table ProductAdditionalCosts

                // Additional costs and their options are sent as a pair. Option rows carry
                // productID and the option ID but no cost ID.
                if (product.ProductAdditionalCosts != null)
                {
                    DataTable dtProductAdditionalCostsTableParameter = new DataTable("ProductAdditionalCosts");
                    dtProductAdditionalCostsTableParameter.Columns.Add("ProductID");
                    dtProductAdditionalCostsTableParameter.Columns.Add("ProductAdditionalCostID");
                    dtProductAdditionalCostsTableParameter.Columns.Add("Price");
                    dtProductAdditionalCostsTableParameter.Columns.Add("CurrencyID");
                    dtProductAdditionalCostsTableParameter.Columns.Add("ProductAdditionalCostTypeID");
                    dtProductAdditionalCostsTableParameter.Columns.Add("isOptional");
                    dtProductAdditionalCostsTableParameter.Columns.Add("Action");

                    DataTable dtProductAdditionalCostOptionsTableParameter = new DataTable("ProductAdditionalCostOptions");
                    dtProductAdditionalCostOptionsTableParameter.Columns.Add("ProductID");
                    dtProductAdditionalCostOptionsTableParameter.Columns.Add("ProductAdditionalCostOptionID");
                    dtProductAdditionalCostOptionsTableParameter.Columns.Add("Price");
                    dtProductAdditionalCostOptionsTableParameter.Columns.Add("Action");

                    foreach (Product_ProductAdditionalCost productAdditionalCost in product.ProductAdditionalCosts)
                    {
                        // The model's isOptionalForBuyer value goes into the column named
                        // isOptional.
                        dtProductAdditionalCostsTableParameter.Rows.Add(
                            productID
                            , productAdditionalCost.ProductAdditionalCostID
                            , productAdditionalCost.Price
                            , productAdditionalCost.CurrencyID
                            , productAdditionalCost.ProductAdditionalCostTypeID
                            , productAdditionalCost.isOptionalForBuyer
                            , productAdditionalCost.Action.ToString().ToLower()
                            );

                        // When the parent cost is marked Delete, each of its options is set to
                        // Delete before being written.
                        if (productAdditionalCost.ProductAdditionalCostOptions != null)
                        {
                            foreach (Product_ProductAdditionalCostOption productAdditionalCostOption in productAdditionalCost.ProductAdditionalCostOptions)
                            {
                                //Check for productAdditionalCost deleted not marked as deleted because we send delete to DB since no "Delete" object sent on saving Product
                                if (productAdditionalCost.Action == ActionOptions.Delete)
                                    productAdditionalCostOption.Action = ActionOptions.Delete;

                                dtProductAdditionalCostOptionsTableParameter.Rows.Add(
                                    productID
                                    , productAdditionalCostOption.ProductAdditionalCostOptionID
                                    , productAdditionalCostOption.Price
                                    , productAdditionalCostOption.Action.ToString().ToLower()
                                    );
                            }
                        }
                    }
                    //add parameters
                    SqlParameter p14 = cm.Parameters.AddWithValue("ProductAdditionalCostsTableParameter", dtProductAdditionalCostsTableParameter);
                    p14.SqlDbType = SqlDbType.Structured;
                    SqlParameter p15 = cm.Parameters.AddWithValue("ProductAdditionalCostOptionsTableParameter", dtProductAdditionalCostOptionsTableParameter);
                    p15.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region 1.12- Table ProductGovernmentalCosts

                // Governmental costs use the same column layout as additional costs, including a
                // ProductAdditionalCostTypeID column, but have no nested options.
                if (product.ProductGovernmentalCosts != null)
                {
                    DataTable dtProductGovernmentalCostsTableParameter = new DataTable("ProductGovernmentalCosts");
                    dtProductGovernmentalCostsTableParameter.Columns.Add("ProductID");
                    dtProductGovernmentalCostsTableParameter.Columns.Add("ProductGovernmentalCostID");
                    dtProductGovernmentalCostsTableParameter.Columns.Add("Price");
                    dtProductGovernmentalCostsTableParameter.Columns.Add("CurrencyID");
                    dtProductGovernmentalCostsTableParameter.Columns.Add("ProductAdditionalCostTypeID");
                    dtProductGovernmentalCostsTableParameter.Columns.Add("isOptional");
                    dtProductGovernmentalCostsTableParameter.Columns.Add("Action");

                    foreach (Product_ProductGovernmentalCost productGovernmentalCost in product.ProductGovernmentalCosts)
                    {
                        // As with additional costs, isOptionalForBuyer fills the isOptional
                        // column.
                        dtProductGovernmentalCostsTableParameter.Rows.Add(
                            productID
                            , productGovernmentalCost.ProductGovernmentalCostID
                            , productGovernmentalCost.Price
                            , productGovernmentalCost.CurrencyID
                            , productGovernmentalCost.ProductAdditionalCostTypeID
                            , productGovernmentalCost.isOptionalForBuyer
                            , productGovernmentalCost.Action.ToString().ToLower()
                            );
                    }
                    //add parameters
                    SqlParameter p16 = cm.Parameters.AddWithValue("ProductGovernmentalCostsTableParameter", dtProductGovernmentalCostsTableParameter);
                    p16.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region 1.13- Table ProductLogoPositions

                // Logo position rows carry the height and width allowed for each position on this
                // product.
                if (product.ProductLogoPositions != null)
                {
                    DataTable dtProductLogoPositionsTableParameter = new DataTable("ProductLogoPositions");
                    dtProductLogoPositionsTableParameter.Columns.Add("ProductID");
                    dtProductLogoPositionsTableParameter.Columns.Add("LogoPositionID");
                    dtProductLogoPositionsTableParameter.Columns.Add("LogoHeight");
                    dtProductLogoPositionsTableParameter.Columns.Add("LogoWidth");
                    dtProductLogoPositionsTableParameter.Columns.Add("Action");
                    foreach (Product_LogoPosition productLogoPosition in product.ProductLogoPositions)
                    {
                        dtProductLogoPositionsTableParameter.Rows.Add(
                            productID
                            , productLogoPosition.LogoPositionID
                            , productLogoPosition.LogoHeight
                            , productLogoPosition.LogoWidth
                            , productLogoPosition.Action.ToString().ToLower()
                            );
                    }
                    //add parameters
                    SqlParameter p17 = cm.Parameters.AddWithValue("ProductLogoPositionsTableParameter", dtProductLogoPositionsTableParameter);
                    p17.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region 1.14- Table ProductLogoMaxAreas

                // Logo max area rows carry only the product, the area and the action.
                if (product.ProductLogoMaxAreas != null)
                {
                    DataTable dtProductLogoMaxAreasTableParameter = new DataTable("ProductLogoMaxAreas");
                    dtProductLogoMaxAreasTableParameter.Columns.Add("ProductID");
                    dtProductLogoMaxAreasTableParameter.Columns.Add("LogoMaxAreaID");
                    dtProductLogoMaxAreasTableParameter.Columns.Add("Action");
                    foreach (Product_LogoMaxArea productLogoMaxArea in product.ProductLogoMaxAreas)
                    {
                        dtProductLogoMaxAreasTableParameter.Rows.Add(
                            productID
                            , productLogoMaxArea.LogoMaxAreaID
                            , productLogoMaxArea.Action.ToString().ToLower()
                            );
                    }
                    //add parameters
                    SqlParameter p18 = cm.Parameters.AddWithValue("ProductLogoMaxAreasTableParameter", dtProductLogoMaxAreasTableParameter);
                    p18.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region 1.15- Table RelatedProducts(Product_RelatedProducts)

                // This table has a single RelatedProductID column and no Action column, unlike
                // every other table here, so each call sends the list of related product IDs as a
                // whole.
                if (product.ProductRelatedProducts != null)
                {
                    DataTable dtRelatedProductsCategoriesTableParameter = new DataTable("RelatedProducts");
                    dtRelatedProductsCategoriesTableParameter.Columns.Add("RelatedProductID");
                    foreach (Product_RelatedProduct relatedProduct in product.ProductRelatedProducts)
                    {
                        // Each related entry's ProductID fills the only column.
                        dtRelatedProductsCategoriesTableParameter.Rows.Add(
                            relatedProduct.ProductID
                            );
                    }
                    //add parameters
                    SqlParameter p19 = cm.Parameters.AddWithValue("RelatedProductsTableParameter", dtRelatedProductsCategoriesTableParameter);
                    p19.SqlDbType = SqlDbType.Structured;
                }

                #endregion


                #region 1.16- Table ProductFutureStock

                // Future stock entries and their translations are sent as a pair and only when
                // ProductFutureStock is non-null.
                if (product.ProductFutureStock != null)
                {
                    DataTable dtFutureStockTableParameter = new DataTable("FutureStock");
                    dtFutureStockTableParameter.Columns.Add("FutureStockID");
                    dtFutureStockTableParameter.Columns.Add("ProductID");
                    dtFutureStockTableParameter.Columns.Add("Value");
                    dtFutureStockTableParameter.Columns.Add("Date");
                    dtFutureStockTableParameter.Columns.Add("UID");
                    dtFutureStockTableParameter.Columns.Add("Action");

                    #region 1.16.1- Table FutureStockTranslations

                    DataTable dtFutureStockTranslationsTableParameter = new DataTable("FutureStockTranslations");
                    dtFutureStockTranslationsTableParameter.Columns.Add("TranslationID");
                    dtFutureStockTranslationsTableParameter.Columns.Add("LanguageID");
                    dtFutureStockTranslationsTableParameter.Columns.Add("LanguageCode");
                    dtFutureStockTranslationsTableParameter.Columns.Add("ObjectID");
                    dtFutureStockTranslationsTableParameter.Columns.Add("ObjectType");
                    dtFutureStockTranslationsTableParameter.Columns.Add("PropertyName");
                    dtFutureStockTranslationsTableParameter.Columns.Add("PropertyValue");
                    dtFutureStockTranslationsTableParameter.Columns.Add("ParentUID");
                    dtFutureStockTranslationsTableParameter.Columns.Add("Action");

                    #endregion
                    string GUID;
                    foreach (Product_FutureStock futureStock in product.ProductFutureStock)
                    {
                        // A new GUID per future stock entry, shared by that entry's row and its
                        // translations.
                        GUID = Guid.NewGuid().ToString();
                        // Value and Date are sent as they are, with no conversion or check.
                        dtFutureStockTableParameter.Rows.Add(
                            futureStock.FutureStockID
                            , productID
                            , futureStock.Value
                            , futureStock.Date
                            , GUID
                            , futureStock.Action.ToString().ToLower()
                            );

                        #region 1.16.1- Fill FutureStockTranslation

                        if (futureStock.Translations != null)
                        {
                            foreach (Translation translation in futureStock.Translations)
                            {
                                // Here the parent's action is copied for both Delete and Add. For
                                // example, a new entry marked Add turns every one of its
                                // translations into Add, whatever they held before. Update on the
                                // parent leaves each translation's own action as it is.
                                if (futureStock.Action == ActionOptions.Delete)
                                    translation.Action = ActionOptions.Delete;
                                if (futureStock.Action == ActionOptions.Add)
                                    translation.Action = ActionOptions.Add;

                                // ObjectType is "ProductFutureStocks". Before the empty-to-DBNull
                                // conversion, a fixed two-character sequence in PropertyValue is
                                // replaced by a single character. A null value skips the Replace
                                // and stays null.
                                dtFutureStockTranslationsTableParameter.Rows.Add(
                                    translation.TranslationID
                                    , translation.LanguageID
                                    , translation.LanguageCode
                                    , futureStock.FutureStockID
                                    , "ProductFutureStocks"
                                    , translation.PropertyName
                                    , Utils.EmptyString2DBNull(translation.PropertyValue == null ? null : (translation.PropertyValue).Replace("Ã¦", "æ"))
                                    , GUID
                                    , translation.Action.ToString().ToLower()
                                    );
                            }
                        }
                        #endregion
                    }
                    //add parameters
                    SqlParameter p20 = cm.Parameters.AddWithValue("FutureStockTableParameter", dtFutureStockTableParameter);
                    p20.SqlDbType = SqlDbType.Structured;
                    SqlParameter p20b = cm.Parameters.AddWithValue("FutureStockTranslationsTableParameter", dtFutureStockTranslationsTableParameter);
                    p20b.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region 1.17- Table ProductDownloads

                // Downloads and their translations are sent as a pair, with the same UID and
                // ParentUID linking as certificates.
                if (product.ProductDownloads != null)
                {
                    DataTable dtProductDownloadsTableParameter = new DataTable("ProductDownloads");
                    dtProductDownloadsTableParameter.Columns.Add("ProductDownloadID");
                    dtProductDownloadsTableParameter.Columns.Add("ProductID");
                    dtProductDownloadsTableParameter.Columns.Add("URL");
                    dtProductDownloadsTableParameter.Columns.Add("UID");
                    dtProductDownloadsTableParameter.Columns.Add("Action");

                    #region 1.17.1- Table ProductDownloadsTranslations

                    DataTable dtProductDownloadsTranslationsTableParameter = new DataTable("ProductDownloadsTranslations");
                    dtProductDownloadsTranslationsTableParameter.Columns.Add("TranslationID");
                    dtProductDownloadsTranslationsTableParameter.Columns.Add("LanguageID");
                    dtProductDownloadsTranslationsTableParameter.Columns.Add("LanguageCode");
                    dtProductDownloadsTranslationsTableParameter.Columns.Add("ObjectID");
                    dtProductDownloadsTranslationsTableParameter.Columns.Add("ObjectType");
                    dtProductDownloadsTranslationsTableParameter.Columns.Add("PropertyName");
                    dtProductDownloadsTranslationsTableParameter.Columns.Add("PropertyValue");
                    dtProductDownloadsTranslationsTableParameter.Columns.Add("ParentUID");
                    dtProductDownloadsTranslationsTableParameter.Columns.Add("Action");

                    #endregion
                    string GUID;
                    foreach (ProductDownload productDownload in product.ProductDownloads)
                    {
                        // A new GUID per download, used as the row's UID and as ParentUID for its
                        // translations.
                        GUID = Guid.NewGuid().ToString();

                        dtProductDownloadsTableParameter.Rows.Add(
                            productDownload.ProductDownloadID
                            , productID
                            , productDownload.URL
                            , GUID
                            , productDownload.Action.ToString().ToLower()
                            );

                        #region 1.17.1- Fill ProductDownloadsTranslation

                        // A download marked Delete forces Delete on its translations before they
                        // are written.
                        if (productDownload.Translations != null)
                        {
                            foreach (Translation translation in productDownload.Translations)
                            {
                                //Check for productDownload deleted not marked as deleted because we send delete to DB since no "Delete" object sent on saving Product
                                if (productDownload.Action == ActionOptions.Delete)
                                    translation.Action = ActionOptions.Delete;

                                // ObjectType is "ProductDownloads" and ObjectID is the download's
                                // ID.
                                dtProductDownloadsTranslationsTableParameter.Rows.Add(
                                    translation.TranslationID
                                    , translation.LanguageID
                                    , translation.LanguageCode
                                    , productDownload.ProductDownloadID
                                    , "ProductDownloads"
                                    , translation.PropertyName
                                    , Utils.EmptyString2DBNull(translation.PropertyValue)
                                    , GUID
                                    , translation.Action.ToString().ToLower()
                                    );
                            }
                        }
                        #endregion
                    }
                    //add parameters
                    SqlParameter p21 = cm.Parameters.AddWithValue("ProductDownloadsTableParameter", dtProductDownloadsTableParameter);
                    p21.SqlDbType = SqlDbType.Structured;
                    SqlParameter p21b = cm.Parameters.AddWithValue("ProductDownloadsTranslationsTableParameter", dtProductDownloadsTranslationsTableParameter);
                    p21b.SqlDbType = SqlDbType.Structured;
                }

                #endregion


                #region 1.18- Table Translations
                // Product-level translations are sent only when the list is non-null; they are not
                // nested under any other row.
                if (product.Translations != null)
                {
                    DataTable dtTranslationsTableParameter = new DataTable("Translations");
                    dtTranslationsTableParameter.Columns.Add("TranslationID");
                    dtTranslationsTableParameter.Columns.Add("LanguageID");
                    dtTranslationsTableParameter.Columns.Add("LanguageCode");
                    dtTranslationsTableParameter.Columns.Add("ObjectID");
                    dtTranslationsTableParameter.Columns.Add("ObjectType");
                    dtTranslationsTableParameter.Columns.Add("PropertyName");
                    dtTranslationsTableParameter.Columns.Add("PropertyValue");
                    dtTranslationsTableParameter.Columns.Add("ParentUID");
                    dtTranslationsTableParameter.Columns.Add("Action");
                    foreach (Translation translation in product.Translations)
                    {
                        // ObjectID is productID, ObjectType is "Products", and ParentUID is null
                        // because no parent row has to be matched.
                        dtTranslationsTableParameter.Rows.Add(
                            translation.TranslationID
                            , translation.LanguageID
                            , translation.LanguageCode
                            , productID
                            , "Products"
                            , translation.PropertyName
                            , Utils.EmptyString2DBNull(translation.PropertyValue)
                            , null
                            , translation.Action.ToString().ToLower()
                            );
                    }

                    //add parameters
                    SqlParameter p22 = cm.Parameters.AddWithValue("TranslationsTableParameter", dtTranslationsTableParameter);
                    p22.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #endregion

                // A plain scalar parameter added after all the table parameters. Because binding
                // is by name, its position in the collection has no effect.
                cm.Parameters.Add(new SqlParameter("BrandId", product.Brand));

                // Checked after all the parameters are built but before the procedure runs, so a
                // failure here sends nothing to the database. The check applies only to updates
                // that change the code, case-insensitively, or the supplier. It throws if either
                // the new or the old code cannot serve as a folder name, for example an old code
                // "A/1" renamed to "A-1".
                if (product.Action == ActionOptions.Update
                    && (product.ProductIdManual.ToLower() != OldProductIdManual.ToLower() || product.SupplierID != OldSupplierID)
                    && (!IsImageFolderName(product.ProductIdManual) || !IsImageFolderName(OldProductIdManual)))
                    throw new ArgumentException("Product code cannot be used as an image folder name.");

                // An unset isImported counts as not imported. Those products run through a data
                // adapter so the result set can be read; imported ones run with ExecuteNonQuery
                // and get no table back.
                if (!product.isImported.HasValue || !product.isImported.Value)
                {
                    SqlDataAdapter da = new SqlDataAdapter();
                    da.SelectCommand = cm;
                    DataSet ds = new DataSet();
                    // Fill runs the stored procedure on the already open connection and loads
                    // every result set into ds.
                    da.Fill(ds);


                    // Only the first result table is returned, and only when it has rows; with no
                    // rows, dt stays null from the start of the method.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        dt = new DataTable();
                        dt = ds.Tables[0];
                    }
                }
                else
                {
                    // Result sets the procedure might return are discarded on this path, and dt
                    // stays null.
                    cm.ExecuteNonQuery();
                }



                // Folder work follows the database call, so an error from the file system reaches
                // the caller after the procedure has already run.
                if (product.Action == ActionOptions.Update)
                {
                    // The code comparison ignores case, so renaming "ab-1" to "AB-1" under the
                    // same supplier leaves the folders alone, while a change of supplier with the
                    // same code still moves them.
                    if (product.ProductIdManual.ToLower() != OldProductIdManual.ToLower() || product.SupplierID != OldSupplierID)
                    {
                        // Folder paths are the FilesPhysicalPath40 setting, "ProductImages\", the
                        // supplier ID and the product code joined by plain string concatenation,
                        // so the setting has to end with a path separator. This branch handles a
                        // target folder that does not exist yet.
                        if (!System.IO.Directory.Exists(System.Configuration.ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "ProductImages\\" + product.SupplierID + "\\" + product.ProductIdManual))
                        {
                            // Directory.Move needs the target's parent folder to exist, so the new
                            // supplier's folder is created first when it is missing.
                            if (!System.IO.Directory.Exists(System.Configuration.ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "ProductImages\\" + product.SupplierID))
                            {
                                System.IO.Directory.CreateDirectory(System.Configuration.ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "ProductImages\\" + product.SupplierID);
                            }
                            // The source folder is built from the old supplier and old code passed
                            // in by the caller.
                            string oldPath = System.Configuration.ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "ProductImages\\" + OldSupplierID + "\\" + OldProductIdManual;
                            // When the old folder is missing, nothing is moved and no error is
                            // raised.
                            if (System.IO.Directory.Exists(oldPath))
                                System.IO.Directory.Move(oldPath, System.Configuration.ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "ProductImages\\" + product.SupplierID + "\\" + product.ProductIdManual);
                        }
                        else if (System.IO.Directory.Exists(System.Configuration.ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "ProductImages\\" + OldSupplierID + "\\" + OldProductIdManual))
                        {
                            // Reached when the target folder already exists and the old one also
                            // exists; the old folder's contents are then merged into it. GetFiles
                            // lists only files directly inside the old folder, not files in its
                            // subfolders.
                            string[] files = System.IO.Directory.GetFiles(System.Configuration.ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "ProductImages\\" + OldSupplierID + "\\" + OldProductIdManual);
                            for (int i = 0; i < files.Length; i++)
                            {
                                string s = files[i];
                                // The true argument overwrites files with the same name in the
                                // target, so files from the old folder take their place.
                                System.IO.File.Copy(s, System.Configuration.ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "ProductImages\\" + product.SupplierID + "\\" + product.ProductIdManual + "\\" + System.IO.Path.GetFileName(files[i]), true);
                            }
                            // The recursive delete removes the old folder together with everything
                            // under it once the copy loop has finished.
                            System.IO.Directory.Delete(System.Configuration.ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "ProductImages\\" + OldSupplierID + "\\" + OldProductIdManual, true);
                        }
                    }
                }
                

                // Runs for every product that gets this far, added, updated or imported, after the
                // procedure call and any folder work.
                WarehouseIntegrationProduct warehouseIntegrationProduct = new WarehouseIntegrationProduct();

                // Receives the same product object, including the Action values that the Delete
                // and Add cascades above wrote onto its children.
                warehouseIntegrationProduct.AddOrUpdateWarehouseProductToVendorQueue(product);

                // Set only after every earlier step has finished without throwing.
                OperationSucceeded = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on every path, so the connection is closed whether the method returns
                // normally, fails validation or throws from the database, file system or warehouse
                // call.
                CloseConnection(cn);
            }
            // At this point the value can only be true, because every failure after the null check
            // leaves through an exception.
            return OperationSucceeded;
        }

        /// <summary>
        /// Checks whether a product code can be used as a single folder name. The name must be
        /// non-empty, must still have characters after trailing dots and spaces are trimmed, and
        /// must contain none of the platform's invalid file name characters. For example "AB-100"
        /// passes, ".. " trims to nothing and fails, and "AB/100" fails because '/' is an invalid
        /// file name character.
        /// </summary>
        private static bool IsImageFolderName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && name.TrimEnd('.', ' ').Length > 0
                && name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
        }
    }
}
