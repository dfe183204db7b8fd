/*
 * Moves supplier print prices between the SupplierPrintPrice model and SQL Server stored
 * procedures. Create and update pack the one price into a single-row table-valued parameter and
 * its translations into a second one, then read the procedure's integer return value as the
 * result, with 0 turned into null. Delete sends only the id. The read path adds just the filters
 * that were supplied, fills a DataSet whose first result set is named "SupplierPrintPrices" and
 * second "Translations", and ProcessDataSet turns each price row into a model, attaching
 * translations and a description in the requested language. Every method opens its own connection
 * through BaseClass and hands it to CloseConnection in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Models;
using CommonDLL;
using System.Web.UI.WebControls;
using System.Linq;

namespace DataLayer
{
    /// <summary>
    /// Declares no fields of its own; each method builds its own connection and command, so calls
    /// do not share state through this class.
    /// </summary>
    public class SupplierPrintPrices : BaseClass
    {
        /// <summary>
        /// A null model returns null at once without touching the database; otherwise the result is
        /// the procedure's return value, or null when that value is 0.
        /// </summary>
        public int? CreateSupplierPrintPrice(SupplierPrintPrice spp) 
        {
            if (spp == null)
                return null;
            // Starts at 0 but is overwritten as soon as the command has run; when anything throws,
            // the exception goes to the caller, so this 0 is never returned.
            int? resultID = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand sqlComm = conn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[CreateSupplierPrintPrices]";

                // Only the supplier and currency travel as scalar parameters; all price details go
                // in the table parameter built below.
                sqlComm.Parameters.Add(new SqlParameter("SupplierID", spp.SupplierID));
                sqlComm.Parameters.Add(new SqlParameter("CurrencyID", spp.CurrencyID));

                // prepare "PrintPrices" table parameter
                DataTable paramTable = new DataTable("PrintPrices");
                // The eighteen columns are untyped, so they hold text and the server converts
                // them; their order must match the procedure's table type, because table-valued
                // parameters built from a DataTable are matched by column position, not by name.
                paramTable.Columns.Add("ProductPrintPriceID");
                paramTable.Columns.Add("ProductPriceID");
                paramTable.Columns.Add("LogoTypeID");
                paramTable.Columns.Add("NumberOfColors");
                paramTable.Columns.Add("Price");
                paramTable.Columns.Add("ScreenChargesCost");
                paramTable.Columns.Add("SetupCost");
                paramTable.Columns.Add("HandlingCost");
                paramTable.Columns.Add("HandlingCostTypeID");
                paramTable.Columns.Add("ToolCost");
                paramTable.Columns.Add("isFixedLogo");
                paramTable.Columns.Add("LogoPositionID");
                paramTable.Columns.Add("LogoMaxAreaID");
                paramTable.Columns.Add("isDefault");
                paramTable.Columns.Add("ParentUID");
                paramTable.Columns.Add("UID");
                paramTable.Columns.Add("SupplierPrintTechniqueID");
                paramTable.Columns.Add("Action");
                // The values are positional and line up with the eighteen columns above; fields
                // this model does not fill, such as the print price ids, flags, UIDs and technique
                // id, are sent as null, and Action goes as the lower-case text of its enum name.
                paramTable.Rows.Add(null, //                        ProductPrintPriceID
                                    null, //                        ProductPriceID
                                    spp.LogoTypeID,
                                    spp.NumberOfColors,
                                    spp.Price,
                                    spp.ScreenChargesCost,
                                    spp.SetupCost,
                                    spp.HandlingCost,
                                    spp.HandlingCostTypeID,
                                    spp.ToolCost,
                                    null, //                         isFixedLogo
                                    spp.LogoPositionID,
                                    spp.LogoMaxAreaID,
                                    null, //                         isDefault
                                    null, //                         ParentUID
                                    null, //                         UID
                                    null, //                         SupplierPrintTechniqueID
                                    spp.Action.ToString().ToLower()
                                    );
                // Structured sends the whole DataTable as one table-valued parameter rather than a
                // scalar value.
                SqlParameter paramTVP = sqlComm.Parameters.AddWithValue("PrintPricesTableParameter", paramTable);
                paramTVP.SqlDbType = SqlDbType.Structured;

                // prepare "PrintPricesTranslations" table parameter
                DataTable paramTableT = new DataTable("PrintPricesTranslations");
                // Nine untyped columns, again matched to the server's table type by position.
                paramTableT.Columns.Add("TranslationID");
                paramTableT.Columns.Add("LanguageID");
                paramTableT.Columns.Add("LanguageCode");
                paramTableT.Columns.Add("ObjectID");
                paramTableT.Columns.Add("ObjectType");
                paramTableT.Columns.Add("PropertyName");
                paramTableT.Columns.Add("PropertyValue");
                paramTableT.Columns.Add("ParentUID");
                paramTableT.Columns.Add("Action");
                // With no translations the table is still attached, just empty, so the procedure
                // always receives this parameter.
                if (spp.Translations != null)
                {
                    foreach (Translation t in spp.Translations)
                    {
                        // On create, TranslationID and ObjectID are null because the price has no
                        // id yet; every row is tagged with ObjectType "SupplierPrintPrices", and
                        // PropertyValue passes through Utils.EmptyString2DBNull before it is
                        // stored.
                        paramTableT.Rows.Add(
                                        null, //                        TranslationID
                                        t.LanguageID,
                                        t.LanguageCode,
                                        null, //                        ObjectID
                                        "SupplierPrintPrices",
                                        t.PropertyName,
                                        Utils.EmptyString2DBNull(t.PropertyValue),
                                        null, //                         ParentUID
                                        t.Action.ToString().ToLower()
                                        );
                    }
                }
                SqlParameter paramTVP_T = sqlComm.Parameters.AddWithValue("PrintPricesTranslationsTableParameter", paramTableT);
                paramTVP_T.SqlDbType = SqlDbType.Structured;

                // return value parameter
                SqlParameter paramRetVal = sqlComm.Parameters.Add("@ReturnVal", SqlDbType.Int);
                // A ReturnValue parameter picks up the integer from the procedure's RETURN
                // statement, and its Value is only filled in after the command has run.
                paramRetVal.Direction = System.Data.ParameterDirection.ReturnValue;

                // Value is unboxed straight to int after this call, so the procedure has to return
                // a value; for example a return of 57 is passed back as 57, and a return of 0
                // becomes null.
                sqlComm.ExecuteNonQuery();
                //Return Message Code to Caller
                resultID = ((int)paramRetVal.Value != 0) ? (int?)paramRetVal.Value : null;

            }
            catch (Exception ex)
            {
                // Errors are not handled here; they reach the caller only after the finally block
                // has released the connection.
                throw ex;
            }
            finally
            {
                // Runs on success and on failure, so the connection opened above is always passed
                // back to CloseConnection.
                CloseConnection(conn);
            }
            return resultID;
        }
        /// <summary>
        /// Packs the model the same way as CreateSupplierPrintPrice, except that the existing
        /// SupplierPrintPriceID is sent as a scalar and also written into each translation row; a
        /// null model again returns null without a database call.
        /// </summary>
        public int? UpdateSupplierPrintPrice(SupplierPrintPrice spp)
        {
            if (spp == null)
                return null;
            int? resultID = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand sqlComm = conn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[UpdateSupplierPrintPrices]";
                // This id selects the price to change, while the price table row below still
                // carries null in ProductPrintPriceID and ProductPriceID.
                sqlComm.Parameters.Add(new SqlParameter("SupplierPrintPriceID", spp.SupplierPrintPriceID));
                sqlComm.Parameters.Add(new SqlParameter("SupplierID", spp.SupplierID));
                sqlComm.Parameters.Add(new SqlParameter("CurrencyID", spp.CurrencyID));

                // prepare "PrintPrices" table parameter
                DataTable paramTable = new DataTable("PrintPrices");
                paramTable.Columns.Add("ProductPrintPriceID");
                paramTable.Columns.Add("ProductPriceID");
                paramTable.Columns.Add("LogoTypeID");
                paramTable.Columns.Add("NumberOfColors");
                paramTable.Columns.Add("Price");
                paramTable.Columns.Add("ScreenChargesCost");
                paramTable.Columns.Add("SetupCost");
                paramTable.Columns.Add("HandlingCost");
                paramTable.Columns.Add("HandlingCostTypeID");
                paramTable.Columns.Add("ToolCost");
                paramTable.Columns.Add("isFixedLogo");
                paramTable.Columns.Add("LogoPositionID");
                paramTable.Columns.Add("LogoMaxAreaID");
                paramTable.Columns.Add("isDefault");
                paramTable.Columns.Add("ParentUID");
                paramTable.Columns.Add("UID");
                paramTable.Columns.Add("SupplierPrintTechniqueID");
                paramTable.Columns.Add("Action");
                // The price row is built exactly as on create, column for column, so both methods
                // must change together if the table type changes.
                paramTable.Rows.Add(null, //                        ProductPrintPriceID
                                    null, //                        ProductPriceID
                                    spp.LogoTypeID,
                                    spp.NumberOfColors,
                                    spp.Price,
                                    spp.ScreenChargesCost,
                                    spp.SetupCost,
                                    spp.HandlingCost,
                                    spp.HandlingCostTypeID,
                                    spp.ToolCost,
                                    null, //                         isFixedLogo
                                    spp.LogoPositionID,
                                    spp.LogoMaxAreaID,
                                    null, //                         isDefault
                                    null, //                         ParentUID
                                    null, //                         UID
                                    null, //                         SupplierPrintTechniqueID
                                    spp.Action.ToString().ToLower()
                                    );
                SqlParameter paramTVP = sqlComm.Parameters.AddWithValue("PrintPricesTableParameter", paramTable);
                paramTVP.SqlDbType = SqlDbType.Structured;

                // prepare "PrintPricesTranslations" table parameter
                DataTable paramTableT = new DataTable("PrintPricesTranslations");
                paramTableT.Columns.Add("TranslationID");
                paramTableT.Columns.Add("LanguageID");
                paramTableT.Columns.Add("LanguageCode");
                paramTableT.Columns.Add("ObjectID");
                paramTableT.Columns.Add("ObjectType");
                paramTableT.Columns.Add("PropertyName");
                paramTableT.Columns.Add("PropertyValue");
                paramTableT.Columns.Add("ParentUID");
                paramTableT.Columns.Add("Action");
                if (spp.Translations != null)
                {
                    foreach (Translation t in spp.Translations)
                    {
                        // Unlike create, each translation row keeps its own TranslationID and gets
                        // this price's id as ObjectID, so every row refers to the price being
                        // updated.
                        paramTableT.Rows.Add(
                                        t.TranslationID,
                                        t.LanguageID,
                                        t.LanguageCode,
                                        spp.SupplierPrintPriceID, //                        ObjectID
                                        "SupplierPrintPrices",
                                        t.PropertyName,
                                        Utils.EmptyString2DBNull(t.PropertyValue),
                                        null, //                         ParentUID
                                        t.Action.ToString().ToLower()
                                        );
                    }
                }
                SqlParameter paramTVP_T = sqlComm.Parameters.AddWithValue("PrintPricesTranslationsTableParameter", paramTableT);
                paramTVP_T.SqlDbType = SqlDbType.Structured;

                // return value parameter
                SqlParameter paramRetVal = sqlComm.Parameters.Add("@ReturnVal", SqlDbType.Int);
                paramRetVal.Direction = System.Data.ParameterDirection.ReturnValue;

                // The same return rule holds as on create: a non-zero value is the result, 0
                // becomes null.
                sqlComm.ExecuteNonQuery();
                //Return Message Code to Caller
                resultID = ((int)paramRetVal.Value != 0) ? (int?)paramRetVal.Value : null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return resultID;
        }
        /// <summary>
        /// Takes a bare id, so there is no null check; the result is the procedure's return value,
        /// or null when it returns 0.
        /// </summary>
        public int? DeleteSupplierPrintPrice(int SupplierPrintPriceID)
        {
            int? resultID = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand sqlComm = conn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[DeleteSupplierPrintPrices]";

                // The id is the only input the procedure receives.
                sqlComm.Parameters.Add(new SqlParameter("SupplierPrintPriceID", SupplierPrintPriceID));

                // return value parameter
                SqlParameter paramRetVal = sqlComm.Parameters.Add("@ReturnVal", SqlDbType.Int);
                paramRetVal.Direction = System.Data.ParameterDirection.ReturnValue;

                sqlComm.ExecuteNonQuery();
                //Return Message Code to Caller
                resultID = ((int)paramRetVal.Value != 0) ? (int?)paramRetVal.Value : null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return resultID;
        }
        /// <summary>
        /// Every nullable argument left null is simply not added, so the procedure receives only
        /// the filters that were supplied; for example, with supplierID 5 and languageCode "en" and
        /// all else null, the call carries just SupplierID and LanguageCode.
        /// </summary>
        public List<SupplierPrintPrice> GetSupplierPrintPrices(string languageCode, bool translations,
                    int? pageSize, int? pageIndex,
                    int? supplierID, int? supplierPrintPriceID, int? logoTypeID, int? logoMaxAreaID, int? noOfColors, int? logoPositionID,
                    string description, int? handlingCostTypeID,
                    int? targetCurrencyID)
        {
            List<SupplierPrintPrice> supplierPrintPrices = new List<SupplierPrintPrice>();
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand sqlComm = conn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[GetSupplierPrintPrices]";

                // "all" is the only language value that leaves out the LanguageCode parameter; the
                // same string is still handed to ProcessDataSet for its description lookup.
                if (languageCode != "all")
                    sqlComm.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (pageSize != null)
                    sqlComm.Parameters.Add(new SqlParameter("PageSize", pageSize));
                if (pageIndex != null)
                    sqlComm.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                if (supplierID != null)
                    sqlComm.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                if (supplierPrintPriceID != null)
                    sqlComm.Parameters.Add(new SqlParameter("SupplierPrintPriceID", supplierPrintPriceID));
                if (logoTypeID != null)
                    sqlComm.Parameters.Add(new SqlParameter("LogoTypeID", logoTypeID));
                if (logoMaxAreaID != null)
                    sqlComm.Parameters.Add(new SqlParameter("LogoMaxAreaID", logoMaxAreaID));
                if (noOfColors != null)
                    sqlComm.Parameters.Add(new SqlParameter("NoOfColors", noOfColors));
                if (logoPositionID != null)
                    sqlComm.Parameters.Add(new SqlParameter("LogoPositionID", logoPositionID));
                // Only null is skipped, so an empty description is still sent as a filter.
                if (description != null)
                    sqlComm.Parameters.Add(new SqlParameter("Description", description));
                if (handlingCostTypeID != null)
                    sqlComm.Parameters.Add(new SqlParameter("HandlingCostTypeID", handlingCostTypeID));
                if (targetCurrencyID != null)
                    sqlComm.Parameters.Add(new SqlParameter("TargetCurrencyID", targetCurrencyID));

                // Fill works on the connection already opened above and leaves it open, so it is
                // still released by CloseConnection.
                SqlDataAdapter da = new SqlDataAdapter();
                //Insert command, table mapping
                da.SelectCommand = sqlComm;
                // The mappings name the first two result sets; ProcessDataSet reads both tables by
                // these names, so the procedure must return prices first and translations second.
                da.TableMappings.Add("Table", "SupplierPrintPrices");
                da.TableMappings.Add("Table1", "Translations");

                //Fill dataset
                da.Fill(ds);
                // Conversion reads only the in-memory DataSet, so it no longer needs the
                // connection.
                supplierPrintPrices = ProcessDataSet(ds, languageCode, translations);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return supplierPrintPrices;
        }
        /// <summary>
        /// Expects a "SupplierPrintPrices" table and a "Translations" table; the translations table
        /// is read for the description even when translations is false, so it must be present in
        /// the DataSet either way.
        /// </summary>
        public List<SupplierPrintPrice> ProcessDataSet(DataSet ds, string languageCode, bool translations)
        {
            List<SupplierPrintPrice> supplierPrintPrices = new List<SupplierPrintPrice>();
            foreach (DataRow dr in ds.Tables["SupplierPrintPrices"].Rows)
            {
                // SupplierPrintPriceID, LogoTypeID, NumberOfColors and Price are cast directly and
                // must not be NULL; the four cost columns turn NULL into 0, while the optional ids
                // and TotalItemsCount stay null, so a row with NULL SetupCost gives SetupCost 0
                // but a row with NULL LogoPositionID gives null, and a NULL SupplierName becomes
                // an empty string through ToString.
                SupplierPrintPrice spp = new SupplierPrintPrice
                {
                    SupplierPrintPriceID = (int)dr["SupplierPrintPriceID"],
                    LogoTypeID = (int)dr["LogoTypeID"],
                    NumberOfColors = (int)dr["NumberOfColors"],
                    LogoPositionID = dr["LogoPositionID"] != DBNull.Value ? (int?)dr["LogoPositionID"] : null,
                    LogoMaxAreaID = dr["LogoMaxAreaID"] != DBNull.Value ? (int?)dr["LogoMaxAreaID"] : null,
                    Price = (decimal)dr["Price"],
                    ScreenChargesCost = dr["ScreenChargesCost"] != DBNull.Value ? (decimal)dr["ScreenChargesCost"] : 0,
                    SetupCost = dr["SetupCost"] != DBNull.Value ? (decimal?)dr["SetupCost"] : 0,
                    HandlingCost = dr["HandlingCost"] != DBNull.Value ? (decimal?)dr["HandlingCost"] : 0,
                    HandlingCostTypeID = dr["HandlingCostTypeID"] != DBNull.Value ? (int?)dr["HandlingCostTypeID"] : null,
                    ToolCost = dr["ToolCost"] != DBNull.Value ? (decimal?)dr["ToolCost"] : 0,
                    TotalItemsCount = dr["TotalItemsCount"] != DBNull.Value ? (int?)dr["TotalItemsCount"] : null,
                    SupplierName = dr["SupplierName"].ToString()
                };

                SupplierPrintPrice tempSpp = spp;
                // Attaches every translation row whose ObjectID equals this price's id, of any
                // language and property; for example price 12 receives all rows with ObjectID 12.
                if (translations)
                {
                    //Get linked Translations
                    tempSpp.Translations = new Translations().ProcessDataRows(ds.Tables["Translations"]
                    .Select(String.Format("ObjectID = {0}", (int)dr["SupplierPrintPriceID"])));
                    
                }

                #region Description from translaton
                // The description is looked up whether or not translations were requested, and is
                // skipped when the translations table has no rows at all.
                if (ds.Tables["Translations"].Rows.Count > 0)
                {
                    try
                    {
                        // Takes the first row for this price in languageCode whose PropertyName is
                        // "PrintPriceDescription"; when none matches, or the filter throws inside
                        // the empty catch, Description is left as the model's default.
                        DataRow[] drTranslations = ds.Tables["Translations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'PrintPriceDescription'", 
                                                                                                        (int)dr["SupplierPrintPriceID"],
                                                                                                        languageCode));
                        if (drTranslations.Count() > 0)
                            tempSpp.Description = drTranslations[0]["PropertyValue"].ToString();
                    }
                    catch { }
                }

                #endregion

                // One model is added per price row, in the order the procedure returned them.
                supplierPrintPrices.Add(tempSpp);
            }
            return supplierPrintPrices;
        }
    }
}
