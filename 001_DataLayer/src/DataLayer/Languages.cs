/*
 * Loads, creates and updates language records through stored procedures, and maps product data
 * rows to product-language entries. Every database method opens its own connection from the base
 * class and hands it to CloseConnection in a finally block, so that call runs whether the
 * procedure succeeds or throws. getLanguages and getLanguage both call GetLanguages and pass each
 * row to FetchLanguagesReader, so the column mapping is defined in one place.
 * ProcessProductDataRows needs no connection: it reads rows the caller has already fetched.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Models;
using System.Data.SqlClient;
using System.Configuration;

namespace DataLayer
{
    public class Languages : BaseClass
    {
        public Languages() : base() { }

        #region Language

        /// <summary>
        /// Returns every row GetLanguages yields, in the order the procedure returns them, and
        /// returns an empty list when no rows match. CustomerID is sent only when it has a value.
        /// Deleted is sent as 1 or 0, and IsFrontOrderbyname is sent as the boolean itself.
        /// </summary>
        public List<Language> getLanguages(bool deleted = false, Nullable<int> customerID = null, bool isOrderbyname = false)
        {
            List<Language> languages = new List<Language>();

            DataSet dataSet = new DataSet();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetLanguages]";
                if (customerID.HasValue)
                    command.Parameters.Add(new SqlParameter("CustomerID", customerID));
                command.Parameters.Add(new SqlParameter("Deleted", (deleted ? 1 : 0)));
                command.Parameters.Add(new SqlParameter("IsFrontOrderbyname", isOrderbyname));
                // The reader must be consumed and closed before the finally block hands the
                // connection to CloseConnection.
                SqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    languages.Add(FetchLanguagesReader(reader));
                }
                reader.Close();
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            return languages;
        }

        /// <summary>
        /// Reuses GetLanguages with a LanguageID filter instead of CustomerID and reads only the
        /// first row. It returns null when no row comes back, so callers must check the result.
        /// </summary>
        public Language getLanguage(int languageID, bool deleted)
        {
            Language language = null;


            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetLanguages]";
                command.Parameters.Add(new SqlParameter("LanguageID", languageID));
                command.Parameters.Add(new SqlParameter("Deleted", (deleted ? 1 : 0)));
                SqlDataReader reader = command.ExecuteReader();

                if (reader.Read())
                {
                    language = FetchLanguagesReader(reader);
                }
                reader.Close();
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            return language;
        }


        /// <summary>
        /// Maps the current reader row to a Language. The int and bool casts throw if LanguageID,
        /// isDeleted or IsDefault is NULL. ImageURL joins the FilesURL40 app setting, a slash and
        /// the image name. If that setting is missing, the null concatenates as nothing and the URL
        /// starts with the slash.
        /// </summary>
        public Language FetchLanguagesReader(SqlDataReader reader)
        {
            Language language = new Language
            {
                LanguageID = (int)reader["LanguageID"],
                Name = reader["Name"].ToString(),
                Code = reader["Code"].ToString(),
                ImageName = reader["ImageName"].ToString(),
                ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "/" + reader["ImageName"].ToString(),
                isDeleted = (bool)reader["isDeleted"],
                IsDefault = (bool)reader["IsDefault"]
            };
            return language;
        }

        /// <summary>
        /// Returns null without opening a connection when language is null. Otherwise it returns
        /// the ID that CreateLanguage writes to its LanguageID output parameter.
        /// </summary>
        public Nullable<int> createLanguage(Language language)
        {
            if (language == null) return null;

            int? newLanguageID = null;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "[dbo].[CreateLanguage]";

                command.Parameters.Add(new SqlParameter("Name", language.Name));
                command.Parameters.Add(new SqlParameter("Code", language.Code));
                command.Parameters.Add(new SqlParameter("ImageName", language.ImageName));
                command.Parameters.Add(new SqlParameter("isDeleted", language.isDeleted));

                // The output parameter is typed as Int with no value, so the procedure fills it.
                // Its Value can only be read after ExecuteNonQuery.
                SqlParameter outParam = command.Parameters.Add(new SqlParameter("LanguageID", SqlDbType.Int));
                outParam.Direction = System.Data.ParameterDirection.Output;
                command.ExecuteNonQuery();

                // A DBNull output becomes null instead of failing on the int cast.
                newLanguageID = Convert.IsDBNull(outParam.Value) ? (int?)null : (int)outParam.Value;

            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }

            return newLanguageID;
        }

        /// <summary>
        /// Does nothing when language is null. The row to update is chosen by the separate
        /// languageID argument, not by language.LanguageID, and IsDefault is not sent.
        /// </summary>
        public void updateLanguage(Language language, int languageID)
        {
            if (language == null) return;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "[dbo].[UpdateLanguage]";

                command.Parameters.Add(new SqlParameter("Name", language.Name));
                command.Parameters.Add(new SqlParameter("Code", language.Code));
                command.Parameters.Add(new SqlParameter("ImageName", language.ImageName));
                command.Parameters.Add(new SqlParameter("isDeleted", language.isDeleted));
                command.Parameters.Add(new SqlParameter("LanguageID", languageID));
                command.ExecuteNonQuery();


            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
        }

        /// <summary>
        /// Builds lightweight ID-and-name entries from rows the caller has already fetched. An
        /// empty sequence gives an empty list.
        /// </summary>
        public List<Product_Language> ProcessProductDataRows(IEnumerable<DataRow> rows)
        {
            List<Product_Language> productLanguages = new List<Product_Language>();

            foreach (DataRow dr in rows)
            {
                productLanguages.Add(new Product_Language
                {
                    LanguageID = (int)dr["LanguageID"],
                    Name = dr["Name"].ToString()
                });
            }
            return productLanguages;
        }

        #endregion


    }
}
