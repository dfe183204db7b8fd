/*
 * Reads supplier products out of the database into Product models and writes supplier stock
 * changes back through stored procedures. ProcessDataSetForImport and ProcessDataSetForImport2
 * turn a filled DataSet into a list of products, pulling each product's child rows from sibling
 * tables by matching its ProductID. getProductsDetailsForImport fills such a DataSet from a stored
 * procedure and hands it to the slim second mapper. updateSupplierProducts goes the other way: it
 * packs stock balances, future stock entries and their translations into three table-valued
 * parameters for one procedure call. isManualIdExist reports whether a manual product id is free
 * for a given product, and each method that opens a connection closes it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using Models;
namespace DataLayer
{
    public partial class Products : BaseClass
    {
        /// <summary>
        /// Builds one Product per row of the "Products" table, so the DataSet must already contain
        /// that table plus every child table named below. Missing tables make the indexer return
        /// null, and the Select calls then throw. Child tables are only read when their flag asks
        /// for them. Rows of the other tables are never visited on their own; they appear only
        /// under the product whose ID they carry.
        /// </summary>
        public List<Product> ProcessDataSetForImport(DataSet ds, string languageCode, bool returnSizes, bool returnProperties, bool returnCustomers, bool returnCategories)
        {

            // Products come out in the same order as the rows of the Products table. An empty
            // table gives an empty list, not null.
            List<Product> res = new List<Product>();


            // Each Select further down scans its whole child table once per product. The cost
            // therefore grows with products times child rows.
            foreach (DataRow dr in ds.Tables["Products"].Rows)
            {
                // Columns read with a plain cast (ProductID, CreationDate, ProductUnitID and the
                // bool flags) must not be DBNull, or the cast throws. Optional columns are tested
                // against DBNull first and become null. ImageURL joins the FilesURL40 app setting
                // with supplier, manual id and image name. For example, supplier 12, manual id
                // "AB1" and image "x.jpg" give FilesURL40 + "ProductImages/12/AB1/x.jpg".
                // CurrencyID and PrintPricesCurrencyID come from the Requested… columns, not from
                // columns of the same name.
                Product pace = new Product()
                {
                    ProductID = (int)dr["ProductID"],
                    SupplierID = (int?)dr["SupplierID"],
                    ProductIdManual = dr["ProductIdManual"].ToString(),
                    isImported = (bool)dr["isImported"],
                    OriginalProductID = dr["OriginalProductID"] != DBNull.Value ? (int?)dr["OriginalProductID"] : null,
                    ParentProductID = dr["ParentProductID"] != DBNull.Value ? (int?)dr["ParentProductID"] : null,
                    StockParentProductID = dr["StockParentProductID"] != DBNull.Value ? (int?)dr["StockParentProductID"] : null,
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
                    VisibleDate = dr["VisibleDate"] != DBNull.Value ? (DateTime?)dr["VisibleDate"] : null,
                    DiscontinuedDate = dr["DiscontinuedDate"] != DBNull.Value ? (DateTime?)dr["DiscontinuedDate"] : null,
                    UpdateReminderDate = dr["UpdateReminderDate"] != DBNull.Value ? (DateTime?)dr["UpdateReminderDate"] : null,
                    AllowOrderSketch = (bool)dr["AllowOrderSketch"],
                    SketchPrice = dr["SketchPrice"] != DBNull.Value ? (decimal?)dr["SketchPrice"] : null,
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
                    ProductUnitID = (int)dr["ProductUnitID"],
                    CreationDate = (DateTime)dr["CreationDate"],
                    CreatedByUserID = dr["CreatedByUserID"] != DBNull.Value ? (int?)dr["CreatedByUserID"] : null,
                    LastUpdateDate = dr["LastUpdateDate"] != DBNull.Value ? (DateTime?)dr["LastUpdateDate"] : null,
                    LastUpdatedByUserID = dr["LastUpdatedByUserID"] != DBNull.Value ? (int?)dr["LastUpdatedByUserID"] : null,
                    isDeleted = (bool)dr["isDeleted"],
                    isExpressOrderEnabled = (bool)dr["isExpressOrderEnabled"],
                    isTransportationFree = (bool)dr["isTransportationFree"],
                    DisableTransportationCostCalculation = (bool)dr["DisableTransportationCostCalculation"],
                    isTransportationHandlingCostFree = (bool)dr["isTransportationHandlingCostFree"],
                    TransportationOriginCountryCode = dr["TransportationOriginCountryCode"].ToString(),
                    DefaultLogoTypeID = dr["DefaultLogoTypeID"] != DBNull.Value ? (int?)dr["DefaultLogoTypeID"] : null,
                    DefaultLogoPositionID = dr["DefaultLogoPositionID"] != DBNull.Value ? (int?)dr["DefaultLogoPositionID"] : null,
                    DefaultLogoMaxAreaID = dr["DefaultLogoMaxAreaID"] != DBNull.Value ? (int?)dr["DefaultLogoMaxAreaID"] : null,
                    SupplierFamilyCode = dr["SupplierFamilyCode"] == DBNull.Value ? null : dr["SupplierFamilyCode"].ToString(),
                    SupplierProductBrand = dr["SupplierProductBrand"] == DBNull.Value ? null : dr["SupplierProductBrand"].ToString(),
                    SupplierIntraCode = dr["SupplierIntraCode"] == DBNull.Value ? null : dr["SupplierIntraCode"].ToString(),
                    CountryOfOrigin = dr["CountryOfOrigin"] == DBNull.Value ? null : dr["CountryOfOrigin"].ToString(),
                    DisablePriceDropNotification = (bool)dr["DisablePriceDropNotification"],
                    
                };

                // Images and their translations are filtered to this product before the mapper
                // sees them. Supplier id and manual id are passed along as well, the same two
                // values the ImageURL above is built from.
                pace.ProductImages = new ProductImages().ProcessProductDataRows(ds.Tables["ProductImages"].Select("ProductID = " + (int)dr["ProductID"]),
                                                                                ds.Tables["ProductImagesTranslations"].Select("ProductID = " + (int)dr["ProductID"]),
                                                                                languageCode,
                                                                                true,
                                                                                (int)dr["SupplierID"],
                                                                                dr["ProductIdManual"].ToString()
                                                                                  );
          
                // Three price tables are filtered by ProductID and handed over. The remaining
                // arguments are fixed values, so every product in the list is priced under the
                // same settings and the same language code.
                pace.ProductPrices = new ProductPrices().ProcessProductDataRowsForImport(ds.Tables["ProductPrices"].Select("ProductID = " + (int)dr["ProductID"]),
                                                                                 ds.Tables["ProductPrintPrices"].Select("ProductID = " + (int)dr["ProductID"]),
                                                                                 ds.Tables["ProductPrintPricesTranslations"].Select("ProductID = " + (int)dr["ProductID"]),
                                                                                 null,
                                                                                 null,
                                                                                 null,
                                                                                 languageCode,
                                                                                 true,
                                                                                 true,
                                                                                 0
                                                                                    );
                // A product with no matching color rows gets whatever the mapper returns for an
                // empty row array.
                pace.ProductColors = new ProductColors().ProcessProductDataRows(ds.Tables["ProductColors"].Select("ProductID = " + (int)dr["ProductID"]));
                // Future stock rows and their translations are both matched on ProductID and
                // mapped for the caller's language.
                pace.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ProductFutureStocks"].Select("ProductID = " + (int)dr["ProductID"]),
                                                                                          ds.Tables["ProductFutureStocksTranslations"].Select("ProductID = " + (int)dr["ProductID"]),
                                                                                          languageCode,
                                                                                          true);
                // Governmental costs go through the import-specific mapper, not the ordinary
                // ProcessProductDataRows.
                pace.ProductGovernmentalCosts = new ProductGovernmentalCosts().ProcessImportProductDataRows(ds.Tables["ProductGovernmentalCosts"].Select("ProductID = " + (int)dr["ProductID"]));
                // Translations are matched on ObjectID rather than ProductID, so this table must
                // hold the product id in its ObjectID column.
                pace.Translations = new Translations().ProcessDataRows(ds.Tables["Translations"].Select("ObjectID = " + (int)dr["ProductID"]));
                // When a flag is false, its table is not read at all and the property is left
                // unassigned. The DataSet then only needs the tables whose flags are true.
                if (returnSizes)
                    pace.ProductSizes = new ProductSizes().ProcessProductDataRows(ds.Tables["ProductSizes"].Select("ProductID = " + (int)dr["ProductID"]));
                if (returnProperties)
                    pace.ProductProperties = new ProductProperties().ProcessProductDataRows(ds.Tables["ProductProperties"].Select("ProductID = " + (int)dr["ProductID"]),
                                                                                            ds.Tables["ProductOptions"].Select("ProductID = " + (int)dr["ProductID"])
                                                                                               );
                if (returnCustomers)
                    pace.ProductCustomers = new Customers().ProcessProductDataRows(ds.Tables["ProductCustomers"].Select("ProductID = " + (int)dr["ProductID"]));
                if (returnCategories)
                    pace.ProductCategories = new Categories().ProcessProductDataRows(ds.Tables["ProductCategories"].Select("ProductID = " + (int)dr["ProductID"]));
                
                // The product is added only after all of its child collections are set. A throw in
                // any mapper therefore aborts the whole list.
                res.Add(pace);
            }


            return res;
        }
        /// <summary>
        /// Fetches the products of one supplier with only the data a stock import needs. It returns
        /// them through the slim ProcessDataSetForImport2 mapping rather than the full one.
        /// </summary>
        public List<Product> getProductsDetailsForImport(int supplierID)
        {
            List<Product> res = new List<Product>();


            DataSet ds = new DataSet();
            // The connection is opened before the try block, so a failure here skips the finally
            // and there is nothing to close.
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductsDetailsForImport]";
                cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // The mappings rename the procedure's result sets by position. The first three
                // result sets must therefore come back as products, future stocks and future stock
                // translations, in that order, for the mapper to find them by name.
                da.TableMappings.Add("Table", "Products");
                da.TableMappings.Add("Table1", "ProductFutureStocks");
                da.TableMappings.Add("Table2", "ProductFutureStocksTranslations");

                da.Fill(ds);


                // Mapping happens while the connection is still open, but it only reads the
                // disconnected DataSet that Fill has already loaded.
                res = ProcessDataSetForImport2(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on failure, so the connection opened above is closed before
                // the list is returned or the error leaves the method.
                CloseConnection(conn);
            }

            return res;
        }
        /// <summary>
        /// Light version of ProcessDataSetForImport. It sets only ProductID, UndersupplierProductID
        /// and StockBalance, plus future stock, and needs just the Products, ProductFutureStocks
        /// and ProductFutureStocksTranslations tables.
        /// </summary>
        public List<Product> ProcessDataSetForImport2(DataSet ds)
        {
            List<Product> res = new List<Product>();

            foreach (DataRow dr in ds.Tables["Products"].Rows)
            {
                // All other Product properties keep their defaults. Callers must not read prices,
                // images or flags from these objects.
                Product pace = new Product()
                {
                    ProductID = (int)dr["ProductID"],
                    UndersupplierProductID = dr["UndersupplierProductID"] == DBNull.Value ? null : dr["UndersupplierProductID"].ToString(),
                    StockBalance = dr["StockBalance"] != DBNull.Value ? (int?)dr["StockBalance"] : null
                };

                // A null language code is passed here, unlike the full mapper, which passes the
                // caller's language.
                pace.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ProductFutureStocks"].Select("ProductID = " + (int)dr["ProductID"]),
                                                                                          ds.Tables["ProductFutureStocksTranslations"].Select("ProductID = " + (int)dr["ProductID"]),
                                                                                          null,
                                                                                          true);

                res.Add(pace);
            }


            return res;
        }
        /// <summary>
        /// Sends stock balances and future stock changes for many products in a single stored
        /// procedure call. It returns true when the procedure's return value is 0. A null or empty
        /// list never touches the database and also returns true, because res stays 0.
        /// </summary>
        public bool updateSupplierProducts(List<ProductStockData> products)
        {
            int res = 0;

            if (products != null)
            {
                if (products.Count > 0)
                {
                    SqlConnection conn = OpenConnection();

                    try
                    {
                        SqlCommand cmd = conn.CreateCommand();
                        // The timeout is in seconds, so large batches get five minutes before the
                        // command gives up.
                        cmd.CommandTimeout = 300;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "[dbo].[UpdateSupplierProducts]";

                        // Columns are added without a type, so they are string columns and SQL
                        // Server converts the values when it reads the table-valued parameter.
                        // Rows.Add fills columns by position, so the column order here must match
                        // the table type the procedure expects.
                        DataTable tbl = new DataTable("Products");
                        tbl.Columns.Add("ProductID");
                        tbl.Columns.Add("StockBalance");
                        tbl.Columns.Add("Action");


                        // Future stock entries of all products go into one table and are tied back
                        // to their product by the ProductID column.
                        DataTable futurestock = new DataTable("FutureStock");

                        futurestock.Columns.Add("FutureStockID");
                        futurestock.Columns.Add("ProductID");
                        futurestock.Columns.Add("Value");
                        futurestock.Columns.Add("Date");
                        futurestock.Columns.Add("UID");
                        futurestock.Columns.Add("Action");

                        // Translations of all future stock entries are collected in one table. The
                        // ParentUID column links each row to its future stock row.
                        DataTable futurestocktranslations = new DataTable("FutureStockTranslations");

                        futurestocktranslations.Columns.Add("TranslationID");
                        futurestocktranslations.Columns.Add("LanguageID");
                        futurestocktranslations.Columns.Add("LanguageCode");
                        futurestocktranslations.Columns.Add("ObjectID");
                        futurestocktranslations.Columns.Add("ObjectType");
                        futurestocktranslations.Columns.Add("PropertyName");
                        futurestocktranslations.Columns.Add("PropertyValue");
                        futurestocktranslations.Columns.Add("ParentUID");
                        futurestocktranslations.Columns.Add("Action");




                        // Every product yields exactly one row in the products table, whether or
                        // not it has future stock.
                        foreach (ProductStockData pd in products)
                        {


                            // The action is sent as the lowercase enum name. ActionOptions.delete,
                            // for example, becomes "delete", so the procedure compares against
                            // lowercase text.
                            tbl.Rows.Add(pd.ProductID, pd.StockBalance, pd.Action.ToString().ToLower());

                            if (pd.ProductFutureStock != null)
                            {
                                foreach (Product_FutureStock fs in pd.ProductFutureStock)
                                {
                                    // A fresh GUID per future stock row is written to both that
                                    // row and its translation rows. This lets the procedure pair
                                    // them through UID and ParentUID without relying on
                                    // FutureStockID.
                                    string UID = Guid.NewGuid().ToString();
                                    // Product ID comes from the outer ProductStockData, not from
                                    // the future stock entry, so the entry's own product reference
                                    // is ignored.
                                    futurestock.Rows.Add(fs.FutureStockID, pd.ProductID, fs.Value, fs.Date, UID, fs.Action.ToString().ToLower());

                                    if (fs.Translations != null)
                                    {
                                        foreach (Translation t in fs.Translations)
                                        {
                                            // The parent's action overrides the translation's own
                                            // action. A deleted parent takes all its translations
                                            // with it. This assignment changes the caller's
                                            // Translation objects, and the change persists after
                                            // the method returns.
                                            if (fs.Action == ActionOptions.delete)
                                                t.Action = ActionOptions.delete;// if product future stock will be delete then we will delete all the translations
                                                
                                            // An inserted parent forces its translations to insert
                                            // too. For any other parent action, each translation
                                            // keeps the action it already had.
                                            if (fs.Action == ActionOptions.insert)//if product future stock will be insert then we set all the translations action to insert
                                                t.Action = ActionOptions.insert;


                                            // The ObjectID column holds the parent's
                                            // FutureStockID, and the object type is fixed to
                                            // "ProductFutureStocks". A null PropertyValue becomes
                                            // an empty string before the text replacement and the
                                            // EmptyString2DBNull conversion run.
                                            futurestocktranslations.Rows.Add(t.TranslationID,
                                                                              t.LanguageID,
                                                                              t.LanguageCode,
                                                                              fs.FutureStockID,
                                                                              "ProductFutureStocks",
                                                                              t.PropertyName,
                                                                              Utils.EmptyString2DBNull((t.PropertyValue ?? string.Empty).Replace("Ã¦", "æ")),
                                                                              UID,
                                                                              t.Action.ToString().ToLower()
                                                                              );
                                        }
                                    }


                                }
                            }



                        }

                        SqlParameter param;
                        // Setting SqlDbType.Structured makes each DataTable travel as a
                        // table-valued parameter. Without it, AddWithValue would not send the
                        // tables as tables.
                        param = cmd.Parameters.AddWithValue("ProductTableParameter", tbl);
                        param.SqlDbType = SqlDbType.Structured;

                        param = cmd.Parameters.AddWithValue("FutureStockTableParameter", futurestock);
                        param.SqlDbType = SqlDbType.Structured;

                        param = cmd.Parameters.AddWithValue("FutureStockTranslationsTableParameter", futurestocktranslations);
                        param.SqlDbType = SqlDbType.Structured;



                        // The procedure's RETURN value is read through this parameter. The method
                        // treats 0 as success and any other value as failure.
                        SqlParameter proc_return_val = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                        proc_return_val.Direction = System.Data.ParameterDirection.ReturnValue;

                        cmd.ExecuteNonQuery();
                        // The value is only read after ExecuteNonQuery has finished, since a
                        // ReturnValue parameter is filled when the command completes.
                        res = (int)proc_return_val.Value;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        CloseConnection(conn);
                    }
                }
            }
            // An exception skips this line entirely because it is rethrown. False is returned only
            // when the procedure ran and returned a non-zero value.
            return res == 0;
        }

        /// <summary>
        /// Returns true when the manual id is free for the given product: either no product uses
        /// it, or exactly one does and that one is productID. For example, rows {7} with productID
        /// 7 give true, while productID 8 gives false. Two or more matching rows always give false.
        /// </summary>
        public bool isManualIdExist(string manualID, int productID)
        {
            bool res = false;

            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();
            try
            {
                using (SqlCommand cmd = new SqlCommand("select ProductID from Products where ProductIdManual= @ProductIdManual", conn))
                {
                    // A null manual id is searched as an empty string, so it matches products
                    // whose ProductIdManual is empty.
                    cmd.Parameters.AddWithValue("@ProductIdManual", (object)manualID ?? string.Empty);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(ds);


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
            // The DataSet was filled before the connection closed and stays readable afterwards.
            // Tables[0] exists because Fill created it for the query's single result set.
            if (ds.Tables[0].Rows.Count == 0)
            {
                res = true;
            }
            else if (ds.Tables[0].Rows.Count == 1)
            {
                // This branch is reached only with exactly one row, so the loop checks that single
                // product id against the one being edited.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if ((int)dr["ProductID"] == productID)
                        res = true;
                }
            }
          
            return res;

        }
    }
} 
