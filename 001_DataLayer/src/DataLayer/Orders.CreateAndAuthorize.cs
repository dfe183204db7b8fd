/*
 * Writes orders to the database and reads them back, over stored procedures reached through
 * ADO.NET. ProcessUserBudgetDataRows maps rows already fetched elsewhere into order models.
 * createOrder, updateOrder and authorizeOrder flatten an order object graph into DataTables and
 * pass them as table-valued parameters, using generated GUID strings so the procedure can link
 * child rows to their parents. createOrder sends the ePay columns empty and returns the new
 * OrderID, and authorizeOrder later sends those payment fields for that ID. Each database method
 * opens its own connection through the inherited OpenConnection and closes it in a finally block,
 * so no connection or command is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;


namespace DataLayer
{
    public partial class Orders : BaseClass
    {
        #region ProcessUserBudgetDataRows
        /// <summary>
        /// Turns each row into an Order holding only four fields: OrderID, OrderCreationDate,
        /// OrderIdManual and UserBudgetAmount. All other properties keep their defaults. An empty
        /// sequence gives an empty list, not null. The rows must carry all four columns, or the
        /// indexer throws.
        /// </summary>
        public List<Models.Order> ProcessUserBudgetDataRows(IEnumerable<DataRow> rowsOrders)
        {
            // Result list, filled in the same order the rows are enumerated.
            List<Models.Order> l = new List<Models.Order>();
            foreach (DataRow r in rowsOrders)
            {
                // OrderID is cast straight to int, so that column must hold a non-null int, or the
                // cast throws InvalidCastException. The date and the amount turn DBNull into null
                // instead. OrderIdManual uses ToString, so a DBNull there becomes an empty string,
                // not null.
                var o = new Models.Order
                {
                    OrderID = (int)r["OrderID"],
                    OrderCreationDate = r["OrderCreationDate"] == DBNull.Value ? (DateTime?)null : (DateTime?)r["OrderCreationDate"],
                    OrderIdManual = r["OrderIdManual"].ToString(),
                    UserBudgetAmount = r["UserBudgetAmount"] == DBNull.Value ? (decimal?)null : (decimal?)r["UserBudgetAmount"],
                };
                l.Add(o);
            }

            // The list is built eagerly, so the caller can enumerate it many times without
            // touching the rows again.
            return l;
        }
        #endregion

        #region createOrder
        /// <summary>
        /// Inserts one order and its whole item tree in a single CreateOrder procedure call. It
        /// returns the new OrderID from the output parameter, or null when order is null or the
        /// procedure leaves the output as DBNull. Database errors propagate to the caller after the
        /// connection has been closed.
        /// </summary>
        public Nullable<int> createOrder(Models.Order order)
        {
            // A null order returns before any connection is opened, so this path never reaches the
            // database.
            if (order == null)
            {
                return null;
            }

            // Stays null unless the procedure runs and sets the output parameter.
            Nullable<int> orderID = null;
            // Opened before the try, so a failure to open is thrown without reaching the finally
            // block.
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                // All data goes to this procedure as parameters, so nothing from the order is put
                // into the SQL text.
                cmd.CommandText = "[dbo].[CreateOrder]";

                // Header table with exactly one row for the order. Columns are added by name only,
                // so DataTable types each of them as string. Adding, removing or moving a column
                // here must be matched by a value at the same place in Rows.Add below, and by what
                // the procedure's table parameter expects, because table-valued parameters are
                // matched by position.
                var orders = new DataTable("Order");
                orders.Columns.Add("OrderNumberPrefix");
                orders.Columns.Add("CustomerID");
                orders.Columns.Add("UserID");
                orders.Columns.Add("InvoiceRecipient");
                orders.Columns.Add("InvoiceAddress");
                orders.Columns.Add("InvoiceAddress2");
                orders.Columns.Add("InvoiceAddress3");
                orders.Columns.Add("InvoiceCity");
                orders.Columns.Add("InvoicePostalCode");
                orders.Columns.Add("InvoiceCountry");
                orders.Columns.Add("DeliveryRecipient");
                orders.Columns.Add("DeliveryAddress");
                orders.Columns.Add("DeliveryAddress2");
                orders.Columns.Add("DeliveryAddress3");
                orders.Columns.Add("DeliveryCity");
                orders.Columns.Add("DeliveryPostalCode");
                orders.Columns.Add("DeliveryCountry");
                orders.Columns.Add("DeliveryCompanyName");
                orders.Columns.Add("DeliveryPhoneNumber");
                orders.Columns.Add("DeliveryEmail");
                orders.Columns.Add("DeliveryInstructions");
                orders.Columns.Add("VAT");
                orders.Columns.Add("Email");
                orders.Columns.Add("PhoneNumber");
                orders.Columns.Add("Comment");
                orders.Columns.Add("PaymentTypeID");
                orders.Columns.Add("PaymentTermID");
                orders.Columns.Add("OrderAmount");
                orders.Columns.Add("CurrencyID");
                orders.Columns.Add("OrderFileName");
                orders.Columns.Add("ePayTxnID");
                orders.Columns.Add("ePayOrderID");
                orders.Columns.Add("ePayAmmount");
                orders.Columns.Add("ePayCurrency");
                orders.Columns.Add("ePayDate");
                orders.Columns.Add("ePayTime");
                orders.Columns.Add("ePayTxnFee");
                orders.Columns.Add("ePayPaymentType");
                orders.Columns.Add("ePayCardNo");
                orders.Columns.Add("ePayFraud");
                orders.Columns.Add("ePayPayerCountry");
                orders.Columns.Add("ePayIssuerCountry");
                orders.Columns.Add("ePayHash");
                orders.Columns.Add("VATPercentage");
                orders.Columns.Add("LanguageCode");
                orders.Columns.Add("UserCompanyName");
                orders.Columns.Add("Purchaseorderno");
                orders.Columns.Add("AdjustedAmount");
                orders.Columns.Add("InvoiceRecipientEmail");
                orders.Columns.Add("InvoicePhoneNumber");

                // Rows.Add fills columns by position. More values than columns throws, and too few
                // leaves the trailing columns at their defaults. Only Comment and OrderFileName go
                // through Utils.EmptyString2DBNull, and the other strings go in as they are. The
                // thirteen nulls fill the thirteen ePay columns, ePayTxnID through ePayHash, so a
                // new order carries no payment data. A null in Rows.Add becomes DBNull in the row.
                orders.Rows.Add(order.OrderNumberPrefix,
                    order.CustomerID,
                    order.UserID,
                    order.InvoiceRecipient,
                    order.InvoiceAddress,
                    order.InvoiceAddress2,
                    order.InvoiceAddress3,
                    order.InvoiceCity,
                    order.InvoicePostalCode,
                    order.InvoiceCountry,
                    order.DeliveryRecipient,
                    order.DeliveryAddress,
                    order.DeliveryAddress2,
                    order.DeliveryAddress3,
                    order.DeliveryCity,
                    order.DeliveryPostalCode,
                    order.DeliveryCountry,
                    order.DeliveryCompanyName,
                    order.DeliveryPhoneNumber,
                    order.DeliveryEmail,
                    order.DeliveryInstructions,
                    order.VAT,
                    order.Email,
                    order.PhoneNumber,
                    Utils.EmptyString2DBNull(order.Comment),
                    order.PaymentTypeID,
                    order.PaymentTermID,
                    order.OrderAmount,
                    order.CurrencyID,
                    Utils.EmptyString2DBNull(order.OrderFileName),
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    order.VATPercentage,
                    order.LanguageCode,
                    order.UserCompanyName,
                    order.Purchaseorderno,
                    order.AdjustedAmount,
                    order.InvoiceRecipientEmail,
                    order.InvoicePhoneNumber
                    );

                // AddWithValue alone would not mark a DataTable as table-valued, so the next line
                // sets SqlDbType.Structured explicitly.
                var orderTableParameter = cmd.Parameters.AddWithValue("OrderTableParameter", orders);
                orderTableParameter.SqlDbType = SqlDbType.Structured;

                // When OrderItems is null, none of the six child tables is built or added as a
                // parameter, so the procedure gets only the header table. When OrderItems is an
                // empty list, all six tables are still sent, with no rows.
                if (order.OrderItems != null)
                {
                    // One row per order item. The UID column holds a GUID string made in the loop,
                    // and the logo, option, additional-cost and governmental-cost tables point
                    // back to it through their ParentUID column. This works because the items have
                    // no OrderItemID before the procedure inserts them.
                    DataTable orderItems = new DataTable("OrderItems");
                    orderItems.Columns.Add("ProductID");
                    orderItems.Columns.Add("DeliveryDate");
                    orderItems.Columns.Add("ProductionLineID");
                    orderItems.Columns.Add("Quantity");
                    orderItems.Columns.Add("isTransportationFree");
                    orderItems.Columns.Add("TransportationCost");
                    orderItems.Columns.Add("TransportationHandlingCost");
                    orderItems.Columns.Add("Comment");
                    orderItems.Columns.Add("ProductColorID");
                    orderItems.Columns.Add("ProductSizeID");
                    orderItems.Columns.Add("UID");
                    orderItems.Columns.Add("isEmailLogoLater");
                    orderItems.Columns.Add("isSampleWithoutLogo");
                    orderItems.Columns.Add("isSampleWithLogo");
                    orderItems.Columns.Add("isExpressOrder");
                    orderItems.Columns.Add("LogoGUID");
                    orderItems.Columns.Add("ShoppingCartItemID");  
                    orderItems.Columns.Add("TransportationServiceType");
                    orderItems.Columns.Add("TransportationOrganisation");
                    orderItems.Columns.Add("TransportationOriginAddress");
                    orderItems.Columns.Add("TransportationOriginCity");
                    orderItems.Columns.Add("TransportationOriginPostalCode");
                    orderItems.Columns.Add("TransportationOriginCountry");
                    orderItems.Columns.Add("TransportationOriginPhoneNumber");
                    orderItems.Columns.Add("TransportationOriginPersonName");
                    orderItems.Columns.Add("TransportationOriginCompanyName");
                    orderItems.Columns.Add("AdjustedProductPrice");
                    orderItems.Columns.Add("IsPickupatWarehouse");
                    orderItems.Columns.Add("UpdatedTransportationCost");
                    orderItems.Columns.Add("AdditionalTransporationCost");
                    orderItems.Columns.Add("InternalNote");
                    orderItems.Columns.Add("ShippingMethod");
                    orderItems.Columns.Add("OrderitemCustomFee");
                    orderItems.Columns.Add("EstimatedArrivalDate");
                    orderItems.Columns.Add("ShippingFee");
                    orderItems.Columns.Add("ProductAmount");

                    // Logos reference their item through ParentUID. Each logo also gets its own
                    // UID, which its colors use as their ParentUID, giving a second level of
                    // linking inside this one call.
                    DataTable orderLogos = new DataTable("OrderLogos");
                    orderLogos.Columns.Add("NumberOfColors");
                    orderLogos.Columns.Add("LogoTypeID");
                    orderLogos.Columns.Add("LogoPositionID");
                    orderLogos.Columns.Add("LogoMaxAreaID");
                    orderLogos.Columns.Add("FileName");
                    orderLogos.Columns.Add("LogoPositionComment");
                    orderLogos.Columns.Add("Comment");
                    orderLogos.Columns.Add("isEmailLogoLater");
                    orderLogos.Columns.Add("ParentUID");
                    orderLogos.Columns.Add("UID"); //Logo Layer UID

                    // Colors point to a logo layer UID, not to an item UID.
                    DataTable orderLogoColors = new DataTable("OrderLogoColors");
                    orderLogoColors.Columns.Add("Color");
                    orderLogoColors.Columns.Add("ParentUID");

                    // Holds one chosen option per product property, linked to the item's UID.
                    DataTable orderItemsProductsOptions = new DataTable("OrderItems_ProductOptions_");
                    orderItemsProductsOptions.Columns.Add("ProductOptionID");
                    orderItemsProductsOptions.Columns.Add("ParentUID");

                    // The option column may be null; see the else branch in the loop.
                    DataTable orderItemsProductAdditionalCost = new DataTable("OrderItems_ProductsAdditionalCosts_");
                    orderItemsProductAdditionalCost.Columns.Add("ProductAdditionalCostID");
                    orderItemsProductAdditionalCost.Columns.Add("ProductAdditionalCostTypeID");
                    orderItemsProductAdditionalCost.Columns.Add("ProductAdditionalCostOptionID");
                    orderItemsProductAdditionalCost.Columns.Add("ParentUID");
                    //Governmental fee
                    DataTable orderItemsProductGovernmentalCost = new DataTable("OrderItems_ProductsGovernmentalCosts_");
                    // Unlike the other child tables, this one has no option column and carries one
                    // row per governmental cost entry as given.
                    orderItemsProductGovernmentalCost.Columns.Add("ProductGovernmentalCostID");
                    orderItemsProductGovernmentalCost.Columns.Add("ProductAdditionalCostTypeID");
                    orderItemsProductGovernmentalCost.Columns.Add("ParentUID");

                    // The items are walked in list order. Each pass adds one item row and then the
                    // rows of its children, all tagged with the same orderUID.
                    foreach (Models.OrderItem item in order.OrderItems)
                    {
                        // A fresh GUID for every item, so two items with the same ProductID still
                        // get separate child rows. The value only needs to be unique within this
                        // call.
                        var orderUID = Guid.NewGuid().ToString();
                        // Values follow the 36 item columns in order. Null isSampleWithoutLogo,
                        // isSampleWithLogo and IsPickupatWarehouse become false, while
                        // isEmailLogoLater and isExpressOrder are passed as they are, null
                        // included.
                        orderItems.Rows.Add(item.ProductID,
                                            item.DeliveryDate,
                                            item.ProductionLineID,
                                            item.OrderedQuantity,
                                            item.isTransportationFree,
                                            item.OrderItemTransportationCost,
                                            item.OrderItemTransportationHandlingCost,
                                            Utils.EmptyString2DBNull(item.Comment),
                                            item.ProductColorID,
                                            item.ProductSizeID,
                                            orderUID, //UID
                                            item.isEmailLogoLater,
                                            item.isSampleWithoutLogo == null ? false : item.isSampleWithoutLogo,
                                            item.isSampleWithLogo == null ? false : item.isSampleWithLogo,
                                            item.isExpressOrder,
                                            item.LogoGUID,
                                            item.ShoppingCartItemID,
                                            item.TransportationServiceType,
                                            item.TransportationOrganisation,
                                            item.TransportationOriginAddress,
                                            item.TransportationOriginCity,
                                            item.TransportationOriginPostalCode,
                                            item.TransportationOriginCountry,
                                            item.TransportationOriginPhoneNumber,
                                            item.TransportationOriginPersonName,
                                            item.TransportationOriginCompanyName,
                                            item.AdjustedProductPrice,
                                            item.IsPickupatWarehouse == null ? false : item.IsPickupatWarehouse,
                                            item.UpdatedTransportationCost,
                                            item.AdditionalTransporationCost,
                                            item.InternalNote,
                                            item.ShippingMethod,
                                            item.OrderitemCustomFee,
                                            item.EstimatedArrivalDate,
                                            item.ShippingFee,
                                            item.ProductAmount
                                            );

                        // Items with no OrderLogos add no logo or color rows.
                        if (item.OrderLogos != null)
                        {
                            foreach (Models.OrderLogo l in item.OrderLogos)
                            {
                                // Made per logo, so colors attach to the right layer even when an
                                // item has several logos.
                                var orderLayerUID = Guid.NewGuid().ToString();
                                // The ninth and tenth values are the item's orderUID (ParentUID)
                                // and this logo's layer UID (UID), in the same order as the
                                // columns declared above.
                                orderLogos.Rows.Add(
                                    l.NumberOfColors,
                                    l.LogoTypeID,
                                    l.LogoPositionID,
                                    l.LogoMaxAreaID,
                                    Utils.EmptyString2DBNull(l.FileName),
                                    Utils.EmptyString2DBNull(l.LogoPositionComment),
                                    Utils.EmptyString2DBNull(l.Comment),
                                    l.isEmailLogoLater,
                                    orderUID, //ParentUID 
                                    orderLayerUID  //LayerUID 
                                    );

                                if (l.OrderLogoColors != null)
                                {
                                    foreach (Models.OrderLogoColor lc in l.OrderLogoColors)
                                    {
                                        // Each color is stored only with its layer UID. Two logos
                                        // with the same color give two rows with different
                                        // parents.
                                        orderLogoColors.Rows.Add(lc.Color, orderLayerUID);
                                    }
                                }

                            }
                        }

                        // Only properties with at least one option produce a row, and the property
                        // ID itself is not sent.
                        if (item.ProductProperties != null)
                        {
                            foreach (Models.OrderItem_ProductProperty op in item.ProductProperties)
                            {
                                if (op.ProductOptions != null && op.ProductOptions.Count > 0)
                                {
                                    // Only the first option in the list is used; any further
                                    // options are dropped. For example, a property with options
                                    // [7, 9] gives one row with ProductOptionID 7.
                                    orderItemsProductsOptions.Rows.Add(op.ProductOptions[0].ProductOptionID, orderUID);
                                }
                            }
                        }

                        // Unlike product properties, every additional cost gives a row, whether or
                        // not it has an option.
                        if (item.ProductAdditionalCosts != null)
                        {
                            foreach (Models.OrderItem_ProductAdditionalCost oac in item.ProductAdditionalCosts)
                            {
                                if (oac.ProductAdditionalCostOptions != null && oac.ProductAdditionalCostOptions.Count > 0)
                                {
                                    // Only the first option's ID is taken when options exist.
                                    orderItemsProductAdditionalCost.Rows.Add(oac.ProductAdditionalCostID, oac.ProductAdditionalCostTypeID, oac.ProductAdditionalCostOptions[0].ProductAdditionalCostOptionID, orderUID);
                                }
                                else
                                {
                                    // With no options, or a null options list, the option column
                                    // is sent as null (DBNull) and the cost itself is kept.
                                    orderItemsProductAdditionalCost.Rows.Add(oac.ProductAdditionalCostID, oac.ProductAdditionalCostTypeID, null, orderUID);
                                }
                            }
                        }

                        if (item.ProductGovernmentalCosts != null)
                        {
                            foreach (Models.OrderItem_ProductGovernmentalCost oac in item.ProductGovernmentalCosts)
                            {
                                // The row carries the governmental cost ID, its cost type and the
                                // parent item UID.
                                orderItemsProductGovernmentalCost.Rows.Add(oac.ProductGovernmentalCostID, oac.ProductAdditionalCostTypeID, orderUID);
                            }
                        }
                    }

                    // The item table is sent as CardOrderItemsTableParameter, while the other
                    // parameter names match their table names more closely. These names must match
                    // the procedure's parameters exactly.
                    var orderItemsTableParameter = cmd.Parameters.AddWithValue("CardOrderItemsTableParameter", orderItems);
                    orderItemsTableParameter.SqlDbType = SqlDbType.Structured;

                    var orderLogosTableParameter = cmd.Parameters.AddWithValue("OrderLogosTableParameter", orderLogos);
                    orderLogosTableParameter.SqlDbType = SqlDbType.Structured;

                    var orderLogoColorsTableParameter = cmd.Parameters.AddWithValue("OrderLogoColorsTableParameter", orderLogoColors);
                    orderLogoColorsTableParameter.SqlDbType = SqlDbType.Structured;

                    var productOptionsTableParameter = cmd.Parameters.AddWithValue("ProductOptionsTableParameter", orderItemsProductsOptions);
                    productOptionsTableParameter.SqlDbType = SqlDbType.Structured;

                    var productAdditionalCostsTableParameter = cmd.Parameters.AddWithValue("ProductAdditionalCostsTableParameter", orderItemsProductAdditionalCost);
                    productAdditionalCostsTableParameter.SqlDbType = SqlDbType.Structured;

                    var productGovernmentalCostsTableParameterv = cmd.Parameters.AddWithValue("ProductGovernmentalCostsTableParameter", orderItemsProductGovernmentalCost);
                    productGovernmentalCostsTableParameterv.SqlDbType = SqlDbType.Structured;
                }
                // Output parameter that the procedure fills with the new order's ID. It is read
                // back after ExecuteNonQuery.
                SqlParameter oid = cmd.Parameters.Add(new SqlParameter("OrderID", SqlDbType.Int));
                oid.Direction = ParameterDirection.Output;
                // These four scalar parameters are added whether or not there are items, and they
                // take their values straight from the order.
                cmd.Parameters.Add(new SqlParameter("ProductAmount", order.ProductAmount));
                cmd.Parameters.Add(new SqlParameter("@RewardId", order.RewardIds));
                cmd.Parameters.Add(new SqlParameter("@PackingType", order.PackingType));
                cmd.Parameters.Add(new SqlParameter("@DeliveryAddressType", order.DeliveryAddressType));
                // Runs the whole insert in one round trip. Any grouping of the header and child
                // rows into one unit is up to the procedure.
                cmd.ExecuteNonQuery();

                // A DBNull output, for example when the procedure returns without assigning
                // OrderID, is mapped to null rather than thrown.
                orderID = Convert.IsDBNull(oid.Value) ? (Nullable<int>)null : (int?)oid.Value;
            }
            catch (Exception ex)
            {
                // Any exception from the command goes to the caller. The finally block still
                // closes the connection first.
                throw ex;
            }
            finally
            {
                // Runs on success and on failure, so every connection opened above is handed back
                // to CloseConnection.
                CloseConnection(conn);
            }

            // Null here means either a null order or no ID from the procedure; the caller cannot
            // tell which from the value alone.
            return orderID;
        }
        #endregion

        #region updateOrder
        /// <summary>
        /// Sends changes for an existing order, its items, properties, logos and logo colors to
        /// UpdateOrder, each change tagged with an Action. It returns true only when the
        /// procedure's return value is 1. When onlyRecalculateTransportationCosts is true, order
        /// may be null, and then every table is sent with no rows.
        /// </summary>
        public bool updateOrder(int orderID, Models.OrderUpdate order, Boolean onlyRecalculateTransportationCosts)
        {
            // Rejects a null order only for a full update. A pure recalculation is allowed to go
            // ahead without one.
            if (order == null && onlyRecalculateTransportationCosts == false)
            {
                return false;
            }

            // Stays 0 unless the procedure returns, so any early failure ends in false or an
            // exception, never true.
            int ret = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrder]";
                cmd.Parameters.Add(new SqlParameter("OrderID", orderID));
                // The bool is sent as 1 or 0 rather than as a bool parameter.
                cmd.Parameters.Add(new SqlParameter("OnlyRecalculateTransportationCosts", onlyRecalculateTransportationCosts == true ? 1 : 0));


                // One-row header table, typed as string per column like the tables in createOrder,
                // and matched by position. Its column set differs from createOrder's, for example
                // LastUpdatedByUserID, Action and ChangeVATForDeliveryCompany.
                var orderUpdate = new DataTable("Order");
                orderUpdate.Columns.Add("UserCompanyName");
                orderUpdate.Columns.Add("InvoiceRecipient");
                orderUpdate.Columns.Add("InvoiceAddress");
                orderUpdate.Columns.Add("InvoiceAddress2");
                orderUpdate.Columns.Add("InvoiceAddress3");
                orderUpdate.Columns.Add("InvoiceCity");
                orderUpdate.Columns.Add("InvoicePostalCode");
                orderUpdate.Columns.Add("InvoiceCountry");
                orderUpdate.Columns.Add("DeliveryRecipient");
                orderUpdate.Columns.Add("DeliveryAddress");
                orderUpdate.Columns.Add("DeliveryAddress2");
                orderUpdate.Columns.Add("DeliveryAddress3");
                orderUpdate.Columns.Add("DeliveryCity");
                orderUpdate.Columns.Add("DeliveryPostalCode");
                orderUpdate.Columns.Add("DeliveryCountry");
                orderUpdate.Columns.Add("DeliveryCompanyName");
                orderUpdate.Columns.Add("DeliveryPhoneNumber");
                orderUpdate.Columns.Add("DeliveryEmail");
                orderUpdate.Columns.Add("DeliveryInstructions");
                orderUpdate.Columns.Add("VAT");
                orderUpdate.Columns.Add("Email");
                orderUpdate.Columns.Add("PhoneNumber");
                orderUpdate.Columns.Add("PaymentTypeID");
                orderUpdate.Columns.Add("LastUpdatedByUserID");
                orderUpdate.Columns.Add("AdjustedAmount");
                orderUpdate.Columns.Add("Purchaseorderno");
                orderUpdate.Columns.Add("UserID");
                orderUpdate.Columns.Add("UserName");
                orderUpdate.Columns.Add("UserEmail");
                orderUpdate.Columns.Add("UserPhoneNumber");
                orderUpdate.Columns.Add("EANNumber");
                orderUpdate.Columns.Add("Action");
                orderUpdate.Columns.Add("InvoiceEmail");
                orderUpdate.Columns.Add("InvoicePhoneNumber");
                // Filled from app configuration, not from the order.
                orderUpdate.Columns.Add("ChangeVATForDeliveryCompany");

                // With a null order the header table keeps zero rows but is still sent below.
                if (order != null)
                {
                    // InvoiceRecipientEmail goes into the InvoiceEmail column, so these names
                    // differ between the model and the table. The last value reads
                    // AppSettings["VAT_NA_TransportationOrganisation"] and calls ToString, so a
                    // missing key throws NullReferenceException whenever an order is given.
                    orderUpdate.Rows.Add(order.UserCompanyName,
                                         order.InvoiceRecipient,
                                         order.InvoiceAddress,
                                         order.InvoiceAddress2,
                                         order.InvoiceAddress3,
                                         order.InvoiceCity,
                                         order.InvoicePostalCode,
                                         order.InvoiceCountry,
                                         order.DeliveryRecipient,
                                         order.DeliveryAddress,
                                         order.DeliveryAddress2,
                                         order.DeliveryAddress3,
                                         order.DeliveryCity,
                                         order.DeliveryPostalCode,
                                         order.DeliveryCountry,
                                         order.DeliveryCompanyName,
                                         order.DeliveryPhoneNumber,
                                         order.DeliveryEmail,
                                         order.DeliveryInstructions,
                                         order.VAT,
                                         order.Email,
                                         order.PhoneNumber,
                                         order.PaymentTypeID,
                                         order.LastUpdatedByUserID,
                                         order.AdjustedAmount,
                                         order.Purchaseorderno,
                                         order.UserID,
                                         order.UserName,
                                         order.UserEmail,
                                         order.UserPhoneNumber,
                                         order.EANNumber,
                                         order.Action,
                                         order.InvoiceRecipientEmail,
                                         order.InvoicePhoneNumber,
                                         ConfigurationManager.AppSettings["VAT_NA_TransportationOrganisation"].ToString());
                }
                
                // Sent whether or not it has a row.
                var orderTableParameter = cmd.Parameters.AddWithValue("OrderTableParameter", orderUpdate);
                orderTableParameter.SqlDbType = SqlDbType.Structured;

                // Existing items are identified by OrderItemID. The Action column tells the
                // procedure what to do with each row.
                DataTable orderItems = new DataTable("OrderItems");
                orderItems.Columns.Add("OrderItemID");
                orderItems.Columns.Add("Quantity");
                orderItems.Columns.Add("DiscountPercentage");
                orderItems.Columns.Add("ProductColorID");
                orderItems.Columns.Add("ProductSizeID");
                orderItems.Columns.Add("TransportationCost");
                orderItems.Columns.Add("HandlingCost");
                orderItems.Columns.Add("AdjustedProductPrice");
                orderItems.Columns.Add("UpdatedTransportationCost");
                orderItems.Columns.Add("AdditionalTransporationCost");
                orderItems.Columns.Add("ShippingFee");
                orderItems.Columns.Add("OrderitemCustomFee");
                orderItems.Columns.Add("ShippingMethod");
                orderItems.Columns.Add("Action");
                orderItems.Columns.Add("AdjustedCostPrice");
                orderItems.Columns.Add("ApplyCostPriceToPL");


                // Links each chosen option to its item by OrderItemID, since the items already
                // exist. createOrder needs GUIDs for this instead.
                DataTable orderItemsProductsProperties = new DataTable("OrderProperties");
                orderItemsProductsProperties.Columns.Add("OrderItemID");
                orderItemsProductsProperties.Columns.Add("ProductPropertyID");
                orderItemsProductsProperties.Columns.Add("ProductOptionID");
                orderItemsProductsProperties.Columns.Add("Action");

                // Logos carry both their own OrderLogoID and the owning OrderItemID, plus a layer
                // UID for the colors.
                DataTable orderLogos = new DataTable("OrderLogos");
                orderLogos.Columns.Add("OrderLogoID");
                orderLogos.Columns.Add("OrderItemID");
                orderLogos.Columns.Add("NumberOfColors");
                orderLogos.Columns.Add("LogoTypeID");
                orderLogos.Columns.Add("LogoPositionID");
                orderLogos.Columns.Add("LogoMaxAreaID");
                orderLogos.Columns.Add("FileName");
                orderLogos.Columns.Add("LogoPositionComment");
                orderLogos.Columns.Add("Comment");
                orderLogos.Columns.Add("UID"); //Logo Layer UID  
                orderLogos.Columns.Add("Action");

                // Colors are linked to their logo both by OrderLogoID and by the layer UID in
                // ParentUID.
                DataTable orderLogoColors = new DataTable("OrderLogoColors");
                orderLogoColors.Columns.Add("OrderLogoColorID");
                orderLogoColors.Columns.Add("OrderLogoID");
                orderLogoColors.Columns.Add("Color");
                orderLogoColors.Columns.Add("ParentUID");
                orderLogoColors.Columns.Add("Action");

                // Items can come from two places, each suborder's OrderItems and the order's own
                // OrderItems. Both feed the same four tables, and the two blocks below build rows
                // the same way, so a change to one must be copied to the other.
                if (order != null)
                {
                    // A null Suborders list, or a suborder with null OrderItems, simply adds
                    // nothing.
                    if (order.Suborders != null)
                    {
                        foreach (Models.SuborderUpdate o in order.Suborders)
                        {
                            if (o.OrderItems != null)
                            {
                                foreach (Models.OrderItemUpdate item in o.OrderItems)
                                {
                                    // Values follow the 16 item columns in order, Action and the
                                    // two cost-price fields included.
                                    orderItems.Rows.Add(item.OrderItemID,
                                                       item.OrderedQuantity,
                                                       item.DiscountPercentage,
                                                       item.ProductColorID,
                                                       item.ProductSizeID,
                                                       item.OrderItemTransportationCost,
                                                       item.OrderItemTransportationHandlingCost,
                                                       item.AdjustedProductPrice,
                                                       item.UpdatedTransportationCost,
                                                       item.AdditionalTransporationCost,
                                                       item.ShippingFee,
                                                       item.OrderitemCustomFee,
                                                       item.ShippingMethod,
                                                       item.Action,
                                                       item.AdjustedCostPrice,
                                                       item.ApplyCostPriceToPL);

                                    // As in createOrder, only the first option of each property is
                                    // sent. Here it also carries that option's own Action.
                                    if (item.ProductProperties != null)
                                    {
                                        foreach (Models.OrderItem_ProductProperty op in item.ProductProperties)
                                        {
                                            if (op.ProductOptions != null && op.ProductOptions.Count > 0)
                                            {
                                                orderItemsProductsProperties.Rows.Add(item.OrderItemID,
                                                                                      op.ProductPropertyID,
                                                                                      op.ProductOptions[0].ProductOptionID,
                                                                                      op.ProductOptions[0].Action);
                                            }
                                        }
                                    }

                                    if (item.OrderLogos != null)
                                    {
                                        foreach (Models.OrderLogo l in item.OrderLogos)
                                        {
                                            // A new GUID per logo, used only to tie its color rows
                                            // to it within this call.
                                            var orderLayerUID = Guid.NewGuid().ToString();
                                            orderLogos.Rows.Add(l.OrderLogoID,
                                                                item.OrderItemID,
                                                                l.NumberOfColors,
                                                                l.LogoTypeID,
                                                                l.LogoPositionID,
                                                                l.LogoMaxAreaID,
                                                                Utils.EmptyString2DBNull(l.FileName),
                                                                Utils.EmptyString2DBNull(l.LogoPositionComment),
                                                                Utils.EmptyString2DBNull(l.Comment),
                                                                orderLayerUID, //LayerUID
                                                                l.Action);

                                            // A logo with no colors list adds no color rows.
                                            if (l.OrderLogoColors != null)
                                            {
                                                foreach (Models.OrderLogoColor lc in l.OrderLogoColors)
                                                {
                                                    //update all items when the parent item is deleted
                                                    if (l.Action == Models.ActionOptions.Delete) lc.Action = Models.ActionOptions.Delete;
                                                    // A logo marked Delete sets every one of its colors
                                                    // to Delete before the row is added. This changes
                                                    // the caller's OrderLogoColor objects, not only the
                                                    // rows sent. OrderLogoID comes from the parent logo,
                                                    // so a new logo's colors carry whatever ID that logo
                                                    // holds.
                                                    orderLogoColors.Rows.Add(lc.OrderLogoColorID,
                                                                            l.OrderLogoID,
                                                                            lc.Color,
                                                                            orderLayerUID,//ParentUID
                                                                            lc.Action);
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Top-level items go into the same tables after the suborder items, so the
                    // item table holds suborder rows first.
                    if (order.OrderItems != null)
                    {
                        foreach (Models.OrderItemUpdate item in order.OrderItems)
                        {
                            // Same 16 values in the same order as the suborder block above.
                            orderItems.Rows.Add(item.OrderItemID,
                                               item.OrderedQuantity,
                                               item.DiscountPercentage,
                                               item.ProductColorID,
                                               item.ProductSizeID,
                                               item.OrderItemTransportationCost,
                                               item.OrderItemTransportationHandlingCost,
                                               item.AdjustedProductPrice,
                                               item.UpdatedTransportationCost,
                                               item.AdditionalTransporationCost,
                                               item.ShippingFee,
                                               item.OrderitemCustomFee,
                                               item.ShippingMethod,
                                               item.Action,
                                               item.AdjustedCostPrice,
                                               item.ApplyCostPriceToPL);

                            if (item.ProductProperties != null)
                            {
                                foreach (Models.OrderItem_ProductProperty op in item.ProductProperties)
                                {
                                    if (op.ProductOptions != null && op.ProductOptions.Count > 0)
                                    {
                                        orderItemsProductsProperties.Rows.Add(item.OrderItemID,
                                                                              op.ProductPropertyID,
                                                                              op.ProductOptions[0].ProductOptionID,
                                                                              op.ProductOptions[0].Action);
                                    }
                                }
                            }

                            // Same logo and color handling as the suborder block, including the
                            // Delete cascade onto the colors.
                            if (item.OrderLogos != null)
                            {
                                foreach (Models.OrderLogo l in item.OrderLogos)
                                {
                                    var orderLayerUID = Guid.NewGuid().ToString();
                                    orderLogos.Rows.Add(l.OrderLogoID,
                                                        item.OrderItemID,
                                                        l.NumberOfColors,
                                                        l.LogoTypeID,
                                                        l.LogoPositionID,
                                                        l.LogoMaxAreaID,
                                                        Utils.EmptyString2DBNull(l.FileName),
                                                        Utils.EmptyString2DBNull(l.LogoPositionComment),
                                                        Utils.EmptyString2DBNull(l.Comment),
                                                        orderLayerUID, //LayerUID
                                                        l.Action);

                                    if (l.OrderLogoColors != null)
                                    {
                                        foreach (Models.OrderLogoColor lc in l.OrderLogoColors)
                                        {
                                            //update all items when the parent item is deleted
                                            if (l.Action == Models.ActionOptions.Delete) lc.Action = Models.ActionOptions.Delete;
                                            // The fourth value is the layer UID generated just
                                            // above, the same link the suborder block uses.
                                            orderLogoColors.Rows.Add(lc.OrderLogoColorID,
                                                                     l.OrderLogoID,
                                                                     lc.Color,
                                                                     orderLayerUID,//LogoUID
                                                                     lc.Action);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }



                // All four child tables are sent every time, empty or not. This differs from
                // createOrder, which leaves its child tables out when there are no items.
                var orderItemsTableParameter = cmd.Parameters.AddWithValue("OrderItemsTableParameter", orderItems);
                orderItemsTableParameter.SqlDbType = SqlDbType.Structured;

                var orderItemsProductsPropertiesTableParameter = cmd.Parameters.AddWithValue("OrderItemsProductPropertiesTableParameter", orderItemsProductsProperties);
                orderItemsProductsPropertiesTableParameter.SqlDbType = SqlDbType.Structured;

                var orderLogosTableParameter = cmd.Parameters.AddWithValue("OrderLogosTableParameter", orderLogos);
                orderLogosTableParameter.SqlDbType = SqlDbType.Structured;

                var orderLogoColorsTableParameter = cmd.Parameters.AddWithValue("OrderLogoColorsTableParameter", orderLogoColors);
                orderLogoColorsTableParameter.SqlDbType = SqlDbType.Structured;

                // Reads the procedure's RETURN value, which is distinct from any result set or
                // output parameter.
                SqlParameter retParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retParameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                // Cast to int after execution. The procedure's RETURN value must be an int here.
                ret = (int)retParameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // Only a return code of 1 counts as success; 0 or any other code gives false.
            return ret == 1;
        }
        #endregion

        #region authorizeOrder
        /// <summary>
        /// Named integer codes. authorizeOrder below returns the raw int and never converts it to
        /// this enum.
        /// </summary>
        public enum AuthorizeOrderStatus
        {
            OK = 1,
            ACTIVEBUDGETBEFORECARDPAYMENTTYPE = 2
        }

        /// <summary>
        /// Enum with one member, PROFORMAINVOICE with value 1. It is not used by the methods here.
        /// </summary>
        public enum eOrderStatus
        {
            PROFORMAINVOICE = 1
        }

        /// <summary>
        /// Enum with one member, ACTIVEBUDGET with value 5. It is not used by the methods here; a
        /// caller can pass its value as PaymentTypeID.
        /// </summary>
        public enum eOrderPaymentTypeID
        {
            ACTIVEBUDGET = 5
        }

        /// <summary>
        /// Sends the payment details for an existing order to AuthorizeOrder and returns the
        /// procedure's raw return code. It returns 0 without touching the database when ePay is
        /// null.
        /// </summary>
        public int authorizeOrder(int orderID, Models.ePay ePay, Int32? PaymentTypeID = null)
        {
            // 0 is not a member of AuthorizeOrderStatus, so callers comparing against OK (1) treat
            // this case as not authorized.
            if (ePay == null)
            {
                return 0;
            }

            int ret = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AuthorizeOrder]";
                cmd.Parameters.Add(new SqlParameter("OrderID", orderID));
                // PaymentTypeID is added only when it has a value. Without it the parameter is
                // left out entirely, rather than sent as null.
                if (PaymentTypeID.HasValue) cmd.Parameters.Add(new SqlParameter("PaymentTypeID", PaymentTypeID));

                // One-row table with the thirteen ePay fields that createOrder left null, plus
                // three flags. It is matched by position like the other tables.
                var updateOrderEPayInfo = new DataTable("ePay");
                updateOrderEPayInfo.Columns.Add("ePayTxnID");
                updateOrderEPayInfo.Columns.Add("ePayOrderID");
                updateOrderEPayInfo.Columns.Add("ePayAmmount");
                updateOrderEPayInfo.Columns.Add("ePayCurrency");
                updateOrderEPayInfo.Columns.Add("ePayDate");
                updateOrderEPayInfo.Columns.Add("ePayTime");
                updateOrderEPayInfo.Columns.Add("ePayTxnFee");
                updateOrderEPayInfo.Columns.Add("ePayPaymentType");
                updateOrderEPayInfo.Columns.Add("ePayCardNo");
                updateOrderEPayInfo.Columns.Add("ePayFraud");
                updateOrderEPayInfo.Columns.Add("ePayPayerCountry");
                updateOrderEPayInfo.Columns.Add("ePayIssuerCountry");
                updateOrderEPayInfo.Columns.Add("ePayHash");
                updateOrderEPayInfo.Columns.Add("changePaymentToInvoice");
                updateOrderEPayInfo.Columns.Add("deleteShoppingCartItems");
                updateOrderEPayInfo.Columns.Add("setItemsToAccepted");

                // The string payment fields go through Utils.EmptyString2DBNull, while amount,
                // currency, fee, payment type and fraud go in as they are. Each of the three flags
                // turns null into false, so the procedure never receives a null flag.
                updateOrderEPayInfo.Rows.Add(Utils.EmptyString2DBNull(ePay.ePayTxnID),
                                     Utils.EmptyString2DBNull(ePay.ePayOrderID),
                                     ePay.ePayAmmount,
                                     ePay.ePayCurrency,
                                     Utils.EmptyString2DBNull(ePay.ePayDate),
                                     Utils.EmptyString2DBNull(ePay.ePayTime),
                                     ePay.ePayTxnFee,
                                     ePay.ePayPaymentType,
                                     Utils.EmptyString2DBNull(ePay.ePayCardNo),
                                     ePay.ePayFraud,
                                     Utils.EmptyString2DBNull(ePay.ePayPayerCountry),
                                     Utils.EmptyString2DBNull(ePay.ePayIssuerCountry),
                                     Utils.EmptyString2DBNull(ePay.ePayHash),
                                     ePay.changePaymentToInvoice == null ? false : ePay.changePaymentToInvoice,
                                     ePay.deleteShoppingCartItems == null ? false : ePay.deleteShoppingCartItems,
                                     ePay.setItemsToAccepted == null ? false : ePay.setItemsToAccepted);

                // Structured must be set, or the DataTable would not be sent as a table-valued
                // parameter.
                var updateOrderEPayInfoTableParameter = cmd.Parameters.AddWithValue("ePayTableParameter", updateOrderEPayInfo);
                updateOrderEPayInfoTableParameter.SqlDbType = SqlDbType.Structured;

                // Return value parameter; its integer is passed back unchanged by this method.
                SqlParameter retParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retParameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                // Cast after execution, so the procedure's RETURN value must be an int.
                ret = (int)retParameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // Unlike updateOrder, the code is returned as it is rather than reduced to a bool, so
            // callers can tell different non-zero codes apart.
            return ret;
        }
        #endregion

        #region UpdateOrderPaymentAuthorizationStatus
        /// <summary>
        /// Sends a status code for one order to UpdateOrderPaymentAuthorizationStatus. It returns
        /// true only when the procedure returns 1.
        /// </summary>
        public bool UpdateOrderPaymentAuthorizationStatus(int orderID, string statusCode)
        {
            // A null or empty code returns false before any connection is opened.
            if (string.IsNullOrEmpty(statusCode))
            {
                return false;
            }

            int ret = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderPaymentAuthorizationStatus]";
                cmd.Parameters.Add(new SqlParameter("OrderID", orderID));
                // The code is passed as a plain string parameter; this method checks only that it
                // is non-empty.
                cmd.Parameters.Add(new SqlParameter("StatusCode", statusCode));

                SqlParameter retParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retParameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                // Read after execution, the same way as in updateOrder.
                ret = (int)retParameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // Any return code other than 1, including 0, gives false.
            return ret == 1;
        }
        #endregion
    }
}
