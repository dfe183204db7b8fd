/*
 * Reads and writes product properties, their options and the translations of both, using SQL
 * Server stored procedures. The four read methods build a command with optional parameters and map
 * the four result sets to named tables. ProcessDataSet then turns those tables into
 * ProductProperty objects, filtering option and translation rows per property. The create and
 * update methods send options, option translations and property translations as table-valued
 * parameters and turn the procedure's return code into a message string. Two further helpers build
 * product and order-item views of properties from rows a caller has already selected, and every
 * database method releases its connection in a finally block.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace DataLayer
{
    /// <summary>
    /// Data access for product properties; connections come from the inherited OpenConnection and
    /// are always passed back to CloseConnection.
    /// </summary>
    public class ProductProperties : BaseClass
    {

        public ProductProperties()
        {
        }

        /// <summary>
        /// Returns Product properties and their options
        /// </summary>
        /// <param name="languageCode">Language ('all' for admin site)</param>
        /// <param name="translations">Include translations (for admin site)</param>
        /// <param name="supplierID"></param>
        /// <param name="productID">If not null: Returns only properties chosen for this product</param>
        /// <returns></returns>
        public List<ProductProperty> getProductProperties(string languageCode, bool translations, int? supplierID, int? productID, bool includeDeleted = false)
        {
            List<ProductProperty> productProperties = new List<ProductProperty>();

            DataSet ds = new DataSet();

            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductProperties]";

                // This comparison is case-sensitive, so "ALL" is sent as a language code, while
                // ProcessDataSet lowercases before its own check and maps it to "en".
                if (languageCode != "all")
                    cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (supplierID != null)
                    cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                if (productID != null)
                    cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                cmd.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                // The adapter names the result sets Table, Table1, Table2 and Table3 in the order
                // they are returned. ProcessDataSet looks up all four by these names, so the
                // procedure must return them in exactly this order.
                da.TableMappings.Add("Table", "ProductProperties");
                da.TableMappings.Add("Table1", "ProductOptions");
                da.TableMappings.Add("Table2", "ProductOptionsTranslations");
                da.TableMappings.Add("Table3", "Translations");

                da.Fill(ds);

                // Sorting is done in memory after the procedure returns, so properties without a
                // resolved Name (null) come first.
                productProperties = ProcessDataSet(ds, languageCode, translations)
                    .OrderBy(o => o.Name)
                    .ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on error, so the connection is released even when Fill or
                // ProcessDataSet throws.
                CloseConnection(cn);
            }

            return productProperties;

        }

        /// <summary>
        /// Returns Product property and it's options
        /// </summary>
        /// <param name="productPropertyID">Product Property Id</param>
        /// <param name="languageCode">Language ('all' for admin site)</param>
        /// <param name="translations">Include translations (from admin site)</param>
        /// <param name="productID">If not null: Returns only options chosen for this product</param>
        /// <returns></returns>
        public ProductProperty getProductProperty(int productPropertyID, string languageCode, bool translations, int? productID)
        {

            ProductProperty productProperty;
            DataSet ds = new DataSet();

            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductProperties]";

                cmd.Parameters.Add(new SqlParameter("ProductPropertyID", productPropertyID));
                if (languageCode != "all")
                    cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (productID != null)
                    cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                da.TableMappings.Add("Table", "ProductProperties");
                da.TableMappings.Add("Table1", "ProductOptions");
                da.TableMappings.Add("Table2", "ProductOptionsTranslations");
                da.TableMappings.Add("Table3", "Translations");

                da.Fill(ds);

                // The procedure may return more than one row, and no ordering is applied. The
                // first property produced is the result, and an empty result gives null instead of
                // an exception.
                List<ProductProperty> items = ProcessDataSet(ds, languageCode, translations);

                if (items.Count > 0)
                    productProperty = items.First();
                else
                    productProperty = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cn);
            }

            return productProperty;
        }

        /// <summary>
        /// Same shape as getProductProperties but calls the paging procedure, with optional
        /// ProductPropertyID and Name filters. The TotalItemsCount column that this result may
        /// carry is copied into each item by ProcessDataSet. PageSize or PageIndex are left out
        /// when null, so the procedure's defaults decide what a page is.
        /// </summary>
        public List<ProductProperty> getProductPropertiesWithPagination(string languageCode, bool translations, int? supplierID, int? productID, int? productPropertyID, int? pageSize, int? pageIndex, bool includeDeleted = false, string Name = null)
        {
            List<ProductProperty> productProperties = new List<ProductProperty>();

            DataSet ds = new DataSet();

            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductPropertiesWithPagination]";

                if (languageCode != "all")
                    cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (supplierID != null)
                    cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                if (productID != null)
                    cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                cmd.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));
                if (pageSize != null)
                    cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                if (pageIndex != null)
                    cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                if (productPropertyID != null)
                    cmd.Parameters.Add(new SqlParameter("ProductPropertyID", productPropertyID));
                if (Name != null)
                    cmd.Parameters.Add(new SqlParameter("Name", Name));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                da.TableMappings.Add("Table", "ProductProperties");
                da.TableMappings.Add("Table1", "ProductOptions");
                da.TableMappings.Add("Table2", "ProductOptionsTranslations");
                da.TableMappings.Add("Table3", "Translations");

                da.Fill(ds);

                // The page is chosen by the procedure, so this sort only reorders the rows inside
                // the returned page; it does not change which rows belong to the page.
                productProperties = ProcessDataSet(ds, languageCode, translations)
                    .OrderBy(o => o.Name)
                    .ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cn);
            }

            return productProperties;

        }

        /// <summary>
        /// Runs GetProductProperties with a Name parameter that is always added, even when name is
        /// null. The result then has every property with a null or empty resolved Name removed.
        /// </summary>
        public List<ProductProperty> getProductPropertiesByName(string languageCode, bool translations, int? supplierID, int? productID, string name, bool includeDeleted = false)
        {
            List<ProductProperty> productProperties;
            // Starts empty, so the method returns an empty list rather than null when nothing
            // matches.
            List<ProductProperty> filteredProductProperties = new List<ProductProperty>();

            DataSet ds = new DataSet();

            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductProperties]";

                if (languageCode != "all")
                    cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (supplierID != null)
                    cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                if (productID != null)
                    cmd.Parameters.Add(new SqlParameter("ProductID", productID));
                cmd.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));
                cmd.Parameters.Add(new SqlParameter("Name", name));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                da.TableMappings.Add("Table", "ProductProperties");
                da.TableMappings.Add("Table1", "ProductOptions");
                da.TableMappings.Add("Table2", "ProductOptionsTranslations");
                da.TableMappings.Add("Table3", "Translations");

                da.Fill(ds);

                productProperties = ProcessDataSet(ds, languageCode, translations)
                    .OrderBy(o => o.Name)
                    .ToList();
                // Name is resolved from translations in ProcessDataSet, so a property with no
                // translation in the chosen language drops out here.
                filteredProductProperties = productProperties.Where(o => o.Name != "" && o.Name != null).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cn);
            }

            return filteredProductProperties;

        }

        /// <summary>
        /// Generates products propeties list
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="languageCode"></param>
        /// <param name="translations">Include translations</param>
        /// <returns></returns>
        public List<ProductProperty> ProcessDataSet(DataSet ds, string languageCode, bool translations)
        {
            List<ProductProperty> items = new List<ProductProperty>();
            // The admin value "all" (any case) is replaced by "en", so option and property names
            // are resolved in English while the translation lists can still carry every language.
            languageCode = (languageCode.ToLower() == "all" ? "en" : languageCode);

            foreach (DataRow dr in ds.Tables["ProductProperties"].Rows)
            {

                ProductProperty item = new ProductProperty
                {
                    ProductPropertyID = (int)dr["ProductPropertyID"],
                    SupplierID = (dr["SupplierID"] == DBNull.Value ? null : (int?)dr["SupplierID"]),
                    ProductOptions = new ProductOptions().ProcessDataRows(
                        ds.Tables["ProductOptions"].Select(string.Format("ProductPropertyID = {0}", (int)dr["ProductPropertyID"])),
                        ds.Tables["ProductOptionsTranslations"].Select(string.Format("ProductPropertyID = {0}", (int)dr["ProductPropertyID"])),
                        languageCode, translations),
                    TotalItemsCount = (ds.Tables["ProductProperties"].Columns.Contains("TotalItemsCount") ? (int?)dr["TotalItemsCount"] : (int?)0)
                };

                // The full translation list is attached only on request (admin use). The rows are
                // matched on ObjectID, which holds the property's ID in the Translations table.
                if (translations)
                {
                    item.Translations = new Translations().ProcessDataRows(ds.Tables["Translations"].Select(string.Format("ObjectID = {0}", (int)dr["ProductPropertyID"])));
                }

                // Name is resolved for the language chosen above, with PropertyName as the
                // translation key. When the Translations table is empty, Name stays null.
                if (ds.Tables["Translations"].Rows.Count > 0)
                {
                    item.Name = DTHelper.DTTranslations(ds, (int)dr["ProductPropertyID"], languageCode, "PropertyName");
                }
                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// Creates new Product Property in database
        /// </summary>
        /// <param name="productProperty"></param>
        /// <returns>String with result (success message or error code)</returns>
        public string createProductProperty(ProductProperty productProperty)
        {

            string result = string.Empty;

            // Checked before any connection is opened, so a null argument costs no round trip.
            if (productProperty == null)
                return null;

            int returnValue;
            int? productPropertyID = null;

            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateProductProperty]";

                cmd.Parameters.Add(new SqlParameter("SupplierID", productProperty.SupplierID));

                if (productProperty.ProductOptions != null)
                {
                    // Columns are added by name only, so they are string-typed. Values are
                    // converted when rows are added, and the column order must match the
                    // positional Rows.Add calls below and the table type the procedure expects.
                    DataTable tblProductOptions = new DataTable("ProductOptions");
                    tblProductOptions.Columns.Add("ProductOptionID");
                    tblProductOptions.Columns.Add("ProductPropertyID");
                    tblProductOptions.Columns.Add("UID");
                    tblProductOptions.Columns.Add("Action");

                    DataTable tblProductOptionsTranslations = new DataTable("ProductOptionsTranslations");
                    tblProductOptionsTranslations.Columns.Add("TranslationID");
                    tblProductOptionsTranslations.Columns.Add("LanguageID");
                    tblProductOptionsTranslations.Columns.Add("LanguageCode");
                    tblProductOptionsTranslations.Columns.Add("ObjectID");
                    tblProductOptionsTranslations.Columns.Add("ObjectType");
                    tblProductOptionsTranslations.Columns.Add("PropertyName");
                    tblProductOptionsTranslations.Columns.Add("PropertyValue");
                    tblProductOptionsTranslations.Columns.Add("ParentUID");
                    tblProductOptionsTranslations.Columns.Add("Action");

                    string newGUID;

                    // New options have no database ID yet, so each one gets a fresh GUID as UID.
                    // Its translation rows carry the same GUID as ParentUID, which lets the
                    // procedure link them to the option row it inserts.
                    foreach (ProductOption productOption in productProperty.ProductOptions)
                    {
                        newGUID = Guid.NewGuid().ToString();
                        // A property that does not exist yet can have nothing to update, so Update
                        // becomes Insert. This changes the caller's ProductOption object, and the
                        // translation rows below then also get "insert".
                        if (productOption.Action == ActionOptions.Update)
                            productOption.Action = ActionOptions.Insert;
                        // ProductOptionID and ProductPropertyID are null because neither exists
                        // before the insert. Action is sent as the lowercased enum name, for
                        // example "insert".
                        tblProductOptions.Rows.Add(null, null, newGUID, productOption.Action.ToString().ToLower());

                        if (productOption.Translations != null)
                            foreach (Translation translation in productOption.Translations)
                            {
                                // ObjectID is null because the option ID is not known yet; the
                                // ParentUID (newGUID) is the only link to the option row. Empty
                                // PropertyValue strings go through Utils.EmptyString2DBNull.
                                tblProductOptionsTranslations.Rows.Add(null, translation.LanguageID, translation.LanguageCode, null, "ProductOptions",
                                   translation.PropertyName, Utils.EmptyString2DBNull(translation.PropertyValue), newGUID, productOption.Action.ToString().ToLower());
                            }

                    }

                    SqlParameter prop;
                    // SqlDbType.Structured makes the DataTable travel as a table-valued parameter.
                    // When ProductOptions is null, neither option table is sent at all.
                    prop = cmd.Parameters.AddWithValue("ProductOptionsTableParameter", tblProductOptions);
                    prop.SqlDbType = System.Data.SqlDbType.Structured;

                    SqlParameter translationsProp;
                    translationsProp = cmd.Parameters.AddWithValue("ProductOptionsTranslationsTableParameter", tblProductOptionsTranslations);
                    translationsProp.SqlDbType = System.Data.SqlDbType.Structured;
                }


                if (productProperty.Translations != null)
                {
                    DataTable tblTranslations = new DataTable("Translations");
                    tblTranslations.Columns.Add("TranslationID");
                    tblTranslations.Columns.Add("LanguageID");
                    tblTranslations.Columns.Add("LanguageCode");
                    tblTranslations.Columns.Add("ObjectID");
                    tblTranslations.Columns.Add("ObjectType");
                    tblTranslations.Columns.Add("PropertyName");
                    tblTranslations.Columns.Add("PropertyValue");
                    tblTranslations.Columns.Add("ParentUID");
                    tblTranslations.Columns.Add("Action");

                    // Every property translation is sent as an "insert" with no TranslationID,
                    // ObjectID or ParentUID. The property's ID is assigned by the procedure.
                    foreach (Translation translation in productProperty.Translations)
                    {
                        tblTranslations.Rows.Add(null, translation.LanguageID, translation.LanguageCode, null, "ProductProperties",
                           translation.PropertyName, Utils.EmptyString2DBNull(translation.PropertyValue), null, "insert");
                    }

                    SqlParameter translationsProp;
                    translationsProp = cmd.Parameters.AddWithValue("TranslationsTableParameter", tblTranslations);
                    translationsProp.SqlDbType = System.Data.SqlDbType.Structured;
                }


                // The new ID comes back through this output parameter; a DBNull value is turned
                // into a null ProductPropertyID below.
                SqlParameter outputDataID = cmd.Parameters.Add(new SqlParameter("ProductPropertyID", System.Data.SqlDbType.Int));
                outputDataID.Direction = System.Data.ParameterDirection.Output;

                // The procedure's RETURN value; create treats 0 as success and 2 as a duplicate
                // name.
                SqlParameter returnCode = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnCode.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                productPropertyID = (Convert.IsDBNull(outputDataID.Value) ? (int?)null : (int?)outputDataID.Value);

                // returnValue is set only here. The catch always throws, so the code after the
                // finally block runs only when both values were read.
                returnValue = (int)returnCode.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cn);
            }

            if (returnValue == 0)
            {
                // A null productPropertyID prints as an empty string, giving "(ProductPropertyID =
                // )".
                result = "Product Properties successfully created (ProductPropertyID = " + productPropertyID.ToString() + ")";
            }
            else if (returnValue == 2)
            {
                result = "ErrorDuplicateName";
            }

            return result;
        }

        /// <summary>
        /// Update existing Product Property
        /// </summary>
        /// <param name="productProperty"></param>
        /// <returns>String with result (success message or error code)</returns>
        public string updateProductProperty(ProductProperty productProperty, int productPropertyID)
        {

            if (productProperty == null)
                return null;

            string result = string.Empty;

            // Starts at 0, which the mapping below reads as "ErrorRecordNotExist"; it is set from
            // the procedure before it is used.
            int returnValue = 0;

            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateProductProperty]";

                cmd.Parameters.Add(new SqlParameter("ProductPropertyID", productPropertyID));

                if (productProperty.ProductOptions != null)
                {
                    DataTable tblProductOptions = new DataTable("ProductOptions");
                    tblProductOptions.Columns.Add("ProductOptionID");
                    tblProductOptions.Columns.Add("ProductPropertyID");
                    tblProductOptions.Columns.Add("UID");
                    tblProductOptions.Columns.Add("Action");

                    DataTable tblProductOptionsTranslations = new DataTable("ProductOptionsTranslations");
                    tblProductOptionsTranslations.Columns.Add("TranslationID");
                    tblProductOptionsTranslations.Columns.Add("LanguageID");
                    tblProductOptionsTranslations.Columns.Add("LanguageCode");
                    tblProductOptionsTranslations.Columns.Add("ObjectID");
                    tblProductOptionsTranslations.Columns.Add("ObjectType");
                    tblProductOptionsTranslations.Columns.Add("PropertyName");
                    tblProductOptionsTranslations.Columns.Add("PropertyValue");
                    tblProductOptionsTranslations.Columns.Add("ParentUID");
                    tblProductOptionsTranslations.Columns.Add("Action");

                    string newGUID;

                    // Unlike create, the existing ProductOptionID and each option's own Action are
                    // sent. The new GUID still links option rows to their translation rows through
                    // ParentUID, which new options with a null ID depend on.
                    foreach (ProductOption productOption in productProperty.ProductOptions)
                    {
                        newGUID = Guid.NewGuid().ToString();
                        tblProductOptions.Rows.Add(productOption.ProductOptionID, productPropertyID, newGUID, productOption.Action.ToString().ToLower());

                        if (productOption.Translations != null)
                            foreach (Translation translation in productOption.Translations)
                            {
                                // The option's ID is the translation's ObjectID. When the option
                                // itself is being inserted, all its translations are forced to
                                // "insert", whatever their own Action holds, since they cannot yet
                                // exist.
                                tblProductOptionsTranslations.Rows.Add(translation.TranslationID, translation.LanguageID, translation.LanguageCode,
                                    productOption.ProductOptionID, "ProductOptions", translation.PropertyName, Utils.EmptyString2DBNull(translation.PropertyValue),
                                    newGUID, productOption.Action == ActionOptions.Insert ? "insert" : translation.Action.ToString().ToLower());
                            }

                    }

                    SqlParameter prop;
                    prop = cmd.Parameters.AddWithValue("ProductOptionsTableParameter", tblProductOptions);
                    prop.SqlDbType = System.Data.SqlDbType.Structured;

                    SqlParameter translationsProp;
                    translationsProp = cmd.Parameters.AddWithValue("ProductOptionsTranslationsTableParameter", tblProductOptionsTranslations);
                    translationsProp.SqlDbType = System.Data.SqlDbType.Structured;
                }

                if (productProperty.Translations != null)
                {
                    DataTable tblTranslations = new DataTable("Translations");
                    tblTranslations.Columns.Add("TranslationID");
                    tblTranslations.Columns.Add("LanguageID");
                    tblTranslations.Columns.Add("LanguageCode");
                    tblTranslations.Columns.Add("ObjectID");
                    tblTranslations.Columns.Add("ObjectType");
                    tblTranslations.Columns.Add("PropertyName");
                    tblTranslations.Columns.Add("PropertyValue");
                    tblTranslations.Columns.Add("ParentUID");
                    tblTranslations.Columns.Add("Action");

                    // Property translations keep their TranslationID and their own lowercased
                    // Action, with ObjectID set to productPropertyID.
                    foreach (Translation translation in productProperty.Translations)
                    {
                        tblTranslations.Rows.Add(translation.TranslationID, translation.LanguageID, translation.LanguageCode,
                            productPropertyID, "ProductProperties", translation.PropertyName, Utils.EmptyString2DBNull(translation.PropertyValue), null, translation.Action.ToString().ToLower());
                    }

                    SqlParameter translationsProp;
                    translationsProp = cmd.Parameters.AddWithValue("TranslationsTableParameter", tblTranslations);
                    translationsProp.SqlDbType = System.Data.SqlDbType.Structured;
                }

                // Update reads only the return code; no output ID is registered here.
                SqlParameter returnCode = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnCode.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)returnCode.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cn);
            }

            // The update codes differ from create: here 1 is success and 0 is a missing record.
            if (returnValue == 1)
            {
                result = "Product Property successfully updated";
            }
            else if (returnValue == 0)
            {
                result = "ErrorRecordNotExist";
            }
            else if (returnValue == 2)
            {
                result = "ErrorDuplicateName";
            }

            return result;

        }

        /// <summary>
        /// Deactivate Product Property
        /// </summary>
        /// <param name="productPropertyID"></param>
        /// <returns></returns>
        public bool deleteProductProperty(int productPropertyID)
        {

            int returnValue = 0;
            SqlConnection cn = OpenConnection();

            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteProductProperty]";

                cmd.Parameters.Add(new SqlParameter("ProductPropertyID", productPropertyID));

                SqlParameter returnCode = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnCode.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)returnCode.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cn);
            }


            return (returnValue == 1);
        }

        /// <summary>
        /// Builds the product-level view of properties from rows the caller has already selected,
        /// opening no connection. rowsProductProperties must have ProductPropertyID and
        /// ProductPropertyName columns, and each option row must have a ProductPropertyID that is
        /// not null.
        /// </summary>
        public List<Product_ProductProperty> ProcessProductDataRows(IEnumerable<DataRow> rowsProductProperties, IEnumerable<DataRow> rowsProductOptions)
        {
            List<Product_ProductProperty> items = new List<Product_ProductProperty>();

            Product_ProductProperty item;

            foreach (DataRow dr in rowsProductProperties)
            {
                item = new Product_ProductProperty
                {
                    ProductPropertyID = (int)dr["ProductPropertyID"],
                    Name = dr["ProductPropertyName"] != DBNull.Value ? dr["ProductPropertyName"].ToString() : null,
                    ProductOptions = new ProductOptions().ProcessProductDataRows(
                        rowsProductOptions.Where(x => x.Field<int>("ProductPropertyID") == (int)dr["ProductPropertyID"])
                        )
                };

                items.Add(item);
            }

            return items;

        }

        /// <summary>
        /// Same as ProcessProductDataRows, but builds OrderItem_ProductProperty objects and hands
        /// each property's option rows to ProductOptions.ProcessOrderItemDataRows.
        /// </summary>
        public List<OrderItem_ProductProperty> ProcessOrderItemDataRows(IEnumerable<DataRow> rowsProductProperties, IEnumerable<DataRow> rowsProductOptions)
        {
            List<OrderItem_ProductProperty> items = new List<OrderItem_ProductProperty>();

            OrderItem_ProductProperty item;

            foreach (DataRow dr in rowsProductProperties)
            {
                item = new OrderItem_ProductProperty
                {
                    ProductPropertyID = (int)dr["ProductPropertyID"],
                    Name = dr["ProductPropertyName"] != DBNull.Value ? dr["ProductPropertyName"].ToString() : null,
                    ProductOptions = new ProductOptions().ProcessOrderItemDataRows(
                        rowsProductOptions.Where(x => x.Field<int>("ProductPropertyID") == (int)dr["ProductPropertyID"])
                        )
                };

                items.Add(item);
            }

            return items;

        }

    }
}
