/*
 * Reads order-item notification data and updates suborder amounts through stored procedures,
 * opening a connection for each call and closing it in a finally block. getMPQStatus and
 * getPriceDropStatus each fill a DataSet whose result sets are given names, then build a
 * Notifications object from the rows. For MPQ data, FetchMPQData builds filtered user and customer
 * email lists and product date details. getPriceDropStatus also takes order IDs from its
 * OrdersWithBudget result set, loads each order, and passes the order's current VAT-inclusive
 * amount to a user budget correction.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
   public partial class OrderItems :BaseClass
   {
        #region "Updatesuborder in Admin"
        /// <summary>
        /// Returns true only when [dbo].[UpdateSuborderadmin] returns 1, so a return of 0 or 2
        /// gives false; an exception from the call still propagates after the connection is closed.
        /// </summary>
        public bool UpdateSuborderAmountinAdmin(int SuborderID, decimal TransportationBasicCost)
        {
            int result = 0;
            SqlConnection sqlConn = OpenConnection();
            try
            {
                SqlCommand sqlCommand = sqlConn.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "[dbo].[UpdateSuborderadmin]";
                sqlCommand.Parameters.Add(new SqlParameter("SuborderID", SuborderID));
                sqlCommand.Parameters.Add(new SqlParameter("TransportationBasicCost", TransportationBasicCost));
                // A ReturnValue parameter captures the procedure's RETURN status rather than a
                // result set, and is not sent as an input argument.
                SqlParameter returnValue = sqlCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                sqlCommand.ExecuteNonQuery();
                result = (int)returnValue.Value;
            }
            finally
            {
                // Runs even when ExecuteNonQuery throws, so the connection is released; in that
                // case result is never read.
                CloseConnection(sqlConn);
            }

            return (result == 1);
        }
        #endregion
        #region "Sending Notifications for MPQ status Change"

        /// <summary>
        /// Returns a new, empty Notifications when the procedure yields no tables or its first
        /// table has no rows; otherwise returns what FetchMPQData builds.
        /// </summary>
        public Notifications getMPQStatus(int orderItemID)
        {
            DataSet ds = new DataSet();
            Notifications notification = new Notifications();
            SqlConnection sqlConn = OpenConnection();
            try
            {
                SqlCommand sqlCommand = sqlConn.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;

                sqlCommand.CommandText = "[dbo].[GetMPQStatus]";
                sqlCommand.Parameters.Add(new SqlParameter("OrderItemID", orderItemID));
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = sqlCommand;
                // FetchMPQData looks tables up by these names; without the mappings the tables
                // would be called Table and Table1 and ds.Tables["Orders"] would find nothing.
                adapter.TableMappings.Add("Table", "Orders");
                adapter.TableMappings.Add("Table1", "Product");
                adapter.Fill(ds);
                if (ds.Tables.Count != 0)
                {
                    if (ds.Tables[0].Rows.Count != 0)
                    {
                        notification = FetchMPQData(ds);
                    }
                }
            }
            finally
            {
                CloseConnection(sqlConn);
            }
            return notification;
        }

        /// <summary>
        /// Needs tables named Orders and Product in ds. Each Orders row yields one user entry, and
        /// one customer entry when CustomerEmail is not null; each list keeps an entry only if the
        /// filter below lets it through.
        /// </summary>
        public Notifications FetchMPQData(DataSet ds)
        {
            Notifications.EmailList emails; Notifications.EmailList customerEmails;
            Notifications notification = new Notifications();
            List<Notifications.EmailList> userEmailList = new List<Notifications.EmailList>();
            List<Notifications.EmailList> customerList = new List<Notifications.EmailList>();
            List<Notifications.ProductDetails> productdetail = new List<Notifications.ProductDetails>();
            Notifications.ProductDetails productdetails;
            foreach (DataRow row in ds.Tables["Orders"].Rows)
            {
                // The (int) casts on Quantity and CustomerID need non-null integer columns, since
                // casting DBNull throws InvalidCastException; ProductName alone is mapped from
                // DBNull to null.
                emails = new Notifications.EmailList
                {
                    EmailID = row["UserEmail"].ToString(),
                    Quantity = (int)row["Quantity"],
                    OrderID = row["OrderID"].ToString(),
                    CustomerName = row["CustomerName"].ToString(),
                    CustomerID = (int)row["CustomerID"],
                    UserName = row["UserName"].ToString(),
                    LanguageCode = row["LanguageCode"].ToString(),
                    ProductName = row["ProductName"] != DBNull.Value ? row["ProductName"].ToString() : null,
                    OrderNumber = row["OrderNumber"].ToString()
                };
                if (userEmailList.Count > 0)
                {
                    // A row is dropped only when some listed EmailID contains the new address and
                    // some listed LanguageCode, not necessarily on the same entry, contains the
                    // new code; with a@x/en and b@x/de already listed, a@x with de is dropped.
                    if (!userEmailList.Exists(x => x.EmailID.Contains(emails.EmailID)) || !userEmailList.Exists(y => y.LanguageCode.Contains(emails.LanguageCode)))
                    {
                        userEmailList.Add(emails);
                    }
                }
                else
                {
                    userEmailList.Add(emails);
                }

                if (row["CustomerEmail"] != DBNull.Value)
                {
                    // Customer entries take Quantity from TotalOrderedQuantity, while user entries
                    // use the row's own Quantity.
                    customerEmails = new Notifications.EmailList
                    {
                        EmailID = row["CustomerEmail"].ToString(),
                        Quantity = (int)row["TotalOrderedQuantity"],
                        OrderID = row["OrderID"].ToString(),
                        CustomerName = row["CustomerName"].ToString(),
                        CustomerID = (int)row["CustomerID"],
                        UserName = row["UserName"].ToString(),
                        LanguageCode = row["LanguageCode"].ToString(),
                        ProductName = row["ProductName"] != DBNull.Value ? row["ProductName"].ToString() : null,
                        OrderNumber = row["OrderNumber"].ToString()
                    };
                    if (customerList.Count > 0)
                    {
                        // Same containment test as for user emails, applied to the customer list
                        // on its own.
                        if (!customerList.Exists(x => x.EmailID.Contains(customerEmails.EmailID)) || !customerList.Exists(x => x.LanguageCode.Contains(customerEmails.LanguageCode)))
                        {
                            customerList.Add(customerEmails);
                        }
                    }
                    else
                    {
                        customerList.Add(customerEmails);
                    }
                }
            }

            notification.UserEmails = userEmailList; notification.CustomerEmails = customerList;
            // Adds one ProductDetails per Product row with no filtering; ProductionDate and
            // DeliveryDate must be non-null for the casts to succeed.
            foreach (DataRow row in ds.Tables["Product"].Rows)
            {
                productdetails = new Notifications.ProductDetails
                {
                    ProductID = (int)row["ProductID"],
                    SupplierName = row["Name"].ToString(),
                    ProductionDate = (DateTime)row["ProductionDate"],
                    DeliveryDate = (DateTime)row["DeliveryDate"]
                };
                productdetail.Add(productdetails);
            }
            notification.ProdDetails = productdetail;
            return notification;
        }
        #endregion
        #region "Sending Notifications for Pricedrop and CheaperByamount Change"

        //---------Preparing Notification data for PriceDrop--------------
        public Notifications getPriceDropStatus(int orderItemID)
        {
            DataSet ds = new DataSet();
            Notifications notification = new Notifications();
            SqlConnection sqlConn = OpenConnection();
            try
            {
                SqlCommand sqlCommand = sqlConn.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;

                sqlCommand.CommandText = "[dbo].[GetPriceDropStatus]";
                sqlCommand.Parameters.Add(new SqlParameter("OrderItemID", orderItemID));
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = sqlCommand;
                adapter.TableMappings.Add("Table", "Orders");
                adapter.TableMappings.Add("Table1", "Product");
                // Fifteen result sets are named here; this method itself reads only the first and
                // OrdersWithBudget, and the whole DataSet is handed to FetchPriceDropData.
                adapter.TableMappings.Add("Table2", "OrdersWithBudget");
                adapter.TableMappings.Add("Table3", "OrderLogos");
                adapter.TableMappings.Add("Table4", "ProductionLinePrices");
                adapter.TableMappings.Add("Table5", "ProductionLinePrintPrices");
                adapter.TableMappings.Add("Table6", "ProductionLinePriceSupplierProfits");
                adapter.TableMappings.Add("Table7", "ProductionLinePriceEvraFenCommissions");
                adapter.TableMappings.Add("Table8", "ProductionLinePriceCustomerFees");
                adapter.TableMappings.Add("Table9", "SupplierProfit");
                adapter.TableMappings.Add("Table10", "SupplierProfitRates");
                adapter.TableMappings.Add("Table11", "EvraFenCommission");
                adapter.TableMappings.Add("Table12", "EvraFenCommissionRates");
                adapter.TableMappings.Add("Table13", "CustomerFee");
                adapter.TableMappings.Add("Table14", "CustomerFeeRates");
                adapter.Fill(ds);
                if (ds.Tables.Count != 0)
                {
                    if (ds.Tables[0].Rows.Count != 0)
                    {
                        // Receives the full DataSet, the flag true and the same orderItemID.
                        notification = FetchPriceDropData(ds, true, orderItemID);
                    }
                    // The budget pass runs whether or not the first table had rows, and reaches
                    // OrdersWithBudget by position as the third table.
                    if (ds.Tables[2].Rows.Count != 0)
                    {
                        List<int> orderIds = new List<int>();
                        foreach (DataRow row in ds.Tables["OrdersWithBudget"].Rows)
                        {
                            // Null OrderIDs are skipped, but repeated IDs are kept, so the same
                            // order would be loaded and its budget fixed once per occurrence.
                            if (row["OrderID"] != DBNull.Value)
                                orderIds.Add((int)row["OrderID"]);
                        }
                        if (orderIds.Count > 0)
                        {
                            foreach (int orderId in orderIds)
                            {
                                // Each order is loaded with language "en" and the flag and null
                                // arguments as given; a null result skips that order's budget
                                // step.
                                Models.Order order = new Orders().getOrder(orderId, "en", false, true, false, false, null, null, null, null, null, null, null);
                                if (order != null)
                                {
                                    decimal orderCurrentAmountWithVATwithoutRejectedItems = order.OrderCurrentAmountWithVATWithoutRejectedItems.Value;
                                    // These calls run while this method's own connection is still
                                    // open, because it is closed only in the finally block.
                                    new UserBudgets().FixUserBudget(orderId, orderCurrentAmountWithVATwithoutRejectedItems);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                CloseConnection(sqlConn);
            }
            // Returns the empty default when the first table had no rows, even if budgets were
            // adjusted above.
            return notification;
        }

        #endregion
   }
}
