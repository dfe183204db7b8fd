/*
 * Reads, creates, updates and deletes governmental cost records through stored procedures, and
 * turns result rows into model objects. The two getters fill a DataSet, mapping the procedure's
 * first result set to a ProductGovernmentalCosts table and its second to Translations, then hand
 * it to ProcessDataSet. ProcessDataSet builds each cost and takes its name from the matching
 * translation row. Writes send the cost's fields plus, when translations are present, a structured
 * table parameter, and read the procedure's integer return value to choose a result. The other
 * row-processing methods build product and order-item cost links from rows loaded elsewhere, and
 * each database method opens its own connection and closes it in a finally block.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Models;

namespace DataLayer
{
    /// <summary>
    /// Inherits OpenConnection and CloseConnection from BaseClass and declares no fields of its
    /// own, so one instance can serve any number of calls.
    /// </summary>
    public class ProductGovernmentalCosts : BaseClass
    {

        #region Public Methods
        public ProductGovernmentalCosts() { }

        /// <summary>
        /// Returns every cost the procedure yields, optionally limited to one supplier, sorted by
        /// Name. Passing "all" leaves the LanguageCode parameter out. That check is case-sensitive,
        /// so "ALL" is sent as a code while ProcessDataSet still treats it as "all". A null
        /// supplierID omits the SupplierID parameter instead of sending NULL.
        /// </summary>
        public List<ProductGovernmentalCost> getProductGovernmentalCosts(string languageCode, bool translations, int? supplierID) {

            List<ProductGovernmentalCost> productGovernmentalCosts = new List<ProductGovernmentalCost>();
            DataSet oDs = new DataSet();

            // Create connection
            SqlConnection oConnection = OpenConnection();

            // Get
            try {

                SqlCommand oCommand = oConnection.CreateCommand();
                oCommand.CommandType = CommandType.StoredProcedure;
                oCommand.CommandText = "[dbo].[GetProductGovernmentalCosts]";

                // Options
                if (languageCode != "all")
                    oCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                // Filters
                if (supplierID != null) oCommand.Parameters.Add(new SqlParameter("SupplierID", supplierID));

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = oCommand;
                // These mappings name the first and second result sets; ProcessDataSet reads both
                // tables by these names, so the procedure must return the translations result set
                // as well as the costs.
                dataAdapter.TableMappings.Add("Table", "ProductGovernmentalCosts");
                dataAdapter.TableMappings.Add("Table1", "Translations");
                dataAdapter.Fill(oDs);

                // OrderBy uses the default string comparer, which puts null keys first, so costs
                // with no name translation in the chosen language come before the named ones.
                productGovernmentalCosts = ProcessDataSet(oDs, languageCode, translations).OrderBy(o => o.Name).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally {
                // Close connection
                CloseConnection(oConnection);
            }

            return productGovernmentalCosts;
        }

        /// <summary>
        /// Loads a single cost by ID through the same procedure as the list call, with no supplier
        /// filter. It returns the first processed row, or null when the procedure returns no rows.
        /// </summary>
        public ProductGovernmentalCost getProductGovernmentalCost(int productGovernmentalCostID, string languageCode, bool translations)
        {
            ProductGovernmentalCost oProductGovernmentalCost;
            DataSet oDs = new DataSet();

            // Create connection
            SqlConnection oConnection = OpenConnection();

            // Get
            try
            {

                SqlCommand oCommand = oConnection.CreateCommand();
                oCommand.CommandType = CommandType.StoredProcedure;
                oCommand.CommandText = "[dbo].[GetProductGovernmentalCosts]";

                // Options
                oCommand.Parameters.Add(new SqlParameter("ProductGovernmentalCostID", productGovernmentalCostID));
                if (languageCode != "all")
                    oCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = oCommand;
                dataAdapter.TableMappings.Add("Table", "ProductGovernmentalCosts");
                dataAdapter.TableMappings.Add("Table1", "Translations");
                dataAdapter.Fill(oDs);

                List<ProductGovernmentalCost> productGovernmentalCosts = ProcessDataSet(oDs, languageCode, translations);

                if (productGovernmentalCosts.Count > 0)
                    oProductGovernmentalCost = productGovernmentalCosts.First();
                else
                    oProductGovernmentalCost = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Close connection
                CloseConnection(oConnection);
            }
            return oProductGovernmentalCost;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds one model per row of the ProductGovernmentalCosts table. languageCode must not be
        /// null, since ToLower is called on it. "all" in any letter case falls back to "en" for the
        /// name lookup, so a list fetched for all languages still gets English names.
        /// </summary>
        public List<ProductGovernmentalCost> ProcessDataSet(DataSet ds, string languageCode, bool translations)
        {
            List<ProductGovernmentalCost> productGovernmentalCosts = new List<ProductGovernmentalCost>();

            // Language fallback
            languageCode = (languageCode.ToLower() == "all" ? "en" : languageCode);

            foreach (DataRow row in ds.Tables["ProductGovernmentalCosts"].Rows)
            {
                // Nullable columns are compared with DBNull before unboxing, because unboxing
                // DBNull to int?, decimal? or bool? throws. Country goes through ToString, so a
                // DBNull country becomes an empty string.
                ProductGovernmentalCost oProductGovernmentalCost = new ProductGovernmentalCost
                {
                    ProductGovernmentalCostID = (int)row["ProductGovernmentalCostID"],
                    SupplierID = (row["SupplierID"] == DBNull.Value ? (int?)null : (int?)row["SupplierID"]),
                    Country = row["Country"].ToString(),
                    DefaultPrice = (row["DefaultPrice"] == DBNull.Value ? (decimal?)null : (decimal?)row["DefaultPrice"]),
                    DefaultCurrencyID = (row["DefaultCurrencyID"] == DBNull.Value ? (int?)null : (int?)row["DefaultCurrencyID"]),
                    DefaultProductAdditionalCostTypeID = (row["DefaultProductAdditionalCostTypeID"] == DBNull.Value ? (int?)null : (int?)row["DefaultProductAdditionalCostTypeID"]),
                    DefaultIsOptionalForBuyer = (row["DefaultIsOptional"] == DBNull.Value ? (bool?)null : (bool?)row["DefaultIsOptional"]),
                };

                //Check translations
                if (translations) {
                    // Only when translations is true, every translation row whose ObjectID equals
                    // this cost's ID, in all languages, is passed to Translations.ProcessDataRows.
                    oProductGovernmentalCost.Translations = new Translations().ProcessDataRows(ds.Tables["Translations"].Select(string.Format("ObjectID = {0}", (int)row["ProductGovernmentalCostID"])));
                }

                // Translate Name
                if (ds.Tables["Translations"].Rows.Count > 0)
                {
                    // The name is the PropertyValue of the first translation row that matches this
                    // cost, the chosen language and PropertyName GovernmentalCostName. Single
                    // quotes in the code are doubled so they stay inside the filter's string
                    // literal. With no match, indexing [0] throws and the empty catch leaves Name
                    // unset; for example, a cost that has only a French name gets no name when
                    // looked up as "en".
                    try{
                        oProductGovernmentalCost.Name = ds.Tables["Translations"].Select(string.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'GovernmentalCostName'", (int)row["ProductGovernmentalCostID"], languageCode.Replace("'", "''")))[0]["PropertyValue"].ToString();
                    } catch { }
                }

                productGovernmentalCosts.Add(oProductGovernmentalCost);
            }

            return productGovernmentalCosts;
        }

        /// <summary>
        /// Inserts a cost and its translations and returns null for a null argument. Otherwise the
        /// result depends on the procedure's return value: 0 gives a success message with the new
        /// ID, 2 gives "ErrorDuplicatePCCCO", 3 gives "ErrorDuplicateName", and any other value
        /// gives an empty string.
        /// </summary>
        public string createProductGovernmentalCost(ProductGovernmentalCost productGovernmentalCost){

            string result = string.Empty;

            if (productGovernmentalCost == null)
                return null;
            
            int success = 0;
            int? productGovernmentalCostIDreturn = null;

            SqlConnection oConnection = OpenConnection();

            try
            {
                SqlCommand oCommand = oConnection.CreateCommand();
                oCommand.CommandType = CommandType.StoredProcedure;
                oCommand.CommandText = "[dbo].[CreateProductGovernmentalCost]";

                // Parameters
                oCommand.Parameters.Add(new SqlParameter("SupplierID", productGovernmentalCost.SupplierID));
                oCommand.Parameters.Add(new SqlParameter("Country", productGovernmentalCost.Country));
                oCommand.Parameters.Add(new SqlParameter("DefaultPrice", productGovernmentalCost.DefaultPrice));
                oCommand.Parameters.Add(new SqlParameter("DefaultCurrencyID", productGovernmentalCost.DefaultCurrencyID));
                oCommand.Parameters.Add(new SqlParameter("DefaultProductAdditionalCostTypeID", productGovernmentalCost.DefaultProductAdditionalCostTypeID));
                oCommand.Parameters.Add(new SqlParameter("DefaultIsOptional", productGovernmentalCost.DefaultIsOptionalForBuyer));

                // Table valued parameter
                if (productGovernmentalCost.Translations != null)
                {
                    // A table-valued parameter built from a DataTable is matched to the table type
                    // by column position, so this column order must match the type the procedure
                    // declares. updateProductGovernmentalCost builds the same layout.
                    DataTable Translations = new DataTable("Translations");
                    Translations.Columns.Add("TranslationID");
                    Translations.Columns.Add("LanguageID");
                    Translations.Columns.Add("LanguageCode");
                    Translations.Columns.Add("ObjectID");
                    Translations.Columns.Add("ObjectType");
                    Translations.Columns.Add("PropertyName");
                    Translations.Columns.Add("PropertyValue");
                    Translations.Columns.Add("ParentUID");
                    Translations.Columns.Add("Action");

                    foreach (Translation oTranslation in productGovernmentalCost.Translations)
                    {
                        // New translations have no TranslationID and no ObjectID, because the
                        // cost's ID only exists after the insert, and every row is marked
                        // "insert". PropertyValue is passed through Utils.EmptyString2DBNull.
                        Translations.Rows.Add(new object[] {
                        null,
                        oTranslation.LanguageID,
                        oTranslation.LanguageCode,
                        null,
                        "ProductGovernmentalCosts",
                        oTranslation.PropertyName,
                        Utils.EmptyString2DBNull(oTranslation.PropertyValue),
                        null,
                        "insert"});
                    }

                    SqlParameter TranslationsTableParameter = oCommand.Parameters.AddWithValue("TranslationsTableParameter", Translations);
                    // Setting Structured makes ADO.NET send the DataTable as a table-valued
                    // parameter rather than inferring a type from the value.
                    TranslationsTableParameter.SqlDbType = SqlDbType.Structured;
                }

                // Output
                SqlParameter ProductGovernmentalCostIDOutputParameter = oCommand.Parameters.Add(
                    new SqlParameter("ProductGovernmentalCostID", SqlDbType.Int)
                );
                // The ID of the new row comes back through this output parameter after
                // ExecuteNonQuery.
                ProductGovernmentalCostIDOutputParameter.Direction = ParameterDirection.Output;

                // Return value variable
                SqlParameter returnValue = oCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                // The ReturnValue direction captures the integer the procedure returns, which is
                // read below as the status code.
                returnValue.Direction = ParameterDirection.ReturnValue;

                oCommand.ExecuteNonQuery();
                success = (int)returnValue.Value;

                // A DBNull output becomes null. ToString on an empty int? yields an empty string,
                // so the success message then ends without an ID; with ID 42 it reads
                // "...ProductGovernmentalCostID 42".
                productGovernmentalCostIDreturn = Convert.IsDBNull(ProductGovernmentalCostIDOutputParameter.Value) ? (int?)null : (int?)ProductGovernmentalCostIDOutputParameter.Value;

            } catch(Exception ex) {
                throw ex;
            } finally {
                CloseConnection(oConnection);
            }

            // success keeps its initial 0 only if it was never assigned, and any exception from
            // the call has already left the method, so reaching here means the procedure's status
            // was read.
            if (success == 0)
            {
                result = "Governmental Cost successfully created. ProductGovernmentalCostID " + productGovernmentalCostIDreturn.ToString();
            }
            else if (success == 2)
            {
                result = "ErrorDuplicatePCCCO";
            }
            else if (success == 3)
            {
                result = "ErrorDuplicateName";
            }

            return result;
        }

        /// <summary>
        /// Updates the cost named by productGovernmentalCostID; the argument's own ID is not read
        /// and SupplierID is not sent. Here success is return value 1, not 0 as in create. Values 2
        /// and 3 map to the same error tokens, and any other value gives an empty string.
        /// </summary>
        public string updateProductGovernmentalCost(ProductGovernmentalCost productGovernmentalCost, int productGovernmentalCostID) {

            string result = string.Empty;

            if (productGovernmentalCost == null)
                return null;
            
            int success = 0;

            SqlConnection oConnection = OpenConnection();

            try
            {
                SqlCommand oCommand = oConnection.CreateCommand();
                oCommand.CommandType = CommandType.StoredProcedure;
                oCommand.CommandText = "[dbo].[UpdateProductGovernmentalCost]";

                // Parameters
                oCommand.Parameters.Add(new SqlParameter("ProductGovernmentalCostID", productGovernmentalCostID));
                oCommand.Parameters.Add(new SqlParameter("Country", productGovernmentalCost.Country));
                oCommand.Parameters.Add(new SqlParameter("DefaultPrice", productGovernmentalCost.DefaultPrice));
                oCommand.Parameters.Add(new SqlParameter("DefaultCurrencyID", productGovernmentalCost.DefaultCurrencyID));
                oCommand.Parameters.Add(new SqlParameter("DefaultProductAdditionalCostTypeID", productGovernmentalCost.DefaultProductAdditionalCostTypeID));
                oCommand.Parameters.Add(new SqlParameter("DefaultIsOptional", productGovernmentalCost.DefaultIsOptionalForBuyer));

                // Table valued parameter
                if (productGovernmentalCost.Translations != null)
                {
                    DataTable Translations = new DataTable("Translations");
                    Translations.Columns.Add("TranslationID");
                    Translations.Columns.Add("LanguageID");
                    Translations.Columns.Add("LanguageCode");
                    Translations.Columns.Add("ObjectID");
                    Translations.Columns.Add("ObjectType");
                    Translations.Columns.Add("PropertyName");
                    Translations.Columns.Add("PropertyValue");
                    Translations.Columns.Add("ParentUID");
                    Translations.Columns.Add("Action");

                    foreach (Translation oTranslation in productGovernmentalCost.Translations)
                    {
                        // Existing translations carry their TranslationID and this cost's ID as
                        // ObjectID. Each row's Action column holds the lower-cased text of the
                        // translation's Action value rather than a fixed "insert".
                        Translations.Rows.Add(new object[] {
                        oTranslation.TranslationID,
                        oTranslation.LanguageID,
                        oTranslation.LanguageCode,
                        productGovernmentalCostID,
                        "ProductGovernmentalCosts",
                        oTranslation.PropertyName,
                        Utils.EmptyString2DBNull(oTranslation.PropertyValue),
                        null,
                        oTranslation.Action.ToString().ToLower()});
                    }

                    SqlParameter TranslationsTableParameter = oCommand.Parameters.AddWithValue("TranslationsTableParameter", Translations);
                    TranslationsTableParameter.SqlDbType = SqlDbType.Structured;
                }

                // Return value variable
                SqlParameter returnValue = oCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;

                try
                {
                    oCommand.ExecuteNonQuery();
                    success = (int)returnValue.Value;
                }
                catch
                {
                    throw;
                }

            } catch(Exception ex) {
                throw ex;
            } finally {
                CloseConnection(oConnection);
            }

            // success starts at 0, which matches none of these codes, so the result is an empty
            // string unless the procedure returns 1, 2 or 3.
            if (success == 1)
            {
                result = "Governmental Cost successfully updated.";
            }
            else if (success == 2)
            {
                result = "ErrorDuplicatePCCCO";
            }
            else if (success == 3)
            {
                result = "ErrorDuplicateName";
            }

            return result;
        }

        /// <summary>
        /// Deletes one cost by ID. It returns true only when the procedure's return value is 1, and
        /// false for any other status.
        /// </summary>
        public bool deleteProductGovernmentalCost(int productGovernmentalCostID) {

            int success = 0;

            SqlConnection oConnection = OpenConnection();

            try
            {
                SqlCommand oCommand = oConnection.CreateCommand();
                oCommand.CommandType = CommandType.StoredProcedure;
                oCommand.CommandText = "[dbo].[DeleteProductGovernmentalCost]";

                // Parameters
                oCommand.Parameters.Add(new SqlParameter("ProductGovernmentalCostID", productGovernmentalCostID));

                // Return value variable
                SqlParameter returnValue = oCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;

                oCommand.ExecuteNonQuery();
                success = (int)returnValue.Value;

            } catch(Exception ex) {
                throw ex;
            } finally {
                CloseConnection(oConnection);
            }

            return (success == 1);
        }

        /// <summary>
        /// Builds product cost links from rows loaded by another query. CurrencyID,
        /// ProductAdditionalCostTypeID, ProductAdditionalCostTypeCode and isOptional are unboxed
        /// directly, so a DBNull in any of them throws InvalidCastException. Admin callers get the
        /// stored price unchanged and unrounded.
        /// </summary>
        public List<Product_ProductGovernmentalCost> ProcessProductDataRows(IEnumerable<DataRow> rowsProductGovernmentalCosts, bool isAdmin, double VATPercentageToInclude) {
            
            int percentageDecimal = 100;
            List<Product_ProductGovernmentalCost> productGovernmentalCosts = new List<Product_ProductGovernmentalCost>();

            foreach (DataRow row in rowsProductGovernmentalCosts) {

                Product_ProductGovernmentalCost oProduct_ProductGovernmentalCost = new Product_ProductGovernmentalCost
                {
                    ProductGovernmentalCostID = (int)row["ProductGovernmentalCostID"],
                    Price = (row["Price"] == DBNull.Value ? (decimal?)null : (decimal?)row["Price"]),
                    CurrencyID = (int)row["CurrencyID"],
                    Name = (row["ProductGovernmentalCostName"] != DBNull.Value ? row["ProductGovernmentalCostName"].ToString() : null),
                    ProductAdditionalCostTypeID = (int)row["ProductAdditionalCostTypeID"],
                    CostTypeCode = (string)row["ProductAdditionalCostTypeCode"],
                    CostTypeName = (row["ProductAdditionalCostTypeName"] != DBNull.Value ? row["ProductAdditionalCostTypeName"].ToString() : null),
                    isOptionalForBuyer = (bool)row["isOptional"],
                    CountryName = row["CountryName"].ToString(),
                    CountryAlpha2Code = row["CountryAlpha2Code"].ToString(),
                    CountryAlpha3Code = row["CountryAlpha3Code"].ToString()
                };

                if (!isAdmin) {
                    // For non-admins, VATPercentageToInclude is added as a percentage and the
                    // result is passed to Utils.LinkRound. For example, Price 10.00 with VAT 21
                    // gives 10.00 + (10.00 × 21) / 100 = 12.10 before rounding. A null price stays
                    // null and is still passed to LinkRound.
                    if (oProduct_ProductGovernmentalCost.Price != null)
                        oProduct_ProductGovernmentalCost.Price += (oProduct_ProductGovernmentalCost.Price*(decimal)VATPercentageToInclude)/percentageDecimal;
                    oProduct_ProductGovernmentalCost.Price = Utils.LinkRound(oProduct_ProductGovernmentalCost.Price);
                }

                productGovernmentalCosts.Add(oProduct_ProductGovernmentalCost);
            }

            return productGovernmentalCosts;
        }

        /// <summary>
        /// Builds product cost links for import. It keeps ProductID and the raw stored price,
        /// applies no VAT and no rounding, and reads no name or country data. Every column except
        /// Price is unboxed directly, so each must be non-null.
        /// </summary>
        public List<Product_ProductGovernmentalCost> ProcessImportProductDataRows(IEnumerable<DataRow> rowsProductGovernmentalCosts)
        {
            List<Product_ProductGovernmentalCost> productGovernmentalCosts = new List<Product_ProductGovernmentalCost>();

            foreach (DataRow row in rowsProductGovernmentalCosts)
            {
                Product_ProductGovernmentalCost oProduct_ProductGovernmentalCost = new Product_ProductGovernmentalCost
                {
                    ProductID = (int)row["ProductID"],
                    ProductGovernmentalCostID = (int)row["ProductGovernmentalCostID"],
                    Price = (row["Price"] == DBNull.Value ? (decimal?)null : (decimal?)row["Price"]),
                    CurrencyID = (int)row["CurrencyID"],
                    ProductAdditionalCostTypeID = (int)row["ProductAdditionalCostTypeID"],
                    isOptionalForBuyer = (bool)row["isOptional"]
                };

                productGovernmentalCosts.Add(oProduct_ProductGovernmentalCost);
            }

            return productGovernmentalCosts;
        }

        /// <summary>
        /// Builds cost lines for order items. GovernmentalCostPrice is unboxed straight to
        /// decimal?, which throws on DBNull, so each row must carry a price. The price then passes
        /// through Utils.LinkRound, with no VAT step.
        /// </summary>
        public List<OrderItem_ProductGovernmentalCost> ProcessOrderItemDataRows(IEnumerable<DataRow> rowsOrderItemGovernmentalCosts)
        {
            List<OrderItem_ProductGovernmentalCost> productGovernmentalCosts = new List<OrderItem_ProductGovernmentalCost>();

            foreach (DataRow row in rowsOrderItemGovernmentalCosts)
            {
                OrderItem_ProductGovernmentalCost oOrderItem_ProductGovernmentalCost = new OrderItem_ProductGovernmentalCost
                {
                    ProductGovernmentalCostID = (int)row["ProductGovernmentalCostID"],
                    Price = (decimal?)row["GovernmentalCostPrice"],
                    ProductAdditionalCostTypeID = (int)row["ProductAdditionalCostTypeID"],
                    CostTypeCode =(string)row["ProductAdditionalCostTypeCode"]
                };

                // Indexing a DataRow by a missing column name throws ArgumentException. The empty
                // catch lets rows from a result set without these columns still load, with Name
                // and CostTypeName left unset.
                try {
                    oOrderItem_ProductGovernmentalCost.Name = (row["ProductGovernmentalCostName"] != DBNull.Value ? row["ProductGovernmentalCostName"].ToString() : null);
                    oOrderItem_ProductGovernmentalCost.CostTypeName = (row["ProductAdditionalCostTypeName"] != DBNull.Value ? row["ProductAdditionalCostTypeName"].ToString() : null);
                } catch { }

                oOrderItem_ProductGovernmentalCost.Price = Utils.LinkRound(oOrderItem_ProductGovernmentalCost.Price);

                productGovernmentalCosts.Add(oOrderItem_ProductGovernmentalCost);
            }

            return productGovernmentalCosts;
        }

        #endregion
    }
}
