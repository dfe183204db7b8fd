/*
 * Loads and creates per-customer transportation handling cost prices through SQL Server stored
 * procedures. GetTransportationHandlingCostPrices fills a DataSet from the read procedure and
 * hands it to ProcessDataSet. ProcessDataSet turns each row into a model and, for webshop callers,
 * adds VAT and rounds the prices to two decimals. CreateTransportationHandlingCostPrice sends one
 * model to the create procedure and reads the procedure's return value. Each database method opens
 * its own connection and closes it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Models;

namespace DataLayer
{
    public class TransportationHandlingCostPrices : BaseClass
    {
        public TransportationHandlingCostPrices()
        {
        }

        /// <summary>
        /// A null optional filter is left out of the parameter list entirely, so the procedure's
        /// own default applies, while History is always sent as 1 or 0. The history and isWebshop
        /// flags are passed on to ProcessDataSet so it reads the matching columns.
        /// </summary>
        public List<TransportationHandlingCostPrice> GetTransportationHandlingCostPrices(int? customerID, int? currencyID, DateTime? date = null, bool history = false, bool isWebshop = false, int? productID = null)
        {
            List<TransportationHandlingCostPrice> thcps = new List<TransportationHandlingCostPrice>();
            DataSet ds = new DataSet();

            SqlConnection myConnection = OpenConnection();

            try
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.CommandText = "[dbo].[GetTransportationHandlingCostPrices]";
                if (customerID.HasValue)
                {
                    myCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                }
                if (currencyID.HasValue)
                {
                    myCommand.Parameters.Add(new SqlParameter("CurrencyID", currencyID));
                }
                if (date.HasValue)
                {
                    myCommand.Parameters.Add(new SqlParameter("Date", date));
                }
                myCommand.Parameters.Add(new SqlParameter("History", history ? 1 : 0));
                if (productID.HasValue)
                {
                    myCommand.Parameters.Add(new SqlParameter("ProductID", productID));
                }

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = myCommand;
                // Fill names the first result set "Table", and this mapping renames it to the key
                // that ProcessDataSet looks up; without the mapping, that lookup finds no table.
                da.TableMappings.Add("Table", "TransportationHandlingCostPrices");
                da.Fill(ds);

                thcps = ProcessDataSet(ds, history, isWebshop);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // close connection
                CloseConnection(myConnection);
            }

            return thcps;

        }
        
        /// <summary>
        /// The casts need exact column types: int and decimal, plus a float VATPercentage in
        /// webshop mode. A DBNull in any cast column throws InvalidCastException.
        /// </summary>
        public List<TransportationHandlingCostPrice> ProcessDataSet(DataSet ds, bool history, bool isWebshop)
        {
            int roundValueConstant = 100;
            List<TransportationHandlingCostPrice> thcps = new List<TransportationHandlingCostPrice>();

            foreach (DataRow dr in ds.Tables["TransportationHandlingCostPrices"].Rows)
            {
                TransportationHandlingCostPrice thcp = new TransportationHandlingCostPrice()
                {
                    CustomerID = (int)dr["CustomerID"],
                    CustomerName = dr["CustomerName"].ToString(),
                    PricePerOrderItem = (decimal)dr["PricePerOrderItem"],
                    MinimumPricePerSuborder = (decimal)dr["MinimumPricePerSuborder"],
                    CurrencyID = (int)dr["CurrencyID"],
                    CurrencyCode = dr["CurrencyCode"].ToString()
                };

                // When history is true, every row must carry non-null ValidFrom and ValidTo
                // values.
                if (history)
                {
                    thcp.ValidFrom = (DateTime)dr["ValidFrom"];
                    thcp.ValidTo = (DateTime)dr["ValidTo"];
                }

                // Example: a PricePerOrderItem of 10.00 with a VAT of 21 becomes 10 + 10 * 21 /
                // 100 = 12.10. A zero or negative VAT leaves the price unchanged, but rounding
                // still applies. Math.Round on a decimal rounds midpoints to even, so 2.345
                // becomes 2.34.
                if (isWebshop == true)
                {
                    double vat = (double)dr["VATPercentage"];
                    if (vat > 0)
                    {
                        // add VAT to prices
                        thcp.PricePerOrderItem = thcp.PricePerOrderItem + (thcp.PricePerOrderItem * (decimal)vat / (decimal)roundValueConstant);
                        thcp.MinimumPricePerSuborder = thcp.MinimumPricePerSuborder + (thcp.MinimumPricePerSuborder * (decimal)vat / (decimal)roundValueConstant);
                    }
                    // round values
                    thcp.PricePerOrderItem = Math.Round((decimal)thcp.PricePerOrderItem, 2);
                    thcp.MinimumPricePerSuborder = Math.Round((decimal)thcp.MinimumPricePerSuborder, 2);
                }
                thcps.Add(thcp);
            }

            return thcps;
        }
        /// <summary>
        /// Returns false for a null model, or when executing the procedure throws; in that case the
        /// finally block still closes the connection.
        /// </summary>
        public bool CreateTransportationHandlingCostPrice(TransportationHandlingCostPrice thcp)
        {
            if (thcp == null)
            {
                return false;
            }

            int rowsAffected = 0;

            SqlConnection myConnection = OpenConnection();

            try
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.CommandText = "[dbo].[CreateTransportationHandlingCostPrice]";
                myCommand.Parameters.Add(new SqlParameter("CustomerID", thcp.CustomerID));
                myCommand.Parameters.Add(new SqlParameter("PricePerOrderItem", thcp.PricePerOrderItem));
                myCommand.Parameters.Add(new SqlParameter("MinimumPricePerSuborder", thcp.MinimumPricePerSuborder));
                myCommand.Parameters.Add(new SqlParameter("CurrencyID", thcp.CurrencyID));
                // This parameter picks up the procedure's RETURN value once ExecuteNonQuery
                // completes.
                SqlParameter returnValue = myCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;

                try
                {
                    myCommand.ExecuteNonQuery();
                    // If the procedure returns no value, this cast throws, and the inner catch
                    // turns that into false.
                    rowsAffected = (int)returnValue.Value;
                }
                catch
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // close connection
                CloseConnection(myConnection);
            }

            // rowsAffected holds the procedure's return value, not a row count: zero yields true
            // and any other value yields false.
            return rowsAffected!=0 ? false : true;

        }

    }
}
