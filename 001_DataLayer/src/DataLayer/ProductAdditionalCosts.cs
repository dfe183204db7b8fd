/*
 * Reads, creates, updates and deletes product additional costs through SQL Server stored
 * procedures, and turns row sets loaded elsewhere into product, production-line and order-item
 * cost models. Each query method opens a connection, runs GetProductAdditionalCosts or its
 * paginated variant, maps the four result sets to named tables and hands the DataSet to
 * ProcessDataSet. ProcessDataSet joins each cost to its options, option translations and name
 * translations by ID. Create and update flatten options and translations into untyped DataTables
 * sent as table-valued parameters, tie option rows to their translation rows through a per-option
 * GUID, and turn the procedure's return code into a message string. Every database method closes
 * its connection in a finally block once the connection has been opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using Newtonsoft.Json;

using Models;
using System.Web.Configuration;

namespace DataLayer
{
    /// <summary>
    /// Data access for additional costs. Each database method pairs OpenConnection with
    /// CloseConnection from BaseClass in try/finally, so callers do not receive a connection.
    /// </summary>
    public class ProductAdditionalCosts : BaseClass
    {

        public ProductAdditionalCosts()
        {

        }

        /// <summary>
        /// Returns the additional costs matching the filters, sorted by name. Passing exactly "all"
        /// (lower-case) as languageCode omits the LanguageCode parameter. A null supplierID omits
        /// SupplierID. IncludeDeleted is sent in every call. With translations true, each cost also
        /// carries its full translation list.
        /// </summary>
        public List<ProductAdditionalCost> getProductAdditionalCosts(string languageCode, bool translations, int? supplierID,
                                                                     bool includeDeleted = false)
        {
            List<ProductAdditionalCost> productAdditionalCosts = new List<ProductAdditionalCost>();

            DataSet ds = new DataSet();
            // The connection is opened before the try, so if OpenConnection itself throws, the
            // finally block is not reached and nothing is closed.
            SqlConnection connection = OpenConnection();

            try
            {
                SqlCommand cmd = connection.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductAdditionalCosts]";

                // This comparison is case-sensitive, while ProcessDataSet lowercases before
                // testing. So "ALL" is sent to the procedure as a language code, yet names are
                // still resolved in "en" afterwards.
                if (languageCode != "all")
                    cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (supplierID != null)
                    cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                cmd.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = cmd;

                // The procedure's result sets arrive as Table, Table1, Table2 and Table3, in that
                // order, and these mappings give them the names ProcessDataSet looks up. If fewer
                // result sets come back, the missing named table is null and ProcessDataSet fails
                // with a NullReferenceException.
                dataAdapter.TableMappings.Add("Table", "ProductAdditionalCosts");
                dataAdapter.TableMappings.Add("Table1", "ProductAdditionalCostOptions");
                dataAdapter.TableMappings.Add("Table2", "ProductAdditionalCostOptionsTranslations");
                dataAdapter.TableMappings.Add("Table3", "Translations");
                dataAdapter.Fill(ds);

                // Sorting uses the default string comparer, so costs whose Name stayed null,
                // because the Translations table was empty, come first.
                productAdditionalCosts = ProcessDataSet(ds, languageCode, translations)
                    .OrderBy(o => o.Name)
                    .ToList();
                    
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return productAdditionalCosts;
        }

        /// <summary>
        /// Runs the same query as getProductAdditionalCosts, plus a Name parameter for the
        /// procedure. Afterwards, costs whose resolved name is null or empty are dropped from the
        /// list.
        /// </summary>
        public List<ProductAdditionalCost> getProductAdditionalCostsByName(string languageCode, bool translations, int? supplierID,
                                                                     string name,
                                                                     bool includeDeleted = false)
        {
            List<ProductAdditionalCost> productAdditionalCosts = new List<ProductAdditionalCost>();

            DataSet ds = new DataSet();
            SqlConnection connection = OpenConnection();

            try
            {
                SqlCommand cmd = connection.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductAdditionalCosts]";

                if (languageCode != "all")
                    cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (supplierID != null)
                    cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                cmd.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));
                cmd.Parameters.Add(new SqlParameter("Name", name));

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = cmd;

                dataAdapter.TableMappings.Add("Table", "ProductAdditionalCosts");
                dataAdapter.TableMappings.Add("Table1", "ProductAdditionalCostOptions");
                dataAdapter.TableMappings.Add("Table2", "ProductAdditionalCostOptionsTranslations");
                dataAdapter.TableMappings.Add("Table3", "Translations");
                dataAdapter.Fill(ds);

                productAdditionalCosts = ProcessDataSet(ds, languageCode, translations)
                    .OrderBy(o => o.Name)
                    .ToList();
                // Filtering after sorting keeps the order. Both empty and null names are removed,
                // which also covers costs whose Name was never assigned because the Translations
                // table was empty.
                productAdditionalCosts = productAdditionalCosts.Where(o => o.Name != "" && o.Name != null).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return productAdditionalCosts;
        }


        /// <summary>
        /// Fetches one cost by ID through the same procedure, without SupplierID or IncludeDeleted.
        /// Returns null when no row comes back. If several rows come back, the first in the
        /// procedure's order is returned, because no sorting is applied here.
        /// </summary>
        public ProductAdditionalCost getProductAdditionalCost(int productAdditionalCostID, string languageCode, bool translations)
        {
            // This placeholder is replaced on every successful path, either by the first processed
            // cost or by null.
            ProductAdditionalCost productAdditionalCost = new ProductAdditionalCost();

            DataSet ds = new DataSet();
            SqlConnection connection = OpenConnection();

            try
            {
                SqlCommand cmd = connection.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductAdditionalCosts]";


                cmd.Parameters.Add(new SqlParameter("ProductAdditionalCostID", productAdditionalCostID));
                if (languageCode != "all")
                    cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = cmd;

                dataAdapter.TableMappings.Add("Table", "ProductAdditionalCosts");
                dataAdapter.TableMappings.Add("Table1", "ProductAdditionalCostOptions");
                dataAdapter.TableMappings.Add("Table2", "ProductAdditionalCostOptionsTranslations");
                dataAdapter.TableMappings.Add("Table3", "Translations");
                dataAdapter.Fill(ds);

                List<ProductAdditionalCost> pac = ProcessDataSet(ds, languageCode, translations);

                if (pac.Count > 0)
                    productAdditionalCost = pac.First();
                else
                    productAdditionalCost = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return productAdditionalCost;
        }

        /// <summary>
        /// Paged variant of the list query. pageSize and pageIndex are each sent only when
        /// non-null. ProductAdditionalCostID is added even when null, and name only when non-null.
        /// When the result carries a TotalItemsCount column, ProcessDataSet copies it onto each
        /// cost.
        /// </summary>
        public List<ProductAdditionalCost> getProductAdditionalCostsWithPagination(string languageCode, bool translations, 
                                                                                int? supplierID, 
                                                                                int? productAdditionalCostID,
                                                                                int? pageSize, int? pageIndex, 
                                                                                bool includeDeleted = false, string name = null)
        {
            List<ProductAdditionalCost> productAdditionalCosts = new List<ProductAdditionalCost>();

            DataSet ds = new DataSet();
            SqlConnection connection = OpenConnection();

            try
            {
                SqlCommand cmd = connection.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductAdditionalCostsWithPagination]";

                if (languageCode != "all")
                    cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (supplierID != null)
                    cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                if (pageSize != null)
                    cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                if (pageIndex != null)
                    cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));

                cmd.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));
                cmd.Parameters.Add(new SqlParameter("ProductAdditionalCostID", productAdditionalCostID));
                if (name != null)
                    cmd.Parameters.Add(new SqlParameter("name", name));

                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = cmd;

                dataAdapter.TableMappings.Add("Table", "ProductAdditionalCosts");
                dataAdapter.TableMappings.Add("Table1", "ProductAdditionalCostOptions");
                dataAdapter.TableMappings.Add("Table2", "ProductAdditionalCostOptionsTranslations");
                dataAdapter.TableMappings.Add("Table3", "Translations");
                dataAdapter.Fill(ds);

                // Ordering by Name happens after the procedure has selected the page. It reorders
                // only the rows of that page and cannot change which costs fall on which page.
                productAdditionalCosts = ProcessDataSet(ds, languageCode, translations)
                    .OrderBy(o => o.Name)
                    .ToList();
                    
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return productAdditionalCosts;
        }

        /// <summary>
        /// Builds cost models from a DataSet holding the four named tables. For each cost row it
        /// looks up option rows and option-translation rows by ProductAdditionalCostID, attaches
        /// the cost's translations when asked, and resolves Name through DTHelper.DTTranslations.
        /// languageCode must be non-null, because ToLower is called on it.
        /// </summary>
        public List<ProductAdditionalCost> ProcessDataSet(DataSet ds, string languageCode, bool translations)
        {
            List<ProductAdditionalCost> productAdditionalCosts = new List<ProductAdditionalCost>();

            // Any casing of "all" becomes "en", so name resolution gets a concrete language. For
            // example, "ALL" becomes "en" and "de" stays "de".
            languageCode = languageCode.ToLower() == "all" ? "en" : languageCode;

            foreach (DataRow r in ds.Tables["ProductAdditionalCosts"].Rows)
            {
                // SupplierID, DefaultPrice, currency, type and the optional flag map DBNull to
                // null. ProductAdditionalCostID has no such check, so its cast throws on DBNull.
                // TotalItemsCount is read only when the column exists and is 0 otherwise; when the
                // column exists its values must not be DBNull.
                ProductAdditionalCost pac = new ProductAdditionalCost()
                {
                    ProductAdditionalCostID = (int)r["ProductAdditionalCostID"],
                    SupplierID = r["SupplierID"] == DBNull.Value ? (int?)null : (int)r["SupplierID"],
                    Price = r["DefaultPrice"] == DBNull.Value ? (decimal?)null : (decimal?)r["DefaultPrice"],
                    DefaultCurrencyID = r["DefaultCurrencyID"] == DBNull.Value ? (int?)null : (int?)r["DefaultCurrencyID"],
                    DefaultProductAdditionalCostTypeID = r["DefaultProductAdditionalCostTypeID"] == DBNull.Value ? (int?)null : (int?)r["DefaultProductAdditionalCostTypeID"],
                    DefaultIsOptionalForBuyer = r["DefaultIsOptional"] == DBNull.Value ? (bool?)null : (bool?)r["DefaultIsOptional"],
                    TotalItemsCount = ds.Tables["ProductAdditionalCosts"].Columns.Contains("TotalItemsCount") ? (int)r["TotalItemsCount"] : 0
                };



                // DataTable.Select takes a filter expression with the ID formatted in as an
                // integer; cost 17 gives "ProductAdditionalCostID = 17". Each call scans the whole
                // options table, so work grows with the number of costs times the number of option
                // rows.
                var rows = ds.Tables["ProductAdditionalCostOptions"].Select(string.Format("ProductAdditionalCostID = {0}", (int)r["ProductAdditionalCostID"]));
                // Without matching option rows, ProductAdditionalCostOptions is left at the
                // model's default.
                if (rows.Any())
                {
                    pac.ProductAdditionalCostOptions = new ProductAdditionalCostOptions().ProcessDataRows(rows, 
                        ds.Tables["ProductAdditionalCostOptionsTranslations"].Select(string.Format("ProductAdditionalCostID = {0}", (int)r["ProductAdditionalCostID"])),
                        languageCode, translations);
                }
                // A cost's translations are matched on ObjectID rather than
                // ProductAdditionalCostID.
                if (translations)
                {
                    pac.Translations = new Translations().ProcessDataRows(ds.Tables["Translations"].Select(string.Format("ObjectID = {0}", (int)r["ProductAdditionalCostID"])));
                }

                 // The check is on the whole Translations table, not on the rows for this cost.
                 // When the table is empty, Name is left unset. When it has any rows,
                 // DTTranslations is called for every cost with the property name
                 // AdditionalCostName.
                 if (ds.Tables["Translations"].Rows.Count > 0) {
                     pac.Name = DTHelper.DTTranslations(ds, (int)r["ProductAdditionalCostID"], languageCode, "AdditionalCostName");
                 }

                productAdditionalCosts.Add(pac);

            }

            return productAdditionalCosts;
        }


        /// <summary>
        /// Inserts a new cost with its options and translations and returns a message. Return code
        /// 0 gives success text with the new ID, 2 gives "ErrorDuplicatePCCO", 3 gives
        /// "ErrorDuplicateName", and any other code gives an empty string. A null argument returns
        /// null without touching the database.
        /// </summary>
        public string createProductAdditionalCost(ProductAdditionalCost productAdditionalCost)
        {
            string response = string.Empty;

            if (productAdditionalCost == null)
            {
                return null;
            }

            int returnValue = 0;
            int? ProductAdditionalCostID = null;

            SqlConnection connection = OpenConnection();

            try
            {
                SqlCommand cmd = connection.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateProductAdditionalCost]";

                // SupplierID is sent here, while updateProductAdditionalCost sends no SupplierID.
                cmd.Parameters.Add(new SqlParameter("SupplierID", productAdditionalCost.SupplierID));
                cmd.Parameters.Add(new SqlParameter("DefaultPrice", productAdditionalCost.Price));
                cmd.Parameters.Add(new SqlParameter("DefaultCurrencyID", productAdditionalCost.DefaultCurrencyID));
                cmd.Parameters.Add(new SqlParameter("DefaultProductAdditionalCostTypeID", productAdditionalCost.DefaultProductAdditionalCostTypeID));
                cmd.Parameters.Add(new SqlParameter("DefaultIsOptional", productAdditionalCost.DefaultIsOptionalForBuyer));

                // When the options list is null, neither option table-valued parameter is added.
                // An empty list instead sends two empty tables.
                if (productAdditionalCost.ProductAdditionalCostOptions != null)
                {
                    // Columns are added without a type, so they are string columns and the values
                    // added are stored as text. Rows are added positionally, so the column order
                    // must match the table type the procedure expects.
                    DataTable dtOptions = new DataTable("ProductAdditionalCostOptions");
                    dtOptions.Columns.Add("ProductAdditionalCostOptionID");
                    dtOptions.Columns.Add("ProductAdditionalCostID");
                    dtOptions.Columns.Add("DefaultPrice");
                    dtOptions.Columns.Add("UID");
                    dtOptions.Columns.Add("Action");


                    DataTable dtOptionsTranslations = new DataTable("ProductAdditionalCostOptionsTranslations");
                    dtOptionsTranslations.Columns.Add("TranslationID");
                    dtOptionsTranslations.Columns.Add("LanguageID");
                    dtOptionsTranslations.Columns.Add("LanguageCode");
                    dtOptionsTranslations.Columns.Add("ObjectID");
                    dtOptionsTranslations.Columns.Add("ObjectType");
                    dtOptionsTranslations.Columns.Add("PropertyName");
                    dtOptionsTranslations.Columns.Add("PropertyValue");
                    dtOptionsTranslations.Columns.Add("ParentUID");
                    dtOptionsTranslations.Columns.Add("Action");


                    foreach (ProductAdditionalCostOption p in productAdditionalCost.ProductAdditionalCostOptions)
                    {
                        // Neither ID column of the option row is set, so this same value goes into
                        // the option row's UID and into ParentUID of each of its translation rows.
                        // It is the only value tying them together.
                        string guid = Guid.NewGuid().ToString();

                        // For a new cost, an update action is turned into insert. This writes back
                        // to the caller's option object, so p.Action is still insert after the
                        // call. Other actions pass through unchanged.
                        if (p.Action == ActionOptions.update) p.Action = ActionOptions.insert;

                        // Both ID columns are null because neither the option nor its cost has an
                        // ID yet. Action is written as the lower-cased enum name; for example,
                        // ActionOptions.insert becomes "insert".
                        dtOptions.Rows.Add(null, null, p.Price, guid, p.Action.ToString().ToLower());

                        if(p.Translations != null)
                        {
                            foreach (Translation t in p.Translations)
                            {
                                // Option translations get ObjectType
                                // "ProductAdditionalCostOptions", a null ObjectID, and the
                                // option's action rather than the translation's own.
                                dtOptionsTranslations.Rows.Add(null, t.LanguageID, t.LanguageCode, null, "ProductAdditionalCostOptions", t.PropertyName, Utils.EmptyString2DBNull(t.PropertyValue), guid, p.Action.ToString().ToLower());
                            }
                        }

                    }

                    // AddWithValue infers a type from the DataTable. Setting SqlDbType.Structured
                    // makes the table go as a table-valued parameter.
                    SqlParameter param1 = cmd.Parameters.AddWithValue("ProductAdditionalCostOptionsTableParameter", dtOptions);
                    param1.SqlDbType = SqlDbType.Structured;

                    SqlParameter param2 = cmd.Parameters.AddWithValue("ProductAdditionalCostOptionsTranslationsTableParameter", dtOptionsTranslations);
                    param2.SqlDbType = SqlDbType.Structured;
                }


                if (productAdditionalCost.Translations != null)
                {
                    DataTable dtTranslations = new DataTable("Translations");
                    dtTranslations.Columns.Add("TranslationID");
                    dtTranslations.Columns.Add("LanguageID");
                    dtTranslations.Columns.Add("LanguageCode");
                    dtTranslations.Columns.Add("ObjectID");
                    dtTranslations.Columns.Add("ObjectType");
                    dtTranslations.Columns.Add("PropertyName");
                    dtTranslations.Columns.Add("PropertyValue");
                    dtTranslations.Columns.Add("ParentUID");
                    dtTranslations.Columns.Add("Action");

                    foreach (Translation t in productAdditionalCost.Translations)
                    {
                        // Translations of the new cost are sent as "insert" with null
                        // TranslationID and ObjectID, whatever their own Action says.
                        dtTranslations.Rows.Add(null, t.LanguageID, t.LanguageCode, null, "ProductAdditionalCosts", t.PropertyName, Utils.EmptyString2DBNull(t.PropertyValue), null, "insert");
                    }

                    SqlParameter param3 = cmd.Parameters.AddWithValue("TranslationsTableParameter", dtTranslations);
                    param3.SqlDbType = SqlDbType.Structured;
                }


                

                // The procedure reports the new ID through this output parameter and its status
                // through the return value. Both are readable only after ExecuteNonQuery
                // completes.
                SqlParameter rproductAdditionalCostID = cmd.Parameters.Add(new SqlParameter("ProductAdditionalCostID", System.Data.SqlDbType.Int));
                rproductAdditionalCostID.Direction = System.Data.ParameterDirection.Output;

                SqlParameter retValue = cmd.Parameters.Add("@ReturnVal", System.Data.SqlDbType.Int);
                retValue.Direction = ParameterDirection.ReturnValue;


                

                cmd.ExecuteNonQuery();


                returnValue = (int)retValue.Value;
                // A DBNull output becomes null. ToString on an empty Nullable<int> gives "", so
                // the success message would then end in "ProductAdditionalCostID " with no number.
                ProductAdditionalCostID = Convert.IsDBNull(rproductAdditionalCostID.Value) ? (int?)null : (int?)rproductAdditionalCostID.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            // Create signals success with 0, whereas update and delete treat 1 as success.
            if (returnValue == 0) response = "Additional Cost successfully created. ProductAdditionalCostID " + ProductAdditionalCostID.ToString();
            else if (returnValue == 2) response = "ErrorDuplicatePCCO";
            else if (returnValue == 3) response = "ErrorDuplicateName";

            return response;
        }


        /// <summary>
        /// Updates the cost identified by productAdditionalCostID; the ID on the object itself is
        /// not read. Option and translation rows are sent with their existing IDs and per-row
        /// actions. Code 1 gives the success text, 2 and 3 give the duplicate messages, other codes
        /// give an empty string, and a null argument gives null.
        /// </summary>
        public string updateProductAdditionalCost(ProductAdditionalCost productAdditionalCost, int productAdditionalCostID)
        {
            string response = string.Empty;

            if (productAdditionalCost == null)
            {
                return null;
            }

            int returnValue = 0;            

            SqlConnection connection = OpenConnection();

            try
            {
                SqlCommand cmd = connection.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateProductAdditionalCost]";

                cmd.Parameters.Add(new SqlParameter("ProductAdditionalCostID", productAdditionalCostID));
                cmd.Parameters.Add(new SqlParameter("DefaultPrice", productAdditionalCost.Price));
                cmd.Parameters.Add(new SqlParameter("DefaultCurrencyID", productAdditionalCost.DefaultCurrencyID));
                cmd.Parameters.Add(new SqlParameter("DefaultProductAdditionalCostTypeID", productAdditionalCost.DefaultProductAdditionalCostTypeID));
                cmd.Parameters.Add(new SqlParameter("DefaultIsOptional", productAdditionalCost.DefaultIsOptionalForBuyer));

                if (productAdditionalCost.ProductAdditionalCostOptions != null)
                {
                    DataTable dtOptions = new DataTable("ProductAdditionalCostOptions");
                    dtOptions.Columns.Add("ProductAdditionalCostOptionID");
                    dtOptions.Columns.Add("ProductAdditionalCostID");
                    dtOptions.Columns.Add("DefaultPrice");
                    dtOptions.Columns.Add("UID");
                    dtOptions.Columns.Add("Action");


                    DataTable dtOptionsTranslations = new DataTable("ProductAdditionalCostOptionsTranslations");
                    dtOptionsTranslations.Columns.Add("TranslationID");
                    dtOptionsTranslations.Columns.Add("LanguageID");
                    dtOptionsTranslations.Columns.Add("LanguageCode");
                    dtOptionsTranslations.Columns.Add("ObjectID");
                    dtOptionsTranslations.Columns.Add("ObjectType");
                    dtOptionsTranslations.Columns.Add("PropertyName");
                    dtOptionsTranslations.Columns.Add("PropertyValue");
                    dtOptionsTranslations.Columns.Add("ParentUID");
                    dtOptionsTranslations.Columns.Add("Action");


                    foreach (ProductAdditionalCostOption p in productAdditionalCost.ProductAdditionalCostOptions)
                    {
                        string guid = Guid.NewGuid().ToString();

                        // Unlike create, the option's own ID and the cost ID are sent, and the
                        // option's action is passed as given. The GUID again ties the row to its
                        // translations through ParentUID.
                        dtOptions.Rows.Add(p.ProductAdditionalCostOptionID, productAdditionalCostID , p.Price, guid, p.Action.ToString().ToLower());

                        if (p.Translations != null)
                        {
                            foreach (Translation t in p.Translations)
                            {
                                // When the option action is insert, every translation of that
                                // option is sent as "insert" regardless of its own action.
                                // Otherwise each translation's own lower-cased action is used; for
                                // example, an option marked update with a translation marked
                                // insert sends "insert" from the translation.
                                dtOptionsTranslations.Rows.Add(t.TranslationID, t.LanguageID, t.LanguageCode, null, "ProductAdditionalCostOptions", t.PropertyName, Utils.EmptyString2DBNull(t.PropertyValue), guid, p.Action == ActionOptions.insert ? "insert" : t.Action.ToString().ToLower());
                            }
                        }

                    }

                    SqlParameter param1 = cmd.Parameters.AddWithValue("ProductAdditionalCostOptionsTableParameter", dtOptions);
                    param1.SqlDbType = SqlDbType.Structured;

                    SqlParameter param2 = cmd.Parameters.AddWithValue("ProductAdditionalCostOptionsTranslationsTableParameter", dtOptionsTranslations);
                    param2.SqlDbType = SqlDbType.Structured;
                }
                 

                if (productAdditionalCost.Translations != null)
                {
                    DataTable dtTranslations = new DataTable("Translations");
                    dtTranslations.Columns.Add("TranslationID");
                    dtTranslations.Columns.Add("LanguageID");
                    dtTranslations.Columns.Add("LanguageCode");
                    dtTranslations.Columns.Add("ObjectID");
                    dtTranslations.Columns.Add("ObjectType");
                    dtTranslations.Columns.Add("PropertyName");
                    dtTranslations.Columns.Add("PropertyValue");
                    dtTranslations.Columns.Add("ParentUID");
                    dtTranslations.Columns.Add("Action");

                    foreach (Translation t in productAdditionalCost.Translations)
                    {
                        // Cost translations carry their TranslationID, the cost's ID as ObjectID
                        // and their own action, so each existing translation is identified
                        // individually.
                        dtTranslations.Rows.Add(t.TranslationID, t.LanguageID, t.LanguageCode, productAdditionalCostID, "ProductAdditionalCosts", t.PropertyName, Utils.EmptyString2DBNull(t.PropertyValue), null, t.Action.ToString().ToLower());
                    }

                    SqlParameter param3 = cmd.Parameters.AddWithValue("TranslationsTableParameter", dtTranslations);
                    param3.SqlDbType = SqlDbType.Structured;
                }




                SqlParameter retValue = cmd.Parameters.Add("@ReturnVal", System.Data.SqlDbType.Int);
                retValue.Direction = ParameterDirection.ReturnValue;

                try
                {
                    cmd.ExecuteNonQuery();
                    returnValue = (int)retValue.Value;
                }
                catch
                {
                    throw;
                }
                

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            if (returnValue == 1) response = "Additional Cost successfully updated.";
            else if (returnValue == 2) response = "ErrorDuplicatePCCO";
            else if (returnValue == 3) response = "ErrorDuplicateName";

            return response;
        }

       


        /// <summary>
        /// Asks the procedure to delete the cost and returns true only when the return code is 1;
        /// any other code gives false. A database error propagates as an exception after the
        /// connection is closed.
        /// </summary>
        public bool deleteProductAdditionalCost(int productAdditionalCostID)
        {
            int returnValue = 0;

            SqlConnection connection = OpenConnection();

            try
            {
                SqlCommand cmd = connection.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteProductAdditionalCost]";
                cmd.Parameters.Add(new SqlParameter("ProductAdditionalCostID", productAdditionalCostID));


                SqlParameter retValue = cmd.Parameters.Add("@ReturnVal", System.Data.SqlDbType.Int);
                retValue.Direction = ParameterDirection.ReturnValue;


                cmd.ExecuteNonQuery();


                returnValue = (int)retValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return returnValue == 1;
        }

        // ************** Products AdditionalCost
        public List<Product_ProductAdditionalCost> ProcessProductDataRows(IEnumerable<DataRow> rowsProductAdditionalCosts, IEnumerable<DataRow> rowsProductAdditionalCostOptions, IEnumerable<DataRow> rowsProductAdditionalCostsPrices, IEnumerable<DataRow> rowsProductAdditionalCostOptionsPrices, bool isAdmin, double VATPercentageToInclude)
        {
            // Builds product-level cost models from row sets supplied by the caller, pairing each
            // cost row with its option rows, option price rows and price rows by
            // ProductAdditionalCostID. The sequences are re-filtered for every cost row, so a
            // lazily evaluated query passed in is re-run for each cost.
            List<Product_ProductAdditionalCost> productAdditionalCosts = new List<Product_ProductAdditionalCost>();
            Product_ProductAdditionalCost productAdditionalCost;

            foreach (DataRow r in rowsProductAdditionalCosts)
            {
                // CurrencyID, ProductAdditionalCostTypeID, the type code and isOptional are cast
                // without DBNull checks, so those columns must be non-null. Price and the two
                // names map DBNull to null.
                productAdditionalCost = new Product_ProductAdditionalCost()
                {
                    ProductAdditionalCostID = (int)r["ProductAdditionalCostID"],
                    Price = r["Price"] == DBNull.Value ? (decimal?)null : (decimal?)r["Price"],
                    CurrencyID = (int)r["CurrencyID"],
                    Name = r["ProductAdditionalCostName"] != DBNull.Value ? r["ProductAdditionalCostName"].ToString() : null,
                    ProductAdditionalCostTypeID = (int)r["ProductAdditionalCostTypeID"],                    
                    CostTypeCode = (string)r["ProductAdditionalCostTypeCode"],                                        
                    CostTypeName = r["ProductAdditionalCostTypeName"] != DBNull.Value ? r["ProductAdditionalCostTypeName"].ToString() : null,
                    isOptionalForBuyer = (bool)r["isOptional"]
                };

                // Field<int> throws if ProductAdditionalCostID is DBNull in an option row, so
                // every option row passed in must carry that ID.
                var rows_paco = rowsProductAdditionalCostOptions.Where(x => x.Field<int>("ProductAdditionalCostID") == (int)r["ProductAdditionalCostID"]);
                if (rows_paco.Any())
                {
                    // The options receive only this cost's option price rows. isAdmin and the VAT
                    // percentage are passed through unchanged.
                    productAdditionalCost.ProductAdditionalCostOptions = new ProductAdditionalCostOptions().ProcessProductDataRows(rows_paco, rowsProductAdditionalCostOptionsPrices.Where(x => x.Field<int>("ProductAdditionalCostID") == (int)r["ProductAdditionalCostID"]), isAdmin, VATPercentageToInclude);
                }

                // Price rows with DBNull CostPriceWithFees are skipped, because
                // ProcessProductAdditionalCostDataRows casts that column to decimal without a null
                // check. If no rows remain, Prices is left unset rather than set to an empty list.
                var rows_prices = rowsProductAdditionalCostsPrices.Where(x => x.Field<int>("ProductAdditionalCostID") == (int)r["ProductAdditionalCostID"] && x["CostPriceWithFees"] != DBNull.Value);
                if (rows_prices.Any())
                {
                    productAdditionalCost.Prices = ProcessProductAdditionalCostDataRows(rows_prices, isAdmin, VATPercentageToInclude);
                }

                productAdditionalCosts.Add(productAdditionalCost);
            }

            return productAdditionalCosts;
        }


        // ************** ProductionLines AdditionalCost
        public List<ProductionLine_ProductAdditionalCost> ProcessProductionLineDataRows(IEnumerable<DataRow> rowsProductAdditionalCosts, IEnumerable<DataRow> rowsProductAdditionalCostOptions, IEnumerable<DataRow> rowsProductAdditionalCostsPrices, IEnumerable<DataRow> rowsProductAdditionalCostOptionsPrices, double VATPercentageToInclude)
        {
            // Same mapping as ProcessProductDataRows but for production lines. No per-cost Price
            // is read, and there is no isAdmin parameter.
            List<ProductionLine_ProductAdditionalCost> productAdditionalCosts = new List<ProductionLine_ProductAdditionalCost>();
            ProductionLine_ProductAdditionalCost productAdditionalCost;

            foreach (DataRow r in rowsProductAdditionalCosts)
            {
                productAdditionalCost = new ProductionLine_ProductAdditionalCost()
                {
                    ProductAdditionalCostID = (int)r["ProductAdditionalCostID"],
                    CurrencyID = (int)r["CurrencyID"],
                    Name = r["ProductAdditionalCostName"] != DBNull.Value ? r["ProductAdditionalCostName"].ToString() : null,
                    ProductAdditionalCostTypeID = (int)r["ProductAdditionalCostTypeID"],
                    CostTypeCode = (string)r["ProductAdditionalCostTypeCode"],
                    CostTypeName = r["ProductAdditionalCostTypeName"] != DBNull.Value ? r["ProductAdditionalCostTypeName"].ToString() : null,
                    isOptionalForBuyer = (bool)r["isOptional"]
                };

                var rows_paco = rowsProductAdditionalCostOptions.Where(x => x.Field<int>("ProductAdditionalCostID") == (int)r["ProductAdditionalCostID"]);
                if (rows_paco.Any())
                {
                    productAdditionalCost.ProductAdditionalCostOptions = new ProductAdditionalCostOptions().ProcessProductionLineDataRows(rows_paco, rowsProductAdditionalCostOptionsPrices.Where(x => x.Field<int>("ProductAdditionalCostID") == (int)r["ProductAdditionalCostID"]), VATPercentageToInclude);
                }

                var rows_prices = rowsProductAdditionalCostsPrices.Where(x => x.Field<int>("ProductAdditionalCostID") == (int)r["ProductAdditionalCostID"] && x["CostPriceWithFees"] != DBNull.Value);
                if (rows_prices.Any())
                {
                    // isAdmin is fixed to false, so production-line tier prices always have VAT
                    // added and go through Utils.LinkRound.
                    productAdditionalCost.Prices = ProcessProductAdditionalCostDataRows(rows_prices, false, VATPercentageToInclude);
                }

                productAdditionalCosts.Add(productAdditionalCost);
            }

            return productAdditionalCosts;
        }
        /// <summary>
        /// Turns price-tier rows into quantity-bounded prices. For non-admin callers the VAT
        /// percentage is added and the result goes through Utils.LinkRound; admin callers get
        /// CostPriceWithFees unchanged. MinimumQuantity, MaximumQuantity and CostPriceWithFees must
        /// be non-null, because they are cast directly.
        /// </summary>
        public List<ProductAdditionalCostPrice> ProcessProductAdditionalCostDataRows(IEnumerable<DataRow> rowsProductAdditionalCostPrices, bool isAdmin, double VATPercentageToInclude)
        {
            // VATPercentageToInclude is a percentage, so dividing by 100 turns it into a fraction;
            // for example, 20 becomes 0.20.
            int VATDivisorToConvert = 100;
            List<ProductAdditionalCostPrice> productAdditionalCostPrices = new List<ProductAdditionalCostPrice>();
            ProductAdditionalCostPrice productAdditionalCostPrice;

            foreach (DataRow r in rowsProductAdditionalCostPrices)
            {
                productAdditionalCostPrice = new ProductAdditionalCostPrice()
                {
                    MinimumQuantity = (int)r["MinimumQuantity"],
                    MaximumQuantity = (int)r["MaximumQuantity"],
                    Price = (decimal)r["CostPriceWithFees"]
                };

                if (!isAdmin)
                {
                    // Worked example: price 10.00 with VAT 21 gives 10.00 + 10.00 × 21 / 100 =
                    // 10.00 + 2.10 = 12.10 before rounding. The cast from double to decimal throws
                    // OverflowException for NaN, infinity or values outside decimal's range.
                    productAdditionalCostPrice.Price += productAdditionalCostPrice.Price * (decimal)VATPercentageToInclude / VATDivisorToConvert;
                    productAdditionalCostPrice.Price = Utils.LinkRound(productAdditionalCostPrice.Price);
                }


                productAdditionalCostPrices.Add(productAdditionalCostPrice);
            }

            return productAdditionalCostPrices;
        }


        // ************** OrderItem Additional Cost
        public List<OrderItem_ProductAdditionalCost> ProcessOrderItemDataRows(IEnumerable<DataRow> rowsOrderItemAdditionalCosts, IEnumerable<DataRow> rowsOrderItemAdditionalCostOptions)
        {
            // Builds order-item cost models from caller-supplied rows. Unlike the product paths,
            // it reads CostPrice rather than Price, builds no price tiers and applies no VAT.
            List<OrderItem_ProductAdditionalCost> productAdditionalCosts = new List<OrderItem_ProductAdditionalCost>();
            OrderItem_ProductAdditionalCost productAdditionalCost;

            foreach (DataRow r in rowsOrderItemAdditionalCosts)
            {
                // ProductAdditionalCostID, ProductAdditionalCostTypeID and the type code are
                // required; a DBNull in any of them makes its cast throw.
                productAdditionalCost = new OrderItem_ProductAdditionalCost()
                {
                    ProductAdditionalCostID = (int)r["ProductAdditionalCostID"],
                    Price = r["CostPrice"] == DBNull.Value ? (decimal?)null : (decimal?)r["CostPrice"],
                    ProductAdditionalCostTypeID = (int)r["ProductAdditionalCostTypeID"],
                    CostTypeCode = (string)r["ProductAdditionalCostTypeCode"]
                };

                // Name and CostTypeName are read inside empty catch blocks. If a row set lacks
                // these columns, the indexer throws ArgumentException and the cost is still built
                // with that property left at its default.
                try
                {
                    productAdditionalCost.Name = r["ProductAdditionalCostName"] != DBNull.Value ? r["ProductAdditionalCostName"].ToString() : null;
                }
                catch
                {
                }

                try
                {
                    productAdditionalCost.CostTypeName = r["ProductAdditionalCostTypeName"] != DBNull.Value ? r["ProductAdditionalCostTypeName"].ToString() : null;
                }
                catch
                {
                }


                // Option rows whose ProductAdditionalCostOptionID is DBNull are skipped, since
                // Field<int?> maps DBNull to null. A cost with only such rows gets no options
                // list.
                var rows_paco = rowsOrderItemAdditionalCostOptions.Where(x => x.Field<int>("ProductAdditionalCostID") == (int)r["ProductAdditionalCostID"] && x.Field<int?>("ProductAdditionalCostOptionID") != null);
                if (rows_paco.Any())
                {
                    productAdditionalCost.ProductAdditionalCostOptions = new ProductAdditionalCostOptions().ProcessOrderItemDataRows(rows_paco);
                }

                productAdditionalCosts.Add(productAdditionalCost);
            }

            return productAdditionalCosts;
        }
    }
}
