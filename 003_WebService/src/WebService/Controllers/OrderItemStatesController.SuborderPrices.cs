/*
 * Computes invoice amounts for the first suborder of an order, writing the results back into the
 * same Order object and into the matching suborder entry of CurrentInvoiceDetails. Transport cost
 * is settled first: on a first invoice it is charged, otherwise CheckTransCost against
 * prevInvoiceDetails decides whether it is charged or recorded as avoided. Each order item then
 * adds its price, fees, logo charges, governmental costs and additional costs to one running
 * subtotal. One-off charges count only when the firstInvoice flag or IsFirstInvoiceForOrderItem
 * says the item is being invoiced for the first time, and skipped ones are zeroed on the model.
 */
using System;
using System.Data;
using System.Web.Http;
using DataLayer;
using System.Data.SqlClient;
using System.Web.Http.Cors;
using Models;
using WebService.Utils;

namespace WebService.Controllers
{
    public partial class OrderItemStatesController : ApiController
    {
        /// <summary>
        /// Only Suborders[0] is priced, and other suborders are ignored. returnOrder is the same
        /// reference as order, so every assignment below also changes the caller's object.
        /// </summary>
        private Order CalculateSubOrderWisePrices(Order order, bool firstInvoice, DataTable prevInvoiceDetails, CurrentInvoiceDetails cid)
        {
            Order returnOrder = order;
            decimal? OrderSubTotal = 0;
            // Stays 0 on a later invoice when CheckTransCost returns false or when no cid entry
            // matches the suborder.
            decimal? OrderAggTransportCost = 0;

            if (firstInvoice == false)
            {
                OrderSubTotal = 0;
                OrderAggTransportCost = 0;

                // Only the cid entry whose SubOrderId matches the priced suborder is updated.
                // Without a match nothing here changes and no transport cost enters the subtotal.
                foreach (var x in cid.Suborders)
                {
                    if (x.SubOrderId ==returnOrder.Suborders[0].SuborderID)
                    {
                        bool isTransportCostIncluded = CheckTransCost(x.SubOrderId, prevInvoiceDetails);
                        if (isTransportCostIncluded)
                        {
                            x.TransportationCostIncluded = true;
                            x.CurrentTransportationCost = returnOrder.Suborders[0].SuborderTransportationCost;
                            x.AvoidedTransportationCost = 0;
                            OrderAggTransportCost = returnOrder.Suborders[0].SuborderTransportationCost;
                        }
                        else
                        {
                            // Zeroing the suborder's own transport cost leaves no transport charge
                            // on the returned order, while AvoidedTransportationCost keeps the
                            // amount that was skipped.
                            x.TransportationCostIncluded = false;
                            x.CurrentTransportationCost = 0;
                            x.AvoidedTransportationCost = returnOrder.Suborders[0].SuborderTransportationCost;
                            returnOrder.Suborders[0].SuborderTransportationCost = 0;
                        }
                    }
                }
            }
            else
            {
                // On a first invoice the transport cost is taken even if no cid entry matches.
                OrderAggTransportCost = returnOrder.Suborders[0].SuborderTransportationCost;

                foreach (var x in cid.Suborders)
                {
                    if (x.SubOrderId == returnOrder.Suborders[0].SuborderID)
                    {
                        x.TransportationCostIncluded = true;
                        x.CurrentTransportationCost = returnOrder.Suborders[0].SuborderTransportationCost;
                        x.AvoidedTransportationCost = 0;
                    }
                }
            }

            // Transport cost seeds the running subtotal, which then accumulates across all items
            // of the suborder and is not reset per item.
            OrderSubTotal = OrderSubTotal + OrderAggTransportCost;

            foreach (var orderitem in returnOrder.Suborders[0].OrderItems)
            {

                #region Get Is First Invoice For OrderItem (First 1.3) ---> by this we decide SetupCost Add or not
                // Decides whether one-off charges are billed for this item: screen, setup,
                // non-unit handling, tooling and per-order costs.
                bool firstInvoiceForOI;
                if (firstInvoice == true)
                {
                    firstInvoiceForOI = true;
                }
                else
                {
                    firstInvoiceForOI = IsFirstInvoiceForOrderItem((int)orderitem.OrderItemID, prevInvoiceDetails);
                    
                }
                #endregion


                #region (First 1.0)  it Calculates  orderitem sub total

                // This uses nullable arithmetic, so a null ProductPrice or OrderedQuantity makes
                // the running total null, and it stays null through later additions. For example,
                // price 3.50 and quantity 10 add 35.00.
                OrderSubTotal = OrderSubTotal + (orderitem.ProductPrice * (decimal?)orderitem.OrderedQuantity);
                if(orderitem.OrderitemCustomFee != null && orderitem.OrderitemCustomFee > 0)
                {
                    // The custom fee is folded into the item's own ShippingFee, with a null fee
                    // treated as 0, so the shipping branch below picks it up.
                    orderitem.ShippingFee = orderitem.ShippingFee != null ? orderitem.ShippingFee : 0;
                    orderitem.ShippingFee = orderitem.ShippingFee + orderitem.OrderitemCustomFee;
                }
                if (orderitem.ShippingFee != null && orderitem.ShippingFee > 0)
                {
                    OrderSubTotal = OrderSubTotal + orderitem.ShippingFee;
                }
                #endregion 


                #region ProductLogoAdditionalCosts (First 1.2) 

                if (orderitem.OrderLogos.Count > 0)
                {
                    foreach (var logo in orderitem.OrderLogos)
                    {
                        if (logo.ProductPrintPrice > 0)
                        {
                            // Print price is per unit, so it is charged on every invoice in
                            // proportion to quantity.
                            OrderSubTotal = OrderSubTotal + (logo.ProductPrintPrice * (decimal?)orderitem.OrderedQuantity);
                        }
                        if (logo.ScreenChargesCost > 0)
                        {
                            if (firstInvoiceForOI)
                            {
                                OrderSubTotal = OrderSubTotal + logo.ScreenChargesCost;
                            }
                            else
                            {
                                // Zeroed so the returned logo shows no screen charge for this
                                // invoice.
                                logo.ScreenChargesCost = 0;
                            }
                        }

                        if (logo.SetupCost > 0)
                        {
                            if (firstInvoiceForOI)
                            {
                                OrderSubTotal = OrderSubTotal + logo.SetupCost;
                            }
                            else
                            {
                                logo.SetupCost = 0;
                            }
                        }

                        if (logo.TotalHandlingCost > 0)
                        {
                            // Per-unit handling is recomputed from HandlingCost and quantity,
                            // overwriting TotalHandlingCost, and is charged on every invoice. This
                            // branch is entered only when TotalHandlingCost was already positive.
                            // Any other type code is treated as a one-off charge.
                            if (logo.HandlingCostTypeCode == "PerUnit")
                            {
                                logo.TotalHandlingCost = logo.HandlingCost * (decimal?)orderitem.OrderedQuantity;
                                OrderSubTotal = OrderSubTotal + logo.TotalHandlingCost;
                            }
                            else
                            {
                                if (firstInvoiceForOI)
                                {
                                    OrderSubTotal = OrderSubTotal + logo.TotalHandlingCost;
                                }
                                else
                                {
                                    logo.TotalHandlingCost = 0;
                                }
                            }
                        }

                        if (logo.ToolCost > 0)
                        {
                            if (firstInvoiceForOI)
                            {
                                OrderSubTotal = OrderSubTotal + logo.ToolCost;
                            }
                            else
                            {
                                logo.ToolCost = 0;
                            }
                        }
                    }
                }
                #endregion


                #region ProductGovernmentalCosts (First 1.4) &  ProductAdditionalCosts (First 1.5)

                if (orderitem.ProductGovernmentalCosts.Count > 0)
                {
                    foreach (var pgc in orderitem.ProductGovernmentalCosts)
                    {
                        // Costs whose CurrentOrdPrice is zero, negative or null are skipped
                        // entirely, as are type codes other than the three handled here.
                        if (pgc.CurrentOrdPrice > 0)
                        {
                            if (pgc.CostTypeCode == "PerOrder")
                            {
                                if (firstInvoiceForOI)
                                {
                                    OrderSubTotal = OrderSubTotal + pgc.CurrentOrdPrice;
                                }
                                else
                                {
                                    pgc.CurrentOrdPrice = 0;
                                }
                            }
                            else if (pgc.CostTypeCode == "PerUnit")
                            {

                                pgc.CurrentOrdPrice = pgc.Price * (decimal?)orderitem.OrderedQuantity;
                                OrderSubTotal = OrderSubTotal + pgc.CurrentOrdPrice;
                            }
                            else if (pgc.CostTypeCode == "PerKg")
                            {
                                // When PiecesPerUnit is not positive, the cost is neither
                                // recalculated nor added.
                                if (orderitem.PiecesPerUnit > 0)
                                {
                                    // The weight-based cost is Price × quantity × UnitWeight ÷
                                    // PiecesPerUnit, rounded with LinkRound. For example, price 2,
                                    // quantity 10, unit weight 0.5 and 4 pieces per unit give 20 ×
                                    // 0.5 ÷ 4 = 2.5. UnitWeight must have a value here.
                                    decimal? amt = pgc.Price * (decimal)orderitem.OrderedQuantity;
                                    decimal? uw = Convert.ToDecimal(orderitem.UnitWeight.Value);
                                    decimal? amt2 = amt * uw;
                                    decimal? amt3 = amt2 / orderitem.PiecesPerUnit;
                                    pgc.CurrentOrdPrice = amt3;
                                    pgc.CurrentOrdPrice = FormatUtils.LinkRound(pgc.CurrentOrdPrice);
                                    OrderSubTotal = OrderSubTotal + pgc.CurrentOrdPrice;
                                }
                            }
                        }
                    }
                }

                if (orderitem.ProductAdditionalCosts.Count > 0)
                {
                    foreach (var add in orderitem.ProductAdditionalCosts)
                    {
                        if (add.CurrentOrdPrice > 0)
                        {
                            // The unit price comes from the first option when an options list
                            // exists, otherwise from Price with null treated as 0. It is used only
                            // by the PerUnit and PerKg branches.
                            decimal add2 = (add.ProductAdditionalCostOptions == null)
                                ? (add.Price.GetValueOrDefault())
                                : (add.ProductAdditionalCostOptions[0].Price.Value);
                            if (add.CostTypeCode == "PerOrder")
                            {
                                if (firstInvoiceForOI)
                                {
                                    // PerOrder adds the stored CurrentOrdPrice, not the option or
                                    // base price.
                                    OrderSubTotal = OrderSubTotal + add.CurrentOrdPrice;
                                }
                                else
                                {
                                    add.CurrentOrdPrice = 0;
                                }
                            }
                            else if (add.CostTypeCode == "PerUnit")
                            {

                                add.CurrentOrdPrice = add2 * (decimal?)orderitem.OrderedQuantity;
                                OrderSubTotal = OrderSubTotal + add.CurrentOrdPrice;
                            }
                            else if (add.CostTypeCode == "PerKg")
                            {
                                if (orderitem.PiecesPerUnit > 0)
                                {
                                    // Same weight formula as the governmental PerKg cost, applied
                                    // to the option or base price chosen above.
                                    add.CurrentOrdPrice = add2 * (decimal)orderitem.OrderedQuantity * Convert.ToDecimal(orderitem.UnitWeight.Value) / (decimal)orderitem.PiecesPerUnit;
                                    add.CurrentOrdPrice = FormatUtils.LinkRound(add.CurrentOrdPrice);
                                    OrderSubTotal = OrderSubTotal + add.CurrentOrdPrice;
                                }
                            }
                        }
                    }
                }
                #endregion

                // This is set inside the item loop, so afterwards it holds the running total
                // through the last item. With no items it is left unchanged. LinkRound applies
                // only to this stored value, while the VAT below uses the unrounded subtotal.
                returnOrder.Suborders[0].SuborderAmountWithTransportationCost = FormatUtils.LinkRound(OrderSubTotal);
                #region (First 2.5.3)  --> Calculate Order total after adding VAT amount value to sub total
                decimal? VATper = returnOrder.VATPercentage == null ? null : (decimal?)returnOrder.VATPercentage;
                decimal? Order_VAT = 0;
                decimal? OrderToTalPrice = 0;
                OrderToTalPrice = 0;
                Order_VAT = 0;
                // A null VAT percentage makes this comparison false, so the subtotal is stored
                // without VAT.
                if (VATper > 0)
                {
                    // Math.Round to two decimals uses banker's rounding by default. For example, a
                    // subtotal of 100.00 at 21% gives VAT of 21.00 and a total of 121.00.
                    Order_VAT = Math.Round(OrderSubTotal.Value * VATper.Value / 100, 2);
                    OrderToTalPrice = OrderSubTotal + Order_VAT;
                    returnOrder.Suborders[0].SuborderAmountWithTransportationCostAndVAT = OrderToTalPrice;
                }
                else
                {
                    // This stores the unrounded subtotal, unlike
                    // SuborderAmountWithTransportationCost.
                    returnOrder.Suborders[0].SuborderAmountWithTransportationCostAndVAT = OrderSubTotal;
                }
                #endregion
            }

            // The returned object is the caller's order, now carrying the priced first suborder.
            return returnOrder;
        }
    }
}
