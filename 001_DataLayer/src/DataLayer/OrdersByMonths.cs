/*
 * Reads monthly order counts from the GetOrdersByMonths procedure and maps each row to an
 * OrdersByMonth with FetchReader, optionally filtered by supplier or customer.
 */
namespace DataLayer
{
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    public class OrdersByMonths : BaseClass
    {
        /// <summary>
        /// Gets the order by months.
        /// </summary>
        /// <param name="supplierID">The supplier unique identifier.</param>
        /// <param name="customerID">The customer unique identifier.</param>
        /// <param name="numberOfMonths">The number of months.</param>
        /// <returns></returns>
        public List<OrdersByMonth> getOrdersByMonthss(int numberOfMonths, int? supplierID, int? customerID)
        {
            List<OrdersByMonth> list = new List<OrdersByMonth>();

            SqlConnection conn = base.OpenConnection();

            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetOrdersByMonths]";

                // The month count is always sent. Supplier and customer filters are added only
                // when they have values, so the procedure receives no parameter for a missing
                // filter.
                command.Parameters.Add(new SqlParameter("NumberOfMonths", numberOfMonths));

                if (supplierID.HasValue)
                    command.Parameters.Add(new SqlParameter(parameterName: "SupplierID", value: supplierID));

                if (customerID.HasValue)
                    command.Parameters.Add(new SqlParameter(parameterName: "CustomerID", value: customerID));

                SqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    list.Add(FetchReader(reader));
                }
                reader.Close();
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
        /// OrdersYear and OrdersMonth are unboxed as int, so both must be non-null ints in every
        /// row. NumberOfOrders alone maps DBNull to null; the (int?) cast on null gives the
        /// conditional a single nullable type.
        /// </summary>
        public OrdersByMonth FetchReader(SqlDataReader reader)
        {
            OrdersByMonth item = new OrdersByMonth
            {
                Year = (int)reader["OrdersYear"],
                Month = (int)reader["OrdersMonth"],
                NumberOfOrders = reader["NumberOfOrders"] == DBNull.Value ? (int?)null : (int)reader["NumberOfOrders"]
            };
            return item;
        }
    }
}
