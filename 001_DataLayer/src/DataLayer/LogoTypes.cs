/*
 * Reads, creates, updates and deletes logo types through SQL Server stored procedures, turning
 * their result sets into LogoType objects. Each public method opens a connection through the base
 * class, builds a stored-procedure command, and closes the connection in a finally block. The read
 * methods fill a DataSet whose first two result sets are mapped to the tables "LogoTypes" and
 * "Translations". They then hand it to ProcessDataSet, which picks each logo type's Name and
 * Description from the translation rows in one language. Create and update pass translations as a
 * table-valued parameter, built row by row in a fixed column order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using Models;

namespace DataLayer
{
    /// <summary>
    /// Declares no fields of its own, so each call opens and closes its own connection and calls
    /// share no state.
    /// </summary>
    public class LogoTypes : BaseClass
    {
        public LogoTypes() { }

        /// <summary>
        /// Returns logo types, optionally for one supplier, sorted by their resolved Name. The
        /// value "all" is matched case-sensitively here: it stops the LanguageCode parameter from
        /// being sent, and it makes ProcessDataSet read English texts. Any other value is sent as
        /// is. With translations true, each item also carries its full translation list.
        /// </summary>
        public List<LogoType> getLogoTypes(string languageCode, bool translations, int? supplierID, bool includeDeleted = false)
        {
            List<LogoType> logoTypes = new List<LogoType>();
            DataSet ds = new DataSet();
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.CommandText = "[dbo].[GetLogoTypes]";
                if (languageCode != "all") myCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (supplierID.HasValue) myCommand.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                // IncludeDeleted is always sent, so the caller's flag (false by default) reaches
                // the procedure either way.
                myCommand.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = myCommand;

                // These mappings give the first and second result sets the names ProcessDataSet
                // looks up. It expects both tables, since it reads the Translations table for
                // every logo type row.
                adapter.TableMappings.Add("Table", "LogoTypes");
                adapter.TableMappings.Add("Table1", "Translations");
                adapter.Fill(ds);

                // OrderBy uses the default string comparer, so logo types with no resolved Name
                // (null) sort first.
                logoTypes = ProcessDataSet(ds, languageCode, translations).OrderBy(o => o.Name).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on failure, so the connection is handed back even when Fill
                // or processing throws.
                CloseConnection(myConnection);
            }

            return logoTypes;
        }

        /// <summary>
        /// Fetches one logo type by ID through the same procedure as getLogoTypes. It sends only
        /// LogoTypeID and, unless languageCode is "all", LanguageCode. It returns the first
        /// processed row without sorting.
        /// </summary>
        public LogoType getLogoType(int logoTypeID, string languageCode, bool translations)
        {
            LogoType logoType;

            DataSet ds = new DataSet();
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.CommandText = "[dbo].[GetLogoTypes]";

                myCommand.Parameters.Add(new SqlParameter("LogoTypeID", logoTypeID));
                if (languageCode != "all") myCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = myCommand;

                adapter.TableMappings.Add("Table", "LogoTypes");
                adapter.TableMappings.Add("Table1", "Translations");
                adapter.Fill(ds);
                List<LogoType> logoTypes = ProcessDataSet(ds, languageCode, translations);

                // An empty LogoTypes table yields an empty list, which maps to null rather than to
                // an exception.
                if (logoTypes.Count > 0)
                    logoType = logoTypes.First();
                else
                    logoType = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return logoType;
        }

        /// <summary>
        /// Paged variant: each optional argument is sent only when it has a value, so a null
        /// pageSize or pageIndex leaves that parameter off the call. When the first result set has
        /// a TotalItemsCount column, ProcessDataSet copies that value onto every item. Sorting by
        /// Name happens after the fetch, so it orders only the rows of the returned page.
        /// </summary>
        public List<LogoType> getLogoTypesWithPagination(string languageCode, bool translations, int? supplierID, int? pageSize, int? pageIndex, int? logoTypeID, bool includeDeleted = false, string name = null)
        {
            List<LogoType> logoTypes = new List<LogoType>();
            DataSet ds = new DataSet();
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.CommandText = "[dbo].[GetLogoTypesWithPagination]";
                if (languageCode != "all") myCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (supplierID.HasValue) myCommand.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                myCommand.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));
                if (pageSize.HasValue) myCommand.Parameters.Add(new SqlParameter("PageSize", pageSize));
                if (pageIndex.HasValue) myCommand.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                if (logoTypeID.HasValue) myCommand.Parameters.Add(new SqlParameter("LogoTypeID", logoTypeID));
                // Only a null name is left off; an empty string is still sent as a filter value.
                if (name != null) myCommand.Parameters.Add(new SqlParameter("Name", name));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = myCommand;

                adapter.TableMappings.Add("Table", "LogoTypes");
                adapter.TableMappings.Add("Table1", "Translations");
                adapter.Fill(ds);

                logoTypes = ProcessDataSet(ds, languageCode, translations).OrderBy(o => o.Name).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return logoTypes;
        }

        /// <summary>
        /// Looks up logo types by name through GetLogoTypesByName. Unlike the paged method, Name is
        /// always added here, whatever its value.
        /// </summary>
        public List<LogoType> getLogoTypesByName(string languageCode, bool translations, int? supplierID, string name, bool includeDeleted = false)
        {
            List<LogoType> logoTypes;
            List<LogoType> filteredLogoTypes = new List<LogoType>();
            DataSet ds = new DataSet();
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.CommandText = "[dbo].[GetLogoTypesByName]";
                if (languageCode != "all") myCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (supplierID.HasValue) myCommand.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                myCommand.Parameters.Add(new SqlParameter("IncludeDeleted", includeDeleted));
                myCommand.Parameters.Add(new SqlParameter("Name", name));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = myCommand;

                adapter.TableMappings.Add("Table", "LogoTypes");
                adapter.TableMappings.Add("Table1", "Translations");
                adapter.Fill(ds);

                logoTypes = ProcessDataSet(ds, languageCode, translations).OrderBy(o => o.Name).ToList();
                // Drops items whose Name is null or empty, which is what ProcessDataSet leaves
                // when no LogoTypeName translation exists in the chosen language. For example,
                // three returned rows where one lacks that translation give two items.
                filteredLogoTypes = logoTypes.Where(o => o.Name != "" && o.Name != null).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return filteredLogoTypes;
        }

        /// <summary>
        /// Converts the filled DataSet into LogoType objects, one per LogoTypes row, in row order.
        /// languageCode must not be null because ToLower is called on it. "all" in any letter case
        /// becomes "en" for picking texts. Name and Description come from the first Translations
        /// row whose ObjectID, LanguageCode and PropertyName ("LogoTypeName" or
        /// "LogoTypeDescription") match; when none matches, the property keeps its default.
        /// </summary>
        public List<LogoType> ProcessDataSet(DataSet ds, string languageCode, bool translations)
        {
            List<LogoType> logoTypes = new List<LogoType>();
            languageCode = (languageCode.ToLower() == "all" ? "en" : languageCode);

            LogoType logoType;
            foreach (DataRow dr in ds.Tables["LogoTypes"].Rows)
            {
                // SupplierID maps DBNull to null. TotalItemsCount is read only when the result set
                // has that column, and is 0 otherwise.
                logoType = new LogoType()
                {
                    LogoTypeID = (int)dr["LogoTypeID"],
                    SupplierID = (dr["SupplierID"] != DBNull.Value ? (int?)dr["SupplierID"] : null),
                    Code = dr["Code"].ToString(),
                    TotalItemsCount = (ds.Tables["LogoTypes"].Columns.Contains("TotalItemsCount") ? (int)dr["TotalItemsCount"] : 0)
                };

                // The full translation list for this ID, in every language returned, is attached
                // only on request. The name and description lookup below runs either way.
                if (translations)
                {                    
                    logoType.Translations = new Translations().ProcessDataRows(ds.Tables["Translations"].Select(string.Format("ObjectID = {0}", (int)dr["LogoTypeID"])));
                }

                // With no translation rows at all, both lookups are skipped and Name and
                // Description stay unset.
                if (ds.Tables["Translations"].Rows.Count > 0)
                {
                    // Any exception from either lookup is caught and ignored, so the logo type is
                    // still added with whatever was set before the failure.
                    try
                    {
                        // The filter is a DataTable expression built from the row's ID and the
                        // language code, e.g. for ID 7 in English: ObjectID = 7 AND LanguageCode =
                        // 'en' AND PropertyName = 'LogoTypeName'.
                        DataRow[] rows = ds.Tables["Translations"].Select(string.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'LogoTypeName'", (int)dr["LogoTypeID"], languageCode));
                        if (rows.Count() > 0) logoType.Name = rows[0]["PropertyValue"].ToString();

                        rows = ds.Tables["Translations"].Select(string.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'LogoTypeDescription'", (int)dr["LogoTypeID"], languageCode));
                        if (rows.Count() > 0) logoType.Description = rows[0]["PropertyValue"].ToString();
                    }
                    catch { }
                }

                logoTypes.Add(logoType);
            }

            return logoTypes;
        }

        /// <summary>
        /// Builds LogoType objects from rows that already carry LogoTypeName and
        /// LogoTypeDescription columns, so no translation lookup is done. isDefault is true only
        /// when that integer column equals 1. A DBNull name or description becomes an empty string
        /// through ToString, while a DBNull LogoTypeID or isDefault makes the direct cast throw.
        /// </summary>
        public List<LogoType> ProcessProductDataRows(IEnumerable<DataRow> rowsProductLogoTypes)
        {
            List<LogoType> logoTypes = new List<LogoType>();
            LogoType logoType;
            foreach (DataRow dr in rowsProductLogoTypes)
            {
                logoType = new LogoType()
                {
                    LogoTypeID = (int)dr["LogoTypeID"],
                    Name = dr["LogoTypeName"].ToString(),
                    Description = dr["LogoTypeDescription"].ToString(),
                    isDefault = (int)dr["isDefault"] == 1
                };

                logoTypes.Add(logoType);
            }

            return logoTypes;
        }

        /// <summary>
        /// Inserts a logo type and returns its new ID from the procedure's output parameter. It
        /// returns null when logoType is null, without opening a connection, or when the output
        /// comes back as DBNull.
        /// </summary>
        public int? createLogoType(LogoType logoType)
        {
            if (logoType == null) return null;

            int? LogoTypeID = null;

            SqlConnection myConnection = OpenConnection();

            try
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.CommandText = "[dbo].[CreateLogoType]";

                myCommand.Parameters.Add(new SqlParameter("SupplierID", logoType.SupplierID));
                myCommand.Parameters.Add(new SqlParameter("Code", Utils.EmptyString2DBNull(logoType.Code)));

                #region Translations

                // Without translations, TranslationsTableParameter is not added to the command at
                // all.
                if (logoType.Translations != null)
                {
                    // The columns are added in a fixed order; each row array below lists its
                    // values in that same order.
                    DataTable translations = new DataTable("Translations");

                    translations.Columns.Add("TranslationID");
                    translations.Columns.Add("LanguageID");
                    translations.Columns.Add("LanguageCode");
                    translations.Columns.Add("ObjectID");
                    translations.Columns.Add("ObjectType");
                    translations.Columns.Add("PropertyName");
                    translations.Columns.Add("PropertyValue");
                    translations.Columns.Add("ParentUID");
                    translations.Columns.Add("Action");

                    foreach (Translation translation in logoType.Translations)
                    {
                        // TranslationID and ObjectID are null because the new logo type has no ID
                        // yet. Every row is tagged with object type "LogoTypes" and action
                        // "insert".
                        translations.Rows.Add(new object[] {
                            null,
                            translation.LanguageID,
                            translation.LanguageCode,
                            null,
                            "LogoTypes",
                            translation.PropertyName,
                            Utils.EmptyString2DBNull(translation.PropertyValue),
                            null,
                            "insert"
                        });
                    }

                    // AddWithValue cannot tell from the DataTable alone how to send it, so
                    // SqlDbType is set to Structured to pass it as a table-valued parameter.
                    SqlParameter parameter = myCommand.Parameters.AddWithValue("TranslationsTableParameter", translations);
                    parameter.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                // The output value is only filled in once ExecuteNonQuery has completed.
                SqlParameter outputParameter = myCommand.Parameters.Add(new SqlParameter("LogoTypeID", SqlDbType.Int));
                outputParameter.Direction = ParameterDirection.Output;

                myCommand.ExecuteNonQuery();
                // A DBNull output becomes null instead of failing the int cast.
                LogoTypeID = (!Convert.IsDBNull(outputParameter.Value) ? (int?)outputParameter.Value : null);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return LogoTypeID;
        }

        /// <summary>
        /// Updates the code and translations of the logo type identified by logoTypeID, not by any
        /// ID inside logoType. It returns true only when the procedure's return value is 1. A null
        /// logoType returns false without touching the database.
        /// </summary>
        public bool updateLogoType(LogoType logoType, int logoTypeID)
        {
            if (logoType == null) return false;

            int result = 0;

            SqlConnection myConnection = OpenConnection();

            try
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.CommandText = "[dbo].[UpdateLogoType]";

                myCommand.Parameters.Add(new SqlParameter("LogoTypeID", logoTypeID));
                myCommand.Parameters.Add(new SqlParameter("Code", Utils.EmptyString2DBNull(logoType.Code)));

                #region Translations

                if (logoType.Translations != null)
                {
                    DataTable translations = new DataTable("Translations");

                    translations.Columns.Add("TranslationID");
                    translations.Columns.Add("LanguageID");
                    translations.Columns.Add("LanguageCode");
                    translations.Columns.Add("ObjectID");
                    translations.Columns.Add("ObjectType");
                    translations.Columns.Add("PropertyName");
                    translations.Columns.Add("PropertyValue");
                    translations.Columns.Add("ParentUID");
                    translations.Columns.Add("Action");

                    foreach (Translation translation in logoType.Translations)
                    {
                        // Unlike create, each row carries the existing TranslationID, logoTypeID
                        // as ObjectID, and the name of the translation's own Action value in lower
                        // case.
                        translations.Rows.Add(new object[] {
                            translation.TranslationID,
                            translation.LanguageID,
                            translation.LanguageCode,
                            logoTypeID,
                            "LogoTypes",
                            translation.PropertyName,
                            Utils.EmptyString2DBNull(translation.PropertyValue),
                            null,
                            translation.Action.ToString().ToLower()
                        });
                    }

                    SqlParameter parameter = myCommand.Parameters.AddWithValue("TranslationsTableParameter", translations);
                    parameter.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                //Create the return value parameter and set it as a return parameter
                SqlParameter returnValue = myCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                // A ReturnValue parameter captures the procedure's RETURN status rather than a
                // result set.
                returnValue.Direction = ParameterDirection.ReturnValue;

                myCommand.ExecuteNonQuery();
                result = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(myConnection);
            }

            // Any return value other than 1, including 0, makes the method report failure.
            return (result == 1);
        }

        /// <summary>
        /// Deletes by ID and reports success the same way as updateLogoType: true only when the
        /// procedure returns 1.
        /// </summary>
        public bool deleteLogoType(int logoTypeID)
        {
            int result = 0;

            SqlConnection myConnection = OpenConnection();

            try
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.CommandText = "[dbo].[DeleteLogoType]";

                myCommand.Parameters.Add(new SqlParameter("LogoTypeID", logoTypeID));

                //Create the return value parameter and set it as a return parameter
                SqlParameter returnValue = myCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;

                myCommand.ExecuteNonQuery();
                result = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return (result == 1);
        }
    }
}
