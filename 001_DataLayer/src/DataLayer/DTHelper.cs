/*
 * Reads one translated property value from a DataSet that already holds a "Translations" table,
 * filtering its rows in memory.
 */
using System;
using System.Linq;
using System.Data;

namespace DataLayer
{
    public class DTHelper
    {
        public static string DTTranslations(DataSet ds, int ObjectId, string LanguageCode, string PropertyName)
        {
            try
            {
                // The three values are formatted into a DataTable filter expression, with
                // LanguageCode and PropertyName compared as quoted text; any exception, such as a
                // missing table, falls to the empty catch and yields an empty string.
                DataRow[] drTranslations = ds.Tables["Translations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = '{2}'",
                                                                                            ObjectId,
                                                                                            LanguageCode,
                                                                                            PropertyName));
                // When several rows match, only the first one's PropertyValue is used.
                if (drTranslations.Count() > 0)
                {
                    return drTranslations[0]["PropertyValue"].ToString();
                }
            }
            catch {}
            return "";
        }
    }
}
