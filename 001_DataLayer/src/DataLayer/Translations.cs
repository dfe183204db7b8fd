/*
 * Turns stored translation records into Translation models, either from data rows the caller has
 * already loaded or by running the GetDefaultTranslations stored procedure for one object type. On
 * the stored-procedure path, a connection comes from the base class and each result row is mapped
 * by FetchDefaultTranslationsReader. The finally block hands the connection to CloseConnection
 * even when the query throws.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;

namespace DataLayer
{
    public class Translations : BaseClass
    {
        #region constructor

        public Translations()
        {

        }
        #endregion

        #region method to return a List of Items from data rows.
        /// <summary>
        /// Every row must have all seven columns. The int casts throw if a value is DBNull or not
        /// an int, while DBNull in a string column becomes an empty string through ToString. An
        /// empty sequence gives an empty list.
        /// </summary>
        public List<Translation> ProcessDataRows(IEnumerable<DataRow> rows)
        {
            List<Translation> translations = new List<Translation>();
            foreach (var element in rows)
            {
                translations.Add(new Translation()
                {
                    TranslationID = (int)element["TranslationID"],
                    LanguageID = (int)element["LanguageID"],
                    LanguageCode = element["LanguageCode"].ToString(),
                    ObjectID = (int)element["ObjectID"],
                    ObjectType = element["ObjectType"].ToString(),
                    PropertyName = element["PropertyName"].ToString(),
                    PropertyValue = element["PropertyValue"].ToString()
                });
            }

            return translations;
        }
        public List<Translation> GetDefaultTranslations(string objectType)
        {

            List<Translation> translations = new List<Translation>();
            // The connection is opened before the try, so if OpenConnection throws, the finally
            // block is not reached and nothing is closed.
            SqlConnection cn = OpenConnection();

            try
            {
                SqlCommand command = cn.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetDefaultTranslations]";
                command.Parameters.Add(new SqlParameter("ObjectType", objectType));
                SqlDataReader reader = command.ExecuteReader();
                // Each row the reader returns adds one model, so an empty result gives an empty
                // list.
                while (reader.Read())
                {
                    translations.Add(FetchDefaultTranslationsReader(reader));
                }

                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(cn);
            }
            return translations;
        }
        public Translation FetchDefaultTranslationsReader(SqlDataReader reader)
        {

            // These models get a null TranslationID and are marked Inserted. That sets them apart
            // from the models built by ProcessDataRows, which carry the ID stored in the row.
            Translation model = new Translation()
            {
                TranslationID = null,
                LanguageID = (int)reader["LanguageID"],
                LanguageCode = reader["LanguageCode"].ToString(),
                ObjectID = (int)reader["ObjectID"],
                ObjectType = reader["ObjectType"].ToString(),
                PropertyName = reader["PropertyName"].ToString(),
                PropertyValue = reader["PropertyValue"].ToString()
            };
            model.Action = ActionOptions.Inserted;

            return model;
        }
        #endregion
    }
}
