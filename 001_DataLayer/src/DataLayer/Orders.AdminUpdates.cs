/*
 * Administrative order operations for the partial Orders data class, each done as a single
 * stored-procedure call over a connection from OpenConnection that CloseConnection releases in a
 * finally block, whether the call succeeds or throws. Several update and delete methods read the
 * procedure's RETURN value and report success only when it equals 1. The readers fill a DataTable
 * or DataSet and copy the first row, or every row, into model objects. Shipment-tracking and
 * delivery-date methods send their rows as table-valued parameters built from in-memory
 * DataTables. The notification readers pass their DataSet to the public Process...DataSet methods,
 * which find their rows through the "Notifications" name set by the adapter's table mapping.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using Models;
using Newtonsoft.Json;
using System.Linq;

namespace DataLayer
{
    public partial class Orders : BaseClass
    {
        /// <summary>
        /// Calls UpdateTransportationCostByAmount with an amount at order or suborder level. Either
        /// ID may be null, and a null ID is left off the call entirely, so the procedure sees that
        /// parameter as not supplied. Returns true only when the procedure's RETURN value is 1; any
        /// other value gives false.
        /// </summary>
        public bool UpdateTransportationCostByAmount(int? orderID, int? suborderID, decimal amount)
        {
            int retVal = 0;
            // OpenConnection is called before the try, so if opening fails, no connection exists
            // and the finally block is never entered.
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateTransportationCostByAmount]";
                if (orderID != null)
                    cmd.Parameters.Add(new SqlParameter("OrderID", orderID));
                if (suborderID != null)
                    cmd.Parameters.Add(new SqlParameter("SuborderID", suborderID));
                cmd.Parameters.Add(new SqlParameter("Amount", amount));
                // A ReturnValue-direction parameter receives the integer from the procedure's
                // RETURN statement, and its Value can be read only after ExecuteNonQuery has
                // completed.
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                retVal = (int)returnVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return (retVal == 1);
        }

        /// <summary>
        /// Saves an order's internal note together with its remaining capturable amount. Returns,
        /// as text, the first column of the first row the procedure selects. If the procedure
        /// selects no rows, ExecuteScalar yields null and the result stays an empty string. A
        /// database NULL also ends up as an empty string, because DBNull.ToString() returns "".
        /// </summary>
        public string updateOrderInternalNote(int orderID, OrderInternalNote internalNote)
        {
            string retVal = string.Empty;

            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderInternalNote]";
                cmd.Parameters.Add(new SqlParameter("OrderID", orderID));
                // Both parameters are given explicit types, NVarChar for the note and Money for
                // the amount, rather than letting SqlClient infer them. The note is always sent,
                // after passing through Utils.EmptyString2DBNull.
                SqlParameter internalNoteParam = cmd.Parameters.Add(new SqlParameter("InternalNote", SqlDbType.NVarChar));
                internalNoteParam.Value = Utils.EmptyString2DBNull(internalNote.InternalNote);
                SqlParameter adminFeeParam = cmd.Parameters.Add(new SqlParameter("RemainingCapturableAmount", SqlDbType.Money));
                adminFeeParam.Value = internalNote.RemainingCapturableAmount;
                var outVal = cmd.ExecuteScalar();

                if (outVal != null)
                {
                    retVal = (outVal).ToString();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return retVal;
        }

        /// <summary>
        /// Records an authorisation failure for an order with its payment transaction ID, amount
        /// and currency, which are always sent. The message and the restore-cart flag are optional:
        /// a null message, or a flag with no value, leaves that parameter off the call. Returns
        /// true only for a RETURN value of 1.
        /// </summary>
        public bool updateOrderAuthorisationErrorMessage(int orderID, OrderAuthorisationErrorMessage authorisationErrorMessage)
        {
            int retVal = 0;

            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderAuthorisationErrorMessage]";
                cmd.Parameters.Add(new SqlParameter("OrderID", orderID));
                if (authorisationErrorMessage.AuthorisationErrorMessage != null)
                    cmd.Parameters.Add(new SqlParameter("AuthorisationErrorMessage", Utils.EmptyString2DBNull(authorisationErrorMessage.AuthorisationErrorMessage)));
                cmd.Parameters.Add(new SqlParameter("ePayTxnId", authorisationErrorMessage.ePayTxnID));
                cmd.Parameters.Add(new SqlParameter("ePayAmount", authorisationErrorMessage.ePayAmmount));
                cmd.Parameters.Add(new SqlParameter("ePayCurrency", authorisationErrorMessage.ePayCurrency));
                if (authorisationErrorMessage.restoreShoppingCartItems.HasValue)
                    cmd.Parameters.Add(new SqlParameter("RestoreShoppingCartItems", authorisationErrorMessage.restoreShoppingCartItems.Value ? 1 : 0));
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                retVal = (int)returnVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return (retVal == 1);
        }

        /// <summary>
        /// Sets the internal note of a single order item. A null note leaves the InternalNote
        /// parameter off the call altogether, unlike updateOrderInternalNote, which always sends
        /// it. Returns true only for a RETURN value of 1.
        /// </summary>
        public bool updateOrderItemInternalNote(int orderItemID, OrderInternalNote internalNote)
        {
            int retVal = 0;

            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemInternalNote]";
                cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItemID));
                if (internalNote.InternalNote != null)
                    cmd.Parameters.Add(new SqlParameter("InternalNote", Utils.EmptyString2DBNull(internalNote.InternalNote)));
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                retVal = (int)returnVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return (retVal == 1);
        }


        /// <summary>
        /// Moves a set of order items to a new delivery date and returns the rows the procedure
        /// selects. Two table-valued parameters are sent: the item IDs, and a fixed list of three
        /// customer IDs read from the UPSCustomerID, GNCustomerID and BOCustomerID app settings.
        /// </summary>
        public DataTable updateOrderItemsDeliveryDate(List<int> orderItemIds, DateTime deliveryDate)
        {
            DataTable retVal = new DataTable();
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemsDeliveryDate]";

                DataTable tvpOrderItemIDs = new DataTable("OrderItemIDs");
                // Columns.Add with only a name creates a string column, so each ID is held as
                // text, e.g. 42 becomes "42". An empty orderItemIds list still sends the
                // parameter, just with no rows.
                tvpOrderItemIDs.Columns.Add("ID");
                foreach (var orderItemID in orderItemIds)
                {
                    tvpOrderItemIDs.Rows.Add(new object[] { orderItemID });
                }
                cmd.Parameters.Add(new SqlParameter("OrderItemIDs", tvpOrderItemIDs));
                DataTable changeArrivalDateForCustomerIDs = new DataTable("ChangeArrivalDateForCustomerIDs");
                changeArrivalDateForCustomerIDs.Columns.Add("ID");
                // Each of the three settings must exist and parse as an integer. A missing key or
                // a non-numeric value makes the method throw before the procedure runs, and the
                // finally block still closes the connection.
                changeArrivalDateForCustomerIDs.Rows.Add(new object[] { Convert.ToInt32(ConfigurationManager.AppSettings["UPSCustomerID"].ToString()) });
                changeArrivalDateForCustomerIDs.Rows.Add(new object[] { Convert.ToInt32(ConfigurationManager.AppSettings["GNCustomerID"].ToString()) });
                changeArrivalDateForCustomerIDs.Rows.Add(new object[] { Convert.ToInt32(ConfigurationManager.AppSettings["BOCustomerID"].ToString()) });
                cmd.Parameters.Add(new SqlParameter("ChangeArrivalDateForCustomerIDs", changeArrivalDateForCustomerIDs));
                cmd.Parameters.Add(new SqlParameter("DeliveryDate", deliveryDate));


                // Fill on a DataTable loads the first result set the procedure returns into
                // retVal. If the procedure returns no result set, the table stays empty with no
                // columns.
                SqlDataAdapter adp = new SqlDataAdapter();
                adp.SelectCommand = cmd;
                adp.TableMappings.Add("Table", "Productionlines");
                adp.Fill(retVal);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return retVal;
        }

        /// <summary>
        /// Records a yes/no response for an order item. Unlike the bool-returning updates, it hands
        /// back the procedure's RETURN value unchanged and leaves its meaning to the caller. The
        /// initial -1 is overwritten whenever execution completes.
        /// </summary>
        public int updateOrderItemUserResponse(int orderItemID, bool userResponse)
        {
            int retVal = -1;

            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemUserResponse]";
                cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItemID));
                // The bool is bound directly, so SqlClient infers a bit parameter. Other methods
                // here convert their flags to 1 or 0 first.
                cmd.Parameters.Add(new SqlParameter("UserResponse", userResponse));
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                retVal = (int)returnVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return retVal;
        }

        /// <summary>
        /// Calls DeleteOrder for the given ID, adding the parameter whether or not the nullable ID
        /// has a value. Returns true only for a RETURN value of 1.
        /// </summary>
        public bool deleteOrder(int? orderID)
        {
            int retVal = 0;

            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteOrder]";
                cmd.Parameters.Add(new SqlParameter("OrderID", orderID));
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                retVal = (int)returnVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return (retVal == 1);
        }

        /// <summary>
        /// Calls RestoreOrderStockBalance for one order and returns true only when its RETURN value
        /// is 1.
        /// </summary>
        public bool restoreOrderStockBalance(int orderID)
        {
            int retVal = 0;

            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[RestoreOrderStockBalance]";
                cmd.Parameters.Add(new SqlParameter("OrderID", orderID));
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                retVal = (int)returnVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return (retVal == 1);
        }

        /// <summary>
        /// Reads the manual order ID through an output parameter declared as NVarChar with size
        /// 100, which caps the text that can come back at 100 characters. If the procedure leaves
        /// the output NULL, Value is DBNull and ToString() turns it into an empty string.
        /// </summary>
        public string getOrderIdManualByOrderID(int OrderID)
        {
            string OrderIdManual = string.Empty;
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetOrderIdManualByOrderID]";
                cmd.Parameters.Add(new SqlParameter("OrderID", OrderID));
                var p = cmd.Parameters.Add(new SqlParameter("OrderIdManual", SqlDbType.NVarChar, 100));
                p.Direction = System.Data.ParameterDirection.Output;
                cmd.ExecuteNonQuery();
                OrderIdManual = p.Value.ToString();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return OrderIdManual;

        }

        /// <summary>
        /// Sets or clears the payment-received flag, converting the bool to 1 or 0 before binding.
        /// Returns true only for a RETURN value of 1.
        /// </summary>
        public bool updateOrderIsIsPaymentReceived(int orderID, bool isPaymentReceived)
        {
            int retVal = 0;

            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderSetIsPaymentReceived]";
                cmd.Parameters.Add(new SqlParameter("OrderID", orderID));
                cmd.Parameters.Add(new SqlParameter("IsPaymentReceived", isPaymentReceived ? 1 : 0));
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                retVal = (int)returnVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return (retVal == 1);
        }

        /// <summary>
        /// Stores the outcome of a shipment request as one row in a table-valued parameter. A null
        /// response returns false without opening a connection. The procedure's return value is
        /// never read, so the result is true whenever ExecuteNonQuery completes; otherwise the
        /// exception propagates.
        /// </summary>
        public bool USPUPSshipmentTracking(UPSShipmentResponse objUPSShipmentResponse, int? OrderId, string OrderNumber, int? UserCurrencyId, string JsonResp, string Imagepath, string TransactionIdentifier, string SuborderNumber)
        {
            bool retVal = false;

            if (objUPSShipmentResponse == null)
            {
                return false;
            }

            string TransportationCharge = string.Empty;
            // TransportationCharge stays an empty string when the response has no ShipmentCharges.
            // Otherwise it takes the monetary value exactly as the string found in the response.
            if (objUPSShipmentResponse.ShipmentResponse.ShipmentResults.ShipmentCharges != null)
            {
                TransportationCharge = objUPSShipmentResponse.ShipmentResponse.ShipmentResults.ShipmentCharges.TransportationCharges.MonetaryValue;
            }

            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[USPUPSshipmentTracking]";

                // SqlClient matches a DataTable to a table type by column position, not by name.
                // This column order must therefore stay aligned with the row built below and with
                // the server's type definition.
                DataTable tvpUPSshipmentTrackingTableType = new DataTable("UPSshipmentTrackingTableType");
                tvpUPSshipmentTrackingTableType.Columns.Add("TransactionIdentifier"); ;
                tvpUPSshipmentTrackingTableType.Columns.Add("OrderID");
                tvpUPSshipmentTrackingTableType.Columns.Add("TransStatus");
                tvpUPSshipmentTrackingTableType.Columns.Add("TransportationCharge");
                tvpUPSshipmentTrackingTableType.Columns.Add("CurrencyIdFromUPS");
                tvpUPSshipmentTrackingTableType.Columns.Add("UserCurrencyId");
                tvpUPSshipmentTrackingTableType.Columns.Add("RatedPackageWeight");
                tvpUPSshipmentTrackingTableType.Columns.Add("JsonShipmentsResponse");
                tvpUPSshipmentTrackingTableType.Columns.Add("LabelImageFormat");
                tvpUPSshipmentTrackingTableType.Columns.Add("GraphicImage");
                tvpUPSshipmentTrackingTableType.Columns.Add("OrderNumber");
                tvpUPSshipmentTrackingTableType.Columns.Add("SuborderNumber");
                if (objUPSShipmentResponse != null)
                {
                    // Values follow the column order above: transaction identifier, order ID,
                    // response status description, charge text, a fixed 15 for CurrencyIdFromUPS,
                    // user currency, billing weight, raw JSON, label image-format code, image path
                    // in the GraphicImage position, then the order and suborder numbers. Every
                    // nested object on these paths must be present, or building the row throws.
                    tvpUPSshipmentTrackingTableType.Rows.Add(new object[]{TransactionIdentifier, OrderId, objUPSShipmentResponse.ShipmentResponse.Response.ResponseStatus.Description, TransportationCharge,
                                                                        15, UserCurrencyId, objUPSShipmentResponse.ShipmentResponse.ShipmentResults.BillingWeight.Weight,
                                                                        JsonResp,objUPSShipmentResponse.ShipmentResponse.ShipmentResults.PackageResults.ShippingLabel.ImageFormat.Code, Imagepath,
                                                                        OrderNumber, SuborderNumber});
                }

                SqlParameter objParameter = cmd.Parameters.AddWithValue("UPSshipmentTrackingTableType", tvpUPSshipmentTrackingTableType);
                // Setting SqlDbType to Structured binds the DataTable as a table-valued parameter.
                // The parameter name must match the procedure's own parameter.
                objParameter.SqlDbType = System.Data.SqlDbType.Structured;

                cmd.ExecuteNonQuery();
                retVal = true;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }
            return retVal;
        }


        /// <summary>
        /// Uses the same twelve-column row layout and the same result rule as
        /// USPUPSshipmentTracking, but fills fixed values where the input supplies none: status
        /// "Success", charge "0", weight "0" and the same 15 for CurrencyIdFromUPS. A null response
        /// returns false before any database work.
        /// </summary>
        public bool DHLshipmentTracking(DHLShipmentResponse objDDHLShipmentResponse, int? OrderId, string OrderNumber, int? UserCurrencyId, string JsonResp, string Imagepath, string TransactionIdentifier, string SuborderNumber)
        {
            bool retVal = false;

            if (objDDHLShipmentResponse == null)
            {
                return false;
            }

            var TransportationCharge = "0";
            var GraphicImage = string.Empty;

            // The loop keeps only the last label's LabelImageFormat, e.g. with two labels only the
            // second one's format is stored. With no labels the value stays empty.
            foreach (DHLShipLabelImage dd in objDDHLShipmentResponse.ShipmentResponse.LabelImage)
            {
                GraphicImage = dd.LabelImageFormat;
            }

            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DHLshipmentTrackings]";

                DataTable tvpDHLshipmentTrackingTableType = new DataTable("DHLshipmentTrackingTableType");
                tvpDHLshipmentTrackingTableType.Columns.Add("TransactionIdentifier");
                tvpDHLshipmentTrackingTableType.Columns.Add("OrderID");
                tvpDHLshipmentTrackingTableType.Columns.Add("TransStatus");
                tvpDHLshipmentTrackingTableType.Columns.Add("TransportationCharge");
                tvpDHLshipmentTrackingTableType.Columns.Add("CurrencyIdFromUPS");
                tvpDHLshipmentTrackingTableType.Columns.Add("UserCurrencyId");
                tvpDHLshipmentTrackingTableType.Columns.Add("RatedPackageWeight");
                tvpDHLshipmentTrackingTableType.Columns.Add("JsonShipmentsResponse");
                tvpDHLshipmentTrackingTableType.Columns.Add("LabelImageFormat");
                tvpDHLshipmentTrackingTableType.Columns.Add("GraphicImage");
                tvpDHLshipmentTrackingTableType.Columns.Add("OrderNumber");
                tvpDHLshipmentTrackingTableType.Columns.Add("SuborderNumber");
                if (objDDHLShipmentResponse != null)
                {
                    // GraphicImage, which holds the label format text, fills the LabelImageFormat
                    // position, and Imagepath fills the GraphicImage position, matching the layout
                    // used by USPUPSshipmentTracking.
                    tvpDHLshipmentTrackingTableType.Rows.Add(new object[]{TransactionIdentifier, OrderId, "Success", TransportationCharge,
                                                                        15, UserCurrencyId, "0",
                                                                        JsonResp,GraphicImage, Imagepath,
                                                                        OrderNumber, SuborderNumber});
                }

                SqlParameter objParameter = cmd.Parameters.AddWithValue("DHLshipmentTrackingTableType", tvpDHLshipmentTrackingTableType);
                objParameter.SqlDbType = System.Data.SqlDbType.Structured;

                cmd.ExecuteNonQuery();
                retVal = true;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }
            return retVal;
        }

        /// <summary>
        /// Reads the three total-fee columns for a suborder from the first row GetSuborderitemsfees
        /// returns. When there are no rows, the OrderItemTotalFee is returned exactly as
        /// constructed.
        /// </summary>
        public OrderItemTotalFee GetOrderItemTotalFee(int? suborderID)
        {
            OrderItemTotalFee retVal = new OrderItemTotalFee();
            DataTable orderitemTotalFeesDs = new DataTable();
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetSuborderitemsfees]";
                cmd.Parameters.Add(new SqlParameter("SuborderID", suborderID));
                SqlDataAdapter orderitemdata = new SqlDataAdapter();
                orderitemdata.SelectCommand = cmd;
                orderitemdata.TableMappings.Add("Table", "Orders");
                orderitemdata.Fill(orderitemTotalFeesDs);
                if (orderitemTotalFeesDs.Rows.Count > 0)
                {
                    // Each value goes through ToString and then Convert.ToDecimal. Both use the
                    // current culture, so the round trip is consistent, e.g. 12.50 comes back as
                    // 12.50. A NULL column becomes an empty string, and Convert.ToDecimal then
                    // throws FormatException.
                    retVal.TotalCustomFee = Convert.ToDecimal(orderitemTotalFeesDs.Rows[0]["TotalCustomFee"].ToString());
                    retVal.TotalShippingFee = Convert.ToDecimal(orderitemTotalFeesDs.Rows[0]["TotalShippingFee"].ToString());
                    retVal.TotalTransporationcost = Convert.ToDecimal(orderitemTotalFeesDs.Rows[0]["TotalTransporationcost"].ToString());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return retVal;
        }

        /// <summary>
        /// Follows the same first-row rule and the same three fee columns as GetOrderItemTotalFee,
        /// but calls GetWSATotalTransporatationcost with an order ID instead of a suborder ID.
        /// </summary>
        public OrderItemTotalFee GetWSATotalTransporatationcost(int? orderID)
        {
            OrderItemTotalFee retVal = new OrderItemTotalFee();
            DataTable orderitemTotalFeesDs = new DataTable();
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetWSATotalTransporatationcost]";
                cmd.Parameters.Add(new SqlParameter("OrderID", orderID));
                SqlDataAdapter orderitemdata = new SqlDataAdapter();
                orderitemdata.SelectCommand = cmd;
                orderitemdata.TableMappings.Add("Table", "Orders");
                orderitemdata.Fill(orderitemTotalFeesDs);
                if (orderitemTotalFeesDs.Rows.Count > 0)
                {
                    retVal.TotalCustomFee = Convert.ToDecimal(orderitemTotalFeesDs.Rows[0]["TotalCustomFee"].ToString());
                    retVal.TotalShippingFee = Convert.ToDecimal(orderitemTotalFeesDs.Rows[0]["TotalShippingFee"].ToString());
                    retVal.TotalTransporationcost = Convert.ToDecimal(orderitemTotalFeesDs.Rows[0]["TotalTransporationcost"].ToString());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return retVal;
        }
        /// <summary>
        /// Returns every notification row for one suborder as OrderNotification objects, or an
        /// empty list when the procedure returns no rows.
        /// </summary>
        public List<OrderNotification> GetOrderNotificationsBySuborderID(int SuborderID)
        {
            List<OrderNotification> retVal = new List<OrderNotification>();
            DataSet ds = new DataSet();
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetOrderNotificationsBySuborderID]";
                cmd.Parameters.Add(new SqlParameter("SuborderID", SuborderID));
                SqlDataAdapter adp = new SqlDataAdapter();
                adp.SelectCommand = cmd;
                // The mapping renames the first result set from the adapter's default "Table" to
                // "Notifications", the name ProcessSuborderNotificationsDataSet looks up. Without
                // it, that lookup would not find the rows.
                adp.TableMappings.Add("Table", "Notifications");
                adp.Fill(ds);

                retVal = ProcessSuborderNotificationsDataSet(ds);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return retVal;
        }

        /// <summary>
        /// Adds a notification message to a suborder and returns the procedure's RETURN value when
        /// it is positive, otherwise null, e.g. 57 stays 57 while 0 or -1 becomes null.
        /// AddWithValue infers both parameter types from the values.
        /// </summary>
        public int? CreateOrderNotification(OrderNotification orderNotification)
        {
            int retVal = 0;
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateOrderNotification]";
                cmd.Parameters.AddWithValue("SuborderID", orderNotification.SuborderID);
                cmd.Parameters.AddWithValue("NotificationMessage", orderNotification.NotificationMessage);
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                retVal = (int)returnVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            if (retVal <= 0) return null;

            return retVal;
        }


        /// <summary>
        /// Maps every row of the DataSet's "Notifications" table to an OrderNotification. Only the
        /// ID, the message and the sent time are copied; SuborderID is not set from the row. The ID
        /// and the time are direct casts, so a NULL in either column throws InvalidCastException,
        /// while a NULL message becomes "".
        /// </summary>
        public List<OrderNotification> ProcessSuborderNotificationsDataSet(DataSet ds)
        {
            List<OrderNotification> retVal = new List<OrderNotification>();
            foreach (DataRow dr in ds.Tables["Notifications"].Rows)
            {
                OrderNotification orderItem = new OrderNotification
                {
                    OrderNotificationID = (int)dr["OrderNotificationID"],
                    NotificationMessage = dr["NotificationMessage"].ToString(),
                    NotificationSentUTC = (DateTime)dr["NotificationSentUTC"]
                };

                retVal.Add(orderItem);
            }

            return retVal;
        }

        /// <summary>
        /// Passes the page size, the page index and the logged-in customer ID to
        /// GetOrderNotificationsAlarms. The optional customer filter is sent only when it has a
        /// value. Rows come back under the same "Notifications" mapping and are converted by
        /// ProcessOrderNotificationAlarmsDataSet.
        /// </summary>
        public List<OrderNotificationAlarm> GetOrderNotificationsAlarmWidget(int pageSize, int pageIndex, int LoggedInCustomerID, int? customerID)
        {
            List<OrderNotificationAlarm> retVal = new List<OrderNotificationAlarm>();
            DataSet ds = new DataSet();
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetOrderNotificationsAlarms]";
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("LoggedInCustomerID", LoggedInCustomerID));
                if (customerID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                SqlDataAdapter adp = new SqlDataAdapter();
                adp.SelectCommand = cmd;
                adp.TableMappings.Add("Table", "Notifications");
                adp.Fill(ds);

                retVal = ProcessOrderNotificationAlarmsDataSet(ds);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return retVal;
        }

        /// <summary>
        /// Maps each alarm row into an OrderNotificationAlarm. DeliveryDate is the only column
        /// checked for DBNull, and it becomes null. OrderNotificationID is used only to set
        /// IsNotificationSent, which is true when that column has a value. The int columns are
        /// direct casts and throw on NULL, while string columns become "" on NULL.
        /// </summary>
        public List<OrderNotificationAlarm> ProcessOrderNotificationAlarmsDataSet(DataSet ds)
        {
            List<OrderNotificationAlarm> retVal = new List<OrderNotificationAlarm>();
            foreach (DataRow dr in ds.Tables["Notifications"].Rows)
            {
                OrderNotificationAlarm orderItem = new OrderNotificationAlarm
                {
                    SuborderID = (int)dr["SuborderID"],
                    OrderID = (int)dr["OrderID"],
                    SuborderNumber = dr["SuborderNumber"].ToString(),
                    DeliveryDate = dr["DeliveryDate"] == DBNull.Value ? (DateTime?)null : (DateTime)dr["DeliveryDate"],
                    UserName = dr["UserName"].ToString(),
                    CompanyName = dr["CompanyName"].ToString(),
                    InvoiceCountryName = dr["InvoiceCountryName"].ToString(),
                    DeliveryCountryName = dr["DeliveryCountryName"].ToString(),
                    CustomerID = (int)dr["CustomerID"],
                    CustomerName = dr["CustomerName"].ToString(),
                    DaysToNotificationAlarm = (int)dr["DaysToNotificationAlarm"],
                    IsNotificationSent = !(dr["OrderNotificationID"] == DBNull.Value),
                    TotalItemsCount = (int)dr["TotalItemsCount"]
                };

                retVal.Add(orderItem);
            }

            return retVal;
        }

        /// <summary>
        /// Returns ItemCount and PickupatWarehouseCount for an order from the first row of
        /// CheckPickupatWarehouseItems, optionally narrowed by a comma-separated list of item IDs.
        /// When there are no rows, the PickupatWarehouseItems is returned as constructed.
        /// </summary>
        public PickupatWarehouseItems CheckPickupatWarehouseItems(int orderID, string orderItems)
        {
            PickupatWarehouseItems retVal = new PickupatWarehouseItems();
            DataTable orderitemDs = new DataTable();
            DataTable tvpOrderItemIDs = new DataTable("ItemIDs");
            // A null or empty list adds no column and no rows, so the table-valued parameter is
            // left off the call below.
            if (!string.IsNullOrEmpty(orderItems))
            {
                tvpOrderItemIDs.Columns.Add("ID");
                List<string> split = new List<string>();
                // Each piece is parsed with Convert.ToInt32, which accepts surrounding spaces,
                // e.g. "3, 7" gives rows 3 and 7. An empty piece, as in "3,,7" or from a trailing
                // comma, or any non-numeric text, throws FormatException before a connection is
                // opened.
                split = orderItems.Split(',').ToList();
                foreach (string item in split)
                {
                    tvpOrderItemIDs.Rows.Add(new object[] { Convert.ToInt32(item) });
                }
            }

            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CheckPickupatWarehouseItems]";
                cmd.Parameters.Add(new SqlParameter("OrderID", orderID));
                // The ID table is sent only when at least one ID was parsed, so an empty list
                // means the procedure is called without IDsTableParameter.
                if (tvpOrderItemIDs != null && tvpOrderItemIDs.Rows.Count > 0)
                {
                    SqlParameter objParameter = cmd.Parameters.AddWithValue("IDsTableParameter", tvpOrderItemIDs);
                    objParameter.SqlDbType = System.Data.SqlDbType.Structured;
                }
                SqlDataAdapter orderitemdata = new SqlDataAdapter();
                orderitemdata.SelectCommand = cmd;
                // No table mapping is set here, because only the DataTable's first row is read, by
                // column name.
                orderitemdata.Fill(orderitemDs);

                if (orderitemDs.Rows.Count != 0)
                {
                    // Each count goes through ToString and then Convert.ToInt32, so a NULL count
                    // becomes "" and throws FormatException.
                    retVal.ItemCount = Convert.ToInt32(orderitemDs.Rows[0]["ItemCount"].ToString());
                    retVal.PickupatWarehouseCount = Convert.ToInt32(orderitemDs.Rows[0]["PickupatWarehouseCount"].ToString());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.CloseConnection(conn);
            }

            return retVal;

        }

    }
}
