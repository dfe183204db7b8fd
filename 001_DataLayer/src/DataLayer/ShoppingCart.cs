/*
 * Reads, saves and deletes shopping cart items through SQL Server stored procedures, and turns the
 * multi-table result sets they return into ShoppingCartItem objects. GetShoppingCartItems,
 * AddUpdateShoppingCartItems and DeleteShoppingCartItems follow the same path: build a
 * stored-procedure command, map the 28 positional result sets (Table through Table27) to names,
 * fill a DataSet, read the ShoppingCartID output parameter and, if it holds a value, pass the
 * DataSet to ProcessDataSet. ProcessDataSet builds one item per row of "ShoppingCartItems",
 * attaches related rows through the smaller Process* helpers, then works out prices, delivery
 * dates, default logos and completion flags. DeleteExpiredDraftShoppingCartItems and
 * GetShippingMethods are standalone calls.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Models;
using System.Configuration;

namespace DataLayer
{
    /// <summary>
    /// Data-access counterpart of Models.ShoppingCart. Each database method takes a connection from
    /// the inherited OpenConnection and passes it to CloseConnection in a finally block. That call
    /// therefore runs on normal return, on an early return and when an exception propagates.
    /// </summary>
    public class ShoppingCart : BaseClass
    {
        public ShoppingCart() { }

        /// <summary>
        /// Only languageCode and customerID are sent unconditionally; every nullable argument is
        /// added to the command only when it holds a value. An empty list comes back when the
        /// procedure leaves the ShoppingCartID output null. A null or false
        /// returnOnlyValidCheckedVisibleCompleteItems makes ProcessDataSet keep incomplete items as
        /// well as complete ones.
        /// </summary>
        public List<ShoppingCartItem> GetShoppingCartItems(String languageCode, Int32? userID, String userBrowserID, Int32 customerID, Int32? currencyID, Int32? shoppingCartItemID, List<int> shoppingCartItemIDs, bool includeVAT, bool? returnOnlyValidCheckedVisibleCompleteItems, bool? returnOnlyVisibleItems)
        {
            List<ShoppingCartItem> shoppingCartItems = new List<ShoppingCartItem>();
            DataSet ds = new DataSet();
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetShoppingCartItems]";
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));


                // Parameters without a value are left off the command instead of being sent as
                // DBNull. userID and userBrowserID are independent, so the cart can be identified
                // by either, both or neither.
                if (userID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("UserID", userID));
                if(userBrowserID != null)
                    cmd.Parameters.Add(new SqlParameter("UserBrowserID", userBrowserID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                
                if (currencyID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("CurrencyID", currencyID));
                if (shoppingCartItemID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("ShoppingCartItemID", shoppingCartItemID));
                if (returnOnlyValidCheckedVisibleCompleteItems.HasValue)
                    cmd.Parameters.Add(new SqlParameter("ReturnOnlyValidCheckedVisibleCompleteItems", returnOnlyValidCheckedVisibleCompleteItems));
                if (returnOnlyVisibleItems.HasValue)
                    cmd.Parameters.Add(new SqlParameter("ReturnOnlyVisibleItems", returnOnlyVisibleItems));


                // A null list sends no ShoppingCartItemIDs parameter at all, while an empty list
                // sends an empty table, so the two cases reach the procedure differently. The
                // column is added without a type, so DataTable stores each ID as a string, for
                // example 42 becomes "42".
                if (shoppingCartItemIDs != null)
                {
                    DataTable shoppingCartItemIDTable = new DataTable("ShoppingCartItems");
                    shoppingCartItemIDTable.Columns.Add("ShoppingCartItemID");
                    foreach (int shoppingCartItemIDInt in shoppingCartItemIDs)
                    {
                        shoppingCartItemIDTable.Rows.Add(shoppingCartItemIDInt);
                    }
                    var tvp = cmd.Parameters.AddWithValue("ShoppingCartItemIDs", shoppingCartItemIDTable);
                    // Marks the DataTable as a table-valued parameter so the rows travel to the
                    // procedure as one table rather than a scalar.
                    tvp.SqlDbType = SqlDbType.Structured;
                }


                // This output parameter is the only signal the method checks to decide whether a
                // cart was found. Its value can be read only after Fill below has consumed all
                // result sets.
                SqlParameter ShoppingCartIDForGet = cmd.Parameters.Add(new SqlParameter("ShoppingCartID", SqlDbType.Int));
                ShoppingCartIDForGet.Direction = ParameterDirection.Output;


                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                // Result sets are named purely by their position in the procedure's output. If the
                // procedure adds, drops or reorders a result set, every later name shifts, and
                // ProcessDataSet reads the wrong data. A missing table makes ds.Tables[name]
                // return null, which then fails at its first Select. This block is repeated in
                // AddUpdateShoppingCartItems and DeleteShoppingCartItems, and the three copies
                // must stay identical because all of them feed ProcessDataSet.
                adapter.TableMappings.Add("Table", "ShoppingCartItems");
                
                adapter.TableMappings.Add("Table1", "ShoppingCartItemLogos");
                adapter.TableMappings.Add("Table2", "ShoppingCartItemLogoColors");

                adapter.TableMappings.Add("Table3", "ShoppingCartItemProductAdditionalCosts");
                adapter.TableMappings.Add("Table4", "ShoppingCartItemProductAdditionalCostOptions");

                adapter.TableMappings.Add("Table5", "ShoppingCartItemProductionLineAdditionalCosts");
                adapter.TableMappings.Add("Table6", "ShoppingCartItemProductionLineAdditionalCostOptions");

                adapter.TableMappings.Add("Table7", "ShoppingCartItemProductProperties");
                adapter.TableMappings.Add("Table8", "ShoppingCartItemProductOptions");

                adapter.TableMappings.Add("Table9", "ShoppingCartItemProductSizes");

                adapter.TableMappings.Add("Table10", "ProductSizesForProductsNotInBatch");
                adapter.TableMappings.Add("Table11", "ProductColorsForProductsNotInBatch");
                adapter.TableMappings.Add("Table12", "ProductBatchColors");
                adapter.TableMappings.Add("Table13", "ProductBatchColorsFutureStocks");
                adapter.TableMappings.Add("Table14", "ProductBatchColorsAvailableSizes");
                adapter.TableMappings.Add("Table15", "ProductBatchSizes");
                adapter.TableMappings.Add("Table16", "ProductBatchSizesFutureStocks");
                adapter.TableMappings.Add("Table17", "ProductFutureStocks");

                adapter.TableMappings.Add("Table18", "ProductLogoPositions");
                adapter.TableMappings.Add("Table19", "ProductLogoMaxAreas");
                adapter.TableMappings.Add("Table20", "ProductLogoTypes");

                adapter.TableMappings.Add("Table21", "ProductPrices");
                adapter.TableMappings.Add("Table22", "ProductionLinePrices");

                adapter.TableMappings.Add("Table23", "ProductPrintPrices");
                adapter.TableMappings.Add("Table24", "ProductionLinePrintPrices");

                adapter.TableMappings.Add("Table25", "CustomerProductFixedLogos");

                adapter.TableMappings.Add("Table26", "ProductImagesForProductsNotInBatch");
                adapter.TableMappings.Add("Table27", "ProductBatchImages");

                // Fill opens a reader on the command, loads every result set into ds under the
                // mapped names, and closes the reader. Closing the reader is what makes the output
                // parameter readable.
                adapter.Fill(ds);



                // The "as int?" conversion turns a DBNull output into null rather than throwing.
                // In that case the empty list is returned and the finally block still closes the
                // connection.
                int? ResultID = ShoppingCartIDForGet.Value as int?;
                if (ResultID == null)
                    return shoppingCartItems;

                // The nullable flag is collapsed here: only an explicit true filters the result
                // down to complete items. Null and false both keep every item.
                shoppingCartItems = ProcessDataSet(ds, includeVAT, (returnOnlyValidCheckedVisibleCompleteItems.HasValue && returnOnlyValidCheckedVisibleCompleteItems.Value));

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs after the early empty return, after normal completion and while an
                // exception propagates.
                CloseConnection(cnn);
            }

            return shoppingCartItems;
        }


        /// <summary>
        /// Builds the item list from a DataSet shaped by the table mappings above, and needs every
        /// mapped table to be present. Child rows are attached by filtering the named tables with
        /// DataTable.Select on ShoppingCartItemID, ProductID or ProductBatchID. The order of steps
        /// matters: VAT is zeroed before any price is built, ProductionLineID is cleared before the
        /// price branch is chosen, and future-stock dates are clamped before earliest delivery
        /// dates are computed. The completion check comes last because it counts the placeholder
        /// logos added earlier.
        /// </summary>
        public List<ShoppingCartItem> ProcessDataSet(DataSet ds, bool includeVAT, bool returnOnlyCompleteItems)
        {
            List<ShoppingCartItem> shoppingCartItems = new List<ShoppingCartItem>();

            foreach (DataRow dr in ds.Tables["ShoppingCartItems"].Rows)
            {
                // Nullable integer columns are unboxed directly, so those columns must hold Int32
                // or DBNull. The Convert calls accept other numeric types but need non-null
                // values. A null VATPercentage becomes 0. ImageName is cast straight to string, so
                // it must be present. For example, SupplierID 12, ProductIdManual "AB1" and
                // ImageName "x.jpg" give the FilesURL40 setting followed by
                // "ProductImages/12/AB1/x.jpg". isFixedLogo starts false and is set later from the
                // fixed-logo and print-price rows.
                ShoppingCartItem item = new ShoppingCartItem()
                    {
                        ShoppingCartItemID = Convert.ToInt32(dr["ShoppingCartItemID"]),
                        ProductID = Convert.ToInt32(dr["ProductID"]),
                        SupplierID = Convert.ToInt32(dr["SupplierID"]),
                        ParentProductID = dr["ParentProductID"] != DBNull.Value ? (Int32?)dr["ParentProductID"] : null,
                        StockParentProductID = dr["StockParentProductID"] != DBNull.Value ? (Int32?)dr["StockParentProductID"] : null,

                        ProductBatchID = dr["ProductBatchID"] != DBNull.Value ? (Int32?)dr["ProductBatchID"] : null,

                        ProductionLineID = dr["ProductionLineID"] != DBNull.Value ? (Int32?)dr["ProductionLineID"] : null,

                        DeliveryDate = (DateTime?)dr["DeliveryDate"],
                        OrderedQuantity = Convert.ToInt32(dr["OrderedQuantity"]),
                        ProductColorID = dr["ProductColorID"] != DBNull.Value ? (Int32?)dr["ProductColorID"] : null,
                        isExpressOrder = Convert.ToBoolean(dr["isExpressOrder"]),
                        isSampleWithoutLogo = Convert.ToBoolean(dr["isSampleWithoutLogo"]),
                        isSampleWithLogo = Convert.ToBoolean(dr["isSampleWithLogo"]),
                        isProceedWithoutLogo = Convert.ToBoolean(dr["isProceedWithoutLogo"]),
                        Comment = dr["Comment"] == DBNull.Value ? null : dr["Comment"].ToString(),
                        isChecked = Convert.ToBoolean(dr["isChecked"]),
                        isJoinOrder = Convert.ToBoolean(dr["isJoinOrder"]),

                        isInitialStepCompleted = Convert.ToBoolean(dr["isInitialStepCompleted"]),
                        isDeliveryTimeCompleted = Convert.ToBoolean(dr["isDeliveryTimeCompleted"]),
                        isColorStepCompleted = Convert.ToBoolean(dr["isColorStepCompleted"]),
                        isSizesStepCompleted = Convert.ToBoolean(dr["isSizesStepCompleted"]),
                        isAdditionalCostsStepCompleted = Convert.ToBoolean(dr["isAdditionalCostsStepCompleted"]),
                        isProductPropertiesStepCompleted = Convert.ToBoolean(dr["isProductPropertiesStepCompleted"]),
                        isLogosStepCompleted = Convert.ToBoolean(dr["isLogosStepCompleted"]),

                        ProductIdManual = dr["ProductIdManual"].ToString(),
                        ProductName = dr["ProductName"].ToString(),
                        ProductUnitName = dr["ProductUnitName"].ToString(),
                        ProductImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + (string)dr["ImageName"],

                        StockBalance = dr["StockBalance"] != DBNull.Value ? (Int32?)dr["StockBalance"] : null,
                        ProductColorCode = dr["ProductColorCode"] == DBNull.Value ? null : dr["ProductColorCode"].ToString(),
                        ProductColorName = dr["ProductColorName"] == DBNull.Value ? null : dr["ProductColorName"].ToString(),

                        isInternalStockProduct = Convert.ToBoolean(dr["isInternalStockProduct"]),

                        MinimumOrder = Convert.ToInt32(dr["MinimumOrder"]),
                        DeliveryWeeksFrom = Convert.ToInt32(dr["DeliveryWeeksFrom"]),
                        DeliveryWeeksTo = Convert.ToInt32(dr["DeliveryWeeksTo"]),
                        PiecesPerUnit = Convert.ToInt32(dr["PiecesPerUnit"]),
                        FixedUnits = Convert.ToBoolean(dr["FixedUnits"]),
                        UnitsPerCarton = dr["UnitsPerCarton"] != DBNull.Value ? (int?)dr["UnitsPerCarton"] : null,
                        SampleWithoutLogoDeliveryDays = dr["SampleWithoutLogoDeliveryDays"] != DBNull.Value ? (int?)dr["SampleWithoutLogoDeliveryDays"] : null,
                        SampleWithLogoDeliveryDays = dr["SampleWithLogoDeliveryDays"] != DBNull.Value ? (int?)dr["SampleWithLogoDeliveryDays"] : null,

                        ProductionLineOrderedQuantity = dr["ProductionLineOrderedQuantity"] != DBNull.Value ? (Int32?)dr["ProductionLineOrderedQuantity"] : null,

                        VATPercentageToInclude = dr["VATPercentage"] != DBNull.Value ? (Double?)dr["VATPercentage"] : (Double?)0,
                        isProductDeleted = Convert.ToBoolean(dr["isProductDeleted"]),
                        isExpired = Convert.ToBoolean(dr["isExpired"]),
                        isDeliveryDateCorrected = Convert.ToBoolean(dr["isDeliveryDateCorrected"]),
                        isDisabled = Convert.ToBoolean(dr["isDisabled"]),
                        RelatedItemID = dr["RelatedItemID"] != DBNull.Value ? (int?)dr["RelatedItemID"] : null,
                        isVisible = Convert.ToBoolean(dr["isVisible"]),

                        isFixedLogo = false
                    };


                // Both logo tables are filtered by this item's ShoppingCartItemID. The colour rows
                // are passed for the whole item, and ProcessShoppingCartItemLogos then matches
                // them to each logo by ShoppingCartItemLogoID.
                item.Logos = ProcessShoppingCartItemLogos(ds.Tables["ShoppingCartItemLogos"].Select(String.Format("ShoppingCartItemID = {0}", (Int32)dr["ShoppingCartItemID"])), ds.Tables["ShoppingCartItemLogoColors"].Select(String.Format("ShoppingCartItemID = {0}", (Int32)dr["ShoppingCartItemID"])));
                
                //special logo name (we should not throw the whole file name out in email...)
                foreach (ShoppingCartItemLogo logo in item.Logos)
                {
                    // FileNameOriginal becomes everything after the first underscore. For example,
                    // "123_logo_v2.png" gives "logo_v2.png", and a name without an underscore is
                    // kept whole. A logo with a null FileName leaves FileNameOriginal unset.
                    if (logo.FileName != null)
                    {
                        if (logo.FileName.IndexOf("_") != -1)
                        {
                            try
                            {
                                logo.FileNameOriginal = logo.FileName.Substring(logo.FileName.IndexOf("_") + 1);
                            }
                            catch
                            {
                                logo.FileNameOriginal = logo.FileName;
                            }
                        }
                        else
                        {
                            logo.FileNameOriginal = logo.FileName;
                        }
                    }
                }


                // Each property comes with its own options and a SelectedOptionID taken from the
                // first option flagged as selected.
                item.ProductProperties = ProcessShoppingCartItemProductProperties(ds.Tables["ShoppingCartItemProductProperties"].Select(String.Format("ShoppingCartItemID = {0}", (Int32)dr["ShoppingCartItemID"])), ds.Tables["ShoppingCartItemProductOptions"].Select(String.Format("ShoppingCartItemID = {0}", (Int32)dr["ShoppingCartItemID"])));


                //available logo positions
                LogoPositions logoPositions = new LogoPositions();
                // Logo positions, max areas and types are filtered by ProductID rather than by
                // cart item, so two cart items for the same product receive the same sets. Later
                // default-logo selection reads these lists.
                item.ProductLogoPositions = logoPositions.ProcessProductDataRows(ds.Tables["ProductLogoPositions"].Select(String.Format("ProductID = {0}", (Int32)dr["ProductID"])));

                //available logo max areas
                LogoMaxAreas logoMaxAreas = new LogoMaxAreas();
                item.ProductLogoMaxAreas = logoMaxAreas.ProcessProductDataRows(ds.Tables["ProductLogoMaxAreas"].Select(String.Format("ProductID = {0}", (Int32)dr["ProductID"])));

                //available logo types
                LogoTypes logoTypes = new LogoTypes();
                item.ProductLogoTypes = logoTypes.ProcessProductDataRows(ds.Tables["ProductLogoTypes"].Select(String.Format("ProductID = {0}", (Int32)dr["ProductID"])));



                // This must stay ahead of every price step below. ProductPrices, print prices and
                // additional costs all read VATPercentageToInclude, so with includeVAT false they
                // are all built with 0 percent.
                if (!includeVAT)
                    item.VATPercentageToInclude = 0;



                // The colour code string is split on commas without trimming: "red, blue" becomes
                // "red" and " blue". A null or whitespace code leaves an empty list rather than
                // null.
                item.ProductColorCodes = new List<string>();
                if (!String.IsNullOrWhiteSpace(item.ProductColorCode))
                {
                    String[] colorCodeList = item.ProductColorCode.Split(",".ToCharArray());
                    if (colorCodeList.Length > 0)
                    {
                        foreach (String colorCode in colorCodeList)
                        {
                            item.ProductColorCodes.Add(colorCode);
                        }
                    }
                    
                }


                // Clearing ProductionLineID here sends expired items and internal stock products
                // down the product-price branch further on instead of the production-line branch.
                // Setting ProductionLineOrderedQuantity to 0 keeps the later quantity sums defined
                // for internal stock products.
                if(item.isExpired == true)
                    item.ProductionLineID = null;
                if (item.isInternalStockProduct == true)
                {
                    item.ProductionLineID = null;
                    item.ProductionLineOrderedQuantity = 0;
                }






                // The column is cast straight to bool, so it must not be DBNull. When it is true
                // and the item is an internal stock product, delivery "weeks" count as single
                // days. For example, DeliveryWeeksTo 3 gives 3 days instead of 21.
                var treatDeliveryWeeksAsDaysForISPs = (bool)dr["TreatDeliveryWeeksAsDaysForISPs"];


                //Without batch
                if (item.ProductBatchID == null)
                {
                    // Without a batch, future stock comes from the product-level table. Any entry
                    // dated before today is moved to today and flagged isExpired, so later date
                    // arithmetic never starts in the past. For example, an arrival two days ago
                    // counts as arriving today.
                    item.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ProductFutureStocks"].Select(String.Format("ProductID = {0}", (Int32)dr["ProductID"])), null, null);

                    foreach (Product_FutureStock fs in item.ProductFutureStock)
                    {
                        if (fs.Date != null && fs.Date.Value.Date < DateTime.Now.Date)
                        {
                            fs.Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                            fs.isExpired = true;
                        }
                    }

                    // Plain product sizes are converted into the batch-size shape by using the
                    // stock balance and the product future stock. The temporary list is then
                    // cleared so it does not stay on the returned item. Colours are converted next
                    // and receive the converted sizes, so this order is required.
                    item.TempProductSizes = new ProductSizes().ProcessProductDataRows(ds.Tables["ProductSizesForProductsNotInBatch"].Select(String.Format("ProductID = {0}", (Int32)dr["ProductID"])));
                    item.ProductSizes = new Products().ConvertSizesToBatchSizes(item.TempProductSizes, item.ProductIdManual, item.ProductImageURL, item.StockBalance, item.ProductFutureStock);
                    item.TempProductSizes = null;


                    item.TempProductColors = new ProductColors().ProcessProductDataRows(ds.Tables["ProductColorsForProductsNotInBatch"].Select(String.Format("ProductID = {0}", item.ProductID)));
                    item.ProductColors = new Products().ConvertColorsToBatchColors(item.TempProductColors, item.ProductIdManual, item.ProductImageURL, item.StockBalance, item.ProductFutureStock, item.ProductSizes);
                    item.TempProductColors = null;


                    // SupplierID is cast to int here; the image rows are filtered by ProductID,
                    // and the helper receives the supplier and ProductIdManual as well.
                    item.ProductImages = new ProductImages().ProcessProductDataRows(ds.Tables["ProductImagesForProductsNotInBatch"].Select(String.Format("ProductID = {0}", (Int32)dr["ProductID"])), null, null, false, (int)item.SupplierID, item.ProductIdManual);
                }
                else
                {
                    // With a batch, sizes and colours come from the batch tables keyed by
                    // ProductBatchID. Each has its own future-stock rows, and colours also get the
                    // sizes available in that colour.
                    item.ProductSizes = new ProductSizes().ProcessProductBatchSizesDataSet(ds.Tables["ProductBatchSizes"].Select(String.Format("ProductBatchID = {0}", item.ProductBatchID.Value)), ds.Tables["ProductBatchSizesFutureStocks"].Select(String.Format("ProductBatchID = {0}", item.ProductBatchID.Value)));
                    item.ProductColors = new ProductColors().ProcessProductBatchColorsDataSet(ds.Tables["ProductBatchColors"].Select(String.Format("ProductBatchID = {0}", item.ProductBatchID.Value)), ds.Tables["ProductBatchColorsFutureStocks"].Select(String.Format("ProductBatchID = {0}", item.ProductBatchID.Value)), ds.Tables["ProductBatchColorsAvailableSizes"].Select(String.Format("ProductBatchID = {0}", item.ProductBatchID.Value)));

                    
                    // Clamps past batch-size arrival dates to today and flags them isExpired,
                    // matching the non-batch branch above.
                    foreach (ProductBatchSize size in item.ProductSizes)
                    {
                        if(size.ProductFutureStock != null)
                        {
                            foreach(Product_FutureStock fs in size.ProductFutureStock)
                            {
                                if (fs.Date != null && fs.Date.Value.Date < DateTime.Now.Date)
                                {
                                    fs.Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                                    fs.isExpired = true;
                                }
                            }
                        }
                    }

                    // Applies the same past-date clamp to each batch colour's own future stock.
                    foreach (ProductBatchColor color in item.ProductColors)
                    {
                        if (color.ProductFutureStock != null)
                        {
                            foreach (Product_FutureStock fs in color.ProductFutureStock)
                            {
                                if (fs.Date != null && fs.Date.Value.Date < DateTime.Now.Date)
                                {
                                    fs.Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                                    fs.isExpired = true;
                                }
                            }
                        }
                        // Each available size of a colour gets the future stock of the matching
                        // batch size, narrowed to the available size's ProductID. The new list
                        // holds the same Product_FutureStock objects, so later changes to those
                        // entries show in both places. A matched size needs a non-null
                        // ProductFutureStock.
                        if (color.AvailableSizes != null)
                        {
                            foreach (ProductBatchSize avsize in color.AvailableSizes)
                            {
                                var size = item.ProductSizes.FirstOrDefault(x =>  x.ProductSizeID == avsize.ProductSizeID);
                                if(size != null)
                                {
                                    avsize.ProductFutureStock = size.ProductFutureStock.Where(x => x.ProductID == avsize.ProductID).ToList();
                                }
                            }
                        }
                    }

                    // A batch with neither colours nor sizes falls back to the product-level
                    // future stock. Otherwise item.ProductFutureStock stays as the model left it,
                    // which is why the product-level loop further down checks it for null.
                    if (item.ProductColors.Count == 0 && item.ProductSizes.Count == 0 )
                    {
                        item.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ProductFutureStocks"].Select(String.Format("ProductID = {0}", (Int32)dr["ProductID"])), null, null);
                    }


                    item.ProductImages = new ProductImages().ProcessProductDataRowsForBatchProduct(ds.Tables["ProductBatchImages"].Select(String.Format("ProductBatchID = {0}", item.ProductBatchID.Value)));
                }



                // Splits the images into two sets. Images with ShowInProductDetails false go to
                // the logo-position list, and ProductImages keeps only those with true. The logo
                // list must be built before ProductImages is replaced. ProductImages must be
                // non-null at this point.
                item.ProductImagesForLogoPositions = new List<ProductImage>();
                foreach (ProductImage im in item.ProductImages)
                {
                    if (im.ShowInProductDetails == false)
                        item.ProductImagesForLogoPositions.Add(im);
                }
                item.ProductImages = item.ProductImages.Where(x => x.ShowInProductDetails == true).ToList();




                //Combine future stocks
                foreach (ProductBatchColor color in item.ProductColors)
                {
                    // Merges future-stock entries that share a Date by adding each later Value
                    // into the first entry with that date. For example, (d1,10), (d2,5), (d1,3)
                    // becomes (d1,13), (d2,5). Entries with a null Date count as equal to each
                    // other and merge too. This assumes every colour has a non-null
                    // ProductFutureStock list.
                    var FutureStock = new List<Product_FutureStock>();
                    foreach (Product_FutureStock fs in color.ProductFutureStock)
                    {
                        if (FutureStock.FirstOrDefault(x => x.Date == fs.Date) == null)
                        {
                            FutureStock.Add(fs);
                        }
                        else
                        {
                            var sameEDD = FutureStock.First(x => x.Date == fs.Date);
                            sameEDD.Value += fs.Value;
                        }
                    }

                    color.ProductFutureStock = FutureStock;
                    // Total of the merged values; with the example above this is 18.
                    color.TotalFutureStockQuantity = color.ProductFutureStock.Sum(x => x.Value);
                }



                //Change EarliestDelColors to EarliestDeliveryDates for FutureStock
                foreach (ProductBatchSize size in item.ProductSizes)
                {
                    // Each batch size's arrival with a date and a positive quantity gets an
                    // earliest delivery date: the arrival plus DeliveryWeeksFrom for express
                    // orders with DeliveryWeeksFrom above 0, otherwise plus DeliveryWeeksTo, at 7
                    // days per week or 1 under the internal-stock rule. For example, arrival D,
                    // not express, DeliveryWeeksTo 2 gives D plus 14 days. Every size needs a
                    // non-null ProductFutureStock.
                    foreach (Product_FutureStock fs in size.ProductFutureStock)
                    {
                        if (fs.Date != null && fs.Value != null && fs.Value > 0)
                        {
                            if (item.isExpressOrder == true && item.DeliveryWeeksFrom > 0)
                            {
                                fs.EarliestDeliveryDate = fs.Date.Value.AddDays((treatDeliveryWeeksAsDaysForISPs && item.isInternalStockProduct == true ? 1 : 7) * item.DeliveryWeeksFrom.Value);
                            }
                            else
                            {
                                fs.EarliestDeliveryDate = fs.Date.Value.AddDays((treatDeliveryWeeksAsDaysForISPs && item.isInternalStockProduct == true ? 1 : 7) * item.DeliveryWeeksTo.Value);
                            }
                        }
                    }
                }

                // Applies the same earliest-delivery formula to colour-level stock. Entries shared
                // with available sizes are simply recomputed with the same inputs, so the result
                // does not change.
                foreach (ProductBatchColor color in item.ProductColors)
                {                   
                    foreach (Product_FutureStock fs in color.ProductFutureStock)
                    {
                        if (fs.Date != null && fs.Value != null && fs.Value > 0)
                        {
                            if (item.isExpressOrder == true && item.DeliveryWeeksFrom > 0)
                            {
                                fs.EarliestDeliveryDate = fs.Date.Value.AddDays((treatDeliveryWeeksAsDaysForISPs && item.isInternalStockProduct == true ? 1 : 7) * item.DeliveryWeeksFrom.Value);
                            }
                            else
                            {
                                fs.EarliestDeliveryDate = fs.Date.Value.AddDays((treatDeliveryWeeksAsDaysForISPs && item.isInternalStockProduct == true ? 1 : 7) * item.DeliveryWeeksTo.Value);
                            }
                        }
                    }

                    // Available sizes are handled separately because their lists were built from
                    // the batch sizes' entries but filtered per ProductID. Each list needs to be
                    // non-null once AvailableSizes exists.
                    if(color.AvailableSizes != null)
                    {
                        foreach (ProductBatchSize size in color.AvailableSizes)
                        {
                            foreach (Product_FutureStock fs in size.ProductFutureStock)
                            {
                                if (fs.Date != null && fs.Value != null && fs.Value > 0)
                                {
                                    if (item.isExpressOrder == true && item.DeliveryWeeksFrom > 0)
                                    {
                                        fs.EarliestDeliveryDate = fs.Date.Value.AddDays((treatDeliveryWeeksAsDaysForISPs && item.isInternalStockProduct == true ? 1 : 7) * item.DeliveryWeeksFrom.Value);
                                    }
                                    else
                                    {
                                        fs.EarliestDeliveryDate = fs.Date.Value.AddDays((treatDeliveryWeeksAsDaysForISPs && item.isInternalStockProduct == true ? 1 : 7) * item.DeliveryWeeksTo.Value);
                                    }
                                }
                            }
                        }
                    }
                }

                // Product-level stock is set only in the non-batch case or the empty-batch
                // fallback, so it can be null here.
                if (item.ProductFutureStock != null)
                {
                    foreach (Product_FutureStock fs in item.ProductFutureStock)
                    {
                        if (fs.Date != null && fs.Value != null && fs.Value > 0)
                        {
                            if (item.isExpressOrder == true && item.DeliveryWeeksFrom > 0)
                            {
                                fs.EarliestDeliveryDate = fs.Date.Value.AddDays((treatDeliveryWeeksAsDaysForISPs && item.isInternalStockProduct == true ? 1 : 7) * item.DeliveryWeeksFrom.Value);
                            }
                            else
                            {
                                fs.EarliestDeliveryDate = fs.Date.Value.AddDays((treatDeliveryWeeksAsDaysForISPs && item.isInternalStockProduct == true ? 1 : 7) * item.DeliveryWeeksTo.Value);
                            }
                        }
                    }
                }





                //Merge ShoppingCartItemProductSizes with ProductSizes
                List<ShoppingCartItemProductSize> selectedProductSizes = ProcessShoppingCartItemProductSizes(ds.Tables["ShoppingCartItemProductSizes"].Select(String.Format("ShoppingCartItemID = {0}", (Int32)dr["ShoppingCartItemID"])));
                // Copies the saved quantity and delivery date of each selected size onto the
                // offered sizes. Without colours they go onto item.ProductSizes; with colours,
                // only onto the chosen colour's AvailableSizes. Select with ToList is used just to
                // run the lambda, and its result is discarded. A saved size whose colour is
                // missing or not found is not carried over.
                foreach (ShoppingCartItemProductSize size in selectedProductSizes)
                {
                    if (item.ProductColors == null || item.ProductColors.Count == 0)
                    {
                        item.ProductSizes.Select(x =>
                        {
                            if (x.ProductSizeID == size.ProductSizeID)
                            {
                                x.OrderedQuantity = size.OrderedQuantity.Value;
                                x.SelectedDeliveryDate = size.SelectedDeliveryDate;
                            }
                            return x;
                        }).ToList();
                    }
                    else
                    {
                        if (item.ProductColorID != null)
                        {
                            var selectedProductColor = item.ProductColors.FirstOrDefault(x => x.ProductColorID == item.ProductColorID);
                            if (selectedProductColor != null && selectedProductColor.AvailableSizes != null)
                            {
                                selectedProductColor.AvailableSizes.Select(x =>
                                {
                                    if (x.ProductSizeID == size.ProductSizeID)
                                    {
                                        x.OrderedQuantity = size.OrderedQuantity.Value;
                                        x.SelectedDeliveryDate = size.SelectedDeliveryDate;
                                    }
                                    return x;
                                }).ToList();
                            }
                        }
                    }
                }






                //Product Prices
                DataRow[] rowPrintPrices;
                // A null ProductionLineID, including one cleared above for expired or internal
                // stock items, takes prices, print prices and additional costs from the product
                // tables. Otherwise they come from the production-line tables. In both branches
                // print prices are filtered by this cart item, and VATPercentageToInclude is
                // passed through, which is already 0 when includeVAT is false.
                if (item.ProductionLineID == null)
                {
                    ProductPrices productPrices = new ProductPrices();
                    item.ProductPrices = productPrices.ProcessProductPreviewDataRows(ds.Tables["ProductPrices"].Select(String.Format("ProductID = {0}", item.ProductID)), (double)item.VATPercentageToInclude);

                    rowPrintPrices = ds.Tables["ProductPrintPrices"].Select(String.Format("ShoppingCartItemID = {0}", item.ShoppingCartItemID));

                    item.AdditionalCosts = ProcessShoppingCartItemAdditionalCosts(ds.Tables["ShoppingCartItemProductAdditionalCosts"].Select(String.Format("ShoppingCartItemID = {0}", (Int32)dr["ShoppingCartItemID"])), ds.Tables["ShoppingCartItemProductAdditionalCostOptions"].Select(String.Format("ShoppingCartItemID = {0}", (Int32)dr["ShoppingCartItemID"])), (double)item.VATPercentageToInclude);
                }
                else
                {
                    ProductPrices productionLinePrices = new ProductPrices();
                    item.ProductPrices = productionLinePrices.ProcessProductPreviewDataRows(ds.Tables["ProductionLinePrices"].Select(String.Format("ProductionLineID = {0}", item.ProductionLineID)), (double)item.VATPercentageToInclude);

                    rowPrintPrices = ds.Tables["ProductionLinePrintPrices"].Select(String.Format("ShoppingCartItemID = {0}", item.ShoppingCartItemID));

                    item.AdditionalCosts = ProcessShoppingCartItemAdditionalCosts(ds.Tables["ShoppingCartItemProductionLineAdditionalCosts"].Select(String.Format("ShoppingCartItemID = {0}", (Int32)dr["ShoppingCartItemID"])), ds.Tables["ShoppingCartItemProductionLineAdditionalCostOptions"].Select(String.Format("ShoppingCartItemID = {0}", (Int32)dr["ShoppingCartItemID"])), (double)item.VATPercentageToInclude);

                }




                // When fixed logos exist for this item, the item becomes a fixed-logo item and its
                // print prices are narrowed to rows matching each fixed logo's type, number of
                // colours, position and max area. For example, a fixed logo (type 3, 2 colours,
                // position 5, no area) keeps only print prices with exactly those values. Two
                // fixed logos matching the same print-price row add that row twice.
                DataRow[] rowFixedLogos = ds.Tables["CustomerProductFixedLogos"].Select(String.Format("ShoppingCartItemID = {0}", item.ShoppingCartItemID));
                if (rowFixedLogos.Any())
                {
                    item.isFixedLogo = true;

                    List<DataRow> drListNewFixedLogo = new List<DataRow>();

                    foreach (DataRow drFL in rowFixedLogos)
                    {
                        // LogoTypeID and NumberOfColors are read as non-nullable int and must be
                        // present. Position and max area are read as int?, so two nulls compare
                        // equal and a null never matches a value.
                        var drList = rowPrintPrices.Where(x => x.Field<int>("LogoTypeID") == drFL.Field<int>("LogoTypeID") && x.Field<int>("NumberOfColors") == drFL.Field<int>("NumberOfColors") && x.Field<int?>("LogoPositionID") == drFL.Field<int?>("LogoPositionID") && x.Field<int?>("LogoMaxAreaID") == drFL.Field<int?>("LogoMaxAreaID")).ToList();
                        if(drList != null)
                            drListNewFixedLogo.AddRange(drList);
                    }

                    rowPrintPrices = drListNewFixedLogo.ToArray();


                    foreach (DataRow drFixedPrintPricer in rowPrintPrices)
                    {
                        // SetField writes into the DataSet's own rows, so ProductPrintPrices later
                        // reads isFixedLogo as true on every kept row.
                        drFixedPrintPricer.SetField<bool>("isFixedLogo", true);
                    }
                }
                else
                {
                    // Without fixed-logo rows, a print price already flagged isFixedLogo still
                    // makes the item fixed. Its print prices are then narrowed to the combination
                    // of the first such row.
                    DataRow PrintPriceWithFixedLogo = rowPrintPrices.Where(x => x.Field<bool>("isFixedLogo")).FirstOrDefault();
                    if (PrintPriceWithFixedLogo != null)
                    {
                        item.isFixedLogo = true;
                        rowPrintPrices = rowPrintPrices.Where(x => x.Field<int>("LogoTypeID") == PrintPriceWithFixedLogo.Field<int>("LogoTypeID") && x.Field<int>("NumberOfColors") == PrintPriceWithFixedLogo.Field<int>("NumberOfColors") && x.Field<int?>("LogoPositionID") == PrintPriceWithFixedLogo.Field<int?>("LogoPositionID") && x.Field<int?>("LogoMaxAreaID") == PrintPriceWithFixedLogo.Field<int?>("LogoMaxAreaID")).ToArray();
                    }
                }


                //for ProductionLineQuantity -> filter logo price info to return only one, that is actual one
                if (item.ProductionLineID != null)
                {
                    if (item.isFixedLogo == true)
                    {
                        rowPrintPrices = rowPrintPrices.Where(x => x.Field<int>("MinimumQuantity") <= (item.ProductionLineOrderedQuantity + item.OrderedQuantity) && (item.ProductionLineOrderedQuantity + item.OrderedQuantity) <= x.Field<int>("MaximumQuantity")).ToArray();
                    }
                    else
                    {
                        rowPrintPrices = rowPrintPrices.Where(x => x.Field<int>("MinimumQuantity") <= (item.OrderedQuantity) && (item.OrderedQuantity) <= x.Field<int>("MaximumQuantity")).ToArray();
                    }
                }


                //Product Print Price Info
                item.ProductPrintPrices = new ProductPrintPrices().ProcessProductPriceDataRows(rowPrintPrices, null, null, false, false, (double)item.VATPercentageToInclude);



                //filter print prices, only one single (lowest selling price)
                if (item.ProductPrintPrices != null && item.ProductPrintPrices.Count > 0)
                {
                    // Regroups the print prices by logo type, cheapest type first. Each pass finds
                    // the lowest price, moves every entry of that price's LogoTypeID into the
                    // backup list, and removes them. No entry is dropped, and each type's entries
                    // keep their relative order. For example, A10, B5, A7 becomes B5, A10, A7.
                    // Each pass removes at least one entry, so the loop ends.
                    var ProductPrintPricesBackup = new List<ProductPrintPrice>();

                    while (item.ProductPrintPrices.Count > 0)
                    {
                        decimal? minPrice = item.ProductPrintPrices.Min(x => x.Price);
                        ProductPrintPrice ppp = item.ProductPrintPrices.FirstOrDefault(x => x.Price == minPrice);
                        ProductPrintPricesBackup.AddRange(item.ProductPrintPrices.Where(x => x.LogoTypeID == ppp.LogoTypeID).ToList());
                        item.ProductPrintPrices.RemoveAll(x => x.LogoTypeID == ppp.LogoTypeID);
                    }

                    item.ProductPrintPrices = ProductPrintPricesBackup;
                }




                // The first quantity tier is relabelled with the item's MinimumOrder. For example,
                // MinimumOrder 50 makes the first tier start at 50 whatever the price row said.
                if(item.ProductPrices != null && item.ProductPrices.Count > 0)
                {
                    item.ProductPrices[0].MinimumQuantity = item.MinimumOrder;
                }




                // Saved logos take DisableLogoColors from their print price in the filtered list.
                // A logo whose PrintPriceID is no longer in that list keeps the value it already
                // had.
                foreach (ShoppingCartItemLogo scil1 in item.Logos)
                {
                    ProductPrintPrice ppp = item.ProductPrintPrices.FirstOrDefault(x => x.ProductPrintPriceID == scil1.PrintPriceID);
                    if (ppp != null)
                    {
                        scil1.DisableLogoColors = ppp.DisableLogoColors;
                    }
                }






                //if no logos in cart and there are print prices - set that no logos cart to be default item in logo manager
                if (item.Logos.Count == 0 && item.ProductPrintPrices != null && item.ProductPrintPrices.Count > 0)
                {
                    // With no saved logos but print prices available, a non-fixed item gets one
                    // empty placeholder logo. Its defaults come from the print price flagged
                    // isDefault, or else from each default logo type, position and max area on the
                    // product separately. A fixed item instead gets one prefilled logo per
                    // remaining print price, so the logo step starts populated.
                    if (item.isFixedLogo == false)
                    {
                        // The placeholder has no PrintPriceID, so AddUpdateShoppingCartItems skips
                        // it when saving. It still counts in Logos.Count for the completion check
                        // below.
                        var noLogoCartLogo = new ShoppingCartItemLogo() { isEmailLogoLater = false, OrderLogoColors = new List<String>() };

                        ProductPrintPrice Default = item.ProductPrintPrices.FirstOrDefault(x => x.isDefault == true);
                        if (Default != null)
                        {
                            item.DefaultLogoTypeID = Default.LogoTypeID;
                            item.DefaultLogoPositionID = Default.LogoPositionID;
                            item.DefaultLogoMaxAreaID = Default.LogoMaxAreaID;
                        }
                        else
                        {
                            if (item.ProductLogoTypes != null && item.ProductLogoTypes.Count > 0)
                            {
                                LogoType lt = item.ProductLogoTypes.FirstOrDefault(x => x.isDefault == true);
                                if (lt != null)
                                {
                                    item.DefaultLogoTypeID = lt.LogoTypeID;
                                }
                            }
                            if (item.ProductLogoPositions != null && item.ProductLogoPositions.Count > 0)
                            {
                                Product_LogoPosition lp = item.ProductLogoPositions.FirstOrDefault(x => x.isDefault == true);
                                if (lp != null)
                                {
                                    item.DefaultLogoPositionID = lp.LogoPositionID;
                                }
                            }
                            if (item.ProductLogoMaxAreas != null && item.ProductLogoMaxAreas.Count > 0)
                            {
                                Product_LogoMaxArea lma = item.ProductLogoMaxAreas.FirstOrDefault(x => x.isDefault == true);
                                if (lma != null)
                                {
                                    item.DefaultLogoMaxAreaID = lma.LogoMaxAreaID;
                                }
                            }
                        }

                        item.Logos.Add(noLogoCartLogo);
                    }
                    else
                    {
                        foreach (var ppp in item.ProductPrintPrices)
                        {
                            ShoppingCartItemLogo cartLogoItem = new ShoppingCartItemLogo() { isEmailLogoLater = false, OrderLogoColors = new List<string>() };
                            cartLogoItem.PrintPriceID = ppp.ProductPrintPriceID;
                            cartLogoItem.LogoTypeID = ppp.LogoTypeID;
                            cartLogoItem.NumberOfColors = ppp.NumberOfColors;
                            cartLogoItem.LogoPositionID = ppp.LogoPositionID;
                            cartLogoItem.LogoMaxAreaID = ppp.LogoMaxAreaID;
                            cartLogoItem.DisableLogoColors = ppp.DisableLogoColors;

                            item.Logos.Add(cartLogoItem);

                        }
                    }
                }



                //Earliest delivery date
                if (item.isExpressOrder == true && item.DeliveryWeeksFrom > 0) //For Express
                {
                    // The earliest delivery date starts from today: DeliveryWeeksFrom for express
                    // orders with a positive DeliveryWeeksFrom, otherwise DeliveryWeeksTo, with
                    // the same day-or-week multiplier as above.
                    item.EarliestDeliveryDate = DateTime.Now.Date.AddDays((treatDeliveryWeeksAsDaysForISPs && item.isInternalStockProduct == true ? 1 : 7) * item.DeliveryWeeksFrom.Value);
                }
                else //For In Stock
                {
                    item.EarliestDeliveryDate = DateTime.Now.Date.AddDays((treatDeliveryWeeksAsDaysForISPs && item.isInternalStockProduct == true ? 1 : 7) * item.DeliveryWeeksTo.Value);
                }

                // Items that are neither internal stock nor express get one extra day. For
                // example, DeliveryWeeksTo 2 gives today plus 14 days, then plus 1, so 15. An
                // internal-stock item under the day rule with DeliveryWeeksTo 3 gets 3 days and no
                // extra day.
                if (item.isInternalStockProduct != true && item.isExpressOrder != true)
                {
                    item.EarliestDeliveryDate = item.EarliestDeliveryDate.Value.AddDays(1);
                }
                
                // Keeps the value from before the out-of-stock shift below, so callers can see
                // both dates.
                item.EarliestDeliveryDateForNumOfDaysTillProductStart = item.EarliestDeliveryDate;



                //Set EDD for Future Stock
                if (item.StockBalance <= 0)
                {
                    List<Product_FutureStock> ProductFutureStocks = new List<Product_FutureStock>();
                    if (item.ProductColors.Count == 0 && item.ProductSizes.Count == 0 || item.ProductBatchID == null)
                    {
                        ProductFutureStocks = item.ProductFutureStock;
                    }
                    else if (item.ProductColors.Count > 0)
                    {
                        foreach (ProductBatchColor color in item.ProductColors)
                        {
                            if (color.ProductFutureStock != null)
                                ProductFutureStocks.AddRange(color.ProductFutureStock);
                        }
                    }
                    else
                    {
                        foreach (ProductBatchSize size in item.ProductSizes)
                        {
                            if (size.ProductFutureStock != null)
                                ProductFutureStocks.AddRange(size.ProductFutureStock);
                        }
                    }

                    // OrderBy places null dates first; the loop skips them and stops at the first
                    // usable arrival.
                    ProductFutureStocks = ProductFutureStocks.OrderBy(x => x.Date).ToList();
                    if (ProductFutureStocks.Any())
                    {
                        foreach (Product_FutureStock fs in ProductFutureStocks)
                        {
                            if (fs.Date != null && fs.Value > 0)
                            {
                                var NumOfDaysTillProductStart = (fs.Date.Value - DateTime.Now.Date).Days;


                                item.EarliestDeliveryDate = item.EarliestDeliveryDate.Value.AddDays(NumOfDaysTillProductStart);

                                break;
                            }
                        }
                    }
                }



                //Delivery date soonest possible
                if (item.DeliveryDate < item.EarliestDeliveryDate && !(item.isSampleWithoutLogo == true || item.isSampleWithLogo == true))
                {
                    item.DeliveryDate = item.EarliestDeliveryDate;
                    item.isJoinOrder = false;
                    item.isDeliveryDateCorrected = true;
                    item.isExpired = false;
                }


                //Sample without logo delivery date correction
                else if (item.isSampleWithoutLogo == true && item.SampleWithoutLogoDeliveryDays != null)
                {
                    // Example: with SampleWithoutLogoDeliveryDays 5, a delivery date earlier than
                    // today plus 5 is replaced by today plus 5. Later dates are left alone.
                    if (item.DeliveryDate < DateTime.Now.Date.AddDays((int)item.SampleWithoutLogoDeliveryDays))
                    {
                        item.DeliveryDate = DateTime.Now.Date.AddDays((int)item.SampleWithoutLogoDeliveryDays);
                        item.isDeliveryDateCorrected = true;
                        item.isExpired = false;
                    }
                }

                //Sample with logo delivery date correction
                else if (item.isSampleWithLogo == true && item.SampleWithLogoDeliveryDays != null)
                {
                    // Same rule using SampleWithLogoDeliveryDays for samples with a logo.
                    if (item.DeliveryDate < DateTime.Now.Date.AddDays((int)item.SampleWithLogoDeliveryDays))
                    {
                        item.DeliveryDate = DateTime.Now.Date.AddDays((int)item.SampleWithLogoDeliveryDays);
                        item.isDeliveryDateCorrected = true;
                        item.isExpired = false;
                    }
                }

                // The value of isExpired used here already reflects any clearing by the
                // delivery-date correction above.
                item.isValid = (item.isProductDeleted == false && item.isExpired == false);

                // An item is complete unless some step has content and is not marked done. Logos
                // are exempt for samples without a logo. Because the placeholder or prefilled
                // logos added above count, an item with print prices but no saved logo still needs
                // isLogosStepCompleted. AdditionalCosts and ProductProperties are always lists
                // from the helpers, so Count is safe to read.
                item.isItemCompleted = true;

                if (item.ProductColors.Count > 0 && item.isColorStepCompleted == false)
                    item.isItemCompleted = false;
                if (item.ProductSizes.Count > 0 && item.isSizesStepCompleted == false)
                    item.isItemCompleted = false;
                if (item.AdditionalCosts.Count > 0 && item.isAdditionalCostsStepCompleted == false)
                    item.isItemCompleted = false;
                if (item.ProductProperties.Count > 0 && item.isProductPropertiesStepCompleted == false)
                    item.isItemCompleted = false;
                if (item.Logos.Count > 0 && item.isLogosStepCompleted == false && item.isSampleWithoutLogo == false)
                    item.isItemCompleted = false;



                // With returnOnlyCompleteItems false every item is kept. Otherwise incomplete
                // items are left out of the result, though they were still fully built.
                if(returnOnlyCompleteItems == false || item.isItemCompleted == true)
                {
                    shoppingCartItems.Add(item);
                }
            }

            return shoppingCartItems;
        }


        /// <summary>
        /// NumberOfColors and LogoTypeID fall back to 0 when null, while PrintPriceID must be
        /// present. Each logo's colours are picked from the item's colour rows by
        /// ShoppingCartItemLogoID, which must be a non-null int in both tables.
        /// </summary>
        public List<ShoppingCartItemLogo> ProcessShoppingCartItemLogos(IEnumerable<DataRow> rowsLogos, IEnumerable<DataRow> rowsLogoColors)
        {
            List<ShoppingCartItemLogo> shoppingCartItemLogos = new List<ShoppingCartItemLogo>();
            foreach (DataRow dr in rowsLogos)
            {
                shoppingCartItemLogos.Add(new ShoppingCartItemLogo()
                {
                    PrintPriceID = Convert.ToInt32(dr["PrintPriceID"]),
                    NumberOfColors = dr["NumberOfColors"] == DBNull.Value ? 0 : Convert.ToInt32(dr["NumberOfColors"]),
                    LogoTypeID = dr["LogoTypeID"] == DBNull.Value ? 0 : Convert.ToInt32(dr["LogoTypeID"]),
                    LogoTypeName = dr["LogoTypeName"].ToString(),
                    PrintPriceDescription = dr["PrintPriceDescription"].ToString(),

                    LogoPositionID = dr["LogoPositionID"] != DBNull.Value ? (Int32?)dr["LogoPositionID"] : null,
                    LogoPositionDescription = dr["LogoPositionDescription"] == DBNull.Value ? null : dr["LogoPositionDescription"].ToString(),
                    
                    LogoMaxAreaID = dr["LogoMaxAreaID"] != DBNull.Value ? (Int32?)dr["LogoMaxAreaID"] : null,
                    LogoMaxAreaDescription = dr["LogoMaxAreaDescription"] == DBNull.Value ? null : dr["LogoMaxAreaDescription"].ToString(),
                    
                    FileName = dr["FileName"] == DBNull.Value ? null : dr["FileName"].ToString(),
                    LogoPositionComment = dr["LogoPositionComment"] == DBNull.Value ? null : dr["LogoPositionComment"].ToString(),
                    Comment = dr["Comment"] == DBNull.Value ? null : dr["Comment"].ToString(),
                    isEmailLogoLater = Convert.ToBoolean(dr["isEmailLogoLater"]),
                    OrderLogoColors = ProcessShoppingCartItemLogoColors(rowsLogoColors.Where(x => x.Field<int>("ShoppingCartItemLogoID") == (int)dr["ShoppingCartItemLogoID"]))
                });
            }
            return shoppingCartItemLogos;
        }


        /// <summary>
        /// Colours are returned as strings in row order, and an empty input gives an empty list.
        /// </summary>
        public List<String> ProcessShoppingCartItemLogoColors(IEnumerable<DataRow> rowsLogoColors)
        {
            List<String> shoppingCartItemLogoColors = new List<String>();
            foreach (DataRow dr in rowsLogoColors)
            {
                shoppingCartItemLogoColors.Add(dr["Color"].ToString());
            }
            return shoppingCartItemLogoColors;
        }


        /// <summary>
        /// isSelected is true for any positive integer. A non-null price has VAT added as price
        /// plus price × VAT / priceRoundTo, where priceRoundTo is 100, and the result is passed
        /// through Utils.LinkRound. For example, 20.00 at 25 percent gives 25.00 before rounding.
        /// SelectedOptionID comes from the first option flagged as selected. The options list is
        /// null when the cost has no option rows.
        /// </summary>
        public List<ShoppingCartItemAdditionalCost> ProcessShoppingCartItemAdditionalCosts(IEnumerable<DataRow> rowsAdditionalCosts, IEnumerable<DataRow> rowsAdditionalCostOptions, double VATPercentageToInclude)
        {
            int priceRoundTo = 100;

            List<ShoppingCartItemAdditionalCost> shoppingCartItemAdditionalCosts = new List<ShoppingCartItemAdditionalCost>();
            foreach (DataRow dr in rowsAdditionalCosts)
            {
                ShoppingCartItemAdditionalCost scaic = new ShoppingCartItemAdditionalCost()
                {
                    ProductAdditionalCostID = (Int32)dr["ProductAdditionalCostID"],
                    ProductAdditionalCostName = dr["ProductAdditionalCostName"].ToString(),
                    ProductAdditionalCostTypeID = (Int32)dr["ProductAdditionalCostTypeID"],
                    CostTypeCode = (String)dr["ProductAdditionalCostTypeCode"],
                    CostTypeName = dr["ProductAdditionalCostTypeName"] != DBNull.Value ? dr["ProductAdditionalCostTypeName"].ToString() : null,
                    isOptionalForBuyer = (Boolean)dr["isOptional"],
                    isSelected = (Int32)dr["isSelected"] > 0,
                    Price = dr["CostPriceWithFees"] != DBNull.Value ? (decimal?)dr["CostPriceWithFees"] : null,

                    AdditionalCostOptions = ProcessShoppingCartItemAdditionalCostOptions(rowsAdditionalCostOptions.Where(x => x.Field<int>("ProductAdditionalCostID") == (int)dr["ProductAdditionalCostID"]), VATPercentageToInclude)
                };

                // The cost is added before its price and selection are adjusted; the list holds
                // the same object, so those changes still show.
                shoppingCartItemAdditionalCosts.Add(scaic);


                if (scaic.Price != null)
                {
                    scaic.Price = scaic.Price + (scaic.Price * ((decimal)VATPercentageToInclude) / ((decimal)priceRoundTo));
                    scaic.Price = Utils.LinkRound(scaic.Price);
                }

                if (scaic.AdditionalCostOptions != null)
                {
                    ShoppingCartItemAdditionalCostOption Selected = scaic.AdditionalCostOptions.FirstOrDefault(x => x.isSelected != null && x.isSelected.Value);
                    if (Selected != null)
                    {
                        scaic.SelectedOptionID = Selected.ProductAdditionalCostOptionID;
                    }
                }


            }
            return shoppingCartItemAdditionalCosts;
        }


        /// <summary>
        /// Applies the same VAT rule as the costs. Returning null rather than an empty list is what
        /// AddUpdateShoppingCartItems tests when it decides whether a selected cost needs a chosen
        /// option.
        /// </summary>
        public List<ShoppingCartItemAdditionalCostOption> ProcessShoppingCartItemAdditionalCostOptions(IEnumerable<DataRow> rowsAdditionalCostOptions, double VATPercentageToInclude)
        {
            int priceRoundTo = 100;

            if (rowsAdditionalCostOptions.Any())
            {
                List<ShoppingCartItemAdditionalCostOption> shoppingCartItemAdditionalCostOptions = new List<ShoppingCartItemAdditionalCostOption>();
                foreach (DataRow dr in rowsAdditionalCostOptions)
                {
                    ShoppingCartItemAdditionalCostOption scaico = new ShoppingCartItemAdditionalCostOption()
                    {
                        ProductAdditionalCostOptionID = (Int32?)dr["ProductAdditionalCostOptionID"],
                        ProductAdditionalCostOptionName = dr["ProductAdditionalCostOptionName"].ToString(),
                        isSelected = (Int32)dr["isSelected"] > 0,
                        Price = dr["CostOptionPriceWithFees"] != DBNull.Value ? (decimal?)dr["CostOptionPriceWithFees"] : null
                    };


                    if (scaico.Price != null)
                    {
                        scaico.Price = scaico.Price + (scaico.Price * ((decimal)VATPercentageToInclude) / ((decimal)priceRoundTo));
                        scaico.Price = Utils.LinkRound(scaico.Price);
                    }

                    shoppingCartItemAdditionalCostOptions.Add(scaico);
                }
                return shoppingCartItemAdditionalCostOptions;
            }
            else
            {
                return null; //This is when user selected no additional cost (must be set to null due to 'additionalCostOptionsCount')
            }

        }


        /// <summary>
        /// Each property receives its options from the rows with the same ProductPropertyID.
        /// SelectedOptionID is left unset when no option is flagged as selected.
        /// </summary>
        public List<ShoppingCartItemProductProperty> ProcessShoppingCartItemProductProperties(IEnumerable<DataRow> rowsProductProperties, IEnumerable<DataRow> rowsProductOptions)
        {
            List<ShoppingCartItemProductProperty> shoppingCartItemProductProperties = new List<ShoppingCartItemProductProperty>();
            foreach (DataRow dr in rowsProductProperties)
            {
                ShoppingCartItemProductProperty scipp = new ShoppingCartItemProductProperty()
                {
                    ProductPropertyID = (Int32)dr["ProductPropertyID"],
                    ProductPropertyName = dr["ProductPropertyName"].ToString(),
                    ProductOptions = ProcessShoppingCartItemProductOptions(rowsProductOptions.Where(x => x.Field<int>("ProductPropertyID") == (int)dr["ProductPropertyID"]))
                };

                ShoppingCartItemProductOption Selected = scipp.ProductOptions.FirstOrDefault(x => x.isSelected != null && x.isSelected.Value == true);
                if (Selected != null)
                {
                    scipp.SelectedOptionID = Selected.ProductOptionID;
                }

                shoppingCartItemProductProperties.Add(scipp);
            }
            return shoppingCartItemProductProperties;
        }


        /// <summary>
        /// ProductOptionID, MOQ and isSelected are unboxed directly, so those columns must be
        /// non-null integers. Any positive isSelected counts as selected.
        /// </summary>
        public List<ShoppingCartItemProductOption> ProcessShoppingCartItemProductOptions(IEnumerable<DataRow> rowsProductOptions)
        {
            List<ShoppingCartItemProductOption> shoppingCartItemProductOptions = new List<ShoppingCartItemProductOption>();
            foreach (DataRow dr in rowsProductOptions)
            {
                shoppingCartItemProductOptions.Add(new ShoppingCartItemProductOption()
                {
                    ProductOptionID = (Int32)dr["ProductOptionID"],
                    ProductOptionName = dr["ProductOptionName"].ToString(),
                    MOQ = (Int32)dr["MOQ"],
                    isSelected = (Int32)dr["isSelected"] > 0
                });
            }
            return shoppingCartItemProductOptions;
        }


        /// <summary>
        /// Only SelectedDeliveryDate may be null. The other integer columns are unboxed directly,
        /// so ProcessDataSet can read OrderedQuantity.Value without a check.
        /// </summary>
        public List<ShoppingCartItemProductSize> ProcessShoppingCartItemProductSizes(IEnumerable<DataRow> rowsProductSizes)
        {
            List<ShoppingCartItemProductSize> shoppingCartItemProductSizes = new List<ShoppingCartItemProductSize>();
            foreach (DataRow dr in rowsProductSizes)
            {
                shoppingCartItemProductSizes.Add(new ShoppingCartItemProductSize()
                {
                    ProductSizeID = (Int32)dr["ProductSizeID"],
                    ProductID = (Int32)dr["ProductID"],
                    OrderedQuantity = (Int32)dr["OrderedQuantity"],
                    SelectedDeliveryDate = dr["SelectedDeliveryDate"] != DBNull.Value ? (DateTime?)dr["SelectedDeliveryDate"] : null,
                    MOQ = (Int32)dr["MOQ"],
                    ProductSizeName = dr["ProductSizeName"].ToString()
                });
            }
            return shoppingCartItemProductSizes;
        }






        /// <summary>
        /// Flattens the cart's items into six table-valued parameters linked by generated keys.
        /// Each item gets a fresh GUID string (UID), which its sizes, logos, additional costs and
        /// properties carry as ParentUID. Each logo gets its own key, which its colours carry as
        /// ParentUID. The returned result sets go through the same mapping and ProcessDataSet, with
        /// no completeness filter. When cart.Items is null, no item tables are sent.
        /// </summary>
        public List<ShoppingCartItem> AddUpdateShoppingCartItems(string languageCode, Models.ShoppingCart cart, Boolean includeVAT)
        {
            List<ShoppingCartItem> shoppingCartItems = new List<ShoppingCartItem>();
            DataSet ds = new DataSet();
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateShoppingCartItems]";
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));



                if (cart.UserID != null)
                    cmd.Parameters.Add(new SqlParameter("UserID", cart.UserID));
                if (cart.UserBrowserID != null)
                    cmd.Parameters.Add(new SqlParameter("UserBrowserID", cart.UserBrowserID));
                if (cart.CustomerID != null)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", cart.CustomerID));
                if (cart.CurrencyID != null)
                    cmd.Parameters.Add(new SqlParameter("CurrencyID", cart.CurrencyID));
                // The item ID is sent under a different name than in GetShoppingCartItems, and so
                // is the output parameter below. Both names must match this procedure's own
                // parameters.
                if (cart.ShoppingCartItemID != null)
                    cmd.Parameters.Add(new SqlParameter("ShoppingCartItemIDForGET", cart.ShoppingCartItemID));

                SqlParameter ShoppingCartIDForGet = cmd.Parameters.Add(new SqlParameter("ShoppingCartIDForGet", SqlDbType.Int));
                ShoppingCartIDForGet.Direction = ParameterDirection.Output;




                if (cart.Items != null)
                {
                    // Table-valued parameter columns are matched by position, so the column order
                    // here must follow the SQL table type. The positional Rows.Add calls below
                    // must also follow these columns.
                    DataTable sciTable = new DataTable("ShoppingCartItems");
                    sciTable.Columns.Add("UserID");
                    sciTable.Columns.Add("UserBrowserID");
                    sciTable.Columns.Add("ShoppingCartItemID");
                    sciTable.Columns.Add("ProductID");
                    sciTable.Columns.Add("ProductionLineID");
                    sciTable.Columns.Add("DeliveryDate");
                    sciTable.Columns.Add("OrderedQuantity");
                    sciTable.Columns.Add("ProductColorID");
                    sciTable.Columns.Add("isExpressOrder");
                    sciTable.Columns.Add("isSampleWithoutLogo");
                    sciTable.Columns.Add("isSampleWithLogo");
                    sciTable.Columns.Add("isProceedWithoutLogo");
                    sciTable.Columns.Add("Comment");
                    sciTable.Columns.Add("isChecked");
                    sciTable.Columns.Add("isInitialStepCompleted");
                    sciTable.Columns.Add("isDeliveryTimeCompleted");
                    sciTable.Columns.Add("isColorStepCompleted");
                    sciTable.Columns.Add("isSizesStepCompleted");
                    sciTable.Columns.Add("isAdditionalCostsStepCompleted");
                    sciTable.Columns.Add("isProductPropertiesStepCompleted");
                    sciTable.Columns.Add("isLogosStepCompleted");
                    sciTable.Columns.Add("isDeliveryDateCorrected");
                    sciTable.Columns.Add("isJoinOrder");
                    sciTable.Columns.Add("isDisabled");
                    sciTable.Columns.Add("RelatedItemID");
                    sciTable.Columns.Add("ItemGUID");
                    sciTable.Columns.Add("isVisible");
                    sciTable.Columns.Add("UID");

                    DataTable sciLogosTable = new DataTable("ShoppingCartItemLogos");
                    sciLogosTable.Columns.Add("PrintPriceID");
                    sciLogosTable.Columns.Add("LogoTypeID");
                    sciLogosTable.Columns.Add("NumberOfColors");
                    sciLogosTable.Columns.Add("LogoPositionID");
                    sciLogosTable.Columns.Add("LogoMaxAreaID");
                    sciLogosTable.Columns.Add("FileName");
                    sciLogosTable.Columns.Add("LogoPositionComment");
                    sciLogosTable.Columns.Add("Comment");
                    sciLogosTable.Columns.Add("isEmailLogoLater");
                    sciLogosTable.Columns.Add("ParentUID");
                    sciLogosTable.Columns.Add("UID");

                    DataTable sciLogosColorTable = new DataTable("ShoppingCartItemLogoColors");
                    sciLogosColorTable.Columns.Add("Color");
                    sciLogosColorTable.Columns.Add("ParentUID");

                    DataTable sciAdditionalCostsTable = new DataTable("ShoppingCartItemAdditionalCosts");
                    sciAdditionalCostsTable.Columns.Add("ProductAdditionalCostID");
                    sciAdditionalCostsTable.Columns.Add("ProductAdditionalCostOptionID");
                    sciAdditionalCostsTable.Columns.Add("ParentUID");

                    DataTable sciPropertiesTable = new DataTable("ShoppingCartItemProductProperties");
                    sciPropertiesTable.Columns.Add("ProductPropertyID");
                    sciPropertiesTable.Columns.Add("ProductOptionID");
                    sciPropertiesTable.Columns.Add("ParentUID");

                    DataTable sciSizesTable = new DataTable("ShoppingCartItemProductSizes");
                    sciSizesTable.Columns.Add("ProductSizeID");
                    sciSizesTable.Columns.Add("ProductID");
                    sciSizesTable.Columns.Add("OrderedQuantity");
                    sciSizesTable.Columns.Add("SelectedDeliveryDate");
                    sciSizesTable.Columns.Add("ParentUID");



                    foreach (ShoppingCartItem item in cart.Items)
                    {
                        // The key is new on every call, so it only links rows within this one
                        // request.
                        String UID = Guid.NewGuid().ToString();


                        // When a colour is chosen and found, the item's ProductID is replaced with
                        // that colour's ProductID before it is written. This changes the caller's
                        // item object too.
                        if (item.ProductColors != null && item.ProductColorID != null)
                        {
                            ProductBatchColor selectedColor = item.ProductColors.FirstOrDefault(x => x.ProductColorID == item.ProductColorID);
                            if (selectedColor != null)
                            {
                                item.ProductID = selectedColor.ProductID;
                            }
                        }


                        // Mirrors the merge in ProcessDataSet. Without colours the item's own
                        // sizes are saved; with colours only the chosen colour's available sizes
                        // are saved. Only sizes with a positive ordered quantity are written, so a
                        // size set to 0 is not sent.
                        if (item.ProductSizes != null)
                        {
                            if (item.ProductColors == null || item.ProductColors.Count == 0)
                            {
                                foreach (var size in item.ProductSizes)
                                {
                                    if (size.OrderedQuantity > 0)
                                    {
                                        sciSizesTable.Rows.Add(
                                            size.ProductSizeID,
                                            size.ProductID,
                                            size.OrderedQuantity,
                                            size.SelectedDeliveryDate,
                                            UID
                                            );
                                    }
                                }
                            }
                            else
                            {
                                if (item.ProductColorID != null)
                                {
                                    ProductBatchColor selectedColor = item.ProductColors.FirstOrDefault(x => x.ProductColorID == item.ProductColorID);
                                    if (selectedColor != null && selectedColor.AvailableSizes != null)
                                    {
                                        foreach (var size in selectedColor.AvailableSizes)
                                        {
                                            if (size.OrderedQuantity > 0)
                                            {
                                                sciSizesTable.Rows.Add(
                                                    size.ProductSizeID,
                                                    size.ProductID,
                                                    size.OrderedQuantity,
                                                    size.SelectedDeliveryDate,
                                                    UID);
                                            }
                                        }
                                    }
                                }
                            }
                        }





                        // Values must follow the column order above exactly. A null
                        // isDeliveryTimeCompleted is sent as false; the other nullable values go
                        // in as they are.
                        sciTable.Rows.Add(
                            item.UserID,
                            item.UserBrowserID,
                            item.ShoppingCartItemID,
                            item.ProductID,
                            item.ProductionLineID,
                            item.DeliveryDate,
                            item.OrderedQuantity,
                            item.ProductColorID,
                            item.isExpressOrder,
                            item.isSampleWithoutLogo,
                            item.isSampleWithLogo,
                            item.isProceedWithoutLogo,
                            item.Comment,
                            item.isChecked,
                            item.isInitialStepCompleted,
                            item.isDeliveryTimeCompleted == null ? false : item.isDeliveryTimeCompleted,
                            item.isColorStepCompleted,
                            item.isSizesStepCompleted,
                            item.isAdditionalCostsStepCompleted,
                            item.isProductPropertiesStepCompleted,
                            item.isLogosStepCompleted,
                            item.isDeliveryDateCorrected,
                            item.isJoinOrder,
                            item.isDisabled,
                            item.RelatedItemID,
                            item.ItemGUID,
                            item.isVisible,
                            UID
                            );


                        // Only logos with a positive PrintPriceID are written, so placeholder
                        // logos from ProcessDataSet are dropped. isEmailLogoLater is sent as true
                        // exactly when FileName is null, whatever the logo's own flag says.
                        if (item.Logos != null)
                        {
                            foreach (ShoppingCartItemLogo logo in item.Logos)
                            {
                                if (logo.PrintPriceID != null && logo.PrintPriceID > 0)
                                {
                                    // Separate key so the colours below can point to this logo,
                                    // while the logo points to its item through UID.
                                    String UID2 = Guid.NewGuid().ToString();

                                    sciLogosTable.Rows.Add(
                                        logo.PrintPriceID,
                                        logo.LogoTypeID,
                                        logo.NumberOfColors,
                                        logo.LogoPositionID,
                                        logo.LogoMaxAreaID,
                                        logo.FileName,
                                        logo.LogoPositionComment,
                                        logo.Comment,
                                        logo.FileName == null,
                                        UID,
                                        UID2
                                        );


                                    if (logo.OrderLogoColors != null)
                                    {
                                        foreach (String color in logo.OrderLogoColors)
                                        {
                                            sciLogosColorTable.Rows.Add(
                                                color,
                                                UID2
                                            );
                                        }
                                    }
                                }
                            }
                        }

                        if (item.AdditionalCosts != null)
                        {
                            foreach (ShoppingCartItemAdditionalCost cost in item.AdditionalCosts)
                            {
                                // A selected cost is written if it has no option list, or if it
                                // has options and one of them is chosen. The null-versus-empty
                                // rule in ProcessShoppingCartItemAdditionalCostOptions decides
                                // which case applies. Option-less costs send a null option ID.
                                if (cost.isSelected == true && ((cost.AdditionalCostOptions != null && cost.SelectedOptionID != null) || (cost.AdditionalCostOptions == null)))
                                {
                                    sciAdditionalCostsTable.Rows.Add(
                                            cost.ProductAdditionalCostID,
                                            cost.SelectedOptionID,
                                            UID
                                        );
                                }
                            }
                        }

                        if (item.ProductProperties != null)
                        {
                            foreach (ShoppingCartItemProductProperty prop in item.ProductProperties)
                            {
                                // Properties without a chosen option are not sent.
                                if (prop.SelectedOptionID != null)
                                {
                                    sciPropertiesTable.Rows.Add(
                                            prop.ProductPropertyID,
                                            prop.SelectedOptionID,
                                            UID
                                        );
                                }
                            }
                        }
                    }

                    // All six tables are attached even when some are empty. When cart.Items is
                    // empty rather than null, they are sent with no rows.
                    SqlParameter parameterSCI = cmd.Parameters.AddWithValue("ShoppingCartItems", sciTable);
                    parameterSCI.SqlDbType = SqlDbType.Structured;


                    SqlParameter parameterSCIL = cmd.Parameters.AddWithValue("ShoppingCartItemLogos", sciLogosTable);
                    parameterSCIL.SqlDbType = SqlDbType.Structured;

                    SqlParameter parameterSCILC = cmd.Parameters.AddWithValue("ShoppingCartItemLogoColors", sciLogosColorTable);
                    parameterSCILC.SqlDbType = SqlDbType.Structured;


                    SqlParameter parameterSCIAC = cmd.Parameters.AddWithValue("ShoppingCartItemAdditionalCosts", sciAdditionalCostsTable);
                    parameterSCIAC.SqlDbType = SqlDbType.Structured;


                    SqlParameter parameterSCIP = cmd.Parameters.AddWithValue("ShoppingCartItemProductProperties", sciPropertiesTable);
                    parameterSCIP.SqlDbType = SqlDbType.Structured;

                    SqlParameter parameterSCISizes = cmd.Parameters.AddWithValue("ShoppingCartItemProductSizes", sciSizesTable);
                    parameterSCISizes.SqlDbType = SqlDbType.Structured;
                }





                // Registers the procedure's RETURN value; this method does not read it afterwards.
                SqlParameter returnParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParameter.Direction = ParameterDirection.ReturnValue;


                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                // Must stay identical to the mapping in GetShoppingCartItems, because
                // ProcessDataSet reads the tables by these names.
                adapter.TableMappings.Add("Table", "ShoppingCartItems");

                adapter.TableMappings.Add("Table1", "ShoppingCartItemLogos");
                adapter.TableMappings.Add("Table2", "ShoppingCartItemLogoColors");

                adapter.TableMappings.Add("Table3", "ShoppingCartItemProductAdditionalCosts");
                adapter.TableMappings.Add("Table4", "ShoppingCartItemProductAdditionalCostOptions");

                adapter.TableMappings.Add("Table5", "ShoppingCartItemProductionLineAdditionalCosts");
                adapter.TableMappings.Add("Table6", "ShoppingCartItemProductionLineAdditionalCostOptions");

                adapter.TableMappings.Add("Table7", "ShoppingCartItemProductProperties");
                adapter.TableMappings.Add("Table8", "ShoppingCartItemProductOptions");

                adapter.TableMappings.Add("Table9", "ShoppingCartItemProductSizes");

                adapter.TableMappings.Add("Table10", "ProductSizesForProductsNotInBatch");
                adapter.TableMappings.Add("Table11", "ProductColorsForProductsNotInBatch");
                adapter.TableMappings.Add("Table12", "ProductBatchColors");
                adapter.TableMappings.Add("Table13", "ProductBatchColorsFutureStocks");
                adapter.TableMappings.Add("Table14", "ProductBatchColorsAvailableSizes");
                adapter.TableMappings.Add("Table15", "ProductBatchSizes");
                adapter.TableMappings.Add("Table16", "ProductBatchSizesFutureStocks");
                adapter.TableMappings.Add("Table17", "ProductFutureStocks");

                adapter.TableMappings.Add("Table18", "ProductLogoPositions");
                adapter.TableMappings.Add("Table19", "ProductLogoMaxAreas");
                adapter.TableMappings.Add("Table20", "ProductLogoTypes");

                adapter.TableMappings.Add("Table21", "ProductPrices");
                adapter.TableMappings.Add("Table22", "ProductionLinePrices");

                adapter.TableMappings.Add("Table23", "ProductPrintPrices");
                adapter.TableMappings.Add("Table24", "ProductionLinePrintPrices");

                adapter.TableMappings.Add("Table25", "CustomerProductFixedLogos");

                adapter.TableMappings.Add("Table26", "ProductImagesForProductsNotInBatch");
                adapter.TableMappings.Add("Table27", "ProductBatchImages");

                adapter.Fill(ds);



                // A null output means no cart was resolved, and the empty list is returned without
                // processing the DataSet.
                int? ResultID = ShoppingCartIDForGet.Value as int?;
                if (ResultID == null)
                    return shoppingCartItems;

                // Passes false, so incomplete items are returned too.
                shoppingCartItems = ProcessDataSet(ds, includeVAT, false);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return shoppingCartItems;
        }




        /// <summary>
        /// Removes the listed items, sending isSoftDelete as 1 or 0, then rebuilds items from
        /// whatever result sets the procedure returns, using the same mapping and ProcessDataSet.
        /// When the output ShoppingCartIDForGet is null, the result is an empty list.
        /// </summary>
        public List<ShoppingCartItem> DeleteShoppingCartItems(String languageCode, Models.ShoppingCart cart, Boolean includeVAT, Boolean isSoftDelete = false)
        {
            List<ShoppingCartItem> shoppingCartItems = new List<ShoppingCartItem>();
            DataSet ds = new DataSet();
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteShoppingCartItems]";
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));



                if (cart.UserID != null)
                    cmd.Parameters.Add(new SqlParameter("UserID", cart.UserID));
                if (cart.UserBrowserID != null)
                    cmd.Parameters.Add(new SqlParameter("UserBrowserID", cart.UserBrowserID));
                if (cart.CustomerID != null)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", cart.CustomerID));
                if (cart.CurrencyID != null)
                    cmd.Parameters.Add(new SqlParameter("CurrencyID", cart.CurrencyID));

                // The flag is converted to an integer 1 or 0 before it is sent.
                cmd.Parameters.Add(new SqlParameter("isSoftDelete", (isSoftDelete ? 1 : 0)));

                SqlParameter ShoppingCartIDForGet = cmd.Parameters.Add(new SqlParameter("ShoppingCartIDForGet", SqlDbType.Int));
                ShoppingCartIDForGet.Direction = ParameterDirection.Output;


                // A null ID list sends no table parameter; an empty list sends an empty table.
                if (cart.DeleteShoppingCartItemIDs != null)
                {
                    DataTable shoppingCartItemIDTable = new DataTable("ShoppingCartItems");
                    shoppingCartItemIDTable.Columns.Add("ShoppingCartItemID");
                    foreach (int shoppingCartItemIDInt in cart.DeleteShoppingCartItemIDs)
                    {
                        shoppingCartItemIDTable.Rows.Add(shoppingCartItemIDInt);
                    }
                    var tvp = cmd.Parameters.AddWithValue("ShoppingCartItemIDs", shoppingCartItemIDTable);
                    tvp.SqlDbType = SqlDbType.Structured;
                }





                SqlParameter returnParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParameter.Direction = ParameterDirection.ReturnValue;


                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                adapter.TableMappings.Add("Table", "ShoppingCartItems");

                adapter.TableMappings.Add("Table1", "ShoppingCartItemLogos");
                adapter.TableMappings.Add("Table2", "ShoppingCartItemLogoColors");

                adapter.TableMappings.Add("Table3", "ShoppingCartItemProductAdditionalCosts");
                adapter.TableMappings.Add("Table4", "ShoppingCartItemProductAdditionalCostOptions");

                adapter.TableMappings.Add("Table5", "ShoppingCartItemProductionLineAdditionalCosts");
                adapter.TableMappings.Add("Table6", "ShoppingCartItemProductionLineAdditionalCostOptions");

                adapter.TableMappings.Add("Table7", "ShoppingCartItemProductProperties");
                adapter.TableMappings.Add("Table8", "ShoppingCartItemProductOptions");

                adapter.TableMappings.Add("Table9", "ShoppingCartItemProductSizes");

                adapter.TableMappings.Add("Table10", "ProductSizesForProductsNotInBatch");
                adapter.TableMappings.Add("Table11", "ProductColorsForProductsNotInBatch");
                adapter.TableMappings.Add("Table12", "ProductBatchColors");
                adapter.TableMappings.Add("Table13", "ProductBatchColorsFutureStocks");
                adapter.TableMappings.Add("Table14", "ProductBatchColorsAvailableSizes");
                adapter.TableMappings.Add("Table15", "ProductBatchSizes");
                adapter.TableMappings.Add("Table16", "ProductBatchSizesFutureStocks");
                adapter.TableMappings.Add("Table17", "ProductFutureStocks");

                adapter.TableMappings.Add("Table18", "ProductLogoPositions");
                adapter.TableMappings.Add("Table19", "ProductLogoMaxAreas");
                adapter.TableMappings.Add("Table20", "ProductLogoTypes");

                adapter.TableMappings.Add("Table21", "ProductPrices");
                adapter.TableMappings.Add("Table22", "ProductionLinePrices");

                adapter.TableMappings.Add("Table23", "ProductPrintPrices");
                adapter.TableMappings.Add("Table24", "ProductionLinePrintPrices");

                adapter.TableMappings.Add("Table25", "CustomerProductFixedLogos");

                adapter.TableMappings.Add("Table26", "ProductImagesForProductsNotInBatch");
                adapter.TableMappings.Add("Table27", "ProductBatchImages");

                // Fill must finish before the output parameter below can be read.
                adapter.Fill(ds);



                int? ResultID = ShoppingCartIDForGet.Value  as int?;
                if (ResultID == null)
                    return shoppingCartItems;

                // Passes false, so incomplete items are returned too.
                shoppingCartItems = ProcessDataSet(ds, includeVAT, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return shoppingCartItems;
        }



        /// <summary>
        /// Runs the cleanup procedure without reading rows and returns its RETURN value. That value
        /// is read after ExecuteNonQuery completes, and the int cast requires it to be set.
        /// </summary>
        public int DeleteExpiredDraftShoppingCartItems()
        {
            int result = 0;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteExpiredDraftShoppingCartItems]";


                SqlParameter returnParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                result = (int)returnParameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return result;
        }



        /// <summary>
        /// Loads every row from the shipping-method procedure into one DataTable and maps each row
        /// to a ShippingMethod. IsDeleted is copied rather than filtered, so deleted methods are
        /// returned too. ShippingID and IsDeleted are unboxed directly and must be non-null. No
        /// rows give an empty list.
        /// </summary>
        public List<ShippingMethod> GetShippingMethods()
        {
            List<ShippingMethod> shippingMethods = new List<ShippingMethod>();
            DataTable rowsShippingMethods = new DataTable();
            ShippingMethod shippingMethod;

            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetShippingMethod]";


                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                adapter.TableMappings.Add("Table", "ShippingMethod");

                adapter.Fill(rowsShippingMethods);

                if (rowsShippingMethods.Rows.Count > 0)
                {
                    foreach (DataRow dr in rowsShippingMethods.Rows)
                    {
                        shippingMethod = new ShippingMethod();
                        shippingMethod.ShippingID = (int)dr["ShippingID"];
                        shippingMethod.ShippingName = dr["ShippingName"].ToString();
                        shippingMethod.IsDeleted = (bool)dr["IsDeleted"];

                        shippingMethods.Add(shippingMethod);
                    }
                }
                

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cnn);
            }

            return shippingMethods;
        }
    }
}
