/*
 * Loads and saves one product's per-customer settings in SQL Server through stored procedures. For
 * reading, one procedure call fills a DataSet with fourteen named tables, and ProcessDataSet turns
 * one CustomerProduct row, plus the matching rows of the other tables, into a
 * Models.CustomerProduct. For customer images and translations it falls back to the product's
 * original rows when the customer has none. For writing, the update methods pack nested model
 * collections into table-valued parameters, using a fresh GUID to tie child rows to their parent
 * row. They then read the procedure's integer return value to decide the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace DataLayer
{
    /// <summary>
    /// Each public data method opens its own connection with OpenConnection and hands it to
    /// CloseConnection in a finally block, so no connection is held between calls.
    /// </summary>
    public class CustomerProducts : BaseClass 
    {

        public CustomerProducts()
            : base()
        {

        }

        /// <summary>
        /// Returns null when the procedure yields no CustomerProduct row; otherwise builds the
        /// model from the first row only, even if more rows come back.
        /// </summary>
        public Models.CustomerProduct getCustomerProduct(int customerID, int productID)
        {

            Models.CustomerProduct cc = null;
            DataSet ds = new DataSet();

            // Opened before the try, so the finally block only runs once a connection has actually
            // been obtained.
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetCustomerProduct]";
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlDataAdapter da = new SqlDataAdapter();

                da.SelectCommand = cmd;
                
                // Renames the procedure's result sets by position. ProcessDataSet reads every one
                // of these fourteen names, so the procedure must return its result sets in exactly
                // this order.
                da.TableMappings.Add("Table", "CustomerProduct");
                da.TableMappings.Add("Table1", "CustomerProductFixedLogos");
                da.TableMappings.Add("Table2", "ProductPrintPrices");
                da.TableMappings.Add("Table3", "CustomerProductImages");
                da.TableMappings.Add("Table4", "CustomerProductImagesTranslations");
                da.TableMappings.Add("Table5", "OriginalProductImages");
                da.TableMappings.Add("Table6", "OriginalProductImagesTranslations");
                da.TableMappings.Add("Table7", "CustomerTranslations");
                da.TableMappings.Add("Table8", "OriginalTranslations");
                da.TableMappings.Add("Table9", "ProductLogoPositions");
                da.TableMappings.Add("Table10", "ProductLogoMaxAreas");
                da.TableMappings.Add("Table11", "ProductLogoTypes");
                da.TableMappings.Add("Table12", "ProductPrices");
                da.TableMappings.Add("Table13", "ProductPriceCustomerFees");

                da.Fill(ds);

                // ProcessDataSet indexes Rows[0], so this check is what keeps an empty result from
                // throwing.
                if (ds.Tables["CustomerProduct"].Rows.Count > 0) {
                    // The productID argument is passed through rather than read from the row, so
                    // the model's ProductID always equals the requested one.
                    cc = ProcessDataSet(ds, 0, productID);

                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on a rethrown exception alike, so the connection is released
                // either way.
                CloseConnection(conn);
            }

            return cc;

        }

        /// <summary>
        /// Same procedure and table layout as getCustomerProduct, plus the IncludeChildCustomers
        /// flag. Every CustomerProduct row becomes one list entry, and an empty result gives an
        /// empty list, not null.
        /// </summary>
        public List<Models.CustomerProduct> getCustomersProduct(int customerID, int productID, bool includeChildCustomers)
        {

            List <Models.CustomerProduct> customerProducts = new List<Models.CustomerProduct>();

            Models.CustomerProduct cc = null;
            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetCustomerProduct]";
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                // The only parameter this method adds beyond getCustomerProduct; any extra rows it
                // causes are all processed by the loop below.
                cmd.Parameters.Add(new SqlParameter("IncludeChildCustomers", includeChildCustomers));

                SqlDataAdapter da = new SqlDataAdapter();

                da.SelectCommand = cmd;
                
                da.TableMappings.Add("Table", "CustomerProduct");
                da.TableMappings.Add("Table1", "CustomerProductFixedLogos");
                da.TableMappings.Add("Table2", "ProductPrintPrices");
                da.TableMappings.Add("Table3", "CustomerProductImages");
                da.TableMappings.Add("Table4", "CustomerProductImagesTranslations");
                da.TableMappings.Add("Table5", "OriginalProductImages");
                da.TableMappings.Add("Table6", "OriginalProductImagesTranslations");
                da.TableMappings.Add("Table7", "CustomerTranslations");
                da.TableMappings.Add("Table8", "OriginalTranslations");
                da.TableMappings.Add("Table9", "ProductLogoPositions");
                da.TableMappings.Add("Table10", "ProductLogoMaxAreas");
                da.TableMappings.Add("Table11", "ProductLogoTypes");
                da.TableMappings.Add("Table12", "ProductPrices");
                da.TableMappings.Add("Table13", "ProductPriceCustomerFees");

                da.Fill(ds);

                if (ds.Tables["CustomerProduct"].Rows.Count > 0) {
                    // Each row is processed separately. ProcessDataSet filters the
                    // customer-specific tables by that row's own CustomerID, so three customer
                    // rows yield three models with their own logos, images, translations and fees.
                    for (int i = 0; i < ds.Tables["CustomerProduct"].Rows.Count; i++)
                    {
                        cc = ProcessDataSet(ds, i, productID);

                        customerProducts.Add(cc);
                    }
                   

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

            return customerProducts;

        }

        /// <summary>
        /// Builds one model from row rowID of the CustomerProduct table and must run against a
        /// DataSet filled with the fourteen mappings above. The original images, original
        /// translations, print prices and logo position, area and type tables are read unfiltered.
        /// Every model built from the same DataSet therefore gets its own copy of the same rows.
        /// Only fixed logos, customer images, customer translations and price fees are narrowed to
        /// this row's customer.
        /// </summary>
        public Models.CustomerProduct ProcessDataSet(DataSet ds, int rowID, int productID) {

            Models.CustomerProduct cc = null;
            DataRow r = ds.Tables["CustomerProduct"].Rows[rowID];

            // Stays 0 when the column is empty, and the later filters then select rows with
            // CustomerID = 0.
            int customerID = 0;

            // A DataRow returns DBNull rather than null for an empty cell. DBNull.ToString() is an
            // empty string, so it is the length test that catches the missing value.
            if (r["CustomerID"] != null && r["CustomerID"].ToString().Length > 0)
            {
                customerID = (int)r["CustomerID"];
            }

            // The image URLs join the FilesURL40 app setting, "ProductImages/", SupplierID,
            // ProductIdManual and the image name. For example, supplier 12, product "A-7" and
            // image "x.jpg" give FilesURL40 + "ProductImages/12/A-7/x.jpg". CustomerImageURL
            // becomes "" when there is no customer image name. The three Is...Disabled flags are
            // true only for the integer 1, so 0 or 2 both give false. Unit sizes, HSCode and the
            // discount fields turn DBNull into null.
            cc = new Models.CustomerProduct
            {
                CustomerID = customerID,
                ProductID = productID,
                SupplierID = (int?)r["SupplierID"],
                ProductIdManual = r["ProductIdManual"].ToString(),
                CustomerImageName = r["CustomerImageName"].ToString(),
                CustomerImageURL = r["CustomerImageName"] == DBNull.Value ? "" : System.Configuration.ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + r["SupplierID"].ToString() + "/" + r["ProductIdManual"].ToString() + "/" + (string)r["CustomerImageName"],
                OriginalImageName = r["OriginalImageName"].ToString(),
                OriginalImageURL = System.Configuration.ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + r["SupplierID"].ToString() + "/" + r["ProductIdManual"].ToString() + "/" + (string)r["OriginalImageName"],
                IsLogoDisabled = ((int)r["IsLogoDisabled"] == 1) ? true : false,
                IsSampleWithoutLogoDisabled = ((int)r["IsSampleWithoutLogoDisabled"] == 1) ? true : false,
                IsSampleWithLogoDisabled = ((int)r["IsSampleWithLogoDisabled"] == 1) ? true : false,
                UnitHeight = (r["UnitHeight"] != DBNull.Value) ? (double?)r["UnitHeight"] : null,
                UnitWidth = (r["UnitWidth"] != DBNull.Value) ? (double?)r["UnitWidth"] : null,
                UnitDepth = (r["UnitDepth"] != DBNull.Value) ? (double?)r["UnitDepth"] : null,
                HSCode = (r["HSCode"] != DBNull.Value) ? r["HSCode"].ToString() : null,
                CustomerProductFixedLogos = ProcessFixedLogos(ds.Tables["CustomerProductFixedLogos"].Select("CustomerID = " + customerID.ToString())),
                OriginalProductImages = new ProductImages().ProcessProductDataRows(ds.Tables["OriginalProductImages"].Select(), ds.Tables["OriginalProductImagesTranslations"].Select(), null, true, (int)r["SupplierID"], r["ProductIdManual"].ToString()),
                OriginalTranslations = new Translations().ProcessDataRows(ds.Tables["OriginalTranslations"].Select()),
                ProductPrintPrices = new ProductPrintPrices().ProcessCustomerProductDataRows(ds.Tables["ProductPrintPrices"].Select()),
                ProductLogoPositions = new LogoPositions().ProcessProductDataRows(ds.Tables["ProductLogoPositions"].Select()),
                ProductLogoMaxAreas = new LogoMaxAreas().ProcessProductDataRows(ds.Tables["ProductLogoMaxAreas"].Select()),
                ProductLogoTypes = new LogoTypes().ProcessProductDataRows(ds.Tables["ProductLogoTypes"].Select()),
                CustomerName = r["CustomerName"].ToString(),
                ProductDiscountEndDate = ((r["ProductDiscountEndDate"] != DBNull.Value) ? (DateTime?)r["ProductDiscountEndDate"] : null),
                ProductDiscountPercentage = ((r["ProductDiscountPercentage"] != DBNull.Value) ? (int?)r["ProductDiscountPercentage"] : null)
            };

            // Customer-specific images win whenever at least one row exists for this customer.
            // Their translations are filtered by the same CustomerID.
            if (ds.Tables["CustomerProductImages"].Select("CustomerID = " + customerID.ToString()).Count() > 0)
            {
                cc.CustomerProductImages = new ProductImages().ProcessProductDataRows(ds.Tables["CustomerProductImages"].Select("CustomerID = " + customerID.ToString()), ds.Tables["CustomerProductImagesTranslations"].Select("CustomerID = " + customerID.ToString()), null, true, (int)r["SupplierID"], r["ProductIdManual"].ToString());
            }
            else
            {
                // With no customer images, the original product images are loaded as a starting
                // set for the customer.
                cc.CustomerProductImages = new ProductImages().ProcessProductDataRows(ds.Tables["OriginalProductImages"].Select(), ds.Tables["OriginalProductImagesTranslations"].Select(), null, true,(int)r["SupplierID"], r["ProductIdManual"].ToString());
                // Clears ProductImageID and each translation's TranslationID and ObjectID, so the
                // copies no longer carry the identifiers of the original rows. The trailing ToList
                // is needed because Select is lazy; without it the assignments in the lambdas
                // would never run.
                cc.CustomerProductImages.Select(x => { x.ProductImageID = null; x.Translations.Select(y => { y.TranslationID = null; y.ObjectID = null; return y; }).ToList(); return x; }).ToList();
            }

            // Customer translations are used when this customer has any rows of its own.
            if (ds.Tables["CustomerTranslations"].Select("CustomerID = " + customerID.ToString()).Count() > 0)
            {
                cc.CustomerTranslations = new Translations().ProcessDataRows(ds.Tables["CustomerTranslations"].Select("CustomerID = " + customerID.ToString()));
            }
            else
            {
                // Otherwise the original translations supply the language and property structure.
                cc.CustomerTranslations = new Translations().ProcessDataRows(ds.Tables["OriginalTranslations"].Select());
                // Blanks each TranslationID and PropertyValue, leaving a template of properties
                // with no customer text. ToList forces the lazy Select so the changes are applied.
                cc.CustomerTranslations.Select(x => { x.TranslationID = null; x.PropertyValue = ""; return x; }).ToList();
            }

            // ProductPrices is assigned only when this customer has fee rows for the product.
            // Otherwise it keeps whatever default the model gives it.
            if (ds.Tables["ProductPriceCustomerFees"].Select("CustomerID = " + customerID.ToString()).Count() > 0)
            {
                // Prices are filtered by productID, and fees by both productID and customerID,
                // before being combined by ProductPrices.
                cc.ProductPrices = new ProductPrices().ProcessProductDataRows(ds.Tables["ProductPrices"].Select(string.Format("ProductID = {0}", productID)), null, null, null, null, ds.Tables["ProductPriceCustomerFees"].Select(string.Format("ProductID = {0} AND CustomerID = {1}", productID, customerID)), "", false, true, 0);
            }

            return cc;

        }

        /// <summary>
        /// Maps fixed-logo rows one to one, in the order given, and an empty input gives an empty
        /// list. LogoTypeID and NumberOfColors are cast straight to int. Position and max-area IDs
        /// and descriptions become null on DBNull.
        /// </summary>
        public List<Models.CustomerProductFixedLogo> ProcessFixedLogos(IEnumerable<DataRow> rowsFixedLogos)
        {
            List<Models.CustomerProductFixedLogo> cpfls = new List<Models.CustomerProductFixedLogo>();
            Models.CustomerProductFixedLogo cpfl;

            foreach (DataRow r in rowsFixedLogos)
            {
                cpfl = new Models.CustomerProductFixedLogo()
                {
                    LogoTypeID = (int)r["LogoTypeID"],
                    LogoTypeName = r["LogoTypeName"].ToString(),
                    NumberOfColors = (int)r["NumberOfColors"],
                    LogoPositionID = (r["LogoPositionID"] == DBNull.Value) ? null : (int?)r["LogoPositionID"],
                    LogoPositionDescription = (r["LogoPositionDescription"] == DBNull.Value) ? null : r["LogoPositionDescription"].ToString(),
                    LogoMaxAreaID = (r["LogoMaxAreaID"] == DBNull.Value) ? null : (int?)r["LogoMaxAreaID"],
                    LogoMaxAreaDescription = (r["LogoMaxAreaDescription"] == DBNull.Value) ? null : r["LogoMaxAreaDescription"].ToString()
                };

                cpfls.Add(cpfl);

            }

            return cpfls;

        }

        /// <summary>
        /// Sends the scalar fields plus up to six table-valued parameters to UpdateCustomerProduct.
        /// Each model collection that is null leaves out its parameters entirely. A non-null but
        /// empty collection still sends an empty table.
        /// </summary>
        public bool updateCustomerProduct(Models.CustomerProduct cp)
        {
            // A null model returns false without opening a connection.
            if (cp == null)
            {
                return false;
            }

            int rowsAffected = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateCustomerProduct]";

                cmd.Parameters.Add(new SqlParameter("CustomerID", cp.CustomerID));
                cmd.Parameters.Add(new SqlParameter("ProductID", cp.ProductID));
                // ImageName is only sent when it has non-whitespace text. A blank name leaves the
                // parameter out, so the procedure receives no image name at all.
                if (!String.IsNullOrWhiteSpace(cp.CustomerImageName)) cmd.Parameters.Add(new SqlParameter("@ImageName", cp.CustomerImageName));
                cmd.Parameters.Add(new SqlParameter("IsLogoDisabled", cp.IsLogoDisabled));
                cmd.Parameters.Add(new SqlParameter("IsSampleWithoutLogoDisabled", cp.IsSampleWithoutLogoDisabled));
                cmd.Parameters.Add(new SqlParameter("IsSampleWithLogoDisabled", cp.IsSampleWithLogoDisabled));
                cmd.Parameters.Add(new SqlParameter("UnitHeight", cp.UnitHeight));
                cmd.Parameters.Add(new SqlParameter("UnitWidth", cp.UnitWidth));
                cmd.Parameters.Add(new SqlParameter("UnitDepth", cp.UnitDepth));
                cmd.Parameters.Add(new SqlParameter("ProductDiscountPercentage", cp.ProductDiscountPercentage));
                cmd.Parameters.Add(new SqlParameter("ProductDiscountEndDate", cp.ProductDiscountEndDate));
                // HSCode follows the same rule: blank or whitespace means the parameter is not
                // sent.
                if (!String.IsNullOrWhiteSpace(cp.HSCode)) cmd.Parameters.Add(new SqlParameter("HSCode", cp.HSCode));
                
                // Columns are added by name only, so they are string-typed. Rows.Add fills them by
                // position, so the value order must match the column order.
                if (cp.CustomerProductFixedLogos != null)
                {

                    DataTable customerProductFixedLogosTable = new DataTable("FixedLogos");
                    customerProductFixedLogosTable.Columns.Add("LogoTypeID");
                    customerProductFixedLogosTable.Columns.Add("NumberOfColors");
                    customerProductFixedLogosTable.Columns.Add("LogoPositionID");
                    customerProductFixedLogosTable.Columns.Add("LogoMaxAreaID");

                    foreach (Models.CustomerProductFixedLogo cpfl in cp.CustomerProductFixedLogos)
                    {

                        customerProductFixedLogosTable.Rows.Add(cpfl.LogoTypeID, cpfl.NumberOfColors, cpfl.LogoPositionID, cpfl.LogoMaxAreaID);
                    }

                    // Marking the parameter Structured makes SqlClient send the DataTable as a
                    // table-valued parameter.
                    SqlParameter customerProductFixedLogosSqlParam = cmd.Parameters.AddWithValue("CustomerProductFixedLogosTableParameter", customerProductFixedLogosTable);
                    customerProductFixedLogosSqlParam.SqlDbType = SqlDbType.Structured;

                }

                // Images and their translations travel as two tables. They are linked by the image
                // row's UID and the translation rows' ParentUID, because a new image may not yet
                // have a ProductImageID to link by.
                if (cp.CustomerProductImages != null)
                {

                    DataTable customerProductImagesTable = new DataTable("ProductImages");
                    customerProductImagesTable.Columns.Add("ProductImageID");
                    customerProductImagesTable.Columns.Add("ProductID");
                    customerProductImagesTable.Columns.Add("ImageName");
                    customerProductImagesTable.Columns.Add("LargeImageName");
                    customerProductImagesTable.Columns.Add("Position");
                    customerProductImagesTable.Columns.Add("LogoPositionID");
                    customerProductImagesTable.Columns.Add("ProductColorID");
                    customerProductImagesTable.Columns.Add("ShowInProductDetails");
                    customerProductImagesTable.Columns.Add("UID");
                    customerProductImagesTable.Columns.Add("Action");

                    DataTable customerProductImagesTranslationsTable = new DataTable("ProductImagesTranslations");
                    customerProductImagesTranslationsTable.Columns.Add("TranslationID");
                    customerProductImagesTranslationsTable.Columns.Add("LanguageID");
                    customerProductImagesTranslationsTable.Columns.Add("LanguageCode");
                    customerProductImagesTranslationsTable.Columns.Add("ObjectID");
                    customerProductImagesTranslationsTable.Columns.Add("ObjectType");
                    customerProductImagesTranslationsTable.Columns.Add("PropertyName");
                    customerProductImagesTranslationsTable.Columns.Add("PropertyValue");
                    customerProductImagesTranslationsTable.Columns.Add("ParentUID");
                    customerProductImagesTranslationsTable.Columns.Add("Action");

                    foreach (Models.ProductImage pi in cp.CustomerProductImages)
                    {
                        // A fresh GUID per image; every translation row of that image repeats it
                        // as ParentUID.
                        string parentUID = Guid.NewGuid().ToString();

                        // LargeImageName is always null here, and a null ShowInProductDetails is
                        // sent as true. Action is the enum name in lower case, for example Delete
                        // becomes "delete".
                        customerProductImagesTable.Rows.Add(pi.ProductImageID, cp.ProductID, pi.ImageName, null, pi.Position, pi.LogoPositionID, pi.ProductColorID, pi.ShowInProductDetails == null ? true : pi.ShowInProductDetails, parentUID, pi.Action.ToString().ToLower());

                        if (pi.Translations != null)
                        {
                            foreach (Models.Translation piTranslation in pi.Translations)
                            {

                                // A deleted or newly created image forces the same action onto
                                // every one of its translations. For any other image action, each
                                // translation keeps its own Action. This assignment also changes
                                // the caller's Translation objects.
                                if (pi.Action == Models.ActionOptions.Delete)
                                    piTranslation.Action = Models.ActionOptions.Delete;
                                else if (pi.Action == Models.ActionOptions.Create)
                                    piTranslation.Action = Models.ActionOptions.Create;

                                // ObjectID comes from the image's ProductImageID, and ObjectType
                                // is fixed to "ProductImages".
                                customerProductImagesTranslationsTable.Rows.Add(piTranslation.TranslationID, piTranslation.LanguageID, piTranslation.LanguageCode, pi.ProductImageID, "ProductImages",
                                    piTranslation.PropertyName, Utils.EmptyString2DBNull(piTranslation.PropertyValue), parentUID, piTranslation.Action.ToString().ToLower());

                            }

                        }

                    }

                    // Both image tables are added together, so the procedure always receives
                    // either both or neither.
                    SqlParameter customerProductImagesSqlParam = cmd.Parameters.AddWithValue("CustomerProductImagesTableParameter", customerProductImagesTable);
                    customerProductImagesSqlParam.SqlDbType = SqlDbType.Structured;

                    SqlParameter customerProductImagesTranslationsSqlParam = cmd.Parameters.AddWithValue("CustomerProductImagesTranslationsTableParameter", customerProductImagesTranslationsTable);
                    customerProductImagesTranslationsSqlParam.SqlDbType = SqlDbType.Structured;

                }

                // Product-level customer translations.
                if (cp.CustomerTranslations != null)
                {

                    DataTable customerTranslationsTable = new DataTable("Translations");
                    customerTranslationsTable.Columns.Add("TranslationID");
                    customerTranslationsTable.Columns.Add("LanguageID");
                    customerTranslationsTable.Columns.Add("LanguageCode");
                    customerTranslationsTable.Columns.Add("ObjectID");
                    customerTranslationsTable.Columns.Add("ObjectType");
                    customerTranslationsTable.Columns.Add("PropertyName");
                    customerTranslationsTable.Columns.Add("PropertyValue");
                    customerTranslationsTable.Columns.Add("ParentUID");
                    customerTranslationsTable.Columns.Add("Action");

                    foreach (Models.Translation cpt in cp.CustomerTranslations)
                    {

                        // ObjectID is set to the product being updated and ObjectType to
                        // "Products". ParentUID and Action are sent as null for every row.
                        customerTranslationsTable.Rows.Add(cpt.TranslationID, cpt.LanguageID, cpt.LanguageCode, cp.ProductID, "Products",
                            cpt.PropertyName, Utils.EmptyString2DBNull(cpt.PropertyValue), null, null);

                    }

                    SqlParameter customerTranslationsSqlParam = cmd.Parameters.AddWithValue("CustomerProductTranslationsTableParameter", customerTranslationsTable);
                    customerTranslationsSqlParam.SqlDbType = SqlDbType.Structured;

                }

                // Prices and their customer fees are sent as two linked tables, using the same
                // UID/ParentUID scheme as the images.
                if (cp.ProductPrices != null)
                {

                    DataTable productPricesTable = new DataTable("ProductPrices");
                    productPricesTable.Columns.Add("ProductPriceID");
                    productPricesTable.Columns.Add("ProductID");
                    productPricesTable.Columns.Add("MinimumQuantity");
                    productPricesTable.Columns.Add("MaximumQuantity");
                    productPricesTable.Columns.Add("Price");
                    productPricesTable.Columns.Add("isFixedPrice");
                    productPricesTable.Columns.Add("UID");
                    productPricesTable.Columns.Add("Action");

                    DataTable productPriceCustomerFeesTable = new DataTable("ProductPriceCustomerFees");
                    productPriceCustomerFeesTable.Columns.Add("ProductPriceCustomerFeeID");
                    productPriceCustomerFeesTable.Columns.Add("ProductPriceID");
                    productPriceCustomerFeesTable.Columns.Add("CustomerID");
                    productPriceCustomerFeesTable.Columns.Add("CustomerFeePercentage");
                    productPriceCustomerFeesTable.Columns.Add("ParentUID");
                    productPriceCustomerFeesTable.Columns.Add("Action");

                    foreach (Models.ProductPrice pp in cp.ProductPrices)
                    {
                        // One GUID per price row, repeated on each of its fee rows.
                        string parentUID = Guid.NewGuid().ToString();

                        productPricesTable.Rows.Add(pp.ProductPriceID, cp.ProductID, pp.MinimumQuantity, pp.MaximumQuantity, pp.Price, pp.isFixedPrice, parentUID, pp.Action.ToString().ToLower());

                        if (pp.ProductPriceCustomerFees != null)
                        {
                            foreach (Models.ProductPriceCustomerFee ppcf in pp.ProductPriceCustomerFees)
                            {
                                // Only a price deletion cascades to its fees; a created price
                                // leaves each fee's own Action unchanged. This also changes the
                                // caller's fee objects.
                                if (pp.Action == Models.ActionOptions.Delete)
                                    ppcf.Action = Models.ActionOptions.Delete;

                                // Each fee keeps its own ProductPriceID and CustomerID, and
                                // ParentUID ties it to the price row sent in this call.
                                productPriceCustomerFeesTable.Rows.Add(ppcf.ProductPriceCustomerFeeID, ppcf.ProductPriceID, ppcf.CustomerID, ppcf.CustomerFeePercentage, parentUID, ppcf.Action.ToString().ToLower());

                            }

                        }

                    }

                    SqlParameter ppTableParameter = cmd.Parameters.AddWithValue("ProductPricesTableParameter", productPricesTable);
                    ppTableParameter.SqlDbType = SqlDbType.Structured;

                    SqlParameter ppcfTableParameter = cmd.Parameters.AddWithValue("ProductPriceCustomerFeesTableParameter", productPriceCustomerFeesTable);
                    ppcfTableParameter.SqlDbType = SqlDbType.Structured;

                }

                // Reads the procedure's RETURN value, not a count of affected rows reported by
                // ExecuteNonQuery.
                SqlParameter retVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);

                retVal.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                // The cast assumes the procedure returns an integer.
                rowsAffected = (int)retVal.Value;


            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // Success means the procedure returned exactly 1, so 0, 2 or any other value gives
            // false.
            return rowsAffected == 1;

        }

        /// <summary>
        /// Runs DeleteCustomerProduct and reports true only when its return value is exactly 1.
        /// </summary>
        public bool deleteCustomerProduct(int customerID, int productID)
        {

            int rowsAffected = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteCustomerProduct]";

                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter retVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);

                retVal.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                rowsAffected = (int)retVal.Value;


            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return rowsAffected == 1;

        }

        /// <summary>
        /// Calls a different procedure, DeleteCustomerFromProduct, and passes its raw return value
        /// back to the caller instead of turning it into a bool.
        /// </summary>
        public int deleteCustomerFromProduct(int customerID, int productID)
        {

            int rowsAffected = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteCustomerFromProduct]";

                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter retVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);

                retVal.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                rowsAffected = (int)retVal.Value;


            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // The raw value lets the caller tell 0 from larger counts.
            return rowsAffected;

        }

        /// <summary>
        /// Bulk variant: sends no CustomerID or ProductID scalar parameters. Each BasicProduct row
        /// carries its own IDs, so one call can touch several customer/product pairs.
        /// </summary>
        public bool updateCustomersProductInfo(Models.CustomerProductInfo cp)
        {
            if (cp == null)
            {
                return false;
            }

            int rowsAffected = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateCustomersProductInfo]";

                // Unlike updateCustomerProduct, an empty list is treated like null here, and no
                // table parameter is sent at all.
                if (cp.BasicProductInfo != null && cp.BasicProductInfo.Count > 0)
                {

                    DataTable basicProductInfoTable = new DataTable("BasicProductInfo");
                    basicProductInfoTable.Columns.Add("CustomerID");
                    basicProductInfoTable.Columns.Add("ProductID");
                    basicProductInfoTable.Columns.Add("UnitHeight");
                    basicProductInfoTable.Columns.Add("UnitWidth");
                    basicProductInfoTable.Columns.Add("UnitDepth");
                    basicProductInfoTable.Columns.Add("HSCode");
                    basicProductInfoTable.Columns.Add("Action");
                    basicProductInfoTable.Columns.Add("ProductDiscountPercentage");
                    basicProductInfoTable.Columns.Add("ProductDiscountEndDate");

                    foreach (Models.BasicProduct bp in cp.BasicProductInfo)
                    {
                        // Values go in column order, where Action comes before the two discount
                        // fields.
                        basicProductInfoTable.Rows.Add(bp.CustomerID, bp.ProductID, bp.UnitHeight, bp.UnitWidth, bp.UnitDepth, bp.HSCode, bp.Action.ToString().ToLower(), bp.ProductDiscountPercentage, bp.ProductDiscountEndDate);

                    }

                    SqlParameter basicProductInfoSqlParam = cmd.Parameters.AddWithValue("BasicProductInfoTableParameter", basicProductInfoTable);
                    basicProductInfoSqlParam.SqlDbType = SqlDbType.Structured;

                }

                // Translations are skipped when null or empty.
                if (cp.CustomerTranslations != null && cp.CustomerTranslations.Count > 0)
                {

                    DataTable customerTranslationsTable = new DataTable("Translations");
                    customerTranslationsTable.Columns.Add("TranslationID");
                    customerTranslationsTable.Columns.Add("LanguageID");
                    customerTranslationsTable.Columns.Add("LanguageCode");
                    customerTranslationsTable.Columns.Add("ObjectID");
                    customerTranslationsTable.Columns.Add("ObjectType");
                    customerTranslationsTable.Columns.Add("PropertyName");
                    customerTranslationsTable.Columns.Add("PropertyValue");
                    customerTranslationsTable.Columns.Add("ParentUID");
                    customerTranslationsTable.Columns.Add("Action");

                    foreach (Models.Translation cpt in cp.CustomerTranslations)
                    {

                        // ObjectID is sent as null because this call names no single product. Each
                        // translation's own Action is sent, whereas updateCustomerProduct sends
                        // null.
                        customerTranslationsTable.Rows.Add(cpt.TranslationID, cpt.LanguageID, cpt.LanguageCode, null, "Products",
                            cpt.PropertyName, Utils.EmptyString2DBNull(cpt.PropertyValue), null, cpt.Action.ToString().ToLower());

                    }

                    SqlParameter customerTranslationsSqlParam = cmd.Parameters.AddWithValue("CustomerProductTranslationsTableParameter", customerTranslationsTable);
                    customerTranslationsSqlParam.SqlDbType = SqlDbType.Structured;

                }

                SqlParameter retVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);

                retVal.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                rowsAffected = (int)retVal.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // Same rule as the other updates: only a return value of exactly 1 counts as success.
            return rowsAffected == 1;

        }


    }
}
