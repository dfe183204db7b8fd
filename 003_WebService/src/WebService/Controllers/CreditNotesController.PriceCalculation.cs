/*
 * Walks each order item and sums its price times quantity, returned transportation, positive print
 * prices, per-unit logo handling, and governmental and additional costs. Each cost's own result is
 * written back onto the same objects as TotalHandlingCost, CurrentOrdPrice or zeroed logo charges.
 * The sum then sets OrderCurrentAmount and OrderCurrentAmountWithVAT on the order passed in, and
 * that same instance is returned.
 */
using Models;
using System;
using System.Web.Http;
using WebService.Utils;

namespace WebService.Controllers
{
    public partial class CreditNotesController : ApiController
    {
        /// <summary>
        /// Prices of a credit note: the credited quantity (OrderedQuantity) of each order item with its per unit costs,
        /// the transportation when it is returned; one-off costs are not credited
        /// </summary>
        private Order CalculateCreditNotePrices(Order order)
        {
            // The total grows through lifted decimal? arithmetic. Once any added term is null,
            // such as a null ProductPrice or quantity, the total becomes null and stays null for
            // every later item.
            decimal? finalPrice = 0;

            foreach (OrderItem orderItem in order.OrderItems)
            {
                decimal? quantity = (decimal?)orderItem.OrderedQuantity;
                finalPrice = finalPrice + (orderItem.ProductPrice * quantity);

                //returned transportation
                if (orderItem.ReturnTransportation == true && orderItem.OrderedQuantity2 != null && orderItem.OrderedQuantity2 > 0)
                {
                    // Quantity per packing is OrderedQuantity divided by OrderedQuantity2; e.g.
                    // 100 units in 4 packings give 25, and a transport cost of 2.50 adds 25 × 2.50
                    // = 62.50. The guard above keeps the divisor above zero, and a null
                    // OrderedQuantity converts to 0 here.
                    decimal? qtyPerpacking = Convert.ToDecimal(orderItem.OrderedQuantity) / Convert.ToDecimal(orderItem.OrderedQuantity2.Value);
                    // An updated cost wins whenever it is set and not negative, so an updated cost
                    // of 0 removes the transport charge. Otherwise the item's original cost is
                    // used, and if that is null nothing is added.
                    decimal? transportationCost = orderItem.UpdatedTransportationCost != null && orderItem.UpdatedTransportationCost >= 0 ? orderItem.UpdatedTransportationCost : orderItem.OrderItemTransportationCost;
                    if (transportationCost != null)
                    {
                        finalPrice = finalPrice + (qtyPerpacking * transportationCost);
                    }
                }

                //logo printing
                if (orderItem.OrderLogos != null)
                {
                    foreach (OrderLogo orderLogo in orderItem.OrderLogos)
                    {
                        // A print price counts only when positive; a null price compares false and
                        // is skipped.
                        if (orderLogo.ProductPrintPrice > 0)
                        {
                            finalPrice = finalPrice + (orderLogo.ProductPrintPrice * quantity);
                        }
                        // Only PerUnit handling with a positive cost is credited, as HandlingCost
                        // × quantity stored in TotalHandlingCost. Any other type, or a null or
                        // non-positive cost, sets TotalHandlingCost to 0, so the returned order
                        // shows nothing credited for it.
                        if (orderLogo.HandlingCostTypeCode == "PerUnit" && orderLogo.HandlingCost > 0)
                        {
                            orderLogo.TotalHandlingCost = orderLogo.HandlingCost * quantity;
                            finalPrice = finalPrice + orderLogo.TotalHandlingCost;
                        }
                        else
                        {
                            orderLogo.TotalHandlingCost = 0;
                        }
                        // Written back as 0 on the order so the returned logo objects agree with
                        // the credited total.
                        orderLogo.ScreenChargesCost = 0;
                        orderLogo.SetupCost = 0;
                        orderLogo.ToolCost = 0;
                    }
                }

                if (orderItem.ProductGovernmentalCosts != null)
                {
                    foreach (OrderItem_ProductGovernmentalCost orderItemPGC in orderItem.ProductGovernmentalCosts)
                    {
                        // The type match is exact and case-sensitive; any type other than PerUnit,
                        // or a PerKg item lacking weight data, is credited as 0.
                        if (orderItemPGC.CostTypeCode == "PerUnit")
                        {
                            orderItemPGC.CurrentOrdPrice = orderItemPGC.Price * quantity;
                        }
                        else if (orderItemPGC.CostTypeCode == "PerKg" && orderItem.UnitWeight != null && orderItem.PiecesPerUnit != null && orderItem.PiecesPerUnit > 0)
                        {
                            // The PerKg credit is Price × OrderedQuantity × UnitWeight /
                            // PiecesPerUnit; e.g. 0.40 per kg, 100 pieces and a 5 kg unit of 10
                            // pieces give 0.40 × 100 × 5 / 10 = 20. The guard rules out a null or
                            // zero divisor.
                            orderItemPGC.CurrentOrdPrice = ((orderItemPGC.Price * (decimal)orderItem.OrderedQuantity.Value) * Convert.ToDecimal(orderItem.UnitWeight.Value)) / (decimal)orderItem.PiecesPerUnit.Value;
                            // Only the PerKg result goes through FormatUtils.LinkRound; PerUnit
                            // results keep full precision.
                            orderItemPGC.CurrentOrdPrice = FormatUtils.LinkRound(orderItemPGC.CurrentOrdPrice).Value;
                        }
                        else
                        {
                            orderItemPGC.CurrentOrdPrice = 0;
                        }
                        finalPrice = finalPrice + orderItemPGC.CurrentOrdPrice;
                    }
                }

                if (orderItem.ProductAdditionalCosts != null)
                {
                    foreach (OrderItem_ProductAdditionalCost orderItemPAC in orderItem.ProductAdditionalCosts)
                    {
                        // When options exist, the price of the first option in the list replaces
                        // the cost's own Price, and the other options are ignored.
                        decimal? productPrice = (orderItemPAC.ProductAdditionalCostOptions == null || orderItemPAC.ProductAdditionalCostOptions.Count == 0) ? orderItemPAC.Price : orderItemPAC.ProductAdditionalCostOptions[0].Price;

                        // Uses the same PerUnit and PerKg formulas as above, applied to the chosen
                        // price; a null chosen price gives 0.
                        if (orderItemPAC.CostTypeCode == "PerUnit" && productPrice != null)
                        {
                            orderItemPAC.CurrentOrdPrice = productPrice * quantity;
                        }
                        else if (orderItemPAC.CostTypeCode == "PerKg" && productPrice != null && orderItem.UnitWeight != null && orderItem.PiecesPerUnit != null && orderItem.PiecesPerUnit > 0)
                        {
                            orderItemPAC.CurrentOrdPrice = ((productPrice * (decimal)orderItem.OrderedQuantity.Value) * Convert.ToDecimal(orderItem.UnitWeight.Value)) / (decimal)orderItem.PiecesPerUnit.Value;
                            orderItemPAC.CurrentOrdPrice = FormatUtils.LinkRound(orderItemPAC.CurrentOrdPrice).Value;
                        }
                        else
                        {
                            orderItemPAC.CurrentOrdPrice = 0;
                        }
                        finalPrice = finalPrice + orderItemPAC.CurrentOrdPrice;
                    }
                }
            }

            decimal? VATPercentage = (decimal?)order.VATPercentage;
            // VAT is rounded to 2 decimals with Math.Round's default banker's rounding, while the
            // net total is left unrounded. For example, a net of 100.00 at 21 gives 21.00 VAT and
            // 121.00 with VAT. A null, zero or negative percentage makes both amounts equal the
            // net total.
            if (VATPercentage > 0)
            {
                decimal? VATAmount = Math.Round(finalPrice.Value * VATPercentage.Value / 100, 2);
                order.OrderCurrentAmount = finalPrice;
                order.OrderCurrentAmountWithVAT = finalPrice + VATAmount;
            }
            else
            {
                order.OrderCurrentAmount = finalPrice;
                order.OrderCurrentAmountWithVAT = finalPrice;
            }

            // The same Order instance passed in is returned, already updated.
            return order;
        }
    }
}
