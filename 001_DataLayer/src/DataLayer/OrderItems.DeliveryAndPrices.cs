/*
 * Converts order and production-line data between ADO.NET rows and the model types in Models. One
 * method maps a DataTable supplied by the caller into a typed list and does no database work.
 * Another sends a list of order item IDs to a stored procedure as a table-valued parameter and
 * reads back prices. A third calls a stored procedure to set an item's transportation cost and
 * reports success from its return value. Both database methods get a connection from
 * OpenConnection and release it with CloseConnection in a finally block, so it is closed even when
 * a call throws.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
    public partial class OrderItems : BaseClass
    {
        /// <summary>
        /// Builds one list entry per row of dt, and an empty table gives a result with an empty
        /// list. The int and DateTime columns use direct casts, so a DBNull in any of them throws
        /// InvalidCastException, which reaches the caller.
        /// </summary>
        public GetDeliveryDateUpdatedProductionLine FetchUpdatedDeliveryDateProductionLines(DataTable dt)
        {
            GetDeliveryDateUpdatedProductionLine orderListNew = new GetDeliveryDateUpdatedProductionLine();
            List<GetDeliveryDateUpdatedProductionLine.UpdatedProductionLinesList> ilist = new List<GetDeliveryDateUpdatedProductionLine.UpdatedProductionLinesList>();
            try
            {

                foreach (DataRow row in dt.Rows)
                {
                    GetDeliveryDateUpdatedProductionLine.UpdatedProductionLinesList newItem = new GetDeliveryDateUpdatedProductionLine.UpdatedProductionLinesList
                    {
                        Orderid = (int)row["Orderid"],
                        OrderIdManual = row["OrderIdManual"].ToString(),
                        UserName = row["UserName"].ToString(),
                        UserEmail = row["UserEmail"].ToString(),
                        PaymentTypeID = (int)row["PaymentTypeID"],
                        LanguageCode = row["LanguageCode"].ToString(),
                        DomainName = row["DomainName"].ToString(),
                        CustomerEmail = row["CustomerEmail"].ToString(),
                        CustomerContactNumber = row["CustomerContactNumber"].ToString(),
                        CustomerImageName = row["CustomerImageName"].ToString(),
                        ProductID = (int)row["ProductID"],
                        ProductIdManual = row["ProductIdManual"].ToString(),
                        SupplierID = (int)row["SupplierID"],
                        DeliveryDate = (DateTime)row["DeliveryDate"],
                        CustomerTheme = row["CustomerTheme"].ToString(),
                        ProductName = row["ProductName"].ToString(),
                        ProductImageName = row["ProductImageName"].ToString(),
                        ProductDescription = row["ProductDescription"].ToString(),
                        CustomerID = (int)row["CustomerID"],
                        CustomerWebsite = row["CustomerWebsite"].ToString(),
                        CustomerSalesEmail = row["CustomerSalesEmail"].ToString(),
                        CustomerSupportEmail = row["CustomerSupportEmail"].ToString(),
                    };
                    // A non-empty message is wrapped in brackets, for example "Call ahead" becomes
                    // "[Call ahead]". A DBNull value converts to an empty string, so it yields
                    // null.
                    newItem.DeliveryNotificationMessage = (row["DeliveryNotificationMessage"] != null && row["DeliveryNotificationMessage"].ToString().Length > 0) ? "[" + row["DeliveryNotificationMessage"].ToString() + "]" : null;
                    // Unlike the other columns, this one keeps DBNull as a null value instead of
                    // failing or turning into an empty string.
                    newItem.DonotAllowJoinOrders = (row["DonotAllowJoinOrders"] != DBNull.Value) ? (bool?)row["DonotAllowJoinOrders"] : null;
                    // The column's text must read "True" or "False" in any letter case. A DBNull
                    // value gives an empty string, and Boolean.Parse then throws FormatException.
                    newItem.ChangeDeliveryDateText = Boolean.Parse(row["ChangeDeliveryDateText"].ToString());
                    newItem.EmailForInvoices = row["EmailForInvoices"].ToString();
                    newItem.ProductionLineCreationDate = (DateTime)row["ProductionLineCreationDate"];
                    newItem.InvoiceRecipientEmail = row["InvoiceRecipientEmail"].ToString();
                    newItem.DeliveryEmail = row["DeliveryEmail"].ToString();
                    newItem.BuyerName = row["BuyerName"].ToString();
                    ilist.Add(newItem);
                }
                // The list is attached only after every row has mapped, so a failure on any row
                // leaves no partial result.
                orderListNew.UpdatedProductionLines = ilist;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return orderListNew;
        }
        /// <summary>
        /// Returns the OrderItemID and price from each row of the procedure's first result set.
        /// When OrderItemIDs is null, the procedure is called with no parameter at all.
        /// </summary>
        public List<OrderItem> GetOrderItemsProductPrices(List<int> OrderItemIDs)
        {
            List<OrderItem> obj = new List<OrderItem>();
            DataSet dsJobs = new DataSet();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetOrderItemsProductPrices]";
                if (OrderItemIDs != null)
                {
                    // The table has one row per ID and keeps duplicates. An empty list still sends
                    // an empty table rather than no parameter.
                    var tvp = new DataTable("OrderItems");
                    tvp.Columns.Add("OrderItemID");

                    foreach (var x in OrderItemIDs)
                    {
                        tvp.Rows.Add(x);
                    }

                    var pList = cmd.Parameters.AddWithValue("OrderItemIDs", tvp);
                    // Setting Structured makes the DataTable go to SQL Server as a table-valued
                    // parameter instead of a scalar value.
                    pList.SqlDbType = SqlDbType.Structured;
                }
                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                dataAdapter.SelectCommand = cmd;
                // The first result set is named "Table" by default, so this mapping renames it and
                // lets it be found as "OrderItems" below.
                dataAdapter.TableMappings.Add("Table", "OrderItems");
                dataAdapter.Fill(dsJobs);
                if (dsJobs.Tables.Count > 0)
                {
                    if (dsJobs.Tables[0].Rows.Count > 0)
                    {
                        DataTable dt = dsJobs.Tables["OrderItems"];
                        foreach (DataRow dr in dt.Rows)
                        {
                            obj.Add(new OrderItem
                            {
                                OrderItemID = (int)dr["OrderItemID"],
                                ProductPrice = (dr["Price"] != DBNull.Value) ? (decimal?)dr["Price"] : 0,
                            });
                        }
                    }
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
            return obj;

        }
        /// <summary>
        /// Returns true only when the procedure's RETURN value is 1, so 0 or any other value gives
        /// false. There is no catch, so SQL errors reach the caller after the connection is closed.
        /// </summary>
        public bool UpdateOrderItemTransportationCost(int orderItemID, decimal transportationCost)
        {
            var outputVal = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemTransportationCost]";
                cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItemID));
                cmd.Parameters.Add(new SqlParameter("TransportationCost", transportationCost));
                var returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                // The return value is set only once the command has executed, so it must be read
                // after ExecuteNonQuery.
                outputVal = (int)returnVal.Value;
            }
            finally
            {
                CloseConnection(conn);
            }
            return outputVal == 1;
        }
    }
}
