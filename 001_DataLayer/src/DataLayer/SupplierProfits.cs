/*
 * Reads supplier profit-rate sets and creates new ones through two stored procedures.
 * getSupplierProfit fills a DataSet whose first result set holds header rows and whose second
 * holds rate rows. ProcessDataSet builds one model per header and attaches the rate rows whose
 * SupplierProfitID matches it. ProcessOrdersDataRows does the same pairing from separate row
 * sequences. createSupplierProfit sends the supplier, the customer and the rates as a table-valued
 * parameter, and it reports success by whether a new ID comes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Models;
using System.Data;

namespace DataLayer

{
    public class SupplierProfits : BaseClass
    {

        public SupplierProfits() : base()

        { }

        #region Get Methods
        /// <summary>
        /// The supplier ID is always sent, and so is history, as 1 or 0. Customer ID and date are
        /// sent only when they have values, so the procedure's defaults apply when they are null.
        /// The connection is closed in the finally block before any exception reaches the caller.
        /// </summary>
        public List<SupplierProfit> getSupplierProfit(int supplierID, int? customerID, DateTime? date, bool history)
        {
            List<SupplierProfit> SupplierProfits = new List<SupplierProfit>();
            DataSet Temp = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                var sqlCommand = connection.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "[dbo].[GetSupplierProfitRates]";

                sqlCommand.Parameters.Add(new SqlParameter("SupplierID", supplierID));

                if (customerID != null) sqlCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                sqlCommand.Parameters.Add(new SqlParameter("History", history ? 1 : 0));
                if (date != null) sqlCommand.Parameters.Add(new SqlParameter("Date", date));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = sqlCommand;
                // ProcessDataSet looks the tables up by these mapped names, so the procedure must
                // return the headers first and the rates second.
                adapter.TableMappings.Add("Table", "SupplierProfit");
                adapter.TableMappings.Add("Table1", "SupplierProfitRates");
                adapter.Fill(Temp);

                SupplierProfits = ProcessDataSet(Temp);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return SupplierProfits;
        }


        /// <summary>
        /// Both named tables must exist in ds. Every cast needs a non-null value, because unboxing
        /// a DBNull, for example in CustomerID, throws InvalidCastException.
        /// </summary>
        public List<SupplierProfit> ProcessDataSet(DataSet ds)
        {
            List<SupplierProfit> orders = new List<SupplierProfit>();
            SupplierProfit order;
            foreach (DataRow row in ds.Tables["SupplierProfit"].Rows)
            {

                // For header ID 12 the filter string becomes "SupplierProfitID = 12", so only that
                // header's rate rows are attached. A header with no matching rates gets an empty
                // list.
                order = new SupplierProfit()
                {
                    SupplierProfitID = (int)row["SupplierProfitID"],
                    SupplierID = (int)row["SupplierID"],
                    SupplierName = row["SupplierName"].ToString(),
                    CustomerID = (int)row["CustomerID"],
                    CustomerName = row["CustomerName"].ToString(),
                    ValidFrom = (DateTime)row["ValidFrom"],
                    ValidTo = (DateTime)row["ValidTo"],
                    SupplierProfitRates = ProcessSupplierProfitRatesDataRows(ds.Tables["SupplierProfitRates"].Select(string.Format("SupplierProfitID = {0}", (int)row["SupplierProfitID"])))
                };


                orders.Add(order);
            }

            return orders;

        }

        /// <summary>
        /// The casts need Percentage to be held as a double and ProductPricePosition as an int. The
        /// rates keep the order of the incoming rows.
        /// </summary>
        public List<SupplierProfitRate> ProcessSupplierProfitRatesDataRows(IEnumerable<DataRow> rowsSupplierProfitRates)
        {

            List<SupplierProfitRate> rates = new List<SupplierProfitRate>();
            SupplierProfitRate rate;
            foreach (DataRow row in rowsSupplierProfitRates)
            {
                rate = new SupplierProfitRate()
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
        /// columns must have the same type to match. SupplierID and both names are not read here.
        /// When no rate rows are passed, SupplierProfitRates is left unassigned.
        /// </summary>
        public List<SupplierProfit> ProcessOrdersDataRows(IEnumerable<DataRow> rowsSupplierProfits,
                                                IEnumerable<DataRow> rowsSupplierProfitRates = null)
        {

            List<SupplierProfit> orders = new List<SupplierProfit>();
            SupplierProfit order;
            foreach (DataRow row in rowsSupplierProfits)
            {

                order = new SupplierProfit()
                {
                    SupplierProfitID = (int)row["SupplierProfitID"],
                    CustomerID = (int)row["CustomerID"],
                    ValidFrom = (DateTime)row["ValidFrom"],
                    ValidTo = (DateTime)row["ValidTo"],
                };

                if (rowsSupplierProfitRates != null)
                {
                    order.SupplierProfitRates = ProcessSupplierProfitRatesDataRows(rowsSupplierProfitRates.Where(r => r["SupplierProfitID"].Equals(row["SupplierProfitID"])));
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
        public bool createSupplierProfit(SupplierProfit supplierProfit)
        {
            //If our supplier profit model is null return false as it should not be
            if (supplierProfit == null)
            { return false; }

            //Create a variable to store the returned supplierProfitID 
            int? supplierProfitID = null;


            SqlConnection connection = OpenConnection();
            try
            {
                var sqlCommand = connection.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "[dbo].[CreateSupplierProfit]";
                sqlCommand.Parameters.Add(new SqlParameter("SupplierID", supplierProfit.SupplierID));
                sqlCommand.Parameters.Add(new SqlParameter("CustomerID", supplierProfit.CustomerID));


                // A null rate list leaves the table-valued parameter out. An empty list sends an
                // empty table.
                if (supplierProfit.SupplierProfitRates != null)
                {
                    //Create Detail Table
                    DataTable ProcessingDetailTable = new DataTable("SupplierProfitRates");
                    // The columns are added without a type and are read by position. Their order
                    // must match the procedure's table type: Percentage first, then
                    // ProductPricePosition.
                    ProcessingDetailTable.Columns.Add("Percentage");
                    ProcessingDetailTable.Columns.Add("ProductPricePosition");

                    foreach (SupplierProfitRate spr in supplierProfit.SupplierProfitRates)
                    {
                        ProcessingDetailTable.Rows.Add(
                            spr.Percentage,
                            spr.ProductPricePosition
                            );

                    }

                    //Assign the list of profit rates using a table valued parameter of the proc
                    var tvp2 = sqlCommand.Parameters.AddWithValue("SupplierProfitRatesParameter", ProcessingDetailTable);
                    // Structured tells the client to send the DataTable as a table-valued
                    // parameter.
                    tvp2.SqlDbType = SqlDbType.Structured;
                }

                SqlParameter outputParameter;
                outputParameter = sqlCommand.Parameters.Add(new SqlParameter("SupplierProfitID", System.Data.SqlDbType.Int));
                outputParameter.Direction = ParameterDirection.Output;

                sqlCommand.ExecuteNonQuery();
                // If the procedure leaves the output ID as DBNull, it becomes null here, and the
                // method then returns false.
                supplierProfitID = outputParameter.Value != DBNull.Value ?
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

            return (supplierProfitID != null);

        }

        #endregion



    }
}
