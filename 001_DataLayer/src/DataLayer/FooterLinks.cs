/*
 * Reads, updates, deletes and reorders footer links stored in SQL Server, with each link's URL and
 * description held as language-specific rows in a separate translations result. getFooterLinks
 * runs a paged query whose first result set holds the links and second holds their translations,
 * then hands the filled DataSet to ProcessDataSet, which builds one FooterLink per link row and
 * picks the URL and description for the requested language. updateFooterLink sends a link's
 * translations as a table-valued parameter, and the update, delete and reorder methods read the
 * procedure's return value to report the outcome. Each method opens and closes its own connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Models;

namespace DataLayer
{
    public class FooterLinks : BaseClass
    {
        /// <summary>
        /// Only supplied filters become parameters: a language code of exactly "all" (compared
        /// case-sensitively here) and null customer, link or child-customer values are left out, so
        /// the procedure receives no value for them. Page index and page size are always sent.
        /// </summary>
        public List<Models.FooterLink> getFooterLinks(int pageIndex, int pageSize, string languageCode, bool translations, int? customerID, int? footerLinkID, bool? includeChildCustomers)
        {
            var flist = new List<FooterLink>();
            DataSet ds = new DataSet();
            SqlConnection cn = OpenConnection();

            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetFooterLinks]";

                if (languageCode != "all")
                    cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (customerID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                if (footerLinkID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("FooterLinkID", footerLinkID));
                if (includeChildCustomers.HasValue)
                    cmd.Parameters.Add(new SqlParameter("IncludeChildCustomers", includeChildCustomers));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));

                SqlDataAdapter da = new SqlDataAdapter() { SelectCommand = cmd };
                // Maps the first result set ("Table") to FooterLinks and the second ("Table1") to
                // Translations; ProcessDataSet looks both tables up by these names.
                da.TableMappings.Add("Table", "FooterLinks");
                da.TableMappings.Add("Table1", "Translations");

                da.Fill(ds);

                flist = ProcessDataSet(ds, languageCode, translations);

            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                CloseConnection(cn);
            }
            return flist;
        }


        /// <summary>
        /// Builds one FooterLink per row of the FooterLinks table, in row order. A languageCode of
        /// "all" in any letter case is treated as "en" when picking the URL and description, and
        /// when translations is true every translation row of the link is attached as well.
        /// </summary>
        public List<Models.FooterLink> ProcessDataSet(DataSet ds, string languageCode, bool translations)
        {
            var flist = new List<FooterLink>();
            languageCode = languageCode.ToLower() == "all" ? "en" : languageCode;
            FooterLink finfo = null;

            foreach (DataRow row in ds.Tables["FooterLinks"].Rows)
            {
                // ID and TotalItemsCount are cast straight to int, so both columns must be
                // non-null integers; only customerID may be DBNull, which becomes a null
                // CustomerID.
                FooterLink fl = new FooterLink()
                {
                    FooterLinkID = (int)row["ID"],
                    CustomerID = (row["customerID"] == DBNull.Value) ? (int?)null : (int)row["customerID"],
                    CustomerName = row["CustomerName"].ToString(),
                    TotalItemsCount = (int)row["TotalItemsCount"],
                };
                finfo = fl;

                if (translations)
                {
                    // Selects every translation row whose ObjectID equals this link's ID (filter
                    // "ObjectID = 12" for link 12), in any language, and converts them through
                    // Translations.ProcessDataRows.
                    finfo.Translations = new Translations().ProcessDataRows(
                          ds.Tables["Translations"].Select(String.Format("ObjectID = {0}", (int)row["ID"]))
                      );
                }

                // URL and Description are set only when a Translations table with at least one row
                // exists; otherwise they keep their default values.
                if (ds.Tables["Translations"] != null && ds.Tables["Translations"].Rows.Count > 0)
                {

                    try
                    {
                        // Matches link ID, object type FooterLinks, the language code and property
                        // FooterLinkURL; for link 12 and code "de" the filter reads ObjectID = 12
                        // AND ObjectType='FooterLinks' AND LanguageCode = 'de' AND PropertyName =
                        // 'FooterLinkURL'. Only the first match is used, and any error from Select
                        // is swallowed, leaving URL unset.
                        DataRow[] rows = ds.Tables["Translations"].Select(String.Format("ObjectID = {0} AND ObjectType='FooterLinks' AND LanguageCode = '{1}' AND PropertyName = 'FooterLinkURL'", (int)row["ID"], languageCode));
                        if (rows.Count() > 0)
                            finfo.URL = rows[0]["PropertyValue"].ToString();
                    }
                    catch
                    {

                    }
                    try
                    {
                        // Same lookup for the FooterLinkDescription property; a failure here
                        // leaves any URL found above in place.
                        DataRow[] rows = ds.Tables["Translations"].Select(String.Format("ObjectID = {0} AND ObjectType='FooterLinks' AND LanguageCode = '{1}' AND PropertyName = 'FooterLinkDescription'", (int)row["ID"], languageCode));
                        if (rows.Count() > 0)
                            finfo.Description = rows[0]["PropertyValue"].ToString();
                    }
                    catch
                    {

                    }

                }
                flist.Add(finfo);
            }
            return flist;
        }

        /// <summary>
        /// Sends the link's id and customer id, plus its translations when present, and returns the
        /// procedure's RETURN value as an int; what that value means is decided by
        /// UpdateFooterLink.
        /// </summary>
        public int updateFooterLink(Models.FooterLink FooterLink)
        {
            int ret;
            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateFooterLink]";
                cmd.Parameters.Add(new SqlParameter("FooterLinkID", FooterLink.FooterLinkID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", FooterLink.CustomerID));

                if (FooterLink.Translations != null)
                {
                    // Rows are added positionally, so this column order must match the table type
                    // the procedure expects; columns added by name alone get the string type, so
                    // each value is stored as text.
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

                    foreach (Translation t in FooterLink.Translations)
                    {
                        // Every row takes ObjectID from the footer link and ObjectType
                        // "FooterLinks" rather than from the translation, sends null for
                        // ParentUID, and sends the lower-cased ToString text of Action.
                        translations.Rows.Add(new Object[] { t.TranslationID, t.LanguageID, t.LanguageCode, FooterLink.FooterLinkID, "FooterLinks",
                            t.PropertyName, Utils.EmptyString2DBNull(t.PropertyValue), null, t.Action.ToString().ToLower() });
                    }
                    SqlParameter tableParam = cmd.Parameters.AddWithValue("TranslationsTableParameter", translations);
                    // Structured marks the DataTable as a table-valued parameter; when
                    // Translations is null this parameter is left out entirely.
                    tableParam.SqlDbType = SqlDbType.Structured;
                }

                // A ReturnValue-direction parameter receives the procedure's RETURN status, which
                // is only available after ExecuteNonQuery completes, so it is read after the call.
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                ret = (int)returnVal.Value;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                CloseConnection(cn);
            }
            return ret;
        }

        public bool deleteFooterLink(int FooterLinkID)
        {

            int ret = 0;
            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteFooterLink]";
                cmd.Parameters.Add(new SqlParameter("FooterLinkID", FooterLinkID));
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                ret = (int)returnVal.Value;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                CloseConnection(cn);
            }
            // Returns true only for a positive RETURN value; zero or a negative value such as -1
            // is reported as false.
            return (ret > 0) ? true : false;
        }

        /// <summary>
        /// Asks ChangeFooterlinkPosition to move a customer's link from CurrentPosition to
        /// DesiredPosition and returns the procedure's RETURN value; AddWithValue infers each
        /// parameter's SQL type from the value passed.
        /// </summary>
        public int changePosition(Models.FooterLinkPostion flp)
        {
            int ret;
            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[ChangeFooterlinkPosition]";
                cmd.Parameters.AddWithValue("CurrentPosition", flp.CurrentPosition);
                cmd.Parameters.AddWithValue("CustomerID", flp.CustomerID);
                cmd.Parameters.AddWithValue("DesiredPosition", flp.DesiredPosition);
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                ret = (int)returnVal.Value;
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                CloseConnection(cn);
            }
            return ret;
        }
    }
}
