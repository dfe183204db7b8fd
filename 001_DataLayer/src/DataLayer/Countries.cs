/*
 * Reads country reference data through stored procedures and turns the rows into model objects.
 * Each public method opens a connection from the base class, builds a stored-procedure command,
 * fills a DataSet or DataTable through a SqlDataAdapter, and passes the connection to
 * CloseConnection in a finally block, which runs on both success and failure. getCountries hands
 * its rows to ProcessCountiresList. GetCountriesExtended hands its adapter to
 * ProcessCountriesExtendedDataSet, which joins countries to their translations in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Models;
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
    public class Countries : BaseClass
    {
        public Countries()
            : base()
        {

        }

        public List<Country> getCountries(string languageCode, Boolean transportationOriginCountries, Boolean IsUserCountries, int CustomerID)
        {
            List<Country> countryList = new List<Country>();
            
            DataSet ds = new DataSet();
            SqlDataAdapter da = new SqlDataAdapter();
            SqlConnection con = OpenConnection();
            try
            {
                SqlCommand cmd = con.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetCountries]";
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                cmd.Parameters.Add(new SqlParameter("TransportationOriginCountries", transportationOriginCountries));
                cmd.Parameters.Add(new SqlParameter("IsUserCountries", IsUserCountries));
                cmd.Parameters.Add(new SqlParameter("CustomerID", CustomerID));
                da.SelectCommand = cmd;
                // The mapping renames the first result set from the adapter's default name "Table"
                // to "Countries", which is the name ProcessCountiresList looks up. Without this
                // mapping, that lookup finds no table.
                da.TableMappings.Add("Table", "Countries");
                da.Fill(ds);
                countryList = ProcessCountiresList(ds, transportationOriginCountries);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(con);
            }

            return countryList;
        }

        /// <summary>
        /// Builds one Country per row, in row order. The DataSet must contain a "Countries" table.
        /// Every row needs a non-null isVATNumberMandatory, because that value is cast straight to
        /// Boolean.
        /// </summary>
        public List<Country> ProcessCountiresList(DataSet ds, Boolean transportationOriginCountries)
        {
            List<Country> countryList = new List<Country>();

            try
            {
                Country country;

                foreach (DataRow dr in ds.Tables["Countries"].Rows)
                {
                    // When transportationOriginCountries is true, an Alpha2Code of x1 or x2, in
                    // any letter case, replaces CountryName with a fixed display name. When it is
                    // false, or for any other code, CountryName is used. Alpha2Code always keeps
                    // its stored value.
                    country =
                            new Country()
                            {
                                Name =  transportationOriginCountries && dr["Alpha2Code"].ToString().ToLower() == "x1" ? "China to DK transport incl." :
                                        transportationOriginCountries && dr["Alpha2Code"].ToString().ToLower() == "x2" ? "Switzerland to DK transport incl." :
                                        dr["CountryName"].ToString(),
                                Alpha2Code = dr["Alpha2Code"].ToString(),
                                Alpha3Code = dr["Alpha3Code"].ToString(),
                                isVATNumberMandatory = (Boolean)dr["isVATNumberMandatory"]

                            };
                    countryList.Add(country);
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            return countryList;
        }

        public List<CountryExt> GetCountriesExtended(string languageCode)
        {
            List<CountryExt> listReturned = new List<CountryExt>();

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetCountriesExport]";
                // The value "all" leaves LanguageCode out of the call entirely, and any other
                // value is passed as that parameter.
                if (languageCode != "all") cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = cmd;

                listReturned = ProcessCountriesExtendedDataSet(sqlDA);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return listReturned;
        }

        /// <summary>
        /// Expects two result sets: countries first, then translations. The dictionary keys are
        /// suffixes to the adapter's default names, so "" maps Table to CountryExt and "1" maps
        /// Table1 to TranslationExportModel. The same dictionary is then used to find each table
        /// after Fill, so the names are defined in one place.
        /// </summary>
        private List<CountryExt> ProcessCountriesExtendedDataSet(SqlDataAdapter da)
        {
            DataSet ds = new DataSet();
            var tableMappings = new Dictionary<string, string>
            {
                { "", "CountryExt" },                
                { "1", "TranslationExportModel" }
            };

            foreach (var item in tableMappings)
            {
                da.TableMappings.Add("Table" + item.Key, item.Value);
            }

            da.Fill(ds);

            // Tranform list from DataTable
            DataTableUtils utils = new DataTableUtils();
            var countries = utils.ProcessDataTable<CountryExt>(ds.Tables[tableMappings[""]]);
            var countryTranslations = utils.ProcessDataTable<TranslationExportModel>(ds.Tables[tableMappings["1"]]);            

            // Matches each translation to a country where ObjectID equals CountryID. For example,
            // a country with CountryID 7 gets every translation whose ObjectID is 7, in table
            // order. A translation that matches no country is dropped. The inner Where rescans the
            // whole translation list for each country.
            foreach (var item in countries)
            {
                foreach (var countryTranslation in countryTranslations.Where(p => p.ObjectID == item.CountryID))
                {
                    item.Translations.Add(countryTranslation);
                }
            }

            return countries;
        }

        /// <summary>
        /// If the procedure returns no rows, the result is a new PostalRegexandPostalFormat with
        /// its properties left unset. If it returns several rows, only the first is read.
        /// </summary>
        public PostalRegexandPostalFormat GetPostalRegex(string CountryCode)
        {
            string postalRegex = string.Empty;
            DataTable dt = new DataTable();
            PostalRegexandPostalFormat postalRegexandPostalFormat = new PostalRegexandPostalFormat();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetPostalCodeRegex]";
                cmd.Parameters.Add(new SqlParameter("CountryCode", CountryCode));
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dt);

                if (dt.Rows.Count != 0)
                {
                    // DBNull.ToString() returns an empty string, so a NULL column becomes ""
                    // rather than null.
                    postalRegexandPostalFormat.PostalRegex = dt.Rows[0]["PostalRegex"].ToString();
                    postalRegexandPostalFormat.PostalCodeFormat = dt.Rows[0]["PostalCodeFormat"].ToString();
                    postalRegexandPostalFormat.VaildPostalcode = dt.Rows[0]["VaildPostalcode"].ToString();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return postalRegexandPostalFormat;
        }




    }
}
