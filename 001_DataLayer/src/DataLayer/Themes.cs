/*
 * Turns theme rows into Theme models in two independent ways. ThemeFile maps rows supplied by a
 * caller into all six theme fields and needs no connection. Themes runs the GetThemes procedure
 * itself and fills only the ID and name of each theme, without using ThemeFile.
 */
using Models;
using System;
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
    public class ThemeFile
    {
        public ThemeFile()
        {
        }
        /// <summary>
        /// Maps each row to a Theme. ThemeID is cast to int?, so a DBNull there throws
        /// InvalidCastException, while the five text columns become null when they hold DBNull.
        /// </summary>
        public System.Collections.Generic.List<Models.Theme> ProcessThemeDataRows(System.Collections.Generic.IEnumerable<DataRow> rowsInquiryFiles)
        {
            System.Collections.Generic.List<Models.Theme> lstThemes = new System.Collections.Generic.List<Models.Theme>();
            Models.Theme theme;

            foreach (DataRow dr in rowsInquiryFiles)
            {
                theme = new Models.Theme
                {
                    ThemeId = (int?)dr["ThemeID"],
                    Name = (dr["Name"] != System.DBNull.Value) ? dr["Name"].ToString() : null,
                    Main = (dr["Main"] != System.DBNull.Value) ? dr["Main"].ToString() : null,
                    Lable = (dr["Lable"] != System.DBNull.Value) ? dr["Lable"].ToString() : null,
                    Alert = (dr["Alert"] != System.DBNull.Value) ? dr["Alert"].ToString() : null,
                    ButtonHover = (dr["ButtonHover"] != System.DBNull.Value) ? dr["ButtonHover"].ToString() : null
                };
                lstThemes.Add(theme);

            }
            return lstThemes;
        }
    }
    public class Themes : BaseClass
    {

        /// <summary>
        /// Reads the first result table of GetThemes and fills only ThemeId and Name. The direct
        /// string cast throws InvalidCastException if Name is DBNull. The connection is closed in
        /// the finally block, even when the query fails.
        /// </summary>
        public System.Collections.Generic.List<Models.Theme> getThemes()
        {
            System.Collections.Generic.List<Models.Theme> lstThemes = new System.Collections.Generic.List<Models.Theme>();

            DataSet ds = new DataSet();
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetThemes]";

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(ds);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    lstThemes.Add(new Models.Theme
                    {
                        ThemeId = (int?)dr["ThemeID"],
                        Name = (string)dr["Name"],
                    });
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(conn);
            }
            return lstThemes;
        }

    }
}
