/*
 * Reads and writes product colours through SQL Server stored procedures and turns the returned
 * DataSets or DataRows into model objects. The query methods build a stored-procedure command and
 * add optional filters only when they are supplied. They fill a DataSet whose result sets are
 * renamed through table mappings, then hand it to one of the Process methods. ProcessDataSet is
 * the shared mapper for the colour-list procedures: it needs both a ProductColors and a
 * Translations table and takes each colour's display name from the translation rows. The create,
 * update, delete and check methods read the procedure's integer RETURN value and turn it into a
 * message, a boolean, a raw number or a nullable ID.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using Models;
using Newtonsoft.Json;

namespace DataLayer
{
    /// <summary>
    /// OpenConnection and CloseConnection come from BaseClass. Every database method here pairs
    /// them in try/finally, so the connection is closed whether the procedure succeeds or throws.
    /// </summary>
    public class ProductColors : BaseClass
    {
        /// <summary>
        /// Loads colours through GetProductColors with any mix of filters. Nullable filters are
        /// sent only when they have a value. OnlyParentColors, IsWebshop and ChildColors always go
        /// as 1/0, and IncludeDeleted always goes as a bool. The rows are mapped by ProcessDataSet,
        /// so translation lists are attached only when translations is true.
        /// </summary>
        public List<ProductColor> getProductColors(string languageCode, bool translations, int? supplierID, int? customerID, int? productID, bool onlyParentColors, int? productColorID, bool childColors, int? userID, bool isWebshop, bool includeDeleted = false)
        {
            List<ProductColor> records = new List<ProductColor>();

            DataSet ds = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetProductColors]";
                // The exact string "all" sends no language filter. ProcessDataSet still needs a
                // single language for the display name and uses "en" in that case.
                if (languageCode != "all") command.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (supplierID.HasValue) command.Parameters.Add(new SqlParameter("SupplierID", supplierID.Value));
                if (customerID.HasValue) command.Parameters.Add(new SqlParameter("CustomerID", customerID.Value));
                if (productID.HasValue) command.Parameters.Add(new SqlParameter("ProductID", productID.Value));
                if (userID.HasValue) command.Parameters.Add(new SqlParameter("UserID", userID.Value));
                command.Parameters.Add(new SqlParameter("OnlyParentColors", (onlyParentColors ? 1 : 0)));
                command.Parameters.Add(new SqlParameter("IsWebshop", (isWebshop ? 1 : 0)));
                command.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));
                if (productColorID.HasValue) command.Parameters.Add(new SqlParameter("ProductColorID", productColorID.Value));
                command.Parameters.Add(new SqlParameter("ChildColors", (childColors ? 1 : 0)));

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = command;
                // These mappings rename the first and second result sets so ProcessDataSet can
                // find them by name. ProcessDataSet reads the Translations table for every colour
                // row, so the procedure has to return both sets.
                dataAdapter.TableMappings.Add("Table", "ProductColors");
                dataAdapter.TableMappings.Add("Table1", "Translations");

                dataAdapter.Fill(ds);
                records = ProcessDataSet(ds, languageCode, translations);

                // Outside the webshop the list is re-sorted by parent colour name, then by name,
                // so rows sharing a parent sit together. Webshop callers get the procedure's row
                // order unchanged.
                if (!isWebshop) records = records.OrderBy(o => o.ParentColorName).ThenBy(o => o.Name).ToList();
            }
            catch (Exception ex) { throw ex; }
            finally { CloseConnection(connection); }

            return records;
        }

        /// <summary>
        /// Fetches one colour by ID through the same procedure as getProductColors, sending only
        /// ProductColorID and the language; the other filters and flags are not sent. It returns
        /// the first mapped row, or null when the procedure returns none.
        /// </summary>
        public ProductColor getProductColor(int productColorID, string languageCode, bool translations)
        {
            ProductColor record;

            DataSet ds = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetProductColors]";
                command.Parameters.Add(new SqlParameter("ProductColorID", productColorID));
                if (languageCode != "all") command.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = command;
                dataAdapter.TableMappings.Add("Table", "ProductColors");
                dataAdapter.TableMappings.Add("Table1", "Translations");

                dataAdapter.Fill(ds);
                List<ProductColor> records = ProcessDataSet(ds, languageCode, translations);
                if (records.Count > 0) record = records.First();
                else record = null;
            }
            catch (Exception ex) { throw ex; }
            finally { CloseConnection(connection); }

            return record;
        }

        /// <summary>
        /// Maps the ProductColors table of a filled DataSet to models. For each row it copies IDs
        /// and codes, splits ColorCode and, if asked, attaches that colour's translations. It then
        /// sets Name from the Translations row matching this ID, the chosen language and
        /// PropertyName 'ProductColorName'. Name is never read from a column of the colour row
        /// itself.
        /// </summary>
        public List<ProductColor> ProcessDataSet(DataSet ds, string languageCode, bool translations)
        {
            List<ProductColor> records = new List<ProductColor>();
            // Any casing of "all" becomes "en", so one display language is always available for
            // the name lookup: "ALL" gives "en", while "de" stays "de". ToLower requires
            // languageCode to be non-null.
            languageCode = languageCode.ToLower() == "all" ? "en" : languageCode;

            try
            {
                foreach (DataRow dr in ds.Tables["ProductColors"].Rows)
                {
                    // ParentColorName, TotalItemsCount and SupplierName are optional columns; when
                    // the procedure omits them, the model gets null, 0 and an empty string
                    // respectively. ProductColorID and ColorCode are required, and ProductColorID
                    // is cast directly, so it must be non-null.
                    var productColor = new ProductColor
                    {
                        ProductColorID = (int)dr["ProductColorID"],
                        SupplierID = dr["SupplierID"] == DBNull.Value ? (int?)null : (int)dr["SupplierID"],
                        ParentColorID = dr["ParentColorID"] == DBNull.Value ? (int?)null : (int)dr["ParentColorID"],
                        ParentColorName = ds.Tables["ProductColors"].Columns.Contains("ParentColorName") ? dr["ParentColorName"].ToString() : null,
                        TotalItemsCount = ds.Tables["ProductColors"].Columns.Contains("TotalItemsCount") ? (int)dr["TotalItemsCount"] : 0,
                        ColorCode = dr["ColorCode"].ToString(),
                        SupplierName = ds.Tables["ProductColors"].Columns.Contains("SupplierName") ? dr["SupplierName"].ToString() : ""
                    };

                    // ColorCode can hold several codes separated by commas. Each piece is kept
                    // exactly as split, with no trimming and with empty pieces retained: "A,B"
                    // gives ["A","B"], "A, B" gives ["A"," B"], and a null or blank ColorCode
                    // gives an empty list.
                    productColor.ColorCodes = new List<string>();
                    if (!string.IsNullOrWhiteSpace(productColor.ColorCode))
                    {
                        string[] colorCodes = productColor.ColorCode.Split(",".ToCharArray());
                        if (colorCodes.Length > 0)
                        {
                            foreach (var colorCode in colorCodes)
                            {
                                productColor.ColorCodes.Add(colorCode);
                            }
                        }
                    }

                    if (translations)
                    {
                        // No language filter is applied here, so the list holds every translation
                        // row the procedure returned for this ObjectID. The filter is built from
                        // an int, so it needs no quoting.
                        productColor.Translations = new Translations().ProcessDataRows(ds.Tables["Translations"].Select(string.Format("ObjectID = {0}", (int)dr["ProductColorID"])));
                    }

                    // The name lookup runs whenever the Translations table has rows, whatever the
                    // translations flag says. Single quotes in the language code are doubled
                    // because the code sits inside a DataTable.Select filter string. The first
                    // matching row wins. With no match, Name keeps the model's initial value. A
                    // filter-evaluation exception is swallowed, so it does not stop the mapping of
                    // the remaining rows.
                    if (ds.Tables["Translations"].Rows.Count > 0)
                    {
                        try
                        {
                            DataRow[] drTranslation = ds.Tables["Translations"].Select(string.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ProductColorName'", productColor.ProductColorID, languageCode.Replace("'", "''")));
                            if (drTranslation.Count() > 0) productColor.Name = drTranslation[0]["PropertyValue"].ToString();
                        }
                        catch { /* Nothing to do */ }
                    }

                    records.Add(productColor);
                }
            }
            catch (Exception ex) { throw ex; }

            return records;
        }

        /// <summary>
        /// Returns the colour facets for a product search through GetSearchColors. Each populated
        /// SearchRequest field becomes a parameter, and the two nullable booleans are converted to
        /// 1/0. Only one result set is mapped, and ProcessSearchColorsDataSet folds the
        /// price-slider range onto the first record.
        /// </summary>
        public List<ProductColor> getSearchColors(string languageCode, SearchRequest search)
        {
            List<ProductColor> records = new List<ProductColor>();

            DataSet ds = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetSearchColors]";

                // Unlike the other queries, LanguageCode is always sent here, including the value
                // "all".
                command.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (!String.IsNullOrWhiteSpace(search.ProductName)) {
                    // The trimmed and rewritten ProductName is written back into the caller's
                    // SearchRequest, so the caller sees the changed value after this call.
                    search.ProductName = search.ProductName.Trim();
                    // Each occurrence of the two characters "@_" becomes one double-quote
                    // character before the name is sent; for example, @_red@_ becomes "red"
                    // wrapped in quotes. In the pattern, \@ is an escaped literal @.
                    search.ProductName = Regex.Replace(search.ProductName, "\\@_", "\"");
                    command.Parameters.Add(new SqlParameter("ProductName", search.ProductName));
                }
                if (!String.IsNullOrWhiteSpace(search.ProductMaterial)) {
                    // ProductMaterial is likewise trimmed in place on the caller's object but
                    // otherwise sent unchanged.
                    search.ProductMaterial = search.ProductMaterial.Trim();
                    command.Parameters.Add(new SqlParameter("ProductMaterial", search.ProductMaterial));
                }
                if (search.CurrencyID.HasValue) command.Parameters.Add(new SqlParameter("CurrencyID", search.CurrencyID));
                if (search.CategoryID.HasValue) command.Parameters.Add(new SqlParameter("CategoryID", search.CategoryID));
                if (search.Quantity.HasValue) command.Parameters.Add(new SqlParameter("Quantity", search.Quantity));
                if (search.PriceFrom.HasValue) command.Parameters.Add(new SqlParameter("PriceFrom", search.PriceFrom));
                if (search.PriceTo.HasValue) command.Parameters.Add(new SqlParameter("PriceTo", search.PriceTo));
                if (search.DeliveryDate.HasValue) command.Parameters.Add(new SqlParameter("DeliveryDate", search.DeliveryDate));
                if (search.ColorID.HasValue) command.Parameters.Add(new SqlParameter("ColorID", search.ColorID));
                if (search.CustomerID.HasValue) command.Parameters.Add(new SqlParameter("CustomerID", search.CustomerID));
                if (search.FirstSubcategoryRule.HasValue) command.Parameters.Add(new SqlParameter("FirstSubcategoryRule", search.FirstSubcategoryRule.Value ? 1 : 0));
                if (search.MinimumSupplierQualityLevel.HasValue) command.Parameters.Add(new SqlParameter("MinimumSupplierQualityLevel", search.MinimumSupplierQualityLevel));
                if (search.ShowPricesIncludingLogoType.HasValue) command.Parameters.Add(new SqlParameter("ShowPricesIncludingLogoType", search.ShowPricesIncludingLogoType));
                if (search.UserID.HasValue) command.Parameters.Add(new SqlParameter("UserID", search.UserID));
                if (search.isWebshop.HasValue) command.Parameters.Add(new SqlParameter("IsWebshop", search.isWebshop.Value ? 1 : 0));
                // Tag IDs travel as a table-valued parameter with one ProductTagID column and one
                // row per ID, in list order. A non-null empty list still sends an empty table,
                // while a null list omits the parameter. SqlDbType is set to Structured so the
                // DataTable is sent as a table-valued parameter.
                if (search.ProductTagIDs != null)
                {
                    DataTable dt = new DataTable("Tags");

                    dt.Columns.Add("ProductTagID");

                    foreach (int ptI in search.ProductTagIDs)
                    {
                        dt.Rows.Add(ptI);
                    }

                    var tvpParam = command.Parameters.AddWithValue("ProductTagIDs", dt);
                    tvpParam.SqlDbType = System.Data.SqlDbType.Structured;
                }

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = command;
                dataAdapter.TableMappings.Add("Table", "ProductColors");

                dataAdapter.Fill(ds);
                records = ProcessSearchColorsDataSet(ds);
            }
            catch (Exception ex) { throw ex; }
            finally { CloseConnection(connection); }

            return records;
        }

        /// <summary>
        /// Turns GetSearchColors rows into colours and reduces the per-row price columns to a
        /// single range for the whole result. Any column may be DBNull, including ProductColorID.
        /// Rows without an ID stay in the list until the trimming step below, and their ColorCodes
        /// is not initialised here.
        /// </summary>
        public List<ProductColor> ProcessSearchColorsDataSet(DataSet ds)
        {

            List<ProductColor> records = new List<ProductColor>();
            foreach (DataRow dr in ds.Tables["ProductColors"].Rows)
            {
                ProductColor record = new ProductColor();
                record.ProductColorID = dr["ProductColorID"] != DBNull.Value ? (int?)dr["ProductColorID"] : null;
                record.ColorCode = dr["ColorCode"] != DBNull.Value ? dr["ColorCode"].ToString() : null;
                record.Name = dr["ColorName"] != DBNull.Value ? dr["ColorName"].ToString() : null;
                record.SliderMinPrice = dr["SliderMinPrice"] != DBNull.Value ? (decimal?)dr["SliderMinPrice"] : (decimal?)null;
                record.SliderMaxPrice = dr["SliderMaxPrice"] != DBNull.Value ? (decimal?)dr["SliderMaxPrice"] : (decimal?)null;

                if (record.ProductColorID != null)
                {
                    record.ColorCodes = new List<string>();
                    if (!String.IsNullOrWhiteSpace(record.ColorCode))
                    {
                        string[] colorCodes = record.ColorCode.Split(",".ToCharArray());
                        if (colorCodes.Length > 0)
                        {
                            foreach (var colorCode in colorCodes)
                            {
                                record.ColorCodes.Add(colorCode);
                            }
                        }
                    }
                }

                records.Add(record);
            }

            // Min and Max over nullable decimals skip nulls and return null when every value is
            // null or the list is empty, so an empty result reaches the Count check without
            // throwing. Example: rows with (min 5, max 50) and (min 10, max 20) give 5 and 50.
            var sliderMinPriceValue = records.Min(x => x.SliderMinPrice);
            var sliderMaxPriceValue = records.Max(x => x.SliderMaxPrice);

            if (records.Count > 0)
            {
                // Select is used only for its side effect. ToList forces it to run over every
                // record, clearing all slider values, and the resulting list itself is not kept.
                records.Select(x =>
                {
                    x.SliderMinPrice = null;
                    x.SliderMaxPrice = null;
                    return x;

                }).ToList();

                // The first record without a ProductColorID is dropped, but only when other
                // records remain. A result holding only that row still comes back with one record
                // to carry the range. Any further ID-less rows are kept.
                var record = records.Where(x => !x.ProductColorID.HasValue).FirstOrDefault();
                if (record != null && records.Count > 1)
                {
                    records.Remove(record);
                }

                // The overall range computed before clearing goes onto whichever record is now
                // first. Example: rows (no ID, 5–50) and (ID 3, 10–20) leave just colour 3,
                // carrying 5 and 50. A single ID-less row stays and carries 5 and 50 itself.
                records[0].SliderMinPrice = sliderMinPriceValue;
                records[0].SliderMaxPrice = sliderMaxPriceValue;

            }
            return records;
        }

        /// <summary>
        /// Same mapping as getProductColors, but through GetProductColorsWithPagination with paging
        /// and name filters. IncludeDeleted is not sent, and the results are not re-sorted, so the
        /// procedure's order is kept. PageSize, PageIndex and ShowAllColors are sent only when set.
        /// Name is sent whenever it is not null, so an empty string still goes as a filter value.
        /// </summary>
        public List<ProductColor> getProductColorsWithPagination(string languageCode, bool translations, int? supplierID, int? customerID, int? productID, bool onlyParentColors, int? productColorID, bool childColors, int? userID, bool isWebshop, int? pageSize, int? pageIndex, bool? showAllColors, string name)
        {
            List<ProductColor> records = new List<ProductColor>();

            DataSet ds = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetProductColorsWithPagination]";
                if (languageCode != "all") command.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (supplierID.HasValue) command.Parameters.Add(new SqlParameter("SupplierID", supplierID.Value));
                if (customerID.HasValue) command.Parameters.Add(new SqlParameter("CustomerID", customerID.Value));
                if (productID.HasValue) command.Parameters.Add(new SqlParameter("ProductID", productID.Value));
                if (userID.HasValue) command.Parameters.Add(new SqlParameter("UserID", userID.Value));
                command.Parameters.Add(new SqlParameter("OnlyParentColors", (onlyParentColors ? 1 : 0)));
                command.Parameters.Add(new SqlParameter("IsWebshop", (isWebshop ? 1 : 0)));
                if (productColorID.HasValue) command.Parameters.Add(new SqlParameter("ProductColorID", productColorID.Value));
                command.Parameters.Add(new SqlParameter("ChildColors", (childColors ? 1 : 0)));
                if (pageSize.HasValue) command.Parameters.Add(new SqlParameter("PageSize", pageSize.Value));
                if (pageIndex.HasValue) command.Parameters.Add(new SqlParameter("PageIndex", pageIndex.Value));
                if (showAllColors.HasValue) command.Parameters.Add(new SqlParameter("ShowAllColors", showAllColors));
                if (name != null) command.Parameters.Add(new SqlParameter("Name", name));

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = command;
                dataAdapter.TableMappings.Add("Table", "ProductColors");
                dataAdapter.TableMappings.Add("Table1", "Translations");

                dataAdapter.Fill(ds);
                records = ProcessDataSet(ds, languageCode, translations);
            }
            catch (Exception ex) { throw ex; }
            finally { CloseConnection(connection); }

            return records;
        }

        /// <summary>
        /// Looks colours up by name through GetProductColors, sending ColorName only when name has
        /// visible characters. It then keeps only colours whose Name is non-empty. ProcessDataSet
        /// sets Name solely from a translation in the lookup language ("en" for "all"). Colours
        /// without such a translation are therefore dropped even when the procedure returned them.
        /// </summary>
        public List<ProductColor> GetColorsByName(string languageCode, bool translations, int? supplierID, string name, bool includeDeleted = false)
        {
            List<ProductColor> records = new List<ProductColor>();

            DataSet ds = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetProductColors]";
                if (supplierID.HasValue) command.Parameters.Add(new SqlParameter("SupplierID", supplierID.Value));
                if (languageCode != "all") command.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                command.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));

                if (!string.IsNullOrWhiteSpace(name))
                {
                    command.Parameters.Add(new SqlParameter("ColorName", name));
                }

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = command;
                dataAdapter.TableMappings.Add("Table", "ProductColors");
                dataAdapter.TableMappings.Add("Table1", "Translations");

                dataAdapter.Fill(ds);
                var retVal = ProcessDataSet(ds, languageCode, translations);
                records = retVal.Where(o => o.Name != "" && o.Name != null).ToList();
            }
            catch (Exception ex) { throw ex; }
            finally { CloseConnection(connection); }

            return records;
        }

        /// <summary>
        /// Creates a colour and its translations in one CreateProductColor call and turns the
        /// return code into a message. Code 0 gives a success text containing the new ID, 2 gives
        /// "ErrorDuplicateName", 3 gives "ErrorDuplicateColorCode", and any other code gives an
        /// empty string. A null colour returns null without touching the database, and database
        /// exceptions reach the caller.
        /// </summary>
        public string createProductColor(ProductColor productColor)
        {
            string returnValue = string.Empty;

            //Validations
            if (productColor == null) return null;

            int returnVal;
            int? ProductColorID;
            ProductColorID = null;

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[CreateProductColor]";

                command.Parameters.Add(new SqlParameter("ColorCode", productColor.ColorCode));
                command.Parameters.Add(new SqlParameter("SupplierID", productColor.SupplierID));
                command.Parameters.Add(new SqlParameter("ParentColorID", productColor.ParentColorID));

                // Translations go as a table-valued parameter whose nine columns are filled by
                // position, so the order of Columns.Add and of the values in Rows.Add must stay in
                // step. TranslationID and ObjectID are null because the colour has no ID yet.
                // ObjectType is fixed to "ProductColors", and every row's Action is "insert". A
                // null Translations list omits the parameter entirely.
                if (productColor.Translations != null)
                {
                    DataTable dt = new DataTable("Translations");

                    dt.Columns.Add("TranslationID");
                    dt.Columns.Add("LanguageID");
                    dt.Columns.Add("LanguageCode");
                    dt.Columns.Add("ObjectID");
                    dt.Columns.Add("ObjectType");
                    dt.Columns.Add("PropertyName");
                    dt.Columns.Add("PropertyValue");
                    dt.Columns.Add("ParentUID");
                    dt.Columns.Add("Action");

                    foreach (Translation tr in productColor.Translations)
                    {
                        dt.Rows.Add(null, tr.LanguageID, tr.LanguageCode, null, "ProductColors", tr.PropertyName, Utils.EmptyString2DBNull(tr.PropertyValue), null, "insert");
                    }

                    var tvpParam = command.Parameters.AddWithValue("TranslationsTableParameter", dt);
                    tvpParam.SqlDbType = System.Data.SqlDbType.Structured;
                }

                // The new colour's ID comes back in this output parameter and is read after
                // ExecuteNonQuery. DBNull becomes null, and a null int? prints as an empty string
                // in the success text.
                var opt1 = command.Parameters.Add(new SqlParameter("ProductColorID", SqlDbType.Int));
                opt1.Direction = ParameterDirection.Output;

                var opt = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                opt.Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();

                ProductColorID = Convert.IsDBNull(opt1.Value) ? (int?)null : (int)opt1.Value;
                returnVal = (int)opt.Value;
            }
            catch (Exception ex)
            {
                returnValue = ex.Message;
                throw ex;
            }
            finally { CloseConnection(connection); }

            if (returnVal == 0) returnValue = "Color successfully created (ProductColorID = " + ProductColorID.ToString() + ")";
            else if (returnVal == 2) returnValue = "ErrorDuplicateName";
            else if (returnVal == 3) returnValue = "ErrorDuplicateColorCode";

            return returnValue;
        }

        /// <summary>
        /// Updates the colour identified by the productColorID argument and applies its translation
        /// changes in one UpdateProductColor call. Return code 1 gives "Color successfully
        /// updated", 0 gives "ErrorRecordNotExist", 2 gives "ErrorDuplicateName", 3 gives
        /// "ErrorDuplicateColorCode", and any other code gives an empty string. SupplierID is not
        /// sent on update. A null colour returns null without a database call.
        /// </summary>
        public string updateProductColor(ProductColor productColor, int productColorID)
        {
            //Validations
            string returnValue = string.Empty;

            if (productColor == null) return null;

            int returnVal;

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[UpdateProductColor]";

                command.Parameters.Add(new SqlParameter("ProductColorID", productColorID));
                command.Parameters.Add(new SqlParameter("ColorCode", productColor.ColorCode));
                command.Parameters.Add(new SqlParameter("ParentColorID", productColor.ParentColorID));

                // Each translation row carries its own TranslationID and Action, so one call can
                // mix different kinds of change. ObjectID is productColorID on every row. Action
                // is sent as its string form in lower case, so a value printing as "Delete" is
                // sent as "delete".
                if (productColor.Translations != null)
                {
                    DataTable dt = new DataTable("Translations");

                    dt.Columns.Add("TranslationID");
                    dt.Columns.Add("LanguageID");
                    dt.Columns.Add("LanguageCode");
                    dt.Columns.Add("ObjectID");
                    dt.Columns.Add("ObjectType");
                    dt.Columns.Add("PropertyName");
                    dt.Columns.Add("PropertyValue");
                    dt.Columns.Add("ParentUID");
                    dt.Columns.Add("Action");

                    foreach (Translation tr in productColor.Translations)
                    {
                        dt.Rows.Add(tr.TranslationID, tr.LanguageID, tr.LanguageCode, productColorID, "ProductColors", tr.PropertyName, Utils.EmptyString2DBNull(tr.PropertyValue), null, tr.Action.ToString().ToLower());
                    }

                    var tvpParam = command.Parameters.AddWithValue("TranslationsTableParameter", dt);
                    tvpParam.SqlDbType = System.Data.SqlDbType.Structured;
                }

                var opt = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                opt.Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();

                returnVal = (int)opt.Value;
            }
            catch (Exception ex)
            {
                returnValue = ex.Message;
                throw ex;
            }
            finally { CloseConnection(connection); }

            if (returnVal == 1) returnValue = "Color successfully updated";
            else if (returnVal == 0) returnValue = "ErrorRecordNotExist";
            else if (returnVal == 2) returnValue = "ErrorDuplicateName";
            else if (returnVal == 3) returnValue = "ErrorDuplicateColorCode";

            return returnValue;
        }

        /// <summary>
        /// Deletes a colour through DeleteProductColor. It returns true only when the procedure
        /// returns exactly 1 and false for every other code; exceptions reach the caller.
        /// </summary>
        public bool deleteProductColor(int productColorID)
        {
            int returnVal = 0;

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[DeleteProductColor]";

                command.Parameters.Add(new SqlParameter("ProductColorID", productColorID));

                var opt = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                opt.Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();

                returnVal = (int)opt.Value;
            }
            catch (Exception ex) { throw ex; }
            finally { CloseConnection(connection); }

            return returnVal == 1;
        }

        /// <summary>
        /// Maps product-to-colour rows taken from a larger query. ProductID, ProductColorID and MOQ
        /// are required and cast directly. ColorCode and ProductColorName may be DBNull and then
        /// become null.
        /// </summary>
        public List<Product_ProductColor> ProcessProductDataRows(IEnumerable<DataRow> rows)
        {
            List<Product_ProductColor> records = new List<Product_ProductColor>();

            foreach (DataRow dr in rows)
            {
                var productColor = new Product_ProductColor
                {
                    ProductID = (int)dr["ProductID"],
                    ProductColorID = (int)dr["ProductColorID"],
                    ColorCode = dr["ColorCode"] != DBNull.Value ? dr["ColorCode"].ToString() : null,
                    MOQ = (int)dr["MOQ"],
                    Name = dr["ProductColorName"] != DBNull.Value ? dr["ProductColorName"].ToString() : null
                };

                // The supplier and parent fields are each read in their own try/catch so rows from
                // queries lacking those columns still map. A missing column throws from the
                // indexer, the exception is swallowed, and only that property keeps its default
                // while the later ones are still tried.
                try { productColor.SupplierID = dr["SupplierID"] == DBNull.Value ? (int?)null : (int)dr["SupplierID"]; }
                catch { }

                try
                {
                    productColor.SupplierName = dr["SupplierName"] != DBNull.Value ? dr["SupplierName"].ToString() : null;
                }
                catch { }

                try
                {
                    productColor.ParentColorID = dr["ParentColorID"] == DBNull.Value ? (int?)null : (int)dr["ParentColorID"];

                }
                catch { }

                try
                {
                    productColor.ParentColorName = dr["ParentColorName"] != DBNull.Value ? dr["ParentColorName"].ToString() : null;
                }
                catch { }

                productColor.ColorCodes = new List<string>();
                if (!string.IsNullOrWhiteSpace(productColor.ColorCode))
                {
                    string[] colorCodes = productColor.ColorCode.Split(",".ToCharArray());
                    if (colorCodes.Length > 0)
                    {
                        foreach (var colorCode in colorCodes)
                        {
                            productColor.ColorCodes.Add(colorCode);
                        }
                    }
                }

                records.Add(productColor);
            }

            return records;
        }

        /// <summary>
        /// Lighter mapping for product previews: only ID, code, name and parent are read, and all
        /// four columns must exist in the rows. ProductColorID must be non-null.
        /// </summary>
        public List<ProductColor> ProcessProductPreviewDataRows(IEnumerable<DataRow> rows)
        {
            List<ProductColor> records = new List<ProductColor>();

            foreach (DataRow dr in rows)
            {
                var productColor = new ProductColor
                {
                    ProductColorID = (int)dr["ProductColorID"],
                    ColorCode = dr["ColorCode"] != DBNull.Value ? dr["ColorCode"].ToString() : null,
                    Name = dr["ProductColorName"] != DBNull.Value ? dr["ProductColorName"].ToString() : null,
                    ParentColorID = dr["ParentColorID"] == DBNull.Value ? (int?)null : (int)dr["ParentColorID"]
                };

                productColor.ColorCodes = new List<string>();
                if (!string.IsNullOrWhiteSpace(productColor.ColorCode))
                {
                    string[] colorCodes = productColor.ColorCode.Split(",".ToCharArray());
                    if (colorCodes.Length > 0)
                    {
                        foreach (var colorCode in colorCodes)
                        {
                            productColor.ColorCodes.Add(colorCode);
                        }
                    }
                    // Once a non-blank ColorCode has been split into ColorCodes, the combined
                    // string is cleared, so preview models carry the codes only as a list. A null
                    // or blank ColorCode is left as it was, and ColorCodes stays empty.
                    productColor.ColorCode = null;
                }

                records.Add(productColor);
            }

            return records;
        }

        /// <summary>
        /// Returns the CheckColorChildColors RETURN value unchanged, so callers interpret the
        /// number themselves. Unlike checkColorParentColor, it is not reduced to a bool.
        /// </summary>
        public int checkColorChildColors(int productColorID)
        {
            int returnVal = 0;

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[CheckColorChildColors]";

                command.Parameters.Add(new SqlParameter("ProductColorID", productColorID));

                var opt = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                opt.Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();

                returnVal = (int)opt.Value;
            }
            catch (Exception ex) { throw ex; }
            finally { CloseConnection(connection); }

            return returnVal;
        }

        /// <summary>
        /// Returns true when CheckColorParentColor returns any positive value; 0 or a negative
        /// value gives false.
        /// </summary>
        public bool checkColorParentColor(int productColorID)
        {
            int returnVal = 0;

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[CheckColorParentColor]";

                command.Parameters.Add(new SqlParameter("ProductColorID", productColorID));

                var opt = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                opt.Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();

                returnVal = (int)opt.Value;
            }
            catch (Exception ex) { throw ex; }
            finally { CloseConnection(connection); }

            return returnVal > 0;
        }

        /// <summary>
        /// Resolves a supplier's own colour identifier to a ProductColorID through the procedure's
        /// RETURN value, where 0 means no match. A return of 0 gives null and 42 gives 42; any
        /// other non-zero value, negative included, is returned as the ID.
        /// </summary>
        public int? getProductColorIDBySupplierColorID(int supplierID, string supplierColorID)
        {
            int? productColorID = null;

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetProductColorIDBySupplierColorID]";

                command.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                command.Parameters.Add(new SqlParameter("SupplierColorID", supplierColorID));

                var opt = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                opt.Direction = ParameterDirection.ReturnValue;

                command.ExecuteNonQuery();

                productColorID = (int)opt.Value != 0 ? (int?)opt.Value : null;
            }
            catch (Exception ex) { throw ex; }
            finally { CloseConnection(connection); }

            return productColorID;
        }
        /// <summary>
        /// Loads batch-colour data for a single product. The product ID is wrapped in a one-row
        /// ProductIDs table-valued parameter. The three result sets are renamed to colours, future
        /// stocks and available sizes, then all their rows go to ProcessProductBatchColorsDataSet.
        /// CustomerID is sent only when set, while LanguageCode is always sent.
        /// </summary>
        public List<ProductBatchColor> getProductBatchColors(string languageCode, ProductBatchColorsSizesRequest request)
        {
            List<ProductBatchColor> records = new List<ProductBatchColor>();

            DataSet ds = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetProductBatchColors]";
                command.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (request.CustomerID.HasValue)
                    command.Parameters.Add(new SqlParameter("CustomerID", request.CustomerID));

                DataTable dt = new DataTable("Products");
                dt.Columns.Add("ProductID");
                dt.Rows.Add(request.ProductID);
                var tvpParam = command.Parameters.AddWithValue("ProductIDs", dt);
                tvpParam.SqlDbType = System.Data.SqlDbType.Structured;

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = command;

                dataAdapter.TableMappings.Add("Table", "ProductBatchColors");
                dataAdapter.TableMappings.Add("Table1", "ProductBatchColorsFutureStocks");
                dataAdapter.TableMappings.Add("Table2", "AvailableSizes");

                dataAdapter.Fill(ds);
                // Select() with no filter returns every row of each table as an array. All three
                // tables must exist, so the procedure has to return three result sets.
                records = ProcessProductBatchColorsDataSet(ds.Tables["ProductBatchColors"].Select(), ds.Tables["ProductBatchColorsFutureStocks"].Select(), ds.Tables["AvailableSizes"].Select());
            }
            catch (Exception ex) { throw ex; }
            finally { CloseConnection(connection); }

            return records;
        }

        /// <summary>
        /// Builds one ProductBatchColor per colour row and attaches the size and future-stock rows
        /// that share its ProductColorID. Each colour filters the full size and stock lists again,
        /// so the work grows with colours times rows. Those rows need a non-null int ProductColorID
        /// because Field&lt;int&gt; is used in the comparison.
        /// </summary>
        public List<ProductBatchColor> ProcessProductBatchColorsDataSet(IEnumerable<DataRow> rowsColors, IEnumerable<DataRow> rowsFutureStocks, IEnumerable<DataRow> rowsAvailableSizes)
        {
            List<ProductBatchColor> records = new List<ProductBatchColor>();
            ProductBatchColor record;

            foreach (DataRow dr in rowsColors)
            {
                record = new ProductBatchColor();

                record.ProductID = (int)dr["ProductID"];
                record.ProductIdManual = dr["ProductIdManual"].ToString();
                // The image URL is the FilesURL40 app setting followed by
                // ProductImages/{SupplierID}/{ProductIdManual}/{ImageName}. Supplier 12, manual ID
                // AB1 and image x.jpg give the setting plus "ProductImages/12/AB1/x.jpg".
                // ImageName is cast straight to string, so it must not be DBNull, while a missing
                // setting adds nothing to the URL.
                record.ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + (string)dr["ImageName"];
                record.ProductColorID = (int)dr["ProductColorID"];
                record.MOQ = (int)dr["MOQ"];
                record.Name = dr["ColorName"].ToString();
                record.ColorCode = dr["ColorCode"].ToString();
                // A DBNull TotalStockBalance stays null rather than becoming 0, so an unknown
                // balance stays distinct from zero stock.
                record.StockBalance = dr["TotalStockBalance"] == DBNull.Value ? (int?)null : (int)dr["TotalStockBalance"];
                record.AvailableSizes = new ProductSizes().ProcessBatchColorAvalableSizesDataRows(rowsAvailableSizes.Where(x => x.Field<int>("ProductColorID") == (int)dr["ProductColorID"]));

                // ParentColorID is optional: a missing column or failed cast is swallowed, and the
                // property keeps its default.
                try { record.ParentColorID = dr["ParentColorID"] == DBNull.Value ? (int?)null : (int)dr["ParentColorID"]; }
                catch { }

                // A null future-stock sequence yields an empty list instead of null.
                // getProductBatchColors always passes a non-null array, so the first branch is
                // taken on that path.
                if (rowsFutureStocks != null)
                {
                    record.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(rowsFutureStocks.Where(x => x.Field<int>("ProductColorID") == (int)dr["ProductColorID"]), null, null, false);
                }
                else
                {
                    record.ProductFutureStock = new List<Product_FutureStock>();
                }

                // Same comma split as in ProcessDataSet: pieces are kept untrimmed, and a null or
                // blank ColorCode leaves an empty list.
                record.ColorCodes = new List<string>();
                if (!string.IsNullOrWhiteSpace(record.ColorCode))
                {
                    string[] colorCodes = record.ColorCode.Split(",".ToCharArray());
                    if (colorCodes.Length > 0)
                    {
                        foreach (var colorCode in colorCodes)
                        {
                            record.ColorCodes.Add(colorCode);
                        }
                    }
                }

                records.Add(record);
            }
            return records;
        }
    }
}
