/*
 * Private helpers for the reports controller that answer yes/no questions about orders and
 * suborders. The two acceptance checks look at an order item's first state coded order_accepted,
 * compared case-insensitively, and require its dynamic Properties to carry StateOptionCode
 * accept_order. Each suborder check walks the suborder's order items and returns true at the first
 * item that qualifies, or false when the item list is null or nothing matches. Most of them first
 * filter items by the ISPs and PPs flags, then hand each item to the per-item helpers for
 * dispatch, payment, invoice or delivery-note status.
 */
using log4net;
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using static WebService.Controllers.DeliveryNotesController;

namespace WebService.Controllers
{
    public partial class ReportsController : ApiController
    {
        #region helper methods

        /// <summary>
        /// Only the first state coded order_accepted is examined, so a later duplicate state
        /// holding accept_order does not count.
        /// </summary>
        private bool isOrderItemAccepted(OrderItem oi)
        {
            if (oi.OrderItemStates != null)
            {
                OrderItemState oitmstate = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "order_accepted").FirstOrDefault();

                if (oitmstate != null)
                {
                    dynamic oitmprops = oitmstate.Properties;
                    // The option code is turned into a string and lowercased before comparing, so
                    // Accept_Order also matches.
                    if (oitmprops != null && oitmprops.StateOptionCode != null && oitmprops.StateOptionCode.ToString().ToLower() == "accept_order")
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same test as the OrderItem overload, applied to the export detail type's own
        /// OrderItemStates list.
        /// </summary>
        private bool isOrderItemAccepted(ProductionLineExportOrderItemDetails oi)
        {
            if (oi.OrderItemStates != null)
            {
                OrderItemState oitmstate = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "order_accepted").FirstOrDefault();

                if (oitmstate != null)
                {
                    dynamic oitmprops = oitmstate.Properties;
                    if (oitmprops != null && oitmprops.StateOptionCode != null && oitmprops.StateOptionCode.ToString().ToLower() == "accept_order")
                        return true;
                }
            }

            return false;
        }

        private bool hasSuborderDispatchedOrderItemOnDate(Suborder sub, DateTime? ddFrom, DateTime? ddTo, bool ISPs, bool PPs,
                                                          bool OnlyOrdersWithShipmentInvoice = false, bool OnlyOrdersWithNormalInvoice = false, List<InvoiceItemDetails> OrderInvoices = null)
        {
            if (sub.OrderItems != null)
            {
                foreach (OrderItem oi in sub.OrderItems)
                {
                    // ISPs true keeps only internal stock items, PPs true keeps only the others,
                    // both false keeps every item, and both true keeps none because no item can be
                    // both. The invoice lookup runs only when at least one invoice flag is set,
                    // and either flag leads to the same OrderInvoices check.
                    if ((!ISPs || oi.isInternalStockProduct) && (!PPs || !oi.isInternalStockProduct) &&
                        isOrderItemDispatchedOnDate(oi, ddFrom, ddTo) && ((!OnlyOrdersWithShipmentInvoice && !OnlyOrdersWithNormalInvoice) || isOrderItemOnInvoice(oi, OrderInvoices)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool hasSuborderISPsPPs(Suborder sub, bool ISPs, bool PPs)
        {
            if (sub.OrderItems != null)
            {
                foreach (OrderItem oi in sub.OrderItems)
                {
                    // True once any item passes the ISPs/PPs filter, so with both flags false any
                    // non-empty item list gives true.
                    if ((!ISPs || oi.isInternalStockProduct) && (!PPs || !oi.isInternalStockProduct))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool hasSuborderNonDispatchedOrderItem(Suborder sub, bool ISPs, bool PPs)
        {
            if (sub.OrderItems != null)
            {
                foreach (OrderItem oi in sub.OrderItems)
                {
                    // An item counts only if it passes the same filter and is not yet dispatched.
                    if ((!ISPs || oi.isInternalStockProduct) && (!PPs || !oi.isInternalStockProduct) &&
                        !isOrderItemDispatched(oi))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool hasSuborderNonPaidOrderItem(Suborder sub, bool ISPs, bool PPs)
        {
            if (sub.OrderItems != null)
            {
                foreach (OrderItem oi in sub.OrderItems)
                {
                    // An item counts only if it passes the same filter and is not yet paid.
                    if ((!ISPs || oi.isInternalStockProduct) && (!PPs || !oi.isInternalStockProduct) &&
                        !isOrderItemPaid(oi))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the other suborder checks, no ISPs/PPs filter applies here, so any item found on
        /// the given delivery notes is enough.
        /// </summary>
        private bool hasSuborderOrderItemOnDeliveryNote(Suborder sub, List<DeliveryNoteListItem> OrderDeliveryNotes)
        {
            if (sub.OrderItems != null)
            {
                foreach (OrderItem oi in sub.OrderItems)
                {
                    if (isOrderItemOnDeliveryNote(oi, OrderDeliveryNotes))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
