/*
 * Reads a customer's currency exchange rate lists from the database into model objects, and stores
 * a new list with its rates. getCurrencyExchangeRates runs a stored procedure that returns two
 * result sets, renames them through table mappings, and hands the DataSet to ProcessDataSet.
 * ProcessDataSet nests each list's rate rows under it through ProcessExchangeRatesDataRows.
 * createExchangeRateList sends the rates as a table-valued parameter and reports success from the
 * ID the procedure hands back. Each database call opens its own connection from the base class and
 * closes it in a finally block.
 */
using Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq.Expressions;
using System.Runtime.Remoting.Contexts;

namespace DataLayer
{
    public partial class CurrencyExchangeRates : BaseClass
    {
        public CurrencyExchangeRates()
        {

        }

        /// <summary>
        /// Returns an empty list when the procedure yields no list rows; any exception is rethrown
        /// once the connection has been closed.
        /// </summary>
        public List<CurrencyExchangeRateList> getCurrencyExchangeRates(DateTime? date, bool history, int customerID)
        {
            List<CurrencyExchangeRateList> CurrencyExchangeRateListsToPass = new List<CurrencyExchangeRateList>();

            DataSet ds = new DataSet();
            SqlConnection connection = OpenConnection();
            try
            {
                // Prepare the Command
                SqlCommand sqlComm = connection.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[GetCurrencyExchangeRates]";

                // Parameters
                sqlComm.Parameters.Add(new SqlParameter("History", history ? 1 : 0));
                // Date is added only when it has a value, so a null date leaves the procedure to
                // use its own default; History travels as the integer 1 or 0.
                if (date != null) sqlComm.Parameters.Add(new SqlParameter("Date", date));
                sqlComm.Parameters.Add(new SqlParameter("CustomerID", customerID));

                // Read Data from SP
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlComm;
                // ProcessDataSet looks the tables up by these two names, so the procedure must
                // return the lists first and the rates second.
                da.TableMappings.Add("Table", "CurrencyExchangeRateLists");
                da.TableMappings.Add("Table1", "CurrencyExchangeRates");

                da.Fill(ds);

                CurrencyExchangeRateListsToPass = ProcessDataSet(ds);
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                CloseConnection(connection);
            }

            return CurrencyExchangeRateListsToPass;
        }
        /// <summary>
        /// Builds one CurrencyExchangeRateList per row of the lists table and attaches the rate
        /// rows with the same list ID. For example, list 7 gets the rows matched by the filter
        /// "CurrencyExchangeRateListID = 7". The direct casts need the ID, date and customer
        /// columns to be non-null.
        /// </summary>
        public List<CurrencyExchangeRateList> ProcessDataSet(DataSet ds)
        {
            List<CurrencyExchangeRateList> CurrencyExchangeRateListsToPass = new List<CurrencyExchangeRateList>();

            CurrencyExchangeRateList CurrencyExchangeRateListToAdd;
            foreach (DataRow r in ds.Tables["CurrencyExchangeRateLists"].Rows)
            {
                CurrencyExchangeRateListToAdd = new CurrencyExchangeRateList
                {
                    CurrencyExchangeRateListID = (int)r["CurrencyExchangeRateListID"],

                    ValidFrom = (DateTime)r["ValidFrom"],

                    ValidTo = (DateTime)r["ValidTo"],
                    CustomerID = (int)r["CustomerID"],

                    CurrencyExchangeRates = ProcessExchangeRatesDataRows(ds.Tables["CurrencyExchangeRates"].Select(string.Format("CurrencyExchangeRateListID = {0}", (int)r["CurrencyExchangeRateListID"])))
                };

                CurrencyExchangeRateListsToPass.Add(CurrencyExchangeRateListToAdd);

            }
            return CurrencyExchangeRateListsToPass;
        }
        /// <summary>
        /// Maps each rate row to a CurrencyExchangeRate; an empty row set gives an empty list.
        /// </summary>
        public List<CurrencyExchangeRate> ProcessExchangeRatesDataRows(IEnumerable<DataRow> rowsCurrencyExchangeRates)
        {
            List<CurrencyExchangeRate> returnList = new List<CurrencyExchangeRate>();

            CurrencyExchangeRate objCElements;
            foreach (DataRow r in rowsCurrencyExchangeRates)
            {
                objCElements = new CurrencyExchangeRate
                {
                    CurrencyExchangeRateID = (int)r["CurrencyExchangeRateID"],

                    CurrencyID = (int)r["CurrencyID"],

                    ExchangeRate = (decimal)r["ExchangeRate"],
                };

                // CurrencyCode is optional. When the result set has no such column, the indexer
                // throws and the catch leaves the property unset; a DBNull value becomes an empty
                // string.
                try
                {
                    objCElements.CurrencyCode = r["CurrencyCode"].ToString();
                }
                catch { }
                returnList.Add(objCElements);

            }
            return returnList;

        }

        /// <summary>
        /// Returns false at once for a null list without touching the database. Otherwise it
        /// returns true only when the procedure writes back a non-null list ID.
        /// </summary>
        public bool createExchangeRateList(CurrencyExchangeRateList exchangeRateList)
        {
            if (exchangeRateList == null)
            {
                return false;
            }
            int? currencyExchangeRateId = null;

            SqlConnection connection = OpenConnection();
            try
            {
                // Prepare the Command
                SqlCommand sqlComm = connection.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[CreateCurrencyExchangeRateList]";

                // Parameters
                sqlComm.Parameters.Add(new SqlParameter("CustomerID", exchangeRateList.CustomerID));
                // With no rates, the table-valued parameter is left out entirely, so the procedure
                // gets only the customer and output parameters.
                if (exchangeRateList.CurrencyExchangeRates != null)
                {
                    DataTable dataTable = new DataTable("CurrencyExchangeRates");
                    // Columns added by name alone are string-typed; the column order, CurrencyID
                    // then ExchangeRate, must match the order the procedure's table type expects.
                    dataTable.Columns.Add("CurrencyID");
                    dataTable.Columns.Add("ExchangeRate");

                    foreach (CurrencyExchangeRate currencyExchangeRate in exchangeRateList.CurrencyExchangeRates)
                    {
                        dataTable.Rows.Add(currencyExchangeRate.CurrencyID, currencyExchangeRate.ExchangeRate);
                    }

                    SqlParameter parameter = sqlComm.Parameters.AddWithValue("CurrencyExchangeRatesTableParameter", dataTable);
                    parameter.SqlDbType = SqlDbType.Structured;
                }

                // The procedure writes the new list's ID here, and it is read only after
                // ExecuteNonQuery returns.
                SqlParameter parameterReturn = sqlComm.Parameters.Add(new SqlParameter("CurrencyExchangeRateListID", SqlDbType.Int));
                parameterReturn.Direction = ParameterDirection.Output;

                // Execute the Command
                sqlComm.ExecuteNonQuery();

                // Get CurrencyExchangeRateListID out
                currencyExchangeRateId = Convert.IsDBNull(parameterReturn.Value) ? (int?)null : (int)parameterReturn.Value;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                CloseConnection(connection);
            }

            return currencyExchangeRateId.HasValue;
        }
    }
}
