/*
 * Reads and writes customer fee records and their fee rates through SQL Server stored procedures
 * and one inline query. getCustomerFee fills a DataSet from a procedure that returns two result
 * sets and renames them so ProcessDataSet can find fees and rates by table name. ProcessDataSet
 * then attaches each fee's rate rows through ProcessCustomerFeeRatesDataRows.
 * ProcessOrdersDataRows builds the same objects from row collections a caller supplies.
 * createCustomerFee sends a fee with its rates as a table-valued parameter, and
 * CheckCustomerFeeExist tests whether a customer already has a fee. Each database method gets its
 * connection from OpenConnection and passes it to CloseConnection in a finally block.
 */
namespace DataLayer
{
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data;
    using System.Data.SqlClient;
    public class CustomerFees : BaseClass
    {
        /// <summary>
        /// Returns the fees of one customer, each with its rates, as read by GetCustomerFeeRates;
        /// an empty list comes back when the procedure returns no fee rows.
        /// </summary>
        public List<CustomerFee> getCustomerFee(int customerID, int? childCustomerID, DateTime? date, bool history)
        {
            List<CustomerFee> list = new List<CustomerFee>();
            System.Data.DataSet dataSet = new System.Data.DataSet();
            SqlConnection conn = base.OpenConnection();
            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetCustomerFeeRates]";

                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("CustomerID", customerID));

                // Optional filters are left out of the parameter list entirely rather than sent as
                // null, so the procedure receives no value for them.
                if (childCustomerID.HasValue)
                    command.Parameters.Add(new System.Data.SqlClient.SqlParameter("ChildCustomerID", childCustomerID));

                // The flag goes to the procedure as the integer 1 or 0 rather than as a bool.
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("History", (history ? 1 : 0)));
                if (date.HasValue)
                    command.Parameters.Add(new System.Data.SqlClient.SqlParameter("Date", date));

                System.Data.SqlClient.SqlDataAdapter adapter = new System.Data.SqlClient.SqlDataAdapter();
                adapter.SelectCommand = command;

                // The adapter would otherwise name the two result sets "Table" and "Table1";
                // ProcessDataSet looks them up as "CustomerFee" and "CustomerFeeRates", so the
                // first set must hold fees and the second their rates, or the lookup yields null
                // and the loop throws.
                adapter.TableMappings.Add("Table", "CustomerFee");
                adapter.TableMappings.Add("Table1", "CustomerFeeRates");

                adapter.Fill(dataSet);

                list = ProcessDataSet(dataSet);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                base.CloseConnection(conn);
            }
            return list;
        }
        /// <summary>
        /// Processes the data set.
        /// </summary>
        /// <param name="ds">The ds.</param>
        /// <returns></returns>
        public List<CustomerFee> ProcessDataSet(DataSet ds)
        {
            List<CustomerFee> list = new List<CustomerFee>();

            // Each fee row becomes one CustomerFee; the ID, customer and validity columns are
            // unboxed directly, so a DBNull in any of them throws InvalidCastException, while
            // ChildCustomerID alone maps DBNull to null.
            foreach (DataRow row in ds.Tables["CustomerFee"].Rows)
            {
                // Rates are matched through a DataTable filter expression: for CustomerFeeID 42
                // the filter is "CustomerFeeID = 42", so only rate rows carrying 42 are attached.
                // A fee with no matching rates gets an empty list, and rate rows whose ID matches
                // no fee are dropped.
                CustomerFee customerFee = new CustomerFee
                {
                    CustomerFeeID = (int)row["CustomerFeeID"],
                    CustomerID = (int)row["CustomerID"],
                    ChildCustomerID = row["ChildCustomerID"] == DBNull.Value ? null : (int?)row["ChildCustomerID"],
                    ValidFrom = (DateTime)row["ValidFrom"],
                    ValidTo = (DateTime)row["ValidTo"],
                    CustomerFeeRates = ProcessCustomerFeeRatesDataRows(ds.Tables["CustomerFeeRates"].Select(string.Format("CustomerFeeID = {0}", (int)row["CustomerFeeID"])))
                };
                list.Add(customerFee);
            }
            return list;
        }
        /// <summary>
        /// Processes the Fee Rate rows.
        /// </summary>
        /// <param name="rowsCustomerFeeRates">The rows CustomerFeeRates.</param>
        /// <returns></returns>
        public List<CustomerFeeRate> ProcessCustomerFeeRatesDataRows(IEnumerable<System.Data.DataRow> rowsCustomerFeeRates)
        {

            List<CustomerFeeRate> FeeRates = new List<CustomerFeeRate>();

            // Maps each rate row to a CustomerFeeRate. Percentage is unboxed as double, so the
            // column must arrive as a double (SQL float); a boxed decimal would throw
            // InvalidCastException. An empty input gives an empty list.
            foreach (DataRow row in rowsCustomerFeeRates)
            {
                CustomerFeeRate CustomerFeeRate = new CustomerFeeRate
                {
                    Percentage = (double)row["Percentage"],
                    ProductPricePosition = (int)row["ProductPricePosition"],
                };
                FeeRates.Add(CustomerFeeRate);
            }
            return FeeRates;
        }
        /// <summary>
        /// Processes the data rows.
        /// </summary>
        /// <param name="rowsCustomerFees">The rows Customer Fees.</param>
        /// <param name="rowsCustomerFeeRates">The rows Fee Rates.</param>
        /// <returns></returns>
        public List<CustomerFee> ProcessOrdersDataRows(IEnumerable<System.Data.DataRow> rowsCustomerFees, IEnumerable<System.Data.DataRow> rowsCustomerFeeRates = null)
        {

            // Builds fees from rows supplied by the caller instead of a DataSet. When no rate rows
            // are given, CustomerFeeRates is not assigned at all.
            List<CustomerFee> Fees = new List<CustomerFee>();

            foreach (DataRow row in rowsCustomerFees)
            {
                CustomerFee CustomerFee = new CustomerFee
                {
                    CustomerFeeID = (int)row["CustomerFeeID"],
                    CustomerID = (int)row["CustomerID"],
                    ChildCustomerID = row["ChildCustomerID"] == DBNull.Value ? null : (int?)row["ChildCustomerID"],
                    ValidFrom = (DateTime)row["ValidFrom"],
                    ValidTo = (DateTime)row["ValidTo"],
                };

                if (rowsCustomerFeeRates != null)
                {
                    // Rate rows are matched with object.Equals on the boxed column values, so both
                    // CustomerFeeID columns must hold the same type; a boxed int 5 and a boxed
                    // long 5 are not equal and would leave the fee with no rates.
                    CustomerFee.CustomerFeeRates = ProcessCustomerFeeRatesDataRows(rowsCustomerFeeRates.Where(r => r["CustomerFeeID"].Equals(row["CustomerFeeID"])));
                }
                Fees.Add(CustomerFee);
            }
            return Fees;
        }
        /// <summary>
        /// Creates the customer Fee.
        /// </summary>
        /// <param name="customerFee">The customerFee.</param>
        /// <returns></returns>
        public bool createCustomerFee(CustomerFee customerFee)
        {
            // A null fee returns false without opening a connection.
            if (customerFee == null)
                return false;

            int? newID = null;

            SqlConnection conn = base.OpenConnection();
            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[CreateCustomerFee]";

                command.Parameters.Add(new SqlParameter("CustomerID", customerFee.CustomerID));
                if (customerFee.ChildCustomerID.HasValue)
                    command.Parameters.Add(new SqlParameter("ChildCustomerID", customerFee.ChildCustomerID));

                // Rates travel as one structured parameter. When the list is null the parameter is
                // omitted; an empty list still sends a table with no rows.
                if (customerFee.CustomerFeeRates != null)
                {
                    // Columns are added without types and are matched to the server's table type
                    // by position, so this order (Percentage, then ProductPricePosition) must
                    // follow the table type's column order.
                    DataTable dataTableCustomerFeeRates = new DataTable("CustomerFeeRates");
                    dataTableCustomerFeeRates.Columns.Add("Percentage");
                    dataTableCustomerFeeRates.Columns.Add("ProductPricePosition");

                    foreach (CustomerFeeRate CustomerFeeRate in customerFee.CustomerFeeRates)
                    {
                        dataTableCustomerFeeRates.Rows.Add(CustomerFeeRate.Percentage
                                                    , CustomerFeeRate.ProductPricePosition);
                    }
                    SqlParameter tvpParam2 = command.Parameters.AddWithValue("CustomerFeeRatesParameter", dataTableCustomerFeeRates);
                    // Marking the parameter Structured makes SqlClient send the DataTable as a
                    // table-valued parameter.
                    tvpParam2.SqlDbType = System.Data.SqlDbType.Structured;
                }
                // The procedure reports the new fee's ID through this output parameter.
                SqlParameter @retVal = command.Parameters.Add(new SqlParameter("CustomerFeeID", System.Data.SqlDbType.Int));
                @retVal.Direction = ParameterDirection.Output;

                command.ExecuteNonQuery();

                newID = Convert.IsDBNull(@retVal.Value) ? null : (int?)@retVal.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                base.CloseConnection(conn);
            }
            // Success means only that the procedure set a non-null ID; the ID itself is not
            // returned to the caller.
            return (newID.HasValue);
        }

        /// <summary>
        /// Checks the customer Fee exist.
        /// </summary>
        /// <param name="customerID">The customer identifier.</param>
        /// <param name="childCustomerID">The child customer identifier.</param>
        /// <returns></returns>
        public bool CheckCustomerFeeExist(int? customerID, int? childCustomerID = null)
        {
            bool result = false;
            SqlConnection conn = base.OpenConnection();
            try
            {
                // The child filter is appended to the text only when a child ID is given, and its
                // parameter is added under the same condition below, so the two must stay in step.
                // Without a child ID, any fee row of the customer counts, whatever its child.
                string query = "SELECT CustomerFeeID FROM [CustomerFee] WHERE CustomerID = @customerID";
                if (childCustomerID.HasValue)
                    query += " AND ChildCustomerID  = @childCustomerID";
                using (SqlCommand command = new SqlCommand(query, conn))
                {
                    command.Parameters.AddWithValue("@customerID", customerID);
                    if (childCustomerID.HasValue)
                        command.Parameters.AddWithValue("@childCustomerID", childCustomerID);

                    SqlDataReader reader = command.ExecuteReader();
                    // Existence is decided by whether the reader has any row at all; the number of
                    // matching fees is not counted.
                    if (reader.HasRows)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                base.CloseConnection(conn);
            }
            return result;
        }
    }
}
