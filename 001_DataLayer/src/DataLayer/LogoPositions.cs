/*
 * Loads, creates, updates and deletes logo positions through stored procedures and maps the
 * results into LogoPosition models. Each read method fills a DataSet whose first result set is
 * named "LogoPositions" and second "Translations", then passes it to ProcessDataSet, which builds
 * one model per row and takes its Description from the translation row for the requested language.
 * The create and update methods pack translations into a table-valued parameter and turn the
 * procedure's return value into a status string. Every method that opens a connection closes it in
 * a finally block. ProcessProductDataRows maps product-to-position rows that a caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using Models;
using CommonDLL;

namespace DataLayer
{
    /// <summary>
    /// Connection handling comes from BaseClass through OpenConnection and CloseConnection, which
    /// every database method here pairs in try/finally.
    /// </summary>
    public class LogoPositions : BaseClass
    {
        public LogoPositions() : base()
        {
        }

        /// <summary>
        /// Returns positions sorted by their resolved Description; positions with no translation in
        /// the chosen language keep a null Description and sort first under the default string
        /// comparer.
        /// </summary>
        public List<LogoPosition> getLogoPositions(string languageCode, bool translations, int? supplierID, bool includeDeleted = false)
        {
            List<LogoPosition> logoPositions = new List<LogoPosition>();

            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetLogoPositions]";
                    // The "all" check here is case-sensitive, while ProcessDataSet lowercases
                    // before comparing, so "ALL" is sent to the procedure as a real language code
                    // but is still treated as "en" when picking descriptions.
                    if (languageCode != "all") cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                    if (supplierID != null) cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                    // IncludeDeleted is always sent, unlike the optional filters above it, which
                    // are left out entirely when not given.
                    cmd.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));

                    SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // ProcessDataSet looks both tables up by these names and reads the Translations
                // table unconditionally, so the procedure has to return two result sets in this
                // order.
                da.TableMappings.Add("Table", "LogoPositions");
                da.TableMappings.Add("Table1", "Translations");
                da.Fill(ds);

                // Sorting happens on the client after the description has been resolved from
                // translations, because the description is not a column of the first result set.
                logoPositions = ProcessDataSet(ds, languageCode, translations).OrderBy(o => o.Description).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on both success and exception, so the connection is released even when Fill
                // or the mapping throws.
                CloseConnection(conn);
            }

            return logoPositions;
        }

        /// <summary>
        /// Get LogoPosition by given LogoPositionID
        /// </summary>
        public LogoPosition getLogoPosition(int logoPositionID, string languageCode, bool translations)
        {
            // Ends up as the first mapped row, or null when the procedure returns no row for the
            // ID.
            LogoPosition logoPosition;

            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetLogoPositions]";
                // Only the ID and the optional language are sent here; SupplierID and
                // IncludeDeleted are not passed, so the procedure's own handling of missing
                // parameters applies.
                cmd.Parameters.Add(new SqlParameter("LogoPositionID", logoPositionID));
                    if (languageCode != "all") cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                    SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "LogoPositions");
                da.TableMappings.Add("Table1", "Translations");
                da.Fill(ds);

                List<LogoPosition> logoPositions = ProcessDataSet(ds, languageCode, translations);

                // No sorting is applied; if the procedure returns several rows, the first in
                // result order wins.
                if (logoPositions.Count > 0)
                    logoPosition = logoPositions.First();
                else
                    logoPosition = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return logoPosition;
        }

        /// <summary>
        /// Each optional filter is sent only when non-null, so a null pageSize or pageIndex leaves
        /// paging to the procedure. The Description sort runs on the rows of the returned page
        /// only, so order across pages comes from the procedure.
        /// </summary>
        public List<LogoPosition> getLogoPositionsWithPagination(string languageCode, bool translations, int? supplierID, int? pageSize, int? pageIndex, int? logoPositionID, bool includeDeleted = false, string name = null)
        {
            List<LogoPosition> logoPositions = new List<LogoPosition>();

            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetLogoPositionsWithPagination]";
                    if (languageCode != "all") cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                    if (supplierID != null) cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                    cmd.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));
                    if (pageSize != null) cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                    if (pageIndex != null) cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                    if (logoPositionID != null) cmd.Parameters.Add(new SqlParameter("LogoPositionID", logoPositionID));
                    if (name != null) cmd.Parameters.Add(new SqlParameter("Name", name));

                    SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "LogoPositions");
                da.TableMappings.Add("Table1", "Translations");
                da.Fill(ds);

                // When this procedure returns a TotalItemsCount column, ProcessDataSet copies it
                // onto each model; without it the count is 0.
                List<LogoPosition> inList = ProcessDataSet(ds, languageCode, translations).OrderBy(o => o.Description).ToList();
                logoPositions = inList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return logoPositions;
        }
        /// <summary>
        /// Description is always added as a parameter, and the result keeps only positions whose
        /// resolved description is non-empty.
        /// </summary>
        public List<LogoPosition> getLogoPositionsByDescription(string languageCode, bool translations, int? supplierID, string description, bool includeDeleted = false)
        {
            List<LogoPosition> logoPositions = new List<LogoPosition>();
            List<LogoPosition> logoPositionsT = new List<LogoPosition>();

            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetLogoPositions]";
                    if (languageCode != "all") cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                    if (supplierID != null) cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                    cmd.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));
                    cmd.Parameters.Add(new SqlParameter("Description", description));

                    SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "LogoPositions");
                da.TableMappings.Add("Table1", "Translations");
                da.Fill(ds);

                logoPositions = ProcessDataSet(ds, languageCode, translations).OrderBy(o => o.Description).ToList();
                // Drops positions with no translation in the chosen language (Description null) or
                // an empty one; only this filtered list is returned.
                logoPositionsT = logoPositions.Where(o => o.Description != "" && o.Description != null).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return logoPositionsT;
        }

        /// <summary>
        /// Builds one LogoPosition per row of the "LogoPositions" table and attaches translation
        /// data from the "Translations" table by ObjectID. languageCode must not be null, because
        /// it is lowercased before any row is read.
        /// </summary>
        public List<LogoPosition> ProcessDataSet(DataSet ds, string languageCode, bool translations)
        {
            List<LogoPosition> logoPositions = new List<LogoPosition>();
            // "all" in any casing becomes "en" for choosing the description; for example "ALL"
            // picks English text, while "de" stays "de".
            languageCode = languageCode.ToLower() == "all" ? "en" : languageCode;

            foreach (DataRow dr in ds.Tables["LogoPositions"].Rows)
            {
                // LogoPositionID must be a non-null int column, since DBNull cannot be cast to
                // int?. A DBNull SupplierName becomes an empty string through ToString.
                // TotalItemsCount is 0 when the column is absent, but a DBNull value in a present
                // column would fail the cast.
                LogoPosition logoPosition = new LogoPosition
                {
                    LogoPositionID = (int?)dr["LogoPositionID"],
                    SupplierID = (dr["SupplierID"] == DBNull.Value) ? (int?)null : (int?)dr["SupplierID"],
                    SupplierName = dr["SupplierName"].ToString(),
                    TotalItemsCount = ds.Tables["LogoPositions"].Columns.Contains("TotalItemsCount") ? (int?)dr["TotalItemsCount"] : 0,

                };

                // The full translation list is attached only on request. The filter is a DataTable
                // expression, for example "ObjectID = 5" for position 5.
                if (translations)
                {
                    logoPosition.Translations = new Translations().ProcessDataRows(ds.Tables["Translations"].Select(string.Format("ObjectID = {0}", ((int)dr["LogoPositionID"]))));
                }
                // Description is resolved whether or not translations were requested, from the
                // first row matching this ObjectID, the language and the "LogoPositionDescription"
                // property.
                if (ds.Tables["Translations"].Rows.Count > 0)
                {
                    // Any exception from the filter is caught, and Description then stays null
                    // instead of failing the whole read.
                    try
                    {
                        DataRow[] rows = ds.Tables["Translations"].Select(string.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'LogoPositionDescription'", ((int)dr["LogoPositionID"]), languageCode));

                        if (rows.Count() > 0)
                            logoPosition.Description = rows[0]["PropertyValue"].ToString();
                    }
                    catch
                    {
                    }
                }
                logoPositions.Add(logoPosition);
            }

            return logoPositions;
        }

        /// <summary>
        /// Create LogoPosition
        /// </summary>
        public string createLogoPosition(LogoPosition logoPosition)
        {
            // Stays empty when the procedure returns a code other than 0 or 2.
            string result = string.Empty;

            // A null model returns null, which callers can tell apart from the empty string of an
            // unmapped code.
            if (logoPosition == null)
            {
                return null;
            }

            int returnResult = 0;
            int? logoPositionID = null;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateLogoPosition]";

                cmd.Parameters.Add(new SqlParameter("SupplierID", logoPosition.SupplierID));
                cmd.Parameters.Add(new SqlParameter("@SupplierName", logoPosition.SupplierName));

                // Without translations no table parameter is added at all. Column order matters,
                // because Rows.Add below fills values by position.
                if (logoPosition.Translations != null)
                {
                    DataTable dataTable = new DataTable("Translations");

                    dataTable.Columns.Add("TranslationID");
                    dataTable.Columns.Add("LanguageID");
                    dataTable.Columns.Add("LanguageCode");
                    dataTable.Columns.Add("ObjectID");
                    dataTable.Columns.Add("ObjectType");
                    dataTable.Columns.Add("PropertyName");
                    dataTable.Columns.Add("PropertyValue");
                    dataTable.Columns.Add("ParentUID");
                    dataTable.Columns.Add("Action");


                    // process translations
                    foreach (Translation translation in logoPosition.Translations)
                    {
                        // TranslationID and ObjectID are null because the position has no ID yet;
                        // each row is tagged ObjectType "LogoPositions" and Action "insert".
                        // PropertyValue passes through Utils.EmptyString2DBNull first.
                        dataTable.Rows.Add(null, translation.LanguageID, translation.LanguageCode, null, "LogoPositions", translation.PropertyName, Utils.EmptyString2DBNull(translation.PropertyValue), null, "insert");
                    }

                    var tvpTranslations = cmd.Parameters.AddWithValue("TranslationsTableParameter", dataTable);
                    // Structured sends the DataTable as a table-valued parameter; its columns are
                    // matched to the server table type by position.
                    tvpTranslations.SqlDbType = SqlDbType.Structured;
                }

                // Receives the new LogoPositionID; it is read after ExecuteNonQuery.
                SqlParameter parameter = cmd.Parameters.Add(new SqlParameter("LogoPositionID", SqlDbType.Int));
                parameter.Direction = ParameterDirection.Output;

                SqlParameter returnValParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValParameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                // A NULL output becomes a null ID, which then shows as nothing after "=" in the
                // success message.
                logoPositionID = Convert.IsDBNull(parameter.Value) ? (int?)null : (int)parameter.Value;
                returnResult = (int)returnValParameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // Create codes: 0 means success, for example ID 17 gives "Logo Position successfully
            // created (Logo Position ID = 17)"; 2 gives "ErrorDuplicateName". Update uses
            // different codes, so the two mappings cannot be shared.
            if (returnResult == 0)
            {
                result = "Logo Position successfully created (Logo Position ID = " + logoPositionID + ")";
            }
            else if (returnResult == 2)
            {
                result = "ErrorDuplicateName";
            }

            return result;
        }

        /// <summary>
        /// Only translations and the ID are sent; SupplierID and SupplierName on the model are
        /// ignored here.
        /// </summary>
        public string updateLogoPosition(LogoPosition logoPosition, int logoPositionID)
        {
            string result = string.Empty;

            if (logoPosition == null)
            {
                return null;
            }

            int returnResult = 0;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateLogoPosition]";

                cmd.Parameters.Add(new SqlParameter("LogoPositionID", logoPositionID));

                if (logoPosition.Translations != null)
                {
                    DataTable dataTable = new DataTable("Translations");
                    dataTable.Columns.Add("TranslationID");
                    dataTable.Columns.Add("LanguageID");
                    dataTable.Columns.Add("LanguageCode");
                    dataTable.Columns.Add("ObjectID");
                    dataTable.Columns.Add("ObjectType");
                    dataTable.Columns.Add("PropertyName");
                    dataTable.Columns.Add("PropertyValue");
                    dataTable.Columns.Add("ParentUID");
                    dataTable.Columns.Add("Action");

                    // process translations
                    foreach (Translation translation in logoPosition.Translations)
                    {
                        // Unlike create, each row carries its TranslationID and this position as
                        // ObjectID, and Action is the lowercased name of translation.Action, so
                        // each row of one call can ask for a different operation.
                        dataTable.Rows.Add(translation.TranslationID, translation.LanguageID, translation.LanguageCode, logoPositionID, "LogoPositions", translation.PropertyName, Utils.EmptyString2DBNull(translation.PropertyValue), null, translation.Action.ToString().ToLower());
                    }

                    var tvp = cmd.Parameters.AddWithValue("TranslationsTableParameter", dataTable);
                    tvp.SqlDbType = SqlDbType.Structured;
                }

                SqlParameter parameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                parameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnResult = (int)parameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // Update codes: 1 means success, 0 means no such record, 2 means a duplicate name;
            // anything else leaves the result empty.
            if (returnResult == 1)
            {
                result = "Logo Position successfully updated";
            }
            else if (returnResult == 0)
            {
                result = "ErrorRecordNotExist";
            }
            else if (returnResult == 2)
            {
                result = "ErrorDuplicateName";
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the procedure's return value is exactly 1; any other code gives
        /// false.
        /// </summary>
        public bool deleteLogoPosition(int logoPositionID)
        {
            int returnResult = 0;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteLogoPosition]";
                cmd.Parameters.Add(new SqlParameter("LogoPositionID", logoPositionID));

                SqlParameter parameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                parameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnResult = (int)parameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return returnResult == 1;
        }

        /// <summary>
        /// Maps rows that a caller has already selected, so no connection is opened here.
        /// LogoPositionID and isDefault must be non-null int columns; isDefault is true only for 1.
        /// LogoWidth and LogoHeight must hold doubles when not DBNull, and a DBNull description
        /// becomes null.
        /// </summary>
        public List<Product_LogoPosition> ProcessProductDataRows(IEnumerable<DataRow> rows)
        {
            List<Product_LogoPosition> logoPositions = new List<Product_LogoPosition>();

            foreach (DataRow dr in rows)
            {
                logoPositions.Add(new Product_LogoPosition
                {
                    LogoPositionID = (int)dr["LogoPositionID"],
                    LogoWidth = (dr["LogoWidth"] == DBNull.Value) ? (double?)null : (double?)dr["LogoWidth"],
                    LogoHeight = (dr["LogoHeight"] == DBNull.Value) ? (double?)null : (double?)dr["LogoHeight"],
                    isDefault = ((int)dr["isDefault"] == 1) ? true : false,
                    Description = (dr["LogoPositionDescription"] == DBNull.Value) ? null : dr["LogoPositionDescription"].ToString(),
                });

            }

            return logoPositions;
        }
    }

}
