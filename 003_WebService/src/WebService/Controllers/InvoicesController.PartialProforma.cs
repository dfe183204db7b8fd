/*
 * Builds and saves a partial proforma invoice for an order, limited to the suborders and items
 * named in the caller's dynamic list. It loads the invoice details and the full order, adds
 * delivered and dispatched quantities, and then prunes the order in place. Unlisted suborders and
 * items are removed, each kept item's quantity is reset to what is delivered but not yet on a
 * partial proforma, and transport costs are scaled by that share. A slim copy of the pruned order
 * goes with it into price calculation, and the first list entry may supply Incoterms and AWBNo.
 * The priced order is saved as a PARTIAL_PROFORMA invoice, and its ID is returned.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace WebService.Controllers
{
    public partial class InvoicesController : BaseController<Models.Order>
    {

        public int? CreatePartialProformaInvoiceForOrderMethod(int orderID, dynamic orderItemsList, bool sendEmail, bool includeHandlingandTC = true)
        {
            DataSet ds = new DataLayer.OrderItemStates().getOrderDetailsforInvoice(orderID, "PARTIAL_PROFORMA");
            // Language and first-invoice flag come from the first OrderDetails row, so the data
            // layer must return at least one row for this order.
            string languageCode = ds.Tables["OrderDetails"].Rows[0]["LanguageCode"].ToString();
            bool firstinvoice = (bool)ds.Tables["OrderDetails"].Rows[0]["FirstInvoice"];
            System.Data.DataTable orderdetails = ds.Tables["InvoiceDetails"];
            DataLayer.Orders o = new DataLayer.Orders();
            var order = o.getOrder(orderID, languageCode, false, true, false, false);
            order.IncludeHandlingandTC = includeHandlingandTC;
            OrdersController pp = new OrdersController();
            // Fills DeliveryNoteQuantity and PartialProformaQuantity on each item, which the
            // quantity reset below depends on.
            pp.AddOrderDeliveredAndDispatchedQuantities(order);
            if (order.Suborders != null && order.Suborders.Count > 0)
            {
                // Iterates over a ToList copy so that removing suborders from the live collection
                // does not break the enumeration.
                foreach (Suborder suborder in order.Suborders.ToList())
                {
                    bool subOrderExist = checkSubOrderExist(orderItemsList, suborder.SuborderID);
                    if (!subOrderExist)
                    {
                        order.Suborders.Remove(suborder);
                    }
                    else
                    {
                        if (suborder.OrderItems.Count > 0)
                        {
                            decimal suborderTransportationCost = 0;
                            // Iterates over a copy for the same reason, since items are removed
                            // while looping.
                            foreach (OrderItem oi in suborder.OrderItems.ToList())
                            {
                                bool orderItemExist = checkSubOrderItemExist(orderItemsList, oi.OrderItemID.Value);
                                if (!orderItemExist)
                                {
                                    suborder.OrderItems.Remove(oi);
                                }
                                else
                                {
                                    oi.OrderedQuantity2 = oi.OrderedQuantity;
                                    // The original quantity is kept in OrderedQuantity2, and
                                    // OrderedQuantity now holds the quantity still to invoice. For
                                    // example, ordered 10, delivery note 6 and already on a
                                    // partial proforma 2 gives 4.
                                    oi.OrderedQuantity = oi.DeliveryNoteQuantity - oi.PartialProformaQuantity;
                                    decimal conversionRate = 0;
                                    decimal transportationCost = 0;

                                    if (order.IncludeHandlingandTC)
                                    {
                                        // The share of the original order being invoiced scales
                                        // the transport costs. In the example, 4 / 10 gives 0.4,
                                        // so a transport cost of 50 contributes 20.
                                        conversionRate = Convert.ToDecimal(oi.OrderedQuantity) / Convert.ToDecimal(oi.OrderedQuantity2.Value); /////Here original ordered quantities are taken into account
                                        // An updated transport cost wins when it is set and not
                                        // negative. Otherwise the item's base transport cost is
                                        // used.
                                        if (oi.UpdatedTransportationCost != null && oi.UpdatedTransportationCost >= 0)
                                        {
                                            transportationCost = conversionRate * oi.UpdatedTransportationCost.Value;
                                            suborderTransportationCost += transportationCost;
                                        }
                                        else
                                        {
                                            transportationCost = conversionRate * oi.OrderItemTransportationCost.Value;
                                            suborderTransportationCost += transportationCost;
                                        }

                                        // Any positive additional transport cost is scaled by the
                                        // same rate and added on top of the base or updated cost.
                                        if (oi.AdditionalTransporationCost != null && oi.AdditionalTransporationCost > 0)
                                        {
                                            transportationCost = conversionRate * oi.AdditionalTransporationCost.Value;
                                            suborderTransportationCost += transportationCost;
                                        }
                                    }
                                    // Items with nothing left to invoice are dropped only after
                                    // their transport share has been added to the suborder total.
                                    if (oi.OrderedQuantity <= 0)
                                    {
                                        suborder.OrderItems.Remove(oi);
                                    }
                                }
                            }
                            // Assigned only when the suborder still has items. Suborders that
                            // arrive with no items keep whatever cost they already had.
                            suborder.SuborderTransportationCost = suborderTransportationCost;
                        }
                    }
                }
            }
            // Mirrors the pruned order with only IDs, quantities and each suborder's summed
            // transport cost, which is passed as AvoidedTransportationCost.
            CurrentInvoiceDetails ci = new CurrentInvoiceDetails()
            {
                OrderID = order.OrderID,
                CreditNote = false,
            };
            if (order.Suborders.Count > 0)
            {
                ci.Suborders = new List<SubOrdersList>();
                foreach (Suborder suborder in order.Suborders)
                {
                    SubOrdersList subOrdersList = new SubOrdersList()
                    {
                        SubOrderId = suborder.SuborderID,
                        AvoidedTransportationCost = suborder.SuborderTransportationCost
                    };
                    if (suborder.OrderItems.Count > 0)
                    {
                        subOrdersList.OrderItems = new List<OrderItem>();
                        foreach (OrderItem oi in suborder.OrderItems)
                        {
                            OrderItem orderItem = new OrderItem()
                            {
                                OrderItemID = oi.OrderItemID,
                                OrderedQuantity = oi.OrderedQuantity
                            };
                            subOrdersList.OrderItems.Add(orderItem);
                        }
                    }
                    ci.Suborders.Add(subOrdersList);
                }
            }
            // Prices are computed from the pruned order, the first-invoice flag and the
            // InvoiceDetails table.
            Models.Order order2 = new OrderItemStatesController().CalculateOrderWisePrices(order, firstinvoice, orderdetails, ci);
            if (orderItemsList.Count > 0)
            {
                // Only the first list entry is consulted for Incoterms and AWBNo. Blank values
                // leave the priced order's own values unchanged.
                if (orderItemsList[0].Incoterms != null && !string.IsNullOrWhiteSpace(orderItemsList[0].Incoterms.ToString()))
                {
                    order2.Incoterms = orderItemsList[0].Incoterms.ToString();
                }
                if (orderItemsList[0].AWBNo != null && !string.IsNullOrWhiteSpace(orderItemsList[0].AWBNo.ToString()))
                {
                    order2.AWBNo = orderItemsList[0].AWBNo.ToString();
                }
            }
            // Saves with the PARTIAL_PROFORMA type. The new invoice ID is read from the first row
            // of the first returned table.
            DataSet invoiceData = orderController.SaveInvoiceData(order2, "PARTIAL_PROFORMA", 0, ci, 0, false, null);
            int? invoiceId2 = null;
            if (invoiceData.Tables.Count > 0)
            {
                if (invoiceData.Tables[0].Rows.Count > 0)
                {
                    invoiceId2 = int.Parse(invoiceData.Tables[0].Rows[0]["InvoiceID"].ToString());
                }
            }
            // Runs the quantity enrichment again on the same pruned order object after the save.
            new OrdersController().AddOrderDeliveredAndDispatchedQuantities(order);

            // Null when the save returned no table or no row.
            return invoiceId2;
        }
    }
}
