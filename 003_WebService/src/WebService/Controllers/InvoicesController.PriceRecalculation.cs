 /*
  * Recomputes invoice prices held in a dynamic invoice object and writes the rounded values back
  * onto it as strings. For each suborder, a running total starts at the rounded transportation
  * cost. It then adds each order item's quantity-based product and print prices, plus flat logo,
  * government and additional charges, each rounded to two digits before it is added. The rounded
  * total is stored as the suborder amount with transportation, and the invoice's VAT percentage is
  * applied to produce the amount with VAT. The caller's object is changed in place, and the
  * boolean only reports whether invoice data was given.
  */
 using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Net.Http;
  using System.Web.Http;
  using Models;
  using System.Web.Http.Cors;
  using WebService.Utils;
  using DataLayer;

namespace WebService.Controllers // Main namespace defined
    {   

   public partial class InvoicesController : BaseController<Order>
   {
      /// <summary>
      /// UpdatePrices
      /// 
      /// Recalculates the rounded prices of the order items and the amounts of each suborder,
      /// with transportation costs and with VAT.
      /// 
      /// @param invData: the invoice data of the order
      /// @param SubOrderID: the suborder identifier
      /// @return true if the invoice data was given, false otherwise.
      /// </summary>
      /// <returns></returns>
      public bool UpdatePrices(dynamic invData, int SubOrderID)
        {
            // Divisor that turns VATPercentage into a fraction, so 21 is applied as 0.21.
            int percentRounded = 100;
            // Stays false only when invData is null; a present invoice with an empty suborder list
            // still returns true.
            bool res = false;
            try
            {
              
                if (invData != null)
                {
                    // orderTotal is overwritten at the start of every suborder, so amounts never
                    // carry over from one suborder into the next.
                    decimal? orderTotal = 0.0m;
                    if (invData.Suborders.Count > 0)
                    {
                        foreach (dynamic suborder in invData.Suborders)
                        {
                            decimal? suborderPrice = 0.0m;
                            // A transportation cost of exactly zero leaves the starting total at 0
                            // instead of passing it through rounding.
                            suborderPrice = ((decimal?)suborder.SuborderTransportationCost != 0m) ? FormatUtils.RoundPriceTo2Digit((decimal?)suborder.SuborderTransportationCost) : suborderPrice;
                            orderTotal = suborderPrice;

                            // A suborder with no order items ends with only its transportation
                            // cost as its amount.
                            foreach (dynamic oi in suborder.OrderItems)
                            {
                                decimal? unitPrice = FormatUtils.RoundPriceTo2Digit((decimal?)oi.ProductPrice);
                                decimal? qty = (decimal?)oi.OrderedQuantity;
                                decimal? printUnitPrice = 0m;
                                // The product price scales with quantity, for example a unit price
                                // of 2.50 with quantity 10 adds 25.00.
                                orderTotal = orderTotal + (unitPrice * qty);

                                // ProductPrice is replaced by its string form, so after this call
                                // the property holds text rather than a number.
                                oi.ProductPrice = (Convert.ToString(FormatUtils.RoundPriceTo2Digit(unitPrice)));

                                if (oi.OrderLogos.Count > 0)
                                {
                                    // The print price of each logo is multiplied by the item
                                    // quantity, while the screen, setup and handling charges below
                                    // are added once per logo, whatever the quantity.
                                    foreach (dynamic logo in oi.OrderLogos)
                                    {
                                        // Print price
                                        if (logo.ProductPrintPrice > 0)
                                        {
                                            // printUnitPrice is overwritten for each logo, but
                                            // each positive value is added before that, so two
                                            // logos at 0.40 on 10 units add 8.00 in total.
                                            printUnitPrice = FormatUtils.RoundPriceTo2Digit((decimal?)logo.ProductPrintPrice);
                                            orderTotal = orderTotal + (printUnitPrice * qty);
                                            // The print price is written back as a string, like
                                            // ProductPrice above.
                                            logo.ProductPrintPrice = (Convert.ToString(FormatUtils.RoundPriceTo2Digit(printUnitPrice)));
                                        }

                                        // Extra Color charges
                                        if (logo.ScreenChargesCost > 0)
                                        {
                                            decimal? screenChargesCost = FormatUtils.RoundPriceTo2Digit((decimal?)logo.ScreenChargesCost);
                                            orderTotal = orderTotal + screenChargesCost;
                                        }

                                        // Stamp & Die Costs
                                        if (logo.SetupCost > 0)
                                        {
                                            decimal? setupCost = FormatUtils.RoundPriceTo2Digit((decimal?)logo.SetupCost);
                                            orderTotal = orderTotal + setupCost;
                                        }

                                        // Handling Charges
                                        if (logo.TotalHandlingCost > 0)
                                        {
                                            decimal? handlingCost = FormatUtils.RoundPriceTo2Digit((decimal?)logo.TotalHandlingCost);
                                            orderTotal = orderTotal + handlingCost;
                                        }
                                    }
                                }

                                // Government Charges
                                if (oi.ProductGovernmentalCosts.Count > 0)
                                {
                                    // Government costs are added once per entry, not per unit, and
                                    // only positive CurrentOrdPrice values count.
                                    foreach (dynamic govCharge in (IEnumerable)oi.ProductGovernmentalCosts)
                                    {
                                        if (govCharge.CurrentOrdPrice > 0)
                                        {
                                            decimal? govCost = FormatUtils.RoundPriceTo2Digit((decimal?)govCharge.CurrentOrdPrice);
                                            orderTotal = orderTotal + govCost;
                                        }
                                    }
                                }
                                
                                // Additional costs
                                if (oi.ProductAdditionalCosts.Count > 0)
                                {
                                    // Additional costs follow the same rule as government charges:
                                    // they are flat, and only positive values are added.
                                    foreach (dynamic costs in (IEnumerable)oi.ProductAdditionalCosts)
                                    {
                                        if (costs.CurrentOrdPrice > 0)
                                        {
                                            decimal? lotcost = FormatUtils.RoundPriceTo2Digit((decimal?)costs.CurrentOrdPrice);
                                            orderTotal = orderTotal + lotcost;
                                        }
                                    }
                                }       
                            }
                            // The sum of the individually rounded parts is rounded once more
                            // before it is stored and used as the base for VAT.
                            orderTotal = FormatUtils.RoundPriceTo2Digit(orderTotal);
                            // Calculate Suborder amount with Transportation Costs
                            suborder.SuborderAmountWithTransportationCost = (Convert.ToString(orderTotal));

                            // Calculate Suborder amount with Transportation Costs and Vat
                            decimal? payVatAmount = (decimal?)invData.VATPercentage;
                            decimal? subTotalVAT = 0m;
                            decimal? subTotal = 0m;
                            // A zero, negative or null VATPercentage fails this test, so the
                            // amount with VAT then equals the amount with transportation.
                            if (payVatAmount > 0m)
                            {
                                //Compute the VAT amount
                                subTotal = (orderTotal * payVatAmount);
                                // For example, a total of 100.00 at 21 gives 2100 / 100 = 21.00,
                                // so subTotalVAT becomes 121.00 before the final rounding.
                                subTotal = (subTotal / percentRounded);

                                subTotalVAT = (orderTotal + subTotal);
                                suborder.SuborderAmountWithTransportationCostAndVAT = (Convert.ToString(FormatUtils.RoundPriceTo2Digit(subTotalVAT)));
                            }
                            else
                            {
                                suborder.SuborderAmountWithTransportationCostAndVAT = (Convert.ToString(orderTotal));
                            }
                        }
                    }

                    res = true;
                }
            }
            catch (Exception ecp)
            {                
                // Any failure is thrown again as a new Exception that carries only the original
                // message, so callers do not see the original exception type or stack trace.
                throw new Exception(ecp.Message);
            }
            return res;
        }




   }

}
