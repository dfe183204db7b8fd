/*
 * Recalculates the per-suborder totals of an invoice held as a dynamic object, writing the new
 * figures back into that same object rather than returning them. For each suborder,
 * UpdateGovtandTransportationPrices substitutes the supplied transport cost and sums the item
 * prices, logo charges, governmental costs and additional costs. It then stores the rounded total
 * without VAT and the total with VAT as strings on the suborder. Rounding goes through
 * FormatUtils, so the totals depend on its rounding rules.
 */
using DataLayer;
using log4net;
using Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Dynamic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;
using System.Web.UI;
using WebService.Utils;

namespace WebService.Controllers
{
    public partial class InvoicesController : BaseController<Order>
    {
        /// <summary>
        /// Returns true once a non-null invData has been walked, even when it has no suborders, and
        /// false when invData is null. SubOrderID is not read, so every suborder in invData is
        /// recalculated.
        /// </summary>
        public Boolean UpdateGovtandTransportationPrices(dynamic invData, int SubOrderID, decimal? transCost)
        {
            // Divisor that turns VATPercentage into a fraction: the amount times the percentage,
            // divided by 100.
            int x = 100;
            Boolean result = false;
            try
            {
                if (invData != null)
                {
                    if (invData.Suborders.Count > 0)
                    {
                        foreach (var SuborderItem in invData.Suborders)
                        {

                            // The running total starts at zero for each suborder, so suborders
                            // never share amounts.
                            decimal? SuborderAmount = 0;
                            decimal? SuborderTransportationCost = 0;

                            decimal? CurrentTransportationCost = (decimal?)SuborderItem.SuborderTransportationCost;
                            // Because the comparison is between nullable decimals, a null current
                            // cost counts as non-zero and also receives transCost. Only a suborder
                            // whose cost is exactly 0 keeps no transport charge.
                            if (CurrentTransportationCost != 0)
                            {
                                SuborderTransportationCost = transCost;
                                SuborderItem.SuborderTransportationCost = transCost;
                            }
                            // If transCost is null on a charged suborder, lifted decimal?
                            // arithmetic makes SuborderAmount null from here on.
                            SuborderAmount = SuborderAmount + SuborderTransportationCost;

                            foreach (var OrderItemSubItem in SuborderItem.OrderItems)
                            {
                                // Each order item gets transCost whether or not the suborder
                                // itself was charged for transport.
                                OrderItemSubItem.SuborderTransportationCost = transCost;
                                
                                decimal? ProductPrice = FormatUtils.RoundPriceTo2Digit((decimal?)OrderItemSubItem.ProductPrice);
                                
                                decimal? OrdQty = (decimal?)OrderItemSubItem.OrderedQuantity;
                                
                                // Example: price 4.50 and quantity 10 add 45.00. The price is
                                // rounded before it is multiplied, not after.
                                SuborderAmount = SuborderAmount + (ProductPrice * OrdQty);
                                OrderItemSubItem.ProductPrice =Convert.ToString(FormatUtils.RoundPriceTo2Digit(ProductPrice)); 
                                //print logo costs
                                if (OrderItemSubItem.OrderLogos.Count > 0)
                                {
                                    foreach (var OrderLogoItem in OrderItemSubItem.OrderLogos)
                                    {
                                        // Print price is charged per unit, so it is multiplied by
                                        // the ordered quantity. Screen, setup and handling costs
                                        // below are each added once per logo.
                                        if (OrderLogoItem.ProductPrintPrice > 0)
                                        {
                                            decimal? ProductPrintPrice = FormatUtils.RoundPriceTo2Digit((decimal?)OrderLogoItem.ProductPrintPrice);
                                         
                                             SuborderAmount = SuborderAmount + (ProductPrintPrice * OrdQty);
                                          
                                          OrderLogoItem.ProductPrintPrice =Convert.ToString(FormatUtils.RoundPriceTo2Digit(ProductPrintPrice));
                                        }
                                        if(OrderLogoItem.ScreenChargesCost > 0)
                                        {
                                            decimal? ScreenChargesCost = FormatUtils.RoundPriceTo2Digit((decimal?)OrderLogoItem.ScreenChargesCost);
                                            SuborderAmount = SuborderAmount + ScreenChargesCost;                                               
                                        }

                                        if (OrderLogoItem.SetupCost > 0)
                                        {
                                            decimal? SetupCost= FormatUtils.RoundPriceTo2Digit((decimal?)OrderLogoItem.SetupCost);
                                            SuborderAmount = SuborderAmount + SetupCost;
                                        }
                                        if (OrderLogoItem.TotalHandlingCost > 0)
                                        {
                                            decimal? TotalHandlingCost = FormatUtils.RoundPriceTo2Digit((decimal?)OrderLogoItem.TotalHandlingCost);
                                            SuborderAmount = SuborderAmount + TotalHandlingCost;
                                            
                                        }
                                      
                                    }
                                }
                                //governmental cost
                                if (OrderItemSubItem.ProductGovernmentalCosts.Count > 0)
                                {
                                    // Only positive governmental costs are added. Each one is
                                    // written back rounded as a number, while product and print
                                    // prices are written back as strings.
                                    foreach (var GovtCostsSubItem in OrderItemSubItem.ProductGovernmentalCosts)
                                    {

                                        if (GovtCostsSubItem.CurrentOrdPrice > 0)
                                        {
                                            decimal? CurrentOrdPrice = FormatUtils.RoundPriceTo2Digit((decimal?)GovtCostsSubItem.CurrentOrdPrice);
                                         
                                             GovtCostsSubItem.CurrentOrdPrice = CurrentOrdPrice;
                                            SuborderAmount = SuborderAmount + CurrentOrdPrice;
                                           

                                        }
                                    }

                                }
                                //addtional costs 
                                if (OrderItemSubItem.ProductAdditionalCosts.Count > 0)
                                {
                                    foreach (var AddCostsSubItem in OrderItemSubItem.ProductAdditionalCosts)
                                    {

                                        // Additional costs are added to the total, but unlike
                                        // governmental costs their rounded value is not stored
                                        // back on the item.
                                        if (AddCostsSubItem.CurrentOrdPrice > 0)
                                        {
                                            decimal? CurrentOrdPrice = FormatUtils.RoundPriceTo2Digit((decimal?)AddCostsSubItem.CurrentOrdPrice);
                                            
                                            SuborderAmount = SuborderAmount + CurrentOrdPrice;
                                        }
                                    }

                                }


                            }

                            // Example: transport 10.00, items 45.00, print 12.00 and setup 25.00
                            // give 92.00, which is stored as the amount including transport.
                            SuborderAmount = FormatUtils.RoundPriceTo2Digit(SuborderAmount);
                            SuborderItem.SuborderAmountWithTransportationCost = Convert.ToString(SuborderAmount);
                            // The VAT percentage is taken from the invoice level, so every
                            // suborder uses the same rate.
                            decimal? suborderVAT = (decimal?)invData.VATPercentage;

                            decimal? totalSuborderAmount = 0;
                            decimal? VatAmount = 0;
                            decimal? Price = 0;
                            if (suborderVAT > 0)
                            {
                                // Example: 92.00 at 21 percent gives 1932.00, divided by x to
                                // 19.32 VAT, for a total of 111.32. The VAT on its own passes
                                // through LinkRound before the total is rounded again to two
                                // digits.
                                totalSuborderAmount = SuborderAmount * suborderVAT;
                               
                                VatAmount = totalSuborderAmount / x;
                                
                                VatAmount = FormatUtils.LinkRound(VatAmount);
                                Price = SuborderAmount+VatAmount;
                                SuborderItem.SuborderAmountWithTransportationCostAndVAT = Convert.ToString(FormatUtils.RoundPriceTo2Digit(Price));
                            }
                            else
                            {
                                // A zero, negative or null VAT percentage leaves the total with
                                // VAT equal to the total without VAT.
                                SuborderItem.SuborderAmountWithTransportationCostAndVAT = Convert.ToString(SuborderAmount);
                            }




                        }
                    }
                    // Set only after every suborder has been updated. An exception part way
                    // through leaves the earlier suborders already modified.
                    result = true;
                }
            }
            catch (Exception ex)
            {
                // Rethrows as a plain Exception that carries only the original message, so callers
                // see neither the original exception type nor its stack trace.
                throw new Exception(ex.Message);
            }

            return result;
        }
        

    }

}
