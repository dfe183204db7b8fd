/*
 * Reads customer commission-rate sets and creates new ones through two stored procedures.
 * getEvraFenCommission fills a DataSet whose first result set holds header rows and whose second
 * holds rate rows. ProcessDataSet then builds one model per header and attaches the rate rows
 * whose EvraFenCommissionID matches it. ProcessOrdersDataRows does the same pairing from separate
 * row sequences. createEvraFenCommission sends the customer and its rates as a table-valued
 * parameter, and it reports success by whether the procedure hands back a new ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Models;
using System.Data;

namespace DataLayer

{
    public class EvraFenCommissions : BaseClass
    {

        public EvraFenCommissions() : base()

        { }

        #region Get Methods
        /// <summary>
        /// Customer ID and date are sent only when they have values, so the procedure's own
        /// defaults apply when they are null. History is always sent, as 1 or 0. The connection is
        /// closed in the finally block before any exception reaches the caller.
        /// </summary>
        public List<EvraFenCommission> getEvraFenCommission(int? customerID, DateTime? date, bool history)
        {
            List<EvraFenCommission> EvraFenCommissions = new List<EvraFenCommission>();
            DataSet Temp = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                var sqlCommand = connection.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "[dbo].[GetEvraFenCommissionRates]";

                if (customerID != null) sqlCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                sqlCommand.Parameters.Add(new SqlParameter("History", history ? 1 : 0));
                if (date != null) sqlCommand.Parameters.Add(new SqlParameter("Date", date));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = sqlCommand;
                // These mappings name the procedure's result sets, and ProcessDataSet looks the
                // tables up by these names. The procedure must therefore return the headers first
                // and the rates second.
                adapter.TableMappings.Add("Table", "EvraFenCommission");
                adapter.TableMappings.Add("Table1", "EvraFenCommissionRates");
                adapter.Fill(Temp);

                EvraFenCommissions = ProcessDataSet(Temp);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return EvraFenCommissions;
        }


        /// <summary>
        /// Both named tables must exist in ds. Every cast below also needs a non-null value,
        /// because unboxing a DBNull, for example in ValidTo, throws InvalidCastException.
        /// </summary>
        public List<EvraFenCommission> ProcessDataSet(DataSet ds)
        {
            List<EvraFenCommission> orders = new List<EvraFenCommission>();
            EvraFenCommission order;
            foreach (DataRow row in ds.Tables["EvraFenCommission"].Rows)
            {

                // For header ID 7 the filter string becomes "EvraFenCommissionID = 7", so only
                // that header's rate rows are attached. A header with no matching rates gets an
                // empty list.
                order = new EvraFenCommission()
                {
                    EvraFenCommissionID = (int)row["EvraFenCommissionID"],
                    CustomerID = (int)row["CustomerID"],
                    CustomerName = row["CustomerName"].ToString(),
                    ValidFrom = (DateTime)row["ValidFrom"],
                    ValidTo = (DateTime)row["ValidTo"],
                    EvraFenCommissionRates = ProcessEvraFenCommissionRatesDataRows(ds.Tables["EvraFenCommissionRates"].Select(string.Format("EvraFenCommissionID = {0}", (int)row["EvraFenCommissionID"])))
                };


                orders.Add(order);
            }

            return orders;

        }

        /// <summary>
        /// The casts need Percentage to be held as a double and ProductPricePosition as an int. The
        /// rates keep the order of the incoming rows.
        /// </summary>
        public List<EvraFenCommissionRate> ProcessEvraFenCommissionRatesDataRows(IEnumerable<DataRow> rowsEvraFenCommissionRates)
        {

            List<EvraFenCommissionRate> rates = new List<EvraFenCommissionRate>();
            EvraFenCommissionRate rate;
            foreach (DataRow row in rowsEvraFenCommissionRates)
            {
                rate = new EvraFenCommissionRate()
                {
                    Percentage = (double)row["Percentage"],
                    ProductPricePosition = (int)row["ProductPricePosition"]
                };

                rates.Add(rate);
            }

            return rates;
        }

        /// <summary>
        /// Pairs each header with its rates by calling Equals on the boxed ID values, so both ID
        /// columns must have the same type to match. CustomerName is not read here. When no rate
        /// rows are passed, EvraFenCommissionRates is left unassigned.
        /// </summary>
        public List<EvraFenCommission> ProcessOrdersDataRows(IEnumerable<DataRow> rowsEvraFenCommissions,
                                                IEnumerable<DataRow> rowsEvraFenCommissionRates = null)
        {

            List<EvraFenCommission> orders = new List<EvraFenCommission>();
            EvraFenCommission order;
            foreach (DataRow row in rowsEvraFenCommissions)
            {

                order = new EvraFenCommission()
                {
                    EvraFenCommissionID = (int)row["EvraFenCommissionID"],
                    CustomerID = (int)row["CustomerID"],
                    ValidFrom = (DateTime)row["ValidFrom"],
                    ValidTo = (DateTime)row["ValidTo"],
                };

                if (rowsEvraFenCommissionRates != null)
                {
                    order.EvraFenCommissionRates = ProcessEvraFenCommissionRatesDataRows(rowsEvraFenCommissionRates.Where(r => r["EvraFenCommissionID"].Equals(row["EvraFenCommissionID"])));
                }

                orders.Add(order);

            }
            return orders;


        }
        #endregion

        #region Create Methods
        /// <summary>
        /// Returns false without touching the database when the model is null. Otherwise it returns
        /// true only when the procedure fills the output ID.
        /// </summary>
        public bool createEvraFenCommission(EvraFenCommission evraFenCommission)
        {
            //If our commission model is null return false as it should not be
            if (evraFenCommission == null)
            { return false; }

            //Create a variable to store the returned evraFenCommissionID 
            int? evraFenCommissionID = null;
            
            
            SqlConnection connection = OpenConnection();
            try
            {
                var sqlCommand = connection.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "[dbo].[CreateEvraFenCommission]";
                sqlCommand.Parameters.Add(new SqlParameter("CustomerID", evraFenCommission.CustomerID));
       

                // A null rate list leaves the table-valued parameter out entirely. An empty list
                // sends an empty table.
                if (evraFenCommission.EvraFenCommissionRates != null)
                {
                    //Create Detail Table
                    DataTable ProcessingDetailTable = new DataTable("EvraFenCommissionRates");
                    // The columns are added without a type and are read by position. Their order
                    // must match the procedure's table type: Percentage first, then
                    // ProductPricePosition.
                    ProcessingDetailTable.Columns.Add("Percentage");
                    ProcessingDetailTable.Columns.Add("ProductPricePosition");
  
                    foreach (EvraFenCommissionRate lncr in evraFenCommission.EvraFenCommissionRates)
                    {
                        ProcessingDetailTable.Rows.Add(
                            lncr.Percentage,
                            lncr.ProductPricePosition
                            );

                    }

                    //Assign the list of commission rates using a table valued parameter of the proc
                    var tvp2 = sqlCommand.Parameters.AddWithValue("EvraFenCommissionRatesParameter", ProcessingDetailTable);
                    // Structured tells the client to send the DataTable as a table-valued
                    // parameter.
                    tvp2.SqlDbType = SqlDbType.Structured;
                }

                SqlParameter outputParameter;
                outputParameter = sqlCommand.Parameters.Add(new SqlParameter("EvraFenCommissionID", System.Data.SqlDbType.Int));
                outputParameter.Direction = ParameterDirection.Output;

                sqlCommand.ExecuteNonQuery();
                // If the procedure leaves the output ID as DBNull, it becomes null here, and the
                // method then returns false.
                evraFenCommissionID = outputParameter.Value != DBNull.Value ?
                (int?)outputParameter.Value : null;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return (evraFenCommissionID != null);

        }

        #endregion



    }
}
