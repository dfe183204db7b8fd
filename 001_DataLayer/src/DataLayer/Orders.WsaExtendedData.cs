/*
 * Loads one page of orders for the WSA view by calling the GetOrders_WSAExtendedData stored
 * procedure with whichever filters the caller supplied, then hands the returned DataSet to
 * ProcessDataSet to build Order objects. Optional filters become parameters only when they have a
 * value, while paging, language and the boolean flags are always sent. A search call receives only
 * the orders, suborders and order items result sets; a non-search call also maps the product,
 * logo, state, production line, profit, commission, fee and shipment sets. A private helper
 * reports whether an order or any of its suborders holds an item whose parent customer fee
 * percentage equals one of two fixed values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Models;

namespace DataLayer
{
    public partial class Orders : BaseClass
    {
        #region WSA

        /// <summary>
        /// Null nullable arguments and null strings are not sent to the procedure. DocumentNumber,
        /// TrackingNumber and Carrier are also skipped when empty or whitespace-only, but the other
        /// string filters are sent even when empty. The optional flags default to false and the
        /// optional IDs and strings to null, so callers can pass only the leading arguments.
        /// </summary>
        public List<Order> getOrders_WSAExtendedData(string languageCode
           , int pageSize
           , int pageIndex
           , int? supplierID
           , int? customerID
           , int? userID
           , int? orderItemStateID
           , int? orderItemStateOptionID
           , string orderItemStateOptionMessage
           , DateTime? orderItemStateOptionDate
           , bool ongoing
           , bool history
           , bool sampleOrders
           , bool suborders
           , string orderIdManual
           , bool unfinishedOrders
           , bool finishedOrders
           , string userName
           , string orderRecipient
           , string productIdManual
           , DateTime? deliveryDate
           , int? paymentTypeID
           , bool onlyUnauthorisedOrders
           , List<OrderItemStatesSearchCriteria> statesCriteria
           , int? productionLineID
           , bool onlyISPs
           , DateTime? orderPlacedFromDate
           , DateTime? orderPlacedToDate
           , bool onlySampleOrders = false
           , bool onlyDeletedOrders = false
           , bool onlyExpressOrders = false
           , bool onlyOrdersWithoutTransportation = false
           , string documentNumber = null
           , bool onlyInternalOrders = false
           , bool includChildShopOrders = false
           , bool isOrdersSearch = false
           , int? userSupplierID = null
           , int? userUndersupplierID = null
           , int? undersupplierID = null
           , int? distributorUserID = null
           , string productName = null
           , string trackingNumber = null
           , string carrier = null
           , int? LoggedInCustomerID = null)
        {
            // Starts as an empty list, so a failure before ProcessDataSet runs never leaves it
            // null; on an exception, though, the method throws instead of returning it.
            List<Order> orders = new List<Order>();
            DataSet resultDataSet = new DataSet();

            // The connection is opened before the try block, so CloseConnection in the finally
            // block runs only once opening has succeeded.
            SqlConnection sqlConnection = OpenConnection();

            try
            {
                SqlCommand sqlCommand = sqlConnection.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "[dbo].[GetOrders_WSAExtendedData]";
                // The timeout is 120 seconds, longer than SqlCommand's 30-second default, because
                // one call can return up to 26 result sets.
                sqlCommand.CommandTimeout = 120;
                sqlCommand.Parameters.Add(new SqlParameter("PageSize", pageSize));
                sqlCommand.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                sqlCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                if (supplierID != null) sqlCommand.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                if (customerID != null) sqlCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                if (userID != null) sqlCommand.Parameters.Add(new SqlParameter("UserID", userID));
                if (orderIdManual != null) sqlCommand.Parameters.Add(new SqlParameter("OrderIdManual", orderIdManual));
                // A state option ID takes precedence over a state ID: when both are given, only
                // OrderItemStateOptionID reaches the procedure.
                if (orderItemStateOptionID != null) orderItemStateID = null;
                if (orderItemStateID != null) sqlCommand.Parameters.Add(new SqlParameter("OrderItemStateID", orderItemStateID));
                if (orderItemStateOptionID != null) sqlCommand.Parameters.Add(new SqlParameter("OrderItemStateOptionID", orderItemStateOptionID));
                if (orderItemStateOptionMessage != null) sqlCommand.Parameters.Add(new SqlParameter("OrderItemStateOptionMessage", orderItemStateOptionMessage));
                // Sent as a date-only string built from year, month and day, with month and day
                // padded to two digits, so month 3 and day 5 give "-03-05". The time of day is
                // dropped, unlike DeliveryDate and the placed-from and placed-to dates, which are
                // sent as full DateTime values.
                if (orderItemStateOptionDate != null) sqlCommand.Parameters.Add(new SqlParameter("OrderItemStateOptionDate", orderItemStateOptionDate.Value.Year + "-" + orderItemStateOptionDate.Value.Month.ToString("d2") + "-" + orderItemStateOptionDate.Value.Day.ToString("00")));
                if (userName != null) sqlCommand.Parameters.Add(new SqlParameter("UserName", userName));
                if (orderRecipient != null) sqlCommand.Parameters.Add(new SqlParameter("OrderRecipient", orderRecipient));
                if (productIdManual != null) sqlCommand.Parameters.Add(new SqlParameter("ProductIdManual", productIdManual));
                if (deliveryDate != null) sqlCommand.Parameters.Add(new SqlParameter("DeliveryDate", deliveryDate));
                if (paymentTypeID != null) sqlCommand.Parameters.Add(new SqlParameter("PaymentTypeID", paymentTypeID));
                if (productionLineID != null) sqlCommand.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));
                if (orderPlacedFromDate != null) sqlCommand.Parameters.Add(new SqlParameter("OrderPlacedFromDate", orderPlacedFromDate));
                if (orderPlacedToDate != null) sqlCommand.Parameters.Add(new SqlParameter("OrderPlacedToDate", orderPlacedToDate));
                if (!string.IsNullOrWhiteSpace(documentNumber)) sqlCommand.Parameters.Add(new SqlParameter("DocumentNumber", documentNumber));
                // IsOrdersSearch is always sent, unlike the optional filters above, because it
                // also decides below which result sets get mapped.
                sqlCommand.Parameters.Add(new SqlParameter("IsOrdersSearch", isOrdersSearch));
                if (userSupplierID != null) sqlCommand.Parameters.Add(new SqlParameter("UserSupplierID", userSupplierID));
                if (userUndersupplierID != null) sqlCommand.Parameters.Add(new SqlParameter("UserUndersupplierID", userUndersupplierID));
                if (undersupplierID != null) sqlCommand.Parameters.Add(new SqlParameter("UndersupplierID", undersupplierID));
                if (distributorUserID != null) sqlCommand.Parameters.Add(new SqlParameter("DistributorUserID", distributorUserID));
                if (!string.IsNullOrWhiteSpace(trackingNumber)) sqlCommand.Parameters.Add(new SqlParameter("TrackingNumber", trackingNumber));
                if (!string.IsNullOrWhiteSpace(carrier)) sqlCommand.Parameters.Add(new SqlParameter("Carrier", carrier));

                if (LoggedInCustomerID != null) sqlCommand.Parameters.Add(new SqlParameter("LoggedInCustomerID", LoggedInCustomerID));

                // A search that asks for none of finished, unauthorised, deleted or
                // without-transportation orders is forced to unfinished orders, whatever the
                // caller passed. For example, isOrdersSearch true with all four of those false
                // sends UnfinishedOrders = 1.
                if (isOrdersSearch && !finishedOrders && !onlyUnauthorisedOrders && !onlyDeletedOrders && !onlyOrdersWithoutTransportation)
                {
                    unfinishedOrders = true;
                }

                // The boolean flags are sent as 1 or 0 integers. OnlyISPs is the exception and
                // goes through as a bool.
                sqlCommand.Parameters.Add(new SqlParameter("Ongoing", ongoing ? 1 : 0));
                sqlCommand.Parameters.Add(new SqlParameter("History", history ? 1 : 0));
                sqlCommand.Parameters.Add(new SqlParameter("SampleOrders", sampleOrders ? 1 : 0));
                sqlCommand.Parameters.Add(new SqlParameter("UnfinishedOrders", unfinishedOrders ? 1 : 0));
                sqlCommand.Parameters.Add(new SqlParameter("FinishedOrders", finishedOrders ? 1 : 0));
                sqlCommand.Parameters.Add(new SqlParameter("OnlyUnauthorisedOrders", onlyUnauthorisedOrders ? 1 : 0));
                sqlCommand.Parameters.Add(new SqlParameter("OnlyISPs", onlyISPs));
                sqlCommand.Parameters.Add(new SqlParameter("OnlySampleOrders", onlySampleOrders ? 1 : 0));
                sqlCommand.Parameters.Add(new SqlParameter("OnlyDeletedOrders", onlyDeletedOrders ? 1 : 0));
                sqlCommand.Parameters.Add(new SqlParameter("OnlyExpressOrders", onlyExpressOrders ? 1 : 0));
                sqlCommand.Parameters.Add(new SqlParameter("OnlyOrdersWithoutTransportation", onlyOrdersWithoutTransportation ? 1 : 0));
                sqlCommand.Parameters.Add(new SqlParameter("OnlyInternalOrders", onlyInternalOrders ? 1 : 0));
                sqlCommand.Parameters.Add(new SqlParameter("IncludChildShopOrders", includChildShopOrders ? 1 : 0));
                if (productName != null) sqlCommand.Parameters.Add(new SqlParameter("ProductName", productName));
                // A null list sends no table parameter. An empty list still sends a table with no
                // rows.
                if (statesCriteria != null)
                {
                    DataTable statesCriteriaTable = new DataTable("StatesCriteria");
                    // These columns are added without a type, so DataTable makes them strings.
                    // Their order must match the table type the procedure expects, because a
                    // structured parameter is matched by column position.
                    statesCriteriaTable.Columns.Add("OrderItemStateID");
                    statesCriteriaTable.Columns.Add("OrderItemStateOptionID");
                    foreach (OrderItemStatesSearchCriteria statesSearchCriterium in statesCriteria)
                    {
                        statesCriteriaTable.Rows.Add(new object[] { statesSearchCriterium.OrderItemStateID, statesSearchCriterium.OrderItemStateOptionID });
                    }

                    // Marking the parameter Structured makes SqlClient send the DataTable as a
                    // table-valued parameter rather than trying to convert it to a scalar value.
                    SqlParameter criteriaParamenter = sqlCommand.Parameters.AddWithValue("StatesCriteriaTableParameter", statesCriteriaTable);
                    criteriaParamenter.SqlDbType = SqlDbType.Structured;
                }

                SqlDataAdapter dataAdapter = new SqlDataAdapter();

                dataAdapter.SelectCommand = sqlCommand;
                // Mappings name the result sets in the order the procedure returns them. Table,
                // Table1 and Table2 are always mapped to Orders, Suborders and OrderItems, so
                // ProcessDataSet can look tables up by name.
                dataAdapter.TableMappings.Add("Table", "Orders");
                dataAdapter.TableMappings.Add("Table1", "Suborders");
                dataAdapter.TableMappings.Add("Table2", "OrderItems");


                // Only non-search calls map the extra result sets. In a search call, any sets past
                // Table2 keep their default names, Table3 and so on.
                if (!isOrdersSearch)
                {
                    dataAdapter.TableMappings.Add("Table3", "ProductProperties");
                    dataAdapter.TableMappings.Add("Table4", "ProductOptions");
                    dataAdapter.TableMappings.Add("Table5", "ProductAdditionalCosts");
                    dataAdapter.TableMappings.Add("Table6", "ProductAdditionalCostsOptions");
                    dataAdapter.TableMappings.Add("Table7", "ProductGovernmentalCosts");
                    dataAdapter.TableMappings.Add("Table8", "OrderLogos");
                    dataAdapter.TableMappings.Add("Table9", "OrderLogoColors");
                    dataAdapter.TableMappings.Add("Table10", "OrderItemFiles");
                    dataAdapter.TableMappings.Add("Table11", "OrderItemStates");
                    dataAdapter.TableMappings.Add("Table12", "OrderItemStateOptions");

                    dataAdapter.TableMappings.Add("Table13", "ProductionLines");
                    dataAdapter.TableMappings.Add("Table14", "ProductionLinePrices");
                    dataAdapter.TableMappings.Add("Table15", "ProductionLinePrintPrices");
                    dataAdapter.TableMappings.Add("Table16", "ProductionLinePriceSupplierProfits");
                    dataAdapter.TableMappings.Add("Table17", "ProductionLinePriceEvraFenCommissions");
                    dataAdapter.TableMappings.Add("Table18", "ProductionLinePriceCustomerFees");
                    dataAdapter.TableMappings.Add("Table19", "SupplierProfit");
                    dataAdapter.TableMappings.Add("Table20", "SupplierProfitRates");
                    dataAdapter.TableMappings.Add("Table21", "EvraFenCommission");
                    dataAdapter.TableMappings.Add("Table22", "EvraFenCommissionRates");
                    dataAdapter.TableMappings.Add("Table23", "CustomerFee");
                    dataAdapter.TableMappings.Add("Table24", "CustomerFeeRates");
                    dataAdapter.TableMappings.Add("Table25", "UPSShipment");
                }

                // Fill opens no connection of its own here because the command already carries the
                // open connection, and it loads every result set the procedure returns into
                // resultDataSet.
                dataAdapter.Fill(resultDataSet);

                // Passes the suborders, unauthorised, search and deleted flags through to
                // ProcessDataSet, along with a null and three false values for that method's
                // remaining parameters.
                orders = ProcessDataSet(resultDataSet, suborders, onlyUnauthorisedOrders, isOrdersSearch, onlyDeletedOrders, null, false, false, false);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs on success and on failure, so the connection is returned even when Fill or
                // ProcessDataSet throws.
                CloseConnection(sqlConnection);
            }

            return orders;
        }

        #endregion

        /// <summary>
        /// Returns true as soon as any item in the order's own OrderItems, or in any suborder's
        /// OrderItems, has a ProductPriceParentCustomerFeePercentage of exactly 19.05 or 21.95, and
        /// false otherwise.
        /// </summary>
        private bool containesExtraProfitOrderItem(Order order)
        {
            bool isExtraProfit = false;
            foreach (OrderItem oi in order.OrderItems)
            {
                // The comparison is exact floating-point equality, so a value such as 19.0500001
                // does not match.
                if (oi.OrderItemProfit.ProductPriceParentCustomerFeePercentage == 19.05
                        || oi.OrderItemProfit.ProductPriceParentCustomerFeePercentage == 21.95)
                {
                    isExtraProfit = true;
                    break;
                }

            }
            // Suborders are scanned only when no top-level item matched, so a match on the order
            // itself skips them entirely.
            if (!isExtraProfit)
            {
                foreach (Suborder sub in order.Suborders)
                {
                    foreach (OrderItem oi in sub.OrderItems)
                    {
                        if (oi.OrderItemProfit.ProductPriceParentCustomerFeePercentage == 19.05
                        || oi.OrderItemProfit.ProductPriceParentCustomerFeePercentage == 21.95)
                        {
                            isExtraProfit = true;
                            // This break leaves only the inner loop over the suborder's items. The
                            // check below then stops the outer loop over suborders.
                            break;
                        }
                    }
                    if (isExtraProfit)
                    {
                        break;
                    }
                }
            }

            // With no order items and no suborders, both loops do nothing and the result is false.
            return isExtraProfit;
        }

    }
}
