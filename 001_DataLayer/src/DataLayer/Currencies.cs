/*
 * Reads and updates currency data through stored procedures, each public method opening a
 * connection from the base class, running one command and closing the connection in a finally
 * block. getCurrencies and getCurrency call the same GetCurrencies procedure with different
 * parameters, and both map rows through FetchReader. getAllowedCustomerCurrencies reads a
 * customer's allowed and default currencies, and updateAllowedCustomerCurrencies writes them back
 * as one table-valued parameter with display positions. GetCurrenciesExtended fills a two-table
 * DataSet and attaches the second table's translations to the currencies in the first.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Models;

namespace DataLayer
{
    /// <summary>
    /// Class that provides methods for calling the PS_<customer_name> database to obtain data about currencies 
    /// </summary>
    public class Currencies : BaseClass
    {
        public Currencies() { }

        /// <summary>
        /// Retrieves all currencies. If we provide country code or customer ID, the result will be narrowed accordingly.
        /// </summary>
        /// <param name="CountryCode">ISO 3166-1 alpha-2 code of the country</param>
        /// <param name="languageCode">ISO 639-1 two letter language code</param>
        /// <param name="customerID">unique ID of the customer</param>
        /// <returns>list of currencies</returns>
        public List<Currency> getCurrencies(string CountryCode, string languageCode, int? customerID, bool isOrderbyname)
        {
            List<Currency> result = new List<Currency>();

            // The connection is opened before the try block, so the finally block closes only a
            // connection that was actually obtained.
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetCurrencies]";
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                // CountryCode and CustomerID are added only when given, so a null filter is not
                // passed at all and the result is narrowed only by the filters supplied.
                if (CountryCode != null)
                    cmd.Parameters.Add(new SqlParameter("CountryCode", CountryCode));
                if (customerID != null)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                cmd.Parameters.Add(new SqlParameter("IsFrontOrderbyname", isOrderbyname));

                // Each row is mapped by FetchReader, so a procedure that returns no rows yields an
                // empty list rather than null.
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    result.Add(FetchReader(reader));
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                // Any failure is rethrown after the finally block closes the connection, so
                // callers never receive a partial list.
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return result;
        }

        /// <summary>
        /// Retrieves currency details
        /// </summary>
        /// <param name="currencyID">unique ID of the currency</param>
        /// <param name="languageCode">ISO 639-1 two letter language code</param>
        /// <returns>Currency object</returns>
        public Currency getCurrency(int currencyID, string languageCode)
        {
            // Stays null when no currency matches the given ID.
            Currency result = null;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetCurrencies]";
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                // Uses the same procedure as getCurrencies, filtered by CurrencyID instead of
                // country or customer and without the sort flag.
                cmd.Parameters.Add(new SqlParameter("CurrencyID", currencyID));

                SqlDataReader reader = cmd.ExecuteReader();
                // Only the first row is mapped; any further rows are ignored.
                if (reader.Read())
                {
                    result = FetchReader(reader);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return result;
        }

        /// <summary>
        /// Helper method that maps data from the database onto a Currency object
        /// </summary>
        /// <param name="reader">SQLDataReader object</param>
        /// <returns>Currency object</returns>
        public Currency FetchReader(SqlDataReader reader)
        {
            // CurrencyID, Position and IsDefault are unboxed directly, so those columns must be
            // non-null. Name, Code and Symbol use ToString, so a database NULL becomes an empty
            // string. The two parent columns map DBNull to null.
            Currency result = new Currency()
            {
                CurrencyID = (int)reader["CurrencyID"],
                Name = reader["Name"].ToString(),
                Code = reader["Code"].ToString(),
                Symbol = reader["Symbol"].ToString(),
                Position = (int)reader["Position"],
                ParentCurrencyID = reader["ParentCurrencyID"] != DBNull.Value ? (int?)reader["ParentCurrencyID"] : null,
                ParentCurrencyCode = reader["ParentCurrencyCode"] != DBNull.Value ? reader["ParentCurrencyCode"].ToString() : null,
                IsDefault = (bool)reader["IsDefault"]
            };
            return result;
        }

        /// <summary>
        /// Retrieves a list of allowed, disallowed and default currencies on the Customer's Webshop
        /// </summary>
        /// <param name="customerID">unique Customer's ID</param>
        /// <returns>List of AllowedCustomerCurrency objects</returns>
        public List<AllowedCustomerCurrency> getAllowedCustomerCurrencies(int customerID)
        {
            var result = new List<AllowedCustomerCurrency>();

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetAllowedCustomerCurrencies]";
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // isAllowedOnWebshop is true only for a non-null value above zero, so 2 gives
                    // true and 0 or NULL give false. IsDefault is read as an int here and is true
                    // only when it equals exactly 1.
                    result.Add(new AllowedCustomerCurrency()
                    {
                        CurrencyID = (int)reader["CurrencyID"],
                        CurrencyName = reader["CurrencyName"].ToString(),
                        CurrencyCode = reader["CurrencyCode"].ToString(),
                        isAllowedOnWebshop = reader["isAllowedOnWebshop"] != DBNull.Value && reader["isAllowedOnWebshop"] != null && (int)reader["isAllowedOnWebshop"] > 0,
                        IsDefault = (int)reader["IsDefault"] == 1
                    });
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return result;
        }

        /// <summary>
        /// Updates a list of allowed, disallowed and default currencies for the given Customer
        /// </summary>
        /// <param name="allowedCustomerCurrencies">List of AllowedCustomerCurrency objects</param>
        /// <param name="customerID">Unique Customer's ID</param>
        /// <returns>True</returns>
        public bool updateAllowedCustomerCurrencies(List<AllowedCustomerCurrency> allowedCustomerCurrencies, int customerID)
        {
            // Every failure is rethrown, so the method either returns true or throws and never
            // returns false.
            bool result = false;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[UpdateAllowedCustomerCurrencies]";

                // Rows are added positionally, so each Rows.Add call below must list its values in
                // this column order.
                DataTable dtAllowedCustomerCurrencies = new DataTable("AllowedCustomerCurrencies");
                dtAllowedCustomerCurrencies.Columns.Add("CustomerID");
                dtAllowedCustomerCurrencies.Columns.Add("CurrencyID");
                dtAllowedCustomerCurrencies.Columns.Add("Position");
                dtAllowedCustomerCurrencies.Columns.Add("Action");

                // Running display position. It stays 0 when there is no default currency, so the
                // first allowed currency then gets position 1.
                int position = 0;

                //Najskor spracujem defaultnu menu
                AllowedCustomerCurrency defaultCurrency = allowedCustomerCurrencies.FirstOrDefault(currency => currency.IsDefault == true);
                // Only the first item flagged as default is used and is always written as an
                // update, even when it is not marked allowed. Any other items flagged default get
                // no row, because the loop below skips every default item.
                if (defaultCurrency != null)
                {
                    position = 1;
                    dtAllowedCustomerCurrencies.Rows.Add(customerID, defaultCurrency.CurrencyID, position, "update");
                }

                //Nastupne spracujem ostatne meny
                List<AllowedCustomerCurrency> currencies = allowedCustomerCurrencies.Where(currency => currency.IsDefault != true)
                    .OrderBy(x => x.CurrencyName).ToList();
                // Non-default currencies are ordered by name. Disallowed ones become delete rows
                // with a null position and use no position number, while allowed ones take
                // consecutive positions after the default. For example, default EUR with CZK
                // allowed, GBP disallowed and USD allowed gives EUR 1, CZK 2, GBP delete, USD 3.
                foreach (AllowedCustomerCurrency i in currencies)
                {
                    if (!i.isAllowedOnWebshop)
                    {
                        dtAllowedCustomerCurrencies.Rows.Add(customerID, i.CurrencyID, null, "delete");
                        continue;
                    }

                    position++;
                    dtAllowedCustomerCurrencies.Rows.Add(customerID, i.CurrencyID, position, "update");
                }

                SqlParameter parameter = cmd.Parameters.AddWithValue("CustomersCurrenciesTableParameter", dtAllowedCustomerCurrencies);
                // Structured marks the DataTable as a table-valued parameter, so all rows reach
                // the procedure in one call.
                parameter.SqlDbType = SqlDbType.Structured;

                cmd.ExecuteNonQuery();

                result = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return result;
        }

        /// <summary>
        /// Retrieves all currencies, each with its first translation if one exists 
        /// If we provide language code we will retrieve only specific translation 
        /// for all currencies
        /// </summary>
        /// <param name="languageCode">ISO 639-1 two letter language code</param>
        /// <returns>list of currency objects</returns>
        public List<CurrencyExt> GetCurrenciesExtended(String languageCode)
        {
            List<CurrencyExt> result = new List<CurrencyExt>();

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetAllCurrencies]";
                // The value "all" means no language filter: LanguageCode is then left out so that
                // every translation is returned.
                if (languageCode != "all")
                    cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));


                // The adapter runs the command on the connection that is already open, and the
                // finally block below closes it.
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                result = ProcessCurrenciesExtendedDataSet(da);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return result;
        }

        /// <summary>
        /// Process the data from the data set for the GetAllCurrencies SP
        /// </summary>
        /// <param name="da">currency data adapter object</param>
        /// <returns>list of processed currencies</returns>
        private List<CurrencyExt> ProcessCurrenciesExtendedDataSet(SqlDataAdapter da) {
            
            var ds = new DataSet();

            // Maps the adapter's default names for the result sets ("Table" for the first and
            // "Table1" for the second) to model names. The same dictionary is then used to look up
            // those tables after Fill, so the keys and values must stay in step.
            var tableMapping = new Dictionary<string, string>
            {
                { "", "CurrencyExt"},
                 { "1", "TranslationExportModel"}
            };
            foreach (var tm in tableMapping)
            {
                da.TableMappings.Add("Table" + tm.Key, tm.Value);
            }
            // The mappings must be added before Fill, because Fill names the tables at that point.
            da.Fill(ds);

            var utils = new DataTableUtils();
            // Each table is converted to a typed list, giving one list of currencies and one flat
            // list of translations for all currencies.
            List<CurrencyExt> currList = utils.ProcessDataTable<CurrencyExt>(ds.Tables[tableMapping[""]]);
            List<TranslationExportModel> translationsList = utils.ProcessDataTable<TranslationExportModel>(ds.Tables[tableMapping["1"]]);

             // Translations are matched to a currency by ObjectID equal to CurrencyID, scanning
             // the whole translation list once per currency. A translation whose ObjectID matches
             // no currency is dropped, and a currency with no match keeps its Translations empty.
             foreach (CurrencyExt item in currList)
            {
                foreach (TranslationExportModel translation in translationsList.Where(p => p.ObjectID == item.CurrencyID))
                {
                    item.Translations.Add(translation);
                }
                
            }

            return currList;

        }
    }
}
