/*
 * Reads orders from the database by calling the GetOrders or GetOrders_Productionstarted stored
 * procedures and turning the returned result sets into Order objects. Each method opens a
 * connection and builds a stored procedure command. It adds only the filters that were given,
 * fills a DataSet whose numbered result sets are renamed to named tables, and hands that DataSet
 * to ProcessDataSet to build the list. The two list methods mirror each other and differ only in
 * procedure name and in a few flags. getOrder reuses GetOrders for a single order and always maps
 * the full set of tables.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;


namespace DataLayer
{
    public partial class Orders : BaseClass
    {
        //Call stored procedure GetOrders to get a list of all orders
        public List<Order> getOrders(string languageCode, int pageSize, int pageIndex, int? supplierID, int? customerID, int? userID,
            int? orderItemStateID, int? orderItemStateOptionID, string orderItemStateOptionMessage, DateTime? orderItemStateOptionDate,
            bool ongoing, bool history, bool sampleOrders, bool suborders, string orderIdManual, bool unfinishedOrders, bool finishedOrders, string userName,
            string orderRecipient, string productIdManual, DateTime? deliveryDate, int? paymentTypeID, bool onlyUnauthorisedOrders, List<OrderItemStatesSearchCriteria> statesCriteria,
            int? productionLineID, bool onlyISPs, DateTime? orderPlacedFromDate, DateTime? orderPlacedToDate, bool onlySampleOrders = false, bool onlyDeletedOrders = false, bool onlyExpressOrders = false, 
            bool onlyOrdersWithoutTransportation = false, string documentNumber = null, bool onlyInternalOrders = false, bool includChildShopOrders = false, bool isOrdersSearch = false,
            int? userSupplierID = null, int? userUndersupplierID = null, int? undersupplierID = null, int? distributorUserID = null,
            string productName = null, string trackingNumber = null, string carrier = null, int? LoggedInCustomerID = null, string invoiceCountryCode = null, 
            string deliveryCountryCode = null, bool includeBatchProductionLines = false)
        {
            // The list starts empty and is replaced by ProcessDataSet's result; if anything throws
            // before that point, the exception propagates and nothing is returned.
            List<Order> orders = new List<Order>();
            DataSet ds = new DataSet();

            // The connection is opened before the try block, so the finally block that closes it
            // runs only once a connection exists.
            SqlConnection conn = OpenConnection();
            
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetOrders]";
                
                // Paging and language are always sent, even when a single order is wanted; the
                // optional filters below are added only when they carry a value, so omitted
                // filters fall back to the procedure's own defaults.
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                // For nullable IDs a null check decides inclusion, so an ID of 0 is still sent as
                // a real filter value.
                if (supplierID != null)
                    cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));

                if (customerID != null)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                
                if (userID != null)
                    cmd.Parameters.Add(new SqlParameter("UserID", userID));

                // String filters checked only against null, such as this one and UserName,
                // OrderRecipient and ProductIdManual, are sent even when empty or whitespace.
                // DocumentNumber, TrackingNumber, Carrier and the country codes use
                // IsNullOrWhiteSpace and are dropped in that case.
                if (orderIdManual != null)
                    cmd.Parameters.Add(new SqlParameter("OrderIdManual", orderIdManual));

                // When a state option is given, the broader state ID is cleared, so the procedure
                // receives only the option filter and never both at once. Example: state 4 with
                // option 9 sends only OrderItemStateOptionID = 9.
                if(orderItemStateOptionID != null)
                    orderItemStateID = null;

                if (orderItemStateID != null)
                    cmd.Parameters.Add(new SqlParameter("OrderItemStateID", orderItemStateID));

                if (orderItemStateOptionID != null)
                    cmd.Parameters.Add(new SqlParameter("OrderItemStateOptionID", orderItemStateOptionID));

                if (orderItemStateOptionMessage != null)
                    cmd.Parameters.Add(new SqlParameter("OrderItemStateOptionMessage", orderItemStateOptionMessage));
                
                // The date is sent as a text value built from its parts, not as a DateTime, so the
                // time of day is discarded. Month uses "d2" and day uses "00", and both pad to two
                // digits, so month 3 and day 5 become "03" and "05"; the year is written without
                // padding.
                if (orderItemStateOptionDate != null)
                    cmd.Parameters.Add(new SqlParameter("OrderItemStateOptionDate", orderItemStateOptionDate.Value.Year.ToString() + "-" + orderItemStateOptionDate.Value.Month.ToString("d2") + "-" + orderItemStateOptionDate.Value.Day.ToString("00")));
                
                if (userName != null)
                    cmd.Parameters.Add(new SqlParameter("UserName", userName));

                if (orderRecipient != null)
                    cmd.Parameters.Add(new SqlParameter("OrderRecipient", orderRecipient));

                if (productIdManual != null)
                    cmd.Parameters.Add(new SqlParameter("ProductIdManual", productIdManual));

                if (deliveryDate != null)
                    cmd.Parameters.Add(new SqlParameter("DeliveryDate", deliveryDate));

                if (paymentTypeID != null)
                    cmd.Parameters.Add(new SqlParameter("PaymentTypeID", paymentTypeID));

                if (productionLineID != null)
                    cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));

                if (orderPlacedFromDate != null)
                    cmd.Parameters.Add(new SqlParameter("OrderPlacedFromDate", orderPlacedFromDate));

                if (orderPlacedToDate != null)
                    cmd.Parameters.Add(new SqlParameter("OrderPlacedToDate", orderPlacedToDate));

                // Unlike the nullable filters above, the remaining string filters are skipped when
                // they are empty or whitespace, so a blank search box does not narrow the result.
                if (!string.IsNullOrWhiteSpace(documentNumber))
                    cmd.Parameters.Add(new SqlParameter("DocumentNumber", documentNumber));

                // IsOrdersSearch is always sent, as a boolean rather than as the 1/0 integer used
                // for most flags below. It also controls which result sets are mapped further
                // down.
                cmd.Parameters.Add(new SqlParameter("IsOrdersSearch", isOrdersSearch));

                if (userSupplierID != null)
                    cmd.Parameters.Add(new SqlParameter("UserSupplierID", userSupplierID));

                if (userUndersupplierID != null)
                    cmd.Parameters.Add(new SqlParameter("UserUndersupplierID", userUndersupplierID));

                if (undersupplierID != null)
                    cmd.Parameters.Add(new SqlParameter("UndersupplierID", undersupplierID));

                if (distributorUserID != null)
                    cmd.Parameters.Add(new SqlParameter("DistributorUserID", distributorUserID));

                if (!string.IsNullOrWhiteSpace(trackingNumber))
                    cmd.Parameters.Add(new SqlParameter("TrackingNumber", trackingNumber));

                if (!string.IsNullOrWhiteSpace(carrier))
                    cmd.Parameters.Add(new SqlParameter("Carrier", carrier));

                if (LoggedInCustomerID != null)
                    cmd.Parameters.Add(new SqlParameter("LoggedInCustomerID", LoggedInCustomerID));

                if (!string.IsNullOrWhiteSpace(invoiceCountryCode))
                    cmd.Parameters.Add(new SqlParameter("InvoiceCountryCode", invoiceCountryCode));

                if (!string.IsNullOrWhiteSpace(deliveryCountryCode))
                    cmd.Parameters.Add(new SqlParameter("DeliveryCountryCode", deliveryCountryCode));

                // In search mode with none of the other listing modes selected, unfinished orders
                // become the default view. This must run before the UnfinishedOrders parameter is
                // added below, because that parameter captures the value at that moment. Example:
                // isOrdersSearch true with all four other flags false sends UnfinishedOrders = 1
                // even if the caller passed false.
                if (isOrdersSearch && finishedOrders == false && onlyUnauthorisedOrders == false && onlyDeletedOrders == false && onlyOrdersWithoutTransportation == false)
                {
                    unfinishedOrders = true;
                }

                // These flags are always sent and converted to 1 or 0, so the procedure always
                // receives an explicit value for each, whether or not the caller set it.
                cmd.Parameters.Add(new SqlParameter("Ongoing", ongoing ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("History", history ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("SampleOrders", sampleOrders ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("UnfinishedOrders", unfinishedOrders ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("FinishedOrders", finishedOrders ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("OnlyUnauthorisedOrders", onlyUnauthorisedOrders ? 1 : 0));
                
                // OnlyISPs is passed as the bool itself rather than as 1/0, unlike the flags
                // around it.
                cmd.Parameters.Add(new SqlParameter("OnlyISPs", onlyISPs));
                cmd.Parameters.Add(new SqlParameter("OnlySampleOrders", onlySampleOrders ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("OnlyDeletedOrders", onlyDeletedOrders ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("OnlyExpressOrders", onlyExpressOrders ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("OnlyOrdersWithoutTransportation", onlyOrdersWithoutTransportation ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("OnlyInternalOrders", onlyInternalOrders ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("IncludChildShopOrders", includChildShopOrders ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("IncludeBatchProductionLines", includeBatchProductionLines ? 1 : 0));

                // ProductName is sent even when empty, because only null is checked.
                if (productName != null)
                    cmd.Parameters.Add(new SqlParameter("ProductName", productName));

                // A null list omits the table-valued parameter entirely, while an empty list still
                // sends a table with zero rows, so the procedure can tell "no criteria given" from
                // "empty criteria".
                if (statesCriteria != null)
                {
                    // The two columns are added without a data type, so the DataTable stores each
                    // value as a string. Values are added per row in the same order as the
                    // columns: state ID first, then option ID.
                    var table = new System.Data.DataTable("StatesCriteria");
                    table.Columns.Add("OrderItemStateID");
                    table.Columns.Add("OrderItemStateOptionID");

                    foreach (OrderItemStatesSearchCriteria criteria in statesCriteria)
                    {
                        table.Rows.Add(criteria.OrderItemStateID, criteria.OrderItemStateOptionID);
                    }

                    // Marking the parameter as Structured makes ADO.NET send the DataTable as a
                    // table-valued parameter instead of trying to convert it to a scalar.
                    SqlParameter tvpParam = cmd.Parameters.AddWithValue("StatesCriteriaTableParameter", table);
                    tvpParam.SqlDbType = SqlDbType.Structured;
                }

                // The adapter names the result sets "Table", "Table1", "Table2" and so on in the
                // order the procedure returns them. These mappings rename them to the table names
                // used to build the orders, so the procedure's output order must match this list.
                var da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "Orders");
                da.TableMappings.Add("Table1", "Suborders");
                da.TableMappings.Add("Table2", "OrderItems");

                // A search returns only orders, suborders and items, so the detail tables are
                // mapped only for a full listing. Any further result sets in search mode keep the
                // adapter's default numbered names.
                if (!isOrdersSearch)
                {
                    da.TableMappings.Add("Table3", "ProductProperties");
                    da.TableMappings.Add("Table4", "ProductOptions");
                    da.TableMappings.Add("Table5", "ProductAdditionalCosts");
                    da.TableMappings.Add("Table6", "ProductAdditionalCostsOptions");
                    da.TableMappings.Add("Table7", "ProductGovernmentalCosts");
                    da.TableMappings.Add("Table8", "OrderLogos");
                    da.TableMappings.Add("Table9", "OrderLogoColors");
                    da.TableMappings.Add("Table10", "OrderItemFiles");
                    da.TableMappings.Add("Table11", "OrderItemStates");
                    da.TableMappings.Add("Table12", "OrderItemStateOptions");
                    da.TableMappings.Add("Table13", "ProductionLines");
                    da.TableMappings.Add("Table14", "ProductionLinePrices");
                    da.TableMappings.Add("Table15", "ProductionLinePrintPrices");
                    da.TableMappings.Add("Table16", "ProductionLinePriceSupplierProfits");
                    da.TableMappings.Add("Table17", "ProductionLinePriceEvraFenCommissions");
                    da.TableMappings.Add("Table18", "ProductionLinePriceCustomerFees");
                    da.TableMappings.Add("Table19", "SupplierProfit");
                    da.TableMappings.Add("Table20", "SupplierProfitRates");
                    da.TableMappings.Add("Table21", "EvraFenCommission");
                    da.TableMappings.Add("Table22", "EvraFenCommissionRates");
                    da.TableMappings.Add("Table23", "CustomerFee");
                    da.TableMappings.Add("Table24", "CustomerFeeRates");
                    da.TableMappings.Add("Table25", "UPSShipment");
                }

                // Fill opens no new connection here because the command already uses the open
                // connection, and it runs the procedure once, loading every result set into the
                // DataSet.
                da.Fill(ds);

                // The filled DataSet and the suborder, unauthorised, search and deleted flags are
                // handed to ProcessDataSet, which builds the Order list from the named tables.
                orders = ProcessDataSet(ds, suborders, onlyUnauthorisedOrders, isOrdersSearch, onlyDeletedOrders);
            }
            catch (Exception ex)
            {
                // Any failure from building the command, filling or processing reaches the caller
                // here; the finally block still runs first.
                throw ex;
            }
            finally
            {
                // The connection is closed on both success and failure, so a failed query does not
                // leave it open.
                CloseConnection(conn);
            }

            return orders;
        }

        // Call stored procedure GetOrders_Productionstarted to get a list of all orders with production started
        public List<Order> getOrdersProductionstarted(string languageCode, int pageSize, int pageIndex, int? supplierID, int? customerID, int? userID,
          int? orderItemStateID, int? orderItemStateOptionID, string orderItemStateOptionMessage, DateTime? orderItemStateOptionDate, bool Productionstarted,
          bool ongoing, bool history, bool sampleOrders, bool suborders, string orderIdManual, bool unfinishedOrders, bool finishedOrders, string userName,
          string orderRecipient, string productIdManual, DateTime? deliveryDate, int? paymentTypeID, bool onlyUnauthorisedOrders, List<OrderItemStatesSearchCriteria> statesCriteria,
          int? productionLineID, bool onlyISPs, DateTime? orderPlacedFromDate, DateTime? orderPlacedToDate, bool onlySampleOrders =  false, bool onlyDeletedOrders = false, bool onlyExpressOrders = false,
          bool onlyOrdersWithoutTransportation = false, string documentNumber = null, bool onlyInternalOrders = false, bool isOrdersSearch = false,
          int? userSupplierID = null, int? userUndersupplierID = null, int? undersupplierID = null)
        {
          // Mirrors getOrders but calls GetOrders_Productionstarted and adds a Productionstarted
          // flag. It does not send the child-shop, batch-production-line, distributor, product
          // name, tracking, carrier, logged-in customer or country filters.
          List<Order> orders = new List<Order>();
          DataSet ds = new DataSet();

          // As in getOrders, the connection exists before the try block, so the finally block only
          // closes a connection that was opened.
          SqlConnection conn = OpenConnection();

          try
          {
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            // The procedure name is the only routing difference from getOrders; the paging, filter
            // and mapping steps that follow must stay in line with what this procedure returns.
            cmd.CommandText = "[dbo].[GetOrders_Productionstarted]";

            cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
            cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
            cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

            if (supplierID != null)
              cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));

            if (customerID != null)
              cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

            if (userID != null)
              cmd.Parameters.Add(new SqlParameter("UserID", userID));

            if (orderIdManual != null)
              cmd.Parameters.Add(new SqlParameter("OrderIdManual", orderIdManual));

            // As in getOrders, a given state option clears the state ID, so only the more specific
            // filter is sent.
            if (orderItemStateOptionID != null)
              orderItemStateID = null;

            if (orderItemStateID != null)
              cmd.Parameters.Add(new SqlParameter("OrderItemStateID", orderItemStateID));

            if (orderItemStateOptionID != null)
              cmd.Parameters.Add(new SqlParameter("OrderItemStateOptionID", orderItemStateOptionID));

            if (orderItemStateOptionMessage != null)
              cmd.Parameters.Add(new SqlParameter("OrderItemStateOptionMessage", orderItemStateOptionMessage));

            // Same text date format as in getOrders: the month and day are padded to two digits
            // and the time part is dropped.
            if (orderItemStateOptionDate != null)
              cmd.Parameters.Add(new SqlParameter("OrderItemStateOptionDate", orderItemStateOptionDate.Value.Year.ToString() + "-" + orderItemStateOptionDate.Value.Month.ToString("d2") + "-" + orderItemStateOptionDate.Value.Day.ToString("00")));

            if (userName != null)
              cmd.Parameters.Add(new SqlParameter("UserName", userName));

            if (orderRecipient != null)
              cmd.Parameters.Add(new SqlParameter("OrderRecipient", orderRecipient));

            if (productIdManual != null)
              cmd.Parameters.Add(new SqlParameter("ProductIdManual", productIdManual));

            if (deliveryDate != null)
              cmd.Parameters.Add(new SqlParameter("DeliveryDate", deliveryDate));

            if (paymentTypeID != null)
              cmd.Parameters.Add(new SqlParameter("PaymentTypeID", paymentTypeID));

            if (productionLineID != null)
              cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));

            if (orderPlacedFromDate != null)
              cmd.Parameters.Add(new SqlParameter("OrderPlacedFromDate", orderPlacedFromDate));

            if (orderPlacedToDate != null)
              cmd.Parameters.Add(new SqlParameter("OrderPlacedToDate", orderPlacedToDate));

            if (!string.IsNullOrWhiteSpace(documentNumber))
              cmd.Parameters.Add(new SqlParameter("DocumentNumber", documentNumber));

            cmd.Parameters.Add(new SqlParameter("IsOrdersSearch", isOrdersSearch));

            if (userSupplierID != null)
              cmd.Parameters.Add(new SqlParameter("UserSupplierID", userSupplierID));

            if (userUndersupplierID != null)
              cmd.Parameters.Add(new SqlParameter("UserUndersupplierID", userUndersupplierID));

            if (undersupplierID != null)
              cmd.Parameters.Add(new SqlParameter("UndersupplierID", undersupplierID));

            // The search-mode default for unfinished orders is applied here as well, and it must
            // likewise come before the UnfinishedOrders parameter is added.
            if (isOrdersSearch && finishedOrders == false && onlyUnauthorisedOrders == false && onlyDeletedOrders == false && onlyOrdersWithoutTransportation == false)
            {
              unfinishedOrders = true;
            }

            cmd.Parameters.Add(new SqlParameter("Ongoing", ongoing ? 1 : 0));
            cmd.Parameters.Add(new SqlParameter("History", history ? 1 : 0));
            cmd.Parameters.Add(new SqlParameter("SampleOrders", sampleOrders ? 1 : 0));
            cmd.Parameters.Add(new SqlParameter("UnfinishedOrders", unfinishedOrders ? 1 : 0));
            cmd.Parameters.Add(new SqlParameter("FinishedOrders", finishedOrders ? 1 : 0));
            cmd.Parameters.Add(new SqlParameter("OnlyUnauthorisedOrders", onlyUnauthorisedOrders ? 1 : 0));

            cmd.Parameters.Add(new SqlParameter("OnlyISPs", onlyISPs));
            cmd.Parameters.Add(new SqlParameter("OnlySampleOrders", onlySampleOrders ? 1 : 0));
            cmd.Parameters.Add(new SqlParameter("OnlyDeletedOrders", onlyDeletedOrders ? 1 : 0));
            cmd.Parameters.Add(new SqlParameter("OnlyExpressOrders", onlyExpressOrders ? 1 : 0));
            cmd.Parameters.Add(new SqlParameter("OnlyOrdersWithoutTransportation", onlyOrdersWithoutTransportation ? 1 : 0));
            cmd.Parameters.Add(new SqlParameter("OnlyInternalOrders", onlyInternalOrders ? 1 : 0));
            // This flag is sent only by this method and is always included as 1 or 0.
            cmd.Parameters.Add(new SqlParameter("Productionstarted", Productionstarted ? 1 : 0));

            // Null criteria leave the table-valued parameter out, and an empty list sends an empty
            // table, as in getOrders.
            if (statesCriteria != null)
            {
              var table = new System.Data.DataTable("StatesCriteria");
              table.Columns.Add("OrderItemStateID");
              table.Columns.Add("OrderItemStateOptionID");

              foreach (OrderItemStatesSearchCriteria criteria in statesCriteria)
              {
                table.Rows.Add(criteria.OrderItemStateID, criteria.OrderItemStateOptionID);
              }

              SqlParameter tvpParam = cmd.Parameters.AddWithValue("StatesCriteriaTableParameter", table);
              tvpParam.SqlDbType = SqlDbType.Structured;
            }

            // The same result set mapping as getOrders: three tables in search mode and the full
            // detail set otherwise, in the order the procedure returns them.
            var da = new SqlDataAdapter();
            da.SelectCommand = cmd;
            da.TableMappings.Add("Table", "Orders");
            da.TableMappings.Add("Table1", "Suborders");
            da.TableMappings.Add("Table2", "OrderItems");

            // Outside search mode the procedure is expected to return the same twenty-six result
            // sets, in the same order, as GetOrders, since ProcessDataSet reads them by these
            // names.
            if (!isOrdersSearch)
            {
              da.TableMappings.Add("Table3", "ProductProperties");
              da.TableMappings.Add("Table4", "ProductOptions");
              da.TableMappings.Add("Table5", "ProductAdditionalCosts");
              da.TableMappings.Add("Table6", "ProductAdditionalCostsOptions");
              da.TableMappings.Add("Table7", "ProductGovernmentalCosts");
              da.TableMappings.Add("Table8", "OrderLogos");
              da.TableMappings.Add("Table9", "OrderLogoColors");
              da.TableMappings.Add("Table10", "OrderItemFiles");
              da.TableMappings.Add("Table11", "OrderItemStates");
              da.TableMappings.Add("Table12", "OrderItemStateOptions");
              da.TableMappings.Add("Table13", "ProductionLines");
              da.TableMappings.Add("Table14", "ProductionLinePrices");
              da.TableMappings.Add("Table15", "ProductionLinePrintPrices");
              da.TableMappings.Add("Table16", "ProductionLinePriceSupplierProfits");
              da.TableMappings.Add("Table17", "ProductionLinePriceEvraFenCommissions");
              da.TableMappings.Add("Table18", "ProductionLinePriceCustomerFees");
              da.TableMappings.Add("Table19", "SupplierProfit");
              da.TableMappings.Add("Table20", "SupplierProfitRates");
              da.TableMappings.Add("Table21", "EvraFenCommission");
              da.TableMappings.Add("Table22", "EvraFenCommissionRates");
              da.TableMappings.Add("Table23", "CustomerFee");
              da.TableMappings.Add("Table24", "CustomerFeeRates");
              da.TableMappings.Add("Table25", "UPSShipment");
            }

            da.Fill(ds);

            // Uses the same ProcessDataSet call as getOrders, so the two procedures must produce
            // compatible result sets.
            orders = ProcessDataSet(ds, suborders, onlyUnauthorisedOrders, isOrdersSearch, onlyDeletedOrders);
          }
          catch (Exception ex)
          {
            throw ex;
          }
          finally
          {
            CloseConnection(conn);
          }

          return orders;
        }

    /// <summary>
    /// Call stored procedure GetOrders to get information about a specified order. Table Prices are not sent,
    /// so not discounts are taken into account
    /// </summary>
    /// <param name="orderID">Order identifier</param>
    /// <param name="languageCode">Language code</param>
    /// <param name="sampleOrder">Is sample order</param>
    /// <param name="suborders">Include suborders of the supplier</param>
    /// <param name="unauthorizedOrder">Include unauthorized orders</param>
    /// <param name="deletedOrder">Include deleted orders</param>
    /// <param name="loggedInCustomerID">When not null shallow copies of orders that belong to the supplier customer futher down in the marketing hierarchy will be included in the result</param>
    public Order getOrder(int? orderID, string languageCode, bool sampleOrder = false, bool suborders = true, bool unauthorizedOrder = false, bool deletedOrder = false, int? adminCustomerID = null, int? orderItemID =  null,
            int? userSupplierID = null, int? userUndersupplierID = null, int? distributorUserID = null, int? loggedInCustomerID = null, bool? isHistory = default)
        {
            // Stays unassigned until the lookup succeeds; it is either the first processed order
            // or null.
            Order order;
            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetOrders]";

                // OrderID and OrderItemID are added even when null, unlike the optional filters
                // elsewhere in this class. No PageSize or PageIndex is sent for a single order
                // lookup.
                cmd.Parameters.Add(new SqlParameter("OrderID", orderID));
                cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItemID));
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                // The sample, unauthorised and deleted flags are always sent as 1 or 0. The
                // unauthorised flag goes under the name UnauthorizedOrders, not the
                // OnlyUnauthorisedOrders name used by the list methods.
                cmd.Parameters.Add(new SqlParameter("SampleOrders", sampleOrder ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("UnauthorizedOrders", unauthorizedOrder ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("OnlyDeletedOrders", deletedOrder ? 1 : 0));

                if (userSupplierID != null)
                    cmd.Parameters.Add(new SqlParameter("UserSupplierID", userSupplierID));

                if (userUndersupplierID != null)
                    cmd.Parameters.Add(new SqlParameter("UserUndersupplierID", userUndersupplierID));

                if (distributorUserID != null)
                    cmd.Parameters.Add(new SqlParameter("DistributorUserID", distributorUserID));

                if(loggedInCustomerID != null)
                    cmd.Parameters.Add(new SqlParameter("LoggedInCustomerID", loggedInCustomerID));

                // isHistory has three states: null leaves the parameter out, true sends 1 and
                // false sends 0.
                if( isHistory != null )
                  cmd.Parameters.Add(new SqlParameter("IsHistory", isHistory == true ? 1 : 0));

                // All twenty-six result sets are always mapped here, because a single order is
                // loaded with full details, not in search mode.
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "Orders");
                da.TableMappings.Add("Table1", "Suborders");
                da.TableMappings.Add("Table2", "OrderItems");
                da.TableMappings.Add("Table3", "ProductProperties");
                da.TableMappings.Add("Table4", "ProductOptions");
                da.TableMappings.Add("Table5", "ProductAdditionalCosts");
                da.TableMappings.Add("Table6", "ProductAdditionalCostsOptions");
                da.TableMappings.Add("Table7", "ProductGovernmentalCosts");
                da.TableMappings.Add("Table8", "OrderLogos");
                da.TableMappings.Add("Table9", "OrderLogoColors");
                da.TableMappings.Add("Table10", "OrderItemFiles");
                da.TableMappings.Add("Table11", "OrderItemStates");
                da.TableMappings.Add("Table12", "OrderItemStateOptions");
                da.TableMappings.Add("Table13", "ProductionLines");
                da.TableMappings.Add("Table14", "ProductionLinePrices");
                da.TableMappings.Add("Table15", "ProductionLinePrintPrices");
                da.TableMappings.Add("Table16", "ProductionLinePriceSupplierProfits");
                da.TableMappings.Add("Table17", "ProductionLinePriceEvraFenCommissions");
                da.TableMappings.Add("Table18", "ProductionLinePriceCustomerFees");
                da.TableMappings.Add("Table19", "SupplierProfit");
                da.TableMappings.Add("Table20", "SupplierProfitRates");
                da.TableMappings.Add("Table21", "EvraFenCommission");
                da.TableMappings.Add("Table22", "EvraFenCommissionRates");
                da.TableMappings.Add("Table23", "CustomerFee");
                da.TableMappings.Add("Table24", "CustomerFeeRates");
                da.TableMappings.Add("Table25", "UPSShipment");

                // One call runs GetOrders and loads every result set into the DataSet.
                da.Fill(ds);

                List<Order> orders;
                // Search mode is always false here, and adminCustomerID is passed as an extra
                // argument that the list methods do not supply.
                orders = ProcessDataSet(ds, suborders, unauthorizedOrder, false, deletedOrder, adminCustomerID);

                // If the procedure matched no order, the method returns null instead of throwing.
                // If it matched several, only the first in list order is kept.
                if(orders.Count > 0)
                    order = orders.First();
                else
                    order = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The connection is closed whether the lookup found an order, found none or
                // failed.
                CloseConnection(conn);
            }

            return order;
        }
    }
}
