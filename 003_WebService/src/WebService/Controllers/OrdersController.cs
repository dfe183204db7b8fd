/*
 * Recomputes, for one order, how much of each order line is already covered by delivery notes,
 * invoices, credit notes and partial proformas, then works out which follow-up documents may still
 * be raised. It first zeroes the counters on the order's own items and on every suborder's items.
 * It then loads the order's stored documents, parses each one's JSON payload and adds its
 * quantities to the matching items by OrderItemID. Once all documents are summed, it compares the
 * counters to set the dispatch, partial-proforma and credit-note flags. The passed Order is
 * changed in place and nothing is returned, so callers read the results from the same object.
 */
using DataLayer;
using log4net;
using MimeKit;
using Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Dynamic;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Cors;
using System.Xml.Serialization;

namespace WebService.Controllers
{
    public partial class OrdersController : BaseController<Order>
    {
        public void AddOrderDeliveredAndDispatchedQuantities(Order order)
        {
            // Select is lazy, so the trailing ToList is what actually runs the lambda over every
            // item; the list itself is thrown away. The reset must come before the loops below
            // because they add with +=. ReturnTransportation is set to false so the credit-note
            // branch can read .Value without hitting a null.
            order.OrderItems.Select(x => { x.DeliveryNoteQuantity = 0; x.DispatchedQuantity = 0; x.CreditNoteQuantity = 0; x.PartialProformaQuantity = 0; x.ReturnTransportation = false; return x; }).ToList();
            // Suborders may be null; each suborder holds its own OrderItems list, which is reset
            // the same way.
            if (order.Suborders != null)
            {
                foreach (Suborder s in order.Suborders)
                {
                    s.OrderItems.Select(x => { x.DeliveryNoteQuantity = 0; x.DispatchedQuantity = 0; x.CreditNoteQuantity = 0; x.PartialProformaQuantity = 0; x.ReturnTransportation = false; return x; }).ToList();
                }
            }
            // The four document types are passed as one pipe-separated string, and the branches
            // below handle exactly those four; a row of any other type matches no branch and is
            // skipped.
            DataSet invoicesByOrder = new Invoices().getInvoicesByOrder((int)order.OrderID, "DELIVERY_NOTE|INVOICE|CREDIT_NOTE|PARTIAL_PROFORMA");
            // With no table or no rows, the method ends with every counter at zero and the enabled
            // flags left as they were, because the flag computation sits inside these checks.
            if (invoicesByOrder.Tables.Count > 0)
            {
                if (invoicesByOrder.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow rowInvoice in invoicesByOrder.Tables[0].Rows)
                    {
                        // InvoiceData holds the whole document as JSON read through dynamic, so a
                        // missing property or a malformed value fails only at runtime.
                        dynamic invoiceData = JsonConvert.DeserializeObject(rowInvoice["InvoiceData"].ToString());
                        string type = rowInvoice["InvoiceType"].ToString();
                        if (type == "DELIVERY_NOTE")
                        {
                            // Delivery notes list their items directly under OrderItems, while
                            // invoices and partial proformas nest them under Suborders.
                            foreach (dynamic dnoi in invoiceData.OrderItems)
                            {
                                // The ID is read by turning the JSON token into text and parsing
                                // it, so a numeric 12 and a string "12" both match item 12.
                                // SingleOrDefault throws if two top-level items share an ID.
                                OrderItem orderItem = order.OrderItems.SingleOrDefault(x => x.OrderItemID == Int32.Parse(Convert.ToString(dnoi.OrderItemID)));
                                if (orderItem != null)
                                {
                                    orderItem.DeliveryNoteQuantity += Int32.Parse(Convert.ToString(dnoi.OrderedQuantity));
                                }
                                else
                                {
                                    // Suborders are searched only when no top-level item matches.
                                    // The loop does not stop at the first hit, so every suborder
                                    // holding that ID is incremented, and an ID found nowhere is
                                    // ignored.
                                    if (order.Suborders != null)
                                    {
                                        foreach (Suborder s in order.Suborders)
                                        {
                                            orderItem = s.OrderItems.SingleOrDefault(x => x.OrderItemID == Int32.Parse(Convert.ToString(dnoi.OrderItemID)));
                                            if (orderItem != null)
                                            {
                                                orderItem.DeliveryNoteQuantity += Int32.Parse(Convert.ToString(dnoi.OrderedQuantity));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (type == "INVOICE")
                        {
                            // A NULL column becomes a null flag; otherwise the stored bit is
                            // unboxed. The flag is overwritten for each invoice, so an item on
                            // several invoices keeps the value from the last row read.
                            bool? isShipmentInvoice = rowInvoice["isShipmentInvoice"] != DBNull.Value ? (bool?)rowInvoice["isShipmentInvoice"] : null;
                            foreach (dynamic suborder in invoiceData.Suborders)
                            {
                                foreach (dynamic invnoi in suborder.OrderItems)
                                {
                                    OrderItem orderItem = order.OrderItems.SingleOrDefault(x => x.OrderItemID == Int32.Parse(Convert.ToString(invnoi.OrderItemID)));
                                    if (orderItem != null)
                                    {
                                        // DispatchedQuantity sums quantities across all invoices.
                                        // For example, two invoices of 3 and 2 for the same item
                                        // give 5.
                                        orderItem.DispatchedQuantity += Int32.Parse(Convert.ToString(invnoi.OrderedQuantity));
                                        orderItem.isOnShipmentInvoice = isShipmentInvoice;
                                    }
                                    else
                                    {
                                        if (order.Suborders != null)
                                        {
                                            foreach (Suborder s in order.Suborders)
                                            {
                                                orderItem = s.OrderItems.SingleOrDefault(x => x.OrderItemID == Int32.Parse(Convert.ToString(invnoi.OrderItemID)));
                                                if (orderItem != null)
                                                {
                                                    orderItem.DispatchedQuantity += Int32.Parse(Convert.ToString(invnoi.OrderedQuantity));
                                                    orderItem.isOnShipmentInvoice = isShipmentInvoice;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (type == "CREDIT_NOTE")
                        {
                            foreach (dynamic cnoi in invoiceData.OrderItems)
                            {
                                OrderItem orderItem = order.OrderItems.SingleOrDefault(x => x.OrderItemID == Int32.Parse(Convert.ToString(cnoi.OrderItemID)));
                                if (orderItem != null)
                                {
                                    orderItem.CreditNoteQuantity += Int32.Parse(Convert.ToString(cnoi.OrderedQuantity));
                                    // ReturnTransportation is sticky: once any credit note sets it
                                    // to true, later credit notes no longer change it. A credit
                                    // note without the property leaves it as it is.
                                    if (!orderItem.ReturnTransportation.Value && cnoi.ReturnTransportation != null)
                                    {
                                        // Boolean.Parse accepts only true/false text, in any
                                        // letter case; any other value throws.
                                        orderItem.ReturnTransportation = Boolean.Parse(Convert.ToString(cnoi.ReturnTransportation));
                                    }
                                }
                                else
                                {
                                    if (order.Suborders != null)
                                    {
                                        foreach (Suborder s in order.Suborders)
                                        {
                                            orderItem = s.OrderItems.SingleOrDefault(x => x.OrderItemID == Int32.Parse(Convert.ToString(cnoi.OrderItemID)));
                                            if (orderItem != null)
                                            {
                                                orderItem.CreditNoteQuantity += Int32.Parse(Convert.ToString(cnoi.OrderedQuantity));
                                                if (!orderItem.ReturnTransportation.Value && cnoi.ReturnTransportation != null)
                                                {
                                                    orderItem.ReturnTransportation = Boolean.Parse(Convert.ToString(cnoi.ReturnTransportation));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (type == "PARTIAL_PROFORMA")
                        {
                            // Partial proformas share the invoice layout but feed only
                            // PartialProformaQuantity and leave the shipment flag alone.
                            foreach (dynamic suborder in invoiceData.Suborders)
                            {
                                foreach (dynamic invnoi in suborder.OrderItems)
                                {
                                    OrderItem orderItem = order.OrderItems.SingleOrDefault(x => x.OrderItemID == Int32.Parse(Convert.ToString(invnoi.OrderItemID)));
                                    if (orderItem != null)
                                    {
                                        orderItem.PartialProformaQuantity += Int32.Parse(Convert.ToString(invnoi.OrderedQuantity));
                                    }
                                    else
                                    {
                                        if (order.Suborders != null)
                                        {
                                            foreach (Suborder s in order.Suborders)
                                            {
                                                orderItem = s.OrderItems.SingleOrDefault(x => x.OrderItemID == Int32.Parse(Convert.ToString(invnoi.OrderItemID)));
                                                if (orderItem != null)
                                                {
                                                    orderItem.PartialProformaQuantity += Int32.Parse(Convert.ToString(invnoi.OrderedQuantity));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //IS DISPATCH ENABLED
                    order.OrderItems.Select(x => { x.isDispatchEnabled = x.DeliveryNoteQuantity > x.DispatchedQuantity && x.DeliveryNoteQuantity != null && x.DispatchedQuantity != null ? true : false; return x; }).ToList();
                    // Each flag is true only when the upstream quantity exceeds the downstream
                    // one. With 5 delivered, 3 dispatched, 0 on proforma and 1 credited, dispatch
                    // (5 > 3), partial proforma (5 > 0) and credit note (3 > 1) are all enabled;
                    // once dispatched reaches 5, dispatch turns off.
                    order.OrderItems.Select(x => { x.isPartialProformaEnabled = x.DeliveryNoteQuantity > x.PartialProformaQuantity && x.DeliveryNoteQuantity != null && x.PartialProformaQuantity != null ? true : false; return x; }).ToList();
                    // Credit notes are limited by what was invoiced, not by what was delivered.
                    order.OrderItems.Select(x => { x.isCreditNoteEnabled = x.DispatchedQuantity > x.CreditNoteQuantity && x.DispatchedQuantity != null && x.CreditNoteQuantity != null ? true : false; return x; }).ToList();
                    if (order.Suborders != null)
                    {
                        // Suborder items get the same three rules, computed from their own
                        // counters.
                        foreach (Suborder s in order.Suborders)
                        {
                            s.OrderItems.Select(x => { x.isDispatchEnabled = x.DeliveryNoteQuantity > x.DispatchedQuantity && x.DeliveryNoteQuantity != null && x.DispatchedQuantity != null ? true : false; return x; }).ToList();
                            s.OrderItems.Select(x => { x.isPartialProformaEnabled = x.DeliveryNoteQuantity > x.PartialProformaQuantity && x.DeliveryNoteQuantity != null && x.PartialProformaQuantity != null ? true : false; return x; }).ToList();
                            s.OrderItems.Select(x => { x.isCreditNoteEnabled = x.DispatchedQuantity > x.CreditNoteQuantity && x.DispatchedQuantity != null && x.CreditNoteQuantity != null ? true : false; return x; }).ToList();
                        }
                    }
                }
            }
        }
    }
}
