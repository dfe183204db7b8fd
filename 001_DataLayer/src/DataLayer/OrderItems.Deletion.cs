/*
 * Data-access members of OrderItems that delete order items and read or update item-related rows
 * through stored procedures. Each database method opens a connection from the base class, runs one
 * stored procedure and closes the connection in a finally block. The two deletion methods and the
 * transport cost update report success only when the procedure's return value is 1.
 * deleteOrderItem also reloads every order the deletion returns and passes that order's current
 * amount to UserBudgets.FixUserBudget. The read methods map DataTable rows into small model lists,
 * while chkIsCaptured derives a flag from an item's state history.
 */
using System;
using System.Linq;
using CommonDLL;
using System.Linq.Expressions;
using System.Data;
using Newtonsoft.Json;
using Models;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Collections;

namespace DataLayer
{
    public partial class OrderItems : BaseClass
    {
        /// <summary>
        /// Turns already-loaded rows into OrderItem objects without touching the database, so an
        /// empty sequence yields an empty list. OrderItemID and isDeleted are cast directly, so a
        /// DBNull in either column throws InvalidCastException. Only ProductName maps DBNull to
        /// null.
        /// </summary>
        public List<OrderItem> ProcessSimpleOrderDataRows(IEnumerable<DataRow> rowsOrderItems)
        {
            List<OrderItem> lstItems = new List<OrderItem>();

            foreach (DataRow dr in rowsOrderItems)
            {
                OrderItem oi = new OrderItem();
                {
                    oi.OrderItemID = (int)dr["OrderItemID"];
                    oi.ProductName = dr["ProductName"] != DBNull.Value ? dr["ProductName"].ToString() : null;
                    oi.isDeleted = (bool)dr["isDeleted"];
                };
                lstItems.Add(oi);
            }
            return lstItems;
        }
        /// <summary>
        /// True only when the item has an ORDER_ACCEPTED state whose option is ACCEPT_ORDER, and
        /// also a USER_PAID state whose option is neither PAY_BY_CREDIT_CARD nor PAY_BY_PAYPAL. For
        /// example, an accepted item paid with any other option code gives true. An accepted item
        /// paid by PayPal, or one with no USER_PAID state, gives false. Codes are upper-cased
        /// before comparison, so case differences do not matter. Only the first matching state of
        /// each code is inspected.
        /// </summary>
        private bool chkIsCaptured(OrderItem oi)
        {
            bool IsCaptured = false;
            bool IsAccepted = false;
            var table_orderState = oi.OrderItemStates.Where(x => x.StateCode.ToUpper() == "ORDER_ACCEPTED").FirstOrDefault();
            if (table_orderState != null)
            {
                IsAccepted = table_orderState.Properties.StateOptionCode.ToString().ToUpper() == "ACCEPT_ORDER";
            }
            if (IsAccepted)
            {
                var table_paymentMethod = oi.OrderItemStates.Where(x => x.StateCode.ToUpper() == "USER_PAID").FirstOrDefault();
                if (table_paymentMethod != null)
                {
                    IsCaptured = !(table_paymentMethod.Properties.StateOptionCode.ToString().ToUpper() == "PAY_BY_CREDIT_CARD" || table_paymentMethod.Properties.StateOptionCode.ToString().ToUpper() == "PAY_BY_PAYPAL");
                }
            }


            return IsCaptured;
        }

        /// <summary>
        /// The nullable ID is boxed into the parameter as is. The procedure's return code decides
        /// the result, and any rows it selects drive the budget recalculation below.
        /// </summary>
        public bool deleteOrderItem(int? orderItemID)
        {
            int retVal = 0;
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteOrderItem]";
                cmd.Parameters.Add(new SqlParameter("OrderItemID", (object)orderItemID));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;

                SqlDataAdapter ad = new SqlDataAdapter();
                ad.SelectCommand = cmd;
                // Names the first result set "Orders", so the lookup ds.Tables["Orders"] further
                // down finds it. Without this mapping the table would be called "Table" and that
                // lookup would return null.
                ad.TableMappings.Add("Table", "Orders");

                ad.Fill(ds);

                // The return-value parameter is read only after Fill has consumed and closed the
                // reader, which is when SQL Server delivers it.
                retVal = (int)returnValue.Value;

                #region Code for Fix ints Budget
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    List<int> orderIds = new List<int>();
                    // Rows with a DBNull OrderID are skipped. Duplicate IDs are not collapsed, so
                    // an order returned twice is recalculated twice.
                    foreach (DataRow ordertable in ds.Tables["Orders"].Rows)
                    {
                        if ((ordertable["OrderID"] != DBNull.Value))
                        { orderIds.Add((int)ordertable["OrderID"]); }
                    }
                    if (orderIds.Count > 0)
                    {
                        foreach (var id in orderIds)
                        {
                            // Reloads the order after the deletion so the amount reflects the
                            // remaining items. The amount is read with .Value and therefore must
                            // be non-null, or InvalidOperationException is thrown. A null order is
                            // skipped.
                            Models.Order _order = new Orders().getOrder(id, "en", false, true);
                            if (_order != null)
                            {
                                decimal amount = _order.OrderCurrentAmountWithVATWithoutRejectedItems.Value;
                                new UserBudgets().FixUserBudget(id, amount);
                            }
                        }
                    }
                }
                #endregion
            }
            finally
            {
                // Runs whether or not the procedure or the budget work throws. The exception still
                // propagates to the caller.
                CloseConnection(conn);
            }

            return (retVal == 1);
        }
        /// <summary>
        /// Same return-code contract as deleteOrderItem, but it runs the procedure with
        /// ExecuteNonQuery and performs no budget recalculation.
        /// </summary>
        public bool deleteOrderItemSimple(int orderItemID)
        {
            int retVal = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteOrderItemSimple]";
                cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItemID));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                retVal = (int)returnValue.Value;
            }
            finally
            {
                CloseConnection(conn);
            }

            return (retVal == 1);
        }
        /// <summary>
        /// Returns one entry per row the procedure yields for the order. A DBNull OrderItemIdManual
        /// becomes an empty string through DBNull.ToString. Because the list is only replaced after
        /// ToList completes, any exception, including Convert.ToInt32 on a DBNull ID, leaves the
        /// empty list. A failure therefore looks the same as "no rows".
        /// </summary>
        public List<DeleteOrderitems> GetonlyAPIsericeitems(int OrderID)
        {
            DataTable dataTable = new DataTable();
            List<DeleteOrderitems> list = new List<DeleteOrderitems>();
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetonlyAPIsericeitems]";

                cmd.Parameters.Add(new SqlParameter("OrderID", OrderID));



                SqlDataAdapter ad = new SqlDataAdapter();
                ad.SelectCommand = cmd;

                ad.Fill(dataTable);


                if (dataTable.Rows.Count != 0)
                {
                    list = (from DataRow row in dataTable.Rows
                            select new DeleteOrderitems
                            {
                                OrderItemID = Convert.ToInt32(row["OrderItemID"]),
                                OrderItemIdManual = row["OrderItemIdManual"].ToString()
                            }).ToList();
                }
            }
            catch { }
            finally
            {
                CloseConnection(conn);
            }
            return list;
        }
        /// <summary>
        /// Mirrors GetonlyAPIsericeitems exactly except for the procedure called. The same mapping
        /// and the same empty-list-on-exception behaviour apply.
        /// </summary>
        public List<DeleteOrderitems> GetNonAPIsericeitems(int OrderID)
        {
            DataTable dataTable = new DataTable();
            List<DeleteOrderitems> list = new List<DeleteOrderitems>();
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetNonAPIsericeitems]";

                cmd.Parameters.Add(new SqlParameter("OrderID", OrderID));



                SqlDataAdapter ad = new SqlDataAdapter();
                ad.SelectCommand = cmd;

                ad.Fill(dataTable);


                if (dataTable.Rows.Count != 0)
                {
                    list = (from DataRow row in dataTable.Rows
                            select new DeleteOrderitems
                            {
                                OrderItemID = Convert.ToInt32(row["OrderItemID"]),
                                OrderItemIdManual = row["OrderItemIdManual"].ToString()
                            }).ToList();
                }
            }
            catch { }
            finally
            {
                CloseConnection(conn);
            }
            return list;
        }

        /// <summary>
        /// Passes the four values straight to the procedure and returns true only when it returns
        /// 1. Unlike the read methods, it has no catch, so database errors reach the caller after
        /// the connection is closed.
        /// </summary>
        public bool UpdateTransportationcostAdmin(int OrderID, int orderItemID, decimal TransporttaionCost, decimal GrandTotal)
        {
            int retVal = 0;
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateTransportationcostAdmin]";
                cmd.Parameters.Add(new SqlParameter("OrderID", OrderID));
                cmd.Parameters.Add(new SqlParameter("orderItemID", orderItemID));
                cmd.Parameters.Add(new SqlParameter("TransporttaionCost", TransporttaionCost));
                cmd.Parameters.Add(new SqlParameter("GrandTotal", GrandTotal));


                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                retVal = (int)returnValue.Value;
            }
            finally
            {
                CloseConnection(conn);
            }

            return (retVal == 1);
        }
        /// <summary>
        /// Maps each row of GetSuborderIDByOrderID into a suborder/order-item pair, one entry per
        /// row. Rows with a DBNull in either column make Convert.ToInt32 throw. The catch then
        /// yields an empty list rather than a partial one.
        /// </summary>
        public List<SuborderUpdateOrderItem> SuborderUpdateOrderItems(int OrderID)
        {
            DataTable dataTable = new DataTable();
            List<SuborderUpdateOrderItem> list = new List<SuborderUpdateOrderItem>();
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetSuborderIDByOrderID]";

                cmd.Parameters.Add(new SqlParameter("OrderID", OrderID));


                SqlDataAdapter ad = new SqlDataAdapter();
                ad.SelectCommand = cmd;

                ad.Fill(dataTable);


                if (dataTable.Rows.Count != 0)
                {
                    list = (from DataRow row in dataTable.Rows
                            select new SuborderUpdateOrderItem
                            {
                                SuborderID = Convert.ToInt32(row["SuborderID"]),
                                OrderItemID = Convert.ToInt32(row["OrderItemID"])
                            }).ToList();
                }
            }
            catch { }
            finally
            {
                CloseConnection(conn);
            }
            return list;
        }
    }

}
