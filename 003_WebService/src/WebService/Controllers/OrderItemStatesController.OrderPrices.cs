/*
 * Computes an order's current net total and VAT-inclusive total by walking every suborder and
 * order item. For each item it adds the product price times quantity, optional transport and
 * shipping, logo charges, governmental costs and additional costs. When firstInvoice is true every
 * charge is billed. Otherwise prevInvoices is checked item by item through
 * IsFirstInvoiceForOrderItem: one-off charges are either added or set to 0 on the model.
 * Recomputed amounts are written back onto suborders, items, logos and cost entries, and VAT is
 * applied last from the order's VATPercentage.
 */
using log4net;
using MimeKit;
using Models;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography;
using System.Web.Hosting;
using System.Web.Http;
using WebService.Utils;

namespace WebService.Controllers
{
    public partial class OrderItemStatesController : ApiController
    {


        /// <summary>
        /// Returns the order with OrderCurrentAmount and OrderCurrentAmountWithVAT set. When
        /// firstInvoice is false, prevInvoices must be non-null. If it has no rows, no item is
        /// summed and both amounts become 0. A null in any summed nullable value, such as
        /// ProductPrice, makes finalPrice null for the rest of the run, because lifted decimal
        /// addition propagates null. The VAT branch then throws on finalPrice.Value.
        /// </summary>
        public Order CalculateOrderWisePrices(Order order, bool firstInvoice, DataTable prevInvoices, CurrentInvoiceDetails cid)
        {
            // newOrder is assigned from order, not built fresh. The suborders, items and cost
            // entries edited below are reached through the same collections, so those edits are
            // also visible to the caller through order.
            Order newOrder = order;
            // Running net total across all suborders. It starts at 0 so that the first lifted
            // addition yields a value rather than null.
            decimal? finalPrice = 0;
            bool isOldSuborder;
            decimal? VATPercentage;
            decimal? FinalorderpriceWithVAT;
            decimal? VATAmount;
            if (!firstInvoice)
            {
                // Later-invoice branch. With no previous invoice rows, nothing is summed and the
                // order totals end up 0.
                if (prevInvoices.Rows.Count > 0)
                {
                    foreach (Suborder suborder in order.Suborders)
                    {
                        decimal? transportationCost = 0;
                        decimal? qtyPerpacking = 0;
                        // Reset for each suborder, so the suborder-level handling cost is added at
                        // most once per suborder, on the first item that qualifies.
                        bool hasTransportationHandlingCost = false;

                        foreach (OrderItem orderItem in suborder.OrderItems)
                        {
                            // Decides per item whether one-off charges are billed. True adds
                            // screen, setup, tool, flat handling and per-order costs. False writes
                            // 0 into those fields instead. Per-unit and per-kg costs are
                            // recomputed and added either way.
                            isOldSuborder = IsFirstInvoiceForOrderItem(orderItem.OrderItemID.Value, prevInvoices);
                            transportationCost = 0;

                            // Base price is ProductPrice times OrderedQuantity, e.g. 2.40 × 500 =
                            // 1200.00.
                            finalPrice = (finalPrice + (orderItem.ProductPrice * (decimal?)orderItem.OrderedQuantity));




                            if (newOrder.IncludeHandlingandTC)
                            {
                                // Ratio of OrderedQuantity to OrderedQuantity2 that scales
                                // transport and shipping; 500 and 5 give 100. OrderedQuantity2
                                // must be non-null and non-zero, or .Value or the decimal division
                                // throws.
                                qtyPerpacking = Convert.ToDecimal(orderItem.OrderedQuantity) / Convert.ToDecimal(orderItem.OrderedQuantity2.Value);
                                //shipper transportation cost
                                if (orderItem.UpdatedTransportationCost != null && orderItem.UpdatedTransportationCost >= 0)
                                {
                                    // An UpdatedTransportationCost of 0 or more overrides the
                                    // item's own cost, so an explicit 0 removes transport. Only
                                    // null or negative falls back to OrderItemTransportationCost,
                                    // which must then be non-null. With ratio 100 and cost 0.20,
                                    // 20.00 is added.
                                    transportationCost = qtyPerpacking * orderItem.UpdatedTransportationCost.Value;
                                }
                                else
                                {
                                    transportationCost = qtyPerpacking * orderItem.OrderItemTransportationCost.Value;
                                }

                                finalPrice = finalPrice + transportationCost;

                                //suborder transportation cost
                                if (isOldSuborder == true && hasTransportationHandlingCost == false && suborder.SuborderTransportationHandlingCost != null && suborder.SuborderTransportationHandlingCost > 0)
                                {
                                    // Added once per suborder, and the order of items matters. If
                                    // an earlier item's check returns false before the flag is
                                    // set, the else branch writes 0 to
                                    // SuborderTransportationHandlingCost. A later item returning
                                    // true then finds nothing above 0 to add.
                                    finalPrice = finalPrice + suborder.SuborderTransportationHandlingCost;
                                    hasTransportationHandlingCost = true;
                                }
                                else if (isOldSuborder == false && hasTransportationHandlingCost == false)
                                {
                                    //Update suborder Transportation HandlingCost to 0
                                    suborder.SuborderTransportationHandlingCost = 0;
                                }
                                //item transportation cost
                                if (orderItem.AdditionalTransporationCost != null && orderItem.AdditionalTransporationCost > 0)
                                {
                                    // Additional transport is scaled by the same quantity ratio as
                                    // the base transport cost.
                                    finalPrice = finalPrice + (qtyPerpacking * orderItem.AdditionalTransporationCost);
                                }

                                //Shipping charges
                                if (orderItem.OrderitemCustomFee != null && orderItem.OrderitemCustomFee > 0)
                                {
                                    // The custom fee is folded into ShippingFee before scaling,
                                    // with a null fee treated as 0; fee 2 plus custom fee 3 gives
                                    // 5.
                                    orderItem.ShippingFee = ((orderItem.ShippingFee == null) ? 0 : orderItem.ShippingFee) + orderItem.OrderitemCustomFee;
                                }
                                if (orderItem.ShippingFee != null && orderItem.ShippingFee > 0)
                                {

                                    // ShippingFee is overwritten with the scaled amount, e.g. 5 ×
                                    // ratio 100 = 500, and that stored value is what gets added.
                                    // Both this step and the custom-fee step write back to the
                                    // item, so running the method again on the same object adds
                                    // the custom fee and scales once more.
                                    orderItem.ShippingFee = qtyPerpacking * orderItem.ShippingFee;
                                    finalPrice = finalPrice + orderItem.ShippingFee;
                                }
                            }
                            //logo printing
                            if (orderItem.OrderLogos.Count > 0)
                            {
                                foreach (OrderLogo orderLogo in orderItem.OrderLogos)
                                {
                                    if (orderLogo.ProductPrintPrice > 0)
                                    {
                                        // Print price is charged per ordered unit on every
                                        // invoice, independent of the item check.
                                        finalPrice = finalPrice + (orderLogo.ProductPrintPrice * (decimal?)orderItem.OrderedQuantity);
                                    }
                                    if (orderLogo.ScreenChargesCost > 0)
                                    {
                                        // Screen charges, setup and tool cost are one-off per
                                        // logo. They are billed when the item check is true;
                                        // otherwise they are cleared, so the stored logo shows 0.
                                        if (isOldSuborder == true)
                                        {
                                            finalPrice = finalPrice + orderLogo.ScreenChargesCost;
                                        }
                                        else
                                        {
                                            orderLogo.ScreenChargesCost = 0;
                                        }
                                    }
                                    if (orderLogo.SetupCost > 0)
                                    {
                                        if (isOldSuborder == true)
                                        {
                                            finalPrice = finalPrice + orderLogo.SetupCost;
                                        }
                                        else
                                        {
                                            orderLogo.SetupCost = 0;
                                        }
                                    }
                                    if (orderLogo.TotalHandlingCost > 0)
                                    {
                                        // Handling is looked at only when TotalHandlingCost is
                                        // already above 0. For PerUnit it is rebuilt as
                                        // HandlingCost × OrderedQuantity and always billed. Any
                                        // other type code is a flat amount, handled like the other
                                        // one-off logo costs.
                                        if (orderLogo.HandlingCostTypeCode == "PerUnit")
                                        {
                                            orderLogo.TotalHandlingCost = orderLogo.HandlingCost * (decimal?)orderItem.OrderedQuantity;
                                            finalPrice = finalPrice + orderLogo.TotalHandlingCost;
                                        }
                                        else
                                        {
                                            if (isOldSuborder == true)
                                            {
                                                finalPrice = finalPrice + orderLogo.TotalHandlingCost;
                                            }
                                            else
                                            {
                                                orderLogo.TotalHandlingCost = 0;
                                            }
                                        }
                                    }
                                    if (orderLogo.ToolCost > 0)
                                    {
                                        if (isOldSuborder == true)
                                        {
                                            finalPrice = finalPrice + orderLogo.ToolCost;
                                        }
                                        else
                                        {
                                            orderLogo.ToolCost = 0;
                                        }
                                    }
                                }
                            }
                            if (orderItem.ProductGovernmentalCosts.Count > 0)
                            {
                                foreach (OrderItem_ProductGovernmentalCost orderItemPGC in orderItem.ProductGovernmentalCosts)
                                {
                                    // Only entries whose stored CurrentOrdPrice is above 0 are
                                    // considered, so an entry at 0 is skipped even when its Price
                                    // would give a non-zero per-unit amount. Type codes other than
                                    // PerOrder, PerUnit and PerKg add nothing.
                                    if (orderItemPGC.CurrentOrdPrice > 0)
                                    {
                                        if (orderItemPGC.CostTypeCode == "PerOrder")
                                        {
                                            // A per-order governmental cost follows the one-off
                                            // rule: billed when the item check is true, otherwise
                                            // cleared to 0.
                                            if (isOldSuborder == true)
                                            {
                                                finalPrice = finalPrice + orderItemPGC.CurrentOrdPrice;
                                            }
                                            else
                                            {
                                                orderItemPGC.CurrentOrdPrice = 0;
                                            }
                                        }
                                        else if (orderItemPGC.CostTypeCode == "PerUnit")
                                        {

                                            // The per-unit governmental cost overwrites
                                            // CurrentOrdPrice with Price × OrderedQuantity, e.g.
                                            // 0.05 × 500 = 25.00.
                                            orderItemPGC.CurrentOrdPrice = orderItemPGC.Price * (decimal?)orderItem.OrderedQuantity;
                                            finalPrice = finalPrice + orderItemPGC.CurrentOrdPrice;
                                        }
                                        else if (orderItemPGC.CostTypeCode == "PerKg")
                                        {
                                            // When PiecesPerUnit is null or 0, nothing is added
                                            // and CurrentOrdPrice keeps its previous value.
                                            if (orderItem.PiecesPerUnit != null && orderItem.PiecesPerUnit > 0)
                                            {
                                                // Per-kg cost is Price × OrderedQuantity ×
                                                // UnitWeight ÷ PiecesPerUnit, then passed through
                                                // FormatUtils.LinkRound. For example, 1.50 × 200 ×
                                                // 0.25 ÷ 10 = 7.50. UnitWeight must be non-null.
                                                orderItemPGC.CurrentOrdPrice = ((orderItemPGC.Price * (decimal)orderItem.OrderedQuantity.Value) * Convert.ToDecimal(orderItem.UnitWeight.Value)) / (decimal)orderItem.PiecesPerUnit.Value;
                                                orderItemPGC.CurrentOrdPrice = FormatUtils.LinkRound(orderItemPGC.CurrentOrdPrice).Value;

                                                finalPrice = finalPrice + orderItemPGC.CurrentOrdPrice;
                                            }

                                        }
                                    }
                                }
                            }
                            if (orderItem.ProductAdditionalCosts.Count > 0)
                            {
                                foreach (OrderItem_ProductAdditionalCost orderItemPAC in orderItem.ProductAdditionalCosts)
                                {

                                    if (orderItemPAC.CurrentOrdPrice > 0)
                                    {
                                        decimal productPrice;
                                        // The unit price used by PerUnit and PerKg comes from
                                        // Price only when there are no cost options and Price is
                                        // set. Otherwise the first option's price is used, which
                                        // throws if the options list is null or empty or that
                                        // Price is null. This runs even for PerOrder, which
                                        // ignores the value.
                                        if ((orderItemPAC.ProductAdditionalCostOptions == null) && (orderItemPAC.Price != null))
                                        {
                                            productPrice = orderItemPAC.Price.Value;
                                        }
                                        else
                                        {
                                            productPrice = orderItemPAC.ProductAdditionalCostOptions[0].Price.Value;
                                        }

                                        if (orderItemPAC.CostTypeCode == "PerOrder")
                                        {
                                            // A per-order additional cost bills the stored
                                            // CurrentOrdPrice under the one-off rule, or clears it
                                            // to 0.
                                            if (isOldSuborder == true)
                                            {
                                                finalPrice = finalPrice + orderItemPAC.CurrentOrdPrice;
                                            }
                                            else
                                            {
                                                orderItemPAC.CurrentOrdPrice = 0;
                                            }
                                        }
                                        else if (orderItemPAC.CostTypeCode == "PerUnit")
                                        {

                                            // The per-unit additional cost is rebuilt from the
                                            // resolved unit price, e.g. 0.15 × 500 = 75.00.
                                            orderItemPAC.CurrentOrdPrice = productPrice * (decimal?)orderItem.OrderedQuantity;
                                            finalPrice = finalPrice + orderItemPAC.CurrentOrdPrice;
                                        }
                                        else if (orderItemPAC.CostTypeCode == "PerKg")
                                        {
                                            if (orderItem.PiecesPerUnit != null && orderItem.PiecesPerUnit > 0)
                                            {
                                                // Same per-kg formula and rounding as for
                                                // governmental costs, but using the resolved unit
                                                // price.
                                                orderItemPAC.CurrentOrdPrice = (((productPrice) * (decimal)orderItem.OrderedQuantity.Value) * Convert.ToDecimal(orderItem.UnitWeight.Value)) / (decimal)orderItem.PiecesPerUnit.Value;
                                                orderItemPAC.CurrentOrdPrice = FormatUtils.LinkRound(orderItemPAC.CurrentOrdPrice).Value;

                                                finalPrice = finalPrice + orderItemPAC.CurrentOrdPrice;
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // First-invoice branch. It has the same cost structure as above, but every one-off
                // charge is billed, nothing is cleared and prevInvoices is not read.
                foreach (Suborder suborder in order.Suborders)
                {
                    decimal? transportationCost = 0;
                    decimal? qtyPerpacking = 0;
                    bool hasTransportationHandlingCost = false;

                    foreach (OrderItem orderItem in suborder.OrderItems)
                    {

                        finalPrice = (finalPrice + (orderItem.ProductPrice * ((decimal?)orderItem.OrderedQuantity)));
                        transportationCost = 0;

                        if (newOrder.IncludeHandlingandTC)
                        {
                            // The same quantity ratio as in the other branch, with the same
                            // requirement that OrderedQuantity2 be non-null and non-zero.
                            qtyPerpacking = Convert.ToDecimal(orderItem.OrderedQuantity) / Convert.ToDecimal(orderItem.OrderedQuantity2.Value);
                            //shipper transportation cost
                            if (orderItem.UpdatedTransportationCost != null && orderItem.UpdatedTransportationCost >= 0)
                            {
                                transportationCost = qtyPerpacking * orderItem.UpdatedTransportationCost.Value;
                            }
                            else
                            {
                                transportationCost = qtyPerpacking * orderItem.OrderItemTransportationCost.Value;
                            }

                            finalPrice = finalPrice + transportationCost;

                            //suborder transportation cost
                            if (hasTransportationHandlingCost == false && suborder.SuborderTransportationHandlingCost != null && suborder.SuborderTransportationHandlingCost > 0)
                            {
                                // The suborder handling cost is added for the first item reached
                                // while the flag is false, provided the cost is above 0. It is
                                // never cleared in this branch.
                                finalPrice = finalPrice + suborder.SuborderTransportationHandlingCost;
                                hasTransportationHandlingCost = true;
                            }

                            //item transportation cost
                            if (orderItem.AdditionalTransporationCost != null && orderItem.AdditionalTransporationCost > 0)
                            {
                                finalPrice = finalPrice + (qtyPerpacking * orderItem.AdditionalTransporationCost);
                            }

                            //Shipping charges
                            if (orderItem.OrderitemCustomFee != null && orderItem.OrderitemCustomFee > 0)
                            {
                                orderItem.ShippingFee = ((orderItem.ShippingFee == null) ? 0 : orderItem.ShippingFee) + orderItem.OrderitemCustomFee;
                            }
                            if (orderItem.ShippingFee != null && orderItem.ShippingFee > 0)
                            {
                                // As in the other branch, ShippingFee ends up holding the
                                // ratio-scaled fee that is added to the total.
                                orderItem.ShippingFee = qtyPerpacking * orderItem.ShippingFee;
                                finalPrice = finalPrice + orderItem.ShippingFee;
                            }
                        }

                        //logo printing
                        if (orderItem.OrderLogos.Count > 0)
                        {
                            foreach (OrderLogo orderLogo in orderItem.OrderLogos)
                            {
                                if (orderLogo.ProductPrintPrice > 0)
                                {
                                    finalPrice = finalPrice + (orderLogo.ProductPrintPrice * (decimal?)orderItem.OrderedQuantity);
                                }
                                if (orderLogo.ScreenChargesCost > 0)
                                {
                                    finalPrice = finalPrice + orderLogo.ScreenChargesCost;
                                }
                                if (orderLogo.SetupCost > 0)
                                {
                                    finalPrice = finalPrice + orderLogo.SetupCost;
                                }
                                if (orderLogo.TotalHandlingCost > 0)
                                {
                                    if (orderLogo.HandlingCostTypeCode == "PerUnit")
                                    {
                                        // TotalHandlingCost is stored, and the same product
                                        // HandlingCost × OrderedQuantity is added to the total.
                                        orderLogo.TotalHandlingCost = orderLogo.HandlingCost * (decimal?)orderItem.OrderedQuantity;
                                        finalPrice = finalPrice + (orderLogo.HandlingCost * (decimal?)orderItem.OrderedQuantity);
                                    }
                                    else
                                    {
                                        finalPrice = finalPrice + orderLogo.TotalHandlingCost;
                                    }
                                }
                                if (orderLogo.ToolCost > 0)
                                {
                                    finalPrice = finalPrice + orderLogo.ToolCost;
                                }
                            }
                        }
                        if (orderItem.ProductGovernmentalCosts.Count > 0)
                        {
                            foreach (OrderItem_ProductGovernmentalCost orderItemPGC in orderItem.ProductGovernmentalCosts)
                            {
                                if (orderItemPGC.CurrentOrdPrice > 0)
                                {
                                    if (orderItemPGC.CostTypeCode == "PerOrder")
                                    {

                                        // A per-order governmental cost is billed exactly as
                                        // stored, with no recomputation.
                                        finalPrice = finalPrice + orderItemPGC.CurrentOrdPrice;

                                    }
                                    else if (orderItemPGC.CostTypeCode == "PerUnit")
                                    {

                                        orderItemPGC.CurrentOrdPrice = orderItemPGC.Price * (decimal?)orderItem.OrderedQuantity;
                                        finalPrice = finalPrice + orderItemPGC.CurrentOrdPrice;
                                    }
                                    else if (orderItemPGC.CostTypeCode == "PerKg")
                                    {
                                        if (orderItem.PiecesPerUnit != null && orderItem.PiecesPerUnit > 0)
                                        {
                                            // Same per-kg formula and LinkRound step as in the
                                            // later-invoice branch, e.g. 1.50 × 200 × 0.25 ÷ 10 =
                                            // 7.50.
                                            orderItemPGC.CurrentOrdPrice = ((orderItemPGC.Price * (decimal)orderItem.OrderedQuantity.Value) * Convert.ToDecimal(orderItem.UnitWeight.Value)) / (decimal)orderItem.PiecesPerUnit.Value;
                                            orderItemPGC.CurrentOrdPrice = FormatUtils.LinkRound(orderItemPGC.CurrentOrdPrice).Value;

                                            finalPrice = finalPrice + orderItemPGC.CurrentOrdPrice;
                                        }

                                    }
                                }
                            }
                        }
                        if (orderItem.ProductAdditionalCosts.Count > 0)
                        {
                            foreach (OrderItem_ProductAdditionalCost orderItemPAC in orderItem.ProductAdditionalCosts)
                            {
                                if (orderItemPAC.CurrentOrdPrice > 0)
                                {
                                    decimal productPrice;
                                    // The unit price is resolved as in the other branch, with the
                                    // same exception on null or empty options.
                                    if ((orderItemPAC.ProductAdditionalCostOptions == null) && (orderItemPAC.Price != null))
                                    {
                                        productPrice = orderItemPAC.Price.Value;
                                    }
                                    else
                                    {
                                        productPrice = orderItemPAC.ProductAdditionalCostOptions[0].Price.Value;
                                    }

                                    if (orderItemPAC.CostTypeCode == "PerOrder")
                                    {
                                        // A per-order additional cost is billed as stored, with no
                                        // recomputation.
                                        finalPrice = finalPrice + orderItemPAC.CurrentOrdPrice;
                                    }
                                    else if (orderItemPAC.CostTypeCode == "PerUnit")
                                    {
                                        orderItemPAC.CurrentOrdPrice = productPrice * (decimal?)orderItem.OrderedQuantity;
                                        finalPrice = finalPrice + orderItemPAC.CurrentOrdPrice;
                                    }
                                    else if (orderItemPAC.CostTypeCode == "PerKg")
                                    {
                                        if (orderItem.PiecesPerUnit != null && orderItem.PiecesPerUnit > 0)
                                        {
                                            orderItemPAC.CurrentOrdPrice = (((productPrice) * (decimal)orderItem.OrderedQuantity.Value) * Convert.ToDecimal(orderItem.UnitWeight.Value)) / (decimal)orderItem.PiecesPerUnit.Value;
                                            orderItemPAC.CurrentOrdPrice = FormatUtils.LinkRound(orderItemPAC.CurrentOrdPrice).Value;

                                            finalPrice = finalPrice + orderItemPAC.CurrentOrdPrice;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }


            // A null or non-positive VAT percentage means no VAT: both stored amounts then equal
            // the net total.
            VATPercentage = (decimal?)newOrder.VATPercentage;
            FinalorderpriceWithVAT = 0;
            VATAmount = 0;
            if (VATPercentage > 0)
            {
                // VAT is rounded to two decimals using Math.Round's default round-half-to-even for
                // decimal. Net 1234.50 at 21% gives 259.245, stored as 259.24, for a gross total
                // of 1493.74. The net finalPrice itself is not rounded.
                VATAmount = Math.Round(finalPrice.Value * VATPercentage.Value / 100, 2);
                FinalorderpriceWithVAT = finalPrice + VATAmount;

                newOrder.OrderCurrentAmount = finalPrice;
                newOrder.OrderCurrentAmountWithVAT = FinalorderpriceWithVAT;
            }
            else
            {
                newOrder.OrderCurrentAmount = finalPrice;
                newOrder.OrderCurrentAmountWithVAT = finalPrice;
            }

            // The returned object is the same one assigned from the order argument at the start,
            // now carrying both totals.
            return newOrder;
        }

    }

}
