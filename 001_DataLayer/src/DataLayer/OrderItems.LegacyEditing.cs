/*
 * Reads and edits order items, their logos and their prices through SQL Server stored procedures.
 * Each public method opens its own connection with OpenConnection and hands it to CloseConnection
 * in a finally block, so the release runs after a throw as well. Readers turn rows into Order,
 * OrderItem and logo objects through the Fetch helpers; list loaders append to the caller's
 * collections, while single-row loaders keep what the last row produced. addOrderItem,
 * deleteOrderItem and updateOrderItemQuantity then reprice the item, either from its own quantity
 * or from the summed quantity of all items sharing its first logo, using ProductionLinePrices and
 * SingleCodePriceProduct. The shared-logo path writes the chosen print price for each item of that
 * group through UpdateOrderItemForLogoPrintPrice, which opens a further connection while the
 * caller's is still held.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Models;

namespace DataLayer
{
    public partial class OrderItems : BaseClass
    {
        /// <summary>
        /// Appends one OrderItem per row of GetOrderItemsForOrder to order.OrderItems, in the order
        /// the procedure returns them. The list must already exist and is not cleared, so calling
        /// twice on the same order duplicates its items. Only members of the passed Order change;
        /// the ref variable itself is never reassigned.
        /// </summary>
        public void getOrderItemsForOrder(ref Order order)
        {
            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                // Parameters are bound by name, so each SqlParameter name must match the
                // procedure's parameter name exactly; a misspelt name fails at execution, not at
                // compile time.
                cmd.CommandText = "[dbo].[GetOrderItemsForOrder]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderID", order.OrderID));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // FetchReader maps the current row to a new OrderItem each time; no row means
                    // no item is added.
                    order.OrderItems.Add(FetchReader(reader));
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
        }

        /// <summary>
        /// Same pattern as getOrderItemsForOrder, but for logos: each row of GetOrderLogosForOrder
        /// becomes one logo through FetchOrderLogoReader and is appended to order.OrderLogos
        /// without clearing it first.
        /// </summary>
        public void getOrderLogosForOrder(ref Order order)
        {
            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetOrderLogosForOrder]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderID", order.OrderID));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    order.OrderLogos.Add(FetchOrderLogoReader(reader));
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
        }

        /// <summary>
        /// Loads the items of many orders in a single round trip and spreads the rows over the
        /// Order objects already in the list, then loads their logos.
        /// </summary>
        public void getOrderItemsForOrdersInvoicing(ref List<Order> ordersToInvoice)
        {
            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetOrderItemsForOrdersInvoicing]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderIDs", String.Join<int>(",", ordersToInvoice.Select<Order, int>(o => o.OrderID))));

                // The OrderIDs parameter carries all IDs as one comma-separated string built by
                // String.Join, e.g. orders 5, 9 and 12 become "5,9,12"; an empty list sends an
                // empty string.
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // The OrderID column is cast straight to int, so it must be a non-null int.
                    // Each row is compared with every order in the list, so work grows as rows
                    // times orders; if one order appears twice in the list, each copy gets its own
                    // item object, because FetchReader runs once per match.
                    int OrderID = (int)reader["OrderID"];
                    foreach(Order order in ordersToInvoice)
                    {
                        if(order.OrderID == OrderID)
                        {
                            order.OrderItems.Add(FetchReader(reader));
                        }
                    }                    
                }
                reader.Close();

                // Logos are loaded for the same Order objects only after the item reader is
                // closed, still inside the try, so a failure there also goes through the catch and
                // the finally that releases conn.
                getOrderLogosForOrders(ref ordersToInvoice);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
        }

        /// <summary>
        /// Fills dto.OrderItems from GetOrderItemsByOrderID, appending without clearing, like
        /// getOrderItemsForOrder.
        /// </summary>
        public void getOrderItemsByOrderID(ref Order dto, bool validate = false)
        {
            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetOrderItemsByOrderID]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderID", dto.OrderID));
                // The Validate parameter is sent only when validate is true; with false the
                // procedure receives no Validate value at all.
                if (validate)
                    cmd.Parameters.Add(new SqlParameter("Validate", validate));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    dto.OrderItems.Add(FetchReader(reader));
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
        }

        /// <summary>
        /// Appends the logos of one item to oi.OrderLogos without clearing them. deleteOrderItem
        /// clears the list before calling this; updateOrderItemQuantity does not.
        /// </summary>
        public void getOrderLogosByOrderItemID(ref OrderItem oi)
        {
            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetOrderLogosByOrderItemID]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderItemID", oi.OrderItemID));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    oi.OrderLogos.Add(FetchOrderLogoReader(reader));
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
        }

        /// <summary>
        /// Inserts an item with AddOrderItem and then prices it. Only OrderID, ProducingCustomerID
        /// and ProductID are sent; when a row comes back, oi is replaced by the object FetchReader
        /// builds, so other fields of the incoming item are not carried over. Pricing reads
        /// oi.OrderLogos[0] with no count check, so after the fetch the item must hold at least one
        /// logo.
        /// </summary>
        public OrderItem addOrderItem(OrderItem oi, int CustomerID, int? ParentCustomerID)
        {
            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddOrderItem]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderID", oi.OrderID));
                cmd.Parameters.Add(new SqlParameter("ProducingCustomerID", oi.ProducingCustomerID));
                cmd.Parameters.Add(new SqlParameter("ProductID", oi.ProductID));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // With several rows the last one wins; with none, oi stays the caller's
                    // object.
                    oi = FetchReader(reader);
                }
                // After closing, the name is cut at the first % only when % sits at index 1 or
                // later, e.g. "Polo shirt %" becomes "Polo shirt"; a % at index 0 is left in
                // place, and a null ProductName throws here.
                reader.Close();

                // now go and set all the price information
                ProductionLinePrices plpDataLayer = new ProductionLinePrices();

                // this is a bit wierd but due to a defect in ASPSnippets.AutoComplete
                // it returns a % to search for products with
                if (oi.ProductName.IndexOf("%") > 0)
                    oi.ProductName = oi.ProductName.Substring(0, oi.ProductName.IndexOf("%")).Trim();


                // quantity for Fixed Logo prices
                oi.ProductionLineOrderedQuantityForFixedLogoProducts = plpDataLayer.getOrderedQuantityForProductionLineByProductionLineID
                    (oi.OrderID, ParentCustomerID, oi.ProductionLineID);

                // parent / ProducingCustomer ( get this items quantities )
                foreach (OrderItem item in oi.OrderLogos[0].OrderItemsForSameLogo.Where(o => o.ProductName == oi.ProductName))
                {
                    // Copies the quantity of the first logo's items whose ProductName equals oi's;
                    // with several matches the last wins, with none OrderedQuantity keeps the
                    // value from FetchReader. ProductionLineOrderedQuantityForFixedLogoProducts,
                    // set just above, is stored on oi but not read again in this method.
                    oi.OrderedQuantity = item.OrderedQuantity;
                }

                //get prices
                oi.ProductionLinePrices = plpDataLayer.getProductionLinePrices(oi.ProductionLineID, ParentCustomerID);

                // Stays 0 in the own-quantity branch; only the shared-logo branch sums into it.
                int TotalQuantityForSameLogo = 0;

                //0) = - Fixed Logo product ( Quantity not affected by other items with the same logo )
                //1) = + Fixed Logo product ( Quantity IS affected by other items with the same logo ) - E.g T-Shirt

                // 0) = - Fixed Logo product
                if (!oi.UseSameLogoQuantity)
                {
                    // first check if Single code price exists.
                    SingleCodePriceProduct scpp = new SingleCodePriceProduct();
                    // SingleCodePrices is replaced by whatever getSingleCodePrices returns for oi;
                    // its Count is read next, so the result must not be null.
                    oi.SingleCodePrices = scpp.getSingleCodePrices(oi);
                    if (oi.SingleCodePrices.Count > 0)
                    {
                        // Takes the first band whose inclusive range holds oi's own quantity, e.g.
                        // bands 1–49 and 50–99 with a quantity of 60 choose the second.
                        // OrderedQuantity is int?, so a null quantity makes both comparisons false
                        // and no band is found; with overlapping bands, list order decides.
                        ProductionLinePrice priceForPrintPrice = oi.ProductionLinePrices.AsEnumerable<ProductionLinePrice>().Where
                            (x => x.MinimumQuantity <= oi.OrderedQuantity &&
                            x.MaximumQuantity >= oi.OrderedQuantity).FirstOrDefault();

                        if (priceForPrintPrice != null)
                        {
                            foreach (SingleCodePrice scp in oi.SingleCodePrices)
                            {
                                // Links the single code price at the same ProductPricePosition as
                                // the band. With several matches the last wins; with no match, or
                                // no band, SingleCodePrice keeps its previous value.
                                if (scp.ProductPricePosition == priceForPrintPrice.ProductPricePosition)
                                {
                                    oi.SingleCodePrice = scp;
                                }
                            }
                        }
                    }
                    else
                    {
                        //no single code price defined
                        foreach (ProductionLinePrice plp in oi.ProductionLinePrices)
                        {
                            // A foreach iteration variable can't be passed by ref, hence the copy
                            // into price. For every band the setters run in a fixed order:
                            // supplier profits, then commissions, then customer fees for the
                            // parent when ParentCustomerID has a value, then customer fees for
                            // CustomerID.
                            ProductionLinePrice price = plp;
                            plpDataLayer.setProductionLineSupplierProfitsForPrice(ref price, CustomerID);

                            plpDataLayer.setProductionLineEvraFenCommissionsForPrice(ref price, CustomerID);

                            // only need to do it next bit if parentCustomerID is set
                            if (ParentCustomerID != null)
                            {
                                // parent
                                plpDataLayer.setProductionLineCustomerFeesForPrice(ref price, ParentCustomerID);
                            }
                            // child
                            plpDataLayer.setProductionLineCustomerFeesForPrice(ref price, CustomerID);
                        }
                    }
                }
                else
                {
                    // The new item joins its own logo group in memory before summing, so its
                    // quantity counts toward the band: existing items of 30 and 20 plus a new 10
                    // give 60, not 50. Only the list on oi.OrderLogos[0] changes here.
                    oi.OrderLogos[0].OrderItemsForSameLogo.Add(oi);

                    // Next bit for inserting print prices
                    foreach (OrderItem item in oi.OrderLogos[0].OrderItemsForSameLogo)
                    {
                        // A null quantity counts as 0 in the total.
                        TotalQuantityForSameLogo += item.OrderedQuantity ?? 0;
                    }
                    
                    // 1) = + Fixed Logo product
                    ProductionLinePrice priceForPrintPrice;

                    // first check if Single code price exists.
                    SingleCodePriceProduct scpp = new SingleCodePriceProduct();
                    // Same single code lookup as the own-quantity branch, but the band is chosen
                    // by the group total instead of oi's quantity.
                    oi.SingleCodePrices = scpp.getSingleCodePrices(oi);
                    if (oi.SingleCodePrices.Count > 0)
                    {
                        priceForPrintPrice = oi.ProductionLinePrices.AsEnumerable<ProductionLinePrice>().Where
                            (x => x.MinimumQuantity <= TotalQuantityForSameLogo &&
                            x.MaximumQuantity >= TotalQuantityForSameLogo).FirstOrDefault();

                        if (priceForPrintPrice != null)
                        {
                            foreach (SingleCodePrice scp in oi.SingleCodePrices)
                            {
                                if (scp.ProductPricePosition == priceForPrintPrice.ProductPricePosition)
                                {
                                    oi.SingleCodePrice = scp;
                                }
                            }
                        }
                    }


                    // The band is looked up again by total whether or not single code prices
                    // exist. A null result sends control to the fee setup below, and then no print
                    // price is written.
                    priceForPrintPrice = oi.ProductionLinePrices.AsEnumerable<ProductionLinePrice>().Where
                        (x => x.MinimumQuantity <= TotalQuantityForSameLogo &&
                        x.MaximumQuantity >= TotalQuantityForSameLogo).FirstOrDefault();

                    if (priceForPrintPrice != null)
                    {
                        // get PrintPrice for each product in order
                        foreach (OrderItem item in oi.OrderLogos[0].OrderItemsForSameLogo)
                        {
                            // first set the price
                            if (item.OrderItemID == oi.OrderItemID)
                                oi.ProductionLinePrice = priceForPrintPrice;

                            // print price
                            int i = 0;
                            // i stays 0, so every pass matches against oi's first logo and gets
                            // the same print price, whichever group item it is on. The band query
                            // repeats the one already checked for null, so PrintPrices is read
                            // from an existing band. LogoTypeID and NumberOfColors must match
                            // exactly, a null LogoPositionID or LogoMaxAreaID on the print price
                            // matches any logo, and the first match in list order is taken.
                            ProductionLinePrintPrice printPrintPrice = oi.ProductionLinePrices.AsEnumerable<ProductionLinePrice>().Where(x => x.MinimumQuantity <= TotalQuantityForSameLogo &&
                                                x.MaximumQuantity >= TotalQuantityForSameLogo).FirstOrDefault().PrintPrices.AsEnumerable<ProductionLinePrintPrice>().Where(x => x.LogoTypeID == oi.OrderLogos[i].LogoTypeID &&
                                                x.NumberOfColors == oi.OrderLogos[i].NumberOfColors &&
                                                ((x.LogoPositionID == oi.OrderLogos[i].LogoPositionID) ||
                                                (x.LogoPositionID == null)) &&
                                                ((x.LogoMaxAreaID == oi.OrderLogos[i].LogoMaxAreaID) ||
                                                (x.LogoMaxAreaID == null))).FirstOrDefault();

                            // With no matching print price, nothing is set or written for that
                            // item. When the item is oi, oi.ProductionLinePrice was set just above
                            // to the band, so PrintPrice lands on that band object, which is also
                            // an entry of oi.ProductionLinePrices. Each
                            // UpdateOrderItemForLogoPrintPrice call opens its own connection, so a
                            // group of n items costs n more round trips.
                            if (printPrintPrice != null)
                            {
                                // Set this items print price
                                if (item.OrderItemID == oi.OrderItemID)
                                    oi.ProductionLinePrice.PrintPrice = printPrintPrice;

                                // Update all OrderItems with this Logo - could be more than this alrdy in order
                                UpdateOrderItemForLogoPrintPrice(item.OrderItemID, printPrintPrice.ProductionLinePrintPriceID);
                            }
                        }
                    }
                    else
                    {
                        // Reached when no band covers the group total: every band gets the same
                        // profit, commission and fee setup as the own-quantity branch, and no
                        // print price is stored.
                        foreach (ProductionLinePrice plp in oi.ProductionLinePrices)
                        {
                            ProductionLinePrice price = plp;
                            plpDataLayer.setProductionLineSupplierProfitsForPrice(ref price, CustomerID);

                            plpDataLayer.setProductionLineEvraFenCommissionsForPrice(ref price, CustomerID);

                            // only need to do it next bit if parentCustomerID is set
                            if (ParentCustomerID != null)
                            {
                                // parent
                                plpDataLayer.setProductionLineCustomerFeesForPrice(ref price, ParentCustomerID);
                            }
                            // child
                            plpDataLayer.setProductionLineCustomerFeesForPrice(ref price, CustomerID);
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
                // Releases only the connection opened at the top; the ones used by
                // UpdateOrderItemForLogoPrintPrice are handled inside that method.
                CloseConnection(conn);
            }

            // Returns the item built from the procedure's row, or the caller's object if no row
            // was read, with its prices as computed above.
            return oi;
        }

        /// <summary>
        /// Deletes one item with DeleteOrderItem, then reloads its logos and reprices it against
        /// the logo group as the database now holds it. The repricing runs whether or not the
        /// delete returned a row.
        /// </summary>
        public bool deleteOrderItem(OrderItem oi, int CustomerID, int? ParentCustomerID)
        {
            bool result = false;
            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteOrderItem]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderItemID", oi.OrderItemID));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // result turns true only when the procedure returns at least one row; an empty
                    // result set leaves it false.
                    result = true;
                }
                reader.Close();

                // Clears the logos the caller passed in, so the reload below reflects the database
                // after the delete rather than the old in-memory state.
                oi.OrderLogos.Clear();
                // Starts as an empty price; each band lookup below replaces it.
                ProductionLinePrice priceForPrintPrice = new ProductionLinePrice();

                // get Logos order displaying
                getOrderLogosByOrderItemID(ref oi);

                // When no logo is left for this item, the only change is OrderedQuantity set to 0;
                // nothing is repriced and nothing is written back.
                ProductionLinePrices plpDataLayer = new ProductionLinePrices();

                // recalculate 
                //Existing OrderItems
                if (oi.OrderLogos.Count == 0)
                {
                    // Set to 0 because no logo is associated with this OrderItem any more
                    oi.OrderedQuantity = 0;
                }
                else
                {
                    // quantity for Fixed Logo prices
                    oi.ProductionLineOrderedQuantityForFixedLogoProducts = plpDataLayer.getOrderedQuantityForProductionLineByProductionLineID
                        (oi.OrderID, ParentCustomerID, oi.ProductionLineID);

                    // parent / ProducingCustomerID this items quantities
                    foreach (OrderItem item in oi.OrderLogos[0].OrderItemsForSameLogo.Where(o => o.ProductName == oi.ProductName))
                    {
                        // Unlike addOrderItem, oi is not added to its logo group here, so
                        // quantities and the total come only from the reloaded group.
                        oi.OrderedQuantity = item.OrderedQuantity;
                    }

                    //get prices
                    oi.ProductionLinePrices = plpDataLayer.getProductionLinePrices(oi.ProductionLineID, ParentCustomerID);
                    
                    // Stays 0 unless the shared-logo branch sums into it.
                    int TotalQuantityForSameLogo = 0;

                    //0) = - Fixed Logo product ( Quantity not affected by other items with the same logo )
                    //1) = + Fixed Logo product ( Quantity IS affected by other items with the same logo ) - E.g T-Shirt

                    // 0) = - Fixed Logo product
                    if (!oi.UseSameLogoQuantity)
                    {
                        // first check if Single code price exists.
                        SingleCodePriceProduct scpp = new SingleCodePriceProduct();
                        // Single code prices are fetched again for oi; the list must not be null,
                        // since its Count is read next.
                        oi.SingleCodePrices = scpp.getSingleCodePrices(oi);
                        if (oi.SingleCodePrices.Count > 0)
                        {
                            // Band chosen by oi's own quantity, inclusive at both ends; a null
                            // quantity finds no band and leaves SingleCodePrice unchanged.
                            priceForPrintPrice = oi.ProductionLinePrices.AsEnumerable<ProductionLinePrice>().Where
                                (x => x.MinimumQuantity <= oi.OrderedQuantity &&
                                x.MaximumQuantity >= oi.OrderedQuantity).FirstOrDefault();

                            if (priceForPrintPrice != null)
                            {
                                foreach (SingleCodePrice scp in oi.SingleCodePrices)
                                {
                                    if (scp.ProductPricePosition == priceForPrintPrice.ProductPricePosition)
                                    {
                                        oi.SingleCodePrice = scp;
                                    }
                                }
                            }
                        }
                        else
                        {
                            //no single code price defined
                            foreach (ProductionLinePrice plp in oi.ProductionLinePrices)
                            {
                                // Copy needed because a foreach variable can't be passed by ref;
                                // parent fees are set before the child's fees, and only when
                                // ParentCustomerID has a value.
                                ProductionLinePrice price = plp;
                                plpDataLayer.setProductionLineSupplierProfitsForPrice(ref price, CustomerID);

                                plpDataLayer.setProductionLineEvraFenCommissionsForPrice(ref price, CustomerID);

                                // only need to do it next bit if parentCustomerID is set
                                if (ParentCustomerID != null)
                                {
                                    // parent
                                    plpDataLayer.setProductionLineCustomerFeesForPrice(ref price, ParentCustomerID);
                                }
                                // child
                                plpDataLayer.setProductionLineCustomerFeesForPrice(ref price, CustomerID);
                            }
                        }
                    }
                    else
                    {
                        // Next bit for inserting print prices
                        foreach (OrderItem item in oi.OrderLogos[0].OrderItemsForSameLogo)
                        {
                            // Sums the remaining group after the delete, e.g. items of 30 and 20
                            // give 50; null quantities count as 0.
                            TotalQuantityForSameLogo += item.OrderedQuantity ?? 0;
                        }

                        // 1) = + Fixed Logo product
                        // first check if Single code price exists.
                        SingleCodePriceProduct scpp = new SingleCodePriceProduct();
                        // Same single code lookup as in addOrderItem, chosen by the group total.
                        oi.SingleCodePrices = scpp.getSingleCodePrices(oi);
                        if (oi.SingleCodePrices.Count > 0)
                        {
                            priceForPrintPrice = oi.ProductionLinePrices.AsEnumerable<ProductionLinePrice>().Where
                                (x => x.MinimumQuantity <= TotalQuantityForSameLogo &&
                                x.MaximumQuantity >= TotalQuantityForSameLogo).FirstOrDefault();

                            if (priceForPrintPrice != null)
                            {
                                foreach (SingleCodePrice scp in oi.SingleCodePrices)
                                {
                                    if (scp.ProductPricePosition == priceForPrintPrice.ProductPricePosition)
                                    {
                                        oi.SingleCodePrice = scp;
                                    }
                                }
                            }
                        }

                        // Chosen again by total; a null band means the fee setup below instead of
                        // print prices.
                        priceForPrintPrice = oi.ProductionLinePrices.AsEnumerable<ProductionLinePrice>().Where(x => x.MinimumQuantity <= TotalQuantityForSameLogo &&
                            x.MaximumQuantity >= TotalQuantityForSameLogo).FirstOrDefault();

                        if (priceForPrintPrice != null)
                        {
                            // get PrintPrice for each product in order
                            foreach (OrderItem item in oi.OrderLogos[0].OrderItemsForSameLogo)
                            {
                                // first set the price
                                if (item.OrderItemID == oi.OrderItemID)
                                    oi.ProductionLinePrice = priceForPrintPrice;

                                // print price
                                int i = 0;
                                // Same print price match as in addOrderItem; here the area is
                                // compared with OrderLogos[0] directly, which is the same logo
                                // because i stays 0, so every item of the group gets the same
                                // print price.
                                ProductionLinePrintPrice printPrintPrice = oi.ProductionLinePrices.AsEnumerable<ProductionLinePrice>().Where(x => x.MinimumQuantity <= TotalQuantityForSameLogo &&
                                                    x.MaximumQuantity >= TotalQuantityForSameLogo).FirstOrDefault().PrintPrices.AsEnumerable<ProductionLinePrintPrice>().Where(x => x.LogoTypeID == oi.OrderLogos[i].LogoTypeID &&
                                                    x.NumberOfColors == oi.OrderLogos[i].NumberOfColors &&
                                                    ((x.LogoPositionID == oi.OrderLogos[i].LogoPositionID) ||
                                                    (x.LogoPositionID == null)) &&
                                                    ((x.LogoMaxAreaID == oi.OrderLogos[0].LogoMaxAreaID) ||
                                                    (x.LogoMaxAreaID == null))).FirstOrDefault();

                                // Each matching item of the group gets its print price ID stored
                                // through a separate UpdateOrderItemForLogoPrintPrice call with
                                // its own connection.
                                if (printPrintPrice != null)
                                {
                                    // Set this items print price
                                    if (item.OrderItemID == oi.OrderItemID)
                                        oi.ProductionLinePrice.PrintPrice = printPrintPrice;

                                    // Update all OrderItems with this Logo - could be more than this alrdy in order
                                    UpdateOrderItemForLogoPrintPrice(item.OrderItemID, printPrintPrice.ProductionLinePrintPriceID);
                                }
                            }
                        }
                        else
                        {
                            // No band covers the total: all bands get profits, commissions and
                            // fees, and no print price is written.
                            foreach (ProductionLinePrice plp in oi.ProductionLinePrices)
                            {
                                ProductionLinePrice price = plp;
                                plpDataLayer.setProductionLineSupplierProfitsForPrice(ref price, CustomerID);

                                plpDataLayer.setProductionLineEvraFenCommissionsForPrice(ref price, CustomerID);

                                // only need to do it next bit if parentCustomerID is set
                                if (ParentCustomerID != null)
                                {
                                    // parent
                                    plpDataLayer.setProductionLineCustomerFeesForPrice(ref price, ParentCustomerID);
                                }
                                // child
                                plpDataLayer.setProductionLineCustomerFeesForPrice(ref price, CustomerID);
                            }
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

            // Reports only whether DeleteOrderItem returned a row, not how the repricing went; if
            // anything throws, no value is returned and the exception reaches the caller.
            return result;
        }
        
        /// <summary>
        /// Runs UpdateOrderItemProductName for the item, passes oiOriginal with each row to
        /// FetchProductNameReader and keeps what it returns; with no row the caller's object comes
        /// back as passed.
        /// </summary>
        public OrderItem updateOrderItemProductName(OrderItem oiOriginal)
        {
            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemProductName]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderItemID", oiOriginal.OrderItemID));
                // SqlParameter direction defaults to Input, so despite its name this value is only
                // sent and never read back from the parameter.
                cmd.Parameters.Add(new SqlParameter("ProductNameOUT", oiOriginal.ProductName));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    oiOriginal = FetchProductNameReader(oiOriginal, reader);
                }                
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return oiOriginal;
        }

        /// <summary>
        /// Stores the four displayed views of the item for the given order and copies the views the
        /// procedure returns back onto the same object.
        /// </summary>
        public OrderItem updateOrderItemSetImagesProduct(OrderItem orderItem, Order order)
        {
            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemSetImagesProduct]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItem.OrderItemID));
                // The Add calls pair the views with parameter names as written: FrontView to
                // ImageURL, BackView to ImageURLBack, RightView to ImageURLFront and LeftView to
                // ImageURLSide.
                cmd.Parameters.Add(new SqlParameter("ImageURL", orderItem.DisplayedImages.FrontView));
                cmd.Parameters.Add(new SqlParameter("ImageURLBack", orderItem.DisplayedImages.BackView));
                cmd.Parameters.Add(new SqlParameter("ImageURLFront", orderItem.DisplayedImages.RightView));
                cmd.Parameters.Add(new SqlParameter("ImageURLSide", orderItem.DisplayedImages.LeftView));    
                cmd.Parameters.Add(new SqlParameter("OrderID", order.OrderID));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Only the four view fields are taken from the fetched row; every other field
                    // of the caller's orderItem stays as passed. With no row nothing is copied.
                    OrderItem reFetched = FetchOrderItemImages(reader);

                    orderItem.DisplayedImages.FrontView = reFetched.DisplayedImages.FrontView;
                    orderItem.DisplayedImages.BackView = reFetched.DisplayedImages.BackView;
                    orderItem.DisplayedImages.RightView = reFetched.DisplayedImages.RightView;
                    orderItem.DisplayedImages.LeftView = reFetched.DisplayedImages.LeftView;
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return orderItem;
        }

        /// <summary>
        /// Runs UpdateOrderItemResetProductAttributes for one item and keeps what
        /// FetchProductAttributeReader returns for each row, starting from the caller's object;
        /// with no row it comes back unchanged.
        /// </summary>
        public OrderItem updateOrderItemResetProductAttributes(OrderItem orderItem)
        {
            SqlConnection conn = OpenConnection();
            try
			{
				// Create Command object
				SqlCommand cmd = conn.CreateCommand();
				cmd.CommandType = System.Data.CommandType.StoredProcedure;
				cmd.CommandText = "[dbo].[UpdateOrderItemResetProductAttributes]";

				// Add parameters
				cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItem.OrderItemID));

				SqlDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					orderItem = FetchProductAttributeReader(orderItem, reader);
				}
				reader.Close();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				CloseConnection(conn);
			}

			return orderItem;
        }

        public OrderItem updateOrderItemProductAttributes(OrderItem orderItem, Order order)
        {
            SqlConnection conn = OpenConnection();
            try
			{
				// One command per displayed attribute, all on the same connection; each reader is
				// closed before the next command runs, because a SqlConnection allows one open
				// reader at a time unless multiple active result sets is enabled. An empty
				// attribute list makes no calls and returns the item unchanged.
				foreach (ProductAttribute productattribute in orderItem.DisplayedAttributes)
				{
					// Create Command object
					SqlCommand cmd = conn.CreateCommand();
					cmd.CommandType = System.Data.CommandType.StoredProcedure;
					cmd.CommandText = "[dbo].[UpdateOrderItemProductAttributes]";

					// Add parameters
					cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItem.OrderItemID));
					cmd.Parameters.Add(new SqlParameter("ProductAttributeID", productattribute.ProductAttributeID));
					cmd.Parameters.Add(new SqlParameter("OrderID", order.OrderID));

					SqlDataReader reader = cmd.ExecuteReader();
					while (reader.Read())
					{
						// Each call receives the object the previous call returned, so the item is
						// threaded through every attribute and every row in order.
						orderItem = FetchProductAttributeReader(orderItem, reader);
					}
					reader.Close();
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

			return orderItem;
        }

        /// <summary>
        /// Stores the chosen pricing group for an item and, when the stored row names a parent
        /// item, for that parent too.
        /// </summary>
        public OrderItem updateOrderItemProductPricingGroup(OrderItem orderItem, int productPricingGroupChoice, Order order)
        {
            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemProductPricingGroup]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItem.OrderItemID));
                cmd.Parameters.Add(new SqlParameter("ProductPricingGroupChoice", productPricingGroupChoice));
                cmd.Parameters.Add(new SqlParameter("OrderID", order.OrderID));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // FetchProductPricingGroupReader receives only the reader, so the result is
                    // built from the row rather than from the caller's object; with no row, the
                    // caller's object is kept.
                    orderItem = FetchProductPricingGroupReader(reader);
                }
                reader.Close();

                // set parent orderitemid
                if (orderItem.ParentOrderItemID != null && orderItem.ParentOrderItemID != 0)
                {
                    // The check uses ParentOrderItemID of the row just fetched, with null and 0
                    // both meaning no parent. The same command runs again with only OrderItemID
                    // changed, so the parent gets the same choice and OrderID, and the method then
                    // returns the parent's row instead of the child's.
                    cmd.Parameters["OrderItemID"].Value = orderItem.ParentOrderItemID;
                    reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        orderItem = FetchProductPricingGroupReader(reader);
                    }
                    reader.Close();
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

            return orderItem;
        }

        /// <summary>
        /// Saves quantity and pricing group with UpdateOrderItemQuantity, then reloads the item's
        /// logos and reprices it as deleteOrderItem does, and returns oi rather than the
        /// procedure's row.
        /// </summary>
        public OrderItem updateOrderItemQuantity(OrderItem oi, int CustomerID, int? ParentCustomerID)
        {            
            SqlConnection conn = OpenConnection();
            try
            {
                OrderItem oiOriginal = new OrderItem();
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemQuantity]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderItemID", oi.OrderItemID));
                // A null quantity sends no OrderedQuantity parameter. ParentCustomerID is added
                // even when null; ADO.NET treats a parameter whose Value is null as not supplied,
                // rather than sending SQL NULL.
                if (oi.OrderedQuantity != null)
                    cmd.Parameters.Add(new SqlParameter("OrderedQuantity", oi.OrderedQuantity));
                cmd.Parameters.Add(new SqlParameter("ProductPricingGroupID", oi.ProductPricingGroupID));
                cmd.Parameters.Add(new SqlParameter("ParentCustomerID", ParentCustomerID));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // The procedure's row goes into oiOriginal, which is used only for its four
                    // image views; oi's other fields are not refreshed from it.
                    oiOriginal = FetchReader(reader);
                }
                reader.Close();

                // get Logos order displaying
                getOrderLogosByOrderItemID(ref oi);
                
                // The logo reload just above appends to oi.OrderLogos without clearing, so logos
                // oi already carried stay in front and OrderLogos[0] is the first of those.
                ProductionLinePrice priceForPrintPrice = new ProductionLinePrice();
                ProductionLinePrices plpDataLayer = new ProductionLinePrices();

                // recalculate 
                //Existing OrderItems
                if (oi.OrderLogos.Count == 0)
                {
                    // Set to 0 because no logo is associated with this OrderItem any more
                    oi.OrderedQuantity = 0;
                }
                else
                {
                    // quantity for Fixed Logo prices
                    oi.ProductionLineOrderedQuantityForFixedLogoProducts = plpDataLayer.getOrderedQuantityForProductionLineByProductionLineID
                        (oi.OrderID, ParentCustomerID, oi.ProductionLineID);
                    
                    // parent / ProducingCustomerID this items quantities
                    foreach (OrderItem item in oi.OrderLogos[0].OrderItemsForSameLogo.Where(o => o.ProductName == oi.ProductName))
                    {
                        // Last item in the first logo's group with the same ProductName supplies
                        // the quantity; with none, the caller's quantity stays.
                        oi.OrderedQuantity = item.OrderedQuantity;
                    }

                    //get prices
                    oi.ProductionLinePrices = plpDataLayer.getProductionLinePrices(oi.ProductionLineID, ParentCustomerID);
                    
                    // Images are copied only when logos exist; in the no-logo branch oi keeps the
                    // images it came with.
                    oi.DisplayedImages.FrontView = oiOriginal.DisplayedImages.FrontView;
                    oi.DisplayedImages.BackView = oiOriginal.DisplayedImages.BackView;
                    oi.DisplayedImages.RightView = oiOriginal.DisplayedImages.RightView;
                    oi.DisplayedImages.LeftView = oiOriginal.DisplayedImages.LeftView;

                    int TotalQuantityForSameLogo = 0;

                    //0) = - Fixed Logo product ( Quantity not affected by other items with the same logo )
                    //1) = + Fixed Logo product ( Quantity IS affected by other items with the same logo ) - E.g T-Shirt

                    // 0) = - Fixed Logo product
                    if (!oi.UseSameLogoQuantity)
                    {
                        // first check if Single code price exists.
                        SingleCodePriceProduct scpp = new SingleCodePriceProduct();
                        oi.SingleCodePrices = scpp.getSingleCodePrices(oi);
                        if (oi.SingleCodePrices.Count > 0)
                        {
                            // Band by oi's own quantity, inclusive; a null quantity matches no
                            // band.
                            priceForPrintPrice = oi.ProductionLinePrices.AsEnumerable<ProductionLinePrice>().Where
                                (x => x.MinimumQuantity <= oi.OrderedQuantity &&
                                x.MaximumQuantity >= oi.OrderedQuantity).FirstOrDefault();

                            if (priceForPrintPrice != null)
                            {
                                foreach (SingleCodePrice scp in oi.SingleCodePrices)
                                {
                                    if (scp.ProductPricePosition == priceForPrintPrice.ProductPricePosition)
                                    {
                                        oi.SingleCodePrice = scp;
                                    }
                                }
                            }
                        }
                        else
                        {
                            //no single code price defined
                            foreach (ProductionLinePrice plp in oi.ProductionLinePrices)
                            {
                                // Copy needed because a foreach variable can't be passed by ref;
                                // parent fees come before the child's, and only when
                                // ParentCustomerID has a value.
                                ProductionLinePrice price = plp;
                                plpDataLayer.setProductionLineSupplierProfitsForPrice(ref price, CustomerID);

                                plpDataLayer.setProductionLineEvraFenCommissionsForPrice(ref price, CustomerID);

                                // only need to do it next bit if parentCustomerID is set
                                if (ParentCustomerID != null)
                                {
                                    // parent
                                    plpDataLayer.setProductionLineCustomerFeesForPrice(ref price, ParentCustomerID);
                                }
                                // child
                                plpDataLayer.setProductionLineCustomerFeesForPrice(ref price, CustomerID);
                            }
                        }
                    }
                    else
                    {
                        // Next bit for inserting print prices
                        foreach (OrderItem item in oi.OrderLogos[0].OrderItemsForSameLogo)
                        {
                            // Total of the group as reloaded, null counted as 0; oi counts only if
                            // it is among the reloaded items.
                            TotalQuantityForSameLogo += item.OrderedQuantity ?? 0;
                        }
                    
                        // 1) = + Fixed Logo product
                        // first check if Single code price exists.
                        SingleCodePriceProduct scpp = new SingleCodePriceProduct();
                        oi.SingleCodePrices = scpp.getSingleCodePrices(oi);
                        if (oi.SingleCodePrices.Count > 0)
                        {
                            priceForPrintPrice = oi.ProductionLinePrices.AsEnumerable<ProductionLinePrice>().Where
                                (x => x.MinimumQuantity <= TotalQuantityForSameLogo &&
                                x.MaximumQuantity >= TotalQuantityForSameLogo).FirstOrDefault();

                            if (priceForPrintPrice != null)
                            {
                                foreach (SingleCodePrice scp in oi.SingleCodePrices)
                                {
                                    if (scp.ProductPricePosition == priceForPrintPrice.ProductPricePosition)
                                    {
                                        oi.SingleCodePrice = scp;
                                    }
                                }
                            }
                        }

                        // Band by group total; null means the fee setup below instead of print
                        // prices.
                        priceForPrintPrice = oi.ProductionLinePrices.AsEnumerable<ProductionLinePrice>().Where(x => x.MinimumQuantity <= TotalQuantityForSameLogo &&
                            x.MaximumQuantity >= TotalQuantityForSameLogo).FirstOrDefault();

                        if (priceForPrintPrice != null)
                        {
                            // get PrintPrice for each product in order
                            foreach (OrderItem item in oi.OrderLogos[0].OrderItemsForSameLogo)
                            {
                                // first set the price
                                if (item.OrderItemID == oi.OrderItemID)
                                    oi.ProductionLinePrice = priceForPrintPrice;

                                // print price
                                int i = 0;
                                // Same match as in deleteOrderItem: oi's first logo decides, so
                                // every group item gets the same print price ID.
                                ProductionLinePrintPrice printPrintPrice = oi.ProductionLinePrices.AsEnumerable<ProductionLinePrice>().Where(x => x.MinimumQuantity <= TotalQuantityForSameLogo &&
                                                    x.MaximumQuantity >= TotalQuantityForSameLogo).FirstOrDefault().PrintPrices.AsEnumerable<ProductionLinePrintPrice>().Where(x => x.LogoTypeID == oi.OrderLogos[i].LogoTypeID &&
                                                    x.NumberOfColors == oi.OrderLogos[i].NumberOfColors &&
                                                    ((x.LogoPositionID == oi.OrderLogos[i].LogoPositionID) ||
                                                    (x.LogoPositionID == null)) &&
                                                    ((x.LogoMaxAreaID == oi.OrderLogos[0].LogoMaxAreaID) ||
                                                    (x.LogoMaxAreaID == null))).FirstOrDefault();

                                if (printPrintPrice != null)
                                {
                                    // Set this items print price
                                    if (item.OrderItemID == oi.OrderItemID)
                                        oi.ProductionLinePrice.PrintPrice = printPrintPrice;

                                    // Update all OrderItems with this Logo - could be more than this alrdy in order
                                    UpdateOrderItemForLogoPrintPrice(item.OrderItemID, printPrintPrice.ProductionLinePrintPriceID);
                                }
                            }
                        }
                        else
                        {
                            // No band covers the total, so every band gets profits, commissions
                            // and fees and nothing is written per item.
                            foreach (ProductionLinePrice plp in oi.ProductionLinePrices)
                            {
                                ProductionLinePrice price = plp;
                                plpDataLayer.setProductionLineSupplierProfitsForPrice(ref price, CustomerID);

                                plpDataLayer.setProductionLineEvraFenCommissionsForPrice(ref price, CustomerID);

                                // only need to do it next bit if parentCustomerID is set
                                if (ParentCustomerID != null)
                                {
                                    // parent
                                    plpDataLayer.setProductionLineCustomerFeesForPrice(ref price, ParentCustomerID);
                                }
                                // child
                                plpDataLayer.setProductionLineCustomerFeesForPrice(ref price, CustomerID);
                            }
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

            // Any change made by the update procedure shows on the returned object only through
            // the four images; the other values come from the caller plus the repricing above.
            return oi;
        }

        /// <summary>
        /// Looks up one item by order, production line, producing customer and product name.
        /// Returns the last matching row, or a new empty OrderItem when nothing matches, so callers
        /// can't test for no match with null.
        /// </summary>
        public OrderItem GetOrderItemForValidation(int orderID, int productionLineID, int producingCustomerID, string productName)
        {
            OrderItem oi = new OrderItem();

            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetOrderItemForValidationByOrderIDProductionLineID]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderID", orderID));
                cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));
                cmd.Parameters.Add(new SqlParameter("ProducingCustomerID", producingCustomerID));
                cmd.Parameters.Add(new SqlParameter("ProductName", productName));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    oi = FetchReader(reader);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return oi;
        }

        /// <summary>
        /// Sends the text and the flag, and returns the object FetchPrintMessagesReader builds from
        /// the last row, not the caller's item; with no row a new empty OrderItem comes back.
        /// </summary>
        public OrderItem UpdateOrderItemPrintMessages(OrderItem orderItem) 
        {
            OrderItem orderItemFromDB = new OrderItem();

            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemPrintMessages]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItem.OrderItemID));
                cmd.Parameters.Add(new SqlParameter("PrintMessages", orderItem.PrintMessages));
                cmd.Parameters.Add(new SqlParameter("HasPrintMessages", orderItem.HasPrintMessages));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    orderItemFromDB = FetchPrintMessagesReader(reader);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return orderItemFromDB;
        }

        /// <summary>
        /// Same procedure as the other overload but sends no PrintMessages parameter; a null
        /// hasPrintMessages makes that parameter count as not supplied as well.
        /// </summary>
        public OrderItem UpdateOrderItemPrintMessages(OrderItem orderItem, bool? hasPrintMessages)
        {
            OrderItem orderItemFromDB = new OrderItem();

            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemPrintMessages]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItem.OrderItemID));
                cmd.Parameters.Add(new SqlParameter("HasPrintMessages", hasPrintMessages));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    orderItemFromDB = FetchPrintMessagesReader(reader);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return orderItemFromDB;
        }

        /// <summary>
        /// Sets a new color code on one item and returns the object FetchColorReader builds from
        /// the last row, or a new empty OrderItem when no row comes back.
        /// </summary>
        public OrderItem UpdateOrderItemColor(OrderItem orderItem, string newColorCode) 
        {
            OrderItem orderItemFromDB = new OrderItem();

            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemColor]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItem.OrderItemID));
                cmd.Parameters.Add(new SqlParameter("NewColorCode", newColorCode));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    orderItemFromDB = FetchColorReader(reader);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return orderItemFromDB;
        }

        /// <summary>
        /// Sets a new remark on one item and returns the object FetchRemarkReader builds from the
        /// last row, or a new empty OrderItem when no row comes back.
        /// </summary>
        public OrderItem UpdateOrderItemRemark(OrderItem orderItem, string newRemark)
        {
            OrderItem orderItemFromDB = new OrderItem();

            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemRemark]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItem.OrderItemID));
                cmd.Parameters.Add(new SqlParameter("NewRemark", newRemark));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    orderItemFromDB = FetchRemarkReader(reader);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return orderItemFromDB;
        }

        /// <summary>
        /// Stores one print price ID on one item. The repricing code calls it once per item of a
        /// logo group while its own connection is still open, so two connections are held at once
        /// during those calls.
        /// </summary>
        public void UpdateOrderItemForLogoPrintPrice(int OrderItemID, int ProductionLinePrintPriceID)
        {
            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemForLogoPrintPrice]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderItemID", OrderItemID));
                cmd.Parameters.Add(new SqlParameter("ProductionLinePrintPriceID", ProductionLinePrintPriceID));

                SqlDataReader reader = cmd.ExecuteReader();
                // The empty loop reads through any rows the procedure returns without using them;
                // only the write matters.
                while (reader.Read())
                {
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
        }

        /// <summary>
        /// List form of getOrderLogosForOrder: same procedure as the single-order version, but the
        /// OrderID parameter carries a comma-separated string of all IDs, e.g. "5,9,12", instead of
        /// one int.
        /// </summary>
        public void getOrderLogosForOrder(ref List<Order> ordersToInvoice)
        {
            SqlConnection conn = OpenConnection();
            try
            {
                // Create Command object
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetOrderLogosForOrder]";

                // Add parameters
                cmd.Parameters.Add(new SqlParameter("OrderID", String.Join<int>(",", ordersToInvoice.Select<Order, int>(o => o.OrderID))));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Each logo row is routed to every order in the list with the same OrderID, as
                    // in getOrderItemsForOrdersInvoicing; the column must be a non-null int, and
                    // duplicates in the list each get their own logo object.
                    int OrderID = (int)reader["OrderID"];
                    foreach (Order order in ordersToInvoice)
                    {
                        if (order.OrderID == OrderID)
                        {
                            order.OrderLogos.Add(FetchOrderLogoReader(reader));
                        }
                    }
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
        }
    }
}
